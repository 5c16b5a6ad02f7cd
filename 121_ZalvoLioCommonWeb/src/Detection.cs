using System.Web;

namespace ZalvoLio.Common.Web
{
    public static class Detection
    {
        /// <summary>
        /// Matches the user agent case-insensitively against iPad, iPhone, Android and Windows
        /// Phone; a request with no user agent is matched as empty text.
        /// </summary>
        public static bool IsMobileDev()
        {
            return System.Text.RegularExpressions.Regex.IsMatch(HttpContext.Current.Request.UserAgent ?? string.Empty, @"(ipad|iphone|android|windows\sphone)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Returns the "title" query string value when it has visible text, otherwise the supplied
        /// fallback.
        /// </summary>
        public static string DialogTitle(string s)
        {
            var title = HttpContext.Current.Request.QueryString["title"];

            if (string.IsNullOrWhiteSpace(title))
            {
                return s;
            }
            else
            {
                return title;
            }
        }
    }
}
