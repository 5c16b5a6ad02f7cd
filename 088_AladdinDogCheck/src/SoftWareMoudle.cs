/*
 * Module numbers 1 to 13, matching HASP feature ids; DogInfo uses only the member count, to size
 * its per-module arrays.
 */
namespace AladdinDogCheck
{
    /// <summary>
    /// 软件模块
    /// </summary>
    public enum SoftWareMoudle
    {
        RC_Moudle = 1,
        MB_Moudle = 2,
        KH_Moudle = 3,
        XS_Moudle = 4,
        FW_Moudle = 5,
        HD_Moudle = 6,
        FY_Moudle = 7,
        HT_Moudle = 8,
        BJ_Moudle = 9,
        GZL_Moudle = 10,
        ZDYBB_Moudle = 11,
        GSPT_Moudle = 12,
        CLHYSBGYP_Moudle = 13
    }
}
