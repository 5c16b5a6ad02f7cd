/*
 * Builds the sales statistics reports for the CRM: the performance funnel, task analysis and sales
 * ranking, turnover and turnover forecasts, task state, product, stage, period-comparison, chain,
 * trend and expectation figures, plus sales and collection totals pulled from a connected ERP
 * product. Each public method follows the same path: it fills in or normalizes fields on the
 * caller's filter, stamps it with the current user's TypeID, and hands it to one shared
 * data-access object. It then wraps the returned rows in info objects, or returns the raw
 * DataTable or DataSet. The funnel report alone is rendered here, as an HTML table string. The
 * filter objects are changed in place, so callers see the computed dates and defaults after the
 * call. Most methods log unexpected exceptions and rethrow them as ProgramException, while
 * CrmCustomException passes through untouched.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.BaseClass;
using ZalvoLio.Common.Model;
using ZalvoLio.PubBusiness.ERP;
using ZalvoLio.ERP.Plugin;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// Business-layer entry point for the sales statistics screens; it inherits CurrentUserInfo
    /// from CrmBllBase and scopes every query through it.
    /// </summary>
    public class SalesTaskStatisticsManage : CrmBllBase
    {
        /// <summary>
        /// Single data-access object created per manager instance and shared by all query methods
        /// below, except the few that create their own.
        /// </summary>
        private SalesTaskStatisticsManageDAL DAL;

        /// <summary>
        /// The user passed in becomes CurrentUserInfo through the base constructor; its TypeID is
        /// copied into every filter so query results are scoped to that user.
        /// </summary>
        public SalesTaskStatisticsManage(LoginUserInfo user)
            :base(user)
        {
            DAL = new SalesTaskStatisticsManageDAL();
        }

        #region 查询销售工作统计-业绩漏斗
        /// <summary>
        /// Produces the funnel report as a ready-to-insert HTML table string: it resolves the
        /// period into filter.StartDate and EndDate, loads the list of sales statuses and the
        /// per-employee figures, then writes one header block and one row per employee. When at
        /// least one status comes back, each row also gets an amount and count column pair for
        /// every status.
        /// </summary>
        public string GetEmployeeLeakAnalyseList(EmployeeLeakAnalyseFilter filter)
        {
            try
            {
                // An empty or null TaskStyle becomes "", which matches no case below, so the
                // caller's own StartDate and EndDate stay in effect.
                string taskStyle = !String.IsNullOrEmpty(filter.TaskStyle) ? filter.TaskStyle : "";
                #region
                // Each case converts the chosen period into an inclusive day range by building
                // date text from Year and parsing it with DateTime.Parse, so Year must be a valid
                // four-digit year for the parse to succeed.
                switch (taskStyle)
                {
                    //按年
                    case "1":
                        filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                        filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                        break;
                    //按季
                    case "2":
                        // A Quarter outside 1 to 4 matches no case, and the filter keeps whatever
                        // dates it already had.
                        switch (filter.Quarter)
                        {
                            //第一季度
                            case 1:
                                filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                                filter.EndDate = DateTime.Parse(filter.Year + "-3-31");
                                break;
                            //第二季度
                            case 2:
                                filter.StartDate = DateTime.Parse(filter.Year + "-4-1");
                                filter.EndDate = DateTime.Parse(filter.Year + "-6-30");
                                break;
                            //第三季度
                            case 3:
                                filter.StartDate = DateTime.Parse(filter.Year + "-7-1");
                                filter.EndDate = DateTime.Parse(filter.Year + "-9-30");
                                break;
                            //第四季度
                            case 4:
                                filter.StartDate = DateTime.Parse(filter.Year + "-10-1");
                                filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                                break;
                        }
                        break;
                    //按月
                    case "3":
                        // DaysInMonth supplies the last day, so Month 2 ends on the 29th in a leap
                        // year and on the 28th otherwise; a Month outside 1 to 12 makes
                        // DaysInMonth throw, and the catch below turns that into ProgramException.
                        filter.StartDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-1");
                        filter.EndDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-" + DateTime.DaysInMonth(filter.Year, filter.Month));
                        break;
                    //按周
                    case "4":
                        {
                            // WeekDate is expected to end with "(start-end)": the text after the
                            // first "(" is taken, the trailing ")" is trimmed, and the rest is
                            // split on '-'. For weeks[1] to be the end date, the dates inside the
                            // parentheses must not contain '-' themselves; with no "(" at all,
                            // IndexOf gives -1 and the whole string is used.
                            string[] weeks = filter.WeekDate.Substring(filter.WeekDate.IndexOf("(") + 1).TrimEnd(')').Split('-');

                            filter.StartDate = DateTime.Parse(weeks[0]);
                            filter.EndDate = DateTime.Parse(weeks[1]);
                        }
                        break;
                }
                #endregion

                // The current user's TypeID always overwrites whatever the caller put in
                // EmployeeTypeID.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                // Blank or whitespace-only text filters become string.Empty so the data layer
                // never receives null for these fields.
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                filter.SaleStyleTypeID = string.IsNullOrWhiteSpace(filter.SaleStyleTypeID) ? string.Empty : filter.SaleStyleTypeID;

                // The status list depends only on SaleStyleTypeID and decides the table layout.
                // The employee table must carry one total and one count column for each status it
                // returns, because the loops below look those columns up by name.
                DataTable taskResult = DAL.SelectEmployeeLeakAnalyse_ReportStatus(filter.SaleStyleTypeID);
                DataTable employeeLeakTable = DAL.SelectEmployeeLeakAnalyseList(filter);
                StringBuilder boardSB = new StringBuilder();
                // In SaaS mode, the sales-task and task-completion-rate columns are left out of
                // both the header and the data rows, so the two must be kept in step when editing.
                bool isSaas = PubBusiness.ProductModules.ModuleValidateManager.Instance.IsECTSaas;

                // The whole report is one table with id tableReport; the #C5CED7 background
                // showing through the 1-pixel cellspacing draws the grid lines.
                boardSB.Append("<table width=\"100%\" border=\"0\" cellspacing=\"1\" cellpadding=\"0\" bgcolor=\"#C5CED7\"  id=\"tableReport\">");
                //if（业务方式字段为空）
                if (taskResult == null || taskResult.Rows.Count == 0)
                {
                    // With no statuses, the header is a single row; the SaaS-dependent cells are
                    // spliced in with conditional string concatenation.
                    boardSB.Append(@"
                        <tr style=""background-color:#E9E9E9;color:#0C5812;font-weight:bold"">
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;职员</td>
                    " + (!isSaas ? @"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;销售任务</td>" : "") +
                "<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">&nbsp;跟单完成金额</td>\r\n                    " +
                (!isSaas ? @"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;任务完成率</td>" : "") + 
                @"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;跟单数量</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗金额</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;销售预计</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗进展系数</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗流失系数</td>
                        </tr>");

                    // One output row per employee, in the order the data layer returns them.
                    foreach (DataRow eachRow in employeeLeakTable.Rows)
                    {
                        // A DBNull in any numeric column is read as 0, which makes the ratio
                        // guards below produce blank cells instead of dividing by zero.
                        double target = Convert.IsDBNull(eachRow["Target"]) ? 0 : Convert.ToDouble(eachRow["Target"]);//销售目标
                        double total = Convert.IsDBNull(eachRow["Total"]) ? 0 : Convert.ToDouble(eachRow["Total"]);//跟单总值
                        double lastMoney = Convert.IsDBNull(eachRow["LastMoney"]) ? 0 : Convert.ToDouble(eachRow["LastMoney"]);//成交金额
                        double invented = Convert.IsDBNull(eachRow["invented"]) ? 0 : Convert.ToDouble(eachRow["invented"]);//新发现机会
                        double evolve = Convert.IsDBNull(eachRow["evolve"]) ? 0 : Convert.ToDouble(eachRow["evolve"]);//积极发展机会
                        double lose = Convert.IsDBNull(eachRow["lose"]) ? 0 : Convert.ToDouble(eachRow["lose"]);//最终失败机会
                        double notFinshMoney = Convert.IsDBNull(eachRow["notFinshMoney"]) ? 0 : Convert.ToDouble(eachRow["notFinshMoney"]);//未结束的跟单总金额

                        boardSB.Append(@"<tr style=""color:black;background-color:white"">");
                        // Employee names are HTML-encoded because they are inserted straight into
                        // markup.
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", System.Net.WebUtility.HtmlEncode(Convert.ToString(eachRow["Name"])));
                        // This cell is skipped exactly when its header cell was skipped, which
                        // keeps the columns aligned.
                        if (!isSaas)
                        {
                            boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0:C2}</td>", target);
                        }
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0:C2}</td>", lastMoney);
                        if (!isSaas)
                        {
                            // Completion rate is LastMoney divided by Target, shown with the p
                            // format: 30000 closed against a 120000 target gives 0.25, shown as a
                            // percentage such as 25.00%. A zero target leaves the cell empty.
                            boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", target == 0 ? string.Empty : string.Format("{0:p}", lastMoney / target));
                        }
                        // SaleTaskCount is written as it comes from the row, with no null handling
                        // or number format.
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", eachRow["SaleTaskCount"]);
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0:C2}</td>", invented);
                        // Forecast rate adds the funnel amount to the closed amount before
                        // dividing by the target: 30000 closed plus 18000 funnel against 120000
                        // gives 0.40, shown as 40.00%.
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", target == 0 ? string.Empty : string.Format("{0:p}", (lastMoney + invented) / target));
                        // Progress coefficient is the evolve amount as a share of all unfinished
                        // task money; 5000 against 20000 gives 25.00%, and zero unfinished money
                        // leaves the cell blank.
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", notFinshMoney == 0 ? string.Empty : string.Format("{0:p}", evolve / notFinshMoney));
                        // Loss coefficient is built the same way, using the lose amount over the
                        // same unfinished-money total.
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", notFinshMoney == 0 ? string.Empty : string.Format("{0:p}", lose / notFinshMoney));
                        boardSB.Append(@"</tr>");
                    }
                }
                //if（业务方式字段不为空）
                else
                {
                    // With statuses present, the fixed columns span two header rows, so the status
                    // titles can sit above their own amount and count sub-columns.
                    boardSB.Append(@"
                        <tr style=""background-color:#E9E9E9;color:#0C5812;font-weight:bold"">
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;职员</td>
                    " + (!isSaas ? @"<td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;销售任务</td>" : "") +
                    "<td rowspan=\"2\" class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">&nbsp;跟单完成金额</td>\r\n                    " +
                    (!isSaas ? @"<td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;任务完成率</td>" : "") + 
                    @"
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;跟单数量</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗金额</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;销售预计</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗进展系数</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗流失系数</td>");
                    #region 对应销售状态
                    // Each status title spans two columns; its Description is HTML-encoded because
                    // it is data, not markup.
                    foreach (DataRow r in taskResult.Rows)
                    {
                        boardSB.AppendFormat(@"<td colspan=""2"" style=""vertical-align:middle; text-align:center"" class=""nowrap"">&nbsp;{0}</td>", System.Net.WebUtility.HtmlEncode(Convert.ToString(r["Description"])));
                    }
                    // The second header row repeats an amount cell and a count cell once per
                    // status, in the same order as the titles above.
                    boardSB.Append(@"<tr style=""background-color:#E9E9E9;color:#0C5812;height:20px;font-weight:bold"">");
                    foreach (DataRow r in taskResult.Rows)
                    {
                        boardSB.Append(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;跟单金额</td><td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;跟单数量</td>");
                    }
                    boardSB.Append(@"</tr>");
                    #endregion

                    // The fixed columns are written exactly as in the branch without statuses;
                    // only the trailing per-status cells differ.
                    foreach (DataRow eachRow in employeeLeakTable.Rows)
                    {
                        double target = Convert.IsDBNull(eachRow["Target"]) ? 0 : Convert.ToDouble(eachRow["Target"]);//销售目标
                        double total = Convert.IsDBNull(eachRow["Total"]) ? 0 : Convert.ToDouble(eachRow["Total"]);//跟单总值
                        double lastMoney = Convert.IsDBNull(eachRow["LastMoney"]) ? 0 : Convert.ToDouble(eachRow["LastMoney"]);//成交金额
                        double invented = Convert.IsDBNull(eachRow["invented"]) ? 0 : Convert.ToDouble(eachRow["invented"]);//新发现机会
                        double evolve = Convert.IsDBNull(eachRow["evolve"]) ? 0 : Convert.ToDouble(eachRow["evolve"]);//积极发展机会
                        double lose = Convert.IsDBNull(eachRow["lose"]) ? 0 : Convert.ToDouble(eachRow["lose"]);//最终失败机会
                        double notFinshMoney = Convert.IsDBNull(eachRow["notFinshMoney"]) ? 0 : Convert.ToDouble(eachRow["notFinshMoney"]);//未结束的跟单总金额

                        boardSB.Append(@"<tr style=""color:black;background-color:white"">");
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", System.Net.WebUtility.HtmlEncode(Convert.ToString(eachRow["Name"])));
                        if (!isSaas)
                        {
                            boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0:C2}</td>", target);
                        }
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0:C2}</td>", lastMoney);
                        if (!isSaas)
                        {
                            boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", target == 0 ? string.Empty : string.Format("{0:p}", lastMoney / target));
                        }
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", eachRow["SaleTaskCount"]);
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0:C2}</td>", invented);
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", target == 0 ? string.Empty : string.Format("{0:p}", (lastMoney + invented) / target));
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", notFinshMoney == 0 ? string.Empty : string.Format("{0:p}", evolve / notFinshMoney));
                        boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0}</td>", notFinshMoney == 0 ? string.Empty : string.Format("{0:p}", lose / notFinshMoney));

                        #region 子状态金额数量
                        // The status table is walked in the same order as the header, so each
                        // amount and count pair lands under its own title.
                        foreach (DataRow r in taskResult.Rows)
                        {
                            // The column name is built as description, "_", id and "_total". It
                            // uses lowercase names where the header loop used "Description", which
                            // relies on DataTable's case-insensitive column lookup. A missing
                            // column throws and is reported as ProgramException.
                            boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0:C2}</td>", eachRow[r["description"].ToString() + "_" + r["id"].ToString() + "_total"]);
                            // The #.## format drops trailing zeros and shows a zero count as an
                            // empty cell: 3 prints as "3" and 0 prints as "".
                            boardSB.AppendFormat(@"<td class=""nowrap"" style=""vertical-align:middle; text-align:center"">{0:#.##}</td>", eachRow[r["description"].ToString() + "_" + r["id"].ToString() + "_count"]);
                        }
                        #endregion

                        boardSB.Append(@"</tr>");
                    }

                }
                // Both branches close through this single tag.
                boardSB.Append(@"</table>");

                // The markup goes back as one string; the caller inserts it as-is.
                return boardSB.ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                // The full exception text, including its stack, is logged next to the generic
                // unknown-error message before being replaced.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                // Only the message travels on to the caller in ProgramException;
                // CrmCustomException, caught above, is rethrown unchanged so business messages
                // reach the user intact.
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 查询销售工作统计-销售任务分析
        /// <summary>
        /// Resolves the period, loads the sales configuration, and returns one SaleTaskAnalyseInfo
        /// per row, together with the total count reported by the data layer.
        /// </summary>
        public ListAndTotalCount<SaleTaskAnalyseInfo> GetSaleTaskAnalyseList(SaleTaskAnalyseFilter filter, DateTime? startDate, DateTime? endDate)
        {
            try
            {
                #region 按日期过滤
                // An explicit range is used only when both bounds are supplied; if either is
                // missing, the range comes from TaskStyle instead.
                if (startDate.HasValue && endDate.HasValue)
                {
                    filter.StartDate = startDate.Value;
                    filter.EndDate = endDate.Value;
                }
                else
                {
                    // Unlike the funnel report, a blank TaskStyle here falls back to "1", so the
                    // whole of filter.Year is used.
                    string taskStyle = !String.IsNullOrEmpty(filter.TaskStyle) ? filter.TaskStyle : "1";
                    switch (taskStyle)
                    {
                        //按年
                        case "1":
                            filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                            break;
                        //按季
                        case "2":
                            switch (filter.Quarter)
                            {
                                //第一季度
                                case 1:
                                    filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                                    filter.EndDate = DateTime.Parse(filter.Year + "-3-31");
                                    break;
                                //第二季度
                                case 2:
                                    filter.StartDate = DateTime.Parse(filter.Year + "-4-1");
                                    filter.EndDate = DateTime.Parse(filter.Year + "-6-30");
                                    break;
                                //第三季度
                                case 3:
                                    filter.StartDate = DateTime.Parse(filter.Year + "-7-1");
                                    filter.EndDate = DateTime.Parse(filter.Year + "-9-30");
                                    break;
                                //第四季度
                                case 4:
                                    filter.StartDate = DateTime.Parse(filter.Year + "-10-1");
                                    filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                                    break;
                            }
                            break;
                        //按月
                        case "3":
                            filter.StartDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-" + DateTime.DaysInMonth(filter.Year, filter.Month));
                            break;
                        //按周
                        case "4":
                            // Weeks are counted from the first Sunday that
                            // DateTimeExt.FirstSundayDate finds for the first day of the chosen
                            // month, and each week is seven days long.
                            DateTime startday = DateTimeExt.FirstSundayDate(new DateTime(filter.Year, filter.Month, 1));

                            // Week 3 starts 14 days after that Sunday and ends 20 days after it; a
                            // Week of 0 or less gives a range before that Sunday.
                            filter.StartDate = startday.AddDays((filter.Week - 1) * 7);
                            filter.EndDate = startday.AddDays((filter.Week - 1) * 7 + 6);
                            break;
                    }
                }
                #endregion


                // The sales configuration is read once per call and handed to every row object
                // below.
                SalesConfigInfo config = SystemConfigManager.Create<SalesConfigInfo>(true);

                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;

                List<SaleTaskAnalyseInfo> infoList = new List<SaleTaskAnalyseInfo>();
                int totalcount = 0;
                // totalcount is filled by the data layer through the out parameter rather than
                // counted from the rows, so it can be larger than the number of rows returned.
                DataTable table = DAL.SelectSaleTaskAnalyseList(filter, out totalcount);
                foreach (DataRow eachRow in table.Rows)
                {
                    // Each row object receives the same config instance; the ranking method below
                    // passes null instead.
                    infoList.Add(new SaleTaskAnalyseInfo(eachRow, config));
                }

                return new ListAndTotalCount<SaleTaskAnalyseInfo> { TotalCount = totalcount, List = infoList };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 查询销售工作统计-销售任务分析-销售额排名
        /// <summary>
        /// Ranking variant of the task analysis: same filter defaults and row wrapping, but the
        /// range comes only from the explicit bounds or the defaults below, never from TaskStyle.
        /// </summary>
        public ListAndTotalCount<SaleTaskAnalyseInfo> GetSaleTaskAnalyseSortList(SaleTaskAnalyseFilter filter, DateTime? startDate, DateTime? endDate)
        {
            try
            {
                // Each bound defaults on its own: a missing start becomes one month before now,
                // and a missing end becomes now, time of day included.
                filter.StartDate = startDate.HasValue ? startDate.Value : DateTime.Now.AddMonths(-1);
                filter.EndDate = endDate.HasValue ? endDate.Value : DateTime.Now;
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;

                List<SaleTaskAnalyseInfo> infoList = new List<SaleTaskAnalyseInfo>();
                int totalcount = 0;
                DataTable table = DAL.SelectSaleTaskAnalyseSortList(filter, out totalcount);
                foreach (DataRow eachRow in table.Rows)
                {
                    // Rows here are built without a sales configuration, unlike
                    // GetSaleTaskAnalyseList.
                    infoList.Add(new SaleTaskAnalyseInfo(eachRow, null));
                }

                return new ListAndTotalCount<SaleTaskAnalyseInfo> { TotalCount = totalcount, List = infoList };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion
        #region 获取erp数据
        /// <summary>
        /// Fetches per-employee sales and collection figures from the configured ERP product. It
        /// returns up to two lists of ListItem, each holding one item per name in filter.names,
        /// with the amount in Text and the percentage of target in Value. The result list is empty
        /// when sales data does not come from the ERP.
        /// </summary>
        public List<List<Common.Model.ListItem>> GetErp(SaleTaskAnalyseFilter filter)
        {
            // Outer list: the sales list is added first when sales come from the ERP, then the
            // collection list when collections do. A caller must know both settings to tell which
            // index holds which list.
            List<List<Common.Model.ListItem>> lst = new List<List<Common.Model.ListItem>>();
            List<Common.Model.ListItem> listitemsaleRate = new List<Common.Model.ListItem>();//销售率list
            List<Common.Model.ListItem> listitemcollectRate = new List<Common.Model.ListItem>();//回款率list
      
            SalesConfigInfo config = SystemConfigManager.Create<SalesConfigInfo >(true);
            // The whole ERP path runs only when SaleDataSrc is Erp, so a collection-only ERP setup
            // still returns an empty list here.
            if (config.SaleDataSrc == SaleDataSrcType.Erp)
            {
                string msg = "请连接正确的第三方软件。";
                SystemConfigInfo systemconfig = SystemConfigManager.Create<SystemConfigInfo>(true);
                // The configured product type chooses which IERPDataQuery implementation serves
                // both queries below.
                GraspProductType productType = systemconfig.GraspProductType;
                if ((config.SaleDataSrc == SaleDataSrcType.Erp || config.GatheringDataSrc == GatheringDataSrcType.Erp))
                {
                    IERPDataQuery erpDataFinancial;
                    // Only the A8 adapter is built without the current user; the other four
                    // receive CurrentUserInfo.
                    if (productType == GraspProductType.A8)
                    {
                        erpDataFinancial = new A8DataManager();
                    }
                    else if (productType == GraspProductType.V3)
                    {
                        erpDataFinancial = new V3DataManager(CurrentUserInfo);
                    }
                    else if (productType == GraspProductType.CM)
                    {
                        erpDataFinancial = new RENMETRADataManager(CurrentUserInfo);
                    }
                    else if (productType == GraspProductType.HH)
                    {
                        erpDataFinancial = new HHDataManager(CurrentUserInfo);
                    }
                    else if (productType == GraspProductType.GM)
                    {
                        erpDataFinancial = new GMDataManager(CurrentUserInfo);
                    }
                    else
                    {
                        // Any other product type stops with a business message asking the user to
                        // connect the right third-party software; this method has no try/catch, so
                        // it reaches the caller directly.
                        throw new BusinessException(msg);
                    }
                    // Same period resolution as GetSaleTaskAnalyseList, including the yearly
                    // default, so the ERP queries cover the same range as the local report.
                    string taskStyle = !String.IsNullOrEmpty(filter.TaskStyle) ? filter.TaskStyle : "1";
                    switch (taskStyle)
                    {
                        //按年
                        case "1":
                            filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                            break;
                        //按季
                        case "2":
                            switch (filter.Quarter)
                            {
                                //第一季度
                                case 1:
                                    filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                                    filter.EndDate = DateTime.Parse(filter.Year + "-3-31");
                                    break;
                                //第二季度
                                case 2:
                                    filter.StartDate = DateTime.Parse(filter.Year + "-4-1");
                                    filter.EndDate = DateTime.Parse(filter.Year + "-6-30");
                                    break;
                                //第三季度
                                case 3:
                                    filter.StartDate = DateTime.Parse(filter.Year + "-7-1");
                                    filter.EndDate = DateTime.Parse(filter.Year + "-9-30");
                                    break;
                                //第四季度
                                case 4:
                                    filter.StartDate = DateTime.Parse(filter.Year + "-10-1");
                                    filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                                    break;
                            }
                            break;
                        //按月
                        case "3":
                            filter.StartDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-" + DateTime.DaysInMonth(filter.Year, filter.Month));
                            break;
                        //按周
                        case "4":
                            DateTime startday = DateTimeExt.FirstSundayDate(new DateTime(filter.Year, filter.Month, 1));

                            filter.StartDate = startday.AddDays((filter.Week - 1) * 7);
                            filter.EndDate = startday.AddDays((filter.Week - 1) * 7 + 6);
                            break;
                    }

                    // names is a comma-separated list with an optional trailing comma, each entry
                    // as name|target. The full entries, targets included, are passed to the ERP
                    // query, while matching below uses only the part before '|'.
                    string[] thirdBusinessObj = filter.names.TrimEnd(",".ToCharArray()).Split(",".ToCharArray());
                    if (config.SaleDataSrc == SaleDataSrcType.Erp)
                    {
                        // One ERP call returns sales for all names at once; results are matched
                        // back by name, so the output keeps the order of filter.names.
                        var erpEmployeeSaleInfoList = erpDataFinancial.QueryEmployeeSaleInfo(thirdBusinessObj, filter.StartDate, filter.EndDate);

                        foreach (var name in thirdBusinessObj)
                        {


                            var listItem = new Common.Model.ListItem();
                            // Find takes the first ERP record whose Name equals the entry's name
                            // part; duplicate names in filter.names each get that same record.
                            var erpEmployeeSaleInfo = erpEmployeeSaleInfoList.Find(o => o.Name == name.Split('|')[0]);
                            // A figure is reported only when the ERP has the employee and the
                            // entry carries a non-empty target. Text is the money with two
                            // decimals, missing money counting as 0. Value is money divided by
                            // target times 100: 250 against a target of 1000 gives "25.00", a
                            // target of 0 gives "0", and a non-numeric target throws
                            // FormatException.
                            if (erpEmployeeSaleInfo != null && name.Split('|').Length > 1 && !string.IsNullOrEmpty(name.Split('|')[1]))
                            {
                                //销售额
                                listItem.Text = (erpEmployeeSaleInfo.Money.HasValue == true ? erpEmployeeSaleInfo.Money.Value : 0).ToString("#0.00");
                          
                                //销售率
                                listItem.Value = Convert.ToDecimal(name.Split('|')[1]) == 0 ? "0" : ((erpEmployeeSaleInfo.Money.HasValue == true ? erpEmployeeSaleInfo.Money.Value : 0) / Convert.ToDecimal(name.Split('|')[1]) * 100).ToString("#0.00");
                            }
                            else
                            {
                                // Unmatched employees, or entries without a target, still get a
                                // zero item, so positions in the list always line up with
                                // filter.names.
                                listItem.Text = "0";
                                listItem.Value = "0";
                            }
                            listitemsaleRate.Add(listItem);
                        }
                        // The sales list goes in before the collection list, so index 0 holds
                        // sales whenever sales come from the ERP.
                        lst.Add(listitemsaleRate);
                    }
                    // Collections are fetched only when the gathering source is also the ERP, and
                    // they use the same adapter and date range.
                    if (config.GatheringDataSrc == GatheringDataSrcType.Erp)
                    {
                        // Collection figures come back in the same kind of name-keyed list and are
                        // matched the same way as the sales figures.
                        var erpEmployeeGatherList = erpDataFinancial.QueryEmployeePayGathering(thirdBusinessObj, filter.StartDate, filter.EndDate);
                        foreach (var name in thirdBusinessObj)
                        {
                            var listItem = new Common.Model.ListItem();
                            // The rate here is Gathering over the entry's target times 100, with
                            // the same zero-target and missing-target rules as sales.
                            var erpEmployeeGather = erpEmployeeGatherList.Find(o => o.Name == name.Split('|')[0]);
                            if (erpEmployeeGather != null && name.Split('|').Length > 1 && !string.IsNullOrEmpty(name.Split('|')[1]))
                            {
                                //回款额

                                listItem.Text = (erpEmployeeGather.Gathering.HasValue == true ? erpEmployeeGather.Gathering.Value : 0).ToString("#0.00");
                               
                                //回款率
                                listItem.Value = Convert.ToDecimal(name.Split('|')[1]) == 0 ? "0" : ((erpEmployeeGather.Gathering.HasValue == true ? erpEmployeeGather.Gathering.Value : 0) / Convert.ToDecimal(name.Split('|')[1]) * 100).ToString("#0.00");
                               
                            }
                            else
                            {
                                // As with sales, a zero item keeps the collection list aligned
                                // with filter.names.
                                listItem.Text = "0";
                                listItem.Value = "0";
                            }
                            listitemcollectRate.Add(listItem);
                        }
                        // When both sources are the ERP, this list sits at index 1.
                        lst.Add(listitemcollectRate);
                    }
                }
            }
            // Reached with an empty list whenever the ERP path was skipped.
            return lst;
        }

        #endregion

        #region 查询销售工作统计-营业额统计

        /// <summary>
        /// Normalizes the turnover filter and returns one TurnoverStatisticsInfo per row;
        /// TotalCount is taken from the RecordCount column of the first row, or 0 when no rows come
        /// back.
        /// </summary>
        public ListAndTotalCount<TurnoverStatisticsInfo> GetTurnoverStatisticsList(TurnoverStatisticsFilter filter)
        {
            try
            {

                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                // A blank Department becomes "001" rather than an empty string, unlike the funnel
                // and task-analysis filters.
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                // A null Classification1 becomes 0, so the data layer always receives a value.
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.ExcutorTypeID = string.IsNullOrWhiteSpace(filter.ExcutorTypeID) ? string.Empty : filter.ExcutorTypeID;
                // Without a caller-supplied order, rows are sorted by LastMoney descending; the
                // leading space is part of the default text.
                filter.Orderfield = string.IsNullOrWhiteSpace(filter.Orderfield) ? " LastMoney desc" : filter.Orderfield;

                List<TurnoverStatisticsInfo> infoList = new List<TurnoverStatisticsInfo>();
                // The false flag asks for the list form; GetTurnoverStatisticsList_Cototal passes
                // true on the same filter to get the totals.
                DataTable table = DAL.SelectTurnoverStatisticsList(filter, false);
                foreach (DataRow eachRow in table.Rows)
                {
                    infoList.Add(new TurnoverStatisticsInfo(eachRow));
                }

                //共n页，m条记录

                return new ListAndTotalCount<TurnoverStatisticsInfo>
                    {
                        TotalCount = table.Rows.Count > 0 ? Convert.ToInt32(table.Rows[0]["RecordCount"]) : 0,
                        List = infoList
                    };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Totals companion of GetTurnoverStatisticsList. It applies identical defaults so both
        /// calls describe the same rows, then returns the data layer's table untouched.
        /// </summary>
        public DataTable GetTurnoverStatisticsList_Cototal(TurnoverStatisticsFilter filter)
        {
            try
            {

                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.ExcutorTypeID = string.IsNullOrWhiteSpace(filter.ExcutorTypeID) ? string.Empty : filter.ExcutorTypeID;
                filter.Orderfield = string.IsNullOrWhiteSpace(filter.Orderfield) ? " LastMoney desc" : filter.Orderfield;


                // The true flag selects the totals query; the table is returned without wrapping
                // it in info objects.
                DataTable table = DAL.SelectTurnoverStatisticsList(filter, true);
                return table;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 查询销售工作统计-营业额预测

        /// <summary>
        /// Department-level turnover forecast: normalizes the filter, reads the count from the
        /// recordcount column of the first row, and wraps every row in DeptTurnoverPredictInfo.
        /// </summary>
        public ListAndTotalCount<DeptTurnoverPredictInfo> GetDeptTurnoverPredictList(TurnoverPredictFilter filter)
        {
            try
            {
                // Style, CommodityTypeID and Classification1 get the same blank-to-default
                // handling as the turnover filters; the default sort is virtualsum descending.
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY virtualsum desc" : filter.SortField;

                List<DeptTurnoverPredictInfo> infoList = new List<DeptTurnoverPredictInfo>();
                int recordCount = 0;
                DataTable table = DAL.SelectDeptTurnoverPredictList(filter, false);
                // The count is read only when there is a first row and its recordcount text is
                // non-empty; otherwise TotalCount stays 0.
                if (table != null && table.Rows.Count > 0 && !String.IsNullOrEmpty(table.Rows[0]["recordcount"].ToString()))
                {
                    recordCount = Convert.ToInt32(table.Rows[0]["recordcount"].ToString());
                }
                foreach (DataRow eachRow in table.Rows)
                {
                    infoList.Add(new DeptTurnoverPredictInfo(eachRow));
                }

                return new ListAndTotalCount<DeptTurnoverPredictInfo>
                    {
                        TotalCount = recordCount,
                        List = infoList
                    };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Totals companion of GetDeptTurnoverPredictList; its defaults must stay identical to the
        /// list method's for the totals to match the listed rows.
        /// </summary>
        public DataTable GetDeptTurnoverPredictList_ColTotal(TurnoverPredictFilter filter)
        {
            try
            {
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY virtualsum desc" : filter.SortField;


                DataTable table = DAL.SelectDeptTurnoverPredictList(filter, true);
                return table;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Employee-level forecast: same handling as the department list, plus a Department
        /// default, with rows wrapped in EmployeeTurnoverPredictInfo.
        /// </summary>
        public ListAndTotalCount<EmployeeTurnoverPredictInfo> GetEmployeeTurnoverPredictList(TurnoverPredictFilter filter)
        {
            try
            {
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY virtualsum desc" : filter.SortField;
                // Only the employee forecast defaults Department, to "001"; the department
                // forecast leaves it as given.
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;

                List<EmployeeTurnoverPredictInfo> infoList = new List<EmployeeTurnoverPredictInfo>();
                int recordCount = 0;
                DataTable table = DAL.SelectEmployeeTurnoverPredictList(filter, false);
                if (table != null && table.Rows.Count > 0 && !String.IsNullOrEmpty(table.Rows[0]["RecordCount"].ToString()))
                {
                    recordCount = Convert.ToInt32(table.Rows[0]["RecordCount"].ToString());
                }
                foreach (DataRow eachRow in table.Rows)
                {
                    infoList.Add(new EmployeeTurnoverPredictInfo(eachRow));
                }

                //共n页，m条记录
                return new ListAndTotalCount<EmployeeTurnoverPredictInfo>
                    {
                        TotalCount = recordCount,
                        List = infoList
                    };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Totals companion of GetEmployeeTurnoverPredictList, with the same defaults and the true
        /// flag passed to the data layer.
        /// </summary>
        public DataTable GetEmployeeTurnoverPredictList_ColTotal(TurnoverPredictFilter filter)
        {
            try
            {
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY virtualsum desc" : filter.SortField;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;

                DataTable table = DAL.SelectEmployeeTurnoverPredictList(filter, true);
                return table;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 查询销售工作统计-任务状态分析
        /// <summary>
        /// Task-state statistics. This method has no try/catch, so data-layer exceptions reach the
        /// caller as they are instead of as ProgramException.
        /// </summary>
        public ListAndTotalCount<SaleTaskStateStatisticsInfo> GetSaleTaskStateStatisticsList(SaleTaskStateStatisticsFilter filter)
        {
            #region 构造附加参数

            filter.EmployeeTypeID = CurrentUserInfo.TypeID;
            // A Style of "00001" is handled exactly like a blank Style and sent as string.Empty.
            filter.Style = string.IsNullOrWhiteSpace(filter.Style) ||filter.Style == "00001" ? string.Empty : filter.Style;
            // In each of the four classification filters, "000001" counts as blank and is sent as
            // string.Empty.
            filter.Classification1 = string.IsNullOrWhiteSpace(filter.Classification1) || filter.Classification1 == "000001" ? string.Empty : filter.Classification1;
            filter.Classification2 = string.IsNullOrWhiteSpace(filter.Classification2) || filter.Classification2 == "000001" ? string.Empty : filter.Classification2;
            filter.Classification3 = string.IsNullOrWhiteSpace(filter.Classification3) || filter.Classification3 == "000001" ? string.Empty : filter.Classification3;
            filter.Classification4 = string.IsNullOrWhiteSpace(filter.Classification4) || filter.Classification4 == "000001" ? string.Empty : filter.Classification4;
            filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
            filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
            filter.CommonityName = string.IsNullOrWhiteSpace(filter.CommonityName) ? string.Empty : filter.CommonityName;
            filter.Buyer = string.IsNullOrWhiteSpace(filter.Buyer) ? string.Empty : filter.Buyer;
            // Department is the only field here that defaults to a non-empty value, "001".
            filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
            filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? string.Empty : filter.SortField;
            #endregion

            List<SaleTaskStateStatisticsInfo> infos = new List<SaleTaskStateStatisticsInfo>();
            int recordCount = 0;
            // The list form (false) is read with the same RecordCount-of-first-row rule as the
            // forecast lists.
            DataTable table = DAL.SelectSaleTaskStateStatisticsList(filter, false);
            if (table != null && table.Rows.Count > 0 && !String.IsNullOrEmpty(table.Rows[0]["RecordCount"].ToString()))
            {
                recordCount = Convert.ToInt32(table.Rows[0]["RecordCount"].ToString());
            }
            foreach (DataRow eachRow in table.Rows)
            {
                infos.Add(new SaleTaskStateStatisticsInfo(eachRow));
            }
            return new ListAndTotalCount<SaleTaskStateStatisticsInfo>
            {
                TotalCount = recordCount,
                List = infos
            };
        }

        /// <summary>
        /// Totals companion of GetSaleTaskStateStatisticsList; its normalization block must match
        /// the list method's, including the two sentinel values.
        /// </summary>
        public DataTable GetSaleTaskStateStatisticsList_ColTotal(SaleTaskStateStatisticsFilter filter)
        {
            #region 构造附加参数

            filter.EmployeeTypeID = CurrentUserInfo.TypeID;
            filter.Style = string.IsNullOrWhiteSpace(filter.Style) || filter.Style == "00001" ? string.Empty : filter.Style;
            filter.Classification1 = string.IsNullOrWhiteSpace(filter.Classification1) || filter.Classification1 == "000001" ? string.Empty : filter.Classification1;
            filter.Classification2 = string.IsNullOrWhiteSpace(filter.Classification2) || filter.Classification2 == "000001" ? string.Empty : filter.Classification2;
            filter.Classification3 = string.IsNullOrWhiteSpace(filter.Classification3) || filter.Classification3 == "000001" ? string.Empty : filter.Classification3;
            filter.Classification4 = string.IsNullOrWhiteSpace(filter.Classification4) || filter.Classification4 == "000001" ? string.Empty : filter.Classification4;
            filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
            filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
            filter.CommonityName = string.IsNullOrWhiteSpace(filter.CommonityName) ? string.Empty : filter.CommonityName;
            filter.Buyer = string.IsNullOrWhiteSpace(filter.Buyer) ? string.Empty : filter.Buyer;
            filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
            filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? string.Empty : filter.SortField;
            #endregion

            // Returns the totals table unwrapped; like the list method, it has no exception
            // wrapping.
            DataTable table = DAL.SelectSaleTaskStateStatisticsList(filter, true);
        
            return table;
        }

        #endregion

        #region 查询销售工作统计-产品销售
        /// <summary>
        /// Product sales statistics: normalizes the filter, queries the list form, and reads the
        /// record count from the first column of the first row rather than from a named column.
        /// </summary>
        public ListAndTotalCount<SaleTaskProductStatisticsInfo> GetSaleTaskProductStatisticsList(SaleTaskProductStatisticsFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.ExcutorName = string.IsNullOrWhiteSpace(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                filter.AssistorName = string.IsNullOrWhiteSpace(filter.AssistorName) ? string.Empty : filter.AssistorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                // The default sort orders by a.ProductSum descending, written as a complete ORDER
                // BY clause.
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY a.ProductSum desc" : filter.SortField;

                List<SaleTaskProductStatisticsInfo> infos = new List<SaleTaskProductStatisticsInfo>();
                int recordCount = 0;
                // The middle argument is 0 for the list and totals forms and 1 for
                // GetSaleTaskProductStatisticsDetailList.
                DataTable table = DAL.SelectSaleTaskProductStatisticsList(filter, 0, false);
                // This clamp runs after the query, so it changes only the filter object the caller
                // sees afterwards, not the query already issued.
                if (filter.PageIndex < 1)
                {
                    filter.PageIndex = 1;
                }
              

                // Column index 0 is taken as the record count; an empty or whitespace value leaves
                // TotalCount at 0.
                if (table != null && table.Rows.Count > 0 && !string.IsNullOrWhiteSpace(table.Rows[0][0].ToString()))
                {
                    recordCount = Convert.ToInt32(table.Rows[0][0].ToString());
                }
                foreach (DataRow eachRow in table.Rows)
                {
                    infos.Add(new SaleTaskProductStatisticsInfo(eachRow));
                }

                //共n页，m条记录

                return new ListAndTotalCount<SaleTaskProductStatisticsInfo>
                {
                    TotalCount = recordCount,
                    List = infos
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Totals companion of the product list, with identical defaults and the totals flag set to
        /// true.
        /// </summary>
        public DataTable GetSaleTaskProductStatisticsList_ColTotal(SaleTaskProductStatisticsFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.ExcutorName = string.IsNullOrWhiteSpace(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                filter.AssistorName = string.IsNullOrWhiteSpace(filter.AssistorName) ? string.Empty : filter.AssistorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY a.ProductSum desc" : filter.SortField;

                // Same mode argument 0 as the list, with the totals flag set.
                DataTable table = DAL.SelectSaleTaskProductStatisticsList(filter, 0, true);
               

                return table;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Detail form of the product statistics, returned as a raw table; it shares every default
        /// with the list and totals forms.
        /// </summary>
        public DataTable GetSaleTaskProductStatisticsDetailList(SaleTaskProductStatisticsFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.ExcutorName = string.IsNullOrWhiteSpace(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                filter.AssistorName = string.IsNullOrWhiteSpace(filter.AssistorName) ? string.Empty : filter.AssistorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY a.ProductSum desc" : filter.SortField;


                // Mode 1 and no totals flag select the detail rows.
                DataTable table = DAL.SelectSaleTaskProductStatisticsList(filter, 1, false);
                
                return table;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 查询销售工作统计-销售阶段分析
        /// <summary>
        /// Sales stage statistics: normalizes the filter and wraps every returned row in
        /// SaleTaskStageStatisticsInfo.
        /// </summary>
        public ListAndTotalCount<SaleTaskStageStatisticsInfo> GetSaleTaskStageStatisticsList(SaleTaskStageStatisticsFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.ExcutorName = string.IsNullOrWhiteSpace(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? string.Empty : filter.SortField;

                ListAndTotalCount<SaleTaskStageStatisticsInfo> listandtotalcount = new ListAndTotalCount<SaleTaskStageStatisticsInfo>();
              
                // The data layer gets no totals flag or out count here; the whole result comes
                // back in one table.
                DataTable table = DAL.SelectSaleTaskStageStatisticsList(filter);
                foreach (DataRow eachRow in table.Rows)
                {
                    listandtotalcount.List.Add(new SaleTaskStageStatisticsInfo(eachRow));
                }
                // TotalCount is simply the number of rows returned, so it never reflects a larger
                // set beyond this table.
                listandtotalcount.TotalCount = listandtotalcount.List.Count;

                return listandtotalcount;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 查询销售工作统计-销售阶段查询
        /// <summary>
        /// Stage query list. Apart from the user's TypeID, the filter goes to the data layer
        /// exactly as the caller built it, with no defaults applied.
        /// </summary>
        public ListAndTotalCount<SaleTaskStageQueryInfo> GetSaleTaskStageQueryList(SaleTaskStageQueryFilter filter)
        {
            try
            {
                // No blank-to-empty normalization happens here, so null text fields reach the data
                // layer as null.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;

                List<SaleTaskStageQueryInfo> infos = new List<SaleTaskStageQueryInfo>();
                DataTable table = DAL.SelectSaleTaskStageQueryList(filter, false);
                int recordCount = 0;
                if (table != null && table.Rows.Count > 0 && !String.IsNullOrEmpty(table.Rows[0]["RecordCount"].ToString()))
                {
                    recordCount = Convert.ToInt32(table.Rows[0]["RecordCount"].ToString());
                }
                foreach (DataRow eachRow in table.Rows)
                {
                    infos.Add(new SaleTaskStageQueryInfo(eachRow));
                }
                return new ListAndTotalCount<SaleTaskStageQueryInfo>
                {
                    TotalCount = recordCount,
                    List = infos
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// Totals companion of GetSaleTaskStageQueryList, likewise applying no defaults beyond the
        /// user's TypeID.
        /// </summary>
        public DataTable GetSaleTaskStageQueryList_ColTotal(SaleTaskStageQueryFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;

                // The true flag switches the same query to its totals form.
                DataTable table = DAL.SelectSaleTaskStageQueryList(filter, true);
               
                return table;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion
        #region 查询销售管理统计-营业额统计详细
        /// <summary>
        /// Detail rows behind a turnover statistics cell, wrapped as SalesTaskInfo without any
        /// sales configuration.
        /// </summary>
        public ListAndTotalCount<SalesTaskInfo> GetTurnoverStatisticsDetail(TurnoverStatisticsFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                List<SalesTaskInfo> salestasklist = new List<SalesTaskInfo>();
                DataTable table = DAL.SelectTurnoverStatisticsDetail(filter);
                foreach (DataRow eachRow in table.Rows)
                {
                    salestasklist.Add(new SalesTaskInfo(eachRow, null));
                }
                // The count is the RecordCount of the first row, or 0 when nothing comes back; the
                // rows themselves can be fewer than that count.
                return new ListAndTotalCount<SalesTaskInfo> { TotalCount = table.Rows.Count > 0 ? Convert.ToInt32(table.Rows[0]["RecordCount"]) : 0, List = salestasklist };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 查询销售管理统计-营业额统计详细
        /// <summary>
        /// Employee-level detail rows behind a turnover forecast figure, wrapped and counted the
        /// same way as the turnover details.
        /// </summary>
        public ListAndTotalCount<SalesTaskInfo> GetTurnoverPredictEmployeeDetails(TurnoverPredictFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                List<SalesTaskInfo> salestasklist = new List<SalesTaskInfo>();
                // The employee variant calls TurnoverPredictEmployeeDetails; the department
                // variant below calls TurnoverPredictDetails.
                DataTable table = DAL.TurnoverPredictEmployeeDetails(filter);
                foreach (DataRow eachRow in table.Rows)
                {
                    salestasklist.Add(new SalesTaskInfo(eachRow, null));
                }
                return new ListAndTotalCount<SalesTaskInfo> { TotalCount = table.Rows.Count > 0 ? Convert.ToInt32(table.Rows[0]["RecordCount"]) : 0, List = salestasklist };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion
        #region 查询销售管理统计-营业额统计详细
        /// <summary>
        /// Department-level detail rows behind a turnover forecast figure, with the same wrapping
        /// and count rule as the employee variant.
        /// </summary>
        public ListAndTotalCount<SalesTaskInfo> GetTurnoverPredictDepartmentDetails(TurnoverPredictFilter filter)
        {
            try
            {
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                List<SalesTaskInfo> salestasklist = new List<SalesTaskInfo>();
                // Only the data-layer call differs from GetTurnoverPredictEmployeeDetails.
                DataTable table = DAL.TurnoverPredictDetails(filter);
                foreach (DataRow eachRow in table.Rows)
                {
                    salestasklist.Add(new SalesTaskInfo(eachRow, null));
                }
                return new ListAndTotalCount<SalesTaskInfo> { TotalCount = table.Rows.Count > 0 ? Convert.ToInt32(table.Rows[0]["RecordCount"]) : 0, List = salestasklist };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 客户分析统计

        /// <summary>
        /// 获取业绩统计数据表
        /// </summary>
        /// <param name="filter">业绩统计条件</param>
        /// <returns>业绩统计数据表</returns>
        public List<DataTable> GetPercentTable(SaleStaFilter filter)
        {
            try
            {
                // The result always holds two tables in fixed order: index 0 for the current
                // period and index 1 for the same period a year earlier.
                List<DataTable> dtList = new List<DataTable>();
                //同期
                filter.T = true;
                // The first query runs with T set to true and the caller's curDate.
                dtList.Add(DAL.SelectPercent(filter));

                //去年同期
                //备注去年同期的时候，只对年份-1
                filter.curDate = filter.curDate.AddYears(-1);
                // curDate is moved back one year on the caller's own filter and stays moved after
                // the method returns, so reusing the filter shifts it back again; AddYears turns
                // 29 February into 28 February.
                filter.T = false;
                dtList.Add(DAL.SelectPercent(filter));
                // Both tables come from SelectPercent, told apart only by T and the shifted
                // curDate.
                return dtList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Checks that the range is long enough for the chosen date unit, then returns the chain
        /// comparison data set from a freshly created data-access object.
        /// </summary>
        public DataSet GetChainData(SaleStaFilter filter)
        {
            try
            {
                // TimeSpan.Days counts whole days only, so a span of 89 days and 23 hours counts
                // as 89.
                TimeSpan ts = filter.EndDate.Subtract(filter.BeginDate);
                // In this method, dateUnit 2 is quarter (at least 90 days), 3 is month (30), 4 is
                // week (7) and 5 is day; any other value skips validation.
                if (filter.dateUnit == 2 && ts.Days < 90)
                {
                    throw  new BusinessException("时间单位是季，时间段不能小于90天。");
                }
                if (filter.dateUnit == 3 && ts.Days < 30)
                {
                    throw new BusinessException("时间单位是月，时间段不能小于30天。");
                }
                if (filter.dateUnit == 4 && ts.Days < 7)
                {
                    throw new BusinessException("时间单位是周，时间段不能小于7天。");
                }
                // Because Days truncates toward zero, the day-unit check rejects a range only when
                // EndDate is at least one whole day before BeginDate.
                if (filter.dateUnit == 5 && ts.Days < 0)
                {
                    throw new BusinessException("时间单位是天，时间段不能小于1天。");
                }
                // A new data-access object is created for this call instead of using the DAL
                // field; the checks above are thrown inside the try, so they pass through the same
                // catch clauses.
                SalesTaskStatisticsManageDAL dal = new SalesTaskStatisticsManageDAL();
                return dal.SelectChain(filter);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// Trend data: the same range-length checks as GetChainData, followed by a single
        /// SelectThreads query.
        /// </summary>
        public DataTable GetSaleThredsData(SaleStaFilter filter)
        {
            try
            {
                TimeSpan ts = filter.EndDate.Subtract(filter.BeginDate);
                // The unit numbers here are one lower than in GetChainData: 1 is quarter, 2 is
                // month, 3 is week and 4 is day.
                if (filter.dateUnit == 1 && ts.Days < 90)
                {
                    throw new BusinessException("时间单位是季，时间段不能小于90天。");
                }
                if (filter.dateUnit == 2 && ts.Days < 30)
                {
                    throw new BusinessException("时间单位是月，时间段不能小于30天。");
                }
                if (filter.dateUnit == 3 && ts.Days < 7)
                {
                    throw new BusinessException("时间单位是周，时间段不能小于7天。");
                }
                // As in GetChainData, the day check rejects only ranges that run backwards by at
                // least one whole day.
                if (filter.dateUnit == 4 && ts.Days < 0)
                {
                    throw new BusinessException("时间单位是天，时间段不能小于1天。");
                }
                SalesTaskStatisticsManageDAL dal = new SalesTaskStatisticsManageDAL();
                return dal.SelectThreads(filter);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// Passes the expectation filter straight to the data layer and returns its data set; no
        /// TypeID is stamped on the filter and there is no exception wrapping.
        /// </summary>
        public DataSet GetSaleExprect(SaleExpectFilter filter)
        {
            // Uses its own data-access instance, like the chain and trend methods.
            SalesTaskStatisticsManageDAL dal = new SalesTaskStatisticsManageDAL();
            DataSet ds = dal.SelectSaleExpect(filter);

            return ds;
        }
        #endregion

        #region 获取销售任务统计

        /// <summary>
        /// Returns the sales task totals for the current user's TypeID over the given start and end
        /// dates.
        /// </summary>
        public DataTable GetSalesTaskTotalData(DateTime startDate, DateTime endDate)
        {
            try
            { 
                
                SalesTaskStatisticsManageDAL dal = new SalesTaskStatisticsManageDAL();
                DataTable Result;
                // The dates are passed through unchanged, with no check that startDate comes
                // before endDate.
                Result = dal.SelectSalesTaskTotalData(CurrentUserInfo.TypeID, startDate, endDate);
                return Result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
        }


        #endregion
    }
}
