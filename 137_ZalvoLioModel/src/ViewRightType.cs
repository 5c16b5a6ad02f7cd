using System;

namespace ZalvoLio.Model
{
    /// <summary>
    ///  视图统计权限
    /// </summary>
    [Flags]
    public enum ViewRightType
    {
        /// <summary>
        /// 无权限
        /// </summary>
        None = 0,

        /// <summary>
        /// 我的
        /// </summary>
        Self = 1,
                
        /// <summary>
        /// 本部门
        /// </summary>
        Department = 2,

        /// <summary>
        /// 所有
        /// </summary>
        All = 4,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        BelongToMe = 8,
        NewPositionAndEmpCustomer = 16,
    }
}
