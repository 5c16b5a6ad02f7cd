/*
 * Holds one activity record and builds it from a DataRow, reading each column by name through an
 * ISqlDbFieldReader made by DbFieldReaderFactory. Enum-valued fields arrive as database strings
 * and are mapped to CheckMethodType, SignMethodType and CheckStateType by their DBMap helpers.
 * CheckTypeName and SignTypeName are worked out again on every read from their enums.
 * CheckStatusName, by contrast, is fixed once in the constructor from either the plain check
 * status or the workflow status. Several members, such as the auditor and signed lists, are not
 * taken from the row and are left for callers to assign.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.JSON;
using ZalvoLio.Common.Util;
using Newtonsoft.Json;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Every property is a plain auto-property except CheckTypeName and SignTypeName, which are
    /// get-only and computed; none of the setters validates its value.
    /// </summary>
    public class ActivityInfo : EntityBase
    {
        #region public 属性
        /// <summary>
        /// Nullable, so it stays null for a null row or when the reader gives no value for the ID
        /// column.
        /// </summary>
        public int? ID { set; get; }

        public string TypeID { set; get; }

        public string SerialNumber { set; get; }

        public string Subject { set; get; }

        public string Department { set; get; }

        public string DepartmentName { set; get; }

        public string CreatorTypeID { set; get; }

        public string CreatorName { set; get; }

        public string EditorTypeID { set; get; }

        public string EditorName { set; get; }

        public string WFInstanceTypeId { set; get; }

        /// <summary>
        /// Read as a nullable integer, but whenever WFInstanceTypeId is non-empty the constructor
        /// turns a null into 0, so workflow-backed rows always end with a value here.
        /// </summary>
        public int? WFStatus { set; get; }

        /// <summary>
        /// Plain int that the DataRow constructor never sets, so it is 0 unless a caller assigns
        /// it.
        /// </summary>
        public int GotoNext { set; get; }

        public DateTime? CreateDate { set; get; }

        public DateTime? ModifyDate { set; get; }

        public CheckMethodType? CheckType { set; get; }

        /// <summary>
        /// 审核方式Name
        /// </summary>
        public string CheckTypeName
        {
            // Recomputed on each read, so it follows later changes to CheckType; an unset
            // CheckType gives an empty string, not null.
            get
            {
                if (!CheckType.HasValue)
                {
                    return String.Empty;
                }
                return EnumNameConvert.GetNamedEnumItemDisplayName(CheckType.Value);
            }
        }

        public string Description { set; get; }

        /// <summary>
        /// 会签方式
        /// </summary>
        public SignMethodType? SignType { set; get; }

        /// <summary>
        /// 会签方式Name
        /// </summary>
        public string SignTypeName
        {
            // Same rule as CheckTypeName: empty when SignType is null, otherwise the enum's
            // display name looked up through EnumNameConvert.
            get
            {
                if (!SignType.HasValue)
                {
                    return String.Empty;
                }
                return EnumNameConvert.GetNamedEnumItemDisplayName(SignType.Value);
            }
        }

        /// <summary>
        /// Non-nullable; the constructor turns a missing descriptionlen value into 0.
        /// </summary>
        public int DescriptionLen { set; get; }


        public string StyleID { set; get; }

        public string StyleName { set; get; }


        public Boolean UseDescription { set; get; }

        public int? FormID { get; set; }

        /// <summary>
        /// 分类1
        /// </summary>
        public int? Classification1 { get; set; }
        /// <summary>
        /// 分类2
        /// </summary>
        public int? Classification2 { get; set; }
        /// <summary>
        /// 分类1
        /// </summary>
        public string Classification1Name { get; set; }
        /// <summary>
        /// 分类2
        /// </summary>
        public string Classification2Name { get; set; }

        public CheckStateType? CheckStatus { get; set; }

        /// <summary>
        /// Unlike CheckTypeName this is a stored string: it is set once by the DataRow constructor
        /// and does not follow later changes to CheckStatus or WFStatus.
        /// </summary>
        public string CheckStatusName { get; set; }

        /// <summary>
        /// 分类3
        /// </summary>
        public Int32? Classification3 { get; set; }
        /// <summary>
        /// 分类3
        /// </summary>
        public String Classification3Name { get; set; }
        /// <summary>
        /// 是否已经删除
        /// </summary>
        public Boolean IsDeleted { get; set; }

        /// <summary>
        /// 数字1
        /// </summary>
        public Decimal? Num1 { get; set; }

        /// <summary>
        /// 数字2
        /// </summary>
        public Decimal? Num2 { get; set; }

        /// <summary>
        /// 数字3
        /// </summary>
        public Decimal? Num3 { get; set; }

        /// <summary>
        /// 数字4
        /// </summary>
        public Decimal? Num4 { get; set; }

        /// <summary>
        /// 数字5
        /// </summary>
        public Decimal? Num5 { get; set; }

        /// <summary>
        /// 字符1
        /// </summary>
        public String Field1 { get; set; }

        /// <summary>
        /// 字符2
        /// </summary>
        public String Field2 { get; set; }

        /// <summary>
        /// 字符3
        /// </summary>
        public String Field3 { get; set; }

        /// <summary>
        /// 字符4
        /// </summary>
        public String Field4 { get; set; }

        /// <summary>
        /// 字符5
        /// </summary>
        public String Field5 { get; set; }

        /// <summary>
        /// 日期1
        /// </summary>
        [JsonConverter(typeof(JsonChinaDateConverter))]
        public DateTime? Date1 { get; set; }

        /// <summary>
        /// 日期2
        /// </summary>
        [JsonConverter(typeof(JsonChinaDateConverter))]
        public DateTime? Date2 { get; set; }

        /// <summary>
        /// 下拉框1
        /// </summary>
        public Int32? Combox1 { get; set; }

        /// <summary>
        /// 下拉框2
        /// </summary>
        public Int32? Combox2 { get; set; }

        /// <summary>
        /// 下拉框1名称
        /// </summary>
        public String Combox1Name { get; set; }

        /// <summary>
        /// 下拉框2名称
        /// </summary>
        public String Combox2Name { get; set; }

        /// <summary>
        /// Neither list is filled by the DataRow constructor, so both stay null until a caller
        /// assigns them.
        /// </summary>
        public List<KeyValuePair<string, string>> AuditorList { set; get; }
        public List<KeyValuePair<string, string>> SignedList { set; get; }

        public String OrignalTypeID { set; get; }

        /// <summary>
        /// 清_HTML_摘要
        /// </summary>
        public String ClearHtmlAbstract { get; set; }

        /// <summary>
        /// 移动描述
        /// </summary>
        public String MobileDescription { get; set; }

        public Int32? DataCleaningOk { get; set; }

        /// <summary>
        /// 移动端提交数据：默认（0：不是 1：是）
        /// </summary>
        public Int32? MobilePostData { get; set; }

        #endregion
        /// <summary>
        /// Leaves every property at its type default, for callers that fill the object by hand.
        /// </summary>
        public ActivityInfo()
        {

        }
        /// <summary>
        /// 返回一个ActivityInfo
        /// </summary>
        /// <param name="row"></param>
        public ActivityInfo(DataRow row)
        {
            // A null row yields the same object as the parameterless constructor, with
            // DescriptionLen 0 and UseDescription and IsDeleted false.
            if (row != null)
            {
                // Each Read call returns a nullable value, so the non-nullable properties below
                // need ?? or .Value to get a plain value.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                ID = reader.ReadInt("ID");
                TypeID = reader.ReadString("TypeID");
                SerialNumber = reader.ReadString("SerialNumber");
                Subject = reader.ReadString("Subject");
                Department = reader.ReadString("Department");
                DepartmentName = reader.ReadString("DepartmentName");
                CreatorTypeID = reader.ReadString("CreatorTypeID");
                CreatorName = reader.ReadString("CreatorName");
                EditorTypeID = reader.ReadString("EditorTypeID");
                EditorName = reader.ReadString("EditorName");
                CreateDate = reader.ReadDateTime("CreateDate");
                ModifyDate = reader.ReadDateTime("ModifyDate");
                // Column names differ from property names here: CheckType comes from OrderOfSign
                // and SignType from WayOfSendMessage, each turned from its database string into
                // the enum by the matching DBMap.
                CheckType = CheckMethodTypeDBMap.FromDBString2(reader.ReadString("OrderOfSign"));
                SignType = SignMethodTypeDBMap.FromDBString2(reader.ReadString("WayOfSendMessage"));
                DescriptionLen = reader.ReadInt("descriptionlen") ?? 0;
                Description = reader.ReadString("description");
                // StyleID is read from the Style column, not from one named StyleID.
                StyleID = reader.ReadString("Style");
                StyleName = reader.ReadString("StyleName");
                Classification1 = reader.ReadInt("Classification1");
                Classification2 = reader.ReadInt("Classification2");
                Classification1Name = reader.ReadString("Classification1Name");
                Classification2Name = reader.ReadString("Classification2Name");
                // A missing useDes value means false.
                UseDescription = reader.ReadBool("useDes") ?? false;
                FormID = reader.ReadInt("FormID");
                // WFInstanceTypeId, WFStatus and CheckStatus must all be read before the branch
                // below, which chooses CheckStatusName from them.
                WFInstanceTypeId = reader.ReadString("WFInstanceTypeId");
                WFStatus = reader.ReadInt("WFStatus");
                CheckStatus = CheckStateTypeDBMap.FromDBString2(reader.ReadString("Status"));
                // Without a workflow instance the name comes from the Status column's
                // CheckStateType, or is empty when that is null; with one, it comes from WFStatus
                // read as a FlowStatusType.
                if (String.IsNullOrEmpty(WFInstanceTypeId))
                {
                    CheckStatusName = CheckStatus.HasValue ? EnumNameConvert.GetNamedEnumItemDisplayName(CheckStatus.Value) : String.Empty;
                }
                else
                {
                    if (!WFStatus.HasValue)
                    {
                        // Example: a row with a non-empty WFInstanceTypeId and a null WFStatus
                        // ends with WFStatus = 0 and CheckStatusName set to the display name of
                        // (FlowStatusType)0; the property itself is overwritten, not only the
                        // name.
                        WFStatus = 0;
                    }
                    CheckStatusName = EnumNameConvert.GetNamedEnumItemDisplayName((FlowStatusType)WFStatus.Value);
                }
                Classification3 = reader.ReadInt("Classification3");
                Classification3Name = reader.ReadString("Classification3Name");
                // Unlike useDes, no fallback is given here, so the row must carry an IsDeleted
                // value; reading .Value on an empty nullable throws InvalidOperationException.
                IsDeleted = reader.ReadBool("IsDeleted").Value;
                Num1 = reader.ReadDecimal("Num1");
                Num2 = reader.ReadDecimal("Num2");
                Num3 = reader.ReadDecimal("Num3");
                Num4 = reader.ReadDecimal("Num4");
                Num5 = reader.ReadDecimal("Num5");
                Field1 = reader.ReadString("Field1");
                Field2 = reader.ReadString("Field2");
                Field3 = reader.ReadString("Field3");
                Field4 = reader.ReadString("Field4");
                Field5 = reader.ReadString("Field5");
                // These reads are plain; the JsonChinaDateConverter attribute on Date1 and Date2
                // only affects how Newtonsoft.Json serializes them.
                Date1 = reader.ReadDateTime("Date1");
                Date2 = reader.ReadDateTime("Date2");
                Combox1 = reader.ReadInt("Combox1");
                Combox2 = reader.ReadInt("Combox2");
                Combox1Name = reader.ReadString("Combox1Name");
                Combox2Name = reader.ReadString("Combox2Name");
                ClearHtmlAbstract = reader.ReadString("ClearHtmlAbstract");
                MobileDescription = reader.ReadString("MobileDescription");
                // Last column read; MobilePostData and OrignalTypeID, like GotoNext and the two
                // lists, are not taken from the row.
                DataCleaningOk = reader.ReadInt("DataCleaningOk");
            }
        }

    }
}
