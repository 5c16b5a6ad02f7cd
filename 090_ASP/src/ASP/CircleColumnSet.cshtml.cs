#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Frame.WeixinQYH;
    using ZalvoLio.Plugin.LorleVik;
    using System.Web.WebPages;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/CircleColumnSet.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_CircleColumnSet_cshtml : System.Web.Mvc.WebViewPage<System.Collections.Generic.List<CommunityColumnInfo>>
    {
        public _Views_Plug_QYHInterunitCircle_CircleColumnSet_cshtml()
        {
        }
        public override void Execute()
        {
            ViewBag.Title = "社区栏目设置";

            
            #line 5 "..\..\Plug_QYHInterunitCircle\Views\Plug_QYHInterunitCircle\CircleColumnSet.cshtml"
  
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, new UIModuleType[] { default(UIModuleType) });
            
            #line default
            #line hidden

WriteLiteral("\r\n\r\n");


            
            #line 10 "..\..\Plug_QYHInterunitCircle\Views\Plug_QYHInterunitCircle\CircleColumnSet.cshtml"
 
    DefineSection("Style", () =>
    {

#line default
#line hidden
WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        #form1 table\r\n        {\r\n            table-layout: fixed;\r\n        }\r\n    " +
"    .empbtn\r\n        {\r\n            width: 16px;\r\n            height: 16px;\r\n       " +
"     border: none;\r\n        }\r\n        .emplstpanel\r\n        {\r\n            widt" +
"h: 600px;\r\n            height: 500px;\r\n            background: #fff;\r\n            b" +
"order: solid 1px #ccc;\r\n            overflow-y: auto;\r\n            overflow-x: hidd" +
"en;\r\n        }\r\n        .postemp\r\n        {\r\n            border-bottom: dotted 1p" +
"x #c2c2c2;\r\n            padding: 3px 0px 3px 3px;\r\n            margin: 0px 1px 0px 1" +
"px;\r\n        }\r\n        .postempdel\r\n        {\r\n            float: right;\r\n        " +
"    width: 70px;\r\n            height: 16px;\r\n        }\r\n        .postempname\r\n     " +
"   {\r\n            margin-right: 16px;\r\n        }\r\n        .btnbar\r\n        {\r\n      " +
"      margin:3px 0px 3px 0px;\r\n        }\r\n    </style>\r\n");

});

            
            #line default
            #line hidden
