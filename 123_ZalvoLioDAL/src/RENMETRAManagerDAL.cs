/*
 * Serves front-end queries against an ERP database that is reached through its own connection
 * string, not the base class's connection. The DbInstance override builds a SQL Server Database on
 * first access and caches it, so every query method here runs against that ERP database. Lookups
 * use inline SQL text, with parameters where a filter value comes from the caller, and stored
 * procedures for ledgers and bills. SelectErpDayBook calls IsClient before it sets the ledger
 * mode. Every method logs failures other than CrmCustomException and rethrows them as
 * ProgramException with code -1.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Db;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 财贸ERP前台查询数据访问层
    /// </summary>
    public class RENMETRAManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Cached ERP database; it stays null until a creation succeeds, so a failed first access
        /// is retried on the next one.
        /// </summary>
        private Database _DbInstance;
        /// <summary>
        /// The override sends every inherited and local query through the ERP connection instead of
        /// the base class's database.
        /// </summary>
        protected override Database DbInstance
        {
            get
            {
                if (_DbInstance == null)
                {
                    try
                    {
                   
                        // A null or empty connection string raises a plain Exception carrying the
                        // localized "not configured" text. The generic catch below then logs it
                        // and wraps it in ProgramException.
                        if (string.IsNullOrEmpty(Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                        {
                            throw new Exception(SystemManage.ERP_NOT_CONFIG_DB);
                        }

                        // The database type is fixed to SQL Server no matter what the connection
                        // string contains.
                        _DbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);
                        
                    }
                    catch (CrmCustomException)
                    {
                        throw;
                    }
                    catch (DbException ex)
                    {
                        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                        throw new ProgramException(ex.Message, null, -1);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                        throw new ProgramException(ex.Message, null, -1);
                    }
                }

                return _DbInstance;
            }
        }


        #region 前台查询中树形treeview结构的查询
        /// <summary>
        /// Returns the distinct BType nodes that have children (sonnum &gt; 0) and are not deleted.
        /// They are ordered by TypeID so a tree can be built from the parId links.
        /// </summary>
        public DataTable SelectList(TreeTypeInfo typeInfo)
        {
            try
            {
                string sqlcommand = "SELECT distinct TypeID,parId,FullName,sonnum FROM BType WHERE sonnum>0 AND deleted=0  order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlcommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 前台查询中经营活动中应收应付查询
        /// <summary>
        /// 由name得到应收应付的Table
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DataTable SelectYsYfInfo(string name)
        {
            try
            {
                // FullName must match exactly. Every row that shares the name is returned, and an
                // unknown name gives an empty table. ArTotal and ApTotal come back under the
                // aliases yingshou and yingfu.
                string sqlcommand = "SELECT typeid,FullName,ArTotal as yingshou,ApTotal as yingfu,preApTotal,preArTotal FROM BType WHERE FullName=@name";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlcommand))
                {
                    DbInstance.AddInParameter(command, "name", DbType.String, name);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 前台查询中经营活动中存货明细账和业务往来明细账

        /// <summary>
        /// Builds a ledger for one business unit between two dates by calling p_Jxc_WaterAccount.
        /// IsClient runs a separate query on the same database first, and its answer picks the
        /// ledger mode.
        /// </summary>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("p_Jxc_WaterAccount"))
                {
                    // cMode :  C客户明细账 S供应商明细账类型
                    if (IsClient(btypeId))
                    {
                        DbInstance.AddInParameter(command, "@cMode", DbType.String, "C");
                    }
                    else
                    {
                        DbInstance.AddInParameter(command, "@cMode", DbType.String, "S");
                    }
                    // The remaining type ids and the operator id are fixed constant strings, so
                    // only btypeId and the date range change between calls.
                    DbInstance.AddInParameter(command, "@lMode", DbType.String, "%");
                    DbInstance.AddInParameter(command, "@szBtypeID", DbType.String, btypeId);
                    DbInstance.AddInParameter(command, "@szDtypeID", DbType.String, "00000");
                    DbInstance.AddInParameter(command, "@szEtypeID", DbType.String, "00000");
                    DbInstance.AddInParameter(command, "@szKtypeID", DbType.String, "00000");
                    // Dates are sent as yyyy-MM-dd strings, so any time-of-day part of startDate
                    // and endDate is dropped.
                    DbInstance.AddInParameter(command, "@szBeginDate", DbType.String, startDate.ToString("yyyy-MM-dd"));
                    DbInstance.AddInParameter(command, "@szEndDate", DbType.String, endDate.ToString("yyyy-MM-dd"));
                    DbInstance.AddInParameter(command, "@OperatorID", DbType.Int32, "00001");
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据往来单位的typeId判断是客户还是供应商
        /// </summary>
        /// <param name="btypeId"></param>
        /// <returns></returns>
        public bool IsClient(string btypeId)
        {
            try
            {
                string sqlcommand = "select isclient from btype where typeId=@typeId";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlcommand))
                {
                    DbInstance.AddInParameter(command, "@typeId", DbType.String, btypeId);
                    int isClient = (int)DbInstance.ExecuteScalar(command);
                    if (isClient > 0)
                    {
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
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        #endregion

        #region 前台查询中基础设置中查询单据类型
        /// <summary>
        /// Returns every voucher type with its name aliased as vname. There is no filter, so the
        /// table holds all rows of vchtype.
        /// </summary>
        public DataTable SelectListVchType()
        {
            try
            {
                string sqlcommand = "select name as vname,vchtype from vchtype";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlcommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// The next lookups alias their columns with a one-letter prefix: b here, then e, d, k and
        /// p. Their column names therefore never clash. Unlike SelectList, none of them filter out
        /// deleted rows.
        /// </summary>
        public DataTable SelectListBtype()
        {
            try
            {
                string sqlcommand = "select FullName as bfullname,typeId as btypeId from btype ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlcommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectListEtype()
        {
            try
            {
                string sqlcommand = "select FullName as efullname,typeid as etypeId from employee ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlcommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectListDtype()
        {
            try
            {
                string sqlcommand = "select FullName as dfullname,typeid as dtypeId from department ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlcommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// The stock lookup and the ptype lookup also return usercode under a prefixed alias.
        /// </summary>
        public DataTable SelectListKtype()
        {
            try
            {
                string sqlcommand = "select FullName as kfullname,typeid as ktypeId,usercode as kusercode from stock";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlcommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectListPtype()
        {
            try
            {
                string sqlcommand = "select FullName as pfullname,typeid as ptypeId,usercode as pusercode from ptype";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlcommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// Joins the employee to its department and returns the department's full name. When no
        /// employee matches, ExecuteScalar yields null and the method returns null. A DBNull name
        /// cannot be cast to string and ends up as a ProgramException.
        /// </summary>
        public string SelectDepartmentName(string etypeId)
        {
            try
            {
                string sqlcommand = "select b.fullname as depName from employee a join department b on a.department=b.typeId  Where a.TypeID = @etypeId";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlcommand))
                {
                    DbInstance.AddInParameter(command, "@etypeId", DbType.String, etypeId);
                    return (string)DbInstance.ExecuteScalar(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 银行账零售收款单查询
        /// <summary>
        /// Convert.ToInt32 turns a null billNumber into 0, while non-numeric text throws
        /// FormatException, which is wrapped as ProgramException. An output decimal parameter is
        /// registered with the input, and only the first result table is returned.
        /// </summary>
        public DataTable SelectBillGridJie(string billNumber)
        {
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("sy_GetJieOneGathering"))
                { 
                        DbInstance.AddInParameter(command, "@custom1", DbType.Int32, Convert.ToInt32(billNumber));
                        DbInstance.AddOutParameter(command, "@custom2", DbType.Decimal, 0);
                        return DbInstance.ExecuteDataSet(command).Tables[0];
         
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 查询单据信息
        public DataTable SelectBillInfo(string billNumberId)
        {
            try
            {
                // Returns every column of dlyndx for the given vchcode; a code that matches
                // nothing gives an empty table.
                string sqlcommand = "select * from dlyndx where vchcode=@vchcode";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlcommand))
                {
                    DbInstance.AddInParameter(command, "@vchcode", DbType.String, billNumberId);
                    return DbInstance.ExecuteDataSet(command).Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Loads the bill's detail lines by passing the bill id to P_XIWA_JXCLoadDly, together with
        /// the fixed table name "dly" and a fixed operator id. Only the first result table is
        /// returned.
        /// </summary>
        public DataTable SelectBillGrid(RENMETRABillType billType, string billNumberId)
        {
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("P_XIWA_JXCLoadDly"))
                {
                    DbInstance.AddInParameter(command, "@Vchcode", DbType.String, billNumberId);
                    DbInstance.AddInParameter(command, "@dbname", DbType.String, "dly");
                    DbInstance.AddInParameter(command, "@operatorid", DbType.String, "00001");
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion


    }
}
