/*
 * An ASP.NET MVC controller for activity records. It serves list pages, a detail page, a
 * create/edit/resubmit form, progress notes, review and sign-off steps, deletion, related-object
 * links, Excel export, a map view, template and parameter settings, and a print view. Page actions
 * fill ViewBag with permission flags and field-template metadata, then render a view, and on any
 * exception they redirect to the error page. Posted or async actions call the BLL managers and
 * return their result or the caught exception through CrmJson. Two private helpers load the
 * reviewers and signers into ViewBag; the edit, detail and print actions call them before the view
 * renders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.DAL;
using ZalvoLio.ProductModules;
using ListItem = System.Web.UI.WebControls.ListItem;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// Each action builds its own manager instances per request, so no state is kept between calls;
    /// the only data shared within a request is ViewBag, which the private helpers write and the
    /// views read.
    /// </summary>
    public class ActivityController : ActivityBaseController
    {
        #region Activity模块页面请求代码

        #region 我的活动

        /// <summary>
        /// Renders the "my activities" list shell. Rows are fetched later through
        /// GetActivityDataList; this action only supplies the permission flags and the column
        /// definitions the view needs.
        /// </summary>
        [HttpGet]
        public ActionResult MyActivityIndex()
        {
            try
            {
                // EnabledKH comes from a module licence check for the current user's TypeID; the
                // same expression is repeated in most page actions so every view can show or hide
                // the related UI.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                RightManager rightManager = new RightManager();
                var operationRight = rightManager.GetOperationRight(RightModuleOpType.ActivityOper, "");
                // The operation right is treated as a bit set: a flag is granted when AND-ing with
                // its mask returns the mask itself. For example, a value of 5 with a mask of 4
                // gives 5 & 4 = 4, so the flag is granted; with a mask of 2 it gives 0, so it is
                // not.
                ViewBag.Add = ((int)operationRight & (int)OperationRightType.Add) == (int)OperationRightType.Add;
                ViewBag.Export = ((int)operationRight & (int)OperationRightType.Export) == (int)OperationRightType.Export;

                TemplateFieldManager fieldManager = new TemplateFieldManager();
                // Template 1 of the activity object type supplies the field-name dictionary that
                // the list view uses as its column captions.
                ViewBag.FiledNameDicts = fieldManager.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateId = 1
                });

                // The model is the list-UI field set, so the columns the view shows follow the
                // configured template rather than a fixed layout.
                return View(fieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                }));
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the error page; the exception itself is not
                // rethrown.
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion


        #region 流程审查

        /// <summary>
        /// Review-queue page. Its setup is identical to MyActivityIndex; only the view differs, and
        /// that view gets its rows from GetActivityCheckDataList.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityCheckIndex()
        {
            try
            {
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                RightManager rightManager = new RightManager();
                var operationRight = rightManager.GetOperationRight(RightModuleOpType.ActivityOper, "");
                ViewBag.Add = ((int)operationRight & (int)OperationRightType.Add) == (int)OperationRightType.Add;
                ViewBag.Export = ((int)operationRight & (int)OperationRightType.Export) == (int)OperationRightType.Export;

                TemplateFieldManager fieldManager = new TemplateFieldManager();
                ViewBag.FiledNameDicts = fieldManager.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateId = 1
                });

                return View(fieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 流程签阅

        /// <summary>
        /// Sign-off queue page with the same setup as the other list pages; its rows come from
        /// GetActivityReceiveDataList.
        /// </summary>
        [HttpGet]
        public ActionResult ActivitySignIndex()
        {
            try
            {
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                RightManager rightManager = new RightManager();
                var operationRight = rightManager.GetOperationRight(RightModuleOpType.ActivityOper, "");
                ViewBag.Add = ((int)operationRight & (int)OperationRightType.Add) == (int)OperationRightType.Add;
                ViewBag.Export = ((int)operationRight & (int)OperationRightType.Export) == (int)OperationRightType.Export;

                TemplateFieldManager fieldManager = new TemplateFieldManager();
                ViewBag.FiledNameDicts = fieldManager.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateId = 1
                });

                return View(fieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region 所有的活动
        /// <summary>
        /// All-activities page. Besides Add and Export it also exposes the Print flag, which the
        /// other list pages do not set.
        /// </summary>
        [HttpGet]
        public ActionResult MyAllActivityIndex()
        {
            try
            {
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);

                RightManager rightManager = new RightManager();
                var operationRight = rightManager.GetOperationRight(RightModuleOpType.ActivityOper, "");
                ViewBag.Add = ((int)operationRight & (int)OperationRightType.Add) == (int)OperationRightType.Add;
                ViewBag.Export = ((int)operationRight & (int)OperationRightType.Export) == (int)OperationRightType.Export;
                ViewBag.Print = ((int)operationRight & (int)OperationRightType.Print) == (int)OperationRightType.Print;

                TemplateFieldManager fieldManager = new TemplateFieldManager();
                ViewBag.FiledNameDicts = fieldManager.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateId = 1
                });

                return View(fieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 已删除的活动
        /// <summary>
        /// Deleted-activities page. No rights or module flags are placed in ViewBag here, only the
        /// column definitions and the field list.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityDeletedIndex()
        {
            try
            {
                TemplateFieldManager fieldManager = new TemplateFieldManager();
                ViewBag.FiledNameDicts = fieldManager.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateId = 1
                });

                return View(fieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #endregion

        #region Activity模块异步请求代码



        #region 获取MyActivity DT
        /// <summary>
        /// Returns one page of the current user's own activities as JSON. The last argument passed
        /// to GetListMine is a literal 0.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetActivityDataList(ActivitySearchMyFilter search, Nullable<int> pageIndex, Nullable<int> pageSize)
        {
            try
            {
                // The ref call runs before pageIndex.Value and pageSize.Value are read. If either
                // still had no value afterwards, .Value would throw InvalidOperationException,
                // which the catch turns into a JSON error.
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                // The posted CreatorTypeID is always replaced with the logged-in user's TypeID, so
                // the list is scoped to that user no matter what the client sends.
                search.CreatorTypeID = CurrentUserInfo.TypeID;
                return CrmJson(new ActivityManager().GetListMine(search, pageIndex.Value, pageSize.Value, 0));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 获取流程审查 DT
        /// <summary>
        /// Review-queue rows. The checker filter is forced to the current user before GetListCheck
        /// runs, and the result is returned as a list together with its total count for paging.
        /// </summary>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetActivityCheckDataList(ActivityCheckFilter search,
                                                    Nullable<int> pageIndex, Nullable<int> pageSize)
        {
            try
            {
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                search.CheckorTypeID = CurrentUserInfo.TypeID;
                ListAndTotalCount<ActivityInfo> result = new ActivityManager().GetListCheck(search, pageIndex.Value, pageSize.Value, 0);

                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 获取流程签结 DT
        /// <summary>
        /// Rows for activities received for sign-off, with ReceiveTypeID forced to the current
        /// user.
        /// </summary>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetActivityReceiveDataList(ActivityMineReceiveFilter search,
                                                Nullable<int> pageIndex, Nullable<int> pageSize)
        {
            try
            {
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                search.ReceiveTypeID = CurrentUserInfo.TypeID;
                ListAndTotalCount<ActivityInfo> result = new ActivityManager().GetListReceive(search, pageIndex.Value, pageSize.Value, 0);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
        #region 获取所有活动 DT
        /// <summary>
        /// Rows for the all-activities page. EmployeeTypeID is set from the session rather than the
        /// request before GetListAll runs.
        /// </summary>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetActivityAllDataList(ActivityAllFilter search,
                                                    Nullable<int> pageIndex, Nullable<int> pageSize)
        {
            try
            {
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                search.EmployeeTypeID = CurrentUserInfo.TypeID;
                ListAndTotalCount<ActivityInfo> result = new ActivityManager().GetListAll(search, pageIndex.Value, pageSize.Value, 0);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
        #endregion

        #region 用于Entity详细页面的异步请求代码

        #region 活动详情
        /// <summary>
        /// Print view for the all-activities list. It runs the same query as GetActivityAllDataList
        /// but passes the rows and the list-UI field set through ViewBag instead of JSON; on
        /// failure it returns a JSON error rather than redirecting.
        /// </summary>
        [HttpGet]
        public ActionResult PrintActivityList(ActivityAllFilter search,
            Nullable<int> pageIndex, Nullable<int> pageSize)
        {
            try
            {
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                search.EmployeeTypeID = CurrentUserInfo.TypeID;
                ListAndTotalCount<ActivityInfo> result = new ActivityManager().GetListAll(search, pageIndex.Value, pageSize.Value, 0);
                ViewBag.DataList = result.List;
                TemplateFieldManager fieldManager = new TemplateFieldManager();
                ViewBag.FieldList = fieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                });
                return View();
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        /// <summary>
        /// Builds the detail page for one activity. The steps are: per-record rights, reviewer and
        /// signer data, the detail model and its flags, the field layout with the description split
        /// out, the raw detail row, progress records with their attachments, and finally the
        /// type-template description switch.
        /// </summary>
        [HttpGet]
        public ActionResult GetActivityDetailsUI(string typeId)
        {
            try
            {
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);

                LoginUserInfo currentUserInfo = CurrentUserInfo;
                RightManager rightManager = new RightManager();
                int operationRight = 0;
                string recordOwner = "";
                // GetSingleRecordRight fills both out values: the rights bit set for this record
                // and the TypeID of its owner. The owner is needed for the "self" variants checked
                // below.
                rightManager.GetSingleRecordRight(CrmBizObjectType.Activity, RightModuleOpType.ActivityOper, RightModuleViewType.ActivityView, typeId, out operationRight, out recordOwner);
                var operationRightType = (OperationRightType)operationRight;
                // Edit is granted by EditAll, or by EditSelf only when the record owner equals the
                // current user. For example, a user holding only EditSelf sees Edit on their own
                // activity but not on a colleague's. Delete below follows the same rule with
                // DelAll and DelSelf.
                ViewBag.Edit = ((int)operationRightType & (int)OperationRightType.EditAll) == (int)OperationRightType.EditAll
                    || (((int)operationRightType & (int)OperationRightType.EditSelf) == (int)OperationRightType.EditSelf && recordOwner == CurrentUserInfo.TypeID);
                ViewBag.Delete = ((int)operationRightType & (int)OperationRightType.DelAll) == (int)OperationRightType.DelAll
                    || (((int)operationRightType & (int)OperationRightType.DelSelf) == (int)OperationRightType.DelSelf && recordOwner == CurrentUserInfo.TypeID);
                ViewBag.Export = ((int)operationRightType & (int)OperationRightType.Export) == (int)OperationRightType.Export;
                ViewBag.Print = ((int)operationRightType & (int)OperationRightType.Print) == (int)OperationRightType.Print;
                ViewBag.isCheck = ((int)operationRightType & (int)OperationRightType.Audit) == (int)OperationRightType.Audit;
                ViewBag.isSign = ((int)operationRightType & (int)OperationRightType.SignPerson) == (int)OperationRightType.SignPerson;

                // Passing false keeps each reviewer's and signer's existing opinion, so the detail
                // page shows the real approval state and flowIsStart can become true.
                GetActivityRelationCheckSign(typeId, false);


                ActivityManager activityManager = new ActivityManager();
                ActivityDetail model = activityManager.GetActivityDetail(typeId);
                ViewBag.IsConcern = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Activity, typeId);
                ViewBag.HaveHistory = activityManager.HasHistory(typeId);

                TemplateFieldManager fieldManager = new TemplateFieldManager();
                FieldTemplateListQueryFilter queryFilter = new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed,

                };
                // CREATEDATE and MODIFYDATE are passed as the second argument to GetFieldList, and
                // the returned list is what the detail view lays out.
                List<ConstDefineCustomSettingInfo> fieldNameDictsForDetail =
                    fieldManager.GetFieldList(queryFilter, new List<string>() { "TAG_ACTIVITY_CREATEDATE", "TAG_ACTIVITY_MODIFYDATE" });
                ViewBag.DetailConstDefineColumn = fieldNameDictsForDetail;

                int tagIndex = 0;
                int count = fieldNameDictsForDetail.Count;
                // Stops at the first field tagged TAG_ACTIVITY_DESCRIPTION. If none is found,
                // ViewBag.DescriptionColumn stays null and the list is left unchanged.
                for (; tagIndex < count; tagIndex++)
                {

                    if (fieldNameDictsForDetail[tagIndex].TagObjectName == "TAG_ACTIVITY_DESCRIPTION")
                    {
                        ViewBag.DescriptionColumn = fieldNameDictsForDetail[tagIndex];
                        break;
                    }
                }
                if (ViewBag.DescriptionColumn != null)
                {
                    fieldNameDictsForDetail.Remove(ViewBag.DescriptionColumn);//把内容字段放到下方独立展示
                }
                // Rows[0] expects GetDataTableDetail to return at least one row. An empty table
                // throws here, and the catch sends the user to the error page.
                ViewBag.DetailRow = activityManager.GetDataTableDetail(typeId).Rows[0];

                //进展记录
                ViewBag.ProgressList = activityManager.GetProgress2(typeId);
                // HasProgressAnnex is set to true without checking, and each progress record is
                // then given its own attachment list, found by object type ActivityRecord and the
                // record ID as a string.
                ViewBag.HasProgressAnnex = true;
                AnnexManager annexManager = new AnnexManager();
                foreach (ProgressRecordInfo progressRecordInfo in ViewBag.ProgressList)
                {
                    progressRecordInfo.AnnexInfoList = annexManager.GetList(new AnnexFilter
                    {
                        CobjectType = CrmBizObjectType.ActivityRecord,
                        CobjectTypeID = progressRecordInfo.ID.ToString(),
                    });
                }
                ViewBag.CurrentUserInfo = currentUserInfo;

                TypeTemplateInfo typeTemplateInfo = new ZalvoLio.BLL.TypeTemplateManager().GetTypeTemplateDetails(model.StyleID, TypeTemplate.Activity);
                // The description area is enabled when the activity's style has no type template,
                // or when the template's UseDes is set.
                ViewBag.EnabledDesc = (typeTemplateInfo == null || typeTemplateInfo.UseDes);

                return View("ActivityDetailsUI", model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region 活动的编辑、复制

        /// <summary>
        /// One form action with three modes. Edit mode needs oPaction equal to "edit"
        /// (case-insensitive) and a non-empty typeId. A blank create is used when orignalTypeID is
        /// empty. Otherwise the form is a resubmit pre-filled from orignalTypeID. The last two
        /// modes first check the Add right.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityOperation(string oPaction, string typeId, CrmBizObjectType? crmBizObject, string coObjectID,
            string coObjectOP, string orignalTypeID)
        {
            try
            {
                ViewBag.crmBizObject = crmBizObject;
                ViewBag.coObjectID = coObjectID;
                ViewBag.coObjectOP = coObjectOP;

                //禁止sql注入
                oPaction = oPaction.ReplaceSqlInjectChar();
                typeId = typeId.ReplaceSqlInjectChar();

                ViewBag.orignalTypeID = string.IsNullOrWhiteSpace(orignalTypeID) ? string.Empty : orignalTypeID;

                // These defaults describe a fresh form: not a resubmit, description shown,
                // template area hidden. The edit and resubmit branches below overwrite the flags
                // that apply to them.
                ViewBag.reSubmit = false;//重新提交


                ViewBag.EnabledDesc = true;//描述启用
                ViewBag.EnabledTemplate = false;//隐藏区域
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);

                ActivityDetail model = new ActivityDetail();
                ActivityManager activityManager = new ActivityManager();
                RightManager rightManager = new RightManager();
                // ToLower is called on oPaction directly, so a missing oPaction would throw before
                // any branch runs and the user would land on the error page.
                if (oPaction.ToLower() == "edit" && (!string.IsNullOrEmpty(typeId)))
                {
                    rightManager.HasSingleRecordEditRight(CrmBizObjectType.Activity, RightModuleOpType.ActivityOper, RightModuleViewType.ActivityView, typeId);
                    GetActivityRelationCheckSign(typeId, false);
                    model = activityManager.GetActivityDetail(typeId);
                    TypeTemplateInfo typeTemplateInfo = new ZalvoLio.BLL.TypeTemplateManager().GetTypeTemplateDetails(model.StyleID, TypeTemplate.Activity);
                    ViewBag.EnabledDesc = (typeTemplateInfo == null || typeTemplateInfo.UseDes);
                    // In edit mode the template area is shown only when the activity's style has a
                    // type template; the description follows that template's UseDes, as on the
                    // detail page.
                    ViewBag.EnabledTemplate = (typeTemplateInfo != null);

                    ViewBag.AnnexList = new ZalvoLio.BLL.AnnexManager().GetList(new ZalvoLio.Model.AnnexFilter()
                    {
                        CobjectType = CrmBizObjectType.Activity,
                        CobjectTypeID = typeId,
                    });
                }
                else
                {
                    rightManager.HasOperationRight(RightModuleOpType.ActivityOper, OperationRightType.Add);
                    if (string.IsNullOrWhiteSpace(orignalTypeID))
                    {
                        // A new activity has no flow yet, so the reviewer, signer and partner-unit
                        // lists start as empty JSON arrays for the view's pickers.
                        ViewBag.flowIsStart = false;
                        ViewBag.checkList = "[]";
                        ViewBag.signList = "[]";
                        ViewBag.interunitList = "[]";

                        model.Description = "";
                        model.Subject = "";
                        // A new serial number is generated for the current user. Classifications
                        // start at 0 and StyleID starts empty until the user picks them.
                        model.SerialNumber = BLL.UtilityManager.GetSerialNumber(CrmBizObjectType.Activity, this.CurrentUserInfo.TypeID);
                        model.StyleID = "";
                        model.Classification1 = 0;
                        model.Classification2 = 0;

                        // The review and sign modes are copied from the user's most recent
                        // activity. For a user with none, both default to Sequence.
                        ActivityDetail oldActivity = activityManager.GetActivityDetailOfMyLast(this.CurrentUserInfo.TypeID);
                        if (oldActivity != null)
                        {
                            model.CheckType = oldActivity.CheckType;
                            model.SignType = oldActivity.SignType;
                        }
                        else
                        {
                            model.CheckType = CheckMethodType.Sequence;
                            model.SignType = SignMethodType.Sequence;
                        }

                        model.Department = this.CurrentUserInfo.DepartmentTypeId;
                        model.DepartmentName = this.CurrentUserInfo.DepartmentName;

                        // When the form is opened from another object, the partner-unit picker is
                        // pre-filled with that one object. Only the Interunit case is handled; any
                        // other object type leaves the list as "[]".
                        if (crmBizObject.HasValue && !string.IsNullOrWhiteSpace(coObjectID))
                        {
                            switch (crmBizObject.Value)
                            {
                                case CrmBizObjectType.Interunit:
                                    var interunitInfo = new ZalvoLio.BLL.InterunitManager().GetInterunitInfo(coObjectID);
                                    ViewBag.interunitList = new List<object>
                                    {
                                        new
                                        {
                                           TypeID=interunitInfo.TypeID,
                                           Name=interunitInfo.Name
                                        }
                                    }.ToJsonString();
                                    break;
                            }
                        }

                        ViewBag.AnnexList = new ZalvoLio.BLL.AnnexManager().GetList(new ZalvoLio.Model.AnnexFilter()
                        {
                            CobjectType = CrmBizObjectType.Activity,
                            CobjectTypeID = typeId,
                        });
                    }
                    else
                    {
                        // Resubmit copies the original activity. true resets every reviewer's and
                        // signer's opinion to "Null" and clears their remarks, so the new flow
                        // starts fresh.
                        GetActivityRelationCheckSign(orignalTypeID, true);
                        model = activityManager.GetActivityDetail(orignalTypeID);
                        model.SerialNumber = BLL.UtilityManager.GetSerialNumber(CrmBizObjectType.Activity, this.CurrentUserInfo.TypeID);
                        // Clearing TypeID and assigning a new serial number make the copied model
                        // a new activity when it is saved, not an update of the original.
                        model.TypeID = string.Empty;
                        ViewBag.reSubmit = true;
                        TypeTemplateInfo typeTemplateInfo = new ZalvoLio.BLL.TypeTemplateManager().GetTypeTemplateDetails(model.StyleID, TypeTemplate.Activity);
                        ViewBag.EnabledDesc = (typeTemplateInfo == null || typeTemplateInfo.UseDes);

                        var annexList = new ZalvoLio.BLL.AnnexManager().GetList(new ZalvoLio.Model.AnnexFilter()
                        {
                            CobjectType = CrmBizObjectType.Activity,
                            CobjectTypeID = orignalTypeID,
                        });

                        // Each copied attachment has its owner ID cleared, so the view treats it
                        // as belonging to the new activity instead of the original.
                        foreach (var item in annexList)
                        {
                            item.CoObjectTypeID = string.Empty;
                        }

                        ViewBag.AnnexList = annexList;
                    }
                }

                TemplateFieldManager fieldManager = new TemplateFieldManager();
                // The edit form's field list is fetched with DESCRIPTION, CREATEDATE and
                // MODIFYDATE passed as the second argument.
                ViewBag.DetailConstDefineColumn = fieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
                }, new List<string>() { "TAG_ACTIVITY_DESCRIPTION", "TAG_ACTIVITY_CREATEDATE", "TAG_ACTIVITY_MODIFYDATE" });
                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Saves an activity, then any custom-form values, then attachment uploads, then attachment
        /// deletions, in that order. Input validation is turned off so that HTML in the description
        /// can be posted.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        [ValidateInput(false)]
        public ActionResult ActivityOperationSave(ActivityDetail model, CrmBizObjectType? crmBizObject, string coObjectID, string coObjectOP,
            RelationInfo relation, string jsonAnnex, string deletedAnnexLst, string orignalTypeID, string masterFields = "", string detailFieldsStr = "", string detailValueXML = null)
        {
            try
            {
                // The description is encoded by LocalImageEncode before it is stored.
                model.Description = ViewHelper.LocalImageEncode(model.Description);

                // The string returned by Save is used as the activity ID for the detail form
                // values, for the uploaded attachments and for the JSON response.
                string returnValue = new ActivityManager().Save(model, crmBizObject, coObjectID, coObjectOP, relation, orignalTypeID);

                // Custom-form values are written only when a non-zero FormID is posted and
                // masterFields names at least one field.
                if (model.FormID.HasValue && model.FormID.Value != 0 && !string.IsNullOrWhiteSpace(masterFields))
                {
                    Dictionary<string, object> formValueDic = new Dictionary<string, object>();
                    foreach (string field in masterFields.Split(','))
                    {
                        // Each named field is read from the raw request and URL-decoded. A field
                        // name repeated in masterFields makes Dictionary.Add throw; the activity
                        // has already been saved by then, but the attachments are then not
                        // processed.
                        formValueDic.Add(field, Server.UrlDecode(Request[field]));
                    }
                    var formValueManager = new FormValueManager();
                    // The master form values are keyed by model.TypeID, and the returned
                    // formValueID links the detail rows written next.
                    int formValueID = formValueManager.SetValue(
                        model.FormID.Value, model.TypeID, FormDataType.Activity, formValueDic);

                    if (!string.IsNullOrWhiteSpace(detailFieldsStr))
                        formValueManager.SetDetailValues(model.FormID.Value, formValueID, returnValue,
                            FormDataType.Activity, Server.UrlDecode(detailValueXML));
                }

                // Uploads are attached to the ID from Save. Deletions run afterwards and use only
                // the list of removed attachments.
                UploadAnnex(jsonAnnex, returnValue, CrmBizObjectType.Activity);
                DeleteAnnex(deletedAnnexLst, CrmBizObjectType.Activity);

                return CrmJson(returnValue);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Loads the reviewers and signers of one activity into ViewBag as JSON for the form and
        /// detail views. It also sets checkId and signId for the current user, flowIsStart, and the
        /// JSON list of linked partner units.
        /// </summary>
        private void GetActivityRelationCheckSign(string typeId, bool resubmit)
        {
            typeId = typeId.ReplaceSqlInjectChar();//禁止sql注入
            int checkId = 0;
            int signId = 0;
            FlowCoEmployeeManager flowCoEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.Activity);
            List<FlowCoEmployeeInfo> coEmployeeInfoList = flowCoEmployeeManager.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            bool isCheckStart = false;

            List<object> checkList = new List<object>();
            List<object> signList = new List<object>();

            foreach (var item in coEmployeeInfoList)
            {
                // Reviewers and signers go to separate lists, each entry holding employeeTypeID,
                // the display name with its opinion, and the attachment info. In resubmit mode the
                // opinion is first set to "Null" and the remark cleared, so the entry is shown as
                // not yet acted on.
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Check)//流程审查者
                {
                    if (!resubmit)
                        checkList.Add(new
                        {
                            employeeTypeID = item.EmployeeTypeID,
                            employeeName = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion),
                            annexList = ViewHelper.GetCheckAnndxInfo(item),
                        });
                    else
                    {
                        item.Opinion = "Null";
                        item.Remark = "";
                        checkList.Add(new
                        {
                            employeeTypeID = item.EmployeeTypeID,
                            employeeName = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion),
                            annexList = ViewHelper.GetCheckAnndxInfo(item),
                        });
                    }
                }
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Sign)//流程签阅者
                {
                    if (!resubmit)
                        signList.Add(new
                        {
                            employeeTypeID = item.EmployeeTypeID,
                            employeeName = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion),
                            annexList = ViewHelper.GetSignAnnexInfo(item),
                        });
                    else
                    {
                        item.Opinion = "Null";
                        item.Remark = "";
                        signList.Add(new
                        {
                            employeeTypeID = item.EmployeeTypeID,
                            employeeName = ViewHelper.GetCoEmployeeNameString(item.EmployeeName, item.Opinion),
                            annexList = ViewHelper.GetSignAnnexInfo(item),
                        });
                    }
                }
                // The flow counts as started when any participant has an opinion other than the
                // literal "Null". For example, one reviewer who has already approved is enough.
                if (item.Opinion != "Null")
                {
                    isCheckStart = true;
                }
            }
            // On resubmit flowIsStart is always false, even when a participant outside the check
            // and sign types kept a real opinion.
            ViewBag.flowIsStart = isCheckStart && !resubmit;
            ViewBag.checkList = checkList.ToJsonString();
            ViewBag.signList = signList.ToJsonString();

            BasicObjectManagerDAL dal = new BasicObjectManagerDAL();
            var interunitTable = dal.SelectCoObjectListByObject(CrmBizObjectType.Activity, typeId, CrmBizObjectType.Interunit, 0);

            // Each linked partner unit becomes an {id, text} object taken from the TypeID and Name
            // columns. A null or empty table gives "[]".
            ViewBag.interunitList = (interunitTable != null && interunitTable.Rows.Count > 0) ? interunitTable.Rows.Cast<DataRow>().Select(
                row => new { id = row["TypeID"], text = row["Name"] }
                ).ToList().ToJsonString() : "[]";
        }

        #endregion

        #region 活动进展记录、联系人填写界面

        /// <summary>
        /// Renders the progress-note form. The only data passed on is the activity ID, after
        /// ReplaceSqlInjectChar.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityProgressNote(string typeId)
        {
            try
            {
                ViewBag.typeId = typeId.ReplaceSqlInjectChar();
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [ValidateInput(false)]
        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityProgressNote(ActivityProgressRecordInfo model, string jsonAnnex)
        {
            try
            {
                model.Description = ViewHelper.LocalImageEncode(model.Description);
                new ActivityManager().SaveProgressNote(model);
                UploadAnnex(jsonAnnex, model.ID.ToString(), CrmBizObjectType.ActivityRecord);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 活动流程审查操作

        /// <summary>
        /// Shows the review form for one flow-participant record, looked up by its numeric id.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityCheckOperation(int id)
        {
            try
            {
                FlowCoEmployeeManager manager = new FlowCoEmployeeManager(CrmBizObjectType.Activity);
                return View(manager.GetDetails(id));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Records a review decision. The action enum is mapped to the stored opinion string, and
        /// the reviewer, participant type and object type are set on the server, overriding any
        /// posted values. Only after the save succeeds is the review message sent.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityCheckOperationSave(FlowCoEmployeeInfo model, CheckActionType checkActionType)
        {
            try
            {
                model.Opinion = CheckActionTypeDBMap.ToDBString(checkActionType);
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Check;
                model.CoObjectType = CrmBizObjectType.Activity;

                var manager = new FlowCoEmployeeManager(CrmBizObjectType.Activity);
                manager.Save(model);

                FlowSendMsgManager flowSendMsgManager = new FlowSendMsgManager();
                flowSendMsgManager.ActivityCheckSend(model);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        #endregion

        #region 活动流程签阅操作

        [HttpGet]
        public ActionResult ActivitySignOperation(int id)
        {
            try
            {
                var manager = new FlowCoEmployeeManager(CrmBizObjectType.Activity);
                return View(manager.GetDetails(id));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Same sequence as the review save, but for sign-off: the sign action is mapped to its
        /// stored opinion string and the participant type is forced to Sign before saving and
        /// sending the sign message.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivitySignOperationSave(FlowCoEmployeeInfo model, SignActionType signActionType)
        {
            try
            {
                model.Opinion = SignActionTypeDBMap.ToDBString(signActionType);

                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Sign;
                model.CoObjectType = CrmBizObjectType.Activity;

                var manager = new FlowCoEmployeeManager(CrmBizObjectType.Activity);
                manager.Save(model);

                FlowSendMsgManager flowSendMsgManager = new FlowSendMsgManager();
                flowSendMsgManager.ActivitySignSend(model);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        #endregion

        #region 删除

        /// <summary>
        /// 删除活动
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityRemove(string ids, string opAction)
        {
            try
            {
                List<string> activityIds = ids.Split(',').ToList();
                if (activityIds.Count > 0)
                {
                    List<string> noRightIds;
                    activityIds = new RightManager().GetHasRemoveRightObjects(CrmBizObjectType.Activity, activityIds, out noRightIds);

                    if (activityIds != null && activityIds.Count > 0)
                    {
                        // opAction chooses the removal mode. When it is null or empty, "DelMark"
                        // is passed.
                        if (!string.IsNullOrEmpty(opAction))
                        {
                            new ActivityManager().Remove(activityIds, opAction);
                        }
                        else
                        {
                            new ActivityManager().Remove(activityIds, "DelMark");
                        }
                    }

                    if (noRightIds != null && noRightIds.Count > 0)
                    {
                        throw new CrmRightException(ViewHelper.GetNoRemoveRightObjNameTip(CrmBizObjectType.Activity, noRightIds));
                    }
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 相关对象
        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityRelationObjectOperation(RelationInfo relation, string typeId)
        {
            try
            {
                if (relation != null)
                {
                    new FlowCoEmployeeManager(CrmBizObjectType.Activity).RelationObject(relation, typeId);
                    //更新协办单位
                    var manager = new BasicObjectManagerDAL();
                    manager.DeleteBatchCoObjectRelation(CrmBizObjectType.Activity, typeId, CrmBizObjectType.Interunit, CoObjectDirection.A);
                    if (!string.IsNullOrEmpty(relation.Interunit))
                    {
                        // Empty entries are dropped and each ID is trimmed. For example, "7, 9,,"
                        // inserts links for "7" and "9" only.
                        var interunitIds = relation.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (interunitIds != null && interunitIds.Length > 0)
                        {
                            foreach (var interunitId in interunitIds)
                            {
                                manager.InsertCoObjectRelation(CoObjectDirection.A, CrmBizObjectType.Activity, typeId, CrmBizObjectType.Interunit, interunitId.Trim(), 0, "", "");
                            }
                        }
                    }
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
        #endregion

        #region EXCEL导出所需内容

        /// <summary>
        /// Renders the export options page. When typeId is given it is passed on for the later
        /// export call, together with the configured maximum number of pages that may be exported.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityDataExport(string typeId)
        {
            try
            {
                ViewBag.typeId = typeId.ReplaceSqlInjectChar();
                ViewBag.AllowExportMaxPageCount = ConfigBuilder.Create<SystemConfigInfo>(true).AllowExportMaxPageCount;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public void ActivityDataExportExe(FlowFilter filter, List<string> columnName, DataExportType exportType, string typeId, int pageIndex, int pageSize)
        {
            try
            {
                DoddleReport.Report report;
                if (!string.IsNullOrEmpty(typeId))
                {
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new ActivityManager().GetExportData(typeId, columnName)));
                }
                else
                {
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new ActivityManager().GetAllExportData(filter, columnName, pageIndex, pageSize)));
                }

                // The file is written, and the browser is redirected to a success URL carrying the
                // download name and the file. Passing false to Redirect lets the request finish
                // instead of ending it at this point.
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(
                    DataExportHelper.GetDownloadFileDisplayName(exportType, FlowManage.ACTIVITY_DATA),
                    DataExportHelper.BuildReportFile(report, exportType)), false);
            }
            catch (Exception ex)
            {
                // On failure the browser is sent to a failure URL carrying the error message and
                // the referring page's path.
                Response.Redirect(DataExportHelper.FailedUrlWrapin(ex.Message, Request.UrlReferrer.PathAndQuery));
            }
        }
        #endregion



        #region GIS
        /// <summary>
        /// Map view. It loads page 1 of the filtered activities with a page size of 1000, along
        /// with the template-1 field-name dictionary.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityGather(ActivityAllFilter filter)
        {
            try
            {
                ViewBag.FiledNameDicts = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateId = 1
                });
                return View(new ActivityManager().GetListAll(filter, 1, 1000, 0).List);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion GIS



        #region TypeTemplateSetting
        /// <summary>
        /// Opens the shared ObjectTemplateSetting view for activities. The model is the list of
        /// custom fields of template 1 used for type templates, and ViewBag tells the view which
        /// template and object type it is editing.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityTemplateIndex()
        {
            try
            {
                ViewBag.TemplateId = 1;
                ViewBag.CoObject = CrmBizObjectType.Activity;
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);

                return View("ObjectTemplateSetting",
                    new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.Activity,
                        FieldType = FieldTemplateFieldType.自定义的,
                        TemplateId = 1,
                        TemplateUsedType = FieldTemplateUsedType.TypeTemplate
                    }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region Activity Parameter Setting
        /// <summary>
        /// The parameter page and its save handler work on ActivityConfigInfo. The page loads it
        /// through ConfigBuilder, and the save writes the posted model back to the database.
        /// </summary>
        [HttpGet]
        public ActionResult ActivityParameterSetting()
        {
            try
            {
                return View(ConfigBuilder.Create<ActivityConfigInfo>(true));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult ActivityParameterSave(ActivityConfigInfo model)
        {
            try
            {
                ConfigUpdater.SaveToDatabase(model);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 打印操作界面
        /// <summary>
        /// Print view of one activity. The company name comes from the system config, and reviewer
        /// and signer data come from the print helper. Unlike the detail page, no rights flags or
        /// template switch are set, and failures return JSON instead of redirecting.
        /// </summary>
        [HttpGet]
        public ActionResult PrintActivity(string typeId)
        {
            try
            {
                ViewBag.CompanyName = BLL.ConfigBuilder.Create<SystemConfigInfo>(true).CorpName;// 设置单位名称

                ActivityManager activityManager = new ActivityManager();

                #region 审查和签阅人信息
                GetRelationCheckSignActivity(typeId);
                #endregion

                // 对信息页面展示的字段列表进行操作
                TemplateFieldManager fieldManager = new TemplateFieldManager();
                FieldTemplateListQueryFilter queryFilter = new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Activity,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed,

                };
                List<ConstDefineCustomSettingInfo> fieldNameDictsForDetail =
                    fieldManager.GetFieldList(queryFilter, new List<string>() { "TAG_ACTIVITY_CREATEDATE", "TAG_ACTIVITY_MODIFYDATE" });
                ViewBag.DetailConstDefineColumn = fieldNameDictsForDetail;

                int tagIndex = 0;
                int count = fieldNameDictsForDetail.Count;
                // This loop has no break, so if several fields carried the description tag, the
                // last one found would be split out, whereas the detail page keeps the first.
                for (; tagIndex < count; tagIndex++)
                {

                    if (fieldNameDictsForDetail[tagIndex].TagObjectName == "TAG_ACTIVITY_DESCRIPTION")
                    {
                        ViewBag.DescriptionColumn = fieldNameDictsForDetail[tagIndex];
                    }
                }
                if (ViewBag.DescriptionColumn != null)
                {
                    fieldNameDictsForDetail.Remove(ViewBag.DescriptionColumn);//把内容字段放到下方独立展示
                }
                // As on the detail page, GetDataTableDetail must return at least one row. An empty
                // table throws here, which the catch turns into a JSON error.
                ViewBag.DetailRow = activityManager.GetDataTableDetail(typeId).Rows[0];

                #region 活动模型数据获取
                ActivityDetail model = activityManager.GetActivityDetail(typeId);
                #endregion

                #region 进展记录
                ViewBag.ProgressList = activityManager.GetProgress2(typeId);// 取得进展记录信息
                ViewBag.HasProgressAnnex = true;
                AnnexManager annexManager = new AnnexManager();
                foreach (ProgressRecordInfo progressRecordInfo in ViewBag.ProgressList)
                {
                    progressRecordInfo.AnnexInfoList = annexManager.GetList(new AnnexFilter
                    {
                        CobjectType = CrmBizObjectType.ActivityRecord,
                        CobjectTypeID = progressRecordInfo.ID.ToString(),
                    });
                }
                #endregion

                return View(model);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 获取活动进行打印操作前需要的审查和签阅人信息
        /// </summary>
        private void GetRelationCheckSignActivity(string typeId)
        {
            // GetCoCheckAndSignInfoForEmployee is called here only for the current user's checkId
            // and signId. The participants shown on the printout come from the separate GetList
            // call below.
            int checkId = 0;
            int signId = 0;
            FlowCoEmployeeManager flowCoEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.Activity);
            flowCoEmployeeManager.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;

            List<FlowCoEmployeeInfo> coEmployeeInfoList = new FlowCoEmployeeManager(CrmBizObjectType.Activity).GetList(typeId);
            List<ListItem> checkList = new List<ListItem>();
            List<ListItem> signList = new List<ListItem>();

            foreach (FlowCoEmployeeInfo item in coEmployeeInfoList)
            {
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Check)//流程审查者
                {
                    // Each reviewer or signer becomes a ListItem whose text is the name with its
                    // opinion picture and whose value is the attachment info with full time,
                    // matching what the print view expects.
                    checkList.Add
                        (new ListItem
                        (ViewHelper.GetCoEmployeeNameStringByPic(item.EmployeeName, item.Opinion),
                        ViewHelper.GetCheckAnndxInfoFullTime(item)));
                }
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Sign)//流程签阅者
                {
                    signList.Add
                        (new ListItem(
                        ViewHelper.GetCoEmployeeNameStringByPic(item.EmployeeName, item.Opinion),
                        ViewHelper.GetSignAnnexInfoFullTime(item)));
                }
            }
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }
        #endregion

        #region 协同信息
        /// <summary>
        /// Renders the collaboration panel for one activity, passing its ID together with two lists
        /// from the customer config: the related object types that are enabled and all related
        /// object types.
        /// </summary>
        [HttpGet]
        public ActionResult coActiveityDetails(string typeId)
        {
            try
            {
                ViewBag.TypeID = typeId;

                var config = ConfigBuilder.Create<CustomerConfigInfo>(true);
                ViewBag.CheckedCoObjectTypes = config.GetCoObjectTypes(true);
                ViewBag.AllCoObjectTypes = config.GetCoObjectTypes(false);

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }
}
