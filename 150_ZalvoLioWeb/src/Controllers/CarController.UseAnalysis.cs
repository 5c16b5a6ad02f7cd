/*
 * Backs the car management pages: a car detail view with its attachments, a list page and a weekly
 * usage-analysis page, plus a POST that returns usage data as JSON. Each action creates the
 * business managers it needs and puts permission flags into ViewBag for the view. The usage page
 * works out a seven-day window from the query values and fills ViewBag with the window bounds and
 * per-day labels. Page actions send exceptions to the error page by message, while the data action
 * turns them into a JSON reply.
 */
using System.Web;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using System.Web.Mvc;
using System;
using ZalvoLio.Model;
using ZalvoLio.OA;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 车辆管理的控制器
    /// </summary>
    public partial class CarController : OABaseController
    {
        /// <summary>
        /// 车辆详细
        /// </summary>
        /// <param name="typeId">车辆ID</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Details(int typeId)
        {
            try
            {
                AnnexManager annexManager = new AnnexManager();
                CarManager carMgr = new CarManager();
                RightManager rManager = new RightManager();

                // IsOperate tells the detail view whether the user holds the operation right for
                // car management.
                ViewBag.IsOperate = rManager.HasOperationRight(RightModuleSpecialType.CarManage);

                Car car = new Car();
                // Attachments are looked up by car object type and by the car id as a string, so
                // this filter has to match how attachments were stored.
                ViewBag.carList = annexManager.GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Car, CobjectTypeID = typeId.ToString() });
                car = carMgr.GetDetail(typeId);

                return View(car);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 车辆共享资产的详细
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoDetails(int typeId)
        { 
            // typeId is not used and the view gets no model.
            return View();
        }


        /// <summary>
        /// 车辆的查看页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SelectListIndex()
        {
            try
            {
                RightManager rManager = new RightManager();
                // CarManage is true only when the special right is exactly HasRight.
                ViewBag.CarManage = rManager.GetSpecialRight(RightModuleSpecialType.CarManage) == SpecialRightType.HasRight;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 车辆使用情况列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult UseAnalysis_List(int? interval, int? year, int? month, int? week)
        {
            try
            {
                RightManager rManager = new RightManager();
                ViewBag.CarManage = rManager.GetSpecialRight(RightModuleSpecialType.CarManage) == SpecialRightType.HasRight;

                OperationRightType cstype = rManager.GetOperationRight(RightModuleOpType.CarApplyOper, "");
                // Adding a car application is allowed only when the right includes the Add
                // flag.
                ViewBag.CarApplyAdd = ((cstype & OperationRightType.Add) == OperationRightType.Add);

                DateTime selectDt;
                // A chosen week is used only when year, month and week are all given. For example,
                // week=3 moves 14 days past the first Sunday that FirstSundayDate returns for that
                // month.
                if (year.HasValue && month.HasValue && week.HasValue)
                {
                    selectDt = new DateTime(year.Value, month.Value, 1);
                    selectDt = selectDt.FirstSundayDate();
                    selectDt = selectDt.AddDays((week.Value - 1) * 7);
                }
                else
                {
                    // Otherwise the week starts from today, moved by SundayDate.
                    selectDt = DateTime.Now;
                    selectDt = selectDt.SundayDate();
                }
                if (interval.HasValue)
                {
                    // interval moves in whole weeks from either starting point, so -1 takes 7 days
                    // off and 2 adds 14.
                    selectDt = selectDt.AddDays(interval.Value * 7);
                }

                ViewBag.Year = selectDt.Year;
                ViewBag.Month = selectDt.Month;
                ViewBag.Week = selectDt.CurrentWeek();
                ViewBag.mindt = selectDt;
                // mindt and maxdt bound a seven-day span, including both ends.
                ViewBag.maxdt = selectDt.AddDays(6);


                int cw = selectDt.CurrentWeek();
                int wc = selectDt.WeekCount();
                // Only the iteration where i equals the current week sets the day labels. If cw
                // falls outside 1..wc, no d labels are set.
                for (int i = 1; i <= wc; i++)
                {
                    if (cw == i)
                    {
                        // The range string is split on '-' and only its first part is parsed as
                        // the week's start date.
                        string[] dates = DateTimeExt.WeekDayRange(selectDt.Year, selectDt.Month, i).Split('-');
                        DateTime d1 = Convert.ToDateTime(dates[0]);
                        // d7 holds the start day and d1 to d6 hold the six days after it, each
                        // written as month 月 day 日.
                        ViewBag.d7 = d1.Month + "月" + d1.Day + "日";
                        ViewBag.d1 = d1.AddDays(1).Month + "月" + d1.AddDays(1).Day + "日";
                        ViewBag.d2 = d1.AddDays(2).Month + "月" + d1.AddDays(2).Day + "日";
                        ViewBag.d3 = d1.AddDays(3).Month + "月" + d1.AddDays(3).Day + "日";
                        ViewBag.d4 = d1.AddDays(4).Month + "月" + d1.AddDays(4).Day + "日";
                        ViewBag.d5 = d1.AddDays(5).Month + "月" + d1.AddDays(5).Day + "日";
                        ViewBag.d6 = d1.AddDays(6).Month + "月" + d1.AddDays(6).Day + "日";
                    }
                }

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 车辆使用情况列表的数据
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult UseAnalysisDataList()
        {
            try
            {
                CarManager cManager = new CarManager();
                // Now is passed as both bounds of the query, and any exception is sent back as
                // JSON through CrmJson.
                return CrmJson(cManager.GetUseAnalysisList(DateTime.Now,DateTime.Now));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

      
    }
}
