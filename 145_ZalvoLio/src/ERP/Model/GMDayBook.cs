using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 单据列表
    /// </summary>
    public class GMDayBook
    {
        /// <summary>
        /// Parameterless constructor for callers that fill the properties themselves.
        /// </summary>
        public GMDayBook()
        { }

        /// <summary>
        /// 单据时间.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 单号.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 是否核销.
        /// </summary>
        public string Vchtype { get; set; }

        /// <summary>
        /// 单据名称.
        /// </summary>
        public string VName { get; set; }

        /// <summary>
        /// 部门Id.
        /// </summary>
        public string DtypeId { get; set; }

        /// <summary>
        /// 部门名称.
        /// </summary>
        public string DName { get; set; }

        /// <summary>
        /// 客户名称.
        /// </summary>
        public string EName { get; set; }

        /// <summary>
        /// 制单人员.
        /// </summary>
        public string Pname { get; set; }


        /// <summary>
        /// 仓库名称.
        /// </summary>
        public string Kname { get; set; }

        /// <summary>
        /// 合计金额.
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 描述.
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 单据唯一ID.
        /// </summary>
        public string BillNumberId { get; set; }

        /// <summary>
        /// Fills one row of the bill list; a null row leaves all fields at their defaults.
        /// </summary>
        public GMDayBook(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // The date is read from the lower-case "date" column; a null leaves
                // DateTime.MinValue.
                DateTime? date = reader.ReadDateTime("date");
                if (date.HasValue)
                {
                    this.Date = date.Value;
                }
                this.Number = reader.ReadString("Number");
                this.Vchtype = reader.ReadString("Vchtype");
                // The names come from "VchName", "DName", "Pname" and "Ename", which differ from
                // the RENMETRADayBook column names.
                this.VName = reader.ReadString("VchName");
                this.DtypeId = reader.ReadString("dTypeId");
                this.DName = reader.ReadString("DName");
                this.Pname = reader.ReadString("Pname");
                this.Kname = reader.ReadString("Kname");
                this.EName = reader.ReadString("Ename");
                // BillNumberId comes from "vchcode".
                this.BillNumberId = reader.ReadString("vchcode");
                // A null total leaves zero.
                decimal? Total = reader.ReadDecimal("Total");
                if (Total.HasValue)
                {
                    this.Total = Total.Value;
                }
                this.Summary = reader.ReadString("Summary");
            }
        }
    }
}
