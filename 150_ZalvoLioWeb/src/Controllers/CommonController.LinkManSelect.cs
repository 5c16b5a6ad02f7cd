/*
 * Serves the picker pages for choosing linkmen, sales tasks and one's own tasks, plus the two POST
 * endpoints that fill their paged grids with JSON. Each GET entry first checks that the current
 * user's edition enables the relevant module and throws a BusinessException if not; the local
 * catch turns that, or any other failure, into a redirect to the error page. Most entries then put
 * rights flags and a grid column map built from template field settings into ViewBag before
 * returning a view. The search actions pass the posted filter and paging to a manager and return
 * the result through CrmJson, sending exceptions back the same way rather than redirecting.
 */
namespace ZalvoLio.Web.Controllers
{
    using DoddleReport;
    using DoddleReport.OpenXml;
    using ZalvoLio.BLL;
    using ZalvoLio.Comment;
    using ZalvoLio.DAL;
    using ZalvoLio.Frame.BehindTask;
    using ZalvoLio.Frame.Configuration;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Model;
    using ZalvoLio.OA;
    using ZalvoLio.ProductModules;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Web;
    using Microsoft.Practices.EnterpriseLibrary.Logging;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.UI;

    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// Renders the linkman picker for one interunit with every linkman of that interunit
        /// embedded as a JSON string model, so the page needs no further request to list them.
        /// </summary>
        [HttpGet]
        public ActionResult LinkManSelectIndex(string interunitId, bool isSingle)
        {
            try
            {
                // The module check is keyed on the current user's TypeID, and the exception it
                // raises is caught by this method's own catch block.
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.InterunitModule, CurrentUserInfo.TypeID))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledInterunitModule);
                }

                // Each ViewBag flag below tests one bit of the returned flags value, so the flags
                // are independent: a value holding only Add sets AddLinkMan true and SeeSecrecy
                // false.
                OperationRightType rightType = new RightManager().GetOperationRight(RightModuleOpType.InterunitManage, string.Empty);

                ViewBag.AddLinkMan = (rightType & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.SeeSecrecy = (rightType & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy;
                ViewBag.IsSingle = isSingle;
                ViewBag.InterunitID = interunitId;
                //获取联系人 表头 设置
                TemplateFieldManager fieldManager = new TemplateFieldManager();
                FieldTemplateFilterBase fieldFilter = new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.LinkMan,
                    TemplateId = 1
                };
                // Requests the linkman columns by tag from template 1 of the LinkMan object,
                // passing true as the third argument where the sales task picker passes false.
                List<ConstDefineCustomSettingInfo> fields = fieldManager.GetFieldsRange(fieldFilter,
                    new List<string>() { "TAG_LINKMAN_NAME", "TAG_LINKMAN_SEX", "TAG_LINKMAN_DEPARTMENT", "TAG_LINKMAN_JOB", "TAG_LINKMAN_OFFICEPHONE", "TAG_LINKMAN_MOBILEPHONE", "DefaultLinkMan" },
                    true);


                //在列表头增加 默认联系人
                fields.Add(new ConstDefineCustomSettingInfo()
                {
                    TagObjectName = "TAG_DEFAULTLINKMAN",
                    TagObjectValue = "默认联系人",
                    OldTagObjectName = "默认联系人",
                    CoTableField = "DefaultLinkMan",
                    CoTempletID = 1,
                    IsShow = 1,
                    isShowInAdd = 1,
                    ShowType = FormFieldShowType.CommonForm
                });


                // The map is built after the default-linkman entry is appended, so that column is
                // included; moving this line above the Add would drop it.
                ViewBag.ColumnMap = DataViewHelper.GetLinkManColumnBindString(fields, false);

                // The list is loaded by interunitId alone with no paging, so the page receives the
                // whole set in one go.
                ListAndTotalCount<LinkManInfo> linkMans = new LinkMananager().GetLinkManList(interunitId);
                StringWriter writer = new StringWriter();
                JsonSerializer serializer = new JsonSerializer();
                // Only the List part is serialized; the total count is not needed because nothing
                // is paged on this page.
                serializer.Serialize(writer, linkMans.List);

                // The cast to object selects the View(viewName, model) overload; without it the
                // JSON string would bind to the master page name parameter instead of the model.
                return View("LinkManSelectIndex", (object) writer.ToString());
            }
            catch (Exception e)
            {
                // Only the exception message is passed on; the stack and type are not shown to the
                // user.
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// Picker variant not tied to one interunit: it sets no rights flags and loads no linkmen,
        /// and instead supplies the interunit class tree so the page can filter and fetch rows
        /// through LinkManSelectIndex2Search.
        /// </summary>
        [HttpGet]
        public ActionResult LinkManSelectIndex2(bool IsSingle)
        {
            try
            {
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.InterunitModule, CurrentUserInfo.TypeID))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledInterunitModule);
                }

                ViewBag.IsSingle = IsSingle;
                //获取联系人 表头 设置
                TemplateFieldManager fieldManager = new TemplateFieldManager();
                FieldTemplateFilterBase fieldFilter = new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.LinkMan,
                    TemplateId = 1
                };
                // Same column setup as LinkManSelectIndex; the two blocks are duplicated, so a
                // column change must be made in both.
                List<ConstDefineCustomSettingInfo> fields = fieldManager.GetFieldsRange(fieldFilter,
                    new List<string>() { "TAG_LINKMAN_NAME", "TAG_LINKMAN_SEX", "TAG_LINKMAN_DEPARTMENT", "TAG_LINKMAN_JOB", "TAG_LINKMAN_OFFICEPHONE", "TAG_LINKMAN_MOBILEPHONE", "DefaultLinkMan" },
                    true);


                //在列表头增加 默认联系人
                fields.Add(new ConstDefineCustomSettingInfo()
                {
                    TagObjectName = "TAG_DEFAULTLINKMAN",
                    TagObjectValue = "默认联系人",
                    OldTagObjectName = "默认联系人",
                    CoTableField = "DefaultLinkMan",
                    CoTempletID = 1,
                    IsShow = 1,
                    isShowInAdd = 1,
                    ShowType = FormFieldShowType.CommonForm
                });


                ViewBag.ColumnMap = DataViewHelper.GetLinkManColumnBindString(fields, false);

                // The tree type info supplies the RootID used below as the parent value of
                // top-level nodes, and the DAL returns the flat class rows for the current user.
                TreeTypeInfo treeTypeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.InterunitClass);
                DataTable dt = new TreeCommonManagerDAL().SelectList(treeTypeInfo, CurrentUserInfo);
                // Rows are linked through ParentID to TypeID and labelled by Name; a row whose
                // ParentID equals RootID becomes a top-level node, and the first two levels start
                // expanded.
                ViewBag.InterunitClass = ConvertDataTableToJsonTreeData(dt, new DataTableToJsonTreeOption
                {
                    RootNodeParentValue = treeTypeInfo.RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    UsetempletFieldName = "UsetempletID",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true
                });


                // With no name given, the view resolves to the action name LinkManSelectIndex2.
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 获取分页列表 Search
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult LinkManSelectIndex2Search(LinkManSearchFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                LinkMananager mng = new LinkMananager();
                // The filter is bound from the posted form and passed with 0 as the fourth
                // argument; unlike SalesTaskSelectSearch, no filter text is URL-decoded here.
                ListAndTotalCount<LinkManInfo> pageSet = mng.GetLinkManList(filter, pageIndex, pageSize, 0);
                return CrmJson(pageSet);

            }
            catch (Exception e)
            {
                // Errors go back as JSON so the grid's request receives a response rather than an
                // error-page redirect.
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 销售任务选择页面入口
        /// </summary>
        /// <param name="objectA"></param>
        /// <param name="objectATypeId"></param>
        /// <param name="defaultVals"></param>
        /// <param name="isSingle"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesTaskSelectIndex(CrmBizObjectType objectA, string objectATypeId, string defaultVals, bool isSingle)
        {
            try
            {
                // Same guard pattern as the linkman pickers, but for the sales task module and its
                // own disabled-module message.
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.SalesTaskModule, CurrentUserInfo.TypeID))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledSalesTaskModule);
                }

                // Rights are read for the SalesTask module; only the Add bit is used, exposed to
                // the view as AddSalesTask.
                OperationRightType rightType = new RightManager().GetOperationRight(RightModuleOpType.SalesTask, string.Empty);

                ViewBag.AddSalesTask = (rightType & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.IsSingle = isSingle;

                //获取销售任务 表头 设置
                TemplateFieldManager fieldManager = new TemplateFieldManager();
                FieldTemplateFilterBase fieldFilter = new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.SalesTask,
                    TemplateId = 1
                };
                // Seven sales task columns are requested by tag, with false as the third argument.
                List<ConstDefineCustomSettingInfo> fields = fieldManager.GetFieldsRange(fieldFilter,
                    new List<string>() 
                    { 
                        "TAG_SALESTASK_INTERUNITNAME",
                        "TAG_SALESTASK_FIELD1",
                        "TAG_SALESTASK_BONUS",
                        "TAG_SALESTASK_SUM",
                        "TAG_SALESTASK_DEPARTMENTNAME",
                        "TAG_SALESTASK_CREATORNAME",
                        "TAG_SALESTASK_SUBJECT"
                    },
                    false);
                ViewBag.ColumnMap = DataViewHelper.GetSalesTaskColumnBindString(fields);
                // The enum is cast to int so the view receives its numeric value rather than its
                // name.
                ViewBag.ObjectA = (int)objectA;
                ViewBag.ObjectATypeId = objectATypeId;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }

        }

        /// <summary>
        /// 获取分页列表 Search
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SalesTaskSelectSearch(SalesTaskFilter filter, int PageIndex, int PageSize)
        {
            try
            {
                // Keywords and creator name are decoded only when not blank, so null or empty
                // values pass through unchanged; a posted "a%20b" becomes "a b".
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }

                if (!string.IsNullOrWhiteSpace(filter.ChvCreatorName))
                {
                    filter.ChvCreatorName = Server.UrlDecode(filter.ChvCreatorName);
                }

                SalesTaskManager mgr = new SalesTaskManager();
                // PageIndex and PageSize are forwarded unchanged to the manager, which returns the
                // page together with the total count.
                ListAndTotalCount<SalesTaskInfo> pageSet = mgr.GetCoSalesTaskList(filter, PageIndex, PageSize);
                return CrmJson(pageSet);

            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 自己的任务选择
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="objectA"></param>
        /// <param name="objectATypeId"></param>
        /// <param name="isSingle"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyTaskSelectIndex(TaskType? taskType, CrmBizObjectType objectA, string objectATypeId, bool isSingle)
        {
            try
            {
                // Same guard as the other entries, checked against the MyTask module.
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.MyTaskModule, CurrentUserInfo.TypeID))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledMyTaskModule);
                }
                // Only the Add bit of the MyTask rights is used here.
                OperationRightType rightType = new RightManager().GetOperationRight(RightModuleOpType.MyTask, string.Empty);

                ViewBag.AddMyTask = (rightType & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.IsSingle = isSingle;

                // The nullable cast keeps a missing taskType as null in TaskStyle instead of
                // turning it into 0.
                ViewBag.TaskStyle = (int?)taskType;
                ViewBag.ObjectA = (int)objectA;
                ViewBag.ObjectATypeId = objectATypeId;

                // Unlike the other entries, no column map is built here; the view gets only the
                // flags and object values set above.
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
    }
}
