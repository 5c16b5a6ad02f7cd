/*
 * Builds the form description a mobile client needs to create a new activity, for the type
 * template named by styleTypeId. Excute reads the template and records whether its workflow is on.
 * It fills a default ActivityDetail with a serial number, check and sign methods taken from the
 * user's last activity, auditors, signers and department. It then loads the template's field list,
 * and when the workflow is on, the hidden and read-only lists of the flow's current node drive
 * each field's IsSecrecy and CanEdit. Two fixed dropdown fields for CheckType and SignType are
 * appended, and every field is copied into its mobile form with entity property names, tree types
 * and value ranges.
 */
using ZalvoLio.Business.Flow;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using ActivityManager = ZalvoLio.BLL.ActivityManager;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取新建活动字段
    /// </summary>
    public class GetActivityField : BllBase
    {
        /// <summary>
        /// 获取新建活动字段
        /// </summary>
        /// <returns></returns>
        public override FetchResult Excute(string cmdJson)
        {
            CmdLight param = Newtonsoft.Json.JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            // The "as string" cast gives null when the value is not a string, and that null is
            // then passed on as the template id.
            string styleTypeId = (param.Parameters as IDictionary<string, object>)["styleTypeId"] as string;
            ActivityManager activityManager = new ActivityManager();
            // activityType may be null, and each later use checks for that. When it is null the
            // workflow stays off, and the model gets only the default check and sign methods with
            // no auditor or signer lists.
            TypeTemplateInfo activityType = new TypeTemplateManager(CurrentUser).GetTypeTemplateDetails(styleTypeId, TypeTemplate.Activity);
            // The result carries two parts: ConfigData holds key/value flags for the client, and
            // MasterFields holds the default entity together with its field descriptions.
            CrmBizObjectConfigInfo<ActivityDetail> result = new CrmBizObjectConfigInfo<ActivityDetail>();
            result.ConfigData = new List<object>();
            result.MasterFields = new CrmBizObjectFieldsInfo<ActivityDetail>();

            //类型是否启用工作流
            bool isFlow = activityType != null && activityType.EnabledFlow == true && activityType.FlowID != null && activityType.FlowID > 0;
            // The flag travels as the string "1" or "0", not as a boolean.
            result.ConfigData.Add(new KeyValuePair<string, string>("EnableFlow", isFlow ? "1" : "0"));

            //图入库序列号、审批方式和签收方式的默认值
            ActivityDetail model = new ActivityDetail();
            // The new activity is tied to the chosen type template.
            model.StyleID = styleTypeId;
            bool isRuleSerial = true;
            // When the code rule yields no serial number, a generated one is used instead, and
            // isRuleSerial is cleared so the serial field's editability then follows the workflow's
            // read-only list.
            model.SerialNumber = new ZalvoLio.CodeRule.SerialNumberRuleManager(this.CurrentUser).BuildSerialNumber(CrmBizObjectType.Activity, 0);
            if (string.IsNullOrWhiteSpace(model.SerialNumber))
            {
                model.SerialNumber = ZalvoLio.PubBusiness.CommonBusiness.UtilityManager.GetSerialNumber(CrmBizObjectType.Activity, this.CurrentUser.TypeID);               
                isRuleSerial = false;
            }
            //审批方式和签收方式16.3.3规定从该用户的上一条活动带出
            if (activityType != null)
            {
                // The last activity is looked up by the current user's TypeID. If that activity
                // has no stored check or sign method, each missing value falls back to the same
                // defaults used when there is no last activity.
                ActivityDetail lastActivity = activityManager.GetActivityDetailOfMyLast(CurrentUser.TypeID);
                if (lastActivity != null)
                {
                    model.CheckType = lastActivity.CheckType == null ? CheckMethodType.Simultaneity : lastActivity.CheckType.Value;
                    model.SignType = lastActivity.SignType == null ? SignMethodType.BeforeSign : lastActivity.SignType.Value;
                }
                else
                {
                    model.CheckType = CheckMethodType.Simultaneity;
                    model.SignType = SignMethodType.BeforeSign;
                }
                // AuditorList is built only when the template names checkers. Otherwise it keeps
                // whatever value a fresh ActivityDetail has. Each entry pairs an employee TypeID
                // with the employee's name.
                if (activityType.Checker.IsNotNullOrEmpty())
                {
                    model.AuditorList = new List<KeyValuePair<string, string>>();
                    activityType.Checker.ForEach(p =>
                    {
                        model.AuditorList.Add(new KeyValuePair<string, string>(p.TypeID, p.Name));
                    });
                }
                // SignedList is filled from the template's signers in the same way.
                if (activityType.Signer.IsNotNullOrEmpty())
                {
                    model.SignedList = new List<KeyValuePair<string, string>>();
                    activityType.Signer.ForEach(p =>
                    {
                        model.SignedList.Add(new KeyValuePair<string, string>(p.TypeID, p.Name));
                    });
                }
            }
            else
            {
                model.CheckType = CheckMethodType.Simultaneity;
                model.SignType = SignMethodType.BeforeSign;
            }
            // The department defaults to the current user's own department, by id and by name.
            model.Department = this.CurrentUser.DepartmentTypeId;
            model.DepartmentName = this.CurrentUser.DepartmentName;          

            result.MasterFields.Entity = model;

            // These lists stay empty unless the workflow is on. With them empty, no field is
            // hidden and the only read-only field is a rule-built serial number.
            List<string> readonlyFields = new List<string>();
            List<string> inputFields = new List<string>();
            List<string> hideFields = new List<string>();

            if (isFlow)
            {
                //获取工作流限制的字段
                WorkFlowManager flowManager = new WorkFlowManager(this.CurrentUser);
                int curFormId; int curNodeType; int curNodeId; string curNodeName;
                // The node id that comes out here selects which node's field limits are read next.
                // The empty first argument and the form id, node name and node type outputs are
                // not used afterwards.
                flowManager.GetFormIdByCurFlow("", activityType.FlowID.Value, out curFormId, out curNodeId, out curNodeName, out curNodeType);
                // This call replaces all three lists through out parameters. A template with no ID
                // is passed as 0.
                flowManager.GetLimitFieldsByNodeForm(curNodeId, 0, out hideFields, out readonlyFields, out inputFields, CrmBizObjectType.Activity, activityType.ID ?? 0);
            }

            TemplateFieldManager manager = new TemplateFieldManager(CurrentUser);
            FieldTemplateListQueryFilter fieldFilter = new FieldTemplateListQueryFilter();
            fieldFilter.CobjectType = CrmBizObjectType.Activity;
            fieldFilter.TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed;

            // Creation and modification dates are left out of the list because they are not
            // entered on the new-activity form.
            var list = manager.GetFieldList(fieldFilter, new string[] { "TAG_ACTIVITY_CREATEDATE", "TAG_ACTIVITY_MODIFYDATE" }.ToList());
            bool isReadonly = false;
            bool isSecrecy = false;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                int isAllowNull;                
                // Only serial number, subject and department are marked required (isAllowNull 0);
                // every other template field may be left empty. The comparison is case-sensitive,
                // so the tags must match exactly as written.
                if (item.TagObjectName == "TAG_ACTIVITY_SERIALNUMBER" || item.TagObjectName == "TAG_ACTIVITY_SUBJECT" || item.TagObjectName == "TAG_Activity_Department")
                {
                    isAllowNull = 0;
                }
                else
                {
                    isAllowNull = 1;
                }
                // Membership in the workflow lists is tested before CoTableField is capitalised
                // below. The lists are therefore matched against the field name as the template
                // returns it.
                isReadonly = readonlyFields.Contains(item.CoTableField);
                // A serial number built by the code rule is always read-only, even if the workflow
                // does not name it.
                if (item.TagObjectName == "TAG_ACTIVITY_SERIALNUMBER" & isRuleSerial)
                {
                    isReadonly = isRuleSerial;
                }
                isSecrecy = hideFields.Contains(item.CoTableField);
                if (item.CoTableField != null && item.CoTableField.Length > 0)
                    item.CoTableField = char.ToUpper(item.CoTableField[0]) + item.CoTableField.Substring(1);
                item.IsSecrecy = isSecrecy ? 1 : 0;
                item.IsAllowNull = isAllowNull;
                // CanEdit is inverted: 0 means read-only, and it is set whenever the workflow's
                // read-only list names the field.
                item.CanEdit = isReadonly ? 0 : 1;
            }
            #region 规定入库字段CheckType和SignType
            // CheckType is added after the flag loop, so no workflow limit applies to it. It is
            // always visible, editable and required, and it is shown as a dropdown whose options
            // are filled in below.
            list.Add(new ConstDefineCustomSettingInfo()
              {
                  IsSecrecy = 0,
                  CoTempletID = 1,
                  IsSysData = 1,
                  IsShowInAdd = 1,
                  IsAllowNull = 0,
                  Flag = FormFieldFlagType.System,
                  IsDefault = 1,
                  RowPosition = null,
                  ShowType = FormFieldShowType.DropDownList,
                  DefaultValueArray = string.Empty,
                  IfStartUse = true,
                  IsDetail = 0,
                  Digital = -1,
                  StyleClass = string.Empty,
                  GetValueFlag = FieldValueFlag.数据字段值,
                  ClickFunction = string.Empty,
                  ValueChangeFunc = string.Empty,
                  FormID = 0,
                  TagObjectName = "CheckType",
                  TagObjectValue = "审批方式",
                  CoObject = CrmBizObjectType.Activity.ToString(),
                  OldTagObjectName = "审批方式",
                  CoTableField = "CheckType",
                  IsShow = 1,
                  CanEdit = 1,
                  TablePrefix = null,
                  IsDynamic = false
              });
            // SignType is appended with the same fixed settings as CheckType, and it also escapes
            // the workflow limits.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 1,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.System,
                IsDefault = 1,
                RowPosition = null,
                ShowType = FormFieldShowType.DropDownList,
                DefaultValueArray = string.Empty,
                IfStartUse = true,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.数据字段值,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "SignType",
                TagObjectValue = "签收方式",
                CoObject = CrmBizObjectType.Activity.ToString(),
                OldTagObjectName = "签收方式",
                CoTableField = "SignType",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false
            });
            #endregion
            // map gives, for a tag name, a pair whose Key becomes the entity property name and
            // whose Value becomes the display property name. treemap gives a tree type for a tag.
            // Tags missing from either map keep the copied defaults.
            var map = MapHelper.getActivityField();
            var treemap = MapHelper.getTreeCode();
            List<ConstDefineCustomSettingInfoMobile> mfields = new List<ConstDefineCustomSettingInfoMobile>();
            list.ForEach(item =>
            {
                // Properties with matching names are copied into the mobile type; the mobile-only
                // properties are set below.
                var temp = item.CopySameObjectProperty2Other<ConstDefineCustomSettingInfo, ConstDefineCustomSettingInfoMobile>();
                if (map.ContainsKey(temp.TagObjectName))
                {
                    temp.EntityPropertyName = map[temp.TagObjectName].Key;
                    temp.EntityDisplayPropertyName = map[temp.TagObjectName].Value;
                }
                if (treemap.ContainsKey(temp.TagObjectName))
                {
                    temp.TreeType = treemap[temp.TagObjectName];
                }
                // Each listed tag gets its dropdown options. The two classifications and two
                // comboboxes use the dynamic value lists, and CheckType and SignType use the names
                // of their enums. Other tags get no value range.
                if (temp.TagObjectName == "TAG_ACTIVITY_CLASSIFICATION1")
                {
                    temp.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetDynamicFieldValueRange(EnumType.ActivityClassification1, CurrentUser);
                }
                else if (temp.TagObjectName == "TAG_ACTIVITY_CLASSIFICATION2")
                {
                    temp.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetDynamicFieldValueRange(EnumType.ActivityClassification2, CurrentUser);
                }
                else if (temp.TagObjectName == "TAG_Activity_Commbox1")
                {
                    temp.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetDynamicFieldValueRange(EnumType.ActivityCombox1, CurrentUser);
                }
                else if (temp.TagObjectName == "TAG_Activity_Commbox2")
                {
                    temp.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetDynamicFieldValueRange(EnumType.ActivityCombox2, CurrentUser);
                }
                else if (temp.TagObjectName == "CheckType")
                {
                    temp.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetNamedFieldValueRange(typeof(CheckMethodType), CurrentUser);
                }
                else if (temp.TagObjectName == "SignType")
                {
                    temp.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetNamedFieldValueRange(typeof(SignMethodType), CurrentUser);
                }
                // IsReadonly is the inverse of CanEdit. A CanEdit left null counts as editable.
                temp.IsReadonly = item.CanEdit.HasValue && item.CanEdit.Value == 0;
                mfields.Add(temp);
            });
            result.MasterFields.FieldInfo = mfields;
            // The whole form description is returned as the single entity of a successful result.
            return new FetchResult()
            {
                IsSuccess = true,
                Entities = new List<object>() { result }
            };
        }
    }
}
