#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.UI;
    using System.Web.WebPages;
    using ZalvoLio.Business.Flow;
    using ZalvoLio.Business.MyTask;
    using ZalvoLio.Business.SystemManage;
    using ZalvoLio.Common;
    using ZalvoLio.PubBusiness.Configuration;
    using ZalvoLio.PubBusiness.RightManage;
    using ZalvoLio.PubBusiness.TreeManage;
    using ZalvoLio.PubBusiness.UserFavorite;
    using WeiXinQYH = ZalvoLio.Frame.WeixinQYH;
    using ZalvoLio.Business.WeiXinManage;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Frame.Http;
    using ZalvoLio.Frame.Plugin;
    using ZalvoLio.Frame.WeixinQYH;
    using ZalvoLio.Model;
    using ZalvoLio.OutSidePlugInterface;
    using ZalvoLio.Plugin.QYHInterunitCircleCommunicate;
    using ServiceRequest = ZalvoLio.Plugin.TaldaTro;
    using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
    using ZalvoLio.Plugin.LorleVik;
    using ZalvoLio.Plugin;
    using ZalvoLio.Plugin.TaldaTro;
    using ZalvoLio.PubBusiness;
    using ZalvoLio.PubBusiness.CommonBusiness;
    using ZalvoLio.PubBusiness.ProductModules;
    using ZalvoLio.PubBusiness.Template;
    using ZalvoLio.PubBusiness.Comment;
    
    #line 1 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
    using ZalvoLio.Plugin.LorleVik;
    
    #line default
    #line hidden
    
    #line 2 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
    using ZalvoLio.PubBusiness.ProductModules;
    
    #line default
    #line hidden
    
    #line 3 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
    using ZalvoLio.PubBusiness.RightManage;
    
    #line default
    #line hidden
    
    #line 4 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
    using ZalvoLio.PubBusiness.TreeManage;
    
    #line default
    #line hidden
    
    #line 5 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/DistributionSchemeOperate.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_DistributionSchemeOperate_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.LorleVik.DistributionSchemeInfo>
    {
        public _Views_Plug_QYHInterunitCircle_DistributionSchemeOperate_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

WriteLiteral("\r\n");


            
            #line 7 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
  
    ViewBag.Title = Detection.DialogTitle("派单方案操作");
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, UIModuleType.Dialog, UIModuleType.ComboBox, UIModuleType.ListBox, UIModuleType.GridView, UIModuleType.ContextMenu, UIModuleType.Tree, UIModuleType.Validate, UIModuleType.ViewPort, UIModuleType.ContextMenu);

            
            #line default
            #line hidden
WriteLiteral("\r\n");

DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n\r\n        .base-table,.employee-table,.condition-table,.employee-table table\r\n        {\r\n            width: 100%;\r\n            border-collapse: separate;\r\n        }\r\n\r\n        .base-table .td-left \r\n        {\r\n            text-align: right;\r\n            width: 65px;\r\n        }\r\n\r\n        .base-table .td-right {\r\n            height: 28px;\r\n        }\r\n        #buttons {\r\n            padding-right: 7px;\r\n        }\r\n        .condition-table\r\n        {\r\n\r\n        }\r\n        .condition-table .td-left\r\n        {\r\n            width:120px;\r\n            text-align:left;\r\n        }\r\n        .condition-table .td-right\r\n        {\r\n\r\n        }\r\n        .condition-table .td-right .add-button{\r\n            background-color: #00abed;\r\n            border: 0 none;\r\n            border-radius: 3px;\r\n            color: #ffffff;\r\n            cursor: pointer;\r\n            font-weight: bold;\r\n            height: 25px;\r\n            text-align: center;\r\n            width: 60px;\r\n            display:inline-block;\r\n        }\r\n        .condition-table .td-right .condition\r\n        {\r\n            background-color: #eaeaea;\r\n            border-radius: 3px;\r\n            display: inline-block;\r\n            margin-bottom: 5px;\r\n            margin-right: 5px;\r\n            padding:3px 5px;\r\n            line-height: normal;\r\n        }\r\n        fieldset\r\n        {\r\n            padding:10px;\r\n            margin-top:10px;\r\n        }\r\n        .viewport-m\r\n        {\r\n            overflow-y:auto;\r\n        }\r\n    </style>\r\n");

});

            
            #line 147 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
DefineSection("Body", () => {

            
            #line default
            #line hidden
WriteLiteral("\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"ID\"");

WriteLiteral(" name=\"ID\"");

WriteAttribute("value", Tuple.Create(" value=\"", 2413), Tuple.Create("\"", 2430)
            , Tuple.Create(Tuple.Create("", 2421), Tuple.Create<System.Object, System.Int32>(Model.Id
            , 2421), false)
);

WriteLiteral(" />\r\n        <table");

WriteLiteral(" class=\"base-table\"");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(">\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"td-left\"");

WriteLiteral(">\r\n                    方案名称<span");

WriteLiteral(" style=\"color: Red\"");

WriteLiteral(">*</span>\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"td-right\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" id=\"Subject\"");

WriteLiteral(" name=\"Subject\"");

WriteAttribute("value", Tuple.Create(" value=\"", 2747), Tuple.Create("\"", 2769)
            , Tuple.Create(Tuple.Create("", 2755), Tuple.Create<System.Object, System.Int32>(Model.Subject
            , 2755), false)
);

WriteLiteral(" maxlength=\"50\"");

WriteLiteral(" tabindex=\"1\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral(" style=\"width:230px\"");

WriteLiteral(" />\r\n                </td>\r\n            </tr>\r\n        </table>\r\n        <div");

WriteLiteral(" class=\"tip\"");

WriteLiteral(">职员有派单权限才可以进行派单操作。</div>\r\n        <table");

WriteLiteral(" class=\"employee-table\"");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(">\r\n            <tr>\r\n                <td");

WriteLiteral(" style=\"padding-top: 5px;\"");

WriteLiteral(">\r\n                    <table");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(">\r\n                        <tr>\r\n                            <td");

WriteLiteral(" style=\"padding-right: 5px;\"");

WriteLiteral(">\r\n                                <fieldset>\r\n                                    <legend>\r\n                                        <span>职员：</span>\r\n                                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" range=\"user\"");

WriteAttribute("object", Tuple.Create(" object=\"", 3454), Tuple.Create("\"", 3486)
            , Tuple.Create(Tuple.Create("", 3463), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.UserRangeType.Employee
            , 3463), false)
);

WriteLiteral(" title=\"添加职员\"");

WriteLiteral(" id=\"AddUserEmployee\"");

WriteLiteral(">添加</a>\r\n                                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" range=\"user\"");

WriteAttribute("object", Tuple.Create(" object=\"", 3611), Tuple.Create("\"", 3643)
            , Tuple.Create(Tuple.Create("", 3620), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.UserRangeType.Employee
            , 3620), false)
);

