/*
 * Represents one row of a bill list read from a DataRow through an ISqlDbFieldReader. It keeps the
 * bill date, type, code, id columns, totals and text fields. A null row or the parameterless
 * constructor leaves all properties at their defaults.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 单据列表
    /// </summary>
    public class A8DayBook
    {

        /// <summary>
        /// Leaves every property at its default so that a caller can fill the object by hand.
        /// </summary>
        public A8DayBook()
        { }
        /// <summary>
        /// 单据时间.
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单据类型.
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 单据名称.
        /// </summary>
        public string BillName { get; set; }

        /// <summary>
        /// 单号.
        /// </summary>
        public string Billcode { get; set; }

        /// <summary>
        /// 客户Id.
        /// </summary>
        public string DtypeId { get; set; }

        /// <summary>
        /// 客户名称.
        /// </summary>
        public string DName { get; set; }


        /// <summary>
        /// 员工Id.
        /// </summary>
        public string Etype { get; set; }

        /// <summary>
        /// 员工名称.
        /// </summary>
        public string Ename { get; set; }

        /// <summary>
        /// 部门Id.
        /// </summary>
        public string Btype { get; set; }


        /// <summary>
        /// 部门名称.
        /// </summary>
        public string BName { get; set; }


        /// <summary>
        /// 总数量.
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 总金额.
        /// </summary>
        public decimal TotalMoney { get; set; }


        /// <summary>
        /// 备注.
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// 描述.
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 单据唯一ID.
        /// </summary>
        public string BillNumberId { get; set; }

        public A8DayBook(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // BillDate stays DateTime.MinValue when the date reads as null.
                DateTime? date = reader.ReadDateTime("BillDate");
                if (date.HasValue)
                {
                    this.BillDate = date.Value;
                }
                this.BillType = reader.ReadString("BillType");
                this.Billcode = reader.ReadString("Billcode");
                // DtypeId prefers the "DtypeId" column and falls back to "DtypeId1" when the first
                // is null or empty. For example, DtypeId = "" and DtypeId1 = "x" gives "x", while
                // a whitespace-only first value is kept. The first column is read twice, once to
                // test it and once to assign it.
                this.DtypeId = !string.IsNullOrEmpty(reader.ReadString("DtypeId")) ? reader.ReadString("DtypeId") : reader.ReadString("DtypeId1");
                this.Etype = reader.ReadString("Etype");
                this.Btype = reader.ReadString("Btype");
                // TotalQty and TotalMoney each keep 0 when their columns read as null.
                decimal? TotalQty = reader.ReadDecimal("TotalQty");
                if (TotalQty.HasValue)
                {
                    this.TotalQty = TotalQty.Value;
                }
                decimal? TotalMoney = reader.ReadDecimal("TotalMoney");
                if (TotalMoney.HasValue)
                {
                    this.TotalMoney = TotalMoney.Value;
                }
                this.Explain = reader.ReadString("Explain");
                this.Comment = reader.ReadString("Comment");
                this.BillNumberId = reader.ReadString("BillNumberId");
            }
        }
    }
}
