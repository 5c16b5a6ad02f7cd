/*
 * Business layer for customer labels. Each public method delegates to one InterunitLableManageDAL
 * instance and turns DataRow or DataTable results into InterunitLabelInfo objects. CreateLabel and
 * ModifyLabel first run CheckLabel, which rejects a blank name or a name the DAL reports as
 * already existing. Every method shares one error pattern: a CrmCustomException passes straight
 * through, while any other exception is logged with the UNKNOWN_ERROR text and replaced by a
 * ProgramException that carries only the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using resx = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 客户标签管理器
    /// </summary>
    public class InterunitLableManager : CrmBllBase
    {
        /// <summary>
        /// 客户标签访问管理器
        /// </summary>
        private InterunitLableManageDAL DAL;

        /// <summary>
        /// 初始化InterunitLableManager类的新实例
        /// </summary>
        public InterunitLableManager()
        {
            // Each manager instance owns its own DAL object; nothing here is static or shared
            // between instances.
            DAL = new InterunitLableManageDAL();
        }

        /// <summary>
        /// 创建标签
        /// </summary>
        /// <param name="label">标签</param>
        public void CreateLabel(InterunitLabelInfo label)
        {
            try
            {
                // Validation runs before the insert, so a rejected label never reaches the
                // database.
                CheckLabel(label);

                DAL.InsertLabel(label);
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the stack trace of the CRM exception intact.
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                // The new exception carries only exp.Message and no inner exception, so the full
                // stack trace is kept only in the log entry written above.
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改标签
        /// </summary>
        /// <param name="label">标签</param>
        public void ModifyLabel(InterunitLabelInfo label)
        {
            try
            {
                CheckLabel(label);

                // Only ID and LabelName are sent to the update. Other fields of the label, such as
                // InterunitStyle, are read only by the duplicate check in CheckLabel.
                DAL.UpdateLabel(label.ID, label.LabelName);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除标签
        /// </summary>
        /// <param name="labelid">标签ID</param>
        public void RemoveLabel(int labelid)
        {
            try
            {
                // No existence check is made here; whatever the DAL does for an unknown ID is what
                // the caller gets.
                DAL.DeleteLabel(labelid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改客户标签默认排序规则
        /// </summary>
        /// <param name="settingXML">排序规则</param>
        public void ChangeSortOrderSetting(string settingXML)
        {
            try
            {
                // The setting string is handed to the DAL unchanged; no XML parsing or validation
                // happens at this level.
                DAL.UpdateSortOrderSetting(settingXML);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据标签Id获取标签详细信息
        /// </summary>
        /// <param name="labelid">标签Id</param>
        /// <returns>满足条件的标签</returns>
        public InterunitLabelInfo GetLabel(int labelid)
        {
            try
            {
                DataRow row = DAL.SelectLabel(labelid);
                // A missing row becomes a BusinessException with CUSTOMELABLE_NOTFIND, so this
                // method never returns null.
                if (row != null)
                {
                    return new InterunitLabelInfo(row);
                }
                else
                {
                    throw new BusinessException(resx.CustomerManage.CUSTOMELABLE_NOTFIND,null,-1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取所有用户标签
        /// </summary>
        /// <returns>满足条件的标签列表</returns>
        public List<InterunitLabelInfo> GetLabels()
        {
            try
            {
                DataTable table = DAL.SelectLabels();
                List<InterunitLabelInfo> result = new List<InterunitLabelInfo>();
                // An empty table yields an empty list, never null. A null table would throw inside
                // the try and surface as a ProgramException.
                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        result.Add(new InterunitLabelInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        
        /// <summary>
        /// 获取标签
        /// </summary>
        /// <param name="styleTypeId">标签样式类Id</param>
        /// <param name="includeParent">是否包含父级类型的标签</param>
        /// <returns>返回标签列表</returns>
        public List<InterunitLabelInfo> GetLabels(string styleTypeId, bool includeParent = false)
        {
            try
            {
                // includeParent is false unless the caller asks for it, and it is passed to the
                // DAL together with the style type ID.
                DataTable table = DAL.SelectLabels(styleTypeId, includeParent);
                List<InterunitLabelInfo> result = new List<InterunitLabelInfo>();
                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        result.Add(new InterunitLabelInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取指定用户的标签
        /// </summary>
        /// <param name="typeId">用户类型Id</param>
        /// <returns>用户标签</returns>
        public List<InterunitLabelInfo> GetInterunitLabels(string typeId)
        {
            try
            {
                // Labels are looked up by the customer type ID. Each returned row becomes one
                // InterunitLabelInfo, in the order the DAL returns them.
                DataTable table = DAL.SelectInterunitLabels(typeId);
                List<InterunitLabelInfo> result = new List<InterunitLabelInfo>();
                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        result.Add(new InterunitLabelInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 设置用户标签
        /// </summary>
        /// <param name="interunittypeid">用户类型ID</param>
        /// <param name="labelid">标签ID</param>
        public void SetLabel(string interunittypeid,int labelid)
        {
            try
            {
                // Both arguments go straight to the DAL; neither the type ID nor the label ID is
                // checked here.
                DAL.SetLabel(interunittypeid, labelid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 检查标签信息是否满足条件
        /// </summary>
        /// <param name="label"></param>
        private void CheckLabel(InterunitLabelInfo label)
        {
            // IsNullOrWhiteSpace rejects null, empty and space-only names alike, e.g. "   ". A
            // null label itself throws NullReferenceException at this point, which the calling
            // methods wrap as a ProgramException.
            if (string.IsNullOrWhiteSpace(label.LabelName))
            {
                throw new BusinessException(resx.CustomerManage.CUSTOMELABLE_NAME_NOTEMPTY,null,-1);
            }
            // The duplicate check uses the label's InterunitStyle and name, with the label's own
            // ID passed along as well. The same check serves both create and modify.
            if (DAL.Exists(label.InterunitStyle, label.LabelName, label.ID))
            {
                throw new BusinessException(resx.CustomerManage.CUSTOMELABLE_NAME_EXISTS,null,-1);
            }
        }
    }
}
