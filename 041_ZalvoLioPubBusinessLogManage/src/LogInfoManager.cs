/*
 * Gives the rest of the program one shared access point to the log data layer and turns its
 * DataTables into LogInfo and OperatorStateAnalyzerModel objects, with a total count for paging.
 * Singleton builds the manager once, and that instance owns one LogInfoDal used by every call. The
 * first AddLog overload records an action for the current user and absorbs its own failures. The
 * other methods pass CrmCustomException through and log and wrap database errors as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;

using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.LogManage
{
    /// <summary>
    /// 多窗口访问安全
    ///
    /// 日志管理器
    /// </summary>
    public class LogInfoManager
    {
        private CrmLogger _logger = null;
        /// <summary>
        /// Created on first access and reused afterwards; unlike Singleton, this check is not
        /// locked.
        /// </summary>
        protected CrmLogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new CrmLogger();
                }

                return _logger;
            }
        }

        public readonly string Seg = "<br/>";

        private LogInfoDal dal = null;

        /// <summary>
        /// Private, so instances come only from Singleton.
        /// </summary>
        private LogInfoManager()
        {
            dal = new LogInfoDal();
        }

        private static object s_lock = new object();
        private static LogInfoManager s_value = null;

        public static LogInfoManager Singleton
        {
            get
            {
                // Once the instance is set, it is returned without taking the lock.
                if (s_value != null)
                {
                    return s_value;
                }

                lock (s_lock)
                {
                    // Checked again inside the lock because another thread may have created the
                    // instance between the first check and taking the lock; without this, two
                    // managers could exist.
                    if (s_value == null)
                    {
                        //内部同步，保证初始化的原子性
                        LogInfoManager temp = new LogInfoManager();

                        // The instance is fully constructed in temp before it is published, so the
                        // unlocked path only sees a finished object.
                        System.Threading.Interlocked.Exchange(ref s_value, temp);
                    }
                }

                return s_value;
            }
        }

        #region 添加日志
        public void AddLog(LoginUserInfo CurrentUserInfo, LogAction logaction, CrmBizObjectType coobject, string Description)
        {
            try
            {
                // A null user means nothing is written and no error is raised.
                if (CurrentUserInfo != null)
                {
                    LogInfo info = new LogInfo
                    {
                        EmployeeTypeID = CurrentUserInfo.TypeID,
                        CoObject = coobject,
                        CreateDate = DateTime.Now,
                        IP = CurrentUserInfo.LoginIP,
                        Description = Description,
                        LogAction = logaction
                    };

                    //插入日志记录
                    dal.InsertLog(info);
                }
            }
            catch (CrmCustomException)
            {
                //尽最大努力记录日志
            }
            catch (System.Exception ex)
            {
                // Failures are logged and not rethrown, so a failed write does not interrupt the
                // action being logged; CrmCustomException is dropped without a log line.
                Logger.Write(ex);
            }
        }

        /// <summary>
        /// Writes a caller-built entry as it is; unlike the first overload, failures, including a
        /// null argument, reach the caller.
        /// </summary>
        public void AddLog(LogInfo logininfo)
        {
            try
            {
                dal.InsertLog(logininfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 日志统计
        /// <summary>
        /// 日志统计
        /// </summary>
        public ListAndTotalCount<LogInfo> LogInfoAnalysis(LogInfoAnalysis info, int pageindex, int pagesize)
        {
            try
            {
                DataTable dt = dal.LogInfoAnalysis(info, pagesize, pageindex);

                ListAndTotalCount<LogInfo> result = new ListAndTotalCount<LogInfo>();

                // An empty or null table leaves TotalCount as constructed and adds nothing to
                // List.
                if (dt != null && dt.Rows.Count > 0) 
                {
                    // The overall count comes from row zero's RecordCount, not Rows.Count: with
                    // RecordCount 45 and 20 rows on the page, TotalCount is 45 and List holds 20
                    // items.
                    result.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);

                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new LogInfo(row));
                    }
                }

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 坐席状态日志统计
        public ListAndTotalCount<OperatorStateAnalyzerModel> GetOperatorStateList(OperatorStateAnalyzerSearchFilter search, int pageIndex, int pageSize)
        {
            try
            {
                ListAndTotalCount<OperatorStateAnalyzerModel> result = new ListAndTotalCount<OperatorStateAnalyzerModel>();

                DataTable dt = dal.GetOperatorStateList(search, pageIndex, pageSize);

                // Set explicitly so an empty table yields a count of 0.
                result.TotalCount = 0;

                if (dt != null && dt.Rows.Count > 0)
                {
                    result.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);

                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new OperatorStateAnalyzerModel(row));
                    }
                }

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                // Unlike the other readers here, every non-custom exception is logged and wrapped,
                // not just DbException.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 日志详情
        /// <summary>
        /// 日志详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public LogInfo LogInfoDetail(int id)
        {
            try
            {
                DataTable dt = dal.SelectOneLogInfo(id);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is used, although the left join in SelectOneLogInfo can
                    // return more than one.
                    return new LogInfo(dt.Rows[0]);
                }

                // A missing id, or a null table, is reported as a BusinessException with a
                // user-facing message.
                throw new BusinessException("指定日志明细不存在!");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除日志
        /// <summary>
        /// 删除日志
        /// </summary>
        /// <param name="search"></param>
        public void RemoveLog(LogInfoAnalysis search)
        {
            try
            {
                // Every row matching the sent filter fields is removed in one call; DeleteLog
                // shows which fields of search are used.
                dal.DeleteLog(search);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
