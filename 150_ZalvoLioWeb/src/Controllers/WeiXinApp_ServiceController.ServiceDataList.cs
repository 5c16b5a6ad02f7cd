/*
 * Serves the WeChat mobile pages for service records. A GET list page puts date range, style
 * filter, paging state and related action URLs into ViewBag. A POST action returns one page of
 * service rows, or all pages up to the current one at once. A subject picker lists the service
 * style enum items. An add form is prefilled from the logged-in user and an optional interunit
 * object. Every action catches exceptions and sends their message to RedirectToErrorPage; the GET
 * actions return null when UserExists fails.
 */
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Common.UIControls;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.WeiXinWeb;
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.UserHome;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.WeixinFWH;
using ZalvoLio.Frame.Const;
using ServiceInfo = ZalvoLio.Model.ServiceInfo;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.ERP;


namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_ServiceController : CRMWeiXinAppBaseController
    {

        /// <summary>
        /// 服务关注沟通记录列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceAttentionList(int lastPageIndex, bool loadLastBeforeData, DateTime s_time, DateTime e_time, string styleTypeId, string styleTypeName)
        {
            try
            {
                // With no user, the action returns null instead of a view or the error page.
                if (!UserExists())
                {
                    return null;
                }
                ViewBag.LastPageIndex = lastPageIndex;
                ViewBag.LoadLastBeforeData = loadLastBeforeData;
                // Only the date part is kept, so a time of day on s_time or e_time is dropped
                // before it reaches the view.
                ViewBag.STime = s_time.ToString("yyyy-MM-dd");
                ViewBag.ETime = e_time.ToString("yyyy-MM-dd");
                // A missing styleTypeId becomes an empty string, so the view always gets a string
                // and never null.
                ViewBag.StyleTypeId = styleTypeId == null ? "" : styleTypeId.Trim();
                // The name is URL-decoded here before it is stored.
                ViewBag.styleTypeName = Server.UrlDecode(styleTypeName);
                ViewBag.ClickOtherUrl = GetWeiXinUrl("ServiceAllList",null);
                ViewBag.ServiceDetailUrl = GetWeiXinUrl("ServiceDetail", null);
                ViewBag.AddServiceUrl = GetWeiXinUrl("AddService", null);
                return View();
            }
            catch (Exception exc)
            {
                return RedirectToErrorPage(exc.Message);
            }
        }

        /// <summary>
        /// 获取服务列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="isAttention"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="LoadLastBeforeData"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult ServiceDataList(ServiceFilter filter, int isAttention, int pageIndex, int pageSize, bool LoadLastBeforeData = false)
        {
            try
            {
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                // EnabledKH is set from whether the KHGL module is valid for the current user's
                // TypeID.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KHGL, CurrentUserInfo.TypeID);
                // ViewBag has already stored the caller's pageIndex and pageSize, so the view sees
                // the original paging even when the query below is widened.
                if (LoadLastBeforeData)
                {
                    // The query turns into one page that covers every row through the requested
                    // page. For example, pageIndex 3 and pageSize 10 become pageIndex 1 and
                    // pageSize 30.
                    pageSize = (pageIndex  * pageSize);
                    pageIndex = 1;
                }
                // isAttention 0 or 1 is passed on to GetTreatOrAllExcutorList. 2 uses
                // GetServiceList without it. Any other value throws, and the catch below turns
                // that into the error page.
                if (isAttention == 0 || isAttention == 1)
                {
                    return View(new ServiceManager(CurrentUserInfo).GetTreatOrAllExcutorList(filter, isAttention, pageIndex, pageSize));
                }
                else if (isAttention == 2)
                {
                    return View(new ServiceManager(CurrentUserInfo).GetServiceList(filter, pageIndex, pageSize));
                }
                else
                {
                    throw new Exception("未知查询类型。");
                }
            }
            catch (Exception exc)
            {
                return RedirectToErrorPage(exc.Message);
            }
        }

        public ActionResult SelectServiceSubject()
        {
            try
            {
                // The list holds the items of the ETServiceStyle enum type, which the view shows
                // for picking.
                ListAndTotalCount<EnumItemInfo<EnumType>> enumItems = ZalvoLio.Common.UIControls.CrmCommonWidgets.GetEnumItemList(EnumType.ETServiceStyle);
                return View(enumItems);
            }
            catch (Exception exc)
            {
                return RedirectToErrorPage(exc.Message);
            }
        }

        /// <summary>
        /// 添加服务
        /// </summary>
        /// <param name="style"></param>
        /// <param name="coObjectType"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AddService(string style, CoObjectTypeInfo coObjectType)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }
                ViewBag.CoObjectType = coObjectType;


                LoginUserInfo currentUserInfo = CurrentUserInfo;
                new RightManager(currentUserInfo).HasOperationRight(RightModuleOpType.Service, OperationRightType.EditAll);
                // The new record is prefilled with the current user's department and name as
                // executor, with the request date set to now.
                ServiceInfo service = new ServiceInfo();
                service.Style = style;
                service.Department = currentUserInfo.DepartmentTypeId;
                service.DepartmentName = currentUserInfo.DepartmentName;
                service.ExcutorTypeID = currentUserInfo.TypeID;
                service.ExcutorName = currentUserInfo.Name;
                service.RequestDate = DateTime.Now;
                #region 联系人、客户、机会、产品、项目初始化必须填写
                if (coObjectType != null)
                {
                    if (coObjectType.ObjectType.HasValue)
                    {
                        // Only an InterUnit object with a non-blank TypeId and Name fills the
                        // interunit fields. Other object types leave the service unchanged here.
                        if (coObjectType.ObjectType == CrmBizObjectType.InterUnit && !String.IsNullOrWhiteSpace(coObjectType.TypeId) && !String.IsNullOrWhiteSpace(coObjectType.Name))
                        {
                            service.InterunitTypeID = coObjectType.TypeId;
                            service.InterunitName = coObjectType.Name;
                        }
                    }
                }
                #endregion
                // ServiceCommon builds the response from the prefilled service and the same
                // coObjectType, which may be null.
                return ServiceCommon(service, coObjectType);
            }
            catch (Exception exc)
            {
                return RedirectToErrorPage(exc.Message);
            }
        }
    }
}
