/*
 * Both actions build mobile service pages for the current user. They return null when UserExists
 * fails, and they send any exception's message to RedirectToErrorPage. AddProcess takes a service
 * type id. It loads that service, picks a field template from the service's Style, and fills
 * ViewBag with the form fields, the user's favorite receivers and the schedule preference.
 * ServiceFeeDetail parses its id as an integer to load fee details and work out audit and sign
 * rights, and passes the fee info to the view as its model.
 */
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Frame.Const;
using ServiceInfo = ZalvoLio.Model.ServiceInfo;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Web.Models;
using ZalvoLio.WeiXinWeb;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Configuration;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 新增服务
    /// </summary>
    public partial class WeiXinApp_ServiceController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 新增服务
        /// </summary>
        [HttpGet]
        public ActionResult AddProcess(string typeId)
        {
            // Every exception here, including the one thrown for a blank typeId, becomes an error
            // page showing the exception's message.
            try
            {
                // A null ActionResult lets MVC send an empty response instead of a view.
                if (!UserExists())
                    return null;
                // The indexer returns null for a missing key, so ToString would throw and lead to
                // the error page.
                ViewBag.MapKey = ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();
                ViewBag.ServiceDetailUrl = base.GetWeiXinUrl("ServiceDetail");
                // A null, empty or whitespace typeId reaches the else branch and throws, so the
                // user sees the "may have been deleted" message.
                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    ViewBag.serviceTypeId = typeId;
                    ServiceManager serviceMgr = new ServiceManager(CurrentUserInfo);
                    //获取服务详细信息
                    ServiceInfo serviceInfo = serviceMgr.GetServiceDetails(typeId);
                    //获取模板ID
                    int templateId = serviceMgr.GetServiceTemplateID(serviceInfo.Style);
                    //获取模板信息
                    List<ConstDefineCustomSettingInfo> lstFieldSetting = new TemplateFieldManager(CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter
                    {
                        CobjectType = CrmBizObjectType.SERVICE,
                        TemplateUsedType = FieldTemplateUsedType.AppForm,
                        TemplateId = templateId
                    });
                    //处理过程
                    ViewBag.processField = lstFieldSetting;
                    //服务费用
                    ViewBag.ServiceFeeField = lstFieldSetting.Find(item => item.CoTableField == "ServiceFeeAll");

                    ViewBag.ServiceSubject = serviceInfo.Subject;
                    ViewBag.Interunit = serviceInfo.InterunitTypeID;
                    // This flag depends on whether the attendance-schedule module is valid for the
                    // current user's TypeID.
                    ViewBag.EnableSchedule =  ModuleValidateManager.Instance.IsValid(SoftWareMoudle.WorkAttendanceSchedule, CurrentUserInfo.TypeID);

                    //接收人
                    List<ControlDataInfo> receiverLst = new List<ControlDataInfo>();
                    ZalvoLio.PubBusiness.UserFavorite.UserExperienceManager uem = new UserExperienceManager(CurrentUserInfo);
                    var replyObjLst = uem.GetUserFavoriteData(CrmBizObjectType.ServiceReplier, "", FavoriteDataType.Receiver);
                    // With no stored favorites, ReceiverLst stays an empty list rather than null.
                    if (replyObjLst != null)
                    {
                        foreach (dynamic replyObj in replyObjLst)
                        {
                            // Name and TypeId are read by reflection, so an item lacking either
                            // property makes GetProperty return null and GetValue throw.
                            Type replierType = replyObj.GetType();
                            receiverLst.Add(new ControlDataInfo()
                            {
                                Text = replierType.GetProperty("Name").GetValue(replyObj, null),
                                Value = replierType.GetProperty("TypeId").GetValue(replyObj, null)
                            });
                        }
                    }
                    ViewBag.ReceiverLst = receiverLst;
                    string toSchedule = uem.GetUserFavoriteSingleData(CrmBizObjectType.Schedule, "", FavoriteDataType.ToSchedule);
                    // When no preference is stored, "0" is used as the default.
                    ViewBag.ToSchedule = toSchedule == null ? "0" : toSchedule;
                    return View();
                }

                else
                    throw new Exception("服务TypeID不存在，它可能已被删除。");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 服务费用详细的服务处理过程
        /// </summary>
        [HttpGet]
        public ActionResult ServiceFeeDetail(string typeId)
        {
            try
            {
                if (!UserExists())
                    return null;

                // A non-numeric typeId makes Convert.ToInt32 throw a FormatException, while a null
                // one converts to 0.
                ServiceFeeInfo serviceFeeInfo = new ServiceManager(CurrentUserInfo).GetServiceFeeDetails(Convert.ToInt32(typeId));
                
                RightManager objManager = new RightManager(CurrentUserInfo);
                int operationRight = 0;
                string creatorTypeId = "";
                objManager.GetSingleRecordRight(CrmBizObjectType.ServiceFee, RightModuleOpType.CheckAndCofirm, RightModuleViewType.PC, typeId, out operationRight, out creatorTypeId);
                // The returned integer is a bit set, and each flag below is true only when all of
                // that flag's bits are present.
                OperationRightType objOpRight = (OperationRightType)operationRight;
                ViewBag.isCheck = ((objOpRight & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((objOpRight & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                // The same parsed id and fee info are passed here before serviceFeeInfo is handed
                // to the view.
                this.GetServiceFeeRelationCheckSign(Convert.ToInt32(typeId), serviceFeeInfo);
                
                return View(serviceFeeInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
