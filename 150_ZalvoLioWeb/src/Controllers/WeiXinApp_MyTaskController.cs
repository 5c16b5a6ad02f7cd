/*
 * Maps the routed action name to a product module and throws a BusinessException when the current
 * user's product type does not have that module enabled. Index itself returns only an empty
 * response.
 */
using System;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.Frame.Common;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.PubBusiness.ProductModules;
    using ZalvoLio.WeiXinWeb;
    using ZalvoLio.Model;
    using ZalvoLio.Common;
    using ZalvoLio.PubBusiness.Template;
    using ZalvoLio.PubBusiness.CommonBusiness;
    using ZalvoLio.Common.Exception;

    using ZalvoLio.Common.Resources;
    using ZalvoLio.PubBusiness.OpenXml;
    using ZalvoLio.Frame.WeixinQYH;

    using ZalvoLio.PubBusiness.RightManage;


    /// <summary>
    /// WeiXinApp_MyTask控制器类。
    /// </summary>
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
	{

		#region 检查模块权限

		protected override void CheckHasMoudle()
		{
			// The base checks run first, so an exception thrown there ends the call before any
			// action-specific check.
			base.CheckHasMoudle();
			//对应模块未启用，则访问主界面会抛BusinessException，由统一错误界面提示用户模块未启用。

			string _ActionName = "";
			// If route data or its "action" key is missing, the name stays empty and falls to the
			// default branch, which requires WorkTrace.
			if (RouteData.Values != null)
			{
				if (RouteData.Values.ContainsKey("action"))
				{
					_ActionName = RouteData.Values["action"].ToString();
				}
			}
			//根据Action名称确定，属于哪一个模块的请求
			switch (_ActionName.ToLower())
			{
				// Log actions need only one of WorkTrace or Schedule. With WorkTrace off but
				// Schedule on, worktraceown still passes; the exception is thrown only when both
				// are off.
				case "worktracesign":   //日志
				case "worktraceown":
					{
						//检查产品类型，判断是否启用该模块
						if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.WorkTrace, CurrentUserInfo.TypeID))
						{
							if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Schedule, CurrentUserInfo.TypeID))
							{
								throw new BusinessException(UILang.Base.NOTGOADMINPAGE, null, -1);
							}
						}
						break;
					}
				// The name is lowercased before matching, so "ScheduleList" matches
				// "schedulelist".
				case "scheduleresultoperation":      //日程
				case "signindetail":
				case "scheduleresultview":
				case "scheduledetail":
				case "addsignin":
				case "schedulesign":
				case "worktrajectory":
				case "scheduleown":
				case "scheduleother":
				case "schedulelist":
				case "scheduleownfortome":
				case "scheduletemplatechoose":
				case "schedulewrite":
					{
						//检查产品类型，判断是否启用该模块
						if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Schedule, CurrentUserInfo.TypeID))
						{
							throw new BusinessException(UILang.Base.CRMVersion_DisabledScheduleModule, null, -1);
						}
						break;
					}
				// Every action not listed above, including Index, needs the WorkTrace module.
				default:            //我的工作
					{
						//检查产品类型，判断是否启用该模块
						if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.WorkTrace, CurrentUserInfo.TypeID))
						{
							throw new BusinessException(UILang.Base.CRMVersion_DisabledMyTaskModule, null, -1);
						}
						break;
					}
			}
		}

		#endregion

        public ActionResult Index()
        {
            return Content(string.Empty);
        }
    }
}
