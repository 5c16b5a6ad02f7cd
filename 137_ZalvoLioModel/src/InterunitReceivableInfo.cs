/*
 * Carries the receivable, received and outstanding amounts for one interunit, each split into
 * trade and contract parts. The row constructor fills the six stored amounts and turns null reads
 * into 0. The three totals are computed from those parts on every read rather than stored.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    [Serializable]
    public class InterunitReceivableInfo
    {
		/// <summary>
		/// 单位编号
		/// </summary>
        public string TypeID { get; set; }
		/// <summary>
		/// 单位名称
		/// </summary>
		public string Name{get;set;}
		/// <summary>
		/// 交易应收金额
		/// </summary>
		public decimal TradPrice{get;set;}
		/// <summary>
		/// 合同应收金额
		/// </summary>
		public decimal ContractPrice{get;set;}
		/// <summary>
		/// 合计应收金额
		/// </summary>
        public decimal SumPrice { get {return TradPrice + ContractPrice; } }
		/// <summary>
		/// 交易实收金额
		/// </summary>
		public decimal TradGatherPrice{get;set;}
		/// <summary>
		/// 合同实收金额
		/// </summary>
		public decimal ContractGatherPrice{get;set;}
        /// <summary>
        /// 合计实收金额
        /// </summary>
        public decimal GatherSumPrice { get { return TradGatherPrice + ContractGatherPrice; } }
        /// <summary>
        /// 交易欠款金额
        /// </summary>
		public decimal TradAccountPrice{get;set;}
		/// <summary>
		/// 合同欠款金额
		/// </summary>
		public decimal ContractAccountPrice{get;set;}
        /// <summary>
        /// 合计欠款金额
        /// </summary>
        public decimal AccountSumPrice { get { return TradAccountPrice + ContractAccountPrice; } }

        public InterunitReceivableInfo() { }

        public InterunitReceivableInfo(DataRow row)
        {
            // With a null row, TypeID and Name stay null, and all amounts, and so all totals, stay
            // 0.
            if (row == null) return;
            var reader = DbFieldReaderFactory.CreateReader(row);
            this.TypeID = reader.ReadString("TypeID");
            this.Name = reader.ReadString("Name");
            // Falling back to 0 keeps the totals defined: with TradPrice 100 and a null
            // ContractPrice, SumPrice reads 100.
            this.TradPrice = reader.ReadDecimal("TradPrice") ?? 0;
            this.ContractPrice = reader.ReadDecimal("ContractPrice") ?? 0;
            this.TradGatherPrice = reader.ReadDecimal("TradGatherPrice") ?? 0;
            this.ContractGatherPrice = reader.ReadDecimal("ContractGatherPrice") ?? 0;
            // Outstanding amounts are read as given, not derived, so AccountSumPrice need not
            // equal SumPrice minus GatherSumPrice.
            this.TradAccountPrice = reader.ReadDecimal("TradAccountPrice") ?? 0;
            this.ContractAccountPrice = reader.ReadDecimal("ContractAccountPrice") ?? 0;
        }
    }
}
