/*
 * Client request with no fields beyond the base MsgId and sending user.
 */
namespace ZalvoLio.IMProtocol
{
    public class OffLineMessage : ClientMessageBase
    {
    }
}
