/*
 * Reads, lists, creates, updates and deletes task plan schemes, together with the rows that assign
 * each scheme to employees, duty types or departments. Every method builds one DbCommand on the
 * inherited DbInstance, either inline SQL or a stored procedure, runs it once and disposes it.
 * Errors follow one pattern: CrmCustomException passes through unchanged, and any other exception
 * is logged through Logger and rethrown as ProgramException. InsertScheme writes the new key back
 * into schemeInfo.ID, and that key is what InsertSchemeUser, SelectSchemeUserList and DeleteScheme
 * take as schemeID.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 任务计划方案
    /// </summary>
    public class TaskSetSchemeManagerDAL : CrmDalBase
    {        
        /// <summary>
        /// 获取计划方案数据
        /// </summary>
        /// <param name="employeeTypeID">考核对象(跟单员类型)</param>
        /// <returns></returns>
        public DataRow SelectSetSchemeInfo(string employeeTypeID)
        {
            // The catch order matters. CrmCustomException is caught first so it reaches the caller
            // as is. DbException is caught next so it is logged as a data access error. Only then
            // does the general Exception catch log anything else as an unknown error.
            try
            {
                #region 获取sql
                // The inner UNION ALL finds every scheme that applies to the employee in three
                // ways. With RangeType 0 the assignment names the employee directly. With
                // RangeType 1 it names a duty type that CRM_DutyCoEmployee links to the employee.
                // With RangeType 2 it names a department equal to any of the employee's three
                // department columns. TOP 1 with ORDER BY CreateDate DESC keeps only the newest
                // matching scheme, so duplicates from several paths do not matter.
                string strSql = @"
                        select top 1
                            a.*,
                            c.FormID as DaySummaryTemplateId,
                            d.FormID AS WeekSummaryTemplateId,
                            e.FormID as MonthSummaryTemplateId,
                            f.FormID as QuarterSummaryTempleteID,
                            g.FormID as YearSummaryTempleteID,
                            yt.TempletName as YearTempletName,
                            yt.TempletID as YearTempletID,
                            qt.TempletName as QuarterTempletName,
                            qt.TempletID as QuarterTempletID,
                            mt.TempletName as MonthTempletName,
                            mt.TempletID as MonthTempletID,
                            wt.TempletName as WeekTempletName,
                            wt.TempletID as WeekTempletID
                            from 
                        (
                            SELECT 
                                a.*
                            FROM CRM_TaskSetScheme a
                            INNER JOIN CRM_TaskSetSchemeEmployee b ON a.ID = b.SchemeID
                            WHERE b.RangeTypeID=@employeeTypeID and b.RangeType=0
                            union all
                            select
                                a.*
                            from CRM_TaskSetScheme a
                            INNER JOIN CRM_TaskSetSchemeEmployee b ON a.ID = b.SchemeID
                            inner join CRM_DutyCoEmployee c on c.DutyTypeID=b.RangeTypeID
                            where c.CoEmployeeTypeID=@employeeTypeID and b.RangeType=1
                            union all
                            select
                                a.*
                            from CRM_TaskSetScheme a
                            INNER JOIN CRM_TaskSetSchemeEmployee b ON a.ID = b.SchemeID
                            inner join CRM_Employee c on c.Department=b.RangeTypeID or c.Department2=b.RangeTypeID or c.Department3=b.RangeTypeID
                            where c.TypeID=@employeeTypeID and b.RangeType=2
                        ) as a
                        LEFT JOIN CRM_KpiCoForm c ON a.ID = c.TaskSetSchemeID AND c.ItemTypeID='001001' AND c.UseType='Summary' and c.SourceType=2
                        LEFT JOIN CRM_KpiCoForm d ON a.ID = d.TaskSetSchemeID AND d.ItemTypeID='001002' AND d.UseType='Summary' and d.SourceType=3
                        LEFT JOIN CRM_KpiCoForm e ON a.ID = e.TaskSetSchemeID AND e.ItemTypeID='001003' AND e.UseType='Summary' and e.SourceType=1
                        LEFT JOIN CRM_KpiCoForm f ON a.ID = f.TaskSetSchemeID AND f.ItemTypeID='001004' AND f.UseType='Summary' and f.SourceType=4
                        LEFT JOIN CRM_KpiCoForm g ON a.ID = g.TaskSetSchemeID AND g.ItemTypeID='001005' AND g.UseType='Summary' and g.SourceType=5
                        left join CRM_SystemTemplet yt on yt.SubType=a.ID and yt.CobjectType='MyTask' and yt.flag=1
                        left join CRM_SystemTemplet qt on qt.SubType=a.ID and qt.CobjectType='MyTask' and qt.flag=2
                        left join CRM_SystemTemplet mt on mt.SubType=a.ID and mt.CobjectType='MyTask' and mt.flag=3
                        left join CRM_SystemTemplet wt on wt.SubType=a.ID and wt.CobjectType='MyTask' and wt.flag=4
                        order by a.CreateDate desc
                    ";
                #endregion

                // The LEFT JOINs keep the scheme row even when it has no summary form or template.
                // Those columns then come back as DBNull, so callers must check each one before
                // using it.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The employee type ID is sent as a bound parameter and is never spliced into
                    // the SQL text.
                    DbInstance.AddInParameter(dbCommand, "@employeeTypeID", DbType.String, employeeTypeID);
                    DataTable dtScheme = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // When no assignment of any RangeType matches the employee, the method returns
                    // null, not an empty row. Callers must treat null as "no scheme applies".
                    return dtScheme.Rows.Count > 0 ? dtScheme.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                // The log entry is the localized data access message followed by the full
                // exception text. Only exc.Message goes into the ProgramException, so the stack
                // trace is kept in the log alone.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1); 
            }
            catch (Exception exc)
            {
                // Errors that are neither CrmCustomException nor DbException end up here. Examples
                // are an IndexOutOfRangeException if the result set had no table, or a cast error.
                // They are logged with the unknown error message and wrapped the same way.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取指定方案ID的方案信息
        /// </summary>
        /// <param name="schemeID">方案ID</param>
        /// <returns></returns>
        public DataRow SelectTaskSetSchemeInfo(int schemeID)
        {
            
            try
            {
                #region 获取sql
                // The column list and joins match SelectSetSchemeInfo, so both methods return rows
                // of the same shape and callers can read either with the same code. The only
                // difference is that this one filters on the scheme's own ID, not on the
                // employee's assignments.
                string strSql = @"
                        select 
                            a.*,
                            c.FormID as DaySummaryTemplateId,
                            d.FormID AS WeekSummaryTemplateId,
                            e.FormID as MonthSummaryTemplateId,
                            f.FormID as QuarterSummaryTempleteID,
                            g.FormID as YearSummaryTempleteID,
                            yt.TempletName as YearTempletName,
                            yt.TempletID as YearTempletID,
                            qt.TempletName as QuarterTempletName,
                            qt.TempletID as QuarterTempletID,
                            mt.TempletName as MonthTempletName,
                            mt.TempletID as MonthTempletID,
                            wt.TempletName as WeekTempletName,
                            wt.TempletID as WeekTempletID
                        from CRM_TaskSetScheme a   
                        LEFT JOIN CRM_KpiCoForm c ON a.ID = c.TaskSetSchemeID AND c.ItemTypeID='001001' AND c.UseType='Summary' and c.SourceType=2
                        LEFT JOIN CRM_KpiCoForm d ON a.ID = d.TaskSetSchemeID AND d.ItemTypeID='001002' AND d.UseType='Summary' and d.SourceType=3
                        LEFT JOIN CRM_KpiCoForm e ON a.ID = e.TaskSetSchemeID AND e.ItemTypeID='001003' AND e.UseType='Summary' and e.SourceType=1
                        LEFT JOIN CRM_KpiCoForm f ON a.ID = f.TaskSetSchemeID AND f.ItemTypeID='001004' AND f.UseType='Summary' and f.SourceType=4
                        LEFT JOIN CRM_KpiCoForm g ON a.ID = g.TaskSetSchemeID AND g.ItemTypeID='001005' AND g.UseType='Summary' and g.SourceType=5
                        left join CRM_SystemTemplet yt on yt.SubType=a.ID and yt.CobjectType='MyTask' and yt.flag=1
                        left join CRM_SystemTemplet qt on qt.SubType=a.ID and qt.CobjectType='MyTask' and qt.flag=2
                        left join CRM_SystemTemplet mt on mt.SubType=a.ID and mt.CobjectType='MyTask' and mt.flag=3
                        left join CRM_SystemTemplet wt on wt.SubType=a.ID and wt.CobjectType='MyTask' and wt.flag=4
                        where a.ID=@SchemeID
                    ";
                #endregion

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The parameter name here has no @ prefix, unlike the "@SchemeID" in the SQL
                    // text. The two must still refer to the same parameter for the filter to bind.
                    DbInstance.AddInParameter(dbCommand, "SchemeID", DbType.Int32, schemeID);
                    DataTable dtScheme = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Only the first row is returned. If a scheme had more than one matching form
                    // or template row, the joins could produce several rows, and the extra ones
                    // are dropped.
                    if (dtScheme.Rows.Count > 0)
                    {
                        return dtScheme.Rows[0];
                    }
                    return null;
                    
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1); 
            }
        }
        /// <summary>
        /// 获取计划方案列表数据（分页模式）
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public DataTable SelectTaskSetSchemeList(string usertypeid, TaskAssessSchemeFilter filter)
        {
            try
            {
               
                // Paging, keyword filtering and counting are done inside the stored procedure
                // spCRM_TaskSetSchemeList. This method only passes the filter values in, reads the
                // page back, and reads the total count from an output parameter.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_TaskSetSchemeList"))
                {
                    // The keyword goes through StringExt.ReplaceSqlInjectChar before binding. This
                    // suggests the procedure may build dynamic SQL from it, so the same treatment
                    // should be kept if the keyword handling changes.
                    DbInstance.AddInParameter(dbCommand, "Name", DbType.String, StringExt.ReplaceSqlInjectChar(filter.Keywords));
                    // usertypeid is passed to the procedure as the current user's type ID. What
                    // the procedure does with it is decided inside the procedure.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeId", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    // filter.IsPage is bound to the procedure parameter named returnAll. The
                    // procedure decides how that flag affects paging, so changes to either name
                    // must be made together.
                    DbInstance.AddInParameter(dbCommand,"returnAll", DbType.Boolean, filter.IsPage);
                    // The output parameter is declared with size 4, matching an Int32. The
                    // procedure sets it to the total number of matching schemes across all pages.
                    DbInstance.AddOutParameter(dbCommand, "@totalCount", DbType.Int32, 4);

                    // Only the first result set is used as the current page of rows.
                    DataTable dtResult = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The output value is read only after ExecuteDataSet has finished, because
                    // ADO.NET fills output parameters once the results are consumed. It is stored
                    // on the filter object, so the caller reads the total from filter.TotalCount,
                    // not from the return value. A null value falls back to 0.
                    filter.TotalCount = DbInstance.GetParameterValue(dbCommand, "totalCount") == null ? 0 : (int)DbInstance.GetParameterValue(dbCommand, "totalCount");

                    return dtResult;
                }
            }

            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);            
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存考核方案设置信息
        /// </summary>
        /// <param name="schemeInfo"></param>
        public void InsertScheme(string usertypeid, TaskSetSchemeInfo schemeInfo)
        {
            try
            { 
                // spCRM_TaskSetSchemeAdd receives every scheme setting in a single call. The
                // creator's type ID is stored as usertypeid, and the procedure hands back the new
                // scheme's key through the @SchemeID output parameter.
                using(DbCommand dbc = DbInstance.GetStoredProcCommand("spCRM_TaskSetSchemeAdd"))
                {	
		            DbInstance.AddInParameter(dbc,"@chvName",DbType.String, schemeInfo.Name);
		            DbInstance.AddInParameter(dbc,"@chvCreatorTypeID",DbType.String, usertypeid);
                    // The day, week and month summary form IDs, and the year and quarter template
                    // IDs, are passed as strings. Boolean flags beside them say whether each
                    // summary template is enabled.
                    DbInstance.AddInParameter(dbc, "@dailyFormID", DbType.String, schemeInfo.DaySummaryTemplateId);
                    DbInstance.AddInParameter(dbc, "@YearSummaryTemplete", DbType.Boolean, schemeInfo.YearSummaryTemplete);		            
		            DbInstance.AddInParameter(dbc,"@QuarterSummaryTemplete",DbType.Boolean, schemeInfo.QuarterSummaryTemplete);     
                    DbInstance.AddInParameter(dbc, "@YearSummaryTempleteID", DbType.String, schemeInfo.YearSummaryTempleteID);
		            DbInstance.AddInParameter(dbc,"@QuarterSummaryTempleteID",DbType.String, schemeInfo.QuarterSummaryTempleteID);
		            DbInstance.AddInParameter(dbc,"@DaySummaryTemplete",DbType.Boolean, schemeInfo.DaySummaryTemplete);
		            DbInstance.AddInParameter(dbc,"@weekSumFromID",DbType.String, schemeInfo.WeekSummaryTemplateId);
		            DbInstance.AddInParameter(dbc,"@WeekSummaryTemplete",DbType.Boolean, schemeInfo.WeekSummaryTemplete);
		            DbInstance.AddInParameter(dbc,"@monthSumFromID",DbType.String, schemeInfo.MonthSummaryTemplateId);
		            DbInstance.AddInParameter(dbc,"@MonthSummaryTemplete",DbType.Boolean, schemeInfo.MonthSummaryTemplete);
		            // Each nullable boolean such as MonthTaskIsAuditing is collapsed to false when
		            // it has no value. An unset flag is therefore stored as off, never as NULL.
		            // The integer day, hour and minute settings next to them are passed as they
		            // are.
		            DbInstance.AddInParameter(dbc,"@MonthTaskIsAuditing",DbType.Boolean, schemeInfo.MonthTaskIsAuditing.HasValue?schemeInfo.MonthTaskIsAuditing.Value:false);
		            DbInstance.AddInParameter(dbc,"@MonthTaskIsCheck",DbType.Boolean, schemeInfo.MonthTaskIsCheck.HasValue ? schemeInfo.MonthTaskIsCheck.Value : false);
		            DbInstance.AddInParameter(dbc,"@MonthTaskCheckDay",DbType.Int32, schemeInfo.MonthTaskCheckDay);
		            DbInstance.AddInParameter(dbc,"@MonthTaskCheckHour",DbType.Int32, schemeInfo.MonthTaskCheckHour);
		            DbInstance.AddInParameter(dbc,"@MonthTaskCheckMinute",DbType.Int32, schemeInfo.MonthTaskCheckMinute);
		            DbInstance.AddInParameter(dbc,"@MonthSummaryIsCheck",DbType.Boolean, schemeInfo.MonthSummaryIsCheck.HasValue ? schemeInfo.MonthSummaryIsCheck.Value : false);
		            DbInstance.AddInParameter(dbc,"@MonthSummaryCheckMonth",DbType.Int32, schemeInfo.MonthSummaryCheckMonth);
		            DbInstance.AddInParameter(dbc,"@MonthSummaryCheckDay",DbType.Int32, schemeInfo.MonthSummaryCheckDay);
		            DbInstance.AddInParameter(dbc,"@MonthSummaryCheckHour",DbType.Int32, schemeInfo.MonthSummaryCheckHour);
		            DbInstance.AddInParameter(dbc,"@MonthSummaryCheckMinute",DbType.Int32, schemeInfo.MonthSummaryCheckMinute);
		            DbInstance.AddInParameter(dbc,"@WeekTaskIsAuditing",DbType.Boolean, schemeInfo.WeekTaskIsAuditing.HasValue ? schemeInfo.WeekTaskIsAuditing.Value : false);
		            DbInstance.AddInParameter(dbc,"@WeekTaskIsCheck",DbType.Boolean, schemeInfo.WeekTaskIsCheck.HasValue ? schemeInfo.WeekTaskIsCheck.Value : false);
		            DbInstance.AddInParameter(dbc,"@WeekTaskCheckDay",DbType.Int32, schemeInfo.WeekTaskCheckDay);
		            DbInstance.AddInParameter(dbc,"@WeekTaskCheckHour",DbType.Int32, schemeInfo.WeekTaskCheckHour);
		            DbInstance.AddInParameter(dbc,"@WeekTaskCheckMinute",DbType.Int32, schemeInfo.WeekTaskCheckMinute);
		            DbInstance.AddInParameter(dbc,"@WeekSummaryIsCheck",DbType.Boolean, schemeInfo.WeekSummaryIsCheck.HasValue ? schemeInfo.WeekSummaryIsCheck.Value : false);
		            DbInstance.AddInParameter(dbc,"@WeekSummaryCheckWeek",DbType.Int32, schemeInfo.WeekSummaryCheckWeek);
		            DbInstance.AddInParameter(dbc,"@WeekSummaryCheckDay",DbType.Int32, schemeInfo.WeekSummaryCheckDay);
		            DbInstance.AddInParameter(dbc,"@WeekSummaryCheckHour",DbType.Int32, schemeInfo.WeekSummaryCheckHour);
		            DbInstance.AddInParameter(dbc,"@WeekSummaryCheckMinute",DbType.Int32, schemeInfo.WeekSummaryCheckMinute);
		            DbInstance.AddInParameter(dbc,"@DaySummaryIsCheck",DbType.Boolean, schemeInfo.DaySummaryIsCheck.HasValue ? schemeInfo.DaySummaryIsCheck.Value : false);
		            DbInstance.AddInParameter(dbc,"@DaySummaryCheckDay",DbType.Int32, schemeInfo.DaySummaryCheckDay);
		            DbInstance.AddInParameter(dbc,"@DaySummaryCheckHour",DbType.Int32, schemeInfo.DaySummaryCheckHour);
		            DbInstance.AddInParameter(dbc,"@DaySummaryCheckMinute",DbType.Int32, schemeInfo.DaySummaryCheckMinute);
		            DbInstance.AddInParameter(dbc,"@QuarterTaskIsAuditing",DbType.Boolean, schemeInfo.QuarterTaskIsAuditing.HasValue ? schemeInfo.QuarterTaskIsAuditing.Value : false);
		            DbInstance.AddInParameter(dbc,"@YearTaskIsAuditing",DbType.Boolean, schemeInfo.YearTaskIsAuditing.HasValue ? schemeInfo.YearTaskIsAuditing.Value : false);
		            DbInstance.AddInParameter(dbc,"@ScheduleIsUpAdd",DbType.Boolean, schemeInfo.ScheduleIsUpAdd.HasValue ? schemeInfo.ScheduleIsUpAdd.Value : false);
		            DbInstance.AddInParameter(dbc,"@ScheduleIsDownAdd",DbType.Boolean, schemeInfo.ScheduleIsDownAdd.HasValue ? schemeInfo.ScheduleIsDownAdd.Value : false);
		            // ScheduleUpAddDay and ScheduleDownAddDay go with the ScheduleIsUpAdd and
		            // ScheduleIsDownAdd flags bound just above. Unset flags become false, as with
		            // the other nullable booleans.
		            DbInstance.AddInParameter(dbc,"@ScheduleUpAddDay",DbType.Int32, schemeInfo.ScheduleUpAddDay);
                    DbInstance.AddInParameter(dbc, "@ScheduleDownAddDay", DbType.Int32, schemeInfo.ScheduleDownAddDay);
                    DbInstance.AddInParameter(dbc, "@TaskDefaultSetting", DbType.Boolean, schemeInfo.TaskDefaultSetting.HasValue ? schemeInfo.TaskDefaultSetting.Value : false);
                    DbInstance.AddInParameter(dbc, "@DaySummaryCheckIsToday", DbType.Boolean, schemeInfo.DaySummaryCheckIsToday.HasValue ? schemeInfo.DaySummaryCheckIsToday.Value : false);
                    // The three sales target flags are bound without an @ prefix, unlike most
                    // parameters in this command. UpdateScheme binds them the same way.
                    DbInstance.AddInParameter(dbc, "YearSalesTarget", DbType.Boolean, schemeInfo.YearSalesTarget);
                    DbInstance.AddInParameter(dbc, "QuarterSalesTarget", DbType.Boolean, schemeInfo.QuarterSalesTarget);
                    DbInstance.AddInParameter(dbc, "MonthSalesTarget", DbType.Boolean, schemeInfo.MonthSalesTarget);
                    DbInstance.AddInParameter(dbc, "@IsDayKPI", DbType.Boolean, schemeInfo.IsDayKPI);
                    DbInstance.AddInParameter(dbc, "@IsWeekKPI", DbType.Boolean, schemeInfo.IsWeekKPI);
                    DbInstance.AddInParameter(dbc, "@IsMonthKPI", DbType.Boolean, schemeInfo.IsMonthKPI);


                    // Size 4 matches the Int32 key that the procedure returns.
                    DbInstance.AddOutParameter(dbc,"@SchemeID",DbType.Int32, 4);
		            DbInstance.ExecuteNonQuery(dbc);
		            // The new key is written back into schemeInfo.ID, which is how the caller
		            // learns it. For example, it can then call InsertSchemeUser(list,
		            // schemeInfo.ID). If the output were DBNull, Convert.ToInt32 would throw, and
		            // the error would be logged and wrapped as an unknown error.
		            schemeInfo.ID = Convert.ToInt32(DbInstance.GetParameterValue(dbc, "@SchemeID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1); // 数据库访问发生错误
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);  // 未知错误
            }
        }
        /// <summary>
        /// 保存考核方案设置信息
        /// </summary>
        /// <param name="schemeInfo"></param>
        public void UpdateScheme(string userTypeId, TaskSetSchemeInfo schemeInfo)
        {
            try
            {
                // spCRM_TaskSetSchemeEdit takes the same settings as the add procedure, with three
                // differences. The scheme is named by schemeInfo.ID, passed in as input. The user
                // is passed as @EditorTypeId, not as creator. Nothing is read back. Parameters are
                // bound by name, so their order here differs from InsertScheme without effect.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_TaskSetSchemeEdit"))
                {
                    DbInstance.AddInParameter(dbCommand, "@IsDayKPI", DbType.Boolean, schemeInfo.IsDayKPI);
                    DbInstance.AddInParameter(dbCommand, "@IsWeekKPI", DbType.Boolean, schemeInfo.IsWeekKPI);
                    DbInstance.AddInParameter(dbCommand, "@IsMonthKPI", DbType.Boolean, schemeInfo.IsMonthKPI);
                    DbInstance.AddInParameter(dbCommand, "YearSalesTarget", DbType.Boolean, schemeInfo.YearSalesTarget);
                    DbInstance.AddInParameter(dbCommand, "QuarterSalesTarget", DbType.Boolean, schemeInfo.QuarterSalesTarget);
                    DbInstance.AddInParameter(dbCommand, "MonthSalesTarget", DbType.Boolean, schemeInfo.MonthSalesTarget);
                    // schemeInfo.ID must hold an existing scheme key, for example the one
                    // InsertScheme set earlier. This method does not check whether any row was
                    // actually updated.
                    DbInstance.AddInParameter(dbCommand, "@SchemeID", DbType.Int32, schemeInfo.ID);
                    DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, schemeInfo.Name);
                    DbInstance.AddInParameter(dbCommand, "@dailyFormID", DbType.String, schemeInfo.DaySummaryTemplateId);
                    DbInstance.AddInParameter(dbCommand, "@YearSummaryTemplete", DbType.Boolean, schemeInfo.YearSummaryTemplete);
                    DbInstance.AddInParameter(dbCommand, "@QuarterSummaryTemplete", DbType.Boolean, schemeInfo.QuarterSummaryTemplete);
                    DbInstance.AddInParameter(dbCommand, "@WeekSummaryTemplete", DbType.Boolean, schemeInfo.WeekSummaryTemplete);
                    DbInstance.AddInParameter(dbCommand, "@DaySummaryTemplete", DbType.Boolean, schemeInfo.DaySummaryTemplete);
                    DbInstance.AddInParameter(dbCommand, "@weekSumFromID", DbType.String, schemeInfo.WeekSummaryTemplateId);
                    DbInstance.AddInParameter(dbCommand, "@YearSummaryTempleteID", DbType.String, schemeInfo.YearSummaryTempleteID);
                    DbInstance.AddInParameter(dbCommand, "@QuarterSummaryTempleteID", DbType.String, schemeInfo.QuarterSummaryTempleteID);
                    DbInstance.AddInParameter(dbCommand, "@monthSumFromID", DbType.String, schemeInfo.MonthSummaryTemplateId);
                    DbInstance.AddInParameter(dbCommand, "@MonthSummaryTemplete", DbType.Boolean, schemeInfo.MonthSummaryTemplete);
                    DbInstance.AddInParameter(dbCommand, "@MonthTaskIsAuditing", DbType.Boolean, schemeInfo.MonthTaskIsAuditing.HasValue ? schemeInfo.MonthTaskIsAuditing.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@MonthTaskIsCheck", DbType.Boolean, schemeInfo.MonthTaskIsCheck.HasValue ? schemeInfo.MonthTaskIsCheck.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@MonthTaskCheckDay", DbType.Int32, schemeInfo.MonthTaskCheckDay);
                    DbInstance.AddInParameter(dbCommand, "@MonthTaskCheckHour", DbType.Int32, schemeInfo.MonthTaskCheckHour);
                    DbInstance.AddInParameter(dbCommand, "@MonthTaskCheckMinute", DbType.Int32, schemeInfo.MonthTaskCheckMinute);
                    DbInstance.AddInParameter(dbCommand, "@MonthSummaryIsCheck", DbType.Boolean, schemeInfo.MonthSummaryIsCheck.HasValue ? schemeInfo.MonthSummaryIsCheck.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@MonthSummaryCheckMonth", DbType.Int32, schemeInfo.MonthSummaryCheckMonth);
                    DbInstance.AddInParameter(dbCommand, "@MonthSummaryCheckDay", DbType.Int32, schemeInfo.MonthSummaryCheckDay);
                    DbInstance.AddInParameter(dbCommand, "@MonthSummaryCheckHour", DbType.Int32, schemeInfo.MonthSummaryCheckHour);
                    DbInstance.AddInParameter(dbCommand, "@MonthSummaryCheckMinute", DbType.Int32, schemeInfo.MonthSummaryCheckMinute);
                    DbInstance.AddInParameter(dbCommand, "@WeekTaskIsAuditing", DbType.Boolean, schemeInfo.WeekTaskIsAuditing.HasValue ? schemeInfo.WeekTaskIsAuditing.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@WeekTaskIsCheck", DbType.Boolean, schemeInfo.WeekTaskIsCheck.HasValue ? schemeInfo.WeekTaskIsCheck.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@WeekTaskCheckDay", DbType.Int32, schemeInfo.WeekTaskCheckDay);
                    DbInstance.AddInParameter(dbCommand, "@WeekTaskCheckHour", DbType.Int32, schemeInfo.WeekTaskCheckHour);
                    DbInstance.AddInParameter(dbCommand, "@WeekTaskCheckMinute", DbType.Int32, schemeInfo.WeekTaskCheckMinute);
                    DbInstance.AddInParameter(dbCommand, "@WeekSummaryIsCheck", DbType.Boolean, schemeInfo.WeekSummaryIsCheck.HasValue ? schemeInfo.WeekSummaryIsCheck.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@WeekSummaryCheckWeek", DbType.Int32, schemeInfo.WeekSummaryCheckWeek);
                    DbInstance.AddInParameter(dbCommand, "@WeekSummaryCheckDay", DbType.Int32, schemeInfo.WeekSummaryCheckDay);
                    DbInstance.AddInParameter(dbCommand, "@WeekSummaryCheckHour", DbType.Int32, schemeInfo.WeekSummaryCheckHour);
                    DbInstance.AddInParameter(dbCommand, "@WeekSummaryCheckMinute", DbType.Int32, schemeInfo.WeekSummaryCheckMinute);
                    DbInstance.AddInParameter(dbCommand, "@DaySummaryIsCheck", DbType.Boolean, schemeInfo.DaySummaryIsCheck.HasValue ? schemeInfo.DaySummaryIsCheck.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@DaySummaryCheckDay", DbType.Int32, schemeInfo.DaySummaryCheckDay);
                    DbInstance.AddInParameter(dbCommand, "@DaySummaryCheckHour", DbType.Int32, schemeInfo.DaySummaryCheckHour);
                    DbInstance.AddInParameter(dbCommand, "@DaySummaryCheckMinute", DbType.Int32, schemeInfo.DaySummaryCheckMinute);
                    DbInstance.AddInParameter(dbCommand, "@QuarterTaskIsAuditing", DbType.Boolean, schemeInfo.QuarterTaskIsAuditing.HasValue ? schemeInfo.QuarterTaskIsAuditing.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@YearTaskIsAuditing", DbType.Boolean, schemeInfo.YearTaskIsAuditing.HasValue ? schemeInfo.YearTaskIsAuditing.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@ScheduleIsUpAdd", DbType.Boolean, schemeInfo.ScheduleIsUpAdd.HasValue ? schemeInfo.ScheduleIsUpAdd.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@ScheduleIsDownAdd", DbType.Boolean, schemeInfo.ScheduleIsDownAdd.HasValue ? schemeInfo.ScheduleIsDownAdd.Value : false);
                    DbInstance.AddInParameter(dbCommand, "@ScheduleUpAddDay", DbType.Int32, schemeInfo.ScheduleUpAddDay);
                    DbInstance.AddInParameter(dbCommand, "@ScheduleDownAddDay", DbType.Int32, schemeInfo.ScheduleDownAddDay);
                    // The editing user's type ID is passed so the procedure can record who made
                    // the change.
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeId", DbType.String, userTypeId);
                    DbInstance.AddInParameter(dbCommand, "@TaskDefaultSetting", DbType.Boolean, schemeInfo.TaskDefaultSetting.HasValue ? schemeInfo.TaskDefaultSetting.Value : false);
                    // Nullable flags are defaulted to false exactly as in InsertScheme, so saving
                    // an unset flag turns it off.
                    DbInstance.AddInParameter(dbCommand, "@DaySummaryCheckIsToday", DbType.Boolean, schemeInfo.DaySummaryCheckIsToday.HasValue ? schemeInfo.DaySummaryCheckIsToday.Value : false);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);  // 未知错误
            }
        }
        /// <summary>
        /// 保存考核方案用户信息
        /// </summary>
        /// <param name="userList"></param>
        public void InsertSchemeUser(List<TaskAssessRangeInfo> userList, int schemeID)
        {
            try
            {
                // All statements are gathered into one SQL batch that runs as a single command.
                // The scheme's assignment list is replaced as a whole: old rows are deleted first,
                // then the given list is inserted.
                StringBuilder sb = new StringBuilder();
                // The delete always runs, so a null or empty userList leaves the scheme with no
                // assignments at all.
                sb.Append("delete from CRM_TaskSetSchemeEmployee where SchemeID=@schemeID;");
                if (userList != null && userList.Count > 0)
                {
                    for (int i = 0; i < userList.Count; i++)
                    {
                        // Each entry gets its own numbered parameter pair. For two entries the
                        // batch reads insert …(@schemeID,@userID0,@RangeType0); insert
                        // …(@schemeID,@userID1,@RangeType1). Duplicate entries in the list are
                        // inserted as duplicate rows.
                        sb.Append("insert into CRM_TaskSetSchemeEmployee(SchemeID,RangeTypeID,RangeType)values(@schemeID," + string.Format("@userID{0}", i) + "," + string.Format("@RangeType{0}", i) + ");");
                    }
                }
                // The parameters are added in a second loop with the same index i, so each name
                // matches the placeholder built above. If the two loops ever differ in count, the
                // batch fails with an unbound parameter error.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "schemeID", DbType.Int32, schemeID);
                    if (userList != null && userList.Count > 0)
                    {
                        for (int i = 0; i < userList.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCommand, string.Format("userID{0}", i), DbType.String, userList[i].TypeID);
                            // RangeType is stored as its integer value. The queries in this class
                            // read 0 as a direct employee, 1 as a duty type and 2 as a department.
                            DbInstance.AddInParameter(dbCommand, string.Format("RangeType{0}", i), DbType.Int32, (int)userList[i].RangeType);
                        }
                    }
                    // The statements run as one batch, but nothing here opens a transaction. If an
                    // insert fails after the delete has run, the batch may leave the scheme with
                    // only part of its assignments.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1); // 数据库访问发生错误
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);  // 未知错误
            }
        }
        /// <summary>
        /// 删除方案
        /// </summary>
        /// <param name="schemeID"></param>
        public void DeleteScheme(int schemeID)
        {
            try
            {
                // The order of the statements matters. The CRM_ConstDefineCusSetting and
                // CRM_CustomHtml deletes find their rows through subqueries on CRM_SystemTemplet.
                // If the CRM_SystemTemplet rows were deleted first, those subqueries would match
                // nothing and the dependent settings and HTML would be left behind.
                string strSql = @"
                    DELETE FROM CRM_TaskSetScheme WHERE ID = @SchemeID;
                    DELETE FROM CRM_TaskSetSchemeEmployee WHERE SchemeID = @SchemeID;
                    DELETE FROM CRM_KpiCoForm WHERE TaskSetSchemeID = @SchemeID;
                    Delete From CRM_ConstDefineCusSetting where CoTempletID in(select TempletID from CRM_SystemTemplet WHERE SubType=@SchemeID and CobjectType='MyTask') and CoObject='MyTask';
                    Delete From CRM_CustomHtml where CoTemplateID in(select TempletID from CRM_SystemTemplet WHERE SubType=@SchemeID and CobjectType='MyTask');
                    DELETE FROM CRM_SystemTemplet WHERE SubType=@SchemeID and CobjectType='MyTask';
                ";

                // All six deletes run as one batch with one shared @SchemeID parameter. Deleting a
                // scheme ID that does not exist is not an error; every statement simply affects
                // zero rows.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@SchemeID", DbType.Int32, schemeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);  // 未知错误
            }
        }
        /// <summary>
        /// 获取方案人员列表
        /// </summary>
        /// <param name="schemeID"></param>
        /// <returns></returns>
        public DataTable SelectSchemeUserList(int schemeID)
        {
            try
            {
                // The three UNION ALL branches turn each assignment row into a TypeID and a
                // display Name. RangeType 0 looks the name up in CRM_Employee, 1 in CRM_DutyTable,
                // and 2 in CRM_Department. Each branch also sets a literal RangeType column, so
                // callers can tell the kinds apart. The inner joins drop any assignment whose
                // target row no longer exists.
                string strSql = @"
	                SELECT 
		                a.RangeTypeID AS TypeID,
		                b.Name,
                        RangeType=0
	                FROM CRM_TaskSetSchemeEmployee a
	                INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.RangeTypeID
	                WHERE a.SchemeID=@schemeID AND a.RangeType=0
	                UNION ALL
	                SELECT
		                b.TypeID,
		                b.Name,
                        RangeType=1
	                FROM CRM_TaskSetSchemeEmployee a
	                INNER JOIN dbo.CRM_DutyTable b ON b.TypeID=a.RangeTypeID
	                WHERE a.SchemeID=@schemeID AND a.RangeType=1
	                UNION ALL
	                SELECT
		                b.TypeID,
		                b.Name,
                        RangeType=2
	                FROM CRM_TaskSetSchemeEmployee a
	                INNER JOIN dbo.CRM_Department b ON b.TypeID=a.RangeTypeID
	                WHERE a.SchemeID=@schemeID AND a.RangeType=2

                    ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@schemeID", DbType.Int32, schemeID);
                    // Returns the first result table directly. A scheme with no assignments gives
                    // an empty table, not null.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc.ToString()));
                throw new ProgramException(exc.Message, null, -1);  // 未知错误
            }
        }
    }
}
