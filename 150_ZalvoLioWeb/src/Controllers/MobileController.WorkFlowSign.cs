/*
 * Renders the mobile workflow sign page for a GET request. The navigation, node, flow and sign
 * values are copied into ViewBag alongside a last-executor flag from the data layer, and the view
 * reads them from there; any exception instead redirects to the error page.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;

namespace  ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
       [HttpGet ]
        public ActionResult WorkFlowSign(int AuditAction, int nodeId
            , string typeId, int signID, int flowID
            , string returnUrl = "", string returnPage = ""
            , string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            try
            {
                // The return values are stored unchanged so the view can send the user back.
                this.ViewBag.ReturnUrl = returnUrl;
                this.ViewBag.ReturnPage = returnPage;
                this.ViewBag.ToDoType = toDoType;
                this.ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;
 
                // This is the only data-layer call, so a failing lookup ends at the error page
                // rather than a partial view.
                this.ViewBag.IsLastExecutor = new WorkFlowManageDAL().IsLastExecutorOfNode(nodeId, typeId);
                this.ViewBag.FlowID = flowID;
                this.ViewBag.SignID = signID;
                this.ViewBag.Action = AuditAction;
                this.ViewBag.NodeID = nodeId;
                this.ViewBag.TypeID = typeId;

                return View();
            }
            catch (Exception ex)
            {
                // Only the exception message is passed on.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
