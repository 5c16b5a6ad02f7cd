/*
 * Base MVC controller. It exposes the current login user, an error view, and helpers that wrap
 * objects as CrmJsonResult or XmlResult responses with an optional content type and encoding.
 * ThrowModelError turns the first model-state error into a business exception. It also turns a
 * self-referencing DataTable into a JSON-like tree string. The protected entry point chooses the
 * root rows. The private recursion writes one object per row and finds each row's children with
 * DataTable.Select on the parent column, with every key taken from a DataTableToJsonTreeOption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Web.Mvc;
using System.Text;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Web;
using ZalvoLio.Common.Util;
using Newtonsoft.Json;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Common.Web
{
    public class CrmBaseController : Controller
    {

        protected LoginUserInfo CurrentUserInfo
        {
            get
            {
                // Delegates to CurrentLoginUser.Get with true.
                return CurrentLoginUser.Get(true);
            }
        }

        [NonAction]
        public ActionResult RedirectToErrorPage(string errorMsg)
        {
            // Uses the (view, master, model) overload with a null master, so the message string
            // becomes the model rather than being taken as a master page name.
            return View("Error", null, errorMsg);
        }

        [NonAction]
        public CrmJsonResult CrmJson(object o)
        {
            // Content type and encoding are whatever CrmJsonResult sets by default.
            return new CrmJsonResult(o);

        }


        [NonAction]
        public CrmJsonResult CrmJson(object o, string contentType)
        {
            // Only the content type is overridden; the encoding keeps CrmJsonResult's default.
            return new CrmJsonResult(o) { ContentType = contentType };
        }

        [NonAction]
        public CrmJsonResult CrmJson(object o, string contentType, Encoding contentEncoding)
        {

            return new CrmJsonResult(o) { ContentEncoding = contentEncoding, ContentType = contentType };
        }

        [NonAction]
        public XmlResult Xml(object o)
        {
            // Defaults to UTF-8 and "text/xml", as set in XmlResult.
            return new XmlResult(o);

        }


        [NonAction]
        public XmlResult Xml(object o, string contentType)
        {
            return new XmlResult(o) { ContentType = contentType };
        }

        [NonAction]
        public XmlResult Xml(object o, string contentType, Encoding contentEncoding)
        {

            return new XmlResult(o) { ContentEncoding = contentEncoding, ContentType = contentType };
        }


        [NonAction]
        public void ThrowModelError(ModelStateDictionary ms)
        {
            // Stops at the first entry that has errors and uses only its first message; with no
            // errors the method returns normally.
            foreach (var item in ms.Values)
            {
                if (item.Errors.Count > 0)
                {
                    throw new BusinessException(item.Errors[0].ErrorMessage, null, -1);
                }
            }
        }

        #region 把数据表转换成Json树结构

        protected class DataTableToJsonTreeOption
        {
            /// <summary>
            /// Column holding each row's parent value; children are the rows whose value here
            /// equals a node's value.
            /// </summary>
            public string ParentFieldName { get; set; }
            /// <summary>
            /// Root rows are those whose value field equals this value; see the protected
            /// ConvertDataTableToJsonTreeData.
            /// </summary>
            public string RootNodeParentValue { get; set; }
            /// <summary>
            /// Optional columns; a name that is blank or not in the table makes that field empty or
            /// omitted.
            /// </summary>
            public string StyleFieldName { get; set; }
            public string IconClsFieldName { get; set; }
            public string TextFieldName { get; set; }
            public string ValueFieldName { get; set; }
            public string UsetempletFieldName { get; set; }
            /// <summary>
            /// The level flags count roots as level 1. They apply only when the table has no
            /// IsExpand column and ExpandNodes is null.
            /// </summary>
            public bool IsExpendFirstLevel { get; set; }
            public bool IsExpendSecondLevel { get; set; }
            public bool IsExpendThirdLevel { get; set; }
            public bool IsExpendFourthLevel { get; set; }
            public bool IsExpendFifthLevel { get; set; }
            /// <summary>
            /// Values whose nodes are written with ischecked true.
            /// </summary>
            public IList<string> NeedInitSelectItem { get; set; }
            /// <summary>
            /// When non-empty, every node not in this list is disabled; this list is consulted
            /// before DisabledNodes.
            /// </summary>
            public IList<string> DisabledExcludingNodes { get; set; }
            public IList<string> DisabledNodes { get; set; }
            public string Url { get; set; }
            /// <summary>
            /// Compared as text with the template column when DisabledTemplateIDifferentNode is
            /// true.
            /// </summary>
            public int CurrentTemplateId { get; set; }
            public bool DisabledTemplateIDifferentNode { get; set; }
            /// <summary>
            /// Column where "1" grants the right; with no such column every node gets hasRight
            /// true.
            /// </summary>
            public string HasRightFieldName { get; set; }
            /// <summary>
            /// 被勾选需要默认展开的节点
            /// </summary>
            public List<string> ExpandNodes { get; set; }
            /// <summary>
            /// Lists start empty but not null, and ExpandNodes null lets the level flags decide
            /// expansion.
            /// </summary>
            public DataTableToJsonTreeOption()
            {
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

            public static DataTableToJsonTreeOption GetDefaultOption()
            {
                // Preset keys: value "TypeID", parent "ParentID", text "Name", and root value
                // "00001".
                return new DataTableToJsonTreeOption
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

        private DataRow[] GetChildRowsForJsonTree(DataTable dt, string pkey, string val)
        {
            // Builds a string filter such as "ParentID='00001'" for pkey "ParentID" and val
            // "00001" and runs it over the whole table.
            return dt.Select(pkey + "='" + val + "'");
        }

        /// <summary>
        /// Appends one JSON object per row, comma-separated, and recurses into children with level
        /// + 1. Keys template, url, disabled, hasRight and requestAudit are written unquoted, so
        /// the output is a script literal rather than strict JSON. A row whose value equals its own
        /// parent is not listed among its own children.
        /// </summary>
        private void ConvertDataTableToJsonTreeData(DataRow[] rows, DataTable dt, DataTableToJsonTreeOption option, int level, ref StringBuilder buf)
        {
            // Column presence is checked once per call, that is once per sibling group, not per
            // row.
            bool isExistText = !string.IsNullOrWhiteSpace(option.TextFieldName) && dt.Columns.Contains(option.TextFieldName);
            bool isExistValue = !string.IsNullOrWhiteSpace(option.ValueFieldName) && dt.Columns.Contains(option.ValueFieldName);
            bool isExistTemplet = !string.IsNullOrWhiteSpace(option.UsetempletFieldName) && dt.Columns.Contains(option.UsetempletFieldName);

            bool isExistIcon = !string.IsNullOrWhiteSpace(option.IconClsFieldName) && dt.Columns.Contains(option.IconClsFieldName);
            bool isExistStyle = !string.IsNullOrWhiteSpace(option.StyleFieldName) && dt.Columns.Contains(option.StyleFieldName);
            bool isExistUrl = !string.IsNullOrWhiteSpace(option.Url) && dt.Columns.Contains(option.Url);
            bool isExistHasRight = !string.IsNullOrWhiteSpace(option.HasRightFieldName) && dt.Columns.Contains(option.HasRightFieldName);
            bool isExistSonNumber = dt.Columns.Contains("SonNumber");
            bool isExistIsExpendField = dt.Columns.Contains("IsExpand");
            bool isExistIsAuditField = dt.Columns.Contains("IsAudit");
            bool isExistOtherValue = dt.Columns.Contains("Value");
            // Position among siblings, used to place a comma between objects but not after the
            // last one.
            int j = 0;
            foreach (DataRow row in rows)
            {
                string text = isExistText ? row[option.TextFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string tag = isExistValue ? row[option.ValueFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string templet = isExistTemplet ? row[option.UsetempletFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";

                string icon = isExistIcon ? row[option.IconClsFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string style = isExistStyle ? row[option.StyleFieldName].ToString().Trim().ReplaceJsonEscapeChar() : "";
                string url = isExistUrl ? row[option.Url].ToString().Trim().ReplaceJsonEscapeChar() : "";

                // Yields "true" only when the column text is "1"; any other value, null included,
                // gives "false".
                string hasRight = !isExistHasRight ? "true" : ((row[option.HasRightFieldName].ToString().Trim().ReplaceJsonEscapeChar() == "1").ToString()).ToLower();

                // A DBNull or any value other than "1" leaves requestAudit false.
                string isRequestApproval = isExistIsAuditField ? (row["IsAudit"] != DBNull.Value && row["IsAudit"].ToString() == "1" ? "true" : "false") : "false";

                // Unlike the other fields, the Value text is not trimmed.
                string otherValue = isExistOtherValue ? row["Value"].ToString().ReplaceJsonEscapeChar() : "";
                string sonNumber = isExistSonNumber ? row["SonNumber"].ToString().Trim().ReplaceJsonEscapeChar() : "";

                // Only one rule applies, in this order: template match, then exclusion list, then
                // disabled list. For example, with template mode on and CurrentTemplateId 3, a row
                // whose template is "3" stays enabled and one with "5" or an empty template is
                // disabled.
                string disabled = "false";
                if (option.DisabledTemplateIDifferentNode)
                {
                    bool disCondition = option.DisabledTemplateIDifferentNode && templet != option.CurrentTemplateId.ToString();
                    disabled = disCondition.ToString().ToLower();
                }
                else if (option.DisabledExcludingNodes != null && option.DisabledExcludingNodes.Count > 0)
                {
                    bool disCondition = !option.DisabledExcludingNodes.Contains(tag);
                    disabled = disCondition.ToString().ToLower();
                }
                else if (option.DisabledNodes != null && option.DisabledNodes.Count > 0)
                {
                    bool disCondition = option.DisabledNodes.Contains(tag);
                    disabled = disCondition.ToString().ToLower();
                }

                buf.Append("{");
                buf.AppendFormat("\"text\":\"{0}\",\"value\":\"{1}\",template:\"{2}\",url:\"{3}\",disabled:{4},hasRight:{5},requestAudit:{6}", text, tag, templet, url, disabled, hasRight, isRequestApproval);

                // Expansion order is the IsExpand column, where "1" means expanded, then
                // ExpandNodes membership, then the level flags. In the last case nothing is
                // written when the flag for that level is false.
                if (isExistIsExpendField)
                {
                    buf.AppendFormat(",\"isexpand\":{0}", (row["IsExpand"].ToString() == "1").ToString().ToLower());
                }
                else if (option.ExpandNodes != null)
                {
                    buf.AppendFormat(",\"isexpand\":{0}", option.ExpandNodes.Contains(tag).ToString().ToLower());
                }
                else if ((level == 1 && option.IsExpendFirstLevel) || (level == 2 && option.IsExpendSecondLevel) || (level == 3 && option.IsExpendThirdLevel) || (level == 4 && option.IsExpendFourthLevel) || (level == 5 && option.IsExpendFifthLevel))
                {
                    buf.Append(",\"isexpand\":true");
                }
                // A matching value appends ischecked once, even if listed twice.
                if (option.NeedInitSelectItem != null)
                {
                    foreach (string target in option.NeedInitSelectItem)
                    {
                        if (target == tag)
                        {
                            buf.Append(",\"ischecked\":true");
                            break;
                        }
                    }
                }

                // The whole table is filtered again for every node, so the work grows with rows
                // times nodes.
                DataRow[] next_rows = GetChildRowsForJsonTree(dt, option.ParentFieldName, tag).Where(r => r != row).ToArray();

                if (next_rows.Length > 0)
                {
                    buf.Append(",\"children\":[");
                    ConvertDataTableToJsonTreeData(next_rows, dt, option, level + 1, ref buf);
                    buf.Append("]");
                }
                else if (next_rows.Length <= 0 && !string.IsNullOrWhiteSpace(sonNumber) && sonNumber != "0")
                {
                    buf.Append(",\"children\":[]");
                }
                else
                {
                    // A node is a leaf only when it has no child rows and SonNumber is missing,
                    // blank or "0".
                    buf.Append(",\"isLeaf\":true");
                }

                if (!string.IsNullOrEmpty(style))
                {
                    buf.Append(",\"style\":\"" + style + "\"");
                }

                // Written whenever the column exists, even if the value is empty.
                if (isExistOtherValue)
                {
                    // Value column text is JSON-escaped like the other fields.
                    buf.Append(",\"otherValue\":\"" + otherValue + "\"");
                }

                if (!string.IsNullOrEmpty(icon))
                {
                    buf.Append(",\"iconCls\":\"" + icon + "\"");
                }

                if (!string.IsNullOrEmpty(url))
                {
                    buf.Append(",\"url\":\"" + url + "\"");
                }

                buf.Append("}");

                // For example, with three siblings commas follow only j = 0 and j = 1.
                if (j < rows.Length - 1)
                {
                    buf.Append(",");
                }

                j++;
            }
        }

        /// <summary>
        /// 把数据表转换成Json树结构
        /// </summary>
        /// <param name="dt">待转换的数据表</param>
        /// <param name="option">选项</param>
        /// <returns></returns>
        protected string ConvertDataTableToJsonTreeData(DataTable dt, DataTableToJsonTreeOption option)
        {
            // The result is always an array; a null or empty table gives "[]".
            StringBuilder buf = new StringBuilder(1024);
            buf.Append("[");
            if (dt != null && dt.Rows.Count > 0)
            {
                // Roots are the rows whose own value equals RootNodeParentValue. With the
                // defaults, the row whose TypeID is "00001" is the root and its ParentID children
                // nest under it.
                DataRow[] roots = dt.Select(option.ValueFieldName + "='" + option.RootNodeParentValue + "'");
                if (roots.Length == 0)
                {
                    // Fallback: any row whose parent value matches no row's value becomes a root.
                    // For example, if A's parent X is not in the table and B's parent is A, then A
                    // is the single root with B under it.
                    roots = dt.Rows.Cast<DataRow>().Where(row => dt.Select(option.ValueFieldName + "='" + row[option.ParentFieldName] + "'").Length == 0).ToArray();
                }
                ConvertDataTableToJsonTreeData(roots, dt, option, 1, ref buf);
            }
            buf.Append("]");
            return buf.ToString();
        }

        #endregion



    }

}
