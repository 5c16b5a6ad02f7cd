/*
 * Provides the business layer for task assessment schemes: reading, listing, creating, updating,
 * copying and deleting schemes, together with their day, week and month KPI items and their two
 * person ranges, with every database call going through a TaskAssessSchemeManagerDAL. KPI items
 * form a two-level tree under the root codes "001001" (day), "001002" (week) and "001003" (month).
 * CreateTaskAssessScheme renumbers each child as its root code plus a three-digit index, and
 * GetTaskAssessSchemeInfo reads the tree back by taking the root's Percentage and keeping only the
 * children. Most wrapped methods rethrow CrmCustomException unchanged, and log and wrap any other
 * exception as ProgramException. Several queries are scoped by CurrentUserInfo.TypeID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.LogManage;
using System.Data;
using ZalvoLio.Common.Resources;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// Holds one data access object per instance, and takes the logged-in user through the
    /// CrmBllBase constructor; the user's TypeID is passed to several queries.
    /// </summary>
    public class TaskAssessSchemeManager : CrmBllBase
    {
        #region 构造
        /// <summary>
        /// Created once in the constructor and shared by every method except
        /// GetJoinedExamineeEmployee, which builds its own instance.
        /// </summary>
        private TaskAssessSchemeManagerDAL DAL;
        public TaskAssessSchemeManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new TaskAssessSchemeManagerDAL();
        }
        #endregion
      
        /// <summary>
        /// 获取被考核者、考核者是否已经存在的信息
        /// </summary>
        /// <param name="kpiTypeID"></param>
        /// <param name="xml"></param>
        /// <param name="employee"></param>
        /// <param name="duty"></param>
        /// <param name="department"></param>
        public void CheckExamineExists(string kpiTypeID, string xml, out  string employee, out string duty, out  string department)
        {
            // The out values are filled only by SelectExamineExists; this method adds nothing
            // except the shared exception handling.
            try
            {
                DAL.SelectExamineExists(kpiTypeID, xml, out  employee, out  duty, out  department);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                // Custom exceptions are rethrown with a bare throw, so callers get the original
                // type and stack trace.
                throw;
            }
            catch (Exception e)
            {
                // The full exception, stack trace included, goes only to the log; the
                // ProgramException thrown next carries just the message text.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

        /// <summary>
        /// Wraps the single row returned for the KPI type and item ID in a TaskAssessKPIItemInfo.
        /// </summary>
        public TaskAssessKPIItemInfo GetKPIItem(string kpiTypeID, string itemTypeID)
        {
            try
            {
                return new TaskAssessKPIItemInfo(DAL.SelectKPIItem(kpiTypeID, itemTypeID));
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Fills the three KPI lists of a scheme from three queries run in the order week, day,
        /// month, each scoped by the scheme TypeID, the current user and the examinee. Each list is
        /// replaced with a new empty list before its null check. A null week table therefore throws
        /// with WeekKPIList empty and the day and month lists untouched. This method is only called
        /// from GetKPIScheme, after the scheme header has been built.
        /// </summary>
        private void IniSchemeKPIList(TaskAssessSchemeInfo SchemeInfo, string examineeTypeID)
        {
            DataTable dt = DAL.SelectSchemeKPIList(SchemeInfo.TypeID,  TaskAssessType.Week, CurrentUserInfo.TypeID, examineeTypeID);
            SchemeInfo.WeekKPIList = new List<TaskAssessKPIItemInfo>();
            // A null table means no KPI data, which is reported as a BusinessException carrying
            // the TASKKPI_NOTINFO text. An empty table with no rows passes and leaves the list
            // empty.
            if (dt == null)
            {
                throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASKKPI_NOTINFO);
            }
            foreach (DataRow dr in dt.Rows)
            {
                SchemeInfo.WeekKPIList.Add(new TaskAssessKPIItemInfo(dr));
            }

            DataTable dt1 = DAL.SelectSchemeKPIList(SchemeInfo.TypeID, TaskAssessType.Day, CurrentUserInfo.TypeID, examineeTypeID);
            SchemeInfo.DayKPIList = new List<TaskAssessKPIItemInfo>();
            if (dt1 == null)
            {
                throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASKKPI_NOTINFO);
            }
            foreach (DataRow dr in dt1.Rows)
            {
                SchemeInfo.DayKPIList.Add(new TaskAssessKPIItemInfo(dr));
            }
            DataTable dt2 = DAL.SelectSchemeKPIList(SchemeInfo.TypeID, TaskAssessType.Month, CurrentUserInfo.TypeID, examineeTypeID);
            SchemeInfo.MonthKPIList = new List<TaskAssessKPIItemInfo>();
            if (dt2 == null)
            {
                throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASKKPI_NOTINFO);
            }
            foreach (DataRow dr in dt2.Rows)
            {
                SchemeInfo.MonthKPIList.Add(new TaskAssessKPIItemInfo(dr));
            }
        }

        /// <summary>
        /// 获取绩效考评方案信息
        /// </summary>
        /// <param name="examineeTypeid"></param>
        /// <param name="kpiType"></param>
        /// <param name="targetDate"></param>
        /// <returns></returns>
        public TaskAssessSchemeInfo GetKPIScheme(string examineeTypeid, TaskType? kpiType, DateTime? targetDate)
        {
            try
            {
                DataRow dr = DAL.SelectKPIScheme(examineeTypeid, kpiType, targetDate);
                if (dr == null)
                    return null;
                TaskAssessSchemeInfo SchemeInfo = new TaskAssessSchemeInfo(dr);
                IniSchemeKPIList(SchemeInfo, examineeTypeid);
                return SchemeInfo;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据过滤条件，获取符合条件的绩效考评方案实体列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<TaskAssessSchemeInfo> GetTaskAssessSchemeList(TaskAssessSchemeFilter filter)
        {
            try
            {
                // A null or whitespace keyword is turned into an empty string on the caller's
                // filter object before the query runs.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                    filter.Keywords = string.Empty;
                DataTable dt = DAL.SelectSchemeList(CurrentUserInfo.TypeID, filter);
                List<TaskAssessSchemeInfo> list = new List<TaskAssessSchemeInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new TaskAssessSchemeInfo(dr));
                }
                // TotalCount is read from the filter after SelectSchemeList has run, not from
                // list.Count. The reported total therefore comes from whatever value the filter
                // holds after the query, and it can be larger than the page of rows returned.
                return new ListAndTotalCount<TaskAssessSchemeInfo>()
                {
                    TotalCount = filter.TotalCount,
                    List = list
                };
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>根据用户选择的考评方案复制KPI考评方案信息</summary>
        /// <param name="oldTypeID">KPI考评方案的编号</param>
        /// <param name="newTypeID">KPI考评方案的编号</param>
        public void CopyKPITemplate(string oldTypeID, string newTypeID)
        {
            try
            {
                DAL.InsertKPITemplate(oldTypeID, newTypeID);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 创建考核方案
        /// </summary>
        /// <param name="schemeInfo">考核方案信息</param>
        /// <param name="isCopy">是否复制</param>
        public void CreateTaskAssessScheme(TaskAssessSchemeInfo schemeInfo, bool isCopy)
        {
            try
            {
                string typeId = string.Empty;
                string oldTypeId = string.Empty;
                // A null or whitespace FinishMan is stored as an empty string.
                schemeInfo.FinishMan = string.IsNullOrWhiteSpace(schemeInfo.FinishMan)?string.Empty:schemeInfo.FinishMan;
                // Counter for the three-digit child suffix; it starts at 1 for the day list and is
                // reset to 1 before the week and month lists.
                int index = 1;

                if (isCopy)
                {
                    // The source ID is taken before InsertScheme runs, because the copy at 218
                    // uses schemeInfo.TypeID as read after the insert as its target.
                    oldTypeId = schemeInfo.TypeID;
                }

                // A non-blank TypeID without isCopy updates the existing scheme, and deletes its
                // KPI items so the loops below can insert them again. A blank TypeID, or any copy,
                // inserts a new scheme.
                if (!string.IsNullOrWhiteSpace(schemeInfo.TypeID) && !isCopy)            //修改逻辑               
                {
                    DAL.UpdateScheme(CurrentUserInfo.TypeID, schemeInfo);
                    // Only the KPI items are deleted here; the assess and examine ranges further
                    // down are inserted without a matching delete on this path.
                    DAL.DeleteSchemeKPI(schemeInfo.TypeID);
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.UPDATE, CrmBizObjectType.TaskAssess, "考评方案名称：" + schemeInfo.Name);
                }
                else
                {
                    DAL.InsertScheme(CurrentUserInfo.TypeID, schemeInfo);

                    if (isCopy && !string.IsNullOrWhiteSpace(oldTypeId) && !string.IsNullOrWhiteSpace(schemeInfo.TypeID))
                    {
                        CopyKPITemplate(oldTypeId, schemeInfo.TypeID);
                    }
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.ADD, CrmBizObjectType.TaskAssess, "考评方案名称：" + schemeInfo.Name);
                }

                // Read after the branch so that it holds the ID left on schemeInfo by the update
                // or the insert; when it is blank, no KPI items or ranges are written.
                typeId = schemeInfo.TypeID;

                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    //创建KPI
                    if (schemeInfo.DayKPIList != null && schemeInfo.DayKPIList.Count > 0)
                    {
                        foreach (TaskAssessKPIItemInfo Info in schemeInfo.DayKPIList)
                        {
                            // The root item keeps its code and gets SonNumber and SonCounter equal
                            // to the list count minus one, wherever it sits in the list. Every
                            // other item is renumbered under it. For example, a root plus three
                            // items gives the root 3, and the others become 001001001, 001001002
                            // and 001001003 in list order, whatever IDs they came with.
                            if (Info.TypeID == "001001")
                            {
                                Info.SonNumber = Info.SonCounter = schemeInfo.DayKPIList.Count - 1;
                            }
                            else
                            {
                                Info.ParentID = "001001";
                                // PadLeft pads but never truncates: index 7 gives "007", 12 gives
                                // "012" and 1000 gives "1000".
                                Info.TypeID = "001001" + index.ToString().PadLeft(3, '0');
                                Info.SonNumber = Info.SonCounter = 0;
                                index++;
                            }

                            // Items are inserted one at a time in list order, each right after its
                            // IDs are set.
                            DAL.InsertTaskAssessKPI(Info, typeId);
                        }
                    }
                    if (schemeInfo.WeekKPIList != null && schemeInfo.WeekKPIList.Count > 0)
                    {
                        index = 1;
                        foreach (TaskAssessKPIItemInfo Info in schemeInfo.WeekKPIList)
                        {
                            // Same numbering as the day list under root 001002: for example, a
                            // root plus two items gives SonNumber 2 and children 001002001 and
                            // 001002002.
                            if (Info.TypeID == "001002")
                            {
                                Info.SonNumber = Info.SonCounter = schemeInfo.WeekKPIList.Count - 1;
                            }
                            else
                            {
                                Info.ParentID = "001002";
                                Info.TypeID = "001002" + index.ToString().PadLeft(3, '0');
                                Info.SonNumber = Info.SonCounter = 0;
                                index++;
                            }

                            DAL.InsertTaskAssessKPI(Info, typeId);
                        }
                    }
                    if (schemeInfo.MonthKPIList != null && schemeInfo.MonthKPIList.Count > 0)
                    {
                        index = 1;
                        foreach (TaskAssessKPIItemInfo Info in schemeInfo.MonthKPIList)
                        {
                            // Same numbering as the day list, under root 001003.
                            if (Info.TypeID == "001003")
                            {
                                Info.SonNumber = Info.SonCounter = schemeInfo.MonthKPIList.Count - 1;
                            }
                            else
                            {
                                Info.ParentID = "001003";
                                Info.TypeID = "001003" + index.ToString().PadLeft(3, '0');
                                Info.SonNumber = Info.SonCounter = 0;
                                index++;
                            }

                            DAL.InsertTaskAssessKPI(Info, typeId);
                        }
                    }
                    //创建查看人员范围
                    if (schemeInfo.AssessList != null && schemeInfo.AssessList.Count > 0)
                    {
                        // Ranges are written only when their list is non-empty; a null or empty
                        // list leaves the table alone.
                        DAL.InsertAssess(schemeInfo.AssessList, typeId);
                    }
                    //创建开通人员范围
                    if (schemeInfo.ExamineList != null && schemeInfo.ExamineList.Count > 0)
                    {
                        DAL.InsertExamine(schemeInfo.ExamineList, typeId);
                    }
                }
            }
            catch(ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询方案KPI指标
        /// </summary>
        /// <param name="schemeTypeId">方案编号</param>
        /// <param name="examineeTypeID">被考核者</param>
        /// <returns>实体列表</returns>
        public ListAndTotalCount<TaskAssessKPIItemInfo> GetSchemeKPIList(string schemeTypeId, string examineeTypeID)
        {
            try
            {
                DataTable dt = DAL.SelectSchemeKPIList(schemeTypeId, CurrentUserInfo.TypeID, examineeTypeID);
                List<TaskAssessKPIItemInfo> list = new List<TaskAssessKPIItemInfo>();
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new TaskAssessKPIItemInfo(dr));
                    }
                }
                return new ListAndTotalCount<TaskAssessKPIItemInfo>()
                {
                    TotalCount = list.Count,
                    List = list
                };
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询方案KPI指标
        /// </summary>
        /// <param name="schemeTypeId">方案编号</param>
        /// <param name="KPIType">KPI类型</param>
        /// <param name="examineeTypeID">被考核者</param>
        /// <returns>实体列表</returns>
        public List<TaskAssessKPIItemInfo> GetSchemeKPIList(string schemeTypeId, TaskAssessType KPIType, string examineeTypeID)
        {
            try
            {
                DataTable dt = DAL.SelectSchemeKPIList(schemeTypeId, KPIType, CurrentUserInfo.TypeID, examineeTypeID);
                List<TaskAssessKPIItemInfo> list = new List<TaskAssessKPIItemInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new TaskAssessKPIItemInfo(dr));
                }
                return list;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查看详情，返回绩效考评方案信息
        /// </summary>
        /// <param name="typeId">绩效考评方案编号</param>
        /// <returns>绩效考评方案信息</returns>
        public TaskAssessSchemeInfo GetTaskAssessSchemeInfo(string typeId, string examineeTypeid)
        {
            try
            {
                DataRow dr = DAL.SelectKPI(typeId);
                if (dr != null)
                {
                    TaskAssessSchemeInfo Info = new TaskAssessSchemeInfo(dr);

                    List<TaskAssessKPIItemInfo> KPIList = GetSchemeKPIList(typeId, examineeTypeid).List;
                    // Each type is split in three steps: keep the items of that type, take the
                    // Percentage of its root item, then keep only the items whose ParentID is the
                    // root. For example, a day root at 40 with two children gives DayPercentage 40
                    // and a DayKPIList of the two children, with the root left out.
                    Info.DayKPIList = KPIList.FindAll(p => { return p.Type == TaskAssessType.Day; });
                    // The percentage is 0 only when no item of this type exists; otherwise it is
                    // read from the item whose TypeID is the root code.
                    Info.DayPercentage = Info.DayKPIList.Count > 0 ? Info.DayKPIList.Find(p => { return p.TypeID == "001001"; }).Percentage : 0;
                    Info.DayKPIList = Info.DayKPIList.FindAll(p => { return p.ParentID == "001001"; });
                    Info.WeekKPIList = KPIList.FindAll(p => { return p.Type == TaskAssessType.Week; });
                    Info.WeekPercentage = Info.WeekKPIList.Count > 0 ? Info.WeekKPIList.Find(p => { return p.TypeID == "001002"; }).Percentage : 0;
                    Info.WeekKPIList = Info.WeekKPIList.FindAll(p => { return p.ParentID == "001002"; });
                    Info.MonthKPIList = KPIList.FindAll(p => { return p.Type == TaskAssessType.Month; });
                    Info.MonthPercentage = Info.MonthKPIList.Count > 0 ? Info.MonthKPIList.Find(p => { return p.TypeID == "001003"; }).Percentage : 0;
                    Info.MonthKPIList = Info.MonthKPIList.FindAll(p => { return p.ParentID == "001003"; });
                    // Both ranges are looked up by the TypeID read from the scheme row, not by the
                    // typeId argument.
                    Info.AssessList = GetAssessPersonal(Info.TypeID);
                    Info.ExamineList = GetExaminee(Info.TypeID);
                    return Info;
                }
                else
                {
                    return null;
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询指定考评方案的考核范围.
        /// </summary>
        /// <param name="typeId">考评方案编号</param>
        /// <returns>考核范围实体类型</returns>
        public List<TaskAssessRangeInfo> GetAssessPersonal(string typeId)
        {
            try
            {
                List<TaskAssessRangeInfo> SchemePersonal = new List<TaskAssessRangeInfo>();
                DataTable dt = DAL.SelectAssess(typeId);
                foreach (DataRow dr in dt.Rows)
                {
                    SchemePersonal.Add(new TaskAssessRangeInfo(dr));
                }
                return SchemePersonal;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Passes the question straight to the DAL with no try block, so its exceptions reach the
        /// caller without being logged or wrapped.
        /// </summary>
        public bool IsScorer(string kpiTabTypeID, string scorerTypeID, string examineeTypeID)
        {
            return DAL.IsScorer(kpiTabTypeID, scorerTypeID,examineeTypeID);
        }

        /// <summary>
        /// 查询指定考评方案开通的人员范围
        /// </summary>
        /// <param name="typeId">考评方案编号</param>
        /// <returns>人员范围实体</returns>
        public List<TaskAssessRangeInfo> GetExaminee(string typeId)
        {
            try
            {
                List<TaskAssessRangeInfo> Examinee = new List<TaskAssessRangeInfo>();
                DataTable dt = DAL.SelectExaminee(typeId);
                foreach (DataRow dr in dt.Rows)
                {
                    Examinee.Add(new TaskAssessRangeInfo(dr));
                }
                return Examinee;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除绩效考评方案
        /// </summary>
        /// <param name="typeId">绩效考评方案编号</param>
        public void SchemeRemove(string typeId)
        {
            try
            {
                // The log entry, which records only the typeId, is written only if DeleteScheme
                // returns without throwing.
                DAL.DeleteScheme(typeId);
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.DELETE, CrmBizObjectType.TaskAssess, "删除考评方案TypeID:" + typeId);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据数据源类型，考核对象类型，查询对应的表单
        /// </summary>
        /// <param name="sourcetype">数据源类型</param>
        /// <param name="membertype">数据源对象类型</param>
        /// <returns>如果存在，返回表单的编号，否则返回系统默认编号 0</returns>
        public int GetFormId(KPISchemeSourceType sourcetype, TaskMemberType membertype)
        {
            // Looks up the form for the current user's TypeID, source type and member type. It is
            // not wrapped, so failures propagate as raised.
            return DAL.SelectFormId(CurrentUserInfo.TypeID, sourcetype, membertype);
        }

        /// <summary>
        /// Joins the first column of every row into one comma-separated string, with no scoping by
        /// the current user. Rows "a" and "b" build "a,b,", and TrimEnd then gives "a,b". No rows,
        /// or a null table, give an empty string.
        /// </summary>
        public string GetJoinedExamineeEmployee()
        {
            try
            {
                DataTable data = new TaskAssessSchemeManagerDAL().SelectJoinExamineeEmployee();
                string users = "";
                if (data != null && data.Rows.Count > 0)
                {
                    foreach (DataRow r in data.Rows)
                    {
                        users += r[0].ToString()+",";
                    }
                }
                // TrimEnd removes every trailing comma, including any that ends the last value
                // itself.
                return users.TrimEnd(',');
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
