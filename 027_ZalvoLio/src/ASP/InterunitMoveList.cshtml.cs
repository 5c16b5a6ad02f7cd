#pragma warning disable 1591

namespace ASP
{
    using Microsoft.CSharp.RuntimeBinder;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Web;
    using System.Web.WebPages;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/PublicPool/InterunitMoveList.cshtml")]
    public class _Views_PublicPool_InterunitMoveList_cshtml : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.PublicPoolManage.AppCode.Model.PublicSetting>
    {
        public _Views_PublicPool_InterunitMoveList_cshtml()
        {
        }
        public override void Execute()
        {
ViewBag.Title = "非公共池列表";
            
            #line 4 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
  
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ZalvoLio.Common.Web.ResourceRef.IncludeUIModule(this,
        ZalvoLio.Common.Web.UIModuleType.CoreBase,
        ZalvoLio.Common.Web.UIModuleType.DialogAndMessagebox,
        ZalvoLio.Common.Web.UIModuleType.Validate,
        ZalvoLio.Common.Web.UIModuleType.DataView,
        ZalvoLio.Common.Web.UIModuleType.Toolbar,
        ZalvoLio.Common.Web.UIModuleType.FormEdit);

#line default
#line hidden

WriteLiteral("\r\n\r\n");


            
            #line 18 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
DefineSection("Style", () => {

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 20 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
Write(Html.Raw(ZalvoLio.Common.Web.ResourceRef.StyleFile("css/{theme}/listpage-1.0.css")));

            
            #line default
#line hidden
WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        #form1 table {\r\n            table-layout: fixed;\r\n        }\r\n\r\n        .tdhead" +
" {\r\n            text-align: right;\r\n            width: 80px;\r\n        }\r\n\r\n        .t" +
"dcontent {\r\n            text-align: left;\r\n            padding: 3px 3px 3px 0px;\r" +
"\n            width: 120px;\r\n        }\r\n\r\n        .calendartd {\r\n            width" +
": 220px;\r\n        }\r\n\r\n        .textbox1 {\r\n            width: 95px;\r\n        }\r" +
"\n\r\n        a.red:link {\r\n            color: Red;\r\n        }\r\n    </style>\r\n\r\n");

});

WriteLiteral("\r\n");





            
            #line 65 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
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



            
            #line 99 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupTree(this, "Department", ZalvoLio.Model.TreeType.Department, 2, 110, 1)));

            
            #line default
#line hidden
WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 102 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                             Write(ViewBag.Classification1Name);

            
            #line default
#line hidden
WriteLiteral("：</td>\r\n                <td>\r\n");

WriteLiteral("                    ");



            
            #line 104 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupTree(this, "Classification1", ZalvoLio.Model.TreeType.Interunit_Classification1Name, 4, 101, ViewBag.Template)));

            
            #line default
#line hidden
WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" style=\" padding-left:5px;\"");

WriteLiteral(">");

            
            #line 106 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                          Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.SearchBtn(this, "goSearch", "查询", true, "onBtSearchCick", "showMoreCond")));

            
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

            
            #line 112 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                             Write(ViewBag.Classification2Name);

            
            #line default
#line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");



            
            #line 114 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupTree(this, "Classification2", ZalvoLio.Model.TreeType.Interunit_Classification2Name, 5, 101,ViewBag.Template)));

            
            #line default
#line hidden
WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 116 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                             Write(ViewBag.Classification3Name);

            
            #line default
#line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");



            
            #line 118 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupTree(this, "Classification3", ZalvoLio.Model.TreeType.Interunit_Classification3Name, 6, 110, ViewBag.Template)));

            
            #line default
#line hidden
WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">创建人：</td>\r\n                <td>\r\n");

WriteLiteral("                    ");



            
            #line 121 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.EmployeeCommBox2(this, "CreatorName", "客户创建人", true, new ZalvoLio.Common.UIControls.EmployeeCommBox2Options() {
                    commonPersonalGroupType = null,onlyHasCheckRight=false,checkRightTypeStr="",onlyoperator = false, excludeids = null, includeself = true, includeadmin = true, includeinactive = true
                })));

            
            #line default
