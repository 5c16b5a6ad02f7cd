/*
 * Answers a mobile request for an employee's schedule and tasks. It reads a JSON command, checks
 * that a task type and a creator id are given, then loads that creator's schedule widget settings,
 * which decide the object types, whether completed work is shown, and the range. It widens a
 * target date into a day, week, month, quarter or year window and builds a MyWorkFilter.
 * PersonalManager returns the matching work, and each item is flattened into a mobile DTO with
 * yyyy-MM-dd date strings and defaults for missing values. Any exception becomes a failed
 * FetchResult carrying the exception message.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取员工的日程、任务
    /// </summary>
    public class GetMyTaskWork : Map.BllBase
    {
        /// <summary>
        /// On success the result holds a single MyTaskWorkDetailInfo whose list may be empty; on a
        /// failed check or an exception it holds only IsSuccess false and a message.
        /// </summary>
        public override Map.FetchResult Excute(string cmdJson)
        {
            try
            {
                Map.CmdLight cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<Map.CmdLight>(cmdJson);

                // Unlike the optional parameters below, these two are read without a ContainsKey
                // check; the "as string" cast yields null for a non-string value, which the checks
                // further down then reject.
                string viewType = cmd.Parameters["taskType"] as string;
                string creatorTypeId = cmd.Parameters["creatorTypeId"] as string;
                DateTime? targetDate = null;
                // A missing or blank targetDate stays null and is later set to today; a value
                // Convert.ToDateTime cannot parse throws and ends in the catch block.
                if (cmd.Parameters.ContainsKey("targetDate") && !string.IsNullOrWhiteSpace(cmd.Parameters["targetDate"].ToString()))
                    targetDate = Convert.ToDateTime(cmd.Parameters["targetDate"]);
                string includeObjectType = "";
                if (cmd.Parameters.ContainsKey("includeObjectType") && !string.IsNullOrWhiteSpace(cmd.Parameters["includeObjectType"].ToString()))
                    includeObjectType = cmd.Parameters["includeObjectType"] as string;
                bool showCompletedWork = false;
                if (cmd.Parameters.ContainsKey("showCompletedWork") && !string.IsNullOrWhiteSpace(cmd.Parameters["showCompletedWork"].ToString()))
                    showCompletedWork = Convert.ToBoolean(cmd.Parameters["showCompletedWork"]);
                // ByWeek is the default when no range is sent.
                ScheduleViewRangeType range = ScheduleViewRangeType.ByWeek;
                if (cmd.Parameters.ContainsKey("range") && !string.IsNullOrWhiteSpace(cmd.Parameters["range"].ToString()))
                    range = (ScheduleViewRangeType)Convert.ToInt32(cmd.Parameters["range"]);

                // These checks run only after the optional values are converted, so a badly
                // formatted optional value is reported through the catch block before either of
                // these messages.
                if (string.IsNullOrWhiteSpace(viewType))
                    return new Map.FetchResult { IsSuccess = false, Msg = "请选择查看目标类型。" };

                if (string.IsNullOrWhiteSpace(creatorTypeId))
                    return new Map.FetchResult { IsSuccess = false, Msg = "请选择被查看目标的创建人。" };

                ///////////////////使用Mode、Condition的获取方法///////////////////
                //////////////保持和Web版的获取数据方法一致//////////////////////
                var widget = new Business.UserHome.UserWidgetLayoutConfigManager(CurrentUser)
                        .GetList(creatorTypeId).Find(
                        delegate(ZalvoLio.Model.UserWidgetLayoutConfig item)
                        {
                            // List.Find returns the first ScheduleWidget layout or null when the
                            // creator has none; with null, reading widget.IncludeObjectType below
                            // throws and the request fails with that exception's message.
                            return item.Widget == Widget.ScheduleWidget;
                        });

                // The widget settings replace any includeObjectType, showCompletedWork and range
                // values read from the request.
                includeObjectType = widget.IncludeObjectType;
                showCompletedWork = widget.ShowCompletedWork;
                // A widget with no ScheduleRange falls back to ByWeek, matching the request
                // default.
                range = widget.ScheduleRange.HasValue ? widget.ScheduleRange.Value : ScheduleViewRangeType.ByWeek;

                if (!targetDate.HasValue)
                    targetDate = DateTime.Today;

                Business.UserHome.PersonalManager personManager = new Business.UserHome.PersonalManager(CurrentUser);

                // The default window is the single target day, from its morning to its late night;
                // task types other than the four below keep this window.
                DateTime beginDate = UtilityManager.ToMorning(targetDate.Value);
                DateTime endDate = UtilityManager.ToLateNight(targetDate.Value); ;

                // viewType must be a numeric string; a value such as "abc" makes Convert.ToInt32
                // throw.
                TaskType tType = (TaskType)Convert.ToInt32(viewType);

                if (tType == TaskType.Week)
                {
                    beginDate = UtilityManager.ToMorning(Business.MyTask.MyTaskManager
                        .TaskDateTranslate(TaskType.Week, targetDate.Value));
                    // TaskDateTranslate gives the start of the week, and the window covers seven
                    // days, so a start on the 1st ends late on the 7th.
                    endDate = UtilityManager.ToLateNight(beginDate.AddDays(6));
                }
                else if (tType == TaskType.Month)
                {
                    beginDate = UtilityManager.ToMorning(Business.MyTask.MyTaskManager
                        .TaskDateTranslate(TaskType.Month, targetDate.Value));
                    // One month minus one day marks the last day of the month, so a start on the
                    // 1st of a 30-day month ends on the 30th.
                    endDate = UtilityManager.ToLateNight(beginDate.AddMonths(1).AddDays(-1));
                }
                else if (tType == TaskType.Quarter)
                {
                    beginDate = UtilityManager.ToMorning(Business.MyTask.MyTaskManager
                        .TaskDateTranslate(TaskType.Quarter, targetDate.Value));
                    // Three months minus one day ends the quarter, so a quarter starting on the
                    // 1st of the first month ends on the last day of the third month.
                    endDate = UtilityManager.ToLateNight(beginDate.AddMonths(3).AddDays(-1));
                }
                else if (tType == TaskType.Year)
                {
                    beginDate = UtilityManager.ToMorning(Business.MyTask.MyTaskManager
                        .TaskDateTranslate(TaskType.Year, targetDate.Value));
                    // One year minus one day ends on the day before the same date next year.
                    endDate = UtilityManager.ToLateNight(beginDate.AddYears(1).AddDays(-1));
                }



                ///设置各种条件
                DateTime? overdueDate = null;

                // The month and week bounds come from beginDate, not targetDate, so for a quarter
                // or year view they describe the first month and first week of that period.
                MyWorkFilter filter = new MyWorkFilter
                {
                    BeginDate = beginDate,
                    EndDate = endDate,
                    ObjectType = includeObjectType,
                    EmployeeTypeID = creatorTypeId,
                    PageIndex = -1,//全部任务
                    PageSize = 0,
                    ViewType = tType,
                    MonthBeginDate = UtilityManager.ToMorning(Business.MyTask.MyTaskManager
                                    .TaskDateTranslate(TaskType.Month, beginDate)),
                    MonthEndDate = UtilityManager.ToLateNight(Business.MyTask.MyTaskManager
                                    .TaskDateTranslate(TaskType.Month, beginDate).AddMonths(1).AddDays(-1)),
                    WeekBeginDate = UtilityManager.ToMorning(Business.MyTask.MyTaskManager
                                    .TaskDateTranslate(TaskType.Week, beginDate)),
                    WeekEndDate = UtilityManager.ToLateNight(Business.MyTask.MyTaskManager
                                    .TaskDateTranslate(TaskType.Week, beginDate).AddDays(6)),
                    ShowCompletedWork = showCompletedWork,
                    Range = range,
                    OverdueDate = overdueDate
                };

                MyWorkDetailInfo detailInfo = personManager.GetMyWork(filter);

                Model.MyTaskWorkDetailInfo mtwInfo = new Model.MyTaskWorkDetailInfo();
                List<ZalvoLio.Mobile.Model.MyTaskWorkInfo> list = new List<Model.MyTaskWorkInfo>();
                // A null result, a null list or an empty list all give an empty MyWorkList, and
                // the call still succeeds.
                if (detailInfo != null && detailInfo.MyWorkList != null && detailInfo.MyWorkList.List.Count > 0)
                {
                    foreach (MyWorkInfo mwInfo in detailInfo.MyWorkList.List)
                    {
                        // Missing dates become empty strings, missing flags false, and a missing
                        // delegation type, coordinates or state 0, so the mobile side never sees
                        // nulls for these fields.
                        list.Add(new ZalvoLio.Mobile.Model.MyTaskWorkInfo
                        {
                            TypeID = mwInfo.TypeID,
                            Subject = mwInfo.Subject,
                            ObjectType = (int)mwInfo.ObjectType,
                            ObjectTypeName = mwInfo.ObjectTypeName,
                            BeginDate = mwInfo.BeginDate.HasValue ? mwInfo.BeginDate.Value.ToString("yyyy-MM-dd") : "",
                            EndDate = mwInfo.EndDate.HasValue ? mwInfo.EndDate.Value.ToString("yyyy-MM-dd") : "",
                            CreatorTypeID = mwInfo.CreatorTypeID,
                            CreatorName = mwInfo.CreatorName,
                            DelegationType = mwInfo.DelegationType.HasValue ? (int)mwInfo.DelegationType.Value : 0,
                            ExtendField = mwInfo.ExtendField,
                            IsOpen = mwInfo.IsOpen.HasValue ? mwInfo.IsOpen.Value : false,
                            Color = mwInfo.Color,
                            IsRoutineWork = mwInfo.IsRoutineWork.HasValue ? mwInfo.IsRoutineWork.Value : false,
                            Longitude = mwInfo.Longitude.HasValue ? mwInfo.Longitude.Value : 0,
                            Latitude = mwInfo.Latitude.HasValue ? mwInfo.Latitude.Value : 0,
                            AdressName=mwInfo.AdressName,
                            ScheduleLevelName = mwInfo.ScheduleLevelName,
                            State = mwInfo.State.HasValue ? mwInfo.State.Value : 0
                        });
                    }
                }
                mtwInfo.MyWorkList = list;

                Map.FetchResult result = new Map.FetchResult
                {
                    IsSuccess = true,
                    Entities = new List<object> { mtwInfo }
                };
                return result;
            }
            catch (Exception ex)
            {
                // Parse failures, a missing schedule widget and errors from the managers all end
                // here, returning only the exception message.
                return new Map.FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
