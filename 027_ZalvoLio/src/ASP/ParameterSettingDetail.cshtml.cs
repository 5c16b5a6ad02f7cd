namespace ASP {
    #line 1 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using System;
    
    #line default
    #line hidden
    
    
    #line 2 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using System.IO;
    
    #line default
    #line hidden
    
    
    #line 3 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    
    #line default
    #line hidden
    
    using System.Web;
    
    #line 4 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using System.Web.Helpers;
    
    #line default
    #line hidden
    
using System.Web.Mvc;

#line 5 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
using System.Web.Mvc.Ajax;

#line default
#line hidden

#line 6 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
using System.Web.Mvc.Html;

#line default
#line hidden
    
    #line 7 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using System.Web.Routing;
    
    #line default
    #line hidden
    
    #line 8 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using System.Web.Security;
    
    #line default
    #line hidden
    
    #line 9 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using System.Web.UI;
    
    #line default
    #line hidden
    
    #line 10 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using System.Web.WebPages;
    
    #line default
    #line hidden
    
    #line 11 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using Newtonsoft.Json;
    
    #line default
    #line hidden
    
    #line 12 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    #line 13 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using ZalvoLio.Common.UIControls;
    
    #line default
    #line hidden
    
    #line 14 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    
    #line default
    #line hidden
    
    #line 15 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    
    #line default
    #line hidden
    
    #line 16 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    
    #line default
    #line hidden
    
    #line 17 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using ZalvoLio.Plugin.PublicPoolManage.AppCode.Model;
    
    #line default
    #line hidden
    
    #line 18 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using ZalvoLio.Plugin.PublicPoolManage;
    
    #line default
    #line hidden
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 20 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    using ZalvoLio.PubBusiness.Configuration;
    
    #line default
    #line hidden
    
    #line 21 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    
    #line default
    #line hidden
    
    #line 22 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"

    #line default
    #line hidden
    
    
    #line 2 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/PublicPool/ParameterSettingDetail.cshtml")]
    public class _Views_PublicPool_ParameterSettingDetail_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.PublicPoolManage.AppCode.Model.PublicSetting> {

#line 4 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    
    public _Views_PublicPool_ParameterSettingDetail_cshtml() {
    }

        public override void Execute() {
            
            #line 26 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
  
    ViewBag.Title = "参数设置";
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, UIModuleType.DialogAndMessagebox, UIModuleType.Calendar, UIModuleType.Validate, UIModuleType.ListBox, UIModuleType.Core, UIModuleType.Layout);

#line default
#line hidden
WriteLiteral("\r\n\r\n");

            
            #line 32 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
  
    DefineSection("Style", () => { 
#line default
#line hidden
WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .form {\r\n            width: 100%;\r\n        }\r\n\r\n        .tdhead {\r\n            width: 100px;\r\n            text-align: right;\r\n        }\r\n\r\n        .tdmiddle {\r\n            width: auto;\r\n        }\r\n\r\n        .tddescription {\r\n            width: auto;\r\n        }\r\n\r\n        .tdhead, .tdmiddle, .tddescription {\r\n            border-bottom: 1px solid #eee;\r\n        }\r\n\r\n        fieldset {\r\n            margin: 0;\r\n        }\r\n\r\n        .panel-body-inner {\r\n            overflow: auto;\r\n            overflow-y: scroll;\r\n        }\r\n\r\n        .tip {\r\n            background: none repeat scroll 0 0 #FFFFE2;\r\n            border: 1px solid #FCDF83;\r\n            color: #FF0000;\r\n            padding: 4px;\r\n        }\r\n    </style>\r\n");

#line 126 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    });

#line default
#line hidden
WriteLiteral("\r\n");

            
            #line 128 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
  
    DefineSection("Body", () => { 
#line default
#line hidden
WriteLiteral("\r\n\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"StyleTypeId\"");

WriteLiteral(" name=\"StyleTypeId\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1530), Tuple.Create("\"", 1556)
, Tuple.Create(Tuple.Create("", 1538), Tuple.Create<System.Object, System.Int32>(Model.StyleTypeId
, 1538), false)
);

WriteLiteral(" />\r\n        <table");

WriteLiteral(" class=\"form\"");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(">\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">主分类：</td>\r\n                <td");

WriteLiteral(" class=\"tdmiddle\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">");

#line 144 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                              Write(Model.StyleName);

#line default
#line hidden
WriteLiteral(" ");

#line 144 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                         Write(Model.IsNoSetting == true ? Html.Raw("(<span class=\"red\">还未进行参数设置，继承上级分类设置</span>)") : null);

#line default
#line hidden
WriteLiteral("</div>\r\n                </td>\r\n            </tr>\r\n            <tr>\r\n                <td");

WriteLiteral(" colspan=\"2\"");

WriteLiteral(" style=\" border-bottom:1px solid #eee;\"");

WriteLiteral(">\r\n                    <table");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(">\r\n                        <tr>\r\n                            <td");

WriteLiteral(" style=\" width:100px; text-align:right;\"");

WriteLiteral(">管理者：</td>\r\n                            <td>\r\n                                <div");

WriteLiteral(" class=\"tip\"");

WriteLiteral(" style=\"margin-right:5px;margin-bottom:4px;\"");

WriteLiteral(">\r\n                                    注：管理者拥有将客户转入公共池、回收客户权限。\r\n                                </div>\r\n                                <table");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(">\r\n                                    <tr>\r\n                                        <td");

WriteLiteral(" style=\" padding:0; padding-right:10px;\"");

WriteLiteral(">\r\n                                            <div");

WriteLiteral(" style=\" padding:0 0 5px 0;\"");

WriteLiteral(">\r\n                                                <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" employee-type=\"manager\"");

WriteLiteral(" title=\"添加管理者\"");

WriteLiteral(" id=\"AddManageEmployee\"");

WriteLiteral(">添加</a>\r\n                                                <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" employee-type=\"manager\"");

WriteLiteral(" title=\"删除管理者\"");

WriteLiteral(" id=\"DeleteManageEmployee\"");

WriteLiteral(">删除</a>\r\n                                                <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" employee-type=\"manager\"");

WriteLiteral(" title=\"清空管理者\"");

WriteLiteral(" id=\"ClearManageEmployee\"");

WriteLiteral(">清空</a>\r\n                                            </div>\r\n                                            <div");

WriteLiteral(" style=\" text-align:center;\"");

WriteLiteral(">\r\n                                                <select");

WriteLiteral(" id=\"manageEmployeeList\"");

WriteLiteral(" name=\"manageEmployeeList\"");

WriteLiteral(" multiple=\"multiple\"");

WriteLiteral(">\r\n");

#line 159 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                    
#line default
#line hidden
#line 159 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                     if (Model.ManagerList != null && Model.ManagerList.Count > 0)
                                                    {
                                                        

#line default
#line hidden
#line 161 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                         foreach (var item in Model.ManagerList)
                                                        {

#line default
#line hidden
WriteLiteral("                                                            <option");

WriteAttribute("value", Tuple.Create(" value=\"", 3885), Tuple.Create("\"", 3905)
, Tuple.Create(Tuple.Create("", 3893), Tuple.Create<System.Object, System.Int32>(item.TypeID
, 3893), false)
);

WriteLiteral(">");

#line 163 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                Write(item.Name);

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 164 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                        }
                                                    }

#line default
#line hidden
WriteLiteral("                                                </select>\r\n                                            </div>\r\n                                        </td>\r\n                                    </tr>\r\n                                </table>\r\n                            </td>\r\n                            <td");

WriteLiteral(" style=\" width:100px; text-align:right;\"");

WriteLiteral(">使用人：</td>\r\n                            <td>\r\n                                <div");

WriteLiteral(" class=\"tip\"");

WriteLiteral(" style=\"margin-right:5px;margin-bottom:4px;\"");

WriteLiteral(">\r\n                                    注：使用人可在公共池中领取客户。\r\n                                </div>\r\n                                <table");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(">\r\n                                    <tr>\r\n                                        <td");

WriteLiteral(" style=\" padding:0; padding-right:10px;\"");

WriteLiteral(">\r\n                                            <div");

WriteLiteral(" style=\" padding:0 0 5px 0;\"");

WriteLiteral(">\r\n                                                <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" employee-type=\"user\"");

WriteLiteral(" title=\"添加使用人\"");

WriteLiteral(" id=\"AddUseEmployee\"");

WriteLiteral(">添加</a>\r\n                                                <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" employee-type=\"user\"");

WriteLiteral(" title=\"删除使用人\"");

WriteLiteral(" id=\"DeleteUseEmployee\"");

WriteLiteral(">删除</a>\r\n                                                <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" employee-type=\"user\"");

WriteLiteral(" title=\"清空使用人\"");

WriteLiteral(" id=\"ClearUseEmployee\"");

WriteLiteral(">清空</a>\r\n                                            </div>\r\n                                            <div");

WriteLiteral(" style=\" text-align:center;\"");

WriteLiteral(">\r\n                                                <select");

WriteLiteral(" id=\"useEmployeeList\"");

WriteLiteral(" name=\"useEmployeeList\"");

WriteLiteral(" multiple=\"multiple\"");

WriteLiteral(">\r\n");

#line 190 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                    
#line default
#line hidden
#line 190 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                     if (Model.UserList != null && Model.UserList.Count > 0)
                                                    {
                                                        

#line default
#line hidden
#line 192 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                         foreach (var item in Model.UserList)
                                                        {

#line default
#line hidden
WriteLiteral("                                                            <option");

WriteAttribute("value", Tuple.Create(" value=\"", 6021), Tuple.Create("\"", 6041)
, Tuple.Create(Tuple.Create("", 6029), Tuple.Create<System.Object, System.Int32>(item.TypeID
, 6029), false)
);

WriteLiteral(">");

#line 194 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                              Write(item.Name);

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 195 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                        }
                                                    }

#line default
#line hidden
WriteLiteral("                                                </select>\r\n                                            </div>\r\n                                        </td>\r\n                                    </tr>\r\n                                </table>\r\n                            </td>\r\n                        </tr>\r\n                    </table>\r\n                </td>\r\n            </tr>\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">基本权限设置：</td>\r\n                <td");

WriteLiteral(" class=\"tdmiddle\"");

WriteLiteral(">\r\n                    <p>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"IsReceiveInterunit\"");

WriteLiteral(" name=\"IsReceiveInterunit\"");

WriteLiteral(" ");

#line 212 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                  Write(Model.IsReceiveInterunit == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                        <label");

WriteLiteral(" for=\"IsReceiveInterunit\"");

WriteLiteral(">允许使用人领取客户</label>\r\n                    </p>\r\n                    <p>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"IsChangeInterunitManager\"");

WriteLiteral(" name=\"IsChangeInterunitManager\"");

WriteLiteral(" ");

#line 218 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                         Write(Model.IsChangeInterunitManager == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                        <label");

WriteLiteral(" for=\"IsChangeInterunitManager\"");

WriteLiteral(">客户领取/分配后客户经理变为使用人(<span");

WriteLiteral(" class=\"red\"");

WriteLiteral(">推荐启用独占选项，不启用独占，客户经理将是第一个使用人</span>)</label>\r\n                    " +
"</p>                    <p>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"IsOnlyOne\"");

WriteLiteral(" name=\"IsOnlyOne\"");

WriteLiteral(" ");

#line 222 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                              Write(Model.IsOnlyOne == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                        <label");

WriteLiteral(" for=\"IsOnlyOne\"");

WriteLiteral(">独占(<span");

WriteLiteral(" class=\"red\"");

WriteLiteral(">被分配客户无法再次分配</span>)</label>\r\n                    </p>\r\n                    <p>\r\n      " +
"                  <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"IsAllocationDeal\"");

WriteLiteral(" name=\"IsAllocationDeal\"");

WriteLiteral(" ");

#line 227 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                  Write(Model.IsAllocationDeal == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                        <label");

WriteLiteral(" for=\"IsAllocationDeal\"");

WriteLiteral(">跟单成交后回收分配的客户(<span");

WriteLiteral(" style=\" color:Red;\"");

WriteLiteral(">跟单成交后，跟单客户会自动回收到公共池，以便再次分配/领用</span>)</label>\r\n          " +
"          </p>\r\n");

#line 231 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                    
#line default
#line hidden
#line 231 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                     if (!ViewBag.IsECTSaas)
                    {

#line default
#line hidden
WriteLiteral("                    <p>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"IsAllocationComplete\"");

WriteLiteral(" name=\"IsAllocationComplete\"");

WriteLiteral(" ");

#line 234 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                       Write(Model.IsAllocationComplete == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                        <label");

WriteLiteral(" for=\"IsAllocationComplete\"");

WriteLiteral(">交易记录完成后回收分配的客户(<span");

WriteLiteral(" style=\" color:Red;\"");

WriteLiteral(">交易记录完成后，交易客户会自动回收到公共池，以便再次分配/领用</span>)</labe" +
"l>\r\n                    </p>\r\n");

#line 236 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                    }
                    else
                    {

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"false\"");

WriteLiteral(" id=\"IsAllocationComplete\"");

WriteLiteral(" name=\"IsAllocationComplete\"");

WriteLiteral(" style=\"display:none;\"");

WriteLiteral(" />\r\n");

#line 240 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                    }

#line default
#line hidden
WriteLiteral("                </td>\r\n            </tr>\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">客户保护设置：</td>\r\n                <td");

WriteLiteral(" class=\"tdmiddle\"");

WriteLiteral(">\r\n                    新建客户在<input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" style=\" width:50px;\"");

WriteLiteral(" class=\"textbox1\"");

WriteAttribute("value", Tuple.Create(" value=\"", 9174), Tuple.Create("\"", 9200)
, Tuple.Create(Tuple.Create("", 9182), Tuple.Create<System.Object, System.Int32>(Model.ProtectDays
, 9182), false)
);

WriteLiteral(" id=\"ProtectDays\"");

WriteLiteral(" name=\"ProtectDays\"");

WriteLiteral(" />天内不允许被领取\r\n                </td>\r\n            </tr>\r\n            <tr>\r\n       " +
"         <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">分配客户上限：</td>\r\n                <td");

WriteLiteral(" class=\"tdmiddle\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" style=\" width:50px;\"");

WriteLiteral(" class=\"textbox1\"");

WriteAttribute("value", Tuple.Create(" value=\"", 9474), Tuple.Create("\"", 9495)
, Tuple.Create(Tuple.Create("", 9482), Tuple.Create<System.Object, System.Int32>(Model.MaxUse
, 9482), false)
);

WriteLiteral(" id=\"MaxUse\"");

WriteLiteral(" name=\"MaxUse\"");

WriteLiteral(" />\r\n");

#line 258 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                    
#line default
#line hidden
#line 258 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                      
#line default
#line hidden
#line 259 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                     if (Model.IsNoSetting == true)
                    {

#line default
#line hidden
WriteLiteral("                        <span");

WriteLiteral(" class=\"red\"");

WriteLiteral(">保存主分类参数配置后才可再进行例外上限设置</span>\r\n");

#line 261 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                    }
                    else
                    {

#line default
#line hidden
WriteLiteral("                        <a");

WriteLiteral(" id=\"maxUseSetting\"");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(">设置例外上限</a>\r\n");

#line 265 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                    }

#line default
#line hidden
WriteLiteral("                </td>\r\n            </tr>\r\n            <tr>\r\n                <td>" +
"&nbsp;</td>\r\n                <td><span");

WriteLiteral(" class=\"tip\"");

WriteLiteral(">选中的关联对象在客户关联对象标签中管理员、使用人能查看所有</span></td>\r\n            </" +
"tr>\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">关联对象权限：</td>\r\n                <td");

WriteLiteral(" class=\"tdmiddle\"");

WriteLiteral(">\r\n                    <p");

WriteLiteral(" class=\"cop\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_1\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 10292), Tuple.Create("\"", 10330)
, Tuple.Create(Tuple.Create("", 10300), Tuple.Create<System.Object, System.Int32>(1
, 10300), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 282 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                             Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 1) == 1 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_1\"");

WriteLiteral(">日程</label>\r\n");

#line 283 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        
#line default
#line hidden
#line 283 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                         if (!ViewBag.IsECTSaas)
                        {

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_2\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 10719), Tuple.Create("\"", 10755)
, Tuple.Create(Tuple.Create("", 10727), Tuple.Create<System.Object, System.Int32>(2
, 10727), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 285 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                 Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 2) == 2 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />");

WriteLiteral("<label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_2\"");

WriteLiteral(">目标</label>\r\n");

#line 286 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        }

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_3\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 11091), Tuple.Create("\"", 11130)
, Tuple.Create(Tuple.Create("", 11099), Tuple.Create<System.Object, System.Int32>(4
, 11099), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 287 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                             Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 4) == 4 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_3\"");

WriteLiteral(">客户</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_4\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 11445), Tuple.Create("\"", 11484)
, Tuple.Create(Tuple.Create("", 11453), Tuple.Create<System.Object, System.Int32>(8
, 11453), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 288 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                             Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 8) == 8 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_4\"");

WriteLiteral(">跟单</label>\r\n");

#line 289 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        
#line default
#line hidden
#line 289 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                         if (!ViewBag.IsECTSaas)
                        {

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_6\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 11875), Tuple.Create("\"", 11912)
, Tuple.Create(Tuple.Create("", 11883), Tuple.Create<System.Object, System.Int32>(32
, 11883), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 291 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                  Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 32) == 32 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />");

WriteLiteral("<label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_6\"");

WriteLiteral(">服务</label>\r\n");

#line 292 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        }

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_19\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 12251), Tuple.Create("\"", 12288)
, Tuple.Create(Tuple.Create("", 12259), Tuple.Create<System.Object, System.Int32>(262144
, 12259), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 293 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                 Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 262144) == 262144 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_19\"");

WriteLiteral(">来电</label>\r\n");

#line 294 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        
#line default
#line hidden
#line 294 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                         if (!ViewBag.IsECTSaas)
                        {

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_5\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 12676), Tuple.Create("\"", 12719)
, Tuple.Create(Tuple.Create("", 12684), Tuple.Create<System.Object, System.Int32>(16
, 12684), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 296 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                  Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 16) == 16 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />");

WriteLiteral("<label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_5\"");

WriteLiteral(">交易记录</label>\r\n");

#line 297 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        }

#line default
#line hidden
WriteLiteral("                    </p>\r\n                    <p");

WriteLiteral(" class=\"cop\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_7\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 13134), Tuple.Create("\"", 13172)
, Tuple.Create(Tuple.Create("", 13142), Tuple.Create<System.Object, System.Int32>(64
, 13142), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 300 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                              Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 64) == 64 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_7\"");

WriteLiteral(">活动</label>\r\n");

#line 301 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        
#line default
#line hidden
#line 301 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                         if (!ViewBag.IsECTSaas)
                        {

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_8\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 13561), Tuple.Create("\"", 13596)
, Tuple.Create(Tuple.Create("", 13569), Tuple.Create<System.Object, System.Int32>(128
, 13569), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 303 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                   Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 128) == 128 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />");

WriteLiteral("<label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_8\"");

WriteLiteral(">报价</label>\r\n");

WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_9\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 13903), Tuple.Create("\"", 13941)
, Tuple.Create(Tuple.Create("", 13911), Tuple.Create<System.Object, System.Int32>(256
, 13911), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 306 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                  Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 256) == 256 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />");

WriteLiteral("<label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_9\"");

WriteLiteral(">合同</label>\r\n");

#line 307 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        }

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_10\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 14282), Tuple.Create("\"", 14315)
, Tuple.Create(Tuple.Create("", 14290), Tuple.Create<System.Object, System.Int32>(512
, 14290), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 308 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                             Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 512) == 512 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_10\"");

WriteLiteral(">费用</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_11\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 14620), Tuple.Create("\"", 14653)
, Tuple.Create(Tuple.Create("", 14628), Tuple.Create<System.Object, System.Int32>(1024
, 14628), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 309 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                             Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 1024) == 1024 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_11\"");

WriteLiteral(">文章</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_12\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 14958), Tuple.Create("\"", 14993)
, Tuple.Create(Tuple.Create("", 14966), Tuple.Create<System.Object, System.Int32>(2048
, 14966), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 310 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                             Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 2048) == 2048 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_12\"");

WriteLiteral(">附件</label>\r\n");

#line 311 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        
#line default
#line hidden
#line 311 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                         if (!ViewBag.IsECTSaas)
                        {

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_17\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 15378), Tuple.Create("\"", 15420)
, Tuple.Create(Tuple.Create("", 15386), Tuple.Create<System.Object, System.Int32>(65536
, 15386), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 313 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                  Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 65536) == 65536 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />");

WriteLiteral("<label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_17\"");

WriteLiteral(">工作流</label>\r\n");

#line 314 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        }

#line default
#line hidden
WriteLiteral("                    </p>\r\n                    <p");

WriteLiteral(" class=\"cop\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_13\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 15834), Tuple.Create("\"", 15873)
, Tuple.Create(Tuple.Create("", 15842), Tuple.Create<System.Object, System.Int32>(4096
, 15842), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 317 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                               Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 4096) == 4096 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_13\"");

WriteLiteral(">便签</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_14\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 16190), Tuple.Create("\"", 16223)
, Tuple.Create(Tuple.Create("", 16198), Tuple.Create<System.Object, System.Int32>(8192
, 16198), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 318 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                               Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 8192) == 8192 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_14\"");

WriteLiteral(">短信</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_15\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 16528), Tuple.Create("\"", 16563)
, Tuple.Create(Tuple.Create("", 16536), Tuple.Create<System.Object, System.Int32>(16384
, 16536), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 319 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                                Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 16384) == 16384 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_15\"");

