using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 手机版表单字段
    /// </summary>
    public class MobileFormField
    {
        /// <summary>
        /// 是否是主表
        /// </summary>
        public bool isDetail { get; set; }

        /// <summary>
        /// 表名称
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 表前缀
        /// </summary>
        public string TablePrefix { get; set; }
        /// <summary>
        /// 子表的字段列表
        /// </summary>
        public List<FormFieldUseInfo> DetailFields { get; set; }

        /// <summary>
        /// 字段信息
        /// </summary>
        public FormFieldUseInfo FieldInfo { get; set; }
    }
}
