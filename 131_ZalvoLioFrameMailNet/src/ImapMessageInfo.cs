using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using ZalvoLio.Frame.Mail.Mime;
using ZalvoLio.Frame.Mail.Mime.Headers;

namespace ZalvoLio.Frame.Mail.Net
{
    /// <summary>
    /// Represents information about a single message retrieved from an IMAP server.
    /// </summary>
    [Serializable]
    public sealed class ImapMessageInfo
    {
        private readonly ArrayList _parts = new ArrayList();
        private int _attachmentCount;
        private Exception _bodyError;
        private string _bodyHtml;
        private string _bodyText;
        private MailDateTime _date;
        private ImapListFields _fields;
        private ImapMessageFlags _flags;
        private MimeMessage _headers;
        private Exception _headersError;
        private long _length;
        private int _number;
        private byte[] _rawHeaders;
        private byte[] _rawMessage;
        private string _uid;

        internal ImapMessageInfo(int number, ImapListFields fields)
        {
            _number = number;
            _flags = ImapMessageFlags.None;
            _headers = new MimeMessage();
            _fields = fields;
        }

        /// <summary>
        /// Clears what the server was not asked for: the unique ID becomes null and the sequence
        /// number becomes 0 when their flags are absent from fields.
        /// </summary>
        internal void ApplyFields(ImapListFields fields)
        {
            if ((fields & ImapListFields.UniqueId) != ImapListFields.UniqueId)
            {
                _uid = null;
            }
            if ((fields & ImapListFields.SequenceNumber) != ImapListFields.SequenceNumber)
            {
                _number = 0;
            }
            // If neither text body was loaded, the Body flag is removed from the valid fields, so
            // ValidFields does not report a body that the properties would give back as an empty
            // string.
            if (_bodyText == null && _bodyHtml == null)
            {
                _fields &= ~(ImapListFields.Body);
            }
        }

        /// <summary>
        /// The index is an offset into the parts collected by SetBody, in the order they were
        /// found; it must be below PartCount.
        /// </summary>
        internal ImapMessagePart GetPart(int index)
        {
            return (ImapMessagePart) _parts[index];
        }

