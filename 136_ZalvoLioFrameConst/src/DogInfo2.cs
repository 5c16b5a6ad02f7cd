/*
 * Extends DogInfo with two more string values carried in the same data contract, and the
 * serializer writes all inherited members before these two.
 */
using System.Runtime.Serialization;
namespace ZalvoLio.Frame.Const
{
    [DataContract]
    public class DogInfo2 : DogInfo
    {
        private string licenseTag;

        private string appTag;

        [DataMember]
        public string LicenseTag
        {
            get { return licenseTag; }
            set { licenseTag = value; }
        }

        [DataMember]
        public string AppTag
        {
            get { return appTag; }
            set { appTag = value; }
        }
    }
}
