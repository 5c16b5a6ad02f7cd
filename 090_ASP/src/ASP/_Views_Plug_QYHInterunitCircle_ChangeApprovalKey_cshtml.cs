#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using ZalvoLio.Common;
    using ZalvoLio.Common.UIControls;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Frame.Http;
    using ZalvoLio.Frame.Plugin;
    using ZalvoLio.Model;
    using ZalvoLio.Plugin.QYHInterunitCircleCommunicate;
    using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
    using ZalvoLio.Plugin.QYHInterunitCircleDLL;
    using ZalvoLio.Plugin.LorleVik;
    using ZalvoLio.Plugin.TaldaTro;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ChangeApprovalKey.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_ChangeApprovalKey_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Views_Plug_QYHInterunitCircle_ChangeApprovalKey_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n\r\n\r\n");

 
  
    ViewBag.Title = ZalvoLio.Common.Web.Detection.DialogTitle("绑定联系人界面");
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, UIModuleType.MD, UIModuleType.TabPanel, UIModuleType.Workbench, UIModuleType.ComboBox);
    bool isOpenDia = ViewBag.IsOpenEmployType;

WriteLiteral("\r\n\r\n");

DefineSection("Style", () => {

WriteLiteral("\r\n    <style type=\"text/css\">\r\n    .tabpanel-body-inner{\r\n        overflow:auto;\r\n    }\r\n    .th {\r\n        text-align:right;\r\n    }\r\n    #buttons {\r\n        text-align:right;\r\n    }\r\n    .t{\r\n        border-collapse:separate;\r\n    }\r\n    .tdhead {\r\n\t    text-align:right;\r\n\t    width:120px;\r\n\t}\r\n\t.tdhead1 {\r\n\t    text-align:right;\r\n\t    width:60px;\r\n\t}\r\n\t.tdmiddle {\r\n\t    width:auto;\r\n\t}\r\n    </style>\r\n");

});

WriteLiteral("\r\n");

DefineSection("Body", () => {

WriteLiteral("\r\n<form id=\"form1\" name=\"form1\" action=\"\" onsubmit=\"return false;\">\r\n    <table cellpadding=\"0\" cellspacing=\"5\" class=\"t\">\r\n        <tr>\r\n            <td class=\"tdhead\">\r\n                <input type=\"radio\" id=\"ridselect\" name=\"ridCheckActionType\" checked=\"checked\" onchange=\"ChangeTag(this.id);\" /><label for=\"ridselect\">选择CRM联系人：</label>\r\n            </td>\r\n            <td class=\"tdmiddle\">\r\n                <input type=\"hidden\" id=\"LinkManID\" name=\"LinkManID\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1453), Tuple.Create("\"", 1479)
, Tuple.Create(Tuple.Create("", 1461), Tuple.Create<System.Object, System.Int32>(ViewBag.LinkManID
, 1461), false)
);

WriteLiteral(" />\r\n                <input type=\"hidden\" id=\"InterunitID\" name=\"InterunitID\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1557), Tuple.Create("\"", 1585)
, Tuple.Create(Tuple.Create("", 1565), Tuple.Create<System.Object, System.Int32>(ViewBag.InterunitID
, 1565), false)
);

WriteLiteral(" />\r\n");

WriteLiteral("                ");

     Write(Html.Raw(CrmCommonWidgets.LinkManCommBox(this, "LinkManTypeID", "联系人选择", true, 170, 0, string.IsNullOrWhiteSpace(ViewBag.LinkManTypeID) ? null : new List<LinkManInfo> {
new LinkManInfo {
    TypeID = ViewBag.LinkManTypeID,
    Name = ViewBag.LinkManName
}
}, true, "CoLinkMan_SelCB", false)));


WriteLiteral("\r\n            </td>\r\n            <td class=\"tdhead1\">\r\n                <span id=\"select_interunit_title\">对应客户：</span>\r\n            </td>\r\n            <td class=\"tdmiddle\">\r\n                <span id=\"InterunitID_span\">");

     Write(ViewBag.InterunitName);

