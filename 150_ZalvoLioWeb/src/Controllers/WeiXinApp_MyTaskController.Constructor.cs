/*
 * Declares a partial MVC controller class that derives from CRMWeiXinAppBaseController and adds
 * only an empty public parameterless constructor.
 */
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ZalvoLio.Common;
using ZalvoLio.Common.Web;
using ZalvoLio.WeiXinWeb;

using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.ERP;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.OpenXml;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.PubBusiness.Email;
using ZalvoLio.SystemAlertManage;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Web.Models;
using ZalvoLio.Frame.Common;   //系统业务数据辅助
using ZalvoLio.PubBusiness.Dict;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
    {
        #region 基本功能
        /// <summary>
        /// The constructor runs no code of its own, so creating the controller only runs the base
        /// class's parameterless constructor; being public and parameterless, it lets ASP.NET MVC's
        /// default activator create the controller without extra setup.
        /// </summary>
        public WeiXinApp_MyTaskController()
        {
        }
        #endregion
    }
}
