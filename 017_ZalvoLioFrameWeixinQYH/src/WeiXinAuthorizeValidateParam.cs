namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 微信回调URL上的校验参数：签名、时间戳、随机数，URL验证时还有 echostr
    /// </summary>
    public class WeiXinAuthorizeValidateParam
    {
        /// <summary>
        /// 签名（msg_signature）
        /// </summary>
        public string Signature { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        public string Timestamp { get; set; }

        /// <summary>
        /// 随机数
        /// </summary>
        public string Nonce { get; set; }

        /// <summary>
        /// URL验证时的加密随机串
        /// </summary>
        public string Echostr { get; set; }
    }
}
