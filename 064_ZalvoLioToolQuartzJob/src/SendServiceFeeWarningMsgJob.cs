/*
 * Quartz job that sends service-fee warning text messages. Execute builds a SQL database from the
 * trigger context and calls MsgProcess, which reads the rows to send from a stored procedure.
 * MsgProcess then reads the SMS platform account and password from the system parameter table and
 * sends each row through the context's SMS service. Each failed send is stored as a system message
 * through a batch stored procedure, so failures are recorded rather than retried. An exception
 * ends the run and is logged with the job name.
 */
using ZalvoLio.Frame.Log;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Quartz;
using System;
using System.Data;
using System.Data.Common;
namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// 客户服务收费预警任务
    /// </summary>
    public class SendServiceFeeWarningMsgJob : CRMJob
    {
        /// <summary>
        /// Only the first result table is used. With no rows, the method returns before the SMS
        /// service, credentials or batch command are touched.
        /// </summary>
        private void MsgProcess(CRMContext crm, Database db)
        {
            DataTable data;
            using (DbCommand cmd = db.GetStoredProcCommand("spCRM_ServiceFeeWarningMsgJob"))
            {
                data = db.ExecuteDataSet(cmd).Tables[0];
            }

            if (data != null && data.Rows.Count > 0)
            {
                // A null SMS service means nothing can be sent, so the whole batch is skipped and
                // logged once.
                if (crm.SMS == null)
                {
                    CrmLogger.Write(string.Format("{0}手机短信无效或禁用", crm.Job));
                    return;
                }

                // 获取短信平台账号，密码
                string sMobileUserName = Convert.ToString(db.ExecuteScalar(CommandType.Text, "SELECT Value FROM CRM_SystemParameter WHERE Parameter='MobileUserName'"));
                string sMobileUserPassword = Convert.ToString(db.ExecuteScalar(CommandType.Text, "SELECT Value FROM CRM_SystemParameter WHERE Parameter='MobileUserPassword'"));

                // The batch command is built once. Mode, sender and type stay fixed, and the five
                // per-message parameters are overwritten before each execution.
                DbCommand cmd2 = db.GetStoredProcCommand("spCRM_MsgSenDbatch");

                db.AddInParameter(cmd2, "chvMode", DbType.AnsiString, "Normal");
                db.AddInParameter(cmd2, "chvSenderTypeID", DbType.AnsiString, ZalvoLio.Common.Resources.ConstDefined.AdminTypeID);
                db.AddInParameter(cmd2, "chvReceiverTypeIDList", DbType.AnsiString);
                db.AddInParameter(cmd2, "chvContent", DbType.AnsiString);
                db.AddInParameter(cmd2, "chvType", DbType.AnsiString, "System");
                db.AddInParameter(cmd2, "dtmBeginDate", DbType.DateTime);
                db.AddInParameter(cmd2, "chvSource", DbType.AnsiString);
                db.AddInParameter(cmd2, "chvSourceTypeID", DbType.AnsiString);

                string sObjectType, sObjectTypeID, sMobilePhone, sMsgContent, sReciveTypeID;


                string ERR = "";
                foreach (DataRow row in data.Rows)
                {
                    sObjectType = row["ObjectType"].ToString();
                    // DBNull columns become null. ObjectType needs no such check because
                    // DBNull.ToString() yields an empty string.
                    sObjectTypeID = row["ObjectTypeID"] == DBNull.Value ? null : row["ObjectTypeID"].ToString();
                    sMobilePhone = row["MobilePhone"] == DBNull.Value ? null : row["MobilePhone"].ToString();
                    sMsgContent = row["MsgContent"] == DBNull.Value ? null : row["MsgContent"].ToString();
                    sReciveTypeID = row["ReciveTypeID"] == DBNull.Value ? null : row["ReciveTypeID"].ToString();

                    // Rows with an empty or whitespace phone number or content are skipped without
                    // being recorded.
                    if (!string.IsNullOrWhiteSpace(sMobilePhone) && !string.IsNullOrWhiteSpace(sMsgContent))
                    {
                        // SendSMS reports failure through its return value and puts the reason in
                        // ERR, which is copied into the stored message text. Successful sends
                        // leave no record here.
                        if (!crm.SMS.SendSMS(sMobileUserName, sMobileUserPassword, sMobilePhone, sMsgContent, out ERR))
                        {
                            db.SetParameterValue(cmd2, "chvReceiverTypeIDList", sReciveTypeID);
                            db.SetParameterValue(cmd2, "chvContent", string.Format("发送短信提醒消息“{0}”时出现错误：{1}", sMsgContent, ERR));
                            db.SetParameterValue(cmd2, "dtmBeginDate", DateTime.Now);
                            db.SetParameterValue(cmd2, "chvSource", sObjectType);
                            db.SetParameterValue(cmd2, "chvSourceTypeID", sObjectTypeID);

                            db.ExecuteNonQuery(cmd2);
                        }
                    } // if (!string.IsNullOrWhiteSpace

                } // foreach (DataRow row
            }
        }

        public override void Execute(IJobExecutionContext context)
        {
            var _crm = CheckTriggerData(context);
            if (_crm == null) { return; }

            try
            {
                CrmLogger.Write(string.Format("{0}生成客户服务收费预警消息任务开始执行", _crm.Job));

                // 发生预警消息

                Database db = new SqlDatabase(_crm.DbConnectionStr);

                // Any exception thrown inside MsgProcess, including one from the send loop, stops
                // the remaining rows and is caught below.
                MsgProcess(_crm, db);


                CrmLogger.Write(string.Format("{0}生成客户服务收费预警消息任务执行完成", _crm.Job));

            }
            catch (Exception ex)
            {
                CrmLogger.Write(string.Format("{0}生成客户服务收费预警消息任务发生错误:" + ex.Message, _crm.Job));
            }
        }
    }
}
