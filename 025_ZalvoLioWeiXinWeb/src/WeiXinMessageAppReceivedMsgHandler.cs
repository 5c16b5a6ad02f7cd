/*
 * Singleton handler that keeps the base class's default of returning true for every message type,
 * except the async-task-finished event, which it forwards with the message app's access token. A
 * private constructor plus a static one means the single shared instance is the only one.
 */
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Frame.WeixinQYH;
using System;

namespace ZalvoLio.WeiXinWeb
{
    /// <summary>
    /// 微信应用消息处理类，支持异步处理
    /// </summary>
    public class WeiXinMessageAppReceivedMsgHandler : WeiXinAppReceivedMsgHandler
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static readonly WeiXinMessageAppReceivedMsgHandler _instance;

        /// <summary>
        /// 构造函数
        /// </summary>
        private WeiXinMessageAppReceivedMsgHandler() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        static WeiXinMessageAppReceivedMsgHandler()
        {
            // The static constructor runs once before any static member is first used, so Instance
            // never returns null.
            _instance = new WeiXinMessageAppReceivedMsgHandler();
        }

        /// <summary>
        /// 实例
        /// </summary>
        public static WeiXinMessageAppReceivedMsgHandler Instance
        {
            get { return _instance; }
        }

        #region 微信事件消息

        /// <summary>
        /// 应用异步任务完成时，成员收到的通知事件
        /// </summary>
        public override bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinAsyncEventMessage message)
        {
            // The key becomes "weixinapp_message" after ToLower; that app's current access token
            // goes with the message to AsyncTaskFinishedNotify.
            CRMWeixin.AsyncTaskFinishedNotify(CRMWeixinAppManager.Instance.GetApp("WeiXinApp_Message".ToLower()).AccessToken.Access_Token, message);
            // True is returned whatever the notify call did; only an exception stops it.
            return true;
        }
        #endregion 微信事件消息
    }
}
