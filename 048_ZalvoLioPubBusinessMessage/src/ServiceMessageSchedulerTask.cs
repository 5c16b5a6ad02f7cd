namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// 服务消息后台任务: MessageManager builds one with its singleton and keeps it for the life of
    /// the process. Nothing in the files calls a member of it or says what it schedules, so it
    /// holds no members and runs nothing.
    /// </summary>
    internal class ServiceMessageSchedulerTask
    {
    }
}