WriteLiteral(" title=\"删除职员\"");

WriteLiteral(" id=\"DeleteUserEmployee\"");

WriteLiteral(">删除</a>\r\n                                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" range=\"user\"");

WriteAttribute("object", Tuple.Create(" object=\"", 3771), Tuple.Create("\"", 3803)
            , Tuple.Create(Tuple.Create("", 3780), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.UserRangeType.Employee
            , 3780), false)
);

WriteLiteral(" title=\"清空职员\"");

WriteLiteral(" id=\"ClearUserEmployee\"");

WriteLiteral(">清空</a>\r\n                                    </legend>\r\n                                    <div");

WriteLiteral(" style=\"text-align: center;\"");

WriteLiteral(">\r\n                                        <select");

WriteLiteral(" id=\"UserEmployeeList\"");

WriteLiteral(" name=\"UserEmployeeList\"");

WriteLiteral(" multiple=\"multiple\"");

WriteLiteral(">\r\n");


            
            #line 216 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                            if (Model.DistributionSchemeEmployeeList != null)
                                            {
                                                foreach (var item in Model.DistributionSchemeEmployeeList.FindAll(item => item.RangeType == UserRangeType.Employee))
                                                {

            
            #line default
            #line hidden
WriteLiteral("                                                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 4611), Tuple.Create("\"", 4636)
            
            #line 219 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                            , Tuple.Create(Tuple.Create("", 4619), Tuple.Create<System.Object, System.Int32>(item.RangeTypeId
            
            #line default
            #line hidden
, 4619), false)
);

WriteLiteral(">");


            
            #line 219 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                                       Write(item.RangeTypeName);

            
            #line default
            #line hidden
WriteLiteral("</option>\r\n");


            
            #line 220 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                }
                                            }

            
            #line default
            #line hidden
WriteLiteral("                                        </select>\r\n                                    </div>\r\n                                </fieldset>\r\n                            </td>\r\n                            <td");

WriteLiteral(" style=\"padding-right: 5px;\"");

WriteLiteral(">\r\n                                <fieldset>\r\n                                    <legend>\r\n                                        <span>岗位：</span>\r\n                                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" range=\"user\"");

WriteAttribute("object", Tuple.Create(" object=\"", 5232), Tuple.Create("\"", 5260)
            , Tuple.Create(Tuple.Create("", 5241), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.UserRangeType.Duty
            , 5241), false)
);

WriteLiteral(" title=\"添加岗位\"");

WriteLiteral(" id=\"AddUserDuty\"");

WriteLiteral(">添加</a>\r\n                                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" range=\"user\"");

WriteAttribute("object", Tuple.Create(" object=\"", 5381), Tuple.Create("\"", 5409)
            , Tuple.Create(Tuple.Create("", 5390), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.UserRangeType.Duty
            , 5390), false)
);

WriteLiteral(" title=\"删除岗位\"");

WriteLiteral(" id=\"DeleteUserDuty\"");

WriteLiteral(">删除</a>\r\n                                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" range=\"user\"");

WriteAttribute("object", Tuple.Create(" object=\"", 5533), Tuple.Create("\"", 5561)
            , Tuple.Create(Tuple.Create("", 5542), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.UserRangeType.Duty
            , 5542), false)
);

WriteLiteral(" title=\"清空岗位\"");

WriteLiteral(" id=\"ClearUserDuty\"");

WriteLiteral(">清空</a>\r\n                                    </legend>\r\n                                    <div");

WriteLiteral(" style=\"text-align: center;\"");

WriteLiteral(">\r\n                                        <select");

WriteLiteral(" id=\"UserDutyList\"");

WriteLiteral(" name=\"UserDutyList\"");

WriteLiteral(" multiple=\"multiple\"");

WriteLiteral(">\r\n");


            
            #line 254 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                            if (Model.DistributionSchemeEmployeeList != null)
                                            {
                                                foreach (var item in Model.DistributionSchemeEmployeeList.FindAll(item => item.RangeType == UserRangeType.Duty))
                                                {

            
            #line default
            #line hidden
WriteLiteral("                                                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 6353), Tuple.Create("\"", 6378)
            
            #line 257 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                            , Tuple.Create(Tuple.Create("", 6361), Tuple.Create<System.Object, System.Int32>(item.RangeTypeId
            
            #line default
            #line hidden
, 6361), false)
);

WriteLiteral(">");


            
            #line 257 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                                       Write(item.RangeTypeName);

            
            #line default
            #line hidden
WriteLiteral("</option>\r\n");


            
            #line 258 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                }
                                            }

            
            #line default
            #line hidden
WriteLiteral("                                        </select>\r\n                                    </div>\r\n                                </fieldset>\r\n                            </td>\r\n                            <td>\r\n                                <fieldset>\r\n                                    <legend>\r\n                                        <span>部门：</span>\r\n                                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" range=\"user\"");

WriteAttribute("object", Tuple.Create(" object=\"", 6946), Tuple.Create("\"", 6980)
            , Tuple.Create(Tuple.Create("", 6955), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.UserRangeType.Department
            , 6955), false)
);

