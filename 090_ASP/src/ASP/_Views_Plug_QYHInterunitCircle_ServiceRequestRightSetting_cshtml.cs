namespace ASP
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 1 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ServiceRequestRightSetting.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_ServiceRequestRightSetting_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.LorleVik.ServiceRequestRightInfo>
    {
        public _Views_Plug_QYHInterunitCircle_ServiceRequestRightSetting_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");



            
            #line 3 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
  
    ViewBag.Title = "服务请求权限设置";
    Layout = "~/Views/Shared/LayoutBase.cshtml";

    ResourceRef.IncludeUIModule(this, UIModuleType.Core, UIModuleType.Control);


            
            #line default
            #line hidden
WriteLiteral("\r\n");


DefineSection("Style", () => {

WriteLiteral("\r\n\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .table2 {\r\n            border-collapse: collapse;\r\n            widt" +
"h: 100%;\r\n        }\r\n\r\n        .table2 td {\r\n            background-color: #fff;\r\n   " +
"         padding: 5px;\r\n        }\r\n\r\n        .table2-td1 {\r\n            width: 100px" +
";\r\n        }\r\n        .table2 label\r\n        {\r\n            padding-right:5px;\r\n    " +
"    }\r\n    </style>\r\n");

}
);

DefineSection("Body", () => {

WriteLiteral("\r\n\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"ObjectTypeId\"");

WriteLiteral(" name=\"ObjectTypeId\"");

WriteAttribute("value", Tuple.Create(" value=\"", 888), Tuple.Create("\"", 915)
            
            #line 44 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
, Tuple.Create(Tuple.Create("", 896), Tuple.Create<System.Object, System.Int32>(Model.ObjectTypeId
            
            #line default
            #line hidden
, 896), false)
);

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"ObjectType\"");

WriteLiteral(" name=\"ObjectType\"");

WriteAttribute("value", Tuple.Create(" value=\"", 983), Tuple.Create("\"", 1010)
            
            #line 45 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
, Tuple.Create(Tuple.Create("", 991), Tuple.Create<System.Object, System.Int32>(Model.ObjectType
            
            #line default
            #line hidden
, 991), false)
);

WriteLiteral(" />\r\n        <table");

WriteLiteral(" class=\"table2\"");

WriteLiteral(" cellspacing=\"3\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(">\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"table2-td1\"");

WriteLiteral(">查看权限</td>\r\n                <td>\r\n                    <div");

WriteLiteral(" style=\" padding:5px 0;\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" ");


                            
            #line 60 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.ViewRight & 0) == 0) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 60 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                          Write(0);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"ViewNone\"");

WriteLiteral(" name=\"ServiceRequestViewRight\" />\r\n                        <label");

WriteLiteral(" for=\"ViewNone\"");

WriteLiteral(">无</label>\r\n                        <input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" ");


                            
            #line 62 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.ViewRight & 1) == 1) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 62 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                          Write(1);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"ViewSelf\"");

WriteLiteral(" name=\"ServiceRequestViewRight\" />\r\n                        <label");

WriteLiteral(" for=\"ViewSelf\"");

WriteLiteral(">查看自建</label>\r\n                        <input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" ");


                            
            #line 64 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.ViewRight & 2) == 2) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 64 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                          Write(2);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"ViewDepartment\"");

WriteLiteral(" name=\"ServiceRequestViewRight\" />\r\n                        <label");

WriteLiteral(" for=\"ViewDepartment\"");

WriteLiteral(">查看部门</label>\r\n                        <input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" ");


                            
            #line 66 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.ViewRight & 4) == 4) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 66 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                          Write(4);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"ViewAll\"");

WriteLiteral(" name=\"ServiceRequestViewRight\" />\r\n                        <label");

WriteLiteral(" for=\"ViewAll\"");

WriteLiteral(">查看所有</label>\r\n                    </div>\r\n                </td>\r\n         " +
"   </tr>\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"table2-td1\"");

WriteLiteral(">操作权限</td>\r\n                <td>\r\n                    <div");

WriteLiteral(" style=\" padding:5px 0;\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" ");


                            
            #line 73 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.OperationRight & 8) == 8) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 73 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                            Write(8);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"Add\"");

WriteLiteral(" name=\"ServiceRequestOperationRight\" />\r\n                        <label");

WriteLiteral(" for=\"Add\"");

WriteLiteral(">新增</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" ");


                            
            #line 75 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.OperationRight & 16) == 16) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 75 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                             Write(16);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"EditSelf\"");

WriteLiteral(" name=\"ServiceRequestOperationRight\" />\r\n                        <label");

WriteLiteral(" for=\"EditSelf\"");

WriteLiteral(">修改自建</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" ");


                            
            #line 77 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.OperationRight & 32) == 32) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 77 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                             Write(32);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"EditAll\"");

WriteLiteral(" name=\"ServiceRequestOperationRight\" />\r\n                        <label");

WriteLiteral(" for=\"EditAll\"");

WriteLiteral(">修改所有</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" ");


                            
            #line 79 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.OperationRight & 64) == 64) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 79 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                             Write(64);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"DeleteSelf\"");

WriteLiteral(" name=\"ServiceRequestOperationRight\" />\r\n                        <label");

WriteLiteral(" for=\"DeleteSelf\"");

WriteLiteral(">删除自建</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" ");


                            
            #line 81 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.OperationRight & 128) == 128) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 81 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                              Write(128);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"DeleteAll\"");

WriteLiteral(" name=\"ServiceRequestOperationRight\" />\r\n                        <label");

WriteLiteral(" for=\"DeleteAll\"");

WriteLiteral(">删除所有</label>\r\n                    </div>\r\n                    <div");

WriteLiteral(" style=\" padding:5px 0;\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" ");


                            
            #line 84 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.OperationRight & 256) == 256) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 84 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                              Write(256);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"Distribute\"");

WriteLiteral(" name=\"ServiceRequestOperationRight\" />\r\n                        <label");

WriteLiteral(" for=\"Distribute\"");

WriteLiteral(">派单</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" ");


                            
            #line 86 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.OperationRight & 512) == 512) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 86 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                              Write(512);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"Cancel\"");

WriteLiteral(" name=\"ServiceRequestOperationRight\" />\r\n                        <label");

WriteLiteral(" for=\"Cancel\"");

WriteLiteral(">终止</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" ");


                            
            #line 88 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
Write(Html.Raw(((Model.OperationRight & 1024) == 1024) ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" value=\"");

            
            #line 88 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                                                                                                                                               Write(1024);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" id=\"Completed\"");

WriteLiteral(" name=\"ServiceRequestOperationRight\" />\r\n                        <label");

WriteLiteral(" for=\"Completed\"");

WriteLiteral(">完成</label>\r\n                    </div>\r\n                </td>\r\n           " +
" </tr>\r\n        </table>\r\n    </form>\r\n\r\n    <div");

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

}
);

DefineSection("Script", () => {

WriteLiteral("\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        var layoutBase = crm.widgets.LayoutBase;\r\n        var panel = new cr" +
"m.widgets.Panel({ showTitle: false, padding: \'5\', content: { t: layoutBase.Conte" +
"ntType.DomNode, v: \'form1\' } });\r\n\r\n        $(function () {\r\n            var vp = c" +
"rm.widgets.ViewPort.getInstance();\r\n            vp.load(function () {\r\n              " +
"  $(document.body).click(function (e) {\r\n                    var elid = e.targe" +
"t.id;\r\n                    if (elid === \'btSave\') {\r\n                        var " +
"right = $.formSerialize(\'form1\');\r\n                        right.OperationRight =" +
" 0;\r\n                        $(\':checkbox[name=\"ServiceRequestOperationRight\"]:ch" +
"ecked\').each(function () {\r\n\r\n                            right.OperationRight = r" +
"ight.OperationRight | parseInt($(this).val());\r\n\r\n                        });\r\n\r\n  " +
"                      right.ViewRight = $(\':radio[name=\"ServiceRequestViewRight\"]:c" +
"hecked\').val();\r\n\r\n                        top.crm.widgets.MessageBox.waitBox(\'正" +
"在保存，请稍等...\', 100000);\r\n                        $.post(\'");


            
            #line 107 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestRightSetting.cshtml"
                          Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/SaveServiceRequestRight/"));

            
            #line default
            #line hidden
WriteLiteral(@"', right, function (re) {
                            top.crm.widgets.MessageBox.closeWaitbox();
                            if (re.error) {
                                top.crm.widgets.MessageBox.error(re.error.message, '操作错误');
                            }
                            else {
                                top.crm.widgets.MessageBox.success('保存成功。', '操作成功', function () {
                                    top.crm.widgets.Dialog.close2(window);
                                });
                            }
                        }, 'json');
                    }
                    else if (elid === 'btClose') {
                        top.crm.widgets.Dialog.close2(window);
                    }
                });
            });

            vp.init({
                m: { content: { t: layoutBase.ContentType.Control, v: panel }, margin: '5' },
                b: { height: 32, minHeight: 32, maxHeight: 32, split: false, margin: '5', content: { t: layoutBase.ContentType.DomNode, v: 'buttons' } }
            });
        });
    </script>
");

}
);

        }
    }
}
#pragma warning restore 1591
