namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 图文消息内图片上传结果
    /// </summary>
    public class WeiXinUploadNewsImgResult
    {
        /// <summary>
        /// 图片URL
        /// </summary>
        public string url { get; set; }
    }
}
