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
    
    #line 1 "..\..\Views\Plug_QYHInterunitCircle\MemberRightSetting.cshtml"
    using ZalvoLio.Plugin.LorleVik;
    
    #line default
    #line hidden

    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/MemberRightSetting.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_MemberRightSetting_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.LorleVik.CommunityInterunitRightInfo>
    {
        public _Views_Plug_QYHInterunitCircle_MemberRightSetting_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");


            
            #line 3 "..\..\Views\Plug_QYHInterunitCircle\MemberRightSetting.cshtml"
   

    ViewBag.Title = "权限设置";
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    Html.IncludeUIModule(UIModuleType.BaseUiWidget, UIModuleType.BaseUtilWidget);

            
            #line default
            #line hidden
WriteLiteral("\r\n");


DefineSection("Style", () => {

WriteLiteral("\r\n\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .table2 {\r\n            border-collapse: collapse;\r\n            width:" +
" 100%;\r\n        }\r\n\r\n            .table2 td {\r\n                background-color:" +
" #fff;\r\n                padding: 5px;\r\n            }\r\n\r\n        .table2-td1 {\r" +
"\n            width: 100px;\r\n        }\r\n    </style>\r\n");


});

DefineSection("Body", () => {

WriteLiteral("\r\n\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"ID\"");

WriteLiteral(" name=\"ID\"");

WriteAttribute("value", Tuple.Create(" value=\"", 807), Tuple.Create("\"", 824)
            
            #line 31 "..\..\Views\Plug_QYHInterunitCircle\MemberRightSetting.cshtml"
, Tuple.Create(Tuple.Create("", 815), Tuple.Create<System.Object, System.Int32>(Model.ID
            
            #line default
            #line hidden
, 815), false)
);

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"ObjectTypeID\"");

WriteLiteral(" name=\"ObjectTypeID\"");

WriteAttribute("value", Tuple.Create(" value=\"", 896), Tuple.Create("\"", 923)
            
            #line 32 "..\..\Views\Plug_QYHInterunitCircle\MemberRightSetting.cshtml"
, Tuple.Create(Tuple.Create("", 904), Tuple.Create<System.Object, System.Int32>(Model.ObjectTypeID
            
            #line default
            #line hidden
, 904), false)
);

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"RightType\"");

WriteLiteral(" name=\"RightType\"");

WriteAttribute("value", Tuple.Create(" value=\"", 989), Tuple.Create("\"", 1020)
            
            #line 33 "..\..\Views\Plug_QYHInterunitCircle\MemberRightSetting.cshtml"
, Tuple.Create(Tuple.Create("", 997), Tuple.Create<System.Object, System.Int32>((int)Model.RightType
            
            #line default
            #line hidden
, 997), false)
);

WriteLiteral(" />\r\n        <table");

WriteLiteral(" class=\"table2\"");

WriteLiteral(" cellspacing=\"3\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(">\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"table2-td1\"");

WriteLiteral(">外部员工管理</td>\r\n                <td>\r\n                    <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" ");

            
            #line 38 "..\..\Views\Plug_QYHInterunitCircle\MemberRightSetting.cshtml"
Write(Html.Raw(Model.AttentionManager ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" id=\"AttentionManager\" name=\"AttentionManager\" value=\"1\" /><label");

WriteLiteral(" for=\"AttentionManager\"");

WriteLiteral(">外部员工管理</label>\r\n                </td>\r\n            </tr>\r\n        </ta" +
"ble>\r\n    </form>\r\n\r\n    <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btSave\"");

WriteLiteral(" name=\"btSave\"");

WriteLiteral(" value=\"保存\"");

WriteLiteral(" tabindex=\"20\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btClose\"");

WriteLiteral(" name=\"btClose\"");

WriteLiteral(" value=\"关闭\"");

WriteLiteral(" tabindex=\"21\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n    </div>\r\n\r\n");


});

DefineSection("Script", () => {

WriteLiteral("\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        var layoutBase = crm.widgets.LayoutBase;\r\n        var panel = new crm." +
"widgets.Panel({ showTitle: false, padding: \'5\', content: { t: layoutBase.Conte" +
"ntType.DomNode, v: \'form1\' } });\r\n\r\n        $(function () {\r\n            var v" +
"p = crm.widgets.ViewPort.getInstance();\r\n            vp.load(function () {\r\n" +
"                $(document.body).click(function (e) {\r\n                    " +
"var elid = e.target.id;\r\n                    if (elid === \'btSave\') {\r\n       " +
"                 var p = $.formSerialize(\'form1\');\r\n                        p." +
"AttentionManager = $(\'#AttentionManager\').prop(\'checked\');\r\n\r\n               " +
"         top.crm.widgets.MessageBox.waitBox(\'正在保存，请稍等...\', 100000);\r\n              " +
"          $.post(\'");

            
            #line 98 "..\..\Views\Plug_QYHInterunitCircle\MemberRightSetting.cshtml"
           Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/SaveMemberRight/"));

            
            #line default
            #line hidden
WriteLiteral("\', p, function (re) {\r\n                            top.crm.widgets.Me" +
"ssageBox.closeWaitbox();\r\n                            if (re.error) {\r\n      " +
"                          top.crm.widgets.MessageBox.error(re.error.message," +
" \'操作错误\');\r\n                            }\r\n                            else {" +
"\r\n                                top.crm.widgets.MessageBox.success(\'保存成功。\'" +
", \'操作成功\', function () {\r\n                                    top.crm.widgets" +
".Dialog.close2(window);\r\n                                });\r\n               " +
"             }\r\n                        }, \'json\');\r\n                    }\r" +
"\n                    else if (elid === \'btClose\') {\r\n                        to" +
"p.crm.widgets.Dialog.close2(window);\r\n                    }\r\n                });" +
"\r\n            });\r\n\r\n            vp.init({\r\n                m: { content: { t:" +
" layoutBase.ContentType.Control, v: panel }, margin: \'5\' },\r\n                b: { h" +
"eight: 32, minHeight: 32, maxHeight: 32, split: false, margin: \'5\', content: { t" +
": layoutBase.ContentType.DomNode, v: \'buttons\' } }\r\n            });\r\n        })" +
";\r\n    </script>\r\n");


});

        }
    }
}
#pragma warning restore 1591
