/*
 * Backs the product and employee screens of the system-management controller. It prepares views
 * for the product field template, product export and co-object settings, toggles product
 * favorites, removes product photo annexes, turns product data into a downloadable export, and
 * pages employee lists. Several actions query template 1's list-type fields through
 * FieldTemplateListQueryFilter and pass them on through ViewBag or as the view model. Page actions
 * send any exception to an error-page redirect, while JSON actions return the exception through
 * CrmJson. The export action renders no view: it redirects to a success or failure URL built by
 * DataExportHelper.
 */
using DoddleReport;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {
        [HttpGet]
        public  ActionResult ProductTemplateConfig()
        {
            try
            {
                // Template 1 and the product object type tell the shared template view which
                // template it edits; they match the query filter passed as the model below.
                ViewBag.TemplateId = 1;
                ViewBag.CoObject = CrmBizObjectType.Product;
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.EnterpriseMoudle, CurrentUserInfo.TypeID);
                    // Renders the shared ObjectTemplateSetting view rather than a view named after
                    // this action.
                    return View("ObjectTemplateSetting", new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                    {
                        CobjectType = CrmBizObjectType.Product,
                        FieldType = FieldTemplateFieldType.List,
                        TemplateId = 1,
                        TemplateUsedType = FieldTemplateUsedType.Product
                    }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        [HttpPost]
        [CrmHandleError]
        public  ActionResult ProductFavorite(string productTypeId, int favalue)
        {
            try
            {                
                int _favident = 0;
                // A favalue of 0 means the product is not yet a favorite, so a row is inserted;
                // any other value is taken as the existing favorite id and deleted. The reply is
                // the new id on insert and 0 on delete, so the client can send it back as the next
                // favalue: favalue 0 might return 17, and a later call with 17 deletes that row
                // and returns 0.
                if (favalue == 0)
                {
                        _favident = new BasicObjectManagerDAL().InsertFavorite( FavoriteType.product, productTypeId);
                }
                else
                {
                     new BasicObjectManagerDAL().DeleteSingleFavoriteById( favalue);
                }
                return CrmJson(_favident);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public  ActionResult ProductPhotoRemove(int id)
        {
            try
            {  
                    // DeleteAnnex takes the id as a string, together with the Annex object type.
                    DeleteAnnex( id.ToString(), CrmBizObjectType.Annex);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        
        [HttpGet]
        public  ActionResult ProductDataExport(string typeId)
        {
            try
            {
                ViewBag.template =
                   new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                   {
                       CobjectType = CrmBizObjectType.Product,
                       FieldType = FieldTemplateFieldType.List,
                       TemplateId = 1,
                       TemplateUsedType = FieldTemplateUsedType.Product
                   });
                ViewBag.typeId = typeId;
                // The export page limit comes from system config and goes to the view, which uses
                // it when offering page ranges.
                this.ViewBag.AllowExportMaxPageCount = ConfigBuilder.Create<SystemConfigInfo>(true).AllowExportMaxPageCount;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public  void ProductDataExportExe(string JSONFilter, List<string> columnName, DataExportType exportType, string typeId, int pageIndex, int pageSize)
        {
            try
            {
                Report report;
                // A non-empty typeId exports that product type and ignores JSONFilter, pageIndex
                // and pageSize. Otherwise the search filter is deserialized and only the requested
                // page is exported.
                if (!string.IsNullOrEmpty(typeId))
                {
                    // HTML is stripped from the data table before it becomes a report, so cells
                    // hold plain text.
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new ProductManager().GetExportData(typeId, columnName)));
                }
                else
                {
                    // A null JSONFilter makes StringReader throw ArgumentNullException, which
                    // lands in the catch block and produces the failure redirect.
                    var js = new JsonSerializer();
                    var filter = js.Deserialize<ProductSearchFilter>(
                        new JsonTextReader(new StringReader(JSONFilter)));
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new ProductManager().GetAllExportData(columnName, filter, pageIndex, pageSize)));
                }
                // Passing false skips Response.End, so no ThreadAbortException is raised inside
                // this try block. The success URL carries the display file name and the path of
                // the built report file.
                this.Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(exportType, UILang.Product.PRODUCT_DATA_NAME), DataExportHelper.BuildReportFile(report, exportType)), false);
            }
            catch (Exception ex)
            {
                // The failure URL carries the error message and the path and query of the
                // referring page, so the user can be sent back there.
                this.Response.Redirect(DataExportHelper.FailedUrlWrapin(ex.Message, this.Request.UrlReferrer.PathAndQuery));
            }
        }      
        public  ActionResult CoProductDetal(string typeId)
        {
            try
            {
                ViewBag.TypeID = typeId;
                var customerConfig =
                    ConfigBuilder.Create<CustomerConfigInfo>(true);
                // Passes both the checked subset of co-object types and the full list, so the view
                // can mark which ones are selected.
                ViewBag.CheckedCoObjectTypes = customerConfig.GetCoObjectTypes(true);
                ViewBag.AllCoObjectTypes = customerConfig.GetCoObjectTypes(false);
               return View();
               
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Builds employee column lists for the given usage type and splits the experience-related
        /// fields away from the base fields.
        /// </summary>
        [NonAction]
        private  void SetColumnsViewBag(FieldTemplateUsedType UsedType)
        {
            var templateFieldManager = new TemplateFieldManager();
           
            var fieldListFilter = new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.Employee,
                FieldType = FieldTemplateFieldType.List,
                TemplateId = 1,
                TemplateUsedType = UsedType
            };
            // Only TelephonyList passes the two extra tag names; every other usage type passes
            // null.
            var columns = templateFieldManager.GetFieldList(fieldListFilter, (UsedType == FieldTemplateUsedType.TelephonyList) ? new List<string> { "TAG_EMPLOYEE_CREATEDATE", "TAG_EMPLOYEE_MODIFYDATE" } : null);
            // The match is on substrings, so any CoTableField containing one of these five names
            // counts as an experience column.
            ViewBag.ExperienceColumns = columns.FindAll(item => item.CoTableField.Contains("InRecordExperience") || item.CoTableField.Contains("FimalExperience") || item.CoTableField.Contains("TranExperience") || item.CoTableField.Contains("EduExperience") || item.CoTableField.Contains("WorkExperience"));
            // Uses the same predicate as the line above, so each column ends up in exactly one of
            // the two ViewBag lists.
            columns.RemoveAll(item => item.CoTableField.Contains("InRecordExperience") || item.CoTableField.Contains("FimalExperience") || item.CoTableField.Contains("TranExperience") || item.CoTableField.Contains("EduExperience") || item.CoTableField.Contains("WorkExperience"));
            ViewBag.BaseColumns = columns;
        }

        [HttpGet]
        public ActionResult EmployeeIndex()
        {
            try
            {
                var rightManager = new RightManager();
                // The right value is a flag set, and each ViewBag flag below tests one bit of it.
                OperationRightType RightValue = rightManager.GetOperationRight(RightModuleOpType.EmployeeOper, "");
                ViewBag.Add = (RightValue & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Export = (RightValue & OperationRightType.Export) == OperationRightType.Export;
                // Dismissed employees may be viewed with either ViewMine or ViewFellow.
                ViewBag.ViewDisMission = (RightValue & OperationRightType.ViewMine) == OperationRightType.ViewMine || (RightValue & OperationRightType.ViewFellow) == OperationRightType.ViewFellow;
                ViewBag.SMSSend = ZalvoLio.Web.RightHelper.SmsEnable();
                ViewBag.IsModuleableVersion = ModuleValidateManager.Instance.IsModuleableVersion;
                DataTable dtDep = new DepartmentManager().GetDepartments(true);
                // Builds the department tree from ParentID/TypeID links, rooted at the user's
                // department tree root, with the first two levels expanded.
                ViewBag.First = ConvertDataTableToJsonTreeData(dtDep, new CrmBaseController.DataTableToJsonTreeOption
                {
                    RootNodeParentValue = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Department, 1).RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Summary",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true
                });
                var fieldListFilter = new FieldTemplateListQueryFilter
                 {
                     CobjectType = CrmBizObjectType.Employee,
                     FieldType = FieldTemplateFieldType.List,
                     TemplateId = 1,
                     TemplateUsedType = FieldTemplateUsedType.Biz
                 };
                var columns = new TemplateFieldManager().GetFieldList(fieldListFilter);
                // The bind string is built from the same column list that is passed as the model,
                // so the two stay in step.
                ViewBag.ColumnTemplates = DataViewHelper.GetEmployeeColumnBindString(columns);
                    return View(columns);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }        

        [CrmHandleError]
        [HttpPost]
        public  ActionResult GetEmployeeList(EmployeeSearchFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                var employee = new EmployeeManager();
                // Object is always overwritten with "3", whatever value the client posted.
                filter.Object = "3";
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Keywords arrive URL-encoded and are decoded only when they contain
                    // non-whitespace text.
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                    ListAndTotalCount<EmployeeInfo> employeeList = employee.GetList(filter, pageIndex, pageSize, string.Empty, 0);
                return CrmJson(employeeList);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
