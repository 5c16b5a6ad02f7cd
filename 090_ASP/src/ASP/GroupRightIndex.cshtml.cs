namespace ASP
{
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
    using ZalvoLio.Model;
    
    #line 1 "..\..\Views\Plug_QYHInterunitCircle\GroupRightIndex.cshtml"
    using ZalvoLio.Plugin.LorleVik;
    
    #line default
    #line hidden

    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/GroupRightIndex.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_GroupRightIndex_cshtml : System.Web.Mvc.WebViewPage<object>
    {
        public _Views_Plug_QYHInterunitCircle_GroupRightIndex_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");


            
            #line 3 "..\..\Views\Plug_QYHInterunitCircle\GroupRightIndex.cshtml"
   

    ViewBag.Title = "用户组权限设置";
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    Html.IncludeUIModule(UIModuleType.BaseUiWidget, UIModuleType.MessageBox, UIModuleType.JQuery);
    InterunitCircleModuleType module = ViewBag.InterunitCircleModule;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");


DefineSection("Style", () => {

WriteLiteral("\r\n");


});

WriteLiteral("\r\n");


DefineSection("Body", () => {

WriteLiteral("\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false;\"");

WriteLiteral(">\r\n        <table>\r\n            <tr>\r\n                <td>\r\n                    模糊：\r\n       " +
"         </td>\r\n                <td");

WriteLiteral(" class=\"tdmiddle\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" id=\"keywords\"");

WriteLiteral(" name=\"keywords\"");

WriteLiteral(" maxlength=\"30\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral(" tabindex=\"1\"");

WriteLiteral(" style=\"width:150px\"");

WriteLiteral(" />\r\n                </td>\r\n                <td>\r\n                    <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btnSearch\"");

WriteLiteral(" class=\"bt55\"");

WriteLiteral(" tabindex=\"2\"");

WriteLiteral(" value=\"查询\"");

WriteLiteral(" />\r\n                </td>\r\n            </tr>\r\n        </table>\r\n    </form>\r\n");


});

DefineSection("Script", () => {

WriteLiteral("\r\n\r\n    ");


            
            #line 30 "..\..\Views\Plug_QYHInterunitCircle\GroupRightIndex.cshtml"
Write(Html.Raw(EnumConvert.ToJsEnumType(typeof(CrmBizObjectType), "CrmBizObjectType")));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n\r\n        var layoutBase = crm.widgets.LayoutBase;\r\n        var msgBox = top.crm.widge" +
"ts.MessageBox;\r\n        \r\n        var toolbar = new crm.widgets.Toolbar({\r\n     " +
"       btClick: function (toolbar, item) {\r\n                if (item.name === " +
"\'RightSet\') {\r\n                    var rows = gv.getSelectedDataView();\r\n   " +
"                 if (rows.length == 0) {\r\n                        msgBox.err" +
"or(\'请选择权限设置的对象。\', \'操作错误\');\r\n                        return;\r\n          " +
"          }\r\n\r\n                    var width, height, url;\r\n\r\n                 " +
"   if (\'");

            
            #line 52 "..\..\Views\Plug_QYHInterunitCircle\GroupRightIndex.cshtml"
                  Write(module);

            
            #line default
            #line hidden
WriteLiteral("\' == \'");

            
            #line 52 "..\..\Views\Plug_QYHInterunitCircle\GroupRightIndex.cshtml"
                                 Write(InterunitCircleModuleType.Communicate);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n                        width = 350;\r\n                        height " +
"= 120;\r\n                        url = convertUrl(\'~/Plug_QYHInterunitCircle/M" +
"emberRightSetting/?objectType=");

            
            #line 55 "..\..\Views\Plug_QYHInterunitCircle\GroupRightIndex.cshtml"
                                                                                                                    Write(InterunitCircleRightObjectType.CommunityMember);

            
            #line default
            #line hidden
WriteLiteral("&objectTypeId=\' + rows[0].ID);\r\n                    }\r\n                   " +
" else if (\'");

            
            #line 57 "..\..\Views\Plug_QYHInterunitCircle\GroupRightIndex.cshtml"
                           Write(module);

            
            #line default
            #line hidden
WriteLiteral("\' == \'");

            
            #line 57 "..\..\Views\Plug_QYHInterunitCircle\GroupRightIndex.cshtml"
                                 Write(InterunitCircleModuleType.ServiceRequest);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n                        width = 500;\r\n                        height" +
" = 200;\r\n                        url = convertUrl(\'~/Plug_QYHInterunitCircle/" +
"ServiceRequestRightSetting/?objectType=");

            
            #line 60 "..\..\Views\Plug_QYHInterunitCircle\GroupRightIndex.cshtml"
                                                                                                                          Write(InterunitCircleRightObjectType.CommunityMember);

            
            #line default
            #line hidden
WriteLiteral("&objectTypeId=\' + rows[0].ID);\r\n                    }\r\n\r\n                " +
"    top.crm.widgets.Dialog.showModal({\r\n                        url: url" +
",\r\n                        title: \'权限设置【\' + rows[0].Name + \'】\',\r\n            " +
"            maximized: false,\r\n                        width: width,\r\n       " +
"                 height: height,\r\n                        parent: window,\r\n   " +
"                     callback: null\r\n                    });\r\n                " +
"} else if (item.name === \'RELOAD\') \r\n                    gv.reload();\r\n       " +
"     },\r\n            items: [\r\n                { name: \'RightSet\', text: \'权限设置\', " +
"iconCls: \'icon_enum_add\' },\r\n                { name: \'RELOAD\', text: \'刷新\', icon" +
"Cls: \'icon_reload\' }\r\n            ]\r\n        });\r\n\r\n        var txtKeyWords = ne" +
"w crm.widgets.TextBox({\r\n            elid: \'keywords\',\r\n            emptyTex" +
"t: \'用户组名称\'\r\n        });\r\n\r\n        var gv = new crm.widgets.DataView({\r\n      " +
"      tableKeyName: \'ID\',\r\n            asyncLoad: true,\r\n            usePager" +
": false,\r\n            pageSize: 100,\r\n            showRowNo: true,\r\n          " +
"  selectedValCrossPage: true,\r\n            selectMode: \'s\',\r\n            sho" +
"wSelectColumn: true,\r\n            tableCaption: { content: { t: layoutBase.Con" +
"tentType.DomNode, v: \'form1\' }, height: 35 },\r\n            columnItems: [\r\n  " +
"              new crm.widgets.DataView.Column({ displayName: \'用户组名称\', bindName:" +
" \'Name\', width: 110, itemAlign: \'left\', autoWidth: true })\r\n            ],\r\n" +
"            dataLoadCallback: function (pageIndex, userParams, dataview) {\r\n  " +
"              var p = $.formSerialize(\'form1\', \'o\');\r\n                crm.w" +
"idgets.DataViewHelper.postData(dataview, convertUrl(\'~/Plug_QYHInterunitCircl" +
"e/UserGroupDataList/\'), undefined, undefined, p, false);\r\n            }\r\n   " +
"     });\r\n       \r\n        $(function () {\r\n\r\n            var toolbarH = crm." +
"widgets.Toolbar.HEIGHT;\r\n            crm.widgets.ViewPort.getInstance().load(fu" +
"nction () {\r\n\r\n                $(\'#keywords\').focus();\r\n\r\n                $" +
"(document.body).click(function (evt) {\r\n                    switch (evt.targ" +
"et.id) {\r\n                        case \"btnSearch\":\r\n                        " +
"    gv.reload();\r\n                            break;\r\n                    }\r\n" +
"                });\r\n\r\n            }).init({\r\n                m: { content" +
": { t: layoutBase.ContentType.Control, v: gv }, margin: \'5 0 0 0\' },\r\n        " +
"        t: {height: toolbarH, minHeight: toolbarH, maxHeight: toolbarH, split" +
": false,content: { t: layoutBase.ContentType.Control, v: toolbar }, margin: \'0 " +
"0 0 0\'}\r\n            });\r\n\r\n        });\r\n\r\n    </script>\r\n");


});

        }
    }
}
#pragma warning restore 1591
