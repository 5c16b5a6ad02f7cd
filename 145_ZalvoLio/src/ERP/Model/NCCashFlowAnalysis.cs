/*
 * Defines two row models, HHDayBook and HHVerificationOfAccount, each built from a DataRow through
 * the field reader from DbFieldReaderFactory. Unlike the string-dated models, both keep Date as a
 * DateTime, which stays DateTime.MinValue when the column is null. HHDayBook picks some values by
 * testing whether other columns are empty, while HHVerificationOfAccount copies its columns
 * directly.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.ERP.Model
{
    public class HHDayBook
    {
        public HHDayBook()
        { 
            
        }
        public DateTime Date { get; set; }
        public string Number { get; set; }
        public string Vchtype { get; set; }
        public string VchCode { get; set; }
        public string VName { get; set; }
        public string DtypeId { get; set; }
        public string DName { get; set; }
        public decimal Total { get; set; }
        public string InputName1 { get; set; }
        public string PostName { get; set; }
      
        public string Summary { get; set; }
        public string Ename { get; set; }
        public string EtypeId { get; set; }
        /// <summary>
        /// deptId is read up to three times below, and whether it is empty decides which of EtypeId
        /// and DName gets a value.
        /// </summary>
        public HHDayBook(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                DateTime? d = reader.ReadDateTime("date");
                if (d.HasValue)
                {
                    this.Date = d.Value;
                }
                this.VchCode = reader.ReadString("VchCode");
                this.Number = reader.ReadString("Number");
                this.Vchtype = reader.ReadString("Vchtype");
                this.DtypeId = reader.ReadString("dTypeId");
                // EtypeId is filled only when deptId is null or empty. With a non-empty deptId it
                // stays null.
                if(string.IsNullOrEmpty(reader.ReadString("deptId")))
                {
                    this.EtypeId = reader.ReadString("EtypeId");
                }
                // If dTypeId gives null or empty, DeptID is used as a fallback for DtypeId. For
                // example, an empty dTypeId and a DeptID of D01 give a DtypeId of D01.
                if (string.IsNullOrEmpty(this.DtypeId))
                {
                    this.DtypeId = reader.ReadString("DeptID");
                }
                // DName comes from dType only when deptId is non-empty, so DName and EtypeId are
                // set under opposite conditions.
                if (!string.IsNullOrEmpty(reader.ReadString("deptId")))
                {
                    this.DName = reader.ReadString("dType");
                }
                // VName and Ename are assigned only for a non-empty cdjType or etype. Otherwise
                // they stay null rather than becoming an empty string.
                if (!string.IsNullOrEmpty(reader.ReadString("cdjType")))
                {
                    this.VName = reader.ReadString("cdjType");
                }
                if (!string.IsNullOrEmpty(reader.ReadString("etype")))
                {
                    this.Ename = reader.ReadString("etype");
                }
               
                // A null Total leaves 0.
                decimal? t = reader.ReadDecimal("Total");
                if (t.HasValue)
                {
                    this.Total = t.Value;
                }
                this.InputName1 = reader.ReadString("InputName1");
                this.PostName = reader.ReadString("PostName");
                this.Summary = reader.ReadString("Summary");
            }
        }
    }
    public class HHVerificationOfAccount
    {
        public DateTime Date { get; set; }
        public string Number { get; set; }
        public string Summary{ get; set; }
        public string AtypeId { get; set; }
        public string AfullName{ get; set; }
        public string Vchtype{ get; set; }
        public string VchName { get; set; }
        public decimal  Total { get; set; }
        /// <summary>
        /// These three nullable amounts are not read by the row constructor and stay null until a
        /// caller sets them.
        /// </summary>
        public Nullable< decimal> YingShouJian { get; set; }
        public Nullable<decimal> YingShouZeng { get; set; }
        public Nullable<decimal> Yingshou { get; set; }
        public string DtypeId { get; set; }
        public string VchCode { get; set; }

        public HHVerificationOfAccount() { }
       
        /// <summary>
        /// A null row leaves Date at DateTime.MinValue, Total at 0 and every string null.
        /// </summary>
        public HHVerificationOfAccount(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                DateTime? d = reader.ReadDateTime("date");
                if (d.HasValue)
                {
                    this.Date = d.Value;
                }
                this.Number = reader.ReadString("Number");
                this.Summary = reader.ReadString("Summary");
                this.AtypeId = reader.ReadString("AtypeId");
                this.Vchtype = reader.ReadString("Vchtype");
                // VchCode is read from the column spelled Vchcode, and DtypeId from DtypeId with
                // no fallback, unlike HHDayBook.
                this.VchCode = reader.ReadString("Vchcode");
                this.DtypeId = reader.ReadString("DtypeId");
                decimal? t = reader.ReadDecimal("Total");
                if (t.HasValue)
                {
                    this.Total = t.Value;
                }
                this.AfullName = reader.ReadString("AfullName");
                this.VchName = reader.ReadString("VchName");
            }
        
        
        
        }
    }
}
