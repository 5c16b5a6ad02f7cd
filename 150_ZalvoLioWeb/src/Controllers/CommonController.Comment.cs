/*
 * Backs the shared selection dialogs and the comment endpoints of this controller. Each GET action
 * checks the user's module licence and rights, then passes settings to its view through ViewBag.
 * Its paired POST action decodes the URL-encoded filter text and returns a paged list as JSON. The
 * comment actions switch on CrmBizObjectType and hand the add, list or remove call to that
 * object's own manager; a type with no case does nothing. Failures are caught: view actions
 * redirect to an error page, and data actions return the exception as a JSON result.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using BusinessException = ZalvoLio.Common.Exception.BusinessException;
#endregion

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {

        #region 选择-合同列表
        /// <summary>
        /// 选择-合同列表
        /// </summary>
        /// <param name="objectA">主对象类型</param>
        /// <param name="objectATypeId">主对象的TypeID</param>
        /// <param name="isSingle">是否必须只选中一个实体</param>
        [HttpGet]
        public ActionResult CoContractSelectIndex(CrmBizObjectType objectA, string objectATypeId, bool isSingle)
        {
            // The module check comes before any rights lookup. A disabled contract module throws a
            // BusinessException, which the catch turns into an error-page redirect instead of the
            // view.
            try
            {
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Contract, this.CurrentUserInfo.TypeID))
                {
                    throw new BusinessException(UILang.Base.CRMVersion_DisabledContractModule);
                }
                var rightManager = new RightManager();
                // GetOperationRight returns a flag set, so several rights can be held at once in
                // one value.
                var operationRight = rightManager.GetOperationRight(
                    RightModuleOpType.Contract, "");
                // This is a bitwise test, so the flag is true whenever Add is among the held
                // rights. For example, Add combined with other flags still gives true, while a
                // value without the Add bit gives false.
                ViewBag.AddContract = (operationRight & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.CoObjectType = (int)objectA;
                // Null or whitespace becomes an empty string, so the view always receives a string
                // and never null.
                ViewBag.CoObjectTypeId = (string.IsNullOrWhiteSpace(objectATypeId)) ? string.Empty : objectATypeId;
                ViewBag.IsSingle = isSingle;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 选择-合同列表-搜索
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CoContractSelectSearch(ContractSearchFilter filter, int PageIndex, int PageSize)
        {
            try
            {
                //解决URL中文的问题
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                // The signing-employee filter is decoded the same way as the keywords. Blank
                // values are left exactly as they arrived.
                if (!string.IsNullOrWhiteSpace(filter.SignEmpoyeeID))
                {
                    filter.SignEmpoyeeID = Server.UrlDecode(filter.SignEmpoyeeID);
                }

                // PageIndex and PageSize are passed on unchanged. The result holds one page of
                // rows together with the total count, which the client needs to page through the
                // list.
                ListAndTotalCount<ContractInfo> list = new ContractManager().GetCoContractList(filter, PageIndex, PageSize);

                return CrmJson(list);
            }
            catch (Exception e)
            {
                // The exception is wrapped as a JSON result instead of being rethrown, so the
                // calling page receives an error payload in the same format as data.
                return CrmJson(e);
            }
        }
        #endregion

        #region 选择-活动安排
        /// <summary>
        /// 选择-活动安排-活动列表
        /// </summary>
        /// <param name="objectA">主对象类型</param>
        /// <param name="objectATypeId">主对象的TypeID</param>
        /// <param name="isSingle">是否必须只选中一个实体</param>
        [HttpGet]
        public ActionResult CoScheduleSelectIndex(CrmBizObjectType objectA, string objectATypeId, bool isSingle)
        {
            try
            {
                // The same module gate as the contract picker, here checked against the schedule
                // module.
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Schedule, this.CurrentUserInfo.TypeID))
                {
                    throw new BusinessException(UILang.Base.CRMVersion_DisabledScheduleModule);
                }
                var operation = new RightManager().GetViewRight(RightModuleViewType.ScheduleList);
                // Unlike the contract picker, this flag comes from the view right, not an Add
                // operation flag. Any schedule-list view level other than None enables adding.
                ViewBag.AddSchedule = operation != ViewRightType.None;
                ViewBag.CoObjectType = (int)objectA;
                ViewBag.CoObjectTypeId = (string.IsNullOrWhiteSpace(objectATypeId)) ? string.Empty : objectATypeId;
                ViewBag.IsSingle = isSingle;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 关联-活动列表搜索
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CoScheduleSelectSearch(ScheduleFilter filter, int PageIndex, int PageSize)
        {
            try
            {
                //解决URL中文的问题
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                if (!string.IsNullOrWhiteSpace(filter.CoInterunitName))
                {
                    // Company and creator names can hold Chinese text too, so each is decoded only
                    // when it is non-blank.
                    filter.CoInterunitName = Server.UrlDecode(filter.CoInterunitName);
                }
                if (!string.IsNullOrWhiteSpace(filter.CreatorName))
                {
                    filter.CreatorName = Server.UrlDecode(filter.CreatorName);
                }
                ListAndTotalCount<ScheduleBaseInfo> list = new ScheduleManager().GetCoScheduleList(filter, PageIndex, PageSize);

                return CrmJson(list);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        #endregion

        #region 选择-邮件分组
        /// <summary>
        /// 选择-邮件分组
        /// </summary>
        /// <param name="grouptype">分组类型</param>
        [HttpGet]
        public ActionResult EmailGroupSelectIndex(CrmBizObjectType grouptype)
        {
            try
            {

                // The group type is only passed through to the view. The view's data request then
                // posts it back to EmailGroupSelectData.
                ViewBag.GroupType = grouptype;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 选择-邮件分组-列表
        /// </summary>
        /// <param name="grouptype">分组类型</param>
        [HttpPost]
        public CrmJsonResult EmailGroupSelectData(CrmBizObjectType grouptype)
        {
            try
            {
                // MailGroupManager.GetGroups receives the group type unchanged, and its result is
                // serialized directly.
                return CrmJson(new MailGroupManager().GetGroups(grouptype));
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 获取联系人的电子邮件群组成员
        /// </summary>
        /// <param name="groupids">被选中的邮件组</param>
        /// <param name="exceluedmbrs">需要被排除的人员</param>
        public CrmJsonResult EmailGroupMembers(string groupids, string exceluedmbrs)
        {
            try
            {
                var manager = new MailGroupManager();
                // Each comma-separated piece must parse as an Int32. A piece that does not parse,
                // or the empty piece in "1,,2", throws inside the Select below, and a null
                // groupids throws here. Both cases reach the catch and come back as a JSON error.
                var selectedGroup = groupids.Split(',');
                // A null or empty exclusion string becomes an empty array, which means no members
                // are excluded.
                return
                    CrmJson(
                        manager.GetGroupMembers(selectedGroup.Select(groupid => Convert.ToInt32(groupid)).ToArray(),
                        string.IsNullOrEmpty(exceluedmbrs) ? new string[0] : exceluedmbrs.Split(',')));
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }

        }
        #endregion


        #region 添加批注
        /// <summary>
        /// 添加批注
        /// </summary>
        /// <param name="typeId">对象的TypeId</param>
        /// <param name="formid">阶段ID</param>
        /// <param name="crmObject">对象类型</param>
        /// <param name="setcomplete">设为完成</param>
        /// <param name="state">设为完成的状态：完成，未完成</param>
        [HttpGet]
        public ActionResult CommentOperation(string typeId, int? formid, CrmBizObjectType crmObject, bool? setcomplete, TaskCompleteStateType? state)
        {
            // This GET overload has no try/catch. A missing typeId is turned away before any
            // ViewBag value is set.
            if (string.IsNullOrWhiteSpace(typeId))
            {
                return RedirectToErrorPage("获取对象TypeID出错，请重新进入批注页面。");
            }
            ViewBag.TypeID = typeId;
            ViewBag.CrmObject = crmObject;
            ViewBag.setcomplete = setcomplete;
            ViewBag.state = state;
            ViewBag.FormID = formid;
            return View();
        }

        /// <summary>
        /// 添加评论
        /// </summary>
        /// <param name="crmObject">业务对象类型</param>
        /// <param name="comment">评论实体</param>
        /// <param name="setcomplete">设为完成</param>
        /// <param name="state">设为完成的状态：完成，未完成</param>
        [ValidateInput(false)]
        [HttpPost]
        [CrmHandleError]
        public ActionResult CommentOperation(CrmBizObjectType crmObject, CommentInfo comment, bool? setcomplete, TaskCompleteStateType? state)
        {
            try
            {
                // The content arrives URL-encoded and is decoded before storing. CreatorTypeID is
                // then overwritten with the signed-in user, so any creator value the client posts
                // is replaced.
                comment.Content = Server.UrlDecode(comment.Content);
                //取得当前登陆用户的TypeId
                comment.CreatorTypeID = CurrentUserInfo.TypeID;

                // Object types with no case below store nothing but still reach the "OK" response.
                switch (crmObject)
                {
                    //财务管理-费用合同
                    case CrmBizObjectType.Fimexpense:
                        new FeeManager().AddComment(comment);
                        break;
                    case CrmBizObjectType.ContractSale:
                        new ContractManager().AddComment(comment);
                        break;
                    case CrmBizObjectType.ContractRecord:
                        new ContractManager().AddRecordComment(comment);
                        break;
                    case CrmBizObjectType.Service:
                        new ServiceManager().ServiceCommentAdd(comment);
                        break;
                    //活动安排-轨迹
                    case CrmBizObjectType.Activity:
                        new ActivityManager().CommentAdd(comment);
                        break;
                    case CrmBizObjectType.Quote:
                        new PriceManager().CommentAdd(comment);
                        break;
                    case CrmBizObjectType.SalesTask:
                        new SalesTaskManager().SalesTaskCommentAdd(comment);
                        break;
                    case CrmBizObjectType.Task:
                        // A summary comment takes its own path, and setcomplete and state are
                        // ignored for it.
                        if (comment.IsSmmaryComment)//添加日总结评论
                        {
                            new MyTaskManager().AddMyTaskSummaryComment(comment);
                        }
                        else
                        {
                            // isnotComplete becomes false only when setcomplete is true and a
                            // state is given. For example, setcomplete=true with state=null leaves
                            // it true, and SetComplete is not called.
                            var isnotComplete = true;
                            if (setcomplete.HasValue && setcomplete.Value && state.HasValue)
                            {
                                isnotComplete = false;
                            }
                            // The comment is stored before the status update. If SetComplete then
                            // throws, the comment stays saved and the client still receives an
                            // error.
                            new MyTaskManager().AddMyTaskComment(comment, isnotComplete);
                            //更新任务状态
                            if (setcomplete.HasValue && setcomplete.Value && state.HasValue)
                            {
                                // The comment's TypeID and its decoded content are passed on
                                // together with the chosen completion state.
                                new MyTaskManager().SetComplete(comment.TypeID, state.Value, comment.Content);
                            }
                        }

                        break;
                    case CrmBizObjectType.CustomerSchedule:
                        new ScheduleManager().AddScheduleComment(comment);
                        break;
                }

                // The literal "OK" is the success signal for every handled type, and also for
                // types with no case.
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 获取实体对应的批注列表
        /// </summary>
        /// <param name="formid">阶段ID</param>
        /// <param name="targetCreator">选中的目标实体的创建人</param>
        /// <param name="tartgetDate">选中的目标实体的日期</param>
        /// <param name="taskType">选中的目标实体的任务类型,如果为日程就是我的任务中添加的任务，如果为其他就是自动任务</param>
        /// <param name="isSummary">是否为日总结</param>
        [HttpGet]
        public PartialViewResult GetCommentPartial(CrmBizObjectType objectType, string typeID, int? formid, string targetCreator, DateTime? tartgetDate, TaskType? taskType, bool? isSummary)
        {
            try
            {

                // For any type with no case, list stays null and the partial view is rendered with
                // a null model.
                List<CommentInfo> list = null;
                switch (objectType)
                {
                    case CrmBizObjectType.Service://服务批注
                        list = new ServiceManager().GetServicePostilList(typeID);
                        break;
                    case CrmBizObjectType.Activity://活动安排/轨迹批注
                        list = new ActivityManager().GetCommentList(typeID);
                        break;
                    case CrmBizObjectType.ContractSale://销售合同批注
                        list = new ContractManager().GetCommentList(typeID);
                        break;
                    case CrmBizObjectType.ContractRecord:
                        list = new ContractManager().GetRecordCommentList(typeID);
                        break;
                    case CrmBizObjectType.Fimexpense://财务管理-财务收款-费用合同批注
                        list = new FeeManager().GetCommentList(typeID);
                        break;
                    case CrmBizObjectType.Quote://财务管理-评估单
                        list = new PriceManager().GetCommentList(typeID);
                        break;
                    case CrmBizObjectType.CustomerSchedule://活动安排/活动批注
                        list = new ScheduleManager().GetScheduleCommentList(typeID);
                        break;
                    case CrmBizObjectType.SalesTask://销售任务-批注
                        list = new SalesTaskManager().GetSalesTaskPostileList(typeID);
                        break;
                    case CrmBizObjectType.Task:
                        var myTaskManager = new MyTaskManager();
                        // isSummary, tartgetDate and taskType are read with .Value, so a Task
                        // request missing any of them that reaches that read throws
                        // InvalidOperationException and ends in the catch.
                        if (isSummary.Value)//任务日总结
                        {

                            // A blank typeID yields an empty list without calling the manager.
                            if (string.IsNullOrWhiteSpace(typeID))
                            {
                                list = new List<CommentInfo>();
                            }
                            else
                            {
                                // The identifier is passed in one of two positions. With formid=5
                                // and typeID="abc", the call is (0, "abc", 5, ...). With no formid
                                // and typeID="42", it is (42, "", 0, ...), and a non-numeric
                                // typeID there makes Int32.Parse throw.
                                if (formid != null && formid.Value > 0)
                                {
                                    list = myTaskManager.GetMyTaskSummaryCommentList(0, typeID, formid.Value, targetCreator, tartgetDate.Value, taskType.Value);

                                }
                                else
                                {
                                    list = myTaskManager.GetMyTaskSummaryCommentList(Int32.Parse(typeID), "", 0, targetCreator, tartgetDate.Value, taskType.Value);
                                }
                            }
                        }
                        else //任务批注
                        {
                            // Plain task comments are listed by the string typeID together with
                            // the creator, date and task type filters.
                            list = myTaskManager.GetMyTaskCommentList(typeID, targetCreator, tartgetDate.Value, taskType.Value);
                        }
                        break;
                }
                // Every branch renders the same CommentListView partial, so all the list methods
                // must return List<CommentInfo>.
                return PartialView("CommentListView", list);
            }
            catch (Exception e)
            {
                // In this action the exception is handed to a PartialView overload instead of
                // being wrapped with CrmJson.
                return PartialView(e);
            }
        }

        /// <summary>
        /// 删除批注
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult RemoveComment(CrmBizObjectType objectType, string typeID)
        {
            try
            {
                // Here typeID is the comment's own id and is parsed as Int32 in every branch
                // except ContractRecord. A non-numeric value throws FormatException, which comes
                // back as a JSON error.
                switch (objectType)
                {
                    case CrmBizObjectType.Service:
                        new ServiceManager().ServicePostilRemove(Int32.Parse(typeID)); //服务批注
                        break;
                    case CrmBizObjectType.Activity://活动安排/轨迹批注
                        new ActivityManager().CommentRemove(Int32.Parse(typeID));
                        break;
                    case CrmBizObjectType.ContractSale://销售合同批注
                        new ContractManager().RemoveComment(Int32.Parse(typeID));
                        break;
                    case CrmBizObjectType.ContractRecord:
                        // Contract-record comments are removed through the shared CommentManager
                        // singleton instead of ContractManager. The id is parsed as Int64 and
                        // wrapped in a one-item list.
                        ZalvoLio.PubBusiness.Comment.CommentManager.Instance.Remove(CrmBizObjectType.ContractRecord, new List<long> { Int64.Parse(typeID) });
                        break;
                    case CrmBizObjectType.Fimexpense://财务管理-费用合同批注
                        new FeeManager().RemoveComment(Int32.Parse(typeID));
                        break;
                    case CrmBizObjectType.Quote://财务管理-评估单
                        new PriceManager().CommentRemove(Int32.Parse(typeID));
                        break;
                    case CrmBizObjectType.CustomerSchedule://活动安排/活动批注
                        new ScheduleManager().RemoveScheduleComment(Int32.Parse(typeID));
                        break;
                    case CrmBizObjectType.SalesTask://销售任务-批注
                        new SalesTaskManager().SalesTaskPostilRemove(Int32.Parse(typeID));
                        break;
                    case CrmBizObjectType.Task:
                        new MyTaskManager().RemoveMyTaskComment(Int32.Parse(typeID));
                        break;

                }
                // Types with no case remove nothing and still return "OK".
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        #endregion

        /// <summary>
        /// Maps the five OA object types in the switch to a new manager instance, each held as a
        /// ZalvoLio.Comment.IComment.
        /// </summary>
        private ZalvoLio.Comment.IComment GetCommentInterface(CrmBizObjectType cobjectType)
        {
            ZalvoLio.Comment.IComment icomment = null;
            switch (cobjectType)
            {
                case CrmBizObjectType.Meet:
                    icomment = new ZalvoLio.OA.MeetManager();
                    break;
                case CrmBizObjectType.CarUse:
                    icomment = new ZalvoLio.OA.CarUseManager();
                    break;
                case CrmBizObjectType.CarMaintain:
                    icomment = new ZalvoLio.OA.CarMaintainManager();
                    break;
                case  CrmBizObjectType.OfficeProductStorageInBill:
                    icomment = new ZalvoLio.OA.OfficeProductStorageInBillManager();
                    break;
                case  CrmBizObjectType.OfficeProductStorageOutBill:
                    icomment = new ZalvoLio.OA.OfficeProductStorageOutBillManager();
                    break;
            }
            // Any other type returns null, so a caller must check for null before using the
            // result.
            return icomment;
        }
    }
}
