/*
 * Paging filter for interunit proportion analysis that adds classification, department, manager,
 * region, creation-date range and period criteria to FilterBaseWithPager.
 */
using System;

namespace ZalvoLio.Model
{
    [Serializable]
    public class InterunitProportionAnalysisFilter : FilterBaseWithPager
    {
        public string Classification1 { get; set; }
        public string Classification2 { get; set; }
        public string Classification3 { get; set; }
        public string Classification4 { get; set; }
        public string Department { get; set; }
        public string ManagerTypeID { get; set; }
        public string CurrUserTypeID { get; set; }
        public DateTime? StartCreateDate { get; set; }
        public DateTime? EndCreateDate { get; set; }
        public string StyleTypeId { get; set; }
        public int? Region1Id { get; set; }
        public int? Region2Id { get; set; }
        public int? Region3Id { get; set; }
        public int? Region4Id { get; set; }
        /// <summary>
        /// Unlike the nullable criteria above, these four cannot signal absence: unset, they read
        /// as DateTime.MinValue, 0, 0 and false, so an unset value looks the same as a real zero or
        /// false.
        /// </summary>
        public DateTime curDate { get; set; }
        public Int32 Stage {get;set;}
        public Int32 DateUnit {get;set;}
        public Boolean IsLastYear {get;set;}
    }
}
