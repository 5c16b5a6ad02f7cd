using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（BbsTopicInfo）
    /// </summary>
    [Serializable]
    public class BbsTopicInfo
    {
        public BbsTopicInfo()
        {
        }

        public BbsTopicInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.Classification1 = reader.ReadInt("Classification1");
                this.Classification2 = reader.ReadInt("Classification2");
                this.Classification3 = reader.ReadInt("Classification3");
                this.ColumnTypeID = reader.ReadString("ColumnTypeID");
                this.CreatorIP = reader.ReadString("CreatorIP");
                this.CreatorTypeId = reader.ReadString("CreatorTypeId");
                this.DataType = reader.ReadInt("DataType");
                this.Department = reader.ReadString("Department");
                this.DepartmentRange = reader.ReadInt("DepartmentRange");
                this.Description = reader.ReadString("Description");
                this.DescriptionLength = reader.ReadInt("DescriptionLength");
                this.EmotionIndex = reader.ReadInt("EmotionIndex");
                this.FormId = reader.ReadInt("FormId");
                this.HasVote = reader.ReadBool("HasVote") ?? false;
                this.ID = reader.ReadString("ID");
                this.IsFinish = reader.ReadBool("IsFinish") ?? false;
                this.IsSendPost = reader.ReadBool("IsSendPost") ?? false;
                this.IsSendReply = reader.ReadBool("IsSendReply") ?? false;
                this.IsVisit = reader.ReadBool("IsVisit") ?? false;
                this.IsVote = reader.ReadBool("IsVote") ?? false;
                this.Locked = reader.ReadBool("Locked") ?? false;
                this.LockedPassword = reader.ReadString("LockedPassword");
                this.OrderOfSign = reader.ReadString("OrderOfSign");
                this.ParentTypeID = reader.ReadString("ParentTypeID");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.Status = reader.ReadString("Status");
                this.Subject = reader.ReadString("Subject");
                this.Subscribe = reader.ReadBool("Subscribe") ?? false;
                this.TypeID = reader.ReadString("TypeID");
                this.WayOfSendMessage = reader.ReadString("WayOfSendMessage");
            }
        }

        public int? Classification1 { get; set; }

        public int? Classification2 { get; set; }

        public int? Classification3 { get; set; }

        public string ColumnTypeID { get; set; }

        public string CreatorIP { get; set; }

        public string CreatorTypeId { get; set; }

        public int? DataType { get; set; }

        public string Department { get; set; }

        public int? DepartmentRange { get; set; }

        public string Description { get; set; }

        public int? DescriptionLength { get; set; }

        public int? EmotionIndex { get; set; }

        public int? FormId { get; set; }

        public bool HasVote { get; set; }

        public string ID { get; set; }

        public bool IsFinish { get; set; }

        public bool IsSendPost { get; set; }

        public bool IsSendReply { get; set; }

        public bool IsVisit { get; set; }

        public bool IsVote { get; set; }

        public bool Locked { get; set; }

        public string LockedPassword { get; set; }

        public string OrderOfSign { get; set; }

        public string ParentTypeID { get; set; }

        public string SerialNumber { get; set; }

        public string Status { get; set; }

        public string Subject { get; set; }

        public bool Subscribe { get; set; }

        public string TypeID { get; set; }

        public string WayOfSendMessage { get; set; }
    }
}
