using System;
using DataExport;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 导入映射（职员）：数据列与 Excel 列的对应，字段见 DataMapInfo
    /// </summary>
    [Serializable]
    public class EmployeeMapInfo : DataMapInfo
    {
    }
}
