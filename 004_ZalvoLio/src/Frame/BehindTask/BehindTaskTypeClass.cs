namespace ZalvoLio.Frame.BehindTask
{
    /// <summary>
    /// 后台任务的类别: the TaskType that spCRM_getTask selects the dispatch tasks by (the schedule
    /// service's common mail/SMS tasks are class 1; full index 2, data sync 3 and the help-me sync 4
    /// are passed as plain numbers by their jobs).
    /// </summary>
    public enum BehindTaskTypeClass
    {
        CommonTaskType = 1,
    }
}
