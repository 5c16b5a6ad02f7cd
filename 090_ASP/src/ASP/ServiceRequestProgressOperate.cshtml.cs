#pragma warning disable 1591

namespace ASP
{
    using System;

    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ServiceRequestProgressOperate.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_ServiceRequestProgressOperate_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Views_Plug_QYHInterunitCircle_ServiceRequestProgressOperate_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

  
    ViewBag.Title = "诊断与处理";
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ZalvoLio.Common.Web.ResourceRef.IncludeUIModule(this,
        ZalvoLio.Common.Web.UIModuleType.Common,
        ZalvoLio.Common.Web.UIModuleType.Ext,
        ZalvoLio.Common.Web.UIModuleType.Ext_Ajax,
        ZalvoLio.Common.Web.UIModuleType.Ext_ConfirmBox,
        ZalvoLio.Common.Web.UIModuleType.Ext_Messager,
        ZalvoLio.Common.Web.UIModuleType.Ext_Validate);
    

WriteLiteral("\r\n\r\n");




DefineSection("Style", () => {

WriteLiteral("\r\n\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n\r\n        .textbox1 {\r\n            width: 573px;\r\n            border:0;\r\n            " +
"background:none;\r\n            background-color:#edf3fa;\r\n            height:150px;\r\n        " +
"}\r\n    </style>\r\n");
});

WriteLiteral("\r\n");


DefineSection("Body", () => {

WriteLiteral("\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" style=\" padding:0 5px;\"");

WriteLiteral(">\r\n            <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"ServiceRequestId\"");

WriteLiteral(" name=\"ServiceRequestId\"");

WriteAttribute("value", Tuple.Create(" value=\"", 934), Tuple.Create("\"", 967)
, Tuple.Create(Tuple.Create("", 942), Tuple.Create<System.Object, System.Int32>(ViewBag.ServiceRequestId
#line default
#line hidden
, 942), false)
);

WriteLiteral(" />\r\n            <div");

WriteLiteral(" style=\" font-size:14px; padding:5px 0;\"");

WriteLiteral(">诊断与处理</div>\r\n            <div>\r\n                <textarea");

WriteLiteral(" placeholder=\"请填写诊断与处理\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral(" id=\"Remark\"");

WriteLiteral(" name=\"Remark\"");

WriteLiteral(" maxlength=\"500\"");

WriteLiteral("></textarea>\r\n            </div>\r\n            <div");

WriteLiteral(" style=\" padding:5px 0;\"");

WriteLiteral(">\r\n                <span>服务请求状态</span>\r\n                <input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" id=\"notcompleted\"");

WriteLiteral(" name=\"IsCompleted\"");

WriteLiteral(" checked=\"checked\"");

WriteLiteral(" value=\"false\"");

WriteLiteral(" />\r\n                <label");

WriteLiteral(" for=\"notcompleted\"");

WriteLiteral(">未完成</label>\r\n                <input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" id=\"completed\"");

WriteLiteral(" name=\"IsCompleted\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" />\r\n                <label");

WriteLiteral(" for=\"completed\"");

WriteLiteral(">已完成</label>\r\n            </div>\r\n        </div>\r\n");

WriteLiteral("        ");
Write(Html.Raw(ZalvoLio.Web.CrmCommonWidgetsUploader.RenderAnnexListAndButton(this, "serviceRequestProgressAnnex", ViewBag.AnnexList)));

WriteLiteral("\r\n        <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(" class=\"buttons\"");

WriteLiteral(">\r\n            <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btnSave\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" value=\"保存\"");

WriteLiteral(" />\r\n            <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btnClose\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" value=\"关闭\"");

WriteLiteral(" />\r\n        </div>\r\n    </form>\r\n");
});

WriteLiteral("\r\n");


DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        var messageBox = top.crm.widgets.MessageBox;\r\n        //\r\n        $(f" +
"unction () {\r\n            var layoutBase = crm.widgets.LayoutBase;\r\n\r\n\r\n            c" +
"rm.widgets.ViewPort.getInstance().load(function () {\r\n\r\n                crm.widgets.V" +
"alidate.addValidate({ target: \'Remark\', maxLength: 500, lengthErrMsg: \'备注不能超过" +
"500个字符。\' });\r\n\r\n                $(\'#btnSave\').click(function () {\r\n                    " +
"save();\r\n                });\r\n\r\n                $(\'#btnClose\').click(function () {" +
"\r\n                    top.crm.widgets.Dialog.close2(window,true,true);\r\n                }" +
");\r\n            }).init({\r\n                m: { content: { t: layoutBase.ContentType." +
"DomNode, v: \'form1\' }, margin: \'5\' },\r\n                b: { height: 32, minHeight: 32" +
", maxHeight: 32, split: false, margin: \'5\', content: { t: layoutBase.ContentType.DomNode" +
", v: \'buttons\' } }\r\n            });\r\n        });\r\n\r\n\r\n        var save = function () {\r" +
"\n            if (crm.widgets.Validate.validateAll()) {\r\n\r\n                var serviceRequ" +
"estProgress = $.formSerialize(\'form1\');\r\n\r\n                if ($.isArray(serviceRequestP" +
"rogressAnnex.newAnnexLst)) {\r\n                    serviceRequestProgress.addAnnexLst = $" +
".JSON.encode(serviceRequestProgressAnnex.newAnnexLst);\r\n                }\r\n               " +
" if ($.isArray(serviceRequestProgressAnnex.deletedAnnexLst)) {\r\n                    service" +
"RequestProgress.deletedAnnexLst = serviceRequestProgressAnnex.deletedAnnexLst.join(\',\');" +
"\r\n                }\r\n\r\n                messageBox.waitBox(\'正在保存...\', 100000);\r\n           " +
"     $.post(\'");
Write(ZalvoLio.Common.Web.ResourceRef.Url("~/Plug_QYHInterunitCircle/SaveServiceRequestProgress/"));

WriteLiteral("\', serviceRequestProgress, function (res) {\r\n                        messageBox.cl" +
"oseWaitbox();\r\n                        if (res.error) {\r\n                            " +
"messageBox.error(res.error.message, \"操作错误\");\r\n                        }\r\n                " +
"        else {\r\n                            messageBox.success(\"保存成功。\", \"操作成功\", f" +
"unction () {\r\n                                top.crm.widgets.Dialog.close2(window, true" +
", true);\r\n                            });\r\n                        }\r\n                  " +
"  }, \'json\');\r\n            }\r\n        }\r\n\r\n    </script>\r\n");
});

        }
    }
}
#pragma warning restore 1591
