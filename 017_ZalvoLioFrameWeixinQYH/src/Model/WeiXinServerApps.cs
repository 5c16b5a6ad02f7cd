/*
 * Data shapes for application info. WeiXinServerAppList and QyWeiXinApp extend WeiXinErrResult,
 * and WeiXinAppManager deserializes them from the agent list and single-agent replies.
 * WeiXinAccessTokenAutoRefresh reads only their errcode, to judge whether the current access token
 * still works.
 */
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    public class WeiXinServerApp
    {
        public string agentid { get; set; }
        public string name { get; set; }
        public string square_logo_url { get; set; }
        public string round_logo_url { get; set; }
    }

    public class WeiXinServerAppList : WeiXinErrResult
    {
        public List<WeiXinServerApp> agentlist { get; set; }
    }

    public class QyWeiXinApp : WeiXinErrResult
    {
        public string agentid { get; set; }
        public string name { get; set; }
        public string square_logo_url { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Allowed members and departments come back nested one level deep: a user list of userid
        /// records, and a partyid list of department ids.
        /// </summary>
        public QyWeiXinAppAllowUserInfoList allow_userinfos { get; set; }
        public QyWeiXinAppAllowPartList allow_partys { get; set; }
        public int close { get; set; }
        public string redirect_domain { get; set; }
        public int report_location_flag { get; set; }
        public int isreportenter { get; set; }
        public string home_url { get; set; }
    }

    public class QyWeiXinAppAllowUserInfo
    {
        public string userid { get; set; }
    }

    public class QyWeiXinAppAllowUserInfoList
    {
        public List<QyWeiXinAppAllowUserInfo> user { get; set; }
    }

    public class QyWeiXinAppAllowPartList
    {
        public List<int> partyid { get; set; }
    }

}
