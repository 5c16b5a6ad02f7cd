/*
 * Wraps two server API objects behind the IRTXObject interface. An RTXSAPIRootObj handles user,
 * department and authentication calls through its managers. An RTXServerApi.RTXObject sends named
 * commands, each with a collection of properties, through Call2. ServerIP is written to both
 * objects, but each object has its own port, so ServerIP, ServerPort and SDKServicePort must all
 * be set before calling methods that go through either object. SyncStruct and SendNotifyMsg share
 * the one command object and rewrite its Name on every call.
 */
using ZalvoLio.Frame.IOutSideIM;
using System;
using System.Collections.Generic;
using RTXSAPILib;
using RTXServerApi;

namespace ZalvoLio.Frame.OutSideIM
{
    public class RTXObject : ZalvoLio.Frame.IOutSideIM.IRTXObject
    {
        private RTXSAPILib.RTXSAPIRootObj rtxRoot;
        private RTXServerApi.RTXObject rtxobj;

        public RTXObject()
        {
            rtxRoot = new RTXSAPIRootObj();
            rtxobj = new RTXServerApi.RTXObject();
        }

        /// <summary>
        /// Setting ServerIP updates both underlying objects, but the getter reads only from the
        /// root object.
        /// </summary>
        public string ServerIP
        {
            get
            {
                return rtxRoot.ServerIP;
            }
            set
            {
                rtxRoot.ServerIP = value;
                rtxobj.ServerIP = value;
            }
        }

        /// <summary>
        /// Port for the root object only; the command object's port is set through SDKServicePort.
        /// </summary>
        public short ServerPort
        {
            get
            {
                return rtxRoot.ServerPort;
            }
            set
            {
                rtxRoot.ServerPort = value;
            }
        }

        /// <summary>
        /// Port used by the command object that SyncStruct and SendNotifyMsg call through.
        /// </summary>
        public int SDKServicePort
        {
            get
            {
                return rtxobj.ServerPort;
            }
            set
            {
                rtxobj.ServerPort = value;
            }
        }

        public bool UserIsExist(string username)
        {
            return rtxRoot.UserManager.IsUserExist(username);
        }

        public bool SignatureAuth(string username,string sign)
        {
            return ((IRTXSAPIUserAuthObj2)rtxRoot.UserAuthObj).SignatureAuth(username, sign);
        }

        /// <summary>
        /// Sends the structure XML as DATA under the USERSYNC command name, with MODIFYMODE and
        /// SYNCPASSWORD both set to 1.
        /// </summary>
        public void SyncStruct(string structXML)
        {
            RTXCollection childProperty = new RTXCollection();
            rtxobj.Name="USERSYNC";
            childProperty.Add("MODIFYMODE", 1);
            childProperty.Add("SYNCPASSWORD", 1);
            childProperty.Add("DATA", structXML);
            rtxobj.Call2(enumCommand_.PRO_SYNC_TO_RTX, childProperty);
        }

        public void AddDept(string deptName,string parentDeptName)
        {
            rtxRoot.DeptManager.AddDept(deptName, parentDeptName);
        }

        /// <summary>
        /// Checks existence first, so a missing department is skipped silently instead of being
        /// passed to DelDept.
        /// </summary>
        public void DelDept(string deptName)
        {
            if (rtxRoot.DeptManager.IsDeptExist(deptName))
                rtxRoot.DeptManager.DelDept(deptName, true);
        }

        public void SetDeptName(string oldDetpName,string newDeptName) 
        {
            if (rtxRoot.DeptManager.IsDeptExist(oldDetpName))
                rtxRoot.DeptManager.SetDeptName(oldDetpName, newDeptName);
        }

        /// <summary>
        /// Creates the account and places it in userinfo.Dept with an empty old department.
        /// SetUserInfo then moves the user again only if Dept differs from OldDept.
        /// </summary>
        public void AddUser(string username,RTX_UserInfo userinfo)
        {
            rtxRoot.UserManager.AddUser(username, (int)userinfo.AuthType);
            rtxRoot.DeptManager.AddUserToDept(username, "", userinfo.Dept, false);
            SetUserInfo(username, userinfo);
        }

        public void DeleteUser(string username)
        {
            rtxRoot.UserManager.DeleteUser(username);
        }

        /// <summary>
        /// Fields that RTX_UserInfo does not carry are sent as -1 or as the literal "RTX_NULL".
        /// </summary>
        public void SetUserInfo(string username, RTX_UserInfo userinfo)
        {
            rtxRoot.UserManager.SetUserBasicInfo(username, userinfo.Name, (short)userinfo.Gender, userinfo.Mobile, userinfo.EMail, userinfo.Phone, (short)userinfo.AuthType);
            rtxRoot.UserManager.SetUserDetailInfo(username, userinfo.Birthday, (short)userinfo.BloodType, -1, userinfo.College, userinfo.HomePage, userinfo.Fax, userinfo.Address, userinfo.PostCode, "RTX_NULL", "RTX_NULL", "RTX_NULL", "RTX_NULL", "RTX_NULL", -1);
            // string.Equals treats two nulls as equal. So when Dept and OldDept are both null, or
            // identical, no department move is made.
            if(!string.Equals(userinfo.Dept,userinfo.OldDept))
                rtxRoot.DeptManager.AddUserToDept(username, userinfo.OldDept, userinfo.Dept, false);
        }

        public void SetUserPwd(string username, string NewPwd)
        {
            rtxRoot.UserManager.SetUserPwd(username, NewPwd);
        }

        public void SetUserMd5Pwd(string username, string newPwd)
        {
            rtxRoot.UserManager.SetUserMd5Pwd(username, newPwd);
        }

        /// <summary>
        /// Builds a new collection for each message and gives it a fresh GUID as MSGID, so separate
        /// calls never share an id. The shared command object's Name is switched to SYSTOOLS before
        /// the call.
        /// </summary>
        public void SendNotifyMsg(string receivers, string title, string msg, int delaytime)
        {
            RTXCollection sendMessage = new RTXCollection();
            rtxobj.Name = "SYSTOOLS";

            sendMessage.Remove("SENDMODE");

            sendMessage.Add("USERNAME", receivers);
            sendMessage.Add("MSGINFO", msg);
            sendMessage.Add("TITLE", title);
            sendMessage.Add("MSGID", Guid.NewGuid().ToString());
            sendMessage.Add("ASSTYPE", "0");
            sendMessage.Add("UINTYPE", "Account");

            sendMessage.Add("DELAYTIME", delaytime);
            sendMessage.Add("TYPE", 1);
            sendMessage.Add("SENDMODE", 0);

            rtxobj.Call2(enumCommand_.PRO_EXT_NOTIFY, sendMessage);
        }
    }
}
