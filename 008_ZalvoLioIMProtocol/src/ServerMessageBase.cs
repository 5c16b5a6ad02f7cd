/*
 * Base for server replies; RequestUser starts null, unlike ClientMessageBase.SendUser.
 */
namespace ZalvoLio.IMProtocol
{
    public class ServerMessageBase
    {
        public UserInfo RequestUser;
    }
}
