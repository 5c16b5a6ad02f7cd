/*
 * WeiXinBatGetUserInfo holds one user to look up by openid and lang, and WeiXinBatGetUserInfoList
 * wraps several of them in user_list for a single batch request.
 */
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 拉取用户信息
    /// </summary>
    public class WeiXinBatGetUserInfo
    {
        public string openid { get; set; }
        public string lang { get; set; }
    }

    /// <summary>
    /// The wrapper object that carries the whole batch of users to look up.
    /// </summary>
    public class WeiXinBatGetUserInfoList
    {
        /// <summary>
        /// The lowercase name matches the field name of the request body, so the property names
        /// must not be renamed.
        /// </summary>
        public List<WeiXinBatGetUserInfo> user_list { get; set; }
    }
}
