/*
 * Holds one mail address with an optional display name, both fixed at construction, and renders
 * them as a header-style mailbox string.
 */
using System;

namespace ZalvoLio.Frame.Mail.Mime.Headers
{
    /// <summary>
    /// 一个邮件地址及其显示名
    /// </summary>
    [Serializable]
    public class MailAddress
    {
        private readonly string _address;
        private readonly string _displayName;

        /// <summary>
        /// </summary>
        /// <param name="address">地址，如 user@example.com；可以为 null</param>
        /// <param name="displayName">显示名；可以为 null</param>
        public MailAddress(string address, string displayName)
        {
            _address = address;
            _displayName = displayName;
        }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get { return _address; }
        }

        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// 如 "张三" &lt;zhangsan@example.com&gt;；没有显示名时只是地址
        /// </summary>
        public override string ToString()
        {
            // Without a display name only the bare address is written, and a null address then
            // gives an empty string.
            if (string.IsNullOrEmpty(_displayName))
                return _address ?? "";
            if (string.IsNullOrEmpty(_address))
                return _displayName;
            // Backslashes are doubled before quotes are escaped, because in the other order the
            // backslashes added for quotes would be doubled too; Li "Ming" gives "Li \"Ming\""
            // <addr>.
            return "\"" + _displayName.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\" <" + _address + ">";
        }
    }
}
