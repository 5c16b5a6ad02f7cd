/*
 * Holds one mail's headers and decoded body text, filled from a stream by Load. Load hands parsing
 * to MimeKit, copies each parsed header's field name and raw value into the header collection, and
 * turns the body into text with GetContentString. The typed properties then read back from that
 * collection. GetValue takes the first header with a given name, while GetAddresses merges the
 * values of every header with that name.
 */
using System;
using System.IO;
using System.Text;
using ZalvoLio.Frame.Mail.Mime.Headers;

namespace ZalvoLio.Frame.Mail.Mime
{
    /// <summary>
    /// 一封邮件（或一个 MIME 实体）：邮件头及正文文本。解析交给 MimeKit。
    /// </summary>
    [Serializable]
    public class MimeMessage
    {
        /// <summary>
        /// Load clears and refills this collection rather than replacing it, so a reference taken
        /// from Headers stays the same object after a reload.
        /// </summary>
        private readonly MimeHeaderCollection _headers = new MimeHeaderCollection();
        /// <summary>
        /// Starts as the empty string rather than null, so ContentString is never null, even before
        /// any Load.
        /// </summary>
        private string _content = "";

        /// <summary>
        /// 解析选项
        /// </summary>
        public MimeOptions Options { get; set; }

        /// <summary>
        /// 邮件头
        /// </summary>
        public MimeHeaderCollection Headers
        {
            get { return _headers; }
        }

        /// <summary>
        /// 正文的文本（已按传输编码与字符集解码）；多部分的实体为空串
        /// </summary>
        public string ContentString
        {
            get { return _content; }
        }

        /// <summary>
        /// 从流里读入邮件，原有的邮件头与正文被替换
        /// </summary>
        public void Load(Stream input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            MimeKit.MimeMessage message;
            try
            {
                // Only FormatException is wrapped in MimeException. Any other exception from the
                // parser passes through unchanged.
                message = MimeKit.MimeMessage.Load(input);
            }
            catch (FormatException ex)
            {
                throw new MimeException("无法解析邮件：" + ex.Message, ex);
            }

            // Clearing happens only after parsing has succeeded, so a failed Load leaves the
            // previous headers and content in place.
            _headers.Clear();
            foreach (var header in message.Headers)
            {
                // Passes the header's raw, undecoded value. Turning it into a typed value is left
                // to MimeHeader.
                _headers.Add(new MimeHeader(header.Field, header.RawValue));
            }
            // Only the top-level body becomes text. For a multipart body neither cast in
            // GetContentString succeeds, so the content is empty.
            _content = GetContentString(message.Body);
        }

        private string GetContentString(MimeKit.MimeEntity body)
        {
            var text = body as MimeKit.TextPart;
            // A text part gives its decoded text, and a null Text becomes the empty string.
            if (text != null)
                return text.Text ?? "";
            var part = body as MimeKit.MimePart;
            if (part != null && part.Content != null)
            {
                // 不是 text/* 的单一部分：解码后按字符集（没有时按 ASCII）转为文本
                using (var ms = new MemoryStream())
                {
                    part.Content.DecodeTo(ms);
                    // ASCII is used when there is no charset or when GetEncoding rejects the name
                    // with ArgumentException. That exception is swallowed so decoding still goes
                    // ahead. For example, a charset of "x-unknown" falls back to ASCII, and each
                    // byte above 0x7F becomes '?'.
                    Encoding encoding = Encoding.ASCII;
                    string charset = part.ContentType.Charset;
                    if (!string.IsNullOrEmpty(charset))
                    {
                        try
                        {
                            encoding = Encoding.GetEncoding(charset);
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                    return encoding.GetString(ms.ToArray());
                }
            }
            // Reached for a null body, a multipart body, or a part without content.
            return "";
        }

        private object GetValue(string name)
        {
            var header = _headers[name];
            // Returns the typed value of the first header with this name, or null when there is no
            // such header.
            return header == null ? null : header.Value;
        }

        /// <summary>
        /// Collects addresses from every header with this name, in header order. A value that is a
        /// whole MailAddressCollection is copied address by address, a single MailAddress is added
        /// alone, and a value of any other type is skipped. With no matching header the result is
        /// an empty collection, never null.
        /// </summary>
        private MailAddressCollection GetAddresses(string name)
        {
            var result = new MailAddressCollection();
            foreach (var header in _headers)
            {
                if (!string.Equals(header.Name, name, StringComparison.OrdinalIgnoreCase))
                    continue;
                var list = header.Value as MailAddressCollection;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                        result.Add(list[i]);
                }
                else
                {
                    var address = header.Value as MailAddress;
                    if (address != null)
                        result.Add(address);
                }
            }
            return result;
        }

        /// <summary>
        /// 主题（已解码），没有时为 null
        /// </summary>
        public string Subject
        {
            get
            {
                var value = GetValue("Subject");
                return value == null ? null : value.ToString();
            }
            set
            {
                // Removing every Subject header first keeps exactly one afterwards, and assigning
                // null deletes the subject altogether.
                _headers.Remove("Subject");
                if (value != null)
                    _headers.Add(new MimeHeader("Subject", value));
            }
        }

        public MailAddressCollection From
        {
            get { return GetAddresses("From"); }
        }

        public MailAddressCollection To
        {
            get { return GetAddresses("To"); }
        }

        public MailAddressCollection CC
        {
            // Looks up "Cc". Because matching ignores case, a header written "CC" is found too.
            get { return GetAddresses("Cc"); }
        }

        public MailAddressCollection Bcc
        {
            get { return GetAddresses("Bcc"); }
        }

        public MailAddressCollection ReplyTo
        {
            get { return GetAddresses("Reply-To"); }
        }

        /// <summary>
        /// 实际发信人（Sender），没有时为 null
        /// </summary>
        public MailAddress Sender
        {
            get
            {
                var list = GetAddresses("Sender");
                // Only the first address gathered from all Sender headers is returned.
                return list.Count > 0 ? list[0] : null;
            }
        }

        /// <summary>
        /// 邮件的日期（Date），没有或无法解析时为 null
        /// </summary>
        public MailDateTime Date
        {
            // The "as" cast gives null both when the header is missing and when its value is not a
            // MailDateTime.
            get { return GetValue("Date") as MailDateTime; }
        }

        /// <summary>
        /// 所回复邮件的ID（In-Reply-To）
        /// </summary>
        public MessageIdCollection InReplyTo
        {
            // Never returns null. A missing header, or a value of another type, gives a new empty
            // collection.
            get { return GetValue("In-Reply-To") as MessageIdCollection ?? new MessageIdCollection(); }
        }

        /// <summary>
        /// 邮件ID（Message-ID），没有时为 null
        /// </summary>
        public MessageId MessageId
        {
            get { return GetValue("Message-ID") as MessageId; }
        }
    }
}
