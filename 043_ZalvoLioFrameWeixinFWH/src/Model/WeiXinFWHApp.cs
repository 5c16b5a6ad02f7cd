/*
 * WeiXinFWHApp holds one service account's fixed credentials: app ID, app secret, message token
 * and EncodingAESKey. It builds the two helpers that other code reaches through it.
 * WeiXinAccessToken is built from the app ID and secret, and WXBizMsgCrypt is built from the
 * token, the AES key and the app ID. Every property is read-only, so a new instance is needed to
 * change any credential.
 */
using Tencent;

namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 服务号主对象
    /// </summary>
    public class WeiXinFWHApp
    {
        private WeiXinAccessToken m_AccessToken;
        /// <summary>
        /// AccessToken
        /// </summary>
        public WeiXinAccessToken AccessToken { get { return m_AccessToken; } }

        private string m_WeiXinAppEncodingAESKey;
        public string WeiXinAppEncodingAESKey { get { return m_WeiXinAppEncodingAESKey; } }

        private string m_WeiXinAppToken;
        public string WeiXinAppToken { get { return m_WeiXinAppToken; } }

        private string m_WeiXinAppSecret;
        public string WeiXinAppSecret { get { return m_WeiXinAppSecret; } }
        private string m_WeiXinAppID;
        public string WeiXinAppID { get { return m_WeiXinAppID; } }

        /// <summary>
        /// This helper is built once in the constructor and is then shared by every caller of this
        /// instance.
        /// </summary>
        private WXBizMsgCrypt m_wxcpt;
        /// <summary>
        /// 微信消息加解密组件
        /// </summary>
        public WXBizMsgCrypt WXBizMsgCrypt { get { return m_wxcpt; } }

        /// <summary>
        /// Nothing here checks the arguments, so null or empty values are stored and passed on to
        /// both helpers as they are.
        /// </summary>
        public WeiXinFWHApp(string AppID, string AppSecret, string WeiXinAppEncodingAESKey, string WeiXinAppToken)
        {
            this.m_WeiXinAppSecret = AppSecret;
            this.m_WeiXinAppID = AppID;
            this.m_WeiXinAppEncodingAESKey = WeiXinAppEncodingAESKey;
            this.m_WeiXinAppToken = WeiXinAppToken;

            // This is built before m_wxcpt, but neither helper depends on the other, so the two
            // lines could be swapped.
            m_AccessToken = new WeiXinAccessToken(AppID, this.m_WeiXinAppSecret);
            // This reads the fields that were assigned above, so those assignments must stay
            // before this line.
            m_wxcpt = new WXBizMsgCrypt(this.m_WeiXinAppToken, this.m_WeiXinAppEncodingAESKey, this.m_WeiXinAppID);
        }
    }
}
