/*
 * Declares a data-access class deriving from CrmDalBase that adds no members of its own, so
 * everything it offers comes from that base.
 */
using System.Web;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Db;

namespace ZalvoLio.DAL
{
    public class SmsConfigManagerDAL : CrmDalBase
    {
        /// <summary>
        /// The empty body adds no setup, so constructing it only runs the base class's
        /// parameterless constructor implicitly.
        /// </summary>
        public SmsConfigManagerDAL()
        {
        }
    }
}
