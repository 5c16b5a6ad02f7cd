/*
 * Renders an enum type as an HTML select element and returns its markup, while a script that turns
 * the element into a crm.widgets.DropDownListBox is queued through AppendScriptToCache. Optional
 * annex items come first, followed by one option for each enum member that has a display name and
 * is not in the shield list. The shield list starts with the caller's entries and then grows by
 * rules chosen per enum type. Those rules read the edition flags and module lists from
 * ModuleValidateManager.Instance, and for task templates they also read ActionConfigInfo. Members
 * are filtered by name, and the default is marked selected by comparing its name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO;

using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.Dict;

namespace ZalvoLio.Common.UIControls
{
    public static partial class CrmCommonWidgets
    {
        /// <summary>
        /// The controlId becomes the element id and name, the JavaScript variable name and the
        /// window key, so it must be a valid script identifier. The width sets both the CSS pixel
        /// width and the widget width. The allowMulitSelect, disabled and onChangeFnName parameters
        /// reach only the script. The currentUserTypeId parameter is read only by the branch that
        /// handles the four group, favorite, template and task types.
        /// </summary>
        public static string ShowNamedEnumList(System.Web.Mvc.WebViewPage page, Type enumType, string controlId, int tabIndex, Enum defaultVal,
            string onChangeFnName, List<ZalvoLio.Common.Model.ListItem> annexList, int width = 132, bool allowMulitSelect = false, bool disabled = false, List<Enum> shields = null, string currentUserTypeId="")
        {
            // The 512 is only the starting capacity. The builder grows as options are appended.
            StringBuilder html = new StringBuilder(512);

            //生成下拉菜单选项列表
            html.AppendFormat("<select id=\"{0}\" name=\"{0}\" tabindex=\"{1}\" style=\"width:{2}px\">", controlId, tabIndex, width);

            #region 下拉菜单附加项

            // Annex options are written before any enum option. A null or empty annexList skips
            // them.
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    // Each annex item uses Text as its label and Value as its value. The annexItem
                    // attribute marks it apart from enum options, and it is never marked selected,
                    // even when its value matches defaultVal.
                    html.AppendFormat("<option value=\"{1}\" annexItem=\"true\">{0}</option>", item.Text, item.Value);
                }
            }

            #endregion

            // Enum.GetValues and Enum.GetNames both order members by their underlying value, so
            // index i in vals matches index i in the names read further down. The foreach loops
            // below also walk this array.
            Array vals = Enum.GetValues(enumType);

            // Rules below append to the list the caller passed in, so the added entries are still
            // in that list after the call returns. Duplicate entries do no harm because the filter
            // only checks whether a matching name exists.
            if (shields == null)
            {
                shields = new List<Enum>();
            }

            // The three edition flags are read once here and shared by every branch below.
            var mdlMgr = ModuleValidateManager.Instance;
            var IsEssenceCRM = mdlMgr.IsEssenceCRM;
            var IsECTSaas = mdlMgr.IsECTSaas;
            var IsPopularCRM = mdlMgr.IsPopularCRM;

            // This if and its else-if branches form one chain, so each call applies at most one
            // rule set. An enum type that matches no branch is filtered only by the caller's
            // shields.
            if (enumType == typeof(FormType))
            {
                // For FormType, OtherView is always hidden.
                shields.Add(FormType.OtherView);
            }

            //“动态表单项类型”的屏蔽
            else if (enumType == typeof(FormFieldShowType))
            {
                // This branch uses every module from GetAllModules. The branch at 134 instead uses
                // the modules that the given user type has rights to.
                var mdls = mdlMgr.GetAllModules();

                var isECT = mdls.Contains(SoftWareMoudle.ECT);
                var isSales = mdls.Contains(SoftWareMoudle.Sales);
                var isPSM = mdls.Contains(SoftWareMoudle.PSM);
                var isSupport = mdls.Contains(SoftWareMoudle.Support);
                var isHRM = mdls.Contains(SoftWareMoudle.HRM);
                var isOA = mdls.Contains(SoftWareMoudle.OA);
                var isSwiProcess = mdls.Contains(SoftWareMoudle.SwiProcess);
                var isAdmin = mdls.Contains(SoftWareMoudle.Admin);
                var isProduct = mdls.Contains(SoftWareMoudle.Product);
                var isSFA = mdls.Contains(SoftWareMoudle.SFA);

                // The entries from here through OuterApi are hidden every time, whatever modules
                // or edition flags are set.
                shields.Add(FormFieldShowType.Location);
                shields.Add(FormFieldShowType.Color);
                shields.Add(FormFieldShowType.OnGZLServiceTempleate);
                shields.Add(FormFieldShowType.OffGZLServiceTempleate);
                shields.Add(FormFieldShowType.OnActionConfigHardware);
                shields.Add(FormFieldShowType.OffActionConfigHardware);
                shields.Add(FormFieldShowType.OnDynamicCrmProduct);
                shields.Add(FormFieldShowType.OffDynamicCrmProduct);
                shields.Add(FormFieldShowType.OnProductPic);
                shields.Add(FormFieldShowType.OffProductPic);
                shields.Add(FormFieldShowType.OnEncrypt);
                shields.Add(FormFieldShowType.OffEncrypt);

                shields.Add(FormFieldShowType.OnOtherView);  //连体视图
                shields.Add(FormFieldShowType.OffOtherView);
                shields.Add(FormFieldShowType.Interunit);
                shields.Add(FormFieldShowType.OuterApi);

                // Each of these field types stays visible only while its paired module is present.
                // For example, without OA both Document and Task are hidden.
                if (!isProduct)
                {
                    shields.Add(FormFieldShowType.Product);
                }
                if (!isOA)
                {
                    shields.Add(FormFieldShowType.Document);
                    shields.Add(FormFieldShowType.Task);
                }
                if (!isECT)
                {
                    shields.Add(FormFieldShowType.Customer);
                }
                if (!isSales)
                {
                    shields.Add(FormFieldShowType.Opportunity);
                }
                if (!isAdmin)
                {
                    shields.Add(FormFieldShowType.Project);
                }

                //爱客，以下屏蔽
                if (IsECTSaas || !isHRM)
                    shields.Add(FormFieldShowType.SalesDay);
                // In the six checks from SalesDay down to SalesOpportunity, IsECTSaas hides the
                // field even when its module is present. For example, with IsECTSaas false and PSM
                // present, Contact stays visible.
                if (IsECTSaas || !isProduct)
                    shields.Add(FormFieldShowType.Invoice);
                if (IsECTSaas || !isPSM)
                    shields.Add(FormFieldShowType.Contact);
                if (IsECTSaas || !isSupport)
                    shields.Add(FormFieldShowType.SupportCase);
                if (IsECTSaas || !isSwiProcess)
                    shields.Add(FormFieldShowType.Activity);
                if (IsECTSaas || !isSFA)
                    shields.Add(FormFieldShowType.SalesOpportunity);
            }

            //***同类型的屏蔽***
            else if (enumType == typeof(CommonPersonalGroupType) ||
                enumType == typeof(FavoriteType) ||
                enumType == typeof(ContentTemplateType) ||
                enumType == typeof(TaskTempletType))
            {
                // For the four types handled here, visibility depends on the module list that
                // ModulesOfHasRight returns for currentUserTypeId.
                var mdls = mdlMgr.ModulesOfHasRight(currentUserTypeId);

                if (enumType == typeof(TaskTempletType))
                {
                    // The action configuration is loaded only when the type is TaskTempletType. It
                    // supplies one enable flag for each of the four task kinds.
                    var acConfig = SystemConfigManager.Create<ActionConfigInfo>(true);
                    // Each member is cast to TaskTempletType. Members without a case in the switch
                    // are left visible.
                    foreach (TaskTempletType val in vals)
                    {
                        switch (val)
                        {
                            case TaskTempletType.EventTask:
                                // Each task kind is hidden when IsEssenceCRM is set or when its
                                // own enable flag is false. For example, with IsEssenceCRM false
                                // and MonthTaskEnable false, only MonthTask is hidden, provided
                                // the other three flags are enabled.
                                if (IsEssenceCRM || acConfig.EventTaskEnable == false)
                                    shields.Add(val);
                                break;
                            case TaskTempletType.MonthTask:
                                if (IsEssenceCRM || acConfig.MonthTaskEnable == false)
                                    shields.Add(val);
                                break;
                            case TaskTempletType.QuarterTask:
                                if (IsEssenceCRM || acConfig.QuarterTaskEnable == false)
                                    shields.Add(val);
                                break;
                            case TaskTempletType.YearTask:
                                if (IsEssenceCRM || acConfig.YearTaskEnable == false)
                                    shields.Add(val);
                                break;
                        }
                    }
                }

                // Each member of CommonPersonalGroupType is matched to a module and a set of
                // edition flags. A member without a case stays visible unless the caller shielded
                // it.
                if (enumType == typeof(CommonPersonalGroupType))
                {
                    foreach (CommonPersonalGroupType val in vals)
                    {
                        switch (val)
                        {
                            //客户类
                            case CommonPersonalGroupType.CustomerAdvance:
                            case CommonPersonalGroupType.CustomerAdvanceQuery:
                                if (!mdls.Contains(SoftWareMoudle.ECT))
                                    shields.Add(val);
                                break;
                            // 联系人
                            case CommonPersonalGroupType.ContactAdvance:
                            case CommonPersonalGroupType.ContactAdvanceQuery:
                            case CommonPersonalGroupType.InterUnitContactAdvance:
                                // The three contact groups need the PSM module and also need both
                                // IsECTSaas and IsEssenceCRM to be false.
                                if (IsECTSaas || IsEssenceCRM || !mdls.Contains(SoftWareMoudle.PSM))
                                    shields.Add(val);
                                break;
                            //机会类
                            case CommonPersonalGroupType.OpportunityAdvance:
                            case CommonPersonalGroupType.OpportunityAdvanceQuery:
                                if (!mdls.Contains(SoftWareMoudle.Sales))
                                    shields.Add(val);
                                break;
                            case CommonPersonalGroupType.OpptyStageAdvance:
                            case CommonPersonalGroupType.OpptyStageAdvanceQuery:
                                // Opportunity stage groups are also hidden under IsECTSaas or
                                // IsPopularCRM. The plain opportunity groups above depend only on
                                // the Sales module.
                                if (IsECTSaas || IsPopularCRM || !mdls.Contains(SoftWareMoudle.Sales))
                                    shields.Add(val);
                                break;
                            //案例类
                            case CommonPersonalGroupType.CaseAdvance:
                            case CommonPersonalGroupType.CaseAdvanceQuery:
                                if (IsECTSaas || IsEssenceCRM || !mdls.Contains(SoftWareMoudle.Support))
                                    shields.Add(val);
                                break;
                            //产品&合同类
                            case CommonPersonalGroupType.InvoiceAdvanceQuery:
                                // InvoiceAdvanceQuery stays visible under IsECTSaas when Product
                                // is present. ProductAdvance and ContractAdvance are hidden under
                                // that flag.
                                if (IsPopularCRM || !mdls.Contains(SoftWareMoudle.Product))
                                    shields.Add(val);
                                break;
                            case CommonPersonalGroupType.ProductAdvance:
                            case CommonPersonalGroupType.ProductAdvanceQuery:
                                if (IsECTSaas || IsPopularCRM || !mdls.Contains(SoftWareMoudle.Product))
                                    shields.Add(val);
                                break;
                            //费用类
                            case CommonPersonalGroupType.OutlayAdvance:
                                // The outlay group depends on the Product module and on the
                                // IsECTSaas flag.
                                if (IsECTSaas || !mdls.Contains(SoftWareMoudle.Product))
                                    shields.Add(val);
                                break;
                            case CommonPersonalGroupType.ContractAdvance:
                            case CommonPersonalGroupType.ContractAdvanceQuery:
                                if (IsECTSaas || IsPopularCRM || !mdls.Contains(SoftWareMoudle.Product))
                                    shields.Add(val);
                                break;
                            //管理员提醒
                            case CommonPersonalGroupType.ManageRemindAdvance:
                                if (!mdls.Contains(SoftWareMoudle.Admin))
                                    shields.Add(val);
                                break;
                            //驳回类
                            case CommonPersonalGroupType.RejectionAdvance:
                                if (IsECTSaas || IsEssenceCRM || !mdls.Contains(SoftWareMoudle.SwiProcess))
                                    shields.Add(val);
                                break;
                            //客户日志类
                            case CommonPersonalGroupType.DaySummaryAdvance:
                                if (!mdls.Contains(SoftWareMoudle.HRM))
                                    shields.Add(val);
                                break;
                            //事项类
                            case CommonPersonalGroupType.UserActActionAdvance:
                            case CommonPersonalGroupType.UserActActionAdvanceQuery:
                            case CommonPersonalGroupType.FavoriteAdvance:
                            case CommonPersonalGroupType.FavoriteAdvanceQuery:
                            case CommonPersonalGroupType.MyTodayActivitieAdvance:
                            case CommonPersonalGroupType.MyTodayActivitieAdvanceQuery:
                            case CommonPersonalGroupType.ConferenceAdvance:
                            case CommonPersonalGroupType.ConferenceAdvanceQuery:
                                // These eight activity-related groups need the Activity module and
                                // need both IsECTSaas and IsEssenceCRM to be false.
                                if (IsECTSaas || IsEssenceCRM || !mdls.Contains(SoftWareMoudle.Activity))
                                    shields.Add(val);
                                break;
                            //管理员提醒，外部API，集团公司，任务
                            case CommonPersonalGroupType.ManageRemindAdvanceQuery:
                            case CommonPersonalGroupType.OutAPIAdvance:
                            case CommonPersonalGroupType.OutAPIAdvanceQuery:
                            case CommonPersonalGroupType.InterUnitAdvance:
                            case CommonPersonalGroupType.InterUnitAdvanceQuery:
                            case CommonPersonalGroupType.MyTaskAdvanceQuery:
                            case CommonPersonalGroupType.TaskFlowAdvance:
                            case CommonPersonalGroupType.TaskFlowAdvanceQuery:
                            case CommonPersonalGroupType.TaskTempletAdvance:
                            case CommonPersonalGroupType.TaskTempletAdvanceQuery:
                                // The groups listed in this case are hidden every time, with no
                                // module or flag check.
                                shields.Add(val);
                                break;
                        }
                    }
                    // These two groups are added after the loop, so they are always hidden for
                    // this type.
                    shields.Add(CommonPersonalGroupType.ActionLogAdvance);
                    shields.Add(CommonPersonalGroupType.RecentlyViewAdvance);
                }

                // For FavoriteType, Document and KnowledgeCenter depend on the OA module, and
                // OutAPI depends on the OuterApi module. Other members are not filtered here.
                if (enumType == typeof(FavoriteType))
                {
                    foreach (FavoriteType val in vals)
                    {
                        switch (val)
                        {
                            case FavoriteType.Document:
                            case FavoriteType.KnowledgeCenter:
                                if (!mdls.Contains(SoftWareMoudle.OA))
                                    shields.Add(val);
                                break;
                            case FavoriteType.OutAPI:
                                if (!mdls.Contains(SoftWareMoudle.OuterApi))
                                    shields.Add(val);
                                break;
                        }
                    }
                }

                // For ContentTemplateType, each member depends on the module named in its case as
                // written. Document depends on OuterApi, SupportCase depends on HRM, and
                // MessageBoard is also hidden under IsEssenceCRM.
                if (enumType == typeof(ContentTemplateType))
                {
                    foreach (ContentTemplateType val in vals)
                    {
                        switch (val)
                        {
                            case ContentTemplateType.Customer:
                                if (!mdls.Contains(SoftWareMoudle.ECT))
                                    shields.Add(val);
                                break;
                            case ContentTemplateType.Contact:
                                if (!mdls.Contains(SoftWareMoudle.PSM))
                                    shields.Add(val);
                                break;
                            case ContentTemplateType.Document:
                                if (!mdls.Contains(SoftWareMoudle.OuterApi))
                                    shields.Add(val);
                                break;
                            case ContentTemplateType.MessageBoard:
                                if (IsEssenceCRM || !mdls.Contains(SoftWareMoudle.Admin))
                                    shields.Add(val);
                                break;
                            case ContentTemplateType.SupportCase:
                                if (!mdls.Contains(SoftWareMoudle.HRM))
                                    shields.Add(val);
                                break;
                        }
                    }
                }
            }

            //“业务活动日志操作类型”的屏蔽
            else if (enumType == typeof(LogAction))
            {
                //电商屏蔽不适用项
                if (IsPopularCRM)
                {
                    // IsPopularCRM is checked first. When both it and IsEssenceCRM are true, only
                    // this shorter set is hidden, and when neither is true no log action is
                    // hidden.
                    shields.Add(LogAction.CreateOpportunityStage);
                    shields.Add(LogAction.EditOpportunityStage);
                    shields.Add(LogAction.WinOpportunityStage);
                    shields.Add(LogAction.LoseOpportunityStage);

                    shields.Add(LogAction.CreateProduct);
                    shields.Add(LogAction.DeleteProduct);
                    shields.Add(LogAction.UpdateProduct);
                    shields.Add(LogAction.CreateContract);
                    shields.Add(LogAction.EditContract);
                    shields.Add(LogAction.DeleteContract);
                    shields.Add(LogAction.Location);
                }
                else if (IsEssenceCRM)
                {
                    //精华版屏蔽不适用项
                    shields.Add(LogAction.CreateInterUnitCustomerLead);
                    // The IsEssenceCRM set covers inter-unit records, support settings, customer
                    // plans and day summaries, lots and invoices, favorites and documents, system
                    // tools, the four kinds of task and templates, and conferences.
                    shields.Add(LogAction.EditInterUnitCustomerLead);
                    shields.Add(LogAction.UpgradeInterUnitCustomerLead);
                    shields.Add(LogAction.CreateInterUnitCustomer);
                    shields.Add(LogAction.EditInterUnitCustomer);
                    shields.Add(LogAction.DeleteInterUnitCustomer);
                    shields.Add(LogAction.CreateInterUnitContact);
                    shields.Add(LogAction.EditInterUnitContact);
                    shields.Add(LogAction.DeleteInterUnitContact);

                    shields.Add(LogAction.OpenTheFrontSupportCase);
                    shields.Add(LogAction.ShutTheFrontSupportCase);
                    shields.Add(LogAction.CreateSupportEngineerTitle);
                    shields.Add(LogAction.EditSupportEngineerTitle);
                    shields.Add(LogAction.DeleteSupportEngineerTitle);
                    shields.Add(LogAction.EditOutSourceNo);

                    shields.Add(LogAction.CreateCustomerPlan);
                    shields.Add(LogAction.EditCustomerPlan);
                    shields.Add(LogAction.AuditCustomerPlan);
                    shields.Add(LogAction.CancelCustomerPlan);
                    shields.Add(LogAction.FinishCustomerPlan);
                    shields.Add(LogAction.DeleteCustomerPlan);
                    shields.Add(LogAction.CreateDaySummary);
                    shields.Add(LogAction.EditDaySummary);
                    shields.Add(LogAction.DelDaySummary);
                    shields.Add(LogAction.AssessmentTypeCodeDay);

                    shields.Add(LogAction.CreateProductLot);
                    shields.Add(LogAction.EditProductLot);
                    shields.Add(LogAction.DeleteProductLot);
                    shields.Add(LogAction.CreateInvoice);
                    shields.Add(LogAction.EditInvoice);
                    shields.Add(LogAction.DeleteInvoice);
                    shields.Add(LogAction.RejectInvoice);
                    shields.Add(LogAction.ReceiveInvoice);

                    shields.Add(LogAction.CreateFavorite);
                    shields.Add(LogAction.EditFavorite);
                    shields.Add(LogAction.DelFavorite);
                    shields.Add(LogAction.FavoriteDocumentDownload);
                    shields.Add(LogAction.FavoriteDocumentView);
                    shields.Add(LogAction.DocumentActOptionConnDoc);
                    shields.Add(LogAction.DocumentActOptionConnWorkFlow);
                    shields.Add(LogAction.DocumentActOptionConnActivity);
                    shields.Add(LogAction.DocumentActOptionConnOpportunity);
                    shields.Add(LogAction.DocumentActOptionConnCustomer);
                    shields.Add(LogAction.DocumentActOptionConnSupportCases);
                    shields.Add(LogAction.OuterDocumentDownload);
                    shields.Add(LogAction.OuterDocumentView);
                    shields.Add(LogAction.CreateQueryPlan);
                    shields.Add(LogAction.EditQueryPlan);
                    shields.Add(LogAction.PublishQueryPlan);
                    shields.Add(LogAction.CreateConfidentialityLevel);
                    shields.Add(LogAction.EditConfidentialityLevel);
                    shields.Add(LogAction.DelConfidentialityLevel);
                    shields.Add(LogAction.CreatePickList);
                    shields.Add(LogAction.EditPickList);
                    shields.Add(LogAction.DelPickList);
                    shields.Add(LogAction.CreateUserActAction);
                    shields.Add(LogAction.EditUserActAction);
                    shields.Add(LogAction.DelUserActAction);
                    shields.Add(LogAction.ToolCreateRemindAction);
                    shields.Add(LogAction.ToolEditRemindAction);
                    shields.Add(LogAction.ToolDelRemindAction);
                    shields.Add(LogAction.CreateRebutActionType);
                    shields.Add(LogAction.EditRebutActionType);
                    shields.Add(LogAction.DelRebutActionType);
                    shields.Add(LogAction.EditRebutActionConfig);
                    shields.Add(LogAction.CreateRejectReason);
                    shields.Add(LogAction.EditRejectReason);
                    shields.Add(LogAction.DelRejectReason);
                    shields.Add(LogAction.CreateContentTemplate);
                    shields.Add(LogAction.EditContentTemplate);
                    shields.Add(LogAction.DelContentTemplate);
                    shields.Add(LogAction.CreateSysSmsTemplate);
                    shields.Add(LogAction.EditSysSmsTemplate);
                    shields.Add(LogAction.DelSysSmsTemplate);

                    shields.Add(LogAction.CreateEventTask);
                    shields.Add(LogAction.EditEventTask);
                    shields.Add(LogAction.CreateEventTaskTempl);
                    shields.Add(LogAction.EditEventTaskTempl);

                    shields.Add(LogAction.CreateMonthTask);
                    shields.Add(LogAction.EditMonthTask);
                    shields.Add(LogAction.CreateMonthTaskTempl);
                    shields.Add(LogAction.EditMonthTaskTempl);

                    shields.Add(LogAction.CreateQuarterTask);
                    shields.Add(LogAction.EditQuarterTask);
                    shields.Add(LogAction.CreateQuarterTaskTempl);
                    shields.Add(LogAction.EditQuarterTaskTempl);

                    shields.Add(LogAction.CreateYearTask);
                    shields.Add(LogAction.EditYearTask);
                    shields.Add(LogAction.CreateYearTaskTempl);
                    shields.Add(LogAction.EditYearTaskTempl);

                    shields.Add(LogAction.ConvertConference);
                    shields.Add(LogAction.NotifyConference);
                }
            }

            #region ECTSaas不屏蔽，通用

            // When the named-enum dictionary is null or empty, no enum options are written at all.
            // The select then holds only the annex options.
            var hashNames = EnumNameConvert.GetNamedEnumNameDict(enumType);

            if (hashNames != null && hashNames.Count > 0)
            {
                string[] enumNames = Enum.GetNames(enumType);
                // The values are read by index in step with enumNames, so option i pairs a
                // member's name with its own numeric value.
                int[] enumValues = vals as int[];
                string selectedVal = String.Empty, enumName = String.Empty;

                // With no default, selectedVal stays empty and no enum option is marked selected.
                // Otherwise the default's name string is compared with each member name.
                if (defaultVal != null)
                {
                    selectedVal = defaultVal.ToString();
                }

                // A name is written only when no shield entry's ToString equals it. A shielded
                // member is therefore skipped whichever rule added it, including an entry from the
                // caller.
                for (int i = 0; i < enumNames.Length; i++)
                {
                    //**需要屏蔽的**
                    if (shields == null || shields.Count <= 0 || shields.FindAll(item => item.ToString() == enumNames[i]).Count <= 0)
                    {
                        // The member is parsed back from its name, and its label is looked up from
                        // hashNames through GetNamedEnumItemDisplayName.
                        enumName = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, enumNames[i]), hashNames);
                        // For example, if defaultVal is FormType.OtherView, its name matches
                        // nothing here because the FormType branch shielded it, so no option comes
                        // out selected.
                        if (selectedVal == enumNames[i])
                        {
                            html.AppendFormat("<option value=\"{1}\" selected=\"selected\">{0}</option>", enumName, enumValues[i]);
                        }
                        else
                        {
                            html.AppendFormat("<option value=\"{1}\">{0}</option>", enumName, enumValues[i]);
                        }
                    }
                }
            }

            #endregion

            // The select is closed after the annex and enum options, whether or not any option was
            // written.
            html.Append("</select>");

            //生成附加脚本
            string js = String.Format("var {0}=new crm.widgets.DropDownListBox({{id:'{0}',isMultiSelect:{1},width:{2}{3},disabled:{4}}});window['{0}']={0};globalLeakManager.add('{0}');\r\n",
                controlId, (allowMulitSelect ? "true" : "false"), width, (String.IsNullOrEmpty(onChangeFnName) ? "" : ",onchange:" + onChangeFnName), disabled.ToString().ToLower());

            // The script declares a global variable named after controlId, stores it on window,
            // and registers it with globalLeakManager. In the format string, doubled braces give
            // literal braces, and onChangeFnName is inserted unquoted, so it must name a function.
            // For example, the id ddl with width 132 and no handler gives
            // {id:'ddl',isMultiSelect:false,width:132,disabled:false}.
            AppendScriptToCache(page, js, false);

            // Only the select markup is returned. The widget script reaches the page only through
            // the cache call above.
            return html.ToString();
        }
    }
}
