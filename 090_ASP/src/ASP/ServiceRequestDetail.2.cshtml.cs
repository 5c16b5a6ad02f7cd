namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using ZalvoLio.Common.UIControls;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Model;
    using ZalvoLio.Plugin.LorleVik;
    using ZalvoLio.PubBusiness.RightManage;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/ServiceRequestDetail.cshtml")]
    public class _Views_WeiXinApp_InterunitCircleInSide_ServiceRequestDetail_cshtml : System.Web.Mvc.WebViewPage<ServiceRequestInfo>
    {
        public _Views_WeiXinApp_InterunitCircleInSide_ServiceRequestDetail_cshtml()
        {
        }

        public override void Execute()
        {

WriteLiteral("\r\n");
  
    ViewBag.Title = "服务请求详情";
    Layout = ViewBag.Layout;
    List<ServiceRequestProgressInfo> proceList = ViewBag.ProgressList==null?null:(List<ServiceRequestProgressInfo>)ViewBag.ProgressList;

WriteLiteral("\r\n\r\n");

DefineSection("Style", () => {

WriteLiteral("\r\n\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .request-proess\r\n        {\r\n            font-size: 12px;\r\n            margi" +
"n-top: 20px;\r\n            margin-left: 10px;\r\n            margin-bottom: 10p" +
"x;\r\n        }\r\n        .request-proess .proess\r\n        {\r\n            border" +
"-left:1px solid #9EC8F7;\r\n            position:relative;\r\n        }\r\n        " +
".request-proess .proess .start-circle\r\n        {\r\n            width: 9px;\r\n  " +
"          height: 9px;\r\n            background-color: white;\r\n            t" +
"ext-align: center;\r\n            border-radius: 100px;\r\n            border: 1px" +
" #9EC8F7 solid;\r\n            position:absolute;\r\n            top:0;\r\n          " +
"  left:-5px;\r\n        }\r\n        .request-proess .proess .circle\r\n        " +
"{\r\n            width: 5px;\r\n            height: 5px;\r\n            background-" +
"color: #9EC8F7;\r\n            border: 1px #9EC8F7 solid;\r\n            color: w" +
"hite;\r\n            text-align: center;\r\n            border-radius: 100px;\r" +
"\n            position:absolute;\r\n            top:5px;\r\n            left:-3p" +
"x;\r\n        }\r\n        .request-proess .proess .content\r\n        {\r\n     " +
"       margin-left:15px;\r\n            padding-bottom:15px;\r\n        }\r\n    </" +
"style>\r\n");

});

WriteLiteral("\r\n\r\n");

DefineSection("Body", () => {

WriteLiteral("\r\n");

  
    if (Model != null)
    {
        if (ViewBag.Edit)
        {

WriteLiteral("            <div");

WriteLiteral(" class=\"action-div\"");

WriteLiteral(">修改</div>\r\n");

        }
            
Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("InterunitName", FormFieldShowType.CoSelect_Customer, "客户名称", Model.InterunitName, labelClassName: BootsrapClientControlHelper.WeiXinDefaultLabelclassName, contentClassName: "detail-content-style")));

            
Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("LinkManName", FormFieldShowType.CoSelect_Contact, "联系人", Model.LinkManName, labelClassName: BootsrapClientControlHelper.WeiXinDefaultLabelclassName, contentClassName: "detail-content-style")));

            
Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("LinkManMobie", FormFieldShowType.Phone, "联系人手机", Model.LinkManMobie, labelClassName: BootsrapClientControlHelper.WeiXinDefaultLabelclassName, contentClassName: "detail-content-style")));

            
Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("InterunitAddress", FormFieldShowType.Input, "客户地址", Model.InterunitAddress, labelClassName: BootsrapClientControlHelper.WeiXinDefaultLabelclassName, contentClassName: "detail-content-style")));

            
WriteLiteral("        <div");

WriteLiteral(" class=\"input-group detail-row-style\"");

WriteLiteral(">\r\n            <div");

