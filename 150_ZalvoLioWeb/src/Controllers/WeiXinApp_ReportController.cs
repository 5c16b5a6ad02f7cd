/*
 * Serves the statistics pages of the enterprise WeChat app: Index decides which report entries the
 * current user may see, GetReportView renders a summary row for one report, and GetChartData
 * returns chart series for the same report as JSON. Both data actions take an OperateChartFilter,
 * stamp the current user into it, fill its date fields from the report type and the chosen
 * ChartDateRange, and hand it to the matching business manager. GetMonthRange and GetQuarterRange
 * supply the day-start and day-end bounds for those periods. Each action catches any exception,
 * sending page requests to the error page and chart requests back as a JSON error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Plugin.WorkAttendance;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 微信企业号应用[统计分析]控制器
    /// </summary>
    public class WeiXinApp_ReportController : CRMWeiXinBaseController
    {
        /// <summary>
        /// 默认
        /// </summary>
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
        }

        /// <summary>
        /// Builds the ViewBag switches for the report menu from the user's licensed modules and
        /// special rights; the view itself gets no model.
        /// </summary>
        public ActionResult Index()
        {
            try
            {
                // With no current user the action returns null, which MVC turns into an empty
                // response rather than a view.
                if (!this.UserExists())
                    return null;

                // The module set is looked up once and reused by the four Enabled flags and by the
                // two combined flags below.
                HashSet<SoftWareMoudle> hasMoudles = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

                this.ViewBag.EnabledRC = hasMoudles.Contains(SoftWareMoudle.RC);
                this.ViewBag.EnabledFY = hasMoudles.Contains(SoftWareMoudle.FY);
                this.ViewBag.EnabledKH = hasMoudles.Contains(SoftWareMoudle.KH);
                this.ViewBag.EnabledXS = hasMoudles.Contains(SoftWareMoudle.XS);

                RightManager _rightManager = new RightManager(this.CurrentUserInfo);
                Hashtable moduleSpecRights = _rightManager.GetAllSpecialRights();

                // SalesDefaultStyle is expected as "id,name"; a value with fewer than two
                // comma-separated parts leaves both ViewBag values empty, and any parts past the
                // second are ignored.
                string[] salesStyle = UserHelper.CurrentUserConfigInfo.SalesDefaultStyle.Split(',');
                string styleTypeId = string.Empty, styleTypeName = string.Empty;
                if (salesStyle.Length > 1)
                {
                    styleTypeId = salesStyle[0];
                    styleTypeName = salesStyle[1];
                }
                this.ViewBag.salesStyleTypeId = styleTypeId;
                this.ViewBag.salesStyleName = styleTypeName;

                // The conditional binds last, so the flag is true only when the user is an admin
                // or holds the FeeTypeBy admin right, and the FY module is also enabled; otherwise
                // it is false.
                this.ViewBag.viewFeeTypeStatistic = this.CurrentUserInfo.IsAdmin || _rightManager.GetSpecialRight(RightModuleSpecialType.FeeTypeBy) == SpecialRightType.AdminRight ? hasMoudles.Contains(SoftWareMoudle.FY) : false;
                // Special rights are read from the hashtable by the enum member's name and cast to
                // bool, so the right counts only when the key is present and its value is true;
                // the XS module must also be enabled.
                this.ViewBag.viewSalesTaskAnalyze = this.CurrentUserInfo.IsAdmin || (moduleSpecRights.ContainsKey(RightModuleSpecialType.ViewSalesTaskAnalyze.ToString()) && (bool)moduleSpecRights[RightModuleSpecialType.ViewSalesTaskAnalyze.ToString()]) ? hasMoudles.Contains(SoftWareMoudle.XS) : false;
                // Unlike the two flags above, admins get no bypass here and no module check is
                // made.
                this.ViewBag.ViewAttendanceDetail = _rightManager.GetSpecialRight(RightModuleSpecialType.ViewAttendanceDetail) == SpecialRightType.AdminRight;
                return View();
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Renders the summary view for one report, passing a single DataRow as the model, or null
        /// when ReportType matches none of the branches.
        /// </summary>
        [HttpPost]
        public ActionResult GetReportView(OperateChartFilter filter)
        {
            try
            {
                this.ViewBag.Filter = filter;
                // The user id is overwritten from the signed-in user, so any posted value is
                // ignored.
                filter.CurrentUser = this.CurrentUserInfo.TypeID;
                this.ViewBag.ReportType = filter.ReportType;
                DataRow dataResult = null;
                // Team schedule reports use the posted filter dates as they arrive; no period is
                // computed.
                if (filter.ReportType == OperateReportType.TeamSchedule)
                {
                    dataResult = new ScheduleManager(this.CurrentUserInfo).GetTeamScheduleReport(filter);
                }
                else if (filter.ReportType == OperateReportType.InterunitAdd)
                {
                    // The manager summary needs two windows at once, the current month and the
                    // current quarter, stored in the dedicated Month and Quarter fields rather
                    // than in StartDate and EndDate.
                    DateTime monthStart, monthEnd;
                    this.GetMonthRange(DateTime.Today, out monthStart, out monthEnd);

                    DateTime quarterStart, quarterEnd;
                    this.GetQuarterRange(DateTime.Today, out quarterStart, out quarterEnd);

                    filter.MonthEndDate = monthEnd;
                    filter.MonthStartDate = monthStart;
                    filter.QuarterEndDate = quarterEnd;
                    filter.QuarterStartDate = quarterStart;

                    dataResult = new InterunitManager(this.CurrentUserInfo).GetInterunitManagerReport(filter);
                }
                else if (filter.ReportType == OperateReportType.NewUserAdd)
                {
                    // New-customer and new-sales-task summaries always cover the calendar month
                    // containing today, whatever DateRange was posted.
                    DateTime monthStart, monthEnd;
                    this.GetMonthRange(DateTime.Today, out monthStart, out monthEnd);
                    filter.StartDate = monthStart;
                    filter.EndDate = monthEnd;
                    dataResult = new InterunitManager(this.CurrentUserInfo).GetInterunitAddReport(filter);
                }
                else if (filter.ReportType == OperateReportType.SalesTaskAdd)
                {
                    DateTime monthStart, monthEnd;
                    this.GetMonthRange(DateTime.Today, out monthStart, out monthEnd);
                    filter.StartDate = monthStart;
                    filter.EndDate = monthEnd;
                    dataResult = new SalesTaskManager(this.CurrentUserInfo).GetSalesTaskAddReport(filter);
                }
                else if (filter.ReportType == OperateReportType.SalesTaskStatus ||
                    filter.ReportType == OperateReportType.ExpectMoney ||
                    filter.ReportType == OperateReportType.DealMoney ||
                    filter.ReportType == OperateReportType.FeeEmployee ||
                    filter.ReportType == OperateReportType.FeeStyle ||
                    filter.ReportType == OperateReportType.AttendanceDetail)
                {
                    // Each period is paired with the one before it so the report can compare them;
                    // if DateRange matches none of the four cases, all four dates stay at midnight
                    // today.
                    DateTime dtStart, dtEnd, dtPreStart, dtPreEnd;
                    dtStart = dtEnd = dtPreStart = dtPreEnd = DateTime.Today;

                    if (filter.DateRange == ChartDateRange.Today)
                    {
                        dtStart = DateTime.Today.ToMorning();
                        dtEnd = DateTime.Today.ToLateNight();
                        // Today is compared with yesterday: both bounds shift back one day.
                        dtPreStart = dtStart.AddDays(-1).ToMorning();
                        dtPreEnd = dtEnd.AddDays(-1).ToLateNight();
                    }
                    else if (filter.DateRange == ChartDateRange.CurrentWeek)
                    {
                        // The week starts at the date SundayDate returns for today and runs seven
                        // days; the previous week is the same span shifted back seven days.
                        dtStart = DateTime.Today.SundayDate().ToMorning();
                        dtEnd = dtStart.AddDays(6).ToLateNight();
                        dtPreStart = dtStart.AddDays(-7).ToMorning();
                        dtPreEnd = dtPreStart.AddDays(6).ToLateNight();
                    }
                    else if (filter.DateRange == ChartDateRange.CurrentMonth)
                    {
                        this.GetMonthRange(DateTime.Today, out dtStart, out dtEnd);
                        // AddMonths(-1) lands in the previous month, so in a March request the
                        // previous period is all of February, with its own day count.
                        this.GetMonthRange(DateTime.Today.AddMonths(-1), out dtPreStart, out dtPreEnd);
                    }
                    else if (filter.DateRange == ChartDateRange.CurrentQuarter)
                    {
                        this.GetQuarterRange(DateTime.Today, out dtStart, out dtEnd);
                        // Going back three months lands in the previous quarter; in a January
                        // request this gives October to December of the prior year, since
                        // GetQuarterRange takes the year from the shifted date.
                        this.GetQuarterRange(DateTime.Today.AddMonths(-3), out dtPreStart, out dtPreEnd);
                    }

                    filter.EndDate = dtEnd;
                    filter.StartDate = dtStart;
                    filter.PreviousEndDate = dtPreEnd;
                    filter.PreviousStartDate = dtPreStart;

                    if (filter.ReportType == OperateReportType.SalesTaskStatus)
                    {
                        dataResult = new SalesTaskManager(this.CurrentUserInfo).GetSalesTaskStatusReport(filter);
                    }
                    else if (filter.ReportType == OperateReportType.ExpectMoney)
                    {
                        dataResult = new SalesTaskManager(this.CurrentUserInfo).GetExpectMoneyReport(filter);
                    }
                    else if (filter.ReportType == OperateReportType.DealMoney)
                    {
                        dataResult = new SalesTaskManager(this.CurrentUserInfo).GetDealMoneyReport(filter);
                    }
                    else if (filter.ReportType == OperateReportType.FeeEmployee)
                    {
                        dataResult = new ZalvoLio.Business.Flow.FeeManager(this.CurrentUserInfo).GetFeeEmployeeReport(filter);
                    }
                    else if (filter.ReportType == OperateReportType.FeeStyle)
                    {
                        dataResult = new ZalvoLio.Business.Flow.FeeManager(this.CurrentUserInfo).GetFeeStyleReport(filter);
                    }
                    else if (filter.ReportType == OperateReportType.AttendanceDetail)
                    {
                        dataResult = new WorkAttendanceManager(this.CurrentUserInfo).GetAttendanceDetailReport(filter);
                    }
                }
                
                return View(dataResult);
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Returns the first and last day of date's month, widened by ToMorning and ToLateNight;
        /// the last day number comes from the DayCount extension on date.
        /// </summary>
        public void GetMonthRange(DateTime date, out DateTime startDate, out DateTime endDate)
        {
            int year = date.Year;
            int month = date.Month;
            int dayCount = date.DayCount();

            // The dates are rebuilt by formatting year, month and day into a year-month-day string
            // and parsing it back, so the result carries no time of day from the input.
            startDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, month, 1)).ToMorning();
            endDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, month, dayCount)).ToLateNight();
        }

        /// <summary>
        /// Maps date to its quarter through CurrentQuarter and returns that quarter's first and
        /// last day; for quarter 2, start is 1 April and end is the day of June given by
        /// DayCount(year, 6).
        /// </summary>
        public void GetQuarterRange(DateTime date, out DateTime startDate, out DateTime endDate)
        {
            int year = date.Year;
            int currentQuarter = date.CurrentQuarter();
            // Pre-set so the out values are assigned even if CurrentQuarter returns something
            // outside 1 to 4; in that case both fall back to today.
            startDate = endDate = DateTime.Today;

            if (currentQuarter == 1)
            {
                startDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, 1, 1));
                endDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, 3, DateTimeExt.DayCount(year, 3)));
            }
            else if (currentQuarter == 2)
            {
                startDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, 4, 1));
                endDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, 6, DateTimeExt.DayCount(year, 6)));
            }
            else if (currentQuarter == 3)
            {
                startDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, 7, 1));
                endDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, 9, DateTimeExt.DayCount(year, 9)));
            }
            else if (currentQuarter == 4)
            {
                startDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, 10, 1));
                endDate = DateTime.Parse(string.Format("{0}-{1}-{2}", year, 12, DateTimeExt.DayCount(year, 12)));
            }

            // Applied after the branches, so every path, including the fallback, is widened to
            // full-day bounds.
            startDate = startDate.ToMorning();
            endDate = endDate.ToLateNight();
        }

        /// <summary>
        /// Returns chart data as JSON with the series and categories each serialized into a JSON
        /// string, plus paging values; the client must parse Series and Categories a second time.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartData(OperateChartFilter filter)
        {
            try
            {
                filter.CurrentUser = this.CurrentUserInfo.TypeID;
                // Starts as an empty table so that an unmatched ReportType still yields an empty
                // series instead of failing on null.
                DataTable dataResult = new DataTable();
                List<ChartDataList> datas = new List<ChartDataList>();
                List<string> categories = new List<string>();
                // One series object is shared by every non-attendance report; only its name and
                // data change per report type.
                ChartDataList data = new ChartDataList();
                data.dataLabels = new ChartDataLabels() { enabled = true };

                List<double> data_Number = new List<double>();
                if (filter.ReportType == OperateReportType.TeamSchedule)
                {
                    data.name = "团队日程统计";
                    dataResult = new ScheduleManager(this.CurrentUserInfo).GetTeamScheduleChart(filter);
                }
                else if (filter.ReportType == OperateReportType.NewUserAdd)
                {
                    data.name = "新增客户统计";
                    // These charts need a posted StartDate: .Value throws on null, and the
                    // exception is returned as JSON. The posted date is snapped to the week start
                    // from SundayDate, and the window runs seven days from there.
                    filter.StartDate = filter.StartDate.Value.SundayDate().ToMorning();
                    filter.EndDate = filter.StartDate.Value.AddDays(6).ToLateNight();
                    dataResult = new InterunitManager(this.CurrentUserInfo).GetInterunitAddChart(filter);
                }
                else if (filter.ReportType == OperateReportType.SalesTaskAdd)
                {
                    data.name = "新增跟单统计";
                    filter.StartDate = filter.StartDate.Value.SundayDate().ToMorning();
                    filter.EndDate = filter.StartDate.Value.AddDays(6).ToLateNight();
                    dataResult = new SalesTaskManager(this.CurrentUserInfo).GetSalesTaskAddChart(filter);
                }
                else if (filter.ReportType == OperateReportType.SalesTaskStatus ||
                    filter.ReportType == OperateReportType.ExpectMoney ||
                    filter.ReportType == OperateReportType.DealMoney ||
                    filter.ReportType == OperateReportType.FeeEmployee ||
                    filter.ReportType == OperateReportType.FeeStyle ||
                    filter.ReportType == OperateReportType.AttendanceDetail ||
                    filter.ReportType == OperateReportType.InterunitAdd)
                {
                    // Charts have no previous-period comparison, so only the current window is
                    // computed, using the same four DateRange cases as GetReportView; an unmatched
                    // value leaves both dates at midnight today.
                    DateTime dtStart, dtEnd;
                    dtStart = dtEnd = DateTime.Today;

                    if (filter.DateRange == ChartDateRange.Today)
                    {
                        dtStart = DateTime.Today.ToMorning();
                        dtEnd = DateTime.Today.ToLateNight();
                    }
                    else if (filter.DateRange == ChartDateRange.CurrentWeek)
                    {
                        dtStart = DateTime.Today.SundayDate().ToMorning();
                        dtEnd = dtStart.AddDays(6).ToLateNight();
                    }
                    else if (filter.DateRange == ChartDateRange.CurrentMonth)
                    {
                        this.GetMonthRange(DateTime.Today, out dtStart, out dtEnd);
                    }
                    else if (filter.DateRange == ChartDateRange.CurrentQuarter)
                    {
                        this.GetQuarterRange(DateTime.Today, out dtStart, out dtEnd);
                    }

                    filter.EndDate = dtEnd;
                    filter.StartDate = dtStart;

                    if (filter.ReportType == OperateReportType.SalesTaskStatus)
                    {
                        data.name = "跟单阶段统计分析";
                        dataResult = new SalesTaskManager(this.CurrentUserInfo).GetSalesTaskStatusChart(filter);
                    }
                    else if (filter.ReportType == OperateReportType.ExpectMoney)
                    {
                        data.name = "跟单预计成交金额统计分析";
                        dataResult = new SalesTaskManager(this.CurrentUserInfo).GetExpectMoneyChart(filter);
                    }
                    else if (filter.ReportType == OperateReportType.DealMoney)
                    {
                        data.name = "成交金额排行榜";
                        dataResult = new SalesTaskManager(this.CurrentUserInfo).GetDealMoneyChart(filter);
                    }
                    else if (filter.ReportType == OperateReportType.FeeEmployee)
                    {
                        data.name = "费用申报职员分析";
                        dataResult = new ZalvoLio.Business.Flow.FeeManager(this.CurrentUserInfo).GetFeeEmployeeChart(filter);
                    }
                    else if (filter.ReportType == OperateReportType.FeeStyle)
                    {
                        data.name = "费用申报科目分析";
                        dataResult = new ZalvoLio.Business.Flow.FeeManager(this.CurrentUserInfo).GetFeeStyleChart(filter);
                    }
                    else if (filter.ReportType == OperateReportType.InterunitAdd)
                    {
                        data.name = "客户经理新增客户统计";
                        dataResult = new InterunitManager(this.CurrentUserInfo).GetInterunitManagerChart(filter);
                    }
                    else if (filter.ReportType == OperateReportType.AttendanceDetail)
                    {
                        data.name = "考勤明细统计分析";
                        dataResult = new WorkAttendanceManager(this.CurrentUserInfo).GetAttendanceDetailChart(filter);
                    }
                }
                // sw receives the series JSON and sc the category labels; both are returned as
                // plain strings.
                System.IO.StringWriter sw = new System.IO.StringWriter();
                System.IO.StringWriter sc = new System.IO.StringWriter();
                Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();

                // Attendance is drawn as a pie, so each point is a [name, value] pair instead of a
                // bare number in a separate list.
                if (filter.ReportType == OperateReportType.AttendanceDetail)
                {
                    #region 考勤统计图表
                    //饼状图
                    List<PieChartDataList> datas_pie = new List<PieChartDataList>();
                    PieChartDataList data_pie = new PieChartDataList();
                    data_pie.name = "考勤明细统计分析";
                    data_pie.type = "pie";
                    data_pie.dataLabels = new ChartDataLabels() { enabled = true };
                    List<List<object>> data_dataSet = new List<List<object>>();
                    if (dataResult != null && dataResult.Rows.Count > 0)
                    {
                        string Name = string.Empty, Number = string.Empty;
                        foreach (DataRow DR in dataResult.Rows)
                        {
                            Name = DR["Name"].ToString();
                            Number = DR["Number"].ToString();
                            List<object> o = new List<object>();
                            o.Add(Name);
                            o.Add(string.IsNullOrWhiteSpace(Number) ? 0 : Convert.ToDouble(Number));

                            // Categories are still collected here so the client can label the pie
                            // slices.
                            categories.Add(Name);    //X轴

                            data_dataSet.Add(o);
                        }
                    }
                    data_pie.data = data_dataSet;
                    datas_pie.Add(data_pie);

                    serializer.Serialize(sw, datas_pie);
                    serializer.Serialize(sc, categories);     //序列化 用于饼状图
                    #endregion
                }
                else
                {
                    #region 统计图表

                    if (dataResult != null && dataResult.Rows.Count > 0)
                    {
                        string propName = string.Empty, propNumber = string.Empty;
                        foreach (DataRow DR in dataResult.Rows)
                        {
                            propName = DR["Name"].ToString();
                            if (filter.ReportType == OperateReportType.NewUserAdd || filter.ReportType == OperateReportType.SalesTaskAdd)
                            {
                                // For these weekly charts Name holds a date, shortened to "MM-dd"
                                // for the x axis; a Name that is not a date makes Parse throw.
                                propName = DateTime.Parse(propName).ToString("MM-dd");
                            }
                            // categories and data_Number are filled in step, so the label at each
                            // index belongs to the value at the same index.
                            categories.Add(propName);

                            propNumber = DR["Number"].ToString();
                            data_Number.Add(string.IsNullOrWhiteSpace(propNumber) ? 0 : Convert.ToDouble(propNumber));
                        }
                    }

                    data.data = data_Number;

                    datas.Add(data);
                    serializer.Serialize(sw, datas);
                    serializer.Serialize(sc, categories);
                    #endregion
                }

                // Ceiling division: TotalCount 23 with PageSize 10 gives 23 % 10 = 3, so 2 + 1 = 3
                // pages; a PageSize of 0 throws DivideByZeroException, which the catch returns as
                // JSON.
                int pageCount = filter.TotalCount % filter.PageSize == 0 ? filter.TotalCount / filter.PageSize : filter.TotalCount / filter.PageSize + 1;
                return this.CrmJson(new { Series = sw.ToString(), Categories = sc.ToString(), PageIndex = filter.PageIndex, PageCount = pageCount });
            }
            catch (Exception ex)
            {
                // Errors go back through CrmJson as JSON instead of the error-page redirect the
                // view actions use.
                return this.CrmJson(ex);
            }
        }
    }
}
