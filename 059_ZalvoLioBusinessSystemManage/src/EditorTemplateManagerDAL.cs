/*
 * Reads and writes content templates in CRM_Template. Listing goes through two stored procedures:
 * a keyword-filtered, paged list by type for the settings screen, and a list by type and current
 * user for the HTML editor. Lookup, delete, name check, insert and update by id use parameterized
 * SQL text. Insert and update store content together with its length, and the database sets the
 * create and modify times. Every method logs failures and wraps them in a ProgramException, except
 * application exceptions, which pass up unchanged.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;

using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.SystemManage
{
    public class EditorTemplateManagerDAL : CrmDalBase
    {
        public DataTable GetListByType(int TemplateType, string keyWords, int pageIndex)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_TemplateListForSettings"))
                {
                    // Null or whitespace-only keywords become an empty string; other keywords are
                    // passed through ReplaceSqlInjectChar before they are sent.
                    DbInstance.AddInParameter(dbCommand, "@chvKeyWords", DbType.String, string.IsNullOrWhiteSpace(keyWords) ? string.Empty : keyWords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@TemplateType", DbType.Int32, TemplateType);
                    // pageIndex is passed to @PaegNo as it is, with no range check here.
                    DbInstance.AddInParameter(dbCommand, "@PaegNo", DbType.Int32, pageIndex);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        /// <summary>
        /// 根据模板类型取模板列表
        /// </summary>
        /// <param name="TemplateType">0：邮件模板，1：系统公告模板，2：待办事宜通知，3：操作回执，4：报价单页头，5：报价单页脚</param>
        public DataTable SelectTemplateListForHtmlEditor(ContentTemplateType TemplateType, string curUserTypeId)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_TemplateList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, curUserTypeId);
                    // The enum is sent as its integer value, so its numbering must match the codes
                    // the stored procedure expects; the current user's TypeID is sent as
                    // @EmployeeTypeID.
                    DbInstance.AddInParameter(dbCommand, "@TemplateType", DbType.Int32, (int)TemplateType);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }               
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }
        public DataTable GetById(int id)
        {
            try
            {
                // An id with no template gives an empty table rather than an exception.
                string sql = @"select * from CRM_Template where id=@id";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }
        public void RemoveById(int id)
        {
            try
            {
                // Deleting an id that does not exist affects no rows and raises no error.
                string sql = @"delete from CRM_Template where id=@id";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                DbInstance.ExecuteNonQuery(dbCommand);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }
        public bool IsExists(string name)
        {
            try
            {
                // Compares subject with the given name for templates of every type; any matching
                // row returns true.
                string sql = @"select * from crm_template where subject=@subject";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(dbCommand, "@subject", DbType.String, name);
                if (DbInstance.ExecuteDataSet(dbCommand).Tables[0].Rows.Count > 0) return true;
                else return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }
        public void Add(ContentTemplateDetail model)
        {
            try
            {
                // CreateDate is set from the database server's clock by GETDATE(), not from the
                // caller.
                string sql = @"insert into crm_template (subject,content,contentLen,templateType,CreatorTypeID,CreateDate) 
                        values (@subject,@content,@contentLen,@templateType,@CreatorTypeID,GETDATE())";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, model.ID);
                DbInstance.AddInParameter(dbCommand, "@subject", DbType.String, model.Name);
                // Null or empty content is stored as an empty string with length 0; otherwise
                // contentLen is the string's Length, so "Hello" gives 5.
                DbInstance.AddInParameter(dbCommand, "@content", DbType.String, string.IsNullOrEmpty(model.Content) ? "" : model.Content);
                DbInstance.AddInParameter(dbCommand, "@contentLen", DbType.Int32, string.IsNullOrEmpty(model.Content) ? 0 : model.Content.Length);
                DbInstance.AddInParameter(dbCommand, "@templateType", DbType.Int32, model.TemplateType);
                DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, model.CreatorTypeID);
                DbInstance.ExecuteNonQuery(dbCommand);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }
        public void Update(ContentTemplateDetail model)
        {
            try
            {
                // Changes only the subject, content, content length, editor and ModifyDate of the
                // template with this id; templateType, the creator and CreateDate keep their
                // stored values.
                string sql = @"update crm_template set subject=@subject,content=@content,contentLen=@contentLen,EditorTypeID=@EditorTypeID,ModifyDate=GETDATE() where id=@id";
                DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, model.ID);
                DbInstance.AddInParameter(dbCommand, "@subject", DbType.String, model.Name);
                // Content follows the same empty-string and length rule as Add, so contentLen
                // always matches the stored content.
                DbInstance.AddInParameter(dbCommand, "@content", DbType.String, string.IsNullOrEmpty(model.Content) ? "" : model.Content);
                DbInstance.AddInParameter(dbCommand, "@contentLen", DbType.Int32, string.IsNullOrEmpty(model.Content) ? 0 : model.Content.Length);
                DbInstance.AddInParameter(dbCommand, "@EditorTypeID", DbType.String, model.EditorTypeID);
                DbInstance.ExecuteNonQuery(dbCommand);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }
    }
}
