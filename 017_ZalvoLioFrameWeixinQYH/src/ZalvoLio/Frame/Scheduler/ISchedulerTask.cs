namespace ZalvoLio.Frame.Scheduler
{
    /// <summary>
    /// 定时执行的任务，由 BackgroundScheduler 在 PollTimer 每次到点时调用
    /// </summary>
    public interface ISchedulerTask
    {
        /// <summary>
        /// 执行一次任务
        /// </summary>
        void DoSchedulerTask();
    }
}
