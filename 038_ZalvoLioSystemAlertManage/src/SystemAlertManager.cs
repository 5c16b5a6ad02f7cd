/*
 * Business layer for alert settings and alert queries. Each method hands its arguments to a
 * SystemAlertManagerDAL created in the constructor and turns the returned DataTable rows into
 * model objects. Add, Edit and Del wrap the data calls so that CrmCustomException passes through
 * unchanged, while anything else is logged and rethrown as ProgramException. The list, count,
 * check and alerted-list queries pass CurrentUserInfo.TypeID to the stored procedures, but
 * GetDetailInfo looks a setting up by the object keys alone. GetAlertList relies on the DAL
 * writing the total row count back into the filter it was given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.SystemAlertManage
{
    public class SystemAlertManager : CrmBllBase
    {
        //数据访问对象
        private SystemAlertManagerDAL DAL;

        public SystemAlertManager(LoginUserInfo user) : base(user)
        {
            // One data access object per manager instance, shared by every method below.
            DAL = new SystemAlertManagerDAL();
        }
        #region 新增、编辑、删除
        /// <summary>
        /// 添加预警设置
        /// </summary>
        /// <param name="model">实体对象</param>
        public void Add(SystemAlertSet model)
        {
            try
            {
                // Insert returns the @Error output of its SQL batch: 0 after inserting, or 1 when
                // a setting with the same CoObject, SubCoObject and CoObjectTypeID already exists,
                // in which case nothing is written.
                int result = DAL.Insert(model);
                // The duplicate case is reported by throwing, so Add returns normally only when a
                // row was actually inserted.
                if (result == 1)
                    throw new Exception("已存在该类型的预警。");
            }
            catch (CrmCustomException e)
            {
                // Custom exceptions are rethrown with throw; so their type and stack trace reach
                // the caller untouched.
                throw;
            }
            catch (System.Exception e)
            {
                // Any other failure is logged with the unknown-error label and the full exception
                // text, then replaced by a ProgramException that keeps only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 编辑预警设置
        /// </summary>
        /// <param name="model">实体对象</param>
        public void Edit(SystemAlertSet model)
        {
            try
            {
                // Only the editable fields are written, matched on model.Id; the object keys
                // cannot be changed through Edit.
                DAL.Update(model);
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除预警
        /// </summary>
        /// <param name="setId"></param>
        public void Del(int setId)
        {
            try
            {
                // Deleting an ID that does not exist is not reported as an error.
                DAL.Delete(setId);
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        #endregion

        #region 查询明细、查询列表
        /// <summary>
        /// 查询预警设置
        /// </summary>
        /// <param name="coObjectType">业务对象类型</param>
        /// <param name="coObjectTypeId">业务对象ID</param>
        public SystemAlertSet GetDetailInfo(CrmBizObjectType coObjectType, string subCoObjectType, string coObjectTypeId)
        {
            // The lookup uses only object type, sub type and type ID; unlike the list queries, the
            // current user is not passed.
            DataTable dt = DAL.Select(coObjectType, subCoObjectType, coObjectTypeId);
            if (dt != null && dt.Rows.Count > 0)
            {
                // If several rows match, only the first is used.
                return new SystemAlertSet(dt.Rows[0]);
            }
            else
            {
                // When nothing is stored, a blank setting pre-filled with the three keys is
                // returned, so callers always get a non-null model that already carries the keys
                // Add needs.
                return new SystemAlertSet()
                {
                    CoObjectType = coObjectType,
                    SubCoObjectType = subCoObjectType,
                    CoObjectTypeID = coObjectTypeId
                };
            }
        }

        /// <summary>
        /// 查询预警
        /// </summary>
        /// <param name="filter">查询条件</param>
        public ListAndTotalCount<SystemAlertInfo> GetAlertList(SystemAlertFilter filter)
        {
            // SelectAlertList also stores the procedure's @TotalCount output in filter.TotalCount,
            // which is read at the end of this method, so this call must come first.
            DataTable dt = DAL.SelectAlertList(CurrentUserInfo.TypeID, filter);
            List<SystemAlertInfo> alerts = new List<SystemAlertInfo>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    alerts.Add(new SystemAlertInfo(row));
                }
            }
            // TotalCount comes from the filter as just updated by the DAL, not from alerts.Count.
            return new ListAndTotalCount<SystemAlertInfo> { List = alerts, TotalCount = filter.TotalCount };
        }

        /// <summary>
        /// 查询预警计数(预警信息汇总)
        /// </summary>
        /// <param name="filter">查询条件</param>
        public ListAndTotalCount<SystemAlertCountInfo> GetAlertCountList(SystemAlertFilter filter)
        {
            // The count procedure has no @TotalCount output, so this call leaves filter.TotalCount
            // unchanged.
            DataTable dt = DAL.SelectAlertCountList(CurrentUserInfo.TypeID, filter);
            List<SystemAlertCountInfo> alertCounts = new List<SystemAlertCountInfo>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    alertCounts.Add(new SystemAlertCountInfo(row));
                }
            }
            // TotalCount here is whatever value the caller had in the filter before the call.
            return new ListAndTotalCount<SystemAlertCountInfo> { List = alertCounts, TotalCount = filter.TotalCount };
        }

        /// <summary>
        /// 检查当前业务信息是否设置预警
        /// </summary>
        /// <param name="coObjectType"></param>
        /// <param name="coObjectTypeId"></param>
        /// <returns></returns>
        public bool CheckHasSetAlert(CrmBizObjectType coObjectType, string subCoObjectType, string coObjectTypeId)
        {
            // True only when the procedure's @HasAlert output equals 1.
            return DAL.CheckHasSetAlert(CurrentUserInfo.TypeID, coObjectType, subCoObjectType, coObjectTypeId);
        }

        /// <summary>
        /// 检查业务对象列表是否设置预警,并返回启动预警的对象列表
        /// </summary>
        /// <param name="coObjectType"></param>
        /// <param name="subCoObjectType"></param>
        /// <param name="coObjectTypeIds"></param>
        /// <returns></returns>
        public List<SystemAlertInfo> GetAlertedList(CrmBizObjectType coObjectType, string subCoObjectType, string coObjectTypeIds)
        {
            // coObjectTypeIds is handed over as one string without parsing, and its format is
            // whatever the stored procedure accepts.
            DataTable dt = DAL.GetAlertedList(CurrentUserInfo.TypeID, coObjectType, subCoObjectType, coObjectTypeIds);
            List<SystemAlertInfo> alerts = new List<SystemAlertInfo>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    alerts.Add(new SystemAlertInfo(row));
                }
            }
            // An empty list, never null, is returned when no rows come back.
            return alerts;
        }
        #endregion
    }
}
