namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 消息的公共字段：来自微信的消息与被动回复消息的 xml 都带这四项
    /// </summary>
    public abstract class WeiXinMessageBase
    {
        /// <summary>
        /// 接收方（收到消息时为公众号原始ID，回复时为用户的OpenID）
        /// </summary>
        public string ToUserName { get; set; }

        /// <summary>
        /// 发送方
        /// </summary>
        public string FromUserName { get; set; }

        /// <summary>
        /// 消息创建时间（UNIX时间戳，秒）
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public string MsgType { get; set; }
    }
}
