/*
 * Adds, removes and lists background dispatch tasks for a logged-in user, creating a BehindTaskDAL
 * for each call and passing the work to it. Before inserting, Add and AddBatch let five task types
 * through unconditionally. Every other type is dropped when the system configuration has full
 * indexing disabled. Add also skips a task whose type and CobjectTypeId already exist, while
 * AddBatch relies on the batch SQL for that. Failures other than CrmCustomException are logged and
 * rewrapped as ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.PubBusiness.Configuration;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 后台任务
    /// </summary>
    public class BehindTaskManager : CrmBllBase
    {
        public BehindTaskManager(LoginUserInfo user) : base(user)
        {
        }

        /// <summary>
        /// 添加后台任务
        /// </summary>
        /// <param name="task"></param>
        /// <returns>任务ID</returns>
        public int Add(BehindTaskInfo task)
        {
            try
            {
                // The five types named in the condition below skip both checks and are always
                // inserted; every other type goes through the configuration flag and then the
                // existence check.
                BehindTaskDAL dal = new BehindTaskDAL();

                // 判断是否有可优化的, 如果可优化，则添加
                if (task.TaskType != BehindTaskType.CobjectAdded
                    && task.TaskType != BehindTaskType.CobjectChanged
                    && task.TaskType != BehindTaskType.CobjectDeleted
                    && task.TaskType != BehindTaskType.FileAdded
                    && task.TaskType != BehindTaskType.FileCLean)
                {
                    // 判断是否为全文搜索
                    SystemConfigInfo sysConfig = SystemConfigManager.Create<SystemConfigInfo>(true);
                    // The configuration is fetched on every Add of a non-exempt type; when
                    // FullIndexEnable is false, nothing is stored.
                    if (!sysConfig.FullIndexEnable)
                    {
                        // -1 is returned whenever no row is inserted, whether because of the
                        // configuration here or a duplicate below, so callers cannot tell the two
                        // cases apart from the return value.
                        return -1;
                    }

                    // 是否存在，则存在，否则添加
                    if (dal.Exist(task.TaskType, task.CobjectTypeId))
                    {
                        // Matches on task type and CobjectTypeId, the same pair the batch insert
                        // guards on.
                        return -1;
                    }
                }

                // Reached for exempt types or for a new type/ID pair; returns the identity
                // produced by the insert.
                return dal.InsertTask(task);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加后台任务
        /// </summary>
        /// <param name="task"></param>
        /// <param name="cobjectTypeIds"></param>
        public void AddBatch(BehindTaskInfo task, List<string> cobjectTypeIds)
        {
            try
            {
                // A null or empty ID list returns before the configuration is read.
                if (cobjectTypeIds == null || cobjectTypeIds.Count == 0)
                {
                    return;
                }

                // 判断是否有可优化的, 如果可优化，则添加
                if (task.TaskType != BehindTaskType.CobjectAdded
                    && task.TaskType != BehindTaskType.CobjectChanged
                    && task.TaskType != BehindTaskType.CobjectDeleted
                    && task.TaskType != BehindTaskType.FileAdded
                    && task.TaskType != BehindTaskType.FileCLean)
                {
                    // 判断是否为全文搜索
                    SystemConfigInfo sysConfig = SystemConfigManager.Create<SystemConfigInfo>(true);
                    if (!sysConfig.FullIndexEnable)
                    {
                        return;
                    }
                }

                // One task is built per ID, copying the template's type, state, creator and error
                // count; the template's own CobjectTypeId is not used. No Exist check is made
                // here; suppression of duplicates for the fixed set of types happens inside
                // BehindTaskDAL.InsertTask.
                List<BehindTaskInfo> tasks = new List<BehindTaskInfo>();
                foreach (string id in cobjectTypeIds)
                {
                    tasks.Add(new BehindTaskInfo()
                    {
                        TaskType = task.TaskType,
                        TaskState = task.TaskState,
                        CobjectTypeId = id,
                        CreatorTypeID = task.CreatorTypeID,
                        ErrorCount = task.ErrorCount
                    });
                }

                BehindTaskDAL dal = new BehindTaskDAL();
                // The DAL splits this list into batches of MaxTasksPerCommand and sends one
                // command per batch.
                dal.InsertTask(tasks);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除后台任务
        /// </summary>
        /// <param name="taskID"></param>
        public void Remove(int taskID)
        {
            try
            {
                BehindTaskDAL dal = new BehindTaskDAL();
                dal.DeleteTask(taskID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<BehindTaskInfo> GetList(BehindTaskSortOrderFields field, SortOrderType order)
        {
            List<BehindTaskInfo> list = new List<BehindTaskInfo>();

            BehindTaskDAL dal = new BehindTaskDAL();
            // The DAL call sits outside the try, so its failures reach the caller as the DAL's own
            // ProgramException without a second log entry; only errors while building
            // BehindTaskInfo from rows are logged in this method.
            System.Data.DataTable taskList = dal.SelectBehindTask(field, order);
            try
            {
                foreach (System.Data.DataRow row in taskList.Rows)
                {
                    list.Add(new BehindTaskInfo(row));
                }
            }

            catch (CrmCustomException e)
            {
                throw e;
            }

            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            return list;
        }
    }
}
