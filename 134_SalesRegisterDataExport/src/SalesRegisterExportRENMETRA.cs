/*
 * Reads lookup data from the ERP database and writes sales orders into it. It uses two Enterprise
 * Library Database objects built from the base class's connection strings, and all queries and
 * writes here go through erpdb. IsRightDb checks the schema and sets IsRenmetraNet, which then
 * selects the stored procedure AddBillHead calls. The lookup methods turn names into ERP type ids.
 * GetBillCode reads and advances a numbering seed, and AddBillDetail inserts order lines in one
 * transaction. Voucher type 151 is passed consistently by the numbering call, the header insert
 * and the detail rows.
 */
using System.Collections.Generic;
using ZalvoLio.Frame.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.SqlClient;
using System;
using System.Data.Common;
using ZalvoLio.Model;
using System.Text;
using ZalvoLio.Common.Model;
using System.Linq;
using ZalvoLio.Frame.IErpDataChange;

namespace SalesRegisterDataExport
{
    /// <summary>
    /// 销售订单
    /// </summary>
    public class SalesRegisterExportRENMETRA : Db, IExportData
    {
         #region 私有变量

        /// <summary>
        /// db is built from the CRM connection string and erpdb from the ERP one; only erpdb is
        /// queried in this class.
        /// </summary>
        private Database db;
        private Database erpdb;

        #endregion

        #region 构造函数

        public SalesRegisterExportRENMETRA()
        {
            // The base Db constructor has already run at this point, so CRMConStr and ErpConStr
            // are already filled from setup.config.
            this.db = new SqlDatabase(this.CRMConStr);
            this.erpdb = new SqlDatabase(this.ErpConStr);
        }

        #endregion

        public bool IsRenmetraNet { get; set; }

