/*
 * Holds one log entry. The row constructor reads only the creation date, description, employee and
 * IP, while CoObject and LogAction keep their enum defaults unless the caller sets them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（LogInfo）
    /// </summary>
    [Serializable]
    public class LogInfo
    {
        public LogInfo()
        {
        }

        public LogInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // CreateDate is not nullable, so a missing date becomes DateTime.MinValue.
                this.CreateDate = reader.ReadDateTime("CreateDate") ?? DateTime.MinValue;
                this.Description = reader.ReadString("Description");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.IP = reader.ReadString("IP");
            }
        }

        /// <summary>
        /// Not read from the row; it stays at the enum's default value until it is set.
        /// </summary>
        public CrmBizObjectType CoObject { get; set; }

        public DateTime CreateDate { get; set; }

        public string Description { get; set; }

        public string EmployeeTypeID { get; set; }

        public string IP { get; set; }

        public LogAction LogAction { get; set; }
    }
}