WriteLiteral(" title=\"添加部门\"");

WriteLiteral(" id=\"AddUserDepartment\"");

WriteLiteral(">添加</a>\r\n                                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" range=\"user\"");

WriteAttribute("object", Tuple.Create(" object=\"", 7107), Tuple.Create("\"", 7141)
            , Tuple.Create(Tuple.Create("", 7116), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.UserRangeType.Department
            , 7116), false)
);

WriteLiteral(" title=\"删除部门\"");

WriteLiteral(" id=\"DeleteUserDepartment\"");

WriteLiteral(">删除</a>\r\n                                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" range=\"user\"");

WriteAttribute("object", Tuple.Create(" object=\"", 7271), Tuple.Create("\"", 7305)
            , Tuple.Create(Tuple.Create("", 7280), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.UserRangeType.Department
            , 7280), false)
);

WriteLiteral(" title=\"清空部门\"");

WriteLiteral(" id=\"ClearUserDepartment\"");

WriteLiteral(">清空</a>\r\n                                    </legend>\r\n                                    <div");

WriteLiteral(" style=\"text-align: center;\"");

WriteLiteral(">\r\n                                        <select");

WriteLiteral(" id=\"UserDepartmentList\"");

WriteLiteral(" name=\"UserDepartmentList\"");

WriteLiteral(" multiple=\"multiple\"");

WriteLiteral(">\r\n");


            
            #line 295 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                            if (Model.DistributionSchemeEmployeeList != null)
                                            {
                                                foreach (var item in Model.DistributionSchemeEmployeeList.FindAll(item => item.RangeType == UserRangeType.Department))
                                                {

            
            #line default
            #line hidden
WriteLiteral("                                                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 8121), Tuple.Create("\"", 8146)
            
            #line 298 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                            , Tuple.Create(Tuple.Create("", 8129), Tuple.Create<System.Object, System.Int32>(item.RangeTypeId
            
            #line default
            #line hidden
, 8129), false)
);

WriteLiteral(">");


            
            #line 298 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                                       Write(item.RangeTypeName);

            
            #line default
            #line hidden
WriteLiteral("</option>\r\n");


            
            #line 299 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                }
                                            }

            
            #line default
            #line hidden
WriteLiteral("                                        </select>\r\n                                    </div>\r\n                                </fieldset>\r\n                            </td>\r\n                        </tr>\r\n                    </table>\r\n                </td>\r\n            </tr>\r\n        </table>\r\n        <fieldset>\r\n            <legend>派工条件</legend>\r\n            <table");

WriteLiteral(" class=\"condition-table\"");

WriteAttribute("condition-type", Tuple.Create(" condition-type=\"", 8669), Tuple.Create("\"", 8721)
            , Tuple.Create(Tuple.Create("", 8686), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.ServiceQuestion
            , 8686), false)
);

WriteLiteral(">\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"td-left\"");

WriteLiteral(">服务问题类型</td>\r\n                    <td");

WriteLiteral(" class=\"td-right\"");

WriteLiteral(">\r\n                        <div");

WriteAttribute("id", Tuple.Create(" id=\"", 8871), Tuple.Create("\"", 8938)
            
            #line 330 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                        , Tuple.Create(Tuple.Create("", 8876), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.ServiceQuestion)
            
            #line default
            #line hidden
, 8876), false)
);

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n");


            
            #line 331 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                            if (Model != null && Model.DistributionSchemeConditionList != null && Model.DistributionSchemeConditionList.Count > 0)
                            {
                                foreach (var scheme in Model.DistributionSchemeConditionList.FindAll((t) => t.ConditionRange == ZalvoLio.Plugin.LorleVik.ConditionRangeType.ServiceQuestion))
                                {

            
            #line default
            #line hidden
WriteLiteral("                                    <span");

WriteLiteral(" class=\"condition\"");

WriteLiteral(">\r\n                                        <span");

WriteAttribute("value", Tuple.Create(" value=\"", 9530), Tuple.Create("\"", 9569)
            
            #line 334 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                           , Tuple.Create(Tuple.Create("", 9538), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 9538), false)
);

WriteLiteral(">");


            
            #line 334 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                                         Write(scheme.ConditionRangeName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                                        <a");

WriteLiteral(" class=\"iconfont icon_guanbi icon_guanbicolor remove-condition\"");

WriteLiteral(" title=\"删除\"");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteAttribute("value", Tuple.Create(" value=\"", 9751), Tuple.Create("\"", 9790)
            
            #line 335 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                            , Tuple.Create(Tuple.Create("", 9759), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 9759), false)
);

WriteLiteral("></a>\r\n                                    </span>\r\n");


            
            #line 337 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                }
                            }

            
            #line default
            #line hidden
WriteLiteral("\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n                            <input");

WriteAttribute("onclick", Tuple.Create(" onclick=\"", 10031), Tuple.Create("\"", 10214)
            
            #line 342 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                , Tuple.Create(Tuple.Create("", 10041), Tuple.Create("selectTreeType(\'", 10041), true)
            , Tuple.Create(Tuple.Create("", 10057), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.TreeType.ServiceQuestionClassification
            
            #line default
            #line hidden
, 10057), false)
, Tuple.Create(Tuple.Create("", 10098), Tuple.Create("\',\'选择服务问题类型\',\'", 10098), true)
            , Tuple.Create(Tuple.Create("", 10112), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.ServiceQuestion)
            
            #line default
            #line hidden
, 10112), false)
, Tuple.Create(Tuple.Create("", 10174), Tuple.Create("\',\'", 10174), true)
            , Tuple.Create(Tuple.Create("", 10177), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.ServiceQuestion
            
            #line default
            #line hidden
, 10177), false)
, Tuple.Create(Tuple.Create("", 10212), Tuple.Create("\')", 10212), true)
);

