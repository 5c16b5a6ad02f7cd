using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 单据信息.
    /// </summary>
    public class RENMETRABillInfo
    {
        /// <summary>
        /// 单据类型.
        /// </summary>
        public ZalvoLio.Model.CMBillType BillType { get; set; }

        /// <summary>
        /// 汇总.
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 客户ID.
        /// </summary>
        public string EtypeId { get; set; }

        /// <summary>
        /// 客户ID.
        /// </summary>
        public string KtypeId { get; set; }


        /// <summary>
        /// 客户名称.
        /// </summary>
        public string KName { get; set; }

        /// <summary>
        /// 客户名称.
        /// </summary>
        public string EName { get; set; }

        /// <summary>
        /// 客户名称.
        /// </summary>
        public string DName { get; set; }

        /// <summary>
        /// 审核人.
        /// </summary>
        public string Checkman { get; set; }

        /// <summary>
        /// 制单人.
        /// </summary>
        public string Inputman { get; set; }

        /// <summary>
        /// 过账人.
        /// </summary>
        public string Postman { get; set; }

        /// <summary>
        /// 单据时间.
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单号.
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 经手人.
        /// </summary>
        public string Handler { get; set; }

        /// <summary>
        /// 所属公司.
        /// </summary>
        public string Oganization { get; set; }

        /// <summary>
        /// 部门.
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 单位.
        /// </summary>
        public string BName { get; set; }

        /// <summary>
        /// 客户Id.
        /// </summary>
        public string BtypeId { get; set; }

        /// <summary>
        /// 出库仓库Id.
        /// </summary>
        public string OutKtype { get; set; }

        /// <summary>
        /// 入库仓库Id.
        /// </summary>
        public string IncomeKtype { get; set; }

        /// <summary>
        /// 优惠金额.
        /// </summary>
        public decimal Preferencemoney { get; set; }

        /// <summary>
        /// 收款单类型.
        /// </summary>
        public string Atype { get; set; }

        /// <summary>
        /// 合计金额.
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 备注.
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// 描述.
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 构造函数.
        /// </summary>
        public RENMETRABillInfo()
        { }

        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="row"></param>
        public RENMETRABillInfo(DataRow row)
        {
            // A null row leaves every property at its default, including BillType at its zero
            // value.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // Checkman and Inputman both take "checkman", so they always hold the same value.
                this.Checkman = reader.ReadString("checkman");
                this.Inputman = reader.ReadString("checkman");
                // Postman and Handler both take "etype", while EtypeId comes from the separate
                // "etypeId" column.
                this.Postman = reader.ReadString("etype");
                DateTime? date = reader.ReadDateTime("BillDate");
                // A null BillDate leaves DateTime.MinValue.
                if (date.HasValue)
                {
                    this.BillDate = date.Value;
                }
                this.BillCode = reader.ReadString("BillCode");
                this.Handler = reader.ReadString("etype");
                this.EtypeId = reader.ReadString("etypeId");
                this.Oganization = reader.ReadString("SFullName");
                this.Department = reader.ReadString("dtype");
                this.BName = reader.ReadString("btype");
                this.BtypeId = reader.ReadString("BtypeId");
                // OutKtype, IncomeKtype and KtypeId all come from "kTypeId", so the three always
                // match.
                this.OutKtype = reader.ReadString("kTypeId");
                this.IncomeKtype = reader.ReadString("kTypeId");
                // KName, EName and DName are not read here and stay null.
                this.KtypeId = reader.ReadString("kTypeId");
                // Null amounts leave zero, so zero can mean either an empty column or a real zero.
                decimal? Preferencemoney = reader.ReadDecimal("Preferencemoney");
                if (Preferencemoney.HasValue)
                {
                    this.Preferencemoney = Preferencemoney.Value;
                }
                this.Atype = reader.ReadString("Atype");
                decimal? TotalInMoney = reader.ReadDecimal("TotalInMoney");
                if (TotalInMoney.HasValue)
                {
                    this.TotalInMoney = TotalInMoney.Value;
                }
                this.Comment = reader.ReadString("Comment");
                this.Summary = reader.ReadString("Summary");
                this.Explain = reader.ReadString("Explain");
                // The type comes from "vchType"; a null leaves BillType unset, and any integer is
                // cast to CMBillType even when no member matches it.
                int? vchType = reader.ReadInt("vchType");
                if (vchType.HasValue)
                    this.BillType = (ZalvoLio.Model.CMBillType)vchType.Value;
            }
        }
    }
}
