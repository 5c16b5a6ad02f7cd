#pragma warning disable 1591

namespace ASP
{
    using System;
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
    using ZalvoLio.Common.Web;
    using ZalvoLio.Plugin.LorleVik;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [PageVirtualPath("~/Views/WeiXinApp_InterunitCircleOutSide/CommunityRegister.cshtml")]
    public class _Views_WeiXinApp_InterunitCircleOutSide_CommunityRegister_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.LorleVik.CommunityInterunitRegisterInfo>
    {
        public _Views_WeiXinApp_InterunitCircleOutSide_CommunityRegister_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");


  
    ViewBag.Title = "社区客户注册信息";
    Layout = ViewBag.FrameCode;

WriteLiteral("\r\n\r\n");


DefineSection("Style", () => {

WriteLiteral("\r\n    <link");

WriteLiteral(" type=\"text/css\"");

WriteAttribute("href", Tuple.Create(" href=\"", 235), Tuple.Create("\"", 323)
            
            #line 10 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 242), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.BuildStaticPath("~/Resources/bootstrap/css/bootstrap.Community.css", true)
            
            #line default
            #line hidden
, 242), false)
);

WriteLiteral(" rel=\"Stylesheet\"");

WriteLiteral(" />\r\n    <link");

WriteLiteral(" type=\"text/css\"");

WriteAttribute("href", Tuple.Create(" href=\"", 371), Tuple.Create("\"", 464)
            
            #line 11 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 378), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.BuildStaticPath("~/Resources/bootstrap/css/bootstrap.datetimepicker.css", true)
            
            #line default
            #line hidden
, 378), false)
);

WriteLiteral(" rel=\"Stylesheet\"");

WriteLiteral(" />\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(@">
        .b-top {
            margin-top: 16px;
        }

        .input-view-left .tag {
            color: #f24434;
        }

        .input-view-left .line {
            line-height: 36px;
        }

        .input-view-right .text {
            color: #868686;
            font-size: 14px;
        }

        .input-view-right .xb {
            margin-left: 10px;
        }

        .dwo {
            background: #fff;
            opacity: 7;
        }
    </style>
");
});

WriteLiteral("\r\n");

DefineSection("Body", () => {

WriteLiteral("\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"input-view-container b-top\"");

WriteLiteral(">\r\n\r\n            <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-left line\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"tag\"");

WriteLiteral(">*</span>\r\n                    <span>姓名</span>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" class=\"input-text text\"");

WriteLiteral(" placeholder=\"请输入您的姓名\"");

WriteLiteral(" id=\"name\"");

WriteLiteral(" name=\"name\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" validate=\"on\"");

WriteLiteral(" allowempty=\"false\"");

WriteLiteral(" emptyerror=\"请输入您的姓名\"");

WriteLiteral(" maxlength=\"50\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1583), Tuple.Create("\"", 1609)
            
            #line 50 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 1591), Tuple.Create<System.Object, System.Int32>(Model.LinkManName
            
            #line default
            #line hidden
, 1591), false)
);

WriteLiteral(" />\r\n                </div>\r\n\r\n            </div>\r\n\r\n            <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-left line\"");

WriteLiteral(">\r\n                    <span>性别</span>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" name=\"sex\"");

WriteLiteral(" id=\"sex_1\"");

WriteLiteral(" value=\"Male\"");

WriteLiteral(" checked=\"checked\"");

WriteLiteral(" />\r\n                    <span");

WriteLiteral(" for=\"sex_1\"");

WriteLiteral(" style=\"color:#868686\"");

WriteLiteral(">先生</span>\r\n                    <input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" name=\"sex\"");

WriteLiteral(" id=\"sex_2\"");

WriteLiteral(" value=\"Female\"");

WriteLiteral(" class=\"xb\"");

WriteLiteral(" />\r\n                    <span");

WriteLiteral(" for=\"sex_2\"");

WriteLiteral(" style=\"color:#868686\"");

