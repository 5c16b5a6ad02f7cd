/*
 * Stores a mail timestamp as a UTC instant plus the sender's offset, parsed from raw header bytes.
 * TryParse first matches the IMAP INTERNALDATE form with a regex and otherwise falls back to
 * MimeKit's RFC 5322 date parser. ToString rebuilds the sender's local time for formatting.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalvoLio.Frame.Mail.Mime.Headers
{
    /// <summary>
    /// 邮件里的时间：UTC 时间与写信方的时区
    /// </summary>
    [Serializable]
    public class MailDateTime
    {
        /// <summary>
        /// The groups are 1 day, 2 month abbreviation, 3 year, 4 to 6 time, 7 offset sign, and 8
        /// and 9 offset hours and minutes.
        /// </summary>
        private static readonly Regex ImapDate = new Regex(@"^\s*(\d{1,2})-([A-Za-z]{3})-(\d{4}) (\d{2}):(\d{2}):(\d{2}) ([+-])(\d{2})(\d{2})\s*$");
        private static readonly string[] Months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        private readonly DateTime _universalTime;
        private readonly TimeSpan _timeZone;

        public MailDateTime(DateTimeOffset value)
        {
            _universalTime = value.UtcDateTime;
            _timeZone = value.Offset;
        }

        /// <summary>
        /// UTC 时间
        /// </summary>
        public DateTime UniversalTime
        {
            get { return _universalTime; }
        }

        /// <summary>
        /// 时区（与 UTC 的差）
        /// </summary>
        public TimeSpan TimeZone
        {
            get { return _timeZone; }
        }

        /// <summary>
        /// 解析 Date 头（RFC 5322）或 IMAP 的 INTERNALDATE（如 17-Jul-1996 02:44:25 -0700）；无法解析时为 null
        /// </summary>
        internal static MailDateTime TryParse(byte[] raw)
        {
            if (raw == null || raw.Length == 0)
                return null;
            string text = Encoding.ASCII.GetString(raw);
            Match m = ImapDate.Match(text);
            if (m.Success)
            {
                // FindIndex returns -1 for an unknown abbreviation, so month becomes 0 and the
                // code falls through to the RFC 5322 parser; "Jul" is at index 6 and gives month
                // 7.
                int month = Array.FindIndex(Months, x => string.Equals(x, m.Groups[2].Value, StringComparison.OrdinalIgnoreCase)) + 1;
                if (month > 0)
                {
                    // For 17-Jul-1996 02:44:25 -0700 the offset is 7h, negated to -7h, and
                    // UniversalTime becomes 09:44:25.
                    var offset = new TimeSpan(int.Parse(m.Groups[8].Value, CultureInfo.InvariantCulture), int.Parse(m.Groups[9].Value, CultureInfo.InvariantCulture), 0);
                    if (m.Groups[7].Value == "-")
                        offset = offset.Negate();
                    try
                    {
                        return new MailDateTime(new DateTimeOffset(
                            int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture), month, int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture),
                            int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture), int.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture), int.Parse(m.Groups[6].Value, CultureInfo.InvariantCulture),
                            offset));
                    }
                    catch (ArgumentException)
                    {
                        // A part out of range, such as day 31 in a 30-day month, throws
                        // ArgumentException; the result is then null, and the RFC 5322 parser is
                        // not tried.
                        return null;
                    }
                }
            }
            DateTimeOffset date;
            if (MimeKit.Utils.DateUtils.TryParse(raw, out date))
                return new MailDateTime(date);
            return null;
        }

        /// <summary>
        /// RFC 5322 的写法，如 Wed, 17 Jul 1996 02:44:25 -0700
        /// </summary>
        public override string ToString()
        {
            // Adding the offset to the UTC time gives the sender's wall clock. The kind must be
            // Unspecified because DateTimeOffset rejects a Utc-kind DateTime with a nonzero
            // offset. UTC 09:44:25 with -07:00 formats as 02:44:25 -0700.
            return MimeKit.Utils.DateUtils.FormatDate(new DateTimeOffset(DateTime.SpecifyKind(_universalTime + _timeZone, DateTimeKind.Unspecified), _timeZone));
        }
    }
}
