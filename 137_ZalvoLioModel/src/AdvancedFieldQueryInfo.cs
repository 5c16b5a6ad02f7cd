using System;

namespace ZalvoLio.Model
{
    /// <summary>
    ///高级搜索字段查询实体
    /// </summary>
    [Serializable]
    public class AdvancedFieldQueryInfo
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 字段显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 字段所在表的外键引用
        /// </summary>
        public string TagObjectName { get; set; }

        /// <summary>
        /// 字段数据类型
        /// </summary>
        public FieldAbstractDataType DataType { get; set; }

        /// <summary>
        /// 是否SyaData字段
        /// </summary>
        public bool IsSyaData { get; set; }

        /// <summary>
        /// 是否动态字段
        /// </summary>
        public bool IsDynamic { get; set; }

        /// <summary>
        /// 表单ID
        /// </summary>
        public int? FormID { get; set; }

        /// <summary>
        /// 组行号
        /// </summary>
        public int? RowID { get; set; }

        /// <summary>
        /// 模版ID
        /// </summary>
        public int? TemplateID { get; set; }
    }
}
