#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using System.Web.WebPages.Html;
    
    #line 28 "..\..\Views\Plug_QYHInterunitCircle\CircleTopicDetail.cshtml"
    using ZalvoLio.Business;
    
    #line default
    #line hidden
    
    #line 34 "..\..\Views\Plug_QYHInterunitCircle\CircleTopicDetail.cshtml"
    using ZalvoLio.Common.Util;
    
    #line default
    #line hidden
    
    #line 29 "..\..\Views\Plug_QYHInterunitCircle\CircleTopicDetail.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    #line 30 "..\..\Views\Plug_QYHInterunitCircle\CircleTopicDetail.cshtml"
    
    #line default
    #line hidden
    
    #line 31 "..\..\Views\Plug_QYHInterunitCircle\CircleTopicDetail.cshtml"
    using ZalvoLio.Model;
    
    #line default
    #line hidden
    
    #line 35 "..\..\Views\Plug_QYHInterunitCircle\CircleTopicDetail.cshtml"
    
    #line default
    #line hidden
    
    #line 36 "..\..\Views\Plug_QYHInterunitCircle\CircleTopicDetail.cshtml"
    using ZalvoLio.Web;
    using ResourceRef = ZalvoLio.Common.Web.ResourceRef;
    using UIModuleType = ZalvoLio.Common.Web.UIModuleType;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/CircleTopicDetail.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_CircleTopicDetail_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
#line hidden
        public _Views_Plug_QYHInterunitCircle_CircleTopicDetail_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 1 "..\..\Views\Plug_QYHInterunitCircle\CircleTopicDetail.cshtml"
  
    ViewBag.Title = "发文审批文章详情";
    Layout = "~/Views/Shared/LayoutBase.cshtml";

    ResourceRef.IncludeUIModule(this, default(UIModuleType), UIModuleType.HelperModule, UIModuleType.Calendar, UIModuleType.YUI);

    var topicinfo = (BbsTopicInfo)ViewBag.TopicInfo;
    var columnInfo = (BbsCategoryInfo)ViewBag.ColumnInfo;
    var annexList = (List<AnnexInfo>)ViewBag.AnnexList;

    var subject= columnInfo.Name.Replace("'", "\\'");

    var img = new List<AnnexInfo>();
    var other = new List<AnnexInfo>();
    if (annexList != null && annexList.Count > 0) {
        annexList.ForEach(item=> {
            if(ViewHelper.hasOpenAnnexPicture(item.ExtName))
                img.Add(item);
            else
                other.Add(item);
        });     
    }


            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            DefineSection("Style", () => {

WriteLiteral("\r\n    ");

Write(Html.Raw(ResourceRef.StyleFile("css/{theme}/topicdetail-1.0.css")));

WriteLiteral("\r\n\r\n    <style type=\"text/css\">\r\n     .bbs-function-icon1 {\r\n        display:inline;\r\n" +
"        padding: 8px 8px 8px 18px;\r\n        margin:0 0 0 0;\r\n        \r\n    }\r\n    #annexPic a:link\r\n" +
"    {\r\n        text-decoration:none;    \r\n    }\r\n    </style>\r\n");

            });

