/*
 * Builds a per-sender message count from a row, mapping SenderTypeID, SenderName, MsgNum and
 * GroupId onto typeId, name, MsgNumber and groupId.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// IM消息数实体
    /// </summary>
    [Serializable]
    public class CrmImMsgNumInfo
    {
        public string typeId { get; set; }
        public string name { get; set; }
        public string groupId { get; set; }
        public int? MsgNumber { get; set; }
        public string headPicture { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public CrmImMsgNumInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.typeId = reader.ReadString("SenderTypeID");
                this.name = reader.ReadString("SenderName");
                this.MsgNumber = reader.ReadInt("MsgNum");
                // headPicture is not read but set empty, and a null GroupId becomes empty too, so
                // both are non-null whenever a row is given.
                this.headPicture = "";
                this.groupId = reader.ReadString("GroupId") ?? "";
            }
        }

    }
}
