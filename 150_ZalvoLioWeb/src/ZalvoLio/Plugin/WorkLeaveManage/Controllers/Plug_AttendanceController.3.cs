using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.WorkAttendanceModel;
using ZalvoLio.Model;
using LorneDor.Map;
using ZalvoLio.Business.WorkAttendanceManage.BLL;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.CheckAndSign.Bll;
using ZalvoLio.Common;
using ZalvoLio.Plugin.WorkAttendance;

namespace ZalvoLio.Plugin.WorkLeaveManage.Controllers
{
    public partial class Plug_AttendanceController : ZalvoLio.Web.CrmBaseController
    {
    }
}
