/*
 * Holds an email signature with its content, length, owning mail setting and default flag, filled
 * from a DataRow.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 邮件签名
    /// </summary>
    [Serializable]
    public class MailSign
    {
        /// <summary>
        /// ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 内容长度
        /// </summary>
        public int? ContentLen { get; set; }

        /// <summary>
        /// 邮箱设置ID
        /// </summary>
        public int? EmailSettingId { get; set; }

        /// <summary>
        /// 标识
        /// </summary>
        public bool? IsDefault { get; set; }

        public MailSign()
        {
        }

        public MailSign(DataRow row)
        {
            // Every property is nullable and read as is, so null columns stay null, and a null row
            // leaves the whole object empty.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                ID = reader.ReadInt("ID");
                Name = reader.ReadString("Name");
                Content = reader.ReadString("Content");
                // ContentLen is taken from its own column, not computed from Content.
                ContentLen = reader.ReadInt("ContentLen");
                EmailSettingId = reader.ReadInt("EmailSettingId");
                // IsDefault keeps null apart from false.
                IsDefault = reader.ReadBool("IsDefault");
            }
        }
    }
}
