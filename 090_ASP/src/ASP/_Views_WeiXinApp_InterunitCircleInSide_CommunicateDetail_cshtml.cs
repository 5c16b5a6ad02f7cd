#pragma warning disable 1591

namespace ASP
{
    using System;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Security.Cryptography.X509Certificates;
	using System.Web;
	using System.Web.Mvc;
	using System.Web.Mvc.Ajax;
	using System.Web.Mvc.Html;
	using System.Web.Mvc.Routing;
	using System.Web.Routing;
	using System.Web.Security;
	using System.Web.UI;
	using ZalvoLio.Business.BBS;
	using ZalvoLio.Business.MyTask;
	using ZalvoLio.Business.SystemManage;
	using ZalvoLio.Common.Web;
	using ZalvoLio.Common.UIControls;
	using ZalvoLio.Frame.Const;
	
	#line 4 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
	using ZalvoLio.Model;
	
	#line default
	#line hidden
	using ZalvoLio.PubBusiness.Comment;
	using ZalvoLio.PubBusiness.CoObject;
	using ZalvoLio.PubBusiness.CommonBusiness;
	using ZalvoLio.PubBusiness.Configuration;
	using ZalvoLio.PubBusiness.ProductModules;
	using ZalvoLio.PubBusiness.RightManage;
	using ZalvoLio.PubBusiness.Template;
	using ZalvoLio.PubBusiness.TreeManage;
	using ZalvoLio.PubBusiness.UserFavorite;
	
	#line 6 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
	using ZalvoLio.Business.WeiXinManage;
	
