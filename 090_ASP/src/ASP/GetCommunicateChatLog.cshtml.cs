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
    using System.Web.WebPages;
    
    #line 1 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    using System.Web.UI;
    
    #line 2 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
    using ZalvoLio.Common;
    
    #line default
    #line hidden
    
    #line 3 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
    using ZalvoLio.Common.UIControls;
    
    #line default
    #line hidden
    
    #line 4 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
    using ZalvoLio.Common.Util;
    
    #line default
    #line hidden
    using System.Web.UI;
    
    #line 5 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
    using ZalvoLio.Frame.WeixinQYH.IMMessage;
    
    #line default
    #line hidden
    using System.Web.UI;
    using System.Web.UI;
    
    #line 6 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
    using ZalvoLio.Model;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/GetCommunicateChatLog.cshtml")]
    public class _Views_WeiXinApp_InterunitCircleInSide_GetCommunicateChatLog_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.CrmImMessageInfo>>
    {
        public _Views_WeiXinApp_InterunitCircleInSide_GetCommunicateChatLog_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

WriteLiteral("\r\n\r\n");

            
            #line 8 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
 if (Model != null && Model.List  != null && Model.List.Count >0)
{
foreach (var c in Model.List)
{
    string subStr = string.Empty;
    if (ViewBag.CurrentUser == c.SenderTypeID)
    {
        subStr = "chat-self";
    }
    else
    {
        subStr = "chat-other";
    }

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteAttribute("class", Tuple.Create(" class=\"", 743), Tuple.Create("\"", 755)
, Tuple.Create(Tuple.Create("", 751), Tuple.Create<System.Object, System.Int32>(subStr
, 751), false)
);

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"head-picture\"");

WriteLiteral(">\r\n");

            
            #line 27 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
           Html.RenderPartial("WeiXinUserHeaderPicture", new ViewDataDictionary()
           {
               {"ShowName", string.Empty},
               {"isShowName", false},
               {"HeaderPicture",c.HeadPicture},
               {"ShowAuthor", true},
               {"EmployeeTypeId", c.SenderTypeID},
               {"ObjType",(CrmBizObjectType)87},
               {"ObjTypeId", c.SenderTypeID},
               {"CreatorName", c.SenderName},
               {"CreateDate",c.CreateTime.ToString()},

           });

            
            #line default
            #line hidden
WriteLiteral("\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"log\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" style=\" font-size:12px; color:#b7b7b7;\"");

WriteLiteral(">\r\n                    <span>");

            
            #line 40 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                     Write(c.SenderName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                    <span>(");

            
            #line 41 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                     Write(c.CreateTime.ToCRMDateTime());

            
            #line default
            #line hidden
WriteLiteral(")</span>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"content\"");

WriteLiteral(">\r\n");

            
            #line 44 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                    
                    if (c.IMMessageType == IMMessageType.TxtMessage)
                    {
                    
            
            #line default
            #line hidden
WriteLiteral("                        <span>");

            
            #line 47 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                         Write(Html.Raw(EmotionResource.Txt2EmotionImg(HttpUtility.HtmlEncode(c.Content))));

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n");

            
            #line 48 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                    }
                    else if (c.IMMessageType == IMMessageType.FileMessage)
                    {
                        var file = XmlUtil.Deserialize(typeof(CrmImFileMsgInfo), c.Content) as CrmImFileMsgInfo;
                        ResourceRef.Url("~/Common/AnnexDownload/" + c.SourceTypeID);
                        ResourceRef.Url("~/Resources/imgs/fileImg.png");

            
            #line default
            #line hidden
WriteLiteral("                        <div");

WriteLiteral(" style=\" display:inline-block;\"");

WriteLiteral(" class=\"iconfont icon-qitaleixingwenjian\"");

WriteLiteral("></div>\r\n");

WriteLiteral("                        <div>");

            
            #line 54 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                         Write(file.FileName);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n");

            
            #line 55 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                    }
                    else if (c.IMMessageType == IMMessageType.ImageMessage)
                    {
                        var file = XmlUtil.Deserialize(typeof(CrmImFileMsgInfo), c.Content) as CrmImFileMsgInfo;
                        var fileUrl = ResourceRef.Url("~" + file.FileAddressUrl);

            
            #line default
            #line hidden
WriteLiteral("                        <div>\r\n                            <img");

WriteAttribute("fullsrc", Tuple.Create(" fullsrc=\"", 2923), Tuple.Create("\"", 3015)
, Tuple.Create(Tuple.Create("", 2933), Tuple.Create<System.Object, System.Int32>(ResourceRef.FullUrl("~/Common/PictureView/?picurl=" + file.FileAddressUrl)
, 2933), false)
);

WriteLiteral(" img-preview=\"true\"");

WriteLiteral(" style=\"margin-right:5px; margin-top:5px; border:0px; width:50px;\"");

WriteAttribute("title", Tuple.Create(" title=\"", 3101), Tuple.Create("\"", 3130)
, Tuple.Create(Tuple.Create("", 3109), Tuple.Create<System.Object, System.Int32>(file.FileName
, 3109), false)
);

WriteAttribute("alt", Tuple.Create(" alt=\"", 3131), Tuple.Create("\"", 3158)
, Tuple.Create(Tuple.Create("", 3137), Tuple.Create<System.Object, System.Int32>(file.FileName
, 3137), false)
);

WriteAttribute("src", Tuple.Create(" src=\"", 3159), Tuple.Create("\"", 3178)
, Tuple.Create(Tuple.Create("", 3165), Tuple.Create<System.Object, System.Int32>(fileUrl
, 3165), false)
);

WriteLiteral(" />\r\n                        </div>\r\n");

            
            #line 59 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                    }
                    else if (c.IMMessageType == IMMessageType.LinkMessage)
                    {
                        var file = XmlUtil.Deserialize(typeof(CrmImLinkMsgInfo), c.Content) as CrmImLinkMsgInfo;

            
            #line default
            #line hidden
WriteLiteral("                        <div>\r\n                            <div>\r\n                " +
"                <p");

WriteLiteral(" style=\"padding-bottom: 7px;\"");

WriteLiteral(">");

            
            #line 64 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                                  Write(file.Title);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n                                <div>\r\n                                    <im" +
"g");

WriteAttribute("src", Tuple.Create(" src=\"", 3718), Tuple.Create("\"", 3743)
, Tuple.Create(Tuple.Create("", 3724), Tuple.Create<System.Object, System.Int32>(file.PicUrl
, 3724), false)
);

WriteLiteral(" />\r\n                                </div>\r\n                                <div>\r" +
"\n                                    <p>");

            
            #line 67 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                                  Write(file.Description);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n                                </div>\r\n                                <div>\r\n  " +
"                                  <div>\r\n                                        <a");

WriteAttribute("href", Tuple.Create(" href=\"", 4061), Tuple.Create("\"", 4084)
, Tuple.Create(Tuple.Create("", 4068), Tuple.Create<System.Object, System.Int32>(file.Url
, 4068), false)
);

WriteLiteral(">查看详情</a>\r\n                                    </div>\r\n                         " +
"       </div>\r\n                            </div>\r\n                        </div>\r\n");

            
            #line 75 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                    }
                    else if (c.IMMessageType == IMMessageType.LocationMessage)
                    {
                        var file = XmlUtil.Deserialize(typeof(CrmImLocationMsgInfo), c.Content) as CrmImLocationMsgInfo;

            
            #line default
            #line hidden
WriteLiteral("                        <div>\r\n                            <p");

WriteLiteral(" style=\"padding: 10px;\"");

WriteLiteral(">");

            
            #line 83 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                                  Write(file.Label);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n                            <div");

WriteAttribute("map-container", Tuple.Create(" map-container=\"", 4678), Tuple.Create("\"", 4712)
, Tuple.Create(Tuple.Create("", 4694), Tuple.Create<System.Object, System.Int32>(ViewBag.PageIndex, 4694), false)
);

WriteAttribute("id", Tuple.Create(" id=\"", 4713), Tuple.Create("\"", 4739)
, Tuple.Create(Tuple.Create("", 4718), Tuple.Create("map_small_", 4718), true)
, Tuple.Create(Tuple.Create("", 4728), Tuple.Create<System.Object, System.Int32>(c.ID, 4728), false)
);

WriteAttribute("location_x", Tuple.Create(" location_x=\"", 4740), Tuple.Create("\"", 4780)
, Tuple.Create(Tuple.Create("", 4753), Tuple.Create<System.Object, System.Int32>(file.Location_X, 4753), false)
);

WriteAttribute("location_y", Tuple.Create(" location_y=\"", 4781), Tuple.Create("\"", 4821)
, Tuple.Create(Tuple.Create("", 4794), Tuple.Create<System.Object, System.Int32>(file.Location_Y, 4794), false)
);

WriteAttribute("scale", Tuple.Create(" scale=\"", 4822), Tuple.Create("\"", 4852)
, Tuple.Create(Tuple.Create("", 4830), Tuple.Create<System.Object, System.Int32>(file.Scale, 4830), false)
);

WriteAttribute("label", Tuple.Create(" label=\"", 4853), Tuple.Create("\"", 4883)
, Tuple.Create(Tuple.Create("", 4861), Tuple.Create<System.Object, System.Int32>(file.Label, 4861), false)
);

WriteLiteral(" style=\"width: 100%;height: 150px;\"");

WriteLiteral("></div>\r\n                        </div>\r\n");

            
            #line 90 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                    }
                    else if (c.IMMessageType == IMMessageType.VoiceMessage)
                    {
                        var file = XmlUtil.Deserialize(typeof(CrmImFileMsgInfo), c.Content) as CrmImFileMsgInfo;
                        var filepath = ResourceRef.Url("~" + file.FileAddressUrl);

            
            #line default
            #line hidden
WriteLiteral("                        <div");

WriteLiteral(" class=\"jplayer-voicePlay\"");

WriteAttribute("filepath", Tuple.Create(" filepath=\"", 5606), Tuple.Create("\"", 5630)
, Tuple.Create(Tuple.Create("", 5617), Tuple.Create<System.Object, System.Int32>(filepath
, 5617), false)
);

WriteLiteral(">\r\n                            <i");

WriteLiteral(" class=\"crmim_voice_gray\"");

WriteLiteral("></i>\r\n                        </div>\r\n");

            
            #line 94 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
                    }

            
            #line default
            #line hidden
WriteLiteral("                </div>\r\n            </div>\r\n            <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n        </div>\r\n");

            
            #line 98 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
}
if (BootsrapClientControlHelper.ShowMorePage(ViewBag.PageIndex, ViewBag.PageSize, ViewBag.Total))
{

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" custom_page=\"true\"");

WriteLiteral(" class=\"datalist-more\"");

WriteAttribute("custom_pageindex", Tuple.Create(" custom_pageindex=\"", 6027), Tuple.Create("\"", 6070)
, Tuple.Create(Tuple.Create("", 6046), Tuple.Create<System.Object, System.Int32>(ViewBag.PageIndex+1, 6046), false)
);

WriteLiteral(">更多</div>\r\n");

            
            #line 100 "F:\CRM代码21.0\代码21.0\V21.1_Dev\ZalvoLio.WebMobile-CHN\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateChatLog.cshtml"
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
