/*
 * Serves the workflow module's pages and JSON endpoints: navigation trees, workflow definitions,
 * delegates, logs, user and group rights, department leaders, the application form view, saving
 * and approving instances, and chart images. Each action reads its request parameters and calls
 * WorkFlowManager or WorkFlowManageDAL. It then either fills ViewBag and returns a view, or wraps
 * the result in CrmJson. Page actions turn any exception into a redirect to the error page
 * carrying only its message, while JSON actions return the exception through CrmJson(e).
 * WorkFlowAppView does the heaviest work: it works out which process nodes show a form, gathers
 * entered data and audit logs per node, and evaluates math and picture fields. The picture fields
 * it builds are later drawn by GetImgChart from query-string values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.IO;
using ZalvoLio.Frame.Const;
using Newtonsoft.Json;
using System.Data;
using System.Web.UI.DataVisualization.Charting;
using System.Drawing;
using ZalvoLio.DAL;
using KeyText = CP.Key.KeyValuePair<string, string>;
using ResultPair = CP.Util.ObjectPair<bool, string>;
using ZalvoLio.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// Inherits CurrentUserInfo, CrmJson, RedirectToErrorPage, ConvertDataTableToJsonTreeData,
    /// UploadAnnex and DeleteAnnex from its base. The class declares no fields, and each action
    /// creates its own manager or DAL instance, so nothing is carried between requests.
    /// </summary>
    public class WorkFlowController : WorkFlowBaseController
    {

        #region 工作流_管理
        /// <summary>
        /// 工作流
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowIndex(CrmBizObjectType? objectA, string objectATypeId, string OP)
        {
            // Any failure while building the tree or the view data ends in the error page, which
            // receives only e.Message.
            try
            {
                string queryParamStr = "";
                // The business-object context is forwarded only when both objectA and a non-blank
                // objectATypeId arrive. OP is then appended as is, and a null OP concatenates as
                // an empty value.
                if (objectA != null && !string.IsNullOrWhiteSpace(objectATypeId))
                {
                    // objectA is an enum, so it is written by its member name. The resulting
                    // suffix, for example "&objectA=<name>&objectATypeId=42&OP=", is appended to
                    // every leaf URL.
                    queryParamStr = "&objectA=" + objectA + "&objectATypeId=" + objectATypeId + "&OP=" + OP;
                }
                WorkFlowManageDAL wfMgr = new WorkFlowManageDAL();
                // Unlike WorkFlowSetting, the tree is fetched for the current user, so the
                // navigation only holds what SelectWorkFlowTreeForView returns for that user.
                DataTable dt = wfMgr.SelectWorkFlowTreeForView(CurrentUserInfo);

                // Both columns must exist before the loop writes to them; the tree converter later
                // reads them through the Url and IconClsFieldName options.
                dt.Columns.Add("Url", typeof(string));

                dt.Columns.Add("Icon", typeof(string));
                string defaultUrl = string.Empty;
                //2-工作流分类  1-工作流 
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // In this action a row whose IsType is "0" is treated as a workflow the user
                    // can apply for. Every other row only gets the folder icon and keeps a null
                    // Url.
                    if (dt.Rows[i]["IsType"].ToString() == "0")
                    {
                        // The name is URL-encoded so that characters such as '&' or non-ASCII text
                        // cannot break the query string. WorkFlowMyself reverses this with
                        // Server.UrlDecode.
                        dt.Rows[i]["Url"] = "WorkFlowMyself/?FlowID=" + dt.Rows[i]["ID"].ToString() + "&FlowName=" + Server.UrlEncode(dt.Rows[i]["Name"].ToString()) + queryParamStr;
                        // Only the first leaf row in table order sets defaultUrl. If the table
                        // holds no leaf rows, the view receives an empty string.
                        if (string.IsNullOrWhiteSpace(defaultUrl))
                        {
                            defaultUrl = dt.Rows[i]["Url"].ToString();
                        }
                    }
                    else { dt.Rows[i]["Icon"] = "l-tree-icon-folder"; }
                }
                ViewBag.DefaultUrl = defaultUrl;
                // Rows are linked by ParentID to TypeID. Rows whose ParentID is "000" become
                // top-level nodes, and five levels are expanded when rendered.
                ViewBag.ds = ConvertDataTableToJsonTreeData(dt, new DataTableToJsonTreeOption()
                                                            {
                                                                RootNodeParentValue = "000",
                                                                ParentFieldName = "ParentID",
                                                                ValueFieldName = "TypeID",
                                                                TextFieldName = "Name",
                                                                UsetempletFieldName = "UsetempletID",
                                                                Url = "Url",
                                                                IconClsFieldName = "Icon",
                                                                IsExpendFirstLevel = true,
                                                                IsExpendSecondLevel = true,
                                                                IsExpendThirdLevel = true,
                                                                IsExpendFourthLevel = true,
                                                                IsExpendFifthLevel = true
                                                            });
                ViewBag.CurrentUser = CurrentUserInfo;
                return View();
            }
            catch (Exception e)
            {

                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 工作流设置
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowSetting()
        {
            try
            {
                WorkFlowManageDAL wfMgr = new WorkFlowManageDAL();
                // SelectWorkFlowTree takes no user, so the settings tree is built from the
                // unfiltered workflow table.
                DataTable dt = wfMgr.SelectWorkFlowTree();

                dt.Columns.Add("Url", typeof(string));

                dt.Columns.Add("Icon", typeof(string));
                //2-工作流分类  1-工作流 
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Here IsType "1" marks a category row. It links to the workflow list for that
                    // category and shows a folder icon; every other row links to the WorkFlowMain
                    // editor for its ID.
                    if (dt.Rows[i]["IsType"].ToString() == "1")
                    {
                        dt.Rows[i]["Url"] = "WorkFlowListInfo/?typeId=" + dt.Rows[i]["ID"].ToString();
                        dt.Rows[i]["Icon"] = "l-tree-icon-folder";
                    }
                    else { dt.Rows[i]["Url"] = "WorkFlowMain/?FlowId=" + dt.Rows[i]["ID"].ToString(); }
                }

                // Uses the same tree options as WorkFlowIndex, so both trees resolve parents and
                // the "000" root in the same way.
                ViewBag.ds = ConvertDataTableToJsonTreeData(dt, new DataTableToJsonTreeOption()
                                                            {
                                                                RootNodeParentValue = "000",
                                                                ParentFieldName = "ParentID",
                                                                ValueFieldName = "TypeID",
                                                                TextFieldName = "Name",
                                                                UsetempletFieldName = "UsetempletID",
                                                                Url = "Url",
                                                                IconClsFieldName = "Icon",
                                                                IsExpendFirstLevel = true,
                                                                IsExpendSecondLevel = true,
                                                                IsExpendThirdLevel = true,
                                                                IsExpendFourthLevel = true,
                                                                IsExpendFifthLevel = true
                                                            });
                return View();
            }
            catch (Exception e)
            {

                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 工作流列表
        /// </summary>
        /// <param name="typeId">工作流分类ID</param>
        [HttpGet]
        public ActionResult WorkFlowListInfo(string typeId)
        {
            try
            {
                // With no category given, "-1" is handed to the view, which passes it back to
                // GetWorkFlowListByType.
                if (string.IsNullOrEmpty(typeId))
                {
                    typeId = "-1";
                }
                ViewBag.typeId = typeId;
                return View();
            }
            catch (Exception e)
            {

                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 列表信息
        /// </summary>
        /// <param name="typeId">工作流分类ID</param>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetWorkFlowListByType(string typeId, string keyword)
        {
            try
            {
                // Convert.ToInt32 turns a null typeId into 0, while non-numeric text throws
                // FormatException and comes back through CrmJson(e). TotalCount is simply the list
                // size, as no paging is applied.
                List<WorkFlowInfo> l = new WorkFlowManager().GetWorkFlowList(Convert.ToInt32(typeId), keyword);
                return CrmJson(new ListAndTotalCount<WorkFlowInfo> { List = l, TotalCount = l.Count });
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }

        }
        /// <summary>
        /// 工作流主窗体
        /// </summary>
        /// <param name="FlowId">工作流ID</param>
        /// <returns>工作流主窗体</returns>
        [HttpGet]
        public ActionResult WorkFlowMain(int? FlowId, int? activeIndex)
        {
            try
            {
                // Without FlowId the view renders with no Model, FormList or DefaultIndex set.
                if (FlowId != null)
                {
                    WorkFlowManager mgr = new WorkFlowManager();
                    ViewBag.Model = mgr.GetWorkFlowItem(FlowId.Value);
                    ViewBag.FormList = mgr.GetFormlist(FlowId.Value);
                    // activeIndex selects the initially active tab or section index in the view;
                    // it defaults to 0 when omitted.
                    ViewBag.DefaultIndex = activeIndex == null ? 0 : activeIndex.Value;
                }

                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 编辑工作流
        /// </summary>
        /// <param name="item">工作流</param>
        [HttpPost]
        [CrmHandleError]
        public ActionResult EditWorkFlowMain(WorkFlowInfo item)
        {
            try
            {
                // Saves the model-bound WorkFlowInfo; the client receives the plain string "OK" on
                // success.
                new WorkFlowManager().Edit(item);
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }

        }
        /// <summary>
        /// 工作流权限委托
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowDeletegateListInfo(int flowId)
        {
            try
            {
                ViewBag.flowId = flowId;
                // The complete workflow list is supplied so the delegate page can choose among all
                // workflows, not only flowId.
                ViewBag.workFlowList = new WorkFlowManager().GetWorkFlowList();
                return View();
            }
            catch (Exception e)
            {

                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 代理信息列表
        /// </summary>
        [CrmHandleError]
        [HttpGet]
        public ActionResult GetWorkFlowDeletegateList(int? flowId)
        {
            try
            {
                // A missing flowId is sent to the manager as -1.
                if (flowId == null) { flowId = -1; }
                List<WorkFlowDeletegateInfo> l = new WorkFlowManager().GetDeletegateList(flowId.Value);
                return CrmJson(new ListAndTotalCount<WorkFlowDeletegateInfo> { List = l, TotalCount = l.Count });
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 工作流权限委托
        /// </summary>
        /// <param name="id">代理ID</param>
        [HttpGet]
        public ActionResult WorkFlowOperation(int? id, int FlowID)
        {

            try
            {
                WorkFlowManager mgr = new WorkFlowManager();
                ViewBag.workFlowList = mgr.GetWorkFlowList();
                // With an id, the existing delegate record is loaded for editing, and neither
                // ViewBag.disabled nor ViewBag.FlowID is set.
                if (id != null)
                {
                    ViewBag.Model = mgr.GetItem(id.Value);
                }
                else
                {
                    // For a new delegate, non-admin users receive disabled = true, while admins
                    // receive false.
                    if (!this.CurrentUserInfo.IsAdmin)
                    {

                        ViewBag.disabled = true;
                    }
                    else
                    {
                        ViewBag.disabled = false;
                    }
                    // The employee list handed to the new-delegate view holds a single entry built
                    // from the current user's TypeID and Name.
                    List<EmployeeInfo> employees = new List<EmployeeInfo>();
                    employees.Add(new EmployeeInfo()
                    {
                        TypeID = CurrentUserInfo.TypeID,
                        Name = CurrentUserInfo.Name
                    });
                    ViewBag.employeeinfo = employees;
                    ViewBag.FlowID = FlowID;

                }
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 工作流权限委托
        /// </summary>
        /// <param name="data">工作流权限委托实体json</param>
        [CrmHandleError]
        [HttpPost]
        public ActionResult WorkFlowOperation(string data)
        {
            try
            {
                // This calls the Edit overload that takes the raw JSON string, not the
                // WorkFlowInfo overload used by EditWorkFlowMain.
                new WorkFlowManager().Edit(data);
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 移除代理
        /// </summary>
        /// <param name="ids">代理IDS</param>
        [HttpPost]
        [CrmHandleError]
        public ActionResult RemoveGate(string ids)
        {
            try
            {
                List<int> l = null;
                // A null or empty ids string removes nothing and still answers "OK".
                if (!string.IsNullOrEmpty(ids))
                {
                    l = new List<int>();
                    // Every id is converted before Remove is called. An empty or non-numeric item,
                    // as in "3,,7", throws FormatException, so nothing at all is removed for that
                    // request.
                    foreach (var item in ids.Split(','))
                    {
                        l.Add(Convert.ToInt32(item));
                    }
                    new WorkFlowManager().Remove(l);
                }
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region 工作流_日志
        /// <summary>
        /// 工作流日志
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowLog()
        {
            return View();
        }
        /// <summary>
        /// 工作流日志列表
        /// </summary>
        /// <returns>工作流日志列表</returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult WorkFlowLogList(string OldName, string NewName, DateTime? DateLower, DateTime? DateUpper, string CreateName, int PageNo)
        {
            try
            {
                // The manager applies the name, date-range and creator filters and pages by
                // PageNo, returning the page together with its total count.
                ListAndTotalCount<WorkFlowLog> l = new WorkFlowManager().GetLogList(OldName, NewName, DateLower, DateUpper, CreateName, PageNo);
                return CrmJson(l);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region 工作流_权限
        /// <summary>
        /// 工作流权限设置
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowRightSetting(int topFlowID, string gname, string uname, string dep)
        {
            try
            {
                // Blank gname and uname become "" and a blank dep becomes "001". Only TopFlowID is
                // passed on to the view.
                if (string.IsNullOrEmpty(gname)) { gname = ""; }
                if (string.IsNullOrEmpty(uname)) { uname = ""; }
                if (string.IsNullOrEmpty(dep)) { dep = "001"; }
                ViewBag.TopFlowID = topFlowID;
                return View();
            }
            catch (Exception e)
            {

                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 设置权限
        /// </summary>
        /// <param name="strValue">串ID_WorkFlowRightType_1</param>
        /// <param name="TopFlowID">TopFlowID</param>
        /// <param name="IsGroup">权限类型</param>
        [HttpPost]
        [CrmHandleError]
        public ActionResult OPWorkFlowRightSetting(string strValue, int TopFlowID, int IsGroup)
        {
            try
            {
                // strValue holds entries separated by ':', and each entry holds fields separated
                // by '|': [0] goes to the last argument of EditWorkFlowRight, [1] is the right
                // name, [2] is DeleteType and [3] is id.
                string[] strRight = strValue.Split(':');
                int value;
                int DeleteType;
                int id;
                foreach (string s in strRight)
                {
                    string[] tempArray = s.Split('|');
                    //表示无权限
                    if (tempArray[1] == "")
                    {
                        value = -1;
                    }
                    else
                    {
                        // The name must match a ViewRightType member exactly, otherwise Enum.Parse
                        // throws and the whole request returns the exception.
                        value = (int)Enum.Parse(typeof(ViewRightType), tempArray[1]);
                    }

                    DeleteType = Convert.ToInt32(tempArray[2]);
                    id = Convert.ToInt32(tempArray[3]);
                    // Each entry is saved by its own call as soon as it is parsed. If a later
                    // entry has fewer than four fields or bad numbers, the entries before it
                    // remain saved.
                    new WorkFlowManager().EditWorkFlowRight(TopFlowID, IsGroup, value, DeleteType, id, Convert.ToInt32(tempArray[0]));
                }
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        /// <summary>
        /// 工作流用户权限
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowUserRight(int TopFlowID, string gname, string uname, string dep)
        {
            try
            {
                WorkFlowManager mgr = new WorkFlowManager();
                // Blank names become "" and a blank department becomes "001" before the query.
                if (string.IsNullOrEmpty(gname)) { gname = ""; }
                if (string.IsNullOrEmpty(uname)) { uname = ""; }
                if (string.IsNullOrEmpty(dep)) { dep = "001"; }
                // Rights are queried by user name, with 0 as the second argument;
                // WorkFlowGroupRight makes the same call with the group name and 1.
                ViewBag.User = mgr.GeWorkFlowRight(uname, 0, TopFlowID, dep);
                ViewBag.TopFlowID = TopFlowID;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 工作流组权限
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowGroupRight(int TopFlowID, string gname, string uname, string dep)
        {
            try
            {
                WorkFlowManager mgr = new WorkFlowManager();
                if (string.IsNullOrEmpty(gname)) { gname = ""; }
                if (string.IsNullOrEmpty(uname)) { uname = ""; }
                if (string.IsNullOrEmpty(dep)) { dep = "001"; }
                // Same query as WorkFlowUserRight, but with the group name and type 1, so the view
                // receives group rights.
                ViewBag.Group = mgr.GeWorkFlowRight(gname, 1, TopFlowID, dep);
                ViewBag.TopFlowID = TopFlowID;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        #region 工作流申请

        /// <summary>
        /// 工作流申请
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowApp(string typeId)
        {
            try
            {
                // As in WorkFlowListInfo, a missing category is handed to the view as "-1".
                if (string.IsNullOrEmpty(typeId))
                {
                    typeId = "-1";
                }
                ViewBag.typeId = typeId;
                return View();
            }
            catch (Exception e)
            {

                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 提交申请
        /// </summary>
        /// <param name="FlowID">工作流ID名</param>
        /// <param name="FlowName">工作流ID名</param>
        /// <param name="objectA">流程关联业务ID</param>
        [HttpGet]
        public ActionResult WorkFlowMyself(int FlowID, string FlowName, CrmBizObjectType? objectA, string objectATypeId, string OP)
        {
            try
            {
                // Passes the result of the module check for the current user to the view.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.GZL_Moudle, CurrentUserInfo.TypeID);
                // Loads the field list of the workflow, which the view uses for its query
                // configuration.
                ViewBag.FieldData = new WorkFlowManager().GetFiledList(FlowID);
                ViewBag.FlowID = FlowID;
                // Reverses the Server.UrlEncode applied to FlowName when WorkFlowIndex built the
                // link.
                ViewBag.FlowName = Server.UrlDecode(FlowName);
                // The business-object context from WorkFlowIndex is passed through unchanged so
                // the view can carry it onward.
                ViewBag.objectA = objectA;
                ViewBag.objectATypeId = objectATypeId;
                ViewBag.OP = OP;
                return View();
            }
            catch (Exception e)
            {

                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 获取流程个人查询配置
        /// </summary>
        /// <param name="FiledName">自定义字段名</param>
        /// <param name="showType">1-申请2-审批3-我的</param>   
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetMyselfWorkFlowList(FlowFilter filter, string FiledName, string showType, int IsDetail, string Value1, string Value2)
        {
            try
            {
                // The field name and both values are URL-decoded before the query. showType
                // chooses between the apply, approve and mine lists, as described in the doc
                // comment.
                ListAndTotalCount<WorkFlowMySelfInfo> l = new WorkFlowManager().GetWorkFlowMySelf(filter, Server.UrlDecode(FiledName), showType, IsDetail, Server.UrlDecode(Value1), Server.UrlDecode(Value2));
                return CrmJson(l);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 获取自定义字段默认值
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult WFGetFieldDefaultValue(int FormID, string FieldName)
        {
            try
            {
                // The field name arrives URL-encoded and is decoded before the default value for
                // that form field is looked up.
                return CrmJson(new WorkFlowManager().GetFiledValue(FormID, Server.UrlDecode(FieldName)));
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion
        /// <summary>
        /// 节点状态显示
        /// </summary>
        /// <param name="TypeID">申请唯一标示</param>
        [HttpGet]
        public ActionResult WorkFlowNodeStatus(string TypeID)
        {
            try
            {
                // TypeID identifies one application instance, and the view receives the status of
                // its nodes.
                ViewBag.DataList = new WorkFlowManager().GetWorkFlowNodeStatus(TypeID);
                return View();
            }
            catch (Exception e)
            {

                return RedirectToErrorPage(e.Message);
            }
        }
        #region 知道主管
        /// <summary>
        /// 主管设定
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowLeaderSet()
        {
            try
            {
                // The department table is turned into a tree whose root parent value comes from
                // the current user's department tree settings, with the first two levels expanded.
                DataTable dt = new DepartmentManager().GetDepartments(true);

                ViewBag.Departments = ConvertDataTableToJsonTreeData(dt, new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Department, 1).RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true
                });

                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 主管操作
        /// </summary>
        [HttpGet]
        public ActionResult WorkFowLeaderOperation(string typeId, string name)
        {
            try
            {
                ViewBag.Name = name;
                ViewBag.TypeID = typeId;
                // Loads the employees currently bound to the department identified by typeId, so
                // the view can show them.
                ViewBag.Eployeelist = new WorkFlowManager().GetEmployee(typeId);
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 绑定主管
        /// </summary>
        /// <param name="marsterID">市场部门ID</param>
        /// <param name="employees">人员</param>
        [HttpPost]
        [CrmHandleError]
        public ActionResult LeaderOperation(string marsterID, string employees)
        {
            try
            {
                List<string> employeesList = new List<string>();
                // With a blank marsterID nothing is saved, though the response is still "OK".
                if (!string.IsNullOrWhiteSpace(marsterID))
                {
                    // Items are not trimmed or filtered, so an empty employees string yields a
                    // list with one empty string, and a null one throws before EditLeader runs.
                    string[] arrEmp = employees.Split(',');
                    foreach (string emp in arrEmp)
                    {
                        employeesList.Add(emp);
                    }
                    new WorkFlowManager().EditLeader(marsterID, employeesList);
                }
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 员工数据列表查询
        /// </summary>
        /// <param name="filter">搜索条件</param>
        /// <param name="PageIndex">当前页</param>
        /// <param name="PageSize">每页数量</param>
        /// <param name="SortStr">排序语句</param>
        [CrmHandleError]
        [HttpGet]
        public CrmJsonResult EmployeeSearch1(EmployeeSearchFilter filter,
                                                int PageIndex,
                                                int PageSize,
                                                string SortStr)
        {
            try
            {
                // Keywords arrive URL-encoded from the client and are decoded only when present.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                // Paging and sorting are done by the manager using PageIndex, PageSize and the
                // SortStr clause.
                return CrmJson(new WorkFlowManager().GetEmployeeListAndSubordinate(filter, PageIndex, PageSize, SortStr));
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion

        #region 新工作流设计器
        /// <summary>
        /// 工作流设置
        /// </summary>
        [HttpGet]
        public ActionResult WFDesignerIndex(int? maintypeId, int? FlowId, int? ReadOnly, int? IsCopy)
        {
            try
            {
                // All four values are nullable and passed straight to the designer view, which
                // receives null for any value left out.
                ViewBag.MainTypeID = maintypeId;
                ViewBag.FlowID = FlowId;
                ViewBag.ReadOnly = ReadOnly;
                ViewBag.IsCopy = IsCopy;
                return View();
            }
            catch (Exception e)
            {

                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 提交申请
        /// </summary>
        /// <param name="FlowID">工作流ID名</param>
        /// <param name="FlowName">工作流ID名</param>
        /// <param name="objectA">流程关联业务ID</param>
        [HttpGet]
        public ActionResult WorkFlowAppView(string TypeID, CrmBizObjectType? objectA, string objectATypeId, string OP, int FlowID = 0, string FlowName = "")
        {
            try
            {
                ViewBag.objectA = objectA;
                ViewBag.objectATypeId = objectATypeId;
                ViewBag.OP = OP;
                // Passes the result of the module check for the current user to the view.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.GZL_Moudle, CurrentUserInfo.TypeID);
                int CurNodeId = 0;
                // Both lists start as the JSON text "[]" so that a new instance, which skips the
                // branch below, still gives the view valid empty arrays.
                ViewBag.InterunitLst = "[]";
                ViewBag.WorkFlowLst = "[]";
                WorkFlowManager bll = new WorkFlowManager();
                WorkFlowInstanceInfo flow;
                // A non-blank TypeID means an existing instance. A blank one starts a new, unsaved
                // application for FlowID.
                if (!string.IsNullOrWhiteSpace(TypeID))
                {
                    flow = bll.GetWorkFlowInstanceByTypeId(TypeID);
                    List<InterunitInfo> Interunitlst = bll.GetWorkFlowCoInterunitList(TypeID);
                    StringWriter sw = new StringWriter();
                    JsonSerializer js = new JsonSerializer();
                    // Related units become key/text pairs of TypeID and Name and are serialized
                    // with Json.NET into a string the view can embed directly.
                    List<object> l = Interunitlst.Select(item => new KeyText(item.TypeID, item.Name)).ToList<object>();
                    js.Serialize(sw, l);
                    ViewBag.InterunitLst = sw.ToString();
                    sw.Close();

                    List<WorkFlowInstanceInfo> Worklowlst = bll.GetWorkFlowCoWorkFlow(TypeID);
                    sw = new StringWriter();
                    js = new JsonSerializer();
                    // Related workflow instances are serialized the same way, but use Subject as
                    // the text.
                    List<object> wl = Worklowlst.Select(item => new KeyText(item.TypeID, item.Subject)).ToList<object>();
                    js.Serialize(sw, wl);
                    ViewBag.WorkFlowLst = sw.ToString();
                    sw.Close();
                    // Attachments are looked up by the workflow object type together with this
                    // instance's TypeID.
                    ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter()
                                                                  {
                                                                      CobjectType = CrmBizObjectType.WorkFlow,
                                                                      CobjectTypeID = TypeID
                                                                  });
                    // CheckModify fills all three flags, but only canEdit is kept: it becomes
                    // flow.IsEdit and so selects between the editable and read-only branches
                    // below. NodeID must have a value or .Value throws.
                    int canEdit = 0, canDel = 0, canWrite = 1;
                    new WorkFlowManageDAL().CheckModify(flow.NodeID.Value, flow.TypeID, out canEdit, out canDel, out canWrite);
                    flow.IsEdit = canEdit;
                    CurNodeId = flow.NodeID.Value;
                }
                else
                {
                    // The new instance has an empty TypeID, which later keeps the form-data and
                    // field evaluation block from running.
                    flow = new WorkFlowInstanceInfo();
                    flow.TypeID = "";
                    flow.FlowID = FlowID;
                    // The subject reads "<month>月<day>日【FlowName】(<user name>)", with month and
                    // day unpadded.
                    flow.Subject = System.DateTime.Now.Month + "月" + System.DateTime.Now.Day + "日【" + FlowName + "】(" + CurrentUserInfo.Name + ")";
                    flow.Department = CurrentUserInfo.DepartmentTypeId;
                    flow.DepartmentName = CurrentUserInfo.DepartmentName;
                    flow.IsEdit = 1;
                    DateTime dt = DateTime.Now;
                    Random r = new Random();
                    // The serial number is a 14-digit timestamp followed by r.Next(99), which is 0
                    // to 98 without padding, so the whole string has 15 or 16 characters.
                    flow.SerialNumber = dt.ToString("yyyyMMddHHmmss") + r.Next(99);

                }
                // These defaults reach the view unchanged whenever the branch taken below does not
                // overwrite them; for example, canAudit stays 0 on the editable path.
                int CurFormId = 0;
                int CurNodeType = 0;
                int IsNodeHandled = 1;
                int CurNodeStatus = 1;
                int IsEnd = 0;
                string CurNodeName = "";
                int canAudit = 0;
                int canReceive = 0;
                int action = 0;
                int signId = 0;
                int receiveId = 0;
                List<WorkFlowInstanceSteps> nodeList = null;
                // For an editable instance, the current form, node and status come from the
                // manager, and nodes are listed in mode 0. Otherwise IsEnd is forced to 1, audit
                // permissions are read, and nodes are listed in mode 1. Both paths drop the begin
                // node.
                if (flow.IsEdit == 1)
                {

                    bll.GetFormIdByCurFlow(flow.TypeID, flow.FlowID.Value, out CurFormId, out CurNodeId, out CurNodeName, out CurNodeType);
                    bll.GetStatusOfInstance(flow.TypeID, flow.FlowID.Value, out IsNodeHandled, out CurNodeStatus, out IsEnd);
                    List<WorkFlowInstanceSteps> l = bll.GetWorkFlowProcessNode(flow.FlowID.Value, flow.TypeID, CurNodeId, 0);
                    nodeList = l.FindAll(p => p.NodeType != WorkFlowNodeType.BeginNode);
                }
                else
                {
                    IsEnd = 1;
                    // canAudit, canReceive, action, signId and receiveId are filled only on this
                    // read-only path.
                    bll.GetWorkFlowProcessInfo(flow.TypeID, CurNodeId, out canAudit, out canReceive, out action, out signId, out receiveId);
                    List<WorkFlowInstanceSteps> l = bll.GetWorkFlowProcessNode(flow.FlowID.Value, flow.TypeID, CurNodeId, 1);
                    nodeList = l.FindAll(p => p.NodeType != WorkFlowNodeType.BeginNode);
                }
                //第三步：找出需要显示的节点 从第二步的Node中已有的表单数据判断有哪些需要显示的节点
                int[] Relation = new int[nodeList.Count];
                for (int i = 0; i < nodeList.Count; i++)
                {
                    if (nodeList[i].FormID.Value != 0)
                    {
                        Relation[i] = nodeList[i].FormID.Value;
                    }
                    else
                    {
                        Relation[i] = i > 0 ? Relation[i - 1] : 0;
                    }
                }
                if (nodeList.Count > 0)
                {
                    // Walking backwards, each index zeroes the run of equal values just before it,
                    // so only the last node of each run keeps its form ID. [4,4,4,7,7] becomes
                    // [0,0,4,0,7].
                    for (int i = nodeList.Count - 1; i >= 0; i--)
                    {
                        for (int j = i - 1; j >= 0; j--)
                        {
                            if (Relation[j] != Relation[i])
                            {
                                break;
                            }
                            else
                            {
                                Relation[j] = 0;
                            }
                        }
                    }
                    // If the current form is the one carried by the last node, that entry is
                    // cleared too, so the example gives [0,0,4,0,0] when CurFormId is 7.
                    if (CurFormId != 0 && CurFormId == Relation[nodeList.Count - 1])
                    {
                        Relation[nodeList.Count - 1] = 0;
                    }
                }
                // The view receives Relation as ShowFormNodes, one entry per node, where a nonzero
                // value marks the node that should show that form.
                ViewBag.ShowFormNodes = Relation;
                Hashtable t = new Hashtable();
                //第四步：获取已填写过的需要显示或者以后还需要显示的节点数据
                foreach (WorkFlowInstanceSteps item in nodeList)
                {
                    // The table is keyed by NodeID through Hashtable.Add, so a NodeID appearing
                    // twice in nodeList throws and the whole page goes to the error page.
                    t.Add(item.NodeID, bll.GetWriteInfoByPassNode(flow.TypeID, item.NodeID, item.NodeType));
                }
                ViewBag.NodeList = nodeList;
                //第五步：获取流程日志
                ViewBag.htWriteStepInfo = t;
                // The logs are fetched once and then grouped per node. Every node gets a list, and
                // that list is empty when the node has no log entries.
                List<WorkFlowInstanceStepInfo> logs = bll.GetAuditInfoByTypeId(flow.TypeID);
                Hashtable h = new Hashtable();
                foreach (WorkFlowInstanceSteps item in nodeList)
                {
                    List<WorkFlowInstanceStepInfo> l = new List<WorkFlowInstanceStepInfo>();
                    foreach (WorkFlowInstanceStepInfo log in logs)
                    {
                        if (item.NodeID == log.NodeID)
                        {
                            l.Add(log);
                        }
                    }
                    h.Add(item.NodeID, l);
                }
                ViewBag.htAuditStepInfo = h;
                ViewBag.CurFormId = CurFormId;
                ViewBag.CurNodeId = CurNodeId;
                ViewBag.CurNodeName = CurNodeName;
                ViewBag.CurNodeType = CurNodeType;
                ViewBag.IsNodeHandled = IsNodeHandled;
                ViewBag.CurNodeStatus = CurNodeStatus;
                ViewBag.IsEnd = IsEnd;
                ViewBag.CanAudit = canAudit;
                ViewBag.CanReceive = canReceive;
                ViewBag.Action = action;
                ViewBag.SignId = signId;
                ViewBag.ReceiveId = receiveId;
                // Attachments are editable only while CurNodeStatus is 0 and IsEnd is 0 or 1.
                ViewBag.AnnexEdit = CurNodeStatus == 0 && (IsEnd == 0 || IsEnd == 1);
                // A new instance gets empty strings here. Only an existing instance replaces them
                // with dictionaries of math and picture fields keyed by NodeID.
                ViewBag.MathField = "";
                ViewBag.PicField = "";
                if (!string.IsNullOrWhiteSpace(flow.TypeID))
                {
                    // Stored form data is indexed first by the second '~' part of a field token
                    // and then by its first part, as in fd[s2[1]][s2[0]].
                    Dictionary<string, Dictionary<string, object>> fd = bll.GetFormsDataByInstance(flow.TypeID);
                    Dictionary<int?, List<WorkFlowNewField>> a = new Dictionary<int?, List<WorkFlowNewField>>();
                    Dictionary<int?, List<WorkFlowNewField>> b = new Dictionary<int?, List<WorkFlowNewField>>();
                    //工作流里设置的自定义字段
                    List<WorkFlowNewField> nfl = bll.GetNewFiledsByWF(flow.FlowID.Value);
                    string str1 = "", str2 = "";
                    // For each node, the workflow's custom fields whose NodeID matches are split
                    // into math fields (l1) and picture fields (l2). Result, dataText and the
                    // picture strings are written onto those same field objects.
                    foreach (WorkFlowInstanceSteps item in nodeList)
                    {
                        List<WorkFlowNewField> l1 = new List<WorkFlowNewField>();//每个节点数学字段的列表
                        List<WorkFlowNewField> l2 = new List<WorkFlowNewField>();//每个节点图形字段的列表
                        foreach (WorkFlowNewField item1 in nfl)
                        {
                            if (item.NodeID == item1.NodeID)
                            {
                                // Both builders are reset for every field, so text from one field
                                // never leaks into the next.
                                str1 = "";
                                str2 = "";
                                if (item1.FieldType == WFNewFieldType.MatchField)
                                {
                                    try
                                    {
                                        // dataVal holds tokens separated by '&'. A two-part token
                                        // "name~key" inserts the stored value; any other token,
                                        // such as an operator or constant, is appended literally.
                                        // For an integer result, "Qty~k&*&Price~k" with Qty 3 and
                                        // Price 5 gives str1 "3*5" and str2 "Qty*Price".
                                        string[] s = item1.dataVal.Split('&');
                                        foreach (string item2 in s)
                                        {
                                            string[] s2 = item2.Split('~');
                                            if (s2.Length == 2)
                                            {
                                                str1 += fd[s2[1]][s2[0]].ToString();
                                                str2 += s2[0];
                                            }
                                            else
                                            {
                                                if (item1.ResultType == WFMathFieldResultType.IntegerField)
                                                {
                                                    str1 += item2;
                                                }
                                                else
                                                {
                                                    // For non-integer result types each literal token is
                                                    // prefixed with "@#", although the Result ends up as
                                                    // "0" on this path anyway.
                                                    str1 = str1 + "@#" + item2;
                                                }
                                                str2 += item2;
                                            }
                                        }
                                        if (item1.ResultType == WFMathFieldResultType.IntegerField)
                                        {
                                            // Only integer-result fields are evaluated, by passing
                                            // the assembled expression to Evaluator.Eval.
                                            item1.Result = Evaluator.Eval(str1).ToString();
                                        }
                                        else
                                        {
                                            item1.Result = "0";
                                        }

                                        item1.dataText = str2;
                                    }
                                    catch
                                    {
                                        item1.Result = "";
                                        item1.dataText = "";
                                    }
                                    finally
                                    {
                                        l1.Add(item1);
                                    }
                                }
                                else//图形
                                {
                                    try
                                    {
                                        // Picture tokens have the form "name~key~flag". A flag of
                                        // "1" takes the value from stored form data, and any other
                                        // flag looks the name up among this node's math fields.
                                        string[] s = item1.dataVal.Split('&');
                                        foreach (string item2 in s)
                                        {
                                            string[] s2 = item2.Split('~');
                                            if (s2[2] == "1")//选择的是表单字段
                                            {
                                                // The two strings build up as "Qty,Total," and
                                                // "Qty=3&Total=15&". That name=value& form matches
                                                // the query-string values GetImgChart reads by field
                                                // name.
                                                item1.PicFieldList += s2[0] + ",";
                                                item1.PicFieldDic += s2[0] + "=" + fd[s2[1]][s2[0]].ToString() + "&";
                                            }
                                            else//选择的是数学字段
                                            {
                                                // Only math fields already added to l1 can be found,
                                                // which are those of this node that come earlier in
                                                // nfl. A math field listed after the picture field
                                                // is silently left out.
                                                foreach (WorkFlowNewField item3 in l1)
                                                {
                                                    if (s2[0] == item3.NewFieldName && s2[1] == item3.NodeName)
                                                    {
                                                        item1.PicFieldList += s2[0] + ",";
                                                        item1.PicFieldDic += s2[0] + "=" + item3.Result + "&";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        item1.PicFieldList = "";
                                        item1.PicFieldDic = "";
                                    }
                                    finally
                                    {
                                        l2.Add(item1);
                                    }
                                }
                            }
                        }
                        // One entry per node, even an empty one, so the view can index every
                        // NodeID. As with the hashtables, a duplicate NodeID throws.
                        a.Add(item.NodeID, l1);
                        b.Add(item.NodeID, l2);
                    }
                    ViewBag.MathField = a;
                    ViewBag.PicField = b;
                }
                // The instance itself is the view model, and all derived data travels through
                // ViewBag.
                return View(flow);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 生成图形
        /// </summary>
        [HttpGet]
        public ActionResult GetImgChart(WorkFlowNewField pic, int width, int height)
        {
            try
            {
                // The chart area, series and legend share the suffix pic.ID so that the series and
                // legend attach to this area by name.
                Chart chart = new Chart();
                chart.Width = width;
                chart.Height = height;
                chart.RenderType = RenderType.ImageTag;
                chart.Palette = ChartColorPalette.BrightPastel;
                chart.ChartAreas.Add(
                        new ChartArea
                        {
                            Name = "area" + pic.ID,
                            Area3DStyle =
                            {
                                Enable3D = false,
                            },
                        });
                // All four axes are hidden, so only the plotted shapes, labels and legend are
                // drawn.
                chart.ChartAreas[0].AxisX.Enabled = AxisEnabled.False;
                chart.ChartAreas[0].AxisY.Enabled = AxisEnabled.False;
                chart.ChartAreas[0].AxisX2.Enabled = AxisEnabled.False;
                chart.ChartAreas[0].AxisY2.Enabled = AxisEnabled.False;
                chart.Series.Add(new Series()
                {
                    Name = "Series" + pic.ID,
                    ChartType = getSeriesChartType(pic.PicType),
                    ChartArea = "area" + pic.ID,
                    YValuesPerPoint = 1,
                    YValueType = ChartValueType.Double
                });
                chart.Legends.Add(new Legend
               {
                   Name = "Legend" + pic.ID,
                   DockedToChartArea = "area" + pic.ID,
                   IsDockedInsideChartArea = false,
                   Docking = Docking.Bottom,
                   Alignment = StringAlignment.Center,
                   Enabled = true
               });
                // The trailing comma left by WorkFlowAppView produces an empty last item, which
                // the check below skips.
                string[] s = pic.PicFieldList.Split(',');
                foreach (string item in s)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        // Each value is read from the query string under the field's own name. A
                        // missing value converts to 0, non-numeric text throws and leads to the
                        // error page, and the legend shows, for example, "Qty(3)".
                        chart.Series[0].Points.Add(new DataPoint()
                                                  {
                                                      Label = "#LEGENDTEXT(#PERCENT{P2})",
                                                      LegendText = String.Format("{0}({1})", item, Request.QueryString[item]),
                                                      YValues = new double[] 
                                                          { 
                                                              Convert.ToDouble(Request.QueryString[item])
                                                          },
                                                  });
                    }
                    
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    // The chart is rendered to PNG in memory and the bytes are returned directly
                    // as the response.
                    chart.SaveImage(stream, ChartImageFormat.Png);
                    return new FileContentResult(stream.ToArray(), "image/png");
                }

            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 获取要显示的图形类型
        /// </summary>
        private SeriesChartType getSeriesChartType(WFPicFieldShowType wfPicType)
        {
            // Any WFPicFieldShowType value not matched falls back to a pie chart.
            switch (wfPicType)
            {
                case WFPicFieldShowType.Column: return SeriesChartType.Column;
                case WFPicFieldShowType.Line: return SeriesChartType.Line;
                case WFPicFieldShowType.Pie: return SeriesChartType.Pie;
                case WFPicFieldShowType.Radar: return SeriesChartType.Radar;
                default: return SeriesChartType.Pie;
            }
        }


        /// <summary>
        /// 保存申请单
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult WorkFlowInstanceSave(int gotoNext, WorkFlowInstanceInfo model,
                                                  string interunitLst,
                                                  string workFlowLst,
                                                  int formId,
                                                  string formContent,
                                                  string detailFieldsStr,
                                                  string detailValueXML,
                                                  string jsonAnnex,
                                                  string deletedAnnexLst,
                                                  CrmBizObjectType? objectA, string objectATypeId, string OP)
        {
            try
            {
                // Blank lists become empty lists, while non-blank ones are split on commas without
                // removing empty items.
                List<string> l1 = string.IsNullOrWhiteSpace(interunitLst) ? new List<string>() : interunitLst.Split(',').ToList();
                List<string> l2 = string.IsNullOrWhiteSpace(workFlowLst) ? new List<string>() : workFlowLst.Split(',').ToList();
                Dictionary<string, object> dicField = null;
                {
                    dicField = new Dictionary<string, object>();
                    // formContent names the posted fields. Each value is read from the request
                    // under that name and URL-decoded, a null formContent throws, and a repeated
                    // name throws in Dictionary.Add.
                    string[] filesName = formContent.Split(',');
                    foreach (string item in filesName)
                    {
                        dicField.Add(item, Server.UrlDecode(Request[item]));
                    }
                }
                // Names of detail fields; a blank string gives an empty array.
                string[] strArrayDetailFields = string.IsNullOrWhiteSpace(detailFieldsStr) ? new string[0] : detailFieldsStr.Split(',');

                if (!string.IsNullOrWhiteSpace(detailValueXML))
                {
                    // The detail XML arrives URL-encoded and is decoded only when present.
                    detailValueXML = Server.UrlDecode(detailValueXML);
                }

                WorkFlowManager mgr = new WorkFlowManager();
                int CurFormID = 0; string CurNodeName = ""; int CurNodeId = 0;
                // gotoNext is handed to the manager together with all parsed data. The out values
                // describe the form and node the instance is at after saving.
                mgr.SaveWorkFlowIndex(gotoNext, model, l1, l2, formId, dicField, strArrayDetailFields, detailValueXML, objectA, objectATypeId, OP, out CurFormID, out CurNodeName, out CurNodeId);
                // Attachments are handled only after the save, using model.TypeID as it stands
                // after that call, and the same TypeID is returned to the client.
                UploadAnnex(jsonAnnex, model.TypeID, CrmBizObjectType.WorkFlow);
                DeleteAnnex(deletedAnnexLst, CrmBizObjectType.WorkFlow);
                // The client receives success, TypeID, current form ID, current node name and
                // current node ID as one five-part pair.
                return CrmJson(
                       new CP.Util.ObjectPair<bool, string, int, string, int>(true, model.TypeID, CurFormID, CurNodeName, CurNodeId));
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 提交工作流时选择处理人
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowSelectUserFromWrite(string typeId, int flowId, string style, int curNodeId, int nextNodeId)
        {
            try
            {
                ViewBag.TypeID = typeId;
                ViewBag.FlowID = flowId;
                ViewBag.Style = style;
                ViewBag.CurNode = curNodeId;
                ViewBag.NextNode = nextNodeId;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 指定节点处理人
        /// </summary>
        /// <param name="typeId">唯一标示</param>
        /// <param name="flowId">工作流ID</param>
        /// <param name="nextNodeId">下一节点</param>
        /// <param name="executors">处理人</param>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult WorkFlowHandedUsersToNext(string typeId, int flowId, string style, int curNodeId, int nextNodeId, string executors)
        {
            try
            {
                // Empty items are dropped, so "a,,b," yields [a,b]. A null executors string
                // throws.
                string[] strs = executors.Split(',');
                List<string> l = strs.Where(p => p != "").ToList();
                new WorkFlowManager().HandUsersAndGotoNext(flowId, typeId, curNodeId, nextNodeId, l, style);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 工作流审批
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowAppSign(int AuditAction, int nodeId, string typeId)
        {
            try
            {
                // Tells the approval view whether the current user is the last executor still
                // pending on this node.
                ViewBag.IsLastExecutor = new WorkFlowManageDAL().IsLastExecutorOfNode(nodeId, typeId);
                ViewBag.Action = AuditAction;
                ViewBag.NodeID = nodeId;
                ViewBag.TypeID = typeId;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 判断能否审批
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult WorkFlowCanprocess(int nodeId, string typeId)
        {
            try
            {
                int CanAudit = 0;
                // The raw CanAudit integer from CheckSign is returned to the client as is.
                new WorkFlowManageDAL().CheckSign(nodeId, typeId, out CanAudit);
                return CrmJson(CanAudit);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 节点处理
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult WorkFlowProcessNode(int FlowID, string TypeID, int SignId, int AuditAction, int NodeID, string Remark, int DisMissNodeId, int IsWap, int? IsHand, string NextEmployees, int NextNodeId, string Style, string nextOutTime = "", WorkFlowTimeoutType nextOutType = WorkFlowTimeoutType.NoTimeout)
        {
            try
            {
                WorkFlowManager mgr = new WorkFlowManager();
                // When users are hand-picked and AuditAction is 1, the node is processed first and
                // the users are then added to NextNodeId.
                if (IsHand != null && IsHand.Value == 1 && AuditAction == 1)
                {
                    mgr.WorkFlowProcessNode(FlowID, TypeID, SignId, AuditAction, NodeID, Remark, DisMissNodeId, IsWap, nextOutTime, nextOutType);
                    string[] strs = NextEmployees.Split(',');
                    List<string> l = strs.Where(p => p != "").ToList();
                    mgr.AddProcessUser(FlowID, TypeID, NextNodeId, l, Style);
                }
                else
                {
                    // For any other action with hand-picked users the order is reversed: users are
                    // added to the next node before the current node is processed. Without
                    // hand-picking, only the node is processed and NextEmployees is never read.
                    if (IsHand != null && IsHand.Value == 1)
                    {
                        string[] strs = NextEmployees.Split(',');
                        List<string> l = strs.Where(p => p != "").ToList();
                        mgr.AddProcessUser(FlowID, TypeID, NextNodeId, l, Style);
                    }
                    mgr.WorkFlowProcessNode(FlowID, TypeID, SignId, AuditAction, NodeID, Remark, DisMissNodeId, IsWap, nextOutTime, nextOutType);
                }
                // Success returns true together with the instance TypeID.
                return CrmJson(new ResultPair(true, TypeID));

            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 获取下一个节点
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult GetNextNode(int nodeId, string typeId, int opinion)
        {
            try
            {
                // opinion is passed with the node and instance to determine which node follows;
                // the client receives that node's details.
                WorkFlowNodeDetailInfo l = new WorkFlowManager().GetNextNode(nodeId, typeId, opinion);
                return CrmJson(l);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 删除申请单
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult RemoveInstance(int flowId, string typeId)
        {
            try
            {
                // Deletes the application instance identified by typeId within workflow flowId,
                // and answers true on success.
                new WorkFlowManager().RemoveInstanceByTypeId(flowId, typeId);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 我的审批列表
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowAppMySign()
        {
            try
            {
                // The three list pages set the same two values: the module check and the workflow
                // list from GetWorkFlow.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.GZL_Moudle, CurrentUserInfo.TypeID);
                ViewBag.FlowList = new WorkFlowManager().GetWorkFlow();
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 我的所有的申请
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowAppMyWrite()
        {
            try
            {
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.GZL_Moudle, CurrentUserInfo.TypeID);
                ViewBag.FlowList = new WorkFlowManager().GetWorkFlow();
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 所有工作流申请
        /// </summary>
        [HttpGet]
        public ActionResult WorkFlowMyAll()
        {
            try
            {
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.GZL_Moudle, CurrentUserInfo.TypeID);
                ViewBag.FlowList = new WorkFlowManager().GetWorkFlow();
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 我提交的工作流申请
        /// </summary>
        /// <param name="filter">过滤条件</param>
        [CrmHandleError]
        [HttpGet]
        public ActionResult WorkFlowWriteOrSignlist(FlowFilter filter)
        {
            try
            {
                // The employee is always taken from the session, replacing anything the client
                // sent, and the free-text filters are URL-decoded.
                filter.employeeTypeID = CurrentUserInfo.TypeID;
                filter.Keywords = Server.UrlDecode(filter.Keywords);
                filter.Creator = Server.UrlDecode(filter.Creator);
                filter.Interunit = Server.UrlDecode(filter.Interunit);
                // Uses GetSignOrWriteList, while WorkFlowMyAllList passes the same prepared filter
                // to GetWorkFlowList.
                ListAndTotalCount<WorkFlowInstanceInfo> l = new WorkFlowManager().GetSignOrWriteList(filter);
                return CrmJson(l);
            }
            catch (Exception e)
            {

                return CrmJson(e);
            }
        }
        /// <summary>
        ///  我的所有的工作流申请
        /// </summary>
        /// <param name="filter">过滤条件</param>
        [HttpGet]
        [CrmHandleError]
        public ActionResult WorkFlowMyAllList(FlowFilter filter)
        {
            try
            {
                // Same filter preparation as WorkFlowWriteOrSignlist: the session user is forced
                // in and the text filters are decoded.
                filter.employeeTypeID = CurrentUserInfo.TypeID;
                filter.Keywords = Server.UrlDecode(filter.Keywords);
                filter.Creator = Server.UrlDecode(filter.Creator);
                filter.Interunit = Server.UrlDecode(filter.Interunit);
                ListAndTotalCount<WorkFlowInstanceInfo> l = new WorkFlowManager().GetWorkFlowList(filter);
                return CrmJson(l);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 删除工作流
        /// </summary>
        /// <param name="flowIds">工作流ids</param>
        [HttpPost]
        [CrmHandleError]
        public ActionResult RemoveWorkFlow(string flowIds)
        {
            try
            {
                // Workflows are removed one at a time as their ids convert. Unlike RemoveGate, a
                // bad id part-way through leaves the earlier ones already removed, and a null
                // flowIds throws.
                List<string> l = flowIds.Split(',').ToList();
                WorkFlowManager mgr = new WorkFlowManager();
                foreach (string item in l)
                {
                    mgr.RemoveWorkFlowById(Convert.ToInt32(item));
                }
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        #endregion


    }
}
