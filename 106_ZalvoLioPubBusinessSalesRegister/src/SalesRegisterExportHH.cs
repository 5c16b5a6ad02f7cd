/*
 * Reads from and writes to an ERP database through the inherited DbInstance so that sales register
 * bills can be exported. The constructor checks the database first and throws if the check fails.
 * Lookup methods find partner, product, stock and employee ids by full name or parent id. AddBill
 * gets a bill number from p_hh_GetVchNumber, then inserts the header with Z_Insertdlyndxorder and
 * every detail row in one z_insertbakdlyorder call inside one transaction, passing detail columns
 * as strings joined with tmpSplitChar by GetValue. SalesToErpFieldManager reads export field
 * settings from CRM_ExportFieldSet.
 */
using ZalvoLio.Common;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    /// <summary>
    /// Implements IExportData on top of OrderDbBase, which supplies DbInstance for every query and
    /// stored procedure call below.
    /// </summary>
    public class SalesRegisterExportHH : OrderDbBase, ZalvoLio.ERP.Plugin.IExportData
    {
        /// <summary>
        /// Separator that both GetValue overloads put before each value, including the first one.
        /// Every list-valued parameter of the detail procedure is built with it, so changing it
        /// changes the format of all of them together.
        /// </summary>
        string tmpSplitChar = "ǎǒǜ";
       
        /// <summary>
        /// Runs IsRightDb on construction and throws its message on failure, so no instance exists
        /// for a database that fails the check.
        /// </summary>
        public SalesRegisterExportHH()
        {
            string errMsg;
            if (!this.IsRightDb(out errMsg))
            {
                throw (new Exception(errMsg));
            }
        }

        /// <summary>
        /// Does a two-step check: a user table named sysdata must exist, and it must have a
        /// DBVersion row. On success errMsg is still set, to a text holding the upper-cased
        /// version, so callers cannot use an empty errMsg to mean success. Only the second query is
        /// inside the try, so an exception from the first query propagates instead of returning
        /// false.
        /// </summary>
        public bool IsRightDb(out string errMsg)
        {
            errMsg = "";
            // A null scalar means the object_id lookup found no user table, so the row-based
            // checks that follow would have nothing to read.
            object value = this.DbInstance.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (value == null)
            {
                errMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                return false;
            }
            try
            {
                value = this.DbInstance.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='DBVersion'");
                if (value == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                    return false;
                }
                else
                {
                    // A SubValue that is not a string makes this cast throw, and the catch below
                    // turns that into false with the exception message.
                    string dbVersion = (string)value;
                    errMsg = "当前程序版本号为：" + dbVersion.ToUpper();
                    return true;
                }
            }
            catch (Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }
        

        /// <summary>
        /// Looks up a non-deleted btype row whose full name matches exactly. If several rows match,
        /// ExecuteScalar yields the first column of the first row. On a miss btypeId is set to an
        /// empty string and false is returned, so the out value is always assigned when no
        /// exception occurs.
        /// </summary>
        public bool IsHaveInterunit(string fullname, out string btypeId)
        {
            try
            {
                string sql = @"select btypeId as typeId from btype where bfullname=@fullname and deleted=0";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@fullname", DbType.String, fullname);
                    object obj = this.DbInstance.ExecuteScalar(cmd);
                    if (obj != null)
                    {
                        btypeId = obj.ToString();
                        return true;
                    }
                    else
                    {
                        btypeId = "";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>   
        /// 获取仓库列表
        /// </summary>
        /// <param name="parentId">查询父Id</param>
        /// <returns>仓库列表及总数</returns>  
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // A null, empty or whitespace parentId falls back to the fixed parent id 00000.
                if (string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00000";
                }


                // The aliases rename the stock columns to parId, typeId, sonNum, usercode and
                // fullname, which is the row shape each StockInfo is built from.
                string sql_sel = @"select parId,ktypeId as typeId,ksonNum as sonNum,kusercode as usercode,kfullname as fullname from stock where parId=@parId and deleted=0";

                List<StockInfo> lst = new List<StockInfo>();
                DataTable dt;
                using (DbCommand cmd_sel = this.DbInstance.GetSqlStringCommand(sql_sel))
                {
                    this.DbInstance.AddInParameter(cmd_sel, "@parId", DbType.String, parentId);
                    dt = DbInstance.ExecuteDataSet(cmd_sel).Tables[0];

                    foreach (DataRow row in dt.Rows)
                    {
                        lst.Add(new StockInfo(row));
                    }
                }

                // TotalCount is the number of rows on this one level. No paging is applied, so it
                // always equals List.Count.
                return new ListAndTotalCount<StockInfo>() { TotalCount = dt.Rows.Count, List = lst };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>   
        /// 获取业务员列表
        /// </summary>
        /// <param name="parentId">查询父Id</param>
        /// <returns>业务员列表及总数</returns>  
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
            {
            try
            {
                if(string.IsNullOrWhiteSpace(parentId))
                {
                    parentId = "00000";
                }


                // Columns are aliased to the same typeId, fullname, sonnum and usercode names as
                // the stock query, and ERPOperatorInfo is built from these rows.
                string sql_sel = @"select parId,etypeId as typeId,efullname as fullname,esonnum as sonnum,eusercode as usercode from employee where parId=@parId and deleted=0";

                List<ERPOperatorInfo> lst = new List<ERPOperatorInfo>();
                DataTable dt;
                using (DbCommand cmd_sel = this.DbInstance.GetSqlStringCommand(sql_sel))
                {
                    this.DbInstance.AddInParameter(cmd_sel, "@parId", DbType.String, parentId);
                    dt = DbInstance.ExecuteDataSet(cmd_sel).Tables[0];

                    foreach (DataRow row in dt.Rows)
                    {
                        lst.Add(new ERPOperatorInfo(row));
                    }
                }

                return new ListAndTotalCount<ERPOperatorInfo>() { TotalCount = dt.Rows.Count, List = lst };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Asks p_hh_GetVchNumber for the next sequence number for the sales register bill type and
        /// today's date, and then formats it. The etypeId argument is not used in the body. This
        /// runs on its own command outside any transaction, so AddBill's later rollback does not
        /// cover it.
        /// </summary>
        public string GetBillCode(string etypeId)
        {
            try
            {
                DbCommand cmd = DbInstance.GetStoredProcCommand("p_hh_GetVchNumber");
                // DiscoverParameters fills the collection from the procedure's own declaration, so
                // the switch matches on the names the database declares. Lowercasing makes that
                // match case-insensitive.
                this.DbInstance.DiscoverParameters(cmd);
                foreach (DbParameter parameter in cmd.Parameters)
                {
                    // Output parameters keep no value because they are read back after execution.
                    // Any input or input-output parameter not named in the switch is sent as
                    // DBNull.
                    if (parameter.Direction != ParameterDirection.Output)
                    {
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
                                parameter.Value = (int)BillTypeEnum.ErpSalesRegisterBill;
                                break;
                            case "@szdate":
                                // The date is sent as a yyyy-MM-dd string of today's date with no
                                // time part.
                                parameter.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");//当前日期
                                break;
                            case "@sznumberin":
                            case "@szcomputer":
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

                //执行
                this.DbInstance.ExecuteNonQuery(cmd);

                // Builds the final code from the @szNumber output and today's date. For example,
                // an output of 7 gives SHD-, then today as yyyy-MM-dd, then -007. The 000 format
                // only pads, so an output of 1234 stays 1234.
                string vchNumber = "SHD-" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-" + Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "@szNumber")).ToString("000");
                return vchNumber;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>   
        /// hh拼接字符串    
        /// </summary>
        /// <param name="len">几个数值</param>
        /// <param name="v">数值</param>
        /// <returns>拼接字符串</returns>
        public string GetValue(int len,string v)
        {
            List<string> lst = new List<string>();
            for (int i = 0; i < len; i++)
            {
                lst.Add(v);
            }
            return tmpSplitChar+string.Join(tmpSplitChar, lst);
        }
        /// <summary>   
        /// 辉煌 字符串拼接
        /// </summary>
        /// <param name="lst">val list</param>
        /// <returns>拼接字符串</returns>  
        public string GetValue(List<string> lst)
        {
            return tmpSplitChar + string.Join(tmpSplitChar, lst);
        }

        /// <summary>
        /// Saves one bill and returns the header procedure's return value as vchCode. A negative
        /// vchCode means the header procedure reported failure, and in that case nothing is
        /// inserted. Steps run in this order: get the bill code, open a connection, begin a
        /// transaction, insert the header, insert all details in one call, then commit. Any
        /// exception rolls back and is rethrown, and the connection is closed on every path.
        /// </summary>
        public int AddBill(SalesRegisterBillHead head, List<SalesRegisterBillDetail> detail)
        {
            int intVchType = (int)BillTypeEnum.ErpSalesRegisterBill;//vchType
            int vchCode = 0;
            // The bill code is written into head before the transaction starts, so the caller's
            // head object carries it even if the insert later fails.
            head.BillCode = this.GetBillCode(head.EtypeId);
            DbConnection dbConn = DbInstance.CreateConnection();
            dbConn.Open();
            DbTransaction dbTran = dbConn.BeginTransaction();
            try
            {
                //插入表头
                using (DbCommand cmd_vchMain = this.DbInstance.GetStoredProcCommand("Z_Insertdlyndxorder"))
                {
                    // Both procedure commands are bound to this connection and transaction so that
                    // the header and the details commit or roll back together.
                    cmd_vchMain.Connection = dbConn;
                    cmd_vchMain.Transaction = dbTran;
                    this.DbInstance.DiscoverParameters(cmd_vchMain);
                    foreach (DbParameter parameter in cmd_vchMain.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            string paraName = parameter.ParameterName.ToLower();
                            switch (paraName)
                            {
                                case "@ktypeid2":
                                case "@ifcheck":
                                case "@checke":
                                case "@inputno1":
                                    parameter.Value = "";
                                    break;
                                case "@date":
                                    parameter.Value = DateTime.Now.ToString("yyyy-MM-dd");//当前日期
                                    break;

                                //vchstate
                                case "@vchtypestate":
                                    // The bill state is 0 when the bill type's inputn value is
                                    // above 1 (see GetBillHasApproval), and -1 otherwise.
                                    parameter.Value = this.GetBillHasApproval(intVchType) ? 0 : -1;
                                    break;
                                //单据编号
                                case "@number":
                                    parameter.Value = head.BillCode;
                                    break;
                                //单据类型
                                case "@vchtype":
                                    parameter.Value = intVchType;
                                    break;
                                //备注
                                case "@summary":
                                    parameter.Value = head.Summary;
                                    break;
                                //相关信息
                                case "@comment":
                                    parameter.Value = head.comment;
                                    break;
                                //往来单位
                                case "@btypeid":
                                    parameter.Value = head.BtypeId;
                                    break;
                                //经手人
                                case "@etypeid":
                                    parameter.Value = head.EtypeId;
                                    break;
                                //仓库
                                case "@ktypeid":
                                    parameter.Value = head.KtypeId;
                                    break;
                                //期初
                                case "@period":
                                case "@draft":
                                //是否折扣
                                case "@defdiscount":
                                    parameter.Value = 0;
                                    break;
                                //单据会计期
                                case "@accounte":
                                    parameter.Value = head.accounte;
                                    break;
                                //制单人
                                case "@inputno":
                                    // The bill maker is always the fixed id 00000, whatever the
                                    // head contains.
                                    parameter.Value = "00000";        
                                    break;
                                //标识
                                case "@redword":
                                    parameter.Value = "F";           
                                    break;
                                //收货日期
                                case "@szgatheringdate":
                                    parameter.Value = head.ReachDate;
                                    break;
                                case "@ntotal":
                                    parameter.Value = head.TotalMoney;
                                    break;
                                //年份期数
                                case "@nyearperiod":
                                    parameter.Value = 1;
                                    break;
                                case "@szprojectid":
                                    parameter.Value = "00001";
                                    break;
                                default:
                                    parameter.Value = DBNull.Value;
                                    break;
                            }
                            // A head property that is null reaches this point as null, and it is
                            // sent as DBNull so the procedure receives a SQL NULL.
                            if (parameter.Value == null)
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }
                    cmd_vchMain.ExecuteNonQuery();
                    // The procedure's return value is the key of the new header row. The detail
                    // insert passes it as @vchcode, and AddBill returns it.
                    vchCode = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd_vchMain, "@RETURN_VALUE"));
                }

                //如果失败
                if (vchCode < 0)
                {
                    // The early return still passes through finally, so the connection is closed
                    // here as well.
                    dbTran.Rollback();
                    return vchCode;
                }

                //插入表体
                int count = detail.Count;
                // All detail rows go in one execution. Each list parameter has one entry per item
                // of detail, and entry i of every per-item column belongs to detail[i], so their
                // order must stay aligned. Columns that are the same for every row repeat one
                // value count times. For example, two items with Qty 5 and 3 give @qty as the
                // separator, 5, the separator, 3, and @btypeid as the head's BtypeId twice. With
                // an empty detail list, every list parameter is just the separator.
                using (DbCommand cmd_vchDetail = this.DbInstance.GetStoredProcCommand("z_insertbakdlyorder"))
                {
                    cmd_vchDetail.Connection = dbConn;
                    cmd_vchDetail.Transaction = dbTran;
                    this.DbInstance.DiscoverParameters(cmd_vchDetail);
                    foreach (DbParameter parameter in cmd_vchDetail.Parameters)
                    {
                        if (parameter.Direction != ParameterDirection.Output)
                        {
                            string paraName = parameter.ParameterName.ToLower();
                            switch (paraName)
                            {
                                case "@szrowid":
                                case "@colrowno":
                                case "@usedtype":
                                case "@dunitrate":
                                //年份
                                case "@nyearperiod":
                                    // Row id, row number, used type, unit rate and year period are
                                    // all sent as 1 for each row.
                                    parameter.Value = this.GetValue(count, "1");
                                    break;
                                case "@goodsno":
                                //期初
                                case "@period":
                                case "@ncostmode":
                                case "@unit":
                                case "@npstatus":
                                case "@sideqty":
                                case "@pgholqty":
                                case "@dpgholinqty":
                                case "@ordercode":
                                //订单分录号
                                case "@orderdlycode":
                                case "@ordervchtype":
                                    parameter.Value = this.GetValue(count, "0");
                                    break;
                                //空值
                                case "@prodate":
                                case "@comment":
                                case "@blockno":
                                case "@ktypeid2":
                                case "@kwtypeid":
                                case "@pgmancode":
                                case "@snmancode":
                                //失效日期时间
                                case "@usefulenddate":
                                    parameter.Value = this.GetValue(count, "");
                                    break;
                                //单据编号 vchcode       
                                case "@vchcode":
                                    // Unlike most detail parameters, vchcode is a single scalar.
                                    // It ties every detail row to the header just inserted.
                                    parameter.Value = vchCode;
                                    break;
                                //默认  
                                case "@atypeid":
                                    parameter.Value = this.GetValue(count, "0000100001");
                                    break;
                                //往来单位
                                case "@btypeid":
                                    parameter.Value = this.GetValue(count, head.BtypeId);
                                    break;
                                case "@jhdate":
                                    // This is a single value, not a list, and it uses
                                    // DateTime.Now's default string form, which includes the time
                                    // and follows the current culture.
                                    parameter.Value = DateTime.Now.ToString();
                                    break;
                                //项目管理    
                                case "@szprojectid":
                                    parameter.Value = "00001";
                                    break;
                                //单据类型
                                case "@vchtype":
                                    parameter.Value = intVchType;
                                    break;
                                case "@dassprice":
                                //单价                                 
                                case "@price":
                                case "@costprice":
                                    // dassprice, price and costprice all receive the same Price
                                    // list. Each value is formatted by its own ToString(), so
                                    // number formatting follows that type's default for the
                                    // current culture.
                                    parameter.Value = this.GetValue(detail.Select(m => m.Price.ToString()).ToList());
                                    break;
                                case "@costtotal":
                                case "@total":
                                    // total and costtotal both receive each item's Sum.
                                    parameter.Value = this.GetValue(detail.Select(m => m.Sum.ToString()).ToList());
                                    break;
                                //经手人
                                case "@etypeid":
                                    parameter.Value = this.GetValue(count, head.EtypeId);
                                    break;
                                //仓库
                                case "@ktypeid":
                                    parameter.Value = this.GetValue(count, head.KtypeId);
                                    break;
                                //产品Id
                                case "@ptypeid":
                                    // Product ids are passed as stored on each item, without a
                                    // lookup, so they must already be ptype ids, for example from
                                    // GetPtypeIdByPname.
                                    parameter.Value = this.GetValue(detail.Select(m => m.PtypeId).ToList());
                                    break;
                                //数量
                                case "@qty":
                                    parameter.Value = this.GetValue(detail.Select(m => m.Qty.ToString()).ToList());
                                    break;
                                //折扣
                                case "@discount":
                                    parameter.Value = this.GetValue(detail.Select(m => m.Discount.ToString()).ToList());
                                    break;
                                //折扣单价
                                case "@discountprice":
                                case "@dassdiscountprice":
                                    // The plain and "dass" variants of discount price, tax price
                                    // and quantity each get the same per-item value.
                                    parameter.Value = this.GetValue(detail.Select(m => m.DiscountPrice.ToString()).ToList());
                                    break;
                                //含税单价
                                case "@taxprice":
                                case "@dasstaxprice":
                                    parameter.Value = this.GetValue(detail.Select(m => m.TaxPrice.ToString()).ToList());
                                    break;
                                //税额
                                case "@taxtotal":
                                    parameter.Value = this.GetValue(detail.Select(m => m.Tax.ToString()).ToList());
                                    break;

                                case "@date":
                                    // Each row gets today's date as a yyyy-MM-dd string. This
                                    // matches the header's @date but is read from the clock again.
                                    parameter.Value = this.GetValue(count, DateTime.Now.ToString("yyyy-MM-dd"));
                                    break;
                                //价税合计        
                                case "@tax_total":
                                    parameter.Value = this.GetValue(detail.Select(m => m.TaxTotal.ToString()).ToList());
                                    break;
                                //税率      
                                case "@tax":
                                    parameter.Value = this.GetValue(detail.Select(m => m.TaxRate.ToString()).ToList());
                                    break;
                                case "@discounttotal":
                                    parameter.Value = this.GetValue(detail.Select(m => m.DiscountTotal.ToString()).ToList());
                                    break;

                                case "@dassqty":
                                    parameter.Value = this.GetValue(detail.Select(m => m.Qty.ToString()).ToList());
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
                    // Any error from the detail procedure surfaces as an exception, which leads to
                    // the rollback in the catch. The return value of this procedure is not read.
                    cmd_vchDetail.ExecuteNonQuery();
                }

                // The commit is reached only after both procedures have run without throwing, so a
                // header never stays saved without its details.
                dbTran.Commit();
                return vchCode;
            }
            catch (Exception ex)
            {
                // The rollback undoes the header insert as well, but not the earlier GetBillCode
                // call, which ran outside this transaction.
                dbTran.Rollback();
                throw ex;
            }
            finally
            {
                // Closing in finally releases the connection after commit, after a failure return,
                // and after an exception.
                dbConn.Close();
            }

        }

        /// <summary>
        /// Returns true only if every name matches a non-deleted PType full name. It runs one query
        /// per name and stops at the first miss. An empty list returns true without querying.
        /// </summary>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {
                foreach (var fullName in commodity)
                {
                    string sql = @"SELECT PTypeID as typeId FROM PType WHERE PFullName = @fullname AND deleted=0";
                    using (DbCommand cmd_sel = this.DbInstance.GetSqlStringCommand(sql))
                    {
                        this.DbInstance.AddInParameter(cmd_sel, "@fullname", DbType.String, fullName);
                        if (this.DbInstance.ExecuteScalar(cmd_sel) == null)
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
        /// 通过用户Id获取门店Id
        /// </summary>
        /// <param name="etypeId"></param>
        /// <param name="stypeId"></param>
        /// <returns></returns>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // The catch below rethrows this same exception.
                throw new Exception("HH中没有分支机构。");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the ptype id for an exact full-name match and throws when there is none. Unlike
        /// IsProductSync, the query has no deleted filter, so rows marked deleted are matched too.
        /// </summary>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                string sql = @"select ptypeId as typeId from ptype where pfullname=@fullname";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@fullname", DbType.String, fullname);
                    object obj = this.DbInstance.ExecuteScalar(cmd);
                    if (obj != null)
                    {
                        return obj.ToString();
                    }
                    else
                    {
                        throw new Exception("未找到该产品。");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reports whether the inputn setting for a bill type is above 1. AddBill uses it to choose
        /// the header's initial state.
        /// </summary>
        public bool GetBillHasApproval(int billType)
        {
            using (DbCommand cmd_sel = this.DbInstance.GetSqlStringCommand("SELECT inputn FROM VCHTYPE WHERE Vchtype =@billType"))
            {
                this.DbInstance.AddInParameter(cmd_sel, "billType", DbType.Int32, billType);
                object value = this.DbInstance.ExecuteScalar(cmd_sel);

                // A missing row or blank value counts as 0. DBNull also counts as 0, because its
                // ToString() is empty. Numeric values above 1 give true: inputn 2 gives true,
                // while 1 or 0 give false. A non-numeric value makes Convert.ToInt32 throw.
                int state = value == null || String.IsNullOrWhiteSpace(value.ToString()) ? 0 : Convert.ToInt32(value) > 1 ? 1 : 0;

                return state > 0;
            }
        }
    }

    

    /// <summary>
    /// 用来管理提交数据后台的部分提交字段
    /// </summary>
    public class SalesToErpFieldManager: CrmDalBase
    {
        /// <summary>
        /// Takes no setup and relies on CrmDalBase for DbInstance.
        /// </summary>
        public SalesToErpFieldManager()
        {
        }

        /// <summary>
        /// Returns every column of the export field settings rows that match both the ERP product
        /// type and the CRM object type. Both enums are passed as Int32 parameters. When nothing
        /// matches, the result is an empty table, not null.
        /// </summary>
        public System.Data.DataTable SelectFieldSet(GraspProductType productType , CrmBizObjectType crmType)
        {
            System.Data.DataTable dt;
                    string strSql = "select * from CRM_ExportFieldSet where [ErpType]=@erpType and crmType=@crmType";
                    try
                    {
                        using (DbCommand dbCmd = this.DbInstance.GetSqlStringCommand(strSql))
                        {
                            this.DbInstance.AddInParameter(dbCmd, "@erpType", DbType.Int32, productType);
                            this.DbInstance.AddInParameter(dbCmd, "@crmType", DbType.Int32, crmType);
                            // Tables[0] is the only result set that the single select produces.
                            dt = this.DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                        }
                        return dt;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
        }



    }
}
