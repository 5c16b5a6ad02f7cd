/*
 * Reads a V3 ERP database and returns its data to the rest of the program: category lists, entity
 * details, bill lines, receivable and payable figures, sales by employee and warehouse stock.
 * Plain lookups run fixed or parameterized SQL through the inherited DbInstance. The report
 * methods instead discover a stored procedure's parameters and fill each non-output one through a
 * switch on its lowercased name, using fixed values or the caller's arguments, and send DBNull for
 * any name they do not list. Every public method except IsRightDb uses the same error handling.
 * CrmCustomException passes through untouched, while database and other errors are logged and
 * rethrown as ProgramException with code -1. The class has no fields of its own, so each call
 * builds its own command and keeps no state between calls.
 */
#region 命名空间
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
#endregion

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// V3的数据库操作
    /// </summary>
    public class V3ManagerDAL : ErpDalBase
    {
        /// <summary>
        /// 查询往来单位列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListByInterunit()
        {
            // Returns the BType rows whose typeId is '00001' or '00002', or whose sonnum is above
            // zero. The '00000' row and deleted rows are left out. DISTINCT and ORDER BY TypeID
            // make the table's order follow the id text, and only the first result table is
            // returned.
            try
            {
                const string cmdText = @"SELECT distinct parId,TypeID,FullName,sonnum FROM BType WHERE (typeId='00001' or typeId='00002' or sonnum>0) and typeId<>'00000' and deleted=0  order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is caught first and rethrown with a bare throw. Its type and
                // stack trace therefore reach the caller unchanged and nothing is logged; without
                // this clause the catch-all below would log it and wrap it.
                throw;
            }
            catch (DbException ex)
            {
                // The log entry gets the localized data-access label plus the whole exception
                // text, including its stack. The ProgramException that follows is built from
                // ex.Message, null and -1, so ex itself is not passed on and the log is where the
                // full detail stays.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other exception is handled like a DbException but labelled with the
                // unknown-error text, so callers only ever see ProgramException or
                // CrmCustomException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询商品列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListByCommodity()
        {
            try
            {
                // Unlike the business-unit list, this query includes the '00000' row and any row
                // with sonnum above zero. It also adds treeid, which prefixes every other id with
                // '00000': typeId '00012' gives treeid '0000000012', while '00000' keeps '00000'.
                const string cmdText = @"SELECT distinct TypeID,parId,FullName,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM pType WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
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
        /// 查询部门列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListByDepartment()
        {
            try
            {
                // Same query shape as the goods list but on the department table: the '00000' row
                // plus rows with sonnum above zero, non-deleted, with the same treeid prefixing
                // rule.
                const string cmdText = @"SELECT distinct TypeID,parId,FullName,sonnum,case when typeId<>'00000' then '00000'+typeid else typeid end as treeid   FROM department WHERE (typeId='00000' or sonnum>0) AND deleted=0 order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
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
        /// 查询职员列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListByEmployee()
        {
            try
            {
                // Employees are filtered more tightly than goods or departments. Only rows with
                // sonnum above zero appear, '00000' is excluded, and no treeid column is produced.
                const string cmdText = @"SELECT distinct TypeID,parId,FullName,sonnum FROM employee WHERE sonnum>0 and typeId<>'00000' AND deleted=0  order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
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
        /// 查询应收情况
        /// </summary>
        /// <returns></returns>
        public DataTable SelectYingshou(string typeId)
        {
            try
            {
                // Receivables run through the procedure Gp_qrWl30625. The using block disposes the
                // command even when discovery or execution throws.
                using (DbCommand Command = DbInstance.GetStoredProcCommand("Gp_qrWl30625"))
                {
                    // DiscoverParameters asks the server for the procedure's parameter list, so
                    // the loop below works on the real names and directions. This costs a round
                    // trip on every call, and a parameter that the procedure adds later simply
                    // falls to the default branch.
                    DbInstance.DiscoverParameters(Command);
                    foreach (DbParameter parameter in Command.Parameters)
                    {
                        // Output parameters are skipped so their direction stays as discovered.
                        // ToLower lets a name such as @BTypeId match the lowercase case labels.
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                // Operator and branch ids are fixed to "00001", and the caller's
                                // typeId goes to @btypeid. The dates span from 1900-01-01 to
                                // today, so the whole history up to today is covered. @ntype is 1
                                // here and 2 in SelectYingfu.
                                case "@operatorid":
                                    parameter.Value = "00001";
                                    break;
                                case "@stypeid":
                                    parameter.Value = "00001";
                                    break;
                                case "@btypeid":
                                    parameter.Value = typeId;
                                    break;
                                case "@startdate":
                                    parameter.Value = "1900-01-01";
                                    break;
                                case "@enddate":
                                    // DateTime.Now.Date drops the time of day, so a call at any
                                    // hour sends just today's date as a "yyyy-MM-dd" string.
                                    parameter.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                    break;
                                case "@dtypeid":
                                    parameter.Value = "";
                                    break;
                                case "@etypeid":
                                    parameter.Value = "";
                                    break;
                                case "@ntype":
                                    parameter.Value = 1;
                                    break;
                                case "@dtypeisvisible":
                                    parameter.Value = 0;
                                    break;
                                case "@includepre":
                                    parameter.Value = 0;
                                    break;
                                case "@option":
                                    parameter.Value = 0;
                                    break;
                                case "@cid":
                                    parameter.Value = 0;
                                    break;
                                // Any parameter the switch does not name is sent as SQL NULL,
                                // which lets the procedure apply whatever it does for NULL inputs.
                                default:
                                    parameter.Value = DBNull.Value;
                                    break;
                            }
                            // A null typeId would leave Value null. Converting it to DBNull makes
                            // the provider send SQL NULL, whereas a null Value can make the
                            // parameter count as not supplied.
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }
                    // Only Tables[0] is returned; any further result sets the procedure produces
                    // are dropped.
                    return DbInstance.ExecuteDataSet(Command).Tables[0];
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
        /// 查询应付情况
        /// </summary>
        /// <returns></returns>
        public DataTable SelectYingfu(string typeId)
        {
            try
            {
                // Payables use the same procedure and the same fixed values as SelectYingshou. The
                // differences are @ntype set to 2 and the end date sent as a DateTime instead of a
                // string.
                using (DbCommand Command = DbInstance.GetStoredProcCommand("Gp_qrWl30625"))
                {
                    DbInstance.DiscoverParameters(Command);
                    foreach (DbParameter parameter in Command.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                    parameter.Value = "00001";
                                    break;
                                case "@stypeid":
                                    parameter.Value = "00001";
                                    break;
                                case "@btypeid":
                                    parameter.Value = typeId;
                                    break;
                                case "@startdate":
                                    parameter.Value = "1900-01-01";
                                    break;
                                case "@enddate":
                                    // A DateTime at midnight of today is bound directly, so the
                                    // provider, not a format string, decides how the date reaches
                                    // the procedure.
                                    parameter.Value = DateTime.Now.Date;
                                    break;
                                case "@dtypeid":
                                    parameter.Value = "";
                                    break;
                                case "@etypeid":
                                    parameter.Value = "";
                                    break;
                                case "@ntype":
                                    // @ntype 2 is what separates this call from the receivable
                                    // query, since every other input here matches it.
                                    parameter.Value = 2;
                                    break;
                                case "@dtypeisvisible":
                                    parameter.Value = 0;
                                    break;
                                case "@includepre":
                                    parameter.Value = 0;
                                    break;
                                case "@option":
                                    parameter.Value = 0;
                                    break;
                                case "@cid":
                                    parameter.Value = 0;
                                    break;
                                default:
                                    parameter.Value = DBNull.Value;
                                    break;
                            }
                            // Same null-to-DBNull step as in SelectYingshou, covering a null
                            // typeId.
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }
                    return DbInstance.ExecuteDataSet(Command).Tables[0];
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
        /// 按名称查询ID.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string SelectTypeIdByName(string name)
        {
            try
            {
                // TOP 1 with no ORDER BY means that when several BType rows share a FullName,
                // which one's typeId comes back is not fixed. When no row matches, ExecuteScalar
                // yields null and the method returns null.
                var cmdText = @"SELECT top 1 typeId FROM BType WHERE FullName=@name";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "name", DbType.String, name);
                    // A NULL typeId in the matched row comes back as DBNull. Casting that to
                    // String throws InvalidCastException, which the catch-all turns into
                    // ProgramException.
                    return (String)DbInstance.ExecuteScalar(cmd);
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
        /// 查询单据类型
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListVchType()
        {
            try
            {
                // Reads the whole billname table with no filter, renaming billname to vname and
                // billtype to vchType for the caller.
                const string cmdText = @"select billname as  vname,billtype as vchType from billname";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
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
        /// 查询结算账户list
        /// </summary>
        /// <returns></returns>
        public DataTable SelectListAtype()
        {
            try
            {
                // Reads every atype row, renaming FullName to afullname and typeid to atypeId.
                // Unlike the tree lists above there is no deleted filter.
                const string cmdText = @"select FullName as afullname,typeid as atypeId from atype";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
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
        /// 查询销售物料
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillInfo(string billNumberId)
        {
            try
            {
                // GP_SelectBillIndex receives only the bill number. Every other input the
                // procedure declares is sent as NULL.
                using (DbCommand Command = DbInstance.GetStoredProcCommand("GP_SelectBillIndex"))
                {
                    DbInstance.DiscoverParameters(Command);
                    foreach (DbParameter parameter in Command.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                // billNumberId is bound as given, and a null id becomes DBNull
                                // through the check below.
                                case "@billnumberid":
                                    parameter.Value = billNumberId; break;
                                default:
                                    parameter.Value = DBNull.Value; break;
                            }
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }
                    return DbInstance.ExecuteDataSet(Command).Tables[0];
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
        /// Web_StatDraftQuery获取单据物料明细
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillGrid(V3BillType billType, string billNumberId)
        {
            try
            {
                // Invoice types take a direct SQL path over the detail tables. All other types,
                // including any value not listed below, go to the Web_StatDraftQuery procedure.
                if (billType == V3BillType.销售发票 || billType == V3BillType.收款发票)
                {
                    string sql = "";
                    if (billType == V3BillType.销售发票)
                    {
                        // The sales-invoice path reads gatheringbill lines joined to Ac_Items and
                        // left-joins the custom detail rows tagged billtype '4'. Lines without
                        // custom data still come back, and sysdiy11 to sysdiy16 are turned into
                        // names from employee, ptype, btype, department, stock and stype.
                        sql = @"select m.comment as base,m.total, m.ntotal, m.Atypeid as typeid, a.usercode, a.fullname, m.id, a.nid  , m.vipcardid , m.RelevanceBillId as fromBillNumberID,RelevanceBillId ,cbd.*,e1.fullname as efullnamecustom,
                            p1.fullname as pfullnamecustom,
                            b1.fullname as bfullnamecustom,
                            d1.fullname as dfullnamecustom,
                            k1.fullname as kfullnamecustom,
                            s1.fullname as sfullnamecustom from gatheringbill m  JOIN Ac_Items a on (m.atypeid=a.nid)  LEFT JOIN custom_billdetails cbd ON cbd.Billid=m.billnumberid AND cbd.detailid=m.id AND cbd.billtype='4' LEFT JOIN employee e1 ON cbd.sysdiy11=e1.typeid
                             LEFT JOIN ptype p1 ON cbd.sysdiy12=p1.typeid
                             LEFT JOIN btype b1 ON cbd.sysdiy13=b1.typeid
                             LEFT JOIN department d1 ON cbd.sysdiy14=d1.typeid
                             LEFT JOIN stock k1 ON cbd.sysdiy15=k1.typeid
                             LEFT JOIN stype s1 ON cbd.sysdiy16=s1.typeid WHERE m.BillNumberID=@billnumberid Order by ID";
                    }
                    else if (billType == V3BillType.收款发票) //收款发票
                    {
                        // The receipt-invoice path has the same shape but reads paybill and
                        // matches custom detail rows tagged billtype '66'. A change to the column
                        // list should be made in both strings so both paths return the same
                        // columns.
                        sql = @"select m.comment as base,m.total, m.ntotal, m.Atypeid as typeid, a.usercode, a.fullname, m.id, a.nid  , m.vipcardid , m.RelevanceBillId as fromBillNumberID,RelevanceBillId ,cbd.*,e1.fullname as efullnamecustom,
                            p1.fullname as pfullnamecustom,
                            b1.fullname as bfullnamecustom,
                            d1.fullname as dfullnamecustom,
                            k1.fullname as kfullnamecustom,
                            s1.fullname as sfullnamecustom from paybill m  JOIN Ac_Items a on (m.atypeid=a.nid)  LEFT JOIN custom_billdetails cbd ON cbd.Billid=m.billnumberid AND cbd.detailid=m.id AND cbd.billtype='66' LEFT JOIN employee e1 ON cbd.sysdiy11=e1.typeid
                             LEFT JOIN ptype p1 ON cbd.sysdiy12=p1.typeid
                             LEFT JOIN btype b1 ON cbd.sysdiy13=b1.typeid
                             LEFT JOIN department d1 ON cbd.sysdiy14=d1.typeid
                             LEFT JOIN stock k1 ON cbd.sysdiy15=k1.typeid
                             LEFT JOIN stype s1 ON cbd.sysdiy16=s1.typeid WHERE m.BillNumberID=@billnumberid Order by ID";
                    }

                    // The bill number is bound as Int64 here, so the string must hold an integer.
                    // A non-numeric id fails when the command runs and reaches the caller as
                    // ProgramException.
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(cmd, "@billnumberid", DbType.Int64, billNumberId);
                        return DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }
                // Non-invoice bills are read through Web_StatDraftQuery, which receives the bill
                // number, a table name picked by bill type and a fixed query type.
                using (DbCommand Command = DbInstance.GetStoredProcCommand("Web_StatDraftQuery"))
                {
                    DbInstance.DiscoverParameters(Command);
                    foreach (DbParameter parameter in Command.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@chvbillnumberid":
                                    parameter.Value = billNumberId; break;
                                // Each of the four listed bill types maps to one table name. For
                                // any other type no branch assigns a value, so the value left by
                                // discovery stays and, if that is null, the check below sends
                                // NULL.
                                case "@chvtablename":
                                    if (billType == V3BillType.销售)
                                        parameter.Value = "salebill";
                                    else if (billType == V3BillType.销售退货)
                                        parameter.Value = "salebackbill";
                                    else if (billType == V3BillType.购货)
                                        parameter.Value = "BuyBill";
                                    else if (billType == V3BillType.退货) //退购货
                                        parameter.Value = "BuyBackBill";
                                    break;
                                case "@chrquerytype":
                                    // The query type is the fixed string "3" on every call.
                                    parameter.Value = "3";
                                    break;
                                default:
                                    parameter.Value = DBNull.Value; break;
                            }
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }

                    // As elsewhere, only the first result table of the procedure is returned.
                    return DbInstance.ExecuteDataSet(Command).Tables[0];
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
        /// 收款发票查询扣减项列表
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public DataTable SelectBillGridIncome(string billNumberId)
        {
            try
            {
                // Returns the same gatheringbill and Ac_Items columns as the sales-invoice path of
                // SelectBillGrid, without the custom detail columns or the related bill ids.
                string sql = @"select m.comment as base,m.total, m.ntotal, m.Atypeid as typeid, a.usercode, a.fullname, m.id, a.nid  , m.vipcardid from gatheringbill m join Ac_Items a on (m.atypeid=a.nid) where m.BillNumberID=@billnumberid Order by ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Unlike SelectBillGrid, the bill number is bound as a String, so a
                    // non-numeric value reaches the server rather than failing during parameter
                    // conversion.
                    DbInstance.AddInParameter(cmd, "billnumberid", DbType.String, billNumberId);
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
        /// 期前欠款
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public decimal SelectYingShouTotal(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Gp_GetBeforeArOrApYsYf is executed for its output value rather than for rows.
                using (DbCommand Command = DbInstance.GetStoredProcCommand("Gp_GetBeforeArOrApYsYf"))
                {
                    DbInstance.DiscoverParameters(Command);
                    foreach (DbParameter parameter in Command.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                    parameter.Value = "00001";
                                    break;
                                case "@stypeid":
                                    parameter.Value = "00001";
                                    break;
                                // Only the start date is sent, formatted "yyyy-MM-dd".
                                // @dtypeisvisible is 1 here, while the receivable and payable list
                                // queries send 0.
                                case "@startdate":
                                    parameter.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@ntype":
                                    parameter.Value = 1;//应收或应付（暂时只查应收）
                                    break;
                                case "@dtypeisvisible":
                                    parameter.Value = 1;
                                    break;
                                case "@btypeid":
                                    parameter.Value = btypeId;
                                    break;
                                case "@showredword":
                                    parameter.Value = 0;
                                    break;
                                case "@includepre":
                                    parameter.Value = 0;
                                    break;
                                case "@cid":
                                    parameter.Value = 0;
                                    break;
                                case "@dtypeid":
                                    parameter.Value = "";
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

                    // ExecuteNonQuery discards any rows the procedure selects, so only the output
                    // parameter read below carries the result.
                    DbInstance.ExecuteNonQuery(Command);

                    // The result comes only from the output parameter @PreTotal after
                    // ExecuteNonQuery, so the call must run first. Convert.ToDecimal throws on a
                    // DBNull output, and that is rethrown as ProgramException.
                    // endDate is never bound here; only the start date goes in as "yyyy-MM-dd".
                    return System.Convert.ToDecimal(DbInstance.GetParameterValue(Command, "@PreTotal"));//应收或应付合计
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
        /// 用于判断是否是超级管理员
        /// 查询的数量是登录人ERP权限中的值，既然是超级管理员就已0开始到30
        /// </summary>
        public int GetAdminRowCount()
        {
            try
            {
                // Reads UserDeRowCount for the login user with ETypeId '00001'. The alias is
                // bracketed because ROWCOUNT is a reserved word in T-SQL.
                const string cmdText = "SELECT UserDeRowCount as [rowcount] FROM LoginUser WHERE ETypeId = '00001'";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // With no matching row the method returns 14, and with several rows only the
                    // first is used. A stored "30" returns 30, while a NULL becomes an empty
                    // string that Convert.ToInt32 rejects, surfacing as ProgramException.
                    return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["rowcount"].ToString()) : 14;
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
        /// ERP业务查询，订货单列表
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex)
        {
            try
            {
                // Gp_QueryBillIndexLi returns one page of bills for a business unit within the
                // date range, with most of its filters switched off.
                using (DbCommand Command = DbInstance.GetStoredProcCommand("Gp_QueryBillIndexLi"))
                {
                    DbInstance.DiscoverParameters(Command);
                    foreach (DbParameter parameter in Command.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                //操作员
                                case "@operatorid":
                                    parameter.Value = "00001";
                                    break;
                                //开始时间
                                case "@begindate":
                                    // Both dates are sent as "yyyy-MM-dd" strings, so any time of
                                    // day in startDate or endDate is ignored.
                                    parameter.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                //结束时间
                                case "@enddate":
                                    parameter.Value = endDate.ToString("yyyy-MM-dd");
                                    break;
                                // All of these text filters are set to an empty string rather than
                                // NULL, so none of them narrows the result.
                                case "@billtype":
                                case "@vchtype1":
                                case "@billcode":
                                case "@etypename":
                                case "@ktypename":
                                case "@ktypename2":
                                case "@atypename":
                                case "@ptypename":
                                case "@comment":
                                case "@orderby":
                                case "@filter":
                                case "@zydetail":
                                case "@department":
                                case "@area":
                                case "@explain":
                                case "@cusercode":
                                case "@cfullname":
                                case "@uetypeid":
                                case "@petypeid":
                                case "@kcsp":
                                case "@dealbtypeid":
                                case "@checke_s":
                                case "@checke_e":
                                case "@stypeidin":
                                case "@posttime_s":
                                case "@posttime_e":
                                case "@printcount":
                                case "@waybillcode":
                                case "@tel":
                                case "@packway":
                                case "@goodsnumber":
                                    parameter.Value = "";
                                    break;
                                //分支机构
                                case "@stypeid":
                                    // The branch id comes from FzjgID instead of the fixed "00001"
                                    // used by the other procedures in this class.
                                    parameter.Value = FzjgID; break;


                                // These numeric inputs are all fixed at 0 on every call.
                                case "@pricevalue":
                                    parameter.Value = 0;
                                    break;
                                case "@discountvalue":
                                    parameter.Value = 0;
                                    break;
                                case "@taxvalue":
                                    parameter.Value = 0;
                                    break;
                                case "@ifvoucher":
                                    parameter.Value = 0;
                                    break;
                                case "@transfertype":
                                    parameter.Value = 0;
                                    break;
                                case "@iscwcheck":
                                    parameter.Value = 0;
                                    break;

                                case "@redword": //红单标志
                                    parameter.Value = "0";
                                    break;
                                case "@ifassets":
                                case "@isaddebtbill":
                                    parameter.Value = "0";
                                    break;

                                // These five inputs all receive the fixed string "9".
                                case "@yh":
                                case "@hy":
                                case "@price":
                                case "@discount":
                                case "@tax":
                                    parameter.Value = "9";
                                    break;
                                //往来单位过滤

                                case "@btypename":
                                    // The btypeId argument goes into @btypename, so whatever the
                                    // caller passes is handed to the procedure's name filter.
                                    parameter.Value = btypeId;
                                    break;

                                // The amount window runs from -999,999,999,999 to 999,999,999,999,
                                // so only bills whose amount lies outside it would be left out.
                                case "@startmoney":
                                    parameter.Value = -9.99999999999E+11;
                                    break;
                                case "@endmoney":
                                    parameter.Value = 9.99999999999E+11;
                                    break;
                                case "@chrflag": //控制红蓝单
                                    parameter.Value = "1";
                                    break;
                                //控制分页

                                case "@pageno":
                                    // The page number is passed through unchanged and the page
                                    // size is fixed at 30 by @userderowcount, so the procedure
                                    // performs the paging.
                                    parameter.Value = pageIndex;
                                    break;
                                //分页
                                case "@userderowcount":
                                    parameter.Value = 30;
                                    break;

                                // The template flag is sent as the string "-1" on every call.
                                case "@ifvchtemplate":
                                    parameter.Value = "-1";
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
                    return DbInstance.ExecuteDataSet(Command).Tables[0];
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
        /// ERP业务查询，对账单列表
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Gp_Wldz323 returns the statement of account for one business unit between the
                // two dates.
                using (DbCommand Command = DbInstance.GetStoredProcCommand("Gp_Wldz323"))
                {
                    DbInstance.DiscoverParameters(Command);
                    foreach (DbParameter parameter in Command.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                    parameter.Value = "00001";
                                    break;
                                case "@stypeid":
                                    parameter.Value = "00001";
                                    break;
                                // As in the receivable queries, @ntype is 1, while @dtypeisvisible
                                // is 1 and @showredword is 0. The department and employee filters
                                // are empty strings, not NULL.
                                case "@ntype":
                                    parameter.Value = 1;
                                    break;
                                case "@dtypeisvisible":
                                    parameter.Value = 1;
                                    break;
                                case "@btypeid":
                                    parameter.Value = btypeId;
                                    break;
                                case "@startdate":
                                    parameter.Value = startDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@enddate":
                                    parameter.Value = endDate.ToString("yyyy-MM-dd");
                                    break;

                                case "@showredword":
                                    parameter.Value = 0;
                                    break;
                                case "@includepre":
                                    parameter.Value = 0;
                                    break;
                                case "@cid":
                                    parameter.Value = 0;
                                    break;
                                case "@dtypeid":
                                case "@etypeid":
                                    parameter.Value = "";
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
                    return DbInstance.ExecuteDataSet(Command).Tables[0];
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
        /// 检查是否是有效的数据库
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public bool IsRightDb(out string errMsg)
        {
            errMsg = "";

            // The first check sits outside any try, so a connection or SQL failure here goes
            // straight to the caller instead of producing false. The query yields 1 when a user
            // table dbo.sysdata exists and no row, hence null, otherwise.
            object scalar = DbInstance.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (scalar == null)
            {
                errMsg = "连接的数据库错误，请选择正确的V3数据库!";
                return false;
            }
            try
            {
                // Reading the version is guarded. Any failure returns false with the server's
                // message after the "发生错误：" prefix.
                scalar = DbInstance.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='Version'");
            }
            catch (Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
            // Null here means there is no Version row. A Version row whose SubValue is NULL
            // returns DBNull instead, passes this check and yields a message with an empty
            // version.
            if (scalar == null)
            {
                errMsg = "数据库版本错误，请选择正确的数据库版本。";
                return false;
            }
            // On success errMsg still carries the version text, so callers must rely on the bool
            // and not on whether errMsg is empty.
            errMsg = "当前程序版本号为：" + scalar.ToString();
            return true;

        }


        /// <summary>
        /// 业务提醒--业务员销售汇总 Web_QueryMoneyEtypeLine
        /// </summary>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="etypeId"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeSale(DateTime BeginDate, DateTime EndDate, string etypeId, params object[] other)
        {
            try
            {
                // Web_QueryMoneyEtypeLine returns sales totals per employee for the date range.
                using (DbCommand Command = DbInstance.GetStoredProcCommand("Web_QueryMoneyEtypeLine"))
                {
                    DbInstance.DiscoverParameters(Command);
                    foreach (DbParameter parameter in Command.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@operatorid":
                                case "@stypeid":
                                // The operator and the branch are fixed to "00001", and so is
                                // the employee when no etypeId is given. The other params are
                                // never used.
                                    parameter.Value = "00001";
                                    break;
                                case "@etypeid":
                                    parameter.Value = string.IsNullOrEmpty(etypeId) ? "00001" : etypeId;
                                    break;
                                case "@btypeid":
                                    // @btypeid is fixed to "00000" on every call.
                                    parameter.Value = "00000";
                                    break;
                                case "@startdate":
                                    parameter.Value = BeginDate.ToString("yyyy-MM-dd");
                                    break;
                                case "@enddate":
                                    parameter.Value = EndDate.ToString("yyyy-MM-dd");
                                    break;
                                // The employee code and name filters and the order-by text are
                                // empty strings, so they do not narrow or reorder the result.
                                case "@etypecode":
                                case "@etypename":
                                case "@szorderby":
                                    parameter.Value = string.Empty;
                                    break;
                                case "@billtypeid":
                                    // The bill type ids go as one comma-separated string in a
                                    // single parameter, not as separate values, so adding a type
                                    // means editing this string.
                                    parameter.Value = "4,11,305,45,141,115,116,148,149,93,85,159,160,167,168,172,189,181";//订货合同,销售,商品借货单,销售退货,销售订单,零售单,零售退货
                                    break;
                                case "@sortfield":
                                    // The sort field is the column expression "b.usercode" passed
                                    // as text to the procedure, with the direction "asc".
                                    parameter.Value = "b.usercode";
                                    break;
                                case "@sorttype":
                                    parameter.Value = "asc";
                                    break;
                                case "@cid":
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
                    return DbInstance.ExecuteDataSet(Command).Tables[0];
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
        /// 按名称查询员工姓名.
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public DataTable SelectEmployees(string where)
        {
            try
            {
                // The where argument is not SQL. It is a list of quoted names that ParseNameList
                // reads, and each name is then bound as its own parameter.
                List<string> names = ParseNameList(where);
                var placeholders = new List<string>();
                for (int i = 0; i < names.Count; i++)
                {
                    // One placeholder per name: two names give @name0 and @name1, so the statement
                    // becomes "fullname in(@name0,@name1)".
                    placeholders.Add("@name" + i);
                }
                // When the where text holds no names, the IN list is empty and the database
                // rejects the statement, which surfaces as ProgramException.
                string cmdText = @"select  typeid,fullname from employee where fullname in(" + string.Join(",", placeholders) + ")";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        // Each value is bound under the same name as its placeholder, so the loop
                        // order must match the one above. A repeated name just repeats a value
                        // inside IN.
                        DbInstance.AddInParameter(cmd, "@name" + i, DbType.String, names[i]);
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
        /// Splits text such as "N'Li', 'O''Neil'" into ["Li", "O'Neil"]. Literals are
        /// single-quoted, may carry an N or n prefix, and are separated by commas or whitespace,
        /// with a doubled quote standing for one quote.
        /// </summary>
        private static List<string> ParseNameList(string list)
        {
            var names = new List<string>();
            int i = 0;
            // A null list throws NullReferenceException at list.Length. An empty or all-separator
            // list returns an empty list.
            while (i < list.Length)
            {
                char c = list[i];
                // Commas and whitespace are skipped in any number, so "'A' 'B'", "'A','B'" and
                // ",,'A',,'B'" all give the same two names.
                if (char.IsWhiteSpace(c) || c == ',') { i++; continue; }
                // An N or n is dropped only when a quote follows it directly. "Nx" reaches the
                // check below and throws.
                if ((c == 'N' || c == 'n') && i + 1 < list.Length && list[i + 1] == '\'') { i++; continue; }
                // Anything outside a literal other than a separator or the N prefix throws
                // ArgumentException with message "where", which SelectEmployees reports as
                // ProgramException.
                if (c != '\'') throw new ArgumentException("where");
                var sb = new StringBuilder();
                i++;
                while (true)
                {
                    // Reaching the end before the closing quote, as in "'abc", throws the same
                    // ArgumentException.
                    if (i >= list.Length) throw new ArgumentException("where");
                    if (list[i] == '\'')
                    {
                        // Inside a literal, two quotes add one quote and the scan continues. A
                        // single quote ends the literal, so "''" yields an empty name.
                        if (i + 1 < list.Length && list[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                        i++;
                        break;
                    }
                    sb.Append(list[i++]);
                }
                names.Add(sb.ToString());
            }
            return names;
        }
        /// <summary>
        /// 查询ERP仓库
        /// </summary>
        /// <returns></returns>
        public DataTable SelectErpStock(string erpStockNoOrName)
        {
            string selectCommandText = string.Empty;
            if (string.IsNullOrWhiteSpace(erpStockNoOrName))
            {
                // A null, empty or whitespace-only search returns every stock row except '00000'.
                selectCommandText = @"SELECT typeId,FullName FROM dbo.Stock where typeId<>'00000'";
            }
            else
            {
                // The keyword matches anywhere in FullName or UserCode: "A1" matches both
                // "A1-East" and "BA12".
                selectCommandText = @"SELECT typeId,FullName FROM dbo.Stock WHERE typeId<>'00000' and (FullName LIKE '%'+@keyword+'%' OR UserCode LIKE '%'+@keyword+'%')";
            }

            try
            {
                using (DbCommand selectcmd = DbInstance.GetSqlStringCommand(selectCommandText))
                {
                    if (!string.IsNullOrWhiteSpace(erpStockNoOrName))
                    {
                        // @keyword is added only when the LIKE query uses it. The bound value is
                        // what ReplaceSqlInjectChar returns for the input, not the raw text.
                        DbInstance.AddInParameter(selectcmd, "@keyword", DbType.String, erpStockNoOrName.ReplaceSqlInjectChar());
                    }
                    return DbInstance.ExecuteDataSet(selectcmd).Tables[0];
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
        /// 查询ERP仓库物资
        /// </summary>
        /// <returns></returns>
        public DataSet SelectErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            // The shared FROM and WHERE text is built first so the page query, the skip query and
            // the count query all filter the same way with the same parameters.
            string cmdText = @"   FROM dbo.GoodsStocks AS a
                        INNER JOIN dbo.Stock AS b ON a.KtypeId = b.typeId
                        INNER JOIN dbo.ptype AS c ON a.PtypeId = c.typeId
                        WHERE 1=1";
            if (!string.IsNullOrWhiteSpace(stockTypeId))
            {
                // The warehouse filter is added only for a non-blank stockTypeId, and the
                // parameter is added under the same condition further down.
                cmdText += @"  and b.typeId =@stockTypeId";
            }
            if (!string.IsNullOrWhiteSpace(productNoOrName))
                cmdText += @" and (c.UserCode LIKE '%'+@keyword+'%' OR c.FullName LIKE '%'+@keyword+'%')";

            //分页处理先取 TOP（PAGESIZE*（PAGEINDEX-1））的数据，再筛选出后PAGESIZE条数据
            string ignoreSelect = cmdText;
            // Both copies are taken after the filters are appended, which is why the skip list and
            // the total count match the page query's conditions.
            string countSelect = cmdText;
            // pageSize is concatenated as an integer into TOP, so the page query returns at most
            // that many rows.
            cmdText = @"SELECT top " + pageSize + @"  c.typeId as ProductTypeId,c.FullName as ProductName,b.typeId as StockTypeId,b.FullName as StockName,a.Qty as GoodsQty  " + cmdText;

            // The skip query takes the first (pageIndex-1)*pageSize keys. With pageIndex 3 and
            // pageSize 20 it takes 40 keys, so the page holds rows 41 to 60, and pageIndex 1 gives
            // TOP 0 and skips nothing. pageIndex must be at least 1, since a smaller value gives a
            // negative TOP that the database rejects.
            ignoreSelect = @"SELECT top " + (pageIndex - 1) * pageSize + @" a.KtypeId+'-'+a.PtypeId " + ignoreSelect;

            // The count has no TOP and no exclusion, so RecordCount is the total of all matching
            // rows across every page.
            countSelect = "     SELECT RecordCount=count(*) " + countSelect;

            // Rows are excluded by the string KtypeId + '-' + PtypeId, so a stock row is
            // identified by warehouse and goods together. The page query and the skip query are
            // both ordered by that key, so pages neither overlap nor leave gaps.
            cmdText = cmdText + " and a.KtypeId+'-'+a.PtypeId not in(" + ignoreSelect + " order by a.KtypeId+'-'+a.PtypeId) order by a.KtypeId+'-'+a.PtypeId ";
            // The count is appended as a second statement separated by spaces, so one command
            // returns two result sets.
            cmdText = cmdText + countSelect;

            try
            {
                using (DbCommand selectcmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    if (!string.IsNullOrWhiteSpace(stockTypeId))
                    {
                        DbInstance.AddInParameter(selectcmd, "@stockTypeId", DbType.String, stockTypeId);
                    }
                    if (!string.IsNullOrWhiteSpace(productNoOrName))
                    {
                        DbInstance.AddInParameter(selectcmd, "@keyword", DbType.String, productNoOrName.ReplaceSqlInjectChar());
                    }
                    // The whole DataSet is returned: Tables[0] holds the page rows and Tables[1]
                    // holds one row with RecordCount.
                    return DbInstance.ExecuteDataSet(selectcmd);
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
        /// 获取往来单位信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectInterunitInfo(string typeId)
        {
            try
            {
                // Looks up one business unit by typeId, returning its columns with a B prefix. An
                // unknown id yields an empty table, not an error.
                const string cmdText = @"select  FullName as BFullName,typeId as BTypeId,Name as BName from btype where typeid=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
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
        /// 获取员工信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeInfo(string typeId)
        {
            try
            {
                // Employee lookup with E-prefixed aliases. Together with the B, K, P and D
                // prefixes of the other lookups, these tables can be combined without column
                // clashes.
                const string cmdText = @"select FullName as EFullName,typeId as ETypeId,Name as EName from employee where typeid=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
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
        /// 获取仓库信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectStockInfo(string typeId)
        {
            try
            {
                // Warehouse lookup with K-prefixed aliases. Unlike the business-unit and employee
                // lookups it also returns UserCode.
                const string cmdText = @"select UserCode as KUserCode,FullName as KFullName,typeId as KTypeId,Name as KName from stock where typeid=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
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
        /// 获取商品信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectProductInfo(string typeId)
        {
            try
            {
                // Goods lookup with P-prefixed aliases, including UserCode, for one typeId. An
                // unknown id yields an empty table.
                const string cmdText = @"select UserCode as PUserCode,FullName as PFullName,typeId as PTypeId,Name as PName from ptype  Where typeId = @typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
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
        /// 获取部门信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectDepartmentInfo(string typeId)
        {
            try
            {
                // Department lookup returning only the D-prefixed full name and id, with no Name
                // or UserCode column.
                const string cmdText = @"select FullName as DFullName,typeId as DTypeId from Department where typeid=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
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
    }
}
