/*
 * Holds one row of the product exchange report: the product id, name, storage, type and style,
 * with its total quantity, exchange count and total amount. The DataRow constructor maps
 * differently named columns onto these properties, and the parameterless one leaves numbers at 0
 * and strings null.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 产品互换报表
    /// </summary>
    [Serializable]
    public class ProductExchangeStatisticsInfo
    {
        /// <summary>
        /// 产品编号
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 产品数量
        /// </summary>
        public decimal ProductCount { get; set; }

        /// <summary>
        /// 互换次数 
        /// </summary>
        public int ExchangeCount { get; set; }

        /// <summary>
        /// 产品金额
        /// </summary>
        public decimal ProductTotalAmount { get; set; }


        /// <summary>
        /// 产品库房
        /// </summary>
        public string ProductStorage { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductType { get; set; }

        /// <summary>
        /// 产品型号
        /// </summary>
        public string ProductStyle { get; set; }

        public ProductExchangeStatisticsInfo()
        { 
        }

        public ProductExchangeStatisticsInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // ProductID is read from CommodityTypeID, and the descriptive fields from Name,
                // storageName, typeName and styleName.
                this.ProductID = reader.ReadString("CommodityTypeID");
                this.ProductName = reader.ReadString("Name");
                this.ProductStorage = reader.ReadString("storageName");
                this.ProductType = reader.ReadString("typeName");
                this.ProductStyle = reader.ReadString("styleName");
                // Totals come from columns A, C and B, in that order. Each is unwrapped with
                // .Value, so if the reader returns no value for any of them,
                // InvalidOperationException is thrown.
                this.ProductCount = reader.ReadDecimal("A").Value;
                this.ExchangeCount = reader.ReadInt("C").Value;
                this.ProductTotalAmount = reader.ReadDecimal("B").Value;
            }
        }
    }
}
