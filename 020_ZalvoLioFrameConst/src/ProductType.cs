namespace ZalvoLio.Frame.Const
{
    /**
     * 产品类型
     * */
    public enum ProductType
    {
        /// <summary>
        /// No explicit values, so members are numbered by position from 0; inserting or reordering
        /// shifts every later number.
        /// </summary>
        CRMSAAS,
        PUB,
        STM,
        ECT,
        ECTPX,
        ECTM,
        OA,
        ECTE,
        PUBS,
        ECTSaas,
        ECTSaasS,
        ECTUniversal,
        CloudECT,
        CloudECTM,
        CloudECTE,
        CloudOA,
        CloudECTUniversal,
    }

    public enum SoftWareMoudle
    {
        /// <summary>
        /// Numbers are explicit and start at 1, so 0 names no module; keep each number fixed when
        /// adding modules.
        /// </summary>
        RC_Moudle = 1,
        MB_Moudle = 2,
        KH_Moudle = 3, //客户权限
        XS_Moudle = 4, //销售权限
        FW_Moudle = 5, //发文权限
        HD_Moudle = 6, //合档权限
        FY_Moudle = 7, //翻译权限
        HT_Moudle = 8, //合同权限
        BJ_Moudle = 9, //报价权限
        GZL_Moudle = 10, //工作量权限
        ZDYBB_Moudle = 11, //自定义报表权限
        GSPT_Moudle = 12, //公式平台权限
        CLHYSBGYP_Moudle = 13,
    }
}
