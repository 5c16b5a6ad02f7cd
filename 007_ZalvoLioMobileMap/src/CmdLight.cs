/*
 * Lightweight JSON command that carries a session token, text, paging numbers and named
 * parameters; BllBuilder reads its Token to resolve the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
namespace ZalvoLio.Mobile.Map
{
    [DataContract]
    public class CmdLight
    {
        [DataMember]
        public Token Token { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public int PageIndex { get; set; }

        [DataMember]
        public IDictionary<string,object> Parameters { get; set; }
          
        /// <summary>
        /// Returns the dictionary's first value, or null when Parameters is null or empty.
        /// </summary>
        public object FirstParamter()
        {
            if(Parameters!=null&&Parameters.Count>0)
            {
                return Parameters.Values.FirstOrDefault();
            }
            return null;
        }
    }
}
