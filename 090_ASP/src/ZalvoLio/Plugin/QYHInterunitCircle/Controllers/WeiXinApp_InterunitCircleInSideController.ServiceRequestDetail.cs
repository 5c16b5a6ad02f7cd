/*
 * Renders the WeChat detail page for one service request. It checks that a user is signed in,
 * loads that user's rights in the service request plugin, loads the request and its progress list,
 * decides whether the page may be edited, and passes rights, URLs and the current user id to the
 * view through ViewBag. Any exception becomes a redirect to the error page carrying the exception
 * message.
 */
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.WeiXinWeb;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    public partial class WeiXinApp_InterunitCircleInSideController : CRMWeiXinAppBaseController
    {
        public ActionResult ServiceRequestDetail(int serviceRequestId)
        {
            try
            {
                // With no current user the action returns null and renders nothing.
                if (!this.UserExists()) return null;

                ViewBag.AppKey = AppKey;
                var currentUserInfo = this.CurrentUserInfo;


                //获得当前用户在[服务请求管理]插件中的操作类型
                var serviceRequestManager = new ServiceRequestManager(CurrentUserInfo);
                var serviceRequestRight = serviceRequestManager.GetServiceRequestRightInfo(CurrentUserInfo.TypeID, InterunitCircleRightObjectType.User);
                // A blank rights object stands in when none is stored, so the bit tests below
                // never dereference null.
                if (serviceRequestRight == null) serviceRequestRight = new ServiceRequestRightInfo();
                ViewBag.ServiceRequestRight = serviceRequestRight;

                ViewBag.CurrentUserIsInSide = CurrentUserInfo.IsInSide;

                // Defaults to false, so requests in any other status are never editable.
                ViewBag.Edit = false;
                var serviceRequestInfo = serviceRequestManager.GetServiceRequestInfo(serviceRequestId);
                if (string.IsNullOrWhiteSpace(serviceRequestInfo.ProductName)) { serviceRequestInfo.ProductName = serviceRequestInfo.ExtendProductName; }//处理轻服务转服务请求产品问题
                //编辑:待分配状态，指派者具有编辑权限，或有[服务请求管理]的编辑修改权限
                //编辑:已分配状态，指派者具有编辑权限，处理者具有编辑权限，或有[服务请求管理]的编辑修改权限
                if (serviceRequestInfo.Status == ServiceRequestStatusType.Untreated ||
                    (serviceRequestInfo.Status == ServiceRequestStatusType.Dispatching &&
                    serviceRequestInfo.DistributionEmployeeTypeId == CurrentUserInfo.TypeID))
                {
                    // Because && binds tighter than ||, EditAll alone grants editing. EditSelf
                    // grants it only when the user is the creator, the assigner or the
                    // distribution employee. For example, a user holding only EditSelf who created
                    // the request gets true.
                    var edit = (serviceRequestRight.OperationRight & (int)ServiceRequestRightType.EditSelf) == (int)ServiceRequestRightType.EditSelf &&
                                (serviceRequestInfo.CreatorTypeId == CurrentUserInfo.TypeID ||
                                serviceRequestInfo.CurrentUserIsAssigner == true ||
                                serviceRequestInfo.DistributionEmployeeTypeId == CurrentUserInfo.TypeID) ||
                                (serviceRequestRight.OperationRight & (int)ServiceRequestRightType.EditAll) == (int)ServiceRequestRightType.EditAll;

                    if (edit)
                    {
                        ViewBag.Edit = true;
                    }
                }

                //获得当前服务类型申请的进展状态
                ViewBag.ProgressList = serviceRequestManager.GetServiceRequestProgressList(serviceRequestId);

                ViewBag.OperateServiceRequestUrl = this.GetWeiXinUrl("ServiceRequestOperate");
                ViewBag.OperateServiceEvaluate = this.GetWeiXinUrl("ServiceRequestEvaluateOperate");
                ViewBag.CurrentUser = CurrentUserInfo.TypeID;
                return View(serviceRequestInfo);
            }
            catch (System.Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
    }
}
