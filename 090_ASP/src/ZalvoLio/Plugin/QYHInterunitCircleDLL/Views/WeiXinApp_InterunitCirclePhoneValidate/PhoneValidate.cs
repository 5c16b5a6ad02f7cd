#pragma warning disable 1591

namespace ZalvoLio.Plugin.QYHInterunitCircleDLL.Views.WeiXinApp_InterunitCirclePhoneValidate
{
    #line 1 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
    using System;

    #line default
    #line hidden
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 3 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    #line 4 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
    
    #line default
    #line hidden
    
    #line 5 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
    using ZalvoLio.Business.InterunitManage;
    
    #line default
    #line hidden
    
    #line 6 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
    using ZalvoLio.Common;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCirclePhoneValidate/PhoneValidate.cshtml")]
    public partial class PhoneValidate : System.Web.Mvc.WebViewPage<dynamic>
    {
        public PhoneValidate()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 2 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
 
                ViewBag.Title = "手机号验证";
                var user = ViewBag.EmployeeID;
                
    #line default
    #line hidden
WriteLiteral("\r\n\r\n\r\n");


WriteLiteral("<!DOCTYPE html>\r\n<html");

WriteLiteral(" lang=\"zh-CN\"");

WriteLiteral(">\r\n<head>\r\n    <title>");

            
            #line 14 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
      Write(ViewBag.Title);

            
            #line default
            #line hidden
WriteLiteral("</title>\r\n    <meta");

WriteLiteral(" charset=\"utf-8\"");

WriteLiteral(">\r\n    <meta");

WriteLiteral(" http-equiv=\"X-UA-Compatible\"");

WriteLiteral(" content=\"IE=edge\"");

WriteLiteral(">\r\n    <meta");

WriteLiteral(" name=\"viewport\"");

WriteLiteral(" content=\"width=device-width, initial-scale=1, maximum-scale=1, user-scalable=no\"");

WriteLiteral(" />\r\n    <meta");

WriteLiteral(" content=\"telephone=no\"");

WriteLiteral(" name=\"format-detection\"");

WriteLiteral(" />\r\n    <link");

WriteLiteral(" type=\"text/css\"");

WriteAttribute("href", Tuple.Create(" href=\"", 528), Tuple.Create("\"", 594)
, Tuple.Create(Tuple.Create("", 535), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("bootstrap/css/bootstrap.min.css", true)
, 535), false)
);

WriteLiteral(" rel=\"Stylesheet\"");

WriteLiteral(" />\r\n    <link");

WriteLiteral(" type=\"text/css\"");

WriteAttribute("href", Tuple.Create(" href=\"", 642), Tuple.Create("\"", 713)
, Tuple.Create(Tuple.Create("", 649), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("bootstrap/css/bootstrap.override.css", true)
, 649), false)
);

WriteLiteral(" rel=\"Stylesheet\"");

WriteLiteral(" />\r\n    <link");

WriteLiteral(" type=\"text/css\"");

WriteAttribute("href", Tuple.Create(" href=\"", 761), Tuple.Create("\"", 830)
, Tuple.Create(Tuple.Create("", 768), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("bootstrap/css/bootstrap.custom.css", true)
, 768), false)
);

WriteLiteral(" rel=\"Stylesheet\"");

WriteLiteral(" />\r\n    <link");

WriteLiteral(" type=\"text/css\"");

WriteAttribute("href", Tuple.Create(" href=\"", 878), Tuple.Create("\"", 966)
, Tuple.Create(Tuple.Create("", 885), Tuple.Create<System.Object, System.Int32>(ResourceRef.BuildStaticPath("~/Resources/bootstrap/css/bootstrap.Community.css", true)
, 885), false)
);

WriteLiteral(" rel=\"Stylesheet\"");

WriteLiteral(" />\r\n\r\n\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .list-group-item {\r\n            border: 0;\r\n        }\r\n    </style>\r\n\r\n</head>\r\n<body>\r\n    <div");

WriteLiteral(" class=\"container-fluid\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" id=\"jPlayer\"");

WriteLiteral("></div>\r\n        <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-container\"");

WriteLiteral(" style=\"border-bottom:none\"");

