/*
 * Builds the blank form a mobile client needs to create a customer of a chosen category. It checks
 * the category, looks up the template bound to it, works out the starting audit status from the
 * current user's rights, and fills a new InterunitInfo with a serial number and the current user
 * as department, manager and creator. When a template exists, its field list is converted to the
 * mobile field type, given entity property names, tree types and fixed options, sorted, and
 * returned with the entity inside one CrmBizObjectConfigInfo. Without a template the method
 * returns a failure.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Business.OA;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Frame;
using ZalvoLio.Common.Util;
using ZalvoLio.Model.Mobile;
using ZalvoLio.PubBusiness.CheckAndSign;

namespace ZalvoLio.Mobile.Bll
{

    /// <summary>
    /// 获取新增客户视图
    /// </summary>
    public class AddInterunitView : BllBase
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson"></param>
        /// <returns></returns>
        public override FetchResult Excute(string cmdJson)
        {
            //解析输入参数
            var jsonCmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);

           
            //获取参数
            string styleTypeId = jsonCmd.Parameters["styleTypeId"] as string;
            string styleName = jsonCmd.Parameters["styleName"] as string;

            // A blank or missing category stops here, so every later step starts with a non-blank
            // styleTypeId until it is cleared below.
            if (string.IsNullOrWhiteSpace(styleTypeId))
            {
                return new FetchResult() { IsSuccess = false, Msg = "请选择客户主分类。" };
            }

            try
            {
                InterunitManager interunitManager = new InterunitManager(CurrentUser);
                RightManager rightManager = new RightManager(CurrentUser);

                ZalvoLio.Model.InterunitInfo info = new ZalvoLio.Model.InterunitInfo();//客户


                var retValue = new CrmBizObjectConfigInfo<ZalvoLio.Model.InterunitInfo>();

                retValue.ConfigData = new List<object>();//没有使用
                retValue.MasterFields = new CrmBizObjectFieldsInfo<ZalvoLio.Model.InterunitInfo>();//表头


                int? useTempletID = null;// 客户模板

                //得到使用模板
                if (!string.IsNullOrWhiteSpace(styleTypeId))//用户在创建客户是选择了客户分类
                {
                    // GetUseTemplate maps the category to its template ID; a null result means the
                    // category has no template.
                    useTempletID = interunitManager.GetUseTemplate(styleTypeId);
                }

                if (!useTempletID.HasValue)//该客户分类没有绑定模板，客户无模板
                {
                    // Clearing the category sends the right and audit checks below down the
                    // no-template branch and leaves Style empty on the entity.
                    styleTypeId = string.Empty;
                }

                //如果模板存在需要校验操作权限
                if (!string.IsNullOrWhiteSpace(styleTypeId))
                {
                    try
                    {
                        // Any exception from the add-right check becomes a failed result carrying
                        // the exception message, returned before anything more is set on the
                        // entity.
                        rightManager.HasOperationRight(OperationRightType.Add, styleTypeId);
                    }
                    catch (Exception ex)
                    {
                        return new FetchResult() { IsSuccess = false, Msg = ex.Message };
                    }
                    //存在是否绑定审批模板
                    if (interunitManager.HasAudit(styleTypeId))
                    {
                        // With an approval template bound, the user's operation-right mask for
                        // this category is ANDed with AddNoAudit. If all its bits are present the
                        // new customer starts as Audit, otherwise as WaitingAudit.
                        info.AuditStatus = (((int)rightManager.GetOperationRight(RightModuleOpType.InterUnitOper, styleTypeId) & (int)OperationRightType.AddNoAudit) == (int)OperationRightType.AddNoAudit) ? CustomerAuditStatus.Audit : CustomerAuditStatus.WaitingAudit;
                    }
                    else //不存在绑定审批模板
                    {
                        info.AuditStatus = CustomerAuditStatus.Audit;
                    }
                }
                else//模板不存在
                {
                    // Reached only when no template was found; the status is set, but this path
                    // ends in the failure returned at the bottom.
                    info.AuditStatus = CustomerAuditStatus.WaitingAudit;  //不存在绑定审批,审核状态为不通过

                }

                // The serial number is requested for the interunit object type and the current
                // user's TypeID.
                info.SerialNumber = ZalvoLio.PubBusiness.CommonBusiness.UtilityManager.GetSerialNumber(CrmBizObjectType.Interunit, CurrentUser.TypeID);//获取客户编号

                info.UsetempletID = useTempletID;//客户模板ID
                info.Style = styleTypeId;//客户模板类型，如果为空，则说明没有模板存在
                info.StyleName = styleName;//客户模板名称，如果为空，则说明没有模板存在
                info.Department = CurrentUser.DepartmentTypeId;
                info.DepartmentName = CurrentUser.DepartmentName;
                info.ManagerTypeID = CurrentUser.TypeID;
                info.ManagerName = CurrentUser.Name;
                //附加属性
                info.DynamicPropertys = new Dictionary<string, object>();
                info.CreatorTypeID = CurrentUser.TypeID;//创建者
                info.CreatorName = CurrentUser.Name;
                // Defaults to a non-personal customer; only a loaded template below can switch it.
                info.PersonCustomer = false;

                //表头
                retValue.MasterFields.Entity = info;


                var templetManager = new TemplateFieldManager(CurrentUser);

                //得到客户字段
                if (info.UsetempletID.HasValue)
                {
                    // The loaded template is used only for its Flag: a value of 1 sets
                    // PersonCustomer to true, and any other value leaves it false.
                    var template = new CRMSystemTemplateManager(CurrentUser).GetTemplate(info.UsetempletID.Value);
                    //个人客户模板
                    info.PersonCustomer = template.Flag == 1;

                    // Fields are requested for the detail layout of this template with all field
                    // types. A list of six interunit tag codes goes along as the second argument,
                    // and GetFieldList decides how they are handled.
                    var fieldList = templetManager.GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Interunit, FieldType = FieldTemplateFieldType.All, TemplateId = info.UsetempletID.Value, TemplateUsedType = FieldTemplateUsedType.Detail },
                        new List<string>() { "TAG_INTERUNIT_STYLE", "TAG_INTERUNIT_CREATEDATE", "TAG_INTERUNIT_MODIFYDATE", "TAG_INTERUNIT_LINKPERSON", "TAG_INTERUNIT_LINKPERSONTEL", "TAG_INTERUNIT_LINKPERSONMOBILE" });

                    //主要是针对树形控件需要赋值
                    IDictionary<string, KeyValuePair<string, string>> map = MapHelper.getCustomerField();//真实属性名和显示属性名的映射

                    IDictionary<string, TreeType> treemap = MapHelper.getTreeCode();//树形控件和TagCode的映射

                    List<ConstDefineCustomSettingInfoMobile> mfields = new List<ConstDefineCustomSettingInfoMobile>();


                    //真实的属性赋值
                    fieldList.ForEach(item =>
                           {
                               // Each template field is copied into the mobile field type and then
                               // enriched by tag code; a tag found in neither map keeps its copied
                               // values.
                               ConstDefineCustomSettingInfoMobile mitem = item.CopySameObjectProperty2Other<ZalvoLio.Model.ConstDefineCustomSettingInfo, ZalvoLio.Model.Mobile.ConstDefineCustomSettingInfoMobile>();               
                               if (map.ContainsKey(mitem.TagObjectName)) {
                                   mitem.EntityPropertyName = map[mitem.TagObjectName].Key;
                                   mitem.EntityDisplayPropertyName = map[mitem.TagObjectName].Value;
                               }
                               

                               if (treemap.ContainsKey(mitem.TagObjectName))
                               {
                                   mitem.TreeType = treemap[mitem.TagObjectName];
                               }

                               if (mitem.TagObjectName == "TAG_INTERUNIT_SEX") {//如果是性别比较特殊的处理   
                                   mitem.ShowType = FormFieldShowType.DropDownList;
                                   // The sex field is forced to a drop-down backed by a fixed
                                   // two-entry key/value list.
                                   mitem.ValueRangeWithKeyValue = new List<KeyValuePair<string, string>>() { 
                                                        new KeyValuePair<string,string>("Male","男"),
                                                        new KeyValuePair<string,string>("FeMale","女"),
                                                     };
                               
                               }

                               // This runs after the tree-map lookup, so a dynamic tree field
                               // always ends with InterunitDynamic even if its tag was also in
                               // treemap.
                               if (mitem.IsDynamic && mitem.ShowType == FormFieldShowType.TreeSelectBox) {//附加属性的树形控件
                                    mitem.TreeType = TreeType.InterunitDynamic;
                               }


                               mfields.Add(mitem);
                               return;
                           });

                    // OrderBy is stable, so fields with equal SortOrder keep the order
                    // GetFieldList returned them in.
                    retValue.MasterFields.FieldInfo = mfields.OrderBy(p => p.SortOrder).ToList();

                    // The only entity in the result is the config object, which holds both the
                    // prefilled customer and its sorted field list.
                    return new FetchResult() { IsSuccess = true, Entities = new List<object>() { retValue } };
                }
                else
                {
                    return new FetchResult() { IsSuccess = false, Msg = "客户模版无效。" };
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any manager call, including the template and field lookups, end
                // here as a failed result with the exception message.
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }


    }
}
