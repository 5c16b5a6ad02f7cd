/*
 * Holds the common schedule data: creator, subject, ID, begin, end and create dates, plus display
 * and status members. The DataRow constructor reads only seven of them; the rest, such as
 * ClearHtmlAbstract, Annexs, ReadCount and Status, keep their defaults until a caller sets them.
 * ScheduleDetailInfo extends it and runs this constructor first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 日程基本信息
    /// </summary>
    [Serializable]
    public class ScheduleBaseInfo
    {
        public ScheduleBaseInfo()
        {
        }

        public ScheduleBaseInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Subject = reader.ReadString("Subject");
                this.TypeID = reader.ReadString("TypeID");
                this.BeginDate = reader.ReadDateTime("BeginDate");
                this.EndDate = reader.ReadDateTime("EndDate");
                this.CreateDate = reader.ReadDateTime("CreateDate");
            }
        }

        public string CreatorName { get; set; }

        public string CreatorTypeID { get; set; }

        public string Subject { get; set; }

        public string TypeID { get; set; }

        public string ClearHtmlAbstract { get; set; }

        public string MobileDescription { get; set; }

        public bool? DataCleaningOk { get; set; }

        public bool IsRoutineWork { get; set; }

        public DateTime? BeginRemindDate { get; set; }

        public string HeadPicture { get; set; }

        /// <summary>
        /// Annexs is not created here, so it is null until assigned and must be checked before
        /// enumerating.
        /// </summary>
        public List<AnnexInfo> Annexs { get; set; }

        public int ReadCount { get; set; }

        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// Status is a non-nullable enum that the row constructor never sets, so it holds the
        /// enum's zero value until assigned.
        /// </summary>
        public TaskCompleteStateType Status { get; set; }
    }
}
