/*
 * Response shapes for material lists, user lookups by code, chat info, muting, and login user
 * data. Unlike most of the others, WeiXinGetMaterialListBaseErrResult does not derive from
 * WeiXinErrResult, so it carries no errcode or errmsg. WeiXinLoginUser is composed of the nested
 * info classes declared here, plus WeiXinLoginUserInfo.
 */
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    //获取素材列表
    public class WeiXinGetMaterialListBaseErrResult
    {
        public WeiXinMaterialType type { get; set; }

        public int total_count { get; set; }

        public int item_count { get; set; }
    }

    /// <summary>
    /// This class refers to itself: articles holds further WeiXinMaterialItem objects, so one entry
    /// can nest a list of sub-items.
    /// </summary>
    public class WeiXinMaterialItem
    {
        public string media_id { get; set; }

        public string name { get; set; }

        /// <summary>
        /// update_time is a long and is kept as the raw number from the response.
        /// </summary>
        public long update_time { get; set; }

        public List<WeiXinMaterialItem> articles { get; set; }
    }

    /// <summary>
    /// Adds the item list to the type, total_count and item_count inherited from the base class.
    /// None of these counts is checked against itemlist.Count.
    /// </summary>
    public class WeiXinGetMaterialListErrResult : WeiXinGetMaterialListBaseErrResult
    {
        public List<WeiXinMaterialItem> itemlist { get; set; }
    }

    //获取成员ID
    public class WeiXinGetUserByCodeErrResult : WeiXinErrResult
    {
        public string UserId { get; set; }

        public string OpenId { get; set; }

        public string DeviceId { get; set; }
    }

    //获取来自微信消息的会话信息
    public class WeiXinChatInfo
    {
        public string chatid { get; set; }

        public string name { get; set; }

        public string owner { get; set; }

        public List<string> userlist { get; set; }
    }

    public class WeiXinIMSendMessageGetChatInfoErrResult : WeiXinErrResult
    {
        public WeiXinChatInfo chat_info { get; set; }
    }

    //设置免打扰
    public class WeiXinIMSendMessageSetMuteErrResult : WeiXinErrResult
    {
        public List<string> invaliduser { get; set; }
    }

    //登录验证
    public class WeiXinLoginUserAgentInfo
    {
        public int agentid { get; set; }
        public int auth_type { get; set; }
    }

    public class WeiXinLoginUserOauthDepartmentInfo
    {
        public int id { get; set; }
        /// <summary>
        /// writable is a string, not a bool, so it holds the value exactly as it was received.
        /// </summary>
        public string writable { get; set; }
    }

    public class WeiXinLoginUserOauthInfo
    {
        public List<WeiXinLoginUserOauthDepartmentInfo> department { get; set; }
    }

    public class WeiXinLoginUserCorpInfo
    {
        public string corpid { get; set; }
    }

    public class WeiXinLoginUserRedirectlogininfo
    {
        public string login_ticket { get; set; }

        public int expires_in { get; set; }
    }

    /// <summary>
    /// Each nested property stays null when its section is absent from the response.
    /// </summary>
    public class WeiXinLoginUser
    {
        public int usertype { get; set; }

        public WeiXinLoginUserInfo user_info { get; set; }

        public WeiXinLoginUserCorpInfo corp_info { get; set; }

        public WeiXinLoginUserAgentInfo agent { get; set; }

        public WeiXinLoginUserOauthInfo auth_info { get; set; }

        public WeiXinLoginUserRedirectlogininfo redirect_login_info { get; set; }


    }
}
