/*
 * Builds the HTML for drop-down select boxes used in CRM views. The ShowDynamicEnumList overloads
 * and the service and out-employee variants only forward to _ShowDynamicEnumList, filling the
 * arguments they lack with fixed defaults. The two named-enum methods build the markup themselves.
 * They open a select element and put any annex options first. Each enum member then passes through
 * a shield list, the product-edition flags from ModuleValidateManager and the user's authorized
 * module set. The default option is marked selected, the element is closed, and a DropDownListBox
 * creation script is queued on the page with AppendScriptToCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.ProductModules;
using System.Web.Mvc;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Model;




namespace ZalvoLio.Common.UIControls
{
    public static partial class CrmCommonWidgets
    {

		#region 常用动态下拉列表
		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>		
        /// <param name="annexList">额外的选项</param>
        /// <param name="width">界面的宽度 像素</param>		
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param> 
        public static string ShowDynamicEnumList(WebViewPage page, EnumType enumType, string controlId, int tabIndex, List<ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // The dictionary-type overloads pass null as the default value, true to show the
            // manage button and null as the change handler, so the caller only picks the extra
            // options and display flags.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, null, true, null, annexList, width, allowMulitSelect, isAllowEdit);
        }

		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>		
        /// <param name="width">界面的宽度 像素</param>		
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>
        public static string ShowDynamicEnumList(WebViewPage page, EnumType enumType, string controlId, int tabIndex, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // Same as the overload above, but with no annex options, so only dictionary items are
            // listed.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, null, true, null, null, width, allowMulitSelect, isAllowEdit);
        }

		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="defaultVal">默认选中值</param>
        /// <param name="annexList">额外的选项</param>
        /// <param name="width">界面的宽度 像素</param>		
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>        
        public static string ShowDynamicEnumList(WebViewPage page, string enumType, string controlId, int tabIndex, string defaultVal, bool isShowManageButton, string onChangeFnName, List<ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false, bool allowEmpty = true, bool allowcopy = false, bool disabled = false, string emptyErrorMsg = null)
        {
            // The only string-typed overload that passes every option through, including
            // allowEmpty, allowcopy, disabled and emptyErrorMsg. The shorter overloads leave those
            // to the defaults of _ShowDynamicEnumList.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, isShowManageButton, onChangeFnName, annexList, width, allowMulitSelect, isAllowEdit, allowEmpty, allowcopy, disabled, emptyErrorMsg);
        }

        /// <summary>
        /// 呈现一个动态创建的下拉列表框
        /// <summary>
        /// <param name="page">页面</param>
        /// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="defaultVal">默认选中值</param>
        /// <param name="annexList">额外的选项</param>
        /// <param name="width">界面的宽度 像素</param>		
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>        
        public static string ShowDynamicEnumList(WebViewPage page, string enumType, string controlId, int tabIndex, string defaultVal, bool isShowManageButton, List<ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // Keeps the caller's manage-button choice but has no change handler.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, isShowManageButton, null, annexList, width, allowMulitSelect, isAllowEdit);
        }

		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="defaultVal">默认选中值</param>
        /// <param name="annexList">额外的选项</param>
        /// <param name="width">界面的宽度 像素</param>		
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>        
        public static string ShowDynamicEnumList(WebViewPage page, string enumType, string controlId, int tabIndex, string defaultVal, List<ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, true, null, annexList, width, allowMulitSelect, isAllowEdit);
        }

		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="defaultVal">默认选中值</param>
        /// <param name="onChangeFnName">下拉框改变支持执行的方法</param>
        /// <param name="width">界面的宽度 像素</param>		
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>        
        public static string ShowDynamicEnumList(WebViewPage page, string enumType, string controlId, int tabIndex, string defaultVal, string onChangeFnName, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // Uses a string for the change handler where the overload above uses a list for annex
            // options. Because of that, a call that passes null in that position can be ambiguous
            // between the two.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, true, onChangeFnName, null, width, allowMulitSelect, isAllowEdit);
        }

		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="defaultVal">默认选中值</param>
        /// <param name="isShowManageButton">是否显示管理按钮</param>
        /// <param name="width">界面的宽度 像素</param>		
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>        
        public static string ShowDynamicEnumList(WebViewPage page, string enumType, string controlId, int tabIndex, string defaultVal, bool isShowManageButton, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // Neither a change handler nor annex options are passed; only the manage-button flag
            // comes from the caller.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, isShowManageButton, null, null, width, allowMulitSelect, isAllowEdit);
        }

		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="defaultVal">默认选中值</param>
        /// <param name="width">界面的宽度 像素</param>
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param> 
        public static string ShowDynamicEnumList(WebViewPage page, string enumType, string controlId, int tabIndex, string defaultVal, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, true, null, null, width, allowMulitSelect, isAllowEdit);
        }

		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="annexList">额外的选项</param>
        /// <param name="width">界面的宽度 像素</param>
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>
        public static string ShowDynamicEnumList(WebViewPage page, string enumType, string controlId, int tabIndex, List<ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // No default value is passed, so nothing is preselected by this call.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, null, true, null, annexList, width, allowMulitSelect, isAllowEdit);
        }

		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="width">界面的宽度 像素</param>
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>
        public static string ShowDynamicEnumList(WebViewPage page, string enumType, string controlId, int tabIndex, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, null, true, null, null, width, allowMulitSelect, isAllowEdit);
        }

		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="defaultVal">默认选中值</param>
        /// <param name="isShowManageButton">是否显示管理按钮</param>
        /// <param name="onChangeFnName">下拉框改变支持执行的方法</param>
        /// <param name="annexList">额外的选项</param>
        /// <param name="width">界面的宽度 像素</param>
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>
        /// <param name="allowEmpty">是否允许为空 默认为true</param>
        /// <param name="allowcopy">是否允许复制 默认为false</param>
        /// <param name="disabled">是否只读 默认为false</param>
        /// <param name="emptyErrorMsg">没选择filter时,给出的错误提示信息</param>
        /// <param name="isOutEmployeeStyle">是否适用外部连客服定义样式</param>
        public static string ShowOutEmployeeEnumList(WebViewPage page, EnumType enumType, string controlId, int tabIndex, string defaultVal, bool isShowManageButton, string onChangeFnName, List<ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false, bool allowEmpty = true, bool allowcopy = false, bool disabled = false, string emptyErrorMsg = null, bool? isOutEmployeeStyle = false)
        {
            // isOutEmployeeStyle is passed by name so that any optional parameters of
            // _ShowDynamicEnumList between emptyErrorMsg and it keep their own defaults.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, isShowManageButton, onChangeFnName, annexList, width, allowMulitSelect, isAllowEdit, allowEmpty, allowcopy, disabled, emptyErrorMsg, isOutEmployeeStyle: isOutEmployeeStyle);
        }

        /// <summary>
        /// 呈现一个动态创建的下拉列表框
        /// <summary>
        /// <param name="page">页面</param>
        /// <param name="enumType">字典分类的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="defaultVal">默认选中值</param>
        /// <param name="isShowManageButton">是否显示管理按钮</param>
        /// <param name="onChangeFnName">下拉框改变支持执行的方法</param>
        /// <param name="annexList">额外的选项</param>
        /// <param name="width">界面的宽度 像素</param>
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="isAllowEdit">是否允许编辑选中的项 默认为false</param>
        /// <param name="allowEmpty">是否允许为空 默认为true</param>
        /// <param name="allowcopy">是否允许复制 默认为false</param>
        /// <param name="disabled">是否只读 默认为false</param>
        /// <param name="emptyErrorMsg">没选择filter时,给出的错误提示信息</param>
        /// <param name="isManagePage">客服连接中心时使用,维保管理中|完善和资料管理,true的时候不允许新增日志模板，false的时候允许新增日志模板(当前登录人连客服的权限),默认为false</param>
        /// <param name="coTemplateId">默认选中模版id</param>     
        public static string ShowDynamicEnumListForService(WebViewPage page, EnumType enumType, string controlId, int tabIndex, string defaultVal, bool isShowManageButton, string onChangeFnName, List<ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false, bool allowEmpty = true, bool allowcopy = false, bool disabled = false, string emptyErrorMsg = null, bool isManagePage = false, int? coTemplateId = null)
        {
            // isManagePage and coTemplateId are passed by name, and isOutEmployeeStyle is left at
            // the callee's default. This is what separates the service variant from the
            // out-employee variant.
            return _ShowDynamicEnumList(page, enumType, controlId, tabIndex, defaultVal, isShowManageButton, onChangeFnName, annexList, width, allowMulitSelect, isAllowEdit, allowEmpty, allowcopy, disabled, emptyErrorMsg, isManagePage: isManagePage, coTemplateId: coTemplateId);
        }
		#endregion


        #region 常用静态下拉列表
		/// <summary>
        /// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">命名的枚举类型</param>
        /// <param name="controlId">呈现的控件id</param>
        /// <param name="tabIndex">呈现的控件的Tab键顺序</param>
        /// <param name="defaultVal">默认选中值</param>
        /// <param name="annexList">额外的选项</param>
        /// <param name="width">界面的宽度 像素</param>
        /// <param name="allowMulitSelect">是否允许多选 默认为false</param>
        /// <param name="shields">屏蔽选项</param>        
        /// <param name="currentUserTypeId">当前用户的类型id</param>
        public static string ShowNamedEnumListByLog(WebViewPage page, Type enumType, string controlId, int tabIndex, Enum defaultVal, string onChangeFnName, List<ListItem> annexList, string currentUserTypeId, int width = 132, bool allowMulitSelect = false, bool disabled = false, List<Enum> shields = null)
        {   
            // The 512-character capacity is only a starting size; the builder grows as options are
            // appended.
            StringBuilder sb = new StringBuilder(512);
            // controlId is written as both id and name, and the same value later names the
            // client-side script variable, so it has to be usable as a script identifier as well.
            sb.AppendFormat(@"<select id=""{0}"" name=""{0}"" tabindex=""{1}"" style=""width:{2}px"">", controlId, tabIndex, width);

            // Annex options come before all enum options. Their extra annexItem attribute also
            // means the selected-value replacement further down never matches them. For example,
            // `<option value="3" annexItem="true">` does not contain `<option value="3">`.
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sb.AppendFormat(@"<option value=""{1}"" annexItem=""true"">{0}</option>", item.Text, item.Value);
                }
            }

			// This module set decides most switch cases below; an option is emitted only when its
			// module is in the set.
			HashSet<SoftWareMoudle> authedModuleSet = ModuleValidateManager.Instance.ModulesOfHasRight(currentUserTypeId);
			bool isEssenceCRM = ModuleValidateManager.Instance.IsEssenceCRM;
			// A null list is replaced with a new one. When the caller passes a list, the Add calls
			// below append to that same list object.
			if (shields == null) shields = new List<Enum>();

			// These type-specific exclusions apply in every edition. The TaskTempletType
			// exclusions apply only when the essence-edition flag is set.
			if (enumType == typeof(FormType))
			{
				shields.Add(FormType.InstallmentDate);
			}
			if (enumType == typeof(FormFieldShowType))
			{
				shields.Add(FormFieldShowType.InterunitEmployee);
				shields.Add(FormFieldShowType.Measurement);
				shields.Add(FormFieldShowType.DocumentCategory);
			}
			if (isEssenceCRM && enumType == typeof(TaskTempletType))
			{
				shields.Add(TaskTempletType.Common);
				shields.Add(TaskTempletType.Gather);
				shields.Add(TaskTempletType.SalesRegister);
				shields.Add(TaskTempletType.SalesTask);
			}
            // The name dictionary is fetched once and reused for every member's display text.
            var nameItemDict = EnumNameConvert.GetNamedEnumNameDict(enumType);
            // The cast to int[] holds only for enums whose underlying type is int; any other
            // underlying type throws InvalidCastException here. GetValues and GetNames return
            // members in the same value order, so index i matches in both arrays.
            var values = (int[])Enum.GetValues(enumType);
            var names = Enum.GetNames(enumType);
            for (int i = 0; i < names.Length; i++)
            {
                // Shields are matched by member name through ToString, not by type or value. A
                // shielded value named SalesTask from any enum therefore hides a member named
                // SalesTask here.
                if (shields.Count > 0 && shields.FindAll(item => item.ToString() == names[i]).Count > 0)
                    continue;
                // The member is parsed back from its name so that the shared dictionary can map it
                // to the text shown in the option.
                var displayText = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, names[i]), nameItemDict);
                // The switch works as a whitelist: a name with no case produces no option. A
                // member named Gather, for instance, never appears from this method even when it
                // is not shielded.
                switch (names[i])
                {
                    // Commodity is left out in the essence edition and otherwise shown with no
                    // module check.
                    case "Commodity":
						if (isEssenceCRM)
						{
							continue;
						}
						else
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
                        break;
                    // Common and Employee need no module right; only the shield list can hide
                    // them.
                    case "Common":
                    case "Employee":
                        sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
                        break;
                    case "Fee":
                        if (authedModuleSet.Contains(SoftWareMoudle.ManageFee))
                        {
                            sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
                        }
                        break;
                    case "Price":
						if (!isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.ManagePrice))
						{
                            sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
                    case "Contract":
						if (!isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.ManageContract))
						{
                            sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
                    case "Activity":
                        if (authedModuleSet.Contains(SoftWareMoudle.ActivityRegister))
                        {
                            sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
                        }
                        break;
                    case "Interunit":
                    case "Linkman":
                        if (authedModuleSet.Contains(SoftWareMoudle.ManageLinkman))
                        {
                            sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
                        }
                        break;
                    case "Service":
						// Service, Price, Contract and SalesTask all need the edition flag to be
						// off and the matching module to be authorized.
						if (!isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.ManageService))
						{
                            sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
                    case "SalesTask":
						if (!isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.SalesTask))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
                    // SalesRegister is gated on the SalesTask module, not on a module of its own.
                    case "SalesRegister":
                        if (!isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.SalesTask))
                        {
                            sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
                        }
                        break;
                    case "MyTask":
                        if (authedModuleSet.Contains(SoftWareMoudle.MyTask))
                        {
                            sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
                        }
                        break;
                    case "Schedule":
                        if (authedModuleSet.Contains(SoftWareMoudle.Schedule))
                        {
                            sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
                        }
                        break;
                }
            }

            // Selection works by text replacement on markup already built. Convert.ToInt32 turns
            // the enum into its numeric value; for a value of 3, `<option value="3">` becomes
            // `<option value="3" selected="selected">`. If that member was filtered out, nothing
            // matches and no option is preselected.
            if (defaultVal != null)
            {
                int selectedValue = Convert.ToInt32(defaultVal);
                sb.Replace(string.Format(@"<option value=""{0}"">", selectedValue), string.Format(@"<option value=""{0}"" selected=""selected"">", selectedValue));
            }

            sb.Append(@"</select>");

            // Doubled braces are literal braces in the format string. For id ddlType, single
            // select, width 132, handler onTypeChange and not disabled, the result is `var
            // ddlType=new
            // crm.widgets.DropDownListBox({id:'ddlType',isMultiSelect:false,width:132,onchange:onTypeChange,disabled:false});window['ddlType']=ddlType;globalLeakManager.add('ddlType');`.
            // The handler is written unquoted, so it must name a function reachable from the page
            // script.
            var script = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',isMultiSelect:{1},width:{2}{3},disabled:{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n", controlId, allowMulitSelect ? "true" : "false", width, String.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName, disabled.ToString().ToLower());

            // The returned string holds only markup; the widget script reaches the page only
            // through this queued entry.
            AppendScriptToCache(page, script);

            return sb.ToString();
        }


		/// <summary>
		/// 呈现一个动态创建的下拉列表框
		/// <summary>
		/// <param name="page">页面</param>
		/// <param name="enumType">命名的枚举类型</param>
		/// <param name="controlId">呈现的控件id</param>
		/// <param name="tabIndex">呈现的控件的Tab键顺序</param>
		/// <param name="defaultVal">默认选中值</param>
		/// <param name="annexList">额外的选项</param>
		/// <param name="width">界面的宽度 像素</param>
		/// <param name="allowMulitSelect">是否允许多选 默认为false</param>
		/// <param name="shields">屏蔽选项</param>        
		/// <param name="currentUserTypeId">当前用户的类型id</param>
		public static string ShowNamedEnumListByCoObject(WebViewPage page, Type enumType, string controlId, int tabIndex, Enum defaultVal, string onChangeFnName, List<ListItem> annexList, string currentUserTypeId, int width = 159, bool allowMulitSelect = false, bool disabled = false, List<Enum> shields = null)
		{
			// Same structure as ShowNamedEnumListByLog, but with a wider default width of 159 and
			// a different set of switch cases and edition checks.
			StringBuilder sb = new StringBuilder(512);
			sb.AppendFormat(@"<select id=""{0}"" name=""{0}"" tabindex=""{1}"" style=""width:{2}px"">", controlId, tabIndex, width);

			if (annexList != null && annexList.Count > 0)
			{
				foreach (var item in annexList)
				{
					sb.AppendFormat(@"<option value=""{1}"" annexItem=""true"">{0}</option>", item.Text, item.Value);
				}
			}

			HashSet<SoftWareMoudle> authedModuleSet = ModuleValidateManager.Instance.ModulesOfHasRight(currentUserTypeId);
			bool isEssenceCRM = ModuleValidateManager.Instance.IsEssenceCRM;
			// Two more edition flags are read here. The cases below also check them, so one member
			// can be hidden by a different flag than in the log variant.
			bool isEctSaas = ModuleValidateManager.Instance.IsECTSaas;
			bool isPopularCRM = ModuleValidateManager.Instance.IsPopularCRM;

			// As in the log variant, a caller-supplied list is extended in place by the
			// type-specific exclusions.
			if (shields == null) shields = new List<Enum>();

			if (enumType == typeof(FormType))
			{
				shields.Add(FormType.InstallmentDate);
			}
			if (enumType == typeof(FormFieldShowType))
			{
				shields.Add(FormFieldShowType.InterunitEmployee);
				shields.Add(FormFieldShowType.Measurement);
				shields.Add(FormFieldShowType.DocumentCategory);
			}
			if (isEssenceCRM && enumType == typeof(TaskTempletType))
			{
				shields.Add(TaskTempletType.Common);
				shields.Add(TaskTempletType.Gather);
				shields.Add(TaskTempletType.SalesRegister);
				shields.Add(TaskTempletType.SalesTask);
			}
			var nameItemDict = EnumNameConvert.GetNamedEnumNameDict(enumType);
			var values = (int[])Enum.GetValues(enumType);
			var names = Enum.GetNames(enumType);
			for (int i = 0; i < names.Length; i++)
			{
				// Name-based shield matching works the same way as in the log variant.
				if (shields.Count > 0 && shields.FindAll(item => item.ToString() == names[i]).Count > 0)
					continue;
				var displayText = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, names[i]), nameItemDict);
				// This switch has no case for Common, so a member with that name is never emitted
				// here, unlike in the log variant.
				switch (names[i])
				{
					case "Employee":
						sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						break;
					// Commodity and Schedule are unconditional here, while the log variant gates
					// Commodity on edition and Schedule on a module.
					case "Commodity":
					case "Schedule":
						sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						break;
					case "Fee":
						if (authedModuleSet.Contains(SoftWareMoudle.ManageFee))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					case "Price":
						if (!isEctSaas && !isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.ManagePrice))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					case "Contract":
						if (!isEctSaas&&!isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.ManageContract))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					case "Activity":
						if (authedModuleSet.Contains(SoftWareMoudle.ActivityRegister))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					case "AllCanReport":
						if (!isEctSaas && !isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.Report))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					case "Interunit":
					case "Linkman":
						if (authedModuleSet.Contains(SoftWareMoudle.ManageLinkman))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					case "Service":
						if (!isEctSaas&&!isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.ManageService))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					// Gather is shown when either the SalesTask or the ManageContract module is
					// authorized, as long as the ECT SaaS flag is off.
					case "Gather":
						if (!isEctSaas && (authedModuleSet.Contains(SoftWareMoudle.SalesTask) || authedModuleSet.Contains(SoftWareMoudle.ManageContract)))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					// SalesTask is gated on the popular-edition flag rather than the essence flag
					// used in the log variant.
					case "SalesTask":
						if (!isPopularCRM && authedModuleSet.Contains(SoftWareMoudle.SalesTask))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					case "SalesRegister":
						if (!isEctSaas && authedModuleSet.Contains(SoftWareMoudle.SalesTask))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					case "MyTask":
						if (!isEctSaas && authedModuleSet.Contains(SoftWareMoudle.MyTask))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
					// This case writes fixed text instead of the dictionary display name, so
					// changing the enum's display name does not change this option.
					case "CarMaintainBill":
						if (!isEctSaas&&!isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.OfficeAdmin))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", "车辆维修/年检", values[i]);
						}
						break;
					// The six office-administration members share one rule: both the ECT SaaS and
					// essence flags must be off and the OfficeAdmin module must be authorized.
					case "Meet":
					case "MeetRoom":
					case "OfficeProductStorageInBill":
					case "OfficeProductStorageOutBill":
					case "Car":
					case "CarUseApplyBill":
						if (!isEctSaas&&!isEssenceCRM && authedModuleSet.Contains(SoftWareMoudle.OfficeAdmin))
						{
							sb.AppendFormat(@"<option value=""{1}"">{0}</option>", displayText, values[i]);
						}
						break;
				}
			}

			if (defaultVal != null)
			{
				// The default is matched against the numeric value after filtering, so a default
				// whose member was hidden leaves no option preselected.
				int selectedValue = Convert.ToInt32(defaultVal);
				sb.Replace(string.Format(@"<option value=""{0}"">", selectedValue), string.Format(@"<option value=""{0}"" selected=""selected"">", selectedValue));
			}

			sb.Append(@"</select>");

			// Builds the same script as the log variant: the widget is exposed under controlId on
			// window and registered with globalLeakManager.
			var script = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',isMultiSelect:{1},width:{2}{3},disabled:{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n", controlId, allowMulitSelect ? "true" : "false", width, String.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName, disabled.ToString().ToLower());

			AppendScriptToCache(page, script);

			return sb.ToString();
		}
        #endregion
    }
}
