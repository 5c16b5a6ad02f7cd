/*
 * Core schedule record shared by LightScheduleBaseDetailInfo, LightScheduleBaseInfo,
 * LightScheduleBaseTdInfo and TaskScheduleInfo, which add their own Status as string, bool, string
 * and int respectively. It holds the schedule's text, times, location, creator and editor data. It
 * also nests lists of results and comments (ResultOrCommentInfo), known employees
 * (LightEmployeeInfo), LightInterunitInfo entries and contacts (LinkManBase). All members are
 * plain auto-properties; the lists and RemindMessageInfo are null until assigned, and dates are
 * strings under DateTime tags.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 日程安排基本信息模型
    /// </summary>
    public class ScheduleBaseInfo : AnnexBase
    {
        /// <summary>
        /// 日程安排Id
        /// </summary>
        [DataMember]
        [Field("Id",DataType.String,true,true,true)]
        public string Id
        {
            // Id is the only member with all three Field flags true; members from HeadPicture
            // onward switch to the pattern false, true, false.
            get;
            set;
        }

        /// <summary>
        /// TypeId日程安排类型标识
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false, false, false)]
        public string TypeId
        {
            get;
            set;
        }

        /// <summary>
        /// Subject主题
        /// </summary>
        [DataMember]
        [Field("Subject", DataType.String, false, false, false)]
        public string Subject
        {
            get;
            set;
        }

        /// <summary>
        /// 是否轻量级内容
        /// </summary>
        [DataMember]
        [Field("IsSimpleModel", DataType.Boolean, false, false, false)]
        public bool IsSimpleModel
        {
            // This flag pairs with SimpleContent; setting it neither clears nor fills Content, so
            // both bodies can be present together.
            get;
            set;
        }

        /// <summary>
        /// 轻量级内容
        /// </summary>
        [DataMember]
        [Field("SimpleContent", DataType.String, false, false, false)]
        public string SimpleContent
        {
            get;
            set;
        }

        /// <summary>
        /// 开始时间 BeginDate
        /// </summary>
        [DataMember]
        [Field("BeginDate", DataType.DateTime, false, false, false)]
        public string BeginDate
        {
            // BeginDate and EndDate are separate strings, and nothing here checks that the end
            // comes after the beginning.
            get;
            set;
        }

        /// <summary>
        /// 结束时间 EndDate
        /// </summary>
        [DataMember]
        [Field("EndDate", DataType.DateTime, false, false, false)]
        public string EndDate
        {
            get;
            set;
        }

        /// <summary>
        /// 内容 Content
        /// </summary>
        [DataMember]
        [Field("Content", DataType.String, false, false, false)]
        public string Content
        {
            get;
            set;
        }

        /// <summary>
        /// 成果集合
        /// </summary>
        [DataMember]
        [Field("ResultList", DataType.String, false, false, false)]
        public List<ResultOrCommentInfo> ResultList
        {
            // ResultList and CommentList share the type ResultOrCommentInfo, so an item's role
            // comes only from which list holds it.
            get;
            set;
        }

        /// <summary>
        /// 评论集合
        /// </summary>
        [DataMember]
        [Field("CommentList", DataType.String, false, false, false)]
        public List<ResultOrCommentInfo> CommentList
        {
            get;
            set;
        }

        /// <summary>
        /// 相关职员集合（客户和自己）
        /// </summary>
        [DataMember]
        [Field("KnownList",DataType.String,false,false,false)]
        public List<LightEmployeeInfo> KnownList
        {
            // Uses LightEmployeeInfo, whose Style string marks the role, while LinkManList uses
            // the lighter LinkManBase, which has no Style.
            get;
            set;
        }

        /// <summary>
        /// 与他人合作
        /// </summary>
        [DataMember]
        [Field("InterunitList",DataType.String,false,false,false)]
        public List<LightInterunitInfo> InterunitList
        {
            get;
            set;
        }

        /// <summary>
        /// 相关联系事人（只含对方的）
        /// </summary>
        [DataMember]
        [Field("LinkManList",DataType.String,false,false,false)]
        public List<LinkManBase> LinkManList
        {
            get;
            set;
        }

        /// <summary>
        /// 创建人TypeId
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String, false, false, false)]
        public string CreatorTypeID
        {
            // CreatorTypeID and CreatorName, like the editor pair below, are independent values,
            // and the name is not looked up from the id here.
            get;
            set;
        }

        /// <summary>
        /// 创建人
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String, false, false, false)]
        public string CreatorName
        {
            get;
            set;
        }

        /// <summary>
        /// 编辑人TypeId
        /// </summary>
        [DataMember]
        [Field("EditorTypeID", DataType.String, false, false, false)]
        public string EditorTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 编辑人
        /// </summary>
        [DataMember]
        [Field("EditorName", DataType.String, false, false, false)]
        public string EditorName
        {
            get;
            set;
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime, false, false, false)]
        public string CreateDate
        {
            get;
            set;
        }

        /// <summary>
        /// 编辑日期 视频和图片分开上传时，
        /// 如果保存时发现此时已无该时间点上传的无任何关联的附件记录，
        /// 会清空ModifyDate，导致查询出来时，此字段为空，客户端判断这个
        /// 考虑到附件情形，如果直接当前时间，则可能会导致没有附件，而就是
        /// 当做编辑了，显示编辑时间，
        /// </summary>
        [DataMember]
        [Field("ModifyDate", DataType.DateTime, false, false, false)]
        public string ModifyDate
        {
            // An empty value cannot be parsed as a date, so readers must test for blank before
            // converting.
            get;
            set;
        }

        /// <summary>
        /// 经度(默认\'0.000000\')
        /// </summary>
        [DataMember]
        [Field("Longitude", DataType.Decimal, false, false, false)]
        public double Longitude
        {
            // A double even though its Field tag says Decimal; unset coordinates read 0, which
            // matches the stated default.
            get;
            set;
        }

        /// <summary>
        /// 纬度(默认\'0.000000\')
        /// </summary>
        [DataMember]
        [Field("Latitude", DataType.Decimal, false, false, false)]
        public double Latitude
        {
            get;
            set;
        }

        /// <summary>
        /// 位置地址
        /// </summary>
        [DataMember]
        [Field("AdressName", DataType.String, false, false, false)]
        public string AdressName
        {
            // Both the property and the Field name are spelled AdressName, so serialized data and
            // lookups use that spelling.
            get;
            set;
        }

        /// <summary>
        /// 活动头像
        /// </summary>
        [DataMember]
        [Field("HeadPicture",DataType.String,false,true,false)]
        public string HeadPicture
        {
            get;
            set;
        }

        /// <summary>
        /// 日程类型
        /// </summary>
        [DataMember]
        [Field("ScheduleStyle",DataType.String,false,true,false)]
        public string ScheduleStyle
        {
            get;
            set;
        }

        /// <summary>
        /// 是否到点提醒
        /// </summary>
        [DataMember]
        [Field("IsRemind",DataType.String,false,true,false)]
        public bool IsRemind
        {
            // A bool whose Field tag says String; it defaults to false.
            get;
            set;
        }

        /// <summary>
        /// 主信箱，奖它绑定到这里
        /// </summary>
        [DataMember]
        [Field("RemindMessageInfo",DataType.String,false,true,false)]
        public RemindMessageInfo RemindMessageInfo
        {
            // The property shares its name with its type RemindMessageInfo, which C# allows; the
            // value is null until assigned.
            get;
            set;
        }

        /// <summary>
        /// 关联业务窗体Id
        /// </summary>
        [DataMember]
        [Field("FormID",DataType.String,false,true,false)]
        public int FormID
        {
            // An int under a String tag; unset, it reads 0.
            get;
            set;
        }

        /// <summary>
        /// 手机客户端是否允许修改
        /// </summary>
        [DataMember]
        [Field("MobileCanEdit",DataType.String,false,true,false)]
        public bool MobileCanEdit
        {
            // Defaults to false, so a new instance does not allow mobile edits until the flag is
            // set.
            get;
            set;
        }
    }
}
