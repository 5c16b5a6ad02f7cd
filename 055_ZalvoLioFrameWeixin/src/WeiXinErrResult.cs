/*
 * Maps an error reply's errcode and errmsg, and tests raw reply text for such a reply.
 */
namespace ZalvoLio.Frame.Weixin
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 微信接口的错误应答
    /// </summary>
    public class WeiXinErrResult
    {
        [JsonProperty("errcode")]
        public int ErrCode { get; set; }

        [JsonProperty("errmsg")]
        public string ErrMsg { get; set; }

        /// <summary>
        /// 应答是否为错误：JSON 对象里有非0的 errcode
        /// </summary>
        public static bool isErrResult(string re)
        {
            if (string.IsNullOrWhiteSpace(re))
                return false;
            try
            {
                var obj = JObject.Parse(re);
                JToken code;
                // Only an integer errcode other than 0 counts; an errcode of 0, or one given as a
                // string, is not an error.
                return obj.TryGetValue("errcode", out code) && code.Type == JTokenType.Integer && (long)code != 0;
            }
            catch (JsonException)
            {
                // Text that is not a JSON object also counts as no error.
                return false;
            }
        }
    }
}
