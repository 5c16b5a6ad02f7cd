/*
 * Carries search and paging criteria for flow queries as a plain property bag with no logic.
 */
using System;

namespace ZalvoLio.Model
{
    [Serializable]
    public class FlowFilter
    {
        public string JSONFilter { get; set; }
        public FlowType? FlowType { get; set; }
        public string Keywords { get; set; }
        public string SerialNumber { get; set; }
        public string Creator { get; set; }
        public string department { get; set; }
        public string Interunit { get; set; }
        public int FlowID { get; set; }
        public int SignStatus { get; set; }
        public int WriteStatus { get; set; }
        /// <summary>
        /// Nullable members can be left unset, whereas int members such as FlowID, PageIndex and
        /// PageSize read 0 when not assigned.
        /// </summary>
        public DateTime? DateLowerLimit { get; set; }
        public DateTime? DateUpperLimit { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int flag { get; set; }
        public string employeeTypeID { get; set; }
        public string FlowStatus { get; set; }
        public int FormID { get; set; }
        public CrmBizObjectType? CoBizObject { get; set; }
        public string CoBizObjectStyle { get; set; }

    }
}
