using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（PersonalGroupInfo）
    /// </summary>
    [Serializable]
    public class PersonalGroupInfo
    {
        public PersonalGroupInfo()
        {
        }

        public PersonalGroupInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.GroupMember = reader.ReadString("GroupMember");
                this.GroupName = reader.ReadString("GroupName");
                this.ID = reader.ReadInt("ID");
                this.OwnerTypeID = reader.ReadString("OwnerTypeID");
                this.ReceiverTypeID = reader.ReadString("ReceiverTypeID");
            }
        }

        public string GroupMember { get; set; }

        public string GroupName { get; set; }

        public CommonPersonalGroupType GroupType { get; set; }

        public int? ID { get; set; }

        public string OwnerTypeID { get; set; }

        public string ReceiverTypeID { get; set; }
    }
}
