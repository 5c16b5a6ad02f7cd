using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Settings for building a tree view over one table: the table, its parent-id column, the root
    /// id, the column shown, and an optional filter. No defaults are set, so every value is null
    /// until the caller fills it.
    /// </summary>
    public class TreeTypeInfo
    {
        /// <summary>
        /// 数据表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// ParentID 的列名
        /// </summary>
        public string ParentIDName { get; set; }

        /// <summary>
        /// 根节点的 ID 值
        /// </summary>
        public string RootID { get; set; }

        /// <summary>
        /// 字段显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 筛选条件 
        /// </summary>
        public string SqlWhere { get; set; }

        /// <summary>
        /// 操作行为
        /// </summary>
        public string OperationAction { get; set; }

        /// <summary>
        /// 模板列名
        /// </summary>
        public string UsetempletColumnName { get; set; }

        /// <summary>
        /// 其他字段名
        /// </summary>
        public string[] OtherColumnNames { get; set; }

        /// <summary>
        /// 树操作类型
        /// </summary>
        public TreeType Type { get; set; }
    }
}
