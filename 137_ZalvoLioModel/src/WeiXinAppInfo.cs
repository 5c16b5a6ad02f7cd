using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 项目url路由段名常量
    /// </summary>
    public class GloableConst
    {
        /// <summary>
        /// 移动端路由碎片名
        /// </summary>
        public const string MobileAppUrlSegment = "mp";
    }

    /// <summary>
    /// 企业号应用 common 配置项名称
    /// </summary>
    public class WeiXinAppKeyName
    {
        /// <summary>
        /// 每日新闻
        /// </summary>
        public const string WeiXinApp_DayNews = "WeiXinApp_DayNews";
        /// <summary>
        /// 企业平台  
        /// </summary>
        public const string WeiXinApp_CompanyPlatform = "WeiXinApp_CompanyPlatform";

        /// <summary>
        /// 我的任务 
        /// </summary>
        public const string WeiXinApp_MyTask = "WeiXinApp_MyTask";

        /// <summary>
        /// 往来单位 
        /// </summary>
        public const string WeiXinApp_Interunit = "WeiXinApp_Interunit";

        /// <summary>
        /// 销售任务
        /// </summary>
        public const string WeiXinApp_SalesTask = "WeiXinApp_SalesTask";

        /// <summary>
        /// 客服管理（售后服务）
        /// </summary>
        public const string WeiXinApp_Service = "WeiXinApp_Service";

        /// <summary>
        /// 促销申请
        /// </summary>
        public const string WeiXinApp_Activity = "WeiXinApp_Activity";

        /// <summary>
        /// 费用  
        /// </summary>
        public const string WeiXinApp_Fee = "WeiXinApp_Fee";

        /// <summary>
        /// 价格  
        /// </summary>
        public const string WeiXinApp_Price = "WeiXinApp_Price";

        /// <summary>
        /// 合同
        /// </summary>
        public const string WeiXinApp_Contract = "WeiXinApp_Contract";

        /// <summary>
        /// 收款
        /// </summary>
        public const string WeiXinApp_Gather = "WeiXinApp_Gather";

        /// <summary>
        /// 工作安排
        /// </summary>
        public const string WeiXinApp_DoWork = "WeiXinApp_DoWork";

        /// <summary>
        /// 会议安排
        /// </summary>
        public const string WeiXinApp_Meet = "WeiXinApp_Meet";

        /// <summary>
        /// 会议室预订
        /// </summary>
        public const string WeiXinApp_MeetRoom = "WeiXinApp_MeetRoom";

        /// <summary>
        /// 车辆 
        /// </summary>
        public const string WeiXinApp_Car = "WeiXinApp_Car";

        /// <summary>
        /// 办公用品 
        /// </summary>
        public const string WeiXinApp_OfficeProducts = "WeiXinApp_OfficeProducts";

        /// <summary>
        /// 请假    
        /// </summary>
        public const string WeiXinApp_WorkLeave = "WeiXinApp_WorkLeave";

        /// <summary>
        /// 消息
        /// </summary>
        public const string WeiXinApp_Message = "WeiXinApp_Message";

        /// <summary>
        /// 提醒
        /// </summary>
        public const string WeiXinApp_Remind = "WeiXinApp_Remind";

        /// <summary>
        /// 日报汇报
        /// </summary>
        public const string WeiXinApp_AllCanReport = "WeiXinApp_AllCanReport";
        /// <summary>
        /// 往来单位互动
        /// </summary>
        public const string WeiXinApp_InterunitCircleInSide = "WeiXinApp_InterunitCircleInSide";

        /// <summary>
        /// 外部往来互动
        /// </summary>
        public const string WeiXinApp_InterunitCircleOutSide = "WeiXinApp_InterunitCircleOutSide";

        /// <summary>
        /// 统计报表
        /// </summary>
        public const string WeiXinApp_Report = "WeiXinApp_Report";
        /// <summary>
        /// 直销客户联系人管理
        /// </summary>
        public const string WeiXinApp_Cotacts = "WeiXinApp_Cotacts";
        /// <summary>
        /// 在线签到
        /// </summary>
        public const string WeiXinApp_MyTaskScheduleSign = "WeiXinApp_MyTaskScheduleSign";
        /// <summary>
        /// 客户拜访
        /// </summary>
        public const string WeiXinApp_MyTaskWorkTraceSign = "WeiXinApp_MyTaskWorkTraceSign";
        /// <summary>
        /// 工作计划及小结
        /// </summary>
        public const string WeiXinApp_MyTaskDayTask = "WeiXinApp_MyTaskDayTask";
        /// <summary>
        /// ERP仓库查询
        /// </summary>
        public const string WeiXinApp_ErpStocks = "WeiXinApp_ErpStocks";
        /// <summary>
        /// 工资单
        /// </summary>
        public const string WeiXinApp_SalaryBill = "WeiXinApp_SalaryBill";
    }

    /// <summary>
    /// 控制器名称类
    /// </summary>
    public class WeiXinAppController
    {
        #region 企业号应用控制器类别

        /// <summary>
        /// 每日新闻
        /// </summary>
        public const string WeiXinApp_DayNewsController = "WeiXinApp_DayNews";
        /// <summary>
        /// 企业平台
        /// </summary>
        public const string WeiXinApp_CompanyPlatformController = "WeiXinApp_CompanyPlatform";
        /// <summary>
        /// 我的任务
        /// </summary>
        public const string WeiXinApp_MyTaskController = "WeiXinApp_MyTask";
        /// <summary>
        /// 往来单位
        /// </summary>
        public const string WeiXinApp_InterunitController = "WeiXinApp_Interunit";

        /// <summary>
        /// 销售任务
        /// </summary>
        public const string WeiXinApp_SalesTaskController = "WeiXinApp_SalesTask";

        /// <summary>
        /// 客服管理（售后服务）
        /// </summary>
        public const string WeiXinApp_ServiceController = "WeiXinApp_Service";

        /// <summary>
        /// 促销申请
        /// </summary>
        public const string WeiXinApp_ActivityController = "WeiXinApp_Activity";

        /// <summary>
        /// 费用  
        /// </summary>
        public const string WeiXinApp_FeeController = "WeiXinApp_Fee";

        /// <summary>
        /// 价格 
        /// </summary>
        public const string WeiXinApp_PriceController = "WeiXinApp_Price";

        /// <summary>
        /// 合同
        /// </summary>
        public const string WeiXinApp_ContractController = "WeiXinApp_Contract";

        /// <summary>
        /// 收款
        /// </summary>
        public const string WeiXinApp_GatherController = "WeiXinApp_Gather";

        /// <summary>
        /// 会议安排
        /// </summary>
        public const string WeiXinApp_MeetController = "WeiXinApp_Meet";
        /// <summary>
        /// 会议室预订
        /// </summary>
        public const string WeiXinApp_MeetRoomController = "WeiXinApp_MeetRoom";

        /// <summary>
        /// 车辆  
        /// </summary>
        public const string WeiXinApp_CarController = "WeiXinApp_Car";

        /// <summary>
        /// 办公用品 
        /// </summary>
        public const string WeiXinApp_OfficeProductsController = "WeiXinApp_OfficeProducts";
        /// <summary>
        /// 工作安排
        /// </summary>
        public const string WeiXinApp_DoWorkController = "WeiXinApp_DoWork";
        /// <summary>
        /// 请假  
        /// </summary>
        public const string WeiXinApp_WorkLeaveController = "WeiXinApp_WorkLeave";

        /// <summary>
        /// 消息
        /// </summary>
        public const string WeiXinApp_MessageController = "WeiXinApp_Message";
        /// <summary>
        /// 提醒
        /// </summary>
        public const string WeiXinApp_RemindController = "WeiXinApp_Remind";


        /// <summary>
        /// 日报汇报
        /// </summary>
        public const string WeiXinApp_AllCanReportController = "WeiXinApp_AllCanReport";


        /// <summary>
        /// 往来单位互动
        /// </summary>
        public const string WeiXinApp_InterunitCircleInSideController = "WeiXinApp_InterunitCircleInSide";

        /// <summary>
        /// 外部往来互动
        /// </summary>
        public const string WeiXinApp_InterunitCircleOutSideController = "WeiXinApp_InterunitCircleOutSide";

        /// <summary>
        /// 统计报表 
        /// </summary>
        public const string WeiXinApp_ReportController = "WeiXinApp_Report";
        /// <summary>
        /// 直销客户联系人管理
        /// </summary>
        public const string WeiXinApp_CotactsController = "WeiXinApp_Cotacts";

        /// <summary>
        /// ERP仓库商品查询
        /// </summary>
        public const string WeiXinApp_ErpStocksController = "WeiXinApp_ErpStocks";
        /// <summary>
        /// 工资单
        /// </summary>
        public const string WeiXinApp_SalaryBillController = "WeiXinApp_SalaryBill";
        #endregion 企业号应用控制器类别
    }

}
