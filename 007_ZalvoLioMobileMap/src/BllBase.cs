/*
 * Business handler base: BllBuilder sets CurrentUser, then calls Excute with the command JSON.
 */
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Model;
namespace ZalvoLio.Mobile.Map
{
    public abstract class BllBase
    {
        public LoginUserInfo CurrentUser { get; set; }
        public abstract FetchResult Excute(string cmdJson);
    }
}
