using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One product line of an order or contract; TypeID tells the two apart.
    /// </summary>
    public class ContractProductInfo
    {
        /// <summary>
        /// 产品编号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int? Qty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 折扣（单位：%）
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Sum { get; set; }

        /// <summary>
        /// 保修结束日期
        /// </summary>
        public string Field1 { get; set; }

        /// <summary>
        /// 产品类别
        /// </summary>
        public string Classification1Name { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 产品说明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// 签收人
        /// </summary>
        public string SignEmployeeName { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        public string InterunitName { get; set; }
        /// <summary>
        /// 主题
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 所属部门
        /// </summary>
        public string Department { get; set; }
        /// <summary>
        /// 签收时间
        /// </summary>
        public DateTime? SignDate { get; set; }

        /// <summary>
        /// 合同状态 executing（执行中） review（审核中） unsatisfied（不满意） 
        /// satisfied（满意） notsigned（未签收） discard（废弃）
        /// </summary>
        public string contrStatus { get; set; }
        
        /// <summary>
        /// 类型 1：订单 2：合同
        /// </summary>
        public string TypeID { get; set; }
        public ContractProductInfo()
        { 
            
        }

        /// <summary>
        /// Unlike the other row constructors this one has no null check, and only the product
        /// columns are read; sign, company and status fields stay unset.
        /// </summary>
        public ContractProductInfo(DataRow row)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.SerialNumber= reader.ReadString("SerialNumber");
            this.Name= reader.ReadString("Name");
            this.Qty= reader.ReadInt("Qty");
            this.Price= reader.ReadDecimal("Price");
            // Discount is a percentage, not a fraction.
            this.Discount =reader.ReadDecimal("Discount");
            this.Sum= reader.ReadDecimal("Sum");
            // Field1 holds the warranty end date as text, not a DateTime.
            this.Field1= reader.ReadString("Field1");
            this.Classification1Name = reader.ReadString("Classification1Name");
            this.Unit= reader.ReadString("Unit");
            this.Description= reader.ReadString("Description");
            this.Note = reader.ReadString("Note");

        }
    }
}
