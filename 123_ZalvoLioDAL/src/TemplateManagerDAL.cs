/*
 * Reads and maintains content templates in CRM_Template, keyed by ID and grouped by an integer
 * TemplateType taken from the ContentTemplateType enum. Lookups return the first table of
 * ExecuteDataSet directly. Add and Update keep the ContentLen column in step with the stored
 * Content, and IsExists reports whether a subject is already used. Every method lets
 * CrmCustomException pass through unchanged; database and other exceptions are logged with a
 * localized prefix and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
namespace ZalvoLio.DAL
{
    public class TemplateManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns every template of one type, highest ID first. The enum is sent as its integer
        /// value.
        /// </summary>
        public DataTable GetListByType(ContentTemplateType TemplateType)
        {
            try
            {
                string sqlCommand = "select * from CRM_Template where TemplateType=@TemplateType Order By ID DESC";
                DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand);
                DbInstance.AddInParameter(cmd, "@TemplateType", DbType.Int32, (int)TemplateType);
                return DbInstance.ExecuteDataSet(cmd).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 通过类型选择模板列表、作用于HTML编辑器
        /// </summary>
        /// <param name="TemplateType"></param>
        /// <returns></returns>
        public DataTable SelectTemplateListForHtmlEditor(ContentTemplateType TemplateType)
        {
            try
            {
                // Also returns the type-0 templates, and selects the content length but not the
                // content itself. Sorting by TemplateType descending puts the requested type ahead
                // of type 0 when its value is above 0. For example, for type 3 all type-3 rows
                // come first, then the type-0 rows, each group in ascending ID order.
                string sqlCommand = "select ID,Subject,ContentLen,TemplateType from CRM_Template where TemplateType=@TemplateType OR TemplateType=0 order by TemplateType desc,ID";
                DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand);
                DbInstance.AddInParameter(cmd, "@TemplateType", DbType.Int32, (int)TemplateType);
                return DbInstance.ExecuteDataSet(cmd).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        public DataTable GetById(int id)
        {
            try
            {
                // Returns an empty table when no row has this ID.
                string sqlCommand = "select * from CRM_Template where id=@id";
                DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand);
                DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                return DbInstance.ExecuteDataSet(cmd).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        public void RemoveById(int id)
        {
            try
            {
                // Deleting an ID that does not exist affects no rows and raises no error.
                string sqlCommand = "delete from CRM_Template where id=@id";
                DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand);
                DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                DbInstance.ExecuteNonQuery(cmd);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        public bool IsExists(string name)
        {
            try
            {
                // Looks for an exact subject match. Every matching row is loaded only to be
                // counted, and any count above 0 gives true.
                string sqlCommand = "select * from crm_template where subject=@subject";
                DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand);
                DbInstance.AddInParameter(cmd, "@subject", DbType.String, name);
                int result=DbInstance.ExecuteDataSet(cmd).Tables[0].Rows.Count;
                return result>0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        public void Add(ContentTemplateDetail model)
        {
            try
            {
                string sqlCommand = @"insert into crm_template (subject,content,contentLen,templateType) 
                        values (@subject,@content,@contentLen,@templateType)";
                DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand);
                DbInstance.AddInParameter(cmd, "@id", DbType.Int32, model.ID);
                DbInstance.AddInParameter(cmd, "@subject", DbType.String, model.Name);
                // A null or empty Content is stored as an empty string with ContentLen 0.
                // Otherwise ContentLen is Content.Length, the number of UTF-16 chars; for example
                // "abc" gives 3.
                DbInstance.AddInParameter(cmd, "@content", DbType.String, string.IsNullOrEmpty(model.Content) ? "" : model.Content);
                DbInstance.AddInParameter(cmd, "@contentLen", DbType.Int32, string.IsNullOrEmpty(model.Content) ? 0 : model.Content.Length);
                // TemplateType is written only on insert, because Update does not set it.
                DbInstance.AddInParameter(cmd, "@templateType", DbType.Int32, model.TemplateType);
                DbInstance.ExecuteNonQuery(cmd);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        public void Update(ContentTemplateDetail model)
        {
            try
            {
                // Changes subject, content and content length for the row with model.ID;
                // TemplateType keeps its stored value.
                string sqlCommand = @"update crm_template set subject=@subject,content=@content,contentLen=@contentLen where id=@id";
                DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCommand);
                DbInstance.AddInParameter(cmd, "@id", DbType.Int32, model.ID);
                DbInstance.AddInParameter(cmd, "@subject", DbType.String, model.Name);
                // Handles empty content the same way as Add, so ContentLen always matches what is
                // stored in content.
                DbInstance.AddInParameter(cmd, "@content", DbType.String, string.IsNullOrEmpty(model.Content) ? "" : model.Content);
                DbInstance.AddInParameter(cmd, "@contentLen", DbType.Int32, string.IsNullOrEmpty(model.Content) ? 0 : model.Content.Length);
                DbInstance.ExecuteNonQuery(cmd);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
