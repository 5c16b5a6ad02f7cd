/*
 * Handles the mobile client's login, home page, message list and to-do list. Login checks, in
 * order, the unregistered 30-day usage window, the credentials, the admin IP binding, password age
 * and whether the user is already online. Only after all of these pass does it store the user in
 * Session["CRM_USERINFO"] and register them as online. Index merges per-module view rights with
 * the set of modules the user has rights to, producing ViewBag flags. MessageManage and
 * ViewTodoWork share one paging pattern: page 1 by default, 10 rows, and previous/next URLs that
 * carry the filter in the query string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Web.Models;
using ZalvoLio.CheckAndSign;
using ZalvoLio.BLL;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        //
        // POST: /Mobile/Login

        [CrmHandleError, HttpPost]
        public ActionResult Login(LoginModel loginInfo, string returnUrl)
        {
            try
            {
                // Sent back to the client as-is unless the usage-window branch below replaces it
                // with a countdown message.
                string expiryTip = "true";
                KeySecuryConfigInfo keyInfo = ConfigBuilder.Create<KeySecuryConfigInfo>();

                var userManager = new UserManager();

                //当临时用户超过使用天数后，限制所有人登录且不提示错误信息
                if (!Configuration.Instance.isTrialVer && !Configuration.Instance.isDogRegistered)
                {
                    // A StartUseDate that Convert.ToDateTime cannot parse throws here, and the
                    // outer catch returns it as a JSON error.
                    var time = Convert.ToDateTime(Configuration.Instance.StartUseDate);

                    // Example: a start date 40 days ago gives a 40-day span, which is over 30, so
                    // every login is refused. On exactly day 30 the span is not greater, so login
                    // still proceeds.
                    if (DateTime.Today - time > TimeSpan.FromDays(30))
                    {
                        throw new BusinessException(UILang.Login.LOGIN_DOGREISTER_ERROR);
                    }

                    // Example: started 12 days ago gives 30 - 12 = 18 days left. On day 30 the
                    // message shows 0.
                    expiryTip = string.Format(UILang.Login.LOGIN_DOGREISTER_INFO, 30 - (DateTime.Today - time).Days);
                }

                // A null or whitespace-only password is passed as an empty string, so
                // whitespace-only input is never sent verbatim.
                LoginUserInfo userInfo = userManager.Login(loginInfo.AccountName, string.IsNullOrWhiteSpace(loginInfo.Password) ? "" : loginInfo.Password);
                userInfo.LoginIP = this.Request.UserHostAddress;

                SystemConfigInfo loadConfig = ConfigBuilder.Create<SystemConfigInfo>();
                if (userInfo.IsAdmin == true)
                {
                    if (loadConfig.AdminAccountIsBindIp == true && userInfo.LoginIP.Substring(0, 3) != "127" && userInfo.LoginIP != loadConfig.AdminAccountIPBindAddress)
                    {
                        throw new BusinessException(UILang.Login.ADMINIPADDRESS_ERROR);
                    }
                }

                // Administrators are exempt from the periodic password change rule.
                if (keyInfo.IsRegularEditPassword && !userInfo.IsAdmin)
                {
                    // Example: with PasswordValidDayCount 90, a password changed 90 or more days
                    // ago is rejected outright.
                    if (userInfo.LastEditPassWordTime.AddDays(keyInfo.PasswordValidDayCount) <= DateTime.Now)
                    {
                        throw new BusinessException(UILang.Login.PASSWORDEXPIRE_ERROR);
                    }
                    else if (userInfo.LastEditPassWordTime.AddDays(keyInfo.PasswordValidDayCount - 3) <= DateTime.Now)
                    {
                        // Between 87 and 90 days after the last change, login succeeds but the
                        // user is flagged to be told to change the password.
                        userInfo.IsNoticeEditPassWord = true;
                    }
                }

                //成功登录判断是否在线，如果在线提示已登录
                OnlineUserManager onlineUserMgr = new OnlineUserManager();

                // Runs before the Session write and the Add, so a refused second login leaves the
                // existing session and online entry untouched.
                if (onlineUserMgr.IsExistOnlineUser(userInfo.TypeID))
                {
                    throw new BusinessException(UILang.Login.LOGIN_REPEAT_ERROR);
                }

                //Session过期时间修改为1天.
                Session.Timeout = 24 * 60;
                //新增加Session
                Session["CRM_USERINFO"] = userInfo;

                // Registered only after the session holds the user, so an online entry always
                // matches a stored session value.
                onlineUserMgr.Add(userInfo);

                LogInfoManager.Singleton.AddLog(ZalvoLio.Model.LogAction.Login, CrmBizObjectType.USER, "登录");
                return CrmJson(expiryTip);
            }
            catch (System.Exception ex)
            {
                // Catches every exception, including the BusinessException messages thrown above,
                // and returns it as JSON instead of an error page.
                return CrmJson(ex);
            }
        }

        //
        // GET: /Mobile/Index
        public ActionResult Index()
        {
            try
            {
                bool isAdmin = CurrentUserInfo.IsAdmin;
                RightManager rightMgr = new RightManager();

                // Keys are RightModuleViewType names and values are boxed bools. The ContainsKey
                // guard makes a missing key mean "no right", and the cast expects every value to
                // be a bool.
                Hashtable rightTable = rightMgr.GetAllModuleViewRights();     //获得用户的模块的权限

                bool taskListViewRight = rightTable.ContainsKey(RightModuleViewType.TaskModelViewRight.ToString()) && (bool)rightTable[RightModuleViewType.TaskModelViewRight.ToString()];
                bool calendarViewRight = rightTable.ContainsKey(RightModuleViewType.CalendarModelViewRight.ToString()) && (bool)rightTable[RightModuleViewType.CalendarModelViewRight.ToString()];

                // TaskAdd and CustomerAdd depend only on the view right or admin status, not on
                // module membership as the view* flags below do.
                ViewBag.TaskAdd = (taskListViewRight || isAdmin);

                bool customerListViewRight = rightTable.ContainsKey(RightModuleViewType.CustomerModelViewRight.ToString()) && (bool)rightTable[RightModuleViewType.CustomerModelViewRight.ToString()];
                ViewBag.CustomerAdd = (customerListViewRight || isAdmin);

                bool bbsViewRight = rightTable.ContainsKey(RightModuleViewType.BBSModelViewRight.ToString()) && (bool)rightTable[RightModuleViewType.BBSModelViewRight.ToString()];

                HashSet<SoftWareMoudle> moudels = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID); //获取当前用户有权限的模块

                bool pimModule = moudels.Contains(SoftWareMoudle.MySelf);       //有无个人模块权限
                bool approveModule = moudels.Contains(SoftWareMoudle.Approve); //是否有签呈（商品应用）模块的权限
                bool OfficeAutomationModule = moudels.Contains(SoftWareMoudle.OfficeAutomation); //是否有办公自动化模块的权限、
                bool FlowHistoryModule = moudels.Contains(SoftWareMoudle.FlowHistory);//是否有审批历史模块的权限
                bool resModule = moudels.Contains(SoftWareMoudle.Res);               //有无资源模块权限
                bool hasClueModule = moudels.Contains(SoftWareMoudle.Clue);     //有无线索模块权限
                bool customerModule = moudels.Contains(SoftWareMoudle.Customer);
                bool partnerModule = moudels.Contains(SoftWareMoudle.Partner);
                bool WorkFlowModule = moudels.Contains(SoftWareMoudle.WorkFlow); //是否有工作流模块的权限
                bool viewBBS = moudels.Contains(SoftWareMoudle.BBSform); //是否有论坛模块的权限
                bool contractModule = moudels.Contains(SoftWareMoudle.Contract);
                bool honoraryModule = moudels.Contains(SoftWareMoudle.Honorary);
                bool empowerModule = moudels.Contains(SoftWareMoudle.Empower); //是否有授权模块的权限

                // Each view flag needs the module, and also admin status or the matching view
                // right. Example: an admin whose set lacks BBSform still gets viewBBS false.
                ViewBag.viewBBS = viewBBS && (isAdmin || bbsViewRight); //公告
                ViewBag.viewSchedule = pimModule && (isAdmin || calendarViewRight); //日程

                // The task list is gated by the Partner module, combined with the task view right.
                ViewBag.viewMyTask = partnerModule && (isAdmin || taskListViewRight);//我的任务

                ViewBag.viewCustomer = customerModule && (isAdmin || customerListViewRight);//客户;

                bool clueViewRight = rightTable.ContainsKey(RightModuleViewType.ClueModelViewRight.ToString()) && (bool)rightTable[RightModuleViewType.ClueModelViewRight.ToString()];
                // The raw right is overwritten with the combined module-and-right result, as are
                // the next three rights.
                clueViewRight = hasClueModule && (isAdmin || clueViewRight);    //模块级权限

                bool FlowHistoryRight = rightTable.ContainsKey(RightModuleViewType.FlowHistoryModelViewRight.ToString()) && (bool)rightTable[RightModuleViewType.FlowHistoryModelViewRight.ToString()];
                FlowHistoryRight = FlowHistoryModule && (isAdmin || FlowHistoryRight);

                bool approveViewRight = rightTable.ContainsKey(RightModuleViewType.ApproveModelViewRight.ToString()) && (bool)rightTable[RightModuleViewType.ApproveModelViewRight.ToString()];
                approveViewRight = approveModule && (isAdmin || approveViewRight);


                bool auditRight = rightTable.ContainsKey(RightModuleViewType.AuditModelViewRight.ToString()) && (bool)rightTable[RightModuleViewType.AuditModelViewRight.ToString()];
                auditRight = OfficeAutomationModule && (isAdmin || auditRight); //使用模块权限


                // Looked up by a literal key string rather than an enum name.
                bool WorkFlowRight = rightTable.ContainsKey("WorkFlowModelViewRight") && (bool)rightTable["WorkFlowModelViewRight"];
                WorkFlowRight = WorkFlowModule && (isAdmin || WorkFlowRight);

                // The to-do entry shows if any one of these holds. empowerModule counts on its
                // own, with no view-right check.
                ViewBag.viewToDoWork = clueViewRight || FlowHistoryRight || approveViewRight || WorkFlowRight || auditRight
                    || empowerModule;//过滤掉没有权限结点

                return View();
            }
            catch
            {
                // Any failure, including reading CurrentUserInfo, sends the user back to the
                // mobile login page.
                return Redirect(ResourceRef.Url("~/m/Login/"));
            }
        }

        public ActionResult Error(string error) {
            return RedirectToErrorPage(error);
        }

        [HttpGet]
        public ActionResult MessageManage(CrmImMessageFilter filter, int? pageIndex)
        {
            try
            {
                int _PageSize = 10;
                // Only null is replaced. Zero or negative page numbers pass through unchanged.
                pageIndex = pageIndex == null ? 1 : pageIndex;
                filter.PageIndex = pageIndex;
                filter.PageSize = _PageSize;
                if (filter.IsOnlyIncludeNotReadMessage)
                {
                    // Unread-only mode forces the Receive direction, overriding whatever direction
                    // was bound from the request.
                    filter.MessageDirectionType = MessageDirectionType.Receive;
                }
                // Set from the current user after binding, so a value supplied in the query string
                // never selects another user's messages.
                filter.SelfTypeID = this.CurrentUserInfo.TypeID;
                filter.SortOrder = SortOrderType.Descending;
                MessageManager messageManager = new MessageManager();

                ViewBag.IsOnlyNotRead = filter.IsOnlyIncludeNotReadMessage;

                ListAndTotalCount<CrmImMessageInfo> result = messageManager.GetList(filter);

                MobilePagerModel pagerModel = new MobilePagerModel();
                // TotalCount is already an int and is copied as is.
                pagerModel.TotalCount = result.TotalCount;
                // The cast cannot fail because null was replaced with 1 above.
                pagerModel.PageIndex = (int)pageIndex;
                pagerModel.PageSize = _PageSize;
                // Example: on page 1 with unread-only true, the previous link ends
                // "?IsOnlyIncludeNotReadMessage=True&pageIndex=0" and the next link ends
                // "&pageIndex=2".
                pagerModel.PreviousURL = ResourceRef.Url("~/m/MessageManage/") + "?IsOnlyIncludeNotReadMessage=" + filter.IsOnlyIncludeNotReadMessage +
                    "&pageIndex=" + (pageIndex - 1).ToString();
                pagerModel.NextURL = ResourceRef.Url("~/m/MessageManage/") + "?IsOnlyIncludeNotReadMessage=" + filter.IsOnlyIncludeNotReadMessage +
                "&pageIndex=" + (pageIndex + 1).ToString();

                ViewBag.PagerModel = pagerModel;
                return View(result);
            }
            catch (System.Exception ex)
            {
                // Only the exception message reaches the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 查看待办工作
        /// </summary>
        /// <param name="toDoType"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ViewTodoWork(string toDoType,int? pageIndex)
        {
            try
            {
                pageIndex = pageIndex == null ? 1 : pageIndex;
                int _PageSize = 10;
                // Defaults the to-do type to "1". A non-numeric value makes Convert.ToInt32 below
                // throw, which ends on the error page.
                toDoType = string.IsNullOrWhiteSpace(toDoType) ? "1" : toDoType;
                ViewBag.ToDoType = toDoType;

                // pageIndex.Value is safe because null was replaced with 1 just above.
                var result = new PersonalManager().GetTODOList(CurrentUserInfo.TypeID, Convert.ToInt32(toDoType), pageIndex.Value, _PageSize, true);

                MobilePagerModel pagerModel = new MobilePagerModel();
                pagerModel.TotalCount = result.TotalCount;
                pagerModel.PageIndex = (int)pageIndex;
                pagerModel.PageSize = _PageSize;
                pagerModel.PreviousURL = ResourceRef.Url("~/m/ViewTodoWork/") + "?toDoType=" + toDoType + "&pageIndex=" + (pageIndex - 1).ToString();
                pagerModel.NextURL = ResourceRef.Url("~/m/ViewTodoWork/") + "?toDoType=" + toDoType + "&pageIndex=" + (pageIndex + 1).ToString();

                ViewBag.PagerModel = pagerModel;

                // Only the rows go to the view. The total count reaches it through the pager model
                // in ViewBag.
                return View(result.List);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);               
            }
        }


    }
}
