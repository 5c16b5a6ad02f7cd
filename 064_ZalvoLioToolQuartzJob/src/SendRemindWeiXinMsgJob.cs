/*
 * Quartz job that hands a SQL database built from the trigger context to WeiXinSendOfflineMsg.
 * That class sends pending WeChat messages and returns text lines through an out list, and each
 * line is written to the log. Exceptions are logged with the job name and not rethrown.
 */
using System;
using System.Collections.Generic;
using Quartz;
using ZalvoLio.Frame.Log;
using ZalvoLio.Business.WeiXinManage;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;


namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// 微信离线消息发送任务
    /// </summary>
    public class SendRemindWeiXinMsgJob:CRMJob
    {
        public override void Execute(IJobExecutionContext context)
        {
            var _crm = CheckTriggerData(context);
            if (_crm == null) { return; }
            try
            {
                CrmLogger.Write(string.Format("{0}发送提醒(Remind)微信消息任务开始执行", _crm.Job));
                
                Database db = new SqlDatabase(_crm.DbConnectionStr);
                WeiXinSendOfflineMsg  wx = new WeiXinSendOfflineMsg(db);
                
                List<string>  msgs;
               
                wx.SendOfflineWeiXinMessage(_crm.Job, out msgs);

                // The out list may come back null, in which case only the start and end lines are
                // logged.
                if (msgs != null)
                {
                    msgs.ForEach(item => CrmLogger.Write(item));
                }
                CrmLogger.Write(string.Format("{0}发送提醒(Remind)微信消息任务执行完成", _crm.Job));

            }
            catch (Exception ex)
            {
                CrmLogger.Write(string.Format("{0}发送提醒(Remind)微信消息发生错误：" + ex.Message, _crm.Job));
            }
        }
    }
}
