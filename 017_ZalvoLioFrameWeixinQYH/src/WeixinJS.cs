/*
 * Builds the configuration a web page needs to register the JS-SDK. It checks that the corp id,
 * access token and url are not blank, throwing ArgumentNullException otherwise. It then makes a
 * 16-character nonce and a Unix timestamp. With these it signs two strings with SHA1: one built
 * from the jsapi ticket, nonce, timestamp and url, and one from the corp id, url, timestamp, nonce
 * and access token. The two overloads differ only in whether the corp id and tokens come from a
 * WeiXinApp or from a WeiXinAccessToken.
 */
using ZalvoLio.Frame.WeixinQYH.Model;
using System;

namespace ZalvoLio.Frame.WeixinQYH
{
    public class WeiXinJS
    {
        /// <summary>
        /// 获取jssdkConfig,使用时采用JsonConvert.SerializeObject(new WeiXinJsSdkConfig())转为json，注册JS
        /// </summary>
        /// <param name="app"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static WeiXinJsSdkConfig GetJsSdkConfig(WeiXinApp app, string url)
        {
            // The argument name passed to the exception is a label for the missing value, not a
            // parameter of this method.
            if (string.IsNullOrWhiteSpace(app.AppInfo.WeiXinCorID))
            {
                throw new ArgumentNullException("weixinCorpId");
            }

            if (string.IsNullOrWhiteSpace(app.AccessToken.Access_Token))
            {
                throw new ArgumentNullException("accessToken");
            }

            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException("url");
            }

            //获取noncestr
            Guid guid = Guid.NewGuid();
            // The nonce is the first 16 characters of the SHA1 hash of a new GUID. It and the
            // timestamp string are computed once because both signed strings and the returned
            // config must use identical values.
            string noncestr = WeiXinUtil.SHA1HashCode(guid.ToString()).Substring(0, 16);

            //获取 timestamp
            long timestamp = WeiXinUtil.GetUnixTimestamp();
            string timestampstr = timestamp.ToString();

            //获取ticket
            string jsapi_ticket = app.AccessToken.JSapi_ticket;

            //获取signature
            string sigstr = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}", jsapi_ticket, noncestr, timestampstr, url);

            //生成signature
            string sig = WeiXinUtil.SHA1HashCode(sigstr);

            //获取addrsign
            string addrstr = string.Format("corpid={0}&url={1}&timestamp={2}&noncestr={3}&accesstoken={4}", app.AppInfo.WeiXinCorID, url, timestampstr, noncestr, app.AccessToken.Access_Token);

            //生成addrsign
            string addrsign = WeiXinUtil.SHA1HashCode(addrstr);

            // The corp id is returned as AppId together with the nonce, timestamp and both
            // signatures; neither the ticket nor the access token is placed in the config.
            WeiXinJsSdkConfig config = new WeiXinJsSdkConfig() { AppId = app.AppInfo.WeiXinCorID, Noncestr = noncestr, Timestamp = timestampstr, Signature = sig, AddrSign = addrsign };

            return config;

        }

        /// <summary>
        /// 获取jssdkConfig,使用时采用JsonConvert.SerializeObject(new WeiXinJsSdkConfig())转为json，注册JS
        /// </summary>
        /// <param name="AccessToken"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static WeiXinJsSdkConfig GetJsSdkConfig(WeiXinAccessToken AccessToken, string url)
        {
            // Same checks and signing as the WeiXinApp overload, with the corp id read from the
            // token object itself.
            if (string.IsNullOrWhiteSpace(AccessToken.CorpId))
            {
                throw new ArgumentNullException("weixinCorpId");
            }

            if (string.IsNullOrWhiteSpace(AccessToken.Access_Token))
            {
                throw new ArgumentNullException("accessToken");
            }

            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException("url");
            }

            //获取noncestr
            Guid guid = Guid.NewGuid();
            // The nonce is derived the same way, and reused below in both signed strings.
            string noncestr = WeiXinUtil.SHA1HashCode(guid.ToString()).Substring(0, 16);

            //获取 timestamp
            long timestamp = WeiXinUtil.GetUnixTimestamp();
            string timestampstr = timestamp.ToString();

            //获取ticket
            string jsapi_ticket = AccessToken.JSapi_ticket;

            //获取signature
            string sigstr = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}", jsapi_ticket, noncestr, timestampstr, url);

            //生成signature
            string sig = WeiXinUtil.SHA1HashCode(sigstr);

            //获取addrsign
            string addrstr = string.Format("corpid={0}&url={1}&timestamp={2}&noncestr={3}&accesstoken={4}", AccessToken.CorpId, url, timestampstr, noncestr, AccessToken.Access_Token);

            //生成addrsign
            string addrsign = WeiXinUtil.SHA1HashCode(addrstr);

            // The returned fields mirror the other overload, so callers can serialize either
            // result the same way.
            WeiXinJsSdkConfig config = new WeiXinJsSdkConfig() { AppId = AccessToken.CorpId, Noncestr = noncestr, Timestamp = timestampstr, Signature = sig, AddrSign = addrsign };

            return config;

        }

    }
}
