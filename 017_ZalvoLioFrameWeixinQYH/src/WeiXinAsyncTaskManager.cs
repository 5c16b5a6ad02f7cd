/*
 * Starts batch jobs that sync members, replace members, replace departments and invite members.
 * Each method serializes an anonymous request object to JSON with null members dropped and writes
 * the UTF-8 bytes to a memory stream. It then POSTs the stream to its endpoint, with the access
 * token in the query string, and deserializes the reply into WeiXinAsyncTaskSendErrResult. The
 * three CSV-based methods differ only in the endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Frame.WeixinQYH.Model;
using System.IO;
using ZalvoLio.Frame.Http;
using Newtonsoft.Json;

namespace ZalvoLio.Frame.WeixinQYH
{
    public class WeiXinAsyncTaskManager
    {
        /// <summary>
        /// Each endpoint template takes the access token as its only format argument.
        /// </summary>
        private const string BatchReplaceDepUrl = "https://qyapi.weixin.qq.com/cgi-bin/batch/replaceparty?access_token={0}";

        //增量更新成员
        private const string BatchUpdateUerUrl = "https://qyapi.weixin.qq.com/cgi-bin/batch/syncuser?access_token={0}";

        //覆盖更新成员
        private const string BatchReplaceUerUrl = "https://qyapi.weixin.qq.com/cgi-bin/batch/replaceuser?access_token={0}";
        //邀请成员 
        private const string BatchinviteuserUrl = "https://qyapi.weixin.qq.com/cgi-bin/batch/inviteuser?access_token={0}";

        /// <summary>
        /// 增量更新成员
        /// </summary>
        /// <param name="accesstoken">访问令牌</param>
        /// <param name="mediaid">上传的CSV文件的media_id</param>
        /// <param name="callback">回调参数</param>
        /// <returns></returns>
        public static ZalvoLio.Frame.WeixinQYH.Model.WeiXinAsyncTaskSendErrResult BatchUpdateUser(string accesstoken, string mediaid, WeiXinAsyncTaskCallBackInfo callback = null)
        {
            // With no callback the body is just {"media_id":"<id>"}; a supplied callback object is
            // serialized nested under callback.
            var requestData = new { media_id = mediaid, callback = callback };
            var ss = new JsonSerializerSettings();
            // Ignoring nulls keeps an omitted callback out of the JSON entirely instead of sending
            // "callback":null.
            ss.NullValueHandling = NullValueHandling.Ignore;
            var body = JsonConvert.SerializeObject(requestData, ss);
            // The reply is read and returned inside the using block, so the stream is disposed
            // only after the post has finished.
            using (MemoryStream ms = new MemoryStream())
            {
                //序列化指定对象
                byte[] bodybyte = System.Text.Encoding.UTF8.GetBytes(body);
                //读取序列化后的字节进行写入
                ms.Write(bodybyte, 0, bodybyte.Length);
                // Writing leaves the position at the end of the stream; rewinding to 0 lets the
                // post read the body from its first byte.
                ms.Seek(0, SeekOrigin.Begin);
                // The reply is deserialized without checking errcode here, so callers read success
                // or failure from the returned result.
                var jsonstr = HttpUtil.HttpPost(string.Format(BatchUpdateUerUrl, accesstoken), ms, null);
                return JsonConvert.DeserializeObject<WeiXinAsyncTaskSendErrResult>(jsonstr);
            }
        }

        /// <summary>
        /// 全量更新成员
        /// </summary>
        /// <param name="accesstoken">访问令牌</param>
        /// <param name="mediaid">上传的CSV文件的media_id</param>
        /// <param name="callback">回调参数</param>
        /// <returns></returns>
        public static ZalvoLio.Frame.WeixinQYH.Model.WeiXinAsyncTaskSendErrResult BatchReplaceUser(string accesstoken, string mediaid, WeiXinAsyncTaskCallBackInfo callback = null)
        {
            // Same body and steps as BatchUpdateUser; only the endpoint differs, replaceuser.
            var requestData = new { media_id = mediaid, callback = callback };
            var ss = new JsonSerializerSettings();
            ss.NullValueHandling = NullValueHandling.Ignore;
            var body = JsonConvert.SerializeObject(requestData, ss);
            using (MemoryStream ms = new MemoryStream())
            {
                //序列化指定对象
                byte[] bodybyte = System.Text.Encoding.UTF8.GetBytes(body);
                //读取序列化后的字节进行写入
                ms.Write(bodybyte, 0, bodybyte.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var jsonstr = HttpUtil.HttpPost(string.Format(BatchReplaceUerUrl, accesstoken), ms, null);
                return JsonConvert.DeserializeObject<WeiXinAsyncTaskSendErrResult>(jsonstr);
            }
        }

        /// <summary>
        /// 全量覆盖部门
        /// </summary>
        /// <param name="accesstoken">访问令牌</param>
        /// <param name="mediaid">上传的CSV文件的media_id</param>
        /// <param name="callback">回调参数</param>
        /// <returns></returns>
        public static WeiXinAsyncTaskSendErrResult BatchReplaceDep(string accesstoken, string mediaid, WeiXinAsyncTaskCallBackInfo callback = null)
        {
            // Same body as the member methods, sent to replaceparty.
            var requestData = new { media_id = mediaid, callback = callback };
            var ss = new JsonSerializerSettings();
            ss.NullValueHandling = NullValueHandling.Ignore;
            var body = JsonConvert.SerializeObject(requestData, ss);

            using (MemoryStream ms = new MemoryStream())
            {
                //序列化指定对象
                byte[] bodybyte = System.Text.Encoding.UTF8.GetBytes(body);
                //读取序列化后的字节进行写入
                ms.Write(bodybyte, 0, bodybyte.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var jsonstr = HttpUtil.HttpPost(string.Format(BatchReplaceDepUrl, accesstoken), ms, null);
                return JsonConvert.DeserializeObject<WeiXinAsyncTaskSendErrResult>(jsonstr);
            }
        }

        /// <summary>
        /// 批量邀请成员
        /// </summary>
        /// <param name="accesstoken">访问令牌</param>
        /// <param name="userid">UserID列表（消息接收者，多个接收者用‘|’分隔，最多支持1000个）。特殊情况：指定为@all，则向关注该企业应用的全部成员发送</param>
        /// <param name="depid">部门ID列表，多个接收者用‘|’分隔，最多支持100个</param>
        /// <param name="tag">标签ID列表，多个接收者用‘|’分隔，最多支持100个</param>
        /// <param name="callback">回调参数</param>
        /// <returns></returns>
        public static WeiXinAsyncTaskSendErrResult BatchInviteUser(string accesstoken, List<String> userid, List<int> depid, List<string> tag, WeiXinAsyncTaskCallBackInfo callback = null)
        {
            // Lists become '|'-joined strings: userid ["a","b"] gives "a|b", and depid [1,2] gives
            // "1|2". A null list gives null, so the field is left out; an empty list gives "" and
            // is still sent.
            var requestData = new
            {
                userid = userid == null ? null : string.Join("|", userid),
                department = depid == null ? null : string.Join("|", depid),
                tag = tag == null ? null : string.Join("|", tag),
                callback = callback
            };
            var ss = new JsonSerializerSettings();
            ss.NullValueHandling = NullValueHandling.Ignore;
            var body = JsonConvert.SerializeObject(requestData, ss);

            using (MemoryStream ms = new MemoryStream())
            {
                //序列化指定对象
                byte[] bodybyte = System.Text.Encoding.UTF8.GetBytes(body);
                //读取序列化后的字节进行写入
                ms.Write(bodybyte, 0, bodybyte.Length);
                ms.Seek(0, SeekOrigin.Begin);
                // Same stream and post steps as the other methods, against the inviteuser
                // endpoint.
                var jsonstr = HttpUtil.HttpPost(string.Format(BatchinviteuserUrl, accesstoken), ms, null);
                return JsonConvert.DeserializeObject<WeiXinAsyncTaskSendErrResult>(jsonstr);
            }
        }
    }
}
