/*
 * Handles the service request actions of the interunit circle plugin: creating and editing
 * requests, showing detail, comment and evaluation pages, saving processing steps, changing
 * status, rating, deleting and changing a request's product. Every action builds a
 * ServiceRequestManager for the current user and reads or writes through it. Attachment lists
 * posted as strings go to QYHInterunitCircleHelper.UploadAnnex under either the request or the
 * step id. After a status change the request is passed to this class's AddProgress. JSON actions
 * answer CrmJson(true) or CrmJson(ex), and page actions send any exception message to the error
 * page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using CrmBaseController = ZalvoLio.Web.CrmBaseController;
using CrmHandleErrorAttribute = ZalvoLio.Common.Web.CrmHandleErrorAttribute;
using CrmJsonResult = ZalvoLio.Common.Web.CrmJsonResult;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Web;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.Common.Web;
using CommentQueryFilter = ZalvoLio.Comment.CommentQueryFilter;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    public partial class Plug_QYHInterunitCircleController : CrmBaseController
    {
        #region 保存服务请求处理流程
        /// <summary>
        /// 保存服务请求处理流程
        /// </summary>
        [HttpPost]
        public ActionResult SaveServiceRequestProgress(ServiceRequestProgressInfo progress, bool IsCompleted, string addAnnexLst, string deletedAnnexLst)
        {
            // Any exception, including one from the attachment or message steps after the progress
            // row is already written, becomes a JSON error; nothing here reverses the steps that
            // already ran.
            try
            {
                ServiceRequestManager manager = new ServiceRequestManager(this.CurrentUserInfo);
                // Every step saved through this action is marked as coming from service execution
                // (ServiceProcess), whatever the posted value says.
                progress.SourceType = ServiceRequestProgressSourceType.ServiceProcess;
                // The returned id is kept because the step's attachments are filed under the
                // progress record (ServiceRequestProgress), not under the request itself.
                int progressId = manager.AddServiceRequestProgress(progress);
                // Completing a step only moves the request back to Dispatching (已派工); closing it happens
                // when the customer's rating is saved.
                if (IsCompleted)
                {
                    manager.ModifyServiceRequestDistribution(progress.ServiceRequestId.ToString(), ServiceRequestStatusType.Dispatching);
                    // The request is loaded only after the status write, so AddProgress works from
                    // the stored record rather than from the posted step.
                    ServiceRequestInfo serviceRequestInfo = manager.GetServiceRequestInfo(progress.ServiceRequestId, "");
                    this.AddProgress(serviceRequestInfo);
                }
                QYHInterunitCircleHelper.UploadAnnex(progressId.ToString(), CrmBizObjectType.ServiceRequestProgress, addAnnexLst, deletedAnnexLst, this.CurrentUserInfo);
                // The notification runs whether or not the step completed the request.
                QYHInterunitCircleHelper.SendServiceRequestProgressMeesage(progress.ServiceRequestId, this.CurrentUserInfo, false);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion 保存服务请求处理流程

        #region 查看或编辑服务请求
        /// <summary>
        /// 查看或编辑服务请求
        /// </summary>
        public ActionResult ServiceRequestOperate(CrmBizObjectType? mainCobjectType, string mainObjectId, int serviceRequestId = 0, string interunitTypeID = "")
        {
            try
            {
                // The parent object type and id are handed to the view unchanged;
                // SaveServiceRequest accepts the same pair and links the request to that parent.
                this.ViewBag.mainCobjectType = mainCobjectType;
                this.ViewBag.mainObjectId = mainObjectId;
                LoginUserInfo identity = this.CurrentUserInfo;
                ServiceRequestInfo model = new ServiceRequestInfo();
                //编辑服务请求
                if (serviceRequestId > 0)
                {
                    ServiceRequestManager mgr = new ServiceRequestManager(identity);
                    model = mgr.GetServiceRequestInfo(serviceRequestId, "");
                    // An InterunitProductId of 0 means no product record is linked, so the
                    // free-text ExtendProductName is shown as the product name.
                    if (model.InterunitProductId == 0)
                    {
                        model.ProductName = model.ExtendProductName;
                    }
                }
                //新增服务请求
                else
                {
                    EmployeeManager employeeManager = new EmployeeManager(identity);
                    EmployeeInfo eInfo = employeeManager.GetEmployeeInfoByTypeId(identity.TypeID);//获取当前登录人的信息
                    // A property-company employee always gets the form filled from that company's
                    // community and first contact, and any interunitTypeID in the URL is ignored;
                    // other users get it filled only when an interunit id is given, otherwise the
                    // form stays empty.
                    if (eInfo.EmployeeObjectStyle == EmployeeObjectStyle.Cominterunit)//如果当前员工为物业公司员工
                    {
                        CommunityManager communityMgr = new CommunityManager(identity);
                        CommunityCoLinkMan communityInfo = communityMgr.GetCrmLinkManAndInterunitByTypeID(eInfo.EmployeeObjectStyleTypeID);//获取物业公司的关联小区和第一联系人的信息
                        model.InterunitTypeId = communityInfo.InterunitTypeID;
                        model.InterunitName = communityInfo.InterunitName;
                        model.LinkManTypeId = communityInfo.LinkManTypeID;
                        model.LinkManName = communityInfo.LinkManName;
                        model.LinkManMobie = communityInfo.LinkManMobilePhone;
                    }
                    else if (!string.IsNullOrWhiteSpace(interunitTypeID))
                    {
                        InterunitManager interunitMgr = new InterunitManager(this.CurrentUserInfo);
                        // Only this branch also fills InterunitAddress; the community branch
                        // leaves it unset.
                        InterunitInfo interunitInfo = interunitMgr.GetInterunitInfo(interunitTypeID, true);
                        model.InterunitTypeId = interunitInfo.TypeID;
                        model.InterunitName = interunitInfo.Name;
                        model.LinkManTypeId = interunitInfo.LinkManTypeId;
                        model.LinkManName = interunitInfo.LinkMan;
                        model.LinkManMobie = interunitInfo.MobilePhone;
                        model.InterunitAddress = interunitInfo.FullAddress;
                    }
                }

                AnnexManager annexMgr = new AnnexManager(identity);
                // For a new request serviceRequestId is 0, so the lookup runs with object id "0".
                this.ViewBag.AnnexList = annexMgr.GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.ServiceRequest, CobjectTypeID = serviceRequestId.ToString() });

                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 查看或编辑服务请求

        /// <summary>
        /// 服务请求详情
        /// </summary>
        [HttpGet]
        public ActionResult coServiceRequestDetail(int serviceRequestId)
        {
            try
            {
                ViewBag.ServiceRequestId = serviceRequestId;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #region 获取某项处理的评论
        /// <summary>
        /// 获取某项处理的评论
        /// </summary>
        [HttpPost]
        public ActionResult ServiceRequestProgressCommentList(int progressId)
        {
            try
            {
                CommentManager commentManager = CommentManager.Instance;
                // WFNodeId 0 limits the list to comments made outside any workflow node.
                CommentQueryFilter filter = new CommentQueryFilter() { ObjectType = CrmBizObjectType.ServiceRequestProgress, ObjectTypeID = progressId.ToString(), WFNodeId = 0 };
                filter.PageIndex = 1;
                // One page of up to 100000 rows, in practice every comment of the step in a single
                // query.
                filter.PageSize = 100000;
                List<CommentInfo> list = commentManager.GetList(filter).List;
                // Each comment is changed in place: emotion codes become image markup first, then
                // line breaks become BR tags, so the view gets ready-made HTML.
                list.ForEach(item => { item.Content = EmotionResource.Txt2EmotionImg(item.Content).LineToBR(); });
                return View(list);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 获取某项处理的评论

        #region 服务请求详情页
        /// <summary>
        /// 服务请求详情页
        /// </summary>
        public ActionResult ServiceRequestDetail(int serviceRequestId)
        {
            try
            {
                // The service request settings go to the view beside the model.
                ViewBag.ServiceRequestConfig = SystemConfigManager.Create<ServiceRequestConfigInfo>(true);
                LoginUserInfo identity = this.CurrentUserInfo;

                ServiceRequestManager mgr = new ServiceRequestManager(identity);
                AnnexManager annexMgr = new AnnexManager(identity);

                ServiceRequestInfo model = mgr.GetServiceRequestInfo(serviceRequestId, "");
                // Here the fallback checks for an empty ProductName, unlike ServiceRequestOperate,
                // which checks for a zero InterunitProductId.
                if (string.IsNullOrWhiteSpace(model.ProductName))
                {
                    model.ProductName = model.ExtendProductName;
                }
                model.AnnexList = annexMgr.GetList(new AnnexFilter() { CobjectTypeID = serviceRequestId.ToString(), CobjectType = CrmBizObjectType.ServiceRequest });
                // Attachments are fetched once per step, so a request with 5 steps makes 5 extra
                // annex queries on top of the one for the request.
                IEnumerable<ServiceRequestProgressInfo> progressList = mgr.GetServiceRequestProgressList(serviceRequestId);
                foreach (var item in progressList)
                {
                    item.AnnexList = annexMgr.GetList(new AnnexFilter() { CobjectTypeID = item.Id.ToString(), CobjectType = CrmBizObjectType.ServiceRequestProgress });
                }
                ViewBag.ProgressList = progressList;
                ViewBag.CurrentUser = this.CurrentUserInfo.TypeID;
                // The current user's rights come from the user's TypeID with the User object type;
                // when none are stored, a default ServiceRequestRightInfo is used so the view can
                // still read its properties.
                ServiceRequestRightInfo serviceRequestRight = mgr.GetServiceRequestRightInfo(this.CurrentUserInfo.TypeID, InterunitCircleRightObjectType.User);
                if (serviceRequestRight == null)
                {
                    serviceRequestRight = new ServiceRequestRightInfo();
                }
                ViewBag.ServiceRequestRight = serviceRequestRight;

                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 服务请求详情页

        #region 服务请求评价
        /// <summary>
        /// 服务请求评价
        /// </summary>
        public ActionResult ServiceRequestEvaluateOperate(int serviceRequestId)
        {
            try
            {
                ViewBag.ServiceRequestId = serviceRequestId;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存服务请求评价
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SaveServiceRequestEvaluate(int serviceRequestId, int evaluate, string remark = "")
        {
            try
            {
                ServiceRequestManager manager = new ServiceRequestManager(this.CurrentUserInfo);
                // The loaded model is not checked for null here, unlike in UpdateInterunitProduct.
                ServiceRequestInfo model = manager.GetServiceRequestInfo(serviceRequestId, "");
                model.EvaluateDate = DateTime.Now;
                model.ServiceQualityId = evaluate;
                // The remark arrives URL-encoded and is decoded once, so "a%20b" is saved as "a
                // b".
                model.EvaluateRemark = HttpUtility.UrlDecode(remark);
                manager.ModifyServiceRequestEvaluate(model);
                // The status is also set on the loaded model so that AddProgress and the message
                // record AlreadyEvaluated (已评价) instead of the old status.
                model.Status = ServiceRequestStatusType.AlreadyEvaluated;
                // The status is written to storage after the rating fields, so the rating is
                // already stored when the request shows as AlreadyEvaluated.
                manager.ModifyServiceRequestDistribution(serviceRequestId.ToString(), ServiceRequestStatusType.AlreadyEvaluated);
                this.AddProgress(model);
                QYHInterunitCircleHelper.SendServiceRequestMessage(model, this.CurrentUserInfo);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion 服务请求评价


        /// <summary>
        /// 修改服务请求状态
        /// </summary>
        [HttpPost]
        public ActionResult ModifyServiceRequestStatus(int serviceRequestId, ServiceRequestStatusType status)
        {
            try
            {
                ServiceRequestManager manager = new ServiceRequestManager(this.CurrentUserInfo);
                // Any posted status is accepted and written without checking the current one.
                manager.ModifyServiceRequestDistribution(serviceRequestId.ToString(), status);
                // AddProgress gets a bare model holding only Id and Status, not the full request
                // loaded by the other callers.
                this.AddProgress(new ServiceRequestInfo() { Id = serviceRequestId, Status = status });
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 删除服务请求
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult RemoveServiceRequest(int serviceRequestId)
        {
            try
            {
                ServiceRequestManager mgr = new ServiceRequestManager(this.CurrentUserInfo);
                // Deletion is delegated to the manager as a whole; this action only reports
                // success or the exception.
                mgr.RemoveServiceRequest(serviceRequestId);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        #region 服务请求评价详情
        /// <summary>
        /// 服务请求评价详情
        /// </summary>
        public ActionResult ServiceRequestEvaluateDetail(int serviceRequestId)
        {
            try
            {
                ServiceRequestManager manager = new ServiceRequestManager(this.CurrentUserInfo);
                // The evaluation view gets the model from GetServiceRequestEvaluateDetail, not
                // from GetServiceRequestInfo.
                ServiceRequestInfo model = manager.GetServiceRequestEvaluateDetail(serviceRequestId);
                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion 服务请求评价详情

        #region 保存服务请求
        /// <summary>
        /// 保存服务请求
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SaveServiceRequest(ServiceRequestInfo model, string addAnnexLst, string deletedAnnexLst, CrmBizObjectType? mainCobjectType, string mainObjectId)
        {
            // Every product record created on save has a count of 1.
            int productCount = 1;
            try
            {
                // The form sends the key as MID; copying it into Id decides below between insert
                // (0) and update.
                model.Id = model.MID;
                LoginUserInfo identity = this.CurrentUserInfo;
                ServiceRequestManager manager = new ServiceRequestManager(identity);
                InterunitManager interunitManager = new InterunitManager(identity);
                // The four text fields arrive URL-encoded and are decoded before use, so the typed
                // product name is also kept as ExtendProductName.
                model.ProductName = HttpUtility.UrlDecode(model.ProductName);
                model.QuestionDescription = HttpUtility.UrlDecode(model.QuestionDescription);
                model.Address = HttpUtility.UrlDecode(model.Address);
                model.QuestionStyleName = HttpUtility.UrlDecode(model.QuestionStyleName);
                model.ExtendProductName = model.ProductName;
                // When a product type was chosen, an interunit product row for this unit is
                // inserted or updated (count 1, source Manual) and its id links the request;
                // otherwise InterunitProductId stays as posted.
                if (!string.IsNullOrWhiteSpace(model.ExtendProductTypeId))
                {
                    model.InterunitProductId = interunitManager.InsertOrUpdateInterunitProduct(new InterunitProductInfo()
                    {
                        CreateTime = DateTime.Now,
                        CreatorTypeId = identity.TypeID,
                        InterunitTypeId = model.InterunitTypeId,
                        ProductTypeId = model.ExtendProductTypeId,
                        ProductCount = productCount,
                        SourceType = InterunitProductSourceType.Manual
                    });
                }
                // A new request gets its creation time and creator here and takes the id returned
                // by AddServiceRequest, which the relation and attachment steps below need.
                if (model.Id == 0)
                {
                    model.CreateDate = DateTime.Now;
                    model.CreatorTypeId = this.CurrentUserInfo.TypeID;
                    model.Id = manager.AddServiceRequest(model);
                }
                else
                {
                    manager.ModifyServiceRequest(model);
                }
                // The explicit parent takes priority; without one, the request is linked to its
                // interunit. This runs on edits as well as on creation, and with neither value no
                // relation is written.
                if (mainCobjectType != null && !string.IsNullOrEmpty(mainObjectId))
                {
                    BasicObjectManagerDAL mgrDAL = new BasicObjectManagerDAL();
                    mgrDAL.InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.Positive, mainCobjectType.Value, mainObjectId, CrmBizObjectType.ServiceRequest, model.Id.ToString(), 0, "", "");
                }
                else if (!string.IsNullOrWhiteSpace(model.InterunitTypeId))
                {
                    mainCobjectType = CrmBizObjectType.Interunit;
                    mainObjectId = model.InterunitTypeId;
                    BasicObjectManagerDAL mgrDAL = new BasicObjectManagerDAL();
                    mgrDAL.InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.Positive, mainCobjectType.Value, mainObjectId, CrmBizObjectType.ServiceRequest, model.Id.ToString(), 0, "", "");
                }

                // Attachments are filed under the request id, which for a new request is only
                // known after the insert above.
                QYHInterunitCircleHelper.UploadAnnex(model.Id.ToString(), CrmBizObjectType.ServiceRequest, addAnnexLst, deletedAnnexLst, identity);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion 保存服务请求

        /// <summary>
        /// 修改服务请求产品
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult UpdateInterunitProduct(int serviceRequestId, int interunitProductId, string extendProductTypeId)
        {
            int productCount = 1;
            try
            {
                ServiceRequestManager manager = new ServiceRequestManager(this.CurrentUserInfo);
                InterunitManager interunitManager = new InterunitManager(this.CurrentUserInfo);

                ServiceRequestInfo model = manager.GetServiceRequestInfo(serviceRequestId, "");
                // A missing request becomes an error message returned through CrmJson.
                if (model == null)
                {
                    throw new Exception("服务请求未找到");
                }
                // With no product type, the given interunitProductId is used as is; with one, a
                // product row for the request's unit is inserted or updated and its id is used
                // instead.
                if (string.IsNullOrWhiteSpace(extendProductTypeId))
                {
                    model.InterunitProductId = interunitProductId;
                }
                else
                {
                    model.InterunitProductId = interunitManager.InsertOrUpdateInterunitProduct(
                    new InterunitProductInfo()
                    {
                        CreateTime = DateTime.Now,
                        CreatorTypeId = this.CurrentUserInfo.TypeID,
                        InterunitTypeId = model.InterunitTypeId,
                        ProductTypeId = extendProductTypeId,
                        ProductCount = productCount,
                        SourceType = InterunitProductSourceType.Manual
                    });
                }
                // Clearing the free-text name makes the linked product the only product name the
                // request carries.
                model.ExtendProductName = string.Empty;
                manager.ModifyServiceRequest(model);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
