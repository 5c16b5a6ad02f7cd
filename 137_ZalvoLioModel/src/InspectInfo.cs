/*
 * Carries one review record. The DataRow constructor fills the scalar fields through an
 * ISqlDbFieldReader, while Reverts and ViewLen are left for the caller to set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（InspectInfo）
    /// </summary>
    [Serializable]
    public class InspectInfo
    {
        public InspectInfo()
        {
        }

        /// <summary>
        /// A null row skips every read, so all properties keep their defaults.
        /// </summary>
        public InspectInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.ID = reader.ReadInt("ID");
                this.IsView = reader.ReadBool("IsView");
                // The column is read as a string and mapped by CrmBizObjectTypeDBMap.FromDBString,
                // because TaskType is an enum, not text.
                this.TaskType = CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("TaskType"));
                this.TaskTypeID = reader.ReadString("TaskTypeID");
                this.ViewPeople = reader.ReadString("ViewPeople");
                this.ViewResult = reader.ReadInt("ViewResult");
                this.ViewTime = reader.ReadDateTime("ViewTime");
                this.Views = reader.ReadString("Views");
            }
        }

        public int? ID { get; set; }

        public bool? IsView { get; set; }

        /// <summary>
        /// Replies to this review. It is never read from the row, so it stays null until something
        /// assigns it.
        /// </summary>
        public List<InspectRevertInfo> Reverts { get; set; }

        public CrmBizObjectType TaskType { get; set; }

        public string TaskTypeID { get; set; }

        public string ViewPeople { get; set; }

        public int? ViewResult { get; set; }

        public DateTime? ViewTime { get; set; }

        public string Views { get; set; }

        /// <summary>
        /// 批阅内容长度
        /// </summary>
        public int ViewLen { get; set; }
    }
}
