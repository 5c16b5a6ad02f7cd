using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Reads and writes rows of the CRM_ExMailSetting table through the inherited DbInstance. Each
    /// method builds one parameterised command, runs it inside a using block, and converts failures
    /// with the same three-step catch chain.
    /// </summary>
    public  class MailsettingManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 创建邮箱账户
        /// </summary>
        /// <param name="item"></param>
        public int InsertMailsetting(OutsideMailSettingInfo item)
        {
            // IsDefaultMail is written as the literal 0, so a new account never starts as the
            // default. Making it the default takes a later call to UpdateMailSettingDefaultMail
            // with the new row's ID.
            string sqlString = @"insert into CRM_ExMailSetting([MailType],[EmployeeTypeID],[AccountName],[EmailAddress],[Pop3Server],[SMTPServer],[UserName],[Pswd],[IsDelUploadFile],[IsDefaultMail],[SMTPPort],[POP3Port]) values (@MailType,@EmployeeTypeID,@AccountName,@EmailAddress,@Pop3Server,@SMTPServer,@UserName,@Pswd,@IsDelUploadFile,0,@SMTPPort,@POP3Port)";
            try
            {
                // The using block disposes the command on return and on throw. The int returned is
                // the number of rows inserted, normally 1.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlString))
                {
                    // MailType is always stored as 0 here, whatever the item carries.
                    DbInstance.AddInParameter(cmd, "MailType", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, item.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "AccountName", DbType.String, item.AccountName);
                    DbInstance.AddInParameter(cmd, "EmailAddress", DbType.String, item.EmailAddress);
                    DbInstance.AddInParameter(cmd, "Pop3Server", DbType.String, item.POP3Server);
                    DbInstance.AddInParameter(cmd, "SMTPServer", DbType.String, item.SMTPServer);
                    DbInstance.AddInParameter(cmd, "UserName", DbType.String, item.UserName);
                    DbInstance.AddInParameter(cmd, "Pswd", DbType.String, item.UserPwd);
                    // The item's IsDeleteServerMail value goes into the IsDelUploadFile column.
                    DbInstance.AddInParameter(cmd, "IsDelUploadFile", DbType.Int32, item.IsDeleteServerMail);
                    DbInstance.AddInParameter(cmd, "SMTPPort", DbType.Int32, item.SMTPPort);
                    DbInstance.AddInParameter(cmd, "POP3Port", DbType.Int32, item.POP3Port);
                    // ExecuteNonQuery is returned directly, so callers get the affected-row count
                    // rather than the new row's ID.
                    return DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException)
            {
                // Exceptions already of the application's CrmCustomException type are rethrown
                // unchanged, so they skip the logging and wrapping below.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged with the DATA_ACCESS_ERROR text and the full
                // exception. They are then replaced by a ProgramException that carries only the
                // message.
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under UNKNOWN_ERROR and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改邮箱设置
        /// </summary>
        /// <param name="item"></param>
        public int UpdateMailSetting(OutsideMailSettingInfo item)
        {
            // EmployeeTypeID, MailType and IsDefaultMail are not in the SET list. An update
            // therefore never moves an account to another employee type or changes its default
            // flag.
            string sqlString = @"Update CRM_ExMailSetting set [AccountName]=@AccountName,[EmailAddress]=@EmailAddress,[Pop3Server]=@Pop3Server,[SMTPServer]=@SMTPServer,[UserName]=@UserName,[Pswd]=@Pswd,[IsDelUploadFile]=@IsDelUploadFile,[SMTPPort]=@SMTPPort,[POP3Port]=@POP3Port Where ID=@ID";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, item.ID);
                    DbInstance.AddInParameter(cmd, "AccountName", DbType.String, item.AccountName);
                    DbInstance.AddInParameter(cmd, "EmailAddress", DbType.String, item.EmailAddress);
                    DbInstance.AddInParameter(cmd, "Pop3Server", DbType.String, item.POP3Server);
                    DbInstance.AddInParameter(cmd, "SMTPServer", DbType.String, item.SMTPServer);
                    DbInstance.AddInParameter(cmd, "UserName", DbType.String, item.UserName);
                    DbInstance.AddInParameter(cmd, "Pswd", DbType.String, item.UserPwd);
                    DbInstance.AddInParameter(cmd, "IsDelUploadFile", DbType.Int32, item.IsDeleteServerMail);
                    DbInstance.AddInParameter(cmd, "SMTPPort", DbType.Int32, item.SMTPPort);
                    DbInstance.AddInParameter(cmd, "POP3Port", DbType.Int32, item.POP3Port);
                    // Returns 0 when no row has item.ID, so callers can detect a vanished record
                    // by the count.
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除邮箱
        /// </summary>
        public int DeleleMailSetting(List<int> idLst)
        {
            try
            {
                // The ids are ints, so the joined text holds only digits, minus signs and commas.
                // For example, the list [3, 7] yields "in(3,7)". The return value is how many of
                // those rows existed and were deleted.
                string sqlString = "Delete from CRM_ExMailSetting where id in(" + string.Join(",", idLst) + ")";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlString))
                {
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 将同一员工类型的所有邮箱变为非默认邮箱，并设置指定邮箱为默认邮箱
        /// </summary>
        /// <returns></returns>
        public int UpdateMailSettingDefaultMail(int id)
        {
            // Both statements run in one batch with the same @ID. The clear must come first: the
            // reverse order would reset the row just marked. The subquery limits the clear to
            // accounts sharing the target's EmployeeTypeID, so other types keep their defaults.
            string strSql = @"
                Update CRM_ExMailSetting Set [IsDefaultMail]=0 Where [IsDefaultMail]=1 And [EmployeeTypeID]=(Select [EmployeeTypeID] From CRM_ExMailSetting Where ID=@ID);
                Update CRM_ExMailSetting Set [IsDefaultMail]=1 Where ID=@ID;
            ";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, id);
                    // The count covers both statements. With one old default and a different
                    // target, 1 row is cleared and 1 is set, giving 2. If @ID matches no row, the
                    // subquery yields NULL, nothing matches, and the result is 0.
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 得到单个邮箱设置的信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectMailSettingInfo(int id)
        {
            // Selecting by ID yields at most one row.
            string strSql = "select * from CRM_ExMailSetting where ID =@id";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                    // Tables[0] is the single result set. When the ID is unknown it is an empty
                    // table, not null.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据类型，keyWords查询邮箱设置
        /// </summary>
        /// <returns></returns>
        public DataTable SelectMailSetingInfoList(string keyWords, string employeeTypeID)
        {
            // The constant condition lets every later filter be appended with a leading And,
            // whether or not the keyword clause is present.
            string strSql = "select * from CRM_ExMailSetting where 1=1 ";
            if (!string.IsNullOrWhiteSpace(keyWords))
            {
                // The same @keyWords value is matched as a substring of the address, the account
                // name and the user name. For example, "sales" finds "sales@x" and "Sales Desk".
                // Null, empty or whitespace-only keywords skip this filter entirely.
                strSql += " And  (EmailAddress like '%'+@keyWords+'%' or AccountName like '%'+@keyWords+'%' or UserName like '%'+@keyWords+'%') ";
            }
            // Ordering by IsDefaultMail descending puts the default account first in the list.
            strSql += " And EmployeeTypeID=@EmployeeTypeID order by IsDefaultMail desc";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The parameter is added under exactly the same test that added the clause.
                    // This keeps the command's placeholders and parameters in step.
                    if (!string.IsNullOrWhiteSpace(keyWords))
                    {
                        DbInstance.AddInParameter(cmd, "keyWords", DbType.String, keyWords);
                    }
                    // A null employeeTypeID is sent as an empty string. The query then returns
                    // only rows whose EmployeeTypeID is empty, never all types.
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID ?? string.Empty);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据类型查询默认邮箱
        /// </summary>
        /// <returns></returns>
        public int? SelectDefaultMailBox()
        {
            try
            {
                // TOP 1 with IsDefaultMail descending prefers the default account for the type. If
                // none is flagged, it still returns some other account of that type.
                string strSql = "SELECT TOP 1 ID FROM CRM_ExMailSetting WHERE EmployeeTypeID=@EmployeeTypeID  ORDER BY IsDefaultMail DESC;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The type comes from CurrentUserInfo.TypeID, not from an argument. The result
                    // therefore depends on who is signed in.
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String,CurrentUserInfo.TypeID);
                    object result = DbInstance.ExecuteScalar(cmd);
                    // ExecuteScalar gives null when the type has no accounts, and the method then
                    // returns null. Otherwise the ID is converted to int.
                    return result != null ? (int?)Convert.ToInt32(result) : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Counts how many accounts already use the address. For a new account, pass null for
        /// oldID. When editing, pass the row's own ID so that its current address is not counted.
        /// For example, saving row 5 with its unchanged address returns 0.
        /// </summary>
        public int MailIsExist(string mailAddresss, int? oldID)
        {
            // The query text and the oldID parameter at the next step are chosen by the same
            // HasValue test. They must stay in step.
            string strSql = oldID.HasValue
                ? "select count(0) from CRM_ExMailSetting where EmailAddress =@EmailAddress And Id<>@oldID"
                : "select count(0) from CRM_ExMailSetting where EmailAddress =@EmailAddress";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "EmailAddress", DbType.String, mailAddresss);
                    if (oldID != null) DbInstance.AddInParameter(cmd, "oldID", DbType.Int32, oldID);
                    // count(0) always yields one value, so the conversion does not meet null. A
                    // result greater than 0 means the address is taken.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// This follows the same pattern as MailIsExist, but checks UserName. With a non-null
        /// oldID, that row is excluded from the count.
        /// </summary>
        public int NameExist(string name, int? oldID)
        {
            string strSql = oldID.HasValue
                ? "select count(0) from CRM_ExMailSetting where UserName =@UserName And Id<>@oldID"
                : "select count(0) from CRM_ExMailSetting where UserName =@UserName";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "UserName", DbType.String, name);
                    if (oldID != null) DbInstance.AddInParameter(cmd, "oldID", DbType.Int32, oldID);
                    // The count spans all employee types, since no EmployeeTypeID filter is
                    // applied.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
