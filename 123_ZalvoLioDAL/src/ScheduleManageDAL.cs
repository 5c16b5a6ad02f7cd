/*
 * Reads and writes personal schedule records, their co-employee links and their comments in a SQL
 * Server database through the DbInstance helper inherited from CrmDalBase, using either named
 * stored procedures or inline parameterized SQL. Each method builds one DbCommand, binds its
 * parameters and executes it inside a using block. It then hands back a DataRow, a DataTable or a
 * scalar, or writes values back into the model object the caller passed in. Many commands also
 * bind the signed-in user's TypeID from CurrentUserInfo as creator, executor, editor or viewer.
 * Every method follows one error policy: CrmCustomException passes through unchanged, while
 * database and other exceptions are logged with a UILang.Base prefix and rethrown as
 * ProgramException carrying the original message and code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;


namespace ZalvoLio.DAL
{
    /// <summary>
    /// ScheduleManageDAL
    /// 个人日程管理数据访问类
    /// </summary>
    public class ScheduleManageDAL : CrmDalBase
    {
        #region <<数据库命令执行>>

        /// <summary>
        /// 新增日程信息
        /// </summary>
        /// <param name="newInfo"></param>
        public void InsertSchedule(ScheduleDetailInfo newInfo)
        {
            // Sends every field of newInfo to the insert procedure, then copies the generated key
            // back into newInfo.TypeID. Callers therefore read the new record's identity from the
            // object they passed in, not from a return value.
            try
            {
                string sql = "spCRM_ScheduleAdd";

                // GetStoredProcCommand treats sql as a procedure name rather than statement text.
                // The using block disposes the command even when binding or execution throws.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(sql))
                {
                    // Type is stored as its ToString() text. SelectTaskScheduleList(string)
                    // compares that column against the literals 'Plan', 'Event', 'Cycle' and
                    // 'NewEvent', so the text form must stay in step with those literals.
                    DbInstance.AddInParameter(cmd, "@chvType", DbType.String, newInfo.Type.ToString());
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The mapping is crossed: the procedure's @dtmDate receives EndRemindDate,
                    // while @dtmAlertDate further down receives BeginRemindDate. UpdateSchedule
                    // uses the same pairing, so the two methods must change together.
                    DbInstance.AddInParameter(cmd, "@dtmDate", DbType.DateTime, newInfo.EndRemindDate);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(cmd, "@chvContent", DbType.String, newInfo.Content);
                    DbInstance.AddInParameter(cmd, "@chvIsAlert", DbType.String, newInfo.DBIsRemind);
                    DbInstance.AddInParameter(cmd, "@chvHaveSendAlert", DbType.String, newInfo.DBHaveSendRemind);
                    DbInstance.AddInParameter(cmd, "@dtmAlertDate", DbType.DateTime, newInfo.BeginRemindDate);
                    DbInstance.AddInParameter(cmd, "@chvCycle", DbType.String, newInfo.DBCycle);
                    DbInstance.AddInParameter(cmd, "@intCycleDay", DbType.Int32, newInfo.CycleDay);
                    DbInstance.AddInParameter(cmd, "@dtmCycleTime", DbType.DateTime, newInfo.CycleTime);
                    // The numeric value of Status.Value is cast to int and sent through a
                    // string-typed parameter; for example, a member with value 1 goes out as 1.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int)newInfo.Status.Value);
                    DbInstance.AddInParameter(cmd, "@dtmPlanEndTime", DbType.DateTime, newInfo.PlanEndTime);
                    DbInstance.AddInParameter(cmd, "@dtmActualEndTime", DbType.DateTime, newInfo.ActualEndTime);
                    // Executor is bound to the current user, the same value sent as creator above,
                    // so a newly inserted schedule is recorded with whoever creates it in both
                    // roles.
                    DbInstance.AddInParameter(cmd, "@chvExecutorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // This procedure names the parameter @chvCruciform, while the edit procedure
                    // uses @chvCruciformStatus. Each name must match its own procedure's
                    // declaration.
                    DbInstance.AddInParameter(cmd, "@chvCruciform", DbType.String, newInfo.CruciformStatus);
                    DbInstance.AddInParameter(cmd, "@szIsAlertToMobile", DbType.String, newInfo.DBIsRemindToMobile);
                    DbInstance.AddInParameter(cmd, "@dtmBeginDate", DbType.DateTime, newInfo.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, newInfo.EndDate);
                    DbInstance.AddInParameter(cmd, "@IsOpen", DbType.Boolean, newInfo.IsOpen);
                    DbInstance.AddInParameter(cmd, "@chvResult", DbType.String, newInfo.Result);
                    // The lengths of Content and Result are sent alongside the texts; for example,
                    // a Content of "Call client" sends 11. Both must be non-null: a null value
                    // throws NullReferenceException here, before execution, and surfaces as
                    // ProgramException.
                    DbInstance.AddInParameter(cmd, "@chvContentLen", DbType.Int32, newInfo.Content.Length);
                    DbInstance.AddInParameter(cmd, "@chvResultLen", DbType.Int32, newInfo.Result.Length);
                    // The output parameter is sized for up to 30 characters and receives the key
                    // the procedure generates.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);

                    // The affected-row count returned here is not used.
                    DbInstance.ExecuteNonQuery(cmd);

                    // Output parameters are filled only once execution has completed, so this read
                    // must stay after ExecuteNonQuery.
                    newInfo.TypeID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                // A plain throw keeps the original stack trace. This clause comes first so that
                // domain exceptions are not caught by the generic handlers below and rewrapped.
                throw;
            }
            catch (DbException e)
            {
                // Database failures are logged with the full exception text, including message and
                // stack, after the DATA_ACCESS_ERROR prefix. They are then replaced by a
                // ProgramException holding only the message and code -1, so callers no longer see
                // the original exception type.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                // Any other failure, including null-reference or cast errors raised while binding
                // parameters or reading results, is logged under UNKNOWN_ERROR and rewrapped in
                // the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新新增日程信息
        /// </summary>
        /// <param name="newInfo"></param>
        public void UpdateSchedule(ScheduleDetailInfo newInfo)
        {
            // Rewrites the schedule identified by newInfo.TypeID with the fields of newInfo.
            // Unlike the insert, no creator is sent, and the current user is recorded both as
            // executor and as editor.
            try
            {
                string sql = "spCRM_ScheduleEdit";

                using (DbCommand cmd = DbInstance.GetStoredProcCommand(sql))
                {
                    // This key selects the row to change. The affected-row count from
                    // ExecuteNonQuery is not checked, so this method itself does not detect a
                    // TypeID that matches no row.
                    DbInstance.AddInParameter(cmd, "@TypeId", DbType.String, newInfo.TypeID);

                    DbInstance.AddInParameter(cmd, "@chvType", DbType.String, newInfo.Type.ToString());
                    DbInstance.AddInParameter(cmd, "@dtmDate", DbType.DateTime, newInfo.EndRemindDate);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(cmd, "@chvContent", DbType.String, newInfo.Content);
                    DbInstance.AddInParameter(cmd, "@chvIsAlert", DbType.String, newInfo.DBIsRemind);
                    DbInstance.AddInParameter(cmd, "@chvHaveSendAlert", DbType.String, newInfo.DBHaveSendRemind);
                    DbInstance.AddInParameter(cmd, "@dtmAlertDate", DbType.DateTime, newInfo.BeginRemindDate);
                    DbInstance.AddInParameter(cmd, "@chvCycle", DbType.String, newInfo.DBCycle);
                    DbInstance.AddInParameter(cmd, "@intCycleDay", DbType.Int32, newInfo.CycleDay);
                    DbInstance.AddInParameter(cmd, "@dtmCycleTime", DbType.DateTime, newInfo.CycleTime);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int)newInfo.Status.Value);
                    DbInstance.AddInParameter(cmd, "@dtmPlanEndTime", DbType.DateTime, newInfo.PlanEndTime);
                    DbInstance.AddInParameter(cmd, "@dtmActualEndTime", DbType.DateTime, newInfo.ActualEndTime);
                    DbInstance.AddInParameter(cmd, "@chvExecutorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvCruciformStatus", DbType.String, newInfo.CruciformStatus);
                    DbInstance.AddInParameter(cmd, "@szIsAlertToMobile", DbType.String, newInfo.DBIsRemindToMobile);
                    DbInstance.AddInParameter(cmd, "@dtmBeginDate", DbType.DateTime, newInfo.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, newInfo.EndDate);
                    DbInstance.AddInParameter(cmd, "@IsOpen", DbType.Boolean, newInfo.IsOpen);
                    DbInstance.AddInParameter(cmd, "@chvResult", DbType.String, newInfo.Result);
                    // Same precondition as the insert: Content and Result are dereferenced for
                    // their lengths, so neither may be null.
                    DbInstance.AddInParameter(cmd, "@chvContentLen", DbType.Int32, newInfo.Content.Length);
                    DbInstance.AddInParameter(cmd, "@chvResultLen", DbType.Int32, newInfo.Result.Length);
                    // Supplies the current user as editor; SelectSchedule reads EditorTypeID and
                    // resolves it to EditorName through CRM_Employee.
                    DbInstance.AddInParameter(cmd, "@EditorTypeID", DbType.String, CurrentUserInfo.TypeID);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 将结果将调整为已完成
        /// </summary>
        /// <param name="typeid"></param>
        public void SetCompleted(string typeid)
        {
            // Marks one schedule as completed with an inline UPDATE keyed by TypeID, touching only
            // the Status column.
            try
            {
                string sql = @"UPDATE dbo.CRM_Schedule
                                SET  Status=@Status
                                WHERE TypeID=@TypeID";

                // GetSqlStringCommand runs the text as an inline statement, and values reach it
                // only through the named parameters bound below.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The Completed member of TaskCompleteStateType is bound as an Int32, so the
                    // stored status is that member's integer value.
                    DbInstance.AddInParameter(cmd, "@Status", DbType.Int32, TaskCompleteStateType.Completed);
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除日程信息
        /// </summary>
        /// <param name="typeIds"></param>
        public void DeleteSchedules(List<string> typeIds)
        {
            // Deletes several schedules in one procedure call by packing their keys into a single
            // XML document.
            try
            {
                // For example, keys "S1" and "S2" produce <Root><Schedule TypeID="S1"/><Schedule
                // TypeID="S2"/></Root>, and an empty list produces just <Root></Root>. A null list
                // throws in the foreach and is rewrapped as ProgramException.
                StringBuilder sbXml = new StringBuilder();
                sbXml.Append("<Root>");
                foreach (string typeId in typeIds)
                {
                    sbXml.AppendFormat("<Schedule TypeID=\"{0}\"/>", typeId);
                }
                sbXml.Append("</Root>");

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SchedulesDel"))
                {
                    // The whole XML text travels as one string parameter, so any number of keys
                    // costs a single round trip.
                    DbInstance.AddInParameter(cmd, "@TypeIDXML", DbType.String, sbXml.ToString());
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据日程类型获得日程信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataRow SelectSchedule(string typeId)
        {
            // Loads one schedule by TypeID together with its creator's and editor's names,
            // returning the first row or null when nothing matches.
            try
            {
                // Both employee joins are LEFT JOINs, so the schedule row is still returned when
                // its creator or editor has no CRM_Employee record. CreatorName or EditorName is
                // then DBNull, and callers must check for it.
                string sql = @"SELECT   a.ID,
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
                                        c.Name AS EditorName
                                FROM    dbo.CRM_Schedule AS a
                                LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID
                                LEFT JOIN dbo.CRM_Employee AS c ON a.EditorTypeID=c.TypeID
                                WHERE   a.TypeID=@TypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);

                    // A plain SELECT always yields one result table, even when no row matches, so
                    // Tables[0] exists and may simply be empty.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // Only the first row is handed back, and null signals that the TypeID matched
                    // nothing.
                    return (dt.Rows.Count > 0 ? dt.Rows[0] : null);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 取得日程关联数据
        /// </summary>
        /// <param name="mainObjectType">业务对象类型</param>
        /// <param name="mainObjectId">业务对象ID</param>
        /// <param name="maxCount">限制列数</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public DataTable SelectCoScheduleList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount, int pageIndex = -1, int pageSize = 30)
        {
            // Lists schedules related to one business object. The given object is side A of the
            // relation and schedules are fixed as side B, with both types translated to their
            // database strings by CrmBizObjectTypeDBMap.
            try
            {
                string sql = "spCRM_CoObjectListTop";

                using (DbCommand cmd = DbInstance.GetStoredProcCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Schedule));
                    // maxCount caps the rows returned. pageIndex and pageSize are passed exactly
                    // as given, including the defaults -1 and 30 when the caller omits them.
                    DbInstance.AddInParameter(cmd, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize);

                    // Only the first result table is returned; any further tables are discarded.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 日程提醒查询
        /// </summary>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <param name="taskTypeID"></param>
        /// <param name="shoAll"></param>
        /// <param name="showContent"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public DataTable SelectTaskScheduleList(string employeeTypeID,
            DateTime startTime,
            DateTime endTime,
            string taskTypeID = "",
            bool shoAll = true,
            bool showContent = true,
            ScheduleViewRangeType range = ScheduleViewRangeType.Day)
        {
            // Queries schedules for the given employee between startTime and endTime. The optional
            // arguments are converted before binding: shoAll becomes the string "yes" or "no",
            // showContent stays a boolean, and taskTypeID defaults to an empty string rather than
            // null.
            try
            {
                string sql = "spCRM_TaskScheduleList";

                using (DbCommand cmd = DbInstance.GetStoredProcCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, employeeTypeID);
                    // startTime and endTime are sent unchanged, without the whole-day widening
                    // that SelectCoScheduleList(filter, ...) applies.
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, startTime);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, endTime);
                    DbInstance.AddInParameter(cmd, "@TaskTypeID", DbType.String, taskTypeID);
                    DbInstance.AddInParameter(cmd, "@IfShowAll", DbType.String, shoAll ? "yes" : "no");
                    DbInstance.AddInParameter(cmd, "@showContent", DbType.Boolean, showContent);
                    DbInstance.AddInParameter(cmd, "@range", DbType.String, range);
                    // Two employee IDs are sent: the employee whose schedules are listed and the
                    // signed-in user, and these may differ.
                    DbInstance.AddInParameter(cmd, "@chvCurEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得个人日程信息列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="sortstr"></param>
        /// <returns></returns>
        public DataTable SelectMyScheduleList(ScheduleFilter filter, string sortstr = null)
        {
            // Returns the unpaged schedule list of the current user, filtered by dates, keywords,
            // department, related unit name, completion state, group and creator, in the order
            // named by sortstr.
            try
            {
                // The sanitized keywords are written back into filter itself. Null or
                // whitespace-only keywords are left as they are and sent unchanged, whereas the
                // paged overload turns them into an empty string.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {//将查询条件里的特殊字符统一替换成 []+*? +70205
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }

                string sql = "spCRM_ScheduleListDetail";

                using (DbCommand cmd = DbInstance.GetStoredProcCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.CoInterunitName);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.CompleteState);
                    DbInstance.AddInParameter(cmd, "@chvGroupName", DbType.Int32, filter.GroupID);
                    DbInstance.AddInParameter(cmd, "@creatorName", DbType.String, filter.CreatorName);
                    // sortstr is sent as given and is null when the caller omits it.
                    DbInstance.AddInParameter(cmd, "@SortOrder", DbType.String, sortstr);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得个人日程信息列表分页
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="sortstr"></param>
        /// <returns></returns>
        public DataTable SelectMyScheduleList(ScheduleFilter filter, int pageIndex, out int totalCount, string sortstr = null)
        {
            // Paged variant of the list above. It handles the filter the same way but calls a
            // different procedure, returns the page selected by pageIndex and reports the total
            // through totalCount.
            try
            {
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {//将查询条件里的特殊字符统一替换成 []+*? +70205
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                else
                {
                    // Null or whitespace keywords become an empty string, and this value is also
                    // written back into filter.
                    filter.Keywords = "";
                }
                string sql = "spCRM_ScheduleListPager";

                using (DbCommand cmd = DbInstance.GetStoredProcCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.CoInterunitName);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.CompleteState);
                    DbInstance.AddInParameter(cmd, "@chvGroupName", DbType.Int32, filter.GroupID);
                    DbInstance.AddInParameter(cmd, "@creatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@SortOrder", DbType.String, sortstr);
                    // Only the page index is bound; no page size parameter is sent from this
                    // overload.
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);

                    var result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The total is read from a TotalCount column on the first row, so each page
                    // row is expected to carry the overall count, and an empty page yields 0. The
                    // (int) cast requires that column to come back as a 32-bit integer; otherwise
                    // InvalidCastException is raised and rewrapped.
                    totalCount = (result.Rows.Count == 0 || result == null) ? 0 : (int)result.Rows[0]["TotalCount"];
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);

            }
        }

        /// <summary>
        /// 获得日程为任务的信息
        /// </summary>
        /// <param name="taskTypeId">任务类型Id</param>
        /// <returns></returns>
        public DataTable SelectTaskScheduleList(string taskTypeId)
        {
            // Finds schedules created by the same employee who created the given task, whose date
            // span covers that task's target day.
            try
            {
                // The IF chooses between two otherwise identical queries. When the task with this
                // TypeID was not created by the current user, only schedules with Style = 1 are
                // returned; when it was, schedules of every style are included. Both branches
                // accept only the Plan, Event, Cycle and NewEvent types.
                string sql = @"
                                IF NOT EXISTS(SELECT 1 FROM CRM_MyTask WHERE TypeID=@TaskTypeID AND CreatorTypeID=@UserID) 
                                BEGIN
                                    SELECT   a.TypeID,a.Subject
                                    FROM    CRM_Schedule AS a
		                            INNER JOIN dbo.CRM_MyTask AS b ON a.CreatorTypeID=b.CreatorTypeID AND not(DATEDIFF(d,convert(varchar(10),b.TargetDate,101),a.[BeginDate])>0 or DATEDIFF(d,a.[EndDate],convert(varchar(10),b.TargetDate,101))>0)
                                    WHERE   b.TypeID=@TaskTypeID 
                                            AND a.Style = 1
                                            AND ( a.[Type] = 'Plan'
                                                  OR a.[Type] = 'Event'
                                                  OR a.[Type] = 'Cycle'
                                                  OR a.[Type] = 'NewEvent'
                                                )
                                END
                                ELSE
                                BEGIN
                                    SELECT   a.TypeID,a.Subject
                                    FROM    CRM_Schedule AS a
		                            INNER JOIN dbo.CRM_MyTask AS b ON  a.CreatorTypeID=b.CreatorTypeID AND not(DATEDIFF(d,convert(varchar(10),b.TargetDate,101),a.[BeginDate])>0 or DATEDIFF(d,a.[EndDate],convert(varchar(10),b.TargetDate,101))>0)
                                    WHERE   b.TypeID=@TaskTypeID 
                                            AND ( a.[Type] = 'Plan'
                                                  OR a.[Type] = 'Event'
                                                  OR a.[Type] = 'Cycle'
                                                  OR a.[Type] = 'NewEvent'
                                                )
                                END
                            ";

                // The join keeps a schedule when its BeginDate falls on or before the task's
                // target day and its EndDate falls on or after it. convert(varchar(10),
                // TargetDate, 101) drops the time of day and DATEDIFF(d, ...) counts day
                // boundaries. For example, a schedule running from the 3rd to the 5th matches a
                // task due at any hour of the 3rd, 4th or 5th, but not the 6th.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TaskTypeID", DbType.String, taskTypeId);
                    // @UserID is used only by the IF test, where it decides whether the Style
                    // filter applies.
                    DbInstance.AddInParameter(cmd, "@UserID", DbType.String, CurrentUserInfo.TypeID);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 日程提醒列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public DataTable SelectRemindSchedlueList(ScheduleFilter filter,int pageIndex,int pageSize, out int rowCount)
        {
            // Returns one page of reminder schedules for the current user and reports the overall
            // row count through the @RowCount output parameter.
            try
            {
                string sql = "spCRM_ScheduleListAlert";
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(sql))
                {
                    // The keywords are sanitized only into the parameter value, and filter itself
                    // is not modified. IsNullOrEmpty is used here, so a whitespace-only string
                    // still passes through ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@dtmCreateStartDate", DbType.DateTime, filter.MinCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmCreateEndDate", DbType.DateTime, filter.MaxCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.CoInterunitName);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // The completion state is sent as the decimal text of the enum's integer; for
                    // example, a member with value 2 becomes "2". With no state the parameter is
                    // null, whereas SelectCoScheduleList(filter, ...) sends an empty string in the
                    // same case.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.CompleteState.HasValue ? ((int)filter.CompleteState.Value).ToString() : null);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // Output parameter for the total number of matching rows; a size of 0 suffices
                    // because Int32 is fixed-width.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 0);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // Read only after ExecuteDataSet has finished, once output values are
                    // available. If @RowCount comes back unset, the DBNull value makes
                    // Convert.ToInt32 throw InvalidCastException, which is rewrapped as
                    // ProgramException.
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd,"@RowCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 日程关联查
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable SelectCoScheduleList(ScheduleFilter filter, int pageIndex, int pageSize)
        {
            // Returns one page of schedules related to the object named by filter.CoObjectType and
            // filter.CoObjectTypeId, after widening the date filter to whole days.
            try
            {
                // The normalized dates are written back into filter, so the caller's filter holds
                // the widened range afterwards. A null date is left null and passed on as such.
                if (filter.BeginDate != null)
                {
                    //开始时间按00:00
                    filter.BeginDate = ((DateTime)filter.BeginDate).ToMorning();
                }
                if (filter.EndDate != null)
                {
                    //结束时间按23:59:59
                    filter.EndDate = ((DateTime)filter.EndDate).ToLateNight();
                }
            
                string sql = "spCRM_ScheduleListRelation";

                using (DbCommand cmd = DbInstance.GetStoredProcCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@dtmCreateStartDate", DbType.DateTime, filter.MinCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmCreateEndDate", DbType.DateTime, filter.MaxCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.CoInterunitName);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    // An empty string, not null, stands for "no completion-state filter" in this
                    // procedure call.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.CompleteState.HasValue ? ((int)filter.CompleteState.Value).ToString() : "");
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvRelaObjectTypeID", DbType.String, filter.CoObjectTypeId);
                    DbInstance.AddInParameter(cmd, "@chvRelaFlag", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    // Sort is fixed to 0, so this overload gives the caller no choice of ordering.
                    // The page number goes in as @intPageNo and the size as @PageSize.
                    DbInstance.AddInParameter(cmd, "@chvSort", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新日程结果
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="result"></param>
        public void UpdateResult(string typeid, string result)
        {
            // Replaces only the Result text of one schedule. The affected-row count is ignored, so
            // an unknown TypeID produces no error from this method.
            try
            {
                string sql = @"
                            UPDATE dbo.CRM_Schedule
                            SET Result=@Result
                            WHERE TypeID=@TypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Result", DbType.String, result);
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }


        /// <summary>
        /// 更新日程协进员工(协作人、参与人等)
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <param name="employeeType"></param>
        /// <param name="employeeTypeIds"></param>
        public void SetScheduleCoEmployee(string scheduleTypeId, ActionCoEmployeeType employeeType, List<string> employeeTypeIds)
        {
            // Sends the new co-employee list of one kind for a schedule as XML, together with the
            // schedule key and the kind. For example, IDs "E1" and "E2" become <Root><Employee
            // TypeID="E1"/><Employee TypeID="E2"/></Root>, and an empty list sends <Root></Root>.
            try
            {
                StringBuilder sbXml = new StringBuilder();
                sbXml.Append("<Root>");
                foreach (string empTypeId in employeeTypeIds)
                {
                    sbXml.AppendFormat("<Employee TypeID=\"{0}\"/>", empTypeId);
                }
                sbXml.Append("</Root>");

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SetScheduleCoEmployee"))
                {
                    DbInstance.AddInParameter(cmd, "@ScheduleTypeId", DbType.String, scheduleTypeId);
                    // The kind is sent as the enum member's name. DelScheduleCoEmployee and
                    // SelectScheduleCoEmployeeList match the Style column against the same
                    // ToString() text, so renaming an ActionCoEmployeeType member breaks the match
                    // with rows saved under the old name.
                    DbInstance.AddInParameter(cmd, "@EmployeeType", DbType.String, employeeType.ToString());
                    DbInstance.AddInParameter(cmd, "@NewCoEmployees", DbType.String, sbXml.ToString());

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除日程协进员工(协作人、参与人等)
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <param name="employeeType"></param>
        public void DelScheduleCoEmployee(string scheduleTypeId, ActionCoEmployeeType employeeType)
        {
            // Removes every co-employee link of one kind from a schedule in a single statement,
            // leaving links of other kinds in place. Style is compared with the enum member name,
            // the same text SetScheduleCoEmployee sends.
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("Delete CRM_ScheduleCoEmployee where ScheduleTypeID =@TypeID and Style=@Style"))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, scheduleTypeId);
                    DbInstance.AddInParameter(cmd, "@Style", DbType.String, employeeType.ToString());

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得日程协进员工(协作人、参与人等)
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <param name="employeeType"></param>
        /// <returns></returns>
        public DataTable SelectScheduleCoEmployeeList(string scheduleTypeId, ActionCoEmployeeType employeeType)
        {
            // Returns the full CRM_Employee rows of a schedule's co-employees of one kind, ordered
            // by the link table's ID. The INNER JOIN drops links whose employee has no
            // CRM_Employee row, so the result can have fewer rows than there are stored links.
            try
            {
                string sql = @"SELECT  b.* 
                                FROM    [CRM_ScheduleCoEmployee] AS a
                                        INNER JOIN [CRM_Employee] AS b ON a.[EmployeeTypeID] = b.[TypeID]
                                WHERE   a.[ScheduleTypeID] = @ScheduleTypeID
                                        AND a.[Style] = @Style
                                ORDER BY a.[ID]";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ScheduleTypeID", DbType.String, scheduleTypeId);
                    DbInstance.AddInParameter(cmd, "@Style", DbType.String, employeeType.ToString());

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得内容和结果字段数据
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public DataRow SelectContentAndResult(string typeid)
        {
            // Fetches only the Content and Result columns of one schedule, a lighter read than
            // SelectSchedule when just these texts are needed. It returns null when no schedule
            // has that TypeID.
            try
            {
                string sql = @"SELECT Content,Result FROM dbo.CRM_Schedule  WHERE TypeID=@TypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeid);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除日程批注
        /// </summary>
        /// <param name="postilId"></param>
        public void DeleteScheduleComment(int postilId)
        {
            // Deletes one comment by its numeric ID alone, without checking which schedule owns
            // it.
            try
            {
                string sql = "DELETE dbo.CRM_SchedulePostil WHERE ID=@ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, postilId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 新增日程批注
        /// </summary>
        /// <param name="postil"></param>
        public void InsertScheduleComment(CommentInfo postil)
        {
            // Adds a comment to a schedule. postil.TypeID is the schedule's key, not the
            // comment's, and is stored as CoScheduleTypeID, with the current user as author.
            // CreateDate comes from the database server's GETDATE(), not the application's clock.
            try
            {
                string sql = @"INSERT INTO dbo.CRM_SchedulePostil
                                    ( CoScheduleTypeID ,
                                      Description ,
                                      CreatorTypeID ,
                                      CreateDate
                                    )
                            VALUES  ( @CoScheduleTypeID , -- CoScheduleTypeID - varchar(30)
                                      @Description , -- Description - varchar(3000)
                                      @CreatorTypeID , -- CreatorTypeID - varchar(30)
                                      GETDATE()
                                    )";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@CoScheduleTypeID", DbType.String, postil.TypeID);
                    DbInstance.AddInParameter(cmd, "@Description", DbType.String, postil.Content);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得日程批注
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public DataTable SelectScheduleCommentList(string typeid)
        {
            try
            {
                // Comments are joined to their schedule with an INNER JOIN, so none come back when
                // the schedule row no longer exists. The author join is a LEFT JOIN, so a comment
                // whose creator has no employee row still appears, with null CreatorName and Duty.
                // Newest comments come first.
                string sql = @"SELECT a.*,c.Name AS CreatorName,c.Duty FROM dbo.CRM_SchedulePostil AS a
                                inner JOIN dbo.CRM_Schedule AS b ON a.CoScheduleTypeID=b.TypeID
                                LEFT JOIN dbo.CRM_Employee AS c ON a.CreatorTypeID=c.TypeID
                                WHERE b.TypeID = @TypeID 
                                ORDER BY a.CreateDate DESC;";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeid);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得日程的条数
        /// </summary>
        /// <returns></returns>
        public int SelectScheduleTotal()
        {
            // Counts every row in CRM_Schedule, across all users and states, with no filter or
            // current-user restriction. count(*) always yields a value, so Convert.ToInt32 never
            // receives DBNull here.
            try
            {
                string sql = "select count(*) from CRM_Schedule";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }
        #endregion
    }
}
