/*
 * Data shapes used inside callback events and news messages: XML-serialized items for passive
 * replies and lower-case JSON fields for sent news.
 */
using System.Xml.Serialization;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 批量任务完成事件里的任务信息
    /// </summary>
    public class WeiXinAsyncInfo
    {
        public string JobId { get; set; }

        /// <summary>
        /// 任务类型：sync_user、replace_user、invite_user、replace_party
        /// </summary>
        public string JobType { get; set; }

        public int ErrCode { get; set; }

        public string ErrMsg { get; set; }
    }

    /// <summary>
    /// 菜单选择位置事件里的位置信息
    /// </summary>
    public class WeiXinLocationInfo
    {
        public double Location_X { get; set; }

        public double Location_Y { get; set; }

        public double Scale { get; set; }

        public string Label { get; set; }

        public string Poiname { get; set; }
    }

    /// <summary>
    /// 被动回复图文消息的一条；在 Articles 里序列化为 item 元素
    /// </summary>
    [XmlType("item")]
    public class WeiXinPassivityNewsItem
    {
        /// <summary>
        /// Because of XmlType, each entry in a list of these serializes as an item element, e.g.
        /// Articles with two entries gives two item children.
        /// </summary>
        public string Title { get; set; }

        public string Description { get; set; }

        public string PicUrl { get; set; }

        public string Url { get; set; }
    }

    /// <summary>
    /// 发送图文消息（news）的一条
    /// </summary>
    public class WeiXinSendNewsArticleItem
    {
        /// <summary>
        /// Json.NET writes lower-case property names unchanged, so these names are the field names
        /// in the sent JSON.
        /// </summary>
        public string title { get; set; }

        public string description { get; set; }

        public string url { get; set; }

        public string picurl { get; set; }
    }
}