WriteLiteral(">邮件</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_18\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 16872), Tuple.Create("\"", 16905)
, Tuple.Create(Tuple.Create("", 16880), Tuple.Create<System.Object, System.Int32>(131072
, 16880), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 320 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                                 Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 131072) == 131072 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_18\"");

WriteLiteral(">往来</label>\r\n");

#line 321 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        
#line default
#line hidden
#line 321 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                         if (!ViewBag.IsECTSaas)
                        {

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_20\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 17286), Tuple.Create("\"", 17320)
, Tuple.Create(Tuple.Create("", 17294), Tuple.Create<System.Object, System.Int32>(524288
, 17294), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 323 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                 Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 524288) == 524288 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />");

WriteLiteral("<label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_20\"");

WriteLiteral(">表单</label>\r\n");

#line 325 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        }

#line default
#line hidden
WriteLiteral("                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" id=\"coItem_16\"");

WriteLiteral(" name=\"coItem\"");

WriteAttribute("value", Tuple.Create(" value=\"", 17654), Tuple.Create("\"", 17691)
, Tuple.Create(Tuple.Create("", 17662), Tuple.Create<System.Object, System.Int32>(32768
, 17662), false)
);

WriteLiteral(" class=\"chkco\"");

WriteLiteral(" ");

#line 326 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                                                                 Write(Model.ViewObjectRights.HasValue && (Model.ViewObjectRights.Value & 32768) == 32768 ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" /><label");

