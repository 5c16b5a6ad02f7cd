namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 客服基本信息
    /// </summary>
    public class KFInfo
    {
        /// <summary>
        /// 完整客服账号，格式为：账号前缀@公众号微信号
        /// </summary>
        public string kf_account { get; set; }

        public string kf_nick { get; set; }

        public string kf_id { get; set; }

        public string kf_headimgurl { get; set; }
    }

    /// <summary>
    /// 一条客服聊天记录
    /// </summary>
    public class WeiXinKFChatRecordItem
    {
        /// <summary>
        /// 用户标识
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// 操作码，如2002客服发送信息，2003客服接收消息
        /// </summary>
        public int opercode { get; set; }

        /// <summary>
        /// 聊天记录
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// 操作时间，UNIX时间戳
        /// </summary>
        public long time { get; set; }

        /// <summary>
        /// 完整客服账号
        /// </summary>
        public string worker { get; set; }
    }
}
