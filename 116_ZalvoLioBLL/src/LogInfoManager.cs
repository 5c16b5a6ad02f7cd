/*
 * Writes operation-log entries and reads them back as paged lists, an operator activity list or a
 * single entry, all through the one LogInfoDal owned by a lazily created shared instance. Reads
 * turn each DataTable row into a model object and take the overall count from the first row's
 * RecordCount column. Read failures are written to Logger and rethrown as ProgramException, while
 * CrmCustomException passes through unchanged. The three-argument AddLog instead swallows every
 * failure, so a failed log write never stops its caller.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
namespace ZalvoLio.BLL
{
    /// <summary>
    /// The constructor is private, so the only instance is the one Singleton creates, and every
    /// caller shares it and its dal.
    /// </summary>
    public class LogInfoManager : CrmBllBase
    {
        private LogInfoManager()
        {
            dal = new LogInfoDal();
        }
        /// <summary>
        /// 业务逻辑操作日志
        /// </summary>
        private LogInfoDal dal;

        private static LogInfoManager s_value;

        public static LogInfoManager Singleton
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each building one.
                if (s_value == null)
                {
                    lock (s_lock)
                    {
                        if (s_value == null)
                        {
                            LogInfoManager sl = new LogInfoManager();
                            // Interlocked.Exchange stores the finished instance with a full memory
                            // barrier, so a thread reading s_value outside the lock sees it fully
                            // constructed.
                            System.Threading.Interlocked.Exchange(
                                ref s_value, sl);
                        }
                    }
                }
                return s_value;
            }
        }

        private static object s_lock = new object();

        public readonly string Seg = "<br/>";

        /// <summary>
        /// 添加日志记录
        /// </summary>
        /// <param name="logaction"></param>
        /// <param name="coobject"></param>
        /// <param name="Description"></param>
        public void AddLog(LogAction logaction,CrmBizObjectType coobject,string Description)
        {
            try
            {
                LogInfo info = new LogInfo();
                // The employee and IP come from CurrentUserInfo of the base class, and CreateDate
                // uses the server's local time, so callers pass only action, object type and text.
                info.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                info.CoObject = coobject;
                info.CreateDate = DateTime.Now;
                info.IP = this.CurrentUserInfo.LoginIP;
                info.Description = Description;
                info.LogAction = logaction;
                dal.InsertLog(info);
            }
            catch (CrmCustomException) { /* 记日志静默处理,否则对于一些无权限访问的地方会影响用户体验 */ }
            catch (Exception e)
            {
                // Other failures are logged but not rethrown, so a failed log write never aborts
                // the operation that called AddLog.
                Logger.Write(e);
            }
        }



        /// <summary>
        /// 添加日志记录
        /// </summary>
        /// <param name="logininfo">日志信息</param>
        public void AddLog(ZalvoLio.Model.LogInfo logininfo)
        {
            try
            {
                // Here the caller fills every field. DbException becomes ProgramException, and any
                // other exception type reaches the caller unchanged.
                this.dal.InsertLog(logininfo);
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 查询日志
        /// </summary>
        /// <param name="info">条件</param>
        /// <returns>结果</returns>
        public ListAndTotalCount<LogInfo> LogInfoAnalysis(LogInfoAnalysis info, int pageindex, int pagesize)
        {
            try
            {
                // The DAL receives page size before page index, the reverse of this method's
                // parameter order.
                DataTable dt = dal.LogInfoAnalysis(info,pagesize,pageindex);
                ListAndTotalCount<LogInfo> infos = new ListAndTotalCount<LogInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The total of all matches comes from the first row only. For example, if
                    // RecordCount is 153 and the page holds 20 rows, TotalCount is 153 and List
                    // holds 20.
                    infos.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);

                    foreach (DataRow dr in dt.Rows)
                    {
                        infos.List.Add(new LogInfo(dr));
                    }
                }
                return infos;
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 操作员操作频率
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<OperatorStateAnalyzerModel> GetOperatorStateList(OperatorStateAnalyzerSearchFilter search, int pageIndex, int pageSize)
        {
            try
            {
                ListAndTotalCount<OperatorStateAnalyzerModel> inf = new ListAndTotalCount<OperatorStateAnalyzerModel>();
                DataTable dt = dal.GetOperatorStateList(search,pageIndex,pageSize);
                // Set explicitly, so a null or empty table reports 0.
                inf.TotalCount = 0;
                if (dt != null && dt.Rows.Count > 0)
                {
                    inf.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                    foreach (DataRow dr in dt.Rows)
                    {
                        inf.List.Add(new OperatorStateAnalyzerModel(dr));
                    }
                }
                return inf;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                // Unlike the other readers, this one catches any exception, not only DbException,
                // and logs it as UNKNOWN_ERROR.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询日志明细
        /// </summary>
        /// <param name="id">日志主键</param>
        public LogInfo LogInfoDetail(int id)
        {
            try
            {
                DataTable dt = dal.SelectOneLogInfo(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new LogInfo(dt.Rows[0]);
                }
                else
                {
                    // A missing id raises this instead of returning null, so callers never get a
                    // null detail.
                    throw new BusinessException("指定日志明细不存在!");
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
