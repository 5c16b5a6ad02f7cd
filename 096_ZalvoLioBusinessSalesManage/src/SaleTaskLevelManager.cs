/*
 * Business layer for sales stages and their employee ranges, bound to the logged-in user passed to
 * the constructor. Each method forwards to SaleTaskLevelManageDAL, turns returned DataRows into
 * SaleTaskLevelInfo or SalesStatusEmployeeRangeInfo objects, and supplies values the data layer
 * needs from the user, such as the current user's TypeID. Saving an employee range first deletes
 * the stage's existing rows and then inserts the new list, and saving stages also writes an edit
 * entry to the shared operation log. CrmCustomException passes through unchanged; anything else is
 * logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.LogManage;

namespace ZalvoLio.Business.SalesManage
{
    public class SaleTaskLevelManager : CrmBllBase
    {

        /// <summary>
        /// Created once in the constructor and used by every method of this manager.
        /// </summary>
        SaleTaskLevelManageDAL DAL;

        public SaleTaskLevelManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new SaleTaskLevelManageDAL();
        }

        /// <summary>
        /// 获取销售阶段信息
        /// </summary>
        /// <param name="statusID"></param>
        /// <param name="salesStyleTypeID"></param>
        public SaleTaskLevelInfo GetSalesStatusInfo(int statusID, string salesStyleTypeID)
        {
            try
            {
                // A missing stage gives null rather than an exception.
                DataRow row = DAL.SelectSalesStatusInfo(statusID, salesStyleTypeID);
                if (row != null)
                {
                    return new SaleTaskLevelInfo(row);
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged with the full exception text and rethrown as
                // ProgramException with only the message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取隶属于阶段的员工审核信息
        /// </summary>
        public DataTable GetCheckAndSignEmployee(int statusID, string salesStyleTypeID)
        {
            try
            {
               // The current user's TypeID comes from the login info given to the constructor, so
               // callers pass only stage and style.
               return DAL.SelectCheckAndSignEmployee(statusID, salesStyleTypeID, this.CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置销售状态的高级设置
        /// </summary>
        /// <param name="setting"></param>
        public void SetStatusAdvancedSetting(SaleTaskLevelInfo setting)
        {
            try
            {
                DAL.UpdateStatusAdvancedSetting(setting);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除销售状态的员工范围
        /// </summary>
        public void RemoveStatusEmployeeRange(int statusID, string salesStyleTypeID)
        {
            try
            {
                DAL.DeleteStatusEmployeeRange(statusID, salesStyleTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取销售状态的员工范围
        /// </summary>
        /// <param name="statusID"></param>
        /// <returns></returns>
        public List<SalesStatusEmployeeRangeInfo> GetStatusEmployeeRange(int statusID, string salesStyleTypeID)
        {
            try
            {
                List<SalesStatusEmployeeRangeInfo> list = new List<SalesStatusEmployeeRangeInfo>();
                // Each result row, whatever its RangeType, becomes one range object; with no rows
                // the method returns an empty list, never null.
                DataTable dt=DAL.SelectStatusEmployeeRange(statusID, salesStyleTypeID);
                if (dt!=null&&dt.Rows.Count>0)
                {
                    foreach(DataRow row in dt.Rows)
                    {
                        list.Add(new SalesStatusEmployeeRangeInfo(row));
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
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存销售状态的员工范围
        /// 如果传入的List为空，则表示清空
        /// </summary>
        /// <param name="rangeList"></param>
        /// <param name="salesStatusID"></param>
        /// <param name="salesStyleTypeID"></param>
        public void AddStatusEmployeeRange(List<SalesStatusEmployeeRangeInfo> rangeList, int salesStatusID, string salesStyleTypeID)
        {
            try
            {
                // Existing ranges are removed before anything is inserted, so saving replaces the
                // whole range for the stage and style, and a null or empty list leaves it empty.
                // The delete uses the method arguments, while the inserted rows use the stage and
                // style stored in each item.
                this.RemoveStatusEmployeeRange(salesStatusID, salesStyleTypeID);
                if (rangeList!=null&&rangeList.Count>0)
                {
                    DAL.InsertStatusEmployeeRange(rangeList);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取跟单阶段列表
        /// </summary>
        /// <param name="isDeleted">是否删除 null为全部</param>
        public List<SaleTaskLevelInfo> GetSaleTaskLevelList(string salesTaskStyleTypeID, bool? isDeleted)
        {
            try
            {
                List<SaleTaskLevelInfo> LevelList = new List<SaleTaskLevelInfo>();
                // A null or empty style ID is sent as an empty string. A null isDeleted returns
                // deleted and active stages together.
                foreach (DataRow dr in DAL.SelectSaleTaskLevelList(string.IsNullOrEmpty(salesTaskStyleTypeID) ? string.Empty : salesTaskStyleTypeID, isDeleted).Rows)
                {
                    LevelList.Add(new SaleTaskLevelInfo(dr));
                }
                return LevelList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存跟单阶段信息
        /// </summary>
        /// <param name="lst"></param>
        public void Save(string salesTaskStyleTypeID, List<SaleTaskLevelInfo> lst)
        {

            try
            {
                // A null list throws at this check and surfaces as ProgramException, while an
                // empty list skips both the update and the log entry.
                if (lst.Count > 0)
                {
                    DAL.Update(salesTaskStyleTypeID,lst);
                    // The log entry is written only after the batch update returns without an
                    // exception.
                    LogInfoManager.Singleton.AddLog(base.CurrentUserInfo, LogAction.Edit, CrmBizObjectType.CoSalesTaskLevel, "跟单阶段设置");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 校验跟单是否为最高阶段
        /// </summary>
        /// <param name="salesTaskStyleTypeID">销售类别</param>
        /// <param name="statusid">跟单阶段ID</param>
        /// <returns>true为最大阶段false不是</returns>
        public bool isMaxTaskLeve(string salesTaskStyleTypeID, int statusid)
        {
            try
            {
                // False for a deleted stage or for any stage that is not the largest non-deleted
                // ID of the style.
                return DAL.isMaxTaskLeve(salesTaskStyleTypeID, statusid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
