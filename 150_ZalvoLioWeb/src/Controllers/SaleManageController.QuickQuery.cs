/*
 * Serves the workbench quick query for sales tasks. The GET action renders the page with its
 * column layout, the requested style and the page size. The page then fetches paged rows as JSON
 * from the data-list action, and errors there come back as JSON too.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using System.Web.UI;
using System.Drawing.Imaging;
using ZalvoLio.Common;

namespace ZalvoLio.Web.Controllers
{
    public partial class SaleManageController
    {
        #region 销售任务快速查询

        /// <summary>
        /// 工作台销售任务查询
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SaleTaskQuickQuery(string SalesTaskStyle)
        {
            // Loads the list fields of system template 1 for target plan values; these become the
            // column binding string the view uses to lay out the grid.
            List<ZalvoLio.Model.ConstDefineCustomSettingInfo> filterColumn = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.TargetPlanValue, TemplateId = 1, FieldType = FieldTemplateFieldType.List, TemplateUsedType = FieldTemplateUsedType.System }, null, null, null);
            ViewBag.template = DataViewHelper.GetSalesTaskColumnBindString(filterColumn);
            // The style value is passed to the view unchanged, without checks.
            ViewBag.StyleID = SalesTaskStyle;
            ViewBag.PageSize = new SalesTaskManager().GetPageSize();
            return View();
        }

        /// <summary>
        /// 销售任务快速查询数据列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetSaleTaskQuickQueryDataList(SalesTaskQuickQueryFilter filter, int? pageIndex, int? pageSize)
        {
            try
            {
                // Runs before either `.Value` is read, because both paging arguments are nullable
                // and may be absent from the request.
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                return CrmJson(new SalesTaskManager().GetSalesTaskQuickQueryList(filter, pageIndex.Value, pageSize.Value));
            }
            catch (Exception ex)
            {
                // Failures become a JSON response rather than propagating, so the caller still
                // gets JSON.
                return CrmJson(ex);
            }
        }
        #endregion
    }
}
