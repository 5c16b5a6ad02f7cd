/*
 * Declares the model layer's shared enumerations: codes for product editions, messages, reminders,
 * permission modules and special rights, operation rights, log actions, bill types, sign states
 * and many smaller choices. None of them has behaviour, so a type matters only through the number
 * or name each member carries. Many enums mix explicit values with members that have none, and
 * such a member takes the previous value plus one, so declaration order is part of each type's
 * meaning and inserting a member above others shifts every later implicit value. Some enums are
 * bit sets, with or without the Flags attribute, and a few declare alias names that share an
 * earlier member's value. Several enums also hold names that differ only in letter case, and C#
 * treats these as distinct members with distinct numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZalvoLio.Common;
using System.Web;
using System.Web.Hosting;
using System.Data.Common;

namespace ZalvoLio.Model
{
    [Serializable]
    public enum GraspProductType
    {
        /// <summary>
        /// None is zero, which is also what any unset field or default(GraspProductType) holds, so
        /// an edition that was never assigned reads as None.
        /// </summary>
        None = 0,
        HH = 1,
        V3 = 2,
        A8 = 3,
        CM = 4,
        GM = 5,
        K3 = 6,
        QP = 7,
        U6 = 8,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        ECTA8 = 9,
        /// <summary>
        /// Values 9 through 23 are written out and follow U6 = 8 without a gap, so every number
        /// from 0 to 23 names exactly one edition.
        /// </summary>
        ECTV3 = 10,
        ECTCMSQ = 11,
        ECTHH = 12,
        ECTGM = 13,
        ECTK3 = 14,
        ECMTBase = 15,
        Glorious = 16,
        SalesPower = 17,
        Supply = 18,
        // 以下名称供 106/145 使用（在上面的成员之后编号）
        AST = 19,
        KIS = 20,
        Generic = 21,
        CH9 = 22,
        CMIT = 23,
        /// <summary>
        /// Jxc and the nine members after it have no explicit value, so they continue from CMIT =
        /// 23: Jxc is 24, JxcErp 25, Crm_Jxc_Net 26 and so on down to GraspⅡ at 33. Moving or
        /// inserting a member here renumbers every member below it.
        /// </summary>
        Jxc,
        JxcErp,
        Crm_Jxc_Net,
        Crm_Standard,
        GraspV8,
        GraspV71,
        /// <summary>
        /// The Roman numeral Ⅱ is a single Unicode letter-number character that C# accepts in
        /// identifiers, so parsing or comparing this name needs that exact character, not two Latin
        /// letters I.
        /// </summary>
        GraspⅡLite,
        GraspC,
        GraspⅡStandard,
        GraspⅡ,
    }

    /// <summary>
    /// 菜单打开方式
    /// </summary>
    public enum OpenType
    {
        /// <summary>
        /// 弹出框
        /// </summary>
        Dialog = 1,

        /// <summary>
        /// TAB页
        /// </summary>
        TAB = 2
    }

    /// <summary>
    /// 选中范围
    /// </summary>
    public enum SelectColorType
    {
        /// <summary>
        /// 纯色
        /// </summary>
        Color = 1,

        /// <summary>
        /// 纯图片
        /// </summary>
        Image = 2,

        /// <summary>
        /// 颜色图片
        /// </summary>
        ColorAndImage = 3,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        Default = 0,
    }
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// 系统消息
        /// </summary>
        System = 0,

        /// <summary>
        /// 普通消息
        /// </summary>
        Normal = 1,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Internal = 2,
        SystemMgr = 3,
        MSG_WORKFLOW = 4,
        UniqueToAll = 5,
        Text = 6,
        Remind = 7,
        /// <summary>
        /// A member name may consist of Chinese characters; Enum.Parse and other name lookups need
        /// that exact spelling.
        /// </summary>
        只发送 = 8,
        PERSONAL = 9,
        /// <summary>
        /// The explicit 12 skips 10 and 11, which no MessageType member uses, so casting either
        /// number gives a value with no name and ToString prints it as digits.
        /// </summary>
        业务消息 = 12,
        Automatic = 13,
        Info = 14,
        Guide = 15,
        /// <summary>
        /// Auto (16) and Automatic (13) are separate members with different values, not aliases.
        /// </summary>
        Auto = 16,
        // 以下名称供 PubBusiness.Email（144）使用：内部邮件通知，即 Normal（116 同处用 Normal）
        // 以下名称供 117 的会议/会议室消息使用（在上面的成员之后编号）
        Tip = 17,
        CommonMsg = 18,
        // 以下名称供 063 的服务管理使用：同时发即时消息和内部短信
        NoteAndIM = 19,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        Notification = 20,
        /// <summary>
        /// Signle, SysNotice and CRMSendMessage carry no value and take 21, 22 and 23 after
        /// Notification = 20.
        /// </summary>
        Signle,
        SysNotice,
        CRMSendMessage,
    }

    /// <summary>
    /// 任务项类型
    /// </summary>
    public enum MyTaskItemCoType
    {
        /// <summary>
        /// 参与人
        /// </summary>
        Receiver = 1,

        /// <summary>
        /// 关联单位
        /// </summary>
        Interunit = 2
    }

    /// <summary>
    /// 同步消息类型
    /// </summary>
    public enum RemindMessageType
    {
        /// <summary>
        /// 提醒消息
        /// </summary>
        Remind = 0,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        ContractDate = 1,
        /// <summary>
        /// Remind through CoObject hold 0 to 6 explicitly and without gaps; Remind = 0 is the
        /// default of an unset field.
        /// </summary>
        LinkMan = 2,
        Schedule = 3,
        ServiceRemind = 4,
        // 以下名称供 117 的会议/车辆提醒使用（在上面的成员之后编号）
        Business = 5,
        CoObject = 6,
        /// <summary>
        /// SysDefalut, SystemRemind and OtherSysAutoRemind follow CoObject = 6 and so take 7, 8 and
        /// 9.
        /// </summary>
        SysDefalut,
        SystemRemind,
        OtherSysAutoRemind,
    }

    /// <summary>
    /// 排序类型
    /// </summary>
    public enum SortOrderType : byte
    {
        /// <summary>
        /// 升序
        /// </summary>
        Asc = 0,

        /// <summary>
        /// 倒序
        /// </summary>
        Desc = 1,
        /// <summary>
        /// Descending takes 2, so it is a different value from Desc = 1 and a comparison with
        /// SortOrderType.Desc does not match it. With byte as the underlying type, every value of
        /// this enum is stored in one byte (0 to 255).
        /// </summary>
        Descending,
    }

    /// <summary>
    /// 报表类型
    /// </summary>
    public enum ReportType
    {
        /// <summary>
        /// 简单
        /// </summary>
        Simple = 1,

        /// <summary>
        /// 矩阵
        /// </summary>
        Matrix = 2
    }

    /// <summary>
    /// 单据类型
    /// </summary>
    [Serializable]
    public enum RoutineType
    {
        /// <summary>
        /// 日报
        /// </summary>
        Day = 1,

        /// <summary>
        /// 周报
        /// </summary>
        Week = 2,

        /// <summary>
        /// 月报
        /// </summary>
        Month = 3,
        /// <summary>
        /// Task, Appointment and Event continue from Month = 3 as 4, 5 and 6, so the values 1 to 3
        /// still mean the day, week and month reports.
        /// </summary>
        Task,
        Appointment,
        Event,
    }

    /// <summary>
    /// 评分模式
    /// </summary>
    public enum ScorePatternType
    {
        /// <summary>
        /// 总体模式
        /// </summary>
        Total = 1,

        /// <summary>
        /// 明细模式
        /// </summary>
        Detail = 2,

        /// <summary>
        /// 平均值模式
        /// </summary>
        Average = 3,

        /// <summary>
        /// 战略模式（057 的考核评分：不显示评分人）
        /// </summary>
        STRATEGY = 4,
        /// <summary>
        /// Direct follows STRATEGY = 4 and takes 5.
        /// </summary>
        Direct,
    }

    /// <summary>
    /// 布局类型
    /// </summary>
    public enum LayoutType
    {
        /// <summary>
        /// 左
        /// </summary>
        Left = 1,

        /// <summary>
        /// 右
        /// </summary>
        Right = 2,

        /// <summary>
        /// 整行
        /// </summary>
        FullRow = 3
    }

    /// <summary>
    /// 模块关系操作类型
    /// </summary>
    public enum RightModuleOpType
    {
        /// <summary>
        /// 单位调用者（多）
        /// </summary>
        InterUnitOper = 0,

        /// <summary>
        /// 联系人调用者（多）
        /// </summary>
        LinkManOper = 1,

        /// <summary>
        /// 计划任务调用者（多）
        /// </summary>
        SalesTaskOper = 2,

        /// <summary>
        /// 跟踪记录调用者（多）
        /// </summary>
        SalesRegisterOper = 3,

        /// <summary>
        /// 报价调用者（多）
        /// </summary>
        PriceOper = 4,

        /// <summary>
        /// 合同调用者（多）
        /// </summary>
        ContractOper = 5,

        /// <summary>
        /// 服务调用者（多）
        /// </summary>
        ServiceManageOper = 6,

        /// <summary>
        /// 回款调用者(多)
        /// </summary>
        FeeManageOper = 7,

        /// <summary>
        /// 任务汇报调用者（多）
        /// </summary>
        MyTaskOper = 8,

        /// <summary>
        /// 活动调用者（多）
        /// </summary>
        ActivityOper = 9,

        /// <summary>
        /// 员工调用者（多）
        /// </summary>
        EmployeeOper = 10,

        /// <summary>
        /// 产品调用者(多)
        /// </summary>
        CommodityOper = 11,
        /// <summary>
        /// 日程梗概
        /// </summary>
        ScheduleOper = 12,
        /// <summary>
        /// 用车申请
        /// </summary>
        CarApplyOper = 13,
        /// <summary>
        /// 保养维修
        /// </summary>
        CarMaintainOper = 14,
        /// <summary>
        /// 行政用品申请.入单
        /// </summary>
        OfficeProductBillOper = 15,
        /// <summary>
        /// 行政用品出单
        /// </summary>
        OfficeProductOutBillOper = 16,
        /// <summary>
        /// 单位拜访计划
        /// </summary>
        InterUnitActivityOper = 17,

        /// <summary>
        /// BbsOper keeps the explicit run unbroken between InterUnitActivityOper = 17 and
        /// WorkFlowOper = 19.
        /// </summary>
        BbsOper = 18,

        /// <summary>
        /// 工作流管理
        /// </summary>
        WorkFlowOper = 19,

        /// <summary>
        /// 考勤管理
        /// </summary>
        AttendanceOper = 20,

        /// <summary>
        /// 回款管理
        /// </summary>
        GatherOper = 21,
        /// <summary>
        /// 预算管理
        /// </summary>
        BudgetOper = 22,
        /// <summary>
        /// 回款对象管理
        /// </summary>
        GatherContractOper = 23,
        /// <summary>
        /// 收费管理
        /// </summary>
        ServiceFeeOper=24,
        /// <summary>
        /// 工资单管理
        /// </summary>
        SalaryBillOper = 25,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        SALECHANCE = 26,
        /// <summary>
        /// Values 26 to 58 are written out and follow SalaryBillOper = 25 without a gap, so every
        /// number from 0 to 58 names exactly one member.
        /// </summary>
        CrmSchedule = 27,
        CustomerQuerySecrct = 28,
        LinkManQuerySecret = 29,
        TaskQuerySecrct = 30,
        ActionQuerySecrct = 31,
        SALETASK = 32,
        LINKMAN = 33,
        CUSTOMERLIAISON = 34,
        CONTACTS = 35,
        ORDER = 36,
        INVOICE = 37,
        COLLECTION = 38,
        PROCEEDS = 39,
        /// <summary>
        /// Identifiers are case-sensitive, so CONTRACT (40) and Contract further down (105) are
        /// different members with different values, as are SALETASK (32) and SalesTask (98). A name
        /// lookup that ignores case cannot tell such pairs apart, so names must be parsed and
        /// compared with exact case.
        /// </summary>
        CONTRACT = 40,
        CUSTOMER = 41,
        COMPANY = 42,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        LinkmanMode = 43,
        CustomerMode = 44,
        ChanceMode = 45,
        ContractMode = 46,
        Employee = 47,
        Interunit = 48,
        Product = 49,
        Supplier = 50,
        Contacter = 51,
        ContacterTemporary = 52,
        Service = 53,
        ProductService = 54,
        Competitor = 55,
        Note = 56,
        GatherContract = 57,
        PaymentContract = 58,
        /// <summary>
        /// From here to the end of the enum no member has an explicit value, so numbering continues
        /// from PaymentContract = 58: this member is 59, Select 60, View 61, Contract 105 and the
        /// last, Receive, 135. A new member belongs at the end, because one inserted above shifts
        /// every value after it.
        /// </summary>
        ScheduleAndMemoAddInterunit,
        Select,
        View,
        CarFeeManageList,
        ADD,
        Access,
        AddNew,
        AuditCheck,
        AuditEmployee,
        CarMaintain,
        CarUseApply,
        CheckAndCofirm,
        Create,
        /// <summary>
        /// Delete (72), LogicDelete (77) and Remove-like names elsewhere are independent codes;
        /// nothing here groups them by value.
        /// </summary>
        Delete,
        Detail,
        Edit,
        Fee_Create,
        InvoiceView,
        LogicDelete,
        Modify,
        ModuleActivityList,
        NORMAL,
        OA_WorkLeaveList,
        OfficeProductStorageInBillDetail,
        OfficeProductStorageOutBillDetail,
        Query,
        Reimbursement,
        SEE,
        Search,
        Task_MyTask,
        WORK_OA_APPROVAL,
        WorkLeave,
        Workflow,
        SalesRegister,
        CarAnnualReview,
        Car,
        List,
        InterunitOperation,
        ProductOperation,
        SalesTask,
        MyTask,
        InterunitManage,
        SaleActivity,
        SaleService,
        IndustryExpert,
        SaleFee,
        Contract,
        /// <summary>
        /// 打印 takes 106, the twelve 操作…关联 members after it take 107 through 118, and 编辑流程实例关联
        /// follows at 119.
        /// </summary>
        打印,
        操作文档关联,
        操作项目关联,
        操作客户关联,
        操作订单关联,
        操作线索关联,
        操作采购单关联,
        操作供应商关联,
        操作联系人关联,
        操作支出单关联,
        操作产品关联,
        操作合同关联,
        操作机会关联,
        编辑流程实例关联,
        PriceLookInfo,
        AddRecord,
        LookInfo,
        Read,
        InterunitNotices,
        CoProduct,
        Receivables,
        CoSchedule,
        CoActivity,
        /// <summary>
        /// Task (129) and Price (130) have namesakes in RightModuleViewType with the values 90 and
        /// 91, and Detail is 73 here but 33 there, so casting a number from one of these enums to
        /// the other lands on a different member.
        /// </summary>
        Task,
        Price,
        Log,
        CommentView,
        GetRecords,
        ql_operation_SaleOrderAdd,
        Receive,
    }

    /// <summary>
    /// 模块关系查看类型
    /// </summary>
    public enum RightModuleViewType
    {
        /// <summary>
        /// 论坛管理
        /// </summary>
        BBS = 0,

        /// <summary>
        /// 客户资料查看（自己的）
        /// </summary>
        InterUnitView = 1,

        /// <summary>
        /// 联系人确认（自己的）
        /// </summary>
        LinkManView = 2,

        /// <summary>
        /// 计划任务
        /// </summary>
        SalesTaskView = 3,

        /// <summary>
        /// 跟踪记录
        /// </summary>
        SalesRegisterView = 4,

        /// <summary>
        /// 报价
        /// </summary>
        PriceView = 5,

        /// <summary>
        /// 合同
        /// </summary>
        ContractView = 6,

        /// <summary>
        /// 服务
        /// </summary>
        ServiceManageView = 7,

        /// <summary>
        /// 日程
        /// </summary>
        ScheduleView = 8,

        /// <summary>
        /// 回款
        /// </summary>
        FeeManageView = 9,

        /// <summary>
        /// 任务汇报
        /// </summary>
        MyTaskView = 10,
        /// <summary>
        /// 活动
        /// </summary>
        ActivityView = 11,

        /// <summary>
        ///  普通人员使用 所有人
        /// </summary>
        EmployeeView = 12,
        /// <summary>
        /// 产品
        /// </summary>
        CommodityView = 13,
        /// <summary>
        ///  调用框人员选择使用 所有人
        /// </summary>
        EmployeeSelectView = 14,
        /// <summary>
        /// 调用框部门选择使用 所有部门
        /// </summary>
        DepartSelectView = 15,
        /// <summary>
        /// 调用框部产品选择使用 所有部产品
        /// </summary>
        CommoditySelectView = 16,

        /// <summary>
        /// 用车申请查看初始
        /// </summary>
        CarApplyView = 17,
        /// <summary>
        /// 保养维修查看初始
        /// </summary>
        CarMaintainView = 18,
        /// <summary>
        /// 行政用品入单查看初始
        /// </summary>
        OfficeProductBillView = 19,
        /// <summary>
        /// 行政用品出单查看初始
        /// </summary>
        OfficeProductOutBillView = 20,
        /// <summary>
        /// 客户活动
        /// </summary>
        InterUnitActivityView = 21   ,

        /// <summary>
        /// ServiceRequestView, AllCanReportView and KpiSocreLogView fill 22 to 24, so the explicit
        /// values from BBS = 0 up to SalaryBillView = 31 form one run without gaps.
        /// </summary>
        ServiceRequestView = 22,

        AllCanReportView = 23,

        KpiSocreLogView = 24,

        /// <summary>
        /// 回款
        /// </summary>
        GatherView = 25,
        /// <summary>
        /// 预算管理
        /// </summary>
        BudgetView = 26,
        /// <summary>
        /// 回款计划
        /// </summary>
        GatherContractView = 27,

        WorkTraceView = 28,

        AttendanceView = 29,
        /// <summary>
        /// 收费管理
        /// </summary>
        ServiceFeeView = 30,
        /// <summary>
        /// 工资单管理
        /// </summary>
        SalaryBillView = 31,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        List = 32,
        Detail = 33,
        /// <summary>
        /// CONTRACT (34) here and Contract (94) further down differ only in letter case and hold
        /// different values.
        /// </summary>
        CONTRACT = 34,
        INVOICE = 35,
        COLLECTION = 36,
        PROCEEDS = 37,
        COMPANY = 38,
        SALECHANCE = 39,
        SALETASK = 40,
        ORDER = 41,
        CUSTOMER = 42,
        CONTACTS = 43,
        LINKMAN = 44,
        CUSTOMERLIAISON = 45,
        /// <summary>
        /// Explicit values continue without gaps from SalaryBillView = 31 through XchangeApply =
        /// 64, including this Chinese-named member at 46.
        /// </summary>
        公共部门 = 46,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        集合模式 = 47,
        Employee = 48,
        /// <summary>
        /// InterUnit (49) and Interunit (93) differ in the case of one letter and are separate
        /// members; a case-insensitive lookup finds both.
        /// </summary>
        InterUnit = 49,
        Product = 50,
        Supplier = 51,
        Contacter = 52,
        ContacterTemporary = 53,
        Service = 54,
        ProductService = 55,
        Competitor = 56,
        Note = 57,
        GatherContract = 58,
        PaymentContract = 59,
        Article = 60,
        Attendance = 61,
        SalesTask = 62,
        /// <summary>
        /// WorkTrace (63) and WorkTraceView (28), like Attendance (61) and AttendanceView (29), are
        /// separate codes with unrelated numbers.
        /// </summary>
        WorkTrace = 63,
        XchangeApply = 64,
        /// <summary>
        /// Implicit numbering starts here at 65 after XchangeApply = 64 and runs with no gaps:
        /// PriceFront is 81, Task 90, Contract 94, All 148 and Btn_WorkAttendance closes the run at
        /// 177.
        /// </summary>
        CustomerManager,
        CoInterunitManageView,
        ScheduleList,
        /// <summary>
        /// The thirteen 查看…关联 members take 68 through 80 in the order written.
        /// </summary>
        查看文档关联,
        查看项目关联,
        查看客户关联,
        查看订单关联,
        查看线索关联,
        查看采购单关联,
        查看供应商关联,
        查看联系人关联,
        查看支出单关联,
        查看产品关联,
        查看合同关联,
        查看机会关联,
        查看流程实例关联,
        PriceFront,
        AddRecord,
        Front,
        Personal,
        Private,
        CrmCoProductView,
        ReceivablesView,
        CrmCoScheduleView,
        CrmCoActivityView,
        Task,
        Price,
        Log,
        Interunit,
        Contract,
        MyTaskMemberView,
        目标考核方案设置,
        TaskAssessProgramView,
        Sale,
        Exchange,
        Activity,
        TeamTask,
        Expense,
        WorkSummary,
        CarUse,
        CarMaintain,
        OfficeInStrogeBill,
        OfficeOutStrogeBill,
        Organiza,
        Schedule,
        EmployeeDetail,
        Commodity,
        ACTIVITY_SIDE,
        AllService,
        ApproveModelViewRight,
        AuditModelViewRight,
        BBSModelViewRight,
        BillStorageDetailView,
        COView,
        CalendarModelViewRight,
        CarMaintainDetail,
        CarUseApplyDetail,
        ClueModelViewRight,
        CustomerModelViewRight,
        DaySchedule,
        FlowHistoryModelViewRight,
        HasRightObject,
        LeftMine,
        Main,
        ModuleView,
        MyWeeklyTarget,
        New,
        OATab7,
        OfficeProductStorageInBillDetailDefView,
        OfficeProductStorageOutBillDetailDefView,
        PC,
        PersonalPrice,
        PowerView,
        QuickModuleView,
        ScheduleTarget,
        TaskModelViewRight,
        ViewType_Detail,
        WeiXinAppGatherDetail,
        WeiXinAppInvoiceGatherDetail,
        WorkErrand,
        WorkLeave,
        WorkLeaveDetail,
        WorkFlow,
        /// <summary>
        /// All is an ordinary sequential code, 148, not a union of the other values; no member of
        /// this enum is a bit flag.
        /// </summary>
        All,
        AddressBook,
        CustomData,
        ESchedule,
        PublicSchedule,
        CRMSchedule,
        QCCheck,
        MyMessage,
        MTProject,
        Knowledge,
        SchedulePlanType,
        WorkTrajectory,
        CallCenterModule,
        Core,
        SelfIncharge,
        CourseSheet,
        MyFollowerTask,
        /// <summary>
        /// The thirteen Btn_ members take 165 through 177 in declaration order.
        /// </summary>
        Btn_Crm,
        Btn_MyTask,
        Btn_Rma,
        Btn_Srm,
        Btn_Product,
        Btn_Erp,
        Btn_BI,
        Btn_Customer,
        Btn_Contacter,
        Btn_Contact,
        Btn_Notice,
        Btn_Schedule,
        Btn_WorkAttendance,
        // 以下名称供 150 的 CommonController.CoMyTask 使用（按成员名存库）
        MyPart = 178,
    }
    /// <summary>
    /// Special permission codes: the explicit values run from SalesTaskAnalyze = 0 to PublicEmail =
    /// 86 with no gap, and the members after PublicEmail continue implicitly.
    /// </summary>
    public enum RightModuleSpecialType
    {
        /// <summary>
        /// 任务分解数据修改
        /// </summary>
        SalesTaskAnalyze = 0,

        /// <summary>
        /// 当前在线查询
        /// </summary>
        OnlineView = 1,

        /// <summary>
        /// 查看所有人
        /// </summary>
        AllManView = 2,

        /// <summary>
        /// 内部消息发送
        /// </summary>
        MessageSend = 3,

        /// <summary>
        /// 邮件发送
        /// </summary>
        MailSend = 4,

        /// <summary>
        /// 手机短信发送
        /// </summary>
        SMSSend = 5,

        /// <summary>
        /// 论坛投票管理
        /// </summary>
        BBSVote = 6,

        /// <summary>
        /// 论坛积分清零
        /// </summary>
        BBSIntegralClear = 7,

        /// <summary>
        /// 论坛管理封面主题
        /// </summary>
        BBSPictureTopicManage = 8,

        /// <summary>
        /// 论坛添加封面主题
        /// </summary>
        BBSPictureTopicAdd = 9,

        /// <summary>
        /// 论坛管理网摘主题
        /// </summary>
        BBSOuterTopicManage = 10,

        /// <summary>
        /// 论坛添加网摘主题
        /// </summary>
        BBSOuterTopicAdd = 11,

        /// <summary>
        /// 日KPI查看
        /// </summary>
        KPIDayView = 12,

        /// <summary>
        /// 绩效考核模版查看
        /// </summary>
        KPITemplateView = 13,

        /// <summary>
        /// 例行公事
        /// </summary>
        RoutineView = 14,

        /// <summary>
        /// 会议室管理
        /// </summary>
        MeetRoomManage = 15,
        /// <summary>
        /// 车辆管理
        /// </summary>
        CarManage = 16,
        /// <summary>
        /// 用车申请作废
        /// </summary>
        CarApplyCancel = 17,
        /// <summary>
        /// 车辆保养维修 作废
        /// </summary>
        CarMaintainCancel = 18,
        /// <summary>
        /// 车辆费用
        /// </summary>
        CarFeeView = 19,
        /// <summary>
        /// 行政用品统计
        /// </summary>
        OfficeProductReport = 20,
        /// <summary>
        /// 行政用品出入单统计
        /// </summary>
        OfficeProductOutBillReport = 21,
        /// <summary>
        /// 打印
        /// </summary>
        FormPrint = 22,
        /// <summary>
        /// 员工部门设置
        /// </summary>
        EmployeeDepartmentEdit = 23,
        /// <summary>
        /// 日程内容设置
        /// </summary>
        ScheduleTimeContentEdit = 24,

        /// <summary>
        /// 收费统计
        /// </summary>
        FeeTypeStatistic = 25,

        ServiceRequest = 26,

        ServiceVisit = 27,

        ServiceToBBS = 28,

        ServiceProcessAdd = 29,

        ServiceAccountManage = 30,
        /// <summary>
        /// 跟踪进度历史记录
        /// </summary>
        SaleProcessOper = 31,
        /// <summary>
        /// 考勤统计
        /// </summary>
        AttendanceStatistics = 32,
        /// <summary>
        /// 用车申请代人车辆归还
        /// </summary>
        CarInsteadReturn = 33,

        ScheduleType = 34,

        ScheduleLevel = 35,

        InspectNotice = 36,

        InterunitTempleate = 37,

        InterunitStyle = 38,

        LinkManTempleate = 39,

        InterunitExport = 40,

        InterunitValidate = 41,

        InterunitRegion = 42,

        SalesTaskStyle = 43,

        SalesTaskTempleate = 44,

        /// <summary>
        /// 同机构服务查询设置
        /// </summary>
        ServiceField = 45 ,

        ServiceTempleate = 46,


        ServiceStyle = 47,

        ServiceProecssState = 48,

        ServiceTopic = 49,

        ServiceFeeType = 50,

        ServiceQuality = 51,

        ServiceKownLedge = 52,

        ServiceSms = 53,

        ActivityTempleate = 54,

        ActivityType = 55,

        ActivityTypeTempleate = 56,

        FeeCoObjectType = 57,

        SingleFeeType = 58,

        FeeType = 59,

        PriceTempleate = 60,

        ContractField = 61,

        ContractDefaultTempleate = 62,

        ContractTypeTempleate = 63,

        AllCanReport = 64,

        BbsColumn = 65,
        BbsColumnSort = 66,

        FormSettings = 67,

        ReportSettings = 68,

        EditorTempleate = 69,

        PostSettings = 70,

        DepartmentSettings = 71,

        EmployeeTempleate = 72,

        SalesTargetSettings = 73,

        DataSynch = 74,

        TaskSchemeSettings = 75,

        InterunitProductMaintain = 76,

        SMSTempleateManage = 77,

        AttendanceSetting = 78,

        /// <summary>
        /// SalaryBillTemplateSetting and SalaryBillListPasswordSetting take 79 and 80, directly
        /// after AttendanceSetting = 78.
        /// </summary>
        SalaryBillTemplateSetting=79,

        SalaryBillListPasswordSetting=80,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        SendGroupMail = 81,
        IM掉线短信发送权限 = 82,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        IM_Sendable = 83,
        IM_SmsAutoSend = 84,
        群发短信权限 = 85,
        // 以下名称供 PubBusiness.Email（144）使用（在上面的成员之后编号）
        PublicEmail = 86,
        /// <summary>
        /// SMS through ScheduleManager carry no value and take 87 to 111 after PublicEmail = 86;
        /// SMS here is unrelated to SMSSend = 5.
        /// </summary>
        SMS,
        RoutineOperation,
        TaskInviteMember,
        目标考核模版设置,
        TaskAssessTemplate,
        RoutineForSchedule,
        SetTaskAssessPrarmeter,
        MySaleTarget,
        AuditResource,
        EmployeeUseReport,
        DepartmentCanModify,
        OABudget,
        FeeTypeBy,
        ServiceProcessManger,
        ViewAttendanceDetail,
        ViewSalesTaskAnalyze,
        /// <summary>
        /// MeetRoomManager (103) and MeetRoomManage (15) are separate members with different
        /// values.
        /// </summary>
        MeetRoomManager,
        BIZOBJ_PRINT,
        OaBulletins,
        OaWorkLog,
        Mail,
        ScheduleProgressModify,
        SetPrice,
        BBSManager,
        ScheduleManager,
    }

    /// <summary>
    /// Values start at 1, so the zero that an unset field holds has no name. Numeric order does not
    /// follow period length (DayTask 2, MonthTask 1, WeekTask 3), so comparing values does not rank
    /// periods. PersonalScheme, Event, Schedule and OutSide follow YearTask = 5 as 6 to 9.
    /// </summary>
    public enum KPISchemeSourceType
    {
        MonthTask = 1,
        DayTask = 2,
        WeekTask = 3,
        QuarterTask = 4,
        YearTask = 5,
        PersonalScheme,
        Event,
        Schedule,
        OutSide,
    }

    /// <summary>
    /// 系统消息类型 非流程消息
    /// </summary>
    public enum MessageSourceType
    {
        /// <summary>
        /// 活动
        /// </summary>
        Activity = 0,

        /// <summary>
        /// 活动
        /// </summary>
        ActivityPostil = 1,

        /// <summary>
        /// 合同-等级-类型
        /// </summary>
        Contract = 2,

        /// <summary>
        /// 合同-等级-类型
        /// </summary>
        ContractPostil = 3,

        /// <summary>
        /// 合同-等级-类型
        /// </summary>
        ContractRecordPostil = 4,

        /// <summary>
        /// Values 0 through 114 are assigned explicitly and consecutively, so every number in that
        /// range names exactly one message source.
        /// </summary>
        DataSync=5,

        /// <summary>
        /// 邮件
        /// </summary>
        Email = 6,

        EmailService = 7,
        /// <summary>
        /// 收费
        /// </summary>
        Fee = 8,
        /// <summary>
        /// 收费批注
        /// </summary>
        FeePostil = 9,
        /// <summary>
        /// 单位
        /// </summary>
        Interunit = 10,
        /// <summary>
        /// Each source appears once as a plain entry and, where present, once more as a separate
        /// Postil entry with the next number, as with Interunit 10 and InterunitPostil 11.
        /// </summary>
        InterunitPostil = 11,
        /// <summary>
        /// 任务
        /// </summary>
        MyTask = 12,
        /// <summary>
        /// 任务
        /// </summary>
        MyTaskPostil = 13,
        /// <summary>
        /// 任务汇报
        /// </summary>
        MyTaskSummary = 14,
        /// <summary>
        /// 任务汇报
        /// </summary>
        MyTaskSummayPostil = 15,
        /// <summary>
        /// 报价
        /// </summary>
        ProPrice = 16,
        /// <summary>
        /// 报价
        /// </summary>
        ProPricePostil = 17,
        /// <summary>
        /// 报表
        /// </summary>
        Report = 18,
        /// <summary>
        /// 报表
        /// </summary>
        ReportPostil = 19,
        /// <summary>
        /// 计划任务
        /// </summary>
        SaleTask = 20,
        /// <summary>
        /// 跟踪项
        /// </summary>
        SalesRegister = 21,
        /// <summary>
        /// 计划任务
        /// </summary>
        SaleTaskPostil = 22,
        /// <summary>
        /// 销售动态
        /// </summary>
        SalesTran = 23,
        /// <summary>
        /// 日程
        /// </summary>
        Schedule = 24,
        /// <summary>
        /// 日程
        /// </summary>
        SchedulePostil = 25,
        /// <summary>
        /// 服务
        /// </summary>
        ServiceManage = 26,
        /// <summary>
        /// 服务
        /// </summary>
        ServiceNotice = 27,
        /// <summary>
        /// 服务
        /// </summary>
        servicePostil = 28,
        /// <summary>
        /// 经理审批
        /// </summary>
        TaskCheckView = 29,
        /// <summary>
        /// 人员
        /// </summary>
        User = 30,

        BBS = 31,

        BBSReplay = 32,

        BBSAudit = 33,

        OfficeProductStorageInBill = 34,

        OfficeProductStorageOutBill = 35,

        Meet = 36,

        CarUseApplyBill = 37,

        CarMaintainBill = 38,

        MeetRoom = 39,

        Car = 40,

        MyTaskCheck = 41,

        WorkLeaveAudit = 42,
        /// <summary>
        /// 需求和状态
        /// </summary>
        RequirementCheck = 43,
      /// <summary>
      /// 产品项目
      /// </summary>
        ProductProjectCheck = 44,
        /// <summary>
        /// 销售目标
        /// </summary>
        SalesTarget=45 ,
        
        /// <summary>
        /// 销售目标调整
        /// </summary>
        SalesTargetAdjust = 46,
        /// <summary>
        /// 工作提醒
        /// </summary>
        Remind = 47,
        //订货审批
        OrderingAudit=48,
        /// <summary>
        /// 退货审批
        /// </summary>
        ReturnGoodsAudit = 49,
        /// <summary>
        /// 回款
        /// </summary>
        Gather=50,

        FileTransfer = 51,
        /// <summary>
        /// 计划审核
        /// </summary>
        SalesTaskRecordCheck = 52,
        /// <summary>
        /// 计划签到
        /// </summary>
        SalesTaskRecordSign = 53,

        BudgetAudit = 54,

        BudgetAdjustAudit = 55,

        V3SalesOrderAudit = 56,

        WeiXinAsyncTaskFinishedNotify = 57,
        /// <summary>
        /// 出差审批
        /// </summary>
        WorkOutAudit = 58,
        /// <summary>
        /// 加班审批
        /// </summary>
        WorkErrandAudit = 59,

        /// <summary>
        /// 外勤日志
        /// </summary>
        Communicate = 60,

        CommunicateProgress = 61,

        ServiceRequest = 62,

        /// <summary>
        /// 费用审批
        /// </summary>
        ServiceFeeAudit = 63,

        WorkTraceSign = 64,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        ActivityComment = 65,
        WorkFlow = 66,
        Bulletion = 67,
        Msg = 68,
        ContractComment = 69,
        ContractFlowContract = 70,
        /// <summary>
        /// cases, customer, leads and opportunity are lower-case names with values 71 to 74;
        /// Enum.Parse is case-sensitive unless asked otherwise, so they must be spelled in lower
        /// case.
        /// </summary>
        cases = 71,
        customer = 72,
        leads = 73,
        opportunity = 74,
        Price = 75,
        客户提醒 = 76,
        FeeManage = 77,
        批注 = 78,
        事件目标 = 79,
        ScheduleAlarmRemind = 80,
        ScheduleAlarmNotice = 81,
        TaskAlarm = 82,
        TaskOverRemind = 83,
        TaskCompleted = 84,
        TaskOver = 85,
        费用 = 86,
        SalesLeadExcutorInSalesTask = 87,
        Services = 88,
        工作总结目标意见 = 89,
        ScheduleComment = 90,
        PriceComment = 91,
        工作总结意见 = 92,
        SalesTaskPostillInSalesTask = 93,
        /// <summary>
        /// Service (94), Services (88) and ServiceManage (26) are three separate codes with
        /// unrelated numbers.
        /// </summary>
        Service = 94,
        ServicesComment = 95,
        SaleTaskMove = 96,
        CoSaleTask = 97,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        ScheduleNotice = 98,
        ScheduleSentNotice = 99,
        TaskArrivalNotice = 100,
        TaskPostNotice = 101,
        TaskResultNotice = 102,
        TaskResultFeedBackNotice = 103,
        IphonePush = 104,
        // 以下名称供 PubBusiness.Email（144）使用：内部邮件，即 Email（116 同处用 Email）
        // 以下名称供 107/117 使用（消息来源按成员名存库，在上面的成员之后编号）
        FLOWCAMPAIGNEXAMINE = 105,
        FLOWORDEREXAMINE = 106,
        FLOWQUOTEEXAMINE = 107,
        FLOWCONTRACTEXAMINE = 108,
        CarDriver = 109,
        CRM_MEETROOM_SOURCE_TYPE = 110,
        // 以下名称供 063 的服务管理使用（消息来源按成员名存库）：服务费用通知，服务处理
        ServiceFeeManage = 111,
        ServiceDoing = 112,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        Intervenor = 113,
        // 以下名称供 026 的工作流使用：工作流批注
        WorkFlowComment = 114,
        /// <summary>
        /// From TaskEvent on the values are implicit: 115 after WorkFlowComment = 114, up to
        /// SendChatMessage at 122.
        /// </summary>
        TaskEvent,
        FileMsg,
        LinkMsg,
        SalesTaskComment,
        SalesTaskMuserNotice,
        CRMSalesTaskCheckMsg,
        CRMSalesTaskCheckSign,
        SendChatMessage,
    }

    /// <summary>
    /// Values start at 1, so zero has no name; Self and CommonSchedule follow Customize = 3 as 4
    /// and 5.
    /// </summary>
    public enum ScheduleType
    {
        Event=1,
        NewEvent=2,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Customize = 3,
        Self,
        CommonSchedule,
    }

    /// <summary>
    /// Detail = 0 is what an unset field of this type holds; the members run from 0 to 12 without
    /// gaps.
    /// </summary>
    public enum SaleCoObjectType
    {
        /// <summary>
        /// 计划任务信息
        /// </summary>
        Detail = 0,
        /// <summary>
        /// 客户需求
        /// </summary>
        NeedAnalysis = 1,
        /// <summary>
        /// 客户跟踪记录
        /// </summary>
        ProgressRecord = 2,
        /// <summary>
        /// 竞争对手
        /// </summary>
        Competitors = 3,
        /// <summary>
        /// SWTO分析
        /// </summary>
        SWOT = 4,
        /// <summary>
        /// 报价
        /// </summary>
        Price = 5,
        /// <summary>
        /// 销售ring
        /// </summary>
        SaleRecord = 6,
        /// <summary>
        /// 计划列表
        /// </summary>
        Schedule = 7,
        /// <summary>
        /// 收款
        /// </summary>
        Fee = 8,
        /// <summary>
        /// 活动
        /// </summary>
        Activity = 9,
        /// <summary>
        /// 服务
        /// </summary>
        Services = 10,
        /// <summary>
        /// 合同
        /// </summary>
        Contract = 11,
        /// <summary>
        /// 附件管理
        /// </summary>
        Annex = 12,
    }


    /// <summary>
    /// Bill codes are explicit and not in ascending order (Income 4, ReturnedPurchase 6, Sell 11,
    /// Purchase 34, ReturnedSell 45, Payment 66), and none is 0, so an unset field holds a value
    /// without a name.
    /// </summary>
    public enum HHBillType
    {
        /// <summary>
        /// 收入单
        /// </summary>
        Income=4,
           /// <summary>
            /// 收款单
           /// </summary>
        Payment =  66,
            
           /// <summary>
               /// 销售单
           /// </summary>
        Sell =11,
            
           /// <summary>
               /// 退货单
           /// </summary>
        ReturnedSell =45,
        /// <summary>
        /// 采购单
        /// </summary>
        Purchase =34,

        /// <summary>
        /// 退仓单
        /// </summary>
        ReturnedPurchase =6,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Exchequer = 67,
        /// <summary>
        /// BUYORDER through PURCHASEORDER take 68 to 73, continuing from Exchequer = 67.
        /// </summary>
        BUYORDER = 68,
        PAYMENTORDER = 69,
        XIAOSHOUDANHAO = 70,
        SALEORDER = 71,
        JINHUODANHAO = 72,
        PURCHASEORDER = 73,
        // 以下名称供 145 的 HHManagerDAL 使用（新成员在上面的成员之后编号）
        销售出库 = Sell,
        采购入库 = Purchase,
        /// <summary>
        /// 送货单 takes 74, one above PURCHASEORDER = 73, because the two alias lines above add no new
        /// values.
        /// </summary>
        送货单 = 74,
        收货单 = 75,
        bt_加工发料 = 76,
        sr_其他出库 = 77,
        /// <summary>
        /// HH45 has no value of its own and takes 78, one more than sr_其他出库 = 77. ReturnedSell, not
        /// HH45, is the member whose value is 45.
        /// </summary>
        HH45,
    }

    /// <summary>
    /// 选择样式
    /// </summary>
    public enum SearchObjectRangeType
    {

        /// <summary>
        /// 论坛
        /// </summary>
        BBS = 1,

        /// <summary>
        /// 客户
        /// </summary>
        Interunit = 2,

        /// <summary>
        /// 联系人
        /// </summary>
        LinkMan = 4,

        /// <summary>
        /// 任务
        /// </summary>
        MyTask = 8,

        /// <summary>
        /// 日程
        /// </summary>
        Schedule = 16,

        /// <summary>
        /// Every member is a distinct power of two from 1 to 262144, so values can be combined with
        /// | and tested with &amp;; for example Interunit | Schedule = 2 | 16 = 18. Without the
        /// Flags attribute, ToString on such a combination prints 18 instead of the member names.
        /// </summary>
        SaleTask = 32,

        SalesLog = 64,

        /// <summary>
        /// 服务
        /// </summary>
        Service = 128,

        /// <summary>
        /// 活动
        /// </summary>
        Activity = 256,

        Fee = 512,

        WorkFlow = 1024,

        /// <summary>
        /// 使用记录
        /// </summary>
        Meet = 2048,

        /// <summary>
        /// 会议室
        /// </summary>
        MeetRoom = 4096,

        /// <summary>
        /// 车辆
        /// </summary>
        Car = 8192,

        /// <summary>
        /// 用车申请
        /// </summary>
        CarUse = 16384,

        /// <summary>
        /// 行政用品入单
        /// </summary>
        OfficeIn = 32768,

        /// <summary>
        /// 行政用品出单
        /// </summary>
        OfficeOut = 65536,

        /// <summary>
        /// 报价
        /// </summary>
        Price = 131072,

        /// <summary>
        /// 合同
        /// </summary>
        Contract = 262144
    }

    /// <summary>
    /// 权限样式
    /// </summary>
    [Flags]
    public enum OperationRightType
    {
        /// <summary>
        /// 添加
        /// </summary>
        Add = 1,

        /// <summary>
        /// 编辑自己
        /// </summary>
        EditSelf = 2,

        /// <summary>
        /// 编辑所有
        /// </summary>
        EditAll = 4,

        /// <summary>
        /// 删除自己
        /// </summary>
        DelSelf = 8,

        /// <summary>
        /// 删除所有
        /// </summary>
        DelAll = 16,

        /// <summary>
        /// 打印
        /// </summary>
        Print = 256,

        /// <summary>
        /// 导出
        /// </summary>
        Export = 512,

        /// <summary>
        /// 查看隐私
        /// </summary>
        SeeSecrecy = 1024,

        /// <summary>
        /// 保护期
        /// </summary>
        ProtectTime = 2048,

        /// <summary>
        /// 责任人转移
        /// </summary>
        ChangeOwner = 4096,

        /// <summary>
        /// 审核
        /// </summary>
        Audit = 8192,

        /// <summary>
        /// 进销存
        /// </summary>
        Jxc = 16384,

        /// <summary>
        /// 分享
        /// </summary>
        Share = 32768,

        /// <summary>
        /// 能查看ERP凭证
        /// </summary>
        ViewErp = 65536 ,
        /// <summary>
        /// 可以上传文件
        /// </summary>
        UpLoadView = 131072,
        /// <summary>
        /// 可以删除文件
        /// </summary>
        UpLoadDel = 262144,
        /// <summary>
        /// 可以查看文件
        /// </summary>
        SeeTab=524288,
        /// <summary>
        /// 可以客户合并
        /// </summary>
        InterunitMerge = 1048576,
        //
        // 可以直接添加加入公海
        AddNoAudit = 2097152,
        /// <summary>
        /// 导入
        /// </summary>
        Import = 4194304,
        /// <summary>
        /// 接收
        /// </summary>
        Receive = 8388608,
        /// <summary>
        /// None is the empty set. HasFlag(None) returns true for every value, so test a single
        /// right with HasFlag(that right) or a mask such as (rights &amp; OperationRightType.Audit)
        /// != 0; EditSelf | DelSelf, for example, is 2 | 8 = 10.
        /// </summary>
        None = 0,
        /// <summary>
        /// FunctionRight through Book occupy bits 24 to 30 (16777216 to 1073741824), directly above
        /// Receive at bit 23.
        /// </summary>
        FunctionRight = 16777216,
        ChangeStyle = 33554432,
        ViewMine = 67108864,
        ViewFellow = 134217728,
        SignPerson = 268435456,
        OperationAllow = 536870912,
        Book = 1073741824,
        /// <summary>
        /// View, LockView and Attention take 32, 64 and 128, the bits between DelAll = 16 and Print
        /// = 256, though they are declared last. With them, every one of the 32 bits of the int is
        /// assigned to a member.
        /// </summary>
        View = 32,
        LockView = 64,
        Attention = 128,
        /// <summary>
        /// -2147483648 is int.MinValue, the sign bit 1 &lt;&lt; 31, so any combination that
        /// includes Submit is negative and compares below zero. With all 32 bits taken, another
        /// flag needs a wider underlying type.
        /// </summary>
        Submit = -2147483648,
        /// <summary>
        /// 签阅
        /// </summary>
    }

    /// <summary>
    /// Sequential codes, not bit flags: None = 0 is the default, and Allow through Enable follow
    /// NoLimit = 4 as 5 to 10.
    /// </summary>
    public enum SpecialRightType
    {
        None = 0,

        HasRight = 1,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        Guranted = 2,
        NoAccess = 3,
        NoLimit = 4,
        Allow,
        Personal,
        AdminRight,
        AllowSpecialRight,
        Yes,
        Enable,
    }

    /// <summary>
    /// Log action codes: members without a value number on from the previous member, and a block of
    /// alias names near the end reuses values of earlier members.
    /// </summary>
    public enum LogAction
    {
        /// <summary>
        /// Login to DelScheme carry explicit values 0 to 20. From AddRoutine on, numbering is
        /// implicit: AddRoutine is 21, AddScheduleType 24 and SortContractCombox2 183.
        /// </summary>
        Login = 0, LoginOut = 1, DelData = 2, MakeDelFlag = 3, Add = 4, Edit = 5, Move = 6, RightSet = 7, MakeEmployeeInActive = 8,
        MakeEmployeeActive = 9, DataExport = 10, DataImport = 11, AddCategory = 12, EditCategory = 13, DelCategory = 14, MergeCategory = 15,
        AuthorizeCategory = 16, SortCategory = 17, AddScheme = 18, EditScheme = 19, DelScheme = 20, AddRoutine, EditRoutine, DelRoutine,
        AddScheduleType, EditScheduleType, DelScheduleType, SortScheduleType, AddScheduleLevel, EditScheduleLevel,
        DelScheduleLevel, SortScheduleLevel, AddAssessResultType, EditAssessResultType, DelAssessResultType, SortAssessResultType,
        AddInterunitTempleate, EditInterunitTempleate, DelInterunitTempleate, CopyInterunitTempleate, SettingInterunitExport, SettingInterunitValidate,
        AddInterunitRegion, EditInterunitRegion, DelInterunitRegion, SortInterunitRegion, SetDefaultInterunitRegion, ClearDefaultInterunitRegion,
        AddInterunitStyle, EditInterunitStyle, DelInterunitStyle, MergeInterunitStyle, AddInterunitStyleLabel, EditInterunitStyleLabel, DelInterunitStyleLabel,
        SortInterunitStyleLabel, SettingInterunitStyleDetail, SortInterunitStyle,
        LinkManTempleate, SettingSalesTaskTempleate,
        AddSalesTaskStyle, EditSalesTaskStyle, DelSalesTaskStyle, MergeSalesTaskStyle, StageSalesTaskStyle, SortSalesTaskStyle, AddSaleTaskState, EditSaleTaskState, DelSaleTaskState, SortSaleTaskState,
        AddServiceTempleate, EditServiceTempleate, DelServiceTempleate, OnGZLServiceTempleate, OffGZLServiceTempleate, EditGZLServiceTempleate, SettingServiceField,
        AddServiceStyle, EditServiceStyle, DelServiceStyle, MergeServiceStyle, SortServiceStyle,
        AddServiceType, EditServiceType, DelServiceType, SortServiceType,
        AddServiceUrgent, EditServiceUrgent, DelServiceUrgent, SortServiceUrgent,
        AddServiceCombox1, EditServiceCombox1, DelServiceCombox1, SortServiceCombox1,
        AddServiceCombox2, EditServiceCombox2, DelServiceCombox2, SortServiceCombox2,
        AddServiceProecssState, EditServiceProecssState, DelServiceProecssState, SortServiceProecssState,
        AddServiceTopic, EditServiceTopic, DelServiceTopic, SortServiceTopic,
        AddServiceFeeType, EditServiceFeeType, DelServiceFeeType, SortServiceFeeType,
        AddServiceQuality, EditServiceQuality, DelServiceQuality, SortServiceQuality,
        AddServiceKownLedge, EditServiceKownLedge, DelServiceKownLedge, SortServiceKownLedge, SettingServiceSms,
        SettingActivityTempleate, AddActivityType, EditActivityType, DelActivityType, SortActivityType,
        AddActivityTypeTempleate, EditActivityTypeTempleate, DelActivityTypeTempleate,
        AddActivityRecordModeType, EditActivityRecordModeType, DelActivityRecordModeType, SortActivityRecordModeType,
        AddActivityProjtectType, EditActivityProjtectType, DelActivityProjtectType,
        OnGZLActivityTempleate, OffGZLActivityTempleate, SortActivityProjtectType,
        AddFeeCoObjectType, EditFeeCoObjectType, DelFeeCoObjectType, SortFeeCoObjectType,
        AddSingleFeeType, EditSingleFeeType, DelSingleFeeType,
        AddFeeType, EditFeeType, DelFeeType, SortFeeType,
        SettingPriceTempleate,
        AddPriceState, EditPriceState, DelPriceState, SortPriceState,
        AddPriceCombox1, EditPriceCombox1, DelPriceCombox1, SortPriceCombox1,
        AddPriceCombox2, EditPriceCombox2, DelPriceCombox2, SortPriceCombox2,
        AddContractType, EditContractType, DelContractType, SortContractType, SettingContractField, SettingContractDefaultTempleate,
        AddContractTypeTempleate, EditContractTypeTempleate, DelContractTypeTempleate, ContentContractTypeTempleate, NumberContractTypeTempleate,
        AddContractState, EditContractState, DelContractState, SortContractState,
        AddContractCombox1, EditContractCombox1, DelContractCombox1, SortContractCombox1,
        AddContractCombox2, EditContractCombox2, DelContractCombox2, SortContractCombox2,
        /// <summary>
        /// The explicit 184 is exactly one above SortContractCombox2 (183), so the implicit run
        /// before it neither overlaps nor leaves a gap. A member added anywhere above without a
        /// value would push SortContractCombox2 to 184 and make two names share that number.
        /// </summary>
        AddAllCanReport=184, EditAllCanReport, DelAllCanReport, CopyAllCanReport,
        OnAllCanReport, OffAllCanReport, StopAllCanReport,
        AddForm, EditForm, DelForm, CopyForm, UseSetForm,
        AddReport, EditReport, DelReport, AuthorizeReport,
        AddEditorTempleate, EditEditorTempleate, DelEditorTempleate, AuthorizeEditorTempleate,
        AddPostClass, EditPostClass, DelPostClass, SortPostClass,
        AddDepartment, EditDepartment, DelDepartment, SortDepartment,
        SettingEmployeeTempleate, AddEmployeeClass, EditEmployeeClass, DelEmployeeClass, SortEmployeeClass,

        /// <summary>
        /// These three take 217 to 219, continuing from SortEmployeeClass = 216.
        /// </summary>
        AddSalaryBillTempleate,EditSalaryBillTempleate,DelSalaryBillTempleate,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Set = 229,
        Disable = 230,
        许可操作 = 233,
        MarkDelete = 234,
        编辑个人权限设置 = 241,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        RemoveCustomReport = 242,
        /// <summary>
        /// From RemoveCustomReport = 242 to 编辑编辑器模版 = 390 every value is written out, and the run
        /// has no gaps.
        /// </summary>
        AddCustomReport = 243,
        EditCustomReport = 244,
        客户主分类搬移 = 245,
        跟单主分类搬移 = 246,
        跟单主分类删除 = 247,
        服务主分类搬移 = 248,
        服务主分类删除 = 249,
        客户主分类删除删除 = 250,
        客户主分类_添加 = 251,
        跟单主分类_添加 = 252,
        服务主分类_添加 = 253,
        部门_添加 = 254,
        客户主分类_修改 = 255,
        跟单主分类_修改 = 256,
        服务主分类_修改 = 257,
        部门_修改 = 258,
        客户主分类_删除 = 259,
        跟单主分类_删除 = 260,
        服务主分类_删除 = 261,
        客户主分类_修改排序 = 262,
        跟单主分类_修改排序 = 263,
        服务主分类_修改排序 = 264,
        部门_修改排序 = 265,
        RemoveForm = 266,
        CreateForm = 267,
        ModifyForm = 268,
        FormCopy = 269,
        SetLinkmanModeFields = 270,
        SetActiveModeFields = 271,
        Check = 272,
        /// <summary>
        /// Update (273), UPDATE (386) and UpDate (an alias of Edit, 5) differ only in letter case
        /// and carry three different values, so names must be matched with exact case.
        /// </summary>
        Update = 273,
        CreateOpportunityStage = 274,
        EditOpportunityStage = 275,
        WinOpportunityStage = 276,
        LoseOpportunityStage = 277,
        CreateProduct = 278,
        DeleteProduct = 279,
        UpdateProduct = 280,
        CreateContract = 281,
        EditContract = 282,
        DeleteContract = 283,
        Location = 284,
        CreateInterUnitCustomerLead = 285,
        EditInterUnitCustomerLead = 286,
        UpgradeInterUnitCustomerLead = 287,
        CreateInterUnitCustomer = 288,
        EditInterUnitCustomer = 289,
        DeleteInterUnitCustomer = 290,
        CreateInterUnitContact = 291,
        EditInterUnitContact = 292,
        DeleteInterUnitContact = 293,
        OpenTheFrontSupportCase = 294,
        ShutTheFrontSupportCase = 295,
        CreateSupportEngineerTitle = 296,
        EditSupportEngineerTitle = 297,
        DeleteSupportEngineerTitle = 298,
        EditOutSourceNo = 299,
        CreateCustomerPlan = 300,
        EditCustomerPlan = 301,
        AuditCustomerPlan = 302,
        CancelCustomerPlan = 303,
        FinishCustomerPlan = 304,
        DeleteCustomerPlan = 305,
        CreateDaySummary = 306,
        EditDaySummary = 307,
        DelDaySummary = 308,
        AssessmentTypeCodeDay = 309,
        CreateProductLot = 310,
        EditProductLot = 311,
        DeleteProductLot = 312,
        CreateInvoice = 313,
        EditInvoice = 314,
        DeleteInvoice = 315,
        RejectInvoice = 316,
        ReceiveInvoice = 317,
        CreateFavorite = 318,
        EditFavorite = 319,
        DelFavorite = 320,
        FavoriteDocumentDownload = 321,
        FavoriteDocumentView = 322,
        DocumentActOptionConnDoc = 323,
        DocumentActOptionConnWorkFlow = 324,
        DocumentActOptionConnActivity = 325,
        DocumentActOptionConnOpportunity = 326,
        DocumentActOptionConnCustomer = 327,
        DocumentActOptionConnSupportCases = 328,
        OuterDocumentDownload = 329,
        OuterDocumentView = 330,
        CreateQueryPlan = 331,
        EditQueryPlan = 332,
        PublishQueryPlan = 333,
        CreateConfidentialityLevel = 334,
        EditConfidentialityLevel = 335,
        DelConfidentialityLevel = 336,
        CreatePickList = 337,
        EditPickList = 338,
        DelPickList = 339,
        CreateUserActAction = 340,
        EditUserActAction = 341,
        DelUserActAction = 342,
        ToolCreateRemindAction = 343,
        ToolEditRemindAction = 344,
        ToolDelRemindAction = 345,
        CreateRebutActionType = 346,
        EditRebutActionType = 347,
        DelRebutActionType = 348,
        EditRebutActionConfig = 349,
        CreateRejectReason = 350,
        EditRejectReason = 351,
        DelRejectReason = 352,
        CreateContentTemplate = 353,
        EditContentTemplate = 354,
        DelContentTemplate = 355,
        CreateSysSmsTemplate = 356,
        EditSysSmsTemplate = 357,
        DelSysSmsTemplate = 358,
        CreateEventTask = 359,
        EditEventTask = 360,
        CreateEventTaskTempl = 361,
        EditEventTaskTempl = 362,
        CreateMonthTask = 363,
        EditMonthTask = 364,
        CreateMonthTaskTempl = 365,
        EditMonthTaskTempl = 366,
        CreateQuarterTask = 367,
        EditQuarterTask = 368,
        CreateQuarterTaskTempl = 369,
        EditQuarterTaskTempl = 370,
        CreateYearTask = 371,
        EditYearTask = 372,
        CreateYearTaskTempl = 373,
        EditYearTaskTempl = 374,
        ConvertConference = 375,
        NotifyConference = 376,
        // 以下名称供 059/098/111/117 使用（日志按成员名存库，在上面的成员之后编号）
        CRM_CUSTOM_REPORT_AUTHORIZATION = 377,
        CategoryMoveAndMerge = 378,
        CreateBBSCategory = 379,
        CreateSystemTemplateSalaryBill = 380,
        DeleteBBSCategory = 381,
        ModifyOrderSetting = 382,
        STOP = 383,
        Save = 384,
        Setting = 385,
        UPDATE = 386,
        UpdateBBSCategory = 387,
        删除编辑器模版 = 388,
        添加编辑器模版 = 389,
        编辑编辑器模版 = 390,
        /// <summary>
        /// Export and the names below it are aliases that add no new numbers. Delete, DELETE and
        /// Remove equal DelData (2). Modify, MODIFY and UpDate equal Edit (5). ADD, Create, Insert
        /// and New equal Add (4). MarkRemove equals MakeDelFlag (3). Export, ExportData, Exported,
        /// BatchExport and BATCHEXPORT equal DataExport (10). Casting 2 back and calling ToString
        /// returns one of the names for that value, not necessarily DelData.
        /// </summary>
        Export = DataExport,
        Delete = DelData,
        DELETE = DelData,
        Modify = Edit,
        MODIFY = Edit,
        UpDate = Edit,
        ADD = Add,
        Create = Add,
        Insert = Add,
        New = Add,
        Remove = DelData,
        MarkRemove = MakeDelFlag,
        ExportData = DataExport,
        Exported = DataExport,
        BatchExport = DataExport,
        BATCHEXPORT = DataExport,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        Copy = 391,
        排列接口客户标签 = 392,
        删除接口客户标签 = 393,
        创建信息接口客户标签 = 394,
        修改接口客户标签 = 395,
        // 以下名称供 026 的工作流使用：启用（与 Disable 相对）
        Enable = 396,
        // 以下名称供 110 的字典管理（EnumManager）使用（日志按成员名存库，在上面的成员之后编号）
        Insert_Setting_ScheduleStyle = 397,
        /// <summary>
        /// The dictionary-table codes form four blocks of 26 in the same table order: Insert 397 to
        /// 422, Update 423 to 448, Delete 449 to 474 and Sort 475 to 500. A table's codes therefore
        /// sit 26 apart from block to block; Insert_Setting_ScheduleLevel is 398 and
        /// Update_Setting_ScheduleLevel 424.
        /// </summary>
        Insert_Setting_ScheduleLevel = 398,
        Insert_Setting_MyTaskResualt = 399,
        Insert_Setting_SalesTaskClassification1 = 400,
        Insert_ServiceManage_ServiceType = 401,
        Insert_ServiceManage_Type = 402,
        Insert_ServiceManage_Quality = 403,
        Insert_ServiceManage_Class1 = 404,
        Insert_Setting_ServiceProcess1 = 405,
        Insert_ServiceManage_Urgent = 406,
        Insert_ServiceManage_Combox1 = 407,
        Insert_ServiceManage_Combox2 = 408,
        Insert_Setting_ActionStyle = 409,
        Insert_Activity_Classification1 = 410,
        Insert_Activity_Classification2 = 411,
        Insert_Setting_FeeStyle = 412,
        Insert_FeeClassfication = 413,
        Insert_ProvidePrice_Classification = 414,
        Insert_ProvidePrice_Combox = 415,
        Insert_ProvidePrice_Combox2 = 416,
        Insert_Setting_ContractClassfication1 = 417,
        Insert_Setting_ContractClassfication2 = 418,
        Insert_Contract_Combox = 419,
        Insert_Contract_Combox2 = 420,
        Insert_Setting_DutyTable = 421,
        Insert_Setting_ViewScope = 422,
        Update_Setting_ScheduleStyle = 423,
        Update_Setting_ScheduleLevel = 424,
        Update_Setting_MyTaskResualt = 425,
        Update_Setting_SalesTaskClassification1 = 426,
        Update_ServiceManage_ServiceType = 427,
        Update_ServiceManage_Type = 428,
        Update_ServiceManage_Quality = 429,
        Update_ServiceManage_Class1 = 430,
        Update_Setting_ServiceProcess1 = 431,
        Update_ServiceManage_Urgent = 432,
        Update_ServiceManage_Combox1 = 433,
        Update_ServiceManage_Combox2 = 434,
        Update_Setting_ActionStyle = 435,
        Update_Activity_Classification1 = 436,
        Update_Activity_Classification2 = 437,
        Update_Setting_FeeStyle = 438,
        Update_FeeClassfication = 439,
        Update_ProvidePrice_Classification = 440,
        Update_ProvidePrice_Combox = 441,
        Update_ProvidePrice_Combox2 = 442,
        Update_Setting_ContractClassfication1 = 443,
        Update_Setting_ContractClassfication2 = 444,
        Update_Contract_Combox = 445,
        Update_Contract_Combox2 = 446,
        Update_Setting_DutyTable = 447,
        Update_Setting_ViewScope = 448,
        Delete_Setting_ScheduleStyle = 449,
        Delete_Setting_ScheduleLevel = 450,
        Delete_Setting_MyTaskResualt = 451,
        Delete_Setting_SalesTaskClassification1 = 452,
        Delete_ServiceManage_ServiceType = 453,
        Delete_ServiceManage_Type = 454,
        Delete_ServiceManage_Quality = 455,
        Delete_ServiceManage_Class1 = 456,
        Delete_Setting_ServiceProcess1 = 457,
        Delete_ServiceManage_Urgent = 458,
        Delete_ServiceManage_Combox1 = 459,
        Delete_ServiceManage_Combox2 = 460,
        Delete_Setting_ActionStyle = 461,
        Delete_Activity_Classification1 = 462,
        Delete_Activity_Classification2 = 463,
        Delete_Setting_FeeStyle = 464,
        Delete_FeeClassfication = 465,
        Delete_ProvidePrice_Classification = 466,
        Delete_ProvidePrice_Combox = 467,
        Delete_ProvidePrice_Combox2 = 468,
        Delete_Setting_ContractClassfication1 = 469,
        Delete_Setting_ContractClassfication2 = 470,
        Delete_Contract_Combox = 471,
        Delete_Contract_Combox2 = 472,
        Delete_Setting_DutyTable = 473,
        Delete_Setting_ViewScope = 474,
        Sort_Setting_ScheduleStyle = 475,
        Sort_Setting_ScheduleLevel = 476,
        Sort_Setting_MyTaskResualt = 477,
        Sort_Setting_SalesTaskClassification1 = 478,
        Sort_ServiceManage_ServiceType = 479,
        Sort_ServiceManage_Type = 480,
        Sort_ServiceManage_Quality = 481,
        Sort_ServiceManage_Class1 = 482,
        Sort_Setting_ServiceProcess1 = 483,
        Sort_ServiceManage_Urgent = 484,
        Sort_ServiceManage_Combox1 = 485,
        Sort_ServiceManage_Combox2 = 486,
        Sort_Setting_ActionStyle = 487,
        Sort_Activity_Classification1 = 488,
        Sort_Activity_Classification2 = 489,
        Sort_Setting_FeeStyle = 490,
        Sort_FeeClassfication = 491,
        Sort_ProvidePrice_Classification = 492,
        Sort_ProvidePrice_Combox = 493,
        Sort_ProvidePrice_Combox2 = 494,
        Sort_Setting_ContractClassfication1 = 495,
        Sort_Setting_ContractClassfication2 = 496,
        Sort_Contract_Combox = 497,
        Sort_Contract_Combox2 = 498,
        Sort_Setting_DutyTable = 499,
        /// <summary>
        /// 500 is the highest value in LogAction.
        /// </summary>
        Sort_Setting_ViewScope = 500,
    }

    /// <summary>
    /// Terminal bit set: each channel has its own power of two, so one value can hold several
    /// channels at once, for example PCWeb | Iphone = 1 | 16 = 17; NULL = 0 is the empty set.
    /// </summary>
    [Flags]
    public enum LoginStyle
    {
        NULL = 0,
        PCWeb = 1,
        Android = 2,
        MobileWeb = 4,

        PCClient = 8,
        Iphone = 16,
        WeiXinApp = 32,
        // 以下名称供 036/048 的在线用户与消息使用：前三个是上面渠道的别名，其后按未用的二次幂编号
        APP = 64,
        PublicInWindows = 128,
        PhoneInWindows = 256,
        /// <summary>
        /// 任意终端（查询时不按终端过滤）
        /// </summary>
        ALL = -1,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        // 059 的登录硬件绑定：未绑定硬件、只凭用户名登录（无终端标志）

        // 以下名称供 094 的登录流程使用：报名中心（下一个未用的二次幂）
        EnrolmentCenter = 512,
    }

    /// <summary>
    /// Mail states are written out of numeric order. Send = 0 is the default of an unset field,
    /// SendFailed = -2 is the only negative, Sending = 10 is declared first despite its value, and
    /// -1, 3 to 9 and 11 to 14 have no member.
    /// </summary>
    public enum MailType
    {
        Sending = 10,
        Send = 0,
        Reveive = 1,
        Draft = 2,
        SendFailed = -2,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        ReadyToSend = 15,
        // 以下名称供 PubBusiness.Email（144）使用（新成员在上面的成员之后编号）
        SecrecySendMail = 16,
    }

    /// <summary>
    /// Values are powers of two (1, 2, 4) without the Flags attribute, and no member is zero.
    /// </summary>
    public enum MetroShowType
    {
        /// <summary>
        /// 快捷方式
        /// </summary>
        ShortCut=1,
        /// <summary>
        /// 搜索
        /// </summary>
        Search=2,
        /// <summary>
        /// 列表
        /// </summary>
        List=4
    }

    /// <summary>
    /// Small 1, Middle 2 and Big 3 rise with size, so numeric comparison orders them; zero has no
    /// name.
    /// </summary>
    public enum MetroSizeType
    {
        /// <summary>
        /// 小字体
        /// </summary>
        Small=1,
        /// <summary>
        /// 中字体
        /// </summary>
        Middle=2,

        /// <summary>
        /// 大字体
        /// </summary>
        Big=3
    }

    /// <summary>
    /// Default is 1, not 0, so the zero held by an unset field is neither Default nor Windows8.
    /// </summary>
    public enum MyPlatformType
    {
        Default=1,

        Windows8=2
    }

    public enum OperateReportType
    {
        TeamSchedule = 0,
        InterunitManager = 1,
        InterunitAdd = 2,
        SalesTaskAdd = 3,
        SalesTaskStatus = 4,
        ExpectMoney = 5,
        DealMoney = 6,
        FeeStyle = 7,
        FeeEmployee = 8,
        AttendanceDetail = 9,
        /// <summary>
        /// NewUserAdd takes 10 after AttendanceDetail = 9.
        /// </summary>
        NewUserAdd,
    }

    /// <summary>
    /// ModuleRange = 0 is what an unset field holds.
    /// </summary>
    public enum PurviewType
    {
        /// <summary>
        /// 模块权限
        /// </summary>
        ModuleRange = 0,
        /// <summary>
        /// 部门权限
        /// </summary>
        Department = 1,
        /// <summary>
        /// 用户组权限
        /// </summary>
        UserGroup = 2,
        /// <summary>
        /// 人员权限
        /// </summary>
        Employee = 3
    }

    public enum RegisterType
    {
        /// <summary>
        /// Register starts at 1, so zero has no member.
        /// </summary>
        Register=1,
        /// <summary>
        /// 追加登记
        /// </summary>
        RegisterAgain=2
    }

    public enum ReportCompareType
    {
        /// <summary>
        /// Raise = 0 is the default of an unset field.
        /// </summary>
        Raise=0,
        Reduce=1,
        Equal=2
    }

    /// <summary>
    /// 处理状态
    /// </summary>
    public enum RequestState
    {
        /// <summary>
        /// Request = 0 is the default; the other three names are lower case and must be spelled
        /// that way in name lookups.
        /// </summary>
        Request = 0,
        handling = 1,
        breakoff = 2,
        end = 3
    }

    /// <summary>
    /// Year 1, Season 2 and Month 3: a larger value means a shorter period.
    /// </summary>
    public enum SaleTargetType
    {
        YearTarget=1,
        SeasonTarget=2,
        MonthTarget=3
    }

    /// <summary>
    /// Send 0 and Receive 1 are the same numbers MessageDirectionType uses, but the two are
    /// separate types and need an explicit cast between them.
    /// </summary>
    public enum InsideMailDirectionType
    {
        Send = 0,
        Receive = 1
    }

    public enum InspectOperationType
    {
        Inspect = 1,
        AppendRevert = 2,
        ChangeRevert = 3
    }

    public enum IntegralAction
    {
        BBS_AddTopic = 1,
        BBS_ReplyTopic_Replyer = 2,
        BBS_ReplyTopic_Author = 3,
        BBS_SetTopicElite = 4,
        BBS_ThreeToThreeDotFiveStar = 5,
        BBS_ThreeDotFiveToFourStar = 6,
        BBS_FourToFourDotFiveStar = 7,
        BBS_FourDotFiveToFiveStar = 8,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        SetEssens = 9,
        SetScoreLevel = 10,
        // 以下名称供 111 的论坛评分使用：不加积分（不记入积分记录）
        None = 11,
        /// <summary>
        /// 发布记录型活动 and 回帖支持 follow None as 12 and 13.
        /// </summary>
        发布记录型活动,
        回帖支持,
    }

    public enum InterunitDelFlagType
    {
        DelMarkAll = 0,
        DelMark = 1,
        DeleteAll = 2,
        Delete = 3,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        MarkDel = 4,
        Removed = 5,
        /// <summary>
        /// ClerRecover (6) and ClearRecover (9) are separate members with different values.
        /// </summary>
        ClerRecover = 6,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号），按成员名传给存储过程
        ToDel = 7,
        Delete_ABS = 8,
        ClearRecover = 9,
    }

    public enum InterunitDetailObjectType
    {
        BasicInfo = 1,
        Linkman = 2,
        SalesTask = 3,
        SalesRegister = 4,
        Fee = 5,
        Activity = 6,
        Schedule = 7,
        Interunit = 8,
        Service = 9,
        Contract = 10,
        ProPrice = 11,
        BusinessActivity = 12,
        Uploadfile = 13,
        Notepaper = 14,
        Article = 15,
        Report = 16,
        Sms = 17,
        MyTask = 18,
        Email = 19,
        Erp = 20,
        /// <summary>
        /// nocontact (21), nochange (22) and the lower-case names after them are sequential codes.
        /// InterunitListCoObjectType spells similar names as bit flags (NoContact 1, NoChange 2),
        /// so values cannot be cast across.
        /// </summary>
        nocontact = 21,
        nochange = 22,
        saletaskvsum = 23,
        saletasksum = 24,
        lastchange = 25,
        ExtendInfo = 26,
        CallLog = 27,
        Form = 28,
        ChangeItems = 29,
        ShareInfo = 30,
        Remind = 31,
        Gather = 32,
        SignIn = 33,
        Communicate = 34,
        InterunitProduct = 35,
        ExpireFee = 36,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        Knowledge = 37,
        Community = 38,
        OtherProject = 39,
        Together_System = 40,
        Together_Comm = 41,
        Together_Project = 42,
        OperationOrder = 43,
        Task = 44,
        Together = 45,
        WebLink = 46,
        Manage_WIP = 47,
        App_WIP = 48,
        WEB_Comm_ReceiveAndSend = 49,
        WEB_Comm_Receive = 50,
        CallCenter = 51,
        CustomerGPSTrack = 52,
        Expense = 53,
        /// <summary>
        /// Log through Bulletin carry no value and take 54 to 60 after Expense = 53.
        /// </summary>
        Log,
        Opinion,
        Plan,
        Finance,
        Summary,
        Outline,
        Bulletin,
    }

    /// <summary>
    /// Bit set: None = 0 plus single bits 1 to 16, so NoContact | Label = 1 | 16 = 17 selects two
    /// members in one value.
    /// </summary>
    [Flags]
    public enum InterunitListCoObjectType
    {
        None = 0,
        NoContact = 1,
        NoChange = 2,
        SaleTaskvSum = 4,
        SaleTaskSum = 8,
        Label = 16
    }

    public enum InterunitProductSourceType
    {
        Service = 0,
        Sales = 1,
        Creator = 2,
        Fee = 3,
        Contract = 4,
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        Manual = 5,
        /// <summary>
        /// Manual and New take 5 and 6 after Contract = 4.
        /// </summary>
        New = 6,
    }

    public enum InterunitProductStatusType
    {
        /// <summary>
        /// All = -1 lies outside the status codes 0 to 4, so it cannot be mistaken for a real
        /// status.
        /// </summary>
        All = -1,
        Valid = 0,
        AfterSale = 1,
        Remind = 2,
        Upgrade = 3,
        Change = 4
    }

    public enum InterunitReceivableDetailFlag
    {
        /// <summary>
        /// Not a flag set despite the name: values are consecutive from 0 to 5, with All = -1
        /// outside that range.
        /// </summary>
        All = -1,
        TradPrice = 0,
        ContractPrice = 1,
        TradGatherPrice = 2,
        ContractGatherPrice = 3,
        TradAccountPrice = 4,
        ContractAccountPrice = 5
    }

    public enum IsCheckType
    {
        /// <summary>
        /// Checked = 1 is declared first, but Check = 0 is what an unset field holds.
        /// </summary>
        Checked = 1,
        Check = 0
    }

    public enum MessageDirectionType
    {
        Send = 0,
        Receive = 1,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        FromCrm = 2,
    }

    /// <summary>
    /// Values start at 1, so zero has no name.
    /// </summary>
    public enum MobileType
    {
        Android = 1,
        WindowPhone = 2,
        IOS = 3
    }

    public enum MsgGroupType
    {
        Employee = 0,
        Contact = 1,
        Interunit = 2,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        OnlineEmployees = 3,
        OnlineLinkMan = 4,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        CustomerManager = 5,
        UserManager = 6,
        /// <summary>
        /// CRM and General follow UserManager = 6 as 7 and 8.
        /// </summary>
        CRM,
        General,
    }

    public enum NodeStatusType
    {
        IsEdit = 0,
        IsCheckIng = 1
    }

    /// <summary>
    /// Each value equals the number of days its name gives (3, 7, 31), and no member is zero.
    /// </summary>
    public enum PostileDateType
    {
        ThreeDays = 3,
        OneWeek = 7,
        OneMonth = 31
    }

    public enum PostileType
    {
        /// <summary>
        /// All = 0 is the default of an unset field; the other members run from 1 to 20 without
        /// gaps.
        /// </summary>
        All = 0,
        Schedule = 1,
        MyTask = 2,
        SalesTask = 3,
        Service = 4,
        Activity = 5,
        Fee = 6,
        Price = 7,
        Contract = 8,
        Meet = 9,
        CarUse = 10,
        CarMaintain = 11,
        InBill = 12,
        OutBill = 13,
        CarDetectionRecord = 14,
        Interunit = 15,
        Gather = 16,
        Budget = 17,
        BudgetAdjust = 18,
        SalesTarget = 19,
        SalesTargetAdjust = 20
    }

    public enum Postion
    {
        Left = 0,
        Right = 1
    }

    public enum ProductCycleUnitType
    {
        /// <summary>
        /// None = 0 is the default of an unset field.
        /// </summary>
        None = 0,
        Day = 1,
        Month = 2,
        Year = 3
    }

    public enum RemindType
    {
        /// <summary>
        /// OnlyOne = 0 is the default of an unset field.
        /// </summary>
        OnlyOne = 0,
        Day = 1,
        Week = 2,
        Month = 3,
        Year = 4,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Custom = 5,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        年 = 6,
        // 以下名称供 117 的会议/车辆提醒使用：准时提醒一次即只提醒一次，每年一次即按年
        // 以下名称供 003 的客户管理使用（在上面的成员之后编号）
        PERSON = 7,
        /// <summary>
        /// NoRemind takes 8 after PERSON = 7.
        /// </summary>
        NoRemind,
    }

    /// <summary>
    /// Provider codes run from 0 to 6 without gaps; CustormSMS = 0 is the default of an unset
    /// field.
    /// </summary>
    public enum SMSProviderType
    {
        CustormSMS = 0,
        DefaultSMS = 1,
        TenentSMS = 2,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        Aliyun = 3,
        Tencent = 4,
        明道SMS = 5,
        TemplateOnly = 6,
    }

    public enum SMSRecevierType
    {
        /// <summary>
        /// Unkonw = -1 is the only negative code; 7 to 9 have no member between
        /// InterunitCircleMember = 6 and ManualInput = 10.
        /// </summary>
        Unkonw = -1,
        Employee = 1,
        Contact = 2,
        ServiceInerunit = 3,
        ServiceExcutor = 4,
        ServiceWarning = 5,
        InterunitCircleMember = 6,
        ManualInput = 10,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        LinkMan = 11,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        InterunitCircleMembers = 12,
        ServiceProcessor = 13,
        ServiceRating = 14,
        ServiceFeeWarning = 15,
        /// <summary>
        /// Linkman (16) and LinkMan (11) differ only in letter case and are separate members;
        /// Customer after it takes 17.
        /// </summary>
        Linkman = 16,
        Customer,
    }

    public enum SalaryBillPwdType
    {
        MyPwd = 1,
        DtListPwd = 2,
        /// <summary>
        /// SalaryBillPwd takes 3 after DtListPwd = 2.
        /// </summary>
        SalaryBillPwd,
    }

    public enum SaleDataSrcType
    {
        Finish = 1,
        Trade = 2,
        Erp = 3,
        Contract = 4,
        TradeContract = 5
    }

    public enum SalesTaskExceedStateType
    {
        Exceed = 1,
        Normal = 2
    }

    public enum SalesType
    {
        SalesTask = 1,
        SalesExceedList = 2,
        SalesExchange = 3
    }

    public enum ScheduleViewRangeType
    {
        all = 0,
        self = 1,
        tome = 2,
        noend = 3,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Day = 4,
        /// <summary>
        /// ByWeek, DueDate, Weekly and PublicAndToMe take 5 to 8 after Day = 4.
        /// </summary>
        ByWeek,
        DueDate,
        Weekly,
        PublicAndToMe,
    }

    /// <summary>
    /// INSIDE and OUTSIDE start at 1, so zero has no name; Appry takes 4 after Nomal = 3.
    /// </summary>
    public enum SendStatusType
    {
        INSIDE = 1,
        OUTSIDE = 2,
        // 以下名称供 111 的论坛文章使用：送审状态，普通发文 / 申请送审（不走栏目审核）
        Nomal = 3,
        Appry = 4
    }

    public enum ServiceFieldType
    {
        /// <summary>
        /// The Description text is attached through System.ComponentModel.DescriptionAttribute and
        /// is read by reflection on the enum field. ToString returns the member name, not this
        /// text.
        /// </summary>
        [Description("服务部门")]
        ServiceDepartment = 1,
        [Description("服务处理人")]
        ServiceEmployee = 2
    }

    public enum ServiceType
    {
        /// <summary>
        /// Lower-case names starting at 1; zero has no member.
        /// </summary>
        tel = 1,
        scene = 2,
        remote = 3,
        other = 4
    }

    public enum SexType
    {
        /// <summary>
        /// Null is the zero value, so an unset field reads as Null; an enum field itself cannot be
        /// null.
        /// </summary>
        Null = 0,
        Male = 1,
        FeMale = 2,
    }

    /// <summary>
    /// NotSigned = 0 is the default of an unset field, and SignContinue, having no value, takes 3
    /// after Cancel = 2.
    /// </summary>
    public enum SignActionType
    {
        NotSigned = 0,
        Signed = 1,
        Cancel = 2,
        // 以下名称供 118/142 的签收人状态使用：未处理/继续即未签收，签收
        // 以下名称供 117 的单据使用：未签收
        // 以下名称供 139（OA 旧版）的单据使用：未签收
        SignContinue,
    }

    public enum SignInRageType
    {
        Schedule = 1,
        SignIn = 2,
        All = 3
    }

    public enum SignMethodType
    {
        BeforeSign = 0,
        AfterSigned = 1,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Normal = 2,
        OfflineForm = 3,
        Sequence = 4,
        无须签收 = 5,
        /// <summary>
        /// None is 6 here, not 0, so the default of an unset field is BeforeSign = 0, not None.
        /// </summary>
        None = 6,
        /// <summary>
        /// AllSigned and InnerMessage follow None = 6 as 7 and 8.
        /// </summary>
        AllSigned,
        InnerMessage,
    }

    public enum SignStateType
    {
        SignBefore = 0,
        Signing = 1,
        SignPass = 2,
        // 以下名称供 096 的销售目标使用（按成员名存库）：草稿，尚未提交签收
        Draft = 3,
        /// <summary>
        /// Payover takes 4 after Draft = 3.
        /// </summary>
        Payover,
    }

    public enum SmsTemplateCoObject
    {
        /// <summary>
        /// Private = 0 is the default of an unset field; the codes run from 0 to 26 without gaps.
        /// </summary>
        Private = 0,
        ServiceInerunit = 1,
        ServiceExcutor = 2,
        InterunitCircleValidateCode = 3,
        InterunitCircleFailApproved = 4,
        Linkman = 5,
        ServiceFeeWarning = 6,
        InterunitCircleMember = 7,
        Alert = 8,
        CheckApply = 9,
        CheckAgree = 10,
        CheckPass = 11,
        CheckNo = 12,
        CheckNull = 13,
        InterunitCheckNull = 14,
        CheckCancel = 15,
        CheckModify = 16,
        SignApply = 17,
        SignAgree = 18,
        SignPass = 19,
        SignNull = 20,
        SignCancel = 21,
        FlowWritorCommand = 22,
        SequenceCheckNotice = 23,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        SMS_OTHER = 24,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        SMS_TITLE = 25,
        SMS_API = 26,
    }

    public enum Statisfied
    {
        Statisfied1 = 0,
        Statisfied2 = 1,
        UnStatisfied1 = 2,
        UnStatisfied2 = 3
    }

    public enum SystemAlertType
    {
        /// <summary>
        /// AlertType_None = 0 is the default of an unset field.
        /// </summary>
        AlertType_None = 0,
        InterunitNoChange = 1,
        InterunitCoCoSchedule = 2
    }
}
