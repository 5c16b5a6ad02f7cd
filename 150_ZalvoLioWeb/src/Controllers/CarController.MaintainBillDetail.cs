/*
 * Builds the detail page for one car maintenance bill. It loads the bill by id and fetches the
 * current user's record-level right on it as a bit mask. It then combines that mask with whether
 * the user is the bill's creator or handling person, admin status, and the bill's check,
 * execution, completion, cost and cancel state into ViewBag flags for the view. Any exception
 * becomes a redirect to the error page.
 */
using System;
using System.IO;
using System.Web.Mvc;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.BLL;

namespace ZalvoLio.Web.Controllers
{
    public partial class CarController : OABaseController
    {
        #region 车辆管理

        /// <summary>
        /// 车辆保养单详细信息
        /// </summary>
        [HttpGet]
        public ActionResult CarMaintainBillDetail(int typeId)
        {
            try
            {
                // Runs before the flags below, which read ViewBag.IsCheckor, IsSignPerson and
                // FlowIsStart without setting them here.
                BuildCoObjects(CrmBizObjectType.CarMaintainBill, typeId);
                OA.CarMaintainBill maintenBill = new OA.CarMaintainManager().GetBillInfo(typeId);
                // Most action flags need this relation to the bill unless the user is admin.
                bool isCreatorOrHandPerson = (CurrentUserInfo.TypeID == maintenBill.CreatorTypeID || CurrentUserInfo.TypeID == maintenBill.HandPersonTypeID);
                RightManager rightManager = new RightManager();
                int singleRecordRight = 0;
                string tips = "";
                // The right comes back as an int through an out parameter; tips is filled but not
                // read afterwards.
                rightManager.GetSingleRecordRight(CrmBizObjectType.CarMaintainBill, RightModuleOpType.CarMaintainOper, RightModuleViewType.Detail, typeId.ToString(), out singleRecordRight, out tips);
                // Each check below tests a bit with (right & flag) == flag. For example, a user
                // holding EditAll who is neither creator nor handling person nor admin gets Edit
                // false.
                OperationRightType right = (OperationRightType)singleRecordRight;
                //页面查看权限判断
                ViewBag.Edit = ((right & OperationRightType.EditAll) == OperationRightType.EditAll && isCreatorOrHandPerson) || CurrentUserInfo.IsAdmin;
                ViewBag.Delete = ((right & OperationRightType.DelAll) == OperationRightType.DelAll && isCreatorOrHandPerson) || CurrentUserInfo.IsAdmin;
                // Review and sign need all three conditions: the bill is not in CheckFailure, the
                // user holds that role, and the record right includes the matching bit.
                ViewBag.isCheck = !(maintenBill.CheckState == CheckStateType.CheckFailure) && ViewBag.IsCheckor && ((right & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = !(maintenBill.CheckState == CheckStateType.CheckFailure) && ViewBag.IsSignPerson && ((right & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                // Cancel uses a module-level special right, not the record mask.
                ViewBag.CacnelRight = rightManager.HasOperationRight(RightModuleSpecialType.CarMaintainCancel) || CurrentUserInfo.IsAdmin;
                // isEnd is true while the bill is neither Completed nor Cancel, so it gates edit and
                // return to bills that are still open.
                bool isEnd = !(maintenBill.ExecuteStateType == OA.CarMaintainBillExecuteStateType.Completed || maintenBill.ExecuteStateType == OA.CarMaintainBillExecuteStateType.Cancel);
                ViewBag.AllowEdit = isEnd && !ViewBag.FlowIsStart && (isCreatorOrHandPerson || CurrentUserInfo.IsAdmin);
                // Any one of four cases permits deletion: the flow has not started for any user;
                // an admin on a started flow that has not passed check; an admin on a passed bill
                // with a completion date; or an admin on a cancelled bill.
                ViewBag.AllowDelete = !ViewBag.FlowIsStart
                                      || (ViewBag.FlowIsStart && !(maintenBill.CheckState == CheckStateType.CheckPass) && CurrentUserInfo.IsAdmin)
                                      || (maintenBill.CheckState == CheckStateType.CheckPass && maintenBill.ActualCompleteDate.HasValue && CurrentUserInfo.IsAdmin)
                                      || (CurrentUserInfo.IsAdmin && maintenBill.IsCancel);
                // Cancelling is open only after check passes, before a completion date is
                // recorded, and once.
                ViewBag.AllowCancel = maintenBill.CheckState == CheckStateType.CheckPass
                                      && !maintenBill.ActualCompleteDate.HasValue && !maintenBill.IsCancel;
                // Return further limits open bills to the Runing or NotStart execution states.
                ViewBag.AllowReturn = (isCreatorOrHandPerson && isEnd) && (maintenBill.ExecuteStateType == OA.CarMaintainBillExecuteStateType.Runing || maintenBill.ExecuteStateType == OA.CarMaintainBillExecuteStateType.NotStart);
                ViewBag.AllowPayment = isCreatorOrHandPerson
                                         && !maintenBill.IsCancel
                                         && maintenBill.ActualCompleteDate.HasValue && !maintenBill.ActuaCost.HasValue;
                // Same bill conditions as AllowCancel, but only for the creator or handling
                // person.
                ViewBag.AllowComplete = isCreatorOrHandPerson
                                       && maintenBill.CheckState == CheckStateType.CheckPass
                                       && !maintenBill.ActualCompleteDate.HasValue && !maintenBill.IsCancel;
                return View(maintenBill);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }
}
