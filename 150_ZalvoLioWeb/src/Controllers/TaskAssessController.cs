/*
 * Serves the target-assessment settings pages and their JSON endpoints: working parameters and
 * exception work days, holiday dates, assessment-result entries, score data, templates and
 * schemes. Page actions (GET returning a view) send any exception to RedirectToErrorPage, while
 * data actions hand the exception to CrmJson. Every manager except ModuleValidateManager, which is
 * reached through Instance, is created inside the action that uses it, so no state is kept between
 * requests. Templates and schemes share one pattern: day and week KPI lists go to the client
 * filtered by a fixed ParentID literal and sorted by TypeID, and come back as JSON strings that
 * are deserialized into the info object before it is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.PubBusiness.Dict;
using Newtonsoft.Json;
using System.IO;
using System.Data;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 目标考核相关控制器
    /// </summary>
    public class TaskAssessController : CrmBaseController
    {
        #region 参数设置
        /// <summary>
        /// 参数设置首页
        /// </summary>
        [HttpGet]
        public ActionResult ParameterSetting()
        {
            // Holiday loading, module lookup and config creation share one try, so a failure in
            // any of them leads to the error page rather than a partly filled form.
            try
            {
                //查询节假日数据
                var list = new ExceptionTimeManager().GetExceptionTime(DateTime.Now.Year);
                // Only the current calendar year's exception days are loaded here; other years are
                // fetched later through GetExceptionTimeList.
                ViewBag.ExceptionTime = list;

                // Rights are resolved from the current user's TypeID, so users of the same type
                // get the same module list.
                var modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

                // These two flags only tell the view whether each module appears in that list;
                // they do not block anything on the server.
                ViewBag.EnabledSchedule = modules.Contains(SoftWareMoudle.Schedule);
                ViewBag.EnabledTask = modules.Contains(SoftWareMoudle.任务管理);

                // The built config becomes the view model, so the form can post back as the
                // ActionConfigInfo bound by the POST overload.
                var config = ConfigBuilder.Create<ActionConfigInfo>(true);

                return View(config);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存参数设置及例外工作天
        /// </summary>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult ParameterSetting(ActionConfigInfo configInfo, string exceptionTime, string workdays, string year)
        {
            try
            {
                // The config is saved before the exception days, and this action opens no
                // transaction around the two calls. If the second save throws, the config change
                // stays stored and the client still gets the error response.
                ConfigUpdater.SaveToDatabase(configInfo);

                // The exception days, work days and year arrive as raw strings and are passed on
                // unparsed, so parsing happens inside the manager.
                new ExceptionTimeManager().Save(exceptionTime, workdays, year);
                // The literal "OK" is the success reply; errors go back through CrmJson(ex) in the
                // catch.
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 获取例外天动态列表
        /// </summary>
        /// <param name="year">年份</param>
        /// <returns></returns>
        [CrmHandleError, HttpPost]
        public ActionResult GetExceptionTimeList(int year)
        {
            try
            {
                // The year is bound as a plain int, and the list for that year is returned as JSON
                // without further shaping.
                return CrmJson(new ExceptionTimeManager().GetExceptionTime(year));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 节假日设置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult HolidayOperation(int? year)
        {
            try
            {
                // A single manager instance serves the three lunar-festival lookups below.
                var manager = new ExceptionTimeManager();

                #region 节假日

                // 元旦  
                ViewBag.NewYear = DateTime.Parse(string.Format("{0}-{1}-{2}", year, "1", "1"));
                // 春节 从农历腊月三十至正月初二 （放假3天）
                ViewBag.Spring1 = manager.GetChineseFestivalDate(FestivalType.Spring, year.Value - 1);
                // Spring1 is looked up with year.Value - 1, while the other lunar lookups use year
                // itself. The next two days come from AddDays, so they roll over month ends
                // correctly: a Spring1 on the 31st of a month gives the 1st and 2nd of the next.
                ViewBag.Spring2 = ViewBag.Spring1.AddDays(1);
                ViewBag.Spring3 = ViewBag.Spring1.AddDays(2);
                // 清明节 公历4月5日
                ViewBag.TombSweepingDay = DateTime.Parse(string.Format("{0}-{1}-{2}", year, "4", "5"));
                // 劳动节 公历5月1日
                ViewBag.LabourDay = DateTime.Parse(string.Format("{0}-{1}-{2}", year, "5", "1"));
                // 端午节 从农历五月初五开始放假1天
                ViewBag.DragonBoat = manager.GetChineseFestivalDate(FestivalType.DragonBoat, year.Value);
                // 中秋节 农历八月十五 （放假1天）
                ViewBag.MiddleAutumn1 = manager.GetChineseFestivalDate(FestivalType.MiddleAutumn, year.Value);
                // 国庆节 公历10月1日开始
                ViewBag.NationalDay1 = DateTime.Parse(string.Format("{0}-{1}-{2}", year, "10", "1"));
                // The second and third National Day dates are derived from the first in the same
                // way, giving three consecutive days.
                ViewBag.NationalDay2 = ViewBag.NationalDay1.AddDays(1);
                ViewBag.NationalDay3 = ViewBag.NationalDay1.AddDays(2);
           #endregion

                // All holiday dates reach the view only through ViewBag; no model is passed.
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region 考评结果设置
        /// <summary>
        /// 考评结果设置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AssessResultOperation(int? val)
        {
            try
            {
                // With no val the page opens in add mode, with no model and no ID in ViewBag.
                if (!val.HasValue)
                {
                    ViewBag.Action = "add";
                    return View();
                }
                else
                {
                    ViewBag.Action = "edit";
                    // In edit mode the numeric val is kept for the view and converted to a string,
                    // because EnumManager.GetItem takes the item key as a string.
                    ViewBag.ID = val.Value;
                    return View(new EnumManager(EnumType.目标考评结果, CurrentUserInfo).GetItem(val.Value.ToString()));
                }
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 考评结果设置
        /// </summary>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult AssessResultOperation(EnumItemInfo<EnumType> item)
        {
            try
            {
                // Params is replaced with a new dictionary, so anything bound into it from the
                // request is dropped. Only Color and IsOutput are kept, read directly from
                // Request.Form, and a missing field is stored as null.
                item.Params = new Dictionary<string, string>();
                item.Params.Add("Color", Request.Form["Color"]);
                item.Params.Add("IsOutput", Request.Form["IsOutput"]);

                // A blank or whitespace ID means a new entry goes through Add; any other value is
                // treated as an existing key and goes through Edit.
                if (string.IsNullOrWhiteSpace(item.ID))
                {
                    new EnumManager(EnumType.目标考评结果, CurrentUserInfo).Add(item);
                }
                else
                {
                    new EnumManager(EnumType.目标考评结果, CurrentUserInfo).Edit(item);
                }

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 考核数据
        /// <summary>
        /// 考核审查
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ScoreIndex()
        {
            try
            {
                // The view model is the examinee list returned by GetExamineeByOwnerList.
                return View(new TaskAssessScoreManager().GetExamineeByOwnerList());
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 执行导出
        /// </summary>
        [HttpPost, CrmHandleError]
        public void ScoreDataExportExe()
        {
        }

        /// <summary>
        /// 获取考核数据动态列表
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <returns></returns>
        [CrmHandleError, HttpGet]
        public ActionResult GetScoreDataList(TaskAssessScoreFilter filter)
        {
            try
            {
                // The filter is bound from the query string (HttpGet), and the manager's result is
                // returned as is.
                return CrmJson(new TaskAssessScoreManager().GetScoreList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 日考核数据填单页
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ScoreOfDay(DateTime StartTime, DateTime EndTime, string AssessPersonalTypeIds)
        {
            try
            {
                ViewBag.StartTime = StartTime;
                ViewBag.EndTime = EndTime;
                // Only the day page gets a work-day list, computed by the manager for the
                // StartTime–EndTime range.
                ViewBag.WorkDays = new TaskAssessScoreManager().ComputeWorkDayList(StartTime, EndTime);

                // AssessPersonalTypeIds is a comma-separated list: "3,7" becomes ["3","7"]. Split
                // does not trim or drop empty parts, so "3,,7" also passes an empty id. A blank
                // value skips the lookup and gives the view an empty employee list.
                return View(string.IsNullOrWhiteSpace(AssessPersonalTypeIds) ? new List<EmployeeInfo>() : new EmployeeManager().GetEmployees(AssessPersonalTypeIds.Split(',')));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 周考核数据填单页
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ScoreOfWeek(DateTime StartTime, DateTime EndTime, string AssessPersonalTypeIds)
        {
            try
            {
                ViewBag.StartTime = StartTime;
                ViewBag.EndTime = EndTime;

                // The week page binds the same range and employee list as the day page but
                // computes no work-day list.
                return View(string.IsNullOrWhiteSpace(AssessPersonalTypeIds) ? new List<EmployeeInfo>() : new EmployeeManager().GetEmployees(AssessPersonalTypeIds.Split(',')));

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取日考核数据
        /// </summary>
        /// <param name="employee">业务员集合</param>
        /// <param name="days">日集合</param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public CrmJsonResult ScoreDataOfDay(string employee, string days)
        {
            try
            {
                // A blank days value returns CrmJson(null) without touching the manager.
                if (string.IsNullOrWhiteSpace(days))
                {
                    return CrmJson(null);
                }

                var list = new List<DateTime>();
                // Each comma-separated part is parsed with Convert.ToDateTime under the current
                // culture. One unparseable part throws, and the whole request ends in the catch
                // with no partial result.
                foreach (var d in days.Split(','))
                {
                    list.Add(Convert.ToDateTime(d));
                }
                // The employee string is passed through unparsed; only the dates are converted.
                return CrmJson(new TaskAssessScoreManager().GetDayScores(employee, list));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 获取周考核数据
        /// </summary>
        /// <param name="employee">业务员集合</param>
        /// <param name="days">日集合</param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult ScoreDataOfWeek(string employee, string days)
        {
            try
            {
                // Same early return as the day endpoint when no days are given.
                if (string.IsNullOrWhiteSpace(days))
                {
                    return CrmJson(null);
                }

                var list = new List<DateTime>();
                // Dates are parsed the same way as for day scores, so the same input format rules
                // apply.
                foreach (var d in days.Split(','))
                {
                    list.Add(Convert.ToDateTime(d));
                }
                // The parsed list goes to GetWeekScores instead of GetDayScores; the employee
                // string again passes through untouched.
                return CrmJson(new TaskAssessScoreManager().GetWeekScores(employee, list));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 获取被考核人
        /// </summary>
        /// <param name="examineeeID">被考核人ID</param>
        /// <param name="examineeeName">被考核人姓名</param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult GetExamineee(string examineeeID, string examineeeName)
        {
            try
            {
                // Both the ID and the name go to the manager, and its result is returned
                // unchanged.
                var result = new TaskAssessScoreManager().ExamineeIsExists(examineeeID, examineeeName);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 根据所选部门获取人员名称集合
        /// </summary>
        /// <param name="departmentID">部门标识</param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult GetEmployeeByDepartent(string departmentID)
        {
            try
            {
                // The department identifier is passed through without checks; an empty or unknown
                // value is left to the manager.
                var result = new TaskAssessScoreManager().GetEmployeeByDepartment(departmentID);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 根据所选考核组获取人员名称集合
        /// </summary>
        /// <param name="groupID">考核组标识</param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult GetEmployeeByGroup(int? groupID)
        {
            try
            {
                // Without a groupID the reply is the string "OK" rather than a list, so the client
                // must handle both shapes.
                if (groupID.HasValue)
                {
                    return CrmJson(new TaskAssessScoreManager().GetEmployeeByGroup(groupID.Value));
                }
                else
                {
                    return CrmJson("OK");
                }
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 模板

        /// <summary>
        /// 目标考核模版首页
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult TemplateList()
        {
            try
            {
                // This page checks an operation right, while the scheme page checks a view right.
                // The thrown CrmRightException is caught below and its message shown on the error
                // page.
                if (!new RightManager().HasOperationRight(RightModuleSpecialType.目标考核模版设置))
                {
                    throw new CrmRightException("对不起，您没有目标考模版设置的权限。");
                }

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
         }

        /// <summary>
        /// 响应查询条件获取模板列表JSON数据
        /// </summary>
        /// <param name="filter">查询目标考核模板条件</param>
        /// <returns></returns>
        [CrmHandleError, HttpGet]
        public ActionResult TemplateDataList(TaskAssessTemplateFilter filter)
        {
            try
            {
                // The template filter is bound from the query string and its result returned as
                // JSON.
                return CrmJson(new TaskAssessTemplateManager().GetTaskAssessTemplateList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 目标考核模版新增/编辑
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult TemplateOperation(int? id)
        {
            try
            {
                // These defaults are for add mode: empty JSON arrays and both day and week
                // sections enabled. Edit mode overwrites them from the stored template.
                ViewBag.DayKPIList = "[]";
                ViewBag.WeekKPIList = "[]";
                ViewBag.EnableDay = true;
                ViewBag.EnableWeek = true;

                //编辑
                if (id.HasValue)
                {
                    var info = new TaskAssessTemplateManager().GetTaskAssessTemplateInfo(id.Value);

                    // Day KPI items whose ParentID is "001001" are serialized, ordered by TypeID,
                    // into a JSON string for the view to embed. An empty filtered sequence
                    // serializes as "[]", matching the default.
                    var dStrWriter = new StringWriter();
                    var dJsonWriter = new JsonSerializer();
                    dJsonWriter.Serialize(dStrWriter, info.DayKPIList.FindAll(p => p.ParentID == "001001").OrderBy(p => p.TypeID));
                    ViewBag.DayKPIList = string.IsNullOrWhiteSpace(dStrWriter.ToString()) ? "[]" : dStrWriter.ToString();

                    var wStrWriter = new StringWriter();
                    var wJsonWriter = new JsonSerializer();
                    // Week items use the "001002" literal; the same literal and ordering are used
                    // by GetWeekKPILit, so the page and that endpoint return the same subset.
                    wJsonWriter.Serialize(wStrWriter, info.WeekKPIList.FindAll(p => p.ParentID == "001002").OrderBy(p => p.TypeID));
                    ViewBag.WeekKPIList = string.IsNullOrWhiteSpace(wStrWriter.ToString()) ? "[]" : wStrWriter.ToString();

                    // The enable flags test the unfiltered lists. A template whose day items exist
                    // but none match the ParentID filter stays enabled with an empty list.
                    if (info.DayKPIList.Count == 0)
                    {
                        ViewBag.EnableDay = false;
                    }
                    if (info.WeekKPIList.Count == 0)
                    {
                        ViewBag.EnableWeek = false;
                    }
                    // In edit mode the loaded template itself is the view model, alongside the KPI
                    // JSON in ViewBag.
                    return View(info);
                }
                else
                {
                    // A new template starts with a 50/50 day/week split and an empty name.
                    return View(new TaskAssessTemplateInfo { DayPercentage = 50, WeekPercentage = 50, Name = string.Empty });
                }
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存目标考核模板信息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="DayKPIJSON"></param>
        /// <param name="WeekKPIJSON"></param>
        /// <returns></returns>
        [HttpPost, ValidateInput(false), CrmHandleError]
        public ActionResult TemplateOperation(TaskAssessTemplateInfo info, string DayKPIJSON, string WeekKPIJSON)
        {
            try
            {
                // The KPI JSON is deserialized only when non-blank; otherwise whatever the binder
                // put into DayKPIList stays. Malformed JSON throws and ends in the catch before
                // anything is saved. ValidateInput(false) turns off ASP.NET request validation for
                // this action, so JSON containing characters such as < is not rejected during
                // binding.
                if (!string.IsNullOrWhiteSpace(DayKPIJSON))
                {
                    var jReader = new JsonTextReader(new StringReader(DayKPIJSON));
                    var jSerializer = new JsonSerializer();
                    info.DayKPIList = jSerializer.Deserialize<List<TaskAssessKPIItemInfo>>(jReader);
                }

                // The week list is replaced under the same rule as the day list.
                if (!string.IsNullOrWhiteSpace(WeekKPIJSON))
                {
                    var jReader = new JsonTextReader(new StringReader(WeekKPIJSON));
                    var jSerializer = new JsonSerializer();
                    info.WeekKPIList = jSerializer.Deserialize<List<TaskAssessKPIItemInfo>>(jReader);
                }

                // The same call is made for new and edited templates; this action does not branch
                // on the template's identity.
                new TaskAssessTemplateManager().CreateTaskAssess(info);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <returns></returns>
        [CrmHandleError, HttpPost]
        public ActionResult TemplateRemove(int? id)
        {
            try
            {
                // A missing id skips the removal but still answers "OK", so the client cannot tell
                // it apart from a real deletion.
                if (id.HasValue)
                {
                    new TaskAssessTemplateManager().TaskAssessTemplateRemove(id.Value);
                }

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 指标

        /// <summary>
        /// 目标考核指标新增/编辑
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult KpiItemOperation(int? id)
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存目标考核指标信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult KpiItemOperation(TaskAssessKPIItemInfo info)
        {
            return CrmJson("OK");
        }

        #endregion

        #region 目标考核方案

        /// <summary>
        /// 目标考核方案首页
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SchemeList()
        {
            try
            {
                // A CrmRightException raised here is caught just below and its message passed to
                // the error page.
                if (!new RightManager().HasViewRight(RightModuleViewType.目标考核方案设置))
                {
                    throw new CrmRightException("对不起，您没有目标考评方案设置的权限。");
                }

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 响应查询条件获取方案列表JSON数据
        /// </summary>
        /// <param name="filter">查询目标考核方案条件</param>
        /// <returns></returns>
        [CrmHandleError, HttpGet]
        public ActionResult SchemeDataList(TaskAssessSchemeFilter filter)
        {
            try
            {
                // The scheme filter comes from the query string and the result is returned as
                // JSON.
                return CrmJson(new TaskAssessSchemeManager().GetTaskAssessSchemeList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 目标考核方案新增/编辑
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SchemeOperation(string typeId)
        {
            try
            {
                // Neither branch below replaces these empty arrays. The scheme's KPI rows are
                // loaded separately through GetDayKPIList and GetWeekKPILit with the typeId.
                ViewBag.DayKPIList = "[]";
                ViewBag.WeekKPIList = "[]";
                var manager = new TaskAssessSchemeManager();
                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    // Schemes are keyed by the string typeId, whereas templates use an int id.
                    var scheme = manager.GetTaskAssessSchemeInfo(typeId);

                    return View(scheme);
                }
                else
                {
                    // A new scheme starts with the same 50/50 split as a new template, but its
                    // name is left unset.
                    return View(new TaskAssessSchemeInfo { DayPercentage = 50, WeekPercentage = 50 });
                }

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 根据模板ID查询工作考核指标集
        /// </summary>
        /// <param name="id">模板ID</param>
        /// <param name="typeId">方案ID</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpGet]
        public ActionResult GetDayKPIList(int? id, string typeId)
        {
            try
            {
                // When both are given, a template id wins over typeId: the list comes from the
                // template and typeId is ignored.
                if (id.HasValue)
                {
                    var info = new TaskAssessTemplateManager().GetTaskAssessTemplateInfo(id.Value);
                    // Same ParentID literal and TypeID order as the template editor. TotalCount is
                    // the filtered count, with no paging, so List holds every matching row.
                    var list = info.DayKPIList.FindAll(p => p.ParentID == "001001").OrderBy(p => p.TypeID).ToList();
                    return CrmJson(new ListAndTotalCount<TaskAssessKPIItemInfo> { List = list, TotalCount = list.Count() });
                }
                else if (!string.IsNullOrWhiteSpace(typeId))
                {
                    // For a scheme, the list comes from the List property of GetSchemeKPIList and
                    // is filtered and ordered the same way as for a template.
                    var list = new TaskAssessSchemeManager().GetSchemeKPIList(typeId).List.FindAll(p => p.ParentID == "001001").OrderBy(p => p.TypeID).ToList();
                    return CrmJson(new ListAndTotalCount<TaskAssessKPIItemInfo> { List = list, TotalCount = list.Count() });
                }
                // With neither key the reply is an empty list with TotalCount 0, the same shape as
                // the filled replies.
                return CrmJson(new ListAndTotalCount<TaskAssessKPIItemInfo> { List = new List<TaskAssessKPIItemInfo>(), TotalCount = 0 });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 根据模板ID查询周考核指标集
        /// </summary>
        /// <param name="id">模板ID</param>
        /// <param name="typeId">方案ID</param>
        /// <returns></returns>
        [CrmHandleError, HttpGet]
        public ActionResult GetWeekKPILit(int? id, string typeId)
        {
            try
            {
                // Mirrors GetDayKPIList: a template id has priority over typeId.
                if (id.HasValue)
                {
                    var info = new TaskAssessTemplateManager().GetTaskAssessTemplateInfo(id.Value);
                    // Week items are picked by the "001002" literal, the same one
                    // TemplateOperation uses when it serializes week KPIs.
                    var list = info.WeekKPIList.FindAll(p => p.ParentID == "001002").OrderBy(p => p.TypeID).ToList();
                    return CrmJson(new ListAndTotalCount<TaskAssessKPIItemInfo> { List = list, TotalCount = list.Count() });
                }
                else if (!string.IsNullOrWhiteSpace(typeId))
                {
                    // The scheme source is filtered by the same week literal and TypeID order.
                    var list = new TaskAssessSchemeManager().GetSchemeKPIList(typeId).List.FindAll(p => p.ParentID == "001002").OrderBy(p => p.TypeID).ToList();
                    return CrmJson(new ListAndTotalCount<TaskAssessKPIItemInfo> { List = list, TotalCount = list.Count() });
                }
                // Neither key given: an empty list with a zero count, keeping the reply shape
                // stable.
                return CrmJson(new ListAndTotalCount<TaskAssessKPIItemInfo> { List = new List<TaskAssessKPIItemInfo>(), TotalCount = 0 });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 目标考核方案新增/编辑
        /// </summary>
        /// <param name="schemeInfo"></param>
        /// <param name="DayKPIJSON"></param>
        /// <param name="WeekKPIJSON"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult SchemeOperation(TaskAssessSchemeInfo schemeInfo, string DayKPIJSON, string WeekKPIJSON)
        {
            try
            {
                // Unlike the template save, this action keeps default request validation, so the
                // posted KPI JSON is checked before it is bound. Deserialization otherwise follows
                // the template rules: only non-blank JSON replaces the bound list.
                if (!string.IsNullOrWhiteSpace(DayKPIJSON))
                {
                    var jReader = new JsonTextReader(new StringReader(DayKPIJSON));
                    var jSerializer = new JsonSerializer();
                    schemeInfo.DayKPIList = jSerializer.Deserialize<List<TaskAssessKPIItemInfo>>(jReader);
                }

                // The week list is replaced only when WeekKPIJSON is non-blank.
                if (!string.IsNullOrWhiteSpace(WeekKPIJSON))
                {
                    var jReader = new JsonTextReader(new StringReader(WeekKPIJSON));
                    var jSerializer = new JsonSerializer();
                    schemeInfo.WeekKPIList = jSerializer.Deserialize<List<TaskAssessKPIItemInfo>>(jReader);
                }

                // New and edited schemes both go through CreateTaskAssessScheme with no branching
                // here.
                new TaskAssessSchemeManager().CreateTaskAssessScheme(schemeInfo);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除方案
        /// </summary>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult SchemeRemove(string typeId)
        {
            try
            {
                // A blank typeId skips the removal but still returns "OK".
                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    new TaskAssessSchemeManager().SchemeRemove(typeId);
                }

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
    }
}
