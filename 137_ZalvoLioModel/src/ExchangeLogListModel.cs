/*
 * Carries one row of an exchange list: the exchange id and name, the linkman with job and phones,
 * the department, amounts including audited and unaudited paid sums, dates, seller, buyer,
 * creator, handler, subject and product quantity. The DataRow constructor reads each value through
 * a reader from DbFieldReaderFactory, and the parameterless one assigns nothing. Most properties
 * read a column of the same name, with two exceptions marked in that constructor.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 互换列表的Mode，自定义Model
    /// </summary>
    public class ExchangeLogListModel
    {
        /// <summary>
        /// 产品互换ID
        /// </summary>
        public string TypeID
        {
            get;
            set;
        }
        /// <summary>
        /// 互换名称
        /// </summary>
        public string Field2
        {
            get;
            set;
        }
        /// <summary>
        /// 联系人Id
        /// </summary>
        public string LinkmanTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkmanName
        {
            get;
            set;
        }
        /// <summary>
        /// 联系人职务
        /// </summary>
        public string Job
        {
            get;
            set;
        }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string OfficePhone
        {
            get;
            set;
        }
        /// <summary>
        /// 手机
        /// </summary>
        public string MobilePhone
        {
            get;
            set;
        }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName
        {
            get;
            set;
        }
        /// <summary>
        /// 销售毛利
        /// </summary>
        public decimal? VirtualProfit
        {
            get;
            set;
        }
        /// <summary>
        /// 交易金额
        /// </summary>
        public decimal? Sum
        {
            get;
            set;
        }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal? PayMoney
        {
            // PayMoney, AuditPayMoney and NotAuditPayMoney come from three independent columns;
            // the class does not derive one from the others.
            get;
            set;
        }
        /// <summary>
        /// 待收款
        /// </summary>
        public decimal? ArMoney
        {
            get;
            set;
        }
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime? SellingDate
        {
            get;
            set;
        }
        /// <summary>
        /// 创建人Id
        /// </summary>
        public string CreatorTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// 销售员
        /// </summary>
        public string Seller
        {
            get;
            set;
        }

        /// <summary>
        /// 客户Id
        /// </summary>
        public string Buyer
        {
            // Reads the Buyer column, while InteruintTypeID reads BuyerTypeID; the two hold
            // separate values.
            get;
            set;
        }
        /// <summary>
        /// 客户
        /// </summary>
        public string InteruintTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// Reads the Creator column and is separate from CreatorTypeID.
        /// </summary>
        public string Creator
        {
            get;
            set;
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate
        {
            get;
            set;
        }
        /// <summary>
        /// 主题
        /// </summary>
        public string Subject
        {
            get;
            set;
        }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal? productNum
        {
            get;
            set;
        }
        /// <summary>
        /// 审核通过的收款单金额
        /// </summary>
        public decimal? AuditPayMoney
        {
            get;
            set;
        }
        /// <summary>
        /// 未提交审表的收款单金额
        /// </summary>
        public decimal? NotAuditPayMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 处理人姓名
        /// </summary>
        public string HandlerName
        {
            get;
            set;
        }

        /// <summary>
        /// Assigns nothing, so every property starts null, since all of them are reference or
        /// nullable types.
        /// </summary>
        public ExchangeLogListModel()
        {
        }

        public ExchangeLogListModel(DataRow row)
        {
            // A null row leaves the object as the parameterless constructor would.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.TypeID = reader.ReadString("TypeID");
                this.Field2 = reader.ReadString("Field2");
                this.Job = reader.ReadString("Job");
                this.OfficePhone = reader.ReadString("OfficePhone");
                this.MobilePhone = reader.ReadString("MobilePhone");
                this.DepartmentName = reader.ReadString("DepartmentName");
                // Amounts and dates keep the nullable values the reader returns, with no default
                // substituted, so a read with no value stays null rather than 0.
                this.VirtualProfit = reader.ReadDecimal("VirtualProfit");
                this.Sum = reader.ReadDecimal("Sum");
                this.PayMoney = reader.ReadDecimal("PayMoney");
                this.ArMoney = reader.ReadDecimal("ArMoney");
                this.SellingDate = reader.ReadDateTime("SellingDate");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Seller = reader.ReadString("Seller");
                this.Buyer = reader.ReadString("Buyer");
                this.Creator = reader.ReadString("Creator");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.AuditPayMoney = reader.ReadDecimal("AuditPayMoney");
                this.NotAuditPayMoney = reader.ReadDecimal("NotAuditPayMoney");
                // These read LinkmanName and LinkmanTypeId, spelled with a lowercase m, unlike
                // LinkManTypeID in ExchangeLogInfo.
                this.LinkmanName = reader.ReadString("LinkmanName");
                this.LinkmanTypeId = reader.ReadString("LinkmanTypeId");
                // InteruintTypeID is fed from BuyerTypeID, not from a column of its own name, so a
                // query must return BuyerTypeID for it to be set.
                this.InteruintTypeID = reader.ReadString("BuyerTypeID");
                // productNum is fed from the qty column.
                this.productNum = reader.ReadDecimal("qty");
                this.HandlerName = reader.ReadString("HandlerName");
                this.Subject = reader.ReadString("Subject");
            }
        }
    }
}
