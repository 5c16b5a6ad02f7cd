namespace ZalvoLio.Web.Tests
{
    public partial class mschart
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.DataVisualization.Charting.Chart Chart1;
    }
}
