/*
 * Declares callbacks a resource implements for the check flow; the methods taking a DbTransaction
 * act inside the caller's transaction.
 */
namespace ZalvoLio.CheckAndSign
{    
    using System.Data.Common;
    using ZalvoLio.Model;
    
    /// <summary>
    /// resource 要实现的接口
    /// </summary>
    public interface IResourceCheck
    {        
        void AllCheckPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID);

        /// <summary>
        /// The message methods take no transaction and receive the current user's name for the
        /// notice.
        /// </summary>
        void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName);

        void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName);

        void UpdateCheckState(DbTransaction tran, string typeID, CheckStateType state);
    }
}
