namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 微信公共常量参数
    /// </summary>
    public class WeiXinCommon
    {
        /// <summary>
        /// 微信安全签名
        /// </summary>
        public const string SIGNATURE = "signature";

        /// <summary>
        /// 时间戳
        /// </summary>
        public const string TIMESTAMP = "timestamp";

        /// <summary>
        /// 随机数
        /// </summary>
        public const string NONCE = "nonce";

        /// <summary>
        /// 随机字符串
        /// </summary>
        public const string ECHOSTR = "echostr";
        /// <summary>
        /// 微信企业号的加密签名
        /// </summary>
        public const string MSGSIGNATURE = "msg_signature";
    }
}
