/*
 * Runs the sales-task statistics and report queries against the CRM database and returns each
 * result as a disconnected DataTable. Every method takes the same path: get a command from
 * DbInstance (a stored procedure, or in one case a parameterized SQL string), copy fields of a
 * filter object into named input parameters, run ExecuteDataSet and return its first table. Paging
 * is mostly done by the procedures through page parameters, but SelectSaleTaskAnalyseList fetches
 * the whole result, cuts one page in memory and reports the full row count through an out
 * parameter. Each method uses the same three catch clauses, so callers get either a
 * CrmCustomException unchanged or a ProgramException after the failure is logged. The methods keep
 * no fields of their own and can be called in any order, though SelectSaleTaskStageStatisticsList
 * rewrites some values in the filter it is given.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Db;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 说明：销售任务统计分析管理数据操作实现类
    /// </summary>
    public class SalesTaskStatisticsManageDAL : CrmDalBase
    {
        #region 员工销售线索流失分析

        /// <summary>
        /// 员工销售线索流失分析列表查询
        /// </summary>
        /// <param name="filter">员工销售线索流失分析查询实体</param>
        /// <returns>员工销售线索流失分析列表</returns>
        public DataTable SelectEmployeeLeakAnalyseList(EmployeeLeakAnalyseFilter filter)
        {
            // The try covers building the command, binding parameters and reading the result, so a
            // failure at any of these steps goes through the catch clauses below.
            try
            {
                // The using block disposes the command once ExecuteDataSet has filled the DataSet.
                // The returned DataTable holds its rows in memory and stays usable after the
                // command is gone.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskEmpLouDouAnalyse"))
                {
                    // Filter values are bound by parameter name. Each name must match a parameter
                    // of the stored procedure exactly, or the call fails and goes to the
                    // DbException handler.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // The two dates are bound as DbType.DateTime, unlike
                    // SelectSaleTaskAnalyseList, which binds its date range as strings.
                    DbInstance.AddInParameter(dbCommand, "@startdate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@enddate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    // SaleStyleTypeID goes in as a string. SelectEmployeeLeakAnalyse_ReportStatus
                    // filters status rows by a value of the same kind, which a caller can use to
                    // fetch the status columns that match this list.
                    DbInstance.AddInParameter(dbCommand, "@SaleStyleTypeID", DbType.String, filter.SaleStyleTypeID);
                    // Only the first result set is read, and any further tables the procedure
                    // returns are dropped. If the procedure returns no result set at all,
                    // Tables[0] throws IndexOutOfRangeException, which the general Exception
                    // clause logs and wraps.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown with a bare throw, which keeps its stack trace
                // and skips logging, so these errors reach the caller exactly as raised.
                throw;
            }
            catch (DbException dbException)
            {
                // The log entry puts the localized DATA_ACCESS_ERROR text and the full exception
                // text (type, message and stack) on separate lines, because the exception thrown
                // next carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                // The new ProgramException is built from the message string alone, so callers see
                // the wording of the database error but not its type or stack.
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                // This clause must stay last: C# rejects a catch for Exception placed before the
                // more specific CrmCustomException or DbException clauses. It catches anything
                // else, such as a null filter or a missing result table.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Failures that are neither custom nor database errors end up as ProgramException
                // too, so callers only need to handle those two exception types.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 员工销售线索流失分析状态列表
        /// </summary>
        /// <param name="SaleStyle">时机ID</param>
        /// <returns>员工销售线索流失分析状态列表</returns>
        public DataTable SelectEmployeeLeakAnalyse_ReportStatus(string SaleStyle)
        {
            // Uses the same catch layout as SelectEmployeeLeakAnalyseList: custom exceptions pass
            // through, and database and other errors are logged and wrapped.
            try
            {
                // Inline SQL instead of a stored procedure. It returns only rows for the given
                // SaleStyle that have IsDeleted=0 and IsShowInReport=1, with Description cut to
                // its first 50 characters and exposed under the lower-case column name
                // description, next to id.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("select left(Description,50) as description,id from CRM_SalesStatus where CoSalesTaskStyleTypeID=@SaleStyle and IsDeleted=0 and IsShowInReport=1"))
                {
                    // The value is sent as a named parameter, not joined into the SQL text, so the
                    // query string never changes with the input.
                    DbInstance.AddInParameter(dbCommand, "@SaleStyle", DbType.String, SaleStyle);
                    // The table has the two columns description and id, in the order the select
                    // list gives them.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
        #region 责任人销售目标分析

        /// <summary>
        /// 销售任务目标分析表
        /// </summary>
        /// <param name="filter">责任人销售目标分析查询实体</param>
        /// <returns>销售任务目标分析表</returns>
        public DataTable SelectSaleTaskAnalyseList(SaleTaskAnalyseFilter filter, out int totalCount)
        {
            // Both the database call and the in-memory paging below are inside this try, so an
            // error in either path is logged and wrapped the same way.
            try
            {
                // No page number or size is sent to this procedure. It returns every matching row,
                // and the page is cut out below.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskTargetAnalyse"))
                {
                    // StartDate and EndDate are bound with DbType.String here, so the text form of
                    // the filter values reaches the procedure, not DateTime values.
                    DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.String, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@enddate", DbType.String, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);

                    // The whole result set is held in memory before paging, so memory use grows
                    // with the total number of matching rows, not with the page size.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // totalCount is set to 0 first so that the out parameter has a value on the
                    // no-rows path, where the unpaged table is returned.
                    totalCount = 0;

                    // If ChkDataTableHasRow reports no rows, the else branch returns the table as
                    // fetched and totalCount stays 0.
                    if (ChkDataTableHasRow(dt))
                    {
                        // totalCount is the full row count before paging, which lets the caller
                        // work out the number of pages.
                        totalCount = dt.Rows.Count;
                        // PageIndex counts from 1. With PageSize 20 and PageIndex 3, start is 20 ×
                        // 2 = 40, the zero-based index of the first row on the page.
                        int start = filter.PageSize * (filter.PageIndex - 1);
                        // end is inclusive: with PageSize 20 and PageIndex 3 it is 20 × 3 − 1 =
                        // 59. If only 45 rows exist, rows 40 to 44 are copied and totalCount is
                        // 45.
                        int end = filter.PageSize * filter.PageIndex - 1;
                        // Clone copies only the column schema and no rows, so the page table keeps
                        // the same columns as the full result.
                        DataTable pageDt = dt.Clone();

                        // count is taken once from totalCount, so the bound stays fixed while the
                        // loop runs.
                        for (int i = 0, count = totalCount; i < count; i++)
                        {
                            if (i < start)
                            {
                                // Rows before the requested page are skipped one by one. If start
                                // is at or past the last row, the loop copies nothing and an empty
                                // table with the full schema is returned.
                                continue;
                            }
                            if (i >= start && i <= end)
                            {
                                // ImportRow copies the row's values and row state into pageDt,
                                // because a DataRow can belong to only one table.
                                pageDt.ImportRow(dt.Rows[i]);
                            }
                            else if (i > end)
                            {
                                // The loop stops at the first index past end, so rows after the
                                // page are never visited.
                                break;
                            }
                        }

                        // The caller gets at most PageSize rows, while totalCount still reports
                        // the size of the whole result.
                        return pageDt;
                    }
                    else
                    {
                        // Returned as fetched, with no paging applied.
                        return dt;
                    }
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through, and database and other errors are logged and
                // wrapped as in the methods above. An exception thrown while paging also ends up
                // as ProgramException.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 营业额统计

        /// <summary>
        /// 营业额统计列表
        /// </summary>
        /// <param name="filter">营业额统计查询实体</param>
        /// <param name="isTotal">是否计算总列数</param>
        /// <returns>营业额统计列表</returns>
        public DataTable SelectTurnoverStatisticsList(TurnoverStatisticsFilter filter, bool isTotal)
        {
            try
            {
                // Paging and ordering for this list are done by the procedure, which gets page
                // index, page size and sort field as parameters.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportState"))
                {
                    // Flag is cast to int before binding so that it matches the DbType.Int32
                    // parameter.
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, (int)filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorTypeID", DbType.String, filter.ExcutorTypeID);
                    // Orderfield is passed through as given. How the procedure uses this text to
                    // order rows is up to the procedure.
                    DbInstance.AddInParameter(dbCommand, "@orderfield", DbType.String, filter.Orderfield);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    // isTotal is bound as @calColTotal with DbType.Int32, so the procedure
                    // receives the flag as an integer, not a bit.
                    DbInstance.AddInParameter(dbCommand, "@calColTotal", DbType.Int32, isTotal);
                    // Only the first result set is returned. Any row count or total the procedure
                    // produces must therefore come back inside this table.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Same error handling as the list queries above: CrmCustomException passes through
                // unchanged.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 营业额统计明细表
        /// </summary>
        /// <param name="filter">营业额统计查询实体</param>
        /// <returns>营业额统计明细表</returns>
        public DataTable SelectTurnoverStatisticsDetail(TurnoverStatisticsFilter filter)
        {
            try
            {
                // Takes the same TurnoverStatisticsFilter as SelectTurnoverStatisticsList and
                // binds the same filter fields, so a detail request given the same filter covers
                // the same records as the list.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportStateDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, (int)filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorTypeID", DbType.String, filter.ExcutorTypeID);
                    // Only a page number goes to the detail procedure, bound as @intPageNo. No
                    // page size or total flag is sent, so the procedure decides the page size.
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);

                    // The returned table is the first result set, handed back without changes.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Errors are handled as in the list query: custom ones are rethrown as they are,
                // and others are logged and wrapped.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 成交预测分析
        /// <summary>
        /// 部门营业额预测列表
        /// </summary>
        /// <param name="filter">成交预测分析查询实体</param>
        /// <param name="isTotal">是否计算总列数</param>
        /// <returns>部门营业额预测列表</returns>
        public DataTable SelectDeptTurnoverPredictList(TurnoverPredictFilter filter, bool isTotal)
        {
            try
            {
                // The department-level forecast list binds no department parameter, unlike the
                // employee version below, which filters by filter.Department.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportDepartmentDeal"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // The sort field is bound as @SortField, without the chv prefix the other
                    // string parameters in this method use.
                    DbInstance.AddInParameter(dbCommand, "@SortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    // isTotal is again sent as an Int32 @calColTotal flag, with paging left to the
                    // procedure.
                    DbInstance.AddInParameter(dbCommand, "@calColTotal", DbType.Int32, isTotal);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The first result set is returned as the procedure sorted and paged it.
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Uses the same pass-through, log and wrap pattern as the other queries.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 员工营业额预测列表
        /// </summary>
        /// <param name="filter">成交预测分析查询实体</param>
        /// <param name="isTotal">是否计算总列数</param>
        /// <returns>员工营业额预测列表</returns>
        public DataTable SelectEmployeeTurnoverPredictList(TurnoverPredictFilter filter, bool isTotal)
        {
            try
            {
                // Binds the same parameters as SelectDeptTurnoverPredictList plus @chvDepartment,
                // so rows can be narrowed to one department.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportEmployeeDeal"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    // filter.Department is bound as @chvDepartment here, while
                    // TurnoverPredictDetails binds the same field as @DepTypeID.
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@SortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "@calColTotal", DbType.Int32, isTotal);
                    // Only the first table is read from the result.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown, and other failures are logged and wrapped in
                // ProgramException.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 部门营业额预测明细表
        /// </summary>
        /// <param name="filter">成交预测分析查询实体</param>
        /// <returns>部门营业额预测明细表</returns>
        public DataTable TurnoverPredictDetails(TurnoverPredictFilter filter)
        {
            try
            {
                // Detail rows behind the department forecast. Like the other detail queries, it
                // sends only a page number.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportDepartmentDealDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    // The department filter is bound under the name @DepTypeID, not
                    // @chvDepartment, to match this procedure's parameter list.
                    DbInstance.AddInParameter(dbCommand, "@DepTypeID", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // Only the page number is bound as @intPageNo, with no page size, so the
                    // procedure sets how many rows a page holds.
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);
                    // The first table of the result is what the caller receives.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Errors are handled as elsewhere in this class.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 员工成交预测明细表
        /// </summary>
        /// <param name="filter">成交预测分析查询实体</param>
        /// <returns>员工成交预测明细表</returns>
        public DataTable TurnoverPredictEmployeeDetails(TurnoverPredictFilter filter)
        {
            try
            {
                // Employee-level detail query. Besides the shared filter fields, it narrows rows
                // by executor type.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportEmployeeDealDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    // The executor filter is bound as @ExcutorTypeID, without the chv prefix that
                    // the turnover statistics queries use for the same field.
                    DbInstance.AddInParameter(dbCommand, "@ExcutorTypeID", DbType.String, filter.ExcutorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // Paging here is by page number alone, as in the other detail methods.
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);

                    // Returned as the procedure produced it.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through unchanged.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 销售统计报告
        /// <summary>
        /// 销售统计报告列表
        /// </summary>
        /// <param name="filter">销售统计报告查询实体</param>
        /// <param name="isTotal">是否计算总列数</param>
        /// <returns>销售统计报告列表</returns>
        public DataTable SelectSaleTaskStateStatisticsList(SaleTaskStateStatisticsFilter filter, bool isTotal)
        {
            try
            {
                // Status report query. All filtering, sorting, totals and paging are sent to the
                // procedure in one call.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskStatusReport"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCommand, "@chvCommonityName", DbType.String, filter.CommonityName);
                    DbInstance.AddInParameter(dbCommand, "@chvBuyer", DbType.String, filter.Buyer);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    // The four classification values are bound with DbType.String although their
                    // parameter names carry an int prefix, so the values arrive in text form.
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@intClassification4", DbType.String, filter.Classification4);
                    // filter.IntClassification1 is bound to @salesClassification1 and is a
                    // different field from filter.Classification1 bound above. Keep the two apart
                    // when changing either.
                    DbInstance.AddInParameter(dbCommand, "@salesClassification1", DbType.String, filter.IntClassification1);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, filter.SortField);
                    // The total flag is bound before the page parameters. Parameters are matched
                    // by name, so their order here does not change the call.
                    DbInstance.AddInParameter(dbCommand, "@calColTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    // The first result set is the report page.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Uses the same three-way exception handling as the other queries.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 产品统计报告
        /// <summary>
        /// 产品统计报告列表
        /// </summary>
        /// <param name="filter">产品统计报告查询实体</param>
        /// <param name="isDetail">产品统计报告是否明细</param>
        /// <param name="isTotal">产品统计报告是否总量</param>
        /// <returns>销售统计报告列表</returns>
        public DataTable SelectSaleTaskProductStatisticsList(SaleTaskProductStatisticsFilter filter, int isDetail, bool isTotal)
        {
            try
            {
                // Product report query. isDetail chooses the kind of output and isTotal asks for
                // totals; both are sent to the procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportCommodityListForFirst"))
                {
                    // This report filters on the plan-end-time range, not the start and end dates
                    // the turnover queries use.
                    DbInstance.AddInParameter(dbCommand, "@dtmPlanEndTimeStartDate", DbType.DateTime, filter.PlanEndTimeStartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmPlanEndTimeEndDate", DbType.DateTime, filter.PlanEndTimeEndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorName", DbType.String, filter.ExcutorName);
                    DbInstance.AddInParameter(dbCommand, "@chvAssistorName", DbType.String, filter.AssistorName);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@SortField", DbType.String, filter.SortField);
                    // isDetail is taken as an int and bound unchanged, so the procedure decides
                    // what each value means.
                    DbInstance.AddInParameter(dbCommand, "@isDetail", DbType.Int32, isDetail);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    // Unlike the other list queries, this total flag goes in as @isTotal, not
                    // @calColTotal, still typed Int32.
                    DbInstance.AddInParameter(dbCommand, "@isTotal", DbType.Int32, isTotal);

                    // Only the first result table is returned.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown, and database or other errors are logged and
                // wrapped.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 销售阶段进度统计
        /// <summary>
        /// 销售阶段进度统计列表
        /// </summary>
        /// <param name="filter">销售阶段进度统计查询实体</param>
        /// <returns>销售阶段进度统计列表</returns>
        public DataTable SelectSaleTaskStageStatisticsList(SaleTaskStageStatisticsFilter filter)
        {
            // The filter changes below are inside the try, so an exception from them is logged and
            // wrapped like a database error.
            try
            {
                // Keywords are passed through StringExt.ReplaceSqlInjectChar only when they
                // contain something other than white space. Null, empty or blank keywords are
                // bound as they are.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // The cleaned text is written back into filter.Keywords, so the caller's
                    // filter object is changed by this call.
                    filter.Keywords = StringExt.ReplaceSqlInjectChar(filter.Keywords);
                }
                // A null start date is left null and bound as is. Only a date that has a value is
                // replaced by the result of ToMorning.
                if (filter.PlanEndTimeStartDate.HasValue)
                {
                    // This also overwrites the caller's filter. If the same filter is passed in
                    // again, ToMorning runs on the already adjusted value.
                    filter.PlanEndTimeStartDate = filter.PlanEndTimeStartDate.Value.ToMorning();
                }
                if (filter.PlanEndTimeEndDate.HasValue)
                {
                    // The end date is replaced by ToLateNight in the same way, and likewise only
                    // when it has a value.
                    filter.PlanEndTimeEndDate = filter.PlanEndTimeEndDate.Value.ToLateNight();
                }

                // No paging or total parameters are sent, so this returns every matching row in
                // one table.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskProgressReportResult"))
                {
                    DbInstance.AddInParameter(dbCommand, "@dtmPlanEndTimeStartDate", DbType.DateTime, filter.PlanEndTimeStartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmPlanEndTimeEndDate", DbType.DateTime, filter.PlanEndTimeEndDate);
                    // Receives the keywords after the replacement above, not the caller's original
                    // text.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords);

                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorName", DbType.String, filter.ExcutorName);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // Sorting is left to the procedure through @chvSortField.
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, filter.SortField);

                    // The first result set is returned without further processing.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions keep their original stack because of the bare throw.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 业务列表
        /// <summary>
        /// 业务列表
        /// </summary>
        /// <param name="filter">业务列表</param>
        /// <param name="isTotal">是否计算总行数</param>
        /// <returns>业务列表</returns>
        public DataTable SelectSaleTaskStageQueryList(SaleTaskStageQueryFilter filter, bool isTotal)
        {
            try
            {
                // Business list query. Amount range, status choice, sort, totals and paging are
                // all handled by the procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportAdvopList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@dtmPlanEndTimeStartDate", DbType.DateTime, filter.PlanEndTimeStartDate);
                    DbInstance.AddInParameter(dbCommand, "@dtmPlanEndTimeEndDate", DbType.DateTime, filter.PlanEndTimeEndDate);
                    // LowerSum and UpperSum are bound with DbType.Decimal and give the amount
                    // range to the procedure.
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.LowerSum);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.UpperSum);
                    // Unlike SelectSaleTaskStageStatisticsList, the keywords are bound here as the
                    // filter holds them, with no ReplaceSqlInjectChar step.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorName", DbType.String, filter.ExcutorName);
                    DbInstance.AddInParameter(dbCommand, "@chvAssistorTypeID", DbType.String, filter.AssistorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // StatusID and IntStatusChooseType are both bound as Int32. The procedure
                    // receives the status and the choice type as two separate inputs.
                    DbInstance.AddInParameter(dbCommand, "@IntStatusID", DbType.Int32, filter.StatusID);
                    DbInstance.AddInParameter(dbCommand, "@IntStatusChooseType", DbType.Int32, filter.IntStatusChooseType);
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, filter.SortField);
                    // The total flag goes in as an Int32 @calColTotal, as in the other paged list
                    // queries.
                    DbInstance.AddInParameter(dbCommand, "@calColTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    // The first result set holds the requested page.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Errors are handled the same way as in every other query in this class.
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
