#pragma warning disable 1591

namespace ZalvoLio.Plugin.HelpMeManageDLL.Views.Plug_HelpMe
{
    #line 1 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    
    #line default
    #line hidden
    
    #line 2 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    
    #line default
    #line hidden
    
    #line 3 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    
    #line default
    #line hidden
    
    #line 4 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    
    #line default
    #line hidden
    
    #line 5 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    
    #line default
    #line hidden
    
    #line 6 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    using System.Web.Mvc;
    
    #line default
    #line hidden
    
    #line 7 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    using System.Web.Mvc.Ajax;
    
    #line default
    #line hidden
    
    #line 8 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    using System.Web.Mvc.Html;
    
    #line default
    #line hidden
    
    #line 9 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    using System.Web.Routing;
    
    #line default
    #line hidden
    
    #line 10 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    #line 11 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    using ZalvoLio.Common.UIControls;
    
    #line default
    #line hidden
    
    #line 12 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    
    #line default
    #line hidden
    
    #line 13 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
    
    #line default
    #line hidden
    using System.Web.WebPages;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_HelpMe/HelpMeKFList.cshtml")]
    public class HelpMeKFList : System.Web.Mvc.WebViewPage<dynamic>
    {
        public HelpMeKFList()
        {
        }
        public override void Execute()
        {

            
            #line 5 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
  
    ViewBag.Title = Detection.DialogTitle("客服管理");
    Layout = "~/Views/Shared/LayoutBase.cshtml";

    ResourceRef.IncludeUIModuleGroup(this, "ListPage");

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 11 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
DefineSection("Style", () => {

            
            #line default
            #line hidden
WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">           \r\n \r\n    </style>\r\n");

            
            #line 15 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
});

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 17 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
DefineSection("Body", () => {

            
            #line default
            #line hidden
WriteLiteral(" \r\n<div");

WriteLiteral(" id=\"searchFilter\"");

WriteLiteral(">\r\n    <table");

WriteLiteral("  cellpadding=\"0\"");

WriteLiteral(" cellspacing=\"3\"");

WriteLiteral(" border=\"0\"");

WriteLiteral(">\r\n        <tr>\r\n            <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">模糊：</td>\r\n            <td><input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" id=\"Keywords\"");

WriteLiteral(" name=\"Keywords\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral(" style=\"width:150px\"");

WriteLiteral(" maxlength=\"50\"");

WriteLiteral("/></td>\r\n            <td>");

            
            #line 29 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
Write(Html.Raw(CrmCommonWidgets.SearchBtn(this, "btnSearch", "查询", false, "reloadPage")));

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n        </tr>\r\n    </table>\r\n</div>\r\n");

            
            #line 33 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
});

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 34 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
DefineSection("Script", () => {

            
            #line default
            #line hidden
WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        var gv;\r\n\r\n        $(function () {\r\n            var layoutBase = crm.widgets.LayoutBase;\r\n            var errorBox = top.crm.widgets.MessageBox.error;\r\n\r\n            var execDeleteHandler = function (ids) {\r\n                $.post('");

            
            #line 42 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
                   Write(ResourceRef.Url("~/Plug_HelpMe/HelpMeKfRemove/"));

            
            #line default
            #line hidden
WriteLiteral("', { kfId: ids[0] }, function (re) {\r\n                    if (re.error)\r\n                        errorBox(re.error.message, \'操作错误\');\r\n                    else\r\n                        gv.reload();\r\n                }, \'json\');\r\n            }\r\n\r\n            var toolbar = new crm.widgets.Toolbar({\r\n                btClick: function (toolbar, item) {\r\n                    if (item.name === \'ADD\') {\r\n                        top.crm.widgets.Dialog.showModal({\r\n                            url: \'");

            
            #line 54 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
                             Write(ResourceRef.Url("~/Plug_HelpMe/HelpMeKfOperation/"));

            
            #line default
            #line hidden
WriteLiteral("',\r\n                            title: '添加帮我吧客服账号绑定', maximized: false, width: 320, parent: window, height: 150, callback: 'reloadPage'\r\n                        });\r\n                    } else if (item.name === 'EDIT') {\r\n                        var ids = gv.getSelectedValues();\r\n                        if (ids.length == 1) {\r\n                            top.crm.widgets.Dialog.showModal({\r\n                                url: '");

            
            #line 60 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
                                 Write(ResourceRef.Url("~/Plug_HelpMe/HelpMeKfOperation/?kfId="));

            
            #line default
            #line hidden
WriteLiteral("\' + ids[ids.length - 1],\r\n                                title: \'修改帮我吧客服账号绑定" +
"\', maximized: false, width: 320, parent: window, height: 150, callback: \'reloadPage\'" +
"\r\n                            });\r\n                        } else if (ids.length > 1) {" +
"\r\n                            errorBox(\'执行“修改”操作只能选择一项。\', \'操作错误\');\r\n         " +
"               }\r\n                        else {\r\n                            errorBox(\'" +
"请首先选择要修改的数据项。\', \'操作错误\');\r\n                        }\r\n                   " +
" } else if (item.name === \'REMOVE\') {\r\n                        var rows = gv.getSelect" +
"edDataView();\r\n                        if (rows.length == 0) {\r\n                   " +
"         errorBox(\'请首先选择要删除的数据项。\', \'操作错误\');\r\n                        } else if (row" +
"s.length == 1) {\r\n                            top.crm.widgets.MessageBox.okcancel(\'确定" +
"要删除该账号绑定吗？\', \'确认删除\', execDeleteHandler, [gv.getSelectedValues()]);\r\n        " +
"                }\r\n\r\n                    } else if (item.name === \'RELOAD\') {\r\n    " +
"                    gv.reload();\r\n                    }\r\n                },\r\n         " +
"       items: [\r\n                    { name: \'ADD\', text: \'添加\', iconCls: \'icon_enum_add\'" +
" },\r\n                    { name: \'EDIT\', text: \'修改\', iconCls: \'icon_enum_edit\' },\r\n    " +
"                { name: \'REMOVE\', text: \'删除\', iconCls: \'icon_enum_remove\' },\r\n           " +
"         \'-\',\r\n                    { name: \'RELOAD\', text: \'刷新\', iconCls: \'icon_reloa" +
"d\' }\r\n                ]\r\n            });\r\n\r\n            gv = new crm.widgets.DataView" +
"({\r\n                tableKeyName: \'Id\', asyncLoad: true, usePager: false, allowMouseEff" +
"ect: false, selectMode: \'s\',\r\n                tableCaption: { content: { t: layoutBase" +
".ContentType.DomNode, v: \'searchFilter\' }, height: 35 },\r\n                columnItems" +
": [\r\n                    new crm.widgets.DataView.Column({ displayName: \'CRM职员名称\', bindNa" +
"me: \'EmployeeName\', itemAlign: \'left\', width: 200, autoWidth: true }),\r\n               " +
"     new crm.widgets.DataView.Column({ displayName: \'帮我吧客服账号\', bindName: \'BwbId\', itemAli" +
"gn: \'left\', width: 300 }),\r\n                    new crm.widgets.DataView.CrmDateTimeColu" +
"mn({ displayName: \'创建时间\', itemAlign: \'center\', bindName: \'CreateDate\', width: 200 })\r\n  " +
"              ],\r\n                dataLoadCallback: function (pageIndex, userParams, " +
"dataview) {\r\n                    var p = {}\r\n                    p.pageIndex = pageIndex" +
";\r\n                    p.pageSize = dataview.pageSize;\r\n                    p.Keywords" +
" = $(\'#Keywords\').val();\r\n\r\n                    crm.widgets.DataViewHelper.postData(dat" +
"aview, \'");

            
            #line 108 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
                         Write(ResourceRef.Url("~/Plug_HelpMe/HelpMeKFDataList/"));

            
            #line default
            #line hidden
WriteLiteral("\', null, null, p);\r\n                },\r\n                dataRowBinding: functi" +
"on (row, dvRow) {\r\n\r\n                }\r\n            });\r\n\r\n            var toolbarH = cr" +
"m.widgets.Toolbar.HEIGHT;\r\n            crm.widgets.ViewPort.getInstance().load(functio" +
"n () {\r\n\r\n            }).init({\r\n                t: { height: toolbarH, minHeight: tool" +
"barH, maxHeight: toolbarH, split: false, content: { t: layoutBase.ContentType.Control, " +
"v: toolbar} },\r\n                m: { content: { t: layoutBase.ContentType.Control, v: gv" +
" }, margin: \'5 0 0 0\' }\r\n            });\r\n        });\r\n\r\n        function reloadPage() {" +
"\r\n            gv.reload();\r\n        }\r\n    </script>\r\n");

            
            #line 125 "Views\Plug_HelpMe\HelpMeKFList.cshtml"
});

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
