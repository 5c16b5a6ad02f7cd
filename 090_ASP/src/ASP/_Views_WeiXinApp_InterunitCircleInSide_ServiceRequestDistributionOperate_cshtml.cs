#pragma warning disable 1591

namespace ASP
{
    #line hidden
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using ZalvoLio.Common.UIControls;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Model;
    
    #line 3 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
    using ZalvoLio.Plugin.LorleVik;
    
    #line default
    #line hidden
    
    #line 4 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
    using ZalvoLio.Plugin.TaldaTro;
    
    #line default
    #line hidden
    
    #line 5 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
    
    #line default
    #line hidden
    
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/ServiceRequestDistributionOperate.cs" +
        "html")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    public class _Views_WeiXinApp_InterunitCircleInSide_ServiceRequestDistributionOperate_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.LorleVik.ServiceRequestInfo>
    {
        public _Views_WeiXinApp_InterunitCircleInSide_ServiceRequestDistributionOperate_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");


  
    // 页面标题
    ViewBag.Title = "服务请求派单";
  
    
    #line 13 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
    Layout = ViewBag.Layout;

    
    #line default
    #line hidden
    
    #line 14 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
  
    // 服务分类选择的过滤条件
    int allowselectLevel = 1;
    string serviceStyleFilter = string.Format(BootsrapClientControlHelper.WeiXinTreeFilter, 25, allowselectLevel);
    string departmentFilter = string.Format(BootsrapClientControlHelper.WeiXinTreeFilter, 1, allowselectLevel);

    
    #line default
    #line hidden
WriteLiteral("\r\n\r\n");


DefineSection("Style", () => {

WriteLiteral(@"
    <link href=""");

            
            #line 24 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
              Write(ResourceRef.ResourceUrl("bootstrap/css/bootstrap-treeview.css", true));

            
            #line default
            #line hidden
WriteLiteral("\" rel=\"stylesheet\" type=\"text/css\" />\r\n    <style type=\"text/css\">\r\n        .btn-di" +
"log-select {\r\n            border: none;\r\n        }\r\n\r\n        #productSelect:hov" +
"er {\r\n            text-decoration: none;\r\n        }\r\n    </style>\r\n");
}
);

WriteLiteral("\r\n\r\n");


DefineSection("Body", () => {

WriteLiteral(@"
    <form id=""form1"" name=""form1"" action="""" onsubmit=""return false"">
        <div style=""margin-bottom:0;"">
");


            
            #line 32 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
           
            string doClickRequired = "";
            string defaultValue = "";
            bool required = false;

            
            #line default
            #line hidden
            
            #line 36 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Write(Html.Raw(BootsrapClientControlHelper.RenderFiledHtml(this, FormFieldShowType.CoSelect_Department, "服务主分类",
                    "Style", "请选择服务主分类", null, new ValidateInfo { EmptyError = "服务主分类不能为空。", AllowEmpty = false }, 5, required, false, false,
                    BootsrapClientControlHelper.WeiXinDefaultLabelclassName, BootsrapClientControlHelper.WeiXinDefaultFieldClassName, serviceStyleFilter, defaultValue, default(CommonPersonalGroupType), doClickRequired)));

            
            #line default
            #line hidden
            
            #line 37 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Write(Html.Raw(BootsrapClientControlHelper.RenderFiledHtml(this, FormFieldShowType.CoSelect_Department, "服务部门",
                        "DepartmentTypeId", "请选择服务部门", new List<ControlDataInfo>() { new ControlDataInfo() { Text = Model.DepartmentName, Value = Model.DepartmentTypeId } }, new ValidateInfo { EmptyError = "服务部门不能为空。", AllowEmpty = false }, 5, required, false, false,
                        BootsrapClientControlHelper.WeiXinDefaultLabelclassName, BootsrapClientControlHelper.WeiXinDefaultFieldClassName, departmentFilter, defaultValue, default(CommonPersonalGroupType), doClickRequired)));

            
            #line default
            #line hidden
            
            #line 38 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Write(Html.Raw(BootsrapClientControlHelper.RenderFiledHtml(this, FormFieldShowType.CoSelect_Employee, "服务处理人",
                    "ExcutorTypeID", "请选择服务处理人", new List<ControlDataInfo>() { new ControlDataInfo() { Text = Model.ExcutorName, Value = Model.ExcutorTypeID } }, new ValidateInfo { EmptyError = "服务处理人不能为空。", AllowEmpty = false }, 5, required, false, false,
                    BootsrapClientControlHelper.WeiXinDefaultLabelclassName, BootsrapClientControlHelper.WeiXinDefaultFieldClassName, "", defaultValue, default(CommonPersonalGroupType), doClickRequired)));

            
            #line default
            #line hidden
