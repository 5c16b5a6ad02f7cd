using System;
using System.Globalization;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 中国农历日期：按农历(ChineseLunisolarCalendar)换算公历日期。
    /// 调用方只取农历年(Year)，作为存储过程的 @ISSLYear/@slYear 参数。
    /// </summary>
    public class ChinaDateTime
    {
        private static readonly ChineseLunisolarCalendar Calendar = new ChineseLunisolarCalendar();

        public ChinaDateTime(DateTime date)
        {
            this.Year = Calendar.GetYear(date);
        }

        /// <summary>
        /// 农历年(如公历 2024-02-09 属农历 2023 年，2024-02-10 起为 2024 年)
        /// </summary>
        public int Year { get; private set; }
    }
}
