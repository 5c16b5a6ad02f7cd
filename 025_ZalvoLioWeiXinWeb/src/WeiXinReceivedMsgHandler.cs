using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.IMMessage;
using ZalvoLio.Model;

namespace ZalvoLio.WeiXinWeb
{
    /// <summary>
    /// 接收微信IM消息处理接口
    /// </summary>
    public interface IWeiXinIMReceivedMessageHandler
    {
        /// <summary>
        /// 处理微信文本消息
        /// </summary>
        /// <param name="message"></param>
        CrmImMessageInfo MessageHandle(WeiXinIMReceivedMessageItem_text message);

        /// <summary>
        /// 群聊创建
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinIMReceivedMessageEventItem_create_chat message);

        /// <summary>
        /// 群聊修改
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinIMReceivedMessageEventItem_update_chat message);

        /// <summary>
        /// 群聊成员退出
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinIMReceivedMessageEventItem_quit_chat message);
    }

    /// <summary>
    /// 接收应用消息处理接口
    /// </summary>
    public interface IWeiXinAppReceivedMessageHandler
    {
        /// <summary>
        /// 微信事件消息
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinEventMessage message);

        /// <summary>
        /// 应用处理上报地理位事件
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinLocationEventMessage message);

        /// <summary>
        /// 应用处理菜单事件
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinMenuEventMessage message);

        /// <summary>
        /// 应用扫码处理菜单事件
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinMenuScanCodeEventMessage message);

        /// <summary>
        /// 应用调用微信拍照接口处理菜单事件
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinMenuTakephotosEventMessage message);

        /// <summary>
        ///  应用异步任务完成时，成员收到的通知事件
        /// </summary>
        bool MessageHandle(WeiXinAsyncEventMessage message);

        /// <summary>
        /// 文本
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinReceivedTextMessage message);

        /// <summary>
        /// 图片
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinReceivedImageMessage message);

        /// <summary>
        /// 语音
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinReceivedVoiceMessage message);

        /// <summary>
        /// 视频
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinReceivedVideoMessage message);

        /// <summary>
        /// 小视频
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinReceivedShortVideoMessage message);

        /// <summary>
        /// 地理位置
        /// </summary>
        /// <param name="message"></param>
        bool MessageHandle(WeiXinReceivedLocationMessage message);
    }
}
