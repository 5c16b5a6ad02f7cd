/*
 * Describes one message receiver row: the employee ID, name and mobile phone, and whether that
 * employee takes messages of the queried kind.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 消息接收人：职员编号、姓名、手机，以及是否接收该来源类型的消息
    /// </summary>
    [Serializable]
    public class MsgRecieverInfo
    {
        public string TypeID { get; set; }

        public string Name { get; set; }

        public string MobilePhone { get; set; }

        /// <summary>
        /// 是否接收该类消息（查询列 ReceiveMsg 为 1）
        /// </summary>
        public bool ReceiveMsg { get; set; }

        public MsgRecieverInfo()
        {
        }

        /// <summary>
        /// A null row leaves the strings null and ReceiveMsg false.
        /// </summary>
        public MsgRecieverInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.TypeID = reader.ReadString("TypeID");
                this.Name = reader.ReadString("Name");
                this.MobilePhone = reader.ReadString("MobilePhone");
                // Only the integer 1 counts as true: null becomes 0 and gives false, and any other
                // value, such as 2 or -1, also gives false.
                this.ReceiveMsg = (reader.ReadInt("ReceiveMsg") ?? 0) == 1;
            }
        }
    }
}
