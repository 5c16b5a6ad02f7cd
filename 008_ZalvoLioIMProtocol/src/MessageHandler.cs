/*
 * Callback signature taking the channel a message arrived on and the unwrapped message object.
 */
using ZalvoLio.Frame.Net;

namespace ZalvoLio.IMProtocol
{
    public delegate void MessageHandler(IChannel channel,object message);
}
