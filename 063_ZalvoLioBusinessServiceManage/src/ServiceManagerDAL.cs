/*
 * Gives the service-fee module its database access: each public method builds a stored procedure
 * command, or one SQL text command, from DbInstance, binds values taken from model or filter
 * objects, runs it, and returns a DataTable, a DataSet, nothing, or a status code. The five paged
 * list methods share one shape. They bind largely the same filter values, return the first result
 * table, and then copy the procedure's @RecordCount output into filter.TotalCount, so the caller's
 * filter object is both input and output. Insert and update of a fee open their own connection and
 * transaction, so the fee row and its item rows are written together. Failures are logged through
 * the base-class Logger and surface as ProgramException, while CrmCustomException passes through
 * untouched in the non-transactional methods.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManagerDAL : CrmDalBase
    {
        #region 服务费配置经办人

        /// <summary>
        /// 从数据库中取得所有的服务费配置经办人列表
        /// </summary>
        /// <returns>列表数据</returns>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public DataTable SelectServiceFeeConfigEmployee()
        {
            // Errors are sorted by type: CrmCustomException is rethrown as is, while DbException
            // and any other exception are logged with different resource messages and replaced by
            // a ProgramException. Callers therefore see only those two exception types.
            try
            {
                // The using block disposes the command when it ends, including on the return from
                // inside it.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_SelectServiceFeeConfigEmployee"))
                {
                    // Only the first table of the returned DataSet is handed back, and any further
                    // result sets are dropped. If the procedure yields no result set, Tables[0]
                    // throws, and the generic catch below turns that into a ProgramException.
                    return base.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // The bare throw keeps the original stack trace. This clause must stay above the
                // Exception clause, or the custom exception would be wrapped like any other.
                throw;
            }
            catch (DbException dbEx)
            {
                // The exception itself is formatted into the log line, so the full exception text
                // is written after the data-access message.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Only Message is carried into the new exception and no inner exception is
                // attached, so the log line above is the one place the full details are kept.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // C# requires this catch-all to come last, because an earlier clause for Exception
                // would make the more specific clauses unreachable.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // Logged under the unknown-error message instead of the data-access one, which
                // lets the log tell driver errors apart from everything else.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新服务费配置经办人
        /// </summary>
        /// <param name="employee">服务费配置经办人</param>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public void UpdateServiceFeeConfigEmployee(ServiceFeeConfigEmployeeInfo  employee)
        {
            // Same error handling as the select above; the method writes one employee entry and
            // returns nothing.
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_UpdateServiceFeeConfigEmployee"))
                {
                    // These parameter names have no "@" prefix, unlike the list methods below;
                    // each name is passed to DbInstance exactly as written.
                    base.DbInstance.AddInParameter(dbCommand, "EmployeeTypeId", DbType.String, employee.EmployeeTypeId);
                    // The enum is sent as its underlying int, so renumbering EmployeeType members
                    // changes the values the procedure receives.
                    base.DbInstance.AddInParameter(dbCommand, "EmployeeType",  DbType.Int32, (int)employee.EmployeeType);

                    // The affected-row count is discarded, so failure is reported only through
                    // exceptions.
                    base.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // Rethrown unchanged so it is not wrapped by the clauses below.
                throw;
            }
            catch (DbException dbEx)
            {
                // Driver-level failures get the data-access message in the log.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // The caller receives only the message text.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null employee argument, is logged as unknown.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // Wrapped so the caller only needs to handle ProgramException.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除所有的服务费配置经办人列表
        /// </summary>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public void DeleteServiceFeeConfigEmployee()
        {
            try
            {
                // The procedure receives no parameters, so nothing the caller supplies limits what
                // it removes.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_DeleteServiceFeeConfigEmployee"))
                {
                    // The returned row count is ignored.
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // Passed through unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                // Logged with the full exception before wrapping.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Unexpected errors end as ProgramException, as in every method here.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        #endregion

        #region 服务费界面

        /*获取服务费列表，通过筛选条件和创建人Id的过滤*/
        /// <summary>
        /// 根据筛选条件，获取“我的服务费”列表信息
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>服务费列表</returns>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public DataTable SelectMyServiceFeeList(ServiceFeeFilter filter)
        {
            // Binds the filter into spCRM_ServiceFeeMineList, returns one page of rows, and writes
            // the total match count back into the filter.
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceFeeMineList"))
                {
                    // Null or whitespace-only keywords become an empty string, for example "   "
                    // becomes "". Any other text is passed through ReplaceSqlInjectChar before
                    // binding.
                    this.DbInstance.AddInParameter(dbCommand, "@Keywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    // This list is scoped by the creator id, whereas the other list methods pass
                    // CurrentUserTypeId.
                    this.DbInstance.AddInParameter(dbCommand, "@CreatorTypeId", DbType.String, filter.CreatorTypeId);
                    // The date range values are bound as given; no ordering between start and end
                    // is checked here.
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateStart", DbType.DateTime, filter.ChargeDateStart);
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateEnd", DbType.DateTime, filter.ChargeDateEnd);
                    // An unset CheckStatus is sent as an empty string rather than null. A set
                    // value is turned into its database string by CheckStateTypeDBMap.
                    this.DbInstance.AddInParameter(dbCommand, "@CheckStatus", DbType.String, filter.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckStatus.Value) : "");
                    // The sign status follows the same rule: unset gives "", and a set value is
                    // mapped by SignStateTypeDBMap.
                    this.DbInstance.AddInParameter(dbCommand, "@SignStatus", DbType.String, filter.SignStatus.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignStatus.Value) : "");
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, filter.ChargeEmployeeTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, filter.DepartmentTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@ContractTypeId", DbType.String, filter.ContractTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);
                    // The page index and size are passed straight through without range checks, so
                    // zero or negative values reach the procedure unchanged.
                    this.DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    // Output parameter sized 4, the byte width of Int32, that the procedure fills
                    // with the total number of matching rows.
                    this.DbInstance.AddOutParameter(dbCommand, "@RecordCount", DbType.Int32, 4);

                    // The command must run before the output value can be read; only the first
                    // result table is kept.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // TotalCount on the caller's filter is overwritten as a side effect. If the
                    // procedure reports 45, TotalCount becomes 45 regardless of how many rows this
                    // page holds. A DBNull output makes Convert.ToInt32 throw, which ends as a
                    // ProgramException.
                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Passed through unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                // The base qualifier is omitted here; this is the same Logger the earlier methods
                // use through base.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged as unknown and wrapped below.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据筛选条件，获取“审核服务费”列表信息
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>服务费列表</returns>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public DataTable SelectCheckServiceFeeList(ServiceFeeFilter filter)
        {
            // Same shape as the "my" list, but bound to spCRM_ServiceFeeCheckList and scoped by
            // the current user.
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceFeeCheckList"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@Keywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    // The current user's id replaces the creator id used by the "my" list.
                    this.DbInstance.AddInParameter(dbCommand, "@CurrentUserTypeId", DbType.String, filter.CurrentUserTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateStart", DbType.DateTime, filter.ChargeDateStart);
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateEnd", DbType.DateTime, filter.ChargeDateEnd);
                    // The check action filter goes into a parameter named @chvOpinion. This list
                    // sends no @CheckStatus, and an unset action becomes string.Empty.
                    this.DbInstance.AddInParameter(dbCommand, "@chvOpinion", DbType.String, filter.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(filter.CheckActionType.Value) : string.Empty );
                    // The sign status is still filterable here, with "" meaning unset.
                    this.DbInstance.AddInParameter(dbCommand, "@SignStatus", DbType.String, filter.SignStatus.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignStatus.Value) : "");
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, filter.ChargeEmployeeTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, filter.DepartmentTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@ContractTypeId", DbType.String, filter.ContractTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    // This output parameter receives the total count, which is read back after
                    // execution.
                    this.DbInstance.AddOutParameter(dbCommand, "@RecordCount", DbType.Int32, 4);

                    // Executing first is required before the output value below exists.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Updates the caller's filter in place, as in the other list methods.
                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Passed through unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                // Logged with the data-access message before wrapping.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Unknown failures are wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据筛选条件，获取“签发服务费”列表信息
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>服务费列表</returns>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public DataTable SelectSignServiceFeeList(ServiceFeeFilter filter)
        {
            try
            {
                // Counterpart of the check list for spCRM_ServiceFeeSignList, scoped by the
                // current user.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceFeeSignList"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@Keywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(dbCommand, "@CurrentUserTypeId", DbType.String, filter.CurrentUserTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateStart", DbType.DateTime, filter.ChargeDateStart);
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateEnd", DbType.DateTime, filter.ChargeDateEnd);
                    // Here the check status is a filter and the sign side is filtered by action
                    // instead of status.
                    this.DbInstance.AddInParameter(dbCommand, "@CheckStatus", DbType.String, filter.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckStatus.Value) : "");
                    // An unset SignActionType becomes "", and a set value is mapped by
                    // SignActionTypeDBMap. This list sends no @SignStatus.
                    this.DbInstance.AddInParameter(dbCommand, "@SignActionType", DbType.String, filter.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(filter.SignActionType.Value) : "");
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, filter.ChargeEmployeeTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, filter.DepartmentTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@ContractTypeId", DbType.String, filter.ContractTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    // This output parameter receives the total count.
                    this.DbInstance.AddOutParameter(dbCommand, "@RecordCount", DbType.Int32, 4);

                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The total is copied into the caller's filter after the page is read.
                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Passed through unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Only the message survives in the thrown exception.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // Same unknown-error path as above.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据筛选条件，获取“所有服务费”列表信息
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>服务费列表</returns>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public DataTable SelectAllServiceFeeList(ServiceFeeFilter filter)
        {
            try
            {
                // Binds the same filter values as the "my" list, except that CurrentUserTypeId
                // replaces CreatorTypeId.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceFeeAllList"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@Keywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(dbCommand, "@CurrentUserTypeId", DbType.String, filter.CurrentUserTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateStart", DbType.DateTime, filter.ChargeDateStart);
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateEnd", DbType.DateTime, filter.ChargeDateEnd);
                    // Both CheckStatus and SignStatus are filters here, each sent as "" when
                    // unset.
                    this.DbInstance.AddInParameter(dbCommand, "@CheckStatus", DbType.String, filter.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckStatus.Value) : "");
                    this.DbInstance.AddInParameter(dbCommand, "@SignStatus", DbType.String, filter.SignStatus.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignStatus.Value) : "");
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, filter.ChargeEmployeeTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, filter.DepartmentTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@ContractTypeId", DbType.String, filter.ContractTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    // This output parameter receives the total count.
                    this.DbInstance.AddOutParameter(dbCommand, "@RecordCount", DbType.Int32, 4);

                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // As elsewhere, TotalCount on the filter reflects the whole result, not the
                    // page.
                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Passed through unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped after logging.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // Unknown failures are wrapped after logging.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据筛选条件，获取对应服务类别的服务费列表信息
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <param name="serviceTypeId">服务Id</param>
        /// <returns>服务费列表</returns>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public DataTable SelectServiceFeeListForService(ServiceFeeFilter filter, string serviceTypeId)
        {
            try
            {
                // Like the all-list, plus an extra service id that comes from a separate argument
                // rather than from the filter.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceFeeForService"))
                {
                    // @ServiceTypeId is bound first; the order only matters to readers, since
                    // parameters are named.
                    this.DbInstance.AddInParameter(dbCommand, "@ServiceTypeId", DbType.String, serviceTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@Keywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(dbCommand, "@CurrentUserTypeId", DbType.String, filter.CurrentUserTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateStart", DbType.DateTime, filter.ChargeDateStart);
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeDateEnd", DbType.DateTime, filter.ChargeDateEnd);
                    this.DbInstance.AddInParameter(dbCommand, "@CheckStatus", DbType.String, filter.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckStatus.Value) : "");
                    this.DbInstance.AddInParameter(dbCommand, "@SignStatus", DbType.String, filter.SignStatus.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignStatus.Value) : "");
                    this.DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, filter.ChargeEmployeeTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, filter.DepartmentTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@ContractTypeId", DbType.String, filter.ContractTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    // This output parameter receives the total count.
                    this.DbInstance.AddOutParameter(dbCommand, "@RecordCount", DbType.Int32, 4);

                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Writes the total back to the filter.
                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // Passed through unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped after logging.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // Unknown failures are wrapped after logging.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///获取服务费详情： 服务费及服务费具体明细项列表
        /// </summary>
        /// <param name="id">服务费Id</param>
        /// <returns>服务费及明细项</returns>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public DataSet SelectServiceFeeDetails(int id)
        {
            try
            {

                // Unlike the list methods, this returns every result set the procedure yields
                // rather than only the first table.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_ServiceFeeDetails"))
                {
                    // The fee id is the only input.
                    this.DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);

                    // The caller receives the DataSet with its tables in the order the procedure
                    // produces them; the summary describes them as the fee and its item rows.
                    return this.DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // Passed through unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped after logging.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // Unknown failures are wrapped after logging.
                throw new ProgramException(ex.Message);
            }
        }

        /*新增服务费，包含服务费具体明细项*/
        /// <summary>
        /// 新增服务费
        /// </summary>
        /// <param name="info">服务费实体类</param>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public void InsertServiceFee(ServiceFeeInfo info)
        {
            // Holds the new fee id. It stays -1 if the header insert fails before its output is
            // read.
            int serviceFeeId = -1;
            // The method opens its own connection rather than using the per-command pattern above,
            // so that one transaction can span the header and all item inserts.
            using (DbConnection conn = DbInstance.CreateConnection())
            {
                conn.Open();
                // The transaction must start before any command runs, and every command below must
                // be tied to it.
                DbTransaction tran = conn.BeginTransaction();
                try
                {
                    /*插入服务费记录*/
                    DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_InsertServiceFee");
                    // The header command is bound explicitly to this connection and transaction.
                    dbCommand.Connection = conn;
                    dbCommand.Transaction = tran;

                    // An unset CoObject is sent as "", and a set value is mapped by
                    // CrmBizObjectTypeDBMap.
                    DbInstance.AddInParameter(dbCommand, "@CoObject", DbType.String, info.CoObject.HasValue ?  CrmBizObjectTypeDBMap.ToDBString(info.CoObject.Value): "");
                    DbInstance.AddInParameter(dbCommand, "@CoObjectTypeId", DbType.String, info.CoObjectTypeId);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, info.Subject);
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, info.InterunitTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, info.ChargeEmployeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ChargeDate", DbType.DateTime, info.ChargeDate);
                    DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, info.DepartmentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ContractTypeId", DbType.String, info.ContractTypeId);
                    DbInstance.AddInParameter(dbCommand, "@Remark", DbType.String, info.Remark);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeId", DbType.String, info.CreatorTypeId);
                    // CheckStatus and SignStatus must both have values, because .Value on an empty
                    // nullable throws InvalidOperationException; the catch below rolls back and
                    // wraps that error.
                    DbInstance.AddInParameter(dbCommand, "@CheckStatus", DbType.String, CheckStateTypeDBMap.ToDBString(info.CheckStatus.Value));
                    DbInstance.AddInParameter(dbCommand, "@SignStatus", DbType.String, SignStateTypeDBMap.ToDBString(info.SignStatus.Value));
                    // Output that receives the id of the inserted fee row.
                    DbInstance.AddOutParameter(dbCommand, "@Id", DbType.Int32, 4);

                    // Runs directly on the command, which already carries conn and tran.
                    dbCommand.ExecuteNonQuery();

                    // info.Id is set in place before the items are written, and it is not reset if
                    // a later item insert fails and the transaction rolls back.
                    serviceFeeId = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Id"));
                    info.Id = serviceFeeId;
                    /*插入对应的服务细则*/
                    if (serviceFeeId > 0 && info.ServiceFeeItemList.Count > 0)
                    {
                        // ServiceFeeItemList must not be null, since its Count is read first.
                        // Items are written only when the new id is positive and the list is
                        // non-empty; otherwise only the header row is committed.
                        foreach (ServiceFeeItem item in info.ServiceFeeItemList)
                        {
                            // Clears the parameters of the previous command before a fresh item
                            // command replaces it.
                            dbCommand.Parameters.Clear();
                            // A new command is fetched for every item, so no parameters carry over
                            // between iterations.
                            dbCommand = DbInstance.GetStoredProcCommand("spCRM_InsertServiceFeeItem");
                            DbInstance.AddInParameter(dbCommand, "ServiceFeeId", DbType.Int32, serviceFeeId);
                            // The item fields are bound without "@" prefixes, and ServiceFeeType
                            // is sent as Int32.
                            DbInstance.AddInParameter(dbCommand, "ServiceFeeType", DbType.Int32, item.ServiceFeeType);
                            // The amount is bound as Decimal, which keeps it free of
                            // floating-point rounding.
                            DbInstance.AddInParameter(dbCommand, "Total", DbType.Decimal, item.Total);
                            DbInstance.AddInParameter(dbCommand, "StartDate", DbType.DateTime, item.StartDate);
                            DbInstance.AddInParameter(dbCommand, "DueDate", DbType.DateTime, item.DueDate);
                            DbInstance.AddInParameter(dbCommand, "ProductTypeId", DbType.String, item.ProductTypeId);
                            DbInstance.AddInParameter(dbCommand, "Remark", DbType.String, item.Remark);
                            // This item command is never assigned conn directly; it is handed tran
                            // so that it commits or rolls back together with the header.
                            DbInstance.ExecuteNonQuery(dbCommand, tran);
                        }

                    }


                    // The commit is reached only after the header and every item have succeeded.
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    // Undoes the header and any items already inserted. This clause catches every
                    // exception type, including CrmCustomException, and wraps them all.
                    tran.Rollback();
                    // Every failure here is logged under the data-access message, even when it is
                    // not a database error.
                    Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                    // The caller gets a ProgramException with only the original message.
                    throw new ProgramException(ex.Message);
                }
                finally
                {
                    // Runs on success and failure alike, and the using block disposes the
                    // connection as well.
                    conn.Close();
                }
               
            }
            
        }

        /*更新服务费*/
        /// <summary>
        /// 更新服务费及其服务细则
        /// </summary>
        /// <param name="info">服务费实体类</param>
        /// <returns>0：更新成功；其他：错误代码</returns>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public int UpdateServiceFee(ServiceFeeInfo info)
        {
            // Id.Value is read outside the try block, so a null Id throws
            // InvalidOperationException straight to the caller, unwrapped and before any
            // connection opens.
            int Id = info.Id.Value;

            using (DbConnection conn = DbInstance.CreateConnection())
            {
                conn.Open();
                // The update of the header and the replacement of its items share this one
                // transaction.
                DbTransaction tran = conn.BeginTransaction();
                try
                {
                    DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_UpdateServiceFee");
                    // The header command is bound explicitly to this connection and transaction.
                    dbCommand.Connection = conn;
                    dbCommand.Transaction = tran;
                    /*更新服务费记录*/
                    DbInstance.AddInParameter(dbCommand, "@Id", DbType.Int32, Id);
                    // Only subject, interunit, charge employee, charge date, department, contract
                    // and remark are sent. Link object, creator and status values on info are not
                    // passed to this procedure.
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, info.Subject);
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeId", DbType.String, info.InterunitTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ChargeEmployeeTypeId", DbType.String, info.ChargeEmployeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ChargeDate", DbType.DateTime, info.ChargeDate);
                    DbInstance.AddInParameter(dbCommand, "@DepartmentTypeId", DbType.String, info.DepartmentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ContractTypeId", DbType.String, info.ContractTypeId);
                    DbInstance.AddInParameter(dbCommand, "@Remark", DbType.String, info.Remark);
                    // A ReturnValue parameter that receives the procedure's integer return code.
                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    
                    
                    // Runs the header update inside the transaction.
                    dbCommand.ExecuteNonQuery();

                    // The value is read after execution, and 0 means success.
                    int error = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));
                    if (error != 0)
                    {
                        // Returns before the items are touched and before Commit, so nothing from
                        // this transaction is committed; finally still closes the connection. For
                        // example, a return code of 1 reaches the caller as 1.
                        return error;
                    }
                    /*更新服务细则*/
                    /*删除服务细则*/
                    dbCommand.Parameters.Clear();
                    // Raw SQL text removes every item of this fee before the list is reinserted,
                    // so the table name is fixed in this string.
                    dbCommand = DbInstance.GetSqlStringCommand("DELETE FROM CRM_ServiceFeeItem WHERE ServiceFeeId = @ServiceFeeId");
                    DbInstance.AddInParameter(dbCommand, "ServiceFeeId", DbType.Int32, Id);
                    // Runs within tran, so a failure later in the loop also restores the deleted
                    // items.
                    DbInstance.ExecuteNonQuery(dbCommand, tran);
                    /*重新插入服务细则*/
                    foreach (ServiceFeeItem item in info.ServiceFeeItemList)
                    {

                        // Drops the previous command's parameters before it is replaced.
                        dbCommand.Parameters.Clear();
                        // A fresh insert command is created for each item.
                        dbCommand = DbInstance.GetStoredProcCommand("spCRM_InsertServiceFeeItem");
                        DbInstance.AddInParameter(dbCommand, "ServiceFeeId", DbType.Int32, Id);
                        DbInstance.AddInParameter(dbCommand, "ServiceFeeType", DbType.Int32, item.ServiceFeeType);
                        DbInstance.AddInParameter(dbCommand, "Total", DbType.Decimal, item.Total);
                        DbInstance.AddInParameter(dbCommand, "StartDate", DbType.DateTime, item.StartDate);
                        DbInstance.AddInParameter(dbCommand, "DueDate", DbType.DateTime, item.DueDate);
                        DbInstance.AddInParameter(dbCommand, "ProductTypeId", DbType.String, item.ProductTypeId);
                        DbInstance.AddInParameter(dbCommand, "Remark", DbType.String, item.Remark);
                        // Each insert joins the same transaction as the delete above.
                        DbInstance.ExecuteNonQuery(dbCommand, tran);
                    }
                    // After commit, the stored items match the list exactly. A fee with 3 old
                    // items and a list of 2 ends with those 2, and an empty list leaves it with
                    // none.
                    tran.Commit();

                    // 0 signals success, matching the return-code contract of the header
                    // procedure.
                    return 0;
                }
                catch (Exception ex)
                {
                    // Restores both the header and the deleted items.
                    tran.Rollback();
                    // Logged under the data-access message for any exception type.
                    Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                    // The caller sees a ProgramException carrying only the message.
                    throw new ProgramException(ex.Message);
                }
                finally
                {
                    // The connection is closed whether the method commits, returns early or
                    // throws.
                    conn.Close();
                }
                

            }
        }

        /*删除服务费记录*/
        /// <summary>
        /// 删除服务费
        /// </summary>
        /// <param name="Id">服务费Id</param>
        /// <exception cref="ProgramException">数据访问失败</exception>
        public void DeleteServiceFee(int Id)
        {
            try
            {
                // Deletion is delegated entirely to the procedure. Any removal of item rows
                // happens there, since no item command is issued here.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_DeleteServiceFee"))
                {
                    // The fee id is the only input.
                    DbInstance.AddInParameter(dbCommand, "@Id", DbType.Int32, Id);
                    // The affected-row count is ignored, so failure is reported only through
                    // exceptions.
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // Passed through unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                // Logged with the data-access message before wrapping.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged as unknown and wrapped below.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        #endregion


    }
}
