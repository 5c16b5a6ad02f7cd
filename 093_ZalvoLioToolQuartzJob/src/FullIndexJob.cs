/*
 * Runs as a Quartz job that fetches pending background tasks through a stored procedure and drives
 * full-text index work for them. Execute reads the CRMContext from the trigger data and uses its
 * Process flag to make overlapping firings return early. It sets and clears that flag under a lock
 * on the trigger. A task of the initial-full-index type is handed to an asynchronous process whose
 * callback clears the flag. Otherwise all rows are processed in ExecuteFullIndexTask, which may
 * then start an incremental index update.
 */
namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// 全文索引创建作业
    /// 
    /// 以Quartz作业方式调度
    /// </summary>
    public class FullIndexJob : CRMJob
    {
        /// <summary>
        /// 执行 全文索引作业
        /// 一次性处理所有的创建类型的全文索引
        /// </summary>
        /// <param name="Db">Sql数据库连接</param>
        private void ExecuteFullIndexTask(Microsoft.Practices.EnterpriseLibrary.Data.Database Db, QuartzJob.CRMContext crm, System.Collections.Generic.List<ZalvoLio.Frame.BehindTask.BehindTaskInfo> tasks)
        {
            //执行数据插入
            if (tasks == null || tasks.Count == 0)
                return;

            // Counts processed tasks whose numeric type matches the listed cases; any nonzero
            // count leads to the system-parameter check below.
            int completeTaskCount = 0;

            // One manager, built from the context's connection string, is shared by every task in
            // the batch.
            ZalvoLio.FullIndex.BehindTaskManager manager = 
                new ZalvoLio.FullIndex.BehindTaskManager(crm.DbConnectionStr);

            foreach (ZalvoLio.Frame.BehindTask.BehindTaskInfo ti in tasks)
            {
                // Per-task try: a failing task is logged and the loop continues, so one bad row
                // does not stop the rest.
                try
                {
                    // Every task is processed before its type is checked, but only types 6 to 17
                    // and 19 to 25 are counted; a batch with types 7 and 18 gives a count of 1.
                    manager.ProcessTask(ti);
                    //全文索引创建类任务
                    switch ((int)ti.TaskType)
                    {
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                        case 16:
                        case 17:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                        case 25:
                            completeTaskCount++;
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    //有异常代表发生错误
                    ZalvoLio.Frame.Log.CrmLogger.Write(string.Format("{0}填充全文索引数据发生错误：" + ex.Message, crm.Job));
                }
            }

            //如果有处理过全文索引任务，则
            if (completeTaskCount > 0)
            {
                try
                {
                    //检查第一次全文索引任务是否已经完成，如果已经完成，则检查是否需要增量更新全文索引。
                    using (System.Data.Common.DbCommand cmd = Db.GetSqlStringCommand("select top 1 [Value] from CRM_SystemParameter where Parameter='FirstBuildFullIndexState'"))
                    {
                        // When no row exists, ExecuteScalar returns null, which Convert.ToInt32
                        // turns into 0, so the update is skipped.
                        int firstBuildState = System.Convert.ToInt32(Db.ExecuteScalar(cmd));
                        if (firstBuildState == 2)
                        {
                            // The incremental update runs only when the stored state equals 2; a
                            // new manager is created here instead of reusing the loop's.
                            new ZalvoLio.FullIndex.BehindTaskManager(crm.DbConnectionStr).IncrementalUpdate();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Update errors are only logged, so the caller still writes its completion
                    // log.
                    ZalvoLio.Frame.Log.CrmLogger.Write(string.Format("{0}更新全文索引发生错误:" + ex.Message, crm.Job)); 
                }
            }
        }

        public override void Execute(Quartz.IJobExecutionContext context)
        {
            //判断上下文中触发器数据插槽中是否定义了合法的CRMContext属性对象数据
            QuartzJob.CRMContext crm = base.CheckTriggerData(context);
            if (crm == null)
                return;

            //有线程正在执行，则不进行后续的操作
            if (crm.Process)
                return;

            //改变作业的执行状态，并开始执行操作
            lock (context.Trigger)
            {
                // The flag is set before any database work so that a later firing returns at the
                // check above; either the finally block or the asynchronous callback must clear
                // it.
                crm.Process = true;
            }
            // Stays true unless the work is handed off; it tells the finally block whether it owns
            // clearing Process.
            bool isAutoRetriveProcess = true;

            //输出日志
            ZalvoLio.Frame.Log.CrmLogger.Write(string.Format("{0}填充全文索引数据开始执行", crm.Job));

            Microsoft.Practices.EnterpriseLibrary.Data.Database Db =
                new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(crm.DbConnectionStr);
            //通过SP获取CRM_BehindTask表中未完成的任务
            try
            {
                using (System.Data.Common.DbCommand cmd = Db.GetStoredProcCommand("spCRM_getTask"))
                {
                    // Requests tasks with type parameter 2 and isAutoSync false.
                    Db.AddInParameter(cmd, "TaskType", System.Data.DbType.Int32, 2);
                    Db.AddInParameter(cmd, "isAutoSync", System.Data.DbType.Boolean, false);
                    System.Data.DataSet ds = Db.ExecuteDataSet(cmd);

                    // An empty result skips processing but still logs completion.
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        System.Collections.Generic.List<ZalvoLio.Frame.BehindTask.BehindTaskInfo> creates =
                            new System.Collections.Generic.List<ZalvoLio.Frame.BehindTask.BehindTaskInfo>();

                        foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                        {
                            ZalvoLio.Frame.BehindTask.BehindTaskInfo ti =
                                new ZalvoLio.Frame.BehindTask.BehindTaskInfo(dr);

                            //初始化第一次全文索引任务
                            if (ti.TaskType == ZalvoLio.Frame.BehindTask.BehindTaskType.IniFullIndex)
                            {
                                //处理第一次创建（使用异步处理）
                                new ZalvoLio.FullIndex.BehindTaskManager(crm.DbConnectionStr).ProcessIniFullTexTask(ti,
                                    new System.Action(() =>
                                    {
                                        // Locks the same trigger object as the synchronous paths,
                                        // so this clear is serialized with them.
                                        lock (context.Trigger)
                                        {
                                            crm.Process = false;
                                        }
                                    }));
                                //由于多线程回调能改变纤程自身的状态，则不需要重置状态
                                isAutoRetriveProcess = false;

                                // Returning here leaves the remaining rows and any tasks already
                                // collected unprocessed for this run, and it skips the completion
                                // log; the finally block still runs but leaves Process set for the
                                // callback.
                                return;
                            }

                            //保存后续的数据创建，做统一的批处理
                            creates.Add(new ZalvoLio.Frame.BehindTask.BehindTaskInfo(dr));
                        }

                        // Reached only when no initial-index row was found.
                        this.ExecuteFullIndexTask(Db, crm, creates);
                    }
                }
                ZalvoLio.Frame.Log.CrmLogger.Write(string.Format("{0}填充全文索引数据完成", crm.Job));
            }
            catch (System.Exception ex)
            {
                //记录错误日志
                ZalvoLio.Frame.Log.CrmLogger.Write(string.Format("{0}填充全文索引数据发生错误:" + ex.Message, crm.Job));
            }
            finally
            {
                // Skipped after a hand-off, because clearing the flag here would let a new firing
                // start while the asynchronous build is still running.
                if (isAutoRetriveProcess)
                {
                    //改变作业的执行状态，并开始执行操作
                    lock (context.Trigger)
                    {
                        crm.Process = false;
                    }
                }
            }
        }
    }
}
