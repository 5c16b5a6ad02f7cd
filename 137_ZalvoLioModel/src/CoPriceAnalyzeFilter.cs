/*
 * A serializable holder of optional price search conditions with no logic; the nullable dates and
 * ints stay null when a condition is not given.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（CoPriceAnalyzeFilter）
    /// </summary>
    [Serializable]
    public class CoPriceAnalyzeFilter
    {
        public string ChvCreatorTypeID { get; set; }

        public string ChvKeywords { get; set; }

        public string ChvProductID { get; set; }

        public string ChvSortField { get; set; }

        public string ChvTypeID { get; set; }

        /// <summary>
        /// The two date limits form one range whose order is not checked here.
        /// </summary>
        public DateTime? DtmDateLowerLimit { get; set; }

        public DateTime? DtmDateUpperLimit { get; set; }

        public int? IntIsSigned { get; set; }

        public int? IntStatus { get; set; }

        public int? IsHasCoInter { get; set; }

        public string ProductStyle { get; set; }
    }
}
