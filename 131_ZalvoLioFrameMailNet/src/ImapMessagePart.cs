/*
 * Describes one text body part found in a message's structure: its text subtype, charset, transfer
 * encoding and section path, such as "TEXT" or "1.2". BuildMessage wraps that part's fetched bytes
 * in a minimal MIME entity, so a MIME parser can decode them with the right charset and encoding.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ZalvoLio.Frame.Mail.Net
{
    [Serializable]
    internal class ImapMessagePart
    {
        private readonly string _charset;
        private readonly string _encoding;
        private readonly string _section;
        private readonly string _subtype;

        public ImapMessagePart(string subtype, string charset, string encoding, string section)
        {
            _subtype = subtype;
            _charset = charset;
            _encoding = encoding;
            _section = section;
        }

        public Stream BuildMessage(object val)
        {
            // Any value that is not a byte array gives null rather than an empty stream.
            var bytes = val as byte[];
            if (bytes == null)
            {
                return null;
            }
            var stream = new MemoryStream();
            var contentType = Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "Content-Type: text/{0}; charset={1}\r\n", _subtype, _charset));
            var transferEncoding = Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "Content-Transfer-Encoding: {0}\r\n", _encoding));
            stream.Write(contentType, 0, contentType.Length);
            stream.Write(transferEncoding, 0, transferEncoding.Length);
            // An empty CRLF line ends the headers, so what follows is read as body.
            stream.WriteByte(13);
            stream.WriteByte(10);
            stream.Write(bytes, 0, bytes.Length);
            // Rewinds to the start so a reader sees the headers first.
            stream.Position = 0L;
            return stream;
        }

        public string Section
        {
            get { return _section; }
        }

        public string Subtype
        {
            get { return _subtype; }
        }
    }
}
