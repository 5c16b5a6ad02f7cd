/*
 * Builds HTML markup and matching client script for dropdown selectors in server-rendered views:
 * quarter, weekday, week-of-month, personal-group and form-template lists, plus popup tree
 * pickers. A Helper class rewrites image paths inside HTML content. Each widget method returns
 * only its markup and passes its initialization script to AppendScriptToCache on the page. The
 * cached script then finds the element by the same controlId, so both must reach the rendered
 * page. The PopupTree overloads all end in GetTreeControlStr or GetTreeControlStr1. These look up
 * the tree type info, resolve a display name for a preset value, and emit a text input plus a
 * DropDownListBox whose drop-down opens the TreeList page in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Common.Web;
using ZalvoLio.Common.Model;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.TreeManage;
using System.Text.RegularExpressions;
namespace ZalvoLio.Common.UIControls
{
    /// <summary>
    /// Aspx新版视图使用的下拉列表控件
    /// </summary>
    public static partial class CrmCommonWidgets
    {
        /// <summary>
        /// 创建季度下拉列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId">列表ID</param>
        /// <param name="tabIndex">linkIndex</param>
        /// <param name="defaultVal">1|2|3|4, 默认null时为当前季度</param>
        /// <param name="onChangeFnName"></param>
        /// <param name="annexList"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static string ShowQuarterSelectList(WebViewPage page, string controlId, int tabIndex, int? defaultVal, string onChangeFnName = "", List<ListItem> annexList = null, int width = 132, bool disabled = false)
        {
            // The select gets controlId as both id and name. The form posts the choice under that
            // name, and the script later finds the element by that id.
            StringBuilder sbuiler = new StringBuilder(512);
            sbuiler.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                // Annex items come before the generated options and are marked annexItem="true".
                // Their text and value are written exactly as supplied.
                foreach (ListItem item1 in annexList)
                {
                    sbuiler.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item1.Text, item1.Value);
                }
            }

            // Without a default, the current month picks the quarter. For example, month 8 falls
            // in 7..9, so defaultVal becomes 3. The four ranges together cover months 1 to 12, so
            // a value is set on this path.
            if (defaultVal == null)
            {
                DateTime now = DateTime.Now;
                if (now.Month >= 1 && now.Month <= 3)
                {
                    defaultVal = 1;
                }

                if (now.Month >= 4 && now.Month <= 6)
                {
                    defaultVal = 2;
                }

                if (now.Month >= 7 && now.Month <= 9)
                {
                    defaultVal = 3;
                }

                if (now.Month >= 10 && now.Month <= 12)
                {
                    defaultVal = 4;
                }
            }

            // Index i holds the label of quarter i+1, and i+1 is what the option posts as its
            // value.
            string[] FirstDayOfQuarter = new string[] { "第一季度", "第二季度", "第三季度", "第四季度" };

            for (int i = 0; i < 4; i++)
            {
                // A default outside 1..4, such as 0 or 5, matches none of the four options, so no
                // option carries the selected attribute.
                if (defaultVal == i + 1)
                {
                    sbuiler.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", FirstDayOfQuarter[i],(i+1));
                }
                else
                {
                    sbuiler.AppendFormat("<option value=\"{1}\">{0}</option>", FirstDayOfQuarter[i], (i+ 1));
                }
            }
            sbuiler.Append("</select>");

            // In the format string, doubled braces become literal JS braces. A width of 0 or less
            // is written as '' instead of a number. The onchange entry is added only when a
            // function name is given. disabled is lowercased so it reads as a JS boolean literal.
            // For example, controlId "q", width 132, no handler and not disabled give var q=new
            // crm.widgets.DropDownListBox({id:'q',width:132,disabled:false}).
            StringBuilder scriptBuilder = new StringBuilder(256);

            /*{1}:宽度*/
            scriptBuilder.AppendFormat(
            @"var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2},disabled:{3}}});window['{0}']={0};globalLeakManager.add('{0}');
" , controlId, width > 0 ? width.ToString() : "''", string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName, disabled.ToString().ToLower());

            // The script is stored on the page, not returned. The caller receives only the select
            // markup.
            AppendScriptToCache(page, scriptBuilder.ToString());

            return sbuiler.ToString();
        }

        /// <summary>
        /// 创建星期下拉列表（起始日为星期一）
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId">列表ID</param>
        /// <param name="tabIndex">linkIndex</param>
        /// <param name="defaultVal">1|2|3|4|5|6|0, 即（星期一|星期二|星期三|星期四|星期五|星期六|星期日）</param>
        /// <param name="annexList"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static string ShowWeekSelectList(WebViewPage page, string controlId, int tabIndex, int? defaultVal, string onChangeFnName = "", List<ListItem> annexList = null, int width = 132, bool disabled = false)
        {
            StringBuilder sbuiler = new StringBuilder(512);
            sbuiler.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (ListItem item1 in annexList)
                {
                    sbuiler.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item1.Text, item1.Value);
                }
            }

            // The labels run Monday to Sunday, and the parallel FirstDayValue array gives each its
            // posted value. Sunday is listed last but posts 0, so index 6 pairs "星期日" with 0.
            string[] FirstDayOfQuarter = new string[] { "星期一", "星期二", "星期三", "星期四", "星期五", "星期六", "星期日" };
            int[] FirstDayValue = new int[] { 1, 2, 3, 4, 5, 6, 0 };
            for (int i = 0; i < 7; i++)
            {
                // A null default leaves every weekday unselected. A value such as 3 selects the
                // third entry, because FirstDayValue[2] is 3.
                if (defaultVal != null && defaultVal == FirstDayValue[i])
                {
                    sbuiler.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", FirstDayOfQuarter[i], FirstDayValue[i]);
                }
                else
                {
                    sbuiler.AppendFormat("<option value=\"{1}\">{0}</option>", FirstDayOfQuarter[i], FirstDayValue[i]);
                }
            }
            sbuiler.Append("</select>");

            StringBuilder scriptBuilder = new StringBuilder(256);
            // Unlike the quarter list, width is written unchanged here, so a width of 0 yields
            // width:0 in the options object.
            scriptBuilder.AppendFormat(
            @"var {0}=new crm.widgets.DropDownListBox({{id:'{0}',disabled:{3},width:{1}{2}}});window['{0}']={0};globalLeakManager.add('{0}');
", controlId, width, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName, disabled.ToString().ToLower());

            AppendScriptToCache(page, scriptBuilder.ToString());

            return sbuiler.ToString();
        }

        /// <summary>
        /// 周次下拉列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId">列表ID</param>
        /// <param name="tabIndex">linkIndex</param>
        /// <param name="defaultVal">周次数,0~5,默认null时为当周所对应的周数</param>
        /// <param name="currentDT">生成列表依据日期</param>
        /// <param name="annexList"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static string ShowWeekCountSelectList(WebViewPage page, string controlId, int tabIndex, int? defaultVal, DateTime? currentDT, string onChangeFnName = "", List<ListItem> annexList = null, int width = 132)
        {
            StringBuilder sbuiler = new StringBuilder(512);
            sbuiler.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
       
            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (ListItem item1 in annexList)
                {
                    sbuiler.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item1.Text, item1.Value);
                }
            }


            // A missing default is filled from today's week through CurrentWeek, even when
            // currentDT names another month.
            DateTime today = DateTime.Now;
            if (defaultVal == null)
            {
                defaultVal = today.CurrentWeek();
            }

            //周次数量
            int weekCount = today.WeekCount();
            if (currentDT != null)
            {
                weekCount = currentDT.Value.WeekCount();
            }

            // The date the labels are built from follows the same choice: currentDT when present,
            // else today.
            DateTime listDT = currentDT ?? today;

            // Options are numbered from 1 to weekCount. Each label joins the week number, as
            // converted by NumberToChineseNumber, with the text WeekDayRange returns for listDT's
            // year, month and that week.
            for (int i = 1; i <= weekCount; i++)
            {
                if (defaultVal == i)
                {
                    sbuiler.AppendFormat("<option value=\"{1}\" selected=\"selected\">第{0}周({2})</option>", i.NumberToChineseNumber(), i, listDT.Year.WeekDayRange(listDT.Month, i));
                }
                else
                {
                    sbuiler.AppendFormat("<option value=\"{1}\">第{0}周({2})</option>", i.NumberToChineseNumber(), i, listDT.Year.WeekDayRange(listDT.Month, i));
                }
            }
            sbuiler.Append("</select>");



            // This script passes no disabled flag, so the widget keeps whatever default
            // DropDownListBox uses.
            StringBuilder scriptBuilder = new StringBuilder(256);
         
            /*{1}:宽度*/
            scriptBuilder.AppendFormat(
            @"var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2}}});window['{0}']={0};globalLeakManager.add('{0}');
"
, controlId, width, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName);

            AppendScriptToCache(page, scriptBuilder.ToString());

            return sbuiler.ToString(); ;
        }
      
        /// <summary>
        /// 常用人组列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="t">常用人组类型</param>
        /// <param name="controlId"></param>
        /// <param name="tabIndex"></param>
        /// <param name="defaultItem"></param>
        /// <param name="isShowManageButton"></param>
        /// <param name="onChangeFnName"></param>
        /// <param name="annexList"></param>
        /// <param name="width"></param>
        /// <param name="allowMulitSelect"></param>
        /// <param name="isAllowEdit"></param>
        /// <param name="allowEmpty"></param>
        /// <returns></returns>
        public static string ShowCommonPersonalGroupList(WebViewPage page
            , CommonPersonalGroupType t, string controlId, int tabIndex, int? defaultItem = null
            , bool isShowManageButton = true
            , string onChangeFnName = null
            , List<ListItem> annexList = null, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false, bool allowEmpty = true) {
            // For the Task group type the method returns at once. It builds a dynamic enum list of
            // EnumType.AssignOwnerByMySubordinate instead, so defaultItem and isShowManageButton
            // have no effect for Task.
            if(t == CommonPersonalGroupType.Task) {
                return _ShowDynamicEnumList(page, EnumType.AssignOwnerByMySubordinate, controlId, tabIndex, string.Empty, false, onChangeFnName, annexList, width, allowMulitSelect, isAllowEdit, allowEmpty, false, false, null, false, false, null);
            }
            string title = "常用人组";
            StringBuilder sbuiler = new StringBuilder(512);
            // Here the width is also set as an inline pixel style on the select, besides the width
            // passed to the script.
            sbuiler.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2}px\">", controlId, tabIndex, width);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (ListItem item1 in annexList)
                {
                    sbuiler.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item1.Text, item1.Value);
                }
            }

            ListAndTotalCount<PersonalGroupInfo> list = null;

            try
            {
                // Groups of type t are loaded for the current user. Any exception from the manager
                // leaves the method, and no markup or script is produced.
                list = new CommonPersonalGroupManager(WebCurrentUserInfo.CurrentUserInfo).GetList(t);
            }
            catch { throw; }
 
            // When no groups come back, the select holds only the annex items.
            if (list != null && list.TotalCount > 0)
            {
                foreach (PersonalGroupInfo info in list.List)
                {
                    // Selection rules: an explicit defaultItem selects the group whose ID matches
                    // it. Only when defaultItem is null are groups flagged IsDefault selected. A
                    // defaultItem matching no ID selects nothing. Group names are HTML-encoded
                    // before being written.
                    if (defaultItem != null && defaultItem == info.ID)
                    {
                        sbuiler.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", System.Web.HttpUtility.HtmlEncode(info.GroupName), info.ID);
                    }
                    else if (defaultItem == null && info.IsDefault)
                    {
                        sbuiler.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", System.Web.HttpUtility.HtmlEncode(info.GroupName), info.ID);
                    }
                    else
                    {
                        sbuiler.AppendFormat("<option value=\"{1}\">{0}</option>", System.Web.HttpUtility.HtmlEncode(info.GroupName), info.ID);
                    }
                }
            }
            sbuiler.Append("</select>");

            string txtExtArea = "";
            string onExtAreaClick = "";

            if (isShowManageButton)
            {

                // The manage link gets the id controlId + "_enum_m". The click binding added later
                // in the script looks the link up by this id.
                txtExtArea = string.Format("<a class=\"iconfont icon_enum_add\" id=\"{0}_enum_m\" href=\"javascript:void(0)\">管理{1}</a>", controlId, title);

                // The dialog receives the function controlId_cb, which the script defines further
                // down only when the manage button is shown.
                onExtAreaClick = string.Format("crm.Enum.openCommonPersonalGroupManagerDlg({0}_cb)", controlId);

            }

            StringBuilder scriptBuilder = new StringBuilder(512);

            /*{1}:宽度*/
            string validatePare = allowEmpty ? string.Empty : ",validater:{allowEmpty:false,emptyErrMsg:'必需选择或输入一项'}";

            // readonly is the inverse of isAllowEdit. The manage link HTML is placed inside a
            // single-quoted JS string, which works because the anchor uses only double quotes.
            // value is written only when defaultItem has a value, for example ,value:'5'.
            scriptBuilder.AppendFormat(
            @"var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},isMultiSelect:{2},readonly:{3},listExtArea:'{4}'{5}{6}{7}}});window['{0}']={0};globalLeakManager.add('{0}');
"
, controlId, width, allowMulitSelect ? "true" : "false", isAllowEdit ? "false" : "true", txtExtArea, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName, defaultItem.HasValue ? ",value:'" + defaultItem + "'" : "", validatePare);


            if (isShowManageButton)
            {

                // The callback re-posts for group data, passing t's enum name as the query value.
                // When the response has no error, it reloads the widget with res.value so new or
                // renamed groups appear.
                scriptBuilder.AppendFormat(
            @"var {0}_cb=function(enumRows){{
                        $.post(convertUrl('~/Common/PersonalGroupDataList/?t={1}'),null,function(res){{
                            if(!res.error) {{
                                crm.Enum.reload(res.value,{0})
                            }}

                        }},'JSON')
                }};", controlId, t.ToString());

                // The click on the manage link is bound by id and runs the dialog call built
                // above. It is emitted after the callback definition in the same script block.
                scriptBuilder.AppendFormat(
            @"
$('#{0}_enum_m').click(function(){{ {1} }});
", controlId, onExtAreaClick);
            }


            AppendScriptToCache(page, scriptBuilder.ToString());

            return sbuiler.ToString();
        }


        /// <summary>
        /// 表单模板使用列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId"></param>
        /// <param name="tabIndex"></param>
        /// <param name="defaultVal"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static string ShowModelUseFormList(WebViewPage page, CrmBizObjectType type, string curUserId, string controlId, int tabIndex, string defaultVal, List<ListItem> annexList, int width = 132)
        {


            StringBuilder sbuiler = new StringBuilder(512);
            sbuiler.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2}px\">", controlId, tabIndex,width);

            // Forms come back as a DataTable filtered by type through GetFormListForComboxByRight.
            // Its rows must have ID and Name columns.
            var list = new FormManage(WebCurrentUserInfo.CurrentUserInfo).GetFormListForComboxByRight(type, "");
            if (annexList != null && annexList.Count > 0)
            {
                // In this list the annex items carry no annexItem flag, and their text and value
                // are written unencoded.
                foreach (ListItem item1 in annexList)
                {
                    sbuiler.AppendFormat("<option value=\"{0}\">{1}</option>", item1.Value, item1.Text);
                }
            }

            foreach (System.Data.DataRow row in list.Rows)
            {

                // The default is matched by exact, case-sensitive string equality against the
                // row's ID. A null defaultVal matches no row. IDs are attribute-encoded and names
                // HTML-encoded.
                if (row["ID"].ToString().Equals(defaultVal))
                {
                    sbuiler.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", System.Web.HttpUtility.HtmlAttributeEncode(row["ID"].ToString()), System.Web.HttpUtility.HtmlEncode(row["Name"].ToString()));
                }
                else
                {
                    sbuiler.AppendFormat("<option value=\"{0}\">{1}</option>", System.Web.HttpUtility.HtmlAttributeEncode(row["ID"].ToString()), System.Web.HttpUtility.HtmlEncode(row["Name"].ToString()));
                }
            }

            sbuiler.Append("</select>");

            StringBuilder scriptBuilder = new StringBuilder(512);

            /*{1}:宽度*/
            scriptBuilder.AppendFormat(
            @"var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},readonly:false,nocopy:true,disabled:false,isSearch:true}});window['{0}']={0};globalLeakManager.add('{0}');
"
, controlId, width);


            AppendScriptToCache(page, scriptBuilder.ToString());

            return sbuiler.ToString();
        }


        /// <summary>
        /// [编辑时使用:通用类型树]
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId"></param>
        /// <param name="type"></param>
        /// <param name="tabindex"></param>
        /// <param name="width"></param>
        /// <param name="coTempletId">0:系统模板0 ; >0：微客户。 不传的话，就为系统模板1</param>
        /// <param name="onchange"></param>
        /// <param name="disabledTemplateifferentNode"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="disabledNodes"></param>
        /// <param name="isManagePage">是否管理页模式</param>
        /// <returns></returns>
        public static string PopupTree(WebViewPage page, string controlId, TreeType type
            , int tabindex, int width = 132, int coTempletId = 1, string onchange = ""
            , bool disabledTemplateifferentNode = false, bool allowEmpty = true, string disabledNodes = "", bool isManagePage = false, bool readOnly = true, string controlName = "")
        {
            // This overload has no preset value or text, so the input starts empty. Its readOnly
            // and controlName settings pass straight through.
            return GetTreeControlStr(page, controlId, type, tabindex, width
                , coTempletId, "", "", onchange, disabledTemplateifferentNode, allowEmpty
                , disabledNodes, "", false, true, isManagePage, readOnly, controlName);
        }

        /// <summary>
        /// [编辑时使用:通用类型树]
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId"></param>
        /// <param name="type"></param>
        /// <param name="tabindex"></param>
        /// <param name="defaultValue"></param>
        /// <param name="width"></param>
        /// <param name="coTempletId"></param>
        /// <param name="onchange"></param>
        /// <param name="disabledTemplateifferentNode"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="isModel"></param>
        /// <param name="isManagePage">是否管理页模式</param>
        /// <returns></returns>
        public static string PopupTree(WebViewPage page, string controlId, TreeType type
            , int tabindex, string defaultValue, int width = 132, int coTempletId = 1, string onchange = ""
            , bool disabledTemplateifferentNode = false, bool allowEmpty = true, bool isModel = true, bool isManagePage = false)
        {
            // Only defaultValue is given, so GetTreeControlStr looks up the node's name itself.
            // The null disabledNodes becomes an empty disabledNodes in the URL, and the null
            // errorMsg is replaced by the default message.
            return GetTreeControlStr(page, controlId, type, tabindex, width
                , coTempletId, defaultValue, "", onchange, disabledTemplateifferentNode, allowEmpty,
                null, null, false, isModel, isManagePage);
        }


        /// <summary>
        /// [编辑时使用:通用类型树 （编辑时权限始终是silver,所以没有DisabledTemplateifferentNode参数,而是用defaultValue和defaultText的值来进行判断初始时候是否允许修改 ）]
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId"></param>
        /// <param name="type"></param>
        /// <param name="tabindex"></param>
        /// <param name="defaultValue"></param>
        /// <param name="defaultText"></param>
        /// <param name="width"></param>
        /// <param name="coTempletId"></param>
        /// <param name="onchange"></param>
        /// <returns></returns>
        public static string PopupTree(WebViewPage page, string controlId, TreeType type
            , int tabindex, string defaultValue, string defaultText, int width = 132, int coTempletId = 1, string onchange = ""
            , bool disabledTemplateifferentNode = false)
        {
            // allowEmpty is fixed to true here, so no validater is emitted whatever the caller
            // passes.
            return GetTreeControlStr(page, controlId, type, tabindex, width
                , coTempletId, defaultValue, defaultText
                , onchange, disabledTemplateifferentNode, true, "");
        }

        /// <summary>
        /// [编辑时使用:通用类型树]
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId"></param>
        /// <param name="type"></param>
        /// <param name="defaultValue"></param>
        /// <param name="defaultText"></param>
        /// <param name="tabindex"></param>
        /// <param name="width"></param>
        /// <param name="coTempletId"></param>
        /// <param name="onchange"></param>
        /// <param name="allowEmpty">是否可以为空</param>
        /// <param name="errorMsg">为空时错误提示文字。对编辑示图有效</param>
        /// <param name="disabled">是否允许编辑</param>
        /// <returns></returns>
        public static string PopupTree(WebViewPage page, string controlId, TreeType type
            , string defaultValue, string defaultText, int tabindex, int width = 132, int coTempletId = 1, string onchange = ""
            , bool disabledTemplateifferentNode = false, bool allowEmpty = true, string errorMsg = "", string disabledNodes = "", bool disabled = false)
        {
            // This overload is told apart from the previous one by position: defaultValue and
            // defaultText come before tabindex.
            return GetTreeControlStr(page, controlId, type, tabindex, width, coTempletId, defaultValue, defaultText
                , onchange, disabledTemplateifferentNode, allowEmpty, disabledNodes, errorMsg, disabled);
        }

        /// <summary>
        /// [编辑时使用:通用类型树，可指定弹出窗口的尺寸]
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId"></param>
        /// <param name="type"></param>
        /// <param name="defaultValue"></param>
        /// <param name="defaultText"></param>
        /// <param name="tabindex"></param>
        /// <param name="width">DropDownListBox的宽度</param>
        /// <param name="modalWidth">模态窗口的宽度</param>
        /// <param name="modalHeight"></param>
        /// <param name="coTempletId"></param>
        /// <param name="onchange"></param>
        /// <param name="allowEmpty">是否可以为空</param>
        /// <param name="errorMsg">为空时错误提示文字。对编辑示图有效</param>
        /// <param name="disabled">是否允许编辑</param>
        /// <returns></returns>
        public static string PopupTree(WebViewPage page, string controlId, TreeType type
            , string defaultValue, string defaultText, int tabindex, int width = 132, int modalWidth = 600, int modalHeight = 500, int coTempletId = 1, string onchange = ""
            , bool disabledTemplateifferentNode = false, bool allowEmpty = true, string errorMsg = "", string disabledNodes = "", bool disabled = false)
        {
            // This overload uses the variant that takes the dialog's width and height instead of
            // the fixed 600 by 500.
            return GetTreeControlStr1(page, controlId, type, tabindex, width, modalWidth, modalHeight, coTempletId, defaultValue, defaultText
                , onchange, disabledTemplateifferentNode, allowEmpty, disabledNodes, errorMsg, disabled);
        }

        /// <summary>
        /// [编辑时使用:通用类型树，可指定弹出窗口的尺寸和选择方式（系统模板1）]
        /// </summary>
        /// <param name="checkModel">OnlySelectLeaf：有下级的节点作为不可选节点（disabledNodes）交给树页</param>
        public static string PopupTree(WebViewPage page, string controlId, TreeType type
            , string defaultValue, string defaultText, int tabindex, int width, int modalWidth, int modalHeight, CheckModel checkModel, string onchange = ""
            , bool disabledTemplateifferentNode = false, bool allowEmpty = true, string errorMsg = "", string disabledNodes = "", bool disabled = false)
        {
            // OnlySelectLeaf disables every node that has children. The tree for template 1 is
            // loaded, each distinct ParentID is gathered, and any TypeID among those parents is
            // kept. For rows A(parent 0), B(parent A), C(parent B), the parents are {0,A,B}, so A
            // and B become disabled. A caller value of "X" then gives "X,A,B".
            if (checkModel == CheckModel.OnlySelectLeaf)
            {
                TreeTypeInfo typeInfo = TreeCommonManager.GetTreeTypeInfo(WebCurrentUserInfo.CurrentUserInfo, type, 1, false);
                System.Data.DataTable dt = new TreeCommonManagerDAL().SelectList(typeInfo, WebCurrentUserInfo.CurrentUserInfo.TypeID);
                List<string> parents = dt.Rows.Cast<System.Data.DataRow>().Select(r => r["ParentID"].ToString()).Distinct().ToList();
                List<string> nodes = dt.Rows.Cast<System.Data.DataRow>().Select(r => r["TypeID"].ToString()).Where(parents.Contains).ToList();
                if (!string.IsNullOrEmpty(disabledNodes))
                {
                    nodes.Insert(0, disabledNodes);
                }
                disabledNodes = string.Join(",", nodes);
            }
            // The int literal 1 fills coTempletId. An int other than 0 does not convert to
            // CheckModel, so this call binds to the modal-size overload and does not call back
            // into this one.
            return PopupTree(page, controlId, type, defaultValue, defaultText, tabindex, width, modalWidth, modalHeight, 1
                , onchange, disabledTemplateifferentNode, allowEmpty, errorMsg, disabledNodes, disabled);
        }


        /// <summary>
        /// [框架使用的类型树列表：产品类别，类别公共选择框，地区类别]
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId"></param>
        /// <param name="type"></param>
        /// <param name="tabindex"></param>
        /// <param name="width"></param>
        /// <param name="coTempletId"></param>
        /// <param name="defaultTypeId"></param>
        /// <param name="defaultText"></param>
        /// <param name="onchange"></param>
        /// <param name="disabledTemplateifferentNode"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="errorMsg"></param>
        /// <param name="disabled"></param>
        /// <returns>input string</returns>
        private static string GetTreeControlStr(WebViewPage page, string controlId
           , TreeType type, int tabindex, int width, int coTempletId, string defaultTypeId
           , string defaultText, string onchange = "", bool disabledTemplateifferentNode = false, bool allowEmpty = true, string disabledNodes = "", string errorMsg = "", bool disabled = false, bool isModel = true, bool isManagePage = false, bool readOnly = true, string controlName = "")
        {
            // The tree type info provides the dialog title's DisplayName and the table used for
            // the node name lookup.
            TreeTypeInfo typeInfo = TreeCommonManager.GetTreeTypeInfo(WebCurrentUserInfo.CurrentUserInfo, type, coTempletId, false);

            // The node name is read from storage only when an id is preset and no text was given.
            // With an id of "12" and blank text, the input shows the name stored for node 12.
            if(!string.IsNullOrWhiteSpace(defaultTypeId) && string.IsNullOrWhiteSpace(defaultText)) {
                defaultText = new TreeCommonManagerDAL().SelectNodeName(typeInfo, defaultTypeId);
            }

            // The fallback message only appears in the validater, which is emitted when allowEmpty
            // is false.
            if(string.IsNullOrEmpty(errorMsg)) {
                errorMsg = "此项不能为空。";
            }

            // A blank controlName falls back to controlId, so the input posts under its id.
            if(string.IsNullOrEmpty(controlName)) {
                controlName = controlId;
            }

            // The returned markup is a plain text input holding the raw type id. The
            // DropDownListBox in the script is built over it by id.
            string txtPrefix = string.Format(@"<input type=""text"" id=""{0}"" name=""{1}"" tabindex=""{2}"" value=""{3}""/>"
               , controlId, controlName, tabindex, defaultTypeId);

            // The script names the widget drpTree + controlId. On drop-down it opens the TreeList
            // page through top.crm.widgets.Dialog, using showModal when isModel is true and show
            // otherwise, and passes the dialog's result to selectValue. In the URL,
            // DisabledTemplateifferentNode is lowercased but isManagePage uses bool.ToString(),
            // giving "True" or "False". An empty onchange becomes null. allowEmpty true gives
            // validater:null, and false gives {allowEmpty:false,emptyErrMsg:'此项不能为空。'} when no
            // message was passed. defaultText goes through ReplaceJsonEscapeChar before it is
            // placed in quotes.
            string txtTreeScript = string.Format(@"
                var drpTree{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',width:{1}, value:'{4}', text:'{5}',allowClear:true,isPopSelect:true, onDropDown:function(){{


                        top.crm.widgets.Dialog.{9}({{//showModal
                            url: '{2}', title:'{3}', width: 600, height: 500, maximized: false, callback:function(objArg){{

                                drpTree{0}.selectValue(objArg);
                            }}
                        }});
                    }},
                    onchange:{6},
                    validater:{7},
                    disabled:{8},
                    readonly:{10}
                }});
                window['{0}']=drpTree{0}; globalLeakManager.add('{0}');
                "
               , controlId, width, ResourceRef.Url(@"~/Common/TreeList/?type=" + (int)type + "&coTempletId=" + coTempletId
               + "&DisabledTemplateifferentNode=" + disabledTemplateifferentNode.ToString().ToLower() + "&disabledNodes=" + disabledNodes + "&isManagePage=" + isManagePage), "选择" + typeInfo.DisplayName, defaultTypeId, defaultText.ReplaceJsonEscapeChar()
               , string.IsNullOrWhiteSpace(onchange) ? "null" : onchange, allowEmpty ? "null" : "{allowEmpty:" + allowEmpty.ToString().ToLower() + ",emptyErrMsg:'" + errorMsg + "'}"
               , disabled.ToString().ToLower(),isModel?"showModal":"show", readOnly.ToString().ToLower());

            // As with the list widgets, the script is cached on the page and only the input markup
            // is returned.
            AppendScriptToCache(page, txtTreeScript);

            return txtPrefix;
        }


        /// <summary>
        /// [框架使用的类型树列表：产品类别，类别公共选择框，地区类别]
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId"></param>
        /// <param name="type"></param>
        /// <param name="tabindex"></param>
        /// <param name="width">DropDownListBox的宽度</param>
        /// <param name="modalWidth">模态窗口的宽度</param>
        /// <param name="modalHeight"></param>
        /// <param name="coTempletId"></param>
        /// <param name="defaultTypeId"></param>
        /// <param name="defaultText"></param>
        /// <param name="onchange"></param>
        /// <param name="disabledTemplateifferentNode"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="errorMsg"></param>
        /// <param name="disabled"></param>
        /// <returns>input string</returns>
        private static string GetTreeControlStr1(WebViewPage page, string controlId
           , TreeType type, int tabindex, int width, int modalWidth, int modalHeight, int coTempletId, string defaultTypeId
           , string defaultText, string onchange = "", bool disabledTemplateifferentNode = false, bool allowEmpty = true
           , string disabledNodes = "", string errorMsg = ""
           , bool disabled = false, bool isModel = true, bool isManagePage = false, bool readOnly = true, string controlName = "")
        {
            // The steps match GetTreeControlStr: type info, node name lookup, default message,
            // then name fallback.
            TreeTypeInfo typeInfo = TreeCommonManager.GetTreeTypeInfo(WebCurrentUserInfo.CurrentUserInfo, type, coTempletId, false);

            if(!string.IsNullOrWhiteSpace(defaultTypeId) && string.IsNullOrWhiteSpace(defaultText)) {
                defaultText = new TreeCommonManagerDAL().SelectNodeName(typeInfo, defaultTypeId);
            }

            if(string.IsNullOrEmpty(errorMsg)) {
                errorMsg = "此项不能为空。";
            }

            if(string.IsNullOrEmpty(controlName)) {
                controlName = controlId;
            }

            string txtPrefix = string.Format(@"<input type=""text"" id=""{0}"" name=""{1}"" tabindex=""{2}"" value=""{3}""/>"
               , controlId, controlName, tabindex, defaultTypeId);

            // This script matches GetTreeControlStr's except that placeholders 11 and 12 set the
            // dialog size. For example, modalWidth 800 and modalHeight 600 give width: 800,
            // height: 600.
            string txtTreeScript = string.Format(@"
                var drpTree{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',width:{1}, value:'{4}', text:'{5}',allowClear:true,isPopSelect:true, onDropDown:function(){{

                        top.crm.widgets.Dialog.{9}({{//showModal
                            url: '{2}', title:'{3}', width: {11}, height: {12}, maximized: false, callback:function(objArg){{

                                drpTree{0}.selectValue(objArg);
                            }}
                        }});
                    }},
                    onchange:{6},
                    validater:{7},
                    disabled:{8},
                    readonly:{10}
                }});
                window['{0}']=drpTree{0}; globalLeakManager.add('{0}');
                "
               , controlId, width, ResourceRef.Url(@"~/Common/TreeList/?type=" + (int)type + "&coTempletId=" + coTempletId
               + "&DisabledTemplateifferentNode=" + disabledTemplateifferentNode.ToString().ToLower() + "&disabledNodes=" + disabledNodes + "&isManagePage=" + isManagePage), "选择" + typeInfo.DisplayName, defaultTypeId, defaultText.ReplaceJsonEscapeChar()
               , string.IsNullOrWhiteSpace(onchange) ? "null" : onchange, allowEmpty ? "null" : "{allowEmpty:" + allowEmpty.ToString().ToLower() + ",emptyErrMsg:'" + errorMsg + "'}"
               , disabled.ToString().ToLower()
               , isModel ? "showModal" : "show", readOnly.ToString().ToLower(), modalWidth, modalHeight);

            AppendScriptToCache(page, txtTreeScript);

            return txtPrefix;
        }

        /// <summary>
        /// A single instance, created when the class is initialized, is shared by every caller
        /// through this static field.
        /// </summary>
        public static readonly CRMGetEnum DynamicEnumManagerProvider = new ZalvoLio.PubBusiness.Dict.CRMGetEnum();
    }

    /// <summary>
    /// The property names are lowercase, so they serialize exactly as written if the object is
    /// emitted as JSON options.
    /// </summary>
    public class EmployeeCommBox2Options
    {
        public string excludeids { get; set; }
        public bool includeself { get; set; }
        public bool includeadmin { get; set; }

        /// <summary>
        /// 是否加载未启用的账号
        /// </summary>
        public bool includeinactive { get; set; }
        public bool onlyoperator { get; set; }
        public CommonPersonalGroupType? commonPersonalGroupType { get; set; }
        /// <summary>
        /// 是否过滤只有审批权限的用户
        /// </summary>
        public bool onlyHasCheckRight { get; set; }
        /// <summary>
        /// 查询类型("checkmanager"或"checkuser")
        /// </summary>
        public string checkRightTypeStr { get; set; }

        /// <summary>
        /// 是否作为任务客户角色进行过滤
        /// </summary>
        public bool MyTaskExaminee { get; set; }
        /// <summary>
        /// Defaults: onlyoperator and includeadmin start true, the other flags false, excludeids
        /// and commonPersonalGroupType null, and checkRightTypeStr empty.
        /// </summary>
        public EmployeeCommBox2Options()
        {
            this.commonPersonalGroupType = null;
            this.onlyHasCheckRight = false;
            this.checkRightTypeStr = "";
            this.onlyoperator = true;
            this.excludeids = null;
            this.includeself = false;
            this.includeadmin = true;
            this.MyTaskExaminee = false;
            this.includeinactive = false;
        }
    }

    public class Helper
    {
        /// <summary>
        /// 对将编辑器中上传的图片地址编码，使其可显示位置
        /// 新字串放到 previewContentHtmlPanel 元素的html属性中
        /// </summary>
        /// <param name="htmlContent"></param>
        public static string LocalImageDecode(string htmlContent)
        {
            // Null, empty or whitespace-only content is returned unchanged.
            if(string.IsNullOrWhiteSpace(htmlContent)) {
                return htmlContent;
            }

            //相对根目录
            string root = ZalvoLio.Common.Web.ResourceRef.Url("~/");
            // The content is first normalized by LocalImageEncode into "~/" paths. Then every "~/"
            // anywhere in it, not only inside src attributes, becomes the site root. With root
            // "/app/", "~/UploadFolder/0/a.jpg" becomes "/app/UploadFolder/0/a.jpg".
            return Regex.Replace(LocalImageEncode(htmlContent), "~/", root
               , RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }

        /// <summary>
        ///  用于编辑器内容的将图片编码位置到数据库字段中 
        /// 将html串中的html中本地图片地址替换为~/UploadFolder/格式的格式,便于存入数据库，并可适配编辑器内。
        /// 在浏览rss.html时则替换回本地图片的完整路径
        /// </summary>
        /// <param name="htmlContent">$1='图片名'</param>
        /// <returns></returns>
        public static string LocalImageEncode(string htmlContent)
        {
            if(string.IsNullOrWhiteSpace(htmlContent)) {
                return htmlContent;
            }
            RegexOptions regexOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;

            // Script blocks with at least one character between their tags are removed before
            // paths are rewritten.
            htmlContent = Regex.Replace(htmlContent, @"<script[^>]*?>[\s\S]+?<\/script>", "", regexOptions);

            MatchEvaluator matchEvaluator = new MatchEvaluator(Helper.ReplaceResourcePath);

            // A match begins at src=, with an optional quote and optional leading "/" or "../"
            // steps. It needs at least one directory segment and a file name with a 2 to 4 letter
            // extension. Segments may not contain backslash, slash, colon, comma, asterisk,
            // question mark, double quote, pipe or angle brackets. Each match goes to
            // ReplaceResourcePath, whose return value replaces it.
            return Regex.Replace(htmlContent, "src=[\",']?((\\.\\.)?/)*([^\\\\,/,:,*,\\?,\",\\|,<,>]+/)+[^\\\\,/,:,*,\\?,\",\\|,<,>]+\\.[a-z]{2,4}[\",']?", matchEvaluator, regexOptions);
        }

        /// <summary>
        /// 替换src="http://localhost:50066/portal16/UploadFolder/0/tom1.jpg"
        /// src="/User/line5.gif"
        /// 为src="~/UploadFolder/0/tom1.jpg"
        /// 为src="~/User/line5.gif"
        /// </summary>
        /// <param name="mc"></param>
        /// <returns></returns>
        public static string ReplaceResourcePath(Match mc)
        {

            // The src=' or src=" prefix is removed, and the bare path is matched again with the
            // same path pattern.
            MatchCollection mc1 = Regex.Matches(Regex.Replace(mc.Value, "(src='|src=\")", "", RegexOptions.IgnoreCase|RegexOptions.Multiline)
               , @"((\.\.)?/)*([^\\,/,:,*,\?,"",\|,<,>]+/)+[^\\,/,:,*,\?,"",\|,<,>]+\.[a-z]{2,4}"
               , RegexOptions.IgnoreCase | RegexOptions.Multiline);

            //虚拟根目录
            string root = ZalvoLio.Common.Web.ResourceRef.Url("~/");

            foreach(Match item in mc1) {

                // When the path contains "/UploadFolder/", only the part from the last such
                // segment onward is kept. For example, "/portal16/UploadFolder/0/tom1.jpg" becomes
                // "UploadFolder/0/tom1.jpg".
                Match mc2 = Regex.Match(item.Value
                    , ".*/(UploadFolder/.*)"
                    , RegexOptions.IgnoreCase | RegexOptions.Multiline);

                string originalPath = item.Value;

                // A failed Regex.Match has Length 0, so the whole path is kept unless the
                // UploadFolder pattern matched.
                if(mc2 != null && mc2.Length > 0 && mc2.Groups != null && mc2.Groups.Count > 0) {
                    originalPath = mc2.Groups[1].Value;
                }

                // All "../" runs and any "~/" are removed, so paths already encoded come out with
                // a single "~/" prefix.
                string relPath = Regex.Replace(originalPath, @"(\.\./)+", "", RegexOptions.IgnoreCase | RegexOptions.Multiline);

                relPath = relPath.Replace("~/", "");

                // Under a virtual directory, the root's name is removed together with an optional
                // leading slash. With root "/portal16/" the pattern is \/?portal16, which deletes
                // "/portal16" wherever it occurs in the path.
                if(root != "/") {
                    relPath = Regex.Replace(relPath, string.Format(@"\/?{0}", root.Replace("/",""))
                        , ""
                        , RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }

                // Removing the leading slash lets the "~/" prefix join without a double slash.
                // With root "/", "/User/line5.gif" ends up as src="~/User/line5.gif".
                relPath = Regex.Replace(relPath, "^/"
                   , ""
                   , RegexOptions.IgnoreCase | RegexOptions.Multiline);

                // Only the path text inside the match is replaced, so the src= prefix and quotes
                // stay as they were. The first path found decides the result.
                return mc.Value.Replace(item.Value, @"~/" + relPath);
            }
            // When no path is found in the match, it is returned as it was.
            return mc.Value;
        }

        /// <summary>
        /// 为Word文件转换后得到的html中本地图片地址加上路径。
        /// </summary>
        /// <param name="htmlContent">$1='图片名'</param>
        /// <param name="refPath">文件路径</param>
        /// <returns></returns>
        public static string AddWord2HtmlImgRefPath(string htmlContent, string refPath)
        {
            // Blank content is returned unchanged, and script blocks are stripped as in
            // LocalImageEncode.
            if(string.IsNullOrWhiteSpace(htmlContent)) {
                return htmlContent;
            }
            RegexOptions regexOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;

            htmlContent = Regex.Replace(htmlContent, @"<script[^>]*?>[\s\S]+?<\/script>", "", regexOptions);

            // refPath is resolved to a site URL before being joined to each image address.
            refPath = ZalvoLio.Common.Web.ResourceRef.Url(refPath);

            // For each img tag, the imgUrl group captures the src value up to the first
            // whitespace, quote or angle bracket. Every captured src is prefixed with refPath,
            // whatever it holds; an empty src="" becomes refPath followed by a slash.
            Regex r = new Regex("<img\\b[^<>]*?\\bsrc[\\s\\t\\r\\n]*=[\\s\\t\\r\\n]*[\"']?[\\s\\t\\r\\n]*(?<imgUrl>[^\\s\\t\\r\\n\"'<>]*)[^<>]*?/?[\\s\\t\\r\\n]*>"
               , regexOptions);

            MatchCollection mc = r.Matches(htmlContent);
            if(mc == null || mc.Count == 0) {
                return htmlContent;
            }
            else {
                // Match indexes refer to the original string, so offset carries how much earlier
                // replacements lengthened it. With refPath "/app/doc", "a.png" at index 10 becomes
                // "/app/doc/a.png", 9 characters longer, so a later "b.png" at 40 is rewritten at
                // 49.
                int offset = 0;
                foreach(Match item in mc) {
                    var itemStr = item.Groups["imgUrl"].Value;

                    string newStr = string.Format("{0}/{1}", refPath, itemStr);
                    int pos = item.Groups["imgUrl"].Index + offset;
                    htmlContent = htmlContent.Remove(pos, itemStr.Length).Insert(pos, newStr);
                    offset += newStr.Length - itemStr.Length;

                }
            }

            return htmlContent;
        }
    }
}
