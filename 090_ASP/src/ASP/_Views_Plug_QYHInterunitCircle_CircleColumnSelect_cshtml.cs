#pragma warning disable 1591

namespace ASP
{
    #line 2 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
    using System;
    
    #line default
    #line hidden
    
    #line 3 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
    
    #line default
    #line hidden
    
    #line 7 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
    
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
    
    #line 1 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
    using ZalvoLio.Common;
    
    #line default
    #line hidden
    using ZalvoLio.Common.Web;
    using ZalvoLio.PubBusiness;
    using ZalvoLio.PubBusiness.Template;
    using ZalvoLio.WeiXinWeb;
    
    #line 6 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
    using Newtonsoft.Json;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/CircleColumnSelect.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_CircleColumnSelect_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Views_Plug_QYHInterunitCircle_CircleColumnSelect_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

WriteLiteral("\r\n");

            
            #line 5 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
  
    ViewBag.Title = "栏目选择";
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, UIModuleType.Tree, UIModuleType.Form, UIModuleType.Menu, UIModuleType.Dialog);

            
            #line default
            #line hidden

DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        #bbsCategory\r\n        {\r\n            width: 100%;\r\n            hei" +
"ght: 100%;\r\n            position: relative;\r\n        }\r\n        #bbsCategor" +
"y-col1, #bbsCategory-col2, #bbsCategory-col3\r\n        {\r\n            position" +
": absolute;\r\n            left: 0;\r\n            top: 0;\r\n            backgroun" +
"d-color: #fff;\r\n            border: 1px solid #c7c7c7;\r\n            vertical-" +
"align: top;\r\n            overflow: hidden;\r\n            height: 99%;\r\n       " +
"     width: 33%;\r\n            margin-top: 24px;\r\n        }\r\n        .link_sor" +
"t\r\n        {\r\n            background-color: #fff;\r\n            padding: 4px" +
" 4px 4px 20px;\r\n            position: absolute;\r\n            left: 0;\r\n     " +
"       top: 1px;\r\n        }\r\n    </style>\r\n");

});

WriteLiteral("\r\n");


DefineSection("Body", () => {

WriteLiteral("\r\n    <div");

WriteLiteral(" id=\"bbsCategory\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" style=\"margin-top:2px;\"");

WriteLiteral(">\r\n            <span");

WriteLiteral(" class=\"tip\"");

WriteLiteral("  style=\"margin-left: 2px; padding-top:1px;\"");

WriteLiteral(">注意：只有子级栏目才能被选中保存。</span>\r\n        </div>\r\n        <div");

WriteLiteral(" id=\"bbsCategory-col1\"");

WriteLiteral("></div>\r\n        <div");

WriteLiteral(" id=\"bbsCategory-col2\"");

WriteLiteral("></div>\r\n        <div");

WriteLiteral(" id=\"bbsCategory-col3\"");

WriteLiteral("></div>\r\n    </div>\r\n\r\n    <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(">\r\n");

            
            #line 57 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
        if (ViewBag.MoreSelect) {
            
            #line default
            #line hidden
WriteLiteral("        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btSelect\"");

WriteLiteral(" name=\"btSelect\"");

WriteLiteral(" value=\"选择\"");

WriteLiteral(" tabindex=\"1\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n");

            
            #line 59 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
        }
            
            #line default
            #line hidden
WriteLiteral("        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btClose\"");

WriteLiteral(" name=\"btClose\"");

WriteLiteral(" value=\"关闭\"");

WriteLiteral(" tabindex=\"2\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n    </div>\r\n");

});

WriteLiteral("\r\n");


DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        var selectedTarget; \r\n        var layoutBase = crm.widgets.LayoutBase;\r\n " +
"       var typeId = \'\',columnName = \'\',hasChildren = true;\r\n\r\n        $(funct" +
"ion () {\r\n            var nodeSelectHandler=function(v){\r\n");

            
            #line 71 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
                if (!ViewBag.MoreSelect){    
            
            #line default
            #line hidden
WriteLiteral("                ");

WriteLiteral("\r\n                    if($.isObject(v) && $.isObject(v[\'data\'])){\r\n                  " +
"      if(selectedTarget)\r\n                            $(selectedTarget).removeCl" +
"ass(\'l-selected\');\r\n                    \r\n                        typeId = v" +
"[\'data\'][\'value\'];\r\n                        columnName = v[\'data\'][\'text\'];\r\n   " +
"                     hasChildren = $.isArray(v[\'data\'][\'children\']);\r\n          " +
"              selectedTarget = v.target.childNodes[0];\r\n\r\n                       " +
" var spanIndex=columnName.indexOf(\'");
Write(Html.Raw("<span"));
WriteLiteral("\');\r\n                        if(spanIndex!=-1)\r\n                     " +
"       columnName=columnName.substring(0,spanIndex);\r\n\r\n                        if(" +
"!hasChildren && !$.isEmpty(typeId))\r\n                            top.crm.widgets.Dial" +
"og.close2(window,true,[{TypeID:typeId,Name:columnName}]);\r\n                    }\r" +
"\n                ");

WriteLiteral("\r\n");

            
            #line 93 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
        }
            
            #line default
            #line hidden
