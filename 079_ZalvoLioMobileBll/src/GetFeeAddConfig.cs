/*
 * Builds everything a mobile client needs to open a new fee claim form: a prefilled claim entity,
 * descriptions of the header and expense-row fields, and an EnableFlow flag. The default fee
 * template decides whether approval flow is on. When it is, the flow's first node supplies lists
 * of hidden and read-only field names, and these set IsSecrecy and CanEdit on each hard-coded
 * field. The fee input format decides where amount, fee subject and occur time go: on the header
 * in single-line mode, or on each expense row otherwise. Both field lists are then copied into
 * mobile field objects, given entity property names and option lists, and returned in one
 * successful FetchResult.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.Template;
using Newtonsoft.Json;
using System;
using System.Linq;
using ZalvoLio.Business.Flow;
using ZalvoLio.CodeRule;
using ZalvoLio.Mobile.Model;
using ConstDefineCustomSettingInfo = ZalvoLio.Model.ConstDefineCustomSettingInfo;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取费用审批新建配置数据
    /// </summary>
    public class GetFeeAddConfig : BllBase
    {
        /// <summary>
        /// 执行CmdLight
        /// </summary>
        /// <param name="cmdJson"></param>
        /// <returns></returns>
        public override FetchResult Excute(string cmdJson)
        {
            JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            // The default fee template drives two things below: the flow switch, and the template
            // id passed when looking up field limits.
            var template = new CRMSystemTemplateManager(CurrentUser).GetDefaultTemplate(CrmBizObjectType.Fee);
            var feeManager = new FeeManager(CurrentUser);
            var re = new CrmBizObjectConfigInfo<FeeDetail, FeeItemInfo>();
            re.ConfigData = new System.Collections.Generic.List<object>();
            re.MasterFields = new CrmBizObjectFieldsInfo<FeeDetail>();
            re.Detail1Fields = new CrmBizObjectFieldsInfo<FeeItemInfo>();

            // Flow counts as on only when the template enables it and also names a positive flow
            // id. For example, EnabledFlow true with FlowID 0 gives "0" for EnableFlow and skips
            // the node lookup.
            bool enableFlow = template.EnabledFlow && template.FlowID > 0;
            re.ConfigData.Add(new System.Collections.Generic.KeyValuePair<string, string>("EnableFlow", enableFlow ? "1" : "0"));
            // Starts true and is cleared only when the rule-built serial number comes back blank.
            // It therefore records whether the number came from a bill rule, and it later locks
            // the SerialNumber field.
            bool isSupportBillRule = true;
            // The Essence edition always uses multi-line entry; otherwise the system fee
            // configuration decides. The same value sets model.EditMethod and chooses which set of
            // amount and subject fields is built after the common header fields.
            FeeInputFormat defaultFeeInputFormat = ModuleValidateManager.Instance.IsEssenceCRM ? FeeInputFormat.MultiLine : SystemConfigManager.Create<FeeConfigInfo>().FeeInputFormat;

            var model = new FeeDetail();
            // The caller's most recent fee claim supplies the check and sign types, so a new claim
            // starts with the same choices. If there is no such claim, or either value is null,
            // the defaults are simultaneous checking and sign-before.
            FeeDetail detail = feeManager.GetActivityDetailOfMyLast(CurrentUser.TypeID);
            if (detail != null)
            {
                model.CheckType = detail.CheckType == null ? CheckMethodType.Simultaneity : detail.CheckType.Value;
                model.SignType = detail.SignType == null ? SignMethodType.BeforeSign : detail.SignType.Value;
            }
            else
            {
                model.CheckType = CheckMethodType.Simultaneity;
                model.SignType = SignMethodType.BeforeSign;
            }
            model.SerialNumber = new SerialNumberRuleManager(CurrentUser).BuildSerialNumber(CrmBizObjectType.Fee, 0);//规则生成系统编号。
            if (string.IsNullOrWhiteSpace(model.SerialNumber))//规则生成系统编号为空则自动生成。
            {
                model.SerialNumber = ZalvoLio.PubBusiness.CommonBusiness.UtilityManager.GetSerialNumber(CrmBizObjectType.Fee, CurrentUser.TypeID);
                // This number came from the fallback generator rather than a rule. The
                // SerialNumber field therefore stays editable unless the flow node lists it as
                // read-only.
                isSupportBillRule = false;
            }
            model.Subject = string.Empty;
            // Formats the current time with the common format and parses it back, so the stored
            // value keeps only what that format keeps.
            model.ActualOccurTime = Convert.ToDateTime(DateTimeExt.ToCommonFormat(DateTime.Now));
            model.EditMethod = defaultFeeInputFormat;
            model.Description = string.Empty;
            model.TypeID = string.Empty;
            // Department and fee user default to the caller, so a new claim is for the caller
            // until the user changes these fields.
            model.Department = CurrentUser.DepartmentTypeId;
            model.DepartmentName = CurrentUser.DepartmentName;

            model.FeeUseTypeID = CurrentUser.TypeID;
            model.FeeUseName = CurrentUser.Name;

            re.MasterFields.Entity = model;
            // These lists stay empty when flow is off, so every Contains check below returns
            // false: nothing is hidden and everything is editable. The one exception is a
            // rule-built serial number, which is still locked.
            System.Collections.Generic.List<string> HideFieldList = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> ReadOnlyFieldList = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> DetailFormFieldItems = new System.Collections.Generic.List<string>();

            if (enableFlow)
            {
                // Reached only when flow is on, so FlowID is positive here.
                var fManager = new WorkFlowManager(CurrentUser);
                //根据发起人获取第一个节点和表单
                int curFormId = 0, curNodeType = 0, curNodeId = 0; string curNodeName = "";
                // This finds the current node of the configured flow, starting from an empty
                // initiator. Only curNodeId is used afterwards.
                fManager.GetFormIdByCurFlow(string.Empty, template.FlowID, out curFormId, out curNodeId, out curNodeName, out curNodeType);
                // Form 0 is passed, so the hidden, read-only and detail lists come from the node's
                // starting settings for a new claim.
                fManager.GetLimitFieldsByNodeForm(curNodeId, 0, out HideFieldList, out ReadOnlyFieldList, out DetailFormFieldItems, CrmBizObjectType.Fee, template != null ? template.TempletID : 0);
            }

            // Master fields describe the claim header. Detail fields describe each expense row and
            // are filled only in multi-line mode.
            System.Collections.Generic.List<ConstDefineCustomSettingInfo> MasterFieldList = new System.Collections.Generic.List<ConstDefineCustomSettingInfo>();
            System.Collections.Generic.List<ConstDefineCustomSettingInfo> DetailFieldList = new System.Collections.Generic.List<ConstDefineCustomSettingInfo>();

            // Each entry is a fixed field description. IsSecrecy 1 hides the field and CanEdit 0
            // makes it read-only; both are looked up by name in the node's lists. List order here
            // becomes the order of the mobile fields.
            MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("Subject") ? 1 : 0, CoTempletID = 1, IsSysData = 2, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.ShortTextbox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "Subject", TagObjectValue = "费用主题", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "费用主题", CoTableField = "Subject", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("Subject") ? 0 : 1, TablePrefix = null, IsDynamic = false });
            // The serial number is read-only when it came from a bill rule or the node marks it.
            // For example, a rule-built number with an empty read-only list still gives CanEdit 0,
            // while a fallback number with an empty list gives CanEdit 1.
            MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("SerialNumber") ? 1 : 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.ShortTextbox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "SerialNumber", TagObjectValue = "费用编号", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "费用编号", CoTableField = "SerialNumber", IsShow = 1, CanEdit = (isSupportBillRule || ReadOnlyFieldList.Contains("SerialNumber")) ? 0 : 1, TablePrefix = null, IsDynamic = false });
            MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("DepartmentName") ? 1 : 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.TreeSelectBox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "Department", TagObjectValue = "使用部门", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "使用部门", CoTableField = "Department", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("DepartmentName") ? 0 : 1, TablePrefix = null, IsDynamic = false });

            // In the header, only the linked project and the description have IsAllowNull 1; every
            // other header field is required. The project options are attached in the mobile loop.
            MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("Classification1") ? 1 : 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 1, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.DropDownList, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "Classification1", TagObjectValue = "关联项目", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "关联项目", CoTableField = "Classification1", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("Classification1") ? 0 : 1, TablePrefix = null, IsDynamic = false });
            // The check type and sign type options come from their enum types in the mobile loop.
            // The selected values were already set on the model from the caller's last claim.
            MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("CheckType") ? 1 : 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.DropDownList, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "CheckType", TagObjectValue = "审批方式", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "审批方式", CoTableField = "CheckType", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("CheckType") ? 0 : 1, TablePrefix = null, IsDynamic = false });
            MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("SignType") ? 1 : 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.DropDownList, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "SignType", TagObjectValue = "签收方式", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "签收方式", CoTableField = "SignType", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("SignType") ? 0 : 1, TablePrefix = null, IsDynamic = false });

            MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("description") ? 1 : 0, CoTempletID = 1, IsSysData = 2, IsShowInAdd = 1, IsAllowNull = 1, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.LongTextbox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "Description", TagObjectValue = "描述", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "描述", CoTableField = "Description", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("description") ? 0 : 1, TablePrefix = null, IsDynamic = false });
            MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("FeeUseTypeID") ? 1 : 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.EmployeeSelectBox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "FeeUseTypeID", TagObjectValue = "使用人", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "使用人", CoTableField = "FeeUseTypeID", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("FeeUseTypeID") ? 0 : 1, TablePrefix = null, IsDynamic = false });

            // Single-line mode puts amount, fee subject and occur time on the header itself.
            // Multi-line mode builds no such header fields and moves the equivalents into each
            // expense row.
            if (defaultFeeInputFormat == FeeInputFormat.SingleLine)
            {
                MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("Sum") ? 1 : 0, CoTempletID = 1, IsSysData = 2, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.NumberTextbox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "Amount", TagObjectValue = "金额", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "金额", CoTableField = "Amount", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("Sum") ? 0 : 1, TablePrefix = null, IsDynamic = false });
                // Its TagObjectName, StyleID, is what the mobile loop matches to attach fee types
                // with their template data. The hide and read-only lookups use the name Style
                // instead.
                MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("Style") ? 1 : 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.DropDownList, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "StyleID", TagObjectValue = "费用科目", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "费用科目", CoTableField = "StyleID", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("Style") ? 0 : 1, TablePrefix = null, IsDynamic = false });
                MasterFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("RealDate") ? 1 : 0, CoTempletID = 1, IsSysData = 2, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.DateTime, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "ActualOccurTime", TagObjectValue = "费用发生时间", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "费用发生时间", CoTableField = "ActualOccurTime", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("RealDate") ? 0 : 1, TablePrefix = null, IsDynamic = false });
            }
            else
            {
                // Fee type, money, occur time, linked customer and remark ignore the node lists
                // and are always shown and editable. Only the row's user and department follow the
                // flow's hidden and read-only settings.
                DetailFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.DropDownList, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "FeeType", TagObjectValue = "费用科目", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "费用科目", CoTableField = "FeeType", IsShow = 1, CanEdit = 1, TablePrefix = null, IsDynamic = false });
                DetailFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = 0, CoTempletID = 1, IsSysData = 2, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.NumberTextbox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "Money", TagObjectValue = "金额", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "金额", CoTableField = "Money", IsShow = 1, CanEdit = 1, TablePrefix = null, IsDynamic = false });
                DetailFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = 0, CoTempletID = 1, IsSysData = 2, IsShowInAdd = 1, IsAllowNull = 0, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.DateTime, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "RealDate", TagObjectValue = "费用发生时间", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "费用发生时间", CoTableField = "RealDate", IsShow = 1, CanEdit = 1, TablePrefix = null, IsDynamic = false });
                DetailFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("FeeUseTypeID") ? 1 : 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 1, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.EmployeeSelectBox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "FeeUseTypeID", TagObjectValue = "使用人", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "使用人", CoTableField = "FeeUseTypeID", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("FeeUseTypeID") ? 0 : 1, TablePrefix = null, IsDynamic = false });
                DetailFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = HideFieldList.Contains("Department") ? 1 : 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 1, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.TreeSelectBox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "Department", TagObjectValue = "使用部门", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "使用部门", CoTableField = "Department", IsShow = 1, CanEdit = ReadOnlyFieldList.Contains("Department") ? 0 : 1, TablePrefix = null, IsDynamic = false });
                DetailFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = 0, CoTempletID = 1, IsSysData = 1, IsShowInAdd = 1, IsAllowNull = 1, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.MultiSelect, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "InterunitTypeId", TagObjectValue = "关联客户", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "关联客户", CoTableField = "InterunitTypeId", IsShow = 1, CanEdit = 1, TablePrefix = null, IsDynamic = false });
                DetailFieldList.Add(new ConstDefineCustomSettingInfo { SortOrder = 0, IsSecrecy = 0, CoTempletID = 1, IsSysData = 2, IsShowInAdd = 1, IsAllowNull = 1, Flag = FormFieldFlagType.System, IsDefault = 1, IfStartUse = true, RowPosition = null, ShowType = FormFieldShowType.LongTextbox, DefaultValueArray = string.Empty, IsDetail = 0, Digital = -1, StyleClass = string.Empty, GetValueFlag = FieldValueFlag.数据字段值, ClickFunction = string.Empty, ValueChangeFunc = string.Empty, FormID = 0, TagObjectName = "Remark", TagObjectValue = "备注", CoObject = CrmBizObjectType.Fee.ToString(), OldTagObjectName = "备注", CoTableField = "Remark", IsShow = 1, CanEdit = 1, TablePrefix = null, IsDynamic = false });
            }
            // fieldMap pairs a tag name with the entity's value and display property names.
            // treeFieldMap gives the tree type for tree-style pickers.
            var fieldMap = MapHelper.getFeeField();
            var treeFieldMap = MapHelper.getTreeCode();
            var mfields = new System.Collections.Generic.List<ConstDefineCustomSettingInfoMobile>();
            MasterFieldList.ForEach(item =>
            {
                // Copies the like-named properties into the mobile type. IsReadonly is then true
                // only for CanEdit 0, so a null CanEdit counts as editable.
                var field = item.CopySameObjectProperty2Other<ConstDefineCustomSettingInfo, ConstDefineCustomSettingInfoMobile>();
                field.IsReadonly = item.CanEdit.HasValue && item.CanEdit == 0;
                // A field whose tag is missing from the map keeps its copied values and gets no
                // entity property names.
                if (fieldMap.ContainsKey(field.TagObjectName))
                {
                    field.EntityPropertyName = fieldMap[field.TagObjectName].Key;
                    field.EntityDisplayPropertyName = fieldMap[field.TagObjectName].Value;
                }
                if (treeFieldMap.ContainsKey(field.TagObjectName))
                {
                    field.TreeType = treeFieldMap[field.TagObjectName];
                }

                if (field.TagObjectName == "Classification1")
                {
                    // Linked project options come from the dynamic fee object type list for this
                    // user.
                    field.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetDynamicFieldValueRange(EnumType.FeeCoObjectType, CurrentUser);
                }
                else if (field.TagObjectName == "CheckType")
                {
                    // Check and sign options are built from their enum types, so the choices match
                    // the values set on the model above.
                    field.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetNamedFieldValueRange(typeof(CheckMethodType), CurrentUser);
                }
                else if (field.TagObjectName == "SignType")
                {
                    field.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetNamedFieldValueRange(typeof(SignMethodType), CurrentUser);
                }
                else if (field.TagObjectName == "StyleID")
                {
                    // Each fee type option carries more than a name. It also holds that type's
                    // template check order, send method, checkers and signers, so choosing a type
                    // can prefill these on the client. A null or empty type list yields an empty
                    // option list, not null.
                    var optionDataSource = new System.Collections.Generic.List<FeeTypeMobileInfo>();
                    var items = LorneDor.Bll.Utility.GetDynamicEnumList(EnumType.ActivityType, CurrentUser);
                    if (items != null && items.Count > 0)
                    {
                        var tempMgr = new TypeTemplateManager(CurrentUser);
                        foreach (var s in items)
                        {
                            // One template lookup is made per fee type, in list order.
                            var typeTemplate = tempMgr.GetTypeTemplateDetails(s.Id, TypeTemplate.Fee);
                            var itemModel = new FeeTypeMobileInfo { TypeID = s.Id, TypeName = s.Name, CheckType = typeTemplate.OrderOfSign, SignType = typeTemplate.WayOfSendMessage };
                            // CheckerList and SingerList stay null when the template has no
                            // checkers or signers, rather than becoming empty lists.
                            if (typeTemplate.Checker.IsNotNullOrEmpty())
                            {
                                itemModel.CheckerList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
                                typeTemplate.Checker.ForEach(p => itemModel.CheckerList.Add(new System.Collections.Generic.KeyValuePair<string, string>(p.TypeID, p.Name)));
                            }
                            if (typeTemplate.Signer.IsNotNullOrEmpty())
                            {
                                itemModel.SingerList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
                                typeTemplate.Signer.ForEach(p => itemModel.SingerList.Add(new System.Collections.Generic.KeyValuePair<string, string>(p.TypeID, p.Name)));
                            }
                            optionDataSource.Add(itemModel);
                        }
                    }
                    // Fee types go into ValueRangeWithObject instead of the key-value range,
                    // because each option is a full FeeTypeMobileInfo object.
                    field.ValueRangeWithObject = optionDataSource.ToList<object>();

                }
                field.IsReadonly = item.CanEdit.HasValue && item.CanEdit == 0;
                // Mobile fields are added in MasterFieldList order, so the header's client-side
                // order follows the order of the Add calls above.
                mfields.Add(field);
            });
            re.MasterFields.FieldInfo = mfields;

            var dfields = new System.Collections.Generic.List<ConstDefineCustomSettingInfoMobile>();
            // Unlike the master loop, tree type and FeeType options are set here only when the tag
            // is found in fieldMap.
            DetailFieldList.ForEach(item =>
            {
                var field = item.CopySameObjectProperty2Other<ConstDefineCustomSettingInfo, ConstDefineCustomSettingInfoMobile>();
                if (fieldMap.ContainsKey(field.TagObjectName))
                {
                    field.EntityPropertyName = fieldMap[field.TagObjectName].Key;
                    field.EntityDisplayPropertyName = fieldMap[field.TagObjectName].Value;

                    if (treeFieldMap.ContainsKey(field.TagObjectName))
                    {
                        field.TreeType = treeFieldMap[field.TagObjectName];
                    }
                    if (field.TagObjectName == "FeeType")
                    {
                        // The row fee type gets plain key-value options from the activity type
                        // list, without the checker and signer data the header StyleID field
                        // carries.
                        field.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetDynamicFieldValueRange(EnumType.ActivityType, CurrentUser);
                    }
                }
                // CanEdit is always set on detail fields, so IsReadonly reflects only the node's
                // read-only list for user and department.
                field.IsReadonly = item.CanEdit.HasValue && item.CanEdit == 0;
                dfields.Add(field);
            });
            // In single-line mode this is an empty list, so the client shows no row fields.
            re.Detail1Fields.FieldInfo = dfields;

            // A blank expense row gives the client a starting entity for each new detail row.
            var blankItem = new FeeItemInfo();
            re.Detail1Fields.Entity = blankItem;
            // The result always reports success and carries exactly one entity, the assembled
            // config object.
            var r = new FetchResult { IsSuccess = true, Entities = new System.Collections.Generic.List<object> { re } };
            return r;

        }
    }
}
