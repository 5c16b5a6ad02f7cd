/*
 * Reads and saves per-template field settings for CRM business objects, turning rows from
 * TemplateFieldManagerDAL into ConstDefineCustomSettingInfo lists, name dictionaries or
 * column-length records. Lists can be trimmed of secrecy-flagged fields when the current user's
 * operation right lacks SeeSecrecy, and FilterSecrecyColunms is shared by GetFieldList and
 * GetFieldsRange for this. Saving turns each field's flags into an XML string that the data layer
 * applies in one call, then writes an operation log for contact and activity templates. Most
 * methods pass CrmCustomException through unchanged and log any other exception before rethrowing
 * it wrapped.
 */
using System;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Exception;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.SystemInterfaces;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.RightManage;
namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// 模板字段管理逻辑层
    /// </summary>
    public class TemplateFieldManager : CrmBllBase, ITemplateField
    {
        /// <summary>
        /// 模板字段管理数据库访问层对象
        /// </summary>
        TemplateFieldManagerDAL dal;
        
        /// <summary>
        /// 模板字段管理逻辑层构造函数
        /// </summary>
        /// <param name="m_LoginUserInfo">用户实体类信息</param>
        public TemplateFieldManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            // Each manager instance gets its own data-access object, and every query below goes
            // through it.
            dal = new TemplateFieldManagerDAL();
        }
        //过滤需要脱敏的字段列表
        public void FilterSecrecyColunms(CrmBizObjectType objectType, List<ConstDefineCustomSettingInfo> cols)
        {
            // Only four object types map to a right module; any other type leaves op null, so the
            // list comes back untouched.
            RightModuleOpType? op = null;
            switch (objectType)
            {
                case CrmBizObjectType.Account:
                    op = RightModuleOpType.CustomerMode;
                    break;
                case CrmBizObjectType.Connectioner:
                    op = RightModuleOpType.LinkmanMode;
                    break;
                case CrmBizObjectType.Opportunity:
                    op = RightModuleOpType.ChanceMode;
                    break;
                case CrmBizObjectType.Contract:
                    op = RightModuleOpType.ContractMode;
                    break;
            }
            // Removal happens in place on the caller's list, and only when the user's right bits
            // for that module lack SeeSecrecy.
            if (op != null)
            {
                var rightManager = new ZalvoLio.PubBusiness.RightManage.RightManager(CurrentUserInfo);
                // The right value is treated as a bit mask: SeeSecrecy is tested with a bitwise
                // AND, so other granted bits do not matter.
                if (((int)rightManager.GetOperationRight(op.Value, "") & (int)OperationRightType.SeeSecrecy) == 0)
                {
                    cols.RemoveAll(item => item.IsSecrecy == 1);
                }
            }        
        }
        /// <summary>
        /// Builds the field list in three steps: base template fields, then extra dynamic fields
        /// for accounts in some uses, then an optional secrecy filter on the combined list.
        /// </summary>
        public List<ConstDefineCustomSettingInfo> GetFieldList(FieldTemplateListQueryFilter filter, List<string> excludeKeys = null, string ResObjectCreatorTypeId = null)
        {
            var dt = dal.SelectFieldList(filter, excludeKeys);
            List<ConstDefineCustomSettingInfo> result = new List<ConstDefineCustomSettingInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(new ConstDefineCustomSettingInfo(dr));
            }
            // Dynamic fields are appended after the template fields only for Account in the
            // property-update or layout use, so they always sort to the end of the result.
            if (filter.CobjectType == CrmBizObjectType.Account
                && (filter.TemplateUsedType == FieldTemplateUsedType.UpdatePropertyCustomSetting
                || filter.TemplateUsedType == FieldTemplateUsedType.Layout))
            {
                var dyFields = dal.SelectDynamicFields(filter);
                foreach(DataRow dr in dyFields.Rows)
                {
                    result.Add(new ConstDefineCustomSettingInfo(dr));
                }
            }
            // Because && binds tighter than ||, this reads as (creator type given, differing from
            // the user's TypeID, and property-update use) OR data-filter use. So a DataFilter
            // request is always checked against the secrecy right, whatever ResObjectCreatorTypeId
            // holds.
            if (!string.IsNullOrWhiteSpace(ResObjectCreatorTypeId) && CurrentUserInfo.TypeID != ResObjectCreatorTypeId && filter.TemplateUsedType == FieldTemplateUsedType.UpdatePropertyCustomSetting
                || filter.TemplateUsedType == FieldTemplateUsedType.DataFilter)
            {
                FilterSecrecyColunms(filter.CobjectType, result);
            }
            
            return result;
        }

        /// <summary>
        /// 查询资源对象的字段信息
        /// </summary>
        /// <param name="coobjecttype">对象类型</param>
        /// <param name="tagObjectName">字段名</param>
        /// <param name="templateid">当前模板ID</param>
        /// <returns></returns>
        public ConstDefineCustomSettingInfo GetFiled(CrmBizObjectType coobjecttype, string tagObjectName, int templateid = 1)
        {

            // Same error pattern as the other wrapped methods: CrmCustomException is rethrown as
            // is, while anything else is logged with its full text and rethrown as
            // ProgramException with code -1.
            try
            {
                var dr = dal.SelectField(coobjecttype, tagObjectName, templateid);
                // A match in the template's own fields wins; the dynamic-field lookup below runs
                // only when this returns no row.
                if(dr != null)
                {
                    return new ConstDefineCustomSettingInfo(dr);

                }
                // For accounts, a name not found among template fields is looked up as a
                // TextComboBox dynamic field; other object types just return null.
                if(coobjecttype == CrmBizObjectType.Account)
                {
                    dr = dal.SelectDynamicField(FormFieldType.TextComboBox, tagObjectName, templateid);
                    return dr != null ? new ConstDefineCustomSettingInfo(dr) : null;

                }
                return null;
               
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// The row from the data layer is wrapped directly, with no null check or error wrapping as
        /// in GetFiled.
        /// </summary>
        public ConstDefineCustomSettingInfo GetFieldById(int id, string name)
        {
            return new ConstDefineCustomSettingInfo(dal.GetFieldById(id, name));
        }

        /// <summary>
        /// 查询资源对象的字段名称设置信息：字段ID作为键，保存的值:1、设定的值 2、原名称，注意，该方法已过滤了是否删除的字段信息
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="limitKeys">限制字段ID集合</param>
        /// <returns></returns>
        public Dictionary<string, string> GetFieldNameDicts(FieldTemplateFilterBase filter, List<string> limitKeys = null)
        {
            var dt = dal.SelectFieldNameDicts(filter, limitKeys);
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Keys are trimmed and the first row for a key wins; later rows with the same trimmed
            // name are skipped, not merged.
            foreach (DataRow dr in dt.Rows)
            {
                var key = dr["TagObjectName"].ToString().Trim();
                if (!result.ContainsKey(key))
                {
                    var value = dr["TagObjectValue"].ToString().Trim();
                    // A blank custom name falls back to the original one: TagObjectValue "  " with
                    // OldTagObjectName "客户名称" stores "客户名称".
                    result.Add(key, string.IsNullOrWhiteSpace(value) ? dr["OldTagObjectName"].ToString().Trim() : value);
                }
            }
            
            return result;
        }
        /// <summary>
        /// 查询资源对象的指定范围字段
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="limitKeys">资源ID范围</param>
        /// <param name="filterSecrecy">是否过滤脱敏字段</param>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetFieldsRange(FieldTemplateFilterBase filter,List<string> limitKeys = null, bool filterSecrecy = false)
        {
            // limitKeys is handed to the data layer unchanged; the secrecy step below runs only on
            // request, unlike GetFieldList which decides it from the filter.
            var dt = dal.SelectsFieldRange(filter, limitKeys);
            List<ConstDefineCustomSettingInfo> result = new List<ConstDefineCustomSettingInfo>();
            foreach(DataRow dr in dt.Rows)
            {
                result.Add(new ConstDefineCustomSettingInfo(dr));
            }
            if(filterSecrecy)
            {
                FilterSecrecyColunms(filter.CobjectType, result);
                
            }

            return result;
        }
        /// <summary>
        /// 保存模板字段列表
        /// </summary>
        /// <param name="objectType">资源对象类型</param>
        /// <param name="templateid">模板ID</param>
        /// <param name="lstModel">模板字段列表</param>
        public void SaveFieldSetting(CrmBizObjectType objectType, int templateid, List<ConstDefineCustomSettingInfo> lstModel)
        {
            // All settings go to the data layer as one XML document, so a list of N fields becomes
            // a Root with N Setting elements in a single update call.
            StringBuilder strXml = new StringBuilder(512);
            try
            {
                strXml.Append("<Root>");
                // The rules below mutate the caller's objects, and their order matters because
                // later rules read flags set by earlier ones.
                foreach (var info in lstModel)
                {
                    if(info.Flag == FormFieldFlagType.RequiredField)
                    {
                        info.IsShowInAdd = info.IsDefault = 1;                    
                    }
                    if(info.Flag == FormFieldFlagType.System)
                    {
                        info.IsShow = 0;
                    }
                    // Fields hidden from the add form are hidden everywhere and made optional,
                    // unless the original name is "联系人". Example: IsShowInAdd 0, IsAllowNull 0,
                    // any other name ends with IsShow 0, IsDefault 0, IsAllowNull 1.
                    if(info.IsShowInAdd == 0)
                    {
                        info.IsShow = info.IsDefault = 0;
                        info.IsAllowNull = info.OldTagObjectName == "联系人" ? info.IsAllowNull : 1;
                    }

                    // Runs after the hide rule, so a "联系人" field that keeps IsAllowNull 0 is put
                    // back: IsShowInAdd 0 becomes IsShowInAdd 1 and IsDefault 1.
                    if (info.IsAllowNull == 0)
                    {
                        info.IsShowInAdd = info.IsDefault = 1;
                    }
                    // Any field shown by default or in lists must also be on the add form; a
                    // System field already had IsShow forced to 0, so only IsDefault can pull it
                    // in here.
                    if (info.IsDefault == 1 || info.IsShow == 1)
                    {
                        info.IsShowInAdd = 1;
                    }
                    // A non-editable field or one with a blank custom name is saved under its
                    // original name, so ShowName is never written empty unless OldTagObjectName is
                    // empty.
                    if (info.CanEdit == 0 || string.IsNullOrWhiteSpace(info.TagObjectValue))
                    {
                        info.TagObjectValue = info.OldTagObjectName;
                    }
                    // ShowType is written as its integer value and the display name sits in a
                    // CDATA section, so the name is not escaped as XML text.
                    strXml.AppendFormat("<Setting ID=\"{0}\" isShowInAdd=\"{1}\" IsShow=\"{2}\" IsSecrecy=\"{3}\" IsDefault=\"{4}\" isAllowNull=\"{5}\" ShowType=\"{6}\"><ShowName><![CDATA[{7}]]></ShowName></Setting>", info.Id, info.IsShowInAdd, info.IsShow, info.IsSecrecy, info.IsDefault, info.IsAllowNull, (int)info.ShowType, info.TagObjectValue);
                }
                strXml.Append("</Root>");

                // The log entries below are written only after this update returns, so a failed
                // update leaves no log entry.
                dal.UpdateFieldSetting(objectType, templateid, strXml.ToString());
                
                //添加操作日志
                if (objectType == CrmBizObjectType.Connectioner)
                {
                    // Only contact and activity templates are logged; saves for other object types
                    // write no log entry.
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.SetLinkmanModeFields, CrmBizObjectType.Connectioner, "联系人模版设置");
                }
                else if (objectType == CrmBizObjectType.Activity)
                {
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.SetActiveModeFields, CrmBizObjectType.Activity, "活动模版设置");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 保存详细模板字段列表
        /// </summary>
        /// <param name="objectType">资源对象类型</param>
        /// <param name="templateid">模板ID</param>
        /// <param name="lstModel">模板字段列表</param>
        public void SaveDetailFieldSetting(CrmBizObjectType objectType, int templateid, List<ConstDefineCustomSettingInfo> lstModel)
        {
            // Same XML shape as SaveFieldSetting, but the flags are written exactly as the caller
            // set them, with none of the visibility or required-field rules applied.
            StringBuilder strXml = new StringBuilder(512);
            try
            {
                strXml.Append("<Root>");
                foreach (var info in lstModel)
                {

                    strXml.AppendFormat("<Setting ID=\"{0}\" isShowInAdd=\"{1}\" IsShow=\"{2}\" IsSecrecy=\"{3}\" IsDefault=\"{4}\" isAllowNull=\"{5}\" ShowType=\"{6}\"><ShowName><![CDATA[{7}]]></ShowName></Setting>", info.Id, info.IsShowInAdd, info.IsShow, info.IsSecrecy, info.IsDefault, info.IsAllowNull, (int)info.ShowType, info.TagObjectValue);
                }
                strXml.Append("</Root>");

                // Goes to the detail-settings update of the data layer rather than
                // UpdateFieldSetting; the logging that follows is the same as in SaveFieldSetting.
                dal.UpdateDetailFieldSetting(objectType, templateid, strXml.ToString());

                //添加操作日志
                if (objectType == CrmBizObjectType.Connectioner)
                {
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.SetLinkmanModeFields, CrmBizObjectType.Connectioner, "联系人模版设置");
                }
                else if (objectType == CrmBizObjectType.Activity)
                {
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.SetActiveModeFields, CrmBizObjectType.Activity, "活动模版设置");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据客户字段类型返回数据类型
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        public static FieldAbstractDataType GetDataTypeByFormFieldType(FormFieldShowType fieldType)
        {
            // Dictionary, radio, street-select and plain numeric fields map to Integer, percentage
            // to Float and date to DateTime. Money, phone, checkbox, text area, email, text and
            // any type not listed fall back to AllType.
            switch (fieldType)
            {
                case FormFieldShowType.TextComboDataDictionary:
                case FormFieldShowType.TextRadioButton:
                case FormFieldShowType.StreetSelectList:
                    return FieldAbstractDataType.Integer;
                case FormFieldShowType.TextNumericMoney:
                    return FieldAbstractDataType.AllType;
                case FormFieldShowType.TextInputPhone:
                    return FieldAbstractDataType.AllType;
                case FormFieldShowType.TextPercentage:
                    return FieldAbstractDataType.Float;
                case FormFieldShowType.TextNumeric:
                    return FieldAbstractDataType.Integer;
                case FormFieldShowType.TextCheckBox:
                    return FieldAbstractDataType.AllType;
                case FormFieldShowType.TextTextArea:
                    return FieldAbstractDataType.AllType;
                case FormFieldShowType.TextDate:
                    return FieldAbstractDataType.DateTime;
                case FormFieldShowType.TextEmail:
                    return FieldAbstractDataType.AllType;
                case FormFieldShowType.TextText:
                    return FieldAbstractDataType.AllType;
                default:
                    return FieldAbstractDataType.AllType;
            }
        }

        /// <summary>
        /// 查询对象模板字段脱敏字段名
        /// </summary>
        /// <param name="biztype"></param>
        /// <param name="templateid"></param>
        /// <param name="sunType">合同子类型</param>
        /// <returns></returns>
        public List<string> GetSecrecyFields(CrmBizObjectType biztype, int templateid = 1, string sunType = "")
        {
            try
            {
                List<string> fields = new List<string>();
                // templateid 1 is the default argument; for contracts it is swapped for the
                // default contract template of sunType, so callers passing only the type get that
                // template's fields.
                if(biztype == CrmBizObjectType.Contract && templateid == 1)
                {
                    templateid = new ContractTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract, sunType).TempletID;
                }
                var reader = dal.SelectSecrecyFields(biztype, templateid);
                // Only the CoTableField column is collected, giving the column names of the
                // secrecy-flagged fields in reader order.
                while (reader.Read())
                {
                    fields.Add(reader["CoTableField"].ToString());
                }
                // The reader is closed and disposed only after every row is read, on the normal
                // return path.
                reader.Close();
                reader.Dispose();
                return fields;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询联系人模板字段脱敏取值信息，key为字段，bool 是否需要取值操作
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, bool> GetLinkmanSecrecyFields()
        {
            try
            {
                // Always reads template 1 for contacts, with no contract-style default-template
                // lookup.
                var reader = dal.SelectSecrecyFields(CrmBizObjectType.Connectioner, 1);
                Dictionary<string, bool> dict = new Dictionary<string, bool>();
                // The right is checked once before reading; if the user has SeeSecrecy, the loop
                // still reads every row but adds nothing, so the dictionary comes back empty.
                var canSeeSecrecy = ((int)new ZalvoLio.PubBusiness.RightManage.RightManager(CurrentUserInfo).GetOperationRight(RightModuleOpType.LinkmanMode, "") & (int)OperationRightType.SeeSecrecy) != 0;
                while (reader.Read())
                {
                    // Each value added is true, so any key present means that field's value must
                    // be masked for this user.
                    if(!canSeeSecrecy)
                        dict.Add(reader["CoTableField"].ToString(), true);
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
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询资源模板的字段信息--查询资源对象的字段信息
        /// </summary>
        /// <param name="coobjecttype">对象类型</param>
        /// <param name="templateid">模板ID</param>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetDetailFiled(CrmBizObjectType coobjecttype, int templateid = 1, int tablePrefix = 1)
        {
            // A plain row-to-object mapping; templateid and tablePrefix go to the data layer
            // unchanged and nothing is filtered here.
            var dt = dal.SelectDetailFieldList(coobjecttype, templateid, tablePrefix);
            List<ConstDefineCustomSettingInfo> fields = new List<ConstDefineCustomSettingInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                fields.Add(new ConstDefineCustomSettingInfo(dr));
            }
            return fields;
        }
        /// <summary>
        /// 查询关联条件上级字段
        /// </summary>
        /// <param name="field"></param>
        public void FillFeildConditionField(ConstDefineCustomSettingInfo field)
        {
            // A null field is skipped quietly, so callers can pass the result of GetFiled without
            // checking it.
            if (field == null)
                return;

            try
            {
                var dt = dal.GetFeildConditionField(field);
                // PrefixCondition is replaced only when rows exist; with no rows any list already
                // on the field is left as it was.
                if (dt.Rows.Count > 0)
                {
                    field.PrefixCondition = new List<FieldPrefixConditionRelation>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        field.PrefixCondition.Add(new FieldPrefixConditionRelation { CoTableField = dr["CoTableField"].ToString(), isMaster = Convert.ToBoolean(dr["isMaster"]) });
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unlike the other wrapped methods, non-CRM errors here are rethrown as
                // ApplicationException, not ProgramException.
                throw new ApplicationException(ex.Message);
            }
           
        }


        /// <summary>
        /// 填充字段对应属性关系的字段
        /// </summary>
        /// <param name="fields"></param>
        public void FillFieldCoPropertyField(List<ConstDefineCustomSettingInfo> fields)
        {
            if (fields == null)
                return;

            // Pairs fields in O(n²): for each field it collects every other field whose
            // MapPropertyField names its CoTableField, ignoring case. Example: A with CoTableField
            // "Phone" and B with MapPropertyField "PHONE" give A.CoMapPropertyFields =
            // [B.CoTableField].
            fields.ForEach(item =>
            {
                var otherFields = fields.FindAll(other => !string.IsNullOrEmpty(other.MapPropertyField) && other != item && item.CoTableField.ToLower() == other.MapPropertyField.ToLower());
                // FindAll returns an empty list, never null, so the Count test decides; fields
                // with no match keep whatever CoMapPropertyFields they had.
                if (otherFields != null && otherFields.Count > 0)
                {
                    item.CoMapPropertyFields = otherFields.Select(b => b.CoTableField).ToList();                   
                }
            });
        }

        /// <summary>
        /// Returns one CulomnLen per row the data layer gives for the object type, with the usual
        /// logging and ProgramException wrapping.
        /// </summary>
        public List<CulomnLen> GetColumnLen(CrmBizObjectType bizType)
        {
            try
            {
                var dt = dal.SelectColumnsLen(bizType);
                List<CulomnLen> len = new List<CulomnLen>();
                foreach (DataRow dr in dt.Rows)
                {
                    len.Add(new CulomnLen(dr));
                }
                return len;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }



    }
}
