/*
 * Renders the HTML pieces that the WeChat app pages load: edit forms for a product row or
 * service-fee row, an employee panel for a related object, a map location picker, and a
 * standard-flow approval page. Each action first calls UserExists and stops early when it fails.
 * Otherwise it puts the request values and looked-up lists into ViewBag and renders a view. Only
 * the location and flow-check actions catch exceptions, turning them into a redirect to the error
 * page that carries the exception message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Frame.Common;
using ZalvoLio.PubBusiness.IErpDataChange;
using ZalvoLio.Business.ServiceManage;
using System.Web.Script.Serialization;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.OpenXml;
using ZalvoLio.Business.Flow;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.CoObject;
using System.Configuration;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.PubBusiness.ProductModules;
namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 相关实体操作通用模块
    /// </summary>
    public partial class WeiXinApp_CommonController : CRMWeiXinBaseController
    {

        /// <summary>
        /// 修改产品
        /// </summary>
        /// <param name="rowId">行号</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetUpdateProductHtml(CrmBizObjectType objectType, int rowId, string style, string typeId)
        {
            // ASP.NET MVC turns a null ActionResult into an empty response, so a caller without a
            // user gets no markup at all.
            if (!UserExists())
            {
                return null;
            }
            ViewBag.RowID = rowId;
            ViewBag.CoObject = objectType;
            // Because the parameter is declared out, ServiceCommonFileds must assign it, so this
            // empty list is replaced rather than added to.
            List<ConstDefineCustomSettingInfo> detailFields = new List<ConstDefineCustomSettingInfo>();
            ServiceCommonFileds(objectType, style, out detailFields);
            // The product choices are narrowed by both typeId and objectType, so the edit form
            // lists the same products the add form would.
            ViewBag.checkProductList = new ProductManager(CurrentUserInfo).GetProductList(typeId, objectType);
            // Reuses the add-product view for editing; ViewBag.RowID tells the view which existing
            // row the form fills, and detailFields holds the custom fields that ServiceCommonFileds fills
            // by reference.
            return View("GetAddProductHtml", detailFields);
        }

        /// <summary>
        /// 修改费用项
        /// </summary>
        /// <param name="rowId">行号</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetUpdateServiceFeeHtml(int rowId, string typeId)
        {
            if (!UserExists())
            {
                return null;
            }
            // The edit reuses the add-fee view, and the row number tells that view which existing
            // row it is filling.
            ViewBag.RowID = rowId;            
            ViewBag.ServiceFeeTypeList = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.CostBookFeeType, CurrentUserInfo).GetList().List;
            // The fee data is always looked up under ServiceLaborCost, whatever object the row
            // belongs to; only typeId comes from the caller.
            ViewBag.ServiceFeeData = new ServiceManager(CurrentUserInfo).GetServiceFeeByCoObject(CrmBizObjectType.ServiceLaborCost, typeId);            
            ViewBag.NullShowFirst = false;
            return View("GetAddServiceFeeHtml");
        }

        /// <summary>
        /// 相关实体面板数据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetSysPanelHtml(string employeeTypeId, CrmBizObjectType objType, string objTypeId, string objCreatorName, string objCreateDate, string objSubject)
        {
            if (!UserExists())
            {
                return null;
            }
            ViewBag.EmployeeTypeId = employeeTypeId;
            ViewBag.ObjType = objType;
            ViewBag.ObjTypeId = objTypeId;
            // Creator name, date and subject come URL-encoded in the query string and are decoded
            // so the view shows plain text; the date stays a string.
            ViewBag.ObjCreatorName = Server.UrlDecode(objCreatorName);
            ViewBag.ObjCreateDate = Server.UrlDecode(objCreateDate);
            ViewBag.ObjSubject = Server.UrlDecode(objSubject);
          
           
            #region 解析用户Html
            // This lookup uses UserHelper.CurrentUser, while the other actions pass
            // CurrentUserInfo to their managers.
            EmployeeInfo eInfo = new EmployeeManager(ZalvoLio.Web.UserHelper.CurrentUser).GetEmployeeInfoByTypeId(employeeTypeId);
           
          
            #endregion

            return View(eInfo);
        }

        [HttpGet]
        public ActionResult SelectLoaction(string address, float longitude = 0, float latitude = 0)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }
                // The address is decoded, but longitude and latitude are bound as floats and
                // default to 0 when omitted.
                ViewBag.InterunitAddress = Server.UrlDecode(address);
                ViewBag.Longitude = longitude;
                ViewBag.Latitude = latitude;
                ViewBag.DisabledWeiXin = true;
                // If the key is missing, AppSettings returns null and ToString throws, so the
                // catch below sends the user to the error page.
                ViewBag.MapKey = System.Configuration.ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
            return View();
        }

        [HttpGet]
        public ActionResult CrmObjectStandardFlowCheck(CrmBizObjectType obj, int flowId, DateTime? lastModifyDate)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }
                SetStandardFlowInfo(obj);
                ViewBag.lastModifyDate = lastModifyDate;
                // The flow record's CoObjectID is the key for the fee lookups below.
                FlowCoEmployeeInfo coInfo = new FlowCoEmployeeManager(obj, CurrentUserInfo).GetDetails(flowId);
                // Validation data and the fee model are loaded only for fee flows; other object
                // types get just the flow details.
                if (obj == CrmBizObjectType.Fee)
                {
                    FeeManager feeBase = new FeeManager(CurrentUserInfo);
                    ViewBag.CheckBeforeValidationDataSet = feeBase.GetFeeCheckBeforeValidation(coInfo.CoObjectID);
                    ViewBag.FeeModel = feeBase.GetFeeDetails(coInfo.CoObjectID);
                }

                // A full view path is needed because the view's name differs from this action's
                // name.
                return View("~/Views/WeiXinApp_Common/WeiXinStandardFlowCheck.cshtml", coInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

    }
}
