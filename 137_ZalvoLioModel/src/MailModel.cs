/*
 * Defines mail and forum data objects that are filled from DataRow columns through
 * ISqlDbFieldReader. MailInfo is the abstract base that holds the fields shared by internal and
 * external mail. OutsideMailInfo runs the base row constructor first and then overwrites several
 * of those fields from its own columns. InsideMailInfo skips the base row reading and maps its own
 * column names. Overloads that take an attachment list chain to the row constructor and then
 * attach the list. The remaining classes map mail groups, group members, forum column notification
 * settings, forum topic summaries and links between two business objects.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 外部邮件
    /// </summary>
    [Serializable]
    public class OutsideMailInfo : MailInfo
    {
       
        public int? MailId {
            get;set;
        }

        public int? MailSettingID
        {
            get;
            set;
        }

        public string FromMailAddress
        {
            set;
            get;
        }
        /// <summary>
        /// 抄送列表
        /// </summary>
        public string CarbonCopyList
        {
            get;
            set;
        }
        /// <summary>
        /// 密件抄送
        /// </summary>
        public string SecretCopyList
        {
            get;
            set;
        }

        public int? TaskId {
            get;set;
        }

        public string AppDir
        {
            get;set;
        }

        public string VirDir
        {
            get;set;
        }

        public long MailSize {
            get;set;
        }

        public List<MailReceiverListItem> lstLinkMan
        {
            get;set;
        }

        public List<MailReceiverListItem> lstInterunit
        {
            get;set;
        }

        public List<MailReceiverListItem> lstEmployee
        {
            get;set;
        }

        public bool? HasAnndex
        {
            get;set;
        }

        /// <summary>
        /// Hides the base MailType with new. The row constructor fills both properties from the
        /// same MailType column, but a later set through one reference type leaves the other
        /// unchanged.
        /// </summary>
        public new MailType MailType
        {
            get;set;
        }

        public OutsideMailInfo()
        {
           
        }

        /// <summary>
        /// base(row) runs first and fills the shared fields; the lines below then replace
        /// CreateTime, ContentLen and ID from this table's columns. MailSize and ContentLen use
        /// .Value, so a null in either column throws InvalidOperationException.
        /// </summary>
        public OutsideMailInfo(DataRow row) : base(row)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            // CreateTime comes from SendDate here, overriding whatever the base read from its
            // CreateTime column.
            CreateTime = reader.ReadDateTime("SendDate");
            MailSize = reader.ReadLong("MailSize").Value;
            // Re-read as a long, where the base read the same column as an int.
            ContentLen =reader.ReadLong("ContentLen").Value;
            MailSettingID = reader.ReadInt("MailSettingID");
            CarbonCopyList = reader.ReadString("CcListAddress");
            SecretCopyList = reader.ReadString("BcListAddress");
            TaskId = reader.ReadInt("TaskID");
            this.ID = reader.ReadInt("ID");
            MailId = reader.ReadInt("MailId");
            HasAnndex = reader.ReadBool("HasAnndex");
            // A null MailType falls back to 0 before the cast to the enum. This sets the hiding
            // property, not the base one.
            MailType = (MailType)(reader.ReadInt("MailType") ?? 0);
        }

        /// <summary>
        /// Chaining to this(row) reads every column before the attachment list is attached.
        /// </summary>
        public OutsideMailInfo(DataRow row, List<AnnexInfo> lst):this(row)
        {
            this.AnnexList = lst;
        }
    }


    /// <summary>
    /// 内邮
    /// </summary>
    [Serializable]
    public class InsideMailInfo : MailInfo
    {
        public int? ExPanMailID
        {
            get;set;
        }

        public InsideMailInfo()
        {
          
        }

        /// <summary>
        /// 收件人列表
        /// </summary>
        public List<MailReceiverListItem>   EmployeeList
        {
            get;set;
        }

        /// <summary>
        /// With no explicit base call, the parameterless MailInfo constructor runs. None of the
        /// base column mapping happens, so every field is read here under this table's names, such
        /// as title and CreateDate.
        /// </summary>
        public InsideMailInfo(DataRow dr)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
            this.ID = reader.ReadInt("ID");
            this.Subject = reader.ReadString("title");
            this.Content = reader.ReadString("Content");
            // Casting a null long? to long throws InvalidOperationException, so ContentLen must
            // hold a value.
            this.ContentLen =(long)reader.ReadLong("ContentLen");
            // Only a stored 1 counts as read; null or any other number gives false.
            this.IsRead = reader.ReadInt("IsRead") == 1;
            this.CreateTime =  reader.ReadDateTime("CreateDate");
            this.SenderTypeID = reader.ReadString("SenderTypeID");
            this.SenderName = reader.ReadString("SenderName");
            this.ReciverTypeID = reader.ReadString("ReceiverTypeID");
            this.ReciverName = reader.ReadString("ReceiverName");
            this.ReciverMailAddress = reader.ReadString("ReceiverEmail");
            ExPanMailID = reader.ReadInt("ExPanMailID");
            // No member hides MailType in this class, so this sets the base property.
            MailType = (MailType)(reader.ReadInt("MailType") ?? 0);
        }
        /// <summary>
        /// Reads the row first, then attaches the given attachment list.
        /// </summary>
        public InsideMailInfo(DataRow dr, List<AnnexInfo> AnnList ):this(dr)
        {
            this.AnnexList = AnnList;
        }
    }

    /// <summary>
    /// 邮件基类
    /// </summary>
    [Serializable]
    public abstract class MailInfo
    {

        public int? ID { set; get; }
        /// <summary>
        /// 邮件主题
        /// </summary>
        public string Subject { set; get; }
        /// <summary>
        /// 邮件内容
        /// </summary>
        public string Content { set; get; }

        public long ContentLen { set; get; }

        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead { set; get; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { set; get; }

        /// <summary>
        /// Computed on every read by formatting CreateTime through CRMBusinessUtil.ToCRMDateTime.
        /// It has no setter and nothing is stored.
        /// </summary>
        public string CrmCreateDateTime
        {
            get
            {
                return ZalvoLio.Common.Util.CRMBusinessUtil.ToCRMDateTime(CreateTime, false);
            }
        }

        /// <summary>
        /// 发送人Id
        /// </summary>
        public string SenderTypeID { set; get; }
        /// <summary>
        /// 发送人 姓名
        /// </summary>
        public string SenderName { set; get; }
        /// <summary>
        /// 收件人Id
        /// </summary>
        public string ReciverTypeID { set; get; }
        /// <summary>
        /// 收件人名称
        /// </summary>
        public string ReciverName { set; get; }

        public string ReciverMailAddress { set; get; }

        public MailType MailType { set; get; }

        public List<AnnexInfo> AnnexList { set; get; }

        /// <summary>
        /// None of the constructors here set MailPreID or MailNextID, so they stay 0 until
        /// assigned.
        /// </summary>
        public int MailPreID { set; get; }

        public int MailNextID { set; get; }

        public MailInfo()
        {
        }

        /// <summary>
        /// A null row leaves every field at its default. A new reader is made for each column.
        /// Nulls in ContentLen and IsRead become 0 and false, and a null MailType becomes enum
        /// value 0.
        /// </summary>
        public MailInfo(DataRow row)
        {
            if (row != null)
            {
                int? intValue;
                bool? boolValue;
                ID = DbFieldReaderFactory.CreateReader(row).ReadInt("ID");
                Subject = DbFieldReaderFactory.CreateReader(row).ReadString("Subject");
                Content = DbFieldReaderFactory.CreateReader(row).ReadString("Content");
                // ContentLen is read as an int here and widened to long.
                intValue = DbFieldReaderFactory.CreateReader(row).ReadInt("ContentLen");
                ContentLen = intValue.HasValue ? intValue.Value : 0;
                boolValue = DbFieldReaderFactory.CreateReader(row).ReadBool("IsRead");
                IsRead = boolValue.HasValue ? boolValue.Value : false;
                CreateTime = DbFieldReaderFactory.CreateReader(row).ReadDateTime("CreateTime");
                ReciverTypeID = DbFieldReaderFactory.CreateReader(row).ReadString("ReciverTypeID");
                // Names come from the ReciveMan and SendMan columns, not from columns named
                // ReciverName and SenderName.
                ReciverName = DbFieldReaderFactory.CreateReader(row).ReadString("ReciveMan");
                SenderTypeID = DbFieldReaderFactory.CreateReader(row).ReadString("SenderTypeID");
                SenderName = DbFieldReaderFactory.CreateReader(row).ReadString("SendMan");
                ReciverMailAddress = DbFieldReaderFactory.CreateReader(row).ReadString("ReciverMailAddress");
                intValue = DbFieldReaderFactory.CreateReader(row).ReadInt("MailType");
                MailType = (MailType)(intValue.HasValue ? intValue.Value : 0);
            }
        }
    }

    /// <summary>
    /// 邮件组信息 internet mail
    /// </summary>
    [Serializable]
    public class MailGroupInfo
    {
        public int ID { set; get; }

        public string Name { set; get; }

        public string Owner { set; get; }

        public CrmBizObjectType GroupType { set; get; }

        /// <summary>
        /// Resolved for each instance when it is constructed, from the named-enum dictionary under
        /// CrmBizObjectType. GroupTypeName depends on this entry being a Hashtable.
        /// </summary>
        System.Collections.Hashtable Dict = (System.Collections.Hashtable)ZalvoLio.Common.Resources.UILang.CrmCommonWidgets.NAMED_ENUMNAME_DICT["CrmBizObjectType"];

        /// <summary>
        /// Looks up the enum member name from GroupType.ToString() in Dict and returns its display
        /// text. When that name is not a key, it returns a fixed unknown label.
        /// </summary>
        public string GroupTypeName
        {
            get
            {
                if (!Dict.ContainsKey(this.GroupType.ToString()))
                {
                    return "未知";
                }
                else
                {
                    return Dict[this.GroupType.ToString()].ToString();
                }
            }
        }


        /// <summary>
        /// Not filled by the row constructor; callers assign the member list.
        /// </summary>
        public List<MailGroupItemInfo> Members { set; get; }

        public MailGroupInfo()
        {

        }

        /// <summary>
        /// A null ID becomes 0. The GroupType column text is turned into the enum by
        /// CrmBizObjectTypeDBMap.FromDBString.
        /// </summary>
        public MailGroupInfo(DataRow row)
        {
            if (row != null)
            {
                 ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                 ID = reader.ReadInt("ID").HasValue ? reader.ReadInt("ID").Value : 0;
                 GroupType = CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("GroupType"));
                 Name = reader.ReadString("Name");
                 Owner = reader.ReadString("Owner");
            }
        }

    }

    /// <summary>
    /// 邮件组成员项 internet mail
    /// </summary>
    [Serializable]
    public class MailGroupItemInfo
    {
        public int? ID { set; get; }

        public string MemberName { set; get; }

        public string MemberTypeId { set; get; }

        public int GroupId { set; get; }

        public string MailAddress { set; get; }

        public MailGroupItemInfo()
        {

        }

        public MailGroupItemInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // ID is nullable, but this constructor stores 0 for a missing value, so it is
                // never null after a non-null row is read. GroupId likewise defaults to 0.
                ID = reader.ReadInt("ID").HasValue ? reader.ReadInt("ID").Value : 0;
                GroupId = reader.ReadInt("GroupID").HasValue ? reader.ReadInt("GroupID").Value : 0;
                MemberName = reader.ReadString("MemberName");
                MemberTypeId = reader.ReadString("MemberTypeId");
                MailAddress = reader.ReadString("MailAddress");
            }
        }
    }

    /// <summary>
    /// Maps one row that pairs a forum column, whose name comes from the Name column, with an
    /// employee type ID. The int? flags keep the raw stored numbers, while the bool? ones come
    /// through ReadBool.
    /// </summary>
    [Serializable]
    public class BbsNotify
    {
        public int? ID { set; get; }

        public string EmployeeTypeID { set; get; }

        public string ColumnTypeID { set; get; }

        public int? IsSubscribe { set; get; }

        public int? IsMessageNew { set; get; }

        public int? IsMessageReply { set; get; }

        public string Right { set; get; }

        public int? ParameterValue { set; get; }

        public int? ExecuteFlag { set; get; }

        /// <summary>
        /// 栏目名称 非数据字段
        /// </summary>
        public string ColumnName { set; get; }

        public bool? IsDisableEdit { set; get; }

        public bool? IsAutoOrder { set; get; }

        /// <summary>
        /// 是否需要审批
        /// </summary>
        public bool? IsAutoAddNews { set; get; }

        /// <summary>
        /// 是否开启回复审批
        /// </summary>
        public bool? IsAutoReplyNews { set; get; }

        public bool? IsAdd { set; get; }

        /// <summary>
        /// 是否显示发帖人信息
        /// </summary>
        public bool? IsDisplayName { set; get; }

        public int? SonNumber { set; get; }

        public BbsNotify()
        {

        }

        /// <summary>
        /// Several properties map to differently named columns: IsAutoReplyNews from
        /// IsAutoReplNews, IsAdd from AddRight and IsDisplayName from ShowCreator. ParameterValue
        /// and ExecuteFlag are not read here. A null row leaves everything null.
        /// </summary>
        public BbsNotify(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.ID = reader.ReadInt("ID");
                this.ColumnTypeID = reader.ReadString("ColumnTypeID");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.IsSubscribe = reader.ReadInt("IsSubscribe");
                this.IsMessageNew = reader.ReadInt("IsMessageNew");
                this.IsMessageReply = reader.ReadInt("IsMessageReply");
                this.Right = reader.ReadString("Right");
                this.ColumnName = reader.ReadString("Name");
                this.IsDisableEdit = reader.ReadBool("IsDisableEdit");
                this.IsAutoOrder = reader.ReadBool("IsAutoOrder");
                this.IsAutoAddNews = reader.ReadBool("IsAutoAddNews");
                this.IsAutoReplyNews = reader.ReadBool("IsAutoReplNews");
                this.SonNumber = reader.ReadInt("SonNumber");
                this.IsAdd = reader.ReadBool("AddRight");
                this.IsDisplayName = reader.ReadBool("ShowCreator");
            }
        }
    }

    /// <summary>
    /// Summary row for a forum topic list. It inherits from GpsInfo, whose members this constructor
    /// does not set.
    /// </summary>
    [Serializable]
    public class BbsTopicSampleInfo : GpsInfo
    {
        
        public int Id { set; get; }

        public string TypeID { set; get; }

        public string ColumnTypeID { set; get; }

        public string Subject { set; get; }

        public int? ClickCount { set; get; }

        public int? PraiseCount { set; get; }

        public int? ReplayCount { set; get; }

        public int? AnnexCount { set; get; }

        public DateTime? CreateDate { set; get; }

        public bool? CancelImportant { set; get; }

        /// <summary>
        /// 创建人Id
        /// </summary>
        public string CreatorTypeID { set; get; }
        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreatorName { set; get; }

        public bool? AllowShowCreator { set; get; }

        public BbsTopicSampleInfo()
        {

        }

        /// <summary>
        /// The ID column must hold a value, because casting a null int? to int throws
        /// InvalidOperationException. ColumnTypeID is read from the Style column.
        /// </summary>
        public BbsTopicSampleInfo(DataRow dr)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            this.Id =(int)reader.ReadInt("ID");
            this.TypeID = reader.ReadString("TypeID");
            this.ColumnTypeID = reader.ReadString("Style");
            this.Subject = reader.ReadString("Subject");
            this.CreateDate = reader.ReadDateTime("CreateDate");
            // Counts fall back to 0 through ??, so although they are nullable they are never null
            // after this constructor.
            this.ClickCount = reader.ReadInt("ClickNumber") ?? 0;
            this.PraiseCount = reader.ReadInt("PraiseNumber") ?? 0;
            this.ReplayCount = reader.ReadInt("ReplyNumber") ?? 0;
            this.AnnexCount = reader.ReadInt("AnnexNumber") ?? 0;
            this.CancelImportant = reader.ReadBool("CancelImportant");

            this.CreatorTypeID = reader.ReadString("CreatorTypeID");
            this.CreatorName = reader.ReadString("CreatorName");
            this.AllowShowCreator = reader.ReadBool("AllowShowCreator");


        }
    }

    /// <summary>
    /// Describes a link between two business objects, each given by a CrmBizObjectType and a type
    /// ID, along with a relation code, a description and a click count. Unlike the other classes
    /// here, it is not marked Serializable.
    /// </summary>
    public class CoObjectRelationInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int ID { set; get; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { set; get; }
        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime ModifyDate { set; get; }
        /// <summary>
        /// 创建编号
        /// </summary>
        public string CreatorTypeID { set; get; }
        /// <summary>
        /// 关联对象类型A
        /// </summary>
        public CrmBizObjectType ObjectA { set; get; }
        /// <summary>
        /// 关联对象编号A
        /// </summary>
        public string ObjectATypeID { set; get; }
        /// <summary>
        /// 关联对象类型B
        /// </summary>
        public CrmBizObjectType ObjectB { set; get; }
        /// <summary>
        /// 关联对象类型B编号
        /// </summary>
        public string ObjectBTypeID { set; get; }
        /// <summary>
        /// 关联方式
        /// </summary>
        public int Relation { set; get; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Description { set; get; }

        /// <summary>
        /// 访问次数
        /// </summary>
        public int ClickCount { set; get; }

        public CoObjectRelationInfo()
        {

        }

        /// <summary>
        /// A null row leaves all defaults. Missing integer columns become 0. A missing CreateDate
        /// or ModifyDate becomes DateTime.Now at the time of reading, so such a row looks newly
        /// created.
        /// </summary>
        public CoObjectRelationInfo(System.Data.DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                ID = reader.ReadInt("ID").HasValue ? reader.ReadInt("ID").Value : 0;
                Relation = reader.ReadInt("Relation").HasValue ? reader.ReadInt("Relation").Value : 0;
                ClickCount = reader.ReadInt("ClickCount").HasValue ? reader.ReadInt("ClickCount").Value : 0;
                CreateDate = reader.ReadDateTime("CreateDate").HasValue ? reader.ReadDateTime("CreateDate").Value : DateTime.Now;
                ModifyDate = reader.ReadDateTime("ModifyDate").HasValue ? reader.ReadDateTime("ModifyDate").Value : DateTime.Now;
                CreatorTypeID = reader.ReadString("CreatorTypeID");
                ObjectATypeID = reader.ReadString("ObjectATypeID");
                ObjectBTypeID = reader.ReadString("ObjectBTypeID");
                Description = reader.ReadString("Description");
                // The ObjectA and ObjectB column text is turned into CrmBizObjectType values by
                // CrmBizObjectTypeDBMap.FromDBString.
                ObjectA = CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("ObjectA"));
                ObjectB = CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("ObjectB"));

            }
        }
    }
}
