namespace ZalvoLio.Model
{
    /// <summary>
    /// 首页桌面件
    /// </summary>
    public enum Widget
    {
        /// <summary>
        /// 我的日程
        /// </summary>
        ScheduleWidget = 0,
        /// <summary>
        /// 我的任务
        /// </summary>
        TaskWidget = 1,
        /// <summary>
        /// 我关注的
        /// </summary>
        ConcernWidget = 2,
        /// <summary>
        /// 我检查的任务
        /// </summary>
        InspectWidget = 3,
        /// <summary>
        /// 检查我的任务
        /// </summary>
        InspectedWidget = 4,
        /// <summary>
        /// 我的批示件
        /// </summary>
        PostileWidget = 5,
        /// <summary>
        /// 员工生日
        /// </summary>
        BirthdayWidge = 6,
        /// <summary>
        /// 代办工作流
        /// </summary>
        ToDoWidget = 7,
        /// <summary>
        /// 公司新闻
        /// </summary>
        NewsWidget = 8,
        /// <summary>
        /// 本周工作总结
        /// </summary>
        MyWorkWidget = 9,
        /// <summary>
        /// 最近3天工作总结
        /// </summary>
        ThreeDayWorkWidget = 10,
        /// <summary>
        /// 与我有关的工作流
        /// </summary>
        WithMy = 11,
        /// <summary>
        /// 新话题
        /// </summary>
        NewTopic = 12,
        /// <summary>
        /// 最近3天外部消息
        /// </summary>
        OuterTopic = 13,
        /// <summary>
        /// 热门话题
        /// </summary>
        HotTopic = 14,
        /// <summary>
        /// 近3天日历提醒
        /// </summary>
        RemindCalendar = 15,
        /// <summary>
        /// 个人办公
        /// </summary>
        CommonWorkFlow = 16,
        /// <summary>
        /// 单位预警
        /// </summary>
        InterunitWarning = 17,
        /// <summary>
        /// 常用工具
        /// </summary>
        CommTool = 18,
        Bulletin,
        UserInfo,
        Remind,
        SmtpNotify,
        LastestSend,
        BookMarkScheduling,
        BookMarkCustomer,
        BookMarkContact,
        Phone,
        Opportunity,
        Contract,
        Knowledge,
        BBS,
        OwnerNotice,
        Questionnaire,
        PhoneLog,
    }
}
