/*
 * Declares the contract an SMS gateway fulfils: sending to one number or a list, and registering,
 * verifying, updating, charging and checking accounts. Every member except isValid and
 * ValidateContent returns a bool for success and hands back an error message through the out Err
 * parameter.
 */
using System.Collections.Generic;

namespace ZalvoLio.Frame.SMSService
{
    public interface ISMSService
    {
        bool SendSMS(string Account, string Password, string destMobile, string msgText, out string Err);
        bool isValid { get;}
        bool GetAccountInfo(string Account, string Password, out string Contact, out string Email, out string Company, out string Phone, out string Mobile, out string Err);
        bool Register(string Account, string Password, string Contact, string Email, string Company, string Phone, string Mobile, out string Err);
        bool UpdateAccount(string oldAccount, string oldPassword, string Account, string Password, string Contact, string Email, string Company, string Phone, string Mobile, out string Err);
        bool VerifyAccount(string Account, string Password, out string Err);
        bool GetBalance(string Account, out string Err);
        bool Charge(string Account, string SN, out string Err);
        bool UpdatePassword(string Account, string oldPassword, string newPassword, out string Err);
        string ValidateContent(string content);
        /// <summary>
        /// Overload taking an SMSTelnumber so a nation code travels with the number; smstype is
        /// optional and defaults to 0.
        /// </summary>
        bool SendSMS(string Account, string Password, SMSTelnumber destMobile, string msgText, out string Err, int smstype = 0);
        bool BatSendSMS(string Account, string Password, List<SMSTelnumber> destMobile, string msgText, out string Err, int smstype = 0);
    }
}
