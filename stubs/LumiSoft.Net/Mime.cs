// Stand-in for LumiSoft.Net's MIME classes (LumiSoft.Net.MIME), which no registry serves. Written
// from the project's callers: only the members they call. An entity holds its body (single part
// data, text, or a mixed multipart), its Content-Type, Content-Disposition and Content-ID; parsing
// and writing are done by MimeKit (see Mail_Message).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumiSoft.Net.MIME
{
    public static class MIME_DispositionTypes
    {
        public static readonly string Attachment = "attachment";
        public static readonly string Inline = "inline";
    }

    public static class MIME_TransferEncodings
    {
        public static readonly string Base64 = "base64";
        public static readonly string QuotedPrintable = "quoted-printable";
    }

    public static class MIME_MediaTypes
    {
        public static class Text
        {
            public static readonly string html = "text/html";
            public static readonly string plain = "text/plain";
        }

        public static class Multipart
        {
            public static readonly string mixed = "multipart/mixed";
        }
    }

    public enum MIME_EncodedWordEncoding
    {
        Q,
        B
    }

    /// <summary>
    /// How header words are encoded when a message is written.
    /// </summary>
    public class MIME_Encoding_EncodedWord
    {
        /// <summary>
        /// This stub only stores the two settings and has no Encode or Decode of its own, unlike
        /// LumiSoft's class, which encodes and decodes the words itself.
        /// </summary>
        public MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding encoding, Encoding charset)
        {
            Encoding = encoding;
            Charset = charset;
        }

        public MIME_EncodedWordEncoding Encoding { get; private set; }

        public Encoding Charset { get; private set; }
    }

    public class MIME_h_ContentType
    {
        /// <summary>
        /// The media type is kept as the given string without being parsed, whereas LumiSoft splits
        /// it into separate type and subtype values.
        /// </summary>
        public MIME_h_ContentType(string mediaType)
        {
            TypeWithSubtype = mediaType;
        }

        /// <summary>
        /// type/subtype, e.g. "image/png".
        /// </summary>
        public string TypeWithSubtype { get; private set; }

        public string Param_Boundary { get; set; }
    }

    public class MIME_h_ContentDisposition
    {
        public MIME_h_ContentDisposition(string dispositionType)
        {
            DispositionType = dispositionType;
        }

        public string DispositionType { get; private set; }

        public string Param_FileName { get; set; }

        public long Param_Size { get; set; }
    }

    /// <summary>
    /// A MIME body.
    /// </summary>
    public abstract class MIME_b
    {
        protected MIME_b(string mediaType)
        {
            MediaType = mediaType;
        }

        public string MediaType { get; private set; }
    }

    /// <summary>
    /// A single part body: its decoded data.
    /// </summary>
    public class MIME_b_SinglepartBase : MIME_b
    {
        public MIME_b_SinglepartBase(string mediaType) : base(mediaType)
        {
            Data = new byte[0];
            TransferEncoding = MIME_TransferEncodings.Base64;
        }

        public byte[] Data { get; set; }

        public string TransferEncoding { get; set; }

        public void SetDataFromFile(string file, string transferEncoding)
        {
            Data = File.ReadAllBytes(file);
            TransferEncoding = transferEncoding;
        }

        public void SetDataFromStream(Stream stream, string transferEncoding)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                Data = ms.ToArray();
            }
            TransferEncoding = transferEncoding;
        }
    }

    public class MIME_b_Image : MIME_b_SinglepartBase
    {
        public MIME_b_Image(string mediaType) : base(mediaType)
        {
        }
    }

    public class MIME_b_Application : MIME_b_SinglepartBase
    {
        public MIME_b_Application(string mediaType) : base(mediaType)
        {
        }
    }

    public class MIME_b_Text : MIME_b_SinglepartBase
    {
        public MIME_b_Text(string mediaType) : base(mediaType)
        {
        }

        public string Text { get; private set; }

        public Encoding Charset { get; private set; }

        public void SetText(string transferEncoding, Encoding charset, string text)
        {
            TransferEncoding = transferEncoding;
            Charset = charset ?? Encoding.UTF8;
            Text = text ?? string.Empty;
            Data = Charset.GetBytes(Text);
        }
    }

    public class MIME_b_MultipartMixed : MIME_b
    {
        public MIME_b_MultipartMixed(MIME_h_ContentType contentType) : base(contentType.TypeWithSubtype)
        {
            ContentType = contentType;
            BodyParts = new List<MIME_Entity>();
        }

        public MIME_h_ContentType ContentType { get; private set; }

        public List<MIME_Entity> BodyParts { get; private set; }
    }

    public class MIME_Entity
    {
        private MIME_b m_body;

        public MIME_b Body
        {
            get { return m_body; }
            set
            {
                m_body = value;
                if (value != null && (ContentType == null || ContentType.TypeWithSubtype != value.MediaType))
                {
                    ContentType = new MIME_h_ContentType(value.MediaType);
                }
            }
        }

        public MIME_h_ContentType ContentType { get; set; }

        public MIME_h_ContentDisposition ContentDisposition { get; set; }

        public string ContentID { get; set; }
    }

    public static class MIME_Message
    {
        /// <summary>
        /// An attachment entity of the stream's data (read to its end and closed), named fileName.
        /// </summary>
        public static MIME_Entity CreateAttachment(Stream stream, string fileName)
        {
            MIME_b_Application body = new MIME_b_Application(MIME_Utils.GetMimeType(fileName));
            using (stream)
            {
                body.SetDataFromStream(stream, MIME_TransferEncodings.Base64);
            }
            MIME_Entity entity = new MIME_Entity();
            entity.Body = body;
            entity.ContentDisposition = new MIME_h_ContentDisposition(MIME_DispositionTypes.Attachment)
            {
                Param_FileName = Path.GetFileName(fileName),
                Param_Size = body.Data.Length
            };
            return entity;
        }

        public static MIME_Entity CreateAttachment(string file)
        {
            return CreateAttachment(File.OpenRead(file), Path.GetFileName(file));
        }
    }

    public static class MIME_Utils
    {
        /// <summary>
        /// The file extension (with its dot) of a media type, or "" when unknown.
        /// </summary>
        public static string GetExtension(string mediaType)
        {
            string ext;
            if (!string.IsNullOrEmpty(mediaType) && MimeKit.MimeTypes.TryGetExtension(mediaType, out ext))
            {
                return ext;
            }
            return string.Empty;
        }

        /// <summary>
        /// The media type of a file name or extension ("application/octet-stream" when unknown).
        /// </summary>
        public static string GetMimeType(string fileName)
        {
            return MimeKit.MimeTypes.GetMimeType(fileName ?? string.Empty);
        }

        public static string CreateMessageID()
        {
            return "<" + Guid.NewGuid().ToString().Replace("-", "") + "@" + System.Net.Dns.GetHostName() + ">";
        }
    }
}
