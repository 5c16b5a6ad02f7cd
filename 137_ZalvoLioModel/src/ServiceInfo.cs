/*
 * Fills a service bill record from a DataRow. The row constructor reads every property declared
 * here except DynamicPropertys through one ISqlDbFieldReader, including IsOK and ModifyDate
 * declared after the constructors; the two-argument constructor runs it and then stores the custom
 * form dictionary. Unlike SalesTaskInfo it does not derive from EntityBase and declares
 * DynamicPropertys itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A service bill (服务单): customer and contact, request and response, executor, quality and result,
    /// fees and extra fields, with the custom form values in DynamicPropertys.
    /// </summary>
    [Serializable]
    public class ServiceInfo
    {
        public string Advise { get; set; }

        public int? Classification1 { get; set; }

        public int? Combox1 { get; set; }

        public int? Combox2 { get; set; }

        public string CreatorTypeID { get; set; }

        public DateTime? Date1 { get; set; }

        public DateTime? Date2 { get; set; }

        public string Department { get; set; }

        public string DepartmentName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Not read by the row constructor; only the two-argument constructor or a caller sets it,
        /// so it is null after the other constructors.
        /// </summary>
        public Dictionary<string, object> DynamicPropertys { get; set; }

        public string ExcutorName { get; set; }

        public string ExcutorTypeID { get; set; }

        /// <summary>
        /// FeeType and FeeName are read as two separate columns; nothing here derives one from the
        /// other.
        /// </summary>
        public int? FeeType { get; set; }

        public string FeeName { get; set; }

        public string Field1 { get; set; }

        public string Field2 { get; set; }

        public string Field3 { get; set; }

        public string Field4 { get; set; }

        public string Field5 { get; set; }

        public string InterunitAddress { get; set; }

        public string InterunitName { get; set; }

        public string InterunitTypeID { get; set; }

        public string LinkManDepartment { get; set; }

        public string LinkManMobilePhone { get; set; }

        public string LinkManName { get; set; }

        public string LinkManPhone { get; set; }

        public string LinkManTypeID { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Num1 to Num5 are nullable decimals, so an absent amount stays null, not 0m, and sums
        /// over them need a rule for null.
        /// </summary>
        public decimal? Num1 { get; set; }

        public decimal? Num2 { get; set; }

        public decimal? Num3 { get; set; }

        public decimal? Num4 { get; set; }

        public decimal? Num5 { get; set; }

        public int? Quality { get; set; }

        public string QualityName { get; set; }

        public string QuestionClassification { get; set; }

        public DateTime? RequestDate { get; set; }

        public int? RequestID { get; set; }

        public DateTime? ReserveTime { get; set; }

        public DateTime? ResponseDate { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// ServicePrice stays null rather than 0 when the column reads null.
        /// </summary>
        public decimal? ServicePrice { get; set; }

        public string ServiceResult { get; set; }

        /// <summary>
        /// ServiceState is kept as a string, not an enum, so its values are whatever text the
        /// column holds.
        /// </summary>
        public string ServiceState { get; set; }

        public string Style { get; set; }

        public string StyleName { get; set; }

        public string Subject { get; set; }

        public string TypeID { get; set; }

        public int? TypeService { get; set; }

        public int? Urgent { get; set; }

        /// <summary>
        /// WFInstanceTypeId and WorkFlowID are plain strings copied from the row; the class does
        /// not link them to any workflow object.
        /// </summary>
        public string WFInstanceTypeId { get; set; }

        public string WorkFlowID { get; set; }

        /// <summary>
        /// templateID is read from a column with this exact lower-case name.
        /// </summary>
        public int? templateID { get; set; }

        /// <summary>
        /// Leaves every property null, since all of them are reference or nullable types, for
        /// callers that fill the object themselves.
        /// </summary>
        public ServiceInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public ServiceInfo(DataRow row)
        {
            if (row != null)
            {
                // One reader serves all reads; each call names its column, and reference and
                // nullable results stay null where the reader returns null.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Advise = reader.ReadString("Advise");
                // Classification1, Combox1, Combox2, Quality, TypeService and Urgent are nullable
                // ints, so a null read stays null rather than 0.
                this.Classification1 = reader.ReadInt("Classification1");
                this.Combox1 = reader.ReadInt("Combox1");
                this.Combox2 = reader.ReadInt("Combox2");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                // Date1, Date2 and the request, reserve and response times are nullable, so no
                // MinValue substitute is made here, unlike SalesTargetInfo.
                this.Date1 = reader.ReadDateTime("Date1");
                this.Date2 = reader.ReadDateTime("Date2");
                this.Department = reader.ReadString("Department");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.Description = reader.ReadString("Description");
                this.ExcutorName = reader.ReadString("ExcutorName");
                this.ExcutorTypeID = reader.ReadString("ExcutorTypeID");
                this.FeeType = reader.ReadInt("FeeType");
                this.FeeName = reader.ReadString("FeeName");
                this.Field1 = reader.ReadString("Field1");
                this.Field2 = reader.ReadString("Field2");
                this.Field3 = reader.ReadString("Field3");
                this.Field4 = reader.ReadString("Field4");
                this.Field5 = reader.ReadString("Field5");
                this.InterunitAddress = reader.ReadString("InterunitAddress");
                this.InterunitName = reader.ReadString("InterunitName");
                this.InterunitTypeID = reader.ReadString("InterunitTypeID");
                this.LinkManDepartment = reader.ReadString("LinkManDepartment");
                this.LinkManMobilePhone = reader.ReadString("LinkManMobilePhone");
                // The contact's name, phones and department are copied as read, so later edits to
                // the source DataRow do not reach this object.
                this.LinkManName = reader.ReadString("LinkManName");
                this.LinkManPhone = reader.ReadString("LinkManPhone");
                this.LinkManTypeID = reader.ReadString("LinkManTypeID");
                this.Note = reader.ReadString("Note");
                this.Num1 = reader.ReadDecimal("Num1");
                this.Num2 = reader.ReadDecimal("Num2");
                this.Num3 = reader.ReadDecimal("Num3");
                this.Num4 = reader.ReadDecimal("Num4");
                this.Num5 = reader.ReadDecimal("Num5");
                this.Quality = reader.ReadInt("Quality");
                this.QualityName = reader.ReadString("QualityName");
                this.QuestionClassification = reader.ReadString("QuestionClassification");
                this.RequestDate = reader.ReadDateTime("RequestDate");
                this.RequestID = reader.ReadInt("RequestID");
                this.ReserveTime = reader.ReadDateTime("ReserveTime");
                this.ResponseDate = reader.ReadDateTime("ResponseDate");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.ServicePrice = reader.ReadDecimal("ServicePrice");
                this.ServiceResult = reader.ReadString("ServiceResult");
                this.ServiceState = reader.ReadString("ServiceState");
                this.Style = reader.ReadString("Style");
                this.StyleName = reader.ReadString("StyleName");
                this.Subject = reader.ReadString("Subject");
                this.TypeID = reader.ReadString("TypeID");
                this.TypeService = reader.ReadInt("TypeService");
                this.Urgent = reader.ReadInt("Urgent");
                this.WFInstanceTypeId = reader.ReadString("WFInstanceTypeId");
                this.WorkFlowID = reader.ReadString("WorkFlowID");
                this.templateID = reader.ReadInt("templateID");
                // IsOK and ModifyDate are declared after the constructors but read here with the
                // rest; IsOK is bool?, so null stays distinct from false.
                this.IsOK = reader.ReadBool("IsOK");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
            }
        }

        /// <summary>
        /// Same as the row constructor, and takes the custom form values of the record when the caller
        /// already has them (null when they are loaded afterwards).
        /// </summary>
        public ServiceInfo(DataRow row, Dictionary<string, object> dynamicPropertys)
            : this(row)
        {
            // Runs after this(row); the dictionary reference is stored as given, null included, so
            // later changes to it are visible through this object.
            this.DynamicPropertys = dynamicPropertys;
        }

        public bool? IsOK { get; set; }

        public DateTime? ModifyDate { get; set; }
    }
}
