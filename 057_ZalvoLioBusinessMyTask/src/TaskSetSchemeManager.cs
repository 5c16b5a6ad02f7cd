/*
 * Business layer for assessment schemes, which are looked up by employee type or by ID together
 * with their user lists; each call forwards to the TaskSetSchemeManagerDAL created in the
 * constructor. Reads map DataRows to TaskSetSchemeInfo or TaskAssessRangeInfo, and they return
 * null when a single scheme is not found and an empty list when no users are. Writes save the
 * scheme row first and then its user list by scheme ID, so the ID must be set between the two
 * calls. Deletion is followed by an audit log entry. ExceptionTimeManager uses the employee-type
 * lookup to choose which scheme's calendar rows to check.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.LogManage;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 目标(年度)考核设置方案业务类
    /// </summary>
    public class TaskSetSchemeManager : CrmBllBase
    {
        /// <summary>
        /// Created in the constructor and shared by every method.
        /// </summary>
        private TaskSetSchemeManagerDAL DAL;
        public TaskSetSchemeManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new TaskSetSchemeManagerDAL();
        }

        /// <summary>
        /// 根据员工类型获取对应的目标(年度)考核方案
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public TaskSetSchemeInfo GetTaskSetSchemeInfo(string employeeTypeID)
        {
            try
            {
                DataRow dr = DAL.SelectSetSchemeInfo(employeeTypeID);
                // A missing scheme for this employee type comes back as null, not as an exception,
                // and ExceptionTimeManager.CheckWorkday then falls back to scheme 0.
                if (dr == null)
                {
                    return null;
                }

                // This overload does not call GetSchemeUserList, unlike the overload that takes a
                // scheme ID.
                return new TaskSetSchemeInfo(dr);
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
        /// 获取目标(年度)考核方案列表
        /// </summary>
        /// <param name="filter">过滤条件实体</param>
        /// <returns></returns>
        public ListAndTotalCount<TaskSetSchemeInfo> GetTaskSetSchemeList(TaskAssessSchemeFilter filter)
        {
            try
            {
                // A null or blank keyword is set to an empty string on the caller's own filter
                // object before the query. A null filter throws here and is wrapped into
                // ProgramException.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }
                // The schemes are limited to those matching the current user's TypeID.
                DataTable dt=   DAL.SelectTaskSetSchemeList(CurrentUserInfo.TypeID,  filter);

                List<TaskSetSchemeInfo> list = new List<TaskSetSchemeInfo>();

                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new TaskSetSchemeInfo(row));
                }

                // TotalCount is read from the filter as it stands after the query has run, not
                // taken from list.Count.
                return new ListAndTotalCount<TaskSetSchemeInfo>
                {
                    TotalCount = filter.TotalCount,
                    List = list
                };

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
        /// 添加目标(年度)考核方案
        /// </summary>
        /// <param name="schemeInfo"></param>
        public void AddTaskSetScheme(TaskSetSchemeInfo schemeInfo)
        {
            try
            {
                // The scheme row is inserted before its users because InsertSchemeUser needs
                // schemeInfo.ID; if ID is still empty afterwards, .Value throws
                // InvalidOperationException and the users are not saved.
                DAL.InsertScheme(CurrentUserInfo.TypeID, schemeInfo);

                DAL.InsertSchemeUser(schemeInfo.SchemeUserList, schemeInfo.ID.Value);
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
        /// 修改目标(年度)考核方案
        /// </summary>
        /// <param name="schemeInfo"></param>
        public void EditTaskSetScheme(TaskSetSchemeInfo schemeInfo)
        {
            try
            {
                // Same order as AddTaskSetScheme: the scheme row is updated first, then the user
                // list is written for the existing ID.
                DAL.UpdateScheme(CurrentUserInfo.TypeID, schemeInfo);

                DAL.InsertSchemeUser(schemeInfo.SchemeUserList, schemeInfo.ID.Value);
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
        /// 获取目标(年度)考核方案详细
        /// </summary>
        /// <param name="schemeID"></param>
        /// <returns></returns>
        public TaskSetSchemeInfo GetTaskSetSchemeInfo(int schemeID)
        {
            try
            {
                // Combines the scheme row with its user list; an unknown ID returns null without
                // querying the users.
                DataRow dr = DAL.SelectTaskSetSchemeInfo(schemeID);
                if (dr != null)
                {
                    TaskSetSchemeInfo info = new TaskSetSchemeInfo(dr);
                    info.SchemeUserList = GetSchemeUserList(schemeID);

                    return info;
                }

                return null;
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
        /// 获取目标(年度)考核方案用户集合
        /// </summary>
        /// <param name="schemeID"></param>
        /// <returns></returns>
        public List<TaskAssessRangeInfo> GetSchemeUserList(int schemeID)
        {
            try
            {
                List<TaskAssessRangeInfo> list = new List<TaskAssessRangeInfo>();
                DataTable dt = DAL.SelectSchemeUserList(schemeID);

                // A null or empty result gives an empty list, never null.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        list.Add(new TaskAssessRangeInfo(item));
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除目标(年度)考核方案
        /// </summary>
        /// <param name="schemeID"></param>
        public void RemoveTaskSetScheme(int schemeID)
        {
            try
            {
                // The audit entry is written only after the delete succeeds; if DeleteScheme
                // throws, nothing reaches the audit log.
                DAL.DeleteScheme(schemeID);
                // Records the deleted scheme ID against the current user, with the description
                // text stored as given.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Delete, CrmBizObjectType.TaskScheme, "删除目标方案ID:" + schemeID);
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
    }
}
