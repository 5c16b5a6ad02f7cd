namespace ASP {
    using ZalvoLio.Common.Web;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/DistributionSchemeList.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_DistributionSchemeList_cshtml : System.Web.Mvc.WebViewPage<object> {
        
        #line hidden
        public _Views_Plug_QYHInterunitCircle_DistributionSchemeList_cshtml() {
        }
        public override void Execute() {
            
            
            #line 1 "..\..\Views\Plug_QYHInterunitCircle\DistributionSchemeList.cshtml"
  
    ViewBag.Title = Detection.DialogTitle("派单方案");
    Layout = "~/Views/Shared/LayoutBase.cshtml";
    ResourceRef.IncludeUIModule(this, UIModuleType.Core, UIModuleType.Widgets, UIModuleType.Dialog, UIModuleType.MessageBox);

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");


DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n\r\n    </style>\r\n");

});

WriteLiteral("\r\n");


DefineSection("Body", () => {

WriteLiteral("\r\n    <table");

WriteLiteral(" id=\"searchFilter\"");

WriteLiteral(" cellpadding=\"0\"");

WriteLiteral(" cellspacing=\"5\"");

WriteLiteral(">\r\n        <tr>\r\n            <td");

WriteLiteral(" class=\"th\"");

WriteLiteral(">方案名称：</td>\r\n            <td>\r\n                <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" id=\"Keywords\"");

WriteLiteral(" name=\"Keywords\"");

WriteLiteral(" tabindex=\"1\"");

WriteLiteral(" class=\"textbox1\"");

WriteLiteral(" style=\"width:140px\"");

WriteLiteral(" maxlength=\"50\"");

WriteLiteral(" />\r\n            </td>\r\n            <td>\r\n                <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"bt75\"");

WriteLiteral(" id=\"btSearch\"");

WriteLiteral(" name=\"btSearch\"");

WriteLiteral(" tabindex=\"20\"");

WriteLiteral(" value=\"查询\"");

WriteLiteral(" />\r\n            </td>\r\n        </tr>\r\n    </table>\r\n");

});

WriteLiteral("\r\n");


DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n    var gv;\r\n    $(function () {\r\n\r\n        var layoutBase = crm.widgets.LayoutBase;\r\n        var messageBox = top.crm.widgets.MessageBox;\r\n        var cold = crm.widgets.DataView.CrmDateTimeColumn;\r\n        var coln = crm.widgets.DataView.Column;\r\n\r\n        //工具条\r\n        var toolbar1 = new crm.widgets.Toolbar({\r\n            btClick: function (toolbar, item) {\r\n                if (item.name === \'ADD\') {\r\n                    top.crm.widgets.Dialog.show({\r\n                        title: \'添加方案\', url: \'");

            
            #line 53 "..\..\Views\Plug_QYHInterunitCircle\DistributionSchemeList.cshtml"
                                        Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/DistributionSchemeOperate/"));

            
            #line default
            #line hidden
WriteLiteral(@"',
                        width: 900, height: 600, isCenter: true, maximized: false, parent: window, callback: 'reloadthis'
                    });
                }
                else if (item.name === 'RELOAD') {
                    gv.reload();
                }
            },
            items: [
                { name: 'ADD', text: '添加', iconCls: 'icon_enum_add' },
                '-',
                { name: 'RELOAD', text: '刷新', iconCls: 'icon_reload' }
            ]
        });

        //表格
        gv = new crm.widgets.DataView({
            tableKeyName: 'Id', asyncLoad: true, usePager: true, allowMouseEffect: false, showFooter: false, showSelectColumn: false, selectMode: 's',
            tableCaption: { content: { t: layoutBase.ContentType.DomNode, v: 'searchFilter' }, height: 40 },
            columnItems: [
                new coln({ displayName: '方案名称', bindName: 'Subject', itemAlign: 'left', width: 120 }),
                new coln({ displayName: '派单人员', bindName: 'DistributionSchemeEmployees', itemAlign: 'left', width: 300, autoWidth: true }),
                new coln({ displayName: '创建人', bindName: 'CreatorName', width: 80 }),
                new cold({ displayName: '创建时间', bindName: 'CreateDate', width: 140 }),
                new coln({ displayName: '操作', width: 120, itemAlign: 'center' })
            ],
            dataLoadCallback: function (pageIndex, userParams, dataview) {
                var pars = [];
                pars.push('PageIndex=', pageIndex);
                pars.push('&PageSize=', dataview.pageSize);
                pars.push('&Keywords=', encodeURIComponent($('#Keywords').val()));
                crm.widgets.DataViewHelper.postData(gv, '");

            
            #line 93 "..\..\Views\Plug_QYHInterunitCircle\DistributionSchemeList.cshtml"
                                                     Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/GetDistributionSchemeList/?"));

            
            #line default
            #line hidden
WriteLiteral(@"' + pars.join(''));
            },
            dataRowBinding: function (row, dvRow) {

                var tEditMenu = """", tDelMenu = """";
                if (globalConfig.isAdmin === true || dvRow.CreatorTypeId == globalConfig.currentUserID) {

                    tEditMenu = ""&nbsp;<a href=\""javascript:void(0)\"" onclick=\""javascript:Edit('"" + dvRow.Id + ""')\"">修改</a>&nbsp;"";
                    tDelMenu = ""&nbsp;<a href=\""javascript:void(0)\"" onclick=\""javascript:Delete('"" + escapeJsAttr(dvRow.Id) + ""','"" + escapeJsAttr(dvRow.Subject) + ""')\"">删除</a>&nbsp;"";

                    row.cells[0].text = '<a href=""javascript:void(0)"" onclick=""javascript:Edit(\'' + dvRow.Id + '\',\'reloadthis\')"">' + row.cells[0].text + '</a>';
                }

                row.cells[4].text = tEditMenu + tDelMenu;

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
        if ($.urlParam('dlgUID') != '') {
            vp.init({
                t: { height: h + 10, maxHeight: h + 10, minHeight: h, split: false, margin: '5', content: { t: layoutBase.ContentType.Control, v: toolbar1 } },
                m: { content: { t: layoutBase.ContentType.Control, v: gv }, margin: '5' }
            })
        } else {
            vp.init({
                t: { height: h, minHeight: h, maxHeight: h, split: false, margin: 0, content: { t: layoutBase.ContentType.Control, v: toolbar1 } },
                m: { content: { t: layoutBase.ContentType.Control, v: gv }, margin: '5 0 0 0' }
            })
        }
    });

    function reloadthis() {
        gv.reload(gv.pager.pageIndex);
    }

    function escapeJsAttr(s) {
        return String(s == null ? '' : s)
            .replace(/\\/g, '\\\\').replace(/'/g, '\\\'')
            .replace(/\r/g, '\\r').replace(/\n/g, '\\n')
            .replace(/&/g, '&amp;').replace(/""/g, '&quot;')
            .replace(/</g, '&lt;').replace(/>/g, '&gt;');
    }

    function Edit(id) {
        top.crm.widgets.Dialog.show({
            title: '修改方案', url: '");

            
            #line 133 "..\..\Views\Plug_QYHInterunitCircle\DistributionSchemeList.cshtml"
                                       Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/DistributionSchemeOperate/"));

            
            #line default
            #line hidden
WriteLiteral(@"?schemeId=' + id,
            width: 900, height: 600, isCenter: true, maximized: false, parent: window, callback: 'reloadthis'
        });
    }

    function Delete(id, name) {
        top.crm.widgets.MessageBox.okcancel('确定要删除派单方案“' + name + '”吗？', '确认删除', function () {
            $.post('");

            
            #line 138 "..\..\Views\Plug_QYHInterunitCircle\DistributionSchemeList.cshtml"
                             Write(ResourceRef.Url("~/Plug_QYHInterunitCircle/RemoveDistributionScheme/?schemeId="));

            
            #line default
            #line hidden
WriteLiteral(@"' + id, function (res) {
                if (res.error) {
                    top.crm.widgets.MessageBox.error(res.error.message, ""操作错误"");
                } else {
                    top.crm.widgets.MessageBox.success(""删除成功。"", ""操作成功"", function () {
                        gv.reload();
                    });
                }
            }, 'json');
        });
    }
    </script>
");

});

        }
    }
}
#pragma warning restore 1591
