/*
 * Builds the detail page for one car-use application bill: loads the bill, works out the current
 * user's record-level rights and module licences, and turns them into ViewBag flags that drive
 * which edit, delete, audit, sign, cancel, return and payment actions the view offers. The bill is
 * passed to the view as its model.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.OA;
using ZalvoLio.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    public partial class CarController : OABaseController
    {  
        [HttpGet]
        public ActionResult CarUseApplyBillDetail(int typeId)
        {
            try
            {
                var bill = new CarUseManager().GetBillInfo(typeId);
                // Being creator or applicant is the ownership test that several flags below
                // combine with rights or admin status.
                bool isCreatorOrApplicant = CurrentUserInfo.TypeID == bill.CreatorTypeID || CurrentUserInfo.TypeID == bill.ApplicantTypeID;
                var activeModules = (ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID));
                ViewBag.EnabledKH = activeModules.Contains(SoftWareMoudle.KH_Moudle);
                bool enabledSign = (activeModules.Contains(SoftWareMoudle.ElectronicSignature));
                BuildCoObjects(CrmBizObjectType.CarUseApplyBill, typeId);

                RightManager right = new RightManager();
                int rightCodeOut = 0;
                string rightCodeName = "";
                // Fetches the user's rights on this one record as an integer flag set, which the
                // next line casts to OperationRightType so each right can be tested by masking.
                right.GetSingleRecordRight(CrmBizObjectType.CarUseApplyBill, RightModuleOpType.CarApplyOper, RightModuleViewType.List, typeId.ToString(), out rightCodeOut, out rightCodeName);
                OperationRightType rightCode = (OperationRightType)rightCodeOut;

                // `&&` binds tighter than `||`, so an admin always gets Edit and Delete. A
                // non-admin needs every bit of EditAll or DelAll and must also own the bill;
                // holding EditAll without being creator or applicant yields false.
                ViewBag.Edit = (rightCode & OperationRightType.EditAll) == OperationRightType.EditAll && isCreatorOrApplicant || CurrentUserInfo.IsAdmin;
                ViewBag.Delete = (rightCode & OperationRightType.DelAll) == OperationRightType.DelAll && isCreatorOrApplicant || CurrentUserInfo.IsAdmin;
                // IsCheckor, IsSignPerson and FlowIsStart are read from ViewBag and are not set in
                // this method, so whatever fills them must run before these lines.
                ViewBag.isCheck = !(bill.CheckState == CheckStateType.CheckFailure) && ViewBag.IsCheckor && (rightCode & OperationRightType.Audit) == OperationRightType.Audit;
                ViewBag.isSign = !(bill.CheckState == CheckStateType.CheckFailure) && ViewBag.IsSignPerson && (rightCode & OperationRightType.SignPerson) == OperationRightType.SignPerson;
                ViewBag.CacnelRight = right.HasOperationRight(RightModuleSpecialType.CarApplyCancel) || CurrentUserInfo.IsAdmin;
                var carApplyRight = right.GetOperationRight(RightModuleOpType.CarApplyOper, "");
                // Payment recording needs both the signature module and the OperationAllow permission.
                enabledSign = enabledSign && ((carApplyRight & OperationRightType.OperationAllow) == OperationRightType.OperationAllow);
                ViewBag.AllowEdit = bill.ExecuteStateType != CarUseApplyBillExecuteStateType.CanNotExcute && bill.ExecuteStateType != CarUseApplyBillExecuteStateType.ReturnBack && !ViewBag.FlowIsStart && (isCreatorOrApplicant || CurrentUserInfo.IsAdmin);
                // Delete is open to anyone before the workflow starts. After that, only admins can
                // delete, and only a bill not yet passed, a passed bill whose car has been
                // returned, or a cancelled bill.
                ViewBag.AllowDelete = !ViewBag.FlowIsStart
                    || (ViewBag.FlowIsStart && bill.CheckState != CheckStateType.CheckPass && CurrentUserInfo.IsAdmin)
                    || (bill.CheckState == CheckStateType.CheckPass && bill.ActualReturnDate.HasValue && CurrentUserInfo.IsAdmin)
                    || (CurrentUserInfo.IsAdmin && bill.IsCancel);
                // Cancelling applies only to an approved bill whose car has not been returned and
                // that is not already cancelled.
                ViewBag.AllowCancel = bill.CheckState == CheckStateType.CheckPass && !bill.ActualReturnDate.HasValue && !bill.IsCancel;
                ViewBag.AllowReturn = isCreatorOrApplicant && bill.ExecuteStateType != CarUseApplyBillExecuteStateType.CanNotExcute && (bill.ExecuteStateType == CarUseApplyBillExecuteStateType.Runing || bill.ExecuteStateType == CarUseApplyBillExecuteStateType.Runing);
                // Payment becomes available once the return date is recorded and stays until an
                // actual cost is stored.
                ViewBag.AllowPayment = enabledSign && isCreatorOrApplicant && !bill.IsCancel && bill.ActualReturnDate != null && !bill.ActuaCost.HasValue;
                return View(bill);
            }
            catch (Exception ex)
            {
                // Any failure, including a null bill, shows the error page with the
                // exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
