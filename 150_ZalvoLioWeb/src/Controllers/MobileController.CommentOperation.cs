/*
 * Mobile endpoints for adding comments, choosing employees and products, picking dates, and
 * approving business objects. The GET actions copy query values into ViewBag and render a view.
 * The POST actions first fill in server-side fields such as the current user's TypeID, then choose
 * a manager class by CrmBizObjectType. They return CrmJson(true) on success and CrmJson(exception)
 * on failure, so errors come back as JSON and not as an error page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.BLL;



namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        [HttpGet]
        public ActionResult CommentOperation
            (string TypeID,
            CrmBizObjectType crmObject,
            bool? setcomplete,
            TaskCompleteStateType? state,
            bool? IsSmmaryComment,
            string taskTypeID = "",
            string formID = "")
        {
            // A blank or whitespace TypeID sends the user to the error page before any ViewBag
            // value is set, so the view always gets a target ID.
            if (string.IsNullOrWhiteSpace(TypeID))
            {
                return RedirectToErrorPage("获取对象TypeID出错，请重新进入批注页面。");
            }
            // These values are passed through unchanged so the comment view can post them back to
            // the POST overload.
            ViewBag.TypeID = TypeID;
            ViewBag.CrmObject = crmObject;
            ViewBag.setcomplete = setcomplete;
            ViewBag.state = state;
            ViewBag.IsSmmaryComment = IsSmmaryComment;
            ViewBag.TaskTypeID = taskTypeID;
            ViewBag.FormID = formID;


            return View();
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult CommentOperation
            (CrmBizObjectType crmObject,
                CommentInfo comment,
               bool? setcomplete,
            TaskCompleteStateType? state
            )
        {
            try
            {
                // The creator is always overwritten with the logged-in user, so any creator ID
                // sent by the client is ignored.
                comment.CreatorTypeID = CurrentUserInfo.TypeID;
                switch (crmObject)
                {
                    case CrmBizObjectType.Fee:
                        new FeeManager().AddComment(comment);
                        break;
                    case CrmBizObjectType.Contract://合同正文批注
                        new ContractManager().AddComment(comment);
                        break;
                    case CrmBizObjectType.Service:
                        new ServiceManager().ServiceCommentAdd(comment);
                        break;
                    case CrmBizObjectType.Activity://活动计划正文批注 
                        new ActivityManager().CommentAdd(comment);
                        break;
                    case CrmBizObjectType.Price:
                        new PriceManager().CommentAdd(comment);
                        break;
                    case CrmBizObjectType.SalesTask:
                        new SalesTaskManager().SalesTaskCommentAdd(comment);
                        break;
                    case CrmBizObjectType.Task:
                        // Summary comments ignore setcomplete and state, so a summary comment
                        // never completes the task.
                        if (comment.IsSmmaryComment)
                        {
                            new MyTaskManager().AddMyTaskSummaryComment(comment);
                        }
                        else
                        {
                            // The automatic log is turned off only when completion is requested
                            // with a state. For example, setcomplete=true with state=null still
                            // adds the log and does not complete the task.
                            bool isAutoAddLog = true;
                            if (setcomplete != null && setcomplete == true && state != null)
                            {
                                isAutoAddLog = false;
                            }

                            // The comment is saved before SetComplete runs. If saving the comment
                            // throws, the task is not completed.
                            new MyTaskManager().AddMyTaskComment(comment, isAutoAddLog);//添加批注时,根据其他条件自动添加日志

                            if (setcomplete != null && setcomplete == true && state != null)
                            {
                                // The comment text is also used as the completion text for the
                                // task.
                                new MyTaskManager().SetComplete(comment.TypeID, (TaskCompleteStateType)state, comment.Content);
                            }
                        }
                        break;

                    case CrmBizObjectType.Schedule:
                        new ScheduleManager().AddScheduleComment(comment);
                        break;

                    // Lead, Customer, Contact, Opportunity and any type not listed save nothing,
                    // yet still fall through to a success response.
                    case CrmBizObjectType.Lead:
                        break;
                    case CrmBizObjectType.Customer:
                        break;
                    case CrmBizObjectType.Contact:
                        break;
                    case CrmBizObjectType.Opportunity:
                        break;
                }
                // Success is reported only after the chosen manager call returns. Any exception it
                // throws is caught below and returned as JSON.
                return CrmJson(true);
            }
            catch (System.Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// Renders the shared picker view. isSingle defaults to true, which means single selection
        /// unless the caller asks for more.
        /// </summary>
        public ActionResult CommonSelect(CrmBizObjectType objectType, bool isSingle = true)
        {
            ViewBag.ObjectType = objectType;
            ViewBag.IsSingle = isSingle;
            return View();
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult SelectEmployee(EmployeeSearchFilter2 filter)
        {
            try
            {
                // Mobile界面Size固定10
                filter.PageSize = 10;
                // These flags overwrite whatever the client sent: the current user is left out,
                // admins are included, and only operators are listed.
                filter.Includeself = false;
                filter.IncludeAdmin = true;
                filter.OnlyOperator = true;
                filter.OnlyHasCheckRight = false;
                filter.MyTaskExaminee = false;
                filter.CurrentUserID = this.CurrentUserInfo.TypeID;
                // ExcludeIds is URL-decoded before the query uses it.
                filter.ExcludeIds = Server.UrlDecode(filter.ExcludeIds);
                var selectList = new EmployeeManager().GetEmployeeListForCommonSelect(filter);
                // TotalCount is read from the filter after the query, so it holds whatever value
                // the manager stored there, not a value sent by the client.
                return CrmJson(new ListAndTotalCount<EmployeeInfo>() { List = selectList, TotalCount = filter.TotalCount });
            }
            catch (System.Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// Only stores selectType for the date picker view. No data is loaded here.
        /// </summary>
        public ActionResult GetDateTime(string selectType)
        {
            ViewBag.SelectType = selectType;
            return View();
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult GetProductDataList(ProductSearchFilter filter, int PageIndex)
        {
            try
            {
                // The page size is fixed at 10 whatever the client wants, while PageIndex comes
                // from the request. The empty field-name string is always passed as is.
                int PageSize = 10;//Size固定值
                string returnFieldNames = "";//参数不使用 固定

                #region ~参数解码

                // Keywords are decoded only when they are not blank, so null or empty keywords
                // reach the query unchanged.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }

                #endregion
                return CrmJson(new ProductManager().GetCoProductList
                    (filter, PageIndex, PageSize, returnFieldNames));
            }
            catch (System.Exception ex)
            {
                return CrmJson(ex);
            }
        }
        [HttpGet]
        public ActionResult CheckOperation(int checkID, string typeID, CrmBizObjectType objectType, string returnUrl = "",
                                           string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            //传入的需要判断栏位
            ViewBag.ReturnUrl = returnUrl;
            ViewBag.ReturnPage = returnPage;
            ViewBag.ToDoType = toDoType;
            ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;

            ViewBag.TypeID = typeID;
            ViewBag.ObjectType = objectType;

            // The display name is looked up in the named-enum dictionary by the enum member's name
            // string, e.g. "Fee" for CrmBizObjectType.Fee.
            ViewBag.ObjectTypeName = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType))[objectType.ToString()];

            // The manager is built for objectType, and the view's model is the record loaded for
            // checkID.
            return View(new FlowCoEmployeeManager(objectType).GetDetails(checkID));
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult CheckOperation(FlowCoEmployeeInfo model, CheckActionType checkActionType)
        {

            try
            {
                // The opinion is derived from the chosen check action, and the approver is always
                // the current user. The record type is forced to Check whatever was posted.
                model.Opinion = checkActionType.ToDBString();
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Check;
                // CoObjectType in the posted model decides which manager saves the record. Save
                // runs before any notification, so a failed save sends no message.
                new FlowCoEmployeeManager(model.CoObjectType).Save(model);

                //审批模式下办理人办理工作消息通知
                FlowSendMsgManager manager = new FlowSendMsgManager();
                // Only Activity, Fee, Price and Contract send a notification. Approvals on other
                // types are saved without one.
                switch (model.CoObjectType)
                {
                    case CrmBizObjectType.Activity:
                        manager.ActivityCheckSend(model);
                        break;
                    case CrmBizObjectType.Fee:
                        manager.FeeCheckSend(model);
                        break;
                    case CrmBizObjectType.Price:
                        manager.PriceCheckSend(model);
                        break;
                    case CrmBizObjectType.Contract:
                        manager.ContractCheckSend(model);
                        break;
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }
    }
}
