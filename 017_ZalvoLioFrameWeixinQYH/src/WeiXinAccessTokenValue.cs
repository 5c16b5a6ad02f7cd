/*
 * Gives callers the access token and jsapi_ticket of one corp app by asking a reader under a key
 * built from the corp ID and secret. The reader is either the one set on the app info, or a
 * WeiXinAccessTokenAutoRefresh that this object creates, owns and stops in Dispose.
 */
using System;
using ZalvoLio.Frame.WeixinQYH.Model;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 一个企业应用（CorpID + Secret）的访问令牌与 jsapi_ticket。
    /// 值由应用设置里的 WeiXinAccessTokenReader 提供（如从数据库读），未设置时由本进程自动获取并定时刷新。
    /// </summary>
    public class WeiXinAccessToken : IDisposable
    {
        private readonly string m_key;
        private readonly string m_corpid;
        private readonly IWeiXinAccessTokenReader m_reader;
        private readonly WeiXinAccessTokenAutoRefresh m_autoRefresh;

        public WeiXinAccessToken(WeiXinAppInfo appinfo)
        {
            if (appinfo == null)
                throw new ArgumentNullException("appinfo");
            m_corpid = appinfo.WeiXinCorID;
            // The same key is passed on every reader call, so values are looked up per CorpID and
            // Secret pair.
            m_key = WeiXinAccessTokenManager.GetAccessTokenKey(appinfo.WeiXinCorID, appinfo.WeiXinAppSecret);
            if (appinfo.WeiXinAccessTokenReader != null)
            {
                m_reader = appinfo.WeiXinAccessTokenReader;
            }
            else
            {
                m_autoRefresh = new WeiXinAccessTokenAutoRefresh(appinfo);
                m_reader = m_autoRefresh;
            }
        }

        /// <summary>
        /// 企业ID
        /// </summary>
        public string CorpId
        {
            get { return m_corpid; }
        }

        /// <summary>
        /// 访问令牌
        /// </summary>
        public string Access_Token
        {
            // Each read goes straight to the reader; nothing is cached in this object.
            get { return m_reader.GetWeiXinAccessToken(m_key); }
        }

        /// <summary>
        /// JS-SDK 的 jsapi_ticket
        /// </summary>
        public string JSapi_ticket
        {
            get { return m_reader.GetJsapiTicket(m_key); }
        }

        /// <summary>
        /// 停止自动刷新
        /// </summary>
        public void Dispose()
        {
            // Only an auto refresher created in the constructor is disposed; a reader supplied on
            // the app info is left to its owner.
            if (m_autoRefresh != null)
                m_autoRefresh.Dispose();
        }
    }
}
