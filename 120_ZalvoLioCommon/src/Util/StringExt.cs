using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 字符串扩展. Except where noted, a null string throws NullReferenceException as the
    /// string methods do, so callers pass empty text instead of null.
    /// </summary>
    public static class StringExt
    {
        private static readonly Regex HtmlTagRegex = new Regex(@"<[^>]*>", RegexOptions.Compiled);
        private static readonly Regex HtmlBreakRegex = new Regex(@"<\s*br\s*/?\s*>|<\s*/\s*(p|div|li|tr|h[1-6])\s*>", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// 去除SQL注入字符: the single quote, ';', "--", "/*" and "*/" are removed, so the text
        /// can stand inside a quoted SQL literal. "O'Neil; --x" becomes "ONeil x".
        /// </summary>
        public static string ReplaceSqlInjectChar(this string str)
        {
            return str.Replace("'", string.Empty)
                      .Replace(";", string.Empty)
                      .Replace("--", string.Empty)
                      .Replace("/*", string.Empty)
                      .Replace("*/", string.Empty);
        }

        /// <summary>
        /// 去除HTML标签, keeping the text between them ("&lt;p&gt;Hello&lt;/p&gt;" gives "Hello");
        /// entities such as &amp;nbsp; are left as they are. Null or empty text is returned as is.
        /// </summary>
        public static string ClearHtml(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            return HtmlTagRegex.Replace(str, string.Empty);
        }

        /// <summary>
        /// 是否含有HTML标签.
        /// </summary>
        public static bool HasHtml(this string str)
        {
            return !string.IsNullOrEmpty(str) && HtmlTagRegex.IsMatch(str);
        }

        /// <summary>
        /// 是否含有指定的HTML标签(不分大小写)，如 new[] { "table" } 时含"&lt;table"即为true；
        /// null或空文本为false.
        /// </summary>
        public static bool IncludeSpecifyHtml(this string str, string[] tagNames)
        {
            if (string.IsNullOrEmpty(str) || tagNames == null)
            {
                return false;
            }
            foreach (string tag in tagNames)
            {
                if (!string.IsNullOrWhiteSpace(tag) && Regex.IsMatch(str, @"<\s*" + Regex.Escape(tag.Trim()) + @"\b", RegexOptions.IgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 去除换行: CR and LF are removed. Null or empty text is returned as is.
        /// </summary>
        public static string ClearLine(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            return str.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        /// <summary>
        /// 将换行替换为&lt;br/&gt;: "\r\n", "\n" and a lone "\r" each become one "&lt;br/&gt;".
        /// Null or empty text is returned as is.
        /// </summary>
        public static string LineToBR(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            return str.Replace("\r\n", "<br/>").Replace("\n", "<br/>").Replace("\r", "<br/>");
        }

        /// <summary>
        /// 生成手机端显示的纯文本: line breaks, paragraph and block ends become "\n", other tags
        /// are removed and HTML entities are decoded ("&lt;p&gt;a&amp;amp;b&lt;/p&gt;x" gives
        /// "a&amp;b\nx"). Null or empty text is returned as is.
        /// </summary>
        public static string HtmlDataClearingForMobile(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            string text = HtmlBreakRegex.Replace(str, "\n");
            text = HtmlTagRegex.Replace(text, string.Empty);
            return HttpUtility.HtmlDecode(text).Replace('\u00a0', ' ').Trim();
        }

        /// <summary>
        /// 转义后放入JSON或单引号JavaScript字符串: backslash, both quotes, CR, LF and tab are
        /// escaped with a backslash. Null gives an empty string.
        /// </summary>
        public static string ReplaceJsonEscapeChar(this string str)
        {
            if (str == null)
            {
                return string.Empty;
            }
            return str.Replace("\\", "\\\\")
                      .Replace("'", "\\'")
                      .Replace("\"", "\\\"")
                      .Replace("\r", "\\r")
                      .Replace("\n", "\\n")
                      .Replace("\t", "\\t");
        }

        /// <summary>
        /// Base64编码(UTF-8).
        /// </summary>
        public static string Base64Encode(this string str)
        {
            return Base64Encode(str, "utf-8");
        }

        /// <summary>
        /// 按指定编码名称(如"utf-8")进行标准Base64编码.
        /// </summary>
        public static string Base64Encode(this string str, string encodingName)
        {
            return Convert.ToBase64String(Encoding.GetEncoding(encodingName).GetBytes(str));
        }

        /// <summary>
        /// Base64解码(UTF-8): the reverse of Base64Encode.
        /// </summary>
        public static string Base64Decode(this string str)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(str));
        }

        /// <summary>
        /// 对象序列化为JSON字符串 (Newtonsoft.Json).
        /// </summary>
        public static string ToJsonString(this object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// MD5哈希: 32 lowercase hex digits of the UTF-8 bytes; blank text is returned as is.
        /// </summary>
        public static string GetMd5HashCode(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// XML转义: &amp; &lt; &gt; &quot; &apos; for use inside XML text or attribute values; null
        /// stays null.
        /// </summary>
        public static string XmlEncode(this string str)
        {
            return System.Security.SecurityElement.Escape(str);
        }

        /// <summary>
        /// XML反转义: the reverse of XmlEncode (the five predefined entities); null stays null.
        /// </summary>
        public static string XmlDecode(this string str)
        {
            if (str == null)
            {
                return null;
            }
            return str.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        /// <summary>
        /// 数字转中文数字，如 1 转为“一”、10 转为“十”、21 转为“二十一”、105 转为“一百零五”。
        /// Negative numbers get a leading “负”.
        /// </summary>
        public static string NumberToChineseNumber(this int number)
        {
            const string digits = "零一二三四五六七八九";
            string[] units = { "", "十", "百", "千" };
            string[] sections = { "", "万", "亿" };
            if (number == 0)
            {
                return "零";
            }
            long n = number;
            string sign = n < 0 ? "负" : "";
            n = Math.Abs(n);
            StringBuilder sb = new StringBuilder();
            int sectionIndex = 0;
            // True when the part already written (the lower sections) needs a 零 before it, i.e.
            // it starts below the thousands place: 一万零五, 一亿零五.
            bool lowerNeedsZero = false;
            while (n > 0)
            {
                int section = (int)(n % 10000);
                n /= 10000;
                if (section > 0)
                {
                    StringBuilder sec = new StringBuilder();
                    bool zero = false;
                    for (int i = 0, v = section; i < 4 && v > 0; i++, v /= 10)
                    {
                        int d = v % 10;
                        if (d == 0)
                        {
                            if (sec.Length > 0) zero = true;
                        }
                        else
                        {
                            if (zero) { sec.Insert(0, '零'); zero = false; }
                            sec.Insert(0, digits[d] + units[i]);
                        }
                    }
                    sec.Append(sections[sectionIndex]);
                    if (sb.Length > 0 && lowerNeedsZero)
                    {
                        sec.Append('零');
                    }
                    sb.Insert(0, sec.ToString());
                    lowerNeedsZero = section < 1000;
                }
                else if (sb.Length > 0)
                {
                    lowerNeedsZero = true;
                }
                sectionIndex++;
            }
            string result = sb.ToString();
            // 10-19 read 十, 十一 … rather than 一十, 一十一.
            if (result.StartsWith("一十"))
            {
                result = result.Substring(1);
            }
            return sign + result;
        }

        /// <summary>
        /// 字符串转枚举 (by member name, case ignored).
        /// </summary>
        public static T ToEnum<T>(this string str) where T : struct
        {
            return (T)System.Enum.Parse(typeof(T), str, true);
        }

        /// <summary>
        /// 截取摘要：宽度（ASCII 记 1，其他字符记 2）不超过 maxWidth 的字符串原样返回；
        /// 否则取至多 length 个字符、宽度不超过 width 的前段并接 "..."。
        /// </summary>
        public static string GetString(int length, string str, int width, int maxWidth)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            int total = 0;
            foreach (char c in str)
            {
                total += c < 128 ? 1 : 2;
            }
            if (total <= maxWidth)
            {
                return str;
            }
            int used = 0;
            int count = 0;
            while (count < str.Length && count < length && used + (str[count] < 128 ? 1 : 2) <= width)
            {
                used += str[count] < 128 ? 1 : 2;
                count++;
            }
            return str.Substring(0, count) + "...";
        }
    }
}
