/*
 * Exposes team task, day task, schedule and work report queries for one logged-in user by
 * delegating to TeamTaskManageDAL and mapping returned DataTable rows into model objects wrapped
 * in ListAndTotalCount. Each list query passes CurrentUserInfo.TypeID to the DAL, so results are
 * scoped by that value. Every method except GetWorkCollectList uses the same error pattern:
 * CrmCustomException passes through unchanged, and any other exception is logged and replaced by a
 * ProgramException carrying only its message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.ProductModules;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 日程及工作报告逻辑控制层
    /// </summary>
    public class TeamTaskManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and shared by every query method on this instance.
        /// </summary>
        private TeamTaskManageDAL DAL { get; set; }

        public TeamTaskManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new TeamTaskManageDAL();
        }

        #region 团队我的工作相关

        /// <summary>
        /// 获取团队列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<MyTaskBaseInfo> GetTeamTaskList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField)
        {
            try
            {
                // Overwrites any caller-supplied IsEssenceCRM and mutates the caller's filter
                // object, which stays changed after the call.
                filter.IsEssenceCRM = ModuleValidateManager.Instance.IsEssenceCRM;

                int totalCount = 0;
                // The total arrives through the out parameter, separate from the page rows, so
                // TotalCount can exceed List.Count when more than one page exists.
                DataTable dt = DAL.SelectTeamTaskList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortField, out totalCount);
                ListAndTotalCount<MyTaskBaseInfo> result = new ListAndTotalCount<MyTaskBaseInfo>();
                // This method assigns the list itself, while the other list methods call Add on
                // result.List without assigning it.
                result.List = new List<MyTaskBaseInfo>();
                result.TotalCount = totalCount;
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new MyTaskBaseInfo(row));
                }
                return result;
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace, so domain errors reach the caller
                // unwrapped and unlogged.
                throw;
            }
            catch (Exception ex)
            {
                // The log gets the localized unknown-error label followed by the full exception
                // text, while the new ProgramException keeps only ex.Message, so the stack trace
                // survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取团队日程列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<TeamDayTaskInfo> GetTeamDayTaskList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField)
        {
            try
            {
                DataTable dt = DAL.SelectTeamDayTaskList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortField);
                ListAndTotalCount<TeamDayTaskInfo> result = new ListAndTotalCount<TeamDayTaskInfo>();
                // An empty table leaves TotalCount at its default and the list empty; otherwise
                // every row carries the same total, e.g. a 10-row page whose rows hold RecordCount
                // 57 yields TotalCount 57.
                if (dt.Rows.Count > 0)
                {
                    result.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new TeamDayTaskInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion 团队我的工作相关

        #region 团队日程相关

        /// <summary>
        /// 获取团队日程列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<ScheduleBaseInfo> GetTeamScheduleList(ScheduleFilter filter, int pageIndex, int pageSize, string sortField)
        {
            try
            {
                // The sortField argument is always replaced: no SortColumn gives "0", SortOrder
                // exactly "asc" gives "0", and anything else, including "ASC" or null, gives "1".
                if (string.IsNullOrWhiteSpace(filter.SortColumn))
                {
                    sortField = "0";
                }
                else
                {
                    sortField = filter.SortOrder == "asc" ? "0" : "1";
                }
                // Set dates go through ToMorning and ToLateNight, while a null date stays null;
                // both writes change the caller's filter.
                filter.BeginDate = filter.BeginDate.HasValue ? filter.BeginDate.Value.ToMorning() : filter.BeginDate;
                filter.EndDate = filter.EndDate.HasValue ? filter.EndDate.Value.ToLateNight() : filter.EndDate;
                DataTable dt = DAL.SelectTeamScheduleList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortField);
                ListAndTotalCount<ScheduleBaseInfo> result = new ListAndTotalCount<ScheduleBaseInfo>();
                if (dt.Rows.Count > 0)
                {
                    // Without a RecordCount column the total falls back to the rows on this page,
                    // which then cannot report further pages.
                    if (dt.Columns.Contains("RecordCount"))
                    {
                        result.TotalCount = Convert.ToInt32(dt.Rows[0]["RecordCount"]);
                    }
                    else
                    {
                        result.TotalCount = dt.Rows.Count;
                    }
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ScheduleBaseInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取日程类型统计列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataSet SelectScheduleTypeStatisticsList(ScheduleFilter filter)
        {
            try
            {
                // Unlike the other DAL calls here, the filter comes before TypeID in the argument
                // order.
                DataSet ds = DAL.SelectScheduleTypeStatisticsList(filter, CurrentUserInfo.TypeID);
                return ds;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取日程类型列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectSheduleStyle()
        {
            try
            {
                // No user value is passed, so the result does not depend on the current user.
                DataTable dt = DAL.SelectScheduleStyle();
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取日程报告统计列表
        /// </summary>
        public ListAndTotalCount<TeamScheduleStatisticsInfo> GetTeamScheduleStatisticsList(ScheduleFilter filter)
        {
            try
            {
                ListAndTotalCount<TeamScheduleStatisticsInfo> result = new ListAndTotalCount<TeamScheduleStatisticsInfo>();
                List<TeamScheduleStatisticsInfo> infolist = new List<TeamScheduleStatisticsInfo>();
                DataTable dt = DAL.SelectTeamScheduleStatisticsList(CurrentUserInfo.TypeID, filter);
                // A null table is tolerated here and yields an empty list rather than an
                // exception.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        infolist.Add(new TeamScheduleStatisticsInfo(row));
                    }
                }
                result.List = infolist;
                // The total is not read from the table but from whatever filter.TotalCount holds
                // once the DAL call has returned.
                result.TotalCount = filter.TotalCount;
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion 团队日程相关


        #region 团队工作报告相关

        /// <summary>
        /// 获取团队工作统计列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetWorkCollectList(WorkCollectFilter filter)
        {
            // There is no try/catch here, so any exception reaches the caller raw and unlogged;
            // IsEssenceCRM is passed as an argument instead of being set on the filter.
            return DAL.SelectWorkCollectList(CurrentUserInfo.TypeID, filter, ModuleValidateManager.Instance.IsEssenceCRM);
        }

        #endregion 团队工作报告相关
    }
}
