/*
 * Serves an employee's personal workspace from the business layer. A process-wide cache of
 * per-employee-type user configurations is built lazily. GetUserConfig assembles one from stored
 * parameter values, then adds interaction and sales-task co-object items, each filtered by the
 * global customer or sales configuration. UpdateConfig saves to the database and then calls
 * LoadConfig, which rebuilds the entry and stores it through the Configs singleton. Most instance
 * methods pass string IDs through ReplaceSqlInjectChar, call a DAL or another manager, and map
 * DataTable rows into model objects wrapped in ListAndTotalCount. Most methods rethrow
 * CrmCustomException unchanged, and log any other exception before rethrowing it as
 * ProgramException with code -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using UILang = ZalvoLio.Common.Resources.UILang;
using System.Data;
using System.Collections.Concurrent;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// Static members hold the shared configuration cache, and instance members work through the
    /// Dal field or through DAL and manager objects created per call.
    /// </summary>
    public class PersonalManager : CrmBllBase
    {
        #region UserConfig

        /// <summary>
        /// Holds the one cache shared by the whole process; it stays null until the first read of
        /// Configs creates it.
        /// </summary>
        private static UserConfigCollections _instance = null;

        //单例锁
        private static object s_lock = new object();

        //缓存整个方法
        public static UserConfigCollections Configs
        {
            get
            {
                // Once the cache exists, readers return here without taking the lock, so
                // steady-state access costs no synchronization.
                if (_instance != null)
                {
                    return _instance;
                }

                // Double-checked locking: two threads can both see null above, but only the first
                // one inside the lock creates the collection, and the second sees it set on the
                // inner check.
                lock (s_lock)
                {
                    if (_instance == null)
                    {
                        var config = new UserConfigCollections();
                        // Interlocked.Exchange publishes the reference atomically with a full
                        // memory barrier, so a thread taking the lock-free path above never sees a
                        // half-built collection.
                        System.Threading.Interlocked.Exchange(ref _instance, config);
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 员工类型的用户配置管理
        /// 替换字典Dictionary(string key ...)
        /// </summary>
        public class UserConfigCollections
        {
            /// <summary>
            /// The constructor is internal, so outside this assembly Configs is the only way to
            /// reach a collection, and every caller shares the same one.
            /// </summary>
            internal UserConfigCollections()
            {
                _cache = new ConcurrentDictionary<string, UserConfigInfo>();
            }

            /// <summary>
            /// Keys are employee type IDs compared with the default string equality, which is
            /// ordinal and case-sensitive, so "A1" and "a1" are separate entries.
            /// </summary>
            private ConcurrentDictionary<string, UserConfigInfo> _cache;

            //[] 索引器，相当于属性方法，只是把属性名换成方法名 this [参数]
            public UserConfigInfo this[string userTypeId]
            {
                get
                {
                    // An unknown key returns null instead of throwing, so callers must null-check;
                    // a null key makes ContainsKey throw ArgumentNullException.
                    if ((_cache.ContainsKey(userTypeId)))
                        return _cache[userTypeId];
                    return null;
                }

                set
                {
                    // The update factory ignores the old value and returns the new one, so the
                    // last writer wins. Assigning null is allowed; afterwards Contains reports
                    // true while the indexer returns null, the same result as a missing key.
                    _cache.AddOrUpdate(userTypeId, value, (key, oldconfig) => { return value; });
                }
            }

            public void Remove(string userTypeId)
            {
                UserConfigInfo userConfig;
                // A missing key is ignored, and the removed value is discarded. Nothing here
                // reloads the entry, so the indexer returns null until LoadConfig or the setter
                // runs again.
                _cache.TryRemove(userTypeId, out userConfig);
            }

            public void Clear()
            {
                // Empties the cache for every employee type at once; entries come back only
                // through later LoadConfig or setter calls.
                _cache.Clear();
            }

            public bool Contains(string UserTypeId)
            {
                return _cache.ContainsKey(UserTypeId);
            }
        }

        /// <summary>
        /// 获取员工类型的用户配置
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <returns></returns>
        public static UserConfigInfo GetUserConfig(string EmployeeTypeID)
        {
            // Always reads from the database and never consults or writes the cache; LoadConfig is
            // the method that stores the result.
            try
            {
                // The DAL returns parameter name to config item for the names that
                // UserConfigInfo.GetParameterNames lists, scoped to this employee type. The
                // ConcurrentDictionary constructor copies those pairs, so later edits to paramDict
                // do not reach the config.
                Dictionary<string, ConfigItemInfo> paramDict = new PersonalManagerDAL().GetUserConfig(UserConfigInfo.GetParameterNames(), EmployeeTypeID);
                UserConfigInfo user = new UserConfigInfo(EmployeeTypeID, new System.Collections.Concurrent.ConcurrentDictionary<string, ConfigItemInfo>(paramDict));

                #region 互动设置
                var dal = new BasicObjectManagerDAL();
                // The result is read below by index: slot 0 supplies the user's choices for
                // interaction items and slot 1 for sales-task items, so it must hold at least two
                // entries in that order. Each slot maps a co-object item ID to the user's checked
                // value.
                var mDict = dal.SelectCoObjectItems(new CrmBizObjectType[] { CrmBizObjectType.ActivityTask, CrmBizObjectType.OpptyTask }, 1, EmployeeTypeID);

                user.InterunitCoObjectItems = new List<CoObjectConfigItemInfo>();
                // An item is kept only if it is checked in the global customer configuration and
                // also has a user-level row in slot 0. Example: global A (checked), B (unchecked),
                // C (checked) with slot 0 = {A: true, B: true} gives only A, with UserChecked
                // true; B fails the global filter and C has no user row.
                var items = ConfigBuilder.Create<CustomerConfigInfo>(true).CoObjectList.FindAll(item => item.Checked);
                foreach (var item in items)
                {
                    if (mDict[0].ContainsKey(item.ID))
                    {
                        // Copies the global item's fields and takes only UserChecked from the
                        // user-level map; UserVisibled still comes from the global item.
                        user.InterunitCoObjectItems.Add(new CoObjectConfigItemInfo()
                        {
                            Checked = item.Checked,
                            CnName = item.CnName,
                            EnName = item.EnName,
                            ID = item.ID,
                            Order = item.Order,
                            Required = item.Required,
                            Type = item.Type,
                            UserChecked = mDict[0][item.ID],
                            UserVisibled = item.UserVisibled
                        });
                    }
                }
                #endregion

                #region 销售任务设置
                // Sales-task items follow the same two-step filter, against the global sales
                // configuration and slot 1.
                user.SalesTaskCoObjectItems = new List<CoObjectConfigItemInfo>();
                items = ConfigBuilder.Create<SalesConfigInfo>(true).CoObjectList.FindAll(item => item.Checked);
                foreach (var item in items)
                {
                    if (mDict[1].ContainsKey(item.ID))
                    {
                        user.SalesTaskCoObjectItems.Add(new CoObjectConfigItemInfo()
                        {
                            Checked = item.Checked,
                            CnName = item.CnName,
                            EnName = item.EnName,
                            ID = item.ID,
                            Order = item.Order,
                            Required = item.Required,
                            Type = item.Type,
                            UserChecked = mDict[1][item.ID],
                            UserVisibled = item.UserVisibled
                        });
                    }
                }
                #endregion

                return user;
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace for domain exceptions, which pass
                // through without logging.
                throw;
            }
            catch (Exception ex)
            {
                // A static method cannot use the instance Logger, so a new CrmLogger is created.
                // The full exception text goes only into the log; the rethrown ProgramException
                // carries just the message and code -1.
                new CrmLogger().Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        //更新缓存用户配置
        public static void UpdateConfig(UserConfigInfo newConfig)
        {
            // Saves first and then reloads. Reloading before the save would cache the old values.
            // If the save throws, the cached entry is left unchanged.
            try
            {
                new PersonalManagerDAL().UserConfigUpdate(newConfig);
                // The entry is rebuilt from the database instead of caching newConfig directly, so
                // the cached object gets co-object lists filtered against the current global
                // configuration. If this reload fails after a successful save, the cache keeps its
                // previous entry.
                LoadConfig(newConfig.UserTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                new CrmLogger().Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        //加载用户配置
        public static void LoadConfig(string EmployeeTypeID)
        {
            // GetUserConfig runs fully before the indexer assignment, so if it throws, the
            // previous cache entry for this type is left in place; on success the entry is
            // replaced whole.
            Configs[EmployeeTypeID] = GetUserConfig(EmployeeTypeID);
        }

        /// <summary>
        /// 移除用户配置
        /// </summary>
        /// <param name="userTypeId"></param>
        public static void RemoveUserConfig(string userTypeId)
        {
            // Removes only this type's entry. Configs creates the cache on first use, so calling
            // this before anything is loaded does nothing.
            Configs.Remove(userTypeId);
        }

        public static void Clear()
        {
            // Drops every employee type's cached configuration; the collection itself stays
            // allocated.
            Configs.Clear();
        }
        #endregion

        /// <summary>
        /// Per-instance DAL used by a few methods; many other methods create a new
        /// PersonalManagerDAL on each call.
        /// </summary>
        PersonalManagerDAL Dal;

        /// <summary>
        /// Each PersonalManager owns its own Dal, so instances share no DAL state.
        /// </summary>
        public PersonalManager()
        {
            Dal = new PersonalManagerDAL();
        }

        public Hashtable GetEmployeeFieldDisplayName()
        {
            // Twelve Employee table columns whose display labels are looked up; a column missing
            // from the template simply has no key in the result.
            string[] fieldNames = new string[] { "SerialNumber", "Name", "Gender", "Birthday", "Duty", "Field2",
                                                "Email", "Telephone", "Fax", "Field1", "MobilePhone", "Description" };
            Hashtable hash = new Hashtable();
            try
            {
                // Reads labels from the Employee edit-field template, limited to the column names
                // listed above.
                DataTable dt = new TemplateFieldManagerDAL().SelectFieldNameDicts(
                    new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Employee, FieldTemplateKeyType = FieldTemplateKeyType.EditField },
                    fieldNames);
                foreach (DataRow dr in dt.Rows)
                {
                    // The configured label wins; when it is empty or only whitespace, the older
                    // object name is used. Example: TagObjectValue "  " and OldTagObjectName
                    // "Mobile" gives "Mobile".
                    String fieldValue = dr["TagObjectValue"].ToString();
                    if (String.IsNullOrWhiteSpace(fieldValue))
                    {
                        fieldValue = dr["OldTagObjectName"].ToString();
                    }
                    // Hashtable.Add throws ArgumentException on a duplicate CoTableField, and the
                    // catch below turns that into a ProgramException, so the query must return
                    // each column at most once.
                    hash.Add(dr["CoTableField"].ToString(), fieldValue);
                }

                return hash;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取待办事项List
        /// </summary>
        /// <param name="employeeID">当前员工ID</param>
        /// <param name="toDoType">待办事项类型</param>
        /// <returns></returns>
        public ListAndTotalCount<TODOInfo> GetTODOList(string employeeID, int toDoType, int pageIndex, int pageSize, bool isMobile)
        {
            // Paged to-do query. The list holds only the requested page, while TotalCount is meant
            // to describe the whole result.
            try
            {
                var list = new List<TODOInfo>();
                var dt = Dal.SelectTODOList(employeeID, toDoType, pageIndex, pageSize, isMobile);

                // A null or empty table yields an empty list rather than an exception.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new TODOInfo(dr));
                    }
                }

                // The total is read from the RecordCount column of the first row only. Example: if
                // page 3 returns 5 rows and row 0 has RecordCount 25, TotalCount is 25 while List
                // has 5 items. With no rows or no such column, the total is 0.
                return new ListAndTotalCount<TODOInfo>()
                {
                    TotalCount = (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount")) ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public List<FlowCoEmployeeInfo> GetTodoCheckOrReceiveList(CrmBizObjectType mainObj, String objTypeId, Boolean isCheckor)
        {
            // Returns the flow employees for the given object and object-type ID; isCheckor is
            // passed straight through to select which list the DAL reads. A null or empty table
            // gives an empty list.
            try
            {
                var list = new List<FlowCoEmployeeInfo>();
                var dt = Dal.SelectTodoCheckOrReceiveList(mainObj, objTypeId, isCheckor);

                if (dt != null && dt.Rows.Count > 0)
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询客户分类的展开状态
        /// </summary>
        /// <param name="ttype"></param>
        /// <returns></returns>
        public List<string> GetExpandStyles(TreeType ttype)
        {
            // The tree type is first mapped to a stored setting name, and the reader returns the
            // expanded node names saved under it.
            try
            {
                var reader = Dal.SelectExpandStyles(MapTreeCfgName(ttype));
                List<string> list = new List<string>();

                while (reader.Read())
                {
                    // Rows whose Name is DBNull are skipped, so the list holds only non-null names
                    // and may be shorter than the row count.
                    if (reader["Name"] != DBNull.Value)
                    {
                        list.Add(reader["Name"].ToString());
                    }
                }

                // The reader is closed and disposed after the loop, so its connection is released
                // before the list is returned.
                reader.Close();

                reader.Dispose();

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        //增加展开的客户分类记录
        public void AppendExpandStyle(TreeType ttype, String typeid)
        {
            // Records one node as expanded under the setting name mapped from ttype; the DAL
            // receives typeid unchanged.
            try
            {
                Dal.InsertExpandStyle(MapTreeCfgName(ttype), typeid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        //移除客户分类的展开记录
        public void RemoveExpandStyle(TreeType ttype,String typeid)
        {
            // Removes one node's expanded record under the same mapped name that AppendExpandStyle
            // uses, so the two calls must be given the same tree type.
            try
            {
                Dal.DeleteExpandStyle(MapTreeCfgName(ttype), typeid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Maps a tree type to a stored setting name. Only three tree types are handled; any other
        /// value yields an empty string, which callers pass on to the DAL as the name.
        /// </summary>
        private String MapTreeCfgName(TreeType ttype)
        {
            var name = "";
            switch (ttype)
            {
                case TreeType.InterunitStyle:
                    name = "CustomerClassExpand";
                    break;
                case TreeType.SaleTaskCategory:
                    name = "SaleTaskStyleExpand";
                    break;
                case TreeType.ServiceCategory:
                    name = "ServiceStyleExpand";
                    break;
            }
            return name;
        }

        /// <summary>
        /// 清除个性化列宽间距设置
        /// </summary>
        /// <param name="employeeTypeId"></param>
        public void ClearCustomColumnWidthCfg(String employeeTypeId)
        {
            try
            {
                // Delegates directly to the instance Dal with the employee type ID as given.
                Dal.ClearCustomColumnWidthCfg(employeeTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

       /// <summary>
        /// 获取一条随机名言
       /// </summary>
       /// <returns></returns>
        public FamousWordsInfo GetRandomFamousWords()
        {
            try
            {
                // Whatever the DAL returns is handed to the FamousWordsInfo constructor; the
                // random choice itself happens below this layer.
                return new FamousWordsInfo(new FamousWordsManagerDAL().SelectRandomFamousWords());
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据任务类型查询当前用户的任务是否有数据
        /// </summary>
        /// <param name="CreatorTypeID">当前用户ID</param>
        /// <param name="taskType">任务类型（月，周，日）</param>
        /// <param name="tartgetDate">目标月份（如：2013-06-25）</param>
        /// <returns></returns>
        private Boolean CheckTaskExists(string CreatorTypeID, TaskType taskType, DateTime tartgetDate)
        {
            // Shared by the month, week and day checks below. A task exists exactly when
            // MyTaskManager.GetMyTask returns a non-null task.
            try
            {
                // The ID is cleaned through ReplaceSqlInjectChar before it reaches MyTaskManager.
                CreatorTypeID = CreatorTypeID.ReplaceSqlInjectChar();
                return new MyTaskManager().GetMyTask(CreatorTypeID, taskType, tartgetDate) != null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据任务类型查询当前用户的月任务是否有数据
        /// </summary>
        /// <param name="creatorTypeID">当前用户ID</param>
        /// <param name="tartgetDate">目标月份（如：2013-06-25）</param>
        /// <returns></returns>
        public Boolean CheckMonthTask(string creatorTypeID, DateTime tartgetDate)
        {
            // Checks the month task that contains tartgetDate; the date is passed as given and
            // only TaskType decides the period.
            return CheckTaskExists(creatorTypeID, TaskType.Month, tartgetDate);
        }

        /// <summary>
        /// 根据任务类型查询当前用户的周任务是否有数据
        /// </summary>
        /// <param name="creatorTypeID">当前用户ID</param>
        /// <param name="tartgetDate">目标周（如：2013-06-25）</param>
        /// <returns></returns>
        public Boolean CheckWeekTask(string creatorTypeID, DateTime tartgetDate)
        {
            // Same check with TaskType.Week; any date inside the target week can be passed.
            return CheckTaskExists(creatorTypeID, TaskType.Week, tartgetDate);
        }

        /// <summary>
        /// 根据任务类型查询当前用户的日任务是否有数据
        /// </summary>
        /// <param name="creatorTypeID">当前用户ID</param>
        /// <param name="tartgetDate">目标日期（如：2013-06-25）</param>
        /// <returns></returns>
        public Boolean CheckDayTask(string creatorTypeID, DateTime tartgetDate)
        {
            // Same check with TaskType.Day for the given date.
            return CheckTaskExists(creatorTypeID, TaskType.Day, tartgetDate);
        }

        /// <summary>
        /// 获取当前用户图片
        /// </summary>
        /// <param name="employeeTypeID">当前用户ID</param>
        /// <returns></returns>
        public string GetEmployeePhoto(string employeeTypeID)
        {
            try
            {
                // Photos are annexes of type EmployeePhoto keyed by the cleaned employee type ID.
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                var AnnexList = new AnnexManager().GetList(new AnnexFilter()
                    {
                        CobjectType = CrmBizObjectType.EmployeePhoto,
                        CobjectTypeID = employeeTypeID
                    });

                // When several photos exist, the one with the greatest FilePath under the default
                // string comparison is returned, not the newest by date. Example: ".../a.jpg" and
                // ".../b.jpg" gives ".../b.jpg". With no photos the result is the empty string.
                return (AnnexList.Count > 0) ? AnnexList.Max(annex => annex.FilePath) : "";
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取更多的当前用户日程
        /// </summary>
        /// <param name="pageIndex">取的页码</param>
        /// <returns></returns>
        public ListAndTotalCount<ScheduleBaseInfo> GetTodaySchedulList(int pageIndex)
        {
            try
            {
                // Today's range uses the server's local date: ToMorning marks its start and
                // ToLateNight its end. No employee ID is supplied here; only the date range and
                // page index are passed.
                var filter = new ScheduleFilter()
                {
                    BeginDate = DateTime.Now.Date.ToMorning(),
                    EndDate = DateTime.Now.Date.ToLateNight()
                };
                // The third argument is an empty string, passed as is to GetMyScheduleList.
                return new ScheduleManager().GetMyScheduleList(filter, pageIndex, "");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 设置ID为scheduleTypeID的日程状态为已处理
        /// </summary>
        /// <param name="scheduleTypeID">日程ID</param>
        public void SetScheduleCompleted(string scheduleTypeID)
        {
            try
            {
                // The ID is cleaned and then handed to ScheduleManager.SetCompleted.
                scheduleTypeID = scheduleTypeID.ReplaceSqlInjectChar();
                new ScheduleManager().SetCompleted(scheduleTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 判断是否有最新任务
        /// </summary>
        /// <param name="taskTypeID">工作计划ID</param>
        /// <returns></returns>
        public bool CheckNewTask(string taskTypeID)
        {
            try
            {
                // The result is true exactly when SelectNewTask returns zero rows for this ID, and
                // false when it returns one or more.
                return new MyTaskManageDAL().SelectNewTask(taskTypeID).Rows.Count == 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 将工作计划ID为taskTypeID的工作计划状态设置成已完成
        /// </summary>
        /// <param name="taskTypeID">工作计划ID</param>
        public void SetTaskCompleted(string taskTypeID)
        {
            try
            {
                taskTypeID = taskTypeID.ReplaceSqlInjectChar();
                // Sets the task's state to Completed through MyTaskManager; the ID is cleaned
                // first.
                new MyTaskManager().ChangeTaskCompleteState(taskTypeID, TaskCompleteStateType.Completed);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取更多的当前用户工作任务
        /// </summary>
        /// <param name="creatorTypeID">创建人ID</param>
        /// <param name="pageIndex">取的页码</param>
        /// <returns></returns>
        public ListAndTotalCount<MyTaskBaseInfo> GetTaskNotCompletedList(String creatorTypeID, int pageIndex, int pageSize)
        {
            try
            {
                creatorTypeID = creatorTypeID.ReplaceSqlInjectChar();
                // Lists the creator's not-completed tasks with fixed filter values: ReportType 1,
                // ClassID -1 and TaskStyle 0. The order string is a raw SQL fragment that sorts
                // newest first on the column qualified by alias a.
                return new MyTaskManager().GetMyTaskList(new MyTaskFilter()
                    {
                        ReportType = 1,
                        Status = TaskCompleteStateType.NotCompleted,
                        ClassID = -1, TaskStyle = 0,
                        CreatorTypeIds = creatorTypeID
                    }, pageIndex, pageSize, " a.CreateDate DESC ");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取农历日期
        /// </summary>
        /// <returns></returns>
        public string GetLunarDate()
        {
            try
            {
                string LunarDate;
                // The lunar date comes back through an out parameter and is returned as the DAL
                // sets it; no formatting happens here.
                new PersonalManagerDAL().SelectLunarDate(out LunarDate);
                return LunarDate;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 取消关注，删除当前用户ID为creatorTypeID，
        /// 并且关注对象类型为objectType的DB_Person_Concern关注记录
        /// </summary>
        /// <param name="objectType">关注对象类型</param>
        /// <param name="creatorTypeID">当前用户ID</param>
        public void CancelConcern(CrmBizObjectType objectType, String creatorTypeID)
        {
            try
            {
                creatorTypeID = creatorTypeID.ReplaceSqlInjectChar();
                // Deletes through BasicObjectManagerDAL with the cleaned creator ID and the object
                // type as given.
                new BasicObjectManagerDAL().DeleteConcern(objectType, creatorTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取当前用户关注列表
        /// </summary>
        /// <param name="creatorTypeID">当前用户ID</param>
        /// <returns></returns>
        public ListAndTotalCount<MyConcernInfo> GetConcernList(string creatorTypeID, int pageIndex)
        {
            try
            {
                int TotalCount = 0;
                creatorTypeID = creatorTypeID.ReplaceSqlInjectChar();
                // TotalCount comes from the DAL's out parameter, so it counts all matching
                // concerns while the table holds one page.
                DataTable dt = new BasicObjectManagerDAL().SelectConcernList(creatorTypeID, pageIndex, out TotalCount);
                ListAndTotalCount<MyConcernInfo> concernList = new ListAndTotalCount<MyConcernInfo>();
                concernList.List = new List<MyConcernInfo>();
                concernList.TotalCount = TotalCount;
                MyConcernInfo info;

                foreach (DataRow dr in dt.Rows)
                {
                    info = new MyConcernInfo(dr);
                    // The object type string in each row is used as a key into the enum-name
                    // dictionary for CrmBizObjectType, and the looked-up value is cast to string
                    // for display.
                    info.ObjectTypeName = (string)EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType))[info.ObjectType];
                    // The BBS type always shows the fixed label 文章. The enum lookup above still
                    // runs first, so BBS must also be a key in that dictionary.
                    if (info.ObjectType == "BBS")
                    {
                        info.ObjectTypeName = "文章";
                    }

                    concernList.List.Add(info);
                }

                return concernList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取待查阅的巡查通知
        /// </summary>
        /// <param name="viewPeopleID">查阅人ID</param>
        /// <returns></returns>
        public ListAndTotalCount<InspectNoticeInfo> GetInspectList(string viewPeopleID)
        {
            try
            {
                viewPeopleID = viewPeopleID.ReplaceSqlInjectChar();
                // This query is not paged, so TotalCount below equals the number of rows returned.
                DataTable dt = new InspectManagerDAL().SelectInspectList(viewPeopleID);
                ListAndTotalCount<InspectNoticeInfo> inspectList = new ListAndTotalCount<InspectNoticeInfo>()
                {
                    List = new List<InspectNoticeInfo>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };

                // Each row becomes one InspectNoticeInfo, in the order the DAL returns them.
                foreach (DataRow dr in dt.Rows)
                {
                    inspectList.List.Add(new InspectNoticeInfo(dr));
                }

                return inspectList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取已查阅的巡查通知
        /// </summary>
        /// <param name="creatorID">创建人ID</param>
        /// <returns></returns>
        public ListAndTotalCount<InspectNoticeInfo> GetInspectedList(String creatorID)
        {
            try
            {
                creatorID = creatorID.ReplaceSqlInjectChar();
                // Uses the same unpaged pattern as GetInspectList, but looks up notices by creator
                // ID.
                DataTable dt = new InspectManagerDAL().SelectInspectedList(creatorID);
                ListAndTotalCount<InspectNoticeInfo> inspectList = new ListAndTotalCount<InspectNoticeInfo>()
                {
                    List = new List<InspectNoticeInfo>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };

                foreach (DataRow dr in dt.Rows)
                {
                    inspectList.List.Add(new InspectNoticeInfo(dr));
                }

                return inspectList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void CancelInspect(string taskTypeID)
        {
            try
            {
                taskTypeID = taskTypeID.ReplaceSqlInjectChar();
                // Cancelling only updates the notice's status through the DAL; nothing is deleted
                // at this layer.
                new InspectManagerDAL().UpdateInspectStatus(taskTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取便签列表
        /// </summary>
        /// <param name="creatorTypeID">创建人ID</param>
        /// <param name="postileType">便签类型</param>
        /// <param name="postDate">发布日期</param>
        /// <returns></returns>
        public ListAndTotalCount<PostileInfo> GetPostileList(String creatorTypeID, String postileType, int postDate, int pageIndex)
        {
            try
            {
                int TotalCount = 0;
                // Paged; TotalCount comes from the out parameter and covers all matches, not just
                // this page. creatorTypeID and postileType go to the DAL as given.
                DataTable dt = new PersonalManagerDAL().SelectPostileList(creatorTypeID, postileType, postDate, pageIndex, out TotalCount);
                ListAndTotalCount<PostileInfo> postileList = new ListAndTotalCount<PostileInfo>();
                postileList.List = new List<PostileInfo>();
                postileList.TotalCount = TotalCount;

                foreach (DataRow dr in dt.Rows)
                {
                    postileList.List.Add(new PostileInfo(dr));
                }

                return postileList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 获取生日列表
        /// </summary>
        /// <param name="currentUserID">当前用户ID</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public ListAndTotalCount<BirthdayInfo> GetBirthdayList(String currentUserID, DateTime startDate, DateTime endDate)
        {
            try
            {
                currentUserID = currentUserID.ReplaceSqlInjectChar();
                // Both dates are passed through unchanged; how the range bounds are applied is
                // decided by the DAL. TotalCount equals the rows returned.
                DataTable dt = new PersonalManagerDAL().SelectBirthdayList(currentUserID, startDate, endDate);
                ListAndTotalCount<BirthdayInfo> birthdayList = new ListAndTotalCount<BirthdayInfo>()
                {
                    List = new List<BirthdayInfo>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    birthdayList.List.Add(new BirthdayInfo(dr));
                }

                return birthdayList;

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 社区首页--号外
        /// </summary>
        /// <param name="employeeTypeID">用户类型ID</param>
        /// <param name="isAdmin">是否是管理员</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetImportantTopicList(string employeeTypeID, bool isAdmin)
        {
            try
            {
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // Calls with the literal arguments 0 and 0 plus isAdmin; the total is the number
                // of rows returned, not a paged count.
                DataTable dt = new BBsTopicManagerDAL().SelectImportantTopicList(employeeTypeID, 0, 0, isAdmin);

                ListAndTotalCount<BbsTopicInfo> list = new ListAndTotalCount<BbsTopicInfo>
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new BbsTopicInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询最新主题
        /// </summary>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <param name="day">时间范围</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetNewTopicList(string employeeTypeID, int day, int columuStyleID)
        {
            try
            {
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // day and columuStyleID go to the DAL unchanged; TotalCount is the row count of
                // the returned table.
                DataTable dt = new BBsTopicManagerDAL().SelectNewTopicList(employeeTypeID, day, columuStyleID);

                ListAndTotalCount<BbsTopicInfo> list = new ListAndTotalCount<BbsTopicInfo>()
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new BbsTopicInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 设置配置组件（视图）是否可见
        /// </summary>
        /// <param name="userConfig"></param>
        public void SetWidgetStatus(ZalvoLio.Model.UserConfigInfo userConfig)
        {
            try
            {
                // Delegates to the static UpdateConfig, which saves and then refreshes the cached
                // entry for userConfig.UserTypeID.
                BLL.PersonalManager.UpdateConfig(userConfig);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询最新回复
        /// </summary>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <param name="day">时间范围</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetNewReplyList(string employeeTypeID, int diffDay)
        {
            try
            {
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // diffDay goes to the DAL unchanged; each reply row is mapped into a BbsTopicInfo,
                // the same type used for topics.
                DataTable dt = new PersonalManagerDAL().SelectNewReplyList(employeeTypeID, diffDay);

                ListAndTotalCount<BbsTopicInfo> list = new ListAndTotalCount<BbsTopicInfo>()
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new BbsTopicInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询热门主题
        /// </summary>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <param name="day">时间范围</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetTopTopicList(string employeeTypeID, int day, int columnStyleID)
        {
            try
            {
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // Same mapping as GetNewTopicList, but against the top-topic query with the column
                // style ID.
                DataTable dt = new BBsTopicManagerDAL().SelectTopTopicList(employeeTypeID, day, columnStyleID);

                ListAndTotalCount<BbsTopicInfo> list = new ListAndTotalCount<BbsTopicInfo>()
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };

                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new BbsTopicInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询个人关注栏目列表
        /// </summary>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsNotify> GetOrderColumnList(string employeeTypeID)
        {
            try
            {
                // The admin flag comes from the current user held in the base class, not from
                // employeeTypeID, so the rights below reflect the logged-in user.
                bool isAdmin = base.CurrentUserInfo.IsAdmin;
                RightManager rMgr = new RightManager();
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                DataTable dt = new PersonalManagerDAL().SelectOrderColumnList(employeeTypeID);

                ListAndTotalCount<BbsNotify> list = new ListAndTotalCount<BbsNotify>()
                {
                    List = new List<BbsNotify>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };

                foreach (DataRow dr in dt.Rows)
                {
                    // Rights are fetched once per row, so a table with N columns makes N
                    // GetBBSRight calls.
                    BbsRightType right = rMgr.GetBBSRight(dr["ColumnTypeID"].ToString());
                    // Display needs admin, or any of the TopTopic, Deleted or Add rights; IsAdd
                    // below needs admin or TopTopic, Deleted or ImportantTopic. Example: a
                    // non-admin with only Add gets IsDisplayName true and IsAdd false; with only
                    // ImportantTopic the result is reversed.
                    var isDisplayName = isAdmin || (right & BbsRightType.TopTopic) != 0 || (right & BbsRightType.Deleted) != 0 || (right & BbsRightType.Add) != 0;
                    var isAdd = isAdmin || (right & BbsRightType.TopTopic) != 0 || (right & BbsRightType.Deleted) != 0 || (right & BbsRightType.ImportantTopic) != 0;
                    var notify = new BbsNotify(dr);
                    notify.IsAdd = isAdd;
                    notify.IsDisplayName = isDisplayName;
                    list.List.Add(notify);
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }


        /// <summary>
        /// 获取关注栏目主题列表
        /// </summary>
        /// <param name="columnTypeID">栏目类型ID</param>
        /// <param name="columnRight">栏目权限</param>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <param name="flag">flag</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetOrderTopicList(string columnTypeID, string columnRight, string employeeTypeID, int flag)
        {
            try
            {
                // All three string arguments are cleaned before the query; flag goes to the DAL
                // unchanged.
                columnTypeID = columnTypeID.ReplaceSqlInjectChar();
                columnRight = columnRight.ReplaceSqlInjectChar();
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                DataTable dt = new PersonalManagerDAL().SelectOrderTopicList(columnTypeID, columnRight, employeeTypeID, flag);

                ListAndTotalCount<BbsTopicInfo> list = new ListAndTotalCount<BbsTopicInfo>()
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };

                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new BbsTopicInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 添加栏目关注
        /// </summary>
        /// <param name="notifyList"></param>
        /// <param name="employeeTypeID"></param>
        public void AddOrderColumn(List<BbsNotify> notifyList, string employeeTypeID)
        {
            try
            {
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // Replace semantics: every existing column subscription for the employee is
                // deleted, then the given list is inserted, so an empty list removes them all. If
                // an insert throws, this method does not restore the deleted rows or undo earlier
                // inserts.
                new PersonalManagerDAL().DeleteOrderColumn(employeeTypeID);
                foreach (var no in notifyList)
                {
                    // Each insert uses a fresh DAL and passes the item's own ExecuteFlag and
                    // ParameterValue.
                    new PersonalManagerDAL().InsertOrderColumn(employeeTypeID, no.ColumnTypeID, no.ExecuteFlag, no.ParameterValue);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 设置栏目排序
        /// </summary>
        /// <param name="notifyList"></param>
        /// <param name="employeeTypeID"></param>
        public void SetColumnOrder(List<BbsNotify> notifyList, string employeeTypeID)
        {
            try
            {
                PersonalManagerDAL dal = new PersonalManagerDAL();
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                foreach (var no in notifyList)
                {

                    // Unlike AddOrderColumn, nothing is deleted first, and the flag is always 1
                    // instead of the item's ExecuteFlag.
                    dal.InsertOrderColumn(employeeTypeID, no.ColumnTypeID, 1, no.ParameterValue);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 取消关注只是修改状态
        /// </summary>
        /// <param name="typeID"></param>
        public void CancelTopicSubscription(string typeID, BbsTopicOperationType type)
        {
            try
            {
                typeID = typeID.ReplaceSqlInjectChar();
                // Accepts a comma-separated ID list, split after cleaning. Example: "a,b" gives
                // two TopicSetting calls with false; "a,,b" also passes an empty string for the
                // empty middle entry.
                string[] typeIDs = typeID.Split(',');
                foreach (var t in typeIDs)
                {
                    // Each ID is handled with its own BBsTopicManager, and the false flag is
                    // passed for the given operation type.
                    new BBsTopicManager().TopicSetting(t, false, type);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询排序栏目
        /// </summary>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsNotify> GetSortColumnList(string employeeTypeID)
        {
            try
            {
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // Unpaged; each row becomes one BbsNotify with no rights evaluation, unlike
                // GetOrderColumnList.
                DataTable dt = new PersonalManagerDAL().SelectSortColumnList(employeeTypeID);

                ListAndTotalCount<BbsNotify> list = new ListAndTotalCount<BbsNotify>()
                {
                    List = new List<BbsNotify>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new BbsNotify(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询我的帖子
        /// </summary>
        /// <param name="employeeTypeID">查询我的帖子</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">页码</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetMyOrderList(string employeeTypeID, int pageSize, int pageIndex)
        {
            try
            {
                int recordCount = 0;
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // Paged; TotalCount comes from the out recordCount and describes all of the
                // employee's items, while the list holds one page.
                DataTable dt = new PersonalManagerDAL().SelectMyOrderList(employeeTypeID, pageSize, pageIndex, out recordCount);

                ListAndTotalCount<BbsTopicInfo> list = new ListAndTotalCount<BbsTopicInfo>()
                {
                    List = new List<BbsTopicInfo>(),
                    TotalCount = (dt != null) ? recordCount : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new BbsTopicInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询主栏目下的所有子栏目
        /// </summary>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <returns></returns>
        public ListAndTotalCount<BbsNotify> GetColumnList(string employeeTypeID, string columnTypeID)
        {
            try
            {
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // Only employeeTypeID is cleaned here; columnTypeID goes to the DAL as given.
                DataTable dt = new PersonalManagerDAL().SelectColumnList(employeeTypeID, columnTypeID);

                ListAndTotalCount<BbsNotify> list = new ListAndTotalCount<BbsNotify>()
                {
                    List = new List<BbsNotify>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new BbsNotify(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询所有一级栏目
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public ListAndTotalCount<BbsNotify> GetOldOrder(string employeeTypeID)
        {
            try
            {
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // Same row-to-BbsNotify mapping as GetSortColumnList, against the one-level column
                // query.
                DataTable dt = new PersonalManagerDAL().SelectOldOrder(employeeTypeID);

                ListAndTotalCount<BbsNotify> list = new ListAndTotalCount<BbsNotify>()
                {
                    List = new List<BbsNotify>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
                };
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new BbsNotify(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询今日工作任务
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public ListAndTotalCount<TaskStatusInfo> GetTodayTask(string employeeTypeID)
        {
            try
            {
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // Each row of today's tasks becomes one TaskStatusInfo; TotalCount equals the
                // number of rows returned.
                DataTable dt = new PersonalManagerDAL().SelectTodayTask(employeeTypeID);

                ListAndTotalCount<TaskStatusInfo> list = new ListAndTotalCount<TaskStatusInfo>()
                {
                    List = new List<TaskStatusInfo>(),
                    TotalCount = (dt != null) ? dt.Rows.Count : 0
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
