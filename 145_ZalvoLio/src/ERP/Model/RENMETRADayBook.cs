/*
 * Represents one row of a bill list read from a DataRow. It holds the date, number, type code,
 * display names, warehouse name, total and the row's "vchcode" as the bill id. A null row or the
 * parameterless constructor leaves all properties at their defaults.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 单据列表
    /// </summary>
    public class RENMETRADayBook
    {
        public RENMETRADayBook()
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

        public RENMETRADayBook(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // Date stays DateTime.MinValue when the column reads as null.
                DateTime? date = reader.ReadDateTime("Date");
                if (date.HasValue)
                {
                    this.Date = date.Value;
                }
                this.Number = reader.ReadString("Number");
                this.Vchtype = reader.ReadString("Vchtype");
                // VName, DName, Pname and EName are taken from the "cdjtype", "DfullName",
                // "inputname1" and "Etype" columns, not from columns named after the properties.
                this.VName = reader.ReadString("cdjtype");
                this.DtypeId = reader.ReadString("dTypeId");
                this.DName = reader.ReadString("DfullName");
                this.Pname = reader.ReadString("inputname1");
                this.Kname = reader.ReadString("Kname");
                this.EName = reader.ReadString("Etype");
                // BillNumberId holds the row's "vchcode" value.
                this.BillNumberId = reader.ReadString("vchcode");
                // Total keeps 0 when the column is null.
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
