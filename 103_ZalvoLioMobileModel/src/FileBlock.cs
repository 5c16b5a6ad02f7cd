/*
 * Describes one piece of a file sent in blocks: a name, a string body, a position Index, and
 * IsBegin and IsEnd flags that mark the first and last piece.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// Mapped to the FileBlock table. Nothing here ties Index to the flags, so a one-block file can
    /// set both IsBegin and IsEnd, and gaps or repeats in Index are not rejected.
    /// </summary>
    [DataContract]
    [Table("FileBlock")]
    public class FileBlock : EntityBase
    {
        /// <summary>
		/// 文件名
		/// </summary>
        [DataMember]
        [Field("FileName", DataType.String)]
        public string FileName { get; set; }

        /// <summary>
        /// 文件内容
        /// </summary>
        [DataMember]
        [Field("Content", DataType.String)]
        public string Content { get; set; }

        /// <summary>
        /// 是否是开始
        /// </summary>
        [DataMember]
        [Field("IsBegin", DataType.Boolean)]
        public bool IsBegin { get; set; }

        /// <summary>
        /// 是否结束
        /// </summary>
        [DataMember]
        [Field("IsEnd", DataType.Boolean)]
        public bool IsEnd { get; set; }

        /// <summary>
        /// 第几块
        /// </summary>
        [DataMember]
        [Field("Index", DataType.Int32)]
        public int Index { get; set; }
    }
}
