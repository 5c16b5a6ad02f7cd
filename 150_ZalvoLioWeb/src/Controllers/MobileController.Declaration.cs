using System.Web;
using System.Web.Mvc;
using System.Net.Mail;
using ZalvoLio.BLL;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.OA;
using ZalvoLio.ProductModules;
using ZalvoLio.Comment;



namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
    }
}
