using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（ImportCustomerSettingInfo）
    /// </summary>
    [Serializable]
    public class ImportCustomerSettingInfo
    {
        public bool AutoCreateInterunitCode { get; set; }

        public string BasicClass { get; set; }

        public string BelongToDepartment { get; set; }

        public bool Classification1 { get; set; }

        public bool Classification2 { get; set; }

        public bool Classification3 { get; set; }

        public bool Classification4 { get; set; }

        public bool Classification6 { get; set; }

        public bool Classification7 { get; set; }

        public bool Classification8 { get; set; }

        public string Creator { get; set; }

        public ExcelFormatType ExcelFormat { get; set; }

        public string Style { get; set; }

        public string XlsFilePath { get; set; }
    }
}
