/*
 * ActivityCommon prepares the add/edit activity page for the model's activity style. It loads the
 * type template for StyleID and fills ViewBag and the model with values from it. For a new record
 * these are workflow settings, check and sign methods, auditors and signers. For a record whose
 * TypeID is already set, it runs the workflow, check/sign and annex loading instead. It then
 * builds the form field list, marking each field hidden, required or read-only for the current
 * workflow node. Two drop-down fields for check method and sign method are appended, the list is
 * sorted, and the AddActivity view is rendered.
 */
namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.Common;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Model;
    using ZalvoLio.PubBusiness.CommonBusiness;
    using ZalvoLio.PubBusiness.ERP;
    using ZalvoLio.PubBusiness.Template;
    using ZalvoLio.SystemInterfaces;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Script.Serialization;
    using ZalvoLio.Business.Flow;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.PubBusiness.Dict;
    using ZalvoLio.PubBusiness.IErpDataChange;
    using ZalvoLio.PubBusiness.Integral;
    using ZalvoLio.PubBusiness.Message;
    using ZalvoLio.PubBusiness.ProductModules;
    using ZalvoLio.PubBusiness.RightManage;
    using ZalvoLio.PubBusiness.TreeManage;
    using ZalvoLio.WeiXinWeb;
    using ZalvoLio.PubBusiness.OpenXml;
    using ZalvoLio.SystemAlertManage;
    
    /// <summary>
    /// 活动管理
    /// </summary>
    public partial class WeiXinApp_ActivityController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// Returns either the AddActivity view or, for a new activity with no style, a redirect to
        /// style selection.
        /// </summary>
        private ActionResult ActivityCommon(ActivityDetail model)
        {
            // An empty TypeID marks a new activity; an empty StyleID means no style has been
            // chosen yet.
            bool newAdd = string.IsNullOrEmpty(model.TypeID);
            bool noStyle = string.IsNullOrEmpty(model.StyleID);

            // Defaults are set first so the view finds every flow and description value even when
            // no template or flow applies.
            ViewBag.EnabledFlow = false;
            ViewBag.FlowID = 0;
            ViewBag.WFInstanceId = "";
            int curNodeId = 0;

            ViewBag.CurNodeStatus = 0;
            ViewBag.IsEnd = 0;

            // These lists are filled only from workflow node settings; when no flow applies they
            // stay empty, so no field is hidden or locked by them.
            List<string> hideGridFields = new List<string>();
            List<string> limitEditFields = new List<string>();
            List<string> canlimitEditFields = new List<string>();

            ViewBag.EnabledDesc = false;
            ViewBag.FormId = 0;

            #region 加载活动界面
            if (!noStyle)
            {

                ViewBag.ActivityListUrl = GetWeiXinUrl("ActivityList");
                ViewBag.ActivityDetailUrl = GetWeiXinUrl("ActivityDetail");
                ViewBag.AppKey = AppKey;
                ViewBag.AppName = AppName.ToString();
                // The template may be null, in which case templateId falls back to 0.
                TypeTemplateInfo template = new TypeTemplateManager(CurrentUserInfo).GetTypeTemplateDetails(model.StyleID, TypeTemplate.Comment);
                int templateId = template?.ID ?? 0;
                ViewBag.templateId = templateId;

                if (newAdd)
                {
                    // 根据活动类型获取活动流程
                    if ((template != null) && (template.EnabledFlow == true && template.FlowID > 0))
                    {
                        // Workflow is used only when the template enables it and has a positive
                        // FlowID.
                        ViewBag.EnabledFlow = true;
                        ViewBag.FlowID = template.FlowID;
                        WorkFlowManager flow = new WorkFlowManager(CurrentUserInfo);
                        int formID = 0;
                        int nodeforpower = 0;
                        string b_statusType = "";
                        // Called with an empty string as its first argument; it fills curNodeId,
                        // which the next call uses to get the hidden and locked fields for that
                        // node.
                        flow.GetFormIdByCurFlow("", ViewBag.FlowID, out formID, out curNodeId, out b_statusType, out nodeforpower);
                        flow.GetLimitFieldsByNodeForm(curNodeId, 0, out hideGridFields, out limitEditFields, out canlimitEditFields, CrmBizObjectType.Activity, template.ID??0);
                    }
                    if (template != null)
                    {
                        // A template with a non-zero ID supplies check and sign methods directly;
                        // otherwise the user's last activity is used, and failing that InAll and
                        // InnerMessage.
                        if (template.ID != null && template.ID != 0)
                        {
                            model.CheckType = template.OrderOfSign;
                            model.SignType = template.WayOfSendMessage;
                        }
                        else
                        {
                            // Looks up the most recent activity for the current user's TypeID to
                            // reuse its check and sign settings.
                            ActivityDetail activityDetail =new ZalvoLio.BLL.ActivityManager().GetActivityDetailOfMyLast(CurrentUserInfo.TypeID);
                            if (activityDetail != null)
                            {
                                model.CheckType = activityDetail.CheckType ?? CheckMethodType.InAll;
                                model.SignType = activityDetail.SignType ?? SignMethodType.InnerMessage;
                            }
                            else
                            {
                                model.CheckType = CheckMethodType.InAll;
                                model.SignType = SignMethodType.InnerMessage;
                            }
                        }
                        // Checkers and signers are copied as (TypeID, Name) pairs; when the
                        // template has none, the model's lists are left as they were.
                        if (template.Checker != null && template.Checker.Count > 0)
                        {
                            model.AuditorList = new List<KeyValuePair<string, string>>();
                            template.Checker.ForEach(p =>
                            {
                                model.AuditorList.Add(new KeyValuePair<string, string>(p.TypeID, p.Name));
                            });
                        }
                        if (template.Signer != null && template.Signer.Count > 0)
                        {
                            model.SignedList = new List<KeyValuePair<string, string>>();
                            template.Signer.ForEach(p =>
                            {
                                model.SignedList.Add(new KeyValuePair<string, string>(p.TypeID, p.Name));
                            });
                        }

                        // EnabledDesc is set to the opposite of the template's UseDes; FormId
                        // stays 0 unless UseForm is on and FormID is non-zero.
                        ViewBag.EnabledDesc = !template.UseDes;
                        ViewBag.FormId = (template.UseForm && template.FormID != null && template.FormID != 0) ? template.FormID : 0;
                    }

                    // When TempData carries a TypeId, the related-unit list starts with that
                    // single entry; otherwise it starts empty.
                    object typeId = TempData["TypeId"];
                    object name = TempData["Name"];
                    if (typeId != null)
                    {
                        ViewBag.interunitList = new List<ControlDataInfo>() { new ControlDataInfo() { Text = name.ToString(), Value = typeId.ToString() } };
                    }
                    else
                    {
                        ViewBag.interunitList = new List<ControlDataInfo>();
                    }
                }
                else
                {
                    // ViewBag.isChange is read as a bool here, so the caller must set it before an
                    // existing activity is shown.
                    if (ViewBag.isChange && template != null && template.ID.HasValue)
                    {
                        model.FormID = template.FormID;
                    }
                    RightManager rightManager = new RightManager(CurrentUserInfo);
                    // WorkFlowConsole fills curNodeId and the three field lists by reference,
                    // taking the place of the new-activity flow lookup above.
                    WorkFlowConsole(model.TypeID, rightManager, model, templateId, ref curNodeId, ref hideGridFields, ref limitEditFields, ref canlimitEditFields);
                    GetActivityRelationCheckSign(model.TypeID, false);

                    ViewBag.AnnexList = new AnnexManager(CurrentUserInfo).GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Activity, CobjectTypeID = model.TypeID });
                    // On edit, description and form use depend on the activity's own FormID, not
                    // the template's.
                    ViewBag.EnabledDesc = model.FormID.HasValue && model.FormID.Value != 0;
                    ViewBag.FormId = model.FormID;
                    // EnableCodeRule is set only on this edit path; it later locks the serial
                    // number field.
                    ViewBag.EnableCodeRule = true;
                }
            }
            #endregion
            else
            {
                //没有活动样式，提示选择
                if (newAdd)
                {
                    // An existing activity without a style is not redirected; it falls through and
                    // renders with the defaults set above.
                    return Redirect2Action("SelectActivityStyle");
                }
            }

            ViewBag.CurNodeId = curNodeId;
            // Module check for the current user's TypeID, passed to the view as a flag.
            ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH, CurrentUserInfo.TypeID);

            // Fetches the activity fields used by the add/edit UI, with the create-date and
            // modify-date tag names passed as a second list.
            List<ConstDefineCustomSettingInfo> activityFields = new TemplateFieldManager(CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Activity, TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed }, new List<string>() { "TAG_ACTIVITY_CREATEDATE", "TAG_ACTIVITY_MODIFYDATE" });
            bool isLimitEdit = false;
            bool allowNull = false;
            foreach (var item in activityFields)
            {
                // Only serial number, subject and department are required; every other field may
                // be empty.
                if (item.TagObjectName == "TAG_ACTIVITY_SERIALNUMBER" || item.TagObjectName == "TAG_ACTIVITY_SUBJECT" || item.TagObjectName == "TAG_Activity_Department")
                {
                    allowNull = false;
                }
                else
                {
                    allowNull = true;
                }
                isLimitEdit = limitEditFields.Contains(item.CoTableField);
                // On a new activity EnableCodeRule is never set, so ViewBag returns null and the
                // serial number stays editable unless the workflow locks it.
                if (item.TagObjectName == "TAG_ACTIVITY_SERIALNUMBER" && ViewBag.EnableCodeRule != null && ViewBag.EnableCodeRule)
                {
                    isLimitEdit = true;
                }

                bool hidden = hideGridFields.Contains(item.CoTableField);
                // The view reads these flags as 1/0 integers: hidden fields become secret, and
                // locked fields get CanEdit 0.
                item.IsSecrecy = hidden ? 1 : 0;
                item.IsAllowNull = allowNull ? 1 : 0;
                item.CanEdit = isLimitEdit ? 0 : 1;
                // A missing SortOrder becomes 0 so the sort compares numbers; description is given
                // 10000, above the 9998 and 9999 of the added fields.
                item.SortOrder = item.SortOrder ?? 0;
                if (item.TagObjectName == "TAG_ACTIVITY_DESCRIPTION")
                {
                    item.SortOrder = 10000;
                }
            }
            // Synthetic required drop-down for check method, bound to the model's CheckType
            // property through CoTableField.
            activityFields.Add(new ConstDefineCustomSettingInfo()
            {
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 1,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.TempType,
                IsDefault = 1,
                RowPosition = null,
                ShowType = FormFieldShowType.DropDownList,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.GetValueNow,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID=0,
                TagObjectName = "CheckType",
                TagObjectValue = "审批方式",
                CoObject = CrmBizObjectType.Activity.ToString(),
                OldTagObjectName = "审批方式",
                CoTableField = "CheckType",
                IsShow = 1,
                IfStartUse = true,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
                SortOrder = 9998
            });

            // Matching drop-down for sign method, ordered just after the check method field.
            activityFields.Add(new ConstDefineCustomSettingInfo()
            {
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 1,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.TempType,
                IsDefault = 1,
                RowPosition = null,
                ShowType = FormFieldShowType.DropDownList,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.GetValueNow,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID=0,
                TagObjectName = "SignType",
                TagObjectValue = "签收方式",
                CoObject = CrmBizObjectType.Activity.ToString(),
                OldTagObjectName = "签收方式",
                CoTableField = "SignType",
                IsShow = 1,
                IfStartUse = true,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
                SortOrder = 9999
            });


            // Sorted with the SortCoTempleate comparer so the order values set above decide where
            // each field appears in the form.
            activityFields.Sort(SortCoTempleate);
            ViewBag.ActivityFields = activityFields;
            return View("AddActivity", model);
        }

    }
}
