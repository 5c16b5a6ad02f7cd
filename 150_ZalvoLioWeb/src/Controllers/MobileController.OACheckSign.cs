/*
 * Serves three mobile OA pages: two GET actions that only hand navigation parameters and the
 * object type's display name to their views, and a detail page for a car-use application bill. The
 * detail action loads the bill, calls BuildCoObjects, asks RightManager for the current user's
 * audit right on that record, and turns that right and the bill's state into ViewBag flags for
 * checking, signing and returning. Every action stores the same navigation values in ViewBag so
 * its view can lead back to where the user came from.
 */
using ZalvoLio.BLL;
using ZalvoLio.Comment;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.OA;
using System;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 手机web样式平台
    /// </summary>
    public partial class MobileController : MobileBaseController
    {

        /// <summary>
        ///  OA综合查看-需排批
        /// </summary>
        [HttpGet]
        public ActionResult OACheckOperation(CrmBizObjectType CobjectType, string CobjectTypeId, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            ViewBag.ReturnUrl = returnUrl;
            ViewBag.ReturnPage = returnPage;
            ViewBag.ToDoType = toDoType;
            ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;
            ViewBag.CobjectType = CobjectType;
            ViewBag.CobjectTypeId = CobjectTypeId;
            // The display name is looked up by the enum member's name as the key, and the result
            // is cast to string.
            ViewBag.ObjectTypeName = (string)EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType))[CobjectType.ToString()];
            return View();
        }

        /// <summary>
        ///  OA综合查看-签办
        /// </summary>
        [HttpGet]
        public ActionResult OASignOperation(CrmBizObjectType CobjectType, string CobjectTypeId, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            // Same ViewBag setup as OACheckOperation; only the rendered view differs.
            ViewBag.ReturnUrl = returnUrl;
            ViewBag.ReturnPage = returnPage;
            ViewBag.ToDoType = toDoType;
            ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;
            ViewBag.CobjectType = CobjectType;
            ViewBag.CobjectTypeId = CobjectTypeId;
            ViewBag.ObjectTypeName = (string)EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType))[CobjectType.ToString()];
            return View();
        }

        /// <summary>
        /// 车辆使用申请单明细页面
        /// </summary>
        public ActionResult CarUseApplyDetail(int typeId, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            // Any exception here, including one from loading the bill or reading rights, sends the
            // user to the error page with its message.
            try
            {
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;

                var billInfo = (new CarUseManager()).GetBillInfo(typeId);

                BuildCoObjects(CrmBizObjectType.CarUseApplyBill, typeId);
                RightManager rm = new RightManager();
                // These defaults stay in place only if GetSingleRecordRight does not assign its
                // out parameters.
                int opRight = 0; string creatorTypeId = "";
                rm.GetSingleRecordRight(CrmBizObjectType.CarUseApplyBill,
                                        RightModuleOpType.AuditCheck,
                                        RightModuleViewType.PowerView,
                                        typeId.ToString(), out opRight, out creatorTypeId);
                OperationRightType orType = (OperationRightType)opRight;
                // The right value is a bit set; each right counts as granted only when all of its
                // bits are present in opRight.
                ViewBag.isCheck = ((orType & OperationRightType.Audit) == OperationRightType.Audit);
                // Signing needs the same audit right as checking, and also needs a bill that is
                // not cancelled: an auditor viewing a cancelled bill gets isCheck true but isSign
                // false.
                ViewBag.isSign = ((orType & OperationRightType.Audit) == OperationRightType.Audit) && !billInfo.IsCancel;
                // Only the applicant of a bill that is not cancelled may return it, whatever
                // rights they hold.
                ViewBag.AllowReturn = (billInfo.ApplicantTypeID == CurrentUserInfo.TypeID) && !billInfo.IsCancel;
                ViewBag.CommentList = GetOACommentList(CrmBizObjectType.CarUseApplyBill, typeId.ToString());
                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;
                return View(billInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

    }

}
