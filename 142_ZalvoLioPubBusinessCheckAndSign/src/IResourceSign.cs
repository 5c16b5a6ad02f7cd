/*
 * Counter-sign version of the check contract. A resource type implements it to allow or refuse
 * signing and to react after one sign action and after all signs pass. Unlike the check contract,
 * it has no member that writes a state to the resource's own table.
 */
using System;
using System.Data.Common;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CheckAndSign
{
    public interface IResourceSign
    {
        /// <summary>
        /// 会签动作成功后的处理
        /// </summary>
        void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo=null);
        /// <summary>
        ///  会签完成后的业务处理（逻辑处理，如工作流、任务创建等）
        /// </summary>
        void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo=null);
        /// <summary>
        /// Runs follow-up work after every sign passes, inside the caller's transaction.
        /// </summary>
        void AllSignPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID);
        /// <summary>
        ///判断是否可以会签
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="lastModifyDate">主业务最后更新时间,例如备货单的lastupddate</param>
        /// <returns></returns>
        bool CanSign(string typeID, DateTime? lastModifyDate);
    }
}