	#line default
	#line hidden
	using ZalvoLio.Plugin.LorleVik;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
	[System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/CommunicateDetail.cshtml")]
	public class _Views_WeiXinApp_InterunitCircleInSide_CommunicateDetail_cshtml : System.Web.Mvc.WebViewPage<CommunicateInfo>
	{
        public _Views_WeiXinApp_InterunitCircleInSide_CommunicateDetail_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

	
	#line 1 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
  
    ViewBag.Title = "沟通详情";
    Layout = ViewBag.Layout;
    var modules = ModuleValidateManager.Instance.ModulesOfHasRight(WebCurrentUserInfo.CurrentUserInfo.TypeID);


	
	#line default
	#line hidden
WriteLiteral("\r\n\r\n");

DefineSection("Style", () => {

WriteLiteral("\r\n\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .head-creatorname {\r\n            font-size: 14px;\r\n        }\r\n\r\n        .group-ch" +
"at, .communicator-manage {\r\n            color: #4e8cf4;\r\n            padding: 5px" +
" 5px;\r\n        }\r\n\r\n        .communicator-manage {\r\n            margin-left: 15p" +
"x;\r\n        }\r\n\r\n        .group-chat {\r\n            margin-left: 5px;\r\n        }" +
"\r\n\r\n        label {\r\n            font-weight: normal;\r\n        }\r\n\r\n        .comm" +
"unicate-progress {\r\n        }\r\n\r\n            .communicate-progress .progress-ti" +
"tle {\r\n                height: 40px;\r\n                line-height: 40px;\r\n        " +
"    }\r\n\r\n                .communicate-progress .progress-title .left {\r\n          " +
"          margin-right: 50px;\r\n                    margin-left: 15px;\r\n             " +
"   }\r\n\r\n                .communicate-progress .progress-title .right {\r\n           " +
"         width: 50px;\r\n                    float: right;\r\n                    color: #" +
"4e8cf4;\r\n                    font-size: 18px;\r\n                }\r\n\r\n            .com" +
"municate-progress .progress-tab {\r\n                line-height: 30px;\r\n              " +
"  border-bottom: 1px solid #4e8cf4;\r\n                border-top: 1px solid #4e8cf4;\r\n " +
"               text-align: center;\r\n            }\r\n\r\n                .communicate" +
"-progress .progress-tab .left {\r\n                    float: left;\r\n                 " +
"   width: 50%;\r\n                }\r\n\r\n                .communicate-progress .progres" +
"s-tab .right {\r\n                    float: right;\r\n                    width: 50%;\r\n  " +
"              }\r\n\r\n                .communicate-progress .progress-tab .selected {" +
"\r\n                    background-color: #4e8cf4;\r\n                    color: #FFFFF" +
"F;\r\n                }\r\n\r\n            .communicate-progress .progress-message {\r\n     " +
"           text-align: center;\r\n                padding-top: 20px;\r\n            }" +
"\r\n\r\n            .communicate-progress .progress-message-hide {\r\n                d" +
"isplay: none;\r\n            }\r\n\r\n            .communicate-progress .progress-messag" +
"e a {\r\n                background-color: #4c8bf4;\r\n                padding: 10px 15" +
"px;\r\n                color: #FFFFFF !important;\r\n                border-radius: 5px" +
";\r\n                font-size: 14px;\r\n            }\r\n\r\n                .communicate" +
"-progress .progress-message a .right {\r\n                    color: #FFFFFF;\r\n     " +
"               font-size: 14px;\r\n                    padding-left: 5px;\r\n          " +
"      }\r\n\r\n                .communicate-progress .progress-message a .left {\r\n  " +
"                  color: #FFFFFF;\r\n                    font-size: 18px;\r\n             " +
"       padding-right: 5px;\r\n                }\r\n\r\n            .communicate-progress " +
".progress-list {\r\n                padding: 20px 15px;\r\n            }\r\n\r\n           " +
" .communicate-progress .chat-log {\r\n                padding: 10px;\r\n            }\r\n\r\n " +
"           .communicate-progress .progress-list .progress-date {\r\n                p" +
"osition: relative;\r\n                border-left: 1px solid #4c8bf4;\r\n                pad" +
"ding-bottom: 10px;\r\n            }\r\n\r\n                .communicate-progress .progress-" +
"list .progress-date .start {\r\n                    width: 14px;\r\n                    he" +
"ight: 14px;\r\n                    border-radius: 7px;\r\n                    background-co" +
"lor: #FFFFFF;\r\n                    border: 1px solid #4c8bf4;\r\n                    positi" +
"on: absolute;\r\n                    left: -8px;\r\n                    line-height: 14px;\r\n " +
"               }\r\n\r\n                    .communicate-progress .progress-list .progre" +
"ss-date .start span {\r\n                        display: block;\r\n                     " +
"   height: 10px;\r\n                        width: 10px;\r\n                        border-" +
"radius: 5px;\r\n                        background-color: #4c8bf4;\r\n                     " +
"   margin: 0 auto;\r\n                        margin-top: 1px;\r\n                    }\r\n\r" +
"\n                .communicate-progress .progress-list .progress-date .date {\r\n      " +
"              left: 15px;\r\n                    font-size: 14px;\r\n                    f" +
"ont-weight: bold;\r\n                    color: #33569f;\r\n                    position" +
": absolute;\r\n                    top: -2px;\r\n                }\r\n\r\n            .commun" +
"icate-progress .progress-list .progress-detail {\r\n                border-left: 1px sol" +
"id #4c8bf4;\r\n                padding: 0 0 15px 0;\r\n            }\r\n\r\n                ." +
"communicate-progress .progress-list .progress-detail .left {\r\n                     " +
"   position: relative;\r\n                    float: left;\r\n                    width: 10" +
"0px;\r\n                }\r\n\r\n                .communicate-progress .progress-list .pro" +
"gress-detail .right {\r\n                    margin-left: 100px;\r\n                }\r\n\r\n   " +
"             .communicate-progress .progress-list .progress-detail .left .creator {\r\n " +
"                       padding-left: 15px;\r\n                    display: inline-block;\r" +
"\n                    width: 90px;\r\n                }\r\n\r\n                .communicate" +
"-progress .progress-list .progress-detail .left .start {\r\n                    posit" +
"ion: absolute;\r\n                    width: 7px;\r\n                    height: 7px;\r\n      " +
"              border-radius: 10px;\r\n                    background-color: #FFFFFF;\r\n   " +
"                 border: 1px solid #4c8bf4;\r\n                    left: -4px;\r\n                " +
"    top: 8px;\r\n                }\r\n\r\n        .co-detail-more {\r\n            border-bot" +
"tom: none;\r\n        }\r\n\r\n        .chat-self, .chat-other {\r\n            padding: 15px" +
" 0;\r\n        }\r\n\r\n            .chat-self .head-picture {\r\n                float: rig" +
"ht;\r\n                width: 50px;\r\n            }\r\n\r\n            .chat-self .log {\r\n" +
"                margin-right: 60px;\r\n                text-align: right;\r\n           " +
" }\r\n\r\n                .chat-self .log .content {\r\n                    padding: 10p" +
"x;\r\n                    border-radius: 5px;\r\n                    background-color: #f" +
"3faff;\r\n                }\r\n\r\n            .chat-other .head-picture {\r\n             " +
"   float: left;\r\n                width: 50px;\r\n            }\r\n\r\n            .chat-o" +
"ther .log {\r\n                margin-left: 60px;\r\n            }\r\n\r\n                .c" +
"hat-other .log .content {\r\n                    padding: 10px;\r\n                    " +
"border-radius: 5px;\r\n                    background-color: #EEEEEE;\r\n               " +
" }\r\n\r\n        .communicate-progress .progress-list .progress-detail .right .progres" +
"s-object {\r\n            padding-bottom: 5px;\r\n        }\r\n\r\n            .communica" +
"te-progress .progress-list .progress-detail .right .progress-object span {\r\n        " +
"        padding: 5px 15px;\r\n                color: #FFFFFF;\r\n            }\r\n\r\n        " +
"    .communicate-progress .progress-list .progress-detail .right .progress-object" +
" .Schedule {\r\n                background-color: #ee9568;\r\n            }\r\n\r\n           " +
" .communicate-progress .progress-list .progress-detail .right .progress-object " +
".SalesTask {\r\n                background-color: #6fd793;\r\n            }\r\n\r\n            " +
".communicate-progress .progress-list .progress-detail .right .progress-object ." +
"Service {\r\n                background-color: #f29d9e;\r\n            }\r\n\r\n        .co" +
"mmunicate-progress .progress-list .progress-detail .right .subject {\r\n           " +
" padding-bottom: 5px;\r\n        }\r\n\r\n        .communicate-status-communicating, .commu" +
"nicate-status-complete, .communicate-status-cancel {\r\n            width: 80px;\r\n  " +
"          border-radius: 15px;\r\n            text-align: center;\r\n        }\r\n\r\n      " +
"  .communicate-status-communicating {\r\n            background-color: #fff8eb;\r\n     " +
"       color: #ffad2c;\r\n        }\r\n\r\n        .communicate-status-complete {\r\n       " +
"     background-color: #518bf4;\r\n            color: #edf4ff;\r\n        }\r\n\r\n        ." +
"communicate-status-cancel {\r\n            background-color: #fff8eb;\r\n            co" +
"lor: #f44336;\r\n        }\r\n\r\n        .icon-guanli {\r\n            font-size: 14px;\r\n  " +
"      }\r\n\r\n        .icon-jinruqunliao {\r\n            font-size: 16px;\r\n        }\r\n " +
"   </style>\r\n\r\n");

});
WriteLiteral("\r\n");

DefineSection("Body", () => {

WriteLiteral("\r\n    <input");

WriteLiteral(" type=\"hidden\"");

WriteAttribute("value", Tuple.Create(" value=\"", 8524), Tuple.Create("\"", 8546)
            
            #line 244 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 8532), Tuple.Create<System.Object, System.Int32>(Model.GroupId
            
            #line default
            #line hidden
, 8532), false)
);

WriteLiteral(" id=\"GroupId\"");

WriteLiteral(" name=\"GroupId\"");

WriteLiteral(" />\r\n");

WriteLiteral("    ");
Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("Subject", FormFieldShowType.ReadOnly,
                        "主题", Model.Subject, false, BootsrapClientControlHelper.WeiXinDefaultLabelclassName,"detail-content-style",showClearButton:true)));

WriteLiteral("\r\n");

WriteLiteral("    ");
Write(Html.Raw(BootsrapClientControlHelper.RenderDetailHtml("Content",
                        FormFieldShowType.ReadOnly, "内容", Model.Content, false, BootsrapClientControlHelper.WeiXinDefaultLabelclassName,"detail-content-style",showClearButton:true)));

WriteLiteral("\r\n    <div");

WriteLiteral(" class=\"input-group add-row-style\"");

WriteLiteral(" style=\" border-bottom:0;\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"input-group-addon detail-one-input-group-addon\"");

WriteLiteral(">参与人</div>\r\n        <div");

WriteLiteral(" style=\" text-align:right;\"");

WriteLiteral(" class=\"detail-two-form-control\"");

WriteLiteral(">\r\n");

            
            #line 254 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
             if (ViewBag.IsSelf)
            {

            
            #line default
            #line hidden
WriteLiteral("                <span");

WriteLiteral(" class=\"communicator-manage\"");

WriteLiteral("><span");

WriteLiteral(" class=\"iconfont icon-guanli\"");

WriteLiteral("></span>参与人管理</span>\r\n");

            
            #line 256 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("            ");

            
            #line 257 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
             if (CRMWeixinAppManager.Instance.EnabledWeiXinIM)
            {

            
            #line default
            #line hidden
WriteLiteral("                <span");

WriteLiteral(" class=\"group-chat\"");

WriteLiteral("><span");

WriteLiteral(" class=\"iconfont icon-jinruqunliao\"");

WriteLiteral("></span>群聊</span>\r\n");

            
            #line 260 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("        </div>\r\n\r\n    </div>\r\n    <div");

WriteLiteral(" style=\"padding:5px 15px 10px 90px; border-bottom: 1px solid #dddddd;\"");

WriteLiteral(">\r\n");

            
            #line 266 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
         if (Model.CommunicateEmployeeList != null && Model.CommunicateEmployeeList.Count > 0)
        {

            
            #line default
            #line hidden
            
            #line 268 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
             foreach (var item in Model.CommunicateEmployeeList)
            {
                
            
            #line default
            #line hidden
            
            #line 270 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
           Html.RenderPartial("WeiXinUser", new ViewDataDictionary 
                    {
                        {"ShowName",item.EmployeeName},
                        {"EmployeeTypeId",item.EmployeeTypeId},
                        {"ObjType",CrmBizObjectType.Opportunity},
                        {"ObjTypeId",Model.Id.ToString()},
                        {"CreatorName",Model.CreaterName},
                        {"CreateDate",Model.CreateDate.HasValue?Model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"):string.Empty},
                        {"Subject",Model.Subject},
                        {"ShowAuthor",true}
                    });

            
            #line default
            #line hidden
            
            #line 280 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                
            }

            
            #line default
            #line hidden
WriteLiteral("            <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"CommunicateEmployeeList\"");

WriteLiteral(" name=\"CommunicateEmployeeList\"");

WriteAttribute("value", Tuple.Create(" value=\"", 10456), Tuple.Create("\"", 10557)
            
            #line 281 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 10464), Tuple.Create<System.Object, System.Int32>(string.Join(";",Model.CommunicateEmployeeList.Select(e=>e.EmployeeTypeId).ToList())
            
            #line default
            #line hidden
, 10464), false)
);

WriteLiteral(" />\r\n");

            
            #line 282 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
        }

            
            #line default
            #line hidden
WriteLiteral("    </div>\r\n\r\n    <div");

WriteLiteral(" class=\"input-group add-row-style\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"input-group-addon detail-one-input-group-addon\"");

WriteLiteral(">状态</div>\r\n        <div");

WriteLiteral(" class=\"detail-two-form-control\"");

WriteLiteral(">\r\n");

            
            #line 289 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
             if (ViewBag.IsSelf)
            {

            
            #line default
            #line hidden
WriteLiteral("                <input ");

            
            #line 291 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                  Write(Html.Raw(Model.Status == CommunicateStatusType.Complete ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" type=\"radio\" name=\"CommunicateStatus\" id=\"CommunicateStatusComplete\" value=\"");

            
            #line 291 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                                                                                                                                                     Write(CommunicateStatusType.Complete);

            
            #line default
            #line hidden
WriteLiteral("\" />\r\n");

WriteLiteral("                <label");

WriteLiteral(" for=\"CommunicateStatusComplete\"");

WriteLiteral(">完成</label>\r\n");

WriteLiteral("                <input ");

            
            #line 294 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                  Write(Html.Raw(Model.Status == CommunicateStatusType.Cancel ? "checked=\"checked\"" : null));

            
            #line default
            #line hidden
WriteLiteral(" type=\"radio\" name=\"CommunicateStatus\" id=\"CommunicateStatusCancel\" value=\"");

            
            #line 294 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                                                                                                                                                   Write(CommunicateStatusType.Cancel);

            
            #line default
            #line hidden
WriteLiteral("\" />\r\n");

WriteLiteral("                <label");

WriteLiteral(" for=\"CommunicateStatusCancel\"");

WriteLiteral(">终止</label>\r\n");

            
            #line 296 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
            }
            else
            {

            
            #line default
            #line hidden
WriteLiteral("                <div");

WriteAttribute("class", Tuple.Create(" class=\"", 11451), Tuple.Create("\"", 11514)
, Tuple.Create(Tuple.Create("", 11459), Tuple.Create("communicate-status-", 11459), true)
            
            #line 299 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 11478), Tuple.Create<System.Object, System.Int32>(Model.Status.ToString().ToLower()
            
            #line default
            #line hidden
, 11478), false)
);

WriteLiteral(">\r\n");

            
            #line 300 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                    if (Model.Status == CommunicateStatusType.Cancel)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <span>终止</span>\r\n");

            
            #line 302 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                    }
                    else if (Model.Status == CommunicateStatusType.Communicating)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <span>进行中</span>\r\n");

            
            #line 305 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                    }
                    else if (Model.Status == CommunicateStatusType.Complete)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <span>完成</span>\r\n");

            
            #line 308 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                    }

            
            #line default
            #line hidden
WriteLiteral("                </div>\r\n");

            
            #line 310 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("\r\n        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" class=\"publicwithline\"");

WriteLiteral("></div>\r\n    <div");

WriteLiteral(" class=\"communicate-progress\"");

WriteLiteral(">\r\n");

            
            #line 315 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
         if (Model.Status == CommunicateStatusType.Communicating)
        {

            
            #line default
            #line hidden
WriteLiteral("            <div");

WriteLiteral(" class=\"progress-title\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" id=\"AddCommunicateProgress\"");

WriteLiteral(" class=\"right iconfont icon-handle\"");

WriteLiteral("></div>\r\n                <div");

WriteLiteral(" class=\"left\"");

WriteLiteral(">写日志进展</div>\r\n                <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n            </div>\r\n");

            
            #line 321 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
        }

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" class=\"progress-tab\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" for=\"CommunicateChatLog\"");

