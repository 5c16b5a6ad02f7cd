// Stand-in for LumiSoft.Net's POP3 and SMTP clients (LumiSoft.Net.POP3.Client,
// LumiSoft.Net.SMTP.Client, LumiSoft.Net.AUTH), which no registry serves. Written from the
// project's callers: only the members they call. The protocol work is done by MailKit. As the
// original clients did, server certificates are not checked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace LumiSoft.Net.AUTH
{
    /// <summary>
    /// A SASL login: the user name and password the SMTP client authenticates with.
    /// </summary>
    public class AUTH_SASL_Client
    {
        public AUTH_SASL_Client(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; private set; }

        public string Password { get; private set; }
    }
}

namespace LumiSoft.Net.POP3.Client
{
    public class POP3_ClientMessage
    {
        private readonly Pop3Client m_client;
        private readonly int m_index;

        internal POP3_ClientMessage(Pop3Client client, int index, string uid)
        {
            m_client = client;
            m_index = index;
            UID = uid;
        }

        public string UID { get; private set; }

        /// <summary>
        /// The whole message as the server sends it.
        /// </summary>
        public byte[] MessageToByte()
        {
            using (Stream s = m_client.GetStream(m_index))
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The message is deleted from the server when the client disconnects.
        /// </summary>
        public void MarkForDeletion()
        {
            m_client.DeleteMessage(m_index);
        }
    }

    public class POP3_Client : IDisposable
    {
        private readonly Pop3Client m_client = new Pop3Client();
        private List<POP3_ClientMessage> m_messages;

        public POP3_Client()
        {
            m_client.ServerCertificateValidationCallback = (s, c, h, e) => true;
        }

        public void Connect(string host, int port, bool ssl)
        {
            m_client.Connect(host, port, ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        public void Login(string userName, string password)
        {
            m_client.Authenticate(userName, password);
        }

        /// <summary>
        /// The messages in the mailbox, each with its unique id (UIDL).
        /// </summary>
        public IEnumerable<POP3_ClientMessage> Messages
        {
            get
            {
                if (m_messages == null)
                {
                    IList<string> uids = m_client.GetMessageUids();
                    m_messages = new List<POP3_ClientMessage>();
                    for (int i = 0; i < uids.Count; i++)
                    {
                        m_messages.Add(new POP3_ClientMessage(m_client, i, uids[i]));
                    }
                }
                return m_messages;
            }
        }

        /// <summary>
        /// Quits the session (committing deletions); does nothing when not connected.
        /// </summary>
        public void Disconnect()
        {
            if (m_client.IsConnected)
            {
                m_client.Disconnect(true);
            }
        }

        public void Dispose()
        {
            Disconnect();
            m_client.Dispose();
        }
    }
}

namespace LumiSoft.Net.SMTP.Client
{
    using LumiSoft.Net.AUTH;

    public class SMTP_Client : IDisposable
    {
        private readonly SmtpClient m_client = new SmtpClient();
        private MailboxAddress m_from;
        private readonly List<MailboxAddress> m_recipients = new List<MailboxAddress>();

        public SMTP_Client()
        {
            m_client.ServerCertificateValidationCallback = (s, c, h, e) => true;
        }

        /// <summary>
        /// isHelo: the server is greeted with HELO only (MailKit sends EHLO and falls back to HELO itself).
        /// </summary>
        public SMTP_Client(bool isHelo) : this()
        {
            IsHelo = isHelo;
        }

        public bool IsHelo { get; private set; }

        public bool IsSecureConnection
        {
            get { return m_client.IsSecure; }
        }

        /// <summary>
        /// The ESMTP extensions the server offered; of them only STARTTLS is told here.
        /// </summary>
        public string[] EsmtpFeatures
        {
            get { return (m_client.Capabilities & SmtpCapabilities.StartTLS) != 0 ? new[] { "STARTTLS" } : new string[0]; }
        }

        /// <summary>
        /// ssl: TLS from the start; otherwise TLS is taken up with STARTTLS when the server offers it.
        /// </summary>
        public void Connect(string host, int port, bool ssl)
        {
            m_client.Connect(host, port, ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
        }

        /// <summary>
        /// The greeting is sent by Connect.
        /// </summary>
        public void EhloHelo(string hostName)
        {
        }

        /// <summary>
        /// TLS is taken up by Connect when the server offers it.
        /// </summary>
        public void StartTLS()
        {
        }

        public AUTH_SASL_Client AuthGetStrongestMethod(string userName, string password)
        {
            return new AUTH_SASL_Client(userName, password);
        }

        public void Auth(AUTH_SASL_Client sasl)
        {
            m_client.Authenticate(sasl.UserName, sasl.Password);
        }

        public void MailFrom(string from, long messageSize)
        {
            m_from = MailboxAddress.Parse(from);
            m_recipients.Clear();
        }

        public void RcptTo(string to)
        {
            m_recipients.Add(MailboxAddress.Parse(to));
        }

        /// <summary>
        /// Sends the message read from the stream to the recipients given by RcptTo.
        /// </summary>
        public void SendMessage(Stream message)
        {
            MimeMessage mm = MimeMessage.Load(message);
            m_client.Send(mm, m_from, m_recipients);
        }

        public void Disconnect()
        {
            if (m_client.IsConnected)
            {
                m_client.Disconnect(true);
            }
        }

        public void Dispose()
        {
            Disconnect();
            m_client.Dispose();
        }
    }
}