WriteLiteral("\r\n        </div>\r\n        <div class=\"co-operate-header\">\r\n");


            
            #line 41 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
            
            
            #line default
            #line hidden
            
            #line 41 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
             if (Model.InterunitProductId == 0 && ViewBag.AllowUpdateProduct && string.IsNullOrWhiteSpace(Model.ExtendProductTypeId))
            {

            
            #line default
            #line hidden
WriteLiteral(@"                <a style=""padding-right:10px;"" href=""javascript:void(0)"" id=""productSelect"" onclick=""selectProductList();"">
                    <span class=""iconfont icon-handle"" style=""font-size:14px;""></span>
                    <span>完善产品</span>
                </a>
");


WriteLiteral("                <input type=\"hidden\" id=\"InterunitProductId_text\" name=\"InterunitProductId_text\"");


WriteLiteral(" value=\"");


            
            #line 49 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                                                                                                  Write(Model.ProductName);

            
            #line default
            #line hidden
WriteLiteral("\" />\r\n");


WriteLiteral("                <input type=\"hidden\" id=\"InterunitProductId\" name=\"InterunitProductId\"");


WriteLiteral(" value=\"");


            
            #line 51 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                                                                                             Write(Model.InterunitProductId);

            
            #line default
            #line hidden
WriteLiteral("\">\r\n");


WriteLiteral("                <input type=\"hidden\" id=\"InterunitProductId_ObjectType\" name=\"InterunitProduc" +
"tId_ObjectType\">\r\n");


            
            #line 53 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("        </div>\r\n        <div style=\"margin-bottom:97px;\">\r\n            <!--服务请求单信" +
"息-->\r\n");


WriteLiteral("            ");


            
            #line 59 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("InterunitName", FormFieldShowType.CoSelect_Customer, "客户名称", new ControlDataInfo() { Text = Model.InterunitName, Value = "" },
                    false, BootsrapClientControlHelper.WeiXinDefaultLabelclassName, "detail-content-style", true, AppType.WeiXin)));

            
            #line default
            #line hidden
WriteLiteral("\r\n");


WriteLiteral("            ");


            
            #line 62 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("LinkManName", FormFieldShowType.CoSelect_Contact, "联系人", new ControlDataInfo() { Text = Model.LinkManName, Value = "" },
                    false, BootsrapClientControlHelper.WeiXinDefaultLabelclassName, "detail-content-style", true, AppType.WeiXin)));

            
            #line default
            #line hidden
WriteLiteral("\r\n");


WriteLiteral("            ");


            
            #line 64 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("LinkManMobie", FormFieldShowType.Phone, "联系人手机", new ControlDataInfo() { Text = Model.LinkManMobie, Value = "" },
                    false, BootsrapClientControlHelper.WeiXinDefaultLabelclassName, "detail-content-style", true, AppType.WeiXin)));

            
            #line default
            #line hidden
WriteLiteral("\r\n");


WriteLiteral("            ");


            
            #line 66 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("InterunitAddress", FormFieldShowType.Input, "客户地址", new ControlDataInfo() { Text = Model.InterunitAddress, Value = "" },
                    false, BootsrapClientControlHelper.WeiXinDefaultLabelclassName, "detail-content-style", true, AppType.WeiXin)));

            
            #line default
            #line hidden
WriteLiteral("\r\n            <div class=\"input-group detail-row-style\">\r\n                <div class=\"inpu" +
"t-group-addon ");


            
            #line 69 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                              Write(Html.Raw(BootsrapClientControlHelper.WeiXinDefaultLabelclassName));

            
            #line default
            #line hidden