#line hidden
WriteLiteral("\r\n                </td>\r\n                <td></td>\r\n            </tr>\r\n            <t" +
"r>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 128 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                             Write(ViewBag.ModifyDateName);

            
            #line default
#line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent calendartd\"");

WriteLiteral(" colspan=\"3\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");



            
            #line 130 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupCalendar(this, "StartModifyDate", false, true, true, 101, "")));

            
            #line default
#line hidden
WriteLiteral("~\r\n");

WriteLiteral("                    ");



            
            #line 132 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupCalendar(this, "EndModifyDate",false, true, true, "StartModifyDate",null,101,false,"",true, "","")));

            
            #line default
#line hidden
WriteLiteral("\r\n                </td>\r\n                <td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 134 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                             Write(ViewBag.CreateDateName);

            
            #line default
#line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" class=\"tdcontent calendartd\"");

WriteLiteral(" colspan=\"2\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");



            
            #line 136 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupCalendar(this, "StartCreateDate", false, true, true, 101, "")));

            
            #line default
#line hidden
WriteLiteral("~\r\n");

WriteLiteral("                    ");



            
            #line 138 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupCalendar(this, "EndCreateDate", false, true, true, "StartCreateDate",null,101,false,"",true, "","")));

            
            #line default
#line hidden
WriteLiteral("\r\n                </td>\r\n            </tr>\r\n            <tr>\r\n                " +
"<td");

WriteLiteral(" class=\"tdhead\"");

WriteLiteral(">");

            
            #line 142 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                             Write(ViewBag.Field1Name);

            
            #line default
#line hidden
WriteLiteral("：</td>\r\n                <td");

WriteLiteral(" colspan=\"6\"");

WriteLiteral(" id=\"field1td\"");

WriteLiteral(">\r\n");

WriteLiteral("                    ");



            
            #line 144 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.RegionSelect(this, "Region", "field1td", null, null, null, null, "", 0, 125, 125, 125,125,false,true,true, "", false, null, ViewBag.ShowCountry)));

            
            #line default
#line hidden
WriteLiteral(";\r\n                </td>\r\n            </tr>\r\n        </table>\r\n        <input" +
"");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"StyleTypeId\"");

WriteLiteral(" name=\"StyleTypeId\"");

WriteAttribute("value", Tuple.Create(" value=\"", 5101), Tuple.Create("\"", 5130)
            
            #line 153 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
, Tuple.Create(Tuple.Create("", 5109), Tuple.Create<System.Object, System.Int32>(ViewBag.DefaultStyle
            
            #line default
#line hidden
, 5109), false)
);

WriteLiteral(" />\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"UserTemplate\"");

WriteAttribute("value", Tuple.Create(" value=\"", 5182), Tuple.Create("\"", 5207)
            
            #line 154 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
, Tuple.Create(Tuple.Create("", 5190), Tuple.Create<System.Object, System.Int32>(ViewBag.Template
            
            #line default
#line hidden
, 5190), false)
);

WriteLiteral(" />\r\n    </form>\r\n");

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral("\r\n");

WriteLiteral("    ");



            
            #line 159 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
Write(Html.Raw(ZalvoLio.Common.Web.ResourceRef.ScriptFile("js/regionbox.js")));

            
            #line default
#line hidden
WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        var gv2;\r\n        //\r\n        function moveToPool(){\r\n            var " +
"interunit=gv2.getSelectedValues();\r\n            if(interunit.length>0){\r\n     " +
"           $.post(\'");

            
            #line 167 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(ZalvoLio.Common.Web.ResourceRef.Url("~/PublicPool/MoveToPool/"));

            
            #line default
