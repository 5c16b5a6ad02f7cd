using System.Security.Cryptography;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Unset fields default to GMT3_55, the first member (value 0).
    /// </summary>
    enum SoftVer
    {
        GMT3_55, //GM-T3 5.5 版
        GM_68 //GM 6.8 版
    }
}
