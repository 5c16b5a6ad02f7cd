/*
 * Serves the customer public pool. Its actions move customers into the pool, browse pool lists per
 * customer style node, set pool parameters and per-employee caps on how many customers they can be
 * allocated, allocate customers to employees, and list logs and pick employees. Each action builds
 * a PublicPoolManger for the current user and hands the work to it. JSON actions return
 * CrmJson(true), data, or the caught exception; page actions redirect to the error page with the
 * exception message. Index pages fill their navigation tree through BuildCustomerStyleNavTree, and
 * list and allocation actions resolve the pool setting through GetPublicSetting, which climbs the
 * style parent chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Web;
using ZalvoLio.Common.Web;
using CrmJsonResult = ZalvoLio.Common.Web.CrmJsonResult;
using CrmHandleErrorAttribute = ZalvoLio.Common.Web.CrmHandleErrorAttribute;
using ZalvoLio.Common.Model;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.BLL;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.Model;
using ZalvoLio.Model;

using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Business.InterunitManage;
using System.Data;


namespace ZalvoLio.Plugin.PublicPoolManage.Controllers
{
    /// <summary>
    /// 公共池管理
    /// </summary>
    public partial class PublicPoolController : ZalvoLio.Web.CrmBaseController
    {
        #region 移入公共池       
        /// <summary>
        /// typeIDs is split on commas with no trimming or empty-entry removal, so "a,b" gives
        /// ["a","b"] and "" gives [""]; a null typeIDs throws inside the try and comes back as a
        /// JSON error.
        /// </summary>
        [HttpPost]
        public CrmJsonResult MoveToPool(string typeIDs)
        {
            try
            {
                new PublicPoolManger(this.CurrentUserInfo).MoveToPool(typeIDs.Split(','));
                return CrmJson(true);
            }
            catch (Exception ex)
            {

                // Any failure, including one raised inside the manager, goes back to the caller as
                // a JSON error result instead of an unhandled exception.
                return CrmJson(ex);
            }
        }
        #endregion


        #region 分配客户
        /// <summary>
        /// 分配客户
        /// </summary>
        /// <returns></returns>
        public ActionResult InterunitMoveList(string styleId)
        {
            // Errors here send the user to the error page with the exception message, because this
            // action renders a view rather than JSON.
            try
            {
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
                //样式列表
                TreeTypeInfo tree = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, TreeType.InterunitStyle);
                // A blank styleId falls back to the style tree's root ID for the view. The
                // template lookup and the role checks below still receive styleId exactly as
                // passed.
                ViewBag.DefaultStyle = (String.IsNullOrWhiteSpace(styleId)) ? tree.RootID : styleId;
                // GetUseTemplate may return null, in which case template 1 is used.
                ViewBag.Template = new InterunitManager(this.CurrentUserInfo).GetUseTemplate(styleId) ?? 1;

                // The search bar labels depend on the template, so this call must come after
                // ViewBag.Template is set.
                SetCustomerListSearchBarFieldShowName(ViewBag.Template);
                ViewBag.CustomerListPageSize = 30;   //客户列表显示行数

                // The manager and user flags are computed for the current user against the
                // requested style, so the view can enable or hide actions by role.
                ViewBag.IsManager = bll.IsManager(this.CurrentUserInfo.TypeID, styleId);
                ViewBag.IsUser = bll.IsUser(this.CurrentUserInfo.TypeID, styleId);
                ViewBag.IsAdmin = this.CurrentUserInfo.IsAdmin;
                // The setting is resolved through the parent-chain walk in GetPublicSetting, so a
                // node without its own setting uses its nearest ancestor's setting.
                var setting = GetPublicSetting(styleId);
                if (setting == null)
                {
                    return RedirectToErrorPage("请先设置公共池参数");
                }
                return View(setting);
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);

            }
        }

        public ActionResult InterunitMoveIndex(string styleId)
        {
            try
            {
                // Builds the style navigation tree filtered for the allocation use and sets
                // ViewBag.DefaultStyle and ViewBag.Template for the view.
                BuildCustomerStyleNavTree(styleId, InterunitStyleUse.AllocationInterunit);

                return View(); 
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

              /// <summary>
        /// 获取最大分配者
        /// </summary>
        /// <param name="settingID"></param>
        /// <returns></returns>
        public ActionResult GetMaxUseEmployee(int settingID)
        {
            try
            {

                // Returns only the user names joined by commas, so two users named A and B give
                // "A,B" and an empty list gives "". This overload takes an int setting ID and
                // differs from the string overload used in MaxUseOperation.
                List<UserInfo> maxUseUsers = new PublicPoolManger(this.CurrentUserInfo).GetMaxUseEmployee(settingID);
                return CrmJson(string.Join(",", maxUseUsers.Select(user => user.Name).ToList()));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除最大分配数设置
        /// </summary>
        /// <param name="idStr"></param>
        /// <returns></returns>
        public ActionResult RemoveMaxUseSetting(string idStr)
        {
            try
            {
                // ToArray forces every ID to be converted before RemoveMaxUseSetting is called. A
                // value such as "3,x" or an empty idStr therefore throws FormatException at
                // conversion, nothing is removed, and the error is returned as JSON.
                new PublicPoolManger(this.CurrentUserInfo).RemoveMaxUseSetting(idStr.Split(',').Select(id => Convert.ToInt32(id)).ToArray());
                return CrmJson(true);

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 编辑分类别
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <param name="maxUseID"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MaxUseOperation(string styleTypeID, int? maxUseID)
        {
            try
            {
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
                // Collects the IDs of employees already tied to a maximum-allocation setting under
                // this style and passes them comma-joined to the view, e.g. ["u1","u2"] becomes
                // "u1,u2".
                List<string> userIDList = bll.GetMaxUseEmployee(styleTypeID);
                ViewBag.IncludeEmployee = string.Join(",", userIDList);

                // When an ID is supplied, the existing record is loaded for editing; otherwise a
                // new record bound to the style is shown for creation.
                if (maxUseID.HasValue)
                {
                    var entity = new PublicPoolManger(this.CurrentUserInfo).GetMaxUseInfo(maxUseID.Value);
                    return View(entity);
                }
                else
                {
                    var entity = new MaxUseInfo() { StyleTypeID = styleTypeID };
                    return View(entity);
                }
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 编辑分类别
        /// </summary>
        /// <param name="info"></param>
        /// <param name="employeeXML"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult MaxUseOperation(MaxUseInfo info, string employeeXML)
        {
            try
            {
                // ValidateInput(false) on this action lets employeeXML carry markup past ASP.NET
                // request validation; the XML is handed to the manager unchanged.
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
                // A posted ID marks an existing record to update; a null ID means the form created
                // a new record.
                if (info.ID.HasValue)
                {
                    bll.EditMaxUseSetting(info, employeeXML);
                }
                else
                {
                    bll.AddMaxUseSetting(info, employeeXML);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 最大分配客户数设置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MaxUseSetting(string styleTypeID)
        {
            try
            {
              
                
                // Only the style ID goes to the view; the rows are fetched separately through
                // GetMaxUseList.
                ViewBag.StyleTypeID = styleTypeID;
               

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetMaxUseList(string styleTypeID)
        {
            try
            {
                // The whole list is returned without paging, so TotalCount is simply the list
                // length.
                List<MaxUseInfo> list = new PublicPoolManger(this.CurrentUserInfo).GetMaxUseList(styleTypeID);

                return CrmJson(new ListAndTotalCount<MaxUseInfo>()
                {
                    TotalCount = list.Count,
                    List = list
                });

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 创建显示客户管理样式导航树
        /// </summary>
        /// <returns></returns>
        private void BuildCustomerStyleNavTree(string styleId, InterunitStyleUse styleUse)
        {
            // Fills ViewBag.StyleList, ViewBag.DefaultStyle and ViewBag.Template. The index pages
            // (allocation, parameter setting, pool, my pool) call it with their own
            // InterunitStyleUse value.
            PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
            TreeTypeInfo tree = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, TreeType.InterunitStyle);
            // Fetches the style rows allowed for the given use; this table feeds both the JSON
            // tree and the template lookup below.
            DataTable sourceStyleList = bll.GetInterunitStyle(tree, styleUse);

            // Rows become a JSON tree rooted where ParentID equals the tree's RootID, using TypeID
            // as value, Name as text and UsetempletID as template. The first five levels are
            // expanded, plus the nodes the user saved as expanded for this tree type.
            ViewBag.StyleList = base.ConvertDataTableToJsonTreeData(sourceStyleList, new ZalvoLio.Common.Web.CrmBaseController.DataTableToJsonTreeOption()
            {
                RootNodeParentValue = tree.RootID,
                ParentFieldName = "ParentID",
                ValueFieldName = "TypeID",
                TextFieldName = "Name",
                UsetempletFieldName = "UsetempletID",
                IsExpendFirstLevel = true,
                IsExpendSecondLevel = true,
                IsExpendThirdLevel = true,
                IsExpendFourthLevel = true,
                IsExpendFifthLevel = true,
                ExpandNodes = new ZalvoLio.Business.UserHome.PersonalManager(this.CurrentUserInfo).GetExpandStyles(TreeType.InterunitStyle)
            }, false);

            // A blank styleId selects the tree root, as in the list actions.
            ViewBag.DefaultStyle = (String.IsNullOrWhiteSpace(styleId)) ? tree.RootID : styleId;

            // Template 1 is the fallback when the selected style has no row or the table lacks a
            // UsetempletID column.
            ViewBag.Template = 1;
            // Single quotes are doubled so the ID is a valid DataTable filter literal; for example
            // a'b becomes the expression TypeID='a''b'. A null default style becomes an empty
            // string.
            DataRow[] rows = sourceStyleList.Select("TypeID='" + ((string)ViewBag.DefaultStyle ?? "").Replace("'", "''") + "'");
            // Only the first matching row's template is used, and only when the column exists;
            // otherwise the fallback of 1 stays.
            if (rows.Length > 0&& sourceStyleList.Columns.Contains("UsetempletID"))
            {
                ViewBag.Template = Convert.ToInt32(rows[0]["UsetempletID"]);
            }
        }


        /// <summary>
        /// 公共池参数设置首页
        /// </summary>
        [HttpGet]
        public ActionResult ParameterSettingIndex(string styleId)
        {
            try
            {
                // Same tree building as the other index pages, filtered for the parameter setting
                // use.
                BuildCustomerStyleNavTree(styleId, InterunitStyleUse.ParameterSetting);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        [HttpGet]
        public ActionResult PublicPoolIndex(string styleId, InterunitRangeType? interunitRangeType)
        {
            try
            {
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
                BuildCustomerStyleNavTree(styleId, InterunitStyleUse.PoolInterunit);
                // The nullable range type is passed through unchanged so the view can choose its
                // initial range.
                ViewBag.InterunitRangeType = interunitRangeType;
                ViewBag.IsAdmin = this.CurrentUserInfo.IsAdmin;
                // IsManager is checked against the raw styleId, not the defaulted root ID.
                ViewBag.IsManager = bll.IsManager(this.CurrentUserInfo.TypeID, styleId);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 公共池分类
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PublicPoolList(string styleId, InterunitRangeType interunitRangeType)
        {
            // Prepares the pool list page. It shares most of its ViewBag setup with
            // InterunitMoveList and adds the current user's name, ID and allocation quota tip.
            try
            {
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
                //样式列表
                TreeTypeInfo tree = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, TreeType.InterunitStyle);
                ViewBag.DefaultStyle = (String.IsNullOrWhiteSpace(styleId)) ? tree.RootID : styleId;
                ViewBag.Template = new InterunitManager(this.CurrentUserInfo).GetUseTemplate(styleId) ?? 1;
                SetCustomerListSearchBarFieldShowName(ViewBag.Template);

                ViewBag.CustomerListPageSize = 30;   //客户列表显示行数

                ViewBag.IsManager = bll.IsManager(this.CurrentUserInfo.TypeID, styleId);
                ViewBag.IsUser = bll.IsUser(this.CurrentUserInfo.TypeID, styleId);
                ViewBag.IsAdmin = this.CurrentUserInfo.IsAdmin;
                ViewBag.CurrentUserName = this.CurrentUserInfo.Name;
                ViewBag.CurrentUserTypeID = this.CurrentUserInfo.TypeID;

                PublicSetting ps = GetPublicSetting(styleId);

                // Number of customers already allocated to the current user. Together with the cap
                // below it produces the quota tip.
                int alloInt = bll.GetAllocationInterunit(this.CurrentUserInfo.TypeID);
                // The cap is looked up under the style of the resolved setting, or under "0001" if
                // no setting object was returned.
                int maxUse = bll.GetEmployeeMaxUse(this.CurrentUserInfo.TypeID, ps == null ? "0001" : ps.StyleTypeId);
                // A cap of zero or less means no limit and no tip. For example, a cap of 10 with 4
                // allocated shows 6 remaining and 4 allocated.
                if (maxUse > 0)
                {
                    ViewBag.Tip = string.Format("还可以被分配{0}个客户，已被分配{1}个客户", maxUse - alloInt, alloInt);
                }

                ViewBag.InterunitRangeType = interunitRangeType;
                // This check runs after the tip is computed, so the lookups above happen even when
                // the page then redirects.
                if (ps == null)
                {
                    return RedirectToErrorPage("请先设置公共池参数。");
                }
                return View(ps);
            }
            catch(Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Returns the pool customer rows as JSON for the list grid, filtered by range and the
        /// optional schedule, change and last-return criteria.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult PublicPoolList(InterunitSearchFilter filter, InterunitRangeType range, int? noSchedule, int? noChange, string LastBackEmployee, string InterunitManager, DateTime? LastBackStartDate, DateTime? LastBackEndDate)
        {
            try
            {
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);

                // Keywords, CreatorName and LastBackEmployee arrive URL-encoded and are decoded
                // only when non-empty. InterunitManager is passed on as received.
                if (!string.IsNullOrEmpty(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                if (!string.IsNullOrEmpty(filter.CreatorName))
                {
                    filter.CreatorName = Server.UrlDecode(filter.CreatorName);
                }


                if (!string.IsNullOrEmpty(LastBackEmployee))
                {
                    LastBackEmployee = Server.UrlDecode(LastBackEmployee);
                }
                // The third argument is an empty string, and all filter values go straight to the
                // manager's list query.
                return CrmJson(bll.GetInterunitList(filter, range, "", noSchedule, noChange, LastBackEmployee, InterunitManager, LastBackStartDate, LastBackEndDate));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 公共池分类别样式
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ParameterSettingDetail(string styleTypeID, string styleName)
        {
            try
            {
                // styleName arrives URL-encoded from the tree page and is only used when this node
                // has no stored setting yet.
                styleName = Server.UrlDecode(styleName);
              
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
                // This looks up the exact node only, with no climb to parent settings as in the
                // private GetPublicSetting.
                PublicSetting model = bll.GetPublicSetting(styleTypeID);
                // A node without its own setting gets a blank model carrying its ID and name, with
                // IsNoSetting set so the form shows a not-yet-configured state.
                if (model == null)
                {
                    model = new PublicSetting()
                    {
                        StyleTypeId = styleTypeID,
                        StyleName = styleName,
                        IsNoSetting=true
                    };
                }
                // The product-edition flag lets the view change the form for that edition.
                ViewBag.IsECTSaas = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsECTSaas;
                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存公共池分类
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SaveParameterSetting(PublicSetting model, string employeeJSON)
        {
            try
            {
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
                // The setting is saved before the employee list, and this action does not undo
                // that save if the employee part fails afterwards.
                bll.SaveParameterSetting(model);

                // A blank employeeJSON leaves userList null, and SaveEmployee is still called with
                // null for this style.
                List<UserInfo> userList = null;
                if (!string.IsNullOrWhiteSpace(employeeJSON))
                {
                    var serializer = new Newtonsoft.Json.JsonSerializer();
                    var reader = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(employeeJSON));
                    // Expects a JSON array of UserInfo objects; malformed JSON throws and is
                    // returned as a JSON error after the setting has already been saved.
                    userList = serializer.Deserialize<List<UserInfo>>(reader);
                }
                bll.SaveEmployee(userList, model.StyleTypeId);

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 获取公共池设置
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <returns></returns>
        private PublicSetting GetPublicSetting(string styleTypeID)
        {
            // Recursion stops either at the literal key "00000", which yields a new default
            // PublicSetting, or at the first node in the parent chain that has a stored setting.
            if (styleTypeID == "00000")
                return new PublicSetting();

            PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
            // The parent ID is fetched on every call, though it is only used when this node has no
            // setting of its own.
            string parentTypeID = bll.GetStyleParent(styleTypeID);
            PublicSetting ps = bll.GetPublicSetting(styleTypeID);
            if (ps == null)
            {
                // Climbs one level and repeats. For example, if node C has no setting but its
                // parent B does, C resolves to B's setting.
                return GetPublicSetting(parentTypeID);
            }
            return ps;
        }
        [CrmHandleError]
        [HttpPost]
        public ActionResult AllocationInterunit(string interunitJSON, string employeeJSON, string styleTypeID, OperationType operationType)
        {
            // Runs every check before any write. Each failed check throws an Exception whose
            // message the catch returns as a JSON error, so the allocation call runs only when all
            // checks pass.
            try
            {
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);
                // The effective setting comes from the node or its nearest configured ancestor.
                // Exclusivity, protection days, cap style and the manager-change flag all come
                // from it.
                PublicSetting ps = GetPublicSetting(styleTypeID);
                // Both lists start empty, so a blank JSON string means no employees or no
                // customers rather than null.
                List<ListItem> employeeList = new List<ListItem>();
                List<ListItem> interunitList = new List<ListItem>();
                List<string> interunitIDList = new List<string>();  //可以被分配的客户ID

                #region 数据有效性验证

                if (!string.IsNullOrWhiteSpace(interunitJSON))
                {
                    var serializer = new Newtonsoft.Json.JsonSerializer();
                    var reader = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(interunitJSON));
                    interunitList = serializer.Deserialize<List<ListItem>>(reader);
                }
                if (!string.IsNullOrWhiteSpace(employeeJSON))
                {
                    var serializer = new Newtonsoft.Json.JsonSerializer();
                    var reader = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(employeeJSON));
                    employeeList = serializer.Deserialize<List<ListItem>>(reader);
                }
                // In exclusive mode (IsOnlyOne true) a customer may go to at most one employee, so
                // selecting two or more is rejected before any other check.
                if (ps.IsOnlyOne == true && employeeList.Count > 1)
                {
                    throw new Exception("该主分类下公共池客户设置为独占分配,请重新选择使用人。");
                }

                #region 验证保护期
                // Protection only applies when ProtectDays is positive. The customers are checked
                // in order, and the first one AllowReceive refuses stops the whole request with
                // that customer's name.
                if (ps.ProtectDays != null && ps.ProtectDays > 0 && interunitList != null)
                {
                    foreach (var item in interunitList)
                    {
                        if (!bll.AllowReceive(ps.ProtectDays.Value, item.Value.ToString()))
                        {
                            throw new Exception(string.Format("{0}在保护期内，不允许被领取，请重新选择客户。", item.Text));
                        }
                    }
                }
                #endregion

                #region 验证可分配量
                List<string> employeeIDList = new List<string>();
                List<string> exceedEmployeeList = new List<string>();
                // For each employee the cap comes from the setting's style. A cap above zero is
                // exceeded when the current allocation plus the number of customers in this
                // request goes over it: with a cap of 10, 8 allocated and 3 requested, 11 > 10
                // fails, while 2 requested gives 10 and passes.
                foreach (var item in employeeList)
                {
                    int maxUse = bll.GetEmployeeMaxUse(item.Value.ToString(), ps.StyleTypeId);
                    if (maxUse > 0 && bll.GetAllocationInterunit(item.Value.ToString()) + interunitList.Count > maxUse)
                    {
                        exceedEmployeeList.Add(item.Text);
                    }
                    // Every employee ID is collected whether or not it went over the cap, because
                    // any overage throws below before the list is used.
                    employeeIDList.Add(item.Value.ToString());
                }
                // All employees over their cap are gathered first and reported together in one
                // comma-separated message.
                if (exceedEmployeeList.Count > 0)
                {
                    throw new Exception(string.Join(",", exceedEmployeeList.ToArray()) + " 的分配客户数已经达到最大限制。" );
                }

                #endregion

                

                #region 验证客户是否存在

                if (interunitList != null && employeeList != null)
                {
                    foreach (var item in interunitList)
                    {
                        // In exclusive mode a customer that already has any allocation is rejected
                        // outright.
                        if (ps.IsOnlyOne == true)
                        {
                            if (bll.IsExistsInterunit(item.Value.ToString()))
                            {
                                throw new Exception("客户 [" + item.Text + "]已经被独占分配,请重新选择。");
                            }
                        }
                        // Every customer-employee pair is checked, so assigning a customer again
                        // to an employee who already has it fails for that pair.
                        foreach (var emp in employeeList)
                        {
                            if (bll.IsExistsInterunit(item.Value.ToString(), emp.Value.ToString()))
                            {
                                throw new Exception(" 已经为使用人 [" + emp.Text + "] 分配了客户 [" + item.Text + "],请重新选择。");
                            }
                        }
                        // A customer ID is added only after all of its checks pass. Any failure
                        // throws before the allocation call, so no partial list is ever written.
                        interunitIDList.Add(item.Value.ToString());
                    }
                }
                #endregion
                #endregion
                // The nullable IsChangeInterunitManager becomes a plain bool here, with null
                // treated as false.
                bll.AllocationInterunit(interunitIDList, employeeIDList, operationType,ps.IsChangeInterunitManager == true);

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 我的公共池
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyPublicPoolIndex(string styleTypeID)
        {
            try
            {
                // Builds the navigation tree filtered for the current user's own pool customers.
                BuildCustomerStyleNavTree(styleTypeID, InterunitStyleUse.MyInterunit);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 公共池分类
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyPublicPoolList(string styleId)
        {
            try
            {
                //样式列表
                TreeTypeInfo tree = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, TreeType.InterunitStyle);
                // A blank styleId defaults to the tree root. The template still comes from the raw
                // styleId, with 1 as the fallback.
                ViewBag.DefaultStyle = (String.IsNullOrWhiteSpace(styleId)) ? tree.RootID: styleId;
                ViewBag.Template = new InterunitManager(this.CurrentUserInfo).GetUseTemplate(styleId) ?? 1;
                SetCustomerListSearchBarFieldShowName(ViewBag.Template);

                ViewBag.CustomerListPageSize = 30;   //客户列表显示行数
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 我的公共池
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult MyPublicPoolList(InterunitSearchFilter filter)
        {
            try
            {
                PublicPoolManger bll = new PublicPoolManger(this.CurrentUserInfo);

                if (!string.IsNullOrEmpty(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                if (!string.IsNullOrEmpty(filter.CreatorName))
                {
                    filter.CreatorName = Server.UrlDecode(filter.CreatorName);
                }

                // Limits the query to customers allocated to the current user (AllocationMy) and
                // leaves the schedule, change, last-return and manager filters empty.
                return CrmJson(bll.GetInterunitList(filter, InterunitRangeType.AllocationMy, "", null, null, "", "", null, null));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 公共池日志首页
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PublicPoolLogIndex(string interunitTypeID, string interunitName)
        {
            try
            {
                // The customer's type ID and name are passed straight to the view, which loads its
                // rows through GetLogList.
                ViewBag.TypeID = interunitTypeID;
                ViewBag.Name = interunitName;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// 公共池日志列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetLogList(LogFilter filter)
        {
            try
            {

                // The filter goes to the manager unchanged, and its result is returned as JSON.
                var result = new PublicPoolManger(this.CurrentUserInfo).GetLogList(filter);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult RecyclebinCustomer(string interunitTypeID)
        {
            try
            {
                // Takes comma-separated customer IDs and splits them as in MoveToPool, with no
                // trimming or removal of empty entries.
                new PublicPoolManger(this.CurrentUserInfo).RecyclebinCustomer(
                        interunitTypeID.Split(',')
                        );

                return CrmJson(true);
            }
            catch (Exception ex)
            {

                return CrmJson(ex);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult PoolOut(string interunitTypeID)
        {

            try
            {
                // Same comma-separated ID handling as RecyclebinCustomer; the manager performs the
                // pool-out for all listed customers in one call.
                new PublicPoolManger(this.CurrentUserInfo).PoolOut(
                    interunitTypeID.Split(',')
                    );
                return CrmJson(true);
            }
            catch (Exception ex)
            {

                return CrmJson(ex);
            }
        }


        [HttpPost]
        [CrmHandleError]
        public ActionResult BackCustomer(string interunitTypeID)
        {
            try
            {
                // Same comma-separated ID handling; the listed customers are handed to the
                // manager's BackCustomer in one call.
                new PublicPoolManger(this.CurrentUserInfo).BackCustomer(
                    interunitTypeID.Split(',')
                    );
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


               /// <summary>
        /// 员工选择页面
        /// </summary>
        /// <param name="onlyoperator"></param>
        /// <param name="isSingle">默认false</param>
        /// <param name="keywords"></param>
        /// <param name="employeeUseType"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult EmployeeSelectIndex2(bool onlyoperator, bool isSingle, string keywords, EmployeeUseType? employeeUseType,string styleTypeID="")
        {
            try
            {
                // Single- or multi-select mode, the style ID, the decoded keywords and the use
                // type go to the view. The view posts them back to EmployeeSelectIndexDataList.
                ViewBag.IsSingle = isSingle;

                // The department rows form a JSON tree with its first two levels expanded.
                var doptList = new ZalvoLio.Business.SystemManage.DepartmentManager(this.CurrentUserInfo).GetDepartments(false,false,false);

                // The root parent value comes from the Customer tree type's root ID, not from the
                // style tree used elsewhere in this controller.
                ViewBag.Departments = base.ConvertDataTableToJsonTreeData(doptList, new ZalvoLio.Common.Web.CrmBaseController.DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, TreeType.Customer).RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true
                }, false);
                ViewBag.StyleTypeID = styleTypeID;
                // Keywords arrive URL-encoded and are decoded before being shown in the page's
                // search box.
                ViewBag.keywords = Server.UrlDecode(keywords);

                ViewBag.EmployeeUseType = employeeUseType;

                return View();
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 获取员工数据
        /// </summary>
        /// <param name="filter">查询信息</param>
        /// <param name="styleTypeID"></param>
        /// <param name="employeeUseType"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult EmployeeSelectIndexDataList(EmployeeSearchFilter2 filter, EmployeeUseType? employeeUseType, string styleTypeID = "")
        {

            try
            {
                // The current user ID is always set from the session, replacing any value posted
                // in the filter.
                filter.CurrentUserID = this.CurrentUserInfo.TypeID;

                // ExcludeIds arrives URL-encoded and is decoded before the manager uses it to
                // leave out already-chosen employees.
                filter.ExcludeIds=Server.UrlDecode(filter.ExcludeIds) ;
               
                var employeeList = new PublicPoolManger(this.CurrentUserInfo).GetEmployeeList(filter, styleTypeID, employeeUseType);

                // TotalCount is read from the filter after the query call, not from the list
                // length as GetMaxUseList does, so it can count more rows than this page returns.
                return CrmJson(new ListAndTotalCount<EmployeeInfo>()
                {
                    List = employeeList,
                    TotalCount = filter.TotalCount
                });

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
        #endregion
}