WriteLiteral("\r\n");

            DefineSection("Body", () => {

WriteLiteral("\r\n    <div class=\"details\">\r\n        <div class=\"details-topfunc\">        \r\n            <ul class=\"details-topfunc-ul\">\r\n" +
"                <li class=\"details-topfunc-li\">\r\n                    ");

Write(Html.Raw(RightHelper.OutputDetailsButtonWithIcon("link_delete", "删除", "", true)));

WriteLiteral("\r\n                </li>   \r\n                <li class=\"details-topfunc-li\">\r\n                    ");

Write(Html.Raw(RightHelper.OutputDetailsButtonWithIcon("link_check", "审批", "", enabled: (topicinfo.ApproveStatus == ApproveStatusType.Appried))));

WriteLiteral("\r\n                </li>\r\n            </ul>\r\n        </div>\r\n        \r\n" +
"        <div style=\"overflow:auto; margin-top: 5px;\">\r\n            <div class=\"content-list-item\">\r\n\r\n" +
"                <div style=\" margin-top:5px;\">\r\n                    <div style=\"border-bottom: 1px solid #E3E7EA;\">\r\n");

                if (topicinfo.CircleStyle != null) {
                    for(var i = 0;i < topicinfo.CircleStyle.Count; i ++) {

WriteLiteral("                                <div style=\"height: 30px; line-height: 30px; background-color: #f2f4f9;color: #a2aeb5; margin: 5px; border-radius: 10px;padding-left: 10px;\">\r\n" +
"                                    ");

Write(topicinfo.CircleStyleName[i]);

WriteLiteral("\r\n                                </div>\r\n");

                    }
                }

WriteLiteral("                    </div>\r\n                </div>\r\n\r\n                <div class=\"content-list-item-header\">\r\n" +
"                    <table class=\"content-list-item-table\">\r\n                        <tr>\r\n" +
"                            <td style=\"width:5px;color:#999;\" rowspan=\"2\"></td>\r\n" +
"                            <td style=\" width:1px;\">\r\n                                <span class=\"topicicon icon_bbs_title1\"></span>\r\n" +
"                            </td>\r\n                            <td class=\"content-list-item-col1\">\r\n" +
"                                主题：<span class=\"content-list-item-title\">");

Write(topicinfo.Subject);

WriteLiteral("</span>\r\n                                <span id=\"star\"></span>\r\n                            </td>\r\n" +
"                            <td class=\"content-list-item-col2\"></td>\r\n                        </tr>\r\n" +
"                        <tr>\r\n                            <td></td>\r\n                            <td class=\"content-list-item-col1\">\r\n" +
"                                作者：");

Write(topicinfo.CreatorName);

WriteLiteral("\r\n                            </td>\r\n                            <td class=\"content-list-item-col2 time-ip-font\">\r\n" +
"                                <span class=\"content-list-item-publishtime\">\r\n                                    ");

                string publishInfo;
                if (topicinfo.ModifyDate != null && topicinfo.ModifyDate.Value != topicinfo.CreateDate.Value)
                    publishInfo = topicinfo.EditorName + " 修改于：" + topicinfo.ModifyDate.Value.ToCRMDateTime();
                else
                    publishInfo = "发表时间：" + (topicinfo.CreateDate.HasValue ? topicinfo.CreateDate.Value.ToCRMDateTime() : null);

Write(publishInfo);

WriteLiteral("\r\n                                </span>\r\n                                IP：");

Write(string.IsNullOrWhiteSpace(topicinfo.CreatorIP) ? "未知" : topicinfo.CreatorIP);

WriteLiteral("\r\n                            </td>\r\n                        </tr>\r\n                    </table>\r\n                </div>\r\n \r\n" +
"                <div class=\"content-list-item-body\">\r\n");

                if (topicinfo.UseOfficeControl) {

WriteLiteral("                    <iframe id=\"if_office_iframe\" name=\"if_office_iframe\" style=\"width: 100%;\" frameborder=\"0\" scrolling=\"no\"  allowtransparency=\"true\"");

WriteAttribute("src", Tuple.Create(" src=\"", 4847), Tuple.Create("\"", 4960),
    Tuple.Create(Tuple.Create("", 4853), Tuple.Create<System.Object, System.Int32>(ResourceRef.Url("~/UploadFolder/Html/" + topicinfo.HtmlFilePhyPath + "?_thisDate=" + DateTime.Now.ToLocalTime()), 4853), false));

WriteLiteral("></iframe>\r\n");

                } else {
                    if (topicinfo.IsReplayTopic || topicinfo.FormId == null || topicinfo.FormId == 0) {

Write(Html.Raw(ViewHelper.LocalImageDecode(topicinfo.Description)));

                    } else {

WriteLiteral("                    <iframe");

WriteAttribute("id", Tuple.Create(" id=\"", 5287), Tuple.Create("\"", 5319),
    Tuple.Create(Tuple.Create("", 5292), Tuple.Create("if_Form_", 5292), true),
    Tuple.Create(Tuple.Create("", 5300), Tuple.Create<System.Object, System.Int32>(topicinfo.TypeID, 5300), false));

WriteAttribute("name", Tuple.Create(" name=\"", 5320), Tuple.Create("\"", 5354),
    Tuple.Create(Tuple.Create("", 5327), Tuple.Create("if_Form_", 5327), true),
    Tuple.Create(Tuple.Create("", 5335), Tuple.Create<System.Object, System.Int32>(topicinfo.TypeID, 5335), false));

WriteLiteral(" style=\"width:100%;\" frameborder=\"0\" scrolling=\"no\"  allowtransparency=\"true\"></iframe>\r\n");

                    }
                }

WriteLiteral("\r\n");

                if (img.Count > 0) {

WriteLiteral("                    <div id=\"annexPic\">\r\n");

                    for(var i = 0;i < img.Count; i++) {
                        var item = img[i];
                        if (ViewHelper.hasOpenAnnexPicture(item.ExtName))
                        {

WriteLiteral("                                <a");

WriteAttribute("rel", Tuple.Create(" rel=\"", 5816), Tuple.Create("\"", 5851),
    Tuple.Create(Tuple.Create("", 5822), Tuple.Create("annex_pic_", 5822), true),
    Tuple.Create(Tuple.Create("", 5832), Tuple.Create<System.Object, System.Int32>(topicinfo.TypeID, 5832), false));

WriteAttribute("href", Tuple.Create(" href=\"", 5852), Tuple.Create("\"", 5942),
    Tuple.Create(Tuple.Create("", 5859), Tuple.Create<System.Object, System.Int32>(ResourceRef.Url(item.FilePath.StartsWith("~") ? item.FilePath : ("~" + item.FilePath)), 5859), false));

WriteAttribute("zOpen", Tuple.Create(" zOpen=\"", 5943), Tuple.Create("\"", 6023),
    Tuple.Create(Tuple.Create("", 5951), Tuple.Create<System.Object, System.Int32>(ResourceRef.Url("~/Common/AnnexDownload/" + item.Id), 5951), false),
    Tuple.Create(Tuple.Create("", 6004), Tuple.Create("/?isDirectOpen=true", 6004), true));

WriteLiteral(">\r\n                                    <img style=\"margin-left:5px; margin-top:5px; border:0px;\"");

WriteAttribute("title", Tuple.Create(" title=\"", 6120), Tuple.Create("\"", 6142),
    Tuple.Create(Tuple.Create("", 6128), Tuple.Create<System.Object, System.Int32>(item.FileName, 6128), false));

WriteAttribute("alt", Tuple.Create(" alt=\"", 6143), Tuple.Create("\"", 6163),
    Tuple.Create(Tuple.Create("", 6149), Tuple.Create<System.Object, System.Int32>(item.FileName, 6149), false));

WriteAttribute("src", Tuple.Create(" src=\"", 6164), Tuple.Create("\"", 6266),
    Tuple.Create(Tuple.Create("", 6170), Tuple.Create<System.Object, System.Int32>(ResourceRef.Url("~/Common/PictureViewCutCustorm/?width=140&height=100&picurl=" + item.FilePath), 6170), false));

WriteLiteral(" />\r\n                                </a>\r\n");

                        }
                    }

WriteLiteral("                    </div>\r\n");

                }

WriteLiteral("                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n");

            });

