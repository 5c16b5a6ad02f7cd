/*
 * Moves sales register data from CRM into an ERP database. The constructor builds Enterprise
 * Library handles from two inherited connection strings, and every method here runs its SQL or
 * stored procedures through the ERP handle. Callers can first check the database with IsRightDb.
 * They then resolve partner, employee, warehouse, department and product ids with the lookup
 * methods, take a bill code from GetBillCode, and write the bill with AddBillHead, UpdateSeed and
 * AddBillDetail. AddBillHead returns the new bill id. UpdateSeed and AddBillDetail do not take
 * that id as an argument and read BillNumberId from the objects passed in instead. Every bill
 * procedure call passes bill type 300.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.IErpDataChange;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;

namespace SalesRegisterDataExport
{
    /// <summary>
    /// 销售登记单数据-ERP 的实现类
    /// </summary>
    public class SalesRegisterExportV3 : Db, IExportData
    {
        /// <summary>
        /// erpdb is the handle used by all queries in this class; db is built from the CRM
        /// connection string.
        /// </summary>
        Database db, erpdb;
        public SalesRegisterExportV3()
        {
            // CRMConStr and ErpConStr come from the Db base class; no connection is opened until a
            // method runs a command.
            db = new SqlDatabase(CRMConStr);
            erpdb = new SqlDatabase(ErpConStr);
        }

        #region IExportData 成员
        /// <summary>
        /// 是否是正确的数据库
        /// </summary>
        /// <returns></returns>
        public bool IsRightDb(out string ErrMsg)
        {
            ErrMsg = "";
            try
            {
                // Only the presence of a row counts: ExecuteScalar returns null when sysdata has
                // no Version row, but a row whose SubValue is NULL comes back as DBNull.Value and
                // passes.
                object version = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where subname='Version'");
                if (version == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的V3数据库!";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // Any failure, such as an unreachable server or a database without a sysdata
                // table, is reported through ErrMsg and false rather than thrown.
                ErrMsg = "发生错误：" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// 是否是关联单位
        /// </summary>
        /// <param name="fullname">往来单位的名称</param>
        /// <param name="btypeId">单位Id</param>
        /// <returns>是否存在该单位</returns>
        public bool IsHaveInterunit(string fullname, out string btypeId)
        {
            try
            {
                // Soft-deleted partners (deleted<>0) are ignored; if several live rows share the
                // name, ExecuteScalar yields the TypeId of the first one returned.
                string sql = "select TypeId from btype where fullname=@fullname and deleted=0";
                using (DbCommand cmd = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(cmd, "@fullname", DbType.String, fullname);
                    object id = erpdb.ExecuteScalar(cmd);
                    if (id != null)
                    {
                        btypeId = id.ToString();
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
        /// <param name="parentId">父级仓库Id</param>
        /// <returns>仓库列表</returns>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // A null or empty parentId falls back to the parent id "00000", so the caller gets
                // the children of that id.
                if (String.IsNullOrEmpty(parentId))
                {
                    parentId = "00000";
                }
                string sql = "select * from stock where parId=@parId and deleted=0";
                List<StockInfo> stocklist = new List<StockInfo>();
                DataTable dt;
                using (DbCommand cmd = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(cmd, "@parId", DbType.String, parentId);
                    // ExecuteDataSet loads the whole result, and Tables[0] is the single result
                    // set of the select; each row is handed to the StockInfo constructor.
                    dt = erpdb.ExecuteDataSet(cmd).Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        stocklist.Add(new StockInfo(dr));
                    }
                }
                ListAndTotalCount<StockInfo> result = new ListAndTotalCount<StockInfo>();
                // TotalCount is just the number of rows read, so it always equals List.Count;
                // there is no paging here.
                result.TotalCount = dt.Rows.Count;
                result.List = stocklist;
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取员工列表
        /// </summary>
        /// <param name="parentId">部门id</param>
        /// <returns>员工列表</returns>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {
            try
            {
                // The fallback parent id here is "00001", not the "00000" used for warehouses.
                if (String.IsNullOrEmpty(parentId))
                {
                    parentId = "00001";
                }
                string sql = "select * from employee where parId=@parId and deleted=0";
                List<ERPOperatorInfo> operatorlist = new List<ERPOperatorInfo>();
                DataTable dt;
                using (DbCommand cmd = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(cmd, "@parId", DbType.String, parentId);
                    dt = erpdb.ExecuteDataSet(cmd).Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        operatorlist.Add(new ERPOperatorInfo(dr));
                    }
                }
                ListAndTotalCount<ERPOperatorInfo> result = new ListAndTotalCount<ERPOperatorInfo>();
                result.TotalCount = dt.Rows.Count;
                result.List = operatorlist;
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <returns>单据编码</returns>
        public string GetBillCode()
        {
            try
            {
                using (DbCommand cmd = erpdb.GetStoredProcCommand("Gp_GetBillCode"))
                {
                    // Bill type 300 and flag "XD" must agree with the type passed by AddBillHead,
                    // UpdateSeed and AddBillDetail, since the code and the bill it is stored on
                    // belong to the same type.
                    erpdb.AddInParameter(cmd, "@Btype", DbType.Int16, 300);
                    // Month and Day are ints sent under DbType.String, so the provider converts
                    // them to text; the date fields all use the local clock at call time.
                    erpdb.AddInParameter(cmd, "@Month", DbType.String, DateTime.Now.Month);
                    erpdb.AddInParameter(cmd, "@Day", DbType.String, DateTime.Now.Day);
                    erpdb.AddInParameter(cmd, "@BillFlag", DbType.String, "XD");
                    erpdb.AddInParameter(cmd, "@BillDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(cmd, "@StypeId", DbType.String, "00001");
                    erpdb.AddOutParameter(cmd, "@Bcode", DbType.String, 500);
                    erpdb.ExecuteNonQuery(cmd);
                    // The output parameter is read only after ExecuteNonQuery; if the procedure
                    // leaves @Bcode NULL, DBNull.ToString() makes this an empty string.
                    return cmd.Parameters["@Bcode"].Value.ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 创建单据主表信息
        /// </summary>
        /// <param name="bill">单据主表</param>
        /// <returns>返回单据Id</returns>
        public int AddBillHead(SalesRegisterBillHead bill)
        {
            try
            {
                using (DbCommand cmd = erpdb.GetStoredProcCommand("Gp_InsertOrderIndex"))
                {
                    //往来单位编号，员工编号，仓库编号，单据日期，单据编号，单据类型，总金额，总数量，会计年度，是否审核，是否负数，产品说明，到货日期，备注，审核人
                    erpdb.AddInParameter(cmd, "@BtypeId", DbType.String, bill.BtypeId);
                    erpdb.AddInParameter(cmd, "@EtypeId", DbType.String, bill.EtypeId);
                    erpdb.AddInParameter(cmd, "@KtypeId", DbType.String, bill.KtypeId);
                    // The bill date is always today's date, not a value from the bill object.
                    erpdb.AddInParameter(cmd, "@BillDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(cmd, "@BillCode", DbType.String, bill.BillCode);
                    erpdb.AddInParameter(cmd, "@BillType", DbType.Int16, 300);
                    // TotalMoney is sent twice, as @TotalMoney and as @NTotalMoney, with @Rate
                    // fixed at 1 and @Tax at 0.
                    erpdb.AddInParameter(cmd, "@TotalMoney", DbType.Decimal, bill.TotalMoney);
                    erpdb.AddInParameter(cmd, "@TotalQty", DbType.Decimal, bill.TotalQty);
                    // Fixed values: period 1, unchecked, not a red (negative) bill, and the
                    // comment text marks the row as a CRM import.
                    erpdb.AddInParameter(cmd, "@Period", DbType.Int32, 1);
                    erpdb.AddInParameter(cmd, "@Checked", DbType.Boolean, false);
                    erpdb.AddInParameter(cmd, "@RedWord", DbType.Boolean, false);
                    erpdb.AddInParameter(cmd, "@Explain", DbType.String, "");
                    erpdb.AddInParameter(cmd, "@ReachDate", DbType.Date, DateTime.Now);
                    erpdb.AddInParameter(cmd, "@Comment", DbType.String, "CRM交易记录导入");
                    // EtypeId also fills the checker (@Checke) and @dealbtypeid parameters.
                    erpdb.AddInParameter(cmd, "@Checke", DbType.String, bill.EtypeId);
                    erpdb.AddInParameter(cmd, "@Tax", DbType.Decimal, 0);
                    erpdb.AddInParameter(cmd, "@BillStatus", DbType.Int32, 0);
                    erpdb.AddInParameter(cmd, "@etypeid2", DbType.String, "");
                    erpdb.AddInParameter(cmd, "@WayMode", DbType.String, "");
                    erpdb.AddInParameter(cmd, "@WayBillCode", DbType.String, "");
                    erpdb.AddInParameter(cmd, "@GoodsNumber", DbType.String, "");
                    erpdb.AddInParameter(cmd, "@PackWay", DbType.String, "");
                    erpdb.AddInParameter(cmd, "@TEL", DbType.String, "");
                    erpdb.AddInParameter(cmd, "@DtypeId", DbType.String, bill.DtypeId);
                    erpdb.AddInParameter(cmd, "@STypeID", DbType.String, bill.StypeId);
                    erpdb.AddInParameter(cmd, "@CustomerTotal", DbType.Decimal, 0);
                    erpdb.AddInParameter(cmd, "@NTotalMoney", DbType.Decimal, bill.TotalMoney);
                    erpdb.AddInParameter(cmd, "@CId", DbType.Int32, 1);
                    erpdb.AddInParameter(cmd, "@Rate", DbType.Decimal, 1);
                    erpdb.AddInParameter(cmd, "@BillProperty", DbType.Int32, -1);
                    erpdb.AddInParameter(cmd, "@dealbtypeid", DbType.String, bill.EtypeId);
                    // A ReturnValue parameter captures the procedure's RETURN value, which is the
                    // bill id this method hands back.
                    erpdb.AddParameter(cmd, "@ReturnCode", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    erpdb.ExecuteNonQuery(cmd);
                    return Convert.ToInt32(erpdb.GetParameterValue(cmd, "@ReturnCode"));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 更新序列表
        /// </summary>
        /// <param name="bill">单据主表</param>
        public void UpdateSeed(SalesRegisterBillHead bill)
        {
            try
            {
                using (DbCommand cmd = erpdb.GetStoredProcCommand("GP_SaveBillCode_Seed"))
                {
                    // The bill is identified only by bill.BillNumberId, so that property must hold
                    // the id returned from AddBillHead for the seed to point at the right bill.
                    erpdb.AddInParameter(cmd, "@intBillNumberID", DbType.String, bill.BillNumberId);
                    // The date and BillCode sent here should match what GetBillCode used; both use
                    // today's date.
                    erpdb.AddInParameter(cmd, "@dBillDate", DbType.String, DateTime.Now.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(cmd, "@intBillType", DbType.Int32, 300);
                    erpdb.AddInParameter(cmd, "@strBillCode", DbType.String, bill.BillCode);
                    erpdb.ExecuteNonQuery(cmd);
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
        /// <param name="detail">单据明细</param>
        /// <param name="ktypeId">仓库标识</param>
        /// <param name="stypeId">操作部门</param>
        public void AddBillDetail(List<SalesRegisterBillDetail> detail, string ktypeId, string stypeId, string etypeId = "")
        {
            //创建连接
            DbConnection cnn = erpdb.CreateConnection();
            // The connection opened here is closed in the finally block on every path, including
            // failures.
            cnn.Open();
            //开启事物
            DbTransaction tran = cnn.BeginTransaction();
            try
            {
                // Positions matter twice: the loop below fills columns by an incrementing index j,
                // so each assignment must stay in the same order as this array (49 names, 49
                // assignments). A DataTable sent as a table-valued parameter is also matched to
                // the server's table type by column position.
                string[] columns = new string[]{
                    "chvPTypeID","numQty","numPrice","numTotal","chvComment","intOrderID","intIsUnitTow","numReachQty","numDiscount","numDiscountPrice","numTaxPrice",
                    "numTaxTotal","numSaleTotal","numTax","ktypeid","STypeID","FromBillNumberID" ,"FromBillID",
                    "requestbillnumberid","requestbillid","askbillnumberid","askbillid","TaxMoney","NSalePrice",
                    "NSaleTotal","NDiscountPrice","NTotal","NTaxPrice","NTaxTotal","NTaxMoney","UnitId","NUnitId","NQty",
                    "UnitRate","NUnitMsg","MUnitId","MQty","MUnitRate","MUnitMsg","MSalePrice","MDiscountPrice","MTaxPrice","CurMSalePrice",
                    "CurMDiscountPrice","CurMTaxPrice","ItemId","IsCombined","goodsnumber","CargoID"
                };
                // Columns are added without a type, so every cell is stored as text and converted
                // on the server side.
                DataTable tb = new DataTable();
                for (int i = 0; i < columns.Length; i++)
                {
                    tb.Columns.Add(columns[i]);
                }
                // Each detail item becomes one row. For an item with Price 10 and Sum 30:
                // numPrice, numDiscountPrice, numTaxPrice, NSalePrice and the M and CurM prices
                // all get 10. numTaxTotal, numSaleTotal, NSaleTotal, NTotal and NTaxTotal get 30.
                // numDiscount is 1 and the tax fields are 0.
                foreach (SalesRegisterBillDetail item in detail)
                {
                    DataRow dr = tb.NewRow();
                    int j = 0;
                    dr[columns[j++]] = item.PtypeId;
                    dr[columns[j++]] = item.Qty;
                    dr[columns[j++]] = item.Price;
                    // numTotal takes item.Total, while the later total columns take item.Sum.
                    dr[columns[j++]] = item.Total;
                    dr[columns[j++]] = "";
                    // intOrderID is -1 and the source, request and ask bill ids below are 0, so no
                    // row is linked to another bill.
                    dr[columns[j++]] = -1;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 1;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Sum;
                    dr[columns[j++]] = item.Sum;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = ktypeId;
                    dr[columns[j++]] = stypeId;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Sum;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Sum;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Sum;
                    dr[columns[j++]] = 0;
                    // UnitId, MUnitId and MUnitRate are 1, NUnitId, NQty and UnitRate are 0, and
                    // MQty repeats item.Qty.
                    dr[columns[j++]] = 1;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = null;
                    dr[columns[j++]] = 1;
                    dr[columns[j++]] = item.Qty;
                    dr[columns[j++]] = 1;
                    dr[columns[j++]] = null;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = item.Price;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = 0;
                    dr[columns[j++]] = "";
                    dr[columns[j++]] = 1;
                    tb.Rows.Add(dr);
                }
                using (DbCommand cmd = erpdb.GetStoredProcCommand("Gp_UpdateOrderBillDT"))
                {
                    // Only the name and value are set; SqlClient infers a structured
                    // (table-valued) parameter from a DataTable value.
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@tb";
                    p.Value = tb;
                    cmd.Parameters.Add(p);
                    erpdb.AddInParameter(cmd, "@intFlag", DbType.Int32, 0);
                    // Every row is attributed to the first item's BillNumberId. An empty list
                    // throws here, which ends in the rollback below, as does a null list in the
                    // foreach.
                    erpdb.AddInParameter(cmd, "@billNumberId", DbType.Int32, detail[0].BillNumberId);
                    erpdb.AddInParameter(cmd, "@billType", DbType.Int32, 300);
                    erpdb.ExecuteNonQuery(cmd);
                }
                //提交事物
                tran.Commit();
            }
            catch
            {
                // Any failure, whether in building rows or in the procedure, is replaced by one
                // fixed message; the original exception is not attached.
                tran.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                cnn.Close();
            }
        }

        /// <summary>
        /// 检查某个产品标识是否在ERP中存在
        /// </summary>
        /// <param name="commodity"></param>
        /// <returns></returns>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {
                // One query runs per name, and the loop stops at the first name with no live
                // product row. An empty list returns true.
                foreach (string item in commodity)
                {
                    // This check skips soft-deleted products, while GetPtypeIdByPname does not. A
                    // name that exists only as a deleted row therefore fails here but still
                    // resolves there.
                    string sql = "SELECT TypeID FROM PType WHERE FullName = @fullname AND deleted=0";
                    using (DbCommand cmd = erpdb.GetSqlStringCommand(sql))
                    {
                        erpdb.AddInParameter(cmd, "@fullname", DbType.String, item);
                        object result = erpdb.ExecuteScalar(cmd);
                        if (result == null)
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
        /// 获取stypeId和dtypeId
        /// </summary>
        /// <param name="etypeId"></param>
        /// <param name="stypeId"></param>
        /// <returns></returns>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // The employee's department column holds a department name and is joined to
                // department.fullname. If several departments share that name, only the first
                // returned row is used.
                string sql = "select a.stypeId,b.typeId as dtypeId from employee a join department b on a.department=b.fullname WHERE a.typeId =@typeId";
                using (DbCommand cmd = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(cmd, "@typeId", DbType.String, etypeId);
                    DataSet ds = erpdb.ExecuteDataSet(cmd);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // stypeId is taken from the employee row and the department id is the
                        // return value. Both are read as text, so a NULL stypeId becomes an empty
                        // string.
                        stypeId = ds.Tables[0].Rows[0]["stypeId"].ToString();
                        return ds.Tables[0].Rows[0]["dtypeId"].ToString();
                    }
                    else
                    {
                        // A missing employee or an unmatched department name raises this
                        // exception, which passes through the catch below to the caller.
                        throw new Exception("未找到该部门。");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 按ERP标识查找产品
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // There is no deleted filter, so a soft-deleted product with this name can be
                // returned; with duplicates, the first row's typeId wins.
                string sql = "select typeId from ptype where fullname=@fullname";
                using (DbCommand cmd = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(cmd, "@fullname", DbType.String, fullname);
                    object typeId = erpdb.ExecuteScalar(cmd);
                    if (typeId != null)
                    {
                        return typeId.ToString();
                    }
                    else
                    {
                        // Unlike IsProductSync, a missing product is reported by throwing rather
                        // than by returning a flag.
                        throw new Exception("未找到该产品。");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
