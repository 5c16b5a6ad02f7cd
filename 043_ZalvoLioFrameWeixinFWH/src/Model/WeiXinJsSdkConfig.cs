/*
 * The four values a page passes to wx.config; Timestamp is a string here, so whatever fills it
 * must format the number itself.
 */
namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 页面注册JS-SDK（wx.config）所需的参数
    /// </summary>
    public class WeiXinJsSdkConfig
    {
        public string AppId { get; set; }

        public string Noncestr { get; set; }

        public string Timestamp { get; set; }

        public string Signature { get; set; }
    }
}
