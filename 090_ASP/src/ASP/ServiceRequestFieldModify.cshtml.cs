#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using ZalvoLio.Common;
    using ZalvoLio.Common.UIControls;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Model;
    using ZalvoLio.Plugin.QYHInterunitCircle;
    using ZalvoLio.Plugin.LorleVik;
    using ZalvoLio.WeiXinWeb;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ServiceRequestFieldModify.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_ServiceRequestFieldModify_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {

public override void Execute()
{

WriteLiteral("\r\n");







#line 4 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
  
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, UIModuleType.Validate, UIModuleType.AjaxForm, UIModuleType.BootStrap, UIModuleType.DropdownList, UIModuleType.Widgets);

#line default
#line hidden
WriteLiteral("\r\n\r\n");




DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(@">
        .tb {
            margin-top: 10px;
            margin-bottom: 18px;
        }

        .td0 {
            width: 40%;
            text-align: right;
        }

        .td1 {
            width: 150px;
        }
    </style>

");
});

WriteLiteral("\r\n");




DefineSection("Body", () => {

WriteLiteral("\r\n\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <table");

WriteLiteral(" class=\"t tb\"");

WriteLiteral(">\r\n");

#line 36 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"

#line default
#line hidden
#line 36 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
             if (ViewBag.CheckFiledVal == ServiceRequestFieldType.ServiceDepartment)
            {

#line default
#line hidden
WriteLiteral("                <tr>\r\n                    <td");

WriteLiteral(" class=\"td0\"");

WriteLiteral(">服务部门：<span");

WriteLiteral(" class=\"red\"");

WriteLiteral(">*</span></td>\r\n                    <td");

WriteLiteral(" class=\"td1\"");

WriteLiteral(">\r\n");

WriteLiteral("                        ");

#line 39 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "Department", TreeType.Department, 3, 165, 1)));

#line default
#line hidden
WriteLiteral("\r\n                    </td>\r\n                </tr>\r\n");

#line 42 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
            }
            else if (ViewBag.CheckFiledVal == ServiceRequestFieldType.ServiceEmployee)
            {

#line default
#line hidden
WriteLiteral("                <tr>\r\n                    <td");

WriteLiteral(" class=\"td0\"");

WriteLiteral(">服务处理人：<span");

WriteLiteral(" class=\"red\"");

WriteLiteral(">*</span></td>\r\n                    <td");

WriteLiteral(" class=\"td1\"");

WriteLiteral(">\r\n");

WriteLiteral("                        ");

#line 46 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.EmployeeCommBox2(this, "HandleEmployee", "服务处理人", true, new EmployeeCommBox2Options() { commonPersonalGroupType = null, onlyHasCheckRight = false, checkRightTypeStr = "", onlyoperator = false, excludeids = null, includeself = true, includeadmin = true, includeinactive = true}, 165, 2, new List<EmployeeInfo>() { new EmployeeInfo() { TypeID = "", Name = "" } }, true, "", "", false, true, null, true, false, true, "")));

#line default
#line hidden
WriteLiteral("\r\n                    </td>\r\n                </tr>\r\n");

#line 48 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
            }

#line default
#line hidden
WriteLiteral("\r\n        </table>\r\n    </form>\r\n\r\n    <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btSave\"");

WriteLiteral(" name=\"btSave\"");

WriteLiteral(" value=\"保存\"");

WriteLiteral(" tabindex=\"10\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btClose\"");

WriteLiteral(" name=\"btClose\"");

WriteLiteral(" value=\"关闭\"");

WriteLiteral(" tabindex=\"11\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n    </div>\r\n");
});

WriteLiteral("\r\n");





DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n\r\n        $(function () {\r\n            var layoutBase = crm.widgets.LayoutBase;\r\n       " +
"     var messageBox = top.crm.widgets.MessageBox;\r\n            //布局\r\n            crm.w" +
"idgets.ViewPort.getInstance().load(function () {\r\n\r\n                crm.widgets.Vali" +
"date.addValidate({ target: \'Department\', maxLength: 30, allowEmpty: false, emptyE" +
"rrMsg: \'服务部门不能为空。\', lengthErrMsg: \'服务部门不能超过30个字符。\' });\r\n                cr" +
"m.widgets.Validate.addValidate({ target: \'HandleEmployee\', maxLength: 30, allowE" +
"mpty: false, emptyErrMsg: \'服务处理人不能为空。\', lengthErrMsg: \'服务处理人不能超过30个字符。" +
"\' });\r\n\r\n             //关闭\r\n            $(\"#btClose\").click(function () {\r\n          " +
"      top.crm.widgets.Dialog.close2(window, true);\r\n            });\r\n\r\n            " +
"//保存\r\n            $(\"#btSave\").click(function () {\r\n                if (crm.widg" +
"ets.Validate.validateAll())\r\n                {\r\n                    var departmentTypeI" +
"d = \'\', ts = \'\', excutorTypeID=\'\';\r\n\r\n\r\n\r\n                if (\'");

#line 155 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
                       Write((ViewBag.CheckFiledVal == ServiceRequestFieldType.ServiceDepartment).ToString().ToLower());

#line default
#line hidden
WriteLiteral("\' == \"true\") {\r\n                    departmentTypeId = $(\"#Department\").val();\r\n  " +
"                  ts = \"部门批量修改\";\r\n\r\n\r\n                }\r\n                else if (\'");

#line 161 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
                            Write((ViewBag.CheckFiledVal == ServiceRequestFieldType.ServiceEmployee).ToString().ToLower());

#line default
#line hidden
WriteLiteral("\' == \"true\") {\r\n\r\n                    excutorTypeID = $(\"#HandleEmployee\").val()" +
";\r\n                    ts = \"服务处理人批量修改\";\r\n                }\r\n\r\n                me" +
"ssageBox.waitBox(\'正在保存\' + ts + \'...\', 100000);\r\n                $.post(\'");

#line 166 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
                                       Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/SaveServiceRequestFiled/"));

#line default
#line hidden
WriteLiteral("\', { serviceRequestIds: \'");

#line 166 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestFieldModify.cshtml"
                                                                                                                      Write(ViewBag.ServiceRequestIds);

#line default
#line hidden
WriteLiteral("\', departmentTypeId: departmentTypeId, excutorTypeID: excutorTypeID }, function (res" +
") {\r\n                    messageBox.closeWaitbox();\r\n                    if (res.erro" +
"r) {\r\n                        messageBox.error(res.error.message, \"操作错误\");\r\n       " +
"             }\r\n                    else {\r\n                        messageBox.succe" +
"ss(ts + \"保存成功。\", \"操作成功\", function () {\r\n                            top.crm.wid" +
"gets.Dialog.close2(window, true);\r\n                        });\r\n                    }" +
"\r\n                }, \'json\');\r\n               }\r\n            });\r\n\r\n        }).in" +
"it({\r\n            m: { content: { t: layoutBase.ContentType.DomNode, v: \'form1\' }" +
", margin: \'5\' },\r\n            b: { height: 32, minHeight:32, maxHeight: 32, split" +
": false, margin: \'5\', content: { t: layoutBase.ContentType.DomNode, v: \'buttons\' }" +
" }\r\n        });\r\n\r\n        });\r\n\r\n    </script>\r\n");
});

}
    }
}
#pragma warning restore 1591
