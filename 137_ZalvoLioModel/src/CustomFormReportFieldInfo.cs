/*
 * A serializable record of a report field: its form, field and master IDs, column name, sort
 * position, and the int settings Attribute and sumFlag, all set by callers.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CustomFormReportFieldInfo）
    /// </summary>
    [Serializable]
    public class CustomFormReportFieldInfo
    {
        public int Attribute { get; set; }

        public string ColName { get; set; }

        public int FieldID { get; set; }

        public int FormID { get; set; }

        public int MasterID { get; set; }

        public int SortOrder { get; set; }

        public int sumFlag { get; set; }
    }
}