WriteLiteral("</span>\r\n            </td>\r\n        </tr>\r\n        <tr>\r\n            <td class=\"tdhead\"  style=\"text-align:center;\">\r\n                或\r\n            </td>\r\n            <td class=\"tdmiddle\" colspan=\"3\">\r\n                &nbsp;\r\n            </td>\r\n        </tr>\r\n         <tr>\r\n            <td class=\"tdhead\">\r\n                <input type=\"radio\" id=\"ridadd\" name=\"ridCheckActionType\" onchange=\"ChangeTag(this.id);\"/><label for=\"ridadd\">新建CRM联系人：</label>\r\n            </td>\r\n            <td class=\"tdmiddle\">\r\n                <input type=\"hidden\" id=\"LinkManID_NEW\" name=\"LinkManID_NEW\" />\r\n                <input type=\"hidden\" id=\"InterunitID_NEW\" name=\"InterunitID_NEW\" />\r\n                <input type=\"button\" id=\"btCreate\" name=\"btCreate\" disabled=\"disabled\" value=\"新建\" class=\"bt55\" onclick=\"onNewLinkMan();\" />\r\n                <span id=\"add_linkman_title\" style=\" display:none;\">联系人：</span><span id=\"LinkMan_NEW_SPAN\"></span>\r\n            </td>\r\n            <td class=\"tdhead1\">\r\n                <span id=\"add_interunit_title\" style=\" display:none;\">对应客户：</span>\r\n            </td>\r\n            <td class=\"tdmiddle\">\r\n                <span id=\"INTERUNIT_NEW_SPAN\"></span>\r\n            </td>\r\n        </tr>\r\n    </table>\r\n</form>\r\n\r\n<div id=\"buttons\">\r\n    <input type=\"button\" id=\"btSave\" name=\"btSave\" value=\"保存\" tabindex=\"100\" class=\"bt75\" />\r\n    <input type=\"button\" id=\"btClose\" name=\"btClose\" value=\"关闭\" tabindex=\"101\" class=\"bt75\" />\r\n</div>\r\n");

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral(" \r\n    <script type=\"text/javascript\">\r\n        var layoutBase = crm.widgets.LayoutBase,\r\n            msgbox = top.crm.widgets.MessageBox;\r\n\r\n        var baseFormPanel = new crm.widgets.TabPanel({\r\n            items: [\r\n                { tabText: \'联系人绑定\', padding: \'20\', content: { t: layoutBase.ContentType.DomNode, v: \'form1\'} }\r\n            ]\r\n        });\r\n\r\n        function onNewLinkMan() {\r\n            top.crm.widgets.Dialog.show({\r\n                title: \'新建联系人\',\r\n                width: 900,\r\n                height: 600,\r\n                isCenter: true,\r\n                maximized: false,\r\n                parent: window,\r\n                args: null,\r\n                url: \'");

     Write(ResourceRef.Url("~/CustomerManage/LinkManOperation/?fwhLinkManName="));

WriteLiteral("\' + encodeURIComponent(\'");

      Write(ViewBag.TLinkManName);

WriteLiteral("\') + \'&fwhLinkManMobile=");

      Write(ViewBag.TMobile);

WriteLiteral("&fwhLinkManSex=");

      Write(ViewBag.TSex);

WriteLiteral("\'\r\n                + \'&fwhLinkManJob=\' + encodeURIComponent(\'");

      Write(ViewBag.TPost);

WriteLiteral("\') + \'&fwhInterunitName=\' + encodeURIComponent(\'");

      Write(ViewBag.TInterunitName);

WriteLiteral("\') + \'&fwhInterunitPhone=");

      Write(ViewBag.TInterunitMobile);

WriteLiteral("\',\r\n                callback: \'create_call\'\r\n            });\r\n        }\r\n\r\n        function create_call(v) {\r\n            if (v) {\r\n                $.post(convertUrl(\'~/Plug_QYHInterunitCircle/GetInterunitInfoByLinkManTypeID/\'), { linkManTypeId: v.TypeID }, function (re) {\r\n                    if (re.error)\r\n                        msgbox.error(re.error.message, \"操作错误\");\r\n                    else {\r\n                        $(\'#LinkManID_NEW\').val(re.value.LinkManTypeID);\r\n                        $(\'#InterunitID_NEW\').val(re.value.InterunitTypeID);\r\n\r\n                        $(\'#LinkMan_NEW_SPAN\').text(re.value.LinkManName);\r\n                        $(\'#INTERUNIT_NEW_SPAN\').text(re.value.InterunitName);\r\n                    }\r\n                }, \'JSON\');\r\n            }\r\n        }\r\n\r\n        function ChangeTag(v) {\r\n            if (v == \"ridselect\") {\r\n                $(\'#LinkManID_NEW\').val(\'\');\r\n                $(\'#InterunitID_NEW\').val(\'\');\r\n                $(\'#LinkMan_NEW_SPAN\').html(\'\');\r\n                $(\'#INTERUNIT_NEW_SPAN\').html(\'\');\r\n                $(\'#select_interunit_title\').show();\r\n                $(\'#add_linkman_title\').hide();\r\n                $(\'#add_interunit_title\').hide();\r\n\r\n                $(\'#btCreate\').attr(\'disabled\', true);\r\n                LinkManTypeID.disabled = false;\r\n            }\r\n            else if (v == \"ridadd\") {\r\n                LinkManTypeID.clearValue();\r\n                $(\'#InterunitID\').val(\'\');\r\n                $(\'#InterunitID_span\').html(\'\');\r\n                $(\'#select_interunit_title\').hide();\r\n                $(\'#add_linkman_title\').show();\r\n                $(\'#add_interunit_title\').show();\r\n\r\n                $(\'#btCreate\').attr(\'disabled\', false);\r\n                LinkManTypeID.disabled = true;\r\n            }\r\n        }\r\n\r\n        function CoLinkMan_SelCB(index, v) {\r\n            if ($.isEmpty(v, false)) {\r\n                $(\'#LinkManID\').val(\'\');\r\n                $(\'#InterunitID\').val(\'\');\r\n                $(\'#InterunitID_span\').html(\'\');\r\n                return;\r\n            }\r\n\r\n            $.post(convertUrl(\'~/Plug_QYHInterunitCircle/GetInterunitInfoByLinkManTypeID/\'), { linkManTypeId: v }, function (re) {\r\n                if (re.error)\r\n                    msgbox.error(re.error.message, \"操作错误\");\r\n                else {\r\n                    $(\'#LinkManID\').val(re.value.LinkManTypeID);\r\n                    $(\'#InterunitID\').val(re.value.InterunitTypeID);\r\n                    $(\'#InterunitID_span\').text(re.value.InterunitName);\r\n                }\r\n            }, \'JSON\');\r\n        }\r\n        \r\n        $(function () {\r\n            crm.widgets.ViewPort.getInstance().load(function (o) {\r\n\r\n                $(document.body).click(function (e) {\r\n                    var el = e.target, elid = el.id;\r\n                    if (elid === \'btSave\') {\r\n                        var model = {};\r\n\r\n                        model.registerId = \'");

     Write(ViewBag.RegisterID);

