/*
 * Maps ERP query rows into serializable summary objects: per-unit receivable and payable amounts,
 * cash paid and received, monthly sales money and quantity, and serial-number trace records. Each
 * class has an empty constructor and one that takes a DataRow. The DataRow constructor does
 * nothing on a null row; otherwise it builds an ISqlDbFieldReader through DbFieldReaderFactory and
 * copies named columns into properties. The three summary classes read the name from fullname and
 * the code from typeId. SerialNumberInfo also takes a GraspProductType, which chooses between the
 * HH column layout and the shared V3/A8 layout.
 */
using System;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;
using System.Data;

namespace ZalvoLio.ERP.Model
{
    #region 往来单位应收款
    /// <summary>
    /// 往来单位应收款
    /// </summary>
    [Serializable]
    public class ERPInterunitYsYfInfo
    {
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 应收款
        /// </summary>
        public decimal Yingshou { get; set; }

        /// <summary>
        /// 应付款
        /// </summary>
        public decimal Yingfu { get; set; }

        /// <summary>
        /// 客户为True，供应商为False
        /// </summary>
        public bool IsClient { get; set; }
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ERPInterunitYsYfInfo()
        { }
        /// <summary>
        /// The amounts are non-nullable here, so a null column leaves the property at its default
        /// of 0 instead of assigning it.
        /// </summary>
        public ERPInterunitYsYfInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                Name = reader.ReadString("fullname");
                TypeId = reader.ReadString("typeId");
                // One nullable temporary is reused for both amounts. For example, a row with
                // Yingshou 120.5 and Yingfu null yields Yingshou 120.5 and Yingfu 0.
                decimal? tmp = reader.ReadDecimal("Yingshou");
                if (tmp != null) { Yingshou = tmp.Value; }
                tmp = reader.ReadDecimal("Yingfu");
                if (tmp != null) { Yingfu = tmp.Value; }
            }
        }
    }

    #endregion 往来单位应收款

    #region 现金收付
    /// <summary>
    /// 现金收付
    /// </summary>
    [Serializable]
    public class PayGatheringTotalInfo
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// （付款额）
        /// </summary>
        public decimal? Pay { get; set; }
        /// <summary>
        /// （收款额）
        /// </summary>
        public decimal? Gathering { get; set; }
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public PayGatheringTotalInfo()
        { }

        /// <summary>
        /// Unlike ERPInterunitYsYfInfo, Pay and Gathering stay nullable, so a null column keeps
        /// null rather than becoming 0.
        /// </summary>
        public PayGatheringTotalInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Name = reader.ReadString("fullname");
                this.TypeID = reader.ReadString("typeId");
                this.Pay = reader.ReadDecimal("Pay");
                this.Gathering = reader.ReadDecimal("Gathering");
            }
        }
    }

    #endregion 现金收付


    #region 销售月报统计
    /// <summary>
    /// Per-name sales totals read from the fullname, typeId, Money and Qty columns; Money and Qty
    /// stay null when their column is null.
    /// </summary>
    [Serializable]
    public class SaleInfo
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 销售总金额
        /// </summary>
        public decimal? Money { get; set; }
        /// <summary>
        /// 销售总台数
        /// </summary>
        public decimal? Qty { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public SaleInfo()
        { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public SaleInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Name = reader.ReadString("fullname");
                this.TypeID = reader.ReadString("typeId");
                this.Money = reader.ReadDecimal("Money");
                this.Qty = reader.ReadDecimal("Qty");
            }
        }
    }
    #endregion 销售月报统计

    #region APP序列号追溯相关类
    /// <summary>
    /// 序列号追溯
    /// </summary>
    [Serializable]
    public class SerialNumberInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string OrderTypeName { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string InterunitName { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string CommodityName { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 购货日期
        /// </summary>
        public DateTime? BuyDate { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public SerialNumberInfo()
        { }
        /// <summary>
        /// 构造函数
        /// </summary>
        public SerialNumberInfo(DataRow row, GraspProductType type)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // The product type picks the column set. HH and V3/A8 name the same facts
                // differently, and any other type leaves every property unset.
                switch (type)
                {
                    // HH rows take the unit from bfullname, the product from pname, the serial
                    // from SnNo and the purchase date directly from the date column.
                    case GraspProductType.HH:
                        ID = reader.ReadString("id");
                        OrderTypeName = reader.ReadString("vname");
                        InterunitName = reader.ReadString("bfullname");
                        CommodityName = reader.ReadString("pname");
                        SerialNumber = reader.ReadString("SnNo");
                        BuyDate = reader.ReadDateTime("date");
                        break;
                    case GraspProductType.V3:
                        ID = reader.ReadString("id");
                        OrderTypeName = reader.ReadString("BillName");
                        InterunitName = reader.ReadString("dname");
                        CommodityName = reader.ReadString("cname");
                        SerialNumber = reader.ReadString("Serial");
                        // The inbound time wins when its string form is non-empty; otherwise the
                        // outbound time is used. For example, a row with InKtypeTime empty and
                        // OutKtypeTime set gives the outbound time.
                        if (!reader.ReadString("InKtypeTime").Equals(""))
                        {
                            BuyDate = reader.ReadDateTime("InKtypeTime");
                        }
                        else
                        {
                            BuyDate = reader.ReadDateTime("OutKtypeTime");
                        }
                        break;
                    // These reads are identical to the V3 branch, so a change to one layout has to
                    // be repeated in the other.
                    case GraspProductType.A8: //目前A8使用V3的数据库
                        ID = reader.ReadString("id");
                        OrderTypeName = reader.ReadString("BillName");
                        InterunitName = reader.ReadString("dname");
                        CommodityName = reader.ReadString("cname");
                        SerialNumber = reader.ReadString("Serial");
                        if (!reader.ReadString("InKtypeTime").Equals(""))
                        {
                            BuyDate = reader.ReadDateTime("InKtypeTime");
                        }
                        else
                        {
                            BuyDate = reader.ReadDateTime("OutKtypeTime");
                        }
                        break;
                    // Unrecognised types fall through here, with ID and every other property left
                    // null.
                    default: break;
                }
            }
        }
    }
    #endregion APP序列号追溯相关类
}
