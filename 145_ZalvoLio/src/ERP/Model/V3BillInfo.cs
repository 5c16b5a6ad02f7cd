/*
 * Turns one bill header row into an object, reading each column by name through a field reader
 * from DbFieldReaderFactory. Several properties share one source column: Checkman and Inputman
 * both come from "checkman", Postman and Handler from "etype", and OutKtype and IncomeKtype from
 * "kType". Dates, counts and money keep their defaults when the column is null. The exception is
 * "billType", which must be present because its value is cast straight to V3BillType.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;

namespace ZalvoLio.ERP.Model
{
    public class V3BillInfo
    {

        public V3BillInfo()
        {

        }

        public V3BillInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // Inputman is read from the same "checkman" column, so after this constructor the
                // two properties always hold equal values.
                Checkman = reader.ReadString("checkman");
                Inputman = reader.ReadString("checkman");
                // Postman and Handler are both read from "etype" and end up equal.
                Postman = reader.ReadString("etype");
                // When the column is null, BillDate keeps default(DateTime), which is
                // DateTime.MinValue.
                DateTime? date = reader.ReadDateTime("BillDate");
                if (date.HasValue)
                {
                    BillDate = date.Value;
                }
                BillCode = reader.ReadString("BillCode");
                Handler = reader.ReadString("etype");
                Department = reader.ReadString("dtype");
                BName = reader.ReadString("btype");
                BtypeId = reader.ReadString("BtypeId");
                // The outgoing and incoming warehouse are both read from "kType", so they end up
                // equal.
                OutKtype = reader.ReadString("kType");
                IncomeKtype = reader.ReadString("kType");
                Explain = reader.ReadString("Explain");
                // A null "billType" throws InvalidOperationException at .Value. The cast does no
                // range check, so a number with no matching member still becomes a V3BillType
                // value.
                BillType = (V3BillType)reader.ReadInt("billType").Value;
                WayBillCode = reader.ReadString("WayBillCode");
                // Qty comes from the column "TotalQty" and stays 0 when that column is null.
                int? TotalQty = reader.ReadInt("TotalQty");
                if (TotalQty.HasValue)
                {
                    Qty = TotalQty.Value;
                }
                int? alertDay = reader.ReadInt("AlertDay");
                if (alertDay.HasValue)
                {
                    AlertDay = alertDay.Value;
                }
                Packway = reader.ReadString("Packway");
                // GoodsTel is read from the column "Tel".
                GoodsTel = reader.ReadString("Tel");
                Comment = reader.ReadString("Comment");
                Atype = reader.ReadString("Atype");
                // Both money fields are assigned only when present, so a null column leaves 0.
                decimal? preferenceMoney = reader.ReadDecimal("PreferenceMoney");
                if (preferenceMoney.HasValue)
                {
                    PreferenceMoney = preferenceMoney.Value;
                }
                decimal? totalInMoney = reader.ReadDecimal("TotalInMoney");
                if (totalInMoney.HasValue)
                {
                    TotalInMoney = totalInMoney.Value;
                }

            }
        }

        /// <summary>
        /// Set from the integer column "billType" by a direct enum cast in the DataRow constructor.
        /// </summary>
        public V3BillType BillType { get; set; }
        /// <summary>
        ///审核人
        /// </summary>
        public string Checkman { get; set; }
        /// <summary>
        /// 录入人
        /// </summary>
        public string Inputman { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public string Postman { get; set; }
        /// <summary>
        /// 提交日期
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string Handler { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string Department { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string BName { get; set; }
        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string BtypeId { get; set; }
        /// <summary>
        /// 出库仓库
        /// </summary>
        public string OutKtype { get; set; }
        /// <summary>
        /// 入库仓库
        /// </summary>
        public string IncomeKtype { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 运单号
        /// </summary>
        public string WayBillCode { get; set; }
        /// <summary>
        /// 总数
        /// </summary>
        public int Qty { get; set; }
        /// <summary>
        /// 提前期
        /// </summary>
        public int AlertDay { get; set; }
        /// <summary>
        /// 包装
        /// </summary>
        public string Packway { get; set; }
        /// <summary>
        /// 送货地址
        /// </summary>
        public string GoodsTel { get; set; }
        /// <summary>
        /// 简码
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 入库金额
        /// </summary>
        public decimal TotalInMoney { get; set; }    
        /// <summary>
        /// 线下订单
        /// </summary>
        public string Atype { get; set; }
        /// <summary>
        /// 额外费用
        /// </summary>
        public decimal PreferenceMoney { get; set; }
    }
}
