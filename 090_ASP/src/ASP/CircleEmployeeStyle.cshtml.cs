namespace ASP {
    using System;
    using System.IO;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 2 "..\..\Views\Plug_QYHInterunitCircle\CircleEmployeeStyle.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/CircleEmployeeStyle.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_CircleEmployeeStyle_cshtml : System.Web.Mvc.WebViewPage<dynamic> {

        public override void Execute() {
WriteLiteral("\r\n");

            
            #line 1 "..\..\Views\Plug_QYHInterunitCircle\CircleEmployeeStyle.cshtml"
  
    ViewBag.Title = "客户圈客户类型管理";
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModuleGroup(this, "ListPage");

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");


DefineSection("Body", () => {

WriteLiteral("\r\n    <iframe");

WriteAttribute("src", Tuple.Create(" src='", 364), Tuple.Create("'", 472)
, Tuple.Create(Tuple.Create("", 370), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.Url("~/Common/EnumList/?enumtype="), 370), false)
, Tuple.Create(Tuple.Create("", 418), Tuple.Create<System.Object, System.Int32>(
#line 4 "..\..\Views\Plug_QYHInterunitCircle\CircleEmployeeStyle.cshtml"
                                                                                           (int)ZalvoLio.Common.Util.EnumType.ServiceRequestStyle

#line default
#line hidden
, 418), false)
, Tuple.Create(Tuple.Create("", 448), Tuple.Create("&isOutEmployeeStyle=true", 448), true)
);

WriteLiteral(" id=\"frame_List\"");

WriteLiteral(" frameborder=\"0\"");

WriteLiteral(" scrolling=\"no\"");

WriteLiteral(" allowtransparency=\"false\"");

WriteLiteral(" style=\"width:100%;height:100%\"");

WriteLiteral("></iframe>\r\n");


});

        }
    }
}
#pragma warning restore 1591
