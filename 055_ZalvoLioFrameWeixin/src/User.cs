/*
 * Reads subscriber data from the WeChat user API through GET requests that carry the current
 * access token. getSingleUser fetches one profile and deserializes it into WeiXinUser.
 * getAllUserOpenID pages through the follower list and gathers each page's openids until the
 * summed page counts reach the reported total. Both first test the reply with
 * WeiXinErrResult.isErrResult and throw an Exception carrying the error message.
 */
namespace ZalvoLio.Frame.Weixin
{
    using ZalvoLio.Frame.Http;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class UsersOpenID
    {
        public List<string> openid;
    }

    /// <summary>
    /// Maps one page of the follower-list reply: total followers, the count on this page, the
    /// openids under data, and the next_openid cursor for the following page.
    /// </summary>
    public class WeiXinUserList
    {
        public int total { get; set; }
        public int count { get; set; }
        public UsersOpenID data { get; set; }
        public string next_openid { get; set; }

    }

    /// <summary>
    /// 用户管理
    /// </summary>
    public class WeiXinUserManager
    {
        const string SingleUserInfoUrl = "https://api.weixin.qq.com/cgi-bin/user/info?access_token={0}&openid={1}&lang=zh_CN";
        const string AllUserOpenIDUrl = "https://api.weixin.qq.com/cgi-bin/user/get?access_token={0}&next_openid={1}";



        /// <summary>
        /// 获取单个用户信息
        /// </summary>
        public WeiXinUser getSingleUser(string openid)
        {
            var reply = HttpUtil.HttpGet(string.Format(SingleUserInfoUrl, WeiXinAccessToken.Instance.Access_Token, openid), null);

            // An error reply is turned into an Exception whose message is the API's ErrMsg.
            if (WeiXinErrResult.isErrResult(reply))
                throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(reply).ErrMsg);

            return JsonConvert.DeserializeObject<WeiXinUser>(reply);
        }

        public List<string> getAllUserOpenID()
        {
            // An empty cursor requests the first page.
            string next_openid = string.Empty;
            var reply = HttpUtil.HttpGet(string.Format(AllUserOpenIDUrl, WeiXinAccessToken.Instance.Access_Token, next_openid), null);

            if (WeiXinErrResult.isErrResult(reply))
                throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(reply).ErrMsg);

            List<string> openIDList = new List<string>();
            var UserList = JsonConvert.DeserializeObject<WeiXinUserList>(reply);

            var totalCount = UserList.total;

            var currentNumCount = UserList.count;

            next_openid = UserList.next_openid;

            // The first page's data may be absent, for example when total is zero; the list then
            // stays empty.
            if (UserList.data != null)
                openIDList.AddRange(UserList.data.openid);

            // Worked example: total 25000 and a first page of 10000 lead to two more requests
            // returning 10000 and 5000. The running sum reaches 25000 and the loop stops.
            while (currentNumCount < totalCount)
            {
                reply = HttpUtil.HttpGet(string.Format(AllUserOpenIDUrl, WeiXinAccessToken.Instance.Access_Token, next_openid), null);
                UserList = JsonConvert.DeserializeObject<WeiXinUserList>(reply);
                currentNumCount += UserList.count;
                // Each page's cursor is passed to the next request so paging continues after the
                // last openid already received.
                next_openid = UserList.next_openid;
                openIDList.AddRange(UserList.data.openid);
            }
            return openIDList;
        }

    }

}
