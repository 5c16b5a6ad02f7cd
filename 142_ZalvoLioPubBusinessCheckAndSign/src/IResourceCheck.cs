/*
 * Contract a resource type implements to take part in checking: it decides whether checking is
 * allowed, writes the check state to its own main table, and reacts after a check action and after
 * all checks pass. The two members that take a DbTransaction do their work inside a transaction
 * the caller owns, while the message members take none.
 */
using System;
using System.Data.Common;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CheckAndSign
{
    public interface IResourceCheck
    {
        /// <summary>
        /// 审核/「退审」动作成功后的处理
        /// </summary>
        void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo=null);

        /// <summary>
        ///  审核完成后的业务处理（逻辑处理，如工作流、任务创建等）
        /// </summary>
        void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo=null);

        /// <summary>
        /// Runs follow-up work after every check passes, inside the caller's transaction.
        /// </summary>
        void AllCheckPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID);

        /// <summary>
        /// 更新资源主业务表的审核状态，如：备货单
        /// </summary>
        void UpdateCheckState(DbTransaction tran, string typeID, CheckStateType state);

        /// <summary>
        ///判断是否可以审核（/「退审」）
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="lastModifyDate">主业务最后更新时间,例如备货单的lastupddate</param>
        /// <returns></returns>
        bool CanCheck(string typeID, DateTime? lastModifyDate);
    }
}
