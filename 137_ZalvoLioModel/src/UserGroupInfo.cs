/*
 * A serializable user-group entity. The DataRow constructor copies the group's ID, employee type,
 * name and its default and template flags through a field reader. The parameterless constructor,
 * or a null row, leaves every property at its default for callers to fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（UserGroupInfo）
    /// </summary>
    [Serializable]
    public class UserGroupInfo
    {
        public UserGroupInfo()
        {
        }

        public UserGroupInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.ID = reader.ReadInt("ID");
                // A null IsDefault or IsTemplet reading becomes false, so both flags are always
                // plain booleans.
                this.IsDefault = reader.ReadBool("IsDefault") ?? false;
                this.IsTemplet = reader.ReadBool("IsTemplet") ?? false;
                this.Name = reader.ReadString("Name");
                // IsBind comes only from the per-user group query (1 when the group is bound to the user).
                this.IsBind = reader.ReadBool("IsBind") ?? false;
            }
        }

        /// <summary>
        /// Not read from the row, so it stays null until a caller assigns it.
        /// </summary>
        public List<int> CanViewEmployeeStyleIDs { get; set; }

        public string EmployeeTypeID { get; set; }

        public int? ID { get; set; }

        public bool IsDefault { get; set; }

        public bool IsTemplet { get; set; }

        public bool IsBind { get; set; }

        public string Name { get; set; }
    }
}
