/*
 * Receives callbacks from the enterprise WeChat self-built app and serves the mobile message
 * pages. Index checks and parses each callback, then hands it to a shared scheduler singleton,
 * whose handler for key 0 is set in RegisterAsyncMessageHandler. The GET pages verify the user and
 * render an empty view. The matching POST actions load message data from MessageManager for the
 * current user and pass it to the view as its model. Errors are either logged or sent to the error
 * page.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Frame.WeixinQYH;
using DoddleReport;
using ZalvoLio.Model;
using ZalvoLio.Business.OA;
using ZalvoLio.PubBusiness.Email;
using ZalvoLio.PubBusiness.OpenXml;
using ZalvoLio.Common;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.SystemInterfaces;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Business.InterunitService;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 微信客户团队企业号，消息模块
    /// </summary>
    public class WeiXinApp_MessageController : CRMWeiXinAppBaseController
    {
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
        }

        /// <summary>
        /// 注册异步处理消息的处理器
        /// </summary>
        protected override void RegisterAsyncMessageHandler()
        {
            // Binds the message handler under key 0 on the same scheduler instance that Index
            // pushes callbacks into.
            CRMWeiXinAppReceivedMessagScheduleHandler.Instance.RegisterHandler(0, WeiXinMessageAppReceivedMsgHandler.Instance);
        }

        /// <summary>
        /// 企业微信自建应用接收消息入口
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            try
            {
                // A null result means there is no message to queue, so nothing is pushed.
                WeiXinAppCallBackInfo callBackInfo = this.WeiXinCheckMessage();

                if (callBackInfo != null)
                {
                    // Index only queues the callback here; the registered handler does the actual
                    // processing.
                    CRMWeiXinAppReceivedMessagScheduleHandler.Instance.PushCallBackMessage(callBackInfo);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed so the caller still gets the empty
                // response below rather than an error.
                this.WriteLog(ex.Message);
            }

            //增加一句，规避微信发送XML数据后收到 {code: error ,"data":{"message": 0 parameter }}错误
            return Content(string.Empty);
        }

        /// <summary>
        /// 消息主界面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MessageList()
        {
            try
            {
                // A null ActionResult makes MVC send an empty response, so the view is not
                // rendered when the user check fails.
                if (!this.UserExists()) { return null; }

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 消息主列表数据List控件数据源
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult MessageDataList()
        {
            try
            {
                // The list and its total count come back together and become the view model.
                ListAndTotalCount<MobileMessageInfo> result = MessageManager.Instance.GetMobileMessageDataList(this.CurrentUserInfo,false);

                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 消息内容界面
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MessageDetailList(string parentId)
        {
            try
            {
                if (!this.UserExists()) { return null; }

                // The page renders without data and only carries parentId forward through ViewBag.
                ViewBag.ParentID = parentId;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 消息内容数据List控件数据源
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult MessageDetailDataList(string parentId, int pageIndex = 1, int pageSize = 30)
        {
            try
            {
                // The paging values are echoed to the view. With no arguments, pageIndex 1 and
                // pageSize 30 ask MessageManager for the first page of 30 items; pageIndex 2 would
                // ask for the next 30.
                ViewBag.PageIndex = pageIndex;

                ViewBag.PageSize = pageSize;

                ListAndTotalCount<MobileMessageInfo> result = MessageManager.Instance.GetMobileMessageDetailDataList(this.CurrentUserInfo, parentId,pageIndex,pageSize);

                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
