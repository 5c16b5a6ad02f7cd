/*
 * Builds the add/edit page for a sales task and returns the same "AddSalesTask" view for both
 * cases, handing every setting to the view through ViewBag. When the model carries a Style, it
 * loads the default sales task template and the stage list for that style, and checks edit rights.
 * For an existing task it also loads assistors and attachments, then assembles the ordered list of
 * main form fields. A new task without a Style is redirected to style selection first.
 * ViewBag.ChangeStyle is read here, so callers must set it before calling this method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.PubBusiness.OpenXml;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.SystemAlertManage;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common;
using ZalvoLio.Common.Web;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_SalesTaskController : CRMWeiXinAppBaseController
    {
        #region 销售任务
        private ActionResult CommonSalesTask(SalesTaskInfo model, SalesTaskManager salesTaskManager)
        {
            // An empty TypeID marks a new task; this flag picks which rights check runs and
            // whether per-record data such as assistors and attachments is loaded.
            bool insertFlag = string.IsNullOrEmpty(model.TypeID);
            bool flagNoStyle = string.IsNullOrEmpty(model.Style);            
            this.ViewBag.IsECTSaas = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsECTSaas;
            // Set to false up front so the view still gets a value on the path that skips the
            // style branch.
            this.ViewBag.EnableForm = false;
            //销售任务首页URL
            this.ViewBag.SalesTaskListUrl = this.GetWeiXinUrl("SalesTaskList");
            //销售任务详细URL
            this.ViewBag.SalesTaskDetailUrl = this.GetWeiXinUrl("SalesTaskDetail");
            //添加销售进展URL
            this.ViewBag.AddSaleTaskRecord = this.GetWeiXinUrl("AddSaleTaskRecord");

            //销售类型比如：新货物流、代结汇等
            if (!flagNoStyle)
            {
                RightManager myright = new RightManager(this.CurrentUserInfo);
                TemplateFieldManager tfm = new TemplateFieldManager(this.CurrentUserInfo);
                Dictionary<string, bool> fields = tfm.GetLinkmanSecrecyFields();
                this.ViewBag.LinkmanSecrecyFields = fields;

                // The template ID taken from the default template keys the task type tree, the
                // field list and the extension fields used below.
                CRMSystemTemplateInfo templateModel = new PubBusiness.Template.CRMSystemTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.SalesTask, null);
                int templateId = templateModel.TempletID;
                this.ViewBag.TemplateID = templateId;

                #region 是否开启单据样式
                // The document form style is on only when the template enables it and the product
                // is not ECTSaas.
                ViewBag.EnableForm = templateModel.EnabledForm && !ViewBag.IsECTSaas;
                #endregion 是否开启单据样式

                #region 执行阶段初始化
                this.ViewBag.TaskLeveList = new SaleTaskLevelManager(this.CurrentUserInfo).GetSaleTaskLevelList(model.Style, false);

                // ChangeStyle is a dynamic ViewBag value, so both the null test and the comparison
                // with true are needed before it is treated as a flag.
                if (this.ViewBag.ChangeStyle != null && this.ViewBag.ChangeStyle == true)
                {
                    if (this.ViewBag.TaskLeveList != null && this.ViewBag.TaskLeveList.Count > 0)
                    {
                        List<SaleTaskLevelInfo> TaskLeveList = this.ViewBag.TaskLeveList;
                        // When the style changes, keep the current stage, or fall back to stage ID
                        // 1 when none is set. If the chosen ID is not in the level list just
                        // loaded for this style, the first level of that list is used.
                        model.StatusID = (TaskLeveList.Where(w => w.ID == (model.StatusID.HasValue ? model.StatusID : 1)).Take(1).SingleOrDefault() ?? TaskLeveList[0]).ID;
                    }
                    // Runs after StatusID has been adjusted, so ChangeStyle sees the stage that is
                    // valid for the new style.
                    ChangeStyle(ref model, templateId);
                }
                #endregion 执行阶段初始化

                // For a new task the right to edit one's own records is checked, and the style's
                // display name is looked up in the sales task type tree of this template.
                if (insertFlag)
                {
                    //如果TypeID为空，说明是新建销售任务
                    myright.HasOperationRight(RightModuleOpType.Edit, OperationRightType.EditSelf);
                    model.StyleName = new TreeCommonManagerDAL().SelectNodeName(TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, TreeType.SalesTaskType, templateId, false), model.Style);
                }
                else
                {
                    // An existing task needs edit rights on this specific record, identified by
                    // TypeID.
                    myright.HasSingleRecordEditRight(CrmBizObjectType.SalesTask, RightModuleOpType.Edit, RightModuleViewType.All, model.TypeID);
                    System.Data.DataTable assistorTable = salesTaskManager.GetSalesTaskAssistor(model.TypeID);
                    // Each assistor row becomes a Text/Value pair built from its Name and TypeID
                    // columns; a missing or empty table gives null rather than an empty list.
                    this.ViewBag.checkAssistorList = assistorTable != null && assistorTable.Rows.Count > 0 ? assistorTable.Rows.Cast<System.Data.DataRow>().Select(row => new ZalvoLio.Model.ControlDataInfo
                    {
                        Text = row["Name"].ToString(),
                        Value = row["TypeID"].ToString()
                    }).ToList() : null;
                    #region 附件
                    // Attachments are filtered by object type and this task's TypeID, so only
                    // files attached to this task are listed.
                    this.ViewBag.AnnexList = new AnnexManager(this.CurrentUserInfo).GetList(new Model.AnnexFilter()
                    {
                        CobjectType = CrmBizObjectType.SalesTask,
                        CobjectTypeID = model.TypeID
                    });
                    #endregion
                }
                //阶段变更设置
                this.ViewBag.EnableSchedule = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.SalesTaskSchedule, this.CurrentUserInfo.TypeID);

                // Tells the view whether it is running under the module-based version.
                this.ViewBag.IsModuleVersion = ModuleValidateManager.Instance.IsModuleableVersion;

                #region 单据
                // Only extension fields configured for add/edit use in this template are fetched;
                // template-specific extension fields are added to the same list below.
                List<Model.ConstDefineCustomSettingInfo> list =
                    tfm.GetFieldList(new ZalvoLio.Model.FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.SalesTask,
                        FieldType = FieldTemplateFieldType.ExtendField,
                        TemplateId = templateId,
                        TemplateUsedType = FieldTemplateUsedType.AddEdit,
                    }, null, null
);
                // The style field is pushed to the lowest sort order so it sorts ahead of every
                // other field once the list is sorted below. If the tag is absent, no field is
                // moved.
                var styleField = list.Find(item => item.TagObjectName == "TAG_SALESTASK_STYLE");
                if (styleField != null) styleField.SortOrder = -999999999;

                List<ZalvoLio.Model.ConstDefineCustomSettingInfo> extFiledsList = salesTaskManager.GetExtFiledsList(templateId);
                if (extFiledsList != null && extFiledsList.Count > 0)
                {
                    // The extension fields join the list before sorting, so they are ordered
                    // together with the template fields and do not trail after them.
                    list.AddRange(extFiledsList);
                }
                // Ordering comes from the manager's SortCoTempleate comparison, which therefore
                // also decides where the style field moved above ends up.
                list.Sort(salesTaskManager.SortCoTempleate);
                // The main form leaves out product and commodity columns, quantity, the service
                // assistor, creator name, create date and the field tagged 虚拟利润; whether products
                // are present is reported separately through ProductField.
                List<ConstDefineCustomSettingInfo> masterFields = list.FindAll(item => item.CoTableField != "ProductAll" && !item.CoTableField.Contains("Commodity") && item.TagObjectName != "TAG_SALESTASK_QTY" && item.TagObjectName != "TAG_SalesTask_ServiceAssistor" && item.TagObjectName != "虚拟利润" && item.TagObjectName != "TAG_SALESTASK_CREATORNAME" && item.TagObjectName != "TAG_SALESTASK_CREATEDATE");
                if (ViewBag.EnableSchedule)
                {
                    // Added after sorting, so this next-contact-time field always comes last
                    // whatever its SortOrder of 10000 says; it is added only when the schedule
                    // module is valid.
                    masterFields.Add(new ZalvoLio.Model.ConstDefineCustomSettingInfo()
                    {
                        CanEdit = 1,
                        CoObject = "SalesTask",
                        ShowType = FormFieldShowType.RequestTime,
                        IsDynamic = false,
                        IsAllowNull = 1,
                        IsShowInAdd = 1,
                        IsDetail = 0,
                        IsSysData = 1,
                        SortOrder = 10000,
                        TagObjectName = "TAG_SalesTask_NotifyTime",
                        TagObjectValue = "下次联系时间",
                        CoTableField = "NextNotifyTime",
                        GetValueFlag = FieldValueFlag.IsSchedule
                    });
                }
                this.ViewBag.MasterFields = masterFields;
                // Searches the full sorted list rather than masterFields, because masterFields has
                // already dropped the ProductAll column.
                bool isProductField = (list.Find(item => item.TagObjectName == "TAG_SalesTask_ProductAll")) != null;
                this.ViewBag.ProductField = isProductField;

                #endregion 单据
            }
            else
            {
                // A new task with no style cannot be set up yet, so the user is sent to pick one.
                // An existing task without a style falls through to the view with none of the
                // template setup.
                if (insertFlag)
                {
                    return Redirect2Action("SelectSalesTaskStyle", null);
                }
            }
            // Add and edit share one view; the model is passed with any StatusID change made
            // above.
            return View("AddSalesTask", model);
        }
        #endregion
    }
}
