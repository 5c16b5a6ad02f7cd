namespace ZalvoLio.Web.Tests
{
    public partial class ie9ajaxtest
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
