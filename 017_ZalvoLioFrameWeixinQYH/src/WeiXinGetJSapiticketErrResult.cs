/*
 * Ticket response: errcode and errmsg plus the ticket and its lifetime.
 */
namespace ZalvoLio.Frame.WeixinQYH
{
    public class WeiXinGetJSapiticketErrResult : WeiXinErrResult
    {
        /// <summary>
        /// ticket
        /// </summary>
        public string ticket { get; set; }

        /// <summary>
        /// 有效时间，单位秒
        /// </summary>
        public int expires_in { get; set; }
    }
}
