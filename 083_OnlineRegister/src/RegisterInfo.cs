/*
 * Plain data holder for a company registration record, with contact fields, product and purchase
 * details, and a registration code. Each property reads and writes its own private field directly,
 * with no validation or conversion.
 */
using System;

namespace OnlineRegister
{
    public class RegisterInfo
    {
        /// <summary>
        /// String fields hold null until assigned, because nothing here sets defaults.
        /// </summary>
        private String epName;
        private String address;
        private String postcode;
        private String hangye;
        private String area;
        private String homepage;
        private String dutyName;
        private String dutyTel;
        private String dutyEmail;
        private String dutyMobile;
        private String faName;
        private String faTel;
        private String faEmail;
        private String faMobile;
        private String product;
        /// <summary>
        /// An int, so it reads 0 on a new instance.
        /// </summary>
        private int opCount;
        private String dogSn;
        /// <summary>
        /// Being a DateTime, it reads DateTime.MinValue until set.
        /// </summary>
        private DateTime buytime;
        private String agent;
        /// <summary>
        /// A decimal, so it reads 0 until assigned.
        /// </summary>
        private decimal buyPrice;
        private String linkman;
        private String tel;
        private String zbNumber;
        private String regCode;

        /// <summary>
        /// Like every property below, it stores and returns the value exactly as given, including
        /// null or empty strings.
        /// </summary>
        public string EpName
        {
            get { return epName; }
            set { epName = value; }
        }


        public string Address
        {
            get { return address; }
            set { address = value; }
        }


        public string Postcode
        {
            get { return postcode; }
            set { postcode = value; }
        }


        public string Hangye
        {
            get { return hangye; }
            set { hangye = value; }
        }


        public string Area
        {
            get { return area; }
            set { area = value; }
        }


        public string Homepage
        {
            get { return homepage; }
            set { homepage = value; }
        }


        public string DutyName
        {
            get { return dutyName; }
            set { dutyName = value; }
        }


        public string DutyTel
        {
            get { return dutyTel; }
            set { dutyTel = value; }
        }


        public string DutyEmail
        {
            get { return dutyEmail; }
            set { dutyEmail = value; }
        }


        public string DutyMobile
        {
            get { return dutyMobile; }
            set { dutyMobile = value; }
        }


        public string FaName
        {
            get { return faName; }
            set { faName = value; }
        }


        public string FaTel
        {
            get { return faTel; }
            set { faTel = value; }
        }


        public string FaEmail
        {
            get { return faEmail; }
            set { faEmail = value; }
        }


        public string FaMobile
        {
            get { return faMobile; }
            set { faMobile = value; }
        }


        public string Product
        {
            get { return product; }
            set { product = value; }
        }


        /// <summary>
        /// Any int is accepted, including zero and negatives.
        /// </summary>
        public int OpCount
        {
            get { return opCount; }
            set { opCount = value; }
        }


        public string DogSn
        {
            get { return dogSn; }
            set { dogSn = value; }
        }


        /// <summary>
        /// The value is stored as passed, with no change to its Kind or time zone.
        /// </summary>
        public DateTime Buytime
        {
            get { return buytime; }
            set { buytime = value; }
        }


        public string Agent
        {
            get { return agent; }
            set { agent = value; }
        }


        /// <summary>
        /// No rounding or range check is applied to the price.
        /// </summary>
        public decimal BuyPrice
        {
            get { return buyPrice; }
            set { buyPrice = value; }
        }


        public string Linkman
        {
            get { return linkman; }
            set { linkman = value; }
        }


        public string Tel
        {
            get { return tel; }
            set { tel = value; }
        }


        public string ZbNumber
        {
            get { return zbNumber; }
            set { zbNumber = value; }
        }


        /// <summary>
        /// Kept as given; this class does not check or build the code.
        /// </summary>
        public string RegCode
        {
            get { return regCode; }
            set { regCode = value; }
        }
    }
}
