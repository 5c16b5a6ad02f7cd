/*
 * Carries one contract between the data layer and callers, built either in code or from a query
 * row. The row constructor opens one field reader on the row and copies most columns into
 * same-named properties. Nullable properties take null for a missing or DBNull column, while the
 * non-nullable ones fall back through ?? to false or 0. The three sign-off values come instead
 * from text columns decoded by their DBMap helpers, and the two collections are left for the
 * caller to fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A contract: subject and code, customer, signing, amount and dates, execution and check state,
    /// sign-off settings, the expiry reminder and extra fields, with the custom form values in
    /// DynamicPropertys and the planned collection dates in GatherDateList.
    /// </summary>
    [Serializable]
    public class ContractInfo
    {
        /// <summary>
        /// Read from its own Amount column, separately from ContractMoney; the row constructor does
        /// not derive either one from the other.
        /// </summary>
        public decimal? Amount { get; set; }

        public string Append1 { get; set; }

        public string Append2 { get; set; }

        /// <summary>
        /// Filled only when the CheckStatus column holds non-blank text, which
        /// CheckStateTypeDBMap.FromDBString2 converts; blank, whitespace-only or missing text
        /// leaves it null.
        /// </summary>
        public CheckStateType? CheckStatus { get; set; }

        /// <summary>
        /// Comes from the OrderOfSign column, not from a column named CheckType; whitespace-only
        /// text counts as absent and leaves it null.
        /// </summary>
        public CheckMethodType? CheckType { get; set; }

        public int? ClassID { get; set; }

        public string ClassName { get; set; }

        public string ClearHtmlAbstract { get; set; }

        public string CoInterunit_Name { get; set; }

        public string CoInterunit_TypeID { get; set; }

        public int? Combox1 { get; set; }

        public string Combox1Name { get; set; }

        public int? Combox2 { get; set; }

        public string Combox2Name { get; set; }

        public decimal? ContractMoney { get; set; }

        public DateTime? CreateDate { get; set; }

        public string CreatorName { get; set; }

        public string CreatorTypeID { get; set; }

        public int? DataCleaningOk { get; set; }

        public DateTime? Date1 { get; set; }

        public DateTime? Date2 { get; set; }

        public string Department { get; set; }

        public string DepartmentName { get; set; }

        /// <summary>
        /// The row constructor does not set this, so it stays null until a caller assigns a
        /// dictionary; code that adds entries must create it first.
        /// </summary>
        public Dictionary<string, object> DynamicPropertys { get; set; }

        public int? ExecuteStatus { get; set; }

        public string Field1 { get; set; }

        public string Field2 { get; set; }

        public string Field3 { get; set; }

        public string Field4 { get; set; }

        public string Field5 { get; set; }

        /// <summary>
        /// The row constructor does not set this either, so it is null until a caller builds the
        /// list, for example from ContractGatherDateInfo objects made from their own rows.
        /// </summary>
        public List<ContractGatherDateInfo> GatherDateList { get; set; }

        /// <summary>
        /// Non-nullable, so a missing or DBNull column yields false through the ?? default in the
        /// constructor; false can therefore mean either off or unknown.
        /// </summary>
        public bool IsNullityRemind { get; set; }

        public string MobileDescription { get; set; }

        public int? MobilePostData { get; set; }

        public DateTime? ModifyDate { get; set; }

        public DateTime? NullityDate { get; set; }

        /// <summary>
        /// The numbered properties are declared and read in string order, so Num10 to Num13 sit
        /// between Num1 and Num2; each one reads its same-named column.
        /// </summary>
        public decimal? Num1 { get; set; }

        public decimal? Num10 { get; set; }

        public decimal? Num11 { get; set; }

        public decimal? Num12 { get; set; }

        public decimal? Num13 { get; set; }

        public decimal? Num2 { get; set; }

        public decimal? Num3 { get; set; }

        public decimal? Num4 { get; set; }

        public decimal? Num5 { get; set; }

        public decimal? Num6 { get; set; }

        public decimal? Num7 { get; set; }

        public decimal? Num8 { get; set; }

        public decimal? Num9 { get; set; }

        /// <summary>
        /// Non-nullable, so a missing or DBNull column gives 0 days rather than null.
        /// </summary>
        public int PresetRemindDay { get; set; }

        public string SerialNumber { get; set; }

        public DateTime? SignDate { get; set; }

        public string SignEmployeeID { get; set; }

        public string SignEmployeeName { get; set; }

        /// <summary>
        /// Decoded from the WayOfSendMessage text column by SignMethodTypeDBMap.FromDBString2;
        /// stays null when that text is blank.
        /// </summary>
        public SignMethodType? SignType { get; set; }

        public string Subject { get; set; }

        public int? TemplateID { get; set; }

        public string TypeID { get; set; }

        /// <summary>
        /// Like IsNullityRemind, this becomes false when the column is absent or DBNull.
        /// </summary>
        public bool UseOfficeControl { get; set; }

        public ContractInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public ContractInfo(DataRow row)
        {
            // A null row skips all reading, which gives the same object as the parameterless
            // constructor.
            if (row != null)
            {
                // This one reader serves every column below, and each Read call takes one named
                // column of this row.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Amount = reader.ReadDecimal("Amount");
                this.Append1 = reader.ReadString("Append1");
                this.Append2 = reader.ReadString("Append2");
                this.ClassID = reader.ReadInt("ClassID");
                this.ClassName = reader.ReadString("ClassName");
                this.ClearHtmlAbstract = reader.ReadString("ClearHtmlAbstract");
                this.CoInterunit_Name = reader.ReadString("CoInterunit_Name");
                this.CoInterunit_TypeID = reader.ReadString("CoInterunit_TypeID");
                this.Combox1 = reader.ReadInt("Combox1");
                this.Combox1Name = reader.ReadString("Combox1Name");
                this.Combox2 = reader.ReadInt("Combox2");
                this.Combox2Name = reader.ReadString("Combox2Name");
                this.ContractMoney = reader.ReadDecimal("ContractMoney");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.DataCleaningOk = reader.ReadInt("DataCleaningOk");
                this.Date1 = reader.ReadDateTime("Date1");
                this.Date2 = reader.ReadDateTime("Date2");
                this.Department = reader.ReadString("Department");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.ExecuteStatus = reader.ReadInt("ExecuteStatus");
                this.Field1 = reader.ReadString("Field1");
                this.Field2 = reader.ReadString("Field2");
                this.Field3 = reader.ReadString("Field3");
                this.Field4 = reader.ReadString("Field4");
                this.Field5 = reader.ReadString("Field5");
                // ReadBool returns a nullable value, and ?? default(bool) turns null into false
                // for this non-nullable property.
                this.IsNullityRemind = reader.ReadBool("IsNullityRemind") ?? default(bool);
                this.MobileDescription = reader.ReadString("MobileDescription");
                this.MobilePostData = reader.ReadInt("MobilePostData");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
                this.NullityDate = reader.ReadDateTime("NullityDate");
                this.Num1 = reader.ReadDecimal("Num1");
                this.Num10 = reader.ReadDecimal("Num10");
                this.Num11 = reader.ReadDecimal("Num11");
                this.Num12 = reader.ReadDecimal("Num12");
                this.Num13 = reader.ReadDecimal("Num13");
                this.Num2 = reader.ReadDecimal("Num2");
                this.Num3 = reader.ReadDecimal("Num3");
                this.Num4 = reader.ReadDecimal("Num4");
                this.Num5 = reader.ReadDecimal("Num5");
                this.Num6 = reader.ReadDecimal("Num6");
                this.Num7 = reader.ReadDecimal("Num7");
                this.Num8 = reader.ReadDecimal("Num8");
                this.Num9 = reader.ReadDecimal("Num9");
                // For example, a DBNull PresetRemindDay gives null from ReadInt and then 0 here.
                this.PresetRemindDay = reader.ReadInt("PresetRemindDay") ?? default(int);
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.SignDate = reader.ReadDateTime("SignDate");
                this.SignEmployeeID = reader.ReadString("SignEmployeeID");
                this.SignEmployeeName = reader.ReadString("SignEmployeeName");
                this.Subject = reader.ReadString("Subject");
                this.TemplateID = reader.ReadInt("TemplateID");
                this.TypeID = reader.ReadString("TypeID");
                this.UseOfficeControl = reader.ReadBool("UseOfficeControl") ?? default(bool);
                // The sign-off settings and state are stored in their DBMap text forms, like an activity's.
                string checkType = reader.ReadString("OrderOfSign");
                // IsNullOrWhiteSpace guards the conversion, so text made only of spaces never
                // reaches FromDBString2 and CheckType stays null.
                if (!string.IsNullOrWhiteSpace(checkType))
                {
                    this.CheckType = CheckMethodTypeDBMap.FromDBString2(checkType);
                }
                string signType = reader.ReadString("WayOfSendMessage");
                if (!string.IsNullOrWhiteSpace(signType))
                {
                    this.SignType = SignMethodTypeDBMap.FromDBString2(signType);
                }
                string checkStatus = reader.ReadString("CheckStatus");
                if (!string.IsNullOrWhiteSpace(checkStatus))
                {
                    this.CheckStatus = CheckStateTypeDBMap.FromDBString2(checkStatus);
                }
            }
        }
    }
}