WriteAttribute("class", Tuple.Create(" class=\"", 2801), Tuple.Create("\"", 2893)
            
            #line 59 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
, Tuple.Create(Tuple.Create("", 2809), Tuple.Create("input-group-addon", 2809), true)
            
            #line default
            #line hidden
, Tuple.Create(Tuple.Create(" ", 2826), Tuple.Create<System.Object, System.Int32>(
            
            #line 59 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                                      Html.Raw(BootsrapClientControlHelper.WeiXinDefaultLabelclassName)
            
            #line default
            #line hidden
, 2827), false)
);

WriteLiteral(" id=\"Address-addon\"");

WriteLiteral(">服务地址</div>\r\n            <div>\r\n                <div");

WriteLiteral(" class=\"input-group\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"iconfont icon-dingwei\"");

WriteLiteral("></span><span");

WriteLiteral(" id=\"Address\"");

WriteLiteral(" name=\"Address\"");

WriteLiteral(">");


                                         Write(Model.Address);

WriteLiteral("</span>\r\n                </div>\r\n            </div>\r\n        </div>\r\n");

            
            Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("ProductName", FormFieldShowType.Input, "产品名称", Model.ProductName, labelClassName: BootsrapClientControlHelper.WeiXinDefaultLabelclassName, contentClassName: "detail-content-style")));

            
            Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("QuestionStyleName", FormFieldShowType.CoSelect_Department, "问题分类", Model.QuestionStyleName, labelClassName: BootsrapClientControlHelper.WeiXinDefaultLabelclassName, contentClassName: "detail-content-style")));

            
            Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("QuestionDescription", FormFieldShowType.Textarea, "问题描述", Model.QuestionDescription, labelClassName: BootsrapClientControlHelper.WeiXinDefaultLabelclassName, contentClassName: "detail-content-style")));

            
            Html.RenderPartial("AnnexViewForWeiXin", new ViewDataDictionary { { "ObjectType",  CrmBizObjectType.ServiceRequest },{ "TypeID",  Model.Id.ToString() } });

            
            WriteLiteral("        <div");

WriteLiteral(" class=\"request-proess\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"proess\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"start-circle\"");

WriteLiteral("></div>\r\n                <div");

WriteLiteral(" class=\"content\"");

