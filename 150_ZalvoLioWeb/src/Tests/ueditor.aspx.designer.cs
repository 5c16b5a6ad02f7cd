namespace ZalvoLio.Web.Tests {
    public partial class ueditor {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