WriteLiteral("\r\n");


            
            #line 70 "..\..\Plug_QYHInterunitCircle\Views\Plug_QYHInterunitCircle\CircleColumnSet.cshtml"
 
    DefineSection("Body", () =>
    {

#line default
#line hidden
WriteLiteral(" \r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" method=\"post\"");

WriteLiteral(">\r\n        <table");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(" cellspacing=\"5\"");

WriteLiteral(">\r\n            <tr>\r\n                <td>\r\n                    <div");

WriteLiteral(" class=\"toolbar \"");

WriteLiteral(" style=\"padding-left:10px; width: 590px; height: 22px; line-height:22px; border-" +
"bottom:none; \"");

WriteLiteral(">\r\n                        添加CRM栏目<a");

WriteLiteral(" class=\"iconfont icon_enum_add\"");

WriteLiteral(" id=\"addemp\"");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral("  title=\"添加栏目\"");

WriteLiteral("></a>\r\n                    </div>\r\n\r\n                    <div");

WriteLiteral(" class=\"emplstpanel\"");

WriteLiteral(" id=\"emplstpanel\"");

WriteLiteral(">\r\n");


                        
                        #line 100 "..\..\Plug_QYHInterunitCircle\Views\Plug_QYHInterunitCircle\CircleColumnSet.cshtml"
                         if (Model != null && Model.Count > 0)
                        {
                            foreach (CommunityColumnInfo modelitem in Model)
                            {

#line default
#line hidden
WriteLiteral("                                 <div");

WriteLiteral(" class=\"postemp\"");

WriteAttribute("id", Tuple.Create(" id=\"", 2033), Tuple.Create("\"", 2064)
, Tuple.Create(Tuple.Create("", 2038), Tuple.Create("postemp_", 2038), true)
, Tuple.Create(Tuple.Create("", 2046), Tuple.Create<System.Object, System.Int32>(modelitem.ColumnTypeId
, 2046), false)
);

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"postempdel\"");

WriteLiteral(">  \r\n                                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteAttribute("id", Tuple.Create(" id=\"", 2194), Tuple.Create("\"", 2222)
, Tuple.Create(Tuple.Create("", 2199), Tuple.Create("read_", 2199), true)
, Tuple.Create(Tuple.Create("", 2204), Tuple.Create<System.Object, System.Int32>(modelitem.ColumnTypeId
, 2204), false)
);

WriteLiteral(" ");


                                                                               Write(Html.Raw(modelitem.ReadOnly? "checked=\"checked\"" : ""));

#line default
#line hidden

WriteLiteral(" /><label");

WriteAttribute("for", Tuple.Create(" for=\"", 2286), Tuple.Create("\"", 2315)
, Tuple.Create(Tuple.Create("", 2292), Tuple.Create("read_", 2292), true)
, Tuple.Create(Tuple.Create("", 2297), Tuple.Create<System.Object, System.Int32>(modelitem.ColumnTypeId
, 2297), false)
);

WriteLiteral(">只读</label>\r\n                                        <a");

WriteLiteral(" class=\"iconfont icon_guanbi icon_guanbicolor\"");

WriteAttribute("id", Tuple.Create(" id=\"", 2417), Tuple.Create("\"", 2447)
, Tuple.Create(Tuple.Create("", 2422), Tuple.Create("delemp_", 2422), true)
, Tuple.Create(Tuple.Create("", 2429), Tuple.Create<System.Object, System.Int32>(modelitem.ColumnTypeId
, 2429), false)
);

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" style=\"margin-left:5px;\"");

WriteLiteral("></a>\r\n                                    </div>\r\n                                    <div");

WriteLiteral(" class=\"postempname\"");

WriteLiteral(">");

            
            #line 110 "..\..\Plug_QYHInterunitCircle\Views\Plug_QYHInterunitCircle\CircleColumnSet.cshtml"
                                                Write(modelitem.ColumnName);

#line default
#line hidden
WriteLiteral("</div>\r\n                                    <div");

WriteLiteral(" style=\"clear: both; display: none\"");

WriteLiteral("></div>\r\n                                    <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" name=\"bbscolumns\"");

WriteAttribute("value", Tuple.Create(" value=\"", 2793), Tuple.Create("\"", 2819)
, Tuple.Create(Tuple.Create("", 2801), Tuple.Create<System.Object, System.Int32>(modelitem.ColumnTypeId
, 2801), false)
);

WriteLiteral(" />\r\n                                </div>\r\n");


#line 113 "..\..\Plug_QYHInterunitCircle\Views\Plug_QYHInterunitCircle\CircleColumnSet.cshtml"
                            }
                        }

#line default
#line hidden
WriteLiteral("                    </div>\r\n                </td>\r\n            </tr>\r\n      " +
"      <tr>\r\n                <td");

WriteLiteral(" colspan=\"2\"");

WriteLiteral(" style=\"text-align:center;\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btSave\"");

WriteLiteral(" name=\"btSave\"");

WriteLiteral(" value=\"保存\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n                </td>\r\n            </tr>\r\n        </table> \r\n    </form" +
">\r\n");

});

            
            #line default
            #line hidden
