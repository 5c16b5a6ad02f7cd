#pragma warning disable 1591

namespace ASP
{
    using System;
    
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
	[System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ApprovalProcessInfo.cshtml")]
	public class _Views_Plug_QYHInterunitCircle_ApprovalProcessInfo_cshtml : System.Web.Mvc.WebViewPage<System.Collections.Generic.List<ZalvoLio.Plugin.LorleVik.RefuseReasonInfo>>
    {
        public _Views_Plug_QYHInterunitCircle_ApprovalProcessInfo_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 2 "..\..\Views\Plug_QYHInterunitCircle\ApprovalProcessInfo.cshtml"
   ViewBag.Title = ZalvoLio.Common.Web.Detection.DialogTitle("绑定联系人审批");
   Layout = "~/Views/Shared/LayoutBase.cshtml";
   ZalvoLio.Common.Web.ResourceRef.IncludeUIModule(this, new ZalvoLio.Common.Web.UIModuleType[]
   {
       ZalvoLio.Common.Web.UIModuleType.Base,
       ZalvoLio.Common.Web.UIModuleType.DropdownList,
       ZalvoLio.Common.Web.UIModuleType.Validate,
       ZalvoLio.Common.Web.UIModuleType.MessageBox
   });

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .tabpanel-body-inner {\r\n            overflow: auto;\r\n        }\r\n\r\n" +
"        .th {\r\n            text-align: right;\r\n        }\r\n\r\n        #buttons {\r\n" +
"            text-align: right;\r\n        }\r\n\r\n        .t {\r\n            border-co" +
"llapse: separate;\r\n        }\r\n\r\n        .tdhead {\r\n            text-align: right;" +
"\r\n            width: 80px;\r\n        }\r\n\r\n        .tdmiddle {\r\n            width: " +
"auto;\r\n        }\r\n    </style>\r\n");

});

WriteLiteral("\r\n");

