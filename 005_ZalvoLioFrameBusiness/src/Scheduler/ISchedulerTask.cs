namespace ZalvoLio.Frame.Scheduler
{
    /// <summary>
    /// 定时任务: the work a BackgroundScheduler runs on every tick of its PollTimer.
    /// </summary>
    public interface ISchedulerTask
    {
        /// <summary>
        /// 执行一次定时任务
        /// </summary>
        void DoSchedulerTask();
    }
}
