using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 数据修改、删除的操作权限位：与 OperationRightType 的同名位相同（权限值按位判断）
    /// </summary>
    [Flags]
    public enum RightOpString
    {
        /// <summary>
        /// 修改自己的
        /// </summary>
        Edit_Self = OperationRightType.EditSelf,

        /// <summary>
        /// 修改全部
        /// </summary>
        Edit = OperationRightType.EditAll,

        /// <summary>
        /// 删除自己的
        /// </summary>
        Delete_Self = OperationRightType.DelSelf,

        /// <summary>
        /// 删除全部
        /// </summary>
        Delete = OperationRightType.DelAll
    }
}
