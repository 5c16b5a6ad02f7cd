/*
 * Builds the mobile add or edit form for a service record, filling ViewBag for the "AddService"
 * view or sending the user to pick a service style first. A request with a Style, or an ID whose
 * stored record is reloaded, is checked for whether the custom form is enabled, then drives
 * template lookup, serial numbering or workflow state, and per-field flags. The workflow node's
 * view and edit limit lists start empty and feed both field loops, so with no workflow every field
 * stays editable and non-secret. A request with neither ID nor Style redirects to
 * "SelectServiceStyle", carrying the calling object's details when given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.CodeRule;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.Flow;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Common;
using System.Web.UI;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.PubBusiness.OpenXml;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_ServiceController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// Returns the AddService view or a redirect; coObjectType is only read on the redirect
        /// path, so it may be null otherwise.
        /// </summary>
        private ActionResult ServiceCommon(ServiceInfo model, CoObjectTypeInfo coObjectType)
        {
            // The flag is read from the incoming model before it may be replaced below, so the
            // new-record checks follow what the request carried, not the reloaded record.
            bool modelIsEmptyId = string.IsNullOrWhiteSpace(model.TypeID);

            // Links and app identity the view needs for list, detail and app context.
            ViewBag.ServiceListUrl = GetWeiXinUrl("ServiceList");
            ViewBag.ServiceDetailUrl = GetWeiXinUrl("ServiceDetail");
            ViewBag.AppKey = AppKey;
            ViewBag.AppName = AppName.ToString();

            ServiceManager serviceManager = new ServiceManager(CurrentUserInfo); //服务业务
            CRMSystemTemplateManager templateManager = new CRMSystemTemplateManager(CurrentUserInfo);

            // Defaults to false; only the two style checks below can turn it on.
            ViewBag.EnableForm = false;

            // Global setting that lets services on the default service template use the form.
            bool enableFlow = serviceManager.GetServiceDefaultUseForm();
            // Both halves reduce to "Style is not blank", so any request with a Style lands here
            // whether or not it has an ID.
            if ((string.IsNullOrWhiteSpace(model.TypeID) && !string.IsNullOrWhiteSpace(model.Style)) ||
                (!string.IsNullOrWhiteSpace(model.TypeID) && !string.IsNullOrWhiteSpace(model.Style)))
            {
                // The form is on when the style itself uses the form, or when the global setting
                // is on and the style's template equals the default service template; with the
                // setting off only the first test counts.
                if (serviceManager.GetServiceUseForm(model.Style) || (enableFlow && serviceManager.GetTemplateIDByTypeID(model.Style) ==
                    templateManager.GetDefaultTemplate(CrmBizObjectType.Service).TempletID))
                {
                    ViewBag.EnableForm = true;
                }
            }
            else if (!string.IsNullOrWhiteSpace(model.TypeID))
            {
                // With only an ID, the stored record is loaded so its Style can decide whether the
                // form is enabled. The large block below then runs on the reloaded Style, so the
                // view gets the reloaded model with its field setup.
                model = serviceManager.GetServiceDetails(model.TypeID);
                // Same test as above, applied to the Style of the reloaded record.
                if (serviceManager.GetServiceUseForm(model.Style) || (enableFlow && serviceManager.GetTemplateIDByTypeID(model.Style) ==
                   templateManager.GetDefaultTemplate(CrmBizObjectType.Service).TempletID))
                {
                    ViewBag.EnableForm = true;
                }
            }

            // A record reloaded with a blank Style skips both this block and the redirect,
            // reaching the view with none of the field settings below.
            if (!string.IsNullOrWhiteSpace(model.Style))
            {
                ViewBag.IsModuleVersion = ModuleValidateManager.Instance.IsModuleableVersion; //是否是模块版 
                //权限控制
                TemplateFieldManager templateFieldManager = new TemplateFieldManager(CurrentUserInfo);
                ViewBag.LinkmanSecrecyFields = templateFieldManager.GetLinkmanSecrecyFields();

                // This template ID drives the style name, the serial number rule, the workflow and
                // both field lists below.
                int templateID = serviceManager.GetServiceTemplateID(model.Style);
                ViewBag.templateID = templateID;
                // Resolves the style's display name from the service-type tree of this template.
                model.StyleName = new TreeCommonManagerDAL().SelectNodeName(TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.ServiceType, templateID), model.Style);

                // Defaults the view reads when no workflow applies; empty limit lists place no
                // restriction on any field.
                ViewBag.EnabledFlow = false;
                ViewBag.FlowID = 0;
                ViewBag.WFInstanceId = "";
                int curNodeId = 0;
                ViewBag.CurNodeStatus = 0;
                ViewBag.IsEnd = 0;
                List<string> limitViewFields = new List<string>();
                List<string> limitEditFields = new List<string>();
                List<string> limitOptionalFields = new List<string>();
                // 工作流审批验证
                CRMSystemTemplateInfo templateObj = new CRMSystemTemplateManager(CurrentUserInfo).GetTemplate(templateID);
                // True means the number came from the coding rule and the serial-number field is
                // made read-only; it stays true for existing records.
                bool serialNumberLocked = true;

                if (modelIsEmptyId)
                {
                    // New records get a number from the coding rule configured for this template.
                    model.SerialNumber = new SerialNumberRuleManager(CurrentUserInfo).BuildSerialNumber(CrmBizObjectType.Service, templateID);
                    if (string.IsNullOrWhiteSpace(model.SerialNumber))
                    {
                        // When the rule yields a blank number, the generic generator is used and
                        // the field is left editable by clearing the lock.
                        model.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Service, CurrentUserInfo.TypeID);
                        serialNumberLocked = false;
                    }

                    // A flow applies only when the template enables it and names a positive
                    // FlowID.
                    if (templateObj.EnabledFlow && templateObj.FlowID > 0)
                    {
                        ViewBag.EnabledFlow = true;
                        ViewBag.FlowID = templateObj.FlowID;
                        WorkFlowManager workFlowManager = new WorkFlowManager(CurrentUserInfo);

                        int curNodeType = 0;
                        int curFormId = 0;
                        string curNodeName = "";
                        // No instance exists yet, so an empty instance ID is passed and the flow's
                        // starting node comes back in curNodeId.
                        workFlowManager.GetFormIdByCurFlow("", templateObj.FlowID, out curFormId, out curNodeId, out curNodeName, out curNodeType);
                        // Fills the view, edit and optional limit lists for that node; later loops
                        // read the first two.
                        workFlowManager.GetLimitFieldsByNodeForm(curNodeId, 0, out limitViewFields, out limitEditFields, out limitOptionalFields, CrmBizObjectType.Service, templateID);
                    }
                }
                else
                {
                    RightManager rightManager = new RightManager(CurrentUserInfo);
                    // An existing record with a workflow instance takes its flow, node and status
                    // from that instance.
                    if (!string.IsNullOrEmpty(model.WFInstanceTypeId))
                    {
                        ViewBag.EnabledFlow = true;
                        WorkFlowManager workFlowManager = new WorkFlowManager(CurrentUserInfo);
                        WorkFlowInstanceInfo workFlowInstanceInfo = workFlowManager.GetWorkFlowInstanceByTypeId(model.WFInstanceTypeId);
                        ViewBag.FlowID = workFlowInstanceInfo.FlowID.Value;
                        ViewBag.WFInstanceId = workFlowInstanceInfo.TypeID;

                        curNodeId = workFlowInstanceInfo.NodeID.Value;
                        int canEdit = 0;
                        int canDel = 0;
                        int canWrite = 0;
                        // CheckModify reports through out parameters; only canEdit is carried on
                        // below.
                        new WorkFlowManageDAL().CheckModify(CurrentUserInfo.TypeID, workFlowInstanceInfo.NodeID.Value, workFlowInstanceInfo.TypeID, out canEdit, out canDel, out canWrite);
                        // IsEdit takes the canEdit value reported by CheckModify. A value of 1
                        // means the flow has started and is not finished.
                        workFlowInstanceInfo.IsEdit = canEdit;

                        // Defaults hold when the instance is not in progress: curNodeStatus stays
                        // 1 and isEnd is forced to 1 below.
                        int isNodeHandled = 1;
                        int curNodeStatus = 1;
                        int isEnd = 0;
                        int canAudit = 0;
                        int canReceive = 0;
                        int action = 0;
                        int signId = 0;
                        int receiveId = 0;

                        //已启动，未完成
                        if (workFlowInstanceInfo.IsEdit == 1)
                        {
                            // For a running instance, node status and end state come from the
                            // instance itself.
                            workFlowManager.GetStatusOfInstance(workFlowInstanceInfo.TypeID, workFlowInstanceInfo.FlowID.Value, out isNodeHandled, out curNodeStatus, out isEnd);
                        }
                        else
                        {
                            isEnd = 1;
                            workFlowManager.GetWorkFlowProcessInfo(workFlowInstanceInfo.TypeID, curNodeId, out canAudit, out canReceive, out action, out signId, out receiveId);
                        }

                        // Field limits come from the instance's current node in both branches
                        // above.
                        workFlowManager.GetLimitFieldsByNodeForm(curNodeId, 0, out limitViewFields, out limitEditFields, out limitOptionalFields, CrmBizObjectType.Service, templateID);
                        ViewBag.CurNodeStatus = curNodeStatus;
                        ViewBag.IsEnd = isEnd;
                    }
                    else //不是新单据，但是没有新建过流程权限
                    {
                        rightManager.HasSingleRecordEditRight(CrmBizObjectType.Service,
                            RightModuleOpType.Edit, RightModuleViewType.HasRightObject, model.TypeID);
                    }
                    //拜访者
                    DataTable assistors = serviceManager.GetServiceAssistor(model.TypeID);
                    // Assistors become value/text pairs from the TypeId and Name columns; a null
                    // or empty table gives null, not an empty list.
                    List<ControlDataInfo> checkAssistorList = (assistors != null && assistors.Rows.Count > 0)
                        ? assistors.Rows.Cast<DataRow>().Select(row => new ControlDataInfo { Value = row["TypeId"].ToString(), Text = row["Name"].ToString() }).ToList()
                        : null;
                    ViewBag.checkAssistorList = checkAssistorList;
                    //联系人
                    DataTable linkmans = serviceManager.GetServiceKowner(model.TypeID);
                    // Linkmen are built the same way, so the view must handle null here too.
                    List<ControlDataInfo> checkKownerList = (linkmans != null && linkmans.Rows.Count > 0)
                        ? linkmans.Rows.Cast<DataRow>().Select(row => new ControlDataInfo { Value = row["TypeId"].ToString(), Text = row["Name"].ToString() }).ToList()
                        : null;
                    ViewBag.checkKownerList = checkKownerList;
                    // Attachments linked to this service record.
                    ViewBag.AnnexList = new AnnexManager(CurrentUserInfo).GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Service, CobjectTypeID = model.TypeID });
                    // Set only for existing records; new ones leave it unset.
                    ViewBag.EnableCodeRule = true;
                }


                //表头字段
                List<ConstDefineCustomSettingInfo> templateFields = templateFieldManager.GetFieldList(
                    new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Service, TemplateUsedType = FieldTemplateUsedType.FormTemplate, TemplateId = templateID },
                    null, null);
                // Shared by both field loops and overwritten on every field.
                bool isModify = false;
                bool isSecrecy = false;
                foreach (ConstDefineCustomSettingInfo customField in templateFields)
                {
                    // A null IsAllowNull on a header field counts as 1 here. The extension-field
                    // loop below treats null as 0.
                    int isAllowNulls = customField.IsAllowNull ?? 1;

                    // In the module version the counterpart-unit field gets 1, while the next test
                    // gives it 0 outside that version.
                    if (ViewBag.IsModuleVersion && customField.TagObjectName == "TAG_Service_InterunitTypeID")
                    {
                        isAllowNulls = 1;
                    }
                    // Serial number, style and department always get 0, whatever the template
                    // says.
                    if ((!ViewBag.IsModuleVersion && customField.TagObjectName == "TAG_Service_InterunitTypeID") || customField.TagObjectName == "TAG_Service_SerialNumber"
                        || customField.TagObjectName == "TAG_Service_Style" || customField.TagObjectName == "TAG_Service_Department")
                    {
                        isAllowNulls = 0;
                    }
                    // Inverted sense: a field in the node's edit-limit list ends with CanEdit 0,
                    // one outside it with CanEdit 1.
                    isModify = limitEditFields.Contains(customField.CoTableField);
                    // A locked serial number is forced read-only even when the node leaves it
                    // editable.
                    if (customField.TagObjectName == "TAG_Service_SerialNumber" && serialNumberLocked)
                    {
                        isModify = true;
                    }
                    // Fields in the view-limit list are flagged secret, so with no workflow none
                    // are.
                    isSecrecy = limitViewFields.Contains(customField.CoTableField);
                    customField.IsSecrecy = isSecrecy ? 1 : 0;
                    customField.IsAllowNull = isAllowNulls;
                    customField.CanEdit = isModify ? 0 : 1;
                    //设置显示类型
                    if (customField.TagObjectName == "TAG_Service_Style")
                    {
                        // Style is shown as a tree picker and given a very large negative sort
                        // order.
                        customField.ShowType = FormFieldShowType.Tree;
                        customField.SortOrder = -999999999;
                    }
                    else if (customField.TagObjectName == "TAG_Service_RequestDate" || customField.TagObjectName == "TAG_Service_ResponseDate"
                        || customField.TagObjectName == "TAG_Service_Reserve")
                    {
                        customField.ShowType = FormFieldShowType.DateTime;
                    }
                    else if (customField.TagObjectName == "TAG_Service_ServicePrice")
                    {
                        customField.ShowType = FormFieldShowType.Currency;
                    }
                }
                // Products, service fees, Commodity fields, assistors and linkmen are kept out of
                // the master list; products and fees go to their own ViewBag entries, assistors
                // and linkmen to the check lists.
                List<ConstDefineCustomSettingInfo> masterFields = templateFields.FindAll(delegate(ConstDefineCustomSettingInfo item)
                {
                    //产品 服务费 往来单位
                    return item.CoTableField != "ProductAll" && item.TagObjectName != "TAG_Service_ServiceFeeAll" && !item.CoTableField.Contains("Commodity") && item.TagObjectName != "TAG_Service_ServiceAssistor" && item.TagObjectName != "TAG_Service_ServiceKowner";
                });
                masterFields.Sort(serviceManager.SortCoTempleate);
                ViewBag.MasterFields = masterFields;
                // Find yields null when the template has no such field, and the view receives that
                // null.
                ViewBag.ProductField = templateFields.Find(delegate(ConstDefineCustomSettingInfo item)
                {
                    return item.CoTableField == "ProductAll";
                });
                ViewBag.ServiceFeeField = templateFields.Find(delegate(ConstDefineCustomSettingInfo item)
                {
                    return item.CoTableField == "ServiceFeeAll";
                });
                // Fee data is fetched only when the template has a fee field; for a new record the
                // lookup runs with the request's blank TypeID.
                if (ViewBag.ServiceFeeField != null)
                {
                    ViewBag.ServiceFeeData = serviceManager.GetServiceFeeByCoObject(CrmBizObjectType.Service, model.TypeID);
                }

                //扩展分组信息
                List<ConstDefineCustomSettingInfo> extFields = serviceManager.GetExtFiledsList(templateID, false);
                // Extension fields take the same node limits but get no forced values.
                foreach (ConstDefineCustomSettingInfo customField in extFields)
                {
                    // Only a stored 1 stays 1; null, 0 or any other value such as 2 becomes 0.
                    int isAllowNulls = (customField.IsAllowNull == 1) ? 1 : 0;
                    isModify = limitEditFields.Contains(customField.CoTableField);
                    isSecrecy = limitViewFields.Contains(customField.CoTableField);
                    customField.IsSecrecy = isSecrecy ? 1 : 0;
                    customField.IsAllowNull = isAllowNulls;
                    customField.CanEdit = isModify ? 0 : 1;
                }
                //明细排序
                extFields.Sort(serviceManager.SortCoTempleate);
                ViewBag.ExtFields = extFields;
                // Stays 0 when no flow applies, otherwise holds the starting or current node.
                ViewBag.CurNodeId = curNodeId;
            }
            else if (modelIsEmptyId)//首次新建未选择类型时
            {
                // Without a calling object the redirect carries no parameters.
                List<KeyValuePair<string, object>> paraArray = new List<KeyValuePair<string, object>>();
                if (coObjectType != null)
                {
                    paraArray.Add(new KeyValuePair<string, object>("ObjectType", coObjectType.ObjectType));
                    paraArray.Add(new KeyValuePair<string, object>("TypeId", coObjectType.TypeId));
                    paraArray.Add(new KeyValuePair<string, object>("Name", coObjectType.Name));
                    // The URL is encoded so it travels intact as a single parameter value.
                    paraArray.Add(new KeyValuePair<string, object>("Url", Server.UrlEncode(coObjectType.Url)));
                }
                return Redirect2Action("SelectServiceStyle", paraArray);
            }

            // Also reached when only TypeID was given, which renders the reloaded record with its
            // template fields.
            return View("AddService", model);
        }
    }
}
