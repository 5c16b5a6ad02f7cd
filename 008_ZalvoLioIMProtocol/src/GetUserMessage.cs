/*
 * Paged request for messages from one sending user, and a reply with that page of TextMessage
 * items and paging totals.
 */
using System.Collections.Generic;

namespace ZalvoLio.IMProtocol
{
    public class GetUserMessage : ClientMessageBase
    {
        public UserInfo SendMessageUser;
        public int PageIndex;
        public int PageSize;
        
    }


    /// <summary>
    /// Unlike every other reply here it does not derive from ServerMessageBase, so it has no
    /// RequestUser.
    /// </summary>
    public class GetUserMessageResponse
    {
        public int Err = 0;
        public List<TextMessage> Messages;

        public int PageIndex;

        public int PageCount;

        public int MessageCount;
        
    }
}
