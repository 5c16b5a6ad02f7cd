#pragma warning disable 1591

namespace ASP
{
    #line 1 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    using System;
    
    #line default
    #line hidden
    
    #line 3 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    
    #line default
    #line hidden
    
    #line 4 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    
    #line default
    #line hidden
    
    #line 5 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    using System.Web;
    
    #line default
    #line hidden
    
    #line 6 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    using System.Web.Mvc;
    
    #line default
    #line hidden
    
    #line 7 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    using System.Web.Mvc.Ajax;
    
    #line default
    #line hidden
    
    #line 8 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    using System.Web.Mvc.Html;
    
    #line default
    #line hidden
    
    #line 9 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    using System.Web.Routing;
    
    #line default
    #line hidden
    
    #line 10 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    
    #line default
    #line hidden
    using System.Web.UI;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/GetCommunicateList.cshtml")]
    public partial class _Views_WeiXinApp_InterunitCircleInSide_GetCommunicateList_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Plugin.LorleVik.CommunicateInfo>>
    {
        public _Views_WeiXinApp_InterunitCircleInSide_GetCommunicateList_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

WriteLiteral("\r\n\r\n");

            
            #line 13 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
 if (Model != null && Model.List != null && Model.List.Count > 0)
{
    foreach (var item in Model.List)
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" class=\"communicate\"");

WriteAttribute("communicate-id", Tuple.Create(" communicate-id=\"", 363), Tuple.Create("\"", 395)
            
            #line 17 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
, Tuple.Create(Tuple.Create("", 380), Tuple.Create<System.Object, System.Int32>(item.Id
            
            #line default
            #line hidden
, 380), false)
);

WriteLiteral(">\r\n            <div>\r\n                <div");

WriteAttribute("class", Tuple.Create(" class=\"", 438), Tuple.Create("\"", 495)
            
            #line 19 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
           , Tuple.Create(Tuple.Create("", 446), Tuple.Create("status", 446), true)
, Tuple.Create(Tuple.Create(" ", 452), Tuple.Create<System.Object, System.Int32>(item.Status.ToString().ToLower()
            
            #line default
            #line hidden
, 453), false)
);

WriteLiteral(">\r\n");

            
            #line 20 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 20 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                     if (item.Status == ZalvoLio.Plugin.LorleVik.CommunicateStatusType.Cancel)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <span>终止</span>\r\n");

            
            #line 23 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                    }
                    else if (item.Status == ZalvoLio.Plugin.LorleVik.CommunicateStatusType.Communicating)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <span>进行中</span>\r\n");

            
            #line 26 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                    }
                    else if (item.Status == ZalvoLio.Plugin.LorleVik.CommunicateStatusType.Complete)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <span>完成</span>\r\n");

            
            #line 29 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                    }

            
            #line default
            #line hidden
WriteLiteral("                </div>\r\n                <div");

WriteLiteral(" class=\"subject\"");

WriteLiteral(">主题：");

            
            #line 31 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                                      Write(item.Subject);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n                <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"content\"");

WriteLiteral(">内容：");

            
            #line 34 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                                     Write(item.Content);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n            <div>\r\n                <span");

WriteLiteral(" class=\"communicate-employee\"");

WriteLiteral(">参与人：</span>\r\n");

            
            #line 36 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 36 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                     if (item.CommunicateEmployeeList != null
                        && item.CommunicateEmployeeList.Count > 0)
                    {
                        foreach (var csemployee in item.CommunicateEmployeeList)
                        {

            
            #line default
            #line hidden
WriteLiteral("                        <span>");

            
            #line 40 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                         Write(csemployee.EmployeeName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n");

            
            #line 41 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                        }
                    }

            
            #line default
            #line hidden
WriteLiteral("            </div>\r\n            <div");

WriteLiteral(" class=\"creater\"");

WriteLiteral(">创建人：");

            
            #line 43 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                                   Write(item.CreaterName);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n            <div");

WriteLiteral(" class=\"create-date\"");

WriteLiteral(">");

            
            #line 44 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
                                         Write(ZalvoLio.Common.Util.CRMBusinessUtil.ToCRMDateTime(item.CreateDate, false));

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n        </div>\r\n");

            
            #line 46 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    }
    
            
            #line default
            #line hidden
            
            #line 47 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
     if (ZalvoLio.Common.UIControls.BootsrapClientControlHelper.ShowMorePage(ViewBag.PageIndex, ViewBag.PageSize, ViewBag.Total))
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" custom_page=\"true\"");

WriteLiteral(" class=\"datalist-more\"");

WriteAttribute("custom_pageindex", Tuple.Create(" custom_pageindex=\"", 2056), Tuple.Create("\"", 2099)
            
            #line 49 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
, Tuple.Create(Tuple.Create("", 2075), Tuple.Create<System.Object, System.Int32>(ViewBag.PageIndex + 1
            
            #line default
            #line hidden
, 2075), false)
);

WriteLiteral(">更多</div>\r\n");

            
            #line 50 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateList.cshtml"
    }
}
else
{
    Html.RenderPartial("EmptyDataForWeiXin");
}

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
