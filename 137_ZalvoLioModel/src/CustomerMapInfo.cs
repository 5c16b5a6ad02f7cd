using System;
using DataExport;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 导入映射（客户）：数据列与 Excel 列的对应，字段见 DataMapInfo
    /// </summary>
    [Serializable]
    public class CustomerMapInfo : DataMapInfo
    {
        // 以下为 062 的客户导入用到的字段设置：显示类型（FormFieldShowType）和模板ID
        public int? FieldType { get; set; }

        public int? TempleteID { get; set; }
    }
}
