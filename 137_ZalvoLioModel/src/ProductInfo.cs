/*
 * Holds one product record and fills it from a data row. Each of the 35 properties has exactly one
 * matching ReadInt, ReadDecimal or ReadString call, so this type and its column list must be kept
 * in step. The numeric and price settings are nullable, so absent values stay distinct from zero.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A product (commodity) record: its code and name, classification, prices, warranty settings and extra fields.
    /// </summary>
    [Serializable]
    public class ProductInfo
    {
        /// <summary>
        /// Classification1 to Classification3 are nullable ints, so any level of a product's
        /// classification can be left null.
        /// </summary>
        public int? Classification1 { get; set; }

        public int? Classification2 { get; set; }

        public int? Classification3 { get; set; }

        /// <summary>
        /// CostRound and CostUnit form a pair, as do FreeRepairRound and FreeRepairUnit. Each is
        /// stored as a separate nullable int, and nothing checks one against the other.
        /// </summary>
        public int? CostRound { get; set; }

        public int? CostUnit { get; set; }

        /// <summary>
        /// CostsPrice and Price are nullable decimals, so an unset price is null rather than 0.
        /// </summary>
        public decimal? CostsPrice { get; set; }

        public string CreatorTypeID { get; set; }

        public string Department { get; set; }

        public int? DepartmentRange { get; set; }

        public string Description { get; set; }

        public string Field1 { get; set; }

        public string Field10 { get; set; }

        public string Field11 { get; set; }

        public string Field12 { get; set; }

        public string Field13 { get; set; }

        public string Field14 { get; set; }

        public string Field15 { get; set; }

        public string Field2 { get; set; }

        public string Field3 { get; set; }

        public string Field4 { get; set; }

        public string Field5 { get; set; }

        public string Field6 { get; set; }

        public string Field7 { get; set; }

        public string Field8 { get; set; }

        public string Field9 { get; set; }

        public int? FreeRepairRound { get; set; }

        public int? FreeRepairUnit { get; set; }

        /// <summary>
        /// The two order form switches are nullable ints, not bools, so they can be null, 0 or any
        /// other integer.
        /// </summary>
        public int? IsOrderFormPriceShow { get; set; }

        public int? IsOrderFormShow { get; set; }

        public string Name { get; set; }

        public decimal? Price { get; set; }

        public string SerialNumber { get; set; }

        public string Style { get; set; }

        public string TypeId { get; set; }

        /// <summary>
        /// Unit is a string, unlike the integer CostUnit and FreeRepairUnit.
        /// </summary>
        public string Unit { get; set; }

        public ProductInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public ProductInfo(DataRow row)
        {
            if (row != null)
            {
                // One reader wraps the row for all 35 reads. The assignments are independent, so
                // their order, such as Field10 to Field15 coming before Field2, has no effect.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Classification1 = reader.ReadInt("Classification1");
                this.Classification2 = reader.ReadInt("Classification2");
                this.Classification3 = reader.ReadInt("Classification3");
                this.CostRound = reader.ReadInt("CostRound");
                this.CostUnit = reader.ReadInt("CostUnit");
                this.CostsPrice = reader.ReadDecimal("CostsPrice");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Department = reader.ReadString("Department");
                this.DepartmentRange = reader.ReadInt("DepartmentRange");
                this.Description = reader.ReadString("Description");
                // Field1 through Field15 are copied as raw strings with no conversion, whatever
                // kind of value each extra field holds.
                this.Field1 = reader.ReadString("Field1");
                this.Field10 = reader.ReadString("Field10");
                this.Field11 = reader.ReadString("Field11");
                this.Field12 = reader.ReadString("Field12");
                this.Field13 = reader.ReadString("Field13");
                this.Field14 = reader.ReadString("Field14");
                this.Field15 = reader.ReadString("Field15");
                this.Field2 = reader.ReadString("Field2");
                this.Field3 = reader.ReadString("Field3");
                this.Field4 = reader.ReadString("Field4");
                this.Field5 = reader.ReadString("Field5");
                this.Field6 = reader.ReadString("Field6");
                this.Field7 = reader.ReadString("Field7");
                this.Field8 = reader.ReadString("Field8");
                this.Field9 = reader.ReadString("Field9");
                this.FreeRepairRound = reader.ReadInt("FreeRepairRound");
                this.FreeRepairUnit = reader.ReadInt("FreeRepairUnit");
                this.IsOrderFormPriceShow = reader.ReadInt("IsOrderFormPriceShow");
                this.IsOrderFormShow = reader.ReadInt("IsOrderFormShow");
                this.Name = reader.ReadString("Name");
                this.Price = reader.ReadDecimal("Price");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.Style = reader.ReadString("Style");
                // The column is read as TypeId, matching this property's casing rather than the
                // TypeID used by the other entities here.
                this.TypeId = reader.ReadString("TypeId");
                this.Unit = reader.ReadString("Unit");
            }
        }
    }
}
