/*
 * Full record for a customer contact, extending LinkManBase with job and department, phone and
 * mail channels, address, dates, classification links, twenty custom string slots, creator data
 * and a list of head-picture attachments. Nearly all members are plain auto-properties tagged with
 * DataMember and a Field name. SexCnName and BirthDayMonth have only getters and compute their
 * value from Sex and BirthDay on each read. Date-like members are held as strings under DateTime
 * tags, so conversion happens where they are used, as BirthDayMonth shows. Several numeric members
 * are int? rather than int.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 联系人
    /// </summary>
    public class LinkManInfo : LinkManBase
    {
        /// <summary>
        /// 职务
        /// </summary>
        [DataMember]
        [Field("Job", DataType.String, false, false, false)]
        public string Job
        {
            get;
            set;
        }

        /// <summary>
        /// 对方单位所属部门
        /// </summary>
        [DataMember]
        [Field("Department", DataType.String, false, false, false)]
        public string Department
        {
            // Text for the department on the other party's side; it is unrelated to
            // EmployeeBase.Department, since this class does not derive from EmployeeBase.
            get;
            set;
        }

        /// <summary>
        /// 单位电话
        /// </summary>
        [DataMember]
        [Field("OfficePhone", DataType.String, false, false, false)]
        public string OfficePhone
        {
            // Phone, fax and mail values from here on are stored as given; this class applies no
            // validation or normalization.
            get;
            set;
        }

        /// <summary>
        /// 传真
        /// </summary>
        [DataMember]
        [Field("Fax", DataType.String, false, false, false)]
        public string Fax
        {
            get;
            set;
        }

        /// <summary>
        /// 电子邮箱
        /// </summary>
        [DataMember]
        [Field("OfficeEMail", DataType.String, false, false, false)]
        public string OfficeEMail
        {
            get;
            set;
        }

        /// <summary>
        /// 个人EMail
        /// </summary>
        [DataMember]
        [Field("PersonEMail", DataType.String, false, false, false)]
        public string PersonEMail
        {
            get;
            set;
        }

        /// <summary>
        /// 手机邮箱
        /// </summary>
        [DataMember]
        [Field("MailAddress", DataType.String, false, false, false)]
        public string MailAddress
        {
            // This address is separate from OfficeEMail and PersonEMail, and none of the three
            // falls back to another when empty.
            get;
            set;
        }

        /// <summary>
        /// 通讯地址
        /// </summary>
        [DataMember]
        [Field("Address", DataType.String, false, false, false)]
        public string Address
        {
            get;
            set;
        }
        /// <summary>
        /// 邮编
        /// </summary>
        [DataMember]
        [Field("PostalCode", DataType.String, false, false, false)]
        public string PostalCode
        {
            // Kept as a string, so leading zeros in a postal code survive.
            get;
            set;
        }
        /// <summary>
        /// 家庭电话
        /// </summary>
        [DataMember]
        [Field("HomePhone", DataType.String, false, false, false)]
        public string HomePhone
        {
            get;
            set;
        }

        /// <summary>
        /// UC呼叫号码
        /// </summary>
        [DataMember]
        [Field("Call", DataType.String, false, false, false)]
        public string Call
        {
            get;
            set;
        }
        /// <summary>
        /// 手机
        /// </summary>
        [DataMember]
        [Field("MobilePhone", DataType.String, false, false, false)]
        public string MobilePhone
        {
            // MobilePhone, MimiPhone, HomePhone, OfficePhone and Call are separate properties, and
            // the class does not choose a preferred channel among them.
            get;
            set;
        }
        /// <summary>
        /// 小灵通
        /// </summary>
        [DataMember]
        [Field("MimiPhone", DataType.String, false, false, false)]
        public string MimiPhone
        {
            get;
            set;
        }
        /// <summary>
        /// Description
        /// </summary>
        [DataMember]
        [Field("Description", DataType.String, false, false, false)]
        public string Description
        {
            get;
            set;
        }
        [DataMember]
        [Field("DefaultLinkMan", DataType.Int32, false, false, false)]
        public int? DefaultLinkMan
        {
            // Nullable, so a missing value stays null instead of collapsing to 0; the class gives
            // no meaning to particular numbers.
            get;
            set;
        }

        /// <summary>
        /// 部门类别关联IDs,此IDs对应[CRM_Type]的Id字段
        /// </summary>
        [DataMember]
        [Field("DepartmentTypeID", DataType.String, false, false, false)]
        public string DepartmentTypeID
        {
            // One string carries the related ids, so any splitting into separate ids happens
            // outside this class.
            get;
            set;
        }

        /// <summary>
        /// 客户自定义分类1
        /// </summary>
        [DataMember]
        [Field("Classification1", DataType.Int32, false, false, false)]
        public int? Classification1
        {
            // Nullable int link; its display text arrives separately in Classification1Name, and
            // this class does not keep the two in step.
            get;
            set;
        }

        /// <summary>
        /// QQNum
        /// </summary>
        [DataMember]
        [Field("QQNum", DataType.String, false, false, false)]
        public string QQNum
        {
            // Held as text, so long numbers and leading zeros are kept intact.
            get;
            set;
        }

        /// <summary>
        /// Instrist
        /// </summary>
        [DataMember]
        [Field("Instrist", DataType.String, false, false, false)]
        public string Instrist
        {
            get;
            set;
        }

        /// <summary>
        /// 籍贯
        /// </summary>
        [DataMember]
        [Field("Hometown", DataType.String, false, false, false)]
        public string Hometown
        {
            get;
            set;
        }

        /// <summary>
        /// 客户或供应商自定义分类1 CuctomerDefine1ID
        /// </summary>
        [DataMember]
        [Field("InterunitTypeID", DataType.String, false, false, false)]
        public string InterunitTypeID
        {
            // A string id that sits beside the numeric Classification1; the two are independent
            // properties.
            get;
            set;
        }

        #region 自定义属性

        /// <summary>
        /// 自定义属性1
        /// </summary>
        [DataMember]
        [Field("Field1", DataType.String, false, false, false)]
        public string Field1
        {
            // Field1 to Field20 are twenty interchangeable string slots, each bound to a Field
            // name equal to its property name; the class gives them no meaning beyond their slot
            // number.
            get;
            set;
        }

        /// <summary>
        /// 自定义属性2
        /// </summary>
        [DataMember]
        [Field("Field2", DataType.String, false, false, false)]
        public string Field2
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性3
        /// </summary>
        [DataMember]
        [Field("Field3", DataType.String, false, false, false)]
        public string Field3
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性4
        /// </summary>
        [DataMember]
        [Field("Field4", DataType.String, false, false, false)]
        public string Field4
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性5
        /// </summary>
        [DataMember]
        [Field("Field5", DataType.String, false, false, false)]
        public string Field5
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性6
        /// </summary>
        [DataMember]
        [Field("Field6", DataType.String, false, false, false)]
        public string Field6
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性7
        /// </summary>
        [DataMember]
        [Field("Field7", DataType.String, false, false, false)]
        public string Field7
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性8
        /// </summary>
        [DataMember]
        [Field("Field8", DataType.String, false, false, false)]
        public string Field8
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性9
        /// </summary>
        [DataMember]
        [Field("Field9", DataType.String, false, false, false)]
        public string Field9
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性10
        /// </summary>
        [DataMember]
        [Field("Field10", DataType.String, false, false, false)]
        public string Field10
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性11
        /// </summary>
        [DataMember]
        [Field("Field11", DataType.String, false, false, false)]
        public string Field11
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性12
        /// </summary>
        [DataMember]
        [Field("Field12", DataType.String, false, false, false)]
        public string Field12
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性13
        /// </summary>
        [DataMember]
        [Field("Field13", DataType.String, false, false, false)]
        public string Field13
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性14
        /// </summary>
        [DataMember]
        [Field("Field14", DataType.String, false, false, false)]
        public string Field14
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性15
        /// </summary>
        [DataMember]
        [Field("Field15", DataType.String, false, false, false)]
        public string Field15
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性16
        /// </summary>
        [DataMember]
        [Field("Field16", DataType.String, false, false, false)]
        public string Field16
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性17
        /// </summary>
        [DataMember]
        [Field("Field17", DataType.String, false, false, false)]
        public string Field17
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性18
        /// </summary>
        [DataMember]
        [Field("Field18", DataType.String, false, false, false)]
        public string Field18
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性19
        /// </summary>
        [DataMember]
        [Field("Field19", DataType.String, false, false, false)]
        public string Field19
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义属性20
        /// </summary>
        [DataMember]
        [Field("Field20", DataType.String, false, false, false)]
        public string Field20
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// 创建者标识
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String, false, false, false)]
        public string CreatorTypeID
        {
            // The creator id and CreatorName are separate values, and the name is not looked up
            // from this id here.
            get;
            set;
        }

        /// <summary>
        /// 负责人
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String, false, false, false)]
        public string CreatorName
        {
            get;
            set;
        }

        /// <summary>
        /// isSL
        /// </summary>
        [DataMember]
        [Field("isSL", DataType.Int32, false, false, false)]
        public int? IsSL
        {
            // The property is IsSL, but its Field name is the lower-case isSL, so anything keyed
            // on Field names must use that spelling.
            get;
            set;
        }

        /// <summary>
        /// CreateDate
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime, false, false, false)]
        public string CreateDate
        {
            // Kept as text despite the DateTime tag, and the class never parses it.
            get;
            set;
        }

        /// <summary>
        /// Inactive
        /// </summary>
        [DataMember]
        [Field("Inactive", DataType.Int32, false, false, false)]
        public int? Inactive
        {
            // A nullable int rather than a bool, so callers compare against numbers and must
            // handle null.
            get;
            set;
        }

        /// <summary>
        /// ModifyDate
        /// </summary>
        [DataMember]
        [Field("ModifyDate", DataType.DateTime, false, false, false)]
        public string ModifyDate
        {
            // Text like CreateDate; the class never compares or orders the two.
            get;
            set;
        }

        /// <summary>
        /// 生日
        /// </summary>
        [DataMember]
        [Field("BirthDay", DataType.DateTime, false, false, false)]
        public string BirthDay
        {
            // Source for BirthDayMonth: any non-blank value here must be parseable by
            // Convert.ToDateTime, or reading BirthDayMonth throws a FormatException.
            get;
            set;
        }

        /// <summary>
        /// 性别
        /// </summary>
        [DataMember]
        [Field("Sex", DataType.String, false, false, false)]
        public string Sex
        {
            // Raw value read by SexCnName; only Male and FeMale, spelled exactly so, produce a
            // Chinese label.
            get;
            set;
        }

        /// <summary>
        /// 性别中文名称
        /// </summary>
        [DataMember]
        [Field("SexCnName", DataType.String, false, false, false)]
        public string SexCnName
        {
            get
            {
                // A blank Sex (null, empty or whitespace only) goes straight to an empty string
                // without any comparison.
                if (!string.IsNullOrWhiteSpace(this.Sex))
                {
                    // string.Equals compares ordinally and case-sensitively, so only the exact
                    // text Male maps to 男, while male or MALE fall through.
                    if ("Male".Equals(this.Sex))
                    {
                        return "男";
                    }

                    // Only the exact spelling FeMale, with a capital M, maps to 女; Female does not
                    // match and ends as an empty string.
                    if ("FeMale".Equals(this.Sex))
                    {
                        return "女";
                    }

                    // Any other non-blank value, such as Female or Unknown, also yields an empty
                    // string rather than echoing Sex.
                    return string.Empty;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 生日月-日
        /// </summary>
        [DataMember]
        [Field("BirthDayMonth", DataType.String, false, false, false)]
        public string BirthDayMonth
        {
            get
            {
                // Blank input returns empty before Convert.ToDateTime is called, because that call
                // would throw on empty or whitespace text.
                if (string.IsNullOrWhiteSpace(this.BirthDay))
                {
                    return string.Empty;
                }
                else
                {
                    // Parses with the current culture and writes month and day with leading zeros.
                    // For example, a BirthDay of 1990-03-07 gives 03-07 and 2001-11-25 gives
                    // 11-25. The year is dropped, so the same date in different years reads the
                    // same.
                    return Convert.ToDateTime(this.BirthDay).ToString("MM-dd");
                }
            }
        }

        /// <summary>
        /// 职务通知
        /// </summary>
        [DataMember]
        [Field("Notify", DataType.Int32, false, false, false)]
        public int? Notify
        {
            get;
            set;
        }

        /// <summary>
        /// 对方单位名称
        /// </summary>
        [DataMember]
        [Field("InterunitName", DataType.String, false, false, false)]
        public string InterunitName
        {
            // Plain text name; it is not resolved from InterunitTypeID here.
            get;
            set;
        }

        /// <summary>
        /// 对方单位类型
        /// </summary>
        [DataMember]
        [Field("Classification1Name", DataType.String, false, false, false)]
        public  string Classification1Name
        {
            get;
            set;
        }

        /// <summary>
        /// 重要纪念日一
        /// </summary>
        [DataMember]
        [Field("Holiday1", DataType.DateTime, false, false, false)]
        public string Holiday1
        {
            // Holiday1 to Holiday5 are five independent date slots held as strings under DateTime
            // tags, and none has a derived month-day form like BirthDayMonth.
            get;
            set;
        }

        /// <summary>
        /// 重要纪念日二
        /// </summary>
        [DataMember]
        [Field("Holiday2", DataType.DateTime, false, false, false)]
        public string Holiday2
        {
            get;
            set;
        }

        /// <summary>
        /// 重要纪念日三
        /// </summary>
        [DataMember]
        [Field("Holiday3", DataType.DateTime, false, false, false)]
        public string Holiday3
        {
            get;
            set;
        }

        /// <summary>
        /// 重要纪念日四
        /// </summary>
        [DataMember]
        [Field("Holiday4", DataType.DateTime, false, false, false)]
        public string Holiday4
        {
            get;
            set;
        }

        /// <summary>
        /// 重要纪念日五
        /// </summary>
        [DataMember]
        [Field("Holiday5", DataType.DateTime, false, false, false)]
        public string Holiday5
        {
            get;
            set;
        }

        /// <summary>
        /// 数据库记录总数
        /// </summary>
        [DataMember]
        [Field("RecordCount",DataType.Int32,false,false,false)]
        public int RecordCount
        {
            // A non-nullable int that reads 0 until it is assigned.
            get;
            set;
        }

        /// <summary>
        /// 头像数据信息 HeadPic
        /// </summary>
        [DataMember]
        [Field("HeadPicInfo",DataType.String,false,false,false)]
        public List<AnnexInfo> HeadPicInfo
        {
            // A list of AnnexInfo even though its Field tag says String; it stays null until
            // assigned, so readers must check it before iterating.
            get;
            set;
        }

    }
}
