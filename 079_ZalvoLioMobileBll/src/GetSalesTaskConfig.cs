/*
 * Builds the new-task form setup for a mobile client for a given sales-task style. It loads the
 * default sales-task template and collects its master fields plus the extension fields, then sorts
 * them. Next it drops product, quantity, money and creator fields and adds a next-contact-time
 * field. Each remaining field is converted to a mobile field definition with entity property
 * names, tree types and value ranges. When the template contains a "ProductAll" field, the product
 * detail fields are loaded as well. The result pairs a pre-filled master entity, with the current
 * user's department and executor and a plan end of tomorrow, with a detail entity that has
 * discount 1 and tax rate 0.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Common.Util;
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Mobile.Bll
{
    public class GetSalesTaskConfig : BllBase
    {

        /// <summary>
        /// Comparison used by List.Sort. A missing SortOrder is treated as 0 and is also written
        /// back into the field, so every field that gets compared ends up with a non-null
        /// SortOrder. For example, null against 5 compares 0 with 5 and returns -1, so the field
        /// without an order comes first.
        /// </summary>
        private int SortCoTempleate(ConstDefineCustomSettingInfo a, ConstDefineCustomSettingInfo b)
        {
            if (!a.SortOrder.HasValue)
                a.SortOrder = 0;

            if (!b.SortOrder.HasValue)
                b.SortOrder = 0;
            return a.SortOrder.Value.CompareTo(b.SortOrder.Value);
        }
        

        public override FetchResult Excute(string cmdJson)
        {
            // Default discount for the new product detail line. With 1, a new line starts
            // undiscounted.
            int discount = 1;
            // Read with `as`, so a missing or non-string value gives null, and that null is then
            // stored as the entity's Style.
            string styleTypeId = ((IDictionary<string, object>)JsonConvert.DeserializeObject<CmdLight>(cmdJson).Parameters)["styleTypeId"] as string;
            CRMSystemTemplateInfo sysTemplate = new CRMSystemTemplateManager(this.CurrentUser).GetDefaultTemplate(CrmBizObjectType.SalesTask, null);
           
            SalesTaskManager salesTaskBll = new SalesTaskManager(this.CurrentUser);


            CrmBizObjectConfigInfo<SalesTaskInfo, BillDetailProductInfo> result = new CrmBizObjectConfigInfo<SalesTaskInfo, BillDetailProductInfo>();
            result.MasterFields = new CrmBizObjectFieldsInfo<SalesTaskInfo>();
            result.Detail1Fields = new CrmBizObjectFieldsInfo<BillDetailProductInfo>();

            // PlanEndTime is tomorrow, formatted with the common format and parsed back, so the
            // stored value is whatever that format keeps.
            SalesTaskInfo entity = new SalesTaskInfo()
            {
                Department = this.CurrentUser.DepartmentTypeId,
                DepartmentName = this.CurrentUser.DepartmentName,
                Style = styleTypeId,
                DynamicPropertys = new Dictionary<string, object>(),
                ExcutorName = this.CurrentUser.Name,
                ExcutorTypeID = this.CurrentUser.TypeID,
                PlanEndTime = Convert.ToDateTime(DateTime.Today.AddDays(1)
                .ToCommonFormat())
            };
            result.MasterFields.Entity = entity;

            TemplateFieldManager cdcMgr = new TemplateFieldManager(this.CurrentUser);
            List<ConstDefineCustomSettingInfo> fields = cdcMgr.GetFieldList(new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.SalesTask,
                FieldType = FieldTemplateFieldType.MasterField,
                TemplateId = sysTemplate.TempletID,
                TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
            });

            //类型
            var styleField = fields.Find(item => item.TagObjectName == "TAG_SALESTASK_STYLE");
            // The very low order puts the type field ahead of every field with an ordinary
            // SortOrder once the list is sorted below.
            if (styleField != null) styleField.SortOrder = -999999999;

            //获取扩展字段
            List<ConstDefineCustomSettingInfo> extFields = salesTaskBll.GetExtFiledsList(sysTemplate.TempletID);
            // Extension fields are added before sorting, so they mix with the template fields by
            // SortOrder instead of trailing at the end.
            if (extFields != null && extFields.Count > 0)
                fields.AddRange(extFields);
            fields.Sort(SortCoTempleate);
            // This filter only affects fieldlist. The full fields list still contains the
            // "ProductAll" entry, which the detail section looks up later.
            var fieldlist = fields.FindAll(item => item.CoTableField != "ProductAll"

                   && !item.CoTableField.Contains("Commodity")
                   && item.TagObjectName != "TAG_SALESTASK_QTY"
                   && item.TagObjectName != "TAG_SALESTASK_LASTMONEY"
                    && item.TagObjectName != "虚拟利润"
                       && item.TagObjectName != "TAG_SALESTASK_CREATORNAME"
                       && item.TagObjectName != "TAG_SALESTASK_CREATEDATE"
                );
            //标签为“下次联系时间”的条目定义，此处强制生成
            fieldlist.Add(new ConstDefineCustomSettingInfo
            {
                CanEdit = 1,
                CoObject = "SalesTask",
                ShowType = FormFieldShowType.DatetimeTextbox,
                IsDynamic = false,
                IsAllowNull = 1,
                IsShowInAdd = 1,
                IsDetail = 0,
                IsSysData = 1,
                SortOrder = 0,
                TagObjectName = "TAG_SalesTask_NotifyTime",
                TagObjectValue = "下次联系时间",
                CoTableField = "NextNotifyTime",
                GetValueFlag = ZalvoLio.Model.FieldValueFlag.Default
            });

            // The NextNotifyTime field added above is appended after sorting, so it stays last
            // even though its SortOrder is 0. The map links a tag name to a pair: Key is the
            // entity property and Value is the display property.
            var map = MapHelper.getSalesTaskField();
            IDictionary<string, TreeType> treemap = MapHelper.getTreeCode();

            List<SaleTaskLevelInfo> levelInput = new SaleTaskLevelManager(this.CurrentUser).GetSaleTaskLevelList(styleTypeId, false);
            List<KeyValuePair<string, string>> levelList = new List<KeyValuePair<string, string>>();
            // Levels become (ID, Description) pairs for the bonus field's drop-down. A level
            // without an ID is listed as "0".
            levelInput.ForEach(item =>
            {
                levelList.Add(new KeyValuePair<string, string>(item.ID.HasValue ? item.ID.Value.ToString() : "0", item.Description));
            });

            // Co-property data is filled for the whole list before each item is converted, so the
            // copy below already includes it.
            cdcMgr.FillFieldCoPropertyField(fieldlist);

            List<ConstDefineCustomSettingInfoMobile> mfields = new List<ConstDefineCustomSettingInfoMobile>();
            fieldlist.ForEach(item =>
            {
                cdcMgr.FillFeildConditionField(item);
                // Properties with the same names are copied into the mobile type. The map lookups
                // then override the entity property names for known tags.
                ConstDefineCustomSettingInfoMobile im = ObjectUtil.CopySameObjectProperty2Other<ConstDefineCustomSettingInfo, ConstDefineCustomSettingInfoMobile>(item);
                if (map.ContainsKey(im.TagObjectName))
                {
                    im.EntityPropertyName = map[im.TagObjectName].Key;
                    im.EntityDisplayPropertyName = map[im.TagObjectName].Value;

                }
                if (treemap.ContainsKey(im.TagObjectName))
                {
                    im.TreeType = treemap[im.TagObjectName];
                }

                // Only one branch applies to each field. The status field gets the SaleTaskState
                // range, the bonus field gets the level list, and the plan end field gets
                // GetValueFlag None. Any other dynamic tree box defaults to the department tree,
                // which replaces a tree type set from treemap above.
                if (im.TagObjectName == "TAG_SALESTASK_STATUS")
                {
                    im.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetDynamicFieldValueRange(EnumType.SaleTaskState, this.CurrentUser);
                }
                else if (im.TagObjectName == "TAG_SALESTASK_BONUS")
                {
                    im.ValueRangeWithKeyValue = levelList;
                }
                else if (im.TagObjectName == "TAG_SALESTASK_PLANENDTIME")
                {
                    im.GetValueFlag = FieldValueFlag.None;
                }
                else
                {
                    if (im.IsDynamic)
                    {
                        if (im.ShowType == FormFieldShowType.TreeSelectBox)
                        {
                            im.TreeType = TreeType.Department;
                        }
                    }
                }
                mfields.Add(im);
            });

            result.MasterFields.FieldInfo = mfields;

            //明细步骤
            ConstDefineCustomSettingInfo productField = fields.Find(item => item.CoTableField == "ProductAll");
            List<ConstDefineCustomSettingInfo> detailFields = null;
            if (productField != null)
            {
                SalesTaskManager offerBll = new SalesTaskManager(this.CurrentUser);
                detailFields = cdcMgr.GetDetailFiled(CrmBizObjectType.SalesTask, sysTemplate.TempletID, 1);
                detailFields = offerBll.SetProductFiledNames(detailFields);
                // Detail fields are sorted with SalesTaskManager's comparison, not the local
                // SortCoTempleate.
                detailFields.Sort(offerBll.SortCoTempleate);
            }


            List<ConstDefineCustomSettingInfoMobile> dfields = new List<ConstDefineCustomSettingInfoMobile>();
            // Without a "ProductAll" field, Detail1Fields still gets an empty field list and the
            // default detail entity below.
            if (detailFields != null)
            {
                detailFields.ForEach(item =>
                {
                    ConstDefineCustomSettingInfoMobile im = ObjectUtil.CopySameObjectProperty2Other<ConstDefineCustomSettingInfo, ConstDefineCustomSettingInfoMobile>(item);
                    if (map.ContainsKey(im.TagObjectName))
                    {
                        im.EntityPropertyName = map[im.TagObjectName].Key;
                        im.EntityDisplayPropertyName = map[im.TagObjectName].Value;

                    }
                    dfields.Add(im);
                });
            }
            result.Detail1Fields.FieldInfo = dfields;

            // The default product line has a discount of 1 (the value of discount above) and no
            // tax.
            BillDetailProductInfo detailEntity = new BillDetailProductInfo()
            {
                Discount = discount,
                TaxRate = 0
            };
            result.Detail1Fields.Entity = detailEntity;
            return new FetchResult()
            {
                IsSuccess = true,
                Entities = new List<object> { result }
            };
        }
    }
}
