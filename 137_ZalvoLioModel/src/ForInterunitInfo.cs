/*
 * Serializable holder pairing one InterunitTypeID string with a list of SalesTaskInfo objects.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    [Serializable]
    public class ForInterunitInfo
    {
        public string InterunitTypeID { get; set; }

        public List<SalesTaskInfo> SalesTaskList { get; set; }
    }
}
