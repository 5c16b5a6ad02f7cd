namespace ASP {
    using System;
    using System.Collections.Generic;
    using System.Web.Mvc;
    using System.Web.WebPages;
    using ZalvoLio.Common.Web;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/GetEmpoyeeType.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_GetEmpoyeeType_cshtml : System.Web.Mvc.WebViewPage<object> {

        public _Views_Plug_QYHInterunitCircle_GetEmpoyeeType_cshtml() {
        }
        public override void Execute() {

WriteLiteral("\r\n");

  
    ViewBag.Title = "职员类型选择";
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, default(UIModuleType));

    var EmpTypeList = (List<KeyValuePair<string, string>>)ViewBag.EmpStyle;

WriteLiteral("\r\n\r\n");


  
        DefineSection("Style", () => {

WriteLiteral("\r\n   <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n\r\n    #employee-type-container {\r\n       margin:0 auto;width:450p" +
"x;margin-top:20px;width:500px;\r\n    }\r\n\r\n    #container-info {\r\n        pa" +
"dding:10px; width:360px;\r\n        border: 1px solid #dedede;\r\n        -moz" +
"-border-radius: 15px;     \r\n        -webkit-border-radius: 15px;   \r\n    " +
"    border-radius:15px;  \r\n        height:160px;\r\n        line-height:16" +
"0px;\r\n        overflow:auto;\r\n        width:400px;\r\n    }\r\n\r\n    #contain" +
"er-head {\r\n        padding-top:10px;padding-bottom:10px;\r\n        margin-" +
"bottom:20px;\r\n    }\r\n\r\n   </style>\r\n");

});



WriteLiteral("\r\n");


 DefineSection("Body", () => {

WriteLiteral("\r\n<form id=\"form1\" name=\"form1\" action=\"\" onsubmit=\"return false;\">\r\n    " +
"<div id=\"employee-type-container\" >\r\n        <div id=\"container-info\">\r\n  " +
"          <div id=\"container-head\">\r\n                <div style=\"float: le" +
"ft; margin-right: 5px; width: 80px; margin-left: 15px;\">\r\n                 " +
"   <hr style=\"border: 1px #cccccc solid; border-right: 0px; border-bottom: 0" +
"px; border-left: 0px;\">\r\n                </div>\r\n                <div style=" +
"\"float: left\">\r\n                    <i class=\"iconfont icon-focus1\" style=" +
"\"color: #4b8cf3\"></i><span style=\"font-size: 14px;\">\r\n                 " +
"       请选择外部职员类型</span>\r\n                </div>\r\n                <div " +
"style=\"float: left; margin-left: 5px; width: 80px;\">\r\n                    <h" +
"r style=\"border: 1px #cccccc solid; border-right: 0px; border-bottom: 0px; b" +
"order-left: 0px;\">\r\n                </div>\r\n                <div style=\"cle" +
"ar: both\">\r\n                </div>\r\n            </div>\r\n\r\n");

            
             {
                int i = 1;
                int index = 0;
                int j = 1;
                if (EmpTypeList != null && EmpTypeList.Count > 0)
                {
                    foreach (KeyValuePair<string, string> item in EmpTypeList)
                    {
                        if (i == 1 || i == (index + 1))
                        {
                           
WriteLiteral("                           <div id=\"container-group-");

                           Write(j);

WriteLiteral("\" style=\"margin-bottom:10px;\">\r\n");

                            j++;
                        }

WriteLiteral("                        <div style=\"margin-left: 10px; padding-left: 5px; fl" +
"oat: left; width: 100px;\">\r\n                            <div style=\"float" +
": left; width: 20%\">\r\n                                <input type=\"radio\"" +
" name=\"EmployeeType\" class=\"rad-emp\"");

WriteAttribute("id", Tuple.Create(" id=\"", 2676), Tuple.Create("\"", 2690)
, Tuple.Create(Tuple.Create("", 2681), Tuple.Create<System.Object, System.Int32>(item.Key
, 2681), false)
);

WriteAttribute("value", Tuple.Create(" value=\"", 2691), Tuple.Create("\"", 2708)
, Tuple.Create(Tuple.Create("", 2699), Tuple.Create<System.Object, System.Int32>(item.Key
, 2699), false)
);

WriteLiteral("  />\r\n                            </div>\r\n                            <div s" +
"tyle=\"float: left; width: 80%\">\r\n                                <label");

WriteAttribute("for", Tuple.Create(" for=\"", 2856), Tuple.Create("\"", 2871)
, Tuple.Create(Tuple.Create("", 2862), Tuple.Create<System.Object, System.Int32>(item.Key
, 2862), false)
);

WriteLiteral(" style=\"color:#868686\">");

                                                                                  Write(item.Value);

WriteLiteral("</label>\r\n                            </div>\r\n                            <di" +
"v style=\"clear: both\">\r\n                            </div>\r\n               " +
"         </div>\r\n");

                        if (i % 3 == 0 || i == EmpTypeList.Count)
                        {
                            index = i;
                           
WriteLiteral("                            <div style=\"clear:both\"></div>\r\n");

WriteLiteral("                            </div>\r\n");

                        }
                        i++;
                    }
                }
            }

WriteLiteral("       \r\n        </div>\r\n    </div>\r\n</form>\r\n\r\n<div id=\"buttons\" style=" +
"\"text-align: right\">\r\n    <input type=\"button\" id=\"btSave\" name=\"btSave\" va" +
"lue=\"保存\" tabindex=\"100\" class=\"bt75\" />\r\n    <input type=\"button\" id=\"btC" +
"lose\" name=\"btClose\" value=\"关闭\" tabindex=\"101\" class=\"bt75\" />\r\n</div>\r\n");


        });



WriteLiteral("\r\n");


 DefineSection("Script", () => {

WriteLiteral(" \r\n     <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n         var layoutBase = crm.widgets.LayoutBase,\r\n             msgbox" +
" = top.crm.widgets.MessageBox;\r\n\r\n         var baseFormPanel = new crm.wid" +
"gets.TabPanel({\r\n             items: [\r\n                 { tabText: \'职员" +
"类型绑定\', padding: \'20\', content: { t: layoutBase.ContentType.DomNode, v: \'" +
"form1\'} }\r\n             ]\r\n         });\r\n\r\n         $(function () {\r\n " +
"            crm.widgets.ViewPort.getInstance().load(function (o) {\r\n        " +
"         $(document.body).click(function (e) {\r\n                     var el " +
"= e.target, elid = el.id;\r\n                     if (elid === \'btSave\') {\r\n " +
"                        var styleId = $(\"input[name=\\\"EmployeeType\\\"]:check" +
"ed\").val();\r\n\r\n                         if ($.isEmpty(styleId)) {\r\n       " +
"                      msgbox.error(\"请选折一项职员类型\", \"操作错误\");\r\n         " +
"                    return;\r\n                         }\r\n\r\n                " +
"         var model = {};\r\n                         model.interunitId = \'");

                                                  Write(ViewBag.InterunitTypeID);

WriteLiteral("\';\r\n                         model.linkManId = \'");

                                              Write(ViewBag.LinkManTypeID);

WriteLiteral("\';\r\n                         model.registerId = \'");

                                              Write(ViewBag.RegisterID);

WriteLiteral("\';\r\n                         model.checked = \'");

                                              Write(ViewBag.Checked);

WriteLiteral("\';\r\n                         model.styleId = styleId;\r\n              " +
"           model.employeeTypeId = \'");

                                                Write(ViewBag.outEmployeeTypeId);

WriteLiteral("\';\r\n\r\n                         if (model.registerId == 0) {\r\n    " +
"                         SaveCoLinkMan(model.linkManId, model.styleId);\r\n  " +
"                       }\r\n                         else {\r\n                " +
"             SaveEmployeeType(model);\r\n                         }\r\n\r\n      " +
"               } else if (elid === \'btClose\')\r\n                         to" +
"p.crm.widgets.Dialog.close2(window, false);\r\n                 });\r\n        " +
"     }).init({\r\n                 m: { content: { t: layoutBase.ContentType.Co" +
"ntrol, v: baseFormPanel }, margin: \'5\' },\r\n                 b: { minHeight: 3" +
"5, maxHeight: 35, height: 35, split: false, content: { t: layoutBase.Conten" +
"tType.DomNode, v: \'buttons\' }, margin: \'5\' }\r\n             });\r\n         });" +
"\r\n\r\n         //保存职员类型\r\n         function SaveEmployeeType(model) {\r\n   " +
"          top.crm.widgets.MessageBox.waitBox(\'正在保存，请稍等...\', 100000);\r\n   " +
"          $.post(convertUrl(\'~/Plug_QYHInterunitCircle/ChangeApprovalKeySave/" +
"\'), model, function (re) {\r\n                 top.crm.widgets.MessageBox.cl" +
"oseWaitbox();\r\n                 if (re.error)\r\n                     m" +
"sgbox.error(re.error.message, \"操作错误\");\r\n                 else {\r\n             " +
"       top.crm.widgets.Dialog.close2(window, true);\r\n                 }" +
"\r\n             }, \'JSON\');\r\n         }\r\n\r\n         //关联联系人转职员\r\n      " +
"   function SaveCoLinkMan(typeId, styleId) {\r\n             top.crm.widgets." +
"MessageBox.waitBox(\'正在保存，请稍等...\', 100000);\r\n             $.post(\'");

                    Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/UpdateOutEmployee/?typeId="));

WriteLiteral("\' + typeId + \'&styleId=\' + styleId, null, function (re) {\r\n             " +
"    top.crm.widgets.MessageBox.closeWaitbox();\r\n                 if (re.err" +
"or) {\r\n                     msgbox.error(re.error.message, \'操作错误\');\r\n" +
"                 } else {\r\n                     top.crm.widgets.Dialog.clo" +
"se2(window, true);\r\n                     //parent.location.reload();\r\n  " +
"               }\r\n             }, \'json\');\r\n         }\r\n     </script>\r\n");


        });

        }
    }
}
