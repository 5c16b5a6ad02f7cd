#pragma warning disable 1591

namespace ASP
{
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
    using System.Web.WebPages.Html;
    
    #line 1 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
    using ZalvoLio.Common;
    
    #line default
    #line hidden
    
    #line 2 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
    using ZalvoLio.Common.Model;
    
    #line default
    #line hidden
    
    #line 3 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
    using ZalvoLio.Common.UIControls;
    
    #line default
    #line hidden
    
    #line 4 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
    
    #line default
    #line hidden
    
    #line 5 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    #line 20 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
    
    #line default
    #line hidden
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Frame.Http;
    using ZalvoLio.Frame.WeixinQYH;
    
    #line 19 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
    using ZalvoLio.Plugin.LorleVik;
    
    #line default
    #line hidden
    using Newtonsoft.Json;
    
    #line 21 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
    using Util = ZalvoLio.Common.Util;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ServiceRequestParameterSetting.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_ServiceRequestParameterSetting_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.LorleVik.ServiceRequestConfigInfo>
    {
        public _Views_Plug_QYHInterunitCircle_ServiceRequestParameterSetting_cshtml()
        {
        }
        public override void Execute()
        {

            
            #line 6 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
  
    ViewBag.Title = "服务请求参数设置";
    Layout = "~/Views/Shared/LayoutBase.cshtml";

            
            #line default
            #line hidden
WriteLiteral("\r\n");


            
            #line 9 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
ResourceRef.IncludeUIModule(this,
         UIModuleType.CrmFramework,
         UIModuleType.Widgets,
         UIModuleType.JQuery,
         UIModuleType.Json2,
         UIModuleType.jQueryForm
    );

            
            #line default
            #line hidden
WriteLiteral("\r\n");


 DefineSection("Style", () => {

WriteLiteral(@"
    <style type=""text/css"">
        .form
        {
            width: 100%;
        }        
        .tdhead
        {
            width: 230px;
        }        
        .tdmiddle
        {
            width: auto;
        }
    </style>
");

});

 DefineSection("Body", () => {

WriteLiteral(@"

    <form id=""form1"" name=""form1"" action="""" onsubmit=""return false"">
        <table class=""form"" cellspacing=""0"">
            <tr>
                <td class=""tdhead"">派单时由派工人员统一完善产品服务信息：</td>
                <td class=""tdmiddle"">
                    <input type=""radio"" id=""rid_1_Yes"" name=""ServiceRequestIsUpdateProduct"" value=""true""");

WriteLiteral(" ");


                                                                                               Write(Model.ServiceRequestIsUpdateProduct ? "checked=\"checked\"" : null);

WriteLiteral(" tabindex=\"1\" />\r\n                    <label for=\"rid_1_Yes\">是</label>\r\n             " +
"       <input type=\"radio\" id=\"rid_1_No\" name=\"ServiceRequestIsUpdateProduct\" value=\"fal" +
"se\"");

WriteLiteral(" ");


                                                                                                 Write(!Model.ServiceRequestIsUpdateProduct ? "checked=\"checked\"" : null);

WriteLiteral(" tabindex=\"2\" />\r\n                    <label for=\"rid_1_No\">否</label>\r\n      " +
"          </td>\r\n            </tr>\r\n            <tr>\r\n                <td class=\"td" +
"head\">派单时由派工人员统一完善服务问题类型：</td>\r\n                <td class=\"tdmiddle\">" +
"\r\n                    <input type=\"radio\" id=\"rid_2_Yes\" name=\"ServiceRequestIsUpdateQ" +
"uestion\" value=\"true\"");

WriteLiteral(" ");


                                                                                               Write(Model.ServiceRequestIsUpdateQuestion ? "checked=\"checked\"" : null);

WriteLiteral(" tabindex=\"3\" />\r\n                    <label for=\"rid_2_Yes\">是</label>\r\n          " +
"          <input type=\"radio\" id=\"rid_2_No\" name=\"ServiceRequestIsUpdateQuestion\" value" +
"=\"false\"");

WriteLiteral(" ");


                                                                                                 Write(!Model.ServiceRequestIsUpdateQuestion ? "checked=\"checked\"" : null);

WriteLiteral(" tabindex=\"4\" />\r\n                    <label for=\"rid_2_No\">否</label>\r\n         " +
"       </td>\r\n            </tr>\r\n            <tr>\r\n                <td class=\"tdhead" +
"\">服务请求启用诊断与处理：</td>\r\n                <td class=\"tdmiddle\">\r\n            " +
"        <input type=\"radio\" id=\"rid_3_Yes\" name=\"ServiceRequestIsUseProgress\" value=\"tr" +
"ue\"");

WriteLiteral(" ");


                                                                                            Write(Model.ServiceRequestIsUseProgress ? "checked=\"checked\"" : null);

WriteLiteral(" tabindex=\"5\" />\r\n                    <label for=\"rid_3_Yes\">是</label>\r\n     " +
"               <input type=\"radio\" id=\"rid_3_No\" name=\"ServiceRequestIsUseProgress\" value" +
"=\"false\"");

WriteLiteral(" ");


                                                                                              Write(!Model.ServiceRequestIsUseProgress ? "checked=\"checked\"" : null);

WriteLiteral(" tabindex=\"6\" />\r\n                    <label for=\"rid_3_No\">否</label>\r\n         " +
"       </td>\r\n            </tr>\r\n            <tr>\r\n                <td class=\"tdhead" +
"\">默认服务处理质量评价：</td>\r\n                <td class=\"tdmiddle\">\r\n                " +
"    ");


                Write(Html.Raw(CrmCommonWidgets.ShowDynamicEnumList(this, Util.EnumType.ServiceQuality, "DefaultServiceQuality",
                                                                   0, Model.DefaultServiceQuality.ToString(), false, "",
                                                                   null, 100, false, true, true)));

WriteLiteral(@"
                </td>
            </tr>
            <tr>
                <td class=""tdhead""></td>
                <td class=""tdmiddle"">
                    <input type=""button"" id=""btSave"" name=""btSave"" value=""保存"" tabindex=""20"" class=""bt75"" />
                </td>
            </tr>
        </table>
    </form>
");

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral(@"
    <script type=""text/javascript"">
        $(function () {
            var layoutBase = crm.widgets.LayoutBase;

            var vp = crm.widgets.ViewPort.getInstance();
            vp.load(function () {
                $('#btSave').click(function () {
                    saveSetting();
                });
            });

            vp.init({
                m: { content: { t: layoutBase.ContentType.Control, v: new crm.widgets.Panel({ showTitle: false, padding: '5', content: { t: layoutBase.ContentType.DomNode, v: 'form1'} }) }, margin: '5' }
            });

            function saveSetting() {
                var model = $.formSerialize('form1', 'o');
                top.crm.widgets.MessageBox.waitBox('正在保存，请稍等...', 100000);

                $.post('");

                
                #line 130 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestParameterSetting.cshtml"
                 Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/SaveServiceRequestParameter/"));

                
                #line default
                #line hidden
WriteLiteral("\', model, function (re) {\r\n\r\n                    top.crm.widgets.MessageBox." +
"closeWaitbox();\r\n\r\n                    if (re.error) {\r\n                        top.crm." +
"widgets.MessageBox.error(re.error.message, \'操作错误\');\r\n                    }\r\n             " +
"       else {\r\n                        top.crm.widgets.MessageBox.success(\'修改成功。\', \'" +
"操作成功\');\r\n                    }\r\n\r\n                }, \'json\');\r\n            }\r\n        })" +
";\r\n    </script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
