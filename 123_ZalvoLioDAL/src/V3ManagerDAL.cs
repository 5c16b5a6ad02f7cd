/*
 * Loads tree nodes, dropdown lists, ledgers, bill details and partner statements from the database
 * named by the ErpDbConstr setting, returning a DataTable, a scalar or an output-parameter value.
 * Every public method reads the lazily built DbInstance property, so the first call of any method
 * creates the Database object and later calls reuse it. Queries are either fixed SQL text or
 * stored procedure commands with mostly hard-coded arguments, and row-returning calls keep only
 * the first result table. All methods share one error pattern: CrmCustomException passes through
 * untouched, while DbException and every other exception are logged with a localized prefix and
 * rethrown as ProgramException carrying the original message. SelectErpVerificationOfAccount is
 * the one method that calls another, asking IsClient before it chooses which procedure to run.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Db;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// V3管理中心
    /// </summary>
    public class V3ManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Cached Database object; it is null until DbInstance first succeeds and stays null after
        /// a failed attempt, so the next access builds it again from the current configuration.
        /// </summary>
        private Database _DbInstance;
        /// <summary>
        /// Overrides the base handle with a SQL Server instance built from ErpDbConstr; every query
        /// method reads it, often many times per call while adding parameters, and each read after
        /// the first returns the cached object without touching configuration.
        /// </summary>
        protected override Database DbInstance
        {
            get
            {
                if (_DbInstance == null)
                {
                    try
                    {
                        // A null or empty connection string is stopped before DbFactory is called;
                        // the plain Exception thrown here is not a CrmCustomException, so it lands
                        // in the last catch, is logged as an unknown error and surfaces as
                        // ProgramException carrying the localized not-configured message.
                        if (string.IsNullOrEmpty(Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                        {
                            throw new Exception(ZalvoLio.Common.Resources.UILang.SystemManage.ERP_NOT_CONFIG_DB);
                        }
                        // SupportDBType.MSSql fixes the provider, so the configured string has to
                        // be a SQL Server connection string.
                        Database dbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);
                        // Stored before returning so later reads skip the factory and the
                        // configuration lookup.
                        _DbInstance = dbInstance;
                        return _DbInstance;
                    }
                    catch (CrmCustomException)
                    {
                        // Application exceptions are rethrown as they are, keeping their stack
                        // trace and skipping the log.
                        throw;
                    }
                    catch (DbException dex)
                    {
                        // Database errors are logged as the DATA_ACCESS_ERROR text followed by the
                        // full exception on a new line, then replaced by a ProgramException that
                        // keeps only the message.
                        this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                        throw new ProgramException(dex.Message, null, -1);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, including the missing-configuration case above, is
                        // logged under UNKNOWN_ERROR and wrapped the same way.
                        this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                        throw new ProgramException(ex.Message, null, -1);
                    }
                }
                // Reached only when the instance already exists from an earlier access.
                return _DbInstance;
            }
        }

        #region 资金往来账

        /// <summary>
        /// 加载往来账列表数据到树
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        public DataTable SelectList(TreeTypeInfo typeInfo)
        {
            try
            {
                // Keeps partner rows that have children (sonnum>0) plus ids '00001' and '00002'
                // even when they have none, excludes the '00000' row and deleted rows, and sorts
                // by TypeID; DISTINCT drops rows repeated across all four columns.
                string sql = @"SELECT distinct parId,TypeID,FullName,sonnum FROM BType WHERE (typeId='00001' or typeId='00002' or sonnum>0) and typeId<>'00000' and deleted=0  order by TypeID";
                // A single SELECT yields one table, so Tables[0] is its result; no matching rows
                // gives an empty table rather than null.
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 综合查询 按商品、按仓库、按部门

        /// <summary>
        /// 加载综合查询按商品列表数据到树
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        public DataTable SelectListByCommodity(TreeTypeInfo typeInfo)
        {
            try
            {
                // Unlike SelectList, the '00000' row is kept here as the root. treeid prefixes
                // every other id with '00000': TypeID '00001' gives treeid '0000000001' while
                // '00000' stays '00000', so every node key other than the root starts with the
                // root's key.
                string sql = @"SELECT distinct TypeID,parId,FullName,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM pType WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 加载综合查询按部门列表数据到树
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        public DataTable SelectListByDepartment(TreeTypeInfo typeInfo)
        {
            try
            {
                // Same shape as SelectListByCommodity but over department, so both trees share the
                // columns TypeID, parId, FullName, sonnum and treeid and the same key format.
                string sql = @"SELECT distinct TypeID,parId,FullName,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM department WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 资金往来账明细表

        /// <summary>
        /// 加载往来账列表数据到树(人员)
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        public DataTable SelectListByEmployee(TreeTypeInfo typeInfo)
        {
            try
            {
                // Only employee rows with children come back and the '00000' row is excluded, so
                // leaf employees never appear in this tree and no root row is supplied.
                string sql = @"SELECT distinct TypeID,parId,FullName,sonnum FROM employee WHERE sonnum>0 and typeId<>'00000' AND deleted=0  order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 往来账

        /// <summary>
        /// 往来账里表查询-应收账款
        /// </summary>
        /// <returns></returns>
        public DataTable SelectYingshou(string typeId)
        {
            try
            {
                // Gp_qrWl30625 is also run by SelectYingfu; the two calls differ only in nType (1
                // here, 2 there) and in how the two dates are typed.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("Gp_qrWl30625"))
                {
                    // OperatorID and stypeid are fixed to '00001' and cid to '0', as in the other
                    // procedure calls in this class; btypeid is the only value taken from the
                    // caller.
                    this.DbInstance.AddInParameter(dbCommand, "OperatorID", DbType.String, "00001");
                    this.DbInstance.AddInParameter(dbCommand, "btypeid", DbType.String, typeId);
                    this.DbInstance.AddInParameter(dbCommand, "stypeid", DbType.String, "00001");
                    // The range runs from a fixed early start date up to today, both sent as
                    // yyyy-MM-dd strings, so the query covers the whole history up to the current
                    // day.
                    this.DbInstance.AddInParameter(dbCommand, "StartDate", DbType.String, "1900-01-01");
                    this.DbInstance.AddInParameter(dbCommand, "EndDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    this.DbInstance.AddInParameter(dbCommand, "IncludePre", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(dbCommand, "option", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(dbCommand, "nType", DbType.Int32, 1);
                    this.DbInstance.AddInParameter(dbCommand, "etypeid", DbType.String, string.Empty);
                    this.DbInstance.AddInParameter(dbCommand, "cid", DbType.String, "0");
                    // Only the first result table is returned; any further tables from the
                    // procedure are dropped.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 往来账里表查询-应付账款
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectYingfu(string typeId)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("Gp_qrWl30625"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "OperatorID", DbType.String, "00001");
                    this.DbInstance.AddInParameter(dbCommand, "btypeid", DbType.String, typeId);
                    this.DbInstance.AddInParameter(dbCommand, "stypeid", DbType.String, "00001");
                    // Here both dates are typed DbType.Date: the start is still given as a string
                    // and the end as today's DateTime with no time part, whereas SelectYingshou
                    // sends both as strings.
                    this.DbInstance.AddInParameter(dbCommand, "StartDate", DbType.Date, "1900-01-01");
                    this.DbInstance.AddInParameter(dbCommand, "EndDate", DbType.Date, DateTime.Now.Date);
                    this.DbInstance.AddInParameter(dbCommand, "IncludePre", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(dbCommand, "option", DbType.Int32, 0);
                    // nType 2 is the one argument value that separates this call from
                    // SelectYingshou.
                    this.DbInstance.AddInParameter(dbCommand, "nType", DbType.Int32, 2);
                    this.DbInstance.AddInParameter(dbCommand, "etypeid", DbType.String, string.Empty);
                    this.DbInstance.AddInParameter(dbCommand, "cid", DbType.String, "0");
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 往来账里表查询-工作台

        /// <summary>
        /// 往来账里表查询-工作台
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string SelectTypeIdBy(string name)
        {
            try
            {
                // TOP 1 without ORDER BY: if several partners share a FullName, which typeId comes
                // back is not fixed by the query. The match is on the whole name, not a prefix.
                string sql = @"SELECT top 1 typeId FROM BType WHERE FullName=@name";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "name", DbType.String, name);
                    // ExecuteScalar yields null when no row matches, and casting null to string
                    // gives null, so an unknown name returns null rather than throwing; a DBNull
                    // typeId would fail the cast and come back as ProgramException.
                    return (string)this.DbInstance.ExecuteScalar(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
        #region 下拉列表的数据查询

        /// <summary>
        /// 综合查询部门
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListDepartment()
        {
            try
            {
                // No WHERE clause, so every department row is listed, deleted ones included;
                // columns are renamed dfullname and dtypeId.
                string sql = @"select fullname as dfullname,typeId as dtypeId from department ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 综合查询单据类型
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListVchType()
        {
            try
            {
                // Each billname row gives a display name vname and a key vchType, with no filter
                // or ordering.
                string sql = @"select billname as  vname,billtype as vchType from billname ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 综合查询 结算往来单位
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListBtype()
        {
            try
            {
                // Columns come back as bfullname and btypeId; no deleted or sonnum filter is
                // applied, so parent and leaf partners both appear.
                string sql = @"select FullName as bfullname,typeId as btypeId from btype ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 综合查询 业务人员
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListEtype()
        {
            try
            {
                // Each list method renames its columns with its own prefix (d, b, e, a), so these
                // lists never share column names; here they are efullname and etypeId.
                string sql = @"select FullName as efullname,typeid as etypeId from employee ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 综合查询 费用类型
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListAtype()
        {
            try
            {
                // Cost types come back as afullname and atypeId with no filter or ordering.
                string sql = @"select FullName as afullname,typeid as atypeId from atype";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 订单流程和详情

        /// <summary>
        /// 订单详情
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillInfo(string billNumberId)
        {
            try
            {
                // The bill number id is the only argument GP_SelectBillIndex receives here, and
                // only the first result table is returned.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("GP_SelectBillIndex"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@BillNumberId", DbType.String, billNumberId);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 订单详情Grid
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillGrid(V3BillType billType, string billNumberId)
        {
            try
            {
                // Web_StatDraftQuery receives the bill id, a table name chosen from billType, and
                // query type '3'.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("Web_StatDraftQuery"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@chvBillNumberID", DbType.String, billNumberId);
                    // Sale maps to SaleBill and SaleBack to SaleBackBill; for any other V3BillType
                    // no @chvTableName parameter is added and the procedure runs with just the
                    // bill id and query type.
                    if (billType == V3BillType.Sale)
                        this.DbInstance.AddInParameter(dbCommand, "@chvTableName", DbType.String, "SaleBill");
                    else if (billType == V3BillType.SaleBack)
                        this.DbInstance.AddInParameter(dbCommand, "@chvTableName", DbType.String, "SaleBackBill");

                    this.DbInstance.AddInParameter(dbCommand, "@chrQueryType", DbType.String, "3");
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 收款
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillGridIncome(string billNumberId)
        {
            try
            {
                // Reads payment rows for one bill from vWeb_Gathering ordered by ID; the bill id
                // is bound as a parameter, not concatenated into the SQL text.
                string sql = @"select * from vWeb_Gathering where BillNumberID=@billNumberId Order by ID";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "billNumberId", DbType.String, billNumberId);
                    // A bill with no payment rows yields an empty table.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 往来单位对账
        /// <summary>
        /// 查询往来往来单位,往来间日常统计，单位查询：查询用户应收应付金额
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public decimal SelectYingShouTotal(string btypeId,DateTime startDate,DateTime endDate)
        {
            try
            {
                // Gp_GetBeforeAROrAP hands its result back through output parameters, which is why
                // the call below uses ExecuteNonQuery instead of ExecuteDataSet.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("Gp_GetBeforeAROrAP"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@OperatorID", DbType.String, "00001");
                    this.DbInstance.AddInParameter(dbCommand, "@nType", DbType.Int32, 1);
                    // startDate goes as a yyyy-MM-dd string, so a DateTime with a time of day
                    // keeps only its date part.
                    this.DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.String, startDate.ToString("yyyy-MM-dd"));
                    this.DbInstance.AddInParameter(dbCommand, "@BtypeId", DbType.String, btypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@showRedWord", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(dbCommand, "@stypeid", DbType.String, "00001");
                    this.DbInstance.AddInParameter(dbCommand, "@includePre", DbType.Int32, 0);
                    // Both decimal outputs are registered with size 0; only @PreTotal is read
                    // after execution.
                    this.DbInstance.AddOutParameter(dbCommand, "@PreTotal", DbType.Decimal,0);
                    this.DbInstance.AddInParameter(dbCommand, "@cid", DbType.String, "0");
                    this.DbInstance.AddOutParameter(dbCommand, "@nPreTotal", DbType.Decimal,0);
                    // The result is read from the @PreTotal output parameter. A null result
                    // becomes 0, so a partner with no earlier balance reads as zero.
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                    // GetParameterValue reads the value the procedure wrote; Convert.ToDecimal
                    // accepts whatever numeric type the provider boxes, e.g. a boxed 1250.50m
                    // comes back as 1250.50.
                    object obj = this.DbInstance.GetParameterValue(dbCommand, "@PreTotal");
                    if (obj != null && obj != DBNull.Value)
                        return Convert.ToDecimal(obj);
                    return 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("Gp_QueryBillIndexLi"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@OperatorID", DbType.String, "00001");
                    // BillType, BillCode and the other name and text filters receive empty
                    // strings.
                    this.DbInstance.AddInParameter(dbCommand, "@BillType", DbType.String, "");
                    // Both dates go as yyyy-MM-dd strings, so any time of day is dropped, e.g. an
                    // endDate at 18:30 still sends only its day.
                    this.DbInstance.AddInParameter(dbCommand, "@BeginDate", DbType.String, startDate.ToString("yyyy-MM-dd"));
                    this.DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.String, endDate.ToString("yyyy-MM-dd"));
                    this.DbInstance.AddInParameter(dbCommand, "@BillCode", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@EtypeName", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@BtypeName", DbType.String, btypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@KtypeName", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@KtypeName2", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@PTypeName", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@Comment", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@OrderBy", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@Filter", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@ZYDetail", DbType.String, "");
                    // The money bounds span minus to plus 999999999999, so amounts inside that
                    // range are not excluded by them.
                    this.DbInstance.AddInParameter(dbCommand, "@StartMoney", DbType.Decimal, -999999999999.0);
                    this.DbInstance.AddInParameter(dbCommand, "@EndMoney", DbType.Decimal, 999999999999.0);
                    this.DbInstance.AddInParameter(dbCommand, "@RedWord", DbType.String, "0");
                    this.DbInstance.AddInParameter(dbCommand, "@chrFlag", DbType.String, "1");
                    // Only page 1 is requested; the method takes no page argument, so callers
                    // cannot ask for later pages.
                    this.DbInstance.AddInParameter(dbCommand, "@PageNo", DbType.Int32, 1);
                    this.DbInstance.AddInParameter(dbCommand, "@Department", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@Area", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@Explain", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@cUserCode", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@cFullName", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@stypeid", DbType.String, "00001");
                    this.DbInstance.AddInParameter(dbCommand, "@yh", DbType.String, "9");
                    this.DbInstance.AddInParameter(dbCommand, "@hy", DbType.String, "9");
                    this.DbInstance.AddInParameter(dbCommand, "@Price", DbType.String, "9");
                    this.DbInstance.AddInParameter(dbCommand, "@PriceValue", DbType.Decimal, 0);
                    this.DbInstance.AddInParameter(dbCommand, "@Discount", DbType.String, "9");
                    this.DbInstance.AddInParameter(dbCommand, "@DiscountValue", DbType.Decimal, 0);
                    this.DbInstance.AddInParameter(dbCommand, "@Tax", DbType.String, "9");
                    this.DbInstance.AddInParameter(dbCommand, "@TaxValue", DbType.Decimal, 0);
                    this.DbInstance.AddInParameter(dbCommand, "@UETypeId", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@PETypeId", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@kcsp", DbType.String, "");
                    this.DbInstance.AddInParameter(dbCommand, "@ifvoucher", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(dbCommand, "@dealBtypeID", DbType.String, "");
                    // Only the first result table is returned.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 调用存储过程返回一个DataTable    交易往来账（Erp账目）
        /// </summary>
        /// <returns></returns>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                //判断是否是客户
                string sqlName = "Web_QueryArApWldz_Gsqh_GYS_YH_TY";
                // IsClient runs its own query first; if it throws, the exception reaches this
                // method's catch blocks before any procedure is run.
                bool isClient = this.IsClient(btypeId);
                // A partner whose client column is true keeps Web_QueryArApWldz_Gsqh_GYS_YH_TY,
                // and one whose column is false switches to Web_QueryArApWldz_Gsqh_YH_TY.
                if (!isClient)
                {
                    sqlName = "Web_QueryArApWldz_Gsqh_YH_TY";
                }
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand(sqlName))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@OperatorID", DbType.String, "00001");
                    // nType follows the same test as the procedure name, so the non-client
                    // procedure always gets 1 and the client procedure always gets 2.
                    if (!isClient)
                    {
                        this.DbInstance.AddInParameter(dbCommand, "@nTYpe", DbType.Int32, 1);
                    }
                    else
                    {
                        this.DbInstance.AddInParameter(dbCommand, "@nTYpe", DbType.Int32, 2);
                    }
                    this.DbInstance.AddInParameter(dbCommand, "@BtypeID", DbType.String, btypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.String, startDate.ToString("yyyy-MM-dd"));
                    this.DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.String, endDate.ToString("yyyy-MM-dd"));
                    this.DbInstance.AddInParameter(dbCommand, "@showRedWord", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(dbCommand, "@stypeID", DbType.String, "00001");
                    // IncludePre is 1 here, whereas the receivable, payable and earlier-total
                    // calls in this class pass 0.
                    this.DbInstance.AddInParameter(dbCommand, "@IncludePre", DbType.Int32, 1);
                    // Rows are ordered by bill date, then by bill number id.
                    this.DbInstance.AddInParameter(dbCommand, "@orderby", DbType.String, "BillDate,billnumberid");
                    // Only the first result table is kept; any further tables the procedure
                    // returns are dropped.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Reads the client column of one btype row; SelectErpVerificationOfAccount uses the answer
        /// to choose its procedure and nType.
        /// </summary>
        public bool IsClient(string btypeId)
        {
            try
            {
                string sql = @"select client from btype where typeId=@typeId";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, btypeId);
                    // ExecuteScalar returns the first column of the first row, and the unboxing
                    // cast succeeds only for a boxed bool; an unknown typeId (null) or a NULL
                    // client value makes it throw, which the last catch logs and turns into
                    // ProgramException rather than returning false.
                    return (bool)this.DbInstance.ExecuteScalar(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion
    }
}
