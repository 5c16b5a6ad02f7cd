using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Util;
using ZalvoLio.Resources;

namespace ZalvoLio.Web.Controllers
{
    public partial class PersonalTaskController : MyTaskBaseController
    {
    }
}
