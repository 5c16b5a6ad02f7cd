/*
 * Builds the mobile detail page for one fee record given by typeId: it loads the record and its
 * progress records with their attached files, then sets ViewBag flags that decide which actions
 * the view offers. Rights come from one of two paths. When the record has a workflow instance id,
 * the flow node's settings and field limits are used; otherwise the single-record right bit mask
 * is used. Both paths set the entries HasFlow through FlowStatus and Edit, so the view can read
 * them either way. Any exception becomes a redirect to the error page with the exception message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZalvoLio.Model;
using ZalvoLio.Business;
using ZalvoLio.Business.Flow;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_FeeController : CRMWeiXinAppBaseController
    {

        [HttpGet]
        public ActionResult FeeDetail(string typeId)
        {
            try
            {
                // With no current user the action returns null, which MVC renders as an empty
                // response rather than a view.
                if (!UserExists())
                    return null;
                ViewBag.ModifyFeeUrl = GetWeiXinUrl("ModifyFee");
                ZalvoLio.Model.LoginUserInfo loginUser = this.CurrentUserInfo;
                ViewBag.EnabledKH = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KQM, loginUser.TypeID);
                FeeManager feeManage = new FeeManager(loginUser);
                //额度
                ViewBag.FeeProgressRecordList = feeManage.GetFeeProgressRecord2(typeId);
                //file record
                var attFileManage = new AnnexManager(loginUser);
                // Each progress record gets its own GetList call keyed on its ID as a string, so n
                // records mean n annex lookups.
                foreach (ProgressRecordInfo item in ViewBag.FeeProgressRecordList)
                    item.AnnexInfoList = attFileManage.GetList(new AnnexFilter { CobjectType = CrmBizObjectType.FeeItem, CobjectTypeID = item.ID.ToString() });

                //申请额度详情page
                var detail = feeManage.GetFeeDetails(typeId);
                GetRelationCheckSignInterunit(typeId, detail);

                // These lists stay empty unless the workflow branch fills them, so without a flow
                // SetTempleate gets no hidden or read-only fields.
                List<string> hideFields = new List<string>();
                List<string> readonlyFields = new List<string>();
                List<string> modifyFileds = new List<string>();
                bool isFlowEnd = false;
                bool hasModifyFields = false;
                // A non-empty WFInstanceTypeId chooses the workflow path; an empty one falls to
                // the right-mask path below.
                if (!string.IsNullOrEmpty(detail.WFInstanceTypeId))
                {
                    WorkFlowManager workFlowManager = new WorkFlowManager(loginUser);
                    //工作流实体
                    var workflowInstance = workFlowManager.GetWorkFlowInstanceByTypeId(detail.WFInstanceTypeId);
                    //是否终止
                    if (workflowInstance.IsEnd ==FlowStatusType.End || workflowInstance.IsEnd ==FlowStatusType.Reject || workflowInstance.IsEnd ==FlowStatusType.Recall)
                    {
                        // End, Reject and Recall all count as ended, and only then are modifiable
                        // fields checked, so hasModifyFields stays false while a flow is still
                        // running.
                        isFlowEnd = true;
                        hasModifyFields = GetHasModifyFields(detail);
                    }
                    int IsModify = 0, IsDelete = 0, canWrite = 0;
                    new WorkFlowManageDAL().CheckModify(loginUser.TypeID, workflowInstance.NodeID.Value, workflowInstance.TypeID, out IsModify, out IsDelete, out canWrite);
                    int IsAudit = 0, canReceive = 0, signId = 0, receiveId = 0, action = 0;
                    //获取工作流处理信息
                    workFlowManager.GetWorkFlowProcessInfo(workflowInstance.TypeID, workflowInstance.NodeID.Value, out IsAudit, out canReceive, out action, out signId, out receiveId);
                    //返回
                    if (IsDelete == 1 || loginUser.IsAdmin)
                        IsDelete = 1;
                    else
                        IsDelete = 0;
                    ViewBag.HasFlow = true;
                    ViewBag.Audit = IsAudit == 1;
                    // Edit is granted by the flow node's modify right, or to the creator alone
                    // when the ended, rejected or recalled flow leaves modifiable fields
                    // (hasModifyFields).
                    ViewBag.Edit = IsModify == 1 || (detail.CreatorTypeID == CurrentUserInfo.TypeID && hasModifyFields);
                    // IsDelete was set to 1 above for any admin, so an admin always gets Delete on
                    // a flow record, whatever the node allows.
                    ViewBag.Delete = IsDelete == 1;
                    // Return needs all three: the current user created the record, the flow is
                    // still Unaudit, and the instance's CreatorDismiss is 1.
                    ViewBag.Return = detail.CreatorTypeID == loginUser.TypeID && workflowInstance.IsEnd ==FlowStatusType.Unaudit && workflowInstance.CreatorDismiss == 1;
                    ViewBag.WFSignId = signId;
                    ViewBag.Action = action;
                    ViewBag.FlowID = workflowInstance.FlowID.Value;
                    //提供唯一性标志符进行判断
                    ViewBag.NodeID = workflowInstance.NodeID.Value;
                    ViewBag.WFTypeID = workflowInstance.TypeID;
                    ViewBag.FlowStatus = workflowInstance.IsEnd;

                    // The default template's TempletID is passed as a string, and
                    // GetFieldLimitBySysObject fills the three field lists through its out
                    // parameters.
                    var templet = new CRMSystemTemplateManager(loginUser).GetDefaultTemplate(CrmBizObjectType.None, "");
                    int pkCrmtempletId = templet.TempletID;//不同模板中实物状态的字段不同（这是采用的默认模板）
                    workFlowManager.GetFieldLimitBySysObject(CrmBizObjectType.None, workflowInstance.TypeID, pkCrmtempletId.ToString(), out hideFields, out readonlyFields, out modifyFileds);//获取当前用户对当前记录的可编辑，可新建
                }
                else
                {
                    int iRightValue = 0;
                    string ownerTypeID = "";
                    // Yields the user's right bit mask for this record and the record owner's
                    // TypeID.
                    new RightManager(loginUser).GetSingleRecordRight(CrmBizObjectType.None, RightModuleOpType.View, RightModuleViewType.FeeManageView, typeId, out iRightValue, out	ownerTypeID);

                    OperationRightType rightType = (OperationRightType)iRightValue;

                    // Without a flow, modifiable fields are checked only once the record has
                    // passed review, and isFlowEnd stays false.
                    if (detail.CheckStatus == CheckStateType.CheckPass)
                    {
                        hasModifyFields = GetHasModifyFields(detail);
                    }
                    // Every EditAll bit must be present, or Submit together with ownership. For
                    // example, a mask holding only Submit gives Edit to the owner and to no one
                    // else.
                    ViewBag.Edit = (((rightType & OperationRightType.EditAll) == OperationRightType.EditAll) || ((rightType & OperationRightType.Submit) == OperationRightType.Submit && ownerTypeID == CurrentUserInfo.TypeID));
                    ViewBag.isCheck = ((rightType & OperationRightType.Audit) == OperationRightType.Audit);
                    ViewBag.isSign = ((rightType & OperationRightType.SignPerson) == OperationRightType.SignPerson);

                    ViewBag.HasFlow = false;
                    ViewBag.Audit = false;
                    ViewBag.Return = false;
                    ViewBag.WFSignId = 0;
                    ViewBag.Action = 0;
                    ViewBag.FlowID = 0;
                    ViewBag.NodeID = 0;
                    ViewBag.WFTypeID = "";
                    ViewBag.FlowStatus = FlowStatusType.None;
                }
                ViewBag.IsEnd = isFlowEnd;
                ViewBag.hasModifyFields = hasModifyFields;
                // EnabledDesc is true when no form is attached, meaning FormID is null or 0.
                ViewBag.EnabledDesc = detail.FormID == null || detail.FormID == 0;
                ViewBag.ExistsFormFieldLog = false;
                // The log lookup runs only for form records that are finished: passed review when
                // there is no flow, or flow status End when there is one. A rejected or recalled
                // flow record therefore keeps ExistsFormFieldLog false.
                if (!ViewBag.EnabledDesc && ((string.IsNullOrEmpty(detail.WFInstanceTypeId) && detail.CheckStatus == CheckStateType.CheckPass) || (!string.IsNullOrEmpty(detail.WFInstanceTypeId) && detail.WFStatus == (int)FlowStatusType.End)))
                {
                    // FormID is non-null here because EnabledDesc was false.
                    ViewBag.ExistsFormFieldLog = new FieldDataLogManager(CurrentUserInfo).IsExistsFormFieldLog(FormDataType.Fee, detail.TypeID, detail.FormID.Value);
                }

                ViewBag.EnableCodeRule = true;
                SetTempleate(detail.EditMethod, hideFields, readonlyFields);
                // The view's cantViewFields entry is given the readonlyFields list, which is also
                // passed to SetTempleate.
                ViewBag.cantViewFields = readonlyFields;

                // Messages for this record are marked read only after every step above has
                // succeeded.
                base.UpdateMessageReadState(CrmBizObjectType.None, typeId);
                return View(detail);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }


}
