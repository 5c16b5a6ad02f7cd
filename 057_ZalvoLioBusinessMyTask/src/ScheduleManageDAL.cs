/*
 * Reads and writes work schedules, their results, their participants and the schedule list column
 * settings in a SQL Server database, through Enterprise Library commands taken from the inherited
 * DbInstance. Each public method builds one command, binds its parameters and runs it in a single
 * call. That command is either a stored procedure or parameterized SQL text, and the method
 * returns a DataTable, a DataRow, a scalar or nothing. Every method uses the same error handling:
 * CrmCustomException passes through unchanged, while database and other failures are written to
 * the inherited Logger and rethrown as ProgramException. The class keeps no state of its own. Some
 * methods do write back into the objects they receive, such as the new TypeID after an insert, the
 * total count of a paged chart query, cleaned keywords and widened date bounds. The TypeID written
 * back by InsertSchedule is the key that the update, result and participant methods take.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using UILang = ZalvoLio.Common.Resources.UILang;
using System.Linq;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 日程管理
    /// </summary>
    public class ScheduleManageDAL : CrmDalBase
    {
        /// <summary>
        /// 根据传进来的查询条件统计团队成员的工作日程数量
        /// </summary>
        /// <param name="filter">操作图表的过滤条件</param>
        /// <returns>团队成员的日程汇报信息</returns>
        public DataTable SelectTeamScheduleReport(OperateChartFilter filter)
        {
            // The try body builds one stored procedure call and returns its first table; the three
            // catch clauses below form the error handling that every method in this class repeats.
            try
            {
                // The using block disposes the command when the method returns, including when
                // ExecuteDataSet throws, so no command object outlives the call.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_SelectTeamScheduleReport"))
                {
                    // Only the filter's start date is sent, as the single schedule date; no end
                    // bound is passed to this report.
                    DbInstance.AddInParameter(dbCommand, "scheduleDate", DbType.DateTime, filter.StartDate);
                    // The date and this user identifier are the whole input of the report
                    // procedure; nothing else on the filter is read here.
                    DbInstance.AddInParameter(dbCommand, "CurrentUser", DbType.String, filter.CurrentUser);

                    // Only the first result table is returned and any further result sets are
                    // dropped; an empty result comes back as a table with zero rows, not as null.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // A CrmCustomException is rethrown as is, so an error that carries its own meaning
                // keeps its type and stack and is neither logged nor wrapped a second time.
                throw;
            }
            catch (DbException exc)
            {
                // The log entry holds the localized data-access message, a line break, and then
                // the full exception text, including its type and stack.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                // The caller gets a ProgramException with the original message, a null second
                // argument and -1, and the DbException object is not attached, so its stack
                // survives only in the log entry written just above.
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                // Any other failure, for example a NullReferenceException from a null filter, is
                // logged under the unknown-error message instead.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                // It is wrapped exactly like a database error, so callers can't tell the two cases
                // apart by exception type, only by the log.
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据传进来的查询条件统计团队成员的工作日程数量
        /// </summary>
        /// <param name="filter">操作图表的过滤条件</param>
        /// <returns>团队成员的日程汇报信息</returns>
        public DataTable SelectTeamScheduleChart(OperateChartFilter filter)
        {
            // This chart query is the paged counterpart of the report above: it sends paging
            // values as well and returns a total through an output parameter.
            try
            {
                // The procedure name is looked up by the database when the command runs, so a
                // renamed procedure fails only at execution time.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_SelectTeamScheduleChart"))
                {
                    DbInstance.AddInParameter(dbCommand, "scheduleDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "CurrentUser", DbType.String, filter.CurrentUser);
                    // PageIndex is passed through unchanged, so whether page numbers start at 0 or
                    // 1 is decided inside the procedure.
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    // The page size goes with the page index to pick which slice of the team rows
                    // the procedure returns.
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.String, filter.PageSize);
                    // The output parameter is declared with size 4, the byte width of an Int32;
                    // its value can be read only after the command has run.
                    DbInstance.AddOutParameter(dbCommand, "totalCount", DbType.Int32, 4);

                    // The result table is taken first, because the output parameter holds its
                    // value only once the procedure has finished returning its rows.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The total is written back into the filter, so callers read the overall count
                    // from filter.TotalCount after the call. The unboxing cast needs an Int32; a
                    // DBNull output throws InvalidCastException, which the last catch logs and
                    // wraps.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "totalCount");
                    // Only the requested page is returned; the row count of this table is not the
                    // total.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                // Same pass-through as above, so a CrmCustomException raised while paging keeps
                // its own type.
                throw;
            }
            catch (DbException exc)
            {
                // Logged with the data-access message before wrapping, so the provider error text
                // stays available for diagnosis.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                // This also catches an InvalidCastException thrown by the output-parameter cast a
                // few lines up.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据工作任务的类型ID获取相关的工作日程
        /// </summary>
        /// <param name="myTaskTypeID">工作任务类型ID</param>
        /// <returns>相关的工作日程表</returns>
        public DataTable SelectScheduleForTask(string myTaskTypeID)
        {
            // A plain parameterized SELECT, not a stored procedure, so the join rules below are
            // all visible here.
            try
            {
                // The inner join links schedules to task items through ScheduleTypeID = TypeID, so
                // a schedule comes back once for each item of the given task type that points at
                // it, and a task type without items yields an empty table.
                string sqlString = @"select a.* from CRM_Schedule a inner join CRM_MyTaskItem b on b.ScheduleTypeID=a.TypeID where b.MyTaskTypeID=@MyTaskTypeID";

                using (DbCommand sqlDbCommand = DbInstance.GetSqlStringCommand(sqlString))
                {
                    // The ID is bound as a parameter, so its text never becomes part of the SQL
                    // statement.
                    DbInstance.AddInParameter(sqlDbCommand, "MyTaskTypeID", DbType.String, myTaskTypeID);

                    // Every column of CRM_Schedule (a.*) is returned, and none of
                    // CRM_MyTaskItem's.
                    return DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Rethrown unchanged, like in every other method of this class.
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }

        }

        /// <summary>
        /// 插入一条日程记录
        /// </summary>
        /// <param name="usertypeid">操作人</param>
        /// <param name="newInfo">日程信息实体</param>
        public void InsertSchedule(string usertypeid, ScheduleDetailInfo newInfo)
        {
            // The insert goes through one stored procedure call that receives every schedule field
            // and hands back the new TypeID.
            try
            {
                // The parameter names below must match those declared by the insert procedure,
                // because procedure parameters are bound by name.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ScheduleAdd"))
                {
                    // IsFromTask is nullable; null is sent as false, so the procedure always gets
                    // a definite bit.
                    DbInstance.AddInParameter(dbCommand, "@IsFromTask", DbType.Boolean, newInfo.IsFromTask != null ? newInfo.IsFromTask.Value : false);
                    // Type is sent in its string form, which is what the procedure stores.
                    DbInstance.AddInParameter(dbCommand, "@chvType", DbType.String, newInfo.Type.ToString());
                    // The caller's ID is used as creator here and again as executor further down,
                    // so a new schedule is always created and executed by the same person.
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, usertypeid);
                    // @dtmDate gets EndRemindDate while @dtmAlertDate below gets BeginRemindDate;
                    // the update method uses the same pairing, so keep both in step if either
                    // changes.
                    DbInstance.AddInParameter(dbCommand, "@dtmDate", DbType.DateTime, newInfo.EndRemindDate);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvContent", DbType.String, newInfo.Content);
                    // The DB-prefixed properties supply flags in the string form the procedure
                    // expects, not as booleans.
                    DbInstance.AddInParameter(dbCommand, "@chvIsAlert", DbType.String, newInfo.DBIsRemind);
                    DbInstance.AddInParameter(dbCommand, "@chvHaveSendAlert", DbType.String, newInfo.DBHaveSendRemind);
                    DbInstance.AddInParameter(dbCommand, "@dtmAlertDate", DbType.DateTime, newInfo.BeginRemindDate);
                    // Cycle goes in its DB string form, while CycleDay and CycleTime give its day
                    // count and time of day.
                    DbInstance.AddInParameter(dbCommand, "@chvCycle", DbType.String, newInfo.DBCycle);
                    DbInstance.AddInParameter(dbCommand, "@intCycleDay", DbType.Int32, newInfo.CycleDay);
                    DbInstance.AddInParameter(dbCommand, "@dtmCycleTime", DbType.DateTime, newInfo.CycleTime);
                    // Status is cast to int and bound as a string, so the procedure receives the
                    // numeric code as text, not the member name.
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, (int)newInfo.Status);
                    DbInstance.AddInParameter(dbCommand, "@dtmPlanEndTime", DbType.DateTime, newInfo.PlanEndTime);
                    DbInstance.AddInParameter(dbCommand, "@dtmActualEndTime", DbType.DateTime, newInfo.ActualEndTime);
                    // The executor is forced to the creating user; no executor value is read from
                    // newInfo.
                    DbInstance.AddInParameter(dbCommand, "@chvExecutorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@chvCruciform", DbType.String, newInfo.CruciformStatus);
                    DbInstance.AddInParameter(dbCommand, "@szIsAlertToMobile", DbType.String, newInfo.DBIsRemindToMobile);
                    DbInstance.AddInParameter(dbCommand, "@dtmBeginDate", DbType.DateTime, newInfo.BeginDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, newInfo.EndDate);
                    // IsOpen is bound directly as a boolean.
                    DbInstance.AddInParameter(dbCommand, "@IsOpen", DbType.Boolean, newInfo.IsOpen);
                    DbInstance.AddInParameter(dbCommand, "@chvResult", DbType.String, newInfo.Result);
                    // Both lengths are taken here, so Content and Result must not be null: a null
                    // one throws NullReferenceException, which is logged and wrapped. Length
                    // counts UTF-16 code units, so "abc" gives 3.
                    DbInstance.AddInParameter(dbCommand, "@chvContentLen", DbType.Int32, newInfo.Content.Length);
                    DbInstance.AddInParameter(dbCommand, "@chvResultLen", DbType.Int32, newInfo.Result.Length);
                    DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID", DbType.String, newInfo.CoObjectTypeID);
                    DbInstance.AddInParameter(dbCommand, "@CoObjectType", DbType.String, newInfo.CoObjectType);
                    // The parent task link set here is the column that Delete later matches when
                    // it removes schedules by task.
                    DbInstance.AddInParameter(dbCommand, "@ParentTaskTypeID", DbType.String, newInfo.ParentTaskTypeID);
                    DbInstance.AddInParameter(dbCommand, "@LevelID", DbType.Int32, newInfo.ScheduleLevel);
                    DbInstance.AddInParameter(dbCommand, "@SimpleContent", DbType.String, newInfo.SimpleContent);
                    // A null IsSimpleModel is sent as false; SelectContentAndResult then returns
                    // Content instead of SimpleContent for this row.
                    DbInstance.AddInParameter(dbCommand, "@IsSimpleModel", DbType.Boolean, newInfo.IsSimpleModel.HasValue ? newInfo.IsSimpleModel.Value : false);
                    // The new TypeID comes back through this output parameter of up to 30
                    // characters; its place among the inputs doesn't matter because procedure
                    // parameters are bound by name.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);

                    // A missing coordinate is sent as 0 rather than as null, so a schedule without
                    // a position is stored at 0,0; the GPS pair below follows the same rule.
                    DbInstance.AddInParameter(dbCommand, "@Longitude", DbType.Single, newInfo.Longitude.HasValue ? newInfo.Longitude.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@Latitude", DbType.Single, newInfo.Latitude.HasValue ? newInfo.Latitude.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@GpsLongitude", DbType.Single, newInfo.GpsLongitude.HasValue ? newInfo.GpsLongitude.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@GpsLatitude", DbType.Single, newInfo.GpsLatitude.HasValue ? newInfo.GpsLatitude.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@AdressName", DbType.String, newInfo.AdressName);
                    DbInstance.AddInParameter(dbCommand, "@scheduleStyle", DbType.Int32, newInfo.ScheduleStyle);
                    // FormID is stored as given; CheckScheduleMobileCanEdit later treats 0 as a
                    // schedule without a form.
                    DbInstance.AddInParameter(dbCommand, "@FormID", DbType.Int32, newInfo.FormID);
                    // The mobile-edit flag is stored as given and is read back together with
                    // FormID by CheckScheduleMobileCanEdit.
                    DbInstance.AddInParameter(dbCommand, "@MobileCanEdit", DbType.Boolean, newInfo.MobileCanEdit);
                    DbInstance.AddInParameter(dbCommand, "@TemplateID", DbType.Int32, newInfo.TemplateID);
                    // The nullable flag is turned into 0 or 1: null and false both give 0, and
                    // only true gives 1; IsShowResult below follows the same rule.
                    DbInstance.AddInParameter(dbCommand, "@IsShowContent", System.Data.DbType.Int32, (newInfo.IsShowContent == null || !newInfo.IsShowContent.Value ? 0 : 1));
                    DbInstance.AddInParameter(dbCommand, "@IsShowResult", System.Data.DbType.Int32, (newInfo.IsShowResult == null || !newInfo.IsShowResult.Value ? 0 : 1));
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", System.Data.DbType.String, newInfo.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", System.Data.DbType.String, newInfo.MobileDescription);
                    // DataCleaningOk is stored as the entity holds it;
                    // UpdateAbstractAndMobileDescption later sets it to true.
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", System.Data.DbType.Boolean, newInfo.DataCleaningOk);
                    // ExecuteNonQuery runs the procedure; the output parameter is only filled
                    // after this call returns.
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The generated key is written back into newInfo.TypeID, so the caller reads
                    // it from the same entity. A DBNull output becomes an empty string through
                    // ToString.
                    newInfo.TypeID = this.DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新日程的基本信息
        /// </summary>
        /// <param name="usertypeid">操作人</param>
        /// <param name="newInfo">日程信息实体</param>
        public void UpdateSimpleSchedule(string usertypeid, ScheduleDetailInfo newInfo)
        {
            // Changes only a handful of columns in one UPDATE statement; every other schedule
            // field keeps its stored value.
            try
            {
                // ModifyDate comes from the database server's clock via getdate(), not from the
                // application's time.
                string sqlStr = @"
                    UPDATE CRM_Schedule
                    SET 
	                    [Subject] =@Subject,
	                    [BeginDate] = @BeginDate,
	                    [EndDate] = @EndDate,
	                    [ModifyDate]=getdate(),
	                    LenContent=@ContentLen,
	                    SimpleContent=@SimpleContent,
                        Content=@Content,
                        EditorTypeID=@EditorTypeID
                    WHERE
	                    TypeID = @TypeId
                ";
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(sqlDbCommand, "Subject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(sqlDbCommand, "BeginDate", DbType.DateTime, newInfo.BeginDate);
                    DbInstance.AddInParameter(sqlDbCommand, "EndDate", DbType.DateTime, newInfo.EndDate);
                    // LenContent is taken from the entity's own LenContent, not computed from
                    // Content as the insert does, so the caller must keep it in step with Content.
                    DbInstance.AddInParameter(sqlDbCommand, "ContentLen", DbType.Int32, newInfo.LenContent);
                    // SimpleContent is filled from newInfo.Content, the same value as Content
                    // below, so after this update both columns hold the same text and
                    // newInfo.SimpleContent is not read.
                    DbInstance.AddInParameter(sqlDbCommand, "SimpleContent", DbType.String, newInfo.Content);
                    DbInstance.AddInParameter(sqlDbCommand, "Content", DbType.String, newInfo.Content);
                    // TypeID selects the row; if no row matches, zero rows change and no error is
                    // raised.
                    DbInstance.AddInParameter(sqlDbCommand, "TypeId", DbType.String, newInfo.TypeID);
                    // The caller is recorded as the last editor of the row.
                    DbInstance.AddInParameter(sqlDbCommand, "EditorTypeID", DbType.String, usertypeid);
                    DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新表格表单内容
        /// </summary>
        /// <param name="usertypeid">操作人</param>
        /// <param name="typeid">日程id</param>
        /// <param name="SimpleContent">内容</param>
        public void UpdateSchedule(string usertypeid, string typeid, string SimpleContent, string content)
        {
            // The four-string overload writes only the two content fields through the mobile edit
            // procedure; it has nothing to do with the entity-based overload below.
            try
            {
                // All column handling, such as length fields or modify dates, is left to this
                // procedure.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ScheduleEditForMobile"))
                {
                    // Parameter names appear both with and without the @ prefix in this class; the
                    // Enterprise Library SQL Server database adds the prefix when it is missing.
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, typeid);
                    // The simple and full content texts are passed separately, so a caller can
                    // store different text in each.
                    DbInstance.AddInParameter(dbCommand, "chvSimpleContent", DbType.String, SimpleContent);
                    DbInstance.AddInParameter(dbCommand, "chvContent", DbType.String, content);
                    // The usertypeid argument is not sent to the procedure, so this call records
                    // no editor.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新日程信息
        /// </summary>
        /// <param name="usertypeid">操作人</param>
        /// <param name="newInfo">日程信息实体</param>
        public void UpdateSchedule(string usertypeid, ScheduleDetailInfo newInfo)
        {
            // The full edit sends nearly every field of the entity to the edit procedure,
            // mirroring InsertSchedule with a few differences noted below.
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ScheduleEdit"))
                {
                    // TypeID must already be set, for example by an earlier InsertSchedule; it
                    // selects the row to change.
                    DbInstance.AddInParameter(dbCommand, "@TypeId", DbType.String, newInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvType", DbType.String, newInfo.Type.ToString());
                    // The same EndRemindDate to @dtmDate and BeginRemindDate to @dtmAlertDate
                    // pairing as in the insert.
                    DbInstance.AddInParameter(dbCommand, "@dtmDate", DbType.DateTime, newInfo.EndRemindDate);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvContent", DbType.String, newInfo.Content);
                    DbInstance.AddInParameter(dbCommand, "@chvIsAlert", DbType.String, newInfo.DBIsRemind);
                    DbInstance.AddInParameter(dbCommand, "@chvHaveSendAlert", DbType.String, newInfo.DBHaveSendRemind);
                    DbInstance.AddInParameter(dbCommand, "@dtmAlertDate", DbType.DateTime, newInfo.BeginRemindDate);
                    DbInstance.AddInParameter(dbCommand, "@chvCycle", DbType.String, newInfo.DBCycle);
                    DbInstance.AddInParameter(dbCommand, "@intCycleDay", DbType.Int32, newInfo.CycleDay);
                    DbInstance.AddInParameter(dbCommand, "@dtmCycleTime", DbType.DateTime, newInfo.CycleTime);
                    // As in the insert, the numeric status code is sent as text.
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, (int)newInfo.Status);
                    DbInstance.AddInParameter(dbCommand, "@dtmPlanEndTime", DbType.DateTime, newInfo.PlanEndTime);
                    DbInstance.AddInParameter(dbCommand, "@dtmActualEndTime", DbType.DateTime, newInfo.ActualEndTime);
                    // The editing user becomes the executor and also the editor further down,
                    // replacing whoever executed the schedule before.
                    DbInstance.AddInParameter(dbCommand, "@chvExecutorTypeID", DbType.String, usertypeid);
                    // The edit procedure names this parameter @chvCruciformStatus while the insert
                    // procedure uses @chvCruciform; each name has to match its own procedure.
                    DbInstance.AddInParameter(dbCommand, "@chvCruciformStatus", DbType.String, newInfo.CruciformStatus);
                    DbInstance.AddInParameter(dbCommand, "@szIsAlertToMobile", DbType.String, newInfo.DBIsRemindToMobile);
                    DbInstance.AddInParameter(dbCommand, "@dtmBeginDate", DbType.DateTime, newInfo.BeginDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, newInfo.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@IsOpen", DbType.Boolean, newInfo.IsOpen);
                    DbInstance.AddInParameter(dbCommand, "@chvResult", DbType.String, newInfo.Result);
                    // As in the insert, Content and Result must be non-null for these lengths to
                    // be computed.
                    DbInstance.AddInParameter(dbCommand, "@chvContentLen", DbType.Int32, newInfo.Content.Length);
                    DbInstance.AddInParameter(dbCommand, "@chvResultLen", DbType.Int32, newInfo.Result.Length);
                    // The editor is the same user that was just set as executor.
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@LevelID", DbType.Int32, newInfo.ScheduleLevel);
                    DbInstance.AddInParameter(dbCommand, "@SimpleContent", DbType.String, newInfo.SimpleContent);
                    // Unlike the insert, the nullable coordinates are passed as they are, without
                    // a 0 default, and no GPS pair is sent.
                    DbInstance.AddInParameter(dbCommand, "@Longitude", System.Data.DbType.Single, newInfo.Longitude);
                    DbInstance.AddInParameter(dbCommand, "@Latitude", System.Data.DbType.Single, newInfo.Latitude);
                    DbInstance.AddInParameter(dbCommand, "@AdressName", System.Data.DbType.String, newInfo.AdressName);
                    DbInstance.AddInParameter(dbCommand, "@scheduleStyle", DbType.Int32, newInfo.ScheduleStyle);
                    // FormID and MobileCanEdit are overwritten here, so editing a schedule can
                    // change the answer CheckScheduleMobileCanEdit gives.
                    DbInstance.AddInParameter(dbCommand, "@FormID", DbType.Int32, newInfo.FormID);
                    DbInstance.AddInParameter(dbCommand, "@MobileCanEdit", DbType.Boolean, newInfo.MobileCanEdit);
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", System.Data.DbType.String, newInfo.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", System.Data.DbType.String, newInfo.MobileDescription);
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", System.Data.DbType.Boolean, newInfo.DataCleaningOk);
                    DbInstance.AddInParameter(dbCommand, "@TemplateID", DbType.Int32, newInfo.TemplateID);
                    // Null or false becomes 0 and true becomes 1, the same as in the insert.
                    DbInstance.AddInParameter(dbCommand, "@IsShowContent", System.Data.DbType.Int32, (newInfo.IsShowContent == null || !newInfo.IsShowContent.Value ? 0 : 1));
                    DbInstance.AddInParameter(dbCommand, "@IsShowResult", System.Data.DbType.Int32, (newInfo.IsShowResult == null || !newInfo.IsShowResult.Value ? 0 : 1));
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// Marks one schedule as done by setting only its Status column to
        /// TaskCompleteStateType.Completed; no completion time or other field is touched.
        /// </summary>
        public void SetCompleted(string typeid)
        {
            try
            {
                // A plain parameterized UPDATE; an unknown TypeID changes no rows and raises no
                // error.
                string sqlString = @"UPDATE dbo.CRM_Schedule
                                SET  Status=@Status
                                WHERE TypeID=@TypeID";

                using (DbCommand sqlDbCommand = DbInstance.GetSqlStringCommand(sqlString))
                {
                    // The enum member is bound with DbType.Int32, so the column receives its
                    // numeric value, the same code the insert and edit procedures get as text.
                    DbInstance.AddInParameter(sqlDbCommand, "@Status", DbType.Int32, TaskCompleteStateType.Completed);
                    DbInstance.AddInParameter(sqlDbCommand, "@TypeID", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除工作日程
        /// </summary>
        /// <param name="typeIds">需要删除的日程ID列表</param>
        public void DeleteSchedules(List<string> typeIds)
        {
            // Hands the whole list to one procedure call, so all the deletions happen in a single
            // round trip.
            try
            {
                // The IDs are packed into one XML string, such as <Root><Schedule
                // TypeID="a"/><Schedule TypeID="b"/></Root>, which the procedure reads.
                var sb = new StringBuilder();
                sb.Append("<Root>");
                // typeIds must not be null, or foreach throws; an empty list still sends
                // "<Root></Root>" to the procedure.
                foreach (var typeId in typeIds)
                {
                    // Each ID becomes the TypeID attribute of its own Schedule element, in list
                    // order.
                    sb.AppendFormat("<Schedule TypeID=\"{0}\"/>", typeId);
                }
                sb.Append("</Root>");

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SchedulesDel"))
                {
                    // The XML goes as a plain string parameter; parsing it is up to the procedure.
                    DbInstance.AddInParameter(dbCommand, "@TypeIDXML", DbType.String, sb.ToString());

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据参数查询出符合条件的工作日程
        /// </summary>
        /// <param name="typeId">要查找的日程typeid</param>
        /// <returns>符合条件的工作日程</returns>
        public DataRow SelectSchedule(string typeId)
        {
            // Loads one schedule with display names resolved by joins, returning a single row or
            // null.
            try
            {
                // All joins are LEFT joins, so a missing creator, editor, replacement, level or
                // style gives null names but still returns the schedule. Creator, editor and
                // replacement names all come from CRM_Employee under separate aliases.
                string sqlString = @"SELECT   a.ID,
                                        a.TypeID ,
                                        a.Type ,
                                        a.CreatorTypeID ,
                                        a.Date ,
                                        a.Subject ,
                                        a.Content ,
                                        a.EvolveNote ,
                                        a.CreateDate ,
                                        a.IsAlert ,
                                        a.HaveSendAlert ,
                                        a.AlertDate ,
                                        a.Cycle ,
                                        a.CycleDay ,
                                        a.CycleTime ,
                                        a.Status ,
                                        a.ExecutorTypeID ,
                                        a.PlanEndTime ,
                                        a.ActualEndTime ,
                                        a.ViewTypeIDs ,
                                        a.CruciformStatus ,
                                        a.IsAlertToMobile ,
                                        a.BeginDate ,
                                        a.EndDate ,
                                        a.Style ,
                                        a.AlertSpaceDate ,
                                        a.ModifyDate ,
                                        a.Result ,
                                        a.LenContent ,
                                        a.LenResult,
                                        b.Name AS CreatorName,
                                        a.EditorTypeID,
                                        c.Name AS EditorName,
                                        a.LevelID,
                                        a.IsSimpleModel,
                                        a.SimpleContent,
                                        d.Name AS LevelName,
                                        d.color As LevelColor,
                                        a.Longitude,
                                        a.Latitude,
                                        a.AdressName,
                                        a.scheduletype,
                                        e.Name as ScheduleTypeName,
                                        a.FormID,
                                        a.MobileCanEdit,
                                        a.ClearHtmlAbstract,
                                        a.MobileDescription,
                                        a.DataCleaningOk
                                        ,rm.Name AS ReplacementName
                                        ,a.Replacement
                                        ,a.TemplateID
                                        ,a.IsShowContent
                                        ,a.IsShowResult
                                FROM    dbo.CRM_Schedule AS a
                                LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID
                                LEFT JOIN dbo.CRM_Employee AS c ON a.EditorTypeID=c.TypeID
                                LEFT Join dbo.CRM_ScheduleLevel d on a.LevelID= d.ID
                                Left Join CRM_ScheduleStyle e on e.id = a.scheduletype
                                LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
                                WHERE   a.TypeID=@TypeID";
                using (DbCommand sqlDbCommand = DbInstance.GetSqlStringCommand(sqlString))
                {
                    // The key is bound as a parameter, so its text is never part of the statement.
                    DbInstance.AddInParameter(sqlDbCommand, "@TypeID", DbType.String, typeId);
                    // The whole result set is loaded even though at most the first row is used.
                    DataTable tb = DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];

                    // Returns null when no schedule has this TypeID, so callers must check before
                    // reading columns; if several rows come back, only the first is returned.
                    return tb.Rows.Count > 0 ? tb.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 检查表单日程是否能在手机端编辑
        /// </summary>
        /// <param name="typeId">日程类型id</param>
        /// <returns>true可以修改，false不可以修改</returns>
        public bool CheckScheduleMobileCanEdit(string typeId)
        {
            // Reads just the two columns the decision needs, rather than loading the whole row.
            try
            {
                using (DbCommand sqlDbCommand = DbInstance.GetSqlStringCommand("SELECT FormID,MobileCanEdit FROM dbo.CRM_Schedule WHERE  TypeID=@TypeID"))
                {
                    DbInstance.AddInParameter(sqlDbCommand, "@TypeID", DbType.String, typeId);
                    DataTable tb = DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];

                    // An unknown schedule counts as not editable.
                    if (tb.Rows.Count == 0) { return false; }
                    // Editable only when the schedule has no form (FormID 0) and its flag is set.
                    // FormID 5 with MobileCanEdit 1 gives false, and FormID 0 with MobileCanEdit 0
                    // gives false. A DBNull in either column makes Convert throw
                    // InvalidCastException, which is wrapped.
                    return Convert.ToInt32(tb.Rows[0]["FormID"]) == 0 && Convert.ToBoolean(tb.Rows[0]["MobileCanEdit"]);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取任务相关的日程
        /// </summary>
        /// <param name="usertypeid">当前用户</param>
        /// <param name="employeeTypeID">任务的执行人</param>
        /// <param name="startTime">查询时间段的开始时间</param>
        /// <param name="endTime">查询时间段的结束时间</param>
        /// <param name="taskTypeID">任务的typeid</param>
        /// <param name="shoAll">是否显示该任务下的所有工作日程</param>
        /// <param name="showContent">是否显示日程的内容可结果字段</param>
        /// <param name="range">可查看的日程范围</param>
        /// <returns>符合条件的工作日程列表</returns>
        public DataTable SelectTaskScheduleList(string usertypeid, string employeeTypeID
            , DateTime startTime, DateTime endTime, string taskTypeID = "", bool shoAll = true
            , bool showContent = true, ScheduleViewRangeType range = ScheduleViewRangeType.self)
        {
            // All the optional arguments are always sent, using their default values when the
            // caller omits them.
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_TaskScheduleList"))
                {
                    // employeeTypeID is the task executor whose schedules are listed, while
                    // usertypeid, sent last, is the viewing user; keep the two apart.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, employeeTypeID);
                    // The two dates bound the period searched; how they compare with schedule
                    // dates is decided by the procedure.
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, startTime);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, endTime);
                    // When omitted, the task ID goes as an empty string, not as null.
                    DbInstance.AddInParameter(dbCommand, "@TaskTypeID", DbType.String, taskTypeID);
                    // The boolean is turned into the text "yes" or "no", which is the form this
                    // procedure expects.
                    DbInstance.AddInParameter(dbCommand, "@IfShowAll", DbType.String, shoAll ? "yes" : "no");
                    DbInstance.AddInParameter(dbCommand, "@showContent", DbType.Boolean, showContent);
                    // The ScheduleViewRangeType value is bound with DbType.String, and it defaults
                    // to self when the caller omits it.
                    DbInstance.AddInParameter(dbCommand, "@range", DbType.String, range);
                    DbInstance.AddInParameter(dbCommand, "@chvCurEmployeeTypeID", DbType.String, usertypeid);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 复杂查询日程
        /// </summary>
        /// <param name="usertypeid">查询人id</param>
        /// <param name="filter">查询条件</param>
        /// <param name="sortstr">排序</param>
        /// <returns>查询时间段的符合条件的日程列表</returns>
        public DataTable SelectMyScheduleList(string usertypeid, ScheduleFilter filter, string sortstr = null)
        {
            // The non-paged list query returns every matching schedule in one table.
            try
            {
                // Keywords are cleaned only when they hold visible text; null or blank keywords go
                // to the procedure unchanged.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // The cleaned text replaces filter.Keywords, so the caller's filter object is
                    // changed by this call.
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ScheduleListDetail"))
                {
                    // The dates are sent as given, not widened to whole days the way
                    // SelectCoScheduleList does.
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.CoInterunitName);
                    // CompleteState is bound as Int32 here, while the remind and related queries
                    // send it as text.
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.Int32, filter.CompleteState);
                    DbInstance.AddInParameter(dbCommand, "@chvGroupName", DbType.Int32, filter.GroupID);
                    DbInstance.AddInParameter(dbCommand, "@creatorName", DbType.String, filter.CreatorName);
                    // The sort text goes to the procedure as given; when it is null, the
                    // procedure's own order applies.
                    DbInstance.AddInParameter(dbCommand, "@SortOrder", DbType.String, sortstr);
                    DbInstance.AddInParameter(dbCommand, "@scheduleLevel", DbType.Int32, filter.ScheduleLevel);
                    // A null IncludeRoutineWork counts as true, so routine work is included unless
                    // the caller sets false.
                    DbInstance.AddInParameter(dbCommand, "@includeRoutineWork", DbType.Boolean, filter.IncludeRoutineWork.HasValue ? filter.IncludeRoutineWork.Value : true);
                    // A null ScheduleRange is sent as 0. The name has no @ and is spelled
                    // schduleRange, which must stay as the procedure declares it.
                    DbInstance.AddInParameter(dbCommand, "schduleRange", DbType.Int32, filter.ScheduleRange.HasValue ? (int)filter.ScheduleRange : 0);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 复杂查询日程
        /// </summary>
        /// <param name="usertypeid">查询人id</param>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">分页索引</param>
        /// <param name="totalCount">日程数量</param>
        /// <param name="sortstr">排序</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns>查询时间段的符合条件的日程列表</returns>
        public DataTable SelectMyScheduleList(string usertypeid, ScheduleFilter filter, int pageIndex, out int totalCount, string sortstr = null, int pageSize = 10)
        {
            // This overload uses a different procedure that pages the result and carries the total
            // on each row.
            try
            {
                // The same cleaning as in the non-paged overload, and the filter is changed in the
                // same way.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                else
                {
                    // Here blank or null keywords become an empty string, so the procedure never
                    // gets null for them from this overload.
                    filter.Keywords = "";
                }
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ScheduleListPager"))
                {
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.CoInterunitName);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.Int32, filter.CompleteState);
                    DbInstance.AddInParameter(dbCommand, "@chvGroupName", DbType.Int32, filter.GroupID);
                    DbInstance.AddInParameter(dbCommand, "@creatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@SortOrder", DbType.String, sortstr);
                    // The index is passed as given; pageSize defaults to 10 when the caller leaves
                    // it out.
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@scheduleLevel", DbType.Int32, filter.ScheduleLevel);
                    DbInstance.AddInParameter(dbCommand, "@includeRoutineWork", DbType.Boolean, filter.IncludeRoutineWork.HasValue ? filter.IncludeRoutineWork.Value : true);
                    DbInstance.AddInParameter(dbCommand, "schduleRange", DbType.Int32, filter.ScheduleRange.HasValue ? (int)filter.ScheduleRange : 0);
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // An empty page gives a total of 0.
                    if (result.Rows.Count == 0 || result == null)
                    {
                        totalCount = 0;
                    }
                    else
                    {
                        // The total comes from the first row's TotalCount column, not from
                        // Rows.Count: a first row carrying TotalCount 23 gives totalCount 23 even
                        // when the page holds only 10 rows. The column must be an int, because the
                        // unboxing cast throws for any other type.
                        totalCount = (int)result.Rows[0]["TotalCount"];
                    }
                    // totalCount is assigned on every path that returns, as an out parameter must
                    // be.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取当前用户和taskTypeId关联的日程
        /// </summary>
        /// <param name="usertypeid">查询人ID</param>
        /// <param name="taskTypeId">要查询的任务ID</param>
        /// <returns>符合条件的日程列表</returns>
        public DataTable SelectTaskScheduleList(string usertypeid, string taskTypeId)
        {
            // This two-argument overload uses a different procedure from the eight-argument one
            // above and sends only the task and the user.
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ScheduleForTask"))
                {
                    // The task's ID goes in as @typeID and the user's as @employeeTypeID; the
                    // procedure decides how they limit the rows.
                    DbInstance.AddInParameter(dbCommand, "@typeID", DbType.String, taskTypeId);
                    DbInstance.AddInParameter(dbCommand, "@employeeTypeID", DbType.String, usertypeid);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询提醒日程
        /// </summary>
        /// <param name="usertypeid">查询人id</param>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">分页大小</param>
        /// <param name="rowCount">总数</param>
        /// <returns>符合条件的工作日程</returns>
        public DataTable SelectRemindSchedlueList(string usertypeid, ScheduleFilter filter, int pageIndex, int pageSize, out int rowCount)
        {
            // Lists schedules with reminders one page at a time and returns the overall count
            // through an out parameter.
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ScheduleListAlert"))
                {
                    // Null or empty keywords become an empty string; otherwise a cleaned copy is
                    // sent and, unlike SelectMyScheduleList, filter.Keywords itself is left
                    // unchanged. Whitespace-only keywords still go through cleaning because only
                    // IsNullOrEmpty is checked.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    // Creation-date bounds form a second window next to the begin and end date
                    // window above; either pair may be null.
                    DbInstance.AddInParameter(dbCommand, "@dtmCreateStartDate", DbType.DateTime, filter.MinCreateDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmCreateEndDate", DbType.DateTime, filter.MaxCreateDate);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.CoInterunitName);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // A null CompleteState is sent as null; otherwise its numeric code goes as
                    // text, so a member with value 1 is sent as "1".
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.CompleteState.HasValue ? ((int)filter.CompleteState).ToString() : null);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    // The size argument is ignored for a fixed-width Int32, so 0 is enough here.
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 0);

                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Read only after the result set has been consumed. Convert.ToInt32 accepts an
                    // int, and a DBNull output throws InvalidCastException, which the last catch
                    // wraps.
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@RowCount"));
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询相关的工作日程列表
        /// </summary>
        /// <param name="usertypeid">查询人ID</param>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns>符合条件的相关日程列表</returns>
        public DataTable SelectCoScheduleList(string usertypeid, ScheduleFilter filter, int pageIndex, int pageSize)
        {
            // Lists schedules tied to a given business object, one page at a time, with no total
            // count returned.
            try
            {
                // BeginDate is replaced by the result of ToMorning, and EndDate below by
                // ToLateNight. Both writes land in the caller's filter, so reusing the filter
                // sends the adjusted values.
                if (filter.BeginDate != null)
                {
                    filter.BeginDate = filter.BeginDate.Value.ToMorning();
                }
                if (filter.EndDate != null)
                {
                    filter.EndDate = filter.EndDate.Value.ToLateNight();
                }
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ScheduleListRelation"))
                {
                    // Null, empty or whitespace-only keywords become an empty string, and only
                    // real text is cleaned.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", System.Data.DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", System.Data.DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmCreateStartDate", System.Data.DbType.DateTime, filter.MinCreateDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmCreateEndDate", System.Data.DbType.DateTime, filter.MaxCreateDate);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.CoInterunitName);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // A null CompleteState becomes an empty string here, while the remind query
                    // sends null instead.
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.CompleteState.HasValue ? ((int)filter.CompleteState).ToString() : "");
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // The related object's ID and its type, mapped to the database string by
                    // CrmBizObjectTypeDBMap, choose which object's schedules are listed.
                    DbInstance.AddInParameter(dbCommand, "@chvRelaObjectTypeID", DbType.String, filter.CoObjectTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvRelaFlag", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(dbCommand, "@ObjectBTypeID", DbType.String, filter.ObjectBTypeID);
                    // A null ObjectB becomes an empty string; otherwise its string form is sent.
                    DbInstance.AddInParameter(dbCommand, "@ObjectB", DbType.String, (filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty));
                    // The sort mode is always 0; no caller value reaches it.
                    DbInstance.AddInParameter(dbCommand, "@chvSort", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    // The page number goes into @intPageNo, while the other list procedures call
                    // theirs pageIndex.
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改日程结果
        /// </summary>
        /// <param name="typeid">日程id</param>
        /// <param name="result">日程结果</param>
        public void UpdateResult(string typeid, string result)
        {
            // Overwrites the result text stored on the schedule row itself, not any row in
            // CRM_ScheduleResult.
            try
            {
                // Result and LenResult are set in the same statement, so the stored length always
                // matches the text written by this method.
                string sqlString = @"
                            UPDATE dbo.CRM_Schedule
                            SET Result=@Result,
                                LenResult =@LenResult
                            WHERE TypeID=@TypeID";

                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(sqlDbCommand, "@Result", DbType.String, result);
                    // result must not be null, or Length throws; "done" stores a LenResult of 4.
                    DbInstance.AddInParameter(sqlDbCommand, "LenResult", DbType.Int32, result.Length);
                    DbInstance.AddInParameter(sqlDbCommand, "@TypeID", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }

        }

        /// <summary>
        /// 设置日程的参与人
        /// </summary>
        /// <param name="scheduleTypeId">关联的日程typeid</param>
        /// <param name="employeeType">参与人类型</param>
        /// <param name="employeeTypeIds">要设置成的参与人的typeid列表</param>
        public void SetScheduleCoEmployee(string scheduleTypeId, ActionCoEmployeeType employeeType, List<string> employeeTypeIds)
        {
            // Replaces the participants of one type in a single procedure call when the list has
            // entries.
            try
            {
                // A null or empty list returns without any database call, so this method can't
                // clear participants; DelScheduleCoEmployee is the one that removes them.
                if (employeeTypeIds != null && employeeTypeIds.Count > 0)
                {
                    // Builds XML such as <Root><Employee TypeID="x"/><Employee
                    // TypeID="y"/></Root>, with one element per list entry in list order.
                    var sb = new StringBuilder();
                    sb.Append("<Root>");

                    foreach (var employeeTypeId in employeeTypeIds)
                    {
                        sb.AppendFormat("<Employee TypeID=\"{0}\"/>", employeeTypeId);
                    }

                    sb.Append("</Root>");

                    using (DbCommand procDbCommand = DbInstance.GetStoredProcCommand("spCRM_SetScheduleCoEmployee"))
                    {
                        DbInstance.AddInParameter(procDbCommand, "@ScheduleTypeId", DbType.String, scheduleTypeId);
                        // The participant type goes as its enum member name, the same text that
                        // the delete and select methods compare with the Style column.
                        DbInstance.AddInParameter(procDbCommand, "@EmployeeType", DbType.String, employeeType.ToString());
                        DbInstance.AddInParameter(procDbCommand, "@NewCoEmployees", DbType.String, sb.ToString());

                        DbInstance.ExecuteNonQuery(procDbCommand);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除工作日程参与人员
        /// </summary>
        /// <param name="scheduleTypeId">日程typeid</param>
        /// <param name="employeeType">参与人类型</param>
        public void DelScheduleCoEmployee(string scheduleTypeId, ActionCoEmployeeType employeeType)
        {
            // Removes every participant of one type from one schedule; participants of other types
            // stay.
            try
            {

                // Both conditions must match, so a schedule's other participant styles are not
                // touched.
                string sqlString = @"Delete CRM_ScheduleCoEmployee where ScheduleTypeID =@TypeID and Style=@Style";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, scheduleTypeId);
                    // The enum name is compared with Style, which matches how
                    // SetScheduleCoEmployee and SelectScheduleCoEmployeeList pass the type.
                    DbInstance.AddInParameter(dbCommand, "@Style", DbType.String, employeeType.ToString());
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }

        }

        /// <summary>
        /// 获取工作日程的相关人员
        /// </summary>
        /// <param name="scheduleTypeId">日程的typeid</param>
        /// <param name="employeeType">相关人员的类型</param>
        /// <returns>相关人员列表</returns>
        public DataTable SelectScheduleCoEmployeeList(string scheduleTypeId, ActionCoEmployeeType employeeType)
        {
            // Returns the participants of one type as full employee rows.
            try
            {
                // Only employee columns (b.*) come back. The inner join drops links whose employee
                // no longer exists, and ordering by link ID returns participants in the order
                // their links were stored.
                string sqlString = @"SELECT  b.* 
                                FROM    [CRM_ScheduleCoEmployee] AS a
                                        INNER JOIN [CRM_Employee] AS b ON a.[EmployeeTypeID] = b.[TypeID]
                                WHERE   a.[ScheduleTypeID] = @ScheduleTypeID
                                        AND a.[Style] = @Style
                                ORDER BY a.[ID]";

                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(sqlDbCommand, "@ScheduleTypeID", DbType.String, scheduleTypeId);
                    // The type goes as its enum name, the same form used when the links were
                    // written.
                    DbInstance.AddInParameter(sqlDbCommand, "@Style", DbType.String, employeeType.ToString());

                    return DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据日程的typeid获取到日程的结果和内容
        /// </summary>
        /// <param name="typeid">日程的typeid</param>
        /// <returns>包含结果和内容的日程数据行</returns>
        public DataRow SelectContentAndResult(string typeid)
        {
            // Reads just the displayed content, the result and the form ID of one schedule.
            try
            {
                // When IsSimpleModel is 1 the Content column returns SimpleContent, otherwise it
                // returns Content; a null IsSimpleModel falls to the else branch and gives
                // Content.
                string sqlString = @"SELECT case when IsSimpleModel=1 then SimpleContent else Content end as Content,Result,FormID FROM dbo.CRM_Schedule  WHERE TypeID=@TypeID";
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(sqlDbCommand, "TypeID", DbType.String, typeid);
                    DataTable tb = this.DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];
                    // Null when the schedule doesn't exist; otherwise only the first row is
                    // returned.
                    return tb.Rows.Count > 0 ? tb.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询工作日程的数量
        /// </summary>
        /// <returns>工作日程的数量</returns>
        public int SelectScheduleTotal()
        {
            // Counts every schedule in the table, with no user or date filter.
            try
            {
                string sqlString = @"select count(*) from CRM_Schedule";

                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {

                    // ExecuteScalar returns the single count value, which Convert turns into an
                    // int.
                    return Convert.ToInt32(this.DbInstance.ExecuteScalar(sqlDbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取当前登录人员和日程相关的由当前登录人员写的结果
        /// </summary>
        /// <param name="usertypeid">当前登录的typeid</param>
        /// <param name="typeId">要查询的日程typeid</param>
        /// <returns>日程相关结果</returns>
        public DataTable SelectScheduleResult(string usertypeid, string typeId)
        {
            // The procedure returns the results the given user wrote on the given schedule.
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_GetScheduleResult"))
                {
                    // The user and schedule IDs are the procedure's only inputs.
                    DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据结果的id获取到结果记录
        /// </summary>
        /// <param name="id">结果的id</param>
        /// <returns>结果记录</returns>
        public DataTable SelectScheduleResult(int id)
        {
            // Loads result rows by numeric ID from CRM_ScheduleResult; a missing ID gives an empty
            // table.
            try
            {
                string sqlString = "select * from CRM_ScheduleResult where Id =@id";

                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    // The ID is bound as Int32 and matched exactly.
                    DbInstance.AddInParameter(sqlDbCommand, "id", DbType.Int32, id);
                    return this.DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入一条日程结果记录
        /// </summary>
        /// <param name="obj">日程结果记录</param>
        /// <returns>结果记录的ID</returns>
        public int InsertScheduleResult(ScheduleResultInfo obj)
        {
            // id stays 0 if the output parameter comes back as a null reference, and that 0 is
            // what gets returned.
            int id = 0;
            try
            {
                // One batch inserts the row with the server's current time and then copies
                // @@IDENTITY, the last identity value created in this session, into the output
                // parameter @p.
                string sqlString = @"Insert into CRM_ScheduleResult(TypeId,result,CreatorTypeId,CreateDate,Longitude
                                ,Latitude
                                ,GpsLongitude
                                ,GpsLatitude
                                ,AdressName)values(@TypeId,@result,@CreatorTypeId,getdate(),@Longitude
                                ,@Latitude
                                ,@GpsLongitude
                                ,@GpsLatitude
                                ,@AdressName)

                                SELECT @p=@@IDENTITY
                                ";
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(sqlDbCommand, "TypeId", DbType.String, obj.TypeID);
                    // The entity's Content goes into the result column.
                    DbInstance.AddInParameter(sqlDbCommand, "result", DbType.String, obj.Content);
                    DbInstance.AddInParameter(sqlDbCommand, "CreatorTypeId", DbType.String, obj.CreatorTypeId);
                    // Without ResultGps, all four coordinates are 0 and the address is empty; with
                    // it, each value comes from ResultGps and may itself be null.
                    DbInstance.AddInParameter(sqlDbCommand, "Longitude", DbType.Decimal, obj.ResultGps == null ? (double?)0 : obj.ResultGps.Longitude);
                    DbInstance.AddInParameter(sqlDbCommand, "Latitude", DbType.Decimal, obj.ResultGps == null ? (double?)0 : obj.ResultGps.Latitude);
                    DbInstance.AddInParameter(sqlDbCommand, "GpsLongitude", DbType.Decimal, obj.ResultGps == null ? (double?)0 : obj.ResultGps.GpsLongitude);
                    DbInstance.AddInParameter(sqlDbCommand, "GpsLatitude", DbType.Decimal, obj.ResultGps == null ? (double?)0 : obj.ResultGps.GpsLatitude);
                    DbInstance.AddInParameter(sqlDbCommand, "AdressName", DbType.String, obj.ResultGps == null ? "" : obj.ResultGps.Address);
                    // Declared as "p"; the read below uses "@p", and both names refer to the same
                    // parameter because the missing prefix is added.
                    DbInstance.AddOutParameter(sqlDbCommand, "p", DbType.Int32, 10);
                    this.DbInstance.ExecuteNonQuery(sqlDbCommand);
                    object objId = this.DbInstance.GetParameterValue(sqlDbCommand, "@p");
                    // Only a null reference maps to 0; a DBNull makes Convert.ToInt32 throw, which
                    // is wrapped below.
                    id = objId == null ? 0 : Convert.ToInt32(objId);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            // Only reached after a successful insert, because every catch above rethrows.
            return id;
        }

        /// <summary>
        /// 批量插入日程结果记录
        /// </summary>
        /// <param name="lst">批量插入列表</param>
        public void InsertScheduleResult(List<ScheduleResultInfo> lst)
        {
            // Writes many result rows in one command and one round trip, without the GPS columns
            // the single insert sets.
            try
            {
                // lst must not be null; the first loop writes the SQL and the second binds its
                // parameters.
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < lst.Count; i++)
                {
                    // Each item gets its own INSERT with index-suffixed names, so item 0 uses
                    // @TypeId0, @result0 and @CreatorTypeId0, and item 1 uses @TypeId1 and so on.
                    // The statements are joined with no separator, which T-SQL accepts.
                    sb.Append("Insert into CRM_ScheduleResult(TypeId,result,CreatorTypeId,CreateDate)values(@TypeId" + i.ToString() + ",@result" + i.ToString() + ",@CreatorTypeId" + i.ToString() + ",getdate())");
                }

                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // This loop must run over the same indexes as the first one, so that every
                    // placeholder gets a value.
                    for (int i = 0; i < lst.Count; i++)
                    {
                        // The names are given without the @ prefix, which is added to match the
                        // placeholders.
                        DbInstance.AddInParameter(sqlDbCommand, "TypeId" + i, DbType.String, lst[i].TypeID);
                        DbInstance.AddInParameter(sqlDbCommand, "result" + i, DbType.String, lst[i].Content);
                        DbInstance.AddInParameter(sqlDbCommand, "CreatorTypeId" + i, DbType.String, lst[i].CreatorTypeId);
                    }
                    this.DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改日程结果
        /// </summary>
        /// <param name="obj">要修改的日程结果记录</param>
        public void UpdateScheduleResult(ScheduleResultInfo obj)
        {
            // Updates a result either on the schedule row or in the result table, depending on the
            // ID.
            try
            {
                string sqlString = "";
                // ID 0 means the result kept on the schedule row itself; any other ID means a row
                // in CRM_ScheduleResult.
                if (obj.ID == 0)
                {
                    // The text length is formatted into the SQL, so Content "ok" gives "lenResult
                    // =2". The modify date is also set, from server time.
                    sqlString = string.Format("Update CRM_Schedule set result =@result,resultModifyDate=getdate(),lenResult ={0} where typeid=@typeid", obj.Content.Length);
                }
                else
                {
                    // The integer ID is formatted into the statement, and only the result text
                    // changes; no date or length column is written.
                    sqlString = string.Format("Update  CRM_ScheduleResult set result =@result where ID={0}", obj.ID);
                }
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    // Both statements use @result, so it is bound for both branches.
                    DbInstance.AddInParameter(sqlDbCommand, "result", DbType.String, obj.Content);
                    // Only the schedule-row statement has @typeid, so it is bound only for ID 0.
                    if (obj.ID == 0)
                    {
                        DbInstance.AddInParameter(sqlDbCommand, "typeid", DbType.String, obj.TypeID);
                    }

                    this.DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }

        }

        /// <summary>
        /// 删除一条指定ID的日程结果
        /// </summary>
        /// <param name="ID">结果id</param>
        /// <param name="typeId">日程id</param>
        public void DeleteScheduleResult(int ID, string typeId)
        {
            // Uses the same ID convention as UpdateScheduleResult: 0 means the result kept on the
            // schedule row.
            try
            {
                string sqlString = "";
                if (ID == 0)
                {
                    // The schedule's own result is cleared rather than deleted: empty text, length
                    // 0 and both result dates set to null.
                    sqlString = "Update CRM_Schedule Set result ='',LenResult=0,resultModifyDate=null,resultCreateDate=null where typeId=@typeId";
                }
                else
                {
                    // A non-zero ID deletes that one result row, and typeId is ignored in this
                    // branch.
                    sqlString = string.Format(" Delete from   CRM_ScheduleResult where ID={0}", ID);
                }
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    // @typeId exists only in the clearing statement, so it is bound only there.
                    if (ID == 0)
                    {
                        DbInstance.AddInParameter(sqlDbCommand, "typeId", DbType.String, typeId);
                    }

                    this.DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询日程回复/更新内容信息
        /// </summary>
        /// <param name="typeId">日程id</param>
        /// <returns>日程回复/更新内容信息</returns>
        public DataTable SelectScheduleTableResult(string typeId)
        {
            // Reads the result stored on the schedule row, together with its author's name and
            // head photo.
            try
            {
                // lenresult>0 makes the table empty when no result has been written. The picture
                // join matches the creator's uploads tagged HeadPicture, so several such uploads
                // give several rows.
                string sqlString = @"select a.ID, a.result,a.resultCreateDate,a.ResultModifyDate,a.createdate ,e.name as 'CreateName',a.creatortypeid,
                            a.ResultLongitude ,
                            a.ResultLatitude ,
                            a.ResultGpsLongitude ,
                            a.ResultGpsLatitude ,
                            a.ResultAdressName ,d.FilePath AS HeadPhoto from CRM_Schedule a left join crm_employee e on a.creatorTypeId=e.typeId LEFT JOIN CRM_UploadFile d ON d.CoObjectTypeID=a.CreatorTypeID AND d.CoObject='HeadPicture' where   a.typeId=@typeId and lenresult>0 ";

                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    // The schedule key is the only parameter.
                    DbInstance.AddInParameter(sqlDbCommand, "typeId", DbType.String, typeId);

                    return this.DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新日程列表的展现顺序
        /// </summary>
        /// <param name="lst">结果列表</param>
        public void UpdateScheduleColumnSort(List<string> lst)
        {
            // Rewrites the display order of the listed columns in one batch.
            try
            {
                var builder = new StringBuilder();
                for (int i = 0; i < lst.Count; i++)
                {
                    // OrderSort is the list position plus one, so ["Subject","BeginDate"] sets
                    // Subject to 1 and BeginDate to 2. The inner Format writes the @ENname
                    // placeholder first, and AppendFormat then fills {0} with the order. Columns
                    // not in the list keep their OrderSort.
                    builder.AppendFormat("Update CRM_ScheduleColumn set OrderSort={0} where ENname=" + string.Format("@ENname{0}", i) + " ", (i + 1));
                }
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(builder.ToString()))
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        // The names ENname0, ENname1 and so on must line up with the placeholders
                        // written in the first loop.
                        DbInstance.AddInParameter(sqlDbCommand, string.Format("ENname{0}", i), DbType.String, lst[i]);
                    }
                    this.DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }

        }

        /// <summary>
        /// 更新日程列显示情况
        /// </summary>
        /// <param name="showlst">显示的列列表</param>
        /// <param name="notShowlst">不显示的列表</param>
        public void UpdateScheduleColumn(List<int> showlst, List<int> notShowlst)
        {
            // Sets which columns are shown, all in one batch of UPDATE statements.
            try
            {
                var builder = new StringBuilder();
                foreach (int id in showlst)
                {
                    // IDs are integers, so they are formatted straight into the statement text.
                    builder.AppendFormat("Update CRM_ScheduleColumn set IsShow=1 where ID ={0} ", id);
                }

                // The hide statements run after the show statements, so an ID in both lists ends
                // up hidden.
                foreach (int id in notShowlst)
                {
                    builder.AppendFormat("Update CRM_ScheduleColumn set IsShow=0 where ID ={0} ", id);
                }

                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(builder.ToString()))
                {
                    this.DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询日程列
        /// </summary>
        /// <param name="IsShow">是否展现</param>
        /// <returns>日程列</returns>
        public DataTable SelectScheduleColumn(bool IsShow)
        {
            // Lists the schedule list columns in display order.
            try
            {
                string sqlString = "select * from CRM_ScheduleColumn";
                // True returns only the shown columns; false returns every column, not just the
                // hidden ones.
                if (IsShow)
                {
                    sqlString = sqlString + " where IsShow =1";
                }
                // The order is the OrderSort that UpdateScheduleColumnSort assigns.
                sqlString = sqlString + " order by  ordersort asc ";
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    return this.DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 没有写日程评价的日程列表
        /// </summary>
        /// <param name="targetDate">截止时间</param>
        /// <param name="creatortypeId">创建人</param>
        /// <returns>没有写日程评价的日程列表</returns>
        public DataTable SelectSchedleNoWriteResult(DateTime targetDate, string creatortypeId)
        {
            // Finds one creator's schedules for a given day that have no result anywhere.
            try
            {
                // datediff in days equal to 0 means same calendar day with the time ignored, so a
                // schedule dated 09:00 matches a target of 23:59 on the same day. The row must
                // also have no inline result (LenResult 0) and no row in CRM_ScheduleResult.
                string sqlString = @" select TypeId,subject,BeginDate,EndDate from CRM_Schedule where datediff(d,[date],@targetDate) =0
                                        and LenResult=0 
                                        and creatortypeId =@creatortypeId
                                        and typeid not in(select typeId from  CRM_ScheduleResult group by typeid)";
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    // Only the date part of targetDate matters to the comparison above.
                    DbInstance.AddInParameter(sqlDbCommand, "targetDate", DbType.DateTime, targetDate);
                    DbInstance.AddInParameter(sqlDbCommand, "creatortypeId", DbType.String, creatortypeId);
                    return this.DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }

        }

        /// <summary>
        /// 根据日程的id列表（逗号分割）删除对应的日程
        /// </summary>
        /// <param name="idList">日程的id</param>
        public void Delete(string idList)
        {
            // Splits a comma-separated list into one bound parameter per entry.
            try
            {
                // "a,b" gives ["a","b"] and the text "in(@typeId0,@typeId1)". Entries are not
                // trimmed, so "a, b" sends " b", and an empty string still yields one empty entry.
                string[] idArr = idList.Split(',');
                var paraLst = new List<string>();
                for (int i = 0; i < idArr.Length; i++)
                {
                    paraLst.Add(string.Format("@typeId{0}", i));
                }
                // The list is matched against ParentTaskTypeID, so this removes the schedules
                // belonging to the listed parent tasks, not schedules whose own TypeID is listed.
                string sqlString = "delete from CRM_Schedule where ParentTaskTypeID in(" + string.Join(",", paraLst) + ")";
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    for (int i = 0; i < idArr.Length; i++)
                    {
                        // Each value is bound under the same index as its placeholder, without the
                        // @ prefix.
                        DbInstance.AddInParameter(sqlDbCommand, string.Format("typeId{0}", i), DbType.String, idArr[i]);
                    }
                    this.DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新业务类型下日程的名称
        /// </summary>
        /// <param name="id">业务类型名称id和日程类型是一一对应的</param>
        public void UpdateScheduleSubject(int id)
        {
            // Copies a style's name into the subject of every schedule of that style.
            try
            {
                // The style name is read into a variable and then written to every schedule with
                // that scheduletype. Names longer than 50 characters are cut by nvarchar(50), and
                // an ID with no style leaves the variable NULL, which then becomes the subject.
                string sqlString = @"declare @schedule nvarchar(50)
                          select @schedule=name from CRM_ScheduleStyle where Id=@id
                          update  crm_schedule  set subject=@schedule  where scheduletype= @id";
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    // The same ID selects both the style and the schedules to update.
                    DbInstance.AddInParameter(sqlDbCommand, "id", DbType.Int32, id);
                    this.DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据日程类型的名称设计日程类型的ID
        /// </summary>
        /// <param name="name">日程类型名称</param>
        /// <returns>日程类型ID</returns>
        public int SelectScheduleTypeIDByName(string name)
        {
            // Looks up a style ID by exact name, with 0 meaning not found.
            try
            {
                // If several styles share the name, ExecuteScalar takes the first row's value.
                string sqlString = "select id from CRM_ScheduleStyle where name=@name";
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(sqlDbCommand, "name", DbType.String, name);
                    // Null when no row matches; a DBNull value turns into an empty string through
                    // ToString.
                    object obj = this.DbInstance.ExecuteScalar(sqlDbCommand);
                    // Both cases give 0; otherwise the text is parsed, so "7" gives 7.
                    return obj == null || string.IsNullOrWhiteSpace(obj.ToString()) ? 0 : Convert.ToInt32(obj.ToString());
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// Moves a schedule to a new start and end through a procedure; only the key and the two
        /// dates are passed, and the procedure decides which columns change.
        /// </summary>
        public void UpdateScheduleMoveDate(string typeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ChangeScheduleMoveDate"))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@startDate", DbType.DateTime, startDate);
                    DbInstance.AddInParameter(dbCommand, "@endDate", DbType.DateTime, endDate);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新摘要和手机端展示的文本内容
        /// </summary>
        /// <param name="topic">日程实体</param>
        public void UpdateAbstractAndMobileDescption(ScheduleDetailInfo topic)
        {
            // Writes the derived abstract and mobile text and marks the row as cleaned.
            try
            {
                // Only these three columns change, and the row is found by TypeID.
                using (DbCommand sqlDbCommand = this.DbInstance.GetSqlStringCommand(@"update CRM_Schedule set ClearHtmlAbstract=@ClearHtmlAbstract,MobileDescription=@MobileDescription,DataCleaningOk=@DataCleaningOk where typeid=@typeid"))
                {
                    DbInstance.AddInParameter(sqlDbCommand, "@ClearHtmlAbstract", System.Data.DbType.String, topic.ClearHtmlAbstract);
                    DbInstance.AddInParameter(sqlDbCommand, "@MobileDescription", System.Data.DbType.String, topic.MobileDescription);
                    // DataCleaningOk is always set to true here, whatever topic.DataCleaningOk
                    // holds.
                    DbInstance.AddInParameter(sqlDbCommand, "@DataCleaningOk", System.Data.DbType.Boolean, true);
                    DbInstance.AddInParameter(sqlDbCommand, "@typeid", System.Data.DbType.String, topic.TypeID);
                    DbInstance.ExecuteNonQuery(sqlDbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询工作日程默认模板的字段配置
        /// </summary>
        /// <returns>工作日程自定义字段配置列表</returns>
        public DataTable SelectScheduleTypeDefaultFieldId()
        {
            // Lists the field IDs of the default schedule template, each one marked to show when
            // adding.
            try
            {
                // Every row gets the constant text '1' as isShowInAdd. When no default template
                // exists the subquery gives NULL and no rows match; with several defaults, TOP 1
                // without ORDER BY doesn't fix which one is used.
                string sqlString = @" SELECT ID,'1' as isShowInAdd
                                 FROM dbo.CRM_ConstDefineCusSetting
                                WHERE CoObject='Schedule' AND CoTempletID=(SELECT TOP 1 TempletID FROM dbo.CRM_SystemTemplet WHERE CobjectType = 'Schedule' AND isDefault = 1)";

                using (DbCommand sqlDbCommand = DbInstance.GetSqlStringCommand(sqlString))
                {
                    return DbInstance.ExecuteDataSet(sqlDbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }
    }
}
