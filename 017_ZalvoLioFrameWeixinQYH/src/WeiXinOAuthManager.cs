using System.IO;
using System.Text;
using Newtonsoft.Json;
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH.Model;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 企业微信身份验证：由网页授权的 code 取成员ID，由扫码登录的 auth_code 取登录信息。
    /// Like WeiXinUserManager, the token goes into the URL and the reply is deserialized as is.
    /// </summary>
    public class WeiXinOAuthManager
    {
        const string GetUserInfoUrl = @"https://qyapi.weixin.qq.com/cgi-bin/user/getuserinfo?access_token={0}&code={1}";
        const string GetLoginInfoUrl = @"https://qyapi.weixin.qq.com/cgi-bin/service/get_login_info?access_token={0}";

        /// <summary>
        /// 根据code获取成员信息; UserId stays empty when the code is not a member's (errcode tells why).
        /// </summary>
        public static WeiXinGetUserByCodeErrResult GetUserByCode(string accesstoken, string code)
        {
            string s = HttpUtil.HttpGet(string.Format(GetUserInfoUrl, accesstoken, code));
            return JsonConvert.DeserializeObject<WeiXinGetUserByCodeErrResult>(s);
        }

        /// <summary>
        /// 获取登录用户信息; returns null with the reply's errcode/errmsg in errorMsg when the call fails.
        /// </summary>
        public static WeiXinLoginUser GetWeiXinLoginUser(string accesstoken, string auth_code, out string errorMsg)
        {
            errorMsg = null;
            string json = JsonConvert.SerializeObject(new { auth_code = auth_code });
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                string s = HttpUtil.HttpPost(string.Format(GetLoginInfoUrl, accesstoken), ms);
                WeiXinErrResult err = JsonConvert.DeserializeObject<WeiXinErrResult>(s);
                if (err != null && err.errcode != 0)
                {
                    errorMsg = string.Format("微信身份验证失败:{0},{1}", err.errcode, err.errmsg);
                    return null;
                }
                return JsonConvert.DeserializeObject<WeiXinLoginUser>(s);
            }
        }
    }
}
