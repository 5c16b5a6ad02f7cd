/*
 * Bundles one app's settings with its access token and message crypto helper. The token comes from
 * the shared WeiXinAccessTokenManager, so every WeiXinApp built with the same corp id and secret
 * gets the same token object. The crypto helper is built from the app token, AES key and corp id.
 */
using ZalvoLio.Frame.WeixinQYH.Model;

namespace ZalvoLio.Frame.WeixinQYH
{
    public class WeiXinApp
    {
        private WeiXinAppInfo m_AppInfo;
        private WeiXinAccessToken m_AccessToken;
        private Tencent.WXBizMsgCrypt m_wxcpt;

        public WeiXinAppInfo AppInfo
        {
            get { return m_AppInfo; }
        }
        public WeiXinAccessToken AccessToken
        {
            get { return m_AccessToken; }
        }

        public Tencent.WXBizMsgCrypt WXBizMsgCrypt
        {
            get { return m_wxcpt; }
        }
        public WeiXinApp(WeiXinAppInfo appinfo)
        {
            m_AppInfo = appinfo;
            m_AccessToken = WeiXinAccessTokenManager.Instance.GetWeiXinAccessToken(appinfo);
            m_wxcpt = new Tencent.WXBizMsgCrypt(appinfo.WeiXinAppToken, appinfo.WeiXinAppEncodingAESKey, appinfo.WeiXinCorID);
        }

    }
}
