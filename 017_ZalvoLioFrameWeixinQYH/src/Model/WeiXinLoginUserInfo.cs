/*
 * Plain holder for the logged-in member's id, name, email and avatar, with lowercase names as in
 * the member data.
 */
namespace ZalvoLio.Frame.WeixinQYH.Model
{
    /// <summary>
    /// 登录用户的成员信息
    /// </summary>
    public class WeiXinLoginUserInfo
    {
        public string userid { get; set; }

        public string name { get; set; }

        public string email { get; set; }

        public string avatar { get; set; }
    }
}