WriteLiteral("\r\n");


            
            #line 135 "..\..\Plug_QYHInterunitCircle\Views\Plug_QYHInterunitCircle\CircleColumnSet.cshtml"
 
    DefineSection("Script", () =>
    {

#line default
#line hidden
WriteLiteral("\r\n\t<script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n\t    var layoutBase = crm.widgets.LayoutBase;\r\n\r\n\t    function add_cb(ems) {\r\n" +
"\t        if (ems) {\r\n\t            var html = [], typeId, columnName;\r\n\t            var" +
" es = getBbsList().TypeIdList;\r\n\t            $.foreach_array(function (item) {\r\n\t" +
"                typeId = item[\'data\'][\'value\'];\r\n\t                columnName = item" +
"[\'data\'][\'text\'];\r\n\t                if (item[\'data\'][\'isLeaf\']) {\r\n\t                 " +
"   if (es.indexOf(typeId) > -1) \r\n                            return false;\r\n\r\n\t      " +
"              html.push(\'<div class=\"postemp\" id=\"postemp_\', typeId, \'\"><div class=\"po" +
"stempdel\"><input type=\"checkbox\" id=\"read_\', typeId, \'\" /><label for=\"read_\', typeId, " +
"\'\">只读</label><a class=\"iconfont icon_guanbi icon_guanbicolor\" id=\"delemp_\', typeId, \'\"" +
" href=\"javascript:void(0)\" style=\"margin-left:5px;\"></a></div><div class=\"postempname\">" +
"\', columnName, \'</div>\');\r\n\t                    html.push(\'<div style=\"clear:both;displ" +
"ay:none\"></div><input type=\"hidden\" name=\"bbscolumns\" value=\"\', typeId, \'\" />\');\r\n\t  " +
"                  html.push(\'</div>\');\r\n\t                }\r\n\t            }, ems);\r\n\t  " +
"          $(\'#emplstpanel\').append(html.join(\'\'));\r\n\t            html = null;\r\n\t    " +
"    }\r\n\t    }\r\n\r\n\t    function getBbsList() {\r\n\t        var els = $(\'input[name=\"b" +
"bscolumns\"]\');\r\n\t        var arr = [],readonly = [];\r\n\t        for (i = 0; i < els." +
"length; i++) {\r\n\t            arr.push(els[i].value);\r\n\t            readonly.push($(\'" +
"#read_\' + els[i].value).prop(\'checked\') ? 1 : 0);\r\n\t        }\r\n\t        return { TypeId" +
"List: arr, ReadOnlyList: readonly };\r\n\t    }\r\n\r\n\t    $(function () {\r\n\t        crm.w" +
"idgets.ViewPort.getInstance().load(function () {\r\n\t            $(\"#btSave\").click(func" +
"tion (e) {\r\n\t                var model = getBbsList();\r\n\t                var bbslist " +
"= model.TypeIdList;\r\n\t                var readlist = model.ReadOnlyList;\r\n\t           " +
"     \r\n\t                if (bbslist == null || bbslist.length == 0) {\r\n\t             " +
"       top.crm.widgets.MessageBox.error(\'请选择文章栏目后再保存。\', \'错误\');\r\n\t            " +
"        return;\r\n\t                }\r\n                    \r\n\t                top.cr" +
"m.widgets.MessageBox.waitBox(\'正在保存，请稍等...\', 100000);\r\n\t                $.post(\'");


           
            #line 189 "..\..\Plug_QYHInterunitCircle\Views\Plug_QYHInterunitCircle\CircleColumnSet.cshtml"
               Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/CircleColumnSetSave/"));

#line default
#line hidden
WriteLiteral("\', { bbsTypeIdStr: bbslist.join(\',\'), readOnlyStr: readlist.join(\',\') }, fun" +
"ction (re) {\r\n\t                    top.crm.widgets.MessageBox.closeWaitbox();\r\n\t       " +
"             if (re.error) {\r\n\t                        top.crm.widgets.MessageBox.error" +
"(re.error.message, \'错误\');\r\n\t                    } else {\r\n\t                      " +
"  top.crm.widgets.MessageBox.success(\'栏目设置保存成功。\');\r\n\t                    }\r\n\t " +
"               }, \'json\');\r\n\t            });\r\n\r\n\t            $(document.body).click(fu" +
"nction (e) {\r\n\t                var el = e.target, elid = el.id;\r\n\t                if (" +
"elid == \'addemp\') {\r\n\t                    top.crm.widgets.Dialog.showModal({\r\n\t      " +
"                  url: convertUrl(\'~/Plug_QYHInterunitCircle/CircleColumnSelect/?moreSe" +
"lect=true\'),\r\n\t                        title: \'栏目选择\', maximized: false, width: 900, " +
"height: 600, parent: window, isCenter: true, callback: \'add_cb\'\r\n\t                    }" +
");\r\n\t                }\r\n\r\n\t                if ($(e.target).hasClass(\'icon_guanbi\')) {\r" +
"\n\t                    $(\'#\' + e.target.id.replace(/delemp/gi, \'postemp\')).remove();\r\n\t " +
"               }\r\n\t            });\r\n\t        })\r\n\t        .init({\r\n\t            m: " +
"{ content: { t: layoutBase.ContentType.DomNode, v: \'form1\' }, margin: \'5\' }\r\n\t        });" +
"\r\n\t    });\r\n\t</script>\r\n");

});

            
            #line default
            #line hidden
WriteLiteral("\r\n");


        }
    }
}
#pragma warning restore 1591
