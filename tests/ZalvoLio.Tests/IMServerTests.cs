/*
 * Tests for the IM message layer in memory and for the live IM server over TCP. IMProtocolTests
 * use ListData as both reader and writer. They check that JsonPackage finds message types by short
 * class name, and that JsonMessage writes the name and then the JSON and reads them back into the
 * same type. IMServerTests open a real server on two fresh loopback ports for each test, one for
 * each byte order. The nested Client frames and unframes packets by hand, so both the replies and
 * the wire format are checked. The server is opened in the constructor and closed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalvoLio.Frame.Net;
using ZalvoLio.IMProtocol;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The IM protocol (part 008) on its own: a JsonMessage is the short class name and the JSON body,
    /// read back into the registered type.
    /// </summary>
    public class IMProtocolTests
    {
        /// <summary>Strings in the order written, standing for a package body.</summary>
        private class ListData : IDataReader, IDataWriter
        {
            /// <summary>
            /// Items keeps the strings in the order they were written, and mNext is the read
            /// cursor, so one instance that is written and then read gives the strings back in the
            /// same order.
            /// </summary>
            public readonly List<string> Items = new List<string>();
            private int mNext;

            public string ReadUTF()
            {
                // Reading past the last item throws ArgumentOutOfRangeException from the list.
                return Items[mNext++];
            }

            public void WriteUTF(string value)
            {
                Items.Add(value);
            }
        }

        [Fact]
        public void RegisterMsg_finds_message_types_by_short_name()
        {
            // Each test that looks types up calls RegisterMsg itself, so it does not depend on
            // which test ran first.
            JsonPackage.RegisterMsg();
            Assert.Equal(typeof(TextMessage), JsonPackage.GetType(MessageClassName.TextMessage));
            Assert.Equal(typeof(OnLineMessageResponse), JsonPackage.GetType(MessageClassName.OnLineMessageResponse));
            Assert.Equal(typeof(ListOnlineUserResponse), JsonPackage.GetType(MessageClassName.ListOnlineUserResponse));
            Assert.Equal(typeof(UserInfo), JsonPackage.GetType("UserInfo"));
            // other classes of the library are not messages
            Assert.Null(JsonPackage.GetType("DbAccess"));
            Assert.Null(JsonPackage.GetType("NoSuchMessage"));
            // A null name gives null here rather than an exception.
            Assert.Null(JsonPackage.GetType(null));
        }

        [Fact]
        public void JsonMessage_saves_name_then_json_and_loads_it_back()
        {
            JsonPackage.RegisterMsg();
            TextMessage sent = new TextMessage()
            {
                MsgId = 7,
                SendUser = new UserInfo() { UserKey = "u1", UserName = "张三" },
                ToUser = new UserInfo() { UserKey = "u2", UserName = "李四" },
                Content = "你好 " + EmotionFlag.conSmile,
                SendStyle = 1,
            };
            ListData data = new ListData();
            // Save writes through IDataWriter, so the class name lands at index 0 and the JSON
            // body at index 1.
            new JsonMessage() { Message = sent }.Save(data);

            Assert.Equal(2, data.Items.Count);
            Assert.Equal("TextMessage", data.Items[0]);
            JObject body = JObject.Parse(data.Items[1]);
            Assert.Equal("你好 /{:)}", (string)body["Content"]);
            Assert.Equal("u2", (string)body["ToUser"]["UserKey"]);

            JsonMessage read = new JsonMessage();
            // Load reads from the cursor at 0: the name picks the registered TextMessage type, and
            // the JSON fills it in.
            read.Load(data);
            TextMessage got = Assert.IsType<TextMessage>(read.Message);
            Assert.Equal(7, got.MsgId);
            // UserInfo compares by name and key, as tested below, so equal values pass even though
            // the instances differ.
            Assert.Equal(sent.SendUser, got.SendUser);
            Assert.Equal(sent.ToUser, got.ToUser);
            Assert.Equal(sent.Content, got.Content);
            Assert.Equal(1, got.SendStyle);
        }

        [Fact]
        public void JsonPackage_wraps_outgoing_and_unwraps_incoming_messages()
        {
            JsonPackage package = new JsonPackage();
            OpenIMessage msg = new OpenIMessage();
            // Assert.Same shows that WriteCast wraps the given instance itself, and ReadCast
            // unwraps it to that same instance.
            JsonMessage wrapped = Assert.IsType<JsonMessage>(package.WriteCast(msg));
            Assert.Same(msg, wrapped.Message);
            Assert.Same(msg, package.ReadCast(wrapped));
        }

        [Fact]
        public void UserInfo_equality_is_name_and_key()
        {
            UserInfo a = new UserInfo() { UserKey = "k", UserName = "n", OnlineFlag = 1 };
            // b differs from a only in OnlineFlag and UserIP, which the equality and the hash code
            // ignore.
            UserInfo b = new UserInfo() { UserKey = "k", UserName = "n", UserIP = "127.0.0.1" };
            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.NotEqual(a, new UserInfo() { UserKey = "k", UserName = "m" });
        }
    }

    /// <summary>
    /// The IM server (part 049) on 127.0.0.1: a client socket sends packets and reads the server's
    /// answers. Packets are written and read here byte by byte, so the wire format is checked too:
    /// a 4-byte body length, then the body; the JSON package's body is two strings (class name,
    /// JSON), each a 4-byte length and UTF-8 bytes. The first port is big-endian, the second
    /// little-endian. The service reads its two ports from the database (spCrm_SelectIMConfig),
    /// which is not here; the tests give the ports the service would pass. The user list
    /// (FillUser) also comes from the database, so no user is known to the server.
    /// </summary>
    public class IMServerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own pair of ports, one for each byte order.
        /// </summary>
        private readonly int mBigEndianPort = FreePort();
        private readonly int mLittleEndianPort = FreePort();
        private readonly ZalvoLio.IMServer.IMServer mServer;

        public IMServerTests()
        {
            // The big-endian port is passed first and the little-endian port second.
            mServer = new ZalvoLio.IMServer.IMServer(mBigEndianPort, mLittleEndianPort);
            mServer.Open();
        }

        public void Dispose()
        {
            mServer.Close();
        }

        private static int FreePort()
        {
            // Port 0 asks the OS for a free port; the listener is stopped at once so that the
            // server can bind that number.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private class Client : IDisposable
        {
            private readonly TcpClient mClient;
            private readonly NetworkStream mStream;
            private readonly bool mLittleEndian;

            public Client(int port, bool littleEndian)
            {
                mClient = new TcpClient();
                mClient.Connect(IPAddress.Loopback, port);
                // A 10-second timeout turns a missing reply into an IOException that fails the
                // test, instead of a test that hangs.
                mClient.ReceiveTimeout = 10000;
                mStream = mClient.GetStream();
                mLittleEndian = littleEndian;
            }

            public static byte[] Int(int value, bool littleEndian)
            {
                byte[] b = BitConverter.GetBytes(value);
                // BitConverter uses the machine's byte order, so the bytes are reversed only when
                // that order differs from the one wanted. For example, 5 on a little-endian
                // machine is 05 00 00 00; asked for big-endian, it becomes 00 00 00 05.
                if (BitConverter.IsLittleEndian != littleEndian)
                {
                    Array.Reverse(b);
                }
                return b;
            }

            /// <summary>
            /// The outer length counts only the body, not its own 4 bytes. For the name
            /// "WebServerMessage" (16 bytes) and the JSON "{}", the body is 4+16+4+2 = 26 bytes,
            /// and the packet is 30.
            /// </summary>
            public static byte[] Packet(string typeName, string json, bool littleEndian)
            {
                MemoryStream body = new MemoryStream();
                foreach (string s in new[] { typeName, json })
                {
                    // Lengths are counted in UTF-8 bytes, not characters, so a Chinese name adds 3
                    // bytes for each character.
                    byte[] bytes = Encoding.UTF8.GetBytes(s);
                    body.Write(Int(bytes.Length, littleEndian), 0, 4);
                    body.Write(bytes, 0, bytes.Length);
                }
                MemoryStream packet = new MemoryStream();
                packet.Write(Int((int)body.Length, littleEndian), 0, 4);
                // WriteTo copies the whole stream whatever its position, so the body needs no
                // rewind after it is written.
                body.WriteTo(packet);
                return packet.ToArray();
            }

            public void Send(string typeName, object message)
            {
                // Json.NET serializes the message with its default settings; any null property is
                // written as JSON null.
                byte[] p = Packet(typeName, Newtonsoft.Json.JsonConvert.SerializeObject(message), mLittleEndian);
                mStream.Write(p, 0, p.Length);
            }

            public void SendRaw(byte[] bytes)
            {
                mStream.Write(bytes, 0, bytes.Length);
            }

            /// <summary>
            /// NetworkStream.Read may return fewer bytes than asked for, so the loop continues
            /// until count bytes have arrived. A read of 0 means the server closed the stream, and
            /// it is reported as EndOfStreamException.
            /// </summary>
            private byte[] ReadBytes(int count)
            {
                byte[] b = new byte[count];
                int read = 0;
                while (read < count)
                {
                    int n = mStream.Read(b, read, count - read);
                    if (n == 0)
                    {
                        throw new EndOfStreamException();
                    }
                    read += n;
                }
                return b;
            }

            /// <summary>
            /// Replies are decoded in the client's own byte order, so the server is expected to
            /// answer in the order of the port it was reached on.
            /// </summary>
            private int ReadInt(byte[] b, int offset)
            {
                byte[] four = new byte[4];
                Array.Copy(b, offset, four, 0, 4);
                if (BitConverter.IsLittleEndian != mLittleEndian)
                {
                    Array.Reverse(four);
                }
                return BitConverter.ToInt32(four, 0);
            }

            /// <summary>Reads one packet: its class name and its JSON body.</summary>
            public KeyValuePair<string, JObject> Receive()
            {
                // The outer length comes first, then exactly that many body bytes, so a second
                // packet waiting in the stream is left for the next call.
                int size = ReadInt(ReadBytes(4), 0);
                byte[] body = ReadBytes(size);
                int nameLength = ReadInt(body, 0);
                string name = Encoding.UTF8.GetString(body, 4, nameLength);
                int jsonLength = ReadInt(body, 4 + nameLength);
                // The two inner lengths plus their two 4-byte prefixes must add up to the outer
                // length. For example, a 22-byte name and 40 bytes of JSON give 8+22+40 = 70.
                Assert.Equal(size, 8 + nameLength + jsonLength);
                string json = Encoding.UTF8.GetString(body, 8 + nameLength, jsonLength);
                return new KeyValuePair<string, JObject>(name, JObject.Parse(json));
            }

            public bool IsClosedByServer()
            {
                try
                {
                    // A read of 0 bytes means the server closed the connection in order.
                    return mStream.Read(new byte[1], 0, 1) == 0;
                }
                catch (IOException)
                {
                    // An IOException, such as a reset, also counts as the server having closed the
                    // connection.
                    return true;
                }
            }

            public void Dispose()
            {
                mClient.Close();
            }
        }

        [Fact]
        public void WebServerMessage_is_answered_on_the_little_endian_port()
        {
            using (Client c = new Client(mLittleEndianPort, true))
            {
                c.Send(MessageClassName.WebServerMessage, new WebServerMessage());
                KeyValuePair<string, JObject> answer = c.Receive();
                Assert.Equal(MessageClassName.WebServerMessageResponse, answer.Key);
                // RequestUser is present in the reply as JSON null, so its token type is checked
                // rather than a missing key.
                Assert.Equal(JTokenType.Null, answer.Value["RequestUser"].Type);
            }
        }

        [Fact]
        public void OpenIMessage_is_answered_on_the_big_endian_port()
        {
            using (Client c = new Client(mBigEndianPort, false))
            {
                c.Send(MessageClassName.OpenIMessage, new OpenIMessage()
                {
                    SendUser = new UserInfo() { UserKey = "u1", UserName = "张三", CurrentChatUserKey = "u2" }
                });
                KeyValuePair<string, JObject> answer = c.Receive();
                Assert.Equal(MessageClassName.OpenIMessageResponse, answer.Key);
                Assert.Equal(0, (int)answer.Value["Err"]);
                Assert.Equal("u1", (string)answer.Value["RequestUser"]["UserKey"]);
                Assert.Equal("张三", (string)answer.Value["RequestUser"]["UserName"]);
            }
        }

        [Fact]
        public void CloseIMessage_without_sender_answers_error_1()
        {
            using (Client c = new Client(mLittleEndianPort, true))
            {
                // The JSON is written by hand so that SendUser is an explicit null, which is the
                // case the server answers with error 1.
                c.SendRaw(Client.Packet(MessageClassName.CloseIMessage, "{\"SendUser\":null}", true));
                KeyValuePair<string, JObject> answer = c.Receive();
                Assert.Equal(MessageClassName.CloseIMessageResponse, answer.Key);
                Assert.Equal(1, (int)answer.Value["Err"]);
            }
        }

        [Fact]
        public void Web_server_channel_gets_the_open_notice_and_the_client_its_answer()
        {
            using (Client web = new Client(mLittleEndianPort, true))
            using (Client mobile = new Client(mBigEndianPort, false))
            {
                web.Send(MessageClassName.WebServerMessage, new WebServerMessage());
                // Reading this reply first means the web connection has been handled before the
                // other client sends its open message.
                Assert.Equal(MessageClassName.WebServerMessageResponse, web.Receive().Key);

                mobile.Send(MessageClassName.OpenIMessage, new OpenIMessage() { SendUser = new UserInfo() { UserKey = "u9", UserName = "王五" } });
                KeyValuePair<string, JObject> answer = mobile.Receive();
                Assert.Equal(MessageClassName.OpenIMessageResponse, answer.Key);
                Assert.Equal(0, (int)answer.Value["Err"]);

                // The open message is relayed to the web connection after the client's own reply,
                // and it still carries the original sender.
                KeyValuePair<string, JObject> forwarded = web.Receive();
                Assert.Equal(MessageClassName.OpenIMessage, forwarded.Key);
                Assert.Equal("u9", (string)forwarded.Value["SendUser"]["UserKey"]);
            }
        }

        [Fact]
        public void ListOnlineUser_answers_with_no_user_online_and_two_packets_in_one_write_both_answered()
        {
            using (Client c = new Client(mLittleEndianPort, true))
            {
                byte[] one = Client.Packet(MessageClassName.ListOnlineUser, "{\"SendUser\":{\"UserKey\":\"u1\",\"UserName\":\"a\"}}", true);
                byte[] two = Client.Packet(MessageClassName.WebServerMessage, "{}", true);
                // Both packets go out in one write, so the server has to split the byte stream by
                // the length prefixes; the replies are expected in the same order.
                byte[] both = new byte[one.Length + two.Length];
                one.CopyTo(both, 0);
                two.CopyTo(both, one.Length);
                c.SendRaw(both);

                KeyValuePair<string, JObject> first = c.Receive();
                Assert.Equal(MessageClassName.ListOnlineUserResponse, first.Key);
                // No users are loaded, so the online list is an empty array, while the requester
                // is echoed back in RequestUser.
                Assert.Empty((JArray)first.Value["OnlineUser"]);
                Assert.Equal("u1", (string)first.Value["RequestUser"]["UserKey"]);
                Assert.Equal(MessageClassName.WebServerMessageResponse, c.Receive().Key);
            }
        }

        [Fact]
        public void TextMessage_from_a_user_the_server_does_not_know_is_answered_with_an_error()
        {
            using (Client c = new Client(mLittleEndianPort, true))
            {
                c.Send(MessageClassName.TextMessage, new TextMessage()
                {
                    SendUser = new UserInfo() { UserKey = "u1", UserName = "a" },
                    ToUser = new UserInfo() { UserKey = "u2", UserName = "b" },
                    Content = "hi",
                });
                KeyValuePair<string, JObject> answer = c.Receive();
                Assert.Equal(MessageClassName.TextMessageResponse, answer.Key);
                // HasErr is 1 and ErrMsg is filled because the sender is not among the users the
                // server knows.
                Assert.Equal(1, (int)answer.Value["HasErr"]);
                Assert.False(string.IsNullOrEmpty((string)answer.Value["ErrMsg"]));
            }
        }

        [Fact]
        public void A_packet_split_across_writes_is_put_together()
        {
            using (Client c = new Client(mBigEndianPort, false))
            {
                byte[] p = Client.Packet(MessageClassName.WebServerMessage, "{}", false);
                // Only half of the 4-byte length is sent at first. The 100 ms pause gives the
                // server a chance to read those 2 bytes alone before the rest of the packet
                // follows.
                c.SendRaw(new[] { p[0], p[1] });
                System.Threading.Thread.Sleep(100);
                byte[] rest = new byte[p.Length - 2];
                Array.Copy(p, 2, rest, 0, rest.Length);
                c.SendRaw(rest);
                Assert.Equal(MessageClassName.WebServerMessageResponse, c.Receive().Key);
            }
        }

        [Fact]
        public void A_bad_packet_length_closes_the_connection()
        {
            using (Client c = new Client(mLittleEndianPort, true))
            {
                // A length of -5 with no body following; the server is expected to drop the
                // connection.
                c.SendRaw(Client.Int(-5, true));
                Assert.True(c.IsClosedByServer());
            }
        }
    }
}
