/*
 * Settings for importing commodities from the Excel file at XlsFilePath: class, department,
 * creator and style strings, plus bool switches for product kinds and for creating product codes
 * automatically. Every switch is off unless it is set.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（ImportCommoditySettingInfo）
    /// </summary>
    [Serializable]
    public class ImportCommoditySettingInfo
    {
        public string BasicClass { get; set; }

        public string BelongToDepartment { get; set; }

        public string Creator { get; set; }

        public bool Product1 { get; set; }

        public bool Product2 { get; set; }

        public bool Product3 { get; set; }

        public bool ProductCodeAutoCreate { get; set; }

        public bool ProductOther { get; set; }

        public bool ProductSelf { get; set; }

        public string Style { get; set; }

        public string XlsFilePath { get; set; }
    }
}
