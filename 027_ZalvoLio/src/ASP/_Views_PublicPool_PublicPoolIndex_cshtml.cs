namespace ASP
{
    using System.Web;
    using System.Web.Mvc;
    using System.Web.WebPages;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Xml.XPath;

#line 1 "..\..\Views\PublicPool\PublicPoolIndex.cshtml"
using ZalvoLio.Common.Web;

#line default
#line hidden

    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/PublicPool/PublicPoolIndex.cshtml")]
    public class _Views_PublicPool_PublicPoolIndex_cshtml : System.Web.Mvc.WebViewPage<object>
    {
        public _Views_PublicPool_PublicPoolIndex_cshtml()
        {
        }
        public override void Execute()
        {

WriteLiteral("\r\n");


            
            #line 4 "..\..\Views\PublicPool\PublicPoolIndex.cshtml"
   
       ViewBag.Title = "公共池"; 
   
        Layout = "~/Views/Shared/LayoutBase.cshtml";

#line default
#line hidden
            
            #line 8 "..\..\Views\PublicPool\PublicPoolIndex.cshtml"
      
        ResourceRef.IncludeUIModule(this,UIModuleType.UILinqExt,UIModuleType.UIWidgets2,UIModuleType.Pinyin4jJs);


        ZalvoLio.Plugin.PublicPoolManage.AppCode.Model.InterunitRangeType interunitRangeType = ViewBag.InterunitRangeType == null ? ZalvoLio.Plugin.PublicPoolManage.AppCode.Model.InterunitRangeType.PoolInterunit : (ZalvoLio.Plugin.PublicPoolManage.AppCode.Model.InterunitRangeType)ViewBag.InterunitRangeType;

#line default
#line hidden

WriteLiteral("\r\n\r\n");


DefineSection("Style", () => {

WriteLiteral("\r\n\r\n");

});

WriteLiteral("\r\n");


DefineSection("Body", () => {

WriteLiteral("\r\n    <iframe");

WriteLiteral(" src=\"about:blank\"");

WriteLiteral(" id=\"frame_List\"");

WriteLiteral(" frameborder=\"0\"");

WriteLiteral(" scrolling=\"no\"");

WriteLiteral(" allowtransparency=\"false\"");

WriteLiteral(" style=\"display:none;width:100%;height:100%\"");

WriteLiteral("></iframe>\r\n\r\n");

});

WriteLiteral("\r\n");


DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        var layoutBase = crm.widgets.LayoutBase,msgBox = top.crm.widgets.MessageBox" +
",panelTitle=\'客户主分类(不显示下级数据)\';\r\n        var treeData=");

            
            #line 44 "..\..\Views\PublicPool\PublicPoolIndex.cshtml"
    Write(Html.Raw(ViewBag.StyleList));

#line default
#line hidden
WriteLiteral(",firstStyle;\r\n        if(treeData.length>0) firstStyle=treeData[0].value;\r\n        //\r\n " +
"       $(function () {\r\n            //\r\n            var customerTree = new crm.widgets.Tree({\r\n            " +
"    checkbox: false,\r\n                parentIcon: \'\',\r\n                childIcon: \'\',\r\n      " +
"          data: treeData,\r\n                onSelect: function (v) {\r\n                    if ($." +
"isObject(v) && $.isObject(v[\'data\'])) {\r\n                        var data=v[\'data\'];\r\n    " +
"                    if(firstStyle!=data[\'value\']){\r\n                            firstStyle=data[\'val" +
"ue\'];\r\n                            reloadList(data[\'value\']);\r\n                        }\r\n\r\n   " +
"                 }\r\n                },\r\n                onExpand:crm.Tree.InterunitStyle.onExpand" +
",\r\n                onCollapse:crm.Tree.InterunitStyle.onCollapse\r\n            });\r\n            //\r\n" +
"            var treePanel = new crm.widgets.Panel({\r\n                title: panelTitle,\r\n  " +
"              padding: \'0\',\r\n                clsFlag:\'catelogTreePane\',\r\n                show" +
"Title: true,\r\n                content: { t: layoutBase.ContentType.Control, v: customerTree },\r\n" +
"            });\r\n            //\r\n            crm.widgets.ViewPort.getInstance().load(functio" +
"n(){\r\n                //\r\n                reloadList(firstStyle);\r\n                //\r\n     " +
"       }).init({\r\n                l: { width: 200, minWidth: 50, maxWidth: 300, split: true, fillTo" +
"Bottom: true,fillToTop: true, margin: \'0 5 0 0\', content: { t: layoutBase.ContentType.Control, v:" +
" treePanel} },\r\n                m: { content: { t: layoutBase.ContentType.DomNode, v: \'frame_List\'" +
" }, margin: \'0 0 0 0\' }\r\n            });\r\n            //\r\n        });\r\n        //\r\n        fun" +
"ction reloadList(styleTypeID){\r\n            var frame=$(\'#frame_List\');\r\n            $(\'#frame_L" +
"ist\').attr(\'src\',convertUrl(\'~/PublicPool/PublicPoolList?styleId=\')+styleTypeID+\'&interunitRa" +
"ngeType=");

            
            #line 86 "..\..\Views\PublicPool\PublicPoolIndex.cshtml"
                                                                                                     Write(interunitRangeType);

#line default
#line hidden
WriteLiteral("\').show();\r\n        }\r\n        //\r\n    </script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
