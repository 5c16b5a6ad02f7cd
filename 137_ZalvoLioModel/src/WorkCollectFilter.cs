/*
 * Plain holder for filter values: creator IDs, department, group members and a start and end date.
 */
using System;

namespace ZalvoLio.Model
{
    public class WorkCollectFilter
    {
        public string CreatorTypeIDs { get; set; }
        public string Department { get; set; }
        public string GroupMembers { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
