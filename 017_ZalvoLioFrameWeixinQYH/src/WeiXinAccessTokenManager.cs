/*
 * Process-wide cache of WeiXinAccessToken objects, one per corp id and app secret pair. The single
 * instance is built in the static constructor. Entries are keyed by the lowercase hex MD5 of the
 * two strings joined, and GetWeiXinAccessToken creates an entry the first time a pair is seen.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.WeixinQYH.Model;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 微信访问令牌管理
    /// </summary>
    public class WeiXinAccessTokenManager
    {
        private static readonly WeiXinAccessTokenManager _instance;
        private ConcurrentDictionary<String, WeiXinAccessToken> _data;

        static WeiXinAccessTokenManager()
        {
            _instance = new WeiXinAccessTokenManager();
        }
        private WeiXinAccessTokenManager()
        {
            _data = new ConcurrentDictionary<string, WeiXinAccessToken>();
        }

        public static WeiXinAccessTokenManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Blank input is returned unchanged rather than hashed. Otherwise the bytes come from
        /// Encoding.Default, the system code page, and each of the 16 hash bytes becomes two
        /// lowercase hex digits, giving 32 characters.
        /// </summary>
        private static String GetMd5HashCode(String str)
        {
            if (String.IsNullOrWhiteSpace(str))
                return str;
            MD5 md5 = MD5.Create();
            var R = md5.ComputeHash(Encoding.Default.GetBytes(str));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < R.Length; i++)
            {
                sBuilder.Append(R[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        public static String GetAccessTokenKey(String corpid, String corpappsecret)
        {
            // Plain concatenation with no separator: corpid "ab" with secret "cd" and corpid "a"
            // with secret "bcd" both hash the string "abcd".
            return GetMd5HashCode(String.Format("{0}{1}", corpid, corpappsecret));
        }

        public WeiXinAccessToken GetWeiXinAccessToken(WeiXinAppInfo appinfo)
        {
            String key = GetAccessTokenKey(appinfo.WeiXinCorID, appinfo.WeiXinAppSecret);
            if (_data.ContainsKey(key))
                return _data[key];
            else
            {
                WeiXinAccessToken t = new WeiXinAccessToken(appinfo);
                _data.TryAdd(key, t);
                return t;
            }           
        }
        /// <summary>
        /// 清除所有微信令牌
        /// </summary>
        public void ClearAllAceessToken()
        {
            _data.Keys.ToList ().ForEach((key) => { _data[key] = null; });
            _data.Clear();
        }
    }
}
