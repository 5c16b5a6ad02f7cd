/*
 * Declares two data types for an interunit record. WeightInterunitBase extends InterunitBase with
 * contact, classification, department-visibility, region, holiday and free-text slots, and
 * WeightInterunitListInfo adds a person flag and a schedule list on top of it. Nearly every member
 * pairs DataMember with a Field attribute that records a field name and a DataType, and that name
 * can differ from the property name: LinkManOfficeMail is recorded as "linkmanmail" and
 * AuditStatus as "IsAudit". The only logic is in two read-only properties, AuditStatusName and
 * InterunitSexCnName, which build display text from AuditStatus and InterunitSex on every read.
 * Date-like members are declared string while their attribute says DateTime, so no parsing happens
 * here and callers get back whatever text was stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Common;


namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// Apart from the two computed names, every member is a plain auto-property, so an instance can
    /// be filled in any order and nothing is checked on assignment. Codes such as the 31 to 39
    /// values listed on DepartmentRange, or the 31 to 35 values listed on IsShare, are stored
    /// exactly as given and are never compared against those lists in this class.
    /// </summary>
    public class WeightInterunitBase : InterunitBase
    {
        #region 实体属性扩展
        /// <summary>
        /// A string with no default, so an instance built without it holds null. Nothing here falls
        /// back to another number such as InterunitMobilePhone or Telephone when it is empty.
        /// </summary>
        [DataMember]
        [Field("MobilePhone2", DataType.String)]
        public string MobilePhone2 { get; set; }

        /// <summary>
        /// 联系人部门
        /// </summary>
        [DataMember]
        [Field("linkmanDepartment", DataType.String)]
        public string LinkManDepartment { get; set; }

        /// <summary>
        /// 联系人邮箱
        /// </summary>
        [DataMember]
        [Field("linkmanmail", DataType.String)]
        public string LinkManOfficeMail { get; set; }
        
        /// <summary>
        /// 联系人传真号码
        /// </summary>
        [DataMember]
        [Field("LinkManFax", DataType.String)]
        public string LinkManFax { get; set; } 

        /// <summary>
        /// Declared Int32? rather than int, so a missing value stays null instead of reading as 0.
        /// Callers must check HasValue before using it as a number.
        /// </summary>
        [DataMember]
        [Field("UsetempletID", DataType.Int32)]
        public Int32? UsetempletID { get; set; }

        /// <summary>
        /// SerialNumber
        /// </summary>
        [DataMember]
        [Field("SerialNumber", DataType.String)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Stored independently of the linkman and interunit mobile numbers further down. No member
        /// copies or derives one from the other, so each must be set on its own.
        /// </summary>
        [DataMember]
        [Field("Telephone", DataType.String)]
        public string Telephone { get; set; }

        /// <summary>
        /// Separate from LinkManFax, which has its own field name. The class never copies one into
        /// the other, so setting only one leaves the other null.
        /// </summary>
        [DataMember]
        [Field("Fax", DataType.String)]
        public string Fax { get; set; }

        /// <summary>
        /// Recorded as "CreatorTypeID" and held apart from both LinkManCreatorTypeID and the
        /// CreatorName text declared later. No member keeps the id and the name in step, so code
        /// that fills one has to fill the other itself.
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String)]
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// Field1 through Field35 form a run of untyped string slots, each recorded under a field
        /// name equal to its property name. Any number, date or flag kept in them arrives as text,
        /// and the caller must convert it, because the class gives these slots no type or meaning.
        /// </summary>
        [DataMember]
        [Field("Field1", DataType.String)]
        public string Field1 { get; set; }

        [DataMember]
        [Field("Field2", DataType.String)]
        public string Field2 { get; set; }

        [DataMember]
        [Field("Field3", DataType.String)]
        public string Field3 { get; set; }

        [DataMember]
        [Field("Field4", DataType.String)]
        public string Field4 { get; set; }

        [DataMember]
        [Field("Field5", DataType.String)]
        public string Field5 { get; set; }

        [DataMember]
        [Field("Field6", DataType.String)]
        public string Field6 { get; set; }

        [DataMember]
        [Field("Field7", DataType.String)]
        public string Field7 { get; set; }

        [DataMember]
        [Field("Field8", DataType.String)]
        public string Field8 { get; set; }

        [DataMember]
        [Field("Field9", DataType.String)]
        public string Field9 { get; set; }

        /// <summary>
        /// Slots are reached only by their fixed property names; there is no collection or indexer
        /// over the run. Adding another slot therefore needs both a new property and a matching
        /// Field name.
        /// </summary>
        [DataMember]
        [Field("Field10", DataType.String)]
        public string Field10 { get; set; }

        [DataMember]
        [Field("Field11", DataType.String)]
        public string Field11 { get; set; }

        [DataMember]
        [Field("Field12", DataType.String)]
        public string Field12 { get; set; }

        [DataMember]
        [Field("Field13", DataType.String)]
        public string Field13 { get; set; }

        [DataMember]
        [Field("Field14", DataType.String)]
        public string Field14 { get; set; }

        [DataMember]
        [Field("Field15", DataType.String)]
        public string Field15 { get; set; }

        [DataMember]
        [Field("Field16", DataType.String)]
        public string Field16 { get; set; }

        [DataMember]
        [Field("Field17", DataType.String)]
        public string Field17 { get; set; }

        [DataMember]
        [Field("Field18", DataType.String)]
        public string Field18 { get; set; }

        [DataMember]
        [Field("Field19", DataType.String)]
        public string Field19 { get; set; }

        /// <summary>
        /// Like every slot in the run, this defaults to null, not to an empty string, so readers
        /// should test with string.IsNullOrEmpty rather than comparing to "".
        /// </summary>
        [DataMember]
        [Field("Field20", DataType.String)]
        public string Field20 { get; set; }

        [DataMember]
        [Field("Field21", DataType.String)]
        public string Field21 { get; set; }

        [DataMember]
        [Field("Field22", DataType.String)]
        public string Field22 { get; set; }

        [DataMember]
        [Field("Field23", DataType.String)]
        public string Field23 { get; set; }

        [DataMember]
        [Field("Field24", DataType.String)]
        public string Field24 { get; set; }

        [DataMember]
        [Field("Field25", DataType.String)]
        public string Field25 { get; set; }

        [DataMember]
        [Field("Field26", DataType.String)]
        public string Field26 { get; set; }

        [DataMember]
        [Field("Field27", DataType.String)]
        public string Field27 { get; set; }

        [DataMember]
        [Field("Field28", DataType.String)]
        public string Field28 { get; set; }

        [DataMember]
        [Field("Field29", DataType.String)]
        public string Field29 { get; set; }

        [DataMember]
        [Field("Field30", DataType.String)]
        public string Field30 { get; set; }

        [DataMember]
        [Field("Field31", DataType.String)]
        public string Field31 { get; set; }

        [DataMember]
        [Field("Field32", DataType.String)]
        public string Field32 { get; set; }

        [DataMember]
        [Field("Field33", DataType.String)]
        public string Field33 { get; set; }

        [DataMember]
        [Field("Field34", DataType.String)]
        public string Field34 { get; set; }

        /// <summary>
        /// Last of the numbered slots. The typed spares that follow, Dbl1 to Dbl4 as decimal? and
        /// InterunitExpField1 to InterunitExpField3 as string, are separate properties and not part
        /// of this run.
        /// </summary>
        [DataMember]
        [Field("Field35", DataType.String)]
        public string Field35 { get; set; }

        /// <summary>
        /// 业务分类1
        /// </summary>
        [DataMember]
        [Field("Classification1", DataType.Int32)]
        public Int32? Classification1 { get; set; }

        /// <summary>
        /// 业务分类2
        /// </summary>
        [DataMember]
        [Field("Classification2", DataType.Int32)]
        public Int32? Classification2 { get; set; }

        /// <summary>
        /// 业务分类3
        /// </summary>
        [DataMember]
        [Field("Classification3", DataType.Int32)]
        public Int32? Classification3 { get; set; }

        /// <summary>
        /// 业务分类4
        /// </summary>
        [DataMember]
        [Field("Classification4", DataType.Int32)]
        public Int32? Classification4 { get; set; }

        /// <summary>
        /// 业务分类4名称
        /// </summary>
        [DataMember]
        [Field("Classification4Name_DESCRIPTION", DataType.String)]
        public string Classification4Name_DESCRIPTION { get; set; }

        /// <summary>
        /// 业务分类5
        /// </summary>
        [DataMember]
        [Field("Classification5", DataType.Int32)]
        public Int32? Classification5 { get; set; }

        /// <summary>
        /// 公司分享类型
        /// 31:个人
        /// 32:公司
        /// </summary>
        [DataMember]
        [Field("CoIsShare", DataType.Int32)]
        public Int32? CoIsShare { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime)]
        public string CreateDate { get; set; }

        /// <summary>
        /// 备用数值1
        /// </summary>
        [DataMember]
        [Field("Dbl1", DataType.Decimal)]
        public decimal? Dbl1 { get; set; }

        /// <summary>
        /// 备用数值2
        /// </summary>
        [DataMember]
        [Field("Dbl2", DataType.Decimal)]
        public decimal? Dbl2 { get; set; }

        /// <summary>
        /// 备用数值3
        /// </summary>
        [DataMember]
        [Field("Dbl3", DataType.Decimal)]
        public decimal? Dbl3 { get; set; }

        /// <summary>
        /// 备用数值4
        /// </summary>
        [DataMember]
        [Field("Dbl4", DataType.Decimal)]
        public decimal? Dbl4 { get; set; }

        /// <summary>
        /// 直属部门，负责人的部门
        /// </summary>
        [DataMember]
        [Field("Department", DataType.String)]
        public string Department { get; set; }

        /// <summary>
        /// 部门1所属部门
        /// </summary>
        [DataMember]
        [Field("Department1", DataType.String)]
        public string Department1 { get; set; }

        /// <summary>
        /// 部门1可见权限
        /// </summary>
        [DataMember]
        [Field("Department1Range", DataType.Int32)]
        public Int32? Department1Range { get; set; }

        /// <summary>
        /// 部门2所属部门
        /// </summary>
        [DataMember]
        [Field("Department2", DataType.String)]
        public string Department2 { get; set; }

        /// <summary>
        /// 部门2可见权限
        /// </summary>
        [DataMember]
        [Field("Department2Range", DataType.Int32)]
        public Int32? Department2Range { get; set; }

        /// <summary>
        /// 部门3所属部门
        /// </summary>
        [DataMember]
        [Field("Department3", DataType.String)]
        public string Department3 { get; set; }

        /// <summary>
        /// 部门3可见权限
        /// </summary>
        [DataMember]
        [Field("Department3Range", DataType.Int32)]
        public Int32? Department3Range { get; set; }

        /// <summary>
        /// 部门4所属部门
        /// </summary>
        [DataMember]
        [Field("Department4", DataType.String)]
        public string Department4 { get; set; }

        /// <summary>
        /// 部门4可见权限
        /// </summary>
        [DataMember]
        [Field("Department4Range", DataType.Int32)]
        public Int32? Department4Range { get; set; }

        /// <summary>
        /// 直属部门，负责人可见权限
        /// 31:员工
        /// 32:1级部门
        /// 33:2级部门
        /// 34:3级部门
        /// 35:4级部门
        /// 36:1级和2级部门
        /// 37:1级2级和3级部门
        /// 38:1级2级3级和4级部门
        /// 39:全部门
        /// </summary>
        [DataMember]
        [Field("DepartmentRange", DataType.Int32)]
        public Int32? DepartmentRange { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [DataMember]
        [Field("Description", DataType.String)]
        public string Description { get; set; }

        /// <summary>
        /// 邮件
        /// </summary>
        [DataMember]
        [Field("Email", DataType.String)]
        public string Email { get; set; }

        /// <summary>
        /// 扩展字段1
        /// </summary>
        [DataMember]
        [Field("InterunitExpField1", DataType.String)]
        public string InterunitExpField1 { get; set; }

        /// <summary>
        /// 扩展字段2
        /// </summary>
        [DataMember]
        [Field("InterunitExpField2", DataType.String)]
        public string InterunitExpField2 { get; set; }

        /// <summary>
        /// 扩展字段3
        /// </summary>
        [DataMember]
        [Field("InterunitExpField3", DataType.String)]
        public string InterunitExpField3 { get; set; }

        /// <summary>
        /// 简称
        /// </summary>
        [DataMember]
        [Field("InterunitNamePy", DataType.String)]
        public string InterunitNamePy { get; set; }

        /// <summary>
        /// 审批状态
        /// 0：待审；1：审批通过；2：否决
        /// </summary>
        [DataMember]
        [Field("IsAudit", DataType.String)]
        public Int32? AuditStatus { get; set; }

        /// <summary>
        /// 审核状态名称
        /// </summary>
        [DataMember]
        [Field("AuditStatusName", DataType.String)]
        public string AuditStatusName
        {
            // There is no setter and no backing field, so the returned text always reflects
            // AuditStatus at the moment of reading. Changing AuditStatus is the only way to change
            // it.
            get
            {
                // A null AuditStatus skips the code checks and goes to the else branch, which
                // returns string.Empty instead of a status word.
                if (this.AuditStatus != null)
                {
                    // The codes follow the list in the AuditStatus summary. For example,
                    // AuditStatus = 1 fails this first test against 0, then matches the next line
                    // and returns 审批通过.
                    if (this.AuditStatus == 0) return "待审";
                    if (this.AuditStatus == 1) return "审批通过";
                    // Code 2 is the last known value; any code that gets past this line has no
                    // label.
                    if (this.AuditStatus == 2) return "否决";
                    // An unlisted code such as 3 or -1 returns string.Empty, the same result as
                    // null. A caller therefore cannot tell an unknown code from a missing one by
                    // this text alone and should read AuditStatus for that.
                    return string.Empty;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// 客户是否逻辑的删除
        /// </summary>
        [DataMember]
        [Field("IsDeleted", DataType.Boolean)]
        public bool? IsDeleted { get; set; }

        /// <summary>
        /// 分享类型
        /// 31:负责人可见
        /// 32:我下属可见
        /// 33:指定人员可见
        /// 34:全体内部员工可见	
        /// 35:定时分享
        /// </summary>
        [DataMember]
        [Field("IsShare", DataType.Int32)]
        public Int32? IsShare { get; set; }

        /// <summary>
        /// 签收类型
        /// 31:负责人签收
        /// 32:是负责人签收+我下属签收
        /// 33:指定人员签收
        /// 34:全部签收
        /// </summary>
        [DataMember]
        [Field("IsSigned", DataType.Int32)]
        public Int32? IsSigned { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        [DataMember]
        [Field("ModifyDate", DataType.DateTime)]
        public string ModifyDate { get; set; }

        /// <summary>
        /// 最后修改人
        /// </summary>
        [DataMember]
        [Field("Modifyer", DataType.String)]
        public string Modifyer { get; set; }

        /// <summary>
        /// 定时分享时间
        /// </summary>
        [DataMember]
        [Field("ShareEndTime", DataType.DateTime)]
        public string ShareEndTime { get; set; }

        /// <summary>
        /// 定时分享时间
        /// </summary>
        [DataMember]
        [Field("ShareStarTime", DataType.DateTime)]
        public string ShareStarTime { get; set; }


        /// <summary>
        /// 风格
        /// </summary>
        [DataMember]
        [Field("Style", DataType.String)]
        public string Style { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        [DataMember]
        [Field("UpdateTime", DataType.DateTime)]
        public string UpdateTime { get; set; }

        /// <summary>
        /// 类型1名称
        /// </summary>
        [DataMember]
        [Field("Classification1Name", DataType.String)]
        public string Classification1Name { get; set; }
        
        /// <summary>
        /// 类型2名称
        /// </summary>
        [DataMember]
        [Field("Classification2Name", DataType.String)]
        public string Classification2Name { get; set; }

        /// <summary>
        /// 类型3名称
        /// </summary>
        [DataMember]
        [Field("Classification3Name", DataType.String)]
        public string Classification3Name { get; set; }

        /// <summary>
        /// 类型4名称
        /// </summary>
        [DataMember]
        [Field("Classification4Name", DataType.String)]
        public string Classification4Name { get; set; }

        /// <summary>
        /// 业务分类6名称
        /// </summary>
        [DataMember]
        [Field("Classification6Name", DataType.String)]
        public string Classification6Name { get; set; }

        /// <summary>
        /// 业务分类7名称
        /// </summary>
        [DataMember]
        [Field("Classification7Name", DataType.String)]
        public string Classification7Name { get; set; }

        /// <summary>
        /// 业务分类8名称
        /// </summary>
        [DataMember]
        [Field("Classification8Name", DataType.String)]
        public string Classification8Name { get; set; }

        /// <summary>
        /// 自定义分类1
        /// </summary>
        [DataMember]
        [Field("C1TypeID", DataType.String)]
        public string C1TypeID { get; set; }

        /// <summary>
        /// 自定义分类2
        /// </summary>
        [DataMember]
        [Field("C2TypeID", DataType.String)]
        public string C2TypeID { get; set; }

        /// <summary>
        /// 自定义分类3
        /// </summary>
        [DataMember]
        [Field("C3TypeID", DataType.String)]
        public string C3TypeID { get; set; }

        /// <summary>
        /// 自定义分类4
        /// </summary>
        [DataMember]
        [Field("C4TypeID", DataType.String)]
        public string C4TypeID { get; set; }

        /// <summary>
        /// 自定义分类5
        /// </summary>
        [DataMember]
        [Field("C5TypeID", DataType.String)]
        public string C5TypeID { get; set; }

        /// <summary>
        /// 自定义分类6
        /// </summary>
        [DataMember]
        [Field("C6TypeID", DataType.String)]
        public string C6TypeID { get; set; }

        /// <summary>
        /// 自定义分类7
        /// </summary>
        [DataMember]
        [Field("C7TypeID", DataType.String)]
        public string C7TypeID { get; set; }

        /// <summary>
        /// 自定义分类8
        /// </summary>
        [DataMember]
        [Field("C8TypeID", DataType.String)]
        public string C8TypeID { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        [Field("Label", DataType.String)]
        public string Label { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        [DataMember]
        [Field("DepartmentName", DataType.String)]
        public string DepartmentName { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String)]
        public string CreatorName { get; set; }

        /// <summary>
        /// 风格名称
        /// </summary>
        [DataMember]
        [Field("StyleName", DataType.String)]
        public string StyleName { get; set; }
        /// <summary>
        /// 联系人创建人
        /// </summary>
        [DataMember]
        [Field("LinkManCreatorTypeID", DataType.String)]
        public string LinkManCreatorTypeID { get; set; }

        /// <summary>
        /// 自定义属性对象
        /// </summary>
        [DataMember]
        [Field("DynamicPropertys", DataType.String)]
        public Dictionary<string, object> DynamicPropertys { get; set; }

        /// <summary>
        /// 客户创建时公司分享类型
        /// 31:个人
        /// 32:公司
        /// </summary>
        [DataMember]
        [Field("CustomerIsShare", DataType.Int32)]
        public Int32? CustomerIsShare { get; set; }
        #endregion

        #region 扩展属性
        /// <summary>
        /// 区域1
        /// </summary>
        [DataMember]
        [Field("Region1", DataType.Int32)]
        public int? Region1 { get; set; }

        /// <summary>
        /// 区域2
        /// </summary>
        [DataMember]
        [Field("Region2", DataType.Int32)]
        public int? Region2 { get; set; }

        /// <summary>
        /// 区域3
        /// </summary>
        [DataMember]
        [Field("Region3", DataType.Int32)]
        public int? Region3 { get; set; }

        /// <summary>
        /// 区域4
        /// </summary>
        [DataMember]
        [Field("Region4", DataType.Int32)]
        public int? Region4 { get; set; }

        /// <summary>
        /// 区域1名称
        /// </summary>
        [DataMember]
        [Field("Region1Name", DataType.String)]
        public string Region1Name { get; set; }

        /// <summary>
        /// 区域2名称
        /// </summary>
        [DataMember]
        [Field("Region2Name", DataType.String)]
        public string Region2Name { get; set; }

        /// <summary>
        /// 区域3名称
        /// </summary>
        [DataMember]
        [Field("Region3Name", DataType.String)]
        public string Region3Name { get; set; }

        /// <summary>
        /// 区域4名称
        /// </summary>
        [DataMember]
        [Field("Region4Name", DataType.String)]
        public string Region4Name { get; set; }

        /// <summary>
        /// 全部地址
        /// </summary>
        [DataMember]
        [Field("FullAddress", DataType.String)]
        public string FullAddress { get; set; }

        /// <summary>
        /// 联系人手机
        /// </summary>
        [DataMember]
        [Field("InterunitMobilePhone", DataType.String)]
        public string InterunitMobilePhone { get; set; }
        
        /// <summary>
        /// QQ
        /// </summary>
        [DataMember]
        [Field("InterunitQQNum", DataType.String)]
        public string InterunitQQNum { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        [DataMember]
        [Field("InterunitSex", DataType.String)]
        public string InterunitSex { get; set; }

        /// <summary>
        /// 性别 中文
        /// </summary>
        [DataMember]
        [Field("InterunitSexCnName", DataType.String)]
        public string InterunitSexCnName
        {
            // Built on every read from InterunitSex, with no setter, so assigning InterunitSex
            // changes this text immediately.
            get
            {
                // Null, empty and whitespace-only values such as "  " all skip the comparisons and
                // return string.Empty.
                if (!string.IsNullOrWhiteSpace(this.InterunitSex))
                {
                    // string.Equals is ordinal and case-sensitive here, so only the exact
                    // spellings "Male" and "FeMale" match. Values such as "male", "Female" or "
                    // Male" with a leading space all return string.Empty, because no trimming or
                    // case folding is done.
                    if ("Male".Equals(this.InterunitSex))
                        return "男";
                    else if ("FeMale".Equals(this.InterunitSex))
                        return "女";
                    else
                        return string.Empty;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// 联系人生日
        /// </summary>
        [DataMember]
        [Field("InterunitBirthday", DataType.DateTime)]
        public string InterunitBirthday { get; set; }

        /// <summary>
        /// 节日1
        /// </summary>
        [DataMember]
        [Field("Holiday1", DataType.DateTime)]
        public string Holiday1 { get; set; }

        /// <summary>
        /// 节日2
        /// </summary>
        [DataMember]
        [Field("Holiday2", DataType.DateTime)]
        public string Holiday2 { get; set; }

        /// <summary>
        /// 节日3
        /// </summary>
        [DataMember]
        [Field("Holiday3", DataType.DateTime)]
        public string Holiday3 { get; set; }

        /// <summary>
        /// 节日4
        /// </summary>
        [DataMember]
        [Field("Holiday4", DataType.DateTime)]
        public string Holiday4 { get; set; }

        /// <summary>
        /// 节日5
        /// </summary>
        [DataMember]
        [Field("Holiday5", DataType.DateTime)]
        public string Holiday5 { get; set; }

        /// <summary>
        /// 联系人负责人
        /// </summary>
        [DataMember]
        [Field("ManagerTypeID", DataType.String)]
        public string ManagerTypeID { get; set; }

        /// <summary>
        /// 负责人名称
        /// </summary>
        [DataMember]
        [Field("ManagerName", DataType.String)]
        public string ManagerName { get; set; }


        /// <summary>
        /// 联系人协作者1
        /// </summary>
        [DataMember]
        [Field("UserTypeID1", DataType.String)]
        public string UserTypeID1 { get; set; }

        /// <summary>
        /// 联系人协作者1描述
        /// </summary>
        [DataMember]
        [Field("UserTypeID1Name", DataType.String)]
        public string UserTypeID1Name { get; set; }

        /// <summary>
        /// 联系人协作者2
        /// </summary>
        [DataMember]
        [Field("UserTypeID2", DataType.String)]
        public string UserTypeID2 { get; set; }

        /// <summary>
        /// 联系人协作者2描述
        /// </summary>
        [DataMember]
        [Field("UserTypeID2Name", DataType.String)]
        public string UserTypeID2Name { get; set; }

        /// <summary>
        /// 部门1
        /// </summary>
        [DataMember]
        [Field("Department1Name", DataType.String)]
        public string Department1Name { get; set; }

        /// <summary>
        /// 部门2
        /// </summary>
        [DataMember]
        [Field("Department2Name", DataType.String)]
        public string Department2Name { get; set; }

        /// <summary>
        /// 部门3
        /// </summary>
        [DataMember]
        [Field("Department3Name", DataType.String)]
        public string Department3Name { get; set; }

        /// <summary>
        /// 部门4
        /// </summary>
        [DataMember]
        [Field("Department4Name", DataType.String)]
        public string Department4Name { get; set; }

        /// <summary>
        /// 记录总数，分页
        /// </summary>
        [DataMember]
        [Field("RecordCount", DataType.Int32)]
        public int RecordCount { get; set; }
        #endregion

        /// <summary>
        /// Unlike the other members, Longitude has neither DataMember nor a Field attribute. Code
        /// that selects members by those attributes will not find it, but the property still holds
        /// any value set on it directly.
        /// </summary>
        public double? Longitude { get; set; }
        /// <summary>
        /// Nullable like Longitude, so a record without coordinates keeps null for both instead of
        /// 0,0, which is a real position. The class does not require the two to be set together, so
        /// a reader should check both before using either.
        /// </summary>
        public double? Latitude { get; set; }
    }

    /// <summary>
    /// Adds only two members to WeightInterunitBase, so every base field, including the two
    /// computed names, comes along with each list entry. InterunitSchedule is a List of
    /// ScheduleBaseInfo whose Field attribute says DataType.String, the same pairing KpiInfo uses
    /// for KpiList. It starts as null, so callers should test it before looping.
    /// </summary>
    public class WeightInterunitListInfo : WeightInterunitBase
    {
        #region 扩展属性

        /// <summary>
        /// 是否为个人客户，只读属性，服务端赋值
        /// </summary>
        [DataMember]
        [Field("PersonCustomer", DataType.Boolean)]
        public bool PersonCustomer { get; set; }

        /// <summary>
        /// 客户对应的未关闭任务集合
        /// </summary>
        [DataMember]
        [Field("InterunitSchedule", DataType.String)]
        public List<ScheduleBaseInfo> InterunitSchedule { get; set; }

        #endregion

    }
}
