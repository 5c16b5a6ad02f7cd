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
    using ZalvoLio.Common.Web;
    using ZalvoLio.Model;
    using ZalvoLio.Plugin.LorleVik;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/MessageSend.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_MessageSend_cshtml : System.Web.Mvc.WebViewPage<object>
    {
        public _Views_Plug_QYHInterunitCircle_MessageSend_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

WriteLiteral("\r\n");

            
            #line 1 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
  
    var type = string.Empty;

    if (ViewBag.MessageType == InterunitCircleMessageType.Sms)
    {
        type = "发短信";
    }
    else if (ViewBag.MessageType == InterunitCircleMessageType.WeiXin)
    {
        type = "发微信";
    }

    ViewBag.Title = type;
    Layout = "~/Views/Shared/LayoutBase.cshtml";

    ResourceRef.IncludeUIModule(this, UIModuleType.Default,
        UIModuleType.ViewPort, UIModuleType.DropdownList, UIModuleType.Validate);

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .viewport-m {\r\n            overflow-y: auto;\r\n        }\r\n\r\n        " +
".td-left {\r\n            width: 65px;\r\n            text-align: right;\r\n        }\r\n\r\n  " +
"      .content {\r\n            height: 150px;\r\n            width: 300px;\r\n            mar" +
"gin-top: 5px;\r\n        }\r\n\r\n        .select-receiver-button {\r\n            background" +
"-color: #00abed;\r\n            border: 0 none;\r\n            border-radius: 3px;\r\n       " +
"     color: #ffffff;\r\n            cursor: pointer;\r\n            font-weight: bold;\r\n   " +
"         height: 25px;\r\n            text-align: center;\r\n            width: 60px;\r\n       " +
"     display: inline-block;\r\n        }\r\n\r\n        .receiver {\r\n            background-c" +
"olor: #eaeaea;\r\n            border-radius: 3px;\r\n            display: inline-block;\r\n    " +
"        margin-bottom: 5px;\r\n            margin-right: 5px;\r\n            padding: 3px 5px;\r" +
"\n            line-height: normal;\r\n        }\r\n    </style>\r\n");

});

WriteLiteral("\r\n");

DefineSection("Body", () => {

WriteLiteral("\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <table");

WriteLiteral(" style=\" width:100%;\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(" cellspacing=\"5\"");

WriteLiteral(">\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"td-left\"");

WriteLiteral(">接收人</td>\r\n                <td>\r\n                    <div");

WriteLiteral(" id=\"receiverContainer\"");

WriteLiteral(" style=\" float:left;\"");

WriteLiteral("></div>\r\n                    <div");

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" class=\"select-receiver-button\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" title=\"添加\"");

WriteLiteral(" value=\"+ 添加\"");

WriteLiteral(">\r\n                    </div>\r\n                    <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n                </td>\r\n            </tr>\r\n            <tr>\r\n    " +
"            <td");

WriteLiteral(" class=\"td-left\"");

WriteLiteral(">模板</td>\r\n                <td>\r\n                    <select");

WriteLiteral(" id=\"Template\"");

WriteLiteral(">\r\n                        <option");

WriteLiteral(" value=\"\"");

WriteLiteral(" selected=\"selected\"");

WriteLiteral("></option>\r\n");

            
            #line 107 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                        
            
            #line default
            #line hidden
            
            #line 108 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                         if (ViewBag.Template != null && ViewBag.Template.Count > 0)
                        {
                            foreach (var item in ViewBag.Template)
                            {
                                Write(Html.Raw("<option value='" + Html.AttributeEncode(item.ID) + "'>" + Html.Encode(item.Name) + "</option>"));
                            }
                        }


            
            #line default
            #line hidden
WriteLiteral("                    </select>\r\n                </td>\r\n            </tr>\r\n      " +
"      <tr>\r\n                <td");

WriteLiteral(" class=\"td-left\"");

WriteLiteral(">发送内容</td>\r\n                <td>\r\n                    <textarea ");

            
            #line 123 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                         Write(Html.Raw((ViewBag.SMSProviderType == SMSProviderType.TemplateOnly) && (ViewBag.MessageType == InterunitCircleMessageType.Sms) ? "readonly=\"readonly\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" maxlength=\"350\" class=\"textbox1 content\" id=\"Content\"></textarea>\r\n          " +
"      </td>\r\n            </tr>\r\n        </table>\r\n\r\n        <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(" class=\"buttons\"");

