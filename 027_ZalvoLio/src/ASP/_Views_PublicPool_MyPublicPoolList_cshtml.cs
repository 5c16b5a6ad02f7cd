#pragma warning disable 1591

namespace ASP
{
    using ZalvoLio.Common;
    using ZalvoLio.Common.UIControls;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 2 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    using Microsoft.Practices.EnterpriseLibrary.Data;
    
    #line default
    #line hidden
    using Newtonsoft.Json;
    
    #line 1 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    using Business = ZalvoLio.Business;
    
    #line default
    #line hidden
    
    #line 1 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    using Model = ZalvoLio.Model;
    
    #line default
    #line hidden
    
    #line 7 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    
    #line default
    #line hidden
    
    #line 6 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    using WebBase = ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    
    #line 4 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    
    #line default
    #line hidden
    
    #line 3 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    
    #line default
    #line hidden
    
    #line 4 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    
    #line default
    #line hidden
    using UIControls = ZalvoLio.Common.UIControls;
    
    #line 4 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    
    #line default
    #line hidden
    
    #line 6 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/PublicPool/MyPublicPoolList.cshtml")]
    public class _Views_PublicPool_MyPublicPoolList_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Views_PublicPool_MyPublicPoolList_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 9 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
  
    ViewBag.Title = "我的客户公共池-列表";
    Layout = "~/Views/Shared/LayoutBase.cshtml";

    ResourceRef.IncludeUIModuleGroup(this, "ListPage");

#line default
#line hidden
WriteLiteral("\r\n\r\n");

DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        #form1 table {\r\n            table-layout: fixed;\r\n        }\r\n\r\n        .tdhe" +
"ad {\r\n            text-align: right;\r\n            width: 70px;\r\n        }\r\n\r\n        .td" +
"content {\r\n            text-align: left;\r\n            padding: 3px 3px 3px 0px;\r\n      " +
"      width: 120px;\r\n        }\r\n\r\n        .calendartd {\r\n            width: 220px;\r\n  " +
"      }\r\n\r\n        .textbox1 {\r\n            width: 95px;\r\n        }\r\n    </style>\r\n\r\n");

});

WriteLiteral("\r\n\r\n");

DefineSection("Body", () => {

WriteLiteral("\r\n    <form");

WriteLiteral(" id=\"form1\"");

WriteLiteral(" name=\"form1\"");

WriteLiteral(" action=\"\"");

WriteLiteral(" onsubmit=\"return false\"");

WriteLiteral(">\r\n        <table");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(" border=\"0\"");

WriteLiteral(">\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">模糊：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent\"");

WriteLiteral(">\r\n                    <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" id=\"Keywords\"");

WriteLiteral(" name=\"Keywords\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral(" maxlength=\"30\"");

WriteLiteral(" tabindex=\"1\"");

WriteLiteral(" />\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">归属部门：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

            
            #line 98 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "Department", TreeType.Department, 2, 110, 1)));

            
            #line default
            #line hidden
WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 100 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
                                Write(ViewBag.Classification1Name);

            
            #line default
            #line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

            
            #line 102 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "Classification1", TreeType.Interunit_Classification1Name, 4, 101, ViewBag.Template)));

            
            #line default
            #line hidden
WriteLiteral("\r\n                </td>\r\n                <td> ");

            
            #line 104 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
                Write(Html.Raw(CrmCommonWidgets.SearchBtn(this, "goSearch", btName: "onBtSearchCick", callback: "showMoreCond")));

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n            </tr>\r\n        </table>\r\n        <table");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(" cellspacing=\"0\"");

WriteLiteral(" border=\"0\"");

WriteLiteral(" id=\"moreconditions\"");

WriteLiteral(" style=\"display:none; width: 100%\"");

WriteLiteral(">\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 108 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
                                Write(ViewBag.Classification2Name);

            
            #line default
            #line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

            
            #line 110 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "Classification2", TreeType.Interunit_Classification2Name, 5, 101, ViewBag.Template)));

            
            #line default
            #line hidden
WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 112 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
                                Write(ViewBag.Classification3Name);

            
            #line default
            #line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

            
            #line 114 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.PopupTree(this, "Classification3", TreeType.Interunit_Classification3Name, 6, 110, ViewBag.Template)));

            
            #line default
            #line hidden
WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">创建人：</td>\r\n                <td>\r\n");

WriteLiteral("                    ");

            
            #line 118 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.EmployeeCommBox2(this, "CreatorName", "客户创建人", editable: true,
                                checkOptionsDto: new EmployeeCommBox2Options { commonPersonalGroupType = null, onlyHasCheckRight = false, checkRightTypeStr = "", onlyoperator = false,
                                    excludeids = null, includeself = true, includeadmin = true, includeinactive = true },width: 101,
                                maxDropWidth: 8)));

            
            #line default
            #line hidden
