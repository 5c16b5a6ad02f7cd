/*
 * Reads data on the CRM side for export to the ERP through the inherited DbInstance. It loads the
 * item lines and the summed totals of an ordering or a return-goods document, and the export field
 * settings for a pair of ERP and CRM object types. Each method runs one parameterized query and
 * returns the first result table as it comes.
 */
using System;
using System.Data;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Frame.Db;
using System.Data.Common;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    public class SalesTOERP : CrmDalBase
    {
        /// <summary>
        /// 取商品分录信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable GetOrderCommodity(string typeId)
        {
            // The LEFT JOIN keeps item rows whose commodity is missing from Crm_Commodity; for
            // those rows SerialNumber, Name, Price and Field1 come back null. Price is taken from
            // the commodity, while Discount, DiscountPrice and DiscountSumPrice come from the item
            // row. Rows are returned in ID order.
            const string sql = @"SELECT  a.CommodityTypeID ,
                                    b.SerialNumber ,
                                    b.Name ,
                                    a.Amount ,
                                    b.Price ,
                                    a.Discount ,
                                    a.DiscountPrice ,
                                    a.DiscountSumPrice ,
                                    b.Field1 ,
                                    a.Summary
                            FROM    T_ZalvoLioPliugin_OrderingItem AS A
                                    LEFT JOIN Crm_Commodity B ON ( A.CommodityTypeID = B.TypeID )
                            WHERE   a.OrderingTypeID = @OrderingTypeID
                            ORDER BY a.ID";
            DataTable dt;
            using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(command, "@OrderingTypeID", DbType.String, typeId);
                dt = DbInstance.ExecuteDataSet(command).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 取商品分录信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable GetReturnGoodsCommodity(string typeId)
        {
            // Returns the same columns and ordering as GetOrderCommodity, read from the
            // return-goods item table and keyed by ReturnGoodsTypeID.
            const string sql = @"SELECT  a.CommodityTypeID ,
                                    b.SerialNumber ,
                                    b.Name ,
                                    a.Amount ,
                                    b.Price ,
                                    a.Discount ,
                                    a.DiscountPrice ,
                                    a.DiscountSumPrice ,
                                    b.Field1 ,
                                    a.Summary
                            FROM    T_ZalvoLioPliugin_ReturnGoodsItem AS A
                                    LEFT JOIN Crm_Commodity B ON ( A.CommodityTypeID = B.TypeID )
                            WHERE   a.ReturnGoodsTypeID = @ReturnGoodsTypeID
                            ORDER BY a.ID";
            DataTable dt;
            using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(command, "@ReturnGoodsTypeID", DbType.String, typeId);
                dt = DbInstance.ExecuteDataSet(command).Tables[0];
            }
            return dt;
        }
        /// <summary>
        /// 获取销售订单头
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable GetOrderingTotal(string typeId)
        { 
            // Grouping by the single OrderingTypeID gives one row: qty is the sum of Amount and
            // sum is the sum of DiscountSumPrice. With no item rows the table is empty rather than
            // holding zeros, so callers must check the row count.
            const string sql = @"SELECT  sum(a.Amount) as qty ,
                                 sum(a.DiscountSumPrice) as sum 
                            FROM    T_ZalvoLioPliugin_OrderingItem AS A
                                    LEFT JOIN Crm_Commodity B ON ( A.CommodityTypeID = B.TypeID )
                            WHERE   a.OrderingTypeID = @OrderingTypeID
                            GROUP BY a.OrderingTypeID";
            DataTable dt;
            using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(command, "@OrderingTypeID", DbType.String, typeId);
                dt = DbInstance.ExecuteDataSet(command).Tables[0];
            }
            return dt;
            
        }

        /// <summary>
        /// 获取退货头
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable GetReturnGoodsTotal(string typeId)
        {
            // The same totals as GetOrderingTotal, but over the return-goods items. A document
            // with no items yields an empty table.
            const string sql = @"SELECT  sum(a.Amount) as qty ,
                                 sum(a.DiscountSumPrice) as sum 
                            FROM    T_ZalvoLioPliugin_ReturnGoodsItem AS A
                                    LEFT JOIN Crm_Commodity B ON ( A.CommodityTypeID = B.TypeID )
                            WHERE   a.ReturnGoodsTypeID = @ReturnGoodsTypeID
                            GROUP BY a.ReturnGoodsTypeID";
            DataTable dt;
            using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(command, "@ReturnGoodsTypeID", DbType.String, typeId);
                dt = DbInstance.ExecuteDataSet(command).Tables[0];
            }
            return dt;

        }

        public DataTable SelectSet(GraspProductType productType, CrmBizObjectType crmType)
        {
            DataTable dt;
            // Both enums are bound as Int32, so rows match on their numeric values. Every column
            // of each matching CRM_ExportFieldSet row is returned, and any query failure
            // propagates to the caller.
            const string sql = @"select * from CRM_ExportFieldSet where [ErpType]=@erpType and crmType=@crmType";
            try 
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@erpType", DbType.Int32, productType);
                    DbInstance.AddInParameter(command, "@crmType", DbType.Int32, crmType);
                    dt = DbInstance.ExecuteDataSet(command).Tables[0];
                }
                return dt;
            }
            catch (Exception ex) 
            {
                throw ex;
            }

        }
    }
}
