/*
 * Wraps task KPI scoring and the lists of people being assessed around one
 * TaskAssessScoreManagerDAL instance created in the constructor. Saving and reading a KPI score
 * first normalise the date with MyTaskManager.TaskDateTranslate and then widen it to a date range
 * by task type. Workday checks look up a per-date exception record first and fall back to the
 * Saturday and Sunday rest settings. GetScoreList builds on the workday list to average daily and
 * weekly scores, then weights them by each person's percentages. Most methods rethrow
 * CrmCustomException unchanged, and log any other exception before wrapping it in ProgramException
 * with code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using Newtonsoft.Json;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Configuration;

namespace ZalvoLio.BLL
{
    public class TaskAssessScoreManager : CrmBllBase
    {
        /// <summary>
        /// Data access object shared by every method of this manager instance; it is set once in
        /// the constructor.
        /// </summary>
        private TaskAssessScoreManagerDAL DAL;
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public TaskAssessScoreManager()
            : base()
        {
            this.DAL = new TaskAssessScoreManagerDAL();
        }

        /// <summary>
        /// 保存任务KPI考评分
        /// </summary>
        /// <param name="tasktypeId">考核人(当事人)ID</param>
        /// <param name="targetDate">考核日(日:yyyy-MM-dd 00:00:00.000 周:星期一00:00:00.000 月:月1日00:00:00.000 )</param>
        /// <param name="TaskCreatorTypeId">任务负责人ID</param>
        /// <param name="tasktype">任务类型(Week or Month or Normal)</param>
        /// <param name="scoreXML">评分XML</param>
        /// <param name="comment">评价</param>
        /// <returns>void</returns>
        public void SaveKPIScore(string tasktypeId, DateTime targetDate, string TaskCreatorTypeId, ZalvoLio.Model.TaskType tasktype, string scoreXML, string comment)
        {
            try
            {
                // The date is normalised before the range is built, so that the week end below is
                // counted from the translated start and not from the raw input date.
                targetDate = MyTaskManager.TaskDateTranslate(tasktype, targetDate);
                DateTime targetDateEnd = targetDate;
                // For Normal the range is a single day, and for Week it is seven days (start plus
                // 6). For Month, and any other type, neither branch runs, so the end stays equal
                // to the start.
                if (tasktype == ZalvoLio.Model.TaskType.Normal)// 日
                {
                    targetDateEnd = targetDate;
                }
                else if (tasktype == ZalvoLio.Model.TaskType.Week)// 周
                {
                    targetDateEnd = targetDate.AddDays(6);
                }
                this.DAL.SaveKPIScore(tasktypeId, targetDate, targetDateEnd, TaskCreatorTypeId, tasktype, scoreXML, comment);
                return;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取KPI积分：键为指标ID，为"TotalScore"时为总分；值为分数
        /// </summary>
        /// <param name="targetDate">考核日(DateTime类型。如：日:yyyy-MM-dd 00:00:00.000 周:星期一00:00:00.000 月:月1日00:00:00.000 )</param>
        /// <param name="targetCreator">任务负责人ID</param>
        /// <param name="schemetypeid">方案ID</param>
        /// <returns></returns>
        public Dictionary<string, decimal> GetKpiScore(DateTime targetDate, string targetCreator, string schemetypeid,TaskType taskType)
        {
            // This method has no try/catch, so DAL or conversion errors reach the caller as raw
            // exceptions rather than as ProgramException.
            targetDate = MyTaskManager.TaskDateTranslate(taskType, targetDate);
            DateTime targetDateEnd = targetDate;
            // The assess type starts as the daily value. A Month task therefore keeps the daily
            // type and a one-day range, because only Normal and Week have branches.
            TaskAssessType assessType = TaskAssessType.日;
            if (taskType == TaskType.Normal)// 日
            {
                assessType = TaskAssessType.日;
                targetDateEnd = targetDate;
            }
            else if (taskType == TaskType.Week)// 周
            {
                assessType = TaskAssessType.周;
                targetDateEnd = targetDate.AddDays(6);
            }
            // Expects table 0 to hold the total score in its first row and table 1 to hold one row
            // per KPI type with its score.
            DataSet ds = DAL.SelectKpiScore(targetDate, targetDateEnd, targetCreator, schemetypeid, taskType, assessType);

            // Returns null rather than an empty dictionary when either table has no rows, so
            // callers must check for null.
            if (ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                Dictionary<string, decimal> items = new Dictionary<string, decimal>();
                // The total is added first under the fixed key "TotalScore". Dictionary.Add throws
                // if a later KpiTypeID repeats a key or equals "TotalScore".
                items.Add("TotalScore", Convert.ToDecimal(ds.Tables[0].Rows[0]["Score"]));
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    items.Add(dr["KpiTypeID"].ToString(), Convert.ToDecimal(dr["Score"]));
                }
                return items;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 判断“例外工作时间是否工作日”
        /// </summary>
        /// <param name="dt">判断的日期</param>
        /// <param name="b6Holiday">周六是否休息日</param>
        /// <param name="b7Holiday">周日是否休息日</param>
        /// <returns></returns>
        public bool ComputeIsWorkDay(DateTime dt, bool b6Holiday, bool b7Holiday)
        {
            try
            {
                bool isWeekDay = true;

                // A record for this exact date overrides the weekly rules. Only its first row is
                // read.
                IDataReader rd = new ExceptionTimeManagerDAL().SelectExceptionTime(dt);
                if (rd.Read())//优先判断例外优时间设置
                {
                    // IsAdd decides the day: any non-zero value makes it a workday, and zero makes
                    // it a day off, whatever the day of the week.
                    isWeekDay = Convert.ToInt32(rd["IsAdd"]) != 0;
                }
                else//优先判断考核周期策略
                {
                    // With no exception record, Monday to Friday are always workdays. Saturday and
                    // Sunday are days off only when their flag is true.
                    switch (dt.DayOfWeek)
                    {
                        case DayOfWeek.Saturday:// 周六
                            if (b6Holiday != false)
                            {
                                isWeekDay = false;
                            }
                            break;
                        case DayOfWeek.Sunday:// 周日
                            if (b7Holiday != false)
                            {
                                isWeekDay = false;
                            }
                            break;
                        default:
                            isWeekDay = true;
                            break;
                    }
                }
                // The reader is closed only after the value is decided, so both branches share
                // this cleanup.
                rd.Close(); rd.Dispose();
                return isWeekDay;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 计算工作日(只返回（起始日期，结束日期）周（日,周）期间的)
        /// </summary>
        /// <param name="dt1">比较日期</param>
        /// <param name="dt2">比较日期</param>
        /// <returns>工作日日期数组</returns>
        public List<DateTime> ComputeWorkDayList(DateTime dt1, DateTime dt2)
        {
            try
            {
                // These start values are overwritten straight away by the configuration values
                // below.
                bool isWeekDay6 = true;
                bool isWeekDay7 = true;

                // The configuration is loaded once per call. KpiSaturday and KpiSunday are then
                // passed as the rest-day flags for each date in the range.
                TaskAssessScoreConfigInfo scoreConfig = ConfigBuilder.Create<TaskAssessScoreConfigInfo>(true);
                isWeekDay6 = scoreConfig.KpiSaturday;
                isWeekDay7 = scoreConfig.KpiSunday;
                List<DateTime> workDates = new List<DateTime>();
                // The range includes both ends. If dt1 is later than dt2 the loop never runs and
                // an empty list is returned. Each day costs one exception-time lookup, so long
                // ranges mean many queries.
                for (DateTime d = dt1; d <= dt2; d = d.AddDays(1))
                {
                    if (ComputeIsWorkDay(d, isWeekDay6, isWeekDay7))
                    {
                        workDates.Add(d);
                    }
                }
                return workDates;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取人员KPI考核积分列表
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns></returns>
        public ListAndTotalCount<TaskAssessScoreInfo> GetScoreList(TaskAssessScoreFilter filter)
        {
            try
            {
                EmployeeManager em = new EmployeeManager();
                List<TaskAssessScoreInfo> list = new List<TaskAssessScoreInfo>();
                #region  确认股东责任人

                // Scores are only computed when IDs are supplied; otherwise an empty list with a
                // count of 0 is returned. StartTime and EndTime must have values here, or .Value
                // throws and the error is wrapped as ProgramException.
                if (!string.IsNullOrWhiteSpace(filter.AssessPersonalTypeIds))
                {
                    List<DateTime> workDateList = ComputeWorkDayList(filter.StartTime.Value, filter.EndTime.Value);
                    DateTime fm = filter.StartTime.Value.SundayDate();
                    // DayOfWeek runs from Sunday=0 to Saturday=6, so this moves the end date
                    // forward to the Saturday of its week. For example, a Wednesday (3) gains 3
                    // days.
                    DateTime to = filter.EndTime.Value.AddDays(6 - (int)filter.EndTime.Value.DayOfWeek);
                    TimeSpan ts = to - fm;
                    // Integer division counts whole weeks. If fm is a Sunday and to is the
                    // Saturday 13 days later, ts.Days is 13, and (13+1)/7 gives 2 weeks.
                    int weekNum = (ts.Days + 1) / 7;

                    // The IDs are comma separated. Blank entries, such as one from a trailing
                    // comma, are skipped below. A repeated ID produces a repeated row.
                    string[] shareholderIds = filter.AssessPersonalTypeIds.Split(',');
                    foreach (var shareholderId in shareholderIds)
                    {
                        if (!string.IsNullOrWhiteSpace(shareholderId))
                        {
                            TaskAssessScoreInfo item = new TaskAssessScoreInfo();
                            item.ExamineeID = shareholderId;
                            item.Examinee = em.GetEmployeeInfoByTypeId(shareholderId).Name;
                            // The daily average is the total score over the listed workdays
                            // divided by the number of workdays. It is 0 when the range has no
                            // workdays, which avoids dividing by zero.
                            double dayScoreAvg = item.ScoreOfDay
                                = workDateList.Count > 0
                                ? DAL.SelectExamineeTotalScore(shareholderId, workDateList) / workDateList.Count
                                : 0;
                            // The weekly average is the total score between fm and to divided by
                            // the whole-week count. It falls back to 0 when weekNum is 0.
                            double weekScoreAvg = item.ScoreOfWeek
                                = weekNum > 0
                                ? DAL.SelectExamineeTotalScore(shareholderId, fm, to) / weekNum
                                : 0;
                            // Each average is weighted by that person's percentage for its assess
                            // type. For example, a daily average of 80 at 60% gives 48, and a
                            // weekly average of 90 at 40% gives 36, for a total of 84.
                            item.TotalScore = dayScoreAvg * DAL.SelectPercentage(shareholderId, TaskAssessType.日) / 100
                                            + weekScoreAvg * DAL.SelectPercentage(shareholderId, TaskAssessType.周) / 100;
                            list.Add(item);
                        }
                    }
                }
                #endregion
                // TotalCount is simply the number of rows built; no paging is applied here.
                return new ListAndTotalCount<TaskAssessScoreInfo>() { TotalCount = list.Count, List = list };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取当前用户被考核人信息列表
        /// </summary>
        /// <returns></returns>
        public List<EmployeeInfo> GetExamineeByOwnerList()
        {
            try
            {
                List<EmployeeInfo> list = new List<EmployeeInfo>();
                // The examinee list is always scoped to the logged-in user through
                // CurrentUserInfo.TypeID from the base class.
                DataTable dt = this.DAL.SelectExamineeByOwnerList(CurrentUserInfo.TypeID);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new EmployeeInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 保存被考核人关系
        /// </summary>
        /// <param name="employees"></param>
        public void SaveExaminee(params string[] employees)
        {
            // This has no try/catch, so DAL exceptions reach the caller unwrapped.
            this.DAL.SaveExaminee(employees);
        }
        /// <summary>
        /// 删除被考核人
        /// </summary>
        /// <param name="employeeid"></param>
        public void RemoveExaminee(string employeeid)
        {
            // As with saving, DAL exceptions are not logged or wrapped here.
            this.DAL.DeleteExaminee(employeeid);
        }

        /// <summary>
        /// 被考核人关系是否已经存在
        /// </summary>
        /// <param name="examineeeID">被考核人ID</param>
        /// <param name="examineeeName">被考核人姓名</param>
        /// <returns></returns>
        public bool ExamineeIsExists(string examineeeID, string examineeeName)
        {
            try
            {
                // The existence check also passes the current user's TypeID, so the relationship
                // is tested for that user only.
                return this.DAL.ExamineeIsExists(examineeeID, examineeeName, CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据部门获取员工信息列表
        /// </summary>
        /// <param name="departmentID"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetEmployeeByDepartment(string departmentID)
        {
            try
            {
                List<EmployeeInfo> list = new List<EmployeeInfo>();
                // Each row is mapped through the EmployeeInfo DataRow constructor. An empty table
                // gives an empty list, not null.
                DataTable dt = this.DAL.SelectEmployeeByDepartment(departmentID);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new EmployeeInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据群组获取员工信息列表
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetEmployeeByGroup(int groupId)
        {
            try
            {
                List<EmployeeInfo> list = new List<EmployeeInfo>();
                // Rows are mapped to EmployeeInfo one by one, in the order the DAL returns them.
                DataTable dt = this.DAL.SelectEmployeeByGroup(groupId);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new EmployeeInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取当日被考核人的考核积分
        /// </summary>
        /// <param name="employeetypeid"></param>
        /// <param name="days"></param>
        /// <returns></returns>
        public DataTable GetDayScores(string employeetypeid, List<DateTime> days)
        {
            try
            {
                // The DataTable is passed through as returned, and the caller supplies the list of
                // days, for example from ComputeWorkDayList.
                return this.DAL.SelectDayScores(employeetypeid, days);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        ///  获取当周被考核人的考核积分
        /// </summary>
        /// <param name="examineeeID"></param>
        /// <param name="lstDate"></param>
        /// <returns></returns>
        public DataTable GetWeekScores(string examineeeID, List<DateTime> lstDate)
        {
            try
            {
               // The table comes straight from the DAL for the given dates. Only errors are
               // handled here, using the same log-and-wrap rule as the other methods.
               return this.DAL.SelectWeekScores(examineeeID, lstDate);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
