/*
 * Names a form template or a table. A non-null template switches field mapping to MapDynamic.
 */
using System.Runtime.Serialization;
namespace ZalvoLio.Mobile.Map
{
    [DataContract]
    public class DbTemplate
    {
        [DataMember]
        public string FormId { get; set; }

        [DataMember]
        public string Table { get; set; }
    }
}
