/*
 * Maps one row to a usage limit for a style type, with an attached employee list.
 */
using System.Collections.Generic;
using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.PublicPoolManage.AppCode.Model
{
    public class MaxUseInfo
    {
        public int? ID { get; set; }
        public int MaxUse { get; set; }
        public string StyleTypeID { get; set; }
        public List<UserInfo> EmployeeList { get; set; }

        public MaxUseInfo()
        {
            this.EmployeeList = new List<UserInfo>();
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so EmployeeList remains null
        /// here.
        /// </summary>
        public MaxUseInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.ID = reader.ReadInt("ID");
                // Unlike ID, MaxUse is cast to a non-nullable int.
                this.MaxUse = (int)reader.ReadInt("MaxUse");
                this.StyleTypeID = reader.ReadString("StyleTypeID");
            }
        }
    }
}
