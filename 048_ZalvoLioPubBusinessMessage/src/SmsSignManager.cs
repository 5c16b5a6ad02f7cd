/*
 * Business wrapper for each employee type's SMS signature: Save stores or replaces the signature
 * through SmsSignManagerDAL, and GetName reads it back, returning an empty string when none is
 * saved.
 */
using System;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.Message
{
    
    public class SmsSignManager : CrmBllBase
    {
        public SmsSignManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
        }

        
        public void Save(String EmployeeTypeID, String signName)
        {
            SmsSignManagerDAL smsMgrDAL = new SmsSignManagerDAL();
            smsMgrDAL.Insert(EmployeeTypeID, signName);
           
        }

        public String GetName(String EmployeeTypeID)
        {
            SmsSignManagerDAL smsMgrDAL = new SmsSignManagerDAL();
            return smsMgrDAL.SelectSignName(EmployeeTypeID);
        }
    }
}
