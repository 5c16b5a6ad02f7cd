/*
 * Helpers for the mobile business layer: unwrapping JSON commands, building and checking
 * FetchResult objects, and two loaders that assemble view objects from the database and other
 * managers. GetFlowObj runs a stored procedure for a pending check or sign item, picks one
 * returned row, and for some object types fills checker and signer lists before attaching annexes
 * and a numeric object type. GetGoalObj first loads a goal record, either by its TypeID or by
 * creator, frequency and date. It then gathers the user's work items and in-progress event tasks
 * for the matching period. Finally it either enriches the loaded goal with comments, work counts,
 * weekly items and annexes, or returns an empty placeholder, and settles sales-task visibility
 * last from the task scheme and module view rights.
 */
using ZalvoLio.Business.MyTask;
using ZalvoLio.Business.UserHome;
using ZalvoLio.Common;
using ZalvoLio.Frame.Const;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Comment;
using CommentQueryFilter = ZalvoLio.Comment.CommentQueryFilter;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.UserLoginProcess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// The class is static so that ToEntity and isNotNullOrEmpty can be called as extension methods
    /// on string and FetchResult.
    /// </summary>
    internal static class Tool
    {
        public static T ToEntity<T>(this string cmdJson)
        {
            // The JSON must have the CmdLight<T> wrapper shape, and only its first entity is
            // returned. An empty Entities list yields default(T), which is null for reference
            // types.
            return JsonConvert.DeserializeObject<CmdLight<T>>(cmdJson).Entities.FirstOrDefault();
        }

        public static bool isNotNullOrEmpty(this FetchResult result)
        {
            // This is true only when the result exists, has an entity list, and that list holds at
            // least one item, so callers can index Entities[0] after this check.
            return result != null && result.Entities != null && result.Entities.Count > 0;
        }

        public static FetchResult createResult(bool isSuccess, List<object> entities, List<OutParam> outParams = null, string msg = null)
        {
            // Null entities or outParams and a null or empty msg leave the matching properties at
            // whatever FetchResult's constructor sets, rather than overwriting them with null.
            FetchResult result = new FetchResult();
            result.IsSuccess = isSuccess;
            if (entities != null)
            {
                result.Entities = entities;
            }
            if (outParams != null)
            {
                result.OutParams = outParams;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                result.Msg = msg;
            }

            return result;
        }

        public static FetchResult createResult(bool isSuccess, string msg = null)
        {
            // This overload is for outcomes that carry no data: it sets only the success flag and,
            // when non-empty, the message.
            FetchResult result = new FetchResult();
            result.IsSuccess = isSuccess;
            if (!string.IsNullOrEmpty(msg))
            {
                result.Msg = msg;
            }

            return result;
        }

        /// <summary>
        /// 获取审合 对象信息
        /// </summary>
        public static ZalvoLio.Mobile.Model.ToDoInfo GetFlowObj(ZalvoLio.Model.LoginUserInfo currentUser, string objectType, string typeId)
        {
            ToDoInfo resultObj = null;
            // objectType arrives as the numeric string of a CrmBizObjectType. It is converted to
            // an int, cast to the enum, and then mapped to the database string the procedure
            // expects, so a non-numeric value makes Convert.ToInt32 throw FormatException before
            // any query runs.
            var command = CmdHelper.CommandProc<ToDoInfo>();
            command.Text = "spCRM_M_MessageToCheckOrSign";
            command.Parameters = new List<DbParam>
            {
                CmdHelper.CreateParam("@chvEmplyee", currentUser.TypeID),
                CmdHelper.CreateParam("@coObject", CrmBizObjectTypeDBMap.ToDBString((CrmBizObjectType)Convert.ToInt32(objectType))),
                CmdHelper.CreateParam("@typeId", typeId),
                CmdHelper.CreateParam("@IsEssenceCRM", ModuleValidateManager.Instance.IsEssenceCRM)
            };
            var data = DbContext.Execute(command);
            // When the procedure returns no rows, resultObj stays null and the method returns null
            // without touching annexes or object type.
            if (data != null && data.Entities.Count > 0)
            {
                // With exactly two rows, the row whose StatusType equals the literal compared
                // below wins. If the first row does not match, the second is taken without being
                // checked. Any other row count uses the first row.
                if (data.Entities.Count == 2)
                {
                    if (((ToDoInfo)data.Entities[0]).StatusType == "审")
                    {
                        resultObj = (ToDoInfo)data.Entities[0];
                    }
                    else
                    {
                        resultObj = (ToDoInfo)data.Entities[1];
                    }
                }
                else
                {
                    resultObj = (ToDoInfo)data.Entities[0];
                }

                // Everything after this point is keyed on the object type stored in the chosen
                // row's ObjectName, not on the objectType argument, so the two can differ.
                CrmBizObjectType crmBizObjectType = CrmBizObjectTypeDBMap.FromDBString(resultObj.ObjectName);
                switch (crmBizObjectType)
                {
                    case CrmBizObjectType.Employee:
                    case CrmBizObjectType.Task:
                    case CrmBizObjectType.TaskPlan:
                    case CrmBizObjectType.None:
                    case CrmBizObjectType.TaskSummary:
                    case CrmBizObjectType.Group:
                    case CrmBizObjectType.MyTask:
                    case CrmBizObjectType.HiddenDanger:
                        // Checker and signer lists are built only for the object types listed
                        // above, and only when the row has no FlowID. Every other type, or a
                        // non-zero FlowID, leaves EmployeeList and SignerList as the procedure
                        // returned them.
                        if (resultObj.FlowID == 0)
                        {
                            int checkId = 0;
                            int signId = 0;
                            FlowCoEmployeeManager flowCoEmployeeManager = new FlowCoEmployeeManager(crmBizObjectType, currentUser);
                            // checkId and signId are filled by the call but only the returned list
                            // is used. Each entry lands in EmployeeList if it is of Check type, in
                            // SignerList if it is of Sign type, and is dropped otherwise.
                            List<FlowCoEmployeeInfo> userList = flowCoEmployeeManager.GetCoCheckAndSignInfoForEmployee(resultObj.TypeID, currentUser.TypeID, out checkId, out signId);
                            // Both lists are created before the loop, so even when the manager
                            // returns null or an empty list the caller gets two empty lists rather
                            // than null.
                            resultObj.EmployeeList = new List<LightEmployeeInfo>();
                            resultObj.SignerList = new List<LightEmployeeInfo>();
                            if (userList != null && userList.Count > 0)
                            {
                                for (int j = 0; j < userList.Count; j++)
                                {
                                    if (userList[j].FlowCoEmployeeType == FlowCoEmployeeType.Check)
                                    {
                                        resultObj.EmployeeList.Add(new LightEmployeeInfo()
                                        {
                                            TypeId = userList[j].EmployeeTypeID,
                                            Name = userList[j].EmployeeName
                                        });

                                    }
                                    else if (userList[j].FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                                    {
                                        resultObj.SignerList.Add(new LightEmployeeInfo()
                                        {
                                            TypeId = userList[j].EmployeeTypeID,
                                            Name = userList[j].EmployeeName
                                        });
                                    }
                                }
                            }
                        }

                        break;
                }

                // Annexes are looked up for every object type, using the chosen row's TypeID.
                resultObj.Annexs = UtilityManager.GetAnnexList(currentUser, crmBizObjectType, resultObj.TypeID);
                resultObj.ObjectType = (int)crmBizObjectType;
                // By default ObjectType is the enum's integer value. It is replaced by the fixed
                // code 17 for ContractOrder, and for Task or None only when the row carries a
                // FlowID greater than zero. For example, a Task row with FlowID 5 reports 17,
                // while the same row with FlowID 0 reports (int)CrmBizObjectType.Task.
                if (crmBizObjectType == CrmBizObjectType.ContractOrder || (crmBizObjectType == CrmBizObjectType.Task && resultObj.FlowID > 0) || (crmBizObjectType == CrmBizObjectType.None && resultObj.FlowID > 0))
                {
                    resultObj.ObjectType = 17;
                }
            }

            return resultObj;
        }

        /// <summary>
        /// 获取目标内容对象
        /// </summary>
        public static GoalContentInfo GetGoalObj(ZalvoLio.Model.LoginUserInfo currentUserInfo, string userTypeId, string beginDate, string endDate, string viewRangeType, string taskType, string typeId)
        {

            GoalContentInfo resultObj = null;
            FetchResult data = null;
            // Both bounds start as the current time and are replaced by parsed dates only when no
            // typeId is given. When typeId is present they are later recomputed from the loaded
            // record's Flag and TargetDate.
            DateTime dtDateBegin = DateTime.Now;
            DateTime dtDateEnd = DateTime.Now;
            RightManager rightManager = new RightManager(currentUserInfo);
            if (string.IsNullOrWhiteSpace(typeId))
            {
                // This is a precondition of the date-based lookup: with a blank typeId, beginDate
                // and endDate must both parse as dates, or DateTime.Parse throws here.
                dtDateBegin = DateTime.Parse(beginDate).ToMorning();
                dtDateEnd = DateTime.Parse(endDate).ToLateNight();
            }

            // A typeId takes precedence over every date and frequency argument. The record is
            // fetched directly, whatever its frequency.
            if (!string.IsNullOrWhiteSpace(typeId))
            {
                var command = CmdHelper.CommandText<GoalContentInfo>();
                command.Parameters = new List<DbParam>
                {
                    CmdHelper.CreateParam("@typeId",typeId)
                };
                // This lookup selects every column of the goal row plus creator, editor,
                // department, style and parent-task names. The LEFT JOINs keep the row even when a
                // referenced employee, department, style or parent is missing.
                command.Text = @"SELECT  a.* ,
								c.Name AS CreatorName ,
								c.TypeID AS CreatorTypeID ,
								a.EditorTypeId ,
								ed.Name AS EditorName ,
								ISNULL(e.Subject, '') AS ParentTaskName ,
								dpt.Name AS DepartmentName ,
								ms.Name AS StyleName 
						FROM    CRM_MyTask AS a
								LEFT JOIN dbo.CRM_Department AS dpt ON a.Department = dpt.TypeID
								LEFT JOIN dbo.CRM_MyTaskStyle AS ms ON a.Style = ms.ID
								LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID = c.TypeID
								LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID = ed.TypeID
								LEFT JOIN CRM_MyTask AS e ON a.parTypeID = e.TypeID
						WHERE   a.TypeID = @typeId";
                data = DbContext.Execute(command);
            }
            else
            {
                // taskType is compared as the decimal string of the TaskType value. Only Day,
                // WeeklyTask and Month have a creator-and-date query. Any other value, including
                // Quarter, Year and Normal, leaves data null, and the method later falls through
                // to the empty placeholder.
                if (((int)TaskType.Day).ToString().Equals(taskType))
                {
                    var command = CmdHelper.CommandText<GoalContentInfo>();
                    command.Parameters = new List<DbParam>
                    {
                        CmdHelper.CreateParam("@Flag",TaskType.Day),
                        CmdHelper.CreateParam("@Year",dtDateBegin),
                        CmdHelper.CreateParam("@CreatorTypeID",userTypeId)
                    };
                    // The Day query truncates TargetDate to its yyyy-mm-dd part (style 120) and
                    // compares it with the morning of beginDate, so any target time on that day
                    // matches. Rows are ordered newest first, and only the first row is used
                    // later.
                    command.Text = @"SELECT a.ID,
								a.TypeID ,
								a.Subject ,
								a.ExcutorTypeID ,
								a.CreatorTypeID ,
								a.CreateDate ,
								a.ModifyDate ,
								a.Status ,
								a.Contentlen ,
								a.Content ,
								a.Department ,
								a.Style ,
								a.IsTop ,
								a.Flag ,
								a.parTypeID ,
								a.Viewpeople ,
								a.ViewTime ,
								a.TargetDate ,
								a.ContentForm,
								a.TaskSetSchemeID,
								b.Name AS ExcutorName,
								c.Name AS CreatorName,
								isnull(d.Name,'') as CheckName,
								ISNULL(e.Subject,'') AS ParentTaskName,
								a.CheckStatus
								FROM CRM_MyTask AS a 

								LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
								LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
								LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
								LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  

								WHERE cast(Convert(varchar(10),a.TargetDate,120) as datetime)=@Year
								and a.Flag = @Flag and 
								a.CreatorTypeID=@CreatorTypeID 
								order by a.CreateDate desc";
                    data = DbContext.Execute(command);
                }
                else if (((int)TaskType.WeeklyTask).ToString().Equals(taskType))
                {
                    var command = CmdHelper.CommandText<GoalContentInfo>();
                    command.Parameters = new List<DbParam>
                    {
                        CmdHelper.CreateParam("@Flag",TaskType.WeeklyTask),
                        CmdHelper.CreateParam("@Year",dtDateEnd),
                        CmdHelper.CreateParam("@PreviousTargetDate",dtDateBegin),
                        CmdHelper.CreateParam("@CreatorTypeID",userTypeId)
                    };
                    // The weekly query is keyed on the end of the range. It matches rows whose
                    // TargetDate falls in the same year and the same DATEPART week number as
                    // endDate, and SQL Server's week numbering follows the session's DATEFIRST
                    // setting.
                    command.Text = @"SELECT a.ID,
								a.TypeID ,
								a.Subject ,
								a.ExcutorTypeID ,
								a.CreatorTypeID ,
								a.CreateDate ,
								a.ModifyDate ,
								a.Status ,
								a.Contentlen ,
								a.Content ,
								a.Department ,
								a.Style ,
								a.IsTop ,
								a.Flag ,
								a.parTypeID ,
								a.Viewpeople ,
								a.ViewTime ,
								a.TargetDate ,
								a.ContentForm,
								a.TaskSetSchemeID,
								b.Name AS ExcutorName,
								c.Name AS CreatorName,
								isnull(d.Name,'') as CheckName,
								ISNULL(e.Subject,'') AS ParentTaskName,
								a.CheckStatus
								FROM CRM_MyTask AS a 
								LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
								LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
								LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
								LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  
								WHERE DATEPART(year,a.TargetDate) = DATEPART(year,@Year) 
								and DATEPART(week,a.TargetDate) = DATEPART(week,@Year)
								and a.Flag = @Flag and a.CreatorTypeID=@CreatorTypeID 
								order by a.CreateDate desc";
                    data = DbContext.Execute(command);
                }
                else if (((int)TaskType.Month).ToString().Equals(taskType))
                {
                    var command = CmdHelper.CommandText<GoalContentInfo>();
                    command.Parameters = new List<DbParam>
                    {
                        CmdHelper.CreateParam("@Flag",TaskType.Month),
                        CmdHelper.CreateParam("@Year",dtDateBegin),
                        CmdHelper.CreateParam("@CreatorTypeID",userTypeId)
                    };
                    // The monthly query matches on the year and month of beginDate only, so any
                    // beginDate inside a month selects that month's goals.
                    command.Text = @"SELECT a.ID,
								a.TypeID ,
								a.Subject ,
								a.ExcutorTypeID ,
								a.CreatorTypeID ,
								a.CreateDate ,
								a.ModifyDate ,
								a.Status ,
								a.Contentlen ,
								a.Content ,
								a.Department ,
								a.Style ,
								a.IsTop ,
								a.Flag ,
								a.parTypeID ,
								a.Viewpeople ,
								a.ViewTime ,
								a.TargetDate ,
								a.ContentForm,
								a.TaskSetSchemeID,
								b.Name AS ExcutorName,
								c.Name AS CreatorName,
								isnull(d.Name,'') as CheckName,
								ISNULL(e.Subject,'') AS ParentTaskName,
								a.CheckStatus
								FROM CRM_MyTask AS a 
								LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
								LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
								LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
								LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  
								WHERE DATEPART(year,a.TargetDate) = DATEPART(year,@Year) 
								AND DATEPART(MONTH,a.TargetDate) = DATEPART(month,@Year) 
								and a.Flag = @Flag and 
								a.CreatorTypeID=@CreatorTypeID 
								order by a.CreateDate desc";
                    data = DbContext.Execute(command);
                }
            }

            // These three values are filled only when taskType is given. Otherwise they stay true
            // and two empty lists, which both the found and placeholder branches still copy onto
            // the result.
            bool enableEventTaskTitle = true;
            List<MyTaskWorkInfo> listTask = new List<MyTaskWorkInfo>();
            List<MyTaskEventInfo> listEvent = new List<MyTaskEventInfo>();
            if (!string.IsNullOrWhiteSpace(taskType))
            {
                string typeObject = "";
                bool isShowCompletedWork = true;
                ScheduleViewRangeType scheduleType = ScheduleViewRangeType.all;
                // When users view their own goal, the object types, completed-work flag and
                // schedule range come from their MyWorkWidget layout settings, and the range falls
                // back to self when unset. Viewing another user's goal builds the type list from
                // licensed modules instead, shows completed work, and uses the full range.
                if (currentUserInfo.TypeID == userTypeId)
                {
                    ZalvoLio.Model.UserWidgetLayoutConfig config = new UserWidgetLayoutConfigManager(currentUserInfo).GetList(userTypeId).Find(witem => witem.Widget == Widget.MyWorkWidget);
                    typeObject = config.IncludeObjectType;
                    isShowCompletedWork = config.ShowCompletedWork;
                    scheduleType = config.ScheduleRange ?? ScheduleViewRangeType.self;
                    // The event-task title is enabled only when the comma-separated
                    // IncludeObjectType list contains the Cases enum name as an exact entry.
                    if (config.IncludeObjectType.Split(new char[] { ',' }).Count(item => item == CrmBizObjectType.Cases.ToString()) > 0)
                    {
                        enableEventTaskTitle = true;
                    }
                    else
                    {
                        enableEventTaskTitle = false;
                    }
                }
                else
                {
                    ModuleValidateManager moduleValidateManager = ModuleValidateManager.Instance;
                    HashSet<SoftWareMoudle> hashSoftWareResult = moduleValidateManager.ModulesOfHasRight(currentUserInfo.TypeID);
                    List<string> listObjType = new List<string>();
                    if (hashSoftWareResult.Contains(SoftWareMoudle.Customer))
                    {
                        listObjType.Add(CrmBizObjectType.Customer.ToString());
                    }

                    // In this branch enableEventTaskTitle is only ever set to true, so it keeps
                    // its initial true whatever modules the viewer holds. Cases, contracts, BBS,
                    // IM and OA types are added only outside the IsEssenceCRM edition.
                    if (hashSoftWareResult.Contains(SoftWareMoudle.Case) && !moduleValidateManager.IsEssenceCRM)
                    {
                        enableEventTaskTitle = true;
                        listObjType.Add(CrmBizObjectType.Cases.ToString());
                    }

                    if (hashSoftWareResult.Contains(SoftWareMoudle.Product))
                    {
                        listObjType.Add(CrmBizObjectType.Sku.ToString());
                        listObjType.Add(CrmBizObjectType.SP.ToString());
                    }

                    if (!moduleValidateManager.IsEssenceCRM && hashSoftWareResult.Contains(SoftWareMoudle.Contract))
                    {
                        listObjType.Add(CrmBizObjectType.ContractOrder.ToString());
                    }

                    if (!moduleValidateManager.IsEssenceCRM && hashSoftWareResult.Contains(SoftWareMoudle.BBS))
                    {
                        listObjType.Add(CrmBizObjectType.BbsPost.ToString());
                    }

                    if (!moduleValidateManager.IsEssenceCRM && hashSoftWareResult.Contains(SoftWareMoudle.IM))
                    {
                        listObjType.Add(CrmBizObjectType.Group.ToString());
                    }

                    if (!moduleValidateManager.IsEssenceCRM && hashSoftWareResult.Contains(SoftWareMoudle.OA))
                    {
                        listObjType.Add(CrmBizObjectType.OfficalDocument.ToString());
                        listObjType.Add(CrmBizObjectType.Oadaybook.ToString());
                    }

                    typeObject = string.Join(",", listObjType);
                    isShowCompletedWork = true;
                    scheduleType = ScheduleViewRangeType.all;
                }

                // The work window is anchored on beginDate, or on today when it is blank. It is
                // replaced by the loaded goal's TargetDate whenever a goal was found and its
                // CheckStatus is not "Veto History", the same test that later decides whether the
                // goal is returned.
                DateTime? targetDate = !string.IsNullOrWhiteSpace(beginDate) ? Convert.ToDateTime(beginDate) : DateTime.Today;
                if (data != null && data.Entities.Count > 0 && ((GoalContentInfo)data.Entities[0]).CheckStatus != "Veto History")
                {
                    targetDate = Convert.ToDateTime(((GoalContentInfo)data.Entities[0]).TargetDate);
                }

                PersonalManager personalManager = new PersonalManager(currentUserInfo);
                DateTime tempBeginReqDate = targetDate.Value.ToMorning();
                DateTime tempEndReqDate = targetDate.Value.ToLateNight();
                // taskType must be numeric here. Day and any unlisted frequency keep the
                // single-day window set just above.
                TaskType viewType = (TaskType)Convert.ToInt32(taskType);
                if (viewType == TaskType.WeeklyTask)
                {
                    // Weekly and period views snap the anchor to the period start through
                    // TaskDateTranslate, then extend to the last day. For example, a monthly start
                    // on the 1st of a 30-day month plus one month minus one day ends late on the
                    // 30th, and a weekly start ends six days later.
                    tempBeginReqDate = MyTaskManager.TaskDateTranslate(TaskType.WeeklyTask, targetDate.Value).ToMorning();
                    tempEndReqDate = tempBeginReqDate.AddDays(6).ToLateNight();
                }
                else if (viewType == TaskType.Month)
                {
                    //当频率为月,时间切换到对应月份并以这个为开始时间
                    tempBeginReqDate = MyTaskManager.TaskDateTranslate(TaskType.Month, targetDate.Value).ToMorning();
                    tempEndReqDate = tempBeginReqDate.AddMonths(1).AddDays(-1).ToLateNight();
                }
                else if (viewType == TaskType.Quarter)
                {
                    //当频率为季度,时间切换到对应月份并以这个为开始时间
                    tempBeginReqDate = MyTaskManager.TaskDateTranslate(TaskType.Quarter, targetDate.Value).ToMorning();
                    tempEndReqDate = tempBeginReqDate.AddMonths(3).AddDays(-1).ToLateNight();
                }
                else if (viewType == TaskType.Year)
                {
                    tempBeginReqDate = MyTaskManager.TaskDateTranslate(TaskType.Year, targetDate.Value).ToMorning();
                    tempEndReqDate = tempBeginReqDate.AddYears(1).AddDays(-1).ToLateNight();
                }

                DateTime? overDueDate = null;

                // The month and week bounds are always derived from the window start, whatever
                // viewType is, so the work query receives both calendar spans alongside the main
                // range.
                MyWorkFilter filter = new MyWorkFilter
                {
                    BeginDate = tempBeginReqDate,
                    EndDate = tempEndReqDate,
                    ObjectType = typeObject,
                    PageIndex = -1,
                    PageSize = 0,
                    ViewType = viewType,
                    MonthBeginDate = MyTaskManager.TaskDateTranslate(TaskType.Month, tempBeginReqDate).ToMorning(),
                    MonthEndDate = MyTaskManager.TaskDateTranslate(TaskType.Month, tempBeginReqDate).AddMonths(1).AddDays(-1).ToLateNight(),
                    WeekBeginDate = MyTaskManager.TaskDateTranslate(TaskType.WeeklyTask, tempBeginReqDate).ToMorning(),
                    WeekEndDate = MyTaskManager.TaskDateTranslate(TaskType.WeeklyTask, tempBeginReqDate).AddDays(6).ToLateNight(),
                    EmployeeTypeID = userTypeId,
                    ShowCompletedWork = isShowCompletedWork,
                    Range = scheduleType,
                    OverdueDate = overDueDate,
                };

                MyWorkDetailInfo workList = personalManager.GetMyWork(filter);
                if (workList != null && workList.MyWorkList != null && workList.MyWorkList.List.Count > 0)
                {
                    foreach (var item in workList.MyWorkList.List)
                    {
                        // For Sku items the identifier passed on is ExtendField rather than
                        // TypeID. Nullable dates, delegation type, coordinates and state are
                        // flattened to empty strings or zero so the mobile model carries no nulls.
                        listTask.Add(new MyTaskWorkInfo()
                        {
                            TypeID = item.ObjectType == CrmBizObjectType.Sku ? item.ExtendField : item.TypeID,
                            Subject = item.Subject,
                            ObjectType = (int)item.ObjectType,
                            ObjectTypeName = item.ObjectTypeName,
                            BeginDate = item.BeginDate == null ? "" : item.BeginDate.Value.ToString("yyyy-MM-dd"),
                            EndDate = item.EndDate == null ? "" : item.EndDate.Value.ToString("yyyy-MM-dd"),
                            CreatorTypeID = item.CreatorTypeID,
                            CreatorName = item.CreatorName,
                            DelegationType = item.DelegationType == null ? 0 : (int)(item.DelegationType.Value),
                            ExtendField = item.ExtendField,
                            IsOpen = item.IsOpen == true,
                            Color = item.Color,
                            IsRoutineWork = item.IsRoutineWork == true,
                            Longitude = item.Longitude == null ? 0 : item.Longitude.Value,
                            Latitude = item.Latitude == null ? 0 : item.Latitude.Value,
                            AdressName = item.AdressName,
                            ScheduleLevelName = item.ScheduleLevelName,
                            State = item.State == null ? 0 : item.State.Value

                        });
                    }
                }

                var eventMgr = new MyTaskManager(currentUserInfo);
                // Event tasks are not limited to the work window. The list holds every in-progress
                // Normal-style task created by userTypeId, sorted newest first, requested as page
                // 1 with a very large page size.
                var eventPagerResult = eventMgr.GetMyTaskList(new MyTaskFilter
                {
                    ReportType = 1,
                    Status = TaskCompleteStateType.Doing,
                    ClassID = -1,
                    TaskStyle = (int)TaskType.Normal,
                    CreatorTypeIds = userTypeId,
                    IsSpecial = true
                }, 1, 10000000, " a.CreateDate DESC ");
                if (eventPagerResult != null && eventPagerResult.List != null && eventPagerResult.List.Count > 0)
                {
                    foreach (var item in eventPagerResult.List)
                    {
                        listEvent.Add(new MyTaskEventInfo()
                        {
                            TypeID = item.TypeID,
                            Subject = item.Subject,
                            CreatorTypeID = item.CreatorTypeID,
                            CreatorName = item.CreatorName,
                            ExcutorTypeID = item.ExcutorTypeID,
                            ExcutorName = item.ExcutorName,
                            DelegationType = item.DelegationType == null ? 0 : (int)(item.DelegationType.Value)
                        });
                    }
                }
            }

            // A goal whose CheckStatus is "Veto History" is treated as not found and takes the
            // placeholder branch.
            if (data != null && data.Entities.Count > 0 && ((GoalContentInfo)data.Entities[0]).CheckStatus != "Veto History")
            {
                resultObj = (GoalContentInfo)data.Entities[0];
                int opRight;
                string creatorTypeId;
                // A loaded goal with a TypeId goes through the single-record receive-rights check
                // for MyTask. Without a TypeId the empty-task rights check between viewer and
                // owner is used instead.
                if (!string.IsNullOrWhiteSpace(resultObj.TypeId))
                {
                    rightManager.GetSingleRecordRight(CrmBizObjectType.MyTask, RightModuleOpType.Receive, RightModuleViewType.MyFollowerTask,
                        resultObj.TypeId, out opRight, out creatorTypeId);
                }
                else
                {
                    rightManager.CheckEmptyTaskRight(currentUserInfo.TypeID, userTypeId);
                }

                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    // When the goal was loaded by typeId, the comment-work range is rebuilt from
                    // its frequency and TargetDate. For example, a Quarter goal starting on the
                    // 1st of a month runs to the day before the same date three months later. A
                    // Flag outside these cases leaves both bounds at the current time.
                    switch (resultObj.Flag)
                    {
                        case (int)TaskType.Day:
                            dtDateBegin = Convert.ToDateTime(resultObj.TargetDate).ToMorning();
                            dtDateEnd = dtDateBegin.ToLateNight();
                            break;
                        case (int)TaskType.WeeklyTask:
                            dtDateBegin = Convert.ToDateTime(resultObj.TargetDate).ToMorning();
                            dtDateEnd = dtDateBegin.AddDays(6).ToLateNight();
                            break;
                        case (int)TaskType.Month:
                            dtDateBegin = Convert.ToDateTime(resultObj.TargetDate).ToMorning();
                            dtDateEnd = dtDateBegin.AddMonths(1).AddDays(-1).ToLateNight();
                            break;
                        case (int)TaskType.Quarter:
                            dtDateBegin = Convert.ToDateTime(resultObj.TargetDate).ToMorning();
                            dtDateEnd = dtDateBegin.AddMonths(3).AddDays(-1).ToLateNight();
                            break;
                        case (int)TaskType.Year:
                            dtDateBegin = Convert.ToDateTime(resultObj.TargetDate).ToMorning();
                            dtDateEnd = dtDateBegin.AddYears(1).AddDays(-1).ToLateNight();
                            break;
                        case (int)TaskType.Normal:
                            dtDateBegin = DateTime.Parse(resultObj.TargetDate).ToMorning();
                            dtDateEnd = DateTime.Parse(resultObj.TargetDate).ToLateNight();
                            break;
                    }

                    if (string.IsNullOrWhiteSpace(viewRangeType))
                    {
                        viewRangeType = "0";
                    }

                    // With a typeId and no userTypeId, the goal's creator becomes the subject for
                    // the work-detail query and the scheme lookup below.
                    if (string.IsNullOrWhiteSpace(userTypeId))
                    {
                        userTypeId = resultObj.CreatorTypeID;
                    }
                }

                //获取总结对象
                int summeryID = new MyTaskSummaryManager(currentUserInfo).GetMyTaskSummary(resultObj.TypeId)?.ID ?? 0;
                //重新赋值总结ID
                resultObj.SummeryId = summeryID;

                //获取目标反馈对象
                List<CommentInfo> listGoalContent = new List<CommentInfo>();
                CommentQueryFilter goalContentFilter = new CommentQueryFilter
                {
                    ObjectType = CrmBizObjectType.MyTask,
                    ObjectTypeID = resultObj.TypeId,
                    WFNodeId = 0,
                    PageIndex = 1,
                    PageSize = 100000
                };
                listGoalContent = CommentManager.Instance.GetList(goalContentFilter).List;
                resultObj.GoalContentList = listGoalContent;

                MyTaskManager taskMgr = new MyTaskManager(currentUserInfo);
                // Each returned row must carry ObjectType and objCount columns. The "tel" type
                // gets a fixed display name, and every other type is mapped through
                // CrmBizObjectTypeDBMap for its display name.
                DataTable dtReturn = taskMgr.SelectEmployeeWorkDeatilComment(userTypeId, dtDateBegin, dtDateEnd);

                List<WorkInfo> listWork = new List<WorkInfo>();
                foreach (DataRow dr in dtReturn.Rows)
                {
                    string objectType = dr["ObjectType"].ToString();
                    string objectTypeName = objectType == "tel" ? "接听电话" : CrmBizObjectTypeDBMap.ToDisplayName(CrmBizObjectTypeDBMap.FromDBString(objectType));
                    listWork.Add(new WorkInfo()
                    {
                        ObjectType = objectType,
                        ObjectTypeName = objectTypeName,
                        ObjCount = Convert.ToInt32(dr["objCount"])
                    });
                }

                resultObj.GoalWorkList = listWork;

                List<CommentInfo> listSummary = new List<CommentInfo>();
                string summaryId = summeryID.ToString();
                CommentQueryFilter summeryFilter = new CommentQueryFilter
                {
                    ObjectType = CrmBizObjectType.MyTaskSummary,
                    ObjectTypeID = summaryId,
                    WFNodeId = 0,
                    PageIndex = 1,
                    PageSize = 10000000
                };
                listSummary = CommentManager.Instance.GetList(summeryFilter).List;
                resultObj.GoalSummaryList = listSummary;

                // Only weekly goals carry per-day items. WeekDay is read through .Value, so every
                // item returned for a weekly goal must have it set.
                if (resultObj.Flag == (int)TaskType.WeeklyTask)
                {
                    List<ZalvoLio.Model.MyTaskItemInfo> list = taskMgr.GetMyTaskItemList(resultObj.TypeId);
                    if (list != null)
                    {
                        resultObj.MyTaskItemList = new List<Mobile.Model.MyTaskItemInfo>();
                        list.ForEach(item =>
                        {
                            resultObj.MyTaskItemList.Add(new Mobile.Model.MyTaskItemInfo()
                            {
                                CoInterunitList = item.InterunitList,
                                ScheduleBeginDate = item.BeginDate.ToShortDateString(),
                                ScheduleEndDate = item.EndDate.ToShortDateString(),
                                ScheduleContent = item.Content,
                                WeekDay = item.WeekDay.Value,
                                ReceiverList = item.ReceiverList,
                                ScheduleTypeID = item.ScheduleTypeID
                            });
                        });
                    }
                }

                resultObj.Annexs = UtilityManager.GetAnnexList(currentUserInfo, CrmBizObjectType.MyTask, resultObj.TypeId);

                // The goal is marked read only when someone other than its creator opens it.
                if (currentUserInfo.TypeID != resultObj.CreatorTypeID)
                {
                    taskMgr.SetRead(resultObj.TypeId);
                }

                resultObj.TaskWorkList = listTask;
                resultObj.EventWorkList = listEvent;
                resultObj.EnableEventTaskTitle = enableEventTaskTitle;
            }
            else
            {
                // The placeholder still goes through the empty-task rights check. It carries the
                // owner's task scheme ID (0 when the owner has none), the work and event lists
                // gathered above, and empty schedule and work-count lists.
                rightManager.CheckEmptyTaskRight(currentUserInfo.TypeID, userTypeId);
                TaskSetSchemeInfo scheme = new TaskSetSchemeManager(currentUserInfo).GetTaskSetSchemeInfo(userTypeId);
                GoalContentInfo go = new GoalContentInfo()
                {
                    GoalScheduleList = new List<TaskScheduleInfo>(),
                    TaskSetSchemeId = (scheme != null ? scheme.ID.Value : 0),
                    TaskWorkList = listTask,
                    EventWorkList = listEvent,
                    GoalWorkList = new List<WorkInfo>(),
                    EnableEventTaskTitle = enableEventTaskTitle
                };
                resultObj = go;
            }

            bool enableSaleTask = false;
            var moduleViewRights = rightManager.GetAllModuleViewRights2();
            TaskSetSchemeManager schemeManager = new TaskSetSchemeManager(currentUserInfo);
            // A placeholder has no TypeId, so its scheme is looked up by owner. A loaded goal uses
            // its own TaskSetSchemeId, and 0 means no scheme, which leaves sales tasks disabled.
            TaskSetSchemeInfo taskSetScheme = string.IsNullOrWhiteSpace(resultObj.TypeId)
                ? schemeManager.GetTaskSetSchemeInfo(userTypeId) : (resultObj.TaskSetSchemeId == 0 ? null : schemeManager.GetTaskSetSchemeInfo(resultObj.TaskSetSchemeId));
            if (taskSetScheme != null)
            {
                enableSaleTask = (taskSetScheme.MonthSalesTarget.HasValue ? taskSetScheme.MonthSalesTarget.Value : false);
            }

            // Sales tasks show only when the scheme enables monthly sales targets and the viewer
            // is an admin or holds a SalesTaskView entry whose value is true. A missing entry
            // counts as no right.
            resultObj.EnableSaleTask = enableSaleTask &&
                (currentUserInfo.IsAdmin || (moduleViewRights.ContainsKey(RightModuleViewType.SalesTaskView.ToString()) && (bool)moduleViewRights[RightModuleViewType.SalesTaskView.ToString()]));

            return resultObj;
        }

        /// <summary>
        /// These are static readonly fields rather than const, so callers in other assemblies read
        /// the current value at run time instead of embedding a copy.
        /// </summary>
        public static readonly string PARAM_NAME_TOTAL_COUNT = "@TotalCount";

        public static readonly string MESSAGE_OFFLINE = "当前用户已掉线。";

        public static readonly string STR_keyWords = "keyWords";
        public static readonly string STR_0 = "0";
        public static readonly string STR_10000 = "10000";
    }
}
