/*
 * Serves the settings page for syncing CRM customers, commodities, employees or departments with
 * the financial product named in system config, plus three JSON POST actions that remove a sync
 * configuration, save one and add its job, or add a job for a single category. The GET action
 * reads the product type from config and builds two category trees as JSON. The left tree comes
 * from CRM tables and the right one from a product-specific IERPDataManager. The private helpers
 * write ViewBag.RightTreeData, so they only have effect when called while the GET action is
 * running and before View() returns.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.BLL;
using ZalvoLio.Web;
namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {
        /// <summary>
        /// 财务与CRM同步系统配置
        /// </summary>
        [HttpGet]
        public ActionResult DataSynchrotronSetting(SynchronType objectType)
        {
            // Any exception from loading config, querying a tree or converting rows sends the user
            // to the error page with its message. This includes exceptions rethrown by the private
            // helpers.
            try
            {
                ViewBag.ObjectType = objectType;
                var sysInfo = ConfigBuilder.Create<Model.SystemConfigInfo>(true);
                // The product type decides both the label shown in titles and which tree type and
                // data manager build the right-hand tree.
                var productType = sysInfo.GraspProductType;
                var productLabel = GetProductName(productType);
                ViewBag.ProductName = productLabel;
                // Each branch sets the object name, the title, the left tree and, for supported
                // products, the right tree. An object type matching no branch renders the view
                // with only ObjectType and ProductName set.
                if (objectType == SynchronType.Interunit)
                {
                    ViewBag.ObjectTypeName = "客户";
                    ViewBag.Title = "客户与" + productLabel + "同步";
                    // Customer categories come from the External tree type. Its RootID is the
                    // parent value that marks top-level rows when flat rows are nested into JSON.
                    var leftTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.External, 1);
                    var erpMg = new TreeCommonManagerDAL();
                    // Rows are linked by ParentID to TypeID and labelled by Name. The five expand
                    // flags open the tree down to its fifth level.
                    ViewBag.LeftTreeData = ConvertDataTableToJsonTreeData(erpMg.SelectList(leftTreeInfo, CurrentUserInfo),
                            new DataTableToJsonTreeOption
                            {
                                RootNodeParentValue = leftTreeInfo.RootID,
                                ParentFieldName = "ParentID",
                                ValueFieldName = "TypeID",
                                TextFieldName = "Name",
                                IsExpendFirstLevel = true,
                                IsExpendSecondLevel = true,
                                IsExpendThirdLevel = true,
                                IsExpendFourthLevel = true,
                                IsExpendFifthLevel = true
                            }
                    );

                    // Each product has its own tree type and data manager, but all of them share
                    // GetTreeDataByInterunit because they implement IERPDataManager. A product
                    // type outside these six leaves ViewBag.RightTreeData unset.
                    if (productType == Model.GraspProductType.V3)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.V3, 1);
                        IERPDataManager erpDataManager = new V3DataManager();
                        GetTreeDataByInterunit(rightTreeInfo, erpDataManager);
                    }
                    else if (productType == Model.GraspProductType.A8)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.A8, 1);
                        IERPDataManager erpDataManager = new A8DataManager();
                        GetTreeDataByInterunit(rightTreeInfo, erpDataManager);
                    }
                    else if (productType == Model.GraspProductType.CM)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.RENMETRA, 1);
                        IERPDataManager erpDataManager = new RENMETRADataManager();
                        GetTreeDataByInterunit(rightTreeInfo, erpDataManager);

                    }
                    else if (productType == Model.GraspProductType.GM)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.GM, 1);
                        IERPDataManager erpDataManager = new GMDataManager();
                        GetTreeDataByInterunit(rightTreeInfo, erpDataManager);

                    }
                    else if (productType == Model.GraspProductType.K3)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.K3, 1);
                        IERPDataManager erpDataManager = new K3DataManager();
                        GetTreeDataByInterunit(rightTreeInfo, erpDataManager);

                    }
                    else if (productType == Model.GraspProductType.HH)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.HH, 1);
                        IERPDataManager erpDataManager = new HHDataManager();
                        GetTreeDataByInterunit(rightTreeInfo, erpDataManager);

                    }
                }
                else if (objectType == SynchronType.Commodity)
                {
                    ViewBag.ObjectTypeName = "商品";
                    ViewBag.Title = "商品与" + productLabel + "同步";
                    // Product category rows link through ParentTypeID rather than the ParentID
                    // used by the shared category table. Their root parent value is the RootID of
                    // the Product tree type.
                    ViewBag.LeftTreeData = ConvertDataTableToJsonTreeData(new ProductManager().ProductTreeList(),
                        new DataTableToJsonTreeOption
                        {
                            RootNodeParentValue = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Product, 1).RootID,
                            ParentFieldName = "ParentTypeID",
                            ValueFieldName = "TypeID",
                            TextFieldName = "Name",
                            IsExpendFirstLevel = true,
                            IsExpendSecondLevel = true,
                            IsExpendThirdLevel = true,
                            IsExpendFourthLevel = true,
                            IsExpendFifthLevel = true
                        }
                   );
                    // Only the V3 and A8 products have a commodity tree here.
                    if (productType == Model.GraspProductType.V3)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.V3CommodityStyle, 1);
                        IERPDataManager erpDataManager = new V3DataManager();
                        GetTreeDataByCommodity(rightTreeInfo, erpDataManager);
                    }
                    else if (productType == Model.GraspProductType.A8)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.A8CommodityStyle, 1);
                        IERPDataManager erpDataManager = new A8DataManager();
                        GetTreeDataByCommodity(rightTreeInfo, erpDataManager);
                    }
                }
                else if (objectType == SynchronType.Employee)
                {
                    ViewBag.ObjectTypeName = "职员";
                    ViewBag.Title = "职员与" + productLabel + "同步";
                    // Employees have no CRM-side tree, so the view gets an empty JSON array
                    // instead of an unset value.
                    ViewBag.LeftTreeData = "[]";
                    // Only V3 supplies an employee tree here.
                    if (productType == Model.GraspProductType.V3)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.V3Employee, 1);
                        IERPDataManager erpDataManager = new V3DataManager();
                        GetTreeDataByEmployee(rightTreeInfo, erpDataManager);
                    }
                }
                else if (objectType == SynchronType.Department)
                {
                    ViewBag.ObjectTypeName = "部门";
                    ViewBag.Title = "部门与" + productLabel + "同步";
                    // Departments use the same shared category table as customers, keyed by
                    // TreeType.Department.
                    var leftTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Department, 1);
                    var erpMg = new TreeCommonManagerDAL();
                    // This uses the same field mapping and expand settings as the customer tree,
                    // so only the tree type differs.
                    ViewBag.LeftTreeData = ConvertDataTableToJsonTreeData(erpMg.SelectList(leftTreeInfo, CurrentUserInfo),
                            new DataTableToJsonTreeOption
                            {
                                RootNodeParentValue = leftTreeInfo.RootID,
                                ParentFieldName = "ParentID",
                                ValueFieldName = "TypeID",
                                TextFieldName = "Name",
                                IsExpendFirstLevel = true,
                                IsExpendSecondLevel = true,
                                IsExpendThirdLevel = true,
                                IsExpendFourthLevel = true,
                                IsExpendFifthLevel = true
                            }
                    );
                    // Only V3 and A8 supply a department tree here.
                    if (productType == Model.GraspProductType.V3)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.V3Department, 1);
                        IERPDataManager erpDataManager = new V3DataManager();
                        GetTreeDataByDepartment(rightTreeInfo, erpDataManager);
                    }
                    else if (productType == Model.GraspProductType.A8)
                    {
                        var rightTreeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.A8Department, 1);
                        IERPDataManager erpDataManager = new A8DataManager();
                        GetTreeDataByDepartment(rightTreeInfo, erpDataManager);
                    }
                }
                // The view receives everything through ViewBag, and no model is passed.
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        [CrmHandleError]
        [HttpPost]
        public ActionResult Remove(SynchronType obj)
        {
            try
            {
                // The configuration to remove is named by the enum name in lower case. For
                // example, SynchronType.Commodity becomes "commodity".
                new DataSynchrotronConfigManager().Remove(obj.ToString().ToLower());
                // On success the caller gets "OK" as JSON. A failure is returned as a JSON error
                // built from the exception rather than being rethrown.
                return CrmJson("OK");
            }
            catch (System.Exception ex)
            {
                return CrmJson(ex);
            }
        }
        [HttpPost]
        [CrmHandleError]
        public ActionResult SaveAndAddJob(string direction, string styleTypeId, string nodeTypeId, SynchronType obj, string dep, GraspProductType productType)
        {
            try
            {
                // The arguments are passed through unchanged, with no checks here. Whatever
                // validation and job scheduling exists happens inside
                // DataSynchrotronConfigManager.
                new DataSynchrotronConfigManager().SaveAndAddJob(direction, styleTypeId, nodeTypeId, obj, dep, productType);
                return CrmJson("OK");
            }
            catch (System.Exception ex)
            {
                return CrmJson(ex);
            }

        }
        [HttpPost, CrmHandleError]
        public ActionResult AddErpSingleJob(SynchronType objectType, string typeId)
        {
            try
            {
                // Only customers and commodities can queue a single-category job. Employees and
                // departments match no branch, do nothing and still return "OK".
                if (objectType == SynchronType.Interunit)
                {
                    new DataSynchrotronConfigManager().AddSingleInterunit(typeId);
                }
                else if (objectType == SynchronType.Commodity)
                {
                    new DataSynchrotronConfigManager().AddSingleProduct(typeId);
                }
                return CrmJson("OK");
            }
            catch (System.Exception ex)
            {

                return CrmJson(ex);
            }
        }
        #region Method
        /// <summary>
        /// 获取往来单元树列表
        /// </summary>
        private void GetTreeDataByInterunit(TreeTypeInfo rightTreeInfo, IERPDataManager erpMg)
        {
            // Every product-side tree uses this fixed string as the root parent value. CRM-side
            // trees instead take their root from TreeTypeInfo.RootID, and here rightTreeInfo only
            // selects which rows SelectList loads.
            string rootId = "00000";
            try
            {
                // Product-side rows link by ParId to TypeID and are labelled by FullName, unlike
                // the CRM rows, which use ParentID and Name.
                ViewBag.RightTreeData = ConvertDataTableToJsonTreeData(erpMg.SelectList(rightTreeInfo),
                        new DataTableToJsonTreeOption
                        {
                            RootNodeParentValue = rootId,
                            ParentFieldName = "ParId",
                            ValueFieldName = "TypeID",
                            TextFieldName = "FullName",
                            IsExpendFirstLevel = true,
                            IsExpendSecondLevel = true,
                            IsExpendThirdLevel = true,
                            IsExpendFourthLevel = true,
                            IsExpendFifthLevel = true
                        }
                );
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace. The exception reaches the catch in
                // DataSynchrotronSetting, which redirects to the error page.
                throw;
            }
        }
        /// <summary>
        /// 获取商品树列表
        /// </summary>
        private void GetTreeDataByCommodity(TreeTypeInfo rightTreeInfo, IERPDataManager erpMg)
        {
            string rootId = "00000";

            // The conversion options match the customer helper, and only the row source differs:
            // SelectListByCommodity loads the commodity categories for the given tree type.
            ViewBag.RightTreeData = ConvertDataTableToJsonTreeData(erpMg.SelectListByCommodity(rightTreeInfo),
                    new DataTableToJsonTreeOption
                    {
                        RootNodeParentValue = rootId,
                        ParentFieldName = "ParId",
                        ValueFieldName = "TypeID",
                        TextFieldName = "FullName",
                        IsExpendFirstLevel = true,
                        IsExpendSecondLevel = true,
                        IsExpendThirdLevel = true,
                        IsExpendFourthLevel = true,
                        IsExpendFifthLevel = true
                    }
                );
        }

        /// <summary>
        /// 获取部门树列表
        /// </summary>
        private void GetTreeDataByDepartment(TreeTypeInfo rightTreeInfo, IERPDataManager erpMg)
        {
            string rootId = "00000";

            // The conversion options match the other helpers, and the rows come from
            // SelectListByDepartment. This helper has no catch of its own, so failures go straight
            // to the calling action.
            ViewBag.RightTreeData = ConvertDataTableToJsonTreeData(erpMg.SelectListByDepartment(rightTreeInfo),
                    new DataTableToJsonTreeOption
                    {
                        RootNodeParentValue = rootId,
                        ParentFieldName = "ParId",
                        ValueFieldName = "TypeID",
                        TextFieldName = "FullName",
                        IsExpendFirstLevel = true,
                        IsExpendSecondLevel = true,
                        IsExpendThirdLevel = true,
                        IsExpendFourthLevel = true,
                        IsExpendFifthLevel = true
                    }
                );
        }
        #endregion
    }
}
