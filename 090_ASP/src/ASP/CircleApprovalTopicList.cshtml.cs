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
    using System.Web.WebPages;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/CircleApprovalTopicList.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_CircleApprovalTopicList_cshtml : System.Web.Mvc.WebViewPage<object>
    {
        public _Views_Plug_QYHInterunitCircle_CircleApprovalTopicList_cshtml()
        {
        }
        public override void Execute()
        {
            ViewBag.Title = (("社区文章审批"));

            this.Layout = "~/Views/Shared/LayoutBase.cshtml";

            ZalvoLio.Common.Web.ResourceRef.IncludeUIModuleGroup(this, "ListPage");
            var user = ZalvoLio.Web.UserHelper.CurrentUser;

            WriteLiteral("\r\n\r\n");

            DefineSection("Style", () =>
            {


                WriteLiteral("\r\n    <style");

                WriteLiteral(" type=\"text/css\"");

                WriteLiteral(">\r\n    .th{\r\n        text-align:right;\r\n        width:70px;\r\n    }\r\n    .innert{\r\n        border:0;\r\n        border-collapse:collapse;\r\n    }\r\n    </style>\r\n");

                            }
            );

            WriteLiteral("\r\n");

            DefineSection("Body", () =>
            {


                WriteLiteral("\r\n<div");

                WriteLiteral(" id=\"searchFilter\"");

                WriteLiteral(">\r\n    <table");

                WriteLiteral("  cellpadding=\"0\"");

                WriteLiteral(" cellspacing=\"3\"");

                WriteLiteral(" border=\"0\"");

                WriteLiteral(">\r\n        <tr>\r\n            <td");

                WriteLiteral(" class=\"th\"");

                WriteLiteral(">模糊：</td>\r\n            <td><input");

                WriteLiteral(" type=\"text\"");

                WriteLiteral(" id=\"txtKeywords\"");

                WriteLiteral(" name=\"txtKeywords\"");

                WriteLiteral(" tabindex=\"1\"");

                WriteLiteral(" class=\"textbox1\"");

                WriteLiteral(" style=\"width:105px\"");

                WriteLiteral(" maxlength=\"50\"");

                WriteLiteral("/></td>\r\n            \r\n            <td");

                WriteLiteral(" class=\"th\"");

                WriteLiteral(">创建时间：</td>\r\n            <td");

                WriteLiteral(" colspan=\"2\"");

                WriteLiteral(">\r\n");

                WriteLiteral("               ");

                Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupCalendar(this,
                            "txtCreateTime_Start", false, false, true, null, DateTime.Now.AddMonths(-3), 110, false, "", true, "", "", "")));

                WriteLiteral("\r\n                        ~\r\n");

                WriteLiteral("               ");

                Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.PopupCalendar(this,
                            "txtCreateTime_End", false, false, true, "txtCreateTime_Start", DateTime.Now, 110, false, "", true, "", "", "")));

                WriteLiteral("\r\n            </td>\r\n            <td");

                WriteLiteral(" class=\"th\"");

                WriteLiteral(">审批状态：</td>\r\n            <td>\r\n");

                WriteLiteral("                ");

                Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.ShowNamedEnumList(this, typeof(ZalvoLio.Model.ApproveStatusType), "selCheckStateType", 6, null,
                            null, new List<ZalvoLio.Common.Model.ListItem>() { new ZalvoLio.Common.Model.ListItem() { Text = "-全部-", Value = "" } }, 110)));

                WriteLiteral(" \r\n            </td>\r\n            <td>");

                Write(Html.Raw(ZalvoLio.Common.UIControls.CrmCommonWidgets.SearchBtn(this, "btnSearch", "查询", false, "onBtSearchCick")));

                WriteLiteral("</td>\r\n        </tr>\r\n    </table>\r\n</div>\r\n");

                                    }
            );

            WriteLiteral("\r\n");

            DefineSection("Script", () =>
            {


                WriteLiteral("\r\n    <script");

                WriteLiteral(" type=\"text/javascript\"");

                WriteLiteral(">\r\n        var gv2;\r\n        var layoutBase = crm.widgets.LayoutBase;\r\n        var cold = crm.widgets.DataView.CrmDateTimeColumn;\r\n        var coln = crm.widgets.DataView.Column;\r\n        var txtKeyWords = new crm.widgets.TextBox({elid: 'txtKeywords',emptyText: '主题'});\r\n\r\n        $(function() {\r\n            var toolbar = new crm.widgets.Toolbar({\r\n                btClick: function(toolbar, item) {\r\n                    if (item.name === 'RELOAD') {\r\n                        if (crm.widgets.Validate.validateAll())\r\n                            gv2.reload();\r\n                    }\r\n                },\r\n                items: [\r\n                    {\r\n                        name: 'RELOAD',\r\n                        text: '刷新',\r\n                        iconCls: 'icon_reload'\r\n                    }\r\n                ]\r\n            });\r\n\r\n            var tabRelation = new crm.widgets.TabPanel({\r\n                items: [\r\n                    { closeable: false, tabText: '社区文章详情', content: { t: layoutBase.ContentType.String, v: '<div class=\"details-notselected\">请先从列表中选择一篇文章。</div>' }, NoSelectedTip: '<div class=\"details-notselected\">请先从列表中选择一篇文章。</div>', coObject: 'Detail', Url: '");

                Write(ZalvoLio.Common.Web.ResourceRef.Url("~/Plug_QYHInterunitCircle/CircleTopicDetail/"));

                WriteLiteral("' }\r\n                ]\r\n            });\r\n\r\n            gv2 = new crm.widgets.DataView({\r\n                id: 'gv_plug_circle',tableKeyName: 'TypeID',pageSize: 30,asyncLoad: true,usePager: true,allowMouseEffect: false,showSelectColumn: true,selectMode: 's',selectedIndex: 0,\r\n                columnWidthConfig: ");

                Write(Html.Raw(ZalvoLio.Web.ViewHelper.GetDataViewColumnWidthConfig("Plug_QYHInterunitCircle/CircleApprovalTopicList", "gv_plug_circle", null)));

                WriteLiteral(",\r\n                tableCaption: { content: { t: layoutBase.ContentType.DomNode, v: 'searchFilter' }, height: 35 },\r\n                columnItems: [\r\n                    new coln({ displayName: '审批状态', bindName: 'ApproveStatusName', width: 100 }),\r\n                    new coln({ displayName: '栏目', bindName: 'ColumnName', width: 300}),\r\n                    new coln({ displayName: '主题', bindName: 'Subject', width: 300, autoWidth: true }),\r\n                    new coln({ displayName: '作者', bindName: 'CreatorName', width: 100 }),\r\n                    new cold({ displayName: '发表时间', bindName: 'CreateDate', width: 120 })\r\n                ],\r\n                dataLoadCallback: function(pageIndex, userParams, dataview) {\r\n                    var p = getFilterObject();\r\n                    p.pageIndex = pageIndex;\r\n                    p.pageSize = dataview.pageSize;\r\n\r\n                    crm.widgets.DataViewHelper.postData(dataview, '");

                Write(ZalvoLio.Common.Web.ResourceRef.Url("~/Plug_QYHInterunitCircle/GetApprovalDataList/"));

                WriteLiteral("', undefined, undefined, p);\r\n                },\r\n                columnWidthChange: function(col) {\r\n                    crm.widgets.DataViewHelper.saveColWidth('Plug_QYHInterunitCircle/CircleApprovalTopicList', this.id, col.bindName, col.width);\r\n                },\r\n                dataRowBinding: function(row, dvRow) {\r\n                    if (globalConfig.detailInListPage === true) {\r\n                        row.onclick = function(row, dvRow) {\r\n                            showDetailInfo(tabRelation.activeTabIndex, dvRow.TypeID);\r\n                        };\r\n                    }\r\n                    row.setText(\"Subject\", \"<a  href=\\\"javascript:Detail('\" + dvRow.TypeID + \"')\\\">\" + $('<div/>').text(dvRow.Subject == null ? '' : String(dvRow.Subject)).html() + \"</a>\");\r\n                },\r\n                renderCompleted: function(gv2) {\r\n                    if (globalConfig.detailInListPage === true && gv2.selectedIndex == -1) {\r\n                        showDetailInfo(tabRelation.activeTabIndex, undefined);\r\n                    }\r\n                }\r\n            });\r\n\r\n            function showDetailInfo(tabIndex, typeid, e) {\r\n                if (!$.isEmpty(typeid))\r\n                    tabRelation.userData = typeid;\r\n                else\r\n                    tabRelation.userData = '';\r\n\r\n                crm.CoObject.showDetailInfo(tabRelation, tabIndex, '");

                Write((ZalvoLio.Model.CrmBizObjectType.InterunitCircle).ToString());

                WriteLiteral("', 'flowtype=");

                Write(0);

                WriteLiteral("&typeId=' + tabRelation.userData, e);\r\n            }\r\n\r\n            var h = crm.widgets.Toolbar.HEIGHT;\r\n            var layout_Item = {\r\n                t: { height: h, minHeight: h, maxHeight: h, split: false, margin: '0', content: { t: layoutBase.ContentType.Control, v: toolbar } },\r\n                m: { content: { t: layoutBase.ContentType.Control, v: gv2 }, margin: '5 0 0 0' }\r\n            };\r\n            if (globalConfig.detailInListPage === true) {\r\n                layout_Item.b = { height: globalConfig.detailsAreaHeight, minHeight: 50, maxHeight: 400, split: true, margin: '5 0 0 0', content: { t: layoutBase.ContentType.Control, v: tabRelation } };\r\n            }\r\n\r\n            crm.widgets.ViewPort.getInstance().load(function() {\r\n\r\n            }).init(layout_Item);\r\n\r\n            function getFilterObject() {\r\n                var filter = {};\r\n                filter.ChvKeywords = txtKeyWords.value();\r\n                filter.DtmDateLowerLimit = $('#txtCreateTime_Start').val();\r\n                filter.DtmDateUpperLimit = $('#txtCreateTime_End').val();\r\n                filter.ApproveStatus = $('#selCheckStateType').val();\r\n\r\n                return filter;\r\n            }\r\n        });\r\n\r\n        function reloadLst(keepCurPage) {\r\n            if (crm.widgets.Validate.validateAll()) {\r\n                if (keepCurPage)\r\n                    gv2.reload(gv2.pager.pageIndex);\r\n                else\r\n                    gv2.reload();\r\n            }\r\n        }\r\n\r\n        function onBtSearchCick() {\r\n            if (crm.widgets.Validate.validateAll()) {\r\n                gv2.reload();\r\n            }\r\n        }\r\n\r\n        function Detail(typeId){\r\n            top.crm.widgets.Dialog.showModal({\r\n                title:'社区文章详情',width: 900,height: 600,isCenter: true,maximized: true,parent: window,titleCloseBtCallback:false,args: null,\r\n                url: '");

                Write(ZalvoLio.Common.Web.ResourceRef.Url("~/Plug_QYHInterunitCircle/coCircleTopicDetail/?typeId="));

                WriteLiteral("'+typeId,callback: 'reloadLst'\r\n            });\r\n        }\r\n    </script>\r\n");

                                    }
            );

        }
    }
}
#pragma warning restore 1591
