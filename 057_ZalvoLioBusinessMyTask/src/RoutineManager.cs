/*
 * Applies business rules to routine work items before handing them to RoutineManagerDAL, and
 * records an operation log for each change. Reads turn DataSets into RoutineInfo objects. Writes
 * check the subject first and touch the database only once those checks pass. Each log entry is
 * written after its DAL call returns, so an insert, update or delete that throws leaves no log
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 管理例行工作
    /// </summary>
    public class RoutineManager : CrmBllBase
    {
        /// <summary>
        /// 创建例行工作管理对象
        /// </summary>
        /// <param name="user"></param>
        public RoutineManager(LoginUserInfo user)
            : base(user)
        {
        }
        /// <summary>
        /// 获取例行工作的详细信息
        /// </summary>
        /// <param name="id">例行工作编号</param>
        /// <returns>例行工作的详细信息</returns>
        public RoutineInfo GetRouineInfo(int id)
        {
            // A null DataSet from the DAL means the ID was not found, and it becomes a
            // BusinessException with the not-found message.
            DataSet dataSet = new RoutineManagerDAL().SelectRoutineDetailInfo(id);
            if (dataSet == null)
            {
                throw new BusinessException(UILang.RoutineManage.NOT_FOUND);
            }
            return new RoutineInfo(dataSet);
        }
        /// <summary>
        /// 根据页数获得信息列表
        /// </summary>
        /// <param name="filter">查询条件，返回总记录数</param>
        /// <returns></returns>
        public List<RoutineInfo> GetRoutineSampleList(RoutineFilter filter)
        {
            DataSet dataSet = new RoutineManagerDAL().SelectRoutineSampleList(filter);
            List<RoutineInfo> list = new List<RoutineInfo>();
            // The DAL returns the page rows in table 0 and the total count in table 1, row 0,
            // column 0. The count is written back into filter, which serves as an in/out argument
            // for paging.
            filter.TotalRowCount = Convert.ToInt32(dataSet.Tables[1].Rows[0][0]);
            foreach (DataRow dr in dataSet.Tables[0].Rows)
            {
                list.Add(new RoutineInfo(dr));
            }
            return list;
        }
        /// <summary>
        /// 添加例行工作
        /// </summary>
        /// <param name="info">例行工作信息</param>
        public void Add(RoutineInfo info)
        {
            //1.基本检查
            if (string.IsNullOrWhiteSpace(info.Subject))
            {
                throw new BusinessException(UILang.RoutineManage.SUBJECT_ISEMPTY);
            }
            else if (info.Subject.Length > 50)
            {
                // Subjects longer than 50 characters are rejected: 51 fails and 50 passes. The
                // limit is also formatted into the message.
                throw new BusinessException(
                    string.Format(UILang.RoutineManage.SUBJECT_TOOLEN, 50)
                    );
            }
            //2.名称不能重复
            if (SubjectIsExist(info.Subject))
            {
                // A subject already used by another routine blocks the add, checked through a DAL
                // count that must be zero.
                throw new BusinessException(UILang.RoutineManage.SUBJECT_ISEXIST);
            }
            new RoutineManagerDAL().Insert(info);

            // The log is written only after Insert returns, with the subject as detail.
            LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.AddRoutine, CrmBizObjectType.RoutineWork,
                  "例行工作主题：" + info.Subject);
        }
        /// <summary>
        /// 修改例行工作
        /// </summary>
        /// <param name="info">例行工作信息</param>
        public void Edit(RoutineInfo info)
        {
            //1.基本检查
            if (string.IsNullOrWhiteSpace(info.Subject))
            {
                throw new BusinessException(UILang.RoutineManage.SUBJECT_ISEMPTY);
            }
            else if (info.Subject.Length > 50)
            {
                throw new BusinessException(
                    string.Format(UILang.RoutineManage.SUBJECT_TOOLEN, 50)
                    );
            }
            //2.名称不能重复
            if (SubjectIsExist(info.ID.Value,info.Subject))
            {
                // The duplicate check passes info.ID along with the subject. ID must be set, since
                // .Value throws InvalidOperationException on an empty int?.
                throw new BusinessException(UILang.RoutineManage.SUBJECT_ISEXIST);
            }
           // Update also receives the current user's TypeID, alongside the edited routine.
           new RoutineManagerDAL().Update(CurrentUserInfo.TypeID,info);
            LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.EditRoutine, CrmBizObjectType.RoutineWork,
                  "例行工作主题：" + info.Subject);
        }
        /// <summary>
        /// 删除例行工作
        /// </summary>
        /// <param name="ids">例行工作编号集合</param>
        public void Remove(List<int> ids)
        {
            // An empty list does nothing and writes no log. A non-empty list is deleted in one DAL
            // call and logged once for the whole batch.
            if (ids.Count > 0)
            {
                new RoutineManagerDAL().Delete(ids);
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.DelRoutine, CrmBizObjectType.RoutineWork,
                    "删除例行工作");
            }
        }
        /// <summary>
        /// (添加时)根据名称查询例行工作是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool SubjectIsExist(string name)
        {
            // A non-zero result from the DAL counts as an existing subject.
            return new RoutineManagerDAL().SelectRoutineSubject1(name) == 0 ? false : true;
        }
        /// <summary>
        /// (修改时)根据名称查询例行工作是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool SubjectIsExist(int ID, string name)
        {
            // Same rule as the add check, but the DAL also receives the routine's ID.
            return new RoutineManagerDAL().SelectRoutineSubject2(ID, name) == 0 ? false : true;
        }
    }
}
