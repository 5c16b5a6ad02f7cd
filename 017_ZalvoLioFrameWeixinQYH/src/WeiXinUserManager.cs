/*
 * Wraps the Weixin enterprise user endpoints as independent static calls that share no state
 * beyond the URL constants. Each method formats one template with the caller's access token and
 * any ids or filters, then either issues a GET or serializes a body to UTF-8 JSON, copies it into
 * a MemoryStream and POSTs it through HttpUtil. The response text is deserialized straight into
 * the matching result type and returned, so callers read the outcome from that object. No call
 * depends on another, but each needs an access token supplied by the caller.
 */
using System.Data;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH.Model;

namespace ZalvoLio.Frame.WeixinQYH
{
    public class WeiXinUserManager
    {
        /// <summary>
        /// Every template takes the access token as {0}; the GET templates then take the user id,
        /// or the department id, fetch_child and status values, in that order.
        /// </summary>
        const string CreateUserUrl = @"https://qyapi.weixin.qq.com/cgi-bin/user/create?access_token={0}";
        const string UpdateUserUrl = @"https://qyapi.weixin.qq.com/cgi-bin/user/update?access_token={0}";
        const string DelUserUrl = @"https://qyapi.weixin.qq.com/cgi-bin/user/delete?access_token={0}&userid={1}";
        const string BatchDelUserUrl = @"https://qyapi.weixin.qq.com/cgi-bin/user/batchdelete?access_token={0}";
        const string SingleUserInfoUrl = @"https://qyapi.weixin.qq.com/cgi-bin/user/get?access_token={0}&userid={1}";
        const string DepUserThumbListUrl = @"https://qyapi.weixin.qq.com/cgi-bin/user/simplelist?access_token={0}&department_id={1}&fetch_child={2}&status={3}";
        const string DepUserListUrl = @"https://qyapi.weixin.qq.com/cgi-bin/user/list?access_token={0}&department_id={1}&fetch_child={2}&status={3}";
        const string CallAttentionUrl = @"https://qyapi.weixin.qq.com/cgi-bin/invite/send?access_token={0}";
        /// <summary>
        /// 创建用户
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public static WeiXinErrResult CreateUser(string accesstoken, WeiXinUser user)
        {
            #region

            // NullValueHandling.Ignore drops unset user properties from the JSON, so the body
            // carries only the fields that hold values.
            string json = JsonConvert.SerializeObject(user, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            #endregion


            // The using block disposes the stream after the reply has been parsed and returned.
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] temp = Encoding.UTF8.GetBytes(json);
                ms.Write(temp, 0, temp.Length);
                // Writing leaves the position at the end of the data, so it is rewound to 0 before
                // HttpPost receives the stream and reads the body from its first byte.
                ms.Seek(0, SeekOrigin.Begin);
                string s = HttpUtil.HttpPost(string.Format(CreateUserUrl, accesstoken), ms);
                // The raw response text is deserialized directly into WeiXinErrResult and returned
                // without further checks.
                WeiXinErrResult errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(s);
                return errresult;
            }
        }
        /// <summary>
        /// 更新用户
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public static WeiXinErrResult UpdateUser(string accesstoken,WeiXinUser user)
        {

            #region

            // Same body building as CreateUser: only non-null properties are serialized before the
            // bytes are posted to the update endpoint.
            string json = JsonConvert.SerializeObject(user, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            #endregion


            using (MemoryStream ms = new MemoryStream())
            {
                byte[] temp = Encoding.UTF8.GetBytes(json);
                ms.Write(temp, 0, temp.Length);
                ms.Seek(0, SeekOrigin.Begin);
                string s = HttpUtil.HttpPost(string.Format(UpdateUserUrl, accesstoken), ms);
                WeiXinErrResult errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(s);
                return errresult;
            }
        }
        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static WeiXinErrResult DelUser(string accesstoken, string userid)
        {
            // Deletion is a GET with no body; the token and user id travel only in the query
            // string.
            string s = HttpUtil.HttpGet(string.Format(DelUserUrl, accesstoken, userid));
            WeiXinErrResult errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(s);
            return errresult;
        }
        /// <summary>
        /// Deletes several users in one POST whose body wraps the id list under a single property.
        /// </summary>
        public static WeiXinErrResult BatchDelUser(string accesstoken, List<string> useridis)
        {

            #region

            // For ["a","b"] the body is {"useridlist":["a","b"]}; a null list is omitted under
            // NullValueHandling.Ignore, leaving {}.
            var d = new  { useridlist=  useridis };
            string json = JsonConvert.SerializeObject(d, new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore});

            #endregion


            using (MemoryStream ms = new MemoryStream())
            {
                byte[] temp = Encoding.UTF8.GetBytes(json);
                ms.Write(temp, 0, temp.Length);
                ms.Seek(0, SeekOrigin.Begin);
                string s = HttpUtil.HttpPost(string.Format(BatchDelUserUrl, accesstoken), ms);
                WeiXinErrResult errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(s);
                return errresult;
            }
        }
        /// <summary>
        /// 获取单个用户信息
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static WeiXinUserResult getSingleUser(string accesstoken, string userid)
        {
            // The user id fills {1} of the query; the JSON reply is deserialized into
            // WeiXinUserResult unchanged.
            string weChatAPIURL =  string.Format(SingleUserInfoUrl, accesstoken, userid); 
            
            string result = HttpUtil.HttpGet(weChatAPIURL);
            return JsonConvert.DeserializeObject<WeiXinUserResult>(result);
        }
        /// <summary>
        /// 获取部门成员
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="depid"></param>
        /// <param name="includechilddepuser"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public static WeiXinDepThumbUserErrResult getDepartmentThumbUser(string accesstoken, int depid, bool includechilddepuser, WeiXinUserStatusFilter status)
        {
            string result;
            // The flag becomes 1 or 0 and the status filter its integer value; department 5, true
            // and Attention give department_id=5&fetch_child=1&status=1, while Attention|Disable
            // would send status=3.
            string weChatAPIURL = string.Format(DepUserThumbListUrl, accesstoken, depid, includechilddepuser ? 1 : 0, (int)status);

            result = HttpUtil.HttpGet(weChatAPIURL);
            return JsonConvert.DeserializeObject<WeiXinDepThumbUserErrResult>(result);
        }
        /// <summary>
        /// 获取部门成员(详情)
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="depid"></param>
        /// <param name="includechilddepuser"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public static WeiXinDepUserErrResult getDepartmentUser(string accesstoken, int depid, bool includechilddepuser, WeiXinUserStatusFilter status)
        {
            // Builds the same query as getDepartmentThumbUser, but against the list endpoint, and
            // deserializes into WeiXinDepUserErrResult.
            string weChatAPIURL = string.Format(DepUserListUrl, accesstoken, depid, includechilddepuser ? 1 : 0, (int)status);

            string result = HttpUtil.HttpGet(weChatAPIURL);
            return JsonConvert.DeserializeObject<WeiXinDepUserErrResult>(result);
        }
        /// <summary>
        /// 发送呼叫微信用户关注
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="useridis"></param>
        /// <returns></returns>
        public static WeiXinCallAttentionErrResult CallUserAttention(string accesstoken,List<string> useridis)
        {

            #region

            // The ids are wrapped under the property name user, so ["a"] is posted as
            // {"user":["a"]}.
            var d = new { user = useridis };
            string json = JsonConvert.SerializeObject(d, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            #endregion


            using (MemoryStream ms = new MemoryStream())
            {
                byte[] temp = Encoding.UTF8.GetBytes(json);
                ms.Write(temp, 0, temp.Length);
                ms.Seek(0, SeekOrigin.Begin);
                string s = HttpUtil.HttpPost(string.Format(CallAttentionUrl, accesstoken), ms);
                // Unlike the other POST methods, the reply is parsed into
                // WeiXinCallAttentionErrResult rather than WeiXinErrResult.
                WeiXinCallAttentionErrResult errresult = JsonConvert.DeserializeObject<WeiXinCallAttentionErrResult>(s);
                return errresult;
            }
        }
    }
}
