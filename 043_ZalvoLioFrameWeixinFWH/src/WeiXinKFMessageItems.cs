namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 客服消息-音乐
    /// </summary>
    public class WeixinKFMusicMessageItem
    {
        /// <summary>
        /// These names keep the same lowercase form as the other message models. Renaming one
        /// changes its key if it is serialized by name.
        /// </summary>
        public string title { get; set; }

        public string description { get; set; }

        public string musicurl { get; set; }

        public string hqmusicurl { get; set; }

        public string thumb_media_id { get; set; }
    }

    /// <summary>
    /// 客服消息-图文的一条
    /// </summary>
    public class WeixinKFNewsMessageArticleItem
    {
        public string title { get; set; }

        public string description { get; set; }

        public string url { get; set; }

        public string picurl { get; set; }
    }

    /// <summary>
    /// 客服消息-视频
    /// </summary>
    public class WeixinKFVideoMessageItem
    {
        /// <summary>
        /// The video's own media and its cover are separate ids, and both are needed.
        /// </summary>
        public string media_id { get; set; }

        public string thumb_media_id { get; set; }

        public string title { get; set; }

        public string description { get; set; }
    }
}
