/*
 * Reads and writes system template rows in CRM_SystemTemplet through the inherited DbInstance. It
 * lists templates by business object type and subtype, and it fetches one template by id or the
 * default template for a type and subtype pair. Inserts and updates go through stored procedures
 * that report an error code in an output parameter. Deletion also removes the custom form linked
 * to the template and that form's generated tables. Every method uses the same error handling:
 * custom exceptions pass through unchanged, and other failures are logged and rethrown as
 * ProgramException.
 */
using System;
using System.Linq;

using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;

using ZalvoLio.Common.Exception;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.ProductModules;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.PubBusiness.LogManage;

namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// Holds no fields of its own; each call builds, runs and disposes its own command, so calls
    /// need no set order.
    /// </summary>
    public class CRMSystemTemplateManagerDAL : CrmDalBase
    {
        
       
        #region 模版表操作
        /// <summary>
        /// 读取模版列表
        /// </summary>
        public DataTable SelectTemplateList(CrmBizObjectType CobjectType, string SubType)
        {
            try
            {
              
                            // Contract templates take a separate query. It joins the contract
                            // classification table so each row also carries a TempletTypeName, and
                            // it matches the literal 'Contract' instead of the mapped enum string.
                            if (CobjectType == CrmBizObjectType.Contract)
                            {
                                string _sql = string.Empty;
                                _sql = @"select a.*,b.name as 'TempletTypeName' from CRM_SystemTemplet 
                                        a left join CRM_ContractClassfication1 b on a.subtype = b.ID 
                                        where cobjectType ='Contract' ";
                                // Here an empty or whitespace SubType means no subtype filter, so
                                // "" and "  " both return every contract template.
                                if (!string.IsNullOrWhiteSpace(SubType))
                                {
                                    _sql += " and a.subtype = @SubType";
                                }
                               using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(_sql))
                                {
                                    // The parameter is added under the same test that appended the
                                    // @SubType placeholder, so the SQL text and the parameter list
                                    // always agree.
                                    if (!string.IsNullOrWhiteSpace(SubType))
                                    {
                                        DbInstance.AddInParameter(dbCommand, "SubType", DbType.AnsiString, SubType);
                                    }
                                    // The contract query has no ORDER BY, so its row order is left
                                    // to the database, unlike the SortOrder-ordered branches
                                    // below.
                                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                                }
                                    
                            }
                            // Outside the contract branch only null skips the subtype filter. An
                            // empty string goes to the else branch and matches just the rows whose
                            // SubType is '', so for example a type with SubType "" returns no rows
                            // whose SubType is NULL.
                            if (SubType == null)
                            {
                                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("SELECT * FROM dbo.CRM_SystemTemplet where CobjectType=@CobjectType ORDER BY SortOrder ASC"))
                                {


                                    // ToDBString turns the enum into the text stored in the
                                    // CobjectType column, so the filter compares strings.
                                    DbInstance.AddInParameter(dbCommand, "CobjectType", DbType.AnsiString, ZalvoLio.Model.CrmBizObjectTypeDBMap.ToDBString(CobjectType));

                                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                                }
                            }
                            else
                            {
                                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("SELECT * FROM dbo.CRM_SystemTemplet where CobjectType=@CobjectType and SubType=@SubType ORDER BY SortOrder ASC"))
                                {                                    
                                    DbInstance.AddInParameter(dbCommand, "CobjectType", DbType.AnsiString, ZalvoLio.Model.CrmBizObjectTypeDBMap.ToDBString(CobjectType));
                                    DbInstance.AddInParameter(dbCommand, "SubType", DbType.AnsiString, SubType);
                                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                                }
                            }                        
                            

                   
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dalEx)
            {
                // Database failures are logged with the data-access message plus the full
                // exception text, then rethrown as ProgramException carrying only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dalEx));
                throw new ProgramException(dalEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing result table, is logged with the
                // unknown-error message and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 读取模版信息
        /// </summary>
        public virtual DataRow SelectTemplate(int templateId)
        {
            try
            {
                // templateId is an int, so string.Format can only insert its decimal digits into
                // the WHERE clause.
                string strSql = string.Format(@"SELECT *
                                            FROM    dbo.CRM_SystemTemplet  WHERE   TempletID = {0}", templateId);
                DataTable dt = DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
                // Returns null when no row has that TempletID. Otherwise it returns the first row
                // of the result.
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dalEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dalEx));
                throw new ProgramException(dalEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除模版
        /// </summary>
        public virtual void DeleteTemplate(int templateid)
        {
            try
            {
                // A single T-SQL batch first removes the custom form tied to the template, then
                // the template row. If a CRM_CustomHtml row references the template, its ID names
                // two generated tables; for FormID 12 these are CRM_CustomTable12 and
                // CRM_CustomTableDetail12. Each table is dropped only if it exists as a user
                // table. The field config rows whose ConfigType converts to 12 and the form row
                // itself are deleted next. The template row is deleted whether or not a form
                // existed.
                string strSql = string.Format(@"
                                            --删除表单
                                            IF EXISTS(SELECT 1 FROM CRM_CustomHtml WHERE CoTemplateID={0})
                                            BEGIN

                                                DECLARE @FormID INT,@tname sysname;
                                                SELECT @FormID=ID FROM CRM_CustomHtml WHERE CoTemplateID={0};

                                                IF ISNULL(@FormID,-1)<>-1
                                                BEGIN
	                                                SET @tname='CRM_CustomTable'+CONVERT(VARCHAR(50),@FormID);

	                                                IF EXISTS(SELECT 1 FROM sysobjects WHERE id=OBJECT_ID(@tname) AND OBJECTPROPERTY(id,'IsUserTable') = 1)
		                                                EXEC ('DROP TABLE '+@tname);

	                                                SET @tname='CRM_CustomTableDetail'+CONVERT(VARCHAR(50),@FormID);
	                                                IF EXISTS(SELECT 1 FROM sysobjects WHERE id=OBJECT_ID(@tname) AND OBJECTPROPERTY(id,'IsUserTable') = 1)
		                                                EXEC ('DROP TABLE '+@tname);
		
	                                                DELETE dbo.CRM_CustomFieldConfig WHERE CONVERT(INT,ConfigType)=@FormID
	                                                DELETE CRM_CustomHtml WHERE ID=@FormID;
                                                END

                                            END
                                            --删除模版
                                            DELETE dbo.CRM_SystemTemplet WHERE TempletID ={0};
                                            ", templateid);
                // ExecuteNonQuery sends the whole batch at once, so any earlier steps in the batch
                // have already run by the time a later statement fails.
                DbInstance.ExecuteNonQuery(CommandType.Text, strSql);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dalEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dalEx));
                throw new ProgramException(dalEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 插入模版
        /// </summary>
        public virtual int InsertTemplate(CRMSystemTemplateInfo template, out int error)
        {
            try
            {
        
                // Every template field is passed as a named input parameter to
                // spCRM_CreateCRMTemplate. The procedure sends back the new id and an error code
                // through the two output parameters.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CreateCRMTemplate"))
                {
                    DbInstance.AddInParameter(dbCommand, "@TempletName", DbType.String,template.Name);
                    DbInstance.AddInParameter(dbCommand, "@EnabledForm", DbType.Boolean, template.EnabledForm);
                    DbInstance.AddInParameter(dbCommand, "@CobjectType", DbType.String, template.CoObjectType);
                    DbInstance.AddInParameter(dbCommand, "@SubType", DbType.String, template.SubType);
                    DbInstance.AddInParameter(dbCommand, "@FlowID", DbType.Int32, template.FlowID);
                    DbInstance.AddInParameter(dbCommand, "@EnabledFlow", DbType.Boolean, template.EnabledFlow);
                    DbInstance.AddInParameter(dbCommand, "@isDefault", DbType.Boolean, template.isDefault);
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, template.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, template.Description);
                    DbInstance.AddInParameter(dbCommand, "@UseFormID", DbType.Int32, template.UseFormID);

                    // Output parameters are sized 4 bytes, the width of an Int32.
                    DbInstance.AddOutParameter(dbCommand, "@TemplateID", DbType.Int32, 4);

                    DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);
                    // error is assigned before the id is read. If the procedure leaves either
                    // output NULL, the int cast throws, and the general handler logs it and wraps
                    // it in ProgramException.
                    error = (int)DbInstance.GetParameterValue(dbCommand, "@Error");
                    // The return value is the id the stored procedure wrote to its output
                    // parameter.
                    return (int)DbInstance.GetParameterValue(dbCommand, "@TemplateId");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dalEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dalEx));
                throw new ProgramException(dalEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// Sends the edited template, identified by TempletID, to spCRM_UpdateCRMTemplate. No rows
        /// come back; the procedure's error code is returned through the error out parameter, and
        /// callers must check it themselves.
        /// </summary>
        public void UpdateTemplate(CRMSystemTemplateInfo template, out int error)
        {
            try
            {

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_UpdateCRMTemplate"))
                {
                    DbInstance.AddInParameter(dbCommand, "@TemplateID", DbType.Int32, template.TempletID);
                    DbInstance.AddInParameter(dbCommand, "@TempletName", DbType.String, template.Name);
                    DbInstance.AddInParameter(dbCommand, "@EnabledForm", DbType.Boolean, template.EnabledForm);
                    DbInstance.AddInParameter(dbCommand, "@CobjectType", DbType.String, template.CoObjectType);
                    DbInstance.AddInParameter(dbCommand, "@SubType", DbType.String, template.SubType);
                    DbInstance.AddInParameter(dbCommand, "@FlowID", DbType.Int32, template.FlowID);
                    DbInstance.AddInParameter(dbCommand, "@EnabledFlow", DbType.Boolean, template.EnabledFlow);
                    DbInstance.AddInParameter(dbCommand, "@isDefault", DbType.Boolean, template.isDefault);
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, template.Flag);
                    DbInstance.AddInParameter(dbCommand, "@UseFormID", DbType.Int32, template.UseFormID);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, template.Description);

                    DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);
                   
                    // The error out parameter is assigned on every normal return. On exceptions
                    // the method throws instead, so callers only read error after a successful
                    // call.
                    error = (int)DbInstance.GetParameterValue(dbCommand, "@Error");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dalEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dalEx));
                throw new ProgramException(dalEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 获取默认模版
        /// </summary>
        public virtual DataRow SelectDefaultTemplate(CrmBizObjectType CobjectType, string SubType)
        {
            try
            {
                // isnull on both sides makes a NULL SubType and an empty string match each other.
                // For example, a SubType of null finds a default template stored with SubType NULL
                // or ''. Everything after -- is an SQL comment, so no ordering decides which
                // matching isDefault=1 row TOP 1 returns.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("SELECT TOP 1 * FROM dbo.CRM_SystemTemplet where CobjectType=@CobjectType and isnull(SubType,'')=isnull(@SubType,'') and isDefault=1 -- ORDER BY isDefault DESC,TempletID ASC"))
                {
                    // The type is mapped through ToDBString, the same mapping SelectTemplateList
                    // uses for non-contract types.
                    DbInstance.AddInParameter(dbCommand, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CobjectType));
                    DbInstance.AddInParameter(dbCommand, "SubType", DbType.String, SubType);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Returns null when no default template exists for this type and subtype.
                    // Otherwise it returns the single TOP 1 row.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dalEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dalEx));
                throw new ProgramException(dalEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        #endregion
    }
}
