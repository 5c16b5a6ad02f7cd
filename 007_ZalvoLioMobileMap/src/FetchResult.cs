/*
 * Serializable outcome of a fetch or business call: a success flag, a message, an optional tag and
 * row count, the returned entities and the output parameters.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace ZalvoLio.Mobile.Map
{
    [DataContract]
    public class FetchResult
    {
        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public string Msg { get; set; }

        [DataMember]
        public object Tag { get; set; }

        [DataMember]
        public int RowCount { get; set; }

        [DataMember]
        public List<object> Entities { get; set; }

        [DataMember]
        public List<OutParam> OutParams { get; set; }
    }
}
