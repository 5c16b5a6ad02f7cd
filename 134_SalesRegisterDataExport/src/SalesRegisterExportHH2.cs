/*
 * Reads lookup data from an ERP database and writes a sales document into it through stored
 * procedures. Query methods return ids or lists for business partners, warehouses, employees,
 * departments and products, matched by exact full name or parent id. Writing takes three calls:
 * GetBillCode builds a document number, AddBillHead inserts the header and returns the procedure's
 * return value, and AddBillDetail inserts the lines in one transaction. AddBillDetail reads each
 * line's header id from SalesRegisterBillDetail.BillNumberId, so the caller has to copy it onto
 * every detail first. Every query and procedure call in the class goes through erpdb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Frame.IErpDataChange;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Model;
using ZalvoLio.Model;
using ZalvoLio.Common;


namespace SalesRegisterDataExport
{
    public class SalesRegisterExportHH2 : Db, IExportData
    {
        private Database db;
        /// <summary>
        /// The ERP database that every method here queries or writes to; it is built from
        /// ErpConStr, which comes from the Db base class.
        /// </summary>
        private Database erpdb;

        public SalesRegisterExportHH2()
        {
            // Creating a SqlDatabase only stores the connection string; each Execute call opens
            // and closes its own connection unless it is given a transaction.
            db = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(CRMConStr);
            erpdb = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(ErpConStr);
        }

        /// <summary>
        /// 用于判断选择的数据库是否是正确的数据库
        /// </summary>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public bool IsRightDb(out string ErrMsg)
        {
            ErrMsg = "";
            try
            {
                // ExecuteScalar returns null only when no row matches, so any row with SubName
                // 'DBVersion' passes, even one whose SubValue is NULL. A missing sysdata table
                // raises an exception instead, which the catch turns into false with the message.
                string versionSql = "select SubValue from sysdata where SubName='DBVersion'";
                object result = erpdb.ExecuteScalar(CommandType.Text, versionSql);
                if (result == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                ErrMsg = "发生错误："+e.Message;
                return false;
            }
        }


        public bool IsHaveInterunit(string fullname,out string btypeId)
        {
            try
            {
                // ExecuteScalar takes the first column of the first row, so when several
                // non-deleted partners share a full name, an arbitrary one of them is returned.
                string sql = "select btypeId as typeId from btype where bfullname=@fullname and deleted=0";

                using (DbCommand command = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(command, "@fullname", DbType.String, fullname);
                    object result = erpdb.ExecuteScalar(command);
                    // A matching row with a NULL btypeId gives DBNull rather than null, so it
                    // still returns true, with btypeId set to the empty string.
                    if (result != null)
                    {
                        btypeId = result.ToString();
                        return true;
                    }
                    else
                    {
                        btypeId = "";
                        return false;
                    }
                }
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获取仓库档案列表
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {
            try
            {
                // A null or empty parentId falls back to the fixed value "00000", so a caller with
                // no parent gets the rows whose parId is "00000".
                if (string.IsNullOrEmpty(parentId))
                {
                    parentId = "00000";
                }

                // Only the direct children of parentId are returned, not the whole subtree;
                // deleted rows are filtered out.
                string sql = "select parId,ktypeId as typeId,ksonNum as sonNum,kusercode as usercode,kfullname as fullname from stock where parId=@parId and deleted=0";

                List<StockInfo> list = new List<StockInfo>();
                DataTable dataTable;
                using (DbCommand command = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(command, "@parId", DbType.String, parentId);
                    dataTable = erpdb.ExecuteDataSet(command).Tables[0];
                    foreach (DataRow row in dataTable.Rows)
                    {
                        list.Add(new StockInfo(row));
                    }
                }

                // TotalCount is the number of rows returned, always equal to list.Count, because
                // the query has no paging.
                return new ListAndTotalCount<StockInfo>() { TotalCount = dataTable.Rows.Count, List = list };
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// 获取业务员档案列表
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {
            try
            {
                // Same fallback as GetCurrentStockList: an empty parent becomes "00000".
                if (string.IsNullOrEmpty(parentId))
                {
                    parentId = "00000";
                }

                // Mirrors the warehouse query against the employee table. Only the direct,
                // non-deleted children of parId are returned, mapped through ERPOperatorInfo.
                string sql = "select parId,etypeId as typeId,efullname as fullname,esonnum as sonnum,eusercode as usercode from employee where parId=@parId and deleted=0";

                List<ERPOperatorInfo> list = new List<ERPOperatorInfo>();
                DataTable dataTable;
                using (DbCommand command = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(command, "@parId", DbType.String, parentId);
                    dataTable = erpdb.ExecuteDataSet(command).Tables[0];
                    foreach (DataRow row in dataTable.Rows)
                    {
                        list.Add(new ERPOperatorInfo(row));
                    }
                }

                return new ListAndTotalCount<ERPOperatorInfo>() { TotalCount = dataTable.Rows.Count, List = list };
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 查找空编号
        /// </summary>
        /// <returns></returns>
        public string GetBillCode()
        {
            try
            {
                string billCode = "";
                // The stored procedure returns the next sequence number in the output parameter
                // @szNumber; the input values are fixed, and @szDate carries today's date.
                using (DbCommand dbcom = erpdb.GetStoredProcCommand("p_hh_GetVchNumber"))
                {
                    erpdb.AddInParameter(dbcom, "@nWork", DbType.Int16, 2);
                    erpdb.AddInParameter(dbcom, "@nVchcode", DbType.Decimal, 0);
                    erpdb.AddInParameter(dbcom, "@nVchtype", DbType.Decimal, 8);
                    erpdb.AddInParameter(dbcom, "@szDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(dbcom, "@szNumberin", DbType.String, "");
                    erpdb.AddOutParameter(dbcom, "@szNumber", DbType.String, 50);
                    erpdb.AddInParameter(dbcom, "@szComputer", DbType.String, "");

                    erpdb.ExecuteNonQuery(dbcom);

                    // The code is "SHD-", today's date as yyyy-MM-dd, a dash and the sequence
                    // number padded to at least three digits. For example, 7 becomes "007" and
                    // 1234 stays "1234". If @szNumber is not an integer string, Convert.ToInt32
                    // throws, and the exception reaches the caller.
                    billCode = "SHD-" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-" + Convert.ToInt32(dbcom.Parameters["@szNumber"].Value).ToString("000");                }

                //查询种子类型里面的编号格式
                string secdsql = "Select SNFormat from Vchtype where VchType=8";
                string geshi = erpdb.ExecuteScalar(CommandType.Text, secdsql).ToString();


                return billCode;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 添加销售出库单的表头
        /// </summary>
        /// <param name="bill"></param>
        public int AddBillHead(SalesRegisterBillHead bill)
        {
            try
            {
                // The header is inserted by a stored procedure, and both the document date and the
                // gathering date are today's date as yyyy-MM-dd strings.
                using (DbCommand com = erpdb.GetStoredProcCommand("Z_Insertdlyndxorder "))
                {
                    erpdb.AddInParameter(com, "@Date", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(com, "@Number", DbType.String, bill.BillCode);
                    erpdb.AddInParameter(com, "@VchType", DbType.Int32, 8);
                    erpdb.AddInParameter(com, "@Summary", DbType.String,"");
                    erpdb.AddInParameter(com, "@Comment", DbType.String, "CRM交易记录导入");
                    // Partner, employee and warehouse ids are taken from the bill as given; this
                    // method does not check that they exist.
                    erpdb.AddInParameter(com, "@btypeid", DbType.String, bill.BtypeId);
                    erpdb.AddInParameter(com, "@etypeid", DbType.String, bill.EtypeId);
                    erpdb.AddInParameter(com, "@ktypeid", DbType.String, bill.KtypeId);
                    erpdb.AddInParameter(com, "@ktypeid2", DbType.String, "");
                    erpdb.AddInParameter(com, "@ifcheck", DbType.String, "");
                    erpdb.AddInParameter(com, "@checke", DbType.String, "");
                    erpdb.AddInParameter(com, "@Period", DbType.Int16, 0);
                    erpdb.AddInParameter(com, "@accounte", DbType.String, "");
                    erpdb.AddInParameter(com, "@inputno", DbType.String, "00000");
                    erpdb.AddInParameter(com, "@draft", DbType.Int32, 0);
                    erpdb.AddInParameter(com, "@DefDiscount", DbType.Int32, 0);
                    erpdb.AddInParameter(com, "@redword", DbType.String, "F");
                    erpdb.AddInParameter(com, "@szGatheringDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    // The header total is passed straight from bill.TotalMoney and is not checked
                    // against the sum of the detail lines.
                    erpdb.AddInParameter(com, "@nTotal", DbType.Decimal, bill.TotalMoney);
                    erpdb.AddInParameter(com, "@nYearPeriod", DbType.String, 1);

                    // This registers a ReturnValue parameter that receives the procedure's RETURN
                    // value after ExecuteNonQuery.
                    erpdb.AddParameter(com, "@Return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    erpdb.ExecuteNonQuery(com);

                    // That RETURN value becomes the method's result; Convert.ToInt32 turns a null
                    // value into 0.
                    return Convert.ToInt32(erpdb.GetParameterValue(com, "@Return"));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void UpdateSeed(SalesRegisterBillHead bill)
        {

        }

        /// <summary>
        /// 新增单据表体数据
        /// </summary>
        /// <param name="detail"></param>
        public void AddBillDetail(List<SalesRegisterBillDetail> detail, string ktypeId, string btypeId, string eTypeId = "")
        {
            // The connection is opened before the try, so if Open fails, the original exception
            // propagates without the rollback or the generic message.
            DbConnection conn = erpdb.CreateConnection();
            conn.Open();

            // All lines share one transaction, so either every line is committed or none is.
            DbTransaction tran = conn.BeginTransaction();
            try
            {
                foreach (SalesRegisterBillDetail item in detail)
                {
                    // A new command is built for each detail line, and each one runs on the shared
                    // transaction.
                    using (DbCommand dbcom = erpdb.GetStoredProcCommand("z_insertbakdlyorder"))
                    {
                        //获取上级ID
                        erpdb.AddInParameter(dbcom, "@vchcode", DbType.Int32, item.BillNumberId);
                        // A fixed account id is sent with every line.
                        erpdb.AddInParameter(dbcom, "@atypeid", DbType.String, "0000100001");
                        //应收单位编码（往来体系档案）
                        erpdb.AddInParameter(dbcom, "@btypeid", DbType.String, btypeId);
                        //业务员编码（人员档案）
                        erpdb.AddInParameter(dbcom, "@etypeid", DbType.String, eTypeId);
                        erpdb.AddInParameter(dbcom, "@ktypeid", DbType.String, ktypeId);
                        //销售支出编码（收支项目）
                        erpdb.AddInParameter(dbcom, "@ktypeid2", DbType.String, "");
                        //存货编码（存货档案）
                        erpdb.AddInParameter(dbcom, "@PtypeId", DbType.String, item.PtypeId);
                        //数量
                        erpdb.AddInParameter(dbcom, "@Qty", DbType.Double, item.Qty);
                        //折扣
                        erpdb.AddInParameter(dbcom, "@discount", DbType.Double, 1);
                        //折扣单价
                        erpdb.AddInParameter(dbcom, "@DiscountPrice", DbType.Decimal, item.Price);
                        // With discount fixed at 1 and tax at 0, every price field gets item.Price
                        // and every total gets item.Sum, and Sum is not recomputed. For example,
                        // Qty 3, Price 10, Sum 30 sends 10 for all prices and 30 for all totals,
                        // and Qty 3, Price 10, Sum 25 sends 25 as the totals unchanged.
                        erpdb.AddInParameter(dbcom, "@CostTotal", DbType.Decimal, item.Sum);
                        //无税单价（应收单价）
                        erpdb.AddInParameter(dbcom, "@CostPrice", DbType.Decimal, item.Price);
                        //批号
                        erpdb.AddInParameter(dbcom, "@Blockno", DbType.String, "");
                        erpdb.AddInParameter(dbcom, "@goodsno", DbType.Int32, 0);
                        erpdb.AddInParameter(dbcom, "@Price", DbType.Decimal, item.Price);
                        //无税金额（应收金额）
                        erpdb.AddInParameter(dbcom, "@total", DbType.Decimal, item.Sum);
                        //日期
                        erpdb.AddInParameter(dbcom, "@Prodate", DbType.String, "");
                        erpdb.AddInParameter(dbcom, "@TaxPrice", DbType.Decimal, item.Price);
                        erpdb.AddInParameter(dbcom, "@TaxTotal", DbType.Decimal, item.Sum);
                        erpdb.AddInParameter(dbcom, "@Comment", DbType.String, "");
                        // The line date uses the same yyyy-MM-dd format as the header.
                        erpdb.AddInParameter(dbcom, "@date", DbType.String, DateTime.Now.ToString("yyyy-MM-dd"));
                        erpdb.AddInParameter(dbcom, "@usedtype", DbType.String, "1");
                        erpdb.AddInParameter(dbcom, "@period", DbType.Int32, 0);
                        erpdb.AddInParameter(dbcom, "@Tax_total", DbType.Decimal, item.Sum);
                        erpdb.AddInParameter(dbcom, "@tax", DbType.Decimal, 0);
                        erpdb.AddInParameter(dbcom, "@discounttotal", DbType.Decimal, item.Sum);
                        // The second-unit quantity and prices repeat the main ones, with a unit
                        // rate of 1.
                        erpdb.AddInParameter(dbcom, "@dAssQty", DbType.Double, item.Qty);
                        erpdb.AddInParameter(dbcom, "@dAssPrice", DbType.Decimal, item.Price);
                        erpdb.AddInParameter(dbcom, "@dAssDiscountPrice", DbType.Decimal, item.Price);
                        erpdb.AddInParameter(dbcom, "@dAssTaxPrice", DbType.Decimal, item.Price);
                        erpdb.AddInParameter(dbcom, "@dUnitRate", DbType.Decimal, 1);
                        erpdb.AddInParameter(dbcom, "@vchtype", DbType.Int32, 8);
                        erpdb.AddInParameter(dbcom, "@nCostMode", DbType.Int32, 0);
                        erpdb.AddInParameter(dbcom, "@unit", DbType.Int32, 0);
                        erpdb.AddInParameter(dbcom, "@nPstatus", DbType.Int32, 0);
                        erpdb.AddInParameter(dbcom, "@nYearPeriod", DbType.Int32, 1);
                        erpdb.AddInParameter(dbcom, "@SideQty", DbType.Double, 0);
                        erpdb.AddInParameter(dbcom, "@pgholqty", DbType.Double, 0);
                        erpdb.AddInParameter(dbcom, "@dpgholInqty", DbType.Int32, 0);

                        // A line with no PtypeId is skipped without error: its command is built
                        // but never run, and the remaining lines still commit. An empty list
                        // commits an empty transaction.
                        if (!string.IsNullOrEmpty(item.PtypeId))
                        {
                            erpdb.ExecuteNonQuery(dbcom, tran);
                        }
                    }
                }
                tran.Commit();
            }
            catch
            {
                // After the rollback, every failure, whatever its cause, reaches the caller as
                // this one generic exception.
                tran.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                // The connection is closed on both the commit path and the failure path.
                conn.Close();
            }
        }

        /// <summary>
        /// 判断是否已经同步产品字段
        /// </summary>
        /// <param name="commodity"></param>
        /// <returns></returns>
        public bool IsProductSync(List<string> commodity)
        {
            try
            {
                // The check stops at the first name with no non-deleted product and returns false;
                // an empty list returns true.
                foreach (string fullname in commodity)
                {
                    // The same query text is rebuilt and sent once for each name, so the number of
                    // database round trips equals the number of names.
                    string sql = "SELECT PTypeID as typeId FROM PType WHERE PFullName = @fullname AND deleted=0";

                    using (DbCommand command = erpdb.GetSqlStringCommand(sql))
                    {
                        erpdb.AddInParameter(command, "@fullname", DbType.String, fullname);
                        object result = erpdb.ExecuteScalar(command);
                        if (result == null)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 根据ERP中的员工表中的员工department获取ERP中的部门id
        /// </summary>
        /// <param name="etypeId"></param>
        /// <returns></returns>
        public string GetDepartmentIdByEtypeId(string etypeId, out string stypeId)
        {
            try
            {
                // Employee and department are joined on the department's full name as text, so if
                // two departments share a name, the first row returned decides the result.
                string sql = "select a.stypeId,b.dtypeId from employee a join department b on a.department=b.dfullname WHERE a.etypeId =@typeId";
                using (DbCommand command = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(command, "@typeId", DbType.String, etypeId);
                    DataSet ds = erpdb.ExecuteDataSet(command);
                    // Only the first row is read; its stypeId goes to the out parameter and its
                    // dtypeId is the return value.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // A NULL stypeId or dtypeId becomes the empty string through ToString.
                        stypeId = ds.Tables[0].Rows[0]["stypeId"].ToString();
                        return ds.Tables[0].Rows[0]["dtypeId"].ToString();
                    }
                    else
                    {
                        // No matching employee and department raises an exception, so callers
                        // never receive an empty id from this method.
                        throw new Exception("未找到该部门。");
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 根据产品名称获取ERP中的产品id
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public string GetPtypeIdByPname(string fullname)
        {
            try
            {
                // Unlike IsProductSync, this query has no deleted=0 filter, so a deleted product
                // with the name can also match. When several rows match, the first one is used.
                string sql = "select ptypeId as typeId from ptype where pfullname=@fullname";
                using (DbCommand command = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(command, "@fullname", DbType.String, fullname);
                    object result = erpdb.ExecuteScalar(command);
                    if (result != null)
                    {
                        return result.ToString();
                    }
                    else
                    {
                        // An unknown product name raises an exception instead of returning an
                        // empty id.
                        throw new Exception("未找到该产品。");
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
