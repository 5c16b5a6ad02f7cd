using System.Text.RegularExpressions;

namespace ZalvoLio.Frame.WeixinFWH 
{
    /// <summary>
    /// 微信返回错误信息
    /// </summary>
    public class WeiXinErrResult
    {
        /// <summary>
        /// Matches the exact text {"errcode":N,"errmsg":"..."} with no whitespace and in that key
        /// order. A reply with errcode 0 matches as well.
        /// </summary>
        public static Regex FileUploadReg = new Regex(@"{\""errcode\"":(?<errcode>.*?),\""errmsg\"":\""(?<errmsg>.*?)\""}", RegexOptions.IgnoreCase);

        /// <summary>
        /// 错误码
        /// </summary>
        public int errcode { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string errmsg { get; set; }

        /// <summary>
        /// 测试返回是否是错误信息
        /// </summary>
        /// <param name="re"></param>
        /// <returns></returns>
        public static bool isErrResult(string re)
        {
            // Passing null throws, because Regex.Match rejects a null input.
            return FileUploadReg.Match(re).Success;
        }
    }
}
