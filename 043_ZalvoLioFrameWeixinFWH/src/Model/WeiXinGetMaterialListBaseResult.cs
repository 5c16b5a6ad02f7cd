using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 获取素材列表-返回基类
    /// </summary>
    public class WeiXinGetMaterialListBaseResult
    {
        /// <summary>
        /// 该类型素材的总数
        /// </summary>
        public int total_count { get; set; }
        /// <summary>
        /// 本次调用获取的素材的数量
        /// </summary>
        public int item_count { get; set; }
    }

    /// <summary>
    /// 获取素材列表-图文素材-返回类型
    /// </summary>
    public class WeiXinNewsMaterialListResult : WeiXinGetMaterialListBaseResult
    {
        /// <summary>
        /// 素材的媒体ID
        /// </summary>
        public string media_id { get; set; }
        /// <summary>
        /// 素材的内容 Content包含items: 多图文消息
        /// </summary>
        public WeiXinNewsMaterialContent content { get; set; }
        /// <summary>
        /// 这篇图文消息素材的最后更新时间
        /// </summary>
        public long update_time { get; set; }
        /// <summary>
        /// 素材列表，每项包含media_id、content、update_time
        /// </summary>
        public List<WeiXinNewsMaterialListResult> item { get; set; }
    }

    /// <summary>
    /// 素材的内容-图文素材
    /// </summary>
    public class WeiXinNewsMaterialContent
    {
        /// <summary>
        /// Item 纯图文消息（图文消息，一次性最多8条）
        /// </summary>
        public List<WeiXinNewsMaterialItem> news_item { get; set; }
    }


    /// <summary>
    /// 获取素材列表-其他素材-返回类型
    /// </summary>
    public class WeiXinGetOtherMaterialListResult : WeiXinGetMaterialListBaseResult
    {
        /// <summary>
        /// 素材的内容
        /// </summary>
        public List<WeiXinOtherMaterialItem> item { get; set; }
    }
}
