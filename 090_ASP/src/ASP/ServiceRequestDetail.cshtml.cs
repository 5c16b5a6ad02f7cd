#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using ZalvoLio;
    using ZalvoLio.Model;
    using ZalvoLio.Common;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Web;
    using ResourceRef = ZalvoLio.Common.Web.ResourceRef;
    using UIModuleType = ZalvoLio.Common.Web.UIModuleType;
    using System.Web.UI.HtmlControls;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ServiceRequestDetail.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_ServiceRequestDetail_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.LorleVik.ServiceRequestInfo>
    {
        public _Views_Plug_QYHInterunitCircle_ServiceRequestDetail_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 3 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
  
    ViewBag.Title = "服务请求详情";
    Layout = "~/Views/Shared/LayoutBase.cshtml";

            
            #line default
            #line hidden
            
            #line 9 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
  
    ResourceRef.IncludeUIModule(this, UIModuleType.Artdialog, UIModuleType.ProductModules, UIModuleType.Timeline, UIModuleType.Services, UIModuleType.Comment);

    var requestInfo = new List<ZalvoLio.Plugin.LorleVik.ServiceRequestInfo>();
    Model.AnnexList = (Model.AnnexList == null) ? new List<AnnexInfo>() : Model.AnnexList;
    requestInfo.Add(Model);

    ViewDataDictionary data = new ViewDataDictionary();
    data.Add("isOp", "false");

    var proceList = (ViewBag.ProgressList != null) ? (List<ZalvoLio.Plugin.LorleVik.ServiceRequestProgressInfo>)ViewBag.ProgressList : null;

    ZalvoLio.Plugin.LorleVik.ServiceRequestRightInfo serviceRequestRight = ViewBag.ServiceRequestRight;
    var serviceRequestConfig = (ZalvoLio.Plugin.LorleVik.ServiceRequestConfigInfo)ViewBag.ServiceRequestConfig;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n\r\n");

DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .details-tdcontent {\r\n            white-space: normal;\r\n            word-bre" +
"ak: break-all;\r\n            word-wrap: break-word;\r\n        }\r\n\r\n        .detai" +
"ls-th {\r\n            width: 100px;\r\n            text-align: right;\r\n          " +
"  background-color: #edf3fa;\r\n            padding: 3px;\r\n        }\r\n\r\n        " +
".details-topfunc-a {\r\n            padding: 0 10px;\r\n            border-right: 0;" +
"\r\n            display: inline-block;\r\n            background: none;\r\n        }" +
"\r\n\r\n        .viewport-m {\r\n            overflow: auto;\r\n            overflow-x" +
": hidden;\r\n        }\r\n\r\n        .request-proess {\r\n            font-size: 12p" +
"x;\r\n            margin-top: 20px;\r\n            margin-left: 10px;\r\n            " +
"margin-bottom: 10px;\r\n        }\r\n\r\n            .request-proess .proess {\r\n   " +
"             border-left: 1px solid #9EC8F7;\r\n                position: relative" +
";\r\n            }\r\n\r\n                .request-proess .proess .start-circle {\r\n " +
"                   width: 8px;\r\n                    height: 8px;\r\n               " +
"     background-color: white;\r\n                    text-align: center;\r\n       " +
"             border-radius: 100px;\r\n                    border: 1px #9EC8F7 soli" +
"d;\r\n                    position: absolute;\r\n                    top: 0;\r\n       " +
"             left: -5px;\r\n                }\r\n\r\n                .request-proess" +
" .proess .circle {\r\n                    width: 3px;\r\n                    height:" +
" 3px;\r\n                    background-color: #9EC8F7;\r\n                    bord" +
"er: 1px #9EC8F7 solid;\r\n                    color: white;\r\n                   " +
" text-align: center;\r\n                    border-radius: 100px;\r\n              " +
"      position: absolute;\r\n                    top: 5px;\r\n                    l" +
"eft: -3px;\r\n                }\r\n\r\n                .request-proess .proess .cont" +
"ent {\r\n                    margin-left: 15px;\r\n                    padding-bottom" +
": 15px;\r\n                }\r\n    </style>\r\n");

});

