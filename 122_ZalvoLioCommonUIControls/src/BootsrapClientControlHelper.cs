/*
 * Builds HTML fragments and matching jQuery snippets for a mobile CRM front end. It covers comment
 * panels, paged related-object lists, multi-value pickers, read-only detail rows, editable form
 * fields, enum dropdowns and date pickers. Each renderer composes its markup in a StringBuilder
 * and returns it as a string. Client behaviour is not inlined into that string. It is queued on
 * the WebViewPage through CrmCommonWidgetsScriptCache.AppendScript, and those snippets look up the
 * ids generated in the HTML, so a caller must emit both parts on the same page. Editable fields
 * flow from RenderFiledHtml into CreatControl and then into small attribute helpers. Detail rows
 * flow from RenderDetailHtml into CreateDetailHtml. When a secrecy flag is set, the content is
 * replaced by asterisks.
 */
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using ZalvoLio.Common.Util;
namespace ZalvoLio.Common.UIControls
{
    /// <summary>
    /// 移动端CRM通用控件帮助类
    /// </summary>
    public static class BootsrapClientControlHelper
    {
        #region 公用
        /// <summary>
        /// 微信端树形选择的过滤条件格式
        /// </summary>
        public static string WeiXinTreeFilter = "{{type:{0},coTempletId:{1},DisabledTemplateifferentNode:'',isMultiSelect:false,defaultSelectItems:'',disabledNodes:'',isManagePage:false}}";

        /// <summary>
        /// 微信端默认标题样式
        /// </summary>
        public static string WeiXinDefaultLabelclassName = "detail-one-input-group-addon";

        /// <summary>
        /// 微信端默认控件样式
        /// </summary>
        public static string WeiXinDefaultFieldClassName = "detail-two-form-control";

