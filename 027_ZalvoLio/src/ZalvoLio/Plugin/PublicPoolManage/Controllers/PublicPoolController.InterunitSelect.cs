/*
 * Customer picker actions for the public pool. The GET index stores the picker options in ViewBag
 * and builds the pool's customer style tree. The GET data list resolves a style (the tree root
 * when blank), that style's template, the field labels and the column map, then loads the pool
 * setting for the style and renders the view with it. The POST returns the matching rows as JSON
 * from PublicPoolManger. GET failures redirect to the error page; the POST returns the exception
 * through CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Web;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.BLL;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.Model;

namespace ZalvoLio.Plugin.PublicPoolManage.Controllers
{
    /// <summary>
    /// 公共池管理: the customer picker (its views PublicPool/InterunitSelectIndex and
    /// InterunitSelectDataList), as 150's CommonController sets the common customer picker.
    /// </summary>
    public partial class PublicPoolController
    {
        /// <summary>
        /// 客户选择
        /// </summary>
        [HttpGet]
        public ActionResult InterunitSelectIndex(bool isSingle, string styleTypeId, bool? isPublic, string keywords)
        {
            try
            {
                // The options pass to the view unchanged; isPublic may be null when the query
                // leaves it out.
                ViewBag.IsSingle = isSingle;
                ViewBag.StyleTypeId = styleTypeId;
                ViewBag.IsPublic = isPublic;
                ViewBag.keywords = keywords;

                // The pool's customer styles, as its own style trees list them; the view reads each
                // node's template to reload the list with that template's columns.
                BuildCustomerStyleNavTree(styleTypeId, InterunitStyleUse.PoolInterunit);
                // StyleList is filled by BuildCustomerStyleNavTree, so this copy must come after
                // that call.
                ViewBag.InterunitClass = ViewBag.StyleList;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 客户选择数据列表
        /// </summary>
        [HttpGet]
        public ActionResult InterunitSelectDataList(bool isSingle, string style, bool? isPublic)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(style))
                {
                    // A blank or whitespace style falls back to the root of the user's customer
                    // style tree.
                    style = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, TreeType.InterunitStyle).RootID;
                }
                // When the style has no template, template 1 is used.
                int templateId = new InterunitManager().GetUseTemplate(style) ?? 1;
                ViewBag.Style = style;
                ViewBag.Template = templateId;
                ViewBag.IsSingle = isSingle;
                ViewBag.IsPublic = isPublic;
                TemplateFieldManager manager = new TemplateFieldManager();
                FieldTemplateFilterBase filter = new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Interunit, TemplateId = templateId };
                // Display names for the classification, expansion and date fields of this
                // template, read by the view as FilderDict.
                ViewBag.FilderDict = manager.GetFieldNameDicts(filter, new List<string>()
                {
                    "TAG_INTERUNIT_CLASSIFICATION1", "TAG_INTERUNIT_CLASSIFICATION2", "TAG_INTERUNIT_CLASSIFICATION3", "TAG_INTERUNIT_CLASSIFICATION4",
                    "TAG_INTERUNIT_EXPANFIELD1", "TAG_INTERUNIT_EXPANFIELD2", "TAG_INTERUNIT_EXPANFIELD3",
                    "TAG_INTERUNIT_CREATEDATE", "TAG_INTERUNIT_MODIFYDATE"});
                // The column binding string is built from the template fields returned for the
                // serial-number and name tags.
                ViewBag.ColumnMap = DataViewHelper.GetInterunitColumnBindString(manager.GetFieldsRange(filter, new List<string> { "TAG_INTERUNIT_SERIALNUMBER", "TAG_INTERUNIT_NAME" }), true);

                // The list's range follows the style's pool setting (exclusive allocation lists only
                // the customers not yet allocated), as the pool's lists do.
                PublicSetting setting = GetPublicSetting(style);
                // With no pool setting for the style, the view is not rendered and the user is
                // asked to set the pool parameters first.
                if (setting == null)
                {
                    return RedirectToErrorPage("请先设置公共池参数。");
                }
                return View(setting);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 客户选择数据
        /// </summary>
        [HttpPost]
        [ZalvoLio.Common.Web.CrmHandleError]
        public ActionResult InterunitSelectDataList(InterunitSearchFilter filter, InterunitRangeType range)
        {
            try
            {
                if (!string.IsNullOrEmpty(filter.Keywords))
                {
                    // Keywords arrive URL-encoded and are decoded once; empty keywords are left as
                    // they are.
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                // Every argument after the range is empty or null, so only the filter and the
                // range narrow the list.
                return CrmJson(new PublicPoolManger(this.CurrentUserInfo).GetInterunitList(filter, range, "", null, null, "", "", null, null));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
