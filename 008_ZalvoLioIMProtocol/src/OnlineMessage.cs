/*
 * Request marking a user online with a first-connect flag, and a reply echoing that flag plus a
 * HaveNewMessage integer.
 */
namespace ZalvoLio.IMProtocol
{
    #region 注册
    public class OnlineMessage : ClientMessageBase
    {
        public bool IsFirstConnect;
    }

    public class OnLineMessageResponse : ServerMessageBase
    {
        public int HaveNewMessage;
        public bool IsFirstConnect;
    }
    #endregion

   
}
