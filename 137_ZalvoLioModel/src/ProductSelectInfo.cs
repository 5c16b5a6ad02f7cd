/*
 * Maps one DataRow of product-selection data onto a serializable ProductSelectInfo. Numeric
 * columns are stored directly as decimal?, so a null Amount, Discount, Price or TotalPrice stays
 * null rather than becoming 0. A null row leaves every property at its default.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Marks the type for runtime serialization. All its backing fields are strings or nullable
    /// decimals, which the runtime can serialize.
    /// </summary>
    [Serializable]
    public class ProductSelectInfo
    {
        public ProductSelectInfo()
        {
        }

        public ProductSelectInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // TypeId is read from the CommodityTypeID column, not from a column named TypeId.
                this.TypeId = reader.ReadString("CommodityTypeID");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.Name = reader.ReadString("Name");
                this.Amount = reader.ReadDecimal("Amount");
                this.Discount = reader.ReadDecimal("Discount");
                this.Price = reader.ReadDecimal("Price");
                // TotalPrice is taken as stored in the row and is not computed from Amount, Price
                // or Discount here.
                this.TotalPrice = reader.ReadDecimal("TotalPrice");
                this.Field1 = reader.ReadString("Field1");
                this.Classification1Name = reader.ReadString("Classification1Name");
                this.Unit = reader.ReadString("Unit");
                this.Description = reader.ReadString("Description");
                this.Summary = reader.ReadString("Summary");
            }
        }

        public string TypeId { get; set; }

        public string SerialNumber { get; set; }

        public string Name { get; set; }

        public decimal? Amount { get; set; }

        public decimal? Discount { get; set; }

        public decimal? Price { get; set; }

        public decimal? TotalPrice { get; set; }

        public string Field1 { get; set; }

        public string Classification1Name { get; set; }

        public string Unit { get; set; }

        public string Description { get; set; }

        public string Summary { get; set; }
    }
}