WriteLiteral(">\r\n            <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btnSave\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" value=\"发送\"");

WriteLiteral(" />\r\n            <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btnClose\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" value=\"关闭\"");

WriteLiteral(" />\r\n        </div>\r\n    </form>\r\n\r\n");

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral("\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        //\r\n        var layoutBase = crm.widgets.LayoutBase;\r\n\r\n        /" +
"/\r\n        function templateChange(index, value) {\r\n\r\n            $.post(\'");

            
            #line 156 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
Write(ResourceRef.Url("~/SMS/GetTemplateInfo/?tempID="));

            
            #line default
            #line hidden
WriteLiteral("\' + value, undefined, function (re) {\r\n\r\n                if (re.error) {\r\n\r\n     " +
"               top.crm.widgets.MessageBox.error(re.error.message, \"操作错误\");\r\n         " +
"       }\r\n                else {\r\n\r\n                    $(\"#Content\").val(re.value);" +
"\r\n\r\n                }\r\n\r\n            }, \'json\');\r\n\r\n        }\r\n        //\r\n     " +
"   function selectCircleApprovalUser()\r\n        {\r\n            var receiver = [];\r\n\r" +
"\n            $(\'#receiverContainer .receiver\').each(function (index, item) {\r\n\r\n       " +
"         receiver.push($(this).attr(\'receiver-id\'));\r\n\r\n            });\r\n\r\n            " +
"top.crm.widgets.Dialog.show({\r\n                url: \'");

            
            #line 191 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/CircleApprovalUserSelect/"));

            
            #line default
            #line hidden
WriteLiteral("?messageType=");

            
            #line 191 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                                                                                                                                   Write(ViewBag.MessageType);

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                title: \'选择外部成员\',\r\n                maximized: true,\r\n    " +
"            width: 900,\r\n                height: 600,\r\n                args: receiver" +
",\r\n                callback: renderReceiver\r\n            });\r\n        }\r\n        //" +
"\r\n        function htmlEncode(value) {\r\n            return String(value == null ? \'\' : value).replace(/&/g, \'&amp;\').replace(/</g, \'&lt;\').replace(/>/g, \'&gt;\').replace(/\"/g, \'&quot;\').replace(/\'/g, \'&#39;\');\r\n        }\r\n        //" +
"\r\n        function renderReceiver(receiver) {\r\n\r\n            receiver = receiver || [];" +
"\r\n            var container = $(\'#receiverContainer\');\r\n\r\n            if (receiver.length" +
" > 0) {\r\n                var html = [];\r\n                for (var i = 0; i < receiver.len" +
"gth; i++) {\r\n\r\n                    html.push(\'<span receiver-id=\"\', htmlEncode(receiver[i].ReceiverID)," +
" \'\" receiver-mobile=\"\', htmlEncode(receiver[i].ReceiverMobile), \'\" recevier-type=\"\', htmlEncode(receiver[i].Recev" +
"ierType), \'\" recevier-name=\"\', htmlEncode(receiver[i].ReceiverName), \'\" linkman-sex=\"\', htmlEncode(receiver[i].Link" +
"ManSex), \'\" interunit-name=\"\', htmlEncode(receiver[i].InterunitName), \'\" linkman-typeid=\"\', htmlEncode(receiver[i]" +
".LinkManTypeId), \'\" class=\"receiver\"><span>\', htmlEncode(receiver[i].ReceiverName), \'</span><a class=\"" +
"iconfont icon_guanbi icon_guanbicolor\" title=\"删除\" href=\"javascript:void(0)\" value=\"\"></a></" +
"span>\');\r\n\r\n                }\r\n                container.append(html.join(\'\'));\r\n        " +
"    }\r\n\r\n        }\r\n\r\n        function sendSms() {\r\n\r\n            var message = {}," +
" receiver = [];\r\n\r\n            $(\'#receiverContainer .receiver\').each(function (index, item" +
") {\r\n\r\n                receiver.push({ \'ReceiverID\': $(this).attr(\'receiver-id\'), \'Receive" +
"rMobile\': $(this).attr(\'receiver-mobile\'), \'RecevierType\': $(this).attr(\'recevier-type\'), \'R" +
"eceiverName\': $(this).attr(\'recevier-name\'), \'InterunitCircleMember\': { \'LinkManName\': $(th" +
"is).attr(\'recevier-name\'), \'LinkManSex\': $(this).attr(\'linkman-sex\'), \'InterunitName\': $(th" +
"is).attr(\'interunit-name\'), \'MemberTypeId\': $(this).attr(\'receiver-id\'), \'LinkManTypeId\': $" +
"(this).attr(\'linkman-typeid\') } });\r\n\r\n            });\r\n\r\n            if (receiver.length ==" +
" 0) {\r\n                top.crm.widgets.MessageBox.error(\"请首先选择接收人。\", \"操作错误\");\r\n   " +
"             return false;\r\n            }\r\n\r\n            message.str = $.JSON.encode(rec" +
"eiver);\r\n            message.Content = $(\"#Content\").val();\r\n            message.smsTem" +
"plate = $(\'#Template\').val();\r\n\r\n            top.crm.widgets.MessageBox.waitBox(\'正在发送..." +
".\', 100000);\r\n            $.post(\'");

            
            #line 223 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