WriteLiteral("\r\n                </td>\r\n                <td></td>\r\n            </tr>\r\n            <t" +
"r>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 122 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
                                Write(ViewBag.ModifyDateName);

            
            #line default
            #line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent calendartd\"");

WriteLiteral(" colspan=\"3\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

            
            #line 124 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.PopupCalendar(this, "StartModifyDate", showTime: false)));

            
            #line default
            #line hidden
WriteLiteral("~\r\n");

WriteLiteral("                    ");

            
            #line 125 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.PopupCalendar(this, "EndModifyDate", showTime: false,
                                      compareEndTimeId: "StartModifyDate")));

            
            #line default
            #line hidden
WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 128 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
                                Write(ViewBag.CreateDateName);

            
            #line default
            #line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent calendartd\"");

WriteLiteral(" colspan=\"2\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

            
            #line 130 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.PopupCalendar(this, "StartCreateDate", showTime: false)));

            
            #line default
            #line hidden
WriteLiteral("~\r\n");

WriteLiteral("                    ");

            
            #line 131 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.PopupCalendar(this, "EndCreateDate", showTime: false,
                                      compareEndTimeId: "StartCreateDate")));

            
            #line default
            #line hidden
WriteLiteral("\r\n                </td>\r\n            </tr>\r\n            <tr>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 135 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
                                Write(ViewBag.Field1Name);

            
            #line default
            #line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" colspan=\"6\"");

WriteLiteral(" id=\"field1td\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");

            
            #line 137 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(CrmCommonWidgets.RegionSelect(this, "Region", "field1td", null, null, null, null, "", 0, 125, 125, 125, 125,
                                      false, true, true, "", false, null, ViewBag.ShowCountry)));

            
            #line default
            #line hidden
WriteLiteral(";\r\n                </td>\r\n            </tr>\r\n        </table>\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"StyleTypeId\"");

WriteLiteral(" name=\"StyleTypeId\"");

WriteAttribute("value", Tuple.Create(" value=\"", 4721), Tuple.Create("\"", 4750)
            
            #line 140 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
, Tuple.Create(Tuple.Create("", 4729), Tuple.Create<System.Object, System.Int32>(ViewBag.DefaultStyle
            
            #line default
            #line hidden
, 4729), false)
);

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"UserTemplate\"");

WriteAttribute("value", Tuple.Create(" value=\"", 4802), Tuple.Create("\"", 4827)
            
            #line 141 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
, Tuple.Create(Tuple.Create("", 4810), Tuple.Create<System.Object, System.Int32>(ViewBag.Template
            
            #line default
            #line hidden
, 4810), false)
);

WriteLiteral(" />\r\n    </form>\r\n");

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 144 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
Write(Html.Raw(ResourceRef.ScriptFile("js/regionbox.js")));

            
            #line default
            #line hidden
WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        //\r\n        var gv2;\r\n        //\r\n        var gv_Sort=function(){\r\n\r\n        }\r\n       " +
" //\r\n        function backInterunit(){\r\n            var customerTypeId=gv2.getSelectedValues()" +
";\r\n            if(customerTypeId.length<=0){\r\n                top.crm.widgets.MessageBox.error(" +
"\'请选择要归还的客户。\',\'操作错误\');\r\n                return;\r\n            }\r\n            top.crm." +
"widgets.MessageBox.yesno(\'是否要归还客户？\',\'确认归还\',function(){\r\n                top.crm.widgets.Mes" +
"sageBox.waitBox(\'正在归还.....\',60000000);\r\n                $.post(convertUrl(\'~/PublicPool/BackC" +
"ustomer\'),{\'interunitTypeID\':customerTypeId.join(\',\')},function(res){\r\n\r\n                    to" +
"p.crm.widgets.MessageBox.closeWaitbox();\r\n                    if(res.error){\r\n                 " +
"       top.crm.widgets.MessageBox.error(res.error.message,\'归还失败\');\r\n                        r" +
"eturn;\r\n                    }else{\r\n                        reloadList(true);\r\n                 " +
"   }\r\n\r\n                },\'JSON\');\r\n            });\r\n        }\r\n        //\r\n        $(functio" +
"n () {\r\n            //工具条\r\n            var toolbar = new crm.widgets.Toolbar({\r\n\r\n            " +
"    items: [\r\n                    { name: \'BACk\', text: \'归还客户\', iconCls: \'icon_cancel_share\' },\r\n   " +
"                 { name: \'RELOAD\', text: \'刷新\', iconCls: \'icon_reload\' }\r\n                ],\r\n      " +
"          btClick: function (toolbar, item) {\r\n                    switch(item.name){\r\n          " +
"              case \'RELOAD\':\r\n                            reload();\r\n                            b" +
"reak;\r\n                        case \'BACk\':\r\n                            backInterunit();\r\n    " +
"                        break;\r\n                    }\r\n                }\r\n            });\r\n        " +
"    //\r\n            var layoutBase = crm.widgets.LayoutBase,msgBox = top.crm.widgets.MessageBox;" +
"\r\n            var txtKeyWords = new crm.widgets.TextBox({\r\n                elid: \'Keywords\',\r\n   " +
"             emptyText: \'单位编号、客户名称、联系人、联系人电话、联系人手机、电话、传真、备注、地址、重要程度、客户名称" +
"拼音修改人\'\r\n            });\r\n            //\r\n            gv2 = new crm.widgets.DataView({\r\n        " +
"        tableKeyName: \'TypeID\',\r\n                asyncLoad: true, //集成时改为异步加载\r\n           " +
"     usePager: true,\r\n                showSelectColumn: true,\r\n                selectMode:\'m\'," +
"\r\n                pageSize: ");

            
            #line 180 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
                     Write(ViewBag.CustomerListPageSize);

            
            #line default
            #line hidden
