/*
 * Queues, removes and lists background tasks through BehindTaskDAL, creating a fresh DAL object in
 * each call so the manager keeps no state between calls. Tasks of the four full-text index types
 * are skipped whenever the system configuration has full-text indexing switched off. A single add
 * is also skipped when the DAL reports an existing task of the same type for the same object.
 * Inside each try block, CrmCustomException passes through unchanged, while any other exception is
 * logged with the generic unknown-error text and rethrown as a ProgramException built from its
 * message alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 后台任务处理类
    /// </summary>
    public class BehindTaskManager : CrmBllBase
    {
        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public int Add(BehindTaskInfo task)
        {
            try
            {
                // The DAL object is created before the type check because the duplicate test
                // inside it also goes through this object.
                BehindTaskDAL dal = new BehindTaskDAL();
                //如果为全文搜索任务，则必须检测用户是否开启了全文搜索。
                if (task.TaskType == Frame.BehindTask.BehindTaskType.FullTextIndex_Update
                    || task.TaskType == Frame.BehindTask.BehindTaskType.FullTextIndex_Delete
                    || task.TaskType == Frame.BehindTask.BehindTaskType.FullTextIndex_Add
                    || task.TaskType == Frame.BehindTask.BehindTaskType.FullTextIndex_ViewUpdate)
                {
                    //检测是否开启了全文搜索
                    SystemConfigInfo config = ConfigBuilder.Create<SystemConfigInfo>();
                    // Skipped tasks yield -1, so callers must treat -1 as "nothing queued" rather
                    // than as a result of the insert.
                    if (!config.FullIndexEnable)
                    {
                        //如果未开启，直接返回
                        return -1;
                    }
                    //如果为全文快速更新任务，则检测是否存在存相同的业务对象更新的任务没有完成
                    if (dal.Exist(task.TaskType, task.CobjectTypeId))
                    {
                       // For example, a second FullTextIndex_Update for the same CobjectTypeId
                       // while the first is still recorded returns -1 and inserts nothing. Task
                       // types outside the index group never reach this check.
                       return -1;
                     }                
                }
                // This line is reached only for non-index tasks, or for index tasks when indexing
                // is on and no matching task exists. The DAL's return value is passed back
                // unchanged.
                return dal.InsertTask(task);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                // The full exception, including its stack trace, goes only to the log; the caller
                // sees just the message inside the ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 批量添加任务
        /// </summary>
        /// <param name="task"></param>
        /// <param name="cobjectTypeIds"></param>
        /// <returns></returns>
        public void AddBatch(BehindTaskInfo task ,List<string> cobjectTypeIds)
        {
            try
            {
                // A null or empty id list returns before any configuration read or database work.
                if (cobjectTypeIds==null || cobjectTypeIds.Count==0)
                {
                    return;
                }
                //如果为全文搜索任务，则必须检测用户是否开启了全文搜索。
                if (task.TaskType == Frame.BehindTask.BehindTaskType.FullTextIndex_Update
                    || task.TaskType == Frame.BehindTask.BehindTaskType.FullTextIndex_Delete
                    || task.TaskType == Frame.BehindTask.BehindTaskType.FullTextIndex_Add
                    || task.TaskType == Frame.BehindTask.BehindTaskType.FullTextIndex_ViewUpdate)
                {
                    //检测是否开启了全文搜索
                    SystemConfigInfo config = ConfigBuilder.Create<SystemConfigInfo>();
                    // Disabled indexing skips the whole batch silently; with a void return the
                    // caller cannot tell this from a successful insert.
                    if (!config.FullIndexEnable)
                    {
                        //如果未开启，直接返回
                        return;
                    }
                }
                //创建任务对象列表
                List<BehindTaskInfo> taskList = new List<BehindTaskInfo>();
                // Each id yields one task, so ids "A" and "B" produce two tasks with CobjectTypeId
                // "A" and "B". Unlike Add, no existence check is made per id, so repeated ids or
                // ids with pending tasks are passed to the insert as well.
                foreach (string cobjectId in cobjectTypeIds)
                {
                    // Only these five fields are copied from the template; any other values set on
                    // it do not reach the stored tasks.
                    BehindTaskInfo tempTask = new BehindTaskInfo()
                    {
                        TaskType = task.TaskType,
                        TaskState = task.TaskState,
                        CobjectTypeId = cobjectId,
                        CreatorTypeID = task.CreatorTypeID,
                        ErrorCount = task.ErrorCount
                    };
                    taskList.Add(tempTask);
                }
                //添加后台任务记录 
                BehindTaskDAL dal = new BehindTaskDAL();
                // All tasks go to the DAL in one list-taking call rather than one insert per id.
                dal.InsertTask(taskList);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        /// <summary>
        /// 移除指定的任务ID。
        /// </summary>
        /// <param name="taskID"></param>
        public void Remove(int taskID)
        {
            try
            {
                BehindTaskDAL dal = new BehindTaskDAL();
                // No existence check precedes the delete, so what happens for an unknown id is
                // left to the DAL.
                dal.DeleteTask(taskID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        /// <summary>
        /// 获取任务列表
        /// </summary>
        /// <param name="field">用于排序的, 后台任务表中的字段名称。</param>
        /// <param name="order">排序操作类型。</param>
        /// <returns></returns>
        public List<BehindTaskInfo> GetList(BehindTaskSortOrderFields field, SortOrderType order)
        {
            List<BehindTaskInfo> taskList = new List<BehindTaskInfo>();
            BehindTaskDAL dal = new BehindTaskDAL();
            // The query runs before the try block, so an exception raised by it reaches the caller
            // as thrown, without logging or wrapping. Only the row conversion below is covered.
            DataTable dataTable = dal.SelectBehindTask(field, order);
            try
            {
                // Rows are converted in the order the DAL returns them, which reflects the
                // requested sort field and direction.
                foreach (DataRow row in dataTable.Rows)
                {
                    taskList.Add(new BehindTaskInfo(row));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            return taskList;
        }
    }
}
