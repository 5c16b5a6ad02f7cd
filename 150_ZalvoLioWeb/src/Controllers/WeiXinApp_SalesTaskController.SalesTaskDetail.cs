/*
 * Builds the mobile detail page for one sales task, identified by typeId. It checks the current
 * user's edit right on that record and decides whether progress records may be written, with both
 * flags narrowed by sales configuration when StatusID is 12. It then loads the default SalesTask
 * template, merges the template's master fields with the extension fields, and adds product detail
 * columns only when a "ProductAll" field is present. Assistors, products, progress records and the
 * follow state go into ViewBag, and the task's messages are marked read before the view is
 * returned.
 */
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.WeiXinWeb;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_SalesTaskController : CRMWeiXinAppBaseController
    {
        #region 查看销售任务详细
        [HttpGet]
        public ActionResult SalesTaskDetail(string typeId)
        {
            try
            {
                // With no current user the action returns null and nothing below runs.
                if (!UserExists())
                {
                    return null;
                }
                //初始化url
                ViewBag.ModifySalesTaskUrl = GetWeiXinUrl("ModifySalesTask");
                LoginUserInfo userInfo = base.CurrentUserInfo;

                RightManager rightManager = new RightManager(base.CurrentUserInfo);
                int iRight = 0;
                string operatorID = "";
                // Fills iRight with a flag set and operatorID with the record's operator. Both are
                // read on the next lines.
                rightManager.GetSingleRecordRight(CrmBizObjectType.SalesTask, RightModuleOpType.Edit, RightModuleViewType.All, typeId, out iRight, out operatorID);
                OperationRightType viewRight = (OperationRightType)iRight;
                // Editing is allowed with the EditAll flag alone, or with the EditSelf flag when
                // the record's operator is the current user. For example, EditSelf with operatorID
                // "A" lets user "A" edit but not user "B".
                ViewBag.Edit = (viewRight & OperationRightType.EditAll) == OperationRightType.EditAll || ((viewRight & OperationRightType.EditSelf) == OperationRightType.EditSelf && operatorID == base.CurrentUserInfo.TypeID);

                SalesTaskManager salesTaskManager = new SalesTaskManager(userInfo);
                SalesTaskInfo salesTaskInfo = salesTaskManager.GetSalesTaskDetail(typeId);
                // Progress records can be written while the record has no check status, or after
                // its check has failed.
                ViewBag.WriteLog = !salesTaskInfo.RecordCheckStatus.HasValue || salesTaskInfo.RecordCheckStatus.Value == CheckStateType.CheckFailure;

                // For status 12, each configuration switch can only turn off a permission already
                // granted above, because both sides of each && must be true.
                if (salesTaskInfo.StatusID != null && salesTaskInfo.StatusID == 12)
                {
                    SalesConfigInfo salesConfigInfo = SystemConfigManager.Create<SalesConfigInfo>();
                    ViewBag.Edit = salesConfigInfo.IfCanEditSaleTaskAt9 && (bool)ViewBag.Edit;
                    ViewBag.WriteLog = salesConfigInfo.IfCanReplySaleTaskAt9 && (bool)ViewBag.WriteLog;
                }


                CRMSystemTemplateInfo defTempInfo = new CRMSystemTemplateManager(userInfo).GetDefaultTemplate(CrmBizObjectType.SalesTask);
                int defTempId = defTempInfo.TempletID;

                ViewBag.EnabledForm = defTempInfo.EnabledForm && !ModuleValidateManager.Instance.IsECTSaas;
                ViewBag.EnabledForm = false;

                TemplateFieldManager templateFieldManager = new TemplateFieldManager(userInfo);
                // Loads the template's master fields. The list is added to in place on the next
                // lines, so it must be a list that can be changed.
                List<ConstDefineCustomSettingInfo> fields = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.SalesTask,
                    FieldType = FieldTemplateFieldType.MasterField,
                    TemplateId = defTempId,
                    TemplateUsedType = FieldTemplateUsedType.Bill
                });

                List<ConstDefineCustomSettingInfo> customFields = salesTaskManager.GetExtFiledsList(defTempId);
                if (customFields != null && customFields.Count > 0)
                {
                    fields.AddRange(customFields);
                }

                // Sorts after merging, so extension fields are placed among the template fields by
                // SortCoTempleate and not simply added at the end.
                fields.Sort(new Comparison<ConstDefineCustomSettingInfo>(salesTaskManager.SortCoTempleate));
                ViewBag.MasterFields = fields;

                // 自定义模板值
                ViewBag.DynamicPropertys = new FormValueManager(userInfo).GetValue(FormFieldType.SalesTaskField, defTempId, typeId, FormDataType.Detail);

                //产品明细
                bool ProductField = fields.Find(p => { return p.CoTableField == "ProductAll"; }) != null;
                ViewBag.ProductField = ProductField;
                ViewBag.DetailFields = null;
                if (ProductField)
                {
                    List<ConstDefineCustomSettingInfo> fs = templateFieldManager.GetDetailFiled(CrmBizObjectType.SalesTask, defTempId, (int)PageType.CrmAdd);

                    if (fs != null && fs.Count > 0)
                    {
                        // Drops detail fields whose IsShowInAdd equals PageType.None before their
                        // names are set and the list is sorted.
                        fs.RemoveAll((item) => { if (item.IsShowInAdd == (int)PageType.None) return true; return false; });
                    }
                    fs = salesTaskManager.SetProductFiledNames(fs);
                    fs.Sort(new Comparison<ConstDefineCustomSettingInfo>(salesTaskManager.SortCoTempleate));
                    ViewBag.DetailFields = fs;
                }

                // The lookups below use the typeId from the request, but the progress-record
                // lookup uses the loaded task's TypeID and Style.
                ViewBag.AssistorData = salesTaskManager.GetSalesTaskAssistor(typeId);
                //产品明细
                ViewBag.SalesTaskProductList = new ProductManager(userInfo).GetProductList(typeId, CrmBizObjectType.SalesTask);
                //进展记录
                ViewBag.RecordList = salesTaskManager.GetSalesTaskRecord(salesTaskInfo.TypeID, salesTaskInfo.Style);
                // 是否关注
                ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(this.CurrentUserInfo.TypeID, CrmBizObjectType.SalesTask, typeId);
                // The task's messages are marked read only after all the data has loaded. An
                // exception before this line leaves them unread.
                UpdateMessageReadState(CrmBizObjectType.SalesTask, typeId);
                return View(salesTaskInfo);
            }
            catch (Exception ex)
            {
                // Any exception above sends the user to the error page with its message, so no
                // partial view is rendered.
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion
    }
}
