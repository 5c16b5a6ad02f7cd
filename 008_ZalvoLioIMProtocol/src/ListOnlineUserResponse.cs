/*
 * Request with only base fields, and a reply holding the list of online users.
 */
using System.Collections.Generic;

namespace ZalvoLio.IMProtocol
{
    public class ListOnlineUser : ClientMessageBase
    {
    }

    public class ListOnlineUserResponse : ServerMessageBase
    {
        public List<UserInfo> OnlineUser;
    }
}