WriteLiteral(">\r\n\r\n                <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n\r\n                    <div");

WriteLiteral(" class=\"iconfont icon-shouji input-view-left\"");

WriteLiteral(" style=\"color:#33559d;width:30px;\"");

WriteLiteral(">\r\n\r\n                    </div>\r\n\r\n                    <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(" style=\"margin-left:40px;\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" class=\"input-text\"");

WriteLiteral(" placeholder=\"请输入手机号\"");

WriteLiteral(" id=\"tel\"");

WriteLiteral(" name=\"tel\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" validate=\"on\"");

WriteLiteral(" allowempty=\"false\"");

WriteLiteral(" emptyerror=\"请输入手机号\"");

WriteLiteral(" formaterror=\"请输入正确的手机号\"");

WriteLiteral(" dataformat=\"mobilephone\"");

WriteLiteral(" />\r\n                    </div>\r\n\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n\r\n                    <div");

WriteLiteral(" class=\"iconfont icon-yaochi input-view-left\"");

WriteLiteral(" style=\"color:#33559d;width:30px;\"");

WriteLiteral(">\r\n\r\n                    </div>\r\n\r\n                    <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(" style=\"margin-left:40px;\"");

WriteLiteral(">\r\n\r\n                        <div");

WriteLiteral(" style=\" float:right; width:120px;\"");

WriteLiteral(">\r\n                            <a");

WriteLiteral(" target-input=\"tel\"");

WriteLiteral(" class=\"sms-button-enabled\"");

WriteLiteral(" id=\"code_btnGetCode\"");

WriteLiteral(">获取验证码</a>\r\n                        </div>\r\n\r\n                        <div");

WriteLiteral(" style=\" margin-right:120px;\"");

WriteLiteral(">\r\n                            <input");

WriteLiteral(" class=\"input-text\"");

WriteLiteral(" placeholder=\"请输入验证码\"");

WriteLiteral(" id=\"code\"");

WriteLiteral(" name=\"code\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" validate=\"on\"");

WriteLiteral(" allowempty=\"false\"");

WriteLiteral(" emptyerror=\"请输入手机验证码\"");

WriteLiteral(" maxlength=\"6\"");

WriteLiteral(" minlength=\"6\"");

WriteLiteral(" />\r\n                        </div>\r\n\r\n                        <div");

WriteLiteral(" style=\" clear:both\"");

WriteLiteral("></div>\r\n\r\n                    </div>\r\n\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"input-last-view\"");

WriteLiteral(">\r\n\r\n                    <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(" style=\"margin-left:20px;\"");

WriteLiteral(">\r\n\r\n                        <div");

WriteLiteral(" class=\"iconfont icon-tishi input-view-left\"");

WriteLiteral(" style=\"color:#a6a6a6;font-size:14px;width:auto\"");

WriteLiteral(">\r\n\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\"color: #a6a6a6;font-size: 12px;\"");

WriteLiteral(">请将手机号与当前微信号绑定，否则将无法关注该企业号。</div>\r\n                    </div>\r\n\r\n                </div>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"input-button-cancel\"");

WriteLiteral(" id=\"btnSave\"");