WriteLiteral(">\r\n");

                    
                    
                    #line 105 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                     if (Model.EvaluateDate != null)
                    {
                        

WriteLiteral("                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" id=\"evaluateDetail\"");

WriteLiteral(">查看服务评价</a>\r\n");

                    
                    
                    #line 108 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                    }
                    else if (Model.Status == ServiceRequestStatusType.Completed && ViewBag.CurrentUser == Model.CreatorTypeId)
                    {
                        

WriteLiteral("                            <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" id=\"evaluate\"");

WriteLiteral(">待评价</a>\r\n");

                    
                    
                    #line 113 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                    }
                    else
                    {
                        

WriteLiteral("                            <span>待评价</span>\r\n");

                    
                    
                    #line 117 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                    }
                    

WriteLiteral("                </div>\r\n            </div>\r\n");

                    
                    
                    #line 120 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                     if (proceList != null && proceList.Count()>0 )
                    {

                        
                        #line default
                        #line hidden
                        
                        #line 122 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                         foreach(ServiceRequestProgressInfo progInfo in proceList)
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

                        
                        
                        #line 126 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                         if (progInfo.SourceType == ServiceRequestProgressSourceType.ServiceProcess)
                        {

                            
                            #line default
                            #line hidden
WriteLiteral("                                <div>");

                           Write(Html.Raw(StringExt.ClearLine(Html.Encode(progInfo.Remark))));

                            
                            #line default
                            #line hidden
WriteLiteral("</div>\r\n");

WriteLiteral("                                <div>");

                               Write(CRMBusinessUtil.ToCRMDateTime(progInfo.CreateDate));

                            
                            #line default
                            #line hidden
WriteLiteral("</div>\r\n");

                        
                        
                        #line 131 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                        }
                        else
                        {

                            
                            #line default
                            #line hidden
WriteLiteral("                                <div>\r\n                                    <span>");

                                     Write(progInfo.CreatorName);

                            
                            #line default
                            #line hidden
WriteLiteral("</span>\r\n                                    <span>诊断及处理</span>\r\n                " +
"                </div>\r\n");

WriteLiteral("                                <div>");

                               Write(Html.Raw(StringExt.LineToBR(Html.Encode(progInfo.Remark))));

                                
                                #line default
                                #line hidden
WriteLiteral("</div>\r\n");

WriteLiteral("                                <div>");

                                Html.RenderPartial("AnnexViewForWeiXin", new ViewDataDictionary { { "ObjectType",  CrmBizObjectType.ServiceRequestProgress },{ "TypeID",  progInfo.Id.ToString() } , { "HideTitle", true } });

WriteLiteral("</div>\r\n");

WriteLiteral("                                <div");

WriteLiteral(" style=\"padding-top:10px;\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">");

                                                            Write(CRMBusinessUtil.ToCRMDateTime(progInfo.CreateDate));

WriteLiteral("</div>\r\n                                    <div");

WriteAttribute("comment-add", Tuple.Create(" comment-add=\"", 6289), Tuple.Create("\"", 6311)
                                           
                                           #line 140 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                                                      , Tuple.Create(Tuple.Create("", 6303), Tuple.Create<System.Object, System.Int32>(progInfo.Id
                                           
                                           #line default
                                           #line hidden
, 6303), false)
);

WriteLiteral(" style=\" float:right; cursor:pointer; font-size: 18px;color: #9AA8C6; padding-right" +
":15px;\"");

WriteLiteral(" class=\"iconfont icon-comments\"");

WriteLiteral("></div>\r\n                                    <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n                                </div>\r\n");

WriteLiteral("                                <div");

WriteLiteral(" style=\" background-color:#efefef; padding:10px; margin-right:15px;\"");

WriteAttribute("id", Tuple.Create(" id=\"", 6656), Tuple.Create("\"", 6687)
                                                                             
                                                                             #line 147 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                                                                                 , Tuple.Create(Tuple.Create("", 6661), Tuple.Create("comment_container_", 6661), true)
                                                                             
                                                                             #line default
                                                                             #line hidden
, Tuple.Create(Tuple.Create("", 6679), Tuple.Create<System.Object, System.Int32>(progInfo.Id
                                                                             
                                                                             #line default
                                                                             #line hidden
, 6679), false)
);

WriteAttribute("comment-container", Tuple.Create(" comment-container=\"", 6688), Tuple.Create("\"", 6716)
                                                                                                             
                                                                                                             #line 147 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                                                                                                                 , Tuple.Create(Tuple.Create("", 6708), Tuple.Create<System.Object, System.Int32>(progInfo.Id
                                                                                                             
                                                                                                             #line default
                                                                                                             #line hidden
, 6708), false)
);

WriteLiteral("></div>\r\n");

                            
                            
                            #line 148 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                            }

                            
                            #line default
                            #line hidden
WriteLiteral("\r\n                        </div>\r\n                    </div>\r\n");

                        
                        
                        #line 153 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                        }

                    }

                    
                    #line default
                    #line hidden
WriteLiteral("        </div>\r\n");

    
    #line 155 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
    }
    else
    {
                    Html.RenderPartial("EmptyDataForWeiXin");
    }

    
    #line default
    #line hidden

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 6987), Tuple.Create("\"", 7069)
, Tuple.Create(Tuple.Create("", 6993), Tuple.Create<System.Object, System.Int32>(ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.dialog.js")
, 6993), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 7116), Tuple.Create("\"", 7197)
, Tuple.Create(Tuple.Create("", 7122), Tuple.Create<System.Object, System.Int32>(ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.image.js")
, 7122), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n\r\n        function getProgressCommentList(typeId,objectType) {\r\n\r\n            va" +
"r o = $('#comment_container_' + typeId);\r\n            o.html('');\r\n          " +
"  $.post(convertUrl('~/Common/GetCommentList2/'), { 'CobjectTypeId': typeId, '" +
"CobjectType': objectType, 'isListStyle': true, 'sourceType': \'");

            
            #line 170 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                                                                                          Write(AppType.WeiXin2);

            
            #line default
            #line hidden
WriteLiteral("' }, function (reply) {\r\n\r\n                o.html(reply);\r\n                //\r\n\r" +
"\n                if (o.find('.reply-data').length > 0)\r\n                    o" +
".show();\r\n                else\r\n                    o.hide();\r\n            " +
"});\r\n        }\r\n        //\r\n\r\n\r\n        $(function () {\r\n\r\n            $(\'[comme" +
"nt-container]\').each(function () {\r\n\r\n                var typeId = $(this).attr" +
"(\'comment-container\');\r\n                var objectType = \'");

            
            #line 183 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                            Write(CrmBizObjectType.ServiceRequestProgress);

            
            #line default
            #line hidden
WriteLiteral(@"';
                getProgressCommentList(typeId, objectType);

                $('div').delegate('[custom_replyparent=""' + objectType + '_' + typeId + '_0""]', 'click', function (e) {
                    e.stopPropagation();
                    var replyparentcreatortypeid = $(this).attr('custom_replyparentcreatortypeid');
                    var thisid = $(this).attr('id');

                    if (replyparentcreatortypeid == globalConfig.currentUserID) {
                        $.bootstrap.dialog.open({
                            title: '提示',
                            html: '您是否要删除这条批注？',
                            buttons: [
                                {
                                    text: '确定',
                                    event: function () {
                                        var parm = thisid.split('_');
                                        $.bootstrap.removeComment(parm[1], parm[2], function () {
                                            getProgressCommentList(typeId, objectType);
                                        });
                                    }
                                },
                                {
                                    text: '关闭',
                                    event: function () {
                                        $.bootstrap.dialog.close();
                                    }
                                }
                            ]
                        });
                    }
                    else {
                        $.bootstrap.addComment(objectType, typeId, '0', undefined, undefined, getProgressCommentList, replyparentcreatortypeid);
                    }
                });

            });

            $('[comment-add]').click(function () {

                var progressId = $(this).attr('comment-add');
                $.bootstrap.addComment('");

            
            #line 231 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                  Write(CrmBizObjectType.ServiceRequestProgress);

            
            #line default
            #line hidden
WriteLiteral("', progressId, 0, undefined, undefined, getProgressCommentList);\r\n\r\n            });\r\n" +
"\r\n            $(\'.chat-to-excutor\').click(function () {\r\n\r\n\r\n                va" +
"r typeId = $(this).attr(\'type-id\');\r\n                if (!$.isEmpty(typeId, f" +
"alse)) {\r\n\r\n                    if (typeId == \'");

            
            #line 238 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                              Write(ViewBag.CurrentUser);

            
            #line default
            #line hidden
WriteLiteral("') {\r\n                        $.bootstrap.dialog.open({ title: \'错误\', html: \'不能和自己聊" +
"天。\' });\r\n                        return;\r\n                    }\r\n\r\n        " +
"            $.weiXin.openChat({\r\n                        userIds: typeId, gro" +
"upName: \'临时会话\', callback: function (res) {\r\n                            //需要开" +
"启Debugger模式才能显示错误消息\r\n                        }\r\n                    });"+
"\r\n\r\n                }\r\n\r\n            });\r\n\r\n            $(\'.call-to-excutor\')" +
".click(function () {\r\n\r\n                var mobilephone = $(this).attr(\'mobile-" +
"phone\');\r\n\r\n                if (!$.isEmpty(mobilephone, false)) {\r\n\r\n         " +
"           var html = [];\r\n\r\n                    html.push(\'<div>\');\r\n      " +
"              html.push(\'<div style=\" float:left; width:50%; text-align:center;f" +
"ont-size:30px;\" onclick=\"$.bootstrap.callPhone(\\\'\', mobilephone, \'\\\')\" class" +
"=\"iconfont icon-dianhua\"></div>\');\r\n                    html.push(\'<div styl" +
"e=\" float:right; width:50%; text-align:center;font-size:30px;\" href=\"javascrip" +
"t:void(0)\" onclick=\"$.bootstrap.sendSms(\\\'\', mobilephone, \'\\\')\" class=\"iconfo" +
"nt icon-duanxin\"></div>\');\r\n                    "+
"html.push(\'<div style=\" clear:both;\"></div>\');\r\n                    html.p" +
"ush(\'</div>\');\r\n\r\n                    $.bootstrap.dialog.open({\r\n                " +
"        title: \'与处理人联系\',\r\n                        html: html.join(\'\'),\r\n     " +
"                   buttons: [\r\n                            {\r\n                  " +
"              text: \'关闭\',\r\n                                event: function () {\r" +
"\n                                    $.bootstrap.dialog.close();\r\n               " +
"                 }\r\n                            }\r\n                        ],\r\n    " +
"                    onShowModal: function () {\r\n\r\n                        },\r\n   " +
"                     onShownModal: function () {\r\n                            \r\n\r\n" +
"\r\n                        }" +
"\r\n                    });\r\n\r\n                }" +
"\r\n            });\r\n            //修改\r\n            $(\".action-div\").click(functi" +
"on () {\r\n\r\n                location.href = \'");

            
            #line 282 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                           Write(ViewBag.OperateServiceRequestUrl);

            
            #line default
            #line hidden
WriteLiteral("?serviceRequestId=");

            
            #line 282 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                                                                            Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\';\r\n\r\n            });\r\n\r\n            //添加服务评价\r\n            $(\"#evaluate\")." +
"click(function () {\r\n                //待评价\r\n                location.href = " +
"\'");

            
            #line 289 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                           Write(ViewBag.OperateServiceEvaluate);

            
            #line default
            #line hidden
WriteLiteral("?serviceRequestId=");

            
            #line 289 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                                                                                  Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\';\r\n\r\n            });\r\n\r\n            //查看服务评价\r\n            $(\"#evaluateDetail" +
"\").click(function () {\r\n                var container = \'service_request_contai" +
"ner\';\r\n                $.bootstrap.dialog.open({\r\n                    title: \'" +
"服务单评价详情\',\r\n                    html: \'<div id=\"\' + container + \'\" style=\"o" +
"verflow-y: auto;\"></div>\',\r\n                    buttons: [\r\n                " +
"        {\r\n                            text: \'关闭\',\r\n                            " +
"event: function () {\r\n                                $.bootstrap.dialog.close(" +
");\r\n                            }\r\n                        }\r\n                    " +
"],\r\n                    onShowModal: function () {\r\n\r\n                    },\r" +
"\n                    onShownModal: function () {\r\n                        $.boo" +
"tstrap.dialog.loading();\r\n                        $.post(\'");

            
            #line 310 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                          Write(ResourceRef.Url("~/WeiXinApp_InterunitCircleInSide/ServiceRequestEvaluateDetail/"));

            
            #line default
            #line hidden
WriteLiteral("\', { serviceRequestId: \'");

            
            #line 310 "..\..\Plugin\ZalvoLio.Plugin.QYHInterunitCircle\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDetail.cshtml"
                                                                                                                                     Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\' }, function (re) {\r\n                            $.bootstrap.dialog.closeloading();" +
"\r\n                            if (re.error) {\r\n                                $" +
".bootstrap.dialog.open({ title: \'错误\', html: re.error.message });\r\n             " +
"               }\r\n                            else {\r\n                                " +
"$(\"#\" + container).html(re);\r\n                            }\r\n                  " +
"      });\r\n                    }\r\n                });\r\n            });\r\n\r\n       " +
" });\r\n    </script>\r\n");
});

        }
    }
}
#pragma warning restore 1591
