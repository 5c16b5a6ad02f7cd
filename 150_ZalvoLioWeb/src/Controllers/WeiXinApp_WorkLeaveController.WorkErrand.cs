/*
 * Serves the WeChat app pages for business-trip approval requests. One action builds a blank
 * request form prefilled with the current user, and the other loads an existing request together
 * with the current user's rights on it. Both actions check for a current user first, put flags and
 * URLs into ViewBag for the view, and send any exception message to the error page. The detail
 * action turns a rights bit mask into edit, delete, audit and sign flags. It then has the private
 * helper split the request's co-employees into check and sign lists, and marks the related message
 * as read.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Common;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Plugin.WorkAttendance;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Web.Models;
using System.Collections.Generic;
using ZalvoLio.PubBusiness.CoObject;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_WorkLeaveController : CRMWeiXinAppBaseController
    {
        #region 出差审批

        [HttpGet]
        public ActionResult AddWorkErrand() {
            try {
                // Without a current user the action returns null, which MVC turns into an empty
                // response instead of a page.
                if (!base.UserExists())
                {
                    return null;
                }
                WorkErrandManager workErrandManager = new WorkErrandManager(CurrentUserInfo);
                RightManager rightManager = new RightManager(CurrentUserInfo);
                //是否有权限
                rightManager.HasOperationRight(RightModuleOpType.WORK_OA_APPROVAL, OperationRightType.View);
                // EnabledKH is true when the CRM module is valid for the current user's ID.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.CRM, CurrentUserInfo.TypeID);
                ViewBag.WorkErrandListUrl = base.GetWeiXinUrl("WorkErrandList");
                ViewBag.WorkErrandDetailUrl = base.GetWeiXinUrl("WorkErrandDetail");
                ViewBag.WorkErrandFields = GetWorkErrandFileds();
                // The new request starts with the current user as applicant and that user's
                // department, so the form opens already filled in.
                WorkErrandInfo workErrand = new WorkErrandInfo();
                workErrand.WorkErrandUser = base.CurrentUserInfo.TypeID;
                workErrand.WorkErrandUserName = base.CurrentUserInfo.Name;
                workErrand.Department = base.CurrentUserInfo.DepartmentTypeId;
                workErrand.DepartmentName = base.CurrentUserInfo.DepartmentName;
                return View(workErrand);
            } catch (Exception ex) {
                // Any exception thrown while preparing the form ends on the error page with its
                // message.
                return base.RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult WorkErrandDetail(string typeId) {
            try {
                if (!base.UserExists())
                {
                    return null;
                }

                WorkErrandManager workErrandManager = new WorkErrandManager(CurrentUserInfo);
                // The model is loaded before the rights check because the check-and-sign helper
                // below reads its fields.
                WorkErrandInfo model = workErrandManager.GetWorkErrandDetail(typeId);

                // Here the CRM flag comes from the set of modules the user has rights to, not from
                // IsValid as in AddWorkErrand.
                HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(base.CurrentUserInfo.TypeID);
                ViewBag.EnabledKH = modules.Contains(SoftWareMoudle.CRM);

                int rightNum = 0;
                string createUserId = "";
                // rightNum holds the user's rights on this single record as bit flags, and
                // createUserId holds the record's creator.
                new RightManager(CurrentUserInfo).GetSingleRecordRight(CrmBizObjectType.DM_Holidays, RightModuleOpType.WORK_OA_APPROVAL, RightModuleViewType.WorkErrand, typeId, out rightNum, out createUserId);
                OperationRightType currentRightType = (OperationRightType)rightNum;
                // Editing is allowed when the EditAll bit is set, or when the EditSelf bit is set
                // and the creator ID equals the current user's ID. With only EditSelf set, another
                // user's request gives false. Delete follows the same rule.
                ViewBag.Edit = ((currentRightType & OperationRightType.EditAll) == OperationRightType.EditAll || ((currentRightType & OperationRightType.EditSelf) == OperationRightType.EditSelf && createUserId == base.CurrentUserInfo.TypeID));
                ViewBag.Delete = ((currentRightType & OperationRightType.DelAll) == OperationRightType.DelAll || ((currentRightType & OperationRightType.DelSelf) == OperationRightType.DelSelf && createUserId == base.CurrentUserInfo.TypeID));
                // Audit and sign rights need only their bit, with no creator check.
                ViewBag.isCheck = (currentRightType & OperationRightType.Audit) == OperationRightType.Audit;
                ViewBag.isSign = (currentRightType & OperationRightType.SignPerson) == OperationRightType.SignPerson;

                GetWorkErrandRelationCheckSign(typeId, model);//会审和会签
                ViewBag.MasterFields = GetWorkErrandFileds();

                //更新查看的消息提示
                base.UpdateMessageReadState(CrmBizObjectType.DM_Holidays, typeId);
                return View(model);
            } catch (Exception ex) {
                return base.RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Fills ViewBag with the current user's check and sign IDs and with per-employee check and
        /// sign lists, each entry carrying annex info built from the request's ID, creator,
        /// creation time and subject.
        /// </summary>
        private void GetWorkErrandRelationCheckSign(string typeId, WorkErrandInfo model) {
            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();
            int checkId = 0;
            int signId = 0;

            // checkId and signId go to the view unchanged.
            List<FlowCoEmployeeInfo> coEmployeeInfoList = new FlowCoEmployeeManager(CrmBizObjectType.DM_Holidays, CurrentUserInfo).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            foreach (var el in coEmployeeInfoList)
            {
                // An employee of any other type lands in neither list.
                if (el.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    // CreateDate.Value throws when the request has no creation date, and the
                    // caller's catch then redirects to the error page.
                    checkList.Add(new CheckSignModel() { TypeID = el.EmployeeTypeID, AnnexInfo = ViewHelper.GetCheckAnndxInfo(el, AppName, CrmBizObjectType.DM_Holidays, model.TypeId, model.CreateName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject) });
                }
                if (el.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signList.Add(new CheckSignModel() { TypeID = el.EmployeeTypeID, AnnexInfo = ViewHelper.GetSignAnnexInfo(el, AppName, CrmBizObjectType.DM_Holidays, model.TypeId, model.CreateName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject) });
                }
            }
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }
        #endregion
    }
}
