/*
 * Fetches an access token from the corp ID and secret, and a jsapi_ticket from a token, turning
 * any error reply into an exception. Each call reads its URL template from app settings so that
 * another endpoint can be configured; the default templates point at the corp API.
 */
using System;
using System.Configuration;
using Newtonsoft.Json;
using ZalvoLio.Frame.Http;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 向微信企业号接口请求访问令牌与 jsapi_ticket。
    /// 地址取自设置 WeiXinQYH.AccessTokenUrl、WeiXinQYH.JsapiTicketUrl，未设置时为微信的地址。
    /// </summary>
    public static class WeiXinRequestAccessToken
    {
        private const string DefaultAccessTokenUrl = "https://qyapi.weixin.qq.com/cgi-bin/gettoken?corpid={0}&corpsecret={1}";
        private const string DefaultJsapiTicketUrl = "https://qyapi.weixin.qq.com/cgi-bin/get_jsapi_ticket?access_token={0}";

        private static string Setting(string name, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[name];
            // A missing, empty or whitespace-only setting falls back to the default, e.g. "  "
            // gives DefaultAccessTokenUrl.
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }

        private class AccessTokenResult : WeiXinErrResult
        {
            public string access_token { get; set; }
            public int expires_in { get; set; }
        }

        /// <summary>
        /// 用企业ID与Secret换取访问令牌；微信返回错误时抛出异常
        /// </summary>
        public static string GetWeiXinAccessToken(string corpid, string corpsecret)
        {
            // A configured template must use {0} for the escaped corp ID and {1} for the escaped
            // secret; a null value goes in as an empty string.
            string url = string.Format(Setting("WeiXinQYH.AccessTokenUrl", DefaultAccessTokenUrl), Uri.EscapeDataString(corpid ?? ""), Uri.EscapeDataString(corpsecret ?? ""));
            var result = JsonConvert.DeserializeObject<AccessTokenResult>(HttpUtil.HttpGet(url));
            // An empty token counts as a failure even when errcode is 0.
            if (result == null || result.errcode != 0 || string.IsNullOrEmpty(result.access_token))
                throw new Exception("取微信Access_Token失败：" + (result == null ? "" : WeiXinErrCodeMessageMap.getErrMsg(result.errcode) + " " + result.errmsg));
            return result.access_token;
        }

        /// <summary>
        /// 用访问令牌换取 jsapi_ticket；微信返回错误时抛出异常
        /// </summary>
        public static string GetJsapiticket(string accesstoken)
        {
            string url = string.Format(Setting("WeiXinQYH.JsapiTicketUrl", DefaultJsapiTicketUrl), accesstoken);
            var result = JsonConvert.DeserializeObject<WeiXinGetJSapiticketErrResult>(HttpUtil.HttpGet(url));
            // Only a null result or a nonzero errcode fails here; the ticket is returned even if
            // it is empty.
            if (result == null || result.errcode != 0)
                throw new Exception("获取JSapi_ticket错误：" + (result == null ? "" : WeiXinErrCodeMessageMap.getErrMsg(result.errcode) + " " + result.errmsg));
            return result.ticket;
        }
    }
}
