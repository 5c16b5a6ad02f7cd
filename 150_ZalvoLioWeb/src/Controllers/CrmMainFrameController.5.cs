using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Web.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.ProductModules;
using System.Web;
using ZalvoLio.ProductModules.DownloadWizard;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// CRM主界面
    /// </summary>
    public partial class CrmMainFrameController : CrmBaseController
    {
    }
}