DefineSection("Body", () => {

WriteLiteral("\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false;\"");

WriteLiteral(">\r\n        <table");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(" cellspacing=\"5\"");

WriteLiteral(" class=\"t\"");

WriteLiteral(">\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">拒绝常用语：</td>\r\n                <td");

WriteLiteral(" class=\"tdmiddle\"");

WriteLiteral(">\r\n                    <select");

WriteLiteral(" id=\"RefuseReason\"");

WriteLiteral(">\r\n                        <option");

WriteLiteral(" value=\"\"");

WriteLiteral(">请选择常用语</option>\r\n");

            
            #line 37 "..\..\Views\Plug_QYHInterunitCircle\ApprovalProcessInfo.cshtml"
                        
            
            #line default
            #line hidden
            
            #line 37 "..\..\Views\Plug_QYHInterunitCircle\ApprovalProcessInfo.cshtml"
                        if (Model != null && Model.Count > 0)
                        {
                            foreach (var item in Model)
                            {
            
            #line default
            #line hidden
WriteLiteral("                                <option");

WriteAttribute("value", Tuple.Create(" value=\"", 1592), Tuple.Create("\"", 1614)
            
            #line 39 "..\..\Views\Plug_QYHInterunitCircle\ApprovalProcessInfo.cshtml"
, Tuple.Create(Tuple.Create("", 1600), Tuple.Create<System.Object, System.Int32>(item.Reason
            
            #line default
            #line hidden
, 1600), false)
);

WriteLiteral(">");

            
            #line 39 "..\..\Views\Plug_QYHInterunitCircle\ApprovalProcessInfo.cshtml"
                                                          Write(item.Title);

            
            #line default
            #line hidden
WriteLiteral("</option>\r\n");

            
            #line 40 "..\..\Views\Plug_QYHInterunitCircle\ApprovalProcessInfo.cshtml"
                            }
                        }
                        
            
            #line default
            #line hidden
WriteLiteral("                    </select>\r\n                </td>\r\n            </tr>\r\n    " +
"        <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">拒绝原因：</td>\r\n                <td");

WriteLiteral(" class=\"tdmiddle\"");

WriteLiteral(">\r\n                    <textarea");

WriteLiteral(" name=\"checkMessage\"");

WriteLiteral(" id=\"checkMessage\"");

WriteLiteral(" maxlength=\"500\"");

WriteLiteral(" rows=\"4\"");

WriteLiteral(" style=\"width:220px;\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral("></textarea>\r\n                </td>\r\n            </tr>\r\n        </table>\r\n  " +
"  </form>\r\n\r\n    <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btSave\"");

WriteLiteral(" name=\"btSave\"");

WriteLiteral(" value=\"保存\"");

WriteLiteral(" tabindex=\"100\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btClose\"");

WriteLiteral(" name=\"btClose\"");

WriteLiteral(" value=\"关闭\"");

WriteLiteral(" tabindex=\"101\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n    </div>\r\n");

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        var layoutBase = crm.widgets.LayoutBase,\r\n            msgbox = top.crm" +
".widgets.MessageBox;\r\n\r\n        $(function () {\r\n            crm.widgets.ViewPort" +
".getInstance().load(function (o) {\r\n\r\n                crm.widgets.Validate.addVal" +
"idate({ target: \'checkMessage\', allowEmpty: false, emptyErrMsg: \'拒绝原因不能为空。\', max" +
"Length: 500, lengthErrMsg: \'拒绝原因不能超过500个字符。\' });\r\n\r\n                new crm.w" +
"idgets.DropDownListBox({\r\n                    id: \'RefuseReason\',\r\n             " +
"       width: 226,\r\n                    allowClear: false,\r\n                    " +
"validater: null,\r\n                    onchange: function (index, value) {\r\n\r\n   " +
"                     $(\'#checkMessage\').val(value);\r\n\r\n                    }\r\n  " +
"              });\r\n\r\n                $(document.body).click(function (e) {\r\n    " +
"                var el = e.target, elid = el.id;\r\n                    if (elid =" +
"== \'btSave\') {\r\n\r\n                        if (crm.widgets.Validate.validateAll()" +
") {\r\n\r\n                            var checkMessage = $(\'#checkMessage\').val();" +
"\r\n                            top.crm.widgets.MessageBox.waitBox(\'正在处理，请稍等...\'," +
" 100000);\r\n                            $.post(convertUrl(\'~/Plug_QYHInterunitCir" +
"cle/ApprovalProcess/\'), { registerId: \'");

            
            #line 89 "..\..\Views\Plug_QYHInterunitCircle\ApprovalProcessInfo.cshtml"
                                                                                       Write(ViewBag.RegisterId);

            
            #line default
            #line hidden
WriteLiteral("\', checked: \'");

            
            #line 89 "..\..\Views\Plug_QYHInterunitCircle\ApprovalProcessInfo.cshtml"
                                                                                                         Write(ViewBag.Checked);

            
            #line default
            #line hidden
WriteLiteral("\', checkMessage: encodeURI(checkMessage)}, function (re) {\r\n                    " +
"            top.crm.widgets.MessageBox.closeWaitbox();\r\n                        " +
"        if (re.error)\r\n                                    msgbox.error(re.error" +
".message, \"操作错误\");\r\n                                else\r\n                     " +
"               top.crm.widgets.Dialog.close2(window, true);\r\n                   " +
"         }, \'JSON\');\r\n\r\n\r\n                        }\r\n\r\n\r\n                    " +
"}\r\n                    else if (elid === \'btClose\')\r\n                        to" +
"p.crm.widgets.Dialog.close2(window, false);\r\n                });\r\n            })" +
".init({\r\n                m: { content: { t: layoutBase.ContentType.DomNode, v: \'" +
"form1\' }, margin: \'5\' },\r\n                b: { minHeight: 35, maxHeight: 35, hei" +
"ght: 35, split: false, content: { t: layoutBase.ContentType.DomNode, v: \'buttons" +
"\' }, margin: \'5\' }\r\n            });\r\n        });\r\n    </script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
