/*
 * Serves the web pages and JSON endpoints for service renewal fee records: admin setup of the
 * configured checker and signer employees, the list, create/edit and detail pages, deletion, and
 * the check and sign steps of a record's flow. Each action builds a ServiceManager, RightManager
 * or FlowCoEmployeeManager for the current user and passes request data through. Page actions turn
 * any exception into a redirect to the error page, while POST endpoints return the exception
 * through CrmJson. Check, sign and participant-change actions first save the flow change, then
 * prepare the optional message with AppMessageInit, then ask ServiceManager to notify, and raise a
 * BusinessException when the send result is not OK. The edit and detail pages share
 * GetServiceFeeRelationCheckSign, which fills the ViewBag checker and signer JSON lists and the
 * flowIsStart flag.
 */
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Web.Models;
using ZalvoLio.OutSidePlugInterface;
using ZalvoLio.OutSidePlugInterfaceManager;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 客户服务续费管理
    /// </summary>
    public class ServiceFeeController : ServiceManageBaseController
    {
        /// <summary>
        /// Written to ViewBag.AppKey by AppViewBagSet; the check, sign and relation saves put a
        /// different literal into the message AppKey instead of using this field.
        /// </summary>
        private string _appKey = "WeiXinApp_Service";
        /// <summary>
        /// _appDetail and _appControl are passed together with AppName to GetWeiXinUrl to build the
        /// detail link stored in ViewBag.ServiceFeeDetailUrl.
        /// </summary>
        private string _appDetail = "ServiceFeeDetail";
        private string _appControl = "WeiXinApp_Service";
        /// <summary>
        /// Must run before returning any view that reads ServiceFeeDetailUrl, AppKey or AppName;
        /// the edit, detail, check and sign pages call it before building their models.
        /// </summary>
        private void AppViewBagSet()
        {
            ViewBag.ServiceFeeDetailUrl = WeiXinWeb.CRMWeiXinBaseController.GetWeiXinUrl(AppName.ToString(), _appDetail, _appControl);
            ViewBag.AppKey = _appKey;
            ViewBag.AppName = AppName.ToString();
        }
        /// <summary>
        /// Keeps the message only when it carries an AppKey, an AppName and a JumpPageUrl, and then
        /// replaces any existing Parameter list with a single typeid pair set to typeId. Otherwise
        /// the ref argument is set to null, so the callers' null checks skip the AppKey override
        /// and ServiceManager receives null instead of a partly filled message. Example: a posted
        /// message with a blank JumpPageUrl comes back as null.
        /// </summary>
        private void AppMessageInit(string typeId, ref CRMWeiXinNewsInfo wxmessageinfo)
        {
            if (wxmessageinfo != null && !string.IsNullOrWhiteSpace(wxmessageinfo.AppKey) && !string.IsNullOrWhiteSpace(wxmessageinfo.AppName) && !string.IsNullOrWhiteSpace(wxmessageinfo.JumpPageUrl))
            {
                wxmessageinfo.Parameter = new List<KeyValuePair<string, string>>();
                wxmessageinfo.Parameter.Add(new KeyValuePair<string, string>("typeid", typeId));
            }
            else
            {
                wxmessageinfo = null;
            }
        }
        #region 设置
        public ActionResult ServiceFeeConfigSetting()
        {
            try
            {
                // Non-admins get an exception whose NOTGOADMINPAGE text the catch shows on the
                // error page.
                if (!CurrentUserInfo.IsAdmin)
                    throw new Exception(UILang.Base.NOTGOADMINPAGE);
                ServiceFeeConfigInfo serviceFeeConfigInfo = new ServiceFeeConfigInfo();
                serviceFeeConfigInfo.ConfigEmployeeList = new ServiceManager(CurrentUserInfo).GetServiceFeeConfigEmployee();
                return View(serviceFeeConfigInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the configured employee list with the posted JSON array. When employeeJson is
        /// null or blank, ConfigEmployeeList keeps whatever a new ServiceFeeConfigInfo holds, and
        /// that value is passed to UpdateServiceFeeConfigEmployee as is.
        /// </summary>
        public ActionResult SaveServiceFeeConfig(string employeeJson)
        {
            try
            {
                if (!CurrentUserInfo.IsAdmin)
                    throw new Exception(UILang.Base.NOTGOADMINPAGE);
                ServiceFeeConfigInfo serviceFeeConfigInfo = new ServiceFeeConfigInfo();
                JsonSerializer serializer = new JsonSerializer();
                if (!string.IsNullOrWhiteSpace(employeeJson))
                {
                    JsonTextReader reader = new JsonTextReader(new StringReader(employeeJson));
                    // Malformed JSON throws here and ends in the error-page redirect; a JSON null
                    // literal yields a null list.
                    serviceFeeConfigInfo.ConfigEmployeeList = serializer.Deserialize<List<ServiceFeeConfigEmployeeInfo>>(reader);
                }
                new ServiceManager(CurrentUserInfo).UpdateServiceFeeConfigEmployee(serviceFeeConfigInfo.ConfigEmployeeList);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 列表
        [HttpGet]
        public ActionResult ServiceFeeList(ServiceFeeFilter filter)
        {
            try
            {
                ViewBag.ServiceFeeRange = filter.ServiceFeeRange;
                // Only the Myself range can show the add button, and then only when the user's
                // ServiceFeeOper right includes the Add flag; every other range sets ViewBag.Add
                // to false.
                if (filter.ServiceFeeRange == FlowType.Myself)
                {
                    RightManager rightManager = new RightManager(CurrentUserInfo);
                    var opRight = rightManager.GetOperationRight(RightModuleOpType.ServiceFeeOper, "");
                    // The bitwise AND keeps only the Add bit, so the result equals Add exactly
                    // when that bit is set, whatever other rights the user holds.
                    ViewBag.Add = (opRight & OperationRightType.Add) == OperationRightType.Add;
                }
                else
                {
                    ViewBag.Add = false;
                }
                var associaBizManager = new AssociatedObjectManager(CurrentUserInfo);
                //基础客户信息对象
                ViewBag.SysCoObjects = associaBizManager.GetCoObjectItems(CrmBizObjectType.ServiceFee, false);
                //单位客户信息对象
                ViewBag.UserCoObjects = associaBizManager.GetCoObjectItems(CrmBizObjectType.ServiceFee, true);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取客户服务续费数据集合
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetServiceFeeDataList(ServiceFeeFilter searchFilter)
        {
            try
            {
                // The bound filter is passed through unchanged; the rows and the total count come
                // back together in ListAndTotalCount and are serialized as one JSON object, and
                // exceptions are serialized through CrmJson instead of redirecting.
                ListAndTotalCount<ServiceFeeInfo> lstCustomer = new ServiceManager(this.CurrentUserInfo).GetServiceFeeList(searchFilter);
                return CrmJson(lstCustomer);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 获取客户服务续费数据集合
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetServiceFeeDataListForService(ServiceFeeFilter searchFilter,string serviceTypeId)
        {
            try
            {
                // Same as GetServiceFeeDataList, but serviceTypeId is forwarded unchanged to
                // GetServiceFeeListForService to narrow the rows.
                ListAndTotalCount<ServiceFeeInfo> lstCustomer = new ServiceManager(this.CurrentUserInfo).GetServiceFeeListForService(searchFilter,serviceTypeId);
                return CrmJson(lstCustomer);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion
        #region 编辑
        /// <summary>
        /// 添加客户服务续费
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceFeeOperation(int? serviceFeeId, CrmBizObjectType? coObjectA, string coObjectATypeId, int? ServiceFeeType, DateTime? DueDate, string InterunitTypeId, string InterunitName, string ProductTypeId, string ProductName)
        {
            // Serves both the create form and the edit form. A missing or non-positive
            // serviceFeeId means create: the record is prefilled from the query arguments and the
            // current user, and the checker and signer lists come from the admin configuration. A
            // positive id means edit: the stored record and its current flow participants are
            // loaded instead. Both CanReadOnly flags start false, and only CanReadOnly can become
            // true.
            try
            {
                AppViewBagSet();
                LoginUserInfo curUserInfo = CurrentUserInfo;
                ServiceFeeInfo serviceFeeInfo = new ServiceFeeInfo();
                RightManager rightManager = new RightManager(curUserInfo);
                ViewBag.CanReadOnly = false;
                ViewBag.CanReadOnlyDetailOtherField = false;
                // Example: a serviceFeeId of null, 0 or -3 takes the create branch and 12 takes
                // the edit branch; because || short-circuits, .Value is read only when an id is
                // present.
                if (!serviceFeeId.HasValue || serviceFeeId.HasValue && serviceFeeId.Value <= 0)
                {
                    // The return value is discarded, so only an exception thrown here stops the
                    // create form, and the catch turns it into the error page.
                    rightManager.HasOperationRight(RightModuleOpType.ServiceFeeOper, OperationRightType.Add);
                    serviceFeeInfo.CoObject = coObjectA;
                    serviceFeeInfo.CoObjectTypeId = coObjectATypeId;
                    // New records default the charge employee, the department and the charge date
                    // to the current user and the present time.
                    serviceFeeInfo.ChargeEmployeeTypeId = curUserInfo.TypeID;
                    serviceFeeInfo.ChargeEmployeeName = curUserInfo.Name;
                    serviceFeeInfo.DepartmentTypeId = curUserInfo.DepartmentTypeId;
                    serviceFeeInfo.DepartmentName = curUserInfo.DepartmentName;
                    serviceFeeInfo.ChargeDate = DateTime.Now;
                    // When opened from a customer product, the unit, subject, remark and the
                    // single fee item come from the stored product. coObjectATypeId must parse as
                    // an int, or int.Parse throws and the page redirects to the error page.
                    // Example: InterunitProduct with id "57" loads that product and sets Subject
                    // to 产品【product name】续费.
                    if (coObjectA == CrmBizObjectType.InterunitProduct && !string.IsNullOrWhiteSpace(coObjectATypeId))
                    {
                        InterunitProductInfo i = new ZalvoLio.Business.InterunitManage.InterunitManager(CurrentUserInfo).GetInterunitProductDetailById(int.Parse(coObjectATypeId));
                        serviceFeeInfo.InterunitTypeId = i.InterunitTypeId;
                        serviceFeeInfo.InterunitName = i.InterunitName;
                        serviceFeeInfo.Subject = string.Format("产品【{0}】续费", i.ProductName);
                        serviceFeeInfo.Remark = "客户产品续费";
                        ServiceFeeItem serviceFeeItem = new ServiceFeeItem();
                        serviceFeeItem.ProductTypeId = i.ProductTypeId;
                        serviceFeeItem.ProductName = i.ProductName;
                        serviceFeeItem.ServiceFeeType = ServiceFeeType;
                        serviceFeeItem.StartDate = DueDate;
                        serviceFeeInfo.ServiceFeeItemList = new List<ServiceFeeItem> { serviceFeeItem };
                    }
                    else
                    {
                        // Any other source, including no coObjectA at all, uses the loose query
                        // values; Subject is left unset, and one fee item is still created even
                        // when ProductTypeId and ProductName are null.
                        serviceFeeInfo.InterunitTypeId = InterunitTypeId;
                        serviceFeeInfo.InterunitName = InterunitName;
                        serviceFeeInfo.Remark = String.Empty;
                        ServiceFeeItem serviceFeeItem = new ServiceFeeItem();
                        serviceFeeItem.ProductTypeId = ProductTypeId;
                        serviceFeeItem.ProductName = ProductName;
                        serviceFeeItem.ServiceFeeType = ServiceFeeType;
                        serviceFeeItem.StartDate = DueDate;
                        serviceFeeInfo.ServiceFeeItemList = new List<ServiceFeeItem> { serviceFeeItem };
                    }
                    // Sorts the admin-configured employees by type into two anonymous lists with
                    // employeeID and employeeName keys, the same shape
                    // GetServiceFeeRelationCheckSign builds minus annex; entries of any other type
                    // are dropped.
                    List<ServiceFeeConfigEmployeeInfo> lstEmployeeInfo = new ServiceManager(curUserInfo).GetServiceFeeConfigEmployee();
                    List<object> lstCheck = new List<object>();
                    List<object> lstSign = new List<object>();
                    foreach (var item in lstEmployeeInfo)
                    {
                        if (item.EmployeeType == FlowCoEmployeeType.Check)
                        {
                            lstCheck.Add(new { employeeID = item.EmployeeTypeId, employeeName = item.EmployeeName });
                        }
                        if (item.EmployeeType == FlowCoEmployeeType.Sign)
                        {
                            lstSign.Add(new { employeeID = item.EmployeeTypeId, employeeName = item.EmployeeName });
                        }
                    }
                    ViewBag.checkList = lstCheck.ToJsonString();
                    ViewBag.signList = lstSign.ToJsonString();
                    // A new record has no flow yet, so flowIsStart is false and checkId and signId
                    // are not placed in ViewBag.
                    ViewBag.flowIsStart = false;
                }
                else
                {
                    // Edit access is checked for this one record before it is loaded; the return
                    // is unused, so only an exception from this call blocks editing.
                    rightManager.HasSingleRecordEditRight(CrmBizObjectType.ServiceFee, RightModuleOpType.ServiceFeeOper, RightModuleViewType.ServiceFeeView, serviceFeeId.Value.ToString());
                    serviceFeeInfo = new ServiceManager(curUserInfo).GetServiceFeeDetails(serviceFeeId.Value);
                    // Fills the checker and signer ViewBag lists from the record's current
                    // participants and sets flowIsStart from their opinions.
                    GetServiceFeeRelationCheckSign(serviceFeeId.Value);
                    // A record linked to any object other than a customer product sets
                    // CanReadOnly; a product link or no link leaves it false.
                    if (serviceFeeInfo.CoObject.HasValue && !string.IsNullOrWhiteSpace(serviceFeeInfo.CoObjectTypeId)) //关联了单位
                    {
                        if (serviceFeeInfo.CoObject != CrmBizObjectType.InterunitProduct)
                        {
                            ViewBag.CanReadOnly = true;
                        }
                    }
                }
                return View(serviceFeeInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// Loads the record's check and sign participants for the current user's TypeID. checkId
        /// and signId are out values from the manager, passed straight into ViewBag. The lists are
        /// serialized to JSON strings for the view, and flowIsStart is derived from the opinions.
        /// </summary>
        private void GetServiceFeeRelationCheckSign(int serviceFeeId)
        {
            int checkId = 0;
            int signId = 0;
            var empList = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).GetCoCheckAndSignInfoForEmployee(serviceFeeId.ToString(), CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            List<object> lstCheck = new List<object>();
            List<object> lstSign = new List<object>();
            bool flowIsStart = false;
            foreach (var item in empList)
            {
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    // Each name is combined with that participant's opinion by
                    // GetCoEmployeeNameString, and annex info is built with None app and object
                    // types and empty strings for the remaining arguments.
                    lstCheck.Add(new { employeeID = item.EmployeeTypeID, employeeName = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion), annex = ViewHelper.GetCheckAnndxInfo(item, AppType.None, CrmBizObjectType.None, "", "", "", "") });
                }
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    lstSign.Add(new { employeeID = item.EmployeeTypeID, employeeName = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion), annex = ViewHelper.GetSignAnnexInfo(item, AppType.None, CrmBizObjectType.None, "", "", "", "") });
                }
                // Opinion is compared with the literal text "Null", not with a null reference, so
                // any other value, a null reference included, marks the flow as started. Example:
                // opinions "Null", "Null" and a pass value give flowIsStart true.
                if (item.Opinion != "Null")
                {
                    flowIsStart = true;
                }
            }
            ViewBag.flowIsStart = flowIsStart;
            ViewBag.checkList = lstCheck.ToJsonString();
            ViewBag.signList = lstSign.ToJsonString();
        }

        /// <summary>
        /// Saves a new or edited record. A non-empty feeItemsJSON replaces whatever item list the
        /// model binder produced; when it is null or empty the bound list is kept. The
        /// CrmMsgSendResult from AddOrModifyServiceFee is returned as success, so callers get the
        /// send outcome object, not a boolean.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SaveServiceFeeOperation(ServiceFeeInfo serviceFeeInfo, RelationInfo relationInfo, string feeItemsJSON, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                if (!string.IsNullOrEmpty(feeItemsJSON))
                {
                    List<ServiceFeeItem> lstItems;
                    StringReader sr = new StringReader(feeItemsJSON);
                    JsonTextReader newReader = new JsonTextReader(sr);
                    JsonSerializer serializer = new JsonSerializer();
                    lstItems = serializer.Deserialize<List<ServiceFeeItem>>(newReader);
                    newReader.Close();
                    sr.Close();
                    serviceFeeInfo.ServiceFeeItemList = lstItems;
                }
                CrmMsgSendResult result;
                // Unlike the check and sign saves, wxmessageinfo is passed straight through
                // without AppMessageInit, and a failed send does not throw here; the result is
                // only returned.
                new ServiceManager(CurrentUserInfo).AddOrModifyServiceFee(serviceFeeInfo, relationInfo, out result, wxmessageinfo);
                return CrmJson(new { success = result });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 详情
        [HttpGet]
        public ActionResult coServiceFeeDetail(int serviceFeeId)
        {
            try
            {
                // Passes only the id to the view; no record is loaded and no right is checked in
                // this action.
                ViewBag.ServiceFeeId = serviceFeeId;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        [HttpGet]
        public ActionResult ServiceFeeDetail(int serviceFeeId)
        {
            try
            {
                AppViewBagSet();
                var details = new ServiceManager(CurrentUserInfo).GetServiceFeeDetails(serviceFeeId);
                // objIsNull is true only when the record exists and has no CoObject link; a
                // missing record gives false. It gates the Delete flag below, so linked records
                // never get a Delete flag on this page.
                var objIsNull = details == null ? false : !details.CoObject.HasValue;
                RightManager m = new RightManager(CurrentUserInfo);
                int rightInt = 0; string ownerEmployeeId = "";
                // Reads the user's right bits and the record owner's id in one call; rightInt is
                // then cast to the OperationRightType flags for the tests below.
                m.GetSingleRecordRight(CrmBizObjectType.ServiceFee, RightModuleOpType.ServiceFeeOper, RightModuleViewType.ServiceFeeView, serviceFeeId.ToString(), out rightInt, out ownerEmployeeId);
                var rightValue = (OperationRightType)rightInt;
                // The Book and Attention bits are used as the check and sign permissions on this
                // page.
                ViewBag.isCheck = (rightValue & OperationRightType.Book) == OperationRightType.Book;
                ViewBag.isSign = (rightValue & OperationRightType.Attention) == OperationRightType.Attention;
                // Edit is granted with EditAll, or with Share when the current user owns the
                // record. Example: Share alone with the owner equal to the user gives true; Share
                // alone with another owner gives false.
                ViewBag.Edit = ((rightValue & OperationRightType.EditAll) == OperationRightType.EditAll) || (((rightValue & OperationRightType.Share) == OperationRightType.Share) && (ownerEmployeeId == CurrentUserInfo.TypeID));
                // Delete needs an existing, unlinked record and then any one of DelAll,
                // ChangeOwner with ownership, or admin; an admin still gets false for a linked
                // record.
                ViewBag.Delete = (objIsNull && ((rightValue & OperationRightType.DelAll) == OperationRightType.DelAll || ((rightValue & OperationRightType.ChangeOwner) == OperationRightType.ChangeOwner && ownerEmployeeId == CurrentUserInfo.TypeID) || CurrentUserInfo.IsAdmin));
                GetServiceFeeRelationCheckSign(serviceFeeId);
                return View(details);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult RemoveServiceFee(int serviceFeeId)
        {
            try
            {
                // Exceptions from RemoveServiceFee come back as JSON through CrmJson.
                new ServiceManager(CurrentUserInfo).RemoveServiceFee(serviceFeeId);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
        #region 审批
        [HttpGet]
        public ActionResult ServiceFeeCheckOperation(int id, DateTime? lastModifyDate)
        {
            try
            {
                // lastModifyDate is handed to the view unchanged; id is passed to
                // FlowCoEmployeeManager.GetDetails, whose result is the view model.
                ViewBag.lastModifyDate = lastModifyDate;
                AppViewBagSet();
                return View(new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).GetDetails(id));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ServiceFeeCheckOperationSave(FlowCoEmployeeInfo model, CheckActionType checkActionType, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // The posted model is completed on the server: the opinion comes from the chosen
                // action, the employee is the current user, and the Check and ServiceFee types are
                // fixed, so these four values from the request are always overwritten.
                model.Opinion = CheckActionTypeDBMap.ToDBString(checkActionType);
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Check;
                model.CoObjectType = CrmBizObjectType.ServiceFee;
                // The opinion is saved before any notification is sent, so a later send failure
                // leaves the check stored while the caller receives an error.
                new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).Save(model);
                // AppMessageInit may null the message; only a kept message gets its AppKey
                // replaced with the WeiXinApp_DoWork literal.
                AppMessageInit(model.CoObjectID, ref wxmessageinfo);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.AppKey = "WeiXinApp_DoWork";
                }
                CrmMsgSendResult result = new CrmMsgSendResult();
                var manager = new ServiceManager(CurrentUserInfo);
                manager.ServiceFeeCheckSend(model, ref result, wxmessageinfo);
                // When the IPlugin_BangWoBa service is registered, the record is reloaded after
                // the check is saved and, if its CheckStatus is now CheckPass,
                // SyncModifyBangWoBaInterunit is called for it. CheckStatus.Value throws on a null
                // status, and that exception is returned as JSON.
                if (OutSidePlugInterfaceManager.Manager.Instance.CheckServiceExists(typeof(IPlugin_BangWoBa)))
                {
                    var detail=manager.GetServiceFeeDetails(Convert.ToInt32(model.CoObjectID));
                    if (detail != null)
                    {
                        if (detail.CheckStatus.Value == CheckStateType.CheckPass)
                        {
                            ZalvoLio.OutSidePlugInterfaceManager.Manager.Instance.BangWoBa.SyncModifyBangWoBaInterunit(Convert.ToInt32(model.CoObjectID), this.CurrentUserInfo);
                        }
                    }
                    }
                // Send errors are joined one per line and thrown so the catch returns them through
                // CrmJson; the saved opinion and any sync already done are not rolled back here.
                if (!result.IsOk)
                {
                    throw new BusinessException(string.Join("\n", result.Errors));
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        public ActionResult ServiceFeeValidateTimeForCheck(string CoObjectID)
        {
            try
            {
                // Returns the message string from ServiceFeeCheckValidation as JSON for the given
                // CoObjectID.
                string errorMessages = new ServiceManager(this.CurrentUserInfo).ServiceFeeCheckValidation(CoObjectID);
                return CrmJson(errorMessages);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
        #region 签收
        [HttpGet]
        public ActionResult ServiceFeeSignOperation(int id, DateTime? lastModifyDate)
        {
            try
            {
                ViewBag.lastModifyDate = lastModifyDate;
                AppViewBagSet();
                // The participant entry's CoObjectID is converted to the fee id; Convert.ToInt32
                // throws on non-numeric text and turns a null string into 0.
                var detail = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).GetDetails(id);
                var service = new ServiceManager(CurrentUserInfo).GetServiceFeeDetails(Convert.ToInt32(detail.CoObjectID));
                // A fee with no CheckStatus is presented to the view as CheckPass.
                ViewBag.CheckState = service.CheckStatus.HasValue ? service.CheckStatus.Value : CheckStateType.CheckPass;
                return View(detail);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult ServiceFeeSignOperationSave(FlowCoEmployeeInfo model, SignActionType signActionType, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // Follows the same order as the check save, with the Sign type and
                // SignActionTypeDBMap, and no plugin sync afterwards.
                model.Opinion = SignActionTypeDBMap.ToDBString(signActionType);
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Sign;
                model.CoObjectType = CrmBizObjectType.ServiceFee;
                new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).Save(model);
                AppMessageInit(model.CoObjectID, ref wxmessageinfo);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.AppKey = "WeiXinApp_DoWork";
                }
                CrmMsgSendResult result = new CrmMsgSendResult();
                new ServiceManager(CurrentUserInfo).ServiceFeeSignSend(model, ref result,wxmessageinfo);
                if (!result.IsOk)
                {
                    throw new BusinessException(string.Join("\n", result.Errors));
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
        #region 变更审签人
        [HttpPost]
        [CrmHandleError]
        public ActionResult ServiceFeeRelationObjectOperation(RelationInfo relation, string serviceFeeId, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // Replaces the record's checkers and signers with those in relation, then notifies
                // only the employees who were not participants before.
                var fManager = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo);
                var manager = new ServiceManager(CurrentUserInfo);
                var service = manager.GetServiceFeeDetails(Convert.ToInt32(serviceFeeId));
                // The old lists are read before RelationObject changes the participants, so the
                // filters below compare against the state prior to the change.
                List<FlowCoEmployeeInfo> oldChecks = fManager.GetList(serviceFeeId, FlowCoEmployeeType.Check);
                List<FlowCoEmployeeInfo> oldSigneds = fManager.GetList(serviceFeeId, FlowCoEmployeeType.Sign);
                fManager.RelationObject(relation, serviceFeeId);
                List<string> empTypeIds = new List<string>();
                CrmMsgSendResult result = new CrmMsgSendResult();
                AppMessageInit(serviceFeeId, ref wxmessageinfo);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.AppKey = "WeiXinApp_DoWork";
                }
                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                {
                    // Example: Auditor "a,b,,c" with b already a checker gives ["a","c"];
                    // RemoveEmptyEntries drops the empty item.
                    var check = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (check != null && check.Length > 0)
                        empTypeIds = check.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                    if (empTypeIds.Count > 0)
                        manager.AddServiceFeeSendCheck(empTypeIds, service, ref result, wxmessageinfo);
                }
                if (!string.IsNullOrWhiteSpace(relation.Signed))
                {
                    var sign = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (sign != null && sign.Length > 0)
                        empTypeIds = sign.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                    if (empTypeIds.Count > 0)
                        manager.AddServiceFeeSendSign(empTypeIds, service, ref result, wxmessageinfo);
                }
                // Errors from both sends collect in one result and are reported together.
                if (!result.IsOk)
                {
                    throw new BusinessException(string.Join("\n", result.Errors));
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ServiceFeeRelationAddObject(string serviceFeeId, FlowCoEmployeeType flowType, RelationInfo relation, string comment, string flowSubType, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // Adds checkers or signers, writes a comment that names the newcomers, then
                // notifies them the same way ServiceFeeRelationObjectOperation does.
                var fManager = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo);
                List<FlowCoEmployeeInfo> oldChecks = fManager.GetList(serviceFeeId, FlowCoEmployeeType.Check);
                List<FlowCoEmployeeInfo> oldSigneds = fManager.GetList(serviceFeeId, FlowCoEmployeeType.Sign);
                var empMag = new EmployeeManager(CurrentUserInfo);
                string EmployeeNames = string.Empty;
                // The names come from Auditor when it is non-empty, otherwise from Signed. With
                // both null or empty, Split is called on null and the exception is returned as
                // JSON.
                List<string> comIds = (string.IsNullOrEmpty(relation.Auditor) ? relation.Signed : relation.Auditor).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!string.IsNullOrEmpty(relation.Auditor))
                {
                    // Existing participants are removed so the comment names only newcomers;
                    // List.Remove drops just the first match, so an id listed twice keeps one
                    // copy.
                    foreach (var item in oldChecks)
                    {
                        comIds.Remove(item.EmployeeTypeID);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(relation.Signed))
                    {
                        foreach (var item in oldSigneds)
                        {
                            comIds.Remove(item.EmployeeTypeID);
                        }
                    }
                }
                string[] empTypeIds = comIds.ToArray();
                if (empTypeIds.Length > 0)
                {
                    List<EmployeeInfo> employees = empMag.GetEmployees(empTypeIds);
                    // At most three names are joined, and a longer list ends with 等. Example: five
                    // employees A to E give "A,B,C等" and two give "A,B", in the order GetEmployees
                    // returns them.
                    if (employees.Count > 3)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            EmployeeNames += employees[i].Name + ",";
                        }
                        EmployeeNames = EmployeeNames.TrimEnd(new char[] { ',' }) + "等";
                    }
                    else
                    {
                        for (int i = 0; i < employees.Count; i++)
                        {
                            EmployeeNames += employees[i].Name + ",";
                        }
                        EmployeeNames = EmployeeNames.TrimEnd(new char[] { ',' });
                    }
                }
                fManager.RelationAddObject(flowType, relation, serviceFeeId);
                // flowSubType "101" switches the wording from inviting to replacing oneself, and
                // flowType alone picks 审批 or 签收. Example: user U, subtype "101", names "A" and
                // Check give "U更换自己为A审批：" followed by a newline.
                string title = CurrentUserInfo.Name + (flowSubType == "101" ? "更换自己为" : "邀请") + EmployeeNames + (flowType == FlowCoEmployeeType.Check ? "审批" : "签收") + "：\n";

                // comment is URL-decoded with Server.UrlDecode before being appended after the
                // title line.
                CommentManager.Instance.Add(new CommentInfo()
                {
                    CoObjectType = CrmBizObjectType.ServiceFee,
                    CoObjectTypeId = serviceFeeId,
                    Content = title + Server.UrlDecode(comment),
                    CreatorTypeID = CurrentUserInfo.TypeID
                });
                AppMessageInit(serviceFeeId, ref wxmessageinfo);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.AppKey = "WeiXinApp_DoWork";
                }
                var manager = new ServiceManager(CurrentUserInfo);
                // The fee is loaded after RelationAddObject, while the filters below still compare
                // against oldChecks and oldSigneds read before that call.
                var service = manager.GetServiceFeeDetails(Convert.ToInt32(serviceFeeId));
                List<string> empTypeIds2 = new List<string>();
                CrmMsgSendResult result = new CrmMsgSendResult();
                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                {
                    var check = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (check != null && check.Length > 0)
                        empTypeIds2 = check.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                    if (empTypeIds2.Count > 0)
                        manager.AddServiceFeeSendCheck(empTypeIds2, service, ref result, wxmessageinfo);
                }
                if (!string.IsNullOrWhiteSpace(relation.Signed))
                {
                    var sign = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (sign != null && sign.Length > 0)
                        empTypeIds2 = sign.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                    if (empTypeIds2.Count > 0)
                        manager.AddServiceFeeSendSign(empTypeIds2, service, ref result, wxmessageinfo);
                }
                // Errors from the check and sign sends are reported together; the added
                // participants and the comment stay saved.
                if (!result.IsOk)
                {
                    throw new BusinessException(string.Join("\n", result.Errors));
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
    
        public List<ServiceFeeItem> GetServiceFeeItemsForWarning(string InterunitTypeId, string ProductTypeId)
        {
            // Forwards both ids unchanged to ServiceManager.GetServiceFeeItemsForWarning and
            // returns its item list without wrapping it in CrmJson.
            return new ServiceManager(this.CurrentUserInfo).GetServiceFeeItemsForWarning(InterunitTypeId, ProductTypeId);
        }
    }
}
