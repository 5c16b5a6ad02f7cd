#pragma warning disable 1591

namespace ASP
{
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
    using ZalvoLio.Common.Model;
    using ZalvoLio.Common.UIControls;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Model;
    using ZalvoLio.Plugin.LorleVik;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ServiceRequestList.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_ServiceRequestList_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Views_Plug_QYHInterunitCircle_ServiceRequestList_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 2 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
 
    ViewBag.Title = "服务请求列表";
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModuleGroup(this, "ListPage");
    ResourceRef.IncludeUIModule(this, new UIModuleType[] { UIModuleType.EasyUI, UIModuleType.Validate, UIModuleType.DialogAndMessagebox, UIModuleType.CalendarGrass, UIModuleType.PopupWidget, UIModuleType.Tree, UIModuleType.Picture, UIModuleType.DropdownList, UIModuleType.Toolbar });

    ServiceRequestRightInfo serviceRequestRight = ViewBag.ServiceRequestRight;
    var serviceRequestConfig = (ServiceRequestConfigInfo)ViewBag.ServiceRequestConfig;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");


            #line 13 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
  
    DefineSection("Style", () =>
    {

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        .td1 {\r\n            width: 112px;\r\n        }\r\n\r\n        .td2 {\r\n            width: 106px;\r\n        }\r\n\r\n        .td3 {\r\n            width: 96px;\r\n        }\r\n\r\n        .th {\r\n            text-align: right;\r\n            width: 80px;\r\n        }\r\n\r\n        .searchform {\r\n            table-layout: fixed;\r\n        }\r\n\r\n        .icon_imjianshao {\r\n            color: red;\r\n        }\r\n    </style>\r\n");

            
            #line default
            #line hidden
            
            #line 51 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
    }
    );

            
            #line default
            #line hidden
WriteLiteral("\r\n");


            #line 53 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
  
    DefineSection("Body", () =>
    {

            
            #line default
            #line hidden
WriteLiteral("\r\n    <div");

WriteLiteral(" id=\"searchbar\"");

WriteLiteral(" style=\"display:none\"");

WriteLiteral(">\r\n        <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n            <table");

WriteLiteral(" id=\"searchFilter\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(" cellspacing=\"5\"");

WriteLiteral(" class=\"searchform\"");

WriteLiteral(">\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">模糊：</td>\r\n                    <td>\r\n                        <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" id=\"Keywords\"");

WriteLiteral(" name=\"Keywords\"");

WriteLiteral(" tabindex=\"1\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral(" style=\"width:103px\"");

WriteLiteral(" maxlength=\"50\"");

WriteLiteral(" />\r\n                    </td>\r\n                    <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">部门：</td>\r\n                    <td>\r\n");

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 79 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "Department", TreeType.Department, 3, 108, 1, "", false, true, "", false, true, "")));

            
            #line default
            #line hidden
WriteLiteral("\r\n                    </td>\r\n                    <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">职员类型：</td>\r\n                    <td>\r\n");

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 88 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.ShowDynamicEnumList(this, EnumType.EmployStyle, "EmployeeStyleID", 2, null, true, null, new List<ListItem> { new ListItem { Text = "-全部-", Value = "" } }, 108, false, false, true, false, false, null)));

            
            #line default
            #line hidden
WriteLiteral("\r\n                    </td>\r\n                    <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">问题分类：</td>\r\n                    <td>\r\n");

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 110 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "QuestionClassification", TreeType.ServiceQuestionClassification, "", "", 0, 108, 1, "", false, true, "", "", false)));

            
            #line default
            #line hidden
WriteLiteral("\r\n                    </td>\r\n                    <td>\r\n");

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 115 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.SearchBtn(this, "btSearch", "查询", true, "", "showMoreCond")));

            
            #line default
            #line hidden
WriteLiteral("\r\n                    </td>\r\n                </tr>\r\n            </table>\r\n            <table");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(" cellspacing=\"5\"");

WriteLiteral(" border=\"0\"");

WriteLiteral(" class=\"searchform\"");

WriteLiteral(" id=\"moreconditions\"");

WriteLiteral(" style=\"display:none;\"");

WriteLiteral(">\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">客户主分类：</td>\r\n                    <td>\r\n");

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 130 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "InterunitStyleTypeId", TreeType.InterunitStyle, 4, 108, 1, "", false, true, "", false, true, "")));

            
            #line default
            #line hidden
WriteLiteral("\r\n                    </td>\r\n                    <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">产品分类：</td>\r\n                    <td>\r\n");

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 139 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "ProductStyleTypeId", TreeType.CommodityStyle, 0, "", 108, 1, "", false, true, true, false)));

            
            #line default
            #line hidden
