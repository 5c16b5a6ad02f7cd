/*
 * Reads partner balances, existence checks and daybook rows from a separate SQL Server database
 * whose connection string comes from the ErpDbConstr setting. Every query goes through DbInstance,
 * which builds the Database on first use and caches it for later calls on the same object. Each
 * method runs one parameterized command or stored procedure with ExecuteDataSet and returns data
 * from its first table. Errors follow one pattern: CrmCustomException passes through unchanged,
 * and DbException or any other exception is logged with a prefix and rethrown as ProgramException
 * with the original message and code -1.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Config;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Db;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Configuration;

namespace ZalvoLio.DAL
{
    public partial class K3ManagerDAL : CrmDalBase
    {

        /// <summary>
        /// Stays null until DbInstance first succeeds, so a failed creation is attempted again on
        /// the next access.
        /// </summary>
        private Database _DbInstance;

        protected override Database DbInstance
        {
            get
            {
                try
                {
                    // Configuration is read only while the field is null, so a connection string
                    // changed later has no effect on this object.
                    if (_DbInstance == null)
                    {
                        if (string.IsNullOrEmpty(Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                        {
                            // This plain Exception is caught by the general handler below, so the
                            // caller gets a ProgramException with the not-configured message after
                            // it is logged as an unknown error.
                            throw new Exception(SystemManage.ERP_NOT_CONFIG_DB);
                        }
                        // The database type is fixed to SQL Server here, whatever the setting
                        // holds.
                        _DbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql,
                            Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);
                    }
                    return _DbInstance;
                }
                catch (CrmCustomException)
                {
                    // A bare throw keeps the original stack trace and type for the caller.
                    throw;
                }
                catch (DbException ex)
                {
                    // The log entry is the prefix text, a line break, then the full exception text
                    // including its stack trace.
                    Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                    throw new ProgramException(ex.Message, null, -1);
                }
                catch (Exception ex)
                {
                    Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                    throw new ProgramException(ex.Message, null, -1);
                }
            }
        }

        /// <summary>
        /// 查询K3中客户或供应商的应收应付信息
        /// </summary>
        public DataTable SelectYsYfInfo(string name)
        {
            try
            {
                // FullName must match exactly; no match returns an empty table and several matches
                // return every matching row.
                const string sql = "SELECT typeid,FullName,ArTotal,ApTotal,preApTotal,preArTotal FROM BType WHERE FullName=@name";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "name", DbType.String, name);
                    // The single SELECT produces one result set, so Tables[0] holds all of its
                    // rows.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 判断K3中是否存在此客户
        /// </summary>
        public bool IsExistsOrganization(string name, out string fNumber)
        {
            try
            {
                // The out value is set first so that a miss returns an empty string and not null.
                fNumber = "";
                const string sql = "SELECT Fnumber FROM t_Organization WHERE Fname=@name";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "name", DbType.String, name);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // With several rows of the same name, only the first is used, and the query
                    // sets no order. A DBNull Fnumber becomes an empty string through ToString
                    // while the method still returns true.
                    if (dt.Rows.Count > 0)
                    {
                        fNumber = dt.Rows[0]["Fnumber"].ToString();
                        return true;
                    }
                    return false;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 判断K3中是否存在此供应商
        /// </summary>
        public bool IsExistsSupplier(string name, out string fNumber)
        {
            try
            {
                fNumber = "";
                // Same lookup as IsExistsOrganization but against t_Supplier, with the same
                // first-row and empty-string rules.
                const string sql = "SELECT Fnumber FROM t_Supplier WHERE Fname=@name";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "name", DbType.String, name);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        fNumber = dt.Rows[0]["Fnumber"].ToString();
                        return true;
                    }
                    return false;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询日报明细
        /// </summary>
        public DataTable SelectErpDayBook(string btypeId,DateTime startDate,DateTime endDate)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("p_hh_AllQuery"))
                {
                    // The mode, the draft filter, the operator id and the power flag are
                    // constants, so only the partner id and the date range vary between calls.
                    this.DbInstance.AddInParameter(cmd, "@cMode", DbType.Int32, 2);
                    this.DbInstance.AddInParameter(cmd, "@Ndx_cond", DbType.String, " AND a.draft = 2");
                    // Single quotes are stripped from btypeId so it cannot end the quoted value
                    // early. A null id becomes empty, and the trailing % then matches every
                    // partner. The dates are written as yyyy-MM-dd, whatever the culture.
                    this.DbInstance.AddInParameter(cmd, "@Detail_cond", DbType.String, string.Format(" AND BtypeID LIKE ''{0}%'' AND Date BETWEEN ''{1:yyyy-MM-dd}'' AND ''{2:yyyy-MM-dd}''", (btypeId ?? "").Replace("'", ""), startDate,endDate));
                    this.DbInstance.AddInParameter(cmd, "@OperatorID", DbType.String, "00000");
                    this.DbInstance.AddInParameter(cmd, "@lpower", DbType.Int32, 1);
                    // Only the procedure's first result set is returned; any later sets are
                    // discarded.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
