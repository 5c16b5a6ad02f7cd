/*
 * Serves the logged-in user's personal home page: to-do items, plans, schedules, followed objects,
 * review notices, comments, birthdays, forum topics and column subscriptions, home-page tile
 * layouts, and per-user view settings. Each public method calls either the shared
 * PersonalManagerDAL instance, a DAL created for that call, or another business manager. Tabular
 * results are turned row by row into model objects, usually wrapped in a ListAndTotalCount. Most
 * queries are scoped by CurrentUserInfo.TypeID from the base class, and several string ids pass
 * through ReplaceSqlInjectChar before use. Most methods share one error pattern:
 * CrmCustomException is rethrown, and anything else is logged and rethrown as ProgramException.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.Template;

#endregion

namespace ZalvoLio.Business.UserHome
{
    /// <summary>
    ///     个人中心
    /// </summary>
    public class PersonalManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and reused by every method that goes through
        /// PersonalManagerDAL. Queries against other tables build their own DAL object for each
        /// call instead.
        /// </summary>
        private readonly PersonalManagerDAL Dal;

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="user"> 当前登录用户 </param>
        public PersonalManager(LoginUserInfo user)
            : base(user)
        {
            // The DAL is built here, after the base constructor has stored the login user, so
            // every later call can combine Dal with CurrentUserInfo.
            Dal = new PersonalManagerDAL();
        }

        /// <summary>
        ///     获取员工列字段
        /// </summary>
        /// <returns></returns>
        public Hashtable GetEmployeeFieldDisplayName()
        {
            // These are the only employee columns whose display names are looked up. Each one
            // becomes a key of the returned Hashtable when the template query returns a row for
            // it.
            var coTableFields = new[]
            {
                "SerialNumber", "Name", "Gender", "Birthday", "Duty", "Field2", "Email", "Telephone", "Fax", "Field1",
                "MobilePhone", "Description"
            };
            // Keys are CoTableField names and values are display labels. The method uses
            // Hashtable, not a typed dictionary, so callers must cast the values they read.
            var cfg = new Hashtable();
            try
            {
                // The query is limited to list-column field templates of the Employee object type
                // and to the fields named above. Each returned row gives one field name plus its
                // current and previous labels.
                foreach (DataRow rowValue in
                    new TemplateFieldManagerDAL().SelectFieldNameDicts(new FieldTemplateFilterBase
                    {
                        CobjectType = CrmBizObjectType.Employee,
                        FieldTemplateKeyType = FieldTemplateKeyType.ListColumn
                    },
                        coTableFields).Rows)
                {
                    var tagObjectValue = rowValue["TagObjectValue"].ToString();
                    // A blank or whitespace-only current label falls back to OldTagObjectName. For
                    // example, a row with TagObjectValue "" and OldTagObjectName "Mobile" maps its
                    // field to "Mobile".
                    if (string.IsNullOrWhiteSpace(tagObjectValue))
                    {
                        tagObjectValue = rowValue["OldTagObjectName"].ToString();
                    }

                    // Hashtable.Add throws on a key it already holds. If two rows carry the same
                    // CoTableField, the ArgumentException lands in the generic catch below and
                    // surfaces as ProgramException.
                    cfg.Add(rowValue["CoTableField"].ToString(), tagObjectValue);
                }
                return cfg;
            }
            catch (CrmCustomException)
            {
                // Domain exceptions raised lower down keep their type and stack trace because of
                // the bare throw, so callers can still tell business errors apart from unexpected
                // ones.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                // Any other exception is written to the log with the full exception text under the
                // UNKNOWN_ERROR prefix. Only its message travels on inside the new
                // ProgramException.
                throw new ProgramException(ex.Message);
            }
        }

        #region 个人工作提醒

        /// <summary>
        ///     获取工作提醒列表
        /// </summary>
        public ListAndTotalCount<TODOInfo> GetTODOList(string employeeID, int toDoType, int pageIndex, int pageSize,
            bool isMobile, bool isSetHeadPic, CrmBizObjectType? bizType, bool isGetContent = false)
        {
            try
            {
                var list = new List<TODOInfo>();
                // Paging, the mobile flag and the optional business-object filter are all passed
                // straight to the DAL. The application-wide IsEssenceCRM switch is also passed, so
                // the same arguments can yield different rows depending on the product edition in
                // use.
                var dt = Dal.SelectTODOList(employeeID, toDoType, pageIndex, pageSize, isMobile,
                    ModuleValidateManager.Instance.IsEssenceCRM, bizType);
                // A null or empty table leaves the list empty rather than failing. The total count
                // below is guarded the same way.
                if ((dt != null) && (dt.Rows.Count > 0))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new TODOInfo(dr));
                    }
                }
                //是否设置头像
                if (isSetHeadPic)
                {
                    var am = new AnnexManager(CurrentUserInfo);
                    var filter = new AnnexFilter { CobjectType = CrmBizObjectType.SysUser };
                    // Caches the head-picture path by creator id so each distinct creator is
                    // looked up only once. For example, five to-do items from two creators cause
                    // two annex queries; the other three items are filled from the cache.
                    var dicHeadPic = new Dictionary<string, string>();
                    foreach (var item in list)
                    {
                        if (dicHeadPic.ContainsKey(item.CreatorTypeID))
                        {
                            item.HeadPicture = dicHeadPic[item.CreatorTypeID];
                        }
                        else
                        {
                            // The single AnnexFilter object is reused and only its CobjectTypeID
                            // is changed before each lookup. The SysUser object type set at
                            // creation therefore stays in force for every query.
                            filter.CobjectTypeID = item.CreatorTypeID;
                            var lstAnnex = am.GetList(filter, true);
                            // Only the first annex returned is used. When there is no annex, or
                            // its path is blank, the item gets an empty string, and that empty
                            // string is cached too, so the creator is not queried again.
                            item.HeadPicture = lstAnnex != null && lstAnnex.Count > 0 &&
                                               !string.IsNullOrWhiteSpace(lstAnnex[0].FilePath)
                                ? lstAnnex[0].FilePath
                                : "";
                            dicHeadPic.Add(item.CreatorTypeID, item.HeadPicture);
                        }
                    }
                }
                //是否取得内容
                if (isGetContent)
                {
                    Dal.SetTodoInfoContent(list);
                }
                // The total is taken from the RecordCount column of the first row, which is
                // expected to repeat the full match count on every page. If the column is absent
                // or no rows came back, the total is 0, even though pageIndex may simply be past
                // the end.
                return new ListAndTotalCount<TODOInfo>
                {
                    TotalCount =
                        (dt != null) && (dt.Rows.Count > 0) && dt.Columns.Contains("RecordCount")
                            ? Convert.ToInt32(dt.Rows[0]["RecordCount"])
                            : 0,
                    List = list
                };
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
        ///     取得待办任务审核人或接收人信息列表
        /// </summary>
        /// <param name="mainObj"></param>
        /// <param name="objTypeId"></param>
        /// <param name="isCheckor"></param>
        /// <returns></returns>
        public List<FlowCoEmployeeInfo> GetTodoCheckOrReceiveList(CrmBizObjectType mainObj, string objTypeId,
            bool isCheckor)
        {
            try
            {
                var list = new List<FlowCoEmployeeInfo>();
                // The isCheckor flag selects, through the DAL, either the people who review the
                // pending item or the people who receive it, for the object named by mainObj and
                // objTypeId.
                var dt = Dal.SelectTodoCheckOrReceiveList(mainObj, objTypeId, isCheckor);
                if ((dt != null) && (dt.Rows.Count > 0))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new FlowCoEmployeeInfo(dr));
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
        ///     获取展开样式
        /// </summary>
        /// <returns></returns>
        public List<string> GetExpandStyles(TreeType ttype)
        {
            try
            {
                // Styles are stored per user and per tree. The tree is identified by the
                // configuration name from MapTreeCfgName, so the same TreeType must be used here
                // and in the append and remove methods to address the same set.
                var reader = Dal.SelectExpandStyles(CurrentUserInfo.TypeID, MapTreeCfgName(ttype));
                var names = new List<string>();
                while (reader.Read())
                {
                    // Rows whose Name is database NULL are skipped, so the result holds only real
                    // entries and may be shorter than the number of rows read.
                    if (reader["Name"] != DBNull.Value)
                    {
                        names.Add(reader["Name"].ToString());
                    }
                }
                // The reader is closed only after the whole result has been read. If Read or
                // ToString throws first, the catch blocks run without reaching these lines.
                reader.Close();
                reader.Dispose();
                return names;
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
        ///     追加展开样式
        /// </summary>
        /// <param name="typeid"></param>
        public void AppendExpandStyle(TreeType ttype, string typeid)
        {
            try
            {
                // Adds one node id to the current user's set of expanded nodes for the given tree.
                // GetExpandStyles reads that set back as Name values.
                Dal.InsertExpandStyle(CurrentUserInfo.TypeID, MapTreeCfgName(ttype), typeid);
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
        ///     移除展开样式
        /// </summary>
        public void RemoveExpandStyle(TreeType ttype, string typeid)
        {
            try
            {
                // Deletes the entry for this user, tree key and node id, the counterpart of
                // AppendExpandStyle.
                Dal.DeleteExpandStyle(CurrentUserInfo.TypeID, MapTreeCfgName(ttype), typeid);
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
        /// Translates a tree kind into the configuration name under which its expanded nodes are
        /// stored. For example, TreeType.Sales maps to "SaleTaskStyleExpand".
        /// </summary>
        private string MapTreeCfgName(TreeType ttype)
        {
            var cfgName = "";
            switch (ttype)
            {
                case TreeType.CustomerClass:
                    cfgName = "CustomerClassExpand";
                    break;
                case TreeType.Sales:
                    cfgName = "SaleTaskStyleExpand";
                    break;
                case TreeType.Service:
                    cfgName = "ServiceStyleExpand";
                    break;
            }
            // Any TreeType outside the three cases yields an empty string, and callers pass that
            // empty name to the DAL unchanged.
            return cfgName;
        }

        #endregion

        #region 标签页查询设置

        /// <summary>
        ///     清除自定义列宽配置
        /// </summary>
        public void ClearCustomColumnWidthCfg(string employeeTypeId)
        {
            try
            {
                // This method acts on the employee id passed in, not on CurrentUserInfo, so it can
                // clear another employee's column-width settings.
                Dal.ClearCustomColumnWidthCfg(employeeTypeId);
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
        ///     记录视图显示状态
        /// </summary>
        public void SaveViewSelectedItem(ViewSelectedItem ParaName, string Value)
        {
            try
            {
                // The setting key is the enum member's name as text. Renaming a ViewSelectedItem
                // member therefore changes the key and orphans values saved under the old name.
                Dal.SaveUserConfig(CurrentUserInfo.TypeID, ParaName.ToString(), Value);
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
        ///     获取视图显示状态
        /// </summary>
        public string GetViewSelectedItem(ViewSelectedItem ParaName)
        {
            try
            {
                // Reads back the value stored by SaveViewSelectedItem for the same enum member and
                // the current user. Whatever the DAL returns for a missing setting is passed
                // through unchanged.
                return Dal.GetUserConfig(CurrentUserInfo.TypeID, ParaName.ToString());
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

        #endregion

        #region 名言警句

        /// <summary>
        ///     随机获取一条名言警句
        /// </summary>
        public FamousWordsInfo GetRandomFamousWords()
        {
            try
            {
                // The randomly chosen record from the famous-words DAL is handed directly to the
                // FamousWordsInfo constructor, with no check here for an empty result.
                return new FamousWordsInfo(new FamousWordsManagerDAL().SelectRandomFamousWords());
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

        #endregion

        #region 工作计划制定提醒

        /// <summary>
        ///     检查任务是否存在
        /// </summary>
        /// <param name="CreatorTypeID"></param>
        /// <param name="taskType"></param>
        /// <param name="targetDate"></param>
        /// <returns></returns>
        private bool CheckTaskExists(string CreatorTypeID, TaskType taskType, DateTime targetDate)
        {
            try
            {
                // The creator id is sanitised before it reaches the task lookup. The three public
                // Check*Task wrappers rely on this step.
                CreatorTypeID = CreatorTypeID.ReplaceSqlInjectChar();
                var state = false;
                // Existence means GetMyTask returned an object for this creator, task type and
                // target date. The out state flag it also produces is discarded.
                return new MyTaskManager(CurrentUserInfo).GetMyTask(CreatorTypeID, taskType, targetDate, out state) !=
                       null;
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
        ///     检查月度计划是否存在
        /// </summary>
        /// <param name="creatorTypeID"></param>
        /// <param name="tartgetDate"></param>
        /// <returns></returns>
        public bool CheckMonthTask(string creatorTypeID, DateTime tartgetDate)
        {
            // Same lookup as CheckWeekTask and CheckDayTask, differing only in TaskType. Errors
            // arrive already wrapped by CheckTaskExists.
            return CheckTaskExists(creatorTypeID, TaskType.Month, tartgetDate);
        }

        /// <summary>
        ///     检查周计划是否存在
        /// </summary>
        /// <param name="creatorTypeID"></param>
        /// <param name="tartgetDate"></param>
        /// <returns></returns>
        public bool CheckWeekTask(string creatorTypeID, DateTime tartgetDate)
        {
            return CheckTaskExists(creatorTypeID, TaskType.Week, tartgetDate);
        }

        /// <summary>
        ///     检查日计划是否存在
        /// </summary>
        public bool CheckDayTask(string creatorTypeID, DateTime tartgetDate)
        {
            return CheckTaskExists(creatorTypeID, TaskType.Day, tartgetDate);
        }

        #endregion

        #region 今天安排

        /// <summary>
        ///     获取头像指定员工头像路径
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public string GetEmployeePhoto(string employeeTypeID)
        {
            try
            {
                // The id is sanitised before it is used as the annex owner for the SysUser object
                // type.
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                var lst =
                    new AnnexManager(CurrentUserInfo).GetList(new AnnexFilter
                    {
                        CobjectType = CrmBizObjectType.SysUser,
                        CobjectTypeID = employeeTypeID
                    });
                // When a user has several annexes, the greatest FilePath under default string
                // comparison is chosen. For example, "b.png" wins over "a.png". No annex gives an
                // empty string.
                return lst.Count > 0 ? lst.Max(annex => annex.FilePath) : "";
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
        ///     今日安排列表
        /// </summary>
        public ListAndTotalCount<ScheduleBaseInfo> GetTodaySchedulList(int pageIndex)
        {
            try
            {
                // Both bounds come from today's date on the server clock, converted by the
                // DateTimeExt helpers, so the window follows server time rather than the client's.
                var filter = new ScheduleFilter
                {
                    BeginDate = DateTimeExt.ToMorning(DateTime.Now.Date),
                    EndDate = DateTimeExt.ToLateNight(DateTime.Now.Date)
                };
                // Page size is fixed at 10 and an empty sort string is passed, so ordering is left
                // to ScheduleManager.
                return new ScheduleManager(CurrentUserInfo).GetMyScheduleList(filter, pageIndex, "", 10);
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
        ///     完成任务
        /// </summary>
        /// <param name="scheduleTypeID"></param>
        public void SetScheduleCompleted(string scheduleTypeID)
        {
            try
            {
                // The schedule id is sanitised and then marked completed through ScheduleManager,
                // which performs the update under the current user.
                scheduleTypeID = scheduleTypeID.ReplaceSqlInjectChar();
                new ScheduleManager(CurrentUserInfo).SetCompleted(scheduleTypeID);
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

        #endregion

        #region 未完成工作计划

        /// <summary>
        ///     检查新任务
        /// </summary>
        /// <param name="taskTypeID"></param>
        /// <returns></returns>
        public bool CheckNewTask(string taskTypeID)
        {
            try
            {
                // Returns true when SelectNewTask yields no rows for the id and false when at
                // least one row exists. The result is the inverse of "row found".
                return new MyTaskManageDAL().SelectNewTask(taskTypeID).Rows.Count == 0;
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
        ///     完成任务
        /// </summary>
        /// <param name="taskTypeID"></param>
        public void SetTaskCompleted(string taskTypeID)
        {
            try
            {
                taskTypeID = taskTypeID.ReplaceSqlInjectChar();
                // Sets the task's state to Completed through MyTaskManager after sanitising the
                // id, as the schedule version above does for schedules.
                new MyTaskManager(CurrentUserInfo).ChangeTaskCompleteState(taskTypeID,
                    TaskCompleteStateType.Completed);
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
        ///     获取未完成工作计划
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<MyTaskBaseInfo> GetTaskNotCompletedList(int pageIndex, int pageSize)
        {
            try
            {
                // The filter asks for the current user's own not-completed tasks of every task
                // style. It uses ClassID -1 and ReportType 1 as MyTaskManager expects them.
                var filter = new MyTaskFilter
                {
                    ReportType = 1,
                    Status = TaskCompleteStateType.NotCompleted,
                    ClassID = -1,
                    TaskStyle = (int)TaskType.All,
                    CreatorTypeIds = CurrentUserInfo.TypeID
                };
                // Newest tasks come first: the raw ORDER BY fragment sorts by the task alias's
                // CreateDate descending.
                return new MyTaskManager(CurrentUserInfo).GetMyTaskList(filter, pageIndex, pageSize, " a.CreateDate DESC ");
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

        #endregion

        #region 节日

        /// <summary>
        ///     取得农历日期
        /// </summary>
        public string GetLunarDate()
        {
            try
            {
                string tLunarDate;
                // The DAL supplies the lunar date through an out parameter, and that string is
                // returned unchanged.
                Dal.SelectLunarDate(out tLunarDate);
                return tLunarDate;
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

        #endregion

        #region 我关注的

        /// <summary>
        ///     取消关注
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="creatorTypeID"></param>
        public void CancelConcern(CrmBizObjectType objectType, string creatorTypeID)
        {
            try
            {
                // The id of the followed object is sanitised. The follow row is then deleted for
                // the current user, that object type and that id.
                creatorTypeID = creatorTypeID.ReplaceSqlInjectChar();
                new BasicObjectManagerDAL().DeleteConcern(CurrentUserInfo.TypeID, objectType, creatorTypeID);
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
        ///     我关注的列表
        /// </summary>
        public ListAndTotalCount<MyConcernInfo> GetConcernList(int pageIndex)
        {
            try
            {
                var recordCount = 0;
                // The DAL returns one page of followed objects and reports the full match count
                // through recordCount. The IsEssenceCRM switch can change which rows qualify.
                var dt = new BasicObjectManagerDAL().SelectConcernList(CurrentUserInfo.TypeID, pageIndex,
                    ModuleValidateManager.Instance.IsEssenceCRM, out recordCount);
                var result = new ListAndTotalCount<MyConcernInfo>
                {
                    List = new List<MyConcernInfo>(),
                    TotalCount = recordCount
                };
                foreach (DataRow row in dt.Rows)
                {
                    var info = new MyConcernInfo(row);
                    // The object-type text stored on each row is used as a key into the
                    // CrmBizObjectType name map to get a display name. That key must therefore
                    // match an enum member name.
                    info.ObjectTypeName =
                        (string)EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType))[info.ObjectType];
                    // Rows of type "BBS" always show "文章", replacing the name from the enum map,
                    // because this check runs after that lookup.
                    if (info.ObjectType == "BBS")
                        info.ObjectTypeName = "文章";
                    result.List.Add(info);
                }
                return result;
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

        #endregion

        #region 审核消息

        /// <summary>
        ///     获取当前用户未审核的消息
        /// </summary>
        public ListAndTotalCount<InspectNoticeInfo> GetInspectList()
        {
            try
            {
                // Not paged: TotalCount is just the number of rows returned, so it always equals
                // List.Count.
                var dt = new InspectManagerDAL().SelectInspectList(CurrentUserInfo.TypeID);
                var result = new ListAndTotalCount<InspectNoticeInfo>
                {
                    List = new List<InspectNoticeInfo>(),
                    TotalCount = dt != null ? dt.Rows.Count : 0
                };
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new InspectNoticeInfo(row));
                }
                return result;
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
        ///     获取当前用户已经处理的消息
        /// </summary>
        public ListAndTotalCount<InspectNoticeInfo> GetInspectedList()
        {
            try
            {
                // Mirrors GetInspectList but reads the current user's already-handled notices
                // instead of pending ones. TotalCount again equals the number of rows.
                var dt = new InspectManagerDAL().SelectInspectedList(CurrentUserInfo.TypeID);
                var result = new ListAndTotalCount<InspectNoticeInfo>
                {
                    List = new List<InspectNoticeInfo>(),
                    TotalCount = dt != null ? dt.Rows.Count : 0
                };
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new InspectNoticeInfo(row));
                }
                return result;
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
        ///     取消审核
        /// </summary>
        public void CancelInspect(string taskTypeID)
        {
            try
            {
                taskTypeID = taskTypeID.ReplaceSqlInjectChar();
                // The task id is sanitised and its review status is updated through the DAL. No
                // user id is passed, so the change is keyed by the task id alone.
                new InspectManagerDAL().UpdateInspectStatus(taskTypeID);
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

        #endregion

        #region 个人点评

        /// <summary>
        ///     根据点评类型获取点评信息
        /// </summary>
        public ListAndTotalCount<PostileInfo> GetPostileList(string postileType, int postDate, 
            int pageIndex, int postileRange = 0)
        {
            try
            {
                var recordCount = 0;
                // The comment type, date selector and page are passed to the DAL. The optional
                // postileRange defaults to 0, and the full count comes back through recordCount.
                var dt = Dal.SelectPostileList(CurrentUserInfo.TypeID, postileType, postDate, pageIndex, out recordCount, postileRange);
                var result = new ListAndTotalCount<PostileInfo>
                {
                    List = new List<PostileInfo>(),
                    TotalCount = recordCount
                };
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new PostileInfo(row));
                }
                return result;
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

        #endregion

        #region 生日提醒

        /// <summary>
        ///     获取选定日期内的生日信息
        /// </summary>
        public ListAndTotalCount<BirthdayInfo> GetBirthdayList(DateTime startDate, DateTime endDate)
        {
            try
            {
                // Both dates are passed as text from ToShortDateString, so their format follows
                // the server's current culture. The DAL's parsing must match that culture.
                var dt = Dal.SelectBirthdayList(CurrentUserInfo.TypeID, startDate.ToShortDateString(),
                    endDate.ToShortDateString());
                var result = new ListAndTotalCount<BirthdayInfo>
                {
                    List = new List<BirthdayInfo>(),
                    TotalCount = dt != null ? dt.Rows.Count : 0
                };
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new BirthdayInfo(row));
                }
                return result;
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

        #endregion

        #region

        /// <summary>
        ///     获取公司要闻
        /// </summary>
        /// <returns></returns>
        public List<BbsTopicSampleInfo> GetImportantTopicList()
        {
            try
            {
                // The two trailing zeros are passed to SelectImportantTopicList as given. The
                // result is not wrapped, so callers get a plain list with no total.
                var dt = new BBsTopicManagerDAL().SelectImportantTopicList(CurrentUserInfo.TypeID, 0, 0);
                var list = new List<BbsTopicSampleInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new BbsTopicSampleInfo(row));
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
        ///     获取最新发表的文章
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetNewTopicList(int columuStyleID, DateTime? tStartTime = null, DateTime? tEndTime = null)
        {
            try
            {
                // Delegates to BBsTopicManager, forwarding the column style and the optional time
                // window, where null means no bound is given here.
                return new BBsTopicManager(CurrentUserInfo).GetNewTopicList(columuStyleID,tStartTime,tEndTime);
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
        ///     写入Widget状态
        /// </summary>
        /// <param name="userConfig">Widget状态</param>
        public void SetWidgetStatus(UserConfigInfo userConfig)
        {
            try
            {
                // The whole UserConfigInfo is passed to the static UserConfigManager together with
                // the current user, and nothing is read back.
                UserConfigManager.UpdateConfig(CurrentUserInfo, userConfig);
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
        ///     获取最新回复文章
        /// </summary>
        /// <param name="diffDay">取值最近几日回复的文章</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetNewReplyList(int diffDay, bool tLoadday = false, DateTime? tStartTime = null, DateTime? tEndTime = null)
        {
            try
            {
                // This method has a single catch clause, so any exception from the forum manager,
                // CrmCustomException included, is logged and rethrown as ProgramException.
                return new BBsTopicManager(CurrentUserInfo).GetNewReplyList(diffDay, tLoadday, tStartTime, tEndTime);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///     取得置顶文章列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetTopTopicList(int columnStyleID,DateTime? tStartTime = null, DateTime? tEndTime = null)
        {
            try
            {
                // Pinned topics for one column, optionally limited by the time window. Paging and
                // totals come from BBsTopicManager.
                return new BBsTopicManager(CurrentUserInfo).GetTopTopicList(columnStyleID,tStartTime,tEndTime);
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
        /// 获取我的话题列表
        /// </summary>
        /// <param name="employeeTypeID">员工id</param>
        /// <param name="columnStyleID">栏目类型</param>
        /// <param name="isFormatEmotion">是否格式化表情</param>
        /// <param name="tStartTime">开始时间</param>
        /// <param name="tEndTime">结束时间</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetDayNewsToMobileList(string employeeTypeID, int columnStyleID, DateTime tStartTime, DateTime tEndTime,
            int pageIndex, int pageSize, bool isFormatEmotion = true)
        {
            try
            {
                var count = 0;
                // The query is scoped by CurrentUserInfo.TypeID and the column. The page and full
                // count come back through the out parameter.
                var dt = new BBsTopicManagerDAL().SelectDayNewsToMobileList(CurrentUserInfo.TypeID, columnStyleID, tStartTime, tEndTime, pageIndex, pageSize, out count);
                var result = new ListAndTotalCount<BbsTopicInfo>
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = count
                };
                foreach (DataRow dr in dt.Rows)
                {
                    result.List.Add(new BbsTopicInfo(dr));
                }
                var bbsmanager = new BBsTopicManager(CurrentUserInfo);
                // Abstract and mobile description are set on each item before emotion formatting,
                // so Txt2EmotionImg works on whatever values that step left in those three fields.
                result.List.ForEach(item =>
                {
                    bbsmanager.GetAbstractAndMobileDescption(item);
                    if (isFormatEmotion)
                    {
                        item.Description = EmotionResource.Txt2EmotionImg(item.Description);
                        item.MobileDescription = EmotionResource.Txt2EmotionImg(item.MobileDescription);
                        item.ClearHtmlAbstract = EmotionResource.Txt2EmotionImg(item.ClearHtmlAbstract);
                    }

                });

                //获取话题的权限和是否显示作者信息
                foreach (BbsTopicInfo t in result.List)
                {
                    // Reads single-character flags from the Right permission string at index 11
                    // and index 2. A "1" at either position sets the matching flag. For example, a
                    // string whose third character is "1" sets enableEssence.
                    bool enableOmmend = (!string.IsNullOrWhiteSpace(t.Right) && t.Right.Substring(11, 1) == "1");
                    bool enableEssence = (!string.IsNullOrWhiteSpace(t.Right) && t.Right.Substring(2, 1) == "1");
                    // Author details show when IsShowAuthor equals 1. Otherwise they show only to
                    // the topic's own creator.
                    t.ShowAuthor = (t.IsShowAuthor.HasValue && t.IsShowAuthor.Value == 1)
                        ? true
                        : t.CreatorTypeID == CurrentUserInfo.TypeID;
                    // Reply is allowed if either permission flag is set, the user is an
                    // administrator, or the user is the column master. Any one of these is enough.
                    t.EnableReply = enableOmmend || CurrentUserInfo.IsAdmin ||
                                    t.ColumnMaster == CurrentUserInfo.TypeID || enableEssence;
                }
                return result;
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
        ///     获取员工已关注的栏目列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<BbsNotify> GetOrderColumnList()
        {
            try
            {
                // The subscribed columns are listed for the current user without paging, so
                // TotalCount is the number of rows.
                var dt = Dal.SelectOrderColumnList(CurrentUserInfo.TypeID);
                var result = new ListAndTotalCount<BbsNotify>
                {
                    List = new List<BbsNotify>(),
                    TotalCount = dt != null ? dt.Rows.Count : 0
                };

                foreach (DataRow row in dt.Rows)
                {
                    var bn = new BbsNotify(row);
                    result.List.Add(bn);
                }
                return result;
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
        ///     获取当前登录用户己经关注或订阅过的栏目
        /// </summary>
        public ListAndTotalCount<BbsNotify> GetAllEssenceColumnList()
        {
            try
            {
                // The current user's id is sanitised here before the query.
                var dt = Dal.SelectAllEssenceColumnList(CurrentUserInfo.TypeID.ReplaceSqlInjectChar());
                // List is not assigned here, so adding rows depends on the default-constructed
                // result already holding a list.
                var result = new ListAndTotalCount<BbsNotify>();
                foreach (DataRow row in dt.Rows)
                {
                    var bn = new BbsNotify(row);
                    result.List.Add(bn);
                }
                // The total is set afterwards from the list that was built, so it counts exactly
                // the rows added.
                result.TotalCount = result.List.Count;
                return result;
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
        ///     获取我的话题列表
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetOrderTopicList(string columnTypeID, string columnRight, int flag)
        {
            try
            {
                // The column id, its permission string and flag are forwarded unchanged to
                // BBsTopicManager.GetOrderTopicList.
                return new BBsTopicManager(CurrentUserInfo).GetOrderTopicList(columnTypeID, columnRight, flag);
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
        ///     关注或订阅栏目
        /// </summary>
        public void AddOrderColumn(List<BbsNotify> notifyList)
        {
            try
            {

                // All existing subscriptions of the current user are removed first, so afterwards
                // the stored set matches notifyList exactly. An empty list leaves the user with
                // none.
                Dal.DeleteOrderColumn(CurrentUserInfo.TypeID);

                foreach (var notify in notifyList)
                { 
                    // Each entry keeps its own ExecuteFlag and ParameterValue. The order in which
                    // the inserts run follows the order of notifyList.
                    Dal.InsertOrderColumn(CurrentUserInfo.TypeID, notify.ColumnTypeID, notify.ExecuteFlag, notify.ParameterValue);
                }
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
        ///     栏目排序
        /// </summary>
        public void SetColumnOrder(List<BbsNotify> notifyList)
        {
            try
            {
                foreach (var notify in notifyList)
                {
                    // Unlike AddOrderColumn, nothing is deleted first, and every row is written
                    // with ExecuteFlag 1 regardless of the flag each entry carries.
                    Dal.InsertOrderColumn(CurrentUserInfo.TypeID, notify.ColumnTypeID, 1, notify.ParameterValue);
                }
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
        ///     我的话题删除订阅
        /// </summary>
        public void CancelTopicSubscription(string typeID, BbsTopicOperationType type)
        {
            try
            {
                // The whole string is sanitised before it is split. Ids are comma-separated, so
                // "a,b" leads to two TopicSetting calls with false. An empty string still yields
                // one call with "".
                typeID = typeID.ReplaceSqlInjectChar();
                string[] list = typeID.Split(',');
                foreach (string t in list)
                {
                    // A new BBsTopicManager is created for each id. If one call fails, ids after
                    // it are not processed.
                    new BBsTopicManager(CurrentUserInfo).TopicSetting(t, false, type);
                }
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
        ///     取得栏目列表
        /// </summary>
        public ListAndTotalCount<BbsNotify> GetSortColumnList()
        {
            try
            {
                // All sortable columns for the current user are returned without paging, and
                // TotalCount equals the number of rows.
                var dt = Dal.SelectSortColumnList(CurrentUserInfo.TypeID);
                var result = new ListAndTotalCount<BbsNotify>
                {
                    List = new List<BbsNotify>(),
                    TotalCount = dt != null ? dt.Rows.Count : 0
                };
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new BbsNotify(row));
                }

                return result;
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

        #endregion

        #region "我的关注"

        /// <summary>
        ///     获取话题内容
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> GetMyOrderList(int pageSize, int pageIndex)
        {
            try
            {
                var recordCount = 0;
                // The page size comes before the page index in this call, the reverse of most
                // paged methods here. The full count is returned through recordCount.
                var dt = Dal.SelectMyOrderList(CurrentUserInfo.TypeID, pageSize, pageIndex,
                    out recordCount);
                var result = new ListAndTotalCount<BbsTopicInfo>
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = dt != null ? recordCount : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    result.List.Add(new BbsTopicInfo(dr));
                }
                return result;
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
        ///     获取订阅明细列表
        /// </summary>
        public ListAndTotalCount<BbsNotify> GetColumnList(string columnTypeID)
        {
            try
            {
                // Subscription details for one column and the current user, not paged, so
                // TotalCount is the row count.
                var dt = Dal.SelectColumnList(CurrentUserInfo.TypeID, columnTypeID);
                var result = new ListAndTotalCount<BbsNotify>
                {
                    List = new List<BbsNotify>(),
                    TotalCount = dt != null ? dt.Rows.Count : 0
                };
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new BbsNotify(row));
                }
                return result;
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
        ///     获取旧的侧边栏订阅
        /// </summary>
        public ListAndTotalCount<BbsNotify> GetOldOrder()
        {
            try
            {
                // Reads the user's subscriptions stored in the older sidebar format, with the same
                // row-to-BbsNotify conversion as the other column lists.
                var dt = Dal.SelectOldOrder(CurrentUserInfo.TypeID);
                var result = new ListAndTotalCount<BbsNotify>
                {
                    List = new List<BbsNotify>(),
                    TotalCount = dt != null ? dt.Rows.Count : 0
                };
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new BbsNotify(row));
                }
                return result;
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

        #endregion

        #region 时间轴..

        /// <summary>
        ///     获取今天的任务量
        /// </summary>
        public ListAndTotalCount<TaskStatusInfo> GetTodayTask()
        {
            try
            {
                // Today's task figures for the current user, one TaskStatusInfo per row.
                // TotalCount is the row count.
                var dt = Dal.SelectTodayTask(CurrentUserInfo.TypeID);
                var list = new ListAndTotalCount<TaskStatusInfo>
                {
                    List = new List<TaskStatusInfo>(),
                    TotalCount = dt != null ? dt.Rows.Count : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new TaskStatusInfo(dr));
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

        #endregion

        #region 工作计划执行情况

        /// <summary>
        ///     获取三天内工作执行情况
        /// </summary>
        public ListAndTotalCount<ThreeDayWorkInfo> GetThreeDayWorkList(FilterBaseWithPager filter)
        {
            try
            {
                var list = new ListAndTotalCount<ThreeDayWorkInfo>();
                // The filter is passed into the DAL together with the user id and carries the
                // paging values.
                var dt = Dal.SelectThreeDayWorkList(filter, CurrentUserInfo.TypeID);
                // TotalCount is read from the filter only after the query has run. This order lets
                // a total that the DAL stores on the shared filter object reach the result;
                // reading it first would return the caller's value.
                list.TotalCount = filter.TotalCount;

                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new ThreeDayWorkInfo(dr));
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

        #endregion

        #region 超时工作计划

        /// <summary>
        ///     获取三天内超时工作计划
        /// </summary>
        public ListAndTotalCount<OverdueWorkInfo> GetOverdueWorkList(FilterBaseWithPager filter)
        {
            try
            {
                var list = new ListAndTotalCount<OverdueWorkInfo>();
                // Same pattern as GetThreeDayWorkList: the query runs first, then the total is
                // taken from the filter it was given.
                var dt = Dal.SelectOverdueWorkList(filter, CurrentUserInfo.TypeID);
                list.TotalCount = filter.TotalCount;

                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new OverdueWorkInfo(dr));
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
        #endregion

        #region 工作计划

        /// <summary>
        ///     获取我的工作计划（待完成与已完成）
        /// </summary>
        public MyWorkDetailInfo GetMyWork(MyWorkFilter filter)
        {
            try
            {
                var myWork = new MyWorkDetailInfo();
                var list = new ListAndTotalCount<MyWorkInfo>();
                // The DAL returns a DataSet with up to three tables, each checked separately: the
                // paged work items, a single row of summary counts, and the event-task list.
                var ds = Dal.SelectMyWork(filter, CurrentUserInfo.TypeID);
                // As in the other paged methods, the total is read from the filter after the query
                // so that any total written back by the DAL is used.
                list.TotalCount = filter.TotalCount;

                // MyWorkList is assigned only when the first table has rows. With no work items it
                // keeps the default value of MyWorkDetailInfo.
                if (ds.Tables.Count >= 1 && (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0))
                {
                    var dw = new List<MyWorkInfo>();
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        dw.Add(new MyWorkInfo(dr));
                    }
                    list.List = dw;
                    myWork.MyWorkList = list;
                }
                // Only the first row of the second table is read. Each count must come back as a
                // database int, because the direct cast fails on other numeric types or on DBNull.
                if (ds.Tables.Count >= 2 && (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0))
                {
                    var dr = ds.Tables[1].Rows[0];
                    myWork.MonthSurplusCount = (int)dr["MonthSurplusCount"];
                    myWork.MonthTotalCount = (int)dr["MonthTotalCount"];
                    myWork.WeekSurplusCount = (int)dr["WeekSurplusCount"];
                    myWork.WeekTotalCount = (int)dr["WeekTotalCount"];
                    myWork.EventTaskCount = (int)dr["eventTaskCount"];

                }

                // The third table fills EventTaskList using the same MyWorkInfo conversion. If it
                // is missing or empty, that property is left unset.
                if (ds.Tables.Count >= 3 && (ds.Tables[2] != null && ds.Tables[2].Rows.Count > 0))
                {
                    var dw = new List<MyWorkInfo>();
                    foreach (DataRow dr in ds.Tables[2].Rows)
                    {
                        dw.Add(new MyWorkInfo(dr));
                    }
                    myWork.EventTaskList = dw;
                }
                return myWork;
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

        #endregion

        #region 自定义模板

        /// <summary>
        ///     获取自定义模板的信息
        /// </summary>
        /// <param name="templetID"></param>
        /// <returns></returns>
        public PlatformTempletInfo GetPlatformTempletInfo(int templetID)
        {
            try
            {
                var dr = Dal.SelectPlatformTempletInfo(templetID);
                // A null row from the DAL, meaning no template with that id, gives a null result
                // instead of an exception.
                return dr == null ? null : new PlatformTempletInfo(dr);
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
        ///     获取自定义模板所有列表
        /// </summary>
        /// <returns></returns>
        public List<PlatformTempletInfo> GetPlatformTempletList()
        {
            try
            {
                var reList = new List<PlatformTempletInfo>();
                var dt = Dal.SelectPlatformTempletList();
                // A null or empty table gives an empty list, never null.
                if ((dt != null) && (dt.Rows.Count > 0))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        reList.Add(new PlatformTempletInfo(dr));
                    }
                }
                return reList;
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

        #endregion

        #region Metro小视图设置

        /// <summary>
        /// 设置Metro视图大小
        /// </summary>
        public void SetMetroSize(int userMetroID, MetroSizeType size)
        {
            try
            {
                // Changes the size of a single tile by its own id. No user id is passed, so the
                // row is addressed by userMetroID alone.
                Dal.UpdateMetroSize(userMetroID, size);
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
        /// 保存metro顺序
        /// </summary>
        /// <param name="order">顺序列表</param>
        public void SaveMetroOrder(string order)
        {
            try
            {
                // The whole order string is passed to the DAL as given. Its format is whatever
                // UpdateMetroOrder parses.
                Dal.UpdateMetroOrder(order);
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
        /// 取得单个自定义小视图内容
        /// </summary>
        /// <param name="userMetroID"></param>
        /// <returns></returns>
        public UserMetroInfo GetUserMetroInfo(int userMetroID)
        {
            try
            {
                // Returns null when no tile with that id exists, otherwise the mapped
                // UserMetroInfo.
                var dr = Dal.SelectUserMetroInfo(userMetroID);
                if (dr != null)
                {
                    return new UserMetroInfo(dr);
                }
                return null;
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
        /// 取得单个系统小视图内容
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public MetroModuleInfo GetSystemMetroInfo(int moduleId)
        {
            try
            {
                // Same lookup as for user tiles, but for a built-in module id mapped to
                // MetroModuleInfo. Null means not found.
                var dr = Dal.SelectSystemMetroInfo(moduleId);
                if (dr != null)
                {
                    return new MetroModuleInfo(dr);
                }
                return null;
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
        /// 移除自定义Metro模块
        /// </summary>
        /// <param name="userMetroID"></param>
        public void RemoveUserMetro(int userMetroID)
        {
            try
            {
                // Deletes the user tile by id only.
                Dal.DeleteUserMetro(userMetroID);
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
        /// 修改单个自定义小视图
        /// </summary>
        /// <param name="metro"></param>
        public void EditUserMetro(UserMetroInfo metro)
        {
            try
            {
                // The tile update and the insert below both pass the current user's id together
                // with the tile object.
                Dal.UpdateUserMetro(metro, CurrentUserInfo.TypeID);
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
        /// 增加自定义小视图
        /// </summary>
        /// <param name="metro"></param>
        public void InsertUserMetro(UserMetroInfo metro)
        {
            try
            {
                // Adds a new tile for the current user, built from the given UserMetroInfo.
                Dal.InsertUserMetro(metro, CurrentUserInfo.TypeID);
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
        /// 取得自定义小视图列表
        /// </summary>
        /// <returns></returns>
        public List<UserMetroInfo> GetUserMetroList()
        {
            try
            {
                // Tiles belonging to the current user. A null or empty table gives an empty list.
                var dt = Dal.SelectUserMetroList(CurrentUserInfo.TypeID);
                var result = new List<UserMetroInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        result.Add(new UserMetroInfo(dr));
                    }
                }

                return result;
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
        /// 取得系统小视图列表
        /// </summary>
        /// <returns></returns>
        public List<MetroModuleInfo> GetSystemMetroList()
        {
            try
            {
                // The parameterless overload lists every system tile. The overload below restricts
                // the list to one top-level menu.
                var dt = Dal.SelectSystemMetroList();
                List<MetroModuleInfo> result = new List<MetroModuleInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        result.Add(new MetroModuleInfo(dr));
                    }
                }

                return result;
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
        /// 获取系统小视图列表，工作台使用
        /// </summary>
        /// <param name="topLevel"></param>
        /// <returns></returns>
        public List<MetroModuleInfo> GetSystemMetroList(SystemMenuType topLevel)
        {
            try
            {
                // Passes the top-level menu type to the DAL so the workspace gets only the modules
                // under that menu, mapped the same way as above.
                var dt = Dal.SelectSystemMetroList(topLevel);
                var result = new List<MetroModuleInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        result.Add(new MetroModuleInfo(dr));
                    }
                }

                return result;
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

        #endregion
    }
}
