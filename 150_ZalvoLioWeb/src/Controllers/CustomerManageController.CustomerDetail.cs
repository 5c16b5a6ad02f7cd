/*
 * Builds the customer detail page for one record and renders the CustomerDetailUI view with the
 * record's DataRow as its model. It loads the row, works out whether the protection period has
 * ended, and turns per-record and per-module rights into ViewBag flags. It then resolves the
 * record's template, the four classification paths, labels, favourite and attention state, an
 * optional change log and the default mailbox. Any exception along the way ends the request on the
 * error page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Web.Models;

namespace ZalvoLio.Web.Controllers
{
    public partial class CustomerManageController : CustomerManageBaseController
    {
        /// <summary>
        /// Read-only GET action. typeId selects the customer record. startChangeDate and
        /// endChangeDate are only used when showCangeLog is true.
        /// </summary>
        [HttpGet]
        public ActionResult GetCustomerDetail(string typeId, bool showFunButtons = true, bool showLabel = true,bool showCangeLog=false,DateTime? startChangeDate=null,DateTime? endChangeDate=null)
        {
            // Every failure, including the not-found and missing-template cases thrown below, is
            // caught by the single handler at the end and turned into an error-page redirect.
            try
            {
                //检查是否还在进驻期    
                InterunitManager interunitManager = new InterunitManager();
                // A null row means no record matches typeId, and the next line turns that into an
                // exception.
                DataRow data = new InterunitManageDAL().SelectInterunitInfo(typeId);
                if (data == null) { throw new Exception(UILang.CustomerManage.CUSTOMER_NOTFIND); }
                int TempletProtectDay = ConfigBuilder.Create<CustomerConfigInfo>(true).InterunitProtectTime;
                // Only calendar dates are compared, so the time of day is ignored. A record
                // created 10 days ago with TempletProtectDay set to 10 gives isEnd true. A setting
                // of 0 or less never ends protection.
                bool isEnd = TempletProtectDay > 0 && Convert.ToDateTime(data["CreateDate"]).AddDays(TempletProtectDay).Date <= DateTime.Now.Date;

                //常量：模块显示
                ViewBag.Modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

                /*相关对象显示判断*/
                List<CoObjectConfigItemInfo> items = UserHelper.CurrentUserConfigInfo.InterunitCoObjectItems.FindAll(item => item.EnName != "BasicInfo");
                // Each flag is true when at least one configured related-object item, other than
                // BasicInfo, has that type.
                ViewBag.CoActivity = items.Find(p => p.Type == CrmBizObjectType.Activity) != null;
                ViewBag.CoFee = items.Find(p => p.Type == CrmBizObjectType.Fee) != null;
                ViewBag.CoService = items.Find(p => p.Type == CrmBizObjectType.Service) != null;
                ViewBag.CoContract = items.Find(p => p.Type == CrmBizObjectType.Contract) != null;
                ViewBag.CoSchedule = items.Find(p => p.Type == CrmBizObjectType.Schedule) != null;
                ViewBag.CoSalesTask = items.Find(p => p.Type == CrmBizObjectType.SalesTask) != null;
                ViewBag.CoSalesRegister = items.Find(p => p.Type == CrmBizObjectType.SalesOrder) != null;
                ViewBag.CoPrice = items.Find(p => p.Type == CrmBizObjectType.Quotation) != null;

                //详情按钮
                var right = new RightManager();
                int ownerId = 0;
                string ownerType = "";
                // The out value ownerId carries the operation-right bit flags for this record and
                // is cast on the next line. ownerType is compared with the current user's TypeID
                // to decide ownership.
                right.GetSingleRecordRight(CrmBizObjectType.InterUnit, RightModuleOpType.InterUnitOper, RightModuleViewType.InterUnitView, typeId, out ownerId, out ownerType);
                OperationRightType opRight = (OperationRightType)ownerId;

                // Each check with == requires every bit of the flag to be set. Edit is granted by
                // EditAll, or by EditSelf when the current user is the owner.
                ViewBag.Edit = ((opRight & OperationRightType.EditAll) == OperationRightType.EditAll) ||
                    (((opRight & OperationRightType.EditSelf) == OperationRightType.EditSelf) && ownerType == CurrentUserInfo.TypeID);
                ViewBag.Delete = ((opRight & OperationRightType.DelAll) == OperationRightType.DelAll) ||
                    (((opRight & OperationRightType.DelSelf) == OperationRightType.DelSelf) && ownerType == CurrentUserInfo.TypeID);

                // Secret fields are visible with the SeeSecrecy right or to the owner, whether
                // or not the protection period has ended.
                ViewBag.SeeSecret = (opRight & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || ownerType == CurrentUserInfo.TypeID;

                // After protection ends, edit and delete also need the ProtectTime flag.
                // This runs after Edit and Delete are first set, so it can only narrow them.
                if (isEnd)
                {
                    // This test is != 0, so any ProtectTime bit that is set is enough. The checks
                    // above require the full flag.
                    ViewBag.Edit = ViewBag.Edit && ((opRight & OperationRightType.ProtectTime) != 0);
                    ViewBag.Delete = ViewBag.Delete && ((opRight & OperationRightType.ProtectTime) != 0);
                }

                // These flags are not narrowed by isEnd, so they stay the same after protection
                // ends.
                ViewBag.ChangeOwner = (opRight & OperationRightType.ChangeOwner) == OperationRightType.ChangeOwner;
                ViewBag.Share = (opRight & OperationRightType.Share) == OperationRightType.Share;
                ViewBag.Export = (opRight & OperationRightType.Export) == OperationRightType.Export;
                ViewBag.Print = (opRight & OperationRightType.Print) == OperationRightType.Print;

                ViewBag.Erp = (opRight & OperationRightType.ViewErp) == OperationRightType.ViewErp;

                ViewBag.SeeTab = (opRight & OperationRightType.SeeTab) == OperationRightType.SeeTab;


                //客户明细过程
                opRight = right.GetOperationRight(RightModuleOpType.ActivityOper, "");
                // opRight is reused from here on. It now holds module-wide rights, fetched with an
                // empty second argument, instead of the rights for this record.
                ViewBag.ActivityAdd = (opRight & OperationRightType.Add) == OperationRightType.Add;

                opRight = right.GetOperationRight(RightModuleOpType.FeeManageOper, "");
                ViewBag.FeeAdd = (opRight & OperationRightType.Add) == OperationRightType.Add;

                opRight = right.GetOperationRight(RightModuleOpType.ServiceManageOper, "");
                ViewBag.ServiceAdd = (opRight & OperationRightType.Add) == OperationRightType.Add;

                opRight = right.GetOperationRight(RightModuleOpType.ContractOper, "");
                ViewBag.ContractAdd = (opRight & OperationRightType.Add) == OperationRightType.Add;

                // Scheduling has no add right of its own. Any view right other than None allows
                // adding.
                ViewBag.ScheduleAdd = right.GetViewRight(RightModuleViewType.ScheduleView) != ViewRightType.None;

                opRight = right.GetOperationRight(RightModuleOpType.SalesTaskOper, "");
                ViewBag.SalesTaskAdd = (opRight & OperationRightType.Add) == OperationRightType.Add;

                opRight = right.GetOperationRight(RightModuleOpType.SalesRegisterOper, "");
                ViewBag.SalesRegisterAdd = (opRight & OperationRightType.Add) == OperationRightType.Add;

                opRight = right.GetOperationRight(RightModuleOpType.PriceOper, "");
                ViewBag.PriceAdd = (opRight & OperationRightType.Add) == OperationRightType.Add;

                // Audit is read from the price module's rights, because opRight was last assigned
                // from PriceOper.
                ViewBag.Audit = (opRight & OperationRightType.Audit) == OperationRightType.Audit;

                string templateStyle = data["Style"].ToString();
                int templateID = 1;

                // The column must exist and be non-null. Otherwise a BusinessException is thrown,
                // so templateID always comes from the row when the page renders.
                if (data.Table.Columns.Contains("UsetempletID") && data["UsetempletID"] != System.DBNull.Value)
                {
                    templateID = Convert.ToInt32(data["UsetempletID"]);
                }
                else
                {
                    throw new BusinessException("此客户没有关联的模版，无法显示明细。");
                }

                /*详细信息*/
                ViewBag.class1FullName = interunitManager.GetTreePath(TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Interunit_Classification1Name, templateID), !string.IsNullOrEmpty(data["Classification1"].ToString()) ? Convert.ToInt32(data["Classification1"].ToString()) : 0);
                // As on the line above, an empty classification value is passed as 0. A non-empty
                // value that is not numeric throws and ends on the error page.
                ViewBag.class2fullName = interunitManager.GetTreePath(TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Interunit_Classification2Name, templateID), !string.IsNullOrEmpty(data["Classification2"].ToString()) ? Convert.ToInt32(data["Classification2"].ToString()) : 0);
                ViewBag.class3fullName = interunitManager.GetTreePath(TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Interunit_Classification3Name, templateID), !string.IsNullOrEmpty(data["Classification3"].ToString()) ? Convert.ToInt32(data["Classification3"].ToString()) : 0);
                ViewBag.class4fullName = interunitManager.GetTreePath(TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Interunit_Classification4Name, templateID), !string.IsNullOrEmpty(data["Classification4"].ToString()) ? Convert.ToInt32(data["Classification4"].ToString()) : 0);
                ViewBag.typeId = typeId;

                // The view must read this key with this exact spelling.
                ViewBag.SowFunButtons = showFunButtons;

                ViewBag.ShowLabel = showLabel;
                ViewBag.templateId = templateID;

                ViewBag.HasTransfer = new InterunitTransferManager().HasTransfer(typeId);
                ViewBag.IsFavorite = new FavoriteManager().CheckFavoriteExists(FavoriteType.Interunit, typeId);

                // The template's EnabledForm setting chooses the layout. When it is true, a form
                // is required. Otherwise the view gets a field list.
                ViewBag.EnabledForm = new InterunitTemplateManager().GetTemplate(templateID).EnabledForm;

                if (ViewBag.EnabledForm == true)
                {
                    // The form is fetched only to check that it exists. It is not handed to the
                    // view.
                    var formInfo = new FormManage().GetForm(FormFieldType.InterunitField, templateID);
                    if (formInfo == null)
                    {
                        throw new BusinessException(UILang.CustomerManage.CUSTOMETEMPLATE_FORM_NOTFIND);
                    }
                }
                else
                {
                    TemplateFieldManager manager = new TemplateFieldManager();
                    FieldTemplateListQueryFilter filter = new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.InterUnit,
                        FieldType = FieldTemplateFieldType.All,
                        TemplateId = templateID,
                        TemplateUsedType = FieldTemplateUsedType.ForMipShow
                    };
                    // ViewBag.Templates is set only in this branch, so it stays unset when the
                    // template uses a form.
                    List<ConstDefineCustomSettingInfo> dtdefineinfos = manager.GetFieldList(filter, new List<string>() { "TAG_INTERUNIT_CREATEDATE", "TAG_INTERUNIT_MODIFYDATE" });
                    ViewBag.Templates = dtdefineinfos;
                }

                // Gets the detail setting for the template style with the arguments "Col1" and
                // true, and passes it to the view as the left-side related objects.
                ViewBag.LeftCoObjects = interunitManager.GetDetailSetting(templateStyle, "Col1", true);

                InterunitLableManager labelMgr = new InterunitLableManager();
                ViewBag.SysLabels = labelMgr.GetLabels(templateStyle, true);

                // SysLabels come from the template style, while this line gets the labels attached
                // to this particular record.
                ViewBag.InterunitLabels = labelMgr.GetInterunitLabels(typeId);

                ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.InterUnit, typeId);

                // ChangeList is filled only on request. Null start or end dates are passed through
                // unchanged.
                if (showCangeLog)
                {
                    //客户变更详情
                    ViewBag.ChangeList = new InterunitAnalyzeManager().GetInterunitChangeDetail(typeId, startChangeDate, endChangeDate);
                }
                var mailDal = new MailSettingManager();
                List<OutsideMailSettingInfo> ls = mailDal.GetList("");

                // -1 stays in place when no mailbox is marked as default. The loop does not stop
                // early, so if several are marked, the last one in the list wins.
                ViewBag.MailBoxId = -1;
                foreach (var item in ls)
                {
                    if (item.IsDefaultMail == true)
                    {
                        ViewBag.MailBoxId = item.ID;
                    }
                }

                // Whether records of this template style need audit, resolved through the manager
                // from the style value read earlier.
                ViewBag.StyleNeedAudit = interunitManager.NeedAudit(templateStyle);

                // The raw DataRow is the view model, so the view reads columns by name.
                return View("CustomerDetailUI", data);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the error page, so not-found,
                // missing-template and unexpected errors all show their message text there.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
