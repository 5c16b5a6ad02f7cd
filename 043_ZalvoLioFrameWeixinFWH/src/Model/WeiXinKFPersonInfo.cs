using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 多客服 - 客服基本信息
    /// </summary>
    public class WeiXinKFPersonInfo
    {
        /// <summary>
        /// 完整客服账号，格式为：账号前缀@公众号微信号
        /// </summary>
        public string kf_account { get; set; }

        /// <summary>
        /// 客服昵称
        /// </summary>
        public string nickname { get; set; }
    }
    
     /// <summary>
    /// 客服信息列表
    /// </summary>
    public class KFInfoList
    {
        /// <summary>
        /// 客服列表
        /// </summary>
        public List<KFInfo> kf_list { get; set; }
    }

    /// <summary>
    /// 在线客服账号信息
    /// </summary>
    public class OnlineKFStatus
    {
        /// <summary>
        /// 完整客服账号，格式为：账号前缀@公众号微信号
        /// </summary>
        public string kf_account { get; set; }
        /// <summary>
        /// 客服工号
        /// </summary>
        public string kf_id { get; set; }
        /// <summary>
        /// 客服在线状态 1：pc在线，2：手机在线。若pc和手机同时在线则为 1+2=3
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// 客服当前正在接待的会话数
        /// </summary>
        public int accepted_case { get; set; }
    }

    /// <summary>
    /// 在线客服列表
    /// </summary>
    public class OnlineKFList
    {
        /// <summary>
        /// 在线客服列表
        /// </summary>
        public List<OnlineKFStatus> kf_online_list { get; set; }
    }
}
