namespace ZalvoLio.Web.Tests
{
    public partial class Viewport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
