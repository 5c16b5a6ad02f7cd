/*
 * Chat event kinds; None comes first, so it is the default value 0.
 */
namespace ZalvoLio.Frame.WeixinQYH.IMMessage
{
    public enum IMEventType
    {
        None,
        CreatechatEvent,
        UpdatechatEvent,
        QuitchatEvent,
        SubscribeEvent,
        UnsubscribeEvent
    }
}
