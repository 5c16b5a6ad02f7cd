/*
 * Formats dates relative to today as short Chinese labels (今日, 昨日, 前日) or as month-day and
 * year-month-day strings. The string, object and nullable overloads parse or unwrap their input
 * and feed the DateTime core. The range overloads join two formatted ends. TaskInspection2Html
 * turns a coded progress string into HTML marks. Encrypt and Dencrypt apply a repeating XOR with
 * the static Key field and write each character code plus 13 as a '+'-terminated number. The
 * static TaskInspectionOK and Key fields are shared by these methods.
 */
using System;
using System.Linq;
using System.Text;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 用于格式化Crm服务器后台发送给客户端的数据
    /// 或格式化客户端从服务器端获取的数据
    /// 数据格式见 CRM数据格式规范.doc
    /// </summary>
    public partial class CRMBusinessUtil
    {
        #region CRM日期格式化方法
        /// <summary>
        /// Null gives an empty string; a value goes to the DateTime overload.
        /// </summary>
        public static string ToCRMDateTime(DateTime? date, bool isShortdate = false)
        {
            if (date.HasValue)
                return ToCRMDateTime(date.Value, isShortdate);

            return string.Empty;
        }

        /// <summary>
        /// Compares against the local DateTime.Today on every call, so the same input can get a
        /// different label on a later day. Branches: other year, same day, same month, other month
        /// of the same year.
        /// </summary>
        public static string ToCRMDateTime(DateTime date, bool isShortdate = false)
        {
            DateTime today = DateTime.Today;

            // A time of exactly midnight (hour, minute and second all zero) is treated as a
            // date-only value and shown without a time, even when the long form was asked for.
            // Milliseconds are not checked.
            isShortdate = ((date.Hour == 0 && date.Minute == 0 && date.Second == 0) || isShortdate);

            if (today.Year == date.Year)
            {
                // Today gives "今日", followed by HH:mm in the long form.
                if (today.Month == date.Month && today.Day == date.Day)
                {
                    if (isShortdate == false)
                        return string.Format("今日 {0:HH:mm}", date);
                    else
                        return "今日";
                }
                else if (today.Month == date.Month)
                {
                    // The difference is taken only within the same month. If today is the 10th and
                    // date is the 8th at 14:05, dayDif is 2 and the long form is "前日 14:05". The
                    // last day of the previous month takes the other-month branch and shows MM-dd.
                    // A later day in this month gives a negative dayDif and also falls through to
                    // MM-dd.
                    int dayDif = today.Day - date.Day;
                    if (isShortdate)
                    {
                        if (dayDif == 1)
                            return "昨日";
                        else if (dayDif == 2)
                            return "前日";
                        return string.Format("{0:MM-dd}", date);
                    }
                    else
                    {
                        if (dayDif == 1)
                            return string.Format("昨日 {0:HH:mm}", date);
                        else if (dayDif == 2)
                            return string.Format("前日 {0:HH:mm}", date);
                        return string.Format("{0:MM-dd HH:mm}", date);
                    }

                }
                else
                {
                    // Another month of the current year shows month-day without the year.
                    if (isShortdate == false)
                        return string.Format("{0:MM-dd HH:mm}", date);
                    else
                        return string.Format("{0:MM-dd}", date);

                }
            }
            else
            {
                //yyyy-MM-dd
                if (isShortdate == false)
                    return string.Format("{0:yyyy-MM-dd HH:mm}", date);
                else
                    return string.Format("{0:yyyy-MM-dd}", date);
            }
        }

        /// <summary>
        /// Returns only the time part as zero-padded 24-hour "HH:mm", so a parsed 9:05 gives
        /// "09:05". Unparseable input gives "".
        /// </summary>
        public static string ToCRMDateTime2(string date)
        {
            DateTime time;
            if (DateTime.TryParse(date, out time))
            {
                return time.Hour.ToString().PadLeft(2, '0') + ":" + time.Minute.ToString().PadLeft(2, '0');
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// True only when both strings parse and fall on the same calendar day; the times are
        /// ignored. If either parse fails, the result is false.
        /// </summary>
        public static bool DateComparer(string date1, string date2)
        {
            DateTime time1, time2;
            if (DateTime.TryParse(date1, out time1) && DateTime.TryParse(date2, out time2))
            {
                if (time1.Date == time2.Date)
                    return true;
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// TryParse uses the current culture. Unparseable or null input returns "" instead of
        /// throwing.
        /// </summary>
        public static string ToCRMDateTime(string date, bool isShortdate = false)
        {
            DateTime time;
            if (DateTime.TryParse(date, out time))
            {
                return ToCRMDateTime(time, isShortdate);
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Goes through date.ToString() and the string overload, so a null argument throws instead
        /// of returning an empty string.
        /// </summary>
        public static string ToCRMDateTime(object date, bool isShortdate = false)
        {
            return ToCRMDateTime(date.ToString(), isShortdate);
        }

        /// <summary>
        /// Each end is formatted separately, so a null end becomes "", and the private overload
        /// then merges the two.
        /// </summary>
        public static string CRMDateTimeRange(DateTime? date1, DateTime? date2, bool isShortdate = false)
        {
            return CRMDateTimeRange(CRMBusinessUtil.ToCRMDateTime(date1, isShortdate),
                                    CRMBusinessUtil.ToCRMDateTime(date2, isShortdate));
        }

        public static string CRMDateTimeRange(DateTime date1, DateTime date2, bool isShortdate = false)
        {
            return CRMDateTimeRange(CRMBusinessUtil.ToCRMDateTime(date1, isShortdate),
                                  CRMBusinessUtil.ToCRMDateTime(date2, isShortdate));
        }

        public static string CRMDateTimeRange(string date1, string date2, bool isShortdate = false)
        {
            return CRMDateTimeRange(CRMBusinessUtil.ToCRMDateTime(date1, isShortdate),
                                   CRMBusinessUtil.ToCRMDateTime(date2, isShortdate));
        }
        public static string CRMDateTimeRange(object date1, object date2, bool isShortdate = false)
        {
            return CRMDateTimeRange(CRMBusinessUtil.ToCRMDateTime(date1, isShortdate),
                                   CRMBusinessUtil.ToCRMDateTime(date2, isShortdate));
        }
        /// <summary>
        /// Identical strings collapse to one, so two midnight values on today give "今日". Otherwise
        /// they are joined with " ~ ": a null start and a today end give " ~ 今日", and two empty
        /// ends give "".
        /// </summary>
        private static string CRMDateTimeRange(string s1, string s2)
        {
            if (s1 == s2)
                return s1;

            return string.Format("{0} ~ {1}", s1, s2);
        }

        /// <summary>
        /// DateTime.Now is used only for its year. The same year gives "MM-dd", any other gives
        /// "yyyy-MM-dd", and the time is never shown.
        /// </summary>
        public static string CRMDateTimeNumber(DateTime date)
        {
            DateTime today = DateTime.Now;

            if (date.Year == today.Year)
                return date.ToString("MM-dd");

            return date.ToString("yyyy-MM-dd");
        }
        #endregion

        #region 任务进度表现格式转换 OK

        /// <summary>
        /// The first character of info is a type code. For types 1 and 2 the rest is six digits hh
        /// mm ss giving a delay, and "000000" (TaskInspectionOK) means on time. Type 3 carries a
        /// six-digit target group followed by a summary group. An unknown type code returns an
        /// empty string.
        /// </summary>
        public static string TaskInspection2Html(string info)
        {
            StringBuilder html = new StringBuilder();

            // Empty input shows a single "■" mark and returns before any Substring call.
            if (info.Length == 0)
            {
                html.Append("<span class='mark'>■</span>");
                return html.ToString();
            }
            string typeChar = info.Substring(0, 1);

            // Drops the type character so that info holds only the digit groups.
            info = info.Substring(1, info.Length - 1);


            switch (typeChar)
            {
                // Type 1: "1000000" gives "√"; "1001530" has hour "00", so it shows red "(15:30)";
                // "1012005" shows red "(+01 20:05)". At least six digits must follow or Substring
                // throws.
                case "1":
                    {
                        if (info == TaskInspectionOK)
                            html.Append("√");
                        else
                        {
                            string hourString = info.Substring(0, 2);
                            string minString = info.Substring(2, 2);
                            string secondString = info.Substring(4, 2);

                            if (hourString == "00")
                                html.Append(string.Format("<span  style='color:red;'>({0}:{1})</span>", minString, secondString));
                            else
                                html.Append(string.Format("<span  style='color:red;'>(+{0} {1}:{2})</span>"
                                            , hourString, minString, secondString));
                        }

                        break;
                    }
                case "2":
                    {
                        // Type 2 differs only in that an empty remainder (input "2") shows the "■"
                        // mark.
                        if (info == "")
                            html.Append("<span class='mark'>■</span>");
                        else
                        {
                            if (info == TaskInspectionOK)
                                html.Append("√");
                            else
                            {
                                string hourString = info.Substring(0, 2);
                                string minString = info.Substring(2, 2);
                                string secondString = info.Substring(4, 2);

                                if (hourString == "00")
                                    html.Append(string.Format("<span  style='color:red;'>({0}:{1})</span>"
                                            , minString, secondString));
                                else
                                    html.Append(string.Format("<span  style='color:red;'>(+{0} {1}:{2})</span>"
                                            , hourString, minString, secondString));
                            }
                        }
                        break;
                    }
                case "3":
                    {
                        // At least six characters must follow the type code. The first six are the
                        // target delay and anything after them is the summary delay.
                        string allocString = info.Substring(0, 6);
                        string inputString = string.Empty;
                        string hourString = string.Empty;
                        string minString = string.Empty;
                        string secondString = string.Empty;
                        if (info.Length > 6)
                            inputString = info.Substring(6, info.Length - 6);
                        else
                            inputString = "";

                        // When both parts are on time, a single "√" is shown with no line break.
                        if (allocString == TaskInspectionOK && inputString == TaskInspectionOK)
                            html.Append("√");
                        else
                        {
                            // Otherwise two lines are joined by <br/>: the target status, then the
                            // summary status, each a check or a red delay with a tooltip.
                            // "3000000" gives a target check, then the "总结没有提交" mark because the
                            // summary is empty.
                            if (allocString == TaskInspectionOK)
                            {
                                html.Append("<span title='目标按时提交'>√</span>");
                            }
                            else
                            {
                                hourString = allocString.Substring(0, 2);
                                minString = allocString.Substring(2, 2);
                                secondString = allocString.Substring(4, 2);
                                if (hourString == "00")
                                    html.Append(string.Format("<span  style='color:red;' title='目标延迟提交'>({0}:{1})</span>"
                                             , minString, secondString));
                                else
                                    html.Append(string.Format("<span  style='color:red;' title='目标延迟提交'>(+{0} {1}:{2})</span>"
                                            , hourString, minString, secondString));

                            }
                            html.Append("<br/>");

                            if (inputString == "")
                                html.Append("<span class='mark' title='总结没有提交'>■</span>");
                            else if (inputString == TaskInspectionOK)
                                html.Append("√");
                            else
                            {
                                hourString = inputString.Substring(0, 2);
                                minString = inputString.Substring(2, 2);
                                secondString = inputString.Substring(4, 2);
                                if (hourString == "00")
                                    html.Append(string.Format("<span  style='color:red;' title='总结延迟提交'>({0}:{1})</span>"
                                            , minString, secondString));
                                else
                                    html.Append(string.Format("<span  style='color:red;' title='总结延迟提交'>(+{0} {1}:{2})</span>"
                                            , hourString, minString, secondString));

                            }
                        }

                        break;
                    }
                default:
                    break;
            }

            return html.ToString();
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strCon"></param>
        /// <returns></returns>
        public static string Encrypt(string strCon)
        {
            // Empty input is returned as is; null throws at Length.
            if (strCon.Length == 0)
                return strCon;

            int j, k, i;
            char[] cArray = strCon.ToCharArray();
            StringBuilder str = new StringBuilder();
            // j holds the key length. The outer loop walks the text in key-length blocks and the
            // inner loop pairs position k+i with key character i, so character n is combined with
            // Key[n % key length].
            j = Key.Length;
            for (k = 0; k < cArray.Length; k = k + j)
            {
                for (i = 0; i < j; i++)
                {
                    if ((k + i) < cArray.Length)
                    {
                        // Through the byte casts, only the low 8 bits of the text and key
                        // characters are XORed. A zero result (text equal to key in the low byte)
                        // is replaced by the key character, so no zero code is written.
                        cArray[k + i] = (char)((byte)cArray[k + i] ^ (byte)Key[i]);
                        if (cArray[k + i] == ((byte)0))
                            cArray[k + i] = (char)Key[i];
                    }
                }
            }
            k = 0;
            while (k < cArray.Length)
            {
                // Each code is written as its value plus 13 followed by '+', so code 65 gives
                // "78+". The output always ends in '+'.
                str.Append(((int)(byte)cArray[k] + 13));
                str.Append('+');
                k++;
            }
            return str.ToString();
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="encryptString"></param>
        /// <returns></returns>
        public static string Dencrypt(string encryptString)
        {
            // Empty input is returned unchanged.
            if (encryptString.Length == 0) return encryptString;
            int j = 0;
            int k = 0;
            int i = Key.Length;
            // Reverses the serialization: it splits on '+', dropping the empty trailing piece, and
            // subtracts 13 from each number, so "78+" gives code 65. A piece that is not an
            // integer makes Convert.ToInt32 throw.
            char[] cArray = encryptString.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries)
                                .Select(bytchar => (char)(Convert.ToInt32(bytchar) - 13)).ToArray();
            char[] dArray = new char[cArray.Length];
            j = 0;
            // Uses the same block walk and key pairing as Encrypt: position j+k is XORed with
            // Key[k], and a zero result is replaced by that key character.
            while (j < cArray.Length)
            {
                k = 0;
                while (k < i)
                {
                    if ((j + k) < cArray.Length)
                    {
                        dArray[j + k] = (char)((byte)cArray[j + k] ^ (byte)Key[k]);
                        if (dArray[j + k] == ((byte)0))
                            dArray[j + k] = (char)Key[k];
                    }
                    k++;
                }
                j = j + i;
            }
            return string.Join("", dArray);
        }

        /// <summary>
        /// The six-digit group that TaskInspection2Html treats as "on time".
        /// </summary>
        private static string TaskInspectionOK = "000000";
        /// <summary>
        /// Used by both Encrypt and Dencrypt. Its length sets the block size, and text only decodes
        /// with the same value that encoded it.
        /// </summary>
        private static string Key = "ENCRYPTION_KEY_PLACEHOLDER";
        #endregion
    }
}
