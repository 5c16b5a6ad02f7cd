/*
 * Holds one product line of a bill as nullable values read from a DataRow, with a parameterless
 * constructor for building a line in code. The row constructor copies each column straight into
 * its property through an ISqlDbFieldReader and computes nothing, so prices, discounts, tax and
 * totals are only as consistent as the row they came from. The base class EntityBase is not filled
 * by this constructor.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One product line of a bill (service, storage, sales ...): quantity, prices, discount, tax and totals
    /// plus the line's extra fields.
    /// </summary>
    [Serializable]
    public class BillDetailProductInfo : EntityBase
    {
        public DateTime? Date1 { get; set; }

        public DateTime? Date2 { get; set; }

        /// <summary>
        /// Discount, DiscountPrice and DiscountTotal are stored independently; nothing here works
        /// out one from the others.
        /// </summary>
        public decimal? Discount { get; set; }

        public decimal? DiscountPrice { get; set; }

        public decimal? DiscountTotal { get; set; }

        public string Field1 { get; set; }

        /// <summary>
        /// Num1 to Num3, Text1 to Text5, Field1, Date1 and Date2 are copied by name with no
        /// interpretation here.
        /// </summary>
        public decimal? Num1 { get; set; }

        public decimal? Num2 { get; set; }

        public decimal? Num3 { get; set; }

        /// <summary>
        /// Total is not recomputed when Price or Qty change; a caller that edits either has to
        /// update Total itself.
        /// </summary>
        public decimal? Price { get; set; }

        public decimal? Qty { get; set; }

        public string SerialNumber { get; set; }

        public string Summary { get; set; }

        /// <summary>
        /// Tax, TaxPrice, TaxRate and TaxTotal are kept as read; TaxRate is not checked against the
        /// other tax values.
        /// </summary>
        public decimal? Tax { get; set; }

        public decimal? TaxPrice { get; set; }

        public decimal? TaxRate { get; set; }

        public decimal? TaxTotal { get; set; }

        public string Text1 { get; set; }

        public string Text2 { get; set; }

        public string Text3 { get; set; }

        public string Text4 { get; set; }

        public string Text5 { get; set; }

        public decimal? Total { get; set; }

        public string TypeId { get; set; }

        /// <summary>
        /// Leaves every property declared here null.
        /// </summary>
        public BillDetailProductInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public BillDetailProductInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Date1 = reader.ReadDateTime("Date1");
                this.Date2 = reader.ReadDateTime("Date2");
                this.Discount = reader.ReadDecimal("Discount");
                this.DiscountPrice = reader.ReadDecimal("DiscountPrice");
                this.DiscountTotal = reader.ReadDecimal("DiscountTotal");
                this.Field1 = reader.ReadString("Field1");
                this.Num1 = reader.ReadDecimal("Num1");
                this.Num2 = reader.ReadDecimal("Num2");
                this.Num3 = reader.ReadDecimal("Num3");
                this.Price = reader.ReadDecimal("Price");
                this.Qty = reader.ReadDecimal("Qty");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.Summary = reader.ReadString("Summary");
                this.Tax = reader.ReadDecimal("Tax");
                this.TaxPrice = reader.ReadDecimal("TaxPrice");
                this.TaxRate = reader.ReadDecimal("TaxRate");
                this.TaxTotal = reader.ReadDecimal("TaxTotal");
                this.Text1 = reader.ReadString("Text1");
                this.Text2 = reader.ReadString("Text2");
                this.Text3 = reader.ReadString("Text3");
                this.Text4 = reader.ReadString("Text4");
                this.Text5 = reader.ReadString("Text5");
                this.Total = reader.ReadDecimal("Total");
                this.TypeId = reader.ReadString("TypeId");
            }
        }
    }
}
