/*
 * Serves the monthly attendance detail pages. AttendanceDetail renders the page shell with the
 * year and month (defaulting to today), the attendance settings flags, paging defaults and a zero
 * total. AttendanceDetailListData queries one page of records for the chosen month and filters,
 * then renders either the full table or only its item view. Both actions copy the same
 * configuration flags into ViewBag.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Web;
using ZalvoLio.Common;
using System.Data;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Plugin.WorkAttendance;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Plugin.WorkLeaveManage.Controllers
{
    public partial class Plug_AttendanceController : CrmBaseController
    {
        /// <summary>
        /// 考勤明细数据
        /// </summary>
        /// <param name="isDetailQuery">是否是查询的item值</param>
        public ActionResult AttendanceDetailListData(int year, int month, string department, string employeeStyle, string employee, bool isDetailQuery=false, int pageIndex = 1, int pageSize = 10)
        {
            ViewBag.Year = year;
            ViewBag.Month = month;
            AttendanceConfigInfo configinfo = SystemConfigManager.Create<AttendanceConfigInfo>(true);
            ViewBag.IsOnAttendance = configinfo.IsWorkStartTime;
            ViewBag.IsOffAttendance = configinfo.IsWorkEndTime;
            // Builds the first day of the month: year 2024 and month 3 give "2024-3-01", which is
            // 1 March 2024. A month outside 1–12 makes Parse throw.
            DateTime curDate = DateTime.Parse(year + "-" + month + "-01");
            int total = 0;
            // The out parameter receives the record count across all pages, not just this page,
            // and is exposed as TotalCount.
            DataSet ds=new WorkAttendanceManager(CurrentUserInfo).GetAttendanceDetail(curDate,employee,department,employeeStyle,pageIndex,pageSize,out total);
            ViewBag.PageIndex = pageIndex;
            ViewBag.PageSize = pageSize;
            ViewBag.TotalCount = total;
            // A detail query returns only the item view, not the whole table view.
            if(isDetailQuery)
                return View("AttendanceDetailTable_Item", ds);
            return View("AttendanceDetailTable",ds);
        }


            /// <summary>
        /// 打开考勤详细记录页
        /// </summary>
        [System.Web.Mvc.HttpGetAttribute]
        public ActionResult AttendanceDetail(string userTypeId, int? year, int? month, bool showQueryForm = true, int pageIndex = 1, int pageSize = 5)
        {
            AttendanceConfigInfo configinfo = SystemConfigManager.Create<AttendanceConfigInfo>(true);
            ViewBag.IsOnAttendance = configinfo.IsWorkStartTime;
            ViewBag.IsOffAttendance = configinfo.IsWorkEndTime;
            ViewBag.ShowQueryForm = showQueryForm;
            ViewBag.UserTypeId = userTypeId;
            // A missing year or month falls back to the current date. These keys are lowercase,
            // unlike Year and Month in the list action.
            ViewBag.year = year.HasValue ? year.Value : DateTime.Now.Year;
            ViewBag.month = month.HasValue ? month.Value : DateTime.Now.Month;
            ViewBag.PageIndex = pageIndex;
            ViewBag.PageSize = pageSize;
            // No records are queried here, so the total starts at zero.
            ViewBag.TotalCount =0;
            return View();
        }
    }
}
