/*
 * Business logic for KPI task assessment scoring, scoped to the logged-in user through
 * CurrentUserInfo.TypeID. Most methods call the DAL, turn the returned DataRows into model
 * objects, and handle errors the same way: CrmCustomException is rethrown unchanged, and anything
 * else is logged and wrapped in a ProgramException. Methods that work on a scoring period first
 * normalize targetDate with MyTaskManager.TaskDateTranslate, then derive an end date from the task
 * type. GetScoreList combines GetEmployeeTotalScore totals for the day, week and month periods
 * with the scheme's percentages to produce a weighted score. The work-day helpers check
 * exception-time records first and fall back to configurable weekend rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.Configuration;
using KPIScoreLogInfo = ZalvoLio.Mobile.Model.KPIScoreLogInfo;


namespace ZalvoLio.Business.MyTask
{
    public class TaskAssessScoreManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor; every data access in this manager goes through this
        /// instance.
        /// </summary>
        TaskAssessScoreManagerDAL DAL;
        public TaskAssessScoreManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new TaskAssessScoreManagerDAL();
        }

        public bool CheckIsScorer(string kpiTypeID, TaskType kpiType, string employeeTypeID)
        {
            try
            {
                // The current user's TypeID is passed as the scorer, so the answer is about the
                // logged-in user, not an arbitrary one.
                return DAL.CheckIsScorer(kpiTypeID, kpiType, employeeTypeID, CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                // The log entry keeps the full exception text including its stack trace. The
                // thrown ProgramException carries only ex.Message, so the log is the place to find
                // the details.
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 取得员工详细评分
        /// </summary>
        public List<KPIScoreDetailInfo> GetKPIScoreDetail(string employeeTypeID, TaskType kpiType, DateTime targetDate, DateTime endDate)
        {
            try
            {
                // The query is also filtered by the current user's TypeID. A null or empty table
                // yields an empty list, never null.
                var dt = DAL.SelectKPIScoreDetail(employeeTypeID, kpiType, targetDate, endDate, CurrentUserInfo.TypeID);
                List<KPIScoreDetailInfo> result = new List<KPIScoreDetailInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        result.Add(new KPIScoreDetailInfo(item));
                    }
                }

                return result;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询评分日志
        /// </summary>
        public List<KPIScoreLogInfo> GetScoreLog(string kpiTypeID, DateTime targetDate, TaskType taskType, string taskCreatorTypeID)
        {
            try
            {
                List<KPIScoreLogInfo> list = new List<KPIScoreLogInfo>();
                // A null or empty result table gives an empty list rather than null.
                var dt = DAL.SelectScoreLog(kpiTypeID, targetDate, taskType, taskCreatorTypeID, CurrentUserInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        list.Add(new KPIScoreLogInfo(item));
                    }
                }
                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 打分
        /// </summary>
        public void SaveKPIScore(string tasktypeId, DateTime targetDate, string TaskCreatorTypeId, TaskType tasktype, string scoreXML,
                                   string comment, ScorePatternType ScorePattern, string kpiTypeID)
        {
            try
            {
                // The date is normalized before the end date is derived, so both bounds sent to
                // the DAL refer to the same period.
                targetDate = ZalvoLio.BLL.MyTaskManager.TaskDateTranslate(tasktype, targetDate);
                DateTime endDate = targetDate;
                // Day keeps a single-day range, and Week spans the start day plus six more (start
                // D, end D+6). For Month or any other type, endDate stays equal to targetDate
                // here, unlike in GetKpiScore.
                if (tasktype == TaskType.Day)
                {
                    endDate = targetDate;
                }
                else if (tasktype == TaskType.Week)
                {
                    endDate = targetDate.AddDays(6);
                }

                DAL.SaveKPIScore(CurrentUserInfo.TypeID, tasktypeId, targetDate, endDate, TaskCreatorTypeId, tasktype, scoreXML, comment, ScorePattern, kpiTypeID);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 得到评分详细数据
        /// </summary>
        public Dictionary<string, object> GetKpiScore(DateTime targetDate, string targetCreator, string schemetypeid, TaskType taskType, ScorePatternType scorePattern)
        {
            // This method has no try/catch, so DAL or conversion errors reach the caller unwrapped
            // and are not logged.
            targetDate = ZalvoLio.BLL.MyTaskManager.TaskDateTranslate(taskType, targetDate);
            DateTime endDate = targetDate;
            // Task types other than Day, Week or Month keep the Day assess type and a one-day
            // range.
            TaskAssessType taskAssessType = TaskAssessType.Day;

            if (taskType == TaskType.Day)
            {
                taskAssessType = TaskAssessType.Day;
                endDate = targetDate;
            }
            else if (taskType == TaskType.Week)
            {
                taskAssessType = TaskAssessType.Week;
                endDate = targetDate.AddDays(6);
            }
            else if (taskType == TaskType.Month)
            {
                taskAssessType = TaskAssessType.Month;
                // One month forward minus one day gives the last day of the period. For example, a
                // translated date on the 1st of a 30-day month yields the 30th.
                endDate = targetDate.AddMonths(1).AddDays(-1);
            }
            // The DataSet is expected to contain at least two tables: table 0 holds the total
            // score and table 1 holds one row per KPI type.
            DataSet ds = DAL.SelectKpiScore(targetDate, endDate, targetCreator, schemetypeid, taskType, taskAssessType, scorePattern);
            // If either table is empty, the method returns null rather than an empty dictionary,
            // so callers must check for null.
            if (ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                // The total comes from the first row of table 0 only. A DBNull Score there would
                // make Convert.ToDecimal throw.
                dict.Add("TotalScore", Convert.ToDecimal(ds.Tables[0].Rows[0]["Score"]));
                if (scorePattern == ScorePatternType.STRATEGY)
                {
                    // In the STRATEGY pattern there is no scorer name, so ScoreMan is an empty
                    // string; otherwise it is the Name from the first KPI row.
                    dict.Add("ScoreMan", "");
                }
                else
                {
                    dict.Add("ScoreMan", ds.Tables[1].Rows[0]["Name"].ToString());
                }


                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    // Each KPI type id becomes a key next to TotalScore and ScoreMan. A duplicate
                    // KpiTypeID, or one equal to either of those fixed keys, makes Dictionary.Add
                    // throw ArgumentException.
                    dict.Add(dr["KpiTypeID"].ToString(), Convert.ToDecimal(dr["Score"]));
                }
                return dict;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 判断某天是否是工作日
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool ComputeIsWorkDay(System.DateTime dt, bool b6Holiday, bool b7Holiday)
        {
            try
            {
                bool isWorkDay = true;
                // An exception-time record for the date overrides the weekend rule. Only the first
                // row is read.
                IDataReader reader = new ExceptionTimeManagerDAL().SelectExceptionTime(dt);
                if (reader.Read())
                {
                    // A non-zero IsAdd marks the date as a working day, even on a weekend; zero
                    // marks it as a day off.
                    isWorkDay = Convert.ToInt32(reader["IsAdd"]) != 0;
                }
                else
                {
                    // With no exception record, only Saturday or Sunday can be non-working, and
                    // only when its flag is true. Every other weekday is a working day.
                    if (dt.DayOfWeek == DayOfWeek.Saturday && b6Holiday == true)
                    {
                        isWorkDay = false;
                    }
                    else if (dt.DayOfWeek == DayOfWeek.Sunday && b7Holiday == true)
                    {
                        isWorkDay = false;
                    }
                    else
                    {
                        isWorkDay = true;
                    }
                }
                reader.Close();
                reader.Dispose();
                return isWorkDay;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取某日期区间内工作日集合
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        public List<DateTime> ComputeWorkDayList(System.DateTime dt1, System.DateTime dt2)
        {
            try
            {
                bool b6Holiday = true;  //周六为节假日
                bool b7Holiday = true;  //周日为节假日


                // The configuration replaces both defaults above, so the defaults of true only
                // stand until this line. KpiSaturday and KpiSunday set to true mean those days are
                // treated as holidays.
                TaskAssessScoreConfigInfo objTaskConfig = SystemConfigManager.Create<TaskAssessScoreConfigInfo>(true);
                b6Holiday = objTaskConfig.KpiSaturday;
                b7Holiday = objTaskConfig.KpiSunday;

                List<DateTime> lstWorkDay = new List<DateTime>();

                // Both ends are inclusive and the time of day is kept, so dt1 after dt2 returns an
                // empty list. If dt1 has a later time of day than dt2, the last calendar day is
                // skipped. Each day costs one exception-time query.
                for (DateTime dtTemp = dt1; dtTemp <= dt2; dtTemp = dtTemp.AddDays(1))
                {
                    if (ComputeIsWorkDay(dtTemp, b6Holiday, b7Holiday))
                    {
                        lstWorkDay.Add(dtTemp);
                    }
                }

                return lstWorkDay;

            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 取得下属总分
        /// </summary>
        public double GetEmployeeTotalScore(string employeeTypeID, TaskType kpiType, DateTime targetDate, DateTime endDate)
        {
            try
            {
                var dt = DAL.SelectKPIScoreDetail(employeeTypeID, kpiType, targetDate, endDate, CurrentUserInfo.TypeID);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Rows with a DBNull Score are skipped and the rest are summed as doubles. A
                    // null or empty table returns 0.
                    return dt.Rows.Cast<DataRow>().Where(row => row["Score"] != DBNull.Value).Select(row => Convert.ToDouble(row["Score"])).Sum();
                }

                return 0;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取被考核人工作表现列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<TaskAssessScoreInfo> GetScoreList(TaskAssessScoreFilter filter)
        {
            try
            {
                var empMgr = new SystemManage.EmployeeManager(CurrentUserInfo);
                List<TaskAssessScoreInfo> lstScoreInfo = new List<TaskAssessScoreInfo>();

                // A blank id list skips all work and returns an empty list with TotalCount 0.
                if (!string.IsNullOrWhiteSpace(filter.AssessPersonalTypeIds))
                {

                    DateTime weekStartDate = filter.StartTime.Value.SundayDate();
                    // DayOfWeek counts Sunday as 0, so adding 6 minus it moves EndTime to the
                    // Saturday of its week.
                    DateTime weekEndDate = filter.EndTime.Value.AddDays(6 - (int)filter.EndTime.Value.DayOfWeek);
                    // Inclusive days divided by 7 with integer division. For example, a 21-day
                    // inclusive span gives 3 weeks, and any remainder under 7 days is dropped.
                    int weekCount = ((weekEndDate - weekStartDate).Days + 1) / 7;
                    // Inclusive calendar months. For example, a start in November and an end in
                    // February of the next year gives 1*12 + (2-11) + 1 = 4.
                    int monthCount = (filter.EndTime.Value.Year - filter.StartTime.Value.Year) * 12 + (filter.EndTime.Value.Month - filter.StartTime.Value.Month) + 1;



                    var ids = filter.AssessPersonalTypeIds.Split(',');
                    ExceptionTimeManager exceptiontimemgr = new ExceptionTimeManager(this.CurrentUserInfo);

                    var daysApart = (filter.EndTime.Value - filter.StartTime.Value).Days;
                    //判断时间段内是否有工作日
                    exceptiontimemgr.GetWorkDayList(filter.StartTime.Value, filter.EndTime.Value, 0);
                    //判断时间段内有多少调整日
                    var exceptionDays = exceptiontimemgr.GetExceptionList(filter.StartTime.Value, filter.EndTime.Value, 0);
                    // Day divisor = inclusive days minus the number of exception entries in the
                    // range. For example, a 10-day range with 2 exceptions gives 8.
                    var dayCount = exceptionDays != null && exceptionDays.Count > 0 ? daysApart + 1 - exceptionDays.Count : daysApart + 1;
                    // The ids are comma-separated, and blank entries (such as those from a
                    // trailing comma) are skipped below.
                    foreach (var item in ids)
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {

                            TaskAssessSchemeManager mgr = new TaskAssessSchemeManager(this.CurrentUserInfo);
                            // Employees without a scheme get zero in every score field instead of
                            // being left out of the list.
                            var scheme = mgr.GetKPIScheme(item, null, null);
                           
                            TaskAssessScoreInfo info = new TaskAssessScoreInfo();
                            info.ExamineeID = item;
                            info.Examinee = empMgr.GetEmployeeInfoByTypeId(item).Name;
                            if (scheme == null)
                            {
                                info.ScoreOfDay = 0;
                                info.ScoreOfWeek = 0;
                                info.ScoreOfMonth = 0;
                                info.TotalScore = 0;
                            }
                            else
                            {
                                // The average daily score is the summed day scores over the filter
                                // range divided by dayCount. For example, 80 points over 8 days
                                // gives 10.
                                info.ScoreOfDay = (dayCount >0)?(GetEmployeeTotalScore(item, TaskType.Day, filter.StartTime.Value, filter.EndTime.Value) /dayCount):0;
                                // Week scores are summed over the range widened to whole weeks,
                                // then averaged per week. The value is kept in dblWeekScore for
                                // the weighted total.
                                double dblWeekScore = info.ScoreOfWeek = weekCount > 0 ? (GetEmployeeTotalScore(item, TaskType.Week, weekStartDate, weekEndDate) / weekCount) : 0;
                                double dblMonthScore=0;
                                info.ScoreOfMonth = (monthCount >0)?(GetEmployeeTotalScore(item, TaskType.Month, filter.StartTime.Value, filter.EndTime.Value) / monthCount):0;
                                dblMonthScore = info.ScoreOfMonth;
                                // Each average is weighted by the scheme's percentage for its
                                // period, and each weighted average is divided by 100. For
                                // example, averages of 10, 50 and 90 with weights 20, 30 and 50
                                // give 2 + 15 + 45 = 62. Each employee costs three percentage
                                // queries.
                                info.TotalScore = info.ScoreOfDay * DAL.SelectPercentage(TaskAssessType.Day, scheme.TypeID) / 100 + dblWeekScore * DAL.SelectPercentage(TaskAssessType.Week, scheme.TypeID) / 100 + dblMonthScore * DAL.SelectPercentage(TaskAssessType.Month, scheme.TypeID) / 100;


                            }
                            lstScoreInfo.Add(info);


                        }
                    }


                }

                // There is no paging: TotalCount always equals the number of entries built.
                return new ListAndTotalCount<TaskAssessScoreInfo>() { TotalCount = lstScoreInfo.Count, List = lstScoreInfo };
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查找考核人下属员工
        /// </summary>
        /// <param name="hasLeaveOffice">包括已离职员工</param>
        /// <returns></returns>
        public List<EmployeeInfo> GetExamineeByOwnerList(bool hasLeaveOffice = false, string keywords = "", string excludeids = "")
        {
            try
            {
                List<EmployeeInfo> lstEmployee = new List<EmployeeInfo>();
                // The current user is passed as the owner. The other filters go to the DAL
                // unchanged, and the returned table is iterated without a null check.
                var dt = this.DAL.SelectExamineeByOwnerList(this.CurrentUserInfo.TypeID, hasLeaveOffice, keywords, excludeids);

                foreach (DataRow dr in dt.Rows)
                {
                    lstEmployee.Add(new EmployeeInfo(dr));
                }


                return lstEmployee;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取外部考核人邀请近期活动中的考核人列表
        /// </summary>
        /// <param name="scheduleDate"> 活动开始时间（可选，默认为7天前）</param>
        /// <param name="employees"> 已经被考核或者已经是考核人的Id列表，格式为'@zhangsan@lisi@wangsa',不需要收尾@</param>
        /// <returns></returns>
        public List<EmployeeInfo> GetRecentlySchedule(DateTime? scheduleDate, string employees)
        {
            try
            {
                List<EmployeeInfo> lstEmployee = new List<EmployeeInfo>();
                // scheduleDate may be null and is passed as is. The employees string must already
                // be in the '@'-joined format described above.
                var dt = this.DAL.SelectRecentlySchedule(scheduleDate, employees,this.CurrentUserInfo.TypeID);

                foreach (DataRow dr in dt.Rows)
                {
                    lstEmployee.Add(new EmployeeInfo(dr));
                }


                return lstEmployee;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Neither SaveExaminee overload catches exceptions, so DAL errors propagate unwrapped.
        /// </summary>
        public void SaveExaminee(params string[] employees)
        {
           DAL.SaveExaminee(this.CurrentUserInfo.TypeID, employees);
        }

        /// <summary>
        /// A call with a single string argument binds to this overload rather than to the params
        /// version.
        /// </summary>
        public void SaveExaminee(string employeeTypeId)
        {
            DAL.SaveExaminee(this.CurrentUserInfo.TypeID, employeeTypeId);
        }
        public void RemoveExaminee(string employeeid)
        {
            // The examinee is removed only from the current user's list, since the user's TypeID
            // is passed as owner.
            this.DAL.DeleteExaminee(this.CurrentUserInfo.TypeID, employeeid);
        }

        public bool ExamineeIsExists(string examineeeID, string examineeeName)
        {
            try
            {
                // The existence check is scoped to the current user, so the same examinee under
                // another owner does not count.
                return DAL.ExamineeIsExists(examineeeID, examineeeName, this.CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取部门下的员工
        /// </summary>
        /// <param name="departmentID"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetEmployeeByDepartment(string departmentID)
        {
            try
            {
                List<EmployeeInfo> lstEmployee = new List<EmployeeInfo>();
                // Unlike the group lookup below, this query is not filtered by the current user.
                var dt = this.DAL.SelectEmployeeByDepartment(departmentID);

                foreach (DataRow dr in dt.Rows)
                {
                    lstEmployee.Add(new EmployeeInfo(dr));
                }

                return lstEmployee;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取分组下的员工
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetEmployeeByGroup(int groupId)
        {
            try
            {
                List<EmployeeInfo> lstEmployee = new List<EmployeeInfo>();
                // Groups are looked up under the current user's TypeID together with the group id.
                var dt = this.DAL.SelectEmployeeByGroup(this.CurrentUserInfo.TypeID, groupId);

                foreach (DataRow dr in dt.Rows)
                {
                    lstEmployee.Add(new EmployeeInfo(dr));
                }

                return lstEmployee;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public DataTable GetDayScores(string employeetypeid, List<DateTime> days)
        {
            try
            {
                // The raw DataTable is returned; its columns are whatever the DAL query selects.
                return this.DAL.SelectDayScores(employeetypeid, days);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable GetWeekScores(string examineeeID, List<DateTime> lstDate)
        {
            try
            {
                // Each entry in lstDate is passed to the DAL as is.
                return this.DAL.SelectWeekScores(examineeeID, lstDate);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable GetMonthScores(string examineeeID, List<int> lstMonth)
        {

            try
            {
                // Months are passed as plain integers, not as dates.
                return this.DAL.SelectMonthScores(examineeeID, lstMonth);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
