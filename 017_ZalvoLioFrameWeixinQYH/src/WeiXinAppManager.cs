/*
 * Fetches application info with plain GET calls and deserializes the JSON reply as it is. The
 * access token, plus the agent id for enterprise apps, is formatted into the URL.
 * WeiXinAccessTokenAutoRefresh uses both calls as its token probe and reads the errcode of the
 * result.
 */
using ZalvoLio.Frame.Http;
using Newtonsoft.Json;
using ZalvoLio.Frame.WeixinQYH.Model;


namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 应用管理
    /// </summary>
    public class WeiXinAppManager
    {
        private const string AppListUrl = "https://qyapi.weixin.qq.com/cgi-bin/agent/list?access_token={0}";
        private const string QyWxSingleApp = "https://qyapi.weixin.qq.com/cgi-bin/agent/get?access_token={0}&agentid={1}";

        public  static WeiXinServerAppList GetWeiXinServerAppList(string accesstoken)
        {
            var jsonstr = HttpUtil.HttpGet(string.Format(AppListUrl, accesstoken), null);
            return JsonConvert.DeserializeObject<WeiXinServerAppList>(jsonstr);
        }

        /// <summary>
        /// 获得企业微信的应用信息
        /// </summary>
        public static QyWeiXinApp GetQyWeiXinApp(string accesstoken, int AppId)
        {
            var jsonstr = HttpUtil.HttpGet(string.Format(QyWxSingleApp, accesstoken, AppId), null);
            return JsonConvert.DeserializeObject<QyWeiXinApp>(jsonstr);
        }
    }
}
