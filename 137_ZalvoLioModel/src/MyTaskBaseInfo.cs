using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Common part of a task (day, week, month ... plan or summary): who made it and for whom, its kind
    /// (Flag), state, form settings and the date it is for.
    /// </summary>
    [Serializable]
    public class MyTaskBaseInfo
    {
        public CheckStateType? CheckStatus { get; set; }

        public int? ContentForm { get; set; }

        public int? Contentlen { get; set; }

        public string CreatorName { get; set; }

        public string CreatorTypeID { get; set; }

        public string Department { get; set; }

        public string DepartmentName { get; set; }

        public string ExcutorTypeID { get; set; }

        public string ExcutorName { get; set; }

        public TaskDelegationType? DelegationType { get; set; }

        public TaskType? Flag { get; set; }

        public decimal? KPIScore { get; set; }

        public DateTime? ModifyDate { get; set; }

        public TaskCompleteStateType? Status { get; set; }

        public int? Style { get; set; }

        public string Subject { get; set; }

        public int? SummeryForm { get; set; }

        public DateTime? TargetDate { get; set; }

        public string TaskSetSchemeID { get; set; }

        public string TypeID { get; set; }

        public DateTime? ViewTime { get; set; }

        public string Viewpeople { get; set; }

        public MyTaskBaseInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public MyTaskBaseInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ContentForm = reader.ReadInt("ContentForm");
                this.Contentlen = reader.ReadInt("Contentlen");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Department = reader.ReadString("Department");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.ExcutorTypeID = reader.ReadString("ExcutorTypeID");
                this.ExcutorName = reader.ReadString("ExcutorName");
                this.DelegationType = (TaskDelegationType?)reader.ReadInt("DelegationType");
                this.KPIScore = reader.ReadDecimal("KPIScore");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
                this.Style = reader.ReadInt("Style");
                this.Subject = reader.ReadString("Subject");
                this.SummeryForm = reader.ReadInt("SummeryForm");
                this.TargetDate = reader.ReadDateTime("TargetDate");
                this.TaskSetSchemeID = reader.ReadString("TaskSetSchemeID");
                this.TypeID = reader.ReadString("TypeID");
                this.ViewTime = reader.ReadDateTime("ViewTime");
                this.Viewpeople = reader.ReadString("Viewpeople");
                int? flag = reader.ReadInt("Flag");
                if (flag.HasValue)
                {
                    this.Flag = (TaskType)flag.Value;
                }
                int? status = reader.ReadInt("Status");
                if (status.HasValue)
                {
                    this.Status = (TaskCompleteStateType)status.Value;
                }
                // The check state is stored as its English name (CheckStateTypeDBMap); an unknown name gives null.
                string checkStatus = reader.ReadString("CheckStatus");
                if (!string.IsNullOrWhiteSpace(checkStatus))
                {
                    this.CheckStatus = CheckStateTypeDBMap.FromDBString2(checkStatus);
                }
            }
        }
    }
}
