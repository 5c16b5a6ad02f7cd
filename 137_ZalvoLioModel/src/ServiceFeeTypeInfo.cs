/*
 * Holds one service-fee summary row: employee, fee type and amount. The DataRow constructor reads
 * the five columns through a field reader; Money is a plain decimal, so a null amount is stored as
 * 0 rather than null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务费用统计的一行：按员工和费用类型分组的金额（其明细按同样的员工和费用类型查询）
    /// </summary>
    [Serializable]
    public class ServiceFeeTypeInfo
    {
        public ServiceFeeTypeInfo()
        {
        }

        public ServiceFeeTypeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.EmployeeName = reader.ReadString("EmployeeName");
                this.FeeTypeID = reader.ReadString("FeeTypeID");
                this.FeeTypeName = reader.ReadString("FeeTypeName");
                // For example, a row whose Money reads as null gives Money 0m, the same as a real
                // zero amount.
                this.Money = reader.ReadDecimal("Money") ?? 0m;
            }
        }

        public string EmployeeTypeID { get; set; }

        public string EmployeeName { get; set; }

        /// <summary>费用类型</summary>
        public string FeeTypeID { get; set; }

        public string FeeTypeName { get; set; }

        /// <summary>金额</summary>
        public decimal Money { get; set; }
    }
}
