/*
 * Creates and deletes the service account's custom menu through the WeChat HTTP API. Create posts
 * the menu as UTF-8 JSON with null properties omitted, and delete is a GET with only the token.
 * Both deserialize the reply into WeiXinErrResult and return it without throwing, so callers must
 * read the result to learn whether the call succeeded.
 */
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinFWH.Model;
using Newtonsoft.Json;
using System.IO;
using System.Text;

using H = ZalvoLio.Frame.Http;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// Only static methods, so no instance or shared state is involved.
    /// </summary>
    public class WeiXinMenuManger
    {
        private const string CreateMenuUrl = @" https://api.weixin.qq.com/cgi-bin/menu/create?access_token={0}";
        /// <summary>
        /// 创建微信的菜单命令
        /// </summary>
        /// <param name="menu">微信菜单数据</param>
        /// <returns></returns>
        public static WeiXinErrResult CreateWeiXinMenu(ZalvoLio.Frame.WeixinFWH.Model.RootWeiXinMenu menu, string accesstoken)
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            // Null properties of the menu tree are omitted, so unused button fields never appear
            // in the posted JSON.
            string jsonstring = JsonConvert.SerializeObject(menu, setting);

            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                // The stream is rewound so the post body is read from its first byte.
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(CreateMenuUrl, accesstoken), post);
                var cr = JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg);
                return cr;
            }
        }


        private const string DelMenuUrl = @"https://api.weixin.qq.com/cgi-bin/menu/delete?access_token={0}";
        /// <summary>
        /// 删除微信的菜单数据
        /// </summary>
        /// <returns></returns>
        public static WeiXinErrResult DelMenu(string accesstoken)
        {
            string rmsg = H.HttpUtil.HttpGet(string.Format(DelMenuUrl, accesstoken));
            // An error reply is returned, not thrown.
            var cr = JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg);
            return cr;
        }
    }
}