WriteLiteral("\r\n\r\n");

DefineSection("Body", () => {

WriteLiteral("\r\n\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n");

            
            #line 61 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
         if (Model.Status == ZalvoLio.Plugin.LorleVik.ServiceRequestStatusType.待提交 || (Model.Status == ZalvoLio.Plugin.LorleVik.ServiceRequestStatusType.Dispatching && Model.DistributionEmployeeTypeId == ViewBag.CurrentUser))
        {

            
            #line default
            #line hidden
WriteLiteral("            <div");

WriteLiteral(" class=\"details-topfunc\"");

WriteLiteral(" style=\"position:relative; height:25px\"");

WriteLiteral(">\r\n                <ul");

WriteLiteral(" class=\"details-topfunc-ul\"");

WriteLiteral(" style=\"height:25px\"");

WriteLiteral(">\r\n");

            
            #line 64 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                      
                    if (string.IsNullOrWhiteSpace(Model.ServiceTypeId) == false)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <li");

WriteLiteral(" class=\"details-topfunc-li\"");

WriteLiteral(" id=\"btnServiceDetail\"");

WriteLiteral(">");

            
            #line 67 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                             Write(Html.Raw(RightHelper.OutputDetailsButtonWithIcon("ServiceDetail", "查看服务单", "", true)));

            
            #line default
            #line hidden
WriteLiteral("</li>\r\n");

            
            #line 68 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                    }

            
            #line default
            #line hidden
WriteLiteral("                    ");

            
            #line 69 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                    if ((serviceRequestRight.OperationRight & 16) == 16 && (Model.CreatorTypeId == ViewBag.CurrentUser || Model.CurrentUserIsAssigner || Model.DistributionEmployeeTypeId == ViewBag.CurrentUser) || (serviceRequestRight.OperationRight & 32) == 32)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <li");

WriteLiteral(" class=\"details-topfunc-li\"");

WriteLiteral(" id=\"btnModify\"");

WriteLiteral(">");

                                             Write(Html.Raw(RightHelper.OutputDetailsButtonWithIcon("aEdit", "修改请求", "", true)));

WriteLiteral("</li>\r\n");

WriteLiteral("                        <li");

WriteLiteral(" class=\"details-topfunc-li\"");

WriteLiteral(" id=\"btnModifyField\"");

WriteLiteral(">");

                                             Write(Html.Raw(RightHelper.OutputDetailsButtonWithIcon("EditField", "设置服务部门、处理人", "", true)));

WriteLiteral("</li>\r\n");

                    }

WriteLiteral("                    ");

                    if ((serviceRequestRight.OperationRight & 512) == 512)
                    {

WriteLiteral("                        <li");

WriteLiteral(" class=\"details-topfunc-li\"");

WriteLiteral(" id=\"btnCancel\"");

WriteLiteral(">");

                                             Write(Html.Raw(RightHelper.OutputDetailsButtonWithIcon("CancelServiceRequest", "终止", "", true)));

WriteLiteral("</li>\r\n");

                    }

WriteLiteral("                    ");

                    if ((serviceRequestRight.OperationRight & 1024) == 1024)
                    {
                        if (serviceRequestConfig.ServiceRequestIsUseProgress)
                        {

WriteLiteral("                            <li");

WriteLiteral(" class=\"details-topfunc-li\"");

WriteLiteral(" id=\"btnProgress\"");

WriteLiteral(">");

                                                 Write(Html.Raw(RightHelper.OutputDetailsButtonWithIcon("ServiceRequestProgress", "诊断处理", "", true)));

WriteLiteral("</li>\r\n");

                        }
                        else
                        {

WriteLiteral("                            <li");

WriteLiteral(" class=\"details-topfunc-li\"");

WriteLiteral(" id=\"btnCompleted\"");

WriteLiteral(">");

                                                 Write(Html.Raw(RightHelper.OutputDetailsButtonWithIcon("CompletedServiceRequest", "完成", "", true)));

WriteLiteral("</li>\r\n");

                        }
                    }

WriteLiteral("                    ");

                    if ((serviceRequestRight.OperationRight & 64) == 64 && (Model.CreatorTypeId == ViewBag.CurrentUser || Model.CurrentUserIsAssigner || Model.DistributionEmployeeTypeId == ViewBag.CurrentUser) || (serviceRequestRight.OperationRight & 128) == 128)
                    {

WriteLiteral("                        <li");

WriteLiteral(" class=\"details-topfunc-li\"");

WriteLiteral(" id=\"btnRemove\"");

WriteLiteral(">");

                                             Write(Html.Raw(RightHelper.OutputDetailsButtonWithIcon("RemoveServiceRequest", "删除", "", true)));

WriteLiteral("</li>\r\n");

                    }

            
            #line default
            #line hidden
WriteLiteral("                </ul>\r\n            </div>\r\n");

            
            #line 73 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
        }

            
            #line default
            #line hidden
WriteLiteral("\r\n        <div");

WriteLiteral(" class=\"details-title\"");

WriteLiteral(">\r\n            <span");

WriteLiteral(" class=\"details-title-arrow\"");

WriteLiteral(">基本信息</span>\r\n        </div>\r\n\r\n");

            
            #line 78 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
        Html.RenderPartial("DistributionGenerate", requestInfo, data);

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n        <div");

WriteLiteral(" class=\"request-proess\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"proess\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"start-circle\"");

WriteLiteral("></div>\r\n                <div");

WriteLiteral(" class=\"content\"");

WriteLiteral(">\r\n");

            
            #line 84 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                           
                        if (Model.EvaluateDate.HasValue)
                        {

            
            #line default
            #line hidden
WriteLiteral("                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" id=\"evaluateDetail\"");

WriteLiteral(">查看服务评价</a>\r\n");

            
            #line 87 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                        }
                        else
                        {

                            
            #line default
            #line hidden
            
            #line 90 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                       if (Model.Status == ZalvoLio.Plugin.LorleVik.ServiceRequestStatusType.Completed && Model.CreatorTypeId == ViewBag.CurrentUser)
                        {

            
            #line default
            #line hidden
WriteLiteral("                            <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" id=\"evaluate\"");

WriteLiteral(">待评价</a>\r\n");

            
            #line 93 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                        }
                        else
                        {

            
            #line default
            #line hidden
WriteLiteral("                            <span>待评价</span>\r\n");

            
            #line 96 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                        }
                    }

            
            #line default
            #line hidden
WriteLiteral("                </div>\r\n            </div>\r\n");

            
            #line 100 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
             if (proceList != null && proceList.Count() > 0)
            {
                foreach (var progress in proceList)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" class=\"proess\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"circle\"");

WriteLiteral("></div>\r\n                        <div");

WriteLiteral(" class=\"content\"");

WriteLiteral(">\r\n");

            
            #line 106 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                           
                            if (progress.SourceType == ZalvoLio.Plugin.LorleVik.ServiceRequestProgressSourceType.InterunitReport)
                            {

            
            #line default
            #line hidden
WriteLiteral("                                <div>");

            
            #line 108 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                                Write(Html.Raw(ZalvoLio.Common.Util.StringExt.ClearLine(progress.Remark)));

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n");

WriteLiteral("                                <div>\r\n                                    <span");

WriteLiteral(" style=\" color:#cccccc;\"");

WriteLiteral(">");

            
            #line 110 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                                                                Write(progress.CreateDate.ToCRMDateTime());

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                                </div>\r\n");

            
            #line 112 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                            }
                            else
                            {

            
            #line default
            #line hidden
WriteLiteral("                                <div>\r\n                                    <span>");

            
            #line 115 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                     Write(progress.CreatorName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                                    <span>诊断及处理：</span>\r\n                                </div>\r\n");

            
            #line 118 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                            
WriteLiteral("                                <div>");

            
            #line 119 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                Write(Html.Raw(ZalvoLio.Common.Util.StringExt.LineToBR(HttpUtility.HtmlEncode(progress.Remark))));

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n");

            
            #line 120 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                            
WriteLiteral("                                <div>");

            
            #line 121 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                Html.RenderPartial("AnnexListView", progress.AnnexList, new ViewDataDictionary { { "DisabledScript", true } });

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n");

            
            #line 122 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                           
WriteLiteral("                                <div>\r\n                                    <span");

WriteLiteral(" style=\" color:#cccccc;\"");

WriteLiteral(">");

            
            #line 124 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                                                                Write(progress.CreateDate.ToCRMDateTime());

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                                    <a");

WriteAttribute("comment-add", Tuple.Create(" comment-add=\"", 8831), Tuple.Create("\"", 8853)
, Tuple.Create(Tuple.Create("", 8845), Tuple.Create<System.Object, System.Int32>(progress.Id
, 8845), false)
);

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" title=\"批注\"");

WriteLiteral(" class=\"iconfont icon_xinzenghetong iconfont-color\"");

WriteLiteral("></a>\r\n                                </div>\r\n");

WriteLiteral("                                <div");

WriteLiteral(" style=\"margin:5px;\"");

WriteAttribute("comment-container", Tuple.Create(" comment-container=\"", 9045), Tuple.Create("\"", 9073)
, Tuple.Create(Tuple.Create("", 9065), Tuple.Create<System.Object, System.Int32>(progress.Id
, 9065), false)
);

WriteAttribute("id", Tuple.Create(" id=\"", 9074), Tuple.Create("\"", 9109)
, Tuple.Create(Tuple.Create("", 9079), Tuple.Create("serviceRequestComment_", 9079), true)
, Tuple.Create(Tuple.Create("", 9101), Tuple.Create<System.Object, System.Int32>(progress.Id
, 9101), false)
);

WriteLiteral("></div>\r\n");

            
            #line 128 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                            }

            
            #line default
            #line hidden
WriteLiteral("                        </div>\r\n                    </div>\r\n");

            
            #line 131 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                }
            }

            
            #line default
            #line hidden
WriteLiteral("        </div>\r\n\r\n    </form>\r\n\r\n\r\n");

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral("\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n\r\n    var layoutBase = crm.widgets.LayoutBase;\r\n    //删除\r\n    function Del(id) {" +
"\r\n        top.crm.widgets.MessageBox.okcancel(\'确定要删除该服务请求单吗？\', \'确认删除\', fu" +
"nction () {\r\n            $.post(\'");

            
            #line 202 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/RemoveServiceRequest/?serviceRequestId="));

            
            #line default
            #line hidden
WriteLiteral("\' + id, function (res) {\r\n                if (res.error) {\r\n                    " +
"top.crm.widgets.MessageBox.error(res.error.message, \"操作错误\");\r\n                } " +
"else {\r\n                    top.crm.widgets.MessageBox.success(\"删除成功。\", \"操作成功\", " +
"function () {\r\n                        reloadParent();\r\n                    });" +
"\r\n                }\r\n            }, \'json\');\r\n        });\r\n    }\r\n    //\r\n    f" +
"unction reloadthis() {\r\n        window.location.reload();\r\n    }\r\n\r\n    //\r\n    f" +
"unction modifyField(id) {\r\n        top.crm.widgets.Dialog.showModal({\r\n         " +
"   url: \'");

            
            #line 218 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
               Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestDistriFiledModify?serviceRequestId="));

            
            #line default
            #line hidden
WriteLiteral("\' + id,\r\n            title: \'派单选择处理部门及服务处理人\',\r\n            maximized: f" +
"alse, width: 350, height: 150,\r\n            parent: window,\r\n            callb" +
"ack: \'reloadthis\', titleCloseBtCallback: false\r\n        });\r\n    }\r\n\r\n    //\r\n   " +
" function modifyServiceRequestStatus(id, status) {\r\n\r\n        var title;\r\n        " +
"if (status == \'");

            
            #line 227 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                  Write(ZalvoLio.Plugin.LorleVik.ServiceRequestStatusType.Cancel);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n\r\n            title = \'终止\';\r\n        }\r\n        else if (status == \'");

            
            #line 231 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                       Write(ZalvoLio.Plugin.LorleVik.ServiceRequestStatusType.Completed);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n            title = \'完工\';\r\n        }\r\n\r\n        top.crm.widgets.MessageBox" +
".okcancel(\'确定要\' + title + \'该服务请求单吗？\', \'确认\' + title, function () {\r\n            " +
"$.post(\'");

            
            #line 237 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
               Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ModifyServiceRequestStatus/"));

            
            #line default
            #line hidden
WriteLiteral("\', { \'serviceRequestId\': id, \'status\': status }, function (res) {\r\n                if" +
" (res.error) {\r\n                    top.crm.widgets.MessageBox.error(res.error.me" +
"ssage, \"操作错误\");\r\n                }\r\n                else {\r\n                 " +
"   top.crm.widgets.MessageBox.success(title + \"成功。\", \"操作成功\", function () {\r\n   " +
"                     reloadthis();\r\n                    });\r\n                }\r\n   " +
"         }, \'json\');\r\n        });\r\n\r\n    }\r\n    //\r\n    function getCommentList(pro" +
"gressId) {\r\n\r\n        crm.Comment.getCommentList(\'");

            
            #line 255 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                Write(CrmBizObjectType.ServiceRequestProgress);

            
            #line default
            #line hidden
WriteLiteral("\', progressId, 0, \'serviceRequestComment_\' + progressId, null);\r\n\r\n        }\r\n     " +
"   $(function () {\r\n\r\n            $(\'[comment-container]\').each(function () {\r\n" +
"\r\n                var progressId = $(this).attr(\'comment-container\');\r\n\r\n      " +
"          getCommentList(progressId);\r\n            });\r\n\r\n            $(\'[commen" +
"t-add]\').click(function () {\r\n\r\n                var progressId = $(this).attr(\'" +
"comment-add\');\r\n                crm.Comment.openDlg(\'");

            
            #line 266 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                Write(CrmBizObjectType.ServiceRequestProgress);

            
            #line default
            #line hidden
WriteLiteral("\', progressId, \'诊断与处理批注\', function () { getCommentList(progressId); });\r\n\r\n " +
"           });\r\n\r\n            //布局\r\n            crm.widgets.ViewPort.getInstanc" +
"e().load(function () {\r\n\r\n                //修改\r\n                $(\'#btnModify" +
"\').click(function () {\r\n                    top.crm.widgets.Dialog.show({\r\n    " +
"                    url: \'");

            
            #line 272 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                       Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestOperate/?serviceRequestId="));

            
            #line default
            #line hidden
            
            #line 272 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                                                                                                       Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                    title: \'服务请求修改\',\r\n                    maximized: f" +
"alse, width: 620, height: 445,\r\n                    parent: window, callback: \"" +
"reloadInfo\", titleCloseBtCallback: false\r\n                });\r\n            });\r" +
"\n            //\r\n            $(\'#btnServiceDetail\').click(function () {\r\n\r\n       " +
"         crm.Service.DetailsService(\'");

            
            #line 280 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                    Write(Model.ServiceTypeId);

            
            #line default
            #line hidden
WriteLiteral("\');\r\n\r\n            });\r\n            $(\'#btnModifyField\').click(function () {\r\n\r" +
"\n                modifyField(\'");

            
            #line 285 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                        Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\');\r\n\r\n            });\r\n\r\n            $(\'#btnCancel\').click(function () {\r\n\r\n" +
"                modifyServiceRequestStatus(\'");

            
            #line 290 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                        Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\', \'");

            
            #line 290 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                                         Write(ZalvoLio.Plugin.LorleVik.ServiceRequestStatusType.Cancel);

            
            #line default
            #line hidden
WriteLiteral("\');\r\n            });\r\n\r\n            $(\'#btnCompleted\').click(function () {\r\n\r\n  " +
"              modifyServiceRequestStatus(\'");

            
            #line 295 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                        Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\', \'");

            
            #line 295 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                                         Write(ZalvoLio.Plugin.LorleVik.ServiceRequestStatusType.Completed);

            
            #line default
            #line hidden
WriteLiteral("\');\r\n\r\n            });\r\n\r\n            $(\'#btnProgress\').click(function () {\r\n\r" +
"\n                top.crm.widgets.Dialog.show({\r\n                    title: \'诊断" +
"处理\',\r\n                    url: \'");

            
            #line 301 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                       Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestProgressOperate/?serviceRequestId=" + Model.Id));

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                    width: 600,\r\n                    height: 400,\r\n     " +
"               isCenter: true,\r\n                    maximized: false,\r\n         " +
"           parent: window,\r\n                    callback: \'reloadInfo\'\r\n        " +
"        });\r\n\r\n            });\r\n\r\n            $(\'#btnRemove\').click(function () {\r" +
"\n\r\n                Del(\'");

            
            #line 314 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                 Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\');\r\n\r\n            });\r\n\r\n            //添加服务评价\r\n          " +
