namespace ZalvoLio.Frame.WeixinQYH.Model
{
    /// <summary>
    /// 群发消息返回结果
    /// </summary>
    public class WeiXinSendMessageErrResult : WeiXinErrResult
    {
        /// <summary>
        /// 不合法的userid。不区分大小写，返回的列表都为小写
        /// </summary>
        public string invaliduser { get; set; }
        /// <summary>
        /// 不合法的部分id列表。
        /// </summary>
        public string invalidparty { get; set; }
        /// <summary>
        /// 不合法的tag列表。
        /// </summary>
        public string invalidtag { get; set; }
    }
}
