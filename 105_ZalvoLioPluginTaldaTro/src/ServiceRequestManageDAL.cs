/*
 * Reads and writes service requests, their progress records, dispatch schemes with their
 * conditions and employees, and service request right settings. Each public method packs its
 * arguments into Dapper parameters, calls one stored procedure through the inherited DbInstance
 * and maps the rows onto model types. GetServiceRequestDistribution is the only exception and runs
 * a short inline SQL query instead. The paged list queries also write a total row count back into
 * the caller's filter object, and InsertServiceRequestProgress writes an IsUpdate flag back into
 * its argument. Every method shares the same error handling: it logs through the inherited Logger
 * and rethrows as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.DapperDB;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.BaseClass;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Plugin.TaldaTro
{
    /// <summary>
    /// Holds no state of its own: every method is self-contained and uses only DbInstance and
    /// Logger from CrmDapperDalBase. A scheme's conditions and employees are inserted one row per
    /// call, each with the scheme id passed in separately.
    /// </summary>
    public class ServiceRequestManageDAL : CrmDapperDalBase
    {
        #region 服务顾问设置
        /// <summary>
        /// 添加或编辑服务请求权限设置
        /// </summary>
        /// <param name="right"></param>
        public void SetServiceRequestRight(ServiceRequestRightInfo right)
        {
            try
            {
                // The anonymous object's property names become the procedure's parameter names
                // (@ObjectType, @ObjectTypeId and so on), so renaming a property here changes
                // which parameter the procedure receives.
                var para = new
                {
                    ObjectType = right.ObjectType,
                    ObjectTypeId = right.ObjectTypeId,
                    ViewRight = right.ViewRight,
                    OperationRight = right.OperationRight
                };
                // ExecuteScalar<int> returns the first column of the first row the procedure
                // selects; the value is discarded here, so callers learn nothing about whether the
                // right was added or edited.
                DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_SetServiceRequestRight", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                // A bare throw passes CrmCustomException on with its original stack and without
                // logging, so exceptions the application raises on purpose are not reported as
                // data access errors.
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                // C# requires this DbException handler to come before the general Exception
                // handler. Formatting ex with {1} writes ex.ToString(), so the log line holds the
                // localized data access text followed by the full exception, including its stack
                // trace.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // The new ProgramException is built from the message text alone, so the full stack
                // trace of the database failure survives only in the log entry written just above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Covers everything that is neither a CrmCustomException nor a DbException, such
                // as a mapping error or an InvalidOperationException thrown by Single. It is
                // logged under the unknown-error text rather than the data access text.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟服务记录
        #region 大联盟服务进度
        /// <summary>
        /// 查询大联盟服务记录进度信息
        /// </summary>
        /// <param name="progressId"></param>
        /// <returns></returns>
        public ServiceRequestProgressInfo SelectServiceRequestProgressInfo(int progressId)
        {
            try
            {
                var para = new
                {
                    ProgressId = progressId
                };
                // Dapper's Query buffers by default, so result is an in-memory list; the Count and
                // Single calls below therefore do not run the procedure again.
                var result = DbInstance.Query<ServiceRequestProgressInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectServiceRequestProgressInfo", para, commandType: System.Data.CommandType.StoredProcedure);
                // Zero rows yield null, and one row is returned as it is. If two or more rows come
                // back, Single throws InvalidOperationException, which the general handler below
                // logs and rethrows as ProgramException, so the procedure must select at most one
                // row per id.
                return result != null && result.Count() > 0 ? result.Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟服务顾问类型配置信息
        /// <summary>
        /// 查询大联盟服务请求权限设置
        /// </summary>
        /// <param name="objectTypeId"></param>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public ServiceRequestRightInfo SelectServiceRequestRightInfo(string objectTypeId, InterunitCircleRightObjectType? objectType)
        {
            try
            {
                // The nullable enum is cast to int?, so a null objectType reaches the procedure as
                // a database NULL rather than as 0. For example, an enum member whose value is 2
                // is sent as 2, and passing no type is sent as NULL.
                var para = new
                {
                    ObjectTypeId = objectTypeId,
                    ObjectType = (int?)objectType
                };
                var result = DbInstance.Query<ServiceRequestRightInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectServiceRequestRightInfo", para, commandType: System.Data.CommandType.StoredProcedure);
                // Follows the same zero-or-one rule as SelectServiceRequestProgressInfo: null when
                // no right row exists for the pair, and ProgramException when more than one
                // matches.
                return result != null && result.Count() > 0 ? result.Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟服务顾问派单列表
        /// <summary>
        /// 添加大联盟服务记录的服务顾问
        /// </summary>
        /// <param name="serviceRequestId"></param>
        /// <returns></returns>
        public void InsertServiceRequestAssigner(int serviceRequestId)
        {
            try
            {
                // Only the request id is sent, so choosing which advisers are attached is left
                // entirely to the procedure.
                var para = new
                {
                    ServiceRequestId = serviceRequestId
                };
                // The scalar result is discarded, and the method returns nothing to confirm that
                // an assigner row was written.
                DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_InsertServiceRequestAssigner", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟派单规则
        #region 大联盟派单规则查询
        /// <summary>
        /// 查询大联盟派单规则列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public IEnumerable<DistributionSchemeInfo> SelectDistributionSchemeList(DistributionSchemeFilter filter)
        {
            try
            {
                // DynamicParameters is used here, not an anonymous object, because the procedure
                // returns @TotalCount as an output parameter that has to be read back after the
                // call.
                DynamicParameters para = new DynamicParameters();
                para.Add("@PageIndex", filter.PageIndex, System.Data.DbType.Int32);
                para.Add("@PageSize", filter.PageSize, System.Data.DbType.Int32);
                // Keywords is wrapped in percent signs, so "abc" becomes "%abc%", and a null or
                // empty keyword becomes "%%" because string.Format renders null as an empty
                // string.
                para.Add("@Keywords", string.Format("%{0}%", filter.Keywords), System.Data.DbType.String);
                // This output parameter has no input value; the procedure fills it with the count
                // of all matching rows, not only the rows on the requested page.
                para.Add("@TotalCount", dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
                var result = DbInstance.Query<DistributionSchemeInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectDistributionSchemeList", para, commandType: System.Data.CommandType.StoredProcedure);
                // The output value can only be read once the result rows have been consumed; the
                // buffered Query above has already read them. The total is written back into the
                // caller's filter, which is how the caller learns how many pages exist.
                filter.TotalCount = para.Get<int>("@TotalCount");
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟派单规则查询查看
        /// <summary>
        /// 查询大联盟派单规则条件
        /// </summary>
        /// <param name="schemeId"></param>
        /// <returns></returns>
        public IEnumerable<DistributionSchemeConditionInfo> SelectDistributionSchemeConditionList(int schemeId)
        {
            try
            {
                DynamicParameters para = new DynamicParameters();
                // An unknown scheme id, or a scheme that has no conditions, gives an empty
                // sequence rather than null.
                para.Add("@SchemeId", schemeId, System.Data.DbType.Int32);
                return DbInstance.Query<DistributionSchemeConditionInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectDistributionSchemeConditionList", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询大联盟派单规则服务顾问
        /// </summary>
        /// <param name="schemeId"></param>
        /// <returns></returns>
        public IEnumerable<DistributionSchemeEmployeeInfo> SelectDistributionSchemeEmployeeList(int schemeId)
        {
            try
            {
                DynamicParameters para = new DynamicParameters();
                para.Add("@SchemeId", schemeId, System.Data.DbType.Int32);
                // As with the condition list, an empty sequence means the scheme has no employee
                // rows.
                return DbInstance.Query<DistributionSchemeEmployeeInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectDistributionSchemeEmployeeList", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟派单规则查询修改
        /// <summary>
        /// Uses the same single-row rule as the other detail lookups: null for an unknown scheme
        /// id, and ProgramException if the procedure returns more than one row.
        /// </summary>
        public DistributionSchemeInfo SelectDistributionSchemeInfo(int schemeId)
        {
            try
            {
                var para = new
                {
                    SchemeId = schemeId
                };
                var result = DbInstance.Query<DistributionSchemeInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectDistributionSchemeInfo", para, commandType: System.Data.CommandType.StoredProcedure);
                return result != null && result.Count() > 0 ? result.Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 添加大联盟派单规则信息
        /// </summary>
        /// <param name="scheme"></param>
        /// <returns></returns>
        public int InsertDistributionScheme(DistributionSchemeInfo scheme)
        {
            try
            {
                // CreateDate is taken from the application server's local clock at call time, not
                // from the scheme object, so any date set on scheme is ignored.
                var para = new
                {
                    CreateDate = DateTime.Now,
                    CreatorTypeId = scheme.CreatorTypeId,
                    Subject = scheme.Subject
                };
                // The int returned is whatever the procedure selects in the first column of its
                // first row; callers pass it on as the new scheme's identity.
                return DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_InsertDistributionScheme", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改大联盟派单规则信息
        /// </summary>
        /// <param name="scheme"></param>
        /// <returns></returns>
        public int UpdateDistributionScheme(DistributionSchemeInfo scheme)
        {
            try
            {
                // EditDate is likewise stamped from the local clock here, and the creator fields
                // are not sent, so an update changes only the subject and the editor.
                var para = new
                {
                    EditDate = DateTime.Now,
                    EditorTypeId = scheme.EditorTypeId,
                    Subject = scheme.Subject,
                    Id = scheme.Id
                };
                // The procedure's scalar result is discarded.
                DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_UpdateDistributionScheme", para, commandType: System.Data.CommandType.StoredProcedure);
                // The id returned is the caller's own scheme.Id. If Id is null, .Value throws
                // InvalidOperationException after the update has already run, and the caller
                // receives a ProgramException even though the procedure executed.
                return scheme.Id.Value;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 添加大联盟派单规则信息服务顾问
        /// </summary>
        /// <param name="schemeEmployee"></param>
        /// <param name="schemeId"></param>
        /// <returns></returns>
        public void InsertDistributionSchemeEmployee(DistributionSchemeEmployeeInfo schemeEmployee, int schemeId)
        {
            try
            {
                // RangeType is cast to int, so the procedure stores the enum's numeric value;
                // reordering or renumbering that enum changes what existing rows mean.
                var para = new
                {
                    RangeTypeId = schemeEmployee.RangeTypeId,
                    RangeType = (int)schemeEmployee.RangeType,
                    SchemeId = schemeId
                };
                // Each call writes one employee row, so several employees need several calls with
                // the same schemeId.
                DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_InsertDistributionSchemeEmployee", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 添加大联盟派单规则信息规则
        /// </summary>
        /// <param name="schemeCondition"></param>
        /// <param name="schemeId"></param>
        /// <returns></returns>
        public void InsertDistributionSchemeCondition(DistributionSchemeConditionInfo schemeCondition, int schemeId)
        {
            try
            {
                // ConditionRange is stored as its numeric enum value, and ConditionRangeName is
                // sent alongside the id, so the display name is saved with the condition rather
                // than looked up later.
                var para = new
                {
                    ConditionRangeTypeId = schemeCondition.ConditionRangeTypeId,
                    ConditionRange = (int)schemeCondition.ConditionRange,
                    SchemeId = schemeId,
                    ConditionRangeName= schemeCondition.ConditionRangeName
                };
                // One condition row is written per call, and the returned scalar is ignored.
                DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_InsertDistributionSchemeCondition", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除大联盟派单规则
        /// <summary>
        /// 删除大联盟派单规则
        /// </summary>
        /// <param name="schemeId"></param>
        /// <returns></returns>
        public void DeleteDistributionScheme(int schemeId)
        {
            try
            {
                // Only the scheme id is sent; whether its conditions and employees are deleted
                // along with it is decided inside the procedure.
                var para = new
                {
                    SchemeId = schemeId
                };
                // Execute is used here instead of ExecuteScalar; it returns the affected row
                // count, which is discarded, so deleting an unknown id raises no error here.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_DeleteDistributionScheme", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #endregion

        #region 大联盟服务记录
        #region 大联盟服务请求列表
        /// <summary>
        /// 查询大联盟服务请求列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ServiceRequestInfo> SelectServiceRequestList(ServiceRequestFilter filter)
        {
            try
            {
                DynamicParameters para = new DynamicParameters();
                // SortColumn and SortOrder are passed as plain string parameters, and the
                // procedure alone decides how they affect ordering.
                para.Add("@SortColumn", filter.SortColumn, System.Data.DbType.String);
                para.Add("@SortOrder", filter.SortOrder, System.Data.DbType.String);
                para.Add("@PageIndex", filter.PageIndex, System.Data.DbType.Int32);
                para.Add("@PageSize", filter.PageSize, System.Data.DbType.Int32);
                // As in the scheme list, each of these three values is wrapped as "%value%", and
                // null becomes "%%".
                para.Add("@Keywords", string.Format("%{0}%", filter.Keywords), System.Data.DbType.String);
                para.Add("@DepartmentStyleTypeId", string.Format("%{0}%", filter.DepartmentStyleTypeId), System.Data.DbType.String);
                para.Add("@QuestionStyleTypeId", string.Format("%{0}%", filter.QuestionStyleTypeId), System.Data.DbType.String);
                // EmployeeStyleTypeId, unlike the two values above, is passed unchanged without
                // percent signs.
                para.Add("@EmployeeStyleTypeId", filter.EmployeeStyleTypeId, System.Data.DbType.String);
                // StartTime and EndTime are read through .Value, so both must be set on the
                // filter, or an InvalidOperationException is raised and rethrown as a
                // ProgramException. The start is widened to the morning of its day and the end to
                // late night, so whole days are covered, and both are sent as DbType.DateTime.
                para.Add("@StartTime", filter.StartTime.Value.ToMorning(), System.Data.DbType.DateTime);
                para.Add("@EndTime", filter.EndTime.Value.ToLateNight(), System.Data.DbType.DateTime);
                // A blank or whitespace-only value becomes an empty string; otherwise only a
                // trailing percent is appended, so "0012" becomes "0012%", a prefix form, unlike
                // the "%value%" form used above.
                para.Add("@InterunitStyleTypeId", string.IsNullOrWhiteSpace(filter.InterunitStyleTypeId) ? "" : string.Format("{0}%", filter.InterunitStyleTypeId), System.Data.DbType.String);
                // Uses the same rule as InterunitStyleTypeId: an empty string when blank,
                // otherwise the value followed by a percent sign.
                para.Add("@ProductStyleTypeId", string.IsNullOrWhiteSpace(filter.ProductStyleTypeId) ? "" : string.Format("{0}%", filter.ProductStyleTypeId), System.Data.DbType.String);
                // RequestServiceState is sent as Int32 as it stands on the filter.
                para.Add("@RequestServiceState", filter.RequestServiceState, System.Data.DbType.Int32);
                para.Add("@DistributionEmployeeTypeId", filter.DistributionEmployeeTypeId, System.Data.DbType.String);
                para.Add("@ExcutorTypeID", filter.ExcutorTypeID, System.Data.DbType.String);
                para.Add("@CurrentTypeId", filter.CurrentTypeId, System.Data.DbType.String);
                // The procedure fills @TotalCount with the total number of matching requests
                // across all pages.
                para.Add("@TotalCount", dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
                var result = DbInstance.Query<ServiceRequestInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectServiceRequestList", para, commandType: System.Data.CommandType.StoredProcedure);
                // This is read only after the buffered query has consumed the rows, and it
                // overwrites any TotalCount already on the filter.
                filter.TotalCount = para.Get<int>("@TotalCount");
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟服务请求列表（根据地址查询）
        /// <summary>
        /// 查询大联盟服务请求列表（根据地址查询）
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ServiceRequestInfo> SelectServiceRequestNearList(ServiceRequestFilter filter)
        {
            try
            {
                DynamicParameters para = new DynamicParameters();
                // Keywords is passed here exactly as given, without the percent wrapping used by
                // SelectServiceRequestList.
                para.Add("@Keywords", filter.Keywords, System.Data.DbType.String);
                // Longitude and Latitude go in as doubles, so any distance calculation or ordering
                // by nearness happens inside the procedure.
                para.Add("@Longitude", filter.Longitude, System.Data.DbType.Double);
                para.Add("@Latitude", filter.Latitude, System.Data.DbType.Double);
                para.Add("@CurrentTypeId", filter.CurrentTypeId, System.Data.DbType.String);
                // ServiceRequestId is also sent, so the procedure receives the id of one request
                // together with the coordinates.
                para.Add("@ServiceRequestId", filter.ServiceRequestId, System.Data.DbType.Int32);
                var result = DbInstance.Query<ServiceRequestInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectServiceRequestNearList", para, commandType: System.Data.CommandType.StoredProcedure);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 大联盟服务请求列表（根据当前用户ID查询）
        /// <summary>
        /// 查询大联盟服务请求列表（根据当前用户ID查询）
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ServiceRequestInfo> SelectServiceRequestListByIds(string ids)
        {
            try
            {
                DynamicParameters para = new DynamicParameters();
                // The ids arrive as a single string and are sent as one String parameter; any
                // splitting of the list happens inside the procedure.
                para.Add("@SourceIds", ids, System.Data.DbType.String);
                var result = DbInstance.Query<ServiceRequestInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectServiceRequestListByIds", para, commandType: System.Data.CommandType.StoredProcedure);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟服务记录的操作记录
        /// <summary>
        /// 查询服务请求的操作记录
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ServiceRequestProgressInfo> SelectServiceRequestProgressList(int serviceRequestId)
        {
            try
            {
                DynamicParameters para = new DynamicParameters();
                // Returns every progress row for the request in the order the procedure selects
                // them, and an empty sequence when there are none.
                para.Add("@ServiceRequestId", serviceRequestId, System.Data.DbType.Int32);
                var result = DbInstance.Query<ServiceRequestProgressInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectServiceRequestProgressList", para, commandType: System.Data.CommandType.StoredProcedure);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟服务请求查询
        /// <summary>
        /// 查询大联盟服务请求详情
        /// </summary>
        /// <param name="serviceRequestId"></param>
        /// <returns></returns>
        public ServiceRequestInfo SelectServiceRequestInfo(int serviceRequestId, string serviceTypeId = "", string currentUserTypeId = "")
        {
            try
            {
                // serviceTypeId and currentUserTypeId default to empty strings, so omitting them
                // sends "" rather than NULL to the procedure.
                var para = new
                {
                    ServiceRequestId = serviceRequestId,
                    ServiceTypeId = serviceTypeId,
                    CurrentUserTypeId = currentUserTypeId
                };
                var result = DbInstance.Query<ServiceRequestInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectServiceRequestInfo", para, commandType: System.Data.CommandType.StoredProcedure);
                // Returns null when no row matches and throws ProgramException when more than one
                // does, as with the other single-row lookups.
                return result != null && result.Count() > 0 ? result.Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟服务请求服务评价
        /// <summary>
        /// 查询大联盟服务请求服务评价
        /// </summary>
        /// <param name="serviceRequestId"></param>
        /// <returns></returns>
        public ServiceRequestInfo SelectServiceRequestEvaluateDetail(int serviceRequestId)
        {
            try
            {
                var para = new
                {
                    ServiceRequestId = serviceRequestId
                };
                // Reads the evaluation fields into a ServiceRequestInfo, the same type the detail
                // lookup returns; which properties are filled depends on the columns the procedure
                // selects.
                var result = DbInstance.Query<ServiceRequestInfo>("P_ZalvoLioPlugin_InterunitCircle_SelectServiceRequestEvaluateDetail", para, commandType: System.Data.CommandType.StoredProcedure);
                return result != null && result.Count() > 0 ? result.Single() : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟服务请求的派单人员
        /// <summary>
        /// 查询服务请求的派单人员
        /// </summary>
        /// <param name="serviceRequestId"></param>
        /// <returns></returns>
        public int SelectServiceRequestAssigner(string currentTypeId, int serviceRequestId = 0)
        {
            try
            {
                // serviceRequestId defaults to 0, so a call with only currentTypeId sends 0 as the
                // request id.
                var para = new
                {
                    ServiceRequestId = serviceRequestId,
                    CurrentTypeId = currentTypeId
                };
                // Query<int> maps the first column of each row to an int.
                var result = DbInstance.Query<int>("P_ZalvoLioPlugin_InterunitCircle_SelectServiceRequestAssigner", para, commandType: System.Data.CommandType.StoredProcedure);
                // No rows yield 0, so callers cannot tell a missing assigner from an assigner
                // whose value is 0; more than one row makes Single throw, which is rethrown as
                // ProgramException.
                return result != null && result.Count() > 0 ? result.Single() : 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 大联盟服务请求写入
        /// <summary>
        /// 添加大联盟服务请求信息
        /// </summary>
        /// <param name="serviceRequest"></param>
        /// <returns></returns>
        public int InsertServiceRequest(ServiceRequestInfo serviceRequest)
        {
            try
            {
                // CreateDate is stamped from the local clock here; every other field is copied
                // from serviceRequest, and Status is not sent, so the starting state of a new
                // request is set by the procedure.
                var para = new
                {
                    CreateDate = DateTime.Now,
                    CreatorTypeId = serviceRequest.CreatorTypeId,
                    InterunitTypeId = serviceRequest.InterunitTypeId,
                    LinkManTypeId = serviceRequest.LinkManTypeId,
                    InterunitProductId = serviceRequest.InterunitProductId,
                    ExtendProductName=serviceRequest.ExtendProductName,
                    QuestionStyleTypeId = serviceRequest.QuestionStyleTypeId,
                    QuestionDescription = serviceRequest.QuestionDescription,
                    Longitude = serviceRequest.Longitude,
                    Latitude = serviceRequest.Latitude,
                    Address = serviceRequest.Address,
                    DepartmentTypeId=serviceRequest.DepartmentTypeId,
                    LinkManMobie=serviceRequest.LinkManMobie
                };
                // Returns the procedure's first scalar value, which callers treat as the new
                // request's id.
                return DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_InsertServiceRequest", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 添加大联盟服务记录的进度信息
        /// <summary>
        /// 添加大联盟服务记录的进度信息
        /// </summary>
        /// <param name="serviceRequestProgress"></param>
        /// <returns></returns>
        public int InsertServiceRequestProgress(ServiceRequestProgressInfo serviceRequestProgress)
        {
            try
            {
                DynamicParameters para = new DynamicParameters();
                // The creation time is stamped from the local clock, not taken from the progress
                // object.
                para.Add("@CreateDate", DateTime.Now, System.Data.DbType.DateTime);
                para.Add("@CreatorTypeId", serviceRequestProgress.CreatorTypeId, System.Data.DbType.String);
                para.Add("@ServiceRequestId", serviceRequestProgress.ServiceRequestId, System.Data.DbType.String);
                para.Add("@Remark", serviceRequestProgress.Remark, System.Data.DbType.String);
                // SourceType is stored as its numeric enum value.
                para.Add("@SourceType", (int)serviceRequestProgress.SourceType, System.Data.DbType.Int32);
                para.Add("@SourceTypeId", serviceRequestProgress.SourceTypeId, System.Data.DbType.String);
                // @IsUpdate is output-only; the procedure sets it to report something about the
                // insert that the caller reads from the progress object afterwards.
                para.Add("@IsUpdate", dbType: System.Data.DbType.Boolean, direction: System.Data.ParameterDirection.Output);
                // ExecuteScalar runs the procedure to completion before returning, so the output
                // parameter can be read on the next line.
                int result = DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_InsertServiceRequestProgress", para, commandType: System.Data.CommandType.StoredProcedure);
                // The flag is written back into the caller's serviceRequestProgress, changing the
                // argument object in place as a second result next to the returned int.
                serviceRequestProgress.IsUpdate = para.Get<bool>("@IsUpdate");
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 修改大联盟服务记录
        /// <summary>
        /// 修改大联盟服务请求信息
        /// </summary>
        /// <param name="serviceRequest"></param>
        /// <returns></returns>
        public int UpdateServiceRequest(ServiceRequestInfo serviceRequest)
        {
            try
            {
                // Creator, creation date and status are not sent, so an update changes only the
                // descriptive fields, the contact and the location of the request.
                var para = new
                {
                    InterunitTypeId = serviceRequest.InterunitTypeId,
                    LinkManTypeId = serviceRequest.LinkManTypeId,
                    InterunitProductId = serviceRequest.InterunitProductId,
                    ExtendProductName=serviceRequest.ExtendProductName,
                    QuestionStyleTypeId = serviceRequest.QuestionStyleTypeId,
                    QuestionDescription = serviceRequest.QuestionDescription,
                    Longitude = serviceRequest.Longitude,
                    Latitude = serviceRequest.Latitude,
                    Address = serviceRequest.Address,
                    DepartmentTypeId=serviceRequest.DepartmentTypeId,
                    LinkManMobie=serviceRequest.LinkManMobie,
                    Id = serviceRequest.Id
                };
                // The procedure's scalar result is discarded.
                DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_UpdateServiceRequest", para, commandType: System.Data.CommandType.StoredProcedure);
                // Returns the caller's own Id; it does not confirm that any row with that id was
                // found or changed.
                return serviceRequest.Id;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 修改大联盟服务请求评价
        /// <summary>
        /// 修改大联盟服务请求评价信息
        /// </summary>
        /// <param name="serviceRequest"></param>
        /// <returns></returns>
        public int UpdateServiceRequestEvaluate(ServiceRequestInfo serviceRequest)
        {
            try
            {
                // EvaluateDate comes from the caller's object rather than from the clock, so the
                // caller must set it before calling.
                var para = new
                {
                    ServiceQualityId = serviceRequest.ServiceQualityId,
                    EvaluateRemark = serviceRequest.EvaluateRemark,
                    EvaluateDate=serviceRequest.EvaluateDate,
                    Id = serviceRequest.Id
                };
                // Only the quality, remark, date and id are sent, leaving the other request fields
                // untouched by this procedure.
                DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_UpdateServiceRequestEvaluate", para, commandType: System.Data.CommandType.StoredProcedure);
                // Returns the given Id whatever the procedure did, as UpdateServiceRequest does.
                return serviceRequest.Id;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除大联盟服务记录
        /// <summary>
        /// 删除大联盟服务请求
        /// </summary>
        /// <param name="serviceRequestId"></param>
        /// <returns></returns>
        public void DeleteServiceRequest(int serviceRequestId)
        {
            try
            {
                // Only the request id is sent; what happens to its progress rows and assigners is
                // decided inside the procedure.
                var para = new
                {
                    ServiceRequestId = serviceRequestId
                };
                // The affected row count from Execute is discarded, so deleting an unknown id does
                // not raise an error here.
                DbInstance.Execute("P_ZalvoLioPlugin_InterunitCircle_DeleteServiceRequest", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 修改大联盟服务记录状态
        /// <summary>
        /// 修改大联盟服务请求的状态
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="status"></param>
        /// <param name="departmentId"></param>
        /// <param name="distributionEmployeeTypeId"></param>
        /// <param name="serviceTypeId"></param>
        /// <returns></returns>
        public void UpdateServiceRequestDistribution(string ids, ServiceRequestStatusType? status, string departmentId = "", string distributionEmployeeTypeId = "", string serviceTypeId="",string excutorTypeID="")
        {
            try
            {
                // A null status is sent as -1, so the procedure can tell "no status given" apart
                // from any real status value; for example, a status enum value of 3 is sent as 3.
                var para = new
                {
                    Status = status.HasValue ? (int)status.Value : -1,
                    DepartmentId = departmentId,
                    DistributionEmployeeTypeId = distributionEmployeeTypeId,
                    ExcutorTypeID=excutorTypeID,
                    SourceIds = ids,
                    ServiceTypeId = serviceTypeId
                };
                // One call can update several requests, because ids is passed whole as @SourceIds;
                // departmentId, distributionEmployeeTypeId, excutorTypeID and serviceTypeId
                // default to empty strings, not NULL.
                DbInstance.ExecuteScalar<int>("P_ZalvoLioPlugin_InterunitCircle_UpdateServiceRequestDistribution", para, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取服务记录状态
        /// </summary>
        /// <param name="serviceTypeId"></param>
        /// <returns></returns>
        public int GetServiceRequestDistribution(string serviceTypeId)
        {
            try
            {
                // The only inline SQL in the class. @ServiceTypeId is bound as a parameter rather
                // than concatenated into the text, and the query filters on ServiceTypeId rather
                // than on the request's numeric id.
                var sql = "select Status from T_ZalvoLioPlugin_InterunitCircle_ServiceRequest where ServiceTypeId=@ServiceTypeId";
                var para = new
                {
                    ServiceTypeId = serviceTypeId
                };
                // ExecuteScalar<int> takes the first column of the first row returned; if no
                // request matches, Dapper turns the missing or NULL value into default(int), so
                // the method returns 0.
                var result = DbInstance.ExecuteScalar<int>(sql, para, commandType: System.Data.CommandType.Text);
                // If several requests share the ServiceTypeId, only the first row the database
                // returns is used, and since the query has no ORDER BY, which row comes first is
                // not fixed.
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
