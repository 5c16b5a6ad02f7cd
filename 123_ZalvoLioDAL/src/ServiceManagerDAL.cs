/*
 * Reads and writes service requests and the records hanging off them (assistors, comments,
 * processing feedback, reminders with copy recipients, linked objects), plus search lookups,
 * statistics and counts. It works only through the DbInstance, CurrentUserInfo and Logger members
 * inherited from CrmDalBase and declares no fields of its own. Each method builds one DbCommand,
 * either a stored procedure or inline SQL text, binds named parameters, runs it inside a using
 * block and returns a DataTable, DataRow, scalar or nothing. Generated identifiers come back
 * through output parameters and are written onto the entity passed in, and several methods also
 * normalize the filter or entity they receive, so callers see those changes. Every method ends in
 * the same three-way catch: CrmCustomException is rethrown, while anything else is logged and
 * rethrown as ProgramException.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Linq;
using System.Data;
using UILang = ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using System.Data.Common;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 处理所有与数据库交互的操作用于服务业务模块的基础数据处理功能
    /// </summary>
    public class ServiceManagerDAL : CrmDalBase
    {

        /// <summary>
        /// 获得服务业务产品分类信息
        /// </summary>
        /// <param name="filter">服务业务筛选条件实体对象</param>
        /// <returns>服务业务产品分类信息数据实体对象</returns>
        public DataTable GetServiceProduct(ServiceFilter filter)
        {
            // The try covers the whole method, filter normalization included, so even a null
            // filter reaches the catch clauses below instead of escaping as a raw
            // NullReferenceException.
            try
            {
                // A null, empty or whitespace-only Key is replaced with string.Empty, and the
                // change is written back into the caller's filter. For example, a Key of "   " is
                // sent as "" and the filter still holds "" after the call. Other string fields of
                // the filter are bound exactly as they arrive.
                if (string.IsNullOrWhiteSpace(filter.Key))
                {
                    filter.Key = string.Empty;
                }
                // The same fourteen filter parameters are sent to this procedure, to the
                // organization lookup and to the executor lookup. The three methods differ only in
                // the procedure name and the order in which the parameters are added.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Product"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Key);
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ProcessState);
                    // The four date bounds are bound as they stand. Unlike the second
                    // SelectCoService overload, no day-boundary adjustment is applied here, so any
                    // time-of-day part the caller set reaches the procedure unchanged.
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    // The user identity comes from CurrentUserInfo, not from the filter, so a
                    // caller cannot name a different user through ServiceFilter. The same value is
                    // sent by every search method in this class that takes a filter.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // Only the first result table is returned, and any further result sets are
                    // dropped. If the procedure produced no result set at all, Tables[0] would
                    // throw, and that error is reported through the generic catch.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown with a bare throw, which keeps its original stack
                // trace. This clause, like the DbException clause, must come before the catch for
                // Exception, because C# rejects a catch clause that follows one for its base type.
                throw;
            }
            catch (DbException sqlEx)
            {
                // string.Format calls ToString on the exception, so the log entry holds the
                // localized DATA_ACCESS_ERROR text and, on the next line, the exception's type,
                // message and stack trace.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                // Only the message text is carried into the new ProgramException, and the
                // DbException object itself is not passed along. Its type and stack trace
                // therefore remain only in the log entry written above.
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                // This clause catches whatever the other two did not, such as a
                // NullReferenceException from a null filter or an IndexOutOfRangeException from a
                // missing result table. It logs the exception under the UNKNOWN_ERROR text instead
                // of the data-access text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Callers see the same ProgramException shape for database and non-database
                // failures, so only the log tells the two apart.
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得服务业务所属组织
        /// </summary>
        /// <param name="filter">服务业务筛选条件实体对象</param>
        /// <returns>服务业务所属组织数据实体对象</returns>
        public DataTable GetServiceInterunit(ServiceFilter filter)
        {
            // The organization lookup follows the same normalize, bind, execute and
            // return-first-table path as GetServiceProduct, with the same error handling.
            try
            {
                // As in the product lookup, a blank Key is cleared to string.Empty on the caller's
                // filter object itself.
                if (string.IsNullOrWhiteSpace(filter.Key))
                {
                    filter.Key = string.Empty;
                }
                // The procedure name is the only real difference from GetServiceProduct. The
                // parameter names and their sources on the filter are identical, only added in a
                // different order.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Interunit"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Key);
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // An empty match comes back as a table with no rows, not as null, provided the
                    // procedure returns its result set.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得服务业务负责人
        /// </summary>
        /// <param name="filter">服务业务筛选条件实体对象</param>
        /// <returns>服务业务负责人数据实体对象</returns>
        public DataTable GetServiceExcutor(ServiceFilter filter)
        {
            // The executor lookup is the third of the identical lookup methods and sends the same
            // fourteen parameters as the other two.
            try
            {
                // Key normalization mutates the shared filter, so a caller reusing one filter for
                // all three lookups sees the cleared Key from the first call onward.
                if (string.IsNullOrWhiteSpace(filter.Key))
                {
                    filter.Key = string.Empty;
                }
                // The parameter order here matches GetServiceInterunit exactly, with department
                // before the executor name.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Excutor"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Key);
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The returned DataTable is the one filled by ExecuteDataSet and stays usable
                    // after the command is disposed at the end of the using block.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得服务业务统计分析信息
        /// </summary>
        /// <param name="filter">服务业务筛选条件实体对象</param>
        /// <param name="pageIndex">当前页序号</param> 
        /// <param name="pageSize">每页记录数</param> 
        /// <param name="RowCount">总记录数</param> 
        /// <param name="isTotal">合计标志</param> 
        /// <returns>服务业务统计分析数据实体对象</returns>
        public DataTable GetServiceStatistics(ServiceFilter filter, int pageIndex, int pageSize, out int RowCount, bool isTotal)
        {
            // The statistics query takes the common filter set plus paging, a fixed sort code, the
            // organization style and a total flag, and it returns both a page of rows and an
            // overall count.
            try
            {
                // A blank Key is cleared on the caller's filter, as in the lookups.
                if (string.IsNullOrWhiteSpace(filter.Key))
                {
                    filter.Key = string.Empty;
                }
                // The procedure must produce two result sets: the statistics rows first and a
                // single-cell total second. Both are read from the DataSet below.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Statistics"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Key);
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    // The sort code is the constant 5, so callers cannot choose the statistics
                    // ordering. GetServiceListDetails sends 1 instead.
                    DbInstance.AddInParameter(cmd, "@chvSortOrder", DbType.Int32, 5);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // InterunitStyle is sent only by this method. None of the other filter-driven
                    // methods in this class binds it.
                    DbInstance.AddInParameter(cmd, "@chvInterunitStyle", DbType.String, filter.InterunitStyle);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    // pageIndex and pageSize are forwarded without range checks, so zero or
                    // negative values reach the procedure unchanged.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@isTotal", DbType.Int32, isTotal);
                    // ExecuteDataSet gathers every result set of the procedure into one DataSet,
                    // which is what makes the count table at index 1 reachable.
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    // The total is parsed from the text of the first cell of the second table. For
                    // example, a cell holding 137 gives "137" and RowCount becomes 137. A missing
                    // table or row, a DBNull (whose ToString is empty) or non-integer text throws,
                    // and the caller then gets a ProgramException from the generic catch instead
                    // of a count.
                    RowCount = int.Parse(ds.Tables[1].Rows[0][0].ToString());
                    // The page rows are the first table, returned after RowCount is assigned so
                    // that the out parameter is set on every successful path.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                // A failure of the procedure itself arrives here. A missing or malformed count
                // table is not a DbException and is handled by the generic clause below.
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 获得服务业务统计分析明细信息
        /// </summary>
        /// <param name="filter">服务业务筛选条件实体对象</param>
        /// <param name="type">类型</param>
        /// <param name="typeId">服务业务唯一标识</param>
        /// <param name="pageIndex">当前页序号</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="RowCount">总记录数</param>
        /// <returns>服务业务统计分析明细数据实体对象</returns>
        public DataTable GetServiceListDetails(ServiceFilter filter, string type, string typeId, int pageIndex, int pageSize, out int RowCount)
        {
            // The detail query returns the rows behind one statistics entry, paged and counted
            // with the same two-table contract as GetServiceStatistics.
            try
            {
                // Same blank-Key clearing on the caller's filter.
                if (string.IsNullOrWhiteSpace(filter.Key))
                {
                    filter.Key = string.Empty;
                }
                // On top of the filter set, type and typeId are forwarded verbatim as @PageType
                // and @PageTypeID. This method gives no meaning to either value; the procedure
                // decides what they select.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageSearch_Analysis"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Key);
                    DbInstance.AddInParameter(cmd, "@chvPriceType", DbType.String, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    // Both strings are passed as given, so null or empty values reach the
                    // procedure unchanged.
                    DbInstance.AddInParameter(cmd, "@PageType", DbType.String, type);
                    DbInstance.AddInParameter(cmd, "@PageTypeID", DbType.String, typeId);
                    // The sort code is fixed at 1 for detail rows, while the statistics summary
                    // sends 5.
                    DbInstance.AddInParameter(cmd, "@chvSortOrder ", DbType.Int32, 1);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    // Paging values are forwarded without validation, as in GetServiceStatistics.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // All result sets are loaded, because the count lives in a table separate from
                    // the rows.
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    // The count is read from the first cell of table 1. For example, "42" gives
                    // RowCount 42. A missing table, a missing row or non-numeric text throws and
                    // is reported as ProgramException with no count returned.
                    RowCount = int.Parse(ds.Tables[1].Rows[0][0].ToString());
                    // The detail rows come from table 0.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据用户数据权限获取服务请求类型分类信息
        /// </summary>
        /// <param name="employeeTypeID">当前用户唯一标识</param>
        /// <returns>服务请求类型分类信息数据实体对象</returns>
        public DataTable SelectServiceStyle(string employeeTypeID)
        {
            // The query text is chosen from two fixed strings, and only the bound parameter value
            // varies between calls.
            try
            {
                // The initial empty string is always replaced by one of the two branches before
                // use.
                string sql = string.Empty;
                // The branch is picked from the current user's IsAdmin flag, while the non-admin
                // query scopes rows by the employeeTypeID argument. If a caller passes another
                // user's id, the admin check and the data-right lookup refer to different people.
                if (CurrentUserInfo.IsAdmin)
                {
                    // Admins see every style except the row whose TypeID is '00001', ordered by
                    // TypeID.
                    sql = "SELECT * FROM CRM_ServiceManageStyle WHERE TypeID <> '00001' ORDER BY typeid";
                }
                else
                {
                    // Non-admin rows are limited by prefix: a style qualifies when its TypeID
                    // starts with a righttypeid returned by fn_getUserDataRight for this user and
                    // the 'service'/'style' scope. For example, a right of '002' admits '002',
                    // '002001' and '002005' but not '003'. The join does not deduplicate, so a
                    // style covered by two rights appears twice.
                    sql = @"SELECT a.* FROM CRM_ServiceManageStyle a inner join " +
                          " dbo.fn_getUserDataRight(@EmployeeTypeID,'service','style') b on left(a.TypeID,len(b.righttypeid))=b.righttypeid" +
                          " WHERE a.TypeID <> '00001' " +
                          " ORDER BY a.typeid";
                }
                // The command is built from whichever text was chosen, and the parameter is bound
                // the same way in both branches.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The id passes through StringExt.ReplaceSqlInjectChar before binding, so the
                    // database sees that helper's output rather than the raw argument.
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(employeeTypeID));
                    // An empty table means the user holds no matching rights, or that only the
                    // excluded style exists.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
     

        /// <summary>
        /// 获取服务请求列表信息
        /// </summary>        
        /// <param name="filter">筛选条件</param>
        /// <param name="pageIndex">当前页序号</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="RecordCount">总记录数</param> 
        /// <param name="returnAll">是否返回全部</param> 
        /// <returns>服务请求列表信息内容信息数据实体对象</returns>
        public DataTable SelectServiceList(ServiceFilter filter, int pageIndex, int pageSize, out int RecordCount, int returnAll)
        {
            try
            {
                // The list procedure is called without clearing blank filter fields first, so a
                // null Key is bound as null. The same procedure and parameter names are used by
                // SelectServiceExportList.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Key);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    // CreatorName is a filter sent only to the list procedure. The lookup and
                    // statistics procedures do not receive it.
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    // The current user id is sent with the filter here too, taken from
                    // CurrentUserInfo.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@nStatus", DbType.Int32, filter.ProcessState);
                    DbInstance.AddInParameter(cmd, "@FeeType", DbType.Int32, filter.FeeType);
                    // The ordering comes from filter.SortField, so the caller controls it here,
                    // unlike the statistics methods with their fixed codes.
                    DbInstance.AddInParameter(cmd, "@chvSortOrder ", DbType.String, filter.SortField);
                    // The page number and size go under the @nPageNo and @nPageSize names that
                    // this procedure expects, which differ from the @PageIndex/@PageSize names
                    // used by the statistics procedures.
                    DbInstance.AddInParameter(cmd, "@nPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    // returnAll is forwarded as an int, and its effect on paging is decided by the
                    // procedure.
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    // Only the first result table is read. The total comes from a RecordCount
                    // column on the rows themselves, not from a second table.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The total is read from the first row only. For example, a page of 20 rows
                    // that each carry RecordCount 57 yields 57, and an empty page yields 0 without
                    // reading any column.
                    RecordCount = dt != null && dt.Rows.Count > 0 && dt.Rows[0]["RecordCount"] != null
                        ? Convert.ToInt32(dt.Rows[0]["RecordCount"])
                        : 0;
                    // The RecordCount column stays in the returned table, so callers binding the
                    // rows also see it.
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 添加服务请求
        /// </summary>        
        /// <param name="service">服务请求信息数据实体</param>
        public void InsertService(ServiceInfo service)
        {
            // The insert is one stored-procedure call, and the procedure assigns the new record's
            // identifier.
            try
            {
                // The entity's existing TypeID is not sent. The key comes back from the procedure
                // through @chvTypeID and overwrites the property afterwards.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, service.Subject);
                    // The serial number is passed exactly as set on the entity, and this method
                    // does not generate or check it.
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, service.SerialNumber);

                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, service.Style);
                    DbInstance.AddInParameter(cmd, "@chvInterunitTypeID", DbType.String, service.InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvLinkManTypeID", DbType.String, service.LinkManTypeID);
                    DbInstance.AddInParameter(cmd, "@chvLinkManPhone", DbType.String, service.LinkManPhone);
                    DbInstance.AddInParameter(cmd, "@chvLinkManMobilePhone", DbType.String, service.LinkManMobilePhone);

                    DbInstance.AddInParameter(cmd, "@chvLinkManDepartment", DbType.String, service.LinkManDepartment);
                    DbInstance.AddInParameter(cmd, "@chvWorkFlowID", DbType.String, service.WorkFlowID);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, service.Description);
                    DbInstance.AddInParameter(cmd, "@dtRequestDate", DbType.DateTime, service.RequestDate);

                    DbInstance.AddInParameter(cmd, "@chvNote", DbType.String, service.Note);
                    // Both assistor slots are always sent as empty strings. Assistor links are
                    // stored as rows in CRM_ServiceAssistor, which InsertServiceRelationEmployee
                    // writes.
                    DbInstance.AddInParameter(cmd, "@chvAssistor1TypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvAssistor2TypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, service.ExcutorTypeID);
                    // The create time is the application server's local DateTime.Now at the moment
                    // of the call. Comments, by contrast, are stamped with the database's
                    // getdate().
                    DbInstance.AddInParameter(cmd, "@dtCreateDate", DbType.DateTime, DateTime.Now);

                    // The creator comes from the entity. InsertServiceProcess instead overwrites
                    // its creator with the current user.
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, service.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, service.Department);
                    // The value bound as the service status is taken from the entity's
                    // Classification1 property, not from a property named for status.
                    DbInstance.AddInParameter(cmd, "@intServiceStatus", DbType.Int32, service.Classification1);

                    // The numbered Field, Num, Date and Combox values are passed through unchanged
                    // as string, decimal, date-time and integer parameters respectively, so their
                    // meaning is defined wherever they are filled in and displayed.
                    DbInstance.AddInParameter(cmd, "@Field1", DbType.String, service.Field1);
                    DbInstance.AddInParameter(cmd, "@Field2", DbType.String, service.Field2);
                    DbInstance.AddInParameter(cmd, "@Field3", DbType.String, service.Field3);
                    DbInstance.AddInParameter(cmd, "@Field4", DbType.String, service.Field4);
                    DbInstance.AddInParameter(cmd, "@Field5", DbType.String, service.Field5);

                    DbInstance.AddInParameter(cmd, "@Num1", DbType.Decimal, service.Num1);
                    DbInstance.AddInParameter(cmd, "@Num2", DbType.Decimal, service.Num2);
                    DbInstance.AddInParameter(cmd, "@Num3", DbType.Decimal, service.Num3);
                    DbInstance.AddInParameter(cmd, "@Num4", DbType.Decimal, service.Num4);
                    DbInstance.AddInParameter(cmd, "@Num5", DbType.Decimal, service.Num5);

                    DbInstance.AddInParameter(cmd, "@Date1", DbType.DateTime, service.Date1);
                    DbInstance.AddInParameter(cmd, "@Date2", DbType.DateTime, service.Date2);

                    DbInstance.AddInParameter(cmd, "@Combox1", DbType.Int32, service.Combox1);
                    DbInstance.AddInParameter(cmd, "@Combox2", DbType.Int32, service.Combox2);
                    DbInstance.AddInParameter(cmd, "@Advise", DbType.String, service.Advise);
                    DbInstance.AddInParameter(cmd, "@ServiceResult", DbType.String, service.ServiceResult);
                    DbInstance.AddInParameter(cmd, "@ResponseDate", DbType.String, service.ResponseDate);
                    DbInstance.AddInParameter(cmd, "@Quality", DbType.Int32, service.Quality);
                    DbInstance.AddInParameter(cmd, "@ServicePrice", DbType.Decimal, service.ServicePrice);
                    // FeeType is stored with the request. SelectServiceDetails later resolves
                    // A.FeeType through CRM_ServiceProcessClass1 into FeeName.
                    DbInstance.AddInParameter(cmd, "@FeeType",DbType.Int32, service.FeeType);

                    // The output parameter has to be declared before execution so its value can be
                    // read back. Its size of 30 limits the length of the identifier that can be
                    // returned.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    DbInstance.ExecuteNonQuery(cmd);
                    // After execution the generated identifier is copied onto service.TypeID, so
                    // the caller's object gains its key in place. This is the value UpdateService
                    // later sends as @chvTypeID.
                    service.TypeID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改服务请求
        /// </summary>        
        /// <param name="service">服务请求信息数据实体</param>
        public void UpdateService(ServiceInfo service)
        {
            // The update sends the same value set as InsertService, addressed by an explicit
            // TypeID.
            try
            {
                // The row to change is identified by service.TypeID, so the entity must carry the
                // key produced by InsertService.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageUpdate"))
                {
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, service.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, service.Subject);
                    // Every column is resent from the entity, so a property left unset on the
                    // object is written with whatever default value the entity holds.
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, service.SerialNumber);

                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, service.Style);
                    DbInstance.AddInParameter(cmd, "@chvInterunitTypeID", DbType.String, service.InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvLinkManTypeID", DbType.String, service.LinkManTypeID);
                    DbInstance.AddInParameter(cmd, "@chvLinkManPhone", DbType.String, service.LinkManPhone);
                    DbInstance.AddInParameter(cmd, "@chvLinkManMobilePhone", DbType.String, service.LinkManMobilePhone);

                    DbInstance.AddInParameter(cmd, "@chvLinkManDepartment", DbType.String, service.LinkManDepartment);
                    DbInstance.AddInParameter(cmd, "@chvWorkFlowID", DbType.String, service.WorkFlowID);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, service.Description);
                    DbInstance.AddInParameter(cmd, "@dtRequestDate", DbType.DateTime, service.RequestDate);

                    DbInstance.AddInParameter(cmd, "@chvNote", DbType.String, service.Note);
                    // Assistor slots are blanked on every update, as they are on insert, and links
                    // in CRM_ServiceAssistor are managed by their own methods.
                    DbInstance.AddInParameter(cmd, "@chvAssistor1TypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvAssistor2TypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, service.ExcutorTypeID);
                    // No create date is sent on update, so the create time set by InsertService is
                    // not supplied again here.
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, service.CreatorTypeID);

                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, service.Department);
                    // As on insert, the status parameter is fed from Classification1.
                    DbInstance.AddInParameter(cmd, "@intServiceStatus", DbType.Int32, service.Classification1);

                    DbInstance.AddInParameter(cmd, "@Field1", DbType.String, service.Field1);
                    DbInstance.AddInParameter(cmd, "@Field2", DbType.String, service.Field2);
                    DbInstance.AddInParameter(cmd, "@Field3", DbType.String, service.Field3);
                    DbInstance.AddInParameter(cmd, "@Field4", DbType.String, service.Field4);
                    DbInstance.AddInParameter(cmd, "@Field5", DbType.String, service.Field5);

                    DbInstance.AddInParameter(cmd, "@Num1", DbType.Decimal, service.Num1);
                    DbInstance.AddInParameter(cmd, "@Num2", DbType.Decimal, service.Num2);
                    DbInstance.AddInParameter(cmd, "@Num3", DbType.Decimal, service.Num3);
                    DbInstance.AddInParameter(cmd, "@Num4", DbType.Decimal, service.Num4);
                    DbInstance.AddInParameter(cmd, "@Num5", DbType.Decimal, service.Num5);

                    DbInstance.AddInParameter(cmd, "@Date1", DbType.DateTime, service.Date1);
                    DbInstance.AddInParameter(cmd, "@Date2", DbType.DateTime, service.Date2);

                    DbInstance.AddInParameter(cmd, "@Combox1", DbType.Int32, service.Combox1);
                    DbInstance.AddInParameter(cmd, "@Combox2", DbType.Int32, service.Combox2);
                    DbInstance.AddInParameter(cmd, "@Advise", DbType.String, service.Advise);
                    DbInstance.AddInParameter(cmd, "@ServiceResult", DbType.String, service.ServiceResult);
                    DbInstance.AddInParameter(cmd, "@ResponseDate", DbType.String, service.ResponseDate);
                    DbInstance.AddInParameter(cmd, "@Quality", DbType.Int32, service.Quality);
                    DbInstance.AddInParameter(cmd, "@ServicePrice", DbType.Decimal, service.ServicePrice);
                    DbInstance.AddInParameter(cmd, "@FeeType", DbType.Int32, service.FeeType);
                    // No output or return value is read. Success is judged only by the absence of
                    // an exception.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 通过主键获取一条服务请求详细信息
        /// </summary>
        ///  <param name="typeId">服务请求的主键</param>
        /// <returns>服务请求表具体信息数据实体对象</returns>
        public DataTable SelectServiceDetails(string typeId)
        {
            // The detail read runs inline SQL for a single request, resolving every coded column
            // to a display name.
            try
            {
                // All joins are LEFT joins, so a request whose organization, contact, employee or
                // lookup row is missing still comes back, with that name column null. CRM_Employee
                // is joined four times under separate aliases, for the executor, both assistors
                // and the creator. The fee label comes from CRM_ServiceProcessClass1, the table
                // SelectProcessByID uses for ServicePriceName.
                string sql = @"SELECT A.*,
                                B.Name AS InterunitName,
                                C.Name AS StyleName,
                                D.Name AS ExcutorName,
                                E.Name AS Assistor1Name,
                                F.Name AS Assistor2Name,
                                G.Name AS DepartmentName,
                                H.Name AS CreatorName,
                                J.Name AS LinkManName,
                                SC1.Name AS ServiceState,
                                SMQ.Name AS QualityName,
                                SCM1.Name As combox1Name,
                                SCM2.Name As combox2Name,
                                K.[Name] as FeeName
		                        FROM CRM_ServiceManage  AS A 
                                LEFT JOIN CRM_ServiceManageClass1 AS SC1 ON A.Classification1=SC1.ID
                                LEFT JOIN CRM_ServiceManageQuality AS SMQ ON A.Quality=SMQ.ID
                                LEFT JOIN CRM_ServiceManageCombox1 AS SCM1 ON A.combox1=SCM1.ID
                                LEFT JOIN CRM_ServiceManageCombox2 AS SCM2 ON A.combox2=SCM2.ID
		                        LEFT JOIN CRM_Interunit AS B ON A.InterunitTypeID = B.TypeID
		                        LEFT JOIN CRM_ServiceManageStyle AS C ON A.Style = C.TypeID
		                        LEFT JOIN CRM_Employee AS D ON A.ExcutorTypeID = D.TypeID
		                        LEFT JOIN CRM_Employee AS E ON A.Assistor1TypeID = E.TypeID
		                        LEFT JOIN CRM_Employee AS F ON A.Assistor2TypeID = F.TypeID
		                        LEFT JOIN CRM_Department AS G ON A.Department = G.TypeID
		                        LEFT JOIN CRM_Employee AS H ON A.CreatorTypeID = H.TypeID
                                LEFT JOIN CRM_LinkMan AS J ON A.LinkManTypeID = J.[TypeID]
                                LEFT JOIN CRM_ServiceProcessClass1 AS K ON A.FeeType=K.ID
		                        WHERE A.TypeID=@TypeID";
                // The SQL text is fixed, and only @TypeID varies between calls.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The key is passed through StringExt.ReplaceSqlInjectChar before binding. An
                    // unknown key yields an empty table, not null.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeId));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 通过主键获取服务请求类型详细信息
        /// </summary>
        ///  <param name="typeId">服务请求类型的主键</param>
        /// <returns>服务请求类型具体信息数据实体</returns>
        public DataTable SelectServiceStyleById(string typeId)
        {
            try
            {
                // The columns are listed explicitly instead of using *, so a column added to
                // CRM_ServiceManageStyle does not appear in this result until it is named here.
                string sql = @"SELECT ID,TypeID,ParentID,SonNumber,SonCounter,Name,Prefix,SortOrder,Department from CRM_ServiceManageStyle
		                        WHERE TypeID=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // A TypeID with no matching style returns an empty table, and callers need to
                    // check Rows.Count.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeId));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 通过主键获取打印所需具体详细信息
        /// </summary>
        ///  <param name="typeId">服务请求表的主键</param>
        /// <returns>打印所需服务请求信息数据实体</returns>
        public DataTable SelectServiceDetailsForPrint(string typeId)
        {
            try
            {
                // This print variant adds the organization's Field1 as InterunitAddress plus Fax,
                // Email and Telephone, and the contact's MobilePhone. It does not join the status,
                // quality, combox or fee lookups that SelectServiceDetails resolves. Its joins are
                // also all LEFT joins.
                string sql = @"SELECT A.*,B.Name AS InterunitName,B.Field1 as InterunitAddress,B.Fax,B.Email,B.Telephone,
                                C.Name AS StyleName,D.Name AS ExcutorName,E.Name AS Assistor1Name,
                                F.Name AS Assistor2Name,G.Name AS DepartmentName,H.Name AS CreatorName,
                                J.Name AS LinkManName,J.MobilePhone 
		                        FROM CRM_ServiceManage  AS A 
		                        LEFT JOIN CRM_Interunit AS B ON A.InterunitTypeID = B.TypeID 
		                        LEFT JOIN CRM_ServiceManageStyle AS C ON A.Style = C.TypeID 
		                        LEFT JOIN CRM_Employee AS D ON A.ExcutorTypeID = D.TypeID 
		                        LEFT JOIN CRM_Employee AS E ON A.Assistor1TypeID = E.TypeID 
		                        LEFT JOIN CRM_Employee AS F ON A.Assistor2TypeID = F.TypeID 
		                        LEFT JOIN CRM_Department AS G ON A.Department = G.TypeID 
		                        LEFT JOIN CRM_Employee AS H ON A.CreatorTypeID = H.TypeID 
		                        LEFT JOIN CRM_LinkMan AS J ON A.LinkManTypeID = J.[TypeID] 
		                        WHERE A.TypeID=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Same key handling as SelectServiceDetails: ReplaceSqlInjectChar is applied,
                    // and an empty table means no such request.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeId));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除服务请求
        /// </summary>
        /// <param name="typeId">主键</param>
        public void DeleteService(string typeId)
        {
            // Deleting a request is a single batch of nine DELETE statements keyed by the same id.
            try
            {
                // The batch removes copy recipients, processing records, notices, the request row,
                // assistors, comments, messages and unread markers tagged with the service source,
                // and co-commodity rows of the service co-type. Each statement sits on its own
                // line because the trailing -- comments run to the end of the line; joining the
                // lines would turn every later statement into comment text. The text itself opens
                // no transaction.
                string sql =
                                @"
                        DElETE FROM CRM_ServiceNoticeCopyMan where NoticeTypeId=@chvTypeID--删除服务提醒对应的抄送人
                        DElETE  FROM CRM_ServiceProcess where ServiceTypeID=@chvTypeID--删除服务处理
                        DElETE  FROM CRM_ServiceNotice where ServiceTypeID=@chvTypeID--删除服务提醒
                        DElETE FROM CRM_ServiceManage WHERE TypeID = @chvTypeID--删除服务请求
                        DElETE FROM CRM_ServiceAssistor WHERE CoServiceTypeID = @chvTypeID--删除服务协助人
                        DElETE  FROM  CRM_ServicePostile where ServiceTypeID=@chvTypeID--删除关联对象
                        DELETE FROM CRM_Message WHERE SourceTypeID=@chvTypeID And Source=@source--删除消息
                        DELETE FROM CRM_MessageNoRead WHERE SourceTypeID=@chvTypeID and Source=@source--删除消息
                        delete from CRM_SalesCoCommodity where cosalestypeId=@chvTypeID and cotype=@cotype

                        ";
                // The command text is constant, and the statements share the three parameters
                // bound below.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The id is bound as given, without passing through ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, typeId);
                    // The message tables match Source against the enum member's name, produced by
                    // ToString.
                    DbInstance.AddInParameter(cmd, "@source", DbType.String, MessageSourceType.Service.ToString());
                    // The co-commodity table matches cotype against the integer value of the same
                    // MessageSourceType.Service member, so the one enum member is stored as text
                    // in one place and as a number in another.
                    DbInstance.AddInParameter(cmd, "@cotype",DbType.Int32, (int)MessageSourceType.Service);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入服务请求关联协助人
        /// </summary>
        /// <param name="serviceTypeId">服务请求唯一标识</param>
        /// <param name="assistorTypeID">协助人员类型编号</param>
        public void InsertServiceRelationEmployee(string serviceTypeId, string assistorTypeID)
        {
            // The assistor link insert is one conditional statement sent as inline SQL.
            try
            {
                // The IF NOT EXISTS guard makes repeat calls harmless: linking the same service
                // and assistor twice leaves one row and raises no error.
                string sql = @"IF NOT EXISTS(SELECT 1 FROM CRM_ServiceAssistor WHERE CoServiceTypeID=@ServiceTypeID AND AssistorTypeID=@AssistorTypeID)
                                    INSERT INTO CRM_ServiceAssistor(CoServiceTypeID,AssistorTypeID)VALUES(@ServiceTypeID,@AssistorTypeID)";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Both ids pass through StringExt.ReplaceSqlInjectChar, and the stored values
                    // are that helper's output.
                    DbInstance.AddInParameter(cmd, "@ServiceTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(serviceTypeId));
                    DbInstance.AddInParameter(cmd, "@AssistorTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(assistorTypeID));
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取某个服务请求关联的协助人
        /// </summary>
        /// <param name="serviceTypeId">服务请求唯一标识</param>
        /// <returns>服务请求关联的协助人数据集</returns>
        public DataTable SelectServiceAssistor(string serviceTypeId)
        {
            // Returns the assistor links of one request together with the employees' names.
            try
            {
                // The INNER JOIN drops links whose employee row no longer exists. The output
                // columns are TypeId and Name, the same shape SelectServiceReceivers returns.
                string sql = @"SELECT a.AssistorTypeID AS TypeId, b.Name FROM  CRM_Employee b  INNER JOIN  CRM_ServiceAssistor a  ON  b.TypeID = a.AssistorTypeID WHERE a.CoServiceTypeID = @TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // An unknown request id gives an empty table.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(serviceTypeId));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务提醒的抄送人
        /// </summary>
        /// <param name="serviceTypeId">服务提醒唯一标识</param>
        /// <returns>抄送人数据集</returns>
        public DataTable SelectServiceReceivers(string serviceTypeId)
        {
            // Returns the copy recipients with their employee names.
            try
            {
                // The id is compared with NoticeTypeID in the copy-recipient table, so the caller
                // has to supply a notice identifier. As with assistors, the INNER JOIN omits
                // recipients without an employee row.
                string sql = @"select a.coEmployeeTypeId AS TypeId, b.Name FROM  CRM_Employee b INNER JOIN   CRM_ServiceNoticeCopyMan  a ON  b.TypeID = a.coEmployeeTypeId WHERE a.NoticeTypeID = @TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(serviceTypeId));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除某个服务协助人
        /// </summary>
        /// <param name="serviceTypeId">服务请求唯一标识</param>
        /// <param name="employeeTypeId">协助人员类型编号</param>
        public void DeleteServiceRelationEmployee(string serviceTypeId, string employeeTypeId)
        {
            // Removes one specific service and assistor pair.
            try
            {
                // Both columns must match, so other assistors of the same request stay. A pair
                // that does not exist affects zero rows and raises no error.
                string sql = @"DELETE  FROM CRM_ServiceAssistor WHERE CoServiceTypeID = @ServiceTypeID AND AssistorTypeID=@AssistorTypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ServiceTypeID", DbType.String, serviceTypeId);
                    DbInstance.AddInParameter(cmd, "@AssistorTypeID", DbType.String, employeeTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除服务请求的全部协助人
        /// </summary>
        /// <param name="serviceTypeId">服务请求唯一标识</param>
        public void DeleteContractRelationEmployee(string serviceTypeId)
        {
            // Removes assistor links by service id alone.
            try
            {
                // Every assistor row of the given request is deleted in one statement, and a
                // request without assistors is left untouched.
                string sql = @"DELETE  FROM CRM_ServiceAssistor WHERE CoServiceTypeID=@ServiceTypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ServiceTypeID", DbType.String, serviceTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 增加服务请求关联评论
        /// </summary>
        ///<param name="commentInfo">评论实体</param>
        public void InsertServiceComment(CommentInfo commentInfo)
        {
            // Comment insertion uses inline SQL, and the database supplies the timestamp.
            try
            {
                // CreateDate comes from the database's getdate(), so comment times follow the
                // database server clock, whereas service requests are stamped with the
                // application's DateTime.Now.
                string sql = @"INSERT INTO CRM_ServicePostile(ServiceTypeID,CreatorTypeID,[Description],CreateDate) VALUES (@ServiceTypeID,@CreatorTypeID,@Description,getdate())";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The comment's TypeID property supplies the id of the request the comment
                    // belongs to.
                    DbInstance.AddInParameter(cmd, "@ServiceTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(commentInfo.TypeID));
                    // The content passes through ReplaceSqlInjectChar, so the stored text is what
                    // that helper returns, not necessarily the input verbatim.
                    DbInstance.AddInParameter(cmd, "@Description", DbType.String, StringExt.ReplaceSqlInjectChar(commentInfo.Content));
                    // The creator id is taken from the comment entity and bound without the
                    // helper.
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, commentInfo.CreatorTypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取某个服务请求关联评论
        /// </summary>
        /// <param name="serviceTypeId">服务请求唯一标识</param>
        /// <returns>评论列表数据集</returns>
        public DataTable SelectServicePostilList(string serviceTypeId)
        {
            // Lists a request's comments with their authors.
            try
            {
                // Comments come newest first. The LEFT JOIN keeps comments whose author no longer
                // exists in CRM_Employee, with Name and Duty null.
                string sql = @"SELECT a.*,b.[Name],b.[Duty] FROM CRM_ServicePostile AS a LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID=b.TypeID WHERE a.ServiceTypeID=@TypeID order by a.CreateDate desc";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(serviceTypeId));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除某个服务关联评论
        /// </summary>
        /// <param name="id">评论唯一标识</param>
        public void DeleteServicePostil(int id)
        {
            // Deletes one comment by its integer row ID.
            try
            {
                // Only the row with this ID goes, and a missing ID affects nothing.
                string sql = "DELETE FROM CRM_ServicePostile WHERE ID = @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据服务业务反馈内容唯一标识获取服务业务反馈详细信息
        /// </summary>
        /// <param name="typeId">服务业务反馈内容唯一标识</param>
        /// <returns>服务业务反馈详细信息数据实体对象</returns>
        public DataTable SelectProcessByID(string typeId)
        {
            // Reads one processing record by its own TypeID.
            try
            {

                // The joins are the same as in SelectServiceProcessList: the status name from
                // CRM_ServiceManageClass1, the creator and service employee from CRM_Employee, and
                // the Classification1 label from CRM_ServiceProcessClass1 as ServicePriceName. The
                // WHERE clause matches A.typeId, although the parameter is named @ID.
                string sql = @"SELECT A.*,B.Name as StatusName,C.Name AS CreatorName,D.Name AS	ServiceEmployeeName,E.Name AS ServicePriceName FROM CRM_ServiceProcess AS A
									LEFT JOIN CRM_ServiceManageClass1 AS B ON A.ServiceStatus = B.[ID]
									LEFT JOIN CRM_Employee AS C ON A.CreatorTypeID = C.TypeID
									LEFT JOIN CRM_Employee AS D ON A.ServiceEmployeeTypeID = D.TypeID
									LEFT JOIN CRM_ServiceProcessClass1 AS E ON A.Classification1 = E.[ID]
									WHERE A.typeId= @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The id is bound as given, and an unknown id gives an empty table.
                    DbInstance.AddInParameter(cmd, "@ID", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
      
        /// <summary>
        /// 添加服务反馈信息
        /// </summary>
        /// <param name="processInfo">服务业务反馈信息数据实体</param>
        /// <param name="processTypeId">服务业务反馈唯一标识</param>
        public void InsertServiceProcess(ServiceProcessInfo processInfo,out string processTypeId)
        {
            // Normalizes the process entity, calls the add procedure and reports the new id only
            // when the procedure signals success.
            try
            {
                // A null ServiceStatus becomes 0 on the caller's object before binding. For
                // example, null turns into 0, while 3 stays 3.
                processInfo.ServiceStatus = processInfo.ServiceStatus.HasValue ? processInfo.ServiceStatus : 0;
                // The creator is always overwritten with the current user, so any value the caller
                // set is discarded.
                processInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                // The create time is likewise forced to the application clock and written back
                // onto the entity.
                processInfo.CreateDate = DateTime.Now;
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceProcessAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, processInfo.Description);
                    DbInstance.AddInParameter(cmd, "@dtResponseDate", DbType.DateTime, processInfo.ResponseDate);
                    DbInstance.AddInParameter(cmd, "@dtCreateDate", DbType.DateTime, processInfo.CreateDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, processInfo.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvServiceTypeID", DbType.String, processInfo.ServiceTypeID);
                    DbInstance.AddInParameter(cmd, "@nStatus", DbType.Int32, processInfo.ServiceStatus);
                    DbInstance.AddInParameter(cmd, "@chvServiceResult", DbType.String, processInfo.ServiceResult);
                    DbInstance.AddInParameter(cmd, "@chvServiceEmployeeTypeID", DbType.String, processInfo.ServiceEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@nServicePrice", DbType.Decimal, processInfo.ServicePrice);
                    DbInstance.AddInParameter(cmd, "@nClassification1", DbType.Int32, processInfo.Classification1);
                    DbInstance.AddInParameter(cmd, "@nQuality", DbType.Int32, processInfo.ServiceQuality);
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    // The ReturnValue parameter captures the procedure's RETURN code, which is
                    // compared as text after execution.
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    DbInstance.ExecuteNonQuery(cmd);
                    // Only a return code of 1 counts as success. For example, RETURN 1 with
                    // @chvTypeID "P100" gives processTypeId "P100", while RETURN 0 gives an empty
                    // string and raises no exception, so callers must test for an empty result.
                    if (cmd.Parameters["@return"].Value.ToString() == "1")
                    {
                        processTypeId = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                    }
                    else{
                        // The out parameter must be assigned on every non-throwing path, which is
                        // why the failure branch sets it explicitly.
                        processTypeId = string.Empty;
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Reaching this clause means processTypeId was never assigned, but the method
                // throws, so the caller never reads it.
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务反馈表信息
        /// </summary>
        /// <param name="serviceTypeId">服务请求的主键</param>
        /// <returns>服务反馈列表数据集</returns>
        public DataTable SelectServiceProcessList(string serviceTypeId)
        {
            // Lists every processing record of one request.
            try
            {
                // The joins and columns are the same as in SelectProcessByID, but rows are
                // filtered by the parent ServiceTypeID. There is no ORDER BY, so row order is
                // whatever the database returns.
                string sql = @"SELECT A.*,B.Name as StatusName,C.Name AS CreatorName,D.Name AS	ServiceEmployeeName,E.Name AS ServicePriceName FROM CRM_ServiceProcess AS A
									LEFT JOIN CRM_ServiceManageClass1 AS B ON A.ServiceStatus = B.[ID]
									LEFT JOIN CRM_Employee AS C ON A.CreatorTypeID = C.TypeID
									LEFT JOIN CRM_Employee AS D ON A.ServiceEmployeeTypeID = D.TypeID
									LEFT JOIN CRM_ServiceProcessClass1 AS E ON A.Classification1 = E.[ID]
									WHERE A.ServiceTypeID = @TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The id passes through ReplaceSqlInjectChar before binding.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(serviceTypeId));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务列表信息
        /// </summary>        
        /// <param name="filter">筛选条件</param>
        /// <param name="pageIndex">当前页序号</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="returnAll">是否返回全部</param> 
        /// <returns>服务列表信息内容信息数据实体对象</returns>
        public DataTable SelectServiceExportList(ServiceFilter filter, int pageIndex, int pageSize, int returnAll)
        {
            // The export list runs the same list procedure as SelectServiceList but returns no
            // count.
            try
            {
                // A null or empty Key is cleared on the caller's filter. IsNullOrEmpty is used
                // here, so a whitespace-only key is kept, unlike the lookup methods, which use
                // IsNullOrWhiteSpace.
                filter.Key = !string.IsNullOrEmpty(filter.Key)
                                 ? filter.Key
                                 : string.Empty;
                // Interunit is normalized the same way and is written back to the filter too.
                filter.Interunit = !string.IsNullOrEmpty(filter.Interunit)
                                       ? filter.Interunit
                                       : string.Empty;
                // The parameter names match SelectServiceList, so a change to the procedure's
                // signature affects both methods.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Key);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(cmd, "@nStatus", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(cmd, "@FeeType", DbType.Int32, filter.FeeType);
                    // The ordering again comes from filter.SortField.
                    DbInstance.AddInParameter(cmd, "@chvSortOrder ", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "@nPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    // returnAll, pageIndex and pageSize are forwarded unchanged, and the procedure
                    // decides how they combine.
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
                    // Only the first table is returned. Any RecordCount column it carries is left
                    // in the rows and is not extracted.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 添加服务提醒
        /// </summary>        
        /// <param name="msg">服务提醒信息数据实体</param>
        /// <param name="receiverLst">抄送的用户</param>
        public void InsertRemindMessage(ServiceRemindMessageInfo msg,string[] receiverLst)
        {
            // Builds the recipient XML, then calls the notice add procedure with it.
            try
            {
                // Recipient ids become one XML string: null or whitespace entries are skipped and
                // each remaining id becomes a Receiver element. For example, ["E1", "", "E2"]
                // gives <Root><Receiver TypeID="E1"/><Receiver TypeID="E2"/></Root>, and an empty
                // array gives <Root></Root>. A null array makes Where throw ArgumentNullException,
                // which is reported as ProgramException.
                string XmlReceiver = string.Format("<Root>{0}</Root>",
                    string.Join("",
                     receiverLst.Where(
                     str =>
                         !string.IsNullOrWhiteSpace(str)
                     ).Select(str => @"<Receiver TypeID=""" + str + @"""/>")));
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceNoticeAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@chvServiceTypeID", DbType.String, msg.ServiceTypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, msg.RemindSubject);
                    // The notice type goes under @nClassification1 and its state under
                    // @nClassification2. SelectServiceRemindList reads them back as NoticeType and
                    // Classification2.
                    DbInstance.AddInParameter(cmd, "@nClassification1", DbType.Int32, msg.RemindType);
                    DbInstance.AddInParameter(cmd, "@nNoticeYear", DbType.Int32, msg.RemindYear);
                    DbInstance.AddInParameter(cmd, "@nNoticeMonth", DbType.Int32, msg.RemindMonth);
                    DbInstance.AddInParameter(cmd, "@nNoticeDay", DbType.Int32, msg.RemindDay);
                    DbInstance.AddInParameter(cmd, "@nNoticeWeek", DbType.Int32, msg.RemindWeekSpace);
                    // The notice hour is always sent as 0, whatever the entity holds.
                    DbInstance.AddInParameter(cmd, "@nNoticeHour", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@nClassification2", DbType.Int32, msg.State);
                    DbInstance.AddInParameter(cmd, "chvInterunitTypeID", DbType.String, msg.CoInterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, msg.MsgContent);
                    // The create time is the application's DateTime.Now, not a value taken from
                    // msg.
                    DbInstance.AddInParameter(cmd, "@dtCreateDate", DbType.DateTime, DateTime.Now);
                    // The creator is always the current user.
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // All recipients travel in this single string parameter, so the procedure
                    // receives them in one call together with the notice.
                    DbInstance.AddInParameter(cmd, "@ReceiverXML", DbType.String, XmlReceiver);
                    // The new notice id comes back through this output parameter, whose size of 30
                    // limits its length.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The generated id is written to msg.RemindTypeID, the property
                    // UpdateRemindMessage binds as @chvTypeID.
                    msg.RemindTypeID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改服务提醒
        /// </summary>        
        /// <param name="msg">服务提醒信息数据实体</param>
        /// <param name="receiverLst">抄送列表信息数据实体</param>
        public void UpdateRemindMessage(ServiceRemindMessageInfo msg,string[] receiverLst)
        {
            // Rewrites an existing notice together with its full recipient list.
            try
            {
                // The recipient XML is built exactly as in InsertRemindMessage, with blanks
                // skipped. The complete current list is sent, not additions or removals.
                string XmlReceiver = string.Format("<Root>{0}</Root>",
                     string.Join("",
                     receiverLst.Where(
                     str =>
                         !string.IsNullOrWhiteSpace(str)
                     ).Select(str => @"<Receiver TypeID=""" + str + @"""/>")));
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceNoticeUpdate"))
                {
                    // The notice is addressed by msg.RemindTypeID, so it must hold the id that
                    // InsertRemindMessage produced.
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, msg.RemindTypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, msg.RemindSubject);
                    DbInstance.AddInParameter(cmd, "@chvServiceTypeID", DbType.String, msg.ServiceTypeID);
                    // RemindType is converted to an int before binding. A value that cannot be
                    // converted throws here, before anything reaches the database, and is reported
                    // through the generic catch.
                    DbInstance.AddInParameter(cmd, "@chvClassification1", DbType.String, Convert.ToInt32(msg.RemindType));
                    DbInstance.AddInParameter(cmd, "@nNoticeYear", DbType.Int32, msg.RemindYear);
                    DbInstance.AddInParameter(cmd, "@nNoticeMonth", DbType.Int32, msg.RemindMonth);
                    DbInstance.AddInParameter(cmd, "@nNoticeDay", DbType.Int32, msg.RemindDay);
                    DbInstance.AddInParameter(cmd, "@nNoticeWeek", DbType.Int32, msg.RemindWeek);
                    // The hour is again fixed at 0.
                    DbInstance.AddInParameter(cmd, "@nNoticeHour", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@nClassification2", DbType.Int32, msg.State);
                    DbInstance.AddInParameter(cmd, "@chvInterunitTypeID", DbType.String, msg.CoInterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, msg.MsgContent);
                    // The creator is sent as the current user on update as well, so the user
                    // making the edit is what reaches @chvCreatorTypeID.
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@ReceiverXML", DbType.String, XmlReceiver);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除服务提醒
        /// </summary>
        /// <param name="msgtypeid">服务提醒唯一标识</param>
        public void DeleteRemindMessage(string msgtypeid)
        {
            // Removes a notice and its copy recipients in one batch.
            try
            {
                // Two statements separated by a semicolon delete the notice row and then every
                // copy recipient tied to the same id. An unknown id deletes nothing.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(
                    "DELETE dbo.CRM_ServiceNotice WHERE TypeID=@TypeID;DELETE CRM_ServiceNoticeCopyMan WHERE NoticeTypeId=@TypeID"))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, msgtypeid);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务请关联的服务组织记录
        /// </summary>
        /// <param name="servicetypeId">服务请求唯一标识</param>
        /// <returns>单行服务请求关联的服务组织数据实体</returns>
        public DataRow SelectServiceInterunit(string servicetypeId)
        {
            // Resolves the organization attached to one request.
            try
            {
                // The INNER JOIN means no row is returned when the request does not exist or its
                // InterunitTypeID matches no organization.
                string sql = @"SELECT a.TypeID,a.Name FROM dbo.CRM_Interunit AS a
                                            INNER JOIN dbo.CRM_ServiceManage AS b ON a.TypeID=b.InterunitTypeID
                                            WHERE b.TypeID=@TypeID;";
                // dt is declared outside the using block so the DataTable can be returned after
                // the command is disposed; the table does not depend on the command.
                DataTable dt;
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, servicetypeId);
                    dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
                // The first row is returned, or null when none matched, so callers must null-check
                // before reading TypeID or Name.
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入服务提醒抄送人
        /// </summary>
        /// <param name="TypeID">服务提醒唯一标识</param>
        /// <param name="receiverLst">抄送人数据实体集</param>
        public void InsertServiceRecivers(string TypeID, string[] receiverLst)
        {
            // Replaces a notice's copy recipients through one dynamically built batch.
            try
            {
                // The batch starts by deleting every existing recipient of the notice, so the
                // array passed in becomes the complete new set.
                string sql = @"Delete From  CRM_ServiceNoticeCopyMan Where NoticeTypeId=@TypeID";
                // An empty array adds no INSERTs and leaves only the delete, which clears all
                // recipients. A null array throws at Length and is reported as ProgramException.
                for (int i = 0; i < receiverLst.Length; i++)
                {
                    // Each element gets its own numbered placeholder. For example, two receivers
                    // produce the delete followed by "INSERT ... VALUES(@TypeID,@Receiver0)" and
                    // "INSERT ... VALUES(@TypeID,@Receiver1)". Only spaces separate the
                    // statements, which T-SQL accepts.
                    sql = sql + " INSERT INTO [CRM_ServiceNoticeCopyMan] ([NoticeTypeId],[CoEmployeeTypeID]) VALUES(@TypeID,@Receiver" + i + ")";
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // @TypeID is bound once and is shared by the delete and by every INSERT.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, TypeID);
                    // This loop must produce the same indices as the text-building loop above.
                    // Every element is inserted, including empty or whitespace strings, unlike the
                    // XML builders, which skip them.
                    for (int i = 0; i < receiverLst.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, "@Receiver" + i, DbType.String, receiverLst[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获得某个服务请求下的服务提醒列表
        /// </summary>
        /// <param name="servicetypeId">服务请求唯一标识</param>
        /// <returns>服务提醒列表数据表</returns>
        public DataTable SelectServiceRemindList(string servicetypeId)
        {
            // Lists the notices of one request with creator and state names.
            try
            {
                // Notices come newest first. Classification1 is renamed NoticeType, and the
                // Classification2 label comes from CRM_ServiceNoticeClass2 as Classification2Name.
                // The LEFT joins keep notices whose creator or state row is missing.
                string sql = @"SELECT  B.[Name] AS CreatorName ,
                                    D.[Name] AS Classification2Name ,
                                    A.ID,
                                    A.TypeID,
                                    A.Classification1 AS NoticeType,
                                    A.Classification2,
                                    A.Subject,
                                    A.CreatorTypeID
                            FROM    CRM_ServiceNotice AS A
                                    LEFT JOIN CRM_Employee AS B ON A.CreatorTypeID = B.TypeID
                                    LEFT JOIN CRM_ServiceNoticeClass2 AS D ON A.Classification2 = D.[ID]
                            WHERE   A.ServiceTypeID = @ServiceTypeID
                                    ORDER BY A.CreateDate DESC;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The request id is bound as given.
                    DbInstance.AddInParameter(cmd, "@ServiceTypeID", DbType.String, servicetypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取某个服务请求下的某个服务提醒
        /// </summary>
        /// <param name="remindTypeId">服务提醒唯一标识</param>
        /// <returns>服务提醒结果数据集</returns>
        public DataRow SelectServiceRemindMsg(string remindTypeId)
        {
            // Reads one notice with its scheduling data and display names.
            try
            {
                DataTable dt;
                // Scheduling columns come from CRM_NewCoMessage rows whose ObjectTypeID equals the
                // notice TypeID and whose ObjectType is 'ServiceNotice'. With no such row, those
                // columns are null. With several, the query returns several rows, and only the
                // first is kept below.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(
                    @"SELECT  a.id ,
                                    a.TypeID ,
                                    a.ServiceTypeID ,
                                    a.Subject ,
                                    a.InterunitTypeID ,
                                    a.Classification1 AS NoticeType ,
                                    a.Classification2 ,
                                    a.CreatorTypeID ,
                                    a.Description AS MsgContent ,
                                    b.NoticeMobile ,
                                    b.NoticeWeekSpace ,
                                    b.isFinished ,
                                    b.isOverAlert ,
                                    b.NoticeMail ,
                                    b.NoticeDay ,
                                    b.NoticeMonth ,
                                    b.NoticeWeek ,
                                    b.NoticeYear ,
                                    b.ObjectType ,
                                    b.ObjectTypeID ,
                                    b.ReciveTypeID ,
                                    b.CreatDate ,
                                    b.BeginNoticeDate ,
                                    b.EndNoticeDate ,
                                    b.LastNoticeDate,
                                    c.Name as CreatorName,
                                    d.Name as InterunitName,
                                    e.[Name] AS Classification2Name 
                            FROM    dbo.CRM_ServiceNotice AS a
                                    LEFT JOIN dbo.CRM_NewCoMessage AS b ON a.TypeID = b.ObjectTypeID
                                                                        AND b.ObjectType = 'ServiceNotice'
                                    Left join CRM_Employee AS c on a.CreatorTypeID = c.TypeID
                                    Left join CRM_Interunit AS d on a.InterunitTypeID = d.TypeID
                                    LEFT JOIN CRM_ServiceNoticeClass2 AS e ON a.Classification2 = e.[ID]
                            WHERE   a.TypeID = @TypeID"))
                {
                    // The notice id is bound without ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, remindTypeId);
                    dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
                // Returns the first row, or null when the notice does not exist.
                return dt.Rows.Count>0? dt.Rows[0]:null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        
       /// <summary>
        /// 获取关联服务列表
        /// </summary>
        /// <param name="mainObjectType">关联的对象类型</param>
        /// <param name="mainObjectId">关联的对象唯一标识</param>
        /// <param name="maxCount">查询总记录</param> 
        /// <param name="pageIndex">当前页序号</param>
        /// <param name="pageSize">每页记录数</param>
        /// <returns>供应服务列表数据实体对象</returns>
        public DataTable SelectCoService(CrmBizObjectType mainObjectType, string mainObjectId,int maxCount, int pageIndex = -1, int pageSize = 30)
        {
            // Lists the requests linked to a given object through a generic link procedure.
            try
            {
                // Object A is the caller's object and object B is fixed to the service type. Both
                // enum values are turned into database strings by
                // CrmBizObjectTypeDBMap.ToDBString.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Service));
                    // maxCount is forwarded as the record limit, and the paging defaults of -1 and
                    // 30 are passed through unchanged when the caller omits them.
                    DbInstance.AddInParameter(cmd, "@intMaxRecorderCount",DbType.Int32,maxCount);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize);
                    // Only the first table is returned, and no total count is produced by this
                    // overload.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取关联服务分页记录列表
        /// </summary>
        /// <param name="filter">服务业务筛选条件实体对象</param>
        /// <param name="pageIndex">当前页序号</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="totalCount">总记录数</param>
        /// <returns>供应服务列表数据实体对象</returns>
        public DataTable SelectCoService(
            ServiceFilter filter, 
            int pageIndex, 
            int pageSize,
            out int totalCount)
        {
            // Searches for requests that can be linked to another object, paged, with the total
            // count delivered through an output parameter.
            try
            {
                // The start date is passed through DateTimeExt.ToMorning, and the result is
                // written back onto the caller's filter.
                if (filter.StartCreateTime.HasValue)
                {
                    filter.StartCreateTime = DateTimeExt.ToMorning(filter.StartCreateTime.Value);
                }
                // The end date goes through DateTimeExt.ToLateNight in the same way. Null bounds
                // stay null and are bound as they are.
                if (filter.EndCreateTime.HasValue)
                {
                    filter.EndCreateTime = DateTimeExt.ToLateNight(filter.EndCreateTime.Value);
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoServiceAddList"))
                {
                    // The object the results are checked against comes from filter.CoObjectType
                    // and CoObjectTypeId, not from separate arguments.
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    // Most string filters here pass through ReplaceSqlInjectChar, so the procedure
                    // receives that helper's output.
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, StringExt.ReplaceSqlInjectChar(filter.CoObjectTypeId));
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, StringExt.ReplaceSqlInjectChar(filter.Style));
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, StringExt.ReplaceSqlInjectChar(filter.Key));
                    // This overload filters on ServiceInterunit, a different filter property from
                    // the Interunit field the list procedures use.
                    DbInstance.AddInParameter(cmd, "@chvServiceInterunit", DbType.String, StringExt.ReplaceSqlInjectChar(filter.ServiceInterunit));
                    DbInstance.AddInParameter(cmd, "@chvOperateEmployee", DbType.String, StringExt.ReplaceSqlInjectChar(filter.OperateEmployee));
                    DbInstance.AddInParameter(cmd, "@StartCreateDate", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@EndCreateDate", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // The total count is returned as an output parameter, not as a second result
                    // set.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 14);
                    // The output value becomes readable only after ExecuteDataSet has run, which
                    // is why it is read after the table is filled.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The (int) unboxing requires the value to be an Int32. A DBNull left by the
                    // procedure throws InvalidCastException, which the generic catch reports as
                    // ProgramException, and no count is returned.
                    totalCount = (int)DbInstance.GetParameterValue(cmd, "@RowCount");
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据服务业务申请内容唯一标识获取服务组织信息
        /// </summary>
        /// <param name="TypeId">服务业务申请内容唯一标识</param>
        /// <returns>服务业务组织唯一编码</returns>
        public string getServiceInterunit(string TypeId)
        {
            // string.Format is given no arguments, so the text is used as written.
            string strSql = string.Format(
                @"SELECT InterunitTypeID FROM [CRM_ServiceManage] WHERE [TypeID]=@TypeId"
                );
            // Only the command execution is inside the try, but building the string above cannot
            // fail.
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, TypeId);
                    // ExecuteScalar yields the first column of the first row. No matching request
                    // gives null, and ToString then throws NullReferenceException, surfacing as
                    // ProgramException. A stored NULL InterunitTypeID comes back as DBNull, whose
                    // ToString is an empty string.
                    return DbInstance.ExecuteScalar(cmd).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取服务记录的信息的数量
        /// </summary>
        /// <returns>服务记录的信息的数量</returns>
        public int SelectServiceManageTotal()
        {
            // Counts every service request in the table.
            try
            {
                // count(*) counts all rows and sends no user id, so unlike the filtered searches
                // the result does not involve the current user.
                string sql = @"select count(*) from CRM_ServiceManage";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // count(*) always returns one row, so ExecuteScalar has a value to convert,
                    // and an empty table gives 0.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

    }
}
