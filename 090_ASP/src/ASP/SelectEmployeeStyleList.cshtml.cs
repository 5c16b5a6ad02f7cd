namespace ASP {
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;

    #line 4 "..\..\Views\Plug_QYHInterunitCircle\SelectEmployeeStyleList.cshtml"
    using ZalvoLio.Common.Web;

    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/SelectEmployeeStyleList.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_SelectEmployeeStyleList_cshtml : System.Web.Mvc.WebViewPage<System.Data.DataTable> {
public _Views_Plug_QYHInterunitCircle_SelectEmployeeStyleList_cshtml() {
}
public override void Execute() {

            
            #line 4 "..\..\Views\Plug_QYHInterunitCircle\SelectEmployeeStyleList.cshtml"
  
    ViewBag.Title="职员类型选择";
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, UIModuleType.Default, UIModuleType.EasyUIPlatForm, UIModuleType.Dialog, UIModuleType.Layout);

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");


DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .operatorlst, .customreport\r\n        {\r\n            list-style: none;\r\n         " +
"   display: block;\r\n            clear: both;\r\n            padding: 3px;\r\n         " +
"   margin: 5px 0 0 10px;\r\n        }\r\n        .operatorlst li, .customreport li\r\n      " +
"  {\r\n            margin-bottom: 3px;\r\n        }\r\n        .input\r\n        {\r\n        " +
"    vertical-align: middle;\r\n        }\r\n        .viewport-m\r\n        {\r\n          " +
"  overflow: auto;\r\n        }\r\n        body\r\n        {\r\n             backgrou" +
"nd-color:White;\r\n        }\r\n    </style>\r\n");

});

WriteLiteral("\r\n");


DefineSection("Body", () => {

WriteLiteral(" \r\n    <div");

WriteLiteral(" id=\"masterdiv\"");

WriteLiteral(">\r\n        <ul");

WriteLiteral(" class=\"operatorlst\"");

WriteLiteral(">\r\n            <li>\r\n                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"employeestyle_0\"");

WriteLiteral(" name=\"EmployeeStyle\"");

WriteLiteral(" value=\"0\"");

WriteLiteral(" custom_text=\"公开（所有人可见）\"");

WriteLiteral(" class=\"input\"");

WriteLiteral("  onclick=\"ChangeStyleStatus(0)\"");

WriteLiteral("/>\r\n                <label");

WriteLiteral(" for=\"employeestyle_0\"");

WriteLiteral(" class=\"input\"");

WriteLiteral(">公开（所有人可见）</label>\r\n            </li>\r\n    \r\n");


            
            #line 39 "..\..\Views\Plug_QYHInterunitCircle\SelectEmployeeStyleList.cshtml"
             foreach (DataRow i in Model.Rows)
            {

            
            #line default
            #line hidden
WriteLiteral("                <li");

WriteLiteral(" style=\" margin-left:20px;\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" type=\"checkbox\"");

WriteAttribute("id", Tuple.Create(" id=\"", 1499), Tuple.Create("\"", 1535)
, Tuple.Create(Tuple.Create("", 1504), Tuple.Create("employeestyle_noall_", 1504), true)
, Tuple.Create(Tuple.Create("", 1524), Tuple.Create<System.Object, System.Int32>(i["ID"]
, 1524), false)
);

WriteLiteral(" name=\"EmployeeStyle\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1557), Tuple.Create("\"", 1576)
, Tuple.Create(Tuple.Create("", 1565), Tuple.Create<System.Object, System.Int32>(i["ID"]
, 1565), false)
);

WriteAttribute("custom_text", Tuple.Create(" custom_text=\"", 1577), Tuple.Create("\"", 1604)
, Tuple.Create(Tuple.Create("", 1591), Tuple.Create<System.Object, System.Int32>(i["Name"]
, 1591), false)
);

WriteLiteral(" class=\"input\"");

WriteAttribute("onclick", Tuple.Create(" onclick=\"", 1619), Tuple.Create("\"", 1660)
, Tuple.Create(Tuple.Create("", 1629), Tuple.Create("ChangeStyleStatus(", 1629), true)
, Tuple.Create(Tuple.Create("", 1647), Tuple.Create<System.Object, System.Int32>(i["ID"]
, 1647), false)
, Tuple.Create(Tuple.Create("", 1658), Tuple.Create(");", 1658), true)
);

WriteLiteral("/>\r\n                    <label");

WriteAttribute("for", Tuple.Create(" for=\"", 1691), Tuple.Create("\"", 1728)
, Tuple.Create(Tuple.Create("", 1697), Tuple.Create("employeestyle_noall_", 1697), true)
, Tuple.Create(Tuple.Create("", 1717), Tuple.Create<System.Object, System.Int32>(i["ID"]
, 1717), false)
);

WriteLiteral(" class=\"input\"");

WriteLiteral(">");

            
            #line 45 "..\..\Views\Plug_QYHInterunitCircle\SelectEmployeeStyleList.cshtml"
                                    Write(i["Name"]);

            
            #line default
            #line hidden
WriteLiteral("</label>\r\n                </li>\r\n");


            
            #line 47 "..\..\Views\Plug_QYHInterunitCircle\SelectEmployeeStyleList.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("        </ul>\r\n    </div>\r\n\r\n    <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(" class=\"divp\"");

WriteLiteral(">    \r\n        <input");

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

WriteLiteral(" />\r\n    </div>\r\n");

});

