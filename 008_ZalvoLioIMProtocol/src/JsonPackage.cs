/*
 * Frames every message as a single JsonMessage and keeps a static table from short class name to
 * Type for turning names back into objects. RegisterMsg fills that table by reflection and must
 * run before incoming messages are read, since JsonMessage.Load resolves names through GetType. On
 * send, WriteCast wraps the outgoing object and WriteMessageType adds nothing, because the wrapper
 * writes the type name itself. On receive, ReadMessageByType always hands back an empty
 * JsonMessage to load, and ReadCast unwraps the result.
 */
using System;
using ZalvoLio.Frame.Net.Protocol;
using ZalvoLio.Frame.Net;
using System.Reflection;

namespace ZalvoLio.IMProtocol
{
    public class JsonPackage:SizePackage
    {
        /// <summary>
        /// Keyed by Type.Name rather than the full name, so two types sharing a short name
        /// overwrite each other and the last one enumerated wins.
        /// </summary>
        private static System.Collections.Hashtable mTables =
                                    new System.Collections.Hashtable(256);

        /// <summary>
        /// Calling it again only re-stores the same entries, since each assignment overwrites by
        /// name.
        /// </summary>
        public static void RegisterMsg()
        {
            Type[] types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (Type t in types)
            {
                // The protocol shares one assembly with the rest of the library here: only its own
                // namespace's types are messages.
                if(!t.IsAbstract && !t.IsInterface && t.Namespace == typeof(JsonPackage).Namespace)
                    mTables[t.Name] = t;
            }
        }

        /// <summary>
        /// Returns null for a null name or an unregistered one, because the Hashtable indexer
        /// yields null for a missing key instead of throwing.
        /// </summary>
        public static Type GetType(String name)
        {
            Type type = null;
            if (name != null)
            {
                type = (Type)mTables[name];
            }
            return type;
        }

        /// <summary>
        /// Both constructors only pass through to the base and do not fill the type table.
        /// </summary>
        public JsonPackage(IChannel channel)
            : base(channel)
        {
             
        }

        public JsonPackage():base(){}


        /// <summary>
        /// Ignores the stream and the real type: every incoming frame becomes a JsonMessage whose
        /// Load reads the concrete type name itself.
        /// </summary>
        protected override IMessage ReadMessageByType(IDataReader reader, ReadObjectInfo typeTag)
        {
            typeTag.TypeofString = "JsonMessage";
            return new JsonMessage();
        }

        /// <summary>
        /// Intentionally empty, because the concrete type name travels inside the JsonMessage body,
        /// matching ReadMessageByType reading nothing here.
        /// </summary>
        protected override void WriteMessageType(IMessage msg, IDataWriter writer)
        {
            
        }


        /// <summary>
        /// For example, passing a TextMessage makes Save write "TextMessage" followed by its JSON.
        /// </summary>
        public override object WriteCast(object message)
        {
            return new JsonMessage() { Message = message };
        }

        /// <summary>
        /// The cast throws InvalidCastException if given anything other than a JsonMessage.
        /// </summary>
        public override object ReadCast(object message)
        {
            return ((JsonMessage)message).Message;
        }
    }

    /// <summary>
    /// Each value equals the Name of a class in this namespace, the same strings used as table
    /// keys, so they can be compared with a received type name.
    /// </summary>
    public class MessageClassName
    {
        public const string OnlineMessage = "OnlineMessage";
        /// <summary>
        /// The capital L matches the class name exactly, and table lookups are case-sensitive.
        /// </summary>
        public const string OnLineMessageResponse = "OnLineMessageResponse";
        public const string FileMessage = "FileMessage";
        public const string ListUserMessage = "ListUserMessage";
        public const string ListUserMessageResponse = "ListUserMessageResponse";
        public const string OffLineMessage = "OffLineMessage";
        public const string TextMessage = "TextMessage";
        public const string GroupMessage = "GroupMessage";
        public const string WebServerMessage = "WebServerMessage";
        public const string WebServerMessageResponse = "WebServerMessageResponse";
        public const string CheckNewMessage = "CheckNewMessage";
        public const string CheckNewMessageResponse = "CheckNewMessageResponse";
        public const string CloseIMessage = "CloseIMessage";
        public const string CloseIMessageResponse = "CloseIMessageResponse";
        public const string GetUserMessage = "GetUserMessage";
        public const string GetUserMessageResponse = "GetUserMessageResponse";
        public const string GetUsersMessageCount = "GetUsersMessageCount";
        public const string GetUsersMessageCountResponse = "GetUsersMessageCountResponse";
        public const string OpenIMessage = "OpenIMessage";
        public const string OpenIMessageResponse = "OpenIMessageResponse";
        public const string WebServerSendUser = "WebServerSendUser";
        public const string ListOnlineUser = "ListOnlineUser";
        public const string ListOnlineUserResponse = "ListOnlineUserResponse";
        public const string TextMessageResponse = "TextMessageResponse";



        
    }
}
