/*
 * Serves the pages and AJAX endpoints for maintaining distribution schemes and for dispatching
 * service requests. The scheme actions build a ServiceRequestManager for the current user and pass
 * its results or a true flag through CrmJson, turning any exception into a CrmJson error payload.
 * The page actions instead redirect to the error page on failure. Dispatch runs in stages:
 * DistributionOperate moves pending requests into the untreated state and loads their attachments.
 * DistributionGenerate renders the request partial, and DistributionResult resolves the workflow
 * for the chosen service type before calling DistriBatch once per request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Web;
using ZalvoLio.PubBusiness.Configuration;
using Newtonsoft.Json;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    /// <summary>
    /// 企业互联-商圈插件Controller
    /// </summary>
    public partial class Plug_QYHInterunitCircleController : CrmBaseController
    {
        #region 配置分派方案

        #region 获取列表
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="filter">搜索条件</param>
        /// <returns>列表</returns>
        [HttpPost]
        public ActionResult GetDistributionSchemeList(DistributionSchemeFilter filter)
        {
            // Exceptions are not rethrown; the catch turns them into a JSON error result so the
            // calling script gets a response either way.
            try
            {
                // The manager is bound to the current user, so the list it returns is scoped by
                // that user's context.
                ServiceRequestManager serviceRequestManager = new ZalvoLio.Plugin.TaldaTro.ServiceRequestManager(this.CurrentUserInfo);

                // 获取列表
                ListAndTotalCount<DistributionSchemeInfo> model = serviceRequestManager.GetDistributionSchemeList(filter);

                // 返回
                return this.CrmJson(model);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="schemeId">分派方案ID</param>
        /// <returns>执行结果</returns>
        [HttpPost]
        public ActionResult RemoveDistributionScheme(int schemeId)
        {
            // Any failure in the delete, including an unknown id, comes back through CrmJson(ex)
            // rather than an HTTP error.
            try
            {
                ServiceRequestManager serviceRequestManager = new ZalvoLio.Plugin.TaldaTro.ServiceRequestManager(this.CurrentUserInfo);

                // 调用 删除
                serviceRequestManager.RemoveDistributionScheme(schemeId);

                // 返回操作结果
                return this.CrmJson(true);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="scheme">分派方案</param>
        /// <param name="schemeEmployeeJson">分派方案成员Json</param>
        /// <param name="schemeConditionJson">分派方案条件Json</param>
        /// <returns>执行结果</returns>
        [HttpPost]
        public ActionResult SaveDistributionScheme(DistributionSchemeInfo scheme, string schemeEmployeeJson = "", string schemeConditionJson = "")
        {
            try
            {
                // One serializer instance is reused for both the member list and the condition
                // list.
                JsonSerializer serializer = new JsonSerializer();

                // 反序列化分派方案成员
                if (!string.IsNullOrWhiteSpace(schemeEmployeeJson))
                {
                    // The member JSON is parsed only when it is non-blank; otherwise
                    // DistributionSchemeEmployeeList keeps whatever model binding put there.
                    JsonTextReader employeeReader = new JsonTextReader(new System.IO.StringReader(schemeEmployeeJson));
                    scheme.DistributionSchemeEmployeeList = serializer.Deserialize<List<DistributionSchemeEmployeeInfo>>(employeeReader);
                }

                //  反序列化分派方案条件
                if (!string.IsNullOrWhiteSpace(schemeConditionJson))
                {
                    // Same rule for conditions: a blank or whitespace string leaves
                    // DistributionSchemeConditionList untouched.
                    JsonTextReader conditionReader = new JsonTextReader(new System.IO.StringReader(schemeConditionJson));
                    scheme.DistributionSchemeConditionList = serializer.Deserialize<List<DistributionSchemeConditionInfo>>(conditionReader);
                }

                // The manager is created only after both lists parse, so malformed JSON fails
                // before anything is saved.
                ServiceRequestManager serviceRequestManager = new ZalvoLio.Plugin.TaldaTro.ServiceRequestManager(this.CurrentUserInfo);

                // 保存
                if (scheme.Id.HasValue && scheme.Id.Value != 0)
                {
                    // On update only the editor type is stamped, and the creator type is left as
                    // submitted.
                    scheme.EditorTypeId = this.CurrentUserInfo.TypeID;
                    serviceRequestManager.ModifyDistributionScheme(scheme);
                }
                else
                {
                    // On insert the creator type comes from the current user instead.
                    scheme.CreatorTypeId = this.CurrentUserInfo.TypeID;
                    serviceRequestManager.AddDistributionScheme(scheme);
                }

                // 返回操作结果
                return this.CrmJson(true);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion

        #region 配置分派方案
        /// <summary>
        /// 配置分派方案
        /// </summary>
        /// <param name="schemeId">分派方案ID</param>
        /// <returns>视图</returns>
        public ActionResult DistributionSchemeOperate(int? schemeId)
        {
            try
            {
                // 非企业管理，不能查看
                if (!this.CurrentUserInfo.IsAdmin)
                {
                    // Non-admins get an exception whose message is the resource text; the catch
                    // below shows it on the error page.
                    throw new Exception(UILang.Base.NOTGOADMINPAGE);
                }

                // An empty model is the default, so a null or zero schemeId opens the page for
                // creating a new scheme.
                DistributionSchemeInfo model = new DistributionSchemeInfo();

                if (schemeId.HasValue && schemeId.Value != 0)
                {
                    // A positive id replaces the empty model with the stored scheme for editing.
                    model = new ZalvoLio.Plugin.TaldaTro.ServiceRequestManager(this.CurrentUserInfo).GetDistributionSchemeInfo(schemeId.Value);
                }

                return View(model);
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #endregion

        #region 服务请求分派

        #region 服务请求分派页面
        /// <summary>
        /// 服务分派页面
        /// </summary>
        /// <param name="serviceRequestIds">申请ids</param>
        /// <returns>服务分派页面</returns>
        public ActionResult DistributionOperate(string serviceRequestIds)
        {
            try
            {
                var user = this.CurrentUserInfo;
                // One AnnexManager is shared across every request in the loop below.
                AnnexManager annexManager = new AnnexManager(user);
                ServiceRequestManager manager = new ServiceRequestManager(user);
                // serviceRequestIds is a comma-separated id string; the same string is checked for
                // a comma further down to tell single from multiple.
                IEnumerable<ServiceRequestInfo> serviceRequests = manager.GetServiceRequestListByIds(serviceRequestIds);
                ServiceRequestConfigInfo config = SystemConfigManager.Create<ServiceRequestConfigInfo>(true);
                // The flag is copied from system config so the view knows whether product and
                // customer can be edited during dispatch.
                ViewBag.AllowUpdateProduct = config.ServiceRequestIsUpdateProduct;//  该参数标识，是否允许分派服务请求时，再次修改 产品+客户 
                // A null or empty result skips the status change and attachment loading.
                if (serviceRequests != null && serviceRequests.Count() > 0)
                {
                    //状态改为待分配
                    foreach (var serviceRequest in serviceRequests)
                    {
                        // Only requests still in 待提交 are moved on. The stored status is changed
                        // first, then the in-memory copy, so AddProgress and the view see
                        // Untreated.
                        if (serviceRequest.Status == ServiceRequestStatusType.待提交)
                        {
                            manager.ModifyServiceRequestDistribution(serviceRequest.Id.ToString(), ServiceRequestStatusType.Untreated, string.Empty, this.CurrentUserInfo.TypeID, "", "");
                            serviceRequest.Status = ServiceRequestStatusType.Untreated;
                            //进度
                            AddProgress(serviceRequest);
                        }
                        //附件
                        serviceRequest.AnnexList = annexManager.GetList(new AnnexFilter { CobjectTypeID = serviceRequest.Id.ToString(), CobjectType = CrmBizObjectType.ServiceRequest });
                    }
                }
                // "0" marks the multi-request case, and the blank ServiceRequestInfo gives the
                // view a non-null object either way.
                ViewBag.ServiceRequestId = "0";//是否单个(大于零为当前服务请求申请，小于等于零为多个)
                ViewBag.ServiceRequest = new ServiceRequestInfo();
                // With no comma the string is a single id. For example, "15" sets ServiceRequestId
                // to "15" and loads that request, while "15,16" leaves "0". A non-numeric single
                // id makes Convert.ToInt32 throw, which ends on the error page.
                if (!serviceRequestIds.Contains(","))
                {
                    ViewBag.ServiceRequestId = serviceRequestIds;
                    ServiceRequestInfo serviceRequestModel = manager.GetServiceRequestInfo(Convert.ToInt32(serviceRequestIds), "");
                    if (serviceRequestModel != null)
                        ViewBag.ServiceRequest = serviceRequestModel;
                }

                // The full list is passed as well, so the view has every selected request in both
                // the single and the multiple case.
                ViewBag.MainServiceRequest = serviceRequests.ToList();

                return View();
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 分派生成
        /// <summary>
        /// 分派生成
        /// </summary>
        /// <param name="serviceRequestIds">主服务ids</param>
        /// <returns>分派生成</returns>
        [HttpPost]
        public ActionResult DistributionGenerate(string serviceRequestIds)
        {
            try
            {
                // The same config flag as the dispatch page is read again, because this partial is
                // rendered separately.
                ServiceRequestConfigInfo config = SystemConfigManager.Create<ServiceRequestConfigInfo>(true);
                ViewBag.AllowRemoveRequest = true;//是否可以删除(多个不能)
                ViewBag.AllowUpdateProduct = config.ServiceRequestIsUpdateProduct;//  该参数标识，是否允许分派服务请求时，再次修改 产品+客户 


                ServiceRequestManager manager = new ServiceRequestManager(this.CurrentUserInfo);
                IEnumerable<ServiceRequestInfo> serviceRequests = manager.GetServiceRequestListByIds(serviceRequestIds);

                //附件
                if (serviceRequests != null && serviceRequests.Count() > 0)
                {
                    foreach (var serviceRequest in serviceRequests)
                    {
                        // A new AnnexManager is built per request here, unlike the shared one in
                        // DistributionOperate.
                        AnnexManager annexManager = new AnnexManager(this.CurrentUserInfo);
                        serviceRequest.AnnexList = annexManager.GetList(new AnnexFilter { CobjectTypeID = serviceRequest.Id.ToString(), CobjectType = CrmBizObjectType.ServiceRequest });
                    }
                }

                // Returned as a partial view, so it is meant to be loaded into the dispatch page
                // rather than shown alone.
                return PartialView(serviceRequests);
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 分派结果
        /// <summary>
        /// 分派结果
        /// </summary>
        /// <param name="serviceRequestIds">服务项ids</param>
        /// <param name="serviceDepartment">整服务门店ids</param>
        /// <param name="serviceExcutor">负责人ids</param>
        /// <param name="serviceStyleTypeId">服务类型</param>
        /// <param name="serviceDepartmentName">整服务名称</param>
        /// <param name="serviceExcutorName">负责人</param>
        /// <returns>成功或异常提示</returns>
        public ActionResult DistributionResult(string serviceRequestIds, string serviceDepartment, string serviceExcutor, string serviceStyleTypeId, string serviceDepartmentName, string serviceExcutorName)
        {
            try
            {
                // A blank id string stops the action before any template or workflow lookup,
                // showing this message on the error page.
                if (string.IsNullOrWhiteSpace(serviceRequestIds))
                {
                    throw new Exception("请先选择需要派单的服务请求。");
                }

                //工作流
                ServiceManager serviceManager = new ServiceManager(this.CurrentUserInfo);
                int templateID;
                CRMSystemTemplateInfo templateModel;
                CRMSystemTemplateManager templateManager = new CRMSystemTemplateManager(this.CurrentUserInfo);

                // The service style type picks the template, and the template decides whether a
                // workflow applies.
                templateID = serviceManager.GetServiceTemplateID(serviceStyleTypeId);
                templateModel = templateManager.GetTemplate(templateID);

                // These zeros mean "no workflow" and are what DistriBatch receives when the
                // template has no enabled flow.
                int oldFormId = 0;
                int workFlowArchId = 0;
                int workFlowId = 0;
                string oldFormName = "";
                int flowVersionId = 0;
                // The workflow is used only when the template exists, has flow enabled and has a
                // positive FlowID. Only flowVersionId and workFlowId are forwarded to DistriBatch;
                // the form id, form name and arch id are fetched but not used here.
                if (templateModel != null && templateModel.EnabledFlow && templateModel.FlowID > 0)
                {
                    flowVersionId = templateModel.FlowID;
                    WorkFlowManager workFlowManager = new WorkFlowManager(this.CurrentUserInfo);
                    //获取工作流当前第一步：表单ID，工作流当前步骤
                    workFlowManager.GetFormIdByCurFlow(string.Empty, templateModel.FlowID, out oldFormId, out workFlowId, out oldFormName, out workFlowArchId);
                }

                // The names arrive HTML-encoded and are decoded before being stored, for example
                // "A&amp;B" becomes "A&B".
                serviceDepartmentName = HttpUtility.HtmlDecode(serviceDepartmentName);
                serviceExcutorName = HttpUtility.HtmlDecode(serviceExcutorName);
                //分派
                List<DistributionResultInfo> DistributionResultList = new List<DistributionResultInfo>();

                ServiceRequestManager serviceRequestManager = new ZalvoLio.Plugin.TaldaTro.ServiceRequestManager(this.CurrentUserInfo);

                // Each piece goes through Convert.ToInt32. A non-numeric piece throws, which stops
                // the remaining ids and redirects to the error page after earlier ones may already
                // have been dispatched.
                string[] serviceRequestArray = serviceRequestIds.Split(',');
                foreach (var serviceRequestId in serviceRequestArray)
                {
                    ServiceRequestInfo serviceRequestInfo = serviceRequestManager.GetServiceRequestInfo(Convert.ToInt32(serviceRequestId), "");
                    if (serviceRequestInfo == null)
                    {
                        // Ids with no matching request are skipped silently and add nothing to the
                        // results.
                        continue;
                    }
                    // The submitted department name fills the field only when it is blank, so an
                    // existing name is kept.
                    if (string.IsNullOrWhiteSpace(serviceRequestInfo.DepartmentName))
                    {
                        serviceRequestInfo.DepartmentName = serviceDepartmentName;
                    }
                    // The executor name follows the same rule: it is filled only when empty.
                    if (string.IsNullOrWhiteSpace(serviceRequestInfo.ExcutorName))
                    {
                        serviceRequestInfo.ExcutorName = serviceExcutorName;
                    }

                    // Requests already in Dispatching are skipped, so submitting the same id twice
                    // does not dispatch it again.
                    if (serviceRequestInfo.Status != ServiceRequestStatusType.Dispatching)
                    {
                        // The last argument is true whenever more than one id was submitted. For
                        // example, "3,4" gives true even if id 4 is skipped later, because it
                        // counts the split pieces, not the processed requests.
                        DistributionResultInfo distributionResultInfo = DistriBatch(serviceDepartment, serviceExcutor, serviceStyleTypeId, serviceRequestInfo, flowVersionId, workFlowId, 
                            serviceRequestArray.Length > 1);

                        DistributionResultList.Add(distributionResultInfo);
                    }
                }

                // The view lists only requests that reached DistriBatch, so skipped or missing ids
                // do not appear.
                return View(DistributionResultList);
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #endregion
    }
}
