/*
 * One client for ImportClient2BWB; each custmers entry is a string map serialized as a JSON
 * object.
 */
using System.Collections.Generic;

namespace ZalvoLio.OutSide.BangWoBa.Model
{
    public class CRMPostClientData
    {
        public string companyid { get; set; }

        public string servicestarttime { get; set; }

        public string serviceendtime { get; set; }

        public List<Dictionary<string,string>> custmers { get; set; }
    }
}
