/*
 * Holds the search, range, date and paging criteria for a customer activity statistics query as a
 * serializable set of settable properties with no logic of its own. Its nullable members can each
 * be left unset on their own.
 */
using System;
namespace ZalvoLio.Model
{
    [Serializable]
    public class CustomerActiveStatisticsFilter
    {
        public string Keywords { get; set; }
        /// <summary>
        /// LowerSum and UpperSum are separate nullable bounds, so either end of the sum range can
        /// be given without the other.
        /// </summary>
        public decimal? LowerSum { get; set; }
        public decimal? UpperSum { get; set; }
        public string CommonityName { get; set; }
        public string Department { get; set; }
        public string Style { get; set; }
        public string Classification1 { get; set; }
        public string Classification2 { get; set; }
        public string Classification3 { get; set; }
        public string Classification4 { get; set; }
        public int? TempletId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string CreatorName { get; set; }
        public string EmployeeTypeID { get; set; }
        public string Flag { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int? NumStyle { get; set; }
        public int? SalesNum { get; set; }
        public string Order { get; set; }
        public string InterunitTypeId { get; set; }
        public string ProductStyle { get; set; }
        public string HandlerTypeID { get; set; }
        public bool isContract { get; set; }
    }
}