#line hidden
WriteLiteral("\',{\'typeIDs\':interunit.join(\',\')},function(res){\r\n                    if(res.e" +
"rror){\r\n                        top.crm.widgets.MessageBox.error(res.error.messa" +
"ge,\'操作错误\');\r\n                    }\r\n                    else{\r\n              " +
"          top.crm.widgets.MessageBox.success(\'转入公共池成功。\', \'操作成功\', function" +
" () {\r\n                            gv2.reload(gv2.pager.pageIndex,true);\r\n    " +
"                    });\r\n                    }\r\n                },\'json\');\r\n    " +
"        }\r\n            else\r\n                top.crm.widgets.MessageBox.error(\'" +
"请先选择要转入公共池的客户。\',\'操作错误\');\r\n        }\r\n        //\r\n        var gv_Sort=function" +
"(){\r\n\r\n        }\r\n        //\r\n        $(function () {\r\n            //\r\n            va" +
"r layoutBase = crm.widgets.LayoutBase,msgBox = top.crm.widgets.MessageBox,txt" +
"KeyWords = new crm.widgets.TextBox({\r\n                elid: \'Keywords\',\r\n        " +
"        emptyText: \'单位编号、客户名称、联系人、联系人电话、联系人手机、电话、传真、备注、地址、重要程度、客户名称拼" +
"音修改人\'\r\n            });\r\n            //\r\n            $(document.body).click(fun" +
"ction(e){\r\n                var target=e.target,id=target.id,o=$(target);\r\n\r" +
"\n            });\r\n\r\n            //工具条\r\n            var toolbar = new crm.widgets" +
".Toolbar({\r\n\r\n                items: [\r\n");

            
            #line 203 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                    if (ViewBag.IsManager || ViewBag.IsAdmin)
                    {

            
            #line default
#line hidden
WriteLiteral("                            ");

WriteLiteral("\r\n                            { name: \'MOVETO\', text: \'转入公共池\', iconCla" +
"s: \'icon_catalogchange\' },\r\n                            ");

WriteLiteral("\r\n");

            
            #line 207 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                    }

            
            #line default
#line hidden
WriteLiteral("                        { name: \'RELOAD\', text: \'刷新\', iconCls: \'icon_reload\' " +
"}\r\n                ],\r\n                btClick: function (toolbar, item) {\r" +
"\n                    switch(item.name){\r\n                        case \'RELOAD" +
"\':\r\n                            gv2.reload();\r\n                            brea" +
"k;\r\n                        case \'MOVETO\':\r\n                            moveToP" +
"ool();\r\n                            break;\r\n                    }\r\n            " +
"    }\r\n            });\r\n            //\r\n            gv2 = new crm.widgets.DataV" +
"iew({\r\n                tableKeyName: \'TypeID\',\r\n                asyncLoad: tru" +
"e, //集成时改为异步加载\r\n                usePager: true,\r\n                showSelectCo" +
"lumn: true,\r\n                pageSize: ");

            
            #line 232 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                    Write(ViewBag.CustomerListPageSize);

            
            #line default
#line hidden
WriteLiteral(@",
                tableCaption: { content: { t: layoutBase.ContentType.DomNode, v: 'form1' }, height: 35 },
                columnItems: [
");

WriteLiteral("                    ");

            
            #line 235 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
               Write(Html.Raw(ViewBag.ColumnTemplate));

            
            #line default
#line hidden
WriteLiteral(@"
                ],
                dataLoadCallback: function (pageIndex, userParams, dataview) {
                    var filter = $.formSerialize('form1', 'o'),range=4;
                    filter.Keywords=encodeURI(txtKeyWords.value());
                    filter.CreatorName=$('#CreatorNamecombox_text').val();
                    filter.CreatorName=encodeURI( filter.CreatorName==undefined?'':filter.CreatorName);
                    filter.range='");

            
            #line 241 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                             Write(ZalvoLio.Plugin.PublicPoolManage.AppCode.Model.InterunitRangeType.NoPoolInterunit);

            
            #line default
#line hidden
WriteLiteral(@"';
                    if(window['Region']){

                        filter.Region1=Region.getCountryId();
                        filter.Region2=Region.getProvinceId();
                        filter.Region3=Region.getCityId();
                        filter.Region4=Region.getRegionId();

                    }
                    crm.widgets.DataViewHelper.postData(dataview, '");

            
            #line 249 "..\..\Views\PublicPool\InterunitMoveList.cshtml"
                                                             Write(ZalvoLio.Common.Web.ResourceRef.Url("~/PublicPool/PublicPoolList/"));

            
            #line default
#line hidden
WriteLiteral("?pageIndex=\' + pageIndex + \'&pageSize=\' + gv2.pageSize+\'&range=\'+range, null," +
" null, filter, false);\r\n                },\r\n                dataRowBinding: f" +
"unction (row, dv) {\r\n                    row.setText(\'Name\',\'<a title=\"客户详情\"" +
"  href=\"javascript:void(0)\" onclick=\"interunitDetail(\\\'\'+dv.TypeID+\'\\\')\">\'+String(dv.N" +
"ame).replace(/&/g,\'&amp;\').replace(/</g,\'&lt;\').replace(/>/g,\'&gt;\')+\'</a>\');\r\n                }\r\n            });\r\n\r\n\r\n            crm.widgets.V" +
"iewPort.getInstance().load(function(){\r\n                //\r\n\r\n            }).init" +
"({\r\n                t: { height: crm.widgets.Toolbar.HEIGHT, split: false, margi" +
"n: 0, content: { t: layoutBase.ContentType.Control, v: toolbar} },\r\n          " +
"      m: { content: { t: layoutBase.ContentType.Control, v: gv2 }, margin: \'5 0" +
" 0 0\' }\r\n            });\r\n        });\r\n        //\r\n        function reloadList(" +
"keeppage){\r\n            if(crm.widgets.Validate.validateAll()){\r\n              " +
"  keeppage===true? gv2.reload(gv2.pager.pageIndex):gv2.reload();\r\n            }" +
"\r\n        }\r\n        //\r\n        function reload(){\r\n            gv2.reload(gv2.p" +
"ager.pageIndex);\r\n        }\r\n        //\r\n        function onBtSearchCick(){" +
"\r\n            reloadList();\r\n        }\r\n        //\r\n        function showMoreCon" +
"d(ext){\r\n            if(ext===true){\r\n                $(\'#moreconditions\').show" +
"();\r\n                gv2.tableCaption.height =120;\r\n            }else\r\n        " +
"    {\r\n                $(\'#moreconditions\').hide();\r\n                gv2.tabl" +
"eCaption.height =35;\r\n            }\r\n            gv2.resize();\r\n        }\r\n      " +
"  //\r\n        function interunitDetail(typeID){\r\n\r\n            top.crm.widget" +
"s.Dialog.showModal({\r\n                url: convertUrl(\'~/CustomerManage/GetCustomerDetail" +
"/?typeId=\') + typeID,\r\n                title: \'客户详情\', width: 900, heigh" +
"t: 600, isCenter: true, maximized: true, parent: window, args: null, titleClos" +
"eBtCallback: false, callback:\'reload\'\r\n            });\r\n\r\n        }\r\n        //" +
"\r\n    </script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
