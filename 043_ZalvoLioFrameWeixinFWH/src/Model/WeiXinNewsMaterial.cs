/*
 * WeiXinNewsMaterial wraps the article list that is uploaded as one news material.
 */
using System.Collections.Generic;
namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 上传图文消息素材群发文字类消息
    /// </summary>
    public class WeiXinNewsMaterial
    {
        /// <summary>
        /// Each entry in this list is one article of the news material.
        /// </summary>
        public List<WeiXinNewsMaterialItem> articles { get; set; }
    }
}
