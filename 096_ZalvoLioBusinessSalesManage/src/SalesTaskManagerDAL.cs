/*
 * Reads sales-task statistics, sales-task lists and the sales-task style types a user may see,
 * using stored procedures and, for the style types, inline SQL text. Each method builds a
 * DbCommand on the inherited DbInstance, binds values from a filter object or its arguments, runs
 * it and returns the first table of the result. The paged chart methods and the list method also
 * read a row-count output parameter after execution and hand it back through the filter or an out
 * argument. Every method follows the same error policy: CrmCustomException passes through
 * unchanged, while database and other exceptions are logged and rethrown as ProgramException with
 * code -1.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.SalesManage
{
    public partial class SalesTaskManagerDAL : ZalvoLio.Common.CrmDalBase
    {
        #region 销售任务统计

        /// <summary>
        /// 成交金额统计图数据获取
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectDealMoneyChart(OperateChartFilter filter)
        {
            // The try also covers reading from filter, so a null filter fails with a
            // NullReferenceException that the general catch below turns into a ProgramException.
            try
            {
                // The using block disposes the command on every exit path, including the return
                // from inside it and any exception.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectDealMoneyChart"))
                {
                    // Parameter names and DbTypes must line up with the stored procedure's
                    // parameters; a name the procedure does not declare surfaces as a DbException
                    // at execution.
                    DbInstance.AddInParameter(cmd, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, filter.CurrentUser);
                    // Size 4 matches the four bytes of an Int32; the value is only available after
                    // the command has executed.
                    DbInstance.AddOutParameter(cmd, "totalCount", DbType.Int32, 4);

                    // Only the first result table is kept. If the procedure returns no result set,
                    // Tables[0] throws and the caller gets a ProgramException.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // This must come after ExecuteDataSet because the output value is filled by
                    // execution. The direct (int) unboxing throws InvalidCastException if the
                    // procedure leaves totalCount NULL. The count is written back onto the
                    // caller's filter, so callers read filter.TotalCount after this returns.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(cmd, "totalCount");
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // This catch must stay ahead of catch (Exception); otherwise custom exceptions
                // would be logged and rewrapped. The bare throw keeps the original stack trace.
                throw;
            }
            catch (DbException dbEx)
            {
                // DbException is caught before Exception so database failures get the data-access
                // message prefix. The full ToString, with its stack trace, goes to the log, while
                // the new ProgramException is built from the message text alone.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Catch-all for everything else, including null filters, missing result tables and
                // the InvalidCastException from a NULL output value.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 成交金额报表数据获取
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectDealMoneyReport(OperateChartFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectDealMoneyReport"))
                {
                    // The report takes no paging arguments and returns no count, so
                    // filter.TotalCount is left as the caller set it.
                    DbInstance.AddInParameter(cmd, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "endDate", DbType.DateTime, filter.EndDate);
                    // A second date range, taken from PreviousStartDate and PreviousEndDate, is
                    // sent in the same call alongside the current range.
                    DbInstance.AddInParameter(cmd, "previousStartDate", DbType.DateTime, filter.PreviousStartDate);
                    DbInstance.AddInParameter(cmd, "previousEndDate", DbType.DateTime, filter.PreviousEndDate);
                    DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, filter.CurrentUser);

                    // The procedure receives both ranges at once and returns a single table;
                    // nothing else is read back from the command.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 预计成交金额统计图数据获取
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectExpectMoneyChart(OperateChartFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectExpectMoneyChart"))
                {
                    // Same paging and count contract as SelectDealMoneyChart, with one more input:
                    // the style type ID.
                    DbInstance.AddInParameter(cmd, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, filter.CurrentUser);
                    // StyleTypeId is bound as a string, so its value reaches the procedure
                    // unchanged as text.
                    DbInstance.AddInParameter(cmd, "styleTypeID", DbType.String, filter.StyleTypeId);
                    DbInstance.AddOutParameter(cmd, "totalCount", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The row count is copied onto the filter, overwriting any TotalCount left
                    // there by an earlier call that used the same filter.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(cmd, "totalCount");

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 预计成交金额报表数据获取
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectExpectMoneyReport(OperateChartFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectExpectMoneyReport"))
                {
                    // Current and previous ranges plus the style type ID; like the other report
                    // methods it has no paging and no output count.
                    DbInstance.AddInParameter(cmd, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "previousStartDate", DbType.DateTime, filter.PreviousStartDate);
                    DbInstance.AddInParameter(cmd, "previousEndDate", DbType.DateTime, filter.PreviousEndDate);
                    DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, filter.CurrentUser);
                    DbInstance.AddInParameter(cmd, "styleTypeID", DbType.String, filter.StyleTypeId);

                    // The caller gets the first table only.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 销售任务状态统计图数据获取
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskStatusChart(OperateChartFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectSalesTaskStatusChart"))
                {
                    // Paged chart query narrowed by style type; the parameter set matches
                    // SelectExpectMoneyChart, only the procedure differs.
                    DbInstance.AddInParameter(cmd, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, filter.CurrentUser);
                    DbInstance.AddInParameter(cmd, "styleTypeID", DbType.String, filter.StyleTypeId);
                    DbInstance.AddOutParameter(cmd, "totalCount", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Same NULL-sensitive unboxing as the other chart methods: a NULL totalCount
                    // ends in a ProgramException instead of a zero count.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(cmd, "totalCount");

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 销售任务状态报表数据获取
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskStatusReport(OperateChartFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectSalesTaskStatusReport"))
                {
                    // Parameter set matches SelectExpectMoneyReport: two date ranges, the current
                    // user and the style type ID.
                    DbInstance.AddInParameter(cmd, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "previousStartDate", DbType.DateTime, filter.PreviousStartDate);
                    DbInstance.AddInParameter(cmd, "previousEndDate", DbType.DateTime, filter.PreviousEndDate);
                    DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, filter.CurrentUser);
                    DbInstance.AddInParameter(cmd, "styleTypeID", DbType.String, filter.StyleTypeId);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 销售任务新增统计图数据获取
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskAddChart(OperateChartFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectSalesTaskAddChart"))
                {
                    // Paged chart query without a style-type input; its parameter set matches
                    // SelectDealMoneyChart.
                    DbInstance.AddInParameter(cmd, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, filter.CurrentUser);
                    DbInstance.AddOutParameter(cmd, "totalCount", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The count is read only after execution and stored on the filter for the
                    // caller.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(cmd, "totalCount");

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 销售任务新增报表数据获取
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskAddReport(OperateChartFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectSalesTaskAddReport"))
                {
                    // This report binds only the current range and the user: no paging, no
                    // previous range and no style type.
                    DbInstance.AddInParameter(cmd, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, filter.CurrentUser);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 销售任务
        /// <summary>
        /// 按条件（宏过滤条件）分页查询公开销售任务数据
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="filter">过滤条件、包含了Keyword(关键字过滤条件)和 CoSalesTaskFilter(高级过滤条件)</param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="RowCount"></param>
        /// <returns></returns>
        public DataTable SelectCoSalesTaskList(string usertypeid, SalesTaskFilter filter, int pageIndex, int pageSize, out int RowCount)
        {
            try
            {
                // Blank or whitespace-only keywords are turned into an empty string on the
                // caller's own filter object, so the caller sees this change after the call.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }
                if (!string.IsNullOrWhiteSpace(filter.excelueds))
                {
                    // Each comma-separated item has its single quotes doubled and is then wrapped
                    // in quotes. For example, "a,b'c" becomes "'a','b''c'", and "a,,b" becomes
                    // "'a','','b'". Spaces are not trimmed, so "a, b" yields "'a',' b'". The
                    // result replaces the value on the caller's filter.
                    filter.excelueds = string.Join(",", filter.excelueds.Split(',').Select(str => "'" + str.Replace("'", "''") + "'"));
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoSalesTaskAddList"))
                {
                    // A missing ObjectB is sent as an empty string rather than DBNull, so the
                    // procedure sees '' for "not set".
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvObjectBTypeID", DbType.String, filter.ObjectBTypeID);
                    // ObjectA is converted with ToString and has no missing-value branch like
                    // ObjectB.
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, filter.ObjectA.ToString());
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, filter.ObjectATypeId);
                    // After the normalisation above, a blank keyword is always sent as null.
                    // Otherwise the text goes through StringExt.ReplaceSqlInjectChar before it is
                    // bound.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? null : StringExt.ReplaceSqlInjectChar(filter.Keywords));

                    // The employee type comes from the method argument, not from the filter.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);

                    // The date filters are bound as DbType.String, unlike the DateTime parameters
                    // of the chart methods, so their text reaches the procedure as the filter
                    // holds it.
                    DbInstance.AddInParameter(cmd, "@StartCreateDate", DbType.String, filter.DtmStartDate);
                    DbInstance.AddInParameter(cmd, "@EndCreateDate", DbType.String, filter.DtmEndDate);
                    DbInstance.AddInParameter(cmd, "@CreatorName", DbType.String, filter.ChvCreatorName);
                    // Receives the quoted list built above, or the filter's original value when it
                    // was blank.
                    DbInstance.AddInParameter(cmd, "@excelueds", DbType.String, filter.excelueds);
                    DbInstance.AddInParameter(cmd, "@Department", DbType.String, filter.ChvDepartment);

                    // Paging comes from the method arguments; the filter carries no page values
                    // for this query.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    DataTable result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // RowCount is assigned only when execution succeeds. On any failure the method
                    // throws, so the caller never reads an unassigned count. A NULL output value
                    // throws InvalidCastException here.
                    RowCount = (int)DbInstance.GetParameterValue(cmd, "@RowCount");
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取员工可以访问权限的所有类型
        /// </summary>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <param name="isAdmin">是否为系统管理员</param>
        /// <returns></returns>
        public DataTable SelectSalesTaskStyle(string employeeTypeID, bool isAdmin)
        {
            try
            {
                // Both queries leave out TypeID '00001' and sort by typeid; they differ only in
                // whether rows are restricted by the user's data rights.
                string sql = string.Empty;
                if (isAdmin)
                {
                    // Administrators get every style row. This text has no @EmployeeTypeID
                    // placeholder, so the parameter bound below plays no part in it.
                    sql = @"SELECT * FROM CRM_SalesTaskStyle WHERE TypeID <> '00001' ORDER BY typeid";
                }
                else
                {
                    // A style row is kept when its TypeID starts with a righttypeid returned by
                    // fn_getUserDataRight, found by comparing left(TypeID, len(righttypeid)). For
                    // example, right '0002' matches TypeIDs '0002' and '00021' but not '0003'.
                    // Because this is an inner join, a style matched by several right rows comes
                    // back once per match.
                    sql = @"SELECT a.* FROM CRM_SalesTaskStyle a inner join  dbo.fn_getUserDataRight(@EmployeeTypeID,'sale','style') b on left(a.TypeID,len(b.righttypeid))=b.righttypeid WHERE a.TypeID <> '00001' ORDER BY a.typeid";
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter is added in both branches. The employee type ID is passed
                    // through StringExt.ReplaceSqlInjectChar before it is bound.
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(employeeTypeID));//类型ID
                    // The first result table is returned directly; the command is disposed when
                    // the using block exits.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx.ToString()));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
