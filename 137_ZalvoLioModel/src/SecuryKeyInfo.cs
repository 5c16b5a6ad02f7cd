/*
 * Builds a lock-management record from one DataRow. Text columns are read through the DataRow
 * indexer and ToString, while Openlock is read through an ISqlDbFieldReader. A null row leaves
 * every property at its type default.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 加密锁管理 模型
    /// </summary>
    public class SecuryKeyInfo
    {
        public int ID { get; set; }
        public string LoginName { get; set; }
        public string SerialNumber { get; set; }
        public string Name { get; set; }
        public string StyleName { get; set; }
        public string DepartmentName { get; set; }
        public string URank { get; set; }
        public string LockNum { get; set; } 

        public bool Openlock { get; set; }


        public SecuryKeyInfo(DataRow dr)
        {
            if (null != dr)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
                // A DBNull or non-numeric ID gives text that Convert.ToInt32 cannot parse, so it
                // throws FormatException.
                this.ID = Convert.ToInt32(dr["ID"].ToString());
                // DBNull.ToString returns an empty string, so null text columns become "" rather
                // than null.
                this.LoginName = dr["LoginName"].ToString();
                this.SerialNumber = dr["SerialNumber"].ToString();
                this.Name = dr["Name"].ToString();
                this.StyleName = dr["StyleName"].ToString();
                this.DepartmentName = dr["DepartmentName"].ToString();
                this.URank = dr["URank"].ToString();
                this.LockNum = dr["LockNum"].ToString();
                // Openlock is required: a null value throws InvalidOperationException through
                // .Value.
                this.Openlock = reader.ReadBool("Openlock").Value;
            }
        }

    }
}
