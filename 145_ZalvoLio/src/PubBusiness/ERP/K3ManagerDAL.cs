/*
 * Reads data from the ERP databases through the inherited DbInstance. One lookup returns the
 * receivable and payable totals of a named party from BType. Two lookups test whether an
 * organization or a supplier of a given name exists in t_Organization or t_Supplier and hand back
 * its Fnumber. One runs the p_hh_AllQuery stored procedure for a party's entries between two
 * dates. Every method handles errors the same way: CrmCustomException passes through unchanged,
 * while database and other errors are written to Logger and rethrown as ProgramException carrying
 * only the original message.
 */
using System;
using System.Data.Common;
using System.Data;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// K3销售系统专用的数据层
    /// </summary>
    public partial class K3ManagerDAL : ErpDalBase
    {
        #region 用友通相关方法
        /// <summary>
        /// 根据供应商名称查询该供应商的应收应付信息
        /// </summary>
        /// <param name="name">供应商名称</param>
        /// <returns></returns>
        public DataTable SelectYsYfInfo(string name)
        {
            try
            {
                // The name is bound as a parameter, so it is matched exactly; if no row matches,
                // the caller receives an empty table rather than null.
                string strSql = @"SELECT typeid,FullName,ArTotal,ApTotal,preApTotal,preArTotal FROM BType WHERE FullName=@name";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "name", DbType.String, name);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    // The first table of the DataSet holds the result of the single SELECT.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Rethrown as is, so custom exceptions keep their type and stack trace for
                // callers.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only the message travels in the new exception; the full exception text,
                // including the stack trace, is kept only in the log entry written just before.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 金蝶通相关方法
        /// <summary>
        /// 根据名称检索一个往来客户是否已经存在(存在则返回对象的FNumber)
        /// </summary>
        /// <param name="name">往来客户名称</param>
        /// <param name="fNumber">引出参数:对象的FNumber(如果存在)</param>
        /// <returns></returns>
        public bool IsExistsOrganization(string name, out string fNumber)
        {
            try
            {
                // The out parameter gets an empty string before the query, so the not-found path
                // returns it and the compiler's definite-assignment rule for out parameters is
                // met.
                fNumber = "";
                string strSql = @"SELECT Fnumber FROM t_Organization WHERE Fname=@name";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "name", DbType.String, name);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // There is no ORDER BY, so when several rows share the name, the Fnumber
                        // of whichever row comes first is returned.
                        fNumber = ds.Tables[0].Rows[0]["Fnumber"].ToString();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据名称检索一个供应商是否已经存在(存在则返回对象的FNumber)
        /// </summary>
        /// <param name="name">供应商名称</param>
        /// <param name="fNumber">引出参数:对象的FNumber(如果存在)</param>
        /// <returns></returns>
        public bool IsExistsSupplier(string name, out string fNumber)
        {
            try
            {
                // Same pattern as the organization lookup, run against the supplier table; fNumber
                // stays an empty string when no supplier matches.
                fNumber = "";
                string strSql = @"SELECT Fnumber FROM t_Supplier WHERE Fname=@name";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "name", DbType.String, name);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        fNumber = ds.Tables[0].Rows[0]["Fnumber"].ToString();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region VIP相关方法
        /// <summary>
        /// 查询VIP中指定往来单位的往来流水
        /// </summary>
        /// <param name="btypeId">往来单位ID</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("p_hh_AllQuery"))
                {
                    // Single quotes are removed because the id is concatenated into condition text
                    // rather than bound; for example, a null id becomes "" and "00'12" becomes
                    // "0012".
                    string safeBtypeId = (btypeId ?? "").Replace("'", "");
                    DbInstance.AddInParameter(dbCommand, "@cMode", DbType.Int32, 2);
                    DbInstance.AddInParameter(dbCommand, "@Ndx_cond", DbType.String, " AND a.draft = 2");
                    // The trailing % makes a prefix match, so id "0012" also selects rows whose
                    // BtypeID is "00123", and an empty id matches every party. Dates are written
                    // as yyyy-MM-dd with their time part dropped, each quote is doubled in the
                    // text passed, and BETWEEN includes both bounds.
                    DbInstance.AddInParameter(dbCommand, "@Detail_cond", DbType.String, 
                        " AND BtypeID LIKE ''" + safeBtypeId + "%'' AND Date BETWEEN ''" + startDate.ToString("yyyy-MM-dd") + "'' AND ''" + endDate.ToString("yyyy-MM-dd") + "''");
                    // The operator id, mode, draft filter and power values are fixed on every call
                    // and cannot be changed by the caller.
                    DbInstance.AddInParameter(dbCommand, "@OperatorID", DbType.String, "00000");
                    DbInstance.AddInParameter(dbCommand, "@lpower", DbType.Int32, 1); 
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
