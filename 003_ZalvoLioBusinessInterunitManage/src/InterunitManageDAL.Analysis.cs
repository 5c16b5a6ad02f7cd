/*
 * Data access for dealer (interunit) statistics and analysis, run against the shared DbInstance.
 * Every method but one builds a stored-procedure command, binds values from a filter object as
 * parameters and returns the result; UpdateInterunitAddress runs one parameterized SQL UPDATE
 * instead. The paged queries add an integer output parameter, read it after execution and write it
 * back into the filter, so callers read filter.TotalCount only after the call returns. All methods
 * share the same exception mapping: CrmCustomException passes through untouched, while database
 * and other exceptions are logged with a localized prefix and rethrown as ProgramException. No
 * state is kept between calls apart from DbInstance and Logger.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.FullSearch;

namespace ZalvoLio.Business.InterunitManage
{
    public partial class InterunitManageDAL : CrmDalBase
    {
        #region 往来单位统计

        #region 往来单位往来账管理

        /// <summary>
        /// 取得往来单位往来账的列表(应收账)
        /// </summary>
        /// <param name="userTypeId">用户类型</param>
        /// <param name="filter">参数</param>
        /// <returns>往来单位往来账列表</returns>
        public DataTable SelectReceivableData(string userTypeId, InterunitReceivableFilter filter)
        {
            // The try wraps the whole command lifetime, so a failure while building parameters,
            // executing or reading the output value all reach the same catch chain below.
            try
            {
                // The using block disposes the command when it exits, so the output parameter must
                // be read inside it, as the code does before returning.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_InterunitReceivableData"))
                {
                    DbInstance.AddInParameter(command, "@InterunitTypeID", DbType.String, filter.InterunitTypeID);
                    DbInstance.AddInParameter(command, "@Classification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(command, "@Classification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(command, "@Classification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(command, "@Classification4", DbType.String, filter.Classification4);
                    // StartDate and EndDate go to the procedure exactly as held in the filter,
                    // with no day-boundary adjustment such as SelectAddAnalysisData applies.
                    DbInstance.AddInParameter(command, "@StartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(command, "@EndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(command, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(command, "@Region1", DbType.Int32, filter.Region1);
                    DbInstance.AddInParameter(command, "@Region2", DbType.Int32, filter.Region2);
                    DbInstance.AddInParameter(command, "@Region3", DbType.Int32, filter.Region3);
                    DbInstance.AddInParameter(command, "@Region4", DbType.Int32, filter.Region4);
                    DbInstance.AddInParameter(command, "@ManagerTypeID", DbType.String, filter.ManagerTypeID);
                    // This is the only value not taken from the filter; the separate userTypeId
                    // argument fills @chvEmployeeTypeID, so callers must pass it alongside the
                    // filter.
                    DbInstance.AddInParameter(command, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(command, "@HasTradPrice", DbType.Boolean, filter.HasTradPrice);
                    DbInstance.AddInParameter(command, "@HasContractPrice", DbType.Boolean, filter.HasContractPrice);
                    // PageIndex and PageSize select which slice of rows comes back in Tables[0],
                    // while @TotalCount reports the size of the whole match so the caller can
                    // build a pager.
                    DbInstance.AddInParameter(command, "@PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(command, "@PageSize", DbType.Int32, filter.PageSize);
                    // OrderField is bound as AnsiString rather than String, the only non-Unicode
                    // text parameter in this method.
                    DbInstance.AddInParameter(command, "@OrderField", DbType.AnsiString, filter.OrderField);
                    // The size argument is sizeof(Int32), which is 4 bytes, matching the
                    // DbType.Int32 output parameter.
                    DbInstance.AddOutParameter(command, "@TotalCount", DbType.Int32, sizeof(Int32));

                    // ExecuteDataSet runs the procedure and fills every result set before
                    // returning; only the first table is used, and the output value becomes
                    // readable only after this execution has finished.
                    DataTable resultDataTable = DbInstance.ExecuteDataSet(command).Tables[0];
                    object parameterValue = DbInstance.GetParameterValue(command, "@TotalCount");
                    // A null output value is turned into 0; otherwise it is unboxed to int. For
                    // example, 57 matching rows with PageSize 20 set TotalCount to 57, and the
                    // caller derives three pages from it.
                    filter.TotalCount = parameterValue == null ? 0 : (int)parameterValue;
                    return resultDataTable;
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace, and this clause comes first so that
                // custom exceptions are not logged and wrapped by the two clauses after it.
                throw;
            }
            catch (DbException dbEx)
            {
                // The log line holds the localized data-access text followed by the whole
                // exception, stack trace included. The new ProgramException carries only the
                // message, with no inner exception, so this log entry is where the full details
                // are kept.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Anything that is neither custom nor a DbException, such as an invalid cast of an
                // output value, is logged with the unknown-error text and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得往来单位往来账的列表(应收账明细)
        /// </summary>
        /// <param name="filter">参数</param>
        /// <returns>往来单位往来账列表</returns>
        public DataTable SelectReceivableDetailData(InterunitReceivableFilter filter)
        {
            try
            {
                // The detail query takes a narrower parameter set than SelectReceivableData: no
                // classification, department, region, manager or user filters, but an extra
                // DetailFlag.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_InterunitReceivableDetailData"))
                {
                    DbInstance.AddInParameter(command, "@InterunitTypeID", DbType.String, filter.InterunitTypeID);
                    DbInstance.AddInParameter(command, "@StartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(command, "@EndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(command, "@HasTradPrice", DbType.Boolean, filter.HasTradPrice);
                    DbInstance.AddInParameter(command, "@HasContractPrice", DbType.Boolean, filter.HasContractPrice);
                    // DetailFlag is passed through unchanged as an Int32; this method does not
                    // interpret it.
                    DbInstance.AddInParameter(command, "@DetailFlag", DbType.Int32, filter.DetailFlag);
                    DbInstance.AddInParameter(command, "@PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(command, "@PageSize", DbType.Int32, filter.PageSize);
                    // The paging contract matches SelectReceivableData: @TotalCount is read after
                    // execution and stored on the same filter object passed in.
                    DbInstance.AddOutParameter(command, "@TotalCount", DbType.Int32, sizeof(Int32));

                    DataTable resultDataTable = DbInstance.ExecuteDataSet(command).Tables[0];
                    object parameterValue = DbInstance.GetParameterValue(command, "@TotalCount");
                    // Same null-to-zero rule as in SelectReceivableData, so a missing count leaves
                    // the caller with 0 rather than an exception.
                    filter.TotalCount = parameterValue == null ? 0 : (int)parameterValue;
                    return resultDataTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #endregion

        #region 往来单位分析

        #region 经销商管理仪表板
        /// <summary>
        /// 更新往来单位的位置信息
        /// </summary>
        /// <param name="info">往来单位信息</param>
        public void UpdateInterunitAddress(InterunitBaseInfo info)
        {
            try
            {
                // @FullAddress appears twice in the text, so one bound value is written to both
                // FullAddress and Field1. Only rows whose typeid equals @typeid change; if none
                // match, the statement affects nothing and raises no error.
                string SQL = "update crm_interunit set FullAddress=@FullAddress,Longitude=@Longitude,Latitude=@Latitude,Field1=@FullAddress where typeid=@typeid";
                using (DbCommand command = DbInstance.GetSqlStringCommand(SQL))
                {
                    DbInstance.AddInParameter(command, "@typeid", DbType.String, info.TypeID);
                    DbInstance.AddInParameter(command, "@FullAddress", DbType.String, info.FullAddress);
                    // Longitude and Latitude are sent as DbType.Single, a 32-bit float. For a
                    // value near 121 degrees the spacing between representable numbers is about
                    // 0.0000076, so roughly five decimal places survive.
                    DbInstance.AddInParameter(command, "@Longitude", DbType.Single, info.Longitude);
                    DbInstance.AddInParameter(command, "@Latitude", DbType.Single, info.Latitude);
                    // The affected-row count returned by ExecuteNonQuery is discarded, so callers
                    // cannot tell from this method whether any row was updated.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 经销商新增分析_图表显示
        /// </summary>
        /// <param name="filter">查询参数</param>
        /// <returns></returns>
        public DataTable SelectInterunitAddChart(OperateChartFilter filter)
        {
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_SelectInterunitAddChart"))
                {
                    // These parameter names carry no @ prefix, unlike those in the receivable
                    // methods. The output value is later looked up by the same string
                    // "totalCount", so the two names must stay identical.
                    DbInstance.AddInParameter(command, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(command, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(command, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(command, "pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(command, "CurrentUser", DbType.String, filter.CurrentUser);
                    // This output parameter returns the total row count for the chart query,
                    // independent of the page requested through pageIndex and pageSize.
                    DbInstance.AddOutParameter(command, "totalCount", DbType.Int32, sizeof(Int32));
                    DataTable resultDataTable = DbInstance.ExecuteDataSet(command).Tables[0];
                    // The output value is unboxed straight to int, without the null-to-zero
                    // fallback used in SelectReceivableData; a cast failure here ends up in the
                    // general catch as a ProgramException.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(command, "totalCount");
                    return resultDataTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 经销商新增分析_详细信息
        /// </summary>
        /// <param name="filter">查询参数</param>
        /// <returns></returns>
        public DataTable SelectInterunitAddReport(OperateChartFilter filter)
        {
            try
            {
                // The report pairs with SelectInterunitAddChart and takes the same dates and user,
                // but has no paging and no output count, so every row the procedure returns comes
                // back in one table.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_SelectInterunitAddReport"))
                {
                    DbInstance.AddInParameter(command, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(command, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(command, "CurrentUser", DbType.String, filter.CurrentUser);

                    // Only the first result table is returned; any further result sets the
                    // procedure produces are dropped.
                    DataTable resultDataTable = DbInstance.ExecuteDataSet(command).Tables[0];

                    return resultDataTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 经理人的图表显示
        /// </summary>
        /// <param name="filter">查询参数</param>
        /// <returns></returns>
        public DataTable SelectInterunitManagerChart(OperateChartFilter filter)
        {
            try
            {
                // Same shape as SelectInterunitAddChart: paged by pageIndex and pageSize, with the
                // full count written to filter.TotalCount after execution.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_SelectInterunitManagerChart"))
                {
                    DbInstance.AddInParameter(command, "startDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(command, "endDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(command, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(command, "pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(command, "CurrentUser", DbType.String, filter.CurrentUser);
                    DbInstance.AddOutParameter(command, "totalCount", DbType.Int32, sizeof(Int32));
                    DataTable resultDataTable = DbInstance.ExecuteDataSet(command).Tables[0];

                    // As in SelectInterunitAddChart, the count is cast directly to int with no
                    // fallback value.
                    filter.TotalCount = (int)DbInstance.GetParameterValue(command, "totalCount");
                    return resultDataTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 经理人的具体信息
        /// </summary>
        /// <param name="filter">查询参数</param>
        /// <returns></returns>
        public DataTable SelectInterunitManagerReport(OperateChartFilter filter)
        {
            try
            {
                // Unlike the chart, the manager report takes two date ranges, a month and a
                // quarter, instead of StartDate and EndDate, and has no paging.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_SelectInterunitManagerReport"))
                {
                    DbInstance.AddInParameter(command, "monthEnd", DbType.DateTime, filter.MonthEndDate);
                    DbInstance.AddInParameter(command, "monthStart", DbType.DateTime, filter.MonthStartDate);
                    // Parameter name strings are matched against the procedure's declared names,
                    // so this one must be kept exactly as written.
                    DbInstance.AddInParameter(command, "quarterSatrt", DbType.DateTime, filter.QuarterStartDate);
                    DbInstance.AddInParameter(command, "quarterEnd", DbType.DateTime, filter.QuarterEndDate);
                    // CurrentUser is passed as a string from the filter, as in the other dashboard
                    // queries.
                    DbInstance.AddInParameter(command, "CurrentUser", DbType.String, filter.CurrentUser);

                    DataTable resultDataTable = DbInstance.ExecuteDataSet(command).Tables[0];

                    return resultDataTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 经销商新增报告
        /// <summary>
        /// 经销商新增报告
        /// </summary>
        /// <param name="filter">查询参数</param>
        /// <returns></returns>
        public DataTable SelectAddAnalysisData(InterunitAddAnalysisFilter filter)
        {
            try
            {
                // The new-dealer report binds style, template, date range, department, manager,
                // user, region and level values, and returns one unpaged table.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_InterunitAddAnalysisData"))
                {
                    // StyleTypeId feeds chvStyle, while the separate StyleType property goes to
                    // AnalyzeFieldNameStr further down; the two are different filter values.
                    DbInstance.AddInParameter(command, "chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(command, "chvTemplet", DbType.String, filter.TempletId);
                    // A null start date is passed as null; a non-null one is first passed through
                    // ToMorning. The same pattern applies to the end date with ToLateNight on the
                    // next line.
                    DbInstance.AddInParameter(command, "dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate == null ? filter.StartCreateDate : filter.StartCreateDate.Value.ToMorning());
                    DbInstance.AddInParameter(command, "dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate == null ? filter.EndCreateDate : filter.EndCreateDate.Value.ToLateNight());
                    DbInstance.AddInParameter(command, "chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(command, "ManagerTypeID", DbType.String, filter.ManagerTypeID);
                    DbInstance.AddInParameter(command, "chvEmployeeTypeID", DbType.String, filter.CurrUserTypeID);
                    // StyleType is sent as text in AnalyzeFieldNameStr; this method does not check
                    // or transform it.
                    DbInstance.AddInParameter(command, "AnalyzeFieldNameStr", DbType.String, filter.StyleType);
                    DbInstance.AddInParameter(command, "Region1", DbType.Int32, filter.Region1Id);
                    DbInstance.AddInParameter(command, "Region2", DbType.Int32, filter.Region2Id);
                    DbInstance.AddInParameter(command, "Region3", DbType.Int32, filter.Region3Id);
                    DbInstance.AddInParameter(command, "Region4", DbType.Int32, filter.Region4Id);
                    // Level is passed as an Int32 together with the four region ids above.
                    DbInstance.AddInParameter(command, "level", DbType.Int32, filter.Level);

                    // No output parameters are declared, so this method does not touch
                    // filter.TotalCount.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 经销商同比分析
        /// <summary>
        /// 经销商同比分析表
        /// </summary>
        /// <param name="filter">查询参数</param>
        /// <returns></returns>
        public DataTable SelectInterunitYoYAnalysisTable(InterunitProportionAnalysisFilter filter)
        {
            try
            {
                // The year-on-year query shares the classification, date, department, manager,
                // user and region parameters with SelectInterunitMoMAnalysisTable, and adds
                // curDate, stage and the @T flag.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_InterunitYoYAnalysisData"))
                {
                    DbInstance.AddInParameter(command, "chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(command, "@Classification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(command, "@Classification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(command, "@Classification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(command, "@Classification4", DbType.String, filter.Classification4);
                    // Here the date bounds are passed as stored on the filter, without the
                    // ToMorning and ToLateNight adjustment used in SelectAddAnalysisData.
                    DbInstance.AddInParameter(command, "dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(command, "dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(command, "chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(command, "ManagerTypeID", DbType.String, filter.ManagerTypeID);
                    DbInstance.AddInParameter(command, "chvEmployeeTypeID", DbType.String, filter.CurrUserTypeID);
                    DbInstance.AddInParameter(command, "Region1", DbType.Int32, filter.Region1Id);
                    DbInstance.AddInParameter(command, "Region2", DbType.Int32, filter.Region2Id);
                    DbInstance.AddInParameter(command, "Region3", DbType.Int32, filter.Region3Id);
                    DbInstance.AddInParameter(command, "Region4", DbType.Int32, filter.Region4Id);
                    // curDate is sent as text, not as a DateTime. ToShortDateString formats it
                    // with the current thread culture's short date pattern, so the exact string
                    // depends on the culture the process runs under.
                    DbInstance.AddInParameter(command, "@curDate", DbType.String, filter.curDate.ToShortDateString());
                    DbInstance.AddInParameter(command, "@stage", DbType.Int32, filter.Stage);
                    // DateUnit and Stage are sent as plain integers; their meaning is left to the
                    // procedure.
                    DbInstance.AddInParameter(command, "@dateUnit", DbType.Int32, filter.DateUnit);
                    // IsLastYear is bound to the boolean parameter @T.
                    DbInstance.AddInParameter(command, "@T", DbType.Boolean, filter.IsLastYear);

                    // Only the first table of the result is returned.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public DataSet SelectInterunitMoMAnalysisTable(InterunitProportionAnalysisFilter filter)
        {
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_InterunitMoMAnalysisData"))
                {
                    DbInstance.AddInParameter(command, "chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(command, "@Classification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(command, "@Classification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(command, "@Classification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(command, "@Classification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(command, "dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(command, "dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(command, "chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(command, "ManagerTypeID", DbType.String, filter.ManagerTypeID);
                    DbInstance.AddInParameter(command, "chvEmployeeTypeID", DbType.String, filter.CurrUserTypeID);
                    DbInstance.AddInParameter(command, "Region1", DbType.Int32, filter.Region1Id);
                    DbInstance.AddInParameter(command, "Region2", DbType.Int32, filter.Region2Id);
                    DbInstance.AddInParameter(command, "Region3", DbType.Int32, filter.Region3Id);
                    DbInstance.AddInParameter(command, "Region4", DbType.Int32, filter.Region4Id);
                    // DateUnit is the only period setting sent here; no current date is bound,
                    // unlike the year-on-year query.
                    DbInstance.AddInParameter(command, "@dateUnit", DbType.Int32, filter.DateUnit);

                    // The full DataSet is returned, so callers receive every result table the
                    // procedure produces and must pick the tables they need by index.
                    return DbInstance.ExecuteDataSet(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Exception handling matches the other methods, so callers of this
                // DataSet-returning method see the same ProgramException wrapping on database
                // errors.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
