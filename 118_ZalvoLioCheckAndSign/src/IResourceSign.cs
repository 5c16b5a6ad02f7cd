/*
 * Declares the sign-flow callbacks a resource implements: one runs inside the caller's transaction
 * after all signs pass, and two send messages without a transaction.
 */
namespace ZalvoLio.CheckAndSign
{    
    using System.Data.Common;
    using ZalvoLio.Model;
    
    /// <summary>
    /// resource 要实现的接口
    /// </summary>
    public interface IResourceSign
    {        
        void AllSignPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID);

        void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName);

        void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName);        
    }
}
