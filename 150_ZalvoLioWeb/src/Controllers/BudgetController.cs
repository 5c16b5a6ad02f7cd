/*
 * Serves the budget and budget-adjustment pages: creating and editing records, listing them,
 * showing details, running the approval (Check) and sign-off (Sign) steps, changing who takes
 * part, and showing how a budget is executed. The budget actions and the adjustment actions form
 * two parallel sets that differ mainly in the CrmBizObjectType they pass (Budget or BudgetAdjust)
 * and in which BudgetManager and FlowSendMsgManager methods they call. GET actions fill ViewBag
 * through shared helpers and return a view. POST actions return CrmJson, and where they both
 * persist and notify, the data change runs before the messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Business.Flow;
using ZalvoLio.Common.Web;
using ZalvoLio.Common.Exception;
using System.Data;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.Dict;
namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// Declares no fields, so no state survives between requests; every action builds its own
    /// managers from CurrentUserInfo. Most actions wrap their body in try/catch: GET actions send
    /// the exception message to RedirectToErrorPage, and POST actions return CrmJson(ex). The
    /// list-page, detail and execute actions that lack try/catch let exceptions rise to the MVC
    /// pipeline instead.
    /// </summary>
    public class BudgetController : BudgetBaseController
    {

        /// <summary>
        /// 初始化相关业务对象Id
        /// </summary>
        private void BudgetPageSet()
        {
            // Fills the two associated-object lists that the budget list and detail-supplement
            // views read. The call with false goes to ViewBag.SysCoObjects and the call with true
            // goes to ViewBag.UserCoObjects, both for CrmBizObjectType.Budget. It has to run
            // before View() is returned, because ViewBag is only read while the view renders.
            AssociatedObjectManager coManager = new AssociatedObjectManager(CurrentUserInfo);
            ViewBag.SysCoObjects = coManager.GetCoObjectItems(CrmBizObjectType.Budget, false);
            ViewBag.UserCoObjects = coManager.GetCoObjectItems(CrmBizObjectType.Budget, true);
        }


        #region 操作
        /// <summary>
        /// 新增预算
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetPreparationOperation(string typeId)
        {
            try
            {
                // Gets the set of software modules the current user's TypeID has rights to. The HT
                // and XS flags are then plain membership tests on that set, so a user without
                // either module gets false for both.
                HashSet<SoftWareMoudle> scope = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
    
                ViewBag.EnabledHT = scope.Contains(SoftWareMoudle.HT_Moudle);
                ViewBag.EnabledXS = scope.Contains(SoftWareMoudle.XS_Moudle);
                // Loads the FeeType enum list for the current user, giving the edit form its
                // fee-type choices.
                ViewBag.FeeTypes = new EnumManager(EnumType.FeeType, CurrentUserInfo).GetList().List;
  
                BudgetInfo budget;
                // An empty or whitespace typeId means a new budget, and any other value means
                // editing the stored budget with that id. The POST overload below saves from
                // either form.
                if (string.IsNullOrWhiteSpace(typeId))
                {
                    budget = new BudgetInfo();
                    // Defaults for a new budget: the current calendar year, month-based targets
                    // (MonthTarget rather than quarterly) and Gdjg set to true.
                    budget.Nian = DateTime.Now.Year;
                    budget.Flag = FeeTargetType.MonthTarget;
                    budget.Gdjg=true;
                    // Literal empty JSON arrays and flowIsStart = false stand in for the values
                    // GetBudgetRelationCheckSign would produce. A new budget has no approvers or
                    // signers yet, and the view still receives the same three ViewBag entries in
                    // both branches.
                    ViewBag.signList = "[]";
                    ViewBag.checkList = "[]";
                    ViewBag.flowIsStart = false;
                }
                else
                {
                    // Loads the stored budget, then fills checkList, signList, flowIsStart,
                    // checkId and signId for it through the helper, so the edit view shows who has
                    // already been invited and whether anyone has acted.
                    budget = new BudgetManager(CurrentUserInfo).GetBudgetDetail(typeId);

                    GetBudgetRelationCheckSign(typeId);
                }

                return View(budget);
            }
            catch (Exception ex)
            {
                // Any failure, such as an unknown typeId inside GetBudgetDetail, turns into a
                // redirect to the error page carrying the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 保存预算
        /// </summary>
        /// <param name="info">预算实体</param>
        /// <param name="relationInfo">预算关联信息</param>
        /// <param name="budgetItemsJson">预算项明细</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult BudgetPreparationOperation(BudgetInfo info, RelationInfo relationInfo, string budgetItemsJson)
        {
            try
            {
                BudgetManager bLogic = new BudgetManager(CurrentUserInfo);
                // The budget lines arrive as a separate JSON string and are deserialized with
                // Newtonsoft.Json into info.BudgetItem. When the string is empty or whitespace,
                // BudgetItem keeps whatever model binding put there. Malformed JSON throws and is
                // returned through CrmJson(ex) before anything is saved.
                if (!string.IsNullOrWhiteSpace(budgetItemsJson))
                {
                    info.BudgetItem = Newtonsoft.Json.JsonConvert.DeserializeObject<List<BudgetItemInfo>>(budgetItemsJson);
                }


                // Builds the subject from the target owner, the year and the period. Example: Yszt
                // = DepartmentTarget, ZtDepartmentName = X, Flag = MonthTarget gives 部门：【X】
                // followed by Nian and 的按月预算编制. Any other Yszt uses the employee name with the 职员
                // prefix, and any Flag other than MonthTarget yields 季.
                info.Subject =  (info.Yszt == FeeYszt.DepartmentTarget ? "部门：【" + info.ZtDepartmentName + "】" : "职员：【" + info.ZtEmployeeName + "】") 
                              + info.Nian.ToString() + "的按" + (info.Flag == FeeTargetType.MonthTarget ? "月" : "季") + "预算编制";


                // The budget and its relation data are saved before any message is sent. If
                // SaveBudget throws, no signer or approver is notified and the client receives
                // CrmJson(ex).
                bLogic.SaveBudget(info, relationInfo);

                //发送预算编制消息
                FlowSendMsgManager sendMsgManager = new FlowSendMsgManager(CurrentUserInfo);
                // One list is shared for both rounds: it holds signer ids first, and is then
                // cleared and refilled with approver ids.
                List<string> types = new List<string>();
                CrmMsgSendResult sendResult = new CrmMsgSendResult();

                // Signers are notified first, then approvers. Both calls add to the same
                // sendResult, so errors from either reach the client.
                if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Signed))
                {
                    // Split(',') keeps empty entries, so each comma-separated piece of Signed,
                    // including an empty one, becomes one id in types. For example, Signed "3,5"
                    // gives the two ids 3 and 5.
                    foreach (string str in relationInfo.Signed.Split(','))
                    {
                        types.Add(str);
                    }
                    if (types != null && types.Count > 0)
                    {
                        sendMsgManager.AddBudgetSendSign(types, info, ref sendResult);
                    }
                }

                // types is cleared first, so the signer ids collected above are not sent again as
                // approvers. With Signed "3" and Auditor "5,6", signers get [3] and approvers get
                // [5, 6].
                if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Auditor))
                {
                    types.Clear();
                    foreach (string str in relationInfo.Auditor.Split(','))
                    {
                        types.Add(str);
                    }
                    if (types != null && types.Count > 0)
                    {
                        sendMsgManager.AddBudgetSendChk(types, info, ref sendResult);
                    }
                }

                // The outcome of both message rounds is returned together with the record's
                // TypeID, even when sendResult holds errors. The client gets the save result and
                // any message errors in a single JSON reply, and no exception is thrown here for a
                // failed send.
                sendResult.ObjectTypeID = info.TypeID;
                return CrmJson(sendResult);

            }
            catch (Exception ex)
            {
                // Errors from deserialization, saving or messaging come back to the client as JSON
                // rather than as an error page.
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 获取编制关系审批/签收人
        /// </summary>
        /// <param name="typeId"></param>
        private void GetBudgetRelationCheckSign(string typeId)
        {
            // Fills the approval/sign-off ViewBag data for a budget.
            // GetCoCheckAndSignInfoForEmployee returns through out parameters the current user's
            // own check and sign entry ids, which the view uses to open BudgetCheckOperation or
            // BudgetSignOperation. The full participant list is then read with a separate GetList
            // call.
            int checkId, signId;
            FlowCoEmployeeManager checkSignEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.Budget, CurrentUserInfo);
            checkSignEmployeeManager.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            // Gets every participant record of the budget, approvers and signers together, and
            // sorts them into the two lists below.
            List<FlowCoEmployeeInfo> allCheckSigns = checkSignEmployeeManager.GetList(typeId);
            List<object> checkList = new List<object>();
            List<object> signList = new List<object>();
            bool flowIsStart = false;
            // Each record goes to at most one list, because FlowCoEmployeeType is tested against
            // Check and Sign separately. A record of any other type is left out of both lists but
            // can still set flowIsStart.
            foreach (FlowCoEmployeeInfo info in allCheckSigns)
            {
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    // Anonymous objects carry only what the view shows: the employee id, a name
                    // string that includes the opinion, and attachment info from ViewHelper.
                    checkList.Add(new
                    {
                        info.EmployeeTypeID,
                        EmployeeName = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion),
                        Attachment = ViewHelper.GetCheckAnndxInfo(info, AppType.CRM, CrmBizObjectType.None)
                    });
                }
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signList.Add(new
                    {
                        info.EmployeeTypeID,
                        EmployeeName = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion),
                        Attachment = ViewHelper.GetSignAnnexInfo(info, AppType.CRM, CrmBizObjectType.None)
                    });
                }
                // Any record whose Opinion is not the literal string "Null" marks the flow as
                // started. A record whose Opinion is a null reference also passes this test. One
                // acted-on record among many is enough to set the flag.
                if (info.Opinion != "Null")
                {
                    flowIsStart = true;
                }
            }
            ViewBag.flowIsStart = flowIsStart;
            // The lists are handed to the view as JSON strings, matching the literal "[]" the
            // new-record branches set.
            ViewBag.checkList = checkList.ToJsonString();
            ViewBag.signList = signList.ToJsonString();
        }

     

        /// <summary>
        /// 选择费用类型
        /// </summary>
        [HttpGet]
        public ActionResult SelectFeeType()
        {
            try
            {
                // Returns the fee-type selection view without a model or any ViewBag data.
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion


        #region 预算——列表
        /// <summary>
        /// 跳转到——我的预算列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyBudgetIndex()
        {
            try
            {
                // Sets up the associated-object lists before the rights check, so both are in
                // ViewBag when the view renders.
                BudgetPageSet();

                RightManager rManager = new RightManager(CurrentUserInfo);
                // Rights are read for the BudgetOper module with an empty second argument. Only the
                // Add bit is used, and it controls the new-budget button.
                OperationRightType operationRight = rManager.GetOperationRight(RightModuleOpType.BudgetOper,"");

                // Bit test on the rights mask. For example, if operationRight holds Add together
                // with other bits, masking with Add leaves Add and the flag is true. If the Add
                // bit is absent, the button flag is false.
                ViewBag.Add = ((int)operationRight & (int)OperationRightType.Add) == (int)OperationRightType.Add;// 新增权限


                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 跳转到——预算审批列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetCheckIndex()
        {
            // Check-list page. It only loads the associated-object lists. The rows themselves come
            // later from GetBudgetDataList with FlowType.Check.
            BudgetPageSet();
            return View();
        }
        /// <summary>
        /// 跳转到——预算签收列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetSignIndex()
        {
            // Sign-off list page. Its rows come from GetBudgetDataList with FlowType.Sign.
            BudgetPageSet();
            return View();
        }
        /// <summary>
        /// 跳转到——所有预算列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyAllBudgetIndex()
        {
            // Page for all budgets. Its rows come from GetBudgetDataList with FlowType.All.
            BudgetPageSet();
            return View();
        }


        #region 列表
        /// <summary>
        /// 列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetBudgetDataList(BudgetSearchFilter filter)
        {
            try
            {
                // Any FlowType other than All, Check or Sign returns the current
                // user's own budgets.
                switch (filter.FlowType)
                {
                    // Each case builds a fresh BudgetManager and serializes its list result
                    // straight to JSON. The filter is passed through unchanged.
                    case FlowType.All:
                        return CrmJson(new BudgetManager(CurrentUserInfo).GetBudgetListAll(filter));
                    case FlowType.Check:
                        return CrmJson(new BudgetManager(CurrentUserInfo).GetBudgetListCheck(filter));
                    case FlowType.Sign:
                        return CrmJson(new BudgetManager(CurrentUserInfo).GetBudgetListSign(filter));
                    default:
                        return CrmJson(new BudgetManager(CurrentUserInfo).GetBudgetListMine(filter));
                }
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
        #endregion


        #region 预算——详情
        /// <summary>
        /// 预算详情页(底层调用查询详情)
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetDetailsUI(string typeId)
        {
            // Detail page. Per-record rights decide which buttons the view shows, then the
            // participant lists and the budget itself are loaded. The action has no try/catch, so
            // a failure in any of these calls is not redirected to the error page.
            RightManager rLogic = new RightManager(CurrentUserInfo);
            int operationRight;
            string creatorTypeId;
            // Per-record rights: operationRight is a bit set of OperationRightType, and creatorTypeId is
            // the id compared with the current user for the "own" rights.
            rLogic.GetSingleRecordRight(CrmBizObjectType.Budget, RightModuleOpType.BudgetOper, RightModuleViewType.BudgetView, typeId, out operationRight, out creatorTypeId);
            OperationRightType opRight = (OperationRightType)operationRight;

            // isCheck and isSign come only from the Audit and SignPerson bits of this record's
            // rights, whoever created it.
            ViewBag.isCheck = (opRight & OperationRightType.Audit) == OperationRightType.Audit;
            ViewBag.isSign = (opRight & OperationRightType.SignPerson) == OperationRightType.SignPerson;
            // Edit is allowed with EditAll, or with EditSelf when creatorTypeId is the
            // current user.
            ViewBag.Edit = (opRight & OperationRightType.EditAll) == OperationRightType.EditAll || ((opRight & OperationRightType.EditSelf) == OperationRightType.EditSelf && creatorTypeId == CurrentUserInfo.TypeID);
            // Delete follows the same rule as Edit, and an admin user may always delete. Example:
            // a mask with only DelSelf on a record whose creatorTypeId differs from the user's
            // TypeID gives false unless IsAdmin is true.
            ViewBag.Delete = (opRight & OperationRightType.DelAll) == OperationRightType.DelAll || ((opRight & OperationRightType.DelSelf) == OperationRightType.DelSelf && creatorTypeId == CurrentUserInfo.TypeID) || CurrentUserInfo.IsAdmin;

            // Must run before View() so checkList, signList, flowIsStart, checkId and signId are
            // in ViewBag when the detail view renders.
            GetBudgetRelationCheckSign(typeId);
            return View(new BudgetManager(CurrentUserInfo).GetBudgetDetail(typeId));
        }
        /// <summary>
        /// 删除(支持批量)
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult BudgetRemove(string typeId)
        {
            try
            {
                // typeId goes to DelBudget unchanged. On success the client gets the string "OK",
                // and any exception comes back through CrmJson(ex).
                new BudgetManager(CurrentUserInfo).DelBudget(typeId);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion


        #region 预算——审批/签收


        #region 保存——审批/签收对象
        /// <summary>
        /// 添加预算关联对象
        /// </summary>
        /// <param name="relation">审批人与签收人</param>
        /// <param name="typeId">预算Id</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult BudgetRelationObjectOperation(RelationInfo relation, string typeId)
        {
            try
            {
                // A null relation skips all work and still answers "OK".
                if (relation != null)
                {
                    FlowCoEmployeeManager manager = new FlowCoEmployeeManager(CrmBizObjectType.Budget, CurrentUserInfo);
                    FlowSendMsgManager sendMsgManager = new FlowSendMsgManager(CurrentUserInfo);

                    BudgetManager logic = new BudgetManager(CurrentUserInfo);
                    // The budget is loaded once and passed to every message call below as the
                    // message content.
                    BudgetInfo budget = logic.GetBudgetDetail(typeId);

                    List<string> types = new List<string>();
                    //切换审批人
                    List<FlowCoEmployeeInfo> oldChecks = manager.GetList(typeId, FlowCoEmployeeType.Check);
                    List<FlowCoEmployeeInfo> oldSigneds = manager.GetList(typeId, FlowCoEmployeeType.Sign);

                    // Writes the new approver and signer relation. It has already run by the time
                    // message errors are checked, so a failed send leaves the relation change in
                    // place.
                    manager.RelationObject(relation, typeId);
                    CrmMsgSendResult sendResult = new CrmMsgSendResult();
                    if (!string.IsNullOrWhiteSpace(relation.Auditor))
                    {
                        string[] auditArr = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (auditArr.Length != 0)
                        {
                            // Keeps only ids not already among the previous approvers. Example:
                            // previous approvers 1 and 2 with Auditor "2,3" leaves [3], so only
                            // employee 3 gets a message. RemoveEmptyEntries drops pieces such as
                            // the empty one in "2,,3".
                            types = auditArr.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                        }
                        if (types.Count > 0)
                        {
                            sendMsgManager.AddBudgetSendChk(types, budget, ref sendResult);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(relation.Signed))
                    {
                        string[] signedArr = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (signedArr.Length != 0)
                        {
                            // types is reassigned here from the signer list, with the same
                            // old-versus-new comparison against oldSigneds.
                            types = signedArr.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                        }
                        if (types.Count > 0)
                        {
                            sendMsgManager.AddBudgetSendSign(types, budget, ref sendResult);
                        }
                    }
                    // Unlike the save actions, any message error fails the request: the errors are
                    // joined by newlines into a BusinessException, which the catch below turns
                    // into CrmJson(ex).
                    if (!sendResult.IsOk)
                    {
                        throw new BusinessException(String.Join("\n", sendResult.Errors), null, -1);
                    }
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion


        #region 预算——审批
        /// <summary>
        /// 补充预算审批明细
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult coBudgetDetails(string typeId) 
        {
            try
            {
                // The budget id goes to the view through ViewBag, and the associated-object lists
                // are loaded for it.
                ViewBag.TypeID = typeId;
                BudgetPageSet();
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 审批发起页
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lastModifyDate"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetCheckOperation(int id, DateTime? lastModifyDate)
        {
            try
            {
                // lastModifyDate is passed through to the view unchanged. The model is the single
                // participant record found by its integer id, not the budget.
                ViewBag.lastModifyDate = lastModifyDate;
                return View(new FlowCoEmployeeManager(CrmBizObjectType.Budget, CurrentUserInfo).GetDetails(id));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 改变审批进度
        /// </summary>
        /// <param name="model"></param>
        /// <param name="checkActionType"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult BudgetCheckOperation(FlowCoEmployeeInfo model, CheckActionType checkActionType)
        {
            try
            {
                // Opinion is the database string mapped from the chosen action. Employee, flow
                // type and object type are overwritten from the server side, so the record is
                // always saved as the current user's Check entry on a budget, whatever those
                // fields held in the post.
                model.Opinion = CheckActionTypeDBMap.ToDBString(checkActionType);
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Check;
                model.CoObjectType = CrmBizObjectType.Budget;
                new FlowCoEmployeeManager(CrmBizObjectType.Budget,CurrentUserInfo).Save(model);
                // The approval message is sent only after Save returns. If Save throws, nobody is
                // notified.
                new FlowSendMsgManager(CurrentUserInfo).BudgetCheckSend(model);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion


        #region 预算——签收

        /// <summary>
        /// 签收发起页
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lastModifyDate"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetSignOperation(int id, DateTime? lastModifyDate)
        {
            try
            {
                ViewBag.lastModifyDate = lastModifyDate;
                // The participant record is loaded first, and its CoObjectID is then used to load
                // the budget so that the budget's CheckState can be handed to the sign view.
                FlowCoEmployeeInfo info = new FlowCoEmployeeManager(CrmBizObjectType.Budget, CurrentUserInfo).GetDetails(id);
                BudgetInfo budget = new BudgetManager(CurrentUserInfo).GetBudgetDetail(info.CoObjectID);
                ViewBag.CheckState = budget.CheckState;
                return View(info);

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 改变签收进度
        /// </summary>
        /// <param name="model"></param>
        /// <param name="signActionType"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult BudgetSignOperation(FlowCoEmployeeInfo model, SignActionType signActionType) 
        {
            try
            {
                // Same as the approval POST, but the record is saved as the current user's Sign
                // entry, with the opinion taken from SignActionTypeDBMap.
                model.Opinion = SignActionTypeDBMap.ToDBString(signActionType);
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Sign;
                model.CoObjectType = CrmBizObjectType.Budget;
                new FlowCoEmployeeManager(CrmBizObjectType.Budget, CurrentUserInfo).Save(model);
                new FlowSendMsgManager(CurrentUserInfo).BudgetSignSend(model);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion


        #region  审批/签收人改变
        /// <summary>
        /// 审批/签收人变更
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult BudgetRelationAddObject(string typeId, FlowCoEmployeeType flowType, RelationInfo relation, string comment, string flowSubType)
        {
            try
            {
                FlowCoEmployeeManager coEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.Budget, CurrentUserInfo);

                //切换审批人
                List<FlowCoEmployeeInfo> oldChecks = coEmployeeManager.GetList(typeId, FlowCoEmployeeType.Check);
                List<FlowCoEmployeeInfo> oldSigneds = coEmployeeManager.GetList(typeId, FlowCoEmployeeType.Sign);
                EmployeeManager employeeManager = new EmployeeManager(CurrentUserInfo);

                string name = string.Empty;
                List<string> types = null;


                // Names and comments only one role: the approver ids when Auditor is non-empty,
                // otherwise the signer ids. Example: Auditor empty and Signed "4,7" makes types
                // [4, 7].
                types = (string.IsNullOrEmpty(relation.Auditor) ? relation.Signed : relation.Auditor).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!string.IsNullOrEmpty(relation.Auditor))
                {
                    // Removes the ids that were approvers before this call, leaving only the
                    // newcomers whose names go into the comment. List.Remove drops one matching
                    // occurrence for each existing approver.
                    foreach (var emp in oldChecks)
                    {
                        types.Remove(emp.EmployeeTypeID);
                    }
                }
                else if (!string.IsNullOrEmpty(relation.Signed))
                {
                    foreach (var emp in oldSigneds)
                    {
                        types.Remove(emp.EmployeeTypeID);
                    }
                }

                string[] typeArr = types.ToArray();
                if (typeArr.Length != 0)
                {
                    // Looks up the newcomers and joins their names with commas. Example: five
                    // employees A to E give "A,B,C等", only the first three followed by 等. Two
                    // employees give "A,B". When no newcomer remains, name stays empty.
                    List<EmployeeInfo> list = employeeManager.GetEmployees(typeArr);
                    if (list.Count > 3)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            name += list[i].Name + ",";
                        }
                        name = name.TrimEnd(',') + "等";
                    }
                    else
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            name += list[i].Name + ",";
                        }
                        name = name.TrimEnd(',');
                    }
                }

                // Stores the added participants for the chosen flowType. This runs after the old
                // lists were read, so the comparisons below still use the earlier state.
                coEmployeeManager.RelationAddObject(flowType, relation, typeId);

                // Builds the comment header from the current user's name, one of two phrases
                // chosen by whether flowSubType equals "101", the newcomer names, and 审批 for Check
                // or 签收 otherwise. The URL-decoded comment text is appended and stored as a
                // comment on the budget.
                string notify = CurrentUserInfo.Name + (flowSubType == "101" ? "更换自己为" : "邀请") + name + (flowType == FlowCoEmployeeType.Check ? "审批" : "签收") + "：\n";
                //新建编制过程添加备注
                CommentManager.Instance.Add(new CommentInfo
                {
                    CoObjectType = CrmBizObjectType.Budget,
                    CoObjectTypeId = typeId,
                    Content = notify + Server.UrlDecode(comment),
                    CreatorTypeID = CurrentUserInfo.TypeID
                });

                //发送预算编制消息
                BudgetManager bLogic = new BudgetManager(CurrentUserInfo);
                // The budget is read after the relation change and used as the content of the
                // messages.
                BudgetInfo budget = bLogic.GetBudgetDetail(typeId);
                FlowSendMsgManager sendMsgManager = new FlowSendMsgManager(CurrentUserInfo);
                List<string> members = new List<string>();
                CrmMsgSendResult sendResult = new CrmMsgSendResult();

                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                {
                    string[] auditArr = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (auditArr != null && auditArr.Length != 0)
                    {
                        // Recomputes the newcomers for each role separately for messaging: for
                        // approvers, then for signers. So both roles can be notified here even
                        // though the comment above named only one role.
                        members = auditArr.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                    }
                    if (members.Count > 0)
                    {
                        sendMsgManager.AddBudgetSendChk(members, budget, ref sendResult);
                    }
                }
 
                if (!string.IsNullOrWhiteSpace(relation.Signed))
                {
                    string[] signArr = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (signArr != null && signArr.Length != 0)
                    {
                        members = signArr.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                    }
                    if (members.Count > 0)
                    {
                        sendMsgManager.AddBudgetSendSign(members, budget, ref sendResult);
                    }
                }
    
                // A failed send is raised as a plain Exception with the joined errors and comes
                // back as CrmJson(ex). The participants and the comment are already stored by this
                // point.
                if (!sendResult.IsOk)
                {
                    throw new Exception(String.Join("\n", sendResult.Errors));
                }

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
        #endregion


        #region 预算调整
        /// <summary>
        /// 预算调整记录
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetAdjustLogList(string typeId)
        {
            try
            {
                // Loads the list of adjustment records for the budget id, which becomes the view's
                // model.
                List<BudgetInfo> logs = new BudgetManager(CurrentUserInfo).GetBudgetLog(typeId);
                return View(logs);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 初始化预算调整相关业务对象Id
        /// </summary>
        private void BudgetAdjustPageSet()
        {
            // Counterpart of BudgetPageSet for adjustments: the same two ViewBag lists, loaded for
            // CrmBizObjectType.BudgetAdjust.
            AssociatedObjectManager coManager = new AssociatedObjectManager(CurrentUserInfo);
            ViewBag.SysCoObjects = coManager.GetCoObjectItems(CrmBizObjectType.BudgetAdjust, false);
            ViewBag.UserCoObjects = coManager.GetCoObjectItems(CrmBizObjectType.BudgetAdjust, true);
        }

        /// <summary>
        /// 新增预算调整
        /// </summary>
        /// <param name="typeId">预算调整Id</param>
        /// <param name="budgetAdjustTypeId">被调整的预算Id</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetAdjustPreparationOperation(string typeId, string budgetAdjustTypeId)
        {
            try
            {
                BudgetInfo budget;
                // Without an adjustment id this is a new adjustment, and it must name the budget
                // it adjusts. Both ids empty raises the exception below, which becomes an
                // error-page redirect.
                if (string.IsNullOrWhiteSpace(typeId))
                {
                    if (string.IsNullOrWhiteSpace(budgetAdjustTypeId))
                    {
                        throw new Exception("请选择对应编制再作调整。");
                    }
                    // The new adjustment starts as a copy of the source budget's detail. TypeID is
                    // cleared so it is treated as a new record, and ParentTypeID links it to the
                    // budget being adjusted.
                    budget = new BudgetManager(CurrentUserInfo).GetBudgetDetail(budgetAdjustTypeId);
                    budget.TypeID = "";
                    budget.ParentTypeID = budgetAdjustTypeId;
                    ViewBag.signList = "[]";
                    ViewBag.checkList = "[]";
                    ViewBag.flowIsStart = false;
                }
                else
                {
                    // An existing adjustment is read with GetBudgetAdjustDetail, and its
                    // participants are filled by the adjustment helper.
                    budget = new BudgetManager(CurrentUserInfo).GetBudgetAdjustDetail(typeId);

                    GetBudgetAdjustRelationCheckSign(typeId);
                }

                return View(budget);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 保存预算调整
        /// </summary>
        /// <param name="info">预算实体</param>
        /// <param name="relationInfo">预算关联信息</param>
        /// <param name="budgetItemsJson">预算项明细</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult BudgetAdjustPreparationOperation(BudgetInfo info, RelationInfo relationInfo, string budgetItemsJson)
        {
            try
            {
                BudgetManager bLogic = new BudgetManager(CurrentUserInfo);
                if (!string.IsNullOrWhiteSpace(budgetItemsJson))
                {
                    // Budget lines are deserialized exactly as in the budget save; a malformed
                    // string fails before SaveBudgetAdjust runs.
                    info.BudgetItem = Newtonsoft.Json.JsonConvert.DeserializeObject<List<BudgetItemInfo>>(budgetItemsJson);
                }

                // Unlike the budget save, no Subject is built here; info is saved as bound.
                bLogic.SaveBudgetAdjust(info, relationInfo);

                //发送预算调整消息
                FlowSendMsgManager sendMsgManager = new FlowSendMsgManager(CurrentUserInfo);
                List<string> types = new List<string>();
                CrmMsgSendResult sendResult = new CrmMsgSendResult();

                if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Signed))
                {
                    foreach (string str in relationInfo.Signed.Split(','))
                    {
                        types.Add(str);
                    }
                    if (types != null && types.Count > 0)
                    {
                        // Signers are notified first through the adjustment-specific sender, then
                        // the list is cleared and approvers are notified, as in the budget save.
                        sendMsgManager.AddBudgetAdjustSendSign(types, info, ref sendResult);
                    }
                }

                if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Auditor))
                {
                    types.Clear();
                    foreach (string str in relationInfo.Auditor.Split(','))
                    {
                        types.Add(str);
                    }
                    if (types != null && types.Count > 0)
                    {
                        sendMsgManager.AddBudgetAdjustSendChk(types, info, ref sendResult);
                    }
                }

                // The combined send result is returned without throwing, together with the
                // adjustment's TypeID.
                sendResult.ObjectTypeID = info.TypeID;
                return CrmJson(sendResult);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 获取预算调整关系审批/签收人
        /// </summary>
        /// <param name="typeId"></param>
        private void GetBudgetAdjustRelationCheckSign(string typeId)
        {
            // Adjustment counterpart of GetBudgetRelationCheckSign. Here the participant list is
            // the return value of GetCoCheckAndSignInfoForEmployee itself, with no separate
            // GetList call, and it is split into checkList and signList the same way.
            int checkId, signId;
            FlowCoEmployeeManager checkSignEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust, CurrentUserInfo);
            List<FlowCoEmployeeInfo> allCheckSigns = checkSignEmployeeManager.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            List<object> checkList = new List<object>();
            List<object> signList = new List<object>();
            bool flowIsStart = false;
            foreach (FlowCoEmployeeInfo info in allCheckSigns)
            {
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    checkList.Add(new
                    {
                        info.EmployeeTypeID,
                        EmployeeName = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion),
                        Attachment = ViewHelper.GetCheckAnndxInfo(info, AppType.CRM, CrmBizObjectType.None)
                    });
                }
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signList.Add(new
                    {
                        info.EmployeeTypeID,
                        EmployeeName = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion),
                        Attachment = ViewHelper.GetSignAnnexInfo(info, AppType.CRM, CrmBizObjectType.None)
                    });
                }
                // Same started-flow rule as for budgets: any Opinion other than the string "Null"
                // sets the flag.
                if (info.Opinion != "Null")
                {
                    flowIsStart = true;
                }
            }
            ViewBag.flowIsStart = flowIsStart;
            ViewBag.checkList = checkList.ToJsonString();
            ViewBag.signList = signList.ToJsonString();
        }

        /// <summary>
        /// 跳转到——我的预算调整列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyBudgetAdjustIndex()
        {
            try
            {
                // Loads only the associated-object lists; the rows come from
                // GetBudgetAdjustDataList.
                BudgetAdjustPageSet();
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 跳转到——预算调整审批列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetAdjustCheckIndex()
        {
            // Check-list page for adjustments. Its rows come from GetBudgetAdjustDataList with
            // FlowType.Check.
            BudgetAdjustPageSet();
            return View();
        }
        /// <summary>
        /// 跳转到——预算调整签收列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetAdjustSignIndex()
        {
            BudgetAdjustPageSet();
            return View();
        }
        /// <summary>
        /// 跳转到——所有预算调整列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyAllBudgetAdjustIndex()
        {
            BudgetAdjustPageSet();
            return View();
        }

        /// <summary>
        /// 预算调整列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetBudgetAdjustDataList(BudgetSearchFilter filter)
        {
            try
            {
                // Any FlowType other than All, Check or Sign returns the current user's own
                // adjustments, as in GetBudgetDataList.
                switch (filter.FlowType)
                {
                    case FlowType.All:
                        return CrmJson(new BudgetManager(CurrentUserInfo).GetBudgetAdjustListAll(filter));
                    case FlowType.Check:
                        return CrmJson(new BudgetManager(CurrentUserInfo).GetBudgetAdjustListCheck(filter));
                    case FlowType.Sign:
                        return CrmJson(new BudgetManager(CurrentUserInfo).GetBudgetAdjustListSign(filter));
                    default:
                        return CrmJson(new BudgetManager(CurrentUserInfo).GetBudgetAdjustListMine(filter));
                }
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 预算调整详情页
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetAdjustDetailsUI(string typeId)
        {
            // Rights are read for the BudgetAdjust record but with the budget operation and view
            // modules. The Edit and Delete rules that follow match the budget detail page,
            // including the admin override on Delete.
            RightManager rLogic = new RightManager(CurrentUserInfo);
            int operationRight;
            string creatorTypeId;
            rLogic.GetSingleRecordRight(CrmBizObjectType.BudgetAdjust, RightModuleOpType.BudgetOper, RightModuleViewType.BudgetView, typeId, out operationRight, out creatorTypeId);
            OperationRightType opRight = (OperationRightType)operationRight;

            ViewBag.isCheck = (opRight & OperationRightType.Audit) == OperationRightType.Audit;
            ViewBag.isSign = (opRight & OperationRightType.SignPerson) == OperationRightType.SignPerson;
            ViewBag.Edit = (opRight & OperationRightType.EditAll) == OperationRightType.EditAll || ((opRight & OperationRightType.EditSelf) == OperationRightType.EditSelf && creatorTypeId == CurrentUserInfo.TypeID);
            ViewBag.Delete = (opRight & OperationRightType.DelAll) == OperationRightType.DelAll || ((opRight & OperationRightType.DelSelf) == OperationRightType.DelSelf && creatorTypeId == CurrentUserInfo.TypeID) || CurrentUserInfo.IsAdmin;

            // Fills the adjustment participant lists before the view renders.
            GetBudgetAdjustRelationCheckSign(typeId);
            return View(new BudgetManager(CurrentUserInfo).GetBudgetAdjustDetail(typeId));
        }
        /// <summary>
        /// 删除预算调整(支持批量)
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult BudgetAdjustRemove(string typeId)
        {
            try
            {
                // typeId is passed to DelBudgetAdjust unchanged, and the answer is "OK" or
                // CrmJson(ex).
                new BudgetManager(CurrentUserInfo).DelBudgetAdjust(typeId);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 添加预算调整关联对象
        /// </summary>
        /// <param name="relation">审批人与签收人</param>
        /// <param name="typeId">预算调整Id</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult BudgetAdjustRelationObjectOperation(RelationInfo relation, string typeId)
        {
            try
            {
                // A null relation does nothing and answers "OK".
                if (relation != null)
                {
                    FlowCoEmployeeManager manager = new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust, CurrentUserInfo);
                    FlowSendMsgManager sendMsgManager = new FlowSendMsgManager(CurrentUserInfo);

                    BudgetManager logic = new BudgetManager(CurrentUserInfo);
                    // The adjustment is loaded before the relation change and used as the content
                    // of the messages.
                    BudgetInfo budget = logic.GetBudgetAdjustDetail(typeId);

                    List<string> types = new List<string>();
                    // Previous approvers and signers are captured before RelationObject, so that
                    // only newcomers are notified.
                    List<FlowCoEmployeeInfo> oldChecks = manager.GetList(typeId, FlowCoEmployeeType.Check);
                    List<FlowCoEmployeeInfo> oldSigneds = manager.GetList(typeId, FlowCoEmployeeType.Sign);

                    manager.RelationObject(relation, typeId);
                    CrmMsgSendResult sendResult = new CrmMsgSendResult();
                    if (!string.IsNullOrWhiteSpace(relation.Auditor))
                    {
                        string[] auditArr = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (auditArr.Length != 0)
                        {
                            // Keeps approver ids not present before. For example, previous
                            // approvers 1 and 2 with Auditor "1,4" leaves [4].
                            types = auditArr.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                        }
                        if (types.Count > 0)
                        {
                            sendMsgManager.AddBudgetAdjustSendChk(types, budget, ref sendResult);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(relation.Signed))
                    {
                        string[] signedArr = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (signedArr.Length != 0)
                        {
                            types = signedArr.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                        }
                        if (types.Count > 0)
                        {
                            sendMsgManager.AddBudgetAdjustSendSign(types, budget, ref sendResult);
                        }
                    }
                    // Any message error becomes a BusinessException and is returned as
                    // CrmJson(ex), after the relation change has been written.
                    if (!sendResult.IsOk)
                    {
                        throw new BusinessException(String.Join("\n", sendResult.Errors), null, -1);
                    }
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 补充预算调整审批明细
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult coBudgetAdjustDetails(string typeId)
        {
            try
            {
                // The adjustment id goes to the view through ViewBag, with the adjustment
                // associated-object lists.
                ViewBag.TypeID = typeId;
                BudgetAdjustPageSet();
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 预算调整审批发起页
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lastModifyDate"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetAdjustCheckOperation(int id, DateTime? lastModifyDate)
        {
            try
            {
                ViewBag.lastModifyDate = lastModifyDate;
                // Loads the single participant record by integer id from the BudgetAdjust
                // participants.
                return View(new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust, CurrentUserInfo).GetDetails(id));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 改变预算调整审批进度
        /// </summary>
        /// <param name="model"></param>
        /// <param name="checkActionType"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult BudgetAdjustCheckOperation(FlowCoEmployeeInfo model, CheckActionType checkActionType)
        {
            try
            {
                // Forces the saved record to be the current user's Check entry on an adjustment,
                // with the opinion mapped from the chosen action.
                model.Opinion = CheckActionTypeDBMap.ToDBString(checkActionType);
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Check;
                model.CoObjectType = CrmBizObjectType.BudgetAdjust;
                new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust, CurrentUserInfo).Save(model);
                // The adjustment approval message follows a successful Save only.
                new FlowSendMsgManager(CurrentUserInfo).BudgetAdjustCheckSend(model);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 预算调整签收发起页
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lastModifyDate"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetAdjustSignOperation(int id, DateTime? lastModifyDate)
        {
            try
            {
                ViewBag.lastModifyDate = lastModifyDate;
                // The participant record is loaded by id, and its CoObjectID locates the
                // adjustment, whose CheckState is passed to the sign view.
                FlowCoEmployeeInfo info = new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust, CurrentUserInfo).GetDetails(id);
                BudgetInfo budget = new BudgetManager(CurrentUserInfo).GetBudgetAdjustDetail(info.CoObjectID);
                ViewBag.CheckState = budget.CheckState;
                return View(info);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 改变预算调整签收进度
        /// </summary>
        /// <param name="model"></param>
        /// <param name="signActionType"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult BudgetAdjustSignOperation(FlowCoEmployeeInfo model, SignActionType signActionType)
        {
            try
            {
                // Forces the saved record to be the current user's Sign entry on an adjustment;
                // the message is sent only after Save succeeds.
                model.Opinion = SignActionTypeDBMap.ToDBString(signActionType);
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Sign;
                model.CoObjectType = CrmBizObjectType.BudgetAdjust;
                new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust, CurrentUserInfo).Save(model);
                new FlowSendMsgManager(CurrentUserInfo).BudgetAdjustSignSend(model);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 预算调整审批/签收人变更
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult BudgetAdjustRelationAddObject(string typeId, FlowCoEmployeeType flowType, RelationInfo relation, string comment, string flowSubType)
        {
            try
            {
                FlowCoEmployeeManager coEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust, CurrentUserInfo);

                List<FlowCoEmployeeInfo> oldChecks = coEmployeeManager.GetList(typeId, FlowCoEmployeeType.Check);
                List<FlowCoEmployeeInfo> oldSigneds = coEmployeeManager.GetList(typeId, FlowCoEmployeeType.Sign);
                EmployeeManager employeeManager = new EmployeeManager(CurrentUserInfo);

                string name = string.Empty;
                // The comment names approvers when Auditor is non-empty, otherwise signers, after
                // removing people who already held that role.
                List<string> types = (string.IsNullOrEmpty(relation.Auditor) ? relation.Signed : relation.Auditor).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!string.IsNullOrEmpty(relation.Auditor))
                {
                    foreach (var emp in oldChecks)
                    {
                        types.Remove(emp.EmployeeTypeID);
                    }
                }
                else if (!string.IsNullOrEmpty(relation.Signed))
                {
                    foreach (var emp in oldSigneds)
                    {
                        types.Remove(emp.EmployeeTypeID);
                    }
                }

                string[] typeArr = types.ToArray();
                if (typeArr.Length != 0)
                {
                    // Name joining as in BudgetRelationAddObject: more than three newcomers give
                    // the first three names followed by 等, fewer give the plain joined list.
                    List<EmployeeInfo> list = employeeManager.GetEmployees(typeArr);
                    if (list.Count > 3)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            name += list[i].Name + ",";
                        }
                        name = name.TrimEnd(',') + "等";
                    }
                    else
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            name += list[i].Name + ",";
                        }
                        name = name.TrimEnd(',');
                    }
                }

                // Stores the added participants, after the earlier lists were captured for the
                // comparisons below.
                coEmployeeManager.RelationAddObject(flowType, relation, typeId);

                // Same header rule as for budgets. The comment is stored under
                // CrmBizObjectType.BudgetAdjust with the URL-decoded user text appended.
                string notify = CurrentUserInfo.Name + (flowSubType == "101" ? "更换自己为" : "邀请") + name + (flowType == FlowCoEmployeeType.Check ? "审批" : "签收") + "：\n";
                CommentManager.Instance.Add(new CommentInfo
                {
                    CoObjectType = CrmBizObjectType.BudgetAdjust,
                    CoObjectTypeId = typeId,
                    Content = notify + Server.UrlDecode(comment),
                    CreatorTypeID = CurrentUserInfo.TypeID
                });

                //发送预算调整消息
                BudgetManager bLogic = new BudgetManager(CurrentUserInfo);
                // The adjustment detail, read after the relation change, is the content of the
                // messages.
                BudgetInfo budget = bLogic.GetBudgetAdjustDetail(typeId);
                FlowSendMsgManager sendMsgManager = new FlowSendMsgManager(CurrentUserInfo);
                List<string> members = new List<string>();
                CrmMsgSendResult sendResult = new CrmMsgSendResult();

                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                {
                    string[] auditArr = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (auditArr != null && auditArr.Length != 0)
                    {
                        // Newcomer approvers are found against oldChecks, then newcomer signers
                        // against oldSigneds. members is reassigned between the two rounds.
                        members = auditArr.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                    }
                    if (members.Count > 0)
                    {
                        sendMsgManager.AddBudgetAdjustSendChk(members, budget, ref sendResult);
                    }
                }

                if (!string.IsNullOrWhiteSpace(relation.Signed))
                {
                    string[] signArr = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (signArr != null && signArr.Length != 0)
                    {
                        members = signArr.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                    }
                    if (members.Count > 0)
                    {
                        sendMsgManager.AddBudgetAdjustSendSign(members, budget, ref sendResult);
                    }
                }

                // Any message error is thrown as a plain Exception and returned as CrmJson(ex);
                // the participants and the comment stay stored.
                if (!sendResult.IsOk)
                {
                    throw new Exception(String.Join("\n", sendResult.Errors));
                }

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion


        #region 预算执行
        /// <summary>
        /// 预算执行
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BudgetExecute(string typeId)
        {
            try
            {
                // The budget detail is the view model, and its execution data from
                // GetBudgetExecute goes into ViewBag.ExecuteDetail. Both reads use the same
                // typeId.
                BudgetManager manager = new BudgetManager(CurrentUserInfo);
                BudgetInfo budget = manager.GetBudgetDetail(typeId);
                ViewBag.ExecuteDetail = manager.GetBudgetExecute(typeId);
                return View(budget);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

    }
}
