/*
 * Defines the integer-backed enumerations the model layer uses for bill kinds, collaboration
 * roles, forum rights, approval and workflow states, form field kinds and business object types.
 * Members either carry an explicit value or take the previous member's value plus one, so
 * inserting or moving an unvalued member shifts the later unvalued ones up to the next explicit
 * value. Several enums hold alias members that share a value with an earlier name. Four enums are
 * marked [Flags], while others use power-of-two values without the attribute. The existing
 * comments note that integer values and, in places, member names are stored, so both need to stay
 * stable.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// The first six names and values match CMBillType and GMBillType exactly, so an int cast
    /// between the three keeps the same name. From 67 on the meanings differ per enum: 67 is
    /// SaleBill here, 清醇货收货单 in CMBillType and 收款单 in GMBillType.
    /// </summary>
    public enum A8BillType
    {
        Income = 4,
        Payment = 66,
        Sell = 11,
        ReturnedSell = 45,
        Purchase = 34,
        ReturnedPurchase = 6,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        SaleBill = 67,
        SaleBackBill = 68,
        // 以下名称供 145 的 A8ManagerDAL 使用（新成员在上面的成员之后编号）
        收款单 = Income,
        付款单 = Payment,
        销售发货单 = Sell,
        采购入库单 = Purchase,
        /// <summary>
        /// 69 and 70 continue after SaleBackBill = 68, because the aliases above take no new
        /// numbers. 销售订单 is 69 here but 68 in CMBillType.
        /// </summary>
        销售订单 = 69,
        采购订单 = 70,
    }

    /// <summary>
    /// There is no [Flags] attribute. The first three values are powers of two, but MainCreator = 5
    /// equals Exector | Creator numerically, so OR-ing those two roles produces a value that reads
    /// back as MainCreator.
    /// </summary>
    public enum ActionCoEmployeeType
    {
        Exector = 1,
        Receiver = 2,
        Creator = 4,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        MainCreator = 5,
        CoWorker = 6,
        指派人 = 7,
        抄送人 = 8,
        /// <summary>
        /// Normal has no explicit value and follows 抄送人 = 8, so it is 9. ScheduleProgress likewise
        /// follows SelectedRecord = 32 and is 33.
        /// </summary>
        Normal,
        /// <summary>
        /// The values jump from 9 to 16 and 32 here. A member inserted before Normal without a
        /// value would shift Normal but not these explicit members.
        /// </summary>
        NewRecord = 16,
        SelectedRecord = 32,
        ScheduleProgress,
    }

    /// <summary>
    /// Add = 0 is the default value, so a freshly created field of this type reads as Add.
    /// </summary>
    public enum AnnexAction
    {
        Add = 0,
        Delete = 1,
    }

    public enum AnnexFileOrderType
    {
        UploadTime = 0,
        Category = 1,
        FileSize = 2,
        FileName = 3,
    }

    public enum AnnexFileType
    {
        OfficeFile = 0,
        Picture = 1,
        Other = 2,
    }

    /// <summary>
    /// Flash = 3 continues the 0–2 sequence, so the numeric order is Image, HTML, MP3, Flash.
    /// </summary>
    public enum AnnexPreviewFileType
    {
        PreviewFileType_Image = 0,
        PreviewFileType_HTML = 1,
        PreviewFileType_MP3 = 2,
        // 以下名称供 067/075（附件预览、语音转换任务）使用
        Flash = 3,
    }

    /// <summary>
    /// UploadFilePreview_ERR is the only negative value. default(AnnexPreviewStatus) is 0, which is
    /// UploadFilePreview_Not.
    /// </summary>
    public enum AnnexPreviewStatus
    {
        UploadFilePreview_ERR = -1,
        UploadFilePreview_Not = 0,
        UploadFilePreview_Processing = 1,
        UploadFilePreview_NotNeed = 2,
        UploadFilePreview_OK = 3,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        有预览处理 = 4,
        不作处理 = 5,
        未设置预览 = 6,
    }

    /// <summary>
    /// None = 0 is the default. CRM = 3 is explicit, and BrowserHtml through WeiXin2 take 4 to 8 in
    /// declaration order, so inserting a member among them renumbers the ones after it.
    /// </summary>
    public enum AppType
    {
        None = 0,
        WeiXin = 1,
        MobileApp = 2,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        CRM = 3,
        BrowserHtml,
        WebApp,
        MoblieWebPage,
        InterunitCircleOutSide,
        WeiXin2,
    }

    /// <summary>
    /// Values run 0–9 without gaps, and CompanyPlatform is the default value.
    /// </summary>
    public enum ApplicationModuleType
    {
        CompanyPlatform = 0,
        CustomerManage = 1,
        SaleManage = 2,
        ProductManage = 3,
        ContractManage = 4,
        PriceManage = 5,
        ServiceManage = 6,
        ServiceProcess = 7,
        FeeManage = 8,
        ActivityManage = 9,
    }

    /// <summary>
    /// Values 0–2 are contiguous, and default(ApproveStatusType) is NotApprove.
    /// </summary>
    public enum ApproveStatusType
    {
        NotApprove = 0,
        PassApprove = 1,
        // 以下名称供 111 的论坛文章使用：新文章的初始仅申请状态（已申请）
        Appried = 2,
    }

    public enum AssessScoreModeType
    {
        M5 = 0,
        M10 = 1,
        M100 = 2,
    }

    /// <summary>
    /// Starts at 1, so default(BBSMethodType) is 0, which matches neither Old nor New.
    /// </summary>
    public enum BBSMethodType
    {
        Old = 1,
        New = 2,
    }

    /// <summary>
    /// Values run 0–20 with no gaps across all three groups, so Enum.GetValues order and
    /// declaration order agree.
    /// </summary>
    public enum BBsCategoryOptionType
    {
        NewsCount = 0,
        Moderator = 1,
        Limits = 2,
        Locked = 3,
        NotCopy = 4,
        Order = 5,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Manage = 6,
        Master = 7,
        Permission = 8,
        LockTopic = 9,
        NoCopyTag = 10,
        Option0 = 11,
        Option1 = 12,
        Option5 = 13,
        // 以下名称供 111 的论坛栏目使用（在上面的成员之后编号）
        SetStyle = 14,
        SetColumnMaster = 15,
        UserRight = 16,
        LockArticle = 17,
        ForbidCopy = 18,
        Today = 19,
        /// <summary>
        /// search is lower case, so a case-sensitive Enum.Parse needs "search", not "Search".
        /// </summary>
        search = 20,
    }

    public enum BbsArticleType
    {
        Add = 0,
        Reply = 1,
    }

    /// <summary>
    /// All = 0 is the default, so an unset field of this type reads as All.
    /// </summary>
    public enum BbsReplyType
    {
        All = 0,
        OneLevel = 1,
        TwoLevel = 2,
    }

    /// <summary>
    /// Values run 0–40 without gaps across the three groups. Del = 14 and Delete = 37 are different
    /// members with different values, as are Manage = 2 and manager_right = 18.
    /// </summary>
    public enum BbsRightIndex
    {
        Read = 0,
        Write = 1,
        Manage = 2,
        Dock = 3,
        View = 4,
        ViewInfo = 5,
        Edit = 6,
        SetVisit = 7,
        SetDigest = 8,
        ViewTitle = 9,
        ShowName = 10,
        Reply = 11,
        Lock = 12,
        SetRecognition = 13,
        Del = 14,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        owner_right = 15,
        UPDATE = 16,
        HAS_RIGHT = 17,
        manager_right = 18,
        ADDREPLY = 19,
        is_ontop = 20,
        essenced = 21,
        scoring = 22,
        staticing = 23,
        ADDATTACH = 24,
        DOWNLOADATTACH = 25,
        ADDTOPIC = 26,
        SELFOP = 27,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        AllMe = 28,
        Printf = 29,
        Browse = 30,
        EditStick = 31,
        CreatVote = 32,
        Exports = 33,
        EditTopScope = 34,
        Share = 35,
        EditShare = 36,
        Delete = 37,
        Elect = 38,
        DeleteReply = 39,
        ViewFile = 40,
    }

    /// <summary>
    /// Flags enum in which every named member other than None is a single distinct bit, from 2^0 up
    /// to Print = 2^30. Rights combine with | and are tested with &amp; or HasFlag.
    /// </summary>
    [Flags]
    public enum BbsRightType
    {
        /// <summary>
        /// None = 0 is the empty set. HasFlag(None) returns true for any value, so test for no
        /// rights with == None.
        /// </summary>
        None = 0,
        ColumnVisible = 1,
        Manage = 2,
        TitleVisible = 4,
        Read = 8,
        WriteBack = 16,
        CreateArticle = 32,
        Edit = 64,
        ViewDetail = 128,
        Remove = 256,
        Top = 512,
        SetDemonstration = 1024,
        SetBest = 2048,
        SetAttention = 4096,
        ProhibitEditAndRemove = 8192,
        DisplayAuthor = 16384,
        Master = 32768,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        TopTopic = 65536,
        Deleted = 131072,
        Add = 262144,
        ImportantTopic = 524288,
        /// <summary>
        /// AllBbsRight is a single bit (2^20), not the union of the other rights. Setting it does
        /// not make HasFlag true for Read, Edit or any other member.
        /// </summary>
        AllBbsRight = 1048576,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        Export = 2097152,
        Share = 4194304,
        EditTopScope = 8388608,
        DeleteReply = 16777216,
        Elect = 33554432,
        ViewFile = 67108864,
        OpenReport = 134217728,
        SingleRecordShareOp = 268435456,
        AllMe = 536870912,
        /// <summary>
        /// Print uses bit 30. The only bit left in the int range is the sign bit (int.MinValue), so
        /// a further right would need that value or a wider underlying type.
        /// </summary>
        Print = 1073741824,
    }

    /// <summary>
    /// Values are signed. Sorted by value, the members run BeforeYesterday (-2), Yesterday (-1),
    /// Today (0), Tomorrow (1). Enum.GetValues sorts by unsigned magnitude, so it lists the two
    /// negative members after Tomorrow.
    /// </summary>
    public enum BbsSearchDateType
    {
        Today = 0,
        Yesterday = -1,
        BeforeYesterday = -2,
        Tomorrow = 1,
    }

    /// <summary>
    /// Explicit values 0–20 are contiguous. Cancel_Subscription and SetImportant follow Locked = 20
    /// and become 21 and 22.
    /// </summary>
    public enum BbsTopicOperationType
    {
        Top = 0,
        Elite = 1,
        Important = 2,
        ImportantArticle = 3,
        Favorite = 4,
        Observing = 5,
        ForbidEditAndDelete = 6,
        Concern = 7,
        Subscription = 8,
        Finish = 9,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        IsCouncern = 10,
        Subscribe = 11,
        Essence = 12,
        Setting = 13,
        Recommend = 14,
        FinishSetting = 15,
        LockSetting = 16,
        TopicFinishSetting = 17,
        // 以下名称供 111 的论坛文章操作使用（在上面的成员之后编号）
        Flag = 18,
        Fixed = 19,
        Locked = 20,
        Cancel_Subscription,
        SetImportant,
    }

    /// <summary>
    /// Flags over three bits, so any combination from 1 to 7 is valid; for example, Title | Content
    /// is 5. default(BbsTopicSearchRange) is 0, which matches no named member.
    /// </summary>
    [Flags]
    public enum BbsTopicSearchRange
    {
        Title = 1,
        Author = 2,
        Content = 4,
        // 以下名称供 111 的论坛搜索使用（按位组合）：主题即标题，发帖人即作者，描述即内容
    }

    /// <summary>
    /// All = 0 is the default. Day has no explicit value and follows LastMonth = 30, so it is 31,
    /// above both LastWeek and LastMonth.
    /// </summary>
    public enum BbsTopicSearchTimeRange
    {
        All = 0,
        LastWeek = 7,
        LastMonth = 30,
        Day,
    }

    /// <summary>
    /// Values 0–2 are contiguous, and BehindTaskType is the default.
    /// </summary>
    public enum BehindTaskSortOrderFields
    {
        BehindTaskType = 0,
        BehindTaskStateType = 1,
        CreateDate = 2,
    }

    /// <summary>
    /// Shares the first six names and values with A8BillType and GMBillType. The four Chinese
    /// members take 67–70, which A8BillType gives to SaleBill, SaleBackBill, 销售订单 and 采购订单, so the
    /// same integer names different bills in the two enums.
    /// </summary>
    public enum CMBillType
    {
        Income = 4,
        Payment = 66,
        Sell = 11,
        ReturnedSell = 45,
        Purchase = 34,
        ReturnedPurchase = 6,
        // 以下名称供 145 的 RENMETRA 使用（新成员在上面的成员之后编号）
        清醇货收货单 = 67,
        销售订单 = 68,
        清醇货退货单 = 69,
        收退款 = 70,
    }

    /// <summary>
    /// Day to Year are explicit 0–4. CurrentMonth, CurrentQuarter, CurrentWeek and Today take 5–8
    /// in declaration order, so Today (8) is a different value from Day (0).
    /// </summary>
    public enum ChartDateRange
    {
        Day = 0,
        Week = 1,
        Month = 2,
        Quarter = 3,
        Year = 4,
        CurrentMonth,
        CurrentQuarter,
        CurrentWeek,
        Today,
    }

    /// <summary>
    /// Starts at 1, so an unset field is 0 and names neither chat type. The member names are lower
    /// case, and Enum.ToString returns them as they are.
    /// </summary>
    public enum ChatType
    {
        single = 1,
        group = 2,
    }

    /// <summary>
    /// Agree = 0 is the default value, so an uninitialised field reads as Agree. CheckContinue
    /// follows Cancel = 3 and is 4.
    /// </summary>
    public enum CheckActionType
    {
        Agree = 0,
        Refuse = 1,
        Checking = 2,
        Cancel = 3,
        CheckContinue,
    }

    /// <summary>
    /// Sequence = 1 is followed by Both = 3, leaving 2 unnamed. Arithmetic, InAll and Personal
    /// follow DzqzBasedCa = 8 and take 9, 10 and 11.
    /// </summary>
    public enum CheckMethodType
    {
        Simultaneity = 0,
        Sequence = 1,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Both = 3,
        全部通过 = 4,
        WhereverPass = 5,
        // 以下名称供 026 的合同使用：未设审核方式
        None = 6,
        // 以下名称供 062 的 UtilityManager 使用（审核方式选项：快速签章、基于CA的电子签章）
        Ksqz = 7,
        DzqzBasedCa = 8,
        Arithmetic,
        InAll,
        Personal,
    }

    /// <summary>
    /// Values 0–5 are contiguous, then Termination jumps to 9 and Add to 11. Payover and WaitSigned
    /// follow Add and take 12 and 13.
    /// </summary>
    public enum CheckStateType
    {
        CheckBefore = 0,
        Checking = 1,
        CheckPass = 2,
        CheckFailure = 3,
        CheckFailureHistrory = 4,
        WithoutCheck = 5,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Termination = 9,
        Add = 11,
        // 以下名称供 118/142 的审核人状态使用：未处理/继续即审核前，通过，否决
        // 以下名称供 117 的车辆单据使用（按整数存库）：草稿/待审/未审即审核前，审批通过/已审即审核通过
        // 以下名称供 139（OA 旧版）的单据使用：新建/保存时即审核前
        Payover,
        WaitSigned,
    }

    /// <summary>
    /// ALL = 0 is the default, and Initialization = 3 continues after EmployType = 2.
    /// </summary>
    public enum CircleStatusType
    {
        ALL = 0,
        SELF = 1,
        EmployType = 2,
        // 以下名称供 111 的论坛文章使用：新文章的初始流转状态
        Initialization = 3,
    }

    /// <summary>
    /// Values 0–5 run without gaps. Classification1–3 hold 0–2 and CommodityType1–3 hold 3–5, so
    /// the two sets never share a value.
    /// </summary>
    public enum ClassificationType
    {
        Classification1 = 0,
        Classification2 = 1,
        Classification3 = 2,
        // 062 的产品导入：产品分类1-3（按名称传给存储过程）
        CommodityType1 = 3,
        CommodityType2 = 4,
        CommodityType3 = 5,
    }

    /// <summary>
    /// There is no [Flags] attribute, yet Both = 3 equals AToB | BToA numerically. From 4 on the
    /// values are plain sequence numbers, so OR-ing other members lands on unrelated names: AToB |
    /// Const_B is 5, which is BothBetween.
    /// </summary>
    public enum CoObjectDirection
    {
        AToB = 1,
        BToA = 2,
        Both = 3,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Const_B = 4,
        BothBetween = 5,
        A = 6,
        Ab = 7,
        Ba = 8,
        Default = 9,
        当前作为从对象参数 = 10,
        Object1ToObject2 = 11,
        Mytask为主 = 12,
        Double = 13,
        Positive = 14,
        SelfWatch = 15,
        ClueSale = 16,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        Reverse = 17,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        Association = 18,
        /// <summary>
        /// Me has no value and follows Association = 18, so it is 19.
        /// </summary>
        Me,
    }

    /// <summary>
    /// Each member is a distinct power of two from 1 to 524288 (2^19). Because the enum lacks
    /// [Flags], Enum.ToString prints a combined value as a number rather than a list of names.
    /// </summary>
    public enum CoObjectRight
    {
        Schedule = 1,
        MyTask = 2,
        Interunit = 4,
        SalesTask = 8,
        SalesRegister = 16,
        Service = 32,
        Activity = 64,
        Price = 128,
        Contract = 256,
        Fee = 512,
        BBS = 1024,
        Annex = 2048,
        Notepaper = 4096,
        SMS = 8192,
        Email = 16384,
        Linkman = 32768,
        AllCanReport = 65536,
        Erp = 131072,
        Calllog = 262144,
        Form = 524288,
    }

    /// <summary>
    /// Values run 0 to 121 without gaps. The members from DayTaskOfTeam to Member have no explicit
    /// value and take 122 to 165 in declaration order, so inserting a member anywhere in that tail
    /// renumbers every later one.
    /// </summary>
    public enum CommonPersonalGroupType
    {
        None = 0,
        Email = 1,
        Message = 2,
        Schedule = 3,
        FeeCheck = 4,
        FeeSign = 5,
        Activity = 6,
        ActivitySign = 7,
        PriceCheck = 8,
        PriceSign = 9,
        ContractCheck = 10,
        ContractSign = 11,
        Task = 12,
        SaleTask = 13,
        Service = 14,
        CarUseApplyCheck = 15,
        CarUseApplySign = 16,
        WorkLeaveCheck = 17,
        WorkLeaveSign = 18,
        OfficeInSign = 19,
        OfficeOutSign = 20,
        OfficeInCheck = 21,
        OfficeOutCheck = 22,
        CarMaintainSign = 23,
        CarMaintainCheck = 24,
        SalesTargetCheck = 25,
        SalesTargetSign = 26,
        OrderingCheck = 27,
        OrderingSign = 28,
        ReturnGoodsCheck = 29,
        ReturnGoodsSign = 30,
        Gather = 31,
        SalesTaskRecordCheck = 32,
        SalesTaskRecordSign = 33,
        BudgetCheck = 34,
        BudgetSign = 35,
        GatherContractCheck = 36,
        WorkOutCheck = 37,
        WorkOutSign = 38,
        WorkErrandCheck = 39,
        WorkErrandSign = 40,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        BelongEmployee = 41,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        CustomerAdvance = 42,
        CustomerAdvanceQuery = 43,
        ContactAdvance = 44,
        ContactAdvanceQuery = 45,
        InterUnitContactAdvance = 46,
        OpportunityAdvance = 47,
        OpportunityAdvanceQuery = 48,
        OpptyStageAdvance = 49,
        OpptyStageAdvanceQuery = 50,
        CaseAdvance = 51,
        CaseAdvanceQuery = 52,
        InvoiceAdvanceQuery = 53,
        ProductAdvance = 54,
        ProductAdvanceQuery = 55,
        OutlayAdvance = 56,
        ContractAdvance = 57,
        ContractAdvanceQuery = 58,
        ManageRemindAdvance = 59,
        RejectionAdvance = 60,
        DaySummaryAdvance = 61,
        UserActActionAdvance = 62,
        UserActActionAdvanceQuery = 63,
        FavoriteAdvance = 64,
        FavoriteAdvanceQuery = 65,
        MyTodayActivitieAdvance = 66,
        MyTodayActivitieAdvanceQuery = 67,
        ConferenceAdvance = 68,
        ConferenceAdvanceQuery = 69,
        ManageRemindAdvanceQuery = 70,
        OutAPIAdvance = 71,
        OutAPIAdvanceQuery = 72,
        InterUnitAdvance = 73,
        InterUnitAdvanceQuery = 74,
        MyTaskAdvanceQuery = 75,
        TaskFlowAdvance = 76,
        TaskFlowAdvanceQuery = 77,
        TaskTempletAdvance = 78,
        TaskTempletAdvanceQuery = 79,
        ActionLogAdvance = 80,
        RecentlyViewAdvance = 81,
        /// <summary>
        /// The lower-case names contract, order, contact and schedule are distinct members. contact
        /// is 116 while Contact further down is 129, so case-insensitive parsing of "contact" could
        /// resolve to either.
        /// </summary>
        contract = 82,
        servicecontract = 83,
        customerpayment = 84,
        sellpayment = 85,
        tenancyincome = 86,
        services = 87,
        salestrends = 88,
        woplan = 89,
        workorderplan = 90,
        order = 91,
        customerOrder = 92,
        dutylog = 93,
        yearplan = 94,
        quarterplan = 95,
        monthplan = 96,
        myplan = 97,
        paymentplan = 98,
        productRecompute = 99,
        knowledgeResearchDocuments = 100,
        cartcst = 101,
        advancedQueryStores = 102,
        advancedQueryRepositories = 103,
        advancedQueryProducts = 104,
        advancedQueryStorageLocation = 105,
        advancedQueryStorageArea = 106,
        advancedQueryDeliveryRegion = 107,
        advancedQueryunits = 108,
        advancedQueryCustomers = 109,
        knowledgeNewDocuments = 110,
        cartsupplier = 111,
        risks = 112,
        lead = 113,
        leadsrepeat = 114,
        leadshighlyrepeat = 115,
        contact = 116,
        contactrepeat = 117,
        contacthighlyrepeat = 118,
        marketingactivity = 119,
        announcements = 120,
        schedule = 121,
        DayTaskOfTeam,
        LetterGroup,
        小组周日程安排,
        Product,
        ProductPublic,
        Competitor,
        CompetitorPublic,
        Contact,
        ContactPublic,
        Customer,
        CustomerPublic,
        Record,
        Marketing,
        CaseGroup,
        CasePublicGroup,
        CrmReport,
        SaleReport,
        产品组,
        自定义产品组,
        插入往来单位条件,
        营销组,
        自定义活动组,
        活动组,
        插入联系人条件,
        联系人组,
        往来单位组,
        插入产品条件,
        跟单组,
        插入职员条件,
        插入服务条件,
        任务组,
        LogOfCustomer,
        LogOfActivity,
        LogOfOpportunity,
        LogOfContact,
        LogOfClue,
        LogOfClaim,
        WorkFlowApprovalConfig,
        UserGroup,
        ProdOfCouponType,
        ProdOfVolume,
        LogOfPricingRequest,
        ALL,
        Member,
    }

    /// <summary>
    /// Mail = 3 is followed by Activity = 5, so 4 is unnamed. AppointmentSMS through InstanceClaim
    /// follow Quote = 17 and take 18 to 24.
    /// </summary>
    public enum ContentTemplateType
    {
        General = 0,
        BBS = 1,
        Task = 2,
        Mail = 3,
        Activity = 5,
        Fee = 6,
        Schedule = 7,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        Customer = 8,
        Contact = 9,
        Document = 10,
        MessageBoard = 11,
        SupportCase = 12,
        Contract = 13,
        ServiceContract = 14,
        KnowledgeDocument = 15,
        Other = 16,
        Quote = 17,
        AppointmentSMS,
        Fax,
        SendEmail,
        TaskSMS,
        SMS,
        EMailMarketing,
        InstanceClaim,
    }

    /// <summary>
    /// Null = 0 is the default value. NextAuditor and ApprovalPerson follow NotifyPerson = 7 and
    /// become 8 and 9.
    /// </summary>
    public enum CrmBizEmployeeType
    {
        Null = 0,
        Auditor = 1,
        Signer = 2,
        SalesTaskAssist = 3,
        CopyTo = 4,
        Executor = 5,
        ServiceAssist = 6,
        NotifyPerson = 7,
        NextAuditor,
        ApprovalPerson,
    }

    /// <summary>
    /// Members are declared out of numeric order. The core list runs -1 to 94, then a 1001–1008
    /// block and Custorm = 10000 appear, and 95–169 resume the core list. The 10001-and-up range is
    /// filled in several runs, some of them unvalued, so check a computed value against later
    /// explicit ones before inserting a member.
    /// </summary>
    public enum CrmBizObjectType
    {
        /// <summary>
        /// None is -1, so default(CrmBizObjectType) is 0, which is Fee, not None. An unset field
        /// therefore reads as Fee.
        /// </summary>
        None = -1,
        Fee = 0,
        Price = 1,
        Contract = 2,
        ContractExec = 3,
        Activity = 4,
        ActivityRecord = 5,
        Interunit = 6,
        Commodity = 7,
        Project = 8,
        Employee = 9,
        Service = 10,
        Form = 11,
        Linkman = 12,
        SalesTask = 13,
        SalesRegister = 14,
        Schedule = 15,
        MyTask = 16,
        AllCanReport = 17,
        KPI = 18,
        Bbs = 19,
        Annex = 20,
        Notepaper = 21,
        SMS = 22,
        Email = 23,
        OutEmail = 24,
        Erp = 25,
        CallLog = 26,
        Remind = 27,
        Demand = 28,
        Evolve = 29,
        Corrival = 30,
        SWOTAnalyze = 31,
        WorkExperience = 32,
        ReturnedMoneyLog = 33,
        Common = 34,
        HeadPicture = 35,
        ProductPicture = 36,
        ContactPicture = 37,
        ServiceProcess = 38,
        FeeRecord = 39,
        SaleTaskRecord = 40,
        ImMsg = 41,
        CoOutEmail = 42,
        Meet = 43,
        MeetRoom = 44,
        MeetRoomReserveRecord = 45,
        OfficeProductStorageInBill = 46,
        OfficeProductStorageOutBill = 47,
        Car = 48,
        CarUseApplyBill = 49,
        CarMaintainBill = 50,
        CarYearDetectionRecord = 51,
        CarMaintainRecord = 52,
        CarUseRecord = 53,
        CarReserveRecord = 54,
        CustomerActivity = 55,
        ScheduleResult = 56,
        EditorTemplate = 57,
        DigitalWeekTask = 58,
        ContractType = 59,
        Requirement = 60,
        ProductProject = 61,
        Inspect = 62,
        Inspected = 63,
        EventTask = 64,
        ServiceRequest = 65,
        WorkLeave = 66,
        Post = 67,
        SalesTarget = 68,
        SalesTargetAdjust = 69,
        Ordering = 70,
        ReturnGoods = 71,
        Platform = 72,
        GatherSalesRegiter = 73,
        Recording = 74,
        Budget = 75,
        BudgetAdjust = 76,
        SignIn = 77,
        TaskSummary = 78,
        V3SalesOrder = 79,
        GatherContract = 80,
        Gather = 81,
        WorkOut = 82,
        WorkErrand = 83,
        WorkTrace = 84,
        AttenNote = 85,
        Communicate = 86,
        CommunicateProgress = 87,
        InterunitProduct = 88,
        ServiceFee = 89,
        ExpireFee = 90,
        ServiceRequestProgress = 91,
        ErpStock = 92,
        Attendance = 93,
        SalaryBill = 94,
        /// <summary>
        /// The 1001–1008 block sits between the two core runs. FeeWriteOff = 95 below resumes
        /// directly after SalaryBill = 94.
        /// </summary>
        InterunitAlertMsg = 1001,
        InterunitAlertTotalSubordinateMsg = 1002,
        SalesTaskExceedAlertMsg = 1003,
        SalesTaskExceedAlertSubordinateMsg = 1004,
        AttendanceSignInAlertMsg = 1005,
        AttendanceSignOutAlertMsg = 1006,
        ServiceFeeWarningToCustomer = 1007,
        ServiceFeeWarningToCustomerManager = 1008,
        /// <summary>
        /// Custorm (10000) and Custom (139) are different members. 语音 = 10001 starts the high block
        /// right after Custorm.
        /// </summary>
        Custorm = 10000,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        FeeWriteOff = 95,
        CoFlow = 96,
        CustomerPicture = 97,
        ClPicture = 98,
        Promotion = 99,
        /// <summary>
        /// Several names here differ only in case or prefix from other members with different
        /// values, such as Customer 100, CRM_CUSTOMER 150 and 客户 10286, or Order 131 and ORDER
        /// 10115. A name-based lookup must use the exact spelling.
        /// </summary>
        Customer = 100,
        Sales = 101,
        Partner = 102,
        BbsPost = 103,
        WF_WorkFlowInstance = 104,
        BbsTopic = 105,
        Bulletion = 106,
        CommodityClass = 107,
        任务评估 = 108,
        Company = 109,
        ContractExecuteRecord = 110,
        Cases = 111,
        Leads = 112,
        Opportunity = 113,
        TABLE_DEFINE = 114,
        DOC_TEMPLET = 115,
        Topic = 116,
        HR_EE_Employee = 117,
        FeeManage = 118,
        SGL_InsideMail = 119,
        Account = 120,
        费用 = 121,
        FormInfo = 122,
        ActivityTask = 123,
        OpptyTask = 124,
        ContactMethod = 125,
        Notepad = 126,
        EmployeePhoto = 127,
        OutSideMail = 128,
        Product = 129,
        单团体 = 130,
        Order = 131,
        CRM_INTERUNIT = 132,
        CRM_LINKMAN = 133,
        CRM_CHANCE = 134,
        CRM_TASK = 135,
        CoOutsideMail = 136,
        Services = 137,
        BusinessCommunication = 138,
        Custom = 139,
        Task = 140,
        Action = 141,
        CRM_CONTRACT = 142,
        CRM_INVOICE = 143,
        CRM_COLLECTION = 144,
        CRM_PROCEEDS = 145,
        CRM_COMPANY = 146,
        CRM_SALECHANCE = 147,
        CRM_SALETASK = 148,
        CRM_CONTRACTORDER = 149,
        CRM_CUSTOMER = 150,
        CRM_CONTACTS = 151,
        CRM_CUSTOMERSERVICE = 152,
        CRM_CUSTOMERACTIVITYDAY = 153,
        商机产品 = 154,
        合同产品 = 155,
        CrmEmployee = 156,
        Products = 157,
        SaleTask = 158,
        SaleRegister = 159,
        TailorServiceManage = 160,
        ProvidePrice = 161,
        ContractManage = 162,
        EmployeeManage = 163,
        MailCo = 164,
        CrmSalesRegister = 165,
        SalesForecast = 166,
        Presales = 167,
        CustomerOrder = 168,
        DeliverNotice = 169,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        语音 = 10001,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        CarUseApply = 10002,
        CarMaintain = 10003,
        WorkFlow = 10004,
        TempWorkLeave = 10005,
        WorkTravel = 10006,
        Expend = 10007,
        /// <summary>
        /// BBS (10008), Bbs (19), BbsTopic (105) and BBSTopic (10020) are four distinct values, so
        /// case-insensitive parsing of "bbs" or "bbstopic" could yield either spelling.
        /// </summary>
        BBS = 10008,
        StorageInBill = 10009,
        StorageOutBill = 10010,
        SchedulePlan = 10011,
        SCHEME = 10012,
        标书类型_服务需求书 = 10013,
        标书类型_技术需求书 = 10014,
        标书类型_投标邀请书 = 10015,
        USER = 10016,
        COMMODITY = 10017,
        EMPLOYEE = 10018,
        SALETASKRECORD = 10019,
        BBSTopic = 10020,
        SALETASK = 10021,
        CRM_CUSTOMREPORT = 10022,
        CrmCalenda = 10023,
        CrmMemo = 10024,
        CrmCustomerBasic = 10025,
        ServiceCase = 10026,
        InterUnit = 10027,
        ServiceManage = 10028,
        PublicForm = 10029,
        客户主分类 = 10030,
        跟单主分类 = 10031,
        服务主分类 = 10032,
        部门 = 10033,
        WorksLeave = 10034,
        Clue = 10035,
        Client = 10036,
        ClueDeal = 10037,
        Chance = 10038,
        Competitors = 10039,
        ReturnGoodsType = 10040,
        Contact = 10041,
        MarketActivity = 10042,
        Mobile = 10043,
        Contacts = 10044,
        BidBasic = 10045,
        Applicant = 10046,
        Connectioner = 10047,
        CrmBizObject_Interunit = 10048,
        CrmBizObject_MyTask = 10049,
        CrmBizObject_LinkMan = 10050,
        CrmBizObject_SalesTask = 10051,
        CrmBizObject_SalesRegister = 10052,
        CrmBizObject_Service = 10053,
        CrmBizObject_Activity = 10054,
        CrmBizObject_Fee = 10055,
        CrmBizObject_Price = 10056,
        CrmBizObject_Contract = 10057,
        CrmBizObject_Employee = 10058,
        CrmBizObject_Commodity = 10059,
        Supplier = 10060,
        Contacter = 10061,
        ContacterTemporary = 10062,
        ProductService = 10063,
        Competitor = 10064,
        Note = 10065,
        PaymentContract = 10066,
        Sale = 10067,
        SaleLog = 10068,
        XchangeApply = 10069,
        Article = 10070,
        CoGather = 10071,
        Message = 10072,
        客户扩展 = 10073,
        产品 = 10074,
        ERPGroup = 10075,
        Accompany = 10076,
        Reference = 10077,
        GeneralOperationRecord = 10078,
        Plan = 10079,
        JYCodeGroup = 10080,
        YZCodeGroup = 10081,
        ErpAccount = 10082,
        ProductModules = 10083,
        ConstructionCompany = 10084,
        Reminder = 10085,
        Community = 10086,
        ToDoTask = 10087,
        Schedules = 10088,
        LinkMan = 10089,
        SalesChance = 10090,
        // 以下名称供 091 的流水号规则使用（在上面的成员之后编号）
        SysAllGiftDmd = 10091,
        // 以下名称供 PubBusiness（081/143/144）使用（在上面的成员之后编号）
        ActivityProgress = 10092,
        ServiceRecord = 10093,
        ContractRecord = 10094,
        SalesSchedule = 10095,
        SalesTaskTrack = 10096,
        MySales_MyTaskProgress = 10097,
        MySales_MyTaskSummary = 10098,
        WorkFlowNode = 10099,
        BBSModuleType = 10100,
        CoMail = 10101,
        OutMail = 10102,
        OutCoMail = 10103,
        // 以下名称供 015/056/059/098/107/111/117 使用（按成员名存库，在上面的成员之后编号）
        BBSCategory = 10104,
        CoOpportunity = 10105,
        MailMoudle = 10106,
        MktSaleClue = 10107,
        PubSetting = 10108,
        Editor = 10109,
        Log_Authority = 10110,
        Weblead = 10111,
        BID = 10112,
        DELIVERY = 10113,
        INVOICE = 10114,
        ORDER = 10115,
        SERVICE = 10116,
        CrmConstantObj = 10117,
        后台个性化设置 = 10118,
        CUSTOM_REPORT_AUTHORIZATION = 10119,
        BUDGET = 10120,
        BUDGETADJUST = 10121,
        PAYBACK = 10122,
        PluginErrand = 10123,
        PluginOverWork = 10124,
        PluginWorkLeave = 10125,
        ProjectPrice = 10126,
        RETURNVISIT = 10127,
        SALETARGET = 10128,
        SALETARGETADJUST = 10129,
        AccountsReceivableForm = 10130,
        PaymentExpensesForm = 10131,
        WorkPlanApply = 10132,
        Campaign = 10133,
        CoSetting = 10134,
        Quote = 10135,
        // 以下名称供 004/072（全文索引）使用，按成员名存入全文索引表（不用别名，以免改变上面成员的名称）
        SaleTast = 10136,
        TodoList = 10137,
        Cost = 10138,
        Cquote = 10139,
        CarUse = 10140,
        UsingCarApplication = 10141,
        OfficeIn = 10142,
        OfficeStorageIn = 10143,
        OfficeOut = 10144,
        OfficeStorageOut = 10145,
        // 以下名称供 057（我的任务）使用，按成员名存入数据库
        RoutineWork = 10146,
        TaskAssess = 10147,
        TaskScheme = 10148,
        MyAppraisalGroup = 10149,
        // 以下名称供 096（跟单阶段设置）使用，按成员名存入日志
        CoSalesTaskLevel = 10150,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号），按成员名存库
        System = 10151,
        ActionLog = 10152,
        InterunitBack = 10153,
        InterSaleRecord = 10154,
        Count = 10155,
        // 以下名称供 026 的工作流使用（自定义的新对象表单）
        NewObject = 10156,
        EmailInbox = 10186,
        Lead = 10187,
        SvrAsset = 10188,
        SvrPlan = 10189,
        Enterprise = 10190,
        Standard = 10191,
        CRManage = 10192,
        RMManage = 10193,
        PartnerCustomer = 10194,
        SalesOrder = 10195,
        Quotation = 10196,
        CompanyNews = 10197,
        Exchange = 10198,
        OA_Meeting = 10199,
        OA_MeetRoom = 10200,
        CarLicenseCheck = 10201,
        CarAMRecord = 10202,
        CarReserve = 10203,
        Document = 10204,
        CoAttachment = 10205,
        ExchangeLog = 10206,
        CustomerCare = 10207,
        SaleOpp = 10208,
        DealUpdateLog = 10209,
        // 以下名称供 094 的登录流程使用（登录日志的对象）
        Login = 10157,
        // 以下名称供 110 的字典管理与 062 的 UtilityManager 使用（按成员名存库，在上面的成员之后编号）
        Setting_Schedule = 10158,
        Service_Manage = 10159,
        Provide_Price = 10160,
        Setting_System = 10161,
        Tender = 10162,
        // 以下名称供 107 的关联对象（AssociatedObjectManager：创建菜单、精简版与企业圈隐藏的对象）使用（按成员名存库，在上面的成员之后编号）
        ServicePorfolio = 10163,
        dictionary_object_quotationdetail = 10164,
        dictionary_object_productcategorylog = 10165,
        dictionary_object_productcategorychangeorder = 10166,
        dictionary_object_productcategoryaddlogs = 10167,
        dictionary_object_productcategoryeditlogs = 10168,
        dictionary_object_productcategorydeletelogs = 10169,
        dictionary_object_productcategory = 10170,
        dictionary_object_productcategoryprice = 10171,
        dictionary_object_agentbuyproduct = 10172,
        dictionary_object_agentbuyproductdetail = 10173,
        dictionary_object_customerbuyproduct = 10174,
        dictionary_object_customerbuyproductdetail = 10175,
        dictionary_object_quotation = 10176,
        dictionary_object_agent = 10177,
        dictionary_object_agentlinkman = 10178,
        dictionary_object_customer = 10179,
        dictionary_object_product = 10180,
        dictionary_object_campaign = 10181,
        dictionary_object_linkman = 10182,
        dictionary_object_serviceportfolio = 10183,
        dictionary_object_interactioncomsultation = 10184,
        dictionary_object_companyrevenue = 10185,
        /// <summary>
        /// BaseProductKnowledge through ContactInfo take 10269–10314. Integral then drops back to
        /// 10210, and the run up to SaleVisit fills 10210–10244, with Approve holding 10244;
        /// 10245–10253 carry no name.
        /// </summary>
        BaseProductKnowledge = 10269,
        SalesTaskSWOTAnalyze = 10270,
        SalesTaskDemand = 10271,
        User = 10272,
        EnumType = 10273,
        办公用品入库单 = 10274,
        办公用品出库单 = 10275,
        用车单 = 10276,
        车辆维修记录 = 10277,
        CoInterunit = 10278,
        CoProduct = 10279,
        Fimexpense = 10280,
        ContractSale = 10281,
        CustomerSchedule = 10282,
        流程实例操作 = 10283,
        文档 = 10284,
        项目 = 10285,
        客户 = 10286,
        订单 = 10287,
        线索 = 10288,
        采购单 = 10289,
        供应商 = 10290,
        联系人 = 10291,
        支出单 = 10292,
        合同 = 10293,
        机会 = 10294,
        发票 = 10295,
        BusinessFollowUp = 10296,
        SysReservation = 10297,
        Customer_Record = 10298,
        InterunitNotices = 10299,
        Bulletins = 10300,
        WorkLog = 10301,
        Commodity32 = 10302,
        JobRequest = 10303,
        Receivables = 10304,
        ServiceTask = 10305,
        Expert = 10306,
        EmailBox = 10307,
        AboutUs = 10308,
        AchievementAssignment = 10309,
        EntityConf = 10310,
        History = 10311,
        CoLinkMan = 10312,
        INTERUNITEMPLOYEE = 10313,
        ContactInfo = 10314,
        Integral = 10210,
        FlowLaunch = 10211,
        ActBudget = 10212,
        Task_Visit_Schedule = 10213,
        Task_Self = 10214,
        ActQuote = 10215,
        Act = 10216,
        ServiceSchedule = 10217,
        SalesPlan = 10218,
        ICLink = 10219,
        SalesOpportunity = 10220,
        /// <summary>
        /// Approve is given 10244 out of line between SalesOpportunity (10220) and CarBooking
        /// (10221). The CarBooking run ends at SaleVisit = 10243, just below it.
        /// </summary>
        Approve = 10244,
        CarBooking = 10221,
        CommodityStock = 10222,
        ContractInfo = 10223,
        ContractProgressRecord = 10224,
        CrmSchedule = 10225,
        DM_Holidays = 10226,
        EmployeeFee = 10227,
        FeeItem = 10228,
        FlowSchedule = 10229,
        GatherPlan = 10230,
        GatherRecord = 10231,
        InterunitCircle = 10232,
        Leave = 10233,
        MyFee = 10234,
        News = 10235,
        NewsAndArticle = 10236,
        OAMeet = 10237,
        OA_OfficeProducStorageOutBill = 10238,
        OA_OfficeProductStorageInBill = 10239,
        ObjectRemind = 10240,
        OfficeProductStorageBill = 10241,
        RelCompany = 10242,
        SaleVisit = 10243,
        /// <summary>
        /// SalesRegisterInfo = 10254 starts an unvalued run: ScheduleTask is 10255 and
        /// ContractHandBack ends at 10268, one below BaseProductKnowledge = 10269. One more member
        /// in this run would take 10269 and share that value.
        /// </summary>
        SalesRegisterInfo = 10254,
        ScheduleTask,
        ServiceFlow,
        ServiceInfo,
        ServiceLaborCost,
        ServiceReplier,
        VisitApprove,
        论坛,
        费用管理,
        首页,
        SupplierScore,
        ProgressRecord,
        TargetPlanValue,
        CRM_SALETASK_PROCESSNOTE,
        ContractHandBack,
        /// <summary>
        /// UserImAccessory = 10330 is declared before the 10315–10329 run. The members after it
        /// fill 10331–10341 out of order, and 10333 is not used.
        /// </summary>
        UserImAccessory = 10330,
        ServiceInfoVisit = 10315,
        ServiceInfoDetail = 10316,
        LinkManOpportunityChance = 10317,
        SaleDetails = 10318,
        SaleTaskExt = 10319,
        SalesLogExt = 10320,
        TasksFrom = 10321,
        OfficeProductsEntity = 10322,
        OpportunityNew = 10323,
        GatheringObject = 10324,
        FinanceRecord = 10325,
        SalesTargetAssignment = 10326,
        SalesTargetAssignmentAdjust = 10327,
        PriceDetail = 10328,
        BudgetAdjustRecord = 10329,
        COINTERUNITCONTACT = 10332,
        DbModule = 10339,
        SysUser  = 10336,
        ObjectRemindMessage  = 10337,
        生产任务  = 10338,
        ResouInterunit = 10334,
        ResouLinkman = 10335,
        InterunitTopic = 10331,
        Calendar = 10340,
        vcal = 10341,
        /// <summary>
        /// SalesTaskProcessNote follows vcal = 10341, so this unvalued run takes 10342 through
        /// PayMoney = 10360, and StandardWorkFlow is 10361. It is a separate value from
        /// CRM_SALETASK_PROCESSNOTE (10267).
        /// </summary>
        SalesTaskProcessNote,
        FeeBasyBusiness,
        ApprovalAdmin,
        Unknown,
        TaskPlan,
        Group,
        HiddenDanger,
        ContractOrder,
        Sku,
        SP,
        OfficalDocument,
        Oadaybook,
        MyTaskSummary,
        WorkPlan,
        PaymentClaim,
        CallBackPhoneSchedule,
        Timesheet,
        GetMoney,
        PayMoney,
        // 以下名称供 058 的微信离线消息发送使用（crm_WeiXinMessage 的 ObjectType，按成员名存库）
        StandardWorkFlow,
    }

    /// <summary>
    /// Queue = 0 is the default value.
    /// </summary>
    public enum CrmMsgReceiveMethod
    {
        Queue = 0,
        Signal = 1,
        // 以下名称供 PubBusiness（048）使用：SignalR 集线器推送，即上面的 Signal
    }

    /// <summary>
    /// Starts at 1 with no zero member, so default(CustomReportFieldType) has no name.
    /// </summary>
    public enum CustomReportFieldType
    {
        FormCandidateField = 1,
        SelectedField = 2,
        RowField = 3,
        ReportCandidateField = 4,
        ColStatsField = 5,
        ColdistributionField = 6,
        FormJoinField = 7,
    }

    /// <summary>
    /// All = -1 sits below WaitingAudit, Audit and Veto (0–2). No and Yes follow Veto and take 3
    /// and 4.
    /// </summary>
    public enum CustomerAuditStatus
    {
        All = -1,
        WaitingAudit = 0,
        Audit = 1,
        Veto = 2,
        No,
        Yes,
    }

    /// <summary>
    /// Values run 0–20 without gaps, and Detail = 0 is the default.
    /// </summary>
    public enum CustomerCoObjectType
    {
        Detail = 0,
        Contact = 1,
        Sales = 2,
        SaleTask = 3,
        Fee = 4,
        Activity = 5,
        Services = 6,
        Schedule = 7,
        Customer = 8,
        Contract = 9,
        ShortMessage = 10,
        Mail = 11,
        Price = 12,
        Annex = 13,
        Note = 14,
        Article = 15,
        Task = 16,
        Exchange = 17,
        Telephone = 18,
        WorkFlow = 19,
        Form = 20,
    }

    [Serializable]
    public enum CustomerQuickQueryType
    {
        NoContact = 0,
        Contact = 1,
        NoChange = 2,
        Change = 3,
        Add = 4,
    }

    /// <summary>
    /// The first seven names are lower case. Phone = 7 is a separate member from mobilephone (1)
    /// and telephone (2).
    /// </summary>
    public enum DataFormatType
    {
        number = 0,
        mobilephone = 1,
        telephone = 2,
        url = 3,
        postcode = 4,
        email = 5,
        date = 6,
        Phone = 7,
    }

    public enum DaySummaryCreateTimeCheckType
    {
        Today = 0,
        AfterDay = 1,
    }

    public enum DynamicEnumIDFieldDataType
    {
        AutoIncreaseID = 0,
        StringTypeID = 1,

        // Other names the callers use for the same two kinds of ID column.
    }

    /// <summary>
    /// OutEmployee, Cominterunit and InterunitEmployee follow Pub = 3 and take 4, 5 and 6.
    /// </summary>
    public enum EmployeeObjectStyle
    {
        Employee = 0,
        Linkman = 1,
        // 以下名称供 059 的用户管理使用（按成员名传入）
        GeneralEmployee = 2,
        // 以下名称供 094 的登录流程使用：只能从报名中心（LoginStyle.EnrolmentCenter）登录的公共账户
        Pub = 3,
        OutEmployee,
        Cominterunit,
        InterunitEmployee,
    }

    /// <summary>
    /// Starts at 1, so 0 is unnamed, and InterunitCommunity = 3 continues the sequence.
    /// </summary>
    public enum EvaluateType
    {
        Praise = 1,
        Poor = 2,
        InterunitCommunity = 3,
    }

    public enum ExcelFormatType
    {
        Format1 = 0,
        Format2 = 1,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        带单位 = 2,
        不带单位 = 3,
    }

    public enum ExchangeStateType
    {
        Complete = 1,
        UnComplete = 2,
    }

    /// <summary>
    /// Normal, Last, SchedulCooperation, All and ScheduleManage follow MailMoudle_ShowMode = 7 and
    /// take 8 to 12.
    /// </summary>
    public enum FavoriteDataType
    {
        Receiver = 0,
        Auditor = 1,
        Signer = 2,
        ToSchedule = 3,
        Exector = 4,
        // 以下名称供 056 的用户体验设置使用（在上面的成员之后编号）
        Remark = 5,
        WORKFLOW = 6,
        MailMoudle_ShowMode = 7,
        Normal,
        Last,
        SchedulCooperation,
        All,
        ScheduleManage,
    }

    /// <summary>
    /// Values 0–20 are contiguous. CompanyBulletinsite, EmailTemplate and WebSite follow
    /// RepositoryInfo = 20 and take 21 to 23.
    /// </summary>
    public enum FavoriteType
    {
        Interunit = 0,
        Commodity = 1,
        Employee = 2,
        Linkman = 3,
        Bbs = 4,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Bulletion = 5,
        Custom = 6,
        Colead = 7,
        Lead = 8,
        Task = 9,
        Project = 10,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        Account = 11,
        Opportunity = 12,
        Activity = 13,
        Contact = 14,
        Document = 15,
        KnowledgeCenter = 16,
        OutAPI = 17,
        /// <summary>
        /// product (18) is lower case, so Enum.ToString gives "product".
        /// </summary>
        product = 18,
        supplierProduct = 19,
        RepositoryInfo = 20,
        CompanyBulletinsite,
        EmailTemplate,
        WebSite,
    }

    /// <summary>
    /// Detail through SingleItem follow 规范 = 2 and take 3 to 8; for example, 通过模板填写 is 7.
    /// </summary>
    public enum FeeInputFormat
    {
        SingleLine = 0,
        MultiLine = 1,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        规范 = 2,
        Detail,
        Form,
        Hand,
        费用明细,
        通过模板填写,
        SingleItem,
    }

    /// <summary>
    /// Starts at 1, so default(FeeTargetType) is 0, which matches neither member. FeeYszt below has
    /// the same layout.
    /// </summary>
    public enum FeeTargetType
    {
        MonthTarget = 1,
        QuarterTarget = 2,
    }

    public enum FeeYszt
    {
        DepartmentTarget = 1,
        EmployeeTarget = 2,
    }

    public enum FestivalType
    {
        Spring = 0,
        DragonBoat = 1,
        MiddleAutumn = 2,
    }

    /// <summary>
    /// Values 0–18 are contiguous. Several names describe overlapping kinds as separate values,
    /// such as Number (1), Int (6), Decimal (11), Integer (16) and Float (18), or DateTime (2),
    /// Date (7), DateOrDateTime (12) and DateAndTime (14).
    /// </summary>
    public enum FieldAbstractDataType
    {
        String = 0,
        Number = 1,
        DateTime = 2,
        EnumableSingle = 3,
        EnumableMulti = 4,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Type = 5,
        Int = 6,
        Date = 7,
        File = 8,
        PlainText = 9,
        Bit = 10,
        Decimal = 11,
        DateOrDateTime = 12,
        Enum = 13,
        DateAndTime = 14,
        Status = 15,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        Integer = 16,
        AllType = 17,
        Float = 18,
    }

    /// <summary>
    /// Flags enum in which bits 0 to 29 are each used by exactly one member, and All = 3 is
    /// SystemField | ExtendField. With [Flags], Enum.ToString of 3 returns "All" rather than the
    /// two names.
    /// </summary>
    [Flags]
    public enum FieldTemplateFieldType
    {
        SystemField = 1,
        ExtendField = 2,
        /// <summary>
        /// All covers only SystemField and ExtendField, so value.HasFlag(All) is true only when
        /// bits 0 and 1 are both set, whatever later bits are present.
        /// </summary>
        All = 3,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        SysField = 4,
        ExpandField = 8,
        TextBox = 16,
        ExportFiled = 32,
        View = 64,
        Common = 128,
        BaseField = 256,
        DynamicField = 512,
        自定义的 = 1024,
        Standard = 2048,
        Field = 4096,
        System = 8192,
        List = 16384,
        Normal = 32768,
        FORM = 65536,
        FormFields = 131072,
        FieldTemplateField = 262144,
        WorkTitleInfo = 524288,
        // 117 的工资单导入：金额字段
        Money  = 4194304,
        FirstClassField  = 8388608,
        MasterField  = 16777216,
        /// <summary>
        /// Detail (2^20) and FormMgrField (2^21) are declared after higher bits. Their values are
        /// still unique, so declaration order does not affect flag tests.
        /// </summary>
        Detail = 1048576,
        Cobject  = 33554432,
        Main  = 67108864,
        DataBaseField  = 134217728,
        FormMgrField = 2097152,
        Info = 268435456,
        SearchResult = 536870912,
    }

    /// <summary>
    /// BillDetail through ListColumn follow EditField = 2 and take 3 to 12.
    /// </summary>
    public enum FieldTemplateKeyType
    {
        TagObjectName = 0,
        CoTableField = 1,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        EditField = 2,
        BillDetail,
        CommodityDetail,
        MobileTemplate,
        NameZh,
        Logic,
        Key1Fields,
        Reservation,
        NAME,
        DetailField,
        ListColumn,
    }

    /// <summary>
    /// Explicit values skip 6, 10, 12–14 and 18–20. The unvalued members from List onward follow
    /// DetailEdit = 27 and take 28 up to Process = 57.
    /// </summary>
    public enum FieldTemplateUsedType
    {
        ListUiUsed = 0,
        ManageUiUsed = 1,
        DetailsUiUsed = 2,
        NewOrEditUiUsed = 3,
        Print = 4,
        ManageUiUsedWithDetails = 5,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Form = 7,
        Export = 8,
        RelateExtractive = 9,
        ExportedTemplate = 11,
        SummaryQuery = 15,
        ColumnDisplay = 16,
        FormFields = 17,
        Default = 21,
        MainData = 22,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        UpdatePropertyCustomSetting = 23,
        Layout = 24,
        DataFilter = 25,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        Member = 26,
        // 117 的工资单导入：明细编辑
        DetailEdit = 27,
        List,
        GridView,
        TelephonyList,
        Biz,
        Product,
        Custom,
        UsedList,
        Configurable,
        AppForm,
        FormTemplate,
        Mobile,
        WorkLeave,
        TypeTemplate,
        ForMipShow,
        System,
        Template,
        Basic,
        ModulePage,
        Detail,
        Sale,
        Bill,
        AddEdit,
        Schedule,
        Use,
        Master,
        Query,
        MainTemplate,
        Aimed,
        DetailRecordPreview,
        Process,
    }

    /// <summary>
    /// Value0–Value2 are explicit 0–2. GetValueNow through ObjectProperty take 3 to 10, so None is
    /// 4 and Null is 5, not 0.
    /// </summary>
    public enum FieldValueFlag
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        GetValueNow,
        None,
        Null,
        数据字段值,
        IsSchedule,
        Default,
        Calcute,
        ObjectProperty,
    }

    public enum FirstBuildFullIndexState
    {
        NotBuild = 0,
        Building = 1,
        BuildCompleted = 2,
        // 以下名称供 PubBusiness.FullSearch（081）使用
    }

    /// <summary>
    /// CC = 4 follows Check = 2, leaving 3 unnamed. The unvalued members from APPROVE take 6 to 22,
    /// and pairs such as APPROVE (6) and Approve (10), AUDIT (7) and Audit (11), and CO (12) and Co
    /// (18) differ only in case.
    /// </summary>
    public enum FlowCoEmployeeType
    {
        Principal = 0,
        Sign = 1,
        Check = 2,
        CC = 4,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Read = 5,
        // 以下名称供 107 的流程协同人使用：审核人即审核，签收人即签收
        APPROVE,
        AUDIT,
        Agree,
        Allow,
        Approve,
        Audit,
        CO,
        Checking,
        CoEmployee,
        CoSignList,
        CooperativList,
        Signning,
        Co,
        会签,
        签报,
        Signatary,
        Assistor,
    }

    /// <summary>
    /// Values are distinct powers of two from 1 to 8, without [Flags]. Combining them with | yields
    /// values such as 5, which Enum.ToString prints as a number.
    /// </summary>
    public enum FlowSign
    {
        Revocation = 1,
        Veto = 2,
        Agree = 4,
        AllAgree = 8,
    }

    /// <summary>
    /// Begin = 0 is the default value, and None is 16, not 0. Draft to FLOW_NOTSTART are explicit
    /// 10–14, and IsFail to Unaudit take 15–21. Enum.GetValues lists Veto, TimeOutStop and Stop
    /// last because it sorts by unsigned magnitude.
    /// </summary>
    public enum FlowStatusType
    {
        Begin = 0,
        Handling = 1,
        End = 2,
        Veto = -1,
        TimeOutStop = -2,
        Stop = -3,
        Draft = 10,
        EnforceEnd = 11,
        FLOW_DENNY = 12,
        FLOW_DISMISS = 13,
        FLOW_NOTSTART = 14,
        IsFail,
        None,
        NotStart,
        Recall,
        Reject,
        Success,
        Unaudit,
    }

    /// <summary>
    /// 5, 6 and 10 carry no name. MyTask, Normal, WorkFlow and 费用单 follow Receive = 11 and take 12
    /// to 15.
    /// </summary>
    public enum FlowType
    {
        Myself = 0,
        Check = 1,
        Sign = 2,
        Myall = 3,
        Deleted = 4,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        NeedReceive = 7,
        All = 8,
        Other = 9,
        Receive = 11,
        MyTask,
        Normal,
        WorkFlow,
        费用单,
    }

    /// <summary>
    /// Starts at 1, so 0 is unnamed.
    /// </summary>
    public enum FlowUseType
    {
        Signatary = 1,
        Receiver = 2,
        // 111 的论坛栏目执行人(CRM_BbsColumnCoEmployee.Style 存成员名)
        Excutor = 3,
    }

    /// <summary>
    /// Values 0–28 are explicit and contiguous, and ActyInfo through Query take 29 to 52, so Page =
    /// 53 continues without a gap. One more unvalued member before Page would push Query to 53 and
    /// share Page's value.
    /// </summary>
    public enum FormDataType
    {
        Report = 0,
        BBS = 1,
        TaskSummery = 2,
        TaskContent = 3,
        Interunit = 4,
        Activity = 5,
        Fee = 6,
        TaskTemplete = 7,
        Service = 8,
        SalesTask = 9,
        MyTask = 10,
        Contract = 11,
        WorkLeave = 12,
        Ordering = 13,
        ReturnGoods = 14,
        Price = 15,
        ScheduleContent = 16,
        SalesTaskRecord = 17,
        LinkMan = 18,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        LumpSumData = 19,
        Bulletion = 20,
        Grid = 21,
        Task = 22,
        我的目标 = 23,
        目标批注 = 24,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        UpdateCoObjectTask = 25,
        UpdateCoObjectActivity = 26,
        UpdateCoObjectFee = 27,
        UpdateCoObjectApproval = 28,
        ActyInfo,
        DetailData,
        DetailPage,
        Master,
        OAFeeUsedAndOAFeeChanged,
        Summary,
        TYPE_DAILY,
        Target,
        WorkFlow,
        UserForm,
        AccountForm,
        LeadForm,
        ActionForm,
        ContactForm,
        OpportunityForm,
        Flow,
        Object,
        NormalData,
        Recontact,
        CoInterunit,
        Header,
        Detail,
        DisplayDetail,
        Query,
        // 以下名称供 150 的 CommonController.CoFormDetail 使用（其余表单类型的页面）
        Page = 53,
    }

    /// <summary>
    /// Flags enum where Normal = 0 is the empty set and every other member is a single bit from 1
    /// to 1024. Because Normal is 0, value.HasFlag(Normal) is true for any value.
    /// </summary>
    [Flags]
    public enum FormFieldFlagType
    {
        Normal = 0,
        CantModifyEnable = 1,
        CantShowInList = 2,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        RequiredField = 4,
        DynamicField = 8,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        System = 16,
        Hidden = 32,
        IsMainField = 64,
        Mobile = 128,
        TempType = 256,
        系统默认描述 = 512,
        DropDownCascade = 1024,
    }

    /// <summary>
    /// Starts at 1. DateWithTimeTextbox = 81 is declared before DatetimeTextbox = 8 and sits
    /// outside the 1–13 run. Values 14–19, 22–29, 47–49, 55–80 and 82–99 carry no name.
    /// </summary>
    public enum FormFieldShowType
    {
        ShortTextbox = 1,
        LongTextbox = 2,
        DropDownList = 3,
        Radiobox = 4,
        Checkbox = 5,
        TimeBox = 6,
        NumberTextbox = 7,
        DateWithTimeTextbox = 81,
        DatetimeTextbox = 8,
        CustomerSelectBox = 9,
        EmployeeSelectBox = 10,
        ProductSelectBox = 11,
        InterunitTemplateImgInput = 12,
        TreeSelectBox = 13,
        ContactSelectBox = 20,
        DepartmentSelectBox = 21,
        RemarkTextbox = 30,
        SmallText = 31,
        CurrentUser = 32,
        MobildPhone = 33,
        PictureSelectBox = 34,
        MyTaskSelectBox = 35,
        ScheduleSelectBox = 36,
        SalesTaskSelectBox = 37,
        SalesRegisterSelectBox = 38,
        ActivitySelectBox = 39,
        FeeSelectBox = 40,
        ContractSelectBox = 41,
        PriceSelectBox = 42,
        ServiceSelectBox = 43,
        WorkFlowSelectBox = 44,
        Email = 45,
        Password = 46,
        FieldType_InterunitList = 50,
        FieldType_LinkManList = 51,
        EmployeeCoBox = 52,
        FieldType_DepartmentList = 53,
        FieldType_ProductList = 54,
        FieldType_SumField = 100,
        FieldType_LabelField = 101,
        FieldType_StaticImage = 102,
        FieldType_LinkField = 103,
        FieldType_ChineseField = 104,
        FieldType_InfoDisplayArea = 105,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Span = 106,
        Content = 107,
        Content2 = 108,
        File = 109,
        Input = 110,
        DateInput = 111,
        Select2 = 112,
        Upload = 113,
        Text = 114,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        TextComboDataDictionary = 115,
        TextRadioButton = 116,
        StreetSelectList = 117,
        TextNumericMoney = 118,
        TextInputPhone = 119,
        TextPercentage = 120,
        TextNumeric = 121,
        TextCheckBox = 122,
        TextTextArea = 123,
        TextDate = 124,
        TextEmail = 125,
        TextText = 126,
        ShortTimeInput = 127,
        DateTimeInput = 128,
        ShortDateInput = 129,
        HTML = 130,
        Textarea = 131,
        ImageInput = 132,
        CoSelect_Contact = 133,
        CoSelect_Customer = 134,
        CoSelect_Accompany = 135,
        CoSelect_Competitor = 136,
        CoSelect_Opportunity = 137,
        CoSelect_CoAppLoad = 138,
        CoSelect_Plan = 139,
        CoSelect_Reference = 140,
        CoSelect_YZCodeGroup = 141,
        CoSelect_ERPAccount = 142,
        CoSelect_JYCodeGroup = 143,
        CoSelect_ProductModules = 144,
        CoSelect_Org = 145,
        CoSelect_Department = 146,
        CoSelect_Employee = 147,
        CoSelect_ConstructionCompany = 148,
        Radio = 149,
        Phone = 150,
        ReadOnlyCoSelect = 151,
        ReadOnlyInput = 152,
        OnDynamicCrmProduct = 153,
        OffDynamicCrmProduct = 154,
        OnProductPic = 155,
        OffProductPic = 156,
        OnEncrypt = 157,
        OffEncrypt = 158,
        OnOtherView = 159,
        OffOtherView = 160,
        Interunit = 161,
        OuterApi = 162,
        Product = 163,
        Document = 164,
        Task = 165,
        Customer = 166,
        Opportunity = 167,
        Project = 168,
        SalesDay = 169,
        Invoice = 170,
        Contact = 171,
        SupportCase = 172,
        Activity = 173,
        SalesOpportunity = 174,
        Location = 175,
        Color = 176,
        OnGZLServiceTempleate = 177,
        OffGZLServiceTempleate = 178,
        OnActionConfigHardware = 179,
        OffActionConfigHardware = 180,
        Html = 181,
        ApprovalWorkFieldSet = 182,
        ApproveHistory = 183,
        Multi_Row = 184,
        IPAdress = 185,
        Echoinime = 186,
        IDCardNo = 187,
        PhotoUpload = 188,
        MyTask = 189,
        CoSchedule = 190,
        SalesTask = 191,
        SalesRegister = 192,
        CoActivity = 193,
        CoFee = 194,
        CoContract = 195,
        CoPrice = 196,
        CoService = 197,
        CoWorkFlow = 198,
        // 以下名称供 122 的控件（CrmCommonWidgets/BootsrapClientControlHelper）使用（在上面的成员之后编号）
        InterunitEmployee = 199,
        Measurement = 200,
        DocumentCategory = 201,
        // 以下名称供 106/146 使用
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        Separator = 202,
        FullInfoForm = 203,
        FullInfoFormAndRegisterForm = 204,
        /// <summary>
        /// PageBreak through Dynamic follow FullInfoFormAndRegisterForm = 204 and take 205 to 274.
        /// Names among them such as TextArea, TEXT, INPUT and DateTime are separate values from the
        /// earlier Textarea (131), Text (114) and Input (110).
        /// </summary>
        PageBreak,
        SalesManDepartment,
        TextArea,
        TEXT,
        TEXT_EX,
        TEXT_INFO,
        INPUT,
        RADIOBOX,
        SELECT,
        CHECKBOX,
        NUMBER,
        MONEY,
        IMAGE,
        DATETIME,
        OBJECT_CUSTOMER,
        OBJECT,
        OBJECT_SUPPLIER,
        OBJECT_LINKMAN,
        OBJECT_PROJECT,
        OBJECT_SALEOPPORTUNITY,
        OBJECT_BID,
        OBJECT_MEETING,
        OBJECT_BILLING,
        OBJECT_CONTRACT,
        OBJECT_COMPETITOR,
        OBJECT_BALANCE,
        OBJECT_BIDMESSAGE,
        OBJECT_BIDOPENRESULT,
        OBJECT_COMPETFORMATION,
        CommonForm,
        不可见,
        员工,
        树_复选,
        树_单选,
        ListField,
        PopupTextBox,
        IconDropdownList,
        AutoInsert,
        Currency,
        DateTime,
        Decimal,
        Edit,
        FormLabel,
        General,
        PickDate,
        SelectDept,
        SelectText,
        SysDataTime,
        SysDeptChildLayer,
        SysMultiUserWithIcon,
        Tree,
        文本编辑框,
        短日期编辑框,
        系统人员选择,
        系统部门选择,
        自动填入,
        货币编辑框,
        默认输入方式,
        DetailForm,
        EditForm,
        Pictures,
        MultiSelect,
        RequestTime,
        WorkFlowSign,
        BigText,
        Attachment,
        RelatedInfo,
        BusinessLog,
        ExpandSpaceLine,
        Dynamic,
    }

    /// <summary>
    /// CustomerField = 0 is followed by ServiceField = 7, leaving 1–6 unnamed. Contract through
    /// Base follow TextComboBox = 58 and take 59 to 89, so InterUnit (61) differs from Interunit
    /// (33).
    /// </summary>
    public enum FormFieldType
    {
        CustomerField = 0,
        ServiceField = 7,
        EmployeeField = 8,
        CommodityField = 9,
        DigitalTaskField = 10,
        DigitalTask_YearField = 11,
        DigitalTask_QuarterField = 12,
        DigitalTask_MonthField = 13,
        DigitalTask_WeekField = 14,
        DigitalTask_DayField = 15,
        ContractField = 16,
        PriceField = 17,
        SalesTaskField = 18,
        InterunitField = 19,
        WorkLeaveField = 20,
        OrderingField = 21,
        ReturnGoodsField = 22,
        FeeField = 23,
        ActivityField = 24,
        V3SalesOrderField = 25,
        SalesRegisterField = 26,
        InterunitProductField = 27,
        ScheduleField = 28,
        SalaryBillField = 29,
        LinkManField = 30,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        PartnerField = 31,
        CustomField = 32,
        Interunit = 33,
        CustomerForm = 34,
        CustomerFormInOpprrtunity = 35,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        Client = 36,
        Service = 37,
        Clue = 38,
        ClueDeal = 39,
        Chance = 40,
        Order = 41,
        ReturnGoods = 42,
        WorkLeave = 43,
        Competitors = 44,
        ReturnGoodsType = 45,
        筛选表单 = 46,
        公海表单 = 47,
        自定义表单 = 48,
        视图表单 = 49,
        理由表单 = 50,
        导入表单 = 51,
        销售机会表单 = 52,
        内容表单 = 53,
        会签表单 = 54,
        更新表单 = 55,
        导出表单 = 56,
        报销表单 = 57,
        TextComboBox = 58,
        Contract,
        Price,
        InterUnit,
        Form,
        报价,
        客户信息,
        其他,
        服务,
        合同,
        PriceDetail,
        InterunitDetail,
        UserDefined,
        Call,
        ServiceDetail,
        ContractDetail,
        Reservation,
        Product,
        Case,
        Customer,
        Contact,
        FlyForm,
        EditForm,
        Task_NormalTask,
        Task_MinTask,
        Task_SpurtTask,
        Task_FormTask,
        WorkEveryDay,
        WorkMonth,
        WorkWeek,
        WorkYear,
        Base,
    }

    /// <summary>
    /// FieldArrayByRows, Business, AddForm and Mobile follow InstallmentDate = 5 and take 6 to 9.
    /// </summary>
    public enum FormType
    {
        Form = 0,
        System = 1,
        Service = 2,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        OtherView = 3,
        History = 4,
        // 以下名称供 122 的控件（CrmCommonWidgets/BootsrapClientControlHelper）使用（在上面的成员之后编号）
        InstallmentDate = 5,
        FieldArrayByRows,
        Business,
        AddForm,
        Mobile,
    }

    /// <summary>
    /// Shares the first six names and values with A8BillType and CMBillType. 收款单 and 付款单 are new
    /// values 67 and 68 here, whereas in A8BillType the same names are aliases of Income and
    /// Payment.
    /// </summary>
    public enum GMBillType
    {
        Income = 4,
        Payment = 66,
        Sell = 11,
        ReturnedSell = 45,
        Purchase = 34,
        ReturnedPurchase = 6,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        收款单 = 67,
        付款单 = 68,
        // 以下名称供 145 的 GMManagerDAL 使用
        BillSale = Sell,
        BillSaleBack = ReturnedSell,
        BillBuy = Purchase,
        BillBuyBack = ReturnedPurchase,
        BillGathering = Income,
        BillPayMent = Payment,
    }

    /// <summary>
    /// None is -1, so default(GatherType) is 0, which is Contract. Invoice, Order and GetMoney
    /// follow SalesRecord = 1 and take 2 to 4.
    /// </summary>
    public enum GatherType
    {
        None = -1,
        Contract = 0,
        SalesRecord = 1,
        Invoice,
        Order,
        GetMoney,
    }

    /// <summary>
    /// Starts at 1, and ContractBalance follows TradeContract = 4, so it is 5.
    /// </summary>
    public enum GatheringDataSrcType
    {
        Trade = 1,
        Erp = 2,
        Contract = 3,
        TradeContract = 4,
        ContractBalance,
    }
}
