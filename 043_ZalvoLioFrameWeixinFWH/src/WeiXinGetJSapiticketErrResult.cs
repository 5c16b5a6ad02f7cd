namespace ZalvoLio.Frame.WeixinFWH 
{
    /// <summary>
    /// jsapi_ticket 处理结果
    /// </summary>
    public class WeiXinGetJSapiticketErrResult : WeiXinErrResult
    {
        /// <summary>
        /// ticket 正确时值
        /// </summary>
        public string ticket { get; set; }
        /// <summary>
        /// ticket 有效时间 单位为秒
        /// </summary>
        public int expires_in { get; set; }
    }
}
