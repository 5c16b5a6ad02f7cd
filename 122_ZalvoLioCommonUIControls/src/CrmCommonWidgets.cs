/*
 * Builds HTML fragments and matching client-side scripts for page widgets: a colour picker and a
 * family of pop-up selection boxes for employees, products, customers, linked CRM records and
 * contacts. Each selection-box method renders a text input that holds the preselected IDs. It then
 * formats a script that wraps that input in a crm.widgets.DropDownListBox, whose drop-down opens a
 * crm.BizObjectSelect dialog and writes the chosen items back as comma-joined IDs and names. The
 * script is not returned; it is handed to AppendScriptToCache for the given page, and only the
 * input markup goes back to the caller. The employee Check variants preset the option object and
 * then delegate to the main employee box.
 */
using ZalvoLio.Common.UIControls;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ZalvoLio.Common.UIControls
{
    /// <summary>
    /// 常见的前端小控件帮助类。
    /// 
    /// 说明：
    /// 只提供生成html和js，没有页面参数绑定
    /// </summary>
    public static partial class CrmCommonWidgets
    {
        /// <summary>
        /// 往页面增加一个全局的脚本标签，若下一次调用函数，这个函数还是有效
        /// </summary>
        /// <param name="script"></param>
        public static void AppendScriptToCache(WebViewPage page, string script, bool showInAloneTag = false)
        {
            // Forwards to the page-level script cache. Every selection box below registers its
            // widget script through this call and leaves showInAloneTag at false.
            CrmCommonWidgetsScriptCache.AppendScript(page, script, showInAloneTag);
        }

        /// <summary>
        /// Style counterpart of AppendScriptToCache; it forwards the page, the style text and the
        /// tag flag to the style cache in the same way.
        /// </summary>
        public static void AppendStyleToCache(WebViewPage page, string style, bool showInAloneTag = false)
        {
            CrmCommonWidgetsStyleCache.AppendStyle(page, style, showInAloneTag); 
        }
        
        /// <summary>
        /// 颜色选择
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="defaultColor"></param>
        /// <param name="colorType"></param>
        /// <returns></returns>
        public static string SelectColor(string controlId, string defaultColor = "", string defaultClass = "",SelectColorType colorType = SelectColorType.Default)
        {
            // Emits a 22px box in which a link opens crm.Color.SelectColor and a hidden input
            // stores the colour. The hidden input takes controlId as its id and name, while the
            // wrapper div gets "control" + controlId. Slot {4} paints the wrapper only when a
            // default colour is given, so "#ff0000" yields background-color:#ff0000; and a blank
            // value yields nothing. Slot {5} is the enum name of colorType, handed to the script
            // as a string.
            return string.Format(
                @"<div id=""control{0}"" class=""{3}"" style="" width:22px; height:22px;  {4}""><a title=""选择颜色"" href=""javascript:void(0)"" style=""background:url({1}) no-repeat scroll 0 center; width:22px; height:22px; display:inline-block;"" onclick=""crm.Color.SelectColor('{0}','{5}')""></a><input type=""hidden"" value=""{2}"" id=""{0}"" class=""{3}"" name=""{0}"" /></div>",
                controlId,
                ZalvoLio.Common.Web.ResourceRef.Url("~/Resources/imgs/select-color.png"),
                defaultColor,
                defaultClass,
                string.IsNullOrWhiteSpace(defaultColor)?"":"background-color:"+defaultColor+";",
                colorType
                );
        }


        /// <summary>
        /// 職員選擇框（按名稱傳參）：editable、checkOptionsDto、width、maxDropWidth 依次是 isSingle、option、width、tabIndex 的位置
        /// </summary>
        public static string EmployeeCommBox2(WebViewPage page, string id, string diagTitle, bool editable,
            EmployeeCommBox2Options checkOptionsDto, int width, int maxDropWidth)
        {
            // Positional bridge: editable fills isSingle, checkOptionsDto fills option and
            // maxDropWidth lands in tabIndex. defaults is fixed to null, so no employee is
            // preselected, and every later parameter keeps its default.
            return EmployeeCommBox2(page, id, diagTitle, editable, checkOptionsDto, width, maxDropWidth, null);
        }

        /// <summary>
        /// 職員選擇框
        /// </summary>
        /// <param name="page"></param>
        /// <param name="id"></param>
        /// <param name="diagTitle"></param>
        /// <param name="width"></param>
        /// <param name="defaults"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="onchange">是個函體，函數只有一個原樣返回的實參。示例onchange:{function(v){return v}}</param>
        /// <param name="callback">是個函數，不是綁控件的onchange事件，是在值改變后調用，實參是選中的職員，和openEmployeeSelectDig的cb的實參一模一樣。</param>
        /// <returns></returns>
        public static string EmployeeCommBox2(WebViewPage page, string id, string diagTitle, bool isSingle,
            EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null,
            bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false, bool overrideValue = true,string emptyErrorMsg = null,bool isModel = true,bool isManagePage = false,bool readOnly = true,string controlName = "")
        {
            // Preselected employees become two parallel comma-joined strings. For example, TypeID
            // 3 "A" and TypeID 7 "B" give values "3,7" and texts "A,B". With null defaults both
            // stay empty and the box starts blank.
            string values = string.Empty;
            string texts = string.Empty;
            if (defaults != null)
            {
                values = string.Join(",", defaults.Select(item => item.TypeID));
                texts = string.Join(",", defaults.Select(item => item.Name));
            }

            // The form field name falls back to the element id, so both are the same unless a
            // separate controlName is passed.
            if(string.IsNullOrEmpty(controlName))
                controlName = id;

            // The input carries only the IDs; the names reach the widget through the script.
            // tabindex is written only for a positive tabIndex, so 0 or a negative number omits
            // the attribute.
            string html = string.Format(
                "<input type=\"text\" id=\"{0}\" name=\"{1}\" {2} value=\"{3}\"  />",
                 id, controlName,
                tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, values);

            // selectValue is concatenated into the format string before string.Format runs, which
            // is why its braces are doubled here.
            string selectValue = "";
            if (overrideValue)
            {
                // Replace mode: the box takes exactly the employees returned by the dialog, and
                // any earlier value is dropped.
                selectValue = "me.selectValue({{text:texts.join(','),value:values.join(',')}});";
            }
            else
            {
                // Append mode adds the new IDs and names after the current ones. For current value
                // "3,7" and new values ["9"], v becomes "3,7,9". If nothing new was picked, "3,7,"
                // is produced and the trailing comma is cut from both value and text. An empty box
                // gets no separator, so v is just the new IDs.
                selectValue =
                    @"

                    var oldValues=me.value,oldText=me.text;
                    if(!$.isEmpty(oldValues,false)){{
                        oldValues+=',';
                        oldText+=',';
                    }}
                        
                    var v = oldValues+values.join(','),t = oldText+texts.join(',');
                    if(v.substring(v.length-1,v.length) == ','){{
                        v=v.substring(0,v.length-1);
                        t=t.substring(0,t.length-1);
                    }}
                    me.selectValue({{text:t,value:v}});

                ";
            }

            // Slots: {0} is the id, {1} the width, {2}/{3} the JS-encoded defaults and {4} the
            // validator. {5} is the title with single quotes escaped, {6}-{15} and {18}-{21} are
            // dialog arguments, {16} is onchange, {17} disabled and {22} readonly. Slot {7} is the
            // literal this.value, so the dialog receives the box's IDs at the moment it opens.
            // Slot {13} is the group type as an integer, or '' when it is unset, and {15} is the
            // negation of includeinactive. Because callback is concatenated rather than passed
            // through a slot, any brace it contains is parsed as a format item.
            string js = string.Format(@"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    width:{1},
                    value:'{2}',
                    text:'{3}',
                    validater:{4},
                    allowClear:true,
                    isPopSelect:true,
                    onDropDown:function () {{

                         var me=this;

                         //winTitle, isSingle, excludeids, includeself, includeadmin,onlyoperator, onlyHasCheckRight, checkRightTypeStr, bizobjectType, cb
                         crm.BizObjectSelect.openEmployeeSelectDig2('{5}', {6}, {7}, {8}, {9}, {10}, {11}, '{12}', {13}, function(empls){{

                            if(empls){{
                                
                                var texts=[],values=[]
                                    ,overrideValue=" + overrideValue.ToString().ToLower() + @";

                                if(overrideValue){{

                                    $.foreach_array(function(item){{
                                        texts.push(item.Name);
                                        values.push(item.TypeID);
                                    }},empls);

                                }}else{{

                                    var meval=$.isArray(me.value)?me.value.join(','):me.value;
                                    $.foreach_array(function(item){{
                                        if((','+meval+',').indexOf(','+item.TypeID+',')==-1){{
                                            texts.push(item.Name);
                                            values.push(item.TypeID);
                                        }}
                                    }},empls);

                                }}
                                
                                " + selectValue + @"

                                " + (string.IsNullOrWhiteSpace(callback) ? "" : callback + "(empls);") + @"

                            }}

                        }},{14},{15},{18},{19},{20},{21});
                    }},
                    onchange:{16},
                    disabled:{17},
                    readonly:{22}
                }});
                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

                ",
                id, width, System.Web.HttpUtility.JavaScriptStringEncode(values), System.Web.HttpUtility.JavaScriptStringEncode(texts), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "此项必须选择一个职员。" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'}", diagTitle.Replace("'","\\'"),
                isSingle.ToString().ToLower(), "this.value", option.includeself.ToString().ToLower(), option.includeadmin.ToString().ToLower(),
                option.onlyoperator.ToString().ToLower(), option.onlyHasCheckRight.ToString().ToLower(), option.checkRightTypeStr,
                option.commonPersonalGroupType.HasValue ? ((int)option.commonPersonalGroupType).ToString() : "''",
                option.MyTaskExaminee.ToString().ToLower(),(!option.includeinactive).ToString().ToLower(),
                string.IsNullOrWhiteSpace(onchange) ? "null" : onchange, disabled.ToString().ToLower(),
                "''",
                false.ToString().ToLower(),
                isModel.ToString().ToLower(),
                isManagePage.ToString().ToLower(),
                readOnly.ToString().ToLower()
                );

            // The append-mode filter wraps both sides in commas: for current "3,7" an employee
            // with TypeID 7 is skipped (",3,7," contains ",7,") but TypeID 77 is kept. The queued
            // script registers the widget as window[id] and with globalLeakManager, so a second
            // box with the same id on a page overwrites the first global.
            AppendScriptToCache(page, js);
            return html;
        }


        /// <summary>
        /// Presets option for activity checks: only operators, only those with check right, and
        /// right type "ActivityOper". The object is changed in place, so the caller's instance
        /// keeps these flags afterwards. Parameters after emptyErrorMsg take EmployeeCommBox2's
        /// defaults: isModel true, isManagePage false, readOnly true, and a field name equal to id.
        /// </summary>
        public static string EmployeeCommBox2_ForActivityCheck(WebViewPage page, string id, string diagTitle, bool isSingle,
            EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null,
            bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false,bool overrideValue = true,string emptyErrorMsg = null)
        {
            // Only a non-null option is preset; the three flags overwrite whatever the caller had
            // set on it.
            if (option != null)
            {
                option.onlyoperator = true;
                option.onlyHasCheckRight = true;
                option.checkRightTypeStr = "ActivityOper";
            }
            return EmployeeCommBox2(page, id, diagTitle, isSingle, option, width, tabIndex, defaults,
            allowEmpty, onchange, callback, disabled, overrideValue,emptyErrorMsg);
            
        }

        /// <summary>
        /// Same in-place preset as the activity variant, with right type "FeeManageOper".
        /// </summary>
        public static string EmployeeCommBox2_ForFeeCheck(WebViewPage page, string id, string diagTitle, bool isSingle,
            EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null,
            bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false, bool overrideValue = true, string emptyErrorMsg = null)
        {
            if (option != null)
            {
                option.onlyoperator = true;
                option.onlyHasCheckRight = true;
                option.checkRightTypeStr = "FeeManageOper";
            }
            return EmployeeCommBox2(page, id, diagTitle, isSingle, option, width, tabIndex, defaults,
            allowEmpty, onchange, callback, disabled, overrideValue, emptyErrorMsg);

        }

        /// <summary>
        /// Same in-place preset as the activity variant, with right type "PriceOper".
        /// </summary>
        public static string EmployeeCommBox2_ForPriceCheck(WebViewPage page, string id, string diagTitle, bool isSingle,
            EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null,
            bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false, bool overrideValue = true, string emptyErrorMsg = null)
        {
            if (option != null)
            {
                option.onlyoperator = true;
                option.onlyHasCheckRight = true;
                option.checkRightTypeStr = "PriceOper";
            }
            return EmployeeCommBox2(page, id, diagTitle, isSingle, option, width, tabIndex, defaults,
            allowEmpty, onchange, callback, disabled, overrideValue, emptyErrorMsg);

        }

        /// <summary>
        /// Same in-place preset with right type "ContractOper". Passing emptyErrorMsg by name binds
        /// it to the same parameter as the positional calls in the sibling methods.
        /// </summary>
        public static string EmployeeCommBox2_ForContractCheck(WebViewPage page, string id, string diagTitle, bool isSingle,
            EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null,
            bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false, bool overrideValue = true, string emptyErrorMsg = null)
        {
            if (option != null)
            {
                option.onlyoperator = true;
                option.onlyHasCheckRight = true;
                option.checkRightTypeStr = "ContractOper";
            }
            return EmployeeCommBox2(page, id, diagTitle, isSingle, option, width, tabIndex, defaults,
            allowEmpty, onchange, callback, disabled, overrideValue, emptyErrorMsg:emptyErrorMsg);

        }



        /// <summary>
        /// Product picker. Defaults are joined by TypeId and Name, and the dialog
        /// openProductSelectDig receives the title, the box's current IDs and the single-select
        /// flag. Unlike the employee box there is no append mode and no callback, so each dialog
        /// result replaces the previous value.
        /// </summary>
        public static string ProductCommBox(WebViewPage page, string id, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<ProductInfo> defaults = null,
            bool allowEmpty = true,string onchange = "",bool disabled = false)
        {
            string values = string.Empty;
            string texts = string.Empty;
            if (defaults != null)
            {
                // Same join as the employee box, using the product's TypeId; with null defaults
                // both strings stay empty.
                values = string.Join(",", defaults.Select(item => item.TypeId));
                texts = string.Join(",", defaults.Select(item => item.Name));
            }
            
            // id and name are both filled from format slot {0}, so the form field name always
            // equals the id.
            string html = string.Format(
                "<input type=\"text\" id=\"{0}\" name=\"{0}\" {1} value=\"{2}\"  />",
                 id,
                tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, values);
            // Slot {4} is "null" when allowEmpty is true, otherwise a validator object with a
            // fixed product message. allowClear is written as true whatever allowEmpty is, and
            // onchange becomes the JS literal null when blank.
            string js = string.Format(@"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    allowClear:true,
                    width:{1},
                    value:'{2}',
                    text:'{3}',
                    validater:{4},
                    isPopSelect:true,
                    onDropDown:function () {{
                         var me=this;
                         crm.BizObjectSelect.openProductSelectDig('{5}', this.value,{6}, function(ps){{
                            if(ps){{
                                var texts=[],values=[];
                                $.foreach_array(function(item){{
                                    texts.push(item.Name);
                                    values.push(item.TypeId);
                                }},ps);
                                me.selectValue({{text:texts.join(','),value:values.join(',')}});
                            }}
                        }});
                    }},
                    onchange:{7},
                    disabled:{8}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

                ",
                 id, width, System.Web.HttpUtility.JavaScriptStringEncode(values), System.Web.HttpUtility.JavaScriptStringEncode(texts), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一件产品'}", diagTitle,isSingle.ToString().ToLower(),
                string.IsNullOrWhiteSpace(onchange) ? "null" : onchange, disabled.ToString().ToLower());

            // The script is queued for the page before the markup returns; the widget looks the
            // input up by id.
            AppendScriptToCache(page, js);
            return html;

        }




        /// <summary>
        /// Product picker scoped to a customer. interunitTypeId is the id of another element, whose
        /// value jQuery reads when the dialog opens rather than when the page renders, so a
        /// customer chosen just before opening is the one used.
        /// </summary>
        public static string InterunitProductCommBox(WebViewPage page, string id, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<ProductInfo> defaults = null,
            bool allowEmpty = true, string onchange = "", bool disabled = false, string interunitTypeId = "", string callback = "",bool allowSystemProduct = true,bool isShowInterunitFilter = false)
        {
            // Preselection reads TypeId and Name from ProductInfo, while items returned by this
            // dialog are read by Id and ProductName.
            string values = string.Empty;
            string texts = string.Empty;
            if (defaults != null)
            {
                values = string.Join(",", defaults.Select(item => item.TypeId));
                texts = string.Join(",", defaults.Select(item => item.Name));
            }

            string html = string.Format(
                "<input type=\"text\" id=\"{0}\" name=\"{0}\" {1} value=\"{2}\"  />",
                 id,
                tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, values);
            // callback is the name of a global function. Slot {10} is looked up on window and
            // called with the dialog result only if it resolves to a Function, so an empty or
            // unknown name is skipped silently. After a fixed false argument, slots {11} and {12}
            // pass allowSystemProduct and isShowInterunitFilter as JS booleans.
            string js = string.Format(@"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    allowClear:true,
                    width:{1},
                    value:'{2}',
                    text:'{3}',
                    validater:{4},
                    isPopSelect:true,
                    onDropDown:function () {{
                         var me=this;
                         crm.BizObjectSelect.openInterunitProductSelectDig('{5}', this.value,{6}, function(ps){{
                            if(ps){{
                                var texts=[],values=[];
                                $.foreach_array(function(item){{
                                    texts.push(item.ProductName);
                                    values.push(item.Id);
                                }},ps);
                                me.selectValue({{text:texts.join(','),value:values.join(',')}});

                                if(window['{10}'] instanceof Function){{

                                    window['{10}'].call(window,ps);
                                    
                                }}
                            }}
                        }},false,$('#{9}').val(),{11},{12});
                    }},
                    onchange:{7},
                    disabled:{8}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

                ",
                 id, width, System.Web.HttpUtility.JavaScriptStringEncode(values), System.Web.HttpUtility.JavaScriptStringEncode(texts), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一件产品'}", diagTitle, isSingle.ToString().ToLower(),
                string.IsNullOrWhiteSpace(onchange) ? "null" : onchange, disabled.ToString().ToLower(), interunitTypeId,callback,allowSystemProduct.ToString().ToLower(),isShowInterunitFilter.ToString().ToLower());

            // The script is queued and only the input markup returns; the widget is reachable
            // afterwards as window[id].
            AppendScriptToCache(page, js);
            return html;
        }



        /// <summary>
        /// Customer picker. Unlike the other boxes, allowClear follows allowEmpty, so a required
        /// customer box is created with allowClear false. fwhNewName and fwhNewPhone are JS-encoded
        /// and passed as the last two dialog arguments after '' and false.
        /// </summary>
        public static string InterunitCommBox(WebViewPage page, string id, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<InterunitInfo> defaults = null,
            bool allowEmpty = true, string onchange = ""
            ,string cb = "",
            bool disable = false,string fwhNewName = "",string fwhNewPhone ="")
        {
            string values = string.Empty;
            string texts = string.Empty;
            if (defaults != null)
            {
                // Defaults are read by TypeID on the server, while dialog results on the client
                // are read by TypeId.
                values = string.Join(",", defaults.Select(item => item.TypeID));
                texts = string.Join(",", defaults.Select(item => item.Name));
            }

            string html = string.Format(
                "<input type=\"text\" id=\"{0}\" name=\"{0}\" {1} value=\"{2}\" />",
                 id,
                tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, values);
            // cb is concatenated into the format string as cb(v);, so any brace in it would be
            // parsed by string.Format as a format item. The call runs only after the new value has
            // been set on the box.
            string js = string.Format(@"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    width:{1},
                    value:'{2}',
                    text:'{3}',
                    validater:{4},
                    isPopSelect:true,
                    onDropDown:function () {{
                         var me=this;
                         crm.BizObjectSelect.openInterunitSelectDig('{5}',this.value,{6}, function(v){{
                            if(v){{
                                var texts=[],values=[];
                                $.foreach_array(function(item){{
                                    texts.push(item.Name);
                                    values.push(item.TypeId);
                                }},v);
                                me.selectValue({{text:texts.join(','),value:values.join(',')}});
                                " + (string.IsNullOrWhiteSpace(cb)?"": cb+"(v);") + @"
                            }}
                        }},'',false,'{10}','{11}');
                    }},
                    allowClear:{7},
                    onchange:{8},
                    disabled:{9}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');
                ",
                 id, width, System.Web.HttpUtility.JavaScriptStringEncode(values), System.Web.HttpUtility.JavaScriptStringEncode(texts), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个客户。'}", diagTitle, isSingle.ToString().ToLower(), allowEmpty.ToString().ToLower(),
                string.IsNullOrWhiteSpace(onchange) ? "null" : onchange, disable.ToString().ToLower(),System.Web.HttpUtility.JavaScriptStringEncode(fwhNewName),System.Web.HttpUtility.JavaScriptStringEncode(fwhNewPhone));

            // The script is queued and only the input markup returns.
            AppendScriptToCache(page, js);
            return html;
        }

        /// <summary>
        /// Generic picker for linked CRM records. fieldType chooses both the crm.BizObjectSelect
        /// function that opens the dialog and the message shown when a value is required.
        /// </summary>
        public static string CrmObjectCommBox(WebViewPage page, FormFieldShowType fieldType, string id, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<CommBoxInfo> defaults = null,
            bool allowEmpty = true, string onchange = null, bool disable = false)
        {
            string values = string.Empty;
            string texts = string.Empty;
            if (defaults != null)
            {
                values = string.Join(",", defaults.Select(item => item.TypeID));
                texts = string.Join(",", defaults.Select(item => item.Name));
            }

            string html = string.Format(
                "<input type=\"text\" id=\"{0}\" name=\"{0}\" {1} value=\"{2}\" />",
                 id,
                tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, values);

            // Field types outside these ten cases leave both strings empty, which the check after
            // the switch relies on.
            string selectfunction = string.Empty;
            string validateStr = string.Empty;
            switch (fieldType)
            {
                case FormFieldShowType.MyTask:
                    selectfunction = "openMyTaskSelectDig";
                    validateStr = "必须选择一个目标。";
                    break;
                case FormFieldShowType.CoSchedule:
                    selectfunction = "openCoScheduleSelectDig";
                    validateStr = "必须选择一个日程。";
                    break;
                case FormFieldShowType.SalesTask:
                    selectfunction = "openSalesTaskSelectDig";
                    validateStr = "必须选择一个跟单。";
                    break;
                case FormFieldShowType.SalesRegister:
                    selectfunction = "openSalesRegisterSelectDig";
                    validateStr = "必须选择一个交易记录。";
                    break;
                case FormFieldShowType.CoActivity:
                    selectfunction = "openCoActivitySelectDig";
                    validateStr = "必须选择一个活动。";
                    break;
                case FormFieldShowType.CoFee:
                    selectfunction = "openCoFeeSelectDig";
                    validateStr = "必须选择一个费用。";
                    break;
                case FormFieldShowType.CoContract:
                    selectfunction = "openCoContractSelectDig";
                    validateStr = "必须选择一个合同。";
                    break;
                case FormFieldShowType.CoPrice:
                    selectfunction = "openCoPriceSelectDig";
                    validateStr = "必须选择一个报价。";
                    break;
                case FormFieldShowType.CoService:
                    selectfunction = "openCoServiceSelectDig";
                    validateStr = "必须选择一个服务。";
                    break;
                case FormFieldShowType.CoWorkFlow:
                    selectfunction = "openCoWorkFlowSelectDig";
                    validateStr = "必须选择一个工作流。";
                    break;
            }
            // For an unsupported fieldType the method returns an empty string and queues no
            // script, so the input markup built above is discarded.
            if (string.IsNullOrWhiteSpace(selectfunction)) return "";
            // The dialog name is concatenated into the format string. MyTask dialogs get an extra
            // empty argument after the title: openMyTaskSelectDig('T','','Form','',this.value,...)
            // versus openCoFeeSelectDig('T','Form','',this.value,...). value and text sit in
            // double quotes here, which JavaScriptStringEncode also escapes.
            string js = string.Format(@"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    allowClear:true,
                    width:{1},
                    value:""{2}"",
                    text:""{3}"",
                    validater:{4},
                    isPopSelect:true,
                    onDropDown:function () {{
                         var me=this;
                         crm.BizObjectSelect."+selectfunction+"('{5}'"+ (FormFieldShowType.MyTask == fieldType ?",''"
                    :string.Empty)+@",'Form','',this.value,{6}, function(v){{
                            if(v){{
                                var texts=[],values=[];
                                $.foreach_array(function(item){{
                                    texts.push(item.Name);
                                    values.push(item.TypeId);
                                }},v);
                                me.selectValue({{text:texts.join(','),value:values.join(',')}});

                            }}
                        }},'','');
                    }},
                    disabled:{7},
                    onchange:{8}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

                ",
                 id, width, System.Web.HttpUtility.JavaScriptStringEncode(values), System.Web.HttpUtility.JavaScriptStringEncode(texts), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'"+validateStr+"'}", diagTitle, isSingle.ToString().ToLower(), disable.ToString().ToLower(),
                string.IsNullOrWhiteSpace(onchange) ? "null" : onchange);

            // The script is queued and the input markup returned, as in the other boxes.
            AppendScriptToCache(page, js);
            return html;
        }

        /// <summary>
        /// 联系人选择框
        /// </summary>
        /// <param name="page"></param>
        /// <param name="id"></param>
        /// <param name="interunitCommBoxId">客户选择框的id，联系人选择框取决于客户选择框，需要构造图形界面后脚本才参照执行</param>
        /// <param name="diagTitle"></param>
        /// <param name="width"></param>
        /// <param name="defaults"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="callback">是个函数，不是绑控件的onchange事件，是在值改变后调用，实参是选中的联系人，和openLinkManSelectDig的cb的实参一样</param>
        /// <returns></returns>
        public static string LinkManCommBox(WebViewPage page, string id, string interunitCommBoxId, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<LinkManInfo> defaults = null,
            bool allowEmpty = true, string callback = null,bool disable = false)
        {
            // The contact picker depends on a customer box. Without that box's id the method
            // returns a plain message string instead of markup, and nothing is queued.
            if (string.IsNullOrWhiteSpace(interunitCommBoxId))
            {
                return "联系人选择组件，必须依赖于一个客户选择组件。需要参数“interunitCommBoxId”";
            }
            string values = string.Empty;
            string texts = string.Empty;
            if (defaults != null)
            {
                // Defaults become comma-joined TypeID and Name strings; with null defaults the box
                // starts empty.
                values = string.Join(",", defaults.Select(item => item.TypeID));
                texts = string.Join(",", defaults.Select(item => item.Name));
            }

            string html = string.Format(
                "<input type=\"text\" id=\"{0}\" name=\"{0}\" {1} value=\"{2}\" />",
                 id,
                tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, values);
            // Slot {6} reads the customer box's current value with jQuery each time the dialog
            // opens. Slot {8} inserts callback(v); after the value is set. Because callback goes
            // through a slot rather than concatenation, braces in it are kept as written. This
            // overload writes no onchange into the widget options.
            string js = string.Format(@"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    allowClear:true,
                    width:{1},
                    value:'{2}',
                    text:'{3}',
                    validater:{4},
                    isPopSelect:true,
                    onDropDown:function () {{
                         var me=this;
                         crm.BizObjectSelect.openLinkManSelectDig('{5}',$('#{6}').val(),this.value,{7}, function(v){{
                            if(v){{
                                var texts=[],values=[];
                                $.foreach_array(function(item){{
                                    texts.push(item.Name);
                                    values.push(item.TypeId);
                                }},v);
                                me.selectValue({{text:texts.join(','),value:values.join(',')}});

                                {8}

                            }}
                        }});
                    }},
                    disabled:{9}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

                ",
                 id, width, System.Web.HttpUtility.JavaScriptStringEncode(values), System.Web.HttpUtility.JavaScriptStringEncode(texts), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个联系人。'}", diagTitle, interunitCommBoxId, isSingle.ToString().ToLower(),
                    string.IsNullOrWhiteSpace(callback) ? "" : callback + "(v);", disable.ToString().ToLower());

            // The script is queued and only the input markup returns.
            AppendScriptToCache(page, js);
            return html;
        }
        /// <summary>
        /// 联系人选择框
        /// </summary>
        /// <param name="page"></param>
        /// <param name="id"></param>
        /// <param name="diagTitle"></param>
        /// <param name="width"></param>
        /// <param name="defaults"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="onchange">是个函体，函數只有一個原樣返回的實參。示例onchange:{function(v){return v}}</param>
        /// <returns></returns>
        public static string LinkManCommBox(WebViewPage page, string id, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<LinkManInfo> defaults = null,
            bool allowEmpty = true, string onchange = "", bool disabled = false)
        {
            // Contact picker without a customer dependency. It calls openLinkManSelectDig2 with
            // only the title, the current value and the single-select flag, and it accepts
            // onchange but no callback.
            string values = string.Empty;
            string texts = string.Empty;
            if (defaults != null)
            {
                values = string.Join(",", defaults.Select(item => item.TypeID));
                texts = string.Join(",", defaults.Select(item => item.Name));
            }

            string html = string.Format(
                "<input type=\"text\" id=\"{0}\" name=\"{0}\" {1} value=\"{2}\" />",
                 id,
                tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, values);
            // Returned contacts are read by TypeId and Name, and each selection replaces the
            // previous value. A blank onchange becomes the JS literal null.
            string js = string.Format(@"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    allowClear:true,
                    width:{1},
                    value:'{2}',
                    text:'{3}',
                    validater:{4},
                    isPopSelect:true,
                    onDropDown:function () {{
                         var me=this;
                         crm.BizObjectSelect.openLinkManSelectDig2('{5}',this.value,{6}, function(v){{
                            if(v){{
                                var texts=[],values=[];
                                $.foreach_array(function(item){{
                                    texts.push(item.Name);
                                    values.push(item.TypeId);
                                }},v);
                                me.selectValue({{text:texts.join(','),value:values.join(',')}});
                            }}
                        }});
                    }},
                    onchange:{7},
                    disabled:{8}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');


                ",
                 id, width, System.Web.HttpUtility.JavaScriptStringEncode(values), System.Web.HttpUtility.JavaScriptStringEncode(texts), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个联系人。'}", diagTitle, isSingle.ToString().ToLower(),
                string.IsNullOrWhiteSpace(onchange) ? "null" : onchange, disabled.ToString().ToLower());

            // The script is queued and the input markup returned; window[id] then holds the
            // widget.
            AppendScriptToCache(page, js);
            return html;
        }

    }
}
