/*
 * Holds one line of a receipt or payment bill read from a DataRow: the account name and code, the
 * comment, the use type and three amounts. Each amount is set only when its column reads as
 * non-null, so a missing value shows as 0.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 资金收付款单据（收款单|付款单）model类.
    /// </summary>
    public class GmPaymentBill
    {
        /// <summary>
        /// 用款单位名称（客户等）.
        /// </summary>
        public string AfullName { get; set; }
        /// <summary>
        /// 用款单位编码（客户等）.
        /// </summary>
        public string Ausercode { get; set; }
        /// <summary>
        /// 备注.
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 合计金额.
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 资金用途（费用类型）名称.
        /// </summary>
        public string UsedType { get; set; }
        /// <summary>
        /// 借方金额.
        /// </summary>
        public decimal LendTotal { get; set; }
        /// <summary>
        /// 贷方金额.
        /// </summary>
        public decimal DebitTotal { get; set; }

        /// <summary>
        /// 构造函数.
        /// </summary>
        public GmPaymentBill()
        { }

        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="row">DataRow对象实体</param>
        public GmPaymentBill(DataRow row)
        {
            // A null row gives an object with null strings and zero amounts.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.AfullName = reader.ReadString("AfullName");
                this.Ausercode = reader.ReadString("Ausercode");
                this.Comment = reader.ReadString("Comment");
                this.UsedType = reader.ReadString("UsedType");
                // One nullable local is reused for Total, LendTotal and DebitTotal. It is
                // reassigned before each check, so a null LendTotal cannot pick up the Total read
                // before it.
                decimal? Total = reader.ReadDecimal("Total");
                if (Total.HasValue)
                {
                    this.Total = Total.Value;
                }
                // LendTotal and DebitTotal are read from their own columns, and neither is derived
                // from Total here.
                Total = reader.ReadDecimal("LendTotal");
                if (Total.HasValue)
                {
                    this.LendTotal = Total.Value;
                }
                Total = reader.ReadDecimal("DebitTotal");
                if (Total.HasValue)
                {
                    this.DebitTotal = Total.Value;
                }
            }
        }
    }
}
