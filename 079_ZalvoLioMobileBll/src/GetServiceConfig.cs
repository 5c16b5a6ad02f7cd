/*
 * Builds everything a mobile client needs to show a new-service form for the requested
 * StyleTypeID. The style's template ID drives the field list, the optional product-detail fields,
 * the extension fields and the template's flow settings. When the template has an enabled flow,
 * the current flow node decides which fields are read-only or secret. Both field lists are mapped
 * into mobile field settings and returned together with a prefilled default service record,
 * map-field metadata and seven dynamic enum lists, as one ServiceConfig entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZalvoLio.Model;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Mobile.Map;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Business.Flow;
using ZalvoLio.Common.Util;
using Utility = LorneDor.Bll.Utility;

namespace ZalvoLio.Mobile.Bll
{
    public class GetServiceConfig : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            // The as cast yields null when the parameter value is not a string.
            string StyleTypeID = cmd.Parameters["StyleTypeID"] as string;

            ServiceManager manager = new ServiceManager(this.CurrentUser);
            TemplateFieldManager fieldManager = new TemplateFieldManager(this.CurrentUser);
            CRMSystemTemplateManager temManager = new CRMSystemTemplateManager(this.CurrentUser);
            bool isEssenceCRM = ModuleValidateManager.Instance.IsEssenceCRM;

            // Every later lookup (fields, product details, extension fields, template and flow
            // limits) uses this one template ID.
            int templateID = manager.GetServiceTemplateID(StyleTypeID);
            
            List<ZalvoLio.Model.ConstDefineCustomSettingInfo> fieldList = fieldManager.GetFieldList(new FieldTemplateListQueryFilter()
            {
                CobjectType = CrmBizObjectType.Service,
                TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed,
                TemplateId = templateID
            });

            // Moves the style field ahead of every other field once the list is sorted. Find
            // returns null when the template has no TAG_Service_Style field, and then no field is
            // moved.
            var styleField = fieldList.Find(item => item.TagObjectName == "TAG_Service_Style");
            // The SortOrder override happens before the Sort call below, so the sort sees the new
            // value.
            if (styleField != null) styleField.SortOrder = -999999999;
            fieldList.Sort(manager.SortCoTempleate);

            // Product-detail fields are loaded only when the main list has a ProductAll field;
            // otherwise productDetailFieldList stays null and DetailField ends up as an empty
            // list.
            ZalvoLio.Model.ConstDefineCustomSettingInfo cdcsiProduct = fieldList.Find(item => item.CoTableField == "ProductAll");
            List<ZalvoLio.Model.ConstDefineCustomSettingInfo> productDetailFieldList = null;
            if (cdcsiProduct != null)
            {
                // Detail fields are requested for the AddWeiXinApp page type of this template.
                productDetailFieldList = fieldManager.GetDetailFiled(CrmBizObjectType.Service, templateID, (int)PageType.AddWeiXinApp);

                if (productDetailFieldList != null && productDetailFieldList.Count > 0)
                {
                    // Fields whose IsShowInAdd is 0 are dropped, so only fields meant for the add
                    // page remain.
                    productDetailFieldList.RemoveAll(item => item.IsShowInAdd == 0);
                }

                // The list returned by SetProductFiledNames replaces the filtered list and is then
                // sorted with the same comparison as the main fields.
                productDetailFieldList = manager.SetProductFiledNames(productDetailFieldList);
                productDetailFieldList.Sort(manager.SortCoTempleate);
            }

            // Extension fields are appended after the main list was sorted, so they keep the order
            // GetExtFiledsList returned and always follow the template fields.
            List<ZalvoLio.Model.ConstDefineCustomSettingInfo> list = manager.GetExtFiledsList(templateID, false);
            if (list != null && list.Count > 0)
            {
                fieldList.AddRange(list);
            }
            
            // Default values for a new record: department and executor come from the current user
            // in "id,name" form, e.g. ID E1 and name N give "E1,N"; request and response dates are
            // the current time passed through ToCommonFormat and parsed back, and a fresh serial
            // number is fetched on each call.
            ServiceInfoMobile serviceInfo = new ServiceInfoMobile()
            {
                Department = CurrentUser.DepartmentTypeId,
                DepartmentName = string.Format("{0},{1}", CurrentUser.DepartmentTypeId, CurrentUser.DepartmentName),
                ExcutorTypeID = CurrentUser.TypeID,
                ExcutorName = string.Format("{0},{1}", CurrentUser.TypeID, CurrentUser.Name),
                RequestDate = Convert.ToDateTime(DateTime.Now.ToCommonFormat()),
                ResponseDate = Convert.ToDateTime(DateTime.Now.ToCommonFormat()),
                SerialNumber = ZalvoLio.PubBusiness.CommonBusiness.UtilityManager.GetSerialNumber(CrmBizObjectType.Service, CurrentUser.TypeID),
                DynamicPropertys = new Dictionary<string, object>()
            };

            //处理属性
            CRMSystemTemplateInfo tempInfo = temManager.GetTemplate(templateID);
            // These lists stay empty when the template has no flow, so every field is then
            // editable and none is secret.
            List<string> noReadList = new List<string>();
            List<string> noWriteList = new List<string>();
            List<string> inputList = new List<string>();
            // curNodeId is assigned only inside the flow branch and is read only there.
            int curNodeId;

            // Flow limits apply only when the flow is enabled and FlowID is positive.
            if (tempInfo.EnabledFlow && tempInfo.FlowID > 0)
            {
                int i;
                string curNodeName;
                WorkFlowManager fm = new WorkFlowManager(this.CurrentUser);
                // The same out variable i receives two of the outputs, so only the later value
                // remains. Only curNodeId is used after the call.
                fm.GetFormIdByCurFlow("", tempInfo.FlowID, out i, out curNodeId, out curNodeName, out i);
                // The current node's form limits fill the no-read, no-write and input lists for
                // service fields of this template.
                fm.GetLimitFieldsByNodeForm(curNodeId, 0, out noReadList, out noWriteList, out inputList, CrmBizObjectType.Service, templateID);
            }

            ServiceConfig serviceConfig = new ServiceConfig();

            var cdcsiList = new List<ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo>();
            // The same value 1 is used for every field in both the main and the product-detail
            // lists.
            var isAllowNull = 1;
            foreach (var item in fieldList)
            {
                // A field named in noWriteList becomes CanEdit 0. Every other field is CanEdit 1,
                // so the flag is the inverse of CanEdit.
                bool isReadonly = noWriteList.Contains(item.CoTableField);
                // A field named in noReadList is sent with IsSecrecy 1, otherwise 0.
                bool isSecrecy = noReadList.Contains(item.CoTableField);
                // Most properties are copied as they are; IfStartUse null becomes false, a missing
                // Id becomes an empty string, and Flag and ShowType are sent as ints.
                cdcsiList.Add(new ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo()
                {
                    CoTableField = item.CoTableField,
                    IsShow = item.IsShow,
                    CanEdit = isReadonly ? 0 : 1,
                    TablePrefix = item.TablePrefix,
                    IsDynamic = item.IsDynamic,
                    SortOrder = item.SortOrder,
                    IsSecrecy = isSecrecy ? 1 : 0,
                    CoTempletID = item.CoTempletID,
                    IsSysData = item.IsSysData,
                    IsShowInAdd = item.IsShowInAdd,
                    IsAllowNull = isAllowNull, //编辑页面的所有字段值设置为“不可空”
                    Flag = (int)item.Flag,
                    IsDefault = item.IsDefault,
                    IFStartUse = item.IfStartUse ?? false,
                    RowPosition = item.RowPosition,
                    ShowType = (int)item.ShowType,
                    DefaultValueArray = item.DefaultValueArray,
                    Id = item.Id.HasValue ? item.Id.Value.ToString() : string.Empty,
                    IsDetail = item.IsDetail,
                    Digital = item.Digital,
                    StyleClass = item.StyleClass,
                    ClickFunction = item.ClickFunction,
                    ValueChangeFunc = item.ValueChangeFunc,
                    FormID = item.FormID,
                    TagObjectName = item.TagObjectName,
                    TagObjectValue = item.TagObjectValue,
                    CoObject = item.CoObject,
                    OldTagObjectName = item.OldTagObjectName,
                    
                });
            }

            List<ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo> productDetailList = new List<ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo>();
            if (productDetailFieldList != null)
            {
                foreach (var item in productDetailFieldList)
                {
                    // Product-detail fields are checked against the same flow lists by
                    // CoTableField, so a column limited in the flow is limited here too.
                    bool isReadonly = noWriteList.Contains(item.CoTableField);
                    bool isSecrecy = noReadList.Contains(item.CoTableField);
                    productDetailList.Add(new ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo()
                    {
                        CoTableField = item.CoTableField,
                        IsShow = item.IsShow,
                        CanEdit = isReadonly ? 0 : 1,
                        TablePrefix = item.TablePrefix,
                        IsDynamic = item.IsDynamic,
                        SortOrder = item.SortOrder,
                        IsSecrecy = isSecrecy ? 1 : 0,
                        CoTempletID = item.CoTempletID,
                        IsSysData = item.IsSysData,
                        IsShowInAdd = item.IsShowInAdd,
                        IsAllowNull = isAllowNull, //编辑页面的所有字段值设置为“不可空”
                        Flag = (int)item.Flag,
                        IsDefault = item.IsDefault,
                        IFStartUse = item.IfStartUse ?? false,
                        RowPosition = item.RowPosition,
                        ShowType = (int)item.ShowType,
                        DefaultValueArray = item.DefaultValueArray,
                        Id = item.Id.HasValue ? item.Id.Value.ToString() : string.Empty,
                        IsDetail = item.IsDetail,
                        Digital = item.Digital,
                        StyleClass = item.StyleClass,
                        ClickFunction = item.ClickFunction,
                        ValueChangeFunc = item.ValueChangeFunc,
                        FormID = item.FormID,
                        TagObjectName = item.TagObjectName,
                        TagObjectValue = item.TagObjectValue,
                        CoObject = item.CoObject,
                        OldTagObjectName = item.OldTagObjectName,
                    });
                }
            }

            // DetailField is never null: it is an empty list when there was no ProductAll field.
            serviceConfig.DetailField = productDetailList;
            serviceConfig.Cdcsi = cdcsiList;
            serviceConfig.ServiceInfo = serviceInfo;
            // Field, product-field and tree-code mappings come from MapHelper and do not depend on
            // the template.
            serviceConfig.MapField = MapHelper.getServiceField();
            serviceConfig.ProductMapField = MapHelper.getProductField();
            serviceConfig.MapTreeCode = MapHelper.getTreeCode();
            
            //枚举值
            Dictionary<string, List<EnumInfo>> enumList = new Dictionary<string, List<EnumInfo>>();
            // The keys are the names the client looks up; Dictionary.Add throws on a repeated key,
            // and all seven keys here are distinct.
            enumList.Add("ServiceState", Utility.GetDynamicEnumList(EnumType.ServiceState, CurrentUser));

            enumList.Add("FeeName", Utility.GetDynamicEnumList(EnumType.ServiceFeeType, CurrentUser));
            enumList.Add("QualityName", Utility.GetDynamicEnumList(EnumType.Service_Quality, CurrentUser));
            enumList.Add("Combox1Name", Utility.GetDynamicEnumList(EnumType.ServiceAdvise, CurrentUser));
            enumList.Add("Combox2Name", Utility.GetDynamicEnumList(EnumType.ServiceRESU, CurrentUser));
            enumList.Add("UName", Utility.GetDynamicEnumList(EnumType.ServiceUrgent, CurrentUser));
            enumList.Add("TName", Utility.GetDynamicEnumList(EnumType.ServiceType, CurrentUser));
            serviceConfig.EnumDic = enumList;

            // The whole configuration is returned as the single entity of the result.
            return new FetchResult
            {
                IsSuccess = true,
                Entities = new List<dynamic>() { serviceConfig }
            };
        }
    }
}
