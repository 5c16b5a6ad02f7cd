using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户共享信息
    /// </summary>
    public class InterunitShareInfo
    {
        /// <summary>
        /// 共享的客户
        /// </summary>
        public string InterunitTypeID { get; set; }
        /// <summary>
        /// 共享给的个人
        /// </summary>
        public string PersonalTypeID { get; set; }
        /// <summary>
        /// 共享给的组
        /// </summary>
        public string GroupTypeID { get; set; }
        /// <summary>
        /// 共享给的部门
        /// </summary>
        public string DepartmentTypeID { get; set; }
        /// <summary>
        /// 共享对象的类型
        /// </summary>
        public string CoObject { get; set; }
        /// <summary>
        /// 共享开始时间
        /// </summary>
        public Nullable<DateTime> ShareStartDate { get; set; }
        /// <summary>
        /// 共享开始时间,针对CRM
        /// </summary>
        public string CRMShareStartDate {
            // Empty string when no start date is set; otherwise day precision only, so the time of
            // day is dropped.
            get
            {
                if (ShareStartDate == null)
                    return "";
                else
                    return ShareStartDate.Value.ToString("yyyy-MM-dd");
            }
        }
        /// <summary>
        /// 共享结束时间
        /// </summary>
        public Nullable<DateTime> ShareEndDate { get; set; }
        /// <summary>
        /// 共享结束时间，针对CRM
        /// </summary>
        public string CRMShareEndDate
        {
            // Same rule as the start date: empty when unset, otherwise yyyy-MM-dd with the time
            // dropped.
            get
            {
                if (ShareEndDate == null)
                    return "";
                else
                    return ShareEndDate.Value.ToString("yyyy-MM-dd");
            }
        }
        /// <summary>
        /// 共享的原因
        /// </summary>
        public string SharedCause { get; set; }
        /// <summary>
        /// 客户单位名称
        /// </summary>
        public string InterunitName { get; set; }
        /// <summary>
        /// 共享人的名称
        /// </summary>
        public string SharePersonName { get; set; }
    }
}
