/*
 * Reads lookup lists, bill data and receivable/payable reports from a second SQL Server database
 * whose connection string comes from the ErpDbConstr configuration setting. Every public method
 * takes its Database from the lazily built DbInstance property. Each method then runs either a
 * fixed SQL text or a stored procedure with mostly fixed arguments, and returns the first table of
 * the resulting DataSet. All methods share one error pattern: CrmCustomException passes through
 * untouched, while database and other errors are logged with their full text and rethrown as
 * ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Config;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Overrides DbInstance so that every query in this class runs against the database built from
    /// ErpDbConstr, not against any other connection the base class may use.
    /// </summary>
    public class A8ManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Cached per DAL instance; stays null until the first successful read of DbInstance, and
        /// later reads reuse it.
        /// </summary>
        private Database _DbInstance;

        protected override Database DbInstance
        {
            get
            {
                // If creation throws, the field is still null, so the next access tries to build
                // the database again.
                if (_DbInstance == null)
                {
                    try
                    {
                        // A missing or empty connection string raises a plain Exception; it is
                        // neither a CrmCustomException nor a DbException, so it falls to the last
                        // catch, is logged under UNKNOWN_ERROR and reaches the caller as a
                        // ProgramException carrying the ERP_NOT_CONFIG_DB message.
                        if (String.IsNullOrEmpty(Frame.Configuration.Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                            throw new Exception(UILang.SystemManage.ERP_NOT_CONFIG_DB);

                        // The provider is always MSSql, so the SQL text and procedure calls below
                        // are written for SQL Server.
                        _DbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);
                    }
                    catch (CrmCustomException)
                    {
                        // Custom exceptions are rethrown without logging, so their original type
                        // and message reach the caller.
                        throw;
                    }
                    catch (DbException err)
                    {
                        // The log gets the full exception text including the stack trace, while
                        // the caller only receives a ProgramException built from the message text.
                        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                        throw new ProgramException(err.Message, null, ResMsgType.Error);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                        throw new ProgramException(ex.Message, null, ResMsgType.Error);
                    }
                }

                return _DbInstance;
            }
        }

        /// <summary>
        /// 查询供应商类别列表
        /// </summary>
        /// <param name="typeInfo">供应商类别</param>
        /// <returns></returns>
        public DataTable SelectList(TreeTypeInfo typeInfo)
        {
            // The same three catch blocks appear in every method: custom exceptions pass through,
            // and DbException and any other error are logged and turned into ProgramException.
            try
            {
                // AND binds tighter than OR. A row is returned when its TypeID is '00001', '00002'
                // or its sonnum is above zero, its TypeID is not '00000', and deleted is 0. The
                // '00000' row is returned whatever its deleted value. A row whose FullName is
                // exactly 'ABC' is shown as '所有'. Rows are ordered by TypeID as text.
                string sqlExist = "SELECT distinct TypeID as TypeID,parId,FullName= case fullname when 'ABC' then '所有' else FullName end,sonnum FROM Btype WHERE (TypeID='00001' or TypeID='00002' or sonnum>0) and TypeID<>'00000' AND deleted=0 or typeId='00000'  order by TypeID";
                // Only the first result set is returned; an empty match gives a table with columns
                // and no rows.
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlExist).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 查询商品类别列表
        /// </summary>
        /// <param name="typeInfo">商品类别</param>
        /// <returns></returns>
        public DataTable SelectListByCommodity(TreeTypeInfo typeInfo)
        {
            try
            {
                // treeid prefixes every TypeID except '00000' with '00000'. For example, TypeID
                // '00012' gives treeid '0000000012', while '00000' keeps treeid '00000'. Only the
                // '00000' row and rows with positive sonnum are kept, and in both cases deleted
                // must be 0.
                string sqlExist = "SELECT distinct TypeID,FullName,parId,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM Ptype WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlExist).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 查询部门类别列表
        /// </summary>
        /// <param name="typeInfo">部门类别</param>
        /// <returns></returns>
        public DataTable SelectListByDepartment(TreeTypeInfo typeInfo)
        {
            try
            {
                // Builds the same column shape and treeid rule as SelectListByCommodity, but reads
                // the department table. Here the parId column comes before FullName.
                string sqlExist = "SELECT distinct TypeID,parId,FullName,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM department WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlExist).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 判断是否符合版本要求
        /// </summary>
        /// <returns></returns>
        public bool isSupportVersion()
        {
            try
            {
                // Looks up dbo.SYS_Data in sysobjects, and the IsUserTable check keeps a view or
                // procedure of that name from counting.
                string strsql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[SYS_Data]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                // True exactly when the lookup returns at least one row, that is, when the user
                // table exists in the configured database.
                if (DbInstance.ExecuteDataSet(CommandType.Text, strsql).Tables[0].Rows.Count > 0)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 根据Type名称取得类型ID
        /// </summary>
        /// <param name="name">Type名称</param>
        /// <returns></returns>
        public string SelectTypeIdBy(string name)
        {
            try
            {
                // Matches FullName exactly through a bound parameter, so the name text is never
                // spliced into the SQL.
                string sql = "SELECT typeId FROM BType WHERE FullName=@name";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "name", DbType.String, name);
                    // ExecuteScalar yields the first column of the first row: when several rows
                    // share the name, which typeId comes back depends on the server's row order,
                    // and when none match the result is null.
                    return (string)DbInstance.ExecuteScalar(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 查询财务往来欠款
        /// </summary>
        /// <param name="typeId">客户类别Id</param>
        /// <returns></returns>
        public DataTable SelectYingshou(string typeId)
        {
            try
            {
                // Runs the same procedure as SelectYingfu; apart from nType, the two differ only
                // in how the date parameters are typed.
                const string Sql = @"Gp_qrWl30625";
                using (DbCommand command = DbInstance.GetStoredProcCommand(Sql))
                {
                    // Operator and stypeid are fixed values, so the caller controls only btypeid.
                    DbInstance.AddInParameter(command, "OperatorID", DbType.String, "00001");
                    DbInstance.AddInParameter(command, "btypeid", DbType.String, typeId);
                    DbInstance.AddInParameter(command, "stypeid", DbType.String, "00001");
                    // The range runs from a fixed early start date up to today's date on the local
                    // clock, both sent as year-month-day strings. IncludePre and option are always
                    // 0.
                    DbInstance.AddInParameter(command, "StartDate", DbType.String, "1900-01-01");
                    DbInstance.AddInParameter(command, "EndDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    DbInstance.AddInParameter(command, "IncludePre", DbType.Int32, 0);
                    DbInstance.AddInParameter(command, "option", DbType.Int32, 0);
                    DbInstance.AddInParameter(command, "nType", DbType.Int32, 1); //1应收2应付
                    DbInstance.AddInParameter(command, "etypeid", DbType.String, string.Empty);
                    // etypeid is sent empty and cid as the text "0" on every call.
                    DbInstance.AddInParameter(command, "cid", DbType.String, "0");
                    // Only the first result set of the procedure is returned; any further result
                    // sets are dropped.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }


        /// <summary>
        /// 查询财务往来欠款
        /// </summary>
        /// <param name="typeId">客户类别Id</param>
        /// <returns></returns>
        public DataTable SelectYingfu(string typeId)
        {
            try
            {
                // Same procedure and fixed arguments as SelectYingshou, except that nType is 2.
                const string Sql = @"Gp_qrWl30625";
                using (DbCommand command = DbInstance.GetStoredProcCommand(Sql))
                {
                    DbInstance.AddInParameter(command, "OperatorID", DbType.String, "00001");
                    DbInstance.AddInParameter(command, "btypeid", DbType.String, typeId);
                    DbInstance.AddInParameter(command, "stypeid", DbType.String, "00001");
                    // Both date parameters are typed as Date here. The end value is today's
                    // DateTime at midnight rather than a formatted string.
                    DbInstance.AddInParameter(command, "StartDate", DbType.Date, "1900-01-01");
                    DbInstance.AddInParameter(command, "EndDate", DbType.Date, DateTime.Now.Date);
                    DbInstance.AddInParameter(command, "IncludePre", DbType.Int32, 0);
                    DbInstance.AddInParameter(command, "option", DbType.Int32, 0);
                    DbInstance.AddInParameter(command, "nType", DbType.Int32, 2); //1应收2应付
                    DbInstance.AddInParameter(command, "etypeid", DbType.String, string.Empty);
                    DbInstance.AddInParameter(command, "cid", DbType.String, "0");
                    // As in SelectYingshou, only the first result set is returned.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 查询会计往来账
        /// </summary>
        /// <param name="btypeId">客户类别Id</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Apart from the date range and btypeId, every argument of this procedure is a
                // fixed value or an empty string.
                const string Sql = @"Gp_QueryBillIndexLi";
                using (DbCommand command = DbInstance.GetStoredProcCommand(Sql))
                {
                    DbInstance.AddInParameter(command, "@OperatorID", DbType.String, "00001");
                    DbInstance.AddInParameter(command, "@BillType", DbType.String, "");
                    // Only the day part of each date is sent, so a startDate of 15:30 on some day
                    // covers that whole day from the procedure's point of view.
                    DbInstance.AddInParameter(command, "@BeginDate", DbType.String, startDate.ToString("yyyy-MM-dd"));
                    DbInstance.AddInParameter(command, "@EndDate", DbType.String, endDate.ToString("yyyy-MM-dd"));
                    DbInstance.AddInParameter(command, "@BillCode", DbType.String, "");
                    DbInstance.AddInParameter(command, "@EtypeName", DbType.String, "");
                    // The btypeId argument is bound to the @BtypeName parameter; no other
                    // parameter carries it.
                    DbInstance.AddInParameter(command, "@BtypeName", DbType.String, btypeId);
                    DbInstance.AddInParameter(command, "@KtypeName", DbType.String, "");
                    DbInstance.AddInParameter(command, "@KtypeName2", DbType.String, "");
                    DbInstance.AddInParameter(command, "@PTypeName", DbType.String, "");
                    DbInstance.AddInParameter(command, "@Comment", DbType.String, "");
                    DbInstance.AddInParameter(command, "@OrderBy", DbType.String, "");
                    DbInstance.AddInParameter(command, "@Filter", DbType.String, "");
                    DbInstance.AddInParameter(command, "@ZYDetail", DbType.String, "");
                    // The amount bounds are ±999999999999, so any amount inside that span passes
                    // the amount range.
                    DbInstance.AddInParameter(command, "@StartMoney", DbType.Decimal, -999999999999.0);
                    DbInstance.AddInParameter(command, "@EndMoney", DbType.Decimal, 999999999999.0);
                    DbInstance.AddInParameter(command, "@RedWord", DbType.String, "0");
                    DbInstance.AddInParameter(command, "@chrFlag", DbType.String, "1"); //单据状态
                    // Requests @PageNo 1, and the method makes no further call for other pages.
                    DbInstance.AddInParameter(command, "@PageNo", DbType.Int32, 1);
                    DbInstance.AddInParameter(command, "@Department", DbType.String, "");
                    DbInstance.AddInParameter(command, "@Area", DbType.String, "");
                    DbInstance.AddInParameter(command, "@Explain", DbType.String, "");
                    DbInstance.AddInParameter(command, "@cUserCode", DbType.String, "");
                    DbInstance.AddInParameter(command, "@cFullName", DbType.String, "");
                    DbInstance.AddInParameter(command, "@stypeid", DbType.String, "00001");
                    // @yh, @hy, @Price, @Discount and @Tax are all sent as "9", and their value
                    // parameters are sent as 0.
                    DbInstance.AddInParameter(command, "@yh", DbType.String, "9");
                    DbInstance.AddInParameter(command, "@hy", DbType.String, "9");
                    DbInstance.AddInParameter(command, "@Price", DbType.String, "9");
                    DbInstance.AddInParameter(command, "@PriceValue", DbType.Decimal, 0);
                    DbInstance.AddInParameter(command, "@Discount", DbType.String, "9");
                    DbInstance.AddInParameter(command, "@DiscountValue", DbType.Decimal, 0);
                    DbInstance.AddInParameter(command, "@Tax", DbType.String, "9");
                    DbInstance.AddInParameter(command, "@TaxValue", DbType.Decimal, 0);
                    DbInstance.AddInParameter(command, "@UETypeId", DbType.String, "");
                    DbInstance.AddInParameter(command, "@PETypeId", DbType.String, "");
                    DbInstance.AddInParameter(command, "@kcsp", DbType.String, "");
                    // @ifvoucher is 0 and @dealBtypeID is empty on every call.
                    DbInstance.AddInParameter(command, "@ifvoucher", DbType.Int32, 0);
                    DbInstance.AddInParameter(command, "@dealBtypeID", DbType.String, "");
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 选择部门
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListDepartment()
        {
            try
            {
                // Columns are renamed to dfullname and dtypeId, so callers must bind by those
                // aliases. There is no deleted filter and no ORDER BY, so deleted departments are
                // included and the row order is up to the server.
                string sqlExist = "select fullname as dfullname,typeId as dtypeId from department ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlExist).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 选择凭证类别
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListVchType()
        {
            try
            {
                // Every billname row is returned, with its columns renamed to vname and vchType,
                // and no filter or ordering is applied.
                string sqlExist = "select billname as  vname,billtype as vchType from billname ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlExist).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 选择客户类别
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListBtype()
        {
            try
            {
                // Every btype row is returned as bfullname and btypeId, without the deleted and
                // sonnum filters used by SelectList.
                string sqlExist = "select FullName as bfullname,typeId as btypeId from btype ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlExist).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 选择人员类别
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListEtype()
        {
            try
            {
                // Every employee row is returned as efullname and etypeId, with no filter or
                // ordering.
                string sqlExist = "select FullName as efullname,typeid as etypeId from employee ";
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlExist).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 查询单据信息
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillInfo(string billNumberId)
        {
            try
            {
                // The bill number is the procedure's only argument, and the first result set is
                // returned as the bill header data.
                const string Sql = @"GP_SelectBillIndex";
                using (DbCommand command = DbInstance.GetStoredProcCommand(Sql))
                {
                    DbInstance.AddInParameter(command, "@BillNumberId", DbType.String, billNumberId);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }

        /// <summary>
        /// 查询单据明细
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillGrid(A8BillType billType, string billNumberId)
        {
            try
            {
                const string Sql = @"Web_StatDraftQuery";
                using (DbCommand command = DbInstance.GetStoredProcCommand(Sql))
                {
                    // The bill number goes in first, and the table name is then chosen from the
                    // bill type.
                    DbInstance.AddInParameter(command, "@chvBillNumberID", DbType.String, billNumberId);
                    // Only SaleBill and SaleBackBill add @chvTableName; any other A8BillType value
                    // sends the call without that parameter.
                    if (billType == A8BillType.SaleBill)
                        DbInstance.AddInParameter(command, "@chvTableName", DbType.String, "SaleBill");
                    else if (billType == A8BillType.SaleBackBill)
                        DbInstance.AddInParameter(command, "@chvTableName", DbType.String, "SaleBackBill");

                    // The query type is always "3"; with the bill number and table name it decides
                    // which rows Web_StatDraftQuery returns.
                    DbInstance.AddInParameter(command, "@chrQueryType", DbType.String, "3");
                    // Only the first result set is returned as the bill's detail grid.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message, null, ResMsgType.Error);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, ResMsgType.Error);
            }
        }
    }
}
