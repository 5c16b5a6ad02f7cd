/*
 * Manages employee assessment templates and their KPI items through TaskAssessTemplateManagerDAL,
 * turning DataTable rows into model objects and model objects into insert, update and delete
 * calls. Saving rewrites a template's KPI items from scratch: an existing template is updated and
 * all its items deleted, then the day, week and month lists are reinserted with generated codes.
 * Loading reads the items, splits them by period and takes each period's percentage from that
 * period's root item. Every public method rethrows CrmCustomException unchanged and logs any other
 * exception before rethrowing it as a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using System.Data;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 员工评估管理
    /// </summary>
    public class TaskAssessTemplateManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and shared by every method of this instance.
        /// </summary>
        TaskAssessTemplateManagerDAL DAL;
        /// <summary>
        /// The login user goes to the base class; CreateTaskAssess later reads
        /// CurrentUserInfo.TypeID as the creator of a new template.
        /// </summary>
        public TaskAssessTemplateManager(ZalvoLio.Model.LoginUserInfo user)
            : base(user)
        {
            DAL = new TaskAssessTemplateManagerDAL();
        }


        /// <summary>
        /// 员工模板列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<TaskAssessTemplateInfo> GetTaskAssessTemplateList(TaskAssessTemplateFilter filter)
        {
            try
            {
                int totalCount = 0;
                // A null or blank keyword becomes an empty string, so the DAL's LIKE pattern
                // becomes '%%' and matches every name; this writes back into the caller's filter
                // object.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }
                // totalCount counts all matching templates, while dt holds only the requested
                // page.
                DataTable dt = DAL.SelectTaskAssessTemplateList(filter, out totalCount);
                List<TaskAssessTemplateInfo> list = new List<TaskAssessTemplateInfo>();
                foreach (DataRow item in dt.Rows)
                {
                    list.Add(new TaskAssessTemplateInfo(item));
                }
                return new ListAndTotalCount<TaskAssessTemplateInfo> { TotalCount = totalCount, List = list };

            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // The new exception keeps only the message; the full exception and stack trace
                // exist only in the log entry written above.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 创建员工评估对象
        /// </summary>
        /// <returns></returns>
        public void CreateTaskAssess(TaskAssessTemplateInfo tat)
        {
            try
            {
                int templateId = 0;
                int j = 1;

                // A non-null ID means an existing template: its header is updated and all its KPI
                // items are deleted, so the lists below replace the old items rather than merge
                // with them.
                if (tat.ID != null)
                {
                    DAL.UpdateTaskAssessTemplate(tat);
                    DAL.DeleteTaskAssessKPI(tat.ID.Value);
                    templateId = tat.ID.Value;
                }
                else
                {
                    // New template: the current user's TypeID is stored as creator, and the
                    // identity of the inserted row comes back as the id.
                    templateId = DAL.InsertTaskAssessTemplate(this.CurrentUserInfo.TypeID, tat);
                }

                // Items are written only when a positive id is known; otherwise the lists are
                // ignored without error.
                if (templateId > 0)
                {

                    if (tat.DayKPIList != null && tat.DayKPIList.Count > 0)
                    {
                        foreach (TaskAssessKPIItemInfo taki in tat.DayKPIList)
                        {
                            // The item with the day root code keeps its TypeID and records its
                            // sibling count, Count - 1; every other item becomes its child with a
                            // three-digit suffix. Example: root plus two items gives the root
                            // SonNumber 2 and the others 001001001 and 001001002, in list order.
                            if (taki.TypeID == "001001")
                            {
                                taki.SonNumber = tat.DayKPIList.Count - 1;
                                taki.SonCounter = tat.DayKPIList.Count - 1;
                            }
                            else
                            {
                                taki.ParentID = "001001";
                                taki.TypeID = "001001" + j.ToString().PadLeft(3, '0');
                                j++;
                            }

                            // Items are inserted one by one in list order, and the code changes
                            // above also remain on the caller's objects.
                            DAL.InsertTaskAssessKPI(taki, templateId);
                        }
                    }

                    if (tat.WeekKPIList != null && tat.WeekKPIList.Count > 0)
                    {
                        // The suffix counter restarts for each period, so week children begin at
                        // 001002001.
                        j = 1;
                        foreach (TaskAssessKPIItemInfo taki in tat.WeekKPIList)
                        {
                            if (taki.TypeID == "001002")
                            {
                                taki.SonNumber = tat.WeekKPIList.Count - 1;
                                taki.SonCounter = tat.WeekKPIList.Count - 1;
                            }
                            else
                            {
                                taki.ParentID = "001002";
                                taki.TypeID = "001002" + j.ToString().PadLeft(3, '0');
                                j++;
                            }

                            DAL.InsertTaskAssessKPI(taki, templateId);
                        }
                    }

                    // Month items follow the same scheme under the root code 001003.
                    if (tat.MonthKPIList != null && tat.MonthKPIList.Count > 0)
                    {
                        j = 1;
                        foreach (TaskAssessKPIItemInfo taki in tat.MonthKPIList)
                        {
                            if (taki.TypeID == "001003")
                            {
                                taki.SonNumber = tat.MonthKPIList.Count - 1;
                                taki.SonCounter = tat.MonthKPIList.Count - 1;
                            }
                            else
                            {
                                taki.ParentID = "001003";
                                taki.TypeID = "001003" + j.ToString().PadLeft(3, '0');
                                j++;
                            }

                            DAL.InsertTaskAssessKPI(taki, templateId);
                        }
                    }

                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }



        /// <summary>
        /// 删除评估员工模板
        /// </summary>
        /// <returns></returns>
        public void TaskAssessTemplateRemove(int id)
        {
            try
            {
                // The template row and then every KPI item with that TempleteID are removed as two
                // separate commands; an id that matches nothing deletes nothing and raises no
                // error.
                DAL.DeleteTaskAssessTemplate(id);
                DAL.DeleteTaskAssessKPI(id);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取评估模板
        /// </summary>
        /// <param name="id">模板ID</param>
        /// <returns></returns>
        public TaskAssessTemplateInfo GetTaskAssessTemplateInfo(int id)
        {
            try
            {
                // Items are loaded first; a template with no items opens with empty KPI lists.
                List<TaskAssessKPIItemInfo> list = GetTaskAssessKPIList(id);
                // Zero rows, including when the creator has no employee row because the DAL query
                // uses an inner join, ends in a BusinessException with the not-found message.
                DataTable dt = DAL.GetTaskAssessTemplateInfo(id);
                if (dt == null || dt.Rows.Count <= 0)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASKTEMPLATE_NOTINFO);
                }

                TaskAssessTemplateInfo tal = new TaskAssessTemplateInfo(dt.Rows[0]);

                // FindAll returns an empty list rather than null, so an empty period skips only
                // its percentage assignment.
                tal.DayKPIList = list.FindAll(p => p.Type == TaskAssessType.Day);
                if (tal.DayKPIList != null && tal.DayKPIList.Count > 0)
                {
                    // The period's percentage comes from its root item; with no root in the list
                    // it is set to 0.
                    TaskAssessKPIItemInfo taki = tal.DayKPIList.Find(p => p.TypeID == "001001");
                    tal.DayPercentage = taki != null ? taki.Percentage : 0; 
                }

                tal.WeekKPIList = list.FindAll(p => p.Type == TaskAssessType.Week);
                if (tal.WeekKPIList != null && tal.WeekKPIList.Count > 0)
                {
                    TaskAssessKPIItemInfo taki = tal.WeekKPIList.Find(p => p.TypeID == "001002");
                    tal.WeekPercentage = taki != null ? taki.Percentage : 0; 
                }

                tal.MonthKPIList = list.FindAll(p => p.Type == TaskAssessType.Month);
                if (tal.MonthKPIList != null && tal.MonthKPIList.Count > 0)
                {
                    TaskAssessKPIItemInfo taki = tal.MonthKPIList.Find(p => p.TypeID == "001003");
                    tal.MonthPercentage = taki != null ? taki.Percentage : 0;
                }
                return tal;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取模板KPI项列表
        /// </summary>
        /// <param name="id">模板ID</param>
        /// <returns></returns>
        public List<TaskAssessKPIItemInfo> GetTaskAssessKPIList(int id)
        {
            try
            {
                List<TaskAssessKPIItemInfo> list = new List<TaskAssessKPIItemInfo>();
                // Rows arrive ordered by ID descending and keep that order in the list.
                DataTable dt = DAL.SelectTaskAssessKPIList(id);
                // A template without KPI rows gives an empty list.
                if (dt != null)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        list.Add(new TaskAssessKPIItemInfo(item));
                    }
                }

                return list;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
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
