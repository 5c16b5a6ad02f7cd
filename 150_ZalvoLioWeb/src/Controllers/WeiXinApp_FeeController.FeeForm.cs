/*
 * Prepares the shared add and edit view for a fee claim by filling the ViewBag with URLs, template
 * data, workflow data and field limits, then rendering AddFee or AddFee2. A blank TypeID is
 * treated as a new claim. Its check and sign settings, default signers and description and form
 * flags come from a type template, and its field limits come from the default template's flow. A
 * non-blank TypeID is an existing claim, whose limits come from its workflow instance or, once
 * approved, from making fields read-only. Both paths pass hideFields and readonlyFields to
 * SetTempleate last, so every limit must be gathered before that call.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.UserHome;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.PubBusiness.Email;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.SystemAlertManage;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.Integral;
using Newtonsoft.Json;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_FeeController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// templdateId is only used for a new claim, to look up the type template, and is ignored
        /// for an existing one.
        /// </summary>
        private ActionResult FeeCommon(FeeDetail model, string templdateId = "")
        {
            // GetCheckSinger fills checkList and signList only for hand-entered new claims, and
            // only that path puts them in the ViewBag.
            List<ControlDataInfo> checkList = new List<ControlDataInfo>(), signList = new List<ControlDataInfo>();
            ViewBag.FeeListUrl = GetWeiXinUrl("FeeList");
            ViewBag.FeeDetailUrl = GetWeiXinUrl("FeeDetail");
            ViewBag.AppKey = AppKey;
            ViewBag.AppName = AppName.ToString();
            CRMSystemTemplateManager templateManager = new CRMSystemTemplateManager(CurrentUserInfo);
            CRMSystemTemplateInfo crmSystemTemplateInfo = templateManager.GetDefaultTemplate(CrmBizObjectType.Fee);
            // These defaults give the view a value on every path, so a new claim with no flow
            // keeps EnabledFlow false, FlowID 0, an empty WFInstanceId and node 0.
            ViewBag.EnabledFlow = false;
            ViewBag.FlowID = 0;
            ViewBag.WFInstanceId = "";
            int CurrentNodeId = 0;
            ViewBag.CurNodeStatus = 0;
            ViewBag.IsEnd = 0;
            List<string> hideFields = new List<string>();
            List<string> readonlyFields = new List<string>();
            List<string> inputFields = new List<string>();
            ViewBag.EnabledDesc = false;
            ViewBag.FormId = 0;
            // An empty TypeID means the claim has not been saved yet.
            if (string.IsNullOrEmpty(model.TypeID))
            {
                TypeTemplateInfo typeTemplateInfo = new TypeTemplateManager(CurrentUserInfo).GetTypeTemplateDetails(templdateId, TypeTemplate.Fee);

                bool hand = model.EditMethod == FeeInputFormat.Hand;
                if (typeTemplateInfo != null)
                {
                    if (hand)
                    {
                        // A template with a non-null, nonzero ID supplies the check order and
                        // signing way. Otherwise the user's most recent fee supplies them, and
                        // each null value on it falls back on its own to Arithmetic or AllSigned.
                        // With no earlier fee, both defaults apply.
                        if (typeTemplateInfo.ID != null && typeTemplateInfo.ID != 0)
                        {
                            model.CheckType = typeTemplateInfo.OrderOfSign;
                            model.SignType = typeTemplateInfo.WayOfSendMessage;
                        }
                        else
                        {
                            FeeInfo feeInfo = new FeeManager(this.CurrentUserInfo).GetActivityDetailOfMyLast(this.CurrentUserInfo.TypeID);
                            if (feeInfo != null)
                            {
                                model.CheckType = feeInfo.CheckType == null ? CheckMethodType.Arithmetic : feeInfo.CheckType.Value;
                                model.SignType = feeInfo.SignType == null ? SignMethodType.AllSigned : feeInfo.SignType.Value;
                            }
                            else
                            {
                                model.CheckType = CheckMethodType.Arithmetic;
                                model.SignType = SignMethodType.AllSigned;
                            }
                        }
                        // Hand entry needs a style, so without one the user is redirected to
                        // SelectFeeStyle before the signer lists, description flag or flow limits
                        // are set.
                        if (string.IsNullOrEmpty(model.StyleID))
                        {
                            return Redirect2Action("SelectFeeStyle");
                        }
                        GetCheckSinger(checkList, signList, typeTemplateInfo);
                        ViewBag.CheckDefaultList = checkList;
                        ViewBag.SignDefaultList = signList;
                    }
                    // For a new claim, the description is enabled when the template's UseDes is
                    // false, which differs from the saved-claim rule further down.
                    ViewBag.EnabledDesc = !typeTemplateInfo.UseDes;
                    ViewBag.FormId = (typeTemplateInfo.UseForm && typeTemplateInfo.FormID != null && typeTemplateInfo.FormID != 0) ? typeTemplateInfo.FormID : 0;
                }
                // A type id and name passed through TempData preselect one interunit entry, with
                // typeId as its value and name as its text; with no typeId the list is empty.
                object typeId = TempData["TypeId"];
                object name = TempData["Name"];
                if (typeId != null)
                {
                    ViewBag.interunitList=new List<ControlDataInfo>(){new ControlDataInfo(){
                        Text=name.ToString(),Value=typeId.ToString()
                    }};
                }
                else
                {
                    ViewBag.interunitList = new List<ControlDataInfo>();
                }
                // Field limits for a new claim come from the flow's current node, and only when
                // the default template enables a flow with a positive FlowID. Otherwise hideFields
                // and the other lists stay empty.
                if (crmSystemTemplateInfo.EnabledFlow&&crmSystemTemplateInfo.FlowID>0)
                {
                    ViewBag.EnabledFlow = true;
                    ViewBag.FlowID = crmSystemTemplateInfo.FlowID;
                    WorkFlowManager workFlowManager = new WorkFlowManager(this.CurrentUserInfo);
                    int curFormId;
                    int curNodeType = 0;
                    string curNodeName;
                    workFlowManager.GetFormIdByCurFlow("", crmSystemTemplateInfo.FlowID, out curFormId, out CurrentNodeId, out curNodeName, out curNodeType);
                    workFlowManager.GetLimitFieldsByNodeForm(CurrentNodeId, 0, out hideFields, out readonlyFields, out inputFields, CrmBizObjectType.Fee, crmSystemTemplateInfo.TempletID);
                }
                
            }
            else
            {
                // A claim inside a workflow takes its flow, node and end state from the instance.
                // WorkFolwConsole fills the three field lists by ref and returns the status shown
                // for the current node.
                if (!string.IsNullOrEmpty(model.WFInstanceTypeId))
                {
                    WorkFlowManager workFlowManager = new WorkFlowManager(this.CurrentUserInfo);

                    WorkFlowInstanceInfo wfinfo = workFlowManager.GetWorkFlowInstanceByTypeId(model.WFInstanceTypeId);
                    ViewBag.FlowID = (int)(wfinfo.FlowID);
                    ViewBag.WFInstanceId = wfinfo.TypeID;
                    CurrentNodeId = (int)(wfinfo.NodeID);
                    ViewBag.CurNodeStatus = WorkFolwConsole(crmSystemTemplateInfo.TempletID,CurrentNodeId, ref hideFields, ref readonlyFields, ref inputFields, model, workFlowManager, wfinfo);
                    ViewBag.IsEnd = (int)wfinfo.IsEnd;
                }
                else
                {
                    // Without a workflow instance, an approved claim (CheckPass) has its fields
                    // added to readonlyFields by FullReadOnlyFiled, so the view cannot edit them.
                    RightManager rm = new RightManager(this.CurrentUserInfo);
                    bool canModify = rm.CheckSingleRecordEditRight(CrmBizObjectType.Fee, RightModuleOpType.LogicDelete, RightModuleViewType.ModuleView, model.TypeID);
                    if (model.CheckStatus.Value == CheckStateType.CheckPass)
                    {
                        FullReadOnlyFiled(readonlyFields, model);
                    }
                }
                GetFeeSubject();
                // ChangeStyle is not set in this method, so it carries whatever the ViewBag held
                // on entry. When it is true, ChangeStyle may add read-only fields and the check,
                // sign and interunit lookup is skipped.
                if (ViewBag.ChangeStyle != null && ViewBag.ChangeStyle == true)
                {
                    ChangeStyle(model, ref readonlyFields);
                }
                else
                {
                    GetCheckSignInterunit(model.TypeID, false);
                }
                // Attachments are listed by the fee's TypeID, so only a saved claim can show them.
                ViewBag.AnnexList = new AnnexManager(CurrentUserInfo).GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Fee, CobjectTypeID = model.TypeID });
                // For a saved claim, the description flag follows its own FormID being non-null
                // and nonzero rather than the template.
                ViewBag.EnabledDesc = model.FormID != null && model.FormID != 0;
                ViewBag.FormId = model.FormID;
            }
            // These values are set for both new and saved claims, after either branch has
            // finished.
            ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Sales, CurrentUserInfo.TypeID);
            ViewBag.FeeTypes = new EnumManager(Common.Util.EnumType.MySaleType, CurrentUserInfo).GetList().List;
            ViewBag.CurNodeId = CurrentNodeId;
            // By this point both branches have filled hideFields and readonlyFields, so
            // SetTempleate sees the final limits.
            SetTempleate(model.EditMethod, hideFields, readonlyFields);
            // Detail entry renders AddFee2, while Hand and any other method render AddFee.
            return View(model.EditMethod == FeeInputFormat.Detail ? "AddFee2" : "AddFee", model);
        }
    }
}
