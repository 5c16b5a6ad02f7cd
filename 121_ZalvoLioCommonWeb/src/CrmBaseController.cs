/*
 * Base MVC controller with shared helpers for derived controllers: it wraps objects in
 * CrmJsonResult or XmlResult, renders error views, turns the first model-state error into a
 * BusinessException, and exposes the current user from WebCurrentUserInfo. Its largest part builds
 * tree text from a DataTable whose rows point to a parent through a column named in
 * DataTableToJsonTreeOption. The protected ConvertDataTableToJsonTreeData picks the root rows. One
 * of two recursive writers then appends each node and its children into a single shared
 * StringBuilder, using GetChildRowsForJsonTree to find each node's children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Model;
using System.Web.UI;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Common.Util;
using System.Text;
using System.Data;
using System.Web.Mvc;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Common.Web
{
    /// <summary>
    /// Crm控制器基类
    /// </summary>
    [System.Web.Mvc.SessionState(System.Web.SessionState.SessionStateBehavior.ReadOnly)]
    public class CrmBaseController : System.Web.Mvc.Controller
    {
        /// <summary>
        /// 是否使用播放器,控制器初始化的时候会设置useAudioPlayer为false
        /// </summary>
        protected bool UseAudioPlayer
        {
            get
            {
                // ViewBag is dynamic, so an unset key reads as null and is reported as false
                // instead of failing the bool cast.
                if (ViewBag.useAudioPlayer == null)
                {
                    return false;
                }

                return (bool)ViewBag.useAudioPlayer;
            }
            set
            {
                ViewBag.useAudioPlayer = value;
            }
        }

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // Set before base initialization so every action and view starts with an explicit
            // false, which a derived action can switch on.
            this.UseAudioPlayer = false;
            base.Initialize(requestContext);
        }

        protected LoginUserInfo CurrentUserInfo
        {
            get
            {
                // Each read runs the full cookie and session lookup in WebCurrentUserInfo, so a
                // caller needing it several times may keep it in a local; the result is null when
                // nobody is logged in.
                return WebCurrentUserInfo.CurrentUserInfo;
            }
        }

        #region 向视图中返回数据以Json或者Xml形式返回数据的。

        /// <summary>
        /// 转到错误页面
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        [System.Web.Mvc.NonAction]
        public ActionResult RedirectToErrorPage(string errorMsg, AppType sourceType = AppType.None)
        {
            // Renders a view instead of redirecting: the second argument is a master-page name
            // (none here) and errorMsg becomes the view's model. AppType.WeiXin picks
            // ErrorForWeiXin, and every other value uses Error.
            if (sourceType == AppType.WeiXin)
            {
                return View("ErrorForWeiXin", null, errorMsg);
            }
            return View("Error", null, errorMsg);
        }

        /// <summary>
        /// 返回json格式数据
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        [System.Web.Mvc.NonAction]
        public CrmJsonResult CrmJson(object o)
        {
            // Because o is typed object, this binds to the object constructor even for a string.
            // CrmJson("text") therefore sends "text" as value, while new CrmJsonResult("text")
            // would send an error with code -1. Exceptions passed here still become error
            // payloads.
            CrmJsonResult result = new CrmJsonResult(o);
            return result;
        }

        /// <summary>
        /// 返回json格式数据
        /// </summary>
        /// <param name="o"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        [System.Web.Mvc.NonAction]
        public CrmJsonResult CrmJson(object o, string contentType)
        {
            CrmJsonResult result = new CrmJsonResult(o);
            // ContentType and ContentEncoding are JsonResult properties that the base
            // ExecuteResult applies to the response after CrmJsonResult writes the body.
            result.ContentType = contentType;
            return result;
        }

        /// <summary>
        /// 返回json格式数据
        /// </summary>
        /// <param name="o"></param>
        /// <param name="contentType"></param>
        /// <param name="contentEncoding"></param>
        /// <returns></returns>
        [System.Web.Mvc.NonAction]
        public CrmJsonResult CrmJson(object o, string contentType, System.Text.Encoding contentEncoding)
        {
            CrmJsonResult result = new CrmJsonResult(o);
            result.ContentEncoding = contentEncoding;
            result.ContentType = contentType;
            return result;
        }

        /// <summary>
        /// 返回Xml格式数据
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        [System.Web.Mvc.NonAction]
        public XmlResult Xml(object o)
        {
            // XmlResult already defaults to UTF-8 and text/xml; the other overloads only replace
            // those defaults.
            XmlResult result = new XmlResult(o);
            return result;
        }

        /// <summary>
        /// 返回Xml格式数据
        /// </summary>
        /// <param name="o"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        [System.Web.Mvc.NonAction]
        public XmlResult Xml(object o, string contentType)
        {
            XmlResult result = new XmlResult(o);
            result.ContentType = contentType;
            return result;
        }

        /// <summary>
        /// 返回Xml格式数据
        /// </summary>
        /// <param name="o"></param>
        /// <param name="contentType"></param>
        /// <param name="contentEncoding"></param>
        /// <returns></returns>
        [System.Web.Mvc.NonAction]
        public XmlResult Xml(object o, string contentType, System.Text.Encoding contentEncoding)
        {
            XmlResult result = new XmlResult(o);
            result.ContentEncoding = contentEncoding;
            result.ContentType = contentType;
            return result;
        }

        /// <summary>
        /// 对ViewData中的错误抛出异常。
        /// </summary>
        /// <param name="ms"></param>
        [System.Web.Mvc.NonAction]
        public void ThrowModelError(ModelStateDictionary ms)
        {
            // Stops at the first field that has errors and throws only that field's first message,
            // so later errors go unreported. With no errors the method returns normally, so
            // callers can invoke it unconditionally before using the model.
            foreach (ModelState fieldState in ms.Values)
            {
                if (fieldState.Errors.Count > 0)
                {
                    throw new ZalvoLio.Common.Exception.BusinessException(fieldState.Errors[0].ErrorMessage);
                }
            }
        }

        #endregion

        #region 关于树的相关方法

        private DataRow[] GetChildRowsForJsonTree(DataTable dt, string pkey, string val)
        {
            // Builds a DataTable.Select filter such as ParentID='O''Brien' for val O'Brien. Single
            // quotes are doubled so they stay inside the string literal, and null becomes an empty
            // string. pkey is inserted as is, so it must be a valid column name.
            DataRow[] rows = dt.Select(pkey + "='" + (val ?? "").Replace("'", "''") + "'");
            return rows;
        }

        private void ConvertDataTableToJsonTreeData(DataRow[] rows, DataTable dt, DataTableToJsonTreeOption option,
            int level, ref StringBuilder buf)
        {

            // Each optional field is used only when its option names a column the table actually
            // has; these checks run once per sibling list, not per row. A missing text, value,
            // template, icon, style or url column yields an empty string, a missing right column
            // yields hasRight true, and a missing IsAudit yields false.
            bool bText = (!String.IsNullOrWhiteSpace(option.TextFieldName)) && dt.Columns.Contains(option.TextFieldName);
            bool bValue = (!String.IsNullOrWhiteSpace(option.ValueFieldName)) && dt.Columns.Contains(option.ValueFieldName);
            bool bTemplate = (!String.IsNullOrWhiteSpace(option.UsetempletFieldName)) && dt.Columns.Contains(option.UsetempletFieldName);
            bool bIconCls = (!String.IsNullOrWhiteSpace(option.IconClsFieldName)) && dt.Columns.Contains(option.IconClsFieldName);
            bool bStyle = (!String.IsNullOrWhiteSpace(option.StyleFieldName)) && dt.Columns.Contains(option.StyleFieldName);
            // option.Url holds a column name, not a URL; the row's value in that column becomes
            // the node's url.
            bool bUrl = (!String.IsNullOrWhiteSpace(option.Url)) && dt.Columns.Contains(option.Url);
            bool bHasRight = (!String.IsNullOrWhiteSpace(option.HasRightFieldName)) && dt.Columns.Contains(option.HasRightFieldName);
            bool bSonNumber = dt.Columns.Contains("SonNumber");
            bool bIsExpand = dt.Columns.Contains("IsExpand");
            bool bIsAudit = dt.Columns.Contains("IsAudit");
            bool bValueOther = dt.Columns.Contains("Value");
            bool bDescription = option.ShowDescription && dt.Columns.Contains("Description");

            // currentPos counts written siblings so a comma goes between nodes but not after the
            // last one.
            int currentPos = 0;
            bool isexternal = dt.Columns.Contains("IsExternal");
            bool haveid = dt.Columns.Contains("ID");
            bool externalState = false;
            foreach (DataRow dataRow in rows)
            {
                if (isexternal)
                {
                    // A boolean column formats as "True" or "False", so this comparison reads the
                    // flag; any other text gives false. externalState is reset for every row when
                    // the column exists.
                    if (dataRow["IsExternal"].ToString() == "True")
                    {
                        externalState = true;
                    }
                    else
                    {
                        externalState = false;
                    }
                }
                string text = bText ? dataRow[option.TextFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string value = bValue ? dataRow[option.ValueFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string template = bTemplate ? dataRow[option.UsetempletFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string iconCls = bIconCls ? dataRow[option.IconClsFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string style = bStyle ? dataRow[option.StyleFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string url = bUrl ? dataRow[option.Url].ToString().Trim().ReplaceJsonEscapeChar() : "";
                // hasRight is true only when the trimmed column text is exactly "1": "1" gives
                // true, while "0" or empty gives false.
                string haveRight = bHasRight ? (dataRow[option.HasRightFieldName].ToString().Trim().ReplaceJsonEscapeChar() == "1").ToString().ToLower() : "true";
                string requestAudit = bIsAudit ? ((dataRow["IsAudit"] != DBNull.Value && dataRow["IsAudit"].ToString() == "1") ? "true" : "false") : "false";
                string valueOther = bValueOther ? dataRow["Value"].ToString() : "";
                string sonNumber = bSonNumber ? dataRow["SonNumber"].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string disableNode = "false";
                // Only the first applicable rule sets disabled: template mismatch, then the
                // exclusion list, then the disable list. With DisabledExcludingNodes = {"A"}, a
                // node with value "B" gets disabled:true and "A" gets false. The constructor's
                // empty lists fall through to false.
                if (option.DisabledTemplateIDifferentNode)
                {
                    // CurrentTemplateId is compared as text: template "7" with CurrentTemplateId 7
                    // stays enabled, and any other template, including empty, is disabled.
                    disableNode = ((option.DisabledTemplateIDifferentNode) &&
                        (template != option.CurrentTemplateId.ToString()))
                        .ToString().ToLower();
                }
                else if (option.DisabledExcludingNodes != null && option.DisabledExcludingNodes.Count > 0)
                {
                    disableNode = (!option.DisabledExcludingNodes.Contains(value))
                       .ToString().ToLower();
                }
                else if (option.DisabledNodes!=null && option.DisabledNodes.Count>0)
                {
                    disableNode = (option.DisabledNodes.Contains(value))
                        .ToString().ToLower();
                }
                buf.Append("{");
                // text and value are written with quoted keys, while template, url, disabled,
                // hasRight and requestAudit use bare keys. The consumer must therefore accept bare
                // keys; the last three carry the unquoted literals true or false.
                buf.AppendFormat("\"text\":\"{0}\",\"value\":\"{1}\",template:\"{2}\",url:\"{3}\",disabled:{4},hasRight:{5},requestAudit:{6}", text, value, template, url, disableNode, haveRight, requestAudit);
                // ID is written without quotes, so the column must hold a numeric value for the
                // output to parse.
                if (haveid)
                { buf.AppendFormat(",\"ID\":{0}", dataRow["ID"].ToString()); }
                if (isexternal)
                { buf.AppendFormat(",\"isexternal\":{0}", externalState.ToString().ToLower()); }
                // Expansion follows this precedence: an IsExpand column ("1" means expanded), then
                // the ExpandNodes list, then the flags for levels 1 to 5. ExpandNodes is null by
                // default, so the level flags normally decide, and with the default option only
                // roots are expanded. When no rule applies, no isexpand key is written.
                if (bIsExpand)
                {
                    buf.AppendFormat(",\"isexpand\":{0}", (dataRow["IsExpand"].ToString() == "1").ToString().ToLower());
                }
                else if (option.ExpandNodes != null)
                {
                    buf.AppendFormat(",\"isexpand\":{0}", option.ExpandNodes.Contains(value)
                        .ToString().ToLower());
                }
                else if ((level == 1 && option.IsExpendFirstLevel) || (level == 2 && option.IsExpendSecondLevel) ||
                   (level == 3 && option.IsExpendThirdLevel) || (level == 4 && option.IsExpendFourthLevel) || (level == 5 && option.IsExpendFifthLevel))
                {
                    buf.Append(",\"isexpand\":true");
                }

                // Marks the node checked when its value appears in NeedInitSelectItem; the break
                // stops duplicate list entries from adding the key twice.
                if (option.NeedInitSelectItem != null)
                {
                    foreach (string ns in option.NeedInitSelectItem)
                    {
                        if (ns == value)
                        {
                            buf.Append(",\"ischecked\":true");
                            break;
                        }
                    }
                }

                // Without ShowDescription or a Description column, the node still gets
                // title:false.
                if (bDescription)
                {
                    // Newlines become &#13; and quotes &quot;, so the text can sit inside a title
                    // attribute.
                    buf.AppendFormat(",\"title\":true,\"description\":\"{0}\"", dataRow["Description"]
                        .ToString().Replace("\n", "&#13;").Replace("\"", "&quot;"));
                }
                else
                {
                    buf.Append(",\"title\":false");
                }
                //以上为基本属性
                //生成子节点
                DataRow[] childRows = GetChildRowsForJsonTree(dt, option.ParentFieldName, value).Where(r => r != dataRow).ToArray();
                // Children are rows whose parent column equals this node's value string, as
                // trimmed and escaped above. The node itself is filtered out so a row naming
                // itself as parent does not recurse endlessly. Each child list is written one
                // level deeper.
                if (childRows.Length > 0)
                {
                    buf.Append(",\"children\":[");
                    ConvertDataTableToJsonTreeData(childRows, dt, option, level + 1, ref buf);
                    buf.Append("]");
                }
                else if (childRows.Length == 0 && !string.IsNullOrWhiteSpace(sonNumber) && sonNumber != "0")
                {
                    // With no child rows but a SonNumber that is neither empty nor "0", an empty
                    // children array marks the node as having children not present in this table;
                    // otherwise the node is a leaf.
                    buf.Append(",\"children\":[]");
                }
                else
                {
                    buf.Append(",\"isLeaf\":true");
                }
                //各种样式
                if (!string.IsNullOrEmpty(style))
                {
                    buf.Append(",\"style\":\"" + style + "\"");
                }
                if (bValueOther)
                {
                    // valueOther is escaped like the other fields, but not trimmed.
                    buf.Append(",\"otherValue\":\"" + valueOther.ReplaceJsonEscapeChar() + "\"");
                }
                if (!string.IsNullOrEmpty(iconCls))
                {
                    buf.Append(",\"iconCls\":\"" + iconCls + "\"");
                }
                if (!string.IsNullOrEmpty(url))
                {
                    buf.Append(",\"url\":\"" + url + "\"");
                }
                buf.Append("}");
                if (currentPos < rows.Length - 1)
                {
                    buf.Append(",");
                }
                currentPos++;
            }
        }

        /// <summary>
        /// datatable转换为jsontreedata
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="option"></param>
        /// <param name="isbootStrapTree">树的类型是否是bootStrap</param>
        /// <returns></returns>
        protected string ConvertDataTableToJsonTreeData(DataTable dt, DataTableToJsonTreeOption option, bool isbootStrapTree = false)
        {
            // Always returns a bracketed array; a null or empty table gives "[]".
            StringBuilder buf = new StringBuilder(1024);
            buf.Append("[");
            if (dt != null && dt.Rows.Count > 0)
            {
                // Roots are first the rows whose value column equals RootNodeParentValue; with
                // GetDefaultOption that is the row whose TypeID is '00001'. If none match, the
                // roots become every row whose parent value matches no row's value column, which
                // runs one Select per row.
                DataRow[] rows = dt.Select(option.ValueFieldName + "='" + (option.RootNodeParentValue ?? "").Replace("'", "''") + "'");
                if (rows.Length == 0)
                {
                    rows = dt.Rows.Cast<DataRow>().Where(row =>
                    {
                        return dt.Select(option.ValueFieldName + "='" +
                            row[option.ParentFieldName].ToString().Replace("'", "''") + "'").Length == 0;

                    }).ToArray();
                }
                // Both writers start at level 1 and append to the same buf. The bootstrap writer
                // uses a different node shape and ignores style, icon, url, description, the check
                // and expand lists and the level flags.
                if (isbootStrapTree)
                {
                    ConvertDataTableToJsonBootstrapTree(rows, dt, option, 1, ref buf);
                }
                else
                {
                    ConvertDataTableToJsonTreeData(rows, dt, option, 1, ref buf);
                }
            }
            buf.Append("]");

            return buf.ToString();
        }

        /// <summary>
        /// Writes siblings in the nested nodes shape with a state object. Unlike the other writer,
        /// every node gets isexternal, and expansion comes only from the IsExpand column.
        /// </summary>
        private void ConvertDataTableToJsonBootstrapTree(DataRow[] rows, DataTable dt, DataTableToJsonTreeOption option,
          int level, ref StringBuilder buf)
        {

            bool bText = (!String.IsNullOrWhiteSpace(option.TextFieldName)) && dt.Columns.Contains(option.TextFieldName);
            bool bValue = (!String.IsNullOrWhiteSpace(option.ValueFieldName)) && dt.Columns.Contains(option.ValueFieldName);
            bool bTemplate = (!String.IsNullOrWhiteSpace(option.UsetempletFieldName)) && dt.Columns.Contains(option.UsetempletFieldName);
            bool bHasRight = (!String.IsNullOrWhiteSpace(option.HasRightFieldName)) && dt.Columns.Contains(option.HasRightFieldName);
            bool bSonNumber = dt.Columns.Contains("SonNumber");
            bool bIsAudit = dt.Columns.Contains("IsAudit");
            bool bIsExpand = dt.Columns.Contains("IsExpand");
            int currentPos = 0;
            bool isexternal = dt.Columns.Contains("IsExternal");
            bool externalState = false;
            foreach (DataRow dataRow in rows)
            {
                string text = bText ? dataRow[option.TextFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string value = bValue ? dataRow[option.ValueFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string template = bTemplate ? dataRow[option.UsetempletFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string haveRight = bHasRight ? (dataRow[option.HasRightFieldName].ToString().Trim().ReplaceJsonEscapeChar() == "1").ToString().ToLower() : "true";
                string requestAudit = bIsAudit ? ((dataRow["IsAudit"] != DBNull.Value && dataRow["IsAudit"].ToString() == "1") ? "true" : "false") : "false";
                string sonNumber = bSonNumber ? dataRow["SonNumber"].ToString().Trim().ReplaceJsonEscapeChar() : "";
                // Without an IsExpand column every node is expanded; with it, only "1" expands and
                // DBNull gives false.
                string isexpand = bIsExpand ? ((dataRow["IsExpand"] != DBNull.Value && dataRow["IsExpand"].ToString() == "1") ? "true" : "false") : "true";
                if (isexternal)
                {
                    if (dataRow["IsExternal"].ToString() == "True")
                    {
                        externalState = true;
                    }
                    else
                    {
                        externalState = false;
                    }
                }
                // disableNode here fills the selectable key, so true means selectable. It starts
                // true; with the template rule, a template equal to CurrentTemplateId stays true
                // and others become false. Values listed in DisabledNodes become false, and
                // DisabledExcludingNodes is not consulted.
                string disableNode = "true";
                if (option.DisabledTemplateIDifferentNode)
                {
                    disableNode = ((!(template != option.CurrentTemplateId.ToString()))
                        .ToString().ToLower());
                }
                else if (option.DisabledNodes != null && option.DisabledNodes.Count > 0)
                {
                    disableNode = (!option.DisabledNodes.Contains(value))
                        .ToString().ToLower();
                }
                // The marker is added to the visible text only; value is unchanged, so the child
                // lookup below is unaffected.
                if (requestAudit == "true")
                {
                    text += "【审】";
                }
                buf.Append("{");

                // Doubled braces emit the literal braces of the state object. Argument {6} is
                // isexpand and {7} the external flag, so the argument order differs from the
                // placeholder order. disabled, checked and selected in state are always false.
                buf.AppendFormat("value:\"{0}\",text:\"{1}\",selectable:{2},state:{{disabled:false,checked: false,expanded: {6},selected: false }},template:\"{3}\",hasRight:{4},requestAudit:{5},\"isexternal\":{7}",
                    value, text, disableNode, template, haveRight, requestAudit, isexpand, externalState.ToString().ToLower());


                //生成子节点
                DataRow[] childRows = GetChildRowsForJsonTree(dt, option.ParentFieldName, value).Where(r => r != dataRow).ToArray();
                // Uses the same child lookup and self-exclusion as the other writer, but children
                // go under nodes.
                if (childRows.Length > 0)
                {
                    buf.Append(",nodes:[");
                    ConvertDataTableToJsonBootstrapTree(childRows, dt, option, level + 1, ref buf);
                    buf.Append("]");
                }
                else if (childRows.Length == 0 && !string.IsNullOrWhiteSpace(sonNumber) && sonNumber != "0")
                {
                    buf.Append(",nodes:[]");
                }
                else
                {
                    buf.Append(",\"isLeaf\":true");
                }
                buf.Append("}");
                if (currentPos < rows.Length - 1)
                {
                    buf.Append(",");
                }
                currentPos++;
            }
        }
        #endregion

        /// <summary>
        /// 更新消息已经读取(访问对象明细页面时候更新此对象相关的消息已经被用户读取)
        /// </summary>
        /// <param name="obtype">对象类型</param>
        /// <param name="typeid">对象ID</param>
        protected void UpdateMessageReadState(CrmBizObjectType obtype, string typeid)
        {
            // Needs a logged-in user, because CurrentUserInfo.TypeID is read before the message
            // manager is called.
            MessageManager.Instance.UpdateMessageReadState(CurrentUserInfo.TypeID, obtype, typeid);
        }

        /// <summary>
        /// DataTable转换为树形Json数据的选项
        /// </summary>
        protected class DataTableToJsonTreeOption
        {
            public string ParentFieldName { get; set; }
            /// <summary>
            /// When roots are picked, RootNodeParentValue is matched against the value column, not
            /// the parent column.
            /// </summary>
            public string RootNodeParentValue { get; set; }
            public string StyleFieldName { get; set; }
            public string IconClsFieldName { get; set; }
            public string TextFieldName { get; set; }
            public string ValueFieldName { get; set; }
            public string UsetempletFieldName { get; set; }
            public bool IsExpendFirstLevel { get; set; }
            public bool IsExpendSecondLevel { get; set; }
            public bool IsExpendThirdLevel { get; set; }
            public bool IsExpendFourthLevel { get; set; }
            public bool IsExpendFifthLevel { get; set; }
            public bool ShowDescription { get; set; }
            public IList<string> NeedInitSelectItem { get; set; }
            public IList<string> DisabledExcludingNodes { get; set; }
            public IList<string> DisabledNodes { get; set; }
            public string Url { get; set; }
            /// <summary>
            /// When DisabledTemplateIDifferentNode is set, nodes whose template text differs from
            /// this id are disabled (or unselectable in the bootstrap shape), and the disable lists
            /// are ignored.
            /// </summary>
            public int CurrentTemplateId { get; set; }
            public bool DisabledTemplateIDifferentNode { get; set; }
            public string HasRightFieldName { get; set; }
            /// <summary>
            /// In the standard writer, a non-null list, even an empty one, replaces the per-level
            /// expand flags.
            /// </summary>
            public List<string> ExpandNodes { get; set; }

            /// <summary>
            /// 初始化
            /// </summary>
            public DataTableToJsonTreeOption()
            {
                // Starts with roots expanded, empty check and disable lists that disable nothing,
                // and ExpandNodes null so the level flags apply. Field names stay null, so a
                // caller must set ParentFieldName and ValueFieldName or use GetDefaultOption.
                this.IsExpendFirstLevel = true;
                this.IsExpendSecondLevel = false;
                this.IsExpendThirdLevel = false;
                this.IsExpendFourthLevel = false;
                this.IsExpendFifthLevel = false;
                this.CurrentTemplateId = 0;
                this.DisabledTemplateIDifferentNode = false;
                this.NeedInitSelectItem = new List<string>();
                this.DisabledExcludingNodes = new List<string>();
                this.DisabledNodes = new List<string>();
                this.ExpandNodes = null;
            }

            /// <summary>
            /// 获取默认选项
            /// </summary>
            /// <returns></returns>
            public static DataTableToJsonTreeOption GetDefaultOption()
            {
                // Supplies the column names ParentID, TypeID and Name and the root value "00001";
                // the other settings match the constructor's.
                DataTableToJsonTreeOption option = new DataTableToJsonTreeOption();
                option.RootNodeParentValue = "00001";
                option.ParentFieldName = "ParentID";
                option.ValueFieldName = "TypeID";
                option.TextFieldName = "Name";
                option.IsExpendFirstLevel = true;
                option.IsExpendSecondLevel = false;
                option.IsExpendThirdLevel = false;
                option.IsExpendFourthLevel = false;
                option.IsExpendFifthLevel = false;
                option.ShowDescription = false;
                return option;
            }
        }
    }
}
