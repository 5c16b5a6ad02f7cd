/*
 * Reads and deletes service-fee data and runs the service statistics searches: each public method
 * builds one command on DbInstance, binds its inputs from plain arguments or from a ServiceFilter
 * or ServiceFeeFilter, executes it and returns the DataSet, its first table, or nothing for the
 * delete. All but GetServiceFeeTypeData call a stored procedure; that one runs fixed SQL text.
 * These methods keep no state between calls. Besides the returned data, the only outputs are the
 * out status of ServiceFeeCheckValidation and the TotalCount that the two paged detail queries
 * write back onto the filter they were given. Every method shares one error path:
 * CrmCustomException passes through untouched, while database and other exceptions are logged with
 * a localized prefix and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Business;


namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManagerDAL : CrmDalBase
    {
        #region 删除报价

        /// <summary>
        ///删除报价
        /// </summary>
        /// <param name="coObject">删除报价所属类型</param>
        /// <param name="coObjectTypeId">删除报价所属ID</param>
        public void DeleteServiceFee(CrmBizObjectType coObject, string coObjectTypeId)
        {
            // Deletes the fee rows that the procedure matches for one owner, given by owner kind
            // and owner id. Nothing is returned, so a caller learns of a failure only through the
            // exception path below.
            try
            {
                // The command is created per call and disposed by the using block, so no command
                // or parameter state carries over from one call to the next.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_DeleteServiceFeeByCoObject"))
                {
                    // The owner kind is sent as the text from ToString().
                    // SelectServiceFeeByCoObject binds the same two parameters in the same way, so
                    // identical arguments to both methods describe the same owner to their
                    // procedures.
                    DbInstance.AddInParameter(dbCommand, "@coObject", DbType.String, coObject.ToString());
                    DbInstance.AddInParameter(dbCommand, "@coObjectTypeId", DbType.String, coObjectTypeId);
                    // The affected-row count from ExecuteNonQuery is discarded. A delete for an
                    // owner with no fees therefore completes exactly like one that removed rows.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original CrmCustomException and its stack trace. Without
                // this clause, the catch-all below would log these exceptions and turn them into
                // ProgramException like any other failure.
                throw;
            }
            catch (DbException dbEx)
            {
                // Formatting the exception itself as {1} writes its full ToString(), with type,
                // message and stack trace, under the localized data-access prefix. The log
                // therefore keeps detail that the rethrown exception drops.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // The new ProgramException carries only the message text and not the original
                // exception as an inner one, so the database error details survive only in the log
                // line above.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Anything that is neither CrmCustomException nor DbException lands here under the
                // unknown-error prefix. In the methods below, this includes asking for a result
                // table or row that the procedure did not return.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// 获取报价明细信息
        /// </summary>
        /// <param name="coObject">报价所属类型</param>
        /// <param name="coObjectTypeId">报价所属ID</param>
        /// <returns>报价信息DataSet</returns>
        public DataSet SelectServiceFeeByCoObject(CrmBizObjectType coObject, string coObjectTypeId)
        {
            // Returns the whole DataSet rather than one table, so the caller must pick the result
            // sets it needs. An owner with no fees yields empty tables rather than an exception.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ServiceFeeDetailsByCoObject"))
                {

                    DbInstance.AddInParameter(dbCommand, "@coObject", DbType.String, coObject.ToString());
                    DbInstance.AddInParameter(dbCommand, "@coObjectTypeId", DbType.String, coObjectTypeId);

                    // Returning from inside the using block still disposes the command first. The
                    // DataSet stays usable because it holds its rows in memory, with no link to
                    // the command or connection.
                    return DbInstance.ExecuteDataSet(dbCommand);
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
        /// 根据客户类型和商品类型获取预警条件
        /// </summary>
        /// <param name="InterunitTypeId">客户类型，发布商品时用到</param>
        /// <param name="ProductTypeId">商品类型，发布商品时用到</param>
        /// <returns></returns>
        public DataTable SelectServiceFeeItemsForWarning(string InterunitTypeId, string ProductTypeId)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SelectServiceFeeItemsForWarning"))
                {
                    // Both ids are sent as given, with no null or blank handling. Whatever the
                    // procedure does with a null or empty id decides which warning rows come back.
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, InterunitTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ProductTypeId", DbType.String, ProductTypeId);
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    // Only the first result set is returned. If the procedure produced none,
                    // Tables[0] throws IndexOutOfRangeException, which the generic catch logs and
                    // rethrows as ProgramException.
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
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
        /// 检索报价核算状态
        /// </summary>
        /// <param name="serviceFeeId">报价ID</param>
        /// <param name="ResultFeeValidation">执行结果状态 1：核算失败(已被使用)；2：可以核算</param>
        /// <returns></returns>
        public DataTable ServiceFeeCheckValidation(string serviceFeeId, out int ResultFeeValidation)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ServiceFeeCheckValidation"))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, serviceFeeId);
                    // The status comes back through a 4-byte Int32 output parameter. It is
                    // declared before execution so that the provider has a slot to fill.
                    DbInstance.AddOutParameter(dbCommand, "@ResultFeeValidation", DbType.Int32, 4);
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    // The value is read only after ExecuteDataSet, because output parameters are
                    // filled once every result set has been consumed, and ExecuteDataSet does that
                    // before returning. If the procedure leaves the output unset, the value is
                    // DBNull and Convert.ToInt32 throws InvalidCastException, which ends in the
                    // catch-all as ProgramException.
                    ResultFeeValidation = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ResultFeeValidation"));
                    // The caller receives two things: the status through the out argument and the
                    // procedure's first result table as the return value.
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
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
        /// Runs the fee-detail statistics procedure. Most criteria come from the ServiceFeeFilter,
        /// but the service flag and interunit style arrive as separate arguments, so one filter can
        /// be used for calls with different flag values.
        /// </summary>
        public DataTable ServiceFeeDetailsStatistics(ServiceFeeFilter filter,string interunitStyle,bool isService)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ServiceFeeDetails_Statistics"))
                {
                    DbInstance.AddInParameter(dbCommand, "@CurrentUserTypeId", DbType.String, filter.CurrentUserTypeId);
                    // The charge-date bounds go to the procedure exactly as stored in the filter,
                    // without the whole-day widening that SelectServiceFeeStatistics applies. Any
                    // time part on the end bound is passed unchanged, and the procedure's own
                    // comparison decides whether the rest of that day counts.
                    DbInstance.AddInParameter(dbCommand, "@ChargeDateStart", DbType.DateTime, filter.ChargeDateStart);
                    DbInstance.AddInParameter(dbCommand, "@ChargeDateEnd", DbType.DateTime, filter.ChargeDateEnd);
                    DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, filter.ChargeEmployeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);
                    DbInstance.AddInParameter(dbCommand, "@IsService", DbType.Boolean, isService);
                    DbInstance.AddInParameter(dbCommand, "@Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCommand, "@InterunitStyle", DbType.String, interunitStyle);
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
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
        /// 获取费用分析数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetServiceFeeTypeData()
        {
            try
            {
                // Plain SQL text with no parameters. SELECT * means the returned columns follow
                // the table's current definition, so callers that read columns by position depend
                // on that layout. ORDER BY SortOrder fixes the row order callers see.
                string sqlText = @"SELECT * FROM dbo.CRM_ServiceProcessClass1 ORDER BY SortOrder ASC";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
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
        /// 服务统计 -- 服务项目
        /// </summary>
        /// <param name="userTypeId">登录用户的类型</param>
        /// <param name="filter">查询时使用的条件</param>
        /// <returns></returns>
        public DataTable SelectServiceProductStatistics(string userTypeId, ServiceFilter filter)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Product"))
                {
                    // A null, empty or whitespace-only Key becomes an empty string, so the
                    // procedure never receives null for keywords. Any other key passes through
                    // ReplaceSqlInjectChar first. The same expression recurs in every
                    // ServiceFilter search below.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.ProcessState);
                    // Create and request dates are bound straight from the filter with no day
                    // normalization, unlike the ServiceFeeFilter queries, which move the end date
                    // to the end of its day.
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(dbCommand, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(dbCommand, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, userTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@quality", DbType.Int32, filter.Quality);
                    DbInstance.AddInParameter(dbCommand, "@ProductStyle", DbType.String, filter.ProductStyle);
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    // Only the first result set is returned, and no total count is read, in
                    // contrast to the paged detail counterpart below.
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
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
        /// 服务统计 -- 服务项目 -- 明细
        /// </summary>
        /// <param name="userTypeId">登录用户的类型</param>
        /// <param name="filter">查询条件</param>
        /// <param name="typeId">域Id</param>
        /// <returns></returns>
        public DataTable SelectServiceProductStatisticsDetails(string userTypeId, ServiceFilter filter, string typeId)
        {
            // Returns paged detail rows behind one line of the service-item summary. It binds the
            // same ServiceFilter criteria as SelectServiceProductStatistics, plus typeId as
            // @PageTypeID, a fixed sort order and the page window, and it expects two result sets
            // back.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_ProductDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(dbCommand, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(dbCommand, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(dbCommand, "@PageTypeID", DbType.String, typeId);
                    // The sort order is fixed at 1, so callers cannot choose the ordering through
                    // this method.
                    DbInstance.AddInParameter(dbCommand, "@chvSortOrder ",DbType.Int32, 1);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@ProductStyle", DbType.String, filter.ProductStyle);
                    // PageIndex and PageSize pass through unchanged. Whether the index counts from
                    // 0 or 1 is decided by the procedure, so the caller must follow the same
                    // convention.
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, userTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@quality", DbType.Int32, filter.Quality);
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);

                    // The second result set must hold the total row count in its first row and
                    // column. The count is written onto the caller's filter as a side effect; for
                    // instance, if 45 rows match, TotalCount becomes 45 whatever the size of the
                    // page in Tables[0]. A missing table or row ends in the catch-all. A null
                    // count becomes an empty string that int.Parse rejects with FormatException.
                    filter.TotalCount = int.Parse(dataSet.Tables[1].Rows[0][0].ToString());
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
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
        /// 服务统计 -- 费用类型
        /// </summary>
        /// <param name="filter">服务统计搜索时的条件信息</param>
        ///<paramref name="groupType">分组类型 1：按照服务项目类型进行分组  2：客户 需要客户类型</paramref>
        /// <returns></returns>
        public DataTable SelectServiceFeeStatistics(ServiceFeeFilter filter, int groupType)
        {
            // Fee-type summary: binds the ServiceFeeFilter criteria plus groupType, which selects
            // how the procedure groups its rows, and returns the first result set.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_FeeType"))
                {
                    DbInstance.AddInParameter(dbCommand, "@productStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(dbCommand, "@FeeType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(dbCommand, "@ProductTypeID", DbType.String, filter.ProductTypeId);
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeID", DbType.String, filter.InterunitTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, filter.ChargeEmployeeTypeId);
                    // The start is passed through ToMorning and the end is moved to the last
                    // moment of its day, and a null date stays null so the procedure receives a
                    // database null for that bound. Any change to how the end bound is
                    // normalized must keep the procedure's comparison in mind.
                    DbInstance.AddInParameter(dbCommand, "@CreateDateStart", DbType.DateTime, filter.CreateDateStart == null ? null : (DateTime?)filter.CreateDateStart.Value.ToMorning());
                    // Worked example: if ToMorning gives the start of the day, an end of day D at
                    // 14:30 becomes D 00:00:00.000, then the next midnight, then D 23:59:59.997.
                    // Subtracting 3 ms rather than 1 keeps the bound on day D when the value is
                    // rounded to SQL Server datetime steps of about 3.33 ms, because 23:59:59.999
                    // would round up to the next midnight.
                    DbInstance.AddInParameter(dbCommand, "@CreateDateEnd", DbType.DateTime, filter.CreateDateEnd == null ? null : (DateTime?)filter.CreateDateEnd.Value.ToMorning().AddDays(1).AddMilliseconds(-3));
                    DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, filter.DepartmentTypeId);
                    // Here the current user's type id comes from filter.CurrentUserTypeId, not
                    // from a separate argument as in the ServiceFilter searches.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.CurrentUserTypeId);
                    DbInstance.AddInParameter(dbCommand, "@GroupType", DbType.Int32, groupType);

                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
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
        /// 服务统计  费用类型 -- 明细
        /// </summary>
        /// <param name="filter">搜索条件（WHERE）</param>
        /// <param name="employeeTypeId">员工类型ID</param>
        /// <param name="feeTypeId">费用类型ID</param>
        /// <param name="groupType">分组类型 1：按照服务项目类型进行分组  2：客户 需要客户类型</param>
        /// <returns></returns>
        public DataTable SelectServiceFeeStatisticsDetails(ServiceFeeFilter filter, string employeeTypeId, string feeTypeId, int groupType)
        {
            // Returns paged detail for one cell of the fee-type summary. It repeats the
            // SelectServiceFeeStatistics bindings, including the same date widening, and adds the
            // employee and fee type that pick the cell plus the page window. The two methods must
            // change together, or detail pages stop matching their summary rows.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Analysis"))
                {
                    DbInstance.AddInParameter(dbCommand, "@productStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(dbCommand, "@FeeType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(dbCommand, "@ProductTypeID", DbType.String, filter.ProductTypeId);
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeID", DbType.String, filter.InterunitTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, filter.ChargeEmployeeTypeId);
                    // The bounds are built exactly as in SelectServiceFeeStatistics, so a detail
                    // page covers the same days as the summary row it expands.
                    DbInstance.AddInParameter(dbCommand, "@CreateDateStart", DbType.DateTime, filter.CreateDateStart == null ? null : (DateTime?)filter.CreateDateStart.Value.ToMorning());
                    DbInstance.AddInParameter(dbCommand, "@CreateDateEnd", DbType.DateTime, filter.CreateDateEnd == null ? null : (DateTime?)filter.CreateDateEnd.Value.ToMorning().AddDays(1).AddMilliseconds(-3));
                    DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.CurrentUserTypeId);
                    // employeeTypeId and feeTypeId narrow the rows to one summary cell.
                    // @chvEmployeeTypeID still carries the current user's type id from the filter,
                    // and the two parameter names differ only in prefix and case.
                    DbInstance.AddInParameter(dbCommand, "@employeeTypeId", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@feeTypeId", DbType.String, feeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@groupType", DbType.Int32, groupType);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);

                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    // As in the service-item detail query, the total count must arrive in the
                    // first cell of the second result set. It is stored on the caller's filter
                    // before the page rows are returned.
                    filter.TotalCount = int.Parse(dataSet.Tables[1].Rows[0][0].ToString());
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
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
        /// 服务统计 --  服务类别
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataSet SelectServiceTypeStatistics(string userTypeId, ServiceFilter filter)
        {
            // Returns service-category statistics as the full DataSet, so the caller reads however
            // many result sets the procedure emits. Unlike the other ServiceFilter searches, this
            // one also sends InterunitStyle from the filter.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ServiceType"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(dbCommand, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(dbCommand, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, userTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@quality", DbType.Int32, filter.Quality);
                    DbInstance.AddInParameter(dbCommand, "ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(dbCommand, "@InterunitStyle", DbType.String, filter.InterunitStyle);
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    // No table is singled out and no count is read here. A missing result set
                    // therefore surfaces only in the caller, not in this method's catch blocks.
                    return dataSet;
                }
            }
            catch (CrmCustomException)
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
        /// 服务统计 -- 服务执行
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectServiceEmployeeStatistics(string userTypeId, ServiceFilter filter)
        {
            // Executor statistics: the same ServiceFilter criteria as the other service searches,
            // plus filter.FeeType sent as @chvPriceType. Only the first result set is returned.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Excutor"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(dbCommand, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(dbCommand, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(dbCommand, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(dbCommand, "@quality", DbType.Int32, filter.Quality);
                    DbInstance.AddInParameter(dbCommand, "ProductStyle", DbType.String, filter.ProductStyle);
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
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
    }
}