WriteLiteral("            }\r\n\r\n            var bbsCategory_tree1 = new crm.widgets.Tree({c" +
"heckbox:");

            
            #line 96 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
                          Write(ViewBag.MoreSelect.ToString().ToLower());

            
            #line default
            #line hidden
WriteLiteral(",parentIcon:\'folder2\',renderTo:\'bbsCategory-col1\',data: ");

            
            #line 96 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
                                                                                    Write(Html.Raw(ViewData["bbsCategory-col1"].ToString()));

            
            #line default
            #line hidden
WriteLiteral(",onSelect: nodeSelectHandler});\r\n            var bbsCategory_tree2 = new cr" +
"m.widgets.Tree({checkbox:");

            
            #line 97 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
                          Write(ViewBag.MoreSelect.ToString().ToLower());

            
            #line default
            #line hidden
WriteLiteral(",parentIcon:\'folder2\',renderTo:\'bbsCategory-col2\',data: ");

            
            #line 97 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
                                                                                    Write(Html.Raw(ViewData["bbsCategory-col2"].ToString()));

            
            #line default
            #line hidden
WriteLiteral(",onSelect: nodeSelectHandler});\r\n            var bbsCategory_tree3 = new cr" +
"m.widgets.Tree({checkbox:");

            
            #line 98 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
                          Write(ViewBag.MoreSelect.ToString().ToLower());

            
            #line default
            #line hidden
WriteLiteral(",parentIcon:\'folder2\',renderTo:\'bbsCategory-col3\',data: ");

            
            #line 98 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
                                                                                    Write(Html.Raw(ViewData["bbsCategory-col3"].ToString()));

            
            #line default
            #line hidden
WriteLiteral(",onSelect: nodeSelectHandler});\r\n            \r\n            var bbsCategory_re" +
"size = function () {\r\n                var wnd = $(window);\r\n                var " +
"tableWOffset = wnd.width() - 14;\r\n                var tdH = wnd.height() - 73," +
" col1W, col2W, col3W;\r\n                col1W = col3W = Math.floor(tableWOffset /" +
" 3);\r\n                col2W = tableWOffset - col1W - col3W;\r\n\r\n                $" +
"(\'#bbsCategory-col1\').width(col1W).height(tdH);\r\n                $(\'#bbsCategory-" +
"col2\').width(col2W).height(tdH).css(\'left\',col1W+1);\r\n                $(\'#bbsCate" +
"gory-col3\').width(col3W).height(tdH).css(\'left\',col1W+col2W+1);\r\n                " +
"\r\n                if ($.isFunction(bbsCategory_tree1.resize)) \r\n                 " +
"   bbsCategory_tree1.resize();\r\n                \r\n                if ($.isFuncti" +
"on(bbsCategory_tree2.resize)) \r\n                    bbsCategory_tree2.resize()" +
";\r\n                \r\n                if ($.isFunction(bbsCategory_tree3.resize)" +
") \r\n                    bbsCategory_tree3.resize();\r\n            }\r\n\r\n          " +
"  crm.widgets.ViewPort.getInstance()\r\n                .resize(bbsCategory_resi" +
"ze)\r\n                .load(function () {\r\n                    bbsCategory_resi" +
"ze();\r\n                    \r\n                    bbsCategory_tree1.render();\r" +
"\n                    bbsCategory_tree2.render();\r\n                    bbsCatego" +
"ry_tree3.render();\r\n\r\n");

            
            #line 133 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
                    if (ViewBag.MoreSelect) {
                    
            
            #line default
            #line hidden
WriteLiteral("                    ");

WriteLiteral(@"
                    $('#btSelect').click(function () {
                       var t1 = bbsCategory_tree1.getChecked();
                       var t2 = bbsCategory_tree2.getChecked();
                       var t3 = bbsCategory_tree3.getChecked();

                       if( (t1 == null || t1.length == 0) && (t2 == null || t2.length == 0) && (t3 == null || t3.length == 0)){
                            top.crm.widgets.MessageBox.error('请至少选择一个栏目。', '错误');
                            return;
                       }

                       if(t1 == null)
                        t1 = [];
                       if(t2 == null)
                        t2 = [];
                       if(t3 == null)
                        t3 = [];

                        var result = t1.concat(t2).concat(t3);
                        top.crm.widgets.D");

WriteLiteral(@"ialog.close2(window,true,result);
                    });
                    ");

WriteLiteral("\r\n");

            
            #line 154 "..\..\Views\Plug_QYHInterunitCircle\CircleColumnSelect.cshtml"
                        }
                    
            
            #line default
            #line hidden
WriteLiteral(@"
                    $('#btClose').click(function () {
                        top.crm.widgets.Dialog.close2(window);
                    });
                })
                .init({
                    m: { content: { t: layoutBase.ContentType.DomNode, v: 'bbsCategory'} , margin: '5' },
                    b: { height: 30, content: { t: layoutBase.ContentType.DomNode, v: 'buttons' }, margin: '0 5 5 0' }
                });
        });
    </script>
");

});

        }
    }
}
#pragma warning restore 1591
