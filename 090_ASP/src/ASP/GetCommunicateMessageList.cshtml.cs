#pragma warning disable 1591

namespace ASP
{
    #line hidden
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Plugin.LorleVik;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/GetCommunicateMessageList.cshtml")]
    public class _Views_WeiXinApp_InterunitCircleInSide_GetCommunicateMessageList_cshtml : System.Web.Mvc.WebViewPage<List<CommunicateProgressInfo>>
    {
        public _Views_WeiXinApp_InterunitCircleInSide_GetCommunicateMessageList_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");


WriteLiteral("\r\n\r\n");

  
    if (Model != null && Model.Count > 0)
    {
        foreach (var tmpMessage in Model)
        {

WriteLiteral("        <div");

WriteLiteral(" class=\"progress-detail\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"creator\"");

WriteLiteral(">");

                    Write(tmpMessage.CreaterName);

WriteLiteral("</div>\r\n");

  
            if (tmpMessage.ObjectType != null)
            {

WriteLiteral("                <div");

WriteLiteral(" style=\" padding-bottom:5px;\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" style=\" float:left; width:50px;\"");

WriteLiteral(" class=\"progress-object\"");

WriteLiteral(">\r\n");

  
                        if (tmpMessage.ObjectType == ZalvoLio.Model.CrmBizObjectType.Schedule)
                        {

WriteLiteral("                            <span");

WriteAttribute("class", Tuple.Create(" class=\"", 775), Tuple.Create("\"", 809)
            
            #line 30 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 783), Tuple.Create<System.Object, System.Int32>((ZalvoLio.Model.CrmBizObjectType)ZalvoLio.Model.CrmBizObjectType.Schedule
            
            #line default
            #line hidden
            , 783), false)
);

WriteLiteral(">日程</span>\r\n");

  
                        }
                        else if (tmpMessage.ObjectType == ZalvoLio.Model.CrmBizObjectType.Opportunity)
                        {

WriteLiteral("                            <span");

WriteAttribute("class", Tuple.Create(" class=\"", 994), Tuple.Create("\"", 1029)
            
            #line 34 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 1002), Tuple.Create<System.Object, System.Int32>((ZalvoLio.Model.CrmBizObjectType)ZalvoLio.Model.CrmBizObjectType.Opportunity
            
            #line default
            #line hidden
            , 1002), false)
);

WriteLiteral(">跟单</span>\r\n");

  
                        }
                        else if (tmpMessage.ObjectType == ZalvoLio.Model.CrmBizObjectType.Order)
                        {

WriteLiteral("                            <span");

WriteAttribute("class", Tuple.Create(" class=\"", 1212), Tuple.Create("\"", 1245)
            
            #line 38 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 1220), Tuple.Create<System.Object, System.Int32>((ZalvoLio.Model.CrmBizObjectType)ZalvoLio.Model.CrmBizObjectType.Order
            
            #line default
            #line hidden
            , 1220), false)
);

WriteLiteral(">服务</span>\r\n");

  
                        }
                        

WriteLiteral("                    </div>\r\n                    <div");

WriteLiteral(" style=\"margin-left:60px;\"");

WriteLiteral(">");

                   Write(tmpMessage.ObjectSubject);

WriteLiteral("</div>\r\n                    <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n                </div>\r\n");

  
            }
            else
            {

WriteLiteral("                <div");

WriteLiteral(" style=\" color:#333333;\"");

WriteLiteral(" class=\"content autowrap\"");

WriteLiteral(">");

                                       Write(Html.Raw(HttpUtility.HtmlEncode(tmpMessage.Content).Txt2EmotionImg().LineToBR()));

WriteLiteral("</div>\r\n");

WriteLiteral("                <div");

WriteLiteral(" class=\"annex\"");

WriteLiteral(">\r\n");

                    
                    #line 55 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
               Html.RenderPartial("AnnexViewForWeiXin", new ViewDataDictionary(){ { "ObjectType", ZalvoLio.Model.CrmBizObjectType.CommunicateProgress }, 
                { "TypeID", tmpMessage.Id.ToString() }, { "HideTitle", true } });
            
            #line default
            #line hidden
WriteLiteral("\r\n                </div>\r\n");

WriteLiteral("                <div");

WriteLiteral(" class=\"address\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" style=\" color:#2F559E; font-size:14px;\"");

WriteLiteral(" class=\"iconfont icon-daohang\"");

WriteLiteral("></span>\r\n                    <span");

WriteLiteral(" style=\"color:#868686;\"");

WriteLiteral(">");

                    Write(tmpMessage.Address);

WriteLiteral("</span>\r\n                </div>\r\n");

  
            }

WriteLiteral("            <div");

WriteLiteral(" style=\"color:#868686;\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" style=\" float:left; width:120px;\"");

WriteLiteral(">");

                                     Write(tmpMessage.CreateDate.ToCRMDateTime(false));

WriteLiteral("</div>\r\n                <div");

WriteLiteral(" style=\" margin-left:120px; text-align:right;\"");

WriteLiteral(">\r\n");

  
                    var obectType = ZalvoLio.Model.CrmBizObjectType.CommunicateProgress;
                    var typeId = tmpMessage.Id.ToString();
                    bool exitEvaluate = false;
                    bool exitComment = false;
                    ZalvoLio.PubBusiness.Comment.EvaluateManager.Instance.GetEmployeeEvaluate(obectType, typeId, ViewBag.CurrentUser, out exitEvaluate, out exitComment);
                    var obectEvaluateCount = 0;
                    var obectCommentCount = 0;
                    ZalvoLio.PubBusiness.Comment.EvaluateManager.Instance.GetEvaluateCount(obectType, typeId, out obectEvaluateCount, out obectCommentCount);

                
WriteLiteral("\r\n                    <a");

