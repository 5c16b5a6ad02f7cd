/*
 * Builds the HTML and the client-side start-up script for a set of CRM form widgets: an
 * employee-style dropdown, popup and inline date pickers, a search button, a column-sort button, a
 * serial-number reload icon, rich-text editors and viewers, and dynamic enum selects. Most public
 * methods return only the markup and hand their JavaScript to AppendScriptToCache(page, ...), so
 * the page emits that script separately. Many of the scripts expose the created widget as
 * window[controlId] and register it with globalLeakManager. Overload families funnel into one full
 * PopupCalendar, one five-argument InnerCalender and the private _ShowDynamicEnumList. Enum data
 * is always read for WebCurrentUserInfo.CurrentUserInfo.
 */
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.ProductModules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Mvc.Html;
using System.Web.Mvc.Ajax;
using System.Web.UI.WebControls.WebParts;
using System.Web.Mvc.Async;
using ZalvoLio.CodeRule;
namespace ZalvoLio.Common.UIControls
{
    /// <summary>
    /// 公共控件生成器
    /// </summary>
    public static partial class CrmCommonWidgets
    {
        /// <summary>
        /// 生成一个员工下拉框用于搜索
        /// </summary>
        /// <param name="isOutEmployeeStyle">是否是外部员工样式</param>
        public static string EmployeeStyleCommBox(WebViewPage page, string id, int width = 132, string defaultName = "", string onChange = "", bool? isOutEmployeeStyle = false)
        {
            // The input uses id as both id and name, and the DropDownListBox script built below
            // attaches to it by that id.
            StringBuilder html = new StringBuilder(string.Format("<input type=\"text\" id=\"{0}\" name=\"{0}\"   />", id));

            // The employee-style items come from EnumManager for the current user; GetListByAdmin
            // receives isOutEmployeeStyle unchanged.
            var data_list = new EnumManager(EnumType.EmployStyle, WebCurrentUserInfo.CurrentUserInfo).GetListByAdmin(isOutEmployeeStyle);

            StringBuilder items = new StringBuilder();
            // The "全部" option with value '0' sits at index 0 of the options array, so every real
            // item ends up one position later than in data_list.
            items.Append("{text:'全部',value:'0'}");
            int defaultIndex = 0;
            // The loop runs to TotalCount and reads List[i], so it relies on List holding at least
            // TotalCount entries.
            for (int i = 0; i < data_list.TotalCount; i++)
            {
                EnumItemInfo<EnumType> data = data_list.List[i];

                // If several IDs match, the last one wins; defaultIndex is a position in
                // data_list, not in the options array.
                if (data.ID == defaultName)
                    defaultIndex = i;

                // Name and ID go through ReplaceJsonEscapeChar because they are placed inside
                // single-quoted JS literals; each entry starts with a comma because "全部" is
                // already first.
                items.AppendFormat(",{{text:'{0}',value:'{1}'}}", data.Name.ReplaceJsonEscapeChar(), data.ID.ReplaceJsonEscapeChar());
            }

            // Doubled braces are literal braces for string.Format. A blank onChange becomes the
            // literal null. A blank defaultName gives selectIndex(0), which is "全部"; otherwise the
            // value is defaultIndex+1 to step past it. With items A, B, C and defaultName equal to
            // B's ID, defaultIndex is 1 and selectIndex(2) picks B. A non-blank defaultName that
            // matches nothing leaves defaultIndex at 0, which selects index 1, the first real
            // item.
            String bulid_js = string.Format(@"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    isPopSelect:false,
                    allowClear:false,
                    text:'{1}',
                    options:[{2}],
                    onchange:{3},
                    width:{4},
                }});drop_{0}.selectIndex({5});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

            ", id, width, items, string.IsNullOrWhiteSpace(onChange) ? "null" : onChange, width, string.IsNullOrWhiteSpace(defaultName) ? defaultIndex : (defaultIndex + 1));

            // The script is queued on the page and not returned, so the caller inserts only the
            // input markup.
            AppendScriptToCache(page, bulid_js);

