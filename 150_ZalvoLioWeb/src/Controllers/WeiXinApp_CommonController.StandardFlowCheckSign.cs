/*
 * Builds the WeChat pages for standard and work flows: starting a countersign, assigning checkers
 * or countersigners (add and edit), and entering an audit opinion at a workflow node. Every action
 * follows the same order. It returns early when UserExists fails, stores the form type with
 * SetStandardFlowInfo, fills the ViewBag, builds an optional model and renders a fixed Razor view.
 * The two private helpers run one shared co-employee query and split its result by
 * FlowCoEmployeeType, so the check pages and the sign pages read the same source. Any exception
 * becomes a redirect to the error page.
 */
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 描述：微信前端的公共类
    /// </summary>
    public partial class WeiXinApp_CommonController : CRMWeiXinBaseController
    {
        /// <summary>
        /// 微信端在工作臵入口：标准流程-发起会签
        /// </summary>
        /// <param name="obj">表单标识</param>
        /// <param name="flowId">流程模板ID</param>
        /// <param name="lastModifyDate"></param>
        /// <returns></returns>
        [System.Web.Mvc.HttpGet]
        public ActionResult CrmObjectStandardFlowSign(CrmBizObjectType obj, int flowId, System.DateTime? lastModifyDate)
        {
            try
            {
                // The user check comes first, so no flow data is loaded when it fails. In that
                // case the action returns null, which ASP.NET MVC sends as an empty response
                // instead of a view.
                if (!UserExists())
                {
                    return null;
                }

                //存储当前的”表单类型“和"流程ID"
                SetStandardFlowInfo(obj);
                // lastModifyDate is nullable and is passed to the view unchanged, so the view must
                // cope with a missing value.
                this.ViewBag.lastModifyDate = lastModifyDate;
                var flowCoEmployee = new FlowCoEmployeeManager(obj, CurrentUserInfo);
                // GetDetails loads data for flowId under the form type given to the manager, and
                // its result is the view model as it stands.
                var model = flowCoEmployee.GetDetails(flowId);
                return View("~/Views/WeiXinApp_Common/WeiXinStandardFlowSign.cshtml", model);
            }
            catch (System.Exception ex)
            {
                // Exceptions from any step above, including those thrown inside the managers,
                // become a redirect that carries only the message text, so no partial view is
                // returned.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 微信端在工作臵入口：标准流程-自由流指派审核人
        /// </summary>
        /// <param name="obj">表单标识</param>
        /// <param name="typeId">审批对象ID</param>
        /// <returns></returns>
        [System.Web.Mvc.HttpGet]
        public ActionResult CrmObjectStandardFlowCheckAdd(CrmBizObjectType obj, string typeId, bool isSelfPage)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                SetStandardFlowInfo(obj);
                // Unlike the countersign start page, this page gets the object ID, the current
                // user's TypeID and the isSelfPage flag, all through the ViewBag.
                this.ViewBag.TypeID = typeId;
                this.ViewBag.CurrentUserTypeID = CurrentUserInfo.TypeID;
                this.ViewBag.IsSelfPage = isSelfPage;

                // The model is the list of employee TypeIDs already assigned as checkers for
                // typeId.
                var model = GetObjCheckUserModel(obj, typeId);
                return View("~/Views/WeiXinApp_Common/WeiXinStandardFlowCheckAdd.cshtml", model);
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
         
        /// <summary>
        /// 微信端在工作臵入口：标准流程-自由流指派审核人
        /// </summary>
        /// <param name="obj">表单标识</param>
        /// <param name="typeId">审批对象ID</param>
        /// <returns></returns>
        [System.Web.Mvc.HttpGet]
        public ActionResult CrmObjectStandardFlowCheckEdit(CrmBizObjectType obj, string typeId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                //存储当前的”表单类型“和"流程ID"
                SetStandardFlowInfo(obj);
                // This action differs from the Add variant only in having no isSelfPage flag and
                // in the view it renders. The model comes from the same helper.
                this.ViewBag.TypeID = typeId;
                this.ViewBag.CurrentUserTypeID = CurrentUserInfo.TypeID;

                var model = GetObjCheckUserModel(obj, typeId);
                return View("~/Views/WeiXinApp_Common/WeiXinStandardFlowCheckEdit.cshtml", model);
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取表单的"指派审核人"
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        private System.Collections.Generic.List<string> GetObjCheckUserModel(CrmBizObjectType obj, string typeId)
        {
            // checkId and signId only satisfy the out parameters of
            // GetCoCheckAndSignInfoForEmployee; their values are never read here.
            int checkId = 0;
            int signId = 0;
            var coEmployee = new FlowCoEmployeeManager(obj, CurrentUserInfo);
            // A single call returns both checker and countersigner entries for the object as seen
            // by the current user. The loop below keeps only the Check entries.
            var rs = coEmployee.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);

            System.Collections.Generic.List<string> objCheckUserModel = new System.Collections.Generic.List<string>();
            foreach (var checkUser in rs)
            { 
                 // Entries of any other type are skipped, and an empty rs gives an empty list. For
                 // example, entries (Check, A), (Sign, B), (Check, C) give [A, C], in the order of
                 // rs.
                 if (checkUser.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    objCheckUserModel.Add(checkUser.EmployeeTypeID);
                }
            }
            return objCheckUserModel;

        }

        /// <summary>
        /// 微信端在工作臵入口：标准流程-自由流指派会签人
        /// </summary>
        /// <param name="obj">表单标识</param>
        /// <param name="typeId">审批对象ID</param>
        /// <returns></returns>
        [System.Web.Mvc.HttpGet]
        public ActionResult CrmObjectStandardFlowSignAdd(CrmBizObjectType obj, string typeId, bool isSelfPage)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                SetStandardFlowInfo(obj);
                this.ViewBag.TypeID = typeId;
                this.ViewBag.CurrentUserTypeID = CurrentUserInfo.TypeID;
                this.ViewBag.IsSelfPage = isSelfPage;

                // The model is the list of employee TypeIDs already assigned as countersigners for
                // typeId.
                var model = GetObjSignUserModel(obj, typeId);
                return View("~/Views/WeiXinApp_Common/WeiXinStandardFlowSignAdd.cshtml", model);
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 微信端在工作臵入口：工作流-自由流指派会签人
        /// </summary>
        /// <param name="obj">表单标识</param>
        /// <param name="typeId">审批对象ID</param>
        /// <returns></returns>
        [System.Web.Mvc.HttpGet]
        public ActionResult CrmObjectStandardFlowSignEdit(CrmBizObjectType obj, string typeId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                SetStandardFlowInfo(obj);
                // isSelfPage is not a parameter of this action, so its view gets no IsSelfPage
                // entry.
                this.ViewBag.TypeID = typeId;
                this.ViewBag.CurrentUserTypeID = CurrentUserInfo.TypeID;

                var model = GetObjSignUserModel(obj, typeId);
                return View("~/Views/WeiXinApp_Common/WeiXinStandardFlowSignEdit.cshtml", model);
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 获取表单的指派会签人
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        private System.Collections.Generic.List<string> GetObjSignUserModel(CrmBizObjectType obj, string typeId)
        {
            int checkId = 0;
            int signId = 0;
            var coEmployee = new FlowCoEmployeeManager(obj, CurrentUserInfo);
            // This is the same query as in GetObjCheckUserModel. Only the filter below differs, so
            // the check lists and the sign lists always come from one result split by type.
            var rs = coEmployee.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);

            System.Collections.Generic.List<string> objSignUserModel = new System.Collections.Generic.List<string>();
            foreach (var checkUser in rs)
            {
                // With the entries (Check, A), (Sign, B), (Check, C), this filter keeps only [B].
                if (checkUser.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    objSignUserModel.Add(checkUser.EmployeeTypeID);
                }
            }
            return objSignUserModel;

        }

        /// <summary>
        /// 微信端在工作臵入口：工作流-显示审核意见
        /// </summary>
        /// <param name="obj">表单标识</param>
        /// <param name="AuditAction">操作动作类型代码</param>
        /// <param name="nodeId">节点</param>
        /// <param name="typeId">审批对象ID</param>
        /// <param name="flowId"></param>
        /// <param name="WFSignId"></param>
        /// <param name="coObjectTypeId"></param>
        /// <returns></returns>
        [System.Web.Mvc.HttpGet]
        public ActionResult CrmObjectWorkFlowCheck(CrmBizObjectType obj, int AuditAction, int nodeId, string typeId, int flowId, int WFSignId, string coObjectTypeId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                SetStandardFlowInfo(obj);
                // A new WorkFlowManageDAL is created for each request. It is asked whether the
                // current executor is the last one on nodeId for this object, and the answer only
                // goes into the ViewBag.
                bool isLastExecutor = (new ZalvoLio.Business.Flow.WorkFlowManageDAL()).IsLastExecutorOfNode(nodeId, typeId);  //判断当前执行者是否"最后"一个执行者

                this.ViewBag.IsLastExecutor = isLastExecutor;   //判断当前执行者是否"最后"一个执行者
                this.ViewBag.Action = AuditAction;              //操作动作
                this.ViewBag.NodeID = nodeId;                   //当前流程节点
                this.ViewBag.TypeID = typeId;                   //审批对象的ID
                // TypeID and WFTypeID hold the same typeId value, so a view reading either key
                // sees the same object ID.
                this.ViewBag.WFTypeID = typeId;                 //审批对象的ID
                this.ViewBag.FlowID = flowId;                   //工作流模板ID
                this.ViewBag.WFSignId = WFSignId;               //审批步骤ID
                // coObjectTypeId comes from the request as a separate parameter. It is stored as
                // given and is not checked against typeId here.
                this.ViewBag.CoObjectTypeId = coObjectTypeId;   //会签/指派对象ID值同TypeID或WFTypeID，用于判断当前是否在流程中

                // No model is passed, so the view gets its data only through the ViewBag entries
                // set above. A key renamed here must also be renamed in the view.
                return View("~/Views/WeiXinApp_Common/WeiXinWorkFlowCheck.cshtml");
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

         
    }

}
