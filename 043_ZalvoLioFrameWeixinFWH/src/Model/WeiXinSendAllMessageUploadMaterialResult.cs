namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// created_at is a timestamp returned with the uploaded media_id.
    /// </summary>
    public class WeiXinSendAllMessageUploadMaterialResult
    {
        /// <summary>
        /// 媒体文件类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 媒体文件上传后获取的唯一标识
        /// </summary>
        public string media_id { get; set; }

        /// <summary>
        /// 媒体文件上传时间戳
        /// </summary>
        public long created_at { get; set; }
    }
}
