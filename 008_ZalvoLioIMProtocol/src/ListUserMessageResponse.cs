/*
 * Paged request for the user list with a last-sync time string, and a reply carrying a page of
 * users, paging totals and a new SyncTime.
 */
using System.Collections.Generic;

namespace ZalvoLio.IMProtocol
{
    public class ListUserMessage : ClientMessageBase
    {
        public int PageIndex;

        public int PageSize;

        public string LastSyncTime;
    }

    public class ListUserMessageResponse : ServerMessageBase
    {
        public int Err = 0;
        public List<UserInfo> AllUser;
        public int PageIndex;
        
        public int PageCount;

        public int UserCount;

        public string SyncTime;
    }
}
