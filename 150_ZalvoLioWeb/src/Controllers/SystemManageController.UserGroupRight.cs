/*
 * Builds the rights-editing page for either a user group or one employee, chosen by isGroupRight.
 * It first turns the modules returned for the current user's TypeID into one boolean ViewBag flag
 * per module, then settles which group id to use and loads the matching rights settings. Style
 * trees and custom report rights are built only for modules whose flag is set. In group mode the
 * list of groups is also passed to the view as JSON. Any exception, including the missing-employee
 * check, ends in a redirect to the error page carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Hosting;
using System.Data;
using System.IO;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using Newtonsoft.Json;
using ZalvoLio.Common.Resources;
using ZalvoLio.DAL;
using Newtonsoft.Json.Linq;


namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {
        #region 用户组与权限管理
        [HttpGet]
        public ActionResult UserGroupRightManagerIndex(int? groupId, string employeeid, string name = "", bool isGroupRight = true)
        {
            try
            {
                // In employee mode there is no other way to find whose rights to load, so a blank
                // employee id is rejected before any data access. The throw is caught below and
                // becomes an error-page redirect.
                if (!isGroupRight && string.IsNullOrWhiteSpace(employeeid))
                {
                    throw new Exception("必须传入员工标识。");
                }
                // Later steps read several of these flags back with a (bool) cast on ViewBag, so
                // they must all be set before those reads.
                var modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);//取得当前用户购买的产品模块
                ViewBag.BBSEnabled = modules.Contains(SoftWareMoudle.BBS);
                ViewBag.ScheduleEnabled = modules.Contains(SoftWareMoudle.OfficeAutomation);
                ViewBag.TaskEnabled = modules.Contains(SoftWareMoudle.Task);
                ViewBag.InterunitEnabled = modules.Contains(SoftWareMoudle.Interunit);
                ViewBag.SalesTaskEnabled = modules.Contains(SoftWareMoudle.SalesTask);
                ViewBag.ServiceEnabled = modules.Contains(SoftWareMoudle.CustomerService);
                ViewBag.ActivityEnabled = modules.Contains(SoftWareMoudle.MarketingModule);
                ViewBag.FeeEnabled = modules.Contains(SoftWareMoudle.CommissionsModule);
                ViewBag.PriceEnabled = modules.Contains(SoftWareMoudle.PriceList);
                ViewBag.ContractEnabled = modules.Contains(SoftWareMoudle.ContractModule);
                ViewBag.WorkFlowEnabled = modules.Contains(SoftWareMoudle.WorkFlowModule);
                ViewBag.CustomReportEnabled = modules.Contains(SoftWareMoudle.CustomReport);
                ViewBag.OA = modules.Contains(SoftWareMoudle.OA);
                var rh = new RightManager();
                var rmdal = new RightManageDAL();
                var gh = new UserGroupManager();
                var sw = new StringWriter();
                var seri = new JsonSerializer();
                ViewBag.IsGroupRight = isGroupRight;
                ViewBag.EmployeeName = name;
                // These defaults give the view a value in both modes; group mode leaves the empty
                // group list and the empty employee string as they are.
                ViewBag.GroupsOfEmployee = new List<UserGroupInfo>();
                ViewBag.Employee = "";
                if (isGroupRight)
                {
                    //绑定用户组列表  
                    var groupList = gh.GetGroups().List;
                    // The whole group list is serialized to JSON once and then closed; the writer
                    // is not used again.
                    seri.Serialize(sw, groupList);
                    ViewBag.MenuItems = sw.ToString();
                    sw.Close();
                    if (groupList.Count > 0)
                    {
                        // No id given, or an id not in the list, falls back to the first group.
                        // Example: groups with IDs 3 and 5 give 5 for groupId=5, 3 for groupId=9
                        // and 3 for null.
                        groupId = !groupId.HasValue ? groupList[0].ID : (groupList.Find(item => item.ID == groupId) == null ? groupList[0].ID : groupId);
                    }
                    else
                    {
                        // With no groups at all the id is cleared here and becomes 0 a few lines
                        // below.
                        groupId = null;
                    }
                }
                else
                {
                    ViewBag.Employee = employeeid;
                    // In employee mode the groupId argument is ignored and replaced by the
                    // employee's limit template id, which may be null.
                    groupId = rh.GetEmployeeLimitTempletId(employeeid);
                    var groupsOfEmployee = gh.GetUserGroups(employeeid).List;
                    // Only groups whose IsBind is true are shown as the employee's groups.
                    ViewBag.GroupsOfEmployee = groupsOfEmployee.Where(p => p.IsBind).ToList();
                }
                // From here on groupId always has a value, so the groupId.Value reads below cannot
                // throw; 0 stands for "no group".
                groupId = groupId.HasValue ? groupId : 0;
                ViewBag.CurrentGroup = groupId;
                // The report list is fetched only when custom reports are enabled; otherwise the
                // view receives null.
                var customReportInfos = (bool)ViewBag.CustomReportEnabled ? new CustomReportManager().GetList(new CustomReportFilter()) : null;
                //取得用户组或员工的权限设置
                var crm = new CustomReportRigthManager();
                List<int> ids = null;
                UserGroupRightConfigInfo rightSettings;
                if (isGroupRight)
                {
                    // Group mode reads settings by group id alone.
                    rightSettings = rh.GetRightSettings(groupId.Value);                
                    // "[]" is an empty JSON array, so the view still gets a usable tree string
                    // when the module is off.
                    ViewBag.InterunitStyles = "[]";
                    if ((bool)ViewBag.InterunitEnabled)
                    {
                        // The tree is built from the TypeID, ParentID and Name columns, with rows
                        // whose parent is "00001" as roots. The saved CanViewInterunitStyles value
                        // is passed as NeedInitSelectItem.
                        ViewBag.InterunitStyles = ConvertDataTableToJsonTreeData(rmdal.SelectInterunitStyles(), new DataTableToJsonTreeOption { ValueFieldName = "TypeID", ParentFieldName = "ParentID", TextFieldName = "Name", RootNodeParentValue = "00001", NeedInitSelectItem = rightSettings.CanViewInterunitStyles });
                    }
                    ViewBag.InterunitOfMoreDepartments = rightSettings.CanViewInterunitOfMoreDepartments;
                    ViewBag.SaleTaskStyles = "[]";
                    if ((bool)ViewBag.SalesTaskEnabled)
                    {
                        ViewBag.SaleTaskStyles = ConvertDataTableToJsonTreeData(rmdal.SelectSaleTaskStyles(), new DataTableToJsonTreeOption { ValueFieldName = "TypeID", ParentFieldName = "ParentID", TextFieldName = "Name", RootNodeParentValue = "00001", NeedInitSelectItem = rightSettings.CanViewSaleTaskStyles });
                    }
                    ViewBag.ServiceStyles = "[]";
                    if ((bool)ViewBag.ServiceEnabled)
                    {
                        ViewBag.ServiceStyles = ConvertDataTableToJsonTreeData(rmdal.SelectServiceStyles(), new DataTableToJsonTreeOption { ValueFieldName = "TypeID", ParentFieldName = "ParentID", TextFieldName = "Name", RootNodeParentValue = "00001", NeedInitSelectItem = rightSettings.CanViewServiceStyles });
                    }
                    ViewBag.EmployeeStyles = rh.GetEmployeeStyles();
                    ViewBag.InterAdvRightSetting = rightSettings.InterunitStyleAdvancedRightSetting;
                    if ((bool)ViewBag.CustomReportEnabled)
                    {
                        // Report rights are keyed by group id here, and by employee id in the
                        // employee branch.
                        ids = crm.GetGoupRight(groupId.Value);
                    }
                }
                else
                {
                    // Employee mode reads settings from both the template id and the employee id,
                    // and 0 is passed when the employee has no template.
                    rightSettings = rh.GetUserRightSettings(groupId.Value, employeeid);
                    ViewBag.InterunitStyles = "[]";
                    if ((bool)ViewBag.InterunitEnabled)
                    {
                        ViewBag.InterunitStyles = ConvertDataTableToJsonTreeData(rmdal.SelectInterunitStyles(), new DataTableToJsonTreeOption { ValueFieldName = "TypeID", ParentFieldName = "ParentID", TextFieldName = "Name", RootNodeParentValue = "00001", NeedInitSelectItem = rightSettings.CanViewInterunitStyles });
                    }
                    ViewBag.InterunitOfMoreDepartments = rightSettings.CanViewInterunitOfMoreDepartments;
                    ViewBag.SaleTaskStyles = "[]";
                    if ((bool)ViewBag.SalesTaskEnabled)
                    {
                        ViewBag.SaleTaskStyles = ConvertDataTableToJsonTreeData(rmdal.SelectSaleTaskStyles(), new DataTableToJsonTreeOption { ValueFieldName = "TypeID", ParentFieldName = "ParentID", TextFieldName = "Name", RootNodeParentValue = "00001", NeedInitSelectItem = rightSettings.CanViewSaleTaskStyles });
                    }
                    ViewBag.ServiceStyles = "[]";
                    if ((bool)ViewBag.ServiceEnabled)
                    {
                        ViewBag.ServiceStyles = ConvertDataTableToJsonTreeData(rmdal.SelectServiceStyles(), new DataTableToJsonTreeOption { ValueFieldName = "TypeID", ParentFieldName = "ParentID", TextFieldName = "Name", RootNodeParentValue = "00001", NeedInitSelectItem = rightSettings.CanViewServiceStyles });
                    }
                    ViewBag.EmployeeStyles = rh.GetEmployeeStyles();
                    ViewBag.InterAdvRightSetting = rightSettings.InterunitStyleAdvancedRightSetting;
                    if ((bool)ViewBag.CustomReportEnabled)
                    {
                        ids = crm.GetUserRight(employeeid);
                    }
                }
                // ids stays null whenever custom reports are disabled.
                ViewBag.ReportRight = ids;
                ViewBag.Report = customReportInfos;
                return View(rightSettings);
            }
            catch (Exception ex)
            {
                // Only the message reaches the error page; the exception itself is not passed on.
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }
}
