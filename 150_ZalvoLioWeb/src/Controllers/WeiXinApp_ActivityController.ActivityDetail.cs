/*
 * Builds the read-only detail page for one activity record by gathering the record, the current
 * user's rights and display settings into ViewBag before rendering the view. Records tied to a
 * workflow instance take their edit, audit and return rights from the instance's current node and
 * status. Other records take them from a bitmask of single-record operation rights. Both branches
 * then share the same steps: load the editable field list, the raw detail row, the progress
 * entries with their attachments and the form change-log flag, and mark related messages as read.
 * Any exception thrown along the way is turned into a redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.Model;
using Newtonsoft.Json; 


using ZalvoLio.Common;
using ZalvoLio.Common.Web;


namespace ZalvoLio.Web.Controllers
{
     public partial class WeiXinApp_ActivityController : ZalvoLio.WeiXinWeb.CRMWeiXinAppBaseController
    {

       
        /// <summary>
        /// Renders the activity identified by typeId; every ViewBag key the view reads is set on
        /// both the workflow and the plain-record branch, so the view can read them without null
        /// checks on the branch taken.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityDetail(string typeId)
        {
            try
            {
                if (!this.UserExists())
                {
                    // MVC treats a null action result as an empty response, so a missing user gets
                    // a blank page rather than the error page.
                    return null;
                }

                @ViewBag.ModifyActivityUrl = base.GetWeiXinUrl("ModifyActivity");

                LoginUserInfo lg = this.CurrentUserInfo;


                // True when the custom-form report module is valid for the current user's TypeID.
                ViewBag.EnabledKH = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsValid(Frame.Const.SoftWareMoudle.MOUDLE_REPORT_CUSTFORM, lg.TypeID);

                ZalvoLio.BLL.ActivityManager actManager = new ZalvoLio.BLL.ActivityManager();

                ZalvoLio.PubBusiness.RightManage.RightManager rm = new ZalvoLio.PubBusiness.RightManage.RightManager(lg);

                // A null or unreadable detail throws at the WFInstanceTypeId check below, which
                // the catch block turns into an error-page redirect.
                ActivityDetail moduleModel = actManager.GetActivityDetail(typeId);
                GetActivityRelationCheckSign(typeId, moduleModel);

                List<string> cantViewFields = new List<string>();
                List<string> editNotAllowFields = new List<string>();
                List<string> insertNotAllowFields = new List<string>();
                bool isFlowEnd = false;
                bool hasModifyFields = false;
                // A non-empty workflow instance id selects the workflow branch; rights then come
                // from the instance's node instead of the record's own rights.
                if (!string.IsNullOrEmpty(moduleModel.WFInstanceTypeId))
                {
                    ZalvoLio.Business.Flow.WorkFlowManager wfManager = new ZalvoLio.Business.Flow.WorkFlowManager(lg);
                    WorkFlowInstanceInfo wfInstance = wfManager.GetWorkFlowInstanceByTypeId(moduleModel.WFInstanceTypeId);
                    // Completed, denied and dismissed instances all count as ended; only in these
                    // cases is hasModifyFields computed, otherwise it stays false.
                    if (wfInstance.IsEnd == FlowStatusType.End || wfInstance.IsEnd == FlowStatusType.FLOW_DENNY || wfInstance.IsEnd == FlowStatusType.FLOW_DISMISS)
                    {
                        isFlowEnd = true;
                        hasModifyFields = this.GetHasModifyFields(moduleModel);
                    }
                    // CheckModify gives canEdit and canDel for this node; canDel is then
                    // reset below but never read afterwards, so Edit depends on canEdit alone.
                    int canDel = 0;
                    int canEdit = 0;
                    int canWrite = 0;
                    // The node's modify rights are looked up for this user's TypeID, the
                    // instance's current NodeID and the instance TypeID; canEdit and canWrite
                    // arrive as 0 or 1 flags.
                    new ZalvoLio.Business.Flow.WorkFlowManageDAL().CheckModify(lg.TypeID, (int)wfInstance.NodeID, wfInstance.TypeID, out canEdit, out canDel, out canWrite);
                    int canAudit; int canReceive; int action; int signId; int receiveId;
                    // signId and action from this call go straight to the view as WFSignId and
                    // Action.
                    wfManager.GetWorkFlowProcessInfo(wfInstance.TypeID, (int)wfInstance.NodeID, out canAudit, out canReceive, out action, out signId, out receiveId);
                    if (canDel == 1 || base.CurrentUserInfo.IsAdmin)
                    {
                        canDel = 1;
                    }
                    else
                    {
                        canDel = 0;
                    }
                    rm.GetOperationRight(RightModuleOpType.Workflow, ""); //取得用户的工作流实例权限
                    @ViewBag.HasFlow = true;
                    //设置和审批可以进行编辑
                    @ViewBag.Audit = canAudit == 1;
                    // Edit is granted either by the node's modify right, or to the creator when
                    // the finished flow has modifiable fields; hasModifyFields is only computed
                    // for a completed, denied or dismissed flow, so before the flow ends a creator
                    // without canEdit cannot edit.
                    @ViewBag.Edit = canEdit == 1 || (moduleModel.CreatorTypeID == base.CurrentUserInfo.TypeID && hasModifyFields == true );

                    // Return is offered only to the creator, only after a dismissal, and only when
                    // the instance's CreatorDismiss is 1.
                    @ViewBag.Return = moduleModel.CreatorTypeID == base.CurrentUserInfo.TypeID && wfInstance.IsEnd == ZalvoLio.Model.FlowStatusType.FLOW_DISMISS && wfInstance.CreatorDismiss == 1;


                    @ViewBag.WFSignId = signId;
                    @ViewBag.Action = action;
                    
                    @ViewBag.FlowID = wfInstance.FlowID;
                    @ViewBag.NodeID = wfInstance.NodeID;

                    @ViewBag.WFTypeID = wfInstance.TypeID;
                    @ViewBag.FlowStatus = wfInstance.IsEnd;
                    // The three lists are filled for the activity object type and this instance;
                    // only cantViewFields is handed on to the view.
                    wfManager.GetFieldLimitBySysObject(CrmBizObjectType.Activity, wfInstance.TypeID, "1", out cantViewFields, out editNotAllowFields, out insertNotAllowFields);
                }
                else
                {
                    int optRight = 0;
                    string ownerId = "";
                    // optRight comes back as a bitmask of OperationRightType flags and ownerId as
                    // the record owner's id.
                    rm.GetSingleRecordRight(CrmBizObjectType.Activity, RightModuleOpType.Workflow, RightModuleViewType.ViewType_Detail, typeId, out optRight, out ownerId);

                    OperationRightType optRightCrm = (OperationRightType)optRight;

                    // A record with no check status is not being checked.
                    if (moduleModel.CheckStatus == CheckStateType.Checking)
                    {
                        hasModifyFields = this.GetHasModifyFields(moduleModel);
                    }

                    // Edit is true whenever all EditAll bits are set in optRight, whatever the
                    // owner; a value with only some of those bits set gives false.
                    ViewBag.Edit = ((optRightCrm & OperationRightType.EditAll) == OperationRightType.EditAll
                       || ((optRightCrm & OperationRightType.EditAll) == OperationRightType.EditAll && ownerId == base.CurrentUserInfo.TypeID));

                    // Audit and sign rights are tested the same way, each needing every bit of its
                    // flag.
                    @ViewBag.isCheck = ((optRightCrm & OperationRightType.Audit) == OperationRightType.Audit);
                    @ViewBag.isSign = ((optRightCrm & OperationRightType.SignPerson) == OperationRightType.SignPerson);

                    // Neutral defaults replace the workflow values so the view reads the same keys
                    // with "no flow" meanings.
                    @ViewBag.HasFlow = false;
                    @ViewBag.Audit = false;
                    @ViewBag.Return = false;
                    @ViewBag.WFSignId = 0;
                    @ViewBag.Action = 0;
                    @ViewBag.FlowID = 0;
                    @ViewBag.NodeID = 0;

                    @ViewBag.WFTypeID = "";
                    @ViewBag.FlowStatus = FlowStatusType.FLOW_NOTSTART;
                }

                @ViewBag.IsEnd = isFlowEnd;
                @ViewBag.hasModifyFields = hasModifyFields;
                //自定义信息：
                List<ConstDefineCustomSettingInfo> activityFieldList =
                    new ZalvoLio.PubBusiness.Template.TemplateFieldManager(lg).GetFieldList(new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.Activity,
                        TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
                    }, new List<string>() { "TAG_ACTIVITY_CREATEDATE", "TAG_ACTIVITY_MODIFYDATE" }, null);

                // The list was requested without the create-date and modify-date tags; the
                // description field is then split off so the view can show it on its own.
                @ViewBag.DescriptionField = null;
                if (activityFieldList != null && activityFieldList.Count > 0)
                {
                    @ViewBag.DescriptionField = activityFieldList.Find(
                     item => item.TagObjectName == "TAG_ACTIVITY_DESCRIPTION");
                    if (ViewBag.DescriptionField != null)
                    {
                        // Removing it keeps the description from appearing a second time among
                        // ActivityFields.
                        activityFieldList.Remove(ViewBag.DescriptionField);
                    }
                }

                @ViewBag.ActivityFields = activityFieldList;

                // Rows[0] throws when the detail table is empty, which ends in the error-page
                // redirect.
                @ViewBag.DetailRow = actManager.GetDataTableDetail(typeId).Rows[0];

                @ViewBag.ProgressList = actManager.GetProgress2(typeId);
                ZalvoLio.PubBusiness.CommonBusiness.AnnexManager annex = new ZalvoLio.PubBusiness.CommonBusiness.AnnexManager(this.CurrentUserInfo);
                // Attachments are loaded with one query per progress record, keyed by that
                // record's ID as a string.
                foreach (ProgressRecordInfo item in ViewBag.ProgressList)
                {
                    item.AnnexInfoList = annex.GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Activity, CobjectTypeID = item.ID.ToString() });//附件
                }

                //表头显示
                ViewBag.EnabledDesc = moduleModel.FormID == null || moduleModel.FormID == 0;//非表单才能有语音工具栏

                // Defaults to false so the flag is defined even when the change-log lookup is
                // skipped.
                ViewBag.ExistsFormFieldLog = false;
                // The change-log check runs only for form records: for a plain record once
                // submitted, or for a flow record whose WFStatus is 2.
                if (!ViewBag.EnabledDesc && ((string.IsNullOrEmpty(moduleModel.WFInstanceTypeId) && moduleModel.CheckStatus == CheckStateType.Checking)
                    || (!string.IsNullOrEmpty(moduleModel.WFInstanceTypeId) && moduleModel.WFStatus == (int)FlowStatusType.End)))
                {
                    // FormID.Value is reached only when EnabledDesc is false, so FormID is set and
                    // not 0.
                    ViewBag.ExistsFormFieldLog = new ZalvoLio.PubBusiness.CommonBusiness.FieldDataLogManager(base.CurrentUserInfo).IsExistsFormFieldLog(FormDataType.ActyInfo, moduleModel.TypeID, moduleModel.FormID.Value);
                }

                // Only the view-restriction list reaches the view; the edit and insert restriction
                // lists are not passed on.
                ViewBag.cantViewFields = cantViewFields; //扩展字段权限改变

                //更新消息模块，如果有的话
                base.UpdateMessageReadState(CrmBizObjectType.Activity, typeId);

                // The strongly typed model is the ActivityDetail loaded at the start; everything
                // else travels in ViewBag.
                return  View(moduleModel);
            }
            catch (Exception ex)
            {
                // Only the exception message is passed on; the stack trace is not.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
