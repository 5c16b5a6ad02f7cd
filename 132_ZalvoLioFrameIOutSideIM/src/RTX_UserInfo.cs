/*
 * Holds one user's profile as the argument to AddUser and SetUserInfo on IRTXObject, alongside
 * three enums for gender, blood type and authentication type. Every property simply reads or
 * writes its backing field with no checks, so nulls, empty strings and any numeric enum values
 * pass through as given. Fields start at their language defaults, which for the enums means the
 * member numbered 0 rather than a None member.
 */
namespace ZalvoLio.Frame.IOutSideIM
{
    public class RTX_UserInfo
    {
        private string name;
        private string dept;
        /// <summary>
        /// Kept separately from dept; setting Dept leaves this value as it was.
        /// </summary>
        private string oldDept;
        /// <summary>
        /// Defaults to Male (0) on a new instance, not None (-1), unless the caller assigns it.
        /// </summary>
        private RTX_UserGenderType gender;
        private string mobile;
        private string emailaddress;
        private string phone;
        /// <summary>
        /// A plain int with no format or range enforced by this class.
        /// </summary>
        private int birthday;
        /// <summary>
        /// Defaults to A (0); None is 5, so an unset blood type does not read as None.
        /// </summary>
        private RTX_UserBloodType bloodtype;
        private string college;
        private string homepage;
        private string fax;
        private string address;
        private string postCode;
        private RTX_UserAuthType authType;

        public string Name
        {
            get => name;
            set => name = value;
        }
        public string Dept
        {
            get => dept;
            set => dept = value;
        }
        public string OldDept
        {
            get => oldDept;
            set => oldDept = value;
        }
        public RTX_UserGenderType Gender
        {
            get => gender;
            set => gender = value;
        }
        public string Mobile
        {
            get => mobile;
            set => mobile = value;
        }
        public string EMail
        {
            get => emailaddress;
            set => emailaddress = value;
        }
        public string Phone
        {
            get => phone;
            set => phone = value;
        }
        public int Birthday
        {
            get => birthday;
            set => birthday = value;
        }
        public RTX_UserBloodType BloodType
        {
            get { return this.bloodtype; }
            set { this.bloodtype = value; }
        }
        public string College
        {
            get { return this.college; }
            set { this.college = value; }
        }
        public string HomePage
        {
            get { return this.homepage; }
            set { this.homepage = value; }
        }
        public string Fax
        {
            get { return this.fax; }
            set { this.fax = value; }
        }
        public string Address
        {
            get { return this.address; }
            set { this.address = value; }
        }
        public string PostCode
        {
            get { return this.postCode; }
            set { this.postCode = value; }
        }
        public RTX_UserAuthType AuthType
        {
            get => authType;
            set => authType = value;
        }
    }

    public enum RTX_UserGenderType
    {
        None = -1,
        Male = 0,
        Female = 1
    }

    /// <summary>
    /// With short as the underlying type, casting a member to short or int yields 0 to 5.
    /// </summary>
    public enum RTX_UserBloodType : short
    {
        A = 0,
        B = 1,
        O = 2,
        AB = 3,
        Other = 4,
        None = 5
    }

    public enum RTX_UserAuthType
    {
        /// <summary>
        /// 本地验证
        /// </summary>
        Local=0,
        /// <summary>
        /// 第三方验证
        /// </summary>
        ThirdParty = 1
    }
}
