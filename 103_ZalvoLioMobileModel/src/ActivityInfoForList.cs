/*
 * Describes one entry of an activity list as flat properties, each marked [DataMember] and given a
 * [Field] tag that names its field and data type. Every [Field] here passes only a name and a
 * type, so the constructor defaults leave IsKey false, IsUpdate true and IsIdentity false.
 * Alongside its display text it carries five Allow* permission flags and some workflow values.
 */
using ZalvoLio.Mobile.Model.Domain;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    public class ActivityInfoForList: AnnexBase
    {
        /// <summary>
        /// Holds the auditors as a list of EnumInfo entries; its Field tag records DataType.String,
        /// and the list stays null until it is assigned.
        /// </summary>
        [DataMember()]
        [Field("AuditorList", DataType.String)]
        public List<EnumInfo> AuditorList { get; set; }

        /// <summary>
        /// Holds the signers in the same EnumInfo list form as AuditorList.
        /// </summary>
        [DataMember()]
        [Field("SignedList", DataType.String)]
        public List<EnumInfo> SignedList { get; set; }
        /// <summary>
        /// “执行”按钮的权限
        /// </summary>
        [DataMember()]
        [Field("AllowReturn", DataType.Boolean)]
        public bool AllowReturn { get; set; }
        /// <summary>
        /// “再次编写”权限
        /// </summary>
        [DataMember()]
        [Field("AllowAgainWriter", DataType.Boolean)]
        public bool AllowAgainWriter { get; set; }
        /// <summary>
        /// “编辑”权限
        /// </summary>
        [DataMember()]
        [Field("AllowWriter", DataType.Boolean)]
        public bool AllowWriter { get; set; }
        /// <summary>
        /// “签收”权限
        /// </summary>
        [DataMember()]
        [Field("AllowSign", DataType.Boolean)]
        public bool AllowSign { get; set; }
        /// <summary>
        /// “审批”权限
        /// </summary>
        [DataMember()]
        [Field("AllowCheck", DataType.Boolean)]
        public bool AllowCheck { get; set; }

        /// <summary>
        /// Non-nullable, so an unset count reads as 0.
        /// </summary>
        [DataMember()]
        [Field("RecordCount", DataType.Int32)]
        public int RecordCount { get; set; }

        /// <summary>
        /// Kept as a string, like WFInstanceTypeId and CreatorTypeID, so its value passes through
        /// unchanged.
        /// </summary>
        [DataMember()]
        [Field("TypeID", DataType.String)]
        public string TypeID { get; set; }
        [DataMember()]
        [Field("Subject", DataType.String)]
        public string Subject { get; set; }
        [DataMember()]
        [Field("DepartmentName", DataType.String)]
        public string DepartmentName { get; set; }
        [DataMember()]
        [Field("CreatorName", DataType.String)]
        public string CreatorName { get; set; }
        /// <summary>
        /// Tagged DateTime but held as a string, so the value is carried as text and is not parsed
        /// here.
        /// </summary>
        [DataMember()]
        [Field("CreateDate", DataType.DateTime)]
        public string CreateDate { get; set; }
        [DataMember()]
        [Field("StyleName", DataType.String)]
        public string StyleName { get; set; }
        [DataMember()]
        [Field("Status", DataType.String)]
        public string Status { get; set; }
        [DataMember()]
        [Field("CheckStatus", DataType.Int32)]
        public int CheckStatus { get; set; }
        [DataMember()]
        [Field("CheckStatusName", DataType.String)]
        public string CheckStatusName { get; set; }
        [DataMember()]
        [Field("WFInstanceTypeId", DataType.String)]
        public string WFInstanceTypeId { get; set; }
        /// <summary>
        /// Nullable, unlike CheckStatus, so an absent workflow status stays null instead of
        /// becoming 0.
        /// </summary>
        [DataMember()]
        [Field("WFStatus", DataType.Int32)]
        public int? WFStatus { get; set; }
        [DataMember()]
        [Field("Classification2Name", DataType.String)]
        public string Classification2Name { get; set; }
        [DataMember()]
        [Field("Classification1Name", DataType.String)]
        public string Classification1Name { get; set; }
        [DataMember()]
        [Field("CreatorTypeID", DataType.String)]
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// Uses the same string-held DateTime form as CreateDate.
        /// </summary>
        [DataMember()]
        [Field("ModifyDate", DataType.DateTime)]
        public string ModifyDate { get; set; }
    }
}
