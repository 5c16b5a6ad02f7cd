/*
 * The profile fields of a user, named in lowercase to match the JSON fields. When subscribe is 0,
 * the other fields are not pulled, so after deserialization they keep their defaults: null strings
 * and zero numbers.
 */
namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 用户基本信息；subscribe 为0时用户没有关注公众号，其余信息拉取不到
    /// </summary>
    public class WeiXinUserInfo
    {
        /// <summary>
        /// Read this first; when it is 0, treat the remaining fields as absent.
        /// </summary>
        public int subscribe { get; set; }

        public string openid { get; set; }

        public string nickname { get; set; }

        /// <summary>
        /// 1男，2女，0未知
        /// </summary>
        public int sex { get; set; }

        public string language { get; set; }

        public string city { get; set; }

        public string province { get; set; }

        public string country { get; set; }

        public string headimgurl { get; set; }

        /// <summary>
        /// Kept as long, like the other numeric time fields in these models.
        /// </summary>
        public long subscribe_time { get; set; }

        public string unionid { get; set; }

        public string remark { get; set; }

        public int groupid { get; set; }
    }
}
