/*
 * Data holders for one employee type's login restriction. LimitInfo carries the allowed time
 * window, the mobile permission, the workday-only flag and a list of MACInfo entries, and
 * DateTimeInfo is a set of nullable date and time parts. LimitInfo and MACInfo can each be filled
 * from a DataRow through a field reader that looks up values by column name, so the column names
 * read here must match the query results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.BindHardware
{
    /// <summary>
    /// 时间信息。
    /// </summary>
    public class DateTimeInfo
    {
        /// <summary>
        /// 年。
        /// </summary>
        public int? Year { get; set; }

        /// <summary>
        /// 月。
        /// </summary>
        public int? Month { get; set; }

        /// <summary>
        /// 日。
        /// </summary>
        public int? Day { get; set; }

        /// <summary>
        /// 小时。
        /// </summary>
        public int? Hour { get; set; }

        /// <summary>
        /// 分钟。
        /// </summary>
        public int? Minute { get; set; }
    }

    /// <summary>
    /// 限制信息。
    /// </summary>
    public class LimitInfo
    {
        /// <summary>
        /// Only AllowMobile gets a default, set to true, so a blank limit (such as the one the
        /// controller builds when no rule is stored) starts out allowing mobile login while every
        /// other field stays null.
        /// </summary>
        public LimitInfo()
        {
            this.AllowMobile = true;
        }

        /// <summary>
        /// Takes one row of the limit table; MACList is not touched here and stays null until the
        /// manager fills it from the MAC table.
        /// </summary>
        public LimitInfo(DataRow row)
        {
            var reader = DbFieldReaderFactory.CreateReader(row);
            this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
            this.AllowBeginTime = reader.ReadDateTime("AllowBeginTime");
            this.AllowEndTime = reader.ReadDateTime("AllowEndTime");
            this.AllowMobile = reader.ReadBool("AllowMobile");
            this.OnlyWorkday = reader.ReadBool("OnlyWorkday");
            
        }

        public string EmployeeTypeID { get; set; }

        public DateTime? AllowBeginTime { get; set; }

        public DateTime? AllowEndTime { get; set; }

        public bool? AllowMobile { get; set; }

        public bool? OnlyWorkday { get; set; }

        /// <summary>
        /// mac地址列表。
        /// </summary>
        public List<MACInfo> MACList { get; set; }
    }


    /// <summary>
    /// mac地址信息。
    /// </summary>
    public class MACInfo
    {
        public MACInfo() { }

        /// <summary>
        /// Takes one row of the MAC table; the Device column written by InsertMac is not read back
        /// into this object.
        /// </summary>
        public MACInfo(DataRow row)
        {
            var reader = DbFieldReaderFactory.CreateReader(row);
            this.ID = reader.ReadInt("ID");
            this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
            this.MAC = reader.ReadString("MAC");
        }

        /// <summary>
        /// ID。
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 操作员类型ID。
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// MAC地址。
        /// </summary>
        public string MAC { get; set; }
    }
}
