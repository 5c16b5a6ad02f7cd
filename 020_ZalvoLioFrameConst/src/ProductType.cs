namespace ZalvoLio.Frame.Const
{
    /**
     * 产品类型
     * */
    public enum ProductType
    {
        /// <summary>
        /// No explicit values, so members are numbered by position from 0; inserting or reordering
        /// shifts every later number.
        /// </summary>
        CRMSAAS,
        PUB,
        STM,
        ECT,
        ECTPX,
        ECTM,
        OA,
        ECTE,
        PUBS,
        ECTSaas,
        ECTSaasS,
        ECTUniversal,
        CloudECT,
        CloudECTM,
        CloudECTE,
        CloudOA,
        CloudECTUniversal,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        CRMCooperation = 17,
        CRMFront = 18,
        CRMModules = 19,
        CRMTraining = 20,
        CRM_Grasp_Mass = 21,
        CRM_Grasp_Standard = 22,
        OA_Collaboration = 23,
        CRM_Grasp_Mass_Advanced = 24,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        CRM = 25,
        PopularCRM = 26,
        Base = 27,
    }

    public enum SoftWareMoudle
    {
        /// <summary>
        /// Numbers are explicit and start at 1, so 0 names no module; keep each number fixed when
        /// adding modules.
        /// </summary>
        RC_Moudle = 1,
        MB_Moudle = 2,
        KH_Moudle = 3, //客户权限
        XS_Moudle = 4, //销售权限
        FW_Moudle = 5, //发文权限
        HD_Moudle = 6, //合档权限
        FY_Moudle = 7, //翻译权限
        HT_Moudle = 8, //合同权限
        BJ_Moudle = 9, //报价权限
        GZL_Moudle = 10, //工作量权限
        ZDYBB_Moudle = 11, //自定义报表权限
        GSPT_Moudle = 12, //公式平台权限
        CLHYSBGYP_Moudle = 13,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Promotion = 14,
        客户管理 = 15,
        日程管理 = 16,
        项目管理 = 17,
        市场活动 = 18,
        报价管理 = 19,
        回款管理 = 20,
        销售合同 = 21,
        分析报表 = 22,
        提醒备忘 = 23,
        服务管理 = 24,
        论坛管理 = 25,
        IM = 26,
        BasicData = 27,
        PriceMgr = 28,
        ContractMgr = 29,
        FeeMgr = 30,
        ServiceMgr = 31,
        ActivityMgr = 32,
        ScheduleMgr = 33,
        TaskMgr = 34,
        AllCanReport = 35,
        SalesTaskMgr = 36,
        PubliccHaiManagement = 37,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        WorkProcess = 38,
        合作伙伴 = 39,
        进销存 = 40,
        客户服务 = 41,
        工作流 = 42,
        OA = 43,
        任务管理 = 44,
        日历任务 = 45,
        报表中心 = 46,
        销售管理 = 47,
        数据分析 = 48,
        销售前端 = 49,
        行业扩展应用 = 50,
        Sales = 51,
        Marketing = 52,
        Mobile = 53,
        Contacts = 54,
        BID = 55,
        Applicant = 56,
        Customer = 57,
        ECT = 58,
        PSM = 59,
        Support = 60,
        Product = 61,
        Admin = 62,
        SwiProcess = 63,
        HRM = 64,
        Activity = 65,
        OuterApi = 66,
        SFA = 67,
        Contract = 68,
        Invoice = 69,
        Service = 70,
        Purchase = 71,
        Action = 72,
        Relationship = 73,
        Knowledge = 74,
        Sale = 75,
        Storage = 76,
        RepositoryManagement = 77,
        // 以下名称供 122 的控件（CrmCommonWidgets/BootsrapClientControlHelper）使用（在上面的成员之后编号）
        ManageFee = 78,
        ManagePrice = 79,
        ManageContract = 80,
        ActivityRegister = 81,
        ManageLinkman = 82,
        ManageService = 83,
        SalesTask = 84,
        MyTask = 85,
        Schedule = 86,
        Report = 87,
        MobileRes = 88,
        OfficeAdmin = 89,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        MenuKnowledgeQa = 90,
        MenuType2Community = 91,
        MenuSchedule = 92,
        MenuContract = 93,
        MenuOperationOrder = 94,
        MenuConnYou = 95,
        LinkCallCenter = 96,
        MenuPosition = 97,
        MenuTogether = 98,
        MenuProject = 99,
        MenuExpense = 100,
        CustomerPortal = 109,
        WebSiteManage = 118,
        SMS,
        EbName,
        FAQ,
        BBS,
        CRMSystem,
        Oa,
        Chance,
        Case,
        Account,
        PersonalManage,
        PerformanceManage,
        ArchivesManagement,
        WorkflowDesigner,
        EnterpriseWeibo,
        Template,
        WorkLog,
        Exhibition,
        ElectronicSignature,
        // 以下名称供 107 的关联对象使用：服务组合模块（在上面的成员之后编号）
        SERVICEPORTFOLIO = 101,
        CompanyPlatform = 110,
    }
}
