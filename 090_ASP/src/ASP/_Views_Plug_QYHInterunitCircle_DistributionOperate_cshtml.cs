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
    using System.Web.WebPages;
    using ZalvoLio.Business.Flow;
    using ZalvoLio.Business.InterunitManage;
    using ZalvoLio.Business.MyTask;
    using ZalvoLio.Business.ServiceManage;
    using ZalvoLio.Business.SystemManage;
    using ZalvoLio.Business.WeiXinManage;
    using ZalvoLio.Common;
    using ZalvoLio.Common.UIControls;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Frame.Http;
    using ZalvoLio.Frame.Plugin;
    using ZalvoLio.Frame.WeixinQYH;
    using ZalvoLio.Model;
    using ZalvoLio.PubBusiness.Configuration;
    using ZalvoLio.PubBusiness.Message;
    using ZalvoLio.PubBusiness.ProductModules;
    using ZalvoLio.PubBusiness.UserFavorite;
    using ZalvoLio.Plugin.LorleVik;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/DistributionOperate.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_DistributionOperate_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Views_Plug_QYHInterunitCircle_DistributionOperate_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

 ViewBag.Title = "服务请求派单"; 
Layout = "~/Views/Shared/LayoutBase.cshtml"; 
ResourceRef.IncludeUIModule(this, UIModuleType.HeadBottom, UIModuleType.ContentPanel, UIModuleType.ImportData, UIModuleType.ViewPort, UIModuleType.LeftPanel, UIModuleType.GoogleMapPopup, UIModuleType.Validate, UIModuleType.Dialog);

 ZalvoLio.Plugin.LorleVik.ServiceRequestInfo info = (ViewBag.ServiceRequest != null ? (ZalvoLio.Plugin.LorleVik.ServiceRequestInfo)ViewBag.ServiceRequest : new ZalvoLio.Plugin.LorleVik.ServiceRequestInfo());

WriteLiteral("\r\n\r\n");

 DefineSection("Style", () => { 

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .distri .details-th {\r\n            width: 100px;\r\n            text-align: right;\r\n            background-color: #edf3fb;\r\n            padding: 3px;\r\n            color: #333;\r\n        }\r\n\r\n        .distri .details-topfunc-a {\r\n            padding: 0 10px;\r\n            border-right: 0;\r\n            display: inline-block;\r\n            background: none;\r\n        }\r\n\r\n        .distri .op {\r\n            text-align: right;\r\n        }\r\n\r\n        .details-tdcontent {\r\n            width: auto;\r\n            color: #333;\r\n        }\r\n\r\n        .tb {\r\n            margin-top: 10px;\r\n            margin-bottom: 18px;\r\n        }\r\n\r\n        .td0 {\r\n            text-align: right;\r\n            width: 100px;\r\n        }\r\n\r\n        .td1 {\r\n            width: 110px;\r\n        }\r\n\r\n        .tr0 {\r\n            height: 30px;\r\n        }\r\n\r\n        .tdOp {\r\n            text-align: right;\r\n        }\r\n\r\n        .tl {\r\n            width: 180px;\r\n            padding-left: 10px;\r\n        }\r\n\r\n        .viewport-m {\r\n            overflow: auto;\r\n            overflow-x: hidden;\r\n        }\r\n\r\n        .QYH_chakanfuwu {\r\n            vertical-align: middle;\r\n            width: 25px;\r\n            font-size: 25px;\r\n            margin-right: -5px;\r\n        }\r\n\r\n        .QYH_tianjiafuwudan {\r\n            vertical-align: middle;\r\n            width: 20px;\r\n            font-size: 18px;\r\n            margin-right: -3px;\r\n        }\r\n\r\n        .QYH_wanshanfuwuchanpin {\r\n            vertical-align: middle;\r\n            width: 20px;\r\n            font-size: 16px;\r\n            margin-right: -3px;\r\n        }\r\n\r\n        .QYH_shanchufuwudan {\r\n            vertical-align: middle;\r\n            width: 20px;\r\n            font-size: 16px;\r\n            margin-right: -3px;\r\n        }\r\n\r\n        a {\r\n            text-decoration: none;\r\n        }\r\n\r\n        a:visited {\r\n            color: #228efc;\r\n            text-decoration: none;\r\n        }\r\n\r\n        a:link {\r\n            color: #228efc;\r\n            text-decoration: none;\r\n        }\r\n\r\n        .t1_w {\r\n            width: 150px;\r\n        }\r\n\r\n        .dg_userInfo {\r\n            margin: 0 20px;\r\n            background-color: #f7f7f7;\r\n            padding: 15px 0;\r\n        }\r\n    </style>\r\n");

 }); 

WriteLiteral("\r\n");

 DefineSection("Body", () => { 

WriteLiteral("\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <table");

WriteLiteral(" class=\"t tb\"");

WriteLiteral(">\r\n            <tr");

WriteLiteral(" class=\"tr0\"");

WriteLiteral(">\r\n                <td");

WriteLiteral(" class=\"td0\"");

WriteLiteral(">服务主分类：<span");

WriteLiteral(" class=\"red\"");

WriteLiteral(">*</span></td>\r\n                <td");

WriteLiteral(" class=\"td1\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

           Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "ServiceStyle", TreeType.服务分类, 3, "", "", 100, 1, "", false))); 

WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"td0\"");

