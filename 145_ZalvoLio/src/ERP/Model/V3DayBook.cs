/*
 * Turns one journal row into an object holding the bill date, type and code, department,
 * salesperson and counterpart codes, totals and texts. Two properties use fallback columns:
 * DtypeId takes "DtypeId1" when "DtypeId" is null or empty, and CheckEname takes "CheckE" when
 * "CheckEname" is. The decimal totals stay 0 when their column is null. A null row, or the
 * parameterless constructor, leaves every property at its default.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.ERP.Model
{
    public class V3DayBook
    {
        public V3DayBook()
        {

        }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }
        public string BillName { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string Billcode { get; set; }
        /// <summary>
        /// 部门编码
        /// </summary>
        public string DtypeId { get; set; }
        public string DName { get; set; }
        /// <summary>
        /// 业务员编码
        /// </summary>
        public string Etype { get; set; }
        public string Ename { get; set; }
        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string Btype { get; set; }
        public string BName { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 金额（入库）
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 简码
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 单据Id
        /// </summary>
        public string BillNumberId { get; set; }

        /// <summary>
        /// Filled from "CheckEname", or from "CheckE" when the first is null or empty.
        /// </summary>
        public string CheckEname { get; set; }

        public string Atype { get; set; }

        public string AtypeName { get; set; }
        /// <summary>
        /// The constructor that reads a row; it stands after the property list but runs the same as
        /// if it stood first.
        /// </summary>
        public V3DayBook(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                DateTime? date = reader.ReadDateTime("BillDate");
                if (date.HasValue)
                {
                    BillDate = date.Value;
                }
                BillType = reader.ReadString("BillType");
                Billcode = reader.ReadString("Billcode");
                // IsNullOrEmpty sees only null and "" as missing, so a whitespace-only "DtypeId"
                // is kept as is. For example, "" in DtypeId and "D01" in DtypeId1 give DtypeId =
                // "D01". The chosen column is read a second time to take its value.
                DtypeId = !string.IsNullOrEmpty(reader.ReadString("DtypeId")) ? reader.ReadString("DtypeId") : reader.ReadString("DtypeId1");
                Etype = reader.ReadString("Etype");
                Btype = reader.ReadString("Btype");
                Atype = reader.ReadString("Atype");
                // Each total is read twice: once to test for null and once for the cast, which
                // cannot fail because the value was just shown to be non-null.
                if (reader.ReadDecimal("TotalQty") != null)
                {
                    TotalQty = (decimal)reader.ReadDecimal("TotalQty");
                }
                if (reader.ReadDecimal("TotalMoney") != null)
                {
                    TotalMoney = (decimal)reader.ReadDecimal("TotalMoney");
                }
                if (reader.ReadDecimal("TotalInMoney") != null)
                {
                    TotalInMoney = (decimal)reader.ReadDecimal("TotalInMoney");
                }
                Explain = reader.ReadString("Explain");
                Comment = reader.ReadString("Comment");
                BillNumberId = reader.ReadString("BillNumberId");
                // Uses the same fallback rule as DtypeId: "CheckE" is used only when "CheckEname"
                // is null or exactly "".
                CheckEname = !string.IsNullOrEmpty(reader.ReadString("CheckEname")) ? reader.ReadString("CheckEname") : reader.ReadString("CheckE");
                AtypeName = reader.ReadString("AtypeName");
            }
        }
    }
}
