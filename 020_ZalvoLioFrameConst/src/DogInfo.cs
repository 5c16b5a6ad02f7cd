/*
 * Carries a dongle's license status as a data contract returned by ProdctValidate: product, seat
 * count, trial and expiry flags, dates as strings, and per-module arrays that the constructor
 * sizes to one slot per SoftWareMoudle name.
 */
using System;
using System.Runtime.Serialization;

namespace ZalvoLio.Frame.Const
{
    [DataContract]
    public class DogInfo
    {
        /// <summary>
        /// DataContractSerializer does not run this constructor on deserialization, so received
        /// arrays take their length from the payload and may be null.
        /// </summary>
        public DogInfo()
        {
            // Counts enum names, not distinct values, so aliases each add a slot; all five
            // per-module arrays share this length and are parallel.
            int i = System.Enum.GetNames(typeof(SoftWareMoudle)).Length;
            Moudle = new bool[i];
            MoudleUser = new int[i];
            MoudleExpired = new bool[i];
            MoudleLicense_type = new string[i];
            MoudleExpDate = new string[i];
        }
       
        [DataMember]
        public ProductType ProductType { get; set; }

        [DataMember]
        public int PersonCount { get; set; }

        [DataMember]
        public bool TrialVer { get; set; }

        [DataMember]
        public string RegDate { get; set; }

        [DataMember]
        public string UseDate { get; set; }

        [DataMember]
        public string DogNo { get; set; }

        [DataMember]
        public bool DogRegistered { get; set; }

        [DataMember]
        public bool DogExists { get; set; }

        [DataMember]
        public bool ValidateDog { get; set; }

        [DataMember]
        public bool[] Moudle { get; set; }

        [DataMember]
        public int[] MoudleUser { get; set; }

        [DataMember]
        public bool[] MoudleExpired { get; set; }

        [DataMember]
        public string[] MoudleLicense_type { get; set; }

        [DataMember]
        public string[] MoudleExpDate { get; set; }

        [DataMember]
        public bool Expired { get; set; }

        [DataMember]
        public string License_type { get; set; }

        [DataMember]
        public string ExpDate { get; set; }
    }
}
