/*
 * Carries one product record tied to a counterparty unit, covering purchase, warranty,
 * consumption, custom fields and the document it came from, and fills it from a data row through a
 * reader made by DbFieldReaderFactory. The row constructor copies columns by name into nullable
 * properties, then settles the source: a defined SourceType is kept with its SourceTypeId, and
 * anything else is treated as created by hand by the record's creator. SourceTypeName is derived
 * last through InterunitProductEnumManage, so it always matches the SourceType chosen there.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class InterunitProductInfo
    {
        public int? Id { get; set; }

        /// <summary>
        /// 往来单位类型
        /// </summary>
        public string InterunitTypeId { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string InterunitName { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductTypeId { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 产品规格
        /// </summary>
        public string ProductStandard { get; set; }

        /// <summary>
        /// 产品型号
        /// </summary>
        public string ProductModel { get; set; }

        /// <summary>
        /// 产品SN码
        /// </summary>
        public string ProductSN { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal? ProductCount { get; set; }

        /// <summary>
        /// 原往来单位产品ID
        /// </summary>
        public int? OldInterunitProductId { get; set; }

        /// <summary>
        /// 购买时间
        /// </summary>
        public DateTime? BuyTime { get; set; }

        /// <summary>
        /// 采购金额
        /// </summary>
        public decimal? BuyMoney { get; set; }

        /// <summary>
        /// 保修起始时间
        /// </summary>
        public DateTime? GuaranteeBeginTime { get; set; }

        /// <summary>
        /// 售后/保修政策
        /// </summary>
        public bool? IsAfterSales { get; set; }

        /// <summary>
        /// 消耗周期
        /// </summary>
        public int? ConsumptionCycle { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 操作状态
        /// </summary>
        public int? OperationStatus { get; set; }

        /// <summary>
        /// 操作状态名
        /// </summary>
        public string OperationStatusName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 最后编辑人
        /// </summary>
        public string CreatorTypeId { get; set; }

        /// <summary>
        /// 最后编辑人姓名
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 短文本1
        /// </summary>
        public string ShortText1 { get; set; }

        /// <summary>
        /// 短文本2
        /// </summary>
        public string ShortText2 { get; set; }

        /// <summary>
        /// 短文本3
        /// </summary>
        public string ShortText3 { get; set; }

        /// <summary>
        /// 短文本4
        /// </summary>
        public string ShortText4 { get; set; }

        /// <summary>
        /// 短文本5
        /// </summary>
        public string ShortText5 { get; set; }

        /// <summary>
        /// 长文本1
        /// </summary>
        public string LongText1 { get; set; }

        /// <summary>
        /// 长文本2
        /// </summary>
        public string LongText2 { get; set; }

        /// <summary>
        /// 长文本3
        /// </summary>
        public string LongText3 { get; set; }

        /// <summary>
        /// 长文本4
        /// </summary>
        public string LongText4 { get; set; }

        /// <summary>
        /// 长文本5
        /// </summary>
        public string LongText5 { get; set; }

        /// <summary>
        /// 数字1
        /// </summary>
        public int? NumberBox1 { get; set; }

        /// <summary>
        /// 数字2
        /// </summary>
        public int? NumberBox2 { get; set; }

        /// <summary>
        /// 数字3
        /// </summary>
        public int? NumberBox3 { get; set; }

        /// <summary>
        /// 数字4
        /// </summary>
        public int? NumberBox4 { get; set; }

        /// <summary>
        /// 数字5
        /// </summary>
        public int? NumberBox5 { get; set; }

        /// <summary>
        /// 日期时间1
        /// </summary>
        public DateTime? DatetimeBox1 { get; set; }

        /// <summary>
        /// 日期时间2
        /// </summary>
        public DateTime? DatetimeBox2 { get; set; }

        /// <summary>
        /// 下拉框1
        /// </summary>
        public int? ComBox1 { get; set; }

        /// <summary>
        /// 下拉框1名称
        /// </summary>
        public string ComBox1Name { get; set; }

        /// <summary>
        /// 下拉框2
        /// </summary>
        public int? ComBox2 { get; set; }

        /// <summary>
        /// 下拉框2名称
        /// </summary>
        public string ComBox2Name { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public InterunitProductSourceType? SourceType { get; set; }
        
        /// <summary>
        /// 来源编码
        /// </summary>
        public string SourceTypeId { get; set; }

        /// <summary>
        /// 来源名称
        /// </summary>
        public string SourceTypeName { get; set; }

        /// <summary>
        /// Neither constructor sets productInfo or productInfoStr, so both stay null until a caller
        /// assigns them.
        /// </summary>
        public ProductInfo productInfo { get; set; }
        
        public string productInfoStr { get; set; }


        /// <summary>
        /// 构造函数
        /// </summary>
        public InterunitProductInfo()
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public InterunitProductInfo(DataRow row)
        {
            // With a null row nothing is read and every property stays null, including SourceType
            // and SourceTypeName, unlike the non-null path, where both are always set.
            if (row != null)
            {
                // Every column name read below must match what the query returns, since the reader
                // looks each value up by name.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Id = reader.ReadInt("Id");
                this.InterunitTypeId = reader.ReadString("InterunitTypeId");
                this.InterunitName = reader.ReadString("InterunitName");
                this.ProductTypeId = reader.ReadString("ProductTypeId");
                this.ProductStandard = reader.ReadString("ProductStandard");
                this.ProductModel = reader.ReadString("ProductModel");
                this.ProductSN = reader.ReadString("ProductSN");
                // Quantity and purchase amount are read as decimals while the NumberBox custom
                // fields are read as ints; changing a column's type means changing its Read call
                // too.
                this.ProductCount = reader.ReadDecimal("ProductCount");
                this.OldInterunitProductId = reader.ReadInt("OldInterunitProductId");
                this.BuyTime = reader.ReadDateTime("BuyTime");
                this.BuyMoney = reader.ReadDecimal("BuyMoney");
                this.GuaranteeBeginTime = reader.ReadDateTime("GuaranteeBeginTime");
                this.ConsumptionCycle = reader.ReadInt("ConsumptionCycle");
                this.Remark = reader.ReadString("Remark");
                this.OperationStatus = reader.ReadInt("OperationStatus");
                this.CreateTime = reader.ReadDateTime("CreateTime");
                // CreatorTypeId must be read before the source-type block below, because the
                // fallback copies it into SourceTypeId; moving this line later would leave
                // SourceTypeId null for records treated as manually created.
                this.CreatorTypeId = reader.ReadString("CreatorTypeId");
                this.ShortText1 = reader.ReadString("ShortText1");
                this.ShortText2 = reader.ReadString("ShortText2");
                this.ShortText3 = reader.ReadString("ShortText3");
                this.ShortText4 = reader.ReadString("ShortText4");
                this.ShortText5 = reader.ReadString("ShortText5");
                this.LongText1 = reader.ReadString("LongText1");
                this.LongText2 = reader.ReadString("LongText2");
                this.LongText3 = reader.ReadString("LongText3");
                this.LongText4 = reader.ReadString("LongText4");
                this.LongText5 = reader.ReadString("LongText5");
                this.NumberBox1 = reader.ReadInt("NumberBox1");
                this.NumberBox2 = reader.ReadInt("NumberBox2");
                this.NumberBox3 = reader.ReadInt("NumberBox3");
                this.NumberBox4 = reader.ReadInt("NumberBox4");
                this.NumberBox5 = reader.ReadInt("NumberBox5");
                this.DatetimeBox1 = reader.ReadDateTime("DatetimeBox1");
                this.DatetimeBox2 = reader.ReadDateTime("DatetimeBox2");
                // The ComBox ids and their names come from separate columns, so the id and its
                // label are read independently and the row must carry both.
                this.ComBox1 = reader.ReadInt("ComBox1");
                this.ComBox2 = reader.ReadInt("ComBox2");
                this.ComBox1Name = reader.ReadString("ComBox1Name");
                this.ComBox2Name = reader.ReadString("ComBox2Name");
                // ProductName, CreatorName and OperationStatusName are display texts taken from
                // this same row, so the query has to supply them next to the stored ids.
                this.ProductName = reader.ReadString("ProductName");
                this.CreatorName = reader.ReadString("CreatorName");
                this.OperationStatusName = reader.ReadString("OperationStatusName");
                // Only values that name a member of InterunitProductSourceType are kept. For
                // example, a null column or a stored number outside the enum takes the else
                // branch, so SourceType becomes Creator and SourceTypeId becomes the creator's id
                // instead of the SourceTypeId column.
                int? sourceType = reader.ReadInt("SourceType");
                if (sourceType.HasValue && Enum.IsDefined(typeof(InterunitProductSourceType), sourceType.Value))
                {
                    this.SourceType = (InterunitProductSourceType)sourceType.Value;
                    // The SourceTypeId column is read only for a recognised source; otherwise it
                    // is ignored.
                    this.SourceTypeId = reader.ReadString("SourceTypeId");
                }
                else
                {
                    this.SourceType = InterunitProductSourceType.Creator;
                    this.SourceTypeId = this.CreatorTypeId;
                }
                // SourceType is never null at this point, so the label comes from the enum value
                // itself, and Creator gives the manual-creation label.
                this.SourceTypeName = InterunitProductEnumManage.GetSourceTypeName(this.SourceType);
                this.IsAfterSales = reader.ReadBool("IsAfterSales");
            }
        }
    }
}
