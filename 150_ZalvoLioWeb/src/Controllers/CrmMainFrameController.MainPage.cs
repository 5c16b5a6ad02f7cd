/*
 * Builds the main CRM frame page for the signed-in user. The GET action MainPage copies system
 * configuration, browser capabilities, an app setting and the user's login details into ViewBag.
 * It then walks through the product modules licensed for the user, together with the view, special
 * and operation rights returned by RightManager. For each top-level section the user may see, it
 * adds one label to menuItems and appends one JavaScript object literal of the form {items:[...]}
 * to sbJSArray, so the N-th label and the N-th object stay paired. At the end the labels become an
 * HTML list and the fragments are wrapped into one JavaScript array, and both go to the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Configuration;
using System.Collections.Specialized;
using System.Collections;
using System.Diagnostics;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    public partial class CrmMainFrameController : CrmBaseController
    {
        /// <summary>
        /// Answers GET requests only. The whole body runs inside one try block. A failure in any
        /// configuration, rights or module lookup therefore abandons the partly built menu and
        /// redirects to the error page, rather than rendering a half-filled view.
        /// </summary>
        [HttpGet]
        public ActionResult MainPage()
        {
            try
            {
                // Most values put into ViewBag are only read by the view. The method itself reads
                // back just SMS and SendEmail, later on, to decide the birthday-care and group-SMS
                // entries of the contact-person submenu.
                ViewBag.dogSN = Configuration.Instance.DogNo;

                // These four system-level settings are copied to the view unchanged. None of them
                // affects which menu sections are built below.
                SystemConfigInfo syscfg = ConfigBuilder.Create<SystemConfigInfo>(true);
                ViewBag.IsLinkJXC = syscfg.IsLinkJXC;
                ViewBag.DefaultLinkJXC = syscfg.DefaultLinkJXC;
                ViewBag.LinkJXC = syscfg.LinkJXC;
                ViewBag.GraspProduct = syscfg.GraspProductType;

                // The login name and the password value are both passed to the view. The password
                // comes from UserManager, looked up by the current user's TypeID.
                ViewBag.UserName = CurrentUserInfo.LoginName;
                ViewBag.UserPassword = new UserManager().GetUserPassword(CurrentUserInfo.TypeID);

                // Both flags come from ASP.NET's browser capability data for this request. IsIE is
                // true only when the detected browser name is exactly "IE". IsOCX mirrors whether
                // the detected browser supports ActiveX controls.
                ViewBag.IsIE = HttpContext.Request.Browser.Browser == "IE";
                ViewBag.IsOCX = HttpContext.Request.Browser.ActiveXControls;

                // A missing or empty IsOldTelephoneBox setting counts as "true". The value is
                // lowercased before the comparison, so "True" or "TRUE" give true, while "false",
                // "1" or any other text give false.
                string oldtelbox = System.Configuration.ConfigurationManager.AppSettings["IsOldTelephoneBox"];
                if (String.IsNullOrEmpty(oldtelbox))
                {
                    oldtelbox = "true";
                }
                ViewBag.IsOldTelephoneBox = oldtelbox.ToLower() == "true";

                // Administrators bypass most of the view-right checks below. Any test written as
                // "isAdmin || right" shows its entry even when the rights table has no key for
                // that right.
                bool isAdmin = CurrentUserInfo.IsAdmin;
                RightManager rightMgr = new RightManager();
                // Both Hashtables are keyed by the enum member's name (via ToString()) and hold
                // boxed bools. Every lookup below pairs ContainsKey with the cast. The Hashtable
                // indexer returns null for an absent key, and unboxing null to bool throws, so the
                // short-circuiting && makes a missing key read as false instead of failing.
                Hashtable htModuleViewRight = rightMgr.GetAllModuleViewRights();//全部模块视图权限
                Hashtable htModuleSpecialRight = rightMgr.GetAllSpecialRights();//全部模块特殊权限

                //邮件发送权限
                ViewBag.SendEmail = rightMgr.GetSpecialRight(RightModuleSpecialType.MailSend) == SpecialRightType.HasRight;
                //短信发送权限
                ViewBag.SMS = RightHelper.SmsEnable();

                // menuItems and sbJSArray grow in lockstep. A section adds its label exactly when
                // it appends one top-level object, so a label's position equals the index of its
                // object in the final array. The menusub_{i} ids built at the end depend on that
                // pairing.
                List<string> menuItems = new List<string>();
                // sbJSArray holds comma-separated object literals with no surrounding brackets
                // until the very end of the method. Each section after the first writes a comma
                // first only when the buffer is already non-empty, so whichever section comes
                // first never starts with a comma.
                StringBuilder sbJSArray = new StringBuilder(512);

                //********************公司平台***********************************
                bool teamtask = htModuleViewRight.ContainsKey(RightModuleViewType.TeamTask.ToString())
                    && (bool)htModuleViewRight[RightModuleViewType.TeamTask.ToString()];
                // The schedule view right is combined with the Schedule module below to form
                // scheduleView.
                bool schedule = htModuleViewRight.ContainsKey(RightModuleViewType.ScheduleView.ToString())
                    && (bool)htModuleViewRight[RightModuleViewType.ScheduleView.ToString()];
                // TaskAdd and CustomerAdd depend only on the view right or admin status. They do
                // not check whether the matching module is licensed.
                ViewBag.TaskAdd = teamtask || isAdmin;

                bool customer = htModuleViewRight.ContainsKey(RightModuleViewType.InterUnit.ToString())
                    && (bool)htModuleViewRight[RightModuleViewType.InterUnit.ToString()];
                ViewBag.CustomerAdd = customer || isAdmin;

                // For a non-administrator, this work-summary view right is what opens the company
                // platform section below, together with the platform module.
                bool worksum = htModuleViewRight.ContainsKey(RightModuleViewType.WorkSummary.ToString()) && (bool)htModuleViewRight[RightModuleViewType.WorkSummary.ToString()];

                //加载模块
                HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

                // modules is the set of product modules that ModuleValidateManager reports for
                // this user's TypeID. Each flag below is a plain membership test. A module missing
                // from the set hides its whole section, whatever view rights the user holds.
                bool schedulemodule = modules.Contains(SoftWareMoudle.Schedule);

                bool price = modules.Contains(SoftWareMoudle.Price);

                bool contract = modules.Contains(SoftWareMoudle.Contract);

                bool fee = modules.Contains(SoftWareMoudle.Fee);

                bool service = modules.Contains(SoftWareMoudle.Service);

                bool activity = modules.Contains(SoftWareMoudle.Activity);

                bool customermodule = modules.Contains(SoftWareMoudle.Customer);

                bool teambasic = modules.Contains(SoftWareMoudle.TeamBasic);

                bool workflow = modules.Contains(SoftWareMoudle.WorkFlow);

                bool platform = modules.Contains(SoftWareMoudle.Intergral);

                bool sales = modules.Contains(SoftWareMoudle.Sales);

                bool report = modules.Contains(SoftWareMoudle.Report);//自定义统计报表

                bool meetingplace = modules.Contains(SoftWareMoudle.MeetingPlace);//资源(会议室和车辆)

                // These three flags report licensing only, meaning membership in modules. They do
                // not tell the view whether the user holds the matching view right.
                ViewBag.EnabledRC = schedulemodule;
                ViewBag.EnabledKH = customermodule;
                ViewBag.EnabledGSPT = platform;

                // The company platform section needs the platform module plus admin status or the
                // work-summary right. It is always the first section that can be written, so it
                // appends without checking for a leading comma.
                if (platform)//公司平台
                {
                    if (isAdmin || worksum)
                    {
                        menuItems.Add("公司平台");
                        // The two opening entries are fixed. Every optional entry after them
                        // brings its own leading comma, so the list stays well-formed whichever
                        // extras follow. The string '-' inside an items list is a separator entry
                        // in the client menu.
                        sbJSArray.Append(@"{items:[
                        { text: '公司平台', url: '~/CompanyPlatform/Index/' },");
                        sbJSArray.Append(@"{ text: '积分排行', url: '~/Integral/IntegralRankList/' }");
                        // Because && short-circuits, the custom-report rights call happens only
                        // when the Report module is licensed. The entry's coObject query value is
                        // the enum member's name.
                        if (report && rightMgr.HasCustormReportRight(CrmBizObjectType.Integral, -1))
                        {
                            sbJSArray.Append(@",
                            '-',
                            { text: '自定义报表',tabText:'公司平台自定义报表', url: '~/CustomReport/ReportQuery/?coObject=" + CrmBizObjectType.Integral.ToString() + @"' }                
                        ");

                        }

                        if (isAdmin)
                        {
                            // These administrator-only entries carry a click name instead of a
                            // url, and they start with a comma and a separator after the ranking
                            // entry or the report entry.
                            sbJSArray.Append(@"
                            ,
                            '-',
                            { text: '栏目管理', click:'bbsCategoryManager' },
                            { text: '栏目排序', click:'bbsCategorySort' },
                            { text: '参数设置', click:'bbsParamSetting' }     
                        ");
                        }
                        // Closes the items array and the section object opened at the start of
                        // this section.
                        sbJSArray.Append(@"]}");
                    }
                }

                //目标行动管理
                ActionConfigInfo taskcfg = ConfigBuilder.Create<ActionConfigInfo>(true);
                // teamtaskView needs the TeamBasic module plus admin or the TeamTask right.
                // scheduleView needs the Schedule module plus admin or the ScheduleView right. If
                // teamtaskView holds, the full goal menu is built with the schedule entries folded
                // in. If only scheduleView holds, a smaller schedule menu under a different label
                // is built instead. Either way exactly one label and one object are added.
                bool teamtaskView = teambasic && (isAdmin || teamtask);
                bool scheduleView = schedulemodule && (isAdmin || schedule);
                if (teamtaskView || scheduleView)
                {
                    if (teamtaskView)
                    {
                        menuItems.Add("目标行动");
                        // A leading comma is needed only if the company platform section already
                        // wrote its object.
                        if (sbJSArray.Length > 0)
                        {
                            sbJSArray.Append(",");
                        }
                        sbJSArray.Append("{items: [");
                        // Opens the personal goals submenu. Its entries are closed by the "]}"
                        // written after the schedule entry.
                        sbJSArray
                            .Append("{ text: '个人目标行动', items: [");
                        if (taskcfg.YearTaskEnable)
                        {
                            // The taskType query value is the TaskType member cast to int, so the
                            // URL carries the enum's number, not its name.
                            sbJSArray.Append("{ text: '年目标', tabText:'个人年目标', url: '~/ActionManage/Personal/TaskViewer/?taskType=" + (int)TaskType.Year + "'}");
                        }
                        if (taskcfg.QuarterTaskEnable)
                        {
                            if (taskcfg.YearTaskEnable)
                            {
                                sbJSArray.Append(",");
                            }
                            sbJSArray.Append("{ text: '季目标', tabText:'个人季目标', url: '~/ActionManage/Personal/TaskViewer/?taskType=" + (int)TaskType.Quarter + "'}");
                        }
                        if (taskcfg.MonthTaskEnable)
                        {
                            if (taskcfg.YearTaskEnable || taskcfg.QuarterTaskEnable)
                            {
                                sbJSArray.Append(",");
                            }
                            sbJSArray.Append("{ text: '月目标', tabText:'个人月目标', url: '~/ActionManage/Personal/TaskViewer/?taskType=" + (int)TaskType.Month + "'}");
                        }
                        // Week and day entries are unconditional. A comma before them is needed
                        // exactly when at least one of the year, quarter or month entries was
                        // written. Example: with only MonthTaskEnable true, the month entry is
                        // written without a comma, then a comma goes before the week entry. With
                        // all three disabled, the week entry opens the list.
                        if (taskcfg.YearTaskEnable || taskcfg.QuarterTaskEnable || taskcfg.MonthTaskEnable)
                        {
                            sbJSArray.Append(",");
                        }
                        sbJSArray.Append(@"
                        { text: '周目标', tabText:'个人周目标', url: '~/ActionManage/Personal/TaskViewer/?taskType=" + (int)TaskType.Week + @"'},
                        { text: '日目标', tabText:'个人日目标', url: '~/ActionManage/Personal/TaskViewer/?taskType=" + (int)TaskType.Day + @"'}
                        ");
                        // Event, all-goals and schedule entries each carry a leading comma,
                        // because the week and day entries always come before them.
                        if (taskcfg.EventTaskEnable)
                        {
                            sbJSArray.Append(",{ text: '事件目标', tabText:'个人事件目标', url: '~/ActionManage/Personal/Event/' }");
                        }
                        sbJSArray.Append(",{ text: '全部目标', tabText:'个人全部目标', url: '~/ActionManage/Personal/All/'}");
                        if (scheduleView)
                        {
                            sbJSArray.Append(",{ text: '我的日程', url: '~/PersonalSchedule/Schedule/' }");

                        }
                        // Closes the personal submenu. The comma that follows separates it from
                        // the team submenu.
                        sbJSArray.Append("]}");

                        sbJSArray.Append(",");

                        // The team submenu uses the same comma rules as the personal one. Its
                        // entries point to fixed per-period actions instead of passing a taskType
                        // number.
                        sbJSArray.Append("{ text: '团队目标行动', items: [");


                        if (taskcfg.YearTaskEnable)
                        {
                            sbJSArray.Append("{ text: '年目标', tabText:'团队年目标', url: '~/ActionManage/Team/Year/' }");
                        }
                        if (taskcfg.QuarterTaskEnable)
                        {

                            if (taskcfg.YearTaskEnable)
                            {
                                sbJSArray.Append(",");
                            }
                            sbJSArray.Append("{ text: '季目标', tabText:'团队季目标', url: '~/ActionManage/Team/Quarter/' }");

                        }
                        if (taskcfg.MonthTaskEnable)
                        {
                            if (taskcfg.YearTaskEnable || taskcfg.QuarterTaskEnable)
                            {
                                sbJSArray.Append(",");
                            }
                            sbJSArray.Append("{ text: '月目标', tabText:'团队月目标', url: '~/ActionManage/Team/Month/' }");

                        }
                        if (taskcfg.YearTaskEnable || taskcfg.QuarterTaskEnable || taskcfg.MonthTaskEnable)
                        {
                            sbJSArray.Append(",");
                        }
                        sbJSArray.Append(@"
                        { text: '周目标', tabText:'团队周目标', url: '~/ActionManage/Team/Week/' },
                        { text: '日目标', tabText:'团队日目标', url: '~/ActionManage/Team/Day/' }
                        ");
                        if (taskcfg.EventTaskEnable)
                        {
                            sbJSArray.Append(",{ text: '事件目标', tabText:'团队事件目标', url: '~/ActionManage/Team/Event/' }");
                        }

                        sbJSArray.Append(",{ text: '全部目标', tabText:'团队全部目标', url: '~/ActionManage/Team/All/' }");

                        // Team schedule and team schedule statistics appear only when the Schedule
                        // module and schedule right also apply.
                        if (scheduleView)
                        {

                            sbJSArray.Append(@"
                            ,
                            { text: '团队日程', url: '~/TeamSchedule/Schedule/' },
                            { text: '团队日程统计', url: '~/TeamSchedule/Statistics/' }
                            ");

                        }

                        sbJSArray.Append(",{ text: '团队工作汇总', url: '~/ActionManage/Team/TeamWorkCollect/' }");

                        sbJSArray.Append("]}");

                        // Both inspection links carry the year and month of the server's local
                        // clock at the moment the page is built, as year=Y&month=M. A page left
                        // open past a month boundary keeps the old values until it is reloaded.
                        // The two links differ only in reportType and tasktype.
                        DateTime now = DateTime.Now;
                        sbJSArray.Append(@"
                        ,'-',
                        { text: '周目标检视', url: '~/ActionManage/Team/WeekTaskInspection/?year=" + now.Year + "&month=" + now.Month + @"&reportType=1&tasktype=Week' },
                        { text: '日目标检视', url: '~/ActionManage/Team/WeekTaskInspection/?year=" + now.Year + "&month=" + now.Month + @"&reportType=0&tasktype=Day' },
                        { text: '事件目标检视公告', url: '~/ActionManage/Team/InspectNoticeList/' },
                        { text: '事件目标检视结果', url: '~/ActionManage/Team/InspectResultList/' }
                        ");

                        // The assessment score entry depends only on the TaskAssessEnable setting,
                        // not on any right.
                        if (taskcfg.TaskAssessEnable)
                        {
                            sbJSArray.Append(",{ text: '考评得分', url: '~/ActionManage/Assess/ScoreIndex/'}");
                        }

                        // The separator and the custom-report entry are written together, so a
                        // separator appears only when the report entry does.
                        if (report && rightMgr.HasCustormReportRight(CrmBizObjectType.Task, -1))
                        {
                            sbJSArray.Append(",'-',");
                            sbJSArray.Append(@"{ text: '自定义报表', tabText:'目标行动自定义报表', url: '~/CustomReport/ReportQuery/?coObject=" + CrmBizObjectType.Task + @"' }");
                        }

                        // && binds tighter than ||, so each bracketed part reads isAdmin || (key
                        // present && value true). A separator is written when any of the four
                        // assessment or routine rights is held, and these entries follow it. Each
                        // of them begins with its own comma.
                        if ((isAdmin || htModuleSpecialRight.ContainsKey(RightModuleSpecialType.TaskAssessTemplate.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.TaskAssessTemplate.ToString()])
                          || (isAdmin || htModuleSpecialRight.ContainsKey(RightModuleSpecialType.RoutineForSchedule.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.RoutineForSchedule.ToString()])
                          || (isAdmin || htModuleViewRight.ContainsKey(RightModuleViewType.TaskAssessProgramView.ToString()) && (bool)htModuleViewRight[RightModuleViewType.TaskAssessProgramView.ToString()])
                          || (isAdmin || htModuleSpecialRight.ContainsKey(RightModuleSpecialType.SetTaskAssessPrarmeter.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.SetTaskAssessPrarmeter.ToString()]))
                        {
                            sbJSArray.Append(",'-'");
                        }

                        // Each of the following entries repeats one of the four tests above.
                        if (isAdmin || htModuleSpecialRight.ContainsKey(RightModuleSpecialType.TaskAssessTemplate.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.TaskAssessTemplate.ToString()])
                        {
                            sbJSArray.Append(",{ text: '考评模板', url: '~/ActionManage/Assess/TemplateList/' }");
                        }
                        if (isAdmin || htModuleViewRight.ContainsKey(RightModuleViewType.TaskAssessProgramView.ToString()) && (bool)htModuleViewRight[RightModuleViewType.TaskAssessProgramView.ToString()])
                        {
                            sbJSArray.Append(",{ text: '考评方案', url: '~/ActionManage/Assess/SchemeList/' }");
                        }

                        // The routine-work entry needs both scheduleView and either admin status
                        // or the RoutineForSchedule right.
                        if (scheduleView)
                        {
                            if (isAdmin || htModuleSpecialRight.ContainsKey(RightModuleSpecialType.RoutineForSchedule.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.RoutineForSchedule.ToString()])
                            {
                                sbJSArray.Append(",{ text: '例行工作', url: '~/PersonalSchedule/RoutineList/' }");
                            }
                        }
                        if (isAdmin || htModuleSpecialRight.ContainsKey(RightModuleSpecialType.SetTaskAssessPrarmeter.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.SetTaskAssessPrarmeter.ToString()])
                        {
                            sbJSArray.Append(",{ text: '参数设置', url: '~/ActionManage/Assess/ParameterSetting/' }");
                        }
                        // Closes the goal section's items array and its object.
                        sbJSArray.Append("]}");
                    }
                    else if (scheduleView)
                    {
                        // This schedule-only section under its own label is reached only when the
                        // Schedule module and right apply but the team goal view does not.
                        menuItems.Add("日程管理");
                        if (sbJSArray.Length > 0)
                        {
                            sbJSArray.Append(",");
                        }
                        sbJSArray.Append("{items: [");
                        // The three schedule entries are fixed and end without a trailing comma.
                        // Each optional entry after them adds its own leading comma.
                        sbJSArray.Append("{ text: '我的日程', url: '~/PersonalSchedule/Schedule/' },"
                                           + @"
                                           { text: '团队日程', url: '~/TeamSchedule/Schedule/' },
                                           { text: '团队日程统计', url: '~/TeamSchedule/Statistics/' }");

                        if (isAdmin || htModuleSpecialRight.ContainsKey(RightModuleSpecialType.RoutineForSchedule.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.RoutineForSchedule.ToString()])
                        {
                            sbJSArray.Append(",{ text: '例行工作', url: '~/PersonalSchedule/RoutineList/' }");
                        }
                        // In this schedule-only section the parameter-setting entry is for
                        // administrators only.
                        if (isAdmin)
                        {
                            sbJSArray.Append(",{ text: '参数设置', url: '~/ActionManage/Assess/ParameterSetting/' }");
                        }
                        sbJSArray.Append("]}");
                    }
                }

                //****************客户管理*********************************************************************
                bool customerLinkManView = htModuleViewRight.ContainsKey(RightModuleViewType.LINKMAN.ToString()) && (bool)htModuleViewRight[RightModuleViewType.LINKMAN.ToString()];
                // The customer module's operation rights are fetched once as a flags value, before
                // the customer section decides whether it is visible.
                OperationRightType opRightType = rightMgr.GetOperationRight(RightModuleOpType.Interunit, "");
                // parms is reused for two submenus and cleared before each use.
                // NameValueCollection keeps keys in the order they were added, so AllKeys lists
                // the entries in that same order.
                NameValueCollection parms = new NameValueCollection();
                // BitVector32's int indexer treats its argument as a bit mask. It returns true
                // only when every bit of that mask is set in the wrapped value. Example: if the
                // returned rights combine the Audit and Export flags, then
                // opRights[(int)OperationRightType.Audit] and the Export check are true, while the
                // ChangeOwner check is false.
                BitVector32 opRights = new BitVector32((int)opRightType);

                // The customer section needs the Customer module plus admin status, the customer
                // view right or the contact-person view right. Inside it, the customer block and
                // the contact block are each decided on their own.
                if (customermodule)
                {
                    if (isAdmin || customer || customerLinkManView)
                    {
                        menuItems.Add("客户管理");
                        if (sbJSArray.Length > 0)
                        {
                            sbJSArray.Append(",");
                        }

                        sbJSArray.Append("{items: [");
                        // isCustomer records whether the customer block was written, so the
                        // contact block knows whether it must start with a separator.
                        bool isCustomer = false;
                        if (isAdmin || customer)
                        {
                            sbJSArray.Append(@"
                        { text: '客户资料', url: '~/CustomerManage/CustomerList/' },
                        { text: '客户举报', url: '~/CustomerManage/CustomerComplainedList/' }");
                            // The customer recycle bin is listed for administrators only.
                            if (isAdmin)
                            {
                                sbJSArray.Append(@",
                        { text: '客户回收站', url: '~/CustomerManage/CustomerRecoverList/' }");
                            }
                            // The block ends with a comma and a separator followed by another
                            // comma. The next element, either the operations submenu or the
                            // analysis submenu, therefore starts without a comma of its own.
                            sbJSArray.Append(@",
                        '-',");

                            #region 获取页面上的客户功能菜单（包括批量操作和其他操作）
                            parms.Clear();
                            // Changing the main category accepts either the EditAll or the
                            // ChangeStyle bit. Every other operation below needs its own single
                            // bit.
                            if (opRights[(int)OperationRightType.EditAll] || opRights[(int)OperationRightType.ChangeStyle])
                            {
                                parms.Add("更改主分类", "~/CustomerManage/BatchChangeStyleIndex/");
                            }

                            if (opRights[(int)OperationRightType.Audit])
                            {
                                parms.Add("客户审批", "~/CustomerManage/CustomerCheckingList/");
                            }
                            if (opRights[(int)OperationRightType.ChangeOwner])
                            {
                                parms.Add("客户移交", "~/CustomerManage/CustomerTransferList/");
                            }
                            if (opRights[(int)OperationRightType.Add])
                            {
                                parms.Add("批量录入", "~/CustomerManage/BatchAdd/");
                            }
                            if (opRights[(int)OperationRightType.InterunitMerge])
                            {
                                parms.Add("客户合并", "~/CustomerManage/InterunitMargeIndex/");
                            }
                            if (opRights[(int)OperationRightType.Import])
                            {
                                // The import link passes the customer object type as its integer
                                // value, which selects the import target.
                                parms.Add("客户导入", "~/SystemManage/OnlineImportIndex/?type=" + (int)CrmBizObjectType.Customer);
                            }
                            if (opRights[(int)OperationRightType.Export])
                            {
                                parms.Add("客户导出", "~/CustomerManage/InterunitBatchExport/");
                            }
                            if (opRights[(int)OperationRightType.Share])
                            {
                                parms.Add("客户共享", "~/CustomerManage/InterunitShareIndex/");
                            }
                            // This flag decides the mass-email entry. It is true for
                            // administrators or for users whose special-rights table holds a true
                            // MailSend entry.
                            bool smsActionEnabled = isAdmin
                                                 || (htModuleSpecialRight.ContainsKey(RightModuleSpecialType.MailSend.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.MailSend.ToString()]);
                            // The operations submenu is written only if it has at least one entry.
                            // It closes with "]}," with a trailing comma, because the analysis
                            // submenu always follows.
                            if (parms.Count > 0 || smsActionEnabled)
                            {
                                sbJSArray.Append(@"{text:'客户操作',items:[");
                                // Writes a comma after every entry except the last. Example: with
                                // three keys the output is {a},{b},{c} and nothing after the final
                                // brace.
                                for (int i = 0; i < parms.AllKeys.Length; i++)
                                {
                                    if (i < parms.AllKeys.Length - 1)
                                    {
                                        sbJSArray.Append(String.Format("{{text:'{0}',url:'{1}'}},"
                                            , parms.AllKeys[i], parms[parms.AllKeys[i]]));
                                    }
                                    else
                                    {
                                        sbJSArray.Append(String.Format("{{text:'{0}',url:'{1}'}}"
                                            , parms.AllKeys[i], parms[parms.AllKeys[i]]));
                                    }
                                }
                                // The mass-email entry goes last. It takes a leading comma only if
                                // the loop above wrote at least one entry.
                                if (smsActionEnabled)
                                {
                                    if (parms.Count > 0)
                                    {
                                        sbJSArray.Append(",");
                                    }
                                    sbJSArray.Append("{text:'邮件群发',url:'~/CustomerManage/CustomerList/?viewtype=SendEmail',tabText:'客户邮件群发'}");

                                }
                                sbJSArray.Append("]},");
                            }
                            #endregion

                            // The analysis submenu is always written in the customer block. Its
                            // two fixed entries, and the optional related-analysis entry, all end
                            // with commas. The caller-lookup entry that follows then closes the
                            // list without a dangling comma.
                            sbJSArray
                            .Append(@"
                            {text:'客户分析',items:[
                                { text: '构成分析', url: '~/CustomerManage/ConstituentAnalyzeIndex/' },
                                { text: '变化分析', url: '~/CustomerManage/InterunitChangeAnalyzeIndex/' },
                                
                                
                        ");
                            // Only one related-analysis entry is written. Its target is the first
                            // licensed module in the order sales, activity, fee, service, price,
                            // contract, schedule. Example: with fee and contract licensed but no
                            // sales or activity, it links to CoFeeAnalyzeIndex. If none of these
                            // modules is licensed, the entry is left out.
                            if (sales || activity || fee || service || price || contract || schedulemodule)
                            {
                                if (sales)
                                {
                                    sbJSArray.Append("{ text: '关联分析', url: '~/CustomerManage/CoSaleTaskAnalyzeIndex/' },");
                                }
                                else if (activity)
                                {
                                    sbJSArray.Append("{ text: '关联分析', url: '~/CustomerManage/CoActivityAnalyzeIndex/' },");
                                }
                                else if (fee)
                                {
                                    sbJSArray.Append("{ text: '关联分析', url: '~/CustomerManage/CoFeeAnalyzeIndex/' },");
                                }
                                else if (service)
                                {
                                    sbJSArray.Append("{ text: '关联分析', url: '~/CustomerManage/CoServiceAnalyzeIndex/' },");
                                }
                                else if (price)
                                {
                                    sbJSArray.Append("{ text: '关联分析', url: '~/CustomerManage/CoPriceAnalyzeIndex/' },");
                                }
                                else if (contract)
                                {
                                    sbJSArray.Append("{ text: '关联分析', url: '~/CustomerManage/CoContractAnalyzeIndex/' },");
                                }
                                else if (schedulemodule)
                                {
                                    sbJSArray.Append("{ text: '关联分析', url: '~/CustomerManage/CoScheduleAnalyzeIndex/' },");
                                }
                            }
                            // The caller-lookup entry is always present and ends the fixed part of
                            // the analysis list. The optional report entry adds its comma in front
                            // of itself.
                            sbJSArray.Append("{ text: '来电查询', url: '~/CustomerManage/InterunitCallerQuery/' }");
                            if (report && rightMgr.HasCustormReportRight(CrmBizObjectType.Interunit, -1))
                            {
                                sbJSArray.Append(",");
                                sbJSArray.Append(@"
                            '-',
                            { text: '自定义报表',tabText:'客户管理自定义报表', url: '~/CustomReport/ReportQuery/?coObject=" + CrmBizObjectType.Interunit + @"' }");
                            }
                            sbJSArray.Append(@"]}");
                            isCustomer = true;
                        }
                        // The contact block appears for administrators or holders of the
                        // contact-person view right. If the customer block was written first, a
                        // separator goes between the two blocks.
                        if (isAdmin || customerLinkManView)
                        {
                            if (isCustomer)
                            {
                                sbJSArray.Append(",'-',");
                            }

                            sbJSArray.Append("{ text: '联系人管理', url: '~/CustomerManage/LinkManList/' }");

                            parms.Clear();
                            // The dynamic ViewBag values set near the top drive these entries.
                            // Birthday care needs either SMS or email sending. Group SMS needs
                            // SMS. parms was cleared first, so the customer operations do not
                            // carry over into this list.
                            if (ViewBag.SMS || ViewBag.SendEmail)
                            {
                                parms.Add("生日关怀", "~/CustomerManage/LinkManList/?viewType=Solicitude");
                            }
                            if (ViewBag.SMS)
                            {
                                parms.Add("短信群发", "~/CustomerManage/LinkManList/?viewType=GroupSMS");
                            }
                            // A comma goes before the first entry because the contact-list entry
                            // always precedes it. The loop then uses the same no-comma-after-last
                            // rule as the operations submenu.
                            if (parms.Count > 0)
                            {
                                sbJSArray.Append(",");
                                for (int i = 0; i < parms.AllKeys.Length; i++)
                                {
                                    if (i < parms.AllKeys.Length - 1)
                                    {
                                        sbJSArray.Append(String.Format("{{text:'{0}',url:'{1}'}},"
                                            , parms.AllKeys[i], parms[parms.AllKeys[i]]));
                                    }
                                    else
                                    {
                                        sbJSArray.Append(String.Format("{{text:'{0}',url:'{1}'}}"
                                            , parms.AllKeys[i], parms[parms.AllKeys[i]]));
                                    }
                                }
                            }
                            // The contact group-email entry uses the same admin-or-MailSend test
                            // as the customer mass-email entry.
                            if (isAdmin ||
                                (htModuleSpecialRight.ContainsKey(RightModuleSpecialType.MailSend.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.MailSend.ToString()]))
                            {
                                sbJSArray.Append(",{text:'邮件群发',url:'~/CustomerManage/LinkManList/?viewType=GroupEmail',tabText:'联系人邮件群发'}");
                            }

                        }
                        // Closes the customer section's items array and its object.
                        sbJSArray.Append("]}");
                    }
                }

                //****************销售管理*********************************************************************
                bool saleTaskView = htModuleViewRight.ContainsKey(RightModuleViewType.Sale.ToString()) && (bool)htModuleViewRight[RightModuleViewType.Sale.ToString()];
                bool saleLogView = htModuleViewRight.ContainsKey(RightModuleViewType.Exchange.ToString()) && (bool)htModuleViewRight[RightModuleViewType.Exchange.ToString()];
                // opRights is reassigned to the sales-task operation rights before the sales
                // check. From here on the customer rights no longer apply.
                opRightType = rightMgr.GetOperationRight(RightModuleOpType.SALETASK, "");
                opRights = new BitVector32((int)opRightType);
                // The sales section needs the Sales module plus admin status, the sales view right
                // or the exchange view right.
                if (sales)//销售管理
                {
                    if (isAdmin || saleTaskView || saleLogView)
                    {
                        menuItems.Add("销售管理");
                        if (sbJSArray.Length > 0)
                        {
                            sbJSArray.Append(",");
                        }

                        sbJSArray.Append("{items: [");

                        // This flag records whether the follow-up block was written, so the
                        // trading-records block can start with a separator only when something
                        // comes before it.
                        bool blnxsgdlb = false;
                        if (isAdmin || saleTaskView)
                        {
                            sbJSArray.Append(@"
                        { text: '销售跟单', url: '~/SaleManage/SalesTaskList/' },
                        { text: '超期跟单', url: '~/SaleManage/SalesTaskExceedList/' }");
                            // The follow-up transfer entry needs the ChangeOwner bit of the
                            // sales-task rights, not of the customer rights.
                            if (opRights[(int)OperationRightType.ChangeOwner])
                            {
                                sbJSArray.Append(@",
                        { text: '跟单移交', url: '~/SaleManage/SalesTaskTransferList/' }");
                            }
                            // The sales target entry and the whole sales analysis submenu need
                            // admin status or the MySaleTarget special right.
                            if (isAdmin || htModuleSpecialRight.ContainsKey(RightModuleSpecialType.MySaleTarget.ToString()) && (bool)htModuleSpecialRight[RightModuleSpecialType.MySaleTarget.ToString()])
                            {
                                sbJSArray.Append(@",
                        '-',
                        { text: '销售任务', url: '~/SaleManage/SalesTargetList/' },
                        { text: '销售分析', items: [
                                { text: '跟单阶段查询', url: '~/SaleStatistics/SaleTaskStageQuery/' },
                                { text: '跟单阶段统计', url: '~/SaleStatistics/SaleTaskStageStatistics/' },
                                { text: '成交产品统计', url: '~/SaleStatistics/SaleTaskProductStatistics/' },
                                { text: '跟单状态统计', url: '~/SaleStatistics/SaleTaskStateStatistics/' },
                                { text: '职员成交预测', url: '~/SaleStatistics/EmployeeTurnoverPredict/' },
                                { text: '职员成交统计', url: '~/SaleStatistics/EmployeeTurnoverStatistics/' },
                                { text: '部门成交预测', url: '~/SaleStatistics/DeptTurnoverPredict/' },
                                { text: '部门成交统计', url: '~/SaleStatistics/DeptTurnoverStatistics/' },
                                { text: '销售任务分析', url: '~/SaleStatistics/SaleTaskAnalyse/' },
                                { text: '人员漏斗分析', url: '~/SaleStatistics/EmployeeHopperAnalyse/' }
                            ]
                        }
                    ");
                            }
                            blnxsgdlb = true;
                        }

                        // The trading-records block and its analysis submenu need admin status or
                        // the exchange view right.
                        if (isAdmin || saleLogView)
                        {
                            if (blnxsgdlb)
                            {
                                sbJSArray.Append(",'-',");
                            }
                            sbJSArray.Append(@"
                        { text: '交易记录', url: '~/ExchangeManage/SalesLogList/' },
                        { text: '交易分析', items: [
                                { text: '客户销售统计', url: '~/ExchangeManage/CustomerSaleStatistics/' },
                                { text: '客户活跃统计', url: '~/ExchangeManage/CustomerActiveStatistics/' },
                                { text: '产品交易统计', url: '~/ExchangeManage/ProductExchangeStatistics/' }
                            ]
                        }
                    ");
                        }

                        // Closes the sales section's items array and its object.
                        sbJSArray.Append("]}");
                    }
                }

                //*********************************服务管理*******************************************
                if (service && htModuleViewRight.ContainsKey(RightModuleViewType.Service.ToString()) && (bool)htModuleViewRight[RightModuleViewType.Service.ToString()])
                {
                    // This section requires both the licensed Service module and a true Service
                    // view right. isAdmin is not consulted here, so an administrator also needs
                    // the view right. Its content is fixed, and the last entry carries a click
                    // name instead of a url.
                    menuItems.Add("服务管理");
                    if (sbJSArray.Length > 0)
                    {
                        sbJSArray.Append(",");
                    }

                    sbJSArray
                        .Append(@"
                    {
                        items: [
                            { text: '服务管理', url: '~/ServiceManage/ServiceIndex/' },
                            '-',
                            { text: '服务查询统计', url: '~/ServiceManage/ServiceStatistics/' },
                            { text: '服务产品排名', url: '~/ServiceManage/ServiceProductOrderCastList/' },
                            { text: '服务客户排名', url: '~/ServiceManage/ServiceInterunitOrderCastList/' },
                            { text: '服务人员排名', url: '~/ServiceManage/ServicerOrderCastList/' },
                            '-',
                            { text: '序列号查询', click: 'openSerialNumberSelect' }
                        ]
                    }
                ");
                }

                //*********************************流程管理***********************************************
                bool workflowView = activity && (isAdmin || htModuleViewRight.ContainsKey(RightModuleViewType.Activity.ToString()) && (bool)htModuleViewRight[RightModuleViewType.Activity.ToString()]);
                // Each flow subsection requires its own licensed module plus admin status or its
                // own view right from the table.
                bool feeView = fee && (isAdmin || htModuleViewRight.ContainsKey(RightModuleViewType.Expense.ToString()) && (bool)htModuleViewRight[RightModuleViewType.Expense.ToString()]);
                bool priceView = price && (isAdmin || htModuleViewRight.ContainsKey(RightModuleViewType.Price.ToString()) && (bool)htModuleViewRight[RightModuleViewType.Price.ToString()]);
                bool contractView = contract && (isAdmin || htModuleViewRight.ContainsKey(RightModuleViewType.Contract.ToString()) && (bool)htModuleViewRight[RightModuleViewType.Contract.ToString()]);
                // The workflow-model right is read under a literal key string rather than an enum
                // name. The next line then combines it with the WorkFlow module and admin status.
                bool flowsManageView = htModuleViewRight.ContainsKey("WorkFlowModelViewRight") && (bool)htModuleViewRight["WorkFlowModelViewRight"];
                flowsManageView = workflow && (isAdmin || flowsManageView);

                // The flow section appears if any of its five subsections is visible. In that case
                // one label and one object are added.
                if (workflowView || feeView || priceView || contractView || flowsManageView)
                {
                    menuItems.Add("流程管理");
                    if (sbJSArray.Length > 0)
                    {
                        sbJSArray.Append(",");
                    }

                    sbJSArray.Append("{items: [");

                    // This flag records whether an earlier subsection has been written, so each
                    // later subsection can put a comma first. The last subsection does not set it,
                    // because nothing follows.
                    bool wokflowMenuEnabled = false;
                    if (workflowView)
                    {
                        // The work-activity submenu's items list is left open, so the admin
                        // recycle-bin entry and the report entry can be appended before the list
                        // is closed further down.
                        sbJSArray.Append(@"
                        { text: '工作活动', items: [
                                { text: '我的活动', url: '~/Activity/MyActivityIndex/' },
                                { text: '待审活动', url: '~/Activity/ActivityCheckIndex/' },
                                { text: '待签活动', url: '~/Activity/ActivitySignIndex/' },
                                { text: '活动清单', url: '~/Activity/MyAllActivityIndex/' }
                        ");
                        if (isAdmin)
                        {
                            sbJSArray.Append(",");
                            sbJSArray.Append("{ text: '回收站', url: '~/Activity/ActivityDeletedIndex/' }");
                        }
                        if (report && rightMgr.HasCustormReportRight(CrmBizObjectType.Activity, -1))
                        {
                            sbJSArray.Append(",");

                            sbJSArray.Append(@"{ text: '自定义报表', tabText:'工作活动自定义报表', url: '~/CustomReport/ReportQuery/?coObject=" + CrmBizObjectType.Activity + @"' }");

                        }
                        // Closes the work-activity items list and its submenu object.
                        sbJSArray.Append(@"
                            ]
                        }
                    ");
                        wokflowMenuEnabled = true;
                    }

                    // The fee subsection follows the same pattern as the activity one: it opens a
                    // submenu, optionally adds a report entry, closes the submenu and sets the
                    // flag.
                    if (feeView)
                    {
                        if (wokflowMenuEnabled)
                        {
                            sbJSArray.Append(",");
                        }
                        sbJSArray.Append(@"
                        { 
                            text: '费用管理', items: [
                                { text: '我的费用', url: '~/Fee/MyFeeIndex/' },
                                { text: '待审费用', url: '~/Fee/FeeCheckIndex/' },
                                { text: '待签费用', url: '~/Fee/FeeSignIndex/' },
                                { text: '费用清单', url: '~/Fee/MyAllFeeIndex/' }
                    ");
                        if (report && rightMgr.HasCustormReportRight(CrmBizObjectType.Fee, -1))
                        {
                            sbJSArray.Append(@",{text: '自定义报表', tabText:'费用自定义报表',  url: '~/CustomReport/ReportQuery/?coObject=" + CrmBizObjectType.Fee + @"' }");
                        }
                        sbJSArray.Append(@"
                            ]
                        }
                    ");
                        wokflowMenuEnabled = true;
                    }

                    if (priceView)
                    {
                        if (wokflowMenuEnabled)
                        {
                            sbJSArray.Append(",");
                        }
                        sbJSArray.Append(@"
                        { 
                            text: '报价管理', items: [
                                { text: '我的报价', url: '~/Price/MyPriceIndex/' },
                                { text: '待审报价', url: '~/Price/PriceCheckIndex/' },
                                { text: '待签报价', url: '~/Price/PriceSignIndex/' },
                                { text: '报价清单', url: '~/Price/MyAllPriceIndex/' }
                            ]
                        }
                    ");
                        wokflowMenuEnabled = true;
                    }
                    if (contractView)
                    {
                        if (wokflowMenuEnabled)
                        {
                            sbJSArray.Append(",");
                        }
                        sbJSArray.Append(@"
                        { 
                            text: '合同管理', items: [
                                { text: '我的合同', url: '~/Contract/MyContractIndex/' },
                                { text: '待审合同', url: '~/Contract/ContractCheckIndex/' },
                                { text: '待签合同', url: '~/Contract/ContractSignIndex/' },
                                { text: '合同清单', url: '~/Contract/MyAllContractIndex/' }
                            ]
                        }
                    ");
                        wokflowMenuEnabled = true;
                    }
                    // The workflow-management subsection is always last in this section, so it
                    // never needs to set the flag.
                    if (flowsManageView)
                    {
                        if (wokflowMenuEnabled)
                        {
                            sbJSArray.Append(",");
                        }
                        // The fixed workflow entries end without a comma. The optional report
                        // entry supplies its own comma before it.
                        sbJSArray.Append(@"
                        { 
                            text: '工作流管理', items: [
                                { text: '工作流应用', url: '~/WorkFlow/WorkFlowIndex/' },
                                { text: '工作流审批', url: '~/WorkFlow/WorkFlowAppMySign/' },
                                { text: '工作流填写', url: '~/WorkFlow/WorkFlowAppMyWrite/' },
                                { text: '工作流清单', url: '~/WorkFlow/WorkFlowMyAll/' }
                            ");
                        if (report && rightMgr.HasCustormReportRight(CrmBizObjectType.FlowLaunch, -1))
                        {
                            sbJSArray.Append(",");

                            sbJSArray.Append(@"{ text: '自定义报表', tabText:'工作流自定义报表', url: '~/CustomReport/ReportQuery/?coObject=" + CrmBizObjectType.FlowLaunch + @"' }");
                        }
                        sbJSArray.Append(@"
                                ]
                            }
                        ");
                    }
                    sbJSArray.Append("]}");
                }

                //*************资源管理*************************************************
                if (meetingplace)
                {
                    // The resource section is shown whenever the MeetingPlace module is licensed.
                    // The rights only decide which car and office-supplies entries appear. Those
                    // rights come from three sources: an operation right, entries in the
                    // view-rights table, and special rights compared with HasRight.
                    bool rightOfAudit = rightMgr.HasOperationRight(RightModuleSpecialType.AuditResource);
                    bool carUse = htModuleViewRight.ContainsKey(RightModuleViewType.CarUse.ToString()) && (bool)htModuleViewRight[RightModuleViewType.CarUse.ToString()];
                    bool carMaintain = htModuleViewRight.ContainsKey(RightModuleViewType.CarMaintain.ToString()) && (bool)htModuleViewRight[RightModuleViewType.CarMaintain.ToString()];
                    bool carFee = rightMgr.GetSpecialRight(RightModuleSpecialType.CarFeeView) == SpecialRightType.HasRight;
                    bool officeInStrogeBill = htModuleViewRight.ContainsKey(RightModuleViewType.OfficeInStrogeBill.ToString()) && (bool)htModuleViewRight[RightModuleViewType.OfficeInStrogeBill.ToString()];
                    bool officeOutStrogeBill = htModuleViewRight.ContainsKey(RightModuleViewType.OfficeOutStrogeBill.ToString()) && (bool)htModuleViewRight[RightModuleViewType.OfficeOutStrogeBill.ToString()];
                    bool officeProdectReport = rightMgr.GetSpecialRight(RightModuleSpecialType.OfficeProductReport) == SpecialRightType.HasRight;
                    bool employProdectReport = rightMgr.GetSpecialRight(RightModuleSpecialType.EmployeeUseReport) == SpecialRightType.HasRight;
                    // The label is added unconditionally inside the module check, which keeps it
                    // paired with the object written below.
                    menuItems.Add("资源管理");
                    if (sbJSArray.Length > 0)
                    {
                        sbJSArray.Append(",");
                    }
                    string memroomurl = "~/MeetRoom/UseAnalysis_List/";
                    // AppendFormat turns doubled braces into literal braces and replaces {0} with
                    // memroomurl. The meeting-room list and the meeting list are always the first
                    // two entries.
                    sbJSArray.AppendFormat(@"{{items:[
                    {{ text: '会议室清单', url: '{0}' }}
                    ,{{ text: '会议清单', url: '~/Meet/ManageIndex/' }}", memroomurl);


                    // isaddsec makes sure only one separator opens the car group. Example: a user
                    // with only the CarUse right gets a separator and the car list, and then the
                    // car-use submenu without a second separator. A user with only the car-fee
                    // right gets a separator and the fee entry, with no car list.
                    bool isaddsec = false;
                    if (rightOfAudit || carUse || carMaintain)
                    {
                        //为车辆清单增加横线
                        sbJSArray.Append(@"
                        ,'-'
                        ,{ text: '车辆清单', url: '~/Car/UseAnalysis_List/' }");
                        isaddsec = true;
                    }

                    // Each car entry writes a separator only if no earlier car entry wrote one,
                    // then sets the flag.
                    if (carUse)
                    {
                        //为用车申请增加横线
                        if (!isaddsec)
                        {
                            sbJSArray.Append(",'-'");
                        }

                        sbJSArray.Append(@"
                        ,{ text: '用车申请', items:[
                            { text: '我的申请', url: '~/Car/MyUseApplyIndex/' }
                            ,{ text: '待审申请', url: '~/Car/CheckUseApplyIndex/' }
                            ,{ text: '待签申请', url: '~/Car/SignUseApplyIndex/' }
                            ,{ text: '申请清单', url: '~/Car/AllUseApplyIndex/' }
                            ]}");
                        isaddsec = true;
                    }

                    if (carMaintain)
                    {
                        //为车辆年检/维修增加横线
                        if (!isaddsec)
                        {
                            sbJSArray.Append(",'-'");
                        }

                        sbJSArray.Append(@"
                        ,{ text: '车辆年检/维修', items:[
                            { text: '我的维修', url: '~/Car/MyMaintainIndex/' }
                            ,{ text: '待审维修', url: '~/Car/CheckMaintainIndex/' }
                            ,{ text: '待签维修', url: '~/Car/SignMaintainIndex/' }
                            ,{ text: '维修清单', url: '~/Car/AllMaintainIndex/' }
                            ]}");
                        isaddsec = true;
                    }

                    // The car-fee entry is last in the car group, so it does not set the flag.
                    if (carFee)
                    {
                        //为车辆费用清单增加横线
                        if (!isaddsec)
                        {
                            sbJSArray.Append(",'-'");
                        }

                        sbJSArray.Append(",{ text: '车辆费用清单', url: '~/Car/FeeManageIndex/' }");
                    }

                    // isaddsec1 plays the same role for the office-supplies group and is
                    // independent of the car flag. The office stock-in entry always writes its own
                    // separator because it opens that group.
                    bool isaddsec1 = false;

                    if (officeInStrogeBill)
                    {
                        //为办公用品入库结单增加横线
                        sbJSArray.Append(@",'-'
                                        ,{ text: '办公用品入库', items:[
                                            {text: '我的入库',url: '~/OfficeProducts/MyStorageInBill/'}
                                            ,{text: '待审入库',url: '~/OfficeProducts/AuditingStorageInBill/'}
                                            ,{text: '待签入库',url: '~/OfficeProducts/SignStorageInBill/'}
                                            ,{text: '入库清单',url: '~/OfficeProducts/AllStorageInBill/'}
                                            ]}");

                        isaddsec1 = true;
                    }
                    if (officeOutStrogeBill)
                    {
                        //为办公用品领用增加横线
                        if (!isaddsec1)
                        {
                            sbJSArray.Append(",'-'");
                        }

                        sbJSArray.Append(@"
                                        ,{ text: '办公用品领用', items:[
                                            {text: '我的领用',url: '~/OfficeProducts/MyStorageOutBill/'}
                                            ,{text: '待审领用',url: '~/OfficeProducts/AuditingStorageOutBill/'}
                                            ,{text: '待签领用',url: '~/OfficeProducts/SignStorageOutBill/'}
                                            ,{text: '领用清单',url: '~/OfficeProducts/AllStorageOutBill/'}
                                            ]}");

                        isaddsec1 = true;
                    }

                    // The statistics submenu appears when either report right is held. The
                    // office-supplies report comes first when its right is held. The employee-use
                    // report follows it with a comma, or stands alone when only that right is
                    // held.
                    if (officeProdectReport || employProdectReport)
                    {
                        //为办公用品领统计分析增加横线
                        if (!isaddsec1)
                        {
                            sbJSArray.Append(",'-'");
                        }
                        sbJSArray.Append(@"
                                ,{ text: '统计分析', items: [");
                        // The nested test keeps the comma only between two written entries, so the
                        // submenu never starts or ends with a comma.
                        if (officeProdectReport)
                        {
                            sbJSArray.Append(@"{ text: '办公用品统计', url: '~/OfficeProducts/StorageReport/' }");

                            if (employProdectReport)
                            {
                                sbJSArray.Append(@",{ text: '领用统计', url: '~/OfficeProducts/EmployeeUseReport/' }");
                            }
                        }
                        else
                        {
                            sbJSArray.Append(@"{ text: '领用统计', url: '~/OfficeProducts/EmployeeUseReport/' }");
                        }
                        sbJSArray.Append(@"] }");
                    }
                    // Closes the resource section's items array and its object.
                    sbJSArray.Append("]}");
                }

                //*************系统管理*************************************************
                bool organizationView = htModuleViewRight.ContainsKey(RightModuleViewType.Organiza.ToString()) && (bool)htModuleViewRight[RightModuleViewType.Organiza.ToString()];
                // The product view right gates the product-management entry.
                bool product = htModuleViewRight.ContainsKey(RightModuleViewType.Product.ToString()) && (bool)htModuleViewRight[RightModuleViewType.Product.ToString()];
                // The system section is added unconditionally and is always last. menuItems
                // therefore always holds at least this label by the time the header HTML is built.
                menuItems.Add("系统管理");
                if (sbJSArray.Length > 0)
                {
                    sbJSArray.Append(",");
                }

                sbJSArray
                    .Append(@"{items: [");


                // These entries end with trailing commas, because the personal-settings entries
                // always follow and close the list.
                if (isAdmin || organizationView)
                {
                    sbJSArray.Append(@"{ text: '部门|职员', url: '~/SystemManage/EmployeeIndex/' },");
                }
                if (isAdmin || product)
                {
                    sbJSArray.Append(@"{ text: '产品管理', url: '~/SystemManage/ProductIndex/' },");
                }
                // The administrator block begins with its own separator and ends with a trailing
                // comma, like the entries before it.
                if (isAdmin)
                {
                    sbJSArray
                        .Append(@"
                        '-',
                        { text: '系统向导', url: '~/SystemManage/AdvancedNavigation/' },
                        { text: '操作员分析', url: '~/SystemManage/OperatorStateAnalyzerGeneralIndex/' },
                        { text: '系统日志', url: '~/SystemManage/LogAnalyzer/' },
                        { text: '数据同步', url: '~/SystemManage/DataSynchrotronIndex/' },
                        { text: '在线导入', url: '~/SystemManage/OnlineImportIndex/' },
                    ");
                }
                // This separator divides the management entries from the personal ones. It is
                // written only if at least one management entry appeared.
                if (isAdmin || organizationView || product)
                {
                    sbJSArray.Append(@"'-',");
                }
                // The personal settings, password, contact groups and about entries are present
                // for every user. The final entry has no trailing comma, which keeps the list
                // well-formed.
                sbJSArray.Append(
                         @"{ text: '个人设置', url: '~/SystemManage/UserConfigIndex/' },");
                sbJSArray
                    .Append(@"
                    { text: '修改密码', url: '~/SystemManage/UserConfigIndex/?i=2' },
                    { text: '常用人组', url: '~/SystemManage/UserConfigIndex/?i=4' },
                    '-',
                    { text: '关于软件', click:'openAboutDlg' }
                ");

                sbJSArray.Append(@"]}");



                // sbMenu becomes the header list, with one li per label. Since the system section
                // always adds a label, the list is always written.
                StringBuilder sbMenu = new StringBuilder(512);
                if (menuItems.Count > 0)
                {
                    //菜单顶部
                    sbMenu.AppendLine(@"<ul class=""header-fn"" id=""header-fn"">");
                    // Each link gets the id menusub_{i}, where i is the label's index and
                    // therefore also the index of its object in the JavaScript array.
                    for (int i = 0, iCount = menuItems.Count; i < iCount; i++)
                    {
                        sbMenu.AppendFormat(@"<li><a href=""javascript:void(0)"" id=""menusub_{0}"">{1}</a></li>"
                                  , i, menuItems[i]);
                    }
                    sbMenu.AppendLine(@"</ul>");
                }
                ViewBag.RootMenuHtml = sbMenu.ToString();
                //JS数组：每个菜单节点的展开列表
                sbJSArray.Insert(0, '[');
                sbJSArray.Append(']');
                ViewBag.RootMenuJsConfig = sbJSArray.ToString();

                // Search is enabled when the platform module or the customer module is licensed,
                // regardless of view rights.
                ViewBag.isValidSearch = platform || customermodule;

                return View();
            }
            catch (Exception err)
            {
                // Only the exception message is passed on. The type and stack trace are not.
                return RedirectToErrorPage(err.Message);
            }
        }
    }
}
