/*
 * Builds one line of a sales bill from a DataRow: item code, name and model, auxiliary property,
 * base and secondary units, quantities, plan, consign and discount prices and amounts, stock,
 * date, period, and source and order bill numbers. Each property mirrors one column. Ints go
 * through ReadInt and decimals through ReadDecimal, and both stay 0 when the read is null, while
 * strings are copied as read. Only the delivery date is turned into text; no amount, quantity or
 * rate is computed from another.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    public class K3GridSell
    {

        /// <summary>
        /// 物料编码
        /// </summary>
        public string FitemIdNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string FitemIdName { get; set; }

        /// <summary>
        /// 物料类别
        /// </summary>
        public string FitemModel { get; set; }

        /// <summary>
        /// 物料属性编码
        /// </summary>
		public string FAuxPropIDNumber { get; set; }

        /// <summary>
        /// 基本单位
        /// </summary>
        public string FbaseUnit { get; set; }

        /// <summary>
        /// 物料属性名称
        /// </summary>
        public string FAuxPropIDName { get; set; }

        /// <summary>
        /// 基本应发数量
        /// </summary>
        public int FauxQtyMUst { get; set; }

        /// <summary>
        /// 基本实发数量
        /// </summary>
        public int Fauxqty { get; set; }

        /// <summary>
        /// 辅助单位
        /// </summary>
        public string FSecUnitId { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal FsecCoefficient { get; set; }

        /// <summary>
        /// 辅助单位实发数量
        /// </summary>
        public int FsecQty { get; set; }

        /// <summary>
        /// 基本单位计划价
        /// </summary>
        public decimal FauxPlanPrice { get; set; }

        /// <summary>
        /// 计划金额
        /// </summary>
        public decimal FPlanAmount { get; set; }

        /// <summary>
        /// 基本单位单价
        /// </summary>
        public decimal FauxPrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Famount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Fnote { get; set; }

        /// <summary>
        /// 出库日期
        /// </summary>
        public string FkfDate { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public string Fkfperiod { get; set; }

        /// <summary>
        /// 发货仓库
        /// </summary>
        public string FdcStockIdName { get; set; }

        /// <summary>
        /// 不含税执行价
        /// </summary>
        public decimal FconsignPrice { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal FdiscountRate { get; set; }

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal FdiscountAmount { get; set; }

        /// <summary>
        /// 不含税执行金额
        /// </summary>
        public decimal FconsignAmount { get; set; }

        /// <summary>
        /// 源单编号
        /// </summary>
        public string FsourceBillno { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string ForderBillno { get; set; }

        /// <summary>
        /// 基本可开票数量
        /// </summary>
        public int FauxQtyInvoice { get; set; }

        /// <summary>
        /// 可开票数量
        /// </summary>
        public int FqtyInvoice { get; set; }

        public K3GridSell()
        {
        }

        public K3GridSell(DataRow row)
        {
            // A null row leaves all properties at their defaults.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // These six identity and unit columns are copied as plain strings, with no empty
                // check.
                FitemIdNumber = reader.ReadString("FitemIdNumber");
                FitemIdName = reader.ReadString("FitemIdName");
                FitemModel = reader.ReadString("FitemModel");
                FAuxPropIDNumber = reader.ReadString("FAuxPropIDNumber");
                FbaseUnit = reader.ReadString("FbaseUnit");
                FAuxPropIDName = reader.ReadString("FAuxPropIDName");
                // The must quantity and the actual quantity both go through ReadInt into int
                // properties, so only whole values are held; a null read leaves 0.
                int? FauxQtyMUst0 = reader.ReadInt("FauxQtyMUst");
                if (FauxQtyMUst0!=null)
                {
                    FauxQtyMUst = (int)FauxQtyMUst0;

                }
                int? Fauxqty0 = reader.ReadInt("Fauxqty");
                if (Fauxqty0 != null)
                {
                    Fauxqty = (int)Fauxqty0;

                }
                // The secondary unit is text. Its coefficient and quantity follow as separate
                // reads, and FsecQty is not computed from Fauxqty and FsecCoefficient.
                FSecUnitId = reader.ReadString("FSecUnitId");
                // The conversion rate is a decimal, and a null read leaves it at 0.
                decimal? FsecCoefficient0 = reader.ReadDecimal("FsecCoefficient");
                if (FsecCoefficient0 != null)
                {
                    FsecCoefficient = (decimal)FsecCoefficient0;

                }
                int? FsecQty0 = reader.ReadInt("FsecQty");
                if (FsecQty0 != null)
                {
                    FsecQty = (int)FsecQty0;

                }
                // Plan price and plan amount are read independently; the amount is not checked
                // against price times quantity.
                decimal? FauxPlanPrice0 = reader.ReadDecimal("FauxPlanPrice");
                if (FauxPlanPrice0 != null)
                {
                    FauxPlanPrice = (decimal)FauxPlanPrice0;

                }
                decimal? FPlanAmount0 = reader.ReadDecimal("FPlanAmount");
                if (FPlanAmount0 != null)
                {
                    FPlanAmount = (decimal)FPlanAmount0;

                }
                // Unit price and amount likewise come from their own columns.
                decimal? FauxPrice0 = reader.ReadDecimal("FauxPrice");
                if (FauxPrice0 != null)
                {
                    FauxPrice = (decimal)FauxPrice0;

                }
                decimal? Famount0 = reader.ReadDecimal("Famount");
                if (Famount0 != null)
                {
                    Famount = (decimal)Famount0;

                }
                Fnote = reader.ReadString("Fnote");
                // The delivery date becomes "yyyy-MM-dd" text, and a null read leaves FkfDate
                // null.
                DateTime? FkfDate0 = reader.ReadDateTime("FkfDate");
                if (FkfDate0 != null)
                {
                    FkfDate = ((DateTime)FkfDate0).ToString("yyyy-MM-dd");
                }
                // Unlike FkfDate, the period is copied as a string with no date conversion.
                Fkfperiod = reader.ReadString("Fkfperiod");
                FdcStockIdName = reader.ReadString("FdcStockIdName");
                // Consign price, discount rate, discount amount and consign amount are four
                // independent reads, and none of them is derived from the others.
                decimal? FconsignPrice0 = reader.ReadDecimal("FconsignPrice");
                if (FconsignPrice0 != null)
                {
                    FconsignPrice = (decimal)FconsignPrice0;

                }
                // The discount rate is stored as the raw decimal from the column, and its scale is
                // not changed here.
                decimal? FdiscountRate0 = reader.ReadDecimal("FdiscountRate");
                if (FdiscountRate0 != null)
                {
                    FdiscountRate = (decimal)FdiscountRate0;

                }
                decimal? FdiscountAmount0 = reader.ReadDecimal("FdiscountAmount");
                if (FdiscountAmount0 != null)
                {
                    FdiscountAmount = (decimal)FdiscountAmount0;

                }
                decimal? FconsignAmount0 = reader.ReadDecimal("FconsignAmount");
                if (FconsignAmount0 != null)
                {
                    FconsignAmount = (decimal)FconsignAmount0;

                }
                // Source and order bill numbers are copied as strings.
                FsourceBillno = reader.ReadString("FsourceBillno");
                ForderBillno = reader.ReadString("ForderBillno");
                // The base and plain invoiceable quantities are read like the other quantities: as
                // ints, with a null read giving 0.
                int? FauxQtyInvoice0 = reader.ReadInt("FauxQtyInvoice");
                if (FauxQtyInvoice0 != null)
                {
                    FauxQtyInvoice = (int)FauxQtyInvoice0;

                }
                int? FqtyInvoice0 = reader.ReadInt("FqtyInvoice");
                if (FqtyInvoice0 != null)
                {
                    FqtyInvoice = (int)FqtyInvoice0;

                }
            }
        }
    }
}
