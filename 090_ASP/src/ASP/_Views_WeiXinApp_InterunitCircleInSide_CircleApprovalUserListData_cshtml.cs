#pragma warning disable 1591

namespace ASP
{
    #line hidden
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
    using System.Runtime.CompilerServices;
    using ZalvoLio.Plugin.LorleVik;
    
    #line 7 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
    using ZalvoLio.Common.UIControls;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/CircleApprovalUserListData.cshtml")]
    public class _Views_WeiXinApp_InterunitCircleInSide_CircleApprovalUserListData_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Plugin.LorleVik.CommunityInterunitRegisterInfo>>
    {
        public _Views_WeiXinApp_InterunitCircleInSide_CircleApprovalUserListData_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 3 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
 if (Model != null && Model.List != null && Model.List.Count > 0)
{
    foreach (var item in Model.List)
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" class=\"flow-item-wrapper\"");

WriteAttribute("custom_typeid", Tuple.Create(" custom_typeid=\"", 347), Tuple.Create("\"", 371)
            
            #line 8 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
, Tuple.Create(Tuple.Create("", 363), Tuple.Create<System.Object, System.Int32>(item.ID
            
            #line default
            #line hidden
, 363), false)
);

WriteLiteral(" custom_showdetail=\"1\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"flow-twocolumn-wrapper panl\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" class=\"subject c1\"");

WriteLiteral(">姓名</span>|\r\n                <span");

WriteLiteral(" class=\"hd2 info c2\"");

WriteLiteral(">");

            
            #line 10 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
                                                 Write(item.LinkManName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n            </div>\r\n\r\n            <div");

WriteLiteral(" class=\"flow-twocolumn-wrapper panl\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" class=\"subject c1\"");

WriteLiteral(">手机</span>|\r\n                <span");

WriteLiteral(" class=\"hd2 info c2\"");

WriteLiteral(">");

            
            #line 13 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
                                                 Write(item.LinkManMobilePhone);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"flow-twocolumn-wrapper panl rg\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" class=\"subject c1\"");

WriteLiteral(">公司</span>|\r\n                <span");

WriteLiteral(" class=\"hd2 info c2\"");

WriteLiteral(">");

            
            #line 15 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
                                                 Write(item.InterunitName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n            </div>\r\n            <div");

WriteLiteral(" style=\"border-top:1px solid #eeeeee;\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" style=\"padding-top:10px;\"");

WriteLiteral(" class=\"flow-twocolumn-wrapper panl\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"subject c1\"");

WriteLiteral(">状态</span>|\r\n                    <span");

WriteAttribute("class", Tuple.Create(" class=\"", 1223), Tuple.Create("\"", 1256)
, Tuple.Create(Tuple.Create("", 1231), Tuple.Create("hd2", 1231), true)
, Tuple.Create(Tuple.Create(" ", 1234), Tuple.Create("info", 1235), true)
, Tuple.Create(Tuple.Create(" ", 1239), Tuple.Create("c2", 1240), true)
            
            #line 19 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
  , Tuple.Create(Tuple.Create(" ", 1242), Tuple.Create<System.Object, System.Int32>(item.Checked
            
            #line default
            #line hidden
, 1243), false)
);

WriteLiteral(" style=\"color: #508bf4;\"");

WriteLiteral(">");

            
            #line 19 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
                                                                                                                                         Write(item.Checked.GetEnumDescription());

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                </div>\r\n            </div>\r\n        </div>\r\n");

            
            #line 23 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
    }
    
            
            #line default
            #line hidden
            
            #line 24 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
     if (BootsrapClientControlHelper.ShowMorePage(ViewBag.PageIndex, ViewBag.PageSize, Model.TotalCount))
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" custom_page=\"true\"");

WriteLiteral(" class=\"datalist-more\"");

WriteAttribute("custom_pageindex", Tuple.Create(" custom_pageindex=\"", 1606), Tuple.Create("\"", 1649)
            
            #line 26 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
                               , Tuple.Create(Tuple.Create("", 1625), Tuple.Create<System.Object, System.Int32>((ViewBag.PageIndex + 1)
            
            #line default
            #line hidden
, 1625), false)
);

WriteLiteral(">更多</div>\r\n");

            
            #line 27 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
    }
}
else
{
    
            
            #line default
            #line hidden
            
            #line 30 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
Html.RenderPartial("EmptyDataForWeiXin");

            
            #line default
            #line hidden
            
            #line 30 "..\..\Views\WeiXinApp_InterunitCircleInSide\CircleApprovalUserListData.cshtml"
                                             
}

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
