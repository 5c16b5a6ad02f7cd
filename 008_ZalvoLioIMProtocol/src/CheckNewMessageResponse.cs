/*
 * Request and reply pair for checking for new messages; the reply carries a Sender plus Has and
 * Err integers that default to 0.
 */
namespace ZalvoLio.IMProtocol
{
    public class CheckNewMessage : ClientMessageBase
    {
    }

    public class CheckNewMessageResponse : ServerMessageBase
    {
        public UserInfo Sender;
        public int Has = 0;
        public int Err = 0;
    }
}
