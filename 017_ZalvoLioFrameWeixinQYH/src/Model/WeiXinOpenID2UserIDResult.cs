/*
 * Result of mapping an openid to a userid: the shared error result plus userid.
 */
namespace ZalvoLio.Frame.WeixinQYH.Model
{
    public class WeiXinOpenID2UserIDResult : WeiXinErrResult
    {
        public string userid { get; set; }
    }
}