WriteLiteral(" class=\"lbchkco\"");

WriteLiteral(" for=\"coItem_16\"");

WriteLiteral(">联系人</label>\r\n                    </p>\r\n                </td>\r\n            </tr>\r\n" +
"            <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">自动回收设置：</td>\r\n                <td");

WriteLiteral(" class=\"tdmiddle\"");

WriteLiteral(">\r\n                    <table");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(">\r\n                        <tr>\r\n                            <td");

WriteLiteral(" style=\" padding:0;\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"ChkNoSaleTaskDays\"");

WriteLiteral(" name=\"ChkNoSaleTaskDays\"");

WriteLiteral(" ");

#line 336 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                               Write(Model.ChkNoSaleTaskDays == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                            </td>\r\n                            <td>\r\n        " +
"                        在分配后<input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" style=\" width:50px;\"");

WriteLiteral(" class=\"textbox1\"");

WriteAttribute("value", Tuple.Create(" value=\"", 18640), Tuple.Create("\"", 18669)
, Tuple.Create(Tuple.Create("", 18648), Tuple.Create<System.Object, System.Int32>(Model.NoSaleTaskDays
, 18648), false)
);

WriteLiteral(" id=\"NoSaleTaskDays\"");

WriteLiteral(" name=\"NoSaleTaskDays\"");

