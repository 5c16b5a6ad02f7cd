/*
 * Builds the mobile form configuration for recording a processing step on a customer service
 * record. It loads the service named by the ServiceTypeID parameter, uses its Style to find the
 * process field template, and reads that template's fields. The result carries two config entries:
 * whether scheduling is enabled, and the schedule type choices. It also carries a default
 * ServiceProcessInfo entity for the current user and time, and a field list of two fixed fields,
 * up to five whitelisted template fields, then a fixed description field. Each field is converted
 * to the mobile type and given entity property names, tree types and value ranges, and one entity
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
using Newtonsoft.Json;
using ZalvoLio.Common.Util;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Model.Mobile;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;
using LorneDor.Bll;
using Utility = LorneDor.Bll.Utility;
using ServiceInfo = ZalvoLio.Model.ServiceInfo;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取客户服务处理界面配置
    /// </summary>
    public class GetServiceProcessConfig : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            // Parameters is treated as a string-keyed dictionary; `as string` leaves serviceId
            // null if the value is present but not a string.
            var param = JsonConvert.DeserializeObject<CmdLight>(cmdJson).Parameters;
            string serviceId = (param as IDictionary<string, object>)["ServiceTypeID"] as string;
            ServiceManager serviceManager = new ServiceManager(CurrentUser);
            ServiceInfo service = serviceManager.GetServiceDetails(serviceId);
            // The template is chosen by the service's Style, so services of different styles can
            // expose different process fields.
            int templateId = serviceManager.GetServiceTemplateID(service.Style);

            TemplateFieldManager mgr = new TemplateFieldManager(CurrentUser);
            // The filter narrows to process-usage templates for the Service object type and this
            // template id; the result feeds the whitelist loop below.
            FieldTemplateListQueryFilter filter = new FieldTemplateListQueryFilter();
            filter.CobjectType = CrmBizObjectType.Service;
            filter.TemplateUsedType = FieldTemplateUsedType.Process;
            filter.TemplateId = templateId;
            var list = mgr.GetFieldList(filter);

            // ConfigData holds KeyValuePair entries of different generic types, hence
            // List<object>; MasterFields receives the default entity and the field list later.
            CrmBizObjectConfigInfo<ServiceProcessInfo> cbo = new CrmBizObjectConfigInfo<ServiceProcessInfo>();
            cbo.ConfigData = new List<object>();
            cbo.MasterFields = new CrmBizObjectFieldsInfo<ServiceProcessInfo>();

            //是否启用日程相关功能
            cbo.ConfigData.Add(new KeyValuePair<string, string>("EnableSchedule",
                ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Task, CurrentUser.TypeID) ? "1" : "0"));
            // The schedule type choices are added even when EnableSchedule is "0"; that flag is
            // the string "1" or "0" from the Task module check for the user's TypeID.
            cbo.ConfigData.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>("ScheduleType",
                Utility.GetDynamicFieldValueRange(EnumType.ScheduleType, CurrentUser)));
          
            //客户服务对象初始化

            var serviceObj = new ServiceProcessInfo();
            // Now is formatted with ToCommonFormat and parsed back, so the default response time
            // carries only what that text form keeps.
            serviceObj.ResponseDate = Convert.ToDateTime(DateTime.Now.ToCommonFormat());
            serviceObj.ServiceEmployeeTypeID = CurrentUser.TypeID;
            serviceObj.ServiceEmployeeName = CurrentUser.Name;
            // New process steps default to not creating a schedule entry, with AllDay set and its
            // date at the same formatted current time.
            serviceObj.ToSchedule = false;
            serviceObj.AllDay = true;
            serviceObj.AllDayDate = Convert.ToDateTime(DateTime.Now.ToCommonFormat());
            cbo.MasterFields.Entity = serviceObj;
           
            // The two fixed fields lead the list: handler and actual response time, matching the
            // entity defaults set above (current user TypeID and now); both are required
            // (IsAllowNull 0) and editable.
            var fields = new List<ConstDefineCustomSettingInfo>
            {
                new ConstDefineCustomSettingInfo
            {
                // Every field built in this method has SortOrder 0; among them the only ordering
                // is list order: these two, the matching template fields in template order, then
                // the description.
                SortOrder = 0,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 1,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.Dynamic,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.Null,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "ServiceEmployeeTypeID",
                TagObjectValue = "服务处理人员",
                CoObject = CrmBizObjectType.ServiceProcess.ToString(),
                OldTagObjectName = "服务处理人员",
                CoTableField = "ServiceEmployeeTypeID",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false
            },
            new ConstDefineCustomSettingInfo
            {
                SortOrder = 0,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 2,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.DateTime,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.Calcute,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "ResponseDate",
                TagObjectValue = "实际处理时间",
                CoObject = CrmBizObjectType.ServiceProcess.ToString(),
                OldTagObjectName = "实际处理时间",
                CoTableField = "ResponseDate",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false
            }
            
            };

            // Only template fields whose TagObjectName is one of the five tags pass; the rest of
            // the template is dropped, and a tag missing from the template simply adds nothing.
            foreach (var item in list)
            {
                var array = new List<string>{"TAG_Service_Classification1","TAG_Service_FeeType","TAG_Service_Quality","TAG_Service_ServicePrice","TAG_Service_ServiceResult"};
                if (array.Contains(item.TagObjectName))
                {
                    // Template values are copied, except that SortOrder is 0 and IsAllowNull is
                    // forced to 0 so the field is required. CanEdit is 1, a null IfStartUse
                    // becomes false, and the service price is shown as TextNumeric whatever its
                    // template ShowType.
                    fields.Add(new ConstDefineCustomSettingInfo
                    {
                        SortOrder = 0,
                        IsSecrecy = item.IsSecrecy,
                        CoTempletID = item.CoTempletID,
                        IsSysData = item.IsSysData,
                        IsShowInAdd = item.IsShowInAdd,
                        IsAllowNull = 0,
                        Flag = item.Flag,
                        IsDefault = item.IsDefault,
                        IfStartUse = item.IfStartUse ?? false,
                        RowPosition = item.RowPosition,
                        ShowType = item.TagObjectName == "TAG_Service_ServicePrice" ? FormFieldShowType.TextNumeric : item.ShowType,
                        DefaultValueArray = item.DefaultValueArray,
                        IsDetail = item.IsDetail,
                        Digital = item.Digital,
                        StyleClass = item.StyleClass,
                        GetValueFlag = item.GetValueFlag,
                        ClickFunction = item.ClickFunction,
                        ValueChangeFunc = item.ValueChangeFunc,
                        FormID = item.FormID,
                        TagObjectName = item.TagObjectName,
                        TagObjectValue = item.TagObjectValue,
                        CoObject = item.CoObject,
                        OldTagObjectName = item.OldTagObjectName,
                        CoTableField = item.CoTableField,
                        IsShow = item.IsShow,
                        CanEdit = 1,
                        TablePrefix = item.TablePrefix,
                        IsDynamic = item.IsDynamic
                    });
                }
            }
            // The description field is appended last and, unlike every other field here, allows
            // null (IsAllowNull 1).
            fields .Add(new ConstDefineCustomSettingInfo
            {
                SortOrder = 0,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 2,
                IsShowInAdd = 1,
                IsAllowNull = 1,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.LongTextbox,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.Null,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "Description",
                TagObjectValue = "备注",
                CoObject = CrmBizObjectType.ServiceProcess.ToString(),
                OldTagObjectName = "备注",
                CoTableField = "Description",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false
            });
            /*--类型映射--*/
            var map = MapHelper.getServiceProcessField();
            //树的映射
            var treemap = MapHelper.getTreeCode();

            // Both MapHelper lookups are keyed by TagObjectName. The map gives a pair whose Key
            // and Value become the entity property and its display property, and treemap gives a
            // tree type.
            var mfields = new List<ConstDefineCustomSettingInfoMobile>();
            fields.ForEach(item =>
            {
                var newItem = item.CopySameObjectProperty2Other<ConstDefineCustomSettingInfo, ConstDefineCustomSettingInfoMobile>();
                // Fields absent from either map keep whatever the copy produced for those
                // properties.
                if (map.ContainsKey(newItem.TagObjectName))
                {
                    newItem.EntityPropertyName = map[newItem.TagObjectName].Key;
                    newItem.EntityDisplayPropertyName = map[newItem.TagObjectName].Value;
                }
                if (treemap.ContainsKey(newItem.TagObjectName))
                {
                    newItem.TreeType = treemap[newItem.TagObjectName];
                }
                // Only classification, fee type and quality get value ranges here; the price and
                // result fields get none.
                if (newItem.TagObjectName == "TAG_Service_Classification1")
                {
                    newItem.ValueRangeWithKeyValue = Utility.GetDynamicFieldValueRange(EnumType.ServiceType, CurrentUser);
                }
                else if (newItem.TagObjectName == "TAG_Service_FeeType")
                {
                    newItem.ValueRangeWithKeyValue = Utility.GetDynamicFieldValueRange(EnumType.ServiceFeeType, CurrentUser);
                }
                else if (newItem.TagObjectName == "TAG_Service_Quality")
                {
                    newItem.ValueRangeWithKeyValue = Utility.GetDynamicFieldValueRange(EnumType.ServiceQuality, CurrentUser);
                }
                mfields.Add(newItem);
            });

            // The converted list, in the same order as fields, becomes the master field info.
            cbo.MasterFields.FieldInfo = mfields;

            // Exceptions are not caught in this method, so a failed lookup reaches the caller
            // rather than a FetchResult with IsSuccess false.
            return new FetchResult
            {
                IsSuccess = true,
                Entities = new List<object>
                {
                    cbo
                }
            };

        }
    }
}
