/*
 * Carries one income line (user code, full name, total and comment), read from a DataRow through
 * the shared field reader.
 */
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    public class V3BillIncome
    {
        /// <summary>
        /// 科目关联员工全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 科目关联员工编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 总计
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        public V3BillIncome()
        { }

        public V3BillIncome(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader dfr = DbFieldReaderFactory.CreateReader(row);
                UserCode = dfr.ReadString("UserCode");
                FullName = dfr.ReadString("FullName");
                decimal? total = dfr.ReadDecimal("Total");
                // Total is non-nullable, so this cast throws InvalidOperationException when
                // ReadDecimal returns null. A row without a Total cannot be loaded, while the
                // string fields may simply stay null.
                Total = (decimal)total;
                Comment = dfr.ReadString("Comment");
            }

        }
    }
}
