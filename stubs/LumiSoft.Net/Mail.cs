// Stand-in for LumiSoft.Net's mail message classes (LumiSoft.Net.Mail), which no registry serves.
// Written from the project's callers: only the members they call. A message is read from and
// written to its RFC 822 form by MimeKit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LumiSoft.Net.MIME;
using MimeKit;

namespace LumiSoft.Net.Mail
{
    public abstract class Mail_t_Address
    {
    }

    public class Mail_t_Mailbox : Mail_t_Address
    {
        public Mail_t_Mailbox(string displayName, string address)
        {
            DisplayName = displayName;
            Address = address;
        }

        public string DisplayName { get; private set; }

        public string Address { get; private set; }

        /// <summary>
        /// "Name" &lt;address&gt;, or the bare address when there is no name.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(DisplayName))
            {
                return Address;
            }
            return string.Format("\"{0}\" <{1}>", DisplayName, Address);
        }
    }

    public class Mail_t_AddressList : IEnumerable<Mail_t_Address>
    {
        private readonly List<Mail_t_Address> m_list = new List<Mail_t_Address>();

        public int Count
        {
            get { return m_list.Count; }
        }

        public Mail_t_Address this[int index]
        {
            get { return m_list[index]; }
        }

        public void Add(Mail_t_Address address)
        {
            m_list.Add(address);
        }

        public IEnumerator<Mail_t_Address> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }

    public class Mail_t_MailboxList : IEnumerable<Mail_t_Mailbox>
    {
        private readonly List<Mail_t_Mailbox> m_list = new List<Mail_t_Mailbox>();

        public int Count
        {
            get { return m_list.Count; }
        }

        public Mail_t_Mailbox this[int index]
        {
            get { return m_list[index]; }
        }

        public void Add(Mail_t_Mailbox mailbox)
        {
            m_list.Add(mailbox);
        }

        public IEnumerator<Mail_t_Mailbox> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }

    public class Mail_Message : MIME_Entity
    {
        private List<MIME_Entity> m_attachments = new List<MIME_Entity>();

        public string Subject { get; set; }

        public string MimeVersion { get; set; }

        public string MessageID { get; set; }

        public DateTime Date { get; set; }

        public Mail_t_MailboxList From { get; set; }

        public Mail_t_AddressList To { get; set; }

        public Mail_t_AddressList Cc { get; set; }

        public Mail_t_AddressList Bcc { get; set; }

        /// <summary>
        /// The HTML body of a parsed message, or null.
        /// </summary>
        public string BodyHtmlText { get; private set; }

        /// <summary>
        /// The plain text body of a parsed message, or null.
        /// </summary>
        public string BodyText { get; private set; }

        /// <summary>
        /// The attachments of a parsed message; inline parts too when includeInline, parts with a
        /// Content-ID but no disposition too when includeEmbbed.
        /// </summary>
        public MIME_Entity[] GetAttachments(bool includeInline, bool includeEmbbed)
        {
            return m_attachments.Where(e =>
                (e.ContentDisposition != null && e.ContentDisposition.DispositionType == MIME_DispositionTypes.Attachment)
                || (includeInline && e.ContentDisposition != null && e.ContentDisposition.DispositionType == MIME_DispositionTypes.Inline)
                || (includeEmbbed && e.ContentDisposition == null)).ToArray();
        }

        /// <summary>
        /// MimeKit parses the message and only the fields below are copied out, while Body is never
        /// set; LumiSoft's parser instead keeps the whole entity tree under Body with its headers.
        /// Here a parsed message has no Body and no header collection, so writing it back gives no
        /// body.
        /// </summary>
        public static Mail_Message ParseFromByte(byte[] data)
        {
            MimeMessage mm;
            using (MemoryStream ms = new MemoryStream(data))
            {
                mm = MimeMessage.Load(ms);
            }
            Mail_Message msg = new Mail_Message();
            msg.Subject = mm.Subject;
            msg.MessageID = mm.MessageId;
            msg.Date = mm.Date.LocalDateTime;
            msg.From = new Mail_t_MailboxList();
            foreach (MailboxAddress a in mm.From.Mailboxes)
            {
                msg.From.Add(new Mail_t_Mailbox(a.Name, a.Address));
            }
            msg.To = ToAddressList(mm.To);
            msg.Cc = ToAddressList(mm.Cc);
            msg.Bcc = ToAddressList(mm.Bcc);
            msg.BodyHtmlText = mm.HtmlBody;
            msg.BodyText = mm.TextBody;
            // Only single parts are kept, in one flat list, and text parts with neither an
            // attachment disposition nor a Content-ID are taken as the body and left out, so
            // GetAttachments never returns them.
            foreach (MimeEntity part in mm.BodyParts)
            {
                MimePart mp = part as MimePart;
                if (mp == null)
                {
                    continue;
                }
                bool isBody = mp is TextPart && !mp.IsAttachment && mp.ContentId == null;
                if (isBody)
                {
                    continue;
                }
                MIME_b_SinglepartBase body = new MIME_b_SinglepartBase(mp.ContentType.MimeType);
                using (MemoryStream content = new MemoryStream())
                {
                    if (mp.Content != null)
                    {
                        mp.Content.DecodeTo(content);
                    }
                    body.Data = content.ToArray();
                }
                MIME_Entity entity = new MIME_Entity();
                entity.Body = body;
                if (mp.ContentDisposition != null)
                {
                    entity.ContentDisposition = new MIME_h_ContentDisposition(mp.ContentDisposition.Disposition.ToLowerInvariant())
                    {
                        Param_FileName = mp.FileName ?? string.Empty,
                        Param_Size = mp.ContentDisposition.Size ?? body.Data.Length
                    };
                }
                entity.ContentID = mp.ContentId;
                msg.m_attachments.Add(entity);
            }
            return msg;
        }

        private static Mail_t_AddressList ToAddressList(InternetAddressList list)
        {
            if (list == null || list.Count == 0)
            {
                return null;
            }
            Mail_t_AddressList result = new Mail_t_AddressList();
            foreach (MailboxAddress a in list.Mailboxes)
            {
                result.Add(new Mail_t_Mailbox(a.Name, a.Address));
            }
            return result;
        }

        private static void AddAddresses(InternetAddressList target, IEnumerable<Mail_t_Address> list)
        {
            if (list == null)
            {
                return;
            }
            foreach (Mail_t_Mailbox m in list.OfType<Mail_t_Mailbox>())
            {
                target.Add(new MailboxAddress(m.DisplayName ?? string.Empty, m.Address));
            }
        }

        private static string StripAngles(string id)
        {
            return string.IsNullOrEmpty(id) ? id : id.Trim().TrimStart('<').TrimEnd('>');
        }

        private static MimeEntity ToMimeKit(MIME_Entity entity)
        {
            MimeEntity result;
            if (entity.Body is MIME_b_MultipartMixed)
            {
                Multipart multipart = new Multipart("mixed");
                string boundary = ((MIME_b_MultipartMixed)entity.Body).ContentType.Param_Boundary;
                if (!string.IsNullOrEmpty(boundary))
                {
                    multipart.Boundary = boundary;
                }
                foreach (MIME_Entity child in ((MIME_b_MultipartMixed)entity.Body).BodyParts)
                {
                    multipart.Add(ToMimeKit(child));
                }
                result = multipart;
            }
            else if (entity.Body is MIME_b_Text)
            {
                MIME_b_Text text = (MIME_b_Text)entity.Body;
                string[] type = text.MediaType.Split('/');
                TextPart part = new TextPart(type.Length > 1 ? type[1] : "plain");
                part.SetText(text.Charset ?? Encoding.UTF8, text.Text ?? string.Empty);
                // Any transfer encoding other than base64 is written as quoted-printable here,
                // while LumiSoft writes the text in the transfer encoding it was given.
                part.ContentTransferEncoding = text.TransferEncoding == MIME_TransferEncodings.Base64 ? ContentEncoding.Base64 : ContentEncoding.QuotedPrintable;
                result = part;
            }
            else
            {
                MIME_b_SinglepartBase single = (MIME_b_SinglepartBase)entity.Body;
                MimePart part = new MimePart(MimeKit.ContentType.Parse(single.MediaType));
                part.Content = new MimeContent(new MemoryStream(single.Data ?? new byte[0]));
                // The body's own TransferEncoding is not read here and base64 is always used,
                // unlike LumiSoft, which writes the data in that encoding.
                part.ContentTransferEncoding = ContentEncoding.Base64;
                result = part;
            }
            if (entity.ContentDisposition != null)
            {
                // Only the disposition type and file name are written here; Param_Size is not
                // carried over.
                result.ContentDisposition = new ContentDisposition(entity.ContentDisposition.DispositionType);
                if (!string.IsNullOrEmpty(entity.ContentDisposition.Param_FileName))
                {
                    result.ContentDisposition.FileName = entity.ContentDisposition.Param_FileName;
                }
            }
            if (!string.IsNullOrEmpty(entity.ContentID))
            {
                result.ContentId = StripAngles(entity.ContentID);
            }
            return result;
        }

        /// <summary>
        /// Writes the message in its RFC 822 form; header words are encoded in the given charset.
        /// </summary>
        public void ToStream(Stream stream, MIME_Encoding_EncodedWord headerWordEncoder, Encoding headerParmetersCharset)
        {
            // headerWordEncoder, headerParmetersCharset and MimeVersion are not read here: MimeKit
            // writes its own MIME-Version header and encodes non-ASCII header text its own way,
            // whereas LumiSoft encodes header words with the given encoder and charset.
            MimeMessage mm = new MimeMessage();
            mm.Subject = Subject ?? string.Empty;
            if (!string.IsNullOrEmpty(MessageID))
            {
                mm.MessageId = StripAngles(MessageID);
            }
            mm.Date = Date == DateTime.MinValue ? DateTimeOffset.Now : new DateTimeOffset(Date);
            if (From != null)
            {
                AddAddresses(mm.From, From);
            }
            AddAddresses(mm.To, To);
            AddAddresses(mm.Cc, Cc);
            AddAddresses(mm.Bcc, Bcc);
            if (Body != null)
            {
                mm.Body = ToMimeKit(this);
            }
            FormatOptions options = FormatOptions.Default.Clone();
            options.International = false;
            mm.WriteTo(options, stream);
        }
    }
}
