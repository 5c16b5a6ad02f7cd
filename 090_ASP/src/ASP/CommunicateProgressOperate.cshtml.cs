#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/CommunicateProgressOperate.cshtml")]
    public class _Views_WeiXinApp_InterunitCircleInSide_CommunicateProgressOperate_cshtml : System.Web.Mvc.WebViewPage<object>
    {
#line hidden

        public _Views_WeiXinApp_InterunitCircleInSide_CommunicateProgressOperate_cshtml()
        {

        }
        public override void Execute()
        {
            WriteLiteral("\r\n");

            
            #line 25 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
  
    ViewBag.Title = "新增沟通进展";

#line default
#line hidden
            
            #line 27 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
             
    Layout = ViewBag.Layout;

#line default
#line hidden
            WriteLiteral("\r\n\r\n");

            DefineSection("Style", () => {

    WriteLiteral("\r\n<link");

    WriteLiteral(" type=\"text/css\"");

    WriteAttribute("href", Tuple.Create(" href=\"", 244), Tuple.Create("\"", 321)
    
    #line 32 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
, Tuple.Create(Tuple.Create("", 251), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.ResourceUrl("bootstrap/css/bootstrap.datetimepicker.css")
    
    #line default
    #line hidden
, 251), false)
);

    WriteLiteral(" rel=\"Stylesheet\"");

    WriteLiteral(" />\r\n<style");

    WriteLiteral(" type=\"text/css\"");

    WriteLiteral(">\r\n\r\n</style>\r\n\r\n");

});

            WriteLiteral("\r\n");

            DefineSection("Body", () => {

    WriteLiteral("\r\n<form");

    WriteLiteral(" id=\"form1\"");

    WriteLiteral(" name=\"form1\"");

    WriteLiteral(" action=\"\"");

    WriteLiteral(" onsubmit=\"return false\"");

    WriteLiteral(">\r\n    <input");

    WriteLiteral(" type=\"hidden\"");

    WriteLiteral(" id=\"CommunicateId\"");

    WriteLiteral(" name=\"CommunicateId\"");

    WriteAttribute("value", Tuple.Create(" value=\"", 534), Tuple.Create("\"", 564)
    
    #line 43 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
                                                , Tuple.Create(Tuple.Create("", 542), Tuple.Create<System.Object, System.Int32>(ViewBag.CommunicateId
    
    #line default
    #line hidden
, 542), false)
);

    WriteLiteral(" />\r\n    <div");

    WriteLiteral(" class=\"save-btn-bottom\"");

    WriteLiteral(">\r\n        <div");

    WriteLiteral(" style=\" padding:10px 0 0 10px;\"");

    WriteLiteral(">\r\n            <textarea");

    WriteLiteral(" id=\"Content\"");

    WriteLiteral(" class=\"validate-error form-control detail-two-form-control\"");

    WriteLiteral(" emptyerror=\"请填写进展内容\"");

    WriteLiteral(" allowempty=\"false\"");

    WriteLiteral(" validate=\"on\"");

    WriteLiteral(" aria-describedby=\"Content-addon\"");

    WriteLiteral(" placeholder=\"请填写进展内容\"");

    WriteLiteral(" name=\"Content\"");

    WriteLiteral(" rows=\"5\"");

    WriteLiteral(" style=\"resize:none;\"");

    WriteLiteral(" title=\"请填写进展内容\"");

    WriteLiteral("></textarea>\r\n        </div>\r\n");

    
    #line 51 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
        Html.RenderPartial("EmotionViewForWeiXin", new ViewDataDictionary { { "InputBox", "Content" } });

    
    #line default
    #line hidden
    
    #line 53 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
         Html.RenderPartial("AnnexOperationForWeiXin", new ViewDataDictionary { { "DisabledAudio", false } });

    
    #line default
    #line hidden
    WriteLiteral("\r\n");

    
    #line 55 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
        
        if (ViewBag.DisabledWeiXin != null && !ViewBag.DisabledWeiXin && ViewBag.jsSdkConfig != null && !string.IsNullOrWhiteSpace(ViewBag.jsSdkConfig.Signature))
        {

    
    #line default
    #line hidden
    WriteLiteral("            <div");

    WriteLiteral(" style=\"color:#33569f; padding-left:10px;\"");

    WriteLiteral(">\r\n");

    
    #line 58 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
                Html.RenderPartial("LocationForWeiXin");

    
    #line default
    #line hidden
    WriteLiteral("\r\n            </div>\r\n");

    
    #line 60 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
        }

    
    #line default
    #line hidden
    WriteLiteral("\r\n");

    
    #line 62 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
        Html.RenderPartial("ToScheduleViewForWeiXin", new ViewDataDictionary
        {
            { "EnableSchedule",ViewBag.EnableSchedule},
            { "Receiver",ViewBag.ReceiverLst},
            {"DisabledWeiXin",ViewBag.DisabledWeiXin},
            { "jsSdkConfig",ViewBag.jsSdkConfig},
            {"ToSchedule",ViewBag.ToSchedule},
            { "ShowLocation",false}
        });

    
    #line default
    #line hidden
    WriteLiteral("\r\n    </div>\r\n    <div");

    WriteLiteral(" class=\"operatepage-button-container\"");

    WriteLiteral(">\r\n        <button");

    WriteLiteral(" type=\"button\"");

    WriteLiteral(" id=\"btnSave\"");

    WriteLiteral(" class=\"btn btn-primary btn-lg btn-block submitbtn-color\"");

    WriteLiteral(">保存</button>\r\n    </div>\r\n</form>\r\n\r\n");

});

            WriteLiteral("\r\n");

            DefineSection("Script", () => {

    WriteLiteral("\r\n<script");

    WriteAttribute("src", Tuple.Create(" src=\"", 2076), Tuple.Create("\"", 2142)
    
    #line 76 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
         , Tuple.Create(Tuple.Create("", 2082), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.ResourceUrl("bootstrap/js/bootstrap.dialog.js")
    
    #line default
    #line hidden
, 2082), false)
);

    WriteLiteral(" type=\"text/javascript\"");

    WriteLiteral("></script>\r\n<script");

    WriteAttribute("src", Tuple.Create(" src=\"", 2185), Tuple.Create("\"", 2253)
    
    #line 77 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
         , Tuple.Create(Tuple.Create("", 2191), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.ResourceUrl("bootstrap/js/bootstrap.validate.js")
    
    #line default
    #line hidden
, 2191), false)
);

    WriteLiteral(" type=\"text/javascript\"");

    WriteLiteral("></script>\r\n<script");

    WriteAttribute("src", Tuple.Create(" src=\"", 2296), Tuple.Create("\"", 2360)
    
    #line 78 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
, Tuple.Create(Tuple.Create("", 2302), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.ResourceUrl("bootstrap/js/bootstrap.page.js")
    
    #line default
    #line hidden
, 2302), false)
);

    WriteLiteral(" type=\"text/javascript\"");

    WriteLiteral("></script>\r\n\r\n<script");

    WriteAttribute("src", Tuple.Create(" src=\"", 2405), Tuple.Create("\"", 2479)
    
    #line 80 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
             , Tuple.Create(Tuple.Create("", 2411), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.ResourceUrl("bootstrap/js/bootstrap.datetimepicker.js")
    
    #line default
    #line hidden
, 2411), false)
);

    WriteLiteral(" type=\"text/javascript\"");

    WriteLiteral("></script>\r\n\r\n<script");

    WriteLiteral(" type=\"text/javascript\"");

    WriteAttribute("src", Tuple.Create(" src=\"", 2547), Tuple.Create("\"", 2606)
, Tuple.Create(Tuple.Create("", 2553), Tuple.Create("http://api.map.baidu.com/api?v=2.0&ak=", 2553), true)
    
    #line 82 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
                                                                 , Tuple.Create(Tuple.Create("", 2591), Tuple.Create<System.Object, System.Int32>(ViewBag.MapKey
    
    #line default
    #line hidden
, 2591), false)
);

    WriteLiteral("></script>\r\n\r\n<script");

    WriteLiteral(" type=\"text/javascript\"");

    WriteLiteral(">\r\n\r\n\r\n    $(function () {\r\n\r\n\r\n\r\n        $(\'#Content_EmotionButton\').click(function () {\r\n\r\n\r\n\r\n        });\r\n\r\n        //验证\r\n        $(\'[validate=\"on\"]\').validate(\'on\');\r\n        //保存\r\n        $(\'#btnSave\').click(function () {\r\n\r\n            var v = $(\'[validate=\"on\"]\').validate(\'check\');\r\n            if (!v.validate) {\r\n                $.bootstrap.dialog.open({ html: v.error });\r\n                return;\r\n            }\r\n\r\n            var progress = $.formSerialize(\'form1\', \'o\');\r\n\r\n            if ($.isEmpty($(\'#AdressName\').val())) {\r\n\r\n                $.bootstrap.dialog.open({ html: \'地理位置定位失败，请重新定位。\' });\r\n\r\n                return;\r\n\r\n            }\r\n            \r\n            progress.Address = $(\'#AdressName\').val();\r\n\r\n            if ($.isArray(addAnnexList)) {\r\n                progress.addAnnexLst = $.JSON.encode(addAnnexList);\r\n            }\r\n            //\r\n            progress.AllDay = $(\"#isAllDay\").prop(\'checked\');\r\n\r\n            //微信消息\r\n            progress.AppKey = \'");

    
    #line 132 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
                       Write(ViewBag.AppKey);

    
    #line default
    #line hidden
    WriteLiteral("\';\r\n            progress.AppName = \'");

    
    #line 133 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
                       Write(ViewBag.AppName);

    
    #line default
    #line hidden
    WriteLiteral("\';\r\n            progress.JumpPageUrl = \'");

    
    #line 134 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
                        Write(ViewBag.CommunicateDetailUrl);

    
    #line default
    #line hidden
    WriteLiteral("\';\r\n\r\n            $.bootstrap.dialog.loading();\r\n            $.post(\'");

    
    #line 137 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
              Write(ZalvoLio.Common.Web.ResourceRef.Url("~/WeiXinApp_InterunitCircleInSide/CommunicateProgressOperate/"));

    
    #line default
    #line hidden
    WriteLiteral(@"', progress, function (re) {
                $.bootstrap.dialog.closeloading();
                if (re.error) {

                    $.bootstrap.dialog.open({ title: '错误', html: re.error.message });

                }
                else {
                    $.bootstrap.replaceGoUrl('");

    
    #line 145 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
                                        Write(ViewBag.CommunicateDetailUrl);

    
    #line default
    #line hidden
    WriteLiteral("?communicateId=");

    
    #line 145 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateProgressOperate.cshtml"
                                                                              Write(ViewBag.CommunicateId);

    
    #line default
    #line hidden
    WriteLiteral("\' + \'&_\' + Math.random());\r\n\r\n                }\r\n\r\n            }, \'json\');\r\n\r\n        });\r\n\r\n    });\r\n\r\n</script>\r\n\r\n");

});

        }
    }
}
#pragma warning restore 1591
