/*
 * Quartz job that asks the database to build today's WeChat alert messages. It calls one stored
 * procedure three times on the same command, once each for the Interunit/Style, SalesTask/Exceed
 * and Attendance/SignInOut pairs. The parameters are declared once, and only the two object values
 * change between runs. Any exception stops the remaining runs and is logged with the job name.
 */
using System;
using Quartz;
using ZalvoLio.Frame.Log;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;


namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// 微信离线消息发送任务
    /// </summary>
    public class MakeSystemWeiXinMessageJob: CRMJob
    {
        public override void Execute(IJobExecutionContext context)
        {
            var _crm = CheckTriggerData(context);
            if (_crm == null) { return; }

            try
            {
                CrmLogger.Write(string.Format("{0}生成微信预警提醒消息任务开始执行", _crm.Job));

                Database db = new SqlDatabase(_crm.DbConnectionStr);

                using (DbCommand cmd = db.GetStoredProcCommand("spCRM_SystemAlertListForWeiXinMsg"))
                {
                    // The date is passed as a current-culture short date string, so it has no time
                    // part. The provider converts it for the Date parameter.
                    string sDay = DateTime.Now.ToShortDateString();
                    db.AddInParameter(cmd, "chvCoObject", DbType.AnsiString);
                    db.AddInParameter(cmd, "chvSubCoObject", DbType.AnsiString);
                    db.AddInParameter(cmd, "chvCoObjectTypeID", DbType.AnsiString);
                    db.AddInParameter(cmd, "Day", DbType.Date, sDay);

                    // The three runs go in this order and share the same Day value. A failure here
                    // means the SalesTask and Attendance runs never happen.
                    db.SetParameterValue(cmd, "chvCoObject", "Interunit");
                    db.SetParameterValue(cmd, "chvSubCoObject", "Style");
                    db.ExecuteNonQuery(cmd);

                    db.SetParameterValue(cmd, "chvCoObject", "SalesTask");
                    db.SetParameterValue(cmd, "chvSubCoObject", "Exceed");
                    db.ExecuteNonQuery(cmd);

                    db.SetParameterValue(cmd, "chvCoObject", "Attendance");
                    db.SetParameterValue(cmd, "chvSubCoObject", "SignInOut");
                    db.ExecuteNonQuery(cmd);
                } // using (DbCommand cmd
                CrmLogger.Write(string.Format("{0}生成微信预警提醒消息任务执行完成", _crm.Job));

            }
            catch (Exception ex)
            {
                CrmLogger.Write(string.Format("{0}生成微信预警提醒消息任务发生错误:" + ex.Message, _crm.Job));
            }
        }
    }
}
