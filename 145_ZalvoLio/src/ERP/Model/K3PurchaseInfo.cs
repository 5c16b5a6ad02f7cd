/*
 * Turns one row of a purchase order query into an object of string properties named after its
 * columns. The DataRow constructor reads each column by name through a field reader from
 * DbFieldReaderFactory. The two dates, Fdate and fcheckdate, are formatted as "yyyy-MM-dd" and
 * stay null when their column is null. A null row leaves every property null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.ERP.Model
{
    public class K3PurchaseInfo
    {
        public K3PurchaseInfo() { }
        public K3PurchaseInfo(DataRow row)
        {
            if (row != null)
            {
                // All reads below go through this reader, which resolves columns by the literal
                // names given.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                FprintCount = reader.ReadString("FprintCount");
                FpoModeName = reader.ReadString("FpoModeName");
                // The bill date is formatted only when present, so a null column leaves Fdate
                // null; the time of day is dropped.
                DateTime? date = reader.ReadDateTime("Fdate");
                if (date.HasValue)
                {
                    Fdate = date.Value.ToString("yyyy-MM-dd");
                }
                FSupplyIdName = reader.ReadString("FSupplyIdName");
                FExplanation = reader.ReadString("FExplanation");
                Fbillno = reader.ReadString("Fbillno");
                FselTranTypeName = reader.ReadString("FselTranTypeName");
                FsmanagerIdName = reader.ReadString("FsmanagerIdName");
                // FFManagerIDName and FFmanagerIdName are separate properties whose source column
                // names differ only in letter case. Whether they can hold different values depends
                // on how the reader matches names.
                FFManagerIDName = reader.ReadString("FFManagerIDName");
                FdeptIdname = reader.ReadString("FdeptIdname");
                FFmanagerIdName = reader.ReadString("FFmanagerIdName");
                FempIdName = reader.ReadString("FempIdName");
                FcheckerIdname = reader.ReadString("FcheckerIdname");
                // The check date follows the same rule as Fdate: "yyyy-MM-dd" when present,
                // otherwise null.
                DateTime? checkDate = reader.ReadDateTime("fcheckdate");
                if (checkDate.HasValue)
                {
                    fcheckdate = checkDate.Value.ToString("yyyy-MM-dd");
                }
                fposterIdname = reader.ReadString("fposterIdname");
                FbillerIdName = reader.ReadString("FbillerIdName");
            }
        }
        /// <summary>
        /// The print count is kept as text, not parsed as a number.
        /// </summary>
        public string FprintCount { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public string FpoModeName { get; set; }
        /// <summary>
        /// 采购类型
        /// </summary>
        public string FpoStyleName { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string Fdate { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string FSupplyIdName { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string FExplanation { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string Fbillno { get; set; }
        /// <summary>
        /// 采购类型
        /// </summary>
        public string FselTranTypeName { get; set; }
        /// <summary>
        /// 采购部门经理
        /// </summary>
        public string FsmanagerIdName { get; set; }
        /// <summary>
        /// 财务经理
        /// </summary>
        public string FFManagerIDName { get; set; }
        /// <summary>
        /// 采购部门
        /// </summary>
        public string FdeptIdname { get; set; }
        /// <summary>
        /// 总经理
        /// </summary>
        public string FFmanagerIdName { get; set; }
        /// <summary>
        /// 采购员
        /// </summary>
        public string FempIdName { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public string FcheckerIdname { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        public string fcheckdate { get; set; }
        /// <summary>
        /// 复核人
        /// </summary>
        public string fposterIdname { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string FbillerIdName { get; set; }

    }
}