WriteLiteral(">服务部门：<span");

WriteLiteral(" class=\"red\"");

WriteLiteral(">*</span></td>\r\n                <td");

WriteLiteral(" class=\"td1\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

           Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "Department", TreeType.Department, 3, info.DepartmentTypeId, info.DepartmentName, 100, 1, "", false))); 

WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"td0\"");

WriteLiteral(">服务处理人：<span");

WriteLiteral(" class=\"red\"");

WriteLiteral(">*</span></td>\r\n                <td");

WriteLiteral(" class=\"td1\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

           Write(Html.Raw(CrmCommonWidgets.EmployeeCommBox2(this,
                    "HandleEmployee", "服务处理人", true,
                    new EmployeeCommBox2Options() { commonPersonalGroupType = null, onlyHasCheckRight = false, checkRightTypeStr = "", onlyoperator = false, excludeids = null, includeself = true, includeadmin = true, includeinactive = true },
                    100, 2, new List<EmployeeInfo>() { new EmployeeInfo() { TypeID = info.ExcutorTypeID, Name = info.ExcutorName } }, true, "", "", false, true, null, true, false, true, ""))); 

WriteLiteral("\r\n                </td>\r\n");

 if (ViewBag.ServiceRequestId != "0") 
{ 

WriteLiteral("                    <td");

WriteLiteral(" class=\"td1 tl t1_w\"");

WriteLiteral(">\r\n                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" id=\"fujin\"");

WriteLiteral(">\r\n                            <span");

WriteLiteral(" class=\"iconfont  icon_chakanfuwudan QYH_chakanfuwu\"");

WriteLiteral("></span>\r\n                            <span>查看附近的服务单</span>\r\n                        </a>\r\n                    </td>\r\n");

WriteLiteral("                    <td");

WriteLiteral(" class=\"td1 t1 t1_w\"");

WriteLiteral(">\r\n                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" id=\"btnAdd\"");

WriteLiteral(" class=\"add-fujin\"");

WriteLiteral(">\r\n                            <span");

WriteLiteral(" class=\"iconfont  icon_tianjiafuwudan QYH_tianjiafuwudan\"");

WriteLiteral("></span>\r\n                            <span>添加附近的服务单</span>\r\n                        </a>\r\n\r\n                    </td>\r\n");

} 

WriteLiteral("            </tr>\r\n        </table>\r\n        <div");

WriteLiteral(" id=\"service_request_list\"");

WriteLiteral(" class=\"distri\"");

WriteLiteral(">\r\n");

           Html.RenderPartial("DistributionGenerate", (List<ZalvoLio.Plugin.LorleVik.ServiceRequestInfo>)ViewBag.MainServiceRequest, new ViewDataDictionary { { "AllowRemoveRequest", true }, { "AllowUpdateProduct", ViewBag.AllowUpdateProduct } }); 

WriteLiteral("\r\n        </div>\r\n    </form>\r\n\r\n    <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btSave\"");

WriteLiteral(" name=\"btSave\"");

WriteLiteral(" value=\"派单\"");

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

WriteLiteral(">\r\n\r\n        var dlgUID = $.urlParam('dlgUID');\r\n\r\n        var messageBox = top.crm.wid" +
"gets.MessageBox;\r\n        var compId = 0;\r\n        $(function () {\r\n            var" +
" layoutBase = crm.widgets.LayoutBase;\r\n\r\n            //布局\r\n            crm.widgets" +
".ViewPort.getInstance().load(function () {\r\n\r\n                crm.widgets.Validate" +
".addValidate({ target: \'ServiceStyle\', allowEmpty: false, emptyErrMsg: \'服务主分类不" +
"能为空。\' });\r\n                crm.widgets.Validate.addValidate({ target: \'Departmen" +
"t\', allowEmpty: false, emptyErrMsg: \'服务部门不能为空。\' });\r\n                crm.widge" +
"ts.Validate.addValidate({ target: \'HandleEmployee\', allowEmpty: false, emptyErrMsg" +
": \'服务处理人不能为空。\' });\r\n\r\n                //加载服务请求视图\r\n                $(\"#btnA" +
"dd\").click(function () {\r\n                    mapopen(true);\r\n                });\r" +
"\n\r\n                //删除服务请求\r\n                $(\"#service_request_list\").delegate(\"." +
"del-service-request\", \"click\", function () {\r\n                    var delId = $(this" +
").attr(\"delId\");\r\n\r\n                    $(\"div[use_id=\\\"\" + delId + \"\\\"]\").remove();\r\n           " +
"         $(this).remove();\r\n\r\n                });\r\n\r\n                //完善产品信息\r\n " +
"               $(\"#service_request_list\").delegate(\".comp-interunit-product\", \"click\", " +
"function () {\r\n                    compId = $(this).attr(\"compId\");\r\n               " +
"     var productName = $(this).attr(\"productName\");\r\n                    var interunitT" +
"ypeId = $(this).attr(\"interunitTypeId\");\r\n                    var interunitName = esca" +
"pe($(this).attr(\"interunitName\"));\r\n\r\n                    top.crm.widgets.Dialog.show({" +
"\r\n                        url: \'");

Write(ResourceRef.Url("~/CustomerManage/InterunitProductSelect/?isSingle=true"));

WriteLiteral("\' + \'&interunitTypeId=\' + interunitTypeId + \'&interunitName=\' + interunitName" +
" + \'&rd=\' + Math.random(),\r\n                        title: \'完善产品\',\r\n                  " +
"      maximized: false, width: 900, height: 600,\r\n                        isCenter: " +
"true,\r\n                        callback: \"UpdateProduct\",\r\n                        " +
"parent: window,\r\n                        titleCloseBtCallback: false\r\n               " +
"     });\r\n                });\r\n\r\n                //附近服务单操作\r\n                $(\"#" +
"fujin\").click(function () {\r\n                    mapopen(false);\r\n                })" +
";\r\n\r\n                //派单\r\n                $(\"#btSave\").click(function () {\r\n\r\n   " +
"                 if (crm.widgets.Validate.validateAll()) {\r\n\r\n                       " +
" var ps = getSelectedServiceRequest();\r\n\r\n                        if (ps.length <= 0) {" +
"\r\n                            messageBox.error(\"服务请求单未找到，请添加后操作。\", \"操作错误\");\r\n" +
"                            return;\r\n                        }\r\n\r\n                    " +
"    var serviceRequestIds = ps.join(\",\"); //多个服务请求ID\r\n\r\n                        windo" +
"w.location.href = \'");

Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/DistributionResult/?"));

WriteLiteral("\' + \'serviceRequestIds=\' + serviceRequestIds + \"&serviceDepartment=\" + $(\"#Depa" +
"rtment\").val() + \"&serviceDepartmentName=\" + encodeURIComponent($(\"#Departmentco" +
"mbox_text\").val()) + \'&serviceExcutor=\' + $(\"#HandleEmployee\").val() + \'&serviceExc" +
"utorName=\' + encodeURIComponent($(\"#HandleEmployeecombox_text\").val()) + \'&serviceSty" +
"leTypeId=\' + $(\"#ServiceStyle\").val() + \'&dlgUID=\' + dlgUID;\r\n                    }\r" +
"\n                });\r\n\r\n                $(\"#btClose\").click(function () {\r\n             " +
"       top.crm.widgets.Dialog.close2(window, true);\r\n                });\r\n\r\n       " +
"     }).init({\r\n                m: { content: { t: layoutBase.ContentType.DomNode, v" +
": \'form1\' }, margin: \'5\' },\r\n                b: { height: 32, minHeight: 32, maxHeight" +
": 32, split: false, margin: \'5\', content: { t: layoutBase.ContentType.DomNode, v: \'but" +
"tons\' } }\r\n            })\r\n        });\r\n\r\n        function getSelectedServiceRequ" +
"est() {\r\n\r\n            var ps = [];\r\n            $(\"div[use_type=\\\"1\\\"]\").each(functi" +
"on () {\r\n                ps.push($(this).attr(\"use_id\"));\r\n            });\r\n\r\n        " +
"    return ps;\r\n\r\n        }\r\n\r\n\r\n        //更新产品\r\n        function UpdateProduct(em" +
"pls) {\r\n            //获取到选择的产品进行处理\r\n            var values = [];\r\n            $.for" +
"each_array(function (item) {\r\n\r\n                values.push({ id: item.Id, name: it" +
"em.ProductName, extendProductTypeId: $.isEmpty(item.ExtendProductTypeId) ? \'\' : item" +
".ExtendProductTypeId });\r\n\r\n            }, empls);\r\n\r\n            if (values.length > " +
"0) {\r\n                UpdateInterunitProduct(values[0].id, values[0].name, values[0]" +
".extendProductTypeId)\r\n            }\r\n\r\n        }\r\n\r\n        //更新客户产品\r\n        fun" +
"ction UpdateInterunitProduct(interunitProductId, productName, extendProductTypeId) {" +
"\r\n\r\n            messageBox.waitBox(\'正在完善产品...\', 100000);\r\n            $.post(\'");

Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/UpdateInterunitProduct/"));

WriteLiteral("\', { serviceRequestId: compId, interunitProductId: interunitProductId, \'extend" +
"ProductTypeId\': extendProductTypeId }, function (res) {\r\n                messageBox." +
"closeWaitbox();\r\n                if (res.error) {\r\n                    messageBox.er" +
"ror(res.error.message, \"操作错误\");\r\n                }\r\n                else {\r\n          " +
"          messageBox.success(\"产品完善完成。\", \"操作成功\", function () {\r\n\r\n               " +
"         $(\'#productName_\' + compId).html(productName);\r\n                        $(\"" +
"a[compid=\\\"\" + compId + \"\\\"]\").remove();\r\n\r\n                    });\r\n               " +
" }\r\n            }, \'json\');\r\n        }\r\n\r\n\r\n\r\n        //打开地图\r\n        function mapope" +
"n(isMapOp) {\r\n            top.crm.widgets.Dialog.show({\r\n                url: \'");

Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestMap/?serviceRequestId="));

Write(ViewBag.ServiceRequestId);

WriteLiteral("&isMapOP=\' + isMapOp + \'&rd=\' + Math.random(),\r\n                title: \'地址选择\'" +
",\r\n                maximized: false, width: 900, height: 600,\r\n                isCen" +
"ter: true,\r\n                parent: window, titleCloseBtCallback: false\r\n            " +
"});\r\n        }\r\n\r\n        //添加事件回调函数\r\n        function loadDistribution(select" +
"ed) {\r\n\r\n            var selected = selected || [];\r\n            var exists = getSelec" +
"tedServiceRequest();\r\n\r\n            for (var i = 0; i < exists.length; i++) {\r\n\r\n     " +
"           var index = $.inArray(exists[i], selected);\r\n\r\n                if (index > -" +
"1) {\r\n\r\n                    selected.splice(index, 1);\r\n\r\n                }\r\n\r\n        " +
"    }\r\n\r\n            messageBox.waitBox(\'正在加载...\', 100000);\r\n            $.post(\'");

Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/DistributionGenerate/"));

WriteLiteral("\', { serviceRequestIds: selected.join(\',\'), rd: Math.random() }, function (res) {\r\n\r" +
"\n                messageBox.closeWaitbox();\r\n                if (res.error) {\r\n      " +
"              messageBox.error(res.error.message, \"操作错误\");\r\n                }\r\n  " +
"              else {\r\n                    $(\"#service_request_list\").append(res);\r\n    " +
"            }\r\n            });\r\n        }\r\n    </script>\r\n");

 }); 

        }
       
 
#pragma warning restore 1591
    }
}
