/*
 * Maps one row of a data table to the short form of a topic used in lists: its key, subject,
 * author, column name, counters, and the viewed, read and display flags. Every date, bool and int
 * property is nullable and takes the reader's result as is, so an empty column becomes null rather
 * than throwing or being read as false or 0. The parameterless constructor leaves all of it null.
 */
using System;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 简单公告信息。
    /// </summary>
    public class TopicSimpleInfo
    {
        /// <summary>
        /// ID+Prefix
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 发布者类型。
        /// </summary>
        public string AuthorTypeID{get;set;}
        /// <summary>
        /// 发布者名称。
        /// </summary>
        public string AuthorName { get; set; }
        /// <summary>
        /// 讨论区名称。
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// 是否已查看。
        /// </summary>
        public bool? IsVisit { get; set; }
        /// <summary>
        /// 是否允许显示发布者。
        /// </summary>
        public bool? AllowShowAuthor { get; set; }
        /// <summary>
        /// 是否取消置顶。
        /// </summary>
        public bool? CancelImportant { get; set; }
        /// <summary>
        /// 点击数。
        /// </summary>
        public int? ClickNumber { get; set; }
        /// <summary>
        /// 评论数。
        /// </summary>
        public int? ReplyNumber { get; set; }
        /// <summary>
        /// 是否已读。
        /// </summary>
        public bool? IsRead { get; set; }
        public TopicSimpleInfo() { }
        public TopicSimpleInfo(System.Data.DataRow row)
        {
            // Every field below comes from this one reader, fetched by its column name.
            ISqlDbFieldReader reader= DbFieldReaderFactory.CreateReader(row);

            // TypeID is read as a single string; nothing here splits it into an ID and a prefix.
            this.TypeID = reader.ReadString("TypeID");
            this.Subject = reader.ReadString("Subject");
            // CreateDate is assigned without .Value, so a topic with no creation date keeps null
            // instead of failing.
            this.CreateDate = reader.ReadDateTime("CreateDate");
            this.AuthorTypeID = reader.ReadString("AuthorTypeID");
            this.AuthorName = reader.ReadString("AuthorName");
            this.ColumnName = reader.ReadString("ColumnName");
            // IsVisit, AllowShowAuthor and CancelImportant come from ReadBool, so each may be
            // true, false or null; a caller testing them must handle all three.
            this.IsVisit = reader.ReadBool("IsVisit");
            this.AllowShowAuthor = reader.ReadBool("AllowShowAuthor");
            this.CancelImportant = reader.ReadBool("CancelImportant");
            // ClickNumber and ReplyNumber stay nullable, so a missing counter is null and cannot
            // be told apart from zero only by treating null as 0.
            this.ClickNumber = reader.ReadInt("ClickNumber");
            this.ReplyNumber = reader.ReadInt("ReplyNumber");
            // IsRead is a separate flag from IsVisit, read from its own column.
            this.IsRead = reader.ReadBool("IsRead");

        }
    }
}
