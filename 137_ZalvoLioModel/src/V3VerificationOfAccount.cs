/*
 * Builds one account-check line from a DataRow: bill date, code, type, comment, a bill number id,
 * and four increase and decrease amounts. The amounts are nullable decimals, so a null column
 * keeps its property null rather than 0. BillName and the three YingShou properties are not read
 * from the row and stay null unless a caller sets them.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class V3VerificationOfAccount
    {
        public V3VerificationOfAccount()
        {

        }

        /// <summary>
        ///单据日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        ///单据号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        ///单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        ///单据类
        /// </summary>
        public string BillName { get; set; }

        /// <summary>
        ///备注
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        ///应收增加
        /// </summary>
        public decimal? Apadd { get; set; }


        /// <summary>
        ///应收减少
        /// </summary>
        public decimal? Apreduce { get; set; }

        /// <summary>
        /// 预收增加 
        /// </summary>
        public decimal? ArAdd { get; set; }

        /// <summary>
        /// 应付减少 
        /// </summary>
        public decimal? ArReduce { get; set; }

        /// <summary>
        /// 应收减
        /// </summary>
        public decimal? YingShouJian { get; set; }

        /// <summary>
        /// 应收增
        /// </summary>
        public decimal? YingShouZeng { get; set; }

        /// <summary>
        /// 应收余
        /// </summary>
        public decimal? YingshouYu { get; set; }

        /// <summary>
        /// 单据号Int
        /// </summary>
        public string BillNumberId { get; set; }


        public V3VerificationOfAccount(DataRow row)
        {
            // A null row leaves every property at its default.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // A null date leaves BillDate at DateTime.MinValue, because the property is not
                // nullable.
                DateTime? Date0 = reader.ReadDateTime("BillDate");
                if (Date0 != null)
                {
                    BillDate = (DateTime)Date0;
                }
                BillCode = reader.ReadString("BillCode");
                BillType = reader.ReadString("BillType");
                Comment = reader.ReadString("Comment");
                // The "billNumberId" column is kept as a string, and no numeric parse happens.
                BillNumberId = reader.ReadString("billNumberId");

                // The value is assigned only when it is non-null, so a null read leaves the
                // property null, and any sum over these values must handle null.
                decimal? Apadd0 = reader.ReadDecimal("Apadd");
                if (Apadd0 != null)
                {
                    Apadd = (decimal)Apadd0;
                }
                decimal? Apreduce0 = reader.ReadDecimal("Apreduce");
                if (Apreduce0 != null)
                {
                    Apreduce = (decimal)Apreduce0;
                }

                // ArAdd and ArReduce are read the same way as the two Ap amounts, and nothing is
                // netted or summed here.
                decimal? ArAdd0 = reader.ReadDecimal("ArAdd");
                if (ArAdd0 != null)
                {
                    ArAdd = (decimal)ArAdd0;
                }
                decimal? ArReduce0 = reader.ReadDecimal("ArReduce");
                if (ArReduce0 != null)
                {
                    ArReduce = (decimal)ArReduce0;
                }
            }
        }


    }
}
