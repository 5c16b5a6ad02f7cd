/*
 * Resolves the message handler for an incoming WeChat request by delegating to a plugin factory
 * that is looked up once from the plugin manager.
 */
using ZalvoLio.Frame.Weixin;
using ZalvoLio.OutSidePlugInterface;
using ZalvoLio.OutSidePlugInterfaceManager;

namespace ZalvoLio.Business
{
   public class HandlerFactory
    {
        private static readonly IPlugin_WeiXinHandlerFactory _HandlerFactory;

        static HandlerFactory()
        {
            if (Manager.Instance.CheckServiceExists(typeof(IPlugin_WeiXinHandlerFactory)))
            {
                _HandlerFactory = Manager.Instance.WeiXinHandlerFactory;
            }
        }
       public static IHandler CreateHandler(WeiXinDataAdapter data)
        {
            // Null means there is no handler: either no data was given or the plugin service was
            // not registered when the class was first used.
            if (data == null || _HandlerFactory == null)
                return null;
            return _HandlerFactory.GetMessageHandler(data);
        }
    }
}
