/*
 * Builds the model and ViewBag data for the page that creates or edits one interaction (互动)
 * record. It first turns the current user's software modules and add/view rights into boolean
 * flags. If typeId is blank it builds a new InterunitInfo from the requested style and that
 * style's template; otherwise it checks edit right on the record and loads it. It then sets shared
 * page data: the calling object's context, the link-man create right, annex and suggest-time
 * configuration, and field lists split by their template flags. Any exception raised in the try
 * block becomes a redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;



using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Resources;
using CRMRes = ZalvoLio.Common.Resources.UILang.CustomerManage;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.ProductModules;

namespace ZalvoLio.Web.Controllers
{

    /// <summary>
    /// 客户经理客户管理控制器类
    /// </summary>
    public partial class CustomerManageController : CustomerManageBaseController
    {
        #region 互动操作

        /// <summary>
        /// 互动操作
        /// </summary>
        /// <param name="typeId">互动标识</param>
        /// <param name="coObjectA">客户类型对象</param>
        /// <param name="coObjectATypeId">客户标识</param>
        /// <param name="coObjectOP">操作（Edit、New）</param>
        /// <param name="style">互动类型</param>
        /// <param name="incomingTel">来电号码</param>
        /// <returns></returns>
        public ActionResult CustomerOperation(string typeId, CrmBizObjectType? coObjectA, string coObjectATypeId, string coObjectOP, string style = "", string incomingTel = "", string dlgUID = "")
        {
            // Catches everything below, including the BusinessException thrown when a template's
            // form is missing, and turns it into an error-page redirect instead of a partial view.
            try
            {

                #region 权限控制
                // Computes the enabled-module set once for the current user, so each flag below is
                // a simple membership test on the same set.
                HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

                ViewBag.EnabledHD = modules.Contains(SoftWareMoudle.HD_Moudle); ;
                ViewBag.EnabledFY = modules.Contains(SoftWareMoudle.FY_Moudle);
                ViewBag.EnabledBJ = modules.Contains(SoftWareMoudle.BJ_Moudle); ;
                ViewBag.EnabledHT = modules.Contains(SoftWareMoudle.HT_Moudle); ;
                ViewBag.EnabledXS = modules.Contains(SoftWareMoudle.XS_Moudle);
                ViewBag.EnabledFW = modules.Contains(SoftWareMoudle.FW_Moudle);
                ViewBag.EnabledMB = modules.Contains(SoftWareMoudle.MB_Moudle);
                ViewBag.EnabledRC = modules.Contains(SoftWareMoudle.RC_Moudle);
                // The page counts as shown in a dialog only when dlgUID has non-whitespace text;
                // with the default "" inDiag is false.
                ViewBag.inDiag = !string.IsNullOrWhiteSpace(dlgUID);
                RightManager rm = new RightManager();

                OperationRightType right = rm.GetOperationRight(RightModuleOpType.SalesTaskOper);
                // Masking keeps only the Add bit, so the flag is true whenever Add is present,
                // whatever other bits are set; for example, a right of Add|Audit masked with Add
                // leaves Add and gives true.
                ViewBag.SalesTaskAdd = (right & OperationRightType.Add) == OperationRightType.Add; //销售任务登记

                right = rm.GetOperationRight(RightModuleOpType.SalesRegisterOper);
                ViewBag.SalesRegisterAdd = (right & OperationRightType.Add) == OperationRightType.Add;//销售记录新增权限

                right = rm.GetOperationRight(RightModuleOpType.FeeManageOper);
                ViewBag.FeeAdd = (right & OperationRightType.Add) == OperationRightType.Add;//费用登记

                right = rm.GetOperationRight(RightModuleOpType.ActivityOper);
                ViewBag.ActivityAdd = (right & OperationRightType.Add) == OperationRightType.Add;//活动登记新增权限

                // Schedule is gated by a view right, not an operation right: any view level above
                // None counts as allowed.
                ViewBag.ScheduleAdd = (rm.GetViewRight(RightModuleViewType.ScheduleView) > ViewRightType.None); //日程安排

                right = rm.GetOperationRight(RightModuleOpType.ServiceManageOper);
                ViewBag.ServiceAdd = (right & OperationRightType.Add) == OperationRightType.Add;//服务记录

                right = rm.GetOperationRight(RightModuleOpType.ContractOper);
                ViewBag.ContractAdd = (right & OperationRightType.Add) == OperationRightType.Add; //合同登记

                right = rm.GetOperationRight(RightModuleOpType.PriceOper);
                ViewBag.PriceAdd = (right & OperationRightType.Add) == OperationRightType.Add;//现价查询

                right = rm.GetOperationRight(RightModuleOpType.MyTaskOper);
                ViewBag.MyTaskAdd = (right & OperationRightType.Add) == OperationRightType.Add;//email任务
                #endregion

                InterunitManager manager = new InterunitManager();
                InterunitInfo info;
                // A blank or whitespace typeId means a new record; any other value identifies an
                // existing record to edit.
                if (string.IsNullOrWhiteSpace(typeId))
                {
                    #region 新增互动
                    info = new InterunitInfo();
                    int? _usetempletID = null;
                    if (!string.IsNullOrWhiteSpace(style))
                    {
                        // Resolves the style to a template id, which stays null when the style has
                        // no template.
                        _usetempletID = manager.GetUseTemplate(style);

                    }
                    // A style that resolves to no template is cleared. For example, a style "X"
                    // without a template becomes "", so the record is saved without a style,
                    // IsAudit ends up false and link-man creation is not offered.
                    if (!_usetempletID.HasValue)
                        style = string.Empty;

                    if (!string.IsNullOrWhiteSpace(style))
                    {
                        rm.HasOperationRight(OperationRightType.Add, style);
                        // When the style has approval configured, the user may approve only if the
                        // interaction right for this style includes the Audit bit; a
                        // style without approval is treated as approved.
                        if (manager.hasAudit(style))
                        {
                            info.IsAudit = (rm.GetOperationRight(RightModuleOpType.InterUnitOper, style) & OperationRightType.Audit) == OperationRightType.Audit;
                        }
                        else
                        {
                            info.IsAudit = true;
                        }
                    }
                    else
                    {
                        // With no usable style, the new record starts as not approved.
                        info.IsAudit = false;
                    }
                    // Each new record gets a serial number generated for the Interunit object type
                    // and the current user.
                    info.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Interunit, CurrentUserInfo.TypeID);
                    info.UsetempletID = _usetempletID;
                    info.Style = style;
                    info.Department = CurrentUserInfo.DepartmentTypeId;

                    // Starts dynamic properties as an empty dictionary, so the view gets an empty
                    // collection rather than null.
                    info.DynamicPropertys = new System.Collections.Generic.Dictionary<string, object>();
                    // The incoming call number pre-fills the telephone only when one was passed;
                    // otherwise Telephone keeps its default.
                    if (!string.IsNullOrEmpty(incomingTel))
                    {
                        info.Telephone = incomingTel;
                    }
                    #endregion
                }
                else
                {
                    // The edit path checks this record's edit right before GetInterunitInfo loads
                    // it.
                    rm.HasSingleRecordEditRight(CrmBizObjectType.Interunit, RightModuleOpType.InterUnitOper, RightModuleViewType.InterUnitView, typeId); //需求：互动的修改权限要根据权限判断，负责人权限不全
                    info = manager.GetInterunitInfo(typeId);
                }

                #region 公用信息设置
                ViewBag.coObjectA = coObjectA;
                ViewBag.coObjectATypeId = coObjectATypeId;
                ViewBag.coObjectOP = coObjectOP;
                
                // All three conditions must hold: the link-man right must include Add, the record
                // must be new (no TypeID yet), and its style must not be blank. Because of the
                // TypeID condition, editing an existing record always gives false.
                ViewBag.HasLinkManCreateRight = (rm.GetOperationRight(RightModuleOpType.LinkManOper) & OperationRightType.Add) != 0
                                         && string.IsNullOrWhiteSpace(info.TypeID) && !string.IsNullOrWhiteSpace(info.Style);

                ViewBag.AnnexConfig = ConfigBuilder.Create<AnnexConfigInfo>(true);

                // Only the InterunitAutoCheck value of the customer configuration reaches the view
                // as SuggestTime.
                ViewBag.SuggestTime = ConfigBuilder.Create<CustomerConfigInfo>(true).InterunitAutoCheck;

                TemplateFieldManager tm = new TemplateFieldManager();
                // Template-specific setup runs only when the record has a template id. A new
                // record whose style was cleared has none, so EnabledForm becomes false.
                if (info.UsetempletID != null)
                {
                    #region 有具体互动类型
                    ViewBag.EnabledForm = new InterunitTemplateManager().GetTemplate(info.UsetempletID.Value).EnabledForm;
                    // When the template enables a custom form, that form must exist; a missing
                    // form throws and is handled by the catch block.
                    if (ViewBag.EnabledForm == true)
                    {
                        FormInfo form = (new FormManage()).GetForm(FormFieldType.InterunitField, info.UsetempletID.Value);
                        if (form == null)
                        {
                            throw new BusinessException(CRMRes.CUSTOMETEMPLATE_FORM_NOTFIND);
                        }
                    }
                    List<ConstDefineCustomSettingInfo> fields = tm.GetFieldList(new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.Interunit,
                        FieldType = FieldTemplateFieldType.All,
                        TemplateId = info.UsetempletID.Value,
                        TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
                    }, new List<string>() { "TAG_INTERUNIT_STYLE", 
                                            "TAG_INTERUNIT_CREATEDATE", "TAG_INTERUNIT_MODIFYDATE", 
                                            "TAG_INTERUNIT_LINKPERSON", "TAG_INTERUNIT_LINKPERSONTEL", "TAG_INTERUNIT_LINKPERSONMOBILE" }, null);
                    // Fields are split into three lists. Base fields have IsDefault 1 and are not
                    // dynamic, infrequent fields have IsDefault 0 and are not dynamic, and
                    // extension fields are the dynamic ones. A non-dynamic field with any other
                    // IsDefault value appears in none of the lists.
                    ViewBag.BaseFields = fields.FindAll(item => item.IsDefault == 1 && item.IsDynamic == false);
                    ViewBag.UnFrequentlyFields = fields.FindAll(item => item.IsDefault == 0 && item.IsDynamic == false);
                    ViewBag.ExtFields = fields.FindAll(item => item.IsDynamic == true);
                    #endregion
                }
                else
                {
                    ViewBag.EnabledForm = false;
                }
                // Link-man fields are loaded on both paths and always from template 1, whatever
                // the interaction's own template is.
                List<ConstDefineCustomSettingInfo> linkMan_fields = tm.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Linkman,
                    FieldType = FieldTemplateFieldType.All,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
                }, new List<string>() { "TAG_LINKMAN_DESCRIPTION" }, null);
                // Unlike the interaction fields, link-man fields are split only by IsDefault;
                // dynamic fields are not separated from the others.
                ViewBag.LinkManBaseFields = linkMan_fields.FindAll(item => item.IsDefault == 1);
                ViewBag.LinkManUnFrequentlyFields = linkMan_fields.FindAll(item => item.IsDefault == 0);
                #endregion
                return View(info);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion
    }
}
