/*
 * Holds one task summary row. The row constructor fills the content, flag, task type ID and the
 * two CRM dates. ID, SummaryForm, the cleaned abstract, the mobile description and the cleaning
 * flag are never read from the row and stay at their defaults until a caller sets them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（MyTaskSummaryInfo）
    /// </summary>
    [Serializable]
    public class MyTaskSummaryInfo
    {
        public MyTaskSummaryInfo()
        {
        }

        /// <summary>
        /// A null row gives the same empty object as the parameterless constructor.
        /// </summary>
        public MyTaskSummaryInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.Content = reader.ReadString("Content");
                // The nullable cast keeps a null Flag null, and turns any other integer into a
                // TaskType even if no member has that value.
                this.Flag = (TaskType?)reader.ReadInt("Flag");
                this.TaskTypeID = reader.ReadString("TaskTypeID");
                this.CrmCreateDate = reader.ReadDateTime("CrmCreateDate");
                this.CrmModifyDate = reader.ReadDateTime("CrmModifyDate");
            }
        }

        public string Content { get; set; }

        public DateTime? CrmCreateDate { get; set; }

        public DateTime? CrmModifyDate { get; set; }

        public TaskType? Flag { get; set; }

        public string TaskTypeID { get; set; }

        public int ID { get; set; }

        public int SummaryForm { get; set; }

        public string ClearHtmlAbstract { get; set; }

        public string MobileDescription { get; set; }

        public bool DataCleaningOk { get; set; }
    }
}
