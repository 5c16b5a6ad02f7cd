using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 表单设计器可用的列信息
    /// </summary>
    public class FormDesignerFieldUsedInfo
    {
        /// <summary>
        /// 表单的字段信息
        /// </summary>
        public List<FormFieldUseInfo> FormFields { get; set; }
    }
}
