/*
 * Two GET actions of the mobile controller render detail pages, one for a meeting and one for a
 * car maintenance bill. Each loads the record by its id, sets ViewBag flags that tell the view
 * which actions to offer, attaches the OA comment list for that record and passes the record as
 * the model. Any exception becomes a redirect to the error page carrying only its message.
 */
using System;
using System.Web.Mvc;
using DoddleReport;
using DoddleReport.OpenXml;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Comment;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.OA;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        #region 会议
        /// <summary>
        /// 显示会议详细信息
        /// </summary>
        /// <param name="typeId">会议ID</param>
        [HttpGet]
        public ActionResult MeetDetail(int typeId)
        {
            try
            {
                var bll = new MeetManager();
                //取得当前的操作权限
                ViewBag.HasRight = bll.HasRight(CurrentUserInfo.TypeID, typeId);

                //判断是否可修改
                MeetInfo info = bll.GetDetail(typeId);
                bool isEdit = false;
                // Admins, the creator and the principal may edit; a user who is principal but not
                // creator still gets true.
                if (CurrentUserInfo.IsAdmin || info.CreateTypeID == CurrentUserInfo.TypeID || info.PrincipalTypeID == CurrentUserInfo.TypeID)
                    isEdit = true;
                ViewBag.IsEdit = isEdit;
                ViewBag.Id = typeId;
                var IsShowCancel = true;
                // The cancel option is hidden once the meeting is cancelled or its end time has
                // passed, so a meeting that ended an hour ago shows no cancel even if it was never
                // cancelled.
                if (info.IsCancel || (info.EndTime < DateTime.Now))
                {
                    IsShowCancel = false;
                }
                ViewBag.IsShowCancel = IsShowCancel;
                ViewBag.CommentList = GetOACommentList(CrmBizObjectType.OAMeet, typeId.ToString());
                return View(info);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion

        #region  OA->车辆管理（维修单显示）

        [HttpGet]
        public ActionResult CarMaintainDetail(int typeId, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            try
            {
                // Navigation values are passed to the view unchanged and default to empty strings
                // when absent.
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;

                RightManager rightBll = new RightManager();
                int operationRight = 0;
                string creatorTypeId = "";
                // The record's rights come back through the out parameter as an integer of
                // combined flags.
                rightBll.GetSingleRecordRight(CrmBizObjectType.CarMaintain, RightModuleOpType.Detail, RightModuleViewType.New, typeId.ToString(), out operationRight, out creatorTypeId);
                OperationRightType right = (OperationRightType)operationRight;
                CheckAndSignManager bll = new CheckAndSignManager(CrmBizObjectType.CarMaintain, typeId.ToString());
                ViewBag.FlowIsStart = bll.FlowIsStart();
                // Each right is tested by masking its bit, so a value holding both Audit and
                // SignPerson sets isCheck and isSign to true.
                ViewBag.isCheck = (((right & OperationRightType.Audit) == OperationRightType.Audit));
                ViewBag.isSign = (((right & OperationRightType.SignPerson) == OperationRightType.SignPerson));
                BuildCoObjects(CrmBizObjectType.CarMaintain, typeId);

                CarMaintainBill module = new CarMaintainManager().GetBillInfo(typeId);

                // Comments are looked up by the id as a string, matching the string id used for
                // the rights and the sign flow.
                ViewBag.CommentList = GetOACommentList(CrmBizObjectType.CarMaintain, typeId.ToString());
                return View(module);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion
    }
}
