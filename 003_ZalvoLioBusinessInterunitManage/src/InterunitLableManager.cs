/*
 * Manages customer labels for the logged-in user by checking input, calling
 * InterunitLableManageDAL and, for create, modify, remove and reorder, writing an action log entry
 * after the data call returns. Reads turn DataTable rows into InterunitLabelInfo objects, and an
 * empty result becomes an empty list. Custom exceptions pass through unchanged, and any other
 * error is logged and wrapped in a ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 客户标签管理层
    /// </summary>
    public class InterunitLableManager : CrmBllBase
    {
        /// <summary>
        /// Each manager instance creates and keeps its own DAL object in the constructor, and every
        /// method below uses it.
        /// </summary>
        private InterunitLableManageDAL DAL;
        public InterunitLableManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new InterunitLableManageDAL();
        }

        /// <summary>
        /// 创建接口客户标签
        /// </summary>
        /// <param name="label"></param>
        public void CreateLabel(InterunitLabelInfo label)
        {
            try
            {
                // Validation runs before the insert, so a blank or duplicate name never reaches
                // the database.
                this.CheckLabel(label);

                // The label is stored under the current user's TypeID, not a value from the label
                // object.
                this.DAL.InsertLabel(CurrentUserInfo.TypeID, label);

                // 日志记录
                ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton
                    .AddLog(CurrentUserInfo, LogAction.创建信息接口客户标签, CrmBizObjectType.ActionLog, "值：" + label.LabelName);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改接口客户标签
        /// </summary>
        /// <param name="label"></param>
        public void ModifyLabel(InterunitLabelInfo label)
        {
            try
            {
                this.CheckLabel(label);

                // Only ID, LabelName and Color are sent, so other fields of the label object are
                // not updated here.
                this.DAL.UpdateLabel(label.ID, label.LabelName, label.Color);

                // 日志记录
                ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton
                    .AddLog(CurrentUserInfo, LogAction.修改接口客户标签, CrmBizObjectType.ActionLog, "ID值：" + label.ID.ToString());
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除接口客户标签
        /// </summary>
        /// <param name="labelid"></param>
        public void RemoveLabel(int labelid)
        {
            try
            {
                // There is no existence check: the ID is passed straight to the DAL, and the log
                // text does not record which label was removed.
                DAL.DeleteLabel(labelid);

                // 日志记录
                ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton
                    .AddLog(CurrentUserInfo, LogAction.删除接口客户标签, CrmBizObjectType.ActionLog, "标签删除");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改接口客户标签排序
        /// </summary>
        /// <param name="settingXML"></param>
        public void ChangeSortOrderSetting(string settingXML)
        {
            try
            {
                // The XML string is passed to the DAL unchanged. It is not parsed or checked here.
                DAL.UpdateSortOrderSetting(settingXML);

                // 日志记录
                ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton
                    .AddLog(CurrentUserInfo, LogAction.排列接口客户标签, CrmBizObjectType.ActionLog, "标签排序");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取接口客户标签
        /// </summary>
        /// <param name="labelid"></param>
        /// <returns></returns>
        public InterunitLabelInfo GetLabel(int labelid)
        {
            try
            {
                var label = DAL.SelectLabel(labelid);
                // A missing label throws a BusinessException instead of returning null.
                if (label == null)
                {
                    throw new BusinessException(CustomerManage.CUSTOMELABLE_NOTFIND);
                }
                return new InterunitLabelInfo(label);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取接口客户标签列表
        /// </summary>
        /// <returns></returns>
        public List<InterunitLabelInfo> GetLabels()
        {
            try
            {
                var dt = DAL.SelectLabels();
                var list = new List<InterunitLabelInfo>();

                // When there are no rows the list stays empty, so callers get an empty list rather
                // than null.
                if (dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow r in dt.Rows)
                    {
                        list.Add(new InterunitLabelInfo(r));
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取客户标签列表
        /// <param name="includeParent">标签列表是否包含父风格标签</param>
        /// </summary>
        /// <returns></returns>
        public List<InterunitLabelInfo> GetLabels(string styleTypeId, bool includeParent = false)
        {
            try
            {
                // With includeParent left at false, only the labels the DAL selects for this style
                // are returned.
                var dt = DAL.SelectLabels(styleTypeId, includeParent);
                var list = new List<InterunitLabelInfo>();

                if (dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow r in dt.Rows)
                    {
                        list.Add(new InterunitLabelInfo(r));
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定接口下的标签
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<InterunitLabelInfo> GetInterunitLabels(string typeId)
        {
            try
            {
                var dt = DAL.SelectInterunitLabels(typeId);
                var list = new List<InterunitLabelInfo>();

                if (dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow r in dt.Rows)
                    {
                        list.Add(new InterunitLabelInfo(r));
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置接口客户标签
        /// </summary>
        /// <param name="interunittypeid"></param>
        /// <param name="labelid"></param>
        public void SetLabel(string interunittypeid, int labelid)
        {
            try
            {
                // The current user's TypeID is passed along. Unlike the create and modify methods,
                // no log entry is written.
                DAL.SetLabel(CurrentUserInfo.TypeID, interunittypeid, labelid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 私有方法
        /// <summary>
        /// Shared by CreateLabel and ModifyLabel, and it throws a BusinessException on the first
        /// rule that fails.
        /// </summary>
        private void CheckLabel(InterunitLabelInfo label)
        {
            // Null, empty and whitespace-only names are all rejected before the database is
            // queried.
            if (string.IsNullOrWhiteSpace(label.LabelName))
            {
                throw new BusinessException(CustomerManage.CUSTOMELABLE_NAME_NOTEMPTY);
            }
            // Exists gets the label's style, name and ID, and a true result rejects the name as a
            // duplicate.
            if (DAL.Exists(label.InterunitStyle, label.LabelName, label.ID))
            {
                throw new BusinessException(CustomerManage.CUSTOMELABLE_NAME_EXISTS);
            }
        }
        #endregion
    }
}
