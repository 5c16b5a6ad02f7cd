#pragma warning disable 1591

namespace ZalvoLio.Plugin.HelpMeManageDLL.Views.Plug_HelpMe
{
    #line 1 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    using System;
    
    #line default
    #line hidden
    
    #line 2 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    using System.Collections.Generic;
    
    #line default
    #line hidden
    
    #line 3 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    using System.IO;
    
    #line default
    #line hidden
    
    #line 4 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    
    #line default
    #line hidden
    
    #line 5 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    
    #line default
    #line hidden
    
    #line 6 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    using System.Web.Mvc;
    
    #line default
    #line hidden
    
    #line 7 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    using System.Web.Mvc.Ajax;
    
    #line default
    #line hidden
    
    #line 8 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    using System.Web.Mvc.Html;
    
    #line default
    #line hidden
    
    #line 9 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    using System.Web.Routing;
    
    #line default
    #line hidden
    
    #line 10 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    #line 11 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    using ZalvoLio.Common.UIControls;
    
    #line default
    #line hidden
    
    #line 12 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    
    #line default
    #line hidden
    
    #line 13 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
    
    #line default
    #line hidden
    using System.Web.WebPages;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_HelpMe/HelpMeKfOperation.cshtml")]
    public class HelpMeKfOperation : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.HelpMeManage.HelpMeKfInfo>
    {
        public HelpMeKfOperation()
        {
        }
        public override void Execute()
        {

            
            #line 5 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
  
    ViewBag.Title = "客服添加或修改";
    Layout = "~/Views/Shared/LayoutBase.cshtml";

    ResourceRef.IncludeUIModule(this, UIModuleType._Common, UIModuleType.UIEditor, UIModuleType.defaultCss, UIModuleType.Validate);

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 11 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
DefineSection("Style", () => {

            
            #line default
            #line hidden
WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">           \r\n        .thead\r\n        {\r\n            text-align:right;\r\n        }\r\n  " +
"      .trhight\r\n        {\r\n            height:30px;\r\n            }\r\n    </style>\r\n");

            
            #line 25 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
});

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 27 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
DefineSection("Body", () => {

            
            #line default
            #line hidden
WriteLiteral("    \r\n    <div");

WriteLiteral(" id=\"form\"");

WriteLiteral(">    \r\n        <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false;\"");

WriteLiteral(">\r\n            <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"Id\"");

WriteLiteral(" name=\"Id\"");

WriteAttribute("value", Tuple.Create(" value=\"", 875), Tuple.Create("\"", 892)
            
            #line 33 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
, Tuple.Create(Tuple.Create("", 883), Tuple.Create<System.Object, System.Int32>(Model.Id
            
            #line default
            #line hidden
, 883), false)
);

WriteLiteral(" />\r\n            <table");

WriteLiteral(" class=\"t\"");

WriteLiteral(" style=\"margin:10px;\"");

WriteLiteral(" cellpadding=\"5\"");

WriteLiteral(" cellspacing=\"3\"");

WriteLiteral(">\r\n                <tr");

WriteLiteral(" class=\"trhight\"");

WriteLiteral(">\r\n                    <td");

WriteLiteral(" class=\"thead\"");

WriteLiteral(">CRM账号<span");

WriteLiteral(" style=\"color:Red\"");

WriteLiteral(">*</span></td>\r\n                    <td>\r\n");

WriteLiteral("                        ");

            
            #line 41 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
                    Write(Html.Raw(CrmCommonWidgets.EmployeeCommBox2(this, "EmployeeTypeID", "CRM职员", true,
                                                               new EmployeeCommBox2Options { commonPersonalGroupType = null, onlyHasCheckRight = false, checkRightTypeStr = "", onlyoperator = true, excludeids = Model.EmployeeTypeId, includeself = true, includeadmin = true },
                                                               205, 0, new List<ZalvoLio.Model.EmployeeInfo> { new ZalvoLio.Model.EmployeeInfo() { TypeID = Model.EmployeeTypeId, Name = Model.EmployeeName } })));

            
            #line default
            #line hidden
WriteLiteral("\r\n                    </td>\r\n                </tr>\r\n                <tr");

WriteLiteral(" class=\"trhight\"");

WriteLiteral(">\r\n                    <td");

WriteLiteral(" class=\"thead\"");

WriteLiteral(">帮我吧账号<span");

WriteLiteral(" style=\"color:Red\"");

WriteLiteral(">*</span></td>\r\n                    <td><input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" id=\"BwbId\"");

WriteLiteral(" name=\"BwbId\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral(" maxlength=\"50\"");

WriteLiteral(" style=\"width:200px;\"");

WriteAttribute("value", Tuple.Create(" value=\"", 2204), Tuple.Create("\"", 2224)
            
            #line 50 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
, Tuple.Create(Tuple.Create("", 2212), Tuple.Create<System.Object, System.Int32>(Model.BwbId
            
            #line default
            #line hidden
, 2212), false)
);

WriteLiteral("/></td>\r\n                </tr>                \r\n            </table>\r\n        </f" +
"orm>            \r\n    </div>\r\n    <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(">    \r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btSave\"");

WriteLiteral(" name=\"btSave\"");

WriteLiteral(" value=\"保存\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btClose\"");

WriteLiteral(" name=\"btClose\"");

WriteLiteral(" value=\"关闭\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n    </div>\r\n");

            
            #line 65 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
});

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 67 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
DefineSection("Script", () => {

            
            #line default
            #line hidden
WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        $(function () {\r\n            var layoutBase = crm.widgets.LayoutBase;\r\n\r" +
"\n            crm.widgets.ViewPort.getInstance().load(function () {\r\n                $(" +
"\"#BwbId\").focus();\r\n\r\n                crm.widgets.Validate.addValidate({ target: \'BwbId\'" +
", allowEmpty: false, emptyErrMsg: \'帮我吧账号不能为空。\' });\r\n\r\n                $(\'#btSave" +
"\').click(function () {\r\n                    if (crm.widgets.Validate.validateAll()) {" +
"\r\n                        var model = $.formSerialize(\'form1\', \'o\');\r\n              " +
"          top.crm.widgets.MessageBox.waitBox(\'正在保存，请稍等...\', 100000);\r\n            " +
"            $.post(\'");

            
            #line 81 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
                       Write(ResourceRef.Url("~/Plug_HelpMe/HelpMeKfSave/"));

            
            #line default
            #line hidden
WriteLiteral("\', model, function (re) {\r\n                            top.crm.widgets.MessageBo" +
"x.closeWaitbox();\r\n                            if (re.error) {\r\n                       " +
"         top.crm.widgets.MessageBox.error(re.error.message, \'操作错误\');\r\n               " +
"             }\r\n                            else {\r\n                                top" +
".crm.widgets.MessageBox.success(\'保存成功。\', \'操作成功\', function () {\r\n                    " +
"                top.crm.widgets.Dialog.close2(window, true);\r\n                          " +
"      });\r\n                            }\r\n                        }, \'json\');\r\n      " +
"              }\r\n                });\r\n\r\n                $(\'#btClose\').click(function " +
"() {\r\n                    top.crm.widgets.Dialog.close2(window);\r\n                });" +
"\r\n            }).init({\r\n                m: { content: { t: layoutBase.ContentType.Dom" +
"Node, v: \'form\' }, margin: \'5\' },\r\n                b: { height: 32, minHeight: 32, max" +
"Height: 32, split: false, margin: \'5\', content: { t: layoutBase.ContentType.DomNode, v:" +
" \'buttons\'} }\r\n            });\r\n        });\r\n    </script>\r\n");

            
            #line 98 "Views\Plug_HelpMe\HelpMeKfOperation.cshtml"
});

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
