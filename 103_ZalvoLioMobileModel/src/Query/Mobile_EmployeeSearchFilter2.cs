using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Model.Query {
    /// <summary>
    /// Search options for employees. None of the properties is nullable: PersonalGroupID defaults
    /// to 0, and the two enums default to their zero member. ExcludeTypeIDs is a single string, so
    /// how multiple ids are separated is left to whoever reads it.
    /// </summary>
    public class Mobile_EmployeeSearchFilter2 {
        /// <summary>
        /// 关键字
        /// </summary>
        public string KeyWords { get; set; }

        /// <summary>
        /// 任务分组
        /// </summary>
        public int PersonalGroupID { get; set; }
        /// <summary>
        /// 排除的负责人
        /// </summary>
        public string ExcludeTypeIDs { get; set; }
        /// <summary>
        /// 查询负责人带出负责人职位(主要用于活动)
        /// </summary>
        public CrmBizObjectType ObjectType { get; set; }

        /// <summary>
        /// 查询负责人带出负责人职位(主要用于活动)
        /// </summary>
        public EmployeeType EmployeeType { get; set; }
    }
}