WriteLiteral("\r\n                    </td>\r\n                    <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">创建时间：</td>\r\n                    <td");

WriteLiteral(" colspan=\"4\"");

WriteLiteral(">\r\n");

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 144 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.PopupCalendar(this, "StartCreateTime", false, true, true, DateTime.Now.AddMonths(-1), 108, "")));

            
            #line default
            #line hidden
WriteLiteral("~");

            
            #line 144 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                         Write(Html.Raw(CrmCommonWidgets.PopupCalendar(this, "EndCreateTime", false, true, true, "StartCreateTime", DateTime.Now, 108, false, "", true, "", "", "")));

            
            #line default
            #line hidden
WriteLiteral("\r\n                    </td>\r\n                </tr>\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">处理状态：</td>\r\n                    <td>\r\n                        <select");

WriteLiteral(" id=\"RequestServiceState\"");

WriteLiteral(" name=\"RequestServiceState\"");

WriteLiteral(">\r\n                            <option");

WriteLiteral(" value=\"-1\"");

WriteLiteral(">全部</option>\r\n");

            
            #line default
            #line hidden
            
            #line 157 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                             foreach (var item in Enum.GetValues(typeof(ServiceRequestStatusType)))
                            {
                                var name = CommunityEntityTool.GetEnumDescription((ServiceRequestStatusType)item);
                                var value = (int)item;

            
            #line default
            #line hidden
WriteLiteral("                                <option");

WriteAttribute("value", Tuple.Create(" value=\"", 4462), Tuple.Create("\"", 4478)
            
            #line 160 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
, Tuple.Create(Tuple.Create("", 4470), Tuple.Create<System.Object, System.Int32>(value
            
            #line default
            #line hidden
, 4470), false)
);

WriteLiteral(">");

            
            #line 160 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                       Write(name);

            
            #line default
            #line hidden
WriteLiteral("</option>\r\n");

            
            #line 161 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                            }

            
            #line default
            #line hidden
WriteLiteral("                        </select>\r\n                    </td>\r\n                    <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">服务处理人：</td>\r\n                    <td");

WriteLiteral(" colspan=\"6\"");

WriteLiteral(">\r\n");

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 166 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(Html.Raw(CrmCommonWidgets.EmployeeCommBox2(this, "HandleEmployee", "服务处理人", true, new EmployeeCommBox2Options()
                   {
                       commonPersonalGroupType = null,
                       onlyHasCheckRight = false,
                       checkRightTypeStr = "",
                       onlyoperator = false,
                       excludeids = null,
                       includeself = true,
                       includeadmin = true,
                       includeinactive = true
                   }, 108, 2, new List<EmployeeInfo> { new EmployeeInfo { TypeID = "", Name = "全部" } }, true, "", "", false, true, null, true, false, true, "")));

            
            #line default
            #line hidden
WriteLiteral("\r\n                    </td>\r\n                </tr>\r\n            </table>\r\n        </form>\r\n    </div>\r\n");

            
            #line 183 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
    }
    );

            
            #line default
            #line hidden
WriteLiteral("\r\n");


            #line 185 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
  
    DefineSection("Script", () =>
    {

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n    var gv;\r\n    var messageBox = top.crm.widgets.MessageBox;\r\n    //\r\n    function jsArg(v) {\r\n        return String(v).replace(/[\\\\'\"<>&]/g, function (c) {\r\n            return '\\\\x' + ('0' + c.charCodeAt(0).toString(16)).slice(-2);\r\n        });\r\n    }\r\n\r\n    function reloadthis() {\r\n        gv.reload(gv.pager.pageIndex);\r\n    }\r\n    //\r\n    function modifyServiceRequestStatus(id, status, name) {\r\n\r\n        var title;\r\n        if (status == \'");

            
            #line default
            #line hidden
            
            #line 203 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                  Write(ServiceRequestStatusType.Completed);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n\r\n            title = \'终止\';\r\n        }\r\n        else if (status == \'");

            
            #line default
            #line hidden
            
            #line 207 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(ServiceRequestStatusType.Dispatching);

            
            #line default
            #line hidden
WriteLiteral("\') {\r\n            title = \'完工\';\r\n        }\r\n\r\n        messageBox.okcancel(\'确定要\' + title + \'服务请求单“\' + name + \'”吗？\', \'确认\' + title, function () {\r\n            $.post(\'");

            
            #line default
            #line hidden
            
            #line 211 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
               Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ModifyServiceRequestStatus/"));

            
            #line default
            #line hidden
WriteLiteral("\', { \'serviceRequestId\': id, \'status\': status }, function (res) {\r\n                if (res." +
"error) {\r\n                    messageBox.error(res.error.message, \"操作错误\");\r\n           " +
"     }\r\n                else {\r\n                    messageBox.success(title + \"成功。\", " +
"\"操作成功\", function () {\r\n                        gv.reload();\r\n                    });" +
"\r\n                }\r\n            }, \'json\');\r\n        });\r\n\r\n    }\r\n    //\r\n    $(func" +
"tion () {\r\n\r\n        var selects = $(\'#RequestServiceState\').each(function (i, item) {\r\n  " +
"          new crm.widgets.DropDownListBox({\r\n                id: item.id,\r\n                wi" +
"dth: 108,\r\n                allowClear: false,\r\n                validater: null\r\n            " +
"});\r\n        });\r\n\r\n        var layoutBase = crm.widgets.LayoutBase;\r\n        var cold =" +
" crm.widgets.DataView.CrmDateTimeColumn;\r\n        var coln = crm.widgets.DataView.Column;\r\n\r\n  " +
"      //工具条\r\n        var toolbar1 = new crm.widgets.Toolbar({\r\n            btClick: fun" +
"ction (toolbar, item) {\r\n\r\n                var idList = gv.getSelectedValues();\r\n\r\n         " +
"       if (item.name === \'ADD\') {\r\n                    top.crm.widgets.Dialog.show({\r\n      " +
"                  title: \'添加\', url: \'");

            
            #line default
            #line hidden
            
            #line 255 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                      Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestOperate/"));

            
            #line default
            #line hidden
WriteLiteral("\',\r\n                        width: 620, height: 530, isCenter: true, maximized: false, " +
"parent: window, callback: \'reloadthis\'\r\n                    });\r\n                }\r\n       " +
"         else if (item.name === \'EDIT\') {\r\n\r\n                    var selected = gv.getSel" +
"ectedDataView();\r\n                    if (selected.length <= 0) {\r\n                        to" +
"p.crm.widgets.MessageBox.error(\'至少选择一项数据。\', \"操作错误\");\r\n\r\n                    }\r\n   " +
"                 else {\r\n\r\n                        var lawful = [];\r\n\r\n                   " +
"     for (var i = 0; i < selected.length; i++) {\r\n                            //过滤不符合条件的数" +
"据\r\n                            if (\'");

            
            #line default
            #line hidden
            
            #line 278 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                    Write(serviceRequestRight.OperationRight & 32);

            
            #line default
            #line hidden
WriteLiteral("\' != \'");

            
            #line default
            #line hidden
            
            #line 278 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                     Write(32);

            
            #line default
            #line hidden
WriteLiteral("\' && \'");

            
            #line default
            #line hidden
            
            #line 278 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                       Write(serviceRequestRight.OperationRight & 16);

            
            #line default
            #line hidden
WriteLiteral("\' == \'");

            
            #line default
            #line hidden
            
            #line 278 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                                                  Write(16);

            
            #line default
            #line hidden
WriteLiteral("\' && !(selected[i].CreatorTypeId == \'");

            
            #line default
            #line hidden
            
            #line 278 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                                                                                                                              Write(ViewBag.CurrentUser);

            
            #line default
            #line hidden
WriteLiteral("\' || selected[i].CurrentUserIsAssigner || selected[i].DistributionEmployeeTypeId =" +
"= \'");

            
            #line default
            #line hidden
            
            #line 278 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                             Write(ViewBag.CurrentUser);

            
            #line default
            #line hidden
WriteLiteral("\')) {\r\n\r\n                                top.crm.widgets.MessageBox.error(\'不能批量修" +
"改无权限的数据，请重新选择。\', \"操作错误\");\r\n                                return;\r\n\r\n     " +
"                       }\r\n\r\n                            lawful.push(selected[i].Id);\r\n     " +
"                   }\r\n\r\n                        top.crm.widgets.Dialog.showModal({\r\n        " +
"                    url: \'");

            
            #line default
            #line hidden
            
            #line 295 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                               Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestFiledSelect/?serviceRequestIds="));

            
            #line default
            #line hidden
WriteLiteral("\' + lawful.join(\",\"),\r\n                            title: \'服务请求单批量修改字段选择\',\r\n  " +
"                          maximized: false,\r\n                            width: 350,\r\n      " +
"                      height: 160,\r\n                            parent: window,\r\n              " +
"              callback: \'reloadthis\',\r\n                            titleCloseBtCallback: false" +
"\r\n                        });\r\n                    }\r\n\r\n\r\n                }\r\n              " +
"  else if (item.name === \'Distribution\') {\r\n                    if (!checkItem(idList)) {\r\n" +
"                        return;\r\n                    }\r\n                    top.crm.widgets" +
".Dialog.show({\r\n                        url: \'");

            
            #line default
            #line hidden
            
            #line 318 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                           Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/DistributionOperate/?serviceRequestIds="));

            
            #line default
            #line hidden
WriteLiteral("\' + idList.join(\",\"),\r\n                        title: \'批量派工\',\r\n                 " +
"       maximized: false,\r\n                        width: 900,\r\n                        heigh" +
"t: 600,\r\n                        parent: window,\r\n                        callback: \'reloadth" +
"is\',\r\n                        titleCloseBtCallback: false\r\n                    });\r\n          " +
"      }\r\n                else if (item.name === \'RELOAD\') {\r\n                    gv.reload(" +
");\r\n                }\r\n            },\r\n            items: [\r\n");

            
            #line default
            #line hidden
            
            #line 340 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                if ((serviceRequestRight.OperationRight & 8) == 8)
                {

            
            #line default
            #line hidden
WriteLiteral("                        ");

WriteLiteral("\r\n                { name: \'ADD\', text: \'添加\', iconCls: \'icon_enum_add\' },\r\n        " +
"        ");

WriteLiteral("\r\n");

            
            #line default
            #line hidden
            
            #line 345 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 346 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                if ((serviceRequestRight.OperationRight & 32) == 32 || (serviceRequestRight.OperationRight & 16) == 16)
                {

            
            #line default
            #line hidden
WriteLiteral("                        ");

WriteLiteral("\r\n                { name: \'EDIT\', text: \'批量修改\', iconCls: \'icon_piliangxiugai\' },\r\n   " +
"             ");

WriteLiteral("\r\n");

            
            #line default
            #line hidden
            
            #line 351 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 352 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                if ((serviceRequestRight.OperationRight & 256) == 256)
                {

            
            #line default
            #line hidden
WriteLiteral("                        ");

WriteLiteral("\r\n                { name: \'Distribution\', text: \'批量派单\', iconCls: \'icon_piliangpai" +
"dan\' },\r\n                ");

WriteLiteral("\r\n");

            
            #line default
            #line hidden
            
            #line 357 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("                { name: \'RELOAD\', text: \'刷新\', iconCls: \'icon_reload\' }\r\n\r\n      " +
"      ]\r\n        });\r\n\r\n        //表格\r\n        gv = new crm.widgets.DataView({\r\n     " +
"       tableKeyName: \'Id\', asyncLoad: true, usePager: true, allowMouseEffect: false, showFoot" +
"er: false, showSelectColumn: true, selectMode: \'m\',\r\n            tableCaption: { content: {" +
" t: layoutBase.ContentType.DomNode, v: \'searchbar\' }, height: 40 },\r\n            columnItems:" +
" [\r\n                new coln({ displayName: \'操作\', bindName: \'Operate\', itemAlign: \'cente" +
"r\', width: 120 }),\r\n                new coln({ displayName: \'状态\', bindName: \'StatusName\'" +
", width: 80, sortable: true, sortMode: \'server\', sortOrder: \'asc\', sortCallback: gv_Sort }),\r\n " +
"               new coln({ displayName: \'问题分类\', bindName: \'QuestionStyleName\', width: 12" +
"0 }),\r\n                new coln({ displayName: \'服务部门\', bindName: \'DepartmentName\', widt" +
"h: 140, sortable: true, sortMode: \'server\', sortOrder: \'asc\', sortCallback: gv_Sort }),\r\n     " +
"           new coln({ displayName: \'服务处理人\', bindName: \'ExcutorName\', width: 140, sortable" +
": true, sortMode: \'server\', sortOrder: \'asc\', sortCallback: gv_Sort }),\r\n                new" +
" coln({ displayName: \'客户名称\', bindName: \'InterunitName\', width: 80 }),\r\n                new" +
" coln({ displayName: \'联系人名称\', bindName: \'LinkManName\', width: 140 }),\r\n                " +
"new coln({ displayName: \'联系人手机\', bindName: \'LinkManMobie\', width: 140 }),\r\n             " +
"   new coln({ displayName: \'问题描述\', bindName: \'QuestionDescription\', width: 500, autoWidth" +
": true }),\r\n                new coln({ displayName: \'创建人\', bindName: \'CreatorName\', widt" +
"h: 140 }),\r\n                new cold({ displayName: \'创建时间\', bindName: \'CreateDate\', widt" +
"h: 140 }),\r\n                new coln({ displayName: \'服务请求地址\', bindName: \'Address\', width:" +
" 320 }),\r\n                new coln({ displayName: \'服务单\', bindName: \'ServiceTypeId\', width:" +
" 60 })\r\n            ],\r\n            dataLoadCallback: function (pageIndex, userParams, dat" +
"aview) {\r\n                var pars = [];\r\n                var empId = $(\'#EmployeeStyleID " +
"option:selected\').val();\r\n                empId = empId == \"0\" ? \"\" : empId;\r\n               " +
" pars.push(\'PageIndex=\', pageIndex);\r\n                pars.push(\'&PageSize=\', dataview.pageS" +
"ize);\r\n                pars.push(\'&Keywords=\', encodeURIComponent($(\'#Keywords\').val()));\r\n          " +
"      pars.push(\'&DepartmentStyleTypeId=\', $(\'#Department\').val());\r\n                pars.pu" +
"sh(\'&EmployeeStyleTypeId=\', empId);\r\n                pars.push(\'&QuestionStyleTypeId=\', $(\'#Q" +
"uestionClassification\').val());\r\n                pars.push(\'&StartTime=\', $(\'#StartCreateTime" +
"\').val());\r\n                pars.push(\'&EndTime=\', $(\'#EndCreateTime\').val());\r\n              " +
"  pars.push(\'&InterunitStyleTypeId=\', $(\'#InterunitStyleTypeId\').val());\r\n                pa" +
"rs.push(\'&ProductStyleTypeId=\', $(\'#ProductStyleTypeId\').val());\r\n                pars.push(" +
"\'&RequestServiceState=\', $(\'#RequestServiceState option:selected\').val());\r\n                " +
"pars.push(\'&ExcutorTypeID=\', $(\'#HandleEmployee\').val());\r\n\r\n                if (!$.isEmpty(da" +
"taview.defaultSortColumn, false)) {\r\n\r\n                    pars.push(\'&SortColumn=\', dataview.d" +
"efaultSortColumn);\r\n                    pars.push(\'&SortOrder=\', dataview.defaultSortColumnOrder);" +
"\r\n                }\r\n\r\n                crm.widgets.DataViewHelper.postData(gv, \'");

            
            #line default
            #line hidden
            
            #line 391 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                   Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/GetServiceRequestList/?"));

            
            #line default
            #line hidden
WriteLiteral("\' + pars.join(\'\'));\r\n            },\r\n            dataRowBinding: function (row" +
", dvRow) {\r\n\r\n                //服务请求详情事件\r\n                row.cells[2].text = \"<a href=\\" +
"\"javascript:void(0)\\\" onclick=\\\"javascript:Detail(\'\" + dvRow.Id + \"\')\\\" >\" + row.cells[2].te" +
"xt + \"</a>\";\r\n\r\n                var operateButton = [];\r\n                //操作的必要条件，未派" +
"单或者正在派单中并且派单人是当前用户\r\n                if (dvRow.Status == \'");

            
            #line default
            #line hidden
            
            #line 400 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                Write(0);

            
            #line default
            #line hidden
WriteLiteral("\' || (dvRow.Status == \'");

            
            #line default
            #line hidden
            
            #line 400 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                           Write(1);

            
            #line default
            #line hidden
WriteLiteral("\' && dvRow.DistributionEmployeeTypeId == globalConfig.currentUserID)) {\r\n\r\n         " +
"           //修改自建包括自己创建的、当前人在派单方案中、当前人是派单人\r\n                    if " +
"((\'");

            
            #line default
            #line hidden
            
            #line 403 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                    Write(serviceRequestRight.OperationRight & 16);

            
            #line default
            #line hidden
WriteLiteral("\' == \'");

            
            #line default
            #line hidden
            
            #line 403 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                Write(16);

            
            #line default
            #line hidden
WriteLiteral("\' && (dvRow.CreatorTypeId == \'");

            
            #line default
            #line hidden
            
            #line 403 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                         Write(ViewBag.CurrentUser);

            
            #line default
            #line hidden
WriteLiteral("\' || dvRow.CurrentUserIsAssigner || dvRow.DistributionEmployeeTypeId == \'");

            
            #line default
            #line hidden
            
            #line 403 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                                                                                                                                                                                                      Write(ViewBag.CurrentUser);

            
            #line default
            #line hidden
WriteLiteral("\')) || \'");

            
            #line default
            #line hidden
            
            #line 403 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                      Write(serviceRequestRight.OperationRight & 32);

            
            #line default
            #line hidden
WriteLiteral("\' == \'");

            
            #line default
            #line hidden
            
            #line 403 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                             Write(32);

            
            #line default
            #line hidden
WriteLiteral(@"') {

                        operateButton.push('<a href=""javascript:void(0)"" onclick=""javascript:Edit(\'', dvRow.Id, '\')""  style=""text-decoration: none;"" title=""修改服务请求单""><i  class=""iconfont toolbar-icon background-none icon_piliangxiugai""></i></a>&nbsp;');

                        operateButton.push('<a href=""javascript:void(0)"" onclick=""javascript:Distri(\'', dvRow.Id, '\')"" style=""text-decoration: none;"" title=""修改服务请求派单字段""><i class=""iconfont toolbar-icon background-none icon_piliangpaidan""></i></a>&nbsp;');

                    }

");

            
            #line default
            #line hidden
            
            #line 413 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                if ((serviceRequestRight.OperationRight & 512) == 512)
                {

            
            #line default
            #line hidden
WriteLiteral("                            ");

WriteLiteral("\r\n                    operateButton.push(\'<a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteAttribute("onclick", Tuple.Create(" onclick=\"", 16574), Tuple.Create("\"", 16712)
, Tuple.Create(Tuple.Create("", 16584), Tuple.Create("javascript:modifyServiceRequestStatus(\\\'\',", 16584), true)
            
            #line 616 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
, Tuple.Create(Tuple.Create(" ", 16626), Tuple.Create("dvRow.Id,", 16627), true)
            
            #line default
            #line hidden
, Tuple.Create(Tuple.Create(" ", 16636), Tuple.Create("\'\\\',\\\'", 16637), true)
            
            #line 616 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
, Tuple.Create(Tuple.Create("", 16643), Tuple.Create<System.Object, System.Int32>(ServiceRequestStatusType.Completed
            
            #line default
            #line hidden
, 16643), false)
, Tuple.Create(Tuple.Create("", 16675), Tuple.Create("\\\',\\\'\',", 16675), true)
            
            #line 616 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
, Tuple.Create(Tuple.Create(" ", 16682), Tuple.Create("jsArg(dvRow.QuestionStyleName),", 16683), true)
            
            #line default
            #line hidden
, Tuple.Create(Tuple.Create(" ", 16707), Tuple.Create("\'\\\')", 16708), true)
);

WriteLiteral(" style=\"text-decoration: none;\"");

WriteLiteral(" title=\"终止服务请求\"");

WriteLiteral("><i");

WriteLiteral(" class=\"iconfont toolbar-icon background-none icon_imjianshao\"");

WriteLiteral("></i></a>&nbsp;\');\r\n                    ");

WriteLiteral("\r\n");

            
            #line default
            #line hidden
            
            #line 618 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("                    ");

            
            #line 619 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                if ((serviceRequestRight.OperationRight & 1024) == 1024)
                {
                    if (serviceRequestConfig.ServiceRequestIsUseProgress)
                    {

            
            #line default
            #line hidden
WriteLiteral("                                                    ");

WriteLiteral("\r\n                    operateButton.push(\'<a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" onclick=\"javascript:AddServiceRequestProgress(\\\'\', dvRow.Id, \'\\\')\"");

WriteLiteral(" style=\"text-decoration: none;\"");

WriteLiteral(" title=\"诊断与处理\"");

WriteLiteral("><i");

WriteLiteral(" class=\"iconfont toolbar-icon background-none icon_xierizhi\"");

WriteLiteral("></i></a>&nbsp;\');\r\n                    ");

WriteLiteral("\r\n");

            
            #line default
            #line hidden
            
            #line 623 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                    }
                    else
                    {
            
            #line default
            #line hidden
WriteLiteral("                                                    ");

WriteLiteral("\r\n                    operateButton.push(\'<a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteAttribute("onclick", Tuple.Create(" onclick=\"", 17740), Tuple.Create("\"", 17881)
, Tuple.Create(Tuple.Create("", 17750), Tuple.Create("javascript:modifyServiceRequestStatus(\\\'\',", 17750), true)
            
            #line 626 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
, Tuple.Create(Tuple.Create(" ", 17792), Tuple.Create("dvRow.Id,", 17793), true)
            
            #line default
            #line hidden
, Tuple.Create(Tuple.Create(" ", 17802), Tuple.Create("\'\\\',\\\'", 17803), true)
            
            #line 626 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
, Tuple.Create(Tuple.Create("", 17809), Tuple.Create<System.Object, System.Int32>(ServiceRequestStatusType.Dispatching
            
            #line default
            #line hidden
, 17809), false)
, Tuple.Create(Tuple.Create("", 17844), Tuple.Create("\\\',\\\'\',", 17844), true)
            
            #line 626 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
, Tuple.Create(Tuple.Create(" ", 17851), Tuple.Create("jsArg(dvRow.QuestionStyleName),", 17852), true)
            
            #line default
            #line hidden
, Tuple.Create(Tuple.Create(" ", 17876), Tuple.Create("\'\\\')", 17877), true)
);

WriteLiteral(" style=\"text-decoration: none;\"");

WriteLiteral(" title=\"完成服务请求\"");

WriteLiteral("><i");

WriteLiteral(" class=\"iconfont toolbar-icon background-none icon_imxuanzhong\"");

WriteLiteral("></i></a>&nbsp;\');\r\n                    ");

WriteLiteral("\r\n");

            
            #line default
            #line hidden
            
            #line 628 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                    }
                }

            
            #line default
            #line hidden
WriteLiteral("                    //删除自建包括自己创建的、当前人在派单方案中、当前人是派单人\r\n       " +
"             if ((\'");

            
            #line default
            #line hidden
            
            #line 630 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                    Write(serviceRequestRight.OperationRight & 64);

            
            #line default
            #line hidden
WriteLiteral("\' == \'");

            
            #line default
            #line hidden
            
            #line 630 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                Write(64);

            
            #line default
            #line hidden
WriteLiteral("\' && (dvRow.CreatorTypeId == \'");

            
            #line default
            #line hidden
            
            #line 630 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                         Write(ViewBag.CurrentUser);

            
            #line default
            #line hidden
WriteLiteral("\' || dvRow.CurrentUserIsAssigner || dvRow.DistributionEmployeeTypeId == \'");

            
            #line default
            #line hidden
            
            #line 630 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                                                                                                                                                                                                      Write(ViewBag.CurrentUser);

            
            #line default
            #line hidden
WriteLiteral("\')) || \'");

            
            #line default
            #line hidden
            
            #line 630 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                      Write(serviceRequestRight.OperationRight & 128);

            
            #line default
            #line hidden
WriteLiteral("\' == \'");

            
            #line default
            #line hidden
            
            #line 630 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                               Write(128);

            
            #line default
            #line hidden
WriteLiteral(@"') {

                        operateButton.push('<a href=""javascript:void(0)"" onclick=""javascript:Del(\'', dvRow.Id, '\',\'', jsArg(dvRow.QuestionStyleName), '\')"" style=""text-decoration: none;"" title=""删除服务请求"" ><i class=""iconfont toolbar-icon background-none icon_enum_remove""></i></a>&nbsp;');

                    }

                }
                else {
                    row.allowSelected = false;
                }
                row.cells[0].text = operateButton.join('');

                if (!$.isEmpty(row.cells[9].text, false)) {
                    row.cells[9].text = row.cells[9].text + ""<a  href=\""javascript:void(0)\"" onclick=\""OpenServiceRequest('"" + dvRow.Id + ""')\"">（附近的服务单）</a>""
                }

                if (!$.isEmpty(row.cells[12].text, false)) {

                    row.cells[12].text = '<a href=""javascript:void(0)"" onclick=""javascript:crm.Service.DetailsService(\'' + jsArg(row.cells[12].text) + '\')"">查看</a>'

                }

            },
            renderCompleted: function () { }
        });

        var vp = crm.widgets.ViewPort.getInstance();
        vp.load(function () {

            $(document.body).click(function (e) {
                var el = e.target;
                var elid = el.id;
                if (elid === 'btSearch') {

                    gv.reload();

                }
            });

        });

        var h = crm.widgets.Toolbar.HEIGHT;
        vp.init({
            t: { height: h, minHeight: h, maxHeight: h, split: false, margin: 0, content: { t: layoutBase.ContentType.Control, v: toolbar1 } },
            m: { content: { t: layoutBase.ContentType.Control, v: gv }, margin: '5 0 0 0' }
        })
    });

    var gv_Sort = function (col, sortorder) {
        gv.defaultSortColumn = col.bindName;
        gv.defaultSortColumnOrder = sortorder;
        gv.reload();
    }
    //
    function AddServiceRequestProgress(serviceRequestId) {

        top.crm.widgets.Dialog.show({
            title: '诊断处理',
            url: '");

            
            #line default
            #line hidden
            
            #line 681 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
             Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestProgressOperate/?serviceRequestId="));

            
            #line default
            #line hidden
WriteLiteral("\' + serviceRequestId,\r\n            width: 600,\r\n            height: 400,\r\n        " +
"    isCenter: true,\r\n            maximized: false,\r\n            parent: window,\r\n            c" +
"allback: \'reloadthis\'\r\n        });\r\n\r\n    }\r\n\r\n    function Edit(id) {\r\n        top.crm.widge" +
"ts.Dialog.show({\r\n            title: \'修改服务请求\', url: \'");

            
            #line default
            #line hidden
            
            #line 693 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                              Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestOperate/?serviceRequestId="));

            
            #line default
            #line hidden
WriteLiteral("\' + id,\r\n            width: 620, height: 530, isCenter: true, maximized: false, parent" +
": window, callback: \'reloadthis\'\r\n        });\r\n    }\r\n\r\n\r\n    //删除\r\n    function Del(id, na" +
"me) {\r\n        top.crm.widgets.MessageBox.okcancel(\'确定要删除服务请求单“\' + name + \'”吗？\', \'确认删" +
"除\', function () {\r\n            $.post(\'");

            
            #line default
            #line hidden
            
            #line 702 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
               Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/RemoveServiceRequest/?serviceRequestId="));

            
            #line default
            #line hidden
WriteLiteral("\' + id, function (res) {\r\n                if (res.error) {\r\n                    to" +
"p.crm.widgets.MessageBox.error(res.error.message, \"操作错误\");\r\n                }\r\n             " +
"   else {\r\n                    top.crm.widgets.MessageBox.success(\"删除成功。\", \"操作成功\", f" +
"unction () {\r\n                        gv.reload();\r\n                    });\r\n               " +
" }\r\n            }, \'json\');\r\n        });\r\n    }\r\n\r\n    //派单\r\n    function Distri(id) {\r\n " +
"       top.crm.widgets.Dialog.showModal({\r\n            url: \'");

            
            #line default
            #line hidden
            
            #line 717 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
               Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestDistriFiledModify?serviceRequestId="));

            
            #line default
            #line hidden
WriteLiteral("\' + id,\r\n            title: \'派单选择处理部门及服务处理人\',\r\n            maximized: false" +
", width: 350, height: 150,\r\n            parent: window,\r\n            callback: \'reloadthis" +
"\', titleCloseBtCallback: false\r\n        });\r\n    }\r\n\r\n    //附近的服务单\r\n    function OpenSe" +
"rviceRequest(id) {\r\n        top.crm.widgets.Dialog.show({\r\n            url: \'");

            
            #line default
            #line hidden
            
            #line 727 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
               Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/ServiceRequestMap/?serviceRequestId="));

            
            #line default
            #line hidden
WriteLiteral("\' + id + \'&isMapOP=false&rd=\' + Math.random(),\r\n            title: \'地址选择\',\r\n    " +
"        maximized: false, width: 900, height: 600,\r\n            isCenter: true,\r\n            " +
"parent: window, titleCloseBtCallback: false\r\n        });\r\n    }\r\n\r\n    //详情\r\n    function D" +
"etail(id) {\r\n        top.crm.widgets.Dialog.show({\r\n            title: \'服务请求详情\', url: \'");

            
            #line default
            #line hidden
            
            #line 736 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
                                Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/coServiceRequestDetail/?serviceRequestId="));

            
            #line default
            #line hidden
WriteLiteral("\' + id,\r\n            width: 900, height: 600, isCenter: true, maximized: false, parent" +
": window, callback: \'reloadthis\'\r\n        });\r\n    }\r\n\r\n    //显示更多查询条件\r\n    function sho" +
"wMoreCond(ext) {\r\n        if (ext === true) {\r\n            $(\'#moreconditions\').show();\r\n   " +
"         gv.tableCaption.height = 100;\r\n        }\r\n        else {\r\n            $(\'#moreco" +
"nditions\').hide();\r\n            gv.tableCaption.height = 40;\r\n        }\r\n        gv.resiz" +
"e();\r\n    }\r\n\r\n    //检查勾选项\r\n    function checkItem(idList) {\r\n\r\n        if (idList.l" +
"ength == 0) {\r\n            messageBox.error(\'请首先选择要处理的数据项。\', \'操作错误\');\r\n          " +
"  return false;\r\n        }\r\n        else if (idList.length > 30) {\r\n            messag" +
"eBox.error(\'处理的数据项不得超出30个。\', \'操作错误\');\r\n            return false;\r\n        }\r\n        " +
"return true;\r\n    }\r\n    </script>\r\n");

            
            #line default
            #line hidden
            
            #line 767 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestList.cshtml"
    }
    );

            
            #line default
            #line hidden

        }
    }
}
#pragma warning restore 1591
