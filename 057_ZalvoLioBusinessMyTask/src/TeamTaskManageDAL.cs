/*
 * Data-access methods for team views of tasks, daily work summaries, schedules, inspection reports
 * and work records, all run through the DbInstance helper inherited from CrmDalBase. Most methods
 * turn a filter object or plain arguments into input parameters for one named stored procedure,
 * run it and return the first result table; one method returns the whole DataSet, one returns an
 * open reader, and one runs a plain SQL text query. Several methods write normalized values back
 * into the caller's filter before binding, so the caller's object is changed by the call. Paged
 * lists report their total either through an out argument or through filter.TotalCount. Every
 * method handles errors the same way: CrmCustomException passes through unchanged, and any other
 * failure is logged and rethrown as ProgramException carrying only the original message.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using System.Linq;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 业务描述：团队我的工作交换接口
    /// </summary>
    public class TeamTaskManageDAL : ZalvoLio.Common.CrmDalBase
    {
        /// <summary>
        /// 查询团队任务列表
        /// </summary>
        public DataTable SelectTeamTaskList(string usertypeid, MyTaskFilter filter,
            int pageIndex, int pageSize, string sortField, out int rowCount)
        {
            // The try covers filter normalization as well as the database call, so a null filter
            // ends up in the general catch and surfaces as ProgramException.
            try
            {
                // Null or empty keywords become an empty string before ReplaceSqlInjectChar is
                // called on them below; the normalized value also stays in the caller's filter.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                // A missing group ID is stored back as 0, so this procedure receives an integer
                // for @chvGroupID rather than null.
                filter.GroupID = filter.GroupID.HasValue ? filter.GroupID : 0;
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : filter.ExcutorName;

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MyTaskListTeam"))
                {
                    // Only the three free-text fields (keywords, creator name, executor name) pass
                    // through ReplaceSqlInjectChar; IDs, dates and the department value are bound
                    // as given.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    // For the nullable status, a set value is bound as its integer and an unset
                    // one as null.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.Int32, filter.Status.HasValue ? (int)filter.Status.Value : (int?)null);
                    // A set delegation type is bound by its ToDataBaseName string, but an unset
                    // type becomes an empty string, not null as for status.
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.DelegationType.HasValue ? filter.DelegationType.Value.ToDataBaseName() : string.Empty);
                    // Creation dates are bound exactly as supplied, with no day-boundary
                    // adjustment like the schedule statistics methods apply.
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@IsEssenceCRM", DbType.Boolean, filter.IsEssenceCRM);
                    DbInstance.AddInParameter(cmd, "@nStyle", DbType.Int32, filter.ClassID);
                    // TaskStyle follows the same nullable-enum pattern as status: its integer
                    // value, or null.
                    DbInstance.AddInParameter(cmd, "@chvFlag", DbType.Int32, filter.TaskStyle.HasValue ? (int)filter.TaskStyle.Value : (int?)null);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortField);

                    // The total row count comes back through this output parameter, separate from
                    // the page of rows in the result table.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 14);

                    // Only the first result set is kept. The output parameter is read after
                    // ExecuteDataSet because ADO.NET fills output values only once the procedure's
                    // results have been consumed.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // If @RowCount comes back as DBNull, Convert.ToInt32 throws and the general
                    // catch wraps that; compare the TryParse fallback in
                    // SelectTeamScheduleStatisticsList.
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // A CrmCustomException is rethrown with its stack intact. This catch must come
                // before the Exception catch, or such errors would be logged and wrapped as well.
                throw;
            }
            catch (DbException ex)
            {
                // Database failures are logged with the data-access message and the full exception
                // text. The ProgramException thrown next keeps only ex.Message, so the stack trace
                // survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Catches every other failure, such as a null filter, logs it under the
                // unknown-error message and rewraps it the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询团队每日工作汇总列表
        /// </summary>
        public DataTable SelectTeamDayTaskList(string usertypeid, MyTaskFilter filter,
            int pageIndex, int pageSize, string sortField)
        {
            try
            {
                // As in SelectTeamTaskList, these string fields are normalized back into the
                // caller's filter, and GroupID defaults to 0 for binding.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.GroupID = filter.GroupID.HasValue ? filter.GroupID : 0;
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : filter.ExcutorName;

                // The daily summary procedure takes the date range, viewer, department, creators
                // and group, with no keyword or status inputs.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MyTaskListForTeamSummary"))
                {
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    // CreatorTypeIds is bound as one string exactly as it sits in the filter,
                    // without the quoting that SelectWorkCollectList applies.
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, filter.CreatorTypeIds);
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);

                    // This procedure names its paging inputs @intPageNo and @intCount; pageIndex
                    // and pageSize are mapped onto them.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvSort", DbType.String, -1);

                    // No total count is returned here; the caller gets only the first result
                    // table.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取未提交统计的员工信息
        /// </summary>
        public IDataReader SlectNoSummaryEmployees(string usertypeid, MyTaskFilter filter)
        {
            try
            {
                // Binds the same date, employee, department, creator and group values as
                // SelectTeamDayTaskList, but without normalizing the filter first, so an unset
                // GroupID is passed as null.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetNoSummaryEmployeeList"))
                {
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, filter.CreatorTypeIds);
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);

                    // The reader is returned open, and the caller owns it and must close or
                    // dispose it; the using block disposes only the command object.
                    return DbInstance.ExecuteReader(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询团队日程
        /// </summary>
        public DataTable SelectTeamScheduleList(string usertypeid, ScheduleFilter filter, int pageIndex, int pageSize, string sortField)
        {
            try
            {
                // Here the keywords are cleaned once and the cleaned value is written back into
                // the filter, so they are bound below without a second ReplaceSqlInjectChar call.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar();
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.CoInterunitName = string.IsNullOrEmpty(filter.CoInterunitName) ? string.Empty : filter.CoInterunitName;
                // GroupID is not defaulted in this method, so an unset group goes to
                // spCRM_ScheduleListTeam as null.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ScheduleListTeam"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    // Both the schedule date range and the creation date range are bound
                    // unadjusted, unlike the statistics methods below, which stretch their range
                    // to the ToMorning and ToLateNight bounds.
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", System.Data.DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", System.Data.DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@dtmCreateStartDate", System.Data.DbType.DateTime, filter.MinCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmCreateEndDate", System.Data.DbType.DateTime, filter.MaxCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.CoInterunitName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // CompleteState follows the nullable-enum pattern: its integer value, or null
                    // when unset.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.Int32, filter.CompleteState.HasValue ? (int)filter.CompleteState.Value : (int?)null);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "scheduleLevel", DbType.Int32, filter.ScheduleLevel);
                    DbInstance.AddInParameter(cmd, "scheduleType", DbType.Int32, filter.ScheduleType);

                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // Sorting takes two inputs: the column from filter.SortColumn and the
                    // sortField argument, bound as @chvSort.
                    DbInstance.AddInParameter(cmd, "@sortColumn", DbType.String, filter.SortColumn);
                    DbInstance.AddInParameter(cmd, "@chvSort", DbType.String, sortField);
                    // @IncludeReceive is always bound as false by this method; callers cannot
                    // change it.
                    DbInstance.AddInParameter(cmd, "@IncludeReceive", DbType.Boolean, false);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 按日程类型查询员工的统计列表
        /// </summary>
        public DataSet SelectScheduleTypeStatisticsList(ScheduleFilter filter, string employeeTypeID)
        {
            try
            {
                // The keywords are cleaned and stored back, GroupID and ScheduleType default to 0,
                // and the other strings default to empty. All of these changes persist on the
                // caller's filter.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar();
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.GroupID = filter.GroupID.HasValue ? filter.GroupID : 0;
                // Defaulting ScheduleType to 0 here is what lets the binding below read
                // ScheduleType.Value without an InvalidOperationException.
                filter.ScheduleType = filter.ScheduleType.HasValue ? filter.ScheduleType : 0;
                filter.CoInterunitName = string.IsNullOrEmpty(filter.CoInterunitName) ? string.Empty : filter.CoInterunitName;

                // The start date is replaced in the caller's filter by its ToMorning value; an
                // unset start stays null.
                if (filter.BeginDate.HasValue)
                {
                    filter.BeginDate = filter.BeginDate.Value.ToMorning();
                }

                // The end date is likewise replaced by its ToLateNight value; an unset end stays
                // null.
                if (filter.EndDate.HasValue)
                {
                    filter.EndDate = filter.EndDate.Value.ToLateNight();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetScheduleStatistics"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", System.Data.DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", System.Data.DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // ScheduleType.Value always has a value at this point; for an unset type the
                    // procedure receives 0.
                    DbInstance.AddInParameter(cmd, "@chvScheduleType", DbType.Int32, filter.ScheduleType.Value);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, employeeTypeID);

                    // Returns the whole DataSet, so callers get every result set the procedure
                    // produces, not just the first.
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获得团队日程统计表
        /// </summary>
        public DataTable SelectTeamScheduleStatisticsList(string usertypeid, ScheduleFilter filter)
        {
            try
            {
                // Same normalization and date adjustment as SelectScheduleTypeStatisticsList,
                // except that ScheduleType is left as it is.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar();
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.GroupID = filter.GroupID.HasValue ? filter.GroupID : 0;
                filter.CoInterunitName = string.IsNullOrEmpty(filter.CoInterunitName) ? string.Empty : filter.CoInterunitName;

                if (filter.BeginDate.HasValue)
                {
                    filter.BeginDate = filter.BeginDate.Value.ToMorning();
                }

                if (filter.EndDate.HasValue)
                {
                    filter.EndDate = filter.EndDate.Value.ToLateNight();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ScheduleInspect"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", System.Data.DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", System.Data.DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // IsOpen is tri-state: true binds 1, false binds 0, and unset binds null.
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.Int32, filter.IsOpen.HasValue ? (filter.IsOpen.Value ? 1 : 0) : (int?)null);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // The query range, page index and page size all come from the filter rather
                    // than from method arguments.
                    DbInstance.AddInParameter(cmd, "@Range", DbType.Int32, filter.QueryRange);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, filter.PageSize);
                    // The total matching count is returned through this output parameter and is
                    // read only after the table has been filled.
                    DbInstance.AddOutParameter(cmd, "@totalCount", DbType.Int32, 4);
                    DataTable table = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    int totalCount;
                    // The output value is read via ToString and TryParse. For example, "37" sets
                    // TotalCount to 37, while DBNull gives an empty string, so TryParse fails and
                    // TotalCount falls back to 0 instead of throwing.
                    if (int.TryParse(DbInstance.GetParameterValue(cmd, "@totalCount").ToString(), out totalCount))
                    {
                        // The total goes back through the caller's filter rather than an out
                        // argument, so the caller reads filter.TotalCount after the call.
                        filter.TotalCount = totalCount;
                    }
                    else
                    {
                        filter.TotalCount = 0;
                    }
                    return table;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取日程样式列表
        /// </summary>
        public DataTable SelectScheduleStyle()
        {
            try
            {
                // Plain SQL text with no parameters; it returns every row and column of
                // crm_scheduleStyle.
                string sqlWhere = "select * from crm_scheduleStyle";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlWhere))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 任务检查报表
        /// </summary>
        /// <param name="beninDate">起始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="reportType">报表类别</param>
        /// <param name="displayMoudel">显示模式</param>
        /// <returns>任务检查报表结果集</returns>
        public DataTable SelectTaskInspectionReport(string curTypeId, DateTime beninDate, DateTime endDate,
            string[] employeeids, TaskInspectionReportType reportType, TaskInspectionReportDisplayType displayMoudel, bool isRating)
        {
            try
            {
                string spName;
                // The isRating flag picks the procedure: spCRM_RatingCheck when true,
                // spCRM_TaskCheck otherwise.
                if (isRating) spName = "spCRM_RatingCheck";
                else spName = "spCRM_TaskCheck";
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(spName))
                {
                    DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, beninDate);
                    DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, endDate);
                    // Both the report type and the display mode are enum values bound as Int32
                    // parameters.
                    DbInstance.AddInParameter(cmd, "@flag", DbType.Int32, reportType);
                    // Employee IDs are joined with commas, so {"A","B"} becomes "A,B". An empty
                    // array gives an empty string, and a null array makes string.Join throw, which
                    // the general catch rewraps.
                    DbInstance.AddInParameter(cmd, "@employeetypeids", DbType.String, string.Join(",", employeeids));
                    DbInstance.AddInParameter(cmd, "@report", DbType.Int32, displayMoudel);
                    if (isRating)
                    {
                        // Added only for the rating procedure; spCRM_TaskCheck receives no
                        // current-employee parameter.
                        DbInstance.AddInParameter(cmd, "@currEmployeeTypeID", DbType.String, curTypeId);
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作记录
        /// </summary>
        public DataTable SelectWorkCollectList(string usertypeid, WorkCollectFilter filter, bool IsEssenceCRM)
        {
            try
            {
                //创建人员
                if (!string.IsNullOrWhiteSpace(filter.CreatorTypeIDs))
                {
                    // Each comma-separated creator ID is wrapped in single quotes, with embedded
                    // quotes doubled, so "a,b'c" becomes "'a','b''c'". An empty item between
                    // commas becomes ''. Null or whitespace-only lists are left unchanged.
                    filter.CreatorTypeIDs = string.Join(",", filter.CreatorTypeIDs.Split(',').Select(str => "'" + str.Replace("'", "''") + "'"));
                }

                //团队成员
                if (!string.IsNullOrWhiteSpace(filter.GroupMembers))
                {
                    // Group members get the same quoting and are bound as @chvGroupName. Because
                    // both quoted lists are written back into the caller's filter, reusing that
                    // filter for another call quotes each item again.
                    filter.GroupMembers = string.Join(",", filter.GroupMembers.Split(',').Select(str => "'" + str.Replace("'", "''") + "'"));
                }
                // The procedure receives the viewer, creators, department, group members, the date
                // range and the IsEssenceCRM flag.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeWorkTotal3"))
                {
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, filter.CreatorTypeIDs);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvGroupName", DbType.String, filter.GroupMembers);
                    DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, filter.EndDate);
                    // IsEssenceCRM comes from the method argument here, whereas SelectTeamTaskList
                    // reads it from its filter.
                    DbInstance.AddInParameter(cmd, "@IsEssenceCRM", DbType.Boolean, IsEssenceCRM);
                    // Only the first result table is returned, and there are no paging inputs or
                    // total count.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
