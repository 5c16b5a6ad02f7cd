using System.Web;
using System.Text.RegularExpressions;

namespace ZalvoLio.Common.Web
{
    public static class Detection
    {
        public static bool IsMobileDev()
        {
            // UserAgent can be null for some clients; it is then matched as empty text.
            return Regex.IsMatch(HttpContext.Current.Request.UserAgent ?? string.Empty,@"(ipad|iphone|android|windows\sphone)",RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 返回新对话框窗口的标题
        /// </summary>
        /// <param name="s">默认的标题</param>
        /// <returns></returns>
        public static string DialogTitle(string s)
        {
            // A non-blank "title" query value overrides the default, so the caller can name the
            // dialog.
            string title = HttpContext.Current.Request.QueryString["title"];
            if(string.IsNullOrWhiteSpace(title))
                return s;

            return title;
        }
    }
}
