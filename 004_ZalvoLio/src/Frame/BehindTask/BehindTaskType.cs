namespace ZalvoLio.Frame.BehindTask
{
    /// <summary>
    /// 后台任务类型，保存在 CRM_DispatchTask.ExecuteAction 中，由定时任务服务按此值分派执行。
    /// Each member has its own number, so any two of them can stand in one switch. Two numbers are
    /// fixed by SQL elsewhere in the code: DataSync is 4 (the schedule service resets and deletes
    /// "ExecuteAction=4" rows) and BangWoBaMaster is 26 (the help-me plug-in inserts its sync task
    /// with ExecuteAction 26). Keep every number fixed once tasks are stored.
    /// </summary>
    public enum BehindTaskType
    {
        Activity = 1,
        AddIniFullIndexTableRecord = 2,
        AutoWorkFlowWrite = 3,
        DataSync = 4,
        Automation = 5,
        AutomationSchedule = 6,
        AutomationSchedulePreExecution = 7,
        BBS = 8,
        BBsTopic = 9,
        CarUse = 10,
        CobjectAdded = 11,
        CobjectChanged = 12,
        CobjectDeleted = 13,
        Contract = 14,
        CreateCustomerHabitIndexTable = 15,
        CreateCustomerRFM = 16,
        CreateSearchIndex = 17,
        CustomerPinyinExtract = 18,
        CustomerPinyinExtractFromEmail = 19,
        DepartmentDelete = 20,
        Email = 21,
        EmailToContact = 22,
        EmployeCodeAdd = 23,
        EmployeCodeDelete = 24,
        EmployeCodeUpdate = 25,
        BangWoBaMaster = 26,
        EmployeeAdd = 27,
        EmployeeDelete = 28,
        EmployeeUpdate = 29,
        Fee = 30,
        FeeAfterPro = 31,
        FileAdded = 32,
        FileCLean = 33,
        FullTextIndex_Add = 34,
        FullTextIndex_Delete = 35,
        FullTextIndex_Update = 36,
        FullTextIndex_ViewUpdate = 37,
        IndexCompany = 38,
        IniFullIndex = 39,
        Interunit = 40,
        LINKMAN_IMPORTNEW = 41,
        Linkman = 42,
        LuceneIndex = 43,
        MailReceive = 44,
        MailSend = 45,
        MailSendFire = 46,
        MailSendTask = 47,
        Meet = 48,
        MeetWaitEdit = 49,
        MyTask = 50,
        OA_OfficeProductStorageOutBill_Posting = 51,
        OfficeIn = 52,
        OfficeOut = 53,
        OfficialSendEmail = 54,
        Price = 55,
        ProcessFullIndexAboutFreeTextIndex = 56,
        ReCreateRemindForContractInvalid = 57,
        ReceiveEmail = 58,
        ReceiveMail = 59,
        ReminderCenterAdd = 60,
        ReminderCenterDelete = 61,
        ResetCustomerFullIndex = 62,
        SMS_Service = 63,
        SSL_ReceiveEmail = 64,
        SalesRegister = 65,
        SalesRegisterUpdate = 66,
        SalesTask = 67,
        SchedualClean = 68,
        Schedule = 69,
        SendCoEmail = 70,
        SendEmail = 71,
        Service = 72,
        SetFileIndexField = 73,
        SmsSendTask = 74,
        SyncFromDB = 75,
        TaskAdd = 76,
        TaskAssign = 77,
        TaskDelete = 78,
        TaskStart = 79,
        TaskStop = 80,
        TaskUpdate = 81,
        TraceTask = 82,
        UncompleteBatchInterunit = 83,
        UseCarApply = 84,
        UserOnline = 85,
        WeeklyCheck = 86,
        WorkFlow = 87,
    }

    /// <summary>
    /// 后台任务状态，保存在 CRM_DispatchTask.Status 中。
    /// Callers only ever create a task in its waiting state (Status 0, which the schedule service
    /// picks up; it sets 1 while running and 2 when done), under the several names the parts use
    /// for it, so every member here is that same value 0.
    /// </summary>
    public enum BehindTaskStateType
    {
        Wait = 0,
    }
}
