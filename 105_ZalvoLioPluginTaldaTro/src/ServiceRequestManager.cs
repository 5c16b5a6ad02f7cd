/*
 * Provides the business-layer entry points for after-sale service requests, their permission
 * settings, task progress records and employee distribution schemes, all by calling one data
 * access object created in the constructor. Every public method except the constructor wraps its
 * work in the same error handling: CrmCustomException passes through unchanged, and any other
 * exception is logged and rethrown as ProgramException. List readers copy what the data layer
 * returns into new lists. The service request readers also fill a blank LinkManMobie from
 * LinkManMobilePhone. Scheme reads and writes chain several data calls, and the scheme row's id
 * links the child condition and employee rows.
 */
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;

namespace ZalvoLio.Plugin.TaldaTro
{
    /// <summary>
    /// 售后服务要求管理业务类
    /// </summary>
    public class ServiceRequestManager : CrmBllBase
    {
        /// <summary>
        /// 售后服务要求管理数据访问类
        /// </summary>
        private ServiceRequestManageDAL DAL;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">登录用户信息</param>
        public ServiceRequestManager(LoginUserInfo user)
            : base(user)
        {
            // One data access instance is created per manager and shared by every method. The
            // manager holds no other state of its own; CurrentUserInfo from the base class is read
            // only in GetServiceRequestInfo and AddServiceRequestProgress.
            DAL = new ServiceRequestManageDAL();
        }

