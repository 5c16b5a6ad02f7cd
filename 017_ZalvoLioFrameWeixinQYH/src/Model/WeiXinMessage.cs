/*
 * Data shapes for uploading mpnews articles: WeiXinmpnewsUpload pairs an agentid with a
 * WeiXinNewsArticles wrapper. That wrapper's articles list holds one WeiXinmpnewsArticle per
 * article, each with title, thumbnail media id, author, source link, body, digest and cover flag.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    public class WeiXinmpnewsArticle
    {
        public string title { get; set; }
        public string thumb_media_id { get; set; }
        public string author { get; set; }
        public string content_source_url { get; set; }
        public string content { get; set; }
        public string digest { get; set; }
        public string show_cover_pic { get; set; }
    }

    public class WeiXinNewsArticles
    {
        public List<WeiXinmpnewsArticle> articles { get; set; }

    }

    public class WeiXinmpnewsUpload
    {
        public Int32 agentid { get; set; }
        public WeiXinNewsArticles mpnews { get; set; }
    }
}
