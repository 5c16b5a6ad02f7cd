#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Security;

    using ZalvoLio.Common;
using ZalvoLio.Common.Web;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.WeiXinManage;











    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ServiceRequestFiledSelect.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_ServiceRequestFiledSelect_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {



public _Views_Plug_QYHInterunitCircle_ServiceRequestFiledSelect_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

  
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, UIModuleType.Core, UIModuleType.ControlCommon, UIModuleType.MD5, UIModuleType.Layout);

WriteLiteral("\r\n\r\n");

DefineSection("Style", delegate() {

WriteLiteral("\r\n    <style type=\"text/css\">\r\n        .bt {\r\n            margin-right: 15px\r\n" +
"        }\r\n\r\n        .info {\r\n\r\n        margin-top: 10px;\r\n      \r\n\r\n        }\r\n\r\n" +
"        .tb {\r\n            margin-top:10px;\r\n        }\r\n\r\n        .td0 {\r\n            wi" +
"dth: 30%;\r\n            text-align: right;\r\n        }\r\n\r\n        .td1 {\r\n             widt" +
"h: 150px;\r\n        }\r\n\r\n        .filed{\r\n\r\n           width:80%\r\n        }\r\n    </style>\r" +
"\n\r\n");

});

WriteLiteral("\r\n");

DefineSection("Body", delegate() {

WriteLiteral("    \r\n\r\n    <form id=\"form1\" name=\"form1\" action=\"\" onsubmit=\"return false\">\r\n        <t" +
"able class=\"t tb\">\r\n        <tr>\r\n            <td  class=\"td0\">修改<span class=\"red\">*</span" +
"></td>\r\n            <td  class=\"td1\">      \r\n            <select id=\"sercive_request_filed" +
"\" name=\"sercive_request_filed\" class=\"filed\">\r\n");

              
                foreach (var type in Enum.GetValues(typeof(ServiceRequestFieldType)))
                {
                    string typeModel = CommunityEntityTool.GetEnumDescription((ServiceRequestFieldType)type);
                    int id = (int)type;
                

WriteLiteral("                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 1518), Tuple.Create("\"", 1534)
            , Tuple.Create(Tuple.Create("", 1526), Tuple.Create<System.Object, System.Int32>(id
, 1526), false)
);

WriteLiteral(">\r\n");

WriteLiteral("                        ");

   Write(typeModel);

WriteLiteral("\r\n                    </option>\r\n");

                }
            
WriteLiteral("             </select>\r\n            </td>\r\n        </tr>\r\n        <tr>\r\n         " +
"   <td");

WriteLiteral(" colspan=\"2\"> \r\n            <div  class=\"tip info\">\r\n               说明：为了保证服" +
"务请求单的数据真实性，批量修改仅限于服务部门和服务人员的修改\r\n            </div>\r\n\r\n        " +
"    </td>\r\n        </tr>\r\n        </table>\r\n                     \r\n    </form>            " +
"\r\n\r\n    <div id=\"buttons\">\r\n        <input type=\"button\" id=\"btSave\" name=\"btSave\" value=\"确定" +
"\" tabindex=\"10\" class=\"bt75\" />\r\n        <input type=\"button\" id=\"btClose\" name=\"btClose\" v" +
"alue=\"取消\" tabindex=\"11\" class=\"bt75 bt\" />\r\n    </div>\r\n            ");

});

WriteLiteral("\r\n");

DefineSection("Script", delegate() {

WriteLiteral("\r\n    <script type=\"text/javascript\">\r\n\r\n        $(function () {\r\n\r\n            var " +
"selects = $(\'#sercive_request_filed\').each(function (i, item) {\r\n                new crm." +
"widgets.DropDownListBox({\r\n                    id: item.id,\r\n                    width: " +
"150,\r\n                    allowClear: false,\r\n                    validater: null\r\n    " +
"            });\r\n            });\r\n\r\n            var layoutBase = crm.widgets.LayoutBase;\r" +
"\n            var messageBox = top.crm.widgets.MessageBox;\r\n            //布局\r\n            " +
"crm.widgets.ViewPort.getInstance().load(function () {\r\n\r\n                $(\"#btSave\").cli" +
"ck(function () {\r\n                    var val = $(\"#sercive_request_filed option:selected" +
"\").val();\r\n                    if (val == \"\") {\r\n                        messageBox" +
".error(err, \"请选要修改的字段\");\r\n                    } else {\r\n                        top" +
".crm.widgets.Dialog.showModal({\r\n                            url: \'");

                                                                                               Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestFieldModify/?filedType="));

WriteLiteral("\' + val + \'&serviceRequestIds=");

                                                                                                                                                                                                            Write(ViewBag.ServiceRequestIds);

WriteLiteral("\',\r\n                        title: \'批量修改服务请求字段\',\r\n                        maximiz" +
"ed: false, width: 350, height: 150,\r\n                        parent: window,\r\n            " +
"            callback: \'closeParent\', titleCloseBtCallback: false\r\n                    })" +
";\r\n                }\r\n            });\r\n\r\n            $(\"#btClose\").click(function () {\r\n" +
"                top.crm.widgets.Dialog.close2(window, true);\r\n            });\r\n\r\n        }" +
").init({\r\n            m: { content: { t: layoutBase.ContentType.DomNode, v: \'form1\' }, ma" +
"rgin: \'5\' },\r\n            b: { height: 32, minHeight: 32, maxHeight: 32, split: false, mar" +
"gin: \'5\', content: { t: layoutBase.ContentType.DomNode, v: \'buttons\' } }\r\n        })\r\n   " +
"     });\r\n\r\n        function closeParent() {\r\n            top.crm.widgets.Dialog.close2(wind" +
"ow, true);\r\n        }\r\n\r\n    </script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
