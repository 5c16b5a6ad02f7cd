/*
 * Plain conditions object with no logic and only a parameterless constructor. Every field starts
 * null except CoObjectType, which starts as (CrmBizObjectType)0.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Search conditions shared by the price (quotation) lists: mine, all, to check and to sign.
    /// </summary>
    [Serializable]
    public class PriceBaseFilter
    {
        public string ChvKeywords { get; set; }

        public string ChvTypeID { get; set; }

        public string ChvProductID { get; set; }

        public string ChvDepartment { get; set; }

        /// <summary>
        /// The date limits are strings, not dates, so no date parsing happens here and their format
        /// is whatever the caller supplies.
        /// </summary>
        public string DtmDateLowerLimit { get; set; }

        public string DtmDateUpperLimit { get; set; }

        public string ChvEmployeeTypeID { get; set; }

        public int? IntStatus { get; set; }

        public string ChvSortField { get; set; }

        public string ChvCreatorTypeID { get; set; }

        /// <summary>
        /// SignStatus holds a CheckStateType and ChvSignState holds a SignStateType; these are two
        /// separate enums.
        /// </summary>
        public CheckStateType? SignStatus { get; set; }

        public SignStateType? ChvSignState { get; set; }

        public int? IntIsSigned { get; set; }

        public string ProductStyle { get; set; }

        public CrmBizObjectType CoObjectType { get; set; }

        public string CoObjectTypeId { get; set; }

        public PriceBaseFilter()
        {
        }
    }
}
