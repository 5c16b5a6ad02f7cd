/*
 * Stores and reads outside mailbox settings in the CRM_ExMailSetting table through parameterized
 * SQL on the inherited DbInstance. Inserts always create non-default rows. A mailbox becomes the
 * default of its employee type only through UpdateMailSettingDefaultMail, and SelectDefaultMailBox
 * and the list query use that flag to put the default first. MailIsExist and NameExist count
 * clashes on address or user name, optionally ignoring the row being edited, and leave the
 * decision to the caller. Every method uses the same catch chain: custom exceptions pass through,
 * and all other failures are logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data.Common;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;

namespace ZalvoLio.PubBusiness.Email
{
    /// <summary>
    /// 外部邮箱设置类
    /// </summary>
    public class MailsettingManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 添加邮箱设置
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int InsertMailsetting(OutsideMailSettingInfo item)
        {
            // MailType is bound to the constant 0 below and IsDefaultMail is written as the
            // literal 0, so nothing on the item can make a new row the default; that takes a later
            // call to UpdateMailSettingDefaultMail.
            string sql = @"insert into CRM_ExMailSetting([MailType],[EmployeeTypeID],[AccountName],[EmailAddress],[Pop3Server],[SMTPServer],[UserName],[Pswd],[IsDelUploadFile],[IsDefaultMail],[SMTPPort],[POP3Port],EnabledPOP3SL,EnabledSMPTSL,Authenticate,AuthUuserName,AuthPwd,IsHelo) 
                            values (@MailType,@EmployeeTypeID,@AccountName,@EmailAddress,@Pop3Server,@SMTPServer,@UserName,@Pswd,@IsDelUploadFile,0,@SMTPPort,@POP3Port,@EnabledPOP3SL,@EnabledSMPTSL,@Authenticate,@AuthUuserName,@AuthPwd,@IsHelo)";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "MailType", DbType.Int32, 0);
                    // EmployeeTypeID is written only here, on insert; it ties the row to the type
                    // that the default, list and lookup queries filter by.
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, item.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "AccountName", DbType.String, item.AccountName);
                    DbInstance.AddInParameter(dbCommand, "EmailAddress", DbType.String, item.EmailAddress);
                    DbInstance.AddInParameter(dbCommand, "Pop3Server", DbType.String, item.POP3Server);
                    DbInstance.AddInParameter(dbCommand, "SMTPServer", DbType.String, item.SMTPServer);
                    DbInstance.AddInParameter(dbCommand, "UserName", DbType.String, item.UserName);
                    // The item's UserPwd goes to the Pswd column; UpdateMailSetting binds the same
                    // mapping, so the two must change together.
                    DbInstance.AddInParameter(dbCommand, "Pswd", DbType.String, item.UserPwd);
                    // IsDeleteServerMail feeds the IsDelUploadFile column as an Int32, unlike the
                    // flags below, which are bound as Boolean.
                    DbInstance.AddInParameter(dbCommand, "IsDelUploadFile", DbType.Int32, item.IsDeleteServerMail);
                    DbInstance.AddInParameter(dbCommand, "SMTPPort", DbType.Int32, item.SMTPPort);
                    DbInstance.AddInParameter(dbCommand, "POP3Port", DbType.Int32, item.POP3Port);
                    DbInstance.AddInParameter(dbCommand, "EnabledPOP3SL", DbType.Boolean, item.EnabledPOP3SL);
                    DbInstance.AddInParameter(dbCommand, "EnabledSMPTSL", DbType.Boolean, item.EnabledSMPTSL);
                    DbInstance.AddInParameter(dbCommand, "Authenticate", DbType.Boolean, item.Authenticate);
                    DbInstance.AddInParameter(dbCommand, "AuthUuserName", DbType.String, item.AuthUuserName);
                    DbInstance.AddInParameter(dbCommand, "AuthPwd", DbType.String, item.AuthPwd);
                    DbInstance.AddInParameter(dbCommand, "IsHelo", DbType.Boolean, item.IsHelo);


                    // Returns the row count reported by ExecuteNonQuery, normally 1 for an insert;
                    // the new row's ID is not read back.
                    return DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions raised inside the try are rethrown untouched; this catch must
                // stay ahead of the general Exception catch, which would otherwise log and wrap
                // them.
                throw;
            }
            catch (DbException ex)
            {
                // Database failures are logged with the full exception under the data-access
                // message, while the caller gets a ProgramException holding only the message text,
                // so the stack trace survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure takes the same path under the unknown-error message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改邮箱设置
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int UpdateMailSetting(OutsideMailSettingInfo item)
        {
            // The update leaves EmployeeTypeID, MailType and IsDefaultMail as they are, so editing
            // a mailbox neither moves it to another employee type nor changes which mailbox is the
            // default.
            string sql = @"Update CRM_ExMailSetting 
                                set [AccountName]=@AccountName,
                                [EmailAddress]=@EmailAddress,
                                [Pop3Server]=@Pop3Server,
                                [SMTPServer]=@SMTPServer,
                                [UserName]=@UserName,
                                [Pswd]=@Pswd,
                                [IsDelUploadFile]=@IsDelUploadFile,
                                [SMTPPort]=@SMTPPort,
                                [POP3Port]=@POP3Port,
                                EnabledPOP3SL=@EnabledPOP3SL,
                                EnabledSMPTSL=@EnabledSMPTSL,
                                Authenticate=@Authenticate,
                                AuthUuserName=@AuthUuserName,
                                AuthPwd=@AuthPwd,
                                IsHelo =@IsHelo
            
                                Where ID=@ID";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // ID selects the row; if no row has it, nothing changes and the method returns
                    // 0 without raising an error.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, item.ID);
                    DbInstance.AddInParameter(dbCommand, "AccountName", DbType.String, item.AccountName);
                    DbInstance.AddInParameter(dbCommand, "EmailAddress", DbType.String, item.EmailAddress);
                    DbInstance.AddInParameter(dbCommand, "Pop3Server", DbType.String, item.POP3Server);
                    DbInstance.AddInParameter(dbCommand, "SMTPServer", DbType.String, item.SMTPServer);
                    DbInstance.AddInParameter(dbCommand, "UserName", DbType.String, item.UserName);
                    DbInstance.AddInParameter(dbCommand, "Pswd", DbType.String, item.UserPwd);
                    DbInstance.AddInParameter(dbCommand, "IsDelUploadFile", DbType.Int32, item.IsDeleteServerMail);
                    DbInstance.AddInParameter(dbCommand, "SMTPPort", DbType.Int32, item.SMTPPort);
                    DbInstance.AddInParameter(dbCommand, "POP3Port", DbType.Int32, item.POP3Port);
                    DbInstance.AddInParameter(dbCommand, "EnabledPOP3SL", DbType.Boolean, item.EnabledPOP3SL);
                    DbInstance.AddInParameter(dbCommand, "EnabledSMPTSL", DbType.Boolean, item.EnabledSMPTSL);
                    DbInstance.AddInParameter(dbCommand, "Authenticate", DbType.Boolean, item.Authenticate);
                    DbInstance.AddInParameter(dbCommand, "AuthUuserName", DbType.String, item.AuthUuserName);
                    DbInstance.AddInParameter(dbCommand, "AuthPwd", DbType.String, item.AuthPwd);
                    DbInstance.AddInParameter(dbCommand, "IsHelo", DbType.Boolean, item.IsHelo);
                    return DbInstance.ExecuteNonQuery(dbCommand);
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
        /// 删除邮箱设置
        /// </summary>
        /// <param name="idLst"></param>
        /// <returns></returns>
        public int DeleleMailSetting(List<int> idLst)
        {
            try
            {
                // The ids are joined into the statement text, e.g. [3, 7] gives "where id
                // in(3,7)"; being ints, they render only as digits, commas and minus signs. An
                // empty list gives "in()", which the database rejects, so the call ends in a
                // ProgramException rather than returning 0; a null list fails in string.Join and
                // is wrapped the same way.
                string sql = @"Delete from CRM_ExMailSetting where id in(" + string.Join(",", idLst) + ")";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Returns how many rows were deleted; ids with no matching row are skipped
                    // silently, so the result can be lower than the list's count.
                    return DbInstance.ExecuteNonQuery(dbCommand);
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
        /// 更改为默认邮箱
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int UpdateMailSettingDefaultMail(int id)
        {
            // The order matters. The current default is cleared first and the chosen row is
            // flagged second. Reversing the two statements would clear the new flag as well. The
            // clear applies only to rows of the chosen row's employee type, so each employee type
            // keeps at most one default. If the id does not exist, no default is cleared and none
            // is set.
            string sql = @"
                Update CRM_ExMailSetting Set [IsDefaultMail]=0 Where [IsDefaultMail]=1 And EmployeeTypeID=(Select EmployeeTypeID From CRM_ExMailSetting Where ID=@ID);
                Update CRM_ExMailSetting Set [IsDefaultMail]=1 Where ID=@ID;
            ";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The single @ID value serves the subquery in the first statement and the
                    // filter in the second.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, id);
                    return DbInstance.ExecuteNonQuery(dbCommand);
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
        /// 根据Id选择邮箱设置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectMailSettingInfo(int id)
        {
            string sql = @"select * from CRM_ExMailSetting where ID =@id";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    // Tables[0] holds the result of the single select; an unknown id gives an
                    // empty table rather than null, so callers must check the row count.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 显示邮箱设置列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectMailSetingInfoList(string keyWords, string employeeTypeID)
        {

            // The "where 1=1" lets each later condition start with "And" whether or not the
            // keyword filter is added.
            string sql = @"select * from CRM_ExMailSetting where 1=1 ";
            // The keyword condition and its parameter must be added under the same test.
            // Otherwise the command would reference @keyWords without declaring it, or declare it
            // unused.
            if (!string.IsNullOrWhiteSpace(keyWords))
            {
                // A keyword matches as a substring of any of the three columns, e.g. "sales" finds
                // a row whose address or account name contains it. A whitespace-only keyword fails
                // the test, so it adds no filter instead of matching on spaces.
                sql += " And (EmailAddress like '%'+@keyWords+'%' or AccountName like '%'+@keyWords+'%' or UserName like '%'+@keyWords+'%') ";
            }
            // Ordering by IsDefaultMail desc puts the default mailbox first; the non-default rows
            // get no further ordering.
            sql += " And EmployeeTypeID=@employeeTypeID order by IsDefaultMail desc";//保证排序一致
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    if (!string.IsNullOrWhiteSpace(keyWords))
                    {
                        DbInstance.AddInParameter(dbCommand, "keyWords", DbType.String, keyWords.ReplaceSqlInjectChar());
                    }
                    // The employee type condition is always applied, so only that type's mailboxes
                    // are listed, even when no keyword is given.
                    DbInstance.AddInParameter(dbCommand, "employeeTypeID", DbType.String, employeeTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 选择默认的邮箱ID
        /// </summary>
        /// <param name="currenttypeid"></param>
        /// <returns></returns>
        public int? SelectDefaultMailBox(string currenttypeid)
        {
            try
            {
                // With TOP 1 and ORDER BY IsDefaultMail DESC, the flagged default is returned when
                // the type has one; otherwise some other row of that type comes back, so a
                // non-null result does not prove that a default is set.
                string sql = "SELECT TOP 1 ID FROM CRM_ExMailSetting WHERE EmployeeTypeID=@EmployeeTypeID  ORDER BY IsDefaultMail DESC;";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, currenttypeid);
                    object obj = DbInstance.ExecuteScalar(dbCommand);
                    // ExecuteScalar yields null when the type has no rows, which becomes a null
                    // result; any ID found is converted to int.
                    int? res = (obj == null) ? (int?)null : Convert.ToInt32(obj);
                    return res;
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

        public int MailIsExist(string mailAddresss, int? oldID)
        {
            // With oldID, the row being edited is left out of the count: saving record 5 with its
            // own unchanged address gives 0, while a second row holding that address gives 1.
            // Without oldID, as for a new mailbox, every matching row counts.
            string sql = (oldID.HasValue)
                ? "select count(0) from CRM_ExMailSetting where EmailAddress =@EmailAddress And Id<>@oldID"
                : "select count(0) from CRM_ExMailSetting where EmailAddress =@EmailAddress";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmailAddress", DbType.String, mailAddresss);
                    if (oldID.HasValue)
                    {
                        // The parameter is added only when the chosen query text references
                        // @oldID, under the same HasValue test as above.
                        DbInstance.AddInParameter(dbCommand, "oldID", DbType.Int32, oldID);
                    }

                    // count(0) always returns one row, so the scalar is not null here; the method
                    // returns the number of clashes, and any positive value means the address is
                    // taken.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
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
        /// Runs the same check as MailIsExist against the UserName column instead of the address,
        /// with oldID excluding the edited row in the same way.
        /// </summary>
        public int NameExist(string name, int? oldID)
        {
            string sql = (oldID.HasValue)
                ? "select count(0) from CRM_ExMailSetting where UserName =@UserName And Id<>@oldID"
                : "select count(0) from CRM_ExMailSetting where UserName =@UserName";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "UserName", DbType.String, name);
                    if (oldID.HasValue)
                    {
                        DbInstance.AddInParameter(dbCommand, "oldID", DbType.Int32, oldID);
                    }

                    // A positive count means another mailbox already uses this user name; the
                    // caller decides whether that blocks the save.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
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
