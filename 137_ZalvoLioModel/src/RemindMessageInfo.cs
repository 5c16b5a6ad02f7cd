using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A reminder set on a business object: when and how often it fires (RemindType with the year, month,
    /// day and week values), the advance notice, who receives it and through which channels.
    /// The row constructor reads the CRM_CoMessage columns that spCRM_NewCoMessage writes (NoticeType,
    /// BeginNoticeDate, NoticeDay, ...).
    /// </summary>
    [Serializable]
    public class RemindMessageInfo
    {
        public RemindMessageType ObjectType { get; set; }

        public string ObjectTypeID { get; set; }

        public RemindType RemindType { get; set; }

        public int UseRemindType { get; set; }

        public DateTime RemindDate { get; set; }

        public DateTime BeginRemindDate { get; set; }

        public DateTime EndRemindDate { get; set; }

        public DateTime LastRemindDate { get; set; }

        public int RemindYear { get; set; }

        public int RemindMonth { get; set; }

        public int RemindDay { get; set; }

        public int RemindWeek { get; set; }

        public int RemindWeekSpace { get; set; }

        public int? AdvanceDay { get; set; }

        public int? AdvanceHours { get; set; }

        public int? AdvanceMinute { get; set; }

        public bool IsInterval { get; set; }

        public int? IntervalMinute { get; set; }

        public bool IsOverRemind { get; set; }

        public bool IsFinished { get; set; }

        public bool IsRemindToMobile { get; set; }

        public string RemindMail { get; set; }

        public string MsgContent { get; set; }

        public string WeiXinMsgContent { get; set; }

        public string ReciveTypeID { get; set; }

        public string CreatorTypeID { get; set; }

        public string CreatorName { get; set; }

        public DateTime CreatDate { get; set; }

        public RemindMessageInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public RemindMessageInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ObjectTypeID = reader.ReadString("ObjectTypeID");
                this.UseRemindType = reader.ReadInt("UseRemindType") ?? default(int);
                this.RemindDate = reader.ReadDateTime("RemindDate") ?? default(DateTime);
                this.LastRemindDate = reader.ReadDateTime("LastRemindDate") ?? default(DateTime);
                this.AdvanceDay = reader.ReadInt("AdvanceDay");
                this.AdvanceHours = reader.ReadInt("AdvanceHours");
                this.AdvanceMinute = reader.ReadInt("AdvanceMinute");
                this.IsInterval = reader.ReadBool("IsInterval") ?? default(bool);
                this.IntervalMinute = reader.ReadInt("IntervalMinute");
                this.IsFinished = reader.ReadBool("IsFinished") ?? default(bool);
                this.MsgContent = reader.ReadString("MsgContent");
                this.WeiXinMsgContent = reader.ReadString("WeiXinMsgContent");
                this.ReciveTypeID = reader.ReadString("ReciveTypeID");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatDate = reader.ReadDateTime("CreatDate") ?? default(DateTime);
                // The stored object type is the enum member name (see spCRM_NewCoMessage's callers).
                RemindMessageType objectType;
                if (Enum.TryParse(reader.ReadString("ObjectType"), true, out objectType))
                {
                    this.ObjectType = objectType;
                }
                this.RemindType = (RemindType)(reader.ReadInt("NoticeType") ?? 0);
                this.BeginRemindDate = reader.ReadDateTime("BeginNoticeDate") ?? default(DateTime);
                this.EndRemindDate = reader.ReadDateTime("EndNoticeDate") ?? default(DateTime);
                this.RemindYear = reader.ReadInt("NoticeYear") ?? 0;
                this.RemindMonth = reader.ReadInt("NoticeMonth") ?? 0;
                this.RemindDay = reader.ReadInt("NoticeDay") ?? 0;
                this.RemindWeekSpace = reader.ReadInt("NoticeWeek") ?? 0;
                // NoticeWeekSpace and NoticeMobile hold the text forms written from DBRemindWeek and DBRemindMobile.
                int remindWeek;
                if (int.TryParse(reader.ReadString("NoticeWeekSpace"), out remindWeek))
                {
                    this.RemindWeek = remindWeek;
                }
                this.IsRemindToMobile = reader.ReadString("NoticeMobile") == "1";
                this.RemindMail = reader.ReadString("NoticeMail");
                this.IsOverRemind = reader.ReadBool("isOverAlert") ?? false;
            }
        }

        /// <summary>
        /// RemindWeek in the text form stored in the NoticeWeekSpace column, e.g. "3".
        /// </summary>
        public string DBRemindWeek
        {
            get { return this.RemindWeek.ToString(); }
        }

        /// <summary>
        /// IsRemindToMobile as stored in the NoticeMobile column: "1" sends to the mobile, "0" does not.
        /// </summary>
        public string DBRemindMobile
        {
            get { return this.IsRemindToMobile ? "1" : "0"; }
        }
    }
}