WriteLiteral(",\r\n                tableCaption: { content: { t: layoutBase.ContentType.DomNode, v: \'form" +
"1\' }, height: 35 },\r\n                columnItems: [\r\n");

WriteLiteral("                    ");

            
            #line 183 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
               Write(Html.Raw(ViewBag.ColumnTemplate));

            
            #line default
            #line hidden
WriteLiteral("\r\n                ],\r\n                dataLoadCallback: function (pageIndex, userParam" +
"s, dataview) {\r\n                    var filter = $.formSerialize(\'form1\', \'o\');\r\n                 " +
"   filter.Keywords=encodeURI(txtKeyWords.value());\r\n                    filter.CreatorName=$(\'#C" +
"reatorNamecombox_text\').val();\r\n                    filter.CreatorName=encodeURI( filter.Creator" +
"Name==undefined?\'\':filter.CreatorName);\r\n\r\n                    if(window[\'Region\']){\r\n\r\n        " +
"                filter.Region1=Region.getCountryId();\r\n                        filter.Region2=R" +
"egion.getProvinceId();\r\n                        filter.Region3=Region.getCityId();\r\n               " +
"         filter.Region4=Region.getRegionId();\r\n\r\n                    }\r\n\r\n                    cr" +
"m.widgets.DataViewHelper.postData(dataview, \'");

            
            #line 202 "..\..\Views\PublicPool\MyPublicPoolList.cshtml"
                                               Write(ResourceRef.Url("~/PublicPool/MyPublicPoolList/"));

            
            #line default
            #line hidden
WriteLiteral("?pageIndex=\' + pageIndex + \'&pageSize=\' + gv2.pageSize, null, null, filter, false);\r" +
"\n                },\r\n                dataRowBinding: function (row, dv) {\r\n                  " +
"  row.setText(\'Name\',\'<a title=\"客户详情\"  href=\"javascript:void(0)\" onclick=\"interunitDetail(\\\'\'+dv.Type" +
"ID+\'\\\',\'+dv.ViewObjectRights+\')\">\'+htmlEncode(dv.Name)+\'</a>\');\r\n                }\r\n\r\n            });\r\n\r\n\r\n   " +
"         crm.widgets.ViewPort.getInstance().load(function(){\r\n                //\r\n\r\n            " +
"    //\r\n            }).init({\r\n                t: { height: 33, split: false, margin:0, content:" +
" { t: layoutBase.ContentType.Control, v: toolbar} },\r\n                m: { content: { t: layoutBase" +
".ContentType.Control, v: gv2 }, margin: 0 }\r\n            });\r\n        });\r\n\r\n        function reload" +
"List(keeppage){\r\n            if(crm.widgets.Validate.validateAll()){\r\n                keepp" +
"age===true? gv2.reload(gv2.pager.pageIndex):gv2.reload();\r\n            }\r\n        }\r\n\r\n        functi" +
"on reload(){\r\n            gv2.reload(gv2.pager.pageIndex);\r\n        }\r\n\r\n        function onBtSearch" +
"Cick(){\r\n            reloadList();\r\n        }\r\n\r\n        function showMoreCond(ext){\r\n           " +
" if(ext===true){\r\n                $(\'#moreconditions\').show();\r\n                gv2.tableCaption" +
".height =120;\r\n            }else\r\n            {\r\n                $(\'#moreconditions\').hide();\r\n    " +
"            gv2.tableCaption.height =35;\r\n            }\r\n            gv2.resize();\r\n        }\r\n\r\n " +
"       function interunitDetail(typeID,exceptionRight){\r\n            top.crm.widgets.Dialog.show" +
"Modal({\r\n                url: convertUrl(\'~/CustomerManage/GetCustomerDetail/?typeId=\') + typeID+" +
"\'&exceptionRight=\'+exceptionRight+\'&isCheckRight=false\',\r\n                title: \'客户详情\', width: 9" +
"00, height: 600, isCenter: true, maximized: true, parent: window, args: null, titleCloseBtCallback" +
": false, callback:\'reload\'\r\n            });\r\n\r\n        }\r\n\r\n" +
"        function htmlEncode(v){\r\n            return (v==null?\'\':String(v)).replace(/&/g,\'&amp;\').replace(/</g,\'&lt;\').replace(/>/g,\'&gt;\').replace(/\"/g,\'&quot;\').replace(/\'/g,\'&#39;\');\r\n        }\r\n\r\n    </script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
