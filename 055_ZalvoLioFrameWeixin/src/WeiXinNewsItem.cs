/*
 * Plain data for one article of a customer-service news message: title, description, link and
 * picture URL.
 */
namespace ZalvoLio.Frame.Weixin
{
    /// <summary>
    /// 客服图文消息的一条
    /// </summary>
    public class WeiXinNewsItem
    {
        public string title { get; set; }

        public string description { get; set; }

        public string url { get; set; }

        public string picurl { get; set; }
    }
}
