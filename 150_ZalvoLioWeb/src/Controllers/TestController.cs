/*
 * Controller of experimental actions. Most actions simply return a view. ChartImage draws a fixed
 * sample bar chart as a PNG. SuggestBoxTestData returns name-matched interunits as JSON for a
 * suggest-box page. OldMsgFormat pulls the link parts out of one hard-coded message with regular
 * expressions and writes them straight into the response.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using System.IO;
using System.Web.UI.DataVisualization.Charting;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using DoddleReport;
using System.Text.RegularExpressions;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 测试代码控制器
    /// </summary>
    [HandleError]
    public class TestController : CrmBaseController
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Chart()
        {
            return View();
        }

        public FileResult ChartImage()
        {
            // Fixed 800×1000 pixel chart. The area takes 80% of the width and height, anchored at
            // the top-left corner.
            Chart chart1 = new Chart() { Width = 800, Height = 1000, RenderType = RenderType.ImageTag, Palette = ChartColorPalette.BrightPastel };
            ChartArea chtArea = new ChartArea() { Name = "area1", Area3DStyle = new ChartArea3DStyle() { Enable3D = false, } };
            chart1.ChartAreas.Add(chtArea);
            chart1.ChartAreas[0].AxisX.Enabled = AxisEnabled.True;
            chart1.ChartAreas[0].AxisX.MajorGrid.Enabled = false;
            chart1.ChartAreas[0].AxisY.MajorGrid.Enabled = false;
            chart1.ChartAreas[0].AxisX.IsReversed = true;
            chart1.ChartAreas[0].AxisX2.Enabled = AxisEnabled.False;
            chart1.ChartAreas[0].Position.Width = 80;
            chart1.ChartAreas[0].Position.Height = 80;
            chart1.ChartAreas[0].Position.X = 0;
            chart1.ChartAreas[0].Position.Y = 0;
            // Each point carries three Y values. Only the first is non-zero, and that is the one
            // the bar length and percentage use.
            chart1.Series.Add(new Series() { Name = "Series1", ChartType = SeriesChartType.Bar, ChartArea = "area1", YValuesPerPoint = 3, YValueType = ChartValueType.Double });
            // dpc1 through dpc6 all refer to the same Points collection, so all six points end up
            // in the single series, in the order they are added.
            DataPointCollection dpc1 = chart1.Series[0].Points;
            // The label keyword shows the point's LegendText and its share of the series total,
            // with two decimals. The total is 20+30+100+50+20+15 = 235, so this point is labeled
            // 8.51% and the 100 point gets 42.55%.
            dpc1.Add(new DataPoint() { Label = "#LEGENDTEXT(#PERCENT{P2})", LegendText = "四川", YValues = new double[] { 20, 0, 0 } });
            DataPointCollection dpc2 = chart1.Series[0].Points;
            dpc2.Add(new DataPoint() { Label = "#LEGENDTEXT(#PERCENT{P2})", LegendText = "北京", YValues = new double[] { 30, 0, 0 } });
            DataPointCollection dpc3 = chart1.Series[0].Points;
            dpc3.Add(new DataPoint() { Label = "#LEGENDTEXT(#PERCENT{P2})", LegendText = "江苏", YValues = new double[] { 100, 0, 0 } });
            DataPointCollection dpc4 = chart1.Series[0].Points;
            dpc4.Add(new DataPoint() { Label = "#LEGENDTEXT(#PERCENT{P2})", LegendText = "广州", YValues = new double[] { 50, 0, 0 } });
            DataPointCollection dpc5 = chart1.Series[0].Points;
            dpc5.Add(new DataPoint() { Label = "#LEGENDTEXT(#PERCENT{P2})", LegendText = "香港", YValues = new double[] { 20, 0, 0 } });
            DataPointCollection dpc6 = chart1.Series[0].Points;
            dpc6.Add(new DataPoint() { Label = "#LEGENDTEXT(#PERCENT{P2})", LegendText = "国外", YValues = new double[] { 15, 0, 0 } });
            // The legend is disabled, but each point's LegendText is still used through
            // #LEGENDTEXT in the labels.
            chart1.Legends.Add(new Legend() { Name = "Legend1", DockedToChartArea = "area1", IsDockedInsideChartArea = false, Enabled = false });
            using (MemoryStream ms = new MemoryStream())
            {
                // The image is copied out with ToArray before the stream is disposed, so the
                // returned bytes do not depend on the stream.
                chart1.SaveImage(ms, ChartImageFormat.Png);
                return new FileContentResult(ms.ToArray(), "image/png");
            }
        }

        /// <summary>
        /// 用于测试插件的返回结果界面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SuggestBox()
        {
            return View();
        }

        /// <summary>
        /// 用于测试输入建议插件中的返回json数据格式
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult SuggestBoxTestData(string interunitName)
        {
            try
            {
                InterunitManager manager = new InterunitManager();
                return CrmJson(manager.GetNameMatchInterunits(interunitName));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 用于测试老OA提醒消息的裁剪格式
        /// </summary>
        [HttpGet]
        public void OldMsgFormat()
        {
            string srcMsg = "【申报日期】2012-01-06 14:25:25  [surl=../../WorkFlow/WorkFlow/ListButton.asp?Flag=3&TypeID=0000000628&NodeID=870&FlowID=202&ID=121]点击查看[/surl]";
            // Matches the "surl=" segment: optional relative "../" prefixes, a path ending in
            // "asp", an optional "?", and then name=value pairs joined by "&".
            Regex regex = new Regex(@"\b\[?surl=(\/?.{0,2}\/)*((\w+\/?)+.asp)(\??)(\w+=\w*&?)*\]?\b", RegexOptions.IgnoreCase);
            if (regex.IsMatch(srcMsg))
            {
                string fullUrl = regex.Match(srcMsg).Value;
                // Takes the first path ending in "asp" from the matched segment. For this message
                // that is "WorkFlow/WorkFlow/ListButton.asp".
                string url = Regex.Match(fullUrl, @"((\w+\/?)+.asp)", RegexOptions.IgnoreCase).Value;
                // The leading \b needs a non-word character before "id", so TypeID, NodeID and
                // FlowID are skipped. For this message the result is "ID=121".
                string paramId = Regex.Match(fullUrl, @"\bid=\w*\b", RegexOptions.IgnoreCase).Value;

                Response.Write(fullUrl);
                Response.Write("<br/>");
                Response.Write(url);
                Response.Write("<br/>");
                Response.Write(paramId);
            }
        }

        [HttpGet]
        public ActionResult Test2()
        {
            return View();
        }

        public ActionResult TreeTest()
        {
            return View();
        }
    }
}
