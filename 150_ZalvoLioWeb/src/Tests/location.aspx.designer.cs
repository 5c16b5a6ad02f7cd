namespace ZalvoLio.Web.Tests
{
    public partial class location
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
