/*
 * Sends CRM messages to WeChat (WeChat Work or a WeChat official account) and builds WeChat-facing
 * URLs, all through a single process-wide instance. The constructor loads the company row once and
 * makes sure its callback base URL ends in a slash; GetWeiXinUrl and getWeiXinLoginUrl build on
 * that base. Per-application WeiXinApp objects are cached by app key in a concurrent map and
 * loaded from the data layer on first use. The address-book app and the enterprise-chat app are
 * built lazily, each under its own lock, from the company's corp id and secrets. The send, group
 * and media methods first check the system configuration switches, then take an access token from
 * the matching app and call the WeChat manager classes. ClearAccessToken reloads the company row,
 * drops both lazy apps and clears the shared token cache, so the next use rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.BaseClass;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Util;
using System.Collections.Concurrent;
using ZalvoLio.Common.Web;
using System.Threading;
using ZalvoLio.Frame.Log;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Frame.WeixinQYH.IMMessage;
using ZalvoLio.Common;
using System.IO;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Frame.Http;
using CrmLogger = ZalvoLio.Frame.Log.CrmLogger;

namespace ZalvoLio.Business.WeiXinManage
{
    /// <summary>
    /// Holds cached apps, one-shot path keys and company settings for the whole process; callers
    /// reach it only through Instance.
    /// </summary>
    public class CRMWeixinAppManager
    {
        /// <summary>
        /// Enterprise-chat app, built on first read of IMApp under m_imlock and set back to null by
        /// ClearAccessToken.
        /// </summary>
        private WeiXinApp m_imApp = null;
        /// <summary>
        /// Address-book app, built on first read of GetAddressBookMenuAccessToken under m_lock and
        /// set back to null by ClearAccessToken.
        /// </summary>
        private WeiXinApp m_bookApp = null;
        /// <summary>
        /// Company settings row; IniWeiXinCompanyInfo replaces the whole object, and the properties
        /// below read it without taking a lock.
        /// </summary>
        private CRMWeiXinCompanyInfo _weixincompanyinfo = null;
        public const char splitChar = '\n';                                                             //微信服务号标签，微信服务号机构，微信服务号用户之间的联合符
        /// <summary>
        /// Created eagerly in the static initializer, so the constructor and its database read run
        /// the first time the type is touched.
        /// </summary>
        private static readonly CRMWeixinAppManager _instance = new CRMWeixinAppManager();
        /// <summary>
        /// Keyed by the exact app key string passed to GetApp; entries stay until ClearAllAppCache
        /// removes them.
        /// </summary>
        private ConcurrentDictionary<string, WeiXinApp> _weixinapplist = new ConcurrentDictionary<string, WeiXinApp>();//微信服务号
        /// <summary>
        /// Maps an MD5 key returned by SavePath to the saved path; GetPath removes the entry it
        /// returns, so each key can be redeemed once.
        /// </summary>
        private ConcurrentDictionary<string, string> _usercheckpath = new ConcurrentDictionary<string, string>();       //用于记录服务器的访问页面地址
        private object m_lock = new object();                                           //企业通讯录资源锁
        private object m_imlock = new object();                                           //企业会话锁
        private WeiXinAppManagerDal _dal = null;             //微信服务号数据操作工具
        /// <summary>
        /// Placeholders are the corp id, the already URL-encoded redirect address, and the state
        /// key returned by SavePath.
        /// </summary>
        private const string conWeiXinOAuthUrl = "https://qy.weixin.qq.com/cgi-bin/loginpage?corp_id={0}&redirect_uri={1}&state={2}&usertype=member";
       
        /// <summary>
        /// The singleton is built once per process. The company row is read in
        /// IniWeiXinCompanyInfo. If that row is missing, _weixincompanyinfo stays null and the
        /// access below throws, which breaks the type initializer.
        /// </summary>
        private CRMWeixinAppManager()
        {
            // The data layer must exist before IniWeiXinCompanyInfo, because that method reads the
            // company row through it.
            this._dal = new WeiXinAppManagerDal();
            this.IniWeiXinCompanyInfo();
            // An empty or blank stored base URL falls back to the web application's absolute path.
            if (string.IsNullOrWhiteSpace(this._weixincompanyinfo.WeiXinCallBackBaseUrl))
            {
                this._weixincompanyinfo.WeiXinCallBackBaseUrl = ResourceRef.GetWebAbsPath();
            }
            if (!this._weixincompanyinfo.WeiXinCallBackBaseUrl.EndsWith("/"))
            {
                this._weixincompanyinfo.WeiXinCallBackBaseUrl += "/";
            }
        }

        /// <summary>
        /// 重新获取微信服务器地址
        /// </summary>
        public void RefreshCallBackUrl()
        {
            // Only the trailing slash is added here; the empty-value fallback used by the
            // constructor and by ClearAccessToken is not applied.
            this._weixincompanyinfo.WeiXinCallBackBaseUrl = _dal.GetWeiXinCallBackBaseUrl();
            if (!this._weixincompanyinfo.WeiXinCallBackBaseUrl.EndsWith("/"))
            {
                this._weixincompanyinfo.WeiXinCallBackBaseUrl += "/";
            }
        }

        /// <summary>
        /// 请求微信回调的CRM基础地址
        /// </summary>
        public string WeiXinCallBackBaseUrl
        {
            get
            {
                return this._weixincompanyinfo.WeiXinCallBackBaseUrl;
            }
        }


        /// <summary>
        /// Comes from the company row; when it is false, IniWeiXinCompanyInfo copies the corp
        /// secret into the address-book secret.
        /// </summary>
        public bool isQyWeiXin
        {
            get
            {
                return this._weixincompanyinfo.isQyWeiXin;
            }
        }

        /// <summary>
        /// 构建请求微信的网站访问页面的URL
        /// </summary>
        /// <param name="AppName">应用站点CODE，即web/</param>
        /// <param name="actioname">程序动作</param>
        /// <param name="controllername">程序控制器，WeiXinCallBack,</param>
        /// <param name="parameter">参数名称</param>
        /// <returns></returns>
        public string GetWeiXinUrl(string AppName, string actioname, string controllername, List<KeyValuePair<string, string>> parameter = null)
        {
            // An empty action returns an empty string rather than a URL. A missing base URL throws
            // instead.
            if (string.IsNullOrEmpty(actioname))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(this._weixincompanyinfo.WeiXinCallBackBaseUrl))
            {
                throw new Exception("无效的CRM访问路径");
            }
            // Leading "~" and "/" characters are stripped so the action does not produce a double
            // slash; "~/Index" becomes "Index".
            actioname = actioname.TrimStart(new char[] { '~', '/' });
            string querystr = string.Empty;
            // Values are URL-encoded but keys are not. Pairs are joined with "&", and "?" is added
            // only when at least one pair exists.
            if (parameter != null && parameter.Count > 0)
            {
                parameter.ForEach(item =>
                {
                    if (!string.IsNullOrEmpty(querystr))
                    {
                        querystr += "&";
                    }
                    querystr += string.Format("{0}={1}", item.Key, System.Web.HttpUtility.UrlEncode(item.Value));
                });
                querystr = "?" + querystr;
            }
            return string.Format("{0}{1}/{2}/{3}/{4}/{5}", this._weixincompanyinfo.WeiXinCallBackBaseUrl, "mp", controllername, actioname, AppName, querystr);
        }

        /// <summary>
        /// 保存访问路径，获取对应密钥用于防止伪造微信访问
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string SavePath(string path)
        {
            // The key is the MD5 of the path plus a fresh GUID, so saving the same path twice
            // gives two different keys.
            string key = StringExt.GetMd5HashCode(string.Format("{0}{1}", path, Guid.NewGuid().ToString()));
            // If the key already exists or the add fails, an exception is thrown; a key is
            // returned only when it was stored.
            if (!this._usercheckpath.ContainsKey(key) && this._usercheckpath.TryAdd(key, path))
            {
                return key;
            }
            throw new Exception("存储访问路径失败!");
        }

        /// <summary>
        /// Looks up a key once: it returns the saved path and removes it, or returns null for an
        /// unknown or already redeemed key.
        /// </summary>
        public string GetPath(string key)
        {
            string path = null;
            if (this._usercheckpath.ContainsKey(key))
            {
                this._usercheckpath.TryRemove(key, out path);
            }
            return path;
        }

        #region 获取应用对应的信息

        /// <summary>
        /// 根据应用编号获取应用对应的信息
        /// </summary>
        /// <param name="appKey"></param>
        /// <returns></returns>
        private CRMWeiXinAppInfo GetAppInfo(string appKey)
        {
            // Only the first returned row is used. Null means the data layer has no row for that
            // key.
            DataTable tb = this._dal.SelectAppInfo(appKey);
            if (tb != null && tb.Rows.Count > 0)
            {
                return new CRMWeiXinAppInfo(tb.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 初始化微信企业信息
        /// </summary>
        private void IniWeiXinCompanyInfo()
        {
            // When no row comes back, the field keeps its previous value, which is null during
            // construction.
            DataTable tb = this._dal.SelectCompanyInfo();
            if (tb != null && tb.Rows.Count > 0)
            {
                this._weixincompanyinfo = new CRMWeiXinCompanyInfo(tb.Rows[0]);
                // With the corp secret copied into the book secret, GetAddressBookMenuAccessToken
                // can still build an app for a non-enterprise account.
                if (!this._weixincompanyinfo.isQyWeiXin)//微信公众号没有通讯录，只存在通讯录功能
                {
                    this._weixincompanyinfo.WeiXinBookSecret = this._weixincompanyinfo.WeiXinCorpSecret;
                }
            }
        }
        #endregion 获取应用对应的信息

        /// <summary>
        /// 单例对象
        /// </summary>
        public static CRMWeixinAppManager Instance
        {
            get
            {
                return _instance;
            }
        }

        #region 微信会话
        /// <summary>
        /// 否开启微信开关，true禁用微信
        /// </summary>
        public bool DisabledWeiXin
        {
            get
            {
                // Read from the system configuration on every access, so a change to the switch
                // applies without touching this object.
                return !SystemConfigManager.Create<SystemConfigInfo>(true).EnabledWeiXin;
            }
        }

        /// <summary>
        /// 是否开启微信的会话功能
        /// </summary>

        public bool EnabledWeiXinIM
        {
            get
            {
                // Controls all enterprise-chat operations below; when it is false they return
                // early, with an empty result or an error message.
                return SystemConfigManager.Create<SystemConfigInfo>(true).EnabledWeiXinIM;
            }
        }

        #endregion 微信会话

        /// <summary>
        /// 获取微信应用对象
        /// </summary>
        /// <param name="AppKey">应用密钥</param>
        /// <returns></returns>
        public WeiXinApp GetApp(string AppKey)
        {
            // On a cache miss the app row is loaded and wrapped; if the add succeeds, the new
            // instance is returned directly.
            if (!this._weixinapplist.ContainsKey(AppKey))
            {
                CRMWeiXinAppInfo data = this.GetAppInfo(AppKey);
                if (null != data)
                {
                    WeiXinApp app = new WeiXinApp(data);
                    // If another caller stored the same key first, the add fails, the app is
                    // logged, and the code falls through to return the cached instance.
                    if (!this._weixinapplist.TryAdd(AppKey, app))
                    {
                        CrmLogger.Write("加入微信应用" + AppKey + "信息失败");
                        CrmLogger.Write(app);
                    }
                    else
                    {
                        return app;
                    }
                }
            }
            if (this._weixinapplist.ContainsKey(AppKey))
            {
                return this._weixinapplist[AppKey];
            }
            // Null when the data layer has no such app. Nothing is cached in that case, so the
            // next call queries again.
            return null;
        }

        /// <summary>
        /// 清除服务应用器端缓存
        /// </summary>
        /// <param name="appkey">应用密钥</param>
        public void ClearAllAppCache(string appkey = null)
        {
            // A null or empty key empties the whole cache; otherwise only that key is removed, and
            // a missing key is ignored.
            if (string.IsNullOrEmpty(appkey))
            {
                this._weixinapplist.Clear();
            }
            else
            {
                WeiXinApp app;
                this._weixinapplist.TryRemove(appkey, out app);
            }
        }


        /// <summary>
        /// 手动刷新AccessToken
        /// </summary>
        public void ClearAccessToken()
        {
            //初始化微信企业信息
            IniWeiXinCompanyInfo();
            // IniWeiXinCompanyInfo may have replaced the settings object, so the same base-URL
            // normalisation as in the constructor runs again.
            if (string.IsNullOrWhiteSpace(this._weixincompanyinfo.WeiXinCallBackBaseUrl))
            {
                this._weixincompanyinfo.WeiXinCallBackBaseUrl = ResourceRef.GetWebAbsPath();
            }
            if (!this._weixincompanyinfo.WeiXinCallBackBaseUrl.EndsWith("/"))
            {
                this._weixincompanyinfo.WeiXinCallBackBaseUrl += "/";
            }

            // The apps are set to null under the same locks their lazy getters use. A getter
            // running at the same time therefore either finishes with the old app or builds a new
            // one afterwards.
            lock (this.m_lock)
            {
                Interlocked.Exchange(ref m_bookApp, null);
            }
            lock (m_imlock)
            {
                Interlocked.Exchange(ref m_imApp, null);
            }
            //清楚应用在缓存中保存的AccessToken
            WeiXinAccessTokenManager.Instance.ClearAllAceessToken();
        }


        /// <summary>
        /// 获取企业通讯录的AccessToken
        /// </summary>
        public WeiXinAccessToken GetAddressBookMenuAccessToken
        {
            get
            {
                // The check and the build both happen inside m_lock, so concurrent first callers
                // build only one address-book app.
                lock (this.m_lock)
                {
                    if (m_bookApp == null)
                    {

                        // Both the corp id and the address-book secret are required; a blank value
                        // throws before any app is created.
                        if (string.IsNullOrWhiteSpace(this._weixincompanyinfo.WeiXinCorpId)
                            || string.IsNullOrWhiteSpace(this._weixincompanyinfo.WeiXinBookSecret))
                        {
                            throw new Exception("获取CorpID和Secret失败，请检查是否初始化企业信息。");
                        }
                        WeiXinApp bookApp = new WeiXinApp(new WeiXinAppInfo()
                        {
                            WeiXinCorID = this._weixincompanyinfo.WeiXinCorpId,
                            WeiXinAppSecret = this._weixincompanyinfo.WeiXinBookSecret
                        });
                        Interlocked.Exchange(ref m_bookApp, bookApp);
                    }
                    // Gives the token of the cached app rather than the app itself; the next read
                    // after ClearAccessToken builds a fresh app.
                    return m_bookApp.AccessToken;
                }
            }
        }



        /// <summary>
        /// 发送图文消息到微信应用
        /// </summary>
        /// <param name="appkey">应用密钥</param>
        /// <param name="touser">接收人</param>
        /// <param name="title">标题</param>
        /// <param name="messagecontent">消息内容</param>
        /// <param name="content_source_url">跳转链接</param>
        /// <param name="picurl">图片链接</param>
        public void SendAppNewsMessage(string appkey
            , List<string> touser
            , string title
            , string messagecontent
            , string content_source_url
            , string picurl = null)
        {
            // Returns silently when WeChat is disabled or the app key is unknown. Only an error
            // code from WeChat is thrown.
            if (this.DisabledWeiXin)
            {
                return;
            }
            WeiXinApp app = this.GetApp(appkey);
            if (app == null)
            {
                return;
            }
            WeiXinSendNewsMessage sendMessage = new WeiXinSendNewsMessage();
            sendMessage.agentid = app.AppInfo.WeiXinAppID;
            // Receivers are joined with "|", so ["a","b"] becomes "a|b".
            sendMessage.touser = string.Join("|", touser);
            sendMessage.news = new WeiXinSendNewsArticle();
            sendMessage.news.articles = new List<WeiXinSendNewsArticleItem>() {
                new WeiXinSendNewsArticleItem()
                {
                    title = title,
                    description = messagecontent,
                    url = content_source_url,
                    picurl = picurl
                }
            };
            WeiXinSendMessageErrResult result = WeiXinAppMessageManager.SendMessage(app.AccessToken.Access_Token, sendMessage);
            // A non-zero error code is turned into readable text through the error-code map and
            // thrown as an exception.
            if (result.errcode != 0)
            {
                throw new Exception("发送消息发生错误：" + WeiXinErrCodeMessageMap.getErrMsg(result.errcode));
            }
        }

        /// <summary>
        /// 生成微信消息的跳转链接
        /// </summary>
        /// <param name="pagepath">设置提醒微信消息跳转页面根路径！</param>
        /// <param name="parameter">链接参数</param>
        /// <returns>带参数的跳转链接</returns>
        protected string MakeWeiXinNewsSourceUrl(string pagepath, List<KeyValuePair<string, string>> parameter = null)
        {
            // The page path is returned unchanged when it is empty or no parameter list is given.
            if (string.IsNullOrEmpty(pagepath) || parameter == null)
            {
                return pagepath;
            }
            string querystr = string.Empty;
            // Values are encoded with HttpUtility.UrlEncode, which turns a space into "+".
            parameter.ForEach(item =>
            {
                if (!string.IsNullOrEmpty(querystr))
                {
                    querystr += "&";
                }
                querystr += string.Format("{0}={1}", item.Key, System.Web.HttpUtility.UrlEncode(item.Value));
            });
            querystr = "?" + querystr;
            if (pagepath.EndsWith("/"))
            {
                return pagepath + string.Format("{0}", querystr);
            }
            return pagepath + string.Format("/{0}", querystr);
        }

        /// <summary>
        /// 发送消息到微信
        /// </summary>
        /// <param name="info"></param>
        public List<string> SendAppGraphicMessage(CRMWeiXinNewsInfo info)
        {
            // Unlike SendAppNewsMessage, a WeChat error code is returned in the list rather than
            // thrown. An empty list means the message was sent or was skipped by one of the early
            // checks.
            List<string> errors = new List<string>();
            if (this.DisabledWeiXin)
            {
                return errors;
            }
            // A missing info object or an empty receiver list sends nothing and returns an empty
            // list.
            if (null == info || info.toUser == null || info.toUser.Count == 0)
            {
                return errors;
            }
            WeiXinApp app = this.GetApp(info.AppKey);
            if (app == null)
            {
                return errors;
            }
            WeiXinSendNewsMessage sendMessage = new WeiXinSendNewsMessage();
            sendMessage.agentid = app.AppInfo.WeiXinAppID;
            sendMessage.touser = string.Join("|", info.toUser);
            sendMessage.news = new WeiXinSendNewsArticle();
            sendMessage.news.articles = new List<WeiXinSendNewsArticleItem>() {
                new WeiXinSendNewsArticleItem()
                {
                    // The jump link is the page path with its parameters appended by
                    // MakeWeiXinNewsSourceUrl.
                    title = info.Title,
                    description = info.messagecontent,
                    url = this.MakeWeiXinNewsSourceUrl(info.JumpPageUrl, info.Parameter),
                    picurl = info.picurl
                }
            };
            WeiXinSendMessageErrResult result = WeiXinAppMessageManager.SendMessage(app.AccessToken.Access_Token, sendMessage);
            if (result.errcode != 0)
            {
                errors.Add("发送微信消息发生错误：<br/>" + WeiXinErrCodeMessageMap.getErrMsg(result.errcode));
            }
            return errors;
        }

        /// <summary>
        /// 发送微信文本消息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public List<string> SendAppTextMessage(CRMWeiXinTextInfo info)
        {
            List<string> errors = new List<string>();
            // Like the news sender, a disabled switch gives an empty list and nothing is sent.
            if (this.DisabledWeiXin)
            {
                return errors;
            }
            if (null == info || info.toUser == null || info.toUser.Count == 0)
            {
                return errors;
            }
            WeiXinApp app = this.GetApp(info.AppKey);
            if (app == null)
            {
                return errors;
            }
            // A text message carries only the content string; the receivers and the agent id are
            // set the same way as for news messages.
            WeiXinSendTextMessage sendMessage = new WeiXinSendTextMessage();
            sendMessage.agentid = app.AppInfo.WeiXinAppID;
            sendMessage.touser = string.Join("|", info.toUser);
            sendMessage.text = new WeiXinSendTextItem();
            sendMessage.text.content = info.messagecontent;
            WeiXinSendMessageErrResult result = WeiXinAppMessageManager.SendMessage(app.AccessToken.Access_Token, sendMessage);
            if (result.errcode != 0)
            {
                // A failure adds one mapped error line to the list; an exception thrown while
                // getting the app or token still propagates to the caller.
                errors.Add("发送微信消息发生错误：<br/>"+WeiXinErrCodeMessageMap.getErrMsg(result.errcode));
            }
            return errors;
        }

        /// <summary>
        /// 构建微信登陆页面
        /// </summary>
        /// <param name="redirect_uri">登陆成功后的跳转链接，通过URL参数返回用户信息！</param>
        /// <param name="state">用于防止微信跳转链接伪造(防止伪造微信企业号的登陆)</param>
        /// <returns></returns>
        public string getWeiXinLoginUrl(string redirect_uri, out string state)
        {
            // The state stays null whenever no login URL is built.
            state = null;
            if (string.IsNullOrEmpty(redirect_uri))
            {
                return null;
            }
            string encodeurl = System.Web.HttpUtility.UrlEncode(redirect_uri.Replace("~/", this.WeiXinCallBackBaseUrl).ToLower());
            // The encoded redirect is stored, and its key is used as the state; a later
            // GetPath(state) returns the redirect once.
            state = this.SavePath(encodeurl);
            return string.Format(conWeiXinOAuthUrl, this._weixincompanyinfo.WeiXinCorpId, encodeurl, state);
        }

        #region 企业会话

        /// <summary>
        /// 获取企业会话应用
        /// </summary>
        public WeiXinApp IMApp
        {
            get
            {
                // Same lazy pattern as the address-book app, but built from the chat secret, AES
                // key and token.
                lock (this.m_imlock)
                {
                    if (m_imApp == null)
                    {
                        if (string.IsNullOrWhiteSpace(this._weixincompanyinfo.WeiXinCorpId)
                            || string.IsNullOrWhiteSpace(this._weixincompanyinfo.WeiXinImSecret))
                        {
                            throw new Exception("获取企业会话CorpID和Secret失败，请检查是否初始化企业信息。");
                        }
                        WeiXinApp imApp = new WeiXinApp(new WeiXinAppInfo()
                        {
                            WeiXinCorID = this._weixincompanyinfo.WeiXinCorpId,
                            WeiXinAppSecret = this._weixincompanyinfo.WeiXinImSecret,
                            WeiXinAppEncodingAESKey = this._weixincompanyinfo.WeiXinImEncodingAESKey,
                            WeiXinAppToken = this._weixincompanyinfo.WeiXinImToken
                        });
                        Interlocked.Exchange(ref m_imApp, imApp);
                    }
                    return m_imApp;
                }
            }
        }

        /// <summary>
        /// 发送消息到微信企业会话
        /// </summary>
        /// <param name="msg"></param>
        public bool SendMessageToWX(Model.CrmImMessageInfo msg, out string ErrMsg)  
        {
            // Any exception thrown by a sender becomes false with a message that includes the
            // receiver name. A message type not listed below sends nothing and returns true.
            ErrMsg = "";
            try
            {
                // The global switch is checked before the chat switch, so a disabled WeChat
                // reports that reason first.
                if (DisabledWeiXin)
                {
                    ErrMsg = "禁用微信,不能发送消息";
                    return false;
                }
                if (!EnabledWeiXinIM)
                {
                    ErrMsg = "企业会话没有开启,不能发送消息";
                    return false;
                }
                switch (msg.IMMessageType)
                {
                    case IMMessageType.TxtMessage:
                        SendMessageToWX_TxtMessage(msg);
                        break;
                    case IMMessageType.ImageMessage:
                        SendMessageToWX_ImgMessage(msg);
                        break;
                    case IMMessageType.FileMessage:
                        SendMessageToWX_FileMessage(msg);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                ErrMsg = string.Format("给{0}发送微信消息发生错误：{1}", msg.ReceiverName, e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发送文本消息到微信企业会话
        /// </summary>
        /// <param name="msg"></param>
        public void SendMessageToWX_TxtMessage(CrmImMessageInfo msg)
        {
            WeiXinIMSendMessageText weiXinIMSendMessageText = new WeiXinIMSendMessageText();

            // A single chat is addressed to ReceiverTypeID and any other chat type to GroupId. The
            // type string is the enum name, such as "single".
            string receiverId = msg.ChatType == ChatType.single ? msg.ReceiverTypeID : msg.GroupId;

            weiXinIMSendMessageText.receiver = new WeiXinIMSendMessageChatReceiver()
            {
                id = receiverId,
                type = msg.ChatType.ToString()
            };
            // The message type is set through Utility.SetValueByRef, using the member name
            // "msgtype".
            Utility.SetValueByRef(weiXinIMSendMessageText, "msgtype", "text");
            weiXinIMSendMessageText.sender = msg.SenderTypeID;
            weiXinIMSendMessageText.text = new WeiXinIMSendMessageTextItem()
            {
                content = msg.Content
            };
            WeiXinErrResult result = WeiXinIMManager.WeiXinImSendMessage(IMApp.AccessToken.Access_Token, weiXinIMSendMessageText);
            if (result.errcode != 0)
            {
                // Failures are raised as exceptions so that SendMessageToWX can turn them into its
                // ErrMsg text.
                throw new Exception(result.errmsg);
            }
        }

        /// <summary>
        /// 发送文件消息到微信
        /// </summary>
        /// <param name="msg"></param>
        public void SendMessageToWX_FileMessage(CrmImMessageInfo msg)
        {
            WeiXinIMSendMessageFile weiXinIMSendMessageFile = new WeiXinIMSendMessageFile();

            string receiverId = msg.ChatType == ChatType.single ? msg.ReceiverTypeID : msg.GroupId;

            weiXinIMSendMessageFile.receiver = new WeiXinIMSendMessageChatReceiver()
            {
                id = receiverId,
                type = msg.ChatType.ToString()
            };
            Utility.SetValueByRef(weiXinIMSendMessageFile, "msgtype", "file");
            weiXinIMSendMessageFile.sender = msg.SenderTypeID;
            // Content holds an XML-serialised CrmImFileMsgInfo; only its MediaId is sent, so the
            // file must already be uploaded to WeChat.
            CrmImFileMsgInfo crmImFileMsgInfo = ZalvoLio.Frame.Common.XmlSerializerHelper<CrmImFileMsgInfo>.Get(msg.Content);
            weiXinIMSendMessageFile.file = new WeiXinIMSendMessageFileItem()
            {
                media_id = crmImFileMsgInfo.MediaId
            };
            WeiXinErrResult result = WeiXinIMManager.WeiXinImSendMessage(IMApp.AccessToken.Access_Token, weiXinIMSendMessageFile);
            if (result.errcode != 0)
            {
                throw new Exception(result.errmsg);
            }
        }

        /// <summary>
        /// 发送图片消息到微信
        /// </summary>
        /// <param name="msg"></param>
        public void SendMessageToWX_ImgMessage(CrmImMessageInfo msg)
        {
            WeiXinIMSendMessageImage weiXinIMSendMessageImage = new WeiXinIMSendMessageImage();
            string receiverId = msg.ChatType == ChatType.single ? msg.ReceiverTypeID : msg.GroupId;
            weiXinIMSendMessageImage.receiver = new WeiXinIMSendMessageChatReceiver()
            {
                id = receiverId,
                type = msg.ChatType.ToString()
            };
            Utility.SetValueByRef(weiXinIMSendMessageImage, "msgtype", "image");
            weiXinIMSendMessageImage.sender = msg.SenderTypeID;
            // An image is sent the same way as a file: the content is deserialised, and only the
            // media id of an already uploaded item is forwarded.
            CrmImFileMsgInfo crmImFileMsgInfo = ZalvoLio.Frame.Common.XmlSerializerHelper<CrmImFileMsgInfo>.Get(msg.Content);
            weiXinIMSendMessageImage.image = new WeiXinIMSendMessageImageItem()
            {
                media_id = crmImFileMsgInfo.MediaId
            };
            WeiXinErrResult result = WeiXinIMManager.WeiXinImSendMessage(IMApp.AccessToken.Access_Token, weiXinIMSendMessageImage);
            if (result.errcode != 0)
            {
                throw new Exception(result.errmsg);
            }
        }

        /// <summary>
        /// 创建企业会话群
        /// </summary>
        /// <param name="msg"></param>
        public List<string> CreateGroup(WeiXinIMSendMessageCreateChat msg)
        {
            // The returned list holds reasons for failure. An empty list also comes back when
            // enterprise chat is switched off.
            List<string> Errmsgs = new List<string>();
            if (!EnabledWeiXinIM)
            {
                return Errmsgs;
            }
            //1.使用企业会话，检查所有成员是否是企业成员。
            List<string> uids = new List<string>();
            // Each member is checked with a separate address-book lookup; members WeChat does not
            // return are dropped from msg.userlist in place.
            if (msg.userlist != null)
            {
                foreach (string uid in msg.userlist)
                {
                    if (WeiXinUserManager.getSingleUser(IMApp.AccessToken.Access_Token, uid).errcode == 0)
                        uids.Add(uid);
                }

                msg.userlist = uids;
            }

            //2.检查会话发起者是否存在企业通讯录 
            if (WeiXinUserManager.getSingleUser(IMApp.AccessToken.Access_Token, msg.owner).errcode != 0)
            {
                Errmsgs.Add("您的信息没有同步到微信企业号，不能创建微信企业号群聊会话");
                return Errmsgs;
            }
            //3.重复userid补足成3个  
            if (msg.userlist == null || msg.userlist.Count == 0)
            {
                Errmsgs.Add("群聊成员没有同步到微信企业号，不能创建微信企业号群聊会话");
                return Errmsgs;
            }
            // Short lists are padded to three by repeating the first id; ["a","b"] becomes
            // ["a","b","a"] on the caller's object.
            if (msg.userlist.Count < 3)
            {
                for (int i = 0, j = (3 - msg.userlist.Count); i < j; i++)
                {
                    msg.userlist.Add(msg.userlist[0]);
                }
            }

            //4.提交会话创建
            WeiXinErrResult result = WeiXinIMManager.WeiXinImCreateChat(IMApp.AccessToken.Access_Token, msg);
            if (result.errcode != 0)
            {
                Errmsgs.Add(result.errmsg);
            }
            return Errmsgs;
        }

        /// <summary>
        /// 修改企业会话
        /// </summary>
        /// <param name="msg"></param>
        public List<string> UpdateGroup(WeiXinIMSendMessageUpdateChat msg)
        {
            List<string> Errmsgs = new List<string>();
            if (!EnabledWeiXinIM)
            {
                return Errmsgs;
            }
            //1.检查群ID是否存在
            WeiXinErrResult chatinfoResult = WeiXinIMManager.WeiXinImGetChat(IMApp.AccessToken.Access_Token, msg.chatid);
            // If the chat cannot be read, an empty list is returned, just as on success, and no
            // update is sent.
            if (chatinfoResult.errcode != 0)
            {
                return Errmsgs;
            }
            //2.使用企业会话，检查所有成员是否是企业成员。
            if (msg.add_user_list != null)
            {
                List<string> uids = new List<string>();
                foreach (string uid in msg.add_user_list)
                {
                    if (WeiXinUserManager.getSingleUser(IMApp.AccessToken.Access_Token, uid).errcode == 0)
                        uids.Add(uid);
                }
                msg.add_user_list = uids;
            }
            //3.使用企业会话，检查要是否是企业成员。
            if (msg.del_user_list != null)
            {
                List<string> uids = new List<string>();
                foreach (string uid in msg.del_user_list)
                {
                    if (WeiXinUserManager.getSingleUser(IMApp.AccessToken.Access_Token, uid).errcode == 0)
                        uids.Add(uid);
                }
                msg.del_user_list = uids;
            }

            //4.提交会话修改
            WeiXinErrResult result = WeiXinIMManager.WeiXinImUpdateChat(IMApp.AccessToken.Access_Token, msg);
            if (result.errcode != 0)
            {
                Errmsgs.Add(result.errmsg);
            }
            return Errmsgs;
        }

        /// <summary>
        /// 退出群组
        /// </summary>
        /// <param name="msg"></param>
        public List<string> QuitGroup(WeiXinIMSendMessageQuitChat msg)
        {
            List<string> Errmsgs = new List<string>();
            if (!EnabledWeiXinIM)
            {
                return Errmsgs;
            }

            //1.检查群ID是否存在
            WeiXinErrResult chatinfoResult = WeiXinIMManager.WeiXinImGetChat(IMApp.AccessToken.Access_Token, msg.chatid);
            // A chat that cannot be read or an operator not found in the address book ends the
            // call with an empty list and no quit request.
            if (chatinfoResult.errcode != 0)
            {
                return Errmsgs;
            }

            //2.检查退群员是否存在企业
            WeiXinUserResult opUser = WeiXinUserManager.getSingleUser(IMApp.AccessToken.Access_Token, msg.op_user);
            if (opUser.errcode != 0)
            {
                return Errmsgs;
            }

            //3.修改会话
            WeiXinErrResult result = WeiXinIMManager.WeiXinImQuitChat(IMApp.AccessToken.Access_Token, msg);
            if (result.errcode != 0)
            {
                Errmsgs.Add(result.errmsg);
            }
            return Errmsgs;
        }

        #endregion 企业会话

        #region 临时素材

        /// <summary>
        /// 从微信服务器上下载临时素材，并保存到本地临时目录
        /// </summary>
        /// <param name="mediaid">微信服务器素材ID</param>
        /// <param name="RFileName">返回保存到服务器的文件原始文件名</param>
        /// <returns>返回文件本地路径</returns>
        public string DownTemporaryMaterial(string mediaid, out string RFileName)
        {
            // With enterprise chat off, both the returned path and the file name are empty
            // strings.
            if (!EnabledWeiXinIM)
            {
                RFileName = "";
                return "";
            }

            string locFileName;
            string uploadDir = "";
            // The helper gives a local directory for writing and, through uploadDir, the base used
            // in the returned path. The file is downloaded into locDir, and the returned path
            // joins uploadDir with the downloaded file name.
            string locDir = WebUtility.createUploadFileDir(false, out uploadDir);
            WeiXinMaterialManager.DownTemporaryMaterial(IMApp.AccessToken.Access_Token, mediaid, locDir, out locFileName);
            RFileName = locFileName;
            return Path.Combine(uploadDir, locFileName);
        }

        /// <summary>
        /// 上传文件素材到微信服务器
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileSteam"></param>
        /// <returns>返回上传素材在微信服务器的素材ID</returns>
        public WeiXinUploadTemporaryFileResult UpLoadTemporaryMaterial(string fileName, Stream fileSteam)
        {
            if (!EnabledWeiXinIM)
            {
                return null;
            }
            // The extension is matched against this list to choose between an image upload and a
            // file upload; everything else is sent as a file.
            List<string> picExts = new List<string> { "gif", "png", "jpge", "jpg", "bmp" };
            WeiXinMaterialType mateType;
            string fileExt = Path.GetExtension(fileName);
            // A file name without an extension returns null before any configuration is read.
            if (string.IsNullOrWhiteSpace(fileExt))
            {
                return null;
            }
            fileExt=fileExt.TrimStart(new char[] { '.' });

            AnnexConfigInfo annexconfig = SystemConfigManager.Create<AnnexConfigInfo>(true);

            //先做检查
            if (!System.Text.RegularExpressions.Regex.Split(annexconfig.UploadFileExtType.ToLower(), "[^a-z0-9]+").Contains(fileExt.ToLower()))
            {
                return null;
            }
            // A stream longer than the configured maximum size returns null without uploading.
            if (annexconfig.UploadFileMaxSize < fileSteam.Length)
            {
                return null;
            }

            fileExt = fileExt.TrimStart(new char[] { '.' });
            if (picExts.Contains(fileExt.ToLower()))
            {
                mateType = WeiXinMaterialType.image;
            }
            else
            {
                mateType = WeiXinMaterialType.file;
            }
            // The stream is rewound and read into a buffer sized to its Length, so it must support
            // Length and Position.
            byte[] btSlice = new byte[fileSteam.Length];
            fileSteam.Position = 0;
            fileSteam.Read(btSlice, 0, btSlice.Length);
            // The bytes are wrapped with the original file name and the name "media" before being
            // uploaded with the enterprise-chat token.
            HttpUploadingFile file = new HttpUploadingFile(btSlice, fileName, "media");
            return WeiXinMaterialManager.UploadTemporaryFile(IMApp.AccessToken.Access_Token, mateType, file);
        }

        #endregion 临时素材

        /// <summary>
        /// Any exception, including a missing corp id or book secret from the token getter, yields
        /// false, just as a non-zero lookup code does.
        /// </summary>
        public bool IsExistQYHContact(string userId)
        {
            try
            {
                if (WeiXinUserManager.getSingleUser(GetAddressBookMenuAccessToken.Access_Token
                    , userId).errcode == 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
