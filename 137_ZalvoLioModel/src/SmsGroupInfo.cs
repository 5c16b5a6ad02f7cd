/*
 * An SMS group read from a DataRow: the row fills the creator, ID, name and TypeID, while Type and
 * Member are left for the caller to set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SmsGroupInfo）
    /// </summary>
    [Serializable]
    public class SmsGroupInfo
    {
        public SmsGroupInfo()
        {
        }

        public SmsGroupInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.ID = reader.ReadInt("ID");
                this.Name = reader.ReadString("Name");
                this.TypeID = reader.ReadString("TypeID");
            }
        }

        public string CreatorTypeID { get; set; }

        public int? ID { get; set; }

        /// <summary>
        /// Neither constructor creates Member, so it stays null until a list is assigned.
        /// </summary>
        public List<SmsGroupMemberInfo> Member { get; set; }

        public string Name { get; set; }

        public MsgGroupType Type { get; set; }

        public string TypeID { get; set; }
    }
}
