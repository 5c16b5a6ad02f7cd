/*
 * Maps one date record linked to a sales register entry, built either empty or from a DataRow,
 * which may be null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 合同收款关联的时间信息
    /// </summary>
    public class SalesRegisterCoDateInfo
    {
        public int ID { get; set; }
        /// <summary>
        /// 合同收款ID
        /// </summary>
        public string RegisterTypeID { get; set; }
        /// <summary>
        /// 值类型
        /// </summary>
        public int DateType { get; set; }
        /// <summary>
        /// 值的内容
        /// </summary>
        public DateTime DateValue { get; set; }
        /// <summary>
        /// 状态标记 true 已生成
        /// </summary>
        public bool IsOK { get; set; }
        /// <summary>
        /// 处理时间
        /// </summary>
        public DateTime HandleDate { get; set; }

        public SalesRegisterCoDateInfo() 
        { 
        }

        public SalesRegisterCoDateInfo(DataRow row) 
        {
            if (row != null)
            {
                ISqlDbFieldReader dr = DbFieldReaderFactory.CreateReader(row);
                // ID, DateType and DateValue are unwrapped with .Value, so a null read in any of
                // them throws InvalidOperationException.
                ID = dr.ReadInt("ID").Value;
                RegisterTypeID = dr.ReadString("RegisterTypeID");
                DateType = dr.ReadInt("DateType").Value;
                DateValue = dr.ReadDateTime("DateValue").Value;
                // Comparing with true turns a null flag into false.
                IsOK = dr.ReadBool("IsOK") == true;
                // A missing HandleDate is replaced by the clock time at construction, so two
                // objects built from the same row can differ.
                HandleDate = dr.ReadDateTime("HandleDate").HasValue ? dr.ReadDateTime("HandleDate").Value : DateTime.Now;
            }
        }
    }
}
