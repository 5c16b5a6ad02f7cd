/*
 * Holds one bill header read from a DataRow. The row constructor wraps the row in an
 * ISqlDbFieldReader obtained from DbFieldReaderFactory and copies named columns into the
 * properties one by one. Several columns feed more than one property. The nullable date and
 * decimal reads replace a property's default only when a value comes back. A null row leaves every
 * property at its default, and so does the parameterless constructor.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 单据信息.
    /// </summary>
    public class A8BillInfo
    {
        /// <summary>
        /// 单据类型.
        /// </summary>
        public ZalvoLio.Model.A8BillType BillType { get; set; }

        /// <summary>
        /// 审核人.
        /// </summary>
        public string Checkman { get; set; }

        /// <summary>
        /// 制单人.
        /// </summary>
        public string Inputman { get; set; }

        /// <summary>
        /// 过账人.
        /// </summary>
        public string Postman { get; set; }

        /// <summary>
        /// 单据时间.
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单号.
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 经手人.
        /// </summary>
        public string Handler { get; set; }

        /// <summary>
        /// 所属公司.
        /// </summary>
        public string Oganization { get; set; }

        /// <summary>
        /// 所属部门.
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 单位.
        /// </summary>
        public string BName { get; set; }


        /// <summary>
        /// 客户Id.
        /// </summary>
        public string BtypeId { get; set; }

        /// <summary>
        /// 出库仓库Id.
        /// </summary>
        public string OutKtype { get; set; }


        /// <summary>
        /// 入库仓库Id.
        /// </summary>
        public string IncomeKtype { get; set; }

        /// <summary>
        /// 优惠金额.
        /// </summary>
        public decimal Preferencemoney { get; set; }

        /// <summary>
        /// 收款单类型.
        /// </summary>
        public string Atype { get; set; }

        /// <summary>
        /// 合计金额.
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 备注.
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// 描述.
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 构造函数.
        /// </summary>
        public A8BillInfo()
        { }

        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="row"></param>
        public A8BillInfo(DataRow row)
        {
            // With a null row the object keeps its defaults: null strings, DateTime.MinValue for
            // BillDate, zero decimals and the zero value of A8BillType.
            if (row != null)
            {
                // All reads below go through this one reader and pick values by column name.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.Checkman = reader.ReadString("checkman");
                this.Inputman = reader.ReadString("checkman");
                this.Postman = reader.ReadString("etype");
                // BillDate is a non-nullable DateTime, so a null date leaves it at
                // DateTime.MinValue rather than clearing it.
                DateTime? date = reader.ReadDateTime("BillDate");
                if (date.HasValue)
                {
                    this.BillDate = date.Value;
                }
                this.BillCode = reader.ReadString("BillCode");
                this.Handler = reader.ReadString("etype");
                this.Oganization = reader.ReadString("SFullName");
                // Department and BName are taken from the "dtype" and "btype" columns, not from id
                // columns.
                this.Department = reader.ReadString("dtype");
                this.BName = reader.ReadString("btype");
                this.BtypeId = reader.ReadString("BtypeId");
                this.OutKtype = reader.ReadString("kType");
                this.IncomeKtype = reader.ReadString("kType");
                // The local has the same name as the property, so the this. qualifier is what
                // keeps the assignment on the property. A null amount leaves Preferencemoney at 0.
                decimal? Preferencemoney = reader.ReadDecimal("Preferencemoney");
                if (Preferencemoney.HasValue)
                {
                    this.Preferencemoney = Preferencemoney.Value;
                }
                this.Atype = reader.ReadString("Atype");
                // TotalInMoney follows the same pattern and stays 0 when the column reads as null.
                decimal? TotalInMoney = reader.ReadDecimal("TotalInMoney");
                if (TotalInMoney.HasValue)
                {
                    this.TotalInMoney = TotalInMoney.Value;
                }
                this.Comment = reader.ReadString("Comment");
                this.Explain = reader.ReadString("Explain");
                // The integer from "billType" is cast straight to A8BillType with no check that it
                // is a defined member. If ReadInt yields no value, .Value throws
                // InvalidOperationException and no object is built, so this column has to read as
                // an integer.
                this.BillType = (ZalvoLio.Model.A8BillType)reader.ReadInt("billType").Value;
            }
        }
    }
}
