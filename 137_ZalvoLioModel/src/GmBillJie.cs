/*
 * Maps one write-off row of a receipt or invoice bill from a DataRow into plain properties, then
 * rederives the written-off, outstanding and balance amounts from the raw columns. The GMBillType
 * argument picks one of two formulas, so the same row gives different totals for Income and for
 * any other bill type. Each decimal column that reads as null leaves its property at 0 before the
 * formulas run.
 */
using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 应收(收款)单核销部分，收款、发票核销共用的Model
    /// </summary>
    public class GmBillJie
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据摘要
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 老账套的原币
        /// </summary>
        public decimal VchTotal { get; set; }

        /// <summary>
        /// 老账套已核销 
        /// </summary>
        public decimal JieTotal { get; set; }

        /// <summary>
        /// 老账套未核销原币
        /// </summary>
        public decimal NotJieTotal { get; set; }

        /// <summary>
        /// 老账套本次核销原币
        /// </summary>
        public decimal CurrentJieTotal { get; set; }

        /// <summary>
        /// 老账套余额（原币）
        /// </summary>
        public decimal YueTotal { get; set; }

        /// <summary>
        /// 应收款（收款单）
        /// </summary>
        public decimal Custom2 { get; set; }

        public GmBillJie()
        {
        }

        /// <summary>
        /// A null row returns an object with all defaults, and nothing is computed.
        /// </summary>
        public GmBillJie(DataRow row, GMBillType billtype)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                BillDate = reader.ReadString("Date");
                BillCode = reader.ReadString("Number");
                Summary = reader.ReadString("Summary");
                // Each ReadDecimal result is copied only when it is non-null, so a missing value
                // becomes 0 and still feeds the formulas below.
                decimal? vchtotal0 = reader.ReadDecimal("VchTotal");
                if (vchtotal0 != null)
                    VchTotal = (decimal)vchtotal0;
                decimal? jietotal0 = reader.ReadDecimal("JieTotal");
                if (jietotal0 != null)
                    JieTotal = (decimal)jietotal0;
                decimal? notjietotal0 = reader.ReadDecimal("NotJieTotal");
                if (notjietotal0 != null)
                    NotJieTotal = (decimal)notjietotal0;
                decimal? current0 = reader.ReadDecimal("CurrentJieTotal");
                if (current0 != null)
                    CurrentJieTotal = (decimal)current0;
                decimal? yuetotal0 = reader.ReadDecimal("YueTotal");
                if (yuetotal0 != null)
                    YueTotal = (decimal)yuetotal0;
                decimal? custom20 = reader.ReadDecimal("Custom2");
                if (custom20 != null)
                    Custom2 = (decimal)custom20;

                // Both branches overwrite JieTotal, NotJieTotal and YueTotal, and also
                // CurrentJieTotal when the JieTotal column is non-null, so the values read from
                // those columns above serve only as inputs. Income example: VchTotal 1000,
                // JieTotal column 300 and Custom2 500 give JieTotal 200, NotJieTotal 800,
                // CurrentJieTotal 300 and YueTotal 500.
                if (billtype == GMBillType.Income)//收款单
                {
                    JieTotal = Custom2 - JieTotal;//最近核销时期之前的余额余额
                    NotJieTotal = VchTotal - JieTotal;
                    // CurrentJieTotal takes the raw JieTotal column, not the property that was
                    // just changed; if that column is null, the value read from the
                    // CurrentJieTotal column stays.
                    if (reader.ReadDecimal("JieTotal") != null)
                        CurrentJieTotal = (decimal)reader.ReadDecimal("JieTotal");
                    YueTotal = VchTotal - CurrentJieTotal - JieTotal;

                }
                else//发票
                {
                    if (reader.ReadDecimal("JieTotal") != null)
                        CurrentJieTotal = (decimal)reader.ReadDecimal("JieTotal");
                    // This runs after CurrentJieTotal is set, and the next two lines use the new
                    // JieTotal. With the same numbers: CurrentJieTotal 300, JieTotal -800,
                    // YueTotal 1000 - 300 + 800 = 1500, NotJieTotal 1800.
                    JieTotal = -(Custom2 + JieTotal);
                    YueTotal = VchTotal - CurrentJieTotal - JieTotal;
                    NotJieTotal = VchTotal - JieTotal;
                }
            }
        }
    }
}
