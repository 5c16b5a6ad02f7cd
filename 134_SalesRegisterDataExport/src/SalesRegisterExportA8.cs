/*
 * Copies CRM sales records into an ERP database as sales bills, using only the ERP connection for
 * every query and stored procedure. Lookup methods find trading units, stocks, operators, products
 * and departments by name or parent id. IsRightDb checks that the target has a Version row in
 * sysdata. A bill is written in steps: GetBillCode asks a procedure for a code, AddBillHead
 * inserts the header and returns its number id, and UpdateSeed and AddBillDetail read BillNumberId
 * from their arguments, so the caller must fill it first. Each bill-writing call passes the fixed
 * bill type 300.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Common.Model;
using ZalvoLio.Model;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.IErpDataChange;

namespace SalesRegisterDataExport
{
    public class SalesRegisterExportA8 : Db, IExportData
    {
        /// <summary>
        /// Built from CRMConStr in the constructor.
        /// </summary>
        Database db;
        /// <summary>
        /// Built from ErpConStr; every method in this class runs its SQL and procedures through
        /// this instance.
        /// </summary>
        Database erpdb;

        /// <summary>
        /// Both connection strings come from the Db base class; creating SqlDatabase objects here
        /// does not open a connection.
        /// </summary>
        public SalesRegisterExportA8()
        {
            db = new SqlDatabase(this.CRMConStr);
            erpdb = new SqlDatabase(this.ErpConStr);
        }

        /// <summary>
        /// 检测目标是否为A8数据库
        /// 2013-09-02
        /// </summary>
        /// <param name="ErrMsg">返回错误消息</param>
        /// <returns>
        /// 是：返回true，否：返回false
        /// </returns>
        public bool IsRightDb(out string ErrMsg)
        {
            // Stays empty whenever true is returned.
            ErrMsg = "";
            try
            {
                // ExecuteScalar yields null only when no row matches, so any Version row passes,
                // even one whose SubValue is NULL (that comes back as DBNull, not null).
                var version = erpdb.ExecuteScalar(CommandType.Text,"select SubValue from sysdata where subname='Version'");
                if (version == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed connection or a missing sysdata table, is turned
                // into false with a message instead of propagating.
                ErrMsg = "发生错误：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 判断是往来方是否已经存在ERP中
        /// </summary>
        /// <param name="fullname">往来单位名称</param>
        /// <param name="btypeId">A8往来单位编号</param>
        /// <returns>
        /// 存在：true  不存在：false
        /// </returns>
        /// <createDate>2013-09-02</createDate>
        public bool IsHaveInterunit(string fullname, out string btypeId)
        {
            try
            {
                // Matches the full name exactly and skips rows flagged deleted; if several match,
                // ExecuteScalar returns the TypeId of the first row.
                string strSql = "select TypeId from btype where fullname=@fullname and deleted=0";
                using (DbCommand command = erpdb.GetSqlStringCommand(strSql))
                {
                    erpdb.AddInParameter(command, "@fullname", DbType.String, fullname);
                    var obj = erpdb.ExecuteScalar(command);

                    if (obj != null)
                    {
                        btypeId = obj.ToString();
                        return true;
                    }
                    // The out value is an empty string, never null, when the unit is not found.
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
        /// 获取当前仓库信息
        /// </summary>
        /// <param name="parentId">父ID</param>
        /// <returns>仓库列表</returns>
        /// <createDate>2013-09-12</createDate>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // A null or empty parent id falls back to the fixed id "00000".
                if (string.IsNullOrEmpty(parentId))
                    parentId = "00000";

                // Returns only direct children of parId, not deeper levels.
                string strSql = "select * from stock where parId=@parId and deleted=0";

                List<StockInfo> stockList = new List<StockInfo>();
                DataTable dt;
                using (DbCommand command = erpdb.GetSqlStringCommand(strSql))
                {
                    erpdb.AddInParameter(command, "@parId", DbType.String, parentId);
                    dt = erpdb.ExecuteDataSet(command).Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        stockList.Add(new StockInfo(row));
                    }
                }
                // TotalCount is just the number of rows returned here, equal to List.Count.
                return new ListAndTotalCount<StockInfo>() { TotalCount = dt.Rows.Count, List = stockList };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取当前操作员信息
        /// </summary>
        /// <param name="parentId">父ID</param>
        /// <returns>操作员列表</returns>
        /// <createDate>2013-09-12</createDate>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {
            try
            {
                // The fallback id here is "00001", unlike the "00000" used for stocks.
                if (string.IsNullOrEmpty(parentId))
                    parentId = "00001";

                string strSql = "select * from employee where parId=@parId and deleted=0";

                List<ERPOperatorInfo> operatorList = new List<ERPOperatorInfo>();
                DataTable dt;
                using (DbCommand command = erpdb.GetSqlStringCommand(strSql))
                {
                    erpdb.AddInParameter(command, "@parId", DbType.String, parentId);
                    dt = erpdb.ExecuteDataSet(command).Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        operatorList.Add(new ERPOperatorInfo(row));
                    }
                }
                return new ListAndTotalCount<ERPOperatorInfo>() { TotalCount = dt.Rows.Count, List = operatorList };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取单据编码
        /// </summary>
        /// <returns>单据编码</returns>
        /// <createDate>2013-09-10</createDate>
        public string GetBillCode()
        {
            try
            {
                string returnCode;

                // The procedure writes the new code into the @Bcode output parameter; the other
                // inputs come from today's date plus the fixed flag "XD" and stype "00001".
                using (DbCommand command = erpdb.GetStoredProcCommand("Gp_GetBillCode"))
                {
                    erpdb.AddInParameter(command, "@Btype", DbType.Int16, 300);
                    // Month and day are passed without zero padding, for example 5 March gives
                    // @Month 3 and @Day 5, while @BillDate below becomes "yyyy-MM-dd".
                    erpdb.AddInParameter(command, "@Month", DbType.String, DateTime.Now.Month);
                    erpdb.AddInParameter(command, "@Day", DbType.String, DateTime.Now.Day);
                    erpdb.AddInParameter(command, "@BillFlag", DbType.String,"XD");
                    erpdb.AddInParameter(command, "@BillDate", DbType.String,DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(command, "@StypeId", DbType.String, "00001");
                    // Output buffer of 500 characters; a longer code from the procedure would not
                    // fit.
                    erpdb.AddOutParameter(command, "@Bcode", DbType.String, 500);

                    erpdb.ExecuteNonQuery(command);
                    // Read only after ExecuteNonQuery, because output values are filled when the
                    // call completes.
                    returnCode = command.Parameters["@Bcode"].Value.ToString();
                }
                return returnCode;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 创建销售单单据头
        /// </summary>
        /// <param name="bill">单据头信息</param>
        /// <returns>单据NumberId</returns>
        /// <createDate>2013-09-10</createDate>
        public int AddBillHead(SalesRegisterBillHead bill)
        {
            try
            {
                int returnCode;
                // Only the ids, code and totals come from the bill; every other argument is a
                // fixed default, and the bill date is always today, whatever the bill holds.
                using (DbCommand command = erpdb.GetStoredProcCommand("Gp_InsertOrderIndex"))
                {
                    erpdb.AddInParameter(command, "@BtypeId", DbType.String, bill.BtypeId);
                    erpdb.AddInParameter(command, "@EtypeId", DbType.String, bill.EtypeId);
                    erpdb.AddInParameter(command, "@KtypeId", DbType.String, bill.KtypeId);
                    erpdb.AddInParameter(command, "@BillDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(command, "@BillCode", DbType.String, bill.BillCode);
                    erpdb.AddInParameter(command, "@BillType", DbType.Int16, 300);
                    erpdb.AddInParameter(command, "@TotalMoney", DbType.Decimal, bill.TotalMoney);
                    erpdb.AddInParameter(command, "@TotalQty", DbType.Decimal, bill.TotalQty);
                    erpdb.AddInParameter(command, "@Period", DbType.Int32, 1);
                    erpdb.AddInParameter(command, "@Checked", DbType.Boolean, false);
                    erpdb.AddInParameter(command, "@RedWord", DbType.Boolean, false);
                    erpdb.AddInParameter(command, "@Explain", DbType.String, "");
                    erpdb.AddInParameter(command, "@ReachDate", DbType.Date, DateTime.Now);
                    erpdb.AddInParameter(command, "@Comment", DbType.String, "CRM交易记录导入");
                    // The operator id is reused as @Checke and @dealbtypeid.
                    erpdb.AddInParameter(command, "@Checke", DbType.String, bill.EtypeId);
                    erpdb.AddInParameter(command, "@Tax", DbType.Decimal, 0);
                    erpdb.AddInParameter(command, "@BillStatus", DbType.Int32, 0);
                    erpdb.AddInParameter(command, "@etypeid2", DbType.String, "");
                    erpdb.AddInParameter(command, "@WayMode", DbType.String, "");
                    erpdb.AddInParameter(command, "@WayBillCode", DbType.String, "");
                    erpdb.AddInParameter(command, "@GoodsNumber", DbType.String, "");
                    erpdb.AddInParameter(command, "@PackWay", DbType.String, "");
                    erpdb.AddInParameter(command, "@TEL", DbType.String, "");
                    erpdb.AddInParameter(command, "@DtypeId", DbType.String, bill.DtypeId);
                    erpdb.AddInParameter(command, "@STypeID", DbType.String, bill.StypeId);
                    erpdb.AddInParameter(command, "@CustomerTotal", DbType.Decimal, 0);
                    // @NTotalMoney repeats TotalMoney, in line with @Rate 1 below.
                    erpdb.AddInParameter(command, "@NTotalMoney", DbType.Decimal, bill.TotalMoney);
                    erpdb.AddInParameter(command, "@CId", DbType.Int32, 1);
                    erpdb.AddInParameter(command, "@Rate", DbType.Decimal, 1);
                    erpdb.AddInParameter(command, "@BillProperty", DbType.Int32, -1);
                    erpdb.AddInParameter(command, "@dealbtypeid", DbType.String, bill.EtypeId);
                    // Captures the procedure's RETURN value, which this method hands back as the
                    // header's number id.
                    erpdb.AddParameter(command, "@ReturnCode", DbType.Int32, ParameterDirection.ReturnValue, String.Empty, DataRowVersion.Original, null);

                    erpdb.ExecuteNonQuery(command);
                    // The header is inserted on its own, so it remains in place even if
                    // AddBillDetail later fails.
                    returnCode = Convert.ToInt32(erpdb.GetParameterValue(command, "@ReturnCode"));
                }
                return returnCode;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 更新单据种子
        /// </summary>
        /// <param name="bill">单据信息</param>
        /// <returns>无</returns>
        /// <createDate>2013-09-10</createDate>
        public void UpdateSeed(SalesRegisterBillHead bill)
        {
            try
            {
                // Sends the same bill type 300 and the code from the bill, so the code stored with
                // the seed matches the one GetBillCode produced and AddBillHead inserted.
                using (DbCommand command = erpdb.GetStoredProcCommand("GP_SaveBillCode_Seed"))
                {
                    // BillNumberId must already hold the id returned by AddBillHead.
                    erpdb.AddInParameter(command, "@intBillNumberID", DbType.String, bill.BillNumberId);
                    erpdb.AddInParameter(command, "@dBillDate", DbType.String, DateTime.Now.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(command, "@intBillType", DbType.Int32, 300);
                    erpdb.AddInParameter(command, "@strBillCode", DbType.String, bill.BillCode);

                    erpdb.ExecuteNonQuery(command);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 创建单据明细
        /// </summary>
        /// <param name="detail">单据明细信息列表</param>
        /// <param name="ktypeId">仓库编号</param>
        /// <param name="stypeId">部门编号</param>
        /// <param name="etypeId">操作员编号</param>
        /// <returns>无</returns>
        /// <createDate>2013-09-10</createDate>
        public void AddBillDetail(List<SalesRegisterBillDetail> detail, string ktypeId, string stypeId, string etypeId="")
        {
            // Opens a dedicated connection and starts a transaction; Commit is reached only after
            // the procedure call returns without error.
            using (DbConnection conn = erpdb.CreateConnection())
            {
                conn.Open();
                DbTransaction transaction = conn.BeginTransaction();

                try
                {
                    #region 构建单据明细datatable
                    // Rows are filled by position: each assignment below advances i, so the k-th
                    // value lands in the k-th name here. All 49 names have a matching assignment,
                    // and adding, removing or reordering a name without changing the assignments
                    // shifts every later value.
                    string[] strColumn = {
                                      "chvPTypeID","numQty","numPrice","numTotal","chvComment",
                                      "intOrderID","intIsUnitTow","numReachQty","numDiscount","numDiscountPrice",
                                      "numTaxPrice","numTaxTotal","numSaleTotal","numTax","ktypeid",
		                              "STypeID","FromBillNumberID","FromBillID","requestbillnumberid","requestbillid",
		                              "askbillnumberid","askbillid","TaxMoney","NSalePrice","NSaleTotal",
		                              "NDiscountPrice","NTotal","NTaxPrice","NTaxTotal","NTaxMoney",
		                              "UnitId","NUnitId","NQty","UnitRate","NUnitMsg",
		                              "MUnitId","MQty","MUnitRate","MUnitMsg","MSalePrice",
		                              "MDiscountPrice","MTaxPrice","CurMSalePrice","CurMDiscountPrice","CurMTaxPrice",
		                              "ItemId","IsCombined","goodsnumber","CargoID"
                                  };
                    // Columns are added without a type, so each one is a string column and numbers
                    // are stored as their text.
                    DataTable dt = new DataTable();
                    int i = 0;
                    for (; i < strColumn.Length; i++)
                    {
                        dt.Columns.Add(strColumn[i]);
                    }
                    // Adds one row per item; with an empty list no rows are added, and the
                    // detail[0] read below then throws, which leads to rollback and the generic
                    // error.
                    foreach (SalesRegisterBillDetail item in detail)
                    {
                        DataRow drTmp = dt.NewRow();
                        i = 0;
                        // For an item with Qty 2, Price 10, Total 20 and Sum 20, the first four
                        // columns get the product id, 2, 10 and 20.
                        drTmp[strColumn[i++]] = item.PtypeId;
                        drTmp[strColumn[i++]] = item.Qty;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Total;
                        // Empty comment, order id -1 and zero unit flag and reached quantity.
                        drTmp[strColumn[i++]] = "";
                        drTmp[strColumn[i++]] = -1;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        // The discount is fixed at 1 and the discount and tax prices equal Price,
                        // so in the example numDiscountPrice and numTaxPrice are 10 and both
                        // totals take Sum, 20.
                        drTmp[strColumn[i++]] = 1;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Sum;
                        drTmp[strColumn[i++]] = item.Sum;
                        drTmp[strColumn[i++]] = 0;
                        // Stock and department ids come from the arguments and are the same for
                        // every row.
                        drTmp[strColumn[i++]] = ktypeId;
                        drTmp[strColumn[i++]] = stypeId;
                        // All source, request and ask bill links are zero, so no row points to
                        // another bill.
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        // The N-columns mirror the plain ones: prices take Price and totals take
                        // Sum, giving 10 and 20 in the example, with zero tax money.
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Sum;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Sum;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Sum;
                        drTmp[strColumn[i++]] = 0;
                        // Unit id 1 with zero secondary unit, quantity and rate.
                        drTmp[strColumn[i++]] = 1;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = null;
                        // The main unit gets id 1, the item's quantity and rate 1, and all six M
                        // and CurM prices below take Price.
                        drTmp[strColumn[i++]] = 1;
                        drTmp[strColumn[i++]] = item.Qty;
                        drTmp[strColumn[i++]] = 1;
                        drTmp[strColumn[i++]] = null;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Price;
                        drTmp[strColumn[i++]] = item.Price;
                        // Item id and combined flag are zero, goods number empty and cargo id
                        // fixed at 1.
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = 0;
                        drTmp[strColumn[i++]] = "";
                        drTmp[strColumn[i++]] = 1;
                        dt.Rows.Add(drTmp);
                    }
                    #endregion

                    // The DataTable is passed as @tb through a generic parameter, since
                    // AddInParameter only takes a DbType.
                    using (DbCommand command = erpdb.GetStoredProcCommand("Gp_UpdateOrderBillDT"))
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = "@tb";
                        param.Value = dt;
                        command.Parameters.Add(param);
                        erpdb.AddInParameter(command, "@intFlag", DbType.Int32, 0);
                        // The bill number id comes from the first item only, so every item in the
                        // list must belong to the same bill.
                        erpdb.AddInParameter(command, "@billNumberId", DbType.Int32, detail[0].BillNumberId);
                        erpdb.AddInParameter(command, "@billType", DbType.Int32, 300);
                        erpdb.ExecuteNonQuery(command);
                    }
                    transaction.Commit();
                }
                catch
                {
                    // Any failure, including one while building the table, is rolled back, and the
                    // original exception is replaced by a fixed message without its details.
                    transaction.Rollback();
                    throw new Exception("创建明细单据失败,请确认后重试。");
                }
                finally
                {
                    // Closes the connection here as well as through the using block, so an open
                    // connection is not left behind on either path.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 实现接口方法，检查物料是否存在于目标实体数据源
        /// </summary>
        /// <param name="commodity">物料列表</param>
        /// <returns>全部存在返回true，否则返回false</returns>
        /// <createDate>2013-9-17</createDate>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {
                // Runs one query per name and stops at the first name that has no undeleted
                // product; an empty list returns true.
                foreach (string item in commodity)
                {
                    string strSql = "SELECT TypeID FROM PType WHERE FullName = @fullname AND deleted=0";
                    using (DbCommand command = erpdb.GetSqlStringCommand(strSql))
                    {
                        erpdb.AddInParameter(command, "@fullname", DbType.String, item);
                        object obj = erpdb.ExecuteScalar(command);

                        if (obj == null)
                            return false;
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
        /// 获取/设置实体部门的部门id
        /// </summary>
        /// <param name="etypeId">操作员id</param>
        /// <param name="stypeId">操作员职务id</param>
        /// <returns>操作员部门id</returns>
        /// <createDate>2013-09-18</createDate>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // Links employee to department by matching the department name to fullname, not by
                // id; if several rows match, only the first is used.
                string strSql = "select a.stypeId,b.typeId as dtypeId from employee a join department b on a.department=b.fullname WHERE a.typeId =@typeId";
                using (DbCommand command = erpdb.GetSqlStringCommand(strSql))
                {
                    erpdb.AddInParameter(command, "@typeId", DbType.String, etypeId);
                    DataSet ds = erpdb.ExecuteDataSet(command);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        stypeId = ds.Tables[0].Rows[0]["stypeId"].ToString();
                        return ds.Tables[0].Rows[0]["dtypeId"].ToString(); ;
                    }

                    // Thrown inside the try, so the catch below passes it on unchanged; stypeId is
                    // set only when a row is found.
                    throw new System.Exception("未找到该部门。");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取/设置物料的typeId
        /// </summary>
        /// <param name="fullname">物料名称</param>
        /// <returns>物料id</returns>
        /// <createDate>2013-09-18</createDate>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // Unlike IsProductSync, this query does not filter on deleted, so a deleted
                // product with the same name can be returned.
                string strSql = "select typeId from ptype where fullname=@fullname";
                using (DbCommand command = erpdb.GetSqlStringCommand(strSql))
                {
                    erpdb.AddInParameter(command, "@fullname", DbType.String, fullname);
                    object val = erpdb.ExecuteScalar(command);
                    // A row whose typeId is NULL comes back as DBNull, which passes this check and
                    // returns an empty string.
                    if (val != null)
                    {
                        return val.ToString();
                    }
                    throw new System.Exception("未找到该产品。");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
