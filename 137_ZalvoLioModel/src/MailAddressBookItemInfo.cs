/*
 * Holds one mail address book entry by copying the employee, ID, address and name columns of a row
 * into properties of the same names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（MailAddressBookItemInfo）
    /// </summary>
    [Serializable]
    public class MailAddressBookItemInfo
    {
        public MailAddressBookItemInfo()
        {
        }

        /// <summary>
        /// A null row gives an empty entry. Otherwise ID stays nullable, so a missing value is null
        /// rather than 0.
        /// </summary>
        public MailAddressBookItemInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.ID = reader.ReadInt("ID");
                this.MailAddress = reader.ReadString("MailAddress");
                this.Name = reader.ReadString("Name");
            }
        }

        public string EmployeeTypeID { get; set; }

        public int? ID { get; set; }

        /// <summary>
        /// The address is copied as stored; nothing here checks its format.
        /// </summary>
        public string MailAddress { get; set; }

        public string Name { get; set; }
    }
}
