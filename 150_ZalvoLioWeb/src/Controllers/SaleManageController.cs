/*
 * Serves the sales task screens through three GET actions, each of which fills ViewBag for its
 * view. Index and SalesTaskList both load the sales task category tree for the current user and
 * convert it to JSON tree data. Index also adds a per-node link to SalesTaskList, while
 * SalesTaskList adds the user's add and export rights and the nodes to show expanded.
 * SalesTaskDataList builds the client-side column script for the task grid and swaps the status
 * bonus column for eight weekly columns. Any exception in these actions sends the user to the
 * error page instead of the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using Newtonsoft.Json;
using System.Data;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    public partial class SaleManageController : SaleManageBaseController
    {
        [HttpGet]
        public ActionResult Index()
        {
            try
            {
                ServiceManager sm = new ServiceManager();
                sm.GetServiceStyleList();

                // The returned tree info supplies RootID, which is later passed as the parent
                // value that marks top-level nodes.
                TreeTypeInfo tti_bu = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo,
                                                                                  TreeType.SaleTaskCategory,
                                                                                  TreeManageType.ListViewFast);
                TreeCommonManagerDAL tcmd = new TreeCommonManagerDAL();
                DataTable dt = tcmd.SelectList(tti_bu, CurrentUserInfo);
                // The Url column does not come from the query, so it is added here before each row
                // is filled in.
                dt.Columns.Add("Url", typeof(string));
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each node links to the task list for its own category, so TypeID 12 gives
                    // "SalesTaskList/?StyleID=12".
                    dt.Rows[i]["Url"] = "SalesTaskList/?StyleID=" + dt.Rows[i]["TypeID"].ToString();
                }

                // The option object names the columns that carry parent, id, text and link, and
                // sets all five levels to start expanded.
                ViewBag.ds = ConvertDataTableToJsonTreeData(dt, new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = tti_bu.RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    UsetempletFieldName = "UsetempletID",
                    Url = "Url",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true,
                    IsExpendThirdLevel = true,
                    IsExpendFourthLevel = true,
                    IsExpendFifthLevel = true
                });
            }
            catch (Exception ex)
            {
                // On failure the error page is shown instead of the view.
                return RedirectToErrorPage(ex.Message);
            }

            return View();
        }

        [HttpGet]
        public ActionResult SalesTaskList(string StyleID)
        {
            try
            {
                RightManager rm = new RightManager();
                // Rights come back as a flag set, so each permission is tested by masking a single
                // bit.
                OperationRightType opright = rm.GetOperationRight(RightModuleOpType.SalesTaskOper, "");

                // The test is true only when the Add bit is set, whatever other bits are present.
                ViewBag.Add = (opright & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Export = (opright & OperationRightType.Export) == OperationRightType.Export;
                ViewBag.StyleID = StyleID;

                TreeTypeInfo tti = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo,
                                                                                  TreeType.SaleTaskCategory,
                                                                                  TreeManageType.ListViewFast);
                TreeCommonManagerDAL tcmd = new TreeCommonManagerDAL();
                DataTable dt = tcmd.SelectList(tti, CurrentUserInfo);

                // Unlike Index, this tree gets a HasRight field and the user's saved expanded
                // nodes. No Url values are added to the table here.
                ViewBag.StyleList = ConvertDataTableToJsonTreeData(dt, new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = tti.RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    UsetempletFieldName = "UsetempletID",
                    Url = "Url",
                    HasRightFieldName = "HasRight",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true,
                    IsExpendThirdLevel = true,
                    IsExpendFourthLevel = true,
                    IsExpendFifthLevel = true,
                    ExpandNodes = new PersonalManager().GetExpandStyles(TreeType.SaleTaskCategory)
                });
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult SalesTaskDataList(string StyleID)
        {
            try
            {
                ViewBag.isAdmin = CurrentUserInfo.IsAdmin;
                List<ConstDefineCustomSettingInfo> custom = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.SalesTask,
                    FieldType = FieldTemplateFieldType.List,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.Basic
                }, null, null, null);
                // These defaults tell the view that there is no status bonus column unless the
                // block below finds one.
                ViewBag.StatusFieldIndex = -1;
                ViewBag.StatusBonusName = "";
                string bindColumn = DataViewHelper.GetSalesTaskColumnBindString(custom);
                // The binding script is one column definition per line, joined by ",\r\n", so
                // splitting on that separator gives one entry per column. For example,
                // "A,\r\nB,\r\nC" becomes three entries.
                List<string> lstBindColumn = bindColumn.Split(new string[] { ",\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Only the first column whose definition mentions StatusBonusString is used.
                List<string> sf = lstBindColumn.Where(s => s.IndexOf("StatusBonusString") > -1).ToList();
                if (sf.Count > 0)
                {
                    // The view gets the position of that column in the list, so if it is the third
                    // definition the index is 2.
                    ViewBag.StatusFieldIndex = lstBindColumn.IndexOf(sf[0]);
                    // The display name comes from the first custom setting tagged
                    // TAG_SALESTASK_BONUS. If no such setting exists, indexing the empty list
                    // throws and the catch redirects to the error page.
                    ViewBag.StatusBonusName = custom.Where(item => item.TagObjectName == "TAG_SALESTASK_BONUS").ToList()[0].TagObjectValue;
                    // The single status column is replaced in place by seven fixed-width week
                    // columns w7 to w1 and a current-week column w0. Only w0 can be sorted, and it
                    // sorts on the server through sortcb.
                    bindColumn = bindColumn.Replace(sf[0],
                                           "new crm.widgets.DataView.Column({ displayName: '前7周', bindName: 'w7',width:35, sortable: false,itemAlign:'right' }),\r\n" +
                            "                            new crm.widgets.DataView.Column({ displayName: '前6周', bindName: 'w6',width:35, sortable: false,itemAlign:'right' }),\r\n" +
                            "                            new crm.widgets.DataView.Column({ displayName: '前5周', bindName: 'w5',width:35, sortable: false,itemAlign:'right' }),\r\n" +
                            "                            new crm.widgets.DataView.Column({ displayName: '前4周', bindName: 'w4',width:35, sortable: false,itemAlign:'right' }),\r\n" +
                            "                            new crm.widgets.DataView.Column({ displayName: '前3周', bindName: 'w3',width:35, sortable: false,itemAlign:'right' }),\r\n" +
                            "                            new crm.widgets.DataView.Column({ displayName: '前2周', bindName: 'w2',width:35, sortable: false,itemAlign:'right' }),\r\n" +
                            "                            new crm.widgets.DataView.Column({ displayName: '前1周', bindName: 'w1',width:35, sortable: false,itemAlign:'right' }),\r\n" +
                            "                            new crm.widgets.DataView.Column({ displayName: '本周', bindName: 'w0',width:40, sortable: true,sortMode:SortMode.server,sortCallback:sortcb,itemAlign:'right' })");
                }
                ViewBag.template = bindColumn;
                ViewBag.StyleID = StyleID;
                // An empty JSON array is passed so the view's script always receives a valid list.
                ViewBag.SaleTaskLevels = "[]";
                ViewBag.SysCoObjects = new AssociatedObjectManager().SelectCoObjectItems(CrmBizObjectType.SalesTask, CurrentUserInfo.TypeID);
                UserConfigInfo ucfg = UserHelper.CurrentUserConfigInfo;
                // Only the associated object types that the user has ticked in their saved
                // settings are passed on.
                ViewBag.UserCoObjects = ucfg.SalesTaskCoObjectItems
                                            .Where(item => item.UserChecked)
                                            .Select(item => item.Type).ToArray();
                ViewBag.PageSize = ucfg.SaleDocumentaryListPageSize;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
