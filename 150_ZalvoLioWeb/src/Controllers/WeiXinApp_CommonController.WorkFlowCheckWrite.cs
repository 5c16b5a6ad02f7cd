/*
 * Serves four GET pages for the WeChat client that add or edit workflow check and write steps on a
 * CRM business object. Each action works in the same order. It returns an empty response when
 * UserExists reports false, then sets the standard flow info for the object type, copies the
 * request values into ViewBag and renders a fixed Razor view. Any exception becomes a redirect to
 * the error page carrying only its message.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Security.Cryptography;
using System.Web.Hosting;
using ZalvoLio.Common;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Model;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.UserHome;
using ZalvoLio.Business.OA;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.InterunitService;
using ZalvoLio.SystemAlertManage;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Business.BBS;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Frame.WeixinFWH;
using ZalvoLio.PubBusiness.Message;


namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_CommonController : ZalvoLio.WeiXinWeb.CRMWeiXinBaseController
    {
        [HttpGet]
        public ActionResult CrmObjectWorkFlowCheckAdd(CrmBizObjectType obj, string typeId, int flowId, string style, int curNodeId, int nextNodeId, string coObjectTypeId)
        {
            try
            {
                if (!this.UserExists())
                {
                    // A null ActionResult makes MVC send an empty response instead of a view, so
                    // nothing below runs when there is no user.
                    return null;
                }

                // Runs before the ViewBag is filled, so if it throws, the catch turns that into
                // the error redirect rather than a half-filled page.
                this.SetStandardFlowInfo<CrmBizObjectType>(obj);

				// ViewBag keys are looked up by name at runtime, so renaming TypeID, FlowID or the
				// node keys here leaves the view reading null.
				ViewBag.TypeID = typeId;
				ViewBag.FlowID = flowId;
				ViewBag.Style = style;
				ViewBag.CurNode = curNodeId;
				ViewBag.NextNode = nextNodeId;
				ViewBag.CoObjectTypeId = coObjectTypeId;

				return View("~/Views/WeiXinApp_Common/WeiXinWorkFlowCheckAdd.cshtml");
			}
			catch (Exception pe)
			{
				return RedirectToErrorPage(pe.Message);
			}
		}

        [HttpGet]
        public ActionResult CrmObjectWorkFlowCheckEdit(CrmBizObjectType obj, string typeId, int nodeId, string style, string coObjectTypeId)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }
                this.SetStandardFlowInfo<CrmBizObjectType>(obj);

				// The edit actions store the type under InstaceTypeId, not TypeID, and pass a
				// single node id with no flow id or next node.
				ViewBag.InstaceTypeId = typeId;
				ViewBag.CurNode = nodeId;
				ViewBag.Style = style;
				ViewBag.CoObjectTypeId = coObjectTypeId;
                return View("~/Views/WeiXinApp_Common/WeiXinWorkFlowCheckEdit.cshtml");
            }
            catch (Exception pe)
            {
                return RedirectToErrorPage(pe.Message);
            }
        }

		[HttpGet]
		public ActionResult CrmObjectWorkFlowWriteAdd(CrmBizObjectType obj, string typeId, int flowId, string style, int curNodeId, int nextNodeId, string coObjectTypeId)
		{
			try
			{
                if (!this.UserExists())
                {
                    return null;
                }
				
                this.SetStandardFlowInfo<CrmBizObjectType>(obj);

				ViewBag.TypeID = typeId;
				ViewBag.FlowID = flowId;
				ViewBag.Style = style;
				ViewBag.CurNode = curNodeId;
				ViewBag.NextNode = nextNodeId;
				ViewBag.CoObjectTypeId = coObjectTypeId;

				// Write pages differ from the check pages only in the view rendered, since the
				// ViewBag values set are identical.
				return View("~/Views/WeiXinApp_Common/WeiXinWorkFlowWriteAdd.cshtml");
			}
			catch (Exception pe)
			{
				return RedirectToErrorPage(pe.Message);
			}
		}

		[HttpGet]
		public ActionResult CrmObjectWorkFlowWriteEdit(CrmBizObjectType obj, string typeId, int nodeId, string style, string coObjectTypeId)
		{
			try
			{
                if (!this.UserExists())
                {
                    return null;
                }
                this.SetStandardFlowInfo<CrmBizObjectType>(obj);

				// Same keys as the check edit action, including InstaceTypeId.
				ViewBag.InstaceTypeId = typeId;
				ViewBag.CurNode = nodeId;
				ViewBag.Style = style;
				ViewBag.CoObjectTypeId = coObjectTypeId;

				return View("~/Views/WeiXinApp_Common/WeiXinWorkFlowWriteEdit.cshtml");
			}
			catch (Exception pe)
			{
				// Only the exception message is passed on, and the stack trace is not kept.
				return RedirectToErrorPage(pe.Message);
			}
		}
    }
}
