/*
 * Request listing sending users, and a reply returning a user list whose MessageCount fields can
 * hold per-user counts.
 */
using System.Collections.Generic;

namespace ZalvoLio.IMProtocol
{
    public class GetUsersMessageCount : ClientMessageBase
    {
        public List<UserInfo> SendMessageUsers;
    }

    public class GetUsersMessageCountResponse : ServerMessageBase
    {
        public int Err = 0;
        public List<UserInfo> SendMessageUsers;
    }
}
