/*
 * Calendar helpers built on Sunday-start weeks, where week 1 of a month begins at the first Sunday
 * inside that month. FirstSundayDate finds that Sunday. WeekCount counts weeks from it to the
 * Saturday after the month's last day. CurrentWeek and WeekDayRange step from it one week at a
 * time. Days before the first Sunday belong to the previous month's last week. Quarter lookup, day
 * counts, start and end of day, and forwarders to CRMBusinessUtil.ToCRMDateTime complete the set.
 */
using System;
using System.Linq.Expressions;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 提供日期操作扩展方法
    /// </summary>
    public static class DateTimeExt
    {
        /// <summary>
        /// Shared format patterns, internal to this assembly; ToCommonFormat uses the date-time
        /// one.
        /// </summary>
        internal const string DATETIME_COMMONFORMAT = "yyyy-MM-dd HH:mm:ss";
        internal const string DATE_COMMONFORMAT = "yyyy-MM-dd";

        /// <summary>
        /// 计算日期是当月第几周
        /// </summary>
        /// <param name="dt">日期</param>
        /// <returns>
        /// 第几周
        /// </returns>
        /// <exception cref="ZalvoLio.Common.Exception.BusinessException">无法计算日期对应所在周</exception>
        public static int CurrentWeek(this DateTime dt)
        {
            // A date before its month's first Sunday is counted in the previous month. For
            // example, the 3rd of a month starting Wednesday, whose first Sunday is the 5th.
            // FirstSundayDate on the previous month's last day gives that month's first Sunday.
            DateTime sundayDate = FirstSundayDate(dt);
            if (sundayDate > dt)
            {
                sundayDate = FirstSundayDate(new DateTime(dt.Year, dt.Month, 1).AddDays(-1));
            }
            // Steps one week at a time from sundayDate and returns the 1-based index of the 7-day
            // window holding dt. If none matches within the week count, it throws.
            int weekCount = WeekCount(sundayDate);
            for (int i = 1; i <= weekCount; i++)
            {
                if (dt >= sundayDate && dt < sundayDate.AddDays(7))
                    return i;
                sundayDate = sundayDate.AddDays(7);
            }
            throw new BusinessException("无法计算日期对应所在周");
        }
        /// <summary>
        /// 计算日期是第几季度
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static int CurrentQuarter(this DateTime dt)
        {
            if (dt.Month >= 1 && dt.Month <= 3)
                return 1;
            else if (dt.Month >= 4 && dt.Month <= 6)
                return 2;
            else if (dt.Month >= 7 && dt.Month <= 9)
                return 3;
            else if (dt.Month >= 10 && dt.Month <= 12)
                return 4;
            else
                return 1;
        }

        /// <summary>
        /// 获取最近的周日（开始为周日）
        /// </summary>
        /// <param name="dt">日期</param>
        /// <returns>周日日期</returns>
        public static DateTime SundayDate(this DateTime dt)
        {
            //dt.DayOfWeek == (day 周日 0  周一 1...)
            return dt.AddDays(-(int)dt.DayOfWeek);
        }

        /// <summary>
        /// 获取当月的第一个周日日期
        /// </summary>
        /// <param name="dt">日期</param>
        /// <returns>周日日期</returns>
        public static DateTime FirstSundayDate(this DateTime dt)
        {
            // SundayDate moves the 1st back to the Sunday on or before it. If that Sunday lies in
            // the previous month, 7 - DayOfWeek is 7 - 0, so it moves one week forward. A month
            // starting Wednesday gives the 5th; a month starting Sunday gives the 1st.
            DateTime firstDate = new DateTime(dt.Year, dt.Month, 1);
            
            DateTime realFirstDate = firstDate.SundayDate();


            if (firstDate.Year != realFirstDate.Year || firstDate.Month != realFirstDate.Month)
            {
                firstDate = realFirstDate.AddDays(7 - (int)realFirstDate.DayOfWeek);
            }

            return firstDate;
        }

        /// <summary>
        /// 计算日期所属月份有几周
        /// </summary>
        /// <param name="dt">日期</param>
        /// <returns>周数</returns>
        public static int WeekCount(this DateTime dt)
        {
            //第一周周日
            DateTime fSunday = new DateTime(dt.Year, dt.Month, 1).FirstSundayDate();
            //最后一天所在周的周六

            DateTime lastDay = new DateTime(dt.Year, dt.Month, 1);
            // Moves to the month's last day, then forward to the Saturday of its week.
            lastDay = lastDay.AddMonths(1);
            DateTime lSunday = lastDay.AddDays(-1);
            lSunday = lSunday.AddDays(6 - (int)lSunday.DayOfWeek);
            // The days between the first Sunday and that Saturday, plus one, divided by 7. A
            // 30-day month starting Wednesday has its first Sunday on the 5th and a last day on
            // Thursday the 30th, whose Saturday is two days later. That is 27 days, and (27+1)/7 =
            // 4 weeks.
            TimeSpan dif = lSunday - fSunday;
            return (dif.Days + 1) / 7;
        }

        /// <summary>
        /// 与date对应年月的天数
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static int DayCount(this DateTime dt)
        {
            // DaysInMonth accounts for leap-year February.
            return DateTime.DaysInMonth(dt.Year, dt.Month);
        }

        /// <summary>
        /// year年month月的天数
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <returns>天数</returns>
        public static int DayCount(int year, int month)
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for an invalid year or
            // month.
            return DateTimeExt.DayCount(new DateTime(year, month, 1));
        }

        /// <summary>
        /// 获取对应的周范围
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <param name="week">周</param>
        /// <returns>日期;例如:2011/01/01-2011/01/07 </returns>
        public static string WeekDayRange(this int year, int month, int week)
        {
            // A week outside 1 to the month's week count returns an empty string.
            DateTime dt = new DateTime(year, month, 1);
            int weekCount = WeekCount(dt);

            if (week > 0 && week <= weekCount)
            {
                DateTime start = FirstSundayDate(dt);
                DateTime lastDay = new DateTime(dt.Year, dt.Month, 1);
                lastDay = lastDay.AddMonths(1);
                DateTime end = lastDay.AddDays(-1);//当月的最后一天
                // end is the Saturday of the week holding the month's last day.
                end = end.AddDays(6- (int)end.DayOfWeek);//最后一天所在周的周六

                for (int i = 1; i <= weekCount;i++)
                {
                    //如果周日期部分落在申请的月份
                    if (start <= end)
                    {
                        // Returns the Sunday and the following Saturday as year/month/day with no
                        // zero padding, and the Saturday may fall in the next month. In the month
                        // above, week 4 runs from the 26th to the 1st of the next month.
                        if (i == week) //已经找到相应周
                            return string.Format("{0}/{1}/{2}-{3}/{4}/{5}",start.Year,start.Month,
                                start.Day,start.AddDays(6).Year,start.AddDays(6).Month,start.AddDays(6).Day);

                    }
                    start = start.AddDays(7);
                }

                return string.Empty;
            }
            return "";

        }

        /// <summary>
        /// 将当前时间转为当天的凌晨0点0分0秒0毫秒
        /// </summary>
        /// <param name="dt">当前时间</param>
        /// <returns>当天最早时间</returns>
        public static DateTime ToMorning(this DateTime dt)
        {
            // The constructor used sets no Kind, so the result's Kind is Unspecified.
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0);
        }
        /// <summary>
        /// 将当前时间转为当天的深夜23点59分59秒 
        /// </summary>
        /// <param name="dt">当前时间</param>
        /// <returns>当天晚上最晚时间</returns>
        public static DateTime ToLateNight(this DateTime dt)
        {
            // Seconds are 59 and milliseconds 0, so times later within the final second compare
            // greater. The Kind is Unspecified.
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
        }

        /// <summary>
        /// 可空时间转为当天最早时间；null 仍为 null
        /// </summary>
        public static DateTime? ToMorning(this DateTime? dt)
        {
            // Null stays null; a value goes to the non-nullable overload.
            return dt.HasValue ? dt.Value.ToMorning() : (DateTime?)null;
        }

        /// <summary>
        /// 可空时间转为当天最晚时间；null 仍为 null
        /// </summary>
        public static DateTime? ToLateNight(this DateTime? dt)
        {
            // Null stays null; a value goes to the non-nullable overload.
            return dt.HasValue ? dt.Value.ToLateNight() : (DateTime?)null;
        }

        /// <summary>
        /// 转换为通用格式：yyyy-MM-dd HH:mm:ss
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string ToCommonFormat(this DateTime dt)
        {
            // Uses the 24-hour date-time pattern defined above.
            return dt.ToString(DateTimeExt.DATETIME_COMMONFORMAT);
        }

        /// <summary>
        /// 转换为CRM的显示格式（CRMBusinessUtil.ToCRMDateTime）
        /// </summary>
        public static string ToCRMDateTime(this DateTime dt, bool isShortdate = false)
        {
            // Forwards to the DateTime overload with the same isShortdate rules.
            return CRMBusinessUtil.ToCRMDateTime(dt, isShortdate);
        }

        /// <summary>
        /// 转换为CRM的显示格式（CRMBusinessUtil.ToCRMDateTime），空值为空串
        /// </summary>
        public static string ToCRMDateTime(this DateTime? dt, bool isShortdate = false)
        {
            // Forwards to the nullable overload, which returns "" for null.
            return CRMBusinessUtil.ToCRMDateTime(dt, isShortdate);
        }
    }
}
