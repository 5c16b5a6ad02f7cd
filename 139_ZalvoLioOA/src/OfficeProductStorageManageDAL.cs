/*
 * Reads and updates office-product stock by running stored procedures and inline SQL through the
 * inherited DbInstance. The posting and stock-update calls take an optional transaction and return
 * the procedure's @ErrorMsg output text. The paged list queries copy filter values into parameters
 * and write the @RecordCount output back into filter.TotalCount. The stock lookup and the bill
 * stock check run parameterized SQL text. Every method handles errors the same way:
 * CrmCustomException passes through untouched, and any other exception is written to base.Logger
 * and rethrown as a ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.OA
{
    /// <summary>
    /// Keeps no state of its own; DbInstance and Logger come from CrmDalBase, so every command here
    /// runs against that base's database.
    /// </summary>
    internal class OfficeProductStorageManageDAL : CrmDalBase
    {
        #region 写入出与入库日志
        /// <summary>
        /// 写入出与入库日志
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="billType"></param>
        /// <param name="billid"></param>
        /// <returns></returns>
        public string InsertOutAndInStorageLog(DbTransaction tran, OfficeProductBillType billType, int billid)
        {
            try
            {
                // Runs the posting procedure for one bill; the procedure decides what log rows to
                // write from the bill type and id.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductPosting"))
                {
                    // The enum is bound as an Int32, so the procedure receives the numeric value
                    // of the OfficeProductBillType member.
                    DbInstance.AddInParameter(cmd, "@BillType", DbType.Int32, billType);
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    // Reserves up to 100 characters for the procedure's error text; a longer
                    // message would not fit this size.
                    DbInstance.AddOutParameter(cmd, "@ErrorMsg", DbType.String, 100);
                    // With no transaction the command runs on its own. With one, it joins the
                    // caller's transaction, so this posting can commit or roll back together with
                    // other calls such as UpdateStorage.
                    if (tran == null)
                    {
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                    else
                    {
                        DbInstance.ExecuteNonQuery(cmd, tran);
                    }

                    // The output value can only be read after execution. A DBNull output becomes
                    // an empty string here, so callers must treat both null-like results as "no
                    // error".
                    return DbInstance.GetParameterValue(cmd, "@ErrorMsg").ToString();
                }
            }
            catch (CrmCustomException)
            {
                // Rethrown as is so business errors raised below keep their own type and message
                // and are not logged again.
                throw;
            }
            catch (DbException e)
            {
                // Logs the localized data-access message followed by the full exception text,
                // including the stack. The ProgramException thrown next carries only the message.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                // Callers see only the database message text; the details stay in the log.
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                // Any other failure, such as a null reference or cast error, is logged under the
                // unknown-error text and wrapped the same way.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        #endregion

        #region 更新办公库存表
        /// <summary>
        /// 更新办公库存表
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="billType"></param>
        /// <param name="billid"></param>
        /// <returns></returns>
        public string UpdateStorage(DbTransaction tran, OfficeProductBillType billType, int billid)
        {
            try
            {
                // Same call pattern as InsertOutAndInStorageLog, but runs the procedure that
                // changes the stock amounts for the given bill.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageUpdate"))
                {
                    DbInstance.AddInParameter(cmd, "@BillType", DbType.Int32, billType);
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    DbInstance.AddOutParameter(cmd, "@ErrorMsg", DbType.String, 100);
                    // A null tran runs standalone; otherwise the update shares the caller's
                    // transaction and its commit or rollback.
                    if (tran == null)
                    {
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                    else
                    {
                        DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                    // Returns the procedure's error text. An empty string means the output was
                    // left unset.
                    return DbInstance.GetParameterValue(cmd, "@ErrorMsg").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        #endregion

        #region 查询库存产品列表
        /// <summary>
        /// 查询库存产品列表
        /// </summary>
        /// <param name="viewEmployeeTypeID"> 员工类型可查看的类型</param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectStorageProdctList(string viewEmployeeTypeID, StorageFilter filter)
        {
            try
            {
                // Keywords are cleaned only when they hold non-blank text. The cleaned value is
                // written back into the caller's filter, so the caller sees the changed text
                // afterwards.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageList"))
                {
                    // Restricts the list to product types that the given employee type may view;
                    // the value is passed as a string.
                    DbInstance.AddInParameter(cmd, "@VieweEployeeTypeID", DbType.String, viewEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@ProductTypeID", DbType.String, filter.ProudctTypeID);

                    // Paging is done inside the procedure; only the requested page of rows comes
                    // back.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);

                    // Size 4 matches the 4-byte Int32 that carries the total row count across all
                    // pages.
                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    // Only the first result set is used; any further tables the procedure returns
                    // are ignored.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The output is read after the data set is filled, when its value is
                    // available. If it stays DBNull, Convert.ToInt32 throws InvalidCastException,
                    // which the general catch turns into a ProgramException.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        #endregion

        #region 查询出与入库日志列表
        /// <summary>
        /// 查询出与入库日志列表
        /// </summary>
        /// <param name="viewEmployeeTypeID"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectOutAndInStorageLog(string viewEmployeeTypeID, OutAndInStorageFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OutAndInStorageLogList"))
                {
                    DbInstance.AddInParameter(cmd, "@ViewEmployeeTypeID", DbType.String, viewEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@ProductTypeID", DbType.String, filter.ProductTypeID);
                    DbInstance.AddInParameter(cmd, "@BillType", DbType.Int32, filter.BillType);

                    // A set StartTime goes through ToMorning and a set EndTime through ToLateNight
                    // before binding. An unset value is passed as null instead.
                    DbInstance.AddInParameter(cmd, "StartTime", DbType.DateTime, filter.StartTime.HasValue ? filter.StartTime.Value.ToMorning() : filter.StartTime);
                    DbInstance.AddInParameter(cmd, "EndTime", DbType.DateTime, filter.EndTime.HasValue ? filter.EndTime.Value.ToLateNight() : filter.EndTime);

                    // For example, PageIndex 2 with PageSize 20 asks the procedure for that one
                    // page; TotalCount still reflects all matching rows.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);

                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Sets the filter's total from the @RecordCount output so the caller can work
                    // out the page count; the rows themselves come back as the return value.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        #endregion


        /// <summary>
        /// Pages through applicant totals filtered by keyword, applicant, product type, department
        /// and application date range, limited to what the given employee type may view. Like the
        /// other list queries, it writes the total row count into filter.TotalCount.
        /// </summary>
        public DataTable SelectApplicantSum(string viewEmployeeTypeID, OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                // Same in-place keyword cleaning as SelectStorageProdctList; the cleaned text
                // stays in the caller's filter.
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
                    // The date bounds pass through ToMorning and ToLateNight only when set; unset
                    // bounds go through as null.
                    DbInstance.AddInParameter(cmd, "StartApplicantTime", DbType.DateTime, filter.StartApplicantTime.HasValue ? filter.StartApplicantTime.Value.ToMorning() : filter.StartApplicantTime);
                    DbInstance.AddInParameter(cmd, "EndApplicantTime", DbType.DateTime, filter.EndApplicantTime.HasValue ? filter.EndApplicantTime.Value.ToLateNight() : filter.EndApplicantTime);

                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);

                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    // Only the first table is returned; the total count is read from the output
                    // afterwards.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }

        }


        /// <summary>
        /// Pages through detail rows for one applicant and product type over a date range. Unlike
        /// SelectApplicantSum, it takes no view restriction and no keywords.
        /// </summary>
        public DataTable SelectApplicantDetailList(OfficeProductStorageOutBillFilter filter)
        {
            try
            {

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductApplicantDetailList"))
                {
                    DbInstance.AddInParameter(cmd, "@ApplicantTypeID", DbType.String, filter.ApplicantTypeID);
                    // The filter's ProductTypeID is bound under the name @ApplicantProductTypeID,
                    // which is the name this procedure expects.
                    DbInstance.AddInParameter(cmd, "@ApplicantProductTypeID", DbType.String, filter.ProductTypeID);

                    DbInstance.AddInParameter(cmd, "StartApplicantTime", DbType.DateTime, filter.StartApplicantTime.HasValue ? filter.StartApplicantTime.Value.ToMorning() : filter.StartApplicantTime);
                    DbInstance.AddInParameter(cmd, "EndApplicantTime", DbType.DateTime, filter.EndApplicantTime.HasValue ? filter.EndApplicantTime.Value.ToLateNight() : filter.EndApplicantTime);

                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);

                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Stores the full match count in the filter, the same way as the other paged
                    // queries.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dt;

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }

        }

        #region 查询产品类型库存
        /// <summary>
        /// 查询产品类型库存
        /// </summary>
        /// <param name="producttypeids"> 产品类型ID集合</param>
        /// <returns></returns>
        public DataTable SelectProdutStorages(IEnumerable<string> producttypeids)
        {
            // Returns one row of ProductTypeID and Amount for each requested type that has a row
            // in the stock table; types with no stock row are simply absent.
            try
            {
                // Materializes the sequence once so the placeholder list and the binding loop see
                // the same ids in the same order. A null argument throws here and ends up as a
                // ProgramException.
                List<string> ids = producttypeids.ToList();
                // Builds one named placeholder per id, e.g. three ids give
                // "@ProductTypeID0,@ProductTypeID1,@ProductTypeID2". Only placeholder names enter
                // the SQL text. An empty list yields "IN()", which SQL Server rejects, and the
                // resulting DbException is wrapped as a ProgramException.
                string sql = string.Format(@"
                    SELECT 
                    ProductTypeID,
                    Amount 
                    FROM dbo.Crm_OfficeProductStorage 
                    WHERE ProductTypeID IN({0});
                ", string.Join(",", ids.Select((pid, i) => "@ProductTypeID" + i)));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Index i must match the placeholder built above, so ids[i] binds to
                    // "@ProductTypeID" + i.
                    for (int i = 0; i < ids.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, "@ProductTypeID" + i, DbType.String, ids[i]);
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        #endregion


        /// <summary>
        /// 检查库存数量
        /// </summary>
        /// <param name="billid">出库单ID</param>
        /// <returns></returns>
        public string CheckStorage(int billid)
        {
            try
            {

                // For each product line on the bill, compares the requested amount with the stock
                // amount, counting a missing stock row as 0, and builds a "not enough stock"
                // message naming the first short product from CRM_Commodity. TOP 1 without ORDER
                // BY means that when several lines are short, which one is reported is not fixed.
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
                    // The bill id is the only input; the SQL text itself is constant.
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    // ExecuteScalar returns the first column of the first row, here the message
                    // text, or null when no line is short.
                    object result = DbInstance.ExecuteScalar(cmd);
                    // No row gives null and a NULL message gives DBNull; both lead to a null
                    // return.
                    if (result != null && result != DBNull.Value)
                    {
                        return result.ToString();
                    }
                    // Null means no shortage was found, and the caller may go ahead with the
                    // stock-out.
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
