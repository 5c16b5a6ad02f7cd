/*
 * Keeps one app's access token and JS-API ticket in memory and fetches each lazily on first read.
 * An hourly timer runs DoSchedulerTask, which nulls both fields so that the next read fetches
 * fresh values. A nested checker also probes the app-info API with the current token every minute,
 * and calls the same reset when the token is reported invalid. The ticket is fetched with the
 * access token, so one ticket read can trigger both requests. Dispose stops both timers.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.Scheduler;
using ZalvoLio.Frame.WeixinQYH.Model;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 微信访问令牌自动刷新
    /// </summary>
    public class WeiXinAccessTokenAutoRefresh : ISchedulerTask, IDisposable,IWeiXinAccessTokenReader
    {
        /// <summary>
        /// 令牌失效的间隔
        /// </summary>
        const Int32 WeiXinexpireMs = 3600*1000;
        PollTimer timer;
        BackgroundScheduler Scheduler;
        /// <summary>
        /// m_lockobj guards access_token and m_lockobj2 guards jsapi_ticket. The ticket getter
        /// holds m_lockobj2 and then takes m_lockobj through Access_Token, so any code needing both
        /// locks should take them in that order.
        /// </summary>
        object m_lockobj;
        object m_lockobj2;
        private String access_token;
        private String jsapi_ticket;
        private WeiXinAccessTokenAutoRefresh.CheckAccessTokenIsValidate CheckValidate;
        private WeiXinAppInfo m_appinfo;

        public WeiXinAccessTokenAutoRefresh(WeiXinAppInfo appinfo)
        {
            m_lockobj = new object();
            m_lockobj2 = new object();
            m_appinfo = appinfo;
            Scheduler = new BackgroundScheduler(this);
            timer = new PollTimer(WeiXinexpireMs);
            timer.StartPolling(Scheduler.FixTimeWork);
            CheckValidate = new WeiXinAccessTokenAutoRefresh.CheckAccessTokenIsValidate(this);
        }

        String Access_Token
        {
            get
            {
                lock (m_lockobj)
                {
                    // A null or empty value makes this read fetch a new token while holding the
                    // lock, so concurrent readers wait instead of fetching twice. This happens at
                    // start-up, after a reset, or when the last request returned nothing.
                    if (String.IsNullOrEmpty(access_token))
                    {
                        String newtoken = WeiXinRequestAccessToken.GetWeiXinAccessToken(m_appinfo.WeiXinCorID, m_appinfo.WeiXinAppSecret);
                        System.Threading.Interlocked.Exchange<String>(ref access_token, newtoken);
                    }
                    return access_token;
                }
            }
        }  

        String JSapi_ticket
        {
            get
            {
                lock (m_lockobj2)
                {
                    if (String.IsNullOrEmpty(jsapi_ticket))
                    {
                        // The ticket request needs the access token, so this may first fetch the
                        // token under m_lockobj while m_lockobj2 is still held.
                        String newtoken = WeiXinRequestAccessToken.GetJsapiticket(Access_Token);
                        System.Threading.Interlocked.Exchange<String>(ref jsapi_ticket, newtoken);
                    }
                    return jsapi_ticket;
                }
            }
        }  

        /// <summary>
        /// Clears both values under their own locks, one after the other and never nested. Nothing
        /// is fetched here; the next getter call does that.
        /// </summary>
        public void DoSchedulerTask()
        {
            lock (m_lockobj)
            {
                access_token = null;
            }
            lock (m_lockobj2)
            {
                jsapi_ticket = null;
            }
        }

        public void Dispose()
        {
            timer.StopPolling();
            CheckValidate.Dispose();
        }

        /// <summary>
        /// The key argument is not used; this instance returns the token of the app it was built
        /// with.
        /// </summary>
        public string GetWeiXinAccessToken(string Key)
        {
            return Access_Token;
        }

        public string GetJsapiTicket(string Key)
        {
            return JSapi_ticket;
        }

        class CheckAccessTokenIsValidate : ISchedulerTask, IDisposable
        {
            const Int32 CheckedAccessToken = 60 * 1000;
            WeiXinAccessTokenAutoRefresh parent;
            PollTimer timer;
            BackgroundScheduler Scheduler;

            public CheckAccessTokenIsValidate(WeiXinAccessTokenAutoRefresh p)
            {
                parent=p;
                Scheduler = new BackgroundScheduler(this);
                timer = new PollTimer(CheckedAccessToken);
                timer.StartPolling(Scheduler.FixTimeWork);
            }
            public void DoSchedulerTask()
            {
                // Until a token has been fetched there is nothing to check, and returning here
                // keeps the checker from causing the first fetch itself.
                if (parent.access_token == null)
                    return;

                // Request or parse failures are caught below and only logged, so the cached values
                // stay and the next minute's check tries again.
                try
                {
                    // Non-enterprise apps are probed with the agent list call, and enterprise apps
                    // with the single-agent call using WeiXinAppID. Only an errcode of
                    // invalidtoken or invalidpricate resets the cache.
                    if (!parent.m_appinfo.isQyWeiXin)
                    {
                        WeiXinServerAppList applist = WeiXinAppManager.GetWeiXinServerAppList(parent.Access_Token);
                        if (applist.errcode == (int)WeiXinErrorTyp.invalidtoken
                            || applist.errcode == (int)WeiXinErrorTyp.invalidpricate
                            )
                        {
                            parent.DoSchedulerTask();
                            CrmLogger.Write("检测到微信访问令牌失效，重新获取！");
                        }
                    }
                    else
                    {
                        QyWeiXinApp qyapplist = WeiXinAppManager.GetQyWeiXinApp(parent.Access_Token, parent.m_appinfo.WeiXinAppID);
                        if (qyapplist.errcode == (int)WeiXinErrorTyp.invalidtoken
                            || qyapplist.errcode == (int)WeiXinErrorTyp.invalidpricate
                            )
                        {
                            parent.DoSchedulerTask();
                            CrmLogger.Write("检测到微信访问令牌失效，重新获取！");
                        }
                    }
                }
                catch (Exception ex)
                {
                    ZalvoLio.Frame.Log.CrmLogger.Write("检测微信访问令牌是否有效发生错误：" + ex.Message);
                }
            }

            public void Dispose()
            {
                timer.StopPolling();
                parent = null;
            }
        }

    }
}
