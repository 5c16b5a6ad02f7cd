/*
 * Static helpers that render form widgets for server-side views. Each call returns an HTML
 * fragment (an input, select, textarea or div). It also queues, through AppendScriptToCache (and
 * AppendStyleToCache for CSS), the JavaScript that turns that element into a client widget,
 * usually crm.widgets.DropDownListBox. The markup and the queued script are linked only by the
 * control id, which the script also publishes as window[id] and registers with globalLeakManager,
 * so ids must be unique on a page. Overloads mostly fill defaults and forward to one full method
 * per family. Several helpers read data or the current user's rights while rendering.
 */
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using EnumManager = ZalvoLio.PubBusiness.Dict.EnumManager;
namespace ZalvoLio.Web
{
    /// <summary>
    /// Holds no fields. The only shared state its methods touch is the script and style caches they
    /// append to.
    /// </summary>
    public static class CrmCommonWidgets
    {
        #region EmployeeSelect

        /// <summary>
        /// 获取职员选择组件。
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序。默认不参与焦点顺序</param>
        /// <param name="defaults">默认职员</param>
        public static string EmployeeCommBox2(string id, string diagTitle, bool isSingle, EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null, bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false, bool overrideValue = true, string emptyErrorMsg = null)
        {
            // Defaults become two parallel comma-joined strings: ids go to the input's value and
            // the widget's value, names go to the widget's text. For employees A (id 7) and B (id
            // 9) the value is "7,9" and the text "A,B". Null defaults leave both empty, so the
            // widget starts blank.
            string defaultValue = string.Empty;
            string defaultText = string.Empty;
            if (defaults != null)
            {
                defaultValue = string.Join(",", defaults.Select(item => item.TypeID));
                defaultText = string.Join(",", defaults.Select(item => item.Name));
            }

            // tabindex is written only for a positive tabIndex, so 0 or a negative number leaves
            // the attribute out. The value attribute carries the comma-joined ids, not the names.
            string controlStr = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} value=""{2}""  />", id, tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, defaultValue);
            string selectValueJs = "";

