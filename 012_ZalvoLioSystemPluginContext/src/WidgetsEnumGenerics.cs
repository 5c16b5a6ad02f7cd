/*
 * Renders an HTML select for a list of enum items fetched through an IGetEnumGenerics<T> manager,
 * and registers matching client script that wraps it in a crm.widgets.DropDownListBox.
 * ShowDynamicEnumList writes caller-supplied extra options first, then the manager's items,
 * marking the ones named by defaultVal as selected. It then builds a script with the same control
 * id and hands it to CrmCommonWidgets.AppendScriptToCache for the page, returning only the markup.
 * GetEnumItemList exposes the same fetch without rendering. Both go through one private method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Common.UIControls;
using ZalvoLio.Common.GenericsEnumManager;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Util;

namespace ZalvoLio.SystemPluginContext
{
	/// <summary>
	/// 创建枚举控件的多个辅助类
	/// </summary>
	public static class WidgetsEnumGenerics<T>
    {
        /// <summary>
        /// Shared fetch used by both public methods; the user and enumType are passed to the
        /// manager unchanged.
        /// </summary>
        private static ListAndTotalCount<EnumItemInfo<T>> _GetEnumItemList(LoginUserInfo CurrentUserInfo, IGetEnumGenerics<T> enummanager, T enumType)
        {
            return enummanager.GetList(CurrentUserInfo,enumType);
        }


        /// <summary>
        /// 获取枚举项列表辅助方法
        /// </summary>
        /// <param name="CurrentUserInfo"></param>
        /// <param name="enummanager"></param>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static ListAndTotalCount<EnumItemInfo<T>> GetEnumItemList(LoginUserInfo CurrentUserInfo, IGetEnumGenerics<T> enummanager, T enumType)
        {
            return _GetEnumItemList(CurrentUserInfo, enummanager, enumType);
        }


        /// <summary>
        /// 动态获取枚举下拉框辅助方法
        /// </summary>
        /// <param name="page">调用方page</param>
        /// <param name="CurrentUserInfo">登陆用户</param>
        /// <param name="enummanager">枚举管理类实现了IGetEnumGenerics&lt;T&gt;接口</param>
        /// <param name="enumType">枚举类型值</param>
        /// <param name="controlId">控件ID</param>
        /// <param name="tabIndex">tabindex属性值</param>
        /// <param name="defaultVal">默认值</param>
        /// <param name="onChangeFnName">onchange事件</param>
        /// <param name="annexList">额外附加的数据</param>
        /// <param name="width">控件宽度</param>
        /// <param name="allowMulitSelect">允许多选</param>
        /// <param name="isAllowEdit">允许编辑</param>
        /// <param name="allowEmpty">允许空值</param>
        /// <param name="allowcopy">允许复制</param>
        /// <param name="disabled">是否禁用</param>
        /// <param name="emptyErrorMsg">空错误提示消息</param>
        /// <returns></returns>
        public static string ShowDynamicEnumList(WebViewPage page, 
            LoginUserInfo CurrentUserInfo, 
            IGetEnumGenerics<T> enummanager, 
            T enumType,
            string controlId, 
            int tabIndex, 
            string defaultVal,
            string onChangeFnName,
            List<ListItem> annexList,
            int width = 132, 
            bool allowMulitSelect = false, 
            bool isAllowEdit = false, 
            bool allowEmpty = true,
            bool allowcopy = false,
            bool disabled = false,
            string emptyErrorMsg = null)
        {
            StringBuilder sb = new StringBuilder(512);

            // id and name both take controlId, so the client script created later with the same id
            // can find this element; the multiple attribute is added only for multi-select.
            sb.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2}px\" {3}>", controlId, tabIndex, width, allowMulitSelect ? "multiple=\"multiple\"" : "");

            //额外附加的数据
            if (annexList != null && annexList.Count > 0)
            {
                // Extra options come before the manager's items, are tagged annexItem="true", and
                // are never marked selected, whatever defaultVal holds.
                foreach (ListItem item in annexList)
                {
                    sb.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", HttpUtility.HtmlEncode(item.Text), HttpUtility.HtmlEncode(item.Value));
                }
            }

            var enumItemList = _GetEnumItemList(CurrentUserInfo, enummanager, enumType);
            // A null result or a TotalCount of zero leaves the select holding only the extra
            // options; the test is on TotalCount, not on List.Count.
            if( enumItemList != null && enumItemList.TotalCount > 0) {
                if (!allowMulitSelect)
                {
                    foreach (EnumItemInfo<T> item in enumItemList.List)
                    {
                        // ext is always empty here, so the {2} slot in the option format adds
                        // nothing.
                        string ext = "";
                        // Single mode uses an exact string comparison. Every item whose ID equals
                        // defaultVal is marked selected, so duplicate IDs would give several
                        // selected options.
                        if (defaultVal == item.ID)
                        {
                            sb.AppendFormat("<option value=\"{1}\" selected=\"selected\" {2}>{0}</option>", HttpUtility.HtmlEncode(item.Name), HttpUtility.HtmlEncode(item.ID), ext);
                        }
                        else
                        {
                            sb.AppendFormat("<option value=\"{1}\" {2}>{0}</option>", HttpUtility.HtmlEncode(item.Name), HttpUtility.HtmlEncode(item.ID), ext);
                        }
                    }
                }
                else
                {
                    // Multi mode splits defaultVal on commas without trimming: "2,5" selects the
                    // items with IDs "2" and "5", but "2, 5" looks for " 5" and misses it.
                    List<string> defaultList =  string.IsNullOrEmpty(defaultVal) ? new List<string>() : defaultVal.Split(',').ToList();

                    foreach (EnumItemInfo<T> item in enumItemList.List)
                    {
                        string ext = "";
                        if (defaultList.Contains(item.ID))
                        {
                            sb.AppendFormat("<option value=\"{1}\" selected=\"selected\" {2}>{0}</option>", HttpUtility.HtmlEncode(item.Name), HttpUtility.HtmlEncode(item.ID), ext);
                        }
                        else
                        {
                            sb.AppendFormat("<option value=\"{1}\" {2}>{0}</option>", HttpUtility.HtmlEncode(item.Name), HttpUtility.HtmlEncode(item.ID), ext);
                        }
                    }
                }
            }
            
            sb.Append("</select>");

            // The validation fragment is built only when allowEmpty is false. A null or whitespace
            // emptyErrorMsg falls back to the default message; otherwise the message goes through
            // ReplaceJsonEscapeChar before being put inside single quotes.
            string validater = allowEmpty ? string.Empty : ",validater:{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "必需选择或输入一项" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'}";
            
            StringBuilder sbScript = new StringBuilder(512);
            // Doubled braces yield literal braces. readonly is the inverse of isAllowEdit and
            // nocopy the inverse of allowcopy; the booleans are lowercased into JS literals.
            // listExtArea is always empty, and onChangeFnName is inserted unquoted as an
            // identifier. With controlId "ddl", width 132 and the other defaults this yields: var
            // ddl=new
            // crm.widgets.DropDownListBox({id:'ddl',width:132,isMultiSelect:false,readonly:true,nocopy:true,disabled:false,listExtArea:''});window['ddl']=ddl;globalLeakManager.add('ddl');
            sbScript.AppendFormat(
                    "var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},isMultiSelect:{2},readonly:{3},nocopy:{8},disabled:{9},listExtArea:'{4}'{5}{6}{7}}});" +
                        "window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                        controlId,
                        width,
                        allowMulitSelect.ToString().ToLower(),
                        (!isAllowEdit).ToString().ToLower(),
                        string.Empty,
                        string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName,
                        string.IsNullOrWhiteSpace(defaultVal) ? "" : ",value:'" + HttpUtility.JavaScriptStringEncode(defaultVal) + "'",
                        validater,
                        (!allowcopy).ToString().ToLower(),
                        disabled.ToString().ToLower());

            // The script is registered with the page rather than returned. The caller must still
            // write out the returned markup so the script finds the element with this id.
            CrmCommonWidgets.AppendScriptToCache(page, sbScript.ToString(), false);

            // Only the select markup is returned; the script reaches the page through the cache
            // call above.
            return sb.ToString();
        }
    }
}
