/*
 * Settings for importing employees from the Excel file at XlsFilePath: class, department and
 * creator strings, and one switch for classification 1 that is off by default.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（ImportEmployeeSettingInfo）
    /// </summary>
    [Serializable]
    public class ImportEmployeeSettingInfo
    {
        public string BasicClass { get; set; }

        public string BelongToDepartment { get; set; }

        public bool Classification1Auto { get; set; }

        public string Creator { get; set; }

        public string XlsFilePath { get; set; }
    }
}