"  $(\"#evaluate\").click(function () {\r\n                //待评价\r\n               " +
" top.crm.widgets.Dialog.showModal({\r\n                    url: \'");

            
            #line 322 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                       Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestEvaluateOperate/?serviceRequestId="));

            
            #line default
            #line hidden
            
            #line 322 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                                                                                                       Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                    title: \'添加评价\',\r\n                    maximized: f" +
"alse, width: 300, height: 280,\r\n                    parent: window,\r\n           " +
"         callback: \'reloadEvaluate\', titleCloseBtCallback: false\r\n               " +
" });\r\n\r\n            });\r\n\r\n            //查看服务评价\r\n            $(\"#evaluateDetai" +
"l\").click(function () {\r\n\r\n                top.crm.widgets.Dialog.showModal({\r\n   " +
"                 url: \'");

            
            #line 334 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                       Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestEvaluateDetail/?serviceRequestId="));

            
            #line default
            #line hidden
            
            #line 334 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestDetail.cshtml"
                                                                                                                         Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                    title: \'查看评价详情\',\r\n                    maximized: f" +
"alse, width: 300, height: 280,\r\n                    parent: window,\r\n           " +
"         callback: \'\', titleCloseBtCallback: false\r\n                });\r\n\r\n\r\n     " +
"       });\r\n\r\n        }).init({\r\n            m: { content: { t: layoutBase.Con" +
"tentType.DomNode, v: \'form1\' }, margin: \'5\' }\r\n        })\r\n\r\n\r\n    });\r\n\r\n    /" +
"/刷新评价\r\n    function reloadEvaluate() {\r\n\r\n        //重新加载评价数据\r\n        loc" +
"ation.reload();\r\n    }\r\n\r\n    //刷新服务请求\r\n    function reloadInfo() {\r\n        lo" +
"cation.reload();\r\n    }\r\n\r\n    function reloadParent() {\r\n        if ($.isFunction" +
"(parent.reloadLst))\r\n            parent.reloadLst(true);\r\n    }\r\n    </script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
