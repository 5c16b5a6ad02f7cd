/*
 * Declares the menu and upload-type enums, which are serialized as their names through
 * StringEnumConverter, and two interfaces: one for request handlers and one for response
 * templates.
 */
namespace ZalvoLio.Frame.Weixin
{
    /// <summary>
    /// 微信自定义菜单类型
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum WeiXinMenuType
    {
        /// <summary>
        /// Written to JSON as the string "click", not the number 0.
        /// </summary>
        click,
        view,
    }

    /// <summary>
    /// 上传素材类型
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum WeiXinUploadFileType
    {
        image,
        voice,
        video,
        thumb
    }

    /// <summary>
    /// http响应接口
    /// </summary>
    public interface IHandler
    {
        string HandleRequest();
    }

    /// <summary>
    /// 微信响应帮助类
    /// </summary>
    public interface IWeiXinResponseTemplate
    {
        string ReponseTemplate
        {
            get;
        }

        string ResponseContent();
    }
}
