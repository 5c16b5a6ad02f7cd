/*
 * Builds one income bill header from a DataRow: identifiers, dates, bill type, counterparty,
 * department, employee, the must and actual amounts in two column sets, and the end balance. Dates
 * become "yyyy-MM-dd" strings and amounts are copied as read; no amount is derived from another. A
 * column that reads as null leaves its string null or its amount at 0.
 */
using System;
using System.Data;

using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
   public class K3BillIncome
   {
       /// <summary>
       /// id
       /// </summary>
        public string FinterId { get; set; }
  
        /// <summary>
        /// 单据日期
        /// </summary>
        public string Fdate { get; set; }

        /// <summary>
        /// 会计年度
        /// </summary>
        public string FFincdate { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string FBilltype { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string FNumber { get; set; }


        /// <summary>
        /// 审核人
        /// </summary>
        public string FsubBillType { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string FAccountName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string FExplanation { get; set; }

        /// <summary>
        /// 合同编号
        /// </summary>
        public string FcontractNo { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string FdeptName { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public string FempName { get; set; }

        /// <summary>
        /// 开业金额(本币)
        /// </summary>
        public decimal FMustRPAmountFor { get; set; }


        /// <summary>
        /// 实际金额
        /// </summary>
        public decimal FRPAmountFor { get; set; }

        /// <summary>
        /// 开业金额（系统币）
        /// </summary>
        public decimal FMustRPAmount { get; set; }

        /// <summary>
        /// 实际金额（系统币）
        /// </summary>
        public decimal FRPAmount { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        public decimal FEndBalanceFor { get; set; }

        public K3BillIncome()
        {
            
        }

        /// <summary>
        /// A null row leaves every property at its default.
        /// </summary>
        public K3BillIncome(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                FinterId = reader.ReadString("FinterId");
                // Dates are read as DateTime and stored as text: a four-digit year, then a
                // two-digit month and a two-digit day, separated by hyphens. A null read leaves
                // the string null, not empty.
                DateTime? Fdate0 = reader.ReadDateTime("Fdate");
                if (Fdate0 != null)
                {
                    Fdate = ((DateTime) Fdate0).ToString("yyyy-MM-dd");
                }
                // The fiscal date column goes through the same conversion.
                DateTime? FFincdate0 = reader.ReadDateTime("FFincdate");
                if (FFincdate0 != null)
                {
                    FFincdate = ((DateTime) FFincdate0).ToString("yyyy-MM-dd");
                }
                // String columns are copied straight from the reader, with no trimming and no
                // empty check.
                FBilltype = reader.ReadString("FBilltype");
                FNumber = reader.ReadString("FNumber");
                FsubBillType = reader.ReadString("FsubBillType");
                FAccountName = reader.ReadString("FAccountName");
                FExplanation = reader.ReadString("FExplanation");
                FcontractNo = reader.ReadString("FcontractNo");
                FdeptName = reader.ReadString("FdeptName");
                FempName = reader.ReadString("FempName");


                // Each amount is copied only when ReadDecimal returns a value, so a null read
                // becomes 0.
                decimal? FMustRPAmountFor0 = reader.ReadDecimal("FMustRPAmountFor");
                if (FMustRPAmountFor0 != null)
                {
                    FMustRPAmountFor = (decimal)FMustRPAmountFor0;
                }

                // The end balance comes from its own column; it is not computed from the must and
                // actual amounts read around it.
                decimal? FEndBalanceFor0 = reader.ReadDecimal("FEndBalanceFor");
                if (FEndBalanceFor0 != null)
                {
                    FEndBalanceFor = (decimal)FEndBalanceFor0;
                }


                decimal? FRPAmountFor0 = reader.ReadDecimal("FRPAmountFor");
                if (FRPAmountFor0 != null)
                {
                    FRPAmountFor = (decimal)FRPAmountFor0;
                }

                // The plain FMustRPAmount and FRPAmount columns are kept apart from their "For"
                // counterparts, and no conversion between the two sets happens here.
                decimal? FMustRPAmount0 = reader.ReadDecimal("FMustRPAmount");
                if (FMustRPAmount0 != null)
                {
                    FMustRPAmount = (decimal)FMustRPAmount0;
                }

                decimal? FRPAmount0 = reader.ReadDecimal("FRPAmount");
                if (FRPAmount0 != null)
                {
                    FRPAmount = (decimal)FRPAmount0;
                }


            }



        }

    }
}
