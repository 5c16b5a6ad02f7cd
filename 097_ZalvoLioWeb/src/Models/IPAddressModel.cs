namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// IP地址
    /// </summary>
    public class IPAddressModel
    {
        /// <summary>
        /// The row key. StartIPINT and EndIPINT hold the range bounds as numbers, so range lookups
        /// can compare values instead of dotted strings.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 国家
        /// </summary>
        public string Country { get; set; }
        /// <summary>
        /// 地区
        /// </summary>
        public string Local { get; set; }
        /// <summary>
        /// 起始IP
        /// </summary>
        public string StartIP { get; set; }
        /// <summary>
        /// 结束IP
        /// </summary>
        public string EndIP { get; set; }
        /// <summary>
        /// 起始IP转成整数
        /// </summary>
        public decimal? StartIPINT { get; set; }
        /// <summary>
        /// 结束IP
        /// </summary>
        public decimal? EndIPINT { get; set; }
    }
}