        /// <summary>
        /// 微信端默认无照片图片
        /// </summary>
        public static string WeiXinDefaultNoPhoto = ResourceRef.ImageUrl("imgs/nophoto_weixin_single.png", false);

       
        /// <summary>
        /// 渲染批注，返回HTML
        /// </summary>
        public static string RenderCommentHtml(WebViewPage page, CrmBizObjectType objectType, string typeId, Int32? wfnodeid, bool showAddBtn)
        {
            // Sizes the builder for typical fragment length; the builder grows on its own if the
            // markup is longer.
            StringBuilder sbHtml = new StringBuilder(512);
            // Normalises a missing node id to 0 so the generated ids and script arguments always
            // carry a number. With Customer, typeId "abc" and wfnodeid null, the content id
            // becomes "Customer_abc_content_0"; enum values format by name through string.Format.
            wfnodeid = wfnodeid.HasValue ? wfnodeid.Value : 0;

            // The content and add ids combine object type, record id and node, so several comment
            // panels for different records or nodes can sit on one page without id clashes.
            string contentElementId = string.Format("{0}_{1}_content_{2}", objectType, typeId, wfnodeid);
            string addElementId = string.Format("{0}_{1}_add_{2}", objectType, typeId, wfnodeid);

            sbHtml.Append("<div class=\"publicwithline\"></div><div class=\"comment-container\">");
            // When showAddBtn is false, the add button is still rendered, hidden with an inline
            // style, so the click handler bound in the script below always finds its element.
            sbHtml.Append(string.Format("<div class=\"comment-header\"><div class=\"title\"><span class=\"column-title-line\">批注</span></div><div id=\"{0}\" class=\"add iconfont icon-add\" {1}></div><div style=\" clear:both;\"></div></div>", addElementId, showAddBtn ? "" : "style=\"display:none;\""));
            // Starts empty; the script's getCommentList call fills it on the client.
            sbHtml.Append(string.Format("<div id=\"{0}\" class=\"comment-content\"></div>", contentElementId));
            sbHtml.Append("</div>");

            // The script loads the comment list, binds the add button, and delegates clicks on
            // reply items inside the content container. The delegate filters on custom_replyparent
            // equal to "type_id_node". If the clicked item's creator attribute equals
            // globalConfig.currentUserID, a delete dialog opens, and confirming splits the element
            // id on '_' and passes parts 1 and 2 to removeComment. Otherwise it opens a reply
            // through addComment. Doubled braces are literal braces for string.Format, and ""
            // inside the verbatim string is one quote character.
            string strScript = string.Format(@"
                $.bootstrap.getCommentList('{0}','{1}','{2}');

                $('#{4}').click(function(){{
                    $.bootstrap.addComment('{0}','{1}','{2}');
                }});

                $('#{3}').delegate('div[custom_replyparent=""{0}_{1}_{2}""]', 'click', function (e) {{
                    e.stopPropagation();
                    var replyparentcreatortypeid = $(this).attr('custom_replyparentcreatortypeid');
                    var thisid = $(this).attr('id');

                    if (replyparentcreatortypeid == globalConfig.currentUserID) {{ 
                        $.bootstrap.dialog.open({{
                        title: '提示',
                        html: '您是否要删除这条批注？',
                        buttons: [
                            {{
                                text: '确定',
                                event: function () {{
                                    var parm = thisid.split('_');
                                    $.bootstrap.removeComment(parm[1],parm[2]);
                                }}
                            }},
                            {{
                                text: '关闭',
                                event: function () {{
                                    $.bootstrap.dialog.close();
                                }}
                            }}
                        ]
                        }});
                    }}
                    else{{
                        $.bootstrap.addComment('{0}','{1}','{2}',undefined, undefined,undefined, replyparentcreatortypeid);
                    }}
                }});
    
            ", objectType, typeId, wfnodeid, contentElementId, addElementId);
            
            // Queues the script instead of returning it, so only the markup goes back to the
            // caller.
            CrmCommonWidgetsScriptCache.AppendScript(page, strScript, false);
            return sbHtml.ToString();
        }

        /// <summary>
        /// 批注分页加载
        /// </summary>
        public static bool ShowMorePage(int pageIndex, int pageSize, int total)
        {
            // Integer ceiling division. With total 23 and pageSize 10, 23 % 10 is 3, so totalPages
            // is 2 + 1 = 3. A pageSize of 0 throws DivideByZeroException. A total of 0 gives 0
            // pages and so false.
            int totalPages = total % pageSize == 0 ? total / pageSize : total / pageSize + 1;
            // True when pages remain beyond pageIndex. With 3 pages, pageIndex 2 gives true and
            // pageIndex 3 gives false, which reads pageIndex as the 1-based page already shown.
            if (totalPages>pageIndex)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 渲染相关界面,返回HTML
        /// </summary>
        public static string RenderCoDetailHtml(WebViewPage page, CrmBizObjectType objectTypeA, string objectTypeATypeID, CrmBizObjectType objectTypeB, string title, CoButton button = CoButton.AddCo, string objectTypeAName = "", AppType appname = AppType.CRM)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            // Every id here is keyed on the related type B and the id of record A. Each
            // related-object block on a detail page therefore gets its own set of ids.
            string contentElementId = string.Format("{0}_{1}_content", objectTypeB, objectTypeATypeID);
            string moreElementId = string.Format("{0}_{1}_more", objectTypeB, objectTypeATypeID);
            string addCoElementId = string.Format("{0}_{1}_addCo", objectTypeB, objectTypeATypeID);
            string addDataElementId = string.Format("{0}_{1}_addData", objectTypeB, objectTypeATypeID);
            string addFieldName = string.Format("{0}_{1}_field", objectTypeB, objectTypeATypeID);

            // Nothing in this method renders elements with these two ids. The script only checks
            // whether they exist after the first page of data is inserted, and uses that to show
            // or hide the two add buttons.
            string addCoRightElementId = string.Format("{0}_{1}_addCoRight", objectTypeB, objectTypeATypeID);
            string addDataRightElementId = string.Format("{0}_{1}_addDataRight", objectTypeB, objectTypeATypeID);




            sbHtml.Append("<div class=\"publicwithline\"></div><div class=\"co-detail-container\">");
            sbHtml.Append(string.Format("<div class=\"co-detail-header\"><div class=\"title\"><span class=\"column-title-line\">{0}</span></div>", title));
            // CoButton is tested bit by bit, so a combined value such as AddCo | AddData renders
            // both buttons. None renders neither.
            if (button != CoButton.None)
            {
                if ((button & CoButton.AddCo) == CoButton.AddCo)
                {
                    // Both add buttons start hidden. Only the script's marker checks reveal them,
                    // so a button never shows before the data response arrives.
                    sbHtml.Append(string.Format("<div objecttypeb=\"{1}\" id=\"{0}\" style=\"display:none; font-size:18px;\" class=\"add iconfont icon-lianjie \"></div>",  addCoElementId, objectTypeB));
                }
                if ((button & CoButton.AddData) == CoButton.AddData)
                {
                    sbHtml.Append(string.Format("<div objecttypeb=\"{1}\" id=\"{0}\" style=\"display:none;\" class=\"add iconfont icon-add \"></div>", addDataElementId, objectTypeB));
                }
            }
            // The ERP group block gets an extra navigation icon whose inline onclick calls the
            // page-level GoErpAccountList function. This icon is always visible.
            if(objectTypeB == CrmBizObjectType.ERPGroup)
            {
                sbHtml.Append(string.Format("<div style=\"font-size:18px;\"  class=\"add iconfont icon-daohang\" onclick=\"GoErpAccountList();\"></div>", addDataElementId, objectTypeB));
            }
            sbHtml.Append("<div style=\" clear:both;\"></div></div>");
            // A loading placeholder carrying page-index 1 sits inside the content div. The first
            // getCoObjectData call replaces it with the returned fragment, and that fragment can
            // carry a new placeholder for the next page.
            sbHtml.Append(string.Format("<div id=\"{0}\" class=\"co-detail-content\"><div class=\"co-detail-more data-loading\" id=\"{1}\" page-index=\"1\"></div></div>", contentElementId, moreElementId));
            sbHtml.Append("</div>");

            // Slots: {0}/{1} are type A and its id, {2} is type B, {3} content, {4} more
            // placeholder, {5} add-link button, {6} field name, {7} title, {8}/{12} the marker
            // ids, {9} add-data button, {10} type A's name, {11} the app type. The add-data click
            // appends scrolltop to the current URL with ? or & and passes it as the return href.
            // The "more" click is delegated from the content div because the placeholder element
            // is replaced on every load, which would drop a handler bound to it directly. Later
            // pages re-check only the add-link marker.
            string strScript = string.Format(@"
                $.bootstrap.getCoObjectData('{0}','{1}','{2}',1,function(res){{
                    $('#{4}').replaceWith(res);
                    if($('#{8}').length>0){{
                        $('#{5}').show();

                    }}
                    else{{
                        $('#{5}').hide();

                    }}

                    if($('#{12}').length>0){{

                        $('#{9}').show();
                    }}
                    else{{

                        $('#{9}').hide();
                    }}

                }});
                $('#{5}').click(function(){{
                    $.bootstrap.openSelectObjectDialog('{2}','{6}','{7}',$.bootstrap.addCoObjectCallback,true,undefined,false,undefined,'{0}','{1}');
                }});

                $('#{9}').click(function(){{
                    
                    var href=window.location.href;
                    if(href.indexOf('?')==-1){{
                        href=href+'?scrolltop='+$(window).scrollTop();
                    }}
                    else{{
                        href=href+'&scrolltop='+$(window).scrollTop();
                    }}

                    $.bootstrap.addObjectData('{0}','{1}','{10}','{2}',href,'{11}');
                }});
                

                $('#{3}').delegate('#{4}','click',function(){{
                    $(this).empty().addClass('data-loading');
                    var pageIndex=parseInt($(this).attr('page-index'));
                    
                    $.bootstrap.getCoObjectData('{0}','{1}','{2}',pageIndex,function(res){{
                        $('#{4}').replaceWith(res);
                        if($('#{8}').length>0){{
                            $('#{5}').show();
                        }}
                        else{{
                            $('#{5}').hide();
                        }}
                    }});
                }});
            ", objectTypeA, objectTypeATypeID, objectTypeB, contentElementId, moreElementId, addCoElementId, addFieldName, title, addCoRightElementId, addDataElementId, objectTypeAName, appname, addDataRightElementId);
            // The returned HTML is only an empty shell until this queued script runs and loads
            // page 1.
            CrmCommonWidgetsScriptCache.AppendScript(page, strScript, false);
            return sbHtml.ToString();
        }
        #endregion

        #region 员工
        /// <summary>
        /// 渲染员工,返回HTML
        /// </summary>
        /// <param name="page"></param>
        /// <param name="filter"></param>
        /// <param name="fieldName"></param>
        /// <param name="title"></param>
        /// <param name="defaultDataList"></param>
        /// <param name="showTitle"></param>
        /// <param name="selectPluginBiz"></param>
        /// <param name="disabled"></param>
        /// <returns></returns>
        public static string RenderEmployeeHtml(WebViewPage page, EmployeeSearchFilter2 filter, string fieldName, string title, List<ControlDataInfo> defaultDataList = null, bool showTitle = true,CrmBizObjectType? selectPluginBiz = null,bool disabled=false)
        {

            StringBuilder sbHtml = new StringBuilder(512);
            string containerElementId = string.Format("{0}_co_content", fieldName);
            // Builds a JavaScript object literal for the picker dialog. Booleans are lowered
            // because bool.ToString() gives "True" and "False", which are not JavaScript literals.
            // String members are wrapped in single quotes exactly as given.
            string filterStr = string.Format("{{Includeself:{0},IncludeAdmin:{1},OnlyOperator:{2},OnlyActive:{3},OnlyHasCheckRight:{4},CheckRightTypeStr:'{5}',ExcludeIds:'{6}',CurrentUserID:'{7}',MyTaskExaminee:{8},SortField:'{9}'}}",
                filter.Includeself.ToString().ToLower(),
                filter.IncludeAdmin.ToString().ToLower(),
                filter.OnlyOperator.ToString().ToLower(),
                filter.OnlyActive.ToString().ToLower(),
                filter.OnlyHasCheckRight.ToString().ToLower(),
                filter.CheckRightTypeStr,
                filter.ExcludeIds,
                filter.CurrentUserID,
                filter.MyTaskExaminee.ToString().ToLower(),
                filter.SortField);

            sbHtml.Append("<div class=\"co-operate-container\">");
            if (showTitle)
            {
                sbHtml.Append(string.Format("<div class=\"co-operate-header\">{0}</div>", title));
            }
            sbHtml.Append(string.Format("<div class=\"co-operate-content\" id=\"{0}\">", containerElementId));
            // Renders one chip per preselected item. The chip's delete control carries the item
            // Value in custom_delete_typeid, and the script uses that to remove the value from the
            // hidden list.
            if (defaultDataList != null && defaultDataList.Count > 0)
            {
                foreach (ControlDataInfo item in defaultDataList)
                {
                    // When disabled, the delete control gets the class co-delete-button-disabled
                    // and no minus icon. The script's '.co-delete-button' delegate then never
                    // matches, so a disabled chip cannot be removed.
                    sbHtml.Append(string.Format("<div class=\"co-data-container\"><div class=\""+(disabled ? "co-delete-button-disabled" : "co-delete-button")+"\" custom_delete_typeid=\"{0}\">"+(disabled ? "" : "<span class=\"iconfont icon-minus\"></span>")+"</div><div class=\"co-data-item\">{1}</div><div style=\"clear:both;\"></div></div>", HttpUtility.HtmlEncode(item.Value), HttpUtility.HtmlEncode(item.Text)));

                }
            }
            sbHtml.Append("</div>");
            // The footer's for attribute names the chip container. The script binds its click
            // through [for="..."] to open the employee picker, and without this footer there is
            // nothing to click.
            if (!disabled)
            {
                sbHtml.Append(string.Format("<div for=\"{0}\" class=\"co-operate-footer\">", containerElementId));
                sbHtml.Append("<div class=\"co-add-icon\"><span class=\"iconfont icon-add\"></span></div>");
                sbHtml.Append(string.Format("<div class=\"co-add-button\">新增{0}</div>", title));
                sbHtml.Append("<div style=\"clear:both;\"></div>");
                sbHtml.Append("</div>");
            }
            // The hidden input is the posted value: all item Values joined by commas and
            // HTML-encoded. Items "3" and "8" give value="3,8". A null list gives an empty value,
            // and an empty list joins to an empty string as well.
            sbHtml.Append(string.Format("<input type=\"hidden\" value=\"{1}\" id=\"{0}\" name=\"{0}\" />", fieldName, defaultDataList == null ? string.Empty : HttpUtility.HtmlEncode(string.Join(",",defaultDataList.Select(a=>a.Value).ToList()   ))));
            sbHtml.Append("</div>");

            // Deleting a chip splits the hidden value on commas, removes the chip's id found with
            // $.inArray, writes the list back, and removes the chip element. The footer click
            // opens the Employee picker with the title, the filter literal as a raw object, the
            // personal group type by name, and the plugin type as its integer text, or an empty
            // string when none is given.
            string strScript = string.Format(@"
                            $('#{0}').delegate('.co-delete-button','click',function(){{
                                var selected=$('#{1}').val().split(',');
                                var index=$.inArray($(this).attr('custom_delete_typeid'),selected);
                                selected.splice(index,1);
                                $('#{1}').val(selected.join(','));

                                $(this).parent('.co-data-container').remove();
                            }});
                            $('[for=""{0}""]').on('click', function () {{
                                $.bootstrap.openSelectObjectDialog('{2}','{1}','{3}',$.bootstrap.selectCoObjectCallback,true,'{5}',false,undefined,undefined,undefined,{4},'{6}');
                            }});
                        ", containerElementId, fieldName, CrmBizObjectType.Employee, title, filterStr, filter.CommonPersonalGroupType,!selectPluginBiz.HasValue ? "" : ((int)selectPluginBiz.Value).ToString());

            CrmCommonWidgetsScriptCache.AppendScript(page, strScript, false);
            return sbHtml.ToString();
        }

       
 #endregion

        #region CO操作

        /// <summary>
        /// 渲染Co操作的HTML
        /// </summary>
        /// <param name="page"></param>
        /// <param name="objectType"></param>
        /// <param name="fieldName"></param>
        /// <param name="title"></param>
        /// <param name="defaultDataList"></param>
        /// <param name="sourceType"></param>
        /// <param name="canEdit"></param>
        /// <returns></returns>
        public static string RenderCoOperateHtml(WebViewPage page, CrmBizObjectType objectType, string fieldName, string title, List<ControlDataInfo> defaultDataList = null, CrmBizObjectType? sourceType =null, bool canEdit = true)
        {

            // The scripts go into a builder because up to two blocks may be queued: one for the
            // main container and one for the nearby-customer container.
            StringBuilder sbHtml = new StringBuilder(512);
            StringBuilder strScript = new StringBuilder();
            string containerElementId = string.Format("{0}_co_content", fieldName);

            sbHtml.Append("<div class=\"co-operate-container\">");
            sbHtml.Append(string.Format("<div class=\"co-operate-header\">{0}</div>", title));
            sbHtml.Append(string.Format("<div class=\"co-operate-content\" id=\"{0}\">", containerElementId));
            if (defaultDataList != null && defaultDataList.Count > 0)
            {
                foreach (ControlDataInfo item in defaultDataList)
                {
                    // Editable items get a delete control keyed by Value. Read-only items show
                    // only the encoded Text with a left margin in place of the control.
                    if (canEdit)
                    {
                        sbHtml.Append(string.Format("<div class=\"co-data-container\"><div class=\"co-delete-button\" custom_delete_typeid=\"{0}\"><span class=\"iconfont icon-minus\"></span></div><div class=\"co-data-item\">{1}</div><div style=\"clear:both;\"></div></div>", HttpUtility.HtmlEncode(item.Value), HttpUtility.HtmlEncode(item.Text)));
                    }
                    else
                    {
                        sbHtml.Append(string.Format("<div class=\"co-data-container\"><div class=\"co-data-item\" style=\"margin-left:10px;\">{0}</div></div>", HttpUtility.HtmlEncode(item.Text)));
                    }

                }
            }
            else
            {
                // The "no data" icon appears only in read-only mode. An editable empty list shows
                // an empty area above the add footer.
                if (!canEdit)
                {
                    sbHtml.Append("<div class=\"iconfont icon-wushuju no-co-data\"></div>");
                }
            }
            sbHtml.Append("</div>");

            if (canEdit)
            {
                sbHtml.Append(string.Format("<div for=\"{0}\" class=\"co-operate-footer\">", containerElementId));
                sbHtml.Append("<div class=\"co-add-icon\"><span class=\"iconfont icon-add\"></span></div>");
                sbHtml.Append(string.Format("<div class=\"co-add-button\">新增{0}</div>", title));
                sbHtml.Append("<div style=\"clear:both;\"></div>");
                sbHtml.Append("</div>");
            }
            else
            {
                // The read-only footer keeps the for attribute but has no content and no bottom
                // border. No click handler is queued for it, because the script block is added
                // only when canEdit is true.
                sbHtml.Append(string.Format("<div for=\"{0}\" class=\"co-operate-footer\" style=\"border-bottom:none;\">", containerElementId));
                sbHtml.Append("</div>");
            }
            // Same comma-joined, encoded hidden value as the employee picker. It is rendered in
            // both modes, so a read-only form still posts the current ids.
            sbHtml.Append(string.Format("<input type=\"hidden\" value=\"{1}\" id=\"{0}\" name=\"{0}\" />", fieldName, defaultDataList == null ? string.Empty : HttpUtility.HtmlEncode(string.Join(",", defaultDataList.Select(a => a.Value).ToList()))));

            sbHtml.Append("</div>");


            if (canEdit)
            {
                // Same delete and add wiring as the employee picker. This dialog call passes the
                // generic objectType and title and no filter object.
                strScript.Append(string.Format(@"
                            $('#{0}').delegate('.co-delete-button','click',function(){{
                                var selected=$('#{1}').val().split(',');
                                var index=$.inArray($(this).attr('custom_delete_typeid'),selected);
                                selected.splice(index,1);
                                $('#{1}').val(selected.join(','));
                                $(this).parent('.co-data-container').remove();

                            }});
                            $('[for=""{0}""]').on('click', function () {{
                                $.bootstrap.openSelectObjectDialog('{2}','{1}','{3}',$.bootstrap.selectCoObjectCallback,true,undefined,false,undefined);
                            }});
                        ", containerElementId, fieldName, objectType, title));
            }
            // Customer sources get a second container for nearby customers. It has its own
            // container id, but its script writes to the same hidden fieldName, so picks from both
            // containers end up in one comma list.
            if (sourceType.HasValue && sourceType.Value== CrmBizObjectType.Customer)
            {
                string jinContainerElementId = string.Format("{0}_co_content_near", fieldName);

                sbHtml.Append("<div class=\"co-operate-container\">");               
                sbHtml.Append(string.Format("<div class=\"co-operate-content\" id=\"{0}\"></div>", jinContainerElementId));                
                sbHtml.Append(string.Format("<div for=\"{0}\" class=\"co-operate-footer\">", jinContainerElementId));

                if (canEdit)
                {
                    sbHtml.Append("<div class=\"co-add-icon\"><span class=\"iconfont icon-add\"></span></div>");
                    sbHtml.Append("<div class=\"co-add-button\">新增关联附近客户</div>");
                    sbHtml.Append("<div style=\"clear:both;\"></div>");
                }
                else
                {
                    // Read-only mode leaves an empty add-button div here, so the footer keeps its
                    // layout without an action.
                    sbHtml.Append("<div class=\"co-add-button\"></div>");
                }
                


                sbHtml.Append("</div>");

                sbHtml.Append("</div>");
                if (canEdit)
                {
                    // Matches the main block except for the fixed dialog title and a trailing true
                    // argument after a run of nulls, which sets this dialog apart from the
                    // ordinary picker.
                    strScript.Append(string.Format(@"
                            $('#{0}').delegate('.co-delete-button','click',function(){{
                                var selected=$('#{1}').val().split(',');
                                var index=$.inArray($(this).attr('custom_delete_typeid'),selected);
                                selected.splice(index,1);
                                $('#{1}').val(selected.join(','));
                                $(this).parent('.co-data-container').remove();

                            }});
                            $('[for=""{0}""]').on('click', function () {{
                                $.bootstrap.openSelectObjectDialog('{2}','{1}','关联附近客户',$.bootstrap.selectCoObjectCallback,true,undefined,false,undefined,null,null,null,null,null,null,true);
                            }});
                        ", jinContainerElementId, fieldName, objectType));
                }
            }
            // Called on every path, including when neither block was appended; the script is then
            // an empty string.
            CrmCommonWidgetsScriptCache.AppendScript(page, strScript.ToString(), false);
            return sbHtml.ToString();
        }

        #endregion

        #region 详情


        /// <summary>
        /// 判断是否需要包一layer
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static bool isUseBootStrapResponsiveTable(string html)
        {
            // Passes the single tag name "table" to the IncludeSpecifyHtml extension. Callers use
            // the answer to decide whether to wrap content in a Bootstrap table-responsive
            // container.
            string[] st = new string[] { "table" };
            return html.IncludeSpecifyHtml(st);
        }
        /// <summary>
        /// 文本值的详情行（同 ControlDataInfo 的 RenderDetailHtml）
        /// </summary>
        public static string RenderDetailHtml(string CoTableField, FormFieldShowType fieldType, string title, string displayValue, bool isSecrecy = false, string labelClassName = "", string contentClassName = "detail-content-style")
        {
            // Wraps plain text in a ControlDataInfo with an empty Value. In CreateDetailHtml, the
            // link branch needs a non-blank Value, so text passed here is never turned into a
            // detail link. showBottomLine and appname take their defaults.
            return RenderDetailHtml(CoTableField, fieldType, title, new ControlDataInfo() { Text = displayValue, Value = "" }, isSecrecy, labelClassName, contentClassName);
        }

        /// <summary>
        /// 渲染详情,返回HTML
        /// </summary>
        /// <param name="CoTableField"></param>
        /// <param name="fieldType"></param>
        /// <param name="title"></param>
        /// <param name="displayValue"></param>
        /// <param name="isSecrecy"></param>
        /// <param name="labelclassName"></param>
        /// <param name="valueclassName"></param>
        /// <param name="showBottomLine"></param>
        /// <param name="appname"></param>
        /// <returns></returns>
        public static string RenderDetailHtml(string CoTableField, FormFieldShowType fieldType, string title, ControlDataInfo displayValue, bool isSecrecy = false, string labelclassName = "", string valueclassName = "detail-content-style", bool showBottomLine = true, AppType appname = AppType.CRM)
        {

            // Empty HTML content is downgraded to Input. The row then renders as a single encoded
            // line and not as a separate HTML block with a spacer.
            string display = displayValue.Text;
            if (string.IsNullOrEmpty(display) && fieldType == FormFieldShowType.HTML)
            {
                fieldType = FormFieldShowType.Input;
            }
            // Table wrapping applies only to HTML fields that are not secret and whose content
            // contains a table.
            bool wrapLine = fieldType == FormFieldShowType.HTML && !isSecrecy;
            if (wrapLine)
            {
                wrapLine = isUseBootStrapResponsiveTable(display);
            }
            if (fieldType == FormFieldShowType.Textarea)
            {
                display = display.LineToBR();
            }
            StringBuilder sbHtml = new StringBuilder(512);
            // Removes the row's bottom border for wrapped tables, where the content div below
            // draws its own, or when the caller turns the line off. A null argument formats as
            // nothing, so no style attribute is written.
            sbHtml.Append(string.Format("<div class=\"input-group detail-row-style\" {0}>", wrapLine || !showBottomLine ? "style=\"border:none;\"" : null));
            sbHtml.Append(string.Format("<div class=\"input-group-addon {0}\">{1}</div>", labelclassName ?? string.Empty, title));
            // For HTML fields the label row is closed right away with a spacer, and the content
            // opens in a separate full-width div with id contentdiv_{field}. The closing tag
            // appended after CreateDetailHtml then closes that content div. For every other type
            // it closes the row itself.
            if (fieldType == FormFieldShowType.HTML)
            {
                sbHtml.Append("<span>&nbsp;</span></div>");
                if (wrapLine)
                {
                    sbHtml.Append(string.Format("<div id=\"contentdiv_{0}\" class=\"table-responsive longtext-content-item {1}\" style=\"border:0; border-bottom: 1px solid #DDD;\">", CoTableField, valueclassName));
                }
                else
                {
                    sbHtml.Append(string.Format("<div id=\"contentdiv_{0}\" class=\"longtext-content-item {1}\" style=\"border:0; border-bottom: 1px solid #DDD;\">", CoTableField, valueclassName));

                }

            }

            // Only the inner value markup is delegated here. The row and label structure above
            // stays in this method.
            sbHtml.Append(CreateDetailHtml(fieldType, displayValue, isSecrecy, valueclassName, wrapLine,appname));
            sbHtml.Append("</div>");
            return sbHtml.ToString();
        }

        /// <summary>
        /// 渲染长文本详情HTML
        /// </summary>
        /// <param name="CoTableField"></param>
        /// <param name="value"></param>
        /// <param name="isSecrecy"></param>
        /// <param name="valuestyle"></param>
        /// <param name="valueclassName"></param>
        /// <returns></returns>
        public static string RenderLongTextHtml(string CoTableField, string value, bool isSecrecy = false, string valuestyle = "", string valueclassName = "")
        {
            // An empty or secret value is never wrapped, so the table check runs only on visible
            // content.
            bool wrapLine = !isSecrecy && !string.IsNullOrEmpty(value);
            if (wrapLine)
            {
                wrapLine = isUseBootStrapResponsiveTable(value);
            }
            StringBuilder sbHtml = new StringBuilder(512);
            // The outer id contentdiv_{field} matches the id RenderDetailHtml gives HTML content,
            // so page scripts can find long text the same way from either method.
            if (wrapLine)
            {
                sbHtml.Append(string.Format("<div id=\"contentdiv_{0}\" class=\"table-responsive longtext-content-item\">", CoTableField));
            }
            else
            {
                sbHtml.Append(string.Format("<div id=\"contentdiv_{0}\" class=\"longtext-content-item\">", CoTableField));
            }
            if (isSecrecy)
            {
                // valuestyle is written verbatim as attribute text, so callers pass a whole
                // attribute such as style="...". The class attribute is left out when
                // valueclassName is empty.
                sbHtml.Append(string.Format("<div {0} {1}>*****</div>", string.IsNullOrEmpty(valueclassName) ? "" : "class=\"" + valueclassName + "\"", valuestyle));
            }
            else if (wrapLine)
            {
                // Table content is placed inside a borderless one-cell table with the Bootstrap
                // table class, so the outer table-responsive div can scroll it sideways.
                sbHtml.Append(string.Format("<div {0} {1}><table border=\"0\" style=\"border:0;\" class=\"table\"><tr><td style=\"border:0\">{2}</td></tr></table></div>", string.IsNullOrEmpty(valueclassName) ? "" : "class=\"" + valueclassName + "\"", valuestyle, value));
            }
            else
            {
                // The value is inserted as markup, which lets long-text fields keep their
                // formatting.
                sbHtml.Append(string.Format("<div {0} {1}>{2}</div>", string.IsNullOrEmpty(valueclassName) ? "" : "class=\"" + valueclassName + "\"", valuestyle, value));
            }
            sbHtml.Append("</div>");
            return sbHtml.ToString();
        }
        /// <summary>
        /// 根据控件类型生成html
        /// </summary>
        /// <param name="fieldType"></param>
        /// <param name="displayValue"></param>
        /// <param name="isSecrecy"></param>
        /// <param name="valueclassName"></param>
        /// <param name="wrapLine"></param>
        /// <param name="appname"></param>
        /// <returns></returns>
        private static string CreateDetailHtml(FormFieldShowType fieldType, ControlDataInfo displayValue, bool isSecrecy, string valueclassName, bool wrapLine,AppType appname)
        {
            // Text is what gets displayed. Value is treated as the record id and is used only to
            // build detail links.
            string display = displayValue.Text;
            string typeId = displayValue.Value;
            StringBuilder sbHtml = new StringBuilder(512);
            // Images show the asterisk mask when secret. Otherwise an encoded src at a fixed width
            // of 120 is used, so this branch ignores wrapLine.
            if (fieldType == FormFieldShowType.ImageInput)
            {
                if (isSecrecy)
                {
                    display = "<span>*****</span>";
                }
                else
                {
                    display = string.Format("<img src=\"{0}\" width=\"120\" />", HttpUtility.HtmlEncode(display));
                }
                sbHtml.Append(string.Format("<div class=\"{1}\">{0}</div>", display, valueclassName));
            }
            else
            {
                // Secrecy is checked before the HTML and link branches, so a secret value is never
                // rendered or linked in any form.
                if (isSecrecy)
                {
                    sbHtml.Append(string.Format("<div class=\"{0}\"><span>*****</span></div>", valueclassName));
                }
                else if (fieldType == FormFieldShowType.HTML)
                {
                    // HTML content goes in as markup, inside a borderless table when wrapLine is
                    // set so the responsive wrapper can scroll it.
                    if (wrapLine)
                    {
                        sbHtml.Append(string.Format("<table border=\"0\" style=\" border:0;\" class=\"table\"><tr><td>{0}</td></tr></table>", display,valueclassName));
                    }
                    else
                    {
                        sbHtml.Append(display);
                    }
                }
                else
                {
                    // Links are produced only for these twelve selector types, and only when an id
                    // is present. A blank Value falls through to plain encoded text.
                    if (!string.IsNullOrWhiteSpace(typeId) &&
                            (fieldType == FormFieldShowType.CoSelect_Customer || fieldType == FormFieldShowType.CoSelect_Contact
                                || fieldType == FormFieldShowType.CoSelect_Opportunity || fieldType == FormFieldShowType.CoSelect_Accompany || fieldType == FormFieldShowType.CoSelect_Competitor
                                || fieldType == FormFieldShowType.CoSelect_Reference || fieldType == FormFieldShowType.CoSelect_CoAppLoad || fieldType == FormFieldShowType.CoSelect_Plan 
                                || fieldType==FormFieldShowType.CoSelect_JYCodeGroup || fieldType ==FormFieldShowType.CoSelect_YZCodeGroup || fieldType ==FormFieldShowType.CoSelect_ERPAccount
                                || fieldType==FormFieldShowType.CoSelect_ProductModules    ))
                            {
                                // This chain maps the same twelve types as the condition above, so
                                // objectType is always set in this branch. CoAppLoad maps to
                                // GeneralOperationRecord and ERPAccount to ErpAccount.
                                CrmBizObjectType? objectType = null;
                                if (fieldType == FormFieldShowType.CoSelect_Customer)
                                {
                                    objectType = CrmBizObjectType.Customer;
                                }
                                else if (fieldType == FormFieldShowType.CoSelect_Contact)
                                {
                                    objectType = CrmBizObjectType.Contact;
                                }
                                else if (fieldType == FormFieldShowType.CoSelect_Opportunity)
                                {
                                    objectType = CrmBizObjectType.Opportunity;
                                }
                                else if (fieldType == FormFieldShowType.CoSelect_Accompany)
                                {
                                    objectType = CrmBizObjectType.Accompany;
                                }
                                else if (fieldType == FormFieldShowType.CoSelect_Competitor)
                                {
                                    objectType = CrmBizObjectType.Competitor;
                                }
                                else if (fieldType == FormFieldShowType.CoSelect_Reference)
                                {
                                    objectType = CrmBizObjectType.Reference;
                                }
                                else if (fieldType == FormFieldShowType.CoSelect_CoAppLoad)
                                {
                                    objectType = CrmBizObjectType.GeneralOperationRecord;
                                }
                                else if (fieldType == FormFieldShowType.CoSelect_Plan)
                                {
                                    objectType = CrmBizObjectType.Plan;
                                }
                                else if (fieldType == FormFieldShowType.CoSelect_JYCodeGroup)
                                {
                                    objectType = CrmBizObjectType.JYCodeGroup;
                                }
                                else if (fieldType == FormFieldShowType.CoSelect_YZCodeGroup)
                                {
                                    objectType = CrmBizObjectType.YZCodeGroup;
                                }

                                else if (fieldType == FormFieldShowType.CoSelect_ERPAccount)
                                {
                                    objectType = CrmBizObjectType.ErpAccount;
                                }


                                else if (fieldType == FormFieldShowType.CoSelect_ProductModules)
                                {
                                    objectType = CrmBizObjectType.ProductModules;
                                }
                                // For CoSelect_Customer with Value "12 3" and the CRM app, the
                                // href resolves
                                // ~/mp/WeiXinApp_Common/GoDetail/CRM/?typeId=12%203&objectType=Customer.
                                // The id is escaped as URL data, and the whole URL, the text and
                                // the id attribute are then HTML-encoded.
                                sbHtml.Append(string.Format("<div class=\"{3}\"><a href=\"{2}\" class=\"data-item\" custom_typeid=\"{1}\">{0}</a></div>", HttpUtility.HtmlEncode(display), HttpUtility.HtmlEncode(typeId), HttpUtility.HtmlEncode(ResourceRef.Url("~/mp/WeiXinApp_Common/GoDetail/" + appname + "/?typeId="+ Uri.EscapeDataString(typeId) + "&objectType="+objectType.ToString())), valueclassName));
                            }
                            else
                            {
                                // Textarea text is encoded first and LineToBR is applied to the
                                // encoded result, so the markup LineToBR inserts stays unescaped.
                                // Swapping the order would escape it.
                                sbHtml.Append(string.Format("<div class=\"{1}\">{0}</div>", fieldType == FormFieldShowType.Textarea ? HttpUtility.HtmlEncode(display).LineToBR() : HttpUtility.HtmlEncode(display), valueclassName));
                            }
                }
            }

            return sbHtml.ToString();
        }


        #endregion
        #region 控件

        /// <summary>
        /// 渲染字段（按名称传参）：BeforeRenderHtmlCallBackClientFun、AfterRenderHtmlCallBackClientFun 即 beforeCallback、afterCallback
        /// </summary>
        public static string RenderFiledHtml(WebViewPage page, FormFieldShowType fieldType, string title, string fieldName, string placeholder, List<ControlDataInfo> defaultDataList, ValidateInfo validate, int? rows, bool? isReadonly, string BeforeRenderHtmlCallBackClientFun, string AfterRenderHtmlCallBackClientFun)
        {
            // Maps the two callback names onto the named parameters of the main overload.
            // isDisabled, isSecrecy, the class names and the filter keep their defaults.
            return RenderFiledHtml(page, fieldType, title, fieldName, placeholder, defaultDataList, validate, rows, isReadonly, afterCallback: AfterRenderHtmlCallBackClientFun, beforeCallback: BeforeRenderHtmlCallBackClientFun);
        }

        /// <summary>
        /// 渲染字段（按名称传参）：filter 即 otherFilter，type 即 groupType；renderId 为字段外层的 id，labelErrorId 为标题中显示错误的元素 id（为空时不加）
        /// </summary>
        public static string RenderFiledHtml(WebViewPage page, FormFieldShowType fieldType, string title, string fieldName, string placeholder, List<ControlDataInfo> defaultDataList, ValidateInfo validate, int? rows, bool? isReadonly, bool? isDisabled, bool? isSecrecy, string labelclassName, string fieldClassName, string filter, CommonPersonalGroupType type, string labelErrorId, string renderId)
        {
            // Only the group type is passed by name. Both callbacks take their empty defaults, so
            // this overload never wires before or after callbacks.
            string html = RenderFiledHtml(page, fieldType, title, fieldName, placeholder, defaultDataList, validate, rows, isReadonly, isDisabled, isSecrecy, labelclassName, fieldClassName, filter, groupType: type);
            // Injects an error span into the label by plain text replacement. The search text must
            // match the label format in the main overload exactly, down to the space before '>'.
            // Field "Name", title "Title" and error id "err" turn `id="Name-addon" >Title</div>`
            // into `id="Name-addon" >Title<span id="err"></span></div>`. Without a title no label
            // exists, so the step is skipped.
            if (!string.IsNullOrWhiteSpace(labelErrorId) && !string.IsNullOrWhiteSpace(title))
            {
                string label = string.Format("id=\"{0}-addon\" >{1}", fieldName, title);
                html = html.Replace(label + "</div>", label + string.Format("<span id=\"{0}\"></span></div>", labelErrorId));
            }
            if (!string.IsNullOrWhiteSpace(renderId))
            {
                // Swaps the leading "<div" for one that carries the id. This relies on the main
                // overload always starting with "<div" and giving that outer div no id of its own.
                html = string.Format("<div id=\"{0}\"", renderId) + html.Substring("<div".Length);
            }
            return html;
        }

        /// <summary>
        /// 渲染编辑控件,返回HTML
        /// </summary>
        /// <param name="page"></param>
        /// <param name="fieldType"></param>
        /// <param name="title"></param>
        /// <param name="fieldName"></param>
        /// <param name="placeholder"></param>
        /// <param name="defaultDataList"></param>
        /// <param name="validate"></param>
        /// <param name="rows"></param>
        /// <param name="isReadonly"></param>
        /// <param name="isDisabled"></param>
        /// <param name="isSecrecy"></param>
        /// <param name="labelclassName"></param>
        /// <param name="fieldClassName"></param>
        /// <param name="otherFilter"></param>
        /// <param name="afterCallback"></param>
        /// <param name="groupType"></param>
        /// <param name="beforeCallback"></param>
        /// <returns></returns>
        public static string RenderFiledHtml(WebViewPage page, FormFieldShowType fieldType, string title, string fieldName, string placeholder = null, List<ControlDataInfo> defaultDataList = null, ValidateInfo validate = null, int? rows = 5, bool? isReadonly = null, bool? isDisabled = null, bool? isSecrecy = null, string labelclassName = "detail-one-input-group-addon", string fieldClassName = "detail-two-form-control", string otherFilter = null, string afterCallback = "",CommonPersonalGroupType groupType=CommonPersonalGroupType.BelongEmployee,string beforeCallback="")
        {

            StringBuilder sbHtml = new StringBuilder(512);
            // HTML fields get display:block on the row so the editor can span the full width.
            // Other types get an empty style attribute.
            sbHtml.Append("<div style=\"" + (fieldType == FormFieldShowType.HTML ? "display:block;" : null) + "\" class=\"input-group add-row-style\">");
            //渲染前面文字标题部分
            if (!string.IsNullOrWhiteSpace(title))
            {
                // The label id "{field}-addon" is the target of the aria-describedby attributes on
                // the inputs and of the error-span replacement in the overload above.
                sbHtml.Append(string.Format("<div class=\"input-group-addon {0}\" id=\"{1}-addon\" >{2}</div>", labelclassName ?? string.Empty, fieldName, title));
            }
            //调用对应的渲染函数渲染控件
            if ((null != isSecrecy) && (bool)isSecrecy)
            {
                sbHtml.Append(GetControlSecrecyHtml(fieldName, defaultDataList, validate));
            }
            else
            {
                // isInnerEmployee is not passed, so picker dialogs always get true from here.
                sbHtml.Append(CreatControl(page, fieldType, title, fieldName, rows, placeholder, fieldClassName, defaultDataList, isReadonly, isDisabled, isSecrecy, validate, otherFilter, afterCallback,groupType,beforeCallback));
            }
            sbHtml.Append("</div>");
            return sbHtml.ToString();
        }

        /// <summary>
        /// 创建控件
        /// </summary>
        /// <param name="page"></param>
        /// <param name="fieldType"></param>
        /// <param name="title"></param>
        /// <param name="fieldName"></param>
        /// <param name="rows"></param>
        /// <param name="placeholder"></param>
        /// <param name="fieldClass"></param>
        /// <param name="defaultDataList"></param>
        /// <param name="isReadonly"></param>
        /// <param name="isDisabled"></param>
        /// <param name="isSecrecy"></param>
        /// <param name="validate"></param>
        /// <param name="otherFilter"></param>
        /// <param name="afterCallback"></param>
        /// <param name="groupType"></param>
        /// <param name="beforeCallback"></param>
        /// <param name="isInnerEmployee"></param>
        /// <returns></returns>
        private static string CreatControl(WebViewPage page, FormFieldShowType fieldType, string title, string fieldName, int? rows, string placeholder = null, string fieldClass = null, List<ControlDataInfo> defaultDataList = null, bool? isReadonly = null, bool? isDisabled = null, bool? isSecrecy = null, ValidateInfo validate = null, string otherFilter = null, string afterCallback = "", CommonPersonalGroupType groupType = CommonPersonalGroupType.BelongEmployee, string beforeCallback = "",bool isInnerEmployee = true)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            // Single-value controls use only the first item: Value as the stored id and Text as
            // the shown label. Without items, both stay empty strings.
            string defaultvalue = "";
            string defaultvalue_name = "";
            if (defaultDataList != null && defaultDataList.Count > 0)
            {
                defaultvalue = defaultDataList[0].Value;
                defaultvalue_name = defaultDataList[0].Text;
            }

            switch (fieldType)
            {

                case FormFieldShowType.CoSelect_Org:
                case FormFieldShowType.CoSelect_Department://默认类别
                    {
                        string selectbuttonElementId = string.Format("{0}_selectButton", fieldName);

                        string pageContainerElementId = string.Format("{0}_pageContainer", fieldName);

                        // The visible text box is always readonly and shows the name. The hidden
                        // input carries fieldName as both id and name, holds the value, and
                        // carries the validation attributes, so that hidden id is what the form
                        // posts and validates.
                        sbHtml.Append(string.Format("<div><div class=\"input-group\"><input  id=\"{0}_text\" name=\"{0}_text\" type=\"text\" class=\"form-control {5}\" {2} {4} value=\"{6}\" ><span class=\"input-group-btn\"><button id=\"{1}\" name=\"{1}\" class=\"btn btn-default btn-dilog-select  iconfont icon-arrowright\" type=\"button\">&nbsp;</button></span></div><input {3} type=\"hidden\" id=\"{0}\" name=\"{0}\" value=\"{7}\" /></div>",
                            fieldName, selectbuttonElementId, GetControlplaceholder(placeholder), GetControlValidate(validate), GetControlReadonly(true), fieldClass ?? string.Empty,HttpUtility.HtmlEncode(defaultvalue_name),HttpUtility.HtmlEncode(defaultvalue)));
                        // Reads as "isDisabled is not true". Null and false both queue the script,
                        // so a disabled selector renders but has no click handler.
                        if (!isDisabled.HasValue || (isDisabled.HasValue && isDisabled.Value == false))
                        {
                            // {2} is the filter as a raw JavaScript object, "{}" when blank. {5}
                            // is true when fieldName ends with "_typeid" in any case. {6} is
                            // fieldName with "_typeid" removed, a case-sensitive replace.
                            // "Dept_typeid" gives true and "Dept". The after callback is written
                            // as a bare function name, or null.
                            string strScript = string.Format(@"
                                $('#{3}').on('click', function () {{
                                    $.bootstrap.openSelectTreeDialog('{0}','{1}',{2},'{4}',{5},'{6}',{7});
                                }});
                    ", fieldName, title, string.IsNullOrWhiteSpace(otherFilter) ? "{}" : otherFilter, selectbuttonElementId, pageContainerElementId, fieldName.ToLower().EndsWith("_typeid").ToString().ToLower(), fieldName.Replace("_typeid", ""),string.IsNullOrWhiteSpace(afterCallback)?"null":afterCallback);
                            CrmCommonWidgetsScriptCache.AppendScript(page, strScript, false);
                        }
                        break;
                    }
                case FormFieldShowType.CoSelect_ERPAccount:
                case FormFieldShowType.CoSelect_Employee://默认类别
                case FormFieldShowType.CoSelect_Customer:
                case FormFieldShowType.Interunit:
                case FormFieldShowType.CoSelect_Contact:
                case FormFieldShowType.CoSelect_Opportunity:
                case FormFieldShowType.CoSelect_Accompany:
                case FormFieldShowType.CoSelect_Competitor:
                case FormFieldShowType.CoSelect_Reference:
                case FormFieldShowType.CoSelect_CoAppLoad:
                case FormFieldShowType.CoSelect_Plan:
                case FormFieldShowType.CoSelect_ProductModules:
                case FormFieldShowType.CoSelect_YZCodeGroup:
                case FormFieldShowType.CoSelect_JYCodeGroup:
                case FormFieldShowType.CoSelect_ConstructionCompany:
                    {
                        string selectbuttonElementId = string.Format("{0}_selectButton", fieldName);
                        // Maps each selector field type to its business object type. CoAppLoad
                        // maps to GeneralOperationRecord and ERPAccount to ErpAccount.
                        CrmBizObjectType? objecttype = null;
                        switch (fieldType)
                        {
                            case FormFieldShowType.CoSelect_ERPAccount:
                                objecttype = CrmBizObjectType.ErpAccount;
                                break;
                            case FormFieldShowType.CoSelect_Employee:
                                objecttype = CrmBizObjectType.Employee;
                                break;
                            case FormFieldShowType.CoSelect_Customer:
                                objecttype = CrmBizObjectType.Customer;
                                break;
                            case FormFieldShowType.Interunit:
                                objecttype = CrmBizObjectType.Interunit;
                                break;
                            case FormFieldShowType.CoSelect_ProductModules:
                                objecttype = CrmBizObjectType.ProductModules;
                                break;
                            case FormFieldShowType.CoSelect_Contact:
                                objecttype = CrmBizObjectType.Contact; ;
                                break;
                            case FormFieldShowType.CoSelect_Opportunity:
                                objecttype = CrmBizObjectType.Opportunity;
                                break;
                            case FormFieldShowType.CoSelect_Accompany:
                                objecttype = CrmBizObjectType.Accompany;
                                break;
                            case FormFieldShowType.CoSelect_Competitor:
                                objecttype = CrmBizObjectType.Competitor;
                                break;
                            case FormFieldShowType.CoSelect_Reference:
                                objecttype = CrmBizObjectType.Reference;
                                break;
                            case FormFieldShowType.CoSelect_CoAppLoad:
                                objecttype = CrmBizObjectType.GeneralOperationRecord;
                                break;
                            case FormFieldShowType.CoSelect_Plan:
                                objecttype = CrmBizObjectType.Plan;
                                break;
                            case FormFieldShowType.CoSelect_ConstructionCompany:
                                objecttype = CrmBizObjectType.ConstructionCompany;
                                break;

                            case FormFieldShowType.CoSelect_JYCodeGroup:
                                objecttype = CrmBizObjectType.JYCodeGroup;
                                break;
                            case FormFieldShowType.CoSelect_YZCodeGroup:
                                objecttype = CrmBizObjectType.YZCodeGroup;
                                break;
                            default:
                                break;
                        }
                        // Any outer case label without an entry in the inner switch renders as an
                        // empty string. Each current label has one, so a new label needs a
                        // mapping.
                        if (!objecttype.HasValue)
                        {
                            return string.Empty;
                        }
                        // Same visible-name and hidden-id pair as the tree selector. The hidden
                        // fieldName input is the value that gets posted.
                        sbHtml.Append(string.Format("<div><div class=\"input-group\"><input  id=\"{0}_text\" name=\"{0}_text\" type=\"text\" class=\"form-control {5}\" {2} {4} value=\"{6}\" ><span class=\"input-group-btn\"><button id=\"{1}\" name=\"{1}\" class=\"btn btn-default btn-dilog-select iconfont icon-arrowright \" type=\"button\">&nbsp;</button></span></div><input {3} type=\"hidden\" id=\"{0}\" name=\"{0}\"  value=\"{7}\"/></div>",
                             fieldName, selectbuttonElementId, GetControlplaceholder(placeholder), GetControlValidate(validate), GetControlReadonly(true), fieldClass ?? string.Empty,HttpUtility.HtmlEncode(defaultvalue_name),HttpUtility.HtmlEncode(defaultvalue)));
                        if (!isDisabled.HasValue || (isDisabled.HasValue && isDisabled.Value == false))
                        {
                            // {1} is the object type name and {8} the fixed selectObjectCallback.
                            // {5} is the group type name. {6}/{7} are the "_typeid" flag and
                            // stripped name, as for the tree selector. {9}/{10} are empty strings
                            // and {11} the filter object. The before and after callbacks are bare
                            // names or null. The final slot is isInnerEmployee, lowercased to a
                            // JavaScript boolean.
                            string strScript = string.Format(@"
                                $('#{0}').on('click', function () {{
                                    $.bootstrap.openSelectObjectDialog('{1}','{2}','{3}',{8},{4},'{5}',{6},'{7}','{9}','{10}',{11},{12},{13},{14},'','','',{15});
                                }});
                        ", selectbuttonElementId, objecttype, fieldName, title, false.ToString().ToLower(), groupType, fieldName.ToLower().EndsWith("_typeid").ToString().ToLower(), fieldName.Replace("_typeid", ""), "$.bootstrap.selectObjectCallback", "", "", string.IsNullOrWhiteSpace(otherFilter) ? "{}" : otherFilter, false.ToString().ToLower(), string.IsNullOrWhiteSpace(beforeCallback) ? "null" : beforeCallback, string.IsNullOrWhiteSpace(afterCallback) ? "null" : afterCallback, isInnerEmployee.ToString().ToLower());
                            CrmCommonWidgetsScriptCache.AppendScript(page, strScript, false);
                        }
                        break;
                    }
                case FormFieldShowType.Checkbox:
                    // Renders one checkbox per item. Ids are field_index, for example "Tags_0" and
                    // "Tags_1", and all share the name fieldName so the posted values group
                    // together. An empty list renders no input at all.
                    if (defaultDataList != null && defaultDataList.Count > 0)
                    {
                        for (int index = 0; index < defaultDataList.Count; index++)
                        {
                            // Validation attributes go only on the first box, so the group is
                            // validated once and not per option. Disabled adds both the attribute
                            // and a " disabled" class on the wrapper.
                            sbHtml.Append(string.Format("<div class=\"checkbox{6}\"><label><input id=\"{0}\" name=\"{1}\" type=\"checkbox\" {2}{4}{5} {7}/>{3}</label></div>", string.Format("{0}_{1}", fieldName, index), fieldName, GetControlValue(defaultDataList[index], 0), HttpUtility.HtmlEncode(defaultDataList[index].Text), GetControlChecked(defaultDataList[index].Selected), GetControlDisabled(isDisabled), GetControlDisabledClass(isDisabled), index == 0 ? GetControlValidate(validate) : null));
                        }
                    }

                    break;
                case FormFieldShowType.Email:
                    // The email input is pre-filled from the first item's Value, not its Text.
                    sbHtml.Append(string.Format("<input type=\"email\" class=\"form-control {0}\" id=\"{1}\" name=\"{1}\" {2} aria-describedby=\"{1}-addon\" {3}{4}{5} {6} />", fieldClass ?? string.Empty, fieldName, GetControlplaceholder(placeholder), GetControlValue(defaultDataList), GetControlReadonly(isReadonly), GetControlDisabled(isDisabled), GetControlValidate(validate)));
                    break;
                case FormFieldShowType.Password:
                    sbHtml.Append(string.Format("<input type=\"password\" class=\"form-control {0}\" id=\"{1}\" name=\"{1}\" {2} aria-describedby=\"{1}-addon\" {3}{4}{5} {6} />", fieldClass ?? string.Empty, fieldName, GetControlplaceholder(placeholder), GetControlValue(defaultDataList), GetControlReadonly(isReadonly), GetControlDisabled(isDisabled), GetControlValidate(validate)));
                    break;
                case FormFieldShowType.Radio:
                    if (defaultDataList != null && defaultDataList.Count > 0)
                    {
                        for (int index = 0; index < defaultDataList.Count; index++)
                        {
                            // Same layout as the checkboxes. The shared name makes the options
                            // mutually exclusive, and only the first radio carries validation.
                            sbHtml.Append(string.Format("<div class=\"radio{6}\"><label><input id=\"{0}\" name=\"{1}\" type=\"radio\" {2}{4}{5} {7}/>{3}</label></div>", string.Format("{0}_{1}", fieldName, index), fieldName, GetControlValue(defaultDataList[index], 0), HttpUtility.HtmlEncode(defaultDataList[index].Text), GetControlChecked(defaultDataList[index].Selected), GetControlDisabled(isDisabled), GetControlDisabledClass(isDisabled), index == 0 ? GetControlValidate(validate) : null));
                        }
                    }

                    break;
                case FormFieldShowType.DropDownList:
                    // An empty list produces no select element at all. isReadonly has no effect
                    // here; only the disabled flag is applied.
                    if (defaultDataList != null && defaultDataList.Count > 0)
                    {
                        sbHtml.Append(string.Format("<select class=\"form-control {1}\" id=\"{0}\" name=\"{0}\" {2} {3}>", fieldName, fieldClass ?? string.Empty, GetControlDisabled(isDisabled), GetControlValidate(validate)));
                        foreach (ControlDataInfo item in defaultDataList)
                        {
                            // Options take Value as the value and encoded Text as the label.
                            // Selected marks the default, and more than one can be marked.
                            sbHtml.Append(string.Format("<option {0}{2}>{1}</option>", GetControlValue(item, 0), HttpUtility.HtmlEncode(item.Text), GetControlSelected(item.Selected)));
                        }
                        sbHtml.Append("</select>");
                    }

                    break;
                case FormFieldShowType.Input:
                case FormFieldShowType.Text:
                case FormFieldShowType.Phone:

                    // Input, Text and Phone share identical markup and are pre-filled from the
                    // first item's Value.
                    sbHtml.Append(string.Format("<input type=\"text\" class=\"form-control {0}\" id=\"{1}\" name=\"{1}\" {2} aria-describedby=\"{1}-addon\" {3}{4}{5} {6} />", fieldClass ?? string.Empty, fieldName, GetControlplaceholder(placeholder), GetControlValue(defaultDataList), GetControlReadonly(isReadonly), GetControlDisabled(isDisabled), GetControlValidate(validate)));

                    break;
                case FormFieldShowType.HTML:
                    {
                        string editorHtmlElementId = string.Format("{0}_editor", fieldName);

                        // The div marked html-editor="summernote" points through for= at a hidden
                        // textarea with id fieldName. The textarea's name is always "HtmlEditor"
                        // whatever the field. Its content is the first item's Text after
                        // Helper.LocalImageDecode, then encoded. disable is "true" when either
                        // disabled or readonly is set.
                        sbHtml.AppendFormat("<div style=\" \"><div disable=\"{5}\" placeholder=\"{4}\" for=\"{0}\" html-editor=\"summernote\" id=\"{3}\"></div><textarea {2} style=\" display:none;\"  id=\"{0}\" name=\"HtmlEditor\">{1}</textarea></div>", fieldName, HttpUtility.HtmlEncode(Helper.LocalImageDecode(defaultvalue_name)), GetControlValidate(validate), editorHtmlElementId, placeholder, ((isDisabled.HasValue && isDisabled.Value) || (isReadonly.HasValue && isReadonly.Value)).ToString().ToLower());

                        break;

                    }
                case FormFieldShowType.Textarea:
                case FormFieldShowType.TextArea:
                    // Rows default to 5 when null. Unlike the text inputs, the textarea is filled
                    // from the first item's Text, not its Value.
                    sbHtml.Append(string.Format("<textarea style=\"resize:none;\" rows=\"{3}\" class=\"form-control {0}\" id=\"{1}\" name=\"{1}\" {2} aria-describedby=\"{1}-addon\" {5}{6} {7}>{4}</textarea>", fieldClass ?? string.Empty, fieldName, GetControlplaceholder(placeholder), rows ?? 5, HttpUtility.HtmlEncode(defaultvalue_name), GetControlReadonly(isReadonly), GetControlDisabled(isDisabled), GetControlValidate(validate)));

                    break;
                case FormFieldShowType.ShortDateInput:
                    // Short dates get a plain text input with no date-picker script.
                    sbHtml.Append(string.Format("<input type=\"text\" class=\"form-control {0}\" id=\"{1}\" name=\"{1}\" {2} aria-describedby=\"{1}-addon\" {3}{4}{5} {6} />", fieldClass ?? string.Empty, fieldName, GetControlplaceholder(placeholder), GetControlValue(defaultDataList), GetControlReadonly(isReadonly), GetControlDisabled(isDisabled), GetControlValidate(validate)));

                    break;
                case FormFieldShowType.ShortTimeInput:
                case FormFieldShowType.DateInput:
                case FormFieldShowType.DateTimeInput:
                    // Time, date and date-time fields get a readonly input with a calendar button
                    // and a mobiscroll picker.
                    sbHtml.Append(GetDateTimeControlHtml(page, fieldName, fieldType, placeholder, fieldClass, defaultDataList, isDisabled, validate));
                    break;

                case FormFieldShowType.ReadOnlyCoSelect:
                    // The visible input named fieldName shows the Text. The hidden input
                    // fieldName_typeid holds the Value. Both are fixed: readonly is always set,
                    // and the placeholder, disabled and validation settings are ignored.
                    sbHtml.Append(string.Format("<input type=\"text\" class=\"form-control {0}\" id=\"{1}\" name=\"{1}\" {2} aria-describedby=\"{1}-addon\" value=\"{3}\" /><input type=\"hidden\" id=\"{1}_typeid\" name=\"{1}_typeid\" value=\"{4}\" />",
                        fieldClass ?? string.Empty, fieldName, GetControlReadonly(true), HttpUtility.HtmlEncode(defaultvalue_name), HttpUtility.HtmlEncode(defaultvalue)));
                    break;
                case FormFieldShowType.ReadOnlyInput:
                    // Same markup as Input. The readonly attribute is added only when isReadonly
                    // is true.
                    sbHtml.Append(string.Format("<input type=\"text\" class=\"form-control {0}\" id=\"{1}\" name=\"{1}\" {2} aria-describedby=\"{1}-addon\" {3}{4}{5} {6} />",
                        fieldClass ?? string.Empty, fieldName, GetControlplaceholder(placeholder), GetControlValue(defaultDataList), GetControlReadonly(isReadonly), GetControlDisabled(isDisabled), GetControlValidate(validate)));
                    break;
                case FormFieldShowType.ImageInput:
                    {

                        // Already a complete value="..." attribute built from the first item's
                        // Value, written into the hidden input as is.
                        string defaultValue = GetControlValue(defaultDataList);

                        // The placeholder image is used when there is no item or when the first
                        // item's Text or Value is blank.
                        bool isDefault = defaultDataList == null || defaultDataList.Count == 0;
                        if (defaultDataList != null && defaultDataList.Count > 0)
                        {
                            if (string.IsNullOrWhiteSpace(defaultDataList[0].Text) || string.IsNullOrWhiteSpace(defaultDataList[0].Value))
                            {
                                isDefault = true;
                            }
                        }

                        // Otherwise the Value is treated as an app-relative path and prefixed with
                        // "~". Value "/upload/a.png" resolves through
                        // ResourceRef.Url("~/upload/a.png").
                        sbHtml.Append(string.Format("<div class=\"{0}\"><img id=\"{1}_selectimage\" width=\"58\" alt=\"选择图片\" src=\"{3}\" /><input type=\"hidden\" id=\"{1}\" name=\"{1}\" {2} /></div>", fieldClass ?? string.Empty, fieldName, defaultValue, isDefault ? ResourceRef.Url("~/Resources/bootstrap/img/select_image.png") : ResourceRef.Url("~"+ defaultDataList[0].Value)));
                        if (!isDisabled.HasValue || (isDisabled.HasValue && isDisabled.Value == false))
                        {
                            // Clicking the thumbnail, id field_selectimage, asks selectImage to
                            // pick a file for fieldName. The handler is queued only when the field
                            // is not disabled.
                            string strScript = string.Format(@"
                                $('#{0}_selectimage').on('click', function () {{
                                    $.bootstrap.selectImage('{0}');
                                }});
                    ", fieldName);
                            CrmCommonWidgetsScriptCache.AppendScript(page, strScript, false);
                        }
                    }
                    break;
            }
            return sbHtml.ToString();
        }
        #endregion

        #region 动态枚举
        /// <summary>
        /// 渲染动态枚举的可编辑输入框
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="title"></param>
        /// <param name="fieldName"></param>
        /// <param name="defaultVal"></param>
        /// <param name="annexList"></param>
        /// <param name="validate"></param>
        /// <param name="isDisabled"></param>
        /// <param name="isSecrecy"></param>
        /// <param name="labelclassName"></param>
        /// <param name="fieldClassName"></param>
        /// <param name="coTemplateId"></param>
        /// <returns></returns>
        public static string RenderDynamicEnumFiledHtml(object enumType,
            string title, string fieldName, string defaultVal, List<ListItem> annexList, ValidateInfo validate = null, bool? isDisabled = null, bool? isSecrecy = null,
            string labelclassName = "detail-one-input-group-addon",
            string fieldClassName = "detail-two-form-control", int? coTemplateId = null)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            // Unlike RenderFiledHtml, the label div is always written, even when the title is
            // empty.
            sbHtml.Append("<div class=\"input-group add-row-style\">");
            //渲染前面文字标题部分
            sbHtml.Append(string.Format("<div class=\"input-group-addon {0}\" id=\"{1}-addon\" >{2}</div>",
                labelclassName ?? string.Empty, fieldName, title));
            //渲染详细内容部分
            if (isSecrecy != null && isSecrecy.Value)
            {
                // Secret enums post defaultVal unchanged in a hidden input and show the mask. The
                // option list is never built.
                sbHtml.Append(GetControlSecrecyHtml(fieldName,
                    new List<ControlDataInfo>
                     {
                         new ControlDataInfo
                         {
                             Value = defaultVal,
                             Text = defaultVal
                         }
                     }, validate));
            }
            else
            {
                sbHtml.Append(CreateDynamicEnumControl(enumType, fieldName, defaultVal, annexList, validate,
                    isDisabled, fieldClassName,coTemplateId));
            }
            sbHtml.Append("</div>");
            return sbHtml.ToString();
        }

        /// <summary>
        /// 创建动态枚举的可编辑框
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="fieldName"></param>
        /// <param name="defaultVal"></param>
        /// <param name="annexList"></param>
        /// <param name="validate"></param>
        /// <param name="isDisabled"></param>
        /// <param name="fieldClassName"></param>
        /// <param name="coTemplateId"></param>
        /// <returns></returns>
        private static string CreateDynamicEnumControl(object enumType,
            string fieldName, string defaultVal, List<ListItem> annexList, ValidateInfo validate = null, bool? isDisabled = null,
            string fieldClassName = null,int? coTemplateId=null)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.Append(string.Format(
                                     "<select class=\"form-control {1}\" id=\"{0}\" name=\"{0}\" {2} {3}>",
                                     fieldName, fieldClassName ?? string.Empty, GetControlDisabled(isDisabled),
                                     GetControlValidate(validate)));

            // Caller-supplied extra options come first and are never preselected. Their text and
            // value are inserted without encoding.
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>",
                       item.Text, item.Value);
                }
            }
            // Options beyond the extra ones come from GetEnumItemList for the enum and optional
            // template id. A null result or a TotalCount of 0 adds none.
            var list = CrmCommonWidgets.GetEnumItemList(enumType,coTemplateId);
            if (list != null && list.TotalCount > 0)
            {
                foreach (var item in list.List)
                {
                    string backgroundColor = "";
                    if (item.Type == EnumType.Tag)
                    {
                        // Tag items whose Params contain a Color get a custom backgroundColor
                        // attribute on their option. Other items get none.
                        backgroundColor = item.Params != null && item.Params.ContainsKey("Color") ? "backgroundColor=\"" + item.Params["Color"] + "\"" : "";
                    }
                    // The default matches either the item ID or its Name, so a stored name still
                    // selects correctly. Every matching item is marked selected.
                    if (defaultVal == item.ID || defaultVal == item.Name)
                    {
                        sbHtml.AppendFormat(
                         "<option value=\"{1}\" selected {2}>{0}</option>",
                         item.Name, item.ID, backgroundColor);
                    }
                    else
                    {
                    sbHtml.AppendFormat(
                         "<option value=\"{1}\" {2}>{0}</option>",
                         item.Name, item.ID, backgroundColor);
                    }
                }
            }
            sbHtml.Append("</select>");
            return sbHtml.ToString();
        }

        #endregion

        #region 命名枚举
        /// <summary>
        /// 渲染命名枚举的可编辑输入框
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="title"></param>
        /// <param name="fieldName"></param>
        /// <param name="defaultVal"></param>
        /// <param name="annexList"></param>
        /// <param name="validate"></param>
        /// <param name="isDisabled"></param>
        /// <param name="isSecrecy"></param>
        /// <param name="labelclassName"></param>
        /// <param name="fieldClassName"></param>
        /// <returns></returns>
        public static string RenderNamedEnumFiledHtml(Type enumType,
            string title, string fieldName, string defaultVal, List<ListItem> annexList, ValidateInfo validate = null, bool? isDisabled = null, bool? isSecrecy = null,
            string labelclassName = null,
            string fieldClassName = null)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.Append("<div class=\"input-group add-row-style\">");
            //渲染前面文字标题部分
            sbHtml.Append(string.Format("<div class=\"input-group-addon {0}\" id=\"{1}-addon\" >{2}</div>",
                labelclassName ?? string.Empty, fieldName, title));
            //渲染详细内容部分
            if (isSecrecy != null && isSecrecy.Value)
            {
                sbHtml.Append(GetControlSecrecyHtml(fieldName,
                    new List<ControlDataInfo>
                     {
                         new ControlDataInfo
                         {
                             Value = defaultVal,
                             Text = defaultVal
                         }
                     }, validate));
            }
            else
            {
                sbHtml.Append(CreateNamedEnumControl(enumType, fieldName, defaultVal, annexList, validate,
                    isDisabled, fieldClassName));
            }
            sbHtml.Append("</div>");
            return sbHtml.ToString();
        }

        /// <summary>
        /// 创建命名枚举的可编辑框
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="fieldName"></param>
        /// <param name="defaultVal"></param>
        /// <param name="annexList"></param>
        /// <param name="validate"></param>
        /// <param name="isDisabled"></param>
        /// <param name="fieldClassName"></param>
        /// <returns></returns>
        private static string CreateNamedEnumControl(Type enumType,
            string fieldName, string defaultVal, List<ListItem> annexList, ValidateInfo validate = null, bool? isDisabled = null,
            string fieldClassName = null)
        {
            StringBuilder sbHtml = new StringBuilder(512);
            sbHtml.Append(string.Format(
                                     "<select class=\"form-control {1}\" id=\"{0}\" name=\"{0}\" {2} {3}>",
                                     fieldName, fieldClassName ?? string.Empty, GetControlDisabled(isDisabled),
                                     GetControlValidate(validate)));
            // Extra options are added first and unselected, the same as in the dynamic enum.
            if (annexList != null && annexList.Count > 0)
            {
                foreach (var item in annexList)
                {
                    sbHtml.AppendFormat("<option value=\"{1}\">{0}</option>",
                       item.Text, item.Value);
                }
            }
            // GetValues and GetNames both return members sorted by value, so index i pairs a name
            // with its value.
            var enumValues = Enum.GetValues(enumType);
            var enumChsNames = EnumNameConvert.GetNamedEnumNameDict(enumType);
            // With no display-name dictionary, no enum options are rendered and only the extra
            // options remain.
            if (enumChsNames != null && enumChsNames.Count > 0)
            {
                var itemNames = Enum.GetNames(enumType);
                // Casting the value array to int[] relies on the enum's underlying type being int.
                var itemValues = (int[])enumValues;
                string tmpVal = string.Empty;
                if (defaultVal != null)
                {
                    tmpVal = defaultVal;
                }
                string tmpName = string.Empty;
                for (int i = 0; i < itemNames.Length; i++)
                {
                    tmpName = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, itemNames[i]), enumChsNames);
                    // The default is matched against the member name, not its number or display
                    // name, and the option value is the integer. For Status { Open = 1 } and
                    // defaultVal "Open", the output is <option value="1" selected >Open's display
                    // name</option>.
                    if (tmpVal == itemNames[i])
                    {
                        sbHtml.AppendFormat(
                       "<option value=\"{1}\" selected >{0}</option>",
                        tmpName, itemValues[i]);
                    }
                    else
                    {
                        sbHtml.AppendFormat(
                       "<option value=\"{1}\">{0}</option>",
                        tmpName, itemValues[i]);
                    }
                }
            }
            sbHtml.Append("</select>");
            return sbHtml.ToString();
        }

        #endregion

        #region 属性方式的



        /// <summary>
        /// 获取控件默认值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="flag">0:获取value值；1:获取text投入</param>
        /// <returns></returns>
        private static string GetControlValue(List<ControlDataInfo> value, int flag = 0)
        {
            // A null or empty list yields no attribute at all, so the element renders without
            // value.
            if (value == null || value.Count == 0)
            {
                return string.Empty;
            }
            return GetControlValue(value[0], flag);
        }

        /// <summary>
        /// 获取控件默认值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="flag">0:获取value值；1:获取text投入</param>
        /// <returns></returns>
        private static string GetControlValue(ControlDataInfo value, int flag = 0)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Returns a whole attribute with a leading space: flag 0 uses Value and any other flag
            // uses Text, encoded. Value "a&b" gives ` value="a&amp;b"`.
            return string.Format(" value=\"{0}\"", System.Web.HttpUtility.HtmlEncode(flag == 0 ? value.Value : value.Text));
        }

