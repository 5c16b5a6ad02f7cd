/*
 * Backs a page for approving a community interunit registration. The GET action fills the ViewBag
 * from the bound query model, turning blank or literal "null" text to empty and URL-decoding the
 * rest, and looks up any contact already linked. The POST action reloads the registration by id
 * and checks it before updating the outside employee to PassApproved and sending a message. It
 * rejects the save if a newly chosen contact is already bound, or if the caller's approval status
 * no longer matches the stored one.
 */
using ZalvoLio.Common.Web;
using CrmBaseController = ZalvoLio.Web.CrmBaseController;
using CrmHandleErrorAttribute = ZalvoLio.Common.Web.CrmHandleErrorAttribute;
using CrmJsonResult = ZalvoLio.Common.Web.CrmJsonResult;
using ZalvoLio.Frame.Http;
using ZalvoLio.Model;
using ZalvoLio.Plugin.QYHInterunitCircleCommunicate;
using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Web;
using System;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    public partial class Plug_QYHInterunitCircleController : CrmBaseController
    {
        #region 企业号
        [HttpGet]
        public ActionResult ChangeApprovalKey(CommunityInterunitRegisterInfo model)
        {
            try
            {

                // The Add right is read from the sale-order-add module and only decides what the
                // view may offer.
                OperationRightType operationRightType = new RightManager(this.CurrentUserInfo).GetOperationRight(RightModuleOpType.ql_operation_SaleOrderAdd, "");
                // Masking keeps the test true when other rights are combined with Add.
                this.ViewBag.Add = (operationRightType & OperationRightType.Add) == OperationRightType.Add;
                this.ViewBag.InterunitID = model.InterunitTypeId;
                this.ViewBag.LinkManID = model.LinkManTypeId;
                // A registration without an id is passed to the view as 0.
                this.ViewBag.RegisterID = (model.ID != null) ? model.ID.Value : 0;
                // The string "null", in any letter case, is treated like a blank value, and other
                // text is URL-decoded.
                this.ViewBag.TLinkManName = String.IsNullOrWhiteSpace(model.LinkManName) || model.LinkManName.ToLower() == "null" ? "" : Server.UrlDecode(model.LinkManName);
                this.ViewBag.TMobile = model.LinkManMobilePhone;
                this.ViewBag.TSex = model.LinkManSex;
                this.ViewBag.TPost = String.IsNullOrWhiteSpace(model.LinkManJob) || model.LinkManJob.ToLower() == "null" ? "" : Server.UrlDecode(model.LinkManJob);
                this.ViewBag.TInterunitName = String.IsNullOrWhiteSpace(model.InterunitName) || model.InterunitName.ToLower() == "null" ? "" : Server.UrlDecode(model.InterunitName);
                this.ViewBag.TInterunitMobile = model.InterunitPhone;
                this.ViewBag.IsOpenEmployType = model.IsOpenEmployType;
                this.ViewBag.outEmployeeTypeId = model.OutSideEmployeeTypeID;
                // Checked must be present, because reading Value on an empty nullable throws and
                // lands in the error page below.
                this.ViewBag.Checked = (int)model.Checked.Value;
                //之前已经关联信息
                if (!String.IsNullOrWhiteSpace(model.LinkManTypeId))
                {
                    // The query's contact id is resolved to the contact and interunit names
                    // already stored for it.
                    CommunityCoLinkMan info = new CommunityManager(this.CurrentUserInfo).GetCrmLinkManAndInterunitByTypeID(model.LinkManTypeId);
                    if (info != null)
                    {
                        this.ViewBag.LinkManTypeID = info.LinkManTypeID;
                        this.ViewBag.LinkManName = info.LinkManName;
                        this.ViewBag.InterunitName = info.InterunitName;
                    }
                    else
                    {
                        // When no contact is found, the fields are set to empty so the view still
                        // gets defined values.
                        this.ViewBag.LinkManTypeID = "";
                        this.ViewBag.LinkManName = "";
                        this.ViewBag.InterunitName = "";
                    }
                }
                else
                {
                    // LinkManTypeID is left unset on this path, unlike the not-found path.
                    this.ViewBag.LinkManName = "";
                    this.ViewBag.InterunitName = "";
                }
                return View();
            }
            catch (Exception ex)
            {
                // Any failure, including the lookup or a missing Checked, redirects to the error
                // page with the exception's message.
                return RedirectToErrorPage(ex.Message);
            }
        }


        [CrmHandleError]
        [HttpPost]
        public ActionResult ChangeApprovalKeySave(string employeeTypeId, int registerId, CheckedStatusType Checked, string interunitId, string linkManId, int styleId)
        {
            try
            {
                //批准
                CommunityManager cmanager = new CommunityManager(this.CurrentUserInfo);

                CommunityInterunitRegisterInfo registerModel = cmanager.SelectCommunityRegisterByID(
                    new CommunityRegisterFilter { ID = registerId });
                if (registerModel == null)
                {
                    throw new Exception("获取注册信息失败。");
                }

                // The binding check runs only when the contact changes, so keeping the
                // registration's own contact passes.
                if (registerModel.LinkManTypeId != linkManId && cmanager.CheckCrmLink(linkManId))
                {
                    throw new Exception("联系人已被绑定，请重新选择");
                }

                // The stored status must still equal the one the caller sent, so a request based
                // on a stale status cannot approve.
                if (registerModel.Checked != Checked)
                {
                    throw new Exception("该注册信息审批状态已改变，请刷新后再操作。");
                }

                // The registration is always saved as PassApproved, whatever status was sent.
                cmanager.UpdateOutEmployee(employeeTypeId, interunitId, linkManId, CheckedStatusType.PassApproved, registerId, styleId);
                //发送消息给后台用户
                SendCommMsg(registerId, cmanager, CheckedStatusType.PassApproved);
                return this.CrmJson("OK");
            }
            catch (Exception ex)
            {
                // Each check above throws, so its message reaches the caller as the JSON error.
                return this.CrmJson(ex);
            }

        }
        #endregion
    }
}
