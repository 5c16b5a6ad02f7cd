/*
 * Caches a WeChat access token and JS-API ticket, fetching each over HTTP only when its cached
 * value is null or empty. The constructor starts a PollTimer whose ticks go to a
 * BackgroundScheduler built around this instance. DoSchedulerTask clears both cached values, so
 * the next read of either property fetches a fresh one. Reading the ticket first reads
 * Access_Token, so one ticket read can cause two requests.
 */
using System;
using System.Threading;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.Scheduler;

namespace ZalvoLio.Frame.WeixinFWH
{
    public class WeiXinAccessToken : ISchedulerTask, IDisposable
    {
        private const string WeiXinaccess_tokenUrl = @"https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid={0}&secret={1}";
        private const string jsapi_ticketUrl = @"https://api.weixin.qq.com/cgi-bin/ticket/getticket?access_token={0}&type=jsapi";
        /// <summary>
        /// Used as the PollTimer interval: 7,000,000 ms is about 116.7 minutes between clearings.
        /// </summary>
        private const int WeiXinexpireMs = 7000000;
        
        private PollTimer timer;
        private BackgroundScheduler Scheduler;
        /// <summary>
        /// Separate locks let token and ticket reads proceed independently; the ticket getter nests
        /// the token lock inside its own.
        /// </summary>
        private object m_tokenLock = new object();
        private object m_ticketLock = new object();

        private string access_token;
        private string jsapi_ticket;

        private string m_appid;
        private string m_appsecret;

        /// <summary>
        /// 本类初始化
        /// </summary>
        /// <param name="appid">微信开发者ID</param>
        /// <param name="appsecret">微信开发者密码</param>
        public WeiXinAccessToken(string appid, string appsecret)
        {

            this.m_appid = appid;
            this.m_appsecret = appsecret;

            this.Scheduler = new BackgroundScheduler(this);
            this.timer = new PollTimer(WeiXinexpireMs); //创建定时器
            this.timer.StartPolling(new System.Threading.TimerCallback(this.Scheduler.FixTimeWork)); //开启定时执行
        }

        /// <summary>
        /// AppId
        /// </summary>
        public string AppId
        {
            get { return m_appid; }
        }

        /// <summary>
        /// 凭证
        /// </summary>
        public string AppSecret
        {
            get { return m_appsecret; }
        }

        /// <summary>
        /// 获取access_token
        /// </summary>
        public string Access_Token
        {
            get
            {
                lock (m_tokenLock)
                {
                    if (string.IsNullOrEmpty(access_token))
                    {
                        // 获取Access Token
                        var access_tokenReqResult = HttpUtil.HttpGet(string.Format(WeiXinaccess_tokenUrl, AppId, AppSecret), null);
                        // For the body {"access_token":"ABC","expires_in":7200} the group captures
                        // ABC, stopping at the last quote-comma in the text.
                        var tokenRegx = new Regex(@"""access_token"":""(?<token>.*)"",");
                        var tokenMatch = tokenRegx.Match(access_tokenReqResult);
                        if (tokenMatch.Success)
                            access_token = tokenMatch.Groups["token"].Value;
                        else
                        {
                            // On a failed match the body is read as an error object and its errmsg
                            // is thrown; access_token stays empty, so the next read retries the
                            // request.
                            var errObj = JsonConvert.DeserializeObject<WeiXinErrResult>(access_tokenReqResult);
                            throw new Exception("取微信Access_Token失败：" + errObj.errmsg);
                        }
                    }

                    return access_token;
                }
            }
        }

        /// <summary>
        /// 获取JSapi_ticket
        /// </summary>
        public string JSapi_ticket
        {
            get
            {
                lock (m_ticketLock)
                {
                    if (string.IsNullOrEmpty(jsapi_ticket))
                    {
                        // Reading Access_Token here takes m_tokenLock while m_ticketLock is held.
                        var jsapi_ticketReqResult = HttpUtil.HttpGet(string.Format(jsapi_ticketUrl, Access_Token), null);
                        var errObj = JsonConvert.DeserializeObject<WeiXinGetJSapiticketErrResult>(jsapi_ticketReqResult);
                        // A nonzero errcode throws and leaves jsapi_ticket null, so a later read
                        // retries.
                        if (errObj.errcode != 0)
                            throw new Exception("获取JSapi_ticket错误：" + errObj.errmsg);
                        jsapi_ticket = errObj.ticket;
                    }

                    return jsapi_ticket;
                }
            }
        }

        public void DoSchedulerTask()
        {
            // Clearing under the same locks as the getters means a reader sees either the old
            // value or triggers a fresh fetch, never a half-cleared state.
            lock (m_tokenLock)
            {
                access_token = null;
            }
            lock (m_ticketLock)
            {
                jsapi_ticket = null;
            }
        }

        public void Dispose()
        {
            // Stops further clearings; the cached values stay as they are.
            this.timer.StopPolling();
        }
    }

}