WriteLiteral(" />天无新增跟单\r\n                            </td>\r\n                        </tr>" +
"\r\n                        <tr>\r\n                            <td");

WriteLiteral(" style=\" padding:0;\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"ChkNoSaleTaskStatusChange\"");

WriteLiteral(" name=\"ChkNoSaleTaskStatusChange\"");

WriteLiteral(" ");

#line 349 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                            Write(Model.ChkNoSaleTaskStatusChange == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                            </td>\r\n                            <td>\r\n        " +
"                        在分配后<input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" style=\" width:50px;\"");

WriteLiteral(" class=\"textbox1\"");

WriteAttribute("value", Tuple.Create(" value=\"", 19296), Tuple.Create("\"", 19333)
, Tuple.Create(Tuple.Create("", 19304), Tuple.Create<System.Object, System.Int32>(Model.NoSaleTaskStatusChange
, 19304), false)
);

WriteLiteral(" id=\"NoSaleTaskStatusChange\"");

WriteLiteral(" name=\"NoSaleTaskStatusChange\"");

WriteLiteral(" />天跟单无进展（跟单阶段由低到高）\r\n                            </td>\r\n    " +
"                    </tr>\r\n                        <tr>\r\n                            <td" +
"");

WriteLiteral(" style=\" padding:0;\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"ChkNoSaleTaskEndDays\"");

