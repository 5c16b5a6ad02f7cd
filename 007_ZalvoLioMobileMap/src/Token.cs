/*
 * Client session and device data sent with commands: user and department identity, password,
 * Uhash, longitude and latitude, address name, and hardware details. BllBuilder uses a non-empty
 * Uhash to look up the online user.
 */
using System.Runtime.Serialization;
namespace ZalvoLio.Mobile.Map
{
    [DataContract]
    public class Token
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string DepartmentId { get; set; }

        [DataMember]
        public string DepartmentName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string Uhash { get; set; } 
        
        [DataMember]
        public double Longitude { get; set; }

        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public string AdressName { get; set; }
        [DataMember]
        public bool HasAddHardware { get; set; }
        [DataMember]
        public string Hardware { get; set; }
    }
}
