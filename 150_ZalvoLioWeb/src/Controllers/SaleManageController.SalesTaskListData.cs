/*
 * Serves the sales-task and sales-target pages of a partial MVC controller. GET actions fill
 * ViewBag with defaults or permission flags and render a view; data actions pass request values to
 * BLL.SalesTaskManager and wrap the result, or any caught exception, with CrmJson. The two
 * task-list actions share a pattern: default the paging values, then URL-decode an
 * advanced-condition JSON string into the filter before querying. The eight-week status action
 * loads the detail records for a comma-separated id list once, then buckets them per id into
 * Monday-based weeks ordered by SortObjCompare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using System.Data;
using Newtonsoft.Json;


using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Resources;
using System.Data.SqlClient;
using AjaxRequestResult = ZalvoLio.Common.Web.AjaxRequestResult;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 销售管理控制器
    /// </summary>
    public partial class SaleManageController : SaleManageBaseController
    {

        /// <summary>
        /// When both dates are omitted, the window runs from 30 days before now to roughly now,
        /// keeping the time of day because DateTime.Now is not truncated. If only startDate is
        /// given, the end becomes 30 days after it.
        /// </summary>
        [HttpGet]
        public ActionResult SalesTaskBonusChangeRecord(string typeid, DateTime? startDate, DateTime? endDate)
        {
            try
            {
                ViewBag.TypeId = typeid;
                if (startDate == null)
                {
                    startDate = DateTime.Now.AddDays(-30);
                }
                if (endDate == null)
                {
                    endDate = startDate.Value.AddDays(30);
                }
                ViewBag.StartDate = startDate;
                ViewBag.EndDate = endDate;
                return View();
            }
            catch (Exception ex) { return RedirectToErrorPage(ex.Message); }
        }

        /// <summary>
        /// This overload differs from the GET one by the extra viewModel argument. It passes the
        /// nullable dates through unchanged, so none of the GET defaults apply here.
        /// </summary>
        [HttpPost, CrmHandleError]
        public CrmJsonResult SalesTaskBonusChangeRecord(string typeid, DateTime? startDate, DateTime? endDate, int viewModel)
        {
            try
            {
                return CrmJson(new BLL.SalesTaskManager().GetBonusChanges(typeid, startDate, endDate, viewModel));
            }
            catch (Exception ex) { return CrmJson(ex); }
        }

        #region 销售任务

        [HttpPost, CrmHandleError]
        public ActionResult GetSalesTaskDataList(Model.SalesTaskFilter filter, string advancedConditionJson, int? pageIndex, int? pageSize)
        {
            try
            {
                // pageIndex.Value and pageSize.Value are read below, so this call must leave both
                // set.
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                if (!string.IsNullOrWhiteSpace(advancedConditionJson))
                {
                    var jserializer = new JsonSerializer();
                    // The text is URL-decoded before parsing. JSON that is malformed or is not an
                    // array throws, and the catch returns that error as JSON. A blank string
                    // leaves AdvancedConditionList as the model binder set it.
                    JsonTextReader reader = new JsonTextReader(new StringReader(HttpContext.Server.UrlDecode(advancedConditionJson)));
                    filter.AdvancedConditionList = jserializer.Deserialize<List<Model.AdvancedQueryConditionInfo>>(reader);
                }

                var manager = new BLL.SalesTaskManager();
                return CrmJson(manager.GetSalesTaskList(filter, pageIndex.Value, pageSize.Value, 0));
            }
            catch (Exception ex) { return CrmJson(ex); }
        }

        [HttpPost, CrmHandleError]
        public ActionResult GetSalesTaskDataList_ColTotal(Model.SalesTaskFilter filter, string advancedConditionJson, int? pageIndex, int? pageSize)
        {
            try
            {
                // The paging values are defaulted here but are not passed to
                // GetSalesTaskList_ColTotal below.
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                if (!string.IsNullOrWhiteSpace(advancedConditionJson))
                {
                    var jserializer = new JsonSerializer();
                    JsonTextReader reader = new JsonTextReader(new StringReader(HttpContext.Server.UrlDecode(advancedConditionJson)));
                    filter.AdvancedConditionList = jserializer.Deserialize<List<Model.AdvancedQueryConditionInfo>>(reader);
                }

                var manager = new BLL.SalesTaskManager();
                return CrmJson(manager.GetSalesTaskList_ColTotal(filter));
            }
            catch (Exception ex) { return CrmJson(ex); }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult GetSalesTaskStatusOf8WeeksByIds(string typeIdListStr)
        {
            try
            {
                var pItemList = new List<Object>();
                var dt = DateTime.Now.Date;
                // DayOfWeek numbers Sunday as 0 and Monday as 1, so "1 - weekNum" steps back to
                // Monday: a Wednesday (3) gives the Monday two days earlier, and a Sunday is
                // counted as 7 so that it gives the Monday six days earlier.
                int weekNum = (int)dt.DayOfWeek;
                if (weekNum == 0) { weekNum = 7; }
                // weekStart is the Monday that starts the current week, and every
                // window and label below is measured from it.
                var weekStart = dt.AddDays(1 - weekNum);
                // All ids are queried in one call and split per id in memory. A null typeIdListStr
                // throws by the Split below at the latest, and the catch returns the error as
                // JSON.
                var list = new BLL.SalesTaskManager().GetStatusListOf8WeeksByIds(typeIdListStr);

                string[] arry = typeIdListStr.Split(',');
                // Blank entries from a trailing or doubled comma are dropped. Duplicate ids are
                // kept, so each one produces its own result entry.
                var pIdList = arry.Where(p => p != "").ToList();
                foreach (string typeid in pIdList)
                {
                    var w8list = new string[8];
                    // Price-review types are matched on RelatedPriceReviewItemId first, and
                    // service records on RelatedServiceOrderId only when none match. This
                    // current-status lookup does not include 利润提成, which the weekly lookups below
                    // accept.
                    var tempList = list.Where(p => (Convert.ToString(p.Type) == "价格提成" || Convert.ToString(p.Type) == "新增利润提成") && p.RelatedPriceReviewItemId == typeid).ToList();
                    if (tempList.Count == 0)
                    {
                        tempList = list.Where(p => Convert.ToString(p.Type) == "服务提成" && p.RelatedServiceOrderId == typeid).ToList();
                    }
                    if (tempList.Count == 0)
                    {
                        // An empty current status spreads to every older week that has no record
                        // of its own.
                        w8list[7] = "";
                    }
                    else
                    {
                        // SortObjCompare orders by CreateDate ascending, so the last element is the
                        // latest matching record.
                        tempList.Sort(new Comparison<Model.SalesTaskDetailInfo>(SortObjCompare));
                        w8list[7] = Convert.ToString(tempList[tempList.Count - 1].StatusBonus);
                    }
                    // The loop runs from newest to oldest because an empty week copies w8list[i +
                    // 1], which must already be filled. Example: current status "", records only
                    // in week 6 with status X, gives weeks 5 to 0 all equal to X.
                    for (int i = 6; i >= 0; i--)
                    {
                        // Week i covers [weekStart - 7*(7-i), weekStart - 7*(6-i)): i = 6 is the seven
                        // days before weekStart, and i = 0 starts 49 days before it. The start is
                        // inclusive and the end exclusive, so each record falls in exactly one
                        // week.
                        tempList = list.Where(p => (Convert.ToString(p.Type) == "价格提成" || Convert.ToString(p.Type) == "新增利润提成" || Convert.ToString(p.Type) == "利润提成") && p.CreateDate >= weekStart.AddDays(-7 * (7 - i)).Date && p.CreateDate < weekStart.AddDays(-7 * (7 - 1 - i)).Date && p.RelatedPriceReviewItemId == typeid).ToList();
                        if (tempList.Count == 0)
                        {
                            tempList = list.Where(p => Convert.ToString(p.Type) == "服务提成" && p.CreateDate >= weekStart.AddDays(-7 * (7 - i)).Date && p.CreateDate < weekStart.AddDays(-7 * (7 - 1 - i)).Date && p.RelatedServiceOrderId == typeid).ToList();
                        }
                        if (tempList.Count == 0)
                        {
                            // With no record in this window, the week keeps the status of the
                            // newer week, on the view that the status did not change.
                            w8list[i] = w8list[i + 1];
                        }
                        else
                        {
                            tempList.Sort(new Comparison<Model.SalesTaskDetailInfo>(SortObjCompare));
                            // Within a week, the latest record by CreateDate decides that week's
                            // status.
                            w8list[i] = Convert.ToString(tempList[tempList.Count - 1].StatusBonus);
                        }
                    }
                    // statuslist index 0 is the oldest week and index 7 is the current status.
                    pItemList.Add(new { typeid = typeid, statuslist = w8list });
                }
                // Labels run newest first, from the current week back to the one starting 49 days
                // before weekStart, while index 7 of each statuslist holds the current status.
                var statusWeekList = new string[] 
                { 
                    weekStart.ToString("yyyy-MM-dd") + "~" + weekStart.AddDays(6).ToString("yyyy-MM-dd"),                    
                    weekStart.AddDays(- 7).ToString("yyyy-MM-dd") + "~" + weekStart.AddDays(- 1).ToString("yyyy-MM-dd"),
                    weekStart.AddDays(- 14).ToString("yyyy-MM-dd") + "~" + weekStart.AddDays(- 8).ToString("yyyy-MM-dd"),
                    weekStart.AddDays(- 21).ToString("yyyy-MM-dd") + "~" + weekStart.AddDays(- 15).ToString("yyyy-MM-dd"),
                    weekStart.AddDays(- 28).ToString("yyyy-MM-dd") + "~" + weekStart.AddDays(- 22).ToString("yyyy-MM-dd"),
                    weekStart.AddDays(- 35).ToString("yyyy-MM-dd") + "~" + weekStart.AddDays(- 29).ToString("yyyy-MM-dd"),
                    weekStart.AddDays(- 42).ToString("yyyy-MM-dd") + "~" + weekStart.AddDays(- 36).ToString("yyyy-MM-dd"),
                    weekStart.AddDays(- 49).ToString("yyyy-MM-dd") + "~" + weekStart.AddDays(- 43).ToString("yyyy-MM-dd")
                };
                // Label k describes the window of statuslist index 7 - k. Label 1 spans weekStart
                // - 7 to weekStart - 1, which is loop week i = 6, and label 7 matches i = 0.
                return CrmJson(new { retlist = pItemList, statuslist = statusWeekList });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        /// <summary>
        /// Returns -1, 0 or 1 to sort ascending by CreateDate. Records with equal CreateDate
        /// compare as 0, and List.Sort is not stable, so which of several records sharing the
        /// latest time ends up last is not fixed.
        /// </summary>
        private static int SortObjCompare(Model.SalesTaskDetailInfo obj1, Model.SalesTaskDetailInfo obj2)
        {
            int ret = 0;
            if (obj1.CreateDate > obj2.CreateDate) { ret = 1; }
            else if (obj1.CreateDate < obj2.CreateDate) { ret = -1; }
            return ret;
        }

        #endregion

        #region 销售目标

        /// <summary>
        /// 销售目标列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesTargetList()
        {
            try
            {
                // The view receives only whether the current user holds the SalesTaskAnalyze
                // right.
                ViewBag.SalesTaskAnalyzeRight = new ZalvoLio.BLL.RightManager(). HasOperationRight(Model.RightModuleSpecialType.SalesTaskAnalyze);
                return View();
            }
            catch (Exception ex) {  return RedirectToErrorPage(ex.Message); }
        }

        [HttpGet, CrmHandleError]
        public ActionResult GetSalesTargetDataList(Model.SalesTargetFilter filter)
        {
            try
            {
                // Being a GET action, the filter is bound from the query string.
                return CrmJson(new BLL.SalesTaskManager().GetSalesTargetList(filter));
            }
            catch (Exception ex) { return CrmJson(ex); }
        }

        [HttpGet]
        public ActionResult SalesTargetAdd()
        {
            return View();
        }

        [HttpGet]
        public ActionResult SalesTargetEdit(int id)
        {
            try
            {
                ViewBag.id = id;
                // The view model is the target's detail as loaded for this id.
                return View(new BLL.SalesTaskManager().GetSalesTargetDetail(id));
            }
            catch (Exception ex) {  return RedirectToErrorPage(ex.Message); }
        }
        
        /// <summary>
        /// 销售目标操作
        /// </summary>
        /// <param name="opaction">操作类型</param>
        /// <param name="salesTarget">销售目标实体类</param>
        /// <returns>编辑时返回销售目标ID，否则返回编号列表</returns>
        [HttpPost, ValidateInput(false), CrmHandleError]
        public ActionResult SalesTargetOperation(string opaction, Model.SalesTargetInfo salesTarget)
        {
            try
            {
                var codes=new List<string>();
                // codes is replaced by the out argument, so the empty list created above is only a
                // default.
                new BLL.SalesTaskManager().SalesTargetOperation(opaction, salesTarget, out codes);
                // The comparison is exact and case-sensitive. Only "edit" returns the target's id;
                // any other action returns the codes produced by the operation.
                if (opaction == "edit")
                {
                    return CrmJson(new AjaxRequestResult() { value = salesTarget.id });
                }
                else
                {
                    return CrmJson(new AjaxRequestResult() { value = codes });
                }
            }
            catch (Exception ex) { return CrmJson(ex); }
        }

        [HttpPost, CrmHandleError]
        public ActionResult SalesTargetRemove(string ids)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    var idlist = new List<int>();
                    // Empty entries are skipped. A non-numeric entry makes Convert.ToInt32 throw
                    // before SalesTargetRemove runs, so nothing is removed and the error is
                    // returned as JSON.
                    foreach (var strId in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        idlist.Add(Convert.ToInt32(strId));
                    }
                    if (idlist.Count > 0)
                    {
                        new BLL.SalesTaskManager().SalesTargetRemove(idlist);
                    }
                }
                // true is returned also when ids is blank and nothing was removed.
                return CrmJson(true);
            }
            catch (Exception ex) { return CrmJson(ex); }
        }

        [HttpGet]
        public ActionResult SalesTaskExceedList(string StyleID)
        {
            try
            {
                // The operation right is a flag set; masking with Export and comparing tests that
                // single bit.
                ViewBag.Export = (new BLL.RightManager().GetOperationRight(Model.RightModuleOpType.SalesTaskOper, "") & Model.OperationRightType.Export) == Model.OperationRightType.Export;
                ViewBag.PageSize = new BLL.SalesTaskManager().GetPageSize();
                var template = new BLL.TemplateFieldManager().GetFieldList(new Model.FieldTemplateListQueryFilter { CobjectType = Model.CrmBizObjectType.SalesTask, TemplateId = 1, FieldType = Model.FieldTemplateFieldType.List, TemplateUsedType = Model.FieldTemplateUsedType.ListUiUsed });
                // The list-UI field template is turned into a column-binding string for the view's
                // grid.
                ViewBag.template = DataViewHelper.GetSalesTaskColumnBindString(template);
                ViewBag.StyleID = StyleID;
                var userSetting = UserHelper.CurrentUserConfigInfo;
                var config = BLL.ConfigBuilder.Create<Model.SalesConfigInfo>(true);
                ViewBag.SysCoObjects = config.GetCoObjectTypes(true);
                // Only co-object types the user has checked (UserChecked == true) are passed to
                // the view, next to the full system list from the sales config.
                ViewBag.UserCoObjects = userSetting.SalesTaskCoObjectItems.Where(item => item.UserChecked == true).Select(item => item.Type).ToArray();
                return View();
            }
            catch (Exception ex) {  return RedirectToErrorPage(ex.Message); }
        }
        #endregion
   }
}
