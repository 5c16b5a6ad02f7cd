using System;
using System.Threading;

namespace ZalvoLio.Frame.Scheduler
{
    /// <summary>
    /// 把定时器的回调转给任务：上一次还没做完时跳过本次，任务的异常不会传到定时器线程
    /// </summary>
    public class BackgroundScheduler
    {
        private readonly ISchedulerTask m_task;
        private int m_running;

        public BackgroundScheduler(ISchedulerTask task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            m_task = task;
        }

        /// <summary>
        /// 定时器回调（TimerCallback）
        /// </summary>
        public void FixTimeWork(object state)
        {
            if (Interlocked.CompareExchange(ref m_running, 1, 0) != 0)
                return;
            try
            {
                m_task.DoSchedulerTask();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("定时任务执行错误：" + ex);
            }
            finally
            {
                Interlocked.Exchange(ref m_running, 0);
            }
        }
    }
}
