/*
 * Holds one quotation's detail record: contact and counterparty details, combo selections with
 * their names, creator and department, custom fields, amount, price date and status, sign type and
 * modify date. The row constructor fills most properties by column name. CheckType and the three
 * cleaning-related properties are never read from the row and stay at their defaults until a
 * caller sets them. A null row leaves every property at its default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（PriceDetail）
    /// </summary>
    [Serializable]
    public class PriceDetail
    {
        public PriceDetail()
        {
        }

        public PriceDetail(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // The nullable cast keeps null as null and turns any other integer into the enum,
                // even one no member defines. SignType below works the same way.
                this.CheckStatus = (CheckStateType?)reader.ReadInt("CheckStatus");
                this.CoContact_Name = reader.ReadString("CoContact_Name");
                this.CoContact_TypeID = reader.ReadString("CoContact_TypeID");
                this.CoInterunit_Email = reader.ReadString("CoInterunit_Email");
                this.CoInterunit_Fax = reader.ReadString("CoInterunit_Fax");
                this.CoInterunit_Name = reader.ReadString("CoInterunit_Name");
                this.CoInterunit_Telphone = reader.ReadString("CoInterunit_Telphone");
                this.CoInterunit_TypeID = reader.ReadString("CoInterunit_TypeID");
                // Each combo is stored as both an integer value and a display name, read from
                // separate columns and never checked against each other.
                this.Combox1 = reader.ReadInt("Combox1");
                this.Combox1Name = reader.ReadString("Combox1Name");
                this.Combox2 = reader.ReadInt("Combox2");
                this.Combox2Name = reader.ReadString("Combox2Name");
                // CreateDate is read and kept as a string, unlike the DateTime? fields Date1,
                // Date2, PriceDate and ModifyDate, so no date parsing happens here.
                this.CreateDate = reader.ReadString("CreateDate");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Date1 = reader.ReadDateTime("Date1");
                this.Date2 = reader.ReadDateTime("Date2");
                this.Department = reader.ReadString("Department");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.Description = reader.ReadString("Description");
                this.Field1 = reader.ReadString("Field1");
                this.Field2 = reader.ReadString("Field2");
                this.Field3 = reader.ReadString("Field3");
                this.Num1 = reader.ReadInt("Num1");
                this.Num2 = reader.ReadInt("Num2");
                this.Num3 = reader.ReadInt("Num3");
                // PriceAmount is a nullable decimal, so a null from the reader stays null rather
                // than becoming 0.
                this.PriceAmount = reader.ReadDecimal("PriceAmount");
                this.PriceDate = reader.ReadDateTime("PriceDate");
                // PriceStatus and PriceStatusName come from separate columns, so the name is not
                // derived from the number here.
                this.PriceStatus = reader.ReadInt("PriceStatus");
                this.PriceStatusName = reader.ReadString("PriceStatusName");
                this.Remark = reader.ReadString("Remark");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.SignType = (SignMethodType?)reader.ReadInt("SignType");
                this.Subject = reader.ReadString("Subject");
                this.TypeID = reader.ReadString("TypeID");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
            }
        }

        public CheckStateType? CheckStatus { get; set; }

        /// <summary>
        /// No column is read into CheckType by the row constructor, so it is null unless set
        /// afterwards.
        /// </summary>
        public CheckMethodType? CheckType { get; set; }

        public string CoContact_Name { get; set; }

        public string CoContact_TypeID { get; set; }

        public string CoInterunit_Email { get; set; }

        public string CoInterunit_Fax { get; set; }

        public string CoInterunit_Name { get; set; }

        public string CoInterunit_Telphone { get; set; }

        public string CoInterunit_TypeID { get; set; }

        public int? Combox1 { get; set; }

        public string Combox1Name { get; set; }

        public int? Combox2 { get; set; }

        public string Combox2Name { get; set; }

        public string CreateDate { get; set; }

        public string CreatorName { get; set; }

        public string CreatorTypeID { get; set; }

        public DateTime? Date1 { get; set; }

        public DateTime? Date2 { get; set; }

        public string Department { get; set; }

        public string DepartmentName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// 去掉 HTML 的摘要、手机端描述、数据清洗完成（026 的报价数据访问层写入）
        /// </summary>
        public string ClearHtmlAbstract { get; set; }

        public string MobileDescription { get; set; }

        /// <summary>
        /// Unlike the flag with the same name on MyTaskSummaryInfo, DataCleaningOk is nullable
        /// here, so null, false and true are three distinct values.
        /// </summary>
        public bool? DataCleaningOk { get; set; }

        public string Field1 { get; set; }

        public string Field2 { get; set; }

        public string Field3 { get; set; }

        public int? Num1 { get; set; }

        public int? Num2 { get; set; }

        public int? Num3 { get; set; }

        public decimal? PriceAmount { get; set; }

        public DateTime? PriceDate { get; set; }

        public int? PriceStatus { get; set; }

        public string PriceStatusName { get; set; }

        public string Remark { get; set; }

        public string SerialNumber { get; set; }

        public SignMethodType? SignType { get; set; }

        public string Subject { get; set; }

        public string TypeID { get; set; }

        public DateTime? ModifyDate { get; set; }
    }
}