WriteLiteral(">女士</span>\r\n                </div>\r\n\r\n            </div>\r\n\r\n            <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(" style=\"line-height:36px;\"");

WriteLiteral(">\r\n                    <span>生日</span>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"input-group\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" id=\"Date1\"");

WriteLiteral(" name=\"Date1\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" class=\"form-control detail-two-form-control \"");

WriteLiteral(" placeholder=\"请选择您的生日\"");

WriteAttribute("value", Tuple.Create(" value=\"", 2650), Tuple.Create("\"", 2745)
            
            #line 87 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 2658), Tuple.Create<System.Object, System.Int32>(Model.LinkManBirthDay.HasValue ? Model.LinkManBirthDay.Value.ToString("yyyy-MM-dd") : ""
            
            #line default
            #line hidden
, 2658), false)
);

WriteLiteral(" readonly=\"readonly\"");

WriteLiteral(" validate=\"on\"");

WriteLiteral(" allowempty=\"true\"");

WriteLiteral(" formaterror=\"生日格式不正确。\"");

WriteLiteral(" lengtherror=\"生日超出最大长度。\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"input-group-btn\"");

WriteLiteral(">\r\n                            <button");

WriteLiteral(" id=\"Date1_button\"");

WriteLiteral(" name=\"Date1_button\"");

WriteLiteral(" class=\"btn btn-default btn-date-select iconfont icon-rili\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" style=\"border:none\"");

WriteLiteral(">&nbsp;</button>\r\n                        </span>\r\n                    </div>\r\n                </div>\r\n\r\n            </div>\r\n\r\n            <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-left line\"");

WriteLiteral(">\r\n                    <span>职位</span>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" class=\"input-text text\"");

WriteLiteral(" placeholder=\"请输入您在公司的职位\"");

WriteLiteral(" id=\"job\"");

WriteLiteral(" name=\"job\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" validate=\"on\"");

WriteLiteral(" allowempty=\"true\"");

WriteLiteral(" maxlength=\"50\"");

WriteAttribute("value", Tuple.Create(" value=\"", 3554), Tuple.Create("\"", 3579)
            
            #line 102 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 3562), Tuple.Create<System.Object, System.Int32>(Model.LinkManJob
            
            #line default
            #line hidden
, 3562), false)
);

WriteLiteral(" />\r\n                </div>\r\n\r\n            </div>\r\n\r\n            <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"tag\"");

WriteLiteral(">*</span>\r\n                    <span>手机</span>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" class=\"input-text text\"");

WriteLiteral(" placeholder=\"请输入手机号\"");

WriteLiteral(" id=\"tel\"");

WriteLiteral(" name=\"tel\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" validate=\"on\"");

WriteLiteral(" allowempty=\"false\"");

WriteLiteral(" emptyerror=\"请输入手机号\"");

WriteLiteral(" maxlength=\"50\"");

WriteLiteral(" formaterror=\"请输入正确的手机号\"");

WriteLiteral(" dataformat=\"mobilephone\"");

WriteLiteral(" readonly=\"readonly\"");

WriteAttribute("value", Tuple.Create(" value=\"", 4119), Tuple.Create("\"", 4152)
            
            #line 126 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 4127), Tuple.Create<System.Object, System.Int32>(Model.LinkManMobilePhone
            
            #line default
            #line hidden
, 4127), false)
);

WriteLiteral(" />\r\n                </div>\r\n\r\n            </div>\r\n\r\n            <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">\r\n                    <span>微信号</span>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" class=\"input-text text\"");

WriteLiteral(" placeholder=\"请输入微信号\"");

WriteLiteral(" id=\"wxh\"");

WriteLiteral(" name=\"wxh\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" maxlength=\"50\"");

WriteAttribute("value", Tuple.Create(" value=\"", 4523), Tuple.Create("\"", 4541)
            
            #line 145 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 4531), Tuple.Create<System.Object, System.Int32>(Model.WXH
            
            #line default
            #line hidden
, 4531), false)
);

