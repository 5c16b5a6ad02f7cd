/*
 * Holds one income bill row as flat properties and fills them from a DataRow through a field
 * reader from DbFieldReaderFactory. Date columns become yyyy-MM-dd text, money columns become
 * decimals, and every other column is copied as a string read under the property's own name. Each
 * typed value is assigned only when the reader returns one, so a missing value leaves the property
 * at its default.
 */
using System;
using System.Data;
using ZalvoLio.Common.TypeConvert;

namespace ZalvoLio.ERP.Model
{
    public class K3BillIncome
    {
        public string FinterId { get; set; } 
        public string Fdate { get; set; }
        public string FFincdate { get; set; } 
        public string FBilltype { get; set; } 
        public string FNumber { get; set; } 
        public string FsubBillType { get; set; } 
        public string FAccountName { get; set; }
        public string FExplanation { get; set; } 
        public string FcontractNo { get; set; }
        public string FdeptName { get; set; }
        public string FempName { get; set; } 
        public decimal FMustRPAmountFor { get; set; } 
        public decimal FRPAmountFor { get; set; }
        public decimal FMustRPAmount { get; set; }
        public decimal FRPAmount { get; set; }
        public decimal FEndBalanceFor { get; set; } 



        /// <summary>
        /// Leaves every string null and every amount at 0, for callers that fill the properties by
        /// hand.
        /// </summary>
        public K3BillIncome()
        { 
        }
        /// <summary>
        /// A null row yields the same empty object as the parameterless constructor. Otherwise each
        /// property is looked up by a column of the same name, so renaming a property does not
        /// change which column is read.
        /// </summary>
        public K3BillIncome(DataRow row)
        {
            if (row != null)
            {
                var reader = Common.DataReader.DbFieldReaderFactory.CreateReader(row);

                this.FinterId = reader.ReadString("FinterId");
                  // One nullable DateTime is reused for both date columns. A null result leaves
                  // the string property null, and the yyyy-MM-dd format drops any time of day.
                  DateTime? d= reader.ReadDateTime("Fdate");
                  if (d.HasValue)
                  {
                      this.Fdate = d.Value.ToString("yyyy-MM-dd");
                  }
                  d = reader.ReadDateTime("FFincdate");
                  if (d.HasValue)
                  {
                      this.FFincdate = d.Value.ToString("yyyy-MM-dd");
                  }
                this.FBilltype = reader.ReadString("FBilltype");
                this.FNumber = reader.ReadString("FNumber");
                this.FsubBillType = reader.ReadString("FsubBillType");
                this.FAccountName = reader.ReadString("FAccountName");
                this.FExplanation = reader.ReadString("FExplanation");
                this.FcontractNo = reader.ReadString("FcontractNo");
                this.FdeptName = reader.ReadString("FdeptName");
                this.FempName = reader.ReadString("FempName");
                // The five amounts share one nullable decimal. A null column leaves the property
                // at 0, so a null FRPAmount and a stored 0 look the same to callers. The order in
                // which the amounts are read does not change the result.
                decimal? t = reader.ReadDecimal("FMustRPAmountFor");
                if (t.HasValue)
                {
                    this.FMustRPAmountFor = t.Value;
                }
                t = reader.ReadDecimal("FEndBalanceFor");
                if (t.HasValue)
                {
                    this.FEndBalanceFor = t.Value;
                }
                t = reader.ReadDecimal("FRPAmountFor");
                if (t.HasValue)
                {
                    this.FRPAmountFor = t.Value;
                }
                t = reader.ReadDecimal("FMustRPAmount");
                if (t.HasValue)
                {
                    this.FMustRPAmount = t.Value;
                }
                t = reader.ReadDecimal("FRPAmount");
                if (t.HasValue)
                {
                    this.FRPAmount = t.Value;
                }
            }
        }
    }
}
