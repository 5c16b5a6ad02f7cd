/*
 * Keeps the CRM_OnlineUser table of signed-in users, keyed by UserTypeID. Insert adds a row at
 * login and Delete removes every row for a user. UpdateLastConnectTimeOfCurrentUser records the
 * latest click and adds the minutes since the previous click to that user's total in
 * CRM_LoginUser. The remaining methods check, list and count online rows. Insert does not remove
 * earlier rows for the same user, so several rows can share a UserTypeID; the distinct listing and
 * the row count treat that differently.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    public class OnlineUserManagerDAL : CrmDalBase
    {

        /// <summary>
        /// Writes a fresh row for the user and leaves LatestUserClickTime unset. The first click
        /// update therefore adds nothing to the online total if that column starts as null.
        /// </summary>
        public void Insert(LoginUserInfo user)
        {
            try
            {
                string sqlStr = @"insert into CRM_OnlineUser(UserTypeID,LatestConnectTime,LoginTime,UserName,IP,Status,UID) values 
                                                        (@UserTypeID,@LatestConnectTime,@LoginTime,@UserName,@IP,@Status,@UID)";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@UserTypeID", DbType.String, user.TypeID);
                    // Two separate DateTime.Now calls use local server time and can differ by a
                    // few ticks.
                    DbInstance.AddInParameter(cmd, "@LatestConnectTime", DbType.DateTime, DateTime.Now);
                    DbInstance.AddInParameter(cmd, "@LoginTime", DbType.DateTime, DateTime.Now);
                    DbInstance.AddInParameter(cmd, "@UserName", DbType.String, user.Name);
                    DbInstance.AddInParameter(cmd, "@IP", DbType.String, user.LoginIP);
                    // A fixed status literal; every inserted row starts with it, and nothing in
                    // this class changes it later.
                    DbInstance.AddInParameter(cmd, "@Status", DbType.String,"正常");
                    // A new Guid on each call, so repeated inserts for the same user still get
                    // distinct UID values.
                    DbInstance.AddInParameter(cmd, "@UID", DbType.Guid, Guid.NewGuid());
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // Rethrown as is, without logging, so only DbException and other unexpected errors
                // reach the log.
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Removes every row with this UserTypeID, including duplicates left by repeated inserts;
        /// no match is not an error.
        /// </summary>
        public void Delete(string uTypeId)
        {
            try
            {
                string sqlStr = "delete from CRM_OnlineUser where UserTypeID=@UserTypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@UserTypeID", DbType.String, uTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }		
        }

        public int IsExistOnlineUser(String uTypeId)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ChkIsExistOnlineRecord"))
                {
                    DbInstance.AddInParameter(cmd, "@UserTypeID", DbType.String, uTypeId);
                    // The return-value parameter captures the procedure's RETURN code, which is
                    // readable only after execution completes; the meaning of the number is set by
                    // the procedure.
                    DbInstance.AddParameter(cmd, "@RETURN", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Current, 0);

                    DbInstance.ExecuteNonQuery(cmd);

                    // If the procedure returns no value, Convert.ToInt32 fails on DBNull and the
                    // general handler wraps it.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RETURN"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// The user is always the session user; only the click time comes from the caller.
        /// </summary>
        public void UpdateLastConnectTimeOfCurrentUser(DateTime now)
        {
            try
            {
                // The total is updated before the click time is overwritten, so DATEDIFF still
                // sees the previous click; reversing the statements would always add 0. For
                // example, previous 10:00 and now 10:25 add 25, taking a total of 100 to 125.
                // DATEDIFF counts minute boundaries crossed, so 10:00:59 to 10:01:01 adds 1, and a
                // null previous click adds 0 through ISNULL.
                string sqlStr = @"UPDATE a SET a.[TotalOnlineTime] = a.[TotalOnlineTime] + ISNULL(DATEDIFF(MINUTE,b.[LatestUserClickTime],@LatestUserClickTime),0)
				FROM [CRM_LoginUser] AS a,[CRM_OnlineUser] AS b
				WHERE b.UserTypeID=@UserTypeID and a.[InnerObjectTypeID] = b.[UserTypeID] 

				update CRM_OnlineUser set LatestUserClickTime=@LatestUserClickTime where UserTypeID=@UserTypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@UserTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@LatestUserClickTime", DbType.DateTime, now);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// DISTINCT gives one row per user even when duplicate online rows exist.
        /// </summary>
        public DataTable SelectUserOnline()
        {
            try
            {
                string sqlStr =
                    @"
                     select
	                    distinct 
	                    UserTypeID
                     from 
	                    CRM_OnlineUser
                    ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Returns every column of every matching row, so a user inserted twice yields two rows.
        /// </summary>
        public DataTable SelectOnlineUser(String uTypeId)
        {
            try
            {
                string sqlStr = "select * from CRM_OnlineUser where UserTypeID=@UserTypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "UserTypeID", DbType.String, uTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public int SelectOnlineUserCount()
        {
            try
            {
                // Counts rows, not distinct users, so duplicate rows for one user each add to the
                // total. Rows whose UserTypeID equals the fixed literal are excluded.
                string sqlStr = "select count(*) from CRM_OnlineUser where UserTypeID!='0000000000'";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // COUNT(*) always yields one value, and it is 0 when the table is empty, so
                    // the conversion never sees null.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));                    
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
