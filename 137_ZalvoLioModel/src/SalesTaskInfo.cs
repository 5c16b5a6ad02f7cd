/*
 * Fills a sales opportunity record from a DataRow. The row constructor reads every property
 * declared here except four through one ISqlDbFieldReader and maps the RecordCheckStatus text to
 * CheckStateType; the two-argument constructor runs it first, then attaches the custom form
 * dictionary to DynamicPropertys, inherited through EntityBase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A sales opportunity (销售机会/跟单): customer and contact, owner and helpers, stage and state, expected sum
    /// and dates, with the custom form values in DynamicPropertys.
    /// </summary>
    [Serializable]
    public class SalesTaskInfo : EntityBase
    {
        /// <summary>
        /// Not read by the row constructor; like DeletedAnnexLst, AllowCheck and AllowSign it stays
        /// at its default (null or false) until a caller sets it.
        /// </summary>
        public string AddAnnexLst { get; set; }

        public bool AllowCheck { get; set; }

        public bool AllowSign { get; set; }

        public string Assistor1TypeID { get; set; }

        public string Assistor2TypeID { get; set; }

        public int CheckRecordID { get; set; }

        public int? Classification1 { get; set; }

        public string Classification1Name { get; set; }

        public DateTime? CompleteDate { get; set; }

        public DateTime? CreateDate { get; set; }

        public string CreatorName { get; set; }

        public string CreatorTypeID { get; set; }

        public string DeletedAnnexLst { get; set; }

        public string Department { get; set; }

        public string DepartmentName { get; set; }

        public int? DepartmentRange { get; set; }

        public string Description { get; set; }

        public string ExcutorName { get; set; }

        public string ExcutorTypeID { get; set; }

        public string Field1 { get; set; }

        public string Field2 { get; set; }

        public string Field3 { get; set; }

        public string Field4 { get; set; }

        public string Field5 { get; set; }

        public string InterunitName { get; set; }

        public string InterunitTypeID { get; set; }

        public decimal? LastMoney { get; set; }

        public string LinkManTypeID { get; set; }

        public DateTime? ModifyDate { get; set; }

        public string ModifyTypeID { get; set; }

        public DateTime? PlanEndTime { get; set; }

        public CheckStateType? RecordCheckStatus { get; set; }

        /// <summary>
        /// SalesTaskStatus defines 12 for this value as FailFinished.
        /// </summary>
        public int? StatusID { get; set; }

        public string StatusName { get; set; }

        public string Style { get; set; }

        public string StyleName { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// Sum and LastMoney stay null rather than 0 when the reader returns null, so totals over
        /// them need an explicit rule for null.
        /// </summary>
        public decimal? Sum { get; set; }

        public string TypeID { get; set; }

        /// <summary>
        /// Leaves every property declared here at its default, for callers that fill the object
        /// themselves.
        /// </summary>
        public SalesTaskInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public SalesTaskInfo(DataRow row)
        {
            if (row != null)
            {
                // One reader wraps the row for all reads below; each call names its column, and
                // the nullable results decide which properties may stay null.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Assistor1TypeID = reader.ReadString("Assistor1TypeID");
                this.Assistor2TypeID = reader.ReadString("Assistor2TypeID");
                // ReadInt yields int?, and ?? default(int) turns null into 0, so a stored 0 cannot
                // be told apart from a missing check record ID.
                this.CheckRecordID = reader.ReadInt("CheckRecordID") ?? default(int);
                this.Classification1 = reader.ReadInt("Classification1");
                this.Classification1Name = reader.ReadString("Classification1Name");
                this.CompleteDate = reader.ReadDateTime("CompleteDate");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Department = reader.ReadString("Department");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.DepartmentRange = reader.ReadInt("DepartmentRange");
                this.Description = reader.ReadString("Description");
                this.ExcutorName = reader.ReadString("ExcutorName");
                this.ExcutorTypeID = reader.ReadString("ExcutorTypeID");
                this.Field1 = reader.ReadString("Field1");
                this.Field2 = reader.ReadString("Field2");
                this.Field3 = reader.ReadString("Field3");
                this.Field4 = reader.ReadString("Field4");
                this.Field5 = reader.ReadString("Field5");
                this.InterunitName = reader.ReadString("InterunitName");
                this.InterunitTypeID = reader.ReadString("InterunitTypeID");
                this.LastMoney = reader.ReadDecimal("LastMoney");
                this.LinkManTypeID = reader.ReadString("LinkManTypeID");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
                this.ModifyTypeID = reader.ReadString("ModifyTypeID");
                this.PlanEndTime = reader.ReadDateTime("PlanEndTime");
                this.StatusID = reader.ReadInt("StatusID");
                this.StatusName = reader.ReadString("StatusName");
                this.Style = reader.ReadString("Style");
                this.StyleName = reader.ReadString("StyleName");
                this.Subject = reader.ReadString("Subject");
                this.Sum = reader.ReadDecimal("Sum");
                this.TypeID = reader.ReadString("TypeID");
                // The check state of the latest sales record is stored as its English name (CheckStateTypeDBMap).
                string recordCheckStatus = reader.ReadString("RecordCheckStatus");
                // Blank or whitespace text skips the mapping, so RecordCheckStatus stays null; for
                // example "  " leaves it null without calling FromDBString2.
                if (!string.IsNullOrWhiteSpace(recordCheckStatus))
                {
                    // FromDBString2 returns a nullable CheckStateType that is assigned as is, so
                    // RecordCheckStatus can also end null for non-blank text when the map yields
                    // null.
                    this.RecordCheckStatus = CheckStateTypeDBMap.FromDBString2(recordCheckStatus);
                }
            }
        }

        /// <summary>
        /// Same as the row constructor, and takes the custom form values of the record when the caller
        /// already has them (null when they are loaded afterwards).
        /// </summary>
        public SalesTaskInfo(DataRow row, Dictionary<string, object> dynamicPropertys)
            : this(row)
        {
            // Runs after this(row) has read every column; the reference is stored as given, null
            // included, so later changes to the caller's dictionary show through this object.
            this.DynamicPropertys = dynamicPropertys;
        }
    }
}