            // selectValueJs is pasted into jsStr before string.Format runs, so its braces are
            // doubled to come out as single braces after formatting. With overrideValue, the
            // dialog's picks replace the current selection outright.
            if (overrideValue)
            {
                selectValueJs =
    @"me.selectValue({{text:texts.join(','),value:values.join(',')}});";
            }
            else
            {

                // Without override, new picks are appended to the current value and text. Example:
                // current value "1,2" and a new pick 3 give "1,2,3"; an empty current value gives
                // just "3". When nothing new was picked, the join yields "1,2," and the
                // trailing-comma check trims it back to "1,2", cutting the text the same way.
                selectValueJs = @"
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
            // Client template; literal braces are doubled for string.Format. The current ids
            // (this.value) go in the slot the inline note calls excludeids. In append mode the
            // script skips picks already present by wrapping both sides in commas: with value
            // "12,3", id 3 is found in ",12,3," and skipped, while id 1 is kept because ",1," does
            // not occur. The optional callback is called with the raw dialog result after
            // selectValue.
            string jsStr = @"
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
                                
                                " + selectValueJs + @"

                                " + (string.IsNullOrWhiteSpace(callback) ? "" : callback + "(empls);") + @"

                            }}

                        }},{14});
                    }},
                    onchange:{15},
                    disabled:{16}

                }});
                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

                ";
            // The overrideValue flag and callback are concatenated in before formatting, so
            // callback must be a bare function name without braces. allowEmpty=true gives
            // validater null; otherwise the custom or default message is escaped with
            // ReplaceJsonEscapeChar. diagTitle quotes are backslash-escaped because it sits in
            // single quotes. Booleans are lowered to JS literals, commonPersonalGroupType is sent
            // as its integer or '' when absent, and a blank onchange becomes null.
            string jsCommand = string.Format(jsStr, id, width, defaultValue, HttpUtility.JavaScriptStringEncode(defaultText),
                allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "此项必须选择一个职员。" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'}",
                diagTitle.Replace("'", "\\'"), isSingle.ToString().ToLower(), "this.value",
                option.includeself.ToString().ToLower(), option.includeadmin.ToString().ToLower(),
                option.onlyoperator.ToString().ToLower(),
                option.onlyHasCheckRight.ToString().ToLower(),
                option.checkRightTypeStr,
                option.commonPersonalGroupType.HasValue ? (int)option.commonPersonalGroupType.Value + "" : "''",
                option.MyTaskExaminee.ToString().ToLower(),
                string.IsNullOrWhiteSpace(onchange) ? "null" : onchange
                ,
                disabled.ToString().ToLower()
                );
            // Only the input markup goes back to the view; the widget script exists only in the
            // cache it is appended to.
            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        /// <summary>
        /// 获取职员选择组件。活动审核部门
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序。默认不参与焦点顺序</param>
        /// <param name="defaults">默认职员</param>
        public static string EmployeeCommBox2_ForActivityCheck(string id, string diagTitle, bool isSingle, EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null, bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false, bool overrideValue = true, string emptyErrorMsg = null)
        {
            // Sets operator-only, check-right and the ActivityOper right type on the caller's own
            // option object, so these values remain on it after the call. A null option skips the
            // overrides but is still forwarded, and EmployeeCommBox2 reads option's members
            // directly.
            if (option != null)
            {
                option.onlyoperator = true;
                option.onlyHasCheckRight = true;
                option.checkRightTypeStr = "ActivityOper";
            }
            return EmployeeCommBox2(id, diagTitle, isSingle, option, width, tabIndex, defaults, allowEmpty, onchange, callback, disabled, overrideValue, emptyErrorMsg);
        }

        /// <summary>
        /// 获取职员选择组件。发票审核部门
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序。默认不参与焦点顺序</param>
        /// <param name="defaults">默认职员</param>
        public static string EmployeeCommBox2_ForFeeCheck(string id, string diagTitle, bool isSingle, EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null, bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false, bool overrideValue = true, string emptyErrorMsg = null)
        {
            // Same in-place override as the activity variant, with FeeManageOper as the right
            // type; any earlier values on the shared option object are overwritten.
            if (option != null)
            {
                option.onlyoperator = true;
                option.onlyHasCheckRight = true;
                option.checkRightTypeStr = "FeeManageOper";
            }
            return EmployeeCommBox2(id, diagTitle, isSingle, option, width, tabIndex, defaults, allowEmpty, onchange, callback, disabled, overrideValue, emptyErrorMsg);
        }

        /// <summary>
        /// 获取职员选择组件。价格表审核部门
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序。默认不参与焦点顺序</param>
        /// <param name="defaults">默认职员</param>
        public static string EmployeeCommBox2_ForPriceCheck(string id, string diagTitle, bool isSingle, EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null, bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false, bool overrideValue = true, string emptyErrorMsg = null)
        {

            // Same in-place override with PriceOper as the right type.
            if (option != null)
            {
                option.onlyoperator = true;
                option.onlyHasCheckRight = true;
                option.checkRightTypeStr = "PriceOper";
            }
            return EmployeeCommBox2(id, diagTitle, isSingle, option, width, tabIndex, defaults, allowEmpty, onchange, callback, disabled, overrideValue, emptyErrorMsg);
        }

        /// <summary>
        /// 获取职员选择组件。合同审核部门
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序。默认不参与焦点顺序</param>
        /// <param name="defaults">默认职员</param>
        public static string EmployeeCommBox2_ForContractCheck(string id, string diagTitle, bool isSingle, EmployeeCommBox2Options option, int width = 132, int tabIndex = 0, List<EmployeeInfo> defaults = null, bool allowEmpty = true, string onchange = "", string callback = "", bool disabled = false, bool overrideValue = true, string emptyErrorMsg = null)
        {
            // Same in-place override with ContractOper as the right type.
            if (option != null)
            {
                option.onlyoperator = true;
                option.onlyHasCheckRight = true;
                option.checkRightTypeStr = "ContractOper";
            }
            return EmployeeCommBox2(id, diagTitle, isSingle, option, width, tabIndex, defaults, allowEmpty, onchange, callback, disabled, overrideValue, emptyErrorMsg);
        }

        #endregion EmployeeSelect

        #region ProductSelect

        /// <summary>
        /// 获取产品选择组件
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序。默认不参与焦点顺序</param>
        /// <param name="defaults">默认产品</param>
        public static string ProductCommBox(string id, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<ProductInfo> defaults = null, bool allowEmpty = true, string onchange = "")
        {
            // Products expose TypeId rather than TypeID; ids and names are comma-joined in the
            // same order, so position i in the value matches position i in the text.
            string defaultValue = string.Empty;
            string defaultText = string.Empty;
            if (defaults != null)
            {
                defaultValue = string.Join(",", defaults.Select(item => item.TypeId));
                defaultText = string.Join(",", defaults.Select(item => item.Name));
            }

            string controlStr = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} value=""{2}""  />", id, tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, defaultValue);

            // allowClear is always true, and picks always replace the current value; there is no
            // append mode here. The dialog is passed the current ids through this.value.
            string jsStr = @"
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
                    onchange:{7}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

                ";
            // Only the default text goes through JavaScriptStringEncode; the id, width and fixed
            // empty-message are written as given, and a blank onchange becomes the literal null.
            string jsCommand = string.Format(jsStr, id, width, defaultValue, HttpUtility.JavaScriptStringEncode(defaultText), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一件产品'}", diagTitle, isSingle.ToString().ToLower(), string.IsNullOrWhiteSpace(onchange) ? "null" : onchange);
            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        #endregion ProductSelect

        #region InterunitSelect

        /// <summary>
        /// 获取客户选择组件
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序。默认不参与焦点顺序</param>
        /// <param name="defaults">默认客户</param>
        public static string InterunitCommBox(string id, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<InterunitInfo> defaults = null, bool allowEmpty = true, string onchange = "", string cb = "")
        {
            // Defaults read TypeID from InterunitInfo, while the client callback reads TypeId from
            // the dialog's results.
            string defaultValue = string.Empty;
            string defaultText = string.Empty;
            if (defaults != null)
            {
                defaultValue = string.Join(",", defaults.Select(item => item.TypeID));
                defaultText = string.Join(",", defaults.Select(item => item.Name));
            }

            string controlStr = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} value=""{2}"" />", id, tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, defaultValue);

            // allowClear follows allowEmpty, so a required customer box cannot be cleared and an
            // optional one can. The optional cb is called with the raw dialog result after
            // selectValue, so it runs with the widget already updated.
            string jsStr = @"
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
                                " + (string.IsNullOrWhiteSpace(cb) ? "" : cb + "(v);") + @"
                            }}
                        }});
                    }},
                    allowClear:{7},
                    onchange:{8}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');


                ";
            // allowEmpty fills two slots: {4} becomes null or the required-validation object, and
            // {7} becomes the lowered allowClear flag.
            string jsCommand = string.Format(jsStr, id, width, defaultValue, HttpUtility.JavaScriptStringEncode(defaultText), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个客户。'}", diagTitle, isSingle.ToString().ToLower(), allowEmpty.ToString().ToLower(), string.IsNullOrWhiteSpace(onchange) ? "null" : onchange);
            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        #endregion InterunitSelect

        #region LinkmanSelect

        /// <summary>
        /// 获取联系人选择组件
        /// </summary>
        /// <param name="interunitCommBoxId">客户标识</param>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="defaults">默认联系人</param>
        public static string LinkManCommBox(string id, string interunitCommBoxId, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<LinkManInfo> defaults = null, bool allowEmpty = true, string callback = null)
        {
            // Without the customer box id, this returns a message string in place of markup and
            // queues no script, so the view shows that text where the control would be.
            if (string.IsNullOrWhiteSpace(interunitCommBoxId)) return "联系人选择组件，必须依赖于一个客户选择组件。需要参数“interunitCommBoxId”";
            string defaultValue = string.Empty;
            string defaultText = string.Empty;
            if (defaults != null)
            {
                defaultValue = string.Join(",", defaults.Select(item => item.TypeID));
                defaultText = string.Join(",", defaults.Select(item => item.Name));
            }

            string controlStr = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} value=""{2}"" />", id, tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, defaultValue);

            // At each open, the dialog is passed the customer input's value at that moment, read
            // with $('#id').val(), not its value at render time. This overload has no onchange
            // slot; the optional callback receives the raw dialog result after selectValue.
            string jsStr = @"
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

                                " + (string.IsNullOrWhiteSpace(callback) ? "" : callback + "(v);") + @"

                            }}
                        }});
                    }}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

                ";
            // interunitCommBoxId goes into a jQuery id selector after '#', so it must be the plain
            // element id.
            string jsCommand = string.Format(jsStr, id, width, defaultValue, HttpUtility.JavaScriptStringEncode(defaultText), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个联系人。'}", diagTitle, interunitCommBoxId, isSingle.ToString().ToLower());
            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        /// <summary>
        /// 获取联系人选择组件
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="defaults">默认联系人</param>
        public static string LinkManCommBox(string id, string diagTitle, bool isSingle, int width = 132, int tabIndex = 0, List<LinkManInfo> defaults = null, bool allowEmpty = true, string onchange = "")
        {
            // Independent of any customer box: it opens openLinkManSelectDig2 with only the title,
            // current ids and single flag, and supports onchange but no callback.
            string defaultValue = string.Empty;
            string defaultText = string.Empty;
            if (defaults != null)
            {
                defaultValue = string.Join(",", defaults.Select(item => item.TypeID));
                defaultText = string.Join(",", defaults.Select(item => item.Name));
            }

            string controlStr = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} value=""{2}"" />", id, tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, defaultValue);

            string jsStr = @"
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
                    onchange:{7}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');


                ";
            string jsCommand = string.Format(jsStr, id, width, defaultValue, HttpUtility.JavaScriptStringEncode(defaultText), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个联系人。'}", diagTitle, isSingle.ToString().ToLower(), string.IsNullOrWhiteSpace(onchange) ? "null" : onchange);
            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        #endregion LinkmanSelect

        #region SalesTaskSelect

        /// <summary>
        /// 获取跟单选择组件
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序。默认不参与焦点顺序</param>
        /// <param name="defaults">默认跟单</param>
        public static string SalesTaskCommBox(string id, string diagTitle, bool isSingle, CrmBizObjectType coObjectAType, string coObjectATypeId, int width = 132, int tabIndex = 0, List<SalesTaskInfo> defaults = null, bool allowEmpty = true)
        {
            // Default text uses each task's Subject, while the client callback takes Name and
            // TypeId from the dialog's results.
            string defaultValue = string.Empty;
            string defaultText = string.Empty;
            if (defaults != null)
            {
                defaultValue = string.Join(",", defaults.Select(item => item.TypeID));
                defaultText = string.Join(",", defaults.Select(item => item.Subject));
            }

            string controlStr = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} value=""{2}"" />", id, tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, defaultValue);

            // The owner type and owner id both reach the dialog as quoted JS strings
            // ('{6}','{7}'), even though the type is formatted from an enum integer.
            string jsStr = @"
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
                         crm.BizObjectSelect.openSalesTaskSelectDig('{5}','{6}','{7}', this.value,{8}, function(v){{
                            if(v){{
                                var texts=[],values=[];
                                $.foreach_array(function(item){{
                                    texts.push(item.Name);
                                    values.push(item.TypeId);
                                }},v);
                                me.selectValue({{text:texts.join(','),value:values.join(',')}});
                            }}
                        }});
                    }}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');


            ";
            // coObjectAType is cast to its integer before formatting; isSingle is lowered to a JS
            // boolean.
            string jsCommand = string.Format(jsStr, id, width, defaultValue, HttpUtility.JavaScriptStringEncode(defaultText), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个跟单'}", diagTitle, (int)coObjectAType, coObjectATypeId, isSingle.ToString().ToLower());
            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        #endregion SalesTaskSelect

        #region MyTaskSelect

        /// <summary>
        /// 获取任务选择组件
        /// </summary>
        /// <param name="diagTitle">对话框名称</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序。默认不参与焦点顺序</param>
        /// <param name="defaults">默认任务</param>
        public static string MyTaskCommBox(string id, string diagTitle, TaskType taskType, CrmBizObjectType coObjectAType, string coObjectATypeId, bool isSingle, int width = 132, int tabIndex = 0, List<MyTaskBaseInfo> defaults = null, bool allowEmpty = true)
        {
            // Default text uses Subject, as in the sales-task box; the client callback reads Name
            // and TypeId.
            string defaultValue = string.Empty;
            string defaultText = string.Empty;
            if (defaults != null)
            {
                defaultValue = string.Join(",", defaults.Select(item => item.TypeID));
                defaultText = string.Join(",", defaults.Select(item => item.Subject));
            }

            string controlStr = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} value=""{2}"" />", id, tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty, defaultValue);

            // Task type, owner type and owner id reach the dialog as quoted strings in that order,
            // followed by the current ids and the single flag.
            string jsStr = @"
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
                         crm.BizObjectSelect.openMyTaskSelectDig('{5}','{6}','{7}','{8}', this.value,{9}, function(v){{
                            if(v){{
                                var texts=[],values=[];
                                $.foreach_array(function(item){{
                                    texts.push(item.Name);
                                    values.push(item.TypeId);
                                }},v);
                                me.selectValue({{text:texts.join(','),value:values.join(',')}});
                            }}
                        }});
                    }}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

            ";
            // Both enums are cast to integers before they are written into the quoted slots.
            string jsCommand = string.Format(jsStr, id, width, defaultValue, HttpUtility.JavaScriptStringEncode(defaultText), allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个目标'}", diagTitle, (int)taskType, (int)coObjectAType, coObjectATypeId, isSingle.ToString().ToLower());
            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        #endregion MyTaskSelect

        #region InterunitWordsManage

        /// <summary>
        /// 获取客户关键字选择组件
        /// </summary>
        /// <param name="width">宽度。默认132</param>
        /// <param name="template">模板，默认1</param>
        /// <param name="defaultColumn">默认列字段</param>
        public static string InterunitColumnCommBox(string id, int width = 132, int template = 1, string defaultColumn = "", string onChange = "")
        {
            // The input has no value attribute; the selection is applied by index in the script.
            // The keyword columns for the template are read from InterunitManager on every call.
            string controlStr = string.Format("<input type=\"text\" id=\"{0}\" name=\"{0}\"   />", id);
            List<ConstDefineCustomSettingInfo> wordsList = new InterunitManager().GetKeyWordsColumnList(template);

            StringBuilder sbOptions = new StringBuilder();
            // A leading entry with an empty value always comes first, ahead of the keyword
            // columns, so list positions are offset by one.
            sbOptions.Append("{text:'全部',value:''}");
            // Stays 0, the leading empty-value entry, when no column matches defaultColumn.
            int defaultIndex = 0;
            for (int i = 0; i < wordsList.Count; i++)
            {
                ConstDefineCustomSettingInfo w = wordsList[i];
                if (w.CoTableField == defaultColumn)
                {
                    // Offset by one for the leading entry: a match at list position 2 selects
                    // index 3. If several entries match, the last one wins.
                    defaultIndex = i + 1;//调整下拉控件的初始化默认选项
                }
                // Both the label and the field name are escaped with ReplaceJsonEscapeChar because
                // they sit inside single quotes in the option literal.
                sbOptions.AppendFormat(",{{text:'{0}',value:'{1}'}}", w.TagObjectValue.ReplaceJsonEscapeChar(), w.CoTableField.ReplaceJsonEscapeChar());
            }
            // selectIndex runs right after construction to apply defaultIndex. Neither clearing
            // nor popup selection is enabled.
            string jsStr = @"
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

            ";
            // width fills both {1} and {4} in the template; a blank onChange becomes null.
            string jsCommand = string.Format(jsStr, id, width, sbOptions.ToString(), string.IsNullOrWhiteSpace(onChange) ? "null" : onChange, width, defaultIndex);
            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        #endregion InterunitWordsManage

        #region InterunitTemplateSelect

        /// <summary>
        /// 获取客户控件
        /// </summary>
        /// <param name="width">宽度。默认132</param>
        /// <param name="tabIndex">焦点顺序，默认为1</param>
        /// <param name="value">默认模板</param>
        public static string InterunitTemplateBox(string id, int? value = null, int width = 132, int tabIndex = 1)
        {
            // The value attribute is written only when a template id is given. The full template
            // list is fetched on every call.
            string controlStr = string.Format("<input type=\"text\" id=\"{0}\" name=\"{0}\" {1} />", id, value.HasValue ? "value=\"" + value.Value.ToString() + "\"" : string.Empty);
            List<CustomerTemplateInfo> list = new InterunitTemplateManager().GetTemplateList().List;
            CustomerTemplateInfo defaultTemplate = null;
            List<string> itemValues = new List<string>();
            foreach (var item in list)
            {
                // Comparing a null value gives false for every item, so no default is found and
                // the script gets empty value and text. An id that matches no template gives the
                // same empty script values, even though the input keeps the number.
                if (value == item.TempletID)
                {
                    defaultTemplate = item;
                }
                itemValues.Add(string.Format("{{text:'{0}',value:'{1}'}}", item.Name.ReplaceJsonEscapeChar(), item.TempletID));
            }
            string jsStr = @"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    isPopSelect:true,
                    allowClear:false,
                    value:'{1}',
                    text:'{2}',
                    width:{3},
                    options:[{4}]
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');

            ";
            // Only the default's name goes through JavaScriptStringEncode here; option names were
            // escaped with ReplaceJsonEscapeChar while the list was built.
            string jsCommand = string.Format(jsStr, id, (defaultTemplate == null) ? "" : defaultTemplate.TempletID.ToString(), (defaultTemplate == null) ? "" : HttpUtility.JavaScriptStringEncode(defaultTemplate.Name), width, string.Join(",", itemValues));

            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        #endregion InterunitTemplateSelect

        #region MeetRoom

        /// <summary>
        /// 渲染会议室弹窗控件,onchange 传草对象{Id,Name},包含这两个属性
        /// </summary>
        public static string MeetRoom(string id, int? value = null, string text = null, int width = 132, int tabIndex = 0, bool allowEmpty = true, string emptyErrorMsg = null, string onChange = "")
        {
            //定义隐藏表单上传
            string controlStr = string.Format("<input type=\"text\" id=\"{0}\" name=\"{0}\" {1} />", id, value.HasValue ? "value=\"" + value.Value.ToString() + "\"" : string.Empty);
            // Display text: an explicit text wins. Otherwise a positive id is looked up through
            // MeetRoomManager and its Name used. A missing room, a zero or negative id, or no id
            // leaves the text empty, while any given id is still emitted as the value.
            string meetRoomText = string.Empty;
            //根局传入的文本内容校正控件的显示给
            if (string.IsNullOrWhiteSpace(text))
            {
                if (value.HasValue && value.Value > 0)
                {
                    var meetRoom = new ZalvoLio.OA.MeetRoomManager().GetDetail(value.Value);
                    if (meetRoom != null)
                    {
                        meetRoomText = meetRoom.Name;
                    }
                }
            }
            else
            {
                meetRoomText = text;
            }
            // onChange is written with its trailing comma, as is the validater slot, so either can
            // be empty without breaking the object literal.
            string onchangeStr =string.Empty;
            if (!string.IsNullOrWhiteSpace(onChange))
            {
                onchangeStr = string.Format("onChange:{0},",onChange);
            }
            //定义会议室选择弹框控件
            string jsStr = string.Format(@"
                var drop_{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',
                    isPopSelect:true,
                    readonly:true,
                    value:'{1}',
                    text:'{2}',
                    width:{3},
                    {4}
                    {5}
                    allowClear:true,
                    onDropDown:function(){{
                        crm.OA.MeetRoom.openSelectDialog('选择会议室',function(res){{
                            if(res){{
                                drop_{0}.selectValue({{ text:res[0].Name, value:res[0].Id }});
                                if($.isFunction(drop_{0}.onChange)){{
                                    drop_{0}.onChange(res[0])
                                }}
                            }}
                        }})
                    }}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');", id, value.HasValue ? value.Value.ToString() : string.Empty, HttpUtility.JavaScriptStringEncode(meetRoomText), width, onchangeStr, allowEmpty ? string.Empty : "validater:{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "此项必须选择一个会议室。" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'},");
            // The dialog callback uses only the first selected room, res[0]: its Name becomes the
            // text and its Id the value. The onChange function, when given, is then called with
            // that room object, which carries both Id and Name.
            AppendScriptToCache(jsStr);
            return controlStr;
        }
        #endregion
        #region CarSelect

        /// <summary>
        /// 渲染车辆弹窗控件
        /// </summary>
        public static string CarSelect(string id, int? value = null, string text = null, int width = 132, int tabIndex = 0, bool allowEmpty = true, string emptyErrorMsg = null, string onChange = "")
        {
            //定义隐藏表单上传
            string controlStr = string.Format("<input type=\"text\" id=\"{0}\" name=\"{0}\" {1} />", id, value.HasValue ? "value=\"" + value.Value.ToString() + "\"" : string.Empty);
            // Same resolution order as MeetRoom, but the looked-up text is the car's PlateNumber.
            string carText = string.Empty;
            //根局传入的文本内容校正控件的显示给
            if (string.IsNullOrWhiteSpace(text))
            {
                if (value.HasValue && value.Value > 0)
                {
                    var car = new ZalvoLio.OA.CarManager().GetDetail(value.Value);
                    if (car != null)
                    {
                        carText = car.PlateNumber;
                    }
                }
            }
            else
            {
                carText = text;
            }
            // Written with a trailing comma so the slot may be empty, as in MeetRoom.
            string onchangeStr = string.Empty;
            if (!string.IsNullOrWhiteSpace(onChange))
            {
                onchangeStr = string.Format("onChange:{0},", onChange);
            }
            //定义车辆选择弹框控件
            string jsStr = string.Format(@"
                    var drop_{0} = new crm.widgets.DropDownListBox({{
                        id:'{0}',
                        isPopSelect:true,
                        allowClear:true,
                        readonly:true,
                        value:'{1}',
                        text:'{2}',
                        width:{3},
                        {4}
                        {5}
                        onDropDown:function(){{
                            crm.OA.Car.openSelectDialog('选择车辆',function(res){{
                                if(res){{
                                    drop_{0}.selectValue({{ text:res[0].PlateNumber, value:res[0].Id }});
                                    if($.isFunction(drop_{0}.onChange)){{
                                        drop_{0}.onChange(res[0])
                                    }}
                                }}
                            }})
                        }}
                    }});

                    window['{0}']=drop_{0};
                    globalLeakManager.add('{0}');

                ", id, (value.HasValue && value.Value > 0) ? value.Value.ToString() : string.Empty, HttpUtility.JavaScriptStringEncode(carText), width, onchangeStr, allowEmpty ? string.Empty : "validater:{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "此项必须选择一个车辆。" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'},");
            // Unlike MeetRoom, the script value is set only for positive ids: value 0 gives '' in
            // the widget, though the input still carries value="0". The dialog callback takes
            // res[0], shows its PlateNumber and passes that object to onChange.
            AppendScriptToCache(jsStr);
            return controlStr;
        }
        #endregion

        #region 日期

        /// <summary>
        /// Every widget script in this class goes through this method to
        /// CrmCommonWidgetsScriptCache.AppendScript.
        /// </summary>
        private static void AppendScriptToCache(string script)
        {
            CrmCommonWidgetsScriptCache.AppendScript(script);
        }

        /// <summary>
        /// Counterpart for CSS, used by the attachment list.
        /// </summary>
        private static void AppendStyleToCache(string style)
        {
            CrmCommonWidgetsStyleCache.AppendStyle(style);
        }

        /// <summary>
        /// 弹窗日历
        /// </summary>
        /// <param name="width">默认132，-1=自适应</param>
        public static string PopupCalendar(string controlId, DateTime? date, int width = 132)
        {
            // Date-only, non-typable, optional calendar with an initial date; forwards to the full
            // overload with no comparison control, enabled, and no onchange.
            return PopupCalendar(controlId, false, false, true, string.Empty, date, width, false, "");
        }

        public static string PopupCalendar(string controlId, int width = 132)
        {
            // No initial date: routes through the foreControl overload, which passes date as null.
            return PopupCalendar(controlId, false, false, true, string.Empty, width, "");
        }


        public static string PopupCalendar(string controlId, bool isSelectTime, DateTime? date, int width = 132, string onchange = "")
        {
            // Date or date-time depending on isSelectTime; input stays read-only and optional.
            return PopupCalendar(controlId, isSelectTime, false, true, string.Empty, date, width, false, onchange);
        }

        /// <summary>
        /// 弹窗日历
        /// </summary>
        public static string PopupCalendar(string controlId, bool isSelectTime)
        {
            // Fixed width 132 and no date; routes through the foreControl overload.
            return PopupCalendar(controlId, isSelectTime, false, true, string.Empty, 132, "");
        }

        /// <summary>
        /// 弹窗日历
        /// </summary>
        /// <param name="allowInput">是否允许手动输入</param>
        /// <param name="width">默认132，-1=自适应</param>
        public static string PopupCalendar(string controlId, bool isSelectTime, bool allowInput, int width = 132, string onchange = "")
        {
            // Adds control over manual typing; still optional and without an initial date.
            return PopupCalendar(controlId, isSelectTime, allowInput, true, string.Empty, width, onchange);
        }

        /// <summary>
        /// 弹窗日历
        /// </summary>
        /// <param name="allowInput">是否允许手动输入</param>
        /// <param name="width">默认132，-1=自适应</param>
        public static string PopupCalendar(string controlId, bool isSelectTime, bool allowInput, DateTime? date, int width = 132, string onchange = "")
        {
            // As above but with an initial date forwarded to the full overload.
            return PopupCalendar(controlId, isSelectTime, allowInput, true, string.Empty, date, width, false, onchange);
        }

        /// <summary>
        /// 弹窗日历
        /// </summary>
        /// <param name="allowInput">是否允许手动输入</param>
        /// <param name="width">默认132，-1=自适应</param>
        public static string PopupCalendar(string controlId, bool isSelectTime, bool allowInput, bool allowEmpty, int width = 132, string onchange = "")
        {
            // Adds the required flag; no initial date and no comparison control.
            return PopupCalendar(controlId, isSelectTime, allowInput, allowEmpty, string.Empty, width, onchange);
        }

        /// <summary>
        /// 弹窗日历
        /// </summary>
        /// <param name="allowInput">是否允许手动输入</param>
        /// <param name="width">默认132，-1=自适应</param>
        public static string PopupCalendar(string controlId, bool isSelectTime, bool allowInput, bool allowEmpty, DateTime? date, int width = 132, string onchange = "")
        {
            // Required flag plus initial date; forwards with an empty comparison control.
            return PopupCalendar(controlId, isSelectTime, allowInput, allowEmpty, string.Empty, date, width, false, onchange);
        }

        /// <summary>
        /// 弹窗日历
        /// </summary>
        /// <param name="allowInput">是否允许手动输入</param>
        /// <param name="foreControl">要对比的时间控件Id</param>
        /// <param name="width">默认132，-1=自适应</param>
        public static string PopupCalendar(string controlId, bool isSelectTime, bool allowInput, bool allowEmpty, string foreControl, int width = 132, string onchange = "")
        {
            // Every overload without a date reaches the full method here with date null, so the
            // input starts empty and the script sets no value or text.
            return PopupCalendar(controlId, isSelectTime, allowInput, allowEmpty, foreControl, null, width, false, onchange);
        }

        /// <summary>
        /// 弹窗日历
        /// </summary>
        /// <param name="allowInput">是否允许手动输入</param>
        /// <param name="foreControl">要对比的时间控件Id</param>
        /// <param name="width">默认132，-1=自适应</param>
        public static string PopupCalendar(string controlId, bool isSelectTime, bool allowInput, bool allowEmpty, string foreControl, DateTime? date, int width = 132, bool disabled = false, string onchange = "", bool allowClear = true, string foreControlError = "")
        {
            // maxlength is 14 when time is selectable and 8 otherwise. The initial value uses
            // yyyy-MM-dd, with HH:mm added when time is selectable, and is empty without a date.
            int maxLength = isSelectTime ? 14 : 8;
            string defaultDateStr = date.HasValue ? date.Value.ToString(isSelectTime ? "yyyy-MM-dd HH:mm" : "yyyy-MM-dd") : string.Empty;

            string controlStr = string.Format("<input type=\"text\" id=\"{0}\" name=\"{0}\"   maxlength=\"{1}\" value=\"{2}\" />", controlId, maxLength, defaultDateStr);

            StringBuilder jsCommand = new StringBuilder();

            // The constructor call is built piece by piece. For id dtEnd, date only and defaults
            // it starts window['dtEnd']=new crm.widgets.DropDownListBox({selectData:
            // true,selectTime:false,id:'dtEnd',readonly:true,allowClear:true,width:132,disabled:false,
            // then adds the validater and closes with "});".
            jsCommand.AppendFormat(@"
window['{0}']=new crm.widgets.DropDownListBox({{selectData: true", controlId);

            jsCommand.AppendFormat(",selectTime:{0}", isSelectTime.ToString().ToLower());
            jsCommand.AppendFormat(",id:'{0}'", controlId);
            // readonly is the inverse of allowInput, so typing is possible only when allowInput is
            // true.
            jsCommand.AppendFormat(",readonly:{0}", (!allowInput).ToString().ToLower());
            jsCommand.AppendFormat(",allowClear:{0}", allowClear.ToString().ToLower());
            jsCommand.AppendFormat(",width:{0}", width);
            jsCommand.AppendFormat(",disabled:{0}", disabled.ToString().ToLower());

            if (!string.IsNullOrWhiteSpace(onchange))
            {
                jsCommand.AppendFormat(",onchange:{0}", onchange);
            }

            // value and text get the same formatted string, so what is shown and what is submitted
            // match from the start.
            if (date.HasValue)
            {
                jsCommand.AppendFormat(",value:'{0}',text:'{0}'", defaultDateStr);
            }

            // The validater always carries the date-format rule. Its object is left open here so
            // the optional required and comparison rules can be appended inside it.
            jsCommand.Append(@",validater:{format: crm.widgets.Validate.format.date, formatErrMsg: '" + UILang.CrmCommonWidgets.DATE_FORMAT_ERROR + "'");
            // The required rule is added only when allowEmpty is false, using the shared localized
            // message.
            jsCommand.Append(allowEmpty ? string.Empty : string.Format(",allowEmpty: false, emptyErrMsg: '{0}'", UILang.CrmCommonWidgets.DATE_NOTEMPTY));
            //效验结束日期必须大于开始日期
            jsCommand.Append(string.IsNullOrEmpty(foreControl) ? string.Empty : string.Format(",minValueEl:'{0}',valueErrMsg:'{1}'", foreControl, (string.IsNullOrWhiteSpace(foreControlError) ? UILang.CrmCommonWidgets.DATE_LESS_STARTDATE : foreControlError)));

            // Closes the validater object; the next append closes the options object and the
            // constructor call.
            jsCommand.Append("}");

            jsCommand.Append("});");
            jsCommand.AppendFormat("globalLeakManager.add('{0}');\r\n", controlId);

            AppendScriptToCache(jsCommand.ToString());
            return controlStr;
        }

        /// <summary>
        /// 内嵌日历
        /// </summary>
        public static void InnerCalender(string renderTo, string jsOnSelect)
        {
            // Date-only inline calendar with no initial date.
            InnerCalender(renderTo, jsOnSelect, false);
        }

        public static void InnerCalender(string renderTo, string jsOnSelect, DateTime? date)
        {
            // Date-only inline calendar with an initial date.
            InnerCalender(renderTo, jsOnSelect, false, date);
        }

        /// <summary>
        /// 内嵌日历
        /// </summary>
        public static void InnerCalender(string renderTo, string jsOnSelect, bool isSelectTime)
        {
            // Chooses date or date-time and leaves the initial date unset.
            InnerCalender(renderTo, jsOnSelect, isSelectTime, null);
        }

        /// <summary>
        /// 内嵌日历
        /// </summary>
        public static void InnerCalender(string renderTo, string jsOnSelect, bool isSelectTime, DateTime? date)
        {
            // A blank container id queues nothing; the method simply returns.
            if (string.IsNullOrWhiteSpace(renderTo)) return;

            // These are %-style tokens read by the client Calendar, not .NET format strings; they
            // produce the same yyyy-MM-dd layout used elsewhere here.
            string dateFormat = isSelectTime ? "%Y-%m-%d %H:%M" : "%Y-%m-%d";

            StringBuilder jsCommand = new StringBuilder("Calendar.setup({bottomBar: true,animation:true,selectionType: Calendar.SEL_SINGLE");

            jsCommand.AppendFormat(",dateFormat:'{0}'", dateFormat);
            // showTime gets the number 24 when time is selectable, otherwise the literal false.
            jsCommand.AppendFormat(",showTime:{0}", isSelectTime ? "24" : false.ToString().ToLower());
            jsCommand.AppendFormat(",cont:'{0}'", renderTo);

            if (date.HasValue)
            {
                // The initial time is passed as four digits in HHmm form, so 9:05 becomes '0905'.
                jsCommand.AppendFormat(",date:'{0}',time:'{1}'", date.Value.ToString("yyyy-MM-dd"), date.Value.ToString("HHmm"));
            }

            if (!string.IsNullOrWhiteSpace(jsOnSelect))
            {
                // The C# "\\n" puts the two characters \n into the JS literal, so selections are
                // joined by newlines before jsOnSelect receives them. With SEL_SINGLE there is one
                // entry and no newline.
                jsCommand.Append(",onSelect:function(){" + jsOnSelect + "(this.selection.print('" + dateFormat + "').join('\\n'));}");
            }

            jsCommand.Append("})");
            AppendScriptToCache(jsCommand.ToString());
        }

        #endregion 日期

        #region 按钮组

        /// <summary>
        /// 搜索按钮
        /// </summary>
        /// <param name="onMoreConditionCick">参数1=true/false,没有参数2</param>
        public static string SearchBtn(string id, string value, bool showMoreCondition, string onSearchClick = null, string onMoreConditionCick = null)
        {
            StringBuilder sbHtml = new StringBuilder();
            // The plain layout is a single bt75 button. The expanded layout places the search
            // button and a btnmorecondition toggle in a one-row table.
            if (!showMoreCondition)
            {
                sbHtml.AppendFormat("<input type=\"button\" id=\"{0}\" class=\"bt75\" value=\"{1}\" title=\"{1}\"  />", id, value);
            }
            else
            {
                sbHtml.Append("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr>");
                sbHtml.AppendFormat("<td><input type=\"button\" id=\"{0}\" class=\"searchbtn\"  value=\"{1}\" title=\"{1}\" /></td>", id, value);
                sbHtml.AppendFormat("<td><input type=\"button\" id=\"btnmorecondition\" class=\"morecondition\" title=\"更多条件\" /></td>");
                sbHtml.Append(" </tr></table>");
            }

            if (!string.IsNullOrWhiteSpace(onSearchClick))
            {
                // The click handler is bound by id only when onSearchClick is given; it must be a
                // function expression or name.
                AppendScriptToCache(string.Format("$('#{0}').click({1})", id, onSearchClick));
            }

            if (showMoreCondition && !string.IsNullOrWhiteSpace(onMoreConditionCick))
            {
                // Toggle state lives in the morecondition_act class. A click without the class
                // calls the callback with true and adds the class; a click with it calls false and
                // removes it. The handler is bound to the fixed id btnmorecondition, not to id.
                AppendScriptToCache(
string.Format(@"$('#btnmorecondition').click(function(){{
                    var jo=$(this);
                    if(!jo.hasClass('morecondition_act')){{
                        {0}(true);//展开状态
                        jo.addClass('morecondition_act');

                    }}else{{
                        {0}(false);//收起状态
                        jo.removeClass('morecondition_act');
                    }}
                }})", onMoreConditionCick));
            }
            return sbHtml.ToString();
        }

        #endregion 按钮组

        #region  批注插件

        /// <summary>
        /// 批注控件
        /// </summary>
        /// <param name="objectType">CRM业务对象枚举</param>
        /// <param name="typeID">CRM业务对象Id</param>
        /// <param name="setcomplete">是否能设置完成状态按钮</param>
        /// <param name="state">当前状态</param>
        /// <param name="dialogTitle">弹窗标题</param>
        /// <param name="isShowHeader">是否显示模块批注标识（计划总结）</param>
        /// <returns>返回渲染控件HTML</returns>
        public static string CommentControl(CrmBizObjectType objectType, string typeID, bool? setcomplete, TaskCompleteStateType? state, bool? isSmmaryComment, string dialogTitle, bool isShowHeader)
        {
            // Any exception while building makes the method return the exception message as its
            // markup, and then no script is queued.
            try
            {
                StringBuilder sbScript = new StringBuilder();
                // The module name comes from the display-name table keyed by the enum member's
                // name; it is used only in the optional header.
                string curModuleName = (string)EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType))[objectType.ToString()];
                // The container id is fixed, and every script below addresses #CommentContainer by
                // that id.
                string controlStr = @"<div id=""CommentContainer""></div>";

                #region 绘制js处理方法
                // getCommentPartial clears the container, then rebuilds it from an optional
                // header, a spacer and the content fetched over AJAX.
                sbScript.Append(@"
                    var getCommentPartial=function(){
                        $('#CommentContainer').html('');
                        var comment=[];");
                if (isShowHeader)
                {
                    sbScript.AppendFormat(@"comment.push('<div class=""details-title"">{0}批注</div>');", curModuleName);
                }
                sbScript.Append(@"comment.push('<div style=""font-size:5px"">&nbsp;</div>');");
                sbScript.Append(@"        
                        $.ajax({
                ");
                // The random _ parameter gives each GET a new URL, so a cached reply is not reused
                // after comments change.
                sbScript.AppendFormat(@"url:convertUrl('~/Common/GetCommentPartial/?objectType={0}&typeID={1}&_='+Math.random()),", objectType, typeID);
                // On success, content is shown only when the response is longer than four
                // characters. A shorter reply leaves the container empty, header included, because
                // it was cleared first. On error, a failure message is shown along with the
                // header.
                sbScript.Append(@"
                        type:'GET',
                        error:function(){
                            comment.push('<div id=""CommentContent"">批注加载失败。</div>');
                            $('#CommentContainer').html(comment.join(''));
                        },
                        success:function(returnData){
                            if(returnData.length>4){
                                comment.push('<div id=""CommentContent"">');
                                comment.push(returnData);
                                comment.push('</div>');
                                $('#CommentContainer').html(comment.join(''));
                            }
                        }
                    });
                    }
                ");

                // removeComment deletes the DOM node comment_<id>. openPostil opens the
                // add-comment dialog in the top window.
                sbScript.Append(@"
                var removeComment=function(typeID){$.removeNode('comment_'+typeID)}
                function openPostil() {
                    top.crm.widgets.Dialog.showModal({");
                // dialogTitle is written inside single quotes as given.
                sbScript.AppendFormat(@"title: '{0}',", dialogTitle);
                sbScript.Append(@"        
                        width: 400,
                        height: 190,
                        isCenter: true,
                        maximized: false,
                        titleCloseBtCallback: false,
                        parent: window,
                        args: null,");
                // Null nullable arguments format as empty strings, so the dialog URL then carries
                // setcomplete=, state= or isSmmaryComment= with no value. The dialog's callback
                // reloads the list through getCommentPartial.
                sbScript.AppendFormat(@"url: convertUrl('~/Common/CommentOperation/?crmObject={0}&typeId={1}&setcomplete={2}&state={3}&isSmmaryComment={4}'),", objectType, typeID, setcomplete, state, isSmmaryComment);
                // Clicks are delegated from document.body. The element with id AddComment opens
                // the dialog; any element whose class is exactly postilremove starts a delete
                // after confirmation, using its value attribute as the comment id.
                sbScript.Append(@"callback: function(res){getCommentPartial();}
                    });
                }
                $(document.body).click(function(e){
                    if(e.target.id=='AddComment'){
                        openPostil();
                    }
                    else if(e.target.className=='postilremove'){
                        top.crm.widgets.MessageBox.okcancel('确定要删除批注吗？', '确认删除', function () {
                        var value = $(e.target).attr('value');
                        top.crm.widgets.MessageBox.waitBox('正在删除批注...', 600000);");
                // The delete posts the id and object type. On res.error the server's message is
                // shown and the node stays; otherwise only that node is removed, without reloading
                // the list.
                sbScript.AppendFormat(@"$.post(convertUrl('~/Common/RemoveComment/?typeID=')+value+'&objectType={0}', ", objectType);
                sbScript.Append(@"function (res) {");
                sbScript.Append(@"top.crm.widgets.MessageBox.closeWaitbox();
                            if (res.error)
                                top.crm.widgets.MessageBox.error(res.error.message, '操作错误');
                            else
                                removeComment(value);
                        }, 'JSON');
                    });
                    }
                });                
                getCommentPartial();
                ");
                #endregion
                // The list is first loaded by the getCommentPartial() call at the end of the
                // queued script.
                AppendScriptToCache(sbScript.ToString());
                return controlStr;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        #endregion

        #region 富文本编辑器

        /// <summary>
        /// 生成KindEditor2编辑器
        /// </summary>
        /// <param name="height">默认200</param>
        /// <param name="autoContainerWidth">自动滴哦啊用文字块容器的宽度</param>
        public static string HtmlEditor2(string controlId, string defaultVal,
           int tabIndex = 0, ContentTemplateType? templateType = null, int height = 200, bool autoContainerWidth = true, int width = -1, bool readonlyMode = false, bool isUseSampleConfig = false, bool isFocus = false)
        {
            StringBuilder sbControlHtml = new StringBuilder(512);
            // Desktop requests get a hidden textarea replaced by KindEditor; when
            // ViewHelper.IsMobileDev is true, a visible textarea is wrapped by nicEditor. Both
            // publish the editor as window[controlId].
            if (!ViewHelper.IsMobileDev())
            {
                sbControlHtml.AppendFormat("<textarea id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"display:none\">", controlId, tabIndex);
                // The exact value <p></p> is treated as empty. Other content passes through
                // LocalImageDecode and is then HTML-encoded, so the textarea holds it as text that
                // the editor loads back as HTML.
                sbControlHtml.Append(defaultVal == "<p></p>" ? "" : HttpUtility.HtmlEncode(ViewHelper.LocalImageDecode(defaultVal)));
                sbControlHtml.Append("</textarea>");

                // The toolbar list named here is cloned per control in the script, so the splices
                // below change only this editor's copy.
                var config = isUseSampleConfig ? "KindEditor_config2" : "KindEditor_config1";
                // The current user's right to the local-image module decides whether 'topicrec' is
                // added to the toolbar.
                var isLocalImage = ModuleValidateManager.Instance.IsValid(Frame.Const.SoftWareMoudle.LocalImage, UserHelper.CurrentUserConfigInfo.UserTypeID) ? "true" : "false";
                // 'template' is spliced in at index 2 first and 'topicrec' at index 3, so with
                // both they sit side by side. Width is '100%' when autoContainerWidth is set or
                // width ≤ 0. A non-positive height falls back to 200 and serves as both height and
                // minHeight. templateType is sent as its integer, or 0 when absent.
                string jsScript = string.Format(@"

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

                ", controlId
           , autoContainerWidth || width <= 0 ? "'100%'" : width.ToString()
           , height > 0 ? height : 200
           , config, (templateType.HasValue).ToString().ToLower()
           , templateType.HasValue ? (int)templateType.Value : 0
           , readonlyMode.ToString().ToLower()
           , ResourceRef.ResourceUrl("kindeditor")
           , isLocalImage);

                // With isFocus, window[controlId] is assigned whatever focus() returns, not the
                // editor variable itself.
                if (isFocus)
                {
                    jsScript += " window['" + controlId + "']=" + controlId + ".focus();";
                }
                else
                {
                    jsScript += " window['" + controlId + "']=" + controlId + ";";
                }

                AppendScriptToCache(jsScript);
            }
            else
            {
                // The mobile textarea is visible and sized directly: width in px when positive,
                // else 100%. height is used as given here and again as nicEditor's maxHeight.
                sbControlHtml.AppendFormat("<textarea id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2};height:{3}px\">", controlId, tabIndex, width > 0 ? width + "px" : "100%", height);
                sbControlHtml.Append(defaultVal == "<p></p>" ? "" : HttpUtility.HtmlEncode(ViewHelper.LocalImageDecode(defaultVal)));
                sbControlHtml.Append("</textarea>");
                string jsScript = string.Format(@" var {0}=new nicEditor({{
                                                    iconsPath: '" + ResourceRef.ResourceUrl("niceditor/nicEditorIcons.gif") + @"',
                                                    maxHeight: {1},
                                                    buttonList: ['bold', 'italic', 'underline', 'left', 'center', 'right', 'justify', 'ol', 'ul', 'fontSize', 'fontFamily', 'fontFormat', 'image', 'upload', 'forecolor']
                                                }}).panelInstance('{0}');

                                            globalLeakManager.add('{0}');
                                            window['{0}']={0};

                                        ", controlId, height);
                AppendScriptToCache(jsScript);
            }
            return sbControlHtml.ToString();
        }


        /// <summary>
        /// Html只读文本框
        /// </summary>
        public static string htmlDisplayField(string controlId, string content, int? width = null)
        {
            // Content is decoded and HTML-encoded into a hidden textarea, and the client
            // htmlDisplayField widget is pointed at it by id. A null width becomes '100%'; a
            // number is passed unquoted.
            StringBuilder sbControlHtml = new StringBuilder(512);
            sbControlHtml.AppendFormat("<textarea id=\"{0}\" name=\"{0}\" style=\"display:none\">", controlId);
            sbControlHtml.Append(HttpUtility.HtmlEncode(ViewHelper.LocalImageDecode(content)));
            sbControlHtml.Append("</textarea>");

            string jsScript = "new crm.widgets.htmlDisplayField({ taregtEl: '" + controlId + "', width: " + (!width.HasValue ? "'100%'" : width.Value.ToString()) + " });";
            AppendScriptToCache(jsScript);
            return sbControlHtml.ToString();
        }

        public static string htmlDisplayField2(string controlId, string content, int? width = null)
        {
            // No script here: the decoded content is inserted into the div as markup, unencoded,
            // so it renders as HTML. Width is 100% or the given px, and horizontal overflow
            // scrolls.
            StringBuilder sbControlHtml = new StringBuilder(512);
            sbControlHtml.AppendFormat("<div id=\"{0}\"  style=\"height:auto;width:{1};overflow-y:hidden;overflow-x:auto;\" class=\"htmlcontent\">", controlId, (!width.HasValue ? "100%" : width.Value.ToString() + "px"));
            sbControlHtml.Append(ViewHelper.LocalImageDecode(content));
            sbControlHtml.Append("</div>");

            return sbControlHtml.ToString();
        }

        #endregion 富文本编辑器

        #region 树控件

        public static string PopupTree(string controlId, TreeType type, int tabindex, int width = 132, int coTempletId = 1, string onchange = "", bool disabledTemplateifferentNode = false, bool allowEmpty = true, string disabledNodes = "")
        {
            // Starts with no default id or text; the rest is forwarded unchanged.
            return GetTreeControlStr(controlId, type, tabindex, width, coTempletId, string.Empty, string.Empty, onchange, disabledTemplateifferentNode, allowEmpty, disabledNodes);
        }

        private static string GetTreeControlStr(string controlId, TreeType type, int tabindex, int width, int coTempletId, string defaultTypeId, string defaultText, string onchange = "", bool disabledTemplateifferentNode = false, bool allowEmpty = true, string disabledNodes = "", string errorMsg = "", bool disabled = false)
        {
            // Tree metadata for the current user, type and template supplies the dialog title; it
            // is fetched on every render.
            var treetypeInfo = TreeCommonManager.GetTreeTypeInfo(UserHelper.CurrentUser, type, coTempletId);
            // Text is looked up only when an id is given without text; a supplied text is used as
            // is, without checking it against the id.
            if (!string.IsNullOrWhiteSpace(defaultTypeId) && string.IsNullOrWhiteSpace(defaultText))
            {
                defaultText = new TreeCommonManagerDAL().SelectNodeName(treetypeInfo, defaultTypeId);
            }
            //验证未通过消息提示
            if (string.IsNullOrEmpty(errorMsg))
            {
                // An empty errorMsg falls back to the default required message, which is used only
                // when allowEmpty is false.
                errorMsg = "此项不能为空。";
            }
            // tabindex is always written here, including 0, unlike the picker boxes above.
            string controlStr = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" tabindex=""{1}"" value=""{2}""/>", controlId, tabindex, defaultTypeId);

            // At open time, the widget's own DisabledTemplateifferentNode and coTempletId fields
            // are appended to the dialog URL through this, so changes to those fields apply on the
            // next open. The dialog's callback argument goes straight to selectValue.
            string jsStr = @"
                var drpTree{0} = new crm.widgets.DropDownListBox({{
                    id:'{0}',width:{1}, value:'{4}', text:'{5}',allowClear:true,isPopSelect:true, onDropDown:function(){{
                        top.crm.widgets.Dialog.showModal({{
                            url: '{2}'+'&DisabledTemplateifferentNode='+this.DisabledTemplateifferentNode+'&coTempletId='+this.coTempletId, title:'{3}', width: 800, height: 600, maximized: false, callback:function(objArg){{
                                drpTree{0}.selectValue(objArg);
                            }}
                        }});
                    }},
                    onchange:{6},
                    validater:{7},
                    disabled:{8},
                    DisabledTemplateifferentNode:{9},
                    coTempletId:{10}
                }});
                window['{0}']=drpTree{0}; globalLeakManager.add('{0}');
                ";
            // The base URL already has a query string (?type=…&disabledNodes=…), which is why the
            // client appends with &. type is written as its enum integer, and the title is "选择"
            // plus the tree's display name.
            string jsCommand = string.Format(jsStr, controlId, width, ResourceRef.Url("~/Common/TreeList/?type=" + (int)type + "&disabledNodes=" + disabledNodes),
                "选择" + treetypeInfo.DisplayName, defaultTypeId, HttpUtility.JavaScriptStringEncode(defaultText), string.IsNullOrWhiteSpace(onchange) ? "null" : onchange, allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'" + errorMsg + "'}", disabled.ToString().ToLower(), disabledTemplateifferentNode.ToString().ToLower(), coTempletId);
            AppendScriptToCache(jsCommand);
            return controlStr;
        }

        public static string PopupTree(string controlId, TreeType type, int tabindex, string defaultValue, int width = 132, int coTempletId = 1, string onchange = "", bool disabledTemplateifferentNode = false, bool allowEmpty = true)
        {
            // Default id only; the text is looked up from the tree when the widget is built.
            return GetTreeControlStr(controlId, type, tabindex, width, coTempletId, defaultValue, string.Empty, onchange, disabledTemplateifferentNode, allowEmpty);
        }

        public static string PopupTree(string controlId, TreeType type, int tabindex, string defaultValue, string defaultText, int width = 132, int coTempletId = 1, string onchange = "", bool disabledTemplateifferentNode = false)
        {
            // Both id and text given, so no lookup; allowEmpty keeps its default of true.
            return GetTreeControlStr(controlId, type, tabindex, width, coTempletId, defaultValue, defaultText, onchange, disabledTemplateifferentNode);
        }


        public static string PopupTree(string controlId, TreeType type, string defaultValue, string defaultText, int tabindex, int width = 132, int coTempletId = 1, string onchange = "", bool disabledTemplateifferentNode = false, bool allowEmpty = true, string errorMsg = "", string disabledNodes = "", bool disabled = false)
        {
            // Full forwarding, including a custom error message, disabled nodes and the disabled
            // state.
            return GetTreeControlStr(controlId, type, tabindex, width, coTempletId, defaultValue, defaultText, onchange, disabledTemplateifferentNode, allowEmpty, disabledNodes, errorMsg, disabled);
        }

        #endregion 树控件

        #region 下拉枚举

        /// <summary>
        /// 获取动态枚举类型 下拉控件
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <param name="controlId">Id</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="defaultVal">默认选项</param>
        /// <param name="isShowManageButton">是否显示管理按钮</param>
        /// <param name="onChangeFnName">回调</param>
        /// <param name="annexList">附加项</param>
        /// <param name="width">宽度默认132</param>
        /// <param name="allowMulitSelect">允许多重选择</param>
        /// <param name="isAllowEdit">允许编辑</param>
        public static string ShowDynamicEnumList(EnumType enumType, string controlId, int tabIndex, string defaultVal,
            bool isShowManageButton, string onChangeFnName,
            List<ListItem> annexList,
            int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false,
            bool allowEmpty = true, bool allowcopy = false, bool disabled = false, string emptyErrorMsg = null)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            // The multiple attribute is set only for allowMulitSelect; the width is applied both
            // to the select and to the widget.
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2}px\" {3}>", controlId, tabIndex, width, allowMulitSelect ? "multiple=\"multiple\"" : "");

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                // Annex items come first and are marked annexItem="true"; their text and value are
                // written as given.
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            //枚举数据
            ListAndTotalCount<EnumItemInfo<EnumType>> enumData = null;
            try
            {
                enumData = new EnumManager(enumType).GetList();
            }
            catch
            {
                throw;
            }
            // Enum names and ids are HTML-encoded. When the list is null or its TotalCount is 0,
            // only annex items remain.
            if (enumData != null && enumData.TotalCount > 0)
            {
                if (!allowMulitSelect)
                {
                    foreach (var item in enumData.List)
                    {
                        // Single select: the option whose ID equals defaultVal exactly is marked
                        // selected; a null or empty default selects none.
                        if (!string.IsNullOrEmpty(defaultVal) && defaultVal == item.ID)
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", HttpUtility.HtmlEncode(item.Name), HttpUtility.HtmlEncode(item.ID));
                        }
                        else
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", HttpUtility.HtmlEncode(item.Name), HttpUtility.HtmlEncode(item.ID));
                        }
                    }
                }
                else
                {
                    // Multi select: defaultVal is split on commas with no trimming, so "1,2"
                    // selects IDs 1 and 2, but "1, 2" selects only 1 because " 2" matches no ID.
                    List<string> defaultsel = string.IsNullOrEmpty(defaultVal) ? new List<string>() : defaultVal.Split(',').ToList<string>();
                    foreach (var item in enumData.List)
                    {
                        if (defaultsel.Contains(item.ID))
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", HttpUtility.HtmlEncode(item.Name), HttpUtility.HtmlEncode(item.ID));
                        }
                        else
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", HttpUtility.HtmlEncode(item.Name), HttpUtility.HtmlEncode(item.ID));
                        }
                    }
                }
            }
            sbHtml.Append("</select>");

            var enumTypeDisplayName = EnumNameConvert.GetDynamicEnumTypeDisplayName(enumType);
            //弹窗回调Js
            string onManageClickCallback = "";
            string manageLink = "";
            // && binds tighter than ||. The manage link therefore appears for FrequencyType in
            // every case, and for other types only when isShowManageButton is set and the current
            // user is an admin.
            if (enumType == EnumType.FrequencyType || isShowManageButton && UserHelper.CurrentUser.IsAdmin)
            {
                manageLink = string.Format("<a class=\"enum_m\" id=\"{0}_enum_m\" href=\"javascript:void(0)\">管理选项</a>", controlId);
                // Software and system lists use the content-template manager, customer templates
                // and assess types open their own dialogs, and all other types use the generic
                // enum manager. The generic dialogs receive <controlId>_cb to reload the list.
                if (enumType == EnumType.OptionalSoftWare || enumType == EnumType.LoginSoftware || enumType == EnumType.ReportSoftware || enumType == EnumType.OnlineSoftware ||
                    enumType == EnumType.OtherSoftware || enumType == EnumType.OperationSystem || enumType == EnumType.Database)
                {
                    onManageClickCallback = string.Format("crm.Enum.openContentTemplateManagerDlg('{0}管理', {1},{2}_cb)", enumTypeDisplayName, (int)enumType, controlId);
                }
                else if (enumType == EnumType.CustomerTempletEnum)
                {
                    onManageClickCallback = string.Format("crm.Customer.showCustomerTemplateDlg()");
                }
                else if (enumType == EnumType.AssessType)
                {
                    onManageClickCallback = "crm.Action.showAssessTemplateDlg()";
                }
                else
                {
                    onManageClickCallback = string.Format("crm.Enum.openManagerDlg('{0}管理', {1},{2}_cb)", enumTypeDisplayName, (int)enumType, controlId);
                }
            }

            StringBuilder jsCommand = new StringBuilder(512);
            // When required, the validation object uses the custom message escaped with
            // ReplaceJsonEscapeChar, or the default message.
            string validaterStr = allowEmpty ? string.Empty : ",validater:{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "必需选择或输入一项" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'}";
            // readonly is !isAllowEdit, nocopy is !allowcopy, listExtArea holds the manage link
            // markup (or ''), and value carries defaultVal when not blank. Slots {5}–{7} start
            // with a comma when present, so empty ones still leave a valid object literal.
            jsCommand.AppendFormat("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},isMultiSelect:{2},readonly:{3},nocopy:{8},disabled:{9},listExtArea:'{4}'{5}{6}{7}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, width, allowMulitSelect ? "true" : "false",
                isAllowEdit ? "false" : "true", manageLink,
                string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName,
                string.IsNullOrWhiteSpace(defaultVal) ? "" : ",value:'" + defaultVal + "'",
                validaterStr, (!allowcopy).ToString().ToLower(), disabled.ToString().ToLower());
            // The reload callback and click binding are emitted only when isShowManageButton is
            // true. <controlId>_cb passes the dialog's rows to crm.Enum.reload for this widget.
            if (isShowManageButton)
            {
                jsCommand.AppendFormat("var {0}_cb=function(enumRows){{crm.Enum.reload(enumRows,{0})}};\r\n", controlId);
                jsCommand.AppendFormat("$('#{0}_enum_m').click(function(){{ {1} }});\r\n", controlId, onManageClickCallback);
            }
            AppendScriptToCache(jsCommand.ToString());
            return sbHtml.ToString();
        }

        public static string ShowDynamicEnumList(EnumType enumType, string controlId, int tabIndex, string defaultVal,
            bool isShowManageButton,
            List<ListItem> annexList,
            int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // No onchange; all other options keep their defaults.
            return ShowDynamicEnumList(enumType, controlId, tabIndex
                , defaultVal, isShowManageButton, null, annexList, width, allowMulitSelect, isAllowEdit);
        }

        public static string ShowDynamicEnumList(EnumType enumType, string controlId, int tabIndex, string defaultVal,
            List<ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // Manage button on, no onchange.
            return ShowDynamicEnumList(enumType, controlId, tabIndex
                , defaultVal, true, null, annexList, width, allowMulitSelect, isAllowEdit);
        }

        public static string ShowDynamicEnumList(EnumType enumType, string controlId, int tabIndex, string defaultVal,
            string onChangeFnName,
            int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // Manage button on, onchange given, no annex items.
            return ShowDynamicEnumList(enumType, controlId, tabIndex
                , defaultVal, true, onChangeFnName, null, width, allowMulitSelect, isAllowEdit);
        }

        public static string ShowDynamicEnumList(EnumType enumType, string controlId, int tabIndex, string defaultVal,
            bool isShowManageButton,
            int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // No annex items and no onchange; manage button as given.
            return ShowDynamicEnumList(enumType, controlId, tabIndex
                , defaultVal, isShowManageButton, null, null, width, allowMulitSelect, isAllowEdit);
        }

        public static string ShowDynamicEnumList(EnumType enumType, string controlId, int tabIndex, string defaultVal,
            int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // Manage button on, with no annex items and no onchange.
            return ShowDynamicEnumList(enumType, controlId, tabIndex
                , defaultVal, true, null, null, width, allowMulitSelect, isAllowEdit);
        }

        public static string ShowDynamicEnumList(EnumType enumType, string controlId, int tabIndex, List<ListItem> annexList,
            int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // No default value, manage button on.
            return ShowDynamicEnumList(enumType, controlId, tabIndex, null
                , true, null, annexList, width, allowMulitSelect, isAllowEdit);
        }

        public static string ShowDynamicEnumList(EnumType enumType, string controlId, int tabIndex,
            int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false)
        {
            // No default, no annex items, manage button on.
            return ShowDynamicEnumList(enumType, controlId, tabIndex, null
                , true, null, null, width, allowMulitSelect, isAllowEdit);
        }

        /// <summary>
        /// 获取带权限的枚举列表
        /// </summary>
        public static string ShowNamedEnumListByLog(Type enumType, string controlId, int tabIndex,
            Enum defaultVal, string onChangeFnName,
            List<ListItem> annexList,
            string currentUserTypeId, int width = 132, bool allowMulitSelect = false, bool disabled = false, List<Enum> shields = null)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            // The select has no multiple attribute; allowMulitSelect affects only the client
            // widget's isMultiSelect.
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2}px\">", controlId, tabIndex, width);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            // A null shield list is replaced by a new one. A passed-in list is extended in place
            // by the built-in shields below, so the caller's list grows with each call.
            if (shields == null)
            {
                shields = new List<Enum>();
            }
            // Built-in shields for these two enum types remove members that this list does not
            // offer.
            if (enumType == typeof(FormType))
            {
                shields.Add(FormType.FieldArrayByRows);
            }
            if (enumType == typeof(FormFieldShowType))
            {
                shields.Add(FormFieldShowType.不可见);
                shields.Add(FormFieldShowType.员工);
                shields.Add(FormFieldShowType.树_复选);
                shields.Add(FormFieldShowType.树_单选);
            }

            // Enum.GetNames and Enum.GetValues return members in the same value order, so names[i]
            // and intvalues[i] describe one member. The cast to int[] requires an int-backed enum.
            Hashtable ht = EnumNameConvert.GetNamedEnumNameDict(enumType);
            int[] intvalues = (int[])Enum.GetValues(enumType);
            var names = Enum.GetNames(enumType);

            // Module rights for the given user type; consulted only inside the switch below.
            var loggedModules = ModuleValidateManager.Instance.ModulesOfHasRight(currentUserTypeId);

            for (int i = 0; i < names.Length; i++)
            {
                if (shields.Count > 0)
                {
                    // Shields are matched by name through ToString, so a shield hides the member
                    // with the same name.
                    if (shields.FindAll(item => item.ToString() == names[i]).Count > 0)
                    {
                        continue;
                    }
                }

                string itemText = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, names[i]), ht);

                // Only the listed names can become options. Common, Commodity and Employee always
                // appear, the others need the matching module right, and any unlisted member is
                // left out. Linkman needs the Interunit right, and SalesRegister the SalesTask
                // right.
                switch (names[i])
                {
                    case "Common":
                    case "Commodity":
                    case "Employee":
                        sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                        break;
                    case "Fee":
                        if (loggedModules.Contains(Frame.Const.SoftWareMoudle.Fee))
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                        }
                        break;
                    case "Price":
                        if (loggedModules.Contains(Frame.Const.SoftWareMoudle.Price))
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                        }
                        break;
                    case "Contract":
                        if (loggedModules.Contains(Frame.Const.SoftWareMoudle.Contract))
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                        }
                        break;
                    case "Activity":
                        if (loggedModules.Contains(Frame.Const.SoftWareMoudle.Activity))
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                        }
                        break;
                    case "Interunit":
                    case "Linkman":
                        if (loggedModules.Contains(Frame.Const.SoftWareMoudle.Interunit))
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                        }
                        break;
                    case "Service":
                        if (loggedModules.Contains(Frame.Const.SoftWareMoudle.Service))
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                        }
                        break;
                    case "SalesTask":
                    case "SalesRegister":
                        if (loggedModules.Contains(Frame.Const.SoftWareMoudle.SalesTask))
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                        }
                        break;
                    case "MyTask":
                        if (loggedModules.Contains(Frame.Const.SoftWareMoudle.MyTask))
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                        }
                        break;
                }
            }
            // Selection is applied afterwards by text replacement on the finished markup: for
            // default 3, <option value="3"> becomes <option value="3" selected="selected">. Annex
            // options carry an extra attribute, so the replacement never matches them; a shielded
            // or absent default selects nothing.
            if (defaultVal != null)
            {
                int selectedValue = Convert.ToInt32(defaultVal);
                sbHtml.Replace(string.Format("<option value=\"{0}\">", selectedValue), string.Format("<option value=\"{0}\" selected=\"selected\">", selectedValue));
            }
            sbHtml.Append("</select>");

            // The script sets no value option; the selection exists only as the selected attribute
            // in the markup.
            string jsCommand = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',isMultiSelect:{1},width:{2}{3},disabled:{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, allowMulitSelect ? "true" : "false", width, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName, disabled.ToString().ToLower());
            AppendScriptToCache(jsCommand);
            return sbHtml.ToString();
        }

        /// <param name="shields">屏蔽项</param>
        public static string ShowNamedEnumList(Type enumType, string controlId, int tabIndex,
          Enum defaultVal, string onChangeFnName,
          List<ListItem> annexList,
          int width = 132, bool allowMulitSelect = false, bool disabled = false, List<Enum> shields = null, string currentUserTypeId = "")
        {
            StringBuilder sbHtml = new StringBuilder(512);
            // The select has no multiple attribute; allowMulitSelect only reaches the client
            // widget.
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2}px\">", controlId, tabIndex, width);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            // Read once and reused both for the module checks and, cast to int[], for the option
            // values.
            Array arrayValues = Enum.GetValues(enumType);
            // A null shield list is replaced. A passed-in list is extended in place, including the
            // module-based shields added below.
            if (shields == null)
            {
                shields = new List<Enum>();
            }
            if (enumType == typeof(FormType))
            {
                shields.Add(FormType.FieldArrayByRows);
            }
            if (enumType == typeof(FormFieldShowType))
            {
                shields.Add(FormFieldShowType.不可见);
                shields.Add(FormFieldShowType.员工);
                shields.Add(FormFieldShowType.树_复选);
                shields.Add(FormFieldShowType.树_单选);
            }

            // Module-based shielding applies only to these two enum types, using rights for
            // currentUserTypeId, which several overloads leave as an empty string.
            if (enumType == typeof(CommonPersonalGroupType) || enumType == typeof(FavoriteType))
            {
                var loggedModules = ModuleValidateManager.Instance.ModulesOfHasRight(currentUserTypeId);
                if (enumType == typeof(CommonPersonalGroupType))
                {
                    // Each group type is shielded when the user lacks the module named in its
                    // case; members without a case are never shielded here.
                    foreach (CommonPersonalGroupType arrayValue in arrayValues)
                    {
                        CommonPersonalGroupType item = arrayValue;
                        switch (item)
                        {
                            case CommonPersonalGroupType.产品组:
                            case CommonPersonalGroupType.自定义产品组:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.Commodity))
                                {
                                    shields.Add(item);
                                }
                                break;

                            case CommonPersonalGroupType.插入往来单位条件:
                            case CommonPersonalGroupType.营销组:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.Contract))
                                {
                                    shields.Add(item);
                                }
                                break;

                            case CommonPersonalGroupType.自定义活动组:
                            case CommonPersonalGroupType.活动组:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.Activity))
                                {
                                    shields.Add(item);
                                }
                                break;

                            case CommonPersonalGroupType.插入联系人条件:
                            case CommonPersonalGroupType.联系人组:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.Fee))
                                {
                                    shields.Add(item);
                                }
                                break;

                            case CommonPersonalGroupType.往来单位组:
                            case CommonPersonalGroupType.插入产品条件:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.Price))
                                {
                                    shields.Add(item);
                                }
                                break;

                            case CommonPersonalGroupType.跟单组:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.SalesTask))
                                {
                                    shields.Add(item);
                                }
                                break;

                            case CommonPersonalGroupType.插入职员条件:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.Common))
                                {
                                    shields.Add(item);
                                }
                                break;

                            case CommonPersonalGroupType.插入服务条件:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.Service))
                                {
                                    shields.Add(item);
                                }
                                break;

                            case CommonPersonalGroupType.任务组:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.MyTask))
                                {
                                    shields.Add(item);
                                }
                                break;
                        }
                    }
                }
                if (enumType == typeof(FavoriteType))
                {
                    // Commodity and Interunit favorites depend on the Interunit right, and email
                    // templates on the LocalImage right; other members stay visible.
                    foreach (FavoriteType arrayValue in arrayValues)
                    {
                        FavoriteType item = arrayValue;
                        switch (item)
                        {
                            case FavoriteType.Commodity:
                            case FavoriteType.Interunit:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.Interunit))
                                {
                                    shields.Add(item);
                                }
                                break;

                            case FavoriteType.EmailTemplate:
                                if (!loggedModules.Contains(Frame.Const.SoftWareMoudle.LocalImage))
                                {
                                    shields.Add(item);
                                }
                                break;
                        }
                    }
                }
            }

            Hashtable ht = EnumNameConvert.GetNamedEnumNameDict(enumType);
            // Same cast as above, so enumType must be int-backed; names[i] and intvalues[i]
            // describe the same member.
            int[] intvalues = (int[])arrayValues;
            var names = Enum.GetNames(enumType);
            for (int i = 0; i < names.Length; i++)
            {
                if (shields.Count > 0)
                {
                    if (shields.FindAll(item => item.ToString() == names[i]).Count > 0)
                    {
                        continue;
                    }
                }

                string itemText = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, names[i]), ht);
                // The default is matched by member name, through defaultVal.ToString(), not by
                // numeric value.
                if (defaultVal != null && defaultVal.ToString() == names[i])
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", itemText, intvalues[i]);
                }
                else
                {
                    sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", itemText, intvalues[i]);
                }
            }
            sbHtml.Append("</select>");

            // Same script as the rights-filtered variant; no value option is sent.
            string jsCommand = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',isMultiSelect:{1},width:{2}{3},disabled:{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, allowMulitSelect ? "true" : "false", width, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName, disabled.ToString().ToLower());
            AppendScriptToCache(jsCommand);
            return sbHtml.ToString();
        }

        public static string ShowNamedEnumList(Type enumType, string controlId, int tabIndex,
          Enum defaultVal,
          List<ListItem> annexList,
          int width = 132, bool allowMulitSelect = false)
        {
            // No onchange, not disabled, no extra shields.
            return ShowNamedEnumList(enumType, controlId, tabIndex
                , defaultVal, null, annexList, width, allowMulitSelect, false, null);
        }

        public static string ShowNamedEnumList(Type enumType, string controlId, int tabIndex,
          Enum defaultVal, string onChangeFnName,
          int width = 132, bool allowMulitSelect = false, List<Enum> shields = null)
        {
            // Caller-supplied shields, no annex items, not disabled.
            return ShowNamedEnumList(enumType, controlId, tabIndex
                , defaultVal, onChangeFnName, null, width, allowMulitSelect, false, shields);
        }

        public static string ShowNamedEnumList(Type enumType, string controlId, int tabIndex,
         Enum defaultVal,
         int width = 132, bool allowMulitSelect = false, string currentUserTypeId = "")
        {
            // Rights are checked against currentUserTypeId; no onchange, annex items or shields.
            return ShowNamedEnumList(enumType, controlId, tabIndex
                , defaultVal, null, null, width, allowMulitSelect, false, null, currentUserTypeId);
        }

        public static string ShowNamedEnumList(Type enumType, string controlId, int tabIndex,
          string onChangeFnName,
          int width = 132, bool allowMulitSelect = false)
        {
            // No default, no annex items; onchange only.
            return ShowNamedEnumList(enumType, controlId, tabIndex
                , null, onChangeFnName, null, width, allowMulitSelect);
        }

        public static string ShowNamedEnumList(Type enumType, string controlId, int tabIndex,
            List<ListItem> annexList,
            int width = 132, bool allowMulitSelect = false)
        {
            // No default and no onchange; annex items only.
            return ShowNamedEnumList(enumType, controlId, tabIndex, null, null, annexList, width, allowMulitSelect);
        }

        public static string ShowNamedEnumList(Type enumType, string controlId, int tabIndex,
            int width = 132, bool allowMulitSelect = false)
        {
            // No default, onchange or annex items.
            return ShowNamedEnumList(enumType, controlId, tabIndex, null, null, null, width, allowMulitSelect);
        }

        /// <summary>
        /// 获取动态选择选项 下拉控件
        /// </summary>
        /// <param name="coObject">所属对象</param>
        /// <param name="TempletID">模板Id</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="controlId">Id</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="onChangeFnName">回调</param>
        /// <param name="width">宽度默认132</param>
        /// <param name="isVisable">是否可见</param>
        public static string ShowDynamicOptionEditer(CrmBizObjectType coObject, int TempletID, string fieldName, string controlId, int tabIndex, string onChangeFnName = "", int width = 132, bool isVisable = true, string defaultVal = "")
        {
            // Options come from DynamicOptionManager for the object, template and field. Each
            // dictionary value serves as both the option value and its text.
            Dictionary<string, string> ds = new DynamicOptionManager(coObject, TempletID, 0, fieldName).GetList();
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
            foreach (var kv in ds)
            {
                // The output is encoded, but the comparison uses the raw value, so a defaultVal
                // equal to the unencoded value gets selected.
                sbHtml.AppendFormat("<option value=\"{0}\" {1}>{0}</option>", HttpUtility.HtmlEncode(kv.Value), kv.Value == defaultVal ? "selected=\"selected\"" : string.Empty);
            }
            sbHtml.Append("</select>");

            //弹窗回调Js        
            string onManageClickCallback = string.Format("crm.Enum.openDynamicOptionEditer('管理选择项', {0},{1},'{2}','',{3}_cb)", (int)coObject, TempletID, fieldName, controlId);
            string manageLink = string.Format("<a class=\"enum_m\" id=\"{0}_enum_m\" href=\"javascript:void(0)\">管理选择项</a>", controlId);

            StringBuilder sbScript = new StringBuilder(512);
            // The manage link is always rendered and bound here, without an admin check; visable
            // follows isVisable.
            sbScript.AppendFormat("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},visable:{2},listExtArea:'{3}'{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, width, isVisable ? "true" : "false", manageLink, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName);
            sbScript.AppendFormat("var {0}_cb=function(enumRows){{crm.Enum.reload(enumRows,{0})}};\r\n", controlId);
            sbScript.AppendFormat("$('#{0}_enum_m').click(function(){{ {1} }});\r\n", controlId, onManageClickCallback);
            AppendScriptToCache(sbScript.ToString());
            return sbHtml.ToString();
        }

        /// <summary>
        /// 获取动态选择选项 下拉控件
        /// </summary>
        /// <param name="coObject">所属对象</param>
        /// <param name="TempletID">模板Id</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="controlId">Id</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="onChangeFnName">回调</param>
        /// <param name="width">宽度默认132</param>
        /// <param name="isVisable">是否可见</param>
        public static string ShowDynamicOptionEditer(CrmBizObjectType coObject, int TempletID, string fieldName, string defaultArray, string controlId, int tabIndex, string onChangeFnName = "", int width = 132, bool isVisable = true, string defaultVal = "")
        {
            // Options come from defaultArray split on ';' or ',' with empty parts dropped.
            // Example: "A;B,,A; C" gives A, B and " C". The second A is skipped as a duplicate,
            // and " C" keeps its leading space because only the blank check trims.
            string[] options = string.IsNullOrWhiteSpace(defaultArray) ? new string[0] : defaultArray.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
            string item = string.Empty;
            Dictionary<string, string> dicOptions = new Dictionary<string, string>();
            for (int i = 0, l = options.Length; i < l; i++)
            {
                item = options[i];
                // An all-space entry is skipped; for any other string the first occurrence wins.
                if (!string.IsNullOrWhiteSpace(item.Trim()) && !dicOptions.ContainsKey(item))
                    dicOptions.Add(item, string.Format("<option value=\"{0}\" {1}>{2}</option>", HttpUtility.HtmlEncode(item), item == defaultVal ? "selected=\"selected\"" : string.Empty, HttpUtility.HtmlEncode(item)));
            }
            sbHtml.Append(string.Join("", dicOptions.Select(kv => kv.Value)));
            sbHtml.Append("</select>");

            //弹窗回调Js        
            string onManageClickCallback = string.Format("crm.Enum.openDynamicOptionEditer('管理选择项', {0},{1},'{2}','',{3}_cb,'true')", (int)coObject, TempletID, fieldName, controlId);
            string manageLink = string.Format("<a class=\"enum_m\" id=\"{0}_enum_m\" href=\"javascript:void(0)\">管理选择项</a>", controlId);

            StringBuilder sbScript = new StringBuilder(512);
            sbScript.AppendFormat("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},visable:{2},listExtArea:'{3}'{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, width, isVisable ? "true" : "false", manageLink, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName);
            sbScript.AppendFormat("var {0}_cb=function(enumRows){{crm.Enum.reload(enumRows,{0})}};\r\n", controlId);
            sbScript.AppendFormat("$('#{0}_enum_m').click(function(){{ {1} }});\r\n", controlId, onManageClickCallback);
            AppendScriptToCache(sbScript.ToString());
            return sbHtml.ToString();
        }

        /// <summary>
        /// 获取动态选择选项 下拉控件
        /// </summary>
        /// <param name="coObject">所属对象</param>
        /// <param name="controlId">Id</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="onChangeFnName">回调</param>
        /// <param name="width">宽度默认132</param>
        /// <param name="isVisable">是否可见</param>
        public static string ShowFormDynamicOptionEditer(CrmBizObjectType coObject, string controlId, string ListItem, int FormId, int rowId, int tabIndex, bool disabled = false, string onChangeFnName = "", int width = 132, bool isVisable = true, string defaultVal = "")
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
            // ListItem is split on ';' with empty parts removed, and only entries at even
            // positions become options. "A;x;B;y" gives A and B. Since empties are dropped before
            // pairing, "A;;B;y" gives A and y. A null ListItem throws here.
            string[] items = ListItem.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < items.Length; i += 2)
            {
                sbHtml.AppendFormat("<option value=\"{0}\" {1}>{0}</option>", HttpUtility.HtmlEncode(items[i]), items[i] == defaultVal ? "selected=\"selected\"" : string.Empty);
            }
            sbHtml.Append("</select>");

            // Arguments: object type integer, FormId, an empty field name, rowId unquoted, the
            // callback, 'false', and the control id as a string.
            string onManageClickCallback = string.Format("crm.Enum.openDynamicOptionEditer('管理选择项', {0},{1},'{2}',{3},{4}_cb,'false','{4}')", (int)coObject, FormId, "", rowId, controlId);
            string manageLink = string.Format("<a class=\"enum_m\" id=\"{0}_enum_m\" href=\"javascript:void(0)\">管理选择项</a>", controlId);

            StringBuilder sbScript = new StringBuilder(512);
            // disabled is passed through here, unlike the other dynamic-option editors.
            sbScript.AppendFormat("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},disabled:{2},visable:{3},listExtArea:'{4}'{5}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, width, disabled ? "true" : "false", isVisable ? "true" : "false", manageLink, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName);
            sbScript.AppendFormat("var {0}_cb=function(enumRows){{crm.Enum.reload(enumRows,{0})}};\r\n", controlId);
            sbScript.AppendFormat("$('#{0}_enum_m').click(function(){{ {1} }});\r\n", controlId, onManageClickCallback);
            AppendScriptToCache(sbScript.ToString());
            return sbHtml.ToString();
        }

        /// <summary>
        /// 获取年份 选择列表
        /// </summary>
        /// <param name="controlId">Id</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="annexList">附加项</param>
        /// <param name="width">宽度默认132</param>
        public static string ShowYearSelectList(string controlId, int tabIndex,
            int? defaultVal, string onChangeFnName = "",
            List<ListItem> annexList = null,
            int width = 132)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            int year;
            // Without a default the current year is used, so it is the selected option.
            if (!defaultVal.HasValue)
            {
                defaultVal = DateTime.Now.Year;
            }
            // Twenty options run from default−10 to default+9. For default Y the list is Y−10 …
            // Y+9 with Y selected, and each text is the year followed by 年.
            for (int i = -10; i < 10; i++)
            {
                year = defaultVal.Value + i;
                if (defaultVal == year)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", year + "年", year);
                }
                else
                {
                    sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", year + "年", year);
                }
            }
            sbHtml.Append("</select>");

            // A non-positive width becomes '' in the widget options.
            string jsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, (width > 0 ? width.ToString() : "''"), (string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName));
            AppendScriptToCache(jsStr);
            return sbHtml.ToString();
        }

        /// <summary>
        /// 获取月份 选择列表
        /// </summary>
        /// <param name="controlId">Id</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="annexList">附加项</param>
        /// <param name="width">宽度默认132</param>
        public static string ShowMonthSelectList(string controlId, int tabIndex,
            int? defaultVal, string onChangeFnName = "",
            List<ListItem> annexList = null,
            int width = 132)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }
            // Without a default the current month is selected.
            if (!defaultVal.HasValue)
            {
                defaultVal = DateTime.Now.Month;
            }

            // Values 1 to 12. A default outside that range selects nothing, so the browser shows
            // the first option.
            for (int i = 1; i <= 12; i++)
            {
                if (defaultVal == i)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", i + "月", i);
                }
                else
                {
                    sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", i + "月", i);
                }
            }
            sbHtml.Append("</select>");

            string jsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, (width > 0 ? width.ToString() : "''"), (string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName));
            AppendScriptToCache(jsStr);
            return sbHtml.ToString();
        }

        /// <summary>
        /// 获取天数 选择列表
        /// </summary>
        /// <param name="controlId">Id</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="annexList">附加项</param>
        /// <param name="width">宽度默认132</param>
        public static string ShowDaySelectList(string controlId, int tabIndex, int year,
            int? defaultVal, int? month, string onChangeFnName = "",
            List<ListItem> annexList = null,
            int width = 132)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }
            // Defaults to today's day number; if that exceeds the month's day count, nothing is
            // selected.
            if (!defaultVal.HasValue)
            {
                defaultVal = DateTime.Now.Day;
            }
            // A missing month falls back to 1, so days are counted for the first month of the
            // given year.
            if (!month.HasValue)
            {
                month = 1;
            }
            // DateTimeExt.DayCount(year, month) sets how many day options are written.
            int dayCount = DateTimeExt.DayCount(year, month.Value);

            for (int i = 1; i <= dayCount; i++)
            {
                if (defaultVal == i)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", i + "号", i);
                }
                else
                {
                    sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", i + "号", i);
                }
            }
            sbHtml.Append("</select>");

            // width is written as is here, without the '' fallback for non-positive values.
            string jsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, width, (string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName));
            AppendScriptToCache(jsStr);
            return sbHtml.ToString();
        }

        /// <summary>
        /// 获取季度 选择列表
        /// </summary>
        /// <param name="controlId">Id</param>
        /// <param name="tabIndex">焦点顺序</param>
        /// <param name="annexList">附加项</param>
        /// <param name="width">宽度默认132</param>
        public static string ShowQuarterSelectList(string controlId, int tabIndex, int? defaultVal, string onChangeFnName = "",
            List<ListItem> annexList = null,
            int width = 132)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            // Without a default, the current month maps to its quarter: months 1–3 give 1, 4–6
            // give 2, 7–9 give 3 and 10–12 give 4. For example, month 5 gives 2.
            if (!defaultVal.HasValue)
            {
                int month = DateTime.Now.Month;
                if (month >= 1 && month <= 3)
                {
                    defaultVal = 1;
                }

                if (month >= 4 && month <= 6)
                {
                    defaultVal = 2;
                }
                if (month >= 7 && month <= 9)
                {
                    defaultVal = 3;
                }
                if (month >= 10 && month <= 12)
                {
                    defaultVal = 4;
                }
            }

            // Option values are 1 to 4, one more than the array index; an out-of-range default
            // selects nothing.
            string[] quarterName = new string[] { "第一季度", "第二季度", "第三季度", "第四季度" };
            for (int i = 0; i < 4; i++)
            {
                if (defaultVal == (i + 1))
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", quarterName[i], (i + 1));
                }
                else
                {
                    sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", quarterName[i], (i + 1));
                }
            }
            sbHtml.Append("</select>");

            string jsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, (width > 0 ? width.ToString() : "''"), (string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName));
            AppendScriptToCache(jsStr);
            return sbHtml.ToString();
        }

        /// <summary>
        /// 星期
        /// </summary>
        public static string ShowWeekSelectList(string controlId, int tabIndex, int? defaultVal, string onChangeFnName = "",
            List<ListItem> annexList = null,
            int width = 132)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            string[] weekNames = new string[] { "星期一", "星期二", "星期三", "星期四", "星期五", "星期六", "星期日" };
            // Monday comes first and Sunday last with value 0, matching .NET DayOfWeek, where
            // Sunday is 0 and Monday is 1.
            int[] values = new int[] { 1, 2, 3, 4, 5, 6, 0 };//0 周日

            for (int i = 0; i < 7; i++)
            {
                // With no default, no option is marked selected.
                if (defaultVal.HasValue && defaultVal == values[i])
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", weekNames[i], values[i]);
                }
                else
                {
                    sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", weekNames[i], values[i]);
                }
            }
            sbHtml.Append("</select>");

            string jsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, width, (string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName));
            AppendScriptToCache(jsStr);
            return sbHtml.ToString();
        }

        /// <summary>
        /// 周计数 选择列表
        /// </summary>
        public static string ShowWeekCountSelectList(string controlId, int tabIndex, int? defaultVal, DateTime? currentDT, string onChangeFnName = "",
            List<ListItem> annexList = null,
            int width = 132)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }
            // defaultVal falls back to DateTimeExt.CurrentWeek of today even when currentDT points
            // elsewhere; currentDT only decides the option count and date ranges.
            DateTime now = DateTime.Now;
            if (!defaultVal.HasValue) defaultVal = DateTimeExt.CurrentWeek(now);
            DateTime rangeDate = currentDT ?? now;

            // The week count comes from currentDT when given, otherwise from now.
            int weekCount = DateTimeExt.WeekCount(now);
            if (currentDT.HasValue)
            {
                weekCount = DateTimeExt.WeekCount(currentDT.Value);
            }
            // Each label shows the week number through NumberToChineseNumber and a range from
            // rangeDate's year and month through WeekDayRange; the option value is the plain
            // number.
            for (int i = 1; i <= weekCount; i++)
            {
                if (defaultVal == i)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">第{0}周({2})</option>", i.NumberToChineseNumber(), i, rangeDate.Year.WeekDayRange(rangeDate.Month, i));
                }
                else
                {
                    sbHtml.AppendFormat("<option value=\"{1}\">第{0}周({2})</option>", i.NumberToChineseNumber(), i, rangeDate.Year.WeekDayRange(rangeDate.Month, i));
                }
            }
            sbHtml.Append("</select>");

            string jsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, width, (string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName));
            AppendScriptToCache(jsStr);
            return sbHtml.ToString();
        }

        /// <summary>
        /// 获取常用列表控件
        /// </summary>
        public static string ShowCommonPersonalGroupList(CommonPersonalGroupType t,
            string controlId, int tabIndex, int? defaultItem = null, bool isShowManageButton = true, string onChangeFnName = null,
            List<ListItem> annexList = null,
            int width = 132, bool allowMulitSelect = false, bool isAllowEdit = false, bool allowEmpty = true)
        {
            // groupText only feeds the manage link's label.
            string groupText = "常用人组";
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2}px\">", controlId, tabIndex, width);

            //附加项
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            //枚举数据
            ListAndTotalCount<PersonalGroupInfo> data = null;
            try
            {
                data = new CommonPersonalGroupManager().GetList(t);
            }
            catch
            {
                throw;
            }
            if (data != null && data.TotalCount > 0)
            {
                foreach (var item in data.List)
                {
                    // With defaultItem, only the group with that ID is selected. Without it, every
                    // group flagged IsDefault is selected, which can mark more than one option.
                    if (defaultItem.HasValue && defaultItem == item.ID)
                    {
                        sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", HttpUtility.HtmlEncode(item.GroupName), item.ID);
                    }
                    else
                    {
                        if (!defaultItem.HasValue && item.IsDefault)
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", HttpUtility.HtmlEncode(item.GroupName), item.ID);
                        }
                        else
                        {
                            sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>", HttpUtility.HtmlEncode(item.GroupName), item.ID);
                        }
                    }
                }
            }
            sbHtml.Append("</select>");

            //弹窗回调Js
            string btnstr = "";
            string onManageClickCallback = "";
            // The link and its dialog callback exist only when isShowManageButton is set.
            if (isShowManageButton)
            {
                btnstr = string.Format("<a class=\"enum_m\" id=\"{0}_enum_m\" href=\"javascript:void(0)\">管理{1}</a>", controlId, groupText);
                onManageClickCallback = string.Format("crm.Enum.openCommonPersonalGroupManagerDlg({0}_cb)", controlId);
            }

            StringBuilder sbScript = new StringBuilder(512);
            string validaterStr = allowEmpty ? string.Empty : ",validater:{allowEmpty:false,emptyErrMsg:'必需选择或输入一项'}";
            // value is set only from defaultItem; an IsDefault selection exists only in the
            // markup.
            sbScript.AppendFormat("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},isMultiSelect:{2},readonly:{3},listExtArea:'{4}'{5}{6}{7}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, width, allowMulitSelect ? "true" : "false", isAllowEdit ? "false" : "true", btnstr, string.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName,
                defaultItem.HasValue ? ",value:'" + defaultItem + "'" : "", validaterStr);
            if (isShowManageButton)
            {
                // The reload callback ignores enumRows and POSTs to PersonalGroupDataList with the
                // group type by name. A reply carrying error leaves the list unchanged.
                sbScript.AppendFormat(@"var {0}_cb=function(enumRows){{
                        $.post(convertUrl('~/Common/PersonalGroupDataList/?t={1}'),null,function(res){{
                            if(!res.error) {{
                                crm.Enum.reload(res.value,{0})
                            }}

                        }},'JSON')
                }};", controlId, t.ToString());
                sbScript.AppendFormat("\r\n$('#{0}_enum_m').click(function(){{ {1} }});\r\n", controlId, onManageClickCallback);
            }

            AppendScriptToCache(sbScript.ToString());
            return sbHtml.ToString();

        }



        #endregion 下拉枚举

        #region Annex
        /// <summary>
        /// 输出附件列表和添加按钮html
        /// </summary>
        /// <param name="lst">附件列表</param>
        /// <param name="uploadDlgTitle">上传页面的弹窗标题</param>
        /// <param name="allowEditList">是否允许修改上传列表</param>
        public static string RenderAnnexListAndButton(List<AnnexInfo> lst, string uploadDlgTitle = "", bool allowEditList = true)
        {
            // The styles target fixed ids (#annex-table, #annex-empty, #annex-buttons), and the
            // markup below uses those same ids.
            AppendStyleToCache(
@"
                #annex-table{ width:100%; border-collapse:collapse; table-layout:fixed; }
                #annex-table td{ padding:3px; line-height:1em; background-color:#fff;border:1px solid #ddd; }
                #annex-table thead td{ font-weight:bold; background-color:#ccc; }
                #annex-empty { text-align:center; border:1px solid #cce4ed; background: #e7f8ff;color:#0766b5; font-size:12px; padding:10px; }
                #annex-buttons { margin-bottom:5px; }
                .annex-tdhidden { overflow:hidden;}
                ");

            // Upload limits come from the annex configuration and are written into the Uploader
            // options unquoted (size) and quoted (extension types).
            AnnexConfigInfo config = ConfigBuilder.Create<AnnexConfigInfo>(true);
            // A body-level click handler opens the uploader for the element with id btUpload and
            // passes the callback by name, 'uploadAnnex_cb'. Single quotes in uploadDlgTitle are
            // backslash-escaped; a null title throws on Replace.
            AppendScriptToCache(@"
                $(document.body).click(function(e){
                    if(e.target.id==='btUpload'){
                        new crm.widgets.Uploader({fileMaxSize: " + config.UploadFileMaxSize + ",fileExtType: '" + config.UploadFileExtType + "'}).showDlg('" + uploadDlgTitle.Replace("'", "\\'") + @"', 'uploadAnnex_cb');
                    }
                });
            ");

            StringBuilder sbHtml = new StringBuilder(512);

            // The wrapper starts hidden and carries the list length in annexCount, which is 0 for
            // a null list.
            sbHtml.Append("<div id=\"annex\" annexCount=\"" + (lst != null ? lst.Count : 0) + "\" style=\"display:none\">");

            // Without allowEditList there is no btUpload element for the handler above to match,
            // and rows get no delete link.
            if (allowEditList)
            {
                sbHtml.Append("<div id=\"annex-buttons\">");
                sbHtml.Append("<input type=\"button\" id=\"btUpload\" value=\"添加附件\" class=\"bt75\" />");
                sbHtml.Append("</div>");
            }

            if (lst != null && lst.Count > 0)
            {
                sbHtml.Append("<table id=\"annex-table\" cellspacing=\"0\" cellpadding=\"0\">");
                sbHtml.Append("<thead>");
                sbHtml.Append("<tr>");
                sbHtml.Append("<td class=\"w50px\">序号</td>");
                sbHtml.Append("<td class=\"wauto annex-tdhidden\">附件名称</td>");
                sbHtml.Append("<td class=\"w80px center\">附件尺寸</td>");
                sbHtml.Append("<td class=\"w140px center\">上传时间</td>");
                sbHtml.Append("<td class=\"w80px center\">操作</td>");
                sbHtml.Append("</tr>");
                sbHtml.Append("</thead>");
                sbHtml.Append("<tbody>");
                AnnexInfo annex;
                for (int i = 0; i < lst.Count; i++)
                {
                    annex = lst[i];
                    // Each row keeps its zero-based position in the id annex_tr_<i>, with the
                    // encoded file path and annex id as attributes; the displayed number is i+1.
                    sbHtml.Append("<tr id=\"annex_tr_" + i + "\" url=\"" + HttpUtility.HtmlAttributeEncode(annex.FilePath) + "\" annexID=\"" + annex.ID + "\">");
                    sbHtml.Append("<td class=\"w50px\">" + (i + 1) + ".</td>");
                    sbHtml.Append("<td class=\"wauto annex-tdhidden\" title=\"" + HttpUtility.HtmlAttributeEncode(annex.FileName) + "\">" + HttpUtility.HtmlEncode(annex.FileName) + "</td>");
                    sbHtml.Append("<td class=\"w80px center\">" + ViewHelper.GetFileSizeString(annex.FileSize) + "</td>");
                    // UploadTime is read with .Value, so every annex must have an upload time or
                    // an InvalidOperationException is thrown.
                    sbHtml.Append("<td class=\"w140px center\">" + annex.UploadTime.Value.ToString("yyyy-MM-dd HH:mm:ss") + "</td>");
                    // Download links go through ResourceRef.Url with the annex id in the path and
                    // open in a new tab.
                    sbHtml.Append("<td class=\"w80px center\"><a target=\"_blank\" href=\"" + ResourceRef.Url("~/Common/AnnexDownload/" + annex.ID) + "\">下载</a>");
                    if (allowEditList)
                    {
                        // The delete link calls a page function removeAnnex with the row position
                        // and the annex id.
                        sbHtml.Append(" <a href=\"javascript:removeAnnex(" + i + "," + annex.ID + ")\">删除</a>");
                    }
                    sbHtml.Append("</td>");
                    sbHtml.Append("</tr>");
                }
                sbHtml.Append("</tbody>");
                sbHtml.Append("</table>");
            }
            else
            {
                sbHtml.Append("<div id=\"annex-empty\">还没有上传附件</div>");
            }

            sbHtml.Append("</div>");
            return sbHtml.ToString();


        }

        #endregion

        #region 扩展列

        /// <summary>
        /// 扩展列预览按钮
        /// </summary>
        /// <param name="btnId">按钮Id</param>
        /// <param name="btnText">按钮名称</param>
        /// <param name="resourceType">对象</param>
        /// <param name="templateId">模板Id</param>
        public static string ExtColumnView(string btnId, string btnText, CrmBizObjectType resourceType, int templateId)
        {
            string btnHtml = string.Format("<input type=\"button\" id=\"{0}\" class=\"bt95\" value=\"{1}\" />", btnId, btnText);

            string diagTitle = string.Empty;
            // Commodity gets its own dialog title; every other object type uses the generic one.
            switch (resourceType)
            {
                case CrmBizObjectType.Commodity: diagTitle = "产品扩展资料预览"; break;
                default: diagTitle = "扩展资料预览"; break;
            }

            // The title and object type integer are quoted, and templateId is written unquoted.
            string jsCommand = string.Format(@"
                    $('#{0}').click(function () {{crm.ExtColumnView.openViewDiag('{1}', '{2}', {3})}});", btnId, diagTitle, (int)resourceType, templateId);

            AppendScriptToCache(jsCommand);
            return btnHtml;
        }


        /// <summary>
        /// 排序按钮
        /// </summary>
        /// <param name="Id">按钮Id</param>
        /// <param name="btnText">按钮名称</param>
        /// <param name="diagTitle">窗体标题</param>
        /// <param name="resourceType">对象</param>
        /// <param name="templateId">模板Id</param>
        /// <param name="cbFnName">回调</param>
        public static string ColumnSort(string Id, string btnText, string diagTitle, CrmBizObjectType resourceType, int templateId, string cbFnName = "")
        {
            string btnHtml = string.Format("<input type=\"button\" id=\"{0}\" class=\"bt75\" value=\"{1}\" />", Id, btnText);
            // The optional callback name is appended with a leading comma as a fourth argument, so
            // a blank cbFnName leaves a three-argument call.
            string jsCommand = string.Format(@"$('#{0}').click(function () {{crm.ColumnSort.openSortDiag('{1}', '{2}', {3}{4})}});", Id, diagTitle, (int)resourceType, templateId, string.IsNullOrWhiteSpace(cbFnName) ? "" : "," + cbFnName);

            AppendScriptToCache(jsCommand);
            return btnHtml;
        }
        #endregion
    }
}
