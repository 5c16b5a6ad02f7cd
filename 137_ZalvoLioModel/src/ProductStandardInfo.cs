/*
 * Holds one price standard of a product, either set property by property or loaded from a DataRow
 * through ISqlDbFieldReader.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 产品规格对象
    /// </summary>
    /// 
    [Serializable]
    public class ProductStandardInfo
    {
        //-------------------------------------------------
        //基本信息
        //-------------------------------------------------
        /// <summary>
        /// 编号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 对用产品的外键id
        /// </summary>
        public string ProductTypeId { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }

        /// <summary>
        /// 产品价格
        /// </summary>
        public double? ProductPrice { get; set; }

        /// <summary>
        /// 成本价格
        /// </summary>
        public double? CostsPrice { get; set; }

        //-------------------------------------------------
        //方法定义
        //-------------------------------------------------
        public ProductStandardInfo()
        { }

        public ProductStandardInfo(DataRow row)
        {
            // A null row leaves the ID, both prices and both strings null.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // ID stays nullable, so a missing value is kept as null instead of being turned
                // into 0.
                this.ID = reader.ReadInt("ID");
                this.ProductTypeId = reader.ReadString("ProductTypeId");
                this.Standard = reader.ReadString("Standard");
                // Prices are double?, so null means no price, distinct from 0.0. Double arithmetic
                // on them carries binary rounding, unlike the decimal Total used by the service
                // fee types.
                this.ProductPrice = reader.ReadDouble("ProductPrice");
                this.CostsPrice = reader.ReadDouble("CostsPrice");
            }
        }
    }
}