WriteLiteral(" name=\"ChkNoSaleTaskEndDays\"");

WriteLiteral(" ");

#line 365 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                           Write(Model.ChkNoSaleTaskEndDays == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                            </td>\r\n                            <td>\r\n        " +
"                        在分配后<input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" style=\" width:50px;\"");

WriteLiteral(" class=\"textbox1\"");

WriteAttribute("value", Tuple.Create(" value=\"", 19966), Tuple.Create("\"", 19998)
, Tuple.Create(Tuple.Create("", 19974), Tuple.Create<System.Object, System.Int32>(Model.NoSaleTaskEndDays
, 19974), false)
);

WriteLiteral(" id=\"NoSaleTaskEndDays\"");

WriteLiteral(" name=\"NoSaleTaskEndDays\"");

WriteLiteral(" />天跟单无成交\r\n                            </td>\r\n                        </" +
"tr>\r\n");

#line 372 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        
#line default
#line hidden
#line 372 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                         if (!ViewBag.IsECTSaas)
                        {

#line default
#line hidden
WriteLiteral("                        <tr>\r\n                            <td");

WriteLiteral(" style=\" padding:0;\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"ChkNoSaleRecordDays\"");

WriteLiteral(" name=\"ChkNoSaleRecordDays\"");

WriteLiteral(" ");

#line 375 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                          Write(Model.ChkNoSaleRecordDays == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                            </td>\r\n                            <td>\r\n" +
"                                在分配后<input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" style=\" width:50px;\"");

