/*
 * Runs SQL directly against the ERP database through the inherited DbInstance, covering the
 * business-unit tree, a version check, a store lookup and a paged stock-goods query. Three query
 * methods handle errors the same way. CrmCustomException is rethrown unchanged, while DbException
 * and other exceptions are logged under separate resource texts and rethrown as ProgramException.
 * IsRightDb catches errors from its version read itself and returns false with a message. Optional
 * filters are added to the SQL and bound as parameters under the same blank-input test, so command
 * text and parameters always agree.
 */
using System;
using System.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.ERP.Plugin;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.ERP
{
    public class QP3SManagerDAL : ErpDalBase
    {
        #region 往来单位列表
        /// <summary>
        /// 往来单位列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectList()
        {
            try
            {               
                // Keeps units whose typeId is '00001' or '00002' or that have children (sonnum>0).
                // The root '00000' and deleted rows are excluded, and rows are ordered by TypeID.
                // Leaf units other than the two fixed codes are therefore left out.
                string sql = "SELECT distinct parId,TypeID,FullName,sonnum FROM BType WHERE (typeId='00001' or typeId='00002' or sonnum>0) and typeId<>'00000' and deleted=0  order by TypeID";
                DataSet ds = this.DbInstance.ExecuteDataSet(CommandType.Text, sql);
                // The query has one statement, so only table 0 is returned.
                return ds.Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message);
            }
        }
        #endregion 往来单位列表

        /// <summary>
        /// 决定是不是已使用的数据库是产品版
        /// </summary>
        public bool IsRightDb(out string errMsg)
        {
            errMsg = "";
            // Checks that a user table named sysdata exists in dbo; the select returns no row when
            // it doesn't, ExecuteScalar then gives null, and the wrong-database message is set.
            object result = DbInstance.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (result == null)
            {
                errMsg = "连接的数据库错误，请选择正确的汽配汽修数据库!";
                return false;
            }
            string Version = "";
            try
            {
                // Reads the Version entry from sysdata; a null result means there is no Version
                // row, which is treated like a missing table.
                result = DbInstance.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='Version'");
                if (result == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的汽配汽修数据库!";
                    return false;
                }
                else
                {
                    // The cast needs a string. A DBNull or non-string SubValue throws
                    // InvalidCastException, which the catch below turns into an error message and
                    // a false result.
                    Version = (string)result;
                    // On success errMsg is not empty but holds the upper-cased version, e.g.
                    // "v8.1" becomes "V8.1". Callers must therefore test the boolean, not whether
                    // the message is empty.
                    errMsg = "当前程序版本号为：" + Version.ToUpper();
                    return true;
                }
            }
            catch (Exception err)
            {

                errMsg = "发生错误：" + err.Message;
                return false;
            }
        }


        /// <summary>
        /// 取得仓库&门店
        /// </summary>
        /// <param name="erpStockNoOrName">仓库编号或名称关键字</param>
        /// <returns></returns>
        public DataTable SelectErpStock(string erpStockNoOrName)
        {
            string sql = string.Empty;
            // A null, empty or whitespace keyword lists every store except '00000'. Otherwise the
            // keyword is matched as a substring of FullName or UserCode.
            if (string.IsNullOrWhiteSpace(erpStockNoOrName))
            {
                sql = "SELECT typeId,FullName FROM dbo.Stock where typeId<>'00000'";
            }
            else
            {
                sql = @"SELECT typeId,FullName FROM dbo.Stock WHERE typeId<>'00000' and (FullName LIKE '%'+@Keyword+'%' OR UserCode LIKE '%'+@Keyword+'%')";
            }
            try
            {
                using (System.Data.Common.DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter is added under the same test that chose the keyword SQL, so
                    // @Keyword is bound only when the command text uses it.
                    if (!string.IsNullOrWhiteSpace(erpStockNoOrName))
                    {
                        this.DbInstance.AddInParameter(command, "@Keyword", DbType.String, erpStockNoOrName);
                    }
                    DataSet resultDataSet = this.DbInstance.ExecuteDataSet(command);
                    return resultDataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message);
            }
        }

        public DataSet SelectErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            // This clause is shared by the page, skip and count queries. "WHERE 1=1" lets each
            // optional filter be appended as " and ..." whether or not an earlier one was added.
            string baseSql = @"   FROM dbo.GoodsStocks AS a
                        INNER JOIN dbo.Stock AS b ON a.KtypeId = b.typeId
                        INNER JOIN dbo.ptype AS c ON a.PtypeId = c.typeId
                        WHERE 1=1";
            if (!string.IsNullOrWhiteSpace(stockTypeId))
            {
                baseSql = baseSql + " and b.typeId =@StockTypeId";
            }
            if (!string.IsNullOrWhiteSpace(productNoOrName))
            {
                baseSql = baseSql + @" and (c.UserCode LIKE '%'+@Keyword+'%' OR c.FullName LIKE '%'+@Keyword+'%')";
            }
            // The copies are taken after the filters are appended and before any select list is
            // added, so all three queries apply the same filters.
            string skipSql = baseSql;
            string countSql = baseSql;
            baseSql = @"SELECT top " + pageSize + @"  c.typeId as ProductTypeId,c.FullName as ProductName,b.typeId as StockTypeId,b.FullName as StockName,a.Qty as GoodsQty  " + baseSql;
            // Paging works with NOT IN over the composite key KtypeId+'-'+PtypeId in key order.
            // pageIndex is 1-based. With pageIndex 3 and pageSize 20, the skip query takes the
            // first 40 keys and the page query returns the next 20, rows 41-60.
            skipSql = @"SELECT top " + (pageIndex - 1) * pageSize + @" a.KtypeId+'-'+a.PtypeId " + skipSql;
            // The count runs over the same filters with no TOP, so it gives the total match count
            // for all pages.
            countSql = @"     SELECT RecordCount=count(*) " + countSql;
            baseSql = baseSql + " and a.KtypeId+'-'+a.PtypeId not in(" + skipSql + " order by a.KtypeId+'-'+a.PtypeId) order by a.KtypeId+'-'+a.PtypeId ";
            // The count is appended as a second statement in the same batch, so ExecuteDataSet
            // returns the page rows as table 0 and RecordCount as table 1, the layout
            // GetErpStockGoods reads.
            baseSql = baseSql + countSql;
            try
            {
                using (System.Data.Common.DbCommand command = this.DbInstance.GetSqlStringCommand(baseSql))
                {
                    // One bound value serves every place its name appears, so @Keyword and
                    // @StockTypeId filter the page, the skip subquery and the count alike.
                    if (!string.IsNullOrWhiteSpace(stockTypeId))
                    {
                        this.DbInstance.AddInParameter(command, "@StockTypeId", DbType.String, stockTypeId);
                    }
                    if (!string.IsNullOrWhiteSpace(productNoOrName))
                    {
                        this.DbInstance.AddInParameter(command, "@Keyword", DbType.String, productNoOrName);
                    }
                    DataSet resultDataSet = this.DbInstance.ExecuteDataSet(command);
                    return resultDataSet;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message);
            }
        }
    }
}
