/*
 * Reads lookup lists, single records and report data from an ERP database through the inherited
 * DbInstance. It returns them as DataTables, one DataSet, a decimal, strings or a bool. Plain
 * lookups run fixed or parameterized SQL text. Report methods open a stored procedure, discover
 * its parameter list, fill the inputs they recognize by lowercased name, send NULL for every other
 * input, then execute. All methods except IsRightDb end with the same catch chain:
 * CrmCustomException passes through untouched, while database and other failures are logged with a
 * localized prefix and rethrown as ProgramException carrying only the message. No fields are kept,
 * so calls do not depend on one another or on their order.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// Gets DbInstance from ErpDalBase, since nothing in this class declares it; every query below
    /// goes through that object.
    /// </summary>
    public class HHManagerDAL : ErpDalBase
    {
        /// <summary>
        /// 查询All往来单位数据
        /// </summary>
        /// <returns>往来单位datatable</returns>
        public DataTable SelectListByInterunit()
        {
            try
            {
                // Lists business units whose bsonnum is above zero and that are not deleted,
                // ordered by bTypeID. The aliases typeId, parId, fullname and sonNum are the
                // column names callers find in the returned table.
                string sql = "SELECT distinct bTypeID as typeId,parId,bFullName as fullname,bsonnum as sonNum FROM BType WHERE  bsonnum>0  AND deleted=0  order by bTypeID";
                // This overload runs the text directly without a command object. Tables[0] is the
                // only result set, and a query matching nothing still yields an empty table rather
                // than null.
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];	
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                // A bare throw keeps the original stack trace. This catch sits first so that a
                // CrmCustomException leaves unchanged instead of being logged and wrapped by the
                // broader handlers below. C# does not allow a narrower catch after a broader one
                // that already covers it.
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                // The log gets ex.ToString(), with type and stack trace. The new ProgramException
                // gets only ex.Message and no inner exception, so this log line is where the full
                // detail survives.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                // Catches everything else raised in the try, such as an IndexOutOfRangeException
                // from Tables[0] if no result set came back. It wraps it the same way as a
                // database error, but with the unknown-error prefix.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询All商品数据
        /// </summary>
        /// <returns>商品datatable</returns>
        public DataTable SelectListByCommodity()
        {
            try
            {
                // Keeps the '00000' row whatever its psonnum, plus every non-deleted product with
                // psonnum above zero. treeid prefixes every other id with '00000': ptypeId '00001'
                // becomes '0000000001', while '00000' stays '00000'. As a result, each treeid
                // other than '00000' itself starts with '00000'.
                string sql = "SELECT distinct pTypeID as typeID,pFullName as fullName,parId,psonnum,case when ptypeId<>'00000' then '00000'+ptypeid else ptypeid end as treeid   FROM Ptype WHERE (ptypeId='00000' or psonnum>0) AND deleted=0 order by pTypeID";
                // Column names here differ in case from the other list methods (typeID, fullName,
                // and psonnum left unaliased), so code reading this table must use these names.
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];	
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询All部门数据
        /// </summary>
        /// <returns>部门datatable</returns>
        public DataTable SelectListByDepartment()
        {
            try
            {
                // Same shape as the product query, on the department table. The '00000' row is
                // always kept, other rows need dsonnum above zero, and treeid gets the same
                // prefix, e.g. '00003' becomes '0000000003'.
                string sql = "SELECT distinct dTypeID as typeid,parId,dFullName as fullname,dsonnum as sonnum,case when dtypeId<>'00000' then '00000'+dtypeid else dtypeid end as treeid   FROM department WHERE (dtypeId='00000' or dsonnum>0) AND deleted=0 order by dTypeID";
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];	
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询All人员数据
        /// </summary>
        /// <returns>人员datatable</returns>
        public DataTable SelectListByEmployee()
        {
            try
            {
                // Unlike the product and department lists, this one drops the '00000' row and
                // builds no treeid column. Only non-deleted employees with esonnum above zero
                // remain.
                string sql = "SELECT distinct eTypeID as typeid,parId,eFullName as fullname,esonnum as sonnum FROM employee WHERE esonnum>0 and etypeId<>'00000' AND deleted=0  order by eTypeID";
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询单据类型
        /// </summary>
        /// <returns>datatable</returns>
        public DataTable SelectListVchType()
        {
            try
            {
                // Returns every row of vchType with no filter and no ORDER BY, so row order is
                // whatever the database returns.
                string sql = @"select vname,vchType from vchType";
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];	
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询atype
        /// </summary>
        /// <returns>datatable</returns>
        public DataTable SelectListAtype()
        {
            try
            {
                string sql = @"select afullname,atypeId,ausercode from atype ";
                // Builds a command object so that the using block disposes it after the DataSet is
                // filled.
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Tables[0] holds afullname, atypeId and ausercode for all atype rows,
                    // unfiltered and unordered.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];	
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询单个往来单位
        /// </summary>
        /// <returns>datatable</returns>
        public DataTable SelectYsYfInfo(string name)
        {
            try
            {
                // Matches bfullname exactly through a parameter. ArTotal and ApTotal come back as
                // yingshou and yingfu. Duplicate names give several rows, and an unknown name
                // gives an empty table.
                string sql = @"select btypeId as typeId,bfullname as fullname,ArTotal as yingshou,ApTotal as yingfu from bType where bfullname=@name";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Binding the name as a string parameter means quotes inside the name need no
                    // escaping here.
                    this.DbInstance.AddInParameter(cmd, "name", DbType.String, name);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];	
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 往来流水账报表
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The procedure's inputs are not hard-coded; the loop below fills whatever
                // parameters the server reports for p_hh_AllQuery.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("p_hh_AllQuery"))
                {
                    // Asks the database for the procedure's parameter list. This costs an extra
                    // round trip on each call, but keeps the names and types in step with the
                    // procedure.
                    this.DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter parameter in cmd.Parameters)
                    {
                        // Only pure Output parameters are skipped. InputOutput and return-value
                        // parameters pass this test, so they go through the switch and land in its
                        // default branch unless named there.
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            // Lowercasing makes the match independent of how the procedure spells
                            // its names. For that reason, every case label must be written in
                            // lowercase with the leading @.
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@cmode":
                                    // The integer 2 is sent as is; this method never sends another
                                    // value for @cmode.
                                    parameter.Value = 2;
                                    break;
                                case "@ndx_cond":
                                    // Passed as plain text; the leading ' and ' shows it is a
                                    // condition fragment rather than a single value.
                                    parameter.Value = " and a.draft = 2 ";
                                    break;
                                case "@detail_cond":
                                    // The condition is built as text, so single quotes in btypeId
                                    // are doubled and a null btypeId becomes empty. The trailing %
                                    // makes a prefix match: '00012' selects both '00012' and
                                    // '0001201', and an empty btypeId selects every id. Both dates
                                    // are formatted as yyyy-MM-dd, dropping the time part, and
                                    // BETWEEN includes both bounds.
                                    parameter.Value = " and btypeid like '"+(btypeId ?? string.Empty).Replace("'", "''")+"%' and date between '"+startDate.ToString("yyyy-MM-dd")+"' and '"+endDate.ToString("yyyy-MM-dd")+"'";
                                    break;
                                case "@operatorid":
                                    parameter.Value = "00000";
                                    break;
                                case "@lpower":
                                    parameter.Value = 1;
                                    break;
                                default:
                                    // Any input not named above is sent as an explicit NULL. This
                                    // is not the same as leaving it out: the procedure sees NULL,
                                    // not its declared default.
                                    parameter.Value = DBNull.Value;
                                    break;
                            }
                            // A C# null Value means ADO.NET sends no value at all, so any case
                            // that stored null is turned into DBNull here. In this method no case
                            // assigns null, so this step only matters if one is added.
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }
                    // Only the first result set is returned; any further result sets are dropped.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 往来期初应收数据
        /// </summary>
        /// <returns>decimal</returns>
        public decimal SelectYingShouTotal(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The figure comes back through the output parameter @dqty rather than a result
                // set, which is why the command runs with ExecuteNonQuery below.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("Z_GetCurrentTotal"))
                {
                    this.DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter parameter in cmd.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@szselect":
                                    // @szselect gets the fixed text 'btype'; among the id inputs,
                                    // only @szbtypeid varies with the caller.
                                    parameter.Value = "btype";
                                    break;
                                case "@szbtypeid":
                                    // A null btypeId survives the switch and is turned into DBNull
                                    // by the null check after it.
                                    parameter.Value = btypeId;
                                    break;
                                case "@szatypeid":
                                case "@szptypeid":
                                case "@szetypeid":
                                case "@szktypeid":
                                    // These four filters get an empty string, not NULL, so they
                                    // reach the procedure as an empty value.
                                    parameter.Value = "";
                                    break;
                                case "@enddate":
                                    // The total is taken up to the day before startDate: a
                                    // startDate on the first of a month sends the last day of the
                                    // previous month. Only startDate feeds this value.
                                    parameter.Value = startDate.AddDays(-1).ToString("yyyy-MM-dd");
                                    break;
                                case "@operatorid":
                                    parameter.Value = "00000";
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
                    // ExecuteNonQuery discards any rows the procedure returns; only the output
                    // parameter is read afterwards.
                    this.DbInstance.ExecuteNonQuery(cmd);
                    // If the procedure leaves @dqty NULL, Convert.ToDecimal(DBNull.Value) throws
                    // InvalidCastException. The general catch below then logs it and wraps it as
                    // ProgramException.
                    return Convert.ToDecimal(this.DbInstance.GetParameterValue(cmd, "@dqty"));
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 往来对账
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Same discover-and-fill pattern as the other report methods, feeding GetWldz the
                // unit id, the date range and fixed values.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("GetWldz"))
                {
                    this.DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter parameter in cmd.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@szbtypeid":
                                    // A null btypeId becomes DBNull through the check after the
                                    // switch.
                                    parameter.Value = btypeId;
                                    break;
                                case "@startdate":
                                    // Both dates go over as yyyy-MM-dd text, dropping any time
                                    // part.
                                    parameter.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@enddate":
                                    parameter.Value = endDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@invocetag":
                                    parameter.Value = "DoNotCare";
                                    break;
                                case "@etypeid":
                                case "@vchtype":
                                    // These two inputs get empty strings, not NULL.
                                    parameter.Value = "";
                                    break;
                                case "@operator":
                                    parameter.Value = "00000";
                                    break;
                                case "@cmode":
                                    // @cmode is the text "D" here, while p_hh_AllQuery receives
                                    // the integer 2 for a parameter of the same name.
                                    parameter.Value = "D"; ;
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
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// /送货或收货单的表头选择详细数据
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectBillGrid(HHBillType vchType, string vchcode)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("p_hh_loaddly"))
                {
                    this.DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter parameter in cmd.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@dbname":
                                    // Picks the name passed as @dbname from the bill type: DlyA
                                    // for bt_加工发料 and sr_其他出库, DlySale for 销售出库 and 送货单, DlyBuy
                                    // for 收货单 and 采购入库. Each inner break leaves the whole switch,
                                    // not just the if.
                                    if (vchType==HHBillType.bt_加工发料||vchType==HHBillType.sr_其他出库)
                                    {
                                       parameter.Value = "DlyA";
                                       break;
                                    }
                                    else if(vchType==HHBillType.销售出库||vchType==HHBillType.送货单)
                                    {
                                        parameter.Value = "DlySale";
                                        break;
                                    }
                                    else  if(vchType==HHBillType.收货单||vchType==HHBillType.采购入库)
                                    {
                                        parameter.Value = "DlyBuy";
                                        break;
                                    }
                                    // Reached only for any other bill type. Nothing is assigned,
                                    // so the parameter keeps whatever value discovery left, and a
                                    // null there becomes DBNull below.
                                    break;
                                case "@vchcode":
                                    parameter.Value = vchcode;
                                    break;
                                case "@usedtype":
                                    // Passed as the string "1", not a number.
                                    parameter.Value = "1";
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
                    // The first result set is the line table handed back to the caller.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// /查询送货或收货单的结算金额
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectBillGridJie(string vchcode)
        {
            try
            {
                // Same pattern for Z_GetJieOneGathering: the mode is fixed to "dly", and the bill
                // code is the only caller-supplied input.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("Z_GetJieOneGathering"))
                {
                    this.DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter parameter in cmd.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                
                                case "@szmode":
                                       parameter.Value = "dly";
                                       break;
                                case "@ngatheringvchcode":
                                    // A null bill code becomes DBNull through the check after the
                                    // switch.
                                    parameter.Value = vchcode;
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
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 送货或收货单的表头选择数据
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectBillInfo(string vchcode,int vchType)
        {
            try
            {
                // Bill header lookup by vchcode and the integer vchType; every other input of
                // p_hh_loaddlyndx goes as NULL.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("p_hh_loaddlyndx"))
                {
                    this.DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter parameter in cmd.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@vchcode":
                                    parameter.Value = vchcode;
                                    break;
                                case "@vchtype":
                                    parameter.Value = vchType;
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
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断当前连接的数据库是否是辉煌
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsRightDb(out string errMsg)
        {
            // An out parameter must be set on every path, so errMsg starts empty and each return
            // below overwrites it.
            errMsg = "";
            #region 查询当前连接的数据库是否是辉煌（修改标识：未知）
            // Checks that a user table named sysdata exists; ExecuteScalar returns null when the
            // query yields no row. This call sits outside the try, so a connection or SQL failure
            // here propagates to the caller instead of becoming errMsg.
            object result = this.DbInstance.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (result == null)
            {
                errMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                return false;
            }
            #endregion
            try
            {
                #region 取出版本辉煌的版本号（修改标识：未知）
                // Reads the DBVersion entry. No row gives null, which produces the same
                // wrong-database message and false.
                result = this.DbInstance.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='DBVersion'");
                if (result == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                    return false;
                }
                // If SubValue is NULL, the scalar is DBNull and the cast throws
                // InvalidCastException. The catch below then reports it through errMsg and returns
                // false.
                string version = (string)result;
                // On success errMsg carries the uppercased version text, so callers read errMsg
                // after both a true and a false result.
                errMsg = "当前程序版本号为：" + version.ToUpper();
                return true;
                #endregion
            }

            catch (Exception ex)
            {
                // Unlike the other methods, failures in this try are neither logged nor rethrown;
                // the message goes back only through errMsg.
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        ///获取商品审核人
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetSbName(string typeid)
        {
            try
            {
                // Looks up one employee's efullname and ename by etypeid; an unknown id gives an
                // empty table.
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(@"SELECT efullname,ename FROM dbo.employee WHERE etypeid = @sbname"))
                {
                    // Here the parameter name carries the @ prefix, matching @sbname in the SQL
                    // text.
                    this.DbInstance.AddInParameter(cmd, "@sbname", DbType.String, typeid);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }

            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///查询员工销售分析数据
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectEmployeeSale(DateTime BeginDate, DateTime EndDate, string etypeId, params object[] other)
        {
            try
            {
                // Fills P_HH_GETSALEORDERLIST in mode "E". The other type ids and the operator are
                // fixed to '00000', and only the date range and etypeId come from the caller.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("P_HH_GETSALEORDERLIST"))
                {
                    this.DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter parameter in cmd.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@cmode":
                                    parameter.Value = "E";
                                    break;
                                case "@ptypeid":
                                case "@btypeid":
                                case "@ktypeid":
                                case "@rtypeid":
                                case "@dtypeid":
                                case "@operator":
                                    parameter.Value = "00000";
                                    break;
                                case "@etypeid":
                                    // A null or empty etypeId is replaced by '00000', so the
                                    // procedure never receives an empty employee id from this
                                    // call.
                                    parameter.Value = string.IsNullOrEmpty(etypeId) ? "00000" : etypeId;
                                    break;
                                case "@begindate":
                                    // Dates go as yyyy-MM-dd text; any time part of BeginDate or
                                    // EndDate is dropped.
                                    parameter.Value = BeginDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@enddate":
                                    parameter.Value = EndDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@vchtype1":
                                    parameter.Value = 11;
                                    break;
                                case "@vchtype2":
                                    parameter.Value = 45;
                                    break;
                                case "@vchtype3":
                                    parameter.Value = 142;
                                    break;
                                case "@vchtype4":
                                    parameter.Value = 89;
                                    break;
                                case "@vchtype5":
                                    parameter.Value = 26;
                                    break;
                                case "@vchtype6":
                                case "@incltax":
                                    // Both stacked labels fall into this one branch, so vchtype6
                                    // and incltax are each set to 0.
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
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///查询员工采购分析数据
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectEmployeeBuy(DateTime BeginDate, DateTime EndDate, string etypeid, params object[] other)
        {
            try
            {
                // Fills P_HH_QryDataBEbackMoneyStatisticList with mode "ELIST", '00000' for the
                // type id and operator, and the date range as yyyy-MM-dd text. All other inputs
                // are NULL.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("P_HH_QryDataBEbackMoneyStatisticList"))
                {
                    this.DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter parameter in cmd.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@cmode":
                                    parameter.Value = "ELIST";
                                    break;
                                case "@sztypeid":
                                case "@operatorid":
                                    parameter.Value = "00000";
                                    break;
                                case "@szbegindate":
                                    parameter.Value = BeginDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@szenddate":
                                    parameter.Value = EndDate.ToString("yyyy-MM-dd");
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
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///查询员工姓名等于或小于10条 记录的编号和姓名
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectEmployees(string where)
        {
            try
            {
                // where is pasted verbatim inside IN (...), so the caller must pass a finished
                // list of quoted names such as 'A','B'. An empty string produces IN (), which SQL
                // Server rejects.
                string strSql = "select  etypeid,efullname from employee where efullname in(" + where + ")";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // A malformed list fails here as a DbException and takes the data-access
                    // branch below.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询商品编号
        /// </summary>
        /// <returns>string</returns>
        public string GetpuserCode(string ptypeid)
        {
            try
            {
                string strsql = "select pusercode from Ptype where ptypeid =@ptypeid";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strsql))
                {
                    this.DbInstance.AddInParameter(cmd, "@ptypeid", DbType.String, ptypeid);
                    // ExecuteScalar returns the first column of the first row. No matching row
                    // gives null, and calling ToString on it throws NullReferenceException, which
                    // is wrapped as ProgramException. A NULL pusercode gives DBNull, whose
                    // ToString is an empty string.
                    string pusercode = this.DbInstance.ExecuteScalar(cmd).ToString();
                    return pusercode;
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询仓库
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectErpStock(string erpStockNoOrName)
        {
            // The SQL is built before the try, so an exception while building it is neither logged
            // nor wrapped.
            string strSelectStockSql = string.Empty;
            if (string.IsNullOrWhiteSpace(erpStockNoOrName))
            {
                // Null, empty or whitespace input lists every stock except '00000'.
                strSelectStockSql = "SELECT ktypeId,kFullName FROM dbo.Stock where ktypeId<>'00000'";
            }
            else
            {
                // The search text goes through StringExt.ReplaceSqlInjectChar and is then placed
                // twice through {0}. This matches it anywhere inside kFullName or kUserCode.
                strSelectStockSql = string.Format(@"SELECT ktypeId,kFullName FROM dbo.Stock WHERE ktypeId<>'00000' and (kFullName LIKE '%{0}%' OR kUserCode LIKE '%{0}%')", StringExt.ReplaceSqlInjectChar(erpStockNoOrName));
            }
            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSelectStockSql))
                {
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取仓库中的商品结存数量
        /// </summary>
        /// <param name="stockTypeId">仓库编号(参数为String.Empty时，搜索所有仓库的商品信息）</param>
        /// <param name="productNoOrName">商品编号或商品名称（参数为String.Empty时，搜索所有的商品信息）</param>
        /// <param name="pageIndex">分页取出当前页的记录集</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns></returns>
        public DataSet SelectErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            #region sql将“检索主条件”和“参数及缺省值判断”提出来共用，减少代码量
            // Shared FROM and WHERE part for the page, key and count queries below; WHERE 1=1 lets
            // each optional filter start with ' and '.
            string strSelectTemplateSql = @"  FROM dbo.GoodsStocks AS a
                            INNER JOIN dbo.Stock AS b ON a.KtypeId = b.ktypeId
                            INNER JOIN dbo.ptype AS c ON a.PtypeId = c.ptypeId
                        WHERE 1=1";
            if (!string.IsNullOrWhiteSpace(stockTypeId))
            {
                // The stock filter uses a parameter, which must be added to the command whenever
                // this clause is present.
                strSelectTemplateSql += " and b.ktypeId =@stockTypeId";
            }
            if (!string.IsNullOrWhiteSpace(productNoOrName))
            {
                // The product text goes through StringExt.ReplaceSqlInjectChar and is matched
                // anywhere in pusercode or pFullName.
                strSelectTemplateSql += string.Format(@" and (c.pusercode LIKE '%{0}%' OR c.pFullName LIKE '%{0}%')", StringExt.ReplaceSqlInjectChar(productNoOrName));
            }
            #endregion

            // Strings are immutable, so these copies keep the filter-only text before
            // strSelectTemplateSql is overwritten below.
            string strIdsSql = strSelectTemplateSql;
            string strRecordCountSql = strSelectTemplateSql;

            //第一页，仅取出第一页记录集，及记录数
            strSelectTemplateSql = @"SELECT top " + pageSize + @"  c.ptypeId as ProductTypeId,c.pFullName as ProductName,b.ktypeId as StockTypeId,b.kFullName as StockName,a.Qty as GoodsQty  " + strSelectTemplateSql;
            //第二页及第二页以后，预先取出前几页的Id值，filter掉
            strIdsSql = @"SELECT top " + (pageIndex-1) * pageSize + @" a.KtypeId+'-'+a.PtypeId " + strIdsSql;
            //总的记录数
            strRecordCountSql = @"     SELECT RecordCount=count(*) " + strRecordCountSql;

            // Pages by skipping keys: the NOT IN subquery takes the first (pageIndex-1)*pageSize
            // keys in key order, and the outer TOP takes the next pageSize rows. With pageIndex 3
            // and pageSize 20, the subquery is TOP 40 and the result is rows 41 to 60. pageIndex 1
            // gives TOP 0, an empty list, so the first 20 rows return. The key joins KtypeId and
            // PtypeId with '-', e.g. '00001-00023'. The subquery's ORDER BY is allowed only
            // because it has TOP, and pageIndex 0 makes TOP negative, which SQL Server rejects.
            strSelectTemplateSql = strSelectTemplateSql + @" and a.KtypeId+'-'+a.PtypeId not in(" + strIdsSql + " order by a.KtypeId+'-'+a.PtypeId) order by a.KtypeId+'-'+a.PtypeId ";

            // Appends the count query as a second statement in the same batch, so the DataSet
            // holds the page rows in Tables[0] and RecordCount in Tables[1].
            strSelectTemplateSql = strSelectTemplateSql + strRecordCountSql;
            

            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSelectTemplateSql))
                {
                    // Must use the same test as the clause above, because the clause without the
                    // parameter fails with an undeclared variable. One parameter serves all three
                    // statements, since they run in one batch.
                    if (!string.IsNullOrWhiteSpace(stockTypeId))
                    {
                        this.DbInstance.AddInParameter(cmd, "@stockTypeId", DbType.String, stockTypeId);
                    }
                    // Returns the whole DataSet, unlike the other methods, so the caller gets both
                    // the page rows and the count.
                    return this.DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据往来单位编号取得往来单位信息
        /// </summary>
        /// <param name="typeId">往来单位编号</param>
        /// <returns>DataTable</returns>
        public DataTable SelectInterunitInfo(string typeId)
        {
            try
            {
                // Looks up one business unit by btypeid. The aliases put the columns in
                // PascalCase, and an unknown id gives an empty table.
                string sql = "select  bFullName as BFullName,btypeId as BTypeId,bName as BName from btype where btypeid=@typeId";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据职员编号取得职员信息
        /// </summary>
        /// <param name="typeId">职员编号</param>
        /// <returns>DataTable</returns>
        public DataTable SelectEmployeeInfo(string typeId)
        {
            try
            {
                // Same single-row lookup for the employee table, keyed by etypeid.
                string sql = "select eFullName as EFullName,etypeId as ETypeId,eName as EName from employee where etypeid=@typeId";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据仓库编号取得仓库信息
        /// </summary>
        /// <param name="typeId">仓库编号</param>
        /// <returns>DataTable</returns>
        public DataTable SelectStockInfo(string typeId)
        {
            try
            {
                // Stock lookup by ktypeid, also returning kUserCode.
                string sql = "select kUserCode as KUserCode,kFullName as KFullName,ktypeId as KTypeId,kName as KName from stock where ktypeid=@typeId";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据商品编号取得商品信息
        /// </summary>
        /// <param name="typeId">商品编号</param>
        /// <returns>DataTable</returns>
        public DataTable SelectProductInfo(string typeId)
        {
            try
            {
                // Product lookup by ptypeId, with Standard and Type returned under their own
                // names.
                string sql = "select pUserCode as PUserCode,pFullName as PFullName,ptypeId as PTypeId,pName as PName,Standard,Type from ptype  Where ptypeId = @typeId";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据部门编号取得部门信息
        /// </summary>
        /// <param name="typeId">部门编号</param>
        /// <returns>DataTable</returns>
        public DataTable SelectDepartmentInfo(string typeId)
        {
            try
            {
                // Department lookup by dtypeid; no match yields an empty table.
                string sql = "select DTypeId as DTypeId, dFullName as DFullName from Department where dtypeid=@typeId";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据名称取得往来单位编号
        /// </summary>
        /// <param name="name">往来单位名称</param>
        /// <returns>string</returns>
        public string SelectTypeIdByName(string name)
        {
            try
            {
                string strsql = "select btypeid from btype where bfullname=@name";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strsql))
                {
                   this.DbInstance.AddInParameter(cmd, "@name", DbType.String, name);
                   // ExecuteScalar returns only the first row's btypeid, so duplicate full names
                   // resolve to whichever row the database returns first. No match gives null, and
                   // ToString then throws NullReferenceException, which ends up as a
                   // ProgramException.
                   string btypeid = this.DbInstance.ExecuteScalar(cmd).ToString();
                    return btypeid;
                }

            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