Write(ResourceRef.Url("~/SMS/GroupSendIndex/"));

            
            #line default
            #line hidden
WriteLiteral("\', message, function (re) {\r\n\r\n\r\n                top.crm.widgets.MessageBox.close" +
"Waitbox();\r\n\r\n                if (re.error) {\r\n                    top.crm.widgets.MessageB" +
"ox.error(re.error.message, \"操作错误\");\r\n                }\r\n                else {\r\n    " +
"                re = re.value, ftotal = re.fails.length;\r\n\r\n                    if (ftotal" +
" == 0) {\r\n                        top.crm.widgets.Dialog.close2(window);\r\n                 " +
"   }\r\n                    else {\r\n\r\n                        var msgs = [\'已成功发送\' + (re.to" +
"tal - ftotal) + \'条短信,在向以下用户发送短信时发生错误：\'];\r\n                        for (var i =" +
" 0, fi; i < ftotal; i++) {\r\n                            fi = re.fails[i];\r\n                " +
"            msgs.push(fi.Text + \':<span class=\"red\">\' + fi.Value + \'</span>\');\r\n              " +
"          }\r\n                        top.crm.widgets.MessageBox.alert(msgs.join(\'<br/>\'), \'发送" +
"完成\');\r\n                    }\r\n\r\n\r\n                }\r\n\r\n            }, \'json\');\r\n\r\n\r" +
"\n        }\r\n        //\r\n        function sendWeiXin() {\r\n\r\n            var message = {}" +
", member = [];\r\n\r\n            $(\'#receiverContainer .receiver\').each(function (index, item" +
") {\r\n\r\n                member.push({ \'ReceiverID\': $(this).attr(\'receiver-id\'), \'ReceiverMo" +
"bile\': $(this).attr(\'receiver-mobile\'), \'RecevierType\': $(this).attr(\'recevier-type\'), \'Recei" +
"verName\': $(this).attr(\'recevier-name\'), \'Content\': $(\"#Content\").val(), \'InterunitCircleMe" +
"mber\': { \'LinkManName\': $(this).attr(\'recevier-name\'), \'LinkManSex\': $(this).attr(\'linkman-s" +
"ex\'), \'InterunitName\': $(this).attr(\'interunit-name\'), \'MemberTypeId\': $(this).attr(\'receive" +
"r-id\'), \'LinkManTypeId\': $(this).attr(\'linkman-typeid\') } });\r\n\r\n            });\r\n\r\n     " +
"       if (member.length == 0) {\r\n                top.crm.widgets.MessageBox.error(\"请首先选择" +
"接收人。\", \"操作错误\");\r\n                return false;\r\n            }\r\n\r\n            messag" +
"e.str = $.JSON.encode(member);\r\n            message.msgRecevierType = \'");

            
            #line 272 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                               Write(6);

            
            #line default
            #line hidden