WriteAttribute("condition-range", Tuple.Create(" condition-range=\"", 10215), Tuple.Create("\"", 10268)
            , Tuple.Create(Tuple.Create("", 10233), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.ServiceQuestion
            , 10233), false)
);

WriteLiteral(" class=\"add-button\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" title=\"添加\"");

WriteLiteral(" value=\"+ 添加\"");

WriteLiteral(">\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n                    </td>\r\n                </tr>\r\n            </table>\r\n            <table");

WriteLiteral(" class=\"condition-table\"");

WriteAttribute("condition-type", Tuple.Create(" condition-type=\"", 10533), Tuple.Create("\"", 10583)
            , Tuple.Create(Tuple.Create("", 10550), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.EmployeeStyle
            , 10550), false)
);

WriteLiteral(">\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"td-left\"");

WriteLiteral(">职员类型</td>\r\n                    <td");

WriteLiteral(" class=\"td-right\"");

WriteLiteral(">\r\n                        <div");

WriteAttribute("id", Tuple.Create(" id=\"", 10731), Tuple.Create("\"", 10796)
            
            #line 363 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                        , Tuple.Create(Tuple.Create("", 10736), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.EmployeeStyle)
            
            #line default
            #line hidden
, 10736), false)
);

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n");


            
            #line 364 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                            if (Model != null && Model.DistributionSchemeConditionList != null && Model.DistributionSchemeConditionList.Count > 0)
                            {
                                foreach (var scheme in Model.DistributionSchemeConditionList.FindAll((t) => t.ConditionRange == ZalvoLio.Plugin.LorleVik.ConditionRangeType.EmployeeStyle))
                                {

            
            #line default
            #line hidden
WriteLiteral("                                    <span");

WriteLiteral(" class=\"condition\"");

WriteLiteral(">\r\n                                        <span");

WriteAttribute("value", Tuple.Create(" value=\"", 11386), Tuple.Create("\"", 11425)
            
            #line 367 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                           , Tuple.Create(Tuple.Create("", 11394), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 11394), false)
);

WriteLiteral(">");


            
            #line 367 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                                         Write(scheme.ConditionRangeName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                                        <a");

WriteLiteral(" class=\"iconfont icon_guanbi icon_guanbicolor remove-condition\"");

WriteLiteral(" title=\"删除\"");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteAttribute("value", Tuple.Create(" value=\"", 11607), Tuple.Create("\"", 11646)
            
            #line 368 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                            , Tuple.Create(Tuple.Create("", 11615), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 11615), false)
);

WriteLiteral("></a>\r\n                                    </span>\r\n");


            
            #line 370 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                }
                            }

            
            #line default
            #line hidden
WriteLiteral("\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n                            <input");

WriteAttribute("onclick", Tuple.Create(" onclick=\"", 11887), Tuple.Create("\"", 12048)
            
            #line 375 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                , Tuple.Create(Tuple.Create("", 11897), Tuple.Create("selectEnumType(\'", 11897), true)
            , Tuple.Create(Tuple.Create("", 11913), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Util.EnumType.EmployStyle
            
            #line default
            #line hidden
, 11913), false)
, Tuple.Create(Tuple.Create("", 11938), Tuple.Create("\',\'选择职员类型\',\'", 11938), true)
            , Tuple.Create(Tuple.Create("", 11950), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.EmployeeStyle)
            
            #line default
            #line hidden
, 11950), false)
, Tuple.Create(Tuple.Create("", 12010), Tuple.Create("\',\'", 12010), true)
            , Tuple.Create(Tuple.Create("", 12013), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.EmployeeStyle
            
            #line default
            #line hidden
, 12013), false)
, Tuple.Create(Tuple.Create("", 12046), Tuple.Create("\')", 12046), true)
);

WriteAttribute("condition-range", Tuple.Create(" condition-range=\"", 12049), Tuple.Create("\"", 12100)
            , Tuple.Create(Tuple.Create("", 12067), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.EmployeeStyle
            , 12067), false)
);

WriteLiteral(" class=\"add-button\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" title=\"添加\"");

WriteLiteral(" value=\"+ 添加\"");

WriteLiteral(">\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n                    </td>\r\n                </tr>\r\n            </table>\r\n            <table");

WriteLiteral(" class=\"condition-table\"");

WriteAttribute("condition-type", Tuple.Create(" condition-type=\"", 12365), Tuple.Create("\"", 12414)
            , Tuple.Create(Tuple.Create("", 12382), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.ProductStyle
            , 12382), false)
);

WriteLiteral(">\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"td-left\"");

WriteLiteral(">产品类型</td>\r\n                    <td");

WriteLiteral(" class=\"td-right\"");

WriteLiteral(">\r\n                        <div");

