/*
 * Carries the criteria for a customer sales statistics query, with TopNo and SortField on top of
 * fields much like those of the activity filter. Its constructor walks its own public properties
 * by reflection. Each null string property starts as string.Empty rather than null, and any
 * non-null string goes through StringExt.ReplaceSqlInjectChar. Non-string properties keep their
 * defaults.
 */
using System;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    [Serializable]
    public class CustomerSaleStatisticsFilter
    {
        public CustomerSaleStatisticsFilter()
        {
            // The loop uses typeof of this exact class rather than GetType, so properties added by
            // a subclass are not visited. Because properties are read and written through
            // reflection, a new string property declared here is covered without changing the
            // loop.
            foreach (var prop in typeof(CustomerSaleStatisticsFilter).GetProperties())
            {
                if(prop.GetValue(this,null)==null && prop.PropertyType == typeof(string))
                    prop.SetValue(this,string.Empty,null);
                else if (prop.PropertyType == typeof(string))
                    prop.SetValue(this, StringExt.ReplaceSqlInjectChar(prop.GetValue(this, null).ToString()), null);
                    
            }
        }
        public string Keywords { get; set; }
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
        public int? TopNo { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public string HandlerTypeID { get; set; }
        public string SortField { get; set; }
        public string Order { get; set; }
        public string InterunitTypeId { get; set; }
        public string ProductStyle { get; set; }        
        public bool IsContract { get; set; }
    }
}
