using System;
using System.Diagnostics;
using System.Threading;
using ZalvoLio.Frame.Log;

namespace ZalvoLio.Frame.Scheduler
{
    /// <summary>
    /// 后台调度器: runs its task's DoSchedulerTask each time FixTimeWork is called (usually from a
    /// PollTimer, on a pool thread).
    /// </summary>
    public class BackgroundScheduler
    {
        private readonly ISchedulerTask _task;

        /// <summary>
        /// 1 while a run is in progress, so a tick that comes while the last run still works is
        /// skipped instead of running the task twice at once.
        /// </summary>
        private int _running;

        public BackgroundScheduler(ISchedulerTask task)
        {
            if (task == null) throw new ArgumentNullException("task");
            _task = task;
        }

        /// <summary>
        /// 定时执行 (a TimerCallback). An exception of the task is logged and goes no further, since
        /// an exception on a timer thread would end the process and stop the polling.
        /// </summary>
        public void FixTimeWork(object state)
        {
            if (Interlocked.CompareExchange(ref _running, 1, 0) != 0)
            {
                return;
            }
            try
            {
                _task.DoSchedulerTask();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                CrmLogger.Write(ex);
            }
            finally
            {
                Interlocked.Exchange(ref _running, 0);
            }
        }
    }
}
