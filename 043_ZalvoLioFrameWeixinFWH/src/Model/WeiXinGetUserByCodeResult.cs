namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 网页授权用 code 换取的 access_token 与用户 openid
    /// </summary>
    public class WeiXinGetUserByCodeResult
    {
        public string access_token { get; set; }

        /// <summary>
        /// 有效时间，单位秒
        /// </summary>
        public int expires_in { get; set; }

        public string refresh_token { get; set; }

        public string openid { get; set; }

        public string scope { get; set; }
    }
}
