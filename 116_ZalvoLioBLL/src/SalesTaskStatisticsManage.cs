/*
 * Builds the sales-task statistics reports. Each public method fills defaults into the caller's
 * filter object in place and stamps it with the current user's TypeID. It then runs one
 * SalesTaskStatisticsManageDAL query and turns the resulting DataTable into typed info objects
 * with a total count, a raw DataTable, or, for the funnel comparison, a finished HTML table
 * string. Most list methods have a totals partner (suffix _ColTotal or _Cototal) that applies the
 * same defaults and passes true to the same DAL query. The two period reports first derive
 * StartDate and EndDate from year, quarter, month or week fields. Outside the task-state pair,
 * unexpected exceptions are logged and rewrapped as ProgramException, while CrmCustomException
 * passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 销售任务统计分析报表[业务逻辑类]
    /// </summary>
    public class SalesTaskStatisticsManage : CrmBllBase
    {
        /// <summary>
        /// The single data-access object used by every method. It is created once per manager
        /// instance, so all queries made through this instance share it.
        /// </summary>
        private SalesTaskStatisticsManageDAL DAL;

        public SalesTaskStatisticsManage()
        {
            // Every method dereferences DAL without a null check, so this assignment has to stay
            // in the constructor.
            this.DAL = new SalesTaskStatisticsManageDAL();
        }

        /// <summary>
        /// 获取员工漏斗对比分析列表数据
        /// </summary>
        /// <param name="filter">过滤条件对象</param>
        /// <returns></returns>
        public string GetEmployeeLeakAnalyseList(EmployeeLeakAnalyseFilter filter)
        {
            // Turns the chosen period into StartDate and EndDate, fills blank text filters, and
            // runs two queries. It then renders one HTML table: nine fixed columns when no report
            // states exist, otherwise the same nine columns plus two per report state.
            try
            {
                // A null or empty TaskStyle is treated as "1", the whole-year period. Any value
                // other than "1" to "4" leaves StartDate and EndDate exactly as the caller set
                // them.
                string taskStyle = !string.IsNullOrEmpty(filter.TaskStyle) ? filter.TaskStyle : "1";

                if (taskStyle == "1")
                {
                    // Each bound is built by joining the numeric year with month and day text and
                    // parsing it with DateTime.Parse under the current culture. The year therefore
                    // runs from month 1 day 1 to month 12 day 31.
                    filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                    filter.EndDate = DateTime.Parse(filter.Year+"-12-31");
                }
                else if (taskStyle == "2")
                {
                    // A Quarter outside 1 to 4 matches no case, so both dates keep whatever the
                    // filter already held. Quarter 2, for example, covers months 4 through 6 and
                    // ends on day 30.
                    switch (filter.Quarter)
                    {
                        case 1:
                            filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-3-31");
                            break;
                        case 2:
                            filter.StartDate = DateTime.Parse(filter.Year + "-4-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-6-30");
                            break;
                        case 3:
                            filter.StartDate = DateTime.Parse(filter.Year + "-7-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-9-30");
                            break;
                        case 4:
                            filter.StartDate = DateTime.Parse(filter.Year + "-10-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                            break;
                    }

                }
                else if (taskStyle == "3")
                {
                    // Month has to be 1 to 12, because DaysInMonth throws for anything else; that
                    // exception is caught below and rewrapped. The end day comes from DaysInMonth,
                    // so month 2 ends on day 28 or 29 depending on the year and month 4 ends on
                    // day 30.
                    filter.StartDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-1");
                    filter.EndDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-" + DateTime.DaysInMonth(filter.Year, filter.Month));
                }
                else if (taskStyle == "4")
                {
                    // WeekDate carries a label followed by a start and end in parentheses, joined
                    // by '-'. Everything after the first '(' is kept and a trailing ')' is
                    // trimmed. With no '(' at all, IndexOf returns -1 and the whole string is
                    // used. The range is then split on '-', so neither bound may itself contain
                    // '-', or index 1 picks up the wrong piece.
                    string weekDate = filter.WeekDate.Substring(filter.WeekDate.IndexOf("(") + 1).TrimEnd(')');

                    filter.StartDate = DateTime.Parse(weekDate.Split('-')[0]);
                    filter.EndDate = DateTime.Parse(weekDate.Split('-')[1]);
                }

                // The signed-in user's TypeID always overwrites anything the caller supplied, so
                // the query is scoped by the current user's type whatever the input.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                // Null or whitespace-only text filters collapse to string.Empty so the DAL never
                // receives null. A value with content is passed as is, surrounding spaces
                // included.
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                filter.SaleStyleTypeID = string.IsNullOrWhiteSpace(filter.SaleStyleTypeID) ? string.Empty : filter.SaleStyleTypeID;

                // Report states are loaded for the normalized sale style. Their row order fixes
                // both the extra header columns and the per-row amount/count pairs, since all
                // three loops below iterate this same table.
                DataTable saleReportStates = DAL.SelectEmployeeLeakAnalyse_ReportStatus(filter.SaleStyleTypeID);
                // Each result row is read for Name, Target, Total, LastMoney, invented, evolve,
                // lose and SaleTaskCount. When states exist, it also needs one
                // <description>_<id>_total and one _count column per state.
                DataTable result = DAL.SelectEmployeeLeakAnalyseList(filter);

                //动态添加HTML表格
                StringBuilder sb = new StringBuilder();
                // The whole report is returned as one markup string. Name and Description values
                // go through WebUtility.HtmlEncode before insertion, so characters such as '<' or
                // '&' in them show as text.
                sb.Append("<table width=\"100%\" border=\"0\" cellspacing=\"1\" cellpadding=\"0\" bgcolor=\"#C5CED7\"  id=\"tableReport\">");

                // A null or empty state table selects the simple layout with a single header row.
                // Otherwise a two-row header is built so each state can sit above its own amount
                // and count sub-columns.
                if (saleReportStates == null || saleReportStates.Rows.Count == 0)
                {
                    sb.Append(@"
                        <tr style=""background-color:#E9E9E9;color:#0C5812;font-weight:bold"">
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;职员</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;销售任务</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;跟单完成金额</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;任务完成率</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;跟单数量</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗金额</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;销售预计</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗进展系数</td>
		                <td class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗流失系数</td>
                        </tr>");
                    //无报表状态
                    foreach (DataRow dr in result.Rows)
                    {
                        // DBNull amounts read as 0. A missing target therefore blanks both
                        // target-based percentage cells instead of dividing by zero.
                        double Target = Convert.IsDBNull(dr["Target"]) ? 0 : Convert.ToDouble(dr["Target"]);
                        double Total = Convert.IsDBNull(dr["Total"]) ? 0 : Convert.ToDouble(dr["Total"]);
                        double LastMoney = Convert.IsDBNull(dr["LastMoney"]) ? 0 : Convert.ToDouble(dr["LastMoney"]);
                        double invented = Convert.IsDBNull(dr["invented"]) ? 0 : Convert.ToDouble(dr["invented"]);
                        double evolve = Convert.IsDBNull(dr["evolve"]) ? 0 : Convert.ToDouble(dr["evolve"]);
                        double lose = Convert.IsDBNull(dr["lose"]) ? 0 : Convert.ToDouble(dr["lose"]);

                        sb.Append("<tr style=\"color:black;background-color:white\">");
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", System.Net.WebUtility.HtmlEncode(Convert.ToString(dr["Name"])));
                        // The C2 format prints currency with the current culture's symbol and two
                        // decimals, so 1234.5 shows as the culture's equivalent of 1,234.50.
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0:C2}</td>", Target);
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0:C2}</td>", LastMoney);
                        // Completion rate is LastMoney divided by Target in the p format, which
                        // multiplies by 100. For example, 750 against 1000 gives 0.75, printed as
                        // 75.00 % or its culture equivalent. Target 0 leaves the cell empty.
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", Target == 0 ? string.Empty : string.Format("{0:p}", LastMoney / Target));
                        // SaleTaskCount is written as the raw cell value, so a DBNull count prints
                        // as an empty cell.
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", dr["SaleTaskCount"]);
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0:C2}</td>", invented);
                        // The sales forecast adds the funnel amount to the completed money before
                        // dividing by the target. For example, 600 completed plus 300 in the
                        // funnel against 1000 gives 90 %.
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", Target == 0 ? string.Empty : string.Format("{0:p}", (LastMoney + invented) / Target));
                        // The progress and loss coefficients both divide by Total and are blank
                        // when Total is 0. For example, evolve 20 and lose 5 over Total 50 print
                        // 40 % and 10 %.
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", Total == 0 ? string.Empty : string.Format("{0:p}", evolve / Total));
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", Total == 0 ? string.Empty : string.Format("{0:p}", lose / Total));
                        sb.Append("</tr>");
                    }

                }
                else
                {
                    //有报表状态
                    sb.Append(@"
                        <tr style=""background-color:#E9E9E9;color:#0C5812;font-weight:bold"">
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;职员</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;销售任务</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;跟单完成金额</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;任务完成率</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;跟单数量</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗金额</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;销售预计</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗进展系数</td>
		                <td rowspan=""2"" class=""nowrap"" style=""vertical-align:middle; text-align:center"">&nbsp;漏斗流失系数</td>");
                    //自定义报表状态
                    foreach (DataRow dt in saleReportStates.Rows)
                    {
                        // The nine fixed header cells span two rows via rowspan, so this first row
                        // continues with one colspan-2 cell per state showing its encoded
                        // Description. Three states add six columns.
                        sb.AppendFormat("<td colspan=\"2\" style=\"vertical-align:middle; text-align:center\" class=\"nowrap\">&nbsp;{0}</td>", System.Net.WebUtility.HtmlEncode(Convert.ToString(dt["Description"])));
                    }

                    // The second header row holds only the amount and count sub-headings, two per
                    // state, filling the slots under each colspan-2 cell. The fixed columns need
                    // nothing here because their rowspan already covers this row.
                    sb.Append("<tr style=\"background-color:#E9E9E9;color:#0C5812;height:20px;font-weight:bold\">");
                    foreach (DataRow item in saleReportStates.Rows)
                    {
                        sb.Append("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">&nbsp;跟单金额</td><td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">&nbsp;跟单数量</td>");
                    }
                    sb.Append("</tr>");
                    foreach (DataRow dr in result.Rows)
                    {
                        // These values and zero rules match the layout without states. A change to
                        // any of the nine leading cells has to be copied to the other branch to
                        // keep the two layouts consistent.
                        double Target = Convert.IsDBNull(dr["Target"]) ? 0 : Convert.ToDouble(dr["Target"]);
                        double Total = Convert.IsDBNull(dr["Total"]) ? 0 : Convert.ToDouble(dr["Total"]);
                        double LastMoney = Convert.IsDBNull(dr["LastMoney"]) ? 0 : Convert.ToDouble(dr["LastMoney"]);
                        double invented = Convert.IsDBNull(dr["invented"]) ? 0 : Convert.ToDouble(dr["invented"]);
                        double evolve = Convert.IsDBNull(dr["evolve"]) ? 0 : Convert.ToDouble(dr["evolve"]);
                        double lose = Convert.IsDBNull(dr["lose"]) ? 0 : Convert.ToDouble(dr["lose"]);

                        sb.Append("<tr style=\"color:black;background-color:white\">");
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", System.Net.WebUtility.HtmlEncode(Convert.ToString(dr["Name"])));
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0:C2}</td>", Target);
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0:C2}</td>", LastMoney);
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", Target == 0 ? string.Empty : string.Format("{0:p}", LastMoney / Target));
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", dr["SaleTaskCount"]);
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0:C2}</td>", invented);
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", Target == 0 ? string.Empty : string.Format("{0:p}", (LastMoney + invented) / Target));
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", Total == 0 ? string.Empty : string.Format("{0:p}", evolve / Total));
                        sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0}</td>", Total == 0 ? string.Empty : string.Format("{0:p}", lose / Total));

                        // For each state, in the same order as the header, the amount and count
                        // are looked up by a composed column name: the description, "_", the state
                        // id, then "_total" or "_count". DataTable column lookup ignores case when
                        // the name is unambiguous, so "description" reads the same field as
                        // "Description" above. A state with no matching result column throws, and
                        // that exception is rewrapped below.
                        foreach (DataRow dt in saleReportStates.Rows)
                        {
                            sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0:C2}</td>", dr[dt["description"].ToString() + "_" + dt["id"].ToString() + "_total"]);
                            // The #.## pattern drops trailing zeros and prints 0 as an empty cell:
                            // 3 prints as 3 and 2.5 as 2.5.
                            sb.AppendFormat("<td class=\"nowrap\" style=\"vertical-align:middle; text-align:center\">{0:#.##}</td>", dr[dt["description"].ToString() + "_" + dt["id"].ToString() + "_count"]);
                        }
                        sb.Append("</tr>");
                    }                   
                }
                sb.Append("</table>");
                return sb.ToString();
            }
            catch (CrmCustomException ex)
            {
                // A CrmCustomException is rethrown with its stack intact, so the caller receives
                // its own message unchanged.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its full text under the generic unknown-error
                // message. It is then replaced by a ProgramException that carries only the
                // original message, so callers handle a single exception type.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取任务统计分析列表数据
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<SaleTaskAnalyseInfo> GetSaleTaskAnalyseList(SaleTaskAnalyseFilter filter)
        {
            // Period handling for styles 1 to 3 matches the funnel report. Only the weekly style
            // differs: it computes the week from Year, Month and Week numbers instead of parsing a
            // label.
            try
            {
                // An empty TaskStyle again falls back to the whole-year style, and unknown styles
                // leave the caller's dates untouched.
                string taskStyle = !string.IsNullOrEmpty(filter.TaskStyle) ? filter.TaskStyle : "1";

                if (taskStyle == "1")
                {
                    filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                    filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                }
                else if (taskStyle == "2")
                {
                    switch (filter.Quarter)
                    {
                        case 1:
                            filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-3-31");
                            break;
                        case 2:
                            filter.StartDate = DateTime.Parse(filter.Year + "-4-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-6-30");
                            break;
                        case 3:
                            filter.StartDate = DateTime.Parse(filter.Year + "-7-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-9-30");
                            break;
                        case 4:
                            filter.StartDate = DateTime.Parse(filter.Year + "-10-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                            break;
                    }

                }
                else if (taskStyle == "3")
                {
                    filter.StartDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-1");
                    filter.EndDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-" + DateTime.DaysInMonth(filter.Year, filter.Month));
                }
                else if (taskStyle == "4")
                {
                    // Weeks are counted from the date FirstSundayDate returns for the month's
                    // first day. Week N covers that anchor plus (N-1)*7 through (N-1)*7+6 days, so
                    // Week 3 spans days 14 to 20 after the anchor, seven days inclusive. A Month
                    // outside 1 to 12 makes the DateTime constructor throw; that exception is
                    // caught and rewrapped below.
                    var firstSunday = new DateTime(filter.Year, filter.Month, 1).FirstSundayDate();
                    filter.StartDate = firstSunday.AddDays((filter.Week - 1) * 7);
                    filter.EndDate = firstSunday.AddDays((filter.Week - 1) * 7 + 6);
                }

                // The user type and blank-text handling follow the funnel report, applied here to
                // CreatorName and Department only.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;

                List<SaleTaskAnalyseInfo> list = new List<SaleTaskAnalyseInfo>();
                int recordCount = 0;
                // TotalCount comes from the DAL's out parameter rather than from dt.Rows.Count.
                DataTable dt =this.DAL.SelectSaleTaskAnalyseList(filter, out recordCount);
                foreach (DataRow row in dt.Rows)
                {
                    // Each DataRow is mapped by the SaleTaskAnalyseInfo row constructor, keeping
                    // the table's order.
                    list.Add(new SaleTaskAnalyseInfo(row));
                }

                ListAndTotalCount<SaleTaskAnalyseInfo> result = new ListAndTotalCount<SaleTaskAnalyseInfo> {TotalCount=recordCount, List=list };
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取营业额统计表列表数据
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<TurnoverStatisticsInfo> GetTurnoverStatisticsList(TurnoverStatisticsFilter filter)
        {
            try
            {
                // A blank Department falls back to "001", a blank Orderfield to " LastMoney desc",
                // and a null Classification1 to 0. The _Cototal method below sets the same values,
                // so any change here has to be mirrored there to keep the totals query on the same
                // filter.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;//默认查询集团
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.ExcutorTypeID = string.IsNullOrWhiteSpace(filter.ExcutorTypeID) ? string.Empty : filter.ExcutorTypeID;
                // This default is a column and direction with a leading space and no ORDER BY
                // keyword, unlike the SortField defaults of the forecast and product reports. A
                // caller's value takes its place unchanged.
                filter.Orderfield = string.IsNullOrWhiteSpace(filter.Orderfield) ? " LastMoney desc" : filter.Orderfield;

                List<TurnoverStatisticsInfo> list = new List<TurnoverStatisticsInfo>();
                // Passing false returns the list rows; the totals method passes true to the same
                // query.
                DataTable dt = DAL.SelectTurnoverStatisticsList(filter, false);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new TurnoverStatisticsInfo(row));
                }

                // TotalCount is read from the RecordCount column of the first row, so the result
                // has to include that column. An empty table gives 0, while a DBNull RecordCount
                // makes Convert.ToInt32 throw, which surfaces as ProgramException.
                ListAndTotalCount<TurnoverStatisticsInfo> result = new ListAndTotalCount<TurnoverStatisticsInfo> { TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0, List = list };
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取职员营业额统计表最后一行列值合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetTurnoverStatisticsList_Cototal(TurnoverStatisticsFilter filter)
        {
            try
            {
                // Applies exactly the defaults of GetTurnoverStatisticsList, then passes true and
                // returns the DAL table untouched so the caller can read the totals for the last
                // row.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;//默认查询集团
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.ExcutorTypeID = string.IsNullOrWhiteSpace(filter.ExcutorTypeID) ? string.Empty : filter.ExcutorTypeID;
                filter.Orderfield = string.IsNullOrWhiteSpace(filter.Orderfield) ? " LastMoney desc" : filter.Orderfield;

                DataTable dt = DAL.SelectTurnoverStatisticsList(filter, true);
                return dt;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取营业额预测表(部门)
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<DeptTurnoverPredictInfo> GetDeptTurnoverPredictList(TurnoverPredictFilter filter)
        {
            try
            {
                // A blank Style becomes empty, a null Classification1 becomes 0, and SortField
                // defaults to descending virtualsum. Department is left as given here, unlike the
                // employee forecast below.
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY virtualsum desc" : filter.SortField;

                List<DeptTurnoverPredictInfo> list = new List<DeptTurnoverPredictInfo>();
                int recordCount = 0;

                // Passing false returns the list rows; the department totals method passes true.
                DataTable dt = DAL.SelectDeptTurnoverPredictList(filter, false);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The count is parsed only when the first row's value has text.
                    // DBNull.ToString() is empty, so a null count leaves TotalCount at 0 instead
                    // of throwing, which differs from the turnover statistics path.
                    if (!string.IsNullOrEmpty(dt.Rows[0]["recordcount"].ToString()))
                    {
                        recordCount = Convert.ToInt32(dt.Rows[0]["recordcount"].ToString());
                    }
                }

                foreach (DataRow row in dt.Rows)
                {
                    // Each returned row becomes one DeptTurnoverPredictInfo, in table order.
                    list.Add(new DeptTurnoverPredictInfo(row));
                }

                ListAndTotalCount<DeptTurnoverPredictInfo> result = new ListAndTotalCount<DeptTurnoverPredictInfo> {TotalCount=recordCount, List = list };

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取营业额预测表(部门)最后一行列值合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetDeptTurnoverPredictList_ColTotal(TurnoverPredictFilter filter)
        {
            try
            {
                // Mirrors the defaults of GetDeptTurnoverPredictList, then passes true and returns
                // the raw table for the totals row.
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY virtualsum desc" : filter.SortField;

                DataTable dt = DAL.SelectDeptTurnoverPredictList(filter, true);
                return dt;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取营业额预测表(职员)
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<EmployeeTurnoverPredictInfo> GetEmployeeTurnoverPredictList(TurnoverPredictFilter filter)
        {
            try
            {
                // Uses the department forecast's defaults plus a Department fallback of "001". The
                // totals method below has to keep the same six assignments.
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY virtualsum desc" : filter.SortField;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;//默认集团

                List<EmployeeTurnoverPredictInfo> list = new List<EmployeeTurnoverPredictInfo>();
                int recordCount = 0;

                // Passing false returns the list rows. The count is then read with the same
                // empty-text guard as the department forecast, so a DBNull count yields 0.
                DataTable dt = DAL.SelectEmployeeTurnoverPredictList(filter, false);
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(dt.Rows[0]["RecordCount"].ToString()))
                    {
                        recordCount = Convert.ToInt32(dt.Rows[0]["RecordCount"].ToString());
                    }
                }

                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new EmployeeTurnoverPredictInfo(row));
                }

                ListAndTotalCount<EmployeeTurnoverPredictInfo> result = new ListAndTotalCount<EmployeeTurnoverPredictInfo> {TotalCount=recordCount, List = list };
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取营业额预测表(职员)最后一行列值合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetEmployeeTurnoverPredictList_ColTotal(TurnoverPredictFilter filter)
        {
            try
            {
                // Mirrors the defaults of GetEmployeeTurnoverPredictList, then passes true and
                // returns the raw table for the totals row.
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY virtualsum desc" : filter.SortField;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;//默认集团

                DataTable dt = DAL.SelectEmployeeTurnoverPredictList(filter, true);
                return dt;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取销售任务状态统计列表数据
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<SaleTaskStateStatisticsInfo> GetSaleTaskStateStatisticsList(SaleTaskStateStatisticsFilter filter)
        {
            // This method and its totals partner have no try/catch. DAL or conversion failures
            // therefore reach the caller as their original exception types instead of being logged
            // and wrapped as ProgramException.
            filter.EmployeeTypeID = CurrentUserInfo.TypeID;
            // A Style of "00001" and a Classification of "000001" are treated like blanks and sent
            // as string.Empty, so those exact codes never reach the DAL as filter values.
            filter.Style = string.IsNullOrWhiteSpace(filter.Style) || filter.Style == "00001" ? string.Empty : filter.Style;
            filter.Classification1 = string.IsNullOrWhiteSpace(filter.Classification1) || filter.Classification1 == "000001" ? string.Empty : filter.Classification1;
            filter.Classification2 = string.IsNullOrWhiteSpace(filter.Classification2) || filter.Classification2 == "000001" ? string.Empty : filter.Classification2;
            filter.Classification3 = string.IsNullOrWhiteSpace(filter.Classification3) || filter.Classification3 == "000001" ? string.Empty : filter.Classification3;
            filter.Classification4 = string.IsNullOrWhiteSpace(filter.Classification4) || filter.Classification4 == "000001" ? string.Empty : filter.Classification4;
            filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
            filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
            filter.CommonityName = string.IsNullOrWhiteSpace(filter.CommonityName) ? string.Empty : filter.CommonityName;
            filter.Buyer = string.IsNullOrWhiteSpace(filter.Buyer) ? string.Empty : filter.Buyer;
            // Department falls back to "001" while SortField defaults to empty. Apart from the
            // user type, every other text field is made non-null.
            filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;//默认集团
            filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? string.Empty : filter.SortField;

            List<SaleTaskStateStatisticsInfo> list = new List<SaleTaskStateStatisticsInfo>();
            int recordCount = 0;
            // Passing false returns the list rows. The count comes from the first row's
            // RecordCount with the same empty-text guard used by the forecast reports.
            DataTable dt = this.DAL.SelectSaleTaskStateStatisticsList(filter, false);

            if (dt != null && dt.Rows.Count > 0)
            {
                if (!string.IsNullOrEmpty(dt.Rows[0]["RecordCount"].ToString()))
                {
                    recordCount = Convert.ToInt32(dt.Rows[0]["RecordCount"].ToString());
                }
            }

            foreach (DataRow row in dt.Rows)
            {
                list.Add(new SaleTaskStateStatisticsInfo(row));
            }

            ListAndTotalCount<SaleTaskStateStatisticsInfo> result = new ListAndTotalCount<SaleTaskStateStatisticsInfo> { TotalCount=recordCount, List = list };
            return result;
        }

        /// <summary>
        /// 获取销售任务状态统计列表数据最后一行列值合计
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public DataTable GetSaleTaskStateStatisticsList_ColTotal(SaleTaskStateStatisticsFilter filter)
        {
            // This normalization has to stay in step with GetSaleTaskStateStatisticsList, so that
            // the totals row is computed over the same filter as the list.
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
            filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;//默认集团
            filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? string.Empty : filter.SortField;

            DataTable dt = this.DAL.SelectSaleTaskStateStatisticsList(filter, true);

            return dt;
        }

        /// <summary>
        /// 获取销售任务产品统计列表数据
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<SaleTaskProductStatisticsInfo> GetSaleTaskProductStatisticsList(SaleTaskProductStatisticsFilter filter)
        {
            try
            {
                // Department defaults to empty here rather than "001", and SortField defaults to
                // descending a.ProductSum. Classification1 null becomes 0.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.ExcutorName = string.IsNullOrWhiteSpace(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                filter.AssistorName = string.IsNullOrWhiteSpace(filter.AssistorName) ? string.Empty : filter.AssistorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY a.ProductSum desc" : filter.SortField;

                List<SaleTaskProductStatisticsInfo> list = new List<SaleTaskProductStatisticsInfo>();
                int recordCount = 0;
                // The middle argument is 0 for this list and for the totals call, and 1 for the
                // detail query further down. The last argument selects totals.
                DataTable dt = this.DAL.SelectSaleTaskProductStatisticsList(filter, 0, false);

                // A PageIndex below 1 is raised to 1 on the caller's filter object, so the caller
                // sees the corrected value after this returns.
                if (filter.PageIndex < 1)
                {
                    filter.PageIndex = 1;
                }

                if (dt != null && dt.Rows.Count > 0)
                {
                    // The total count is taken by position from the first column of the first row,
                    // not by name, so the DAL result has to keep the count in column 0. Blank or
                    // whitespace text leaves it at 0.
                    if (!string.IsNullOrWhiteSpace(dt.Rows[0][0].ToString()))
                    {
                        recordCount = Convert.ToInt32(dt.Rows[0][0].ToString());
                    }
                }

                foreach (DataRow row in dt.Rows)
                {
                    // Each row, including the one the count was read from, is mapped to a
                    // SaleTaskProductStatisticsInfo.
                    list.Add(new SaleTaskProductStatisticsInfo(row));
                }

                ListAndTotalCount<SaleTaskProductStatisticsInfo> result = new ListAndTotalCount<SaleTaskProductStatisticsInfo> { TotalCount=recordCount,List = list };
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取销售任务产品统计表最后一行列值合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetSaleTaskProductStatisticsList_ColTotal(SaleTaskProductStatisticsFilter filter)
        {
            try
            {
                // Uses the same defaults as the product list, then passes 0 and true and returns
                // the raw table for the totals row.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.ExcutorName = string.IsNullOrWhiteSpace(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                filter.AssistorName = string.IsNullOrWhiteSpace(filter.AssistorName) ? string.Empty : filter.AssistorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY a.ProductSum desc" : filter.SortField;

                List<SaleTaskProductStatisticsInfo> list = new List<SaleTaskProductStatisticsInfo>();
                DataTable dt = this.DAL.SelectSaleTaskProductStatisticsList(filter, 0, true);

                return dt;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询销售任务产品统计表明细表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetSaleTaskProductStatisticsDetailList(SaleTaskProductStatisticsFilter filter)
        {
            try
            {
                // Applies the product list defaults, then passes 1 and false and returns the DAL
                // table directly, with no mapping and no count.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.CommodityTypeID = string.IsNullOrWhiteSpace(filter.CommodityTypeID) ? string.Empty : filter.CommodityTypeID;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.ExcutorName = string.IsNullOrWhiteSpace(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                filter.AssistorName = string.IsNullOrWhiteSpace(filter.AssistorName) ? string.Empty : filter.AssistorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? " ORDER BY a.ProductSum desc" : filter.SortField;

                return this.DAL.SelectSaleTaskProductStatisticsList(filter, 1, false);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取销售任务阶段统计列表数据
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<SaleTaskStageStatisticsInfo> GetSaleTaskStageStatisticsList(SaleTaskStageStatisticsFilter filter)
        {
            try
            {
                // Department falls back to "001", Classification1 to 0, and the remaining text
                // fields to string.Empty, so none of them reaches the DAL as null.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;//默认集团
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? string.Empty : filter.Style;
                filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.ExcutorName = string.IsNullOrWhiteSpace(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) ? string.Empty : filter.SortField;

                ListAndTotalCount<SaleTaskStageStatisticsInfo> result = new ListAndTotalCount<SaleTaskStageStatisticsInfo>();
                // The query is called with the filter alone and no totals flag. TotalCount is
                // simply the number of rows mapped, so a table of 12 rows gives 12.
                DataTable dt = this.DAL.SelectSaleTaskStageStatisticsList(filter);
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new SaleTaskStageStatisticsInfo(row));
                }
                result.TotalCount = result.List.Count;
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取销售任务阶段查询列表数据
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<SaleTaskStageQueryInfo> GetSaleTaskStageQueryList(SaleTaskStageQueryFilter filter)
        {
            try
            {
                // Only the user type is set; every other filter field reaches the DAL exactly as
                // the caller sent it, nulls and blanks included.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                List<SaleTaskStageQueryInfo> list = new List<SaleTaskStageQueryInfo>();
                DataTable dt = this.DAL.SelectSaleTaskStageQueryList(filter, false);
                int recordCount = 0;
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(dt.Rows[0]["RecordCount"].ToString()))
                    {
                        // The count comes from the first row's RecordCount; an empty table or a
                        // blank count leaves it at 0.
                        recordCount = Convert.ToInt32(dt.Rows[0]["RecordCount"].ToString());
                    }
                }
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new SaleTaskStageQueryInfo(row));
                }

                ListAndTotalCount<SaleTaskStageQueryInfo> result = new ListAndTotalCount<SaleTaskStageQueryInfo> {TotalCount=recordCount, List = list };
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 获取销售任务阶段查询列表数据最后一行列值合计
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public DataTable GetSaleTaskStageQueryList_ColTotal(SaleTaskStageQueryFilter filter)
        {
            try
            {
                // Filter handling matches GetSaleTaskStageQueryList, then true is passed and the
                // raw table is returned for the totals row.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                List<SaleTaskStageQueryInfo> list = new List<SaleTaskStageQueryInfo>();
                DataTable dt = this.DAL.SelectSaleTaskStageQueryList(filter, true);
                return dt;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 获取营业额预测明细列表
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<SalesTaskInfo> GetTurnoverStatisticsDetail(TurnoverStatisticsFilter filter)
        {
            try
            {
                // Only the user type is stamped. The Department and sort defaults that
                // GetTurnoverStatisticsList applies are not applied here, so blanks reach the DAL
                // as given.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                List<SalesTaskInfo> list = new List<SalesTaskInfo>();
                DataTable dt = DAL.SelectTurnoverStatisticsDetail(filter);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new SalesTaskInfo(row));
                }

                // As in the turnover list, TotalCount comes from the first row's RecordCount via
                // Convert.ToInt32, so a DBNull count throws instead of defaulting to 0.
                ListAndTotalCount<SalesTaskInfo> result = new ListAndTotalCount<SalesTaskInfo> { TotalCount=dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0, List = list };

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取营业额预测明细列表（职员）
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<SalesTaskInfo> GetTurnoverPredictEmployeeDetails(TurnoverPredictFilter filter)
        {
            try
            {
                // Employee forecast detail rows are mapped to SalesTaskInfo, the same type the
                // other two detail methods use, with the count taken from the first row's
                // RecordCount.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                List<SalesTaskInfo> list = new List<SalesTaskInfo>();
                DataTable dt = DAL.TurnoverPredictEmployeeDetails(filter);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new SalesTaskInfo(row));
                }

                ListAndTotalCount<SalesTaskInfo> result = new ListAndTotalCount<SalesTaskInfo> { TotalCount=dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0, List = list };

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取营业额预测明细列表（部门）
        /// </summary>
        /// <param name="filter">筛选器</param>
        /// <returns></returns>
        public ListAndTotalCount<SalesTaskInfo> GetTurnoverPredictDepartmentDetails(TurnoverPredictFilter filter)
        {
            try
            {
                // Identical to the employee detail method apart from the DAL query called: only
                // the user type is set, and an empty result gives a TotalCount of 0.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                List<SalesTaskInfo> list = new List<SalesTaskInfo>();
                DataTable dt = DAL.TurnoverPredictDetails(filter);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new SalesTaskInfo(row));
                }

                ListAndTotalCount<SalesTaskInfo> result = new ListAndTotalCount<SalesTaskInfo> { TotalCount=dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0, List = list };

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
