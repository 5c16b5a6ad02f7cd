/*
 * Supplies fixed Chinese message texts, labels and lookup tables, grouped by feature area into
 * nested static classes under one outer static class. Most members are get-only string properties
 * that return the same literal on every read; a few texts carry {0}/{1} placeholders for
 * string.Format, and the import class builds texts by concatenation. Two nested classes fill
 * public Hashtables in their static constructors, which run once on first use of that nested class
 * only. In those tables, key lookups are exact and case-sensitive, and a missing key yields null
 * rather than an exception. Nothing here keeps state between calls apart from those tables and one
 * Dictionary, which any caller can read or change.
 */
using System.Collections;

namespace ZalvoLio.Common.Resources
{	
    ///<summary>
    /// 页面显示的字符串
    ///</summary>
	public static class UILang
	{	
		#region Base
		/// <summary>
		/// General error and license texts. Each property is get-only and returns a literal, so
		/// unlike a const its text can change here without recompiling callers. Reading one
		/// property never triggers the static constructors of the sibling classes.
		/// </summary>
		public static class Base
		{
            public static string UNKNOWN_ERROR { get { return "未知错误。"; } }
            /// <summary>
            /// Carries one {0} placeholder, so it must be passed through string.Format with at
            /// least one argument; with none, string.Format throws FormatException. Without Format,
            /// the braces show up literally in the text.
            /// </summary>
            public static string LACK_ENUMNAME_DEFINED{ get { return "缺少枚举 {0} 的中文名称定义"; } }
            public static string DATA_ACCESS_ERROR{get{ return "数据库访问错误。"; } }
            public static string CONNSTRING_ISEMPTY {get {return "CRM数据库连接还未设置，无法正常使用，请通过系统工具设置数据库连接。";}}
            public static string USER_SESSION_LOST { get { return "当前用户登陆信息丢失，请重新登陆!"; } }
            public static string ENUMNAME_ISEMPTY { get { return "字典项名称不能为空。"; } }
            public static string ENUMNAME_TOOLEN { get { return "字典项名称长度不能超过20个字符。"; } }
            public static string ENUMTYPE_UNKNOW { get { return "未知字典类型，无法对其进行操作。"; } }
            public static string ENUMTYPE_NOTSET { get { return "还未设置字典类型，无法进行操作。"; } }
            public static string ENUMITEM_NOTEXIST { get { return "字典项不存在或已删除。"; } }
            public static string ENUMITEM_ISEXIST { get { return "字典项名称已存在，不能重复添加。"; } }
            public static string CURRENTUSER_NOTLOGIN { get { return "当前用户未登录或登录信息已丢失，请重新登录。"; } }
            public static string CRMVER_NULL { get { return "无法获取CRM版本信息。"; } }
            public static string CRMVERPACK_NULL { get { return "无法获取CRM版本补丁信息。"; } }
            /// <summary>
            /// Needs two arguments in order: first the required database version, then the
            /// connected one. For example, Format with "5.0" and "4.2" yields a text that says
            /// version 5.0 is required and 4.2 is connected. Swapping them swaps the meaning,
            /// because the placeholder positions are fixed in the literal.
            /// </summary>
            public static string CRMDBVerError {get{ return "数据库版本不符合要求，需要的版本为{0}，连接的数据库版本为{1}";}}
            /// <summary>
            /// Takes a count noun as {0} and a limit number as {1}. For example, Format with a noun
            /// for customers and 100 says a trial build may not exceed 100 of that item.
            /// </summary>
            public static string TrialVer_MAXData_INFO { get { return "试用版产品，{0}数不能超过{1}"; } }
            //产品小工具管理版权判断模块
            public static string CRMVersion_DisabledProductModule { get { return "此版本的CRM产品不能使用产品管理模块。"; } }
            /// <summary>
            /// This and the following CRMVersion_Disabled texts share one sentence pattern and
            /// differ only in the module name. Each says that the current product version cannot
            /// use that module. They carry no placeholders, so they can be shown as they stand.
            /// </summary>
            public static string CRMVersion_DisabledServiceModule { get { return "此版本的CRM产品不能使用服务管理模块。"; } }
            public static string CRMVersion_DisabledInterunitModule { get { return "此版本的CRM产品不能使用客户管理模块。"; } }
            public static string CRMVersion_DisabledSalesTaskModule { get { return "此版本的CRM产品不能使用销售管理模块。"; } }
            public static string CRMVersion_DisabledActivityModule { get { return "此版本的CRM产品不能使用工作活动管理模块。"; } }
            public static string CRMVersion_DisabledFeeModule { get { return "此版本的CRM产品不能使用费用管理模块。"; } }
            public static string CRMVersion_DisabledPriceModule { get { return "此版本的CRM产品不能使用报价管理模块。"; } }
            public static string CRMVersion_DisabledContractModule { get { return "此版本的CRM产品不能使用合同管理模块。"; } }
            public static string CRMVersion_DisabledWorkFlowModule { get { return "此版本的CRM产品不能使用工作流管理模块。"; } }
            public static string CRMVersion_DisabledCustomerReportModule { get { return "此版本的CRM产品不能使用自定义报表模块。"; } }
            public static string CRMVersion_DisabledMyTaskModule { get { return "此版本的CRM产品不能使用目标管理模块。"; } }
            public static string CRMVersion_DisabledScheduleModule { get { return "此版本的CRM产品不能使用日程管理模块。"; } }
            public static string CRMVersion_DisabledOAModule { get { return "此版本的CRM产品不能使用资源管理模块。"; } }
            public static string CRMVersion_DisabledCompanyPlatformModule { get { return "此版本的CRM产品不能使用公司平台模块。"; } }
            public static string CRMVersion_DisabledEventTaskModule { get { return "此版本的CRM产品不能使用任务分派模块。"; } }

            /// <summary>
            /// Has one {0} slot, which sits inside Chinese quotation marks in the text and receives
            /// the name of the required component.
            /// </summary>
            public static string NOTFIND_SERVICEFILE { get { return "没有找到指定的服务组件，所需组件名称“{0}”。"; } }
            public static string NOTFIND_RTXSDK { get { return "服务器上没有安装腾讯通RTX 2011 SDK。"; } }
            public static string NOTGOADMINPAGE { get { return "对不起，您没有权限。"; } }
            public static string CRMVersion_DisabledGatherModule { get { return "此版本的CRM产品不能使用收款管理模块。"; } }
            public static string CRMVersion_DisabledWorkLeaveModule { get { return "考勤管理模块需单独购买，请咨询010-55550100。"; } }

            //客户圈错误消息
            public static string CRMCircle_NoRegisterApproved { get { return "你好，未找到你的注册信息，请扫码验证后再操作。"; } }
            /// <summary>
            /// These texts cover the registration review states for outside circle members, plus
            /// two access refusals: one for outside members and one for internal staff. They are
            /// plain literals with no placeholders.
            /// </summary>
            public static string CRMCircle_FailApproved { get { return "你好，你提交的注册信息审核未通过，请联系管理员。"; } }
            public static string CRMCircle_PostApproved { get { return "你好，你提交的注册信息需修改后重新提交，请重新扫码验证。"; } }
            public static string CRMCircle_NotApproved { get { return "你好，你提交的注册信息正在审核阶段，请耐心等待。"; } }
            public static string CRMCircle_OutSideCannotAccess { get { return "客户圈客户不能访问该应用。"; } }
            public static string CRMCircle_InSideCannotAccess { get { return "内部职员不能访问该应用。"; } }
		}
		#endregion

        #region Form
        /// <summary>
        /// Holds one text for an associated form that could not be found.
        /// </summary>
        public static class Form
        {
            /// <summary>
            /// Plain literal; it says the linked form may have been deleted.
            /// </summary>
            public static string COFORM_NOTFIND { get { return "没有找到指定的关联表单，它有可能已被删除。"; } }
        }
        #endregion

        #region 短信
        /// <summary>
        /// SMS service, configuration, permission and daily-limit texts. Only SENDSMS_CountLimit
        /// has a placeholder.
        /// </summary>
        public static class SMS
        {
            public static string SMSServiceLoadFailed { get { return "短信服务加载失败。"; } }
            public static string SMSConfigLoadFailed { get { return "短信配置加载加载失败。"; } }
            public static string SMSServiceIsDisabled { get { return "短信服务没有启用。"; } }
            public static string SMSNotConfigUserName { get { return "短信账号没有配置。"; } }
            public static string SMSGROUPNAMESAME { get { return "已存在相同名称的短信组。"; } }
            public static string SMSACCOUNT_ISEMPTY {get{ return "没有设置短信账号。";}}

            public static string SENDSMS_NORIGHT { get { return "您没有发送短信的权限。"; } }
            /// <summary>
            /// Plain literal for an empty mobile number. The next text, the daily count limit,
            /// takes the remaining sendable count as {0}; for example, 5 gives a text saying only 5
            /// more may be sent today.
            /// </summary>
            public static string SENDSMS_MobileNum_Empty { get { return "手机号码为空。"; } }
            /// <summary>
            /// 短信数超出今日限制，当前可发短信数为{0} 
            /// </summary>
            public static string SENDSMS_CountLimit { get { return "短信数超出今日限制，当前可发短信数为{0}。"; } }
        }
        /// <summary>
        /// A non-static class that holds only const tokens, each wrapped in dollar signs, for
        /// replacement in SMS template text. Because these are const, their values are copied into
        /// any assembly that uses them at compile time, so changing one here needs those callers to
        /// be rebuilt. This differs from the get-only properties elsewhere.
        /// </summary>
        public class SmsContentReplaceParam
        {
            /// <summary>
            /// Customer tokens. Each token is a full dollar-delimited string, so a plain string
            /// Replace of the whole token leaves unrelated dollar signs in a template untouched.
            /// </summary>
            public const string InterunitName = "$客户名称$";
            public const string InterunitAddress = "$客户地址$";

            /// <summary>
            /// Contact person tokens: name, sex and phone.
            /// </summary>
            public const string LinkManName = "$联系人名称$";
            public const string LinkManSex = "$联系人性别$";
            public const string LinkManMobile = "$联系人电话$";

            /// <summary>
            /// Service record tokens: subject, content, description, handler, handler mobile and
            /// response time. Each constant must stay distinct from every other token, or one
            /// replacement would consume another's placeholder.
            /// </summary>
            public const string ServiceSubject = "$服务主题$";
            public const string ServiceContent = "$服务内容$";
            public const string ServiceNote = "$服务描述$";
            public const string ServiceExcutor = "$服务处理人$";
            public const string ServiceExcutorMobile = "$服务处理人手机$";
            public const string ServiceRequestDate = "$响应时间$";

            /// <summary>
            /// Service charge tokens: the product, the fee type, and the fee start and end dates.
            /// </summary>
            public const string ServiceChargeProduct = "$产品名称$";
            public const string ServiceChargeProject = "$费用类型$";
            public const string ServiceFeeStartDate = "$费用开始日期$";
            public const string ServiceFeeEndDate = "$费用到期日期$";

            /// <summary>
            /// Reminder tokens: the creator, the person reminded, the linked item and the linked
            /// item's subject.
            /// </summary>
            public const string AlertCreator = "$提醒创建人$";
            public const string AlertPerson = "$提醒人$";
            public const string AlertCoObject = "$提醒关联项$";
            public const string AlertCoObjectSubject = "$提醒关联项主题$";
        }
        #endregion

        #region CrmCommonWidgets
        /// <summary>
        /// Common widget texts plus two lookup tables that the static constructor fills. Field
        /// initializers run before the static constructor body, so both Hashtables already exist
        /// when the constructor calls Add on them. If any Add in the constructor throws, for
        /// example on a duplicate key, the runtime wraps it in a TypeInitializationException. Every
        /// later use of any member of this class then fails as well.
        /// </summary>
        public static class CrmCommonWidgets
        {
            /// <summary>
            /// Two-level table. The outer key is a type name such as SignStateType, and the value
            /// is an inner Hashtable that maps member key text to a display label. Because
            /// Hashtable stores object, a reader must cast the outer value to Hashtable. For
            /// example, casting the entry for SignStateType and indexing it with SignPass yields
            /// the label for signing completed. An unknown outer key returns null, and indexing
            /// that null throws NullReferenceException.
            /// </summary>
            public static Hashtable NAMED_ENUMNAME_DICT = new Hashtable();
            /// <summary>
            /// 字典列表
            /// </summary>
            public static Hashtable DYNAMIC_ENUMTYPE_NAMES = new Hashtable();
            /// <summary>
            /// Plain date validation texts. The third one covers an end date earlier than the start
            /// date.
            /// </summary>
            public static string DATE_FORMAT_ERROR { get { return "此日期格式不正确。"; } }
            public static string DATE_NOTEMPTY { get { return "必须选择一个日期。"; } }
            public static string DATE_LESS_STARTDATE { get { return "终止日期不得早于起始日期。"; } }
            public static string NO_SELECT_EXPORTCOLUMN {get {return "至少选择一个需要导出的资料。";}}
            /// <summary>
            /// Unlike the other properties, this one computes its text on every read. It formats
            /// DateTime.Now as eight digits (year, month, day) using the current culture and wraps
            /// them in full-width parentheses after the label. Two reads either side of midnight
            /// therefore give different file names.
            /// </summary>
            public static string EMPLOYEE_EXPORT_FILENAME { get { return string.Format("职员导出数据({0})",System.DateTime.Now.ToString("yyyyMMdd")); } }
            /// <summary>
            /// Same pattern as the employee export name, with the customer label instead. The date
            /// part is evaluated at the moment of the read, not once per process.
            /// </summary>
            public static string INTERUNITEMPLOYEE_EXPORT_FILENAME { get { return string.Format("客户导出数据({0})",System.DateTime.Now.ToString("yyyyMMdd")); } }
            public static string REMINDMESSAGE_NOTEMPTY { get { return "提醒消息不能为空。"; } }
	        /// <summary>
	        /// Texts for moving an ordered item past either end of its list.
	        /// </summary>
	        public static string MOVEUP_ORDER_ALREADYISFIRST { get { return "已经显示在最前面，不能再往上移动。"; } }
	        public static string MOVEDOWN_ORDER_ALREADYISLAST { get { return "已经显示在最后面，不能再往下移动。"; } }
            

