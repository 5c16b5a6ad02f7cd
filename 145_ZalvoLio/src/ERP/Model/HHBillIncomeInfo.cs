/*
 * Maps the header of a sales or retail bill from a DataRow, copying ids, text fields and the
 * total. The department id has a fallback column. A null row leaves all properties at their
 * defaults.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 销售单或者零售单主表（包括草单）.
    /// </summary>
    public class HHBillIncomeInfo
    {
        /// <summary>
        /// 单据号.
        /// </summary>
        public string Vchcode { get; set; }

        /// <summary>
        /// 单位名称（客户等）.
        /// </summary>
        public string Bname { get; set; }

        /// <summary>
        /// 单位编码（客户等）.
        /// </summary>
        public string BtypeId { get; set; }

        /// <summary>
        /// 经手人.
        /// </summary>
        public string EtypeId { get; set; }

        /// <summary>
        /// 经手人名称.
        /// </summary>
        public string Ename { get; set; }

        /// <summary>
        /// 所属部门名称.
        /// </summary>
        public string Dname { get; set; }

        /// <summary>
        /// 所属部门编码.
        /// </summary>
        public string DtypeId { get; set; }

        /// <summary>
        /// 备注.
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 摘要.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 仓库ID.
        /// </summary>
        public string KtypeId { get; set; }

        /// <summary>
        /// 仓库名称.
        /// </summary>
        public string Kname { get; set; }

        /// <summary>
        /// 合计数金额.
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 单据时间.
        /// </summary>
        public string Date { get; set; }

        public HHBillIncomeInfo()
        { }

        public HHBillIncomeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Vchcode = reader.ReadString("Vchcode");
                this.BtypeId = reader.ReadString("BtypeId");
                this.EtypeId = reader.ReadString("EtypeId");
                // DtypeId falls back to "deptId" when "DtypeId" is null or empty. For example,
                // DtypeId = "" and deptId = "d1" gives "d1", while a whitespace-only DtypeId
                // counts as present and is kept.
                this.DtypeId = reader.ReadString("DtypeId");
                if (string.IsNullOrEmpty(this.DtypeId))
                    this.DtypeId = reader.ReadString("deptId");
                // Summary and Comment come from same-named columns, with no fallback between them.
                this.Summary = reader.ReadString("Summary");
                this.Comment = reader.ReadString("Comment");
                this.KtypeId = reader.ReadString("KtypeId");
                // Total stays 0 when the column reads as null.
                decimal? Total = reader.ReadDecimal("Total");
                if (Total.HasValue)
                {
                    this.Total = Total.Value;
                }
                // Date is kept as the row's string and is not parsed into a DateTime.
                this.Date = reader.ReadString("Date");
            }
        }
    }
}