WriteLiteral("\r\n");

            DefineSection("Script", () => {

WriteLiteral("\r\n    <script type=\"text/javascript\">\r\n    var msgBox = top.crm.widgets.MessageBox;\r\n\r\n" +
"    $(function() {        \r\n        $('#link_check').click(function () {\r\n            top.crm.widgets.Dialog.showModal({\r\n" +
"                url: convertUrl('~/Plug_QYHInterunitCircle/CircleApprovalOperation/?typeId=");

Write(topicinfo.TypeID);

WriteLiteral("'),\r\n                title: '社区文章审批',maximized: false,titleCloseBtCallback: false,width: 600,height: 400,args:null,parent: window,callback: 'reloadParent'\r\n" +
"            });\r\n        });\r\n        \r\n        $('#link_delete').click(function () {\r\n" +
"            msgBox.okcancel('确定要删除社区文章吗？', '删除确认', function(){\r\n" +
"                msgBox.waitBox('正在删除，请稍等...', 100000);\r\n                $.post('");

Write(ResourceRef.Url("~/CompanyPlatform/TopicRemove/"));

WriteLiteral("', {typeId:'");

Write(topicinfo.TypeID);

WriteLiteral("',parentTypeId:'");

Write(topicinfo.ParentTypeID);

WriteLiteral("',isReplay:false},function(res) {\r\n                    msgBox.closeWaitbox();\r\n                    if (res.error)\r\n" +
"                        msgBox.error(res.error.message, '操作错误');\r\n                     else \r\n" +
"                        reloadParent();\r\n                }, 'json');\r\n            });\r\n        });\r\n\r\n" +
"        var formf = $('#if_Form_");

Write(topicinfo.TypeID);

WriteLiteral("');\r\n        if (formf.length > 0) {\r\n            formf.attr('src', '");

Write(ResourceRef.Url("~/Common/FormModeObjectDetail/"));

WriteLiteral("?objecttypeid=");

Write(topicinfo.TypeID);

WriteLiteral("&fieldtype=");

Write(FormFieldType.Base);

WriteLiteral("&datatype=");

Write(FormDataType.BBS);

WriteLiteral("&formid=");

Write(topicinfo.FormId);

WriteLiteral("&frame=if_Form_");

Write(topicinfo.TypeID);

WriteLiteral("&repeatx=true&nocopy=");

Write(columnInfo.IsNoCopy.ToString().ToLower());

WriteLiteral("');\r\n        }\r\n    });\r\n\r\n    function reloadParent() {\r\n        if ($.isFunction(parent.reloadLst))\r\n" +
"            parent.reloadLst(true);\r\n    }\r\n\r\n    //图片点击后直接查看大图\r\n    $(document).ready(function () {\r\n" +
"        if(parent.isShowFancyPic){//如果在弹出的窗口中查看的文章详情，isShowFancyPic变量是放在coBbsDetails页面中，这个值就为true能正常的查看图片，否则不能这样查看图片（主要是查看图片控件大小是根据父窗口大小来调整的）\r\n" +
"            $(\"a[rel^=annex_pic_]\").fancybox({\r\n                'transitionIn': 'elastic',\r\n" +
"                'transitionOut': 'elastic',\r\n                'titlePosition': 'over',\r\n" +
"                'titleFormat': function (title, currentArray, currentIndex, currentOpts) {\r\n" +
"                    return '<span id=\"fancybox-title-over\">' + (currentIndex + 1) + ' / ' + currentArray.length + (title.length ? ' &nbsp; ' + title : '') + '</span>';\r\n" +
"                }\r\n            });//end $(\"a[rel^=annex_pic_]\").fancybox\r\n        }else{\r\n" +
"            $.each($('a[rel^=annex_pic_]'), function (index, item) {//只能用原来的图片查看方式\r\n" +
"                $(this).attr('href',$(this).attr('zOpen')).attr('target','_blank').removeAttr('zOpen').removeAttr('rel');\r\n" +
"            });\r\n        }\r\n    });\r\n    </script>\r\n");

            });
        }
    }
}
#pragma warning restore 1591
