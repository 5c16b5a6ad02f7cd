/*
 * A serializable record of four ints that tie a field to a form and a master record, with a sort
 * position; callers fill it.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CustomFormReportConditionalFieldInfo）
    /// </summary>
    [Serializable]
    public class CustomFormReportConditionalFieldInfo
    {
        public int FieldID { get; set; }

        public int FormID { get; set; }

        public int MasterID { get; set; }

        public int SortOrder { get; set; }
    }
}
