/*
 * Holds one SMS group member's name, type ID and mobile number, read from a data row's Name,
 * TypeID and MobilePhone columns.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;

    public class SmsGroupMemberInfo
    {
        public SmsGroupMemberInfo()
        {
        }

        /// <summary>
        /// Type is not read from the row and keeps its default MsgGroupType value until assigned.
        /// </summary>
        public SmsGroupMemberInfo(System.Data.DataRow row)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            if (row != null)
            {
                this.Name = reader.ReadString("Name");
                this.TypeID = reader.ReadString("TypeID");
                this.Mobile = reader.ReadString("MobilePhone");
            }
        }

        public string Mobile { get; set; }

        public string Name { get; set; }

        public MsgGroupType Type { get; set; }

        public string TypeID { get; set; }
    }
}
