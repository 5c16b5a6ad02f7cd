/*
 * One part of a customer-composition statistic, built from a DataRow through an ISqlDbFieldReader.
 * Amount and Percent are non-nullable, so a null reading leaves them at 0 instead of failing.
 */
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户组成统计
    /// </summary>
    public class InterunitConstituentInfo
    {
        /// <summary>
        /// 节点类型ID
        /// </summary>
        public string ConstituentTypeID { get; set; }
        /// <summary>
        /// 组成部分名称
        /// </summary>
        public string ConstituentName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Amount { get; set; }
        /// <summary>
        /// 组成百分比
        /// </summary>
        public double Percent { get; set; }

        public InterunitConstituentInfo() {}

        public InterunitConstituentInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                ConstituentTypeID = reader.ReadString("ConstituentTypeID");
                ConstituentName = reader.ReadString("ConstituentName");

                // ReadInt returns int?. Only a non-null result is copied, so a null reading leaves
                // Amount at 0.
                int? count = reader.ReadInt("Amount");
                if (count != null)
                {
                    Amount = count.Value;
                }

                // Same null handling as Amount: a null reading leaves Percent at 0.0.
                double? percent = reader.ReadDouble("Percent");
                if (percent != null)
                {
                    Percent = percent.Value;
                }    
            }
        }

    }
}
