/*
 * Gives the tenant admin an employee points ranking, both as a JSON list and as a PNG bar chart.
 * Both actions pass the bound filter to IntegralManager.GetEmployeeIntegralRankList. The chart
 * action draws each returned row as a labelled bar with System.Web.UI.DataVisualization and
 * returns the rendered image bytes instead of a view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using System.Web.UI.DataVisualization.Charting;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 积分控制器（租户管理员使用）
    /// </summary>
    public class IntegralController : CrmBaseController
    {
        #region 视图部分

        /// <summary>
        /// 积分排名首页
        /// </summary>
        [HttpGet]
        public ActionResult IntegralRankList()
        {
            return View();
        }

        /// <summary>
        /// 排名列表数据
        /// </summary>
        [CrmHandleError, HttpPost]
        public ActionResult RankDataList(EmployeeIntegralRankFilter filter)
        {
            try
            {
                IntegralManager bll = new IntegralManager();
                return CrmJson(bll.GetEmployeeIntegralRankList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 棒图

        /// <summary>
        /// Renders the ranking as a horizontal bar chart image; errors are rethrown unchanged
        /// rather than turned into JSON.
        /// </summary>
        [HttpGet]
        public ActionResult IntegralRankTop10(EmployeeIntegralRankFilter filter, int width)
        {
            try
            {
                ListAndTotalCount<EmployeeIntegralInfo> integralRankList = new IntegralManager().GetEmployeeIntegralRankList(filter);

                // Width comes from the caller, and height is 25 pixels per bar, capped at 10 bars,
                // plus 75. With TotalCount 3 the height is 3*25+75 = 150; with TotalCount 40 it is
                // capped at 10*25+75 = 325.
                Chart chart = new Chart
                {
                    Width = width,
                    Height = Math.Min((int)integralRankList.TotalCount, 10) * 25 + 75,
                    RenderType = RenderType.ImageTag,
                    Palette = ChartColorPalette.BrightPastel
                };

                chart.ChartAreas.Add(new ChartArea { Name = "area1", Area3DStyle = new ChartArea3DStyle { Enable3D = false } });
                chart.ChartAreas[0].AxisX.Enabled = AxisEnabled.True;
                chart.ChartAreas[0].AxisY.Enabled = AxisEnabled.True;

                // A bar chart draws the X axis vertically, so reversing it puts the first list
                // entry at the top of the chart.
                chart.ChartAreas[0].AxisX.IsReversed = true;
                chart.ChartAreas[0].AxisX.MajorGrid.Enabled = false;
                chart.ChartAreas[0].AxisY.MajorGrid.Enabled = false;

                chart.ChartAreas[0].AxisX2.Enabled = AxisEnabled.False;
                chart.ChartAreas[0].AxisY2.Enabled = AxisEnabled.False;

                chart.Series.Add(new Series
                {
                    Name = "Series1",
                    ChartType = SeriesChartType.Bar,
                    ChartArea = "area1",
                    YValuesPerPoint = 1,
                    YValueType = ChartValueType.Double
                });

                foreach (EmployeeIntegralInfo item in integralRankList.List)
                {
                    // Each bar is labelled Name(Integral) and its length is the integral converted
                    // to double; the bar count follows List, while the height above used
                    // TotalCount.
                    chart.Series[0].Points.Add(new DataPoint { Label = item.Name + "(" + item.Integral + ")", YValues = new[] { Convert.ToDouble(item.Integral) } });
                }

                // The chart is written to an in-memory stream, and the bytes are copied out with
                // ToArray before the stream is disposed.
                using (MemoryStream streamImage = new MemoryStream())
                {
                    chart.SaveImage(streamImage, ChartImageFormat.Png);
                    return new FileContentResult(streamImage.ToArray(), "image/png");
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
