/*
 * Writes sales bills into an ERP database through Enterprise Library SqlDatabase objects built
 * from the connection strings the base Db class loads. Read methods check that the database has
 * the expected system table and version value, look up btype and PType rows by full name, and list
 * stock and employee rows under a parent id. Write methods get a bill code from a stored
 * procedure, insert a bill head that returns an id, and insert detail lines in one transaction.
 * They don't call each other, so the caller carries the code and id between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Frame.IErpDataChange;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace SalesRegisterDataExport
{
    public class SalesRegisterExportA8 : Db,IExportData
    {
        /// <summary>
        /// db wraps the CRM connection string and erpdb the ERP one; every query and procedure call
        /// in this class goes through erpdb.
        /// </summary>
        private Microsoft.Practices.EnterpriseLibrary.Data.Database db;
        private Microsoft.Practices.EnterpriseLibrary.Data.Database erpdb;

        /// <summary>
        /// Runs after the base Db constructor, so both connection strings are already set; if the
        /// ERP string could not be decrypted, erpdb is built from an empty string.
        /// </summary>
        public SalesRegisterExportA8()
        {          
            db = new SqlDatabase(CRMConStr);
            erpdb = new SqlDatabase(ErpConStr);
        }
        /// <summary>
        /// Returns true with an empty message when the SYS_Data user table exists and yields a
        /// SubValue for SubNo 0. When SYS_Data is absent it records the error message, then checks
        /// for a SYSData table and its Version row. Only errors from the version query come back as
        /// false with the exception text.
        /// </summary>
        public bool IsRightDb(out string ErrMsg)
        {
            ErrMsg = "";
            // This lookup returns 1 only for an existing user table, so a null scalar means the
            // table is absent; both table checks sit outside the try, so their errors reach the
            // caller.
            object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[SYS_Data]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            bool result = true;
            if (obj == null)
            {
                ErrMsg = "连接的数据库错误，请选择正确的A8数据库!";
                result = false;
            }
            string tabName = "SYS_Data";
            if (!result)
            {
                obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[SYSData]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
                if (obj == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
                tabName = "sysData";
            }

            try
            {
                // The two layouts store the version differently: SYS_Data by SubNo 0, sysdata by a
                // subname of Version.
                if (tabName == "SYS_Data")
                {
                    obj = erpdb.ExecuteScalar(CommandType.Text, "SELECT SubValue FROM " + tabName + " WHERE SubNo=0");
                }
                else
                {
                    obj = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where subname='Version'");
                }
                if (obj == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrMsg = "发生错误：" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Finds the TypeId of a non-deleted btype row whose fullname matches exactly, passing the
        /// name as a parameter. Returns true with that id, or false with btypeId empty when nothing
        /// matches; database errors are rethrown.
        /// </summary>
        public bool IsHaveInterunit(string fullname, out string btypeId)
        {
            try
            {
                string sql = "select TypeId from btype where fullname=@fullname and deleted=0";
                using (System.Data.Common.DbCommand dbCommand = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(dbCommand, "@fullname", DbType.String, fullname);
                    // ExecuteScalar gives the first column of the first row, so if several rows
                    // share the name only one TypeId is reported.
                    object obj = erpdb.ExecuteScalar(dbCommand);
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
        /// True when at least one non-deleted PType row has this exact fullname and a typeId other
        /// than 00000; the whole row set is fetched only to count it.
        /// </summary>
        public bool IsProductSync(string fullname)
        {
            try
            {
                string sql = "select * from PType where fullname=@fullname and deleted=0 and typeId<>'00000'";
                using (System.Data.Common.DbCommand dbCommand = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(dbCommand, "@fullname", DbType.String, fullname);
                    DataSet ds = erpdb.ExecuteDataSet(dbCommand);
                    return ds.Tables[0].Rows.Count > 0;
                    
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Returns every non-deleted stock row whose parId equals parentId, each wrapped in a
        /// StockInfo. Nothing is paged: TotalCount is the row count of the same table, so it equals
        /// the list length, and an unknown parentId gives an empty list with a count of 0.
        /// </summary>
        public ListAndTotalCount<StockInfo> GetCurrentStockList(string parentId)
        {           
            try
            {
                string sql = "select * from stock where parId=@parId and deleted=0";
                List<StockInfo> stocklist = new List<StockInfo>();
                DataTable dt;
                using (System.Data.Common.DbCommand dbCommand = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(dbCommand, "@parId", DbType.String, parentId);
                    dt = erpdb.ExecuteDataSet(dbCommand).Tables[0];                    
                    foreach (DataRow drStock in dt.Rows)
                    {
                        stocklist.Add(new StockInfo(drStock)); 
                    }
                                                          
                }
                return new ListAndTotalCount<StockInfo>() { TotalCount = dt.Rows.Count, List = stocklist };
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Follows the same pattern as GetCurrentStockList on the employee table, giving one
        /// ERPOperatorInfo per non-deleted row under parentId.
        /// </summary>
        public ListAndTotalCount<ERPOperatorInfo> GetOperatorList(string parentId)
        {           
            try
            {
                string sql = "select * from employee where parId=@parId and deleted=0";
                List<ERPOperatorInfo> opList = new List<ERPOperatorInfo>();
                DataTable dt;
                using (System.Data.Common.DbCommand dbCommand = erpdb.GetSqlStringCommand(sql))
                {
                    erpdb.AddInParameter(dbCommand, "@parId", DbType.String, parentId);
                    dt = erpdb.ExecuteDataSet(dbCommand).Tables[0];
                    foreach (DataRow drOperator in dt.Rows)
                    {
                        opList.Add(new ERPOperatorInfo(drOperator));
                    }

                }
                return new ListAndTotalCount<ERPOperatorInfo>() { TotalCount = dt.Rows.Count, List = opList };
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        public string GetBillCode()
        {           
            try
            {
                string billnumber;
                using (System.Data.Common.DbCommand command = erpdb.GetStoredProcCommand("Gp_GetBillCode"))
                {
                    erpdb.AddInParameter(command, "@Btype", DbType.Int16, 300);
                    erpdb.AddInParameter(command, "@Momth", DbType.Int16, DateTime.Now.Month);
                    erpdb.AddInParameter(command, "@Day", DbType.Int16, DateTime.Now.Day);
                    erpdb.AddInParameter(command, "@BillFlag", DbType.String, "XD");
                    erpdb.AddInParameter(command, "@BillDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));
                    erpdb.AddInParameter(command, "@StypeId", DbType.String, "00001");
                    // A string output parameter needs a size, here 25, for its value to come back;
                    // if the procedure leaves it NULL, DBNull.ToString gives an empty string.
                    erpdb.AddOutParameter(command, "@Bcode", DbType.String, 25);
                    erpdb.ExecuteNonQuery(command);
                    billnumber = command.Parameters["@Bcode"].Value.ToString();
                }
                return billnumber;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        public int AddBillHead(SalesRegisterBillHead bill)
        {
            int Id;
            try
            {
                using (System.Data.Common.DbCommand Command = erpdb.GetStoredProcCommand("Gp_InsertOrderIndex"))
                {
                    // BtypeId and BillType use the same fixed value as @Btype in GetBillCode; the
                    // period, flags and empty strings are the same for every head.
                    erpdb.AddInParameter(Command, "@BtypeId", DbType.Int16, 300);
                    erpdb.AddInParameter(Command, "@EtypeId", DbType.String, bill.EtypeId);
                    erpdb.AddInParameter(Command, "@KtypeId", DbType.String, bill.KtypeId);

                    erpdb.AddInParameter(Command, "@BillDate", DbType.String, DateTime.Now.Date.ToString("yyyy-MM-dd"));

                    erpdb.AddInParameter(Command, "@BillCode", DbType.String, bill.BillCode);
                    erpdb.AddInParameter(Command, "@BillType", DbType.Int16, 300);
                    erpdb.AddInParameter(Command, "@TotalMoney", DbType.String, bill.TotalMoney);
                    erpdb.AddInParameter(Command, "@TotalQty", DbType.String, bill.TotalQty);
                    erpdb.AddInParameter(Command, "@Period", DbType.Int32, 1);

                    erpdb.AddInParameter(Command, "@Checked", DbType.Boolean, false);
                    erpdb.AddInParameter(Command, "@RedWord", DbType.Boolean, false);
                    erpdb.AddInParameter(Command, "@Explain", DbType.String, "");
                    erpdb.AddInParameter(Command, "@ReachDate", DbType.Date);//转入DBNull
                    erpdb.AddInParameter(Command, "@Comment", DbType.String, "CRM交易记录导入");
                    erpdb.AddInParameter(Command, "@Checke", DbType.String, bill.EtypeId);
                    erpdb.AddInParameter(Command, "@Tax", DbType.Int32, 0);
                    erpdb.AddInParameter(Command, "@BillStatus", DbType.Int32, 0);
                    erpdb.AddInParameter(Command, "@etypeid2", DbType.String, "");
                    erpdb.AddInParameter(Command, "@WayMode", DbType.String, "");
                    erpdb.AddInParameter(Command, "@WayBillCode", DbType.String, "");
                    erpdb.AddInParameter(Command, "@GoodsNumber", DbType.String, "");
                    erpdb.AddInParameter(Command, "@PackWay", DbType.String, "");
                    erpdb.AddInParameter(Command, "@TEL", DbType.String, "");
                    erpdb.AddInParameter(Command, "@DtypeId", DbType.String, bill.DtypeId);
                    erpdb.AddInParameter(Command, "@STypeID", DbType.String, "");
                    erpdb.AddInParameter(Command, "@CustomerTotal", DbType.VarNumeric, 0);
                    // This parameter receives the integer from the procedure's RETURN statement,
                    // not a result set, and is read only after execution; a procedure that ends
                    // without RETURN gives 0.
                    erpdb.AddParameter(Command, "@ReturnCode", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    erpdb.ExecuteNonQuery(Command);
                    Id = Convert.ToInt32(erpdb.GetParameterValue(Command, "@ReturnCode"));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Id;
        }

        /// <summary>
        /// Inserts each detail line through Gp_UpdateOrderBill on a connection and transaction
        /// opened here, so either every line is written or none is. Each line supplies its
        /// BillNumberId, PtypeId, Qty, Price, Total and Sum, while KTypeID and STypeID are fixed to
        /// 00001 rather than taken from the head.
        /// </summary>
        public void AddBillDetail(ListAndTotalCount<SalesRegisterBillDetail> detail)
        {
            System.Data.Common.DbConnection cn = erpdb.CreateConnection();
            cn.Open();
            // Every command runs with trans, which binds it to cn; an empty list still opens the
            // connection, commits and closes it.
            System.Data.Common.DbTransaction trans = cn.BeginTransaction();
            try
            {
               
                foreach (var item in detail.List)
                {
                    using (System.Data.Common.DbCommand Command = erpdb.GetStoredProcCommand("Gp_UpdateOrderBill"))
                    {
                        erpdb.AddInParameter(Command, "@intBillNumberID", DbType.VarNumeric, item.BillNumberId);
                        erpdb.AddInParameter(Command, "@chvPTypeID", DbType.String, item.PtypeId);
                        erpdb.AddInParameter(Command, "@numQty", DbType.VarNumeric, item.Qty);
                        erpdb.AddInParameter(Command, "@numPrice", DbType.VarNumeric, item.Price);
                        erpdb.AddInParameter(Command, "@numTotal", DbType.VarNumeric, item.Total);
                        erpdb.AddInParameter(Command, "@chvComment", DbType.String, "");
                        erpdb.AddInParameter(Command, "@intFlag", DbType.Int32, 0);
                        erpdb.AddInParameter(Command, "@intOrderID", DbType.Int32, 0);
                        erpdb.AddInParameter(Command, "@intIsUnitTow", DbType.Int32, 0);
                        erpdb.AddInParameter(Command, "@numReachQty", DbType.VarNumeric, 0);
                        erpdb.AddInParameter(Command, "@numDiscount", DbType.VarNumeric, 0);
                        // Discount price repeats Price, while tax price and tax total both take
                        // Sum.
                        erpdb.AddInParameter(Command, "@numDiscountPrice", DbType.VarNumeric, item.Price);
                        erpdb.AddInParameter(Command, "@numTaxPrice", DbType.VarNumeric, item.Sum);
                        erpdb.AddInParameter(Command, "@numTaxTotal", DbType.VarNumeric, item.Sum);
                        erpdb.AddInParameter(Command, "@numSaleTotal", DbType.VarNumeric, 0);
                        erpdb.AddInParameter(Command, "@numTax", DbType.VarNumeric, 0);
                        erpdb.AddInParameter(Command, "@KTypeID", DbType.String, "00001");
                        erpdb.AddInParameter(Command, "@STypeID", DbType.String, "00001");
                        erpdb.AddInParameter(Command, "@FromBillNumberID", DbType.VarNumeric, 0);
                        erpdb.AddInParameter(Command, "@FromBillID", DbType.VarNumeric, 0);
                        erpdb.AddInParameter(Command, "@requestbillnumberid", DbType.VarNumeric, 0);
                        erpdb.AddInParameter(Command, "@requestbillid", DbType.VarNumeric, 0);
                        erpdb.AddInParameter(Command, "@askbillnumberid", DbType.VarNumeric, 0);
                        erpdb.AddInParameter(Command, "@askbillid", DbType.VarNumeric, 0);
                        // A line with a null or empty PtypeId is skipped without error: its
                        // command is built but never run.
                        if (!string.IsNullOrEmpty(item.PtypeId))
                        {
                            erpdb.ExecuteNonQuery(Command, trans);
                        }

                    }
                }
                trans.Commit();
            }
            catch
            {
                // Any failure rolls back the lines already inserted in this call and surfaces only
                // this general message. AddBillHead runs outside this transaction, so a head it
                // inserted stays in place.
                trans.Rollback();
                throw new Exception("创建明细单据失败,请确认后重试。");
            }
            finally
            {
                cn.Close();
            }

        }

       


    }

    
}
