/*
 * Extends ScheduleBaseInfo with the full schedule: content and result, reminder flags and times,
 * cycle settings, executor, planned and actual end, coordinates and form settings. Its row
 * constructor first runs the base one, then reads its own columns from the same row with a second
 * reader. It redeclares BeginDate, EndDate, CreateDate, BeginRemindDate and Status, hiding the
 * base members of those names, so the value seen depends on whether the object is used as
 * ScheduleDetailInfo or as ScheduleBaseInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 日程详细信息（在基本信息之上）
    /// </summary>
    [Serializable]
    public class ScheduleDetailInfo : ScheduleBaseInfo
    {
        public ScheduleDetailInfo()
        {
        }

        public ScheduleDetailInfo(DataRow dr)
            : base(dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.ActualEndTime = reader.ReadDateTime("ActualEndTime");
                // BeginDate, EndDate and CreateDate are read again because these names now refer
                // to this class's own properties; the base constructor filled the hidden base
                // copies from the same columns, so both copies match after construction.
                this.BeginDate = reader.ReadDateTime("BeginDate");
                // A null read becomes DateTime.MinValue, so this BeginRemindDate is never null
                // after a non-null row, while the base copy, which the base constructor does not
                // read, stays null.
                this.BeginRemindDate = reader.ReadDateTime("BeginRemindDate") ?? DateTime.MinValue;
                this.Content = reader.ReadString("Content");
                this.CruciformStatus = reader.ReadString("CruciformStatus");
                this.CycleDay = reader.ReadInt("CycleDay");
                this.CycleTime = reader.ReadDateTime("CycleTime");
                this.DBCycle = reader.ReadString("DBCycle");
                this.DBHaveSendRemind = reader.ReadString("DBHaveSendRemind");
                // DBIsRemind, DBIsRemindToMobile, DBHaveSendRemind and DBCycle keep the raw column
                // text, read apart from the bool? IsRemind, IsRemindToMobile and HaveSendAlert
                // flags below, and nothing here keeps the pairs in step.
                this.DBIsRemind = reader.ReadString("DBIsRemind");
                this.DBIsRemindToMobile = reader.ReadString("DBIsRemindToMobile");
                this.EndDate = reader.ReadDateTime("EndDate");
                this.EndRemindDate = reader.ReadDateTime("EndRemindDate");
                this.ExecutorTypeID = reader.ReadString("ExecutorTypeID");
                this.HaveSendAlert = reader.ReadBool("HaveSendAlert");
                this.IsCycleRemind = reader.ReadBool("IsCycleRemind");
                this.IsOpen = reader.ReadBool("IsOpen");
                this.IsRemind = reader.ReadBool("IsRemind");
                this.IsRemindToMobile = reader.ReadBool("IsRemindToMobile");
                this.PlanEndTime = reader.ReadDateTime("PlanEndTime");
                this.Result = reader.ReadString("Result");
                this.CreateDate = reader.ReadDateTime("CreateDate");
            }
        }

        public DateTime? ActualEndTime { get; set; }

        public DateTime? BeginDate { get; set; }

        public DateTime? BeginRemindDate { get; set; }

        public string Content { get; set; }

        public string CruciformStatus { get; set; }

        public int? CycleDay { get; set; }

        public DateTime? CycleTime { get; set; }

        public string DBCycle { get; set; }

        public string DBHaveSendRemind { get; set; }

        public string DBIsRemind { get; set; }

        public string DBIsRemindToMobile { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? EndRemindDate { get; set; }

        public string ExecutorTypeID { get; set; }

        public bool? HaveSendAlert { get; set; }

        public bool? IsCycleRemind { get; set; }

        public bool? IsOpen { get; set; }

        public bool? IsRemind { get; set; }

        public bool? IsRemindToMobile { get; set; }

        public DateTime? PlanEndTime { get; set; }

        public string Result { get; set; }

        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// Status, Type and every member from here down are not read from the row; they keep their
        /// defaults until a caller sets them, the non-nullable Type holding the enum's zero value.
        /// </summary>
        public TaskCompleteStateType? Status { get; set; }

        public ScheduleType Type { get; set; }

        public bool? IsFromTask { get; set; }

        public string CoObjectTypeID { get; set; }

        public string CoObjectType { get; set; }

        public string ParentTaskTypeID { get; set; }

        public int? ScheduleLevel { get; set; }

        public string SimpleContent { get; set; }

        public bool? IsSimpleModel { get; set; }

        public float? Longitude { get; set; }

        public float? Latitude { get; set; }

        public float? GpsLongitude { get; set; }

        public float? GpsLatitude { get; set; }

        public string AdressName { get; set; }

        public int? ScheduleStyle { get; set; }

        public int? FormID { get; set; }

        public bool? MobileCanEdit { get; set; }

        public int? TemplateID { get; set; }

        public bool? IsShowContent { get; set; }

        public bool? IsShowResult { get; set; }

        public int? LenContent { get; set; }
    }
}
