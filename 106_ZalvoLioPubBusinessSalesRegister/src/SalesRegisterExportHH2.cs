/*
 * Checks on construction that the connected ERP database has a sysdata user table with a DBVersion
 * row, then serves lookups and writes for sales orders through the DbInstance inherited from
 * OrderDB. Customers, products and employees are looked up by full name; stock and employee trees
 * are read by parent id; department, order and warehouse trees come from stored procedures. A
 * sales order is written as a bill code from p_hh_GetVchNumber, a head row via
 * Z_Insertdlyndxorder, and detail rows via z_insertbakdlyorder, with all detail rows of one call
 * in a single transaction. Each stored-procedure call discovers its parameters and fills every
 * non-output parameter by lower-cased name, sending DBNull for any name it does not list, so the
 * procedures' signatures decide what is actually sent.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using ZalvoLio.PubBusiness.IErpDataChange;
using ZalvoLio.Frame.Config;
using ZalvoLio.Model;


namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    /// <summary>
    /// Each public method opens its own command through DbInstance and keeps no state between
    /// calls, so methods can be called in any order once the constructor has succeeded.
    /// </summary>
    public class SalesRegisterExportHH2 : OrderDB, IExportData
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public SalesRegisterExportHH2()
        {
            // On success IsRightDb still sets errMsg, to the version text, and the constructor
            // drops it; only a false result turns that message into the exception, so an instance
            // exists only for a database that passed both checks.
            string errMsg;
            if (!IsRightDb(out errMsg))
                throw new Exception(errMsg);
        }

        /// <summary>
        /// 检测是否选择了正确的数据库
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public bool IsRightDb(out string errMsg)
        {
            errMsg = "";
            // ExecuteScalar yields a row only when sysdata exists as a user table, so a database
            // without that table gives null and fails the check before the version query runs.
            string sql = "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";

            object result = null;
            // This first query runs outside the try block, so a connection or SQL error here
            // escapes IsRightDb as an exception instead of a false result with a message.
            result = this.DbInstance.ExecuteScalar(CommandType.Text, sql);
            if (result == null)
            {
                errMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                return false;
            }

            try
            {
                // A database that has sysdata but no DBVersion row also fails, with the same
                // message as a missing table, so the caller cannot tell the two cases apart from
                // errMsg.
                string versionSql = "select SubValue from sysdata where SubName='DBVersion'";
                result = null;
                result = this.DbInstance.ExecuteScalar(CommandType.Text, versionSql);
                if (result == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                    return false;
                }
                // The direct cast needs SubValue to come back as a string; any other type throws
                // InvalidCastException, which the catch below turns into false with the exception
                // text.
                string nowVer = (string)result;
                nowVer = nowVer.ToUpper();
                // On success errMsg carries an informational message rather than an error, with
                // the version in upper case, e.g. a stored "abc" is reported as "ABC".
                errMsg = "当前程序版本号为：" + nowVer.ToUpper();
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        ///检测客户资料是否存在
        /// </summary>
        /// <param name="fullname">客户名称</param>
        /// <param name="btypeId">客户代号</param>
        public bool IsHaveInterunit(string fullname, out string btypeId)
        {
            try
            {
                // Only rows with deleted=0 count, and ExecuteScalar keeps just the first value, so
                // if several live customers share the name, the one returned depends on the row
                // order the server gives.
                string sql = "select btypeId as typeId from btype where bfullname=@fullname and deleted=0";
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbcmd, "@fullname", DbType.String, fullname);
                    object typeId = this.DbInstance.ExecuteScalar(dbcmd);
                    if (typeId != null)
                    {
                        btypeId = typeId.ToString();
                        return true;
                    }
                    // A miss sets btypeId to an empty string, not null, so callers must test the
                    // bool result rather than the out value.
                    btypeId = "";
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 获取库存目录
        /// </summary>
        /// <param name="parentId">父级目录Id</param>
        /// <returns></returns>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // Null, empty and whitespace-only ids all fall back to the top-level parent, so
                // callers can pass nothing to list the root; any other value is passed to the
                // query unchanged.
                if (string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00000";//若为空，则赋值为最高级别父级ID
                }
                // The aliases rename the stock columns to the generic names parId, typeId, sonNum,
                // usercode and fullname that the row is read by when StockInfo is built from it.
                string sql = "select parId,ktypeId as typeId,ksonNum as sonNum,kusercode as usercode,kfullname as fullname from stock where parId=@parId and deleted=0";
                List<StockInfo> list = new List<StockInfo>();
                DataTable dTable;
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbcmd, "@parId", DbType.String, parentId);
                    DataSet ds = this.DbInstance.ExecuteDataSet(dbcmd);
                    // Only the first result table is read, and each of its rows becomes one
                    // StockInfo in server order.
                    dTable = ds.Tables[0];
                    foreach (DataRow row in dTable.Rows)
                    {
                        list.Add(new StockInfo(row));
                    }
                }

                // TotalCount is just the number of rows returned for this parent, not a count of
                // the whole tree, e.g. a parent with three live children gives TotalCount 3 and
                // three list items.
                ListAndTotalCount<StockInfo> data = new ListAndTotalCount<StockInfo>
                {
                    TotalCount = dTable.Rows.Count,
                    List = list
                };
                return data;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        /// <summary>
        /// 获取职员目录
        /// </summary>
        /// <param name="parentId">父级Id</param>
        /// <returns></returns>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {
            try
            {
                // Same fallback as the stock list: a blank parent id reads the top level of the
                // employee tree.
                if (string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00000";//若为空，则赋值为最高级别父级ID
                }
                // Same shape as the stock query with employee columns, aliased to typeId,
                // fullname, sonnum and usercode; deleted employees are left out.
                string sql = "select parId,etypeId as typeId,efullname as fullname,esonnum as sonnum,eusercode as usercode from employee where parId=@parId and deleted=0";
                List<ERPOperatorInfo> list = new List<ERPOperatorInfo>();
                DataTable dTable;
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbcmd, "@parId", DbType.String, parentId);
                    DataSet ds = this.DbInstance.ExecuteDataSet(dbcmd);
                    dTable = ds.Tables[0];
                    foreach (DataRow row in dTable.Rows)
                    {
                        list.Add(new ERPOperatorInfo(row));
                    }
                }

                // As with stock, TotalCount equals the rows returned for this one parent.
                ListAndTotalCount<ERPOperatorInfo> data = new ListAndTotalCount<ERPOperatorInfo>
                {
                    TotalCount = dTable.Rows.Count,
                    List = list
                };
                return data;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 获取单据单号
        /// </summary>
        public string GetBillCode(string etypeId)
        {
            try
            {
                // The procedure's parameter list is read at run time, so the switch below only
                // affects parameters the procedure really declares.
                DbCommand cmd = this.DbInstance.GetStoredProcCommand("p_hh_GetVchNumber");
                this.DbInstance.DiscoverParameters(cmd);
                foreach (DbParameter parameter in cmd.Parameters)
                {
                    // ReturnValue and InputOutput parameters are not Output, so they pass this
                    // test too and, unless named below, end up as DBNull before the call.
                    if (parameter.Direction != ParameterDirection.Output)
                    {
                        // Lower-casing makes the match case-insensitive, e.g. a declared
                        // "@nVchType" still hits the "@nvchtype" case.
                        switch (parameter.ParameterName.ToLower())
                        {
                            case "@nwork":
                                parameter.Value = 2;
                                break;
                            case "@nvchcode":
                            case "@nvchcodenew":
                                parameter.Value = 0;
                                break;
                            case "@nvchtype":
                                parameter.Value = 8;
                                break;
                            case "@szdate":
                                // The date goes in as a yyyy-MM-dd string of today's local date,
                                // with no time part.
                                parameter.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");
                                break;
                            case "@sznumberin":
                            case "@szcomputer":
                                parameter.Value = "";
                                break;

                            default:
                                parameter.Value = System.DBNull.Value;
                                break;
                        }
                        // A null Value would leave the parameter without any value on the command,
                        // so it is replaced by DBNull to send an explicit SQL NULL.
                        if (parameter.Value == null)
                        {
                            parameter.Value = System.DBNull.Value;
                        }
                    }
                }
                // The number is read from @szNumber after the call; the bill code is built here
                // from it rather than taken from the procedure.
                this.DbInstance.ExecuteNonQuery(cmd);
                //返回值
                string billCode = "SHD-" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-" + Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "@szNumber")).ToString("000");
                return billCode;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 新增订货单主体
        /// </summary>
        public int AddBillHead(SalesRegisterBillHead bill)
        {
            try
            {
                DbCommand cmd = this.DbInstance.GetStoredProcCommand("Z_Insertdlyndxorder");
                this.DbInstance.DiscoverParameters(cmd);
                foreach (DbParameter parameter in cmd.Parameters)
                {
                    if (parameter.Direction != ParameterDirection.Output)
                    {
                        // Most head fields are fixed constants; only @number, @summary, @comment,
                        // @btypeid, @etypeid, @ktypeid, @accounte, @szgatheringdate and @ntotal
                        // come from the bill.
                        switch (parameter.ParameterName.ToLower())
                        {
                            case "@ktypeid2":
                            case "@ifcheck":
                            case "@checke":
                                parameter.Value = "";
                                break;
                            case "@date":
                                // @date is always the current day in yyyy-MM-dd form, whatever
                                // date the bill carries; the bill's ReachDate goes only to
                                // @szgatheringdate.
                                parameter.Value = DateTime.Now.ToString("yyyy-MM-dd");//获取当前时间
                                break;
                            case "@vchtypestate":
                                parameter.Value = -1;
                                break;
                            case "@number":
                                // The bill number is taken as given from bill.BillCode, so the
                                // caller must have filled it before calling, e.g. with the code
                                // from GetBillCode.
                                parameter.Value = bill.BillCode;//获取流水号
                                break;
                            case "@vchtype":
                                parameter.Value = 8;
                                break;
                            case "@summary":
                                parameter.Value = bill.Summary;
                                break;
                            case "@comment":
                                parameter.Value = bill.comment;
                                break;
                            case "@btypeid":
                                parameter.Value = bill.BtypeId;
                                break;
                            case "@etypeid":
                                parameter.Value = bill.EtypeId;
                                break;
                            case "@ktypeid":
                                parameter.Value = bill.KtypeId;
                                break;
                            case "@period":
                            case "@draft":
                            case "@defdiscount":
                                parameter.Value = 0;
                                break;
                            case "@accounte":
                                parameter.Value = bill.accounte;
                                break;
                            case "@inputno":
                                parameter.Value = "00000";
                                break;
                            case "@redword":
                                parameter.Value = "F";
                                break;
                            case "@szgatheringdate":
                                parameter.Value = bill.ReachDate;
                                break;
                            case "@ntotal":
                                parameter.Value = bill.TotalMoney;
                                break;
                            case "@nyearperiod":
                                parameter.Value = 1;
                                break;
                            case "@szprojectid":
                                parameter.Value = "00001";
                                break;

                            default:
                                parameter.Value = System.DBNull.Value;
                                break;
                        }
                        // Bill properties such as Summary, comment or ReachDate may be null; this
                        // turns them into SQL NULL instead of leaving the parameter unset.
                        if (parameter.Value == null)
                        {
                            parameter.Value = System.DBNull.Value;
                        }
                    }
                }
                this.DbInstance.ExecuteNonQuery(cmd);
                //返回值
                return Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "@RETURN_VALUE"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 获取ERP要求的字段
        /// </summary>
        /// <returns></returns>
        public List<ErpFieldInfo> GetField()
        {
            // Seven head fields, all marked IsMain; the Value strings "Summary", "comment" and
            // "accounte" match the bill properties AddBillHead sends, while the type ids differ
            // only in letter case.
            List<ErpFieldInfo> fieldList = new List<ErpFieldInfo>() {
                                                                        new ErpFieldInfo{ Text="购买单位",Value="bTypeId",IsMain=true},
                                                                        new ErpFieldInfo{Text="经手人",Value="eTypeId",IsMain=true},
                                                                        new ErpFieldInfo{Text="交货日期",Value="Date",IsMain=true},
                                                                        new ErpFieldInfo{Text="发货仓库",Value="kTypeId",IsMain=true},
                                                                        new ErpFieldInfo{Text="摘要",Value="Summary",IsMain=true},
                                                                        new ErpFieldInfo{Text="附加说明",Value="comment",IsMain=true},
                                                                        new ErpFieldInfo{Text="整单折扣",Value="accounte",IsMain=true}
                                                                     };
            return fieldList;
        }

        /// <summary>
        /// 更新单据编号
        /// </summary>
        /// <param name="bill"></param>
        public void UpdateSeed(SalesRegisterBillHead bill)
        {
        }

        /// <summary>
        /// 新增订货单明体
        /// </summary>
        /// <param name="detail"></param>
        public void AddBillDetail(List<SalesRegisterBillDetail> detail, string ktypeId, string btypeId, string stypeId, string eTypeId = "")
        {
            // One connection and one transaction cover every detail row, so if any row fails, all
            // rows already inserted in this call are rolled back together, e.g. a failure on the
            // third row also removes the first two.
            DbConnection conn = this.DbInstance.CreateConnection();
            conn.Open();
            DbTransaction trans = conn.BeginTransaction();
            try
            {
                // Most detail parameters are sent as this prefix followed by the value's text,
                // e.g. a Qty of 5 goes as the prefix plus "5"; values sent without it are listed
                // in their own cases below.
                string splitChar = "ǎǒǜ";//不需修改
                foreach (SalesRegisterBillDetail item in detail)
                {
                    // A fresh command is built and its parameters discovered for every item, and
                    // it must be bound to the shared connection and transaction before it runs so
                    // it joins the same unit of work.
                    DbCommand cmd = this.DbInstance.GetStoredProcCommand("z_insertbakdlyorder");
                    cmd.Connection = conn;
                    cmd.Transaction = trans;
                    this.DbInstance.DiscoverParameters(cmd);
                    foreach (DbParameter parameter in cmd.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            switch (parameter.ParameterName.ToLower())
                            {
                                case "@szrowid":
                                case "@colrowno":
                                case "@usedtype":
                                case "@dunitrate":
                                case "@nyearperiod":
                                    // These parameters, like the other cases using splitChar, get the
                                    // prefix followed by the literal value, e.g. splitChar + "1".
                                    parameter.Value = splitChar + "1";
                                    break;
                                case "@goodsno":
                                case "@period":
                                case "@ncostmode":
                                case "@unit":
                                case "@npstatus"://是否为服务产品
                                case "@sideqty":
                                case "@pgholqty":
                                case "@dpgholinqty":
                                    parameter.Value = splitChar + "0";
                                    break;
                                // These three order fields are sent as a plain "0" without the
                                // prefix.
                                case "@ordercode":
                                case "@orderdlycode":
                                case "@ordervchtype":
                                    parameter.Value = "0";
                                    break;
                                case "@prodate":
                                case "@comment":
                                case "@blockno":
                                case "@ktypeid2":
                                case "@kwtypeid":
                                    // splitChar is a non-empty literal, so these parameters always
                                    // receive exactly the prefix with nothing after it.
                                    parameter.Value = (splitChar ?? "");
                                    break;
                                // These fields are sent as plain empty strings, not as the prefix.
                                case "@pgmancode":
                                case "@snmancode":
                                case "@usefulenddate":
                                    parameter.Value = "";
                                    break;
                                // The head's bill id is taken from each detail item and sent
                                // without the prefix, so every item must carry the BillNumberId of
                                // the head it belongs to.
                                case "@vchcode"://交货单单号
                                    parameter.Value = item.BillNumberId;
                                    break;
                                case "@atypeid":
                                    parameter.Value = splitChar + "0000100001";
                                    break;
                                case "@btypeid":
                                    parameter.Value = splitChar + btypeId;
                                    break;
                                // Unlike @date, this is the full current date and time in the
                                // current culture's default format, without the prefix.
                                case "@jhdate":
                                    parameter.Value = DateTime.Now.ToString();
                                    break;
                                case "@szprojectid"://单据所属项目Id
                                    parameter.Value = "00001";
                                    break;
                                case "@vchtype"://单据类别
                                    parameter.Value = 8;
                                    break;
                                case "@dassprice":
                                case "@price"://零售单价
                                case "@costprice"://成本价
                                    // String concatenation turns a null property into nothing, so
                                    // a missing price is sent as the bare prefix rather than as
                                    // NULL; the same holds for every prefixed item value below.
                                    parameter.Value = splitChar + item.Price;
                                    break;
                                case "@costtotal"://成本金额
                                case "@total"://销售金额
                                    parameter.Value = splitChar + item.Sum;
                                    break;
                                case "@etypeid"://职员Id
                                    // eTypeId defaults to an empty string, in which case only the
                                    // prefix is sent.
                                    parameter.Value = splitChar + eTypeId;
                                    break;
                                case "@ktypeid"://发货仓库Id
                                    parameter.Value = splitChar + ktypeId;
                                    break;
                                case "@ptypeid"://产品Id
                                    parameter.Value = splitChar + item.PtypeId;
                                    break;
                                case "@qty"://数量
                                    parameter.Value = splitChar + item.Qty;
                                    break;
                                case "@discount":
                                    parameter.Value = splitChar + item.Discount;
                                    break;
                                case "@discountprice"://折后单价
                                case "@dassdiscountprice":
                                    parameter.Value = splitChar + item.DiscountPrice;
                                    break;
                                case "@taxprice"://含税单价
                                case "@dasstaxprice":
                                    parameter.Value = splitChar + item.TaxPrice;
                                    break;
                                case "@taxtotal":
                                    parameter.Value = splitChar + item.Tax;
                                    break;
                                case "@date"://发单日期
                                    parameter.Value = splitChar + DateTime.Now.ToString("yyyy-MM-dd");
                                    break;
                                case "@tax_total"://税额
                                    parameter.Value = splitChar + item.TaxTotal;
                                    break;
                                case "@tax"://税率
                                    parameter.Value = splitChar + item.TaxRate;
                                    break;
                                case "@discounttotal":
                                    parameter.Value = splitChar + item.DiscountTotal;
                                    break;
                                // The same Qty is sent here and in @qty.
                                case "@dassqty":
                                    parameter.Value = splitChar + item.Qty;
                                    break;

                                default:
                                    parameter.Value = System.DBNull.Value;
                                    break;
                            }
                            // Only unprefixed values taken from the item, such as a null
                            // BillNumberId, can still be null at this point, since every
                            // concatenation above yields a string.
                            if (parameter.Value == null)
                            {
                                parameter.Value = System.DBNull.Value;
                            }
                        }
                    }
                    // Items with a null or blank PtypeId are skipped without any error; their
                    // parameters are still prepared, but the command is never run.
                    if (!string.IsNullOrWhiteSpace(item.PtypeId))
                    {
                        cmd.ExecuteNonQuery();
                    }

                }

                // Commit happens only after every item was processed; an empty detail list commits
                // an empty transaction.
                trans.Commit();//提交
            }
            catch (Exception ex)
            {
                // Rollback comes before the rethrow so no partial detail rows remain; the new
                // exception keeps only the original message text, appended to its own.
                trans.Rollback();//滚回
                throw new Exception("创建明细单据失败,请确认后重试。" + ex.Message);
            }
            finally
            {
                // Runs after both commit and rollback, so the connection opened above is closed on
                // every path that reaches the try block.
                conn.Close();
            }
        }

        /// <summary>
        /// 检测产品是否同步
        /// </summary>
        /// <param name="commodity"></param>
        /// <returns></returns>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {

                // Each name is looked up on its own; the first name with no live product returns
                // false at once, so later names are not checked, and an empty list returns true.
                foreach (var item in commodity)
                {
                    string sql = "SELECT PTypeID as typeId FROM PType WHERE PFullName = @fullname AND deleted=0";
                    using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                    {
                        this.DbInstance.AddInParameter(dbcmd, "@fullname", DbType.String, item);
                        object typeId = this.DbInstance.ExecuteScalar(dbcmd);
                        if (typeId == null)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据职员Id获取部门Id
        /// </summary>
        /// <param name="etypeId"></param>
        /// <param name="stypeId"></param>
        /// <returns></returns>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // The join matches the employee's department text to the department's full name,
                // and only the first row is used, so if two departments share that name the result
                // depends on row order.
                string sql = "select a.stypeId,b.dtypeId from employee a join department b on a.department=b.dfullname WHERE a.etypeId =@typeId";
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbcmd, "@typeId", DbType.String, etypeId);
                    DataSet ds = this.DbInstance.ExecuteDataSet(dbcmd);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // The out value is the employee's stypeId, and the method's result is the
                        // department's dtypeId.
                        stypeId = ds.Tables[0].Rows[0]["stypeId"].ToString();

                        return ds.Tables[0].Rows[0]["dtypeId"].ToString();
                    }

                    // This exception is thrown inside the try, caught below and rethrown, so a
                    // missing employee or department reaches the caller as this message.
                    throw new Exception("未找到该部门。");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据全称获取ptypeId
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // A name with no match throws instead of returning null, so callers that only need
                // a yes or no answer use IsProductSync instead.
                string sql = "select ptypeId as typeId from ptype where pfullname=@fullname";
                using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbcmd, "@fullname", DbType.String, fullname);
                    object typeId = this.DbInstance.ExecuteScalar(dbcmd);
                    if (typeId != null)
                        return typeId.ToString();

                    throw new Exception("未找到该产品。");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 销售订单转ERP订货订单
        /// </summary>
        /// <param name="typeId">Id</param>
        /// <param name="btypeId">往来单位Id</param>
        /// <param name="kTypeId">仓库Id</param>
        /// <param name="eTypeId">职员Id</param>
        /// <param name="dTypeid">部门Id</param>
        /// <param name="sTypeId">订单Id</param>
        public string SalesToOrderERP(string typeId, string btypeId, string kTypeId, string eTypeId, string dTypeid, string sTypeId)
        {
            //不需要做存储过程
            return string.Empty;
        }

        /// <summary>
        /// 转出
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="btypeId"></param>
        /// <param name="kTypeId"></param>
        /// <param name="eTypeId"></param>
        /// <param name="dTypeid"></param>
        /// <param name="sTypeId"></param>
        /// <returns></returns>
        public string SalesToStockOut(string typeId, string btypeId, string kTypeId, string eTypeId, string dTypeid, string sTypeId)
        {
            //不需要做存储过程
            return string.Empty;
        }

        /// <summary>
        /// 获取订单目录
        /// </summary>
        /// <param name="eTypeId">职员ID</param>
        /// <param name="parId"></param>
        /// <returns></returns>
        public DataTable GetStype(string eTypeId, string parid)
        {
            // Only page 1 with a page size of 1000 is requested, so at most that page's rows come
            // back and no further page is ever fetched.
            DbCommand cmd = this.DbInstance.GetStoredProcCommand("Web_SearchOneS");
            this.DbInstance.DiscoverParameters(cmd);
            foreach (DbParameter parameter in cmd.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Output)
                {
                    switch (parameter.ParameterName.ToLower())
                    {
                        case "@parid":
                            // A null parid is replaced with DBNull by the check after the switch,
                            // so the procedure receives SQL NULL.
                            parameter.Value = parid;//父级Id 此处传入的都是最高目录，如果需要查询子级，则需传入对应Id
                            break;
                        case "@filter":
                            parameter.Value = "";
                            break;
                        case "@billtype"://订货单0  订货转化的订单8
                            parameter.Value = 0;
                            break;
                        case "@operatorid":
                            // Passing a null eTypeId likewise sends SQL NULL for the operator.
                            parameter.Value = eTypeId;//传入登陆表单职员Id，传入该参数 将会进行权限过滤
                            break;
                        case "@intpagesize":
                            parameter.Value = 1000;//查询记录数
                            break;
                        case "@intpageno":
                            parameter.Value = 1;//页码
                            break;
                        case "@mode":
                            parameter.Value = "FullNameOrUserCode";//搜索内容
                            break;

                        default:
                            parameter.Value = System.DBNull.Value;
                            break;
                    }
                    if (parameter.Value == null)
                    {
                        parameter.Value = System.DBNull.Value;
                    }
                }
            }
            // The result is the first table of the data set, returned as is with the procedure's
            // own column names.
            DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
            return dt;
        }

        /// <summary>
        /// 获取部门目录
        /// </summary>
        /// <param name="eTypeId">职员Id</param>
        /// <param name="parId"></param>
        /// <returns></returns>
        public DataTable GetDType(string eTypeId, string parid)
        {
            DbCommand cmd = this.DbInstance.GetStoredProcCommand("Web_SearchOneD");
            this.DbInstance.DiscoverParameters(cmd);
            foreach (DbParameter parameter in cmd.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Output)
                {
                    // Compared with GetStype there are no @billtype or @mode cases here, so if
                    // Web_SearchOneD declares them they are sent as DBNull by the default branch.
                    switch (parameter.ParameterName.ToLower())
                    {
                        case "@parid":
                            parameter.Value = parid;//父级Id 此处传入的都是最高目录，如果需要查询子级，则需传入对应Id
                            break;
                        case "@filter":
                            parameter.Value = "";
                            break;

                        case "@operatorid":
                            parameter.Value = eTypeId;//传入登陆表单职员Id，传入该参数 将会进行权限过滤
                            break;
                        case "@intpagesize":
                            parameter.Value = 1000;//查询记录数
                            break;
                        case "@intpageno":
                            parameter.Value = 1;//页码
                            break;

                        default:
                            parameter.Value = System.DBNull.Value;
                            break;
                    }
                    if (parameter.Value == null)
                    {
                        parameter.Value = System.DBNull.Value;
                    }
                }
            }
            DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
            return dt;
        }

        /// <summary>
        /// 获取仓库目录
        /// </summary>
        /// <param name="parId"></param>
        /// <param name="stypeId">类型Id</param>
        /// <param name="billtype">0 关联进销存，1 关联生产管理</param>
        /// <returns></returns>
        public DataTable GetKType(string eTypeId, string parid, string stypeId, int billtype)
        {
            // Uses the same procedure as GetStype but also fills @stypeid, @allotkflag, @include
            // and the caller's @billtype; any parameter the procedure lacks is simply never
            // matched.
            DbCommand cmd = this.DbInstance.GetStoredProcCommand("Web_SearchOneS");
            this.DbInstance.DiscoverParameters(cmd);
            foreach (DbParameter parameter in cmd.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Output)
                {
                    switch (parameter.ParameterName.ToLower())
                    {
                        case "@parid":
                            parameter.Value = parid;
                            break;
                        case "@filter":
                            parameter.Value = "";
                            break;
                        case "@stypeid":
                            parameter.Value = stypeId;
                            break;
                        case "@allotkflag":
                            // @allotkflag is passed as the string "-1", not as a number.
                            parameter.Value = "-1";
                            break;
                        case "@include":
                            parameter.Value = 1;//选择关联，只查询关联单据类型对应的仓库，=0查询时会忽略关联单据类型
                            break;
                        case "@billtype":
                            parameter.Value = billtype;
                            break;
                        case "@operatorid":
                            parameter.Value = eTypeId;
                            break;
                        case "@intpagesize":
                            parameter.Value = 1000;
                            break;
                        case "@intpageno":
                            parameter.Value = 1;
                            break;
                        case "@mode":
                            parameter.Value = "FullNameOrUserCode";
                            break;

                        default:
                            parameter.Value = System.DBNull.Value;
                            break;
                    }
                    if (parameter.Value == null)
                    {
                        parameter.Value = System.DBNull.Value;
                    }
                }
            }
            DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
            return dt;
        }

        /// <summary>
        /// 根据职员姓名获取ETypeId
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetETypeId(string name)
        {
            // There is no deleted filter here, and ExecuteScalar keeps only the first match, so
            // with duplicate names the id returned depends on row order.
            string sql = "select etypeId as typeId from employee where efullname =@fullname";
            object typeId;
            using (DbCommand dbcmd = this.DbInstance.GetSqlStringCommand(sql))
            {
                // A null name is sent as an empty string, so the parameter always has a value and
                // a null name simply finds no employee.
                this.DbInstance.AddInParameter(dbcmd, "@fullname", DbType.String, name ?? "");
                typeId = this.DbInstance.ExecuteScalar(dbcmd);
            }
            if (typeId == null)
            {
                // Unlike the try-wrapped lookups above, this method has no catch, so both this
                // exception and any database error reach the caller directly.
                throw new Exception("第三方软件中未找到该职员。");
            }

            return typeId.ToString();
        }
    }
}
