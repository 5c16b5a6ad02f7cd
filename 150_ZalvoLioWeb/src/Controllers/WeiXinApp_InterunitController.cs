/*
 * Serves the mobile WeChat pages for customer (interunit) records, their linked contacts and the
 * customer alert pool, mostly by filling ViewBag and returning a view. The GET page actions first
 * call UserExists and return null when no user is signed in. They then build links to sibling
 * actions through GetWeiXinUrl, and any exception becomes RedirectToErrorPage with its message.
 * The POST data-list actions return list views built from manager queries and rethrow errors
 * instead. Several shortcut pages only redirect into InterunitView with a type code, and
 * AddInterunit redirects to SelectInterunitStyle until a style is chosen.
 */
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.CodeRule;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.SystemAlertManage;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_InterunitController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// Adds the interunit module check on top of the base controller's check, which runs first.
        /// When the interunit module is not valid for the current user's TypeID, it throws a
        /// BusinessException carrying the module-disabled message.
        /// </summary>
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Interunit, CurrentUserInfo.TypeID))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledInterunitModule, null, -1);
            }
        }
        /// <summary>
        /// Returns an empty content body; the usable pages are the named actions below.
        /// </summary>
        public ActionResult Index()
        {
            return base.Content(string.Empty);
        }

        /// <summary>
        /// 客户列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InterunitList(int lastPageIndex = 1, bool loadLastBeforeData = false, string styleTypeId = "00001", string styleTypeName = "全部", string managerTypeId = "", string managerTypeName = "全部")
        {
            try
            {
                #region 前台参数处理

                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                // Only prepares the list shell: links to the add and detail pages, and to
                // ScheduleSign in the WeiXinApp_MyTask controller. No customer records are queried
                // here.
                ViewBag.AddInterunitUrl = GetWeiXinUrl("AddInterunit");

                ViewBag.InterunitDetailUrl = GetWeiXinUrl("InterunitDetail");

                ViewBag.AddScheduleUrl = GetWeiXinUrl("ScheduleSign", "WeiXinApp_MyTask");

                // lastPageIndex and loadLastBeforeData pair with InterunitDataList's
                // LoadLastBeforeData parameter, which reloads pages 1 to N in a single request.
                ViewBag.lastPageIndex = lastPageIndex;

                ViewBag.loadLastBeforeData = loadLastBeforeData;

                // The query defaults "00001" and "全部" for style and an empty manager id are echoed
                // to the view unchanged. "00001" is the same id InterunitView sends as
                // DefaultStyleID.
                ViewBag.styleTypeId = styleTypeId;

                ViewBag.styleTypeName = styleTypeName;

                ViewBag.managerTypeId = managerTypeId;

                ViewBag.managerTypeName = managerTypeName;

                #endregion

                return View();

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }


        /// <summary>
        /// 根据指定的筛选条件，介绍符合条件的客户数据列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult InterunitDataList(InterunitSearchFilter filter, bool LoadLastBeforeData = false)
        {
            try
            {
                RightManager right = new RightManager(CurrentUserInfo);
                // ScheduleAdd is true when the user holds any nonzero schedule view right, not one
                // particular flag.
                ViewBag.ScheduleAdd = right.GetViewRight(RightModuleViewType.ScheduleView) != 0;

                // Deleted customers are excluded whatever the client posted.
                filter.IsDeleted = false;
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // URL decoding would turn a literal plus into a space, so pluses are parked as
                    // newlines, the text is decoded, and the newlines become pluses again.
                    // Example: "A+B%20C" becomes "A\nB%20C", decodes to "A\nB C", and ends as "A+B
                    // C". A newline already present in the keywords also comes out as a plus.
                    filter.Keywords = Server.UrlDecode(filter.Keywords.Replace("+", "\n")).Replace("\n", "+");
                }
                // The view gets the requested page index and size before the LoadLastBeforeData
                // rewrite below, so its paging state stays on the page the user was on.
                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;
                if (LoadLastBeforeData)
                {
                    // Fetches everything from page 1 up to the requested page in one query. With
                    // PageIndex 3 and PageSize 20, the query asks for page 1 with size 60, which
                    // covers rows 1 to 60.
                    filter.PageSize = filter.PageIndex * filter.PageSize;
                    filter.PageIndex = 1;
                }
                return View(new InterunitManager(CurrentUserInfo).GetInterunitList(filter));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 我关注的客户页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InterunitAttention()
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
                // Type "1" makes InterunitView use the followed-customers title.
                parameters.Add(new KeyValuePair<string, object>("type", "1"));
                return Redirect2Action("InterunitView", parameters);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 流转明细页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InterunitTransferDetail(DateTime? startDate, DateTime? endDate)
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                // Missing dates default to a window from three months before today up to today.
                // Both are forwarded to InterunitView together with type "7".
                if (!startDate.HasValue) startDate = DateTime.Today.AddMonths(-3);

                if (!endDate.HasValue) endDate = DateTime.Today;

                List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
                parameters.Add(new KeyValuePair<string, object>("type", "7"));
                parameters.Add(new KeyValuePair<string, object>("startDate", startDate));
                parameters.Add(new KeyValuePair<string, object>("endDate", endDate));
                return Redirect2Action("InterunitView", parameters);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 一周内待提醒页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InterunitRemind()
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
                // Type "2" selects the one-week reminder title in InterunitView.
                parameters.Add(new KeyValuePair<string, object>("type", "2"));
                return Redirect2Action("InterunitView", parameters);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 附近的客户 页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InterunitNear()
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                // The map key is read from app settings. If the key is absent, ToString on the
                // null value throws, and the catch sends the user to the error page; the same
                // holds in AddInterunit and AddressPathPlanning.
                ViewBag.MapKey = ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();
                ViewBag.InterunitDetailUrl = GetWeiXinUrl("InterunitDetail");

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 客户统计页面 
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InterunitView(string type, DateTime? startDate, DateTime? endDate)
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                string title = "";

                // Only types "1" and "2" get a title. Any other code, such as "7" from
                // InterunitTransferDetail, leaves the title empty but is still passed on as
                // ViewBag.Type.
                switch (type)
                {
                    case "1":
                        title = "我的关注客户";
                        break;
                    case "2":
                        title = "一周内待提醒客户";
                        break;
                }

                ViewBag.Title = title;

                ViewBag.Type = type;

                ViewBag.DefaultStyleID = "00001";

                ViewBag.InterunitDetailUrl = GetWeiXinUrl("InterunitDetail");

                // Dates reach the view as yyyy-MM-dd strings, or as null when they are not given.
                // Of the redirects in this controller, only InterunitTransferDetail supplies them.
                ViewBag.StartDate = startDate.HasValue ? startDate.Value.ToString("yyyy-MM-dd") : null;

                ViewBag.EndDate = endDate.HasValue ? endDate.Value.ToString("yyyy-MM-dd") : null;

                ViewBag.AddScheduleUrl = GetWeiXinUrl("ScheduleSign", "WeiXinApp_MyTask");

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 客户录入页面 
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AddInterunit(string typeId, string style)
        {

            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                // Works in two modes. With a typeId, the existing customer is loaded for editing.
                // Without one, a new record is prefilled for the style given in the query.
                LoginUserInfo userInfo = CurrentUserInfo;
                RightManager right = new RightManager(userInfo);
                InterunitManager interunitManager = new InterunitManager(userInfo);
                InterunitInfo interunit = new InterunitInfo();

                ModuleValidateManager validate = ModuleValidateManager.Instance;
                ViewBag.IsECTSaas = validate.IsECTSaas;


                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    // The edit right on this single record is checked before the record is read.
                    right.HasSingleRecordEditRight(CrmBizObjectType.Interunit, RightModuleOpType.Interunit, RightModuleViewType.InterUnit, typeId);

                    interunit = interunitManager.GetInterunitInfo(typeId, true);
                    //修改风格
                    if (!string.IsNullOrEmpty(style))
                    {
                        // In edit mode, a style in the query overrides the stored one. Its display
                        // name is looked up as a node of the interunit style tree built with
                        // template argument 1.
                        interunit.Style = style;
                        TreeCommonManager treeManager = new TreeCommonManager(TreeType.InterunitStyle, userInfo);
                        TreeTypeInfo treeType = TreeCommonManager.GetTreeTypeInfo(userInfo, TreeType.InterunitStyle, 1, false);
                        TreeNodeInfo styleNode = treeManager.GetNode(treeType, style);
                        interunit.StyleName = styleNode.Name;
                    }
                }
                else
                {
                    // A new customer cannot be prepared without a style, so the user is sent to
                    // SelectInterunitStyle. That page links back here through AddInterunitUrl.
                    if (string.IsNullOrWhiteSpace(style))
                    {
                        return Redirect2Action("SelectInterunitStyle");
                    }
                    ViewBag.RequestAudit = interunitManager.HasAudit(style);

                    // NoAuditRight tests the AddNoAudit bit in the user's operation-right mask for
                    // this style.
                    ViewBag.NoAuditRight = (right.GetOperationRight(RightModuleOpType.Interunit, style) & OperationRightType.AddNoAudit) == OperationRightType.AddNoAudit;

                    // The Add right for the style is checked before any defaults are built.
                    right.HasOperationRight(OperationRightType.Add, style);
                    // Sets the starting audit status. Outside the Essence edition, when the style
                    // requires audit, a user holding AddNoAudit starts at Yes and everyone else at
                    // No. Every other case starts at Yes, and the check further down forces Yes
                    // again for the IsEssenceCRM and IsECTSaas editions.
                    if (!validate.IsEssenceCRM && ViewBag.RequestAudit)
                    {
                        interunit.AuditStatus = ViewBag.NoAuditRight ? CustomerAuditStatus.Yes : CustomerAuditStatus.No;
                    }
                    else
                    {
                        interunit.AuditStatus = CustomerAuditStatus.Yes;
                    }

                    // The style's template shapes the record. Its TempletID becomes the record's
                    // template, and Flag 1 marks a personal customer, which also gets Male as the
                    // default sex while other customers keep sex null. A missing template aborts
                    // with an exception that ends on the error page.
                    CRMSystemTemplateInfo templateInfo = new InterunitTemplateManager(userInfo).GetTemplate(style);
                    if (templateInfo != null)
                    {
                        interunit.UsetempletID = templateInfo.TempletID;
                        interunit.PersonCustomer = templateInfo.Flag == 1;
                        interunit.InterunitSex = interunit.PersonCustomer ? SexType.Male : (SexType?)null;

                    }
                    else
                    {
                        throw new Exception("模版信息不能为空。");
                    }

                    if (validate.IsEssenceCRM || validate.IsECTSaas)
                    {
                        interunit.AuditStatus = CustomerAuditStatus.Yes;
                    }


                    // The serial number comes from the numbering rule for the record's template,
                    // or template 1 when there is none. When the rule yields an empty or blank
                    // number, a fallback generator keyed by the current user's TypeID is used
                    // instead.
                    interunit.SerialNumber = new SerialNumberRuleManager(CurrentUserInfo).BuildSerialNumber(CrmBizObjectType.Interunit, interunit.UsetempletID.HasValue ? interunit.UsetempletID.Value : 1);
                    if (string.IsNullOrWhiteSpace(interunit.SerialNumber))
                    {
                        interunit.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Interunit, CurrentUserInfo.TypeID);
                    }
                    interunit.Style = style;
                    // The style's display name is read from the style tree of the record's
                    // template, again falling back to template 1.
                    interunit.StyleName = new TreeCommonManagerDAL().SelectNodeName(TreeCommonManager.GetTreeTypeInfo(userInfo, TreeType.InterunitStyle, interunit.UsetempletID.HasValue ? interunit.UsetempletID.Value : 1, false), style);
                    // New records start in the current user's department and owned by the current
                    // user, with an empty dynamic property bag.
                    interunit.Department = userInfo.DepartmentTypeId;
                    interunit.DepartmentName = userInfo.DepartmentName;
                    interunit.DynamicPropertys = new Dictionary<string, object>();
                    interunit.ManagerTypeID = userInfo.TypeID;
                    interunit.ManagerName = userInfo.Name;
                }

                // Recomputed for both modes from the record's final style, so in edit mode these
                // flags reflect the stored or overriding style.
                ViewBag.RequestAudit = interunitManager.HasAudit(interunit.Style);

                ViewBag.NoAuditRight = (right.GetOperationRight(RightModuleOpType.Interunit, interunit.Style) & OperationRightType.AddNoAudit) == OperationRightType.AddNoAudit;

                ViewBag.MapKey = ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();

                TemplateFieldManager templateFieldManager = new TemplateFieldManager(userInfo);


                // A template id is required, and without one the page fails with an exception.
                // When the template has custom forms enabled, a missing form definition aborts
                // with a BusinessException.
                if (interunit.UsetempletID.HasValue)
                {
                    ViewBag.EnabledForm = new InterunitTemplateManager(CurrentUserInfo)
                        .GetTemplate(interunit.UsetempletID.Value).EnabledForm;
                    if (ViewBag.EnabledForm == true)
                    {
                        if (new FormManage(CurrentUserInfo).GetForm(FormFieldType.Interunit, interunit.UsetempletID.Value) == null)
                        {
                            throw new BusinessException(UILang.CustomerManage.CUSTOMETEMPLATE_FORM_NOTFIND, null, -1);
                        }
                    }

                    // Loads the new/edit layout fields of this template, leaving out style, create
                    // date, modify date and the two link-person phone tags.
                    List<ConstDefineCustomSettingInfo> fieldList = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter
                    {
                        CobjectType = CrmBizObjectType.Interunit,
                        FieldType = FieldTemplateFieldType.FormFields,
                        TemplateId = interunit.UsetempletID.Value,
                        TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
                    }, new List<string>() { "TAG_INTERUNIT_STYLE", "TAG_INTERUNIT_CREATEDATE", "TAG_INTERUNIT_MODIFYDATE", "TAG_INTERUNIT_LINKPERSONTEL", "TAG_INTERUNIT_LINKPERSONMOBILE" });

                    // DefaultValueArray is a semicolon list of alternating display text and stored
                    // value. The sex field therefore shows 男 stored as Male and 女 stored as
                    // FeMale.
                    fieldList.ForEach(item =>
                    {
                        if (item.TagObjectName == "TAG_INTERUNIT_SEX")
                            item.DefaultValueArray = "男;Male;女;FeMale";
                    });

                    // The link-person field is removed from the form as well.
                    fieldList.RemoveAll(item => item.TagObjectName == "TAG_INTERUNIT_LINKPERSON");

                    //按排序值从小到大排序
                    fieldList.Sort(SortCoTempleate);

                    ViewBag.InterunitFields = fieldList;
                }
                else
                {
                    ViewBag.EnabledForm = false;
                    throw new Exception("模版ID不能为空。");
                }

                // The ECT SaaS edition always gets the plain field list rather than a custom form,
                // whatever the template says.
                if (ViewBag.IsECTSaas)
                {
                    ViewBag.EnabledForm = false;
                }

                ViewBag.InterunitListUrl = GetWeiXinUrl("InterunitList");
                ViewBag.InterunitDetailUrl = GetWeiXinUrl("InterunitDetail");

                return View(interunit);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 选择客户风格页面 
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SelectInterunitStyle()
        {

            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;


                // AddInterunit, called with a style and no typeId, builds a new record for that
                // style.
                ViewBag.AddInterunitUrl = GetWeiXinUrl("AddInterunit");
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 地址路线规划
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AddressPathPlanning(string address, float longitude = 0, float latitude = 0, int lxType = 1)
        {

            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                // The address arrives URL-encoded and is decoded once here. Missing coordinates
                // stay 0, and lxType defaults to 1.
                ViewBag.InterunitAddress = Server.UrlDecode(address);

                ViewBag.Longitude = longitude;

                ViewBag.Latitude = latitude;

                ViewBag.LXType = lxType;

                ViewBag.MapKey = ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 客户详细页面 
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InterunitDetail(string typeId, int scrolltop = 0, int exceptionRight = 0)
        {

            try
            {
                // These two links are set before the sign-in check, unlike in the other page
                // actions.
                ViewBag.AddInterunitUrl = GetWeiXinUrl("AddInterunit");

                ViewBag.InterunitApprovalUrl = GetWeiXinUrl("InterunitApproval");

                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                ViewBag.Scrolltop = scrolltop;

                InterunitManager interunitManager = new InterunitManager(CurrentUserInfo);
                // The raw DataRow from the data layer is both the view model and the source of
                // every value below. A missing row ends on the error page with the not-found
                // message.
                DataRow dr = new InterunitManageDAL().SelectInterunitInfo(typeId);
                if (dr == null) throw new Exception(ZalvoLio.Common.Resources.UILang.CustomerManage.CUSTOMER_NOTFIND);

                int protectTime = SystemConfigManager.Create<CustomerConfigInfo>().InterunitProtectTime;// 获取保护期设置参数

                // A protect time of zero or less disables the protection period. Otherwise the
                // record is past it once CreateDate plus that many days is at or before now. With
                // 30 days, a record created 31 days ago is timed out and one created 29 days ago
                // is not.
                bool isTimeOut = protectTime <= 0 ? false : (Convert.ToDateTime(dr["CreateDate"]).AddDays(protectTime) <= DateTime.Now);//是否已经超过保护期

                RightManager right = new RightManager(CurrentUserInfo);

                int opRight = 0;
                //可操作性：需要对客户的修改或删除权限，或者申请条件下 ↓↓↓
                string Manager = "";
                // Returns, in one call, the user's operation-right mask on this record and the
                // TypeID of the record's manager.
                right.GetSingleRecordRight(CrmBizObjectType.Interunit, RightModuleOpType.Interunit, RightModuleViewType.InterUnit, typeId, true, out opRight, out Manager);
                OperationRightType operate = (OperationRightType)opRight;
                // Editing is allowed with EditAll, or with EditSelf when the current user is the
                // record's manager.
                ViewBag.Edit = ((operate & OperationRightType.EditAll) == OperationRightType.EditAll || ((operate & OperationRightType.EditSelf) == OperationRightType.EditSelf && Manager == CurrentUserInfo.TypeID));//是否有编辑权限
                //是否有查看保密权限（仅联系人，客户，商机有保密权限）
                ViewBag.SeeSecret = ((operate & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || Manager == CurrentUserInfo.TypeID);

                ViewBag.Audit = interunitManager.GetInterunitStyleAudit(dr["Style"].ToString());
                if (isTimeOut)
                {
                    // After the protection period, editing also requires ProtectTime on top of
                    // the normal edit right. This step can only take away edit access, never grant
                    // it.
                    ViewBag.Edit = ViewBag.Edit && (operate & OperationRightType.ProtectTime) != 0;//客户超过保护期需要编辑保护数据权限
                }
                //↑↑↑可操作性：需要对客户的修改或删除权限，或者申请条件下


                string style = dr["Style"].ToString();
                int templateId = 1;
                // The row must have a UsetempletID column with a non-null value. Otherwise the
                // detail page aborts with a BusinessException, so the initial value 1 is never
                // used.
                if (dr.Table.Columns.Contains("UsetempletID") && dr["UsetempletID"] != DBNull.Value)
                {
                    templateId = Convert.ToInt32(dr["UsetempletID"]);
                }
                else
                {
                    throw new BusinessException("此客户没有关联的模版，无法显示明细。", null, -1);
                }
                ViewBag.templateId = templateId;

                // Each of the four classification columns is shown as a full path in that
                // classification's tree for this template. An empty value becomes node 0, and a
                // non-numeric value makes Convert.ToInt32 throw, which ends on the error page.
                ViewBag.class1FullName = new ZalvoLio.BLL.InterunitManager().GetTreePath(
                    TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.InterunitClassfication1, templateId, false),
                    !string.IsNullOrEmpty(dr["Classification1"].ToString()) ? Convert.ToInt32(dr["Classification1"].ToString()) : 0);
                ViewBag.class2fullName = new ZalvoLio.BLL.InterunitManager().GetTreePath(
                    TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.InterunitClassfication2, templateId, false),
                    !string.IsNullOrEmpty(dr["Classification2"].ToString()) ? Convert.ToInt32(dr["Classification2"].ToString()) : 0);
                ViewBag.class3fullName = new ZalvoLio.BLL.InterunitManager().GetTreePath(
                    TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.InterunitClassfication3, templateId, false),
                    !string.IsNullOrEmpty(dr["Classification3"].ToString()) ? Convert.ToInt32(dr["Classification3"].ToString()) : 0);
                ViewBag.class4fullName = new ZalvoLio.BLL.InterunitManager().GetTreePath(
                    TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.InterunitClassfication4, templateId, false),
                    !string.IsNullOrEmpty(dr["Classification4"].ToString()) ? Convert.ToInt32(dr["Classification4"].ToString()) : 0);

                ViewBag.EnabledForm = new InterunitTemplateManager(CurrentUserInfo).GetTemplate(templateId).EnabledForm && !ModuleValidateManager.Instance.IsECTSaas;
                ViewBag.EnabledForm = false;
                if (ViewBag.EnabledForm == true)
                {
                    if (new FormManage(CurrentUserInfo).GetForm(FormFieldType.Interunit, templateId) == null)
                    {
                        throw new BusinessException(UILang.CustomerManage.CUSTOMETEMPLATE_FORM_NOTFIND, null, -1);
                    }
                }
                else
                {
                    // Loads the detail fields of this template, minus create and modify date,
                    // sorted by SortOrder. The record's custom values are then loaded for the
                    // detail page.
                    List<ConstDefineCustomSettingInfo> fieldList = new TemplateFieldManager(CurrentUserInfo).
                        GetFieldList(new FieldTemplateListQueryFilter()
                        {
                            CobjectType = CrmBizObjectType.Interunit,
                            FieldType = FieldTemplateFieldType.FormFields,
                            TemplateId = templateId,
                            TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed,

                        }, new List<string> { "TAG_INTERUNIT_CREATEDATE", "TAG_INTERUNIT_MODIFYDATE" });

                    //按排序值从小到大排序
                    fieldList.Sort(SortCoTempleate);
                    ViewBag.InterunitFields = fieldList;
                    ViewBag.DynamicPropertys = new FormValueManager(CurrentUserInfo).GetValue(FormFieldType.Interunit, templateId, typeId, FormDataType.DetailPage);

                }
                ViewBag.TypeID = typeId;

                // Whether the current user follows this customer.
                ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CurrentUserInfo.TypeID, CrmBizObjectType.Interunit, typeId);

                // These defaults are shown when the state query returns no matching rows.
                string maxUpdateTime = "从未变化";
                string Max_ScheduleUpdateTime = "从未关联日程";
                // typeId is split on commas, so a single id becomes a one-element array. Each
                // returned row carries a statusFlag, compared case-insensitively, and a
                // statusResult text.
                DataTable dt = new InterunitManageDAL().SelectInterunitStates(typeId.Split(','), 3);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        switch (item["statusFlag"].ToString().ToLower())
                        {
                            case "maxupdatetime":
                                // The result text is used as a prefix, so a statusResult of X
                                // yields "X无变化". For schedules, the value "无" keeps the
                                // never-linked text, and any other X yields "X无关联日程".
                                maxUpdateTime = item["statusResult"].ToString() + "无变化";
                                break;
                            case "maxcrm_scheduleupdatetime":
                                if (item["statusResult"].ToString() == "无")
                                {
                                    Max_ScheduleUpdateTime = "从未关联日程";
                                }
                                else
                                {
                                    Max_ScheduleUpdateTime = item["statusResult"].ToString() + "无关联日程";
                                }
                                break;
                        }
                    }
                }
                ViewBag.MaxUpdateTime = maxUpdateTime;
                ViewBag.MaxCRM_ScheduleUpdateTime = Max_ScheduleUpdateTime;
                ViewBag.StyleNeedAudit = interunitManager.NeedAudit(style);

                // Reached only after the record was found and the view data prepared, so a failed
                // load never updates the read state.
                UpdateMessageReadState(CrmBizObjectType.Interunit, typeId);

                ViewBag.ExceptionRight = exceptionRight;
                // exceptionRight 0 means no object types. Otherwise PluginHelper maps it to a list
                // of object types. That list is joined with commas and passed to GetCoObjectItems
                // to build the page's related-object items.
                List<CrmBizObjectType> rights = exceptionRight == 0 ? new List<CrmBizObjectType>() : PluginHelper.GetCoObjectRight(exceptionRight);
                ViewBag.ExceptionRightList = rights;
                AssociatedObjectManager coManager = new AssociatedObjectManager(CurrentUserInfo);
                ViewBag.UserCoObjects = coManager.GetCoObjectItems(CrmBizObjectType.Interunit, true, string.Join(",", rights.ToArray()));

                // The view receives the DataRow itself rather than a model object.
                return View(dr);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Comparison for List.Sort, ordering template fields by SortOrder ascending. A field with
        /// a null SortOrder makes .Value throw InvalidOperationException, and the sort fails.
        /// </summary>
        private int SortCoTempleate(ConstDefineCustomSettingInfo a, ConstDefineCustomSettingInfo b)
        {
            return a.SortOrder.Value.CompareTo(b.SortOrder.Value);
        }

        /// <summary>
        /// 客户审核页面 
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InterunitApproval(string typeId, CustomerAuditStatus Audit)
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                RightManager right = new RightManager(CurrentUserInfo);
                // Requires the Audit operation right on the interunit module before the approval
                // page is shown.
                right.HasOperationRight(RightModuleOpType.Interunit, OperationRightType.Audit);
                ViewBag.InterunitDetailUrl = GetWeiXinUrl("InterunitDetail");

                // typeId is passed through unchanged as typeIds, together with the requested audit
                // status.
                ViewBag.typeIds = typeId;

                ViewBag.Audit = Audit;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        #region 联系人
        /// <summary>
        /// 联系人列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult LinkManList()
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                // Supplies only links; no contact rows are queried here, and LinkManDataList is
                // the action that queries them.
                ViewBag.AddLinkManUrl = GetWeiXinUrl("AddLinkMan");

                ViewBag.LinkManDetailUrl = GetWeiXinUrl("LinkManDetail");

                ViewBag.AddScheduleUrl = GetWeiXinUrl("ScheduleSign", "WeiXinApp_MyTask");

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// 查询符合筛选条件的数据列表，并返回视图
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult LinkManDataList(LinkManSearchFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                RightManager right = new RightManager(CurrentUserInfo);
                ViewBag.ScheduleAdd = right.GetViewRight(RightModuleViewType.ScheduleView) != 0;

                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Keywords are plainly URL-decoded here, so a literal plus becomes a space,
                    // unlike InterunitDataList, which preserves plus signs.
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                // Paging is passed as separate arguments rather than inside the filter, with 0 as
                // the last argument.
                return View(new LinkMananager(CurrentUserInfo).GetLinkManList(filter, pageIndex, pageSize, 0));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 客户联系人详细页面 
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult LinkManDetail(string typeId, int scrolltop = 0)
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                ViewBag.Scrolltop = scrolltop;

                RightManager right = new RightManager(CurrentUserInfo);

                int opRight = 0;
                string Manager = "";
                // Same single-record right lookup as in InterunitDetail, but for the contact
                // module and without the extra boolean. Only SeeSecret is derived from it.
                right.GetSingleRecordRight(CrmBizObjectType.LinkMan, RightModuleOpType.LINKMAN, RightModuleViewType.LINKMAN, typeId, out opRight, out Manager);
                OperationRightType operate = (OperationRightType)opRight;

                //是否有查看保密权限（仅联系人，客户，商机有保密权限）
                ViewBag.SeeSecret = ((operate & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || Manager == CurrentUserInfo.TypeID);

                LinkManInfo linkManInfo = new LinkMananager(CurrentUserInfo).GetLinkManInfo(typeId);

                TemplateFieldManager templateFieldManager = new TemplateFieldManager(CurrentUserInfo);

                // Contact fields always come from template 1.
                List<ConstDefineCustomSettingInfo> fieldList = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.LinkMan,
                    FieldType = FieldTemplateFieldType.FormFields,
                    TemplateId = 1,//默认1
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed,
                });

                // Some template column names are rewritten before display, for example Sex to
                // SexCnName and DEPARTMENT to Department. Any name not listed is kept as it is.
                fieldList.ForEach(action =>
                {
                    switch (action.CoTableField)
                    {
                        case "DEPARTMENT":
                            action.CoTableField = "Department";
                            break;
                        case "Sex":
                            action.CoTableField = "SexCnName";
                            break;
                        case "Mobilephone":
                            action.CoTableField = "MobilePhone";
                            break;
                        case "Birthday":
                            action.CoTableField = "BirthDay";
                            break;
                        case "Classification1":
                            action.CoTableField = "Classification1Name";
                            break;
                        default:
                            break;
                    }

                });

                //添加客户名称
                if (fieldList != null && fieldList.Count > 0)
                {
                    // A customer-name field bound to InterunitName is put first, but only when the
                    // template returned at least one field.
                    fieldList.Insert(0, new ConstDefineCustomSettingInfo()
                    {
                        TagObjectValue = "客户名称",
                        CoTableField = "InterunitName",
                        ShowType = FormFieldShowType.Text,
                        IsSysData = 1,
                        IsDefault = 1
                    });
                }

                ViewBag.LinkManFields = fieldList;

                ViewBag.TypeID = typeId;

                return View(linkManInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 客户联系人 录入页面 
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AddLinkMan(CoObjectTypeInfo coObjectType)
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                // The list page is the default return link. BackUrl stays empty unless the contact
                // is being added from a customer.
                ViewBag.Url = GetWeiXinUrl("LinkManList");

                ViewBag.BackUrl = "";

                // When the call comes from a customer, that customer's name and TypeId become the
                // only option of the customer dropdown, and its Url becomes the back link. Other
                // object types change nothing.
                if (coObjectType != null)
                {
                    if (coObjectType.ObjectType.HasValue)
                    {
                        List<ControlDataInfo> list = new List<ControlDataInfo>()
                        {
                            new ControlDataInfo()
                            {
                                Text = coObjectType.Name,
                                Value = coObjectType.TypeId
                            }
                        };

                        switch (coObjectType.ObjectType)
                        {
                            case CrmBizObjectType.Interunit:
                                {
                                    ViewBag.CoInterunit = list;
                                    ViewBag.BackUrl = coObjectType.Url;
                                }
                                break;
                        }
                    }
                }

                LoginUserInfo userInfo = CurrentUserInfo;
                RightManager right = new RightManager(userInfo);
                // The Add right on contacts is checked after the customer prefill but before the
                // fields are built.
                right.HasOperationRight(RightModuleOpType.LINKMAN, OperationRightType.Add);

                TemplateFieldManager templateFieldManager = new TemplateFieldManager(userInfo);
                List<ConstDefineCustomSettingInfo> fieldList = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.LinkMan,
                    FieldType = FieldTemplateFieldType.FormFields,
                    TemplateId = 1,//默认1
                    TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
                });

                // Option lists use the same alternating text;value format: sex gives 男/Male and
                // 女/FeMale, and inactive gives 否/0 and 是/1. The department field is forced to
                // plain text input.
                fieldList.ForEach(item =>
                {
                    if (item.TagObjectName == "TAG_LINKMAN_SEX")
                    {
                        item.DefaultValueArray = "男;Male;女;FeMale";
                    }
                    else if (item.TagObjectName == "TAG_LINKMAN_INACTIVE")
                    {
                        item.DefaultValueArray = "否;0;是;1";
                    }
                    else if (item.TagObjectName == "TAG_LINKMAN_DEPARTMENT")
                    {
                        item.ShowType = FormFieldShowType.Text;
                    }
                });

                //添加联系人客户选择
                fieldList.Insert(0, new ConstDefineCustomSettingInfo()
                {
                    TagObjectValue = "客户名称",
                    CoTableField = "InterunitTypeID",
                    TagObjectName = "TAG_LINKMAN_INTERUNIT_NAME",
                    ShowType = FormFieldShowType.DropDownList,
                    IsAllowNull = 0
                });

                // The field list starts with the customer dropdown inserted above, which is bound
                // to InterunitTypeID and does not allow an empty value.
                ViewBag.LinkManFields = fieldList;

                // New contacts default to male and active (Inactive 0), matching the stored option
                // values above.
                LinkManInfo linkManInfo = new LinkManInfo()
                {
                    Sex = SexType.Male.ToString(),
                    Inactive = 0
                };

                return View(linkManInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 客户公海

        /// <summary>
        /// 客户公海
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InterunitAlertList(string EmployeeTypeID, DateTime? StartDate, DateTime? EndDate)
        {
            try
            {
                //防止用户登出后，再点击返回键，加载出缓存页面内容。
                if (!UserExists())
                    return null;

                ViewBag.InterunitDetailUrl = GetWeiXinUrl("InterunitDetail");

                ViewBag.AddScheduleUrl = GetWeiXinUrl("ScheduleSign", "WeiXinApp_MyTask");

                // Without an employee id, the page shows the current user with an empty start and
                // today as the end. With one, the given dates are passed through as they are,
                // possibly null.
                if (string.IsNullOrWhiteSpace(EmployeeTypeID))
                {
                    ViewBag.EmployeeTypeID = CurrentUserInfo.TypeID;
                    ViewBag.STime = "";
                    ViewBag.ETime = DateTime.Now.ToString("yyyy-MM-dd");
                }
                else
                {
                    ViewBag.EmployeeTypeID = EmployeeTypeID;
                    ViewBag.STime = StartDate;
                    ViewBag.ETime = EndDate;
                }

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }



        /// <summary>
        /// 按地区统计下所有的数量
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult InterunitAlertDataCountList(string EmployeeTypeID, DateTime? StartDate, DateTime? EndDate)
        {
            try
            {
                SystemAlertManager sam = new SystemAlertManager(CurrentUserInfo);
                // Counts interunit alerts for the employee and date range, grouped by the Style
                // sub-type, with coObjectTypeId left empty.
                ListAndTotalCount<SystemAlertCountInfo> list = sam.GetAlertCountList(new SystemAlertFilter()
                {
                    employeeTypeId = EmployeeTypeID, //查询用户ID
                    coObjectType = CrmBizObjectType.Interunit,//客户界面
                    subCoObjectType = "Style",//套用地域模式
                    coObjectTypeId = "",//整个姓名查询
                    startDate = StartDate,
                    endDate = EndDate
                });
                return View(list);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据指定的筛选条件，获取符合条件的记录列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult InterunitAlertDataDetailList(string styleTypeID, string EmployeeTypeID, DateTime? StartDate, DateTime? EndDate)
        {
            try
            {
                ViewBag.ScheduleAdd = new RightManager(CurrentUserInfo).GetViewRight(RightModuleViewType.ScheduleView) != 0;

                ViewBag.PageIndex = 1;
                // The paging values fetch all matching alerts for the style as one page of up to
                // 1,000,000 rows, ordered DESC.
                ViewBag.PageSize = 1000000;
                //根据条件查询 客户记录信息
                SystemAlertManager sam = new SystemAlertManager(CurrentUserInfo);
                ListAndTotalCount<SystemAlertInfo> list = sam.GetAlertList(new SystemAlertFilter()
                {
                    employeeTypeId = EmployeeTypeID, //查询用户ID
                    styleTypeID = styleTypeID,
                    coObjectType = CrmBizObjectType.Interunit,//客户界面
                    subCoObjectType = "Style",//套用地域模式
                    coObjectTypeId = "",//整个姓名查询
                    startDate = StartDate,
                    endDate = EndDate,
                    orderType = "DESC",
                    PageIndex = 1,
                    PageSize = 1000000
                });
                //返回数据
                return View(list);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
