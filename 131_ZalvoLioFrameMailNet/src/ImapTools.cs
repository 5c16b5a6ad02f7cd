/*
 * Static text helpers for the IMAP wire format: mailbox names to and from modified UTF-7, quoting,
 * date and flag-list formatting, flag parsing from a parsed node, and number parsing with a
 * fallback. The two UTF-7 methods are inverses, and the private constructor leaves only static
 * use.
 */
using System;
using System.Text;
using System.Globalization;

using ZalvoLio.Frame.Mail.Mime.Headers;

namespace ZalvoLio.Frame.Mail.Net {
	internal sealed class ImapTools {
		private ImapTools() {
		}

		public static string ConvertFromModUTF7(string data) {
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < data.Length; i++) {
				if (data[i] != '&') {
					sb.Append(data[i]);
					continue;
				}

				// IndexOf starts at the '&' itself, so offset is at most i only when no '-'
				// follows, and that unterminated run is a parsing error.
				int offset = data.IndexOf('-', i);
				if (offset <= i)
					throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);

				// handle "&-" -> "&"
				if (offset == i + 1) {
					sb.Append('&');
					i = offset;
					continue;
				}

				// The run is base64 with ',' for '/', decoded as big-endian UTF-16; the padding
				// rounds its length up to a multiple of four, so 3 becomes 4, 4 stays 4 and 5
				// becomes 8.
				string value = data.Substring(i + 1, offset - i - 1).Replace(',', '/');
				byte[] bin = Convert.FromBase64String(value.PadRight(((value.Length - 1) | 3) + 1, '='));
				sb.Append(Encoding.BigEndianUnicode.GetString(bin, 0, bin.Length));

				i = offset;
			}
			return sb.ToString();
		}

		public static string ConvertToModUTF7(string data) {
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < data.Length; i++) {
				// Printable ASCII, space through '~', is copied, and '&' gets a following '-' so
				// it reads back as a literal '&'.
				if (data[i] >= ' ' && data[i] < 127) {
					sb.Append(data[i]);
					if (data[i] == '&')
						sb.Append('-');
					continue;
				}
				// Gathers the whole non-printable run into one base64 block; setting i to offset -
				// 1 lets the loop resume at the next printable character.
				int offset = i + 1;
				for (; offset < data.Length; offset++) {
					if (data[offset] >= ' ' && data[offset] < 127)
						break;
				}
				string value = data.Substring(i, offset - i);
				byte[] bin = Encoding.BigEndianUnicode.GetBytes(value);
				value = Convert.ToBase64String(bin, 0, bin.Length);

				i = offset - 1;
				sb.Append('&');
				// Padding is dropped and '/' becomes ',' to match ConvertFromModUTF7.
				value = value.TrimEnd('=').Replace('/', ',');
				sb.Append(value);
				sb.Append('-');
			}
			return sb.ToString();
		}

		internal static string FormatBinaryData(int length) {
			return String.Format(CultureInfo.InvariantCulture, "...{0} bytes...", length);
		}

		internal static ImapMessageFlags ParseFlags(ImapNode n) {
			ImapMessageFlags flags = 0;

			// Only the six system flags are recognised, in any case; null nodes and other keywords
			// are skipped.
			for (int i = 0; i < n.Count; i++) {
				string val = n.GetStringNode(i);
				if (val == null)
					continue;
				val = val.ToUpper(CultureInfo.InvariantCulture);
				switch (val) {
					case "\\ANSWERED":
						flags |= ImapMessageFlags.Answered;
						break;
					case "\\FLAGGED":
						flags |= ImapMessageFlags.Flagged;
						break;
					case "\\DELETED":
						flags |= ImapMessageFlags.Deleted;
						break;
					case "\\SEEN":
						flags |= ImapMessageFlags.Seen;
						break;
					case "\\DRAFT":
						flags |= ImapMessageFlags.Draft;
						break;
					case "\\RECENT":
						flags |= ImapMessageFlags.Recent;
						break;
					default:
						// uh-oh, unknown flag.
						continue;
				}
			}
			return flags;
		}

		public static string Quote(string data) {
			StringBuilder sb = new StringBuilder();

			sb.Append('"');
			// Backslash and double quote are escaped, so a"b becomes "a\"b".
			for (int i = 0; i < data.Length; i++) {
				char ch = data[i];
				if (ch == '"' || ch == '\\')
					sb.Append('\\');
				sb.Append(ch);
			}
			sb.Append('"');

			return sb.ToString();
		}

		public static string ToImapDateTime(MailDateTime d) {
			TimeSpan timeZone = d.TimeZone;
			DateTime date = d.UniversalTime + timeZone;
			char sign = '+';
			// The sign comes from Ticks because Hours and Minutes carry it and are made absolute;
			// an offset of -0:30 gives "-0030".
			if (timeZone.Ticks < 0)
				sign = '-';
			int tzHours = Math.Abs(timeZone.Hours);
			int tzMinutes = Math.Abs(timeZone.Minutes);
			string month = Months[date.Month - 1];

			return String.Format(CultureInfo.InvariantCulture, "{0:dd}-{1}-{0:yyyy HH:mm:ss} {2}{3:00}{4:00}",
				date, month, sign, tzHours, tzMinutes);
		}

		internal static int ToInt32(string number, int defaultNumber) {
			try {
				// The default style allows whitespace and a sign; only format and overflow errors
				// fall back, so null still throws ArgumentNullException.
				return Int32.Parse(number, CultureInfo.InvariantCulture);
			} catch (FormatException) {
				return defaultNumber;
			} catch (OverflowException) {
				return defaultNumber;
			}
		}

		internal static long ToInt64(string number, long defaultNumber) {
			try {
				// NumberStyles.None accepts digits only, so a sign or whitespace returns the
				// default.
				return Int64.Parse(number, NumberStyles.None, CultureInfo.InvariantCulture);
			} catch (FormatException) {
				return defaultNumber;
			} catch (OverflowException) {
				return defaultNumber;
			}
		}

		internal static StringBuilder ToStringBuilder(ImapMessageFlags flags) {
			StringBuilder sb = new StringBuilder("(");
			if ((flags & ImapMessageFlags.Answered) != 0)
				sb.Append("\\Answered ");
			if ((flags & ImapMessageFlags.Deleted) != 0)
				sb.Append("\\Deleted ");
			if ((flags & ImapMessageFlags.Draft) != 0)
				sb.Append("\\Draft ");
			if ((flags & ImapMessageFlags.Flagged) != 0)
				sb.Append("\\Flagged ");
			if ((flags & ImapMessageFlags.Seen) != 0)
				sb.Append("\\Seen ");
			// \Recent is never written; the trailing space is cut when any flag was added, so no
			// flags gives "()".
			if (sb.Length > 1)
				sb.Length--;
			sb.Append(')');
			return sb;
		}

		internal static uint ToUInt32(string number, uint defaultNumber) {
			try {
				return UInt32.Parse(number, NumberStyles.None, CultureInfo.InvariantCulture);
			} catch (FormatException) {
				return defaultNumber;
			} catch (OverflowException) {
				return defaultNumber;
			}
		}

		private static readonly string[] Months = new string[]
			{ "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
	}
}
