/*
 * Serves the detail page of one to-do task in the WeChat app by loading the task for the current
 * user and filling ViewBag flags that the view reads to decide which module links and actions to
 * show. Rights come from RightManager for this single record, the audit state comes from
 * InspectManager, and the co-employee lists decide whether a user who cannot edit is an executor
 * or a receiver. The task and its message notice are marked read before the view is rendered. Any
 * exception sends the user to the error page with the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Model;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
    {
        #region 待办事项
        /// <summary>
        /// typeId is the task id, and it feeds the task lookup, the rights query, the inspect query
        /// and the message read update.
        /// </summary>
        public ActionResult EventTaskDetail(string typeId)
        {
            try
            {
                // Without a logged-in user the action returns null before any query runs.
                if (!UserExists()) return null;

                MyTaskManager _myTaskManager = new MyTaskManager(CurrentUserInfo);
                MyTaskDetailInfo detailInfo = _myTaskManager.GetMyTask(typeId);

                ViewBag.EventTaskDetail = GetWeiXinUrl("EventTaskDetail");

                // Each Enabled flag below is a membership test on this set of modules the user has
                // rights to.
                HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                ViewBag.EnabledSchedule = modules.Contains(SoftWareMoudle.RC_Moudle);
                ViewBag.EnabledBJ = modules.Contains(SoftWareMoudle.BJ_Moudle);
                ViewBag.EnabledHT = modules.Contains(SoftWareMoudle.HT_Moudle);
                ViewBag.EnabledFY = modules.Contains(SoftWareMoudle.FY_Moudle);
                ViewBag.EnabledFW = modules.Contains(SoftWareMoudle.FW_Moudle);
                ViewBag.EnabledHD = modules.Contains(SoftWareMoudle.HD_Moudle);
                ViewBag.EnabledKH = modules.Contains(SoftWareMoudle.KH_Moudle);
                ViewBag.EnabledGZL = modules.Contains(SoftWareMoudle.GZL_Moudle);
                ViewBag.EnabledXS = modules.Contains(SoftWareMoudle.XS_Moudle);

                //权限
                RightManager rightManager = new RightManager(CurrentUserInfo);
                int rightValue = 0;
                string tmpOwner;
                // rightValue receives the operation-right bitmask for this record, and tmpOwner
                // receives the record owner's id, which IsSelf compares to the current user.
                rightManager.GetSingleRecordRight(CrmBizObjectType.MyTask, RightModuleOpType.Modify, RightModuleViewType.MyTaskView, typeId, out rightValue, out tmpOwner);
                OperationRightType rightType = (OperationRightType)rightValue;
                ViewBag.IsSelf = (tmpOwner == CurrentUserInfo.TypeID);
                // Adding needs both the Add bit and ownership, so a non-owner with Add gets false.
                ViewBag.CanAdd = (rightType & OperationRightType.Add) == OperationRightType.Add && ViewBag.IsSelf;
                //可编辑
                ViewBag.Edit = ((rightType & OperationRightType.EditSelf) == OperationRightType.EditSelf && ViewBag.IsSelf) || (rightType & OperationRightType.EditAll) == OperationRightType.EditAll;
                // These stay false unless the non-edit branch below finds the user in the matching
                // list.
                ViewBag.ExistsExector = false;
                ViewBag.ExistsReceiver = false;
                //可删除
                ViewBag.Delete = ((rightType & OperationRightType.DelAll) == OperationRightType.DelAll && ViewBag.IsSelf) || (rightType & OperationRightType.DelAll) == OperationRightType.DelAll;
                ViewRightType viewRight = rightManager.GetViewRight(RightModuleViewType.MyTaskView);
                SpecialRightType specialRight = rightManager.GetSpecialRight(RightModuleSpecialType.TaskInviteMember);
                // Inviting needs any view right other than None plus the invite special right set
                // to Yes.
                ViewBag.Invite = (viewRight != ViewRightType.None) && (specialRight == SpecialRightType.Yes);

                // These audit-check rights are tested with > 0, so any overlapping bit counts,
                // unlike the exact-mask tests above.
                OperationRightType opRightType = rightManager.GetOperationRight(RightModuleOpType.AuditCheck, "");
                //可编辑
                ViewBag.SC_AllowEditSelf = (opRightType & OperationRightType.EditSelf) > 0;
                ViewBag.SC_AllowEditAll = (opRightType & OperationRightType.EditAll) > 0;
                //可删除
                ViewBag.SC_AllowDelSelf = (opRightType & OperationRightType.DelAll) > 0;
                ViewBag.SC_AllowDelAll = (opRightType & OperationRightType.DelAll) > 0;
                //审核人
                ViewBag.isChecker = detailInfo.Viewpeople == CurrentUserInfo.TypeID;
                // With no inspect record the task counts as unchecked, and a null IsView also
                // yields false.
                ViewBag.isChecked = false;
                var inspectInfo = new InspectManager(CurrentUserInfo).GetInspectInfo(CrmBizObjectType.MyTask, typeId);
                if (inspectInfo != null)
                {
                    ViewBag.isChecked = inspectInfo.IsView.HasValue ? inspectInfo.IsView.Value : false;
                }
                ViewBag.InspectInfo = inspectInfo;

                ViewBag.UserID = CurrentUserInfo.TypeID;
                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;

                // Marking the task read happens on every successful view, before the co-employee
                // lists are read.
                _myTaskManager.SetRead(detailInfo.TypeID);

                MyTaskManager manager = new MyTaskManager(CurrentUserInfo);
                var exectorList = manager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.Exector, detailInfo.TypeID);
                var receiverList = manager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.Receiver, detailInfo.TypeID);

                // Only users without edit rights get the executor and receiver flags; for an
                // editor both stay false even if they appear in a list.
                if (!ViewBag.Edit)
                {
                    if (exectorList != null
                        && exectorList.Exists(e => e.EmployeeTypeID == CurrentUserInfo.TypeID))
                    {
                        ViewBag.ExistsExector = true;
                    }
                    if (receiverList != null
                        && receiverList.Exists(e => e.EmployeeTypeID == CurrentUserInfo.TypeID))
                    {
                        ViewBag.ExistsReceiver = true;
                    }
                }

                //更新消息提示已读状态
                UpdateMessageReadState(CrmBizObjectType.MyTask, typeId);

                // detailInfo is the view model, and the ViewBag flags set above drive the page's
                // buttons.
                return View(detailInfo);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing task, ends on the error page with the exception
                // message.
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 待办事项
    }
}
