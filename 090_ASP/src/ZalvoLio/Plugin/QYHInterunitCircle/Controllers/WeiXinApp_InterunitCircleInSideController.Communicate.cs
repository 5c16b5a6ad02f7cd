/*
 * Serves the pages and list fragments of the internal WeChat app for registration approval,
 * communications and service requests. Full-page actions first call UserExists and return null
 * when it fails, then fill ViewBag with ids and with links built by GetWeiXinUrl. List actions
 * take a posted filter, pass the paging values to ViewBag and return a partial view of the
 * manager's result. Saving a communication progress is the only write here: it stores the progress
 * and its annexes, then may message the other participants. Exceptions go to the error page,
 * except in that save, which returns them as JSON.
 */
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.QYHInterunitCircleCommunicate;
using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.WeiXinWeb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    /// <summary>
    /// 企业内往来互动（微信应用）：注册审批、沟通与服务请求的页面及列表
    /// </summary>
    public partial class WeiXinApp_InterunitCircleInSideController : CRMWeiXinAppBaseController
    {
        #region 注册审批

        /// <summary>
        /// 注册审批：绑定CRM联系人（与 Plug_QYHInterunitCircle/ChangeApprovalKey 同样取值）
        /// </summary>
        /// <param name="type">从新建联系人返回时为 addLinkmanBack</param>
        public ActionResult CircleApprovalBindEmployee(CommunityInterunitRegisterInfo model, string type = "")
        {
            try
            {
                // When UserExists fails, the action returns null instead of a view.
                if (!UserExists())
                {
                    return null;
                }

                ViewBag.InterunitID = model.InterunitTypeId;
                ViewBag.LinkManID = model.LinkManTypeId;
                // A register without an ID is shown as 0.
                ViewBag.RegisterID = (model.ID != null) ? model.ID.Value : 0;
                // A blank name, or the literal text null in any letter case, shows as empty. Any
                // other name is URL-decoded before display.
                ViewBag.TInterunitName = String.IsNullOrWhiteSpace(model.InterunitName) || model.InterunitName.ToLower() == "null" ? "" : Server.UrlDecode(model.InterunitName);
                ViewBag.IsOpenEmployType = model.IsOpenEmployType;
                ViewBag.outEmployeeTypeId = model.OutSideEmployeeTypeID;
                ViewBag.Checked = (int)model.Checked.Value;
                ViewBag.type = type;
                // Both names default to empty and are filled only when a CRM link man is found for
                // LinkManTypeId.
                ViewBag.LinkManName = "";
                ViewBag.InterunitName = "";
                //之前已经关联信息
                if (!String.IsNullOrWhiteSpace(model.LinkManTypeId))
                {
                    CommunityCoLinkMan info = new CommunityManager(CurrentUserInfo).GetCrmLinkManAndInterunitByTypeID(model.LinkManTypeId);
                    if (info != null)
                    {
                        ViewBag.LinkManName = info.LinkManName;
                        ViewBag.InterunitName = info.InterunitName;
                    }
                }
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 注册审批列表（页面加载的列表片段）
        /// </summary>
        [HttpPost]
        public ActionResult CircleApprovalUserListData(CommunityRegisterFilter filter)
        {
            try
            {
                // Keywords arrive URL-encoded, so they are decoded before the query.
                filter.Keywords = Server.UrlDecode(filter.Keywords);
                // The page index and size are passed back to the fragment for its pager.
                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;

                return PartialView(new CommunityManager(CurrentUserInfo).GetCommunityRegisterList(filter));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion 注册审批

        #region 沟通

        /// <summary>
        /// 沟通列表（页面加载的列表片段）
        /// </summary>
        [HttpPost]
        public ActionResult GetCommunicateList(CommunicateFilter filter)
        {
            try
            {
                var list = new CommunicateManager(CurrentUserInfo).GetCommunicateList(filter);
                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;
                // The total count goes to the fragment along with the paging values.
                ViewBag.Total = list.TotalCount;

                return PartialView(list);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 沟通留言列表（页面加载的列表片段）
        /// </summary>
        [HttpPost]
        public ActionResult GetCommunicateMessageList(CommunicateMessageFilter filter)
        {
            try
            {
                ViewBag.CurrentUser = CurrentUserInfo.TypeID;

                return PartialView(new CommunicateManager(CurrentUserInfo).GetCommunicateMessageList(filter));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 沟通进展列表（沟通详情页按日期加载）
        /// </summary>
        [HttpPost]
        public ActionResult GetCommunicateProgressList(CommunicateProgressFilter filter)
        {
            try
            {
                // The filter itself goes back to the fragment with the criteria it was loaded
                // with, together with whether the user is inside staff.
                ViewBag.Filter = filter;
                ViewBag.CurrentUser = CurrentUserInfo.TypeID;
                ViewBag.IsInSide = CurrentUserInfo.IsInSide;

                return PartialView(new CommunicateManager(CurrentUserInfo).GetCommunicateProgressList(filter));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 沟通群聊记录（沟通详情页分页加载，OtherTypeID 为群聊编号）
        /// </summary>
        [HttpPost]
        public ActionResult GetCommunicateChatLog(CrmImMessageFilter filter)
        {
            try
            {
                // SelfTypeID is forced to the signed-in user and IsGroup to true, so the query is
                // always a group chat from that user's side. OtherTypeID from the page selects the
                // group.
                filter.SelfTypeID = CurrentUserInfo.TypeID;
                filter.IsGroup = true;
                var list = MessageManager.Instance.GetList(filter);
                ViewBag.CurrentUser = CurrentUserInfo.TypeID;
                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;
                ViewBag.Total = list.TotalCount;

                return PartialView(list);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 沟通进展增加
        /// </summary>
        [HttpGet]
        public ActionResult CommunicateProgressOperate(int communicateId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                ViewBag.AppKey = AppKey;
                ViewBag.CommunicateId = communicateId;
                ViewBag.CommunicateDetailUrl = GetWeiXinUrl("CommunicateDetail");
                // Scheduling is switched off on this page. The map key comes from the BaiDuMapKey
                // app setting and is null if that setting is absent.
                ViewBag.EnableSchedule = false;
                ViewBag.MapKey = System.Configuration.ConfigurationManager.AppSettings["BaiDuMapKey"];

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存沟通进展（内部与外部人员的进展页都提交到这里）；页面带来微信应用与跳转页时，经该应用发微信消息给沟通的参与职员（操作人自己除外）
        /// </summary>
        [HttpPost]
        public ActionResult CommunicateProgressOperate(CommunicateProgressInfo progress, string addAnnexLst, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                var manager = new CommunicateManager(CurrentUserInfo);
                // The creator is always the signed-in user, whatever the form posted.
                progress.CreaterTypeId = CurrentUserInfo.TypeID;
                // The new progress id ties the uploaded annexes to this progress.
                int progressId = manager.AddCommunicateProgress(progress);
                QYHInterunitCircleHelper.UploadAnnex(progressId.ToString(), CrmBizObjectType.CommunicateProgress, addAnnexLst, null, CurrentUserInfo);
                CrmMsgSendResult result = new CrmMsgSendResult();
                // Messages are sent only when the page supplied both an app key and a jump page;
                // otherwise the save ends without notifying anyone.
                if (wxmessageinfo != null && !string.IsNullOrWhiteSpace(wxmessageinfo.AppKey) && !string.IsNullOrWhiteSpace(wxmessageinfo.JumpPageUrl))
                {
                    // The jump link carries communicateId so that the opened page shows this
                    // communication.
                    wxmessageinfo.Parameter = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("communicateId", progress.CommunicateId.ToString()) };
                    wxmessageinfo.Title = "新增沟通进展";
                    wxmessageinfo.messagecontent = progress.Content;
                    // Recipients are the communication's employees without blanks, without the
                    // operator and without repeats. For example, [A, B, A, empty, self] becomes
                    // [A, B].
                    wxmessageinfo.toUser = manager.GetCommunicateEmployeeList(progress.CommunicateId, string.Empty)
                        .Select(p => p.EmployeeTypeId).Where(p => !string.IsNullOrWhiteSpace(p) && p != CurrentUserInfo.TypeID).Distinct().ToList();
                    result.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
                // A failed send fails the call even though the progress and annexes are already
                // stored. The errors are joined with newlines into a BusinessException, which the
                // catch returns as JSON.
                if (!result.IsOk)
                {
                    throw new BusinessException(string.Join("\n", result.Errors));
                }

                // On success the client receives the new progress id.
                return this.CrmJson(progressId);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        #endregion 沟通

        #region 服务请求

        /// <summary>
        /// 服务请求列表（页面加载的列表片段）
        /// </summary>
        [HttpPost]
        public ActionResult ServiceRequestDataList(ServiceRequestFilter filter)
        {
            try
            {
                // The list is always scoped to the signed-in user, overriding any posted
                // CurrentTypeId.
                filter.CurrentTypeId = CurrentUserInfo.TypeID;
                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;

                return PartialView(new ServiceRequestManager(CurrentUserInfo).GetServiceRequestList(filter));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 选择服务部门及处理人（保存在 Plug_QYHInterunitCircle/SaveServiceRequestDistriFiled）
        /// </summary>
        public ActionResult ServiceRequestDistriFiledModify(int serviceRequestId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                ViewBag.ServiceRequestDetailUrl = GetWeiXinUrl("ServiceRequestDetail");

                // The form is filled from the request loaded by id, and the detail page link is
                // passed along with it.
                return View(new ServiceRequestManager(CurrentUserInfo).GetServiceRequestInfo(serviceRequestId, ""));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 诊断与处理（保存在 Plug_QYHInterunitCircle/SaveServiceRequestProgress）
        /// </summary>
        public ActionResult ServiceRequestProgressOperate(int serviceRequestId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                // The form gets only the app key, the request id and the detail link; the request
                // itself is not loaded here.
                ViewBag.AppKey = AppKey;
                ViewBag.ServiceRequestId = serviceRequestId;
                ViewBag.ServiceRequestDetailUrl = GetWeiXinUrl("ServiceRequestDetail");

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion 服务请求
    }
}