WriteLiteral("\';\r\n                        model.checked = \'");

      Write(ViewBag.Checked);

WriteLiteral("\';\r\n                        model.outEmployeeTypeId = \'");

      Write(ViewBag.outEmployeeTypeId);

WriteLiteral("\';\r\n\r\n                        if ($(\'#ridselect\').prop(\"checked\"))\r\n                        {\r\n                            if ($.isEmpty($(\'#LinkManID\').val(), false) || $(\'#LinkManID\').val()==\"null\") {\r\n                                msgbox.error(\'请选择CRM对应的联系人。\', \"操作错误\");\r\n                                return;\r\n                            }\r\n                                                        \r\n                            model.interunitId = $(\'#InterunitID\').val();\r\n                            model.linkManId = $(\'#LinkManID\').val();\r\n                        } else {\r\n                            if ($.isEmpty($(\'#LinkManID_NEW\').val(), false) || $(\'#LinkManID_NEW\').val()==\"null\") {\r\n                                msgbox.error(\'请创建CRM对应的联系人。\', \"操作错误\");\r\n                                return;\r\n                            }\r\n\r\n                            model.interunitId = $(\'#InterunitID_NEW\').val();\r\n                            model.linkManId = $(\'#LinkManID_NEW\').val();\r\n\r\n                        }\r\n\r\n                        OpenEmployeeType(model);\r\n\r\n \r\n                        \r\n                    } else if (elid === \'btClose\')\r\n                        top.crm.widgets.Dialog.close2(window, false);\r\n                });\r\n            }).init({\r\n                m: { content: { t: layoutBase.ContentType.Control, v: baseFormPanel }, margin: \'5\' },\r\n                b: { minHeight: 35, maxHeight: 35, height: 35, split: false, content: { t: layoutBase.ContentType.DomNode, v: \'buttons\' }, margin: \'5\' }\r\n            });\r\n        });\r\n\r\n        //选择职员类型\r\n        function OpenEmployeeType(model) {\r\n            if (\'");

      Write(isOpenDia.ToString().ToLower());

WriteLiteral("\'==\"false\") {\r\n                top.crm.widgets.Dialog.showModal({\r\n                    url: \'");

       Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/GetEmpoyeeType/?"));

WriteLiteral("registerId=\' + model.registerId + \'&checked=\' + model.checked + \'&interunitId=\' + model.interunitId + \'&linkManId=\' + model.linkManId + \'&outEmployeeTypeId=\' + model.outEmployeeTypeId + \'&rd=\' + Math.random()\r\n                   , titleCloseBtCallback: false, isCenter: true, parent: window, title: \'绑定职员类型\', maximized: false, width: 600, height: 350, callback: \'closeParent\'\r\n                });\r\n\r\n            } else {\r\n                model.styleId = 0;\r\n                SaveEmployeeType(model);\r\n            }\r\n        }\r\n\r\n        function closeParent() {\r\n            top.crm.widgets.Dialog.close2(window, true);\r\n        }\r\n        //保存职员类型\r\n        function SaveEmployeeType(model) {\r\n            top.crm.widgets.MessageBox.waitBox(\'正在保存，请稍等...\', 100000);\r\n            $.post(convertUrl(\'~/Plug_QYHInterunitCircle/ChangeApprovalKeySave/\'), model, function (re) {\r\n                top.crm.widgets.MessageBox.closeWaitbox();\r\n                if (re.error)\r\n                    msgbox.error(re.error.message, \"操作错误\");\r\n                else {\r\n                    top.crm.widgets.Dialog.close2(window, true);\r\n                }                    \r\n            }, \'JSON\');\r\n        }\r\n    </script>\r\n");

});

WriteLiteral("\r\n");

    }
}
}

#pragma warning restore 1591
