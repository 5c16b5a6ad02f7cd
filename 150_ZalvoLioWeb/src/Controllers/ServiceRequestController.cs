/*
 * MVC controller for the customer service request platform: it renders request, comment, opinion,
 * forum and custom-form pages, and answers AJAX posts with CrmJson results. Two kinds of caller
 * are handled: signed-in internal users, identified through CurrentUserInfo, and external
 * contacts, whose LinkLoginConfigInfo is stored in Session["LoignInterunitInfo"] by Login.
 * IsExistsSession reads that session entry and gates the external paths, redirecting to
 * ServiceLogin when it is absent. Data work is delegated to InterunitServiceManager,
 * InterunitServicemanagerDAL, RightManager and FormManage, each created fresh per action with the
 * current user.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Business.InterunitService;
using ZalvoLio.Common.Web;
using System.Web.UI;
using ZalvoLio.Business.BBS;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.Configuration;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// Actions follow one pattern: a POST handler wraps its work in try/catch and returns CrmJson
    /// with either a result or the caught exception, while GET handlers fill ViewBag and return a
    /// view or the error page.
    /// </summary>
    public class ServiceRequestController : CrmBaseController
    {
        [HttpGet]
        public ActionResult Index()
        {
            // The heading is built from the configured corporation name, placed inside 【】 brackets
            // and followed by the platform title.
            ViewBag.CompanyName = "【" + SystemConfigManager.Create<SystemConfigInfo>().CorpName + "】客户服务平台";
            // The page is only for an external contact who is already logged in; IsExistsSession
            // also copies that contact into ViewBag.LoginInfo for the view.
            if (!IsExistsSession())
            {
                return RedirectToAction("ServiceLogin", "ServiceRequest");
            }
            return View();
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceLogin()
        {
            // The login page never renders: the thrown exception is caught at once, and its
            // message is shown on the error page.
            try
            {
                throw new Exception("客户服务平台暂停使用，后期将以插件的形式发布，敬请关注。");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 创建服务请求
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AddRequest(int operType, int? typeId)
        {
            // operType 0 means the form is opened by an external contact, who must be logged in;
            // any other value skips the session check here.
            ViewBag.OPerType = operType;
            if (operType == 0 && !IsExistsSession())
            {
                return RedirectToAction("ServiceLogin", "ServiceRequest", "dlgUID");
            }
            // The service type and urgency lists fill the form's drop-downs.
            InterunitServicemanagerDAL dal = new InterunitServicemanagerDAL();

            ViewBag.ServiceType = dal.SelectServiceType();
            ViewBag.serviceUrgent = dal.SelectServiceUrgent();

            // MasterType and MasterID stay null unless an existing request that uses the office
            // control is loaded below.
            ViewBag.MasterType = null;

            ViewBag.MasterID = null;

            // A new GUID names a fresh document: for a GUID g the path is "g/word/g.html" and the
            // file name is g.
            string currguid = Guid.NewGuid().ToString();
            ViewBag.FilePathAndName = currguid + "/word/" + currguid + ".html";
            ViewBag.FileName = currguid;
            ReqeustInfo model = new ReqeustInfo();
            // With typeId, the form is filled from the stored request; without it, a blank
            // ReqeustInfo is used.
            if (typeId != null)
            {
                model = new InterunitServiceManager(this.CurrentUserInfo).GetRequestInfo(typeId.Value);
                if (model.UseOfficeControl == true)
                {
                    ViewBag.MasterType = CrmBizObjectType.ServiceRequest;
                    ViewBag.MasterID = typeId.ToString();

                    // Stored Word content for this request is looked up by the ServiceRequest
                    // object type and the request id.
                    string fileContent = new ZalvoLio.PubBusiness.Template.TypeTemplateManager(this.CurrentUserInfo).GetWordStreamInfo(CrmBizObjectType.ServiceRequest, typeId.ToString());
                    // No stored content means a new document path and name are generated.
                    if (string.IsNullOrWhiteSpace(fileContent))
                    {
                        currguid = Guid.NewGuid().ToString();
                        ViewBag.FilePathAndName = currguid + "/word/" + currguid + ".html";
                        ViewBag.FileName = currguid;
                    }
                    else
                    {
                        // When content exists, the path is cleared and FileName carries the
                        // content itself rather than a file name.
                        ViewBag.FilePathAndName = "";
                        ViewBag.FileName = fileContent;
                    }
                }

            }
            ViewBag.model = model;
            return View();
        }


        /// <summary>
        /// 保存服务请求
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SaveRequest(ReqeustInfo info)
        {
            try
            {
                // The content arrives URL-encoded from the client and is decoded before it is
                // saved.
                info.Content = Server.UrlDecode(info.Content);
                // For an add operation the creator is the current internal user; otherwise the
                // creator is the logged-in external contact, who must have a session.
                if (info.OperType == (int)TypeOPerType.AddOper)
                {
                    info.CreatorTypeID = this.CurrentUserInfo.TypeID;
                }
                else
                {
                    if (!IsExistsSession())
                    {
                        return RedirectToAction("ServiceLogin", "ServiceRequest");
                    }
                    info.CreatorTypeID = ((LinkLoginConfigInfo)Session["LoignInterunitInfo"]).LinkerTypeID;
                }
                // The id that SaveRquest returns is sent back to the client as JSON.
                string typeID = new InterunitServiceManager(this.CurrentUserInfo).SaveRquest(info);
                return CrmJson(typeID);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 服务请求列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult RequestList()
        {
            try
            {
                // Two flags drive the list view: RequestOper is true only when the special
                // ServiceRequest right is HasRight, and ServiceAdd is taken from the service
                // operation rights.
                RightManager rightmanager = new RightManager(this.CurrentUserInfo);
                ViewBag.RequestOper = rightmanager.GetSpecialRight(RightModuleSpecialType.ServiceRequest) == SpecialRightType.HasRight;
                OperationRightType operationresult = rightmanager.GetOperationRight(RightModuleOpType.Service, "");
                // The mask tests one bit, so any right set that contains Add, with or without
                // other flags, gives true.
                ViewBag.ServiceAdd = (operationresult & OperationRightType.Add) == OperationRightType.Add;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 服务列表记录
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult ServiceRequestList(RequestFilter filter)
        {
            try
            {

                // The filter goes through unchanged, and the returned list and total count feed
                // the client's paging.
                ListAndTotalCount<ReqeustInfo> list = new InterunitServiceManager(this.CurrentUserInfo).GetList(filter);
                return CrmJson(list);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 服务请求详情顶部
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Opinion(string typeId, int? visit, int? requestID)
        {
            // The subject stays empty unless a service typeId or a positive requestID is given;
            // typeId is checked first, so it wins when both are present.
            string subject = "";
            if (!string.IsNullOrWhiteSpace(typeId))
            {
                //在售后服务中点击服务请求“回访”
                subject = new ZalvoLio.BLL.ServiceManager().GetServiceDetails(typeId).Subject;
            }
            else if (requestID != null && requestID > 0)
            {
                //在我的请求中点击反馈服务评价
                subject = new InterunitServiceManager(this.CurrentUserInfo).GetRequestInfo(requestID.Value).Subject;
            }
            InterunitServicemanagerDAL dal = new InterunitServicemanagerDAL();
            // Satisfaction levels for the opinion form come from the service quality list.
            ViewBag.Satisfied = dal.SelectServiceQuality();
            // A missing visit flag is treated as 0, and a missing requestID is passed to the view
            // as 0.
            if (visit == null) visit = 0;
            ViewBag.IsVisit = visit.Value;
            ViewBag.Subject = subject;
            ViewBag.TypeID = typeId;
            ViewBag.RequestID = requestID.HasValue ? requestID.Value : 0;
            return View();
        }
        [CrmHandleError]
        [HttpPost]
        public ActionResult SaveOpinion(OpinionInfo info)
        {
            try
            {
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult Login(LinkLoginConfigInfo info)
        {
            try
            {
                // The corporation name is set here although the result is JSON.
                ViewBag.CompanyName = SystemConfigManager.Create<SystemConfigInfo>().CorpName;
                // Only the first matching account is kept in the session; an empty or null result
                // returns a status message that names the login name entered.
                List<LinkLoginConfigInfo> list = new InterunitServiceManager(this.CurrentUserInfo).Login(info.LoginName, info.LoginPwd);
                if (list != null && list.Count > 0)
                {
                    // Every later session check reads this entry, so the session key must match
                    // the one used in IsExistsSession and the actions that cast it.
                    Session["LoignInterunitInfo"] = list[0];
                    return CrmJson(new { status = "OK" });
                }
                return CrmJson(new { status = "请确认用户名“" + info.LoginName + "“和密码是否正确。" });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Excluded from routing by NonAction; returns true only when a contact is stored in the
        /// session, and then also sets ViewBag.LoginInfo.
        /// </summary>
        [NonAction]
        public bool IsExistsSession()
        {
            if (Session["LoignInterunitInfo"] != null)
            {
                LinkLoginConfigInfo info = (LinkLoginConfigInfo)Session["LoignInterunitInfo"];
                ViewBag.LoginInfo = info;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult EditState(int typeId, int state)
        {
            try
            {
                // The new state value is passed on as given, with no range check here.
                new InterunitServiceManager(this.CurrentUserInfo).EditState(typeId, state);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 服务请求备注
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult RequestComment(int typeId)
        {
            // The current comment and the request id are passed to the view, so the edit form can
            // post both back to SaveComment.
            ViewBag.Comment = new InterunitServiceManager(this.CurrentUserInfo).GetComment(typeId);
            ViewBag.Id = typeId;
            return View();
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult SaveComment(int typeId, string comment)
        {
            try
            {
                // Whatever comment is posted replaces the stored comment for that request.
                new InterunitServiceManager(this.CurrentUserInfo).EditComment(typeId, comment);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult Remove(int typeId)
        {
            try
            {
                // Deletion is handled by the manager; the client gets "OK" only if no exception
                // was thrown.
                new InterunitServiceManager(this.CurrentUserInfo).RemoveRequest(typeId);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult GetInterunitRequest(RequestFilter filter)
        {
            try
            {
                // An empty string is passed as the linker id, so the internal view is not narrowed
                // to one contact.
                return CrmJson(new InterunitServiceManager(this.CurrentUserInfo).MyRequestList(filter.StartDate, filter.EndDate, filter.InterunitTypeID, "", filter.PageIndex, filter.PageSize));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 我的服务请求 
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetMyRequest(RequestFilter filter)
        {
            try
            {
                // This list needs an external session, and the query is narrowed to the logged-in
                // contact's linker id.
                if (!IsExistsSession())
                {
                    return RedirectToAction("ServiceLogin", "ServiceRequest");
                }
                string linkTypeID = ((LinkLoginConfigInfo)Session["LoignInterunitInfo"]).LinkerTypeID;
                ListAndTotalCount<ReqeustInfo> list = new InterunitServiceManager(this.CurrentUserInfo).MyRequestList(filter.StartDate, filter.EndDate, filter.InterunitTypeID, linkTypeID, filter.PageIndex, filter.PageSize);


                // The page returned by the query is then filtered again in memory on
                // filter.LinkerTypeID; TotalCount is left as the query returned it.
                list.List = list.List.FindAll(o => o.LinkerTypeID == filter.LinkerTypeID);

                return CrmJson(list);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 论坛是否进行用户的权限限制
        /// </summary>
        /// <returns></returns>
        public ActionResult GetVisitBbs(int pageIndex, int pageSize)
        {


            // Returns the forum topics for the requested page as JSON, with paging handled by the
            // manager.
            return CrmJson(new InterunitServiceManager(this.CurrentUserInfo).GetVisitTopicList(pageIndex, pageSize));
        }

        /// <summary>
        /// 查看论坛帖子详情
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult BbsDetail(string typeId)
        {
            // The topic is loaded by its id and handed to the view through ViewBag.info.
            BbsTopicInfo info = new BBsTopicManager(this.CurrentUserInfo).GetTopicInfo(typeId);
            ViewBag.info = info;
            return View();
        }

        /// <summary>
        /// 显示某个请求
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult RequestDetails(int? typeId, bool isFromInterunit = false)
        {
            // The right flags start false and are worked out only for requests whose OperType is
            // AddOper.
            ReqeustInfo model = new InterunitServiceManager(this.CurrentUserInfo).GetRequestInfo(typeId.Value);
            ViewBag.RequestOper = false;
            ViewBag.ServiceAdd = false;
            if (model.OperType == (int)TypeOPerType.AddOper)//添加操作时处理
            {
                RightManager rightmanager = new RightManager(this.CurrentUserInfo);
                ViewBag.RequestOper = rightmanager.GetSpecialRight(RightModuleSpecialType.ServiceRequest) == SpecialRightType.HasRight;
                OperationRightType operationresult = rightmanager.GetOperationRight(RightModuleOpType.Service, "");
                ViewBag.ServiceAdd = (operationresult & OperationRightType.Add) == OperationRightType.Add;
            }
            bool IsAdmin = false;
            string CurTypeID = "";
            // Internal callers take their admin flag and type id from the current user; external
            // callers must be logged in and use their linker id, with IsAdmin left false.
            if (isFromInterunit == false)
            {
                IsAdmin = this.CurrentUserInfo.IsAdmin;
                CurTypeID = this.CurrentUserInfo.TypeID;
            }
            else
            {
                if (!IsExistsSession())
                {
                    return RedirectToAction("ServiceLogin", "ServiceRequest", "dlgUID");
                }
                CurTypeID = ((LinkLoginConfigInfo)Session["LoignInterunitInfo"]).LinkerTypeID;
            }
            // The view gets the viewer's id, the caller kind and the admin flag.
            ViewBag.CurTypeID = CurTypeID;
            ViewBag.IsFromInterunit = isFromInterunit;
            ViewBag.IsAdmin = IsAdmin;
            return View(model);
        }

        /// <summary>
        /// 刷新页面
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Refresh()
        {
            // Polled by the client: a redirect is returned when the external session has ended,
            // otherwise JSON true.
            if (!IsExistsSession())
            {
                return RedirectToAction("ServiceLogin", "ServiceRequest");
            }
            return CrmJson(true);
        }

        /// <summary>
        /// 评论列表
        /// </summary>
        /// <param name="RequestID"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CommentList(int? RequestID)
        {
            // Without a RequestID the view gets an empty table instead of null.
            DataTable dt = new DataTable();
            if (RequestID.HasValue)
            {
                dt = new InterunitServicemanagerDAL().SelectServiceOpinion(RequestID.Value);
            }
            ViewBag.Lst = dt;
            return View();
        }

        /// <summary>
        /// 自定义表单详情页面
        /// </summary>
        [HttpGet]
        public ActionResult BbsFormDetail(string objecttypeid, FormFieldType fieldtype, FormDataType? datatype = null, Int32? cotemplateid = null, Int32? formid = null, Boolean isCoForm = false, Int32 valueid = 0, Boolean isprint = false, Boolean isdisplay = false, Boolean isMobile = false)
        {
            try
            {
                // Every query parameter is passed to the view so that it can build the form's data
                // requests.
                ViewBag.ObjectTypeid = objecttypeid;
                ViewBag.FieldType = fieldtype;
                ViewBag.Datatype = datatype;
                ViewBag.CoTemplateId = cotemplateid;
                ViewBag.IsCoForm = isCoForm;
                ViewBag.ValueId = valueid;
                ViewBag.IsMobile = isMobile;
                FormManage replacer = new FormManage(this.CurrentUserInfo);
                FormInfo formInfo = GetFormInfo(fieldtype, formid, cotemplateid);
                String replacerFormInfo = String.Empty;
                //设置表单数据
                if (null != formInfo)
                {
                    ViewBag.Formid = formInfo.ID;
                    // Print and display both use template mode 1, and editing uses 0; if no form
                    // is found the view gets an empty string.
                    replacerFormInfo = replacer.GetFormTemplate(formInfo.ID, isprint || isdisplay ? 1 : 0, false);


                }
                return View((Object)replacerFormInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 获取自定义表单
        /// </summary>
        [NonAction]
        private FormInfo GetFormInfo(FormFieldType fieldtype, Int32? formid = null, Int32? cotemplateid = null)
        {
            // An explicit formid takes precedence; otherwise the form is looked up by field type
            // and optional co-template id.
            if (formid.HasValue)
            {
                return new FormManage(this.CurrentUserInfo).GetForm(formid.Value);
            }
            return new FormManage(this.CurrentUserInfo).GetForm(fieldtype, cotemplateid);
        }


    }



}
