/*
 * Keeps mail headers in a list in the order they were added, so repeated names all stay. Lookup by
 * name scans from the start, matches without regard to case and returns the first hit. Remove
 * drops every match. MimeMessage fills the collection while loading and rewrites Subject by
 * calling Remove and then Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalvoLio.Frame.Mail.Mime.Headers;

namespace ZalvoLio.Frame.Mail.Mime
{
    /// <summary>
    /// 邮件头的集合，按出现的顺序保存；按名称查找不分大小写
    /// </summary>
    [Serializable]
    public class MimeHeaderCollection : IEnumerable<MimeHeader>
    {
        private readonly List<MimeHeader> _headers = new List<MimeHeader>();

        /// <summary>
        /// 邮件头的个数
        /// </summary>
        public int Count
        {
            get { return _headers.Count; }
        }

        /// <summary>
        /// 按位置取邮件头
        /// </summary>
        public MimeHeader this[int index]
        {
            get { return _headers[index]; }
        }

        /// <summary>
        /// 按名称取第一个邮件头，没有时为 null
        /// </summary>
        public MimeHeader this[string name]
        {
            get
            {
                // The scan is linear and the first match wins. With headers "To" and then "to",
                // asking for "TO" returns the "To" header.
                foreach (var header in _headers)
                {
                    if (string.Equals(header.Name, name, StringComparison.OrdinalIgnoreCase))
                        return header;
                }
                return null;
            }
        }

        /// <summary>
        /// 加一个邮件头，值为邮件头的原文
        /// </summary>
        public void Add(string name, string value)
        {
            Add(new MimeHeader(name, value));
        }

        /// <summary>
        /// 加一个邮件头
        /// </summary>
        public void Add(MimeHeader header)
        {
            // Null headers are refused, so enumeration and name lookups never meet a null entry.
            if (header == null)
                throw new ArgumentNullException("header");
            _headers.Add(header);
        }

        /// <summary>
        /// 去掉所有该名称的邮件头
        /// </summary>
        internal void Remove(string name)
        {
            // All matches are removed, not just the first, so a following Add leaves exactly one
            // header of that name.
            _headers.RemoveAll(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal void Clear()
        {
            _headers.Clear();
        }

        public IEnumerator<MimeHeader> GetEnumerator()
        {
            return _headers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
