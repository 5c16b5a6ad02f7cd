/*
 * Gives access to team task data: each public method passes its filter and paging arguments to one
 * TeamTaskManageDAL instance created in the constructor, gets back a DataTable, and maps each row
 * into a model object through that model's DataRow constructor. The paged methods return the rows
 * together with a total count. Depending on the method, that count comes from an out parameter,
 * from a RecordCount column on the first row, or from the number of rows returned. Except for the
 * work-collect query, every method lets CrmCustomException pass unchanged, and logs any other
 * exception before rethrowing it as a ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data;

namespace ZalvoLio.BLL
{
    public class TeamTaskManager : CrmBllBase
    {
        #region property
        /// <summary>
        /// Set once in the constructor, and every query in this class goes through it.
        /// </summary>
        private TeamTaskManageDAL DAL { get; set; }
        #endregion

        #region constructed

        /// <summary>
        /// 构造
        /// </summary>
        public TeamTaskManager()
        {
            this.DAL = new TeamTaskManageDAL();
        }
        #endregion//constuct

        #region 获取团队任务

        /// <summary>
        /// 获取任务
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortField"></param>
        /// <returns></returns>
        public ListAndTotalCount<MyTaskBaseInfo> GetTeamTaskList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField)
        {
            int recordCount;
            DataTable dt;
            ListAndTotalCount<MyTaskBaseInfo> list;

            try
            {
                // recordCount comes back through the out parameter and becomes TotalCount as it
                // is, independent of how many rows dt holds.
                dt = this.DAL.SelectTeamTaskList(filter, pageIndex, pageSize, sortField, out recordCount);

                list = new ListAndTotalCount<MyTaskBaseInfo>();
                list.List = new List<MyTaskBaseInfo>();
                list.TotalCount = recordCount;

                foreach (DataRow row in dt.Rows)
                {
                    // Each row becomes one MyTaskBaseInfo, in the order the DAL returned the rows.
                    list.List.Add(new MyTaskBaseInfo(row));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown with their original type and stack trace, and
                // they skip the logging in the general handler below.
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The new exception keeps only the message; the full exception text, with its
                // stack trace, is kept only in the log entry written just above.
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 获取团队日程

        /// <summary>
        /// 获取任务日程（按天分组）
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortField"></param>
        /// <returns></returns>
        public ListAndTotalCount<TeamDayTaskInfo> GetTeamDayTaskList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField)
        {
            DataTable dt;

            ListAndTotalCount<TeamDayTaskInfo> list;
            try
            {
                dt = this.DAL.SelectTeamDayTaskList(filter, pageIndex, pageSize, sortField);

                list = new ListAndTotalCount<TeamDayTaskInfo>();

                // With an empty table, TotalCount is never assigned and the result holds no rows.
                // Otherwise the total is read from the RecordCount column of the first row only,
                // and values in later rows are ignored.
                if (dt.Rows.Count > 0)
                {
                    //记录总数
                    list.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);

                    foreach (DataRow item in dt.Rows)
                    {
                        list.List.Add(new TeamDayTaskInfo(item));
                    }
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }



        /// <summary>
        /// 获取计划安排
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortField"></param>
        /// <returns></returns>
        public ListAndTotalCount<ScheduleBaseInfo> GetTeamScheduleList(ScheduleFilter filter, int pageIndex, int pageSize, string sortField)
        {
            DataTable dt;
            ListAndTotalCount<ScheduleBaseInfo> list;
            try
            {
                // A null, empty or whitespace sort field is replaced by "0" before it is passed to
                // the DAL.
                if (string.IsNullOrWhiteSpace(sortField))
                {
                    sortField = "0";
                }

                dt = this.DAL.SelectTeamScheduleList(filter, pageIndex, pageSize, sortField);

                list = new ListAndTotalCount<ScheduleBaseInfo>();


                if (dt.Rows.Count > 0)
                {
                    // The RecordCount column is optional here. When it is present, its first-row
                    // value is the total; when it is absent, the total is the number of rows
                    // returned, so a table of 7 rows without that column gives TotalCount 7.
                    if (dt.Columns.Contains("RecordCount"))
                    {
                        //记录总数
                        list.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                    }
                    else
                    {
                        list.TotalCount = dt.Rows.Count;
                    }

                    foreach (DataRow row in dt.Rows)
                    {
                        list.List.Add(new ScheduleBaseInfo(row));
                    }
                }


                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }



        /// <summary>
        /// 获取团队内各人任务安排统计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<TeamScheduleStatisticsInfo> GetTeamScheduleStatisticsList(ScheduleFilter filter)
        {
            List<TeamScheduleStatisticsInfo> list;
            DataTable dt;

            try
            {
                list = new List<TeamScheduleStatisticsInfo>();

                // No paging here: every row the DAL returns becomes one
                // TeamScheduleStatisticsInfo, and an empty table yields an empty list rather than
                // null.
                dt = DAL.SelectTeamScheduleStatisticsList(filter);

                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new TeamScheduleStatisticsInfo(row));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 工作量统计

        /// <summary>
        /// 查询团队工作量统计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetWorkCollectList(WorkCollectFilter filter)
        {
            // Returns the DAL's DataTable without mapping it. Unlike the other methods it has no
            // try block, so any exception reaches the caller without being logged or wrapped.
            return this.DAL.SelectWorkCollectList(filter);
        }
        #endregion

    }
}