        /// <summary>
        /// 获取控件只读状态
        /// </summary>
        /// <param name="IsReadonly"></param>
        /// <returns></returns>
        private static string GetControlReadonly(bool? IsReadonly)
        {
            // Each of these attribute helpers returns its text with a leading space, or an empty
            // string, so the format strings can place them side by side without separators.
            if (IsReadonly != null && IsReadonly.Value)
            {
                return " readonly=\"readonly\"";

            }
            return string.Empty;
        }

        /// <summary>
        /// 获取控件可编辑状态
        /// </summary>
        /// <param name="IsDisabled"></param>
        /// <returns></returns>
        private static string GetControlDisabled(bool? IsDisabled)
        {
            if (IsDisabled != null && IsDisabled.Value)
            {
                return " disabled=\"disabled\"";

            }
            return string.Empty;
        }

        /// <summary>
        /// Returns a class fragment, not an attribute. It is appended to "checkbox" or "radio" to
        /// give "checkbox disabled".
        /// </summary>
        private static string GetControlDisabledClass(bool? IsDisabled)
        {
            if (IsDisabled != null && IsDisabled.Value)
            {
                return " disabled";

            }
            return string.Empty;
        }

        /// <summary>
        /// 获取控件是否选中
        /// </summary>
        /// <param name="IsChecked"></param>
        /// <returns></returns>
        private static string GetControlChecked(bool? IsChecked)
        {
            if (IsChecked != null && IsChecked.Value)
            {
                // Null or false yields nothing, so an item with Selected unset renders unchecked.
                return " checked=\"checked\" ";
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取placeholder
        /// </summary>
        /// <param name="placeholder"></param>
        /// <returns></returns>
        private static string GetControlplaceholder(string placeholder)
        {
            // Blank or whitespace placeholders are left out. Other placeholders are inserted as
            // given, padded with spaces.
            if (string.IsNullOrWhiteSpace(placeholder))
            {
                return string.Empty;
            }
            return string.Format(" placeholder=\"{0}\" ", placeholder);
        }

        /// <summary>
        /// 获取选中
        /// </summary>
        /// <param name="IsSelected"></param>
        /// <returns></returns>
        private static string GetControlSelected(bool? IsSelected)
        {
            if (IsSelected != null && IsSelected.Value)
            {
                return " selected=\"selected\"";

            }
            return string.Empty;
        }

        /// <summary>
        /// 获取保密状态
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="defaultDataList"></param>
        /// <param name="validate"></param>
        /// <returns></returns>
        private static string GetControlSecrecyHtml(string controlId, List<ControlDataInfo> defaultDataList, ValidateInfo validate)
        {
            // The real value stays in a hidden input with both id and name set to controlId, so a
            // masked field still posts its value. The mask is all the user sees.
            return string.Format("<span>*****</span><input type=\"hidden\" id=\"{0}\" name=\"{0}\" {1} {2}>", controlId, GetControlValidate(validate), GetControlValue(defaultDataList));
        }

        /// <summary>
        /// 获取验证
        /// </summary>
        /// <param name="validate"></param>
        /// <returns></returns>
        public static string GetControlValidate(ValidateInfo validate)
        {
            // A null ValidateInfo turns validation off for the element. Otherwise validate="on"
            // always leads the list.
            if (validate == null)
            {
                return string.Empty;
            }
            List<string> lstAttribute = new List<string>();
            lstAttribute.Add("validate=\"on\"");
            // Each public property becomes an attribute when its value is non-null and not blank.
            // Both the name and the value are lowercased, so Required=true and MaxLength=50 give
            // validate="on" required="true" maxlength="50". Reflection does not guarantee the
            // order of the properties.
            var properties = validate.GetType().GetProperties();
            object tmp;
            foreach (var property in properties)
            {
                tmp = property.GetValue(validate, null);
                if (tmp != null && !string.IsNullOrWhiteSpace(tmp.ToString()))
                {
                    lstAttribute.Add(string.Format("{0}=\"{1}\"", property.Name.ToLower(), tmp.ToString().ToLower()));
                }
            }
            return string.Join(" ", lstAttribute);
        }

        #endregion

        #region 时间控件
        /// <summary>
        /// 创建时间控件
        /// </summary>
        /// <param name="page"></param>
        /// <param name="controlId"></param>
        /// <param name="fieldType"></param>
        /// <param name="placeholder"></param>
        /// <param name="fieldClass"></param>
        /// <param name="defaultDataList"></param>
        /// <param name="isDisabled"></param>
        /// <param name="validate"></param>
        /// <returns></returns>
        private static string GetDateTimeControlHtml(WebViewPage page, string controlId, FormFieldShowType fieldType, string placeholder = null, string fieldClass = null, List<ControlDataInfo> defaultDataList = null, bool? isDisabled = null, ValidateInfo validate = null)
        {
            // The input is always readonly, so the date is entered through the picker and not by
            // typing. The button id is "{id}_button", which the script binds to open the picker.
            var html = string.Format("<div><div class=\"input-group\"><input id=\"{1}\" name=\"{1}\" type=\"text\" class=\"form-control {0}\" {2} {3} {4} {5} {6} /><span class=\"input-group-btn\"><button id=\"{1}_button\" name=\"{1}_button\" class=\"btn btn-default btn-date-select iconfont icon-rili\" type=\"button\">&nbsp;</button></span></div></div>",
                   fieldClass ?? string.Empty, controlId, GetControlplaceholder(placeholder), GetControlValue(defaultDataList), GetControlReadonly(true), GetControlDisabled(isDisabled), GetControlValidate(validate));
            string strScript = "";
            // A disabled field keeps its value and button, but no picker is attached.
            if (!isDisabled.HasValue || (isDisabled.HasValue && isDisabled.Value == false))
            {
                switch (fieldType)
                {
                    case FormFieldShowType.ShortTimeInput:
                        // Each control gets its own options variable named "{id}_optDateTime", so
                        // controlId must also be a valid JavaScript identifier. The picker uses
                        // the time preset.
                        strScript = string.Format(@"
                            var {0}_optDateTime = $.extend({{preset : 'time'}}, {{}});
                            $('#{0}').mobiscroll({0}_optDateTime).time({0}_optDateTime);
                            $('#{0}_button').click(function(){{
                                $('#{0}').mobiscroll('show');
                            }});
                        ", controlId);

                        break;
                    case FormFieldShowType.DateTimeInput:
                        // Uses the datetime preset and wires the button to open the picker, as the
                        // time case does.
                        strScript = string.Format(@"
		  	                var {0}_optDateTime = $.extend({{preset : 'datetime'}}, {{}});
		                    $('#{0}').mobiscroll({0}_optDateTime).datetime({0}_optDateTime);
                            $('#{0}_button').click(function(){{
                                $('#{0}').mobiscroll('show');
                            }});
                        ", controlId);
                        break;
                    case FormFieldShowType.ShortDateInput:
                    case FormFieldShowType.DateInput:
                    default:
                        // Date and every other type not handled above fall back to the date
                        // preset.
                        strScript = string.Format(@"
                            var {0}_optDateTime = $.extend({{preset : 'date'}}, {{}});
                            $('#{0}').mobiscroll({0}_optDateTime).date({0}_optDateTime);
                            $('#{0}_button').click(function(){{
                                $('#{0}').mobiscroll('show');
                            }});
                        ", controlId);

                        break;

                }
                CrmCommonWidgetsScriptCache.AppendScript(page, strScript, false);
            }

            return html;
        }
        #endregion
        /// <summary>
        /// 多行文本编辑组件
        /// </summary>
        /// <param name="hepler"></param>
        /// <param name="cfg"></param>
        public static void RenderMultiLineEditor(this HtmlHelper hepler, BSMultiLineEditorConfig cfg)
        {
            // Writes the partial view, with cfg as its model, straight to the output of the view
            // being rendered. That is why this helper returns nothing, unlike the string-returning
            // renderers above.
            hepler.RenderPartial("~/views/BSClientcontrol/MultilineEditor.cshtml", cfg);
        }

    }
}
