/*
 * Static wrappers for the WeChat customer-service API: service accounts, avatars, online status,
 * outgoing messages, sessions and chat records. Each method makes one HTTP call to
 * api.weixin.qq.com and returns the JSON reply deserialized into a model type. POST methods share
 * one sequence: build a body object, serialize it with null properties left out, copy the UTF-8
 * bytes into a MemoryStream rewound to position 0, send it through HttpUtil.HttpPost, then
 * deserialize the reply. GET methods only fill in the URL template and deserialize. No state is
 * kept between calls, and no method checks the reply for an error itself, so error details reach
 * the caller only inside the returned object.
 */
using System;
using System.IO;
using System.Text;
using ZalvoLio.Frame.WeixinFWH.Model;
using ZalvoLio.Frame.Http;
using Newtonsoft.Json;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 微信客服管理
    /// </summary>
    public class WeiXinKFManager
    {
        /// <summary>
        /// URL templates for the account endpoints; {0} is always the access token, and where a {1}
        /// exists it takes the full service account name.
        /// </summary>
        const string conAddKF = "https://api.weixin.qq.com/customservice/kfaccount/add?access_token={0}";
        const string conInviteworker = "https://api.weixin.qq.com/customservice/kfaccount/inviteworker?access_token={0}";
        const string conModifyKF = "https://api.weixin.qq.com/customservice/kfaccount/update?access_token={0}";        
        /// <summary>
        /// Deletion sends the account in the query string, so it uses GET with no body, unlike add
        /// and update.
        /// </summary>
        const string conDelKF = "https://api.weixin.qq.com/customservice/kfaccount/del?access_token={0}&kf_account={1}";
        /// <summary>
        /// The list and online-status endpoints sit under the cgi-bin path, while the
        /// account-management endpoints above do not.
        /// </summary>
        const string conQueryKFList = "https://api.weixin.qq.com/cgi-bin/customservice/getkflist?access_token={0}";
        const string conGetOnlineKF = "https://api.weixin.qq.com/cgi-bin/customservice/getonlinekflist?access_token={0}";

        const string conSendMessage = "https://api.weixin.qq.com/cgi-bin/message/custom/send?access_token={0}";


        /// <summary>
        /// Avatar upload puts the account in the query string, and the image travels separately as
        /// a file upload rather than as JSON.
        /// </summary>
        const string conAddKFHeadImage = "https://api.weixin.qq.com/customservice/kfaccount/uploadheadimg?access_token={0}&kf_account={1}";

        /// <summary>
        /// Create and close take the same JSON body, kf_account plus openid, and differ only in
        /// this URL.
        /// </summary>
        const string conCreateSession = "https://api.weixin.qq.com/customservice/kfsession/create?access_token={0}";
        const string conCloseSession = "https://api.weixin.qq.com/customservice/kfsession/close?access_token={0}";

        /// <summary>
        /// 添加客服账户 http请求方式: POST 
        /// </summary>
        /// <param name="accesstoken">调用接口凭证</param>
        /// <param name="account"></param>
        /// <returns></returns>
        public static WeiXinErrResult AddKFPerson(string accesstoken, WeiXinKFPersonInfo account)
        {
            // With NullValueHandling.Ignore, any property of account left null is omitted from the
            // JSON, so the request names only the fields the caller filled in.
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(account, setting);

            // The stream is disposed when the using block ends, so HttpPost must finish reading
            // the body before it returns.
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                // Writing leaves the position at the end of the data; rewinding lets a reader that
                // starts at the current position see the whole body instead of zero bytes.
                ms.Seek(0, SeekOrigin.Begin);

                var result = HttpUtil.HttpPost(string.Format(conAddKF, accesstoken), ms);
                // The reply goes straight into WeiXinErrResult with no error check here, so the
                // caller must inspect the returned object to learn whether the add succeeded.
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }

        /// <summary>
        /// 邀请绑定客服账户 http请求方式: POST 
        /// </summary>
        /// <param name="accesstoken">调用接口凭证</param>
        /// <param name="kf_account">完整客服账户，格式为：账号前缀@公众号微信号</param>
        /// <param name="invite_wx">邀请的客服他的微信账号</param>
        /// <returns></returns>
        public static WeiXinErrResult InviteKFWorker(string accesstoken, string kf_account, string invite_wx)
        {
            // The property names of this anonymous object become the JSON keys, so renaming them
            // changes what is sent; a null invite_wx is dropped from the body.
            var data = new
            {
                kf_account=kf_account,
                invite_wx=invite_wx
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);

            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);

                var result = HttpUtil.HttpPost(string.Format(conInviteworker, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }

        /// <summary>
        /// 更新客服账户 http请求方式: POST 
        /// </summary>
        /// <param name="accesstoken">调用接口凭证</param>
        /// <param name="account"></param>
        /// <returns></returns>
        public static WeiXinErrResult UpdateKFPerson(string accesstoken, WeiXinKFPersonInfo account)
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            // Same serialization as AddKFPerson: null fields are omitted, so only the supplied
            // fields are sent to the update endpoint.
            var jsondata = JsonConvert.SerializeObject(account, setting);

            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);

                var result = HttpUtil.HttpPost(string.Format(conModifyKF, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }

        /// <summary>
        ///  删除客服账户 http请求方式: GET 
        /// </summary>
        /// <param name="accesstoken">调用接口凭证</param>
        /// <param name="account">完整客服账户格式为：账号前缀@公众号微信号</param>
        /// <returns></returns>
        public static WeiXinErrResult DelKFPerson(string accesstoken, string account)
        {
            // The account, which contains an '@', is placed into the query string exactly as
            // given; no encoding is applied here.
            var result = HttpUtil.HttpGet(string.Format(conDelKF, accesstoken, account));
            return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
        }


        /// <summary>
        /// 获取客服列表 http请求方式: GET  
        /// </summary>
        /// <param name="accesstoken">调用凭据</param>
        /// <returns></returns>
        public static KFInfoList QueryKFPersonList(string accesstoken)
        {
            // Returns the parsed list as is; an error reply is deserialized into KFInfoList as
            // well, because no error check is made first.
            var result = HttpUtil.HttpGet(string.Format(conQueryKFList, accesstoken));
            return JsonConvert.DeserializeObject<KFInfoList>(result);
        }

        /// <summary>
        /// 设置客服头像 http请求方式: POST（请使用https协议） 
        /// </summary>
        /// <param name="accesstoken">调用接口凭证</param>
        /// <param name="kfaccount">完整客服账号，格式为：账号前缀@公众号微信号</param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static WeiXinErrResult UpdateKFPersonHeadImage(string accesstoken, string kfaccount, HttpUploadingFile file)
        {
            // Sets the multipart field name to "media" on the caller's own object, so the caller
            // sees the changed FieldName after the call.
            file.FieldName = "media";
            var result = HttpUtil.HttpUploadFile(string.Format(conAddKFHeadImage, accesstoken, kfaccount), file);
            return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
        }


        /// <summary>
        /// 获取在线客服接待信息 http请求方式: GET 
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <returns></returns>
        public static OnlineKFList GetOnlineKFStatus(string accesstoken)
        {
            // Online status comes back as OnlineKFList, a type separate from the full account list
            // returned by QueryKFPersonList.
            var result = HttpUtil.HttpGet(string.Format(conGetOnlineKF, accesstoken));
            return JsonConvert.DeserializeObject<OnlineKFList>(result);
        }


        /// <summary>
        /// 消息接口 http请求方式: POST 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="accesstoken">调用接口凭证</param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static WeiXinErrResult SenKFMessage<T>(string accesstoken, T message) where T : WeixinKFMessage
        {
            // The constraint limits T to WeixinKFMessage types; SerializeObject uses the runtime
            // type of message, so fields declared on the subclass appear in the JSON.
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(message, setting);

            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);

                var result = HttpUtil.HttpPost(string.Format(conSendMessage, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }


        /// <summary>
        /// 多客服创建会话 接口调用请求说明 http请求方式: POST 
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="kf_account"></param>
        /// <param name="openid"></param>
        /// <returns></returns>
        public static WeiXinErrResult CreateSession(string accesstoken, string kf_account, string openid)
        {
            // Serializes to {"kf_account":...,"openid":...}; either value left null is dropped
            // from the body.
            var data = new
            {
                kf_account = kf_account,
                openid = openid
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);

            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);

                var result = HttpUtil.HttpPost(string.Format(conCreateSession, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }


        /// <summary>
        /// 多客服关闭会话 http请求方式: POST 
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="kf_account"></param>
        /// <param name="openid"></param>
        /// <returns></returns>
        public static WeiXinErrResult CloseSession(string accesstoken, string kf_account, string openid)
        {
            // Same body shape as CreateSession; only the target URL differs.
            var data = new
            {
                kf_account = kf_account,
                openid = openid
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);

            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);

                var result = HttpUtil.HttpPost(string.Format(conCloseSession, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }

        /// <summary>
        /// Session lookup needs only the user's openid, which goes in the query string.
        /// </summary>
        const string conGetSession = "https://api.weixin.qq.com/customservice/kfsession/getsession?access_token={0}&openid={1}";

        /// <summary>
        /// 多客服获取客户会话状态 http请求方式: GET 
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="openid"></param>
        /// <returns></returns>
        public static WeiXinKFGetSession GetSession(string accesstoken, string openid)
        {
            // The openid is formatted into the URL as given and the reply is parsed as
            // WeiXinKFGetSession.
            var result = HttpUtil.HttpGet(string.Format(conGetSession, accesstoken, openid));
            return JsonConvert.DeserializeObject<WeiXinKFGetSession>(result);
        }



        const string conGetSessionList = " https://api.weixin.qq.com/customservice/kfsession/getsessionlist?access_token={0}&kf_account={1}";

        /// <summary>
        /// 获取客服会话列表 http请求方式: GET 
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="kfaccount"></param>
        /// <returns></returns>
        public static WeiXinKFGetSessionList GetSessionList(string accesstoken, string kfaccount)
        {
            // Lists the sessions of one service account, named by kfaccount in the query string.
            var result = HttpUtil.HttpGet(string.Format(conGetSessionList, accesstoken, kfaccount));
            return JsonConvert.DeserializeObject<WeiXinKFGetSessionList>(result);
        }


        const string conGetWaitSessionList = "https://api.weixin.qq.com/customservice/kfsession/getwaitcase?access_token={0}";

        /// <summary>
        /// 获取未接入会话列表  http请求方式: GET 
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <returns></returns>
        public static WeiXinKFGetWaiSessionList GetWaitSessionList(string accesstoken)
        {
            // Takes no account, so the reply covers waiting sessions for the whole account behind
            // the access token.
            var result = HttpUtil.HttpGet(string.Format(conGetWaitSessionList, accesstoken));
            return JsonConvert.DeserializeObject<WeiXinKFGetWaiSessionList>(result);
        }


        /// <summary>
        /// Chat records are fetched by POST with a JSON time range and page, not with query
        /// parameters.
        /// </summary>
        const string conGetRecord = "https://api.weixin.qq.com/customservice/msgrecord/getrecord?access_token={0}";

        /// <summary>
        /// 获取聊天记录(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Get chat records)
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="starttime">查询开始时间，UNIX时间戳，每次查询时段不能超过24小时</param>
        /// <param name="endtime">查询结束时间，UNIX时间戳，每次查询时段不能超过24小时</param>
        /// <param name="pagesize">每页大小，每页最多拉取1000条</param>
        /// <param name="pageindex">查询第几页，从1开始</param>
        /// <returns></returns>
        static WeiXinKFChatRecord GetChatRecord(string accesstoken, long starttime, long endtime,int pagesize,int  pageindex)
        {
            // The keys follow the order of the properties here; all four values are numbers, so
            // none of them is ever dropped as null.
            var data = new
            {
                endtime = endtime,
                pageindex = pageindex,
                pagesize = pagesize,
                starttime = starttime,
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);
                // This overload has no access modifier, so it is private and is reached only
                // through the DateTime overload below.
                var result = HttpUtil.HttpPost(string.Format(conGetRecord, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinKFChatRecord>(result);
            }
        }
        /// <summary>
        /// 获取聊天记录(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Get chat records)
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="day"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <returns></returns>
        public static WeiXinKFChatRecord GetChatRecord(string accesstoken, DateTime day, int pagesize, int pageindex)
        {
            // Drops the time of day: a value at 15:30 becomes 00:00:00 of the same calendar day,
            // which becomes the start timestamp.
            DateTime sday = new DateTime(day.Year, day.Month, day.Day);
            var starttime = WeiXinUtil.GetUnixTimestamp(sday);
            // The end is 23:59:59 of the same day, so the range spans 86399 seconds and stays
            // under the 24-hour limit noted on the private overload.
            sday = new DateTime(day.Year, day.Month, day.Day, 23, 59, 59);
            var endtime = WeiXinUtil.GetUnixTimestamp(sday);
            // pagesize and pageindex pass through unchanged; paging past the first page means
            // calling again with a higher pageindex for the same day.
            return GetChatRecord(accesstoken, starttime, endtime, pagesize, pageindex);
        }
    }
}
