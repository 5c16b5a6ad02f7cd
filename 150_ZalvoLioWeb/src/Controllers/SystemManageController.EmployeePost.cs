/*
 * Handles part of the system management area. It renders the navigation and about pages, and sets
 * per-module ViewBag flags from the current user's enabled modules. It lists, creates, edits and
 * removes posts through EmployeePostManager, replying with CrmJson. On failure, the JSON actions
 * return the exception through CrmJson and the edit page redirects to the error page. Two private
 * helpers build employee-filtered tree JSON for the view and map a product type to a display name.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Frame;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using ZalvoLio.Web.Models;
using System.Resources;

using DoddleReport;
using ZalvoLio.Common.Resources;
using System.Web.Configuration;
using DoddleReport.OpenXml;
using ZalvoLio.Frame.BehindTask;
using System.Data.SqlClient;
using System.Transactions;
using ZalvoLio.ProductModules;
using System.Security.Cryptography;

namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {
        /// <summary>
        /// Converts the employee-filtered rows from erpMg into tree JSON and stores it in
        /// ViewBag.RightTreeData for the view to read.
        /// </summary>
        private void GetTreeDataByEmployee(TreeTypeInfo rightTreeInfo, IERPDataManager erpMg)
        {
            // Passed as RootNodeParentValue, the parent value that marks rows placed at the top of
            // the tree.
            string rootNodeParentValue = "00000";

            // Rows are linked by ParId to TypeID and labelled with FullName; the first five levels
            // are set to expand.
            ViewBag.RightTreeData = ConvertDataTableToJsonTreeData(erpMg.SelectListByEmployee(rightTreeInfo), new DataTableToJsonTreeOption()
            {
                RootNodeParentValue = rootNodeParentValue,
                ParentFieldName = "ParId",
                ValueFieldName = "TypeID",
                TextFieldName = "FullName",
                IsExpendFirstLevel = true,
                IsExpendSecondLevel = true,
                IsExpendThirdLevel = true,
                IsExpendFourthLevel = true,
                IsExpendFifthLevel = true
            });
        }

        /// <summary>
        /// Compares the value against six known product types in turn and returns a fixed display
        /// name for the first match.
        /// </summary>
        private string GetProductName(GraspProductType obj)
        {

            if (obj == GraspProductType.A8)
            {
                return "管家婆分销A8";
            }
            else
                if (obj == GraspProductType.V3)
                {
                    return "管家婆分销V3";
                }
                else
                    if (obj == GraspProductType.CM)
                    {
                        return "财贸双全";
                    }
                    else
                        if (obj == GraspProductType.HH)
                        {
                            return "辉煌版";
                        }
                        else
                            if (obj == GraspProductType.GM)
                            {
                                return "工贸版";
                            }
                            else
                                if (obj == GraspProductType.K3)
                                {
                                    return "金蝶K3";
                                }
            // Any type not matched above falls through to an empty string, so callers never
            // receive null.
            return "";
        }

        #region 页面请求并造成Json数据返回

        #region 导航
        /// <summary>
        /// 导航页
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Index()
        {
            return View();
        }

        [HttpGet]
        public ActionResult AdvancedNavigation()
        {
            // Modules the current user has rights to, looked up by the user's TypeID; each flag
            // below is true only when that module appears in this list.
            var modules = ZalvoLio.ProductModules.ModuleValidateManager.Instance.ModulesOfHasRight(base.CurrentUserInfo.TypeID);
            ViewBag.EnabledSchedule = modules.Contains(SoftWareMoudle.Workspace); // 是否启用我的日程
            ViewBag.isValidPrice = modules.Contains(SoftWareMoudle.Product);
            ViewBag.isValidContract = modules.Contains(SoftWareMoudle.Contract);
            ViewBag.isValidFee = modules.Contains(SoftWareMoudle.Fee);
            ViewBag.isValidService = modules.Contains(SoftWareMoudle.Service);
            ViewBag.isValidActivity = modules.Contains(SoftWareMoudle.Opportunities);
            ViewBag.isValidCustomer = modules.Contains(SoftWareMoudle.Enterprise);
            ViewBag.EnabledMyTask = modules.Contains(SoftWareMoudle.CrmHomePage); // 是否启用我的任务
            ViewBag.isValidWorkFlow = modules.Contains(SoftWareMoudle.WorkFlow);
            ViewBag.isValidCompany = modules.Contains(SoftWareMoudle.Seller);
            ViewBag.isValidSale = modules.Contains(SoftWareMoudle.Sale);
            ViewBag.isValidReport = modules.Contains(SoftWareMoudle.Analysis);
            return View();
        }

        /// <summary>
        /// 简易导航
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GeneralNavigation()
        {
            return View();
        }

        [HttpGet]
        public ActionResult About()
        {
            // If the version lookup throws, the exception message is shown in place of the version
            // so the page still renders.
            try
            {
                ViewBag.VerInfo = UtilityManager.GetCRMVer();
            }
            catch (Exception ex)
            {
                ViewBag.VerInfo = ex.Message;
            }
            return View();
        }

        [HttpGet]
        public ActionResult About2()
        {
            try
            {
                // Same version lookup and fallback as About.
                ViewBag.VerInfo = UtilityManager.GetCRMVer();
            }
            catch (Exception ex)
            {
                ViewBag.VerInfo = ex.Message;
            }
            return View();
        }

        #endregion

        #region 职位管理和部门岗位管理/公用
        [HttpGet]
        public ActionResult PostList()
        {
            return View();
        }

        [HttpPost, CrmHandleError]
        public CrmJsonResult PostDataList()
        {
            try
            {
                // A new manager is created on every request, so no state is shared between calls.
                EmployeePostManager emg = new EmployeePostManager();
                return CrmJson(
                            emg.GetPosts()
                     );

            }
            catch (Exception ex)
            {
                // Errors are returned to the client as a JSON result instead of propagating out of
                // the action.
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult PostOperation(string typeid)
        {
            try
            {

                EmployeePostInfo post;
                // A blank or whitespace typeid opens the page for a new post with an empty model,
                // and ViewBag.Employees is left unset.
                if (string.IsNullOrWhiteSpace(typeid))
                {
                    post = new EmployeePostInfo();
                }
                else
                {

                    EmployeePostManager emg = new EmployeePostManager();

                    post = emg.GetPost(typeid);

                    // Employees linked to the post are looked up by the ID of the loaded record,
                    // not by the raw typeid.
                    ViewBag.Employees = emg.GetPostCoEmployees(post.ID);

                }

                return View(post);
            }
            catch (Exception ex)
            {
                // Unlike the JSON actions, this page action sends failures to the error page with
                // the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost, CrmHandleError]
        public CrmJsonResult PostOperation(EmployeePostInfo model, string employees)
        {
            try
            {
                EmployeePostManager emg = new EmployeePostManager();

                // The employee list arrives comma-separated with empty entries dropped; for
                // example, "a,,b" gives ["a","b"], and a null or blank value gives an empty array.
                string[] empArr = string.IsNullOrWhiteSpace(employees) ? new string[0] : employees.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                // A blank model ID means the post is new; otherwise the existing post is edited
                // with the same employee array.
                if (string.IsNullOrWhiteSpace(model.ID))
                {
                    emg.CreatePost(model, empArr);
                }
                else
                {
                    emg.EditPost(model, empArr);
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost, CrmHandleError]
        public CrmJsonResult PostRemove(string typeids)
        {
            try
            {
                EmployeePostManager mg = new EmployeePostManager();
                // Several ids can be removed in one call, for example "1,2," gives ["1","2"]
                // because empty entries are dropped.
                mg.RemovePost(typeids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        /// <summary>
        /// 权限设置公共界面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult RightSettingPartial()
        {
            return View();
        }
        #endregion
    }
}