WriteAttribute("id", Tuple.Create(" id=\"", 12562), Tuple.Create("\"", 12626)
            
            #line 392 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                        , Tuple.Create(Tuple.Create("", 12567), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.ProductStyle)
            
            #line default
            #line hidden
, 12567), false)
);

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n");


            
            #line 393 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                            if (Model != null && Model.DistributionSchemeConditionList != null && Model.DistributionSchemeConditionList.Count > 0)
                            {
                                foreach (var scheme in Model.DistributionSchemeConditionList.FindAll((t) => t.ConditionRange == ZalvoLio.Plugin.LorleVik.ConditionRangeType.ProductStyle))
                                {

            
            #line default
            #line hidden
WriteLiteral("                                    <span");

WriteLiteral(" class=\"condition\"");

WriteLiteral(">\r\n                                        <span");

WriteAttribute("value", Tuple.Create(" value=\"", 13215), Tuple.Create("\"", 13254)
            
            #line 396 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                           , Tuple.Create(Tuple.Create("", 13223), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 13223), false)
);

WriteLiteral(">");


            
            #line 396 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                                         Write(scheme.ConditionRangeName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                                        <a");

WriteLiteral(" class=\"iconfont icon_guanbi icon_guanbicolor remove-condition\"");

WriteLiteral(" title=\"删除\"");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteAttribute("value", Tuple.Create(" value=\"", 13436), Tuple.Create("\"", 13475)
            
            #line 397 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                            , Tuple.Create(Tuple.Create("", 13444), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 13444), false)
);

WriteLiteral("></a>\r\n                                    </span>\r\n");


            
            #line 399 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                }
                            }

            
            #line default
            #line hidden
WriteLiteral("\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n                            <input");

WriteAttribute("onclick", Tuple.Create(" onclick=\"", 13716), Tuple.Create("\"", 13876)
            
            #line 404 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                , Tuple.Create(Tuple.Create("", 13726), Tuple.Create("selectTreeType(\'", 13726), true)
            , Tuple.Create(Tuple.Create("", 13742), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.TreeType.Product
            
            #line default
            #line hidden
, 13742), false)
, Tuple.Create(Tuple.Create("", 13768), Tuple.Create("\',\'选择产品类型\',\'", 13768), true)
            , Tuple.Create(Tuple.Create("", 13780), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.ProductStyle)
            
            #line default
            #line hidden
, 13780), false)
, Tuple.Create(Tuple.Create("", 13839), Tuple.Create("\',\'", 13839), true)
            , Tuple.Create(Tuple.Create("", 13842), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.ProductStyle
            
            #line default
            #line hidden
, 13842), false)
, Tuple.Create(Tuple.Create("", 13874), Tuple.Create("\')", 13874), true)
);

WriteAttribute("condition-range", Tuple.Create(" condition-range=\"", 13877), Tuple.Create("\"", 13927)
            , Tuple.Create(Tuple.Create("", 13895), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.ProductStyle
            , 13895), false)
);

WriteLiteral(" class=\"add-button\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" title=\"添加\"");

WriteLiteral(" value=\"+ 添加\"");

WriteLiteral(">\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n                    </td>\r\n                </tr>\r\n            </table>\r\n            <table");

WriteLiteral(" class=\"condition-table\"");

WriteAttribute("condition-type", Tuple.Create(" condition-type=\"", 14192), Tuple.Create("\"", 14242)
            , Tuple.Create(Tuple.Create("", 14209), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitArea
            , 14209), false)
);

WriteLiteral(">\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"td-left\"");

WriteLiteral(">客户地区</td>\r\n                    <td");

WriteLiteral(" class=\"td-right\"");

WriteLiteral(">\r\n                        <div");

WriteAttribute("id", Tuple.Create(" id=\"", 14390), Tuple.Create("\"", 14455)
            
            #line 425 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                        , Tuple.Create(Tuple.Create("", 14395), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitArea)
            
            #line default
            #line hidden
, 14395), false)
);

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n");


            
            #line 426 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                            if (Model != null && Model.DistributionSchemeConditionList != null && Model.DistributionSchemeConditionList.Count > 0)
                            {
                                foreach (var scheme in Model.DistributionSchemeConditionList.FindAll((t) => t.ConditionRange == ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitArea))
                                {

            
            #line default
            #line hidden
WriteLiteral("                                    <span");

WriteLiteral(" class=\"condition\"");

WriteLiteral(">\r\n                                        <span");

WriteAttribute("value", Tuple.Create(" value=\"", 15045), Tuple.Create("\"", 15084)
            
            #line 429 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                           , Tuple.Create(Tuple.Create("", 15053), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 15053), false)
);

WriteLiteral(">");


            
            #line 429 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                                         Write(scheme.ConditionRangeName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                                        <a");

WriteLiteral(" class=\"iconfont icon_guanbi icon_guanbicolor remove-condition remove-condition" +
"\"");

WriteLiteral(" title=\"删除\"");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteAttribute("value", Tuple.Create(" value=\"", 15283), Tuple.Create("\"", 15322)
            
            #line 430 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                                                                                        , Tuple.Create(Tuple.Create("", 15291), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 15291), false)
);

WriteLiteral("></a>\r\n                                    </span>\r\n");


            
            #line 432 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                }
                            }

            
            #line default
            #line hidden
WriteLiteral("\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n                            <input");

WriteAttribute("onclick", Tuple.Create(" onclick=\"", 15563), Tuple.Create("\"", 15694)
            
            #line 437 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                , Tuple.Create(Tuple.Create("", 15573), Tuple.Create("selectInterunitRegion(\'", 15573), true)
            , Tuple.Create(Tuple.Create("", 15596), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitArea)
            
            #line default
            #line hidden
, 15596), false)
, Tuple.Create(Tuple.Create("", 15656), Tuple.Create("\',\'", 15656), true)
            , Tuple.Create(Tuple.Create("", 15659), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitArea
            
            #line default
            #line hidden
, 15659), false)
, Tuple.Create(Tuple.Create("", 15692), Tuple.Create("\')", 15692), true)
);

WriteAttribute("condition-range", Tuple.Create(" condition-range=\"", 15695), Tuple.Create("\"", 15746)
            , Tuple.Create(Tuple.Create("", 15713), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitArea
            , 15713), false)
);

WriteLiteral(" class=\"add-button\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" title=\"添加\"");

WriteLiteral(" value=\"+ 添加\"");

WriteLiteral(">\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n                    </td>\r\n                </tr>\r\n            </table>\r\n            <table");

WriteLiteral(" class=\"condition-table\"");

WriteAttribute("condition-type", Tuple.Create(" condition-type=\"", 16011), Tuple.Create("\"", 16062)
            , Tuple.Create(Tuple.Create("", 16028), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitStyle
            , 16028), false)
);

WriteLiteral(">\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"td-left\"");

WriteLiteral(">客户主分类</td>\r\n                    <td");

WriteLiteral(" class=\"td-right\"");

WriteLiteral(">\r\n                        <div");

