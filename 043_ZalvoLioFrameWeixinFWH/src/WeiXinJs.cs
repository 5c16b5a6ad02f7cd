/*
 * Builds the configuration a web page needs to call the WeChat JS-SDK: a random nonce, a Unix
 * timestamp, and a SHA-1 signature over the jsapi ticket, nonce, timestamp and page URL. The two
 * overloads run the same steps. One reads the token from an app object; the other takes the token
 * object directly. The jsapi ticket is read from the token as it stands and is never fetched here.
 * Only the access token text and the url are checked for being blank.
 */
using System;
using System.Security.Cryptography;
using ZalvoLio.Frame.WeixinFWH.Model;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 微信js管理器
    /// </summary>
    public class WeiXinJS
    {
        /// <summary>
        /// 获取js api配置密钥
        /// </summary>
        /// <param name="app"></param>
        /// <param name="url">执行微信jssdkAPI的欲调用Api的页面地址,是一个全绝地址</param>
        /// <returns></returns>
        public static WeiXinJsSdkConfig GetJsSdkConfig(WeiXinFWHApp app, string url)
        {
            // A null, empty or whitespace-only access token is rejected before any work is done. A
            // null app fails earlier with a NullReferenceException when AccessToken is read.
            if (string.IsNullOrWhiteSpace(app.AccessToken.Access_Token))
            {
                throw new ArgumentNullException("accessToken");
            }
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException("url");
            }

            //随机生成16位不重复字符串
            Guid guid = Guid.NewGuid();
            // The nonce is the first 16 characters of the SHA1HashCode of a fresh GUID's text, so
            // every call gets a new one. Substring throws if that hash text is shorter than 16
            // characters.
            var nonceStr = WeiXinUtil.SHA1HashCode(guid.ToString()).Substring(0, 16);

            //生成时间戳
            var timeStamp = WeiXinUtil.GetUnixTimestamp().ToString();

            // jsapiticket
            var jsApiTicket = app.AccessToken.JSapi_ticket;
            //依次字典排序
            var jsapiSignature = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}", jsApiTicket, nonceStr, timeStamp, url);
            // The keys are in ascending alphabetical order (jsapi_ticket, noncestr, timestamp,
            // url) and joined with & without escaping. The signature only validates on the page if
            // the nonce and timestamp returned below are the same ones hashed here, and if the
            // page uses exactly this url.
            var signature = WeiXinUtil.SHA1HashCode(jsapiSignature);

            // The ticket and url are not copied into the result. The caller already has the url
            // and must use the identical string on the page.
            WeiXinJsSdkConfig config = new WeiXinJsSdkConfig
            {
                AppId = app.AccessToken.AppId,
                Noncestr = nonceStr,
                Timestamp = timeStamp,
                Signature = signature
            };

            return config;
        }
        /// <summary>
        /// 获取js api配置密钥
        /// </summary>
        /// <param name="AccessToken"></param>
        /// <param name="url">执行微信jssdkAPI的欲调用Api的页面地址,是一个全绝地址</param>
        /// <returns></returns>
        public static WeiXinJsSdkConfig GetJsSdkConfig(WeiXinAccessToken AccessToken, string url)
        {
            // Same steps as the app overload, with the token object passed in directly. A null
            // AccessToken throws NullReferenceException here rather than ArgumentNullException.
            if (string.IsNullOrWhiteSpace(AccessToken.Access_Token))
            {
                throw new ArgumentNullException("accessToken");
            }
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException("url");
            }

            //随机生成16位不重复字符串
            Guid guid = Guid.NewGuid();
            var nonceStr = WeiXinUtil.SHA1HashCode(guid.ToString()).Substring(0, 16);

            //生成时间戳
            var timeStamp = WeiXinUtil.GetUnixTimestamp().ToString();

            // jsapiticket
            var jsApiTicket = AccessToken.JSapi_ticket;
            //依次字典排序
            var jsapiSignature = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}", jsApiTicket, nonceStr, timeStamp, url);
            var signature = WeiXinUtil.SHA1HashCode(jsapiSignature);

            WeiXinJsSdkConfig config = new WeiXinJsSdkConfig
            {
                AppId = AccessToken.AppId,
                Noncestr = nonceStr,
                Timestamp = timeStamp,
                Signature = signature
            };

            return config;
        }
    }
}