WriteLiteral("\r\n");


DefineSection("Script", () => {

WriteLiteral("\r\n\t<script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n\t    var layoutBase = crm.widgets.LayoutBase;\r\n\t    $(function () {\r\n\t        crm.w" +
"idgets.ViewPort.getInstance().load(function () {\r\n\t            $(\'#btSave\').clic" +
"k(function () {\r\n\t                var v = getEmployees();\r\n\t                if (" +
"v.length == 0) {\r\n\t                    top.crm.widgets.MessageBox.error(\'请选择职员" +
"类型。\', \"操作错误\");\r\n\t                    return;\r\n\t                }\r\n\r\n\t         " +
"       top.crm.widgets.Dialog.close2(window,true,v);\r\n\t            });\r\n\t       " +
"     $(\'#btClose\').click(function () {\r\n\t                top.crm.widgets.Dialog.cl" +
"ose2(window);\r\n\t            });\r\n\t        })\r\n            .init({\r\n              " +
"  b: { height: 32, minHeight: 32, maxHeight: 32, split: false, margin: \'5\', conte" +
"nt: { t: layoutBase.ContentType.DomNode, v: \'buttons\'} },\r\n                m: {" +
" content: { t: layoutBase.ContentType.DomNode, v: \'masterdiv\' }, margin: \'5\' }\r\n" +
"            })\r\n\t    });\r\n\r\n\t    function ChangeStyleStatus(v) {\r\n\t        if " +
"(v == 0) {\r\n\t            //选择全部\r\n\t            $(\'input[id^=\"employeestyle_n" +
"oall_\"]\').prop(\'checked\', false);\r\n\t        }\r\n\t        else {\r\n\t           " +
" $(\'#employeestyle_0\').prop(\'checked\', false);\r\n\t        }\r\n\t    }\r\n        \r\n" +
"\t    function getEmployees() {\r\n\t        var els = $(\'input[name=\"EmployeeStyle\"" +
"]:checked\');\r\n\t        var arr = [];\r\n\t        for (i = 0; i < els.length; i++" +
") {\r\n                var jq = $(els[i]);\r\n                arr.push({ value: jq.a" +
"ttr(\'value\'), text: jq.attr(\'custom_text\') });\r\n\t        }\r\n\t        return a" +
"rr;\r\n\t    }\r\n\t</script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
