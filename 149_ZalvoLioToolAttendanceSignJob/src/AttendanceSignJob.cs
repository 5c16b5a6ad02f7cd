/*
 * Quartz job that, given a context from the trigger data, runs one stored procedure on that
 * context's SQL Server connection and logs its start, completion or error message.
 */
using System;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Quartz;
using ZalvoLio.Frame.Log;

namespace ZalvoLio.Tool.AttendanceSignJob
{
    public class AttendanceSignJob : ZalvoLio.Tool.QuartzJob.CRMJob
    {

        public override void Execute(IJobExecutionContext context)
        {
            var crmContext = CheckTriggerData(context);
            // Null means there is no usable context, so the run ends with no database call and no
            // log entry.
            if (crmContext == null)
            {
                return;
            }
            try
            {
                CrmLogger.Write(string.Format("{0}生成未考勤签到任务开始执行", crmContext.Job));
                Database db = new SqlDatabase(crmContext.DbConnectionStr);
                using (DbCommand dbCommand = db.GetStoredProcCommand("spCRM_SystemTaskGenerateNoAttendaceSign"))
                {
                    db.ExecuteNonQuery(dbCommand);
                }
                CrmLogger.Write(string.Format("{0}生成未考勤签到任务执行完成", crmContext.Job));
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so Execute returns normally after a
                // failure.
                CrmLogger.Write(string.Format("{0}生成未考勤签到任务发生错误:{1}", crmContext.Job, ex.Message));
            }
        }
    }
}
