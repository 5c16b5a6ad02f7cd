using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 多客服API-获取客户会话状态
    /// </summary>
    public class WeiXinKFGetSession : WeiXinErrResult
    {
        /// <summary>
        /// 接入会话的时间
        /// </summary>
        public int createtime { get; set; }
        /// <summary>
        /// 接入的客服账号
        /// </summary>
        public string kf_account { get; set; }
    }

    /// <summary>
    /// 多客服API-获取会话列表
    /// </summary>
    public class WeiXinKFGetSessionListItem
    {
        /// <summary>
        /// 会话接入的时间
        /// </summary>
        public int createtime { get; set; }
        /// <summary>
        /// 粉丝的OpenID
        /// </summary>
        public string openid { get; set; }
    }
    /// <summary>
    /// 多客服API-获取会话列表
    /// </summary>
    public class WeiXinKFGetSessionList
    {
        /// <summary>
        /// 会话列表
        /// </summary>
        public List<WeiXinKFGetSessionListItem> sessionlist { get; set; }
    }

    /// <summary>
    /// 多客服API-获取未接入会话列表
    /// </summary>
    public class WeiXinKFGetWaiSessionListItem : WeiXinKFGetSession
    {
        /// <summary>
        /// 用户的OpenID
        /// </summary>
        public string openid { get; set; }
    }

    /// <summary>
    /// 多客服API-获取未接入会话列表
    /// </summary>
    public class WeiXinKFGetWaiSessionList
    {
        /// <summary>
        /// 未接入会话数量
        /// </summary>
        public int count { get; set; }
        /// <summary>
        /// 未接入会话列表
        /// </summary>
        public List<WeiXinKFGetWaiSessionListItem> waitcaselist { get; set; }
    }
}