WriteLiteral("\';\r\n\r\n            top.crm.widgets.MessageBox.waitBox(\'正在发送...\', 100000);\r\n      " +
"      $.post(convertUrl(\'~/CrmIm/SendWeixinMessage\'), message, function (re) {\r\n\r\n       " +
"         top.crm.widgets.MessageBox.closeWaitbox();\r\n\r\n                if (re.error) {\r\n" +
"                    top.crm.widgets.MessageBox.error(re.error.message, \"操作错误\");\r\n        " +
"        }\r\n                else {\r\n\r\n                    top.crm.widgets.MessageBox.succe" +
"ss(\'消息发送成功。\', \'操作成功\', function () {\r\n\r\n                        top.crm.widgets.Dial" +
"og.close2(window);\r\n\r\n                    });\r\n\r\n                }\r\n\r\n            }, \'JSON" +
"\');\r\n\r\n        }\r\n        //\r\n        $(function () {\r\n\r\n            var receiver = to" +
"p.crm.widgets.Dialog.getUserArgs(window);\r\n\r\n            renderReceiver(receiver);\r\n\r\n      " +
"      $(\'#receiverContainer\').delegate(\'.receiver .icon_guanbi\', \'click\', function () {\r\n\r\n  " +
"              $(this).parent().remove();\r\n\r\n            });\r\n\r\n            $(\'.select" +
"-receiver-button\').click(function () {\r\n\r\n                selectCircleApprovalUser();\r\n\r" +
"\n            });\r\n\r\n            new crm.widgets.DropDownListBox({ id: \'Template\', readonly" +
": true, width: 306, onchange: templateChange });\r\n\r\n            //布局\r\n            crm.wi" +
"dgets.ViewPort.getInstance().load(function () {\r\n\r\n                crm.widgets.Validate.add" +
"Validate({ target: \'Content\', maxLength: 350, allowEmpty: false, emptyErrMsg: \'发送内容不能为空" +
"。\', lengthErrMsg: \'发送内容不能超过350个字符。\' });\r\n                //\r\n                $(\"#btnSav" +
"e\").click(function () {\r\n\r\n                    if (crm.widgets.Validate.validateAll()) {\r" +
"\n\r\n                        if (\'");

            
            #line 363 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                       Write(ViewBag.MessageType);

            
            #line default
            #line hidden
WriteLiteral("\' == \'");

            
            #line 363 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                                                     Write(InterunitCircleMessageType.Sms);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n\r\n                            sendSms();\r\n\r\n                        }\r\n  " +
"                      else if (\'");

            
            #line 367 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                                 Write(ViewBag.MessageType);

            
            #line default
            #line hidden
WriteLiteral("\' == \'");

            
            #line 367 "..\..\Views\Plug_QYHInterunitCircle\MessageSend.cshtml"
                                                         Write(InterunitCircleMessageType.WeiXin);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n\r\n                            sendWeiXin();\r\n\r\n                        }\r\n\r\n" +
"                    }\r\n                });\r\n                //\r\n                $(\'#btnC" +
"lose\').click(function () {\r\n\r\n                    top.crm.widgets.Dialog.close2(window);" +
"\r\n\r\n                });\r\n                //\r\n\r\n            }).init({\r\n                " +
"m: { content: { t: layoutBase.ContentType.DomNode, v: \'form1\' }, margin: \'5\' },\r\n              " +
"  b: { height: 32, minHeight: 32, maxHeight: 32, split: false, margin: \'5\', content: { t: layo" +
"utBase.ContentType.DomNode, v: \'buttons\' } }\r\n            })\r\n            //\r\n        });" +
"\r\n    </script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
