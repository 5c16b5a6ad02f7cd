/*
 * Builds server-side widgets for Razor views. Each public method writes an HTML placeholder (a
 * text input, a div, or nothing) and queues a JavaScript snippet through AppendScriptToCache. That
 * snippet turns the placeholder into a client widget such as crm.widgets.DropDownListBox,
 * RegionBox, MapRegion or OfficeControl. Defaults come from parameters or, for several pickers,
 * from business managers built with WebCurrentUserInfo.CurrentUserInfo. Every script stores the
 * widget on window under the given id and registers that name with globalLeakManager, so the id
 * must be a valid JavaScript identifier and unique on the page. Script templates go through
 * string.Format, so literal JavaScript braces in them are doubled.
 */
namespace ZalvoLio.Common.UIControls
{
    using ZalvoLio.Business.InterunitManage;
    using ZalvoLio.Business.OA;
    using ZalvoLio.Business.SystemManage;
    using ZalvoLio.Common;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Model;
    using ZalvoLio.PubBusiness.ProductModules;
    using ZalvoLio.PubBusiness.Template;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Web.Mvc;

    public static partial class CrmCommonWidgets
    {
        /// <summary>
        /// 跟单业务 选择框
        /// </summary>
        /// <param name="id">编号(crm.widgets.DropDownListBox)的字符串雷终</param>
        /// <param name="diagTitle">弹出层标题</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="coObjectAType">主体类型</param>
        /// <param name="coObjectATypeId">主体类型编号</param>
        /// <param name="width">控件宽度(默认 132)</param>
        /// <param name="tabIndex">Tab序号</param>
        /// <returns></returns>
        public static string SalesTaskCommBox(WebViewPage page, string id, string diagTitle, bool isSingle, CrmBizObjectType coObjectAType, string coObjectATypeId, int width = 132, int tabIndex = 0, List<SalesTaskInfo> defaults = null, bool allowEmpty = true)
        {
            // Sales-task picker. Both defaults start empty, so a null list yields an input with an
            // empty value and a widget showing no text.
            string defaultValue = string.Empty, defaultText = string.Empty;

            // A null list skips the joins; an empty list joins to empty strings, so both cases
            // produce the same output.
            if (defaults != null)
            {
                // Value and text are built as parallel comma-joined lists in list order. For
                // example, tasks with TypeID 5 and 8 and subjects A and B give value "5,8" and
                // text "A,B". The client callback rebuilds the same shape from TypeId and Name.
                defaultValue = string.Join(",", defaults.Select(item => item.TypeID));
                // Subjects are escaped later with ReplaceJsonEscapeChar, because the text lands
                // inside a single-quoted JavaScript string.
                defaultText = string.Join(",", defaults.Select(item => item.Subject));
            }

            // The tabindex attribute is emitted only for positive values; the default 0, or any
            // negative number, leaves it out. The input's value holds the joined ids.
            string result = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} value=""{2}"" />",
                                                            id,
                                                            tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty,
                                                            defaultValue);

            // Placeholders are {0} id, {1} width, {2} and {3} default value and text, {4} the
            // validater object or null, and {5} to {8} the dialog arguments. isSingle becomes
            // "true" or "false" because bool.ToString gives "True"/"False", which is then
            // lowercased. When the dialog returns records, their Name and TypeId are comma-joined
            // and passed to selectValue, replacing the previous selection; a falsy result leaves
            // it unchanged. The validater literal is a format argument, not part of the template,
            // so its single braces are not parsed.
            string script = string.Format(@"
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


            ", id
              , width
              , defaultValue
              , defaultText.ReplaceJsonEscapeChar()
              , allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个跟单'}"
              , diagTitle
              , (int)coObjectAType
              , coObjectATypeId
              , isSingle.ToString().ToLower()
              );

            // The snippet is queued rather than written inline; the returned input is what the
            // view renders at the call site.
            AppendScriptToCache(page, script, false);

