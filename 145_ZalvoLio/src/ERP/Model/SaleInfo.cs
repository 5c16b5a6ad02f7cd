/*
 * Holds the sales amount and quantity for one trading partner or salesperson, built from a
 * statistics row through a field reader. Money and Qty stay nullable.
 */
namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 往来单位、销售人员销售统计
    /// </summary>
    [System.Serializable]
    public class SaleInfo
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
        /// 销售金额
        /// </summary>
        public decimal? Money { get; set; }
        /// <summary>
        /// 销量
        /// </summary>
        public decimal? Qty { get; set; }

        public SaleInfo()
        {

        }

        public SaleInfo(System.Data.DataRow row)
        {
            if (row != null)
            {
                var reader = ZalvoLio.Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                this.Name = reader.ReadString("fullname");
                this.TypeID = reader.ReadString("typeId");
                // The nullable reader results are stored unchanged, so an absent amount or
                // quantity stays null. Any summing code must treat null as "no data" or convert it
                // first.
                this.Money = reader.ReadDecimal("Money");
                this.Qty = reader.ReadDecimal("Qty");
            }
        }
    }
}
