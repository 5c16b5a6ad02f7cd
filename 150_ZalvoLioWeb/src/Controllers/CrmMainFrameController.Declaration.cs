using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.ProductModules;
using System.Web;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// CRM主界面
    /// </summary>
    public partial class CrmMainFrameController : CrmBaseController
    {
    }
}
