using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 销售链条的查询方式（SaleStaFilter.ChainType）
    /// </summary>
    public enum SaleChainFilterType
    {
        /// <summary>
        /// 按销售类别（spCRM_SaleChainClass）；其他值（未设置的 0）按销售阶段（spCRM_SaleChainStage）
        /// </summary>
        SaleClass = 1
    }
}
