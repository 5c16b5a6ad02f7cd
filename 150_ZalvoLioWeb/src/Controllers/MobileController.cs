/*
 * Fills ViewBag values for mobile MVC views. BuildCoObjects looks up a business document's
 * approvers and signers through CheckAndSignManager, turns each into a CheckSignModel for display,
 * and sets flags for whether the flow has started and whether the current user still has to
 * approve or sign. ReturnCar and OACommentOperation pass request parameters straight into ViewBag
 * and render their views. GetOACommentList loads every comment attached to one object.
 */
using ZalvoLio.BLL;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web.Models;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        private void BuildCoObjects(CrmBizObjectType billtype, int? billid)
        {
            // Defaults are set before any lookup, so the view always gets values. Checkors and
            // SignPersons stay "[]" because nothing later in this method changes them.
            ViewBag.Checkors = "[]";
            ViewBag.SignPersons = "[]";
            ViewBag.FlowIsStart = false;
            ViewBag.IsCheckor = false;
            ViewBag.IsSignPerson = false;
            List<CheckSignModel> CheckList = new List<CheckSignModel>(); //审核人员Id集合
            List<CheckSignModel> SignList = new List<CheckSignModel>(); //签收人员Id集合

            // A null, zero or negative billid skips the lookup. For example, billid 0 leaves every
            // flag false and both lists empty.
            if (billid.HasValue && billid > 0 )
            {
                // The manager is created for this document type and the id as a string, and both
                // following calls use that same document.
                CheckAndSignManager manager = new CheckAndSignManager(billtype, billid.Value.ToString());
                ViewBag.FlowIsStart = manager.FlowIsStart();
                CoCheckAndSignList list = manager.GetEmployeeList();
                if (list != null)
                {
                    if (list.CoCheckList != null && list.CoCheckList.Count > 0)
                    {
                        foreach (var item in list.CoCheckList)
                        {
                            // Each approver keeps its place in CoCheckList. ViewHelper builds the
                            // display name from the employee name plus the check state, and builds
                            // the annex text from the whole entry.
                            CheckList.Add(new CheckSignModel { TypeID = item.EmplyeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(item.EmplyeeName, item.CheckState), AnnexInfo = ViewHelper.GetCheckAnndxInfo(item) });
                        }
                        // The current user still has to approve only if a matching TypeID entry
                        // has no check state yet or is CheckBefore. Any entry already checked leaves
                        // IsCheckor false.
                        ViewBag.IsCheckor = list.CoCheckList.Find(item => (item.EmplyeeTypeID == CurrentUserInfo.TypeID) && ((item.CheckState == null) || (item.CheckState == CheckStateType.CheckBefore))) != null;
                    }

                    if (list.CoSignList != null && list.CoSignList.Count > 0)
                    {
                        foreach (var item in list.CoSignList)
                        {
                            // Signers are mapped the same way as approvers, but the name uses
                            // SignState and the annex comes from GetSignAnnexInfo.
                            SignList.Add(new CheckSignModel { TypeID = item.EmplyeeTypeID, Name = ViewHelper.GetCoEmployeeNameString(item.EmplyeeName, item.SignState), AnnexInfo = ViewHelper.GetSignAnnexInfo(item) });
                        }
                        // Same rule for signing: only a matching entry that is unsigned (null or
                        // NotSigned) makes IsSignPerson true.
                        ViewBag.IsSignPerson = list.CoSignList.Find(item => (item.EmplyeeTypeID == CurrentUserInfo.TypeID) && ((item.SignState == null) || (item.SignState == SignActionType.NotSigned))) != null;
                    }
                }
            }
            // Both lists are always assigned, even when empty, so the view can loop over them
            // without checking for null.
            ViewBag.checkList = CheckList;
            ViewBag.signList = SignList;

        }

        #region 我的待办
        /// <summary>
        /// 我的待办
        /// </summary>
        /// <param name="typeId">类型</param>
        /// <param name="returnUrl">返回网址</param>
        /// <param name="returnPage">二级返回网址</param>
        /// <param name="toDoType">待办类型</param>
        /// <param name="IsOnlyIncludeNotReadMessage">是否仅包含未读消息</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ReturnCar(int typeId, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            // The optional parameters default to empty strings, so a missing query value reaches
            // the view as "" rather than null.
            ViewBag.ReturnUrl = returnUrl;
            ViewBag.ReturnPage = returnPage;
            ViewBag.ToDoType = toDoType;
            ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;
            ViewBag.TypeID = typeId;

            return View();
        }
        #endregion

        #region 我的销售评论

        /// <summary>
        /// 我的销售评论
        /// </summary>
        [HttpGet]
        public ActionResult OACommentOperation(CrmBizObjectType CobjectType, string CobjectTypeId)
        {
            // The object type and id are only passed through to the view here; no comments are
            // loaded in this action.
            ViewBag.CobjectType = CobjectType;
            ViewBag.CobjectTypeId = CobjectTypeId;
            return View();
        }

        /// <summary>
        /// 办公单据（用车、会议、车辆维护、办公用品出入库）的批注列表
        /// </summary>
        private List<CommentInfo> GetOACommentList(CrmBizObjectType objectType, string objectTypeId)
        {
            // PageIndex 1 with PageSize int.MaxValue asks for all matching comments as a single
            // page.
            var filter = new ZalvoLio.Comment.CommentQueryFilter { ObjectType = objectType, ObjectTypeID = objectTypeId, PageIndex = 1, PageSize = int.MaxValue };
            return new ZalvoLio.Comment.CommentManager().GetList(filter).List;
        }

        #endregion


    }
}
