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
    using Util = ZalvoLio.Common.Util;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ServiceRequestProgressCommentList.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_ServiceRequestProgressCommentList_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Views_Plug_QYHInterunitCircle_ServiceRequestProgressCommentList_cshtml()
        {
        }
        public override void Execute()
        {

            
            #line 6 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestProgressCommentList.cshtml"
  
    ViewBag.Title = "ServiceRequestProgressCommentList";

            
            #line default
            #line hidden
WriteLiteral(@"

<h2>ServiceRequestProgressCommentList</h2>
");

        }
    }
}
#pragma warning restore 1591