        /// <summary>
        /// Reads a parenthesized IMAP address list in which each entry holds a display name, a
        /// route, a mailbox and a host. An entry is skipped when it has fewer than four items or no
        /// host. A null or non-list node gives back an empty collection.
        /// </summary>
        private static MailAddressCollection ParseAddressList(object node)
        {
            var list = new MailAddressCollection();
            var addressList = node as ImapNode;
            if (addressList != null)
            {
                for (var i = 0; i < addressList.Count; i++)
                {
                    var addressNode = addressList.GetNode(i) as ImapNode;
                    if (addressNode != null && addressNode.Count >= 4)
                    {
                        var displayName = addressNode.GetStringNode(0);
                        var mailbox = addressNode.GetStringNode(2);
                        var host = addressNode.GetStringNode(3);
                        if (host != null)
                        {
                            if (displayName != null)
                            {
                                // The display name goes through a Subject header so that encoded
                                // words are decoded the same way a subject would be.
                                displayName = new MimeHeader("Subject", displayName).Value.ToString();
                            }

                            MailAddress address;
                            if (mailbox != null)
                            {
                                address = new MailAddress(mailbox + "@" + host, displayName);
                            }
                            else
                            {
                                address = new MailAddress(null, displayName);
                            }
                            list.Add(address);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Walks a BODYSTRUCTURE node recursively and records each text part as something to fetch.
        /// Every other leaf, and every multipart that is not alternative, adds to the attachment
        /// count. The section argument is the dotted path so far with a trailing dot, e.g. "2.1.".
        /// </summary>
        private void SetBody(ImapNode node, string section)
        {
            if (node.Count >= 2)
            {
                var mediaType = node.GetStringNode(0);
                // A null media type in the first item marks a multipart: its children come first
                // and the last item is the subtype.
                if (mediaType == null)
                {
                    var multipartSubtype = node.GetStringNode(node.Count - 1);
                    if (multipartSubtype != null)
                    {
                        if (string.Compare(multipartSubtype, "alternative", true, CultureInfo.InvariantCulture) == 0)
                        {
                            // The last item is the subtype, not a child, so the loop stops one
                            // item short.
                            for (var i = 0; i < (node.Count - 1); i++)
                            {
                                var childNode = node.GetNode(i) as ImapNode;
                                if (childNode != null)
                                {
                                    // Child numbers start at 1, so the second child of the root
                                    // gets section "2.".
                                    SetBody(childNode, section + (i + 1) + ".");
                                }
                            }
                        }
                        else
                        {
                            // Any multipart other than alternative, such as mixed, is counted as
                            // having an attachment. Only its first child is followed to look for
                            // the body, which then gets section "1.".
                            _attachmentCount++;
                            var firstNode = node.GetNode(0) as ImapNode;
                            if (firstNode != null)
                            {
                                SetBody(firstNode, section + "1.");
                            }
                        }
                    }
                }
                else if (node.Count >= 6)
                {
                    var subtype = node.GetStringNode(1);
                    if (string.Compare(mediaType, "text", true, CultureInfo.InvariantCulture) != 0)
                    {
                        _attachmentCount++;
                    }
                    else if (subtype != null)
                    {
                        subtype = subtype.ToLower(CultureInfo.InvariantCulture);
                        var encoding = node.GetStringNode(5);
                        if (encoding == null)
                        {
                            // A null transfer encoding is taken to be 7bit.
                            encoding = "7bit";
                        }
                        else
                        {
                            encoding = encoding.ToLower(CultureInfo.InvariantCulture);
                        }
                        var parameters = node.GetNode(2) as ImapNode;
                        // If no charset parameter is found, the part is treated as us-ascii.
                        var charset = "us-ascii";
                        if (parameters != null)
                        {
                            // Parameters come as name/value pairs, so the loop steps by two. A
                            // trailing unpaired name is never read.
                            for (var j = 0; j < (parameters.Count - 1); j += 2)
                            {
                                var parameterName = parameters.GetStringNode(j);
                                var parameterValue = parameters.GetStringNode(j + 1);
                                if (string.Compare(parameterName, "charset", true, CultureInfo.InvariantCulture) == 0)
                                {
                                    charset = parameterValue;
                                    break;
                                }
                            }
                        }

                        // A single text part at the root has no section number, so it is fetched
                        // as the TEXT section. A nested part drops its trailing dot, so "1.2."
                        // becomes "1.2".
                        if (section.Length == 0)
                        {
                            section = "TEXT";
                        }
                        else
                        {
                            section = section.Substring(0, section.Length - 1);
                        }
                        _parts.Add(new ImapMessagePart(subtype, charset, encoding, section));
                    }
                }
            }
        }

        /// <summary>
        /// Parses a fetched text part and stores its content under the name it was fetched as. The
        /// input stream is always closed, even when parsing fails. A parse failure removes Body
        /// from the valid fields and keeps the exception for BodyParsingError.
        /// </summary>
        private void SetBodyText(string name, Stream input)
        {
            string content;
            try
            {
                var message = new MimeMessage { Options = MimeOptions.UnknownMediaObjects };
                message.Load(input);
                content = message.ContentString;
            }
            catch (MimeException exception)
            {
                _fields &= ~(ImapListFields.Body);
                _bodyError = exception;
                return;
            }
            finally
            {
                input.Close();
            }
            if (name != null)
            {
                if (name != "BODY.HTML")
                {
                    // Names other than BODY.HTML and BODY.PLAIN are parsed but their content is
                    // dropped.
                    if (name != "BODY.PLAIN")
                    {
                        return;
                    }
                    _bodyText = content;
                }
                else
                {
                    _bodyHtml = content;
                }
            }
        }

        /// <summary>
        /// Builds a header set from an ENVELOPE node. Its items in order are date, subject, from,
        /// sender, reply-to, to, cc, bcc, in-reply-to and message-id, so at least ten are required.
        /// </summary>
        private void SetEnvelope(ImapNode env)
        {
            try
            {
                if (env.Count < 10)
                {
                    throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                }
                var message = new MimeMessage();
                var date = env.GetStringNode(0);
                if (date != null)
                {
                    message.Headers.Add("Date", date);
                }
                var subject = env.GetStringNode(1);
                if (subject != null)
                {
                    message.Headers.Add("Subject", subject);
                }
                message.Headers.Add(new MimeHeader("From", ParseAddressList(env.GetNode(2))));
                var list = ParseAddressList(env.GetNode(3));
                if (list.Count > 0)
                {
                    message.Headers.Add(new MimeHeader("Sender", list[0]));
                }
                message.Headers.Add(new MimeHeader("Reply-To", ParseAddressList(env.GetNode(4))));
                message.Headers.Add(new MimeHeader("To", ParseAddressList(env.GetNode(5))));
                message.Headers.Add(new MimeHeader("Cc", ParseAddressList(env.GetNode(6))));
                message.Headers.Add(new MimeHeader("Bcc", ParseAddressList(env.GetNode(7))));
                var inReplyTo = env.GetStringNode(8);
                if (inReplyTo != null)
                {
                    message.Headers.Add("In-Reply-To", inReplyTo);
                }
                var messageId = env.GetStringNode(9);
                if (messageId != null)
                {
                    message.Headers.Add("Message-ID", messageId);
                }
                _headers = message;
            }
            catch (ImapException exception)
            {
                _fields &= ~(ImapListFields.Envelope | ImapListFields.UniqueId);
                _headersError = exception;
                _headers = new MimeMessage();
                _headers.Subject = "Unparsable envelope.";
            }
            catch (MimeException exception)
            {
                _fields &= ~(ImapListFields.Envelope | ImapListFields.UniqueId);
                _headersError = exception;
                _headers = new MimeMessage();
                _headers.Subject = "Unparsable envelope.";
            }
        }

        private void SetHeaders(byte[] headers)
        {
            try
            {
                var input = new MemoryStream(headers, false);
                var message = new MimeMessage {Options = MimeOptions.UnknownMediaObjects};
                message.Load(input);
                _headers = message;
            }
            catch (MimeException exception)
            {
                // A header parse failure keeps only the Fast fields valid and swaps in placeholder
                // headers.
                _fields &= ImapListFields.Fast;
                _headersError = exception;
                _headers = new MimeMessage();
                _headers.Subject = "Unparsable headers.";
            }
        }

        /// <summary>
        /// Stores one item of a FETCH response by its item name. When parse is false, RFC822 and
        /// RFC822.HEADER keep the raw bytes and are not parsed. Unknown names are ignored.
        /// </summary>
        internal void SetParameter(string name, object val, bool parse)
        {
            var node = val as ImapNode;
            var bytes = val as byte[];
            string str;
            Stream stream;
            switch (name)
            {
                case "RFC822":
                    // The whole message is kept only in raw form, and only when parsing is not
                    // asked for.
                    if (bytes != null && !parse)
                    {
                        _rawMessage = bytes;
                    }
                    return;
                case "RFC822.SIZE":
                    // The size text is converted to a number, falling back to 0 when it cannot be
                    // read.
                    _length = ImapTools.ToInt64(ImapNode.ToString(val, Encoding.ASCII), 0L);
                    return;
                case "UID":
                    // A UID value that is not a string leaves the unique ID null.
                    _uid = val as string;
                    return;
                case "INTERNALDATE":
                    str = ImapNode.ToString(val, Encoding.ASCII);
                    if (str == null)
                    {
                        return;
                    }
                    // The server date is read through a Date header. If the header value is not a
                    // MailDateTime, ReceivedDate stays null.
                    _date = new MimeHeader("Date", str).Value as MailDateTime;
                    return;
                case "FLAGS":
                    if (node == null)
                    {
                        return;
                    }
                    _flags = ImapTools.ParseFlags(node);
                    return;
                case "RFC822.HEADER":
                    if (bytes == null)
                    {
                        return;
                    }
                    if (parse)
                    {
                        SetHeaders(bytes);
                        return;
                    }
                    _rawHeaders = bytes;
                    return;
                case "ENVELOPE":
                    if (node == null)
                    {
                        return;
                    }
                    SetEnvelope(node);
                    return;
                case "BODY":
                    if (node == null)
                    {
                        return;
                    }
                    SetBody(node, "");
                    return;
                case "BODY.PLAIN":
                case "BODY.HTML":
                    // These items are expected to arrive as streams; SetBodyText closes them.
                    stream = val as Stream;
                    SetBodyText(name, stream);
                    return;
            }
        }


        /// <summary>
        /// Gets the BCC recipients.
        /// </summary>
        public MailAddressCollection Bcc
        {
            get { return _headers.Bcc; }
        }

        /// <summary>
        /// Gets message's body as HTML.
        /// </summary>
        /// <value>Body of the message, or an empty string if it is not available.</value>
        public string BodyHtml
        {
            get
            {
                if (_bodyHtml == null)
                {
                    return "";
                }
                return _bodyHtml;
            }
        }

        /// <summary>
        /// Gets body parsing error.
        /// </summary>
        /// <value>Parsing exception.</value>
        public Exception BodyParsingError
        {
            get { return _bodyError; }
        }

        /// <summary>
        /// Gets message's body as plain text.
        /// </summary>
        /// <value>Body of the message, or an empty string if it is not available.</value>
        public string BodyText
        {
            get
            {
                if (_bodyText == null)
                {
                    return "";
                }
                return _bodyText;
            }
        }

        /// <summary>
        /// Gets the CC recipients of the message.
        /// </summary>
        public MailAddressCollection CC
        {
            get { return _headers.CC; }
        }

        /// <summary>
        /// Returns the date taken from the message's Date header.
        /// </summary>
        public MailDateTime Date
        {
            get { return _headers.Date; }
        }

        /// <summary>
        /// Returns flags of the message.
        /// </summary>
        /// <value>Returns flags of the message.</value>
        public ImapMessageFlags Flags
        {
            get { return _flags; }
        }

        /// <summary>
        /// Gets the sender
        /// of the message.
        /// </summary>
        public MailAddressCollection From
        {
            get { return _headers.From; }
        }

        /// <summary>
        /// Returns true if message has an attachment.
        /// </summary>
        /// <value>Returns true if message has an attachment.</value>
        public bool HasAttachment
        {
            get { return (_attachmentCount > 0); }
        }

        /// <summary>
        /// Returns true if message's HTML body is received from the server and parsed.
        /// </summary>
        /// <value>Returns true if HTML body is available.</value>
        public bool HasBodyHtml
        {
            get { return (_bodyHtml != null); }
        }

        /// <summary>
        /// Returns true if message's plain text body is received from the server and parsed.
        /// </summary>
        /// <value>Returns true if plain text body is available.</value>
        public bool HasBodyText
        {
            get { return (_bodyText != null); }
        }

        /// <summary>
        /// Gets entity's header collection.
        /// </summary>
        /// <value>A <see cref="MimeHeaderCollection"/> representing the headers in this <see cref="MimeEntity"/>.</value>
        public MimeHeaderCollection Headers
        {
            get { return _headers.Headers; }
        }

        /// <summary>
        /// Gets headers parsing error.
        /// </summary>
        /// <value>Parsing exception.</value>
        public Exception HeadersParsingError
        {
            get { return _headersError; }
        }

        /// <summary>
        /// Returns referenced message IDs.
        /// </summary>
        public MessageIdCollection InReplyTo
        {
            get { return _headers.InReplyTo; }
        }

        /// <summary>
        /// Returns true if message is answered.
        /// </summary>
        /// <value>Returns true if message is answered.</value>
        public bool IsAnswered
        {
            get { return ((_flags & ImapMessageFlags.Answered) != 0); }
        }

        /// <summary>
        /// Returns true if message is deleted.
        /// </summary>
        /// <value>Returns true if message is deleted.</value>
        public bool IsDeleted
        {
            get { return ((_flags & ImapMessageFlags.Deleted) != 0); }
        }

        /// <summary>
        /// Returns true if message is draft.
        /// </summary>
        /// <value>Returns true if message is draft.</value>
        public bool IsDraft
        {
            get { return ((_flags & ImapMessageFlags.Draft) != 0); }
        }

        /// <summary>
        /// Returns true if message is flagged.
        /// </summary>
        /// <value>Returns true if message is flagged.</value>
        public bool IsFlagged
        {
            get { return ((_flags & ImapMessageFlags.Flagged) != 0); }
        }

        /// <summary>
        /// Returns true if message is recent.
        /// </summary>
        /// <value>Returns true if message is recent.</value>
        public bool IsRecent
        {
            get { return ((_flags & ImapMessageFlags.Recent) != 0); }
        }

        /// <summary>
        /// Returns true if message is seen.
        /// </summary>
        /// <value>Returns true if message is seen.</value>
        public bool IsSeen
        {
            get { return ((_flags & ImapMessageFlags.Seen) != 0); }
        }

        /// <summary>
        /// Returns message length in bytes.
        /// </summary>
        public long Length
        {
            get { return _length; }
        }

        /// <summary>
        /// Returns message ID in Message-ID header.
        /// </summary>
        public MessageId MessageId
        {
            get { return _headers.MessageId; }
        }

        internal int PartCount
        {
            get { return _parts.Count; }
        }

        internal byte[] RawMessage
        {
            get { return _rawMessage; }
        }

        /// <summary>
        /// Returns message date that was taken from INTERNALDATE header of server's response.
        /// </summary>
        public MailDateTime ReceivedDate
        {
            get { return _date; }
        }

        /// <summary>
        /// Gets Reply-To recipients.
        /// </summary>
        public MailAddressCollection ReplyTo
        {
            get { return _headers.ReplyTo; }
        }

        /// <summary>
        /// Gets the originator
        /// of the message.
        /// </summary>
        public MailAddress Sender
        {
            get
            {
                // Falls back to the first From address when there is no Sender header, and gives
                // null when there is neither.
                var sender = _headers.Sender;
                if (sender != null)
                {
                    return sender;
                }
                if (_headers.From.Count > 0)
                {
                    return _headers.From[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Returns sequence number of the message in a folder.
        /// </summary>
        /// <value>Returns sequence number of the message in a folder.</value>
        public int SequenceNumber
        {
            get { return _number; }
        }

        /// <summary>
        /// Gets subject of the message.
        /// </summary>
        public string Subject
        {
            get { return _headers.Subject; }
        }

        /// <summary>
        /// Gets the list of To recipients of the message.
        /// </summary>
        public MailAddressCollection To
        {
            get { return _headers.To; }
        }

        /// <summary>
        /// Returns unique ID of the message in a folder.
        /// </summary>
        /// <value>Unique ID of the message that consists of message folder's validity part and messages own unique ID.</value>
        public string UniqueId
        {
            get { return _uid; }
        }

        /// <summary>
        /// Gets message's valid fields.
        /// </summary>
        /// <value>Message fields.</value>
        public ImapListFields ValidFields
        {
            get { return _fields; }
        }
    }
}