WriteLiteral(" class=\"textbox1\"");

WriteAttribute("value", Tuple.Create(" value=\"", 20684), Tuple.Create("\"", 20715)
, Tuple.Create(Tuple.Create("", 20692), Tuple.Create<System.Object, System.Int32>(Model.NoSaleRecordDays
, 20692), false)
);

WriteLiteral(" id=\"NoSaleRecordDays\"");

WriteLiteral(" name=\"NoSaleRecordDays\"");

WriteLiteral(" />天无交易记录\r\n                            </td>\r\n                       " +
" </tr>\r\n");

#line 383 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        }
                        else
                        {

#line default
#line hidden
WriteLiteral("                        <tr");

WriteLiteral(" style=\" display:none;\"");

WriteLiteral(">\r\n                            <td");

WriteLiteral(" style=\" padding:0;\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"false\"");

WriteLiteral(" id=\"ChkNoSaleRecordDays\"");

WriteLiteral(" name=\"ChkNoSaleRecordDays\"");

WriteLiteral(" />\r\n                            </td>\r\n                            <td>\r\n" +
"                                在分配后<input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" style=\" width:50px;\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral(" value=\"\"");

WriteLiteral(" id=\"NoSaleRecordDays\"");

WriteLiteral(" name=\"NoSaleRecordDays\"");

WriteLiteral(" />天无交易记录\r\n                            </td>\r\n                        </tr>\r\n");

#line 395 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        }

#line default
#line hidden
WriteLiteral("                        <tr>\r\n                            <td");

WriteLiteral(" style=\" padding:0;\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"ChkNoScheduleDays\"");

WriteLiteral(" name=\"ChkNoScheduleDays\"");

WriteLiteral(" ");

#line 398 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                               Write(Model.ChkNoScheduleDays == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                            </td>\r\n                            <td>\r\n        " +
"                        在分配后<input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" style=\" width:50px;\"");

WriteLiteral(" class=\"textbox1\"");

WriteAttribute("value", Tuple.Create(" value=\"", 21951), Tuple.Create("\"", 21980)
, Tuple.Create(Tuple.Create("", 21959), Tuple.Create<System.Object, System.Int32>(Model.NoScheduleDays
, 21959), false)
);

WriteLiteral(" id=\"NoScheduleDays\"");

WriteLiteral(" name=\"NoScheduleDays\"");

WriteLiteral(" />天无关联日程\r\n                            </td>\r\n                        </" +
"tr>\r\n                        <tr>\r\n                            <td");

WriteLiteral(" style=\" padding:0;\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(" id=\"CheckAllocationDate\"");

WriteLiteral(" name=\"CheckAllocationDate\"");

WriteLiteral(" ");

#line 409 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                                            Write(Model.CheckAllocationDate == true ? Html.Raw("checked=\"checked\"") : null);

#line default
#line hidden
WriteLiteral(" />\r\n                            </td>\r\n                            <td>\r\n       " +
"                         在日期");

#line 413 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                               Write(Html.Raw(CrmCommonWidgets.PopupCalendar(this, "AllocationDate", false, true, true, "", Model.AllocationDate, 110, false, "", true, "", "", "")));

#line default
#line hidden
WriteLiteral("回收\r\n                            </td>\r\n                        </tr>\r\n       " +
"             </table>\r\n                </td>\r\n            </tr>\r\n        </ta" +
"ble>\r\n    </form>\r\n    <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btSave\"");

WriteLiteral(" name=\"btSave\"");

WriteLiteral(" value=\"保存\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n    </div>\r\n\r\n");

#line 479 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    });

