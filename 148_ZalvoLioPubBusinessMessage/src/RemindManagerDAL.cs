/*
 * Reads and writes reminder records through stored procedures and inline SQL, keyed by a
 * reminder's RemindTypeID or by the business object it is attached to. InsertRemindMessage creates
 * a reminder and writes the generated RemindTypeID back onto the message object.
 * UpdateRemindMessage, SelectRemindMessage, SelectRemindReceivers and DeleteRemindMessage then
 * take that same ID. Insert and update turn a comma-separated receiver list into an XML string for
 * the procedures. Every method ends in the same exception handling: custom CRM exceptions pass
 * through unchanged, and all other failures are logged and rethrown as ProgramException.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Data;

using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using UILang = ZalvoLio.Common.Resources.UILang.Base;
using ZalvoLio.Common;
using ZalvoLio.Model;


namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// Each method builds a command on DbInstance, binds named parameters, runs it inside a using
    /// block, and handles errors with the same three catch clauses. Nothing is cached between
    /// calls, so methods can be called in any order once an ID exists.
    /// </summary>
    public class RemindManagerDAL:CrmDalBase
    {

        /// <summary>
        /// 插入新的提醒消息
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="msg"></param>
        public void InsertRemindMessage(string usertypeid, ObjectRemindMessageInfo msg)
        {
            // The catch order matters: C# runs the first clause that matches. CrmCustomException
            // must come first so it is rethrown untouched instead of being logged and wrapped.
            // DbException must come before Exception so database errors are logged with the
            // data-access text rather than the unknown-error text.
            try
            {
                string receivers = "";
                // Entries that are empty or whitespace-only are dropped, but the others are not
                // trimmed. For example, "E1,,E2 " splits into "E1", "" and "E2 ", and the result
                // is <Root><Receiver TypeID="E1"/><Receiver TypeID="E2 "/></Root>.
                if (!string.IsNullOrWhiteSpace(msg.RemindReceiverLst))
                {
                    receivers = string.Format("<Root>{0}</Root>", string.Join("", msg.RemindReceiverLst.Split(',').Where(str => !string.IsNullOrWhiteSpace(str)).Select(str => "<Receiver TypeID=\"" + str + "\"/>")));
                }
                else
                {
                    // A null or blank receiver list still sends a well-formed empty root element,
                    // so the procedure always receives XML rather than null.
                    receivers = "<Root></Root>";
                }

                // The using block disposes the command even when execution throws, before control
                // reaches the catch clauses.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ObjectNoticeAdd"))
                {

                    // A missing MainCoObject is bound as a null string, and the reminder is then
                    // not attached to any object type. When a value is present, its ToDBString
                    // form is what the database stores.
                    DbInstance.AddInParameter(cmd, "@MainCoObject", DbType.String, msg.MainCoObject.HasValue ? msg.MainCoObject.Value.ToDBString() : (string)null);
                    DbInstance.AddInParameter(cmd, "@MainCoObjectTypeID", DbType.String, msg.MainCoObjectTypeID);
                    DbInstance.AddInParameter(cmd, "@RemindSubject", DbType.String, msg.RemindSubject);
                    DbInstance.AddInParameter(cmd, "@RemindDescription", DbType.String, msg.RemindDescription);
                    DbInstance.AddInParameter(cmd, "@RemindCreatorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@ReceiverXML", DbType.String, receivers);
                    // When IsSystem is null it is sent as 0. SelectRemindMessageBySystem only
                    // finds reminders saved here with IsSystem equal to 1.
                    DbInstance.AddInParameter(cmd, "@IsSystem", DbType.Int32, msg.IsSystem.HasValue ? msg.IsSystem.Value : 0); //是否系统生成
                    // Flag is bound as given. SelectRemindMessageBySystem and
                    // DeleteRemindMessageByObject can later filter on this same value.
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, msg.Flag);
                    // The procedure returns the new reminder's ID through this output parameter,
                    // which is declared with a size of 30 characters.
                    DbInstance.AddOutParameter(cmd, "@RemindTypeID", DbType.String, 30);

                    DbInstance.ExecuteNonQuery(cmd);

                    // The ID is written back onto the caller's msg object, so the caller can use
                    // it right away for update, select or delete calls. If the value read back is
                    // null, ToString throws, and the general catch wraps that error.
                    msg.RemindTypeID = DbInstance.GetParameterValue(cmd, "@RemindTypeID").ToString();
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                // The full exception, including its stack trace, goes only to the log. The thrown
                // ProgramException is built from just ex.Message, null and -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                // Any other failure, such as a null msg or a failed ToString on the output value,
                // is logged under the unknown-error text and surfaces as the same ProgramException
                // shape as a database error.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 更新提醒信息
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="msg"></param>
        public void UpdateRemindMessage(string usertypeid, ObjectRemindMessageInfo msg)
        {
            try
            {
                // The receiver XML is built exactly as in InsertRemindMessage, so a blank list
                // also sends <Root></Root> here.
                string receivers = "";
                if (!string.IsNullOrWhiteSpace(msg.RemindReceiverLst))
                {
                    receivers = string.Format("<Root>{0}</Root>", string.Join("", msg.RemindReceiverLst.Split(',').Where(str => !string.IsNullOrWhiteSpace(str)).Select(str => "<Receiver TypeID=\"" + str + "\"/>")));
                }
                else
                {
                    receivers = "<Root></Root>";
                }

                // Only the ID, subject, description and receiver XML are sent. MainCoObject,
                // IsSystem, Flag and creator are not passed by this call.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ObjectNoticeUpdate"))
                {
                    // msg.RemindTypeID must already hold an existing ID, usually the one
                    // InsertRemindMessage wrote back.
                    DbInstance.AddInParameter(cmd, "@RemindTypeID", DbType.String, msg.RemindTypeID);
                    DbInstance.AddInParameter(cmd, "@RemindSubject", DbType.String, msg.RemindSubject);
                    DbInstance.AddInParameter(cmd, "@RemindDescription", DbType.String, msg.RemindDescription);
                    DbInstance.AddInParameter(cmd, "@ReceiverXML", DbType.String, receivers);
                    DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除提醒信息
        /// </summary>
        /// <param name="msgtypeid"></param>
        public void DeleteRemindMessage(string msgtypeid)
        {
            try
            {
                // One batch runs three deletes that share the single @RemindTypeId parameter: the
                // reminder row, its employee links, and any CRM_Message rows that have Source
                // 'Remind' and this ID as SourceTypeID.
                string strSql = @"DELETE dbo.CRM_RemindNotice WHERE RemindTypeID=@RemindTypeId;
                                DELETE CRM_RemindNoticeEmployee WHERE RemindTypeId=@RemindTypeId;
                                DELETE FROM CRM_Message WHERE Source = 'Remind' AND SourceTypeID =@RemindTypeId;--删除提醒时，需要删除提醒已生成的消息，否则会在个人平台显示错误。
                              ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@RemindTypeId", DbType.String, msgtypeid);
                    // The affected row count is ignored, so an unknown ID completes without any
                    // error.
                    DbInstance.ExecuteNonQuery(cmd);
                }

            }

            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询提醒消息
        /// </summary>
        /// <param name="remindTypeId"></param>
        /// <returns></returns>
        public DataRow SelectRemindMessage(string remindTypeId)
        {
            // The LEFT JOINs keep the reminder row even when it has no CRM_NewCoMessage schedule
            // row or no matching employee for creator or replacement. In those cases the joined
            // columns come back as DBNull.
            string strSql = @"SELECT  a.MainCoObject,a.MainCoObjectTypeID, a.RemindTypeID, a.RemindSubject, a.RemindDescription, a.RemindCreateDate, a.RemindCreatorTypeID,a.IsSystem,a.Flag,a.Replacement
		                                , b.ObjectTypeID, b.ObjectType, b.NoticeType, b.BeginNoticeDate, b.EndNoticeDate, b.NoticeYear, b.NoticeMonth
		                                , b.NoticeDay, b.NoticeWeek, b.NoticeWeekSpace, b.CreatDate, b.ReciveTypeID, b.NoticeMail, b.NoticeMobile
		                                , b.isOverAlert, b.LastNoticeDate, b.isFinished, b.MsgContent, b.UseRemindType, b.RemindDate, b.AdvanceDay
		                                , b.AdvanceHours, b.AdvanceMinute, b.IsInterval, b.IntervalMinute
                                        ,c.Name AS RemindCreatorName,d.Name as ReplacementName
                                FROM    dbo.CRM_RemindNotice AS a
                                        LEFT JOIN dbo.CRM_NewCoMessage AS b ON a.RemindTypeID = b.ObjectTypeID
                                        LEFT JOIN CRM_Employee AS c ON a.RemindCreatorTypeID = c.TypeID
                                        LEFT JOIN CRM_Employee AS d ON a.Replacement = d.TypeID
                                WHERE   a.RemindTypeID = @remindTypeId";

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@remindTypeId", DbType.String, remindTypeId);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns null when the ID matches nothing. If the schedule join yields
                    // several rows, only the first one is returned.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询提醒消息
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="objectTypeId"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public DataRow SelectRemindMessageBySystem(CrmBizObjectType objectType, string objectTypeId, int? flag)
        {
            // Matches only reminders saved with IsSystem=1 for the given object type and object
            // ID. A flag of 3 appends " and a.Flag =3", while a null flag adds no condition, so
            // any flag matches. Unlike SelectRemindMessage, this row has no IsSystem, Flag,
            // Replacement or ReplacementName columns.
            string strSql = string.Format(@"SELECT top 1 a.MainCoObject,a.MainCoObjectTypeID, a.RemindTypeID, a.RemindSubject, a.RemindDescription, a.RemindCreateDate, a.RemindCreatorTypeID
		                                            , b.ObjectTypeID, b.ObjectType, b.NoticeType, b.BeginNoticeDate, b.EndNoticeDate, b.NoticeYear, b.NoticeMonth
		                                            , b.NoticeDay, b.NoticeWeek, b.NoticeWeekSpace, b.CreatDate, b.ReciveTypeID, b.NoticeMail, b.NoticeMobile
		                                            , b.isOverAlert, b.LastNoticeDate, b.isFinished, b.MsgContent, b.UseRemindType, b.RemindDate, b.AdvanceDay
		                                            , b.AdvanceHours, b.AdvanceMinute, b.IsInterval, b.IntervalMinute
                                                    ,c.Name AS RemindCreatorName
                                            FROM    dbo.CRM_RemindNotice AS a
                                                    LEFT JOIN dbo.CRM_NewCoMessage AS b ON a.RemindTypeID = b.ObjectTypeID
                                                    LEFT JOIN CRM_Employee AS c ON a.RemindCreatorTypeID = c.TypeID
                                            WHERE   a.MainCoObject = '{0}' and a.MainCoObjectTypeID = @MainCoObjectTypeID and a.IsSystem=1 {1}",
                                             objectType.ToDBString(), flag.HasValue ? " and a.Flag =" + flag.Value.ToString() : "");

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // Only the object ID is bound as a parameter. The object type and flag are
                    // already part of the SQL text built above.
                    DbInstance.AddInParameter(cmd, "@MainCoObjectTypeID", DbType.String, objectTypeId);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns null when no system reminder exists for the object. Callers can use
                    // this to decide between inserting and updating.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询提醒消息列表
        /// </summary>
        /// <param name="currentTypeId"></param>
        /// <param name="filter"></param>
        /// <param name="returnAll">真返回所有的信息，假只返回是自己创建的信息的明细</param>
        /// <returns></returns>
        public DataTable SelectRemindMessageList(string currentTypeId, SerachRemindQuery filter, bool returnAll)
        {
            try
            {
                // Paging and filtering are done by the procedure. This method returns the
                // requested page and reports the overall count through the filter object.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_RemindList"))
                {
                    DbInstance.AddInParameter(cmd, "@MainCoObject", DbType.String, filter.MainCoObject.HasValue ? filter.MainCoObject.Value.ToDBString() : null);
                    // The keywords go
                    // through ReplaceSqlInjectChar before they are bound.
                    DbInstance.AddInParameter(cmd, "@subject", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@StartRemindDate", DbType.DateTime, filter.StartRemindDate.ToMorning());
                    DbInstance.AddInParameter(cmd, "@EndRemindDate", DbType.DateTime, filter.EndRemindDate.ToLateNight());
                    DbInstance.AddInParameter(cmd, "@createtypeid", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@currentTypeID", DbType.String, currentTypeId);
                    DbInstance.AddInParameter(cmd, "@RemindType", DbType.Int32, filter.RemindType);
                    // returnAll is passed straight to the procedure, which decides how the list
                    // differs when it is false.
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Boolean, returnAll);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    // Size 4 matches the four-byte Int32 that the procedure writes back.
                    DbInstance.AddOutParameter(cmd, "@TotalCount", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The output value is read only after ExecuteDataSet has finished. The (int)
                    // cast throws if the procedure leaves it as DBNull, and that error surfaces as
                    // ProgramException. The count is stored on the caller's filter, which this
                    // call therefore changes.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(cmd, "@TotalCount");
                    return dt;
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询我的提醒（日历）
        /// </summary>
        /// <param name="reciveTypeID"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectRemindMessageCalendar(string reciveTypeID, DateTime beginDate, DateTime endDate)
        {
            try
            {
                // Returns the reminders for one employee between two dates, passing each date
                // through ToMorning or ToLateNight before binding. The result table comes straight
                // from the procedure.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_RemindListMine"))
                {
                    DbInstance.AddInParameter(cmd, "@beginDate", DbType.DateTime, beginDate.ToMorning());
                    DbInstance.AddInParameter(cmd, "@endDate", DbType.DateTime, endDate.ToLateNight());
                    // The parameter name here includes a trailing space, and the employee ID is
                    // passed unchanged.
                    DbInstance.AddInParameter(cmd, "@employeeTypeID ", DbType.String, reciveTypeID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询提醒消息对应的提醒对象
        /// </summary>
        /// <param name="remindTypeId"></param>
        /// <returns></returns>
        public DataTable SelectRemindReceivers(string remindTypeId)
        {
            // DISTINCT collapses repeated links for the same employee into one row. The INNER JOIN
            // drops links whose employee is not found in CRM_Employee.
            string strSql = @"select DISTINCT a.EmployeeTypeId AS TypeId, b.Name FROM  CRM_RemindNoticeEmployee a INNER JOIN  CRM_Employee  b ON  a.EmployeeTypeId = b.TypeID WHERE a.RemindTypeID =  @TypeID";

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, remindTypeId.ReplaceSqlInjectChar());
                    // An unknown ID gives an empty table, not null, unlike the single-row selects
                    // above.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除关联对象的提醒
        /// </summary>
        /// <param name="type"></param>
        /// <param name="typeId"></param>
        /// <param name="flag"></param>
        public void DeleteRemindMessageByObject(CrmBizObjectType type, string typeId, int? flag)
        {

            try
            {
                // Removes reminders by the object they belong to, using the same MainCoObject,
                // MainCoObjectTypeID and Flag values that InsertRemindMessage stored.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_RemoveRemindByObject"))
                {
                    DbInstance.AddInParameter(cmd, "@MainCoObject", DbType.String, type.ToDBString());
                    DbInstance.AddInParameter(cmd, "@MainCoObjectTypeID", DbType.String, typeId);
                    // A null flag is bound as a null Int32, and the procedure decides what a null
                    // flag matches.
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, flag);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Both strings go to the procedure unchanged, and their format is whatever
        /// spCRM_BatchEditRemindUser parses. Nothing is returned, and no count is checked.
        /// </summary>
        public void BatchEditRemindUser(string remindTypeIdStr, string employeeStr)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_BatchEditRemindUser"))
                {
                    DbInstance.AddInParameter(cmd, "@remindTypeIdStr", DbType.String, remindTypeIdStr);
                    DbInstance.AddInParameter(cmd, "@employeeStr", DbType.String, employeeStr);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Passes the ID string and the new replacement value unchanged to
        /// spCRM_BatchMoveReplacement. SelectRemindMessage later reads the Replacement column and
        /// shows its name as ReplacementName.
        /// </summary>
        public void BatchMoveReplacement(string remindTypeIdStr, string replacement)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_BatchMoveReplacement"))
                {
                    DbInstance.AddInParameter(cmd, "@remindTypeIdStr", DbType.String, remindTypeIdStr);
                    DbInstance.AddInParameter(cmd, "@replacement", DbType.String, replacement);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // As in every method above, the unknown-error text is logged first and the
                // exception is rethrown, so the caller only ever sees CrmCustomException or
                // ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
