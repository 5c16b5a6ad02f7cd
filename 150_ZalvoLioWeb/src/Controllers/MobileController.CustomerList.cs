/*
 * Serves the mobile customer and contact screens. It returns a paged contact list as JSON, renders
 * a contact fragment, builds a customer detail page with permission flags, prepares a tree picker,
 * pages through customers in three query modes, and prepares a blank customer for the add form.
 * Each action creates its managers and data-access objects fresh per call and keeps no state
 * between requests. Results and flags reach the views through ViewBag or the model. Every action
 * catches any exception itself, as a JSON error for the list call and an error page or view for
 * the rest. The detail and list actions compute the schedule-add flag the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using System.Data;
using ZalvoLio.ProductModules;
using ZalvoLio.Web.Models;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController:MobileBaseController
    {

        /// <summary>
        /// 联系人移动端列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetLinkmanList(LinkManSearchFilter filter,int pageIndex)
        {


            try
            {
                // The page size is fixed here, so the client can only choose which page to fetch,
                // not how many rows it gets.
                int pageSize = 10;
                var linkmanList = new LinkMananager().GetLinkManList(filter, pageIndex, pageSize, 0);
                return this.CrmJson(linkmanList);
            }
            catch (Exception ex)
            {
                // Errors are serialized through the same JSON helper as results, so the client
                // gets a JSON error body rather than an HTML error page.
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 显示联系人片段
        /// </summary>
        /// <param name="typeID">客户ID</param>
        /// <returns>片段视图</returns>
        [HttpPost]
        public ActionResult GetLinkmanPartial(string typeID)
        {
            try
            {
                // The field definitions come from contact template 1 and are restricted by the
                // listed tags, so the partial view has the captions and settings for these contact
                // fields.
                this.ViewBag.linkmanfields = new TemplateFieldManager().GetFieldsRange(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.LinkMan,
                    TemplateId = 1
                },
                    new List<string> {"TAG_LINKMAN_NAME", 
                                      "TAG_LINKMAN_SEX",
                                      "TAG_LINKMAN_JOB",
                                      "TAG_LINKMAN_MOBILEPHONE",
                                      "TAG_LINKMAN_QQ",
                                      "TAG_LINKMAN_OFFICEEMAIL",
                                      "TAG_LINKMAN_PERSONEMAIL",
                                      "TAG_LINKMAN_CLASSIFICATION1",
                                      "TAG_LINKMAN_OFFICEPHONE",
                                      "TAG_LINKMAN_CALL",
                                      }, true);
                // Contacts are read straight through the data layer as a DataTable for the given
                // customer ID, and that table is the view's model.
                DataTable dt =  new LinkManManageDAL().SelectLinkManList(typeID,10);       
                return this.View("LinkmanPartial", dt);
            }
            catch (Exception exc)
            {
                return this.View(exc.Message);
            }
        }

        public ActionResult ViewCustomersDetail(string typeId)
        {
            try
            {
                InterunitManager interunitManager = new InterunitManager();
                // A missing customer comes back as null and is turned into an exception below, so
                // the catch block sends the user to the error page with the not-found text.
                DataRow interunitItem = new InterunitManageDAL().SelectInterunitInfo(typeId);

                if (interunitItem == null)
                {
                    throw new Exception(UILang.CustomerManage.CUSTOMER_NOTFIND);
                }
                ///根据客户模板加载某模板下客户管理的模板定义内容
                int customerUseTemplateId = 1;
                // The template ID is read only when the column exists and holds a value. The
                // default of 1 is overwritten or never used, because every other case throws.
                if (interunitItem.Table.Columns.Contains("UsetempletID") && interunitItem["UsetempletID"] != DBNull.Value)
                {
                    customerUseTemplateId = Convert.ToInt32(interunitItem["UsetempletID"]);
                }
                else
                {
                    // This business exception is caught by the same catch block, so its message
                    // appears on the error page rather than reaching the caller.
                    throw new BusinessException("此客户没有关联的模版，无法显示明细。", null, -1);
                }

                RightManager rightManager = new RightManager();

                int opRight;
                string creatorTypeId;
                // The detail-view SEE right for this one record comes back through out parameters
                // as a numeric flag set plus the record creator's ID.
                rightManager.GetSingleRecordRight(CrmBizObjectType.Interunit, RightModuleOpType.SEE,
                    RightModuleViewType.Detail, typeId, out opRight, out creatorTypeId);
                OperationRightType interunitOperation = (OperationRightType)opRight;
                // Secret fields are shown if the SeeSecrecy bit is set in the flag set, or if the
                // current user created the record. For example, a creator without the bit still
                // sees them.
                ViewBag.SeeSecret = ((interunitOperation & Model.OperationRightType.SeeSecrecy) == Model.OperationRightType.SeeSecrecy)
                || (creatorTypeId == CurrentUserInfo.TypeID);

                HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                bool selfcontactModulesHasRight = modules.Contains(SoftWareMoudle.SELF_CONTACT);
                var contactRightType = rightManager.GetViewRight(RightModuleViewType.ScheduleView);
                bool contactRightTypeHasRight = !(contactRightType == ViewRightType.None);
                // Adding a schedule needs both the SELF_CONTACT module licence and a schedule view
                // right other than None. ShowCustomersList repeats this same check.
                ViewBag.ScheduleAdd = selfcontactModulesHasRight && contactRightTypeHasRight;
                TemplateFieldManager ftmanager = new TemplateFieldManager();
                // The detail-form fields are loaded for the customer's own template, with the
                // create and modify date tags passed as the tag list. The view renders the record
                // through these definitions.
                List<ConstDefineCustomSettingInfo> templates = ftmanager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Interunit,
                    FieldType = FieldTemplateFieldType.FORM,
                    TemplateId = customerUseTemplateId,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed,
                }, new List<string> {
                                                                                                    "TAG_INTERUNIT_CREATEDATE",
                                                                                                    "TAG_INTERUNIT_MODIFYDATE",
                }, null, null);
                this.ViewBag.Templates = templates;
                this.ViewBag.TypeID = typeId;

                return this.View(interunitItem);
            }
            catch (Exception exc)
            {
                // Every failure in this action ends on the error page, including not found and no
                // template.
                return this.RedirectToErrorPage(exc.Message);
            }

        }

        /// <summary>
        /// 选择树
        /// </summary>
        /// <param name="type"></param>
        /// <param name="coTempletId"></param>
        /// <param name="DisabledTemplateifferentNode"></param>
        /// <param name="isMultiSelect"></param>
        /// <param name="defaultSelectItems"></param>
        /// <param name="disabledNodes"></param>
        /// <returns></returns>
        public ActionResult SelectTree(TreeType type, int coTempletId = 1, bool DisabledTemplateifferentNode = false, bool isMultiSelect = false, string defaultSelectItems = "", string disabledNodes = "")
        {
            try
            {
                // The tree type name is kept for the view before any lookup, so it is set even if
                // a later step throws.
                this.ViewBag.TreeType = type.ToString();

                // The tree metadata depends on the current user, the tree type and the template
                // ID. Its RootID is later used as the parent value of top-level nodes.
                TreeTypeInfo treetypeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, type, coTempletId);

                // Splitting an empty string gives a list with one empty entry, not an empty list.
                // With the defaults, both lists hold a single empty string.
                List<string> string_defaultSelectItems = defaultSelectItems.Split(',').ToList();

                List<string> string_disabledNodes = disabledNodes.Split(',').ToList();

                TreeCommonManagerDAL manager = new TreeCommonManagerDAL();
                DataTable table = manager.SelectList(treetypeInfo, CurrentUserInfo);
                {
                    // For the three style and template tree types only, every row whose HasRight
                    // is not "1" is added to the disabled nodes. The caller's disabled list is
                    // extended, not replaced. Other tree types use the caller's list unchanged.
                    switch (type)
                    {
                        case TreeType.Style:
                        case TreeType.InterunitUseTemplet:
                        case TreeType.InterunitStyle:
                            foreach (DataRow item in table.Rows)
                            {
                                if (item["HasRight"].ToString() != "1")
                                {
                                    string_disabledNodes.Add(item["TypeID"].ToString());
                                }
                            }
                            break;
                    }

                    // The flat table becomes nested JSON by matching ParentID to TypeID, with the
                    // first five levels expanded. When DisabledTemplateifferentNode is true, nodes
                    // whose UsetempletID differs from coTempletId can be disabled.
                    this.ViewBag.value = ConvertDataTableToJsonTreeData(table, new DataTableToJsonTreeOption()
                    {
                        RootNodeParentValue = treetypeInfo.RootID,
                        ParentFieldName = "ParentID",
                        ValueFieldName = "TypeID",
                        TextFieldName = "Name",
                        CurrentTemplateId = coTempletId,
                        DisabledTemplateIDifferentNode = DisabledTemplateifferentNode,
                        UsetempletFieldName = "UsetempletID",
                        IsExpendFirstLevel = true,
                        IsExpendSecondLevel = true,
                        IsExpendThirdLevel = true,
                        IsExpendFourthLevel = true,
                        IsExpendFifthLevel = true,
                        NeedInitSelectItem = string_defaultSelectItems,
                        DisabledNodes = string_disabledNodes,
                    });
                }

                return View();
            }
            catch (Exception exc)
            {
                return RedirectToErrorPage(exc.Message);
            }
        }

        /// <summary>
        /// 客户移动端助手 客户列表
        /// </summary>
        /// <param name="stype"></param>
        /// <param name="pageIndex"></param>
        /// <param name="keyWords"></param>
        /// <returns></returns>
        public ActionResult ShowCustomersList(string stype, int pageIndex, string keyWords = "")
        {
            try
            {
                HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                bool selfcontactModulesHasRight = modules.Contains(SoftWareMoudle.SELF_CONTACT);
                var contactRightType = new RightManager().GetViewRight(RightModuleViewType.ScheduleView);
                bool contactRightTypeHasRight = !(contactRightType == ViewRightType.None);
                this.ViewBag.ScheduleAdd = selfcontactModulesHasRight && contactRightTypeHasRight;
                // The page size is fixed at ten rows for every mode, and the pager links below use
                // the same value.
                int pageSize = 10;//设置显示多少条
                // A null or blank mode falls back to keyword search, so the first visit without
                // parameters shows the search list.
                stype = string.IsNullOrWhiteSpace(stype) ? "search" : stype;

                InterunitManager iManager = new InterunitManager();
                ListAndTotalCount<ZalvoLio.Model.InterunitInfo> list = null;

                // "search" filters audited, non-deleted customers by keyword. The two quick modes
                // use date-ranged filters instead and ignore keyWords.
                if (stype == "search")
                {
                    InterunitSearchFilter filter = new InterunitSearchFilter() { Keywords = keyWords, StyleTypeId = "00001", IsDeleted = false,IsAudit=CustomerAuditStatus.Audit };
                    list = iManager.GetInterunitList(filter, pageIndex, pageSize, string.Empty);
                }
                else if (stype == "threeday")
                {
                    // The date-to-string-to-date round trip drops the time of day, so the range
                    // runs from midnight today to midnight two days later. For example, a call at
                    // 15:30 on day D gives D 00:00 to D+2 00:00.
                    InterunitQuickQueryFilter f = new InterunitQuickQueryFilter()
                    {

                        EndDate = Convert.ToDateTime(System.DateTime.Now.ToString("yyyy-MM-dd")).AddDays(2),
                        StartDate = Convert.ToDateTime(System.DateTime.Now.ToString("yyyy-MM-dd")),
                        QueryType = "selfcontact",
                        IsAudit=(int)CustomerAuditStatus.Audit
                    };
                    list = iManager.GetInterunitList(f, pageIndex, pageSize, string.Empty);
                }
                else if (stype == "my")
                {
                    // Start and end are both midnight today. AddDays(0) leaves the dates
                    // unchanged.
                    InterunitQuickQueryFilter f = new InterunitQuickQueryFilter()
                    {
                        EndDate = Convert.ToDateTime(System.DateTime.Now.ToString("yyyy-MM-dd")).AddDays(0),
                        StartDate = Convert.ToDateTime(System.DateTime.Now.ToString("yyyy-MM-dd")).AddDays(0),
                        QueryType = "concern",
                        IsAudit=(int)CustomerAuditStatus.Audit
                    };
                    list = iManager.GetInterunitList(f, pageIndex, pageSize, string.Empty);
                }
                // The pager keeps the mode and keywords so that moving between pages stays in the
                // same list. For example, page 3 of "my" links to pageIndex 2 and 4 with stype=my.
                MobilePagerModel pagerModel = new MobilePagerModel();
                pagerModel.TotalCount = list.TotalCount;
                pagerModel.PageIndex = pageIndex;
                pagerModel.PageSize = pageSize;
                pagerModel.PreviousURL = ResourceRef.Url("~/m/Customer/ShowCustomersList/") + "?stype=" + stype + "&pageIndex=" + (pageIndex - 1).ToString() + "&keyWords=" + keyWords;
                pagerModel.NextURL = ResourceRef.Url("~/m/Customer/ShowCustomersList/") + "?stype=" + stype + "&pageIndex=" + (pageIndex + 1).ToString() + "&keyWords=" + keyWords;
                ViewBag.PagerModel = pagerModel;
                ViewBag.ShowType = stype;
                ViewBag.Keywords = keyWords;
                return View(list);
            }
            catch (Exception exc)
            {
                // Any failure, including one from the list query, redirects to the error page with
                // the exception message.
                return RedirectToErrorPage(exc.Message);
            }
        }



        /// <summary>
        /// 客户增加和编辑
        /// </summary>
        /// <param name="style">样式</param>
        /// <param name="styleName"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CustomerOperation(string style = "", string styleName = "")
        {
            try
            {
                InterunitManager iManager = new InterunitManager();
                RightManager rightManager = new RightManager();
                // 权限管理实体
                // 客户管理实体
                InterunitInfo interunitInfo = new InterunitInfo();


                // With no style, a blank InterunitInfo is returned without a serial number,
                // template or department.
                if (!string.IsNullOrWhiteSpace(style))
                {
                    int? usetempletID = null;
                    if (!string.IsNullOrWhiteSpace(style))
                    {
                        // A style whose template cannot be found is cleared below, so the form is
                        // treated as having no valid style.
                        usetempletID = iManager.GetUseTemplate(style);
                    }
                    if (!usetempletID.HasValue)
                    {
                        style = string.Empty;
                    }
                    if (!string.IsNullOrWhiteSpace(style))
                    {
                        // The add right is checked against the chosen style before the audit state
                        // is worked out.
                        rightManager.HasOperationRight(OperationRightType.Add, style);

                        //返回'是'需要审核
                        if (iManager.hasAudit(style))
                        {
                            // For styles that need auditing, the new customer starts as audited
                            // only if the user holds EditAll on that style. Otherwise it waits for
                            // audit.
                            interunitInfo.IsAudit = (rightManager.GetOperationRight(RightModuleOpType.NORMAL, style) & OperationRightType.EditAll) == OperationRightType.EditAll;
                        }
                        else
                        {
                            // Styles without auditing mark the customer as audited straight away.
                            interunitInfo.IsAudit = true;
                        }

                    }
                    else
                    {
                        // Reached when the style had no template and was cleared, so the customer
                        // starts as not audited.
                        interunitInfo.IsAudit = false;
                    }
                    // A serial number is drawn for the current user each time the form is
                    // prepared, so it is there before the user saves.
                    interunitInfo.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Interunit, CurrentUserInfo.TypeID);
                    interunitInfo.UsetempletID = usetempletID;
                    interunitInfo.Style = style;
                    interunitInfo.StyleName = styleName;
                    interunitInfo.Department = CurrentUserInfo.DepartmentTypeId;
                    interunitInfo.DynamicPropertys = new Dictionary<string, object>();
                    TemplateFieldManager manager = new TemplateFieldManager();
                    // Field definitions are loaded only when a template exists. Without one,
                    // RequiredFields is never set in ViewBag.
                    if (interunitInfo.UsetempletID.HasValue)
                    {
                        List<ConstDefineCustomSettingInfo> customItemList = manager.GetFieldList(new FieldTemplateListQueryFilter()
                        {
                            CobjectType = CrmBizObjectType.Interunit,
                            FieldType = FieldTemplateFieldType.FORM,
                            TemplateId = interunitInfo.UsetempletID.Value,
                            TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed,
                        }, new List<string>{  "TAG_INTERUNIT_STYLE",
                                            "TAG_INTERUNIT_CREATEDATE",
                                            "TAG_INTERUNIT_MODIFYDATE",
                                            "TAG_INTERUNIT_LINKPERSON",
                                            "TAG_INTERUNIT_LINKPERSONTEL",
                                            "TAG_INTERUNIT_LINKPERSONMOBILE"
                        }, null, null);
                        // A field counts as required when isAllowNull is 0. The view gets only
                        // these to enforce mandatory input.
                        this.ViewBag.RequiredFields = customItemList.FindAll((ConstDefineCustomSettingInfo item) =>
                        {
                            return item.isAllowNull == 0;
                        });
                    }
                }

                // The prepared customer is the model for both the add form and the blank form.
                return View(interunitInfo);
            }
            catch (Exception exc)
            {
                return RedirectToErrorPage(exc.Message);
            }
        }
    }
}
