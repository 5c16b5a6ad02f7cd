/*
 * Tests for the WeChat message crypto, parsing of WeChat callback XML, and MIME and IMAP parsing.
 * The crypto tests share one token, key, app id, timestamp and nonce with a fixed ciphertext and
 * signature made from them, so changing any one of these constants breaks those tests. Later tests
 * build their input with EncryptMsg and check it round-trips through VerifySignature, AES_decrypt
 * and WeiXinIMManager.LoadMessageFromXml. The remaining tests feed literal XML, JSON or mail text
 * to the parsers and compare the decoded fields.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Tencent;
using Xunit;
using ZalvoLio.Frame.Mail.Mime;
using ZalvoLio.Frame.Mail.Mime.Headers;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.IMMessage;
using ZalvoLio.Frame.WeixinQYH.Model;
using Fwh = ZalvoLio.Frame.WeixinFWH;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Framework parts: WeChat's message signature and encryption (Tencent.WXBizMsgCrypt), the
    /// parsing of WeChat's callback XML (enterprise and service accounts), and the MIME header and
    /// address parsing of the mail part (ZalvoLio.Frame.Mail.Mime).
    /// </summary>
    public class WeixinCryptAndMimeTests
    {
        // A message encrypted and signed outside this code, by WeChat's published scheme (random 16
        // bytes "0123456789abcdef", 4-byte length, message, app id, PKCS#7 padding to 32 bytes,
        // AES-256-CBC with the key from EncodingAESKey and its first 16 bytes as IV).
        private const string AesKey = "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFG";
        /// <summary>
        /// This is the id that the decrypted plaintext ends with; AES_decrypt returns it through
        /// its ref argument.
        /// </summary>
        private const string AppId = "wx5823bf96d3bd56c7";
        /// <summary>
        /// The signature is computed over the token, timestamp, nonce and ciphertext together, so
        /// all four constants must stay as they are.
        /// </summary>
        private const string Token = "QDG6eK";
        private const string Timestamp = "1409659813";
        private const string Nonce = "1372623149";
        private const string PlainXml = "<xml><ToUserName><![CDATA[wx5823bf96d3bd56c7]]></ToUserName><Content><![CDATA[你好]]></Content></xml>";
        private const string Encrypted = "Q3stYC6hdFzMh9T8HCvyDEQXfsAOq3Pa7smZZKzCR0615e/jS04adaF4JecPo3zfwYG3gOoaGDD609Qsm9agcBcShp39sXl5CdT8Lvm8aLi2jF1Uv8U/y2CzxejKOscS8gYy7b8VuwyEn5dRzUGBFi581UBwOLiynmOoj1Nv3L89n/JVEJavk8eNrwBbUGd4BWEMTULMF/iIlPkb8TPduQ==";
        /// <summary>
        /// This signature matches only the exact Token, Timestamp, Nonce and Encrypted values
        /// above.
        /// </summary>
        private const string Signature = "8d3c3c60a41febd352062d8953f4ae84db263846";

        [Fact]
        public void MessageSignature_IsSha1OfTheSortedTokenTimestampNonceAndMessage()
        {
            // VerifySignature returns 0 on a match; changing the nonce by one digit gives the
            // error code -40001.
            Assert.Equal(0, WXBizMsgCrypt.VerifySignature(Token, Timestamp, Nonce, Encrypted, Signature));
            Assert.Equal(-40001, WXBizMsgCrypt.VerifySignature(Token, Timestamp, "1372623150", Encrypted, Signature));
        }

        [Fact]
        public void EncryptedMessage_DecryptsToTheMessageAndTheAppId()
        {
            string appid = null;

            // The overload with a ref argument accepts any app id and reports the one it found.
            Assert.Equal(PlainXml, Cryptography.AES_decrypt(Encrypted, AesKey, ref appid));
            Assert.Equal(AppId, appid);
        }

        [Fact]
        public void EncryptedMessage_ForAnotherCorpId_IsRefused()
        {
            // The overload taking an expected id throws CryptographicException when the id in the
            // message differs.
            Assert.Throws<CryptographicException>(() => Cryptography.AES_decrypt(Encrypted, AesKey, "wwOtherCorp"));
        }

        [Fact]
        public void EncryptedReply_IsSignedAndDecryptsBack()
        {
            string reply = null;
            // EncryptMsg returns 0 and fills reply with XML carrying the Encrypt, MsgSignature,
            // TimeStamp and Nonce elements that are read back below.
            Assert.Equal(0, new WXBizMsgCrypt(Token, AesKey, AppId).EncryptMsg("<xml><Content>回复</Content></xml>", Timestamp, Nonce, ref reply));

            var xml = XElement.Parse(reply);
            string encrypt = xml.Element("Encrypt").Value;
            string appid = null;
            // The signature is checked against the values taken from the reply itself, so the
            // signing and the timestamp and nonce it used must agree.
            Assert.Equal(0, WXBizMsgCrypt.VerifySignature(Token, xml.Element("TimeStamp").Value, xml.Element("Nonce").Value, encrypt, xml.Element("MsgSignature").Value));
            Assert.Equal("<xml><Content>回复</Content></xml>", Cryptography.AES_decrypt(encrypt, AesKey, ref appid));
            Assert.Equal(AppId, appid);
        }

        [Fact]
        public void UrlCheck_AnswersTheEchostrOnlyToItsOwnApp()
        {
            string echo = null;
            // VerifyURL checks the signature, decrypts the echostr and returns the plaintext to
            // echo back.
            Assert.Equal(0, new WXBizMsgCrypt(Token, AesKey, AppId).VerifyURL(Signature, Timestamp, Nonce, Encrypted, ref echo));
            Assert.Equal(PlainXml, echo);

            string other = null;
            // The same valid signature still fails with -40005 when the plaintext's app id differs
            // from the verifier's own.
            Assert.Equal(-40005, new WXBizMsgCrypt(Token, AesKey, "wxOtherApp").VerifyURL(Signature, Timestamp, Nonce, Encrypted, ref other));
        }

        [Fact]
        public void ReceivedXml_ParsesIntoItsMessageType()
        {
            // CDATA sections and plain numeric elements both map onto the message's properties.
            var message = WeiXinUtil.DeserializeObjectFromXml<WeiXinReceivedTextMessage>(
                "<xml><ToUserName><![CDATA[wwcorp]]></ToUserName><FromUserName><![CDATA[zhangsan]]></FromUserName>"
                + "<CreateTime>1348831860</CreateTime><MsgType><![CDATA[text]]></MsgType><Content><![CDATA[this is a test]]></Content>"
                + "<MsgId>1234567890123456</MsgId><AgentID>1</AgentID></xml>");

            Assert.Equal("zhangsan", message.FromUserName);
            // CreateTime and MsgId are read as longs; this MsgId would not fit in an int.
            Assert.Equal(1348831860L, message.CreateTime);
            Assert.Equal("this is a test", message.Content);
            Assert.Equal(1234567890123456L, message.MsgId);
            Assert.Equal(1, message.AgentID);
        }

        [Fact]
        public void MsgTypeEventAndKey_AreReadFromTheXml()
        {
            string msgtype, eventName, key;
            // For an event message, msgtype, Event and EventKey come out in order.
            Fwh.WeiXinUtil.GetMsgTypeAndEvent("<xml><FromUserName>oUser</FromUserName><MsgType>event</MsgType><Event>CLICK</Event><EventKey>MENU_1</EventKey></xml>", out msgtype, out eventName, out key);
            Assert.Equal(new[] { "event", "CLICK", "MENU_1" }, new[] { msgtype, eventName, key });

            Fwh.WeiXinUtil.GetMsgTypeAndEvent("<xml><FromUserName>oUser</FromUserName><MsgType>text</MsgType><Content>hi</Content></xml>", out msgtype, out eventName, out key);
            // For a non-event message the event is null and the key output carries FromUserName.
            Assert.Equal(new[] { "text", null, "oUser" }, new[] { msgtype, eventName, key });
        }

        [Fact]
        public void ServiceAccountLinkXml_ParsesIntoTheLinkMessage()
        {
            // The service-account parser has its own link message type with Title, Url and MsgId.
            var message = Fwh.WeiXinUtil.DeserializeObjectFromXml<Fwh.WeiXinReceivedLinkMessage>(
                "<xml><ToUserName><![CDATA[gh_account]]></ToUserName><FromUserName><![CDATA[oUser]]></FromUserName>"
                + "<CreateTime>1351776360</CreateTime><MsgType><![CDATA[link]]></MsgType><Title><![CDATA[官网]]></Title>"
                + "<Description><![CDATA[官网链接]]></Description><Url><![CDATA[http://example.com/]]></Url><MsgId>1234567890123456</MsgId></xml>");

            Assert.Equal("官网", message.Title);
            Assert.Equal("http://example.com/", message.Url);
            Assert.Equal(1234567890123456L, message.MsgId);
        }

        /// <summary>
        /// A service-account customer-service image message is written as SenKFMessage writes it,
        /// with its media id under the key its msgtype names.
        /// </summary>
        [Fact]
        public void KfImageMessage_CarriesItsMediaUnderImage()
        {
            // Read from the documented body (names matched in any case), then written back.
            var message = Newtonsoft.Json.JsonConvert.DeserializeObject<Fwh.WeixinKFImageMessage>("{\"touser\":\"oUser\",\"image\":{\"media_id\":\"M1\"}}");
            // With NullValueHandling.Ignore, properties left unset are left out of the JSON.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(message, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });

            // The input has no msgtype, so "image" in the output comes from the message type
            // itself.
            Assert.Contains("\"msgtype\":\"image\"", json);
            Assert.Contains("\"image\":{\"media_id\":\"M1\"}", json);
        }

        /// <summary>
        /// Supplies fixed token and ticket strings, so building a WeiXinApp needs no token source.
        /// </summary>
        private class FixedTokenReader : IWeiXinAccessTokenReader
        {
            public string GetWeiXinAccessToken(string Key) { return "token"; }
            public string GetJsapiTicket(string Key) { return "ticket"; }
        }

        [Fact]
        public void ImCallback_IsVerifiedDecryptedAndSplitIntoItems()
        {
            const string corpId = "wwCorp01";
            // The app uses the shared Token and AesKey, so its WXBizMsgCrypt can verify what it
            // encrypts below.
            var app = new WeiXinApp(new WeiXinAppInfo { WeiXinCorID = corpId, WeiXinAppSecret = "secret-im", WeiXinAppToken = Token, WeiXinAppEncodingAESKey = AesKey, WeiXinAccessTokenReader = new FixedTokenReader() });
            // ItemCount is 2, with one text item and one create_chat event item; the parser must
            // return both in this order.
            string inner = "<xml><AgentType>chat</AgentType><ToUserName>wwCorp01</ToUserName><ItemCount>2</ItemCount><PackageId>42</PackageId>"
                + "<Item><FromUserName>zhangsan</FromUserName><CreateTime>1425284517</CreateTime><MsgType>text</MsgType><Content>你好</Content><MsgId>1</MsgId>"
                + "<Receiver><Type>single</Type><Id>lisi</Id></Receiver></Item>"
                + "<Item><FromUserName>zhangsan</FromUserName><CreateTime>1425284518</CreateTime><MsgType>event</MsgType><Event>create_chat</Event>"
                + "<ChatInfo><ChatId>235364212115767297</ChatId><Name>project</Name><Owner>zhangsan</Owner><UserList>zhangsan|lisi|wangwu</UserList></ChatInfo></Item></xml>";
            string reply = null;
            // Encrypting with the app's own crypt object produces a body and signature that the
            // app accepts.
            Assert.Equal(0, app.WXBizMsgCrypt.EncryptMsg(inner, Timestamp, Nonce, ref reply));
            var sent = XElement.Parse(reply);
            // The outer body copies only ToUserName, Encrypt and AgentType, like a callback body.
            string body = "<xml><ToUserName>wwCorp01</ToUserName><Encrypt>" + sent.Element("Encrypt").Value + "</Encrypt><AgentType>chat</AgentType></xml>";
            // The signature, timestamp and nonce would travel in the query string; here they come
            // from the encryption step.
            var param = new WeiXinAuthorizeValidateParam { Signature = sent.Element("MsgSignature").Value, Timestamp = Timestamp, Nonce = Nonce };

            WeiXinIMReceivedMessage message = WeiXinIMManager.LoadMessageFromXml(body, app, param);

            // The decrypted package is split into one entry per Item.
            Assert.Equal(2, message.Messages.Count);
            var text = Assert.IsType<WeiXinIMReceivedMessageItem_text>(message.Messages[0].Message);
            Assert.Equal(IMMessageType.TxtMessage, message.Messages[0].MessageType);
            Assert.Equal("你好", text.Content);
            Assert.Equal("lisi", text.Receiver.Id);
            var created = Assert.IsType<WeiXinIMReceivedMessageEventItem_create_chat>(message.Messages[1].Message);
            Assert.Equal(IMEventType.CreatechatEvent, message.Messages[1].EventName);
            Assert.Equal("zhangsan|lisi|wangwu", created.ChatInfo.UserList);
            // CreateTime is read as Unix seconds and compared in UTC, so the machine's time zone
            // does not affect the result.
            Assert.Equal(new DateTime(2015, 3, 2, 8, 21, 58, DateTimeKind.Utc), created.MessageCreateDate.ToUniversalTime());

            // With a forged signature, verification fails and the load throws before any
            // decryption result is used.
            param.Signature = "0000000000000000000000000000000000000000";
            Assert.ThrowsAny<Exception>(() => WeiXinIMManager.LoadMessageFromXml(body, app, param));
        }

        [Fact]
        public void HeaderValues_AreDecodedByHeaderName()
        {
            // The encoded word in the Subject is decoded, and the plain text after it is kept.
            Assert.Equal("你好 world", new MimeHeader("Subject", "=?utf-8?B?5L2g5aW9?= world").Value);

            // The Date header becomes a MailDateTime: 02:44:25 at offset -0700 is 09:44:25 UTC,
            // and the offset is kept as TimeZone.
            var date = Assert.IsType<MailDateTime>(new MimeHeader("Date", "17-Jul-1996 02:44:25 -0700").Value);
            Assert.Equal(new DateTime(1996, 7, 17, 9, 44, 25), date.UniversalTime);
            Assert.Equal(TimeSpan.FromHours(-7), date.TimeZone);

            // The In-Reply-To header becomes a MessageIdCollection; the angle brackets are dropped
            // from each id.
            var ids = Assert.IsType<MessageIdCollection>(new MimeHeader("In-Reply-To", "<a1@example.com> <b2@example.com>").Value);
            Assert.Equal("b2@example.com", ids[1].Id);
        }

        [Fact]
        public void AddressHeaders_GiveEachAddressWithItsDecodedName()
        {
            // The To header mixes a quoted name containing a comma, an encoded name, and a group
            // "team: ...;".
            var list = Assert.IsType<MailAddressCollection>(new MimeHeader("To",
                "\"Zhang, San\" <zs@example.com>, =?utf-8?B?5p2O5Zub?= <ls@example.com>, team: ww@example.com;").Value);

            // The comma inside the quotes does not split the name, and the group contributes its
            // single member, giving three addresses.
            Assert.Equal(3, list.Count);
            Assert.Equal("Zhang, San", list[0].DisplayName);
            Assert.Equal("zs@example.com", list[0].Address);
            Assert.Equal("李四", list[1].DisplayName);
            Assert.Equal("ww@example.com", list[2].Address);
            // The group's member address comes with no display name.
            Assert.Null(list[2].DisplayName);
        }

        [Fact]
        public void Message_LoadsItsHeadersAndDecodedText()
        {
            // The Subject is folded onto a continuation line that starts with a space, and the
            // body is quoted-printable UTF-8.
            string raw = "From: =?gb2312?B?1cXI/Q==?= <zs@example.com>\r\n"
                + "To: ls@example.com\r\n"
                + "Subject: =?utf-8?Q?=E5=91=A8=E6=8A=A5?=\r\n"
                + " part 2\r\n"
                + "Date: Tue, 1 Dec 2026 10:00:00 +0800\r\n"
                + "Message-ID: <m1@example.com>\r\n"
                + "Content-Type: text/plain; charset=utf-8\r\n"
                + "Content-Transfer-Encoding: quoted-printable\r\n"
                + "\r\n"
                + "=E6=AD=A3=E6=96=87\r\n";
            var message = new MimeMessage();

            // The raw text is pure ASCII, so encoding it as ASCII keeps every byte.
            message.Load(new MemoryStream(Encoding.ASCII.GetBytes(raw)));

            // The decoded first line and the folded line " part 2" are joined with one space.
            Assert.Equal("周报 part 2", message.Subject);
            Assert.Equal("张三", message.From[0].DisplayName);
            Assert.Equal("ls@example.com", message.To[0].Address);
            // The message has no Sender header, so Sender stays null instead of copying From.
            Assert.Null(message.Sender);
            // 10:00 at +0800 is 02:00 UTC.
            Assert.Equal(new DateTime(2026, 12, 1, 2, 0, 0), message.Date.UniversalTime);
            Assert.Equal("m1@example.com", message.MessageId.Id);
            // TrimEnd removes the body's trailing CR LF before the decoded text is compared.
            Assert.Equal("正文", message.ContentString.TrimEnd());
        }

        /// <summary>An IMAP message set holding 1:10 still holds all ten after message 5 is added.</summary>
        [Fact]
        public void ImapMessageSet_AddingAMessageInsideARange_KeepsTheWholeRange()
        {
            var set = new ZalvoLio.Frame.Mail.Net.ImapMessageSet();
            // The set holds the range 1 to 10 before a single message inside it is added.
            set.AddRange(1, 10);
            set.Add(5);

            // GetSequence is private, so it is called by reflection with a uint 0 argument.
            object sequence = typeof(ZalvoLio.Frame.Mail.Net.ImapMessageSet)
                .GetMethod("GetSequence", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(set, new object[] { 0u });
            // "1:10" shows that adding 5 neither split the range nor added a separate 5.
            Assert.Equal("1:10", sequence.ToString());
        }
    }
}
