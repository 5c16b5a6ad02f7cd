/*
 * Turns one row of an account reconciliation query into an object. The DataRow constructor reads
 * the bill date, code, type, comment and id, plus four nullable amounts for increases and
 * decreases in payables and receivables. Unlike the other models, these amounts are decimal?, so a
 * null column leaves null rather than 0 and a missing value stays distinct from zero.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.ERP.Model
{
    public class V3VerificationOfAccount
    {
        public V3VerificationOfAccount()
        {

        }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// 往来对象
        /// </summary>
        public string BillName { get; set; }

        /// <summary>
        /// 简码
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 应付增加
        /// </summary>
        public decimal? Apadd { get; set; }
        /// <summary>
        /// 应付减少
        /// </summary>
        public decimal? Apreduce { get; set; }
        /// <summary>
        /// 应收增加
        /// </summary>
        public decimal? ArAdd { get; set; }
        /// <summary>
        /// 应收减少
        /// </summary>
        public decimal? ArReduce { get; set; }
        /// <summary>
        /// 应收减少
        /// </summary>
        public decimal? YingShouJian { get; set; }
        /// <summary>
        /// 应收增加
        /// </summary>
        public decimal? YingShouZeng { get; set; }
        /// <summary>
        /// 预收减少
        /// </summary>
        public decimal? YingshouYu { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillNumberId { get; set; }



        /// <summary>
        /// Reads the row through a field reader from DbFieldReaderFactory; a null row leaves
        /// BillDate at DateTime.MinValue and every other property null.
        /// </summary>
        public V3VerificationOfAccount(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                DateTime? date = reader.ReadDateTime("BillDate");
                if (date.HasValue)
                {
                    BillDate = date.Value;
                }
                BillCode = reader.ReadString("BillCode");
                BillType = reader.ReadString("BillType");
                Comment = reader.ReadString("Comment");
                // BillNumberId is read from the column spelled "billNumberId", with a lowercase
                // first letter.
                BillNumberId = reader.ReadString("billNumberId");
                // The local variable has the same name as the property, so "this." is needed to
                // reach the property. Because the property is decimal?, skipping the assignment on
                // null gives the same result as assigning null directly.
                decimal? Apadd = reader.ReadDecimal("Apadd");
                if (Apadd.HasValue)
                {
                    this.Apadd = Apadd.Value;
                }
                // Apreduce follows the same pattern as Apadd, through a local of a different name.
                decimal? yingfujian = reader.ReadDecimal("Apreduce");
                if (yingfujian.HasValue)
                {
                    this.Apreduce = yingfujian.Value;
                }
                // The two receivable amounts, ArAdd and ArReduce, follow the same null-stays-null
                // rule.
                decimal? ArAdd = reader.ReadDecimal("ArAdd");
                if (ArAdd.HasValue)
                {
                    this.ArAdd = ArAdd.Value;
                }

                decimal? ArReduce = reader.ReadDecimal("ArReduce");
                if (ArReduce.HasValue)
                {
                    this.ArReduce = ArReduce.Value;
                }
            }
        }
    }
}
