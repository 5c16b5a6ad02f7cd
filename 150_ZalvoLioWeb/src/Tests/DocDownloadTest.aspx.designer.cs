namespace ZalvoLio.Web.Tests
{
    public partial class DocDownloadTest
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
