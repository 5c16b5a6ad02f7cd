/*
 * Builds the mobile WeChat detail page for one service record identified by typeId. The action
 * loads the record and turns line breaks in its text fields into HTML breaks. It then sets edit
 * and workflow rights, taken from the workflow instance when the record has one and otherwise from
 * the single-record permission mask. Workflow field limits fill hideFields, which later marks
 * master and extension fields as secret. Field lists, product details, fees, assistors, process
 * and visit data all go to the view through ViewBag, messages for the record are marked read, and
 * any exception sends the user to the error page.
 */
using ZalvoLio.WeiXinWeb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Model;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.InterunitService;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.SystemManage;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_ServiceController : CRMWeiXinAppBaseController
    {
        [HttpGet]
        public ActionResult ServiceDetail(string typeId)
        {
            try
            {
                // Without a current user the action returns null, which MVC renders as an empty
                // response instead of the page.
                if (!UserExists())
                    return null;

                ViewBag.ModifyServiceUrl = GetWeiXinUrl("ModifyService");
                ServiceManager serviceManager = new ServiceManager(CurrentUserInfo);
                TemplateFieldManager tempManager = new TemplateFieldManager(CurrentUserInfo);

                ServiceInfo model = serviceManager.GetServiceDetails(typeId);
                model.Description = StringExt.LineToBR(model.Description);
                model.Note = StringExt.LineToBR(model.Note);
                model.Advise = StringExt.LineToBR(model.Advise);
                model.ServiceResult = StringExt.LineToBR(model.ServiceResult);
                // EnableForm tells the view whether this service style is built from a form.
                if (serviceManager.GetServiceUseForm(model.Style))
                {
                    //由表单构造

                    ViewBag.EnableForm = true;
                }
                else
                {
                    ViewBag.EnableForm = false;
                }

                // This default service template ID is used only for the workflow field limits
                // below; the field lists use the style-specific templateId fetched later.
                int templatId = new CRMSystemTemplateManager(CurrentUserInfo)
                    .GetDefaultTemplate(CrmBizObjectType.Service, null).TempletID;
                bool isEnd = false;

                RightManager right = new RightManager(CurrentUserInfo);
                ViewBag.ServiceProcessAdd = right.GetSpecialRight(RightModuleSpecialType.ServiceProcessManger) == SpecialRightType.Enable;

                // These lists start empty, so when the record has no workflow, no field is marked
                // secret.
                List<string> hideFields = new List<string>();
                List<string> readonlyFields = new List<string>();
                List<string> inputFields = new List<string>();
                if (!string.IsNullOrEmpty(model.WFInstanceTypeId))
                {
                    WorkFlowManager wfLogic = new WorkFlowManager(CurrentUserInfo);
                    WorkFlowInstanceInfo workflow = wfLogic.GetWorkFlowInstanceByTypeId(model.WFInstanceTypeId);

                    // A flow counts as ended when its status is End, TimeOutStop or Veto; any
                    // other status leaves isEnd false.
                    if (workflow.IsEnd == FlowStatusType.End || (int)workflow.IsEnd == (int)FlowStatusType.TimeOutStop || (int)workflow.IsEnd == (int)FlowStatusType.Veto)
                        isEnd = true;

                    int canDelete = 0, canEdit = 0, canWrite = 0;
                    // NodeID and FlowID are read with .Value, so the workflow instance is expected
                    // to carry both.
                    new WorkFlowManageDAL().CheckModify(CurrentUserInfo.TypeID, workflow.NodeID.Value, workflow.TypeID, out canEdit, out canDelete, out canWrite);

                    int canAudit, canReceive, canAction, canSignId;
                    int receiveId;
                    wfLogic.GetWorkFlowProcessInfo(workflow.TypeID, workflow.NodeID.Value, out canAudit, out canReceive,
                        out canAction, out canSignId, out receiveId);

                    // An admin always gets canDelete, yet ViewBag.Edit below is taken from
                    // canEdit, so this override does not reach the view.
                    canDelete = (canDelete == 1 || CurrentUserInfo.IsAdmin) ? 1 : 0;
                    ViewBag.HasFlow = true;
                    ViewBag.Audit = canAudit == 1;
                    // Return is offered only to the record's creator, and only when the flow
                    // failed and allows the creator to dismiss it.
                    ViewBag.Return = (model.CreatorTypeID == CurrentUserInfo.TypeID && workflow.IsEnd == FlowStatusType.IsFail &&
                                        workflow.CreatorDismiss == 1);
                    ViewBag.Edit = canEdit == 1;
                    ViewBag.WFSignId = canSignId;
                    ViewBag.Action = canAction;
                    ViewBag.FlowID = workflow.FlowID.Value;
                    ViewBag.NodeID = workflow.NodeID.Value;
                    ViewBag.WFTypeID = workflow.TypeID;
                    ViewBag.FlowStatus = workflow.IsEnd;
                    wfLogic.GetFieldLimitBySysObject(CrmBizObjectType.Service, workflow.TypeID, templatId.ToString(),
                        out hideFields, out readonlyFields, out inputFields);

                }
                else
                {

                    int mask = 0;
                    string userID = "";
                    // Without a workflow, rights come from the record's permission mask and the
                    // user ID returned with it.
                    right.GetSingleRecordRight(CrmBizObjectType.Service, RightModuleOpType.Delete, RightModuleViewType.AllService,
                                                   typeId, out mask, out userID);

                    var maskEnum = (OperationRightType)mask;
                    // Because && binds tighter than ||, Edit is true when the mask holds EditAll,
                    // or when it holds DelAll and the returned user ID is the current user's. For
                    // example, a mask with only DelAll gives Edit true for that user and false for
                    // anyone else.
                    ViewBag.Edit = ((maskEnum & OperationRightType.EditAll) == OperationRightType.EditAll) || ((maskEnum & OperationRightType.DelAll) == OperationRightType.DelAll) && (userID == CurrentUserInfo.TypeID);

                    // These placeholder flow values make sure every flow entry the view reads is
                    // set even when there is no flow.
                    ViewBag.HasFlow = false;
                    ViewBag.Audit = false;
                    ViewBag.Return = false;
                    ViewBag.WFSignId = 0;
                    ViewBag.Action = 0;
                    ViewBag.FlowID = 0;
                    ViewBag.NodeID = 0;
                    ViewBag.WFTypeID = "";
                    ViewBag.FlowStatus = FlowStatusType.Handling;

                }
                ViewBag.IsEnd = isEnd;
                // This style-specific template ID drives all of the field lists below.
                int templateId = serviceManager.GetTemplateIDByTypeID(model.Style); //查找表单模板ID
                ViewBag.templateID = templateId;
                List<ConstDefineCustomSettingInfo> lstMasterFileds = tempManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Service,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed,
                    TemplateId = templateId
                });

                bool isSecrecy = false;
                foreach (var item in lstMasterFileds)
                {
                    // Each field is flagged by exact code match; the flag is rewritten on every
                    // pass, so isSecrecy holds nothing beyond one item.
                    isSecrecy = hideFields.Contains(item.CoTableField);
                    item.IsSecrecy = isSecrecy ? 1 : 0;

                }



                // Product, fee, commodity, assistor and Kowner fields are dropped from the generic
                // master list; the data for product, fee, assistor and Kowner is supplied through
                // its own ViewBag entries further down.
                var listFileds = lstMasterFileds.FindAll(item => item.CoTableField != "ProductAll" && item.TagObjectName != "TAG_Service_ServiceFeeAll" && !item.CoTableField.Contains("Commodity") && item.TagObjectName != "TAG_Service_ServiceAssistor" && item.TagObjectName != "TAG_Service_ServiceKowner");

                // Master and extension fields are both ordered by the manager's own comparer.
                listFileds.Sort(serviceManager.SortCoTempleate);

                ViewBag.MasterFields = listFileds;
                List<ConstDefineCustomSettingInfo> lstExtFileds = serviceManager.GetExtFiledsList(templateId, false);

                foreach (var item in lstExtFileds)
                {
                    // Extension fields get the same secrecy flag, set by exact code match against
                    // hideFields.
                    isSecrecy = hideFields.Contains(item.CoTableField);
                    item.IsSecrecy = isSecrecy ? 1 : 0;
                }

                lstExtFileds.Sort(serviceManager.SortCoTempleate);

                ViewBag.ExtFields = lstExtFileds;

                // This searches the unfiltered lstMasterFileds, because listFileds no longer
                // contains ProductAll.
                ViewBag.ProductField = lstMasterFileds.Find(item => item.CoTableField == "ProductAll");
                ViewBag.DetailFields = null;
                if (ViewBag.ProductField != null)
                {
                    // Detail columns and the product list are loaded only when the template has a
                    // ProductAll field.
                    List<ConstDefineCustomSettingInfo> lstDetailFileds =
                        tempManager.GetDetailFiled(CrmBizObjectType.Service, templateId, (int)PageType.CrmAdd);
                    if (lstDetailFileds != null && lstDetailFileds.Count > 0)
                    {
                        // Columns whose IsShowInAdd equals PageType.None are removed before naming
                        // and sorting.
                        lstDetailFileds.RemoveAll(delegate(ConstDefineCustomSettingInfo item) { return item.IsShowInAdd == (int)PageType.None; });
                    }
                    lstDetailFileds = serviceManager.SetProductFiledNames(lstDetailFileds);
                    lstDetailFileds.Sort(serviceManager.SortCoTempleate);
                    ViewBag.DetailFields = lstDetailFileds;
                    ViewBag.ServiceProductList = new ProductManager(CurrentUserInfo).GetProductList(typeId, CrmBizObjectType.Service);
                }


                // Fee data is fetched only when the template contains a ServiceFeeAll field.
                ViewBag.ServiceFeeField = lstMasterFileds.Find(item => item.CoTableField == "ServiceFeeAll");
                if (ViewBag.ServiceFeeField != null)
                {
                    ViewBag.ServiceFeeData = serviceManager.GetServiceFeeByCoObject(CrmBizObjectType.Service, typeId);
                }
                // Assistor, Kowner and process data are loaded on every request, whatever fields
                // the template holds.
                ViewBag.AssistorData = serviceManager.GetServiceAssistor(typeId);
                ViewBag.KownerData = serviceManager.GetServiceKowner(typeId);
                ViewBag.ServiceProcess = serviceManager.GetServiceProcessList(typeId);
                InterunitServicemanagerDAL dal = new InterunitServicemanagerDAL();
                // Visits are looked up by the loaded model's TypeID, while the other lookups use
                // the typeId argument.
                ViewBag.ServiceVisit = dal.SelectServiceVisit(model.TypeID);
                ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CurrentUserInfo.TypeID, CrmBizObjectType.Service,typeId);
                // Messages are marked read only after every load above has succeeded, so an
                // earlier exception leaves them unread.
                UpdateMessageReadState(CrmBizObjectType.Service, typeId);
                return View(model);
            }
            catch (Exception ex)
            {
                // Only the exception message is passed on to the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
