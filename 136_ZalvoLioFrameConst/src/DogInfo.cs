/*
 * Holds a flat set of licensing and status values that travel between processes through
 * DataContractSerializer. Every member is a plain get/set property over a private field, with no
 * validation, no defaults beyond the CLR zero values and no checks across members, so callers keep
 * the values consistent.
 */
using System.Runtime.Serialization;
namespace ZalvoLio.Frame.Const
{
    /// <summary>
    /// Serialized by DataContractSerializer under a contract namespace taken from
    /// ZalvoLio.Frame.Const, so moving the class or renaming a property changes the wire contract
    /// and breaks existing clients. With no Order set, members are written alphabetically.
    /// </summary>
    [DataContract]
    public class DogInfo
    {
        /// <summary>
        /// The fields carry no attributes, so the wire names come from the properties and these
        /// backing names can change without affecting serialized data.
        /// </summary>
        private ProductType productType;

        private int personCount;

        private bool trialVer;

        /// <summary>
        /// Dates are kept as strings and never parsed here, so their format is whatever the
        /// producer wrote, and a reader must parse them itself.
        /// </summary>
        private string regDate;

        private string useDate;

        private string dogNo;

        private bool dogRegistered;

        private bool dogExists;

        private bool validateDog;

        /// <summary>
        /// Nothing ties the lengths of the five array members together, so any index correspondence
        /// between them is left to callers; each may be null, which the serializer writes as a nil
        /// element.
        /// </summary>
        private bool[] moudle;

        private int[] moudleUser;

        private bool[] moudleExpired;

        private string[] moudleLicenseType;

        private string[] moudleExpDate;

        private bool expired;

        private string licenseType;

        private string expDate;

        [DataMember]
        public ProductType ProductType
        {
            get { return productType; }
            set { productType = value; }
        }

        [DataMember]
        public int PersonCount
        {
            get { return personCount; }
            set { personCount = value; }
        }

        [DataMember]
        public bool TrialVer
        {
            get { return trialVer; }
            set { trialVer = value; }
        }

        [DataMember]
        public string RegDate
        {
            get { return regDate; }
            set { regDate = value; }
        }

        [DataMember]
        public string UseDate
        {
            get { return useDate; }
            set { useDate = value; }
        }

        [DataMember]
        public string DogNo
        {
            get { return dogNo; }
            set { dogNo = value; }
        }

        [DataMember]
        public bool DogRegistered
        {
            get { return dogRegistered; }
            set { dogRegistered = value; }
        }

        [DataMember]
        public bool DogExists
        {
            get { return dogExists; }
            set { dogExists = value; }
        }

        [DataMember]
        public bool ValidateDog
        {
            get { return validateDog; }
            set { validateDog = value; }
        }

        [DataMember]
        public bool[] Moudle
        {
            // The getter hands out the stored array itself, so a caller that edits its elements
            // changes this object's state.
            get { return moudle; }
            set { moudle = value; }
        }

        [DataMember]
        public int[] MoudleUser
        {
            get { return moudleUser; }
            set { moudleUser = value; }
        }

        [DataMember]
        public bool[] MoudleExpired
        {
            get { return moudleExpired; }
            set { moudleExpired = value; }
        }

        /// <summary>
        /// The underscore is part of the serialized element name, as it is for License_type.
        /// </summary>
        [DataMember]
        public string[] MoudleLicense_type
        {
            get { return moudleLicenseType; }
            set { moudleLicenseType = value; }
        }

        [DataMember]
        public string[] MoudleExpDate
        {
            get { return moudleExpDate; }
            set { moudleExpDate = value; }
        }

        [DataMember]
        public bool Expired
        {
            get { return expired; }
            set { expired = value; }
        }

        [DataMember]
        public string License_type
        {
            get { return licenseType; }
            set { licenseType = value; }
        }

        [DataMember]
        public string ExpDate
        {
            get { return expDate; }
            set { expDate = value; }
        }
    }
}
