/*
 * Holds a serializable record of a type ID, a name and annex text. It has no behaviour of its own.
 */
using System;
using DoddleReport;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Models
{
    #region 签到
    [Serializable]
    public class CheckSignModel
    {
        public string TypeID { get; set; }

        public string Name { get; set; }

        public string AnnexInfo { get; set; }
    }
    #endregion
}
