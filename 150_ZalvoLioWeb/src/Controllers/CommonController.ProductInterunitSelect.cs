/*
 * Serves the product and interunit picker dialogs. The GET actions fill ViewBag with rights flags,
 * template-driven column labels and a category tree, then render the selector page. The POST
 * actions return paged search rows as JSON to those pages. For interunits, InterunitSelectIndex
 * builds the class tree, InterunitSelectDataList resolves the template for a chosen class node
 * (style) to choose its columns, and InterunitSearch supplies the rows. Page actions send any
 * exception's message to the error page, while data actions return the exception through CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.DAL;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        [HttpGet]
        public ActionResult ProductSelectIndex(bool isSingle)
        {
            try
            {
                RightManager rightManager = new RightManager();
                // Add is a bit flag, so masking the combined rights with Add and comparing tests
                // that bit alone; other granted bits do not affect the result.
                ViewBag.AddProduct = (rightManager.GetOperationRight(RightModuleOpType.ProductOperation, "") & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.IsSingle = isSingle;
                TemplateFieldManager manager = new TemplateFieldManager();
                // Product fields always come from template 1, unlike interunits, whose template
                // depends on the selected class.
                FieldTemplateFilterBase filter = new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.CoProduct, TemplateId = 1 };
                List<ConstDefineCustomSettingInfo> ds = manager.GetFieldsRange(filter, new List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_CLASSIFICATION2", "TAG_COMMODITY_CLASSIFICATION3", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_UNIT" });

                // If the returned list holds no entry with this CoTableField, Find yields null and
                // reading TagObjectValue throws; the catch below then turns that into an error
                // page.
                ViewBag.Classification1Name = ds.Find(item => item.CoTableField == "Classification1Name").TagObjectValue;
                ViewBag.Classification2Name = ds.Find(item => item.CoTableField == "Classification2Name").TagObjectValue;
                ViewBag.Classification3Name = ds.Find(item => item.CoTableField == "Classification3Name").TagObjectValue;
                ViewBag.PriceName = ds.Find(item => item.CoTableField == "Price").TagObjectValue;
                ViewBag.ColumnMap = DataViewHelper.GetProductColumnBindString(ds);
                // Rows whose ParentTypeID equals "00001" become top-level nodes, and the first two
                // levels start expanded.
                ViewBag.ProductClass = ConvertDataTableToJsonTreeData(new ProductManager().ProductTreeList(),
                    new DataTableToJsonTreeOption
                    {
                        RootNodeParentValue = "00001",
                        ParentFieldName = "ParentTypeID",
                        ValueFieldName = "TypeID",
                        TextFieldName = "Name",
                        IsExpendFirstLevel = true,
                        IsExpendSecondLevel = true
                    }
                );
                return View();
            }
            catch (Exception ex)
            {
                // Only the message reaches the error page; the stack trace and exception type are
                // dropped here.
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult GetProductDataList(ProductSearchFilter filter, int PageIndex, int PageSize, string SortStr)
        {
            try
            {
                // Null, empty or whitespace keywords skip decoding and are passed to the search
                // unchanged; any other value is URL-decoded once before querying.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                var result = new ProductManager().GetCoProductList(filter, PageIndex, PageSize, SortStr);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                // Failures come back through CrmJson as well, so the calling page receives a JSON
                // response whether or not the search succeeds.
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult InterunitSelectIndex(bool isSingle)
        {
            try
            {
                // The module check runs before any rights lookup; when it fails, the
                // BusinessException carries a localized message that the catch shows on the error
                // page.
                bool isValid = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.CoInterunit, CurrentUserInfo.TypeID);
                if (!isValid)
                    throw new BusinessException(UILang.Base.CRMVersion_DisabledInterunitModule);

                var rightManager = new RightManager();

                OperationRightType ot = rightManager.GetOperationRight(RightModuleOpType.InterunitOperation);

                ViewBag.AddInterunit = (ot & OperationRightType.Add) == OperationRightType.Add;
                var vt = rightManager.GetViewRight(RightModuleViewType.CoInterunitManageView);
                // Both flags derive from one view right, so at most one is true; any other right
                // value leaves both false.
                ViewBag.LinkManView_None = vt == ViewRightType.None;
                ViewBag.LinkManView_Self = vt == ViewRightType.Self;

                ViewBag.UserID = CurrentUserInfo.TypeID;

                ViewBag.IsSingle = isSingle;

                // Unlike the fixed product root, the interunit root ID comes from the tree type
                // info, and SelectList loads rows for the current user.
                TreeTypeInfo treeTypeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.CoInterunitClassTree);
                var dt = new TreeCommonManagerDAL().SelectList(treeTypeInfo, CurrentUserInfo);
                ViewBag.InterunitClass = ConvertDataTableToJsonTreeData(dt,
                    new DataTableToJsonTreeOption
                    {
                        RootNodeParentValue = treeTypeInfo.RootID,
                        ParentFieldName = "ParentID",
                        ValueFieldName = "TypeID",
                        TextFieldName = "Name",
                        UsetempletFieldName = "UsetempletID",
                        IsExpendFirstLevel = true,
                        IsExpendSecondLevel = true
                    }
                );
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult InterunitSelectDataList(bool isSingle, string style)
        {
            try
            {
                // A missing or blank style falls back to the tree's root ID, so the template is
                // then resolved for the whole tree.
                if (string.IsNullOrWhiteSpace(style))
                {
                    style = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.CoInterunitClassTree).RootID;
                }
                int? templateId = new InterunitManager().GetUseTemplate(style);
                // A class with no template uses 1; for example, GetUseTemplate returning null
                // gives templateId 1, while 3 stays 3.
                templateId = templateId.HasValue ? templateId.Value : 1;
                ViewBag.Style = style;
                ViewBag.Template = templateId;
                ViewBag.IsSingle = isSingle;
                TemplateFieldManager manager = new TemplateFieldManager();
                // Label lookups for the classification, expansion and date fields are read from
                // the same resolved template as the columns below.
                ViewBag.FilderDict=  manager.GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.CoInterunit, TemplateId = templateId }, new List<string>()
                { 
                    "TAG_INTERUNIT_CLASSIFICATION1", "TAG_INTERUNIT_CLASSIFICATION2", "TAG_INTERUNIT_CLASSIFICATION3", "TAG_INTERUNIT_CLASSIFICATION4",
                    "TAG_INTERUNIT_EXPANFIELD1", "TAG_INTERUNIT_EXPANFIELD2", "TAG_INTERUNIT_EXPANFIELD3", 
                    "TAG_INTERUNIT_CREATEDATE", "TAG_INTERUNIT_MODIFYDATE"});
                FieldTemplateFilterBase filter = new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.CoInterunit, TemplateId = templateId };
                // Only the serial number and name fields feed the column map; the other fields are
                // exposed solely through the name dictionary above.
                List<ConstDefineCustomSettingInfo> ds = manager.GetFieldsRange(filter, new List<string> { "TAG_INTERUNIT_SERIALNUMBER", "TAG_INTERUNIT_NAME" });

                ViewBag.ColumnMap = DataViewHelper.GetInterunitColumnBindString(ds, true);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult InterunitSearch(InterunitSearchFilter filter, int PageIndex, int PageSize, string SortStr)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Decoding mirrors the product search: blank keywords pass through untouched.
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                var result = new InterunitManager().GetCoInterunitList(filter, PageIndex, PageSize, SortStr);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
