/*
 * Runs as a scheduled job that reads pending data-sync tasks from the CRM database and passes each
 * one to an IDataSync implementation chosen by the task's SyncType. Execute first resets leftover
 * sync rows. It then reads the IsAuto and AutoTime system parameters through GetXTAutoTime to
 * decide whether the current minute is the configured automatic time. Next it builds four reusable
 * commands and hands them, with each task ID, to ExecuteDataSyncTask. That method loads the task
 * detail, runs the sync, writes the task status and a result record, and finally runs the
 * conditional delete held in the sql field. All work in a run goes through the one Database object
 * created in Execute.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.OleDb;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.DataSync;
using Quartz;
namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// Inherits CheckTriggerData from CRMJob, and the CRMContext it returns supplies the connection
    /// strings and the job name used in every log line.
    /// </summary>
    public class DataSyncJob : CRMJob
    {

        /// <summary>
        /// Sends both SELECTs in one batch, so the DataSet holds two tables: Tables[0] for IsAuto
        /// and Tables[1] for AutoTime.
        /// </summary>
        private void GetXTAutoTime(Microsoft.Practices.EnterpriseLibrary.Data.Database db, out bool isAuto, out string autoTime)
        {
            // These defaults are what the caller gets when the IsAuto row is missing or not "1";
            // in that case AutoTime is never read.
            isAuto = false;
            autoTime = "00:00";
            string sqlCmd = @"select value from CRM_SystemParameter  where parameter= 'IsAuto';select value from CRM_SystemParameter  where parameter= 'AutoTime'";
            using (DbCommand Command = db.GetSqlStringCommand(sqlCmd))
            {
                DataSet dataSet = db.ExecuteDataSet(Command);
                // The match is an exact string comparison, so a stored value such as "true" or "
                // 1" leaves isAuto false.
                if (dataSet.Tables[0] != null && dataSet.Tables[0].Rows.Count > 0 && dataSet.Tables[0].Rows[0][0].ToString() == "1")
                {
                    isAuto = true;
                    if (dataSet.Tables[1] != null && dataSet.Tables[1].Rows.Count > 0)
                    {
                        autoTime = dataSet.Tables[1].Rows[0][0].ToString();
                    }
                }
            }
        }
        /// <summary>
        /// The four commands are created once per run by Execute and reused for every task. Each
        /// call therefore sets every parameter again before executing, so values from the previous
        /// task never leak into this one.
        /// </summary>
        private void ExecuteDataSyncTask(CRMContext crm, Microsoft.Practices.EnterpriseLibrary.Data.Database db, int TaskID, DbCommand TaskResultCommand, DbCommand TaskDetailCommand, DbCommand DelTaskCommand, DbCommand ModifyTaskCommand)
        {
            // This check runs for each task. Every task in a run with no ERP connection string is
            // marked and reported with ErrCode -2.
            if (string.IsNullOrEmpty(crm.ErpDbConnectionStr))
            {
                // Sets ErrCount to 3 and then returns early, so DelTaskCommand is skipped and the
                // dispatch row stays until the reset at the start of the next run.
                db.ExecuteNonQuery(CommandType.Text,"update CRM_DispatchTask set ErrCount=3 where TaskID=" + TaskID);
                
                db.SetParameterValue(TaskResultCommand, "TaskID", TaskID);
                db.SetParameterValue(TaskResultCommand, "ErrCode", -2);
                db.SetParameterValue(TaskResultCommand, "ObjectID", 0);
                db.SetParameterValue(TaskResultCommand, "ErrMsg", "连接ERP数据库没有设置，无法数据同步！");
                db.ExecuteNonQuery(TaskResultCommand);
                return;
            }

            db.SetParameterValue(TaskDetailCommand, "TaskID", TaskID);
            DataSet detailSet = db.ExecuteDataSet(TaskDetailCommand);
            if (detailSet != null && detailSet.Tables.Count > 0 && detailSet.Tables[0].Rows.Count > 0)
            {
                // Only the first detail row is used; any further rows for the same TaskID are
                // ignored.
                DataRow dr = detailSet.Tables[0].Rows[0];

                int TaskStatus, ErrCode, Action, Direction;
                string CRMType, NodeType, Object;
                bool needSendException = false;
                string errmsg = "";
                ErrCode = 0;
                Action = Convert.ToInt32(dr["ExecuteAction"]);
                Direction = Convert.ToInt32(dr["Direction"]);
                CRMType = dr["CRMTypeid"].ToString();
                NodeType = dr["ErpNodeTypeid"].ToString();
                Object = dr["Object"].ToString();
                string synctype = dr["SyncType"].ToString();
                string Dep = dr["Dep"].ToString();

                // Only the V3 branch reads this value; every other branch passes 0 as the last
                // Synchronization argument.
                string isSyncVip = dr["isSyncVip"].ToString();

                try
                {
                    if (Action == (int)ZalvoLio.Frame.BehindTask.BehindTaskType.DataSync)
                    {

                        IDataSync sync;


                        // Enum.Parse ignores case. An empty or unrecognised SyncType throws
                        // ArgumentException, which the catch below turns into status 0 with Flag
                        // 1.
                        switch ((ZalvoLio.Frame.DataSync.DataSyncType)Enum.Parse(typeof(ZalvoLio.Frame.DataSync.DataSyncType), synctype, true))
                        {
                            case ZalvoLio.Frame.DataSync.DataSyncType.V3:
                                sync = new ZalvoLio.Frame.DataSync.ECT2V3(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                // When ProductVerIsOK returns false, Synchronization is skipped
                                // and errmsg carries its message. ErrCode stays 0 and the task is
                                // still given status 2.
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    int isSyncVipValue = 0;
                                    if (!string.IsNullOrEmpty(isSyncVip))
                                        isSyncVipValue = int.Parse(isSyncVip);
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, isSyncVipValue);
                                }
                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.HH:
                                sync = new ZalvoLio.Frame.DataSync.ECT2HH(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.A8:
                                sync = new ZalvoLio.Frame.DataSync.ECT2A8(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.RENMETRA:
                                sync = new ZalvoLio.Frame.DataSync.ECTCMSQ(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.GM:
                                sync = new ZalvoLio.Frame.DataSync.ECTGM(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }

                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.K3:
                                sync = new ZalvoLio.Frame.DataSync.ECTK3(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }

                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.QP:
                                sync = new ZalvoLio.Frame.DataSync.ECT2QP3S(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }

                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.U6:
                                sync = new ZalvoLio.Frame.DataSync.ECTU6(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }

                                break;
                            default:
                                // ErrCode stays 0 here, so the message is stored in the result
                                // record but not written to the log.
                                errmsg = "暂时没有实现数据同步";
                                break;
                        }
                        // Status 2 is set whenever no exception occurred, whatever ErrCode the
                        // sync reported.
                        TaskStatus = 2;
                    }
                    else
                    {
                        // An action other than DataSync returns here, skipping the status update,
                        // the result record and the delete command.
                        return;
                    }
                }
                catch (Exception e)
                {
                    CrmLogger.Write(string.Format("{0}执行任务[" + TaskID + "]时发生错误：" + e.Message, crm.Job));
                    errmsg = "执行任务[" + TaskID + "]时发生错误：" + e.Message;
                    needSendException = true;
                    TaskStatus = 0;
                }

                // Only ErrCode -1 is logged. It comes from Synchronization, since nothing else in
                // this method sets it.
                if (ErrCode == -1)
                {
                    CrmLogger.Write(errmsg);
                }
                // Flag is 1 only when the catch ran, so it tells an exception apart from a sync
                // that reported an error itself.
                db.SetParameterValue(ModifyTaskCommand, "TaskID", TaskID);
                db.SetParameterValue(ModifyTaskCommand, "Status", TaskStatus);
                if (needSendException)
                    db.SetParameterValue(ModifyTaskCommand, "Flag", 1);
                else
                    db.SetParameterValue(ModifyTaskCommand, "Flag", 0);
                db.ExecuteNonQuery(ModifyTaskCommand);

                db.SetParameterValue(TaskResultCommand, "TaskID", TaskID);
                db.SetParameterValue(TaskResultCommand, "ErrCode", ErrCode);
                db.SetParameterValue(TaskResultCommand, "ObjectID", 0);
                db.SetParameterValue(TaskResultCommand, "ErrMsg", errmsg);
                db.ExecuteNonQuery(TaskResultCommand);
            }
            else
            {
                // With no detail row, the dispatch row is deleted directly by its integer TaskID
                // and ErrCode -1 is recorded.
                db.ExecuteNonQuery(CommandType.Text, "delete CRM_DispatchTask where TaskID=" + TaskID);
                db.SetParameterValue(TaskResultCommand, "TaskID", TaskID);
                db.SetParameterValue(TaskResultCommand, "ErrCode", -1);
                db.SetParameterValue(TaskResultCommand, "ObjectID", 0);
                db.SetParameterValue(TaskResultCommand, "ErrMsg", "指定的任务明细不存在！");
                db.ExecuteNonQuery(TaskResultCommand);
            }
            // This runs last, after the status command, so its Status = 2 check reads the row as
            // that procedure left it. In the missing-detail branch the row is already gone, so its
            // IF finds nothing and no detail rows are deleted.
            db.SetParameterValue(DelTaskCommand, "TaskID", TaskID);
            db.ExecuteNonQuery(DelTaskCommand);
        }

        /// <summary>
        /// Any exception thrown outside ExecuteDataSyncTask's inner try, including failed database
        /// calls, reaches the outer catch and ends the run, so the remaining tasks wait for the
        /// next trigger.
        /// </summary>
        public override void Execute(IJobExecutionContext context)
        {
            CRMContext crm = CheckTriggerData(context);
            if (crm == null)
                return;

            Microsoft.Practices.EnterpriseLibrary.Data.Database db;
            db = new SqlDatabase(crm.DbConnectionStr);
            CrmLogger.Write(string.Format("{0}数据同步开始执行", crm.Job));

            // Stays false unless automatic sync is on, the configured time parses, and it matches
            // the current minute. It is passed to spCRM_getTask as isAutoSync.
            bool autoTimeTaskRuned = false;

            // The batch first deletes temporary rows with Status 2 and ExecuteAction 4. It then
            // sets Status 0 and ErrCount 0 on every remaining ExecuteAction 4 row, clearing the
            // ErrCount 3 written when the ERP connection is missing.
            try
            {
                //清理异常的同步任务
                db.ExecuteNonQuery(CommandType.Text, 
                    @"delete CRM_DispatchTask where Status=2 and ExecuteAction=4 and IsTempTask = 1
                                                        update CRM_DispatchTask set Status=0,ErrCount = 0 where ExecuteAction=4                                                            
                                   ");

                #region 获取是否达到任务执行时间
                bool isAuto;
                string autoTime;
                GetXTAutoTime(db, out isAuto, out autoTime);
                int h = 0;
                int m = 0;
                if (isAuto)
                {
                    // Splits on ':' and uses the first two parts. For example, "02:30:15" gives
                    // h=2 and m=30, while "0230" has one part and disables auto sync.
                    string[] autoTimeA = autoTime.Split(':');
                    if (autoTimeA.Length < 2)
                    {
                        CrmLogger.Write(string.Format("{0}数据同步时间无效{1}", autoTime, crm.Job));
                        isAuto = false;
                    }
                    else
                    {
                        try
                        {
                            // A part that is not a number, such as "aa", makes Convert.ToInt32
                            // throw, and the catch disables auto sync. An hour such as 25 still
                            // parses but can never match the current time.
                            h = Convert.ToInt32(autoTimeA[0]);
                            m = Convert.ToInt32(autoTimeA[1]);
                        }
                        catch
                        {
                            CrmLogger.Write(string.Format("{0}数据同步时间无效{1}", autoTime, crm.Job));
                            isAuto = false;
                        }
                    }
                }
                if (isAuto)
                {
                    // Both spans have zero seconds, so their difference is a multiple of 60 and
                    // under 30 only when hour and minute are equal. For example, AutoTime "02:30"
                    // at 02:30:45 gives a difference of 0 and matches, while at 02:31 it gives 60
                    // and does not.
                    TimeSpan settingTime = new TimeSpan(h, m, 0);
                    DateTime t = DateTime.Now;
                    TimeSpan currentTime = new TimeSpan(t.Hour, t.Minute, 0);
                    if (Math.Abs(settingTime.Subtract(currentTime).TotalSeconds) < 30)
                    {
                        autoTimeTaskRuned = true;
                    }
                }
                #endregion

                // The commands are built here once and shared by every task in the loop;
                // ExecuteDataSyncTask fills in their values per task.
                DbCommand TaskResultCommand = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                db.AddInParameter(TaskResultCommand, "TaskID", DbType.Int32);
                db.AddInParameter(TaskResultCommand, "ErrCode", DbType.Int32);
                db.AddInParameter(TaskResultCommand, "ObjectID", DbType.Int32);
                db.AddInParameter(TaskResultCommand, "ErrMsg", DbType.String);

                DbCommand TaskDetailCommand = db.GetStoredProcCommand("spCRM_getTaskDetail");
                db.AddInParameter(TaskDetailCommand, "TaskID", DbType.Int32);

                // Uses the instance field sql, which is initialised before Execute runs.
                DbCommand DelTaskCommand = db.GetSqlStringCommand(sql);
                db.AddInParameter(DelTaskCommand, "TaskID", DbType.Int32);
                
                DbCommand ModifyTaskCommand = db.GetStoredProcCommand("spCRM_updateTaskStatus");
                db.AddInParameter(ModifyTaskCommand, "TaskID", DbType.Int32);
                db.AddInParameter(ModifyTaskCommand, "Status", DbType.Int32);
                db.AddInParameter(ModifyTaskCommand, "Flag", DbType.Int32);


                // Task type 3 and the auto-time flag are the only inputs to task selection.
                DbCommand GetTaskCommand = db.GetStoredProcCommand("spCRM_getTask");
                db.AddInParameter(GetTaskCommand, "TaskType", DbType.Int32, 3);
                db.AddInParameter(GetTaskCommand, "isAutoSync", DbType.Boolean, autoTimeTaskRuned);
                
                DataSet dataSet = db.ExecuteDataSet(GetTaskCommand);
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    // Rows are filtered by ExecuteAction here, and ExecuteDataSyncTask checks the
                    // action again from the detail row.
                    foreach (DataRow dr in dataSet.Tables[0].Rows)
                    {
                        int Action = Convert.ToInt32(dr["ExecuteAction"]);
                        if (Action == (int)ZalvoLio.Frame.BehindTask.BehindTaskType.DataSync)
                        {
                            ExecuteDataSyncTask(crm, db, Convert.ToInt32(dr["TaskId"]), TaskResultCommand, TaskDetailCommand, DelTaskCommand, ModifyTaskCommand);
                        }
                    }
                }

                
                CrmLogger.Write(string.Format("{0}数据同步执行完成", crm.Job));
            }
            catch (Exception ex)
            {
                // Logs only the message text; the tasks already handled keep the status and result
                // records they were given.
                CrmLogger.Write(string.Format("{0}数据同步发生错误：" + ex.Message, crm.Job));
            }
        }

        /// <summary>
        /// Deletes the dispatch row and its CRM_DataSyncTaskDetail rows only when the task is
        /// temporary and has status 2. Tasks that failed with status 0, and non-temporary tasks,
        /// are kept.
        /// </summary>
        private string sql = @" IF EXISTS(SELECT 1 FROM CRM_DispatchTask WHERE TaskID=@TaskID AND Status = 2 AND IsTempTask = 1)
                        BEGIN
	                        DELETE CRM_DispatchTask WHERE TaskID=@TaskID
	                        DELETE Dbo.CRM_DataSyncTaskDetail WHERE TaskID=@TaskID
                        END";

    }
}
