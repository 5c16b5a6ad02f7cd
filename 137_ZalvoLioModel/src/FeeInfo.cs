/*
 * Represents one fee record, built either empty or from a DataRow. The row constructor reads each
 * column through a field reader made by DbFieldReaderFactory and maps stored strings to enums
 * through the DBMap helpers. It also rounds the stored sum into Amount and sets CheckStatusName.
 * That name comes from CheckStatus when no workflow instance ID is present and from WFStatus when
 * one is. CheckTypeName and SignTypeName are worked out again on every read from their enum
 * values.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.JSON;
using Newtonsoft.Json;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Marked [Serializable] so runtime serializers that honour the attribute can copy it; the
    /// Json.NET attributes below only affect JSON output.
    /// </summary>
    [Serializable]
    public class FeeInfo : EntityBase
    {
        /// <summary>
        /// 主键（费用ID）
        /// </summary>
        public Int32? ID { get; set; }

        /// <summary>
        /// 业务号（用于标识同一业务
        /// </summary>
        public String TypeID { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        public String SerialNumber { get; set; }

        /// <summary>
        /// 费用名称
        /// </summary>
        public String Subject { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public String Department { get; set; }

        /// <summary>
        /// Read from its own DepartmentName column next to the Department ID.
        /// </summary>
        public String DepartmentName { get; set; }

        /// <summary>
        /// 创建者id
        /// </summary>
        public String CreatorTypeID { get; set; }

        /// <summary>
        /// 创建者名
        /// </summary>
        public String CreatorName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 修改者id
        /// </summary>
        public String EditorTypeID { get; set; }

        /// <summary>
        /// 修改者名
        /// </summary>
        public String EditorName { get; set; }

        /// <summary>
        /// Whether this is empty decides which status the row constructor uses to fill
        /// CheckStatusName.
        /// </summary>
        public String WFInstanceTypeId { get; set; }

        /// <summary>
        /// 流程状态
        /// </summary>
        public Int32? WFStatus { get; set; }
         

        /// <summary>
        /// Not read by the row constructor, so it stays 0 unless assigned.
        /// </summary>
        public Int32 GotoNext { get; set; }

        /// <summary>
        /// 审批方式
        /// </summary>
        public CheckMethodType? CheckType { get; set; }
        /// <summary>
        /// Computed on every read and never stored; gives an empty string rather than null when
        /// CheckType has no value.
        /// </summary>
        public String CheckTypeName { get { if (!CheckType.HasValue) return String.Empty; return EnumNameConvert.GetNamedEnumItemDisplayName(CheckType.Value); } }
        /// <summary>
        /// 是否提示否前审批人意见
        /// </summary>
        public SignMethodType? SignType { get; set; }
        /// <summary>
        /// Computed the same way as CheckTypeName, from SignType.
        /// </summary>
        public String SignTypeName { get { if (!SignType.HasValue) return String.Empty; return EnumNameConvert.GetNamedEnumItemDisplayName(SignType.Value); } }
        /// <summary>
        /// 描述长度
        /// </summary>
        public Int32 DescriptionLen { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        /// 费用模版样式
        /// </summary>
        public String StyleID { get; set; }
        /// <summary>
        /// Read from the StyleName column, while StyleID comes from the column named Style.
        /// </summary>
        public String StyleName { get; set; } 
        /// <summary>
        /// Filled from the useDes column; a null there becomes false.
        /// </summary>
        public Boolean UseDescription { get; set; }

        public Int32? FormID { get; set; }

        /// <summary>
        /// Classification1
        /// </summary>
        public Int32? Classification1 { get; set; }

        /// <summary>
        /// Classification2
        /// </summary>
        public Int32? Classification2 { get; set; }

        /// <summary>
        /// Both classification names are read from the row next to their integer IDs.
        /// </summary>
        public string Classification1Name { get; set; }

        public string Classification2Name { get; set; }

        /// <summary>
        /// 发生金额
        /// </summary>
        public Decimal? Amount { get; set; }

        /// <summary>
        /// 发生时间
        /// </summary>
        [JsonConverter(typeof(JsonChinaDateTimeConverter))]
        public DateTime? ActualOccurTime { get; set; }

        /// <summary>
        /// 审批状态
        /// </summary>
        public CheckStateType? CheckStatus { get; set; }

        /// <summary>
        /// A plain settable property, unlike CheckTypeName; the row constructor fills it from one
        /// of two sources.
        /// </summary>
        public String CheckStatusName{ get; set; }

        /// <summary>
        /// Stays false unless the IsOldData column holds a value.
        /// </summary>
        public Boolean IsOldData { get; set; }

        /// <summary>
        /// Not nullable, so a null EditMethod column leaves the enum's zero value.
        /// </summary>
        public FeeInputFormat EditMethod { get; set; }


        public string FeeUseTypeID { get; set; }

        public string FeeUseName { get; set; }
        //清空的没有文件的描述
        public string ClearHtmlAbstract { get; set; }
        public string MobileDescription { get; set; }
        /// <summary>
        /// Read from the row, whereas MobilePostData below is never read and stays null unless
        /// assigned.
        /// </summary>
        public Nullable<int> DataCleaningOk { get; set; }
        public Nullable<int> MobilePostData { get; set; }
        /// <summary>
        /// Leaves every property at its default for callers that set values themselves.
        /// </summary>
        public FeeInfo()
        {
        }

        /// <summary>
        /// A null row gives the same all-default object as the parameterless constructor.
        /// </summary>
        public FeeInfo(DataRow row)
        {
            if (row != null)
            {
                // Several column names differ from the property names: OrderOfSign feeds
                // CheckType, WayOfSendMessage feeds SignType, Sum feeds Amount, RealDate feeds
                // ActualOccurTime and Status feeds CheckStatus.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.ID = reader.ReadInt("ID");
                this.TypeID = reader.ReadString("TypeID");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.Subject = reader.ReadString("Subject");
                this.Department = reader.ReadString("Department");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.CreatorName = reader.ReadString("CreatorName");
                this.EditorTypeID = reader.ReadString("EditorTypeID");
                this.EditorName = reader.ReadString("EditorName");
                this.WFInstanceTypeId = reader.ReadString("WFInstanceTypeId");
                this.WFStatus = reader.ReadInt("WFStatus");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
                // The stored strings for check and sign method are turned into nullable enums by
                // their DBMap helpers.
                this.CheckType = CheckMethodTypeDBMap.FromDBString2(reader.ReadString("OrderOfSign"));
                this.SignType = SignMethodTypeDBMap.FromDBString2(reader.ReadString("WayOfSendMessage"));
                // DescriptionLen is not nullable, so a null column becomes 0.
                this.DescriptionLen = reader.ReadInt("descriptionlen") ?? 0;
                this.Description = reader.ReadString("description");
                this.StyleID = reader.ReadString("Style");
                this.StyleName = reader.ReadString("StyleName");
                this.Classification1 = reader.ReadInt("Classification1");
                this.Classification2 = reader.ReadInt("Classification2");
                this.Classification1Name = reader.ReadString("Classification1Name");
                this.Classification2Name = reader.ReadString("Classification2Name");
                this.UseDescription = reader.ReadBool("useDes") ?? false;
                this.FormID = reader.ReadInt("FormID");
                // A null Sum leaves Amount null. Otherwise it is formatted with "F",
                // two decimals by default, and parsed back, so 12.345 becomes 12.35 or 12.34
                // depending on midpoint rounding. Formatting and parsing both use the current
                // culture.
                this.Amount = reader.ReadDecimal("Sum").HasValue ? Convert.ToDecimal(string.Format("{0:F}", reader.ReadDecimal("Sum").Value)) : (Decimal?)null;
                // Read straight from the row; the JsonChinaDateTimeConverter on this property only
                // takes part when Json.NET serializes or deserializes it.
                this.ActualOccurTime = reader.ReadDateTime("RealDate");
                this.CheckStatus = CheckStateTypeDBMap.FromDBString2(reader.ReadString("Status"));
                // With no workflow instance, the name comes from CheckStatus and is empty when
                // that is null. With one, it comes from WFStatus read as a FlowStatusType.
                if (string.IsNullOrEmpty(this.WFInstanceTypeId))
                    this.CheckStatusName = CheckStatus.HasValue ? EnumNameConvert.GetNamedEnumItemDisplayName(CheckStatus.Value) : string.Empty;
                else
                {
                    // Casting a null Int32? to the enum would throw, so a missing WFStatus is set
                    // to 0 first. This also changes the stored WFStatus from null to 0.
                    if (!this.WFStatus.HasValue)
                        this.WFStatus = 0;
                    this.CheckStatusName = EnumNameConvert.GetNamedEnumItemDisplayName((FlowStatusType)this.WFStatus);
                }

                // The column is read twice, and IsOldData is only overwritten when it holds a
                // value.
                if (reader.ReadBool("IsOldData").HasValue)
                    this.IsOldData = reader.ReadBool("IsOldData").Value;

                // The int is cast to FeeInputFormat only when present; otherwise EditMethod keeps
                // its default.
                if (reader.ReadInt("EditMethod").HasValue)
                    this.EditMethod = (FeeInputFormat)reader.ReadInt("EditMethod").Value;

                this.FeeUseTypeID = reader.ReadString("FeeUseTypeID");
                this.FeeUseName = reader.ReadString("FeeUseName");
                this.ClearHtmlAbstract = reader.ReadString("ClearHtmlAbstract");
                this.MobileDescription = reader.ReadString("MobileDescription");
                this.DataCleaningOk = reader.ReadInt("DataCleaningOk");
            }
        }
    }
}
