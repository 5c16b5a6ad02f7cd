/*
 * Data access for the CRM_EmailSign table: each method builds a parameterized SQL command through
 * DbInstance, runs it, and returns either the first table of the result, a yes/no answer, or
 * nothing. Reads come back as raw DataTables that MailSignManager turns into MailSign objects,
 * while writes take a MailSign directly. Each method repeats one error order: a CrmCustomException
 * is rethrown as is, a DbException is logged with the data-access text, and any other exception is
 * logged with the unknown-error text, both rewrapped as ProgramException carrying only the
 * message.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.Email
{
    public class MailSignManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 根据邮箱账号表的主键查找所属邮箱签名
        /// </summary>
        /// <param name="emailSettingId">邮箱账号表的主键</param>
        /// <returns>该邮箱下所属签名列表</returns>
        public DataTable SelectByEmailSettingId(int emailSettingId)
        {
            // Only four columns are read, sorted by isdefault descending so a default signature
            // (1) lists ahead of non-defaults; no secondary order is given, so the order among the
            // rest is left to the database.
            String strSql = @"SELECT ID,Name,isdefault,content FROM CRM_EmailSign WHERE EmailSettingId=@EmailSettingId order by isdefault desc";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@EmailSettingId", DbType.Int32, emailSettingId);
                    // Tables[0] is the single result set; an account with no signatures gives an
                    // empty table, not null.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                // This catch must come before the Exception catch, because C# rejects a more
                // specific catch placed after a general one; it lets database errors log the
                // data-access text.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据主键查找邮件签名
        /// </summary>
        /// <param name="id">邮件签名主键</param>
        /// <returns>签名详情表</returns>
        public DataTable SelectSignName(int id)
        {
            // Unlike SelectByEmailSettingId this reads every column of the row, which GetEmailSign
            // passes to MailSign's constructor.
            String sql = @"SELECT * FROM CRM_EmailSign WHERE Id=@id";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断是否存在同名签名
        /// </summary>
        /// <param name="name">签名名称</param>
        /// <param name="emailSettingId">邮箱账号主键</param>
        /// <param name="signId">签名主键</param>
        /// <returns></returns>
        public bool SelectSignNameExist(string name, int emailSettingId, int signId = 0)
        {
            try
            {
                // A row counts as a clash when it has the same name under the same mailbox and a
                // different ID; the ID test lets an edit skip its own row.
                String sql = @"select 1 from dbo.CRM_EmailSign where name=@name and EmailSettingId=@EmailSettingId and ID<>@ID";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The name is trimmed before comparison, so " Work " is checked as "Work"; a
                    // null name throws NullReferenceException here, which the last catch logs and
                    // rewraps.
                    this.DbInstance.AddInParameter(dbCommand, "@name", DbType.String, name.Trim());
                    this.DbInstance.AddInParameter(dbCommand, "@EmailSettingId", DbType.Int32, emailSettingId);
                    this.DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, signId);
                    DataTable dtResult = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Any returned row means the name is taken; only the row count matters, so the
                    // query selects a constant 1.
                    return dtResult.Rows.Count > 0;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 添加签名
        /// </summary>
        /// <param name="o">签名实体</param>
        public void InsertSignName(MailSign o)
        {
            // IsDefault is written straight from the entity; unlike UpdateDeFault, inserting with
            // IsDefault true does not clear the flag on the mailbox's other signatures.
            String sql = @"insert into CRM_EmailSign( EmailSettingId,Name,Content,Contentlen,IsDefault ) values(@EmailSettingId,@name,@content,@len,@isDefault) ";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@EmailSettingId", DbType.Int32, o.EmailSettingId);
                    this.DbInstance.AddInParameter(dbCommand, "@name", DbType.String, o.Name);
                    this.DbInstance.AddInParameter(dbCommand, "@content", DbType.String, o.Content);
                    // Contentlen is stored from ContentLen as given; it is not computed from
                    // Content here.
                    this.DbInstance.AddInParameter(dbCommand, "@len", DbType.Int32, o.ContentLen);
                    this.DbInstance.AddInParameter(dbCommand, "@isDefault", DbType.Boolean, o.IsDefault);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 编辑签名
        /// </summary>
        /// <param name="o">签名实体</param>
        public void UpdateSignName(MailSign o)
        {
            // EmailSettingId and IsDefault are left as they are, so an edit cannot move a
            // signature to another mailbox or change which one is default.
            String sql = @"update CRM_EmailSign set Name=@name,Content=@content,Contentlen=@len  where Id =@id ";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Rows are matched by o.ID alone; an ID with no row updates nothing and raises
                    // no error, because the affected-row count is not read.
                    this.DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, o.ID);
                    this.DbInstance.AddInParameter(dbCommand, "@name", DbType.String, o.Name);
                    this.DbInstance.AddInParameter(dbCommand, "@content", DbType.String, o.Content);
                    this.DbInstance.AddInParameter(dbCommand, "@len", DbType.Int32, o.ContentLen);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 默认签名设置
        /// </summary>
        /// <param name="mailId">邮箱账号ID</param>
        /// <param name="id">签名ID</param>
        public void UpdateDeFault(int mailId, int id)
        {
            // Two statements run in one command: first every signature of the mailbox is set to
            // non-default, then the chosen one is set to default; reversing them would clear the
            // flag just set. Example: mailbox 5 with signatures 10 (default) and 11, called with
            // id 11, ends with 10 = 0 and 11 = 1.
            String sql = @"update CRM_EmailSign set isDefault =0 where EmailSettingId=@mailId;  update CRM_EmailSign set IsDefault=1  where Id =@id ";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Parameters are bound by name, so the order they are added in need not follow
                    // their order in the SQL text.
                    this.DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                    this.DbInstance.AddInParameter(dbCommand, "@mailid", DbType.Int32, mailId);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除签名
        /// </summary>
        /// <param name="mailId">邮箱账号ID</param>
        /// <param name="id">签名ID</param>
        public void DeleteSignName(int mailId, int id)
        {
            // Matching on both EmailSettingId and Id deletes a signature only within the named
            // mailbox; the row count from ExecuteNonQuery is discarded, so deleting zero rows is
            // silent.
            String sql = @"Delete from  CRM_EmailSign where EmailSettingId=@mailId and Id =@id  ";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                    this.DbInstance.AddInParameter(dbCommand, "@mailid", DbType.Int32, mailId);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
