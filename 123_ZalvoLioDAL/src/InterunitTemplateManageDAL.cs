/*
 * Reads and maintains interunit templates in CRM_InterunitTemplet, along with the rows tied to
 * each template in CRM_SystemParameter, CRM_ConstDefineCusSetting and the classification and
 * custom-form tables. Each method builds one SQL batch or stored-procedure command through the
 * inherited DbInstance and runs it. It returns a DataTable, a single DataRow, a new id, a flag or
 * nothing. Every method handles errors the same way: CrmCustomException passes through untouched,
 * while DbException and any other exception are written to the inherited Logger and rethrown as
 * ProgramException. Per-template system parameters are keyed by a name prefix followed by the
 * template id, and SelectTemplate, UpdateFieldValidateSetting and DeleteTemplate must build that
 * key the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 单位模板维护DAL
    /// </summary>
    public class InterunitTemplateManageDAL : CrmDalBase
    {
        /// <summary>
        /// 查询单位模板列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectTemplateList()
        {
            try
            {
                // Rows come back in ascending SortOrder; templates that share a SortOrder value
                // have no defined order relative to each other.
                string sql = "SELECT TempletID,TempletName,SortOrder FROM dbo.CRM_InterunitTemplet\r\n" +
"                        ORDER BY SortOrder ASC;";

                // The batch holds a single SELECT, so only the first table of the returned DataSet
                // is read.
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];

            }
            catch (CrmCustomException)
            {
                // Rethrown as-is so an error that is already classified is neither logged again
                // nor wrapped; this catch sits ahead of the Exception catch so it is matched
                // first.
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                // The log entry gets the full exception text from ToString, including the stack
                // trace, but the thrown ProgramException keeps only the message, so the stack
                // detail survives only in the log.
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 按模板ID查询模板信息
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public DataRow SelectTemplate(int templateId)
        {
            try
            {
                // The id is an int formatted into the text. The LEFT JOIN keeps the template row
                // even when no parameter row exists, in which case HasValidateRequirementFields is
                // DBNull. For example, template 7 joins the parameter named
                // InterunitValidateChoose7.
                string sql = string.Format("SELECT  a.TempletID ,\r\n" +
"                                                    a.TempletName ,\r\n" +
"                                                    a.SortOrder ,\r\n" +
"                                                    a.EnabledForm,\r\n" +
"                                                    b.Value as HasValidateRequirementFields\r\n" +
"                                            FROM    dbo.CRM_InterunitTemplet AS a\r\n" +
"                                                    LEFT JOIN dbo.CRM_SystemParameter AS b ON b.[Parameter] = 'InterunitValidateChoose'\r\n" +
"                                                                                              + CONVERT(VARCHAR(50), a.TempletID)\r\n" +
"                                            WHERE   a.TempletID = {0}", templateId);

                DataTable dt = this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];

                // Returns null when no template has this id, so callers must check for null. If
                // several parameter rows share the joined name, the join yields several rows and
                // only the first is returned.
                if (dt.Rows.Count > 0) 
                {
                    return dt.Rows[0];
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询校验需求字段
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public DataTable SelectValidateRequirementFields(int templateId)
        {
            try
            {
                // Returns every column of this template's setting rows whose CoTableField is one
                // of eleven fixed field names, in ID order. Whether the 'Interunit' literal here
                // matches the same rows as the lowercase 'interunit' in the other queries depends
                // on the column's collation.
                string sql = "SELECT  *\r\n" +
"                                FROM    CRM_ConstDefineCusSetting\r\n" +
"                                WHERE   CoObject = 'Interunit'\r\n" +
"                                        AND CoTempletID = @CoTempletID\r\n" +
"                                        AND CoTableField IN ( 'Name', 'Telephone', 'Fax', 'Email', 'Field1',\r\n" +
"                                                              'Field2', 'Field3', 'Field4', 'Field5', 'Field6','MobilePhone' )\r\n" +
"                                ORDER BY ID ASC;";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The template id is passed as a typed Int32 parameter rather than formatted
                    // into the SQL text.
                    this.DbInstance.AddInParameter(cmd, "@CoTempletID", DbType.Int32, templateId);

                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询批量添加字段可定义的扩展资料标签
        /// </summary>
        /// <param name="templateid"></param>
        /// <returns></returns>
        public DataTable SelectBtchAddFields(int templateid)
        {
            try
            {

                // Unions two sets. The first is this template's three interunit tags. The second
                // is six linkman tags, which are not filtered by template, so matching linkman
                // rows from every template are included. UNION drops duplicate name/value pairs,
                // so a linkman tag with the same value in several templates appears once, while
                // different values under one tag name appear as separate rows. There is no ORDER
                // BY, so row order is not defined.
                string sql = "SELECT  TagObjectName ,\r\n" +
"                                        TagObjectValue\r\n" +
"                                FROM    dbo.CRM_ConstDefineCusSetting\r\n" +
"                                WHERE   CoObject = 'interunit'\r\n" +
"                                        AND CoTempletID = @CoTempletID\r\n" +
"                                        AND TagObjectName IN ( 'TAG_INTERUNIT_SERIALNUMBER',\r\n" +
"                                                               'TAG_INTERUNIT_NAME', 'TAG_INTERUNIT_TELEPHONE' )\r\n" +
"                                UNION\r\n" +
"                                SELECT  TagObjectName ,\r\n" +
"                                        TagObjectValue\r\n" +
"                                FROM    dbo.CRM_ConstDefineCusSetting\r\n" +
"                                WHERE   CoObject = 'Linkman'\r\n" +
"                                        AND TagObjectName IN ( 'TAG_LINKMAN_NAME', 'TAG_LINKMAN_SEX',\r\n" +
"                                                               'TAG_LINKMAN_JOB', 'TAG_LINKMAN_OFFICEPHONE',\r\n" +
"                                                               'TAG_LINKMAN_MOBILEPHONE',\r\n" +
"                                                               'TAG_LINKMAN_PERSONEMAIL' );";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Only the interunit half of the UNION refers to @CoTempletID; the linkman
                    // half ignores it.
                    this.DbInstance.AddInParameter(cmd, "@CoTempletID", DbType.Int32, templateid);

                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="templateid"></param>
        public void DeleteTemplate(int templateid)
        {
            try
            {
                // The statement order matters. Styles that use this template are first repointed
                // to template 1, so they are left referring to an existing template. The seven
                // classification tables listed are cleared next. The tree rows are then deleted
                // through a join on CRM_ConstDefineCusSetting, so that step has to run before
                // those setting rows are deleted a few statements later.
                string sql = string.Format("UPDATE dbo.CRM_InterunitStyle SET UsetempletID=1\r\n" +
"                                            WHERE UsetempletID ={0};\r\n" +
"                                            \r\n" +
"                                            DELETE  dbo.CRM_InterunitClassification1 WHERE CoTempletID ={0};\r\n" +
"                                            DELETE  dbo.CRM_InterunitClassification2 WHERE CoTempletID ={0};\r\n" +
"                                            DELETE  dbo.CRM_InterunitClassification3 WHERE CoTempletID ={0};\r\n" +
"                                            DELETE  dbo.CRM_InterunitClassification4 WHERE CoTempletID ={0};\r\n" +
"                                            DELETE  dbo.CRM_InterunitClassification6 WHERE CoTempletID ={0};\r\n" +
"                                            DELETE  dbo.CRM_InterunitClassification7 WHERE CoTempletID ={0};\r\n" +
"                                            DELETE  dbo.CRM_InterunitClassification8 WHERE CoTempletID ={0};\r\n\r\n" +
"                                            DELETE dbo.CRM_ExpanTableForTree\r\n" +
"                                            FROM dbo.CRM_ExpanTableForTree AS a \r\n" +
"                                            INNER JOIN dbo.CRM_ConstDefineCusSetting AS b ON a.CoTempletID=b.CoTempletID AND a.CustomConfigID=b.ID\r\n" +
"                                            WHERE b.TagObjectName IN('扩展资料20','扩展资料21') AND b.CoTempletID ={0};\r\n\r\n" +
"                                            DELETE dbo.CRM_CustomConfig WHERE CoTempletID ={0} AND ConfigType='interunit';\r\n" +
"                                            DELETE dbo.CRM_ConstDefineCusSetting WHERE CoObject='interunit' AND CoTempletID ={0};\r\n" +
"                                            \r\n" +
"                                            DECLARE @FormID INT,@tname sysname;\r\n" +
"                                            SELECT @FormID=ID FROM CRM_CustomHtml WHERE FieldType=19 AND CoTemplateID={0};\r\n" +
"                                            IF ISNULL(@FormID,-1)<>-1\r\n" +
"                                            BEGIN\r\n" +
"	                                            SET @tname='CRM_CustomTable'+CONVERT(VARCHAR(50),@FormID);\r\n" +
"\r\n" +
"	                                            IF EXISTS(SELECT 1 FROM sysobjects WHERE id=OBJECT_ID(@tname) AND OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n" +
"		                                            EXEC ('DROP TABLE '+@tname);\r\n" +
"\r\n" +
"	                                            SET @tname='CRM_CustomTableDetail'+CONVERT(VARCHAR(50),@FormID);\r\n" +
"	                                            IF EXISTS(SELECT 1 FROM sysobjects WHERE id=OBJECT_ID(@tname) AND OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n" +
"		                                            EXEC ('DROP TABLE '+@tname);\r\n" +
"		\r\n" +
"	                                            DELETE dbo.CRM_CustomConfigNew WHERE CONVERT(INT,ConfigType)=@FormID\r\n" +
"	                                            DELETE CRM_CustomHtml WHERE ID=@FormID;\r\n" +
"                                            END\r\n\r\n" +
"                                            DELETE dbo.CRM_InterunitTemplet WHERE TempletID ={0};\r\n" +
"                                            \r\n" +
"                                            DELETE CRM_SystemParameter WHERE [Parameter] IN('InterunitOutPut{0}','InterunitValidateChoose{0}');\r\n" +
"                                            \r\n" +
"                                            ", templateid);

                // Inside the batch, the custom form is found as the CRM_CustomHtml row with
                // FieldType 19 for this template. If none matches, @FormID stays NULL and that
                // block is skipped. If several match, the SELECT assignment keeps only one id. The
                // batch contains no BEGIN TRANSACTION, so a failure partway leaves the earlier
                // statements applied unless the connection is already inside a transaction.
                this.DbInstance.ExecuteNonQuery(CommandType.Text, sql);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入单位模板
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns></returns>
        public int InsertTemplate(string templateName)
        {
            try
            {
                // The stored procedure creates the template and returns the new id through the
                // @TemplateId output parameter.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_CreateCustomerTemplate"))
                {
                    this.DbInstance.AddInParameter(cmd, "@TemplateName", DbType.String, templateName);
                    // New templates always start with EnabledForm false; UpdateTemplate is the
                    // method here that changes it.
                    this.DbInstance.AddInParameter(cmd, "@EnabledForm", DbType.Boolean, false);
                    // A size of 4 bytes matches the Int32 output.
                    this.DbInstance.AddOutParameter(cmd, "@TemplateId", DbType.Int32, 4);

                    this.DbInstance.ExecuteNonQuery(cmd);

                    // If the procedure leaves the output as DBNull, this cast throws
                    // InvalidCastException, which the general catch below turns into
                    // ProgramException.
                    return (int)this.DbInstance.GetParameterValue(cmd, "@TemplateId");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新模板
        /// </summary>
        /// <param name="template"></param>
        /// <param name="fields"></param>
        public void UpdateTemplate(CustomerTemplateInfo template, List<ConstDefineCustomSettingInfo> fields)
        {
            try
            {
                // Only the name and EnabledForm are written; SortOrder keeps its stored value.
                string sql = "UPDATE dbo.CRM_InterunitTemplet SET TempletName=@TemplateName ,EnabledForm=@EnabledForm WHERE TempletID=@TemplateId;";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Values are bound as typed parameters, so a name containing quotes is stored
                    // literally.
                    this.DbInstance.AddInParameter(cmd, "@TemplateName", DbType.String, template.Name);
                    this.DbInstance.AddInParameter(cmd, "@EnabledForm", DbType.Boolean, template.EnabledForm);
                    this.DbInstance.AddInParameter(cmd, "@TemplateId", DbType.Int32, template.TempletID);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新字段校验设置
        /// </summary>
        /// <param name="template"></param>
        /// <param name="nameValidateIsByFirstEnLetter"></param>
        public void UpdateFieldValidateSetting(CustomerTemplateInfo template, bool nameValidateIsByFirstEnLetter)
        {
            try
            {
                // Two UPDATEs and no INSERT. If either parameter row does not exist, nothing is
                // written for it and no error is raised. The first statement has no template id in
                // its key, so the setting it writes applies to every template, not just this one.
                string sql = "\r\n" +
"                            UPDATE dbo.CRM_SystemParameter\r\n" +
"                            SET Value=@IsPy \r\n" +
"                            WHERE [Parameter]='InterunitValidateSelectIsPy'\r\n\r\n" +
"                            UPDATE dbo.CRM_SystemParameter\r\n" +
"                            SET Value=@ValidateChoose \r\n" +
"                            WHERE [Parameter]='InterunitValidateChoose' + CONVERT(VARCHAR(50), @TemplateId)\r\n" +
"                            ";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The flag is stored as the text "1" or "0", because the Value column is
                    // written as a string here.
                    this.DbInstance.AddInParameter(cmd, "@IsPy", DbType.String, nameValidateIsByFirstEnLetter ? "1" : "0");
                    // Stores the property's text as produced by string.Format. SelectTemplate
                    // reads this same parameter back as HasValidateRequirementFields, so the two
                    // methods must agree on the format.
                    this.DbInstance.AddInParameter(cmd, "@ValidateChoose", DbType.String, string.Format("{0}", template.HasValidateRequirementFields));
                    this.DbInstance.AddInParameter(cmd, "@TemplateId", DbType.Int32, template.TempletID);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询模板是否已存在
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public bool IsExist(string templateName, int? templateId=null)
        {
            try
            {
                // Matches the name exactly, subject to the column's collation.
                string sql = "SELECT 1 FROM dbo.CRM_InterunitTemplet WHERE TempletName=@TemplateName";

                if (templateId.HasValue)
                {
                    // When an id is supplied, that template is left out of the search, so renaming
                    // a template to its current name does not count as a clash.
                    sql += " AND TempletID<>@TemplateID";
                }

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@TemplateName", DbType.String, templateName);
                    this.DbInstance.AddInParameter(cmd, "@TemplateID", DbType.Int32, templateId);

                    object obj = this.DbInstance.ExecuteScalar(cmd);

                    // ExecuteScalar yields null when no row matches and 1 when any row does. For
                    // example, if template 3 is named "A", then IsExist("A", 3) returns false
                    // while IsExist("A") returns true.
                    return obj != null;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