WriteLiteral("\" id=\"Address-addon\">服务地址</div>\r\n                <div>\r\n                    <div" +
" class=\"input-group\">\r\n                        <span class=\"iconfont icon-dingwei\"" +
"></span><span id=\"Address\" name=\"Address\">");


            
            #line 72 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                                                        Write(Model.Address);

            
            #line default
            #line hidden
WriteLiteral(@"</span>
                    </div>
                </div>
            </div>
            <div class=""input-group detail-row-style"">
                <div class=""input-group-addon ");


            
            #line 76 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                          Write(Html.Raw(BootsrapClientControlHelper.WeiXinDefaultLabelclassName));

            
            #line default
            #line hidden
WriteLiteral("\">产品名称</div>\r\n                <div class=\"detail-content-style\" id=\"productNa" +
"meStr\">");


            
            #line 77 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                                               Write(Model.ProductName);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n            </div>\r\n            ");


WriteLiteral("\r\n            <div class=\"input-group add-row-style\">\r\n                <div class=\"input-group-addon detail-one-input-group-addon\">规格</div>\r\n                ");


WriteLiteral("\r\n                <select class=\"form-control detail-two-form-control\" id=\"ProductStan" +
"dard\" name=\"ProductStandard\" onchange=\"ProductStandardChange(this.options[this.opt" +
"ions.selectedIndex])\">\r\n                    <option");


WriteLiteral(" value=\"");


            
            #line 81 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                              Write(Model.ProductStandard);

            
            #line default
            #line hidden
WriteLiteral("\">");


            
            #line 81 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                                                             Write(Model.ProductStandard);

            
            #line default
            #line hidden
WriteLiteral("</option>\r\n                </select>\r\n                ");


WriteLiteral("\r\n\r\n            </div>\r\n            ");


WriteLiteral("\r\n");


WriteLiteral("            ");


            
            #line 90 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("QuestionStyleName", FormFieldShowType.CoSelect_Department, "问题分类", new ControlDataInfo() { Text = Model.QuestionStyleName, Value = "" },
                    false, BootsrapClientControlHelper.WeiXinDefaultLabelclassName, "detail-content-style", true, AppType.WeiXin)));

            
            #line default
            #line hidden
WriteLiteral("\r\n");


WriteLiteral("            ");


            
            #line 92 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("QuestionDescription", FormFieldShowType.Textarea, "问题描述", new ControlDataInfo() { Text = Model.QuestionDescription, Value = "" },
                    false, BootsrapClientControlHelper.WeiXinDefaultLabelclassName, "detail-content-style", true, AppType.WeiXin)));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");


            
            #line 96 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
       Html.RenderPartial("AnnexViewForWeiXin", new ViewDataDictionary
        {
            { "ObjectType", CrmBizObjectType.ServiceRequest },
            { "TypeID", Model.Id.ToString() }
        });

            
            #line default
            #line hidden
WriteLiteral("\r\n        </div>\r\n\r\n        <div class=\"operatepage-button-container\">\r\n            <bu" +
"tton type=\"button\" id=\"btnSave\" class=\"btn btn-primary btn-lg btn-block submitb" +
"tn-color\">派单</button>\r\n            <button type=\"button\" id=\"btnCancel\" class" +
"=\"btn btn-primary btn-lg btn-block\" style=\"background-color:#cbcbcb;border-color" +
":#cbcbcb;\">取消</button>\r\n        </div>\r\n    </form>\r\n\r\n");
}
);

WriteLiteral("\r\n");


