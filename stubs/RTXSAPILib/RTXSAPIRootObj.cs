// Stand-in for the RTX server SDK type library RTXSAPILib (Tencent RTX, a COM server installed with
// the RTX server), which no registry serves; written from the project's callers: only the members
// they call. No RTX server runs here: the address and port are kept, and every call that would
// go to the server throws COMException, as the real object does when it cannot reach its server.
using System.Runtime.InteropServices;

namespace RTXSAPILib
{
    internal static class RTXServer
    {
        internal static COMException Unavailable()
        {
            return new COMException("RTX server is not available (RTXSAPILib stand-in).");
        }
    }

    public class RTXSAPIRootObj
    {
        public RTXSAPIRootObj()
        {
            UserManager = new RTXSAPIUserManager();
            DeptManager = new RTXSAPIDeptManager();
            UserAuthObj = new RTXSAPIUserAuthObj();
        }

        public string ServerIP { get; set; }

        public short ServerPort { get; set; }

        public RTXSAPIUserManager UserManager { get; private set; }

        public RTXSAPIDeptManager DeptManager { get; private set; }

        public object UserAuthObj { get; private set; }
    }

    public interface IRTXSAPIUserAuthObj2
    {
        bool SignatureAuth(string bstrUserName, string bstrSign);
    }

    public class RTXSAPIUserAuthObj : IRTXSAPIUserAuthObj2
    {
        public bool SignatureAuth(string bstrUserName, string bstrSign)
        {
            throw RTXServer.Unavailable();
        }
    }

    public class RTXSAPIUserManager
    {
        public bool IsUserExist(string bstrUserName)
        {
            throw RTXServer.Unavailable();
        }

        public void AddUser(string bstrUserName, int lAuthType)
        {
            throw RTXServer.Unavailable();
        }

        public void DeleteUser(string bstrUserName)
        {
            throw RTXServer.Unavailable();
        }

        public void SetUserBasicInfo(string bstrUserName, string bstrName, short lGender, string bstrMobile, string bstrEMail,
            string bstrPhone, short lAuthType)
        {
            throw RTXServer.Unavailable();
        }

        public void SetUserDetailInfo(string bstrUserName, int lBirthday, short lBloodType, int lConstellation, string bstrCollage,
            string bstrHomePage, string bstrFax, string bstrAddress, string bstrPostCode, string bstrCountry, string bstrProvince,
            string bstrCity, string bstrStreet, string bstrMemo, int lAge)
        {
            throw RTXServer.Unavailable();
        }

        public void SetUserPwd(string bstrUserName, string bstrPwd)
        {
            throw RTXServer.Unavailable();
        }

        public void SetUserMd5Pwd(string bstrUserName, string bstrMd5Pwd)
        {
            throw RTXServer.Unavailable();
        }
    }

    public class RTXSAPIDeptManager
    {
        public void AddDept(string bstrDeptName, string bstrParentDeptName)
        {
            throw RTXServer.Unavailable();
        }

        public bool IsDeptExist(string bstrDeptName)
        {
            throw RTXServer.Unavailable();
        }

        public void DelDept(string bstrDeptName, bool bDelSubDept)
        {
            throw RTXServer.Unavailable();
        }

        public void SetDeptName(string bstrOldDeptName, string bstrNewDeptName)
        {
            throw RTXServer.Unavailable();
        }

        public void AddUserToDept(string bstrUserName, string bstrSrcDeptName, string bstrDestDeptName, bool bIsCopy)
        {
            throw RTXServer.Unavailable();
        }
    }
}
