/*
 * Represents one mail header whose value is parsed lazily from raw bytes the first time Value is
 * read, and then cached. The raw bytes come either from mail text through the internal
 * constructor, which unfolds them, or from a string given to the public constructor, which is
 * stored as UTF-8. A non-string value is kept as already parsed. Parse picks the value type by
 * header name and falls back to RFC 2047-decoded text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZalvoLio.Frame.Mail.Mime.Headers
{
    /// <summary>
    /// 一个邮件头。原文的值按邮件头的名称解析：
    /// 地址头（From、To、Cc、Bcc、Reply-To、Sender 等）为 MailAddressCollection，
    /// Date 为 MailDateTime（无法解析时为原文），Message-ID 为 MessageId，In-Reply-To、References 为 MessageIdCollection，
    /// 其余为解码（RFC 2047）后的文本。
    /// </summary>
    [Serializable]
    public class MimeHeader
    {
        /// <summary>
        /// The name sets compare without regard to case, so "message-id" and "Message-ID" are
        /// parsed alike.
        /// </summary>
        private static readonly HashSet<string> AddressHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "From", "To", "Cc", "Bcc", "Reply-To", "Sender",
            "Resent-From", "Resent-To", "Resent-Cc", "Resent-Bcc", "Resent-Sender", "Return-Receipt-To", "Disposition-Notification-To"
        };
        private static readonly HashSet<string> DateHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Date", "Resent-Date" };
        private static readonly HashSet<string> IdHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Message-ID", "Resent-Message-ID", "Content-ID" };
        private static readonly HashSet<string> IdListHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "In-Reply-To", "References" };

        private readonly string _name;
        private readonly byte[] _raw;
        private object _value;

        /// <summary>
        /// </summary>
        /// <param name="name">邮件头的名称</param>
        /// <param name="value">值：原文的字符串，或已解析的 MailAddressCollection、MailAddress、MailDateTime、MessageId、MessageIdCollection</param>
        public MimeHeader(string name, object value)
        {
            // An empty name is rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            _name = name;
            // A string is kept only as raw bytes, so Value parses it as it would mail text, but
            // without unfolding.
            var text = value as string;
            if (text != null)
                _raw = Encoding.UTF8.GetBytes(text);
            else
                _value = value;
        }

        /// <summary>
        /// 用邮件里的原文字节（可以带折行）建立
        /// </summary>
        internal MimeHeader(string name, byte[] raw)
        {
            // Unlike the public constructor, this one does not check the name.
            _name = name;
            _raw = Unfold(raw);
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// 解析后的值
        /// </summary>
        public object Value
        {
            get
            {
                // When both fields are null, as after a null non-string value, Value stays null.
                if (_value == null && _raw != null)
                    _value = Parse(_name, _raw);
                return _value;
            }
        }

        public override string ToString()
        {
            return _name + ": " + Value;
        }

        private static object Parse(string name, byte[] raw)
        {
            if (AddressHeaders.Contains(name))
                return MailAddressCollection.Parse(raw);
            // A Date that cannot be parsed skips the other branches and ends as decoded text, as
            // does an ID header from which no ID can be read.
            if (DateHeaders.Contains(name))
            {
                MailDateTime date = MailDateTime.TryParse(raw);
                if (date != null)
                    return date;
            }
            else if (IdHeaders.Contains(name))
            {
                string id = MimeKit.Utils.MimeUtils.ParseMessageId(Encoding.UTF8.GetString(raw));
                if (!string.IsNullOrEmpty(id))
                    return new MessageId(id);
            }
            else if (IdListHeaders.Contains(name))
            {
                return MessageIdCollection.Parse(Encoding.UTF8.GetString(raw));
            }
            return MimeKit.Utils.Rfc2047.DecodeText(raw);
        }

        /// <summary>
        /// 去掉折行（CRLF 后跟空白）与首尾空白
        /// </summary>
        private static byte[] Unfold(byte[] raw)
        {
            // Null bytes become an empty array, so Parse always receives an array.
            if (raw == null)
                return new byte[0];
            var result = new List<byte>(raw.Length);
            // Every CR and LF byte is dropped wherever it stands, and the whitespace after it is
            // kept, so "Re:\r\n\tHi" becomes "Re:\tHi".
            for (int i = 0; i < raw.Length; i++)
            {
                byte b = raw[i];
                if (b == '\r' || b == '\n')
                    continue;
                result.Add(b);
            }
            // Leading and trailing spaces and tabs are trimmed after that; inner whitespace stays.
            int start = 0, end = result.Count;
            while (start < end && (result[start] == ' ' || result[start] == '\t'))
                start++;
            while (end > start && (result[end - 1] == ' ' || result[end - 1] == '\t'))
                end--;
            return result.GetRange(start, end - start).ToArray();
        }
    }
}
