/*
 * Keeps a message ID without angle brackets and adds them back when printed.
 */
using System;

namespace ZalvoLio.Frame.Mail.Mime.Headers
{
    /// <summary>
    /// 邮件ID（不带尖括号保存）
    /// </summary>
    [Serializable]
    public class MessageId
    {
        private readonly string _id;

        public MessageId(string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            _id = id.Trim().TrimStart('<').TrimEnd('>');
        }

        /// <summary>
        /// ID，如 1234@example.com
        /// </summary>
        public string Id
        {
            get { return _id; }
        }

        /// <summary>
        /// 带尖括号的写法，如 &lt;1234@example.com&gt;
        /// </summary>
        public override string ToString()
        {
            return "<" + _id + ">";
        }
    }
}
