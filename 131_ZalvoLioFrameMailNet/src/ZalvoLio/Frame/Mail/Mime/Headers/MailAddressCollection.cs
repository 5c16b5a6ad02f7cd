/*
 * Collects the mail addresses parsed from a raw address header and prints them comma-separated.
 * Parse hands the bytes to MimeKit, and AddAll walks the result recursively, so a group's members
 * take the group's place in order.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.Mail.Mime.Headers
{
    /// <summary>
    /// 邮件地址的列表；地址组里的地址按顺序展开
    /// </summary>
    [Serializable]
    public class MailAddressCollection
    {
        private readonly List<MailAddress> _list = new List<MailAddress>();

        public int Count
        {
            get { return _list.Count; }
        }

        public MailAddress this[int index]
        {
            get { return _list[index]; }
        }

        public void Add(MailAddress address)
        {
            if (address == null)
                throw new ArgumentNullException("address");
            _list.Add(address);
        }

        /// <summary>
        /// 解析地址头的原文（RFC 5322，显示名可为 RFC 2047 编码）；无法解析的为空列表
        /// </summary>
        internal static MailAddressCollection Parse(byte[] raw)
        {
            var result = new MailAddressCollection();
            MimeKit.InternetAddressList list;
            // A null or empty header, or one that MimeKit cannot parse, yields an empty collection
            // rather than null.
            if (raw != null && raw.Length > 0 && MimeKit.InternetAddressList.TryParse(raw, out list))
                AddAll(result, list);
            return result;
        }

        private static void AddAll(MailAddressCollection result, IEnumerable<MimeKit.InternetAddress> list)
        {
            foreach (var item in list)
            {
                var mailbox = item as MimeKit.MailboxAddress;
                if (mailbox != null)
                {
                    // An empty mailbox name becomes null, so ToString prints only the address.
                    result.Add(new MailAddress(mailbox.Address, string.IsNullOrEmpty(mailbox.Name) ? null : mailbox.Name));
                    continue;
                }
                var group = item as MimeKit.GroupAddress;
                if (group != null)
                    AddAll(result, group.Members);
            }
        }

        public override string ToString()
        {
            return string.Join(", ", _list);
        }
    }
}