            #region 静态构造函数
            /// <summary>
            /// Runs once, before the first access to any static member of CrmCommonWidgets. It
            /// fills DYNAMIC_ENUMTYPE_NAMES, then builds each inner table of NAMED_ENUMNAME_DICT in
            /// turn. Each Add uses Hashtable.Add, which throws on a key that already exists, so
            /// every key must be unique within its own table.
            /// </summary>
            static CrmCommonWidgets()
            {
                //初始化动态枚举名称
                DYNAMIC_ENUMTYPE_NAMES.Add("EmployeeClass", "员工类别");
                // Flat map from a dictionary type key to its display name. Values are plain
                // strings, with no nesting. As with any Hashtable, enumerating it does not follow
                // the order of these Add calls. A list built by iteration therefore needs its own
                // sort if order matters.
                DYNAMIC_ENUMTYPE_NAMES.Add("PostClass", "岗位类别");
                DYNAMIC_ENUMTYPE_NAMES.Add("SaleTaskCategory", "跟单主分类");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceCategory", "服务主分类");
                DYNAMIC_ENUMTYPE_NAMES.Add("CustomerTemplate", "客户模版");
                DYNAMIC_ENUMTYPE_NAMES.Add("GeneralContentTemplate", "通用模版列表");
                DYNAMIC_ENUMTYPE_NAMES.Add("BBSContentTemplate", "公司平台模版列表");
                DYNAMIC_ENUMTYPE_NAMES.Add("TaskContentTemplate", "目标模版列表");
                DYNAMIC_ENUMTYPE_NAMES.Add("MailContentTemplate", "邮件模版列表");
                DYNAMIC_ENUMTYPE_NAMES.Add("ActivityContentTemplate", "工作活动模版列表");
                DYNAMIC_ENUMTYPE_NAMES.Add("FeeContentTemplate", "费用模版列表");
                DYNAMIC_ENUMTYPE_NAMES.Add("ScheduleContentTemplate", "日程模版列表");
                DYNAMIC_ENUMTYPE_NAMES.Add("ScheduleTitle", "日程主题");
                DYNAMIC_ENUMTYPE_NAMES.Add("ScheduleType", "日程类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("AssessTemplate", "考评模版列表");
                DYNAMIC_ENUMTYPE_NAMES.Add("AssessResultType", "考核结果类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("EventTaskType", "任务分派类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceFeeType", "服务费用类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("ActivityType", "活动类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("ContractType", "合同类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("ProductClass", "产品种类");
                DYNAMIC_ENUMTYPE_NAMES.Add("ProductType", "产品类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("FeeType", "费用科目");
                DYNAMIC_ENUMTYPE_NAMES.Add("FeeCoObjectType", "费用关联项目类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("ActivityRecordModeType", "记录方式");
                DYNAMIC_ENUMTYPE_NAMES.Add("ActivityProjtectType", "项目类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("ActivityCombox1", "下拉字段1");
                DYNAMIC_ENUMTYPE_NAMES.Add("ActivityCombox2", "下拉字段2");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceProecssState", "服务处理状态");
                DYNAMIC_ENUMTYPE_NAMES.Add("SaleTaskState", "销售跟单状态");
                DYNAMIC_ENUMTYPE_NAMES.Add("ContractState", "合同状态");
                DYNAMIC_ENUMTYPE_NAMES.Add("PriceState", "报价状态");
                DYNAMIC_ENUMTYPE_NAMES.Add("ProductInventoryMethod", "存货方式");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceTopic", "服务主题");
                // From here on the entries cover contact roles, notification states, forms and
                // numbered dropdown fields for several modules. Keys ending in 1 and 2 name
                // separate dropdown fields.
                DYNAMIC_ENUMTYPE_NAMES.Add("CommonPersonalGroup", "常用人组");//新增加的 以下下拉框
                DYNAMIC_ENUMTYPE_NAMES.Add("ContactRoleType", "联系人角色类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceNotifyState", "服务通知状态");
                DYNAMIC_ENUMTYPE_NAMES.Add("LinkManRole", "联系人角色");
                DYNAMIC_ENUMTYPE_NAMES.Add("NewCustomForm", "新自定义表单");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceQuality", "服务质量");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceCombox1", "服务下拉框1");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceCombox2", "服务下拉框2");
                DYNAMIC_ENUMTYPE_NAMES.Add("PriceCombox1", "报价下拉框1");
                DYNAMIC_ENUMTYPE_NAMES.Add("PriceCombox2", "报价下拉框2");
                DYNAMIC_ENUMTYPE_NAMES.Add("ContractCombox1", "合同下拉框1");
                DYNAMIC_ENUMTYPE_NAMES.Add("ContractCombox2", "合同下拉框2");
                DYNAMIC_ENUMTYPE_NAMES.Add("MeetRoomFacility", "会议室设备");
                DYNAMIC_ENUMTYPE_NAMES.Add("ScheduleLevel", "日程等级");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceType", "服务类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceUrgent", "紧急程度");
                DYNAMIC_ENUMTYPE_NAMES.Add("ServiceQuestionClassification", "服务问题分类");
                DYNAMIC_ENUMTYPE_NAMES.Add("WorkLeaveType", "请假类型");
                DYNAMIC_ENUMTYPE_NAMES.Add("InterunitProductCombox1", "客户产品下拉框1");
                // Last flat entry. One shared local then serves as a scratch reference for
                // building each inner table below.
                DYNAMIC_ENUMTYPE_NAMES.Add("InterunitProductCombox2", "客户产品下拉框2");
                //枚举项名称
                Hashtable			hTableTmp1	=	null;
                //字段配置 ----> 审批状态类型
                hTableTmp1 = new Hashtable();
                // The table for approval states. It is created fresh just before these Adds, so
                // its entries cannot mix with another type's entries.
                hTableTmp1.Add("CheckBefore", "审批前");
                hTableTmp1.Add("Checking", "审批中");
                hTableTmp1.Add("CheckPass", "已批准");
                hTableTmp1.Add("CheckFailure", "已否决");
                hTableTmp1.Add("CheckFailureHistrory", "否决过程");
                hTableTmp1.Add("WithoutCheck", "无需审批");
                // The inner table is stored by reference, not copied. Later changes made through
                // the outer dictionary are therefore visible to every reader.
                NAMED_ENUMNAME_DICT.Add("CheckStateType", hTableTmp1);
                //字段配置 ----> 客户快捷查询类型
                hTableTmp1 = new Hashtable();
                // Quick customer query kinds: linked or not linked to a schedule, changed or
                // unchanged, and new.
                hTableTmp1.Add("NoContact", "未关联日程");
                hTableTmp1.Add("Contact", "已关联日程");
                hTableTmp1.Add("NoChange", "未变化");
                hTableTmp1.Add("Change", "已变化");
                hTableTmp1.Add("Add", "新增");
                // Each block ends by storing its table under a key that is unique in the outer
                // dictionary. A second Add with the same outer key would throw during type
                // initialization.
                NAMED_ENUMNAME_DICT.Add("CustomerQuickQueryType", hTableTmp1);
                //字段配置 ----> 签收状态类型
                hTableTmp1 = new Hashtable();
                // Signing states: not signed, signing in progress, and signed.
                hTableTmp1.Add("SignBefore", "未签收");
                hTableTmp1.Add("Signing", "签收中");
                hTableTmp1.Add("SignPass", "签收完成");
                NAMED_ENUMNAME_DICT.Add("SignStateType", hTableTmp1);

                // This block has no heading comment. It builds the payment collection source
                // types, which are contract-based and trade-record-based.
                hTableTmp1 = new Hashtable();
                hTableTmp1.Add("Contract", "合同收款");
                hTableTmp1.Add("SalesRecord", "交易记录收款");
                // Stored under GatherType. The two inner keys are Contract and SalesRecord.
                NAMED_ENUMNAME_DICT.Add("GatherType", hTableTmp1);

                //字段配置 ----> 收藏类型
                hTableTmp1 = new Hashtable();
                // Favorite item kinds. The keys Bbs, Interunit, Linkman, Employee and Commodity
                // are kept in this exact spelling and case, and lookups must match it.
                hTableTmp1.Add("Bbs", "文章");
                hTableTmp1.Add("Interunit", "客户");
                hTableTmp1.Add("Linkman", "联系人");
                hTableTmp1.Add("Employee", "职员");
                hTableTmp1.Add("Commodity", "产品");
                // A new scratch table is assigned before each block. Without that new Hashtable,
                // the next Adds would land in the table already stored here and could throw on
                // shared keys such as Add or Cancel.
                NAMED_ENUMNAME_DICT.Add("FavoriteType", hTableTmp1);


                //工作流管理 ---->审批方法
                hTableTmp1 = new Hashtable();
                // Parallel versus sequential approval routing.
                hTableTmp1.Add("Simultaneity", "并行送批");
                hTableTmp1.Add("Sequence", "串行送批");
                NAMED_ENUMNAME_DICT.Add("CheckMethodType", hTableTmp1);

                //工作流管理 ---->处理方式
                hTableTmp1 = new Hashtable();
                hTableTmp1.Add("Agree", "同意");
                hTableTmp1.Add("Refuse", "否决");
                // The key Checking appears in both this table and the approval state table, with
                // different labels. The label therefore depends on which outer key is used first.
                hTableTmp1.Add("Checking", "待审");
                hTableTmp1.Add("Cancel", "忽略");
                NAMED_ENUMNAME_DICT.Add("CheckActionType", hTableTmp1);

                //工作流管理 ---->是否已审批
                hTableTmp1 = new Hashtable();
                hTableTmp1.Add("Checked", "已审批");
                hTableTmp1.Add("Check", "未审批");
                // Note that the key Check means not yet approved in this table, while Checked
                // means approved.
                NAMED_ENUMNAME_DICT.Add("IsCheckType", hTableTmp1);

                //工作流管理 ---->签收方式
                hTableTmp1 = new Hashtable();
                // Whether signing happens before or after approval.
                hTableTmp1.Add("BeforeSign", "审批前签收");
                hTableTmp1.Add("AfterSigned", "审批后签收");
                NAMED_ENUMNAME_DICT.Add("SignMethodType", hTableTmp1);

                //工作流管理 ---->处理方式
                hTableTmp1 = new Hashtable();
                hTableTmp1.Add("Signed", "已签收");
                hTableTmp1.Add("NotSigned", "未签收");
                hTableTmp1.Add("Cancel", "忽略");
                // The keys here are Signed, NotSigned and Cancel. They are separate from the
                // SignStateType keys, so the two tables cannot be used interchangeably.
                NAMED_ENUMNAME_DICT.Add("SignActionType", hTableTmp1);


                //工作流管理 ---->相关人员类型
                hTableTmp1 = new Hashtable();
                // Roles of people linked to a flow: the applicant, a signer and an approver.
                hTableTmp1.Add("Principal", "申报人");
                hTableTmp1.Add("Sign", "签收");
                hTableTmp1.Add("Check", "审批");
                NAMED_ENUMNAME_DICT.Add("FlowCoEmployeeType", hTableTmp1);
                //工作流管理 ---->文档排序管理
                hTableTmp1 = new Hashtable();
                // Sort options for attached files: upload time, category, size and name.
                hTableTmp1.Add("UploadTime", "上传时间");
                hTableTmp1.Add("Category", "栏目类型");
                hTableTmp1.Add("FileSize", "文件尺寸");
                hTableTmp1.Add("FileName", "文件名");
                NAMED_ENUMNAME_DICT.Add("AnnexFileOrderType", hTableTmp1);
                //工作流管理 ---->文档类型
                hTableTmp1 = new Hashtable();
                // File kinds for attachments: Office files, pictures and everything else.
                hTableTmp1.Add("OfficeFile", "Office文件");
                hTableTmp1.Add("Picture", "图片");
                hTableTmp1.Add("Other", "其它");
                NAMED_ENUMNAME_DICT.Add("AnnexFileType", hTableTmp1);

                hTableTmp1 = new Hashtable();
                // Application modules, keyed by English module names. A separate SoftWareMoudle
                // table further down uses short keys ending in _Moudle instead.
                hTableTmp1.Add("CompanyPlatform", "公司平台");
                hTableTmp1.Add("CustomerManage", "客户管理");
                hTableTmp1.Add("SaleManage", "销售管理");
                hTableTmp1.Add("ProductManage", "产品管理");
                hTableTmp1.Add("ContractManage", "合同管理");
                hTableTmp1.Add("PriceManage", " 报价管理");
                hTableTmp1.Add("ServiceManage", "服务管理");
                hTableTmp1.Add("ServiceProcess", "服务处理");
                hTableTmp1.Add("FeeManage", "费用管理");
                hTableTmp1.Add("ActivityManage", "工作活动");
                NAMED_ENUMNAME_DICT.Add("ApplicationModuleType", hTableTmp1);

                //考评管理 ---->考评分值类型
                hTableTmp1 = new Hashtable();
                // Scoring scales of 5, 10 and 100 points. The key is M followed by the maximum
                // score.
                hTableTmp1.Add("M5", "5分制");
                hTableTmp1.Add("M10", "10分制");
                hTableTmp1.Add("M100", "100分制");
                NAMED_ENUMNAME_DICT.Add("AssessScoreModeType", hTableTmp1);

                //任务分派 ---->自评打分类型
                hTableTmp1 = new Hashtable();
                // These keys are lower case: writed for filled in and write for not filled in. The
                // Hashtable default comparer is case-sensitive, so Writed would not be found.
                hTableTmp1.Add("writed", "已填写");
                hTableTmp1.Add("write", "未填写");
                NAMED_ENUMNAME_DICT.Add("WriteStateType", hTableTmp1);

                //工作流管理 ---->流程状态
                hTableTmp1 = new Hashtable();
                // Workflow instance states, from before approval through handling, approval, veto,
                // stop on timeout and plain stop.
                hTableTmp1.Add("Begin", "审批前");
                hTableTmp1.Add("Handling", "审批中");
                hTableTmp1.Add("End", "已批准");
                hTableTmp1.Add("Veto", "已否决");
                hTableTmp1.Add("TimeOutStop", "超时终止");
                hTableTmp1.Add("Stop", "终止");
                NAMED_ENUMNAME_DICT.Add("FlowStatusType", hTableTmp1);
                //客户管理 ---->客户明细对象类别
                hTableTmp1 = new Hashtable();
                // Tabs or objects that can be linked to a customer detail. Several keys, such as
                // Contract, Schedule and Fee, also appear in other tables with labels of their
                // own.
                hTableTmp1.Add("Detail", "客户明细");
                hTableTmp1.Add("Contact", "联系人");
                hTableTmp1.Add("Sales", "关联交易");
                hTableTmp1.Add("SaleTask", "关联跟单");
                hTableTmp1.Add("Fee", "关联费用");
                hTableTmp1.Add("Activity", "关联活动");
                hTableTmp1.Add("Services", "关联服务");
                hTableTmp1.Add("Schedule", "关联日程");
                hTableTmp1.Add("Customer", "关联客户");
                hTableTmp1.Add("Contract", "关联合同");
                hTableTmp1.Add("ShortMessage", "关联短信");
                hTableTmp1.Add("Mail", "关联邮件");
                hTableTmp1.Add("Price", "关联报价");
                hTableTmp1.Add("Annex", "关联附件");
                hTableTmp1.Add("Note", "关联便签");
                hTableTmp1.Add("Article", "关联文章");
                hTableTmp1.Add("Task", "关联目标");
                hTableTmp1.Add("Exchange", "关联往来");
                hTableTmp1.Add("Telephone", "关联来电");
                hTableTmp1.Add("WorkFlow", "关联工作流");
                hTableTmp1.Add("Form", "关联表单");
                NAMED_ENUMNAME_DICT.Add("CustomerAssociatedObjectType", hTableTmp1);
                //我的桌面---为控件命名
                hTableTmp1 = new Hashtable();
                // Desktop widget keys. These must match the key text used wherever widgets are
                // looked up, including its spelling and case, since nothing here normalises keys.
                hTableTmp1.Add("ScheduleWidget", "工作视图");
                hTableTmp1.Add("TaskWidget", "未完任务分派");
                hTableTmp1.Add("ConcernWidget", "我的关注");
                hTableTmp1.Add("InspectWidget", "我的检视");
                hTableTmp1.Add("InspectedWidget", "我的待检视");
                hTableTmp1.Add("PostileWidget", "相关批注");
                hTableTmp1.Add("BirthdayWidge", "生日提醒");
                hTableTmp1.Add("ToDoWidget", "待审待签");
                hTableTmp1.Add("NewsWidget", "栏目文章");
                hTableTmp1.Add("WithMy", "我的相关文章");
                hTableTmp1.Add("OuterTopic", "环球风采");
                hTableTmp1.Add("HotTopic", "热点文章");
                hTableTmp1.Add("RemindCalendar", "本周提醒");
                hTableTmp1.Add("CommonWorkFlow", "常用工作流");
                hTableTmp1.Add("InterunitWarning", "客户预警");
                hTableTmp1.Add("CommTool", "工具栏");
                NAMED_ENUMNAME_DICT.Add("Widget", hTableTmp1);

                //自定义表单 ---->表单字段类型
                hTableTmp1 = new Hashtable();
                // Field kinds for custom forms, covering text boxes, option boxes, number and date
                // inputs, and a selector for each business object. The last key carries a
                // FieldType_ prefix, unlike the others.
                hTableTmp1.Add("ShortTextbox", "单行文本");
                hTableTmp1.Add("LongTextbox", "多行文本");
                hTableTmp1.Add("SmallText", "小文本");
                hTableTmp1.Add("DropDownList", "下拉选择框");
                hTableTmp1.Add("Radiobox", "单选框");
                hTableTmp1.Add("Checkbox", "复选框");
                hTableTmp1.Add("NumberTextbox", "数字输入框");
                hTableTmp1.Add("DatetimeTextbox", "日期输入框");
                hTableTmp1.Add("CustomerSelectBox", "客户选择框");
                hTableTmp1.Add("ContactSelectBox", "联系人选择框");
                hTableTmp1.Add("EmployeeSelectBox", "员工选择框");
                hTableTmp1.Add("DepartmentSelectBox", "部门选择框");
                hTableTmp1.Add("ProductSelectBox", "产品选择框");
                hTableTmp1.Add("RemarkTextbox", "备注文本框");
                hTableTmp1.Add("PictureSelectBox", "图片选择框");
                hTableTmp1.Add("TreeSelectBox", "树型选选择框");
                hTableTmp1.Add("EmployeeCoBox", "职员关联选择框");
                hTableTmp1.Add("TimeBox", "时刻");
                hTableTmp1.Add("CurrentUser", "当前用户");
                hTableTmp1.Add("MobildPhone", "手机");
                hTableTmp1.Add("MyTaskSelectBox", "目标选择框");
                hTableTmp1.Add("ScheduleSelectBox", "日程选择框");
                hTableTmp1.Add("SalesTaskSelectBox", "跟单选择框");
                hTableTmp1.Add("SalesRegisterSelectBox", "交易选择框");
                hTableTmp1.Add("ActivitySelectBox", "工作活动选择框");
                hTableTmp1.Add("FeeSelectBox", "费用选择框");
                hTableTmp1.Add("ContractSelectBox", "合同选择框");
                hTableTmp1.Add("PriceSelectBox", "报价选择框");
                hTableTmp1.Add("ServiceSelectBox", "服务选择框");
                hTableTmp1.Add("WorkFlowSelectBox", "工作流选择框");
                hTableTmp1.Add("FieldType_InfoDisplayArea", "意见显示区");
                // Stored under FormFieldShowType. This is the largest block before the object type
                // and log action tables.
                NAMED_ENUMNAME_DICT.Add("FormFieldShowType", hTableTmp1);

                //工作流管理 ---->工作流处理类型
                hTableTmp1 = new Hashtable();
                // Workflow handling results, with keys that start lower case: checkBefore, vote
                // and agree.
                hTableTmp1.Add("checkBefore", "待审");
                hTableTmp1.Add("vote", "否决");
                hTableTmp1.Add("agree", "同意");
                NAMED_ENUMNAME_DICT.Add("WorkFlowCheckType", hTableTmp1);

                //销售管理 ---->销售跟单相关对象类别
                hTableTmp1 = new Hashtable();
                // Objects that can be linked to a sales follow-up record, including needs
                // analysis, progress, competitors, SWOT and related records.
                hTableTmp1.Add("Detail", "跟单详情");
                hTableTmp1.Add("NeedAnalysis", "需求分析");
                hTableTmp1.Add("ProgressRecord", "进展记录");
                hTableTmp1.Add("Competitors", "竞争对手");
                hTableTmp1.Add("SWOT", "SWOT分析");
                hTableTmp1.Add("Price", "关联报价");
                hTableTmp1.Add("SaleRecord", "交易记录");
                hTableTmp1.Add("Schedule", "关联日程");
                hTableTmp1.Add("Fee", "选联费用");
                hTableTmp1.Add("Activity", "关联活动");
                hTableTmp1.Add("Services", "关联服务");
                hTableTmp1.Add("Contract", "关联合同");
                hTableTmp1.Add("Annex", "关联附件");
                NAMED_ENUMNAME_DICT.Add("SaleAssociatedObjectType", hTableTmp1);

                //任务分派 ---->任务完成状态类型
                hTableTmp1 = new Hashtable();
                // Task completion states: completed, not completed and cancelled.
                hTableTmp1.Add("Completed", "已完成");
                hTableTmp1.Add("NotCompleted", "未完成");
                hTableTmp1.Add("Cancel", "已取消");
                NAMED_ENUMNAME_DICT.Add("TaskCompleteStateType", hTableTmp1);
                //会议室管理 ---->会议室状态类型
                hTableTmp1 = new Hashtable();
                // Meeting room states: available, in use, reserved and unavailable. The car state
                // table below repeats the first three keys and adds its own.
                hTableTmp1.Add("CanUse", "可使用");
                hTableTmp1.Add("Using", "使用中");
                hTableTmp1.Add("Reserve", "已预定");
                hTableTmp1.Add("NotUse", "不可用");
                NAMED_ENUMNAME_DICT.Add("MeetRoomStateType", hTableTmp1);

                //任务分派 ---->工作流管理-->流程查看-->任务的类型
                hTableTmp1 = new Hashtable();
                // Who owns a task in a flow: oneself, a trustee, or a delegation to another
                // person.
                hTableTmp1.Add("Self", "自己");
                hTableTmp1.Add("Trustee", "受托");
                hTableTmp1.Add("Delegation", "委托");
                NAMED_ENUMNAME_DICT.Add("TaskDelegationType", hTableTmp1);

                //客户管理 ---->通用模版类型
                hTableTmp1 = new Hashtable();
                // Content template kinds. They correspond to the ...ContentTemplate entries in the
                // flat dynamic type list above, though the keys differ in form.
                hTableTmp1.Add("General", "通用模版");
                hTableTmp1.Add("BBS", "公司平台模版");
                hTableTmp1.Add("Task", "目标模版");
                hTableTmp1.Add("Mail", "邮件模版");
                hTableTmp1.Add("Activity", "工作活动模版");
                hTableTmp1.Add("Fee", "费用模版");
                hTableTmp1.Add("Schedule", "日程模版");
                NAMED_ENUMNAME_DICT.Add("ContentTemplateType", hTableTmp1);

                //客户管理 ---->常用人组类别
                hTableTmp1 = new Hashtable();
                // Kinds of common personal groups, mostly pairs of approve and sign for each bill
                // type.
                hTableTmp1.Add("Email", "邮件");
                hTableTmp1.Add("Message", "消息");
                hTableTmp1.Add("Schedule", "日程");
                hTableTmp1.Add("FeeCheck", "费用审批");
                hTableTmp1.Add("FeeSign", "费用签收");
                hTableTmp1.Add("Activity", "活动审批");
                hTableTmp1.Add("ActivitySign", "活动签收");
                hTableTmp1.Add("PriceCheck", "报价审批");
                hTableTmp1.Add("PriceSign", "报价签收");
                hTableTmp1.Add("ContractCheck", "合同审批");
                hTableTmp1.Add("ContractSign", "合同签收");
                hTableTmp1.Add("Task", "目标行动");
                hTableTmp1.Add("SaleTask", "销售跟单");
                hTableTmp1.Add("Service", "服务管理");
                hTableTmp1.Add("CarUseApplyCheck", "车辆使用审批");
                hTableTmp1.Add("CarUseApplySign", "车辆使用签收");
                hTableTmp1.Add("OfficeInSign", "入库签收");
                hTableTmp1.Add("CarMaintainSign", "车辆维修签收");
                hTableTmp1.Add("CarMaintainCheck", "车辆维修审核");
                hTableTmp1.Add("SalesTargetCheck", "销售任务审核");
                hTableTmp1.Add("SalesTargetSign", "销售任务签收");
                hTableTmp1.Add("Gather", "交易收款审批");
                hTableTmp1.Add("GatherContractCheck", "合同收款审批");
                hTableTmp1.Add("GatherContract", "合同收款");
                hTableTmp1.Add("OfficeOutSign", "出库签收");
                hTableTmp1.Add("OfficeInCheck", "入库审核");
                hTableTmp1.Add("OfficeOutCheck", "出库审核");
                hTableTmp1.Add("SalesTaskRecordCheck", "进展记录审批");
                hTableTmp1.Add("SalesTaskRecordSign", "进展记录签收");
                hTableTmp1.Add("BudgetCheck", "编制审核");
                hTableTmp1.Add("BudgetSign", "编制签收");
                NAMED_ENUMNAME_DICT.Add("CommonPersonalGroupType", hTableTmp1);
                //任务分派 ---->任务的类型
                hTableTmp1 = new Hashtable();
                // Task kinds: assignment plus yearly, quarterly, monthly, weekly and daily
                // targets.
                hTableTmp1.Add("Event", "任务分派");
                hTableTmp1.Add("Year", "年目标");
                hTableTmp1.Add("Quarter", "季目标");
                hTableTmp1.Add("Month", "月目标");
                hTableTmp1.Add("Week", "周目标");
                hTableTmp1.Add("Day", "日目标");
                NAMED_ENUMNAME_DICT.Add("TaskType", hTableTmp1);

                //任务分派 ---->任务模板的类型
                hTableTmp1 = new Hashtable();
                // Template kinds for the same periods, without a daily template.
                hTableTmp1.Add("EventTemplet", "任务分派模板");
                hTableTmp1.Add("YearTemplet", "年目标模板");
                hTableTmp1.Add("QuarterTemplet", "季目标模板");
                hTableTmp1.Add("MonthTemplet", "月目标模板");
                hTableTmp1.Add("WeekTemplet", "周目标模板");
                NAMED_ENUMNAME_DICT.Add("TaskTempletType", hTableTmp1);

                //任务分派 ---->任务查看任务的类型
                hTableTmp1 = new Hashtable();
                // A reduced period list for viewing. It holds only year, quarter, month and week.
                hTableTmp1.Add("Year", "年目标");
                hTableTmp1.Add("Quarter", "季目标");
                hTableTmp1.Add("Month", "月目标");
                hTableTmp1.Add("Week", "周目标");
                NAMED_ENUMNAME_DICT.Add("TaskTypeForView", hTableTmp1);

                //公关关系管理 ---->重复提示类型
                hTableTmp1 = new Hashtable();
                // How often a reminder repeats: once, daily, weekly, monthly or yearly.
                hTableTmp1.Add("OnlyOne", "只提醒一次");
                hTableTmp1.Add("Day", "按天");
                hTableTmp1.Add("Week", "按周");
                hTableTmp1.Add("Month", "按月");
                hTableTmp1.Add("Year", "按年");
                NAMED_ENUMNAME_DICT.Add("RemindType", hTableTmp1);

                //交流关系管理 ---->交流状态类型
                hTableTmp1 = new Hashtable();
                // Exchange states: complete or not complete.
                hTableTmp1.Add("Complete", "已完成");
                hTableTmp1.Add("UnComplete", "未完成");
                NAMED_ENUMNAME_DICT.Add("ExchangeStateType", hTableTmp1);

                //绩效管理 ---->销售任务类型
                hTableTmp1 = new Hashtable();
                // Sales target periods. The key SeasonTarget is used for quarters here, while the
                // fee target table below uses QuarterTarget.
                hTableTmp1.Add("YearTarget", "年任务");
                hTableTmp1.Add("SeasonTarget", "季任务");
                hTableTmp1.Add("MonthTarget", "月任务");
                hTableTmp1.Add("WeekTarget", "周任务");
                NAMED_ENUMNAME_DICT.Add("SaleTargetType", hTableTmp1);

                // Fee target periods: monthly or quarterly.
                hTableTmp1 = new Hashtable();
                hTableTmp1.Add("MonthTarget", "按月");
                hTableTmp1.Add("QuarterTarget", "按季");
                NAMED_ENUMNAME_DICT.Add("FeeTargetType", hTableTmp1);

                //绩效管理 ---->打分类型
                hTableTmp1 = new Hashtable();
                // Categories of comments and scores, with All as a catch-all first key.
                hTableTmp1.Add("All", "全部");
                hTableTmp1.Add("Schedule", "日程");
                hTableTmp1.Add("MyTask", "目标");
                hTableTmp1.Add("SalesTask", "销售跟单");
                hTableTmp1.Add("Service", "服务");
                hTableTmp1.Add("Fee", "费用");
                NAMED_ENUMNAME_DICT.Add("PostileType", hTableTmp1);
                //绩效管理 ---->日期类型
                hTableTmp1 = new Hashtable();
                // Recent ranges of three days, one week and one month.
                hTableTmp1.Add("ThreeDays", "最近三日");
                hTableTmp1.Add("OneWeek", "最近一周");
                hTableTmp1.Add("OneMonth", "最近一月");
                NAMED_ENUMNAME_DICT.Add("PostileDateType", hTableTmp1);

                // Whether a sales follow-up is overdue or not.
                hTableTmp1 = new Hashtable();
                hTableTmp1.Add("Exceed", "已超期");
                hTableTmp1.Add("Normal", "未超期");
                NAMED_ENUMNAME_DICT.Add("SalesTaskExceedStateType", hTableTmp1);

                //公司平台管理 ---->性别
                hTableTmp1 = new Hashtable();
                // Sex values. The key for female is spelled FeMale, with a capital M, and a lookup
                // with Female would return null.
                hTableTmp1.Add("Male", "男");
                hTableTmp1.Add("FeMale", "女");
                hTableTmp1.Add("Null", "未知");
                NAMED_ENUMNAME_DICT.Add("SexType", hTableTmp1);

                //公司平台管理 ---- 文章查找类型
                hTableTmp1 = new Hashtable();
                // Fields an article search can target: title, author or content.
                hTableTmp1.Add("Title", "标题");
                hTableTmp1.Add("Author", "作者");
                hTableTmp1.Add("Content", "内容");
                NAMED_ENUMNAME_DICT.Add("BbsTopicSearchRange", hTableTmp1);

                // Time ranges for an article search: all, last week and last month.
                hTableTmp1 = new Hashtable();
                hTableTmp1.Add("All", "全部");
                hTableTmp1.Add("LastWeek", "最近一周");
                hTableTmp1.Add("LastMonth", "最近一月");
                NAMED_ENUMNAME_DICT.Add("BbsTopicSearchTimeRange", hTableTmp1);
                //目标管理 ---->打分类型
                hTableTmp1 = new Hashtable();
                // Task scoring periods: weekly or daily.
                hTableTmp1.Add("Week", "周目标");
                hTableTmp1.Add("Day", "日目标");
                NAMED_ENUMNAME_DICT.Add("TaskAssessType", hTableTmp1);
                //日程管理 --->日程类型
                hTableTmp1 = new Hashtable();
                // This outer key ScheduleType also exists in DYNAMIC_ENUMTYPE_NAMES. The two
                // Hashtables are separate, so there is no collision between them, but the values
                // differ in shape: a string there and a nested table here.
                hTableTmp1.Add("Event", "事件");
                hTableTmp1.Add("NewEvent", "新事件");
                NAMED_ENUMNAME_DICT.Add("ScheduleType", hTableTmp1);

                //信息管理 --->信息清单类型
                hTableTmp1 = new Hashtable();
                // Message direction: sent or received.
                hTableTmp1.Add("Send", "发送");
                hTableTmp1.Add("Receive", "接收");
                NAMED_ENUMNAME_DICT.Add("MessageDirectionType", hTableTmp1);

                //信息管理 --->信息清单类型
                hTableTmp1 = new Hashtable();
                // Message kind: system or normal.
                hTableTmp1.Add("System", "系统消息");
                hTableTmp1.Add("Normal", "普通消息");
                NAMED_ENUMNAME_DICT.Add("MessageType", hTableTmp1);

                //导出管理 ---->公共导出列字段名称
                hTableTmp1 = new Hashtable();
                // Business object types. The export and attachment code paths share them. The keys
                // ServiceFee and ExpireFee both map to the same label text, so a reverse lookup
                // from label to key cannot tell them apart.
                hTableTmp1.Add("Fee", "费用");
                hTableTmp1.Add("Price", "报价");
                hTableTmp1.Add("Contract", "合同");
                hTableTmp1.Add("ContractExec", "合同执行");
                hTableTmp1.Add("Activity", "活动");
                hTableTmp1.Add("ActivityRecord", "活动进展");
                hTableTmp1.Add("Interunit", "客户");
                hTableTmp1.Add("Commodity", "产品");
                hTableTmp1.Add("Project", "项目");
                hTableTmp1.Add("Employee", "职员");
                hTableTmp1.Add("Service", "服务");
                hTableTmp1.Add("Form", "表单");
                hTableTmp1.Add("Linkman", "联系人");
                hTableTmp1.Add("SalesTask", "跟单");
                hTableTmp1.Add("SalesRegister", "交易记录");
                hTableTmp1.Add("Schedule", "日程");
                hTableTmp1.Add("ScheduleResult", "日程结果");
                hTableTmp1.Add("EventTask", "任务分派");
                hTableTmp1.Add("MyTask", "目标");
                hTableTmp1.Add("AllCanReport", "工作流");
                hTableTmp1.Add("KPI", "绩效");
                hTableTmp1.Add("Bbs", "文章");
                hTableTmp1.Add("Annex", "附件");
                hTableTmp1.Add("Notepaper", "便签");
                hTableTmp1.Add("SMS", "短信");
                hTableTmp1.Add("Email", "邮件");
                hTableTmp1.Add("OutEmail", "外部邮件");
                hTableTmp1.Add("Erp", "往来");
                hTableTmp1.Add("CallLog", "来电");
                hTableTmp1.Add("Remind", "提醒");
                hTableTmp1.Add("Demand", "需求分析");
                hTableTmp1.Add("Evolve", "进展记录");
                hTableTmp1.Add("Corrival", "竞争对手");
                hTableTmp1.Add("SWOTAnalyze", "SWOT分析");
                hTableTmp1.Add("WorkExperience", "工作经历");
                hTableTmp1.Add("ReturnedMoneyLog", "回款记录");
                hTableTmp1.Add("Common", "公共");
                hTableTmp1.Add("HeadPicture", "员工头像");
                hTableTmp1.Add("ProductPicture", "产品图片");
                hTableTmp1.Add("ContactPicture", "联系人头像");
                hTableTmp1.Add("ServiceProcess", "服务处理");
                hTableTmp1.Add("FeeRecord", "费用进展");
                hTableTmp1.Add("SaleTaskRecord", "销售进展");
                hTableTmp1.Add("ImMsg", "及时消息");
                hTableTmp1.Add("Meet", "会议");
                hTableTmp1.Add("MeetRoom", "会议室");
                hTableTmp1.Add("MeetRoomReserveRecord", "预定记录");
                hTableTmp1.Add("OfficeProductStorageInBill", "办公用品入库");
                hTableTmp1.Add("OfficeProductStorageOutBill", "办公用品领用");
                hTableTmp1.Add("Car", "车辆");
                hTableTmp1.Add("CarUseApplyBill", "用车申请");
                hTableTmp1.Add("CarMaintainBill", "车辆维修");
                hTableTmp1.Add("CarYearDetectionRecord", "年检记录");
                hTableTmp1.Add("CarMaintainRecord", "维修记录");
                hTableTmp1.Add("CarUseRecord", "使用记录");
                hTableTmp1.Add("CarReserveRecord", "车辆预定记录");
                hTableTmp1.Add("WorkLeave", "请假");
                hTableTmp1.Add("WorkOut", "外出");
                hTableTmp1.Add("WorkErrand", "出差");
                hTableTmp1.Add("Post", "岗位职责");
                hTableTmp1.Add("SalesTarget", "销售任务");
                hTableTmp1.Add("SalesTargetAdjust", "销售任务调整");
                hTableTmp1.Add("Ordering", "订货");
                hTableTmp1.Add("ReturnGoods", "退货");
                hTableTmp1.Add("Gather", "收款");
                hTableTmp1.Add("GatherContract", "合同收款");
                hTableTmp1.Add("Budget", "编制");
                hTableTmp1.Add("BudgetAdjust", "编制调整");
                hTableTmp1.Add("V3SalesOrder", "V3销售订单");
                hTableTmp1.Add("SignIn", "外勤签到");
                hTableTmp1.Add("GatherSalesRegiter", "交易收款");
                hTableTmp1.Add("Communicate", "沟通");
                hTableTmp1.Add("ServiceFee", "服务收费");
                hTableTmp1.Add("InterunitProduct", "客户产品");
                hTableTmp1.Add("ExpireFee", "服务收费");
                NAMED_ENUMNAME_DICT.Add("CrmBizObjectType", hTableTmp1);
                //系统日志
                hTableTmp1 = new Hashtable();

                // System log actions. Most follow an Add, Edit, Del and Sort prefix pattern on a
                // setting name, so a new setting usually needs four entries added together.
                hTableTmp1.Add("Login", "登录");
                hTableTmp1.Add("LoginOut", "注销");
                hTableTmp1.Add("DelData", "删除数据");
                hTableTmp1.Add("MakeDelFlag", "做删除标志");
                hTableTmp1.Add("Add", "新增");
                hTableTmp1.Add("Edit", "编辑");
                hTableTmp1.Add("Move", "移交");
                hTableTmp1.Add("RightSet", "权限设置");
                hTableTmp1.Add("MakeEmployeeInActive", "在职转离职");
                hTableTmp1.Add("MakeEmployeeActive", "离职转在职");
                hTableTmp1.Add("DataExport", "数据导出");
                hTableTmp1.Add("DataImport", "数据导入");
                hTableTmp1.Add("AddCategory", "栏目添加");
                hTableTmp1.Add("EditCategory", "栏目修改");
                hTableTmp1.Add("DelCategory", "栏目删除");
                hTableTmp1.Add("MergeCategory", "栏目搬移、合并");
                hTableTmp1.Add("AuthorizeCategory", "栏目授权");
                hTableTmp1.Add("SortCategory", "栏目排序");
                hTableTmp1.Add("AddScheme", "考评方案添加");
                hTableTmp1.Add("EditScheme", "考评方案修改");
                hTableTmp1.Add("DelScheme", "考评方案删除");
                hTableTmp1.Add("AddRoutine", "例行工作添加");
                hTableTmp1.Add("EditRoutine", "例行工作修改");
                hTableTmp1.Add("DelRoutine", "例行工作删除");
                hTableTmp1.Add("AddScheduleType", "日程类型添加");
                hTableTmp1.Add("EditScheduleType", "日程类型修改");
                hTableTmp1.Add("DelScheduleType", "日程类型删除");
                hTableTmp1.Add("SortScheduleType", "日程类型排序");
                hTableTmp1.Add("AddScheduleLevel", "日程等级添加");
                hTableTmp1.Add("EditScheduleLevel", "日程等级修改");
                hTableTmp1.Add("DelScheduleLevel", "日程等级删除");
                hTableTmp1.Add("SortScheduleLevel", "日程等级排序");
                hTableTmp1.Add("AddAssessResultType", "任务分派检视结果类型添加");
                hTableTmp1.Add("EditAssessResultType", "任务分派检视结果类型修改");
                hTableTmp1.Add("DelAssessResultType", "任务分派检视结果类型删除");
                hTableTmp1.Add("SortAssessResultType", "任务分派检视结果类型排序");
                hTableTmp1.Add("AddInterunitTempleate", "客户模版添加");
                hTableTmp1.Add("EditInterunitTempleate", "客户模版修改");
                hTableTmp1.Add("DelInterunitTempleate", "客户模版删除");
                hTableTmp1.Add("CopyInterunitTempleate", "客户模版复制");
                hTableTmp1.Add("SettingInterunitExport", "客户导出设置");
                hTableTmp1.Add("SettingInterunitValidate", "客户验证设置");
                hTableTmp1.Add("AddInterunitRegion", "客户地址添加");
                hTableTmp1.Add("EditInterunitRegion", "客户地址修改");
                hTableTmp1.Add("DelInterunitRegion", "客户地址删除");
                hTableTmp1.Add("SortInterunitRegion", "客户地址排序");
                hTableTmp1.Add("SetDefaultInterunitRegion", "客户地址默认设置");
                hTableTmp1.Add("ClearDefaultInterunitRegion", "清除客户地址默认设置");
                hTableTmp1.Add("AddInterunitStyle", "客户主分类添加");
                hTableTmp1.Add("EditInterunitStyle", "客户主分类修改");
                hTableTmp1.Add("DelInterunitStyle", "客户主分类删除");
                hTableTmp1.Add("MergeInterunitStyle", "客户主分类搬移");
                hTableTmp1.Add("AddInterunitStyleLabel", "客户主分类标签添加");
                hTableTmp1.Add("EditInterunitStyleLabel", "客户主分类标签修改");
                hTableTmp1.Add("DelInterunitStyleLabel", "客户主分类标签删除");
                hTableTmp1.Add("SortInterunitStyleLabel", "客户主分类标签排序");
                hTableTmp1.Add("SettingInterunitStyleDetail", "客户主分类明细配置");
                hTableTmp1.Add("SortInterunitStyle", "客户主分类排序");
                hTableTmp1.Add("LinkManTempleate", "联系人模版设置");
                hTableTmp1.Add("SettingSalesTaskTempleate", "跟单模版设置");
                hTableTmp1.Add("AddSalesTaskStyle", "跟单主分类添加");
                hTableTmp1.Add("EditSalesTaskStyle", "跟单主分类修改");
                hTableTmp1.Add("DelSalesTaskStyle", "跟单主分类删除");
                hTableTmp1.Add("MergeSalesTaskStyle", "跟单主分类搬移");
                hTableTmp1.Add("StageSalesTaskStyle", "跟单阶段设置");
                hTableTmp1.Add("SortSalesTaskStyle", "跟单主分类排序");

                // Sales follow-up state, service template and service setting actions. The keys
                // with GZL tie a workflow to a template and switch it on or off.
                hTableTmp1.Add("AddSaleTaskState", "跟单状态添加");
                hTableTmp1.Add("EditSaleTaskState", "跟单状态修改");
                hTableTmp1.Add("DelSaleTaskState", "跟单状态删除");
                hTableTmp1.Add("SortSaleTaskState", "跟单状态排序");
                hTableTmp1.Add("AddServiceTempleate", "服务模版添加");
                hTableTmp1.Add("EditServiceTempleate", "服务模版修改");
                hTableTmp1.Add("DelServiceTempleate", "服务模版删除");
                hTableTmp1.Add("OnGZLServiceTempleate", "服务模版工作流启用");
                hTableTmp1.Add("OffGZLServiceTempleate", "服务模版工作流停用");
                hTableTmp1.Add("EditGZLServiceTempleate", "服务模版工作流编辑");
                hTableTmp1.Add("SettingServiceField", "服务字段设置");
                hTableTmp1.Add("AddServiceStyle", "服务主分类添加");
                hTableTmp1.Add("EditServiceStyle", "服务主分类修改");
                hTableTmp1.Add("DelServiceStyle", "服务主分类删除");
                hTableTmp1.Add("MergeServiceStyle", "服务主分类搬移");
                hTableTmp1.Add("SortServiceStyle", "服务主分类排序");
                hTableTmp1.Add("AddServiceType", "服务类型添加");
                hTableTmp1.Add("EditServiceType", "服务类型修改");
                hTableTmp1.Add("DelServiceType", "服务类型删除");
                hTableTmp1.Add("SortServiceType", "服务类型排序");
                hTableTmp1.Add("AddServiceUrgent", "服务紧急程度添加");
                hTableTmp1.Add("EditServiceUrgent", "服务紧急程度修改");
                hTableTmp1.Add("DelServiceUrgent", "服务紧急程度删除");
                hTableTmp1.Add("SortServiceUrgent", "服务紧急程度排序");
                hTableTmp1.Add("AddServiceCombox1", "服务下拉字段1添加");
                hTableTmp1.Add("EditServiceCombox1", "服务下拉字段1修改");
                hTableTmp1.Add("DelServiceCombox1", "服务下拉字段1删除");
                hTableTmp1.Add("SortServiceCombox1", "服务下拉字段1排序");
                hTableTmp1.Add("AddServiceCombox2", "服务下拉字段2添加");
                hTableTmp1.Add("EditServiceCombox2", "服务下拉字段2修改");
                hTableTmp1.Add("DelServiceCombox2", "服务下拉字段2删除");
                hTableTmp1.Add("SortServiceCombox2", "服务下拉字段2排序");
                hTableTmp1.Add("AddServiceProecssState", "服务处理状态添加");
                hTableTmp1.Add("EditServiceProecssState", "服务处理状态修改");
                hTableTmp1.Add("DelServiceProecssState", "服务处理状态删除");
                hTableTmp1.Add("SortServiceProecssState", "服务处理状态排序");
                hTableTmp1.Add("AddServiceTopic", "服务主题添加");
                hTableTmp1.Add("EditServiceTopic", "服务主题修改");
                hTableTmp1.Add("DelServiceTopic", "服务主题删除");
                hTableTmp1.Add("SortServiceTopic", "服务主题排序");
                hTableTmp1.Add("AddServiceFeeType", "收费类型添加");
                hTableTmp1.Add("EditServiceFeeType", "收费类型修改");
                hTableTmp1.Add("DelServiceFeeType", "收费类型删除");
                hTableTmp1.Add("SortServiceFeeType", "收费类型排序");
                hTableTmp1.Add("AddServiceQuality", "服务质量添加");
                hTableTmp1.Add("EditServiceQuality", "服务质量修改");
                hTableTmp1.Add("DelServiceQuality", "服务质量删除");
                hTableTmp1.Add("SortServiceQuality", "服务质量排序");
                hTableTmp1.Add("AddServiceKownLedge", "知识管理添加");
                hTableTmp1.Add("EditServiceKownLedge", "知识管理修改");
                hTableTmp1.Add("DelServiceKownLedge", "知识管理删除");
                hTableTmp1.Add("SortServiceKownLedge", "知识管理排序");
                hTableTmp1.Add("SettingServiceSms", "服务短信模版设置");
                hTableTmp1.Add("SettingActivityTempleate", "活动模版设置");
                hTableTmp1.Add("AddActivityType", "活动类型添加");
                hTableTmp1.Add("EditActivityType", "活动类型修改");
                hTableTmp1.Add("DelActivityType", "活动类型删除");
                hTableTmp1.Add("SortActivityType", "活动类型排序");
                hTableTmp1.Add("AddActivityTypeTempleate", "活动类型模版添加");
                hTableTmp1.Add("EditActivityTypeTempleate", "活动类型模版修改");
                hTableTmp1.Add("DelActivityTypeTempleate", "活动类型模版删除");
                hTableTmp1.Add("AddActivityRecordModeType", "活动记录形式添加");
                hTableTmp1.Add("EditActivityRecordModeType", "活动记录形式修改");
                hTableTmp1.Add("DelActivityRecordModeType", "活动记录形式删除");
                hTableTmp1.Add("SortActivityRecordModeType", "活动记录形式排序");
                hTableTmp1.Add("AddActivityProjtectType", "活动关联管理添加");
                hTableTmp1.Add("EditActivityProjtectType", "活动关联管理修改");
                hTableTmp1.Add("DelActivityProjtectType", "活动关联管理删除");
                hTableTmp1.Add("OnGZLActivityTempleate", "活动工作流启用");
                hTableTmp1.Add("OffGZLActivityTempleate", "活动工作流停用");
                hTableTmp1.Add("SortActivityProjtectType", "活动关联管理排序");
                hTableTmp1.Add("AddFeeCoObjectType", "费用关联项目添加");
                hTableTmp1.Add("EditFeeCoObjectType", "费用关联项目修改");
                hTableTmp1.Add("DelFeeCoObjectType", "费用关联项目删除");
                hTableTmp1.Add("SortFeeCoObjectType", "费用关联项目排序");
                hTableTmp1.Add("AddSingleFeeType", "费用科目模版添加");
                hTableTmp1.Add("EditSingleFeeType", "费用科目模版修改");
                hTableTmp1.Add("DelSingleFeeType", "费用科目模版删除");
                hTableTmp1.Add("AddFeeType", "费用科目添加");
                hTableTmp1.Add("EditFeeType", "费用科目修改");
                hTableTmp1.Add("DelFeeType", "费用科目删除");
                hTableTmp1.Add("SortFeeType", "费用科目排序");
                hTableTmp1.Add("SettingPriceTempleate", "报价模版设置");

                // Quote, contract, workflow, form, report, editor template, post, department,
                // employee and pay slip template actions. This block closes with the storage of
                // the whole log action table.
                hTableTmp1.Add("AddPriceState", "报价状态添加");
                hTableTmp1.Add("EditPriceState", "报价状态修改");
                hTableTmp1.Add("DelPriceState", "报价状态删除");
                hTableTmp1.Add("SortPriceState", "报价状态排序");
                hTableTmp1.Add("AddPriceCombox1", "报价下拉框1添加");
                hTableTmp1.Add("EditPriceCombox1", "报价下拉框1修改");
                hTableTmp1.Add("DelPriceCombox1", "报价下拉框1删除");
                hTableTmp1.Add("SortPriceCombox1", "报价下拉框1排序");
                hTableTmp1.Add("AddPriceCombox2", "报价下拉框2添加");
                hTableTmp1.Add("EditPriceCombox2", "报价下拉框2修改");
                hTableTmp1.Add("DelPriceCombox2", "报价下拉框2删除");
                hTableTmp1.Add("SortPriceCombox2", "报价下拉框2排序");
                hTableTmp1.Add("AddContractType", "合同类型添加");
                hTableTmp1.Add("EditContractType", "合同类型修改");
                hTableTmp1.Add("DelContractType", "合同类型删除");
                hTableTmp1.Add("SortContractType", "合同类型排序");
                hTableTmp1.Add("SettingContractField", "合同字段设置");
                hTableTmp1.Add("SettingContractDefaultTempleate", "合同默认模版");
                hTableTmp1.Add("AddContractTypeTempleate", "合同类型模版添加");
                hTableTmp1.Add("EditContractTypeTempleate", "合同类型模版修改");
                hTableTmp1.Add("DelContractTypeTempleate", "合同类型模版删除");
                hTableTmp1.Add("ContentContractTypeTempleate", "合同类型模版内容设置");
                hTableTmp1.Add("NumberContractTypeTempleate", "合同类型模版编号设置");
                hTableTmp1.Add("AddContractState", "合同状态添加");
                hTableTmp1.Add("EditContractState", "合同状态修改");
                hTableTmp1.Add("DelContractState", "合同状态删除");
                hTableTmp1.Add("SortContractState", "合同状态排序");
                hTableTmp1.Add("AddContractCombox1", "合同下拉框1添加");
                hTableTmp1.Add("EditContractCombox1", "合同下拉框1修改");
                hTableTmp1.Add("DelContractCombox1", "合同下拉框1删除");
                hTableTmp1.Add("SortContractCombox1", "合同下拉框1排序");
                hTableTmp1.Add("AddContractCombox2", "合同下拉框2添加");
                hTableTmp1.Add("EditContractCombox2", "合同下拉框2修改");
                hTableTmp1.Add("DelContractCombox2", "合同下拉框2删除");
                hTableTmp1.Add("SortContractCombox2", "合同下拉框2排序");
                hTableTmp1.Add("AddAllCanReport", "工作流添加");
                hTableTmp1.Add("EditAllCanReport", "工作流修改");
                hTableTmp1.Add("DelAllCanReport", "工作流删除");
                hTableTmp1.Add("CopyAllCanReport", "工作流复制");
                hTableTmp1.Add("OnAllCanReport", "工作流启用");
                hTableTmp1.Add("OffAllCanReport", "工作流停用");
                hTableTmp1.Add("StopAllCanReport", "工作流终止");
                hTableTmp1.Add("AddForm", "表单添加");
                hTableTmp1.Add("EditForm", "表单修改");
                hTableTmp1.Add("DelForm", "表单删除");
                hTableTmp1.Add("CopyForm", "表单复制");
                hTableTmp1.Add("UseSetForm", "表单使用设置");
                hTableTmp1.Add("AddReport", "自定义报表添加");
                hTableTmp1.Add("EditReport", "自定义报表修改");
                hTableTmp1.Add("DelReport", "自定义报表删除");
                hTableTmp1.Add("AuthorizeReport", "自定义报表授权");
                hTableTmp1.Add("AddEditorTempleate", "编辑器模版添加");
                hTableTmp1.Add("EditEditorTempleate", "编辑器模版修改");
                hTableTmp1.Add("DelEditorTempleate", "编辑器模版删除");
                hTableTmp1.Add("AuthorizeEditorTempleate", "编辑器模版授权");
                hTableTmp1.Add("AddPostClass", "岗位添加");
                hTableTmp1.Add("EditPostClass", "岗位修改");
                hTableTmp1.Add("DelPostClass", "岗位删除");
                hTableTmp1.Add("SortPostClass", "岗位排序");
                hTableTmp1.Add("AddDepartment", "部门添加");
                hTableTmp1.Add("EditDepartment", "部门修改");
                hTableTmp1.Add("DelDepartment", "部门删除");
                hTableTmp1.Add("SortDepartment", "部门排序");
                hTableTmp1.Add("SettingEmployeeTempleate", "职员模版设置");
                hTableTmp1.Add("AddEmployeeClass", "职员类别添加");
                hTableTmp1.Add("EditEmployeeClass", "职员类别修改");
                hTableTmp1.Add("DelEmployeeClass", "职员类别删除");
                hTableTmp1.Add("SortEmployeeClass", "职员类别排序");
                hTableTmp1.Add("AddSalaryBillTempleate", "工资条模版添加");
                hTableTmp1.Add("EditSalaryBillTempleate", "工资条模版修改");
                hTableTmp1.Add("DelSalaryBillTempleate", "工资条模版删除");
                NAMED_ENUMNAME_DICT.Add("LogAction", hTableTmp1);
                //人员操作权限
                hTableTmp1 = new Hashtable();
                // Operation rights. Some come in Self and All pairs, which separate acting on
                // one's own records from acting on other people's records.
                hTableTmp1.Add("Add", "新增");
                hTableTmp1.Add("EditSelf", "修改自己");
                hTableTmp1.Add("EditAll", "修改他人");
                hTableTmp1.Add("DelSelf", "删除自建");
                hTableTmp1.Add("DelAll", "删除他人");
                hTableTmp1.Add("Print", "打印");
                hTableTmp1.Add("Export", "导出");
                hTableTmp1.Add("SeeSecrecy", "保密字段查看");
                hTableTmp1.Add("ProtectTime", "不受保护期限制");
                hTableTmp1.Add("ChangeOwner", "移交");
                hTableTmp1.Add("Audit", "审批");
                hTableTmp1.Add("Jxc", "转入进销存");
                hTableTmp1.Add("Share", "共享");
                hTableTmp1.Add("ViewErp", "Erp经营历程往来对账查看");
                hTableTmp1.Add("UpLoadView", "关联附件查看");
                hTableTmp1.Add("UpLoadDel", "关联附件删除");
                hTableTmp1.Add("SeeTab", "标签设置");
                hTableTmp1.Add("InterunitMerge", "合并");
                hTableTmp1.Add("AddNoAudit", "新增不需审批");
                hTableTmp1.Add("Import", "导入");
                NAMED_ENUMNAME_DICT.Add("OperationRightType", hTableTmp1);
                //回盒订
                hTableTmp1 = new Hashtable();
                // Bill kinds stored under HHBillType: receipts, payments, purchases, returns and
                // sales.
                hTableTmp1.Add("Income", "收款单");
                hTableTmp1.Add("Payment", "付款单");
                hTableTmp1.Add("Purchase", "进货单");
                hTableTmp1.Add("ReturnedPurchase", "进货退货单");
                hTableTmp1.Add("ReturnedSell", "销售退货单");
                hTableTmp1.Add("Sell", "销售单");
                NAMED_ENUMNAME_DICT.Add("HHBillType", hTableTmp1);
                // Form origin: custom form, system form, or the service-management system form.
                hTableTmp1 = new Hashtable();
                hTableTmp1.Add("Form", "自定义表单");
                hTableTmp1.Add("System", "系统表单");
                hTableTmp1.Add("Service", "系统表单-服务管理");
                NAMED_ENUMNAME_DICT.Add("FormType", hTableTmp1);

                //信息管理 --->兼容新自定义表单收件人类型
                hTableTmp1 = new Hashtable();
                // Kinds of SMS recipients, including manual entry and outside circle members. The
                // first key is spelled Unkonw.
                hTableTmp1.Add("Unkonw", "未知");
                hTableTmp1.Add("Employee", "员工");
                hTableTmp1.Add("Contact", "联系人");
                hTableTmp1.Add("ManualInput", "手动输入");
                hTableTmp1.Add("ServiceInerunit", "服务客户");
                hTableTmp1.Add("ServiceExcutor", "服务处理人");
                hTableTmp1.Add("ServiceWarning", "服务预警");
                hTableTmp1.Add("InterunitCircleMember", "客户圈外部职员");
                NAMED_ENUMNAME_DICT.Add("SMSRecevierType", hTableTmp1);
                // Units for product cycles. None is a key of its own, separate from Day, Month and
                // Year.
                hTableTmp1 = new Hashtable();
                hTableTmp1.Add("None", "");
                hTableTmp1.Add("Day", "天");
                hTableTmp1.Add("Month", "月");
                hTableTmp1.Add("Year", "年");
                NAMED_ENUMNAME_DICT.Add("ProductCycleUnitType", hTableTmp1);

                //软件模块关闭开启
                hTableTmp1 = new Hashtable();
                // Switchable modules keyed by short code plus _Moudle. The label text repeats
                // module names from ApplicationModuleType under different keys.
                hTableTmp1.Add("BJ_Moudle", "报价管理");
                hTableTmp1.Add("CLHYSBGYP_Moudle", "资源管理");
                hTableTmp1.Add("FW_Moudle", "服务管理");
                hTableTmp1.Add("FY_Moudle", "费用管理");
                hTableTmp1.Add("GSPT_Moudle", "公司平台");
                hTableTmp1.Add("GZL_Moudle", "工作流管理");
                hTableTmp1.Add("HD_Moudle", "工作活动");
                hTableTmp1.Add("HT_Moudle", "合同管理");
                hTableTmp1.Add("KH_Moudle", "客户管理");
                hTableTmp1.Add("MB_Moudle", "目标管理");
                hTableTmp1.Add("RC_Moudle", "日程管理");
                hTableTmp1.Add("XS_Moudle", "销售管理");
                hTableTmp1.Add("ZDYBB_Moudle", "自定义报表");
                NAMED_ENUMNAME_DICT.Add("SoftWareMoudle", hTableTmp1);

                //OA->>办公用品单据类型
                hTableTmp1 = new Hashtable();
                // Office supply bill kinds: stock in (Register) and issue (Applicant).
                hTableTmp1.Add("Register", "入库");
                hTableTmp1.Add("Applicant", "领用");
                NAMED_ENUMNAME_DICT.Add("OfficeProductBillType", hTableTmp1);
                //OA->>车辆状态类型
                hTableTmp1 = new Hashtable();
                // Car states. These extend the meeting room states with annual inspection,
                // maintenance and scrapped.
                hTableTmp1.Add("CanUse", "可使用");
                hTableTmp1.Add("Using", "使用中");
                hTableTmp1.Add("Reserve", "已预定");
                hTableTmp1.Add("YearDetection", "年检");
                hTableTmp1.Add("Maintain", "维修");
                hTableTmp1.Add("Uselessness", "报废");
                NAMED_ENUMNAME_DICT.Add("CarStateType", hTableTmp1);
                //OA->>费号类型
                hTableTmp1 = new Hashtable();
                // Cost kinds for cars: usage, annual inspection and repair.
                hTableTmp1.Add("UseFee", "使用费");
                hTableTmp1.Add("YearDetectionFee", "年检费");
                hTableTmp1.Add("MaintainFee", "故障维修费");
                NAMED_ENUMNAME_DICT.Add("CarFeeType", hTableTmp1);
                //OA->>车辆维修单类型
                hTableTmp1 = new Hashtable();
                // Car maintenance bill kinds: annual inspection or fault repair.
                hTableTmp1.Add("YearDetection", "年检");
                hTableTmp1.Add("Maintain", "故障维修");
                NAMED_ENUMNAME_DICT.Add("CarMaintainType", hTableTmp1);
                //OA->>会议执行状态类型
                hTableTmp1 = new Hashtable();
                // Meeting execution states. The key Runing is spelled this way and must be used as
                // is.
                hTableTmp1.Add("NotStart", "未开始");
                hTableTmp1.Add("Runing", "进行中");
                hTableTmp1.Add("Finish", "已结束");
                hTableTmp1.Add("Cancel", "已取消");
                hTableTmp1.Add("Unknow", "未知");
                NAMED_ENUMNAME_DICT.Add("MeetExecuteStateType", hTableTmp1);


                //OA->>车辆申请单执行状态类型
                hTableTmp1 = new Hashtable();
                // Car request states. Beyond the meeting states, they add returned, overdue not
                // executed, overdue not returned, and cannot execute when due.
                hTableTmp1.Add("NotStart", "未开始");
                hTableTmp1.Add("Runing", "进行中");
                hTableTmp1.Add("ReturnBack", "已结束");
                hTableTmp1.Add("Cancel", "已取消");
                hTableTmp1.Add("NoExecute", "过期未执行");
                hTableTmp1.Add("NoReturnBack", "超期未还");
                hTableTmp1.Add("CanNotExcute", "到期无法执行");
                hTableTmp1.Add("Unknow", "未知");
                NAMED_ENUMNAME_DICT.Add("CarUseApplyBillExecuteStateType", hTableTmp1);
                //OA->>资源管理--车辆组件维修单申请执行状态
                hTableTmp1 = new Hashtable();
                // Car maintenance bill states. These are the same as the car request states except
                // that Completed replaces ReturnBack.
                hTableTmp1.Add("NotStart", "未开始");
                hTableTmp1.Add("Runing", "进行中");
                hTableTmp1.Add("Completed", "已完成");
                hTableTmp1.Add("Cancel", "已取消");
                hTableTmp1.Add("NoExecute", "过期未执行");
                hTableTmp1.Add("NoReturnBack", "超期未还");
                hTableTmp1.Add("CanNotExcute", "到期无法执行");
                hTableTmp1.Add("Unknow", "未知");
                NAMED_ENUMNAME_DICT.Add("CarMaintainBillExecuteStateType", hTableTmp1);

                //新客户模版可以设置的客户模块 tab
                hTableTmp1 = new Hashtable();
                // Customer tabs that a customer template can configure. The lower-case keys, such
                // as nocontact and saletasksum, are counters or sums rather than linked record
                // lists.
                hTableTmp1.Add("BasicInfo", "基本信息");
                hTableTmp1.Add("Linkman", "关联联系人");
                hTableTmp1.Add("SalesTask", "关联跟单");
                hTableTmp1.Add("SalesRegister", "关联交易");
                hTableTmp1.Add("Fee", "关联费用");
                hTableTmp1.Add("Activity", "关联活动");
                hTableTmp1.Add("Schedule", "关联日程");
                hTableTmp1.Add("Interunit", "关联客户");
                hTableTmp1.Add("Service", "关联服务");
                hTableTmp1.Add("Contract", "关联合同");
                hTableTmp1.Add("ProPrice", "关联报价");
                hTableTmp1.Add("BusinessActivity", "关联商务");
                hTableTmp1.Add("Uploadfile", "关联附件");
                hTableTmp1.Add("Notepaper", "关联便签");
                hTableTmp1.Add("Article", "关联文章");
                hTableTmp1.Add("Report", "关联工作流");
                hTableTmp1.Add("Sms", "关联短信");
                hTableTmp1.Add("MyTask", "关联目标");
                hTableTmp1.Add("Email", "关联邮件");
                hTableTmp1.Add("Erp", "关联往来");
                hTableTmp1.Add("nocontact", "未联系天数");
                hTableTmp1.Add("nochange", "未变化天数");
                hTableTmp1.Add("saletaskvsum", "虚拟成交金额");
                hTableTmp1.Add("saletasksum", "跟单金额");
                hTableTmp1.Add("lastchange", "关联最新变化");
                hTableTmp1.Add("ExtendInfo", "客户扩展资料");
                hTableTmp1.Add("CallLog", "关联来电");
                hTableTmp1.Add("Form", "关联表单");
                hTableTmp1.Add("ChangeItems", "最新变化项");
                hTableTmp1.Add("ShareInfo", "共享信息");
                hTableTmp1.Add("Gather", "关联收款");
                hTableTmp1.Add("Remind", "关联提醒");
                hTableTmp1.Add("SignIn", "关联签到");
                hTableTmp1.Add("Communicate", "关联沟通");
                hTableTmp1.Add("InterunitProduct", "关联客户产品");
                hTableTmp1.Add("ExpireFee", "关联服务收费");
                NAMED_ENUMNAME_DICT.Add("InterunitDetailObjectType", hTableTmp1);

                // 客户审核状态类型
                hTableTmp1 = new Hashtable();
                // Customer review filter: all, waiting, passed or vetoed.
                hTableTmp1.Add("All", "全部");
                hTableTmp1.Add("WaitingAudit", "待审");
                hTableTmp1.Add("Audit", "通过");
                hTableTmp1.Add("Veto", "否决");
                NAMED_ENUMNAME_DICT.Add("CustomerAuditStatus", hTableTmp1);

                // ERP->>转入进销存页面中的状态类型

                hTableTmp1 = new Hashtable();
                // Request states for pushing data to the stock system. Request is capitalised,
                // while handling, breakoff and end are lower case.
                hTableTmp1.Add("Request", "请求中");
                hTableTmp1.Add("handling", "处理中");
                hTableTmp1.Add("breakoff", "中止");
                hTableTmp1.Add("end", "完成");
                NAMED_ENUMNAME_DICT.Add("RequestState", hTableTmp1);

                //PC端->>业务详情->>销售跟单->>销售记录转入进销存审批状态类型
                hTableTmp1 = new Hashtable();
                // Last table built. The approval state of a sales record pushed to the stock
                // system is either not approved or approved.
                hTableTmp1.Add("NotApprove", "未审批");
                hTableTmp1.Add("PassApprove", "已审批");
                NAMED_ENUMNAME_DICT.Add("ApproveStatusType", hTableTmp1);
            }
            #endregion
        }
        #endregion

        #region CrmCommon
        /// <summary>
        /// Shared validation and state texts used across modules: names, tree levels, files,
        /// templates and review and sign states.
        /// </summary>
        public static class CrmCommon
		{
            public static string NAME_ISEXIST {get{return "已存在相同的名称。";}}
            public static string NAME_CONNOT_EMPTY {get{return "名称不能为空。";}}
            public static string NAME_LIMIT_5LEVEL { get { return "分级设置最大支持五级。"; } }
            public static string NAME_LIMIT_20LEVEL { get { return "分级设置最大支持二十级。"; } }
            public static string NAME_LIMIT_9LEVEL { get { return "分级设置最大支持九级。"; } }
            public static string FILE_NOTEXIST {get{return "文件未找到，可能文件已被删除或移动位置。";}}
            public static string TREE_NODE_NOTFIND  { get { return "没有找指定的的结点，它可能已被删除"; } }
            public static string EXPENDFIELD_NOTEXIST { get { return "指定的扩展字段不存在"; } }
            public static string REPORT_CREATEFAILED { get { return "创建报表文件失败。"; } }
            public static string ENUMITEM_NOTFOUND { get { return "枚举项未找到。"; } }
            /// <summary>
            /// Fixed limit text for customer main categories. The number 20 is part of the literal,
            /// so changing the real limit elsewhere does not update this message.
            /// </summary>
            public static string INTERUNITSTYLE_AMOUNTOVER { get { return "客户主分类已达到上限20个，不能再添加。"; } }
            
            
            //客户审核状态
            public static string CHECKED { get { return "通过"; } }
            /// <summary>
            /// Customer review state labels: passed and not approved.
            /// </summary>
            public static string UNCHECKED { get { return "未审批"; } }

            //客户来访，交流签收状态
            public static string CANCEL { get { return "忽略"; } }
            /// <summary>
            /// Sign and veto labels. CANCEL, CHECKEDNO, SIGN and UNSIGN are plain literals with no
            /// format slots.
            /// </summary>
            public static string CHECKEDNO { get { return "否决"; } }
            public static string SIGN { get { return "已签收"; } }
            public static string UNSIGN { get { return "未签收"; } }
            /// <summary>
            /// Despite the name, the text says the SQL Server full-text index feature is not
            /// installed.
            /// </summary>
            public static string SqlServerFullTextIsInstalled {get {return "SQLSERVER全文索引功能未安装。";}}


            public static string QUERYPROJECT_ISEXISTS { get { return "已存在相同名称的查询方案。"; } }
            public static string TEMPLATE_ISEXIST { get { return "已经存在相同名称的模版。"; } }
            public static string TEMPLATE_NOTFIND { get { return "没有找到指定的模版，它可能已被删除。"; } }
            public static string TEMPLATE_NAME_CONNOTEMPTY { get { return "模版名称不能为空。"; } }
            public static string TEMPLATE_ISUSE { get { return "模板正在使用，不能删除。"; } }
            /// <summary>
            /// The literal starts with a space character, which shows up in any output that does
            /// not trim it.
            /// </summary>
            public static string OUT_DEPARTMENT_ISEXISTS { get { return " 已存在客户圈部门。"; } }
		}
		#endregion

        #region CrmIm
        /// <summary>
        /// Instant message and message group texts.
        /// </summary>
        public static class CrmIm
        {
            /// <summary>
            /// The length limit of 1000 characters is written into the literal itself.
            /// </summary>
            public static string CHATCONTENT_TOOLEN { get { return "消息太长，不能发送长度超过1000字符的消息。"; } }
            public static string CHATCONTENT_ISEMPTY { get { return "洽谈内容不能为空。"; } }
            /// <summary>
            /// Two slots: {0} goes inside quotation marks, and {1} is appended straight after the
            /// sentence end. Format with "hi" and a reason gives the failed-message text followed
            /// directly by the reason, with no space added.
            /// </summary>
            public static string MESSAGEFAILED { get { return "消息“{0}”发送失败。{1}"; } }

            #region 消息群组
            /// <summary>
            /// 消息群组名称为空
            /// </summary>
            public static string MessageGroup_NameIsEmpty { get { return "消息群组名称为空。"; } }
            /// <summary>
            /// 消息群组名称已经存在
            /// </summary>
            public static string MessageGroup_NameIsExisted { get { return "消息群组名称已经存在。"; } }
            /// <summary>
            /// 消息群组不存在
            /// </summary>
            public static string MessageGroup_NotFound { get { return "消息群组不存在。"; } }
            /// <summary>
            /// 消息群聊不存在
            /// </summary>
            public static string MessageGroupChat_NotFound { get { return "消息群聊不存在。"; } }

            /// <summary>
            /// 消息群聊管理员不存在
            /// </summary>
            public static string MessageGroupChat_AdminNotFound { get { return "消息群聊管理员不存在。"; } }

            /// <summary>
            /// 获取群聊列表失败
            /// </summary>
            public static string MessageGroupChat_GetListFailed { get { return "获取群聊列表失败。"; } }

            /// <summary>
            /// 获取群聊成员失败
            /// </summary>
            public static string MessageGroupChat_GetMemberFailed { get { return "获取群聊成员失败。"; } }
            #endregion


        }
        #endregion

		#region Login
		/// <summary>
		/// Login failure and license texts. Most are plain literals, and a few need string.Format.
		/// </summary>
		public static class Login
		{
			/// <summary>
			/// Asks for an account, which may be a login name, an employee number or a mobile
			/// number.
			/// </summary>
			public static string REQUIRED_ACCOUNTNAME{get{return "请输入登录帐号（登录名或员工编号或员工手机号）。";}}
			public static string NOT_FIND_OPERATOR {get{return "账号信息不存在,请联系管理员!";}}
			public static string ACCOUNTORPASSWRD_ERROR {get{return "登录密码不正确，请重新输入登录密码。";}}
			public static string VALIDATECODE_EMPTY_ERROR { get { return "验证码不能为空。"; } }
			public static string VALIDATECODE_ERROR { get { return "验证码不正确，请重新输入。"; } }
			public static string VALIDATECODE_EXPIRED_ERROR { get { return "验证码已过期，请重新输入。"; } }
			public static string ISLOCKLOGIN_ERROR {get{return "该操作员已被暂停使用，无法登录。";	}}
			public static string ADMINIPADDRESS_ERROR {get{	return "系统限制了使用admin帐号的IP地址，请联系管理员。";}}
			public static string PASSWORDEXPIRE_ERROR {get{return "您的密码已过期，账号被停用，请联系管理员。";}}
			public static string LOCKNUMEMPTY_ERROR {get{return "您的账号需要安全钥匙才能进入系统，但没有绑定安全钥匙，请系统管理员。";}}
			public static string LOCKANDNOTIE_ERROR {get{return "您的账号已绑定安全钥匙，请使用IE浏览器进入系统。";}}
			public static string REQUESTLOCKNUM_ERROR {get{	return "您需要安全钥匙才能进入系统！请确认安全钥匙是否已经插入该计算机或已经正确安装安全钥匙驱动。";	}}
			public static string REQUESTLOCKNUM_EMPTY_ERROR {get{return "系统安全设置要求你使用安全钥匙才能登录。";}}
			public static string LOCKNUM_CHECK_ERROR {get{return "您的用户名和安全钥匙不匹配，请确认。";}}
			public static string LOCK_USERRANK_ERROR {get{return "您的安全钥匙级别错误，无法登录系统，请重新绑定安全钥匙。";	}}
			/// <summary>
			/// Text for a second concurrent login with the same account from another computer.
			/// </summary>
			public static string LOGIN_REPEAT_ERROR {get{return "该用户已经登录系统，不允许用同一账户在不同计算机同时登录。";	}}
			public static string LOGIN_DOGREISTER_ERROR {get{return "软件未注册已经超过30天，无法继续使用，请联系【管理员】注册软件。";}}
			public static string LOGIN_DOGREISTER_ERROR2 {get{return "软件未注册已经超过30天，其他人员无法继续使用！请使用【管理员】账户登录到【系统管理】【系统向导】【授权管理】中注册您的软件。";}}
			
			public static string LOGIN_Expired_ERROR { get { return "软件已经超出授权期限，无法继续使用！如需继续使用，请购买授权。"; } }
			/// <summary>
			/// {0} receives the number of days left. For example, 12 gives a text saying 12 days of
			/// unregistered use remain.
			/// </summary>
			public static string LOGIN_DOGREISTER_INFO {get{return "软件没有注册，还剩{0}天可继续使用，请用【北辰CRM 系统工具】-》【软件电子注册】功能注册您的软件。";}}
			public static string LOGIN_DOGREISTER_INFO2 {get{return "软件没有注册，还剩{0}天可继续使用，请通知管理员到【系统管理】【系统向导】【授权管理】中注册您的软件。";}}
			/// <summary>
			/// {0} is the current operator count and {1} the licensed count. For example, Format
			/// with 12 and 10 says that 12 operators exceed a license of 10.
			/// </summary>
			public static string LOGIN_USEROVER_INFO { get { return "当前操作员数{0}大于软件许可数{1}，请联系管理员删除多余操作员"; }}
			/// <summary>
			/// Same pattern as the previous text, but counting online operators instead of all
			/// operators.
			/// </summary>
			public static string LOGIN_ONLINEUSEROVER_INFO { get { return "在线操作员数{0}大于软件许可数{1}，请联系管理员删除多余操作员"; } }

            /// <summary>
            ///  非法RTX签名
            /// </summary>
            public static string LOGIN_NORTXSIGN { get { return "非法的RTX签名{0}"; } }

            /// <summary>
            /// Text refusing a login from the wrong client for a contact person.
            /// </summary>
            public static string LOGIN_EMPLOYEELOGINSTYLEERR { get { return "客户联系人只能从微信端登录系统"; } }
		}
		#endregion

		#region SystemManage
		/// <summary>
		/// System management labels and validation texts. Several length limits of 100 characters
		/// are written into the literals.
		/// </summary>
		public static class SystemManage
		{
			/// <summary>
			/// Security key labels, which are used as labels rather than as error sentences.
			/// </summary>
			public static string SECURYKEYLEVEL {get{return "安全钥匙级别";}}
			public static string SECURYKEYMACTH {get{return "对应安全钥匙";}}
			public static string CLEARBIND {get{return "清楚绑定";}}
			public static string USESECURYKEY {get{return "启用安全钥匙";}}
			public static string FAMOUSWORDS_NOTFOUND {get{return "名言信息不存在。";}}
			public static string FAMOUSWORDS_CONTENT_ISEMPTY {get{return "名言内容不能为空。";}}
			public static string FAMOUSWORDS_CONTENT_TOOLEN {get{return "名言内容长度不能超过500个字符。";}}
			public static string CORPNAME_NOT_EMPTY { get { return "公司名称不能为空。"; } }
			public static string CORPADDRESS_OVER_LENGTH { get { return "公司地址长度不能超过100个字符。"; } }
			public static string CORPPHONE_OVER_LENGTH { get { return "公司电话长度不能超过100个字符。"; } }
			public static string CORPFAX_OVER_LENGTH { get { return "公司传真不能超过100个字符。"; } }
			public static string CORPWEBSITEHOME_OVER_LENGTH { get { return "公司网站主页不能超过100个字符。"; } }
			public static string POST_OVER_LENGTH { get { return "公司邮政编码不能超过100个字符。"; } }
			public static string COUNTDOWNTITLE_OVER_LENGTH { get { return "设置倒计时标题不能超过100个字符。"; } }
			public static string OPERATOR_STATE_ADV_ANALYZER_TYPE_UNKNOW { get { return "操作员状态高级分析类型不能识别。"; } }
			public static string USERGROUP_NOTFIND { get { return "没有找到指定的用户组，它可能已被删除。"; } }
			public static string USERGROUP_ISEXIST { get { return "已存在相同名称的用户组。"; } }
            public static string ERP_NOT_SOPORT { get { return "无法侦测到连接的ERP版本，请用云帆 CRM系统工具 在【数据库连接设置】中 进行ER连接设置，仅支持云帆辉煌系列，V3系列，分销ERP(A8)系列，财贸双全系列、工贸系列"; } }
            public static string ERP_NOT_CONFIG_NODE { get { return "对应的主分类与进销存节点没有映射，请在系统管理--数据同步中进行设置。"; } }
            public static string ERP_NOT_CONFIG_DB { get { return "没有设置账务系统数据库连接，请使用设置工具进行设置。"; } }
		}
		#endregion	

		#region 服务管理
		/// <summary>
		/// Service management texts. SERVICE_STYLENAME ends with an arrow so that a caller can
		/// append a category name.
		/// </summary>
		public static class ServiceManage
		{
			public static string SERVICE_ISNOTEXIST {get{return "对不起，没有找到此服务信息，它可能已被删除。";}}
			public static string SERVICEStyle_ISNOTEXIST {get{return "对不起，没有找到此服务主分类信息，它可能已被删除。";}}
			public static string SERVICETYPEID_ISNOTEXIST {get{return "服务ID不存在，它可能已被删除。";}}
			/// <summary>
			/// The path label for all services. The next property is the same prefix with nothing
			/// after the arrow.
			/// </summary>
			public static string SERVICE_ALLSTYLENAME {get{ return "服务->全部";}}
			public static string SERVICE_STYLENAME {get{ return "服务->";}}
			public static string SERVICE_DATA_CSVNAME {get{return "服务数据";}}
			public static string SERVICE_REMIND_NOTFIND { get { return "没有找到指定的服务消息，它可能已被删除。"; } }
			public static string SERVICE_REMIND_TIME { get { return "开始时间大于结束时间。"; } }
			/// <summary>
			/// Length limits for service advice, result and content (500) and description (1000),
			/// written into the literals. These property names begin with ERVICE, not SERVICE.
			/// </summary>
			public static string ERVICE_ADVISE_LENGTH { get { return "建议长度不能大于500。"; } }
            public static string ERVICE_RESULT_LENGTH { get { return "服务处理长度不能大于500。"; } }
            public static string ERVICE_CONTENT_LENGTH { get { return "服务内容长度不能大于500。"; } }
            public static string ERVICE_DES_LENGTH { get { return "服务描述长度不能大于1000。"; } }
            public static string SERVICE_SERIALNUMBERISEXIST { get { return "服务编号重复。"; } }
		}
		#endregion

		#region FlowManage
		/// <summary>
		/// Workflow, activity, quote, fee, contract and collection texts that relate to approval
		/// state.
		/// </summary>
		public static class FlowManage
		{
			public static string FLOWCOEMPLOYEEINFO_NOTFOUND { get { return "流程关联人员信息未找到。"; } }
			public static string FLOWCOEMPLOYEEINFO_UNSUPORTTYPE { get { return "流程关联人员信息不支持此业务类型。"; } }
            /// <summary>
            /// Shown when a bill changed before approval, asking for a refresh. The next text is
            /// the same for signing.
            /// </summary>
            public static string FLOWCOEMPLOYEEINFO_CHECKFALSE { get { return "单据有改动，请刷新后再审批。"; } }
            public static string FLOWCOEMPLOYEEINFO_SIGNFALSE { get { return "单据有改动，请刷新后再签收。"; } }
			public static string ACTIVITY_NOTFOUND { get { return "对不起，没有找到此工作活动，它可能已被删除。"; } }
			public static string ACTIVITY_SIGNING_NOT_EDIT { get { return "目前此工作活动正处于审批中，不允许修改。"; } }
			public static string ACTIVITY_SIGNED_NOT_EDIT { get { return "目前此工作活动已被审批通过，不允许修改。"; } }
			public static string ACTIVITY_VETO_NOT_EDIT { get { return "目前此工作活动已被审批否决，不允许修改。"; } }
			public static string ACTIVITY_DATA { get { return "工作活动数据"; } }
			public static string ACTIVITY_SERIALNUMBER_EXIST { get { return "已存在此编号的工作活动。"; } }
			public static string ACTIVITY_CREATEFAIL { get { return "在创建工作活动信息时发生了未知错误。"; } }
			public static string ACTIVITY_STATUSMODIFY_NOT_EDIT { get { return "工作活动审批状态发送变化，无法修改。"; } }
			public static string PRICE_DATA { get { return "报价数据"; } }
			public static string PRICE_SERIALNUMBER_EXIST { get { return "已存在此编号的报价。"; } }
			public static string PRICE_CREATEFAIL { get { return "在创建报价信息时发生了未知错误。"; } }
			public static string PRICE_STATUSMODIFY_NOT_EDIT { get { return "工作活动审批状态发送变化，无法修改。"; } }
			public static string FEE_SERIALNUMBERISEXIST { get { return "费用序列号重复。"; } }
			public static string FEE_DATA_CSVNAME { get { return "费用数据"; } }
			public static string FEE_ISNOTEXIST { get { return "对不起，没有找到此费用信息，它可能已被删除。"; } }
			public static string FEE_ITEMS_ISEMPTY { get { return "费用列表项为空，不能保存。"; } }
			public static string FEE_USER_ISEMPTY { get { return "费用使用人为空，不能保存。"; } }
			public static string FEE_STATUSMODIFYCANTEDIT { get { return "费用单据审批状态发生变化，无法修改。"; } }
			public static string CONTRACT_DATA_CSVNAME { get { return "合同数据"; } }
			public static string CONTRACT_ISNOTEXIST { get { return "对不起，没有找到此合同信息，它可能已被删除。"; } }
			public static string CONTRACT_SERIALNUMBER_EXIST { get { return "已存在此编号的合同。"; } }
			public static string CONTRACT_CREATEFAIL { get { return "在创建合同信息时发生了未知错误。"; } }
			public static string CONTRACT_STATUSMODIFY_NOT_EDIT { get { return "合同审批状态发生变化，无法修改。"; } }
			public static string WORKFLOWD_ELETEGATENO_FIND { get { return "对不起，没有找到此委托信息，它可能已被删除。"; } }
			public static string WORKFLOWINSTANCE_NOTFIND { get { return "没有找到指定的流程，它可能已被删除。"; } }
			public static string REQUIRED_WFTYPENAME { get { return "流程分类名称不能为空。"; } }
			/// <summary>
			/// Shown when the chosen new handler is already a handler of the current node.
			/// </summary>
			public static string WORKFLOW_UPDATEPROCESSUSER_ERROR { get { return "修改处理人失败，目标操作员已是本节点处理人。"; } }
			public static string GATHER_STATUSMODIFY_NOT_EDIT { get { return "收款单审批状态发生变化，无法修改。"; } }
            public static string SERVICEFEE_STATUSMODIFY_NOT_EDIT{get{return "服务收费单审批状态发生变化，无法修改。";}}
		}
		#endregion

		#region 销售管理
		/// <summary>
		/// Sales follow-up and sales target texts.
		/// </summary>
		public static class SalesTaskManage
		{
			public static string SALESTASK_DATA_CSVNAME {get{return "跟单数据";}}
			public static string SALESTASK_ISNOTEXIST {get{return "对不起，没有找到此跟单信息，它可能已被删除。";}}
            public static string SALESTARGET_ISNOTEXIST { get { return "对不起，没有找到此销售任务信息，它可能已被删除。"; } }
			public static string SALESTASKTYPEID_ISNOTEXIST {get{return "请至少一条销售跟单再执行移交操作。";}}
			public static string SALESTASKCORRIVAL_NOTEXIST { get { return "对不起，没有找到此竞争对手信息，它可能已被删除。"; } }
			public static string SALESTASKDEMAND_NOTEXIST { get { return "对不起，没有找到此需求分析信息，它可能已被删除。"; } }
			public static string SALESTASKSWOT_NOTEXIST { get { return "对不起，没有找到此SWOT信息，它可能已被删除。"; } }
		}
		#endregion

		#region 业务统计
		/// <summary>
		/// Trade statistics labels and export names. Each of the names ends with a full stop inside
		/// the literal.
		/// </summary>
		public static class SalesLogManage
		{
			public static string OWNER_COMPANY {get{return "本公司";}}
			public static string ISSALETASKTOREGISTER {get{return "销售跟单已完成，由于无交易记录权限，故不能转入交易记录。";}}
			public static string CUSTOMERSALE_DATA_CSVNAME {get{return "客户销售统计数据。";}}
			public static string CUSTOMERACTIVE_DATA_CSVNAME {get{return "客户活跃统计数据。";}}
			public static string PRODUCTEXCHANGE_DATA_CSVNAME {get{return "产品交易统计数据。";}}
			public static string SALESLOG_DATA {get{return "交易记录数据。";}}
		}
		#endregion

		#region 客户管理
		/// <summary>
		/// Customer texts for lookups, duplicates, drafts, labels, templates and import field
		/// names.
		/// </summary>
		public static class CustomerManage
		{
			public static string CUSTOMER_NOTFIND {get{return "没有找到指定的客户，他可能已被删除。";}}
			public static string CUSTOMER_SERIALNUMBER_EXIST { get { return "已存在此编号的客户。"; } }
			public static string CUSTOMER_NAME_EXIST { get { return "已存在此名称的客户。"; } }
			public static string CUSTOMER_CREATEFAIL {get{return "在创建客户信息时发生了未知错误。";}}
			public static string CUSTOMER_HANDOVER_ERRINFO {get{return "客户移交必须职员和部门同为空。";}}
			public static string CUSTOMER_DRAFT_ISEXIST {get{return "已存在相同名称的客户草稿。";}}
			public static string CUSTOMER_DRAFT_NAMECANNOTEMPTY {get{return "客户草稿名称不能为容。";}}
			public static string CUSTOMER_DRAFT_NOTFIND {get{return "没有找到指定的客户草稿信息。";}}
			public static string CUSTOMER_DATA_CSV {get{return "客户数据";}}
			public static string CUSTOMETEMPLATE_FORM_NOTFIND {get{return "此客户模版已启用表单，但似乎没有与此模版对应的表单数据。请到模版设置中进行表单设置。";}}
			public static string CUSTOMELABLE_NAME_NOTEMPTY {get{return "客户标签名称不能为空。";}}
			public static string CUSTOMELABLE_NAME_EXISTS {get{return "已经存在相同名称的客户标签。";}}
			public static string CUSTOMELABLE_NOTFIND {get{return "没有找到指定的客户标签，它可能已被删除。";}}
			public static string CUSTOMER_TEMPLATE_FIELD_EXISTS {get{return "导入数据时，请保持客户模板字段名称不重复。";}}
			public static string CUSTOMER_LINKMAN_TEMPLATE_FIELD_EXISTS {get{return "导入数据时，请保持联系人模板字段名称不重复。";}}
			/// <summary>
			/// Creation is refused on a category or department that is not a leaf node. Both texts
			/// are plain literals.
			/// </summary>
			public static string CUSTOMER_DENYCREATEINLEAFSTYLE {get{return "不能在非叶子结点主分类中创建客户。";}}
			public static string CUSTOMER_DENYCREATEINLEAFDEPT {get{return "不能在非叶子结点部门中创建客户。";}}
            public static string CUSTOMER_NOMANAGERTYPEID { get { return "客户经理不能为空。"; } }
            public static string CUSTOMERTEMPLATE_NOTFIND { get { return "没有找到指定的客户模版，它可能已被删除。"; } }
            public static string CUSTOMERTEMPLATE_NAME_CONNOTEMPTY { get { return "客户模版名称不能为空。"; } }
            public static string CUSTOMERTEMPLATE_ISEXIST { get { return "已经存在相同名称的客户模版。"; } }
        }
		#endregion

		#region 联系人管理
		/// <summary>
		/// Contact person texts.
		/// </summary>
		public static class LinkManManage
		{
			public static string LINKMAN_NOTINFO {get{return "没有找到指定的联系人，他可能已被删除。";}}
			public static string MOBILEPHONE_ISEXISTS {get{return "联系人手机号码不能重复，请重新输入。";}}
			public static string LINKMAN_DATA_CSVNAME {get{return "联系人数据。";}}
			
		}
		#endregion

		#region 公司平台
		/// <summary>
		/// Article and column texts, plus a table of color names that the static constructor fills.
		/// </summary>
		public static class CompanyPlatform
		{
			/// <summary>
			/// Maps a color code to a Chinese color name. The codes are stored lower case with a
			/// leading hash, and Hashtable is case-sensitive by default, so #ff0000 finds the name
			/// for red but #FF0000 returns null.
			/// </summary>
			public static Hashtable dict = new Hashtable();
			public static string THEAD_SERIALNUMBERREDUPLICATE { get { return "文章序列号重复。"; } }
			public static string BBSCATEGORY_NOTEXISTS { get { return "该栏目不存在，或你没有权限查看，请重新选择。"; } }
			public static string ARTICLE_NOTFIND { get { return "没有找到指定的文章，它可能已被删除。"; } }
			public static string ARTICLE_SERIALNUMBER_EXIST { get { return "已存在此编号的文章。"; } }
			public static string ARTICLE_POSTEFAIL{get{return "在发表文章时发生了未知错误。";}}
			public static string COLUMN_ISEXISTS{get{return "同一父节点下具有同名的栏目。";}}
			public static string COLUMN_NOTEXISTSPARENT{get{return "没有匹配该栏目的父节点。";}}
			public static string COLUMN_OVERSTEP{get{return "超过栏目最大层数。";}}
			public static string COLUMN_AMOUNTOVER{get{return "栏目数已达到最大限制数10个。";}}
			public static string ARTICAL_ACCESSDENY { get { return "没有查看指定文章的权限。"; } }
			public static string OUTERTOPIC_TITLEISEMPTY { get { return "文章标题不能为空。"; } }
			public static string OUTERTOPIC_URLISEMPTY { get { return "文章链接地址不能为空。";}}
			
			/// <summary>
			/// Runs once, on first access to any static member of CompanyPlatform. Reading only the
			/// string properties also triggers it, because any static member access runs the type
			/// initializer. A duplicate key would throw and make the whole class unusable.
			/// </summary>
			static CompanyPlatform()
			{
				#region 静态构造函数
				// Each Add uses a six-digit hex code. Iterating the table does not follow this
				// order.
				dict.Add("#000000","黑色");
				dict.Add("#008000","绿色");
				dict.Add("#800000","褐色");
				dict.Add("#808000","橄榄色");
				dict.Add("#000080","深蓝");
				dict.Add("#800080","紫色");
				dict.Add("#ffff00","黄色");
				dict.Add("#00ff00","浅绿");
				dict.Add("#00ffff","浅蓝");
				dict.Add("#ff0000","红色");
				dict.Add("#0000ff","蓝色");
				// Last color entry. The table then holds twelve codes.
				dict.Add("#996633","怀旧色");
				#endregion
			}
		}
		#endregion

		#region 工作管理
		/// <summary>
		/// Task, schedule and appraisal texts. This class also has WorkCollectSetting_Items, a
		/// public Dictionary filled by a collection initializer whose keys mix case, such as
		/// interunit and Schedule. The default comparer is case-sensitive, so a lookup must match
		/// each key exactly. A repeated key in the initializer would throw during type
		/// initialization.
		/// </summary>
		public static class ActionManage
		{
			public static string TASK_NOTFIND { get { return "没有找到指定的目标，它可能已被删除。"; } }
			public static string TASK_SUBJECT_NOTEMPTY { get { return "目标主题不能为空。"; } }
			public static string TASK_CONTENT_NOTEMPTY { get { return "目标内容不能为空。"; } }
			public static string TASK_SUBJECT_ISEXIST { get { return "已存在相同主题的目标。"; } }
			public static string TASK_SUMMARY_NOTEMPTY { get { return "目标总结不能为空。"; } }
			public static string TASK_FORMFIELD_ISEMPTY { get { return "没有找到任何可用的表单字段。"; } }
			public static string POSTIL_NOTEMPTY { get { return "批注不能为空。"; } }
			public static string SCHEDULE_SUBJECT_NOTEMPTY { get { return "日程主题为空。"; } }
			public static string SCHEDULE_CONTENT_NOTEMPTY { get { return "日程内容中能为容。"; } }
			public static string SCHEDULE_NOTFIND { get { return "没有找到指定的日程。"; } }
			public static string TASKTEMPLATE_NOTINFO { get { return "没有找指定的考评模板，他可能已被删除。"; } }
			/// <summary>
			/// Appraisal standard not found. The work collection item table that follows is public
			/// and not readonly, so callers can change its entries at run time.
			/// </summary>
			public static string TASKKPI_NOTINFO { get { return "没有找指定的考核标准，他可能已被删除。"; } }

            /// <summary>
            /// 工作收集设置项目
            /// </summary>
            public static System.Collections.Generic.Dictionary<string, string> WorkCollectSetting_Items = new System.Collections.Generic.Dictionary<string, string> 
            { 
                { "interunit","新增客户"},
                { "linkman","新增联系人"},
                { "tel","接听电话"},
                { "Schedule","新增日程"},
                { "mytask","新增目标"},
                { "Activity","工作活动新增"},
                { "ProPrice","新增报价"},
                { "Fee","新增费用"},
                { "Contract","新增合同"},
                { "allcanreport","新增工作流"},
                { "SalesTask","新增跟单"},
                { "SaleTaskRecord","销售进展新增"},
                { "SalesRegister","交易记录新增"},
                { "Service","新增服务"},
                { "bbs","新增文章"},
                { "MobileSign","外勤签到"}
            };
		}
		#endregion

		#region 例行管理
		/// <summary>
		/// Routine work texts.
		/// </summary>
		public static class RoutineManage
		{
			public static string NOT_FOUND { get { return "没有找到指定的例外工作。"; } }
			public static string SUBJECT_ISEMPTY { get { return "例行工作主题为空。"; } }
			/// <summary>
			/// {0} takes the maximum subject length. For example, 50 gives a text saying the
			/// subject may not exceed 50 characters.
			/// </summary>
			public static string SUBJECT_TOOLEN { get { return "例行工作主题长度不能超过{0}个字符。"; } }
			public static string SUBJECT_ISEXIST { get { return "例行工作主题已经存在。"; } }
		}
		#endregion

		#region 部门管理
		/// <summary>
		/// Department texts. PERSON is a single-character unit label for head counts.
		/// </summary>
		public static class DepartmentManage
		{
			public static string EXISTS_NAME{get{return "同级已存在相同的部门名称。";}}
			public static string PERSON{get{return "人";}}
		}
		#endregion

		#region 职员管理
		/// <summary>
		/// Employee account and post texts.
		/// </summary>
		public static class EmployeeManage
		{
			public static string OLD_PASSWORD_ERROR{get{return "您输入的旧密码不正确，无法更改密码。";}}
			public static string ADD_EMPLOYEE_NAME_EXISTS{get{return "新增的职员名称与职员库中已有的名称重复，请修改职员名称再保存。";}}
			public static string EDIT_EMPLOYEE_NAME_EXISTS{get{return "修改后的职员名称与职员库中已有的名称重复，请修改职员名称再保存。";}}
			/// <summary>
			/// The literal embeds a carriage return and line feed, so plain-text displays show two
			/// lines. HTML output collapses the break into whitespace unless it is converted first.
			/// </summary>
			public static string NOT_SET_INACTIVE{get{return "该操作员还有未处理工作，不能停用\r\n请先通知操作员处理未完成工作。";}}
			public static string HAVE_INTERNUIT_DATA { get { return "存在创建人为该人员的客户数据,请先移交。";}}
			public static string HAVE_SALETASK_DATA { get { return "存在创建人为该人员的销售跟单数据，请先移交。"; } }
			public static string CONFIG_LIMIT_LOGINNAME_RE{get{return "登录名重复。";}}
			public static string CONFIG_LIMIT_NOTOBJECT{get{return "没有该内部对象。";}}
			public static string EMPLOYEE_NOTFIND { get { return "没有找到指定的职员，可能已离职或已被删除。"; } }
			public static string EMPLOYEE_SETTING_ISNOTADMIN { get { return "您不是系统管理员不能进行此项操作，请与管理员联系。"; } }
			public static string EMLOYEE_SETTING_PRODUCTVERSIONNONSUPPORT { get { return "此版本CRM不支持此项操作，若想开启此功能您可以升级到标准版或协同版。"; } }
			public static string EMPLOYEE_SETTING_EMPLOYEEISNOTOPERATOR { get { return "此员工不是操作员，不能进行此项操作。"; }}
			public static string POST_ISEXIST { get { return "已经存在相同名称的岗位。"; } }
			public static string POST_NOTFIND { get { return "没有找到指定的岗位信息，它可能已被删除。"; } }
			public static string EMPLOYEE_DATA { get { return "职员数据"; } }
			/// <summary>
			/// {0} is the licensed maximum operator count.
			/// </summary>
			public static string USEROVER_INFO { get { return "操作员数已达或超过最大许可数{0}"; } }
			public static string EDIT_EMPLOYEE_STYLE_ISNULL { get { return "类别不能为空。"; } }
		}
		#endregion

		#region 模板管理
		/// <summary>
		/// Template name limits. The 50-character limit is written into the literal.
		/// </summary>
		public static class TemplateManage
		{
			public static string TEMPLATE_NAME_NOTEMPTY { get { return "模板名不能为空。"; } }
			public static string TEMPLATE_OVER_LENGTH { get { return "模板名长度超过50个字符了。"; } }
		}
		#endregion

		#region 注册信息管理
		/// <summary>
		/// Security key binding texts.
		/// </summary>
		public static class KeySecuryManager
		{
			public static string KEY_USED { get { return "指定的安全钥匙已经被使用。"; } }
			public static string KEY_BIND_SUCCESS { get { return "绑定安全钥匙成功。"; } }
		}
		#endregion

		#region 常用人组管理
		/// <summary>
		/// Texts for existing or missing common personal groups.
		/// </summary>
		public static class PersonalGroup
		{
			public static string GROUP_ISEXIST { get { return "常用人组已存在。"; } }
			public static string GROUP_NOTFOUND { get { return "常用人组不存在，或已被删除。"; } }
		}
		#endregion

		#region 产品管理
		/// <summary>
		/// Product texts. The 150-character name limit is written into the literal.
		/// </summary>
		public static class Product
		{
			public static string PRODUCT_ISNOTEXIST { get { return "对不起，没有找到此产品信息，它可能已被删除。"; } }
			public static string PRODUCTLIST_ISNOTEXIST { get { return "对不起，没有找到此类产品。"; } }
			public static string PRODUCT_SERIALNUMBERISEXIST { get { return "产品序列号重复。"; } }
			public static string PRODUCT_NAME_NOTEMPTY { get { return "产品名称为不能为空。"; } }
			public static string PRODUCT_OVER_LENGTH { get { return "产品名称超过150个字符。"; } }
			public static string PRODUCT_DATA_NAME { get { return "产品数据"; } }
		}
		#endregion

		#region 邮件管理
		/// <summary>
		/// Mail account, address book, mail and mail group texts. Some member names start with
		/// lower-case mail and others with Mail.
		/// </summary>
		public static class Mail
		{
			public static string MailSetting_AccountName_IsEmpty { get { return "账户名称不能为空。"; } }
			public static string MailSetting_AccountName_IsUsed { get { return "账户名称已被占用。"; } }
			public static string MailSetting_EmailAddress_IsUsed { get { return "邮箱地址已被占用。"; } }
			public static string MailSettingInfo_NotFound { get { return "配置项未找到。"; } }
			
			public static string AddressBook_NotFound { get { return "地址项没有找到。"; } }
			public static string AddressBook_MailAddress_IsEmpty { get { return "邮件地址不能为空。"; } }
			public static string AddressBook_Name_IsEmpty { get { return "名称不能为空。"; } }
			public static string AddressBook_Name_IsUsed { get { return "名称已被占用。"; } }

			public static string mail_Subject_IsEmpty { get { return "邮件主题不能为空。"; } }
			public static string mail_Recevier_IsEmpty { get { return "收件人地址不能为空。"; } }
			
			public static string Mail_NotFound { get { return "没有找到邮件。"; } }

			public static string MAILGROUP_NAME_ISEXIST { get { return "已存在相同名称的邮件组。"; } }
			public static string MAILGROUP_NOTFIND { get { return "没有找到批定的邮件组，它可能已被删除。"; } }
            public static string mail_EMAILBOXNOTSET {get {return "你还没有设置邮箱，请到“个人平台>>邮件管理”中去设置。";}}
		}
		#endregion

		#region 自定义报表
		/// <summary>
		/// Custom report texts. Despite the names, FORMNAME_ISEMPTY says the report name is empty
		/// and REPORTNAME_ISEMPTY says the form is empty.
		/// </summary>
		public static class Reprot
		{
			public static string CUSTOMREPORT_FORMNAME_ISEMPTY { get { return "报表名称不能为空。"; } }
			public static string CUSTOMREPORT_REPORTNAME_ISEMPTY { get { return "表单不能为空。"; } }
			public static string CUSTOMREPORT_INFO_NOTFIND { get { return "没有找到报表数据。"; } }
			public static string CUSTOMREPORT_INFO_ISEMPTY { get { return "没有选择报表。"; } }
		}
		#endregion

		#region 全文索引
		/// <summary>
		/// Single text for a missing full-text index entry.
		/// </summary>
		public static class FullIndex
		{
			public static string IndexNotFound { get { return "没找到全文索引项。"; } }
		}
		#endregion

		#region  OnlineImport
		/// <summary>
		/// 在线导入数据
		/// </summary>
		public static class OnlineImport
		{
			/// <summary>
			/// Import texts. The plain ones are properties, and the ones below are methods that
			/// build a text from arguments.
			/// </summary>
			public static string NOT_EMPTY { get { return "不能为空，请检查Excel数据。"; } }
			public static string REPEAT_ERROR { get { return "导入客户及联系人数据完成，但有错误发生，有编码重复或名称重复数据。"; } }
			public static string CUSTOMER_LINKMAN_ERROR { get { return "导入客户及联系人发生错误。"; } }
			public static string COMMODITY_ERROR { get { return "导入商品发生错误。"; } }
			public static string EMPLOYEE_ERROR { get { return "导入职员发生错误。"; } }
			public static string CharOverLength { get { return "超过20个字符了，请检查Excel数据。"; } }
			public static string FILEFORMAT_NOTSUPPORT { get { return "支持导入的文件格式(只支持xls和xlsx文件)。"; } }

			/// <summary>
			/// Builds the text by concatenation, with no string.Format, so braces in the arguments
			/// are harmless. The customer name goes in the first pair of brackets and msg in the
			/// number slot. For example, name A and number 001 give a text that says customer A
			/// with number 001 already exists. A null argument concatenates as empty text.
			/// </summary>
			public static string CustomerSNExists(string interunitName,string msg) { return "客户【"+interunitName+"】编号【" + msg + "】相同的在CRM中已经存在。"; }
			/// <summary>
			/// Places msg, the customer name, inside the brackets of a text saying that adding the
			/// customer failed.
			/// </summary>
			public static string CustomerAddError(string msg) { return "新增客户【"+ msg+"】发生错误。";}
			/// <summary>
			/// For example, msg X gives a text saying a customer named X already exists in the CRM.
			/// </summary>
			public static string CustomerExists(string msg) { return "客户名称【" + msg + "】相同的在CRM中已经存在。"; }
			/// <summary>
			/// Wraps the item name in brackets inside a text saying the item import failed.
			/// </summary>
			public static string ImportCommodityError(string msg) { return "导入商品【"+msg+"】发生错误。"; }
			/// <summary>
			/// These three employee import methods share one prefix, and each appends its own
			/// failure reason after the bracketed name.
			/// </summary>
			public static string AddEmployeeError(string msg) { return "导入职员【" + msg + "】添加失败。"; }
			/// <summary>
			/// Reason: a repeated serial number.
			/// </summary>
			public static string AddEmployeeRepeatSNError(string msg) { return "导入职员【" + msg + "】发生序列号重复错误。"; }
			/// <summary>
			/// Reason: a repeated name.
			/// </summary>
			public static string AddEmployeeRepeatNameError(string msg) { return "导入职员【" + msg + "】发生名称重复错误。"; }

		}
		#endregion

		#region  TreeManage
		/// <summary>
		/// One text for a tree with no usable nodes.
		/// </summary>
		public static class TreeManage
		{
			public static string NO_TreeNode { get { return "没有找到任何可用的结点。"; } }
			
		}
		#endregion

        #region OA
        /// <summary>
        /// Office resource texts, grouped by regions for office supplies, meeting rooms and cars.
        /// </summary>
        public static class OA
        {
            #region 办公用品
            /// <summary>
            /// Office supply bill texts for empty bills, the export label, and bills not found.
            /// </summary>
            public static string OfficeProductStorageInBill_NotFindProduct{get{return "没有在入库单中找到任何产品，无法入库。";}}
            public static string OfficeProductStorageOutBill_NotFindProduct { get { return "没有在领用单中找到任何产品，无法领用。"; } }
            public static string OfficeProductStorage_DataExport {get{return "办公用品";}}
            public static string OfficeProductStorageInBill_NotFind{get{return "没有找到办公用品入库单，它有可能已被删除。";}}
            public static string OfficeProductStorageOutBill_NotFind{get {return "没有找到办公用品领用单，它有可能已被删除。"; }}
            #endregion
            #region 会议室管理
            /// <summary>
            /// Meeting room and meeting validation texts. The 50-character limits are written into
            /// the literals.
            /// </summary>
            public static string Meet_MeetRoomNameExists { get { return "已经存在相同的会议室名称。"; } }
            public static string Meet_MeetRoomNameLength { get { return "会议室名称长度不能大于50。"; } }
            public static string Meet_MeetSubjectLength { get { return "会议主题长度不能大于50。"; } }
            public static string Meet_MeetRoomNameIsEmpty { get { return "会议室名称不能为空。"; } }
            public static string Meet_MeetIsOver { get { return "会议已经结束，不能进行取消操作。"; } }
            public static string Meet_MeetSubjectIsEmpty { get { return "会议主题不能为空。"; } }
            public static string Meet_MeetRoomNotDelete { get { return "会议室已存在关联会议，请先删除关联会议，再删除会议室。"; } }
            public static string Meet_MeetStartTimeIsEmpty { get { return "预定会议的开始时间不能为空。"; } }
            public static string Meet_MeetEndTimeIsEmpty { get { return "预定会议的结束时间不能为空。"; } }
            /// <summary>
            /// Shown when a requested time range overlaps another meeting.
            /// </summary>
            public static string Meet_MeetStartTimeLimit { get { return "该时间范围与其他会议存在重叠，请重新选择时间。"; } }
            public static string Meet_MeetNowTimeGreaterThanStarTime { get { return "预定会议的开始时间不能小于当前时间。"; } }
            public static string Meet_MeetNowTimeGreaterThanEndTime { get { return "预定会议的结束时间不能小于当前时间。"; } }
            public static string Meet_MeetStartTimeGreaterThanEndTime { get { return "预定会议的结束时间不能小于开始时间。"; } }
            public static string Meet_NotMeetRight { get { return "你没有权限查看该会议详情。"; } }
            public static string Meet_MeetRoomNotUse { get { return "该会议室不可用，请重新选择会议室。"; } }
            /// <summary>
            /// Despite the Exists suffix, this text and the next one say that the room or the
            /// meeting was not found.
            /// </summary>
            public static string Meet_MeetRoomExists { get { return "没有找到会议室。"; } }
            public static string Meet_MeetExists { get { return "没有找到会议。"; } }
            #endregion
            #region 车辆管理
            /// <summary>
            /// Car validation texts for missing keys, links to bills, plate numbers and current
            /// state. Car_CarIsReserve adds a clause that approval cannot pass, while
            /// Car_CarIsReservePd only states the reservation.
            /// </summary>
            public static string Car_CarIdIsEmpty { get { return "车辆主键不能为空或主键未找到。"; } }
            public static string Car_CarNotDelete { get { return "车辆已存在关联单据，请删除相关单据后再删除。"; } }
            public static string Car_CarInfoExists { get { return "车辆信息未找到或无权查看。"; } }
            public static string Car_CarPlateNumberIsEmpty { get { return "车牌号不能为空。"; } }
            public static string Car_CarPlateNumberExists { get { return "车牌号已存在。"; } }
            public static string Car_CarIsReserve { get { return "车辆在此时间段范围内已被预定，不能审批通过。"; } }
            public static string Car_CarIsReservePd { get { return "车辆在此时间段范围内已被预定。"; } }
            public static string Car_CarNotActual { get { return "车辆在此时间段范围内正在使用。"; } }
            public static string Car_CarIsUselessness { get { return "车辆已报废。"; } }
            public static string Car_CarIsMaintain { get { return "车辆在此时间段范围内在进行维修。"; } }
            public static string Car_CarIsYearDetection { get { return "车辆在此时间段范围内在进行年检。"; } }
            public static string Car_CarIsCanUse { get { return "车辆可以使用。"; } }
            public static string Car_CarStateIsEmpty { get { return "车辆状态不能为空。"; } }

            /// <summary>
            /// Car request bill texts.
            /// </summary>
            public static string CarUseApplyBill_SubjectIsEmpty { get { return "车辆申请单主题为空。"; } }
            public static string CarUseApplyBill_NotFind { get { return "没有找到车辆申请单，它可能已被删除。"; } }

            /// <summary>
            /// Car inspection or repair bill texts. The second refuses a new bill for a scrapped
            /// car.
            /// </summary>
            public static string CarMaintainBill_NotFind { get { return "没有找到车辆年检/维修单，它可能已被删除。"; } }
            public static string CarMaintainBill_CreateBillFailed_CarIsUselessness { get { return "车辆处于报废状态无法新建年检/维修单。"; } }

            #endregion

        } 
        #endregion
        #region 考勤管理
        /// <summary>
        /// Attendance texts for leave, outings and business trips.
        /// </summary>
        public static class WorkAttendanceManage
        {
            /// <summary>
            /// Each text follows the same sorry-not-found pattern with a different record kind.
            /// </summary>
            public static string WORKLEAVE_ISNOTEXIST {get{return "对不起，没有找到此请假信息，它可能已被删除。";}}
            public static string WORKOUT_ISNOTEXIST {get{return "对不起，没有找到此外出信息，它可能已被删除。";}}
            public static string WORKERRAND_ISNOTEXIST {get{return "对不起，没有找到此出差信息，它可能已被删除。";}}
        } 
        #endregion
	}
}
