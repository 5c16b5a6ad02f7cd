/*
 * Holds one access token for the whole process behind a lock. Reading Access_Token returns the
 * cached string until it is missing or past its expiry. At that point it fetches a new token over
 * HTTP, throws if the reply is an error reply, and stores the token with a shortened expiry.
 */
namespace ZalvoLio.Frame.Weixin
{
    using System;
    using System.Configuration;
    using Newtonsoft.Json;
    using ZalvoLio.Frame.Http;

    /// <summary>
    /// 公众号的访问令牌（进程内唯一）。AppID、AppSecret 由启动代码从设置里填入；
    /// 令牌在过期前5分钟失效重取。取令牌的地址来自设置 WeiXin.AccessTokenUrl，未设置时为微信的地址。
    /// </summary>
    public sealed class WeiXinAccessToken
    {
        private const string DefaultAccessTokenUrl = "https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid={0}&secret={1}";

        private static readonly WeiXinAccessToken _instance = new WeiXinAccessToken();

        private readonly object _lock = new object();
        private string _token;
        /// <summary>
        /// Starting at MinValue, together with the null token, makes the first read fetch.
        /// </summary>
        private DateTime _expires = DateTime.MinValue;

        private WeiXinAccessToken()
        {
        }

        public static WeiXinAccessToken Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 开发者ID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 开发者密码
        /// </summary>
        public string AppSecret { get; set; }

        private class AccessTokenResult : WeiXinErrResult
        {
            public string access_token { get; set; }
            public int expires_in { get; set; }
        }

        /// <summary>
        /// 访问令牌；微信返回错误时抛出异常
        /// </summary>
        public string Access_Token
        {
            get
            {
                lock (_lock)
                {
                    // Holding the lock over the HTTP call makes concurrent readers wait for one
                    // fetch instead of each fetching.
                    if (string.IsNullOrEmpty(_token) || DateTime.Now >= _expires)
                    {
                        // The setting is a format string with {0} for the app ID and {1} for the
                        // secret, both URL-escaped; null values go in as empty strings.
                        string format = ConfigurationManager.AppSettings["WeiXin.AccessTokenUrl"];
                        if (string.IsNullOrWhiteSpace(format))
                            format = DefaultAccessTokenUrl;
                        string reply = HttpUtil.HttpGet(string.Format(format, Uri.EscapeDataString(AppID ?? ""), Uri.EscapeDataString(AppSecret ?? "")));
                        if (WeiXinErrResult.isErrResult(reply))
                            throw new Exception("取微信Access_Token失败：" + JsonConvert.DeserializeObject<WeiXinErrResult>(reply).ErrMsg);
                        var result = JsonConvert.DeserializeObject<AccessTokenResult>(reply);
                        _token = result.access_token;
                        // An expires_in of 7200 gives 6900 seconds of reuse; any value at or under
                        // 300 expires at once, so the next read fetches again.
                        _expires = DateTime.Now.AddSeconds(Math.Max(0, result.expires_in - 300));
                    }
                    return _token;
                }
            }
        }
    }
}