        /// <summary>
        /// 检查是否为正确的数据库。
        /// </summary>
        /// <returns></returns>
        public bool IsRightDb(out string ErrMsg)
        {
            ErrMsg = "";
            try
            {
                // A missing 'versionno' row makes ExecuteScalar return null, which is reported as
                // a connection to the wrong database rather than thrown.
                object version = erpdb.ExecuteScalar(CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");
                if (version == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }

                // ExecuteScalar returns the first column of the first row. If no 'version4' row
                // exists, ToString on null throws and the catch reports the failure with IsRenmetraNet
                // unchanged.
                version = erpdb.ExecuteScalar(CommandType.Text, "select * from T_GBL_SysdataCW where subname='version4'");
                // IsRenmetraNet decides which header-saving routine AddBillHead uses, so IsRightDb
                // must run before any bill is added.
                if (version.ToString() == "NET")
                {
                    IsRenmetraNet = true;
                }
                else
                {
                    IsRenmetraNet = false;
                }

                // Reaching this point means both version rows were readable; the flag now reflects
                // whether 'version4' equals "NET".
                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = "发生错误：" + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// 通过客户名称判断CMSQ ERP中是否已经存在客户，如果存在返回对应的btypeId.
        /// </summary>
        /// <param name="fullname">客户名称</param>
        /// <param name="btypeId">返回的单位ID</param>
        /// <returns></returns>
        public bool IsHaveInterunit(string fullname, out string btypeId)
        {
            StringBuilder strSql;
            try
            {
                strSql = new StringBuilder();
                // Soft-deleted units are excluded. If several live units share a full name,
                // ExecuteScalar returns the typeId from the first row only.
                strSql.Append(@"select typeId from btype where fullname=@fullname and deleted=0");
                using (DbCommand command = erpdb.GetSqlStringCommand(strSql.ToString()))
                {
                    erpdb.AddInParameter(command, "@fullname", DbType.String, fullname);

                    object obj = erpdb.ExecuteScalar(command);
                    if (obj != null)
                    {
                        btypeId = obj.ToString();
                        return true;
                    }

                    // The out parameter is set to an empty string on a miss, so callers should
                    // test the bool result rather than the id.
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
        /// 获取仓库列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // A null or empty parent falls back to the fixed parent id "00000".
                if (string.IsNullOrEmpty(parentId))
                    parentId = "00000";

                // Only the direct children of the given parent are returned, one level of the tree
                // per call, and soft-deleted stocks are excluded.
                string strSql = @"select parId,typeId,sonNum,usercode,fullname from stock where parId=@parId and deleted=0";

                List<StockInfo> lstInfo = new List<StockInfo>();
                DataTable dt;
                using (DbCommand comm = erpdb.GetSqlStringCommand(strSql))
                {
                    erpdb.AddInParameter(comm, "@parId", DbType.String, parentId);

                    dt = erpdb.ExecuteDataSet(comm).Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        lstInfo.Add(new StockInfo(row));
                    }
                }

                // TotalCount is just the number of rows returned, since the query has no paging.
                return new ListAndTotalCount<StockInfo>()
                {
                    TotalCount = dt.Rows.Count,
                    List = lstInfo
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取操作员列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {
            try
            {
                // This follows the same pattern as GetCurrentStockList: null or empty falls back
                // to "00000", one level is returned, and deleted rows are skipped.
                if (string.IsNullOrEmpty(parentId))
                    parentId = "00000";

                string strSql = @"select parId,typeId,fullname,sonnum,usercode from employee where parId=@parId and deleted=0";


                List<ERPOperatorInfo> lstInfo = new List<ERPOperatorInfo>();
                DataTable dt;
                using (DbCommand comm = erpdb.GetSqlStringCommand(strSql))
                {
                    erpdb.AddInParameter(comm, "@parId", DbType.String, parentId);

                    dt = erpdb.ExecuteDataSet(comm).Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        lstInfo.Add(new ERPOperatorInfo(row));
                    }
                }

                return new ListAndTotalCount<ERPOperatorInfo>()
                {
                    TotalCount = dt.Rows.Count,
                    List = lstInfo
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <returns></returns>
        public string GetBillCode()
        {
            string billCode;

            try
            {
                // The procedure is executed twice on the same command. @nWork 2 reads the current
                // seed into @szNumber, and @nWork 3 then writes it back.
                using (DbCommand comm = erpdb.GetStoredProcCommand("p_jxc_GetVchNumber"))
                {
                    erpdb.AddInParameter(comm, "@nWork", DbType.Int16, 2);
                    erpdb.AddInParameter(comm, "@nVchtype", DbType.Decimal, 151);
                    erpdb.AddInParameter(comm, "@szDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(comm, "@szNumberin", DbType.String, "");
                    erpdb.AddOutParameter(comm, "@szNumber", DbType.String, 50);

                    erpdb.ExecuteNonQuery(comm);

                    // The code is "SD-", today's date as yyyy-MM-dd, "-", and the seed plus one
                    // padded to five digits. For example, a seed of 41 gives a suffix of 00042. A
                    // seed of 99999 gives 100000, which is six digits because the padding sets
                    // only a minimum width. A DBNull seed makes Convert.ToInt32 throw.
                    billCode = "SD-" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-" +
                        (Convert.ToInt32(comm.Parameters["@szNumber"].Value) + 1).ToString("00000");

                    //保存单据编号种子
                    comm.Parameters["@nWork"].Value = 3;
                    erpdb.ExecuteNonQuery(comm);
                }

                return billCode;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 导入销售订单
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public int AddBillHead(SalesRegisterBillHead bill)
        {
            try
            {
                //根据ERP系统版本类型导入数据
                if (IsRenmetraNet)
                {
                    return AddBillHead_v11(bill);
                }
                else
                {
                    return AddBillHead_net_v12(bill);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 导入销售订单,针对普通版
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public int AddBillHead_v11(SalesRegisterBillHead bill)
        {
            try
            {
                // Only the customer, employee, stock, bill code and total come from the bill. The
                // date is always today and the remaining parameters are fixed literals. VchType
                // 151 matches the type used for numbering and for the detail rows.
                using (DbCommand comm = erpdb.GetStoredProcCommand("p_jxc_insertDlyNdxOrder"))
                {
                    erpdb.AddInParameter(comm, "@Date", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(comm, "@Number", DbType.String, bill.BillCode);
                    erpdb.AddInParameter(comm, "@VchType", DbType.Int32, 151);
                    erpdb.AddInParameter(comm, "@Summary", DbType.String, "CRM交易记录导入");
                    erpdb.AddInParameter(comm, "@Comment", DbType.String, "0");
                    erpdb.AddInParameter(comm, "@btypeid", DbType.String, bill.BtypeId);
                    erpdb.AddInParameter(comm, "@etypeid", DbType.String, bill.EtypeId);
                    erpdb.AddInParameter(comm, "@ktypeid", DbType.String, bill.KtypeId);
                    erpdb.AddInParameter(comm, "@ktypeid2", DbType.String, "");
                    erpdb.AddInParameter(comm, "@ifcheck", DbType.String, "");
                    erpdb.AddInParameter(comm, "@checke", DbType.String, "");
                    erpdb.AddInParameter(comm, "@Period", DbType.Int16, 0);
                    erpdb.AddInParameter(comm, "@accounte", DbType.String, "");
                    erpdb.AddInParameter(comm, "@inputno", DbType.String, "00001");
                    erpdb.AddInParameter(comm, "@draft", DbType.Int32, 2);
                    erpdb.AddInParameter(comm, "@redword", DbType.String, "F");
                    erpdb.AddInParameter(comm, "@attach", DbType.Int32, 0);
                    erpdb.AddInParameter(comm, "@BillType", DbType.Int32, 0);
                    erpdb.AddInParameter(comm, "@GatheringDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(comm, "@ProjectId", DbType.String, "00002");
                    erpdb.AddInParameter(comm, "@Custom1", DbType.String, "");
                    erpdb.AddInParameter(comm, "@Custom2", DbType.String, "");
                    erpdb.AddInParameter(comm, "@Custom3", DbType.String, "");
                    erpdb.AddInParameter(comm, "@Custom4", DbType.String, "");
                    erpdb.AddInParameter(comm, "@Custom5", DbType.String, "");
                    erpdb.AddInParameter(comm, "@ETypeID2", DbType.String, "");
                    erpdb.AddInParameter(comm, "@dTotal", DbType.Decimal, bill.TotalMoney);
                    erpdb.AddInParameter(comm, "@szTemp1", DbType.String, "");
                    erpdb.AddInParameter(comm, "@szTemp2", DbType.String, "");
                    erpdb.AddInParameter(comm, "@UserDefined01", DbType.String, "");
                    erpdb.AddInParameter(comm, "@UserDefined02", DbType.String, "");
                    erpdb.AddInParameter(comm, "@UserDefined03", DbType.String, "");
                    erpdb.AddInParameter(comm, "@AuditLeveal", DbType.Int32, 0);
                    // The procedure's RETURN value is read from this parameter after execution and
                    // is the method's result.
                    erpdb.AddParameter(comm, "@Return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    erpdb.ExecuteNonQuery(comm);

                    return Convert.ToInt32(erpdb.GetParameterValue(comm, "@Return"));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public int AddBillHead_net_v12(SalesRegisterBillHead bill)
        {
            try
            {
                // Saves in mode 'N' with voucher code 0 through the P_Bill_Save_SaleOrder
                // procedure instead of the p_jxc_insertDlyNdxOrder path.
                using (DbCommand comm = erpdb.GetStoredProcCommand("P_Bill_Save_SaleOrder"))
                {
                    erpdb.AddInParameter(comm, "@cMode", DbType.String, 'N');
                    erpdb.AddInParameter(comm, "@nVchcode", DbType.String, 0);
                    erpdb.AddInParameter(comm, "@NdxXML", DbType.String);
                    erpdb.AddInParameter(comm, "@DlyXML", DbType.String);
                    erpdb.AddOutParameter(comm, "@ErrorMessage", DbType.String, 50);
                    erpdb.AddParameter(comm, "@Return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    erpdb.ExecuteNonQuery(comm);

                    var errorMsg = erpdb.GetParameterValue(comm, "@ErrorMessage").ToString();
                    var ret = Convert.ToInt32(erpdb.GetParameterValue(comm, "@Return"));

                    return 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        public void UpdateSeed(SalesRegisterBillHead bill)
        {

        }

        /// <summary>
        /// 插入销售订单明细表
        /// </summary>
        /// <param name="detail"></param>
        public void AddBillDetail(List<SalesRegisterBillDetail> detail,string ktypeId, string btypeId, string eTypeId = "")
        {

            // The method opens its own connection and transaction so that all lines of one call
            // are committed together or not at all.
            var con = erpdb.CreateConnection();
            con.Open();
            var tran = con.BeginTransaction();
            
            try
            {
                // An empty list inserts nothing and still commits an empty transaction.
                foreach (var d in detail)
                {
                    // Most columns are fixed literals. @price fills price, discountprice,
                    // costprice and taxprice. @sum fills costtotal, total, taxtotal, tax_total,
                    // tax and discounttotal. For example, Qty 3, Price 10, Sum 30 writes 10 into
                    // every price column and 30 into every total column. Sum is taken as given and
                    // is not computed from Qty times Price.
                    var sql = "insert into [dbo].[bakdlyorder] (  [vchcode],      [atypeid],      [btypeid],      [etypeid],      [ktypeid],   [ktypeid2],     [ptypeid],      [qty],          [discount],     [discountprice],   [costtotal],    [costprice],    [blockno],      [goodsno],      [price],   [total],        [prodate],      [taxprice],     [taxtotal],     [comment],   [date],         [usedtype],     [period],       [tax_total],    [tax],   [discounttotal],[costmode],     [vchtype],      [redword],      [debittotal],   [lendtotal],    [unit],         [projectid],   [custom1],      [custom2],      [custom3],      [custom4],      [custom5],   [etypeid2],     [toqty],        [groupid],      [UserDefined01],[UserDefined02],   [FreeDom01],    [FreeDom02],    [FreeDom03],    [FreeDom04],    [FreeDom05],   [FreeDom06],    [FreeDom07],    [FreeDom08],    [FreeDom09],    [FreeDom10],   [QtyOther] ) values (     " +
                               "@vchcode,     '0000100001',   @btypeid,   @etypeid,   @ktypeid,   '',  @ptypeid,     @qty,           1,      @price,     @sum,     @price,   '',     0,       @price,     @sum,       '',     @price,      @sum,    '',   @date,      '1',    0,        @sum,     @sum,     @sum, 0,      151,     'F',     0,     0,     1,        '00001',   '',   '',   '',   '',   '1',   '',    0,         0,      '', '',   '', '', '', '', '',   '', '', '', '', '',     0 )";

                    using (var command = erpdb.GetSqlStringCommand(sql))
                    {
                        // vchcode ties each line to its order header through the line's
                        // BillNumberId. The header, customer, stock and employee ids are the same
                        // for every line in one call.
                        erpdb.AddInParameter(command, "@vchcode", DbType.Int32, d.BillNumberId);
                        erpdb.AddInParameter(command, "@btypeid", DbType.String, btypeId ?? "");
                        erpdb.AddInParameter(command, "@etypeid", DbType.String, eTypeId ?? "");
                        erpdb.AddInParameter(command, "@ktypeid", DbType.String, ktypeId ?? "");
                        erpdb.AddInParameter(command, "@ptypeid", DbType.String, d.PtypeId ?? "");
                        erpdb.AddInParameter(command, "@qty", DbType.Decimal, d.Qty);
                        erpdb.AddInParameter(command, "@price", DbType.Decimal, d.Price);
                        erpdb.AddInParameter(command, "@sum", DbType.Decimal, d.Sum);
                        erpdb.AddInParameter(command, "@date", DbType.String, DateTime.Now.ToString("yyyy-MM-dd"));

                        // A line without a PtypeId is skipped silently while the other lines are
                        // still inserted.
                        if (!string.IsNullOrEmpty(d.PtypeId))
                        {
                            erpdb.ExecuteNonQuery(command, tran);
                        }
                    }
                }
                // The commit is reached only if every line with a product id inserted without
                // error.
                tran.Commit();
            }
            catch
            {
                // Any failure undoes all lines already inserted in this call. The original
                // exception is replaced by a generic message, so its details do not reach the
                // caller.
                tran.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally { con.Close(); }
        }

        /// <summary>
        /// 判断产品是否已同步到ERP
        /// </summary>
        /// <param name="commodity"></param>
        /// <returns></returns>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {
                // Each name is checked with a separate query. The loop stops at the first name
                // with no live PType row and returns false, and an empty list returns true.
                foreach (var sku in commodity)
                {
                    string sql = "SELECT typeId FROM PType WHERE FullName = @fullname AND deleted=0";
                    using (var command = erpdb.GetSqlStringCommand(sql))
                    {
                        erpdb.AddInParameter(command, "@fullname", DbType.String, sku);
                        var obj = erpdb.ExecuteScalar(command);
                        if (obj == null)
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
        /// 根据员工Id获取部门ID
        /// </summary>
        /// <param name="etypeId"></param>
        /// <returns></returns>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // The employee is joined to the department by matching the employee's department
                // text against the department's fullname. The department's typeId is returned. If
                // several departments share that name, only the first row is used.
                string strSql = "select a.STypeID as stypeId,b.typeId as dtypeId from employee a join department b on a.department=b.fullname WHERE a.typeId =@typeId";
                using (DbCommand comm = erpdb.GetSqlStringCommand(strSql))
                {
                    erpdb.AddInParameter(comm, "@typeId", DbType.String, etypeId);

                    DataSet ds = erpdb.ExecuteDataSet(comm);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // stypeId comes back as the employee's branch id (STypeID), read from the
                        // employee row.
                        stypeId = ds.Tables[0].Rows[0]["stypeId"].ToString();
                        return ds.Tables[0].Rows[0]["dtypeId"].ToString();
                    }
                    else
                        throw new Exception("未找到该部门。");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 根据产品名获取CMSQ产品ID
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // Unlike IsProductSync, this query has no deleted filter, so a soft-deleted
                // product with the same name can still supply the id. A missing name throws rather
                // than returning empty.
                string strSql = "select typeId from ptype where fullname=@fullname";
                using (DbCommand comm = erpdb.GetSqlStringCommand(strSql))
                {
                    erpdb.AddInParameter(comm, "@fullname", DbType.String, fullname);
                    object obj = erpdb.ExecuteScalar(comm);
                    if (obj != null)
                        return obj.ToString();
                    else
                        throw new Exception("未找到该产品。");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
