/*
 * Reads lookup and report data from the trade ERP database and returns each result as ADO.NET
 * tables. All work goes through the inherited DbInstance; the class keeps no state of its own.
 * Some methods run plain SQL, either fixed or built from parameters. The others call stored
 * procedures in three steps: discover the parameters, fill each input by its lowercased name, and
 * set everything else to DBNull. SelectErpDayBook calls IsClient first to choose its mode, and
 * SelectEmployees depends on ParseNameList to turn a quoted name list into query parameters. Every
 * public method except IsRightDb logs failures and translates them the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using System.Data.Common;
using ZalvoLio.ERP.Plugin;

using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;

using ZalvoLio.Model;

using System.Data.OleDb;


namespace ZalvoLio.PubBusiness.ERP
{
    public class GMManagerDAL : ErpDalBase
    {
        /*取得供应商列表*/
        public DataTable SelectListByInterunit()
        {
            try
            {
                // Returns only rows with sonnum above zero and deleted=0, each with its parId,
                // sorted by TypeID. distinct collapses identical rows.
                string sqlInterunit = "SELECT distinct TypeID, parId,FullName, sonNum FROM BType WHERE " +
                                        " sonnum>0 " +
                                        " AND deleted=0 " +
                                        " order by TypeID";

                // Only the first table of the filled DataSet is returned. When nothing matches,
                // the caller gets a table with zero rows rather than null.
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sqlInterunit).Tables[0];

            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown with a bare throw, so it reaches the caller
                // unwrapped with its stack intact. Every method except IsRightDb repeats this
                // three-level catch.
                throw;
            }
            catch (DbException ex)
            {
                // A database failure is logged with the DATA_ACCESS_ERROR prefix and the full
                // exception text. It is then replaced by a ProgramException that carries only the
                // message, so callers never see the DbException type.
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception takes the same route under the UNKNOWN_ERROR prefix. A
                // caller therefore only has to handle CrmCustomException and ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /*取得商品列表*/
        public DataTable SelectListByCommodity()
        {
            try
            {

                // Unlike the BType query, the root row typeId='00000' is kept alongside rows with
                // sonnum above zero. treeid prefixes every non-root id with '00000' and leaves the
                // root alone; for example '00012' becomes '0000000012' while '00000' stays
                // '00000'.
                string sqlCommodity = "SELECT distinct TypeID,parId,FullName,sonnum," +
                                        "case when typeId<>'00000' then '00000'+typeid else typeid end as treeid " +
                                        "  FROM pType WHERE " +
                                        "(typeId='00000' or sonnum>0)" +
                                        " AND deleted=0 " +
                                        "order by TypeID";

                return this.DbInstance.ExecuteDataSet(CommandType.Text, sqlCommodity).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectListByDepartment()
        {
            try
            {
                // Uses the same filter and the same treeid rule as the commodity query, applied to
                // the department table.
                string sqlDepartment = "SELECT distinct TypeID,parId,FullName,sonnum," +
                                        "case when typeId<>'00000' then '00000'+typeid else typeid end as treeid " +
                                        "  FROM department WHERE " +
                                        "(typeId='00000' or sonnum>0)" +
                                        " AND deleted=0 " +
                                        "order by TypeID";

                return this.DbInstance.ExecuteDataSet(CommandType.Text, sqlDepartment).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /*取得员工信息*/
        public DataTable SelectListByEmployee()
        {
            try
            {
                // Employees are filtered on sonnum above zero and the '00000' row is excluded
                // explicitly. So unlike commodity and department, this result has no root row.
                string sqlEmployee = "SELECT distinct TypeID,parId,FullName,sonnum FROM employee WHERE" +
                                        " sonnum>0 and " +
                                        "typeId<>'00000'" +
                                        " AND deleted=0 " +
                                        " order by TypeID";
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sqlEmployee).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }


        //获取供应商应收应付信息
        public DataTable SelectYsYfInfo(string name)
        {
            try
            {
                // Matches FullName exactly through a bound parameter and returns ArTotal and
                // ApTotal under the aliases yingshou and yingfu. Units that share a full name each
                // return a row.
                string sqlstr = "SELECT typeid,FullName,ArTotal as yingshou,ApTotal as yingfu FROM BType WHERE FullName=@name";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "name", DbType.String, name);

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询往来单位明细
        /// </summary>
        /// <param name="btypeId">往来单位ID</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">截至日期</param>
        /// <param name="page">当前页</param>
        /// <param name="pageSize">每页显示多少行</param>
        /// <param name="totalCount">返回总记录数</param>
        /// <returns></returns>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize
            , out int totalCount)
        {
            try
            {
                // The "S" default is overwritten at once by IsClient. That call runs its own
                // query, and any failure there surfaces as an exception before the stored
                // procedure is built.
                string cMode = "S";

                //判断是否是一个客户，如果是，那么查客户往来否则查供应商往来
                cMode = this.IsClient(btypeId) ? "C" : "S";

                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("p_XIWA_WaterAccount"))
                {
                    // Fills dbCommand.Parameters from the procedure's own definition. Because of
                    // this, the loop below can only assign values to parameters the procedure
                    // actually declares.
                    DbInstance.DiscoverParameters(dbCommand);

                    foreach (DbParameter parameter in dbCommand.Parameters)
                    {
                        // Output parameters are left untouched so that @PageTotal can be read back
                        // after execution. All other directions go through the switch.
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            // Names are compared in lower case, so the casing used in the
                            // procedure definition does not matter; @szBeginDate and @SZBEGINDATE
                            // both hit the first case.
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@szbegindate":
                                    // Dates are sent as yyyy-MM-dd text, so any time-of-day part
                                    // of startDate or endDate is dropped.
                                    parameter.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szenddate":
                                    parameter.Value = endDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szetypeid":
                                case "@szdtypeid":
                                case "@szktypeid":
                                    // The three filters receive the same '00000' value that the
                                    // tree queries above use for the root typeId.
                                    parameter.Value = "00000";
                                    break;
                                case "@szbtypeid":
                                    parameter.Value = btypeId;
                                    break;
                                case "@lmode":
                                    parameter.Value = "%";
                                    break;
                                case "@cmode":
                                    // Is "C" when IsClient found a positive isclient value for
                                    // btypeId, otherwise "S".
                                    parameter.Value = cMode;
                                    break;
                                case "@operatorid":
                                    parameter.Value = "00001";
                                    break;
                                case "@nvchtype":
                                    parameter.Value = 0;
                                    break;
                                case "@ispaging":
                                    // Paging is switched on, and page and pageSize are forwarded
                                    // unchanged. The page count returned through @PageTotal
                                    // depends on these two values.
                                    parameter.Value = 1;
                                    break;
                                case "@pagesize":
                                    parameter.Value = pageSize;
                                    break;
                                case "@pageindex":
                                    parameter.Value = page;
                                    break;
                                default:
                                    // Any declared parameter not named above is sent as NULL. A
                                    // parameter added to the procedure later therefore gets DBNull
                                    // instead of remaining unset.
                                    parameter.Value = DBNull.Value;
                                    break;
                            }
                            // Catches the cases where a forwarded argument is null, such as
                            // btypeId; it is replaced by DBNull before execution.
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }
                    // The day-book rows come from the first result table. Output parameters become
                    // readable once the fill has finished.
                    DataTable dtr = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // A NULL @PageTotal becomes 0, and any other value goes through
                    // Convert.ToInt32. For example, a returned 137 sets totalCount to 137.
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@PageTotal") == DBNull.Value ? 0 : DbInstance.GetParameterValue(dbCommand, "@PageTotal"));

                    return dtr;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询往来单位对账
        /// </summary>
        /// <param name="btypeId">往来单位ID</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">截至日期</param>
        /// <returns></returns>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Reconciliation uses the same discover-and-fill steps as the day book, but it has
                // no output values to read back.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("P_XIWA_YSYFQuery"))
                {
                    DbInstance.DiscoverParameters(dbCommand);

                    foreach (DbParameter parameter in dbCommand.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@szbtypeid":
                                    parameter.Value = btypeId;
                                    break;
                                case "@szbegindate":
                                    parameter.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szenddate":
                                    parameter.Value = endDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@includepre":
                                case "@includearap":
                                case "@includecash":
                                    // The pre, arap and cash inclusion flags are turned on, the
                                    // two consign flags are off, and paging is off. As a result,
                                    // the whole date range comes back in one table.
                                    parameter.Value = 1;
                                    break;
                                case "@includepreconsign":
                                case "@includeapconsign":
                                case "@ispaging":
                                case "@pagesize":
                                case "@pageindex":
                                    parameter.Value = 0;
                                    break;
                                default:
                                    parameter.Value = DBNull.Value;
                                    break;

                            }
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        public bool IsClient(string btypeId)
        {
            try
            {
                // Reads isclient for one unit; the caller treats any value above zero as a client.
                string sqlstr = "select isclient from btype where typeId=@typeId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, btypeId);

                    // ExecuteScalar returns null when no row matches, and then the unboxing cast
                    // throws. A value that is not a boxed int also makes the cast throw. Both
                    // cases reach the general catch and become a ProgramException.
                    if ((int)DbInstance.ExecuteScalar(dbCommand) > 0)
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }


        //获取vchtype

        public DataTable SelectListVchType()
        {
            try
            {
                // Returns every vchtype row, with name renamed to vname.
                string sqlstr = "select name as vname,vchtype from vchtype";

                return this.DbInstance.ExecuteDataSet(CommandType.Text, sqlstr).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectBillInfo(string billNumberId)
        {
            try
            {

                // Returns all columns of the dlyndx rows for one vchcode, which is bound as a
                // string parameter.
                string sqlstr = "select * from dlyndx where vchcode=@vchcode";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "@vchcode", DbType.String, billNumberId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectBillGrid(GMBillType billType, string billNumberId)
        {
            try
            {
                string sqlproName = "";

                // Picks the detail procedure from the bill type. Gathering and payment bills share
                // P_Bill_LoadBillGatheringDly, and any other GMBillType leaves sqlproName as the
                // empty string.
                switch (billType)
                {
                    case GMBillType.BillSale:
                        sqlproName = "P_Bill_LoadBillSaleDly";
                        break;
                    case GMBillType.BillBuy:
                        sqlproName = "P_Bill_LoadBillBuyDly";
                        break;
                    case GMBillType.BillBuyBack:
                        sqlproName = "P_Bill_LoadBillBuyBackDly";
                        break;
                    case GMBillType.BillSaleBack:
                        sqlproName = "P_Bill_LoadBillSaleBackDly";
                        break;
                    case GMBillType.BillGathering:
                    case GMBillType.BillPayMent:
                        sqlproName = "P_Bill_LoadBillGatheringDly";
                        break;
                }

                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand(sqlproName))
                {
                    DbInstance.DiscoverParameters(dbCommand);

                    foreach (DbParameter parameter in dbCommand.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@vchcode":
                                    // Here vchcode is passed as the raw string. The two balance
                                    // methods further down convert it to an int first.
                                    parameter.Value = billNumberId;
                                    break;
                                case "@nmode":
                                    // nmode is fixed to 0 and the operator to "00001", matching
                                    // the operator id used by the day book.
                                    parameter.Value = 0;
                                    break;
                                case "@operatorid":
                                    parameter.Value = "00001";
                                    break;
                                default:
                                    parameter.Value = DBNull.Value;
                                    break;

                            }
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        // 获取往来单位名称
        public DataTable SelectInterunitInfo(string typeId)
        {
            try
            {
                // Each single-row lookup in this group returns its columns under its own letter
                // prefix (B, E, K, P, D). As a result, none of these result tables share a column
                // name.
                string sqlstr = "select  FullName as BFullName,typeId as BTypeId,Name as BName from btype where typeid=@typeId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        //获取员工名称
        public DataTable SelectEmployeeInfo(string typeId)
        {
            try
            {
                // Looks up an employee by typeid; an unknown id gives an empty table.
                string sqlstr = "select FullName as EFullName,typeId as ETypeId,Name as EName from employee where typeid=@typeId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        //获取仓库名称
        public DataTable SelectStockInfo(string typeId)
        {
            try
            {
                // Returns the stock's UserCode together with its names, all with the K prefix.
                string sqlstr = "select UserCode as KUserCode,FullName as KFullName,typeId as KTypeId,Name as KName from stock where typeid=@typeId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        //获取商品名称
        public DataTable SelectProductInfo(string typeId)
        {
            try
            {
                // Returns the product's UserCode together with its names, all with the P prefix.
                string sqlstr = "select UserCode as PUserCode,FullName as PFullName,typeId as PTypeId,Name as PName from ptype " +
                                " Where typeId = @typeId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        //获取部门名称
        public DataTable SelectDepartmentInfo(string typeId)
        {
            try
            {
                // Department lookups return only the full name and typeid; there is no Name column
                // here.
                string sqlstr = "select FullName as DFullName,typeId as DTypeId from Department where typeid=@typeId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }



        //收款详细
        public DataTable SelectBillGridJieInCome(string billNumber)
        {
            try
            {
                // Loads the balance lines of a gathering bill. The payment method below mirrors it
                // and differs only in the procedure and the settle-type parameter.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("P_Bill_GetGatheringBalance"))
                {
                    DbInstance.DiscoverParameters(dbCommand);

                    foreach (DbParameter parameter in dbCommand.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@vchcode":
                                    // Convert.ToInt32 turns a null billNumber into 0. Non-numeric
                                    // or out-of-range text throws, and that is logged and rethrown
                                    // as ProgramException by the general catch.
                                    parameter.Value = Convert.ToInt32(billNumber);
                                    break;
                                case "@arsettletype":
                                    parameter.Value = 0;
                                    break;
                                default:
                                    parameter.Value = DBNull.Value;
                                    break;

                            }
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }
        //付款详细
        public DataTable SelectBillGridJie(string billNumber)
        {
            try
            {
                // Loads the balance lines of a payment bill; @apsettletype takes the place of the
                // gathering side's @arsettletype.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("P_Bill_GetPayMentBalance"))
                {
                    DbInstance.DiscoverParameters(dbCommand);

                    foreach (DbParameter parameter in dbCommand.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@vchcode":
                                    // Uses the same int conversion as the gathering method, so
                                    // null gives 0 and text that is not a number becomes a
                                    // ProgramException.
                                    parameter.Value = Convert.ToInt32(billNumber);
                                    break;
                                case "@apsettletype":
                                    parameter.Value = 0;
                                    break;
                                default:
                                    parameter.Value = DBNull.Value;
                                    break;

                            }
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        //判断数据库
        public bool IsRightDb(out string errMsg)
        {
            // Reports through errMsg and the return value instead of using the shared catch
            // pattern. errMsg is cleared first, so it is never left unassigned.
            errMsg = "";
            //先判断该数据库是否包含，表名：t_gbl_sysdatacw
            object result = DbInstance.ExecuteScalar(CommandType.Text,
                @"select 1 from dbo.sysobjects where id = 
                    object_id(N'[dbo].[T_GBL_SysdataCW]') and
                     OBJECTPROPERTY(id, N'IsUserTable') = 1");
            // The check is null when T_GBL_SysdataCW is not a user table in this database. This
            // first query runs before the try block, so a connection failure here reaches the
            // caller as the raw exception.
            if (result == null)
            {
                errMsg = "连接的数据库错误，请选择正确的工贸版数据库!";
                return false;
            }

            try
            {
                // Reads the versionno entry; a database without that row fails the check with the
                // same message as a missing table.
                result = DbInstance.ExecuteScalar(CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");

                if (result == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的工贸版数据库!";
                    return false;
                }

                // A NULL subValue comes back as DBNull, and a non-string value also fails this
                // cast. The exception is caught below and turned into an error message with a
                // false result.
                string ver = (string)result;

                // On success errMsg still carries text: the version string in upper case. Callers
                // can show it even though the method returns true.
                errMsg = "当前程序版本号为：" + ver.ToUpper();

                return true;
            }
            catch (System.Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 生成员工销售统计数据表
        /// </summary>
        /// <param name="BeginDate">开始日期</param>
        /// <param name="EndDate">截止日期</param>
        /// <param name="etypeId">所属机构</param>
        /// <param name="other">其他条件</param>
        /// <returns></returns>
        public DataTable SelectEmployeeSale(DateTime BeginDate, DateTime EndDate, string etypeId, params object[] other)
        {
            try
            {
                // Runs the employee sales statistics procedure over the given date range with the
                // same parameter-filling steps as the other procedures.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("P_XIWA_EmployeeYJ"))
                {
                    DbInstance.DiscoverParameters(dbCommand);

                    foreach (DbParameter parameter in dbCommand.Parameters)
                    {

                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@szbegindate":
                                    parameter.Value = BeginDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szenddate":
                                    parameter.Value = EndDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szetypeid":  //部门
                                    // A null or empty etypeId falls back to '00000'; any other
                                    // value is passed through as given.
                                    parameter.Value = string.IsNullOrEmpty(etypeId) ? "00000" : etypeId;
                                    break;
                                case "@szdtypeid":    //客户分类
                                case "@szbtypeid": //客户
                                case "@szjsbtypeid": //结算客户
                                case "@szparid": //业务类型
                                    parameter.Value = "00000";
                                    break;
                                case "@pagesize":  //每页多少
                                    // pagesize is set to 50, but @ispaging and @pageindex are both
                                    // 0 below.
                                    parameter.Value = 50;
                                    break;
                                case "@cmode":
                                    parameter.Value = "T";
                                    break;
                                case "@operatorid":
                                    parameter.Value = "00001";
                                    break;
                                case "@ispaging":
                                case "@pageindex":
                                    parameter.Value = 0;
                                    break;
                                default:
                                    parameter.Value = DBNull.Value;
                                    break;

                            }

                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据fullname查询出typeid(姓名集合)
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public DataTable SelectEmployees(string where)
        {
            try
            {
                // ParseNameList throws unless it finds at least one quoted name. The IN list built
                // below can therefore never be empty.
                List<string> names = ParseNameList(where);

                StringBuilder placeholders = new StringBuilder();
                for (int i = 0; i < names.Count; i++)
                {
                    if (i > 0)
                    {
                        placeholders.Append(",");
                    }
                    // Builds one placeholder per name; for example, three names give
                    // "@name0,@name1,@name2". Only these placeholders go into the SQL text, while
                    // the names themselves are bound as parameters.
                    placeholders.Append("@name").Append(i);
                }

                string sqlstr = "select  typeid,fullname from employee where fullname in(" + placeholders + ")";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        // Binds each parsed name to the placeholder with the same index, so
                        // names[i] fills @name{i}.
                        DbInstance.AddInParameter(dbCommand, "@name" + i, DbType.String, names[i]);
                    }

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }



        /// <summary>
        /// 解析以逗号分隔的带引号姓名列表，如 '张三','李四'
        /// </summary>
        private static List<string> ParseNameList(string list)
        {
            // Scans the input character by character. Each item is optional whitespace, an
            // optional N or n, a single-quoted name, optional whitespace, and then either the end
            // of input or a comma. For example, " N'a''b' , 'c'" gives the list ["a'b", "c"].
            List<string> names = new List<string>();
            // A null list is treated as length 0. It then fails the quote check at once, so null
            // and empty input both throw.
            int n = list == null ? 0 : list.Length;
            int i = 0;
            while (true)
            {
                while (i < n && char.IsWhiteSpace(list[i])) i++;
                // Skips an N prefix before the opening quote so that Unicode literals such as N'x'
                // are accepted.
                if (i < n && (list[i] == 'N' || list[i] == 'n')) i++;
                // The exception names the parameter "where", which is the argument name of
                // SelectEmployees. SelectEmployees' general catch logs it and rethrows it as
                // ProgramException.
                if (i >= n || list[i] != '\'') throw new ArgumentException("Invalid name list.", "where");
                i++;
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    // Reaching the end of input before the closing quote, as in "'abc", is
                    // rejected.
                    if (i >= n) throw new ArgumentException("Invalid name list.", "where");
                    if (list[i] == '\'')
                    {
                        // Two quotes in a row stand for one literal quote inside the name.
                        // Scanning continues after both characters, so 'x''y' yields x'y.
                        if (i + 1 < n && list[i + 1] == '\'')
                        {
                            sb.Append('\'');
                            i += 2;
                            continue;
                        }
                        i++;
                        break;
                    }
                    sb.Append(list[i++]);
                }
                // An empty pair '' adds an empty string as a name.
                names.Add(sb.ToString());
                while (i < n && char.IsWhiteSpace(list[i])) i++;
                // Whitespace after the last name is accepted. A trailing comma sends the loop back
                // to the quote check, which throws because nothing follows.
                if (i >= n) return names;
                if (list[i] != ',') throw new ArgumentException("Invalid name list.", "where");
                i++;
            }
        }

        #region 获取某仓库下多个商品库存明细

        /// <summary>
        /// 获取仓库列表
        /// </summary>
        /// <param name="erpStockNoOrName">查询的仓库名称</param>
        /// <returns></returns>
        public DataTable SelectErpStock(string erpStockNoOrName)
        {
            string sqlstr = string.Empty;
            // A null or whitespace-only search returns every stock except the '00000' row.
            if (string.IsNullOrWhiteSpace(erpStockNoOrName))
            {
                sqlstr = "SELECT typeId,FullName,UserCode FROM dbo.Stock where typeId<>'00000'";
            }
            else
            {
                // The search text passes through ReplaceSqlInjectChar and is then placed into the
                // SQL twice. It is matched as a substring of either FullName or UserCode.
                sqlstr = string.Format("SELECT typeId,FullName,UserCode FROM dbo.Stock where typeId<>'00000' and (FullName LIKE '%{0}%' OR UserCode LIKE '%{0}%')", erpStockNoOrName.ReplaceSqlInjectChar());
            }

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取某仓库下多个商品列表
        /// </summary>
        /// <param name="stockTypeId">仓库ID</param>
        /// <param name="productNoOrName">商品编号或名称</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">每页大小</param>
        /// <returns></returns>
        public DataSet SelectErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            // This is the shared FROM/WHERE fragment used by the page query, the skip subquery and
            // the count. WHERE 1=1 lets every optional condition be appended as " and ...".
            string sqlstr = @"   FROM dbo.GoodsStocks AS a
                        INNER JOIN dbo.Stock AS b ON a.KtypeId = b.typeId
                        INNER JOIN dbo.ptype AS c ON a.PtypeId = c.typeId
                        WHERE 1=1";

            if (!string.IsNullOrWhiteSpace(stockTypeId))
            {
                // The stock filter uses a placeholder, and its value is bound later under the same
                // IsNullOrWhiteSpace test.
                sqlstr += " and b.typeId =@stockTypeId";
            }

            if (!string.IsNullOrWhiteSpace(productNoOrName))
            {
                // The product search is formatted into the text after ReplaceSqlInjectChar and
                // matches UserCode or FullName as a substring.
                sqlstr += string.Format(" and (c.UserCode LIKE '%{0}%' OR c.FullName LIKE '%{0}%')", productNoOrName.ReplaceSqlInjectChar());
            }

            // Both copies are taken before sqlstr gets its SELECT prefix, so all three statements
            // share the same joins and filters.
            string sqlSkipped = sqlstr;
            string sqlCount = sqlstr;
            sqlstr = @"SELECT top " + pageSize + @"  c.typeId as ProductTypeId,c.FullName as ProductName,b.typeId as StockTypeId,b.FullName as StockName,a.Qty as GoodsQty " + sqlstr;
            // pageIndex counts from 1. The subquery selects the keys of all earlier pages; for
            // example, pageIndex 3 with pageSize 20 skips TOP 40 keys, and pageIndex 1 gives TOP
            // 0, so nothing is skipped.
            sqlSkipped = @"SELECT top " + ((pageIndex - 1) * pageSize) + @" a.KtypeId+'-'+a.PtypeId " + sqlSkipped;
            // The count covers the whole filtered set and ignores paging. The leading spaces keep
            // it apart from the text it is appended to.
            sqlCount = @"     SELECT RecordCount=count(*) " + sqlCount;

            // The key is KtypeId, '-' and PtypeId joined together. The outer query and the
            // subquery both sort by this key, so the rows excluded are exactly the ones that came
            // before this page.
            sqlstr = sqlstr + @" and a.KtypeId+'-'+a.PtypeId not in(" + sqlSkipped + " order by a.KtypeId+'-'+a.PtypeId) order by a.KtypeId+'-'+a.PtypeId ";
            // The count runs as a second statement in the same batch. The DataSet therefore holds
            // two tables: the page rows first, then a single RecordCount row.
            sqlstr = sqlstr + sqlCount;

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    // The parameter is added only when the placeholder was written into the SQL
                    // above; the two conditions must stay the same.
                    if (!string.IsNullOrWhiteSpace(stockTypeId))
                    {
                        DbInstance.AddInParameter(dbCommand, "@stockTypeId", DbType.String, stockTypeId);
                    }

                    // Returns the whole DataSet, not Tables[0], so the caller can read both the
                    // page and the record count.
                    return this.DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        public string SelectTypeIdByName(string name)
        {
            try
            {
                // Looks up a unit's typeid by exact full name. Without an order by, duplicate
                // names give whichever row the database returns first.
                string sqlstr = "select typeid from btype where fullname=@name";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "@name", DbType.String, name);

                    // When no row matches, ExecuteScalar returns null and the ToString call
                    // throws, which surfaces as ProgramException. A NULL typeid comes back as
                    // DBNull, whose ToString is the empty string.
                    return this.DbInstance.ExecuteScalar(dbCommand).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }
    }
}
