/*
 * Carries one contact record. The DataRow constructor copies each column into the property of the
 * same name: strings as the reader returns them, and ints and dates as nullables, so a missing
 * value stays null. The photo and attachment lists are never filled from the row and stay null
 * unless a caller sets them. Field1 to Field20, the five holiday dates and the integer flags are
 * copied with no conversion or check, so any meaning they hold is applied by the code that reads
 * the object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（LinkManInfo）
    /// </summary>
    [Serializable]
    public class LinkManInfo
    {
        /// <summary>
        /// Leaves every property null, lists included, so the caller must set each value it needs.
        /// </summary>
        public LinkManInfo()
        {
        }

        /// <summary>
        /// A null row gives the same empty object as the parameterless constructor. Each read below
        /// sets only its own property, so the order of the reads carries no meaning, and a new
        /// column can be added anywhere in the list.
        /// </summary>
        public LinkManInfo(DataRow dr)
        {
            if (dr != null)
            {
                // The reader wraps the row and turns each named column into a string or a nullable
                // value for the assignments below.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.Address = reader.ReadString("Address");
                // Dates stay nullable, so a contact without a birthday or holiday keeps null.
                // LinkLoginConfigInfo and LogInfo differ here: they turn a missing date into
                // DateTime.MinValue.
                this.BirthDay = reader.ReadDateTime("BirthDay");
                // BirthDayMonth is read from its own column and is not computed from BirthDay
                // here.
                this.BirthDayMonth = reader.ReadString("BirthDayMonth");
                this.Call = reader.ReadString("Call");
                // Classification1, DefaultLinkMan, Inactive, Notify and isSL are nullable ints, so
                // a row with no value gives null, which stays distinct from 0.
                this.Classification1 = reader.ReadInt("Classification1");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.DefaultLinkMan = reader.ReadInt("DefaultLinkMan");
                this.Department = reader.ReadString("Department");
                this.DepartmentTypeID = reader.ReadString("DepartmentTypeID");
                this.Description = reader.ReadString("Description");
                this.Fax = reader.ReadString("Fax");
                // Field1 to Field20 are plain string columns with one read per property. They are
                // listed in text order (Field1, Field10 to Field19, Field2, Field20, Field3 and so
                // on), but each read stands alone.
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
                this.Field3 = reader.ReadString("Field3");
                this.Field4 = reader.ReadString("Field4");
                this.Field5 = reader.ReadString("Field5");
                this.Field6 = reader.ReadString("Field6");
                this.Field7 = reader.ReadString("Field7");
                this.Field8 = reader.ReadString("Field8");
                this.Field9 = reader.ReadString("Field9");
                this.HomePhone = reader.ReadString("HomePhone");
                this.Hometown = reader.ReadString("Hometown");
                this.Inactive = reader.ReadInt("Inactive");
                // The string passed to the reader selects the column, so names such as Instrist,
                // MimiPhone and WeiXiNumber must keep this spelling even if a property is renamed.
                this.Instrist = reader.ReadString("Instrist");
                this.InterunitName = reader.ReadString("InterunitName");
                this.InterunitTypeID = reader.ReadString("InterunitTypeID");
                this.Job = reader.ReadString("Job");
                this.MailAddress = reader.ReadString("MailAddress");
                this.MimiPhone = reader.ReadString("MimiPhone");
                this.MobilePhone = reader.ReadString("MobilePhone");
                this.Name = reader.ReadString("Name");
                this.Notify = reader.ReadInt("Notify");
                this.OfficeEMail = reader.ReadString("OfficeEMail");
                this.OfficePhone = reader.ReadString("OfficePhone");
                this.PersonEMail = reader.ReadString("PersonEMail");
                this.PostalCode = reader.ReadString("PostalCode");
                this.QQNum = reader.ReadString("QQNum");
                // Sex holds the stored value and SexCnName a display name from its own column;
                // neither is derived from the other here.
                this.Sex = reader.ReadString("Sex");
                this.SexCnName = reader.ReadString("SexCnName");
                this.TypeID = reader.ReadString("TypeID");
                this.isSL = reader.ReadInt("isSL");
                this.Holiday1 = reader.ReadDateTime("Holiday1");
                this.Holiday2 = reader.ReadDateTime("Holiday2");
                this.Holiday3 = reader.ReadDateTime("Holiday3");
                this.Holiday4 = reader.ReadDateTime("Holiday4");
                this.Holiday5 = reader.ReadDateTime("Holiday5");
                // This is the last column read; HeadPicInfo and Annexs have no column and are left
                // null.
                this.WeiXiNumber = reader.ReadString("WeiXiNumber");
            }
        }

        public string Address { get; set; }

        public DateTime? BirthDay { get; set; }

        /// <summary>
        /// The five holiday dates are separate columns with no order or range check between them.
        /// </summary>
        public DateTime? Holiday1 { get; set; }

        public DateTime? Holiday2 { get; set; }

        public DateTime? Holiday3 { get; set; }

        public DateTime? Holiday4 { get; set; }

        public DateTime? Holiday5 { get; set; }

        public string WeiXiNumber { get; set; }

        public string BirthDayMonth { get; set; }

        public string Call { get; set; }

        public int? Classification1 { get; set; }

        public string CreatorTypeID { get; set; }

        public int? DefaultLinkMan { get; set; }

        public string Department { get; set; }

        public string DepartmentTypeID { get; set; }

        public string Description { get; set; }

        public string Fax { get; set; }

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

        public string Field3 { get; set; }

        public string Field4 { get; set; }

        public string Field5 { get; set; }

        public string Field6 { get; set; }

        public string Field7 { get; set; }

        public string Field8 { get; set; }

        public string Field9 { get; set; }

        public string HomePhone { get; set; }

        public string Hometown { get; set; }

        /// <summary>
        /// Inactive is an int rather than a bool, so any stored number is carried through as is.
        /// </summary>
        public int? Inactive { get; set; }

        public string Instrist { get; set; }

        public string InterunitName { get; set; }

        public string InterunitTypeID { get; set; }

        public string Job { get; set; }

        public string MailAddress { get; set; }

        public string MimiPhone { get; set; }

        public string MobilePhone { get; set; }

        public string Name { get; set; }

        public int? Notify { get; set; }

        public string OfficeEMail { get; set; }

        public string OfficePhone { get; set; }

        public string PersonEMail { get; set; }

        public string PostalCode { get; set; }

        public string QQNum { get; set; }

        public string Sex { get; set; }

        public string SexCnName { get; set; }

        public string TypeID { get; set; }

        /// <summary>
        /// 照片（移动端保存联系人时提交）
        /// </summary>
        public List<AnnexInfo> HeadPicInfo { get; set; }

        /// <summary>
        /// 附件（移动端保存联系人时提交）
        /// </summary>
        public List<AnnexInfo> Annexs { get; set; }

        /// <summary>
        /// Read from a column with the same lower-case name, isSL; null means the row held no
        /// value.
        /// </summary>
        public int? isSL { get; set; }
    }
}
