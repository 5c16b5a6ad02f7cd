/*
 * Declares what an external instant-messaging server object exposes: its address and ports,
 * user-existence and signature checks, organization-structure and department edits, user account
 * and password changes, and notification sending.
 */
namespace ZalvoLio.Frame.IOutSideIM
{
    public interface IRTXObject
    {
        string ServerIP { get; set; }
        /// <summary>
        /// Declared as short, so a port above 32767 cannot be stored here.
        /// </summary>
        short ServerPort { get; set; }
        int SDKServicePort { get; set; }

        bool UserIsExist(string username);
        bool SignatureAuth(string username, string sign);

        void SyncStruct(string structXML);
        void AddDept(string deptName, string parentDeptName);
        void DelDept(string deptName);
        void SetDeptName(string oldDetpName, string newDeptName);

        void AddUser(string username, RTX_UserInfo userinfo);
        void DeleteUser(string username);
        void SetUserInfo(string username, RTX_UserInfo userinfo);
        void SetUserPwd(string username, string NewPwd);
        void SetUserMd5Pwd(string username, string newPwd);

        void SendNotifyMsg(string receivers, string title, string msg, int delaytime);
    }
}
