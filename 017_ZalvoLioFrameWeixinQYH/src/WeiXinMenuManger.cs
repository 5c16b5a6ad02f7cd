/*
 * Deletes an app's menu with a GET and returns the platform's errcode/errmsg reply as is, without
 * throwing on an error code.
 */
using ZalvoLio.Frame.Http;
using Newtonsoft.Json;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 企业号应用菜单管理
    /// </summary>
    public class WeiXinMenuManger
    {
        private const string DelMenuUrl = "https://qyapi.weixin.qq.com/cgi-bin/menu/delete?access_token={0}&agentid={1}";

        /// <summary>
        /// 删除应用的微信菜单
        /// </summary>
        public static WeiXinErrResult DelMenu(string accesstoken, string agentid)
        {
            var jsonstr = HttpUtil.HttpGet(string.Format(DelMenuUrl, accesstoken, agentid), null);
            return JsonConvert.DeserializeObject<WeiXinErrResult>(jsonstr);
        }
    }
}