WriteLiteral(" class=\"right tab\"");

WriteLiteral(">聊天记录</div>\r\n            <div");

WriteLiteral(" for=\"CommunicateProgressList\"");

WriteLiteral(" class=\"left selected tab\"");

WriteLiteral(">沟通日志</div>\r\n            <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n        </div>\r\n        <div");

WriteLiteral(" id=\"ProgressMessageCountContainer\"");

WriteLiteral(" class=\"progress-message progress-message-hide\"");

WriteLiteral(">\r\n            <a>\r\n                <span");

WriteLiteral(" class=\"iconfont icon-youjian left\"");

WriteLiteral("></span>\r\n                <span");

WriteLiteral(" class=\"middle\"");

WriteLiteral("><span");

WriteLiteral(" id=\"ProgressMessageCount\"");

WriteLiteral("></span>条消息</span>\r\n                <span");

WriteLiteral(" class=\"iconfont icon-arrowright right\"");

WriteLiteral("></span>\r\n            </a>\r\n        </div>\r\n        <div");

WriteLiteral(" id=\"CommunicateProgressList\"");

WriteLiteral(" class=\"progress-list\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"datalist-more load-more-progress\"");

WriteAttribute("start-date", Tuple.Create(" start-date=\"", 13279), Tuple.Create("\"", 13318)
            
            #line 346 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 13292), Tuple.Create<System.Object, System.Int32>(ViewBag.ProgressStartDate
            
            #line default
            #line hidden
, 13292), false)
);

