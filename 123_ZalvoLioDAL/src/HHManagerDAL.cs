/*
 * Reads master data, balances and bill details from an ERP SQL Server database and returns them as
 * raw DataTables or a decimal. The connection string comes from the shared configuration, and the
 * database handle is created on the first read of DbInstance and reused by later queries on the
 * same instance. The constructor reads the version string from sysdata to set IsHH. Many queries
 * then choose between two column layouts by that flag and alias columns so that both layouts
 * return the same names. Every query method uses one error pattern: CrmCustomException passes
 * through, and other failures are logged with a localized prefix and rethrown as ProgramException
 * carrying only the message.
 */
using System;
using System.Linq;
using ZalvoLio.Model;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Building an instance requires a configured and reachable ERP database, because the
    /// constructor queries it at once. If the connection string is missing, the database fails, or
    /// the version is unsupported, the constructor itself throws, and no half-initialized object is
    /// returned.
    /// </summary>
    public class HHManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Holds the lazily created handle. It stays null until the first successful DbInstance
        /// read, so a failed creation is attempted again on the next read.
        /// </summary>
        private Database _DbInstance;
        /// <summary>
        /// Set from the version check in the constructor. It is publicly settable, so assigning it
        /// later switches the table layout used by every query that branches on it, without
        /// checking the database again.
        /// </summary>
        public bool IsHH { get; set; }

        public HHManagerDAL()
        {
            // This is the first database access of the instance. It triggers the creation of
            // DbInstance and runs a query, so any configuration or connection error surfaces here.
            IsHH = JudgeVerIsHHII();
        }

        protected override Database DbInstance
        {
            get
            {
                if (_DbInstance == null)
                {
                    try
                    {
                        // An empty or null ERP connection string raises a plain Exception with a
                        // localized message. That exception is not a CrmCustomException, so it
                        // falls through to the last catch. There it is logged as an unknown error
                        // and rethrown as ProgramException with the same message.
                        if (string.IsNullOrEmpty(Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                            throw new Exception(UILang.SystemManage.ERP_NOT_CONFIG_DB);

                        // The field is only assigned after creation succeeds, so later reads skip
                        // this block and reuse the same Database object.
                        _DbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);
                    }
                    catch (CrmCustomException)
                    {
                        // Rethrowing with a bare throw keeps the original exception and its stack
                        // trace intact for callers that handle CrmCustomException.
                        throw;
                    }
                    catch (DbException ex)
                    {
                        Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                        // Only the message is carried into ProgramException. The full exception,
                        // including its stack trace, exists only in the log entry written just
                        // above.
                        throw new ProgramException(ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                        throw new ProgramException(ex.Message);
                    }
                }

                // Once created, the handle is returned on every later read without checking the
                // configuration again.
                return _DbInstance;
            }
        }

        /// <summary>
        /// 判断365版本是否是HH
        /// </summary>
        /// <returns></returns>
        public bool JudgeVerIsHH366()
        {
            // Returns true only when the version value starts with GRASPHH366, because IndexOf
            // must equal 0. A value that contains GRASPHH366 further along returns false. If
            // sysdata has no versionNo row, ExecuteScalar gives null. IndexOf on null then throws,
            // and the caller receives a ProgramException.
            try
            {
                string strSql = @"select subValue from sysdata where subname='versionNo'";
                string verSubValue = (string)this.DbInstance.ExecuteScalar(CommandType.Text, strSql);
                // Example: the value "GRASPHH366 x" gives index 0 and returns true. The value "V
                // GRASPHH366" gives index 2 and returns false.
                if (verSubValue.IndexOf("GRASPHH366") == 0)
                    return true;
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断365版本是否是HH,II
        /// </summary>
        /// <returns></returns>
        private bool JudgeVerIsHHII()
        {
            // Unlike JudgeVerIsHH366, this check looks for each marker anywhere in the value, and
            // GRASP2HH is tested first. A value containing both markers therefore yields true. A
            // value containing only GRASPHH366 at any position yields false, and the IsHH queries
            // then use the unprefixed column layout.
            try
            {
                string strSql = @"select subValue from sysdata where subname='versionNo'";
                string verSubValue = (string)this.DbInstance.ExecuteScalar(CommandType.Text, strSql);
                //判断365之前版本或者365主版本
                if (verSubValue.IndexOf("GRASP2HH") > -1)
                    return true;
                else if (verSubValue.IndexOf("GRASPHH366") > -1)//366版本之后的版本，出去365主版本的某些版本
                    return false;
                else//其他版本不支持HH同步
                    throw new BusinessException("该版本不支持同步");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 查询

        /// <summary>
        /// 查找客户分类
        /// </summary>
        /// <returns></returns>
        public DataTable SelectList(TreeTypeInfo typeInfo)
        {
            try
            {
                string sqlGetDY = "";
                // Both branches return typeId, parId, fullname and sonNum. In the HH layout the
                // b-prefixed columns are aliased down to the plain names. This is the reverse of
                // most methods below, which alias up to the prefixed names.
                if (IsHH)
                {
                    // The condition sonnum>0 keeps only nodes that have children, and deleted=0
                    // drops removed rows. DISTINCT collapses duplicate rows, and the result is
                    // ordered by type id.
                    sqlGetDY = "SELECT distinct bTypeID as typeId,parId,bFullName as fullname,bsonnum as sonNum "
                   + "FROM BType WHERE  bsonnum>0  AND deleted=0"
                   + "  order by bTypeID";
                }
                else
                {
                    sqlGetDY = "SELECT distinct typeId,parId,fullname,sonNum "
                      + "FROM BType WHERE  sonnum>0  AND deleted=0"
                      + "  order by TypeID";
                }
                DataSet dyDataSet = DbInstance.ExecuteDataSet(CommandType.Text, sqlGetDY);
                // Only the first result set is returned. A query that matches no rows yields an
                // empty table with its columns, not null.
                DataTable dyDataTable = dyDataSet.Tables[0];
                return dyDataTable;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 单据类型名称
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListVchType()
        {
            try
            {
                // No IsHH branch is needed here, because vname and vchtype are read with the same
                // names in both layouts.
                string sqlGetDY = "select vname,vchtype from vchtype";
                DataSet dyDataSet = DbInstance.ExecuteDataSet(CommandType.Text, sqlGetDY);
                DataTable dyDataTable = dyDataSet.Tables[0];
                return dyDataTable;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查找商品分类
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListPType()
        {
            try
            {
                string sqlGetDY = "";
                // The HH layout already has ptypeId, pfullname and pname. The other layout renames
                // typeId, fullname and [name] to match them, so callers see one set of column
                // names.
                if (IsHH)
                {
                    sqlGetDY = "select ptypeId,pfullname,pname from ptype";
                }
                else
                {
                    sqlGetDY = "select typeId as ptypeId,fullname as pfullname,[name] as pname from ptype";
                }
                DataSet dyDataSet = DbInstance.ExecuteDataSet(CommandType.Text, sqlGetDY);
                DataTable dyDataTable = dyDataSet.Tables[0];
                return dyDataTable;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查找部门分类
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListDepartment()
        {
            try
            {
                // This query picks its column names by IsHH; the aliases keep the older names
                // that callers read.
                string sqlGetDY = IsHH ? "select dfullname,dtypeId from department "
                    : "select fullname as dfullname,typeId as dtypeId from department ";
                // Returns every department row without filtering, in whatever order the server
                // produces, since there is no ORDER BY.
                DataSet dyDataSet = DbInstance.ExecuteDataSet(CommandType.Text, sqlGetDY);
                DataTable dyDataTable = dyDataSet.Tables[0];
                return dyDataTable;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据部门typeid获取部门
        /// </summary>
        /// <param name="dtypeId"></param>
        /// <returns></returns>
        public DataTable SelectDepartmentBy(string dtypeId)
        {
            string strSql;
            try
            {
                // The lookup is an exact match on the id column of the active layout. Both
                // branches bind the same @dtypeId parameter, so only the SQL text changes. An id
                // with no match gives an empty table.
                if (IsHH)
                {
                    strSql = @"select dfullname,dtypeId,dname from department where dtypeId=@dtypeId ";
                }
                else
                {
                    strSql = @"select fullname as dfullname,typeId as dtypeId,[name] as dname from department where typeId=@dtypeId ";
                }

                // The using block disposes the command after ExecuteDataSet has filled a
                // disconnected DataSet. The returned table stays usable after the command is gone.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@dtypeId", DbType.String, dtypeId);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据仓库typeid获取仓库名
        /// </summary>
        /// <param name="ktypeId"></param>
        /// <returns></returns>
        public DataTable SelectKtypeBy(string ktypeId)
        {
            string strSql;
            try
            {
                // Returns only the name columns kname and kfullname for the given id from the
                // stock table. The id itself is not part of the result.
                if (IsHH)
                {
                    strSql = @"select kname,kfullname from stock where ktypeId=@ktypeId ";
                }
                else
                {
                    strSql = @"select name as kname,fullname as kfullname from stock where typeId=@ktypeId ";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ktypeId", DbType.String, ktypeId);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据往来单位typeid获取往来单位
        /// </summary>
        /// <param name="btypeId"></param>
        /// <returns></returns>
        public DataTable SelectBtypeBy(string btypeId)
        {
            string strSql;
            try
            {
                // Returns bfullname and btypeId for the exact id. In the non-HH layout, fullname
                // and typeId are aliased to these names.
                if (IsHH)
                {
                    strSql = @"select bfullname,btypeId from btype where btypeId=@btypeId ";
                }
                else
                {
                    strSql = @"select fullname as bfullname,typeId as btypeId from btype where typeId=@btypeId ";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@btypeId", DbType.String, btypeId);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查找业务员分类
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListEmployee()
        {
            try
            {
                // Returns the whole employee list with the e-prefixed names in both layouts.
                // [name] is bracketed because it is used as a bare column name.
                string sqlGetDY = IsHH ? "select efullname,ename,etypeId from employee "
                    : "select fullname as efullname,[name] as ename,typeId as etypeId from employee ";
                DataSet dyDataSet = DbInstance.ExecuteDataSet(CommandType.Text, sqlGetDY);
                DataTable dyDataTable = dyDataSet.Tables[0];
                return dyDataTable;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据业务员编号获取业务员
        /// </summary>
        /// <param name="etypeId"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeBy(string etypeId)
        {
            string strSql;
            try
            {
                if (IsHH)
                {
                    strSql = @"select efullname,ename,etypeId from employee where etypeId=@etypeId";
                }
                else
                {
                    // The alias is spelled eTypeId here. DataTable column lookups ignore case when
                    // names are otherwise unique, so callers reading etypeId still find the
                    // column.
                    strSql = @"select fullname as efullname,[name] as ename,typeId as eTypeId from employee where typeId=@etypeId";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@etypeId", DbType.String, etypeId);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查找账户
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListAtype()
        {
            try
            {
                string sqlGetDY;
                // Adds ausercode to the account list. The non-HH layout aliases usercode, fullname
                // and typeId to the a-prefixed names.
                if (IsHH)
                {
                    sqlGetDY = "select afullname,atypeId,ausercode from atype ";
                }
                else
                {
                    sqlGetDY = "select fullname as afullname,typeId as atypeId,usercode as ausercode from atype";
                }
                DataSet dyDataSet = DbInstance.ExecuteDataSet(CommandType.Text, sqlGetDY);
                DataTable dyDataTable = dyDataSet.Tables[0];
                return dyDataTable;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取往来单位的应收，应付
        /// </summary>
        /// <returns></returns>
        public DataTable SelectYsYfInfo(string name)
        {
            try
            {
                string strSql;
                // Matches by full name, not by id, so duplicate names return several rows and an
                // unknown name returns none. Both layouts alias ArTotal to yingshou and ApTotal to
                // yingfu.
                if (IsHH)
                {
                    strSql = @"select btypeId as typeId,bfullname as fullname,ArTotal as yingshou,ApTotal as yingfu from bType where bfullname=@name";
                }
                else
                {
                    strSql = @"select typeId,fullname,ArTotal as yingshou,ApTotal as yingfu from bType where fullname=@name";
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The parameter name is given without the @ prefix, unlike the other queries
                    // in this class. It binds to @name in the SQL text.
                    DbInstance.AddInParameter(dbCommand, "name", DbType.String, name);
                    DataSet dyDataSet = DbInstance.ExecuteDataSet(dbCommand);
                    DataTable dyDataTable = dyDataSet.Tables[0];
                    return dyDataTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// erp本期往来总额
        /// </summary>
        /// <param name="btypeId">往来编号</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">截止日期</param>
        /// <returns></returns>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {

            try
            {
                // The stored procedure receives its filters as SQL fragments rather than typed
                // values. Mode 2 and the header condition a.draft = 2 are fixed for every call.
                using (var dbCommand = DbInstance.GetStoredProcCommand("p_hh_AllQuery"))
                {
                    DbInstance.AddInParameter(dbCommand, "@cMode", DbType.Int32, 2);
                    DbInstance.AddInParameter(dbCommand, "@Ndx_cond", DbType.String, " AND a.draft = 2");

                    // Single quotes in the id are doubled, and null becomes an empty string. The
                    // id is matched as a prefix: "0001" becomes LIKE '0001%', which also matches
                    // ids such as "00012". An empty id gives LIKE '%' and matches every row. The
                    // dates are cut to yyyy-MM-dd, so any time of day is dropped and both end days
                    // are included by BETWEEN.
                    DbInstance.AddInParameter(dbCommand, "@Detail_cond", DbType.String,
                        " AND BtypeID LIKE '" + (btypeId ?? "").Replace("'", "''") + "%' AND Date BETWEEN '" + startDate.ToString("yyyy-MM-dd") + "' AND '" +
                        endDate.ToString("yyyy-MM-dd") + "'");
                    // The operator id and permission level are fixed literals passed to the
                    // procedure. They do not come from the current user.
                    DbInstance.AddInParameter(dbCommand, "@OperatorID", DbType.String, "00000");
                    DbInstance.AddInParameter(dbCommand, "@lpower", DbType.Int32, 1);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取erp单位起始日应收总额
        /// </summary>
        /// <param name="btypeId">往来编号</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">截止日期</param>
        /// <returns></returns>
        public decimal SelectYingShouTotal(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The procedure is asked for a btype total. Every other type filter is passed as
                // an empty string, so only @szBtypeid narrows the result. endDate is not passed to
                // the procedure.
                using (var dbCommand = DbInstance.GetStoredProcCommand("Z_GetCurrentTotal"))
                {
                    DbInstance.AddInParameter(dbCommand, "@szSelect", DbType.String, "btype");
                    DbInstance.AddInParameter(dbCommand, "@szAtypeid", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@szPtypeid", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@szBtypeid", DbType.String, btypeId);
                    DbInstance.AddInParameter(dbCommand, "@szEtypeid", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@szKtypeid", DbType.String, "");
                    // The day before the start date is passed, so the total is the opening
                    // balance; it goes as a DateTime although the parameter is declared as a
                    // string.
                    DbInstance.AddInParameter(dbCommand, "@Enddate", DbType.String, startDate.AddDays(-1));
                    // @OperatorID is only added for the HH layout. The procedure therefore
                    // receives a different parameter list depending on the version check.
                    if (IsHH)
                    {
                        DbInstance.AddInParameter(dbCommand, "@OperatorID", DbType.String, "00001");
                    }
                    // The output parameters are registered with size 4. The value returned below
                    // comes from ExecuteScalar, which is the first column of the first row the
                    // procedure selects, not from these outputs.
                    DbInstance.AddOutParameter(dbCommand, "@dQty", DbType.Double, 4);
                    DbInstance.AddOutParameter(dbCommand, "@dTotal", DbType.Decimal, 4);
                    var entity = DbInstance.ExecuteScalar(dbCommand);
                    // When the procedure returns no rows, ExecuteScalar gives null and the method
                    // returns 0. Otherwise the value is cast straight to decimal.
                    return entity != null ? (Decimal)entity : 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 对账列表
        /// </summary>
        /// <param name="btypeId">往来编号</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">截止日期</param>
        /// <returns></returns>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Dates are sent as yyyy-MM-dd strings, so the time part is dropped. The invoice
                // tag, employee, bill type and operator filters are fixed, so only the id and the
                // date range vary between calls.
                using (var dbCommand = DbInstance.GetStoredProcCommand("GetWldz"))
                {
                    DbInstance.AddInParameter(dbCommand, "@szBtypeid", DbType.String, btypeId);
                    DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.String, startDate.ToString("yyyy-MM-dd"));
                    DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.String, endDate.ToString("yyyy-MM-dd"));
                    DbInstance.AddInParameter(dbCommand, "@InvoceTag", DbType.String, "DoNotCare");
                    DbInstance.AddInParameter(dbCommand, "@ETypeID", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@VchType", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@Operator", DbType.Int32, 0);
                    // Only the first result set of the procedure is returned. Any further result
                    // sets it produces are discarded.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 销售订单详细单据内容
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public DataTable SelectBillGrid(string vchcode, HHBillType vchType)
        {
            try
            {

                using (var dbCommand = DbInstance.GetStoredProcCommand("p_hh_loaddly"))
                {
                    // Each pair of bill types maps to one detail table name passed as @dbname.
                    // Example: SALEORDER and XIAOSHOUDANHAO both select DlySale. Any value outside
                    // the six listed adds no @dbname parameter at all.
                    if (vchType == HHBillType.BUYORDER || vchType == HHBillType.PAYMENTORDER)
                    {
                        DbInstance.AddInParameter(dbCommand, "@dbname", DbType.String, "DlyA");
                    }
                    else if (vchType == HHBillType.XIAOSHOUDANHAO || vchType == HHBillType.SALEORDER)
                    {
                        DbInstance.AddInParameter(dbCommand, "@dbname", DbType.String, "DlySale");
                    }
                    else if (vchType == HHBillType.JINHUODANHAO || vchType == HHBillType.PURCHASEORDER)
                    {
                        DbInstance.AddInParameter(dbCommand, "@dbname", DbType.String, "DlyBuy");
                    }
                    DbInstance.AddInParameter(dbCommand, "@vchcode", DbType.String, vchcode);
                    if (IsHH == true)
                    {
                        // @usedtype is only sent for the HH layout, mirroring the
                        // version-dependent parameter list in SelectYingShouTotal.
                        DbInstance.AddInParameter(dbCommand, "@usedtype", DbType.String, "1");
                    }
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询erp付、收款内容2
        /// </summary>
        /// <param name="vchcode">收付款单编号</param>
        /// <returns></returns>
        public DataTable SelectBillGridJie(string vchcode)
        {
            try
            {
                // The mode is fixed to "dly". The only caller input is the voucher code of the
                // receipt or payment, which is sent as a string.
                using (var dbCommand = DbInstance.GetStoredProcCommand("Z_GetJieOneGathering"))
                {
                    DbInstance.AddInParameter(dbCommand, "@szMode", DbType.String, "dly");
                    DbInstance.AddInParameter(dbCommand, "@nGatheringVchcode", DbType.String, vchcode);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 单据详细接口
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public DataTable SelectBillInfo(string vchcode, int vchtype)
        {
            try
            {
                // The header is loaded by voucher code and type. The integer vchtype is bound as a
                // DbType.String parameter, so it reaches the procedure as text.
                using (var dbCommand = DbInstance.GetStoredProcCommand("p_hh_loaddlyndx"))
                {
                    DbInstance.AddInParameter(dbCommand, "@vchcode", DbType.String, vchcode);
                    DbInstance.AddInParameter(dbCommand, "@Vchtype", DbType.String, vchtype);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 通过编号查找经手人是否存在
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public DataTable GetSbName(string typeid)
        {
            try
            {
                // The e-prefixed column names are used whatever IsHH is. The result has one row
                // per employee whose etypeid equals the given value, so an empty table means no
                // such person was found.
                const string sql = "SELECT efullname,ename FROM dbo.employee WHERE etypeid = @sbname";
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@sbname", DbType.String, typeid);
                    // A command disposed by the using block still leaves the filled table
                    // readable, as in the other parameterized lookups.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
