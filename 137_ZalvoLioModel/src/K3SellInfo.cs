/*
 * Builds the header of a sales bill from a DataRow: print count, marketing and sale types, dates,
 * delivery place, customer and manager names, department, employee, biller, checker and poster.
 * Every column is stored as a string. The bill date and check date are read twice: first as raw
 * text, then replaced by "yyyy-MM-dd" text whenever the reader can give a DateTime.
 */
using System;
using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class K3SellInfo
    {
        /// <summary>
        /// 打印次数
        /// </summary>
        public string FprintCount { get; set; }

        /// <summary>
        /// 销售方向
        /// </summary>
        public string FmarketingStyleName { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string Fdate { get; set; }

        /// <summary>
        /// 交货地点
        /// </summary>
        public string FFetchAdd { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string FSupplyIdName { get; set; }

        /// <summary>
        /// 销售类型
        /// </summary>
        public string FSaleStyleName { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string FExplanation { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string Fbillno { get; set; }

        /// <summary>
        /// 销售业务类型
        /// </summary>
        public string FselTranTypeName { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string FFmanagerIdName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string FdeptIdname { get; set; }

        /// <summary>
        /// 供方客户
        /// </summary>
        public string FManagerIDName { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public string FempIdname { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string FbillerIdName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string FcheckerIdname { get; set; }

        /// <summary>
        /// 审核日
        /// </summary>
        public string fcheckdate { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public string fposterIdname { get; set; }

        /// <summary>
        /// 主管
        /// </summary>
        public string FsmanagerIdname { get; set; }

        public K3SellInfo()
        {
        }

        public K3SellInfo(DataRow row)
        {
            // For a null row, all properties stay null.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // The column is "FPrintCount" while the property is FprintCount, and the count is
                // kept as a string.
                FprintCount = reader.ReadString("FPrintCount");
                FmarketingStyleName = reader.ReadString("FmarketingStyleName");
                // The raw text goes in first so that Fdate still holds something when ReadDateTime
                // returns null; a non-null DateTime then overwrites it with the formatted date.
                Fdate = reader.ReadString("Fdate");
                DateTime? Fdate0 = reader.ReadDateTime("Fdate");
                if (Fdate0 != null)
                {
                    Fdate = ((DateTime)Fdate0).ToString("yyyy-MM-dd");
                }
                FFetchAdd = reader.ReadString("FFetchAdd");
                // FSupplyIdName, FFmanagerIdName and FManagerIDName are three different columns,
                // each copied to its own property.
                FSupplyIdName = reader.ReadString("FSupplyIdName");
                FSaleStyleName = reader.ReadString("FSaleStyleName");
                FExplanation = reader.ReadString("FExplanation");
                Fbillno = reader.ReadString("Fbillno");
                FselTranTypeName = reader.ReadString("FselTranTypeName");
                FFmanagerIdName = reader.ReadString("FFmanagerIdName");
                FdeptIdname = reader.ReadString("FdeptIdname");
                FManagerIDName = reader.ReadString("FManagerIDName");
                FempIdname = reader.ReadString("FempIdname");
                FbillerIdName = reader.ReadString("FbillerIdName");
                FcheckerIdname = reader.ReadString("FcheckerIdname");
                // This is the same two-step read as for Fdate: raw text first, then the formatted
                // date when one is available.
                fcheckdate = reader.ReadString("fcheckdate");
                DateTime? fcheckdate0 = reader.ReadDateTime("fcheckdate");
                if (fcheckdate0 != null)
                {
                    fcheckdate = ((DateTime)fcheckdate0).ToString("yyyy-MM-dd");
                }
                // The poster and supervisor names are plain string copies.
                fposterIdname = reader.ReadString("fposterIdname");
                FsmanagerIdname = reader.ReadString("FsmanagerIdname");

            }
        }
    }
}