WriteAttribute("end-date", Tuple.Create(" end-date=\"", 13319), Tuple.Create("\"", 13354)
            
            #line 346 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 13330), Tuple.Create<System.Object, System.Int32>(ViewBag.ProgressEndDate
            
            #line default
            #line hidden
, 13330), false)
);

WriteLiteral(">更多</div>\r\n        </div>\r\n        <div");

WriteLiteral(" id=\"CommunicateChatLog\"");

WriteLiteral(" class=\"chat-log\"");

WriteLiteral("></div>\r\n    </div>\r\n    <div");

WriteLiteral(" id=\"CommunicateProgressMenuContainer\"");

WriteLiteral(" style=\"display:none;\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"statusbtn-div\"");

WriteLiteral(">\r\n            <button");

WriteLiteral(" class=\"statusbtn btn btn-default\"");

WriteAttribute("url", Tuple.Create(" url=\"", 13617), Tuple.Create("\"", 13685)
            
            #line 354 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 13623), Tuple.Create<System.Object, System.Int32>(ViewBag.CommunicateProgressOperateUrl
            
            #line default
            #line hidden
, 13623), false)
, Tuple.Create(Tuple.Create("", 13661), Tuple.Create("?communicateId=", 13661), true)
, Tuple.Create(Tuple.Create("", 13676), Tuple.Create<System.Object, System.Int32>(Model.Id
            
            #line default
            #line hidden
, 13676), false)
);

WriteLiteral(">新增沟通进展</button>\r\n        </div>\r\n");

            
            #line 356 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
         if (modules.Contains(SoftWareMoudle.CRM))
        {

            
            #line default
            #line hidden
WriteLiteral("            <div");

WriteLiteral(" class=\"statusbtn-div\"");

WriteLiteral(">\r\n                <button");

WriteLiteral(" class=\"statusbtn btn btn-default\"");

WriteAttribute("url", Tuple.Create(" url=\"", 13887), Tuple.Create("\"", 13920)
            
            #line 358 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 13893), Tuple.Create<System.Object, System.Int32>(ViewBag.ScheduleOperateUrl
            
            #line default
            #line hidden
, 13893), false)
);

WriteLiteral(">新增日程</button>\r\n            </div>\r\n");

            
            #line 360 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
        }

            
            #line default
            #line hidden
WriteLiteral("        ");

            
            #line 361 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
         if (modules.Contains(SoftWareMoudle.SalesProcess))
        {

            
            #line default
            #line hidden
WriteLiteral("            <div");

WriteLiteral(" class=\"statusbtn-div\"");

WriteLiteral(">\r\n                <button");

WriteLiteral(" class=\"statusbtn btn btn-default\"");

WriteAttribute("url", Tuple.Create(" url=\"", 14135), Tuple.Create("\"", 14169)
            
            #line 363 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 14141), Tuple.Create<System.Object, System.Int32>(ViewBag.SaelsTaskOperateUrl
            
            #line default
            #line hidden
, 14141), false)
);

WriteLiteral(">新增跟单</button>\r\n            </div>\r\n");

            
            #line 365 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
        }

            
            #line default
            #line hidden
WriteLiteral("        ");

            
            #line 366 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
         if (modules.Contains(SoftWareMoudle.Service))
        {

            
            #line default
            #line hidden
WriteLiteral("            <div");

WriteLiteral(" class=\"statusbtn-div\"");

WriteLiteral(">\r\n                <button");

WriteLiteral(" class=\"statusbtn btn btn-default\"");

WriteAttribute("url", Tuple.Create(" url=\"", 14384), Tuple.Create("\"", 14424)
            
            #line 368 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 14390), Tuple.Create<System.Object, System.Int32>(ViewBag.ServiceProgressOperateUrl
            
            #line default
            #line hidden
, 14390), false)
);

WriteLiteral(">新增服务</button>\r\n            </div>\r\n");

            
            #line 370 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
        }

            
            #line default
            #line hidden
WriteLiteral("    </div>\r\n\r\n\r\n\r\n");

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 14524), Tuple.Create("\"", 14590)
            
            #line 377 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 14530), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("bootstrap/js/bootstrap.dialog.js", true)
            
            #line default
            #line hidden
, 14530), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 14637), Tuple.Create("\"", 14701)
            
            #line 378 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 14643), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("bootstrap/js/bootstrap.page.js", true)
            
            #line default
            #line hidden
, 14643), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 14748), Tuple.Create("\"", 14813)
            
            #line 379 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 14754), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("bootstrap/js/bootstrap.image.js", true)
            
            #line default
            #line hidden
, 14754), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 14860), Tuple.Create("\"", 14914)
            
            #line 380 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 14866), Tuple.Create<System.Object, System.Int32>(ResourceRef.ResourceUrl("js/jquery.jplayer.js", true)
            
            #line default
            #line hidden
