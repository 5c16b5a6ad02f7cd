/*
 * Web server message types: an empty reply, a holder of a user list, and an empty
 * WebServerMessage, the last two deriving from neither base class.
 */
using System.Collections.Generic;

namespace ZalvoLio.IMProtocol
{
    public class WebServerMessageResponse : ServerMessageBase
    {
    
    }

    public class WebServerSendUser
    {
        public List<UserInfo> Users;
    }

    public class WebServerMessage
    {
    }
}
