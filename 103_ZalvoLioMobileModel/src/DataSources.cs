using System;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 实体状态
    /// </summary>
    public enum RowState
    {
        /// <summary>
        /// 未修改
        /// </summary>
        Unchanged = 0,

        /// <summary>
        /// 已增加
        /// </summary>
        Added = 1,

        /// <summary>
        /// 已删除
        /// </summary>
        Deleted = 2,

        /// <summary>
        /// 已修改
        /// </summary>
        Modified = 3
    }

    /// <summary>
    /// 字段数据类型
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// 二进制
        /// </summary>
        Binary = 1,

        /// <summary>
        /// 布尔
        /// </summary>
        Boolean = 3,

        /// <summary>
        /// 日期
        /// </summary>
        DateTime = 6,

        /// <summary>
        /// 数字
        /// </summary>
        Decimal = 7,

        /// <summary>
        /// 整数
        /// </summary>
        Int32 = 11,

        /// <summary>
        /// 文本
        /// </summary>
        String = 16,

        /// <summary>
        /// 货币
        /// </summary>
        Currency = 4
    }
}
