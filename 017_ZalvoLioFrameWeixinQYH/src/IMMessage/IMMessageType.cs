/*
 * Chat message kinds; Event comes first, so it holds the zero default.
 */
namespace ZalvoLio.Frame.WeixinQYH.IMMessage
{
    public enum IMMessageType
    {
        Event,
        TxtMessage,
        ImageMessage,
        VoiceMessage,
        FileMessage,
        LinkMessage,
        LocationMessage
    }
}
