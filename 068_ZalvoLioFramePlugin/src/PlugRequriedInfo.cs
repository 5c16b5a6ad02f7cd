using ZalvoLio.Frame.Const;

namespace ZalvoLio.Frame.Plugin
{
    /// <summary>
    /// Pairs one product type with the product version and service-pack version it expects, held as
    /// decimals.
    /// </summary>
    public class PlugRequriedInfo
    {
        /// <summary>
        /// 对应的产品类型
        /// </summary>
        public ProductType ProductType { get; set; }
        /// <summary>
        /// 对应的产品版本
        /// </summary>
        public decimal ProductVer { get; set; }
        /// <summary>
        /// 对应的主程序升级包版本
        /// </summary>
        public decimal ProductSpVer { get; set; }
    }
}
