/*
 * Reads lookup lists, balances, ledger entries and bill details from a separate ERP database
 * instead of the CRM one. The DbInstance override builds that connection on first use from the
 * configured ERP connection string and caches it. Every query method here goes through that
 * override. The methods mix inline SQL, parameterized SQL and stored procedures. SelectErpDayBook
 * calls IsClient first to choose a mode before it runs its procedure. Each method follows one
 * pattern: CrmCustomException passes through, while other failures are logged with a localized
 * prefix and rethrown as ProgramException with the original message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Db;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Config;
using Lang = ZalvoLio.Common.Resources.UILang.Base;

namespace ZalvoLio.DAL
{
    ///<summary>
    ///ERP财务管理DAL
    ///</summary>
    public class GMManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Holds the cached ERP database, which stays null until the first successful DbInstance
        /// access.
        /// </summary>
        private Database _DbInstance;
        /// <summary>
        /// This override makes every inherited helper and every query in this class target the ERP
        /// database instead of the base connection.
        /// </summary>
        protected override Database DbInstance
        {
            get
            {
                // The database is created once. If creation fails the field stays null, so the
                // next access tries again.
                if (_DbInstance == null)
                {
                    try
                    {
                        // An empty or missing ERP connection string is reported with the
                        // ERP_NOT_CONFIG_DB message. That exception falls to the general catch
                        // below, so callers see it logged and wrapped as ProgramException.
                        if (string.IsNullOrEmpty(Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                        {
                            throw new Exception(SystemManage.ERP_NOT_CONFIG_DB);
                        }
                        // The ERP database is always opened as MSSql with the configured
                        // connection string.
                        _DbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);
                    }
                    catch (CrmCustomException ce)
                    {
                        // Errors raised while creating the connection are logged and wrapped in
                        // the same way as in the query methods.
                        throw;
                    }
                    catch (DbException dbEx)
                    {
                        Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                        throw new ProgramException(dbEx.Message, null, -1);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                        throw new ProgramException(ex.Message, null, -1);
                    }
                }
                return _DbInstance;
            }
        }

        ///<summary>
        ///获取往来单位分类信息列表
        ///</summary>
        public DataTable SelectList(TreeTypeInfo typeInfo)
        {
            try
            {
                // Returns only BType rows that are not deleted and have sonNum greater than zero,
                // removes duplicates and orders them by TypeID.
                string sql = "SELECT distinct TypeID, parId,FullName, sonNum FROM BType WHERE  sonnum>0  AND deleted=0  order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        ///<summary>
        ///根据往来单位name获取应收应付信息
        ///</summary>
        public DataTable SelectYsYfInfo(string name)
        {
            try
            {
                // The match is on the exact FullName, so the result can hold zero, one or several
                // rows. ArTotal and ApTotal reach callers as yingshou and yingfu.
                string sql = "SELECT typeid,FullName,ArTotal as yingshou,ApTotal as yingfu FROM BType WHERE FullName=@name";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "name", DbType.String, name);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        ///<summary>
        ///获取账务信息列表
        ///</summary>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The mode defaults to "S" and becomes "C" only when IsClient reports the unit as
                // a client. IsClient runs its own query first, so a btype ID that matches no row
                // fails here before the procedure runs.
                string cMode = "S";
                if (IsClient(btypeId))
                {
                    cMode = "C";
                }

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("p_XIWA_WaterAccount"))
                {
                    DbInstance.AddInParameter(dbCommand, "@cMode", DbType.String, cMode);
                    // These inputs are fixed values: "%", 0, "00000" for the three type IDs and
                    // "00001" as the operator. Only the mode, the unit and the dates change from
                    // call to call.
                    DbInstance.AddInParameter(dbCommand, "@lMode", DbType.String, "%");
                    DbInstance.AddInParameter(dbCommand, "@nVchtype", DbType.Int16, 0);
                    DbInstance.AddInParameter(dbCommand, "@szBtypeID", DbType.String, btypeId);
                    DbInstance.AddInParameter(dbCommand, "@szDtypeID", DbType.String, "00000");
                    DbInstance.AddInParameter(dbCommand, "@szEtypeID", DbType.String, "00000");
                    DbInstance.AddInParameter(dbCommand, "@szKtypeID", DbType.String, "00000");
                    // Both dates are sent as yyyy-MM-dd strings, so the time of day is dropped
                    // from both ends of the range.
                    DbInstance.AddInParameter(dbCommand, "@szBeginDate", DbType.String, startDate.ToString("yyyy-MM-dd"));
                    DbInstance.AddInParameter(dbCommand, "@szEndDate", DbType.String, endDate.ToString("yyyy-MM-dd"));
                    DbInstance.AddInParameter(dbCommand, "@OperatorID", DbType.String, "00001");
                    // Only the first result table from the procedure is returned.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        ///<summary>
        ///判断往来单位是不是客户
        ///</summary>
        public bool IsClient(string btypeId)
        {
            try
            {
                string sql = "select isclient from btype where typeId=@typeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, btypeId);
                    // The cast needs an int value. With no matching row ExecuteScalar returns null
                    // and unboxing throws. A NULL isclient comes back as DBNull and also fails the
                    // cast, and both cases end as a logged ProgramException.
                    int i = (int)DbInstance.ExecuteScalar(dbCommand);
                    // Any positive isclient value counts as a client; zero or a negative value
                    // does not.
                    if (i > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        ///<summary>
        ///根据单据编号获得单据信息 dlyndx
        ///</summary>
        public DataTable SelectBillInfo(string billNumberId)
        {
            try
            {
                // Returns every column of the dlyndx rows whose vchcode equals the given number.
                // An unknown number gives an empty table.
                string sql = "select * from dlyndx where vchcode=@vchcode";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@vchcode", DbType.String, billNumberId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        ///<summary>
        ///获得销售单，销售退货单，采购单，采购退货单，调拔单，盘点单单据的所有grid信息
        ///</summary>
        public DataTable SelectBillGrid(GMBillType billType, string billNumberId)
        {
            try
            {
                // Only the bill number varies here; the procedure always gets "dly" and "00001" as
                // its other inputs. The method returns the first result table.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("p_jxc_loaddly"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Vchcode", DbType.String, billNumberId);
                    DbInstance.AddInParameter(dbCommand, "@dbname", DbType.String, "dly");
                    DbInstance.AddInParameter(dbCommand, "@operatorid", DbType.String, "00001");
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        ///<summary>
        ///获取往来单位列表
        ///</summary>
        public DataTable SelectListBtype()
        {
            try
            {
                // Each lookup list gives its aliases its own prefix (b, e, d, k), so the four
                // tables have distinct column names. No filter or ordering is applied, so every
                // row comes back in whatever order the database returns.
                string sql = "select FullName as bfullname,typeId as btypeId from btype ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        ///<summary>
        ///获取职员列表
        ///</summary>
        public DataTable SelectListEtype()
        {
            try
            {
                // Has the same shape as the unit list, with e-prefixed aliases, over every
                // employee row.
                string sql = "select FullName as efullname,typeid as etypeId from employee ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        ///<summary>
        ///获取部门列表
        ///</summary>
        public DataTable SelectListDtype()
        {
            try
            {
                // Has the same shape as the unit list, with d-prefixed aliases, over every
                // department row.
                string sql = "select FullName as dfullname,typeid as dtypeId from department ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        ///<summary>
        ///获取仓库列表
        ///</summary>
        public DataTable SelectListKtype()
        {
            try
            {
                // Has the same shape as the unit list, with k-prefixed aliases, over every stock
                // row.
                string sql = "select FullName as kfullname,typeid as ktypeId from stock";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        ///<summary>
        ///根据职员得部门名称
        ///</summary>
        public string SelectDepartmentName(string etypeId)
        {
            try
            {
                // Joins the employee to a department through the employee's department code and
                // returns that department's full name.
                string sql = "select b.fullname as depName from employee a join department b on a.department=b.typeId  Where a.TypeID = @etypeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@etypeId", DbType.String, etypeId);
                    // When no row matches, ExecuteScalar returns null and the method returns a
                    // null name. A NULL fullname comes back as DBNull, which the string cast
                    // rejects, and the general catch wraps that failure.
                    return (string)DbInstance.ExecuteScalar(dbCommand);

                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }



        ///<summary>
        ///获得收款单单据的grid信息
        ///</summary>
        public DataTable SelectBillGridJie(string billNumber)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("sy_GetJieOneGathering"))
                {
                    // Convert.ToInt32 turns "123" into 123 and a null string into 0. It throws
                    // FormatException for non-numeric text, which ends as a logged
                    // ProgramException.
                    DbInstance.AddInParameter(dbCommand, "@custom1", DbType.Int32, Convert.ToInt32(billNumber));
                    // Registers the procedure's decimal output parameter; the method returns only
                    // the first result table.
                    DbInstance.AddOutParameter(dbCommand, "@custom2", DbType.Decimal, 0);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
