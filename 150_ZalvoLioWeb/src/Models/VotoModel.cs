/*
 * Serializable holder for vote content and vote settings; the numeric settings are nullable so
 * they can be left unset.
 */
using System;
using System.Web;

namespace ZalvoLio.Web.Models
{
    [Serializable]
    public class VotoModel
    {
        public string VotoContent { get; set; }

        public int? ViewControl { get; set; }

        public int? AccessPerVoteNum { get; set; }

        public string VotoEmployeeTypeID { get; set; }
    }
}
