using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Common;
using ZalvoLio.Plugin.WorkAttendance;

namespace ZalvoLio.Plugin.WorkLeaveManage.Controllers
{
    public partial class Plug_AttendanceController : ZalvoLio.Web.CrmBaseController
    {
    }
}