WriteLiteral(" evaluate-button=\"true\"");

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 3142), Tuple.Create("\"", 3173)
            
            #line 72 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3160), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 3160), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 3174), Tuple.Create("\"", 3193)
            
            #line 72 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3184), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 3184), false)
);

WriteLiteral(" style=\" font-size: 18px;color: #9AA8C6;\"");

WriteAttribute("class", Tuple.Create(" class=\"", 3235), Tuple.Create("\"", 3311)
, Tuple.Create(Tuple.Create("", 3243), Tuple.Create("iconfont", 3243), true)
            
            #line 72 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create(" ", 3251), Tuple.Create<System.Object, System.Int32>(Html.Raw(exitEvaluate ? "icon-praiseoff" : "icon-praise")
            
            #line default
            #line hidden
            , 3252), false)
);

WriteLiteral("></a>\r\n                    <span");

WriteAttribute("id", Tuple.Create(" id=\"", 3344), Tuple.Create("\"", 3387)
, Tuple.Create(Tuple.Create("", 3349), Tuple.Create("evaluate_count_", 3349), true)
            
            #line 73 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3364), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 3364), false)
, Tuple.Create(Tuple.Create("", 3377), Tuple.Create("_", 3377), true)
            
            #line 73 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3378), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 3378), false)
);

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 3388), Tuple.Create("\"", 3419)
            
            #line 73 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3406), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 3406), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 3420), Tuple.Create("\"", 3439)
            
            #line 73 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3430), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 3430), false)
);

WriteLiteral(">");

                                                                                                         Write(obectEvaluateCount);

WriteLiteral("</span>\r\n                    <a");

WriteLiteral(" comment-button=\"true\"");

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 3507), Tuple.Create("\"", 3538)
            
            #line 74 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3525), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 3525), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 3539), Tuple.Create("\"", 3558)
            
            #line 74 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3549), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 3549), false)
);

WriteLiteral(" style=\" font-size: 18px;color: #9AA8C6;\"");

WriteLiteral(" class=\"iconfont icon-comments\"");

WriteLiteral("></a>\r\n                    <span");

WriteAttribute("id", Tuple.Create(" id=\"", 3663), Tuple.Create("\"", 3705)
, Tuple.Create(Tuple.Create("", 3668), Tuple.Create("comment_count_", 3668), true)
            
            #line 75 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3682), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 3682), false)
, Tuple.Create(Tuple.Create("", 3695), Tuple.Create("_", 3695), true)
            
            #line 75 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3696), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 3696), false)
);

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 3706), Tuple.Create("\"", 3737)
            
            #line 75 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3724), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 3724), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 3738), Tuple.Create("\"", 3757)
            
            #line 75 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3748), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 3748), false)
);

WriteLiteral(">");

Write(obectCommentCount);

WriteLiteral("</span>\r\n                </div>\r\n                <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n            </div>\r\n            <div");

WriteAttribute("id", Tuple.Create(" id=\"", 3879), Tuple.Create("\"", 3926)
, Tuple.Create(Tuple.Create("", 3884), Tuple.Create("evaluate_container_", 3884), true)
            
            #line 79 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3903), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 3903), false)
, Tuple.Create(Tuple.Create("", 3916), Tuple.Create("_", 3916), true)
            
            #line 79 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3917), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 3917), false)
);

WriteAttribute("evaluate-creator", Tuple.Create(" evaluate-creator=\"", 3927), Tuple.Create("\"", 3969)
            
            #line 79 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 3946), Tuple.Create<System.Object, System.Int32>(tmpMessage.CreaterTypeId
            
            #line default
            #line hidden
            , 3946), false)
);

WriteLiteral(" evaluate-container=\"true\"");

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 3996), Tuple.Create("\"", 4027)
            
            #line 79 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 4014), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 4014), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 4028), Tuple.Create("\"", 4047)
            
            #line 79 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 4038), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 4038), false)
);

WriteLiteral(" style=\" display:none; background-color:#f7f7f7; padding:10px; font-size:12px; marg" +
"in-right:10px;\"");

WriteLiteral("></div>\r\n            <div");

WriteAttribute("id", Tuple.Create(" id=\"", 4171), Tuple.Create("\"", 4217)
, Tuple.Create(Tuple.Create("", 4176), Tuple.Create("comment_container_", 4176), true)
            
            #line 80 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 4194), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 4194), false)
, Tuple.Create(Tuple.Create("", 4207), Tuple.Create("_", 4207), true)
            
            #line 80 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 4208), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 4208), false)
);

WriteAttribute("comment-creator", Tuple.Create(" comment-creator=\"", 4218), Tuple.Create("\"", 4259)
            
            #line 80 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 4236), Tuple.Create<System.Object, System.Int32>(tmpMessage.CreaterTypeId
            
            #line default
            #line hidden
            , 4236), false)
);

WriteLiteral(" comment-container=\"true\"");

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 4285), Tuple.Create("\"", 4316)
            
            #line 80 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 4303), Tuple.Create<System.Object, System.Int32>(obectType
            
            #line default
            #line hidden
            , 4303), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 4317), Tuple.Create("\"", 4336)
            
            #line 80 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateMessageList.cshtml"
, Tuple.Create(Tuple.Create("", 4327), Tuple.Create<System.Object, System.Int32>(typeId
            
            #line default
            #line hidden
            , 4327), false)
);

WriteLiteral(" style=\" display:none; background-color:#f7f7f7; padding:10px; font-size:12px; marg" +
"in-right:10px;\"");

WriteLiteral("></div>\r\n\r\n        </div>\r\n");

        }
    }
    else
    {
        Html.RenderPartial("EmptyDataForWeiXin");
    }

        }
    }
}
#pragma warning restore 1591
