/*
 * Builds the form description a mobile client needs to add a contact. After a rights check, it
 * loads the contact field template used by the new/edit screen and puts a customer-selection field
 * in front of it. Each field is then converted to its mobile form and given entity property names,
 * tree types and fixed or database-backed value lists. The result is one CrmBizObjectConfigInfo
 * holding a blank contact entity and the field list, wrapped in a successful FetchResult. An
 * exception inside the try becomes a failed FetchResult carrying only the exception message.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Template;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using LinkManInfo = ZalvoLio.Mobile.Model.LinkManInfo;

namespace ZalvoLio.Mobile.Bll
{
    //获取添加联系人视图
    public class AddLinkManView : ZalvoLio.Mobile.Map.BllBase
    {
        public override Map.FetchResult Excute(string cmdJson)
        {
            // Deserialization sits outside the try block, so malformed cmdJson throws to the
            // caller instead of producing a failed FetchResult.
            CmdLight cmdObj =JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            try
            {
                PubBusiness.RightManage.RightManager rightManager =new PubBusiness.RightManage.RightManager(CurrentUser);
                // If this add-right check for contacts throws, the catch below returns IsSuccess
                // false with the exception message.
                rightManager.HasOperationRight(ZalvoLio.Model.RightModuleOpType.LinkManOper, ZalvoLio.Model.OperationRightType.Add);

                TemplateFieldManager templateFieldManager=new TemplateFieldManager(this.CurrentUser);
                CrmBizObjectConfigInfo<LinkManInfo> configInfo =new CrmBizObjectConfigInfo<LinkManInfo>();
                // ConfigData is sent as an empty list; the client receives its data through the
                // master field block.
                configInfo.ConfigData = new List<object>();  
                    
                configInfo.MasterFields = new CrmBizObjectFieldsInfo<LinkManInfo>();
               
                // The entity carries the initial values of the new contact, and only Inactive is
                // set here.
                LinkManInfo linkManInfo=new LinkManInfo();
                linkManInfo.Inactive = 0;//默认为激活状态
                configInfo.MasterFields.Entity = linkManInfo;

                // Requests every field type of contact template 1 as used by the new/edit screen;
                // the customer field inserted below carries the same template id 1.
                ZalvoLio.Model.FieldTemplateListQueryFilter filter =new ZalvoLio.Model.FieldTemplateListQueryFilter();
                filter.CobjectType = ZalvoLio.Model.CrmBizObjectType.Linkman;
                filter.FieldType = ZalvoLio.Model.FieldTemplateFieldType.All;
                filter.TemplateId = 1;
                filter.TemplateUsedType = ZalvoLio.Model.FieldTemplateUsedType.NewOrEditUiUsed;
                var fieldlist= templateFieldManager.GetFieldList(filter);


                // Inserting at index 0 puts the customer selector first in the form. It is a
                // non-editable cascading drop-down of ShowType Interunit, bound to the
                // InterunitTypeID column, marked as system data and shown on add. SaveLinkMan
                // refuses a contact whose InterunitTypeID is blank.
                fieldlist.Insert(0, new ZalvoLio.Model.ConstDefineCustomSettingInfo()
                {
                    TagObjectValue = "客户名称",
                    CoTableField = "InterunitTypeID",
                    TagObjectName = "TAG_LINKMAN_INTERUNIT_NAME",
                    IsSysData = 1,
                    IsShowInAdd = 1,
                    Flag = ZalvoLio.Model.FormFieldFlagType.DropDownCascade,
                    CoTempletID = 1,
                    ShowType = ZalvoLio.Model.FormFieldShowType.Interunit,
                    CanEdit=0,
                    IsDynamic=false
                });
                // map is keyed by TagObjectName, and each value pairs the entity property (Key)
                // with its display property (Value); treemap gives the tree type for tags that
                // have one.
                var map = MapHelper.getLinkmanField();
                var treemap = MapHelper.getTreeCode();
                List<ZalvoLio.Model.Mobile.ConstDefineCustomSettingInfoMobile> mfields=new List<ConstDefineCustomSettingInfoMobile>();
                fieldlist.ForEach(item => {
                    // Each template field is copied into its mobile counterpart by matching
                    // properties and then enriched; a tag absent from map or treemap keeps the
                    // copied values.
                    var sitem = ObjectUtil.CopySameObjectProperty2Other<ZalvoLio.Model.ConstDefineCustomSettingInfo, ZalvoLio.Model.Mobile.ConstDefineCustomSettingInfoMobile>(item);
                    if (map.ContainsKey(sitem.TagObjectName))
                    {
                        sitem.EntityPropertyName = map[sitem.TagObjectName].Key;
                        sitem.EntityDisplayPropertyName = map[sitem.TagObjectName].Value;
                    }
                    if (treemap.ContainsKey(sitem.TagObjectName))
                    {
                        sitem.TreeType = treemap[sitem.TagObjectName];
                    }

                    // The tag-specific branches run after the map lookups, so they can override
                    // them. Exactly one branch applies to each field, and the
                    // TextComboDataDictionary rule in the final else reaches only tags not named
                    // here.
                    if (sitem.TagObjectName == "TAG_LINKMAN_BIRTHDAY")
                    {
                        sitem.GetValueFlag = ZalvoLio.Model.FieldValueFlag.ObjectProperty;
                    }
                    else if (sitem.TagObjectName == "TAG_LINKMAN_SEX")
                    {
                        // Each pair maps a key to the Chinese label for male and female.
                        sitem.ValueRangeWithKeyValue = new List<KeyValuePair<string, string>>()
                        { 
                            new KeyValuePair<string,string>("Male","男")
                            ,new KeyValuePair<string,string>("FeMale","女")
                            ,
                         };
                    }
                    else if (sitem.TagObjectName == "TAG_LINKMAN_INACTIVE")
                    {
                        // Inactive is offered as "0" (no) and "1" (yes), which matches the default
                        // Inactive = 0 on the entity above.
                        sitem.ValueRangeWithKeyValue = new List<KeyValuePair<string, string>>()
                        { 
                            new KeyValuePair<string,string>("0","否")
                            ,new KeyValuePair<string,string>("1","是")
                         };
                    }
                    else if (sitem.TagObjectName == "TAG_LINKMAN_DEPARTMENT")
                    {
                        sitem.ShowType = ZalvoLio.Model.FormFieldShowType.Tree;
                    }
                    else if (sitem.TagObjectName == "TAG_LINKMAN_CLASSIFICATION1")
                    {
                        // The classification options are read from the database in SortOrder on
                        // every call. A null or empty result leaves the field with an empty option
                        // list.
                        var classlist=  new List<KeyValuePair<string, string>>();

                        CmdWrapper cmd=CmdHelper.CommandText<EnumInfo>(); 
                         cmd.Text = "SELECT id,[Name] FROM  [dbo].[CRM_LinkManClassification1] ORDER BY [SortOrder] "; 
                        var rs= DbContext.Execute(cmd);

                        if (rs != null && rs.Entities.Count > 0)
                        {
                            foreach (EnumInfo info in rs.Entities)
                            {
                                classlist.Add(new KeyValuePair<string, string>(info.Id, info.Name));
                            }
                        }

                        sitem.ValueRangeWithKeyValue = classlist;
                    }
                    else
                    { 
                        // In the fallback branch, data-dictionary combo fields are marked to take
                        // their value from an object property.
                        if (sitem.ShowType==ZalvoLio.Model.FormFieldShowType.TextComboDataDictionary)
                        {
                            sitem.GetValueFlag = ZalvoLio.Model.FieldValueFlag.ObjectProperty;
                        }
                    }
                    mfields.Add(sitem);
                });
                configInfo.MasterFields.FieldInfo = mfields;


                //添加联系人视图

                return (new FetchResult()
                {
                    IsSuccess=true,
                    Entities = new List<object>() { configInfo }
                });

            }
            catch(Exception e)
            {

                // Any exception inside the try, including one from the classification query,
                // becomes a failed result that carries only the message.
                return (new FetchResult() { 
                    IsSuccess=false,
                    Msg=e.Message
                    });
            }

        }
    }
}
