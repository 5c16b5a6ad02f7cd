namespace ASP {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/Invitation.cshtml")]
    public class _Views_WeiXinApp_InterunitCircleInSide_Invitation_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Model.CRMWeiXinCompanyInfo> {
        public _Views_WeiXinApp_InterunitCircleInSide_Invitation_cshtml() {
        }
        public override void Execute() {
            
            #line 3 "..\..\Views\WeiXinApp_InterunitCircleInSide\Invitation.cshtml"
            ViewBag.Title = "邀请加入";
            
            #line default
            #line hidden
            
            #line 4 "..\..\Views\WeiXinApp_InterunitCircleInSide\Invitation.cshtml"
            Layout = ViewBag.Layout;

            string absPath = ZalvoLio.Common.Web.ResourceRef.GetWebAbsPath();
            string temppath = absPath.EndsWith("/") ? absPath : absPath + "/";
            string serverBase = !string.IsNullOrWhiteSpace(Model.WeiXinCallBackBaseUrl) ? Model.WeiXinCallBackBaseUrl : temppath;
            serverBase = serverBase.EndsWith("/") ? serverBase : serverBase + "/"; 
            string qyh_img = "";
            if (!string.IsNullOrWhiteSpace(ViewBag.WeiXinQrCode))
            {
                qyh_img = (serverBase.EndsWith("/") ? serverBase.Remove(serverBase.Length - 1) : serverBase) + ViewBag.WeiXinQrCode;
            }
            else
            {
                qyh_img = serverBase + "Resources/imgs/noqrcode.jpg";
            }

            string linkUrl = serverBase + "mp/WeiXinApp_InterunitCirclePhoneValidate/PhoneValidate/WeiXin/" + string.Format("?employeeId={0}", ZalvoLio.Common.Web.WebCurrentUserInfo.CurrentUserInfo.TypeID);

            
            #line default
            #line hidden
            WriteLiteral("\r\n\r\n");

            DefineSection("Style", () => {
                WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .invitation\r\n        {\r\n            width: 100%;\r\n            margin: 0" +
" auto;\r\n            position: absolute;\r\n            padding-top: 30px;\r\n            text" +
"-align: center;\r\n        }\r\n        \r\n        .head\r\n        {\r\n            margin-top: " +
"20px;\r\n            color: #4e8cf4;\r\n            font-size: 18px;\r\n        }\r\n        \r\n     " +
"   .content\r\n        {\r\n            margin-top: 20px;\r\n        }\r\n        \r\n        .info" +
"\r\n        {\r\n            font-size: 14px;\r\n            color: #868686;\r\n            pad" +
"ding-top: 20px;\r\n            padding-bottom: 20px;\r\n            margin: 0 50px;\r\n        }\r\n " +
"   </style>\r\n");
});

            WriteLiteral("\r\n");

            DefineSection("Body", () => {
                WriteLiteral("\r\n    <div");

WriteLiteral(" class=\"invitation\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"head\"");

WriteLiteral(">\r\n            我 的 邀 请\r\n        </div>\r\n\r\n        <div");

WriteLiteral(" class=\"content\"");

WriteLiteral(">\r\n            <img");

WriteLiteral(" alt=\"扫码注册\"");

WriteLiteral(" class=\"barcode-img\"");

WriteAttribute("src", Tuple.Create("  src=\"", 1975), Tuple.Create("\"", 2062)
, Tuple.Create(Tuple.Create("", 1982), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.Url("~/Handlers/QrCodeHandler.ashx?t=" + Server.UrlEncode(linkUrl))
, 1982), false)
);

WriteLiteral(" />\r\n        </div>\r\n\r\n        <div");

WriteLiteral(" class=\"info\"");

WriteLiteral(">\r\n            点击右上角分享按钮将二维分享给微信好友即可加入“圈子”\r\n        </div>" +
"\r\n    </div>\r\n");
});

            WriteLiteral("\r\n");

            DefineSection("Script", () => {
                WriteLiteral("\r\n<script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n    wx.ready(function () {\r\n        //分享微信好友\r\n        wx.onMenuShareAppMessag" +
"e({\r\n            title: \'欢迎加入");

#line 89 "..\..\Views\WeiXinApp_InterunitCircleInSide\Invitation.cshtml"
           Write(ViewBag.CompanyName);

#line default
#line hidden
                WriteLiteral("客户圈\',\r\n            desc: \'成为圈子客户，好多有趣的功能等您来体验。\',\r\n            link:" +
" \'");

#line 91 "..\..\Views\WeiXinApp_InterunitCircleInSide\Invitation.cshtml"
              Write(linkUrl);

#line default
#line hidden
                WriteLiteral("\',\r\n            imgUrl: \'");

#line 92 "..\..\Views\WeiXinApp_InterunitCircleInSide\Invitation.cshtml"
                Write(qyh_img);

#line default
#line hidden
                WriteLiteral("\'\r\n        });\r\n\r\n        //分享微信朋友圈\r\n        wx.onMenuShareTimeline({\r\n   " +
"         title: \'欢迎加入");

#line 97 "..\..\Views\WeiXinApp_InterunitCircleInSide\Invitation.cshtml"
               Write(ViewBag.CompanyName);

#line default
#line hidden
                WriteLiteral("客户圈\',\r\n            link: \'");

#line 98 "..\..\Views\WeiXinApp_InterunitCircleInSide\Invitation.cshtml"
              Write(linkUrl);

#line default
#line hidden
                WriteLiteral("\',\r\n            imgUrl: \'");

#line 99 "..\..\Views\WeiXinApp_InterunitCircleInSide\Invitation.cshtml"
                Write(qyh_img);

#line default
#line hidden
                WriteLiteral("\'\r\n        });\r\n    });\r\n</script>\r\n");
});

        }
    }
}
#pragma warning restore 1591
