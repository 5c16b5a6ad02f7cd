/*
 * Database work for salary bill templates, built on CRMSystemTemplateManagerDAL. It renames
 * templates and deletes them along with their custom HTML and field settings. It also registers a
 * template's form through a stored procedure, copies field settings from another template, and
 * lists templates by name keyword. Creating a template needs a fixed order: the template row must
 * exist first, then InsertTemplateFormRecord returns the form ID, and only then can
 * InsertTemplateFields copy fields under that template and form. Custom errors are rethrown;
 * others are logged and wrapped in ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 工资单模板Dal层
    /// </summary>
    public class SalaryBillTemplateDAL : CRMSystemTemplateManagerDAL
    {
        /// <summary>
        /// 修改工资单模板
        /// </summary>
        /// <param name="template"></param>
        public void UpdateSalaryBillTemplate(CRMSystemTemplateInfo template)
        {
            try
            {
                // Only the name and description change; TempletID selects the row and no other
                // column is touched.
                string sql = "UPDATE dbo.CRM_SystemTemplet SET TempletName = @TempletName,[Description] = @Description WHERE TempletID = @TempletID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "TempletName", DbType.String, template.Name);
                    DbInstance.AddInParameter(cmd, "Description", DbType.String, template.Description);
                    DbInstance.AddInParameter(cmd, "TempletID", DbType.Int32, template.TempletID);
                    // The affected-row count is discarded, so an ID that matches no row ends
                    // without any signal.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除工资单模板
        /// </summary>
        /// <param name="templateId"></param>
        public void RemoveSalaryBillTemplate(int templateId)
        {
            try
            {
                // Three deletes run as one batch: the template row, its custom HTML entries with
                // FieldType 29, and its salary bill field settings. templateId is an int, so
                // formatting it into the text yields only digits.
                string sql = string.Format(@"DELETE FROM CRM_SystemTemplet WHERE TempletID ={0}; 
                                      DELETE FROM CRM_CustomHtml WHERE FieldType = 29 AND CoTemplateID = {0}; 
                                      DELETE FROM CRM_ConstDefineCusSetting WHERE CoObject='SalaryBill' AND CoTempletID={0};
                                      ", templateId);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 插入工资单模板的表单记录
        /// </summary>
        /// <param name="template">模板</param>
        /// <returns>表单ID</returns>
        public int InsertTemplateFormRecord(CRMSystemTemplateInfo template)
        {
            try
            {
                // spCRM_AddOrEditForm receives the object type name, the template ID and the name,
                // and returns the form ID through an output parameter.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_AddOrEditForm"))
                {
                    DbInstance.AddInParameter(cmd, "coobject", DbType.String, template.CoObjectType.ToString());
                    DbInstance.AddInParameter(cmd, "templeteID", DbType.Int32, template.TempletID);
                    DbInstance.AddInParameter(cmd, "Name", DbType.String, template.Name);
                    // The output parameter is 4 bytes wide, the size of an Int32.
                    DbInstance.AddOutParameter(cmd, "formID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The output value is read only after ExecuteNonQuery has run; Convert.ToInt32
                    // throws if it comes back as DBNull.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "formID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据默认模板插入新建模板的字段记录
        /// </summary>
        /// <param name="templateId">新模板ID</param>
        /// <param name="formId">表单ID</param>
        /// <param name="defaultTemplateId">要复制的模板ID</param>
        public void InsertTemplateFields(int templateId, int formId, int defaultTemplateId)
        {
            try
            {
                // INSERT ... SELECT copies every salary bill field-setting row of
                // defaultTemplateId, keeping all columns, ID included, but setting CoTempletID to
                // templateId and FormID to formId. For example, with defaultTemplateId 1,
                // templateId 7 and formId 12, each row of template 1 is inserted again with
                // template 7 and form 12. The IDs are ints and the object name comes from
                // CrmBizObjectTypeDBMap, so no caller-supplied string enters the SQL text.
                string sql = string.Format(@"INSERT INTO dbo.CRM_ConstDefineCusSetting (ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, 
                                              IsShow, CanEdit, SortOrder, IsSecrecy, CoTempletID, isSysData, isShowInAdd, isAllowNull, Flag, IsDefault,
                                              ShowType, DefaultValueArray, isDetail, Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, 
                                              FormID, MaxLength, TablePrefix,IsCoCommodity,CoCommodityField) SELECT ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, IsShow, CanEdit, SortOrder, IsSecrecy, '{2}' as CoTempletID, isSysData, isShowInAdd, isAllowNull, Flag, IsDefault, ShowType, DefaultValueArray, isDetail, Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, '{3}' as FormID, MaxLength, TablePrefix,IsCoCommodity,CoCommodityField FROM dbo.CRM_ConstDefineCusSetting WHERE CoObject='{0}' AND CoTempletID={1};", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.SalaryBill), defaultTemplateId, templateId, formId);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工资单模板列表
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <returns></returns>
        public DataTable SelectTemplateList(string keyword)
        {
            try
            {
                // Only salary bill templates are returned, sorted by SortOrder ascending; SELECT *
                // provides every column that CRMSystemTemplateInfo reads.
                string sql = @"SELECT * FROM dbo.CRM_SystemTemplet where CobjectType=@CobjectType AND TempletName LIKE @keyword ORDER BY SortOrder ASC";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "CobjectType", DbType.AnsiString, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.SalaryBill));
                    // The keyword is wrapped in % for a contains match. An empty or null keyword
                    // gives %%, which matches every non-null name, and any % or _ inside the
                    // keyword acts as a wildcard.
                    DbInstance.AddInParameter(cmd, "keyword", DbType.String, string.Format("%{0}%", keyword));

                    // The first table of the DataSet holds the result; when nothing matches, it is
                    // a table with no rows.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
