/*
 * Holds one customer record. The DataRow constructor does the work: it wraps the row in one
 * ISqlDbFieldReader and copies each column into the property of the same name. It then converts
 * the AuditStatus and InterunitSex ints into enums. The DataTable constructor picks the first row
 * and forwards to the two-argument constructor, which runs the row constructor first and then
 * stores the custom form values. DynamicPropertys and Annexs are never read from the row, and
 * InterunitSexCnName is computed from InterunitSex on each read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A customer (往来单位) record: name and code, classification, owners and departments, contact data,
    /// address and region, the main contact and the extra fields (Field1..Field35), with the custom form values
    /// in DynamicPropertys.
    /// </summary>
    [Serializable]
    public class InterunitInfo
    {
        /// <summary>
        /// Filled near the end of the row constructor from an int column, and only when that column
        /// has a value; otherwise it stays null. Any int is cast to CustomerAuditStatus as it
        /// stands.
        /// </summary>
        public CustomerAuditStatus? AuditStatus { get; set; }

        /// <summary>
        /// Classification1 to Classification5 are nullable ints, and the first four have separate
        /// name strings. Ids and names come from separate columns, so nothing here keeps a name in
        /// step with a changed id.
        /// </summary>
        public int? Classification1 { get; set; }

        public string Classification1Name { get; set; }

        public int? Classification2 { get; set; }

        public string Classification2Name { get; set; }

        public int? Classification3 { get; set; }

        public string Classification3Name { get; set; }

        public int? Classification4 { get; set; }

        public string Classification4Name { get; set; }

        public string Classification4Name_DESCRIPTION { get; set; }

        public int? Classification5 { get; set; }

        /// <summary>
        /// Kept as text because it is read with ReadString, so a caller that needs a number must
        /// parse it.
        /// </summary>
        public string ContactCount { get; set; }

        /// <summary>
        /// CreatorName and CreatorTypeID come from separate columns and are not checked against
        /// each other.
        /// </summary>
        public string CreatorName { get; set; }

        public string CreatorTypeID { get; set; }

        /// <summary>
        /// Dbl1 to Dbl4 are read with ReadDouble into double?, so a null column leaves them null.
        /// </summary>
        public double? Dbl1 { get; set; }

        public double? Dbl2 { get; set; }

        public double? Dbl3 { get; set; }

        public double? Dbl4 { get; set; }

        public string Department { get; set; }

        public string Department1 { get; set; }

        /// <summary>
        /// Each department column has a nullable Range int beside it, read from the column of the
        /// same name, e.g. Department2 with Department2Range.
        /// </summary>
        public int? Department1Range { get; set; }

        public string Department2 { get; set; }

        public int? Department2Range { get; set; }

        public string Department3 { get; set; }

        public int? Department3Range { get; set; }

        public string Department4 { get; set; }

        public int? Department4Range { get; set; }

        /// <summary>
        /// Read from its own column; nothing here derives it from Department.
        /// </summary>
        public string DepartmentName { get; set; }

        public int? DepartmentRange { get; set; }

        public string Description { get; set; }

        public string DrawState { get; set; }

        /// <summary>
        /// The row constructor never touches this. It holds only what the two- and three-argument
        /// constructors pass or a caller assigns, and it may be null.
        /// </summary>
        public Dictionary<string, object> DynamicPropertys { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// A string rather than a DateTime: it is read with ReadString, so any date parsing is left
        /// to the code that uses it.
        /// </summary>
        public string EndPublicPoolDate { get; set; }

        public string Fax { get; set; }

        /// <summary>
        /// Field1 to Field35 are declared and read in text order (Field1, Field10 ... Field19,
        /// Field2, Field20 ...). A new extra field needs both a property here and a matching read
        /// in the row constructor.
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

        public string Field26 { get; set; }

        public string Field27 { get; set; }

        public string Field28 { get; set; }

        public string Field29 { get; set; }

        public string Field3 { get; set; }

        public string Field30 { get; set; }

        public string Field31 { get; set; }

        public string Field32 { get; set; }

        public string Field33 { get; set; }

        public string Field34 { get; set; }

        public string Field35 { get; set; }

        public string Field4 { get; set; }

        public string Field5 { get; set; }

        public string Field6 { get; set; }

        public string Field7 { get; set; }

        public string Field8 { get; set; }

        public string Field9 { get; set; }

        public string FullAddress { get; set; }

        /// <summary>
        /// Holiday1 to Holiday5 are nullable dates read with ReadDateTime, and they are null when
        /// the reader gives null.
        /// </summary>
        public DateTime? Holiday1 { get; set; }

        public DateTime? Holiday2 { get; set; }

        public DateTime? Holiday3 { get; set; }

        public DateTime? Holiday4 { get; set; }

        public DateTime? Holiday5 { get; set; }

        /// <summary>
        /// Nullable, so a record built without a row, or from a row with a null ID column, has no
        /// id yet.
        /// </summary>
        public int? ID { get; set; }

        public DateTime? InterunitBirthday { get; set; }

        public string InterunitMobilePhone { get; set; }

        public string InterunitQQNum { get; set; }

        /// <summary>
        /// Set only from an int column after the HasValue check in the row constructor, so a null
        /// column leaves it null.
        /// </summary>
        public SexType? InterunitSex { get; set; }

        /// <summary>
        /// 性别的显示名称；未设性别时为空串
        /// </summary>
        public string InterunitSexCnName
        {
            // Has no backing field: each read converts the current InterunitSex, so the text
            // follows any later change to it.
            get { return InterunitSex.HasValue ? EnumNameConvert.GetNamedEnumItemDisplayName(InterunitSex.Value) : String.Empty; }
        }

        /// <summary>
        /// Stays bool?, so a null column keeps it null, unlike PersonCustomer, which falls back to
        /// false.
        /// </summary>
        public bool? IsAudit { get; set; }

        /// <summary>
        /// Latitude and Longitude are decimal? read with ReadDecimal. InterunitBaseInfo carries
        /// coordinates as float?, so copying between the two needs an explicit conversion.
        /// </summary>
        public decimal? Latitude { get; set; }

        /// <summary>
        /// LinkMan and the LinkMan-prefixed properties are flat copies of row columns, kept on this
        /// object only.
        /// </summary>
        public string LinkMan { get; set; }

        public string LinkManDepartment { get; set; }

        public string LinkManJob { get; set; }

        public string LinkManOfficePhone { get; set; }

        public string LinkManTel { get; set; }

        public string LinkManTypeId { get; set; }

        public decimal? Longitude { get; set; }

        public string ManagerName { get; set; }

        public string ManagerTypeID { get; set; }

        public string MobilePhone { get; set; }

        public string MobilePhone2 { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The only plain bool in the record. The row constructor maps a null column to false, so
        /// false here can also mean the column was empty.
        /// </summary>
        public bool PersonCustomer { get; set; }

        public int? Region1 { get; set; }

        public int? Region2 { get; set; }

        public int? Region3 { get; set; }

        public int? Region4 { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// Style and StyleName are read from separate columns; StyleName is not derived from Style
        /// here.
        /// </summary>
        public string Style { get; set; }

        public string StyleName { get; set; }

        public string Telephone { get; set; }

        public string TypeID { get; set; }

        public string UserTypeID1 { get; set; }

        public string UserTypeID2 { get; set; }

        public int? UsetempletID { get; set; }

        /// <summary>
        /// c1TypeID to c8TypeID are plain strings read from columns of the same names.
        /// </summary>
        public string c1TypeID { get; set; }

        public string c2TypeID { get; set; }

        public string c3TypeID { get; set; }

        public string c4TypeID { get; set; }

        public string c5TypeID { get; set; }

        public string c6TypeID { get; set; }

        public string c7TypeID { get; set; }

        public string c8TypeID { get; set; }

        /// <summary>
        /// Leaves every reference and nullable property null and PersonCustomer false;
        /// DynamicPropertys and Annexs are not created.
        /// </summary>
        public InterunitInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public InterunitInfo(DataRow row)
        {
            if (row != null)
            {
                // One reader serves every column read below.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // Each nullable property takes the reader's result as it is, so nothing here turns
                // an empty column into a default value.
                this.Classification1 = reader.ReadInt("Classification1");
                this.Classification1Name = reader.ReadString("Classification1Name");
                this.Classification2 = reader.ReadInt("Classification2");
                this.Classification2Name = reader.ReadString("Classification2Name");
                this.Classification3 = reader.ReadInt("Classification3");
                this.Classification3Name = reader.ReadString("Classification3Name");
                this.Classification4 = reader.ReadInt("Classification4");
                this.Classification4Name = reader.ReadString("Classification4Name");
                this.Classification4Name_DESCRIPTION = reader.ReadString("Classification4Name_DESCRIPTION");
                this.Classification5 = reader.ReadInt("Classification5");
                this.ContactCount = reader.ReadString("ContactCount");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Dbl1 = reader.ReadDouble("Dbl1");
                this.Dbl2 = reader.ReadDouble("Dbl2");
                this.Dbl3 = reader.ReadDouble("Dbl3");
                this.Dbl4 = reader.ReadDouble("Dbl4");
                this.Department = reader.ReadString("Department");
                this.Department1 = reader.ReadString("Department1");
                this.Department1Range = reader.ReadInt("Department1Range");
                this.Department2 = reader.ReadString("Department2");
                this.Department2Range = reader.ReadInt("Department2Range");
                this.Department3 = reader.ReadString("Department3");
                this.Department3Range = reader.ReadInt("Department3Range");
                this.Department4 = reader.ReadString("Department4");
                this.Department4Range = reader.ReadInt("Department4Range");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.DepartmentRange = reader.ReadInt("DepartmentRange");
                this.Description = reader.ReadString("Description");
                this.DrawState = reader.ReadString("DrawState");
                this.Email = reader.ReadString("Email");
                this.EndPublicPoolDate = reader.ReadString("EndPublicPoolDate");
                this.Fax = reader.ReadString("Fax");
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
                this.Field26 = reader.ReadString("Field26");
                this.Field27 = reader.ReadString("Field27");
                this.Field28 = reader.ReadString("Field28");
                this.Field29 = reader.ReadString("Field29");
                this.Field3 = reader.ReadString("Field3");
                this.Field30 = reader.ReadString("Field30");
                this.Field31 = reader.ReadString("Field31");
                this.Field32 = reader.ReadString("Field32");
                this.Field33 = reader.ReadString("Field33");
                this.Field34 = reader.ReadString("Field34");
                this.Field35 = reader.ReadString("Field35");
                this.Field4 = reader.ReadString("Field4");
                this.Field5 = reader.ReadString("Field5");
                this.Field6 = reader.ReadString("Field6");
                this.Field7 = reader.ReadString("Field7");
                this.Field8 = reader.ReadString("Field8");
                this.Field9 = reader.ReadString("Field9");
                this.FullAddress = reader.ReadString("FullAddress");
                this.Holiday1 = reader.ReadDateTime("Holiday1");
                this.Holiday2 = reader.ReadDateTime("Holiday2");
                this.Holiday3 = reader.ReadDateTime("Holiday3");
                this.Holiday4 = reader.ReadDateTime("Holiday4");
                this.Holiday5 = reader.ReadDateTime("Holiday5");
                // ID is read in the alphabetical run rather than first; the order does not matter
                // because each read is independent of the others.
                this.ID = reader.ReadInt("ID");
                this.InterunitBirthday = reader.ReadDateTime("InterunitBirthday");
                this.InterunitMobilePhone = reader.ReadString("InterunitMobilePhone");
                this.InterunitQQNum = reader.ReadString("InterunitQQNum");
                this.IsAudit = reader.ReadBool("IsAudit");
                this.Latitude = reader.ReadDecimal("Latitude");
                this.LinkMan = reader.ReadString("LinkMan");
                this.LinkManDepartment = reader.ReadString("LinkManDepartment");
                this.LinkManJob = reader.ReadString("LinkManJob");
                this.LinkManOfficePhone = reader.ReadString("LinkManOfficePhone");
                this.LinkManTel = reader.ReadString("LinkManTel");
                this.LinkManTypeId = reader.ReadString("LinkManTypeId");
                this.Longitude = reader.ReadDecimal("Longitude");
                this.ManagerName = reader.ReadString("ManagerName");
                this.ManagerTypeID = reader.ReadString("ManagerTypeID");
                this.MobilePhone = reader.ReadString("MobilePhone");
                this.MobilePhone2 = reader.ReadString("MobilePhone2");
                this.Name = reader.ReadString("Name");
                // ReadBool gives a bool?, and ?? default(bool) turns a null result into false
                // because PersonCustomer cannot hold null.
                this.PersonCustomer = reader.ReadBool("PersonCustomer") ?? default(bool);
                this.Region1 = reader.ReadInt("Region1");
                this.Region2 = reader.ReadInt("Region2");
                this.Region3 = reader.ReadInt("Region3");
                this.Region4 = reader.ReadInt("Region4");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.Style = reader.ReadString("Style");
                this.StyleName = reader.ReadString("StyleName");
                this.Telephone = reader.ReadString("Telephone");
                this.TypeID = reader.ReadString("TypeID");
                this.UserTypeID1 = reader.ReadString("UserTypeID1");
                this.UserTypeID2 = reader.ReadString("UserTypeID2");
                this.UsetempletID = reader.ReadInt("UsetempletID");
                this.c1TypeID = reader.ReadString("c1TypeID");
                this.c2TypeID = reader.ReadString("c2TypeID");
                this.c3TypeID = reader.ReadString("c3TypeID");
                this.c4TypeID = reader.ReadString("c4TypeID");
                this.c5TypeID = reader.ReadString("c5TypeID");
                this.c6TypeID = reader.ReadString("c6TypeID");
                this.c7TypeID = reader.ReadString("c7TypeID");
                this.c8TypeID = reader.ReadString("c8TypeID");
                // Read into a local first, so the cast runs only when a value is present. For
                // example, 2 becomes (CustomerAuditStatus)2 even if the enum has no member for 2,
                // and null keeps AuditStatus null.
                int? auditStatus = reader.ReadInt("AuditStatus");
                if (auditStatus.HasValue)
                {
                    this.AuditStatus = (CustomerAuditStatus)auditStatus.Value;
                }
                // Same pattern as AuditStatus: the cast to SexType runs only on a value, and
                // InterunitSexCnName then shows that value's display name.
                int? interunitSex = reader.ReadInt("InterunitSex");
                if (interunitSex.HasValue)
                {
                    this.InterunitSex = (SexType)interunitSex.Value;
                }
            }
        }

        /// <summary>
        /// Same as the row constructor, and takes the custom form values of the record when the caller
        /// already has them (null when they are loaded afterwards).
        /// </summary>
        public InterunitInfo(DataRow row, Dictionary<string, object> dynamicPropertys)
            : this(row)
        {
            // Assigned after the chained row constructor has run, so the dictionary is kept as
            // passed, even when the row was null or empty.
            this.DynamicPropertys = dynamicPropertys;
        }

        /// <summary>
        /// Reads the first row of the table; an empty table gives an empty customer.
        /// </summary>
        public InterunitInfo(DataTable table, Dictionary<string, object> dynamicPropertys)
            : this(table != null && table.Rows.Count > 0 ? table.Rows[0] : null, dynamicPropertys)
        {
        }

        /// <summary>
        /// Attachments posted with a new customer (the mobile save adds them after the customer is
        /// created); null when there are none.
        /// </summary>
        public List<AnnexInfo> Annexs { get; set; }
    }
}
