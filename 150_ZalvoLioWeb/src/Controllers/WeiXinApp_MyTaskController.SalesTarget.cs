/*
 * Builds the yearly sales-target page for one creator. It runs a task-analysis query, then reads
 * the sales configuration. When either the sales or the gathering data source is ERP and the query
 * returned rows, it fetches ERP figures and puts the rate and amount strings in ViewBag for the
 * view.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Business.SalesManage;
using System.Collections.Generic;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.WeiXinWeb;


namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 个人任务/销售目标
    /// </summary>
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
    {
        public ActionResult SalesTargetView(DateTime targetDate, string creatorName)
        {
            try
            {
                // The creator name arrives URL-encoded and is decoded here. Quarter and Month come
                // from targetDate alongside Year.
                SaleTaskAnalyseFilter saleTaskAnalyseFilter = new SaleTaskAnalyseFilter()
                         {//按年查询
                             TaskStyle = "3",
                             CreatorName = Server.UrlDecode(creatorName),
                             Year = targetDate.Year,
                             Quarter = ZalvoLio.Common.Util.DateTimeExt.CurrentQuarter(targetDate),
                             Month = targetDate.Month
                         };
                ListAndTotalCount<SaleTaskAnalyseInfo> result = new SalesTaskStatisticsManage(CurrentUserInfo).GetSaleTaskAnalyseList(saleTaskAnalyseFilter, null, null);

                SalesConfigInfo salesConfigInfo = SystemConfigManager.Create<SalesConfigInfo>(true);
                ViewBag.Src = salesConfigInfo.SaleDataSrc;
                ViewBag.GatherSrc = salesConfigInfo.GatheringDataSrc;

                // The ViewBag rate and amount entries are only assigned inside this branch, so for
                // non-ERP configurations the view sees them unset.
                if (ViewBag.Src == SaleDataSrcType.Erp || ViewBag.GatherSrc == GatheringDataSrcType.Erp)//erp
                {
                    if (result.List.Count > 0)
                    {
                        // Only the first row is used, joined as "name|amount", for example a row
                        // with amount 5000 gives "name|5000".
                        saleTaskAnalyseFilter.names = result.List[0].EmployeeName + "|" + result.List[0].SaleTaskAmount;
                        List<List<ListItem>> ret = new SalesTaskStatisticsManage(CurrentUserInfo).GetErp(saleTaskAnalyseFilter);//Erp

                        // Reset to empty strings so the view gets a defined value even when ret
                        // holds no sales figures.
                        ViewBag.targetRate = "";
                        ViewBag.SalesAmount = "";
                        if (ViewBag.Src == SaleDataSrcType.Erp)
                        {
                            if (ret != null && ret.Count > 0)
                            {
                                // Each pass overwrites the ViewBag values, so only the last item's
                                // figures remain. A Value of "0.85674" becomes "85.67%".
                                for (int i = 0, j = ret[0].Count; i < j; i++)
                                {
                                    ViewBag.targetRate = Math.Round(Convert.ToDecimal(ret[0][i].Value) * 100, 2) + "%";
                                    ViewBag.SalesAmount = ret[0][i].Text;
                                }
                            }
                        }
                        ViewBag.ReceivedAmountRate = "";
                        ViewBag.ReceivedAmount = "";
                        if (ViewBag.GatherSrc == GatheringDataSrcType.Erp)
                        {
                            // ret[1] holds the gathering figures and exists only when at least two
                            // lists come back.
                            if (ret != null && ret.Count > 1)
                            {
                                for (int i = 0, j = ret[1].Count; i < j; i++)
                                {
                                    ViewBag.ReceivedAmountRate = Math.Round(Convert.ToDecimal(ret[1][i].Value) * 100, 2) + "%";
                                    ViewBag.ReceivedAmount = ret[1][i].Text;
                                }
                            }
                        }
                    }
                }

                // The list is passed even when empty, and the ERP figures travel separately
                // through ViewBag.
                return View(result.List);
            }
            catch (Exception e)
            {
                // Any failure above, including a rate value that will not convert to decimal, ends
                // on the error page with the exception message.
                return RedirectToErrorPage(e.Message);
            }
        }
    }
}
