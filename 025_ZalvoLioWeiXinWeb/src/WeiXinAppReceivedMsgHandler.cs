using ZalvoLio.Frame.WeixinQYH;

namespace ZalvoLio.WeiXinWeb
{
    /// <summary>
    /// 微信应用消息处理类，支持异步处理
    /// </summary>
    public abstract class WeiXinAppReceivedMsgHandler : ZalvoLio.WeiXinWeb.IWeiXinAppReceivedMessageHandler
    {
        #region 微信事件消息
        /// <summary>
        /// 微信事件消息
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinEventMessage message)
        {
            // Every handler in this class returns true without doing anything, so a derived
            // handler only needs to override the event or message kinds it actually acts on. Each
            // overload takes the most specific message type, so the compile-time type of the
            // argument picks the handler.
            return true;
        }

        /// <summary>
        /// 应用处理上报地理位事件
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(WeiXinLocationEventMessage message)
        {
            return true;
        }

        /// <summary>
        /// 应用处理菜单事件
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinMenuEventMessage message)
        {
            return true;
        }

        #region 微信扫码处理
        /// <summary>
        /// 应用扫码处理菜单事件
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinMenuScanCodeEventMessage message)
        {
            return true;
        }

        /// <summary>
        /// 应用调用微信拍照接口处理菜单事件
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinMenuTakephotosEventMessage message)
        {
            return true;
        }
        #endregion 微信扫码处理

        /// <summary>
        ///  应用异步任务完成时，成员收到的通知事件
        /// </summary>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinAsyncEventMessage message)
        {
            // Only this async-task-finished event is overridden by the shared message-app handler;
            // changing this default does not affect that handler.
            return true;
        }
        #endregion 微信事件消息
 

        #region 微信普通消息
        /// <summary>
        /// 文本
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinReceivedTextMessage message)
        {
            // A derived class can override this overload. Calls through
            // IWeiXinAppReceivedMessageHandler then run the override; by default this returns true.
            return true;
        }

        /// <summary>
        /// 图片
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinReceivedImageMessage message)
        {
            return true;
        }

        /// <summary>
        /// 语音
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinReceivedVoiceMessage message)
        {
            return true;
        }

        /// <summary>
        /// 视频
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinReceivedVideoMessage message)
        {
            return true;
        }

        /// <summary>
        /// 小视频
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinReceivedShortVideoMessage message)
        {
            return true;
        }

        /// <summary>
        /// 地理位置
        /// </summary>
        /// <param name="message"></param>
        public virtual bool MessageHandle(ZalvoLio.Frame.WeixinQYH.WeiXinReceivedLocationMessage message)
        {
            return true;
        }
        #endregion 微信普通消息
    }
}
