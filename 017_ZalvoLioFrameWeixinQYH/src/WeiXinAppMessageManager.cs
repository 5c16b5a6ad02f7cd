using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH.Model;
using Newtonsoft.Json;
using System.IO;
using System.Text;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 企业号应用消息：向成员发送应用消息（文本、图文、图片、文件等 WeiXinSendMessage 的子类）。
    /// 发送方式与 WeiXinIMManager 的会话消息相同，只是接口地址为 message/send，返回带不合法成员列表的结果。
    /// </summary>
    public static class WeiXinAppMessageManager
    {
        private const string SendMessageUrl = @"https://qyapi.weixin.qq.com/cgi-bin/message/send?access_token={0}";

        /// <summary>
        /// 发送应用消息
        /// </summary>
        /// <param name="accesstoken">应用的 AccessToken</param>
        /// <param name="msg">消息（按其实际类型序列化，忽略 null 值）</param>
        public static WeiXinSendMessageErrResult SendMessage(string accesstoken, WeiXinSendMessage msg)
        {
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            var message = JsonConvert.SerializeObject(msg, msg.GetType(), settings);
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, SeekOrigin.Begin);
                return JsonConvert.DeserializeObject<WeiXinSendMessageErrResult>(HttpUtil.HttpPost(string.Format(SendMessageUrl, accesstoken), stream));
            }
        }
    }
}
