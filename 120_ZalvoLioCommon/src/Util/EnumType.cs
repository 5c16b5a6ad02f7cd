/*
 * Names the integer codes that pick a category of enumeration data, so callers can pass a typed
 * member where a stored code is expected and cast back with (EnumType)code. Values 0 to 186 are
 * written out; the members after 目标考评结果 carry none, so C# numbers them 187 upward in declaration
 * order, ending with Evaluate at 220. Some members are chosen by their name string, so a rename
 * changes behaviour as a renumbering does. A default variable holds 0, EmployeeClass, and casting
 * an undeclared number such as 500 succeeds without error, so Enum.IsDefined is needed to reject
 * it.
 */
using ZalvoLio.Common.Resources;
namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 枚举类型，使用在账套的EnumData表的EnumTypeno字段数据
    /// </summary>
    public enum EnumType : int
    {
        /// <summary>
        /// EcmEmployee对应表EnumData的EnumTypeno=0 
        /// </summary>
        EmployeeClass = 0,

        /// <summary>
        /// Post对应表EnumData的EnumTypeno=1 
        /// </summary>
        PostClass = 1,

        /// <summary>
        /// SaleTask对应表EnumData的EnumTypeno=2 
        /// </summary>
        SaleTaskCategory = 2,

        /// <summary>
        /// Customer对应表EnumData的EnumTypeno=3 
        /// </summary> 
        CustomerTemplate = 3,

        /// <summary>
        /// General对应表EnumData的EnumTypeno=4 
        /// </summary>
        GeneralContentTemplate = 4,

        /// <summary>
        /// BBS对应表EnumData的EnumTypeno=5 
        /// </summary>
        BBSContentTemplate = 5,

        /// <summary>
        /// EcmTask对应表EnumData的EnumTypeno=6 
        /// </summary>
        TaskContentTemplate = 6,

        /// <summary>
        /// Mail对应表EnumData的EnumTypeno=7 
        /// </summary>
        MailContentTemplate = 7,

        /// <summary>
        /// Activity对应表EnumData的EnumTypeno=8 
        /// </summary>
        ActivityContentTemplate = 8,

        /// <summary>
        /// Fee对应表EnumData的EnumTypeno=9 
        /// </summary>
        FeeContentTemplate = 9,

        /// <summary>
        /// Schedule对应表EnumData的EnumTypeno=10 
        /// </summary>
        ScheduleContentTemplate = 10,

        /// <summary>
        /// Schedule对应表EnumData的EnumTypeno=11 
        /// </summary>
        ScheduleTitle = 11,

        /// <summary>
        /// EcmAssess对应表EnumData的EnumTypeno=12
        /// </summary>
        AssessTemplate = 12,

        /// <summary>
        /// EcmAssess对应表EnumData的EnumTypeno=13
        /// </summary>
        AssessResultType = 13,

        /// <summary>
        /// PrjEventTask对应表EnumData的EnumTypeno=14
        /// </summary>
        EventTaskType = 14,

        /// <summary>
        /// EcmServiceFee对应表EnumData的EnumTypeno=15
        /// </summary>
        ServiceFeeType = 15,

        /// <summary>
        /// EcmActivity对应表EnumData的EnumTypeno=16
        /// </summary>
        ActivityType = 16,

        /// <summary>
        /// EcmContract对应表EnumData的EnumTypeno=17
        /// </summary>
        ContractType = 17,

        /// <summary>
        /// EcmProductClass对应表EnumData的EnumTypeno=18
        /// </summary>
        ProductClass = 18,

        /// <summary>
        /// EcmProduct对应表EnumData的EnumTypeno=19
        /// </summary>
        ProductType = 19,

        /// <summary>
        /// EcmFeeType对应表EnumData的EnumTypeno=20
        /// </summary>
        FeeType = 20,
        /// <summary>
        /// EcmFee对应表EnumData的EnumTypeno=21
        /// </summary>
        FeeCoObjectType = 21,

        /// <summary>
        /// EcmActivity对应表EnumData的EnumTypeno=22
        /// </summary>
        ActivityRecordModeType = 22,

        /// <summary>
        /// EcmProject对应表EnumData的EnumTypeno=23
        /// </summary>
        ActivityProjtectType = 23,
        /// <summary>
        /// EcmProject对应表EnumData的EnumTypeno=24
        /// </summary>
        ServiceProecssState = 24,

        /// <summary>
        /// OaRequest对应表EnumData的EnumTypeno=25
        /// </summary>
        SaleTaskState = 25,

        /// <summary>
        /// OaRequest对应表EnumData的EnumTypeno=26
        /// </summary>
        ContractState = 26,

        /// <summary>
        /// OaRequest对应表EnumData的EnumTypeno=27
        /// </summary>
        PriceState = 27,

        /// <summary>
        /// OaRequest对应表EnumData的EnumTypeno=28
        /// </summary>
        ProductInventoryMethod = 28,

        /// <summary>
        /// OaWorkLog对应表EnumData的EnumTypeno=29
        /// </summary>
        ServiceTopic = 29,

        /// <summary>
        /// OaWorkLog对应表EnumData的EnumTypeno=30
        /// </summary>
        ContactRoleType = 30,

        /// <summary>
        /// OaWorkLog对应表EnumData的EnumTypeno=31
        /// </summary>
        ServiceNotifyState = 31,

        /// <summary>
        /// OaWorkLog对应表EnumData的EnumTypeno=32
        /// </summary>
        LinkManRole = 32,

        /// <summary>
        /// OaWorkLog对应表EnumData的EnumTypeno=33
        /// </summary>
        NewCustomForm = 33,

        /// <summary>
        /// OaWorkLog对应表EnumData的EnumTypeno=34
        /// </summary>
        MsgGroup = 34,

        /// <summary>
        /// OaAccessFeeDetail对应表EnumData的EnumTypeno=35
        /// </summary>
        ServiceQuality = 35,

        /// <summary>
        /// OaRequestDoc对应表EnumData的EnumTypeno=36
        /// </summary>
        ServiceCombox1 = 36,

        /// <summary>
        /// OaRequestDoc对应表EnumData的EnumTypeno=37
        /// </summary>
        ServiceCombox2 = 37,

        /// <summary>
        /// OaRequestDoc对应表EnumData的EnumTypeno=38
        /// </summary>
        PriceCombox1 = 38,

        /// <summary>
        /// OaRequestDoc对应表EnumData的EnumTypeno=39
        /// </summary>
        PriceCombox2 = 39,

        /// <summary>
        /// OaRequestDoc对应表EnumData的EnumTypeno=40
        /// </summary>
        ContractCombox1 = 40,

        /// <summary>
        /// OaRequestDoc对应表EnumData的EnumTypeno=41
        /// </summary> 
        ContractCombox2 = 41,

        /// <summary>
        /// PrjStockProductOut对应表EnumData的EnumTypeno=42
        /// </summary>
        MeetRoomFacility = 42,

        /// <summary>
        /// PrjStockProductOut对应表EnumData的EnumTypeno=43
        /// </summary>
        ScheduleLevel = 43,
        /// <summary>
        /// PrjStockProductOut对应表EnumData的EnumTypeno=44
        /// </summary>
        CustomType = 44,
        /// <summary>
        /// PrjStockProductOut对应表EnumData的EnumTypeno=45
        /// </summary>
        ServiceType = 45,
        /// <summary>
        /// PrjStockProductOut对应表EnumData的EnumTypeno=46
        /// </summary>
        ServiceUrgent = 46,
        /// <summary>
        /// prjActivity对应表EnumData的EnumTypeno=47
        /// </summary>
        ServiceContentTemplate = 47,
        /// <summary>
        /// prjActivity对应表EnumData的EnumTypeno=48
        /// </summary>
        SalesTaskContentTemplate = 48,
        /// <summary>
        /// prjActivity对应表EnumData的EnumTypeno=49
        /// </summary>
        None = 49,

        /// <summary>
        /// Explicit codes continue one by one from here; because each is written out, moving a line
        /// does not change its value, but typing a number already taken creates a second name for
        /// that same value rather than a compile error.
        /// </summary>
        RequestState = 50,

        WorkLeaveType = 51,
        /// <summary>
        /// Schedule日程安排的类型
        /// </summary>
        ScheduleType = 52,

        GatherType = 53,

        /// <summary>
        /// EcmActivity对应表EnumData的EnumTypeno=54
        /// </summary>
        ActivityCombox1 = 54,
        /// <summary>
        /// EcmActivity对应表EnumData的EnumTypeno=55
        /// </summary>
        ActivityCombox2 = 55,

        /// <summary>
        /// InterunitProductCombox1 (56) and InterunitProductComBox1 (106) differ only in the case
        /// of one letter; C# treats them as separate members with separate codes, so a lookup by
        /// name must stay case-sensitive to tell them apart.
        /// </summary>
        InterunitProductCombox1 = 56,
        /// <summary>
        /// A new category takes the next number after the highest code in use, so every existing
        /// value stays unchanged.
        /// </summary>
        InterunitProductCombox2 = 57,

        /// <summary>
        /// 联系人分类1 (CRM_LinkManClassification1)
        /// </summary>
        LinkManClassification1 = 58,

        /// <summary>
        /// 跟单主分类 (CRM_SalesTaskStyle)
        /// </summary>
        SalesTaskStyle = 59,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        LinkManDemandResult = 60,
        /// <summary>
        /// DateStyle (61) and DateType (71) are separate members with separate codes, as are
        /// LinkManStyle (63) and LinkManClassification1 (58); similar names do not mean shared
        /// values.
        /// </summary>
        DateStyle = 61,
        KPIModelStyle = 62,
        LinkManStyle = 63,
        /// <summary>
        /// The seven TemplateType_ members take the consecutive codes 64 to 70, so a range test
        /// such as value &gt;= 64 &amp;&amp; value &lt;= 70 covers exactly this group while the
        /// block stays as written.
        /// </summary>
        TemplateType_Letter = 64,
        TemplateType_SMS = 65,
        TemplateType_WorkNote = 66,
        TemplateType_Email = 67,
        TemplateType_ServiceNotify = 68,
        TemplateType_MeetRoomNotice = 69,
        TemplateType_EMailValidate = 70,
        DateType = 71,
        /// <summary>
        /// The suffix does not follow the code: TypeID2 is 72 and TypeID1 is 73, so ordering these
        /// members by value puts 2 before 1.
        /// </summary>
        TypeID2 = 72,
        TypeID1 = 73,
        SystemMsgStyle = 74,
        EmployStyle = 75,
        DutyType = 76,
        MyTaskStyle = 77,
        FeeClassification1 = 78,
        FeeStyle = 79,
        ServiceProvideMoneyClassification = 80,
        GeneralContactStyle1 = 81,
        /// <summary>
        /// The same holds here: Classification2 is 82, Classification3 is 83 and Classification1 is
        /// 84.
        /// </summary>
        Classification2 = 82,
        Classification3 = 83,
        Classification1 = 84,
        /// <summary>
        /// SystemTemplet_ names appear both here (85, 86) and later (154, 158, 159); they are
        /// spread across the enum, not a contiguous range.
        /// </summary>
        SystemTemplet_ShangPinLeiXing = 85,
        SystemTemplet_HeTongLeiXing = 86,
        SalesTaskClassification1 = 87,
        ServiceProcessClass = 88,
        ActivityProcessClass = 89,
        GeneralContactStyle2 = 90,
        ServiceNoticeStyle = 91,
        ServiceNoticeClass2 = 92,
        FormDesignClassify = 93,
        MessageGroup = 94,
        ServiceState = 95,
        ServiceAdvise = 96,
        FeelingStyle = 97,
        ServiceRESU = 98,
        ServiceProvideMoneyClassify_STAT1 = 99,
        ServiceProvideMoneyClassify_STAT2 = 100,
        ContractManageClassification1 = 101,
        ContractManageClassification2 = 102,
        MeetRoomLevel = 103,
        AttendLeaveType = 104,
        GeneralContactParam1 = 105,
        /// <summary>
        /// This pair (106, 107) is apart from InterunitProductCombox1/2 at 56/57 and from
        /// InterunitProduct1/2 at 163/164: three distinct code pairs with near-identical names.
        /// </summary>
        InterunitProductComBox1 = 106,
        InterunitProductComBox2 = 107,
        GeneralContactParam2 = 108,
        Tag = 109,
        AssignOwnerByMySubordinate = 110,
        // 以下名称供 122 的控件（CrmCommonWidgets/BootsrapClientControlHelper）使用（在上面的成员之后编号）
        Color = 111,
        MailBizAdminDefaultFolder = 112,
        ProArchitecture = 113,
        ProColleagueDivision = 114,
        ProColleagueType = 115,
        ProCreateOrgScale = 116,
        ProCustomerNature = 117,
        SolutionTypeStyle = 118,
        TaskType = 119,
        CustomerType = 120,
        ActionType = 121,
        ExpenseType = 122,
        /// <summary>
        /// Region at 123 ends this group; the next member, CustomType_0, takes 124 and is not the
        /// same member as CustomType at 44.
        /// </summary>
        Region = 123,
        // 员工类型：110 的EnumManager与122 的控件用此名，CRMGetEnum用EmployStyle，同是表CRM_EmployeeStyle
        // 以下名称供 110 的字典管理（EnumManager）与 062 的 UtilityManager 使用（按成员名选表，在上面的成员之后编号）
        CustomType_0 = 124,
        /// <summary>
        /// ActivityStyle (125) differs from Activity_Style (179) and ActivityType (16) only in
        /// spelling; each is its own code.
        /// </summary>
        ActivityStyle = 125,
        DutyTable = 126,
        MyTaskResualt = 127,
        ServiceProcessClass1 = 128,
        ContractClassfication1 = 129,
        ActivityClassification1 = 130,
        ActivityClassification2 = 131,
        ServiceManageClass1 = 132,
        ContractClassfication2 = 133,
        ProvidePriceClassfication = 134,
        ServiceNoticeType = 135,
        ServiceManageQuality = 136,
        ServiceManageCombox1 = 137,
        ServiceManageCombox2 = 138,
        ProvidePriceCombox1 = 139,
        ProvidePriceCombox2 = 140,
        ContractManageCombox1 = 141,
        ContractManageCombox2 = 142,
        ScheduleStyle = 143,
        /// <summary>
        /// NotSet is an ordinary member with code 144, just as None is one with code 49; neither is
        /// the zero value, which is EmployeeClass, so an unassigned variable does not read as
        /// NotSet or None.
        /// </summary>
        NotSet = 144,
        KpiTemplete = 145,
        LinkManClassification2 = 146,
        /// <summary>
        /// Email to Other take 147 to 153, one code each; Email here is separate from
        /// TemplateType_Email at 67.
        /// </summary>
        Email = 147,
        Short_Message = 148,
        Fax = 149,
        FormLetter = 150,
        Letter = 151,
        Signet = 152,
        Other = 153,
        SystemTemplet_Customer = 154,
        /// <summary>
        /// As with Classification1 to 3, the suffixes are out of order: CommodityClassification2 is
        /// 155, CommodityClassification3 is 156 and CommodityClassification1 is 157.
        /// </summary>
        CommodityClassification2 = 155,
        CommodityClassification3 = 156,
        CommodityClassification1 = 157,
        SystemTemplet_Contract = 158,
        SystemTemplet_Employee = 159,
        CustomHtml = 160,
        Pub_MessageGroupMain = 161,
        /// <summary>
        /// WorkAttendanceLeaveType (162) is distinct from AttendLeaveType (104) and WorkLeaveType
        /// (51), though the names are close.
        /// </summary>
        WorkAttendanceLeaveType = 162,
        InterunitProduct1 = 163,
        InterunitProduct2 = 164,
        Chnl_Linkman_Classification1 = 165,
        SaleTask_Status = 166,
        SaleTask_Style = 167,
        /// <summary>
        /// The Service_ members with an underscore (168 to 175) are separate from the unprefixed
        /// ones such as ServiceQuality at 35 and ServiceType at 45.
        /// </summary>
        Service_Classification1 = 168,
        BasicInfo_Feetype = 169,
        Service_Quality = 170,
        Service_Combox1 = 171,
        Service_Combox2 = 172,
        Service_Urgent = 173,
        Service_TypeService = 174,
        Service_Subject = 175,
        Contract_Status = 176,
        Contract_Combox1 = 177,
        Contract_Combox2 = 178,
        Activity_Style = 179,
        Activity_Classification1 = 180,
        Activity_Classification2 = 181,
        Activity_Commbox1 = 182,
        Activity_Commbox2 = 183,
        Product_Combox1 = 184,
        Product_Combox2 = 185,
        /// <summary>
        /// 目标考评结果 is the last member given a value; non-ASCII letters are valid in C# identifiers,
        /// and ToString returns this name unchanged.
        /// </summary>
        目标考评结果 = 186,
        /// <summary>
        /// With no initializer, CostBookFeeType takes the previous value plus one, 187, and each
        /// later member adds one more, so inserting a member here would raise every code below it
        /// by one.
        /// </summary>
        CostBookFeeType,
        ETServiceStyle,
        EnumServiceProcessRealStatus,
        FeeSubjectList,
        Fee_FeeProcess_Style,
        MySaleType,
        PinyinLetter,
        ServiceFlowState,
        /// <summary>
        /// The Chinese-named members follow the same count: 合同状态 is 195 and 服务主题 is 208.
        /// </summary>
        合同状态,
        合同类型,
        合同对应用户,
        合同对应服务,
        报价状态,
        报价对应用户,
        报价对应服务,
        收费项目,
        服务状态,
        服务质量,
        通知签收状态,
        服务对应用户,
        服务对应合同,
        服务主题,
        /// <summary>
        /// FrequencyType is 209, and the software members after it run from 210 (ReportSoftware) to
        /// 216 (OperationSystem).
        /// </summary>
        FrequencyType,
        ReportSoftware,
        OnlineSoftware,
        OptionalSoftWare,
        LoginSoftware,
        Database,
        OtherSoftware,
        OperationSystem,
        CustomerTempletEnum,
        AssessType,
        ServiceRequestStyle,
        /// <summary>
        /// Evaluate is 220; the trailing comma is allowed, and a member added after it would take
        /// 221 without moving any earlier code.
        /// </summary>
        Evaluate,
    }
}
