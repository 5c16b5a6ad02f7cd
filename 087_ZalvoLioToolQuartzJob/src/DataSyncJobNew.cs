/*
 * Runs as a scheduled job that synchronises CRM data with an ERP database, one pending task at a
 * time. Execute refuses to start unless both connection strings are set, resets leftover sync
 * rows, and uses GetXTAutoTime to decide whether the current minute equals the configured
 * automatic time. It then builds four reusable commands and calls ExecuteDataSyncTask for each
 * DataSync task that spCRM_getTask returns. That method reads the task detail and picks an
 * IDataSync implementation from SyncType. It then writes the task status, a result record and the
 * conditional delete of finished temporary tasks, in that order. Every failed check or exception
 * sets ErrCode -1, which is what drives logging.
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
    /// Inherits CheckTriggerData from CRMJob; the CRMContext it returns carries both connection
    /// strings and the job name.
    /// </summary>
    public class DataSyncJobNew : CRMJob
    {
        /// <summary>
        /// Sends two SELECTs in one batch: Tables[0] holds IsAuto and Tables[1] holds AutoTime.
        /// </summary>
        private void GetXTAutoTime(Microsoft.Practices.EnterpriseLibrary.Data.Database db, out bool isAuto, out string autoTime)
        {
            // These defaults stand when the IsAuto row is absent or not "1", and AutoTime is then
            // not read.
            isAuto = false;
            autoTime = "00:00";
            string sqlCmd = @"select value from CRM_SystemParameter  where parameter= 'IsAuto';select value from CRM_SystemParameter  where parameter= 'AutoTime'";
            using (DbCommand Command = db.GetSqlStringCommand(sqlCmd))
            {
                DataSet dataSet = db.ExecuteDataSet(Command);
                // The comparison is an exact string match, so only the value "1" turns automatic
                // sync on.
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
        /// The ERP connection is not checked here, because Execute returns before any task when it
        /// is blank. Each call sets every parameter of the shared commands again before running
        /// them.
        /// </summary>
        private void ExecuteDataSyncTask(CRMContext crm, Microsoft.Practices.EnterpriseLibrary.Data.Database db, int TaskID, DbCommand TaskResultCommand, DbCommand TaskDetailCommand, DbCommand DelTaskCommand, DbCommand ModifyTaskCommand)
        {           

            db.SetParameterValue(TaskDetailCommand, "TaskID", TaskID);
            DataSet detailSet = db.ExecuteDataSet(TaskDetailCommand);
            if (detailSet != null && detailSet.Tables.Count > 0 && detailSet.Tables[0].Rows.Count > 0)
            {
                // Only the first detail row is used for the task.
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

                // Read for every task, but only the V3 branch converts and passes it.
                string isSyncVip = dr["isSyncVip"].ToString();


                try
                {
                    if (Action == (int)ZalvoLio.Frame.BehindTask.BehindTaskType.DataSync)
                    {

                        IDataSync sync;
                        
                        // Enum.Parse ignores case. An empty or unknown SyncType throws
                        // ArgumentException, which the catch below turns into status 0, Flag 1 and
                        // a logged message.
                        switch ((ZalvoLio.Frame.DataSync.DataSyncType)Enum.Parse(typeof(ZalvoLio.Frame.DataSync.DataSyncType), synctype, true))
                        {
                            case ZalvoLio.Frame.DataSync.DataSyncType.V3:
                                sync = new ZalvoLio.Frame.DataSync.V3(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    int isSyncVipValue = 0;
                                    if (!string.IsNullOrEmpty(isSyncVip))
                                        isSyncVipValue = int.Parse(isSyncVip);
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, isSyncVipValue);
                                }
                                else
                                {
                                    // A failed ProductVerIsOK now sets ErrCode -1, so its message
                                    // is logged below, but the task still gets status 2.
                                    ErrCode = -1;
                                }
                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.HH:
                                sync = new ZalvoLio.Frame.DataSync.HH(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                else
                                {
                                    ErrCode = -1;
                                }
                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.A8:
                                sync = new ZalvoLio.Frame.DataSync.A8(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                else
                                {
                                    ErrCode = -1;
                                }
                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.RENMETRA:
                                sync = new global::CrmErpDataSync2(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                else
                                {
                                    ErrCode = -1;
                                }
                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.GM:
                                sync = new global::CrmErpDataSync(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                else
                                {
                                    ErrCode = -1;
                                }

                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.K3:
                                sync = new ZalvoLio.Frame.DataSync.ECTK3(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                else
                                {
                                    ErrCode = -1;
                                }

                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.QP:
                                sync = new ZalvoLio.Frame.DataSync.QP(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                else
                                {
                                    ErrCode = -1;
                                }

                                break;
                            case ZalvoLio.Frame.DataSync.DataSyncType.U6:
                                sync = new ZalvoLio.Frame.DataSync.ECTU6(crm.DbConnectionStr, crm.ErpDbConnectionStr);
                                if (sync.ProductVerIsOK(out errmsg))
                                {
                                    sync.Synchronization(Direction, CRMType, NodeType, Object, Dep, out errmsg, out ErrCode, 0);
                                }
                                else
                                {
                                    ErrCode = -1;
                                }

                                break;
                            default:
                                // Sets ErrCode -1 so that an unimplemented SyncType is logged; the
                                // status is still 2.
                                ErrCode = -1;
                                errmsg = "暂时没有实现数据同步。";
                                break;
                        }



                        // Reached whenever no exception occurred, so status 2 does not mean the
                        // sync succeeded. The logged ErrCode and errmsg carry that outcome.
                        TaskStatus = 2;
                    }
                    else
                    {
                        // A non-DataSync action leaves here without touching status, result or the
                        // delete command.
                        return;
                    }
                    
                }
                catch (Exception e)
                {
                    // Setting ErrCode -1 here makes the exception text go through the same logging
                    // step as sync errors.
                    ErrCode = -1;
                    errmsg = "执行同步任务【" + TaskID + "】调用Synchronization时发生try--catch错误：" + e.Message;
                    needSendException = true;
                    TaskStatus = 0;
                }

                // Every error path in this method sets ErrCode -1, so this is the single place
                // where failures reach the log.
                if (ErrCode == -1)
                {
                    CrmLogger.Write(errmsg);
                }
                db.SetParameterValue(ModifyTaskCommand, "TaskID", TaskID);
                db.SetParameterValue(ModifyTaskCommand, "Status", TaskStatus);
                // Flag 1 marks that the catch ran, as opposed to an error the sync returned.
                if (needSendException)
                    db.SetParameterValue(ModifyTaskCommand, "Flag", 1);
                else
                    db.SetParameterValue(ModifyTaskCommand, "Flag", 0);
                db.ExecuteNonQuery(ModifyTaskCommand);

                db.SetParameterValue(TaskResultCommand, "TaskID", TaskID);
                // ErrCode is written as 0 in every case; the real outcome is carried in ErrMsg
                // and, for failures, in the log.
                db.SetParameterValue(TaskResultCommand, "ErrCode", 0);
                db.SetParameterValue(TaskResultCommand, "ObjectID", 0);
                db.SetParameterValue(TaskResultCommand, "ErrMsg", errmsg);
                db.ExecuteNonQuery(TaskResultCommand);
            }
            else
            {
                // A missing detail row deletes the dispatch row by its integer TaskID and records
                // the message with ErrCode 0.
                db.ExecuteNonQuery(CommandType.Text, "delete CRM_DispatchTask where TaskID=" + TaskID);
                db.SetParameterValue(TaskResultCommand, "TaskID", TaskID);
                db.SetParameterValue(TaskResultCommand, "ErrCode", 0);
                db.SetParameterValue(TaskResultCommand, "ObjectID", 0);
                db.SetParameterValue(TaskResultCommand, "ErrMsg", "指定的任务明细不存在！");
                db.ExecuteNonQuery(TaskResultCommand);
            }
            // Runs after the status command, so its Status = 2 check sees the procedure's update.
            // After the delete above, its IF finds no row and removes nothing.
            db.SetParameterValue(DelTaskCommand, "TaskID", TaskID);
            db.ExecuteNonQuery(DelTaskCommand);
        }

        /// <summary>
        /// Exceptions outside ExecuteDataSyncTask's inner try, such as a failed database call, end
        /// the run in the outer catch, so the remaining tasks wait for the next trigger.
        /// </summary>
        public override void Execute(IJobExecutionContext context)
        {
            CRMContext crm = CheckTriggerData(context);
            if (crm == null)
                return;

            Microsoft.Practices.EnterpriseLibrary.Data.Database db = null;
           
            // Both connection checks run once per run, before any database object is made. A blank
            // value, including whitespace only, stops the run after a timestamped log line.
            if (string.IsNullOrWhiteSpace(crm.DbConnectionStr))
            {
                CrmLogger.Write(string.Format("连接CRM数据库没有设置，无法数据同步。任务执行时间：{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                return;
            }
            if (string.IsNullOrWhiteSpace(crm.ErpDbConnectionStr))
            {
                CrmLogger.Write(string.Format("连接ERP数据库没有设置，无法数据同步。任务执行时间：{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                return;
            }
            db = new SqlDatabase(crm.DbConnectionStr);
            // True only when automatic sync is on, the time parses, and it equals the current
            // minute. It is passed to spCRM_getTask as isAutoSync.
            bool autoTimeTaskRuned = false;
            try
            {
                CrmLogger.Write(string.Format("{0}数据同步Master开始执行：", crm.Job));
                #region 自动执行出错的数据同步任务
                // The batch deletes temporary rows with Status 2 and ExecuteAction 4, then sets
                // Status 0 and ErrCount 0 on every other ExecuteAction 4 row before tasks are
                // fetched.
                db.ExecuteNonQuery(CommandType.Text,
                   @"delete CRM_DispatchTask where Status=2 and ExecuteAction=4 and IsTempTask = 1
                                                       update CRM_DispatchTask set Status=0,ErrCount = 0 where ExecuteAction=4 
                                   ");
                #endregion

                #region 获取是否达到任务执行时间
                bool isAuto;
                string autoTime;
   
                GetXTAutoTime(db, out isAuto, out autoTime);
                int h=0;int m=0;
                if (isAuto)
                {
                    // Uses the first two ':'-separated parts. For example, "18:05" gives h=18 and
                    // m=5, while "1805" has one part, is logged as invalid and disables auto sync.
                    string[] autoTimeA = autoTime.Split(':');
                    if (autoTimeA.Length < 2)
                    {
                        CrmLogger.Write(string.Format("设置的自动同步时间【{0}】格式无效，必须为【00:00】。", autoTime));
                        isAuto = false;                        
                    }
                    else
                    {
                        try
                        {
                            // A part that is not a number, such as "aa", throws and is caught. An
                            // out-of-range hour such as 25 parses but can never equal the current
                            // time.
                            h = Convert.ToInt32(autoTimeA[0]);
                            m = Convert.ToInt32(autoTimeA[1]);
                        }
                        catch
                        {
                            CrmLogger.Write(string.Format("设置的自动同步时间【{0}】格式无效，必须为【00:00】。", autoTime));
                            isAuto = false;                            
                        }
                    }

                    // This comparison only runs when automatic sync is on and the time parsed.
                    if (isAuto)
                    {
                        // Seconds are zero on both sides, so the difference is a whole number of
                        // minutes and falls under 30 seconds only for the same hour and minute.
                        // For example, "18:05" matches from 18:05:00 to 18:05:59 and not at 18:06.
                        TimeSpan settingTime = new TimeSpan(h, m, 0);
                        DateTime t = DateTime.Now;
                        TimeSpan currentTime = new TimeSpan(t.Hour, t.Minute, 0);
                        if (Math.Abs(settingTime.Subtract(currentTime).TotalSeconds) < 30)
                        {
                            autoTimeTaskRuned = true;
                        }
                    }
                }
                #endregion

                #region define some DbCommand
                // The four commands below are built once and shared by every task;
                // ExecuteDataSyncTask assigns their values per task.
                DbCommand TaskResultCommand = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                db.AddInParameter(TaskResultCommand, "TaskID", DbType.Int32);
                db.AddInParameter(TaskResultCommand, "ErrCode", DbType.Int32);
                db.AddInParameter(TaskResultCommand, "ObjectID", DbType.Int32);
                db.AddInParameter(TaskResultCommand, "ErrMsg", DbType.String);

                DbCommand TaskDetailCommand = db.GetStoredProcCommand("spCRM_getTaskDetail");
                db.AddInParameter(TaskDetailCommand, "TaskID", DbType.Int32);

                // Deletes the dispatch row and its CRM_DataSyncTaskDetail rows only when the task
                // is temporary and has status 2; other tasks stay.
                string sql = @"
                        IF EXISTS(SELECT 1 FROM CRM_DispatchTask WHERE TaskID=@TaskID AND Status = 2 AND IsTempTask = 1)
                        BEGIN
	                        DELETE CRM_DispatchTask WHERE TaskID=@TaskID
	                        DELETE Dbo.CRM_DataSyncTaskDetail WHERE TaskID=@TaskID
                        END
                ";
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
                #endregion

                DataSet dataSet = db.ExecuteDataSet(GetTaskCommand);
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    // The ExecuteAction filter here is repeated inside ExecuteDataSyncTask using
                    // the detail row's value.
                    foreach (DataRow dr in dataSet.Tables[0].Rows)
                    {
                        int Action = Convert.ToInt32(dr["ExecuteAction"]);
                        if (Action == (int)ZalvoLio.Frame.BehindTask.BehindTaskType.DataSync)
                        {
                            ExecuteDataSyncTask(crm, db, Convert.ToInt32(dr["TaskId"]), TaskResultCommand, TaskDetailCommand, DelTaskCommand, ModifyTaskCommand);
                        }
                    }
                }


                CrmLogger.Write(string.Format("{0}数据同步Master执行完成。", crm.Job));
            }
            catch (System.Exception ex)
            {
                // Logs the job name and the exception message; tasks already handled keep the
                // records written for them.
                CrmLogger.Write(string.Format("{0}数据同步Master发生错误：{1}", crm.Job, ex.Message));
            }
        }

    }
}
