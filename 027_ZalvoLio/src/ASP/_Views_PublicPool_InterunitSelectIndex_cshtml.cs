#pragma warning disable 1591

namespace ASP
{
    #line 1 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
    using System;
    
    #line default
    #line hidden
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
    using ZalvoLio.Business.InterunitManage;
    
    #line 2 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
    using ZalvoLio.Business.SystemManage;
    
    #line default
    #line hidden
    using ZalvoLio.Common.Web;
    
    #line 1 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
    using ZalvoLio.Model;
    
    #line default
    #line hidden
    using ZalvoLio.PubBusiness.Configuration;
    using ZalvoLio.PubBusiness.ProductModules;
    
    #line 3 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
    
    #line default
    #line hidden
    using ZalvoLio.PubBusiness.Template;
    using ZalvoLio.PubBusiness.TreeManage;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/PublicPool/InterunitSelectIndex.cshtml")]
    public class _Views_PublicPool_InterunitSelectIndex_cshtml : System.Web.Mvc.WebViewPage<object>
    {
        public _Views_PublicPool_InterunitSelectIndex_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 6 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
 ViewBag.Title = Detection.DialogTitle("InterunitSelectIndex");

            
            #line default
            #line hidden


            
            #line 7 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
  
    Layout = "~/Views/Shared/LayoutBase.cshtml"; 
    ResourceRef.IncludeUIModule(this, UIModuleType.Core, UIModuleType.Layout, UIModuleType.Tree, UIModuleType.Resource_ClientLog, UIModuleType.Widgets_Panel);

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");


            
            #line 10 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
     DefineSection("Style", () =>
    {
WriteLiteral("\r\n\t<style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n\t\t.otherBtns\r\n\t\t{\r\n\t\t\tposition:absolute;\r\n\t\t\tleft:5px;\r\n\t\t}\r\n\t</style>\r\n" +
"");

    }
    );

            
            #line default
            #line hidden
WriteLiteral("\r\n");


            
            #line 22 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
     DefineSection("Body", () =>
    {
WriteLiteral("\r\n    <iframe");

WriteLiteral(" src=\"about:blank\"");

WriteLiteral(" id=\"f_lst\"");

WriteLiteral(" frameborder=\"no\"");

WriteLiteral(" allowtransparency=\"true\"");

WriteLiteral(" scrolling=\"no\"");

WriteLiteral(" style=\"display:none\"");

WriteLiteral("></iframe>\r\n\t<div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"UserTemplate\"");

WriteLiteral(" name=\"UserTemplate\"");

WriteLiteral("/>\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"Style\"");

WriteLiteral(" name=\"Style\"");

WriteLiteral("/>\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"keywords\"");

WriteAttribute("value", Tuple.Create(" value=\"", 905)
, Tuple.Create("\"", 930)
            
            #line 33 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
, Tuple.Create(Tuple.Create("", 913), Tuple.Create<System.Object, System.Int32>(ViewBag.keywords
            
            #line default
            #line hidden
, 913), false)
);

WriteLiteral(" />\r\n\t\t<input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btnOkClose\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" value=\"确认选择\"");

WriteLiteral(" />\r\n");


            
            #line 35 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
             if (!ViewBag.IsSingle)
            {

            
            #line default
            #line hidden
WriteLiteral("            <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btnOk\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral("  value=\"继续选择\"");

WriteLiteral(" />\r\n");


            
            #line 38 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("\t\t<input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btnClose\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" value=\"关闭\"");

WriteLiteral(" />\r\n\t</div>\r\n");

    }
    );

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");


            
            #line 45 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
     DefineSection("Script", () =>
    {
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 47 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
Write(Html.Raw(EnumConvert.ToJsEnumType(typeof(CrmBizObjectType), "CrmBizObjectType")));

            
            #line default
            #line hidden
WriteLiteral("\r\n<script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n\r\n    var selected_typeids=[];\r\n    function getUserArgs(){\r\n        \r\n        var " +
"uarges = top.crm.widgets.Dialog.getUserArgs(window);\r\n        var v=[];\r\n        if(u" +
"arges&&uarges.length!=undefined){\r\n            for(var i=0;i<uarges.length;i++){v" +
".push(uarges[i]);}\r\n        }\r\n        \r\n        v.push.apply(v,selected_typeids);\r" +
"\n        return v.join(\',\');\r\n    }\r\n\r\n\t$(function () {\r\n\r\n\t\tvar layoutBase =" +
" crm.widgets.LayoutBase;\r\n\r\n\t\tvar deptTree = new crm.widgets.Tree({\r\n\t\t\tcheckbo" +
"x: false,\r\n            parentIcon: \'\',\r\n            childIcon: \'\',\r\n\t\t\tdata: ");

            
            #line 73 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
Write(Html.Raw(ViewBag.InterunitClass));

            
            #line default
            #line hidden
WriteLiteral(",\r\n\t\t\tonSelect: function (v) {\r\n\r\n\t\t\t\tif (v && v.data)\r\n\t\t\t\t{\r\n        " +
"            var newTemplate=$.isEmpty(v.data.template,false) ? 1 : v.data.template;" +
"\r\n                    var jo=$(\'#f_lst\');\r\n\r\n                    if(newTemplate!=$" +
"(\'#UserTemplate\').val()){\r\n                        jo.attr(\'src\',$.urlReplace(jo.att" +
"r(\'src\'),\'style=\'+v.data.value));\r\n                    }else \r\n                   " +
"     callSubFun(\'styleChange\',[v.data.value]);\r\n\r\n                    $(\'#UserTempla" +
"te\').val(newTemplate);\r\n                    $(\'#Style\').val(v.data.value);\r\n\t\t\t\t" +
"}\r\n\t\t\t}\r\n\t\t});\r\n\r\n\t\tvar treePanel = new crm.widgets.Panel({\r\n\t\t\ttitle: \'客户" +
"分类\',\r\n\t\t\tpadding: \'0\',\r\n            clsFlag:\'catelogTreePane\',\r\n\t\t\tshowTitle:" +
" true,\r\n\t\t\tcontent: { t: layoutBase.ContentType.Control, v: deptTree }\r\n\t\t});\r\n\t\t/" +
"/布局\r\n\t\tcrm.widgets.ViewPort.getInstance().load(function(l){\r\n\t\t    $(\'#f_lst\').attr(" +
"\'src\',convertUrl(\'~/PublicPool/InterunitSelectDataList/?style=");

            
            #line 125 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
Write(ViewBag.StyleTypeId);

            
            #line default
            #line hidden
WriteLiteral("\'+\'&isSingle=");

            
            #line 125 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
                                                                       Write(ViewBag.IsSingle);

            
            #line default
            #line hidden
WriteLiteral("&isPublic=");

            
            #line 125 "..\..\..\GraspCRM_WebApp\Source\Plugin\ZalvoLio.PubBusiness.PublicPoolManageDLL\Views\PublicPool\InterunitSelectIndex.cshtml"
                                                                                                                               Write( ViewBag.IsPublic!=null?ViewBag.IsPublic.ToString().ToLower():"" );

            
            #line default
            #line hidden
WriteLiteral("\'))\r\n            .height(l.m.height)\r\n            .width(l.m.width)\r\n            .sh" +
"ow();\r\n\r\n\t\t\t$(document.body).click(function(evt){\r\n\t\t\t\tswitch(evt.target.id){\r\n\t" +
"\t\t\t\t\tcase \"btnClose\":{\r\n\t\t\t\t\t\tcloseDig(undefined);\r\n\t\t\t\t\t\tbreak;\r\n\t\t\t\t\t}" +
"\r\n\t\t\t\t\tcase \"btnOkClose\":{\r\n\t\t\t\t\t\tconfirmSelect(true);\r\n\t\t\t\t\t\tbreak;\r\n\t\t" +
"\t\t\t\t}\r\n                    case \"btnOk\":{\r\n                        confirmSelect(" +
"false);\r\n                        break;\r\n                    }\r\n                  " +
"  case \'btnAdd\':{\r\n                        crm.CoObject.newObjectDlg(CrmBizObjectTyp" +
"e.Interunit,\'新建客户\',{style:$(\'#Style\').val()},\'create_cb\');\r\n                        brea" +
"k;\r\n                    }\r\n\t\t\t\t}\r\n\t\t\t});\r\n\t\t\r\n\t\t}).resize(function(l){\r\n            " +
"$(\'#f_lst\').height(l.m.height).width(l.m.width);\r\n        })\r\n        .init({\r\n\t\t\tl:" +
" { width: 200, split: false, content: { t: layoutBase.ContentType.Control, v: tr" +
"eePanel }, margin: \'5 5 0 5\' },\r\n\t\t\tm: { content: { t: layoutBase.ContentType.DomNo" +
"de, v: \'f_lst\' }, margin: \'5 5 0 5\' },\r\n\t\t\tb: { height: 33, content: { t: layoutBase" +
".ContentType.DomNode, v: \'buttons\' }, margin: \'5 5 5 0\' }\r\n\t\t});\r\n\r\n\r\n        func" +
"tion callSubFun(fn,args){\r\n             var w=$(\'#f_lst\')[0].contentWindow;\r\n    " +
"         if($.isFunction(w[fn]))\r\n               return $.isArray(args)?w[fn].apply" +
"(w,args):w[fn].call(w,args);\r\n            else\r\n                return null;\r\n        " +
"}\r\n\r\n\r\n        function create_cb(o){\r\n            if(o)callSubFun(\'gvreload\');\r\n   " +
"     }\r\n  \r\n        function confirmSelect(isclose){\r\n            var views=call" +
"SubFun(\'getSelDataView\');\r\n\r\n            if (views.length == 0) {\r\n               " +
" top.crm.widgets.MessageBox.error(\'请至少选择一条客户数据。\', \'操作错误\');\r\n                " +
"return;\r\n            }\r\n\t\t\tvar res=[]\r\n\r\n\t\t\t$.foreach_array(function(view){\r\n      " +
"          selected_typeids.push(view[\'TypeID\']);\r\n                view[\'TypeId\']=" +
"view[\'TypeID\'];\r\n\t\t\t\tres.push(view);\r\n\t\t\t},views);\r\n\r\n            isclose?clos" +
"eDig(res):(callback(res),top.crm.widgets.MessageBox.success(\'选择已成功。\', \'操作成功\'),call" +
"SubFun(\'gvreload2\'))\r\n\r\n        }\r\n\t\tfunction closeDig(v) {\r\n\t\t\ttop.crm.widgets.D" +
"ialog.close2(window, $.isArray(v),v);\r\n\t\t}\r\n\r\n        function callback(v){\r\n      " +
"          top.crm.widgets.Dialog.callback(window, v);\r\n        }\r\n\t});\r\n\r\n</script>\r" +
"\n\r\n");

    }
    );

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
