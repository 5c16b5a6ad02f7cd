/*
 * Renders HTML select elements for MVC views and, for each one, a client script that wraps it in a
 * crm.widgets.DropDownListBox. Every method builds the markup in a StringBuilder, passes its
 * script to AppendScriptToCache and returns only the markup. ShowNamedEnumList_ lists the members
 * of an enum, minus those in a shield list that it grows from the caller's list, fixed rules, and
 * checks on the product edition and the user's module rights. The ShowNamedEnumList overloads fill
 * in defaults and forward. The dynamic option editors add a link and a callback that open an
 * option editor and reload the list, and the year, month and day lists emit numeric ranges around
 * a default taken from the clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Web;
using System.Collections;
using ZalvoLio.Common.Util;
using System.Resources;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.Configuration;

namespace ZalvoLio.Common.UIControls
{
    /// <summary>
    /// page控件生成器
    /// </summary>
    public static partial class CrmCommonWidgets
    {
        #region 生成内置枚举下拉列表
        /// <summary>
        /// Builds the enum select in three passes: annex options first, then a shield list of
        /// members to hide, then one option per remaining member, labelled through EnumNameConvert.
        /// defaultVal is a comma-separated list of member names, not values. controlId becomes both
        /// the element id and a global JavaScript variable, so it must be a valid JS identifier.
        /// </summary>
        public static string ShowNamedEnumList_(WebViewPage page, System.Type enumType,   string controlId, int tabIndex,string defaultVal, string onChangeFnName, List<ListItem> annexList,int width = 132, bool allowMulitSelect = false, bool disabled = false, List<Enum> shields = null, string currentUserTypeId = "")
        {
            StringBuilder CtlHtml = new StringBuilder(512);
            // The multiple attribute is always written here, whatever allowMulitSelect is; that
            // flag only reaches the isMultiSelect option of the client widget.
            CtlHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" multiple=\"multiple\" style=\"width:{2}px\">", controlId, tabIndex, width);

            // Annex entries go before every enum option and carry annexItem="true", which marks
            // them apart from enum-backed options. Their text and value are written as given,
            // without HTML encoding.
            if (annexList != null && annexList.Count > 0)
            {
                foreach (ListItem item in annexList)
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            // These values are reused further down, both to drive the per-type switch statements
            // and as option values, so the member order here must line up with Enum.GetNames.
            var fieldVal = Enum.GetValues(enumType);
            // A list passed in by the caller is not copied, so the members added below end up in
            // the caller's list as well.
            if (null == shields)
            {
                shields = new List<Enum>();
            }
            // FormType.History is hidden in every case, whoever the user is.
            if (enumType == typeof(FormType))
            {
                shields.Add(FormType.History); //字段类型的枚举，屏蔽掉“单据历史”
            }
            if (enumType == typeof(FormFieldShowType))
            {
                // Three field show types are hidden for every edition. The six added inside the
                // IsECTSaas branch are hidden only when that flag is set.
                shields.Add(FormFieldShowType.Html);
                shields.Add(FormFieldShowType.ApprovalWorkFieldSet);
                shields.Add(FormFieldShowType.ApproveHistory);

                if (ModuleValidateManager.Instance.IsECTSaas)
                {
                    //----【SaaS版没有颜色/IP地址/多行文本类型字段】
                    shields.Add(FormFieldShowType.Color);
                    shields.Add(FormFieldShowType.Multi_Row);
                    shields.Add(FormFieldShowType.IPAdress);
                    shields.Add(FormFieldShowType.Echoinime);
                    shields.Add(FormFieldShowType.IDCardNo);
                    shields.Add(FormFieldShowType.PhotoUpload);
                }
            }

            // Module rights and edition flags are read only for these four enum types. Every other
            // enum skips the permission checks and relies on the fixed rules and the caller's
            // shields.
            if (enumType == typeof(CommonPersonalGroupType)||enumType == typeof(FavoriteType)
                        || enumType == typeof(ContentTemplateType) || enumType == typeof(TaskTempletType))
            {
                // The member sets of this result are tested with Contains(SoftWareMoudle...)
                // below. An empty currentUserTypeId is passed through unchanged.
                var crmCoObjs = ModuleValidateManager.Instance.ModulesOfHasRight(currentUserTypeId);

                bool isEssence = ModuleValidateManager.Instance.IsEssenceCRM; //是否是精华版
                bool IsECTSaaS = ModuleValidateManager.Instance.IsECTSaas; //是否是ECTSaaS 
                bool IsPopular = ModuleValidateManager.Instance.IsPopularCRM; //是否是市场版

                if (enumType == typeof(TaskTempletType))
                {
                    // Each task period is hidden when isEssence is set, or when its own Enable
                    // flag on the action configuration is off. For example, MonthTaskEnable being
                    // false hides only the month entry.
                    var ActionInfo = SystemConfigManager.Create<ActionConfigInfo>(true);
                    foreach (int val in fieldVal)
                    {
                        switch (val)
                        {
                            case (int)TaskTempletType.day:
                                if (isEssence || !ActionInfo.EventTaskEnable)
                                {
                                    shields.Add((TaskTempletType)val);
                                }
                                break;
                            case (int)TaskTempletType.month:
                                if (isEssence || !ActionInfo.MonthTaskEnable)
                                {
                                    shields.Add((TaskTempletType)val);
                                }
                                break;
                            case (int)TaskTempletType.quarter:
                                if (isEssence || !ActionInfo.QuarterTaskEnable)
                                {
                                    shields.Add((TaskTempletType)val);
                                }
                                break;
                            case (int)TaskTempletType.year:
                                if (isEssence || !ActionInfo.YearTaskEnable)
                                {
                                    shields.Add((TaskTempletType)val);
                                }
                                break;
                            default: break;
                        }
                    }
                }

                if (enumType == typeof(CommonPersonalGroupType))
                {
                    // Each value is unboxed to int so it can be matched against member constants.
                    // Cases that share a body are hidden together when the shared condition holds:
                    // a missing module right, or one of the listed edition flags being set.
                    foreach (int val in fieldVal)
                    {
                        switch (val)
                        {
                            case (int)CommonPersonalGroupType.contract:
                            case (int)CommonPersonalGroupType.servicecontract:
                                //----【合同/服务合同没有权限，则屏蔽】
                                if (!crmCoObjs.Contains(SoftWareMoudle.Contract))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.customerpayment:
                            case (int)CommonPersonalGroupType.sellpayment:
                            case (int)CommonPersonalGroupType.tenancyincome:
                                //----【收付款/应收/应付没有权限，则屏蔽】
                                if (IsECTSaaS || isEssence || !crmCoObjs.Contains(SoftWareMoudle.Invoice))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.services:
                            case (int)CommonPersonalGroupType.salestrends:
                                //----【服务请求/销售情况统计没有权限，则屏蔽】
                                if (!crmCoObjs.Contains(SoftWareMoudle.Service))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            // Unlike the services group, which needs only the Service right, the
                            // work order plan entries are also hidden when IsECTSaaS or IsPopular
                            // is set.
                            case (int)CommonPersonalGroupType.woplan:
                            case (int)CommonPersonalGroupType.workorderplan:
                                //----【工单计划没有权限，则屏蔽】
                                if (IsECTSaaS || IsPopular || !crmCoObjs.Contains(SoftWareMoudle.Service))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.order:
                            case (int)CommonPersonalGroupType.customerOrder:
                                //----【订单与客户订单没有权限，则屏蔽】
                                if (IsECTSaaS || isEssence || !crmCoObjs.Contains(SoftWareMoudle.Purchase))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.dutylog:
                                //----【考勤信息没有权限，则屏蔽】
                                if (IsPopular || !crmCoObjs.Contains(SoftWareMoudle.Action))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.yearplan:
                            case (int)CommonPersonalGroupType.quarterplan:
                                //----【年计划/季度计划没有权限，则屏蔽】
                                if (IsECTSaaS || IsPopular || !crmCoObjs.Contains(SoftWareMoudle.Action))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.monthplan:
                                //----【月计划没有权限，则屏蔽】
                                if (IsECTSaaS || !crmCoObjs.Contains(SoftWareMoudle.Action))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.myplan:
                            case (int)CommonPersonalGroupType.paymentplan:
                                //----【日志/计划没有权限，则屏蔽】
                                if (IsECTSaaS || IsPopular || !crmCoObjs.Contains(SoftWareMoudle.Action))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.productRecompute:
                                if (!crmCoObjs.Contains(SoftWareMoudle.Relationship))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.knowledgeResearchDocuments:
                                //----【知识文档没有权限，则屏蔽】
                                if (IsECTSaaS || isEssence || !crmCoObjs.Contains(SoftWareMoudle.Knowledge))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.cartcst:
                                //----【购物车没有权限，则屏蔽】
                                if (!crmCoObjs.Contains(SoftWareMoudle.Sale))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            case (int)CommonPersonalGroupType.advancedQueryStores:
                            case (int)CommonPersonalGroupType.advancedQueryRepositories:
                            case (int)CommonPersonalGroupType.advancedQueryProducts:
                            case (int)CommonPersonalGroupType.advancedQueryStorageLocation:
                            case (int)CommonPersonalGroupType.advancedQueryStorageArea:
                            case (int)CommonPersonalGroupType.advancedQueryDeliveryRegion:
                            case (int)CommonPersonalGroupType.advancedQueryunits:
                            case (int)CommonPersonalGroupType.advancedQueryCustomers:
                                //----【仓库高级查询没有权限，则屏蔽】
                                if (isEssence || IsECTSaaS || !crmCoObjs.Contains(SoftWareMoudle.Storage))
                                {
                                    shields.Add((CommonPersonalGroupType)val);
                                }
                                break;
                            // These members are hidden unconditionally, with no rights check at
                            // all.
                            case (int)CommonPersonalGroupType.knowledgeNewDocuments:
                            case (int)CommonPersonalGroupType.cartsupplier:
                            case (int)CommonPersonalGroupType.risks:
                            case (int)CommonPersonalGroupType.lead:
                            case (int)CommonPersonalGroupType.leadsrepeat:
                            case (int)CommonPersonalGroupType.leadshighlyrepeat:
                            case (int)CommonPersonalGroupType.contact:
                            case (int)CommonPersonalGroupType.contactrepeat:
                            case (int)CommonPersonalGroupType.contacthighlyrepeat:
                            case (int)CommonPersonalGroupType.marketingactivity:
                                //未开放的功能，直接屏蔽
                                shields.Add((CommonPersonalGroupType)val);
                                break;
                            default: break;
                        }
                    }

                    // announcements and schedule are added after the loop, so they are hidden for
                    // every user, whatever the edition or module rights.
                    shields.Add(CommonPersonalGroupType.announcements);
                    shields.Add(CommonPersonalGroupType.schedule);
                }

                // Only the product and repository favourites depend on rights. Every other
                // FavoriteType member stays visible unless the caller shields it.
                if (enumType == typeof(FavoriteType))
                {
                    foreach (int val in fieldVal)
                    {
                        switch (val)
                        {
                            case (int)FavoriteType.product:
                            case (int)FavoriteType.supplierProduct:
                                //----【产品/供应商产品列表
                                if (!crmCoObjs.Contains(SoftWareMoudle.Product))
                                {
                                    shields.Add((FavoriteType)val);
                                }
                                break;
                            case (int)FavoriteType.RepositoryInfo:
                                //----【仓库列表
                                if (!crmCoObjs.Contains(SoftWareMoudle.RepositoryManagement))
                                {
                                    shields.Add((FavoriteType)val);
                                }
                                break;
                            default: break;
                        }
                    }
                }

                // Each template type is checked against its own module. Other additionally hides
                // when isEssence is set, even if the Relationship right is held.
                if (enumType == typeof(ContentTemplateType))
                {
                    foreach (int val in fieldVal)
                    {
                        switch (val)
                        {
                            case (int)ContentTemplateType.Contract:
                                //----【合同模板没有权限，则屏蔽】
                                if (!crmCoObjs.Contains(SoftWareMoudle.Contract))
                                {
                                    shields.Add((ContentTemplateType)val);
                                }
                                break;
                            case (int)ContentTemplateType.ServiceContract:
                                //----【服务合同模板没有权限，则屏蔽】
                                if (!crmCoObjs.Contains(SoftWareMoudle.Service))
                                {
                                    shields.Add((ContentTemplateType)val);
                                }
                                break;
                            case (int)ContentTemplateType.KnowledgeDocument:
                                //----【说明书/知识文档模板没有权限，则屏蔽】
                                if (!crmCoObjs.Contains(SoftWareMoudle.RepositoryManagement))
                                {
                                    shields.Add((ContentTemplateType)val);
                                }
                                break;
                            case (int)ContentTemplateType.Other:
                                //----【其他模板没有权限，则屏蔽】
                                if (isEssence || !crmCoObjs.Contains(SoftWareMoudle.Relationship))
                                {
                                    shields.Add((ContentTemplateType)val);
                                }
                                break;
                            case (int)ContentTemplateType.Quote:
                                //----【报价单没有权限，则屏蔽】
                                if (!crmCoObjs.Contains(SoftWareMoudle.Sale))
                                {
                                    shields.Add((ContentTemplateType)val);
                                }
                                break;
                            default: break;
                        }
                    }
                }
            }

            // When no display-name table exists for the enum, or it is empty, no enum options are
            // written. The select then holds only the annex options, if any.
            Hashtable targetHash = EnumNameConvert.GetNamedEnumNameDict(enumType);
            if (null != targetHash && targetHash.Count > 0)
            {
                // Enum.GetNames and Enum.GetValues return members in the same order, sorted by
                // value, so index i in the two arrays refers to the same member.
                string[] enumItemNames =  Enum.GetNames(enumType);
                // This cast only succeeds when the enum's underlying type is int. Any other
                // underlying type throws InvalidCastException here.
                int[] enumItemVals = (int[])fieldVal;
                string[] defaults = new string[] { };
                if(!string.IsNullOrWhiteSpace(defaultVal))
                {
                    // Parts are not trimmed, so "day,month" preselects both members, while "day,
                    // month" matches only day because " month" differs from the name.
                    defaults = defaultVal.Split(',');
                }
                string enumItemDec = string.Empty;
                for (int i = 0, j = enumItemNames.Length; i < j; i++)
                {
                    // Shields are matched by their ToString() text against the member name.
                    // Duplicate shields are therefore harmless, and a shield from another enum
                    // type with the same member name would also hide the member.
                    if (null!=shields && shields.Count>0 && shields.FindAll(item=>item.ToString()==enumItemNames[i]).Count>0)
                    {
                        continue;
                    }
                    // The member is parsed back from its name so that EnumNameConvert can look up
                    // its label in the table fetched above.
                    enumItemDec = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, enumItemNames[i]), targetHash);
                    if (defaults.Contains(enumItemNames[i]))
                    {
                        CtlHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", enumItemDec, enumItemVals[i]);
                    }
                    else
                    {
                        CtlHtml.AppendFormat("<option value=\"{1}\">{0}</option>", enumItemDec, enumItemVals[i]);
                    }
                }
            }

            // The select is closed before the script is queued, so the returned markup is a
            // complete element.
            CtlHtml.Append("</select>");
            //js代码

            var controlJsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',isMultiSelect:{1},width:{2}{3},disabled:{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                                                controlId, allowMulitSelect ? "true" : "false", width, string.IsNullOrEmpty(onChangeFnName) ? "" : "," + "onchange:" + onChangeFnName, disabled.ToString().ToLower());
            // In the format string, doubled braces produce literal braces in the JavaScript
            // object. The onchange option is appended only when a handler name is given, and
            // disabled is lowered to true or false. Besides creating the widget, the script also
            // stores it on window under controlId and registers that name with globalLeakManager.
            AppendScriptToCache(page, controlJsStr, false);
            return CtlHtml.ToString();
        }
        /// <summary>
        /// These overloads fill in the missing arguments and forward. The explicit casts on null,
        /// such as (string)null and (List&lt;ListItem&gt;)null, make the compiler choose the
        /// twelve-parameter overload that takes an Enum default.
        /// </summary>
        public static string ShowNamedEnumList(WebViewPage page, System.Type enumType, string controlId, int tabIndex, Enum defaultVal, List<ListItem> annexList, int width = 132, bool allowMulitSelect = false)
        {
            return ShowNamedEnumList(page,enumType,controlId,tabIndex,defaultVal, (string)null,annexList,width,allowMulitSelect,false,(List<Enum>)null,"");
        }
        public static string ShowNamedEnumList(WebViewPage page, System.Type enumType, string controlId, int tabIndex, Enum defaultVal, string onChangeFnName, int width = 132, bool allowMulitSelect = false, List<Enum> shields = null)
        {
            return ShowNamedEnumList(page,enumType,controlId,tabIndex,defaultVal,onChangeFnName,(List<ListItem>)null,width,allowMulitSelect,false,shields,"");
        }
        public static string ShowNamedEnumList(WebViewPage page, System.Type enumType, string controlId, int tabIndex, Enum defaultVal, int width = 132, bool allowMulitSelect = false, string currentUserTypeId = "")
        {
            return ShowNamedEnumList(page, enumType, controlId, tabIndex, defaultVal,(string)null,(List<ListItem>)null,width,allowMulitSelect,false,(List<Enum>)null, currentUserTypeId);
        }
        /// <summary>
        /// The only overload with a string default; it goes straight to ShowNamedEnumList_, so
        /// defaultVal here is a comma-separated list of member names.
        /// </summary>
        public static string ShowNamedEnumList(WebViewPage page, System.Type enumType, string controlId, int tabIndex, string defaultVal, int width = 132, bool allowMulitSelect = false, string currentUserTypeId = "")
        {
            return ShowNamedEnumList_(page, enumType, controlId, tabIndex, defaultVal, null, null, width, allowMulitSelect, false, null, currentUserTypeId);
        }
        /// <summary>
        /// Here the string argument is an onchange handler name, and the list has no preselected
        /// member.
        /// </summary>
        public static string ShowNamedEnumList(WebViewPage page, System.Type enumType, string controlId, int tabIndex, string onChangeFnName, int width = 132, bool allowMulitSelect = false)
        {
            return ShowNamedEnumList(page, enumType, controlId, tabIndex,(Enum)null,onChangeFnName, (List<ListItem>)null, width, allowMulitSelect, false, (List<Enum>)null, "");
        }
        public static string ShowNamedEnumList(WebViewPage page, System.Type enumType, string controlId, int tabIndex, List<ListItem> annexList, int width = 132, bool allowMulitSelect = false)
        {
            return ShowNamedEnumList(page, enumType, controlId, tabIndex, (Enum)null,(string)null, annexList, width, allowMulitSelect, false, (List<Enum>)null, "");
        }

        //不带默认值参数
        public static string ShowNamedEnumList(WebViewPage page, System.Type enumType, string controlId, int tabIndex, int width = 132, bool allowMulitSelect = false) {
            // The plainest form: no default, no handler, no annex items and no shields, with an
            // empty user type id.
            return ShowNamedEnumList(page, enumType, controlId, tabIndex,(Enum)null,(string)null, (List<ListItem>)null,width,allowMulitSelect,false,(List<Enum>)null,"");
        }
        #endregion

        #region 生成内置枚举下拉列表带编辑窗口
        /// <summary>
        /// Lists the stored options for one field of a template, and adds a management link whose
        /// editor callback reloads the list on the client.
        /// </summary>
        public static string ShowDynamicOptionEditer(WebViewPage page,CrmBizObjectType coObject, int TempletID, string fieldName, string controlId, int tabIndex, string onChangeFnName = "", int width = 132, bool isVisable = true,string defaultVal="")
        {
            // Only the Value of each pair is used, as both the option value and its text; keys are
            // ignored.
            var result = new DynamicOptionManager(coObject, TempletID, 0, fieldName, WebCurrentUserInfo.CurrentUserInfo).GetList();
            StringBuilder htmlStr = new StringBuilder(512);
            htmlStr.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
            foreach (KeyValuePair<string, string> item in result)
            {
                // The selection test compares defaultVal against the raw, unencoded value, so a
                // value containing characters such as & still matches.
                htmlStr.AppendFormat("<option value=\"{0}\" {1}>{0}</option>", System.Web.HttpUtility.HtmlEncode(item.Value), (defaultVal == item.Value) ? "selected=\"selected\"" : string.Empty);
            }
            htmlStr.Append("</select>");

            // The editor call receives the object type as an int, the template id, the field name,
            // an empty argument and the controlId_cb callback that is declared below.
            var fnStr = string.Format("crm.Enum.openDynamicOptionEditer('管理选择项', {0},{1},'{2}','',{3}_cb)",
                                           (int)coObject, TempletID, fieldName, controlId);
            // This anchor is embedded in the script inside the single-quoted listExtArea string.
            // Its attributes therefore use double quotes only, and a single quote in controlId
            // would end that string early.
            var fnLinkStr = string.Format("<a class=\"iconfont icon_enum_add\" id=\"{0}_enum_m\" href=\"javascript:void(0)\">管理选择项</a>", controlId);
           
            StringBuilder buildControlJsStr = new StringBuilder(512);
            // visable is the option name the widget is given; when isVisable is false the box is
            // configured as hidden, and the management link is attached as its extra list area.
            buildControlJsStr.AppendFormat("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},visable:{2},listExtArea:'{3}'{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                                                controlId, width, isVisable ? "true" : "false", fnLinkStr, string.IsNullOrEmpty(onChangeFnName) ? "" : "," + "onchange:" + onChangeFnName);
            // The callback hands the edited rows, together with the widget variable, to
            // crm.Enum.reload, which is how the options get refreshed without re-rendering the
            // page.
            buildControlJsStr.AppendFormat("var {0}_cb=function(enumRows){{crm.Enum.reload(enumRows,{0})}};\r\n",controlId);
            // The click handler on the controlId_enum_m anchor only runs the editor call when
            // clicked, so the callback it names just has to exist by then.
            buildControlJsStr.AppendFormat("$('#{0}_enum_m').click(function(){{ {1} }});\r\n", controlId, fnStr);
            AppendScriptToCache(page, buildControlJsStr.ToString(), false);
            return htmlStr.ToString();
        }

        /// <summary>
        /// Same widget as the first overload, but the options come from defaultArray instead of
        /// stored options, and the editor is opened with an extra 'true' argument.
        /// </summary>
        public static string ShowDynamicOptionEditer(WebViewPage page, CrmBizObjectType coObject, int TempletID, string fieldName, string defaultArray, string controlId, int tabIndex, string onChangeFnName = "", int width = 132, bool isVisable = true, string defaultVal = "")
        {
            // Both ';' and ',' separate items, and empty pieces are dropped. For example, "A;B,,A;
            // " splits into "A", "B", "A" and " ".
            string[] itemList = string.IsNullOrWhiteSpace(defaultArray) ? new string[] { } : 
                                defaultArray.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder htmlStr = new StringBuilder(512);
            htmlStr.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
            string roItem = string.Empty;
            Dictionary<string,string> olist=new Dictionary<string,string>();
            for(int i=0,j=itemList.Length;i<j;i++){
                roItem=itemList[i];
                // Whitespace-only items are skipped and repeats are dropped, keeping the first
                // occurrence. Continuing the example, " " and the second "A" are skipped, which
                // leaves A and B. Keys are not trimmed, so "A" and " A" both stay.
                if (!string.IsNullOrWhiteSpace(roItem.Trim()) && !olist.ContainsKey(roItem))
                {
                    olist.Add(roItem,string.Format("<option value=\"{0}\" {1}>{2}</option>", System.Web.HttpUtility.HtmlEncode(roItem), (defaultVal == roItem) ? "selected=\"selected\"" : string.Empty, System.Web.HttpUtility.HtmlEncode(roItem)));
                }
            }
            // The dictionary served only to drop duplicates; its prepared option strings are
            // joined into the select here.
            htmlStr.Append(string.Join("", olist.Select(kv => kv.Value)));
            htmlStr.Append("</select>");

            var fnStr = string.Format("crm.Enum.openDynamicOptionEditer('管理选择项', {0},{1},'{2}','',{3}_cb,'true')",
                                           (int)coObject, TempletID, fieldName, controlId);
            var fnLinkStr = string.Format("<a class=\"iconfont icon_enum_add\" id=\"{0}_enum_m\" href=\"javascript:void(0)\">管理选择项</a>", controlId);

            StringBuilder buildControlJsStr = new StringBuilder(512);
            buildControlJsStr.AppendFormat("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},visable:{2},listExtArea:'{3}'{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                                                controlId, width, isVisable ? "true" : "false", fnLinkStr, string.IsNullOrEmpty(onChangeFnName) ? "" : "," + "onchange:" + onChangeFnName);
            buildControlJsStr.AppendFormat("var {0}_cb=function(enumRows){{crm.Enum.reload(enumRows,{0})}};\r\n",controlId);
            buildControlJsStr.AppendFormat("$('#{0}_enum_m').click(function(){{ {1} }});\r\n", controlId, fnStr);
            AppendScriptToCache(page, buildControlJsStr.ToString(), false);
            return htmlStr.ToString();
        }
        #endregion

        #region 生成Form内置枚举下拉列表带编辑窗口
        /// <summary>
        /// ListItem is split on ';' and must not be null. The editor is opened for a form and a row
        /// rather than for a template field.
        /// </summary>
        public static string ShowFormDynamicOptionEditer(WebViewPage page, CrmBizObjectType coObject, string controlId, string ListItem, int FormId, int rowId, int tabIndex, bool disabled = false, string onChangeFnName = "", int width = 132, bool isVisable = true, string defaultVal = "")
        {
            StringBuilder htmlStr = new StringBuilder(512);
            htmlStr.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
            string[] ItemsList = ListItem.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Only even-indexed parts become options, each used as both value and text.
            // "Red;1;Blue;2" yields Red and Blue. Because empty parts are removed first,
            // "Red;;Blue;2" yields Red and 2.
            for (int i = 0; i < ItemsList.Length; i += 2)
            {
                htmlStr.AppendFormat("<option value=\"{0}\" {1}>{2}</option>", System.Web.HttpUtility.HtmlEncode(ItemsList[i]), (defaultVal == ItemsList[i]) ? "selected=\"selected\"" : string.Empty, System.Web.HttpUtility.HtmlEncode(ItemsList[i]));
            }
            htmlStr.Append("</select>");

            // Arguments: object type, form id, an empty field name, the row id, the callback,
            // 'false', and the control id as a string.
            var fnStr = string.Format("crm.Enum.openDynamicOptionEditer('管理选择项', {0},{1},'{2}',{3},{4}_cb,'false','{4}')",
                                          (int)coObject, FormId, string.Empty, rowId, controlId);
            var fnLinkStr = string.Format("<a class=\"iconfont icon_enum_add\" id=\"{0}_enum_m\" href=\"javascript:void(0)\">管理选择项</a>", controlId);
          
            StringBuilder buildControlJsStr = new StringBuilder(512);
            buildControlJsStr.AppendFormat("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1},disabled:{2},visable:{3},listExtArea:'{4}'{5}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                                                controlId, width, disabled ? "true" : "false", isVisable ? "true" : "false", fnLinkStr, string.IsNullOrEmpty(onChangeFnName) ? "" : "," + "onchange:" + onChangeFnName);
            buildControlJsStr.AppendFormat("var {0}_cb=function(enumRows){{crm.Enum.reload(enumRows,{0})}};\r\n", controlId);
            buildControlJsStr.AppendFormat("$('#{0}_enum_m').click(function(){{ {1} }});\r\n", controlId, fnStr);
            AppendScriptToCache(page, buildControlJsStr.ToString(), false);
            return htmlStr.ToString();
        }
        #endregion

        #region 年下拉
        /// <summary>
        /// Emits twenty consecutive years around defaultVal, after any annex options.
        /// </summary>
        public static string ShowYearSelectList(WebViewPage page, string controlId, int tabIndex, int? defaultVal, string onChangeFnName = "", List<ListItem> annexList = null, int width = 132, bool disabled=false)
        {
            StringBuilder CtlHtml = new StringBuilder(512);
            CtlHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
            if (annexList != null && annexList.Count > 0)
            {
                foreach (ListItem item in annexList)
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }
            // A null default falls back to the current year on the server clock.
            if (!defaultVal.HasValue)
            {
                defaultVal = DateTime.Now.Year;
            }

            // i runs from -10 to 9, so a default Y gives the years Y-10 through Y+9, and Y itself
            // is the eleventh year option.
            for (int i = -10; i < 10; i++)//默认年前后各取10年
            {
                var val = defaultVal.Value + i;
                // The int? comparison lifts val; since defaultVal always has a value here, exactly
                // one option is selected.
                if (defaultVal == val)
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", val + "年", val);
                }
                else
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\">{0}</option>", val + "年", val);
                }
            }
            CtlHtml.Append("</select>");
            //js代码
            var controlJsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2},disabled:{3}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                                                controlId, width>0?width.ToString():"''" , string.IsNullOrEmpty(onChangeFnName) ? "" : "," + "onchange:" + onChangeFnName, disabled.ToString().ToLower());
            // A width of zero or less is written as an empty string literal instead of a number,
            // so the JavaScript object stays valid.
            AppendScriptToCache(page, controlJsStr, false);
            return CtlHtml.ToString();
        }
        #endregion

        #region 月下拉
        /// <summary>
        /// Same layout as the year list, but the options are the fixed range 1 to 12.
        /// </summary>
        public static string ShowMonthSelectList(WebViewPage page, string controlId, int tabIndex, int? defaultVal, string onChangeFnName = "", List<ListItem> annexList = null, int width = 132, bool disabled=false)
        {
            StringBuilder CtlHtml = new StringBuilder(512);
            CtlHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
            if (annexList != null && annexList.Count > 0)
            {
                foreach (ListItem item in annexList)
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }
            // A null default falls back to the current month. A default outside 1 to 12 selects
            // nothing, and the browser then shows the first option, which is the first annex item
            // if there is one.
            if (!defaultVal.HasValue)
            {
                defaultVal = DateTime.Now.Month;
            }

            for (int i = 1; i <= 12; i++)
            {
                if (defaultVal == i)
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", i + "月", i);
                }
                else
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\">{0}</option>", i + "月", i);
                }
            }

            CtlHtml.Append("</select>");
            //js代码
            var controlJsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2},disabled:{3}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                                                       controlId, width > 0 ? width.ToString() : "''", string.IsNullOrEmpty(onChangeFnName) ? "" : "," + "onchange:" + onChangeFnName, disabled.ToString().ToLower());
            AppendScriptToCache(page, controlJsStr, false);
            return CtlHtml.ToString();
        }
        #endregion
        #region 日期下拉
        /// <summary>
        /// Lists days 1 to a count taken from DateTimeExt.DayCount for the given year and month.
        /// Unlike the year and month lists, it has no disabled flag, and its width is always
        /// written as a number.
        /// </summary>
        public static string ShowDaySelectList(WebViewPage page, string controlId, int tabIndex, int year, int? defaultVal, int? month, string onChangeFnName = "", List<ListItem> annexList = null, int width = 132)
        {
            StringBuilder CtlHtml = new StringBuilder(512);
            CtlHtml.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\">", controlId, tabIndex);
            if (annexList != null && annexList.Count > 0)
            {
                foreach (ListItem item in annexList)
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            // A null default becomes today's day number. If that number is above the day count for
            // the chosen month, no option is selected.
            if (!defaultVal.HasValue)
            {
                defaultVal = DateTime.Now.Day;
            }

            // A null month is treated as 1, so the count is taken for the first month of the given
            // year.
            if (!month.HasValue)
            {
                month = 1;
            }

            int daycount = DateTimeExt.DayCount(year, month.Value);
            for (int i = 1; i <= daycount; i++)
            {
                if (defaultVal == i)
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", i + "号", i);
                }
                else
                {
                    CtlHtml.AppendFormat("<option value=\"{1}\">{0}</option>", i + "号", i);
                }
            }

            CtlHtml.Append("</select>");
            //js代码
            var controlJsStr = string.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',width:{1}{2}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                                                controlId, width, string.IsNullOrEmpty(onChangeFnName) ? "" : "," + "onchange:" + onChangeFnName);
            // The script carries no disabled option, so the widget is created with whatever
            // default it uses for that setting.
            AppendScriptToCache(page, controlJsStr, false);
            return CtlHtml.ToString();
        }
        #endregion
    }
}
