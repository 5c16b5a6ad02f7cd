using System;
using System.Data;
using ZalvoLio.Model;

namespace ZalvoLio.Comment
{
    /// <summary>
    /// 内部UOM：ZalvoLio.Comment. CommentInfo
    /// </summary>
    [Serializable]
    public class CommentInfo
    {
        /// <summary>
        /// 编号。
        /// </summary>
        public Nullable<long> ID { get; set; }
        /// <summary>
        /// 批注内容。
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 关联对象类型。
        /// </summary>
        public CrmBizObjectType? CoObjectType { get; set; }
        /// <summary>
        /// 关联对象ID。
        /// </summary>
        public string CoObjectTypeId { get; set; }
        /// <summary>
        /// 批注人类型ID。
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 批注人姓名。
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 批注人职务。
        /// </summary>
        public string CreatorDuty { get; set; }
        /// <summary>
        /// 批注时间。
        /// </summary>
        public Nullable<DateTime> CreateDate { get; set; }

        /// <summary>
        /// 构造CommentInfo
        /// </summary>
        public CommentInfo()
        {
        }

        /// <summary>
        /// 根据 DataRow，构造CommentInfo
        /// </summary>
        public CommentInfo(DataRow row)
        {
            // The reader is built over the row so column values are read by name.
            ISqlDbFieldReader r = DbFieldReaderFactory.CreateReader(row);

            // ReadInt's result is widened into the long? ID.
            ID = r.ReadInt("ID");
            Content = r.ReadString("Content");
            // A row whose CoObjectType is null leaves the property null.
            CoObjectType = (CrmBizObjectType?)r.ReadInt("CoObjectType");
            CoObjectTypeId = r.ReadString("CoObjectTypeId");
            CreatorTypeID = r.ReadString("CreatorTypeID");
            CreatorName = r.ReadString("CreatorName");
            CreatorDuty = r.ReadString("CreatorDuty");
            CreateDate = r.ReadDateTime("CreateDate");
        }
    }
}