            // Only the input markup is returned; the widget exists once the queued script runs.
            return result;
        }

        /// <summary>
        /// 日程任务 选择框
        /// </summary>
        /// <param name="id">编号(crm.widgets.DropDownListBox)的字符串雷终</param>
        /// <param name="diagTitle">弹出层标题</param>
        /// <param name="taskType">任务类型</param>
        /// <param name="coObjectAType">主体类型</param>
        /// <param name="coObjectATypeId">主体类型编号</param>
        /// <param name="isSingle">是否单选</param>
        /// <param name="width">控件宽度(默认 132)</param>
        /// <param name="tabIndex">Tab序号</param>
        /// <param name="defaults">默认值</param>
        /// <returns></returns>
        public static string MyTaskCommBox(WebViewPage page, string id, string diagTitle, TaskType taskType, CrmBizObjectType coObjectAType, string coObjectATypeId, bool isSingle, int width = 132, int tabIndex = 0, List<MyTaskBaseInfo> defaults = null, bool allowEmpty = true)
        {
            // Same flow as SalesTaskCommBox, with one extra dialog argument: the task type, sent
            // as its integer enum value ahead of the subject type.
            string defaultValue = string.Empty, defaultText = string.Empty;

            if (defaults != null)
            {
                // As in the sales-task picker, ids and subjects are joined in the same order, so
                // the nth id pairs with the nth subject.
                defaultValue = string.Join(",", defaults.Select(item => item.TypeID));
                defaultText = string.Join(",", defaults.Select(item => item.Subject));
            }

            // The tabindex rule matches the sales-task picker: only values above 0 produce the
            // attribute.
            string result = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} value=""{2}"" />",
                                                            id,
                                                            tabIndex > 0 ? "tabindex=\"" + tabIndex + "\"" : string.Empty,
                                                            defaultValue);

            // Compared with the sales-task template, every dialog placeholder shifts by one: {6}
            // is the task type, {7} the subject type, {8} its id and {9} the single-select flag.
            // The required-selection message also differs. Any new placeholder means renumbering
            // all later indexes and keeping the argument list in the same order.
            string script = string.Format(@"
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

            ",   id
              , width
              , defaultValue
              , defaultText.ReplaceJsonEscapeChar()
              , allowEmpty ? "null" : "{allowEmpty:false,emptyErrMsg:'此项必须选择一个目标'}"
              , diagTitle
              , (int)taskType
              , (int)coObjectAType
              , coObjectATypeId
              , isSingle.ToString().ToLower()
              );

            AppendScriptToCache(page, script, false);

            return result;
        }

        /// <summary>
        /// 往来单位数据导入导出关键字段控件
        /// </summary>
        /// <param name="id"></param>
        /// <param name="width">控件宽度</param>
        /// <param name="template">当前模板ID</param>
        /// <param name="defaultColumn">默认对应的列(一下几种)</param>
        /// <returns></returns>
        public static string InterunitColumnCommBox(WebViewPage page, string id, int width = 132, int template = 1, string defaultColumn = "", string onChange = "")
        {

            // Key-column dropdown for interunit import and export. The input has no value
            // attribute; the selection is set on the client by selectIndex.
            string result = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}""   />",
                                                       id);

            // The column list comes from the interunit manager for the given template, built for
            // the current user.
            List<ConstDefineCustomSettingInfo> items = new InterunitManager(WebCurrentUserInfo.CurrentUserInfo).GetKeyWordsColumnList(template);

            // Options are built as JavaScript object-literal text rather than JSON, so property
            // names stay unquoted and strings use single quotes.
            StringBuilder optionValues = new StringBuilder();
            // The "全部" option always comes first with an empty value, so each item's option index
            // is its list index plus one.
            optionValues.Append(@"{text:'全部',value:''}");
            // Stays 0 when defaultColumn is blank or matches no item.
            int defaultColIndex = 0;
            for (int i = 0; i < items.Count; i++)
            {
                ConstDefineCustomSettingInfo item = items[i];
                // CoTableField is compared with defaultColumn exactly. If several items match, the
                // last one wins.
                if (item.CoTableField == defaultColumn)
                    defaultColIndex = i;
                // Option text is the item's TagObjectValue and its value is CoTableField, each
                // escaped for the single-quoted literal. The leading comma is correct because "全部"
                // is already in the buffer.
                optionValues.AppendFormat(",{{text:'{0}',value:'{1}'}}", item.TagObjectValue.ReplaceJsonEscapeChar(), item.CoTableField.ReplaceJsonEscapeChar());
            }
            // The index passed to selectIndex adds one for a non-blank defaultColumn to step past
            // "全部". With items A, B, C and defaultColumn matching B (i = 1), index 2 is selected,
            // which is B. A non-blank defaultColumn that matches nothing selects index 1, the
            // first item A. A blank defaultColumn selects index 0, "全部". onChange is inserted as
            // raw script, or null when blank.
            string script = string.Format(@"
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

            ", id
             , width
             , optionValues
             , string.IsNullOrWhiteSpace(onChange) ? "null" : onChange
             , width
             , string.IsNullOrWhiteSpace(defaultColumn) ? defaultColIndex : defaultColIndex + 1);

            AppendScriptToCache(page, script, false);

            return result;

        }

        /// <summary>
        /// 往来单位数据导入导出批量更新字段控件
        /// </summary>
        /// <param name="id"></param>
        /// <param name="width">控件宽度</param>
        /// <param name="template">当前模板ID</param>
        /// <returns></returns>
        public static string InterunitMoreRowColumnCommBox(WebViewPage page, string id, int width = 132, int template = 1, string onChange = "")
        {

            // Batch-update column dropdown. It works like InterunitColumnCommBox, but takes no
            // default column and its option values carry two fields.
            string result = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}""   />",
                                                       id);

            // The column list comes from GetMoreRowModifyColumnList for the template, with false
            // as its second argument.
            List<ConstDefineCustomSettingInfo> items = new InterunitManager(WebCurrentUserInfo.CurrentUserInfo).GetMoreRowModifyColumnList(template, false);

            StringBuilder optionValues = new StringBuilder();
            // Every option, this first one included, is written with a leading comma. The extra
            // comma before "请选择" is stripped later by Remove(0, 1).
            optionValues.Append(@",{text:'请选择',value:''}");
            // Nothing changes this value, so the script always selects index 0, the "请选择" entry.
            int defaultColIndex = 0;
            for (int i = 0; i < items.Count; i++)
            {
                ConstDefineCustomSettingInfo item = items[i];
                // Each option value packs TagObjectName and ShowType as "name,type" in one string,
                // with 31 when ShowType is null. For example, name Phone with no ShowType gives
                // value 'Phone,31'; when ShowType is set, its integer enum value replaces 31.
                optionValues.AppendFormat(",{{text:'{0}',value:'{1},{2}'}}", item.TagObjectValue.ReplaceJsonEscapeChar(), item.TagObjectName.ReplaceJsonEscapeChar(), item.ShowType.HasValue ? (int)item.ShowType.Value : 31);
            }
            // Remove(0, 1) changes optionValues itself and drops its first character, the leading
            // comma, before the builder is formatted into the options array.
            string script = string.Format(@"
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

            ", id
             , width
             , optionValues.Remove(0, 1)
             , string.IsNullOrWhiteSpace(onChange) ? "null" : onChange
             , width
             , defaultColIndex);

            AppendScriptToCache(page, script, false);

            return result;

        }

        /// <summary>
        /// 往来单位导入模板选择框
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <param name="width"></param>
        /// <param name="tabIndex"></param>
        /// <returns></returns>
        public static string InterunitTemplateBox(WebViewPage page, string id, int? value = null, int width = 132, int tabIndex = 1)
        {

            // Template picker. The input carries the numeric template id when value is given;
            // otherwise it has no value attribute.
            string result = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} />",
                                                       id,
                                                       value.HasValue ? "value=\"" + value.Value + "\"" : string.Empty);
            // Templates are listed for the Interunit object type through an
            // InterunitTemplateManager assigned to a CRMSystemTemplateManager variable, with null
            // as the second argument.
            CRMSystemTemplateManager cm = new InterunitTemplateManager(WebCurrentUserInfo.CurrentUserInfo);
            List<CRMSystemTemplateInfo> listTemplatesInfo = cm.GetTemplateList(CrmBizObjectType.Interunit, null).List;

            // Stays null when value is null or no template matches, which leaves both the widget's
            // value and text empty.
            CRMSystemTemplateInfo defv = null;
            // Options are collected as separate strings and joined at the end, so no leading-comma
            // trimming is needed as in the interunit column boxes.
            List<string> options = new List<string>();
            foreach (CRMSystemTemplateInfo item in listTemplatesInfo)
            {
                // When several templates share the id, the last one becomes the default.
                if (value == item.TempletID)
                {
                    defv = item;
                }
                // Every template becomes an option in list order, with its Name escaped and its
                // TempletID as the value.
                options.Add(string.Format("{{text:'{0}',value:'{1}'}}", item.Name.ReplaceJsonEscapeChar(), item.TempletID));
            }
            // Options are comma-joined into the array literal; an empty template list yields
            // options:[]. Value and text come from the matched template, and the text is empty
            // when its Name is empty.
            string script =
             string.Format(@"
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

            ", id
              , defv == null ? "" : defv.TempletID.ToString()
              , defv == null || string.IsNullOrEmpty(defv.Name) ? "" : defv.Name.ReplaceJsonEscapeChar()
              , width
              , string.Join(",", options)
              );

            AppendScriptToCache(page, script, false);

            return result;
        }

        #region 会议室系列

        /// <summary>
        /// 会议室选择
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <param name="tabIndex"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="emptyErrorMsg"></param>
        /// <returns></returns>
        public static string MeetRoom(WebViewPage page, string id, int? value = null, string text = null, int width = 132, int tabIndex = 0, bool allowEmpty = true, string emptyErrorMsg = null, string onChange = "")
        {
            // Meeting-room picker. The displayed text is resolved before the script is built: an
            // explicit text wins, otherwise the room name is looked up by id.
            string result = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} />",
                                                       id,
                                                       value.HasValue ? "value=\"" + value.Value + "\"" : string.Empty);
            // Stays empty when no text is given and value is null, zero or negative, or when the
            // room is not found.
            string txtValue = string.Empty;
            // Whitespace-only text counts as missing, so the lookup by id still runs.
            if (string.IsNullOrWhiteSpace(text))
            {
                // The lookup runs only for positive ids, so 0 never reaches GetDetail.
                if (value.HasValue && value > 0)
                {
                    // GetDetail can return null, which is checked next; the name then stays empty.
                    MeetRoomInfo car = new MeetRoomManager(WebCurrentUserInfo.CurrentUserInfo).GetDetail(value.Value);
                    if (car != null)
                    {
                        txtValue = car.Name;
                    }
                }
            }
            else
            { txtValue = text; }

            // Holds an "onChange:...," fragment with a trailing comma, so it can sit among the
            // other properties of the object literal. It stays empty when onChange is blank, which
            // leaves the key out.
            string alfunc = string.Empty;
            if (!string.IsNullOrWhiteSpace(onChange))
            {
                alfunc = string.Format("onChange:{0},", onChange);
            }

            // {4} and {5} expand either to nothing or to comma-terminated properties, so the
            // literal stays valid in every combination. The value is emitted for any non-null id,
            // including 0. The dialog result is treated as an array, and only its first record
            // sets the value (Id) and text (Name); if the widget exposes an onChange function, it
            // is then called with that record. With allowEmpty false, the validater uses
            // emptyErrorMsg, or a default message when that is blank.
            string script = string.Format(@"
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
                globalLeakManager.add('{0}');",
                id
                , value.HasValue ? value.Value.ToString() : string.Empty
                , string.IsNullOrEmpty(txtValue) ? "" : txtValue.ReplaceJsonEscapeChar()
                , width
                , alfunc
                , allowEmpty ? string.Empty : "validater:{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "此项必须选择一个会议室。" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'},"
                );
            // Queued like the other pickers; the caller renders only the returned input.
            AppendScriptToCache(page, script, false);
            return result;
        }
        #endregion

        #region 车辆
        /// <summary>
        /// 车辆选择
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <param name="tabIndex"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="emptyErrorMsg"></param>
        /// <returns></returns>
        public static string CarSelect(WebViewPage page, string id, int? value = null, string text = null, int width = 132, int tabIndex = 0, bool allowEmpty = true, string emptyErrorMsg = null, string onChange = "")
        {
            // Vehicle picker. It follows the same flow as MeetRoom but looks up a Car and shows
            // its PlateNumber.
            string result = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} />",
                                                       id,
                                                       value.HasValue ? "value=\"" + value.Value + "\"" : string.Empty);
            string txtValue = string.Empty;
            // Same override rule as MeetRoom: a non-blank text is used as given, without checking
            // it against the car.
            if (string.IsNullOrWhiteSpace(text))
            {
                // Only positive ids trigger the lookup.
                if (value.HasValue && value > 0)
                {
                    Car car = new CarManager(WebCurrentUserInfo.CurrentUserInfo).GetDetail(value.Value);
                    // A null result from GetDetail leaves the plate text empty.
                    if (car != null)
                    {
                        txtValue = car.PlateNumber;
                    }
                }
            }
            else
            { txtValue = text; }

            // The same comma-terminated onChange fragment as in MeetRoom.
            string alfunc = string.Empty;
            if (!string.IsNullOrWhiteSpace(onChange))
            {
                alfunc = string.Format("onChange:{0},", onChange);
            }

            // Unlike MeetRoom, the value is emitted only for positive ids, so 0 appears as an
            // empty value while the text still comes from txtValue. The dialog callback reads
            // res[0].PlateNumber and res[0].Id for the first record only.
            string script = string.Format(@"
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

                ", id
              , value.HasValue && value.Value > 0 ? value.Value.ToString() : string.Empty
              , string.IsNullOrEmpty(txtValue) ? "" : txtValue.ReplaceJsonEscapeChar()
              , width
              , alfunc
              , allowEmpty ? string.Empty : "validater:{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "此项必须选择一个车辆。" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'},"
              );
            AppendScriptToCache(page, script, false);
            return result;
        }
        #endregion

        #region 岗位
        /// <summary>
        /// 岗位选择
        /// </summary>
        /// <param name="page"></param>
        /// <param name="id"></param>
        /// <param name="typeId"></param>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <param name="tabIndex"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="emptyErrorMsg"></param>
        /// <returns></returns>
        public static string PostSelect(WebViewPage page, string id, string typeId = null, string text = null, int width = 159, int tabIndex = 0, bool allowEmpty = true, string emptyErrorMsg = null, string onChange = "")
        {
            // Post picker keyed by a string id. Its default width is 159, wider than the 132 used
            // by the other pickers here. The input's value attribute is present only for a
            // non-empty typeId.
            string result = string.Format(@"<input type=""text"" id=""{0}"" name=""{0}"" {1} />",
                                                       id,
                                                       !string.IsNullOrEmpty(typeId) ? "value=\"" + typeId + "\"" : string.Empty);
            string txtValue = string.Empty;
            // A blank or whitespace text falls back to looking up the post by typeId.
            if (string.IsNullOrWhiteSpace(text))
            {
                // Any non-empty typeId triggers GetPost; there is no format or range check before
                // the call.
                if (!string.IsNullOrEmpty(typeId))
                {
                    EmployeePostInfo post = new EmployeePostManager(WebCurrentUserInfo.CurrentUserInfo).GetPost(typeId);
                    // A null post leaves the text empty.
                    if (post != null)
                    {
                        txtValue = post.Name;
                    }
                }
            }
            else
            { txtValue = text; }

            // The same comma-terminated onChange fragment as in the other pickers.
            string alfunc = string.Empty;
            if (!string.IsNullOrWhiteSpace(onChange))
            {
                alfunc = string.Format("onChange:{0},", onChange);
            }

            // A null typeId is passed through as null, which string.Format writes as an empty
            // string, so the value becomes ''. The dialog's first record supplies Name and ID
            // (upper case), whereas the meeting-room and vehicle pickers read Id.
            string script = string.Format(@"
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
                        crm.Post.ShowPost('选择岗位',function(res){{
                            if(res){{

                                drop_{0}.selectValue({{ text:res[0].Name, value:res[0].ID }});
                                if($.isFunction(drop_{0}.onChange)){{
                                    drop_{0}.onChange(res[0])
                                }}
                            }}
                        }})
                    }}
                }});

                window['{0}']=drop_{0};
                globalLeakManager.add('{0}');",
                id, string.IsNullOrEmpty(typeId) ? typeId : typeId.ReplaceJsonEscapeChar(), string.IsNullOrEmpty(txtValue) ? "" : txtValue.ReplaceJsonEscapeChar(), width, alfunc, allowEmpty ? string.Empty : "validater:{allowEmpty:false,emptyErrMsg:'" + (string.IsNullOrWhiteSpace(emptyErrorMsg) ? "此项必须选择一个岗位。" : emptyErrorMsg.ReplaceJsonEscapeChar()) + "'},"
                );
            AppendScriptToCache(page, script, false);
            return result;
        }
        #endregion

        #region 地区选择

        /// <summary>
        /// 地区选择
        /// </summary>
        /// <param name="page"></param>
        /// <param name="id"></param>
        /// <param name="renderTo"></param>
        /// <param name="defRegion1"></param>
        /// <param name="defRegion2"></param>
        /// <param name="defRegion3"></param>
        /// <param name="defRegion4"></param>
        /// <param name="detailAddress"></param>
        /// <param name="tabIndex"></param>
        /// <param name="countryControlWidth"></param>
        /// <param name="provinceControlWidth"></param>
        /// <param name="cityControlWidth"></param>
        /// <param name="regionControlWidth"></param>
        /// <param name="disabled"></param>
        /// <param name="moreCountry"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="emptyErrMsg"></param>
        /// <param name="showDetail"></param>
        /// <param name="onChange"></param>
        /// <param name="showCountryControl"></param>
        /// <param name="showDefaultValue">显示子控件为第1项</param>
        /// <param name="showSelectDefault">自动选择管理员的国家和地区</param>
        /// <returns></returns>
        public static string RegionSelect(WebViewPage page, string id, string renderTo = "", RegionBaseInfo defRegion1 = null, RegionBaseInfo defRegion2 = null, RegionBaseInfo defRegion3 = null
            , RegionBaseInfo defRegion4 = null, string detailAddress = null, int tabIndex = 1
             , int countryControlWidth = 100, int provinceControlWidth = 100, int cityControlWidth = 100, int regionControlWidth = 100
            , bool disabled = false, bool moreCountry = true, bool allowEmpty = true, string emptyErrMsg = "", bool showDetail = true, string onChange = null, bool showCountryControl = true, bool showDefaultValue = false, bool showSelectDefault = false)
        {
            // Renders no markup itself: it returns an empty string and relies on the RegionBox
            // drawing into the element named by renderTo, which the view must output. Each default
            // region becomes a {value,text} literal or null, with blank text written as ''.
            // Booleans are lowercased to JavaScript true/false, and onChange is inserted as raw
            // script or null. The id is used directly as a var name, without the drop_ prefix.
            AppendScriptToCache(page, string.Format(@"var {0}=new crm.widgets.RegionBox({{
                renderTo:'{1}',
                Region1:{2},
                Region2:{3},
                Region3:{4},
                Region4:{5},
                Region1Width:{6},
                Region2Width:{7},
                Region3Width:{8},
                Region4Width:{9},
                detailAddress:'{10}',
                tabIndex:{11},
                disabled:{12},
                moreCountry:{13},
                allowEmpty:{14},
                emptyErrMsg:'{15}',
                showDetail:{16},
                OnChange:{17},
                showCountryControl:{18},
                showDefaultValue:{19},
                showSelectDefault:{20},
            }});
            window['{0}']={0}; 
            globalLeakManager.add('{0}');
            ", id
              , renderTo
              , defRegion1 == null ? "null" : string.Format("{{value:'{0}',text:'{1}'}}", defRegion1.value, string.IsNullOrWhiteSpace(defRegion1.text) ? "" : defRegion1.text.ReplaceJsonEscapeChar())
              , defRegion2 == null ? "null" : string.Format("{{value:'{0}',text:'{1}'}}", defRegion2.value, string.IsNullOrWhiteSpace(defRegion2.text) ? "" : defRegion2.text.ReplaceJsonEscapeChar())
              , defRegion3 == null ? "null" : string.Format("{{value:'{0}',text:'{1}'}}", defRegion3.value, string.IsNullOrWhiteSpace(defRegion3.text) ? "" : defRegion3.text.ReplaceJsonEscapeChar())
              , defRegion4 == null ? "null" : string.Format("{{value:'{0}',text:'{1}'}}", defRegion4.value, string.IsNullOrWhiteSpace(defRegion4.text) ? "" : defRegion4.text.ReplaceJsonEscapeChar())
              , countryControlWidth
              , provinceControlWidth
              , cityControlWidth
              , regionControlWidth
              , string.IsNullOrWhiteSpace(detailAddress) ? "" : detailAddress.ReplaceJsonEscapeChar()
              , tabIndex
              , disabled.ToString().ToLower()
              , moreCountry.ToString().ToLower()
              , allowEmpty.ToString().ToLower()
              , string.IsNullOrWhiteSpace(emptyErrMsg) ? "" : emptyErrMsg.ReplaceJsonEscapeChar()
              , showDetail.ToString().ToLower()
              , string.IsNullOrWhiteSpace(onChange) ? "null" : onChange
              , showCountryControl.ToString().ToLower()
              , showDefaultValue.ToString().ToLower()
              , showSelectDefault.ToString().ToLower()
            ), false);
            // The empty return lets the call sit in a Razor expression without adding markup.
            return "";
        }


        /// <summary>
        /// 地图地区选择
        /// </summary>
        /// <param name="page"></param>
        /// <param name="id"></param>
        /// <param name="renderTo"></param>
        /// <param name="defRegion1"></param>
        /// <param name="defRegion2"></param>
        /// <param name="defRegion3"></param>
        /// <param name="tabIndex"></param>
        /// <param name="countryControlWidth"></param>
        /// <param name="provinceControlWidth"></param>
        /// <param name="cityControlWidth"></param>
        /// <param name="disabled"></param>
        /// <param name="moreCountry"></param>
        /// <param name="allowEmpty"></param>
        /// <param name="emptyErrMsg"></param>
        /// <param name="onChange"></param>
        /// <param name="showCountryControl"></param>
        /// <param name="showDefaultValue">显示子控件为第1项</param>
        /// <param name="showSelectDefault">自动选择管理员的国家和地区</param>
        /// <returns></returns>
        public static string MapRegionSelect(WebViewPage page, string id, string renderTo = "", RegionBaseInfo defRegion1 = null, RegionBaseInfo defRegion2 = null, RegionBaseInfo defRegion3 = null
        , int tabIndex = 1
          , int countryControlWidth = 100, int provinceControlWidth = 100, int cityControlWidth = 100
        , bool disabled = false, bool moreCountry = true, bool allowEmpty = true, string emptyErrMsg = "", string onChange = null, bool showCountryControl = true, bool showDefaultValue = false, bool showSelectDefault = false)
        {
            // Map variant of RegionSelect with three region levels instead of four and no detail
            // address or showDetail option. Otherwise it uses the same formatting rules and the
            // same empty return. Its placeholder numbers differ from RegionSelect's, so adding a
            // property means renumbering every later index.
            AppendScriptToCache(page, string.Format(@"var {0}=new crm.widgets.MapRegion({{
                renderTo:'{1}',
                Region1:{2},
                Region2:{3},
                Region3:{4},
                Region1Width:{5},
                Region2Width:{6},
                Region3Width:{7},
                tabIndex:{8},
                disabled:{9},
                moreCountry:{10},
                allowEmpty:{11},
                emptyErrMsg:'{12}',
                OnChange:{13},
                showCountryControl:{14},
                showDefaultValue:{15},
                showSelectDefault:{16},
            }});
            window['{0}']={0}; 
            globalLeakManager.add('{0}');
            ", id
              , renderTo
              , defRegion1 == null ? "null" : string.Format("{{value:'{0}',text:'{1}'}}", defRegion1.value, string.IsNullOrWhiteSpace(defRegion1.text) ? "" : defRegion1.text.ReplaceJsonEscapeChar())
              , defRegion2 == null ? "null" : string.Format("{{value:'{0}',text:'{1}'}}", defRegion2.value, string.IsNullOrWhiteSpace(defRegion2.text) ? "" : defRegion2.text.ReplaceJsonEscapeChar())
              , defRegion3 == null ? "null" : string.Format("{{value:'{0}',text:'{1}'}}", defRegion3.value, string.IsNullOrWhiteSpace(defRegion3.text) ? "" : defRegion3.text.ReplaceJsonEscapeChar())
              , countryControlWidth
              , provinceControlWidth
              , cityControlWidth
              , tabIndex
              , disabled.ToString().ToLower()
              , moreCountry.ToString().ToLower()
              , allowEmpty.ToString().ToLower()
              , string.IsNullOrWhiteSpace(emptyErrMsg) ? "" : emptyErrMsg.ReplaceJsonEscapeChar()
              , string.IsNullOrWhiteSpace(onChange) ? "null" : onChange
              , showCountryControl.ToString().ToLower()
              , showDefaultValue.ToString().ToLower()
              , showSelectDefault.ToString().ToLower()
            ), false);
            return "";
        }

        #endregion

        #region Word类文档在线编辑

        /// <summary>
        /// 初始化Office控件
        /// </summary>
        /// <param name="page"></param>
        /// <param name="id"></param>
        /// <param name="height"></param>
        /// <param name="initValue"></param> 
        /// <returns></returns>
        public static string InitOfficeControl(WebViewPage page, string id, string currentUserName, int runType, int height, int width = -1, int tabIndex = 1, string initValue = null, TypeTemplate? fileType1 = null,
            CrmBizObjectType? fileType2 = null, string fileID = null, bool showTitleBar = false, bool showMenuBar = false, bool showToolBar = true, bool showStatusbar = true, bool showRuler = true, bool isReadOnly = false, bool setReviewMode = true, bool setShowRevisions = true, bool showInstallError = true, bool showReviewAcceptChangeMenu = true)
        {

            // The file type depends on runType: 1 uses fileType1 and 2 uses fileType2, each as its
            // integer enum value. Any other runType, or a null for the chosen type, leaves it
            // empty; for example, runType 2 with fileType2 null gives ''.
            string fileType = "";

            // runType also reaches the client as the runType option, quoted as a string.
            if (runType == 1)
            {
                fileType = fileType1.HasValue ? ((int)fileType1.Value).ToString() : "";
            }
            else if (runType == 2)
            {
                fileType = fileType2.HasValue ? ((int)fileType2.Value).ToString() : "";
            }

            // renderTo points at officcecontrol_{id}, the div this method returns, so the returned
            // markup must be placed on the page for the control to render. Text values are escaped
            // for the single-quoted literals, and the four show flags are lowercased booleans.
            AppendScriptToCache(page, string.Format(@"var {0}=new crm.widgets.OfficeControl({{
                id:'{0}',
                renderTo:'officcecontrol_{0}',        
                tabIndex: {1},
                width: {2},
                height: {3},
                initValue: '{4}',
                fileType: '{5}',
                fileID: '{6}',
                currentUserName:'{7}',
                runType:'{8}',
                pShowTitleBar:{9},
                pShowMenuBar:{10},
                pShowToolBar:{11},
                pShowStatusbar:{12},
                showInstallError:{13}
            }});
            window['{0}']={0}; 
            globalLeakManager.add('{0}');
            ", id //0
                , tabIndex  //1
                , width //2
                , height //3
                , string.IsNullOrWhiteSpace(initValue) ? "" : initValue.ReplaceJsonEscapeChar()  //4
                , fileType //5
                , string.IsNullOrWhiteSpace(fileID) ? "" : fileID  //6
                , string.IsNullOrWhiteSpace(currentUserName) ? "" : currentUserName.ReplaceJsonEscapeChar() //7
                , runType.ToString()  //8
                , showTitleBar.ToString().ToLower()  //9
                , showMenuBar.ToString().ToLower()  //10
                , showToolBar.ToString().ToLower()  //11
                , showStatusbar.ToString().ToLower()  //12
                , showInstallError.ToString().ToLower() //13
                ), false);
            // The second snippet is a complete <script> element bound through its for and event
            // attributes to the element whose id is the control id, and it runs on
            // OnDocumentOpened; it is queued with true instead of false. It applies revision
            // tracking, revision display and rulers, passes isReadOnly to both SetReadOnly and
            // IsNoCopy, and finally sets isOpenOrCreateOffice. The ribbon block ({6}) runs only
            // when fileType2 is BaseProductKnowledge, whatever runType is. It disables the
            // track-changes entries and sets the accept and reject entries from
            // showReviewAcceptChangeMenu.
            AppendScriptToCache(page, string.Format(@"<script type='text/javascript' for='{0}' event='OnDocumentOpened(TANGER_OCX_str,TANGER_OCX_obj)'>                                              
                                                ActiveDocument.TrackRevisions = {1}; 
                                                ActiveDocument.ShowRevisions = {2}; 
                                                ActiveDocument.ActiveWindow.ActivePane.DisplayRulers = {3};
                                                SetReadOnly({4});
                                                IsNoCopy = {4}; 
                                                
                                                if({6}){{
                                                    {0}.SetRibbon('ReviewTrackChangesMenu', false, false);//修订按钮不可能
			                                        {0}.SetRibbon('ReviewAcceptChangeMenu', {5}, {5});//接受按钮是否可用
                                                    {0}.SetRibbon('ReviewRejectChangeMenu', {5}, {5});//拒绝按钮是否可用

                                                    {0}.SetRibbon('ReviewTrackChanges', false, false);//修订右键菜单不可用
                                                    {0}.SetRibbon('ReviewAcceptChange', {5}, {5});//接受右键菜单是否可用
			                                        {0}.SetRibbon('ReviewRejectChange', {5}, {5});//拒绝右键菜单是否可用
                                                }}

                                                isOpenOrCreateOffice = true;
                                            </script>
                                                      ", id
                                                      , setReviewMode.ToString().ToLower()  //修订按钮是否可用，启用或者禁用修订模式，设为true则是开启修订模式
                                                      , setShowRevisions.ToString().ToLower() //显示修订，设为True则是显示修订内容
                                                      , showRuler.ToString().ToLower()  //是否显示刻度尺
                                                      , isReadOnly.ToString().ToLower() //是否是只读
                                                      , showReviewAcceptChangeMenu.ToString().ToLower() //是否可以接受和拒绝修订按钮状态（用来屏蔽右键按钮）true ：可操作； false：不可操作；
                                                      , fileType2.HasValue && fileType2 == CrmBizObjectType.BaseProductKnowledge ? "true" : "false" //是否编辑知识库 
                                                      ), true);
            // A width of -1 (the default) becomes 100% and any other width a pixel value, so 600
            // gives 600px; height is always in pixels. The div id must match the renderTo used in
            // the first script.
            return string.Format(@"<div id=""officcecontrol_{0}"" style=""width:{1};height:{2}px""></div>  ", id, width == -1 ? "100%" : width + "px", height);
        }

        #endregion

    }
}
