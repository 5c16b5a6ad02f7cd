/*
 * Reads master data, balances, bill lines and report results from an ERP database through the
 * inherited DbInstance, and returns them as DataTable or DataSet objects. Lookups by id or name
 * run SQL text, with the values bound as parameters where the code adds them. Reports and bill
 * details call stored procedures instead: the code asks the server for each procedure's parameters
 * at run time, fills them by lowercased name and sends every input it does not name as DBNull. The
 * class declares no fields, so each call stands alone and needs no set-up call first. Every method
 * except IsRightDb handles errors the same way: a CrmCustomException passes through, and any other
 * exception is logged with Logger and rethrown as a ProgramException that carries the original
 * message and the code -1.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

using ZalvoLio.Model;

using ZalvoLio.ERP.Plugin;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// 财贸双全版取数据类
    /// </summary>
    public class RENMETRAManagerDAL : ErpDalBase
    {
        #region 往来单位

        /// <summary>
        /// 所有往来单位分类数据(sonnum>0)
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListByInterunit()
        {
            // Lists only the non-deleted BType rows that have children (sonnum>0), ordered by
            // TypeID, so leaf units are left out. DISTINCT collapses rows that are exactly the
            // same.
            try
            {
                string sql = @"SELECT distinct TypeID,parId,FullName,sonnum FROM BType WHERE sonnum>0 AND deleted=0  order by TypeID";

                // The first table of the DataSet is returned, so a query that matches nothing
                // yields an empty table, not null.
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                // Catch clauses are tried from the top, so a CrmCustomException is rethrown
                // unchanged, with its stack trace, before the general Exception clause below can
                // wrap it.
                throw;
            }
            catch (DbException ex)
            {
                // A database failure is logged with the data-access text followed by the full
                // exception. The caller then receives a ProgramException built from ex.Message and
                // -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, such as an indexing or cast error, is wrapped the same way,
                // but the log uses the unknown-error text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 存货

        //部分选择存货编码需要用到此方法

        /// <summary>
        /// 取存货编码
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListByCommodity()
        {
            // Unlike the unit query, this one keeps the row whose typeId is '00000' even when that
            // row has no children, together with every non-deleted Ptype row that has sonnum>0.
            try
            {
                //因为财贸双全版的parid有可能会重复，怕影响到数据模型的构建，所以把treeid查询出来
                string sql = @"SELECT distinct TypeID,FullName,parId,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM Ptype WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";

                // treeid is typeId with '00000' put in front, except on the '00000' row, which
                // keeps its own id. For example, typeId '00101' gives treeid '0000000101'.
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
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

        #region 部门数据

        /// <summary>
        /// 取部门
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListByDepartment()
        {
            // Has the same shape as the commodity query but reads the department table: the
            // '00000' row plus every non-deleted department with children, ordered by TypeID.
            try
            {
                // The same prefix rule builds treeid here. For example, typeId '002' becomes
                // '00000002', while '00000' stays '00000'.
                string sql = @"SELECT distinct TypeID,parId,FullName,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM department WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";

                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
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


        #region 人员

        /// <summary>
        /// 所有人员分类数据(sonnum>0)
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListByEmployee()
        {
            // Keeps only the non-deleted employee rows that have children. Unlike the department
            // and commodity queries, it drops the '00000' row and returns no treeid column.
            try
            {
                string sql = @"SELECT distinct TypeID,parId,FullName,sonnum FROM employee WHERE sonnum>0 and typeId<>'00000' AND deleted=0  order by TypeID";//sonnum>0的都是分类

                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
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

        #region 应收应付账款

        /// <summary>
        /// 应收应付账款
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DataTable SelectYsYfInfo(string name)
        {
            // Looks a unit up by its full name rather than its id. Several units that share one
            // FullName all come back as separate rows, and an unknown name gives an empty table.
            try
            {
                // ArTotal and ApTotal are renamed in the output, while preApTotal and preArTotal
                // keep their own names, so callers must read both spellings.
                string sql = "SELECT typeid,FullName,ArTotal as yingshou,ApTotal as yingfu,preApTotal,preArTotal FROM BType WHERE FullName=@name";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The name is bound as a parameter, so a quote inside it needs no escaping.
                    DbInstance.AddInParameter(cmd, "name", DbType.String, name);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 库存

        /// <summary>
        /// 库存流水帐
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            // Runs the day-book procedure without passing btypeId to it, then narrows the rows in
            // memory. The id is first turned into its BType FullName, and only the rows whose
            // bFullName column equals that name are copied into the result.
            try
            {

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_jxc_QueryWorkDlyndx"))
                {
                    // DiscoverParameters asks the server for the procedure's parameter list, so
                    // the loop below can set parameters by name without knowing how many there are
                    // or their order.
                    DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter dbPara in cmd.Parameters)
                    {
                        // Output parameters are skipped and keep whatever discovery gave them.
                        // Every other discovered parameter, including a return-value one if
                        // discovery adds it, goes through the switch.
                        if (dbPara.Direction != ParameterDirection.Output)
                        {
                            // Names are lowercased so that the lowercase case labels match however
                            // the procedure spells them, for example @szBeginDate.
                            switch (dbPara.ParameterName.ToLower())
                            {
                                case "@cmode":
                                    dbPara.Value = "Y";
                                    break;
                                // @ispaging and @pageindex share the value 0, and @pagesize is set
                                // to 50 further down. These constants and the fixed mode and
                                // operator values are not taken from the caller.
                                case "@ispaging":
                                case "@pageindex":
                                    dbPara.Value = 0;
                                    break;
                                case "@pagesize":
                                    dbPara.Value = 50;
                                    break;
                                case "@operatorid":
                                    dbPara.Value = "00001";
                                    break;
                                case "@vchtype":
                                    dbPara.Value = "";
                                    break;
                                // Only the year, month and day reach the procedure, as yyyy-MM-dd
                                // text, so the time part of startDate and endDate is dropped.
                                case "@szbegindate":
                                    dbPara.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szenddate":
                                    dbPara.Value = endDate.ToString("yyyy-MM-dd");
                                    break;
                                // Any discovered input not named above is sent as SQL NULL instead
                                // of being left unset.
                                default:
                                    dbPara.Value = System.DBNull.Value;
                                    break;
                            }
                            // This guard turns a null value from the switch into DBNull. Every
                            // case here sets a non-null value, but the same guard in the sibling
                            // methods also covers null arguments passed straight through.
                            if (dbPara.Value == null)
                            {
                                dbPara.Value = System.DBNull.Value;
                            }
                        }
                    }

                    // Only the procedure's first result set is used.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    object settleobj;
                    // The id must be turned into a name because the filter below matches on the
                    // bFullName column of the procedure's rows.
                    using (DbCommand nameCmd = DbInstance.GetSqlStringCommand("select FullName from Btype where typeId=@typeId"))
                    {
                        // A null btypeId is sent as an empty string. If no BType row has the given
                        // id, the scalar comes back null and the method returns the empty copy
                        // below.
                        DbInstance.AddInParameter(nameCmd, "@typeId", DbType.String, btypeId ?? string.Empty);
                        settleobj = DbInstance.ExecuteScalar(nameCmd);
                    }
                    // Clone copies the columns and constraints but no rows, so callers get the
                    // procedure's full column set even when no row matches.
                    DataTable dt2=dt.Clone();
                    if (settleobj != null)
                    {
                        // Single quotes are doubled because DataTable.Select parses the filter as
                        // an expression with a string literal, so a name like A'B becomes 'A''B'.
                        // A NULL FullName comes back as DBNull, whose text is empty, so only rows
                        // with an empty bFullName would match.
                        foreach (DataRow dr in dt.Select("bFullName='" + settleobj.ToString().Replace("'", "''") + "'"))
                        {      //select找到相应的数据复制一行到dt2里面
                             dt2.ImportRow(dr);
                        }
                    }
                    return dt2;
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

        #region 科目余额表

        /// <summary>
        /// 科目余额表
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate)
        {
            // Gets receivable and payable figures for one unit and date range from a procedure,
            // and returns its first result set without further filtering.
            try
            {

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_XIWA_YSYFQuery"))
                {
                    DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter dbPara in cmd.Parameters)
                    {
                        if (dbPara.Direction != ParameterDirection.Output)
                        {
                            switch (dbPara.ParameterName.ToLower())
                            {
                                case "@szbtypeid":
                                    // btypeId is passed as given. A null id becomes DBNull through
                                    // the guard after the switch; unlike SelectGathing and
                                    // SelectPay, no default id is put in its place.
                                    dbPara.Value = btypeId;
                                    break;
                                case "@szbegindate":
                                    dbPara.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szenddate":
                                    dbPara.Value = endDate.ToString("yyyy-MM-dd");
                                    break;
                                //在建工程-工程收款期初 1
                                //暂收款-暂收料款期初   1
                                //往来-发票期初         1
                                //往来-费用往来期初     1
                                //往来-销售往来期初     1
                                case "@includepre":
                                case "@includearap":
                                case "@includecash":
                                    dbPara.Value = 1;
                                    break;
                                // Both consign flags and all three paging inputs are set to 0
                                // together.
                                case "@includepreconsign":
                                case "@includeapconsign":
                                case "@ispaging":
                                case "@pagesize":
                                case "@pageindex":
                                    dbPara.Value = 0;
                                    break;
                                default:
                                    dbPara.Value = System.DBNull.Value;
                                    break;
                            }
                            if (dbPara.Value == null)
                            {
                                dbPara.Value = System.DBNull.Value;
                            }
                        }
                    }
                    // If the procedure returns no result set, indexing Tables[0] throws, and the
                    // caller receives a ProgramException from the last catch clause.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 判断当前往来单位是否是客户

        /// <summary>
        /// 根据财贸双全版的往来单位ID，确认当前往来单位是客户
        /// </summary>
        /// <param name="btypeId"></param>
        /// <returns></returns>
        public bool IsClient(string btypeId)
        {
            // Reads the isclient column for the given id and returns true only when the value is
            // greater than zero, so both 0 and negative values mean the unit is not a client.
            try
            {
                string sql = "select isclient from btype where typeId=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, btypeId);
                    // The scalar is unboxed straight to int. When no row has this id,
                    // ExecuteScalar returns null and the unboxing throws; a stored NULL comes back
                    // as DBNull, which also fails the cast. Both cases reach the caller as a
                    // ProgramException.
                    int i = (int)DbInstance.ExecuteScalar(cmd);
                    if (i > 0)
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

        #region 根据往来单位名字查询ID
        /// <summary>
        /// 根据往来单位名字查询ID
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string SelectTypeIdByName(string name)
        {
            // Returns the typeId of the first row whose FullName equals the name. When names
            // repeat, the row picked is whichever one the server returns first.
            try
            {
                string sql = "select typeId from btype where FullName=@name";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@name", DbType.String, name);
                    // ToString is called on the scalar directly. An unknown name gives a null
                    // scalar and ends in an exception reported as a ProgramException, while a NULL
                    // typeId gives DBNull and returns an empty string.
                    return DbInstance.ExecuteScalar(cmd).ToString();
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

        #region 取单据类型

        /// <summary>
        /// 取财贸双全的单据名字
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListVchType()
        {
            try
            {
                // Returns every vchtype row, with its name column renamed to vname, without a
                // filter or an ORDER BY, so the row order is whatever the server gives.
                string sql = "select name as vname,vchtype from vchtype";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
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

        #region 相关往来单位、仓库、存货、员工、部门 的详细信息，取出的字段与CRM中的一致

        /// <summary>
        /// 往来单位数据详细信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectInterunitInfo(string typeId)
        {
            // Returns the unit's full name, id and short name under B-prefixed aliases. The
            // employee, stock, product and department lookups below use the E, K, P and D
            // prefixes, so no two of these tables share a column name.
            try
            {
                string sql = "select  FullName as BFullName,typeId as BTypeId,Name as BName from btype where typeid=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // An id that matches no row gives an empty table rather than an exception.
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 员工数据详细信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeInfo(string typeId)
        {
            // The same single-id lookup against employee, returning full name, id and short name
            // with the E prefix.
            try
            {
                string sql = "select FullName as EFullName,typeId as ETypeId,Name as EName from employee where typeid=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 仓库数据详细信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectStockInfo(string typeId)
        {
            // Adds UserCode as KUserCode. Stock and product are the only lookups here that return
            // a user code.
            try
            {
                string sql = "select UserCode as KUserCode,FullName as KFullName,typeId as KTypeId,Name as KName from stock where typeid=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 存货数据详细信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectProductInfo(string typeId)
        {
            // Mirrors the stock lookup for ptype, with P-prefixed aliases including PUserCode.
            try
            {
                string sql = @"select UserCode as PUserCode,FullName as PFullName,typeId as PTypeId,Name as PName from ptype  Where typeId = @typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 部门数据详细信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectDepartmentInfo(string typeId)
        {
            // Returns only the full name and id. Unlike the unit, employee, stock and product
            // lookups, it reads no short-name column from Department.
            try
            {
                string sql = "select FullName as DFullName,typeId as DTypeId from Department where typeid=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 单据结算数据（收付款等）

        /// <summary>
        /// 收付款结算数据
        /// </summary>
        /// <param name="billNumber">单据代码</param>
        /// <returns></returns>
        public DataTable SelectBillGridJie(string billNumber)
        {
            // Loads the payment settlement rows for one bill. billNumber becomes an integer for
            // @vchcode, the settle-type flag gets 0, and every other input is sent as NULL.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_Bill_GetPayMentBalance"))
                {
                    DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter dbPara in cmd.Parameters)
                    {
                        if (dbPara.Direction != ParameterDirection.Output)
                        {
                            switch (dbPara.ParameterName.ToLower())
                            {
                                case "@vchcode":
                                    // Convert.ToInt32 turns a null string into 0. It throws
                                    // FormatException for non-numeric text such as "A12" and
                                    // OverflowException outside the Int32 range; both are caught
                                    // below and rethrown as a ProgramException.
                                    dbPara.Value = Convert.ToInt32(billNumber);
                                    break;
                                case "@apsettletype":
                                    dbPara.Value = 0;//1:只显示能够结算的单据
                                    break;
                                default:
                                    dbPara.Value = System.DBNull.Value;
                                    break;
                            }
                            if (dbPara.Value == null)
                            {
                                dbPara.Value = System.DBNull.Value;
                            }
                        }
                    }

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 收款结算数据
        /// </summary>
        /// <param name="billNumber">单据代码</param>
        /// <returns></returns>
        public DataTable SelectBillGridJieIncome(string billNumber)
        {
            // The receipt counterpart of SelectBillGridJie: billNumber is converted the same way
            // and unnamed inputs get the same NULL defaults, but it calls a different procedure
            // and sets @arsettletype instead of @apsettletype.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_Bill_GetGatheringBalance"))
                {
                    DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter dbPara in cmd.Parameters)
                    {
                        if (dbPara.Direction != ParameterDirection.Output)
                        {
                            switch (dbPara.ParameterName.ToLower())
                            {
                                case "@vchcode":
                                    dbPara.Value = Convert.ToInt32(billNumber);
                                    break;
                                case "@arsettletype":
                                    dbPara.Value = 0;//1:只显示能够结算的单据
                                    break;
                                default:
                                    dbPara.Value = System.DBNull.Value;
                                    break;
                            }
                            if (dbPara.Value == null)
                            {
                                dbPara.Value = System.DBNull.Value;
                            }
                        }
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 单据的相关数据
        /// <summary>
        /// 根据单据ID查询消息表
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillInfo(string billNumberId)
        {
            // Reads every column of the dlyndx rows with this vchcode. The id is bound as a string
            // parameter, so unlike the settlement methods no integer conversion happens on the
            // client side.
            try
            {
                string sql = "select * from dlyndx where vchcode=@vchcode";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@vchcode", DbType.String, billNumberId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 单据的详细分录
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillGrid(CMBillType billType, string billNumberId)
        {
            // The procedure is chosen from the bill type before the try block. Six bill types map
            // onto five procedures, and Income and 收退款 share the gathering one.
            string ProcName = "";
            switch (billType)
            {
                case CMBillType.清醇货收货单:
                    ProcName = "P_Bill_LoadBillBuyDly";
                    break;
                case CMBillType.销售订单:
                    ProcName = "P_Bill_LoadBillSaleDly";
                    break;
                case CMBillType.清醇货退货单:
                    ProcName = "P_Bill_LoadBillBuyBackDly";
                    break;
                case CMBillType.ReturnedSell:
                    ProcName = "P_Bill_LoadBillSaleBackDly";
                    break;
                case CMBillType.Income:
                case CMBillType.收退款:
                    ProcName = "P_Bill_LoadBillGatheringDly";
                    break;
                // Any other bill type leaves ProcName empty. The command is built inside the try
                // block, so whatever error that causes reaches the caller as a ProgramException.
                default:
                    break;
            }
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(ProcName))
                {
                    DbInstance.DiscoverParameters(cmd);

                    foreach (DbParameter dbPara in cmd.Parameters)
                    {
                        if (dbPara.Direction != ParameterDirection.Output)
                        {
                            switch (dbPara.ParameterName.ToLower())
                            {
                                // @nmode 0 and the fixed operator id are the only values set
                                // besides the bill id. billNumberId itself is passed as text,
                                // without conversion.
                                case "@nmode":
                                    dbPara.Value = 0;
                                    break;
                                case "@vchcode":
                                    dbPara.Value = billNumberId;
                                    break;
                                case "@operatorid":
                                    dbPara.Value = "00001";
                                    break;
                                default:
                                    dbPara.Value = System.DBNull.Value;
                                    break;
                            }
                            if (dbPara.Value == null)
                            {
                                dbPara.Value = System.DBNull.Value;
                            }
                        }
                    }
                    // Only the first result set of the chosen procedure is returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 判断是否是财贸双全版数据库

        /// <summary>
        /// 判断是否是财贸双全版数据库
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public bool IsRightDb(out string errMsg)
        {
            // Checks in two steps that the connection points at the expected kind of database:
            // first that T_GBL_SysdataCW exists as a user table, then that it has a versionno row.
            // The outcome is reported through the bool result and errMsg.
            errMsg = "";
            // This existence query runs outside the try block, so a connection or SQL failure here
            // reaches the caller as the raw exception, not through errMsg. The IsUserTable test
            // means a view or other object with that name does not count, and no row makes
            // ExecuteScalar return null.
            object o = DbInstance.ExecuteScalar(System.Data.CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[T_GBL_SysdataCW]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (o == null)
            {
                errMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                return false;
            }
            try
            {
                // A missing versionno row gives the same message as a missing table.
                object returnVal = DbInstance.ExecuteScalar(System.Data.CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");
                if (returnVal == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                    return false;
                }
                // A NULL subValue comes back as DBNull, so this cast throws and the catch below
                // turns that into false. Any non-null text is accepted, whatever version it holds.
                string verno = (string)returnVal;//10.0.5.64
                verno = verno.ToUpper();
                // On success, errMsg holds the upper-cased version text rather than being empty,
                // so callers must check the return value and not whether errMsg is empty.
                errMsg = "当前程序版本号为：" + verno.ToUpper();
                return true;
            }
            catch (Exception e)
            {
                // Failures after the table check become a false result with the exception message
                // in errMsg. Unlike the other methods, nothing is logged or rethrown here.
                errMsg = "发生错误：" + e.Message;
                return false;
            }
        }

        #endregion

        #region 员工简报
        /// <summary>
        /// 员工简报，插入业绩名细表数据（T_TEMP_EmployeeYJ_{0}）
        /// </summary>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="etypeId"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeSale(DateTime BeginDate, DateTime EndDate, string etypeId, params object[] other)
        {

            // Fills the employee performance procedure. Only the dates and the employee filter
            // come from the caller; the four unit, department and parent filters are fixed to
            // '00000', and the mode, operator and paging inputs are constants.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_XIWA_EmployeeYJ"))
                {
                    DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter dbPara in cmd.Parameters)
                    {
                        if (dbPara.Direction != ParameterDirection.Output)
                        {
                            switch (dbPara.ParameterName.ToLower())
                            {
                                case "@szbegindate":
                                    dbPara.Value = BeginDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szenddate":
                                    dbPara.Value = EndDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szdtypeid":
                                case "@szbtypeid":
                                case "@szjsbtypeid":
                                case "@szparid":
                                    dbPara.Value = "00000";
                                    break;
                                case "@szetypeid":
                                    // A null or empty etypeId falls back to '00000', the same
                                    // value the other id filters receive.
                                    dbPara.Value = string.IsNullOrEmpty(etypeId) ? "00000" : etypeId;
                                    break;
                                case "@pagesize":
                                    dbPara.Value = 50;
                                    break;
                                case "@cmode":
                                    dbPara.Value = "T";
                                    break;
                                case "@operatorid":
                                    dbPara.Value = "00001";
                                    break;
                                case "@ispaging":
                                case "@pageindex":
                                    dbPara.Value = 0;
                                    break;
                                default:
                                    dbPara.Value = System.DBNull.Value;
                                    break;
                            }
                            if (dbPara.Value == null)
                            {
                                dbPara.Value = System.DBNull.Value;
                            }
                        }
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 往来统计
        /// <summary>
        /// 添加业绩详细表（T_TEMP_InterunitYJ_{0}）
        /// </summary>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="etypeId"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public DataTable SelectInterunitSale(DateTime BeginDate, DateTime EndDate, string etypeId, params object[] other)
        {
            // Runs the sales detail procedure with every id and custom filter set to the wildcard
            // '%', except the employee filter, which is built from etypeId.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_XIWA_GoodsDetail_Etype_Sale"))
                {
                    DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter dbPara in cmd.Parameters)
                    {
                        if (dbPara.Direction != ParameterDirection.Output)
                        {
                            switch (dbPara.ParameterName.ToLower())
                            {
                                // cmode "B", ftype "4" and operator "00001" are fixed here, and
                                // the caller cannot change them.
                                case "@cmode":
                                    dbPara.Value = "B";
                                    break;
                                case "@ftype":
                                    dbPara.Value = "4";
                                    break;
                                case "@operatorid":
                                    dbPara.Value = "00001";
                                    break;
                                // This procedure names its range @szStartDate and @szStopDate, so
                                // BeginDate and EndDate go to those names rather than to
                                // @szbegindate and @szenddate as in the other procedures.
                                case "@szstartdate":
                                    dbPara.Value = BeginDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szstopdate":
                                    dbPara.Value = EndDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@lmode":
                                case "@pageindex":
                                case "@ispaging":
                                    dbPara.Value = 0;
                                    break;
                                case "@pagesize":
                                    dbPara.Value = 50;
                                    break;
                                // These ten filters all get '%', the same value the employee
                                // filter ends up with when etypeId is empty.
                                case "@btypeid":
                                case "@ptypeid":
                                case "@ktypeid":
                                case "@dtypeid":
                                case "@zftypeid":
                                case "@zstypeid":
                                case "@custom1":
                                case "@custom2":
                                case "@custom3":
                                case "@number":
                                    dbPara.Value = "%";
                                    break;
                                // Appending % makes '00012' into '00012%'. A null or empty etypeId
                                // gives '%' alone, because concatenating null with a string yields
                                // just that string.
                                case "@etypeid":
                                    dbPara.Value = etypeId + "%";//加通配符
                                    break;
                                default:
                                    dbPara.Value = System.DBNull.Value;
                                    break;
                            }
                            if (dbPara.Value == null)
                            {
                                dbPara.Value = System.DBNull.Value;
                            }
                        }
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 相关往来单位的应收账款，往来单位的已开票应收账上月报
        /// <summary>
        /// 应收对账简报，（T_TEMP_Reaccount_{0}）
        /// </summary>
        /// <param name="typeid">往来单位ID</param>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        public DataTable SelectGathing(string typeid, DateTime BeginDate, DateTime EndDate)
        {
            try
            {
                // A null, empty or whitespace typeid is replaced by '00000' before the command is
                // built, so @szbtypeid always gets an id string rather than NULL.
                if (string.IsNullOrWhiteSpace(typeid))
                {
                    typeid = "00000";
                }
                // Apart from the procedure name, the parameter values match those in SelectPay,
                // including @szshowbill "4", the page size of 50 and the paging inputs at 0.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("p_XIWA_ReaccountQuery"))
                {
                    DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter dbPara in cmd.Parameters)
                    {
                        if (dbPara.Direction != ParameterDirection.Output)
                        {
                            switch (dbPara.ParameterName.ToLower())
                            {
                                case "@szbtypeid":
                                    dbPara.Value = typeid;
                                    break;
                                case "@szshowbill":
                                    dbPara.Value = "4";
                                    break;
                                case "@operatorid":
                                    dbPara.Value = "00001";
                                    break;
                                case "@szstartdate":
                                    dbPara.Value = BeginDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szstopdate":
                                    dbPara.Value = EndDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@pageindex":
                                case "@ispaging":
                                    dbPara.Value = 0;
                                    break;
                                case "@pagesize":
                                    dbPara.Value = 50;
                                    break;
                                default:
                                    dbPara.Value = System.DBNull.Value;
                                    break;
                            }
                            if (dbPara.Value == null)
                            {
                                dbPara.Value = System.DBNull.Value;
                            }
                        }
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 相关往来单位的应付账款，往来单位的已开票应收账上月报
        /// <summary>
        /// 应付对账上月报简报 ，（T_TEMP_ApAccount_{0}）
        /// </summary>
        /// <param name="typeid">往来单位ID</param>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        public DataTable SelectPay(string typeid, DateTime BeginDate, DateTime EndDate)
        {
            try
            {
                // Same id fallback as SelectGathing: a null, empty or whitespace typeid becomes
                // '00000'.
                if (string.IsNullOrWhiteSpace(typeid))
                {
                    typeid = "00000";
                }
                // Calls the payable procedure with parameter values identical to those in
                // SelectGathing, so the two reports can be compared for the same unit and range.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("p_XIWA_APaccountQuery"))
                {
                    DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter dbPara in cmd.Parameters)
                    {
                        if (dbPara.Direction != ParameterDirection.Output)
                        {
                            switch (dbPara.ParameterName.ToLower())
                            {
                                case "@szbtypeid":
                                    dbPara.Value = typeid;
                                    break;
                                case "@szshowbill":
                                    dbPara.Value = "4";
                                    break;
                                case "@operatorid":
                                    dbPara.Value = "00001";
                                    break;
                                case "@szstartdate":
                                    dbPara.Value = BeginDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szstopdate":
                                    dbPara.Value = EndDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@pageindex":
                                case "@ispaging":
                                    dbPara.Value = 0;
                                    break;
                                case "@pagesize":
                                    dbPara.Value = 50;
                                    break;
                                default:
                                    dbPara.Value = System.DBNull.Value;
                                    break;
                            }
                            if (dbPara.Value == null)
                            {
                                dbPara.Value = System.DBNull.Value;
                            }
                        }
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 同步ERP成员

        /// <summary>
        /// 查询ERP的成员名字
        /// </summary>
        /// <param name="where">ERP的成员名字列表</param>
        /// <returns></returns>
        public DataTable SelectEmployees(string @where)
        {
            // The where text is placed as-is inside IN(...), so the caller must pass a ready SQL
            // list of quoted names, such as 'A','B'. An empty or null value produces IN(), which
            // the server rejects as a syntax error; that error comes back as a ProgramException.
            string sqlText = "select  typeid,fullname from employee where fullname in(" + @where + ")";

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlText))
                {
                    // No parameters are bound, so the command text alone decides which employees
                    // are returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 选择当前产品的仓库

        /// <summary>
        /// 选择当前产品的仓库
        /// </summary>
        /// <param name="erpStockNoOrName">ERP的仓库编号或者名称</param>
        /// <returns></returns>
        public DataTable SelectErpStock(string erpStockNoOrName)
        {
            // Both branches below leave out the stock row whose typeId is '00000'.
            string sql = string.Empty;

            if (string.IsNullOrWhiteSpace(erpStockNoOrName))
            {
                // A null or blank filter returns every other stock, in the order the server gives.
                sql = "SELECT typeId,FullName FROM dbo.Stock where typeId<>'00000'";
            }
            else
            {
                // The same text fills both {0} slots, so 'east' searches FullName and UserCode as
                // '%east%'. The text passes through StringExt.ReplaceSqlInjectChar before being
                // placed inside the quoted pattern.
                sql = string.Format("SELECT typeId,FullName FROM dbo.Stock WHERE typeId<>'00000' and (FullName LIKE '%{0}%' OR UserCode LIKE '%{0}%')",
                    StringExt.ReplaceSqlInjectChar(erpStockNoOrName));
            }

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        #region 选择当前仓库的商品

        /// <summary>
        /// 选择当前仓库的商品
        /// </summary>
        /// <param name="stockTypeId"></param>
        /// <param name="productNoOrName"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataSet SelectErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            // Returns a DataSet of two tables: Tables[0] is one page of quantity, cost and retail
            // totals per stock and product, and Tables[1] holds one RecordCount for every matching
            // row. A blank stockTypeId becomes '%', which the SQL treats as no stock filter
            // through its @szKtypeID = '%' test; any other value is matched with LIKE, so a
            // pattern also works.
            if (string.IsNullOrWhiteSpace(stockTypeId))
            {
                stockTypeId = "%";
            }
            string productFilterSql = @" ";
            // The product text is matched against the grouped product name and user code. Because
            // it sits inside sqlBase, the page query and the count both apply it.
            if (!string.IsNullOrWhiteSpace(productNoOrName))
            {
                productFilterSql = string.Format(@"  and  (stocks.pname like '%{0}%' or stocks.UserCode LIKE '%{0}%') ", StringExt.ReplaceSqlInjectChar(productNoOrName));
            }
            // Opening rows from DlyIni have no date or draft filter, while sale, purchase and
            // other movement rows count only up to @szEndData with PDETAIL = 0 and Draft = 2. A
            // Vchtype above 10000 is divided by 10000 before any type test, so with integer values
            // 380005 is compared as 38. DlyBuy drops type 38 and rows with period 0 and type 161;
            // DlyOther drops five types, period 0 rows and DetailSign 2. The trailing where 1=1
            // lets every later filter start with and.
            string sqlBase = @"   FROM
                    (
                        SELECT SUM (ISNULL (Qty, 0)) AS Qty, SUM (ISNULL (Total, 0)) AS TOTAL, SUM (ISNULL (QtyOther, 0)) AS QtyOther,
                               ptypeid,
                               CAST(pp.preprice4 * SUM (ISNULL (Qty, 0)) AS NUMERIC(38, 2)) AS retailtotal, --零售金额是按每个存货计算的，所以先按照存货汇总一次
                               pp.FullName AS pname, stock.typeId AS Ktypeid, stock.Name AS Kname,pp.UserCode
                        FROM
                            (
                                SELECT Qty AS Qty, Total AS Total, QtyOther AS QtyOther, a.ptypeid, a.ktypeid
                                FROM DlyIni a
                               INNER JOIN Stock k ON a.ktypeid = k.TypeID
                               INNER JOIN ptype p ON a.ptypeid = p.typeID
                                WHERE
                                    (
                                        @szKtypeID = '%' OR a.ktypeid LIKE @szKtypeID
                                    )
                                UNION ALL
                                SELECT Qty AS QTY, costtotal AS TOTAL, QtyOther AS QtyOther, a.PtypeId, a.ktypeid
                                FROM DlySale a
                               INNER JOIN Stock k ON a.ktypeid = k.TypeID
                               INNER JOIN ptype p ON a.PtypeId = p.TypeID
                                LEFT JOIN ptype pp ON a.PtypeId = pp.typeId
                                WHERE [date] <= @szEndData
                                      AND
                                          (
                                              @szKtypeID = '%' OR a.ktypeid LIKE @szKtypeID
                                          )
                                      AND PDETAIL = 0
                                      AND Draft = 2
                                UNION ALL
                                SELECT Qty AS QTY, costtotal AS TOTAL, QtyOther AS QtyOther, a.PtypeId, a.ktypeid
                                FROM DlyBuy a
                               INNER JOIN Stock k ON a.ktypeid = k.TypeID
                               INNER JOIN ptype p ON a.PtypeId = p.TypeID
                                LEFT JOIN ptype pp ON a.PtypeId = pp.typeId
                                WHERE [date] <= @szEndData
                                      AND
                                          (
                                              @szKtypeID = '%' OR a.ktypeid LIKE @szKtypeID
                                          )
                                      AND CASE WHEN Vchtype > 10000
                                                   THEN Vchtype / 10000
                                          ELSE
                                              Vchtype
                                          END <> 38
                                      AND PDETAIL = 0
                                      AND Draft = 2
                                      AND
                                          (
                                              period <> 0 OR CASE WHEN Vchtype > 10000
                                                                      THEN Vchtype / 10000
                                                             ELSE
                                                                 Vchtype
                                                             END <> 161
                                          ) --排除期初估价入库单 
                                UNION ALL
                                SELECT Qty AS QTY, costtotal AS TOTAL, QtyOther AS QtyOther, a.PtypeId, a.ktypeid
                                FROM DlyOther a
                               INNER JOIN Stock k ON a.ktypeid = k.TypeID
                               INNER JOIN ptype p ON a.PtypeId = p.TypeID
                                LEFT JOIN ptype pp ON a.PtypeId = pp.typeId
                                WHERE [date] <= @szEndData
                                      AND
                                          (
                                              @szKtypeID = '%' OR a.ktypeid LIKE @szKtypeID
                                          )
                                      AND PDETAIL = 0
                                      AND CASE WHEN Vchtype > 10000
                                                   THEN Vchtype / 10000
                                          ELSE
                                              Vchtype
                                          END NOT IN (175, 187, 38, 19, 178)
                                      AND a.period > 0
                                      AND Draft = 2
                                      AND a.DetailSign <> 2
                            ) ss
                        LEFT JOIN ptype pp ON ss.ptypeid = pp.typeId
                        LEFT JOIN Stock AS stock ON ss.ktypeid = stock.typeId
                        GROUP BY ss.ptypeid, pp.preprice4, pp.FullName, stock.typeId, stock.name,pp.UserCode
                    ) AS stocks
                where 1=1 
                " + productFilterSql;

            // Both strings start from the same FROM text and then get different select lists put
            // in front.
            string sql = sqlBase;
            string skipSql = sqlBase;
            // The page query takes the first pageSize groups and sums the already grouped rows
            // again. pageSize is concatenated into the text as a number, not bound as a parameter.
            sql = @"SELECT top " + pageSize + @"  SUM (ISNULL (Qty, 0)) AS Qty, SUM (ISNULL (TOTAL, 0)) AS TOTAL, SUM (ISNULL (QtyOther, 0)) AS QtyOther,SUM (ISNULL (retailtotal, 0)) AS retailtotal, ptypeid, pname, Ktypeid, Kname,UserCode  " + sql;
            // skipSql lists the first (pageIndex - 1) * pageSize keys in key order, where each key
            // is Ktypeid, a dash, then ptypeid. With pageIndex 3 and pageSize 20 it lists 40 keys,
            // so the page holds keys 41 to 60; pageIndex 1 gives TOP 0 and skips nothing.
            // pageIndex is therefore 1-based, and 0 or less yields a negative TOP, which the
            // server refuses.
            skipSql = @"SELECT top " + (pageIndex - 1) * pageSize + @" Ktypeid+'-'+ptypeid " + skipSql + @" order by Ktypeid+'-'+ptypeid";
            // The page query excludes the skipped keys and orders by the same key expression. Both
            // rely on one key order, so a change to the ordering must be made in both places.
            sql += @" and Ktypeid+'-'+ptypeid not in(" + skipSql + @")   GROUP BY ptypeid, pname, Ktypeid, Kname,UserCode order by Ktypeid+'-'+ptypeid";

            // The count reuses sqlBase with the product filter but without paging, so RecordCount
            // covers every matching stock and product pair.
            string sqlCount = @"     SELECT RecordCount=count(*) " + sqlBase;
            // Appending the count makes the command a batch of two SELECT statements, which is why
            // the whole DataSet is returned instead of Tables[0].
            sql += sqlCount;

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // @szKtypeID is bound once and used by every occurrence in the batch,
                    // including the skip subquery and the count.
                    DbInstance.AddInParameter(cmd, "@szKtypeID", DbType.String, stockTypeId);
                    // The end date is always today's date as yyyy-MM-dd text, so stock is reported
                    // as of the call, and the caller cannot give a date.
                    DbInstance.AddInParameter(cmd, "@szEndData", DbType.String, DateTime.Now.ToString("yyyy-MM-dd"));
                    return DbInstance.ExecuteDataSet(cmd);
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
