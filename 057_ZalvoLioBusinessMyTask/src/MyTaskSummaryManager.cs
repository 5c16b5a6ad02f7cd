/*
 * Looks up the summary for a task type through MyTaskSummaryManageDAL and wraps the returned row
 * in a MyTaskSummaryInfo.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 任务总结
    /// </summary>
    public class MyTaskSummaryManager : CrmBllBase
    {
        private MyTaskSummaryManageDAL DAL;

        public MyTaskSummaryManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new MyTaskSummaryManageDAL();
        }

        /// <summary>
        /// 获取任务的总结，没有时返回 null
        /// </summary>
        public MyTaskSummaryInfo GetMyTaskSummary(string taskTypeId)
        {
            DataRow dr = DAL.SelectMyTaskSummary(taskTypeId);
            // A missing row yields null rather than an exception, so callers must check the result
            // before using it.
            return dr == null ? null : new MyTaskSummaryInfo(dr);
        }
    }
}
