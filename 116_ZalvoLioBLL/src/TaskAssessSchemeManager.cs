/*
 * Manages assessment schemes and their KPI items through one shared TaskAssessSchemeManagerDAL.
 * The KPI items of a scheme form two flat trees: daily items under root "001001" and weekly items
 * under root "001002". CreateTaskAssessScheme saves the scheme and rewrites these trees,
 * renumbering every child as the root id plus a three-digit serial. The read methods turn
 * DataTables into model objects. GetTaskAssessSchemeInfo puts together a full scheme from the
 * scheme list, its KPI items, its assessors and its examinees. Most methods pass
 * CrmCustomException through and log and wrap other errors as ProgramException; IsScorer and
 * GetFormId do no wrapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 考核方案管理
    /// </summary>
    public class TaskAssessSchemeManager : CrmBllBase
    {
        /// <summary>
        /// Created in the constructor and shared by every method except GetJoinedExamineeEmployee,
        /// which creates its own DAL.
        /// </summary>
        TaskAssessSchemeManagerDAL DAL;

        public TaskAssessSchemeManager()
        {
            this.DAL = new TaskAssessSchemeManagerDAL();
        }

        /// <summary>
        /// 初始化方案对象的计划KPI列表和计划完成KPI列表
        /// </summary>
        /// <param name="SchemeInfo"></param>
        private void IniSchemeKPIList(TaskAssessSchemeInfo SchemeInfo)
        {
            // Weekly items load first, then daily ones. Each list is replaced with a new empty
            // list before its null check, so after a throw the scheme keeps the empty list.
            DataTable dt = this.DAL.SelectSchemeKPIList(SchemeInfo.TypeID, TaskAssessType.WeekKPIType);

            SchemeInfo.WeekKPIList = new List<TaskAssessKPIItemInfo>();

            if (dt == null)
            {
                // A missing table is a business error here, while the public KPI readers treat it
                // differently.
                throw new BusinessException(UILang.ActionManage.TASKKPI_NOTINFO);
            }

            foreach (DataRow row in dt.Rows)
            {
                SchemeInfo.WeekKPIList.Add(new TaskAssessKPIItemInfo(row));
            }

            dt = this.DAL.SelectSchemeKPIList(SchemeInfo.TypeID, TaskAssessType.DayKPIType);

            SchemeInfo.DayKPIList = new List<TaskAssessKPIItemInfo>();

            if (dt == null)
            {
                throw new BusinessException(UILang.ActionManage.TASKKPI_NOTINFO);
            }

            foreach (DataRow row in dt.Rows)
            {
                SchemeInfo.DayKPIList.Add(new TaskAssessKPIItemInfo(row));
            }


        }

        /// <summary>
        /// 根据工作员工类型的编号获取员工考核方案
        /// </summary>
        /// <param name="schemeType">方案类型</param>
        /// <param name="examineeTypeid">员工职位类型编号</param>
        /// <returns></returns>
        public TaskAssessSchemeInfo GetKPIScheme(TaskAssessType schemeType, string examineeTypeid)
        {

            try
            {
                // When the examinee type has no scheme, null is returned and no KPI lists are
                // loaded.
                var row = this.DAL.SelectKPIScheme(schemeType, examineeTypeid);
                if (row == null)
                {
                    return null;
                }

                TaskAssessSchemeInfo schemeInfo = new TaskAssessSchemeInfo(row);

                // KPI loading uses the TypeID read from the row, and its BusinessException passes
                // through unchanged.
                this.IniSchemeKPIList(schemeInfo);

                return schemeInfo;

            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取考核方案分页列表
        /// </summary>
        /// <param name="filter">考核方案过滤器</param>
        /// <returns></returns>
        public ListAndTotalCount<TaskAssessSchemeInfo> GetTaskAssessSchemeList(TaskAssessSchemeFilter filter)
        {
            try
            {
                int total = 0;
                // Blank keywords are normalized to an empty string on the caller's filter object
                // itself.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }
                // total comes from the DAL through the out parameter and is not taken from the
                // number of rows in this page.
                DataTable dt = this.DAL.SelectSchemeList(filter, out total);
                List<TaskAssessSchemeInfo> list = new List<TaskAssessSchemeInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new TaskAssessSchemeInfo(row));
                }

                var retValue = new ListAndTotalCount<TaskAssessSchemeInfo>()
                {
                    TotalCount = total,
                    List = list
                };
                return retValue;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 创建或编辑考核方案
        /// </summary>
        /// <param name="schemeInfo"></param>
        public void CreateTaskAssessScheme(TaskAssessSchemeInfo schemeInfo)
        {
            try
            {
                string schemeTypeId = string.Empty;
                // A blank FinishMan is stored as an empty string, never null.
                schemeInfo.FinishMan = string.IsNullOrWhiteSpace(schemeInfo.FinishMan) ? string.Empty : schemeInfo.FinishMan;
                int serialnumber = 1;
                // A non-empty TypeID means an existing scheme: it is updated and all its KPI rows
                // are deleted so the loops below can insert them again. Otherwise the scheme is
                // inserted.
                if (!string.IsNullOrWhiteSpace(schemeInfo.TypeID))
                {
                    this.DAL.UpdateScheme(schemeInfo);
                    this.DAL.DeleteSchemeKPI(schemeInfo.TypeID);
                }
                else
                {
                    this.DAL.InsertScheme(schemeInfo);
                }
                schemeTypeId = schemeInfo.TypeID;
                // The id is read back after the insert, so KPI rows are written only if
                // InsertScheme leaves a non-empty TypeID on schemeInfo.
                if (!string.IsNullOrWhiteSpace(schemeTypeId))
                {
                    //插入计划KPI
                    if (schemeInfo.DayKPIList != null && schemeInfo.DayKPIList.Count > 0)
                    {
                        foreach (TaskAssessKPIItemInfo item in schemeInfo.DayKPIList)
                        {
                            // The root keeps its id and counts every other daily item as a child,
                            // so a list of four items gives the root 3.
                            if (item.TypeID == "001001")
                            {
                                item.SonNumber = item.SonCounter = schemeInfo.DayKPIList.Count - 1;
                            }
                            else
                            {
                                // Every non-root item is placed under the root and renumbered in
                                // list order, replacing its incoming id: the first child becomes
                                // "001001001" and the second "001001002". From the thousandth
                                // child on, the suffix has four digits.
                                item.ParentID = "001001";
                                item.TypeID = string.Format("{0}{1}", "001001", serialnumber.ToString().PadLeft(3, '0'));
                                item.SonNumber = item.SonCounter = 0;
                                serialnumber += 1;
                            }
                            // Items are inserted in list order, and the root need not come first
                            // because the serial advances only for children.
                            this.DAL.InsertTaskAssessKPI(item, schemeTypeId);
                        }
                    }
                    //插入计划完成KPI
                    if (schemeInfo.WeekKPIList != null && schemeInfo.WeekKPIList.Count > 0)
                    {
                        // The serial restarts at 1, so weekly children are numbered "001002001",
                        // "001002002", and so on, independently of the daily ones.
                        serialnumber = 1;
                        foreach (TaskAssessKPIItemInfo item in schemeInfo.WeekKPIList)
                        {
                            if (item.TypeID == "001002")
                            {
                                item.SonNumber = item.SonCounter = schemeInfo.WeekKPIList.Count - 1;
                            }
                            else
                            {
                                item.ParentID = "001002";
                                item.TypeID = string.Format("{0}{1}", "001002", serialnumber.ToString().PadLeft(3, '0'));
                                item.SonNumber = item.SonCounter = 0;
                                serialnumber += 1;
                            }
                            this.DAL.InsertTaskAssessKPI(item, schemeTypeId);
                        }
                    }
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取考核方案的KPI信息
        /// </summary>
        /// <param name="schemeTypeId">考核方案编号</param>
        /// <returns></returns>
        public ListAndTotalCount<TaskAssessKPIItemInfo> GetSchemeKPIList(string schemeTypeId)
        {
            try
            {
                // A null table gives an empty list, and TotalCount is always the number of items
                // returned.
                DataTable dt = this.DAL.SelectSchemeKPIList(schemeTypeId);
                List<TaskAssessKPIItemInfo> list = new List<TaskAssessKPIItemInfo>();
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new TaskAssessKPIItemInfo(row));
                    }
                }
                var retValue = new ListAndTotalCount<TaskAssessKPIItemInfo>()
                {
                    TotalCount = list.Count,
                    List = list
                };
                return retValue;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据考核方案编号和类型获取考核方案的KPI信息列表
        /// </summary>
        /// <param name="schemeTypeId">考核方案编号</param>
        /// <param name="KPIType">KPI类型</param>
        /// <returns></returns>
        public List<TaskAssessKPIItemInfo> GetSchemeKPIList(string schemeTypeId, TaskAssessType KPIType)
        {
            try
            {
                // Returns only the items of the requested KPI type for the scheme, in the order
                // the DAL gives them.
                DataTable dt = this.DAL.SelectSchemeKPIList(schemeTypeId, KPIType);
                List<TaskAssessKPIItemInfo> list = new List<TaskAssessKPIItemInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new TaskAssessKPIItemInfo(row));
                }

                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据编号获取考核方案详细信息
        /// </summary>
        /// <param name="typeId">考核方案编号</param>
        /// <returns></returns>
        public TaskAssessSchemeInfo GetTaskAssessSchemeInfo(string typeId)
        {
            try
            {
                // Loads every scheme as a single page of size int.MaxValue and finds the requested
                // id in memory.
                List<TaskAssessSchemeInfo> list = this.GetTaskAssessSchemeList(new TaskAssessSchemeFilter()
                {
                    Keywords = string.Empty,
                    PageIndex = 1,
                    PageSize = int.MaxValue
                }).List;
                // An unknown id returns a new, empty TaskAssessSchemeInfo instead of null.
                TaskAssessSchemeInfo Value = new TaskAssessSchemeInfo();
                if (list != null && list.Exists(p => p.TypeID == typeId))
                {
                    Value = list.Find(p => p.TypeID == typeId);
                    // The full KPI list is queried once for each type and then filtered by Type.
                    Value.DayKPIList = this.GetSchemeKPIList(typeId).List.FindAll(p => p.Type == TaskAssessType.DayKPIType);
                    // The daily percentage comes from the root item "001001" and is 0 when there
                    // are no daily items. A non-empty list without that root makes Find return
                    // null, and the call ends in ProgramException.
                    Value.DayPercentage = Value.DayKPIList.Count > 0 ? Value.DayKPIList.Find(p => p.TypeID == "001001").Percentage : 0;
                    Value.WeekKPIList = this.GetSchemeKPIList(typeId).List.FindAll(p => p.Type == TaskAssessType.WeekKPIType);
                    // The weekly percentage follows the same rule with root "001002".
                    Value.WeekPercentage = Value.WeekKPIList.Count > 0 ? Value.WeekKPIList.Find(p => p.TypeID == "001002").Percentage : 0;
                    Value.List_AssessPersonal = this.GetAssessPersonal(typeId);
                    Value.List_Examinee = this.GetExaminee(typeId);
                }
                return Value;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 通过方案编号获取考核员工信息
        /// </summary>
        /// <param name="typeId">方案编号</param>
        /// <returns></returns>
        public List<EmployeeInfo> GetAssessPersonal(string typeId)
        {
            try
            {
                List<EmployeeInfo> employees = new List<EmployeeInfo>();
                DataTable dt = this.DAL.SelectAssessPersonal(typeId);
                foreach (DataRow row in dt.Rows)
                {
                    employees.Add(new EmployeeInfo(row));
                }
                return employees;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断员工是否为评分人
        /// </summary>
        /// <param name="kpiTabTypeID"></param>
        /// <param name="employeetypeid">员工编号</param>
        /// <returns></returns>
        public bool IsScorer(string kpiTabTypeID, string employeetypeid)
        {
            // The result comes straight from the DAL, with no logging or wrapping.
            return this.DAL.IsScorer(kpiTabTypeID, employeetypeid);
        }

        /// <summary>
        /// 通过方案编号获取被考核员工信息
        /// </summary>
        /// <param name="typeId">方案编号</param>
        /// <returns></returns>
        public List<EmployeeInfo> GetExaminee(string typeId)
        {
            try
            {
                List<EmployeeInfo> employees = new List<EmployeeInfo>();
                DataTable dt = this.DAL.SelectExaminee(typeId);
                foreach (DataRow row in dt.Rows)
                {
                    employees.Add(new EmployeeInfo(row));
                }
                return employees;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 通过考核方案编号删除考核方案
        /// </summary>
        /// <param name="typeId">考核方案编号</param>
        public void SchemeRemove(string typeId)
        {
            try
            {
                this.DAL.DeleteScheme(typeId);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据方案来源和考核组种类型获取窗体ID
        /// </summary>
        /// <param name="sourcetype"></param>
        /// <param name="membertype"></param>
        /// <returns></returns>
        public int GetFormId(KPISchemeSourceType sourcetype, TaskMemberType membertype)
        {
            // The form id comes straight from the DAL, with no logging or wrapping.
            return this.DAL.SelectFormId(sourcetype, membertype);
        }

        /// <summary>
        /// 获取已加入考核方案的被考核员工，以逗号分隔
        /// </summary>
        /// <returns></returns>
        public string GetJoinedExamineeEmployee()
        {
            try
            {
                // Uses its own DAL instance, not the shared field.
                DataTable dt = new TaskAssessSchemeManagerDAL().SelectJoinExamineeEmployee();
                string result = "";
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // The first column of each row is joined with commas, so rows "E1" and
                        // "E2" give "E1,E2", and no rows give an empty string.
                        result += row[0].ToString() + ",";
                    }
                }
                // TrimEnd removes the trailing separator, and also any commas that end the last
                // value itself.
                return result.TrimEnd(',');
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
