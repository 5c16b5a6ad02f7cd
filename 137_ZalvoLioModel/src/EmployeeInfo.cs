/*
 * Carries one employee between the data layer and callers, built either in code or from a query
 * row. The row constructor opens a single field reader and copies almost every column into the
 * property of the same name. Strings, dates, bools and ints are all nullable here, so a missing or
 * DBNull column leaves null rather than false or 0. EmployeeObjectStyle is the exception: it is
 * parsed from text into the enum. A few properties are never read from the row, and the
 * two-argument constructor only delegates to the row one.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// An employee record (CRM_Employee): name and code, department, duty and contact data, personal and HR
    /// details, the extra fields Field1..Field25, and login facts (IsOp, Improvement).
    /// </summary>
    [Serializable]
    public class EmployeeInfo
    {
        public string Address { get; set; }

        public DateTime? Birthday { get; set; }

        public string Blood { get; set; }

        public string ChildBirthday { get; set; }

        public string CoCommodityTypeID { get; set; }

        public string CpRank { get; set; }

        public string CreatorTypeID { get; set; }

        public string Degree { get; set; }

        public string Department { get; set; }

        public string Description { get; set; }

        public string Duty { get; set; }

        public string DutyRank { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Neither constructor reads this, so it stays 0 unless a caller assigns it, since int is
        /// not nullable.
        /// </summary>
        public int EmployeeCount { get; set; }

        /// <summary>
        /// Set only by the Enum.TryParse of the EmployeeObjectStyle text column at the end of the
        /// row constructor; otherwise it holds the enum's zero value.
        /// </summary>
        public EmployeeObjectStyle EmployeeObjectStyle { get; set; }

        /// <summary>
        /// Read from its own column and kept apart from the parsed EmployeeObjectStyle; the
        /// constructor does not cross-check the two.
        /// </summary>
        public string EmployeeObjectStyleTypeID { get; set; }

        public string Fax { get; set; }

        /// <summary>
        /// Field1 to Field25 are declared and read below in string order (Field1, Field10 to
        /// Field19, Field2, Field20 and so on), each from its same-named column; adding one means
        /// adding both the property and its read line.
        /// </summary>
        public string Field1 { get; set; }

        public string Field10 { get; set; }

        public string Field11 { get; set; }

        public string Field12 { get; set; }

        public string Field13 { get; set; }

        public string Field14 { get; set; }

        public string Field15 { get; set; }

        public string Field16 { get; set; }

        public string Field17 { get; set; }

        public string Field18 { get; set; }

        public string Field19 { get; set; }

        public string Field2 { get; set; }

        public string Field20 { get; set; }

        public string Field21 { get; set; }

        public string Field22 { get; set; }

        public string Field23 { get; set; }

        public string Field24 { get; set; }

        public string Field25 { get; set; }

        public string Field3 { get; set; }

        public string Field4 { get; set; }

        public string Field5 { get; set; }

        public string Field6 { get; set; }

        public string Field7 { get; set; }

        public string Field8 { get; set; }

        public string Field9 { get; set; }

        public string FlRank { get; set; }

        public string FlType { get; set; }

        public string Gender { get; set; }

        public string Graduate { get; set; }

        public DateTime? GraduateDate { get; set; }

        public string IdentityNum { get; set; }

        public string Improvement { get; set; }

        public DateTime? InDate { get; set; }

        public string InstancyLink { get; set; }

        public string InstancyLinkTel { get; set; }

        public string InstancyRelation { get; set; }

        /// <summary>
        /// Unlike ContractInfo's bools, the flags here keep null when the column is missing or
        /// DBNull, so callers must tell null apart from false.
        /// </summary>
        public bool? IsActive { get; set; }

        public bool? IsBorn { get; set; }

        public bool? IsOp { get; set; }

        public bool? IsParty { get; set; }

        /// <summary>
        /// Despite the Is prefix, this is an int? read with ReadInt, not a bool.
        /// </summary>
        public int? IsSL { get; set; }

        public string LeaderTypeID { get; set; }

        public string Marry { get; set; }

        public string MobilePhone { get; set; }

        public string MostXueLi { get; set; }

        public string Name { get; set; }

        public string Nation { get; set; }

        public string ParentAddress { get; set; }

        public string ParentPostCode { get; set; }

        public string PostCode { get; set; }

        public string QqMsn { get; set; }

        public string ResidenceAddress { get; set; }

        public string ResidenceRank { get; set; }

        public string SerialNumber { get; set; }

        public int? ServiceClassification3 { get; set; }

        public string Speciality { get; set; }

        public int? Style { get; set; }

        public string Telephone { get; set; }

        public string TypeID { get; set; }

        public string WeiXiNumber { get; set; }

        public string WorkDescription { get; set; }

        /// <summary>
        /// The row constructor does not read this, nor does it use the lookup table of the second
        /// constructor, so it stays null until a caller sets it.
        /// </summary>
        public string WorkFllowPostIDString { get; set; }

        /// <summary>
        /// Stored as text and read with ReadString, not as a bool.
        /// </summary>
        public string isService { get; set; }

        /// <summary>
        /// Leaves every property at its default: null for nullable values, 0 for EmployeeCount and
        /// the zero value for EmployeeObjectStyle.
        /// </summary>
        public EmployeeInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public EmployeeInfo(DataRow row)
        {
            // A null row skips all reads, which gives the same state as the parameterless
            // constructor.
            if (row != null)
            {
                // The single reader is reused for every column below, and each call reads one
                // named column of this row.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Address = reader.ReadString("Address");
                // Birthday is a nullable DateTime, while ChildBirthday below is kept as text.
                this.Birthday = reader.ReadDateTime("Birthday");
                this.Blood = reader.ReadString("Blood");
                this.ChildBirthday = reader.ReadString("ChildBirthday");
                this.CoCommodityTypeID = reader.ReadString("CoCommodityTypeID");
                this.CpRank = reader.ReadString("CpRank");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Degree = reader.ReadString("Degree");
                this.Department = reader.ReadString("Department");
                this.Description = reader.ReadString("Description");
                this.Duty = reader.ReadString("Duty");
                this.DutyRank = reader.ReadString("DutyRank");
                this.Email = reader.ReadString("Email");
                this.EmployeeObjectStyleTypeID = reader.ReadString("EmployeeObjectStyleTypeID");
                this.Fax = reader.ReadString("Fax");
                // Example: a row whose Field10 column holds "A" sets Field10 to "A"; if the query
                // omitted Field10, the property is null.
                this.Field1 = reader.ReadString("Field1");
                this.Field10 = reader.ReadString("Field10");
                this.Field11 = reader.ReadString("Field11");
                this.Field12 = reader.ReadString("Field12");
                this.Field13 = reader.ReadString("Field13");
                this.Field14 = reader.ReadString("Field14");
                this.Field15 = reader.ReadString("Field15");
                this.Field16 = reader.ReadString("Field16");
                this.Field17 = reader.ReadString("Field17");
                this.Field18 = reader.ReadString("Field18");
                this.Field19 = reader.ReadString("Field19");
                this.Field2 = reader.ReadString("Field2");
                this.Field20 = reader.ReadString("Field20");
                this.Field21 = reader.ReadString("Field21");
                this.Field22 = reader.ReadString("Field22");
                this.Field23 = reader.ReadString("Field23");
                this.Field24 = reader.ReadString("Field24");
                this.Field25 = reader.ReadString("Field25");
                this.Field3 = reader.ReadString("Field3");
                this.Field4 = reader.ReadString("Field4");
                this.Field5 = reader.ReadString("Field5");
                this.Field6 = reader.ReadString("Field6");
                this.Field7 = reader.ReadString("Field7");
                this.Field8 = reader.ReadString("Field8");
                this.Field9 = reader.ReadString("Field9");
                this.FlRank = reader.ReadString("FlRank");
                this.FlType = reader.ReadString("FlType");
                this.Gender = reader.ReadString("Gender");
                this.Graduate = reader.ReadString("Graduate");
                // GraduateDate and InDate are nullable dates, so a DBNull column leaves null
                // rather than DateTime.MinValue.
                this.GraduateDate = reader.ReadDateTime("GraduateDate");
                this.IdentityNum = reader.ReadString("IdentityNum");
                this.Improvement = reader.ReadString("Improvement");
                this.InDate = reader.ReadDateTime("InDate");
                this.InstancyLink = reader.ReadString("InstancyLink");
                this.InstancyLinkTel = reader.ReadString("InstancyLinkTel");
                this.InstancyRelation = reader.ReadString("InstancyRelation");
                // ReadBool results are stored as they are, without ?? default, so DBNull stays
                // null.
                this.IsActive = reader.ReadBool("IsActive");
                this.IsBorn = reader.ReadBool("IsBorn");
                this.IsOp = reader.ReadBool("IsOp");
                this.IsParty = reader.ReadBool("IsParty");
                // IsSL, ServiceClassification3 and Style are nullable ints, so DBNull gives null,
                // not 0.
                this.IsSL = reader.ReadInt("IsSL");
                this.LeaderTypeID = reader.ReadString("LeaderTypeID");
                this.Marry = reader.ReadString("Marry");
                this.MobilePhone = reader.ReadString("MobilePhone");
                this.MostXueLi = reader.ReadString("MostXueLi");
                this.Name = reader.ReadString("Name");
                this.Nation = reader.ReadString("Nation");
                this.ParentAddress = reader.ReadString("ParentAddress");
                this.ParentPostCode = reader.ReadString("ParentPostCode");
                this.PostCode = reader.ReadString("PostCode");
                this.QqMsn = reader.ReadString("QqMsn");
                this.ResidenceAddress = reader.ReadString("ResidenceAddress");
                this.ResidenceRank = reader.ReadString("ResidenceRank");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.ServiceClassification3 = reader.ReadInt("ServiceClassification3");
                this.Speciality = reader.ReadString("Speciality");
                this.Style = reader.ReadInt("Style");
                this.Telephone = reader.ReadString("Telephone");
                // A missing TypeID column gives null like any other string here; nothing in the
                // constructor requires it.
                this.TypeID = reader.ReadString("TypeID");
                this.WeiXiNumber = reader.ReadString("WeiXiNumber");
                this.WorkDescription = reader.ReadString("WorkDescription");
                // isService is copied as text, so values such as true or 1 are not normalised
                // here.
                this.isService = reader.ReadString("isService");
                // An empty or unknown category is left at the default, internal staff, as LoginUserInfo does.
                EmployeeObjectStyle objectStyle;
                // This overload of TryParse matches case-sensitively: text equal to a member name
                // sets the property, while null, empty or differently cased text leaves it
                // untouched.
                if (Enum.TryParse(reader.ReadString("EmployeeObjectStyle"), out objectStyle))
                {
                    this.EmployeeObjectStyle = objectStyle;
                }
            }
        }

        /// <summary>
        /// Same as the row constructor. The second table is the lookup the list queries return beside the
        /// employee rows (workflow posts, user groups); none of the members read here comes from it.
        /// </summary>
        public EmployeeInfo(DataRow row, DataTable lookup)
            : this(row)
        {
        }
    }
}