DefineSection("Script", () => {

WriteLiteral(@"
    <script src=""");

            
            #line 109 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
            Write(ResourceRef.ResourceUrl("bootstrap/js/bootstrap.dialog.js", true));

            
            #line default
            #line hidden
WriteLiteral("\" type=\"text/javascript\"></script>\r\n    <script src=\"");


            
            #line 110 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
            Write(ResourceRef.ResourceUrl("bootstrap/js/bootstrap.page.js", true));

            
            #line default
            #line hidden
WriteLiteral("\" type=\"text/javascript\"></script>\r\n    <script src=\"");


            
            #line 111 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
            Write(ResourceRef.ResourceUrl("bootstrap/js/bootstrap.validate.js", true));

            
            #line default
            #line hidden
WriteLiteral("\" type=\"text/javascript\"></script>\r\n    <script src=\"");


            
            #line 112 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
            Write(ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap-treeview.js", true));

            
            #line default
            #line hidden
WriteLiteral("\" type=\"text/javascript\"></script>\r\n    <script src=\"");


            
            #line 113 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
            Write(ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.annex.js", true));

            
            #line default
            #line hidden
WriteLiteral(@""" type=""text/javascript""></script>

    <script>
        $(function () {
            $('[validate=""on""]').validate('on');

            $('#btnSave').click(function () {
                //先验证输入
                var errModel = $('[validate=""on""]').validate('check');
                if (!errModel.validate) {
                    $.bootstrap.dialog.open({ html: errModel.error });
                    return;
                }
                //验证产品是否完善
                var pname = $('#productNameStr').html();
                if ($.isEmpty(pname, false)) {
                    $.bootstrap.dialog.open({ title: '错误', html: '请先完善产品信息。' });
                    return;
                }

                var styleId = $(""#Style"").val();
                var deparmentTypeId = $(""#DepartmentTypeId"").val();
                var excutorTypeID = $(""#ExcutorTypeID"").val();
                var serviceRequestId = '");


            
            #line 142 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                  Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\';\r\n\r\n                var url = \'");


            
            #line 144 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                      Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/DistributionResult/?"));

            
            #line default
            #line hidden
WriteLiteral("\' + \'serviceRequestIds=\' + serviceRequestId + \"&serviceDepartment=\" + deparmentTypeId" +
@" + ""&serviceDepartmentName="" + encodeURIComponent($(""#DepartmentTypeId_text"").val()) + '&serviceExcutor=' + excutorTypeID + '&serviceExcutorName=' + encodeURIComponent($(""#ExcutorTypeID_text"").val()) + '&serviceStyleTypeId=' + styleId;

                location.href = url;

            });

            $('#btnCancel').click(function () {
                //回到详情页
                location.href = '");


            
            #line 153 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                           Write(ViewBag.ServiceRequestDetailUrl);

            
            #line default
            #line hidden
WriteLiteral("?serviceRequestId=");


            
            #line 153 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                                                          Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\';\r\n            });\r\n\r\n        });\r\n\r\n\r\n\r\n        //完善产品 - 选择产品\r\n        fun" +
"ction selectProductList() {\r\n\r\n            var o = \'");


            
            #line 165 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
              Write(ZalvoLio.Model.CrmBizObjectType.产品);

            
            #line default
            #line hidden
WriteLiteral("\';\r\n\r\n            $.bootstrap.openSelectObjectDialog(o, \'InterunitProductId\', \'产品" +
"选择\', $.bootstrap.selectObjectCallback, false, \'\', true, \'InterunitProduct\', \'" +
"\', \'\', {}, false, null, UpdateInterunitProduct, \'\', \'\', \'");


            
            #line 165 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                                                                                                                                                                                                                      Write(Model.InterunitTypeId);

            
            #line default
            #line hidden
WriteLiteral("\', true);\r\n        }\r\n\r\n        //完善产品 - 更新产品\r\n        function UpdateInterun" +
"itProduct() {\r\n            var interunitstandardStr = \"\";\r\n            //选择客户" +
"产品\r\n            if ($(\'.data-selected\').attr(\'custom_interunittypeid\')) {\r\n           " +
"     $(\'#InterunitProductId\').val($(\'.data-selected\').attr(\'custom_id\'))\r\n            " +
"    var interunitstandard = $(\'.data-selected\').attr(\'custom_ProductStandard\');\r\n        " +
"        interunitstandardStr = interunitstandard;\r\n                var str = \"\";\r\n    " +
"            if (!$.isEmpty(interunitstandard, false)) {\r\n                    str += \'<o" +
"ption value=\"\' + interunitstandard + \'\"  selected=\"selected\">\' + interunitstanda" +
"rd + \'</option>\';\r\n                }\r\n                $(\'#ProductStandard\').html(st" +
"r);\r\n            }\r\n            else {\r\n                $(\'#InterunitProductId\').val" +
"($(\'.data-selected\').attr(\'custom_typeid\'))\r\n                //规格列表\r\n              " +
"  var ProductStandardList = [];\r\n                ProductStandardList = JSON.parse(d" +
"ecodeURIComponent($(\'.data-selected\').attr(\'custom_ProductStandardStr\')));\r\n             " +
"   var str = \"\";\r\n                if (ProductStandardList != null && ProductStandard" +
"List.length > 0) {\r\n                    for (var i = 0; i < ProductStandardList.leng" +
"th; i++) {\r\n                        var item = ProductStandardList[i];\r\n            " +
"            if (i == 0) {\r\n                            interunitstandardStr = item.Stan" +
"dard;\r\n                            str += \'<option value=\"\' + item.Standard + \'\"  sele" +
"cted=\"selected\">\' + item.Standard + \'</option>\';\r\n                        }\r\n        " +
"                else {\r\n                            str += \'<option value=\"\' + item.St" +
"andard + \'\">\' + item.Standard + \'</option>\';\r\n                        }\r\n               " +
"     }\r\n                }\r\n                $(\'#ProductStandard\').html(str);\r\n     " +
"       }\r\n\r\n\r\n            var serviceRequestId = \'");


            
            #line 203 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                              Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\';\r\n            var extendProductTypeId = \'\';\r\n            var interunitProdu" +
"ctId = 0;\r\n            if ($(\'#InterunitProductId_ObjectType\').val() == \'");


            
            #line 205 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                                          Write(ZalvoLio.Model.CrmBizObjectType.InterunitProduct);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n                interunitProductId = $(\'#InterunitProductId\').val();\r\n       " +
"         extendProductTypeId = \'\';\r\n            }\r\n            else if ($(\'#Interu" +
"nitProductId_ObjectType\').val() == \'");


            
            #line 209 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                                                             Write(ZalvoLio.Model.CrmBizObjectType.产品);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n                interunitProductId = 0;\r\n                extendProductTypeId" +
" = $(\'#InterunitProductId\').val();\r\n            }\r\n\r\n\r\n            UpdateInterunitP" +
"roductApi(serviceRequestId, interunitProductId, extendProductTypeId, interunit" +
"standardStr);\r\n        }\r\n\r\n        function ProductStandardChange(obj) {\r\n            " +
"var ProductStandard = $(obj).val();\r\n            var serviceRequestId = \'");


            
            #line 220 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
                              Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral(@"';

            UpdateInterunitProductStandardApi(serviceRequestId, ProductStandard);
        }

        function UpdateInterunitProductApi(serviceRequestId, interunitProductId, extendProductTypeId, interunitstandardStr) {
            $.bootstrap.dialog.loading();
            $.post('");


            
            #line 226 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
              Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/UpdateInterunitProduct/"));

            
            #line default
            #line hidden
WriteLiteral(@"', { serviceRequestId: serviceRequestId, interunitProductId: interunitProductId, extendProductTypeId: extendProductTypeId, ProductStandard: interunitstandardStr }, function (re) {
                $.bootstrap.dialog.closeloading();
                if (re.error) {
                    $.bootstrap.dialog.open({ title: '错误', html: re.error.message });
                }
                else {
                    $('#productNameStr').html($('#InterunitProductId_text').val());
                    $('#productSelect').remove();
                }
            });
        }

        function UpdateInterunitProductStandardApi(serviceRequestId, interunitstandardStr) {
            $.bootstrap.dialog.loading();
            $.post('");


            
            #line 241 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDistributionOperate.cshtml"
              Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/UpdateInterunitProductStandard/"));

            
            #line default
            #line hidden
WriteLiteral(@"', { serviceRequestId: serviceRequestId, ProductStandard: interunitstandardStr }, function (re) {
                $.bootstrap.dialog.closeloading();
                if (re.error) {
                    $.bootstrap.dialog.open({ title: '错误', html: re.error.message });
                }
                else {
                    $('#productSelect').remove();
                }
            });

        }

    </script>
");
}
);

        }
    }
}
#pragma warning restore 1591