WriteLiteral(" />\r\n                </div>\r\n\r\n            </div>\r\n\r\n            <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-left line\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"tag\"");

WriteLiteral(">*</span>\r\n                    <span>公司名称</span>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" class=\"input-text text\"");

WriteLiteral(" placeholder=\"请输入您的公司名称\"");

WriteLiteral(" id=\"company\"");

WriteLiteral(" name=\"company\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" validate=\"on\"");

WriteLiteral(" maxlength=\"200\"");

WriteLiteral(" allowempty=\"false\"");

WriteLiteral(" emptyerror=\"请输入您的公司名称\"");

WriteAttribute("value", Tuple.Create(" value=\"", 5034), Tuple.Create("\"", 5062)
            
            #line 163 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 5042), Tuple.Create<System.Object, System.Int32>(Model.InterunitName
            
            #line default
            #line hidden
, 5042), false)
);

WriteLiteral(" />\r\n                </div>\r\n\r\n            </div>\r\n\r\n            <div");

WriteLiteral(" class=\"input-last-view\"");

WriteLiteral(">\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"tag\"");

WriteLiteral(">*</span>\r\n                    <span>公司电话</span>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" class=\"input-text text\"");

WriteLiteral(" placeholder=\"请输入您在公司的电话号码\"");

WriteLiteral(" id=\"phone\"");

WriteLiteral(" name=\"phone\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" validate=\"on\"");

WriteLiteral(" allowempty=\"false\"");

WriteLiteral(" maxlength=\"100\"");

WriteLiteral(" emptyerror=\"请输入您在公司的电话号码\"");

WriteLiteral(" formaterror=\"请输入正确的电话号码\"");

WriteLiteral(" dataformat=\"telephone\"");

WriteAttribute("value", Tuple.Create(" value=\"", 5605), Tuple.Create("\"", 5634)
            
            #line 180 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 5613), Tuple.Create<System.Object, System.Int32>(Model.InterunitPhone
            
            #line default
            #line hidden
, 5613), false)
);

WriteLiteral(" />\r\n                </div>\r\n\r\n            </div>\r\n\r\n        </div>\r\n\r\n        <div");

WriteLiteral(" class=\"input-button-confirm\"");

WriteLiteral(" id=\"btnSave\"");

WriteLiteral(">提交</div>\r\n        <div");

WriteLiteral(" class=\"input-button-cancel\"");

WriteLiteral(" id=\"btnCancel\"");

WriteLiteral(">取消</div>\r\n    </form>\r\n");
});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral("\r\n\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 5886), Tuple.Create("\"", 5972)
            
            #line 196 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 5892), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.dialog.2.0.js", true)
            
            #line default
            #line hidden
, 5892), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 6019), Tuple.Create("\"", 6103)
            
            #line 197 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 6025), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.validate.js", true)
            
            #line default
            #line hidden
, 6025), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 6150), Tuple.Create("\"", 6240)
            
            #line 198 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
