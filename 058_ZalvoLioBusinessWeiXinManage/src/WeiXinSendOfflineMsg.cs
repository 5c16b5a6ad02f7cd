/*
 * Works through a queue table of pending WeChat messages one batch per call. It reads up to ten
 * rows in id order and sends each workflow-type row as a graphic app message through
 * CRMWeixinAppManager. It adds log lines to msgs and deletes every processed row. The read and the
 * delete share the Database handle given to the constructor. A caller must call repeatedly to
 * empty the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;

namespace ZalvoLio.Business.WeiXinManage
{
    /// <summary>
    /// 发送待发送的微信消息（crm_WeiXinMessage）：每次取一批，经微信应用发送，发送后从表中删除
    /// </summary>
    public class WeiXinSendOfflineMsg
    {
        private Database db;

        public WeiXinSendOfflineMsg(Database db)
        {
            this.db = db;
        }

        /// <summary>
        /// 发送一批待发送的微信消息
        /// </summary>
        /// <param name="job">任务名</param>
        /// <param name="msgs">每条消息一行日志</param>
        public void SendOfflineWeiXinMessage(string job, out List<string> msgs)
        {
            msgs = new List<string>();
            DataTable outdt = GetWeiXinMessageData();   //从数据库中取待发送数据
            foreach (DataRow dr in outdt.Rows)
            {
                // Enum.Parse accepts a member name or a numeric string in ObjectType. An
                // unparsable value throws, which stops the rest of the batch and leaves that row
                // undeleted.
                CrmBizObjectType objtype = (CrmBizObjectType)Enum.Parse(typeof(CrmBizObjectType), dr["ObjectType"].ToString());
                switch (objtype)
                {
                    case CrmBizObjectType.StandardWorkFlow:   // 非业务工作流对象处理
                        CRMWeiXinNewsInfo sendmodel = new CRMWeiXinNewsInfo();
                        sendmodel.AppKey = "WeiXinApp_DoWork";
                        // The jump link targets the RemindDetail page, with the row's ObjectTypeID
                        // passed as the typeid value.
                        sendmodel.JumpPageUrl = CRMWeixinAppManager.Instance.GetWeiXinUrl(AppType.CRM.ToString(), "RemindDetail", "WeiXinApp_Remind", new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("typeid", dr["ObjectTypeID"].ToString()) });
                        // When no URL comes back, nothing is sent and no log line is added, yet
                        // the row is still deleted after the switch.
                        if (!string.IsNullOrEmpty(sendmodel.JumpPageUrl))
                        {
                            sendmodel.messagecontent = dr["MessageContent"].ToString();
                            sendmodel.Title = dr["Title"].ToString();
                            // toUser is a comma-separated id list, for example "a,b" becomes the
                            // two recipients a and b.
                            sendmodel.toUser = dr["toUser"].ToString().Split(',').ToList<string>();
                            List<string> errs = CRMWeixinAppManager.Instance.SendAppGraphicMessage(sendmodel);
                            // An empty error list counts as success. Otherwise all errors are
                            // joined with semicolons into the log line.
                            msgs.Add(errs.Count == 0
                                ? string.Format("{0}发送微信消息{1}：{2}", job, dr["id"], sendmodel.Title)
                                : string.Format("{0}发送微信消息{1}发生错误：{2}", job, dr["id"], string.Join(";", errs)));
                        }
                        break;
                    default:
                        // Other object types are logged as not sent but are still deleted below,
                        // so they are dropped rather than kept for later.
                        msgs.Add(string.Format("{0}微信消息{1}的对象类型{2}不发送", job, dr["id"], objtype));
                        break;
                }
                // 从数据中删除
                DelWeiXinMessageData(Convert.ToInt32(dr["id"]));
            }
        }

        /// <summary>
        /// 取待发送的微信消息（每次10条）
        /// </summary>
        private DataTable GetWeiXinMessageData()
        {
            // Ordering by id makes each batch take the lowest ids first, and TOP 10 caps the batch
            // at ten rows.
            using (DbCommand com = db.GetSqlStringCommand("SELECT top 10 * from crm_WeiXinMessage order by id "))
            {
                return db.ExecuteDataSet(com).Tables[0];
            }
        }

        /// <summary>
        /// 删除微信消息
        /// </summary>
        private void DelWeiXinMessageData(int id)
        {
            using (DbCommand com = db.GetSqlStringCommand("delete crm_WeiXinMessage where id=@id "))
            {
                // The id is bound as an Int32 parameter. Each row is deleted right after its send
                // attempt, whether the send succeeded or not.
                db.AddInParameter(com, "id", DbType.Int32, id);
                db.ExecuteNonQuery(com);
            }
        }
    }
}