, 14866), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteAttribute("src", Tuple.Create(" src=\"", 14984), Tuple.Create("\"", 15043)
, Tuple.Create(Tuple.Create("", 14990), Tuple.Create("http://api.map.baidu.com/api?v=2.0&ak=", 14990), true)
            
            #line 381 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
, Tuple.Create(Tuple.Create("", 15028), Tuple.Create<System.Object, System.Int32>(ViewBag.MapKey
            
            #line default
            #line hidden
, 15028), false)
);

WriteLiteral("></script>\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n    //\r\n    var isFirstLoadChat = true;\r\n    //\r\n    function GetCommunicateProg" +
"ressCommentList(objectTypeID,objectType) {\r\n\r\n        var o = $(\'#comment_container" +
"_\'+objectType+\'_\' + objectTypeID);\r\n        o.html(\'\');\r\n        $.post(convertUrl(" +
"\'~/Common/GetCommentList2/\'), { \'CobjectTypeId\': objectTypeID,\'CobjectType\':object" +
"Type,\'isListStyle\':true,\'sourceType\':\'");

            
            #line 393 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                            Write(AppType.WeiXin);

            
            #line default
            #line hidden
WriteLiteral("\' }, function (reply) {\r\n\r\n            o.html(reply);\r\n            //\r\n            if ($(\'#comm" +
"entTotal_\'+objectType+\'_\' + objectTypeID).length > 0)\r\n                $(\'#comment_co" +
"unt_\'+objectType+\'_\' + objectTypeID).html($(\'#commentTotal_\'+objectType+\'_\' + objectTyp" +
"eID).val());\r\n            else\r\n                $(\'#comment_count_\'+objectType+\'_" +
"\' + objectTypeID).html(\'0\');\r\n\r\n            //\r\n\r\n            if (o.find(\'.reply-dat" +
"a\').length > 0)\r\n                o.show();\r\n            else\r\n                o.hide()" +
";\r\n        });\r\n    }\r\n    //\r\n    function GetCommunicateMessageCount() {\r\n\r\n        " +
"var o = $(\'#ProgressMessageCount\');\r\n\r\n        $.post(convertUrl(\'~/WeiXinApp_Inter" +
"unitCircleInSide/GetCommunicateMessageCount/\'), { \'communicateId\': \'");

            
            #line 418 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                   Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\' }, function (res) {\r\n\r\n            if (res.error) {\r\n\r\n                o.html(res.e" +
"rror.message);\r\n\r\n            }\r\n            else {\r\n                var count = res.valu" +
"e.MessageCount;\r\n                if (count > 0) {\r\n\r\n                    $(\'#ProgressMessa" +
"geCountContainer\').removeClass(\'progress-message-hide\');\r\n\r\n                    o.html(co" +
"unt);\r\n\r\n                }\r\n                else{\r\n\r\n                    $(\'#ProgressMessageCountContainer\').addClass(\'progress-message-hide\');" +
"\r\n\r\n                }\r\n\r\n            }\r\n\r\n        },\'json\');\r\n    }\r\n\r\n    function getCommunic" +
"ateProgressList(startDate, endDate, isFirstLoad) {\r\n\r\n        $(\'.load-more-progress" +
"\').replaceWith(\'<div class=\"co-detail-more data-loading load-more-progress\" style=\"\"></" +
"div>\');\r\n        $.post(\'");

            
            #line 448 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
           Write(ResourceRef.Url("~/WeiXinApp_InterunitCircleInSide/GetCommunicateProgressList/"));

            
            #line default
            #line hidden
WriteLiteral("\', { \'StartDate\': startDate, \'EndDate\': endDate, \'CommunicateId\': \'");

            
            #line 448 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                                                                                                                                               Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\', \'IsFirstLoad\': isFirstLoad }, function (res) {\r\n\r\n            if(isFirstLoad){" +
"\r\n\r\n                $(\'#CommunicateProgressList\').html(res);\r\n\r\n            }\r\n          " +
"  else{\r\n\r\n                $(\'.load-more-progress\').replaceWith(res);\r\n\r\n            }\r\n\r\n " +
"           $(\'[evaluate-container=\"true\"]\').each(function (item, index) {\r\n\r\n           " +
"     var typeId = $(this).attr(\'type-id\'),objectType=$(this).attr(\'progress-object\');\r" +
"\n                $.bootstrap.getObjectEvaluateRecord(typeId, objectType, \'evaluate_c" +
"ontainer_\'+objectType+\'_\' + typeId);\r\n\r\n            });\r\n\r\n\r\n            $(\'[comment-cont" +
"ainer=\"true\"]\').each(function (item, index) {\r\n\r\n                var typeId = $(this" +
").attr(\'type-id\'),objectType=$(this).attr(\'progress-object\');\r\n                GetCommun" +
"icateProgressCommentList(typeId,objectType);\r\n\r\n                $(\'div\').undelegate(\'[custom_replyparent=\"\' + objectType + \'_\' + typeId + \'_0\"]\', \'click\').delegate(\'[cus" +
"tom_replyparent=\"\' + objectType + \'_\' + typeId + \'_0\"]\', \'click\', function (e) {\r\n        " +
"            e.stopPropagation();\r\n                    var replyparentcreatortypeid = " +
"$(this).attr(\'custom_replyparentcreatortypeid\');\r\n                    var thisid = $(t" +
"his).attr(\'id\');\r\n\r\n                    if (replyparentcreatortypeid == globalConfig." +
"currentUserID) {\r\n                        $.bootstrap.dialog.open({\r\n                " +
"            title: \'提示\',\r\n                            html: \'您是否要删除这条批注？\',\r\n    " +
"                        buttons: [\r\n                                {\r\n                  " +
"                  text: \'确定\',\r\n                                    event: function () {" +
"\r\n                                        var parm = thisid.split(\'_\');\r\n                " +
"                        $.bootstrap.removeComment(parm[1], parm[2], function () {\r\n " +
"                                           GetCommunicateProgressCommentList(typeId," +
" objectType);\r\n                                        });\r\n                            " +
"        }\r\n                                },\r\n                                {\r\n          " +
"                          text: \'关闭\',\r\n                                    event: functio" +
"n () {\r\n                                        $.bootstrap.dialog.close();\r\n           " +
"                         }\r\n                                }\r\n                        " +
"    ]\r\n                        });\r\n                    }\r\n                    e" +
"lse {\r\n                        $.bootstrap.addComment(objectType, typeId, \'0\', undefi" +
"ned, undefined, GetCommunicateProgressCommentList, replyparentcreatortypeid);\r\n      " +
"              }\r\n                });\r\n            });\r\n\r\n        });\r\n\r\n\r\n    }\r\n\r" +
"\n    function getCommunicateChatLogFilter() {\r\n\r\n        var filter = {};\r\n       " +
" filter.OtherTypeID = $(\'#GroupId\').val();\r\n\r\n        return filter;\r\n\r\n    }\r\n\r\n    //百度" +
"地图初始化\r\n    var mapInit = function (mapId, Location_X, Location_Y, Scale, Label" +
") {\r\n        // 百度地图API功能\r\n        var map = new BMap.Map(mapId, { enableMapClick:" +
" false });// 创建Map实例\r\n        var point = new BMap.Point(Location_Y, Location_X);" +
"\r\n        map.centerAndZoom(point, Scale);\r\n        map.disableScrollWheelZoom(true" +
");\r\n        map.disableDragging();     //禁止拖拽\r\n\r\n        //坐标转换完之后的回调函数" +
"\r\n        translateCallback = function (data) {\r\n            if (data.status === 0" +
") {\r\n                var marker = new BMap.Marker(data.points[0]);// 创建标注\r\n           " +
"     map.addOverlay(marker);               // 将标注添加到地图中\r\n                marker." +
"setAnimation(BMAP_ANIMATION_BOUNCE); //跳动的动画\r\n                map.setCenter(data.po" +
"ints[0]);\r\n\r\n                function showInfo(e) {\r\n                    var address " +
"= convertUrl(\'~/CrmIm/IMOpenBaiduMap/\')\r\n                    var param = \"?Location_X" +
"=\" + Location_X;\r\n                    param = param + \"&Location_Y=\" + Location_Y;\r\n   " +
"                 param = param + \"&Scale=\" + Scale;\r\n                    param = param" +
" + \"&Label=\" + Label;\r\n                    param = param + \"&MapKey=");

            
            #line 522 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                             Write(ViewBag.MapKey);

            
            #line default
            #line hidden