            return html.ToString();
        }

        #region 日期下拉框

        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, DateTime? date, int width = 132)
        {
            // Delegates to the full overload with no time, no typing, empty allowed, no start-date
            // control, not disabled and no onchange.
            return PopupCalendar(page, controlId, false, false, true, string.Empty, date, width, false, "");
        }

        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, int width = 132)
        {
            // Goes through the foreControl overload, which fills in a null date.
            return PopupCalendar(page, controlId, false, false, true, string.Empty, width, "");
        }
        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, bool isSelectTime)
        {
            // Same as the width-only form but with the time flag chosen by the caller and the
            // width fixed at 132.
            return PopupCalendar(page, controlId, isSelectTime, false, true, string.Empty, 132, "");
        }

        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, bool isSelectTime, DateTime? date, int width = 132, string onchange = "")
        {
            // Keeps typing off and empty allowed, and passes the initial date and onchange
            // through.
            return PopupCalendar(page, controlId, isSelectTime, false, true, string.Empty, date, width, false, onchange);
        }

        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, bool isSelectTime, bool allowInput, int width = 132, string onchange = "")
        {
            return PopupCalendar(page, controlId, isSelectTime, allowInput, true, string.Empty, width, onchange);
        }

        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, bool isSelectTime, bool allowInput, DateTime? date, int width = 132, string onchange = "")
        {
            return PopupCalendar(page, controlId, isSelectTime, allowInput, true, string.Empty, date, width, false, onchange);
        }

        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, bool isSelectTime, bool allowInput, bool allowEmpty, int width = 132, string onchange = "")
        {
            // Passes an empty foreControl, so no minimum-date comparison is emitted.
            return PopupCalendar(page, controlId, isSelectTime, allowInput, allowEmpty, string.Empty, width, onchange);
        }

        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, bool isSelectTime, bool allowInput, bool allowEmpty, DateTime? date, int width = 132, string onchange = "")
        {
            return PopupCalendar(page, controlId, isSelectTime, allowInput, allowEmpty, string.Empty, date, width, false, onchange);
        }

        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, bool isSelectTime, bool allowInput, bool allowEmpty, string foreControl, int width = 132, string onchange = "")
        {
            // Supplies a null date, so the input starts empty and no value or text option is
            // written.
            return PopupCalendar(page, controlId, isSelectTime, allowInput, allowEmpty, foreControl, null, width, false, onchange);
        }

        /// <summary>
        /// 日期控件（按名称传参）：showTime 是否选择时间，compareEndTimeId 为不得早于其日期的开始日期控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, bool showTime, string compareEndTimeId = "")
        {
            // A null compareEndTimeId is turned into an empty string, so it adds no minValueEl
            // rule.
            return PopupCalendar(page, controlId, showTime, false, true, compareEndTimeId ?? string.Empty, 132, "");
        }

        /// <summary>
        /// 创建带有日历弹出按钮的控件
        /// </summary>
        public static string PopupCalendar(WebViewPage page, string controlId, bool isSelectTime, bool allowInput, bool allowEmpty, string foreControl, DateTime? date, int width = 132, bool disabled = false, string onchange = "", bool allowClear = true, string foreControlError = "", string minDate = "", string maxDate = "")
        {
            // timeLength matches the two output formats: "yyyy-MM-dd HH:mm" is 16 characters and
            // "yyyy-MM-dd" is 10. It becomes the input's maxlength.
            int timeLength = isSelectTime ? 16 : 10;
            // Without a date the value is empty. The same string is reused below as the widget's
            // value and text, so markup and script agree.
            string strValue = date.HasValue ? date.Value.ToString(isSelectTime ? "yyyy-MM-dd HH:mm" : "yyyy-MM-dd") : string.Empty;
            string html = string.Format("<input type=\"text\" id=\"{0}\" name=\"{0}\"   maxlength=\"{1}\" value=\"{2}\" />", controlId, timeLength, strValue);

            StringBuilder bulid_js = new StringBuilder();
            // The config object literal is built piece by piece. It opens with selectData: true,
            // so every later option starts with a comma.
            bulid_js.AppendFormat(@"
window['{0}']=new crm.widgets.DropDownListBox({{selectData: true", controlId);
            // bool.ToString() yields "True" or "False"; ToLower turns it into a JavaScript boolean
            // literal. The same pattern is used for each flag below.
            bulid_js.AppendFormat(",selectTime:{0}", isSelectTime.ToString().ToLower());
            bulid_js.AppendFormat(",id:'{0}'", controlId);
            // readonly is the inverse of allowInput: without input allowed the date can only be
            // picked from the popup.
            bulid_js.AppendFormat(",readonly:{0}", (!allowInput).ToString().ToLower());
            bulid_js.AppendFormat(",allowClear:{0}", allowClear.ToString().ToLower());
            bulid_js.AppendFormat(",width:{0}", width);
            bulid_js.AppendFormat(",disabled:{0}", disabled.ToString().ToLower());

            // onchange is written verbatim as a JavaScript expression, such as a function name,
            // and is left out entirely when blank.
            if (!string.IsNullOrWhiteSpace(onchange))
                bulid_js.AppendFormat(",onchange:{0}", onchange);

            // value and text are only set when a date was given, both to the formatted string from
            // above.
            if (date.HasValue)
                bulid_js.AppendFormat(",value:'{0}',text:'{0}'", strValue);

            // minDate and maxDate are inserted as quoted strings exactly as passed; this method
            // does not format or check them.
            if (!string.IsNullOrWhiteSpace(minDate))
                bulid_js.AppendFormat(",minDate:'{0}'", minDate);

            if (!string.IsNullOrWhiteSpace(maxDate))
                bulid_js.AppendFormat(",maxDate:'{0}'", maxDate);

            // Opens the validater object, which stays open until the closing brace appended after
            // the optional rules. It always carries the date-format check with its resource error
            // message.
            bulid_js.Append(",validater:{format: crm.widgets.Validate.format.date, formatErrMsg: '" + Resources.UILang.CrmCommonWidgets.DATE_FORMAT_ERROR + "'");
            // When empty is allowed nothing is added; otherwise allowEmpty:false and the
            // DATE_NOTEMPTY message go in.
            bulid_js.Append(allowEmpty ? string.Empty : string.Format(",allowEmpty: false, emptyErrMsg: '{0}'", Resources.UILang.CrmCommonWidgets.DATE_NOTEMPTY));
            // foreControl names another control whose value is the lower bound. A non-empty
            // foreControlError replaces the default DATE_LESS_STARTDATE message. The test is
            // IsNullOrEmpty, so a whitespace-only foreControl is still written out.
            bulid_js.Append(
                string.IsNullOrEmpty(foreControl) ?
                    string.Empty :
                    string.Format(",minValueEl:'{0}',valueErrMsg:'{1}'", foreControl, string.IsNullOrWhiteSpace(foreControlError) ? Resources.UILang.CrmCommonWidgets.DATE_LESS_STARTDATE : foreControlError)
                );
            // Closes the validater object; the next append closes the config object and the
            // constructor call.
            bulid_js.Append("}");
            bulid_js.Append("});");
            // Registers the control id with globalLeakManager after the widget is assigned to
            // window[controlId].
            bulid_js.AppendFormat(@"globalLeakManager.add('{0}');
", controlId);

            AppendScriptToCache(page, bulid_js.ToString());

            // Only the input markup is returned; the widget script reaches the page through the
            // cache.
            return html;
        }
        /// <summary>
        /// 内嵌式日历控件
        /// </summary>
        public static void InnerCalender(WebViewPage page, string renderTo, string jsOnSelect)
        {
            // Inline calendar overloads chain down to the five-argument form, using no time
            // selection and no date unless given.
            InnerCalender(page, renderTo, jsOnSelect, false);
        }
        /// <summary>
        /// 内嵌式日历控件
        /// </summary>
        public static void InnerCalender(WebViewPage page, string renderTo, string jsOnSelect, DateTime? date)
        {
            InnerCalender(page, renderTo, jsOnSelect, false, date);
        }
        /// <summary>
        /// 内嵌式日历控件
        /// </summary>
        public static void InnerCalender(WebViewPage page, string renderTo, string jsOnSelect, bool isSelectTime)
        {
            InnerCalender(page, renderTo, jsOnSelect, isSelectTime, null);
        }
        /// <summary>
        /// 内嵌式日历控件
        /// </summary>
        public static void InnerCalender(WebViewPage page, string renderTo, string jsOnSelect, bool isSelectTime, DateTime? date)
        {
            // A blank renderTo emits nothing at all, since the calendar needs a container id.
            if (string.IsNullOrWhiteSpace(renderTo)) { return; }
            // These are %-style tokens for the JavaScript Calendar, unlike the .NET format strings
            // used for the initial date and time below.
            string dateFormat = isSelectTime
                                    ? "%Y-%m-%d %H:%M"
                                    : "%Y-%m-%d";

            // Sets up a single-selection calendar with a bottom bar and animation.
            StringBuilder html = new StringBuilder("Calendar.setup({bottomBar: true,animation:true,selectionType: Calendar.SEL_SINGLE");
            html.AppendFormat(",dateFormat:'{0}'", dateFormat);
            // showTime gets the literal 24 when time is selectable and false otherwise.
            html.AppendFormat(",showTime:{0}", isSelectTime ? "24" : false.ToString().ToLower());
            html.AppendFormat(",cont:'{0}'", renderTo);

            if (date.HasValue)
                html.AppendFormat(",date:'{0}',time:'{1}'", date.Value.ToString("yyyy-MM-dd"), date.Value.ToString("HHmm"));

            // onSelect calls jsOnSelect with the current selection printed in dateFormat and
            // joined by a newline; the C# "\\n" becomes a \n escape in the JS string. jsOnSelect
            // must therefore be something callable.
            if (!string.IsNullOrWhiteSpace(jsOnSelect))
                html.Append(",onSelect:function(){" + jsOnSelect + "(this.selection.print('" + dateFormat + "').join('\\n'));}");

            // The setup call is queued as is; this method returns no markup, so the container
            // named by renderTo must already be on the page.
            html.Append("})");
            AppendScriptToCache(page, html.ToString());
        }

        #endregion 日期下拉框

        #region 通用查询按钮

        /// <summary>
        /// 带"更多条件齿轮"的查询按钮（按名称传参）：btName 为点击查询的js函数，callback 为展开/收起更多条件的js函数
        /// </summary>
        public static string SearchBtn(WebViewPage page, string id, string btName, string callback)
        {
            // Fixes the button text to "查询" and turns on the "more conditions" gear.
            return SearchBtn(page, id, "查询", true, btName, callback);
        }

        /// <summary>
        /// 搜索按钮
        /// </summary>
        /// <param name="showMoreCondition">是否显示"更多条件齿轮"</param>
        /// <param name="onMoreConditionCick">点击关闭更多条件区域的js代码</param>
        public static string SearchBtn(WebViewPage page, string id, string value, bool showMoreCondition, string onSearchClick = null, string onMoreConditionCick = null)
        {
            StringBuilder html = new StringBuilder();

            // Without the gear there is a single button with class bt75. With it, a one-row table
            // holds a searchbtn button and the gear button.
            if (!showMoreCondition)
                html.AppendFormat("<input type=\"button\" id=\"{0}\" class=\"bt75\" value=\"{1}\" title=\"{1}\"  />", id, value);
            else
            {
                html.Append("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr>");
                html.AppendFormat("<td><input type=\"button\" id=\"{0}\" class=\"searchbtn\"  value=\"{1}\" title=\"{1}\" /></td>", id, value);
                // The gear's id is the fixed string btnmorecondition, not derived from id, and the
                // click binding below selects it by that id.
                html.Append("<td><input type=\"button\" id=\"btnmorecondition\" class=\"morecondition\" title=\"更多条件\" /></td>");
                html.Append(" </tr></table>");
            }


            // onSearchClick is passed straight to jQuery's click(), so it must be a function
            // expression or function name.
            if (!string.IsNullOrWhiteSpace(onSearchClick))
                AppendScriptToCache(page, string.Format("$('#{0}').click({1})", id, onSearchClick));

            // The expanded state is kept in the CSS class morecondition_act. The first click calls
            // the callback with true and adds the class; the next click calls it with false and
            // removes it.
            if (showMoreCondition && !string.IsNullOrWhiteSpace(onMoreConditionCick))
                AppendScriptToCache(page, string.Format(@"$('#btnmorecondition').click(function(){{
                    var jo=$(this);
                    if(!jo.hasClass('morecondition_act')){{
                        {0}(true);//展开状态
                        jo.addClass('morecondition_act');

                    }}else{{
                        {0}(false);//收起状态
                        jo.removeClass('morecondition_act');
                    }}
                }})", onMoreConditionCick));

            // Returns the buttons; the click handlers are queued separately and attach by id.
            return html.ToString();
        }

        #endregion 通用查询按钮

        /// <summary>
        /// Renders a bt75 button whose click opens crm.ColumnSort.openSortDiag with the title, the
        /// resource type as an int and the template id. A non-blank cbFnName is added as a quoted
        /// fourth argument; for example "done" gives ...,templateId,'done'.
        /// </summary>
        public static string ColumnSort(WebViewPage page, string Id, string btnText, string diagTitle, CrmBizObjectType resourceType, int templateId, string cbFnName = "")
        {
            string htmlBtn = string.Format("<input type=\"button\" id=\"{0}\" class=\"bt75\" value=\"{1}\" />", Id, btnText);

            string jsBtn = string.Format("$('#{0}').click(function () {{crm.ColumnSort.openSortDiag('{1}', '{2}', {3}{4})}});", Id, diagTitle, (int)resourceType, templateId,string.IsNullOrWhiteSpace(cbFnName) ? "" : ",'"+cbFnName+"'");

            AppendScriptToCache(page, jsBtn);

            return htmlBtn;
        }

        #region 通用的重读流水号功能

        /// <summary>
        /// 通用的重读流水号功能
        /// page 请传递 this.ViewPage
        /// 注意：通常里Iframe中使用
        /// </summary>
        /// <param name="id">控件id</param>
        /// <param name="updateId">要刷新的目标文本id</param>
        /// <param name="coobject">资源类型</param>
        /// <returns></returns>
        public static string SerialNumberReload(WebViewPage page, string id, string updateId, CrmBizObjectType coobject, int flag)
        {
            // When no serial-number rule exists for this object type and flag, the method returns
            // an empty string and queues no script.
            var rule = new SerialNumberRuleManager(null).HasSeriaNumberRules(coobject, flag);
            if (!rule)
                return string.Empty;
            // The reload control is an icon element, not a button; the click handler below binds
            // to it by id.
            string iTag = string.Format(@"<i id=""{0}"" class=""iconfont toolbar-icon background-none icon_reload"" style=""vertical-align: middle;text-align:left;cursor:pointer;line-height:16px; ""></i>", id);

            // On click it sends a GET to the SerialNumberGenerate URL with coobject, which string
            // concatenation renders as the enum name, and flag. If the response has error set or
            // no value, the target input is cleared; otherwise it gets re.value.
            string html = "$('#" + id + "').click(function (){$.get(convertUrl('~/Common/SerialNumberGenerate/'),"
            + @" { coobject: '" + coobject + "',flag:" + flag + @" }, function (re) {if (re.error || !re.value) {$('#" + updateId + "').val('');}else{$('#" + updateId + "').val(re.value);}    });  });";

            AppendScriptToCache(page, html);

            return iTag;
        }

        #endregion 通用的重读流水号功能

        /// <summary>
        /// 用控件重构HTML编辑器
        /// </summary>
        /// <param name="controlId">控件ID</param>
        /// <param name="defaultVal">默认值(不能为空)</param>
        /// <param name="tabIndex">tab键位序</param>
        /// <param name="height">高度(如果这个高度比实际框架所能给的高度小，那么控件将会被挤出原来区域。该属性主要服务多对多框架。在对象路由框架中这个属性无效)</param>
        /// <param name="autoContainerWidth">是否自适应DIV宽度</param>
        /// <param name="width">autoContainerWidth=true，则width开始生效</param>
        /// <returns></returns>
        public static string HtmlEditor2(WebViewPage page, string controlId, string defaultVal, int tabIndex = 0, ContentTemplateType? templateType = null, int height = 200, bool autoContainerWidth = true, int width = -1, bool readonlyMode = false, bool isUseSampleConfig = false, bool isFocus = false)
        {
            // Desktop browsers get a KindEditor over a hidden textarea; devices detected as mobile
            // get a visible textarea with nicEditor.
            StringBuilder html = new StringBuilder(512);

            if (!Detection.IsMobileDev())
            {
                // The textarea is hidden because the editor renders in its place; it still carries
                // the name used when the form posts.
                html.AppendFormat("<textarea id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"display:none\">",
                                controlId, tabIndex);
                // A default of exactly "<p></p>" counts as empty. Other content goes through
                // LocalImageDecode and is then HTML-encoded so it sits in the textarea as text.
                html.Append(defaultVal == "<p></p>" ? "" : HttpUtility.HtmlEncode(Helper.LocalImageDecode(defaultVal)));
                html.Append("</textarea>");

                // Picks which global toolbar list is cloned below. The clone lets this editor
                // splice in extra items without changing the shared list.
                var config = isUseSampleConfig ? "KindEditor_config2" : "KindEditor_config1";
                // Whether the MobileRes module is valid for the current user's TypeID decides if
                // 'topicrec' is added to the toolbar.
                var hasMobileMobileRes = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.MobileRes, WebCurrentUserInfo.CurrentUserInfo.TypeID);
                var hasMobileRes = hasMobileMobileRes ? "true" : "false";
                // 'template' is spliced in at index 2 when a templateType is given, then
                // 'topicrec' at index 3, so when both apply topicrec lands right after template.
                // Width is '100%' when autoContainerWidth is true or width <= 0; for example
                // autoContainerWidth false with width 600 gives 600. A height of 0 or less falls
                // back to 200, and a missing templateType is sent as 0.
                var is_build_script = string.Format(@"

                var {0}_KindEditor_config={3}.clone();

                if({4}){{
                    {0}_KindEditor_config.splice(2,0,'template');
                }}
                if({8}){{
                   {0}_KindEditor_config.splice(3,0,'topicrec');
                }}
                var {0} = KindEditor.create('#{0}', {{
                    width: {1}, height: {2}, minHeight: {2}, resizeType: 1, useContextmenu: false, templateType:{5}, readonlyMode:{6}, fullscreenShortcut:false,
                    items: {0}_KindEditor_config, uploadJson:convertUrl('~/Handlers/EditorFileUploadHandler.ashx'),basePath:'{7}'
                }});

                globalLeakManager.add('{0}');

                ",
                                        controlId,
                                        autoContainerWidth || width <= 0 ? "'100%'" : width.ToString(),
                                        height > 0 ? height : 200,
                                        config,
                                        templateType.HasValue.ToString().ToLower(),
                                        templateType.HasValue ? (int)templateType.Value : 0,
                                        readonlyMode.ToString().ToLower(),
                                        ResourceRef.Url("~/Resources/kindeditor/"),
                                        hasMobileRes);

                // In both branches the editor is published as window[controlId]; with isFocus the
                // same statement also calls focus().
                if (isFocus)
                    is_build_script += " window['" + controlId + "']=" + controlId + ".focus();";
                else
                    is_build_script += " window['" + controlId + "']=" + controlId + ";";

                AppendScriptToCache(page, is_build_script);
            }
            else
            {
                // The mobile textarea is sized directly: width in px when above 0, otherwise 100%,
                // ignoring autoContainerWidth; height is used as given with no 200 fallback.
                html.AppendFormat("<textarea id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2};height:{3}px\">",
                              controlId, tabIndex, width > 0 ? width + "px" : "100%", height);
                html.Append(defaultVal == "<p></p>" ? "" : HttpUtility.HtmlEncode(Helper.LocalImageDecode(defaultVal)));
                html.Append("</textarea>");

                // nicEditor gets a fixed button list and maxHeight equal to height, and
                // panelInstance attaches it to the textarea. The icon path is concatenated into
                // the format string, not passed as a placeholder.
                var is_build_script = string.Format(@" var {0}=new nicEditor({{
                                                    iconsPath: '" + ResourceRef.ResourceUrl("niceditor/nicEditorIcons.gif") + @"',
                                                    maxHeight: {1},
                                                    buttonList: ['bold', 'italic', 'underline', 'left', 'center', 'right', 'justify', 'ol', 'ul', 'fontSize', 'fontFamily', 'fontFormat', 'image', 'upload', 'forecolor']
                                                }}).panelInstance('{0}');

                                            globalLeakManager.add('{0}');
                                            window['{0}']={0};

                                        ",
                                        controlId, height);

                AppendScriptToCache(page, is_build_script);
            }

            // Both branches return the textarea markup; only the queued script differs.
            return html.ToString();
        }

        /// <summary>
        /// 写入富文本信息为 HTML 页面 (HTML编辑器数据)
        /// </summary>
        /// <returns></returns>
        public static string htmlDisplayField(WebViewPage page, string controlId, string content, int? width = null)
        {
            StringBuilder html = new StringBuilder(512);
            // The content travels in a hidden textarea, encoded as text; the script widget then
            // displays it using the textarea id passed as taregtEl.
            html.AppendFormat("<textarea id=\"{0}\" name=\"{0}\" style=\"display:none\">", controlId);
            html.Append(HttpUtility.HtmlEncode(Helper.LocalImageDecode(content)));
            html.Append("</textarea>");

            // A null width becomes the string '100%', otherwise the number is written as is.
            var is_build_script = "new crm.widgets.htmlDisplayField({ taregtEl: '" + controlId + "', width: " + (width == null ? "'100%'" : width.Value.ToString()) + " });";

            AppendScriptToCache(page, is_build_script);

            return html.ToString();
        }

        /// <summary>
        /// 以 div 显示富文本信息 (HTML编辑器数据)
        /// </summary>
        public static string htmlDisplayField2(WebViewPage page, string controlId, string content, int? width = null)
        {
            StringBuilder html = new StringBuilder(512);
            // Unlike htmlDisplayField, no script is queued. The content is inserted after
            // LocalImageDecode without HTML encoding, so it renders as markup. A null width gives
            // 100%, otherwise the value in px.
            html.AppendFormat("<div id=\"{0}\"  style=\"height:auto;width:{1};overflow-y:hidden;overflow-x:auto;\" class=\"htmlcontent\">",
                              controlId, width == null ? "100%" : width.Value + "px");
            html.Append(Helper.LocalImageDecode(content));
            html.Append("</div>");

            return html.ToString();
        }

        #region 动态枚举------------------------------------

        /// <summary>
        /// Accepts an EnumType value or the name of one. A name is parsed with Enum.Parse, which
        /// throws for a name that isn't defined, and any other object type fails the string cast.
        /// </summary>
        private static ListAndTotalCount<EnumItemInfo<EnumType>> _GetEnumItemList(object enumType, bool? isOutEmployeeStyle = false, int? coTemplateId = null)
        {
            if (enumType is EnumType)
                return DynamicEnumManagerProvider.GetList(WebCurrentUserInfo.CurrentUserInfo, (EnumType)enumType, isOutEmployeeStyle, coTemplateId);

            var enumVal = (EnumType)Enum.Parse(typeof(EnumType), (string)enumType);
            return DynamicEnumManagerProvider.GetList(WebCurrentUserInfo.CurrentUserInfo, enumVal, isOutEmployeeStyle,coTemplateId);
        }
        /// <summary>
        /// 根据枚举类型获取该枚举类型的下拉数据
        /// </summary>
        /// <param name="enumType">"PubEnumType"或PubEnumType"</param>
        /// <returns></returns>
        public static ListAndTotalCount<EnumItemInfo<EnumType>> GetEnumItemList(object enumType, int? coTemplateId = null)
        {
            // The public form always asks for non-external employee styles.
            return _GetEnumItemList(enumType, false, coTemplateId);
        }

        /// <summary>
        /// Returns the display name used in the manage dialog title, for either an EnumType value
        /// or a name string.
        /// </summary>
        private static string _GetDynamicEnumTypeDisplayName(object enumType)
        {
            if (enumType is EnumType)
            {
                return EnumNameConvert.GetDynamicEnumTypeDisplayName((EnumType)enumType);
            }

            return EnumNameConvert.GetDynamicEnumTypeDisplayName((string)enumType);
        }
        /// <summary>
        /// 生成动态枚举列表(可编辑，可添加，可删除)
        /// </summary>
        /// <param name="id">控件Id</param>
        /// <param name="tabIndex">如果控件是VIEW内静态文本，那么要求tabIndex必须输入为0</param>
        /// <param name="defaultVal">默认值，如果控件是VIEW内静态文本，那么控件自动显示为默认值</param>
        /// <param name="isShowManageButton">是否显示管理按钮</param>
        /// <param name="annexList">附加项目</param>
        /// <param name="width">宽度</param>
        /// <param name="allowMulitSelect">是否可多项选择</param>
        /// <param name="isAllowEdit">是否允许直接输入</param>
        /// <param name="allowEmpty">可否为空 默认：false</param>
        /// <param name="allowcopy">可否复制 默认：false</param>
        /// <param name="emptyErrorMsg">如果为空的错误提示 默认：提示"必需选择或输入一项"</param>
        /// <local>必须引用common.common.js，引用枚举管理js，引用其他exform.js library 相关库在此不一一列出</local>
        private static string _ShowDynamicEnumList(WebViewPage page, object enumType, string controlId, int tabIndex, string defaultVal, bool isShowManageButton, string onChangeFnName, List<ZalvoLio.Common.Model.ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false, bool allowEmpty = true, bool allowcopy = false, bool disabled = false, string emptyErrorMsg = null, bool isManagePage = false, bool? isOutEmployeeStyle = false, int? coTemplateId = null)
        {
            StringBuilder html = new StringBuilder(512);
            // A fixed-width select; the multiple attribute is added only for multi-select. The
            // DropDownListBox script below is built on this element.
            html.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2}px\" {3}>",
                              controlId, tabIndex, width, allowMulitSelect ? "multiple=\"multiple\"" : "");

            //附加项(已被属性权限过滤的)
            if (annexList != null && annexList.Count > 0)
            {
                // Annex options come before the enum items and are marked annexItem="true"; their
                // text and value are inserted as given.
                foreach (ZalvoLio.Common.Model.ListItem item in annexList)
                {
                    html.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }
            //数据项
            var data_list = _GetEnumItemList(enumType, isOutEmployeeStyle, coTemplateId);
            // A null or empty list leaves only the annex options in the select.
            if (data_list != null && data_list.TotalCount > 0)
            {
                if (!allowMulitSelect)
                {
                    foreach (EnumItemInfo<EnumType> data in data_list.List)
                    {
                        var background = "";
                        // For Color enums, a Params["Color"] entry becomes an attribute-encoded
                        // backgroundColor attribute on the option; without it the option gets no
                        // extra attribute.
                        if (data.Type == EnumType.Color)
                            background = data.Params != null && data.Params.ContainsKey("Color") ? ("backgroundColor=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(data.Params["Color"])) + "\"") : "";
                        // In single-select mode an option is selected only when its ID equals
                        // defaultVal exactly.
                        if (defaultVal == data.ID)
                        {
                            html.AppendFormat("<option value=\"{1}\" selected=\"selected\" {2}>{0}</option>", HttpUtility.HtmlEncode(data.Name),
                                              HttpUtility.HtmlAttributeEncode(data.ID), background);
                        }
                        else
                        {
                            html.AppendFormat("<option value=\"{1}\" {2}>{0}</option>", HttpUtility.HtmlEncode(data.Name), HttpUtility.HtmlAttributeEncode(data.ID), background);
                        }
                    }
                }
                else
                {
                    // In multi-select mode defaultVal is a comma list. For example "2,5" selects
                    // the items with IDs "2" and "5"; the parts are not trimmed, so "2, 5" yields
                    // " 5", which only matches an ID that itself starts with a space.
                    List<string> defaults = string.IsNullOrEmpty(defaultVal) ? new List<string>() : defaultVal.Split(',').ToList<string>();
                    foreach (EnumItemInfo<EnumType> data in data_list.List)
                    {
                        var background = "";
                        if (data.Type == EnumType.Color)
                            background = data.Params != null && data.Params.ContainsKey("Color") ? ("backgroundColor=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(data.Params["Color"])) + "\"") : "";
                        if (defaults.Contains(data.ID))
                        {
                            html.AppendFormat("<option value=\"{1}\" selected=\"selected\" {2}>{0}</option>", HttpUtility.HtmlEncode(data.Name),
                                              HttpUtility.HtmlAttributeEncode(data.ID), background);
                        }
                        else
                        {
                            html.AppendFormat("<option value=\"{1}\" {2}>{0}</option>", HttpUtility.HtmlEncode(data.Name), HttpUtility.HtmlAttributeEncode(data.ID), background);
                        }
                    }
                }
            }

            //项目结束
            html.Append("</select>");

            // The display name is used in the manage dialog titles, with "管理" appended.
            var Eenumstype = _GetDynamicEnumTypeDisplayName(enumType);

            string managerButtonHtml = string.Empty;
            string managerOnClickFn = string.Empty; //自定义的操作要写在这里
            if (enumType is EnumType)
            {
                var enumVal = (EnumType)enumType;
                // A manage link is only built when enumType is an EnumType value, not a name
                // string. MailBizAdminDefaultFolder always gets one. Other types need
                // isShowManageButton and either isManagePage or an admin user.
                if (enumVal == EnumType.MailBizAdminDefaultFolder || (isShowManageButton && (isManagePage || WebCurrentUserInfo.CurrentUserInfo.IsAdmin)))
                {
                    managerButtonHtml = string.Format(@"<a class=""iconfont icon_enum_add"" id=""{0}_enum_m"" href=""javascript:void(0)"">管理选项</a>", controlId);

                    // These types are managed in the content-template manager dialog rather than
                    // the plain enum manager.
                    if (enumVal == EnumType.ProArchitecture || enumVal == EnumType.ProColleagueDivision || enumVal == EnumType.ProColleagueType || enumVal == EnumType.ProCreateOrgScale || enumVal == EnumType.ProCustomerNature || enumVal == EnumType.SolutionTypeStyle || enumVal == EnumType.TaskType)
                    {
                        managerOnClickFn = string.Format("crm.Enum.openContentTemplateManagerDlg('{0}管理', {1},{2}_cb)", Eenumstype, (int)enumVal, controlId);
                    }
                    else if (enumVal == EnumType.CustomerType)
                    {
                        managerOnClickFn = "crm.Customer.showCustomerTemplateDlg()";
                    }
                    else if (enumVal == EnumType.ActionType)
                    {
                        managerOnClickFn = "crm.Action.showAssessTemplateDlg()";
                    }
                    else if (enumVal == EnumType.EmployStyle && isOutEmployeeStyle.HasValue && isOutEmployeeStyle.Value)
                    {
                        // For external employee styles the dialog title is fixed to "客户类型" and the
                        // fourth argument is 'true'.
                        managerOnClickFn = string.Format("crm.Enum.openManagerDlg('{0}管理', {1},{2}_cb,'{3}')", "客户类型", (int)enumVal, controlId, true.ToString().ToLower());
                    }
                    else
                    {
                        if (enumVal == EnumType.ExpenseType || enumVal == EnumType.Region)
                        {
                            // ExpenseType and Region pass a positive coTemplateId as a fifth
                            // argument, after an empty fourth one; without one they use the plain
                            // three-argument call.
                            if (coTemplateId.HasValue && coTemplateId.Value > 0)
                                managerOnClickFn = string.Format("crm.Enum.openManagerDlg('{0}管理', {1},{2}_cb,'',{3})", Eenumstype, (int)enumVal, controlId, coTemplateId.Value);
                            else
                                managerOnClickFn = string.Format("crm.Enum.openManagerDlg('{0}管理', {1},{2}_cb)", Eenumstype, (int)enumVal, controlId);
                        }
                        else
                            managerOnClickFn = string.Format("crm.Enum.openManagerDlg('{0}管理', {1},{2}_cb)", Eenumstype, (int)enumVal, controlId);
                    }

                }
            }

            // With empty allowed, no validater is emitted. Otherwise the default message is
            // "必需选择或输入一项"; a custom message is escaped for the single-quoted literal.
            string emptyOption = allowEmpty ? string.Empty : ",validater:{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "必需选择或输入一项" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'}";

            StringBuilder build_js = new StringBuilder(512);
            // readonly is the inverse of isAllowEdit and nocopy the inverse of allowcopy. The
            // manage link HTML goes into listExtArea as a single-quoted string. A value option is
            // only written for a non-blank defaultVal, escaped for JSON.
            build_js.AppendFormat("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},isMultiSelect:{2},readonly:{3},nocopy:{8},disabled:{9},listExtArea:'{4}'{5}{6}{7}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, width, allowMulitSelect.ToString().ToLower(), (!isAllowEdit).ToString().ToLower(), managerButtonHtml, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName,
                string.IsNullOrWhiteSpace(defaultVal) ? "" : ",value:'" + defaultVal.ReplaceJsonEscapeChar() + "'", emptyOption, (!allowcopy).ToString().ToLower(), disabled.ToString().ToLower());

            // Emitted whenever isShowManageButton is true, independent of whether the link was
            // rendered. {id}_cb hands the rows returned by the dialog to crm.Enum.reload together
            // with this widget, and the link click runs the chosen open call.
            if (isShowManageButton)
            {
                build_js.AppendFormat("var {0}_cb=function(enumRows){{crm.Enum.reload(enumRows,{0});}};\r\n", controlId);
                build_js.AppendFormat("$('#{0}_enum_m').click(function(){{ {1} }});\r\n", controlId, managerOnClickFn);
            }

            // The script is queued and only the select markup is returned.
            AppendScriptToCache(page, build_js.ToString());
            return html.ToString();
        }

        #region -ShowDynamicEnumList----

        public static string ShowDynamicEnumList(WebViewPage page, EnumType enumType, string controlId, int tabIndex, string defaultVal, bool isShowManageButton, string onChangeFnName, List<ZalvoLio.Common.Model.ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false, bool allowEmpty = true, bool allowcopy = false, bool disabled = false, string emptyErrorMsg = null)
        {
            // Full public form; manage-page mode, external employee style and template id keep
            // their defaults.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, isShowManageButton, onChangeFnName, annexList, width, allowMulitSelect, isAllowEdit, allowEmpty, allowcopy, disabled, emptyErrorMsg);
        }

        public static string ShowDynamicEnumList(WebViewPage page, EnumType enumType, string controlId, int tabIndex, string defaultVal, bool isShowManageButton, List<ZalvoLio.Common.Model.ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // No onchange handler; validation, copy and disabled options keep their defaults.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, isShowManageButton, null, annexList, width, allowMulitSelect, isAllowEdit);
        }

        public static string ShowDynamicEnumList(WebViewPage page, EnumType enumType, string controlId, int tabIndex, string defaultVal, List<ZalvoLio.Common.Model.ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // The manage button is requested, so the link appears for admins.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, true, null, annexList, width, allowMulitSelect, isAllowEdit);
        }

        public static string ShowDynamicEnumList(WebViewPage page, EnumType enumType, string controlId, int tabIndex, string defaultVal, string onChangeFnName, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // The manage button is requested and an onchange function is given, with no annex
            // options.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, true, onChangeFnName, null, width, allowMulitSelect, isAllowEdit);
        }

        public static string ShowDynamicEnumList(WebViewPage page, EnumType enumType, string controlId, int tabIndex, string defaultVal, bool isShowManageButton, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false, bool isManagePage = false)
        {
            // The only public overload that passes isManagePage, which shows the manage link to
            // non-admins as well.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, isShowManageButton, null, null, width, allowMulitSelect, isAllowEdit, true, false, false, null, isManagePage);
        }

        public static string ShowDynamicEnumList(WebViewPage page, EnumType enumType, string controlId, int tabIndex, string defaultVal, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // The simplest form: manage button requested, no onchange handler and no annex
            // options.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, true, null, null, width, allowMulitSelect, isAllowEdit);
        }

        #endregion

        #endregion
    }
}
