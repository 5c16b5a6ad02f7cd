/*
 * Carries one forum article or reply row, built either empty or from a DataRow through an
 * ISqlDbFieldReader that reads each column by name. The row constructor fills most properties in
 * one pass: nullable numbers, strings and dates are copied as read, booleans turn a null read into
 * false, and three enum properties are cast from ints only when their column holds a value.
 * Several properties, such as ShowAuthor, EnableReply, CheckType, CheckStatus, Annexs,
 * CrmBizEmployee, HeadPicture, CircleStyle, IsReplayTopic and ReadOnly, are never set by the
 * constructor and stay at their defaults until a caller assigns them. CreatorTypeID shares its
 * storage with CreatorTypeId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（BbsTopicInfo）
    /// </summary>
    [Serializable]
    public class BbsTopicInfo
    {
        /// <summary>
        /// Leaves every reference and nullable property null and every bool false.
        /// </summary>
        public BbsTopicInfo()
        {
        }

        /// <summary>
        /// A null row gives the same result as the parameterless constructor; otherwise each
        /// property is read from the column named on its line, and a nullable property stays null
        /// when the reader returns null.
        /// </summary>
        public BbsTopicInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // The three classification codes are kept as nullable ints with no range check.
                this.Classification1 = reader.ReadInt("Classification1");
                this.Classification2 = reader.ReadInt("Classification2");
                this.Classification3 = reader.ReadInt("Classification3");
                this.ColumnTypeID = reader.ReadString("ColumnTypeID");
                this.CreatorIP = reader.ReadString("CreatorIP");
                this.CreatorTypeId = reader.ReadString("CreatorTypeId");
                this.DataType = reader.ReadInt("DataType");
                this.Department = reader.ReadString("Department");
                this.DepartmentRange = reader.ReadInt("DepartmentRange");
                this.Description = reader.ReadString("Description");
                this.DescriptionLength = reader.ReadInt("DescriptionLength");
                this.EmotionIndex = reader.ReadInt("EmotionIndex");
                this.FormId = reader.ReadInt("FormId");
                // Each ?? false maps a null read to false, because these properties are plain bool
                // and cannot hold null.
                this.HasVote = reader.ReadBool("HasVote") ?? false;
                // The same ID column is read again further down as an int into Id, so ID keeps the
                // text form and Id the numeric form.
                this.ID = reader.ReadString("ID");
                this.IsFinish = reader.ReadBool("IsFinish") ?? false;
                this.IsSendPost = reader.ReadBool("IsSendPost") ?? false;
                this.IsSendReply = reader.ReadBool("IsSendReply") ?? false;
                this.IsVisit = reader.ReadBool("IsVisit") ?? false;
                this.IsVote = reader.ReadBool("IsVote") ?? false;
                this.Locked = reader.ReadBool("Locked") ?? false;
                this.LockedPassword = reader.ReadString("LockedPassword");
                // OrderOfSign and Status keep the raw text; CheckType and CheckStatus are not
                // derived from them here.
                this.OrderOfSign = reader.ReadString("OrderOfSign");
                this.ParentTypeID = reader.ReadString("ParentTypeID");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.Status = reader.ReadString("Status");
                this.Subject = reader.ReadString("Subject");
                this.Subscribe = reader.ReadBool("Subscribe") ?? false;
                this.TypeID = reader.ReadString("TypeID");
                this.WayOfSendMessage = reader.ReadString("WayOfSendMessage");
                // 以下为 111 论坛与 080 小区圈的 SQL 返回的列
                this.Id = reader.ReadInt("ID");
                // ModifyDate and CreateDate are nullable, so a null read stays null rather than
                // becoming DateTime.MinValue.
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
                this.Important = reader.ReadBool("Important") ?? false;
                this.NeedAudit = reader.ReadBool("NeedAudit") ?? false;
                this.ColumnMaster = reader.ReadString("ColumnMaster");
                this.Right = reader.ReadString("Right");
                // IsShowAuthor keeps the raw int; ShowAuthor is not set from it here, so a caller
                // that needs the flag has to derive it.
                this.IsShowAuthor = reader.ReadInt("IsShowAuthor");
                this.ReplyFormId = reader.ReadInt("ReplyFormId");
                this.ClearHtmlAbstract = reader.ReadString("ClearHtmlAbstract");
                this.MobileDescription = reader.ReadString("MobileDescription");
                this.MobilePostData = reader.ReadInt("MobilePostData");
                this.DataCleaningOk = reader.ReadInt("DataCleaningOk");
                this.UseOfficeControl = reader.ReadBool("UseOfficeControl") ?? false;
                this.EditorName = reader.ReadString("EditorName");
                this.HtmlFilePhyPath = reader.ReadString("HtmlFilePhyPath");
                this.SortOrder = reader.ReadInt("SortOrder");
                this.Address = reader.ReadString("Address");
                // The coordinates are copied as nullable decimals with no range check and no
                // conversion between the map pair and the GPS pair.
                this.Longitude = reader.ReadDecimal("Longitude");
                this.Latitude = reader.ReadDecimal("Latitude");
                this.GpsLongitude = reader.ReadDecimal("GpsLongitude");
                this.GpsLatitude = reader.ReadDecimal("GpsLatitude");
                this.ReplyParentCreatorTypeID = reader.ReadString("ReplyParentCreatorTypeID");
                // From here several columns are named differently from their properties, e.g.
                // DogNum feeds DogNumber and Level feeds IsElite, so renaming a column means
                // editing these strings.
                this.DogNumber = reader.ReadString("DogNum");
                this.IsElite = reader.ReadInt("Level");
                this.TodayRelayCount = reader.ReadInt("TodayNumber");
                this.AnnexCount = reader.ReadInt("AnnexNumber");
                this.ReplayCount = reader.ReadInt("ReplyNumber");
                this.PraiseCount = reader.ReadInt("PraiseNumber");
                this.ClickCount = reader.ReadInt("ClickNumber");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.Rate = reader.ReadDecimal("Rate");
                // Each enum is assigned only when its int column has a value; otherwise the
                // nullable property stays null. The int is cast without a range check, so a number
                // with no matching member is kept as it is, e.g. 7 becomes (SendStatusType)7.
                int? sendType = reader.ReadInt("SendType");
                if (sendType.HasValue) this.SendType = (SendStatusType)sendType.Value;
                int? circleType = reader.ReadInt("CircleType");
                if (circleType.HasValue) this.CircleType = (CircleStatusType)circleType.Value;
                int? approveStatus = reader.ReadInt("ApproveStatus");
                if (approveStatus.HasValue) this.ApproveStatus = (ApproveStatusType)approveStatus.Value;
            }
        }

        public int? Classification1 { get; set; }

        public int? Classification2 { get; set; }

        public int? Classification3 { get; set; }

        public string ColumnTypeID { get; set; }

        public string CreatorIP { get; set; }

        public string CreatorTypeId { get; set; }

        /// <summary>
        /// Raw record type; BbsTopicType names the value 2 as an article reply.
        /// </summary>
        public int? DataType { get; set; }

        public string Department { get; set; }

        public int? DepartmentRange { get; set; }

        public string Description { get; set; }

        public int? DescriptionLength { get; set; }

        public int? EmotionIndex { get; set; }

        public int? FormId { get; set; }

        /// <summary>
        /// The bool flags from here down are non-nullable, so false cannot be told apart from a
        /// column that was null.
        /// </summary>
        public bool HasVote { get; set; }

        public string ID { get; set; }

        public bool IsFinish { get; set; }

        public bool IsSendPost { get; set; }

        public bool IsSendReply { get; set; }

        public bool IsVisit { get; set; }

        public bool IsVote { get; set; }

        public bool Locked { get; set; }

        public string LockedPassword { get; set; }

        public string OrderOfSign { get; set; }

        public string ParentTypeID { get; set; }

        public string SerialNumber { get; set; }

        public string Status { get; set; }

        public string Subject { get; set; }

        public bool Subscribe { get; set; }

        public string TypeID { get; set; }

        public string WayOfSendMessage { get; set; }

        // 以下成员供 111 论坛（BBsTopicManager/BbsTopicManagerDAL）与 080 小区圈使用

        /// <summary>
        /// 创建人Id（111 的写法，同 CreatorTypeId）
        /// </summary>
        public string CreatorTypeID { get { return CreatorTypeId; } set { CreatorTypeId = value; } }

        /// <summary>
        /// 自增号（crm_bbs.ID，新增时由存储过程输出）
        /// </summary>
        public int? Id { get; set; }

        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 重要文章
        /// </summary>
        public bool Important { get; set; }

        /// <summary>
        /// 需要审核
        /// </summary>
        public bool NeedAudit { get; set; }

        /// <summary>
        /// 审核方式（OrderOfSign 列）
        /// </summary>
        public CheckMethodType? CheckType { get; set; }

        /// <summary>
        /// 审核状态（Status 列）
        /// </summary>
        public CheckStateType? CheckStatus { get; set; }

        /// <summary>
        /// 栏目版主
        /// </summary>
        public string ColumnMaster { get; set; }

        /// <summary>
        /// 栏目权限串（第12位为回复权限）
        /// </summary>
        public string Right { get; set; }

        /// <summary>
        /// 显示作者（1 显示）
        /// </summary>
        public int? IsShowAuthor { get; set; }

        /// <summary>
        /// Not filled by the row constructor; it stays false until a caller sets it, as does
        /// EnableReply below.
        /// </summary>
        public bool ShowAuthor { get; set; }

        public bool EnableReply { get; set; }

        /// <summary>
        /// 回复表单
        /// </summary>
        public int? ReplyFormId { get; set; }

        public string ClearHtmlAbstract { get; set; }

        public string MobileDescription { get; set; }

        /// <summary>
        /// 1 表示来自手机
        /// </summary>
        public int? MobilePostData { get; set; }

        /// <summary>
        /// 数据清洗完成（1 已完成）
        /// </summary>
        public int? DataCleaningOk { get; set; }

        public bool UseOfficeControl { get; set; }

        public int? SortOrder { get; set; }

        public string Address { get; set; }

        public decimal? Longitude { get; set; }

        public decimal? Latitude { get; set; }

        public decimal? GpsLongitude { get; set; }

        public decimal? GpsLatitude { get; set; }

        public string ReplyParentCreatorTypeID { get; set; }

        /// <summary>
        /// 加密狗号（DogNum 列）
        /// </summary>
        public string DogNumber { get; set; }

        /// <summary>
        /// 精华（Level 列）
        /// </summary>
        public int? IsElite { get; set; }

        /// <summary>
        /// Filled from the TodayNumber column.
        /// </summary>
        public int? TodayRelayCount { get; set; }

        /// <summary>
        /// Filled from the AnnexNumber column; it is a count only and does not fill the Annexs
        /// list.
        /// </summary>
        public int? AnnexCount { get; set; }

        /// <summary>
        /// 附件列表（移动端帖子回复列表带出）
        /// </summary>
        public List<AnnexInfo> Annexs { get; set; }

        /// <summary>
        /// 审核人、签收人（移动端发帖时提交）
        /// </summary>
        public Dictionary<CrmBizEmployeeType, List<KeyValuePair<string, string>>> CrmBizEmployee { get; set; }

        /// <summary>
        /// Filled from the ReplyNumber column; PraiseCount and ClickCount below come from
        /// PraiseNumber and ClickNumber.
        /// </summary>
        public int? ReplayCount { get; set; }

        public int? PraiseCount { get; set; }

        public int? ClickCount { get; set; }

        /// <summary>
        /// 作者头像路径
        /// </summary>
        public string HeadPicture { get; set; }

        /// <summary>
        /// 小区圈可见人员类型
        /// </summary>
        public List<string> CircleStyle { get; set; }

        /// <summary>
        /// 小区圈可见人员类型名称（与 CircleStyle 一一对应）
        /// </summary>
        public List<string> CircleStyleName { get; set; }

        /// <summary>
        /// 最后修改人
        /// </summary>
        public string EditorName { get; set; }

        /// <summary>
        /// Office 正文转成的 html 文件路径（UploadFolder/Html 下）
        /// </summary>
        public string HtmlFilePhyPath { get; set; }

        /// <summary>
        /// SendType, CircleType and ApproveStatus are set only through the guarded casts in the row
        /// constructor.
        /// </summary>
        public SendStatusType? SendType { get; set; }

        public CircleStatusType? CircleType { get; set; }

        public ApproveStatusType? ApproveStatus { get; set; }

        // 以下成员供 150 公司平台（CompanyPlatformController）使用

        /// <summary>
        /// 发帖人
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 发帖时间
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 文章评分
        /// </summary>
        public decimal? Rate { get; set; }

        /// <summary>
        /// 是否回复帖（显示时按回复呈现）
        /// </summary>
        public bool IsReplayTopic { get; set; }

        /// <summary>
        /// 所在社区栏目是否只读（取自栏目的 ReadOnly 列）
        /// </summary>
        public bool ReadOnly { get; set; }
    }
}
