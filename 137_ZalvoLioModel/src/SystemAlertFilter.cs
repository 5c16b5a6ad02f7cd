/*
 * Filter for alert lists, adding employee, object type, date range and ordering to the paging
 * fields of FilterBaseWithPager.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 提醒信息的筛选条件
    /// </summary>
    public class SystemAlertFilter:FilterBaseWithPager
    {
        public string employeeTypeId { get; set; }

        /// <summary>
        /// coObjectType is not nullable, so an unset filter carries the enum's zero value.
        /// </summary>
        public CrmBizObjectType coObjectType { get; set; }

        public string subCoObjectType { get; set; }

        public string coObjectTypeId { get; set; }

        public DateTime? startDate { get; set; }

        public DateTime? endDate { get; set; }

        public string orderType { get; set; }
        public string styleTypeID { get; set; }
    }
}
