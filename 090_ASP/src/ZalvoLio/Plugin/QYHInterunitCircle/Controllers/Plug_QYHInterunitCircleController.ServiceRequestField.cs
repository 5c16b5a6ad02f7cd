/*
 * Shows and saves the department and executor assignment of service requests, for a batch given as
 * one id string or for a single request id. The batch path renders a view holding the raw id
 * string, then SaveServiceRequestFiled passes that string to ModifyServiceRequestDistribution with
 * a null status. The single path loads the request for its view, then reloads it on save so its
 * current status can be passed along. View actions redirect to the error page on failure, while
 * save actions return the exception through CrmJson.
 */
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.Web;
using System;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    public partial class Plug_QYHInterunitCircleController : CrmBaseController
    {
       //服务请求
       /// <summary>
       /// 分派
       /// </summary>
        /// <param name="serviceRequestIds"></param>
        /// <returns></returns>
        public ActionResult ServiceRequestFieldModify(string serviceRequestIds,ServiceRequestFieldType filedType)
        {
            try
            {
               
                // The chosen field type goes to the view alongside the ids, which are passed
                // through unparsed.
                ViewBag.CheckFiledVal = filedType;
                ViewBag.ServiceRequestIds = serviceRequestIds;
               
                return View();
            }
            catch (Exception ex)
            {
                // A failure here sends the user to the error page with the exception message
                // instead of returning JSON.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存分派
        /// </summary>
        /// <returns></returns>
        public ActionResult SaveServiceRequestFiled(string serviceRequestIds,  string departmentTypeId, string excutorTypeID)
        {
            try
            {
                var serviceRequestManager = new ServiceRequestManager(CurrentUserInfo);
                // Status is passed as null for the batch, whereas the single-request save passes
                // the request's current status.
                serviceRequestManager.ModifyServiceRequestDistribution(serviceRequestIds, null, departmentTypeId, string.Empty, string.Empty, excutorTypeID);
                // The client gets CrmJson(true) on success and CrmJson(ex) on an exception, so it
                // must check the JSON body.
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 修改分派
        /// </summary>
        /// <param name="serviceRequestIds"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceRequestFiledSelect(string serviceRequestIds)
        {
            try
            {
                // Only the id string reaches this view; no field type is set, unlike
                // ServiceRequestFieldModify.
                ViewBag.ServiceRequestIds = serviceRequestIds;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        //单个服务请求修改

        public ActionResult ServiceRequestDistriFiledModify(int serviceRequestId)
        {
            try
            {
                var serviceRequestManager = new ServiceRequestManager(CurrentUserInfo);
              
                var serviceRequestInfo = serviceRequestManager.GetServiceRequestInfo(serviceRequestId, "");
               
                // The loaded request info becomes the view model.
                return View(serviceRequestInfo);
            }
            catch (Exception ex)
            {
               
                return RedirectToErrorPage(ex.Message);
            }
            
        }

        /// <summary>
        ///记录日志
        /// </summary>
        /// <param name="model"></param>
        private void AddProgress(ServiceRequestInfo model)
        {
            var progressInfo = new ServiceRequestProgressInfo();
            progressInfo.CreatorTypeId = CurrentUserInfo.TypeID;
            progressInfo.ServiceRequestId = model.Id;
            // Default remark wraps the status's enum description, used for every status except
            // Dispatching.
            progressInfo.Remark = "服务请求" + CommunityEntityTool.GetEnumDescription(model.Status) + "。";
            if (model.Status == ServiceRequestStatusType.Dispatching)
            {
                // The executor is looked up by the request's ExcutorTypeID so the remark can name
                // and link them.
                var excutorInfo = new EmployeeManager(CurrentUserInfo).GetEmployeeInfoByTypeId(model.ExcutorTypeID);
                // Placeholder {2} appears twice, so the mobile phone fills both the mobile-phone
                // attribute and the visible link text.
                progressInfo.Remark = string.Format("服务请求已派工给服务工程师<a href=\"javascript:void(0)\" type-id=\"{0}\" class=\"chat-to-excutor\">{1}</a>，联系方式<a href=\"javascript:void(0)\" mobile-phone=\"{2}\" class=\"call-to-excutor\">{2}</a>", excutorInfo.TypeID, excutorInfo.Name, excutorInfo.MobilePhone);
            }
            // The entry is marked as system-sourced.
            progressInfo.SourceType = ServiceRequestProgressSourceType.System;
            var serviceRequestManager = new ServiceRequestManager(CurrentUserInfo);
            serviceRequestManager.AddServiceRequestProgress(progressInfo);

        }


        public ActionResult SaveServiceRequestDistriFiled(int serviceRequestId,string deparmentTypeId, string excutorTypeID)
          {
            try
            {
                var serviceRequestManager = new ServiceRequestManager(CurrentUserInfo);
              
                // The request is reloaded to read its current status; if it is null, nothing is
                // modified, yet the action still returns true.
                var serviceRequestInfo = serviceRequestManager.GetServiceRequestInfo(serviceRequestId, "");
                if (serviceRequestInfo!=null)
                {
                    // The single id is turned into a string so the same method as the batch save
                    // can be used.
                    serviceRequestManager.ModifyServiceRequestDistribution(serviceRequestId.ToString(), serviceRequestInfo.Status, deparmentTypeId, string.Empty, string.Empty, excutorTypeID);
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
