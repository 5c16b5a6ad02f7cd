namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 获取素材列表
    /// </summary>
    public class WeiXinGetMaterialListFilter
    {
        /// <summary>
        /// 素材的类型
        /// </summary>
        public WeiXinMaterialType type { get; set; }

        /// <summary>
        /// 从全部素材的该偏移位置开始返回，0表示从第一个素材 返回
        /// </summary>
        public int offset { get; set; }

        /// <summary>
        /// 返回素材的数量，取值在1到20之间
        /// </summary>
        public int count { get; set; }
    }
}
