/*
 * Serves the personal welcome page of the CRM main frame. One POST builds a WelcomeModel of up to
 * eleven optional lists for a partial view, and the other actions supply JSON or views for single
 * widgets. Each data action makes its own PersonalManager (or BBsCategoryManager), scopes the work
 * to CurrentUserInfo.TypeID, and turns failures into CrmJson(error) or an error-page redirect.
 * Widget visibility and order come from the user's UserConfigInfo: GetWidgetList and
 * SortWelcomeWidget read it, and SetWidgetStatus and SetWidgetOpen write it back through
 * PersonalManager.SetWidgetStatus. Column and topic orders are saved from comma-separated
 * "id:value" strings and are numbered by position.
 */
namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.BLL;
    using ZalvoLio.Frame.BehindTask;
    using ZalvoLio.Frame.Configuration;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Model;
    using ZalvoLio.ProductModules;
    using ZalvoLio.Common.Resources;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Web;
    using ZalvoLio.Web.Models;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Web.Mvc;

    public partial class CrmMainFrameController : CrmBaseController
    {
        /// <summary>
        /// Builds the welcome partial from two comma-separated strings. LoadPartial holds eleven
        /// on/off flags, and only the exact text "1" loads a list. UrlParameter holds eight
        /// positional settings. A list whose flag is not "1" is set to null, so the view must
        /// accept nulls. Example: LoadPartial "1,0,0,0,1,0,0,0,0,0,0" with UrlParameter
        /// "7,0,0,false,3,All,5," loads only birthdays and new topics. If either string is null or
        /// too short, or a loaded list needs a value that is not numeric, an exception is thrown
        /// and the catch redirects to the error page.
        /// </summary>
        [HttpPost]
        public ActionResult WelcomePartial(string LoadPartial, string UrlParameter)
        {
            WelcomeModel welcomeModel = new WelcomeModel();
            // The time is read once so that both ends of the birthday window use the same instant;
            // the window runs from now to three days later.
            DateTime NowTime = System.DateTime.Now;
            try
            {
                // A single manager instance serves every list query in this request.
                PersonalManager pm = new PersonalManager();
                // The flags are read in this order: birthday, concern, inspected, inspect, news,
                // postile, reply, schedule, task, to-do, important. Every index from 0 to 10 is
                // read whatever the other flags say, so fewer than eleven entries throws
                // IndexOutOfRangeException.
                string[] btnLoadPartial = LoadPartial.Split(',');
                // Positions 0 to 7 are all read on the next lines, so fewer than eight values
                // throws before any list is loaded.
                string[] btnUrlParameter = UrlParameter.Split(',');
               // bool.Parse accepts only "true" or "false", in any letter case and with
               // surrounding white space. Anything else, including an empty value, throws
               // FormatException even when the news flag is off.
               bool CheckOrReceive = bool.Parse(btnUrlParameter[3].ToString());
                string FriendDays = btnUrlParameter[0].ToString();//好友生日天数
                string CategoryTypeID = btnUrlParameter[1].ToString();//知识库分类ID
                string TodoStatus = btnUrlParameter[2].ToString();//待办工作状态
                string PostDate = btnUrlParameter[4].ToString();//'最新批注'时间限制
                string PostileType = btnUrlParameter[5].ToString();//最新批注类别
                string lastTopDate = btnUrlParameter[6].ToString();//未读帖子截止时间
               // An empty or white-space eighth value falls back to a fixed default. The value is
               // parsed only when the news or reply list is loaded, and it then replaces that
               // list's TotalCount.
               string pageSize = string.IsNullOrWhiteSpace(btnUrlParameter[7].ToString()) ? "474" : btnUrlParameter[7].ToString();//查看更多中显示的数量，总数
               welcomeModel.BirthdayList = btnLoadPartial[0].ToString() == "1" ? pm.GetBirthdayList(CurrentUserInfo.TypeID, NowTime, NowTime.AddDays(3)) : null;//生日提醒
               // The conditional operator evaluates only the branch it chooses. FriendDays is
               // therefore parsed here only when the concern flag is on, and the same holds for
               // every Convert.ToInt32 in the branches below.
               welcomeModel.ConcernList = btnLoadPartial[1].ToString() == "1" ? pm.GetConcernList(CurrentUserInfo.TypeID, Int32.Parse(FriendDays)) : null;//我的关注
               welcomeModel.InspectedList = btnLoadPartial[2].ToString() == "1" ? pm.GetInspectedList(CurrentUserInfo.TypeID) : null;//我的待检视
               welcomeModel.InspectList = btnLoadPartial[3].ToString() == "1" ? pm.GetInspectList(CurrentUserInfo.TypeID) : null;//我的检视
                // The fourth setting chooses which query fills the single NewsList slot, so the
                // view gets one list either way. Both queries receive lastTopDate and a fixed 0.
                if (CheckOrReceive)
                {
                    welcomeModel.NewsList = btnLoadPartial[4].ToString() == "1" ? pm.GetTopTopicList(CurrentUserInfo.TypeID, Convert.ToInt32(lastTopDate), 0) : null;//固顶帖
                }
                else
                {
                    welcomeModel.NewsList = btnLoadPartial[4].ToString() == "1" ? pm.GetNewTopicList(CurrentUserInfo.TypeID, Convert.ToInt32(lastTopDate), 0) : null;//新帖
                }
               // The count returned by the manager is overwritten with the pageSize setting.
               // int.Parse throws on a non-empty, non-numeric value, but only when the list was
               // loaded.
               if (welcomeModel.NewsList != null)
               {
                   welcomeModel.NewsList.TotalCount = int.Parse(pageSize);
               }
               // PostileType is passed through as a string, while PostDate must be numeric here.
               // GetPostileList below passes the type as a string and the date as an int, which
               // means both calls use the same overload.
               welcomeModel.PostileList = btnLoadPartial[5].ToString() == "1" ? pm.GetPostileList(CurrentUserInfo.TypeID, PostileType, Convert.ToInt32(PostDate), Convert.ToInt32(FriendDays)) : null;//相关批注
               welcomeModel.ReplayList = btnLoadPartial[6].ToString() == "1" ? pm.GetNewReplyList(CurrentUserInfo.TypeID, Convert.ToInt32(lastTopDate)) : null;//新回复
               // Applies the same TotalCount override as the news list above.
               if (welcomeModel.ReplayList != null)
               {
                   welcomeModel.ReplayList.TotalCount = int.Parse(pageSize);
               }
                if (btnLoadPartial[7].ToString() == "1")
                {
                    // FriendDays, the first setting, is the only argument the schedule query
                    // receives.
                    ListAndTotalCount<ScheduleBaseInfo> ScheduleList = pm.GetTodaySchedulList(Convert.ToInt32(FriendDays));//今日日程
                    welcomeModel.ScheduleList = ScheduleList;
                }
                else
                {
                    welcomeModel.ScheduleList = null;
                }
                welcomeModel.TaskList = btnLoadPartial[8].ToString() == "1" ? pm.GetTaskNotCompletedList(CurrentUserInfo.TypeID, Convert.ToInt32(FriendDays), Convert.ToInt32(CategoryTypeID)) : null;//未完成的任务
                welcomeModel.ToDoList = btnLoadPartial[9].ToString() == "1" ? pm.GetTODOList(CurrentUserInfo.TypeID, Convert.ToInt32(TodoStatus), Convert.ToInt32(FriendDays), Convert.ToInt32(CategoryTypeID), false) : null;//待办工作
               // This is the only list query that also passes the user's IsAdmin state.
               welcomeModel.ImportantList = btnLoadPartial[10].ToString() == "1" ? pm.GetImportantTopicList(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin) : null;//重要信息
                return View("WelcomePartial",welcomeModel);
            }
            catch (Exception e)
            {
                // Any exception, including the parse and index errors above, sends the user to the
                // error page with the exception message instead of returning a partial.
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// Returns the flow co-employees for an object as JSON. An isCheckor of 1 becomes true and
        /// any other number becomes false.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetTodoCheckOrReceive(CrmBizObjectType mainObj, string objTypeId, int isCheckor)
        {
            try
            {
                var pm = new PersonalManager();
                List<FlowCoEmployeeInfo> list = pm.GetTodoCheckOrReceiveList(mainObj, objTypeId, isCheckor == 1);
                return CrmJson(list);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
       
        /// <summary>
        /// Renders the widget settings view; the widget rows are fetched separately through
        /// GetWidgetList.
        /// </summary>
        [HttpGet]
        public ActionResult SetWelcomeWidget()
        {
            return View();
        }

        /// <summary>
        /// Returns, as JSON, the widgets the user may toggle, each with its current show status and
        /// sort order, with TotalCount equal to the list length. Concern, postile, birthday and
        /// to-do are always present. The schedule widget and the three task-related widgets depend
        /// on rights, so the count ranges from four to eight.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetWidgetList()
        {
            try
            {
                // Module rights apply to every user, admins included. The schedule widget is gated
                // by the ExpenseReport module and the three task widgets by the Task module.
                var usergroup = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                bool rightResource = usergroup.Contains(SoftWareMoudle.ExpenseReport);
                bool rightTask = usergroup.Contains(SoftWareMoudle.Task);

                // Non-admins also need the matching view right: the key must exist and its value,
                // cast to bool, must be true. A missing key hides the widget. A value that is not
                // a bool throws InvalidCastException, and the error is returned as JSON. Admins
                // skip this check.
                if (!CurrentUserInfo.IsAdmin)
                {
                    var moduleViewRights = new RightManager().GetAllModuleViewRights();

                    rightTask = rightTask && moduleViewRights.ContainsKey(RightModuleViewType.Task.ToString()) &&
                                (bool)moduleViewRights[RightModuleViewType.Task.ToString()];
                    rightResource = rightResource && moduleViewRights.ContainsKey(RightModuleViewType.Schedule.ToString()) &&
                                    (bool)moduleViewRights[RightModuleViewType.Schedule.ToString()];
                }

                //获取配置项
                UserConfigInfo configInfo = UserHelper.CurrentUserConfigInfo;

                List<WidgetModel> list = new List<WidgetModel>();

                // Only the schedule widget uses this first instance. Every later widget gets a new
                // instance, so no two entries in the list share an object.
                WidgetModel model = new WidgetModel();

                if (rightResource)
                {
                    model.DataField = "ScheduleWidgetShow";
                    model.WidgetName = "今日日程";
                    model.WidgetStatus = configInfo.ScheduleWidgetShow;
                    model.SortOrder = configInfo.ScheduleWidgetOrder;
                    list.Add(model);
                }
                if (rightTask)
                {
                    model = new WidgetModel();
                    model.DataField = "TaskWidgetShow";
                    model.WidgetName = "未完成目标";
                    model.WidgetStatus = configInfo.TaskWidgetShow;
                    model.SortOrder = configInfo.TaskWidgetOrder;
                    list.Add(model);

                    model = new WidgetModel();
                    model.DataField = "InspectWidgetShow";
                    model.WidgetName = "我的检视";
                    model.WidgetStatus = configInfo.InspectWidgetShow;
                    model.SortOrder = configInfo.InspectWidgetOrder;
                    list.Add(model);

                    model = new WidgetModel();
                    model.DataField = "InspectedWidgetShow";
                    model.WidgetName = "我的待检视";
                    model.WidgetStatus = configInfo.InspectedWidgetShow;
                    model.SortOrder = configInfo.InspectedWidgetOrder;
                    list.Add(model);
                }
                model = new WidgetModel();
                model.DataField = "ConcernWidgetShow";
                model.WidgetName = "我的关注";
                model.WidgetStatus = configInfo.ConcernWidgetShow;
                model.SortOrder = configInfo.ConcernWidgetOrder;
                list.Add(model);


                model = new WidgetModel();
                model.DataField = "PostileWidgetShow";
                model.WidgetName = "相关批注";
                model.WidgetStatus = configInfo.PostileWidgetShow;
                model.SortOrder = configInfo.PostileWidgetOrder;
                list.Add(model);

                model = new WidgetModel();
                model.DataField = "BirthdayWidgetShow";
                model.WidgetName = "生日提醒";
                model.WidgetStatus = configInfo.BirthdayWidgetShow;
                model.SortOrder = configInfo.BirthdayWidgetOrder;
                list.Add(model);

                model = new WidgetModel();
                model.DataField = "ToDoWidgetShow";
                model.WidgetName = "待办工作";
                model.WidgetStatus = configInfo.ToDoWidgetShow;
                model.SortOrder = configInfo.ToDoWidgetOrder;
                list.Add(model);

                //排序
                list.Sort(ViewHelper.WidgetSort);

                // The list has just been sorted by ViewHelper.WidgetSort. List.Sort is not stable,
                // so widgets that the comparison ranks as equal may not keep the order in which
                // they were added.
                ListAndTotalCount<WidgetModel> returnModel = new ListAndTotalCount<WidgetModel>()
                    {
                        TotalCount = list.Count,
                        List = list
                    };
                // Errors inside the try come back as CrmJson(e) rather than as a view.
                return CrmJson(returnModel);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// Builds the same widget set for the sort-order view with the same right checks. Here
        /// DataField names the config key ending in Order, and WidgetStatus is left unset. Keep the
        /// widgets and their gates in step with GetWidgetList so both views list the same widgets.
        /// There is no try/catch here, so exceptions propagate out of the action.
        /// </summary>
        [HttpGet]
        public ActionResult SortWelcomeWidget()
        {
            var usergroup = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
            bool rightResource = usergroup.Contains(SoftWareMoudle.ExpenseReport);
            bool rightTask = usergroup.Contains(SoftWareMoudle.Task);

            if (!CurrentUserInfo.IsAdmin)
            {
                var moduleViewRights = new RightManager().GetAllModuleViewRights();

                rightTask = rightTask && moduleViewRights.ContainsKey(RightModuleViewType.Task.ToString()) &&
                            (bool)moduleViewRights[RightModuleViewType.Task.ToString()];
                rightResource = rightResource && moduleViewRights.ContainsKey(RightModuleViewType.Schedule.ToString()) &&
                                (bool)moduleViewRights[RightModuleViewType.Schedule.ToString()];
            }

            //获取配置项
            UserConfigInfo configInfo = UserHelper.CurrentUserConfigInfo;

            List<WidgetModel> list = new List<WidgetModel>();

            WidgetModel model = new WidgetModel();

            if (rightResource)
            {
                model.DataField = "ScheduleWidgetOrder";
                model.WidgetName = "今日日程";
                model.SortOrder = configInfo.ScheduleWidgetOrder;
                list.Add(model);
            }
            if (rightTask)
            {
                model = new WidgetModel();
                model.DataField = "TaskWidgetOrder";
                model.WidgetName = "未完成目标";
                model.SortOrder = configInfo.TaskWidgetOrder;
                list.Add(model);

                model = new WidgetModel();
                model.DataField = "InspectWidgetOrder";
                model.WidgetName = "我的检视";
                model.SortOrder = configInfo.InspectWidgetOrder;
                list.Add(model);

                model = new WidgetModel();
                model.DataField = "InspectedWidgetOrder";
                model.WidgetName = "我的待检视";
                model.SortOrder = configInfo.InspectedWidgetOrder;
                list.Add(model);
            }

            model = new WidgetModel();
            model.DataField = "ConcernWidgetOrder";
            model.WidgetName = "我的关注";
            model.SortOrder = configInfo.ConcernWidgetOrder;
            list.Add(model);

            model = new WidgetModel();
            model.DataField = "PostileWidgetOrder";
            model.WidgetName = "相关批注";
            model.SortOrder = configInfo.PostileWidgetOrder;
            list.Add(model);

            model = new WidgetModel();
            model.DataField = "BirthdayWidgetOrder";
            model.WidgetName = "生日提醒";
            model.SortOrder = configInfo.BirthdayWidgetOrder;
            list.Add(model);

            model = new WidgetModel();
            model.DataField = "ToDoWidgetOrder";
            model.WidgetName = "待办工作";
            model.SortOrder = configInfo.ToDoWidgetOrder;
            list.Add(model);

            //排序
            list.Sort(ViewHelper.WidgetSort);

            // The sorted list itself is the view model; it is not wrapped in ListAndTotalCount.
            return View(list);
        }

        [HttpGet]
        public ActionResult MyOrderList()
        {
            return View();
        }
        
        [HttpGet]
        public ActionResult Calendar()
        {
            return View();
        }
        [HttpGet]
        public ActionResult Calculator()
        {
            return View();
        }

        /// <summary>
        /// Pages the current user's order list. A missing index defaults to 1 and a missing size to
        /// 10. The manager takes the size before the index. Non-numeric input throws
        /// FormatException, which is returned as error JSON.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetMyOrderList(string pageIndex, string pageSize)
        {
            try
            {
                if (string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }
                if(string.IsNullOrEmpty(pageSize))
                {
                    pageSize ="10";
                }
                var pm = new PersonalManager();
                return CrmJson(pm.GetMyOrderList(CurrentUserInfo.TypeID,Convert.ToInt32( pageSize), Convert.ToInt32(pageIndex)));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// Cancels the subscription identified by typeID. The result is true whenever the manager
        /// call does not throw.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SubscriptionCancel(string typeID)
        {
            try
            {
                var pm = new PersonalManager();
                pm.CancelTopicSubscription(typeID, BbsTopicOperationType.Cancel_Subscription);
                return CrmJson(true);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        [HttpGet]
        public ActionResult OrderCategorySort()
        {
            return View();
        }

        /// <summary>
        /// Saves a column order from "id:value" pieces. Only the part before ':' is used, and
        /// ParameterValue is the piece's 1-based position. Example: "A:x,B:y,C" gives A=1, B=2,
        /// C=3; a piece without ':' still works because only index 0 is read. An empty string
        /// yields one column with an empty ID. A null string throws, and the error is returned as
        /// JSON.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SaveColumnOrder(string columnOrder)
        {
            try
            {
                List<BbsNotify> orderColumn = new List<BbsNotify>();
                string[] firstStrings = columnOrder.Split(',');
                int i = 1;//序列号
                foreach (var first in firstStrings)
                {
                    BbsNotify column = new BbsNotify();
                    string[] secondStrings = first.Split(':');
                    
                    column.ColumnTypeID = secondStrings[0];
                    column.ParameterValue = i;
                    column.EmployeeTypeID = CurrentUserInfo.TypeID;
                    orderColumn.Add(column);
                    i++;
                }
                var pm = new PersonalManager();
                pm.SetColumnOrder(orderColumn, CurrentUserInfo.TypeID);
                
                return CrmJson(true);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

      
        /// <summary>
        /// Renders the category-order view. A blank columnTypeID falls back to a fixed default
        /// column before it is put in ViewBag. Any failure is routed to the error page.
        /// </summary>
        [HttpGet]
        public ActionResult CategoryOrder(string columnTypeID)
        {
            try
            {
                
                if(string.IsNullOrWhiteSpace(columnTypeID))
                {
                    columnTypeID = "001001";
                }

                ViewBag.ColumnTypeID = columnTypeID;
                
                return View();
            }
            catch (Exception error)
            {
                return RedirectToErrorPage(error.Message);
            }
        }


        /// <summary>
        /// The trailing '%' is appended to the column ID before the lookup. A null columnId still
        /// produces "%", because string concatenation treats null as empty.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetTreeCategory(string columnId)
        {
            try
            {
                var pm = new BBsCategoryManager();
                return CrmJson(pm.GetOrderList(columnId + "%"));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

       
        /// <summary>
        /// Returns the current user's columns under columnTypeID as JSON in answer to a GET
        /// request.
        /// </summary>
        [CrmHandleError]
        [HttpGet]
        public ActionResult CategoryDataList(string columnTypeID)
        {
            try
            {
                PersonalManager manager = new PersonalManager();
                return CrmJson(manager.GetColumnList(CurrentUserInfo.TypeID, columnTypeID));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// This action and the two after it pass the manager's result for the current user straight
        /// to CrmJson, or return the exception as JSON.
        /// </summary>
        [HttpPost]        
        [CrmHandleError]
        public ActionResult GetOldOrder()
        {
            
            try
            {
                var pm = new PersonalManager();
                return CrmJson(pm.GetOldOrder(CurrentUserInfo.TypeID));
               
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult GetOrderColumnList()
        {
            
            try
            {
                var pm = new PersonalManager();
                return CrmJson(pm.GetOrderColumnList(CurrentUserInfo.TypeID));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult GetSortColumnList()
        {
            try
            {
                var pm = new PersonalManager();
                return CrmJson(pm.GetSortColumnList(CurrentUserInfo.TypeID));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// Saves topic-column settings from "id:flag" pairs. Columns with flag 1 are numbered 1, 2,
        /// 3 in input order. Every other column gets 1 and does not advance the counter. Example:
        /// "A:1,B:0,C:1" gives A=1, B=1, C=2. A pair without ':' or with a non-numeric flag throws
        /// before anything is saved, and the error is returned as JSON.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SaveOrderColumn(string orderColumn)
        {
            try
            {

                List<BbsNotify> notifyList = new List<BbsNotify>();
                string[] firstStrings = orderColumn.Split(',');
                int i = 1;//序列号
                // Reassigned on each pass; only the current pair's pieces are used.
                string[] secondStrings = new string[0];
                foreach (var first in firstStrings)
                {
                    BbsNotify column = new BbsNotify();
                    secondStrings = first.Split(':');
                    

                    column.ColumnTypeID = secondStrings[0];
                    column.ExecuteFlag = Convert.ToInt32(secondStrings[1]);
                    column.EmployeeTypeID = CurrentUserInfo.TypeID;
                    
                    if (column.ExecuteFlag == 1)
                    {
                        column.ParameterValue = i;
                        i++;
                    }
                    else
                    {
                        column.ParameterValue = 1;
                    }
                    notifyList.Add(column);
                }
                var pm = new PersonalManager();
                pm.AddOrderColumn(notifyList, CurrentUserInfo.TypeID);
                
                return CrmJson(true);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// A missing flag defaults to 0. columnRight is passed through as a string.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetOrderTopicList(string columnTypeID, string columnRight,string flag)
        {
            try
            {
                if (string.IsNullOrEmpty(flag))
                {
                    flag = "0";
                }
                var pm = new PersonalManager();
                return CrmJson(pm.GetOrderTopicList(columnTypeID, columnRight, CurrentUserInfo.TypeID, Convert.ToInt32(flag)));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// Updates widget show states from "Name:value" pairs. Every stored config item is checked
        /// against every pair, so a repeated name ends with its last value, and a name with no
        /// stored item is ignored. If a pair's name matches but the pair has no ':',
        /// IndexOutOfRangeException is thrown. The whole config object is then passed to
        /// SetWidgetStatus.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SetWidgetStatus(string status)
        {
            try
            {
                string[] stringArray = status.Split(',');//将status: "ScheduleWidgetShow:open,TaskWidgetShow:open,社交工具:open"装换为数组
                // Config is read through PersonalManager.GetUserConfig, not through the
                // UserHelper.CurrentUserConfigInfo that the widget lists read.
                UserConfigInfo userConfigInfo = PersonalManager.GetUserConfig(CurrentUserInfo.TypeID);//从数据库得到当前登录人的个人配置信息
                
                List<ConfigItemInfo> configItemInfoList = userConfigInfo.GetConfigItemList();//得到当前用户的配置列表
                Dictionary<string, ConfigItemInfo> configItemInfoDic = new Dictionary<string, ConfigItemInfo>();//从数据库中得到的当前登录人的个人配置信息转换成为字典类型
                string[] configItemString = new string[0];//定义数组执行分割传入过来的数据
                foreach (var configItemInfo in configItemInfoList)
                {
                    for (int i = 0; i < stringArray.Length; i++)
                    {
                        //遍历数组
                        configItemString = stringArray[i].Split(':');
                        if (configItemInfo.ParameterName == configItemString[0])
                        {
                            //判断是否是相同名称的变量
                            configItemInfo.Value = configItemString[1];
                            configItemInfo.Title = "PersonalPlatform";
                            configItemInfo.Description = "数据窗口显示状态";
                        }
                    }
                    // Dictionary.Add throws ArgumentException if two stored items share a
                    // ParameterName. That stops the action before the save, and the error is
                    // returned as JSON.
                    configItemInfoDic.Add(configItemInfo.ParameterName, configItemInfo);//向字典中添加元素
                }
                PersonalManager pm = new PersonalManager();
                pm.SetWidgetStatus(userConfigInfo);//将当前登录的配置信息保存到数据库（将个人配置信息更新一遍）
                
                return CrmJson(true);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        
        /// <summary>
        /// Sets a fixed group of nine show keys to "open", including NewTopicWidgetShow, which
        /// GetWidgetList does not offer. All other config items keep their values. The config is
        /// then saved the same way as in SetWidgetStatus.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SetWidgetOpen()
        {
            try
            {
                var widgetList = new List<string>
                                     {
                                         "ScheduleWidgetShow",
                                         "TaskWidgetShow",
                                         "ConcernWidgetShow",
                                         "InspectWidgetShow",
                                         "InspectedWidgetShow",
                                         "PostileWidgetShow",
                                         "BirthdayWidgetShow",
                                         "ToDoWidgetShow",
                                         "NewTopicWidgetShow",
                                     };

                UserConfigInfo userConfigInfo = PersonalManager.GetUserConfig(CurrentUserInfo.TypeID);

                List<ConfigItemInfo> configItemInfoList = userConfigInfo.GetConfigItemList();
                Dictionary<string, ConfigItemInfo> configItemInfoDic = new Dictionary<string, ConfigItemInfo>();

                foreach (var configItemInfo in configItemInfoList)
                {
                    if (widgetList.Contains(configItemInfo.ParameterName))
                    {
                        configItemInfo.Value = "open";
                        configItemInfo.Title = "PersonalPlatform";
                        configItemInfo.Description = "数据窗口显示状态";
                    }
                    // Follows the same duplicate-key rule as SetWidgetStatus: a repeated
                    // ParameterName throws before the save.
                    configItemInfoDic.Add(configItemInfo.ParameterName, configItemInfo);
                }
                PersonalManager pm = new PersonalManager();
                pm.SetWidgetStatus(userConfigInfo);
                return CrmJson(true);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// A null or empty ID returns false without calling the manager. true only means the call
        /// finished without throwing. SetTaskCompleted and CancelInspect follow the same pattern.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SetScheduleCompleted(string scheduleTypeID)
        {
            try
            {
                if (!string.IsNullOrEmpty(scheduleTypeID))
                {
                    var pm = new PersonalManager();
                    pm.SetScheduleCompleted(scheduleTypeID);
                    return CrmJson(true);
                }
                return CrmJson(false);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// Unlike the setters around it, this returns the manager's own result for a non-empty ID.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CheckNewTask(string taskTypeID)
        {
            try
            {
                if (!string.IsNullOrEmpty(taskTypeID))
                {
                    var pm = new PersonalManager();
                    return CrmJson(pm.CheckNewTask(taskTypeID));
                }
                return CrmJson(false);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult SetTaskCompleted(string taskTypeID)
        {
            try
            {
                if (!string.IsNullOrEmpty(taskTypeID))
                {
                    var pm = new PersonalManager();
                    pm.SetTaskCompleted(taskTypeID);
                    return CrmJson(true);
                }
                return CrmJson(false);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// Maps the client's object-type name to a CrmBizObjectType before cancelling the concern.
        /// An unmatched or null objectType keeps the initial ActBudget, the same result as "Fee".
        /// Some names differ from their enum members: "SalesTask" maps to SalesPlan and
        /// "SalesRegister" maps to SalesTask. An empty creatorTypeID returns false without a call.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CancelConcern(string objectType, string creatorTypeID)
        {
            try
            {
                if (!string.IsNullOrEmpty(creatorTypeID))
                {
                    var bizObjType = CrmBizObjectType.ActBudget;
                    switch (objectType)
                    {
                        case "Schedule":
                            bizObjType = CrmBizObjectType.Task_Visit_Schedule;
                            break;
                        case "MyTask":
                            bizObjType = CrmBizObjectType.Task_Self;
                            break;
                        case "Interunit":
                            bizObjType = CrmBizObjectType.InterUnit;
                            break;
                        case "Price":
                            bizObjType = CrmBizObjectType.ActQuote;
                            break;
                        case "Fee":
                            bizObjType = CrmBizObjectType.ActBudget;
                            break;
                        case "Activity":
                            bizObjType = CrmBizObjectType.Act;
                            break;
                        case "Contract":
                            bizObjType = CrmBizObjectType.Contract;
                            break;
                        case "Service":
                            bizObjType = CrmBizObjectType.ServiceSchedule;
                            break;
                        case "SalesTask":
                            bizObjType = CrmBizObjectType.SalesPlan;
                            break;
                        case "SalesRegister":
                            bizObjType = CrmBizObjectType.SalesTask;
                            break;
                        case "Linkman":
                            bizObjType = CrmBizObjectType.ICLink;
                            break;
                        case "Commodity":
                            bizObjType = CrmBizObjectType.Commodity;
                            break;
                        case "Bbs":
                            bizObjType = CrmBizObjectType.Bbs;
                            break;
                        case "Employee":
                            bizObjType = CrmBizObjectType.Employee;
                            break;
                    }
                    var pm = new PersonalManager();
                    pm.CancelConcern(bizObjType, creatorTypeID);
                    return CrmJson(true);
                }
                return CrmJson(false);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult CancelInspect(string typeID)
        {
            try
            {
                if (!string.IsNullOrEmpty(typeID))
                {
                    var pm = new PersonalManager();
                    pm.CancelInspect(typeID);
                    return CrmJson(true);
                }
                return CrmJson(false);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// This action has no CrmHandleError attribute, but its own catch still returns errors as
        /// JSON.
        /// </summary>
        [HttpPost]
        public ActionResult CheckTaskStatus()
        {
            try
            {
                var pm = new PersonalManager();
                return CrmJson(pm.GetTodayTask(CurrentUserInfo.TypeID));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// Blank paging values fall back to the WELCOME_PAGE_INDEX and WELCOME_PAGE_SIZE constants
        /// before the schedule query.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetTodayTaskList(string pageIndex, string pageSize)
        {
            try
            {
                if (string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = WELCOME_PAGE_INDEX;
                }
                if (string.IsNullOrEmpty(pageSize))
                {
                    pageSize = WELCOME_PAGE_SIZE;
                }
                var pm = new PersonalManager();
                var todayScheduleList = pm.GetTodaySchedulList(Convert.ToInt32(pageIndex));
                
                return CrmJson(todayScheduleList);
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// The index is passed before the size here, and the same defaults apply.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetTaskNotCompletedList(string pageIndex, string pageSize)
        {
            try
            {
                if (string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = WELCOME_PAGE_INDEX;
                }
                if (string.IsNullOrEmpty(pageSize))
                {
                    pageSize = WELCOME_PAGE_SIZE;
                }
                var pm = new PersonalManager();
                return CrmJson(pm.GetTaskNotCompletedList(CurrentUserInfo.TypeID, Convert.ToInt32(pageIndex), Convert.ToInt32(pageSize)));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// pageIndex has no default. Convert.ToInt32 returns 0 for null but throws FormatException
        /// for an empty or non-numeric string.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetConcernList(string pageIndex)
        {
            try
            {
                var pm = new PersonalManager();
                return CrmJson(pm.GetConcernList(CurrentUserInfo.TypeID, Convert.ToInt32(pageIndex)));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult GetInspectList()
        {
            try
            {
                var pm = new PersonalManager();
                return CrmJson(pm.GetInspectList(CurrentUserInfo.TypeID));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult GetInspectedList()
        {
            try
            {
                var pm = new PersonalManager();
                return CrmJson(pm.GetInspectedList(CurrentUserInfo.TypeID));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }

        /// <summary>
        /// Missing values default to a postDate of 3, a postileType of "All", and paging from the
        /// WELCOME constants. The manager receives the type as a string, then postDate, then
        /// pageIndex in the fourth position, the position where the welcome partial passes
        /// FriendDays.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetPostileList(string pageIndex, string pageSize, string postDate, string postileType)
        {
            try
            {
                if (string.IsNullOrEmpty(postDate))
                {
                    postDate = "3";
                }
                if (string.IsNullOrEmpty(postileType))
                {
                    postileType = "All";
                }
                if (string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = WELCOME_PAGE_INDEX;
                }
                if (string.IsNullOrEmpty(pageSize))
                {
                    pageSize = WELCOME_PAGE_SIZE;
                }
                var pm = new PersonalManager();
                return CrmJson(pm.GetPostileList(CurrentUserInfo.TypeID, postileType, Convert.ToInt32(postDate), Convert.ToInt32(pageIndex)));
            }
            catch (Exception error)
            {
                return CrmJson(error);
            }
        }
        
    }
}
