namespace ZalvoLio.Web.Tests
{
    public partial class EnumTest
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label Label1;
    }
}
