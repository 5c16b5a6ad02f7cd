/*
 * Hands interunits over to another employee or department and reads back their transfer history.
 * Transfer checks that a target is given, has the DAL move the records and writes an operation log
 * whose text GetLogDescriptionByMove builds from the same arguments. When a target employee is
 * set, it also sends that employee a notice. The history query wraps DAL rows in
 * TransferHistoryInfo objects, and HasTransfer forwards to the DAL without the shared exception
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;



namespace ZalvoLio.BLL
{
    public class InterunitTransferManager : CrmBllBase
    {
        /// <summary>
        /// 转移业务类
        /// </summary>
        private InterunitTransferManageDAL DAL;

        /// <summary>
        /// 业务类构造函数
        /// </summary>
        public InterunitTransferManager()
        {
            this.DAL = new InterunitTransferManageDAL();
        }

        /// <summary>
        /// 操作业务逻辑。
        /// </summary>
        /// <param name="typeIds">往来单位编号列表。</param>
        /// <param name="cfg">移交往来单位参数信息。</param>
        public void Transfer(List<string> typeIds, InterunitHandOverParameterInfo cfg)
        {
            try
            {
                // Either a target employee or a target department is enough; when both are blank,
                // nothing is moved, logged or sent.
                if (String.IsNullOrWhiteSpace(cfg.TargetEmployeeTypeID) && String.IsNullOrWhiteSpace(cfg.HandOverDepartment))
                {
                    throw new BusinessException(UILang.CustomerManage.CUSTOMER_HANDOVER_ERRINFO);
                }
                // The DAL transfer runs before the log and the message, so a failure here leaves
                // no log entry or notice; a failure while logging or messaging comes after
                // DAL.Transfer has already returned.
                this.DAL.Transfer(typeIds, cfg);

                //添加移交操作日志
                LogInfoManager.Singleton.AddLog(LogAction.Move, CrmBizObjectType.Interunit, GetLogDescriptionByMove(typeIds, cfg));

                //手动发送移交客户提醒消息
                if (!string.IsNullOrWhiteSpace(cfg.TargetEmployeeTypeID))
                {
                    // The notice goes to the target employee alone, under the administrator type
                    // id with a fixed sender name and an empty source type id; its text counts
                    // typeIds, so a duplicated id is counted twice.
                    List<string> receivers = new List<string>();
                    receivers.Add(cfg.TargetEmployeeTypeID);
                    string sourceTypeID = string.Empty;
                    CrmImMessageInfo messageInfo = new CrmImMessageInfo()
                    {
                        IsRead = false,
                        SenderTypeID = ConstDefined.AdminTypeID,
                        SenderName = "管理员",
                        Content = "移交客户资料通知：" + this.CurrentUserInfo.Name + "于 " + DateTime.Now.ToString() + " 移交了 " + typeIds.Count.ToString() + " 个客户给你",
                        BeginSendTime=System.DateTime.Now,
                        MsgType = MessageType.只发送,
                        SourceType = MessageSourceType.客户提醒,
                        SourceTypeID=sourceTypeID
                    };
                    new MessageManager().SendWithoutException(messageInfo, receivers, false);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 若传入的往来单位是某个往来单位的员工关系型往来单位，则返回该员工关系型往来单位的移交记录。
        /// </summary>
        /// <param name="interunit">往来单位编号。</param>
        /// <returns>成功则返回某往来单位的移交记录列表。</returns>
        public List<TransferHistoryInfo> GetTransferHistory(string interunit)
        {
            try
            {
                // One TransferHistoryInfo per returned row, in DAL order; a table with no rows
                // gives an empty list.
                DataTable result = DAL.SelectTransferHistory(interunit);
                List<TransferHistoryInfo> resultList = new List<TransferHistoryInfo>();
                foreach (DataRow row in result.Rows)
                {
                    resultList.Add(new TransferHistoryInfo(row));
                }
                return resultList;
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 传入往来单位，查询该往来单位是否有被移交记录。
        /// </summary>
        /// <param name="interunit">往来单位编号。</param>
        /// <returns></returns>
        public bool HasTransfer(string interunit)
        {
            // No try/catch: DAL exceptions reach the caller unlogged and unwrapped.
            return DAL.HasTransfer(interunit);
        }
        #region 返回移交客户操作描述内容
        public string GetLogDescriptionByMove(List<string> typeIds, InterunitHandOverParameterInfo cfg)
        {
            StringBuilder sbStr = new StringBuilder();
            // Every segment ends with LogInfoManager.Singleton.Seg, the last one included, so the
            // description always ends with a separator.
            sbStr.Append(this.CurrentUserInfo.Name + "于 " + DateTime.Now.ToString() + " 移交了 " + typeIds.Count.ToString() + " 个客户:" + LogInfoManager.Singleton.Seg);
            // Names come from a new InterunitManager lookup on the same type ids that were passed
            // to the transfer.
            sbStr.Append(new InterunitManager().GetInterunitNamesByTypeIds(typeIds) + LogInfoManager.Singleton.Seg);
            if (!string.IsNullOrWhiteSpace(cfg.HandOverDepartment))
                sbStr.Append("归属部门移交到:" + new DepartmentManager().GetDepartmentName(cfg.HandOverDepartment) + LogInfoManager.Singleton.Seg);
            // This heading is always written, even when no handover flag is set; each set flag
            // then adds one label in the fixed order below. With only IsHandOverActivity and
            // IsHandOverContract set, the heading is followed by 关联工作活动 and then 关联合同.
            sbStr.Append("移交关联项:" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverActivity)
                sbStr.Append("关联工作活动" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverSchedule)
                sbStr.Append("关联日程" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverSalesTask)
                sbStr.Append("关联跟单" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverLinkMan)
                sbStr.Append("联系人" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverSalesRegister)
                sbStr.Append("关联交易" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverFee)
                sbStr.Append("关联费用" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverNotepaper)
                sbStr.Append("关联便签" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverService)
                sbStr.Append("关联服务" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverContract)
                sbStr.Append("关联合同" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverPrice)
                sbStr.Append("关联报价" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverUploadfile)
                sbStr.Append("关联附件" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverArticle)
                sbStr.Append("关联文章" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverReport)
                sbStr.Append("关联工作流" + LogInfoManager.Singleton.Seg);
            if (cfg.IsHandOverMyTask)
                sbStr.Append("关联目标" + LogInfoManager.Singleton.Seg);
            // A null Comment concatenates as an empty string, leaving just the 移交原因: label.
            sbStr.Append("移交原因:" + cfg.Comment + LogInfoManager.Singleton.Seg);
            return sbStr.ToString();
        }
        #endregion
    }
}
