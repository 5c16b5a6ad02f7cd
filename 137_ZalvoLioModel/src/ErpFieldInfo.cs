/*
 * Plain text and value pair for an ERP field, with a main-table flag and its display type, holding
 * no logic of its own.
 */
namespace ZalvoLio.Model
{
    public class ErpFieldInfo
    {
        public string Text { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// 是否主表
        /// </summary>
        public bool IsMain { get; set; }
        /// <summary>
        /// 表单字段的类型，比如自由文本，选项等
        /// </summary>
        public FormFieldShowType FieldType { get; set; }
    }
}
