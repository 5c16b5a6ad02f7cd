/*
 * Base for API responses, with errcode and errmsg.
 */
namespace ZalvoLio.Frame.WeixinQYH
{
    public class WeiXinErrResult
    {
        public int errcode
        {
            get;
            set;
        }

        public string errmsg
        {
            get;
            set;
        }

        public static System.Text.RegularExpressions.Regex FileUploadReg = new System.Text.RegularExpressions.Regex("{\"errcode\":(?<errcode>.*?),\"errmsg\":\"(?<errmsg>.*?)\"}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        /// <summary>
        /// The pattern needs "errcode" followed directly by ,"errmsg":" with no spaces. It matches
        /// anywhere in the string, so a body with errcode 0 also returns true. Regex.Match throws
        /// on a null string.
        /// </summary>
        public static bool isErrResult(string re)
        {
            var m = FileUploadReg.Match(re);

            return m.Success;
        }
    }
}