WriteLiteral(">确定</div>\r\n        </form>\r\n    </div>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 3310), Tuple.Create("\"", 3367)
, Tuple.Create(Tuple.Create("", 3316), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("jquery/jquery-1.11.1.js", true)
, 3316), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 3414), Tuple.Create("\"", 3478)
, Tuple.Create(Tuple.Create("", 3420), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("jquery/jquery-crmextend-1.0.js", true)
, 3420), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 3525), Tuple.Create("\"", 3588)
, Tuple.Create(Tuple.Create("", 3531), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("bootstrap/js/bootstrap.min.js", true)
, 3531), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 3635), Tuple.Create("\"", 3701)
, Tuple.Create(Tuple.Create("", 3641), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("bootstrap/js/bootstrap.extend.js", true)
, 3641), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 3748), Tuple.Create("\"", 3834)
, Tuple.Create(Tuple.Create("", 3754), Tuple.Create<System.Object, System.Int32>(ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.dialog.2.0.js", true)
, 3754), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 3881), Tuple.Create("\"", 3965)
, Tuple.Create(Tuple.Create("", 3887), Tuple.Create<System.Object, System.Int32>(ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.validate.js", true)
, 3887), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n            $(function () {\r\n\r\n                $(\'[validate=\"on\"]\').validate(\'on\');\r\n\r\n                ModifyBtn();\r\n\r\n                $(\"#btnSave\").click(function () {\r\n                    if ($(this).attr(\'class\') == \"input-button-cancel\") {\r\n                        return;\r\n                    }\r\n                    var v = $(\'input\').validate(\'check\');\r\n                    if (v.validate) {\r\n                        submitData();\r\n                    } else {\r\n                        $(document.body).dialogbox(\'open\', { html: v.error, title: \'操作提示\' });\r\n                    }\r\n                });\r\n\r\n                $(\'#code\').bind(\'input\', function () {\r\n                    ModifyBtn();\r\n                });\r\n\r\n                $(\"#code_btnGetCode\").click(function () {\r\n                    var targetInput = $(\'#\' + $(this).attr(\'target-input\'));\r\n                    var mySelf = $(this);\r\n                    GetValidateCode(mySelf, targetInput);\r\n                });\r\n\r\n            });\r\n\r\n            //处理是否可以提交\r\n            function ModifyBtn() {\r\n                var tel = $(\"#tel\").val().trim()\r\n                var code = $(\"#code\").val().trim();\r\n                if (tel != \"\" && code != \"\" && code.length == 6) {\r\n                    $(\"#btnSave\").removeClass(\"input-button-cancel\");\r\n                    $(\"#btnSave\").addClass(\"input-button-confirm\");\r\n                } else {\r\n                    $(\"#btnSave\").removeClass(\"input-button-confirm\");\r\n                    $(\"#btnSave\").addClass(\"input-button-cancel\");\r\n                }\r\n            }\r\n\r\n            //保存\r\n            function submitData() {\r\n\r\n                $(document.body).dialogbox(\'loading\');\r\n\r\n                $.post(\"");

            
            #line 508 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
             Write(ResourceRef.Url("~/WeiXinApp_InterunitCircleOutSide/CheckPhoneValidateCode/"));

            
            #line default
            #line hidden
WriteLiteral("\",\r\n                    { tel: $(\"#tel\").val().trim(), code: $(\"#code\").val().trim(), oldPh" +
"one: \'");

            
            #line 509 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
                                                                                                                         Write(ViewBag.BeforePhone);

            
            #line default
            #line hidden
WriteLiteral("\' },\r\n                    function (result) {\r\n                        $(document.body)" +
".dialogbox(\'closeloading\');\r\n                        if (result.error) {\r\n                         " +
"   $(document.body).dialogbox(\'open\', { html: result.error.message, title: \'错误提示\' });\r\n                 " +
"       } else {\r\n                            if (\'");

            
            #line 514 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
                          Write(ViewBag.BeforePhone);

            
            #line default
            #line hidden
WriteLiteral(@"' != '') {
                                //手机修改成功
                                window.location.href = '");

            
            #line 516 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
                                                   Write(ResourceRef.Url("~/WeiXinApp_InterunitCircleOutSide/UserInfoModify/"));

            
            #line default
            #line hidden
WriteLiteral("?phone=\' + $(\"#tel\").val().trim() + \"&rd=\" + Math.random();\r\n                      " +
"      } else {\r\n                                window.location.href = \'");

            
            #line 518 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
                                                   Write(ResourceRef.Url("~/WeiXinApp_InterunitCircleOutSide/CommunityRegister/?employeeId=" + user));

            
            #line default
            #line hidden
WriteLiteral("&tel=\' + $(\"#tel\").val().trim() + \"&rd=\" + Math.random();\r\n                     " +
"       }\r\n                        }\r\n                    });\r\n            }\r\n\r\n         " +
"   var timer;// 定义一个定时器\r\n            var disTime = 60;// 定义获得一次短信验证码后再次获取" +
"需要等待的时间\r\n            var lastNum;    //上一次输入的手机号码\r\n            var isGetCheck " +
"= true;//是否可以点击\r\n            var oc = 0;//点击获取验证码的次数\r\n\r\n            //获取手机号验" +
"证码\r\n            function GetValidateCode(mySelf, targetInput) {\r\n\r\n                if (isGetC" +
"heck == false) {\r\n                    return;\r\n                }\r\n                if (oc > " +
"2) {\r\n                    $(document.body).dialogbox(\'open\', { html: \'您已经获取了多次验证码，请耐心等待！" +
"\', title: \'操作提示\' });\r\n                    return;\r\n                }\r\n\r\n                var " +
"tel = targetInput.val().trim();\r\n                var rgex = /^\\+?\\d{0,4}((013|014|015|017|018|1" +
"3|14|15|17|18)\\d{9}|(0189|0187|0186|189|187|186)\\d{8})$/.test(tel.replace(/\\s/gi, \'\'));\r\n       " +
"         //数据校验\r\n                if (tel == undefined || tel == \"\") {\r\n                    $(d" +
"ocument.body).dialogbox(\'open\', { html: \'请输入手机号码！\', title: \'操作提示\' });\r\n                    retu" +
"rn;\r\n                } else if (tel.length != 11 || isNaN(tel) || rgex == false) {\r\n               " +
"     $(document.body).dialogbox(\'open\', { html: \'请输入正确的手机号码！\', title: \'操作提示\' });\r\n                    " +
"return;\r\n                }\r\n\r\n                if (tel != lastNum) {\r\n                    lastNum = " +
"tel;\r\n                    oc++;//次数增加\r\n                }\r\n\r\n                isGetCheck = false;\r\n  " +
"              $.ajax({\r\n                    type: \"post\",\r\n                    url: \'");

            
            #line 639 "..\..\Views\WeiXinApp_InterunitCirclePhoneValidate\PhoneValidate.cshtml"
                     Write(ResourceRef.Url("~/WeiXinApp_InterunitCircleOutSide/GetValidateCode/"));

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                    cache: false,\r\n                    datatype: \"json\",\r\n     " +
"               data: { receiverMobile: tel },\r\n                    success: function (result) " +
"{\r\n                        if (result.error) {\r\n                            $(document.body).d" +
"ialogbox(\'open\', { html: result.error.message, title: \'错误提示\' });\r\n                            " +
"isGetCheck = true;\r\n                        } else {\r\n                            mySelf.attr(\'di" +
"sabled\', \'disabled\');\r\n                            mySelf.removeClass(\"sms-button-enabled\");\r\n      " +
"                      mySelf.addClass(\"sms-button-disabled\");\r\n\r\n                            //测试" +
"用(短信发送功能故障暂时使用)\r\n                            //$(\"#code\").val(result.value);\r\n           " +
"                 ModifyBtn();\r\n\r\n                            var timer = setInterval(function ()" +
" {\r\n                                mySelf.html(\"(\" + disTime + \"S)重新发送\");\r\n\r\n            " +
"                    if (disTime == 0) {\r\n                                    clearInterval(time" +
"r);\r\n                                    mySelf.html(\'重新获取\');\r\n                                " +
"    mySelf.removeClass(\"sms-button-disabled\");\r\n                                    mySelf.addCla" +
"ss(\"sms-button-enabled\");\r\n                                    mySelf.removeAttr(\'disabled\');\r\n        " +
"                            disTime = 60;\r\n                                    isGetCheck = true;\r\n   " +
"                             }\r\n                                disTime--;\r\n                      " +
"      }, 1000);\r\n                            $(document.body).dialogbox(\'open\', { html: \'动态验证码已发送,请" +
"耐心等待！\', title: \'操作提示\' });\r\n                        }\r\n                    },\r\n                    error: " +
"function (xhr) {\r\n                        $(document.body).dialogbox(\'open\', { html: \'动态验证码发送失败！状态:\' " +
"+ xhr.status, title: \'错误提示\' });\r\n                        isGetCheck = true;\r\n                  " +
"  }\r\n                });\r\n            }\r\n\r\n    </script>\r\n\r\n</body>\r\n</html>\r\n\r\n\r\n\r\n\r\n\r\n");
        }
    }
}
#pragma warning restore 1591
