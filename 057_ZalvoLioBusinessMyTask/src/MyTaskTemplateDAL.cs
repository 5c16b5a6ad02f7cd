/*
 * Reads and writes the form layout used by dispatched tasks, building on the shared system
 * template DAL. Lookups pick a template by object type, task flag and optional sub-type, or return
 * a template's extend-field rows through one of two stored procedures. One procedure serves the
 * settings page and the other the new/edit form. SetTemplateSetting saves a layout in three steps
 * that must run in this order: it creates or edits the form record to obtain a form ID, then
 * rebuilds and updates the template's field display rows, then rebuilds the extend-field display
 * rows from the default template's custom fields. Custom exceptions pass through; all others are
 * logged and rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 版式相关数据访问修改(外派任务)
    /// </summary>
    public class MyTaskTemplateDAL : CRMSystemTemplateManagerDAL
    {
        /// <summary>查询默认模版配置
        /// 
        /// </summary>
        /// <param name="CobjectType"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public DataRow SelectDefaultTemplate(CrmBizObjectType CobjectType, TaskType type, string SubType = null)
        {
            try
            {
                string sql = string.Empty;
                // With no sub-type, the query takes only the default template whose SubType is
                // null or empty. A whitespace-only SubType counts as no sub-type.
                if (string.IsNullOrWhiteSpace(SubType))
                {
                    sql = @"SELECT * FROM dbo.CRM_SystemTemplet where IsDefault = 1 AND CobjectType=@CobjectType AND Flag = @Flag AND ISNULL(SubType,'')='' ";
                }
                else
                {
                    // With a sub-type, any template matching it and the flag wins, whether default
                    // or not. Only when none exists does it fall back to the same default query
                    // used without a sub-type. Example: SubType 'A' with no 'A' row returns the
                    // plain default template.
                    sql = @"if EXISTS( SELECT 1 FROM dbo.CRM_SystemTemplet where CobjectType=@CobjectType AND SubType=@SubType AND Flag = @Flag) 
                        BEGIN
                            SELECT * FROM dbo.CRM_SystemTemplet where CobjectType=@CobjectType AND SubType=@SubType AND Flag = @Flag
                        END
                        ELSE
                        BEGIN
                            SELECT * FROM dbo.CRM_SystemTemplet where IsDefault = 1 AND CobjectType=@CobjectType AND Flag = @Flag AND ISNULL(SubType,'')=''
                        END
                    ";
                }
                DataTable dt;
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The object type enum is mapped to its database string before binding, and
                    // SubType is bound in both branches even though the first query never refers
                    // to it.
                    DbInstance.AddInParameter(cmd, "CobjectType", DbType.AnsiString, CrmBizObjectTypeDBMap.ToDBString(CobjectType));
                    DbInstance.AddInParameter(cmd, "SubType", DbType.AnsiString, SubType);
                    // The TaskType enum is stored as its integer value in the Flag column.
                    DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, (int)type);
                    dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
                // When several templates match, only the first row is returned; null is returned
                // when none does.
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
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

        /// <summary>查询设置页面 扩展字段
        /// 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public DataTable SelectExtendFiledsToSetting(TaskType type, int templateID)
        {
            try
            {
                // Returns the first result table of spCRM_MyTaskExtendFileds for the settings
                // page.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MyTaskExtendFileds"))
                {
                    DbInstance.AddInParameter(cmd, "TemplateID", DbType.Int32, templateID);
                    DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, (int)type);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// Takes the same inputs as SelectExtendFiledsToSetting but reads the field list through
        /// spCRM_MyTaskFieldsList. Only the first result table is returned, and errors are wrapped
        /// the same way.
        /// </summary>
        public DataTable SelectExtendFiledsToNewOrEdit(TaskType type, int templateID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MyTaskFieldsList"))
                {
                    DbInstance.AddInParameter(cmd, "TemplateID", DbType.Int32, templateID);
                    DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, (int)type);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 更新外派任务表单配置 
        /// </summary>
        /// <param name="mainID">表单ID，如果为空则新增</param>
        /// <param name="mainName">表单名称</param>
        /// <param name="subType">子类型</param>
        /// <param name="strID">ID数组</param>
        /// <param name="subStrID">扩展字段ID数组</param>
        /// <param name="strIsShowAdd">表单显示为数组</param>
        /// <param name="subStrIsShowAdd">扩展字段表单显示为数组</param>
        /// <param name="type">任务类型</param>
        /// <param name="order">排序数组</param>
        /// <param name="UseForm">是</param>
        /// <param name="EnabledFlow">是</param>
        /// <param name="FlowID">是</param>
        /// <param name="Flag">是</param>
        /// <param name="isDefault">是</param>
        public void SetTemplateSetting(int? mainID, string mainName, string subType, string strID, string subStrID, string subStrIsShowAdd,
                                       string strIsShowAdd, string order, bool UseForm, bool EnabledFlow,
                                       int FlowID, int Flag, bool isDefault, int defaultTemplateID, bool isSystemDefault)
        {
            // The comma lists are parallel: the i-th entries of strID, strIsShowAdd and order
            // describe the same field, so the last two need at least as many entries as strID.
            // Split always yields at least one element, even for an empty string. A null list
            // throws here, outside any try, so that error is not logged.
            string[] strIDArr = strID.Split(new char[] { ',' });
            string[] strIsShowAddArr = strIsShowAdd.Split(new char[] { ',' });
            string[] orderArr = order.Split(new char[] { ',' });

            // subStrID and subStrIsShowAdd pair up the same way for extend fields. In the
            // parameter list, subStrIsShowAdd comes before strIsShowAdd, so callers must pass them
            // in signature order.
            string[] subStrIDArr = subStrID.Split(new char[] { ',' });
            string[] subStrIsShowAddArr = subStrIsShowAdd.Split(new char[] { ',' });

            //表单ID
            int formId = 0;

            //表单配置对象类型
            CrmBizObjectType objectType = CrmBizObjectType.MyTask;
            try
            {
                //表单配置
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_AddOrEditForm"))
                {
                    DbInstance.AddInParameter(cmd, "coobject", DbType.String, objectType);
                    DbInstance.AddInParameter(cmd, "templeteID", DbType.Int32, mainID);
                    DbInstance.AddInParameter(cmd, "Name", DbType.String, mainName);
                    DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, Flag);
                    // The procedure returns the created or edited form's ID through formID. It is
                    // read after execution and later written into the FormID of the copied field
                    // rows.
                    DbInstance.AddOutParameter(cmd, "formID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                    formId = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@formID"));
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

            //展示字段关系对应表
            StringBuilder sb = new StringBuilder();
            //当模版不是系统默认模版时，重建模版关系对应表
            //表单中只要有字段，那么就表示用户进行过设置，需要删除以前的设置。设置表单关系表 用户可能会只选择其中部分
            if (!isSystemDefault && strIDArr.Length > 0)
            {
                // The template's current field rows are deleted. The default template's rows are
                // then copied in under mainID and the new formId, so the per-field updates below
                // start from a full set of default fields. A system default template skips this
                // step and is updated in place.
                sb.Append(string.Format(@"DELETE FROM dbo.CRM_ConstDefineCusSetting WHERE CoObject='{0}' and CoTempletID={1};",
                 CrmBizObjectTypeDBMap.ToDBString(objectType), mainID));

                //将系统模板复制一份，以便用于用户自定义设置
                sb.Append(string.Format(@"INSERT INTO dbo.CRM_ConstDefineCusSetting (ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, 
                                              IsShow, CanEdit, SortOrder, IsSecrecy, CoTempletID, isSysData, isShowInAdd, isAllowNull, Flag, IsDefault,
                                              ShowType, DefaultValueArray, isDetail, Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, 
                                              FormID, MaxLength, TablePrefix) SELECT ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, IsShow, CanEdit, SortOrder, IsSecrecy, '{2}' as CoTempletID, isSysData, isShowInAdd, isAllowNull, Flag, IsDefault, ShowType, DefaultValueArray, isDetail, Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, '{3}' as FormID, MaxLength, TablePrefix FROM dbo.CRM_ConstDefineCusSetting WHERE CoObject='{0}' AND CoTempletID={1};",
                CrmBizObjectTypeDBMap.ToDBString(objectType), defaultTemplateID, mainID, formId));
            }

            // One UPDATE is built per field, each with its own numbered parameters. For i = 0 the
            // statement uses @isShowInAdd0, @SortOrder0 and @ID0, so field 0 gets the first
            // entries of strIsShowAdd and order.
            for (int i = 0; i < strIDArr.Length; i++)
            {
                sb.AppendFormat(@"UPDATE dbo.CRM_ConstDefineCusSetting SET isShowInAdd=@isShowInAdd{0},SortOrder=@SortOrder{0} WHERE CoObject=@CoObject AND CoTempletID=@CoTempletID AND ID=@ID{0};", i);
            }

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    DbInstance.AddInParameter(cmd, "CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectType));
                    DbInstance.AddInParameter(cmd, "CoTempletID", DbType.Int32, mainID);
                    // Parameters are added with the same index suffixes as the statements built
                    // above. A shorter strIsShowAdd or order list throws IndexOutOfRangeException
                    // here, which is reported as a ProgramException.
                    for (int i = 0; i < strIDArr.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("isShowInAdd{0}", i), DbType.String,
                                                  strIsShowAddArr[i]);
                        DbInstance.AddInParameter(cmd, string.Format("SortOrder{0}", i), DbType.String, orderArr[i]);
                        DbInstance.AddInParameter(cmd, string.Format("ID{0}", i), DbType.String, strIDArr[i]);

                    }
                    // The delete, copy and update statements run together as one batch. When
                    // isSystemDefault is true, only the updates run, against the rows already
                    // stored for mainID.
                    DbInstance.ExecuteNonQuery(cmd);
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

            //处理扩展字段展示关系
            StringBuilder sbSubFields = new StringBuilder();
            if (subStrIDArr.Length > 0)
            {
                // This template's extend-field settings are dropped and rebuilt from
                // CRM_CustomFieldConfig. The rebuild uses the config type equal to the FormID of
                // the default template's MyTask field rows, takes isShowInAdd from that config,
                // and resets IsSecrecy to 0.
                sbSubFields.Append(string.Format(@"DELETE FROM dbo.CRM_ServiceExtendSetting WHERE ServiceTypeID={0};", mainID));
                sbSubFields.Append(string.Format(@"INSERT INTO dbo.CRM_ServiceExtendSetting (ServiceTypeID, ConName, isShowInAdd, IsSecrecy) SELECT {0},Name, isShowInAdd,0 FROM dbo.CRM_CustomFieldConfig WHERE configtype = (SELECT TOP 1 FormID FROM   CRM_ConstDefineCusSetting a WHERE  a.CoObject = 'MyTask' AND a.CoTempletID = {1});", mainID, defaultTemplateID));
                // Each entry of subStrID is matched against ConName, not an ID column, and sets
                // that field's isShowInAdd to the entry at the same index.
                for (int i = 0; i < subStrIDArr.Length; i++)
                {
                    sbSubFields.AppendFormat("UPDATE dbo.CRM_ServiceExtendSetting SET isShowInAdd=@isShowInAdd{1} WHERE  ConName=@ConName{1} and ServiceTypeID = {0};", mainID, i);
                }
                try
                {
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sbSubFields.ToString()))
                    {
                        // These parameter names repeat those of the field batch, which works
                        // because this is a separate command. A shorter subStrIsShowAdd list
                        // throws here and is reported as a ProgramException.
                        for (int i = 0; i < subStrIDArr.Length; i++)
                        {
                            DbInstance.AddInParameter(cmd, string.Format("isShowInAdd{0}", i), DbType.String,
                                                      subStrIsShowAddArr[i]);
                            DbInstance.AddInParameter(cmd, string.Format("ConName{0}", i), DbType.String, subStrIDArr[i]);

                        }
                        DbInstance.ExecuteNonQuery(cmd);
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
}
