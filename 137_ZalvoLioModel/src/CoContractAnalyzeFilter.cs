namespace ZalvoLio.Model
{
    /// <summary>
    /// 查询协作部门合同
    /// </summary>
    public class CoContractAnalyzeFilter : ContractSearchFilter
    {
        /// <summary>
        /// 是否包含协作客户
        /// </summary>
        public bool IsHasInter { get; set; }
        /// <summary>
        /// 员工类型：成员，主管，助理等
        /// </summary>
        public string EmployeeTypeID { get; set; }
    }
}
