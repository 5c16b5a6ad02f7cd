/*
 * Data access for office-product stock, running SQL Server stored procedures and inline SQL
 * through the inherited DbInstance. Two posting methods send a bill type and bill ID to a stored
 * procedure, either alone or inside a transaction the caller passes in, and return the procedure's
 * @ErrorMsg output text. The paged queries copy fields from a filter object into parameters and
 * return the first result table. They write the procedure's @RecordCount output back into
 * filter.TotalCount, and some also overwrite filter.Keywords. Every method uses the same error
 * handling: CrmCustomException passes through, and other exceptions are logged and rethrown as
 * ProgramException.
 */
using ZalvoLio.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// Holds no fields of its own; all state lives in the filter objects callers pass in, which
    /// several methods change.
    /// </summary>
    class OfficeProductStorageManageDAL :CrmDalBase
    {
        /// <summary>
        /// 日志明细表
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="billType"></param>
        /// <param name="billid"></param>
        /// <returns></returns>
        public string InsertOutAndInStorageLog(DbTransaction tran,OfficeProductBillType billType, int billid)
        {
            // CrmCustomException must be caught before the general Exception clause, or it would
            // be logged and wrapped like an unexpected error; the compiler also requires
            // DbException to come before Exception.
            try
            {
                // The stored procedure name is the only difference from UpdateStorage; parameters,
                // transaction handling and return value are the same.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductPosting"))
                {
                    // The OfficeProductBillType value is boxed and sent as DbType.Int32, so the
                    // procedure receives the enum's underlying number.
                    DbInstance.AddInParameter(cmd, "@BillType", DbType.Int32, billType);
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    // The output parameter holds at most 100 characters of message text, and any
                    // longer text the procedure sets does not fit in it.
                    DbInstance.AddOutParameter(cmd, "@ErrorMsg", DbType.String, 100);
                    // With no transaction the command runs on its own; with one it joins the
                    // caller's transaction, so the caller's commit or rollback covers this posting
                    // together with its other writes.
                    if (tran == null)
                    {
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                    else
                    {
                        DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                    // Output parameters are only filled once the command has executed, so this
                    // read has to come after ExecuteNonQuery; the text goes back to the caller to
                    // decide whether the posting failed.
                    return this.DbInstance.GetParameterValue(cmd, "@ErrorMsg").ToString();
                }
            }
            catch (CrmCustomException)
            {
                // The bare throw keeps the original exception and stack trace, so business errors
                // reach the caller unchanged and are not logged here.
                throw;
            }
            catch (DbException err)
            {
                // The full exception, including its stack trace, goes to the log under the
                // data-access message, while the ProgramException the caller receives carries only
                // the message text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
            catch (Exception err)
            {
                // Any other failure is logged under the unknown-error message and wrapped the same
                // way, so callers only need to handle CrmCustomException and ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
        }

        /// <summary>
        /// 更新库存
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="billType"></param>
        /// <param name="billid"></param>
        /// <returns></returns>
        public string UpdateStorage(DbTransaction tran, OfficeProductBillType billType, int billid)
        {
            try
            {
                // Same call pattern as InsertOutAndInStorageLog, aimed at the stock-update
                // procedure for the given bill.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageUpdate"))
                {
                    DbInstance.AddInParameter(cmd, "@BillType", DbType.Int32, billType);
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    DbInstance.AddOutParameter(cmd, "@ErrorMsg", DbType.String, 100);
                    // A null tran runs the update by itself; passing the transaction used for the
                    // log insert keeps both changes in one unit.
                    if (tran == null)
                    {
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                    else
                    {
                        DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                    // Returns the @ErrorMsg text the procedure set; it is read only after
                    // execution, once output values are available.
                    return this.DbInstance.GetParameterValue(cmd, "@ErrorMsg").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
            catch (Exception err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
        }
        /// <summary>
        /// 查询库存导出
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="viewEmployeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectStorageExportList(string viewEmployeeTypeID, StorageFilter filter)
        {
            try
            {
                // ReplaceSqlInjectChar runs only when Keywords holds non-whitespace text, and its
                // result is written back into the caller's filter, so the caller sees the changed
                // keywords afterwards.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {

                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectStorageExportList"))
                {
                    // The parameter names are matched by the stored procedure, so they must keep
                    // this exact spelling, including "@VieweEployeeTypeID".
                    DbInstance.AddInParameter(cmd, "@VieweEployeeTypeID", DbType.String, viewEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@ProductTypeID", DbType.String, filter.ProudctTypeID);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
                    // This export query sends a page size but no page index and reads no record
                    // count, so filter.TotalCount is left as it was.
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    // Only the first result set is returned; any further tables the procedure
                    // produces are discarded.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
            catch (Exception err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
        }
        /// <summary>
        /// 查询产品库存列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="viewEmployeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectStorageProdctList(string viewEmployeeTypeID,StorageFilter filter,bool isTotal)
        {
            try
            {
                // Same keyword handling as the export query: changed in place on the caller's
                // filter, and only when not blank.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {

                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageList"))
                {
                    DbInstance.AddInParameter(cmd, "@VieweEployeeTypeID", DbType.String, viewEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@ProductTypeID", DbType.String, filter.ProudctTypeID);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    // The isTotal flag is sent as an Int32 parameter and passed straight on to the
                    // procedure.
                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);
                    // Size 4 is the byte width of an Int32 output value.
                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    // ExecuteDataSet fills the whole DataSet before returning, which is why
                    // @RecordCount can be read right after it.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The total row count, not the page's row count, goes back on the filter; for
                    // example, with PageSize 20 and 45 matching rows the page on PageIndex 3 may
                    // hold 5 rows while TotalCount becomes 45.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
            catch (Exception err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
        }
        /// <summary>
        /// 出入库日志列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="viewEmployeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectOutAndInStorageLog(string viewEmployeeTypeID,OutAndInStorageFilter filter)
        {
            try
            {
                // Unlike the storage queries, this log query sends no keywords, so no sanitizing
                // step comes first.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OutAndInStorageLogList"))
                {
                    DbInstance.AddInParameter(cmd, "@ViewEmployeeTypeID", DbType.String, viewEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@ProductTypeID", DbType.String, filter.ProductTypeID);
                    DbInstance.AddInParameter(cmd, "@BillType", DbType.Int32, filter.BillType);
                    // A start date is passed through ToMorning and an end date through ToLateNight
                    // before sending; a missing date stays null, and the procedure receives null
                    // for that bound.
                    DbInstance.AddInParameter(cmd, "StartTime", DbType.DateTime, filter.StartTime.HasValue ? filter.StartTime.Value.ToMorning() : filter.StartTime);
                    DbInstance.AddInParameter(cmd, "EndTime", DbType.DateTime, filter.EndTime.HasValue ? filter.EndTime.Value.ToLateNight() : filter.EndTime);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Written after the DataSet is filled, as in SelectStorageProdctList, so the
                    // caller can build paging from filter.TotalCount.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
            catch (Exception err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
        }
        /// <summary>
        /// 领用统计
        /// </summary>
        /// <param name="viewEmployeeTypeID"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectApplicantSum(string viewEmployeeTypeID, OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                // Keywords are sanitized and stored back on the caller's
                // OfficeProductStorageOutBillFilter before being sent.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {

                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductApplicantSum"))
                {
                    DbInstance.AddInParameter(cmd, "@ViewEmployeeTypeID", DbType.String, viewEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@ApplicantTypeID", DbType.String, filter.ApplicantTypeID);
                    DbInstance.AddInParameter(cmd, "@ProductTypeID", DbType.String, filter.ProductTypeID);
                    DbInstance.AddInParameter(cmd, "@DepartmentTypeID", DbType.String, filter.DepartmentTypeID);
                    // Applicant start and end dates go through ToMorning and ToLateNight when set;
                    // an unset date is sent as null.
                    DbInstance.AddInParameter(cmd, "StartApplicantTime", DbType.DateTime, filter.StartApplicantTime.HasValue ? filter.StartApplicantTime.Value.ToMorning() : filter.StartApplicantTime);
                    DbInstance.AddInParameter(cmd, "EndApplicantTime", DbType.DateTime, filter.EndApplicantTime.HasValue ? filter.EndApplicantTime.Value.ToLateNight() : filter.EndApplicantTime);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);

                    // Paging fields are sent last; the procedure sets @RecordCount, which is
                    // copied into filter.TotalCount below.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
            catch (Exception err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
        }
        /// <summary>
        /// 领用统计详情列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectApplicantDetailList(OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductApplicantDetailList"))
                {
                    // This detail query reads a subset of the same filter type used by
                    // SelectApplicantSum, and leaves Keywords, DepartmentTypeID and ProductStyle
                    // unused.
                    DbInstance.AddInParameter(cmd, "@ApplicantTypeID", DbType.String, filter.ApplicantTypeID);
                    // The filter's ProductTypeID is sent under the parameter name
                    // @ApplicantProductTypeID that this procedure expects.
                    DbInstance.AddInParameter(cmd, "@ApplicantProductTypeID", DbType.String, filter.ProductTypeID);
                    // The same date adjustments as in SelectApplicantSum apply, so both queries
                    // cover the same time range for the same filter.
                    DbInstance.AddInParameter(cmd, "StartApplicantTime", DbType.DateTime, filter.StartApplicantTime.HasValue ? filter.StartApplicantTime.Value.ToMorning() : filter.StartApplicantTime);
                    DbInstance.AddInParameter(cmd, "EndApplicantTime", DbType.DateTime, filter.EndApplicantTime.HasValue ? filter.EndApplicantTime.Value.ToLateNight() : filter.EndApplicantTime);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
            catch (Exception err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
        }

        /// <summary>
        /// 查询产品库存列表
        /// </summary>
        /// <param name="producttypeids"></param>
        /// <returns></returns>
        public DataTable SelectProdutStorages(IEnumerable<string> producttypeids)
        {
            try
            {
                // Each product type ID gets its own numbered placeholder rather than being written
                // into the SQL text.
                List<string> paramnames = new List<string>();
                // The sequence is read once into a list, so the placeholder count and the values
                // bound later come from the same items in the same order.
                var list = producttypeids.ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    paramnames.Add(string.Format("@TypeID{0}", i));
                }
                // The placeholders are joined into the IN list; for IDs "A" and "B" the clause
                // becomes IN(@TypeID0,@TypeID1), with "A" bound to TypeID0 and "B" to TypeID1.
                string sql = string.Format(@"
                    SELECT 
                    ProductTypeID,
                    Amount 
                    FROM dbo.Crm_OfficeProductStorage 
                    WHERE ProductTypeID IN({0});
                ", string.Join(",", paramnames));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Binding uses the same index i as the placeholder loop, which ties each value
                    // to its matching @TypeID name.
                    for (int i = 0; i < list.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("TypeID{0}", i), DbType.String, list[i]);
                    }                   
                    // Returns one row per matching ProductTypeID with its stored Amount; IDs with
                    // no storage row are simply absent from the table.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
            catch (Exception err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
        }
        /// <summary>
        /// 检测出库单库存是否足够，足够返回Null，不足够返回返回产品
        /// </summary>
        /// <param name="billid"></param>
        /// <returns></returns>
        public string CheckStorage(int billid)
        {
            try
            {
                // The inner query takes each product line of the bill and its requested amount,
                // and left-joins current stock so a product with no storage row counts as 0. The
                // outer join adds the product name for the message. Only lines whose stock is
                // strictly below the request remain; for example, a request of 5 with stock 3, or
                // with no stock row, produces a message, while stock of exactly 5 does not. TOP 1
                // returns one message, and with no ORDER BY the choice among several short
                // products is not fixed.
                string sql = @"
                    SELECT TOP 1  '产品“'+b.Name+'”库存不存，不能领用。'
                    FROM    ( SELECT    a.ProductTypeID ,
                                        a.Amount AS OutAmount ,
                                        ISNULL(b.Amount, 0) AS Amount
                              FROM      dbo.CRM_OfficeProductStorageOutBill_Products AS a
                                        LEFT JOIN dbo.Crm_OfficeProductStorage AS b ON a.ProductTypeID = b.ProductTypeID
                              WHERE     a.BillID = @BillID
                            ) AS a
                            LEFT JOIN dbo.CRM_Commodity AS b ON a.ProductTypeID = b.TypeID
        
                    WHERE   a.Amount < a.OutAmount;
                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    // ExecuteScalar reads the first column of the first row, which is the single
                    // message produced by TOP 1.
                    object obj= DbInstance.ExecuteScalar(cmd);
                    // The check covers both no row at all (null) and a row whose message is SQL
                    // NULL (DBNull).
                    if(obj!=null&&obj!=DBNull.Value)
                    {
                        // The message names the first product found to be short, ready to show to
                        // the user.
                        return obj.ToString();
                    }
                    // A null return means no line of the bill is short, which includes a bill with
                    // no product lines.
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
            catch (Exception err)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err));
                throw new ZalvoLio.Common.Exception.ProgramException(err.Message);
            }
        }
    }
}
