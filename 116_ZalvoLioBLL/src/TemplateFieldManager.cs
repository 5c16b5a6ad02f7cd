/*
 * Reads and saves per-template field settings for business objects, using TemplateFieldManagerDAL
 * for storage and RightManager for secrecy rights. The read methods turn rows into
 * ConstDefineCustomSettingInfo lists. Depending on the caller, they add dynamic customer fields
 * and remove secret fields when the user lacks the see-secrecy right. SaveFieldSetting normalizes
 * each setting's flags and sends them to the DAL in one XML string. Further helpers map form field
 * types to data types and list secret field names. GetFieldList, GetFieldNameDicts and
 * GetFieldsRange have no try/catch, so their exceptions reach the caller unwrapped.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using static ZalvoLio.Common.Resources.UILang;
using System.Data;
using ZalvoLio.ProductModules;
using System.Text;

namespace ZalvoLio.BLL
{
    public class TemplateFieldManager : CrmBllBase
    {
    
        
        #region 过滤保密字段
        /// <summary>
        /// 过滤保密字段
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="cols"></param>
        private void FilterSecrecyColunms(CrmBizObjectType objectType, List<ConstDefineCustomSettingInfo> cols)
        {
            // Only customers, linkmen, tasks and actions have a secrecy right. For any other type,
            // rightModuleOp stays null and no columns are removed.
            RightModuleOpType? rightModuleOp = null;
            switch (objectType)
            {
                #region 客户
                case CrmBizObjectType.Custom:
                    rightModuleOp = RightModuleOpType.CustomerQuerySecrct;
                    break;
                #endregion
                #region 联系人
                case CrmBizObjectType.Linkman:
                    rightModuleOp = RightModuleOpType.LinkManQuerySecret;
                    break;
                #endregion
                #region 目标
                case CrmBizObjectType.Task:
                    rightModuleOp = RightModuleOpType.TaskQuerySecrct;
                    break;
                #endregion
                #region 动作
                case CrmBizObjectType.Action:
                    rightModuleOp = RightModuleOpType.ActionQuerySecrct;
                    break;
                #endregion
            }
            //如果此对象拥有查看保密角色，且当前操作员无权限查看，则进行过滤
            if (rightModuleOp != null && (new RightManager().GetOperationRight(rightModuleOp.Value) & OperationRightType.SeeSecrecy) == 0)
            {
                cols.RemoveAll(item => item.IsSecrecy == 1);
            }
        }
        #endregion

        #region FILED模板
        /// <summary>
        /// 获取模板字段
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="excludeKeys">需要排除的记录，记录为表字段，主要是为了做兼容</param>
        /// <param name="annexList">需要添加的附件列表</param>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetFieldList(FieldTemplateListQueryFilter filter, List<string> excludeKeys = null,List<ConstDefineCustomSettingInfo> annexList=null,  string ResObjectCreatorTypeId=null)
        {
            var dal = new TemplateFieldManagerDAL();
            // excludeKeys goes to the DAL unchanged. The null default is passed through as is.
            var result = dal.SelectFieldList(filter, excludeKeys);
           
            var rs = new List<ConstDefineCustomSettingInfo>();
            foreach (DataRow dr in result.Rows)
            {
                rs.Add(new ConstDefineCustomSettingInfo(dr));
            }
            // Dynamic fields are appended after the template fields only for customer objects.
            // That happens in two cases: a summary query asking for dynamic fields, or a column
            // display template.
            if (filter.CobjectType == CrmBizObjectType.Custom &&
                ((filter.TemplateUsedType == FieldTemplateUsedType.SummaryQuery && filter.FieldType == FieldTemplateFieldType.DynamicField)
                || filter.TemplateUsedType == FieldTemplateUsedType.ColumnDisplay))
            {
                result = dal.SelectDynamicFields(filter);
                foreach (DataRow dr in result.Rows)
                {
                    rs.Add(new ConstDefineCustomSettingInfo(dr));
                }
               
            }

            // Because && binds tighter than ||, the secrecy filter runs in two cases. One is a
            // summary query on a record whose creator ID is given and differs from the current
            // user. The other is any form-fields template, whatever the creator.
            if (!string.IsNullOrWhiteSpace(ResObjectCreatorTypeId) && CurrentUserInfo.TypeID != ResObjectCreatorTypeId && filter.TemplateUsedType == FieldTemplateUsedType.SummaryQuery || 
                filter.TemplateUsedType == FieldTemplateUsedType.FormFields)
            {
                FilterSecrecyColunms(filter.CobjectType, rs);
            }

            return rs;
        }

        /// <summary>
        /// 获取字段显示名称转换用的映射，只主要用来做格式显示
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="limitKeys"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetFieldNameDicts(FieldTemplateFilterBase filter, List<string> limitKeys = null)
        {
            var dal = new TemplateFieldManagerDAL();
            // limitKeys is passed to the DAL to narrow the rows.
            var data = dal.SelectFieldNameDicts(filter, limitKeys);
            var dict = new Dictionary<string, string>();
            foreach (DataRow row in data.Rows)
            {
                var tablename = row["TagObjectName"].ToString().Trim();
                // Keys are trimmed field names, and the first row for a name wins. A later
                // duplicate is skipped instead of making Add throw.
                if (dict.ContainsKey(tablename))
                {
                    continue;
                }

                var name = row["TagObjectValue"].ToString().Trim();
                // A blank display name falls back to the old name. For example, a row with
                // TagObjectName "Phone", TagObjectValue "  " and OldTagObjectName "Tel" maps
                // "Phone" to "Tel".
                dict.Add(tablename, string.IsNullOrWhiteSpace(name) ? row["OldTagObjectName"].ToString().Trim() : name);
            }
            return dict;
        }

        public List<ConstDefineCustomSettingInfo> GetFieldsRange(FieldTemplateFilterBase filter, List<string> limitKeys=null, bool filterSecrecy = false)
        {
            var dal = new TemplateFieldManagerDAL();
            var list = dal.SelectsFieldRange(filter, limitKeys);

            var rs = new List<ConstDefineCustomSettingInfo>();
            foreach (DataRow dr in list.Rows)
            {
                rs.Add(new ConstDefineCustomSettingInfo(dr));
            }
            //即使此字段是从模板中配置，也需要进行过滤
            if (filterSecrecy)
            {
                FilterSecrecyColunms(filter.CobjectType, rs);
            }
            return rs;
        }

        /// <summary>
        /// 保存字段设置
        /// </summary>
        /// <param name="templateid"></param>
        /// <param name="lstModel"></param>
        public void SaveFieldSetting(CrmBizObjectType objectType, int templateid, List<ConstDefineCustomSettingInfo> lstModel)
        {
            // The 512-character capacity is only a starting size, and the builder grows as
            // settings are added.
            StringBuilder doc = new StringBuilder(512);
            try
            {

                doc.Append("<Root>");
                foreach (ConstDefineCustomSettingInfo model in lstModel)
                {
                    // These rules run in a fixed order, and later rules can undo earlier ones.
                    // Reordering them changes the saved flags.
                    if (model.Flag == FormFieldFlagType.RequiredField)
                    {
                        model.isShowInAdd = 1;
                        model.isAllowNull = 0;
                        model.IsDefault = 1;
                    }

                    // Dynamic fields are never shown in lists, whatever IsShow was sent.
                    if (model.Flag == FormFieldFlagType.DynamicField)
                    {
                        model.IsShow = 0;
                    }
                    
                    // Hiding a field from the add form wins over earlier flags. It forces the
                    // field to be hidden, not default and nullable. For example, isShowInAdd 0,
                    // isAllowNull 0 and IsShow 1 end as IsShow 0, IsDefault 0 and isAllowNull 1. A
                    // required field cannot reach this rule, because the first rule already set
                    // isShowInAdd to 1.
                    if (model.isShowInAdd == 0)
                    {
                        model.IsShow = 0;
                        model.IsDefault = 0;
                        model.isAllowNull = 1;
                    }
                    // A field that must have a value has to appear on the add form and be a
                    // default field.
                    if (model.isAllowNull == 0)
                    {
                        model.isShowInAdd = 1;
                        model.IsDefault = 1;
                    }

                    // Default or shown fields are also put on the add form.
                    if (model.IsDefault == 1 || model.IsShow == 1)
                    {
                        model.isShowInAdd = 1;
                    }
                    // Read-only fields, and fields with a blank name, keep their old name. This
                    // means an editable name can only be changed to a non-blank value.
                    if (model.CanEdit == 0 || string.IsNullOrWhiteSpace(model.TagObjectValue))
                    {
                        model.TagObjectValue = model.OldTagObjectName;
                    }
                    // The flags are written as attributes, with ShowType as its integer value. The
                    // display name goes inside CDATA so its text is not parsed as XML.
                    doc.AppendFormat("<Setting ID=\"{0}\" isShowInAdd=\"{1}\" IsShow=\"{2}\" IsSecrecy=\"{3}\" IsDefault=\"{4}\" isAllowNull=\"{5}\" ShowType=\"{6}\"><ShowName><![CDATA[{7}]]></ShowName></Setting>"
                        , model.ID, model.isShowInAdd, model.IsShow, model.IsSecrecy, model.IsDefault, model.isAllowNull, (int)model.ShowType, model.TagObjectValue);

                }
                doc.Append("</Root>");

                var dal = new TemplateFieldManagerDAL();
                // All settings for the template are sent in one DAL call. The passed models also
                // keep the normalized flag values after the call.
                dal.UpdateFieldSetting(objectType, templateid, doc.ToString());
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion


        /// <summary>
        /// 表单类型转化为实体类型
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        public static FieldAbstractDataType GetDataTypeByFormFieldType(FormFieldShowType fieldType)
        {
            // Span, File and Upload map to File, Checkbox to Bit, and DateInput to Date. Every
            // other value, including ones not listed, maps to PlainText.
            switch (fieldType)
            {
                case FormFieldShowType.Span:
                    return FieldAbstractDataType.File;
                case FormFieldShowType.Content:
                    return FieldAbstractDataType.PlainText;
                case FormFieldShowType.Content2:
                    return FieldAbstractDataType.PlainText;
                case FormFieldShowType.Checkbox:
                    return FieldAbstractDataType.Bit;
                case FormFieldShowType.File:
                    return FieldAbstractDataType.File;
                case FormFieldShowType.Password:
                    return FieldAbstractDataType.PlainText;
                case FormFieldShowType.Input:
                    return FieldAbstractDataType.PlainText;
                case FormFieldShowType.DateInput:
                    return FieldAbstractDataType.Date;
                case FormFieldShowType.Select2:
                    return FieldAbstractDataType.PlainText;
                case FormFieldShowType.Upload:
                    return FieldAbstractDataType.File;
                case FormFieldShowType.Text:
                    return FieldAbstractDataType.PlainText;
                default:
                    return FieldAbstractDataType.PlainText;
            }
        }

        /// <summary>
        /// 获取对象保密字段列表
        /// </summary>
        /// <param name="biztype"></param>
        /// <returns></returns>
        public List<string> GetSecrecyFields(CrmBizObjectType biztype, int templateid = 1)
        {
            try
            {
                // Returns an empty list when the template has no secret fields.
                List<string> list = new List<string>();

                // The reader is read to the end and then closed explicitly, because the list is
                // fully built before returning.
                var reader = new TemplateFieldManagerDAL().SelectSecrecyFields(biztype, templateid);
                while (reader.Read())
                {
                    list.Add(reader["CoTableField"].ToString());
                }
                reader.Close();
                reader.Dispose();

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取联系人保密字段
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, bool> GetLinkmanSecrecyFields()
        {
            try
            {
                // Always reads template 1 for linkmen.
                var reader = new TemplateFieldManagerDAL().SelectSecrecyFields(CrmBizObjectType.Linkman, 1);
                var dict = new Dictionary<string, bool>();
                var secrecyRight = new RightManager().GetOperationRight(RightModuleOpType.LinkManQuerySecret);
                //联系人的特殊处理，如果有查看权限，则不返回保密字段
                var hasSecrecyRight = (secrecyRight & OperationRightType.SeeSecrecy) != 0;
                while (reader.Read())
                {
                    // Every row is still read even when nothing is added, so the reader reaches
                    // its end before it is closed.
                    if (!hasSecrecyRight)
                    {
                        // Each secret field name maps to true. A repeated name would make Add
                        // throw, and the caller would get ProgramException.
                        dict.Add(reader["CoTableField"].ToString(), true);
                    }
                }
                reader.Close();
                reader.Dispose();

                return dict;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    
    }
}
