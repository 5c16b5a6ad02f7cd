/*
 * Serializable snapshot of a signed-in user, of the kind CrmDalBase reads back from the session.
 * It can be filled from a database row through a field reader. It can also be filled partly from a
 * few known values, and the properties left unset keep their defaults.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Common.Model
{
    /// <summary>
    /// 记录已登录用户信息，存储在session中。
    /// </summary>
    [Serializable]
    public class LoginUserInfo
    {
        public int UserID { get; set; }

        public string TypeID { get; set; }

        public string SerialNumber { get; set; }

        public string Name { get; set; }

        public string LoginName { get; set; }

        public bool IsAdmin { get; set; }

        //添加部门信息属性
        public string DepartmentTypeId { get; set; }

        //添加部门信息属性
        public string DepartmentName { get; set; }

        public string LoginIP { get; set; }

        public bool IsLockLogin { get; set; }

        public DateTime LastEditPassWordTime { get; set; }

        public bool IsNoticeEditPassWord { get; set; }

        public bool OpenLock { get; set; }

        public string LockNum { get; set; }

        public int UserRank { get; set; }

        public LoginUserInfo()
        {
        }

        /// <summary>
        /// Some column names differ from the property names: "ID" fills UserID, "IP" fills LoginIP
        /// and "Department" fills DepartmentTypeId. The boolean, integer and date columns are read
        /// with .Value, so the row is expected to have values in them.
        /// </summary>
        public LoginUserInfo(DataRow row)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.LoginName = reader.ReadString("LoginName");
            this.IsAdmin = reader.ReadBool("IsAdmin").Value;
            this.IsLockLogin = reader.ReadBool("IsLockLogin").Value;
            this.UserID = reader.ReadInt("ID").Value;
            this.TypeID = reader.ReadString("TypeID");
            this.SerialNumber = reader.ReadString("SerialNumber");
            this.Name = reader.ReadString("Name");
            this.LoginIP = reader.ReadString("IP");
            this.DepartmentTypeId = reader.ReadString("Department");
            this.DepartmentName = reader.ReadString("DepartmentName");
            this.LastEditPassWordTime = reader.ReadDateTime("LastEditPassWordTime").Value;
            this.UserRank = reader.ReadInt("UserRank").Value;
            this.OpenLock = reader.ReadBool("OpenLock").Value;
            this.LockNum = reader.ReadString("LockNum");
            // This flag is not read from the row; it always starts false here.
            IsNoticeEditPassWord = false;
        }

        /// <summary>
        /// Properties not passed in keep their defaults: 0, null, false, or DateTime.MinValue for
        /// LastEditPassWordTime.
        /// </summary>
        public LoginUserInfo(int userID, string typeID, string serialNumber, string loginName, bool isAdmin)
        {
            this.UserID = userID;
            this.TypeID = typeID;
            this.SerialNumber = serialNumber;
            this.LoginName = loginName;
            this.IsAdmin = isAdmin;
        }

        /// <summary>
        /// UserID stays 0 with this overload.
        /// </summary>
        public LoginUserInfo(string typeID, string loginName, bool isAdmin)
        {
            this.TypeID = typeID;
            this.LoginName = loginName;
            this.IsAdmin = isAdmin;
        }

        /// <summary>
        /// TypeID and SerialNumber stay null with this overload.
        /// </summary>
        public LoginUserInfo(int userID, string loginName, bool isAdmin)
        {
            this.UserID = userID;
            this.LoginName = loginName;
            this.IsAdmin = isAdmin;
        }

    }
}
