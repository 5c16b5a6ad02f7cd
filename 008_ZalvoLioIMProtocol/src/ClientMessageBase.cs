/*
 * Base fields shared by client requests: a numeric MsgId and the sending user.
 */
namespace ZalvoLio.IMProtocol
{
    public class ClientMessageBase
    {
        public int MsgId = 0;
       
        /// <summary>
        /// Starts as an empty UserInfo, so a freshly built request never has a null sender.
        /// </summary>
        public UserInfo SendUser = new UserInfo();
    }
}