        #region 售后服务要求权限
        /// <summary>
        /// 添加或修改售后服务要求权限
        /// </summary>
        /// <param name="right">要修改的售后服务要求权限对象</param>
        public void SetServiceRequestRight(ServiceRequestRightInfo right)
        {
            // Every method uses this error pattern. Custom CRM exceptions are rethrown as they
            // are, so their type and message reach the caller. Anything else is logged here and
            // replaced by a ProgramException.
            try
            {
                DAL.SetServiceRequestRight(right);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                // The exception is formatted into the message, so the log line holds the
                // UNKNOWN_ERROR text, then CRLF, then the exception's full string form including
                // its stack trace.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                // Only ex.Message goes into the new exception. The original exception is not
                // passed along here, so its stack trace is kept only in the log written above.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定的售后服务要求权限信息 
        /// </summary>
        /// <param name="objectTypeId">对象Id</param>
        /// <param name="objectType">1：部门；2：员工</param>
        /// <returns>返回指定的售后服务要求权限信息</returns>
        public ServiceRequestRightInfo GetServiceRequestRightInfo(string objectTypeId, InterunitCircleRightObjectType? objectType)
        {
            try
            {
                // The nullable objectType is passed to the data layer unchanged. How a null type
                // or an id with no match is answered is decided there, and the result is returned
                // as given.
                return DAL.SelectServiceRequestRightInfo(objectTypeId, objectType);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 员工分配方案
        /// <summary>
        /// 获取员工分配方案列表
        /// </summary>
        /// <param name="filter">员工分配方案过滤条件对象</param>
        /// <returns>返回员工分配方案列表</returns>
        public ListAndTotalCount<DistributionSchemeInfo> GetDistributionSchemeList(DistributionSchemeFilter filter)
        {
            try
            {
                // The filter is handed to the data layer before TotalCount is read from it below.
                // The paged total therefore reflects whatever the select call leaves in the
                // filter, and this order must be kept.
                IEnumerable<DistributionSchemeInfo> distributionSchemeList = DAL.SelectDistributionSchemeList(filter);
                ListAndTotalCount<DistributionSchemeInfo> ltc = new ListAndTotalCount<DistributionSchemeInfo>();
                // The total is set even when no rows come back, so a page past the end still
                // reports the full count.
                ltc.TotalCount = filter.TotalCount;
                // Count() walks the sequence once before the foreach walks it again. If the data
                // layer returns a lazily evaluated sequence, it is enumerated twice.
                if (distributionSchemeList != null && distributionSchemeList.Count() > 0)
                {
                    // List is only created when there is at least one row. For a null or empty
                    // result the returned object keeps whatever List default its type gives, while
                    // TotalCount is still set.
                    ltc.List = new List<DistributionSchemeInfo>();
                    foreach (DistributionSchemeInfo info in distributionSchemeList)
                    {
                        ltc.List.Add(info);
                    }
                }
                return ltc;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定的员工分配方案下的员工列表
        /// </summary>
        /// <param name="schemeId">方案Id</param>
        /// <returns>返回指定的员工分配方案下的员工列表</returns>
        public List<DistributionSchemeEmployeeInfo> GetDistributionSchemeEmployeeList(int schemeId)
        {
            try
            {
                // Unlike the paged reader above, this returns a new list on every successful call.
                // A null or empty data result gives an empty list rather than null.
                IEnumerable<DistributionSchemeEmployeeInfo> distributionSchemeEmployeeList = DAL.SelectDistributionSchemeEmployeeList(schemeId);
                List<DistributionSchemeEmployeeInfo> ltc = new List<DistributionSchemeEmployeeInfo>();
                if (distributionSchemeEmployeeList != null && distributionSchemeEmployeeList.Count() > 0)
                {
                    foreach (DistributionSchemeEmployeeInfo info in distributionSchemeEmployeeList)
                    {
                        ltc.Add(info);
                    }
                }
                return ltc;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定的员工分配方案下的条件列表
        /// </summary>
        /// <param name="schemeId">方案Id</param>
        /// <returns>返回指定的员工分配方案下的条件列表</returns>
        public List<DistributionSchemeConditionInfo> GetDistributionSchemeConditionList(int schemeId)
        {
            try
            {
                // Follows the same copy pattern as the employee list: an empty list comes back
                // when the scheme has no conditions or the data layer returns null.
                IEnumerable<DistributionSchemeConditionInfo> distributionSchemeConditionList = DAL.SelectDistributionSchemeConditionList(schemeId);
                List<DistributionSchemeConditionInfo> ltc = new List<DistributionSchemeConditionInfo>();
                if (distributionSchemeConditionList != null && distributionSchemeConditionList.Count() > 0)
                {
                    foreach (DistributionSchemeConditionInfo info in distributionSchemeConditionList)
                    {
                        ltc.Add(info);
                    }
                }
                return ltc;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定的员工分配方案
        /// </summary>
        /// <param name="schemeId">方案Id</param>
        /// <returns>返回指定的员工分配方案</returns>
        public DistributionSchemeInfo GetDistributionSchemeInfo(int schemeId)
        {
            try
            {
                // The scheme is loaded in three separate reads: the scheme row, then its
                // conditions, then its employees. If the first read returns null, the next line
                // throws a NullReferenceException, which the general catch turns into a
                // ProgramException.
                DistributionSchemeInfo distributionSchemeInfo = DAL.SelectDistributionSchemeInfo(schemeId);
                // These calls go through the public readers, each with its own try/catch. The
                // child lists are always assigned non-null lists when those reads succeed.
                distributionSchemeInfo.DistributionSchemeConditionList = GetDistributionSchemeConditionList(schemeId);
                distributionSchemeInfo.DistributionSchemeEmployeeList = GetDistributionSchemeEmployeeList(schemeId);
                return distributionSchemeInfo;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加方案，事务
        /// 注：添加方案信息，同时添加方案TypeId到方案员工关系表和方案条件关系表中，方案TypeId作为从表的类型Id
        /// </summary>
        /// <param name="scheme">方案对象</param>
        /// <returns>返回方案Id</returns>
        public int AddDistributionScheme(DistributionSchemeInfo scheme)
        {
            try
            {
                // The scheme row is inserted first because its returned id is the key each child
                // row is written with. For example, a scheme with 2 conditions and 3 employees
                // makes 1 + 2 + 3 = 6 insert calls, and the last five all receive the same id.
                int distributionSchemeId = DAL.InsertDistributionScheme(scheme);
                // A null or empty condition list skips the condition inserts, and the employee
                // list below is handled the same way, so a scheme can be saved with no children.
                if (scheme.DistributionSchemeConditionList != null && scheme.DistributionSchemeConditionList.Count > 0)
                {
                    foreach (DistributionSchemeConditionInfo info in scheme.DistributionSchemeConditionList)
                    {
                        DAL.InsertDistributionSchemeCondition(info, distributionSchemeId);
                    }
                }
                if (scheme.DistributionSchemeEmployeeList != null && scheme.DistributionSchemeEmployeeList.Count > 0)
                {
                    foreach (DistributionSchemeEmployeeInfo info in scheme.DistributionSchemeEmployeeList)
                    {
                        DAL.InsertDistributionSchemeEmployee(info, distributionSchemeId);
                    }
                }
                // The new scheme id is returned, not a count of inserted rows.
                return distributionSchemeId;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新方案信息，事务
        /// 1、修改方案名称，物理删除该方案原先分配的员工信息，物理删除该方案原先设置的条件信息
        /// 2、重新添加，添加方案TypeId到方案员工关系表和方案条件关系表中，方案TypeId作为从表的类型Id
        /// </summary>
        /// <param name="scheme">方案对象</param>
        /// <returns>成功输出成功分配数，失败输出0</returns>
        public int ModifyDistributionScheme(DistributionSchemeInfo scheme)
        {
            try
            {
                // Child rows are inserted with whatever value the update returns, and that same
                // value is returned to the caller. No delete call is made in this method, so any
                // removal of a scheme's earlier conditions and employees happens inside
                // UpdateDistributionScheme, if anywhere.
                int distributionSchemeId = DAL.UpdateDistributionScheme(scheme);
                if (scheme.DistributionSchemeConditionList != null && scheme.DistributionSchemeConditionList.Count > 0)
                {
                    foreach (DistributionSchemeConditionInfo info in scheme.DistributionSchemeConditionList)
                    {
                        // Each condition is inserted one call at a time. If one insert throws, the
                        // loop stops there, and the rows already inserted are handled only as the
                        // data layer handles them.
                        DAL.InsertDistributionSchemeCondition(info, distributionSchemeId);
                    }
                }
                if (scheme.DistributionSchemeEmployeeList != null && scheme.DistributionSchemeEmployeeList.Count > 0)
                {
                    foreach (DistributionSchemeEmployeeInfo info in scheme.DistributionSchemeEmployeeList)
                    {
                        DAL.InsertDistributionSchemeEmployee(info, distributionSchemeId);
                    }
                }
                return distributionSchemeId;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除指定的员工分配方案信息，事务
        /// 注：物理删除该方案原先分配的员工信息，物理删除该方案原先设置的条件信息
        /// </summary>
        /// <param name="schemeId">要删除的方案Id</param>
        public void RemoveDistributionScheme(int schemeId)
        {
            try
            {
                // One data call does the whole removal. This method makes no separate calls for
                // the scheme's conditions or employees.
                DAL.DeleteDistributionScheme(schemeId);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 售后服务要求

        /// <summary>
        /// 获取售后服务要求列表
        /// </summary>
        /// <param name="filter">过滤条件类</param>
        /// <returns>返回售后服务要求列表</returns>
        public ListAndTotalCount<ServiceRequestInfo> GetServiceRequestList(ServiceRequestFilter filter)
        {
            try
            {
                // As with the scheme list, TotalCount is read from the filter only after the
                // select call has run with it.
                IEnumerable<ServiceRequestInfo> serviceRequests = DAL.SelectServiceRequestList(filter);
                ListAndTotalCount<ServiceRequestInfo> ltc = new ListAndTotalCount<ServiceRequestInfo>();
                ltc.TotalCount = filter.TotalCount;
                if (serviceRequests != null && serviceRequests.Count() > 0)
                {
                    ltc.List = new List<ServiceRequestInfo>();
                    foreach (ServiceRequestInfo info in serviceRequests)
                    {
                        // A null, empty or whitespace-only LinkManMobie is replaced by
                        // LinkManMobilePhone. For example, LinkManMobie "  " with
                        // LinkManMobilePhone "555" becomes "555". If both are blank, LinkManMobie
                        // takes the LinkManMobilePhone value. The object from the data layer is
                        // changed in place.
                        info.LinkManMobie = string.IsNullOrWhiteSpace(info.LinkManMobie) ? info.LinkManMobilePhone : info.LinkManMobie;
                        ltc.List.Add(info);
                    }
                }
                return ltc;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取微订阅售后服务要求列表
        /// </summary>
        /// <param name="filter">过滤条件类</param>
        /// <returns>返回售后服务要求列表</returns>
        public IEnumerable<ServiceRequestInfo> GetServiceRequestNearList(ServiceRequestFilter filter)
        {
            try
            {
                // The declared return type is IEnumerable, but a concrete List is built and
                // returned. A successful call never returns null, and an empty result gives an
                // empty list.
                IEnumerable<ServiceRequestInfo> serviceRequests = DAL.SelectServiceRequestNearList(filter);
                List<ServiceRequestInfo> list = new List<ServiceRequestInfo>();
                if (serviceRequests != null && serviceRequests.Count() > 0)
                {
                    foreach (ServiceRequestInfo info in serviceRequests)
                    {
                        info.LinkManMobie = string.IsNullOrWhiteSpace(info.LinkManMobie) ? info.LinkManMobilePhone : info.LinkManMobie;
                        list.Add(info);
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据服务要求ID逗号串获取服务要求列表
        /// </summary>
        /// <param name="ids">要求ID逗号串</param>
        /// <returns>返回服务要求列表</returns>
        public IEnumerable<ServiceRequestInfo> GetServiceRequestListByIds(string ids)
        {
            try
            {
                // The comma-separated id string is passed on unchanged. This method does no
                // splitting, trimming or validation of the ids.
                IEnumerable<ServiceRequestInfo> serviceRequests = DAL.SelectServiceRequestListByIds(ids);
                List<ServiceRequestInfo> list = new List<ServiceRequestInfo>();
                if (serviceRequests != null && serviceRequests.Count() > 0)
                {
                    foreach (ServiceRequestInfo info in serviceRequests)
                    {
                        info.LinkManMobie = string.IsNullOrWhiteSpace(info.LinkManMobie) ? info.LinkManMobilePhone : info.LinkManMobie;
                        list.Add(info);
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 任务进度

        /// <summary>
        /// 获取指定的任务进度信息 
        /// </summary>
        /// <param name="progressId">任务进度Id</param>
        /// <returns>返回指定的任务进度信息</returns>
        public ServiceRequestProgressInfo GetServiceRequestProgressInfo(int progressId)
        {
            try
            {
                // Returns the data layer's result directly, with no list copy or phone fallback.
                return DAL.SelectServiceRequestProgressInfo(progressId);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定的售后服务要求下的任务进度列表
        /// </summary>
        /// <param name="serviceRequestId">售后服务要求Id</param>
        /// <returns>返回指定的售后服务要求下的任务进度列表</returns>
        public IEnumerable<ServiceRequestProgressInfo> GetServiceRequestProgressList(int serviceRequestId)
        {
            try
            {
                // Copies the progress rows into a new list, so callers get an empty list instead
                // of null when the request has no progress entries.
                IEnumerable<ServiceRequestProgressInfo> serviceRequestProgressInfo = DAL.SelectServiceRequestProgressList(serviceRequestId);
                List<ServiceRequestProgressInfo> ltc = new List<ServiceRequestProgressInfo>();
                if (serviceRequestProgressInfo != null && serviceRequestProgressInfo.Count() > 0)
                {
                    foreach (ServiceRequestProgressInfo info in serviceRequestProgressInfo)
                    {
                        ltc.Add(info);
                    }
                }
                return ltc;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 获取指定的售后服务要求
        /// </summary>
        /// <param name="serviceRequestId">售后服务要求Id</param>
        /// <returns>返回指定的售后服务要求</returns>
        public ServiceRequestInfo GetServiceRequestInfo(int serviceRequestId, string serviceTypeId = "")
        {
            try
            {
                // The current user's TypeID is always passed as the third argument, so the same id
                // can give different results for different logged-in users. An omitted
                // serviceTypeId is sent as an empty string.
                ServiceRequestInfo serviceRequest = DAL.SelectServiceRequestInfo(serviceRequestId, serviceTypeId, CurrentUserInfo.TypeID);
                // A null result is returned as null without error. The phone fallback runs only
                // when a record was found.
                if (serviceRequest != null) serviceRequest.LinkManMobie = string.IsNullOrWhiteSpace(serviceRequest.LinkManMobie) ? serviceRequest.LinkManMobilePhone : serviceRequest.LinkManMobie;
                return serviceRequest;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取售后服务要求服务评价详情
        /// </summary>
        /// <param name="serviceRequestId">服务要求Id</param>
        /// <returns>返回售后服务要求服务评价详情</returns>
        public ServiceRequestInfo GetServiceRequestEvaluateDetail(int serviceRequestId)
        {
            try
            {
                ServiceRequestInfo serviceRequest = DAL.SelectServiceRequestEvaluateDetail(serviceRequestId);
                // There is no null check here. If the data layer finds no record, this line
                // throws, and the caller receives a ProgramException rather than null.
                serviceRequest.LinkManMobie = string.IsNullOrWhiteSpace(serviceRequest.LinkManMobie) ? serviceRequest.LinkManMobilePhone : serviceRequest.LinkManMobie;
                return serviceRequest;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 确认员工处理权限
        /// </summary>
        /// <param name="currentTypeId">当前员工ID</param>
        /// <param name="serviceRequestId">服务要求Id</param>
        /// <returns>返回员工处理权限，1：只能添加任务进度，2：只能填写服务评价，3：添加任务进度和服务评价</returns>
        public int GetServiceRequestAssigner(string currentTypeId, int serviceRequestId = 0)
        {
            try
            {
                // The permission code is returned exactly as the data layer computes it. This
                // method does no mapping or range check, and serviceRequestId defaults to 0 when
                // the caller omits it.
                return DAL.SelectServiceRequestAssigner(currentTypeId, serviceRequestId);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加售后服务要求
        /// </summary>
        /// <param name="serviceRequest">售后服务要求对象</param>
        /// <returns>返回添加后售后服务要求Id</returns>
        public int AddServiceRequest(ServiceRequestInfo serviceRequest)
        {
            try
            {
                // The request is inserted first so that its new id can be passed to the assigner
                // insert. If the assigner insert throws, the request row has already been written
                // by the first call.
                int serviceRequestId = DAL.InsertServiceRequest(serviceRequest);
                DAL.InsertServiceRequestAssigner(serviceRequestId);
                return serviceRequestId;
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加售后服务要求任务进度
        /// </summary>
        /// <param name="serviceRequestProgress">要修改的售后服务要求任务进度对象</param>
        /// <returns>成功输出任务进度ID，失败输出0</returns>
        public int AddServiceRequestProgress(ServiceRequestProgressInfo serviceRequestProgress)
        {
            try
            {
                // The creator is always overwritten with the logged-in user's TypeID before the
                // insert, so any value the caller set is discarded. The caller's object is changed
                // as a side effect.
                serviceRequestProgress.CreatorTypeId = CurrentUserInfo.TypeID;
                return DAL.InsertServiceRequestProgress(serviceRequestProgress);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改售后服务要求
        /// </summary>
        /// <param name="serviceRequest">售后服务要求对象</param>
        /// <returns>成功输出受影响行数，失败输出0</returns>
        public int ModifyServiceRequest(ServiceRequestInfo serviceRequest)
        {
            try
            {
                // The data layer's return value, documented as the affected row count, is returned
                // unchanged.
                return DAL.UpdateServiceRequest(serviceRequest);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改售后服务要求服务评价
        /// </summary>
        /// <param name="serviceRequest">售后服务要求对象</param>
        /// <returns>成功输出受影响行数，失败输出0</returns>
        public int ModifyServiceRequestEvaluate(ServiceRequestInfo serviceRequest)
        {
            try
            {
                // Only the evaluation update is made here. The value the data layer returns is
                // passed straight back.
                return DAL.UpdateServiceRequestEvaluate(serviceRequest);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除指定的售后服务要求信息
        /// 注：物理删除该售后服务要求原先添加任务进度信息
        /// </summary>
        /// <param name="serviceRequestId">要删除的售后服务要求Id</param>
        public void RemoveServiceRequest(int serviceRequestId)
        {
            try
            {
                // The request and its progress entries are removed by this single data call, so
                // there is no separate progress delete in this method.
                DAL.DeleteServiceRequest(serviceRequestId);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion 售后服务要求

        #region 自动化管理

        /// <summary>
        /// 修改指定的售后服务要求分配信息，事务
        /// </summary>
        /// <param name="ids">售后服务要求ID逗号串</param>
        public void ModifyServiceRequestDistribution(string ids, ServiceRequestStatusType? status, string departmentId = "", string distributionEmployeeTypeId = "", string serviceTypeId = "", string excutorTypeID = "")
        {
            try
            {
                // Every optional string defaults to an empty string, and status may be null. All
                // of them go to the data layer as given, which decides how empty values and the
                // comma-separated ids are treated.
                DAL.UpdateServiceRequestDistribution(ids, status, departmentId, distributionEmployeeTypeId, serviceTypeId, excutorTypeID);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取服务要求当前流转状态
        /// </summary>
        /// <param name="serviceTypeId">服务要求id</param>
        public ServiceRequestStatusType GetServiceRequestStatus(string serviceTypeId)
        {
            try
            {
                // The data layer's value is cast straight to the enum. A C# enum cast does not
                // reject numbers that match no named member, so an unknown status code passes
                // through as an unnamed enum value.
                return (ServiceRequestStatusType)DAL.GetServiceRequestDistribution(serviceTypeId);
            }
            catch (CrmCustomException)
            { throw; }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
