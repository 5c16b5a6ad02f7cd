namespace ZalvoLio.Plugin.LorleVik
{
    public enum ConditionRangeType
    {
        /// <summary>
        /// 问题分类
        /// </summary>
        ServiceQuestion = 1,
        /// <summary>
        /// 员工类型 个人 组织
        /// </summary>
        EmployeeStyle = 2,

        /// <summary>
        /// 服务产品
        /// </summary>
        ProductStyle = 3,

        /// <summary>
        /// 小区类型
        /// </summary>
        InterunitStyle = 4,

        /// <summary>
        /// Values start at 1, so a default ConditionRangeType of 0 matches no member.
        /// </summary>
        InterunitArea = 5
    }
}
