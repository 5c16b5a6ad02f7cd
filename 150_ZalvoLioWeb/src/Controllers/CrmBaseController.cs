/*
 * Base controller for the CRM web controllers: it checks the login session before any action runs
 * and gives derived controllers shared helpers. Initialize loads a list of path prefixes that need
 * no session from app settings once and caches it for all instances. It then sends unauthenticated
 * requests to the login page, or returns a JSON error for AJAX calls. The helpers build JSON and
 * XML results, raise the first model-state error as a BusinessException, fill paging defaults and
 * save or delete attachments through AnnexManager. A flat DataTable of rows that point at their
 * parent becomes tree text: top rows are picked first, then each row's children are found and
 * written recursively, steered by a DataTableToJsonTreeOption.
 */
using ZalvoLio.Common.Web;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Collections.Generic;

namespace ZalvoLio.Web.Controllers
{

    /// <summary>
    /// Derived controllers inherit the session check in Initialize and the helpers below; the
    /// helpers are marked NonAction so routing never exposes them as endpoints.
    /// </summary>
    public class CrmBaseController : Controller
    {


        /// <summary>
        /// Reads UserHelper.CurrentUser on every access rather than caching it in the controller.
        /// </summary>
        protected ZalvoLio.Model.LoginUserInfo CurrentUserInfo
        {
            get
            {
                return ZalvoLio.Web.UserHelper.CurrentUser;
            }
        }

        /// <summary>
        /// Fixed to AppType.CRM for every controller that derives from this class.
        /// </summary>
        protected ZalvoLio.Model.AppType AppName
        {
            get
            {
                return ZalvoLio.Model.AppType.CRM;
            }
        }


        /// <summary>
        /// 重定向到错误提示页
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        [NonAction]
        public ActionResult RedirectToErrorPage(string errorMsg)
        {
            // Renders the "Error" view in the current response instead of issuing an HTTP
            // redirect; the cast of null picks the overload taking a master name, so errorMsg
            // becomes the view model.
            return View("Error", (string)null, errorMsg);
        }

        /// <summary>
        /// 返回自定义Json格式的数据
        /// </summary>
        /// <param name="o">要转换的数据</param>
        /// <returns></returns>
        [NonAction]
        public CrmJsonResult CrmJson(object o)
        {
            return new CrmJsonResult(o);
        }


        /// <summary>
        ///  返回自定义Json格式的数据
        /// </summary>
        /// <param name="o"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        [NonAction]
        public CrmJsonResult CrmJson(object o, string contentType)
        {
            // Same as the one-argument form, but overrides the response content type.
            return new CrmJsonResult(o) { ContentType = contentType };
        }

        /// <summary>
        /// 返回自定义Json格式的数据
        /// </summary>
        /// <param name="o"></param>
        /// <param name="contentType"></param>
        /// <param name="contentEncoding"></param>
        /// <returns></returns>
        [NonAction]
        public CrmJsonResult CrmJson(object o, string contentType, System.Text.Encoding contentEncoding)
        {
            // Sets both encoding and content type on the result object before it is executed.
            return new CrmJsonResult(o) { ContentEncoding = contentEncoding, ContentType = contentType };
        }

        /// <summary>
        /// 把对象序列化为 XML 数据并写入响应流。 
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        [NonAction]
        public XmlResult Xml(object o)
        {
            // XML counterparts of CrmJson; the serialization is done by XmlResult when MVC
            // executes the result.
            return new XmlResult(o);
        }

        /// <summary>
        ///  把对象序列化为 XML 数据并写入响应流。 
        /// </summary>
        /// <param name="o"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        [NonAction]
        public XmlResult Xml(object o, string contentType)
        {
            return new XmlResult(o) { ContentType = contentType };
        }

        /// <summary>
        ///  把对象序列化为 XML 数据并写入响应流。 
        /// </summary>
        /// <param name="o"></param>
        /// <param name="contentType"></param>
        /// <param name="contentEncoding"></param>
        /// <returns></returns>
        [NonAction]
        public XmlResult Xml(object o, string contentType, System.Text.Encoding contentEncoding)
        {
            return new XmlResult(o) { ContentEncoding = contentEncoding, ContentType = contentType };
        }

