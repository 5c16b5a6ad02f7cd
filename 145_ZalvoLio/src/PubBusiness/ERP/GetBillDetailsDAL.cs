/*
 * Reads the item lines and totals of ordering and return-goods bills, each method running one
 * parameterised SQL query through the DbInstance inherited from CrmDalBase and returning the first
 * table of the result. The detail methods list one bill's lines with commodity data, ordered by
 * item ID, and the total methods sum the same lines' quantity and discounted amount. The order and
 * return queries mirror each other, differing only in item table and bill key column, so a change
 * to one pair usually needs the same change in the other.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
namespace ZalvoLio.PubBusiness.ERP
{
    public class GetBillDetailsDAL : CrmDalBase
    {
        #region 订货明细
        /// <summary>
        /// Returns one row per ordering item whose OrderingTypeID equals typeId, or an empty table
        /// when none match. The LEFT JOIN keeps items whose commodity has no Crm_Commodity row,
        /// leaving SerialNumber, Name, Price and Field1 null for them.
        /// </summary>
        public System.Data.DataTable GetOrderCommodity(string typeId)
        {
            // Missing line values fall back to list terms: Discount to 1, DiscountPrice to the
            // commodity price, DiscountSumPrice to Amount times Price. For example, Amount 3 and
            // Price 10 with no stored sum show 30, but if the commodity row is also missing, the
            // fallback is null too.
            const string sql = @"SELECT  a.CommodityTypeID ,
                                    b.SerialNumber ,
                                    b.Name ,
                                    a.Amount ,
                                    b.Price ,
                                   isnull(a.Discount,1) as Discount ,
                                   isnull(a.DiscountPrice,b.price) as DiscountPrice ,
                                   isnull(a.DiscountSumPrice,a.amount*b.price) as DiscountSumPrice ,
                                    b.Field1 ,
                                    a.Summary
                            FROM    T_ZalvoLioPliugin_OrderingItem AS A
                                    LEFT JOIN Crm_Commodity B ON ( A.CommodityTypeID = B.TypeID )
                            WHERE   a.OrderingTypeID = @OrderingTypeID
                            ORDER BY a.ID";
            DataTable dataTable = new DataTable();
            using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
            {
                // typeId is bound as a string parameter, so it is never spliced into the SQL text.
                this.DbInstance.AddInParameter(dbCommand, "@OrderingTypeID", DbType.String, typeId);
                // The command has a single SELECT, so Tables[0] holds its rows.
                dataTable = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
            return dataTable;
        }
        #endregion
        #region 退货明细
        /// <summary>
        /// Works like GetOrderCommodity, but reads return-goods items keyed by ReturnGoodsTypeID.
        /// </summary>
        public System.Data.DataTable GetReturnGoodsCommodity(string typeId)
        {
            const string sql = @"SELECT  a.CommodityTypeID ,
                                    b.SerialNumber ,
                                    b.Name ,
                                    a.Amount ,
                                    b.Price ,
                                     isnull(a.Discount,1) as Discount ,
                                   isnull(a.DiscountPrice,b.price) as DiscountPrice ,
                                   isnull(a.DiscountSumPrice,a.amount*b.price) as DiscountSumPrice ,
                                    b.Field1 ,
                                    a.Summary
                            FROM    T_ZalvoLioPliugin_ReturnGoodsItem AS A
                                    LEFT JOIN Crm_Commodity B ON ( A.CommodityTypeID = B.TypeID )
                            WHERE   a.ReturnGoodsTypeID = @ReturnGoodsTypeID
                            ORDER BY a.ID";
            DataTable dataTable = new DataTable();
            using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
            {
                this.DbInstance.AddInParameter(dbCommand, "@ReturnGoodsTypeID", DbType.String, typeId);
                dataTable = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
            return dataTable;
        }
        #endregion
        #region 订货合计
        /// <summary>
        /// Returns at most one row with qty and sum. For example, one line with a stored
        /// DiscountSumPrice of 25 plus one with Amount 2, Price 10 and no stored sum gives sum 45.
        /// The outer isnull turns an all-null sum into 0, but qty can still be null.
        /// </summary>
        public System.Data.DataTable GetOrderingTotal(string typeId)
        {
            // Sums DiscountSumPrice with the same line-level default as the detail rows, so lines
            // lacking it add Amount times Price here, as their detail rows show. GROUP BY
            // makes an unknown typeId return no row at all rather than a row of zeros.
            const string sql = @"SELECT  sum(a.Amount) as qty ,
                                  isnull( sum(isnull(a.DiscountSumPrice,a.amount*b.price)),0)as sum 
                            FROM    T_ZalvoLioPliugin_OrderingItem AS A
                                    LEFT JOIN Crm_Commodity B ON ( A.CommodityTypeID = B.TypeID )
                            WHERE   a.OrderingTypeID = @OrderingTypeID
                            GROUP BY a.OrderingTypeID";
            DataTable dataTable = new DataTable();
            using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
            {
                this.DbInstance.AddInParameter(dbCommand, "@OrderingTypeID", DbType.String, typeId);
                dataTable = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
            return dataTable;
        }
        #endregion
        #region 退货合计
        /// <summary>
        /// Returns at most one row of qty and sum for the return-goods bill matching typeId.
        /// </summary>
        public System.Data.DataTable GetReturnGoodsTotal(string typeId)
        {
            // Same as the order total: line-level default for DiscountSumPrice, and no row when the
            // bill has no items.
            const string sql = @"SELECT  sum(a.Amount) as qty ,
                                 isnull(sum(isnull(a.DiscountSumPrice,a.amount*b.price)),0) as sum 
                            FROM    T_ZalvoLioPliugin_ReturnGoodsItem AS A
                                    LEFT JOIN Crm_Commodity B ON ( A.CommodityTypeID = B.TypeID )
                            WHERE   a.ReturnGoodsTypeID = @ReturnGoodsTypeID
                            GROUP BY a.ReturnGoodsTypeID";
            DataTable dataTable = new DataTable();
            using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
            {
                this.DbInstance.AddInParameter(dbCommand, "@ReturnGoodsTypeID", DbType.String, typeId);
                dataTable = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
            return dataTable;
        }
        #endregion
    }
}