WriteAttribute("id", Tuple.Create(" id=\"", 16211), Tuple.Create("\"", 16277)
            
            #line 458 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                        , Tuple.Create(Tuple.Create("", 16216), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitStyle)
            
            #line default
            #line hidden
, 16216), false)
);

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n");


            
            #line 459 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                            if (Model != null && Model.DistributionSchemeConditionList != null && Model.DistributionSchemeConditionList.Count > 0)
                            {
                                foreach (var scheme in Model.DistributionSchemeConditionList.FindAll((t) => t.ConditionRange == ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitStyle))
                                {

            
            #line default
            #line hidden
WriteLiteral("                                    <span");

WriteLiteral(" class=\"condition\"");

WriteLiteral(">\r\n                                        <span");

WriteAttribute("value", Tuple.Create(" value=\"", 16868), Tuple.Create("\"", 16907)
            
            #line 462 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                           , Tuple.Create(Tuple.Create("", 16876), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 16876), false)
);

WriteLiteral(">");


            
            #line 462 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                                         Write(scheme.ConditionRangeName);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                                        <a");

WriteLiteral(" class=\"iconfont icon_guanbi icon_guanbicolor remove-condition\"");

WriteLiteral(" title=\"删除\"");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteAttribute("value", Tuple.Create(" value=\"", 17089), Tuple.Create("\"", 17128)
            
            #line 463 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                                                            , Tuple.Create(Tuple.Create("", 17097), Tuple.Create<System.Object, System.Int32>(scheme.ConditionRangeTypeId
            
            #line default
            #line hidden
, 17097), false)
);

WriteLiteral("></a>\r\n                                    </span>\r\n");


            
            #line 465 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                }
                            }

            
            #line default
            #line hidden
WriteLiteral("\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" float:left;\"");

WriteLiteral(">\r\n                            <input");

WriteAttribute("onclick", Tuple.Create(" onclick=\"", 17369), Tuple.Create("\"", 17533)
            
            #line 470 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                , Tuple.Create(Tuple.Create("", 17379), Tuple.Create("selectTreeType(\'", 17379), true)
            , Tuple.Create(Tuple.Create("", 17395), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Model.TreeType.InterunitStyle
            
            #line default
            #line hidden
, 17395), false)
, Tuple.Create(Tuple.Create("", 17421), Tuple.Create("\',\'选择客户分类\',\'", 17421), true)
            , Tuple.Create(Tuple.Create("", 17433), Tuple.Create<System.Object, System.Int32>(string.Format("{0}_data", ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitStyle)
            
            #line default
            #line hidden
, 17433), false)
, Tuple.Create(Tuple.Create("", 17494), Tuple.Create("\',\'", 17494), true)
            , Tuple.Create(Tuple.Create("", 17497), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitStyle
            
            #line default
            #line hidden
, 17497), false)
, Tuple.Create(Tuple.Create("", 17531), Tuple.Create("\')", 17531), true)
);

WriteAttribute("condition-range", Tuple.Create(" condition-range=\"", 17534), Tuple.Create("\"", 17586)
            , Tuple.Create(Tuple.Create("", 17552), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitStyle
            , 17552), false)
);

WriteLiteral(" class=\"add-button\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" title=\"添加\"");

WriteLiteral(" value=\"+ 添加\"");

WriteLiteral(">\r\n                        </div>\r\n                        <div");

WriteLiteral(" style=\" clear:both;\"");

WriteLiteral("></div>\r\n                    </td>\r\n                </tr>\r\n            </table>\r\n        </fieldset>\r\n\r\n    </form>\r\n    <div");

WriteLiteral(" id=\"buttons\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btSave\"");

WriteLiteral(" name=\"btSave\"");

WriteLiteral(" value=\"保存\"");

WriteLiteral(" tabindex=\"20\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"btClose\"");

WriteLiteral(" name=\"btClose\"");

WriteLiteral(" value=\"关闭\"");

WriteLiteral(" tabindex=\"21\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" />\r\n    </div>\r\n");



            
            #line 487 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
});

            
            #line default
            #line hidden


            
            #line 490 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
