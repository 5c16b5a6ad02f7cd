namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 获取素材总数处理结果
    /// </summary>
    public class WeiXinGetMaterialSummaryErrResult : WeiXinErrResult
    {
        /// <summary>
        /// 图片数量
        /// </summary>
        public int image_count { get; set; }
        /// <summary>
        /// 语音数量
        /// </summary>
        public int voice_count { get; set; }
        /// <summary>
        /// 视频数量
        /// </summary>
        public int video_count { get; set; }
        /// <summary>
        /// 图文消息数量
        /// </summary>
        public int news_count { get; set; }
    }
}
