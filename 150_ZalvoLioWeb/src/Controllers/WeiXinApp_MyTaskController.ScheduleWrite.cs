/*
 * Builds the mobile form for writing a new schedule entry. It resolves the chosen schedule style
 * and its template fields, pre-fills any linked co-object, and loads module and operation rights.
 * It also sets up a default no-remind reminder, collects the user's favorite cooperation
 * receivers, and works out the allowed date window. Everything reaches the view through ViewBag
 * entries alongside an empty ScheduleDetailInfo. Any exception, including the rights exception
 * raised here, becomes a redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Business.MyTask;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Web.Models;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.WeiXinWeb;
using System.Data;
using ZalvoLio.PubBusiness.UserFavorite;


namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
    {
        public ActionResult ScheduleWrite(string styleId, CoObjectTypeInfo coObjectType)
        {
            try
            {
                // Default return link to the ScheduleOwn page; it is replaced by coObjectType.Url
                // when a co-object type with a value is passed in.
                ViewBag.Url = GetWeiXinUrl("ScheduleOwn", null);
                if (!UserExists())
                {
                    // Returning null stops before any further ViewBag data is prepared, so no view
                    // is rendered for an unknown user.
                    return null;
                }
                // The style is matched by comparing its ID as text with styleId, so styleId "5"
                // matches the style whose ID is 5; with no match the style name shown is an empty
                // string.
                ScheduleStyleInfo scheduleStyle = new ScheduleTemplateManager(CurrentUserInfo).GetAllScheduleStyle().List.Find(p => p.ID.Value.ToString() == styleId);
                ViewBag.styleName = scheduleStyle == null ? "" : scheduleStyle.Name;
                // The template is looked up by the same styleId, independently of the style match
                // above, so a style can be found while the template is not, or the other way
                // round.
                CRMSystemTemplateInfo template = new ScheduleTemplateManager(CurrentUserInfo).GetTemplate(styleId);
                if (template != null)
                {
                    var resultFields = new TemplateFieldManager(CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.Schedule,
                        FieldType = FieldTemplateFieldType.FieldTemplateField,
                        TemplateId = template.TempletID,
                        TemplateUsedType = FieldTemplateUsedType.Schedule,
                    }, null);
                    ViewBag.tempFields = resultFields;
                    ViewBag.TemplateID = template.TempletID;
                }
                else
                {
                    // An empty list keeps tempFields non-null for the view; ViewBag.TemplateID is
                    // left unset in this case.
                    ViewBag.tempFields = new List<ConstDefineCustomSettingInfo>();
                }
                ViewBag.template = template;
                ViewBag.styleId = styleId;
                // A co-object is used only when its ObjectType has a value; interunit and linkman
                // types become a one-item list for their picker, and any other type is passed
                // whole.
                if (coObjectType != null && coObjectType.ObjectType.HasValue)
                {
                    var CoObject = new List<ControlDataInfo>() { 
                    new ControlDataInfo(){Text=coObjectType.Name,Value=coObjectType.TypeId}
                    };
                    if (coObjectType.ObjectType.Value == CrmBizObjectType.ResouInterunit)
                    {
                        ViewBag.CoInterunit = CoObject;
                    }
                    else if(coObjectType.ObjectType.Value == CrmBizObjectType.ResouLinkman)
                    {
                        ViewBag.CoLinkman = CoObject;
                    }
                    else
                    {
                        ViewBag.OtherCoObject = coObjectType;
                    }
                    ViewBag.Url = coObjectType.Url;
                }
                // If the BaiDuMapKey setting is missing, the indexer yields null and ToString
                // throws, which the catch below turns into an error-page redirect.
                ViewBag.MapKey = System.Configuration.ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();

                #region 取得权限

                ModuleValidateManager moduleValidateManager = ModuleValidateManager.Instance;
                HashSet<SoftWareMoudle> modules = moduleValidateManager.ModulesOfHasRight(base.CurrentUserInfo.TypeID);
                ViewBag.EnabledKH = modules.Contains(SoftWareMoudle.KH);
                ViewBag.EnabledMB = modules.Contains(SoftWareMoudle.MB);
                ViewBag.EnabledXS = modules.Contains(SoftWareMoudle.XS);
                ViewBag.IsEssenceCRM = moduleValidateManager.IsEssenceCRM;

                RightManager rtm = new RightManager(CurrentUserInfo);
                OperationRightType rightType = rtm.GetOperationRight(RightModuleOpType.ScheduleOper);
                // Adding an interunit is allowed only when the Add flag is set in the returned
                // rights bit mask; other flags in the mask are ignored by this check.
                ViewBag.AddInterunit = (rtm.GetOperationRight(RightModuleOpType.ScheduleAndMemoAddInterunit) & OperationRightType.Add)
                    == OperationRightType.Add;
                ViewBag.hasMobile = RightHelper.SmsEnable();
                #endregion 取得权限

                ScheduleDetailInfo info = new ScheduleDetailInfo() { };
                ObjectRemindMessageInfo remindMessageInfo = null;
                //任务日程设置信息
                var taskSetSchemeManager = new TaskSetSchemeManager(CurrentUserInfo);
                ViewBag.MinDate = string.Empty;
                ViewBag.MaxDate = string.Empty;

                // The view-rights check runs after the ViewBag setup above, so a user without
                // rights still hits the queries above before the exception sends them to the error
                // page with this message.
                if (rtm.GetViewRight(RightModuleViewType.SchedulePlanType) == ViewRightType.None)
                {
                    throw new CrmRightException("对不起，您没有权限。");
                }
                info.Status = TaskCompleteStateType.UnStart;
                info.IsOpen = true;
                info.IsRemind = false;
                info.IsRemindToMobile = false;
                info.BeginRemindDate = info.BeginDate;
                info.EndRemindDate = info.EndDate;
                // remindMessageInfo is still null at this point, so the default reminder is always
                // used: no remind type, with a window from now to 30 minutes later.
                if (remindMessageInfo == null)
                {
                    remindMessageInfo = new ObjectRemindMessageInfo()
                    {
                        RemindSubject = "",
                        RemindDescription = "",
                        UseRemindType = 0,
                        RemindDate = DateTime.Now,
                        AdvanceDay = null,
                        AdvanceHours = null,
                        AdvanceMinute = null,
                        IsInterval = false,
                        IntervalMinute = null,
                        BeginRemindDate = DateTime.Now,
                        EndRemindDate = DateTime.Now.AddMinutes(30),
                        RemindType = RemindType.NoRemind,
                        IsOverRemind = false,
                        RemindDay = 1,
                        RemindYear = 1,
                        RemindMonth = 1,
                        RemindWeek = 1,
                        RemindWeekSpace = 1,
                    };
                }
                ViewBag.RemindMessage = remindMessageInfo;

                var receiverLst = new List<ControlDataInfo>();

                var favoriteData = new UserExperienceManager(base.CurrentUserInfo).GetUserFavoriteData(CrmBizObjectType.Schedule, string.Empty, FavoriteDataType.SchedulCooperation);

                if (favoriteData != null)
                {
                    // Favorite items are read by reflection on their Name and TypeId properties;
                    // an item lacking either property makes GetProperty return null and the
                    // following GetValue call throw.
                    foreach (dynamic item in favoriteData)
                    {
                        Type itemType = item.GetType();
                        var propNameInfo = itemType.GetProperty("Name");
                        var itemName = propNameInfo.GetValue(item, null);
                        var propIdInfo = itemType.GetProperty("TypeId");
                        var itemId = propIdInfo.GetValue(item, null);

                        receiverLst.Add(new ControlDataInfo() { Text = itemName, Value = itemId });
                    }
                }

                ViewBag.ReceiverLst = receiverLst;

                // MinDate and MaxDate stay empty strings unless a rule below sets them, meaning no
                // lower or upper bound on the date.
                var actConfig = SystemConfigManager.Create<ActionConfigInfo>(true);
                var taskConfig = taskSetSchemeManager.GetTaskSetSchemeInfo(CurrentUserInfo.TypeID);
                if (taskConfig != null)
                {

                    // When the scheme's TaskDefaultSetting is true, the system-wide action config
                    // decides the window; otherwise the scheme's own flags apply, and a null flag
                    // leaves that bound empty.
                    if (taskConfig.TaskDefaultSetting.HasValue && taskConfig.TaskDefaultSetting.Value)
                    {
                        if (actConfig.ScheduleIsUpAdd)
                        {
                            // For example, ScheduleUpAddDay of 3 sets MaxDate to today plus 3 days
                            // as yyyy-MM-dd; a null day count gives today itself.
                            ViewBag.MaxDate = DateTime.Today.AddDays(actConfig.ScheduleUpAddDay ?? 0).ToString("yyyy-MM-dd");
                        }
                        if (actConfig.ScheduleIsDownAdd)
                        {
                            // The day count is negated, so ScheduleDownAddDay of 2 sets MinDate to
                            // two days before today.
                            ViewBag.MinDate = DateTime.Today.AddDays(actConfig.ScheduleDownAddDay.HasValue ? -actConfig.ScheduleDownAddDay.Value : 0).ToString("yyyy-MM-dd");
                        }
                    }
                    else
                    {
                        if (taskConfig.ScheduleIsUpAdd.HasValue)
                        {
                            if (taskConfig.ScheduleIsUpAdd.Value)
                            {
                                ViewBag.MaxDate = DateTime.Today.AddDays(taskConfig.ScheduleUpAddDay ?? 0).ToString("yyyy-MM-dd");
                            }
                        }
                        if (taskConfig.ScheduleIsDownAdd.HasValue)
                        {
                            if (taskConfig.ScheduleIsDownAdd.Value)
                            {
                                ViewBag.MinDate = DateTime.Today.AddDays(taskConfig.ScheduleDownAddDay.HasValue ? -taskConfig.ScheduleDownAddDay.Value : 0).ToString("yyyy-MM-dd");
                            }
                        }
                    }
                }
                else
                {
                    // With no task scheme for the user's type, the system-wide action config is
                    // used, the same as when the scheme defers to it.
                    if (actConfig.ScheduleIsUpAdd)
                    {
                        ViewBag.MaxDate = DateTime.Today.AddDays(actConfig.ScheduleUpAddDay ?? 0).ToString("yyyy-MM-dd");
                    }
                    if (actConfig.ScheduleIsDownAdd)
                    {
                        ViewBag.MinDate = DateTime.Today.AddDays(actConfig.ScheduleDownAddDay.HasValue ? -actConfig.ScheduleDownAddDay.Value : 0).ToString("yyyy-MM-dd");
                    }
                }

                ViewBag.ScheduleDetailUrl = GetWeiXinUrl("ScheduleDetail", null);

                // The model is the freshly built ScheduleDetailInfo with Status UnStart, IsOpen
                // true and both remind flags off.
                return View(info);
            }
            catch (Exception ex)
            {
                // Every failure, including the rights exception, is reduced to its message text
                // for the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
