/*
 * Runs team-level task, schedule, inspection and work-total queries through stored procedures and
 * returns the results as DataTables, or, for one method, as an open IDataReader. Each method
 * follows the same path: adjust the filter fields it needs in place, build a stored-procedure
 * command on DbInstance, add input parameters (most scoped by CurrentUserInfo.TypeID), execute,
 * and return the first result table. The only shared state is what CrmDalBase supplies:
 * DbInstance, Logger and CurrentUserInfo. All methods use the same catch chain, so callers see
 * either a CrmCustomException passed through untouched or a ProgramException built from the
 * original message.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Linq;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Declares no fields of its own, so calls don't affect one another except through the filter
    /// objects they modify.
    /// </summary>
    public class TeamTaskManageDAL : CrmDalBase
    {
        public DataTable SelectTeamTaskList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField, out int rowCount)
        {
            // The catch order matters: CrmCustomException is rethrown as-is so the later clauses
            // don't wrap it, DbException is handled before the general Exception clause, and
            // everything else is logged as UNKNOWN_ERROR.
            try
            {
                // Keywords, CreatorName and ExcutorName are made non-null here so that
                // ReplaceSqlInjectChar is always called on a string below.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                // A null GroupID becomes 0, so @chvGroupID receives 0 rather than a null value.
                filter.GroupID = filter.GroupID.HasValue ? filter.GroupID : 0;
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_MyTaskListTeam"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());

                    // Casting the nullable Status to int? keeps a missing status as null, while a
                    // set value is sent as its numeric form.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int?)filter.Status);
                    // With no DelegationType an empty string is sent; otherwise the ToDataBaseName
                    // form of the value is sent.
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.DelegationType.HasValue ? filter.DelegationType.Value.ToDataBaseName() : string.Empty);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@nStyle", DbType.Int32, filter.ClassID);
                    DbInstance.AddInParameter(cmd, "@chvFlag", DbType.String, filter.TaskStyle);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortField);
                    // @RowCount is an output parameter, so it can only be read after
                    // ExecuteDataSet has run the procedure, which is why it is read after
                    // execution.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 14);
                    DataTable dataTable = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // If the procedure leaves @RowCount as DBNull, Convert.ToInt32 throws
                    // InvalidCastException, which the general catch logs and wraps; rowCount is
                    // only assigned on success.
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return dataTable;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                // Database failures are logged with the DATA_ACCESS_ERROR resource text followed
                // by the full exception. The ProgramException is then built from ex.Message, null
                // and -1, so the original exception object appears only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, such as one raised by ReplaceSqlInjectChar, ToDataBaseName or
                // Convert, is logged with UNKNOWN_ERROR and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectTeamDayTaskList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField)
        {
            try
            {
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.GroupID = filter.GroupID.HasValue ? filter.GroupID : 0;
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_MyTaskListForTeamSummary"))
                {

                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    // CreatorTypeIds is sent as a single string as given. SelectWorkCollectList,
                    // by contrast, quotes each id before sending the list.
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, filter.CreatorTypeIds);
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // This procedure takes paging as @intPageNo and @intCount rather than
                    // @PageIndex and @PageSize.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvSort", DbType.String, -1);
                    DataTable dataTable = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dataTable;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns an open IDataReader of employees matching the date range, department, creator
        /// types and group. The caller owns the reader and must dispose it. Exceptions raised while
        /// the caller reads rows happen outside this method, so its catch chain doesn't log or wrap
        /// them. The filter is not modified here, so a null GroupID is passed through as null.
        /// </summary>
        public IDataReader SlectNoSummaryEmployees(MyTaskFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetNoSummaryEmployeeList"))
                {
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, filter.CreatorTypeIds);
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    return DbInstance.ExecuteReader(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Fetches one page of team schedule entries. Keywords, CreatorName and CoInterunitName are
        /// replaced in place with string.Empty when null or empty, and GroupID is sent as given.
        /// </summary>
        public DataTable SelectTeamScheduleList(ScheduleFilter filter, int pageIndex, int pageSize, string sortField)
        {
            try
            {
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.CoInterunitName = string.IsNullOrEmpty(filter.CoInterunitName) ? string.Empty : filter.CoInterunitName;
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ScheduleListTeam"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@dtmCreateStartDate", DbType.DateTime, filter.MinCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmCreateEndDate", DbType.DateTime, filter.MaxCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.CoInterunitName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // Casting CompleteState to int? keeps an unset state as null and sends a set
                    // state as its numeric form.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int?)filter.CompleteState);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvSort", DbType.String, sortField);
                    DataTable dataTable = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dataTable;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Builds the schedule statistics table for the whole filter with no paging. Like the list
        /// methods, it writes normalized text fields and a 0 GroupID back into the caller's filter.
        /// </summary>
        public DataTable SelectTeamScheduleStatisticsList(ScheduleFilter filter)
        {
            try
            {
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.GroupID = filter.GroupID.HasValue ? filter.GroupID : 0;
                filter.CoInterunitName = string.IsNullOrEmpty(filter.CoInterunitName) ? string.Empty : filter.CoInterunitName;
                // Begin and end dates are passed through ToMorning and ToLateNight and written
                // back into the filter, so the caller's filter holds the adjusted values
                // afterwards; null dates stay null.
                if (filter.BeginDate.HasValue)
                    filter.BeginDate = filter.BeginDate.Value.ToMorning();
                if (filter.EndDate.HasValue)
                    filter.EndDate = filter.EndDate.Value.ToLateNight();

                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_ScheduleInspect"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // IsOpen is tri-state: true sends 1, false sends 0, and null sends a null
                    // parameter.
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.IsOpen.HasValue ? (filter.IsOpen.Value ? 1 : 0) : (int?)null);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // QueryRange is sent as its integer value.
                    DbInstance.AddInParameter(cmd, "@Range", DbType.Int32, (int)filter.QueryRange);
                    DataTable dataTable = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dataTable;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查看任务的检查表
        /// </summary>
        public DataTable SelectTaskInspectionReport(DateTime beninDate, DateTime endDate, string[] employeeids, TaskInspectionReportType reportType, TaskInspectionReportDisplayType displayMoudel)
        {
            // reportType and displayMoudel are handed to the provider as Int32 parameters, and no
            // CurrentUserInfo.TypeID is sent. Employee ids are joined with commas, so {"12","40"}
            // becomes "12,40". An empty array sends an empty string. A null array makes
            // string.Join throw ArgumentNullException, which the general catch logs and wraps as a
            // ProgramException.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_TaskCheck"))
                {
                    DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, beninDate);
                    DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, endDate);
                    DbInstance.AddInParameter(cmd, "@flag", DbType.Int32, reportType);
                    DbInstance.AddInParameter(cmd, "@employeetypeids", DbType.String, string.Join(",", employeeids));
                    DbInstance.AddInParameter(cmd, "@report", DbType.Int32, displayMoudel);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns per-employee work totals for a date range, filtered by creator type ids,
        /// department and group members.
        /// </summary>
        public DataTable SelectWorkCollectList(WorkCollectFilter filter)
        {
            try
            {
                // Each comma-separated id is wrapped in single quotes with any embedded quote
                // doubled, so "A01,O'B" becomes "'A01','O''B'". Split does not trim, so "A, B"
                // gives "'A',' B'". The result is written back into the filter, so passing the
                // same filter again quotes the values a second time: "'A01'" becomes "'''A01'''".
                // Null or whitespace-only input is left unchanged.
                if (!string.IsNullOrWhiteSpace(filter.CreatorTypeIDs))
                {
                    filter.CreatorTypeIDs  = string.Join(",", filter.CreatorTypeIDs.Split(',').Select(str => "'" + str.Replace("'", "''") + "'"));
                }
                if (!string.IsNullOrWhiteSpace(filter.GroupMembers))
                {
                    // GroupMembers gets the same quoting, and the result is sent as @chvGroupName.
                    filter.GroupMembers = string.Join(",", filter.GroupMembers.Split(',').Select(str => "'" + str.Replace("'", "''") + "'"));
                }

                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeWorkTotal3"))
                {
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, filter.CreatorTypeIDs);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvGroupName", DbType.String, filter.GroupMembers);
                    DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, filter.EndDate);
                    DataTable dataTable = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dataTable;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
