/*
 * Fetches KPI score log rows through the stored procedure spCRM_SelectScoreLog. It passes the
 * request's task creator, task type, KPI type and target date, plus the current user's TypeID. The
 * procedure's result is returned as KPIScoreLogInfo entities.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Bll
{
    public class GetScoreLog : BllBase
    {
        public override FetchResult Excute(string cmdJson) 
        {
            try
            {
                CmdLight cmdObj = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                string taskCreatorTypeID = cmdObj.Parameters["taskCreatorTypeID"] as string;
                string taskType = cmdObj.Parameters["taskType"] as string;
                string kpiTypeId = cmdObj.Parameters["kpiTypeId"] as string;
                string targetDate = cmdObj.Parameters["targetDate"] as string;
                CmdWrapper cmd = CmdHelper.CommandProc<KPIScoreLogInfo>();
                cmd.Text = "spCRM_SelectScoreLog";
                // taskType and targetDate are converted before the call, and an unparsable value
                // throws into the catch. Convert.ToInt32 of a null string gives 0, and
                // Convert.ToDateTime of a null string gives DateTime.MinValue.
                cmd.Parameters = new List<DbParam>()
                 {
                   CmdHelper.CreateParam("@TaskCreatorTypeID",taskCreatorTypeID,DataType.String,ParamDirection.Input,1),
                    CmdHelper.CreateParam("@TaskType",Convert.ToInt32(taskType),DataType.Decimal,ParamDirection.Input,1),
                    CmdHelper.CreateParam("@KPITypeID",kpiTypeId,DataType.String,ParamDirection.Input,1),
                    CmdHelper.CreateParam("@TargetDate",Convert.ToDateTime(targetDate),DataType.DateTime,ParamDirection.Input,1),
                     CmdHelper.CreateParam("@CurrentUser",CurrentUser.TypeID,DataType.String,ParamDirection.Input,1)
                 };
                return DbContext.Execute(cmd);
            }
            catch (Exception e)
            {

                return (new FetchResult()
                {
                    IsSuccess = false,
                    Msg = e.Message
                });
            }
        }
    }
}
