/*
 * Holds the payment and receipt totals for one trading partner or salesperson, built from a
 * statistics row through a field reader. It reads the same "fullname" and "typeId" columns as the
 * other statistics models.
 */
namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 往来单位、销售人员付款收款统计
    /// </summary>
    [System.Serializable]
    public class PayGatheringTotalInfo
    {
        /// <summary>
        /// 往来单位/销售人员 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// TypeID
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 付款总额
        /// </summary>
        public decimal? Pay { get; set; }
        /// <summary>
        /// 收款总额
        /// </summary>
        public decimal? Gathering { get; set; }

        public PayGatheringTotalInfo()
        {

        }

        public PayGatheringTotalInfo(System.Data.DataRow row)
        {
            if (row != null)
            {
                var reader = ZalvoLio.Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                this.Name = reader.ReadString("fullname");
                this.TypeID = reader.ReadString("typeId");
                // Pay and Gathering take the reader's nullable result unchanged, so a missing
                // amount stays null rather than becoming 0. Callers must handle null before doing
                // arithmetic on them.
                this.Pay = reader.ReadDecimal("Pay");
                this.Gathering = reader.ReadDecimal("Gathering");
            }
        }

    }
}
