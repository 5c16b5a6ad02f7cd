/*
 * Serializable plain holder for SMS account details: account name, password, company name and
 * phone, contact, email and mobile. It has no logic.
 */
namespace ZalvoLio.Model
{
    using System;

    [Serializable]
    public class SmsAccountInfo
    {
        public string Account { get; set; }

        public string CompanyName { get; set; }

        public string CompanyPhone { get; set; }

        public string Contact { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public string Password { get; set; }
    }
}