DefineSection("Script", () => {

            
            #line default
            #line hidden
WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n\r\n    var userEmployeeBox, userDutyBox, userDepartmentBox, userSelectedDepartment" +
" = [];\r\n\r\n");


            
            #line 495 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
    if (Model.DistributionSchemeEmployeeList != null)
    {
        foreach (var item in Model.DistributionSchemeEmployeeList.FindAll(item => item.RangeType == UserRangeType.Department))
        {

            
            #line default
            #line hidden
WriteLiteral("                ");



WriteLiteral("\r\n    userSelectedDepartment.push(\'");


            
            #line 500 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
    Write(item.RangeTypeId);

            
            #line default
            #line hidden
WriteLiteral("\');\r\n    ");



WriteLiteral("\r\n");


            
            #line 502 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
        }
    }

            
            #line default
            #line hidden
WriteLiteral(@"
        function getSchemeCondition() {

            var schemeCondition = [];
            $('.condition-table').each(function (index, item) {

                var conditionType = $(this).attr('condition-type');
                $('#' + conditionType + '_data .condition span[value]').each(function () {

                    var condition = { 'ConditionRangeTypeId': $(this).attr('value'), 'ConditionRange': conditionType, 'ConditionRangeName': '' };

                    if (conditionType == '");


            
            #line 515 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
    Write(ZalvoLio.Plugin.LorleVik.ConditionRangeType.InterunitArea);

            
            #line default
            #line hidden
WriteLiteral(@"') {

                        condition.ConditionRangeName = $(this).html();

                    }

                    schemeCondition.push(condition);

                });

            });

            return schemeCondition;

        }
        //
        function buildConditionHtml(text,value)
        {
            return ['<span class=""condition""><span value=""', value, '"">', text, '</span><a class=""iconfont icon_guanbi icon_guanbicolor remove-condition"" title=""删除"" href=""javascript:void(0)"" value=""', value, '""></a></span>'].join('');
        }
        //
        function selectTreeType(treeType, title, container, conditionType) {

            top.crm.widgets.Dialog.showModal({
                url: convertUrl('~/Common/TreeList/?type=' + treeType + '&coTempletId=1&DisabledTemplateifferentNode=false&disabledNodes=&isManagePage=False&isMultiSelect=true'), title: title, width: 600, height: 500, maximized: false, callback: function (res) {

                var c = $('#' + container), html = [];

                if ($.isArray(res) && res.length > 0) {

                    var schemeCondition = getSchemeCondition();

                    $.each(res, function (index, item) {
                        var isExists = false;
                        for (var i = 0; i < schemeCondition.length; i++) {

                            if (schemeCondition[i].ConditionRangeTypeId == item.value && schemeCondition[i].ConditionRange == conditionType) {
                                isExists = true;
                                break;
                            } 

                        }

                        if (isExists)
                        {
                            return true;
                        }

                        html.push(buildConditionHtml(item.text, item.value));

                    });
                    c.append(html.join(''));
                }

            }
        });

    }
    //
        function selectInterunitRegion(container, conditionType) {

        top.crm.widgets.Dialog.showModal({
            url: convertUrl('~/Common/InterunitRegionSelect/'), title: '选择客户地区', width: 350, height: 180, maximized: false, callback: function (res) {

                var c = $('#' + container), html = [];

                if ($.isArray(res) && res.length > 0) {

                    var schemeCondition = getSchemeCondition();

                    var isExists = false;
                    for (var i = 0; i < schemeCondition.length; i++) {

                        if (schemeCondition[i].ConditionRangeName == res[0] && schemeCondition[i].ConditionRange == conditionType) {
                            isExists = true;
                            break;
                        }

                    }

                    if (!isExists) {
                        c.append(buildConditionHtml(res[0], 0));
                    }

                }

            }
        });

    }

    function selectEnumType(enumType, title, container, conditionType) {

        top.crm.widgets.Dialog.showModal({
            url: convertUrl('~/Common/SelectEnumList/?enumType=' + enumType + '&isSingle=false'), title: title, width: 600, height: 500, maximized: false, callback: function (res) {

                var c = $('#' + container), html = [];

                if ($.isArray(res) && res.length > 0) {

                    var schemeCondition = getSchemeCondition();

                    $.each(res, function (index, item) {

                        var isExists = false;
                        for (var i = 0; i < schemeCondition.length; i++) {

                            if (schemeCondition[i].ConditionRangeTypeId == item.ID && schemeCondition[i].ConditionRange == conditionType) {
                                isExists = true;
                                break;
                            }

                        }

                        if (isExists) {
                            return true;
                        }

                        html.push(buildConditionHtml(item.Name, item.ID));

                    });

                    c.append(html.join(''));

                }

            }
        });

    }

    //

    $(function () {

        var layoutBase = crm.widgets.LayoutBase;
        var messageBox = top.crm.widgets.MessageBox;

        //布局
        crm.widgets.ViewPort.getInstance().load(function () {

            $('.condition-table').delegate('.condition .remove-condition', 'click', function () {

                $(this).parent().remove();

            });

            //
            $('#Subject').focus();
            crm.widgets.Validate.addValidates([
                { target: 'Subject', allowEmpty: false, emptyErrMsg: '派单方案名称不能为空。' }
            ]);

            $('#btSave').click(function () {
                save();
            });

            $('#btClose').click(function () {
                top.crm.widgets.Dialog.close2(window);
            });

            $(document.body).click(function (e) {

                var el = e.target;
                var elid = e.target.id;
                if (elid == 'AddUserEmployee' || elid == 'AddUserDuty' || elid == 'AddUserDepartment') {

                    var range = $(e.target).attr('range'), object = $(e.target).attr('object');
                    addBoxOption(range, object);

                }
                else if (elid == 'DeleteUserEmployee' || elid == 'DeleteUserDuty' || elid == 'DeleteUserDepartment') {

                    var range = $(e.target).attr('range'), object = $(e.target).attr('object');
                    deleteBoxOption(range, object);

                }
                else if (elid == 'ClearUserEmployee' || elid == 'ClearUserDuty' || elid == 'ClearUserDepartment') {

                    var range = $(e.target).attr('range'), object = $(e.target).attr('object');
                    clearBoxOption(range, object);

                }

            })
            //
            userDepartmentBox = new crm.widgets.ListBox({
                renderTo: 'UserDepartmentList',
                width: 'auto',
                height: 250
            });
            //
            userDutyBox = new crm.widgets.ListBox({
                renderTo: 'UserDutyList',
                width: 'auto',
                height: 250
            });
            //
            userEmployeeBox = new crm.widgets.ListBox({
                renderTo: 'UserEmployeeList',
                width: 'auto',
                height: 250
            });
            //

        }).resize(function () {
            //
        }).init({
            m: { content: { t: layoutBase.ContentType.DomNode, v: 'form1' }, margin: '5' },
            b: { height: 32, minHeight: 32, maxHeight: 32, split: false, margin: '5', content: { t: layoutBase.ContentType.DomNode, v: 'buttons' } }
        })

        var save = function () {
            var scheme = $.formSerialize('form1');

            var schemeEmployee = getUserArray();
            if (schemeEmployee.length > 0) {

                scheme.schemeEmployeeJson = $.JSON.encode(schemeEmployee);

            }
            else {

                scheme.schemeEmployeeJson = '';

            }

            var schemeCondition = getSchemeCondition();
            if (schemeCondition.length > 0) {

                scheme.schemeConditionJson = $.JSON.encode(schemeCondition);

            }
            else {

                scheme.schemeConditionJson = '';

            }
            //
            if (crm.widgets.Validate.validateAll()) {
                messageBox.waitBox('正在保存派单方案...', 100000);
                $.post('");


            
            #line 810 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                   Write(ZalvoLio.Common.Web.ResourceRef.Url("~/Plug_QYHInterunitCircle/SaveDistributionScheme/"));

            
            #line default
            #line hidden
WriteLiteral(@"', scheme, function (res) {
                    messageBox.closeWaitbox();
                    if (res.error) {

                        messageBox.error(res.error.message, ""操作错误"");

                    }
                    else {
                        messageBox.success(""派单方案保存成功。"", ""操作成功"", function () {

                            top.crm.widgets.Dialog.close2(window, true, true);

                        });
                    }
                }, 'json');
            }
        }
    });

    var getUserArray = function () {
        var user = [];
        $.each(userEmployeeBox.items, function (index, item) {
            user.push({ 'RangeTypeId': item.value, 'RangeType': '");


            
            #line 843 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                          Write(ZalvoLio.Model.UserRangeType.Employee);

            
            #line default
            #line hidden
WriteLiteral(@"' });
        });
        $.each(userDutyBox.items, function (index, item) {
            user.push({ 'RangeTypeId': item.value, 'RangeType': '");


            
            #line 846 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                          Write(ZalvoLio.Model.UserRangeType.Duty);

            
            #line default
            #line hidden
WriteLiteral(@"' });
        });
        $.each(userDepartmentBox.items, function (index, item) {
            user.push({ 'RangeTypeId': item.value, 'RangeType': '");


            
            #line 849 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                                          Write(ZalvoLio.Model.UserRangeType.Department);

            
            #line default
            #line hidden
WriteLiteral(@"' });
        });
        return user;
    }

    var getBoxProperty = function (range, object) {
        var box, title;
        if (range == 'user' && object == '");


            
            #line 855 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                    Write(ZalvoLio.Model.UserRangeType.Employee);

            
            #line default
            #line hidden
WriteLiteral(@"') {
            box = userEmployeeBox;
            title = '选择派单人';
        }
        else if (range == 'user' && object == '");


            
            #line 858 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                         Write(ZalvoLio.Model.UserRangeType.Duty);

            
            #line default
            #line hidden
WriteLiteral(@"') {
            box = userDutyBox;
            title = '选择派单人归属岗位';
        }
        else if (range == 'user' && object == '");


            
            #line 861 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
                                         Write(ZalvoLio.Model.UserRangeType.Department);

            
            #line default
            #line hidden
WriteLiteral(@"') {
            box = userDepartmentBox;
            title = '选择派单人归属部门';
        }
        return { box: box, title: title };
    }

    var addBoxOption = function (range, object) {
        var property = getBoxProperty(range, object);
        switch (object) {
            case '");


            
            #line 870 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
             Write(ZalvoLio.Model.UserRangeType.Employee);

            
            #line default
            #line hidden
WriteLiteral(@"':
                openSelectEmployee(property.title, property.box);
                break;
            case '");


            
            #line 872 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
             Write(ZalvoLio.Model.UserRangeType.Duty);

            
            #line default
            #line hidden
WriteLiteral(@"':
                openSelectDuty(property.title, property.box);
                break;
            case '");


            
            #line 874 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
             Write(ZalvoLio.Model.UserRangeType.Department);

            
            #line default
            #line hidden
WriteLiteral(@"':
                openSelectDepartment(property.title, property.box, userSelectedDepartment);
                break;
        }
    }

    var deleteBoxOption = function (range, object) {
        var property = getBoxProperty(range, object);
        deleteBoxItem(property.box);
    }

    var clearBoxOption = function (range, object) {
        var property = getBoxProperty(range, object);
        clearBoxItem(property.box);
    }

    var deleteBoxItem = function (box) {
        if (box.selectedIndex == -1 || box.selectedIndex == undefined) {
            top.crm.widgets.MessageBox.error('请首先选择要删除的项。', '操作错误');
        }
        else {
            $.isObject(box) ? box.options.remove(box.selectedIndex) : undefined;
            if (box == userDepartmentBox) {
                userSelectedDepartment.splice(box.selectedIndex, 1);
            }
        }
    }

    var clearBoxItem = function (box) {
        $.isObject(box) ? box.options.clear() : undefined;
        if (box == userDepartmentBox) {
            userSelectedDepartment = [];
        }
    }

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

    var openSelectDuty = function (title, object) {
        crm.Post.ShowPost(title, function (v) {
            if (v) {
                $.foreach_array(function (item) {
                    if (isExists(item.ID, object.items)) {
                        return false;
                    }
                    object.options.add({ text: item.Name, value: item.ID });
                }, v);
            }
        }, true);
    }

    var openSelectDepartment = function (title, object, selected) {
        top.crm.widgets.Dialog.showModal({
            url: '");


            
            #line 939 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
             Write(ZalvoLio.Common.Web.ResourceRef.Url("~/SystemManage/UserGroupMoreDepartmentTemp/?"));

            
            #line default
            #line hidden
WriteLiteral(@"',
            title: '选择部门',
            width: 800,
            height: 600,
            maximized: false,
            parent: window,
            args: selected,
            callback: function (v) {
                if (v) {
                    if ($.isArray(v)) {
                        $.foreach_array(function (item) {
                            if (isExists(item.value, object.items)) {
                                return false;
                            }
                            selected.push(item.value);
                            object.options.add({ text: item.text, value: item.value });
                        }, v);
                    } else {
                        var arr = [];
                        arr.push(v);
                        $.foreach_array(function (item) {
                            if (isExists(item.value, object.items)) {
                                return false;
                            }
                            selected.push(item.value);
                            object.options.add({ text: item.text, value: item.value });
                        }, arr);
                    }
                }
            }
        });
    }

    var openSelectEmployee = function (title, object) {
        crm.BizObjectSelect.openEmployeeSelectDig2(title, false, undefined, true, true, true, false, '', '', function (v) {
            if (v) {
                $.foreach_array(function (item) {
                    if (isExists(item.TypeId, object.items)) {
                        return false;
                    }
                    object.options.add({ text: item.Name, value: item.TypeId });
                }, v);
            }
        });
    }

    </script>
");



            
            #line 998 "..\..\Plug\QYHInterunitCircle\Views\Plug_QYHInterunitCircle\DistributionSchemeOperate.cshtml"
});

            
            #line default
            #line hidden

        }
    }
}
#pragma warning restore 1591
