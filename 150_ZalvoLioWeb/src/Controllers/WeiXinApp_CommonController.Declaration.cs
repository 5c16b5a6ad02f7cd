using ZalvoLio.Business.BBS;
using ZalvoLio.Business.Flow;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Common;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Web.Models;
using ZalvoLio.WeiXinWeb;
using Newtonsoft.Json;
using System.Web.Mvc;
namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 共用方法与类
    /// </summary>
    public partial class WeiXinApp_CommonController : CRMWeiXinBaseController
    {

       
    }
}
