/*
 * Handles inspect submissions on business records and the replies attached to them, passing each
 * request to InspectManager and returning JSON for posts or a view for gets. The posting actions
 * URL-decode the submitted HTML and run it through ViewHelper.LocalImageEncode before storing it.
 * The remaining private helpers fill the ViewBag with paging values and with three permission
 * flags for related objects. Those flags come from RightManager: admins get every flag except on
 * 流程实例操作 records, and everyone else gets per-module and per-record checks.
 */
namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.BLL;
    using ZalvoLio.Model;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using System;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Security;

    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// Posts an inspect. Views is decoded and encoded only when it has non-whitespace text, and
        /// IsView is forced to true before the manager call. Any exception comes back as a JSON
        /// error instead of propagating.
        /// </summary>
        [HttpPost, CrmHandleError]
        public CrmJsonResult ExecInspect(InspectInfo info)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(info.Views))
                {
                    info.Views = ViewHelper.LocalImageEncode(base.Server.UrlDecode(info.Views));
                }
                info.IsView = true;
                new InspectManager().ExecInspect(InspectOperationType.Inspect, info);
                return base.CrmJson(true);
            }
            catch (Exception exception)
            {
                return base.CrmJson(exception);
            }
        }

        /// <summary>
        /// Loads the inspect data for one object type and id into the view; any failure redirects
        /// to the error page with the exception message.
        /// </summary>
        [HttpGet]
        public ActionResult InspectDetail(CrmBizObjectType objecttype, string objecttypeid)
        {
            try
            {
                return base.View(new InspectManager().GetInspectInfo(objecttype, objecttypeid));
            }
            catch (Exception exception)
            {
                return base.RedirectToErrorPage(exception.Message);
            }
        }

        /// <summary>
        /// Opens the reply editor. A revertid means editing an existing reply (ChangeRevert);
        /// without one, a new reply is started under inspectid (AppendRevert), which may itself be
        /// null. The view reads OperationType from the ViewBag.
        /// </summary>
        [HttpGet]
        public ActionResult InspectRevertOperation(int? inspectid, int? revertid)
        {
            try
            {
                InspectRevertInfo info;
                if (revertid.HasValue)
                {
                    info = new InspectManager().GetRevert(revertid.Value);
                    base.ViewBag.OperationType = InspectOperationType.ChangeRevert;
                }
                else
                {
                    info = new InspectRevertInfo {
                        ParentID = inspectid
                    };
                    base.ViewBag.OperationType = InspectOperationType.AppendRevert;
                }
                return base.View(info);
            }
            catch (Exception exception)
            {
                return base.RedirectToErrorPage(exception.Message);
            }
        }

        /// <summary>
        /// Saves a reply by building a new InspectInfo from the posted model. The ID it sends
        /// depends on optype: for AppendRevert it is the parent inspect's ID, and otherwise it is
        /// the reply's own ID. For example, appending under inspect 12 sends ID 12, while changing
        /// reply 40 sends ID 40.
        /// </summary>
        [HttpPost, CrmHandleError]
        public ActionResult InspectRevertOperation(InspectOperationType optype, InspectRevertInfo model)
        {
            try
            {
                InspectInfo info = new InspectInfo {
                    ID = (optype == InspectOperationType.AppendRevert) ? model.ParentID : model.ID,
                    Views = ViewHelper.LocalImageEncode(base.Server.UrlDecode(model.Description)),
                    ViewLen = 0
                };
                new InspectManager().ExecInspect(optype, info);
                return base.CrmJson(true);
            }
            catch (Exception exception)
            {
                return base.CrmJson(exception);
            }
        }

        /// <summary>
        /// Deletes one reply by id and reports success or the exception as JSON.
        /// </summary>
        [HttpPost, CrmHandleError]
        public CrmJsonResult InspectRevertRemove(int revertid)
        {
            try
            {
                new InspectManager().RemoveRevert(revertid);
                return base.CrmJson(true);
            }
            catch (Exception exception)
            {
                return base.CrmJson(exception);
            }
        }

        /// <summary>
        /// Throws BusinessException with code -1 when mainObjectId is null, empty or whitespace.
        /// </summary>
        [NonAction]
        private void ParameterCheck(string mainObjectId)
        {
            if (string.IsNullOrWhiteSpace(mainObjectId))
            {
                throw new BusinessException("缺少主对象标标参数“mainObjectId”。", null, -1);
            }
        }

        /// <summary>
        /// Stores the main object and paging state for the view; defaults are page 1, 30 rows per
        /// page and a null row count.
        /// </summary>
        [NonAction]
        private void SetViewBag(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 30, object rowCount = null)
        {
            base.ViewBag.mainObjectType = mainObjectType;
            base.ViewBag.mainObjectId = mainObjectId;
            base.ViewBag.PageIndex = pageIndex;
            base.ViewBag.PageSize = pageSize;
            base.ViewBag.RowCount = rowCount;
        }

        /// <summary>
        /// Sets hasAddCoRelation, hasAddCoObject and hasDelCoRelation in the ViewBag for the
        /// related-object panel.
        /// </summary>
        [NonAction]
        private void GetCoObjectRight(RightModuleOpType coObjectOpType, RightModuleViewType coObjectViewType, CrmBizObjectType mainObjectType, string mainObjectTypeId)
        {
            // Admins on 流程实例操作 records do not take this shortcut and go through the same checks as
            // other users.
            if (base.CurrentUserInfo.IsAdmin && (mainObjectType != CrmBizObjectType.流程实例操作))
            {
                base.ViewBag.hasDelCoRelation = true;
                base.ViewBag.hasAddCoRelation = true;
                base.ViewBag.hasAddCoObject = true;
            }
            else
            {
                RightManager rm = new RightManager();
                // Adding a relation needs any view right on coObjectViewType other than None.
                base.ViewBag.hasAddCoRelation = rm.GetViewRight(coObjectViewType) != ViewRightType.None;
                if (coObjectOpType == RightModuleOpType.打印)
                {
                    // For 打印 the add-object flag copies the view-based relation flag instead of
                    // reading an operation right.
                    base.ViewBag.hasAddCoObject = base.ViewBag.hasAddCoRelation;
                }
                else
                {
                    // Masks the operation right value with the Add bit; for example, a right value
                    // without that bit yields false.
                    base.ViewBag.hasAddCoObject = (((int) rm.GetOperationRight(coObjectOpType, "")) & (int) OperationRightType.Add) == (int) OperationRightType.Add;
                }
                // Removing relations is decided per record, not per module.
                base.ViewBag.hasDelCoRelation = this.HasCoRelationEdit(rm, mainObjectType, mainObjectTypeId);
            }
        }

        /// <summary>
        /// Maps the main object type to its relation operation and view rights, then checks this
        /// one record. 发票 returns the admin status directly, and any type not listed throws.
        /// </summary>
        [NonAction]
        private bool HasCoRelationEdit(RightManager rm, CrmBizObjectType mainObjectType, string mainObjectTypeId)
        {
            RightModuleOpType opType;
            RightModuleViewType viewType;
            switch (mainObjectType)
            {
                case CrmBizObjectType.文档:
                    opType = RightModuleOpType.操作文档关联;
                    viewType = RightModuleViewType.查看文档关联;
                    break;

                case CrmBizObjectType.项目:
                    opType = RightModuleOpType.操作项目关联;
                    viewType = RightModuleViewType.查看项目关联;
                    break;

                case CrmBizObjectType.客户:
                    opType = RightModuleOpType.操作客户关联;
                    viewType = RightModuleViewType.查看客户关联;
                    break;

                case CrmBizObjectType.订单:
                    opType = RightModuleOpType.操作订单关联;
                    viewType = RightModuleViewType.查看订单关联;
                    break;

                case CrmBizObjectType.线索:
                    opType = RightModuleOpType.操作线索关联;
                    viewType = RightModuleViewType.查看线索关联;
                    break;

                case CrmBizObjectType.采购单:
                    opType = RightModuleOpType.操作采购单关联;
                    viewType = RightModuleViewType.查看采购单关联;
                    break;

                case CrmBizObjectType.供应商:
                    opType = RightModuleOpType.操作供应商关联;
                    viewType = RightModuleViewType.查看供应商关联;
                    break;

                case CrmBizObjectType.联系人:
                    opType = RightModuleOpType.操作联系人关联;
                    viewType = RightModuleViewType.查看联系人关联;
                    break;

                case CrmBizObjectType.支出单:
                    opType = RightModuleOpType.操作支出单关联;
                    viewType = RightModuleViewType.查看支出单关联;
                    break;

                case CrmBizObjectType.产品:
                    opType = RightModuleOpType.操作产品关联;
                    viewType = RightModuleViewType.查看产品关联;
                    break;

                case CrmBizObjectType.合同:
                    opType = RightModuleOpType.操作合同关联;
                    viewType = RightModuleViewType.查看合同关联;
                    break;

                case CrmBizObjectType.机会:
                    opType = RightModuleOpType.操作机会关联;
                    viewType = RightModuleViewType.查看机会关联;
                    break;

                case CrmBizObjectType.流程实例操作:
                    opType = RightModuleOpType.编辑流程实例关联;
                    viewType = RightModuleViewType.查看流程实例关联;
                    break;

                case CrmBizObjectType.发票:
                    return base.CurrentUserInfo.IsAdmin;

                default:
                    throw new Exception("无效的权限类型检查");
            }
            int rightValue = 0;
            string creator = "";
            // Fills rightValue with the user's right bits on this record and creator with the
            // record's creator.
            rm.GetSingleRecordRight(mainObjectType, opType, viewType, mainObjectTypeId, out rightValue, out creator);
            // The check passes when the EditAll bit is set, or when the EditSelf bit is set and
            // the current user's TypeID equals creator. For example, a value holding only EditSelf
            // on another user's record returns false.
            if ((((rightValue & (int) OperationRightType.EditSelf) == (int) OperationRightType.EditSelf) && (base.CurrentUserInfo.TypeID == creator)) || ((rightValue & (int) OperationRightType.EditAll) == (int) OperationRightType.EditAll))
            {
                return true;
            }
            return false;
        }
    }
}
