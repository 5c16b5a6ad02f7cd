/*
 * Serves the new work-leave form in the WeChat app. The user must exist and either be an admin or
 * hold the Add right on the work-leave list. The default work-leave template supplies the new/edit
 * field list. If that template has an enabled flow with a positive flow id, the flow's current
 * node supplies field names to hide or make read-only, and these are written onto each field. The
 * fields are split into master and detail sets in ViewBag, and a WorkLeaveInfo filled with the
 * current user and department becomes the view model.
 */
using ZalvoLio.Business.Flow;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.WeiXinWeb;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.Plugin.WorkAttendance;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_WorkLeaveController : CRMWeiXinAppBaseController
    {
        [System.Web.Mvc.HttpGet]
        public ActionResult AddWorkLeave()
        {
            ActionResult result;
            try
            {
                if (!base.UserExists())
                {
                    // Returning null from an MVC action renders nothing, so an unknown user gets
                    // an empty response rather than the error page.
                    return null;
                }
                WorkLeaveManager workLeaveMgt = new WorkLeaveManager(base.CurrentUserInfo);
                RightManager rightMgr = new RightManager(base.CurrentUserInfo);
                // The mask keeps only the Add bit. For example, rights of Add|Edit masked with Add
                // give Add and pass, while View alone gives no bits and the request stops here.
                if (!base.CurrentUserInfo.IsAdmin && (rightMgr.GetOperationRight(RightModuleOpType.OA_WorkLeaveList) & OperationRightType.Add) != OperationRightType.Add)
                {
                    return null;
                }
                base.ViewBag.WorkLeaveListUrl = base.GetWeiXinUrl("WorkLeaveList", null);
                base.ViewBag.WorkLeaveDetailUrl = base.GetWeiXinUrl("WorkLeaveDetail", null);
                // If no default template comes back, reading TempletID on the next line throws,
                // and the catch sends the user to the error page.
                CRMSystemTemplateInfo defaultSysTempInfoDetail = new CRMSystemTemplateManager(base.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.WorkLeave, null);
                int TempletIDDetail = defaultSysTempInfoDetail.TempletID;
                List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager(base.CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.WorkLeave,
                    TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed,
                    TemplateId = TempletIDDetail
                }, null, null);
                // These defaults describe a form without a flow, and only the flow branch below
                // replaces them.
                base.ViewBag.EnabledFlow = false;
                base.ViewBag.FlowID = 0;
                base.ViewBag.WFInstanceId = "";
                int CurNodeId = 0;
                base.ViewBag.CurNodeStatus = 0;
                base.ViewBag.IsEnd = 0;
                // The lists start empty, so without a flow every field ends visible and editable
                // in the loop below.
                List<string> lstNoDisplayLimitFields = new List<string>();
                List<string> lstReadOnlyLimitFields = new List<string>();
                List<string> lstInputLimitFields = new List<string>();
                if (defaultSysTempInfoDetail.EnabledFlow && defaultSysTempInfoDetail.FlowID > 0)
                {
                    base.ViewBag.EnabledFlow = true;
                    base.ViewBag.FlowID = defaultSysTempInfoDetail.FlowID;
                    WorkFlowManager workFlowMgr = new WorkFlowManager(base.CurrentUserInfo);
                    int FormID = 0;
                    int curNodeType = 0;
                    string curNodeName = "";
                    // The empty instance id asks for the flow's current node for a new record;
                    // only CurNodeId is used afterwards, while FormID, curNodeName and curNodeType
                    // are discarded.
                    workFlowMgr.GetFormIdByCurFlow("", defaultSysTempInfoDetail.FlowID, out FormID, out CurNodeId, out curNodeName, out curNodeType);
                    workFlowMgr.GetLimitFieldsByNodeForm(CurNodeId, 0, out lstNoDisplayLimitFields, out lstReadOnlyLimitFields, out lstInputLimitFields, CrmBizObjectType.WorkLeave, TempletIDDetail);
                }
                // Stays 0 when the template has no usable flow.
                base.ViewBag.CurNodeId = CurNodeId;
                bool isInReadOnly = false;
                bool isInNoShow = false;
                foreach (ConstDefineCustomSettingInfo field in list)
                {
                    // Start and end time are always shown as date-time inputs, whatever show type
                    // the template gives them.
                    if (field.TagObjectName == "TAG_WorkLeave_StartTime" || field.TagObjectName == "TAG_WorkLeave_EndTime")
                    {
                        field.ShowType = FormFieldShowType.DateTime;
                    }
                    isInReadOnly = lstReadOnlyLimitFields.Contains(field.CoTableField);
                    isInNoShow = lstNoDisplayLimitFields.Contains(field.CoTableField);
                    // Each field's flags are overwritten from the lists every time, so template
                    // values for IsSecrecy and CanEdit never survive. The input list is not
                    // consulted here.
                    field.IsSecrecy = isInNoShow ? 1 : 0;
                    field.CanEdit = isInReadOnly ? 0 : 1;
                }
                // Executor and receiver are kept out of both sets, and the transfer field goes
                // only to the detail set.
                base.ViewBag.MasterFileds = list.FindAll(item => (item.TagObjectName != "TAG_WorkLeave_Excutor" && item.TagObjectName != "TAG_WorkLeave_Receiver" && item.TagObjectName != "TAG_WorkLeave_Transfer_WorkAll"));
                base.ViewBag.DetailFields = list.FindAll(item => item.TagObjectName == "TAG_WorkLeave_Transfer_WorkAll");
                // The requester and department are filled from the signed-in user rather than left
                // for the form to supply.
                WorkLeaveInfo workLeaveInfo = new WorkLeaveInfo()
                {
                    WorkLeaveUser = base.CurrentUserInfo.TypeID,
                    WorkLeaveUserName = base.CurrentUserInfo.Name,
                    Department = base.CurrentUserInfo.DepartmentTypeId,
                    DepartmentName = base.CurrentUserInfo.DepartmentName
                };
                result = base.View(workLeaveInfo);
            }
            catch (Exception exp)
            {
                // Any exception above, including those from template or flow lookups, becomes an
                // error page carrying its message.
                result = base.RedirectToErrorPage(exp.Message);
            }
            return result;
        }
    }
}