#line default
#line hidden

            
            #line 481 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
  
    DefineSection("Script", () => { 
#line default
#line hidden
WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        //\r\n        var manageEmployeeBox, useEmployeeBox;\r\n        //选择管理者\r\n     " +
"   function openEmployeeSelectDig2(excludeids, cb, keywords, styleTypeID) {\r\n    " +
"        var p = {};\r\n            p.isSingle = false;\r\n            p.includeself = true" +
";\r\n            p.includeadmin = true;\r\n            p.onlyoperator = true;\r\n        " +
"    p.onlyactive = false;\r\n            p.keywords = $.isEmpty(keywords, false) ? \'" +
"\' : decodeURIComponent(keywords);\r\n            excludeids = $.isEmpty(excludeids" +
", false) ? [] : $.isArray(excludeids) ? excludeids : excludeids.split(\',\');\r\n            " +
"p.styleTypeID = styleTypeID;\r\n            p.employeeUseType = \'");

#line 495 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                          Write(EmployeeUseType.HaveStyleRight);

#line default
#line hidden
WriteLiteral("\';\r\n            var cfg = {\r\n                title: \'选择职员\',\r\n            " +
"    width: 800,\r\n                height: 600,\r\n                isCenter: true,\r" +
"\n                maximized: true,\r\n                titleCloseBtCallback: false,\r" +
"\n                parent: window,\r\n                args: excludeids,\r\n                " +
"url: convertUrl(\'~/PublicPool/EmployeeSelectIndex2/?\') + $.param(p),\r\n              " +
"  callback: cb,\r\n            };\r\n\r\n            top.crm.widgets.Dialog.showModal(" +
"cfg);\r\n\r\n        }\r\n        //\r\n        $(function () {\r\n\r\n            var lay" +
"outBase = crm.widgets.LayoutBase, msgbox = top.crm.widgets.MessageBox;\r\n            " +
"var panel = new crm.widgets.Panel({ showTitle: false, padding: \'5\', content: { t" +
": layoutBase.ContentType.DomNode, v: \'form1\' } });\r\n\r\n            var execHandle" +
"r_cb = function (re) {\r\n\r\n                top.crm.widgets.MessageBox.closeWaitbox()" +
";\r\n\r\n                if (re.error) {\r\n                    top.crm.widgets.Message" +
"Box.error(re.error.message, \'操作错误\');\r\n                } else {\r\n                 " +
"   top.crm.widgets.MessageBox.success(\'保存配置成功。\', \'操作成功\', function () {\r\n       " +
"                 location.reload();\r\n                    })\r\n                }" +
"\r\n\r\n            }\r\n\r\n            //布局\r\n            crm.widgets.ViewPort.getIns" +
"tance().load(function () {\r\n                //\r\n                crm.widgets.Valida" +
"te.addValidates([\r\n                    { target: \'NoSaleTaskDays\', allowEmpty: tr" +
"ue, emptyErrMsg: \'\', format: \'integer\', formatErrMsg: \'无新增跟单天数格式不正确。\', minValue: 1" +
", valueErrMsg: \'无新增跟单天数的值不能小于1。\' },\r\n                    { target: \'NoSaleTaskS" +
"tatusChange\', allowEmpty: true, emptyErrMsg: \'\', format: \'integer\', formatErrMsg: \'" +
"跟单无进展天数格式不正确。\', minValue: 1, valueErrMsg: \'跟单无进展天数的值不能小于1。\' },\r\n            " +
"        { target: \'NoSaleTaskEndDays\', allowEmpty: true, emptyErrMsg: \'\', format: \'in" +
"teger\', formatErrMsg: \'跟单无成交天数格式不正确。\', minValue: 1, valueErrMsg: \'跟单无成交天数的值不能小于1。\' }," +
"\r\n                    { target: \'NoSaleRecordDays\', allowEmpty: true, emptyErrMsg: \'" +
"\', format: \'integer\', formatErrMsg: \'无交易记录天数格式不正确。\', minValue: 1, valueErrMsg: \'无交易" +
"记录天数的值不能小于1。\' },\r\n                    { target: \'NoScheduleDays\', allowEmpty: true" +
", emptyErrMsg: \'\', format: \'integer\', formatErrMsg: \'无关联日程天数格式不正确。\', minValue:" +
" 1, valueErrMsg: \'无关联日程天数的值不能小于1。\' },\r\n                    { target: \'MaxUse\', allow" +
"Empty: true, emptyErrMsg: \'\', format: \'integer\', formatErrMsg: \'分配上限天数格式不正确。\', min" +
"Value: 1, valueErrMsg: \'分配上限天数的值不能小于1。\' },\r\n                    { target: \'ProtectD" +
"ays\', allowEmpty: true, emptyErrMsg: \'\', format: \'integer\', formatErrMsg: \'新建客户保护天" +
"数格式不正确。\', minValue: 1, valueErrMsg: \'新建客户保护天数的值不能小于1。\' }\r\n                ])" +
";\r\n                //按钮事件\r\n                $(document.body).click(function (e" +
") {\r\n\r\n                    var elid = e.target.id, o = $(e.target);\r\n              " +
"      if (elid === \'btSave\') {\r\n                        if (crm.widgets.Validate." +
"validateAll()) {\r\n                            var model = $.formSerialize(\'form" +
"1\', \'o\'), result = 0;\r\n                            //\r\n                         " +
"   $(\'input[name=coItem]:checked\').each(function () {\r\n                            " +
"    result += parseInt($(this).val());\r\n                            })\r\n           " +
"                 //\r\n                            var employeeArray = getEmployeeArr" +
"ay();\r\n                            model.employeeJSON = employeeArray.length > 0 ? " +
"$.JSON.encode(employeeArray) : \'\';\r\n                            //\r\n                " +
"            model.ViewObjectRights = result;\r\n                            //\r\n     " +
"                       top.crm.widgets.MessageBox.waitBox(\'正在保存，请稍等...\', 100000);\r\n\r\n      " +
"                      $.post(\'");

#line 590 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                               Write(ResourceRef.Url("~/PublicPool/SaveParameterSetting/"));

#line default
#line hidden
WriteLiteral("\', model, execHandler_cb, \'json\');\r\n                        }\r\n\r\n                  " +
"  }\r\n                    else if (elid === \'btClose\') {\r\n                    " +
"    top.crm.widgets.Dialog.close2(window);\r\n                    }\r\n                 " +
"   else if (elid == \'AddManageEmployee\' || elid == \'AddUseEmployee\') {\r\n            " +
"            addBoxOption(o.attr(\'employee-type\'));\r\n                    }\r\n          " +
"          else if (elid == \'DeleteManageEmployee\' || elid == \'DeleteUseEmployee\') {\r" +
"\n                        deleteBoxOption(o.attr(\'employee-type\'));\r\n                " +
"    }\r\n                    else if (elid == \'ClearManageEmployee\' || elid == \'ClearUs" +
"eEmployee\') {\r\n                        clearBoxOption(o.attr(\'employee-type\'));\r\n   " +
"                 }\r\n                    else if (elid == \'maxUseSetting\') {\r\n      " +
"                  top.crm.widgets.Dialog.showModal({\r\n                            u" +
"rl: convertUrl(\'~/PublicPool/MaxUseSetting/\') + \'?styleTypeID=");

#line 609 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                                                                                        Write(Model.StyleTypeId);

#line default
#line hidden
WriteLiteral("\',\r\n                            title: \'设置分配上限\',\r\n                            width" +
": 800,\r\n                            height: 600,\r\n                            maxim" +
"ized: false,\r\n                            parent: window,\r\n                      " +
"      args: null,\r\n                            callback: function (v) {\r\n\r\n          " +
"                  }\r\n                        });\r\n                    }\r\n          " +
"      });\r\n\r\n                //\r\n                manageEmployeeBox = new crm.widget" +
"s.ListBox({\r\n                    renderTo: \'manageEmployeeList\',\r\n                  " +
"  width: 240,\r\n                    height: 200\r\n                });\r\n               " +
" //\r\n                useEmployeeBox = new crm.widgets.ListBox({\r\n                  " +
"  renderTo: \'useEmployeeList\',\r\n                    width: 240,\r\n                 " +
"   height: 200\r\n                });\r\n            }).init({\r\n                m: { c" +
"ontent: { t: layoutBase.ContentType.Control, v: panel }, margin: 0 },\r\n            " +
"    b: { height: 32, minHeight: 32, maxHeight: 32, split: false, margin: \'5\', conte" +
"nt: { t: layoutBase.ContentType.DomNode, v: \'buttons\' } }\r\n            });\r\n\r\n   " +
"     });\r\n        //\r\n        function interunitStyleChange(i, v, m, o) {\r\n\r\n   " +
"     }\r\n        //\r\n        var addBoxOption = function (employeeType) {\r\n        " +
"    var property = getBoxProperty(employeeType);\r\n            openSelectEmployee(" +
"property.title, property.box);\r\n        }\r\n        //\r\n        var openSelectEmp" +
"loyee = function (title, object) {\r\n            openEmployeeSelectDig2(\'\', function" +
" (v) {\r\n                if (v) {\r\n                    $.foreach_array(function " +
"(item) {\r\n                        if (isExists(item.TypeId, object.items)) {\r\n    " +
"                        return false;\r\n                        }\r\n                 " +
"       object.options.add({ text: item.Name, value: item.TypeId });\r\n             " +
"       }, v);\r\n                }\r\n            }, \'\', \'");

#line 694 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
                        Write(Model.StyleTypeId);

#line default
#line hidden
WriteLiteral(@"');
        }
        //
        var getBoxProperty = function (employeeType) {
            var box, title;
            if (employeeType == 'user')
                box = useEmployeeBox;
            else
                box = manageEmployeeBox;
            title = '选择职员';
            return { box: box, title: title };
        }
        //
        var getEmployeeArray = function () {
            var employee = [];
            $.each(manageEmployeeBox.items, function (index, item) {
                employee.push({ 'TypeID': item.value, 'IsManager': true });
            });
            $.each(useEmployeeBox.items, function (index, item) {
                employee.push({ 'TypeID': item.value, 'IsManager': false });
            });
            return employee;
        }
        //
        var deleteBoxOption = function (employeeType) {
            var property = getBoxProperty(employeeType);
            deleteBoxItem(property.box);
        }
        //
        var clearBoxOption = function (employeeType) {
            var property = getBoxProperty(employeeType);
            clearBoxItem(property.box);
        }
        //
        var deleteBoxItem = function (box) {
            if (box.selectedIndex == -1 || box.selectedIndex == undefined) {
                top.crm.widgets.MessageBox.error('请首先选择要删除的项。', '操作错误');
            }
            else {
                $.isObject(box) ? box.options.remove(box.selectedIndex) : undefined;
            }
        }
        //
        var clearBoxItem = function (box) {
            $.isObject(box) ? box.options.clear() : undefined;
        }
        //
        var isExists = function (id, object) {

            var isExist = false;
            $.foreach_array(function (item) {

                if (item.value === id) {
                    isExist = true;
                    return true;
                }

            }, object);

            return isExist;

        }

    </script>
");

#line default
#line hidden

#line 764 "..\..\Views\PublicPool\ParameterSettingDetail.cshtml"
    });

#line default
#line hidden
            }
        }
    }
#pragma warning restore 1591
