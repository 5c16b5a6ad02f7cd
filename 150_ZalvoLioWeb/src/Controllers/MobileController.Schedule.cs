/*
 * Serves the mobile schedule pages: a paged list of today's schedules, a form for adding a
 * schedule, a result page, and a POST handler that builds a schedule from form fields and passes
 * it to ScheduleManager.CreateSchedule with fixed reminder settings. A private helper fills
 * ViewBag with a flow's check and sign participant lists. A query method turns rows from
 * ScheduleManageDAL into ScheduleBaseInfo objects. Values reach the views only through ViewBag and
 * the model passed to View, and the POST handler reports success or any exception as JSON through
 * CrmJson.
 */
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web.Models;
using DoddleReport;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        #region methods
        /// <summary>
        /// 获取活动关联流程创建的审批件和签呈件
        /// </summary>
        /// <param name="typeId"></param>
        private void GetActivityRelationCheckSign(string typeId,bool resubmit)
        {

            // typeId goes through ReplaceSqlInjectChar before it is handed to the flow manager
            // query.
            typeId = StringExt.ReplaceSqlInjectChar(typeId);

            int checkUnDo = 0;
            int signUnDo = 0;
            // Besides the employee list, the manager sets checkUnDo and signUnDo through out
            // parameters; they are stored in ViewBag as checkId and signId.
            List<FlowCoEmployeeInfo> liCoEmployee = new FlowCoEmployeeManager(CrmBizObjectType.FlowSchedule)
                .GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkUnDo, out signUnDo);

            ViewBag.checkId = checkUnDo;
            ViewBag.signId = signUnDo;

            bool flowIsStart = false;

            List<CheckSignModel> objCheckList = new List<CheckSignModel>();
            List<CheckSignModel> objSignList = new List<CheckSignModel>();
            foreach (FlowCoEmployeeInfo item in liCoEmployee)
            {
                // Each entry goes to the check list or the sign list by its type. An entry of any
                // other type is added to neither list, but its opinion still counts toward
                // flowIsStart below.
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.CooperativList)
                {
                    if (!resubmit)
                    {
                        objCheckList.Add(new CheckSignModel() { TypeID = item.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion), AnnexInfo = ViewHelper.GetCheckAnndxInfo(item) });
                    }
                    else
                    {
                        // On resubmit the opinion is reset to "Null" and the remark cleared, so
                        // the name string is built as if no opinion had been given. This changes
                        // the item objects themselves, not copies.
                        item.Opinion = "Null";
                        item.Remark = "";
                        objCheckList.Add(new CheckSignModel() { TypeID = item.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion), AnnexInfo = ViewHelper.GetCheckAnndxInfo(item) });
                    }
                }
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.CoSignList)
                {
                    if (!resubmit)
                    {
                        objSignList.Add(new CheckSignModel() { TypeID = item.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion), AnnexInfo = ViewHelper.GetSignAnnexInfo(item) });
                    }
                    else
                    {
                        item.Opinion = "Null";
                        item.Remark = "";
                        objSignList.Add(new CheckSignModel() { TypeID = item.EmployeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion), AnnexInfo = ViewHelper.GetSignAnnexInfo(item) });
                    }
                }

                // The string "Null" marks a missing opinion, so any other value, including an
                // empty string, counts as the flow having started. On resubmit, check and sign
                // entries were just reset, so only entries of other types can set this flag.
                if (item.Opinion != "Null")
                {
                    flowIsStart = true;
                }
            }
            
            // With resubmit true, flowIsStart in the view is always false, whatever the opinions
            // were.
            ViewBag.flowIsStart = flowIsStart && !resubmit ;
            ViewBag.checkList = objCheckList;
            ViewBag.signList = objSignList;
        }
                
        /// <summary>
        /// 获取刷新后的日程或者任务列表
        /// </summary>
        /// <param name="range">操作的范围</param>
        /// <param name="employeeTypeID">操作人员ID</param>
        /// <returns></returns>
        public List<ScheduleBaseInfo> GetTaskScheduleList(TaskType taskType, DateTime startDate, DateTime endDate, ScheduleViewRangeType range = ScheduleViewRangeType.Day, string employeeTypeID = "")
        {
            try
            {
                // An empty or whitespace employeeTypeID falls back to the current user.
                string resultEmployeeTypeID = string.IsNullOrWhiteSpace(employeeTypeID) ? CurrentUserInfo.TypeID : employeeTypeID;

                List<ScheduleBaseInfo> resultlist = new List<ScheduleBaseInfo>();

                DataTable dt = null;
                switch (taskType)
                {
                    // Both task types run the same query with identical arguments. Any other
                    // taskType leaves dt null, and an empty list is returned.
                    case TaskType.FlowTask:                          //发送            
                        dt = new ScheduleManageDAL().SelectTaskScheduleList(resultEmployeeTypeID, startDate, endDate, string.Empty, true, false, range);  //个人任务安排
                        break;
                    case TaskType.CommonTask:                        //接收
                        dt = new ScheduleManageDAL().SelectTaskScheduleList(resultEmployeeTypeID, startDate, endDate, string.Empty, true, false, range); //个人任务安排
                        break;
                }

                if (dt == null)
                {
                    return resultlist;
                }
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row needs these columns and non-null values, because Convert.ToBoolean,
                    // ToDateTime and ToInt32 throw on DBNull. The CreatorTypeIDs column fills
                    // CreatorTypeID.
                    resultlist.Add(new ScheduleBaseInfo()
                    {
                        TypeID = dr["TypeID"].ToString(),
                        IsRoutineWork = Convert.ToBoolean(dr["IsRoutineWork"]),
                        BeginDate = Convert.ToDateTime(dr["BeginDate"]),
                        EndDate = Convert.ToDateTime(dr["EndDate"]),
                        Subject = dr["Subject"].ToString(),
                        Status = (TaskCompleteStateType)Convert.ToInt32(dr["Status"]),
                        CreatorTypeID = dr["CreatorTypeIDs"].ToString()
                    });
                }
                return resultlist;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 日程首页
        /// </summary>
        /// <param name="pageIndex">分页页数</param>
        /// <returns></returns>
        public ActionResult Schedule(int? pageIndex)
        {           
             //得到查看日程权限
            RightManager rightBLL = new RightManager();
            // Adding is allowed for any MyTaskView right other than None.
            bool ScheduleAdd = rightBLL.GetViewRight(RightModuleViewType.MyTaskView) != ViewRightType.None;
            ViewBag.ScheduleAdd = ScheduleAdd;

            // A missing pageIndex becomes 1. Zero or negative values are passed through unchanged.
            pageIndex = !pageIndex.HasValue ? 1 : pageIndex;

            var pager = new PersonalManager().GetTodaySchedulList(pageIndex.Value);

            var PagerModel = new MobilePagerModel();
            // The links are built without bounds checks. For pageIndex 3, NextURL ends in
            // pageIndex=4 and PreviousURL in pageIndex=2. For pageIndex 1, PreviousURL points to
            // page 0.
            PagerModel.NextURL = ResourceRef.Url("~/m/Schedule/Schedule/") + "?pageIndex=" + (pageIndex + 1);
            PagerModel.PageIndex = pageIndex.Value;
            PagerModel.PageSize = 10;
            PagerModel.PreviousURL = ResourceRef.Url("~/m/Schedule/Schedule/") + "?pageIndex=" + (pageIndex - 1);
            // The pager's total is cast to int for the mobile pager model.
            PagerModel.TotalCount = (int)pager.TotalCount;
            ViewBag.PagerModel = PagerModel;

            return View(pager);
        }        
    
        [HttpGet]
        public ActionResult AddSchedule(string customername, string typeId, DateTime? targetDate, string url = "", int pageIndex = 0, string keyWords = "", string searchType = "")
        {
            // EnabledKH is true only when the user holds the Customer module right.
            HashSet<SoftWareMoudle> docModule = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
            ViewBag.EnabledKH = docModule.Contains(SoftWareMoudle.Customer) ? true : false;
            ViewBag.KeyWords = keyWords;
            // With no targetDate, the form opens on today's date at midnight.
            targetDate = targetDate.HasValue ? targetDate : DateTime.Today;
            ViewBag.TargetDate = targetDate.Value;
            ViewBag.URL = url;
            ViewBag.PageIndex = pageIndex;
            ViewBag.CustomerName = customername;
            ViewBag.TypeID = typeId;
            ViewBag.SearchType = searchType;

            return View();
        }

        public ActionResult AddScheduleResult(string typeID)
        {
            ViewBag.TypeID = typeID;
            return View();
        }

        /// <summary>
        /// Every failure, including an unparsable date or an end before the start, is caught and
        /// returned as CrmJson(ex) instead of propagating.
        /// </summary>
        [HttpPost]
        [CrmHandleError]   
        public ActionResult AddSchedule(FormCollection collection,string customerID)
        {
            try
            {                
                ScheduleDetailInfo model = new ScheduleDetailInfo();
                // If ModelState is invalid, nothing is created, yet the method still returns
                // CrmJson(true).
                if (ModelState.IsValid)
                {
                    ScheduleManager scheduleManager = new ScheduleManager();

                    // Text fields arrive URL-encoded from the mobile form and are decoded before
                    // they are stored.
                    model.Content = Server.UrlDecode(collection["txtcontent"]);
                    model.Result = Server.UrlDecode(collection["txtresult"]);
                    model.Subject = Server.UrlDecode(collection["txtTitle"]);
                    // DateTime.Parse throws on a missing or malformed value. The catch below turns
                    // that into a JSON error.
                    DateTime BeginDate = DateTime.Parse(collection["BeginDate"]);
                    DateTime EndDate = DateTime.Parse(collection["EndDate"]);   
                    model.BeginDate = BeginDate;
                    model.EndDate = EndDate;
                    // Equal start and end times pass this check; only an end strictly before the
                    // start is rejected.
                    if (BeginDate > EndDate)
                    {
                        throw new Exception("日程结束时间不能小于开始时间，请重新输入。");
                    }                    
                    model.Status = TaskCompleteStateType.NotCompleted;
                    model.IsOpen = true;
                    model.IsRemind = false;
                    model.IsRemindToMobile = false;
                    // Reminders are off, and the reminder window simply copies the schedule's
                    // start and end.
                    model.BeginRemindDate = model.BeginDate;
                    model.EndRemindDate = model.EndDate;

                    // Participants come as one comma-separated string. Split keeps empty items, so
                    // "a,,b" yields three entries, one of them empty.
                    string hiddCSValue = collection["hiddCSValue"];//获取参与人
                    List<string> participants = new List<string>();
                    if (!string.IsNullOrWhiteSpace(hiddCSValue))
                        participants = new List<string>(hiddCSValue.Split(','));

                    // The form's customer list takes precedence. The customerID parameter is used
                    // only when the hidden field is empty or whitespace.
                    string hiddCustomValue = collection["hiddCustomValue"];
                    List<string> customers = new List<string>();
                    if (!string.IsNullOrWhiteSpace(hiddCustomValue))
                        customers = new List<string>(hiddCustomValue.Split(','));
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(customerID))
                        {
                            customers.Add(customerID);
                        }
                    }

                    // Contacts and opportunities are always passed as empty lists from this form.
                    List<string> tmpContacter = new List<string>();
                    List<string> tmpOpportunity = new List<string>();

                    // A one-time reminder whose interval fields are all set to 1.
                    RemindMessageInfo remindMessageinfo = new RemindMessageInfo();
                    remindMessageinfo.RemindType = RemindType.OnlyOne;
                    remindMessageinfo.IsOverRemind = false;
                    remindMessageinfo.RemindDay = 1;
                    remindMessageinfo.RemindYear = 1;
                    remindMessageinfo.RemindMonth = 1;
                    remindMessageinfo.RemindWeek = 1;
                    remindMessageinfo.RemindWeekSpace = 1;
                    model.Type = ScheduleType.CommonSchedule;

                    // The schedule is created as a ScheduleTask business object, with empty
                    // strings for the two string arguments.
                    scheduleManager.CreateSchedule(model, participants, customers, tmpContacter, tmpOpportunity, remindMessageinfo,
                                                            string.Empty, CrmBizObjectType.ScheduleTask, string.Empty);
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

    #endregion
    }

}
