/*
 * Two application kinds; MessageApp is 0 and therefore the default value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    public enum AppType
    {
        MessageApp,
        HtmlApp
    }
}
