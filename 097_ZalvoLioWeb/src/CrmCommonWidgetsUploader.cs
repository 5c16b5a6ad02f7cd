/*
 * Builds HTML strings for an attachment list with an upload control, which are returned to an MVC
 * view for output. Both overloads first queue a CSS block and a client script on the page through
 * CrmCommonWidgets, then walk the AnnexInfo list and build one table row per attachment. The first
 * overload uses fixed element ids and opens a crm.widgets.Uploader dialog whose size and extension
 * limits come from AnnexConfigInfo. The second prefixes every element with a caller-chosen id and
 * declares a client object of that name that tracks new uploads and removals. In both, isCopyAnnex
 * makes rows link to TempPath instead of to the stored attachment Id.
 */
using System;
using System.Text;
using System.Web;
using ZalvoLio.Common.UIControls;
using ZalvoLio.Model;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Web
{
    /// <summary>
    /// 这是带有上传附件类的通用类
    /// </summary>
    public static class CrmCommonWidgetsUploader
    {
        /// <summary>
        /// 呈现附件列表和上传按钮
        /// </summary>
        /// <param name="page"></param>
        /// <param name="allowEditList">能删除已上传的附件，可选参数，默认能删除。</param>
        /// <param name="isCopyAnnex">如果是Add模式下，复制记录中的附件</param>
        /// <returns></returns>
        public static string RenderAnnexListAndButton(WebViewPage page, List<AnnexInfo> lst,
            string uploadDlgTitle = "", bool allowEditList = true, bool isCopyAnnex = false)
        {
            // This overload depends on fixed ids (#annex, #annex-table, #btUpload) that are shared
            // by the styles, the script and the returned markup. The styles are queued on the page
            // rather than written into the returned string.
            ZalvoLio.Common.UIControls.CrmCommonWidgets.AppendStyleToCache(
                page,
                @"
                #annex-table{ width:100%; border-collapse:collapse; table-layout:fixed; }
                #annex-table td{ padding:3px; line-height:1em; background-color:#fff;border:1px solid #ddd; }
                #annex-table thead td{ font-weight:bold; background-color:#ccc; }
                #annex-empty { text-align:center; border:1px solid #cce4ed; background: #e7f8ff;color:#0766b5; font-size:12px; padding:10px; }
                #annex-buttons { margin-bottom:5px; }
                .annex-tdhidden { overflow:hidden;}
                
            ");
            // The maximum size and the allowed extensions are read from system configuration. They
            // are written straight into the script, the size as a bare number and the extensions
            // as a single-quoted string.
            AnnexConfigInfo sysInfo = SystemConfigManager.Create<AnnexConfigInfo>();
            // The handler sits on document.body and checks the target's id, so it reacts to
            // #btUpload no matter when the returned markup is inserted. Single quotes in the title
            // are backslash-escaped because the title sits inside a single-quoted JavaScript
            // string. The dialog reports back through a callback named uploadAnnex_cb.
            ZalvoLio.Common.UIControls.CrmCommonWidgets.AppendScriptToCache(
               page,
               @"
                $(document.body).click(function(e){
                    if(e.target.id==='btUpload'){
                        new crm.widgets.Uploader({fileMaxSize: " + sysInfo.UploadFileMaxSize + @",fileExtType: '" + sysInfo.UploadFileExtType + @"'}).showDlg('" + uploadDlgTitle.Replace("'", "\\'") + @"', 'uploadAnnex_cb');
                    }
                });
            ");


            StringBuilder sbHtml = new StringBuilder(512);
            // annexCount records how many attachments are listed, or 0 when lst is null; a list of
            // three gives annexCount="3". The wrapper starts with display:none.
            sbHtml.Append("<div id=\"annex\" annexCount=\"" + (lst != null ? lst.Count : 0) + "\" style=\"display:none\">");

            // The #btUpload button is emitted only when editing is allowed; without it, the body
            // click handler never matches anything.
            if (allowEditList)
            {
                sbHtml.Append("<div id=\"annex-buttons\">");
                sbHtml.Append("<input type=\"button\" id=\"btUpload\" value=\"添加附件\" class=\"bt75\" />");
                sbHtml.Append("</div>");
            }

            // A null or empty list produces the #annex-empty notice instead of a table.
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

                for (int i = 0; i < lst.Count; i++)
                {
                    AnnexInfo annexInfo = lst[i];

                    // Copied attachments carry TempPath as url and no annexID, while stored ones
                    // carry FilePath and their Id. Row ids use the zero-based index, so the third
                    // item becomes annex_tr_2.
                    if (isCopyAnnex)
                    {
                        sbHtml.Append("<tr id=\"annex_tr_" + i + "\" url=\"" + HttpUtility.HtmlAttributeEncode(annexInfo.TempPath) + "\">");
                    }
                    else
                    {
                        sbHtml.Append("<tr id=\"annex_tr_" + i + "\" url=\"" + HttpUtility.HtmlAttributeEncode(annexInfo.FilePath) + "\" annexID=\"" + annexInfo.Id + "\">");
                    }

                    // The shown number is one-based: index 0 displays "1.".
                    sbHtml.Append("<td class=\"w50px\">" + (i + 1) + ".</td>");
                    sbHtml.Append("<td class=\"wauto annex-tdhidden\" title=\"" + HttpUtility.HtmlAttributeEncode(annexInfo.FileName) + "\">" + HttpUtility.HtmlEncode(annexInfo.FileName) + "</td>");
                    sbHtml.Append("<td class=\"w80px center\">" + ViewHelper.GetFileSizeString(annexInfo.FileSize) + "</td>");
                    // UploadTime is read through .Value, so every AnnexInfo passed in must have an
                    // upload time set.
                    sbHtml.Append("<td class=\"w140px center\">" + annexInfo.UploadTime.Value.ToString("yyyy-MM-dd HH:mm:ss") + "</td>");

                    // A copied attachment links to its temporary file URL. A stored one goes
                    // through the AnnexDownload route with its Id.
                    if (isCopyAnnex)
                    {
                        sbHtml.Append("<td class=\"w80px center\"><a target=\"_blank\" href=\"" + HttpUtility.HtmlAttributeEncode(ResourceRef.Url(annexInfo.TempPath)) + "\">下载</a>");
                    }
                    else
                    {
                        sbHtml.Append("<td class=\"w80px center\"><a target=\"_blank\" href=\"" + ResourceRef.Url("~/Common/AnnexDownload/" + annexInfo.Id) + "\">下载</a>");
                    }

                    if (allowEditList)
                    {
                        // removeAnnex receives the row index and then either undefined, for copied
                        // rows that carry no annexID, or the stored Id.
                        if (isCopyAnnex)
                        {
                            sbHtml.Append(" <a href=\"javascript:removeAnnex(" + i + ",undefined)\">删除</a>");
                        }
                        else
                        {
                            sbHtml.Append(" <a href=\"javascript:removeAnnex(" + i + "," + annexInfo.Id + ")\">删除</a>");
                        }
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
            // This closes the #annex wrapper in both the table branch and the empty branch.
            sbHtml.Append("</div>");

            return sbHtml.ToString();
        }


        /// <summary>
        /// 呈现附件列表和上传按钮
        /// </summary>
        /// <param name="page"></param>
        /// <param name="allowEditList">能删除已上传的附件，可选参数，默认能删除；如果是false则只显示附件列表，不能编辑和删除</param>
        /// <param name="id">附件区域Id</param>
        /// <returns></returns>
        public static string RenderAnnexListAndButton(WebViewPage page, string id, List<AnnexInfo> lst, string uploadDlgTitle = "", bool allowEditList = true, bool isCopyAnnex = false, string annexClass = "")
        {
            // Here every element id is prefixed with the id argument and the styles rely only on
            // classes. Markup from separate calls therefore stays apart as long as each id
            // differs.
            ZalvoLio.Common.UIControls.CrmCommonWidgets.AppendStyleToCache(
               page,
                @"
                .annex-title
                {
                    padding: 5px 0 5px 5px;
                    border: 1px solid #D7DCE1;
                    background-color: #EDF3FA;
                    margin:0 5px 5px 5px;
                    font-size: 12px;
                    color: #325088;
                }
                .annex-button
                {
                    margin-left:5px;
                    width:16px;
                    height:18px;
                    float:left;
                }
            ");
            AnnexConfigInfo sysInfo = SystemConfigManager.Create<AnnexConfigInfo>();

            // string.Format puts id in place of {0} and turns the doubled braces into literal
            // JavaScript braces. For id "order", the plugin binds to #order_AnnexButton, rows go
            // into #order_AnnexTable, and a global variable named order is declared, so id must be
            // a valid JavaScript identifier. fileSelect adds a row with a progress cell for each
            // chosen file. uploadSuccess sets url, title and size on that row, fills in the upload
            // time and pushes a record into newAnnexLst. RemoveAnnex deletes row file{id}; a
            // string id is taken out of newAnnexLst, and any other id is pushed onto
            // deletedAnnexLst.
            ZalvoLio.Common.UIControls.CrmCommonWidgets.AppendScriptToCache(
                page,
           string.Format(@"
                <script type=""text/javascript"">
                    //
                    $(function(){{
                    $('#{0}_AnnexButton').annex({{
                        type: 2,
                        fileamount: 0,
                        button_padding_left: 5,
                        button_padding_top: 2,
                        button_width: '16',
                        button_height: '18',
                        button_image_url: '',
                        button_text:'',
                        fileSelect: function (files) {{
                            var html = [];
                            $.foreach_array(function (o) {{
                                html.push('<tr id=""file', o.id, '"">');
                                html.push('<td class=""w120px"">', o.name, '</td>');
                                html.push('<td class=""wauto""><div style=""width:0%; background-color:#4c8bf4;"" id=""file', o.id, 'pi"">0%</div></td>');
                                html.push('<td class=""w120px"">', getFileSize(o.size), '</td>');
                                html.push('<td class=""w120px"" id=""file_date', o.id, '""></td>');
                                html.push('<td class=""w60px""><a href=""javascript:{0}.RemoveAnnex(\'', o.id, '\')"">删除</a></td>')
                                html.push('</tr>');
                            }}, files);
                            $('#{0}_AnnexTable').append(html.join(''));
                        }},
                        uploadSuccess: function (file) {{
                            $('#file' + file.id).attr('url', file.url)
                                        .attr('title', file.name)
                                        .attr('size', file.size);
                            //$('#file' + file.id + 'pi').remove();
                            //

                            var upTime = $.uploadTime();
                            //
                            $('#file_date' + file.id).html(upTime);

                            //
                            {0}.newAnnexLst.push({{
                                FileId:file.id,
                                FileName:file.name,
                                TempPath:file.url,
                                ExtName:file.type,
                                FileSize:file.size,
                                UploadTime:upTime
                            }});

                        }}
                    }});
                    }});
                    //
                    var {0}={{
                        RemoveAnnex:function(id){{
                            $('#file'+id).remove();

                            if((typeof id)=='string'){{
                                
                                $.each({0}.newAnnexLst,function(index,item){{

                                    if(item.FileId==id){{
                                        
                                        {0}.newAnnexLst.splice(index,1);
                                        return false;
                                    }}
        
                                }});
                            }}
                            else{{
                                //
                                {0}.deletedAnnexLst.push(id);
                            }}
                            

                        }},
                        deletedAnnexLst:[],
                        newAnnexLst:[]
                    }}
                </script>
            ", id), true);


            StringBuilder sbHtml = new StringBuilder(512);
            // annexClass becomes the CSS class of the outer div and defaults to empty.
            sbHtml.AppendFormat("<div id=\"{0}_AnnexView\" class=\"{1}\">", id, annexClass);
            sbHtml.Append("<div class=\"annex-title\"><div style=\"float:left;\">附件</div>");
            // When editing is off, the #{id}_AnnexButton element and the delete links are left
            // out, so the list can only be viewed and downloaded.
            if (allowEditList)
            {
                sbHtml.AppendFormat("<div id=\"{0}_AnnexButton\" title=\"上传附件\" class=\"annex-button icon_uploadfile\"></div>", id);
            }
            sbHtml.Append("<div style=\" clear:both;\"></div></div>");
            // The table is emitted even for an empty list, because fileSelect appends rows for new
            // uploads into it.
            sbHtml.AppendFormat("<table cellpadding=\"0\" cellspacing=\"5\" border=\"0\" width=\"100%\" id=\"{0}_AnnexTable\">", id);

            if (lst != null && lst.Count > 0)
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    AnnexInfo annexInfo = lst[i];
                    // The row id file{Id} matches the selector that RemoveAnnex removes; Id 42
                    // gives file42.
                    sbHtml.AppendFormat("<tr id=\"file{0}\">", annexInfo.Id);
                    sbHtml.AppendFormat("<td class=\"wauto\">{0}</td>", HttpUtility.HtmlEncode(annexInfo.FileName));
                    sbHtml.AppendFormat("<td class=\"w120px\">{0}</td>", ViewHelper.GetFileSizeString(annexInfo.FileSize));
                    // The date is formatted by ToCRMDateTime. As in the other overload, UploadTime
                    // must have a value.
                    sbHtml.AppendFormat("<td class=\"w120px\">{0}</td>", CRMBusinessUtil.ToCRMDateTime(annexInfo.UploadTime.Value, false));
                    sbHtml.Append("<td class=\"w60px\">");
                    // Only the TempPath link is attribute-encoded here; the AnnexDownload link is
                    // built from the attachment Id.
                    sbHtml.AppendFormat("<a target=\"_blank\" href=\"{0}\">下载</a>", isCopyAnnex ? HttpUtility.HtmlAttributeEncode(ResourceRef.Url(annexInfo.TempPath)) : ResourceRef.Url("~/Common/AnnexDownload/" + annexInfo.Id));
                    if (allowEditList)
                    {
                        // Quoting the Id makes RemoveAnnex receive a string, so a copied row is
                        // looked up in newAnnexLst instead of being queued. The unquoted numeric
                        // Id of a stored attachment is pushed onto deletedAnnexLst.
                        if (isCopyAnnex)
                            sbHtml.AppendFormat(" <a href=\"javascript:{0}.RemoveAnnex('{1}')\">删除</a>", id, annexInfo.Id);
                        else
                            sbHtml.AppendFormat(" <a href=\"javascript:{0}.RemoveAnnex({1})\">删除</a>", id, annexInfo.Id);
                    }
                    sbHtml.Append("</td>");
                    sbHtml.Append("</tr>");
                }
            }

            sbHtml.Append("</table>");
            sbHtml.Append("</div>");

            return sbHtml.ToString();
        }
    }
}
