/*
 * One shape serves both a result record and a comment on a schedule, and ScheduleBaseInfo keeps
 * the two kinds in its separate ResultList and CommentList. All members are plain auto-properties
 * on AnnexBase. The same Id, TypeId, Content, Name and CreateDate are read as result or comment
 * data depending on which list holds the item. Workflow fields (State, FormID, NodeID) and the
 * Option text travel with every record whether or not it uses them.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 成果信息和评论信息
    /// </summary>
    public class ResultOrCommentInfo : AnnexBase
    {
        /// <summary>
        /// 成果标识 或者 评论的Id
        /// </summary>
        [DataMember]
        [Field("Id",DataType.String,true,true,true)]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 成果记录标识 或者 评论信息的TypeId
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false, false, false)]
        public string TypeId
        {
            get;
            set;
        }

        /// <summary>
        /// 成果或者评论的内容
        /// </summary>
        [DataMember]
        [Field("Content", DataType.String, false, false, false)]
        public string Content
        {
            get;
            set;
        }

        /// <summary>
        /// 创建人或者评论人
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String, false, false, false)]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 创建 或者评论时间
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime, false, false, false)]
        public string CreateDate
        {
            get;
            set;
        }

        /// <summary>
        /// 对象类型，文件也是这个元数据 DocumentHasPopedom 1是新建 2是编辑 0是查看
        /// </summary>
        [DataMember]
        [Field("ObjectType", DataType.Int32, false, false, false)]
        public int ObjectType
        {
            // A plain int that reads 0 when unset, which the summary assigns to viewing.
            get;
            set;
        }

        /// <summary>
        /// 当此模块是OutBox时，为发送方式的选项情况(多种方式情况用指定的分隔符分割)，如：发送邮件(Email)，邮件附件发送(Email-Attachment)，消息短信(SMS)：
        /// </summary>
        [DataMember]
        [Field("Option", DataType.String, false, false, false)]
        public string Option
        {
            // Several options share one string joined by a separator that this class does not
            // define, so splitting must use the same separator the producer used.
            get;
            set;
        }

        /// <summary>
        /// 活动状态激活 ActivityStatusTag
        /// </summary>
        [DataMember]
        [Field("Setcomplete", DataType.Boolean, false, false, false)]
        public bool Setcomplete
        {
            get;
            set;
        }

        /// <summary>
        /// 批准状态：0待批 1开领导 2股领导 3移部门经理 4同意 5未通过
        /// </summary>
        [DataMember]
        [Field("State", DataType.Int32, false, false, false)]
        public int? State
        {
            // Nullable, so null means no approval state was given, which is distinct from 0.
            get;
            set;
        }

        /// <summary>
        /// 业务窗体Id
        /// </summary>
        [DataMember]
        [Field("FormID", DataType.Int32, false, false, false)]
        public int FormID
        {
            // FormID and NodeID are non-nullable ints, so unset values read 0.
            get;
            set;
        }

        /// <summary>
        /// 工作节点Id
        /// </summary>
        [DataMember]
        [Field("NodeID", DataType.Int32, false, false, false)]
        public int NodeID
        {
            get;
            set;
        }

        /// <summary>
        /// 创建人TypeId
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String, false, false, false)]
        public string CreatorTypeId
        {
            // The property is spelled CreatorTypeId, while its Field name is CreatorTypeID, the
            // same spelling as the property in ScheduleBaseInfo.
            get;
            set;
        }

        /// <summary>
        /// 该员工头像
        /// </summary>
        [DataMember]
        [Field("HeadPhoto", DataType.String, false, false, false)]
        public string HeadPhoto
        {
            get;
            set;
        }
    }
}
