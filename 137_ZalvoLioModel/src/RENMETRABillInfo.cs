/*
 * Holds one bill header read from a DataRow. It carries a bill type, people, a date, a code,
 * organization and department, unit and warehouse ids, money amounts, a comment, a summary and an
 * explanation. Plain text columns are copied directly. Nullable date and decimal columns are
 * assigned only when not null, so a null BillDate leaves DateTime.MinValue and null amounts leave
 * zero. BillType is set last from the "vchType" integer, and a null there leaves the enum's
 * default value.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class  RENMETRABillInfo 
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public RENMETRABillType BillType { get; set; }

        public string Summary { get; set; }

        
        public string EtypeId { get; set; }
        public string KtypeId { get; set; }
        //仓库名称
        public string KName { get; set; }
        //经理名称
        public string EName { get; set; }
        //部门名称
        public string DName { get; set; }
        /// <summary>
        /// The row constructor does not read KName, EName and DName, so they stay null unless
        /// assigned elsewhere.
        /// </summary>
        public string Checkman { get; set; }
        public string Inputman { get; set; }
        public string Postman { get; set; }
        public DateTime BillDate { get; set; }
        public string BillCode { get; set; }
        public string Handler { get; set; }
        /// <summary>
        /// Oganization is filled from the "SFullName" column.
        /// </summary>
        public string Oganization { get; set; }
        /// <summary>
        /// Department is filled from the "dtype" column.
        /// </summary>
        public string Department { get; set; }
        public string  BName { get; set; }
        public string BtypeId { get; set; }
        public string  OutKtype { get; set; }
        public string IncomeKtype { get; set; }
        /// <summary>
        /// Preferencemoney and TotalInMoney are decimals that stay at zero when their columns are
        /// null.
        /// </summary>
        public decimal  Preferencemoney { get; set; }
        public string  Atype { get; set; }
        public decimal  TotalInMoney { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }

        public RENMETRABillInfo()
        {
        }

        public RENMETRABillInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                Checkman = reader.ReadString("checkman");
                Inputman = reader.ReadString("checkman");
                Postman = reader.ReadString("etype");
                DateTime? billDate = reader.ReadDateTime("BillDate");
                // A null BillDate column leaves BillDate at DateTime.MinValue, since the property
                // is not nullable.
                if (billDate != null) this.BillDate = (DateTime)billDate;
                
                BillCode = reader.ReadString("BillCode");
                Handler = reader.ReadString("etype");
                EtypeId = reader.ReadString("etypeId");
                Oganization = reader.ReadString("SFullName");
                Department = reader.ReadString("dtype");
                BName = reader.ReadString("btype");
                BtypeId = reader.ReadString("BtypeId");
                OutKtype = reader.ReadString("kTypeId");
                IncomeKtype = reader.ReadString("kTypeId");
                KtypeId = reader.ReadString("kTypeId");
                decimal? preferenceMoney = reader.ReadDecimal("Preferencemoney");
                if (preferenceMoney != null) this.Preferencemoney = (decimal)preferenceMoney;
                // Atype is read as a string and is not converted.
                Atype = reader.ReadString("Atype");
                decimal? total = reader.ReadDecimal("TotalInMoney");
                if (total != null) this.TotalInMoney = (decimal)total;
                Comment = reader.ReadString("Comment");
                Summary = reader.ReadString("Summary");
                // Comment, Summary and Explain are three separate text columns copied as read.
                Explain = reader.ReadString("Explain");

                // The integer in "vchType" is cast straight to RENMETRABillType; a value with no
                // matching member still casts and is kept as a bare number.
                int? vchType = reader.ReadInt("vchType");
                if (vchType != null) this.BillType = (RENMETRABillType)vchType;
                
            }
        }
    }
}