, Tuple.Create(Tuple.Create("", 6156), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.datetimepicker.js", true)
            
            #line default
            #line hidden
, 6156), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        $(function () {\r\n\r\n            $(\'input[name=\"sex\"][value=\"");


            
            #line 204 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
                                        Write(Model.LinkManSex);

            
            #line default
            #line hidden
WriteLiteral("\"]\').attr(\"checked\", true);\r\n\r\n            $(\'[validate=\"on\"]\').validate(\'on\');\r\n\r\n            var Date1_optDateTime = $.extend({ preset: \'date\' }, {});\r\n            $(\'#Date1\').mobiscroll(Date1_optDateTime).date(Date1_optDateTime);\r\n            $(\'#Date1_button\').click(function () {\r\n                $(\'#Date1\').mobiscroll(\'show\');\r\n            });\r\n\r\n            $(\"#btnSave\").click(function () {\r\n                    SaveRegister();\r\n            });\r\n\r\n            $(\"#btnCancel\").click(function () {\r\n\r\n                $(\"#name\").val(\"\");\r\n                $(\"#job\").val(\"\");\r\n                $(\"#tel\").val(\"\");\r\n                $(\"#company\").val(\"\");\r\n                $(\"#phone\").val(\"\");\r\n                $(\"#Date1\").val(\"\");\r\n\r\n                if (typeof (WeixinJSBridge) != \"undefined\") {\r\n                    WeixinJSBridge.call(\'closeWindow\');\r\n                }\r\n            });\r\n        });\r\n\r\n        //提交注册\r\n        function SaveRegister() {\r\n            var v = $(\'input\').validate(\'check\');\r\n            if (v.validate) {\r\n                var name = $(\"#name\").val();\r\n                var sex = $(\'input[name=\"sex\"]:checked\').val();\r\n                var job = $(\"#job\").val();\r\n                var mobile = $(\"#tel\").val();\r\n                var company = $(\"#company\").val();\r\n                var phone = $(\"#phone\").val();\r\n                var wxh =escape($(\"#wxh\").val()); //微信号\r\n                var employeeId=\"");


            
            #line 239 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
                           Write(Model.SuggestEmployeeTypeID);

            
            #line default
            #line hidden
WriteLiteral("\";\r\n\r\n                var birth=$(\"#Date1\").val();\r\n\r\n\r\n                $(document.body).dialogbox(\'loading\');\r\n                $.ajax({\r\n                    type: \"post\",\r\n                    url: \'");


            
            #line 247 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
                     Write(ZalvoLio.Common.Web.ResourceRef.Url("~/WeiXinApp_InterunitCircleOutSide/SaveCommunityInterunitRegister/"));

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                        cache: false,\r\n                        datatype: \"json\",\r\n                        data: {\r\n                            ID:\'");


            
            #line 251 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
                         Write(Model.ID);

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                            SuggestEmployeeTypeID: employeeId,\r\n                            LinkManName: name,\r\n                            LinkManSex: sex,\r\n                            LinkManBirthDay: birth,\r\n                            LinkManJob: job,\r\n                            LinkManMobilePhone: mobile,\r\n                            InterunitName: company,\r\n                            InterunitPhone: phone,\r\n                            LinkManTypeId: \'");


            
            #line 260 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
                                       Write(Model.LinkManTypeId);

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                            InterunitTypeId: \'");


            
            #line 261 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
                                        Write(Model.InterunitTypeId);

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                            OutSideEmployeeTypeID: \'");


            
            #line 262 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
                                               Write(Model.OutSideEmployeeTypeID);

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                            WXH:wxh\r\n                        },\r\n                        success: function (result) {\r\n                            $(document.body).dialogbox(\'closeloading\');\r\n                            if (result.error) {\r\n                                $(document.body).dialogbox(\'open\', { html: result.error.message, title: \'操作提示\' });\r\n                            } else {\r\n                                $.bootstrap.replaceGoUrl(\'");


            
            #line 269 "..\..\Views\WeiXinApp_InterunitCircleOutSide\CommunityRegister.cshtml"
                                                     Write(ZalvoLio.Common.Web.ResourceRef.Url("~/WeiXinApp_InterunitCircleOutSide/RegisterConfirm/"));

            
            #line default
            #line hidden
WriteLiteral("\');\r\n                            }\r\n                        },\r\n                        error: function (xhr) {\r\n                            $(document.body).dialogbox(\'closeloading\');\r\n                            $(document.body).dialogbox(\'open\', { html: \'提交失败！错误信息:\' + xhr.statusText, title: \'操作提示\' });\r\n                        }\r\n                    });\r\n                } else {\r\n                    $(document.body).dialogbox(\'open\', { html: v.error, title: \'操作提示\' });\r\n                }\r\n        }\r\n\r\n    </script>\r\n");
});

        }
    }
}
#pragma warning restore 1591
