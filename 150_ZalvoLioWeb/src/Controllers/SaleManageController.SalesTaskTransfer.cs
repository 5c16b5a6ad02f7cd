/*
 * Serves the sales task pages for handing tasks over to new owners and for exporting task data.
 * The transfer list page renders with the co-object types that the system offers and that the user
 * has ticked. Its grid then pulls pages of rows as JSON through the data list action. The
 * operation form is opened with the chosen task ids and posted back with the new creator,
 * executor, department and reason. For export, the setup page supplies the list columns and the
 * export limit, and the export action builds a report file and redirects the browser to it.
 */
namespace ZalvoLio.Web.Controllers {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using ZalvoLio.BLL;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Model;
    using ZalvoLio.ProductModules;
    using ZalvoLio.Common.Resources;
    using AjaxRequestResult = ZalvoLio.Common.Web.AjaxRequestResult;

    public partial class SaleManageController : SaleManageBaseController
    {
        #region SaleTaskTransfer
        [HttpGet]
        public ActionResult SalesTaskTransferList()
        {
            try
            {
                var rightBiz = new RightManager();
                rightBiz.HasOperationRight(RightModuleOpType.SalesTaskOper, OperationRightType.ChangeOwner);

                UserConfigInfo userConfig = UserHelper.CurrentUserConfigInfo;
                SalesConfigInfo salesConfig = ConfigBuilder.Create<SalesConfigInfo>(true);
                // The system list holds every co-object type the sales configuration offers, while
                // the user list keeps only the types the current user has ticked.
                ViewBag.SysCoObjects = salesConfig.GetCoObjectTypes(true);
                ViewBag.UserCoObjects =
                userConfig.SalesTaskCoObjectItems.Where(item => item.UserChecked).Select(
                  item => item.Type).ToArray();
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        [HttpGet]
        [CrmHandleError]
        public ActionResult GetSalesTaskTransferDataList(SalesTaskTransferFilter filter, int? pageIndex, int? pageSize)
        {
            try
            {
                // Both values are passed by ref so the helper can replace missing values before
                // `.Value` is read below.
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                // Keywords arrive URL-encoded from the client and are decoded before they reach
                // the query.
                filter.Keywords = Server.UrlDecode(filter.Keywords);
                return CrmJson(new SalesTaskManager().GetSalesTaskTransferList(filter, pageIndex.Value, pageSize.Value));
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        [HttpGet]
        public ActionResult SalesTaskTransferOperation(string typeIds)
        {
            try
            {
                // An empty or whitespace-only id list sends the user to the error page instead of
                // showing the form.
                if (string.IsNullOrWhiteSpace(typeIds))
                {
                    return RedirectToErrorPage(UILang.SalesTaskManage.SALESTASKTYPEID_ISNOTEXIST);
                }
                // The ids are handed to the view so the form can post them back to the POST
                // overload.
                ViewBag.typeIds = typeIds;

                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult SalesTaskTransferOperation(string typeIds, string CreatorTypeId, string ExcutorTypeId, string Department, string Reason)
        {
            try
            {
                var salesTaskBiz = new SalesTaskManager();
                salesTaskBiz.SalesTaskTransferOperation(typeIds, CreatorTypeId, ExcutorTypeId, Department, Reason);
                // Success is reported as a fixed "OK" value. Any exception is serialized to JSON
                // in the catch below, so the client gets data either way.
                return CrmJson(new AjaxRequestResult { value = "OK" });
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region SaleTaskDataExport
        [HttpGet]
        public ActionResult SaleTaskDataExport(string typeId)
        {
            try
            {
                // The flag comes from whether the customer module is valid for the current user.
                ViewBag.InterunitEnabled = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                ViewBag.typeId = typeId;
                // Loads the sales task list fields from export template 1, which the view offers
                // as the columns to export.
                var columnMap =
                     new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                     {
                         CobjectType = CrmBizObjectType.SalesTask,
                         FieldType = FieldTemplateFieldType.List,
                         TemplateId = 1,
                         TemplateUsedType = FieldTemplateUsedType.Export
                     }, null, null, null);
                ViewBag.AllowExportMaxPageCount = ConfigBuilder.Create<SystemConfigInfo>(true).AllowExportMaxPageCount;
                return View(columnMap);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }

        }

        /// <summary>
        /// Returns nothing; the response is always a redirect, to the built file on success or to a
        /// failure page.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public void SaleTaskDataExportExe(
            SalesType salestype,
            string JSONFilter,
            string advancedConditionJson,
            List<string> columnName,
            DataExportType exportType,
            string typeId,
            int pageIndex,
            int pageSize)
        {
            try
            {
                // The advanced condition is decoded only when one was sent.
                if (!string.IsNullOrWhiteSpace(advancedConditionJson))
                {
                    advancedConditionJson = Server.UrlDecode(advancedConditionJson);
                }
                DoddleReport.Report report;

                // A non-empty typeId exports only that task set. Otherwise the JSON filter,
                // advanced condition, sales type and paging pick the rows.
                if (!string.IsNullOrEmpty(typeId))
                {
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new SalesTaskManager().GetExportData(typeId, columnName)));
                }
                else
                {
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new SalesTaskManager().GetAllExportData(columnName, JSONFilter, advancedConditionJson, salestype, pageIndex, pageSize, 1)));
                }

                // Passing false stops the redirect from ending the response at once, so no
                // ThreadAbortException is thrown inside the try.
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(exportType, UILang.SalesTaskManage.SALESTASK_DATA_CSVNAME), DataExportHelper.BuildReportFile(report, exportType)), false);
            }
            catch (Exception e)
            {
                // The failure page gets the error text and the referring path, so the user can be
                // sent back.
                Response.Redirect(DataExportHelper.FailedUrlWrapin(e.Message, Request.UrlReferrer.PathAndQuery));
            }
        }

        [HttpGet]
        public ActionResult SaleTaskAdvancedQuerySetting()
        {
            try
            {
                var resultList = new SalesTaskManager().GetAdvancedFieldList();
                ViewBag.BizObjectType = CrmBizObjectType.SalesTask;
                ViewBag.CurrentUserInfo = CurrentUserInfo;
                // Uses the shared advanced query view, which learns from the object type which
                // module it serves.
                return View("~/Views/Common/AdvancedQuerySetting.cshtml", resultList);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion
    }
}