WriteLiteral("\";\r\n\r\n                    location.href=address+param;\r\n\r\n                    return" +
";\r\n                }\r\n                map.addEventListener(\"click\", showInfo);\r\n       " +
"     }\r\n        }\r\n\r\n        var convertor = new BMap.Convertor();\r\n        var poin" +
"tArr = [];\r\n        pointArr.push(point);\r\n        convertor.translate(pointArr, 3, 5" +
", translateCallback);\r\n    }\r\n    //\r\n    function getCommunicateChatLog() {\r\n\r\n       " +
" if (isFirstLoadChat) {\r\n\r\n            $(\'#CommunicateChatLog\').page(\'on\', {\r\n        " +
"        url: \'");

            
            #line 541 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
             Write(ResourceRef.Url("~/WeiXinApp_InterunitCircleInSide/GetCommunicateChatLog/"));

            
            #line default
            #line hidden
WriteLiteral(@"',
                param: getCommunicateChatLogFilter(),
                onsuccess: function (pageIndex) {

                    $('[map-container=""'+pageIndex+'""]').each(function(index,item){

                        mapInit($(this).attr('id'),$(this).attr('location_x'),$(this).attr('location_y'),$(this).attr('scale'),$(this).attr('label'));

                    });

                    $.bootstrap.dialog.closeloading();
                },
                onbefore: function () {
                    $.bootstrap.dialog.loading();
                }
            });

        }
        else {

            $('#CommunicateChatLog').page('reload', getCommunicateChatLogFilter());

        }

        isFirstLoadChat = false;

    }

    function createGroup(userIds,groupName){

        $.weiXin.openChat({
            userIds: userIds,
            groupName: groupName,
            callback: function (chat) {

                $('#GroupId').val(chat.chat_id)

                $.post(convertUrl('~/WeiXinApp_InterunitCircleInSide/ModifyCommunicateGroupId/'), { 'communicateId': '");

            
            #line 574 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                                          Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("', \'chatId\': chat.chat_id}, function (res) {\r\n\r\n                    if (res.error" +
") {\r\n\r\n                        $.bootstrap.dialog.open({ html: res.error.message, titl" +
"e: \'操作错误\' });\r\n\r\n                    }\r\n\r\n                }, \'json\');\r\n\r\n            }\r\n      " +
"  });\r\n\r\n    }\r\n\r\n    function goGroupChat(){\r\n\r\n        var groupId = $(\'#GroupId\').val" +
"(), userIds = [], groupName = \'");

            
            #line 592 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                           Write(Html.Raw(HttpUtility.JavaScriptStringEncode(Model.Subject)));

            
            #line default
            #line hidden
WriteLiteral("\';\r\n\r\n        if ($.isEmpty(groupId, false)) {\r\n            var employeeList=[];\r" +
"\n");

            
            #line 595 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
             if (Model.CommunicateEmployeeList != null && Model.CommunicateEmployeeList.Count > 0)
            {
                
            
            #line default
            #line hidden
            
            #line 597 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                 foreach (var item in Model.CommunicateEmployeeList)
                {

            
            #line default
            #line hidden
WriteLiteral("                    ");

WriteLiteral("\r\n            employeeList.push({\'Value\':\'");

            
            #line 599 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                   Write(item.EmployeeTypeId);

            
            #line default
            #line hidden
WriteLiteral("\',\'Text\':\'");

            
            #line 599 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                 Write(Html.Raw(HttpUtility.JavaScriptStringEncode(item.EmployeeName)));

            
            #line default
            #line hidden
WriteLiteral("\'});\r\n            ");

WriteLiteral("\r\n");

            
            #line 599 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                                                                                    
                }
            
            #line default
            #line hidden
            
            #line 600 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("\r\n            $.bootstrap.dialog.loading();\r\n            $.post(convertUrl(\'~/Sy" +
"stemManage/CheckIsSyncWeiXin/\'), { \'employees\': $.JSON.encode(employeeList)}, functi" +
"on (res) {\r\n                $.bootstrap.dialog.closeloading();\r\n                if " +
"(res.error) {\r\n\r\n                    $.bootstrap.dialog.open({ html: res.error.messa" +
"ge, title: \'操作错误\' });\r\n\r\n                }\r\n                else{\r\n                   " +
" //已同步到微信的职员 和 未同步到微信的职员\r\n                    var fail=res.value.Fail,su" +
"ccess=res.value.Success;\r\n\r\n\r\n                    if(success!=null&&success.length" +
">0){\r\n\r\n                        for(var i=0;i<success.length;i++){\r\n\r\n               " +
"             userIds.push(success[i].Value);\r\n\r\n                        }\r\n\r\n          " +
"              if(fail!=null&&fail.length>0){\r\n\r\n                            var error=" +
"[];\r\n                            for(var i=0;i<fail.length;i++){\r\n\r\n                   " +
"             error.push(fail[i].Text);\r\n\r\n                            }\r\n\r\n             " +
"               $.bootstrap.dialog.open({\r\n                                title: \'提示\'," +
"\r\n                                html: \'已经过滤掉未同步到微信通讯录中的职员：\'+error.j" +
"oin(\',\'),\r\n                                buttons: [\r\n                                 " +
"   {\r\n                                        text: \'确定\',\r\n                               " +
"         event: function () {\r\n\r\n                                            createGroup(" +
"userIds.join(\';\'),groupName);\r\n                                            $.bootstrap." +
"dialog.close();\r\n\r\n                                        }\r\n                           " +
"         }\r\n                                ]\r\n                            });\r\n\r\n     " +
"                   }\r\n                        else{\r\n\r\n                            cr" +
"eateGroup(userIds.join(\';\'),groupName);\r\n                        }\r\n\r\n                    }\r" +
"\n                    else{\r\n\r\n                        $.bootstrap.dialog.open({ html" +
": \'参与人都未同步到微信通讯录，不能进行群聊。\', title: \'操作错误\' });\r\n\r\n                    }" +
"\r\n                }\r\n\r\n            }, \'json\');\r\n\r\n        }\r\n        else {\r\n\r\n   " +
"         //\r\n            wx.invoke(\'enterEnterpriseChat\',{\r\n                \'chatType" +
"\':\'group\',\r\n                \'chatId\':groupId\r\n            },function(res){\r\n\r\n      " +
"          if(res.err_msg==\'enterEnterpriseChat:ok\'){\r\n\r\n\r\n                }\r\n         " +
"       else{\r\n\r\n                    $.bootstrap.dialog.open({ html: \'进入群组失败。\', title" +
": \'操作错误\' });\r\n\r\n                }\r\n\r\n\r\n            });\r\n\r\n        }\r\n\r\n\r\n    }\r\n\r\n\r\n   " +
" $(function () {\r\n\r\n        $(\'#jPlayer\').jPlayer({\r\n            supplied: \'m4a,mp3" +
"\',\r\n            swfPath: \'");

            
            #line 673 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                Write(ResourceRef.ResourceUrl("/swf",true));

            
            #line default
            #line hidden
WriteLiteral("\'\r\n        });\r\n\r\n        $(\'#CommunicateChatLog\').delegate(\'.jplayer-voicePlay\', " +
"\'click\', function () {\r\n\r\n            stopVoiceGif=function(obj) {\r\n                obj" +
".find(\"i\").css(\"background\",\"url(\"+convertUrl(\"~/Resources/imgs/weixinicon.png\")+\") 0" +
" -2427px\");\r\n                obj.removeClass(\"crmim-jplayer-playing\");\r\n            }" +
"\r\n\r\n            var playingClassStr=\"crmim-jplayer-playing\";\r\n            stopVoice" +
"Gif($(\".\"+playingClassStr));\r\n\r\n            var voicePlayGif= convertUrl(\"~/Resource" +
"s/imgs/voicePlay.gif\");\r\n\r\n            $(this).find(\"i\").css(\"background\",\"url(\"+voiceP" +
"layGif+\")\");\r\n\r\n            $(this).addClass(playingClassStr);\r\n\r\n            var file" +
" = $(this).attr(\'filePath\');\r\n            $(\'#jPlayer\').jPlayer(\'setMedia\', {\r\n        " +
"        mp3: file\r\n            }).jPlayer(\'play\', 0);\r\n\r\n            $(\"#jPlayer\").bin" +
"d($.jPlayer.event.ended +\".\"+playingClassStr, function(event) { // Using \".jp-repeat" +
"\" namespace so we can\r\n                var obj=$(\".crmim-jplayer-playing\");\r\n        " +
"        stopVoiceGif(obj);\r\n            });\r\n\r\n        });\r\n\r\n        $(\'#CommunicateC" +
"hatLog\').delegate(\'[img-preview=\"true\"]\', \'click\', function () {\r\n\r\n            var im" +
"gs = [];\r\n            $(\'[img-preview=\"true\"]\').each(function () {\r\n\r\n                " +
"imgs.push($(this).attr(\"fullsrc\"));\r\n\r\n            });\r\n\r\n            $.weiXin.previe" +
"wImage({\r\n                current: $(this).attr(\"fullsrc\"),\r\n                urls: im" +
"gs\r\n            })\r\n\r\n\r\n        });\r\n        //\r\n        getCommunicateProgressList(\'");

            
            #line 703 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                Write(ViewBag.ProgressStartDate);

            
            #line default
            #line hidden
WriteLiteral("\', \'");

            
            #line 703 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                                  Write(ViewBag.ProgressEndDate);

            
            #line default
            #line hidden
WriteLiteral("\', true);\r\n\r\n        $(\'.group-chat\').click(function () {\r\n\r\n            goGroupChat" +
"();\r\n\r\n        });\r\n        //\r\n        $(\'.communicator-manage\').click(function () {" +
"\r\n\r\n            $.bootstrap.replaceGoUrl(\'");

            
            #line 714 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                 Write(ViewBag.CommunicateEmployeeUrl);

            
            #line default
            #line hidden
WriteLiteral("?communicateId=");

            
            #line 714 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                                       Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\'+\'&_\'+Math.random());\r\n\r\n        });\r\n        //\r\n        $(\'#CommunicateProgressLis" +
"t\').delegate(\'.load-more-progress\', \'click\', function () {\r\n\r\n            var startDate =" +
" $(this).attr(\'start-date\'), endDate = $(this).attr(\'end-date\');\r\n\r\n            getCommuni" +
"cateProgressList(startDate, endDate, false);\r\n\r\n        });\r\n        //\r\n        $(\'.pr" +
"ogress-tab .tab\').click(function () {\r\n\r\n            var o = $(this).attr(\'for\');\r\n  " +
"          if (!$(this).hasClass(\'selected\')) {\r\n\r\n                $(\'.progress-tab .tab\')" +
".removeClass(\'selected\');\r\n                $(this).addClass(\'selected\');\r\n\r\n            " +
"    if (o == \'CommunicateProgressList\') {\r\n\r\n\r\n                    $(\'#CommunicateChatLo" +
"g\').hide();\r\n                    $(\'#\' + o).show();\r\n                    getCommuni" +
"cateProgressList(\'");

            
            #line 745 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                    Write(ViewBag.ProgressStartDate);

            
            #line default
            #line hidden
WriteLiteral("\', \'");

            
            #line 745 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                                          Write(ViewBag.ProgressEndDate);

            
            #line default
            #line hidden
WriteLiteral("\', true);\r\n\r\n                }\r\n                else {\r\n\r\n                    $" +
"(\'#CommunicateProgressList\').hide();\r\n                    $(\'#\' + o).show();\r\n       " +
"             getCommunicateChatLog();\r\n\r\n                }\r\n\r\n            }\r\n\r\n        }" +
");\r\n        //\r\n        $(\'#AddCommunicateProgress\').click(function () {\r\n\r\n            " +
"var isInSide=");

            
            #line 758 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                  Write(ViewBag.IsInSide.ToString().ToLower());

            
            #line default
            #line hidden
WriteLiteral(";\r\n\r\n            if(isInSide){\r\n\r\n                $.bootstrap.dialog.open({\r\n  " +
"                  title: \'请选择操作\',\r\n                    html: [\'<div id=\"Communicat" +
"eProgressMenu\">\',$(\'#CommunicateProgressMenuContainer\').html(),\'</div>\'].join(\'" +
"\'),\r\n                    onShownModal: function () {\r\n\r\n                        $(\'" +
"#CommunicateProgressMenu\').delegate(\'.statusbtn-div button\',\'click\',function(){\r\n\r\n    " +
"                        $.bootstrap.replaceGoUrl($(this).attr(\'url\')+\'&_\'+Math.rand" +
"om());\r\n\r\n                        });\r\n\r\n                    },\r\n                    o" +
"nHiddenModal:function(){\r\n\r\n                        $(\'#CommunicateProgressMenu\').unde" +
"legate();\r\n\r\n                    }\r\n                });\r\n\r\n            }\r\n            else" +
"{\r\n                $.bootstrap.replaceGoUrl(\'");

            
            #line 802 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                     Write(ViewBag.CommunicateProgressOperateUrl);

            
            #line default
            #line hidden
WriteLiteral("?communicateId=");

            
            #line 802 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                                               Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\'+\'&_\'+Math.random());\r\n\r\n            }\r\n\r\n        });\r\n        //\r\n        $(\'[na" +
"me=\"CommunicateStatus\"]\').click(function () {\r\n\r\n            $.bootstrap.dialog.loadin" +
"g();\r\n            $.post(convertUrl(\'~/WeiXinApp_InterunitCircleInSide/ModifyCommunica" +
"teStaus/\'), { \'communicateId\': \'");

            
            #line 813 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                             Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\', \'status\': $(this).val() }, function (res) {\r\n\r\n                $.bootstrap.dial" +
"og.closeloading();\r\n                if (res.error) {\r\n\r\n                    $.bootstrap" +
".dialog.open({ html: res.error.message, title: \'操作错误\' });\r\n\r\n                }\r\n\r\n        " +
"    }, \'json\');\r\n\r\n        });\r\n        $(\'.progress-message a\').click(function () {\r\n\r\n   " +
"         window.location.href = \'");

            
            #line 827 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                            Write(ViewBag.CommunicateMessageUrl);

            
            #line default
            #line hidden
WriteLiteral("?communicateId=");

            
            #line 827 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                                              Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\';\r\n\r\n        });\r\n        //\r\n        $(\'#CommunicateProgressList\').delegate(\'[evalu" +
"ate-button=\"true\"]\', \'click\', function () {\r\n\r\n            if ($(this).hasClass(\'icon-pra" +
"ise\')) {\r\n                $(this).removeClass(\'icon-praise\').addClass(\'icon-praiseoff\'" +
");\r\n            }\r\n            else if ($(this).hasClass(\'icon-praiseoff\')) {\r\n             " +
"   $(this).removeClass(\'icon-praiseoff\').addClass(\'icon-praise\');\r\n            }\r\n\r\n  " +
"          var typeId = $(this).attr(\'type-id\'),objectType=$(this).attr(\'progress-object" +
"\');\r\n            $.bootstrap.dialog.loading();\r\n            $.post(convertUrl(\'~/Comm" +
"on/SaveEvaluate/\'), { \'objectTypeID\': typeId, \'evType\': \'");

            
            #line 847 "..\..\Views\WeiXinApp_InterunitCircleInSide\CommunicateDetail.cshtml"
                                                Write(EvaluateType.Praise);

            
            #line default
            #line hidden
WriteLiteral("\', \'bizType\': objectType }, function (res) {\r\n                $.bootstrap.dialog.c" +
"loseloading();\r\n                if (res.error) {\r\n\r\n                    $.bootstrap.d" +
"ialog.open({ html: res.error.message, title: \'操作错误\' });\r\n\r\n                }\r\n               " +
" else {\r\n\r\n                    $(\'#evaluate_count_\'+objectType+\'_\' + typeId).html(res." +
"value.PraiseEvaluateCount);\r\n\r\n                    $.bootstrap.getObjectEvaluateRecord(" +
"typeId, objectType, \'evaluate_container_\'+objectType+\'_\' + typeId);\r\n                }\r\n" +
"            }, \'json\');\r\n\r\n        });\r\n\r\n        $(\'#CommunicateProgressList\').delegate" +
"(\'[comment-button=\"true\"]\', \'click\', function () {\r\n\r\n            var typeId = $(" +
"this).attr(\'type-id\'),objectType=$(this).attr(\'progress-object\');\r\n\r\n            $.bo" +
"otstrap.addComment(objectType, typeId, 0, undefined, undefined,GetCommunicateProgres" +
"sCommentList);\r\n\r\n        });\r\n        //\r\n        (function () {\r\n\r\n            var me" +
"ssage = setInterval(GetCommunicateMessageCount, 5000);\r\n\r\n            $(window).unlo" +
"ad(function () {\r\n\r\n                clearInterval(message);\r\n\r\n            });\r\n\r\n     " +
"   })();\r\n\r\n    });\r\n\r\n    </script>\r\n\r\n\r\n\r\n");

});

        }
	}
}
#pragma warning restore 1591
