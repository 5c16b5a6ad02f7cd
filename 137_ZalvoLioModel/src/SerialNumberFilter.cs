/*
 * Criteria for a serial-number list: commodity, interunit, serial number, a buy-date span and a
 * filter type, all nullable or reference types so each may be left unset.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（SerialNumberFilter）
    /// </summary>
    [Serializable]
    public class SerialNumberFilter
    {
        public string CommodityTypeID { get; set; }

        public DateTime? EndBuyDate { get; set; }

        public int? FilterType { get; set; }

        public string InterunitTypeID { get; set; }

        public string SerialNumber { get; set; }

        public DateTime? StartBuyDate { get; set; }
    }
}
