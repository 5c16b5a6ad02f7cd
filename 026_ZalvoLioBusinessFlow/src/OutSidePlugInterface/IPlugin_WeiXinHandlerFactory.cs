using ZalvoLio.Frame.Weixin;

namespace ZalvoLio.OutSidePlugInterface
{
    /// <summary>
    /// 微信消息处理器工厂插件
    /// </summary>
    public interface IPlugin_WeiXinHandlerFactory
    {
        /// <summary>
        /// 按微信消息取处理器；无处理器时返回 null
        /// </summary>
        IHandler GetMessageHandler(WeiXinDataAdapter data);
    }
}
