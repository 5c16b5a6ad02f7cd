using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A comment on a business record, filled either by property setters or from a database row.
    /// </summary>
    public class CommentInfo
    {
        public long? ID { get; set; }



        ///<summary>
        ///评论内容
        ///</summary>

        public string Content { get; set; }


        ///<summary>
        ///关联业务对象类型
        ///</summary>

        public CrmBizObjectType? CoObjectType { get; set; }

        ///<summary>
        ///关联业务ID
        ///</summary>

        public string CoObjectTypeId { get; set; }

        ///<summary>
        ///评论人
        ///</summary>

        public string CreatorTypeID { get; set; }

        ///<summary>
        ///评论人
        ///</summary>

        public String CreatorName { get; set; }

        /// <summary>
        /// 评论人的职务
        /// </summary>
        public String CreatorDuty { get; set; }

        ///<summary>
        ///评论时间
        ///</summary>

        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// crm格式的评论时间
        /// </summary>
        public string CrmCreateDate
        {
            get { return CRMBusinessUtil.ToCRMDateTime(CreateDate, false); }
        }

        ///<summary>
        ///论坛发帖ID
        ///</summary>

        public int? NodeID { get; set; }

        ///<summary>
        ///发表人头像
        ///</summary>

        public string HeadPhoto { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string AudioFilePath { get; set; }
        /// <summary>
        /// 被回复人的ID
        /// </summary>
        public string ReplyParentCreatorTypeID { get; set; }
        /// <summary>
        /// 被回复人的姓名
        /// </summary>
        public string ReplyParentCreatorName { get; set; }
        /// <summary>
        /// 被回复人职位
        /// </summary>
        public String ReplyParentDuty { get; set; }

        public string ReplyParentTypeID { get; set; }

        /// <summary>
        /// 批注对象编号: the name the business layer uses for CoObjectTypeId (the same value).
        /// </summary>
        public string TypeID
        {
            get { return CoObjectTypeId; }
            set { CoObjectTypeId = value; }
        }

        /// <summary>
        /// 批注所属表单编号（任务批注）
        /// </summary>
        public int? FormID { get; set; }

        /// <summary>
        /// True for a comment on a summary (day/week summary), false for one on a task.
        /// </summary>
        public bool IsSmmaryComment { get; set; }


        public CommentInfo()
        {
        }

        /// <summary>
        /// The row must carry every column read below, and CreateDate is never left null here.
        /// </summary>
        public CommentInfo(DataRow row)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            ID = reader.ReadInt("ID");
            Content = reader.ReadString("Content");
            // The cast is applied to the nullable int as it stands, so a null CoObjectType column
            // is not turned into a default type here.
            CoObjectType = (CrmBizObjectType?)reader.ReadInt("CoObjectType");
            CoObjectTypeId = reader.ReadString("CoObjectTypeId");
            CreatorTypeID = reader.ReadString("CreatorTypeID");
            CreatorName = reader.ReadString("CreatorName");
            CreatorDuty = reader.ReadString("CreatorDuty");
            HeadPhoto = reader.ReadString("HeadPhoto");
            NodeID = reader.ReadInt("NodeID");
            DateTime? date = reader.ReadDateTime("CreateDate");
            // A missing CreateDate falls back to the time the object is built, so CrmCreateDate
            // always has a value to format.
            CreateDate = date == null ? DateTime.Now : (DateTime)date;
            AudioFilePath = reader.ReadString("AudioFilePath");
            ReplyParentCreatorTypeID = reader.ReadString("ReplyParentCreatorTypeID");
            ReplyParentCreatorName = reader.ReadString("ReplyParentCreatorName");
            ReplyParentTypeID = reader.ReadString("ReplyParentTypeID");
            ReplyParentDuty = reader.ReadString("ReplyParentDuty");
        }
    }
}
