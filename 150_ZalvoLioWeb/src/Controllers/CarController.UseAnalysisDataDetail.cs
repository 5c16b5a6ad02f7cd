/*
 * Builds, for one car and one Sunday-based week, the HTML that a calendar view shows in its seven
 * day cells. Each cell lists the car's use applications and its maintenance or annual-inspection
 * records for that day, with the time span worked out per day. Each entry is a details link, plus
 * a delete or finish icon that depends on review state, execution state and the current user. A
 * booking button can be added to today and later days. The days are joined with the control
 * character 1 and returned through CrmJson.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.OA;
using System.Text;

namespace ZalvoLio.Web.Controllers
{
    public partial class CarController : OABaseController
    {
        #region 用车分析
        /// <summary>
        /// Returns seven day segments for carId, separated by (char)1. With year, month and week
        /// all given, the week is picked inside that month; otherwise the current week is used.
        /// interval then moves the chosen week by whole weeks, so interval = -1 gives the week
        /// before. Any exception is caught and returned as a CrmJson error result instead of the
        /// HTML.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult UseAnalysisDataDetailList(int? interval, int carId, int? year, int? month, int? week)
        {
            // Collects every day's HTML in order, with one (char)1 after each day, including days
            // that have no entries.
            StringBuilder sbInfo = new StringBuilder();
            try
            {
                // The operation rights for car applications are read once and reused for every day
                // and entry below.
                RightManager rightManager = new RightManager();
                OperationRightType rightInfo = rightManager.GetOperationRight(RightModuleOpType.CarApplyOper, "");
                // Each flag is true only when every bit of the requested right is set in
                // rightInfo. modifyRight later lets a creator delete an unsigned, unreviewed
                // entry. addRight decides whether the booking button is shown.
                bool modifyRight = ((rightInfo & OperationRightType.EditAll) == OperationRightType.EditAll) ? true : false;
                bool addRight = ((rightInfo & OperationRightType.Add) == OperationRightType.Add) ? true : false;
                DateTime tempdate;
                // All three values are needed to pick a week; if any one is missing, the current
                // week is used instead.
                if ((year.HasValue) && (month.HasValue) && (week.HasValue))
                {
                    // The week starts from the date FirstSundayDate gives for the 1st of the
                    // month. For week = 3 it is moved 14 days later, (3 - 1) * 7.
                    DateTime start = new DateTime(year.Value,month.Value,1);
                    start = start.FirstSundayDate();  //周日起始
                    start = start.AddDays((week.Value-1)*7);
                    tempdate = start;
                }
                else
                {
                    // With no week given, the current moment is moved to its Sunday.
                    tempdate = System.DateTime.Now;
                    ////周日起始
                    tempdate = tempdate.SundayDate();
                }

                if (interval.HasValue)
                {
                    // Moves the chosen week by interval weeks. For example, interval = 2 adds 14
                    // days and interval = -1 subtracts 7.
                    tempdate = tempdate.AddDays(interval.Value * 7);
                }
                // startDate stays fixed while tempdate is reused as the day being built, startDate
                // plus 0 to 6 days.
                DateTime startDate = tempdate;
                string v_date, dateshow;
                string addstr, removestr, returnstr;
                // Always runs exactly seven times, so the output always has seven segments, even
                // when a day has no records.
                for (int i = 0; i < 7; i++)
                {
                     // The start and end times are cleared once per day, not per entry. Every
                     // branch below assigns both before they are used.
                     v_date = "";
                     dateshow = "";
                    tempdate = startDate.AddDays(i);
                    // A new CarManager is made for each query. A null or empty list only means the
                    // day gets no use entries.
                    var ds = new CarManager().GetUseAnalysisDataDetailCarUseApplyList(carId, tempdate);
                    if (ds != null && ds.Count > 0)
                    {
                        foreach (var model in ds)
                        {
                            // Three cases set the day's start time (v_date) and end time
                            // (dateshow). The car came back earlier than predicted; it came back
                            // on time or later; or it has not come back yet and the predicted
                            // return is used.
                            if (model.ActualReturnDate != null)
                            {
                                // Early return is the only case where days after the actual return
                                // are skipped, so the entry stops on the day the car came back.
                                if (model.ActualReturnDate < model.PredictReturnDate)
                                {
                                    // tempdate may carry the time of day from DateTime.Now when no
                                    // week was given, so only the calendar dates are compared.
                                    if (tempdate.Date > model.ActualReturnDate.Value.Date)
                                    {
                                        continue;
                                    }
                                    // Days are matched by Year and DayOfYear, so the time of day
                                    // does not matter. On the start day the real start time is
                                    // shown; every other day starts at 00:00. Example: a use from
                                    // day-of-year 100 09:30 to day 102 15:05 shows 09:30~23:59 on
                                    // day 100, 00:00~23:59 on day 101 and 00:00~15:05 on day 102.
                                    if (tempdate.Year == model.StartUseDate.Value.Year && tempdate.DayOfYear - model.StartUseDate.Value.DayOfYear == 0)
                                    {
                                        v_date = model.StartUseDate.Value.Hour.ToString("00") + ":" + model.StartUseDate.Value.Minute.ToString("00");
                                    }
                                    else if (tempdate.Year >= model.StartUseDate.Value.Year && tempdate.Year == model.StartUseDate.Value.Year && tempdate.DayOfYear - model.StartUseDate.Value.DayOfYear > 0)
                                    {
                                        v_date = "00:00";
                                    }
                                    else
                                    {
                                        v_date = "00:00";
                                    }
                                    // On the return day the return time ends the span. A later day
                                    // in the same year also shows the return time. Any earlier
                                    // day, or a day in a different year, ends at 23:59.
                                    if (tempdate.Year == model.ActualReturnDate.Value.Year && tempdate.DayOfYear - model.ActualReturnDate.Value.DayOfYear == 0)
                                    {
                                        dateshow = model.ActualReturnDate.Value.Hour.ToString("00") + ":" + model.ActualReturnDate.Value.Minute.ToString("00");
                                    }
                                    else if (tempdate.Year >= model.ActualReturnDate.Value.Year && tempdate.Year == model.ActualReturnDate.Value.Year && tempdate.DayOfYear - model.ActualReturnDate.Value.DayOfYear >= 0)
                                    {
                                        dateshow = model.ActualReturnDate.Value.Hour.ToString("00") + ":" + model.ActualReturnDate.Value.Minute.ToString("00");
                                    }
                                    else
                                    {
                                        dateshow = "23:59";
                                    }
                                }
                                else
                                {
                                    // Same start and end rules as the early-return case, but no
                                    // day is skipped, because the query result alone decides which
                                    // days list the entry.
                                    if (tempdate.Year == model.StartUseDate.Value.Year && tempdate.DayOfYear - model.StartUseDate.Value.DayOfYear == 0)
                                    {
                                        v_date = model.StartUseDate.Value.Hour.ToString("00") + ":" + model.StartUseDate.Value.Minute.ToString("00");
                                    }
                                    else if (tempdate.Year >= model.StartUseDate.Value.Year && tempdate.Year == model.StartUseDate.Value.Year && tempdate.DayOfYear - model.StartUseDate.Value.DayOfYear > 0)
                                    {
                                        v_date = "00:00";
                                    }
                                    else
                                    {
                                        v_date = "00:00";
                                    }
                                    if (tempdate.Year == model.ActualReturnDate.Value.Year && tempdate.DayOfYear - model.ActualReturnDate.Value.DayOfYear == 0)
                                    {
                                        dateshow = model.ActualReturnDate.Value.Hour.ToString("00") + ":" + model.ActualReturnDate.Value.Minute.ToString("00");
                                    }
                                    else if (tempdate.Year >= model.ActualReturnDate.Value.Year && tempdate.Year == model.ActualReturnDate.Value.Year && tempdate.DayOfYear - model.ActualReturnDate.Value.DayOfYear >= 0)
                                    {
                                        dateshow = model.ActualReturnDate.Value.Hour.ToString("00") + ":" + model.ActualReturnDate.Value.Minute.ToString("00");
                                    }
                                    else
                                    {
                                        dateshow = "23:59";
                                    }
                                }
                            }
                            else
                            {
                                // Not returned yet, so the predicted return date gives the end
                                // time on its own day, and 23:59 on the days before it.
                                if (tempdate.Year == model.StartUseDate.Value.Year && tempdate.DayOfYear - model.StartUseDate.Value.DayOfYear == 0)
                                {
                                    v_date = model.StartUseDate.Value.Hour.ToString("00") + ":" + model.StartUseDate.Value.Minute.ToString("00");
                                }
                                else if (tempdate.Year >= model.StartUseDate.Value.Year && tempdate.Year == model.StartUseDate.Value.Year && tempdate.DayOfYear - model.StartUseDate.Value.DayOfYear > 0)
                                {
                                    v_date = "00:00";
                                }
                                else
                                {
                                    v_date = "00:00";
                                }
                                if (tempdate.Year == model.PredictReturnDate.Value.Year && tempdate.DayOfYear - model.PredictReturnDate.Value.DayOfYear == 0)
                                {
                                    dateshow = model.PredictReturnDate.Value.Hour.ToString("00") + ":" + model.PredictReturnDate.Value.Minute.ToString("00");
                                }
                                else if (tempdate.Year >= model.PredictReturnDate.Value.Year && tempdate.Year == model.PredictReturnDate.Value.Year && tempdate.DayOfYear - model.PredictReturnDate.Value.DayOfYear >= 0)
                                {
                                    dateshow = model.PredictReturnDate.Value.Hour.ToString("00") + ":" + model.PredictReturnDate.Value.Minute.ToString("00");
                                }
                                else
                                {
                                    dateshow = string.IsNullOrWhiteSpace(v_date) ? "" : "23:59";
                                }
                            }
                            // The three fragments are cleared for every entry, so nothing from the
                            // previous entry can be appended by mistake.
                            addstr = string.Empty;
                            removestr = string.Empty;
                            returnstr = string.Empty;
                            // Entries that have not passed review get the unreviewed label and the
                            // same delete and return fragments, whatever their execution state.
                            if (model.CheckState != CheckStateType.CheckPass)
                            {
                                // An empty end time gives an empty entry, so nothing is shown for
                                // it.
                                if (string.IsNullOrWhiteSpace(dateshow))
                                {
                                    addstr = string.Empty;
                                    removestr = string.Empty;
                                    returnstr = string.Empty;
                                }
                                else
                                {
                                    // Only the subject is HTML-encoded. The ID and the two times
                                    // come from numbers and fixed text. The link opens the
                                    // application details and passes 'reLoadPage' so the page can
                                    // reload afterwards.
                                    addstr = "<p><a href=\"javascript:crm.OA.CarUseApply.details("
                                            + model.ID + ",'用车申请详情','reLoadPage',false)\">"
                                            + v_date + "~" + dateshow + " 【用车】【未审】" + HttpUtility.HtmlEncode(model.Subject) + "</a>";
                                    // removestr and returnstr each close the paragraph that addstr
                                    // opens. That is why at most one of them is appended after
                                    // addstr below.
                                    removestr = "&nbsp;&nbsp;<img alt=\"删除\" title=\"删除\" onclick=\"removeCarUse('" + model.ID + "')\" src=\"" + ResourceRef.ImageUrl("imgs/s.gif") + "\" class=\"icon_remove\"/></p>";
                                    returnstr = " &nbsp;&nbsp;<img alt=\"归还车辆\" title=\"归还车辆\" src=\"" + ResourceRef.ImageUrl("imgs/s.gif") + "\" class=\"icon_returnback\" onclick=\"javascript:returnCar('" + model.ID + "','reloadpage')\"></p>";
                                }
                            }
                            else
                            {
                                if (string.IsNullOrWhiteSpace(dateshow))
                                {
                                    addstr = string.Empty;
                                    removestr = string.Empty;
                                    returnstr = string.Empty;
                                }
                                else
                                {
                                    // For approved entries the link text shows the execution
                                    // state: running gets a green note and not returned on time
                                    // gets a red note. Any other state gets no note.
                                    switch (model.ExecuteStateType)
                                    {
                                        case CarUseApplyBillExecuteStateType.Runing:
                                            addstr = "<p><a href=\"javascript:crm.OA.CarUseApply.details(" + model.ID + ",'用车申请详情','reLoadPage',false)\">"
                                            + v_date + "~" + dateshow + "【用车】"
                                            + HttpUtility.HtmlEncode(model.Subject) + "<span style='color:Green'>(执行中)</span></a>";
                                            break;
                                        case CarUseApplyBillExecuteStateType.NoReturnBack:
                                            addstr = "<p><a href=\"javascript:crm.OA.CarUseApply.details(" + model.ID + ",'用车申请详情','reLoadPage',false)\">"
                                            + v_date + "~" + dateshow + "【用车】"
                                            + HttpUtility.HtmlEncode(model.Subject) + "<span style='color:Red'>(超期未还)</span></a>";
                                            break;
                                        default:
                                            addstr = "<p><a href=\"javascript:crm.OA.CarUseApply.details(" + model.ID + ",'用车申请详情','reLoadPage',false)\">"
                                            + v_date + "~" + dateshow + " 【用车】" + HttpUtility.HtmlEncode(model.Subject) + "</a>";
                                            break;
                                    }
                                    removestr = "&nbsp;&nbsp;<img alt=\"删除\" title=\"删除\" onclick=\"removeCarUse('" + model.ID + "')\" src=\"" + ResourceRef.ImageUrl("imgs/s.gif") + "\" class=\"icon_remove\" /></p>";
                                    returnstr = " &nbsp;&nbsp;<img alt=\"归还车辆\" title=\"归还车辆\" src=\"" + ResourceRef.ImageUrl("imgs/s.gif") + "\" class=\"icon_returnback\" onclick=\"javascript:returnCar('" + model.ID + "','reloadpage')\"></p>";
                                }
                            }

                            // Which icon follows the link: approved and returned allows delete for
                            // admins only. Approved and still out allows return for its creator or
                            // applicant while running or overdue. Unapproved allows delete as
                            // decided by signing state and rights.
                            if (model.CheckState == CheckStateType.CheckPass)
                            {
                                if (model.ActualReturnDate != null)
                                {
                                    // After the car is back, only an administrator may delete an
                                    // approved application.
                                    if (CurrentUserInfo.IsAdmin)
                                    {
                                        sbInfo.Append(addstr + removestr);
                                    }
                                    else
                                    {
                                        sbInfo.Append(addstr);
                                    }
                                }
                                else
                                {
                                    // The return icon is offered only to the creator or the
                                    // applicant, and only while the use is running or overdue.
                                    // Other approved, still-open entries show the link alone.
                                    if (model.CreatorTypeID == CurrentUserInfo.TypeID || model.ApplicantTypeID == CurrentUserInfo.TypeID)
                                    {
                                        if (model.ExecuteStateType == CarUseApplyBillExecuteStateType.NoReturnBack
                                            || model.ExecuteStateType == CarUseApplyBillExecuteStateType.Runing)
                                        {
                                            sbInfo.Append(addstr + returnstr);
                                            // continue is required here. Otherwise the plain
                                            // append below would add the link a second time.
                                            continue;
                                        }
                                    }
                                    sbInfo.Append(addstr);
                                }
                            }
                            else
                            {
                                // SignOrCheckState 0 lets the delete icon go to an admin, a
                                // creator who holds the EditAll right, or the applicant. Any other
                                // value leaves deletion to admins only.
                                if (model.SignOrCheckState == 0)
                                {
                                    if (CurrentUserInfo.IsAdmin || (modifyRight && CurrentUserInfo.TypeID == model.CreatorTypeID) || model.ApplicantTypeID == CurrentUserInfo.TypeID)
                                    {
                                        sbInfo.Append(addstr + removestr);
                                    }
                                    else
                                    {
                                        sbInfo.Append(addstr);
                                    }
                                }
                                else
                                {
                                    if (CurrentUserInfo.IsAdmin)
                                    {
                                        sbInfo.Append(addstr + removestr);
                                    }
                                    else
                                    {
                                        sbInfo.Append(addstr);
                                    }
                                }
                            }
                        }
                    }
                    // Maintenance and annual-inspection records for the same day follow the use
                    // applications in the same cell. They reuse the day's v_date and dateshow
                    // variables, which are reassigned for every record.
                    var dm = new CarManager().GetUseAnalysisDataDetailMaintainList(carId, tempdate);
                    if (dm != null && dm.Count > 0)
                    {
                        foreach (var model in dm)
                        {
                            // Same three-case time rules as for use applications.
                            // ActualCompleteDate plays the part of the actual return and
                            // MaintainEndDate the predicted one.
                            if (model.ActualCompleteDate != null)
                            {
                                if (model.ActualCompleteDate < model.MaintainEndDate)
                                {
                                    // A job finished early is skipped on days after its completion
                                    // date. The calendar dates are compared, as for use
                                    // applications.
                                    if (tempdate.Date > model.ActualCompleteDate.Value.Date)
                                    {
                                        continue;
                                    }
                                    if (tempdate.Year == model.MaintainStartDate.Value.Year && tempdate.DayOfYear - model.MaintainStartDate.Value.DayOfYear == 0)
                                    {
                                        v_date = model.MaintainStartDate.Value.Hour.ToString("00") + ":" + model.MaintainStartDate.Value.Minute.ToString("00");
                                    }
                                    else if (tempdate.Year >= model.MaintainStartDate.Value.Year && tempdate.Year == model.MaintainStartDate.Value.Year && tempdate.DayOfYear - model.MaintainStartDate.Value.DayOfYear > 0)
                                    {
                                        v_date = "00:00";
                                    }
                                    else
                                    {
                                        v_date = "00:00";
                                    }
                                    // On the completion day the completion time ends the span;
                                    // earlier days end at 23:59.
                                    if (tempdate.Year == model.ActualCompleteDate.Value.Year && tempdate.DayOfYear - model.ActualCompleteDate.Value.DayOfYear == 0)
                                    {
                                        dateshow = model.ActualCompleteDate.Value.Hour.ToString("00") + ":" + model.ActualCompleteDate.Value.Minute.ToString("00");
                                    }
                                    else if (tempdate.Year >= model.ActualCompleteDate.Value.Year && tempdate.Year == model.ActualCompleteDate.Value.Year && tempdate.DayOfYear - model.ActualCompleteDate.Value.DayOfYear >= 0)
                                    {
                                        dateshow = model.ActualCompleteDate.Value.Hour.ToString("00") + ":" + model.ActualCompleteDate.Value.Minute.ToString("00");
                                    }
                                    else
                                    {
                                        dateshow = "23:59";
                                    }
                                }
                                else
                                {
                                    if (tempdate.Year == model.MaintainStartDate.Value.Year && tempdate.DayOfYear - model.MaintainStartDate.Value.DayOfYear == 0)
                                    {
                                        v_date = model.MaintainStartDate.Value.Hour.ToString("00") + ":" + model.MaintainStartDate.Value.Minute.ToString("00");
                                    }
                                    else if (tempdate.Year >= model.MaintainStartDate.Value.Year && tempdate.Year == model.MaintainStartDate.Value.Year && tempdate.DayOfYear - model.MaintainStartDate.Value.DayOfYear > 0)
                                    {
                                        v_date = "00:00";
                                    }
                                    else
                                    {
                                        v_date = "00:00";
                                    }
                                    if (tempdate.Year == model.ActualCompleteDate.Value.Year && tempdate.DayOfYear - model.ActualCompleteDate.Value.DayOfYear == 0)
                                    {
                                        dateshow = model.ActualCompleteDate.Value.Hour.ToString("00") + ":" + model.ActualCompleteDate.Value.Minute.ToString("00");
                                    }
                                    else if (tempdate.Year >= model.ActualCompleteDate.Value.Year && tempdate.Year == model.ActualCompleteDate.Value.Year && tempdate.DayOfYear - model.ActualCompleteDate.Value.DayOfYear >= 0)
                                    {
                                        dateshow = model.ActualCompleteDate.Value.Hour.ToString("00") + ":" + model.ActualCompleteDate.Value.Minute.ToString("00");
                                    }
                                    else
                                    {
                                        dateshow = "23:59";
                                    }
                                }
                            }
                            else
                            {
                                // Not completed yet, so the start comes from MaintainStartDate and
                                // the end from the planned MaintainEndDate.
                                if (tempdate.Year == model.MaintainStartDate.Value.Year && tempdate.DayOfYear - model.MaintainStartDate.Value.DayOfYear == 0)
                                {
                                    v_date = model.MaintainStartDate.Value.Hour.ToString("00") + ":" + model.MaintainStartDate.Value.Minute.ToString("00");
                                }
                                else if (tempdate.Year >= model.MaintainStartDate.Value.Year && tempdate.Year == model.MaintainStartDate.Value.Year && tempdate.DayOfYear - model.MaintainStartDate.Value.DayOfYear > 0)
                                {
                                    v_date = "00:00";
                                }
                                else
                                {
                                    v_date = "00:00";
                                }
                                if (tempdate.Year == model.MaintainEndDate.Value.Year && tempdate.DayOfYear - model.MaintainEndDate.Value.DayOfYear == 0)
                                {
                                    dateshow = model.MaintainEndDate.Value.Hour.ToString("00") + ":" + model.MaintainEndDate.Value.Minute.ToString("00");
                                }
                                else if (tempdate.Year >= model.MaintainEndDate.Value.Year && tempdate.Year == model.MaintainEndDate.Value.Year && tempdate.DayOfYear - model.MaintainEndDate.Value.DayOfYear >= 0)
                                {
                                    dateshow = model.MaintainEndDate.Value.Hour.ToString("00") + ":" + model.MaintainEndDate.Value.Minute.ToString("00");
                                }
                                else
                                {
                                    dateshow = "23:59";
                                }
                            }
                            addstr = string.Empty;
                            removestr = string.Empty;
                            returnstr = string.Empty;
                            // Unapproved maintenance records get the unreviewed label. The
                            // bracketed type label reads as annual inspection only for
                            // CarMaintainType.YearDetection and as repair for every other type.
                            if (model.CheckState != CheckStateType.CheckPass)
                            {
                                if (string.IsNullOrWhiteSpace(dateshow))
                                {
                                    addstr = string.Empty;
                                    removestr = string.Empty;
                                    returnstr = string.Empty;
                                }
                                else
                                {
                                    addstr = "<p><a href=\"javascript:crm.OA.CarMaintain.details("
                                            + model.ID + ",'车辆维修详情','reLoadPage')\">"
                                            + v_date + "~" + dateshow + " 【"+(model.MaintainType== CarMaintainType.YearDetection?"年检":"维修")+"】【未审】" + HttpUtility.HtmlEncode(model.Subject) + "</a>";
                                    // Delete calls removeCarMaintain; the finish icon calls
                                    // overCarMaintain. Both close the paragraph opened in addstr,
                                    // like the use-application fragments.
                                    removestr = "&nbsp;&nbsp;<img alt=\"删除\" title=\"删除\" onclick=\"removeCarMaintain('" + model.ID + "')\" src=\"" + ResourceRef.ImageUrl("imgs/s.gif") + "\" class=\"icon_remove\"/></p>";
                                    returnstr = " &nbsp;&nbsp;<img alt=\"结束年检/维修\" title=\"结束年检/维修\" src=\"" + ResourceRef.ImageUrl("imgs/s.gif") + "\" class=\"icon_ok\" onclick=\"javascript:overCarMaintain('" + model.ID + "','reloadpage')\"></p>";
                                }
                            }
                            else
                            {
                                if (string.IsNullOrWhiteSpace(dateshow))
                                {
                                    addstr = string.Empty;
                                    removestr = string.Empty;
                                    returnstr = string.Empty;
                                }
                                else
                                {
                                    // Same state notes as for use applications, chosen from the
                                    // maintenance execution state.
                                    switch (model.ExecuteStateType)
                                    {
                                        case CarMaintainBillExecuteStateType.Runing:
                                            addstr = "<p><a href=\"javascript:crm.OA.CarMaintain.details("
                                            + model.ID + ",'车辆维修详情','reLoadPage')\">"
                                            + v_date + "~" + dateshow + " 【" + (model.MaintainType == CarMaintainType.YearDetection ? "年检" : "维修") + "】"
                                            + HttpUtility.HtmlEncode(model.Subject) + "<span style='color:Green'>(执行中)</span></a>";
                                            break;
                                        case CarMaintainBillExecuteStateType.NoReturnBack:
                                            addstr = "<p><a href=\"javascript:crm.OA.CarMaintain.details("
                                            + model.ID + ",'车辆维修详情','reLoadPage')\">"
                                            + v_date + "~" + dateshow + " 【" + (model.MaintainType == CarMaintainType.YearDetection ? "年检" : "维修") + "】"
                                            + HttpUtility.HtmlEncode(model.Subject) + "<span style='color:Red'>(超期未还)</span></a>";
                                            break;
                                        default:
                                            addstr = "<p><a href=\"javascript:crm.OA.CarMaintain.details("
                                            + model.ID + ",'车辆维修详情','reLoadPage')\">"
                                            + v_date + "~" + dateshow + " 【" + (model.MaintainType == CarMaintainType.YearDetection ? "年检" : "维修") + "】"
                                            + HttpUtility.HtmlEncode(model.Subject) + "</a>";
                                            break;
                                    }
                                    removestr = "&nbsp;&nbsp;<img alt=\"删除\" title=\"删除\" onclick=\"removeCarMaintain('" + model.ID + "')\" src=\"" + ResourceRef.ImageUrl("imgs/s.gif") + "\" class=\"icon_remove\" /></p>";
                                    returnstr = " &nbsp;&nbsp;<img alt=\"结束年检/维修\" title=\"结束年检/维修\" src=\"" + ResourceRef.ImageUrl("imgs/s.gif") + "\" class=\"icon_ok\" onclick=\"javascript:overCarMaintain('" + model.ID + "','reloadpage')\"></p>";
                                }
                            }
                            // Same append rules as for use applications, except that the person
                            // who handles the job takes the place of the applicant.
                            if (model.CheckState == CheckStateType.CheckPass)
                            {
                                if (model.ActualCompleteDate != null)
                                {
                                    if (CurrentUserInfo.IsAdmin)
                                    {
                                        sbInfo.Append(addstr + removestr);
                                    }
                                    else
                                    {
                                        sbInfo.Append(addstr);
                                    }
                                }
                                else
                                {
                                    // Only the creator or the handling person gets the finish
                                    // icon, and only while the job is running or overdue.
                                    if (model.CreatorTypeID == CurrentUserInfo.TypeID || model.HandPersonTypeID == CurrentUserInfo.TypeID)
                                    {
                                        if (model.ExecuteStateType == CarMaintainBillExecuteStateType.NoReturnBack
                                            || model.ExecuteStateType == CarMaintainBillExecuteStateType.Runing)
                                        {
                                            sbInfo.Append(addstr + returnstr);
                                            // Skips the plain append below, so the link is not
                                            // written twice.
                                            continue;
                                        }
                                    }
                                   sbInfo.Append(addstr);
                                }
                            }
                            else
                            {
                                // An unsigned, unapproved record can be deleted by an admin, by
                                // its creator with EditAll, or by its handling person.
                                if (model.SignOrCheckState == 0)
                                {
                                    if (CurrentUserInfo.IsAdmin || (modifyRight && CurrentUserInfo.TypeID == model.CreatorTypeID) || model.HandPersonTypeID == CurrentUserInfo.TypeID)
                                    {
                                        sbInfo.Append(addstr + removestr);
                                    }
                                    else
                                    {
                                        sbInfo.Append(addstr);
                                    }
                                }
                                else
                                {
                                    if (CurrentUserInfo.IsAdmin)
                                    {
                                        sbInfo.Append(addstr + removestr);
                                    }
                                    else
                                    {
                                        sbInfo.Append(addstr);
                                    }
                                }
                            }
                        }
                    }
                    // returnstr is reused for the day's booking button. The button passes the
                    // cell's date together with the current hour and minute, neither of them
                    // zero-padded, and the car ID, to addUseApplyBill.
                    returnstr = "<p><input type=\"button\" class=\"addbtn\" title=\"预定车辆\" onclick=\"addUseApplyBill('reLoadPage','" + tempdate.Year + "-" + tempdate.Month + "-" + tempdate.Day + " " + System.DateTime.Now.Hour + ":" + System.DateTime.Now.Minute + ":00','" + carId + "')\" /></p>";//在天数的尾部添加预约申请按钮

                    // The car state does not depend on the day, but it is fetched again on each
                    // pass of the day loop.
                    CarStateType state=new CarManager().GetState(carId);
                    // No booking button is shown for a car in the Uselessness state.
                    if (state != CarStateType.Uselessness)
                    {
                        // The second test lets today's cell show the button even when tempdate
                        // holds an earlier time of day than now. Past days never get it.
                        if (System.DateTime.Now <= tempdate || (System.DateTime.Now.Year == tempdate.Year && System.DateTime.Now.Month == tempdate.Month && System.DateTime.Now.Day == tempdate.Day))
                        {
                            if (addRight)
                            {
                                sbInfo.Append(returnstr);
                            }
                        }
                    }
                    // Ends the day's segment. Empty days still add their separator, so a client
                    // splitting on (char)1 gets seven parts.
                    sbInfo.Append((char)1);
                }

                // Removes only the last separator, leaving six separators between the seven day
                // segments.
                return CrmJson(sbInfo.ToString().Substring(0, sbInfo.ToString().Length-1));
            }
            catch (Exception ex)
            {
                // The exception goes back to the caller as a CrmJson result rather than being
                // thrown again.
                return CrmJson(ex);
            }
        }

        #endregion

    }
}
