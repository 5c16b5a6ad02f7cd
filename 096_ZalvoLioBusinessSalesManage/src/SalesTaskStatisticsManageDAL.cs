/*
 * Runs the sales-task statistics and report queries against the database and returns the raw
 * result tables for callers to render. Each public method copies fields of a filter object, or
 * plain arguments, into named input parameters. It then executes a stored procedure through the
 * inherited DbInstance; the one exception is the report-status lookup, which runs a single
 * parameterized SQL statement. It returns the first table of the resulting DataSet, or the whole
 * DataSet for the two methods whose procedures are read as several result sets. The methods keep
 * no state of their own beyond the inherited DbInstance and Logger, so they can be called in any
 * order and independently of one another. Errors follow one pattern throughout: CrmCustomException
 * passes through untouched, while database and other exceptions are logged with their full text
 * and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.CoObject;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// SalesTaskStatisticsManage的DAL类
    /// </summary>
    public class SalesTaskStatisticsManageDAL : CrmDalBase
    {
        #region 统计
        #region 业绩漏斗分析
        /// <summary>
        /// 业绩漏斗分析
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectEmployeeLeakAnalyseList(EmployeeLeakAnalyseFilter filter)
        {
            // The try covers building the command, binding parameters and reading the result, so a
            // failure at any of these steps ends up in the catch chain below rather than escaping
            // raw.
            try
            {
                // The command is created from the stored procedure name, and the using block
                // disposes it after the result is read or when an exception leaves the block. The
                // DataSet it filled stays usable after disposal because a DataSet is disconnected
                // from the command that filled it.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskEmpLouDouAnalyse"))
                {
                    // Each filter property is bound as a named input parameter; these names must
                    // match the ones the procedure declares, and a mismatch only shows up when the
                    // command executes.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // The start and end dates are bound as DateTime exactly as the filter holds
                    // them, with no time-of-day adjustment, unlike the stage statistics and
                    // total-data methods further down.
                    DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@SaleStyleTypeID", DbType.String,filter.SaleStyleTypeID);

                    // Only the first result table is returned. If the procedure produced no result
                    // set at all, Tables[0] throws an IndexOutOfRangeException, which the general
                    // catch below logs as an unknown error and wraps.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                // Application-defined CrmCustomException is rethrown with a bare throw, so its
                // type and original stack trace reach the caller unchanged and it is neither
                // logged here nor wrapped. This clause and the DbException clause must stay ahead
                // of the catch for Exception, because C# rejects a catch for a derived type placed
                // after one for its base type.
                throw;
            }
            catch (DbException dbEx)
            {
                // Provider errors are logged as the localized data-access header, a CRLF, and the
                // exception's full ToString text including its stack trace. The detail is kept in
                // the log because the exception rethrown next does not carry it.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Only the message text goes into ProgramException and the original is not
                // attached as an inner exception, so callers see the message but not the provider
                // error type or its stack.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure lands here under the unknown-error header, for example a
                // NullReferenceException when filter itself is null and its first property is
                // read.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // As with database errors, the caller receives a ProgramException holding just the
                // message.
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectEmployeeLeakAnalyse_ReportStatus(string SaleStyle) {
            try
            {
                // A plain SQL text command is used instead of a stored procedure. A row is kept
                // only when its style id equals the parameter, IsDeleted is 0 and IsShowInReport
                // is 1, so a style with no matching rows yields an empty table rather than an
                // error.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("select left(Description,50) as description,id from CRM_SalesStatus where CoSalesTaskStyleTypeID=@SaleStyle and IsDeleted=0 and IsShowInReport=1"))
                {

                    DbInstance.AddInParameter(cmd, "@SaleStyle", DbType.String, SaleStyle);
                    // Returns the single table the statement produces, with the same error
                    // handling as the funnel list above.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                // Custom exceptions pass through unchanged, as in every method here.
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Database errors are logged and then wrapped with only their message.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
         }

        #endregion

        #region 销售目标分析
        /// <summary>
        /// 销售目标分析
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="totalCount">总数</param>
        /// <returns>查询结果</returns>
        public DataTable SelectSaleTaskAnalyseList(SaleTaskAnalyseFilter filter,out int totalCount)
        {
            // This target-analysis query also reports a row count through the out parameter,
            // computed from the table it reads.
            try
            {
                // No paging parameters are sent to this procedure, so its whole result comes back
                // in one table.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskTargetAnalyse"))
                {
                    // The dates are declared as DbType.String parameters here, unlike the
                    // DateTime-typed dates of the funnel query, so the value the procedure
                    // receives is governed by that declared type.
                    DbInstance.AddInParameter(cmd, "@StartDate", DbType.String, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@enddate", DbType.String, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);

                    // The first table is read before anything is assigned to totalCount.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The out parameter is set to 0 first so it has a definite value on every
                    // normal return path, as C# requires for out parameters.
                    totalCount = 0;
                    // A null or empty table keeps the count at 0; otherwise the count is the
                    // number of rows fetched. For example, a table of 15 rows gives totalCount 15.
                    // The figure counts only the rows returned here and does not come from a
                    // separate server-side total.
                    if (dt != null && dt.Rows.Count > 0) {
                        totalCount = dt.Rows.Count;
                    }
                    // The table is returned even when it has no rows, so callers get an empty
                    // table together with totalCount 0.
                    return dt;
                }
            }
            catch (CrmCustomException ex)
            {
                // When any exception leaves the method, the caller never receives totalCount,
                // because the method does not return normally.
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 销售目标分析排序
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectSaleTaskAnalyseSortList(SaleTaskAnalyseFilter filter,out int totalCount)
        {
            try
            {
                // This is the sorted variant of the target analysis. It binds the same five filter
                // values plus a gather type and counts rows the same way.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskTargetAnalyseSort"))
                {
                    DbInstance.AddInParameter(cmd, "@StartDate", DbType.String, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@enddate", DbType.String, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    // gatherSrc is nullable. When it has a value, its ToString() text is sent;
                    // when it is null, an empty string is sent, so the procedure receives an empty
                    // string rather than a null for the "no gather type" case.
                    DbInstance.AddInParameter(cmd, "@gatherType", DbType.String, filter.gatherSrc.HasValue ? filter.gatherSrc.Value.ToString() : String.Empty);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The count is computed as in the unsorted variant: 0 for a null or empty
                    // table, otherwise the row count.
                    totalCount = 0;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        totalCount = dt.Rows.Count;
                    }
                    return dt;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // The data-access failure is logged and then rethrown as ProgramException with
                // only its message.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 销售任务完成情况统计
        /// <summary>
        /// 销售任务完成情况统计
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectTurnoverStatisticsList(TurnoverStatisticsFilter filter, bool isTotal)
        {
            // Completion statistics are paged on the database side. isTotal is forwarded as
            // @calColTotal next to the paging values, and the procedure decides how that flag
            // changes its output.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportState"))
                {
                    // Flag is cast to int before binding, so the procedure receives the numeric
                    // value of Flag rather than any textual form of it.
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, (int)filter.Flag);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, filter.ExcutorTypeID);
                    // The ordering field is sent as plain text for the procedure to apply.
                    DbInstance.AddInParameter(cmd, "@orderfield", DbType.String, filter.Orderfield);
                    DbInstance.AddInParameter(cmd, "@productStyle", DbType.String, filter.ProductStyle);
                    // Page index and page size are passed exactly as given. Nothing here rejects
                    // zero or negative values; they reach the procedure unchanged.
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Int32, isTotal);
                    // Only the first table of the result is handed back.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                // The same three-step exception chain as the other queries follows.
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 销售任务完成情况统计-明细
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectTurnoverStatisticsDetail(TurnoverStatisticsFilter filter)
        {
            try
            {
                // The detail procedure takes the same filter type as the completion list but a
                // shorter parameter set.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportStateDetail"))
                {
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, (int)filter.Flag);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, filter.ExcutorTypeID);
                    DbInstance.AddInParameter(cmd, "@productStyle", DbType.String, filter.ProductStyle);
                    // Only a page number is sent, taken from the filter's PageIndex. The page size
                    // and ordering field that the list query sends are not forwarded to the detail
                    // procedure.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, filter.PageIndex);
                    // The detail rows come back as the first result table.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 销售任务成交预估汇总
        /// <summary>
        /// 销售任务成交预估部门汇总
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectDeptTurnoverPredictList(TurnoverPredictFilter filter, bool isTotal)
        {
            try
            {
                // This is the department-level summary of expected deals. Unlike the per-employee
                // summary below, it binds no department parameter.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportDepartmentDeal"))
                {
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // The sort field and the product style, read from the lower-case productStyle
                    // property, are passed through unchanged.
                    DbInstance.AddInParameter(cmd, "@SortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.productStyle);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, filter.PageSize);
                    // isTotal is forwarded as @calColTotal together with the page index and size
                    // above.
                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Int32, isTotal);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 销售任务成交预估个人汇总
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectEmployeeTurnoverPredictList(TurnoverPredictFilter filter, bool isTotal)
        {
            try
            {
                // The per-employee summary binds the same values as the department summary and
                // adds the department filter.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportEmployeeDeal"))
                {
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    // The department chosen in the filter narrows this employee-level summary.
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@SortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.productStyle);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, filter.PageSize);
                    // As above, isTotal reaches the procedure as @calColTotal.
                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Int32, isTotal);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 销售任务成交预估部门汇总-明细
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable TurnoverPredictDetails(TurnoverPredictFilter filter)
        {
            try
            {
                // This is the department detail behind one summary row, fetched one page number at
                // a time.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportDepartmentDealDetail"))
                {
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    // filter.Department is sent under the name @DepTypeID here rather than
                    // @chvDepartment as in the other procedures, so the department selected in the
                    // summary reaches the detail procedure under that name.
                    DbInstance.AddInParameter(cmd, "@DepTypeID", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@productStyle", DbType.String, filter.productStyle);
                    // Only the page number from PageIndex is sent; no page size is bound.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, filter.PageIndex);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 销售任务成交预估个人汇总-明细
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable TurnoverPredictEmployeeDetails(TurnoverPredictFilter filter)
        {
            try
            {
                // This is the employee detail behind one summary row. It adds the executor filter
                // to the department detail's parameters.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportEmployeeDealDetail"))
                {
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    // ExcutorTypeID is bound as @ExcutorTypeID here, while the completion queries
                    // send the same property as @chvExcutorTypeID.
                    DbInstance.AddInParameter(cmd, "@ExcutorTypeID", DbType.String, filter.ExcutorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // The page number comes from PageIndex; no page size is bound.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@productStyle", DbType.String, filter.productStyle);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 销售任务统计 状态统计
        /// <summary>
        /// 销售任务统计
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectSaleTaskStateStatisticsList(SaleTaskStateStatisticsFilter filter, bool isTotal)
        {
            try
            {
                // The status statistics query supports keyword search, several classification
                // levels, sorting, paging and the column-total flag.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskStatusReport"))
                {
                    // Null, empty or whitespace-only keywords become an empty string. Any other
                    // text passes through StringExt.ReplaceSqlInjectChar before binding. For
                    // example, "   " is sent as "", while real text is sent in its replaced form.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String,
                                                string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(filter.Keywords));
                    DbInstance.AddInParameter(cmd, "@chvCommonityName", DbType.String, filter.CommonityName);
                    DbInstance.AddInParameter(cmd, "@chvBuyer", DbType.String, filter.Buyer);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    // These classification values are declared as DbType.String, whereas the other
                    // methods declare Classification1 as Int32.
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);
                    // IntClassification1 goes to @salesClassification1, a separate parameter from
                    // the @intClassification1 bound from Classification1 above.
                    DbInstance.AddInParameter(cmd, "@salesClassification1", DbType.String, filter.IntClassification1);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
                    // Here the column-total flag is bound before the page size and index, the
                    // reverse of the other paged queries; each value is attached by its parameter
                    // name.
                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, filter.PageIndex);

                    // The single table of status rows is returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 销售任务商品统计
        /// <summary>
        /// 销售任务商品统计
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectSaleTaskProductStatisticsList(SaleTaskProductStatisticsFilter filter, int isDetail, bool isTotal)
        {
            try
            {
                // The product statistics query forwards both the isDetail argument and the isTotal
                // flag along with paging.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportCommodityListForFirst"))
                {
                    // The plan end-time range is bound as given, without the time-of-day
                    // adjustment the stage query applies.
                    DbInstance.AddInParameter(cmd, "@dtmPlanEndTimeStartDate", DbType.DateTime, filter.PlanEndTimeStartDate);
                    DbInstance.AddInParameter(cmd, "@dtmPlanEndTimeEndDate", DbType.DateTime, filter.PlanEndTimeEndDate);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.AssistorName);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@SortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
                    // isDetail is forwarded as given; this method does not check its value.
                    DbInstance.AddInParameter(cmd, "@isDetail", DbType.Int32, isDetail);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, filter.PageSize);
                    // isTotal is bound as @isTotal here, not as @calColTotal as in the other
                    // report queries.
                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 销售任务阶段统计
        /// <summary>
        /// 在销售任务阶段统计
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectSaleTaskStageStatisticsList(SaleTaskStageStatisticsFilter filter)
        {
            // The stage statistics method first rewrites keywords and dates on the filter, then
            // builds the command from the adjusted values.
            try
            {
                // Only keywords with visible text are rewritten. Null, empty or whitespace-only
                // values are left as they are, so whitespace-only text reaches the procedure
                // unchanged instead of becoming an empty string as in the status and advanced
                // queries.
                if (!String.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // The replaced text is written back onto filter itself rather than into a
                    // local, so the value bound below is the replaced one.
                    filter.Keywords = StringExt.ReplaceSqlInjectChar(filter.Keywords);
                }
                // Only dates that are present are adjusted; a null start or end date stays null
                // and is bound that way.
                if (filter.PlanEndTimeStartDate.HasValue)
                {
                    // The start date is passed through ToMorning and the end date through
                    // ToLateNight, the same treatment SelectSalesTaskTotalData gives its
                    // arguments.
                    filter.PlanEndTimeStartDate = filter.PlanEndTimeStartDate.Value.ToMorning();
                }
                if (filter.PlanEndTimeEndDate.HasValue)
                {
                    filter.PlanEndTimeEndDate = filter.PlanEndTimeEndDate.Value.ToLateNight();
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskProgressReportResult"))
                {
                    // These bindings read the adjusted properties, so the adjustment steps above
                    // must run before the command is built.
                    DbInstance.AddInParameter(cmd, "@dtmPlanEndTimeStartDate", DbType.DateTime, filter.PlanEndTimeStartDate);
                    DbInstance.AddInParameter(cmd, "@dtmPlanEndTimeEndDate", DbType.DateTime, filter.PlanEndTimeEndDate);
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // This report sends no paging or total parameters, so the full result arrives
                    // in one table.
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.SortField);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 高级统计
        /// <summary>
        /// 高级统计
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果</returns>
        public DataTable SelectSaleTaskStageQueryList(SaleTaskStageQueryFilter filter, bool isTotal)
        {
            try
            {
                // The advanced statistics query combines the widest set of filters: plan end
                // dates, an amount range, keywords, people, status and paging.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskReportAdvopList"))
                {
                    DbInstance.AddInParameter(cmd, "@dtmPlanEndTimeStartDate", DbType.DateTime, filter.PlanEndTimeStartDate);
                    DbInstance.AddInParameter(cmd, "@dtmPlanEndTimeEndDate", DbType.DateTime, filter.PlanEndTimeEndDate);
                    // The lower and upper amounts are bound as Decimal. Nothing here checks that
                    // the lower bound does not exceed the upper one.
                    DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.Decimal, filter.LowerSum);
                    DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.Decimal, filter.UpperSum);
                    // Keywords are handled as in the status statistics: blank becomes an empty
                    // string, and anything else goes through ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String,
                                                string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(filter.Keywords));
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.CommodityTypeID);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName);
                    DbInstance.AddInParameter(cmd, "@chvAssistorTypeID", DbType.String, filter.AssistorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // The status id and the status choice type are both sent as integers for the
                    // procedure to combine.
                    DbInstance.AddInParameter(cmd, "@IntStatusID", DbType.Int32, filter.StatusID);
                    DbInstance.AddInParameter(cmd, "@IntStatusChooseType", DbType.Int32, filter.IntStatusChooseType);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(cmd, "@calColTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, filter.PageSize);
                    // Only the first table is returned, even though the procedure receives the
                    // column-total flag.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 销售情况统计

        /// <summary>
        /// 获取销售漏斗转化率
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectPercent(SaleStaFilter filter)
        {
            try
            {
                // SelectPercent, SelectChain and SelectThreads all take a SaleStaFilter and bind
                // its style, executor, department, commodity, interunit style and interunit type
                // under the same parameter names.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_Salespercent"))
                {
                    DbInstance.AddInParameter(cmd, "SaleStyle", DbType.String, filter.SaleStyle);
                    DbInstance.AddInParameter(cmd, "@excutor", DbType.String, filter.Excutor);
                    DbInstance.AddInParameter(cmd, "@department", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@commodity", DbType.String, filter.Commodity);
                    DbInstance.AddInParameter(cmd, "@interunitStyle", DbType.String, filter.InterunitStyle);
                    DbInstance.AddInParameter(cmd, "@interunit", DbType.String, filter.InterunitTypeID);
                    // curDate is turned into text with ToShortDateString, which follows the
                    // current culture's short date pattern, so the string the procedure receives
                    // depends on the culture of the running thread.
                    DbInstance.AddInParameter(cmd, "@curDate", DbType.String, filter.curDate.ToShortDateString());
                    // The stage, date unit and data selector are sent as integers as the filter
                    // holds them.
                    DbInstance.AddInParameter(cmd, "@stage", DbType.Int32, filter.stage);
                    DbInstance.AddInParameter(cmd, "@dateUnit", DbType.Int32, filter.dateUnit);
                    DbInstance.AddInParameter(cmd, "@data", DbType.Int32, filter.Data);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
                    // T is the only Boolean this query sends.
                    DbInstance.AddInParameter(cmd, "@T", DbType.Boolean,filter.T);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取销售链条数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataSet SelectChain(SaleStaFilter filter)
        {
            try
            {
                // The stage-based chain procedure is the default.
                string procedureName = "spCRM_SaleChainStage";
                // The class-based procedure is used only when ChainType equals the integer value
                // of SaleChainFilterType.SaleClass. Any other value, including one not defined in
                // that enum, falls back to the stage-based procedure.
                if (filter.ChainType == (int)SaleChainFilterType.SaleClass)
                    procedureName = "spCRM_SaleChainClass";

                // Both procedures receive the identical parameter list below, so they must both
                // declare these parameter names.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(procedureName))
                {
                    DbInstance.AddInParameter(cmd, "SaleStyle", DbType.String, filter.SaleStyle);
                    DbInstance.AddInParameter(cmd, "@excutor", DbType.String, filter.Excutor);
                    DbInstance.AddInParameter(cmd, "@department", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@commodity", DbType.String, filter.Commodity);
                    DbInstance.AddInParameter(cmd, "@interunitStyle", DbType.String, filter.InterunitStyle);
                    DbInstance.AddInParameter(cmd, "@interunit", DbType.String, filter.InterunitTypeID);
                    // BeginDate and EndDate are declared as DbType.String parameters, as in the
                    // trends query.
                    DbInstance.AddInParameter(cmd, "@begindate", DbType.String, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@enddate", DbType.String, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@dateUnit", DbType.Int32, filter.dateUnit);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(cmd, "@data", DbType.Int32, filter.Data);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // The whole DataSet is returned, so callers can read every result set the
                    // chosen procedure produces, not only the first.
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取销售趋势数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectThreads(SaleStaFilter filter)
        {
            try
            {
                // The trends query binds the shared SaleStaFilter fields plus a begin and end date
                // range.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTrends"))
                {
                    DbInstance.AddInParameter(cmd, "SaleStyle", DbType.String, filter.SaleStyle);
                    DbInstance.AddInParameter(cmd, "@excutor", DbType.String, filter.Excutor);
                    DbInstance.AddInParameter(cmd, "@department", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@commodity", DbType.String, filter.Commodity);
                    DbInstance.AddInParameter(cmd, "@interunitStyle", DbType.String, filter.InterunitStyle);
                    DbInstance.AddInParameter(cmd, "@interunit", DbType.String, filter.InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(cmd, "@beginDate", DbType.String, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@endDate", DbType.String, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@dateUnit", DbType.Int32, filter.dateUnit);
                    DbInstance.AddInParameter(cmd, "@data", DbType.Int32, filter.Data);
                    // ChildDepart is bound as the Boolean @Child. Of the three SaleStaFilter
                    // queries, only this one sends it.
                    DbInstance.AddInParameter(cmd, "@Child", DbType.Boolean, filter.ChildDepart);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    // Only the first table of the trends result is returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Runs the sale expectation query over two date ranges, the expected date and the creation
        /// date, plus organizational filters, and returns the whole DataSet so callers can read
        /// every result set the procedure produces.
        /// </summary>
        public DataSet SelectSaleExpect(SaleExpectFilter filter)
        {
            try
            {                 
                // No dates are adjusted here; all four range bounds are bound as DateTime values
                // exactly as the filter holds them.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SaleExpect"))
                {
                    DbInstance.AddInParameter(cmd, "@expectBeginDate", DbType.DateTime, filter.ExpectBeginDate);
                    DbInstance.AddInParameter(cmd, "@expectEndDate", DbType.DateTime, filter.ExpectEndDate);
                    DbInstance.AddInParameter(cmd, "@createBeginDate", DbType.DateTime, filter.CreateBeginDate);
                    DbInstance.AddInParameter(cmd, "@createEndDate", DbType.DateTime, filter.CreateEndDate);
                    DbInstance.AddInParameter(cmd, "@department", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@interunitStyle", DbType.String, filter.InterunitStyle);
                    DbInstance.AddInParameter(cmd, "@interunitTypeId", DbType.String, filter.InterunitTypeID);
                    // Several filter properties go to differently named parameters here: Excutor
                    // and CoExcutor become @exctorTypeId and @coExctorTypeId, and Commodity and
                    // CommodityStyle become @productTypeId and @productStyle.
                    DbInstance.AddInParameter(cmd, "@exctorTypeId", DbType.String, filter.Excutor);
                    DbInstance.AddInParameter(cmd, "@coExctorTypeId", DbType.String, filter.CoExcutor);
                    DbInstance.AddInParameter(cmd, "@productTypeId", DbType.String, filter.Commodity);
                    DbInstance.AddInParameter(cmd, "@productStyle", DbType.String, filter.CommodityStyle);
                    // selectType is sent as the integer @type, and the procedure decides which
                    // result it produces from that value.
                    DbInstance.AddInParameter(cmd, "@type", DbType.Int32, filter.selectType);
                    DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, filter.EmployeeTypeId);
                    // The full DataSet is returned rather than Tables[0], so an empty first result
                    // set does not cause an exception here.
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // The database failure is logged and then wrapped with only its message, as
                // elsewhere.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #endregion

        #region 销售任务 时间段一键统计

        /// <summary>
        /// 销售任务 时间段一键统计
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskTotalData(string userTypeId,DateTime startDate,DateTime endDate)
        {
            // The one-step total query takes plain arguments instead of a filter object.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskTotalData"))
                {
                    // startDate is passed through ToMorning and endDate through ToLateNight.
                    // Because the DateTime parameters are not nullable, both adjustments run on
                    // every call.
                    DbInstance.AddInParameter(cmd, "@startDate", DbType.DateTime, startDate.ToMorning());
                    DbInstance.AddInParameter(cmd, "@endDate", DbType.DateTime, endDate.ToLateNight());
                    // The user type id is sent as @chvEmployeeTypeID, the same parameter name the
                    // other queries fill from their filter's EmployeeTypeID.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    

                    // The single table of totals is returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Database errors are logged and rethrown as ProgramException with the message
                // only.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Other failures are logged under the unknown-error header and wrapped the same
                // way.
                throw new ProgramException(ex.Message);
            }

        }

        #endregion
    }
}
