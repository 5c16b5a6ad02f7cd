/*
 * Stores and reads reminder schedules in CRM_NewCoMessage, each keyed by an object type text and
 * an object id. Writes go through the stored procedure spCRM_NewCoMessage, which receives the
 * whole schedule, the current user as creator and a uniqueness flag. Deletes and reads address
 * rows directly by the same two keys. A second read joins CRM_RemindNotice to its schedule and to
 * its creator's name. Every method handles errors the same way: CrmCustomException passes through,
 * and other failures are logged and rethrown as ProgramException with code -1.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Log;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;


namespace ZalvoLio.DAL
{
    public class RemindMessageManageDAL : CrmDalBase
    {
        /// <summary>
        /// Sends every schedule field to the stored procedure in one call. What uniqueCheck does is
        /// decided inside the procedure; this method only forwards the flag.
        /// </summary>
        public void WriteRemindMessage(RemindMessageInfo msg, bool uniqueCheck)
        {
            const string spName = "spCRM_NewCoMessage";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(spName))
                {
                    DbInstance.AddInParameter(dbCommand, "@ObjectTypeID", DbType.String, msg.ObjectTypeID);
                    // ObjectType is stored as the ToString() text of msg.ObjectType. The delete
                    // and select below match against msgType.ToString(), so both must produce the
                    // same text for a written row to be found again.
                    DbInstance.AddInParameter(dbCommand, "@ObjectType", DbType.String, msg.ObjectType.ToString());
                    DbInstance.AddInParameter(dbCommand, "@NoticeType", DbType.Int32, msg.RemindType);
                    DbInstance.AddInParameter(dbCommand, "@BeginNoticeDate", DbType.DateTime, msg.BeginRemindDate);
                    DbInstance.AddInParameter(dbCommand, "@EndNoticeDate", DbType.DateTime, msg.EndRemindDate);
                    DbInstance.AddInParameter(dbCommand, "@NoticeYear", DbType.Int32, msg.RemindYear);
                    DbInstance.AddInParameter(dbCommand, "@NoticeMonth", DbType.Int32, msg.RemindMonth);
                    DbInstance.AddInParameter(dbCommand, "@NoticeDay", DbType.Int32, msg.RemindDay);
                    DbInstance.AddInParameter(dbCommand, "@NoticeWeek", DbType.Int32, msg.RemindWeekSpace);
                    DbInstance.AddInParameter(dbCommand, "@NoticeWeekSpace", DbType.String, msg.DBRemindWeek);
                    // The creator always comes from CurrentUserInfo.TypeID, the signed-in user,
                    // not from msg, so the caller cannot set it.
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@ReciveTypeID", DbType.String, msg.ReciveTypeID);
                    DbInstance.AddInParameter(dbCommand, "@NoticeMail", DbType.String, msg.RemindMail);
                    DbInstance.AddInParameter(dbCommand, "@NoticeMobile", DbType.String, msg.DBRemindMobile);
                    DbInstance.AddInParameter(dbCommand, "@isOverAlert", DbType.Boolean, msg.IsOverRemind);
                    DbInstance.AddInParameter(dbCommand, "@MsgContent", DbType.String, msg.MsgContent);
                    DbInstance.AddInParameter(dbCommand, "@UniqueCheck", DbType.Boolean, uniqueCheck);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Removes every schedule row with this type text and id. When no row matches, nothing is
        /// deleted and no error is raised.
        /// </summary>
        public void DeleteRemindMessage(RemindMessageType msgType, string objectTypeId)
        {
            string sqlCommand = @"DELETE dbo.CRM_NewCoMessage WHERE ObjectType=@ObjectType AND ObjectTypeID=@ObjectTypeID";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(dbCommand, "@ObjectType", DbType.String, msgType.ToString());
                    DbInstance.AddInParameter(dbCommand, "ObjectTypeID", DbType.String, objectTypeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the first schedule row for this type text and id, or null when there is none.
        /// The query has no ORDER BY, so when several rows match, which one comes first is not
        /// fixed.
        /// </summary>
        public DataRow SelectRemindMessage(RemindMessageType msgType, string objectTypeId)
        {
            string sqlCommand = @"Select * From dbo.CRM_NewCoMessage WHERE ObjectType=@ObjectType AND ObjectTypeID=@ObjectTypeID";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(dbCommand, "@ObjectType", DbType.String, msgType.ToString());
                    DbInstance.AddInParameter(dbCommand, "ObjectTypeID", DbType.String, objectTypeId);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The returned row belongs to a disconnected DataTable, so its columns stay
                    // readable after the command is disposed.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the reminder defined on a business object (CRM_RemindNotice with its schedule
        /// in CRM_NewCoMessage), system-level (IsSystem=1) or object-level (IsSystem=0), or null
        /// when there is none; the columns are those of 148's SelectRemindMessageBySystem.
        /// </summary>
        public DataRow SelectRemindMessage(CrmBizObjectType objectType, string objectTypeId, bool isSystem)
        {
            // MainCoObject is compared with objectType.ToDBString(), not with the enum name. Both
            // joins are LEFT JOINs, so a notice without a schedule row still comes back, with
            // DBNull in every b column, and a creator missing from CRM_Employee gives a null
            // RemindCreatorName. TOP 1 has no ORDER BY, so when several notices match, which one
            // is returned is not fixed.
            string sqlCommand = @"SELECT top 1 a.MainCoObject,a.MainCoObjectTypeID, a.RemindTypeID, a.RemindSubject, a.RemindDescription, a.RemindCreateDate, a.RemindCreatorTypeID
		                                    , b.ObjectTypeID, b.ObjectType, b.NoticeType, b.BeginNoticeDate, b.EndNoticeDate, b.NoticeYear, b.NoticeMonth
		                                    , b.NoticeDay, b.NoticeWeek, b.NoticeWeekSpace, b.CreatDate, b.ReciveTypeID, b.NoticeMail, b.NoticeMobile
		                                    , b.isOverAlert, b.LastNoticeDate, b.isFinished, b.MsgContent, b.UseRemindType, b.RemindDate, b.AdvanceDay
		                                    , b.AdvanceHours, b.AdvanceMinute, b.IsInterval, b.IntervalMinute
                                            ,c.Name AS RemindCreatorName
                                    FROM    dbo.CRM_RemindNotice AS a
                                            LEFT JOIN dbo.CRM_NewCoMessage AS b ON a.RemindTypeID = b.ObjectTypeID
                                            LEFT JOIN CRM_Employee AS c ON a.RemindCreatorTypeID = c.TypeID
                                    WHERE   a.MainCoObject = @MainCoObject and a.MainCoObjectTypeID = @MainCoObjectTypeID and a.IsSystem = @IsSystem";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(dbCommand, "@MainCoObject", DbType.String, objectType.ToDBString());
                    DbInstance.AddInParameter(dbCommand, "@MainCoObjectTypeID", DbType.String, objectTypeId);
                    // The Boolean is sent as an Int32 holding 1 or 0 to match the comparison with
                    // a.IsSystem.
                    DbInstance.AddInParameter(dbCommand, "@IsSystem", DbType.Int32, isSystem ? 1 : 0);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