        /// <summary>
        /// 抛出模型校验错误
        /// </summary>
        /// <param name="ms"></param>
        [NonAction]
        public void ThrowModelError(ModelStateDictionary ms)
        {
            // Stops at the first entry that has errors and raises only its first message, so a
            // form with several invalid fields reports one error; if no entry has errors the
            // method returns normally.
            foreach (var item in ms.Values)
            {
                if (item.Errors.Count > 0)
                {
                    throw new BusinessException(item.Errors[0].ErrorMessage);
                }
            }
        }

        /// <summary>
        /// Only null values are replaced, so a caller passing pageIndex 0 keeps 0; with both null
        /// the caller ends up with page 1 and 30 rows per page.
        /// </summary>
        protected void SetDefaultPageIndex_Size(ref int? pageIndex, ref int? pageSize)
        {
            if (!pageIndex.HasValue)
            {
                pageIndex = 1;
            }
            if (!pageSize.HasValue)
            {
                pageSize = 30;
            }
        }

        /// <summary>
        /// Lock guarding the one-time load of pv_pagearray in Initialize.
        /// </summary>
        private static object pv_lock = new object();
        /// <summary>
        /// Lowercased path prefixes from the NotValidateSessionPages setting; static, so it is
        /// loaded once per app domain and shared by every controller instance.
        /// </summary>
        private static string[] pv_pagearray = null;

