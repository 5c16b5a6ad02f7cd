/*
 * Text sent from the base sender to one ToUser, with a send-time string, the content and integer
 * MsgType, SendOffLineSms and SendStyle settings defaulting to 0. The reply reports HasErr and
 * ErrMsg.
 */
namespace ZalvoLio.IMProtocol
{
    public class TextMessage : ClientMessageBase
    {
        public UserInfo ToUser;

        public int MsgType = 0;

        public string SendDateTime;

        public string Content;

        public int SendOffLineSms = 0;

        public int SendStyle = 0;

        

        
    }

    public class TextMessageResponse : ServerMessageBase
    {
        public int HasErr = 0;

        public string ErrMsg;

    }

}
