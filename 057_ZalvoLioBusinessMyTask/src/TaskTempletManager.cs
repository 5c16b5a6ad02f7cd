/*
 * Business layer for task templates: reads one template with its cooperator and receiver lists,
 * pages through template lists, and adds, edits or deletes templates, handing all row work to
 * TaskTempletManagerDAL. Add and Edit write the template row first and then save further data
 * through FormValueManager. For non-form template types they save extension field values, and
 * whenever a FormID is set they also save form content plus sub-table rows. Every public method
 * rethrows CrmCustomException unchanged and logs any other exception before wrapping its message
 * in a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common.Util;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using System.Data;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 任务模板管理
    /// </summary>
    public class TaskTempletManager : CrmBllBase
    {
        /// <summary>
        /// 任务模板Dal
        /// </summary>
        private TaskTempletManagerDAL DAL { get; set; }

        /// <summary>
        /// 任务模板Manager
        /// </summary>
        /// <param name="user">当前用户实例</param>
        public TaskTempletManager(LoginUserInfo user)
            : base(user)
        {
            // One DAL instance is created per manager and shared by every method; nothing here
            // replaces it afterwards.
            DAL = new TaskTempletManagerDAL();
        }


        /// <param name="ID">任务模板ID</param>
        public TaskTempletDetailInfo GetTempletInfo(int ID)
        {
            // Returns null when the template table has no row, so callers must handle a missing
            // template; the cooperator and receiver lists are filled only when the template row
            // exists.
            try
            {
                //定义实例
                TaskTempletDetailInfo info = null;

                //根据ID查找信息
                DataSet ds = DAL.SelectTempletInfo(ID);

                //取出3个表
                DataTable dtC = ds.Tables[0];  //协作人
                // The table order is fixed by the result sets of spCRM_TaskTemplet: index 0 holds
                // cooperators, 1 receivers and 2 the template row; reordering the procedure's
                // result sets would silently swap these lists.
                DataTable dtR = ds.Tables[1];  //关注人
                DataTable dt = ds.Tables[2];   //模板对象

                if (dt.Rows.Count > 0)
                {
                    // Only the first row is used; any further rows in the template table are
                    // ignored.
                    info = new TaskTempletDetailInfo(dt.Rows[0]);
                    //处理协作人列表数据
                    if (dtC.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtC.Rows)
                        {
                            // Each row becomes a ListItem built from its Name and TypeID columns,
                            // in the order the procedure returns them; duplicate rows are kept as
                            // separate items.
                            info.Cooperator.Add(new ZalvoLio.Common.Model.ListItem(row["Name"].ToString(), row["TypeID"].ToString()));
                        }
                    }
                    //处理关注人列表数据
                    if (dtR.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtR.Rows)
                        {
                            info.Receiver.Add(new ZalvoLio.Common.Model.ListItem(row["Name"].ToString(), row["TypeID"].ToString()));
                        }
                    }
                }
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The full exception goes only to the log; the caller receives just the message
                // text in a new ProgramException, so the original stack trace survives only in the
                // log.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取模板列表
        /// </summary>
        public ListAndTotalCount<TaskTempletBaseInfo> GetTempletList(TaskTempletFilter filter, bool isAll)
        {
            try
            {
                ListAndTotalCount<TaskTempletBaseInfo> ret = new ListAndTotalCount<TaskTempletBaseInfo>();
                DataTable dt = DAL.SelectTempletList(filter, isAll);
                // TotalCount is read from the filter only after SelectTempletList has run, because
                // that call writes the procedure's output count back into filter.TotalCount;
                // moving this line above the call would return the filter's previous value.
                ret.TotalCount = filter.TotalCount;
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Rows are mapped in the order the procedure returns them; an empty page
                        // yields an empty List with TotalCount still set.
                        ret.List.Add(new TaskTempletBaseInfo(row));
                    }
                }
                return ret;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <param name="info">任务模块信息</param>
        public void Add(TaskTempletDetailInfo info, Dictionary<string, object> contentForm = null, List<string> subtbs = null)
        {
            try
            {
                // A template with a non-zero FormID must come with form content; an empty
                // dictionary is rejected here, before the template row is inserted.
                if (info.FormID.HasValue && info.FormID != 0 && (contentForm == null || contentForm.Keys.Count <= 0))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASK_FORMFIELD_ISEMPTY , "");
                }

                // Insert assigns the new identity value to info.ID, and every SetValue and
                // SetDetailValues call below keys on it, so the insert must run first.
                DAL.Insert(info);

                #region 保存表单设计

                // QuickTask templates are stored as NormalTask for field purposes, and any
                // TempletType not listed keeps the NormalTask default.
                TaskType taskType = TaskType.NormalTask;
                switch (info.TempletType)
                {
                    case TaskTempletType.FormTask: taskType = TaskType.FormTask; break;
                    case TaskTempletType.MinTask: taskType = TaskType.MinTask; break;
                    case TaskTempletType.NormalTask: taskType = TaskType.NormalTask; break;
                    case TaskTempletType.SpurtTask: taskType = TaskType.SpurtTask; break;
                    case TaskTempletType.QuickTask: taskType = TaskType.NormalTask; break;
                }
                // Form templates skip extension fields; their data is saved only through the
                // FormID branch below.
                if (taskType != TaskType.FormTask)
                {
                    // Extension values are tied to the default template of CrmBizObjectType.生产任务
                    // for the mapped task type; for example, a MinTask template uses the MinTask
                    // default template's TempletID.
                    int templeteID = new ZalvoLio.Business.MyTask.MyTaskTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.生产任务, taskType).TempletID;

                    // Picks the field set that matches the task type, with Task_NormalTask as the
                    // fallback.
                    FormFieldType formFieldType = FormFieldType.Task_NormalTask;
                    switch (taskType)
                    {
                        case TaskType.NormalTask: formFieldType = FormFieldType.Task_NormalTask; break;
                        case TaskType.MinTask: formFieldType = FormFieldType.Task_MinTask; break;
                        case TaskType.SpurtTask: formFieldType = FormFieldType.Task_SpurtTask; break;
                        case TaskType.FormTask: formFieldType = FormFieldType.Task_FormTask; break;
                    }

                    ZalvoLio.PubBusiness.Template.FormValueManager fvManager = new PubBusiness.Template.FormValueManager(CurrentUserInfo);
                    //保存扩展字段值
                    fvManager.SetValue(formFieldType, templeteID, info.ID.ToString(), FormDataType.TaskTemplete, info.DynamicPropertys);
                }

                //保存表单数据
                if (info.FormID.HasValue && info.FormID != 0)
                {

                    //查找当前模板所对应的表单
                    ZalvoLio.PubBusiness.Template.FormValueManager formValManager = new PubBusiness.Template.FormValueManager(CurrentUserInfo);

                    // The contentID returned here is passed to SetDetailValues so the sub-table
                    // rows attach to this saved form record.
                    int contentID = formValManager.SetValue(info.FormID.Value, info.ID.Value.ToString(), FormDataType.TaskTemplete, contentForm);

                    //保存表单子表数据
                    if (subtbs != null && subtbs.Count > 0)
                    {
                        // Sub-table rows are saved only when at least one string is supplied; a
                        // null or empty subtbs leaves sub-tables untouched by this call.
                        formValManager.SetDetailValues(info.FormID.Value, contentID, info.ID.Value.ToString()
                            , FormDataType.TaskTemplete, subtbs.ToArray());
                    }
                }
                
                #endregion

                return;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <param name="info">任务模块信息</param>
        public void Edit(TaskTempletDetailInfo info, Dictionary<string, object> contentForm = null, List<string> subtbs = null)
        {
            try
            {
                // The row is updated before any check runs, and info.ID must already identify an
                // existing template, since it is used as-is in the WHERE clause and as the form
                // record key.
                DAL.Update(info);

                #region 保存表单设计

                TaskType taskType = TaskType.NormalTask;
                switch (info.TempletType)
                {
                    case TaskTempletType.FormTask: taskType = TaskType.FormTask; break;
                    case TaskTempletType.MinTask: taskType = TaskType.MinTask; break;
                    case TaskTempletType.NormalTask: taskType = TaskType.NormalTask; break;
                    case TaskTempletType.SpurtTask: taskType = TaskType.SpurtTask; break;
                    case TaskTempletType.QuickTask: taskType = TaskType.NormalTask; break;
                }
                if (taskType != TaskType.FormTask)
                {
                    int templeteID = new ZalvoLio.Business.MyTask.MyTaskTemplateManager(CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.生产任务, taskType).TempletID;

                    FormFieldType formFieldType = FormFieldType.Task_NormalTask;
                    switch (taskType)
                    {
                        case TaskType.NormalTask: formFieldType = FormFieldType.Task_NormalTask; break;
                        case TaskType.MinTask: formFieldType = FormFieldType.Task_MinTask; break;
                        case TaskType.SpurtTask: formFieldType = FormFieldType.Task_SpurtTask; break;
                        case TaskType.FormTask: formFieldType = FormFieldType.Task_FormTask; break;
                    }

                    ZalvoLio.PubBusiness.Template.FormValueManager fvManager = new PubBusiness.Template.FormValueManager(CurrentUserInfo);
                    //保存扩展字段值
                    fvManager.SetValue(formFieldType, templeteID, info.ID.ToString(), FormDataType.TaskTemplete, info.DynamicPropertys);
                }

                //保存表单数据
                if (info.FormID.HasValue && info.FormID != 0)
                {
                    // Unlike Add, the empty-content check runs only after DAL.Update and any
                    // extension field save, so a throw here leaves those earlier writes in place.
                    if (contentForm == null || contentForm.Keys.Count <= 0)
                    {
                        throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASK_FORMFIELD_ISEMPTY, "");
                    }

                    //查找当前模板所对应的表单
                    ZalvoLio.PubBusiness.Template.FormValueManager formValManager = new PubBusiness.Template.FormValueManager(CurrentUserInfo);

                    int contentID = formValManager.SetValue(info.FormID.Value, info.ID.Value.ToString(), FormDataType.TaskTemplete, contentForm);

                    //保存表单子表数据
                    if (subtbs != null && subtbs.Count > 0)
                    {
                        formValManager.SetDetailValues(info.FormID.Value, contentID, info.ID.Value.ToString()
                            , FormDataType.TaskTemplete, subtbs.ToArray());
                    }
                }

                #endregion

                return;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <param name="idList">任务模板ID集合</param>
        public void Remove(string idList)
        {
            try
            {
                // idList is passed on as one comma-separated string; splitting and parameter
                // building happen in TaskTempletManagerDAL.Delete. Only template rows are deleted;
                // this method removes no form or extension field values.
                DAL.Delete(idList);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

    }
}
