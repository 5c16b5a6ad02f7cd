/*
 * Quartz job that sends pending alert text messages. Execute builds a SQL database from the
 * trigger context and calls SendSms, which reads the alert rows from a stored procedure. If the
 * context has an SMS service, SendSms sends each row using the platform account and password from
 * the system parameter table. A failed send is recorded as a system message through a batch stored
 * procedure, with the row's object type turned into a source name. SendSms catches and logs its
 * own exceptions, so Execute's catch only sees errors raised outside it.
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
    /// 短信离线消息发送任务
    /// </summary>
    public class SendSmsMsgJob:CRMJob
    {
        /// <summary>
        /// The alert rows are fetched before the SMS check, so the procedure runs even when sending
        /// is disabled. In that case the null service is logged and the rows are dropped.
        /// </summary>
        private void SendSms(CRMContext crm,Database Db )
        {
            try
            {
                DbCommand cmd = Db.GetStoredProcCommand("spCRM_CheckSystemAlertMessage");

                DataTable data = Db.ExecuteDataSet(cmd).Tables[0];
                if (crm.SMS == null)
                {
                    CrmLogger.Write(string.Format("{0}手机短信无效或禁用", crm.Job));
                }
                else
                {
                    // 获取短信平台账号，密码
                    string sMobileUserName = Convert.ToString(Db.ExecuteScalar(CommandType.Text, "SELECT Value FROM CRM_SystemParameter WHERE Parameter='MobileUserName'"));
                    string sMobileUserPassword = Convert.ToString(Db.ExecuteScalar(CommandType.Text, "SELECT Value FROM CRM_SystemParameter WHERE Parameter='MobileUserPassword'"));

                    // Built once per run, with the fixed values set here. The five per-row
                    // parameters are overwritten before each ExecuteNonQuery.
                    DbCommand cmd2 = Db.GetStoredProcCommand("spCRM_MsgSenDbatch");

                    Db.AddInParameter(cmd2, "chvMode", DbType.AnsiString, "Normal");
                    Db.AddInParameter(cmd2, "chvSenderTypeID", DbType.AnsiString, ZalvoLio.Common.Resources.ConstDefined.AdminTypeID);
                    Db.AddInParameter(cmd2, "chvReceiverTypeIDList", DbType.AnsiString);
                    Db.AddInParameter(cmd2, "chvContent", DbType.AnsiString);
                    Db.AddInParameter(cmd2, "chvType", DbType.AnsiString, "System");
                    Db.AddInParameter(cmd2, "dtmBeginDate", DbType.DateTime);
                    Db.AddInParameter(cmd2, "chvSource", DbType.AnsiString);
                    Db.AddInParameter(cmd2, "chvSourceTypeID", DbType.AnsiString);

                    string sObjectType, sObjectTypeID, sMobilePhone, sMsgContent, sReciveTypeID;


                    string ERR = "";
                    foreach (DataRow row in data.Rows)
                    {
                        sObjectType = row["ObjectType"].ToString();
                        sObjectTypeID = row["ObjectTypeID"] == DBNull.Value ? null : row["ObjectTypeID"].ToString();
                        sMobilePhone = row["MobilePhone"] == DBNull.Value ? null : row["MobilePhone"].ToString();
                        sMsgContent = row["MsgContent"] == DBNull.Value ? null : row["MsgContent"].ToString();
                        sReciveTypeID = row["ReciveTypeID"] == DBNull.Value ? null : row["ReciveTypeID"].ToString();

                        // Rows lacking a phone number or content are skipped without being
                        // recorded.
                        if (!string.IsNullOrWhiteSpace(sMobilePhone) && !string.IsNullOrWhiteSpace(sMsgContent))
                        {
                            // Only failed sends reach the batch procedure; successful ones leave
                            // no record.
                            if (!crm.SMS.SendSMS(sMobileUserName, sMobileUserPassword, sMobilePhone, sMsgContent, out ERR))
                            {
                                string _source;
                                // Matching uses the lower-cased type. ServiceNotice becomes
                                // servicenotice and maps to Service, and CarYearDetection maps to
                                // Car. Any unlisted type, such as Visit, is passed through
                                // unchanged, and a DBNull ObjectType arrives here as an empty
                                // string.
                                switch (sObjectType.ToLower())
                                {
                                    case "schedule":
                                        _source = "Schedule";
                                        break;
                                    case "servicenotice":
                                        _source = "Service";
                                        break;
                                    case "caryeardetection":
                                        _source = "Car";
                                        break;
                                    case "meet":
                                        _source = "Meet";
                                        break;

                                    default:
                                        _source = sObjectType;
                                        break;
                                }
                                Db.SetParameterValue(cmd2, "chvReceiverTypeIDList", sReciveTypeID);
                                Db.SetParameterValue(cmd2, "chvContent", string.Format("发送短信提醒消息“{0}”时出现错误：{1}", sMsgContent, ERR));
                                Db.SetParameterValue(cmd2, "dtmBeginDate", DateTime.Now);
                                Db.SetParameterValue(cmd2, "chvSource", _source);
                                Db.SetParameterValue(cmd2, "chvSourceTypeID", sObjectTypeID);

                                // Executes once per failed row. An exception here ends the loop
                                // and lands in the catch below.
                                Db.ExecuteNonQuery(cmd2);
                            }
                        } // if (!string.IsNullOrWhiteSpace

                    } // foreach (DataRow row

                }
                


            }
            catch (Exception ex)
            {
                // ex.Message fills the only placeholder, so it appears ahead of the fixed text and
                // the job name is not part of this log line.
                CrmLogger.Write(string.Format("{0}手机短信发生错误：", ex.Message));
            }
        }
        public override void Execute(IJobExecutionContext context)
        {
            var _crm = CheckTriggerData(context);
            if (_crm == null) { return; }
            try
            {
                CrmLogger.Write(string.Format("{0}发送离线短信消息任务开始执行", _crm.Job));

                // 发送离线短信

                Database db = new SqlDatabase(_crm.DbConnectionStr);
                SendSms(_crm, db);

                CrmLogger.Write(string.Format("{0}发送离线短信消息任务执行完成", _crm.Job));

            }
            catch (Exception ex)
            {
                CrmLogger.Write(string.Format("{0}发送离线短信消息发生错误：" + ex.Message, _crm.Job));
            }
        }
    }
}
