namespace ZalvoLio.Frame.Weixin
{
    /// <summary>
    /// Profile fields read from the user info reply; when subscribe is 0 the other fields stay at
    /// their defaults.
    /// </summary>
    public class WeiXinUser
    {

        /// <summary>
        ///  关注状态
        /// 用户是否订阅该公众号标识，值为0时，代表此用户没有关注该公众号，拉取不到其余信息。
        /// </summary>
        public int subscribe { get; set; }

        /// <summary>
        /// openid
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public Sex sex { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public string city { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        public string country { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string province { get; set; }

        /// <summary>
        /// 默认语言
        /// </summary>
        public string language { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        public string headimgurl { get; set; }

        /// <summary>
        /// 最近关注时间
        /// </summary>
        public long subscribe_time { get; set; }
    }
}
