/*
 * Lists, saves, loads and deletes task assessment templates, each holding a day KPI list and a
 * week KPI list stored as KPI rows under the template id. One TaskAssessTemplateManagerDAL is
 * built in the constructor and used by every method. Saving writes the template row first, then
 * the KPI rows, giving each non-parent item a generated TypeID under its list's parent code,
 * 001001 or 001002. Loading reverses this by splitting the KPI rows by Type and reading each
 * list's percentage from its parent row. Custom exceptions pass through unchanged, while others
 * are logged and wrapped in a ProgramException.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 任务考核模版管理
    /// </summary>
    public class TaskAssessTemplateManager : CrmBllBase
    {
        /// <summary>
        /// Set only in the constructor and shared by every method of one instance.
        /// </summary>
        private TaskAssessTemplateManagerDAL DAL = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TaskAssessTemplateManager()
        {
            this.DAL = new TaskAssessTemplateManagerDAL();
        }

        /// <summary>
        /// 获取模版列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<TaskAssessTemplateInfo> GetTaskAssessTemplateList(TaskAssessTemplateFilter filter)
        {
            try
            {
                int totalCount = 0;
                // Blank or whitespace keywords are replaced with an empty string on the caller's
                // own filter object, so the DAL never receives null Keywords.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }
                // TotalCount is taken from the DAL's out value, not counted from the returned
                // rows, and both go into the result.
                DataTable dt = this.DAL.SelectTaskAssessTemplateList(filter, out totalCount);
                List<TaskAssessTemplateInfo> list = new List<TaskAssessTemplateInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new TaskAssessTemplateInfo(row));
                }
                return new ListAndTotalCount<TaskAssessTemplateInfo>() { TotalCount = totalCount, List = list };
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
        /// 创建评分模版
        /// </summary>
        /// <param name="tat"></param>
        public void CreateTaskAssess(TaskAssessTemplateInfo tat)
        {
            try
            {
                int templateID = 0;
                // sonCounter numbers the child items of one list, starting from 1.
                int sonCounter = 1;
                // With an ID this is an update: the template row is rewritten and all its KPI rows
                // deleted, so the loops below replace the KPI set in full. Without an ID, the id
                // returned by the insert is used.
                if (tat.ID.HasValue)
                {
                    this.DAL.UpdateTaskAssessTemplate(tat);
                    this.DAL.DeleteTaskAssessKPI(tat.ID.Value);
                    templateID = tat.ID.Value;
                }
                else
                {
                    templateID = this.DAL.InsertTaskAssessTemplate(tat);
                }

                // When the insert yields 0 or less, no KPI rows are written and no error is
                // raised.
                if (templateID > 0)
                {
                    //日考核
                    if (tat.DayKPIList != null && tat.DayKPIList.Count > 0)
                    {
                        foreach (TaskAssessKPIItemInfo tai in tat.DayKPIList)
                        {
                            // The parent row keeps TypeID 001001 and gets SonNumber and SonCounter
                            // set to the list size minus one, so every other entry counts as its
                            // child; a parent plus three items gives 3.
                            if (tai.TypeID == "001001")
                            {
                                tai.SonNumber = tai.SonCounter = tat.DayKPIList.Count - 1;
                            }
                            else
                            {
                                // Each other item is moved under 001001 and renumbered in list
                                // order, whatever TypeID it arrived with: three items become
                                // 001001001, 001001002 and 001001003. The items in tat are changed
                                // in place.
                                tai.ParentID = "001001";
                                tai.TypeID = "001001" + sonCounter.ToString().PadLeft(3, '0');
                                sonCounter++;
                            }
                            // Each item is inserted as soon as it is numbered, linked to
                            // templateID.
                            this.DAL.InsertTaskAssessKPI(tai, templateID);
                        }
                    }

                    //周考核
                    if (tat.WeekKPIList != null && tat.WeekKPIList.Count > 0)
                    {
                        // The counter is reset, so week children start again at 001002001 whatever
                        // the number of day items.
                        sonCounter = 1;
                        foreach (TaskAssessKPIItemInfo tai in tat.WeekKPIList)
                        {
                            if (tai.TypeID == "001002")
                            {
                                tai.SonNumber = tai.SonCounter = tat.WeekKPIList.Count - 1;
                            }
                            else
                            {
                                tai.ParentID = "001002";
                                tai.TypeID = "001002" + sonCounter.ToString().PadLeft(3, '0');
                                sonCounter++;
                            }
                            this.DAL.InsertTaskAssessKPI(tai, templateID);
                        }
                    }
                }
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
        /// 删除模版
        /// </summary>
        /// <param name="id"></param>
        public void TaskAssessTemplateRemove(int id)
        {
            try
            {
                // Both calls use the same id, because CreateTaskAssess stores KPI rows under the
                // template id.
                this.DAL.DeleteTaskAssessTemplate(id);
                this.DAL.DeleteTaskAssessKPI(id);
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
        /// 查询模板
        /// </summary>
        /// <param name="id"></param>
        public TaskAssessTemplateInfo GetTaskAssessTemplateInfo(int id)
        {
            try
            {
                // The KPIs are loaded first; a template with no KPI rows opens with empty KPI
                // lists.
                List<TaskAssessKPIItemInfo> li = this.GetTaskAssessKPIList(id);
                DataTable dt = this.DAL.GetTaskAssessTemplateInfo(id);
                // A null or empty table raises the TASKTEMPLATE_NOTINFO business error; otherwise
                // only the first row is used.
                if (dt == null || dt.Rows.Count <= 0)
                {
                    throw new BusinessException(UILang.ActionManage.TASKTEMPLATE_NOTINFO);
                }
                TaskAssessTemplateInfo ti = new TaskAssessTemplateInfo(dt.Rows[0]);
                // KPI rows are split by Type, and a row of any other Type ends up in neither list.
                ti.DayKPIList = li.FindAll(p =>
                {
                    return p.Type == TaskAssessType.DayAssess;
                });

                if (ti.DayKPIList != null && ti.DayKPIList.Count > 0)
                {
                    TaskAssessKPIItemInfo tai = ti.DayKPIList.Find(p =>
                    {
                        return p.TypeID == "001001";
                    });
                    // The day percentage is read from the parent row 001001, or is 0 when that row
                    // is missing; with no day items at all, DayPercentage stays as the row
                    // constructor set it.
                    ti.DayPercentage = tai != null ? tai.Percentage : 0.0f;
                }

                ti.WeekKPIList = li.FindAll(p =>
                {
                    return p.Type == TaskAssessType.WeekAssess;
                });

                if (ti.WeekKPIList != null && ti.WeekKPIList.Count > 0)
                {
                    TaskAssessKPIItemInfo tai = ti.WeekKPIList.Find(p =>
                    {
                        return p.TypeID == "001002";
                    });
                    // Same rule for the week list, using parent row 001002.
                    ti.WeekPercentage = tai != null ? tai.Percentage : 0.0f;
                }
                return ti;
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
        /// 查询KPI列表
        /// </summary>
        /// <param name="id"></param>
        public List<TaskAssessKPIItemInfo> GetTaskAssessKPIList(int id)
        {
            try
            {
                List<TaskAssessKPIItemInfo> li = new List<TaskAssessKPIItemInfo>();
                // Rows are converted in the order the DAL returns them, and
                // GetTaskAssessTemplateInfo keeps that order within each list.
                DataTable dt = this.DAL.SelectTaskAssessKPIList(id);
                // A template without KPI rows gives an empty list.
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        li.Add(new TaskAssessKPIItemInfo(row));
                    }
                }
                return li;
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