        /// <summary>
        /// 取得指定上级值的子数据行
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="pkey"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        private DataRow[] GetChildRowsForJsonTree(DataTable dt, string pkey, string val)
        {
            // Builds a DataTable filter expression such as ParentID='00001'; doubling single
            // quotes keeps a value like O'Neil inside the string literal.
            return dt.Select(pkey + "='" + val.Replace("'", "''") + "'");
        }
        /// <summary>
        /// 把数据table转换成jsontree数据
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="dt"></param>
        /// <param name="option"></param>
        /// <param name="level"></param>
        /// <param name="buf"></param>
        private void ConvertDataTableToJsonTreeData(DataRow[] rows, DataTable dt, DataTableToJsonTreeOption option, int level, ref System.Text.StringBuilder buf)
        {
            //text字段不为空且包含该列时，取值，否则为空字符串
            bool textnotNull = (!string.IsNullOrWhiteSpace(option.TextFieldName) && dt.Columns.Contains(option.TextFieldName));
            //value为空且包含该列时，取值，否则为空字符串
            bool valuenotNull = (!string.IsNullOrWhiteSpace(option.ValueFieldName) && dt.Columns.Contains(option.ValueFieldName));
            //模板字段不为空且包含该列时，取值，否则为空字符串
            bool templetnotNull = (!string.IsNullOrWhiteSpace(option.UsetempletFieldName) && dt.Columns.Contains(option.UsetempletFieldName));
            //iconcls不为空，且表里含有该列时取值，否则为空
            bool iconclsnotNull = (!string.IsNullOrWhiteSpace(option.IconClsFieldName) && dt.Columns.Contains(option.IconClsFieldName));
            //style不为空，且表里含有该列时取值，否则为空
            bool stylenotNull = (!string.IsNullOrWhiteSpace(option.StyleFieldName) && dt.Columns.Contains(option.StyleFieldName));
            //url不为空，且表里含有该列时取值，否则为空
            bool urlnotNull = (!string.IsNullOrWhiteSpace(option.Url) && dt.Columns.Contains(option.Url));
            // When no permission column is configured or present, every node is written with
            // hasRight true.
            bool hasRightHasColumn = (!string.IsNullOrWhiteSpace(option.HasRightFieldName) && dt.Columns.Contains(option.HasRightFieldName));
            // The IsExpand column name is fixed rather than coming from the option object.
            bool hasIsExpandField = dt.Columns.Contains("IsExpand");
            // Counts rows written so far so a comma goes between sibling objects but not after the
            // last one.
            int i = 0;
            foreach (DataRow item in rows)
            {
                // Every field is trimmed and escaped before being placed between quotes; a missing
                // or unconfigured column yields an empty string.
                string text = textnotNull ? item[option.TextFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string value = valuenotNull ? item[option.ValueFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string usetemplet = templetnotNull ? item[option.UsetempletFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string iconcls = iconclsnotNull ? item[option.IconClsFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string style = stylenotNull ? item[option.StyleFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string url = urlnotNull ? item[option.Url].ToString().Trim().ReplaceJsonEscapeChar() : "";
                // Only the exact text "1" counts as permitted; for example "1" gives "true" while
                // "0", "Y" or an empty cell give "false".
                string hasRight = (hasRightHasColumn == false) ? "true" : (item[option.HasRightFieldName].ToString().Trim().ReplaceJsonEscapeChar() == "1").ToString().ToLower();
                string disabled = "false";
                // Disabled rules are tried in order and only the first applicable one is used:
                // template mismatch, then the allow-list, then the block-list; with none of them
                // set every node is enabled.
                if (option.DisabledTemplateIDifferentNode)
                {
                    disabled = (option.DisabledTemplateIDifferentNode && usetemplet != option.CurrentTemplateId.ToString()).ToString().ToLower();
                }
                else if (option.DisabledExcludingNodes != null && option.DisabledExcludingNodes.Count > 0)
                {
                    // Allow-list: with DisabledExcludingNodes = ["5"], the node with value "5"
                    // gets disabled false and a node with value "6" gets true.
                    disabled = (!option.DisabledExcludingNodes.Contains(value)).ToString().ToLower();
                }
                else if (option.DisabledNodes != null && option.DisabledNodes.Count > 0)
                {
                    // Block-list: only the listed values are disabled.
                    disabled = option.DisabledNodes.Contains(value).ToString().ToLower();
                }

                buf.Append("{");
                // The object text is assembled by hand with string formatting rather than a JSON
                // serializer, which is why the values were escaped above.
                buf.AppendFormat("\"text\":\"{0}\",\"value\":\"{1}\",template:\"{2}\",url:\"{3}\",disabled:{4},hasRight:{5}", text, value, usetemplet, url, disabled, hasRight);
                // Expansion is chosen by precedence: the IsExpand column wins, then a non-null
                // ExpandNodes list, then the per-level flags; an empty ExpandNodes list still
                // takes precedence and leaves every node collapsed.
                if (hasIsExpandField) //如果有IsExpand，则根据其值判断是否展开节点
                {
                    buf.AppendFormat(",\"isexpand\":{0}", (item["IsExpand"].ToString() == "1").ToString().ToLower());
                }
                else if (option.ExpandNodes != null)
                {
                    // Membership is checked against the node's value, so ExpandNodes must hold
                    // values from the ValueFieldName column.
                    buf.AppendFormat(",\"isexpand\":{0}", option.ExpandNodes.Contains(value).ToString().ToLower());
                }
                else if (
                    (level == 1 && option.IsExpendFirstLevel) ||
                    (level == 2 && option.IsExpendSecondLevel) ||
                    (level == 3 && option.IsExpendThirdLevel) ||
                    (level == 4 && option.IsExpendFourthLevel) ||
                    (level == 5 && option.IsExpendFifthLevel)
                )
                {
                    // Level flags exist only for levels 1 to 5; nodes at level 6 or deeper get no
                    // isexpand key from this branch.
                    buf.Append(",\"isexpand\":true");
                }
                // Marks the node checked when its value appears in NeedInitSelectItem; the break
                // keeps the key from being written twice for duplicate ids.
                if (option.NeedInitSelectItem != null)
                {
                    foreach (string id in option.NeedInitSelectItem)
                    {
                        if (id == value)
                        {
                            buf.Append(",\"ischecked\":true");
                            break;
                        }
                    }
                }
                // Children are the rows whose parent column equals this node's value; the row
                // itself is excluded so a row that names itself as parent does not recurse into
                // itself.
                DataRow[] dr = GetChildRowsForJsonTree(dt, option.ParentFieldName, value).Where(r => r != item).ToArray();
                if (dr.Length > 0)
                {
                    buf.Append(",\"children\":[");
                    // Recursion passes the same table and option with level increased by one, so
                    // level 1 is the top rows, 2 their children and so on.
                    ConvertDataTableToJsonTreeData(dr, dt, option, level + 1, ref buf);
                    buf.Append("]");
                }
                else
                {
                    // Rows without children are written as leaves instead of getting an empty
                    // children array.
                    buf.Append(",\"isLeaf\":true");
                }
                if (!string.IsNullOrEmpty(style))
                {
                    buf.Append(",\"style\":\"" + style + "\"");
                }

                if (!string.IsNullOrEmpty(iconcls))
                {
                    buf.Append(",\"iconCls\":\"" + iconcls + "\"");
                }
                if (!string.IsNullOrEmpty(url))
                {
                    buf.Append(",\"url\":\"" + url + "\"");
                }

                buf.Append("}");

                // Example: three sibling rows produce {..},{..},{..} with commas after the first
                // two only.
                if (i < rows.Length - 1)
                {
                    buf.Append(",");
                }
                i++;

            }
        }


        /// <summary>
        /// 将datable中的数据按父级关联形成jsontree的数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        protected string ConvertDataTableToJsonTreeData(DataTable dt, DataTableToJsonTreeOption option)
        {
            // Public entry of the tree conversion: wraps the recursive output in square brackets,
            // so a null or empty table returns "[]".
            System.Text.StringBuilder buf = new System.Text.StringBuilder(1024);
            buf.Append("[");
            if (dt != null && dt.Rows.Count > 0)
            {
                // Top rows are the rows whose value column equals RootNodeParentValue; with the
                // default option this is the row whose TypeID is "00001", and its children follow
                // through ParentID.
                DataRow[] topRows = dt.Select(option.ValueFieldName + "='" + (option.RootNodeParentValue ?? "").Replace("'", "''") + "'");
                if (topRows.Length == 0)
                {
                    // Fallback when no row has that value: every row whose parent value matches no
                    // row's value becomes a top row, so a table with parents 0, 1, 1 and values 1,
                    // 2, 3 yields the row with value 1 as root.
                    topRows = dt.Rows.Cast<DataRow>().Where(row => 
                        dt.Select(option.ValueFieldName + "='" + Convert.ToString(row[option.ParentFieldName]).Replace("'", "''") + "'").Length == 0
                    ).ToArray();
                }
                // Top rows start at level 1, which is the level IsExpendFirstLevel refers to.
                ConvertDataTableToJsonTreeData(topRows, dt, option, 1, ref buf);
            }
            buf.Append("]");
            return buf.ToString();
        }


        /// <summary>
        /// 数据集转换成树形结构的可选项
        /// </summary>
        protected class DataTableToJsonTreeOption
        {
            /// <summary>
            /// Defaults: only the first level expands, nothing is preselected or disabled, and
            /// ExpandNodes is left null so the per-level flags apply.
            /// </summary>
            public DataTableToJsonTreeOption()
            {
                IsExpendFirstLevel = true;
                IsExpendSecondLevel = false;
                IsExpendThirdLevel = false;
                IsExpendFourthLevel = false;
                IsExpendFifthLevel = false;
                CurrentTemplateId = 0;
                DisabledTemplateIDifferentNode = false;
                NeedInitSelectItem = new List<string>();
                DisabledExcludingNodes = new List<string>();
                DisabledNodes = new List<string>();
                // Null here matters: a non-null ExpandNodes overrides the per-level expand flags
                // during conversion.
                ExpandNodes = null;
            }
            /// <summary>
            /// 上级字段Name
            /// </summary>
            public string ParentFieldName { get; set; }
            /// <summary>
            /// 根节点的上级节点值
            /// </summary>
            public string RootNodeParentValue { get; set; }
            /// <summary>
            /// 样式字段
            /// </summary>
            public string StyleFieldName { get; set; }
            /// <summary>
            /// iconCLs字段
            /// </summary>
            public string IconClsFieldName { get; set; }
            /// <summary>
            /// 文本显示字段
            /// </summary>
            public string TextFieldName { get; set; }
            /// <summary>
            /// 值显示
            /// </summary>
            public string ValueFieldName { get; set; }
            /// <summary>
            /// 使用的模板中的机构id
            /// </summary>
            public string UsetempletFieldName { get; set; }
            /// <summary>
            /// 是否默认展开第一级
            /// </summary>
            public bool IsExpendFirstLevel { get; set; }
            /// <summary>
            /// 是否默认展开第二级
            /// </summary>
            public bool IsExpendSecondLevel { get; set; }
            /// <summary>
            /// 是否默认展开第三级
            /// </summary>
            public bool IsExpendThirdLevel { get; set; }
            /// <summary>
            /// 是否默认展开第四级
            /// </summary>
            public bool IsExpendFourthLevel { get; set; }
            /// <summary>
            /// 是否默认展开第五级
            /// </summary>
            public bool IsExpendFifthLevel { get; set; }
            /// <summary>
            /// 当前存在的数据id
            /// </summary>
            public IList<string> NeedInitSelectItem { get; set; }
            /// <summary>
            /// 节点中不可点击的节点，只需要指定允许点击的节点id，其余的节点都不可点击
            /// </summary>
            public IList<string> DisabledExcludingNodes { get; set; }
            /// <summary>
            /// 不可点击的节点
            /// </summary>
            public IList<string> DisabledNodes { get; set; }
            /// <summary>
            /// 链接字段
            /// </summary>
            public string Url { get; set; }
            /// <summary>
            /// 当前的模板使用的机构id
            /// </summary>
            public int CurrentTemplateId { get; set; }
            /// <summary>
            /// 是否不可以使用当前模板使用的机构使用他机构作为默认机构
            /// </summary>
            public bool DisabledTemplateIDifferentNode { get; set; }
            /// <summary>
            /// 是否有权限字段
            /// </summary>
            public string HasRightFieldName { get; set; }
            /// <summary>
            /// 默认要展开的节点列表
            /// </summary>
            public List<string> ExpandNodes { get; set; }

            /// <summary>
            /// Preset for tables with TypeID, ParentID and Name columns whose root row has TypeID
            /// "00001".
            /// </summary>
            public static DataTableToJsonTreeOption GetDefaultOption()
            {
                return new DataTableToJsonTreeOption()
                    {
                        RootNodeParentValue = "00001",
                        ParentFieldName = "ParentID",
                        ValueFieldName = "TypeID",
                        TextFieldName = "Name",
                        IsExpendFirstLevel = true,
                        IsExpendSecondLevel = false,
                        IsExpendThirdLevel = false,
                        IsExpendFourthLevel = false,
                        IsExpendFifthLevel = false,
                    };
            }
        }

        /// <summary>
        /// 保存附件
        /// </summary>
        /// <param name="jsonAnnex"></param>
        /// <param name="coTypeID"></param>
        /// <param name="coType"></param>
        [NonAction]
        public void UploadAnnex(string jsonAnnex, string coTypeID, CrmBizObjectType coType)
        {
            // An empty JSON array means there is nothing to save; blank text or a blank coTypeID
            // also leaves the method without saving.
            if (jsonAnnex == "[]")
            {
                return;
            }
            if (!string.IsNullOrWhiteSpace(jsonAnnex) && !string.IsNullOrWhiteSpace(coTypeID))
            {
                // The deserialized list may be null, and an empty list saves nothing.
                var annexItems = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonAnnex, typeof(List<AnnexInfo>)) as List<AnnexInfo>;
                if (annexItems != null && annexItems.Count > 0)
                {
                    // The current user is read once and reused for every attachment in the list.
                    LoginUserInfo currentUser = CurrentUserInfo;
                    annexItems.ForEach(item =>
                    {
                        item.CoObject = coType;
                        item.CoObjectTypeID = coTypeID;
                        item.CreatorTypeID = currentUser.TypeID;
                        item.CreatorName = currentUser.Name;
                    });
                    // All attachments are handed to AnnexManager in one Add call after each has
                    // been tagged with the business object type, its ID and the creator.
                    new AnnexManager().Add(annexItems);
                }
            }
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="deleteAnnexs"></param>
        /// <param name="biztype"></param>
        [NonAction]
        public void DeleteAnnex(string deleteAnnexs, CrmBizObjectType? biztype)
        {
            // Treats an empty JSON array like no input; otherwise the text is expected to be
            // comma-separated integer IDs.
            if (deleteAnnexs == "[]")
            {
                return;
            }
            if (!string.IsNullOrWhiteSpace(deleteAnnexs))
            {
                List<int> iDAnnexs = new List<int>();
                // Empty entries are dropped, so "3,,7" gives the IDs 3 and 7.
                string[] deleteAnnex = deleteAnnexs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in deleteAnnex)
                {
                    // A non-numeric entry makes Convert.ToInt32 throw before Remove is called, so
                    // no attachment from that call is removed.
                    iDAnnexs.Add(Convert.ToInt32(item));
                }
                // The optional business type is passed through unchanged together with the
                // collected IDs.
                new AnnexManager().Remove(iDAnnexs, biztype);
            }
        }


        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // Base initialization runs first so the request context is set up before the session
            // check below.
            base.Initialize(requestContext);
            try
            {
                System.Web.Routing.RouteValueDictionary routeValuesOthers = requestContext.RouteData.Values;
                System.Web.HttpResponseBase response = requestContext.HttpContext.Response;
                // A request for the main frame's index action is always sent to the login page,
                // regardless of session state.
                if (routeValuesOthers["controller"].ToString().ToLower() == "crmmainframe" && routeValuesOthers["action"].ToString().ToLower() == "index")
                {
                    // Response.Redirect with one argument ends the response by raising
                    // ThreadAbortException, which is caught and ignored below.
                    response.Redirect(ResourceRef.Url("~/login"));
                }
                else
                {
                    // Double-checked locking: the outer test skips the lock once the array is
                    // loaded, and the inner test stops a second thread from loading it again after
                    // waiting on the lock.
                    if (pv_pagearray == null)
                    {
                        lock (pv_lock)//当模块没有数据并且lock常量的情况下才执行赋值操作。
                        {
                            if (pv_pagearray == null)//更精细的代码管理 没数据并且lock获取不可见的话才进行赋值操作。
                            {
                                // The setting is lowercased before splitting so prefix matching
                                // against the lowercased path ignores case.
                                String[] strarray = ConfigurationManager.AppSettings["NotValidateSessionPages"].ToLower().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                System.Threading.Interlocked.Exchange(ref pv_pagearray, strarray);
                            }
                        }
                    }
                    System.Web.HttpRequestBase httpRequest = requestContext.HttpContext.Request;
                    //session丢失之后 如果是非下面的页面 则弹出session失效
                    bool isSessionFreePage = false;
                    // The path is app-relative, so "~/Account/Login" becomes "/account/login"
                    // after the tilde is removed; a configured entry "/account" would then mark it
                    // session-free.
                    string path = httpRequest.AppRelativeCurrentExecutionFilePath.Substring(1).ToLower();
                    // Any prefix match makes the page session-free; unauthenticated requests to
                    // other pages are handled in the branch below.
                    foreach (string item in pv_pagearray)
                    {
                        if (path.StartsWith(item))
                        {
                            isSessionFreePage = true;
                            break;
                        }
                    }
                    //需要改变跳转的路径  否则子页面跳转到首页面为嵌入模式
                    if (!isSessionFreePage && !ZalvoLio.Web.UserHelper.IsAuthenticated)
                    {
                        // AJAX requests get a JSON error body instead of a login page, since a
                        // redirect would only load that page into the caller's script.
                        if (httpRequest.Headers["X-Requested-With"] == "XMLHttpRequest")
                        {
                            // Clears any output already buffered so the JSON below is the only
                            // body.
                            response.ClearContent();
                            if (routeValuesOthers["controller"].ToString().ToLower() == "mobile")
                            {
                                // For the mobile controller the redirect ends the response here,
                                // so the JSON error below is written only for other controllers.
                                response.Redirect(ResourceRef.Url("~/m/login"));
                            }
                            // The error carries the localized not-logged-in message as a business
                            // error with error code 0 and a null value.
                            AjaxRequestResult re = new AjaxRequestResult();//jqeuery的ajax返回
                            re.error = new AjaxRequestErrorInfo()
                            {
                                errorCode = 0,
                                message = UILang.Base.CURRENTUSER_NOTLOGIN,
                                errorType = ZalvoLio.Common.Exception.CustomExceptionType.Business
                            };//加载
                            re.value = null;
                            response.Write(re.ToJsonString());
                            // Ends the response so the action never runs; the resulting
                            // ThreadAbortException is swallowed below.
                            response.End();
                        }
                        else if (routeValuesOthers["controller"].ToString().ToLower() == "mobile")
                        {
                            response.Redirect(ResourceRef.Url("~/m/login"));
                        }
                        else
                        {
                            // A URL containing "popwnd" anywhere keeps that marker as the login
                            // page's query string.
                            if (httpRequest.Url.ToString().IndexOf("popwnd") != -1)
                            {
                                response.Redirect(ResourceRef.Url("~/login") + "?popwnd");
                            }
                            else
                            {
                                response.Redirect(ResourceRef.Url("~/login"));
                            }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch
            {
                // Other exceptions are swallowed when the user is logged in, so the action still
                // runs, and rethrown for an unauthenticated request.
                if (!ZalvoLio.Web.UserHelper.IsAuthenticated)
                {
                    throw;
                }
            }
        }
    }
}
