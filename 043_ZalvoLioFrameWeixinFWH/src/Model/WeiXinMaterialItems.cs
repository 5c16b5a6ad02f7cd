/*
 * The two shapes of permanent material entries: one article inside news material, and a non-news
 * media item. The lowercase property names match the JSON field names, so renaming one breaks
 * serialization by name.
 */
namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 永久图文素材的一篇文章
    /// </summary>
    public class WeiXinNewsMaterialItem
    {
        public string title { get; set; }

        /// <summary>
        /// Media id of the article's cover image.
        /// </summary>
        public string thumb_media_id { get; set; }

        /// <summary>
        /// 是否显示封面，0为false，1为true
        /// </summary>
        public int show_cover_pic { get; set; }

        public string author { get; set; }

        public string digest { get; set; }

        public string content { get; set; }

        /// <summary>
        /// 图文页的URL（获取素材时返回）
        /// </summary>
        public string url { get; set; }

        public string content_source_url { get; set; }
    }

    /// <summary>
    /// 其他类型（图片、语音、视频）的永久素材
    /// </summary>
    public class WeiXinOtherMaterialItem
    {
        public string media_id { get; set; }

        public string name { get; set; }

        /// <summary>
        /// Kept as long, like the other numeric time field in these models.
        /// </summary>
        public long update_time { get; set; }

        /// <summary>
        /// 图片的URL
        /// </summary>
        public string url { get; set; }
    }
}
