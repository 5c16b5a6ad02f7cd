/*
 * Builds the browser script for a form's custom detail tables (sub-tables), one grid per
 * dictionary entry, and queues each script on the page through
 * CrmCommonWidgets.AppendScriptToCache. Each dictionary key identifies a table. The key is
 * appended to the id and renderTo prefixes to form the JavaScript variable and container names,
 * and it is sent back as TablePrefix when the grid loads its rows from
 * ~/Common/GetCustomDetailTableData/. Both render methods first remove fields not shown in add
 * mode from the caller's lists, then GetTableColumn turns the remaining fields into DataView
 * column definitions. The editable variant also writes GetAllDetailTableEditXmlData, which
 * validates the rendered grids and collects their edit XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using ZalvoLio.Common.UIControls;
using ZalvoLio.Model;

namespace ZalvoLio.Web
{
    /// <summary>
    /// Holds no state. All output goes into the page's script cache, and the field lists passed in
    /// are filtered in place.
    /// </summary>
    public static class CrmCommonWidgetsCustomDetailTable
    {
        /// <summary>
        /// Renders an editable grid per table plus one collector function over them. With id "dt"
        /// and keys 1 and 3, the page gets grids dt1 and dt3 in containers renderTo+"1" and
        /// renderTo+"3", and GetAllDetailTableEditXmlData fills details['Detail1'] and
        /// details['Detail3']. canEdit decides whether the add/delete column appears and whether
        /// the data columns are editable.
        /// </summary>
        public static void RenderCustomDetailTableOperation(System.Web.Mvc.WebViewPage page, string id, Dictionary<int, List<FormField>> dic, string renderTo, bool canEdit, string coObjectTypeId, FormDataType formDataType, int formId)
        {
            foreach (var item in dic)
            {
                // Null or empty lists are skipped outright, so no grid, variable or collector
                // entry exists for that key.
                if (item.Value != null && item.Value.Count > 0)
                {
                    // Removes fields whose IsShowInAdd is false from the caller's own list. The
                    // second loop below relies on this, since it only counts what remains.
                    item.Value.RemoveAll(delegate(FormField f) { return !f.IsShowInAdd; });
                    // A table whose fields were all hidden gets no grid. Because its list is now
                    // empty, the second loop also leaves it out of the collector.
                    if (item.Value.Count == 0)
                    {
                        continue;
                    }

                    // The placeholders are: {0} the grid variable, {1} the container id, {2} the
                    // encoded title taken from the first remaining field's TableName, {3} the
                    // columns, {4} to {6} the load model values, and {7} the table key. The
                    // add/delete column text is concatenated before string.Format runs, so its
                    // doubled braces are unescaped with the rest, and {rowIndex} survives as a
                    // single-brace grid placeholder. The delete link carries the row index as its
                    // element id, which the body click handler parses to remove that row. Class
                    // names include the grid variable, so each grid reacts only to its own links.
                    ZalvoLio.Common.UIControls.CrmCommonWidgets.AppendScriptToCache(page, string.Format(@"
                <script type=""text/javascript"">
                    var {0} = new crm.widgets.DataView({{
                        tableKeyName: 'ID', asyncLoad: true, usePager: false,
                        emptyRowText: '点添加按钮添加行。', showSelectColumn: false,selectMode:'s', showFooter: false,tablePrefix:{7},
                        columnItems: [" + (canEdit ? "new crm.widgets.DataView.Column({{ width: 40, displayName: '<a class=\"iconfont icon_enum_add empty_griddaddrow_{0}\" href=\"javascript: void(0)\"  title=\"添加行\" ></a>', itemTemplate: '<a class=\"iconfont icon_guanbi icon_guanbicolor empty_griddeleterow_{0}\" href =\"javascript:void(0)\" title =\"删除当前行\" id =\"{{rowIndex}}\" ></a>' }})," : "") + @" {3}
                        ]
                        ,dataLoadCallback: function (pageIndex, userParams, dataview) {{
                            var model = {{}};
                            model.TypeID = '{4}';
                            model.FormDataType = {5};
                            model.FormId = {6};
                            model.TablePrefix = {7};
	                        crm.widgets.DataViewHelper.postData(dataview, convertUrl('~/Common/GetCustomDetailTableData/'),null,null,model);
                        }}
                    }});

                    var {0}_Panel = new crm.widgets.Panel({{
                        title: '{2}',
                        renderTo: '{1}',bodyCls: 'noborder',bodyBorder: 0,padding: 0,
                        content: {{ t: crm.widgets.LayoutBase.ContentType.Control, v: {0} }}
                    }});

                    {0}_Panel.render();

                    crm.widgets.ViewPort.getInstance().resize(function(){{
                        {0}_Panel.resize();
                    }});

                    $(document.body).click(function (evt) {{
                        if ($(evt.target).hasClass('empty_griddeleterow_{0}')) {{
                            {0}.rows.remove(parseInt(evt.target.id),true);
                        }}
                        else if ($(evt.target).hasClass('empty_griddaddrow_{0}')) {{
                            {0}.rows.add({{}});
                        }}
                    }});
                </script>
            ",
                    id + item.Key.ToString(),
                    renderTo + item.Key.ToString(), HttpUtility.JavaScriptStringEncode(item.Value != null && item.Value.Count > 0 ? item.Value[0].TableName : "子表" + item.Key.ToString()),
                    GetTableColumn(item.Value, canEdit), HttpUtility.JavaScriptStringEncode(coObjectTypeId), (int)formDataType, formId, item.Key), true);
                }
            }

            // This second pass builds the collector from the same dictionary. The lists are
            // already filtered, so only tables that got a grid contribute.
            StringBuilder sb = new StringBuilder();
            List<string> lst = new List<string>();
            foreach (var item in dic)
            {
                if (item.Value != null && item.Value.Count > 0)
                {
                    // Each table's validateAll call is joined with &&. If no table qualifies, the
                    // condition is true and an empty set of details is returned.
                    lst.Add(" " + id + item.Key.ToString() + ".validateAll() ");
                    // Stores each grid's edit XML under 'Detail' plus the key. For example, id
                    // "dt" and key 3 give details['Detail3'] = dt3.getEditDataXml().
                    sb.Append("details['Detail" + item.Key.ToString() + "'] = " + id + item.Key.ToString() + ".getEditDataXml();");
                }
            }
            // GetAllDetailTableEditXmlData returns {OK:true, Data:details} only when the combined
            // condition holds, and {OK:false, Data:null} otherwise. Because && stops at the first
            // false operand, grids after the first failing one are not validated in that call.
            ZalvoLio.Common.UIControls.CrmCommonWidgets.AppendScriptToCache(page, string.Format(@"
                <script type=""text/javascript"">
                    function GetAllDetailTableEditXmlData(){{
                        if({0})
                        {{
                            var details = {{}};
                            {1}
                            return {{OK:true,Data:details}}; 
                        }}
                        else
                        {{
                            return {{OK:false,Data:null}}; 
                        }}
                    }}
                </script>
                "
                , lst.Count > 0 ? string.Join(" && ", lst) : "true", sb.ToString()), true);
        }

        /// <summary>
        /// Read-only counterpart of RenderCustomDetailTableOperation: the same per-key grid, panel
        /// and data load, with the same placeholder meanings. Columns are built with canEdit false,
        /// and no add/delete column, click handler or collector function is written.
        /// </summary>
        public static void RenderCustomDetailTableDetail(System.Web.Mvc.WebViewPage page, string id, Dictionary<int, List<FormField>> dic, string renderTo, string coObjectTypeId, FormDataType formDataType, int formId)
        {
            foreach (var item in dic)
            {
                if (item.Value != null && item.Value.Count > 0)
                {
                    // Filters the caller's list in place, as the editable variant does. Tables
                    // left with no visible fields are not rendered.
                    item.Value.RemoveAll(delegate(FormField f) { return !f.IsShowInAdd; });
                    if (item.Value.Count == 0)
                    {
                        continue;
                    }

                    ZalvoLio.Common.UIControls.CrmCommonWidgets.AppendScriptToCache(page, string.Format(@"
                <script type=""text/javascript"">
                    var {0} = new crm.widgets.DataView({{
                        tableKeyName: 'ID', asyncLoad: true, usePager: false,showSelectColumn: false,selectMode:'s', showFooter: false,tablePrefix:{7},
                        columnItems: [{3}]
                        ,dataLoadCallback: function (pageIndex, userParams, dataview) {{
                            var model = {{}};
                            model.TypeID = '{4}';
                            model.FormDataType = {5};
                            model.FormId = {6};
                            model.TablePrefix = {7};
	                        crm.widgets.DataViewHelper.postData(dataview, convertUrl('~/Common/GetCustomDetailTableData/'),null,null,model);
                        }}
                    }});

                    var {0}_Panel = new crm.widgets.Panel({{
                        title: '{2}',
                        renderTo: '{1}',bodyCls: 'noborder',bodyBorder: 0,padding: 0,
                        content: {{ t: crm.widgets.LayoutBase.ContentType.Control, v: {0} }}
                    }});

                    {0}_Panel.render();

                    crm.widgets.ViewPort.getInstance().resize(function(){{
                        {0}_Panel.resize();
                    }});
                </script>
            ",
                    id + item.Key.ToString(),
                    renderTo + item.Key.ToString(), HttpUtility.JavaScriptStringEncode(item.Value != null && item.Value.Count > 0 ? item.Value[0].TableName : "子表" + item.Key.ToString()),
                    GetTableColumn(item.Value, false), HttpUtility.JavaScriptStringEncode(coObjectTypeId), (int)formDataType, formId, item.Key), true);
                }
            }
        }

        /// <summary>
        /// Turns fields into a sequence of crm.widgets.DataView column constructors, one per field
        /// whose ShowType is handled below. Fields of any other ShowType produce no column. Each
        /// fragment ends with a comma so fragments concatenate straight into the columnItems array.
        /// Returns an empty string for null, empty or fully hidden lists.
        /// </summary>
        private static string GetTableColumn(List<FormField> lst, bool canEdit)
        {
            if (lst == null || lst.Count == 0)
            {
                return "";
            }

            // Filters again in place, so the output depends only on IsShowInAdd whether or not the
            // caller already filtered.
            lst.RemoveAll(delegate(FormField item) { return !item.IsShowInAdd; });
            if (lst.Count == 0)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            if (lst != null && lst.Count > 0)
            {
                foreach (var item in lst)
                {
                    #region 输入相关
                    // Text-like fields share one column shape and differ only in the length limit,
                    // which also appears in the generated length error message.
                    if (item.ShowType == FormFieldShowType.INPUT || item.ShowType == FormFieldShowType.TEXT || item.ShowType == FormFieldShowType.TEXT_EX || item.ShowType == FormFieldShowType.TEXT_INFO)
                    {
                        // Ends up as 50, 200, 4000 or 20 depending on ShowType. The zero start
                        // value is overwritten for every type this branch admits.
                        int maxLength = 0;
                        if (item.ShowType == FormFieldShowType.INPUT)
                        {
                            maxLength = 50;
                        }
                        else if (item.ShowType == FormFieldShowType.TEXT)
                        {
                            maxLength = 200;
                        }
                        else if (item.ShowType == FormFieldShowType.TEXT_EX)
                        {
                            maxLength = 4000;
                        }
                        else if (item.ShowType == FormFieldShowType.TEXT_INFO)
                        {
                            maxLength = 20;
                        }

                        // Booleans are lowercased so True/False become the JavaScript literals
                        // true/false. Display and field names are encoded because they sit inside
                        // single quotes.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',showtype:{2}, width: 90, validater: {{ allowEmpty: {3},emptyErrMsg:'{0}不能为空。',maxLength:{4}, lengthErrMsg:'{0}不能超过{4}个字符。', formatErrMsg:'{0}格式不正确。'}},editable: {5}, editableMode: crm.widgets.DataView.EditableMode.init }}),",
                            HttpUtility.JavaScriptStringEncode(item.DisplayName), HttpUtility.JavaScriptStringEncode(item.FieldName), (int)item.ShowType, item.IsAllowNull.ToString().ToLower(), maxLength, canEdit.ToString().ToLower());
                    }
                    #endregion
                    #region 下拉选择
                    else if (item.ShowType == FormFieldShowType.CHECKBOX || item.ShowType == FormFieldShowType.RADIOBOX || item.ShowType == FormFieldShowType.SELECT)
                    {
                        List<string> options = new List<string>();
                        // A blank DefaultValueArray yields an empty options array.
                        if (!string.IsNullOrWhiteSpace(item.DefaultValueArray))
                        {
                            // Comma, semicolon and full-width semicolon all act as separators.
                            string[] arr = item.DefaultValueArray.Split(new char[] { ',', ';', '；' });
                            // Only even-indexed pieces become options, each used as both text and
                            // value, so "A,1,B,2" gives options A and B. Empty pieces from
                            // adjacent separators still count toward the index.
                            for (int i = 0; i < arr.Length; i += 2)
                            {
                                options.Add(string.Format("{{text:'{0}',value:'{0}'}}", HttpUtility.JavaScriptStringEncode(arr[i])));
                            }
                        }

                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',showtype:{2}, width: 100, validater: {{ allowEmpty: {3},emptyErrMsg:'{0}不能为空。'}}, options: [{4}],editable: {5}, editableMode: crm.widgets.DataView.EditableMode.init  }}),",
                            HttpUtility.JavaScriptStringEncode(item.DisplayName), HttpUtility.JavaScriptStringEncode(item.FieldName), (int)item.ShowType, item.IsAllowNull.ToString().ToLower(), string.Join(",", options), canEdit.ToString().ToLower());
                    }
                    #endregion
                    #region 数字
                    else if (item.ShowType == FormFieldShowType.NUMBER)
                    {
                        // Numeric columns use NumberColumn with a fixed length limit of 14
                        // characters.
                        sb.AppendFormat("new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',showtype:{2}, width: 80, validater: {{ allowEmpty: {3},emptyErrMsg:'{0}不能为空。',maxLength:{4}, lengthErrMsg:'{0}不能超过{4}个字符。',formatErrMsg:'{0}必须为数字类型。'}},editable: {5}, editableMode: crm.widgets.DataView.EditableMode.init  }}),",
                            HttpUtility.JavaScriptStringEncode(item.DisplayName), HttpUtility.JavaScriptStringEncode(item.FieldName), (int)item.ShowType, item.IsAllowNull.ToString().ToLower(), 14, canEdit.ToString().ToLower());
                    }
                    #endregion
                    #region 货币
                    else if (item.ShowType == FormFieldShowType.MONEY)
                    {
                        // Money columns bind their value to the field name plus '_typeid' and are
                        // emitted with editable false whatever canEdit is.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',bindValueName:'{1}_typeid',showtype:{2}, width: 80, validater: {{ allowEmpty: {3},emptyErrMsg:'{0}不能为空。'}},editable: {4}, editableMode: crm.widgets.DataView.EditableMode.init }}),",
                            HttpUtility.JavaScriptStringEncode(item.DisplayName), HttpUtility.JavaScriptStringEncode(item.FieldName), (int)item.ShowType, item.IsAllowNull.ToString().ToLower(), false.ToString().ToLower());
                    }
                    #endregion
                    #region 图片
                    else if (item.ShowType == FormFieldShowType.IMAGE)
                    {
                        // Image columns validate only emptiness.
                        sb.AppendFormat("new crm.widgets.DataView.ImageColumn({{ displayName: '{0}', bindName: '{1}',showtype:{2}, width: 100, validater: {{ allowEmpty: {3},emptyErrMsg:'{0}不能为空。'}},editable: {4}, editableMode: crm.widgets.DataView.EditableMode.init }}),",
                            HttpUtility.JavaScriptStringEncode(item.DisplayName), HttpUtility.JavaScriptStringEncode(item.FieldName), (int)item.ShowType, item.IsAllowNull.ToString().ToLower(), canEdit.ToString().ToLower());
                    }
                    #endregion
                    #region 日期
                    else if (item.ShowType == FormFieldShowType.DATETIME)
                    {
                        // Dates are shown with the format yyyy-MM-dd.
                        sb.AppendFormat("new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',showtype:{2}, width: 90,formatString:'yyyy-MM-dd', validater: {{ allowEmpty: {3},emptyErrMsg:'{0}不能为空。', formatErrMsg:'{0}格式不正确。'}},editable: {4}, editableMode: crm.widgets.DataView.EditableMode.init }}),",
                            HttpUtility.JavaScriptStringEncode(item.DisplayName), HttpUtility.JavaScriptStringEncode(item.FieldName), (int)item.ShowType, item.IsAllowNull.ToString().ToLower(), canEdit.ToString().ToLower());
                    }
                    #endregion
                    #region 关联项
                    else if (item.ShowType == FormFieldShowType.OBJECT || item.ShowType == FormFieldShowType.OBJECT_CUSTOMER
                        || item.ShowType == FormFieldShowType.OBJECT_LINKMAN || item.ShowType == FormFieldShowType.OBJECT_SUPPLIER
                        || item.ShowType == FormFieldShowType.OBJECT_SALEOPPORTUNITY || item.ShowType == FormFieldShowType.OBJECT_PROJECT
                        || item.ShowType == FormFieldShowType.OBJECT_MEETING || item.ShowType == FormFieldShowType.OBJECT_BID
                        || item.ShowType == FormFieldShowType.OBJECT_CONTRACT || item.ShowType == FormFieldShowType.OBJECT_BILLING
                        || item.ShowType == FormFieldShowType.OBJECT_BALANCE || item.ShowType == FormFieldShowType.OBJECT_COMPETITOR
                        || item.ShowType == FormFieldShowType.OBJECT_COMPETFORMATION || item.ShowType == FormFieldShowType.OBJECT_BIDMESSAGE || item.ShowType == FormFieldShowType.OBJECT_BIDOPENRESULT)
                    {
                        // All the related-object types listed above share one column shape, with
                        // the value bound to the field name plus '_typeid', as for money.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',bindValueName:'{1}_typeid',showtype:{2}, width: 100, validater: {{ allowEmpty: {3},emptyErrMsg:'{0}不能为空。'}},editable: {4}, editableMode: crm.widgets.DataView.EditableMode.init }}),",
                            HttpUtility.JavaScriptStringEncode(item.DisplayName), HttpUtility.JavaScriptStringEncode(item.FieldName), (int)item.ShowType, item.IsAllowNull.ToString().ToLower(), canEdit.ToString().ToLower());
                    }
                    #endregion
                }
            }


            // Can be empty when no field had a handled ShowType. The grid then has no data
            // columns, or only the add/delete column when editable.
            return sb.ToString();
        }
    }
}
