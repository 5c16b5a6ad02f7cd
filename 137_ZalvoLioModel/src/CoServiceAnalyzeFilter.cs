namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户服务查询筛选条件
    /// </summary>
    public class CoServiceAnalyzeFilter : ServiceFilter
    {
        /// <summary>
        /// 是否包含协作客户
        /// </summary>
        public bool IsHasCoInterunit { get; set; }
        /// <summary>
        /// 员工类型：成员，主管，助理等
        /// </summary>
        public string EmployeeTypeID { get; set; }
    }
}
