/*
 * Serializable holder for the account name, password, verification code and hardware MAC submitted
 * at login.
 */
using System;

namespace ZalvoLio.PubBusiness.UserLoginProcess
{
    [Serializable]
    public class LoginModel
    {
        public string AccountName { get; set; }

        public string Password { get; set; }

        public string ValidateCode { get; set; }

        public string HardwareMAC { get; set; }
    }
	
}
