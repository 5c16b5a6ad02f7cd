/*
 * Holds one company's customer data to be pushed to BangWoBa: the company ID, service start and
 * end times kept as strings, and a list of per-customer field dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.OutSide.BangWoBa.Model;

namespace ZalvoLio.Plugin.HelpMeManage
{
    [Serializable]
    public class HelpMeSyncInterunitInfo
    {
        public string companyid { get; set; }
        public string servicestarttime { get; set; }
        public string serviceendtime { get; set; }
        public List<Dictionary<string, string>> custmers { get; set; }
        public HelpMeSyncInterunitInfo() { }

        public HelpMeSyncInterunitInfo(DataRow row)
        {
            // Only the three scalar columns are read; custmers remains null after this
            // constructor.
            if (row != null)
            {
                ISqlDbFieldReader r = DbFieldReaderFactory.CreateReader(row);
                this.companyid = r.ReadString("companyid");
                this.servicestarttime = r.ReadString("servicestarttime");
                this.serviceendtime = r.ReadString("serviceendtime");
            }
        }
    }
}
