#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.IO;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Collections.Generic;
    using ZalvoLio.Common.UIControls;
    using ZalvoLio.Plugin.LorleVik;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/ServiceRequestDataList.cshtml")]
    public class _Views_WeiXinApp_InterunitCircleInSide_ServiceRequestDataList_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Plugin.LorleVik.ServiceRequestInfo>>
    {
        public _Views_WeiXinApp_InterunitCircleInSide_ServiceRequestDataList_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 5 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
 if (Model != null && Model.List != null && Model.List.Count > 0)
{
    foreach (var item in Model.List)
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" class=\"flow-item-wrapper\"");

WriteAttribute("custom_typeid", Tuple.Create(" custom_typeid=\"", 323), Tuple.Create("\"", 347)
            
            #line 8 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
, Tuple.Create(Tuple.Create("", 339), Tuple.Create<System.Object, System.Int32>(item.Id
            
            #line default
            #line hidden
, 339), false)
);

WriteLiteral(" custom_showdetail=\"1\"");

WriteLiteral(">\r\n\r\n            <div");

WriteLiteral(" class=\"flow-twocolumn-wrapper panl\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" class=\"hd1 subject\"");

WriteLiteral(">问题分类</span>|\r\n                <span");

WriteLiteral(" class=\"hd2 subject\"");

WriteLiteral(">");

            
            #line 11 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
                                             Write(item.QuestionStyleName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n            </div>\r\n\r\n            <div");

WriteLiteral(" class=\"flow-twocolumn-wrapper panl rg\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" class=\"subject c1\"");

WriteLiteral(">问题描述</span>|\r\n                <span");

WriteLiteral(" class=\"info c2\"");

WriteLiteral(">");

            
            #line 14 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
                                         Write(item.QuestionDescription);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n            </div>\r\n            <div");

WriteLiteral(" style=\" border-top:1px solid #eeeeee;\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" style=\" padding-top:10px;\"");

WriteLiteral(" class=\"flow-twocolumn-wrapper panl\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"subject c1\"");

WriteLiteral(">处理状态</span>|\r\n                    <span");

WriteAttribute("class", Tuple.Create(" class=\"", 1015), Tuple.Create("\"", 1044)
, Tuple.Create(Tuple.Create("", 1023), Tuple.Create("info1", 1023), true)
, Tuple.Create(Tuple.Create(" ", 1028), Tuple.Create("c2", 1029), true)
, Tuple.Create(Tuple.Create(" ", 1031), Tuple.Create<System.Object, System.Int32>(item.Status
            
            #line 17 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
     , 1032), false)
);

WriteLiteral(">");

            
            #line 17 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
                                                                                              Write(CommunityEntityTool.GetEnumDescription(item.Status));

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                </div>\r\n");

            
            #line 19 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
                 if (!string.IsNullOrWhiteSpace(item.ExcutorName))
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" class=\"flow-twocolumn-wrapper panl\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"subject  c1\"");

WriteLiteral(">服务处理人</span>|\r\n                        <span");

WriteLiteral(" class=\"info c2\"");

WriteLiteral(">");

            
            #line 22 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
                                                 Write(item.ExcutorName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                    </div>\r\n");

            
            #line 24 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("\r\n            </div>\r\n        </div>\r\n");

            
            #line 28 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
    }
    
            
            #line default
            #line hidden
            
            #line 29 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
     if (BootsrapClientControlHelper.ShowMorePage(ViewBag.PageIndex, ViewBag.PageSize, Model.TotalCount))
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" custom_page=\"true\"");

WriteLiteral(" class=\"datalist-more\"");

WriteAttribute("custom_pageindex", Tuple.Create(" custom_pageindex=\"", 1705), Tuple.Create("\"", 1748)
            
            #line 31 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
, Tuple.Create(Tuple.Create("", 1724), Tuple.Create<System.Object, System.Int32>(ViewBag.PageIndex + 1
            
            #line default
            #line hidden
, 1724), false)
);

WriteLiteral(">更多</div>\r\n");

            
            #line 32 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
    }
}
else
{

            
            #line default
            #line hidden
            
            #line 35 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
Html.RenderPartial("EmptyDataForWeiXin");

            
            #line default
            #line hidden
            
            #line 35 "..\..\Views\WeiXinApp_InterunitCircleInSide\ServiceRequestDataList.cshtml"
                                     
}

            
            #line default
            #line hidden
        }
    }
}

#pragma warning restore 1591
