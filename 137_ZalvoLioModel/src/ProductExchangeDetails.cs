/*
 * Describes one commodity line of a sales exchange: the transaction and commodity ids and name,
 * quantity, unit price, amount, received, paid and outstanding sums, date, creator, seller,
 * customer and subject. The DataRow constructor reads them through a reader from
 * DbFieldReaderFactory, and the parameterless one leaves every property null.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    public class ProductExchangeDetails
    {
        /// <summary>
        /// 交易ID
        /// </summary>
        public string coSalesTypeID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string commodityName { get; set; }
        /// <summary>
        /// 商品Id
        /// </summary>
        public string commodityTypeID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public Nullable<decimal> Qty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public Nullable<decimal> Price { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public Nullable<decimal> sum { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public Nullable<decimal> salessum { get; set; }
        /// <summary>
        /// 已付款
        /// </summary>
        public Nullable<decimal> PayMoney { get; set; }
        /// <summary>
        /// 待付款
        /// </summary>
        public Nullable<decimal> ArMoney { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public Nullable<DateTime> SellingDate { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 销售员
        /// </summary>
        public string seller
        {
            get;
            set;
        }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string InterunitName { get; set; }

        /// <summary>
        ///客户Id 
        /// </summary>
        public string InterunitTypeID { get; set; }

        /// <summary>
        /// 主题
        /// </summary>
        public string Subject { get; set; }

        public ProductExchangeDetails()
        { 
        }

        /// <summary>
        /// A null row skips all reads and leaves every property null.
        /// </summary>
        public ProductExchangeDetails(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.coSalesTypeID = reader.ReadString("coSalesTypeID");
                // commodityName comes from the Name column rather than from a column of its own
                // name.
                this.commodityName = reader.ReadString("Name");
                this.commodityTypeID = reader.ReadString("commodityTypeID");
                // Numbers and the date stay as the nullable values the reader returns, and none is
                // unwrapped with .Value, so a row lacking them does not throw here.
                this.Qty = reader.ReadDecimal("Qty");
                this.Price = reader.ReadDecimal("Price");
                // sum and salessum come from two separate columns, and PayMoney and ArMoney are
                // read as they are, not computed from them.
                this.sum = reader.ReadDecimal("sum");
                this.salessum = reader.ReadDecimal("salessum");
                this.PayMoney = reader.ReadDecimal("PayMoney");
                this.ArMoney = reader.ReadDecimal("ArMoney");
                this.SellingDate = reader.ReadDateTime("SellingDate");
                this.CreatorName = reader.ReadString("CreatorName");
                this.seller = reader.ReadString("seller");
                // The customer columns are spelled in lower case, unlike the InterunitName and
                // InterunitTypeID properties they fill.
                this.InterunitName = reader.ReadString("interunitname");
                this.InterunitTypeID = reader.ReadString("interunittypeid");
                this.Subject = reader.ReadString("Subject");
                
            }
           
        }
    }
}
