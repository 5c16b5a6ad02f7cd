/*
 * Builds the WeChat web-authorization link and exchanges the code it returns for an OAuth access
 * token, throwing when the reply is an error.
 */
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinFWH.Model;
using Newtonsoft.Json;
using System;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 微信OAuth管理
    /// </summary>
    public class WeiXinOAuthManager
    {
        /// <summary>
        /// Placeholders take appid, redirect_uri and state in that order; scope is fixed to
        /// snsapi_base, and the redirect_uri is inserted exactly as given.
        /// </summary>
        const string conGetCodeUrl = "https://open.weixin.qq.com/connect/oauth2/authorize?appid={0}&redirect_uri={1}&response_type=code&scope=snsapi_base&state={2}#wechat_redirect";

        public static string GetCodeTransfer(string appid, string redirect_uri, string state)
        {
            return string.Format(conGetCodeUrl, appid, redirect_uri, state);
        }

        const string conGetAccessToken = "https://api.weixin.qq.com/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code";

        public static WeiXinGetUserByCodeResult GetAccessToken(string appid, string appsecret, string code)
        {
            var result = HttpUtil.HttpGet(string.Format(conGetAccessToken, appid, appsecret, code));
            // An error reply becomes a plain Exception carrying only errmsg; any other reply is
            // parsed as WeiXinGetUserByCodeResult.
            if (WeiXinErrResult.isErrResult(result))
            {
                var errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(result);
                throw new Exception(errresult.errmsg);
            }
            return JsonConvert.DeserializeObject<WeiXinGetUserByCodeResult>(result);
        }
    }
}
