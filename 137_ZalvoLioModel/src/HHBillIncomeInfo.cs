/*
 * Holds one income bill header read from a DataRow. The header has a bill code, unit, handler,
 * department and warehouse ids, a summary, a comment, a total and a date. A null row leaves every
 * property at its default, and a null total leaves zero.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class HHBillIncomeInfo
    {
        public string Vchcode { get; set; }
        /// <summary>
        /// The row constructor reads only the id columns. Bname, Ename, Dname and Kname stay null
        /// unless assigned elsewhere.
        /// </summary>
        public string Bname { get; set; }
        public string BtypeId { get; set; }

        //经办人名称
        public string Ename { get; set; }
        public string EtypeId { get; set; }

        //部门名称
        public string  Dname { get; set; }

        public string DtypeId { get; set; }

        public string Summary { get; set; }
        public string Comment { get; set; }
        public string KtypeId { get; set; }

        //仓库名称
        public string Kname { get; set; }
        public decimal Total { get; set; }

        /// <summary>
        /// Date is kept as the string the reader returns and is not parsed into a DateTime.
        /// </summary>
        public string Date { get; set; }

        public HHBillIncomeInfo()
        { 
        }

        public HHBillIncomeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                Vchcode = reader.ReadString("Vchcode");
                BtypeId = reader.ReadString("BtypeId");
                EtypeId = reader.ReadString("EtypeId");
                DtypeId = reader.ReadString("DtypeId");
                // A null or empty "DtypeId" falls back to the "deptId" column. A whitespace-only
                // value is kept, because only IsNullOrEmpty is checked.
                if (string.IsNullOrEmpty(DtypeId))
                    DtypeId = reader.ReadString("deptId");
                Summary = reader.ReadString("Summary");
                Comment = reader.ReadString("Comment");
                KtypeId = reader.ReadString("KtypeId");
                decimal? total = reader.ReadDecimal("Total");
                if (total != null)
                    this.Total = (decimal)total;
                Date = reader.ReadString("Date");
            }
        }
    }
}
