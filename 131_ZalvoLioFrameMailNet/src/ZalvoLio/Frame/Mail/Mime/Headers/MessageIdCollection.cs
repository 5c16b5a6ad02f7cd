/*
 * Holds the message IDs of an In-Reply-To or References header in order. Parse lets MimeKit split
 * the header text into IDs and wraps each one in MessageId, which strips the brackets; ToString
 * restores them, separated by spaces.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.Mail.Mime.Headers
{
    /// <summary>
    /// 邮件ID的列表（In-Reply-To、References）
    /// </summary>
    [Serializable]
    public class MessageIdCollection
    {
        private readonly List<MessageId> _list = new List<MessageId>();

        public int Count
        {
            get { return _list.Count; }
        }

        public MessageId this[int index]
        {
            get { return _list[index]; }
        }

        public void Add(MessageId id)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            _list.Add(id);
        }

        /// <summary>
        /// 解析以空白分隔的 &lt;id&gt; 列表
        /// </summary>
        internal static MessageIdCollection Parse(string text)
        {
            var result = new MessageIdCollection();
            // Null or empty text gives an empty collection, never null.
            if (!string.IsNullOrEmpty(text))
            {
                foreach (var id in MimeKit.Utils.MimeUtils.EnumerateReferences(text))
                    result.Add(new MessageId(id));
            }
            return result;
        }

        public override string ToString()
        {
            // For two IDs this prints <a@x> <b@y>.
            return string.Join(" ", _list);
        }
    }
}
