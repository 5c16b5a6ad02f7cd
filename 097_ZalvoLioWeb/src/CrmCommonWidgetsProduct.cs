/*
 * Builds the client-side script for an editable product line-item grid on CRM record pages and
 * passes it to CrmCommonWidgets.AppendScriptToCache. RenderProductTable writes the grid, its
 * panel, the footer totals, a per-row price calculation, handlers for adding and removing rows,
 * and a GetProductList collector, all as a single string.Format template. GetTableColumn fills in
 * the configurable middle of the columnItems array from the custom-setting list for the given
 * business object type, and EncodeLabel escapes each setting's label for that template. The column
 * fragments are spliced into the format string before string.Format runs, so every literal brace
 * in them must be doubled. The bindName values are shared with the script: GridAlgorithm,
 * updateGVFooter and GetProductList read and write the same row fields.
 */
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using System.Web.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using ZalvoLio.Common.UIControls;

namespace ZalvoLio.Web
{
	/// <summary>
	/// Every member is static and works only on its arguments, and the class has no fields, so
	/// renders of different pages share no state held here.
	/// </summary>
	public static  class CrmCommonWidgetsProduct
	{
		/// <summary>
		/// id becomes a global JavaScript variable name for the DataView and the prefix of the
		/// panel variable, so it must be a valid identifier; a second table with the same id would
		/// overwrite the first one's variable. dataSource is inserted verbatim as a JavaScript
		/// expression for the rows, and renderTo is placed inside single quotes as the container
		/// id. readonlyFields removes the remove and add icons and is passed on to GetTableColumn.
		/// Both extra scripts are spliced into the format string, so their literal braces must be
		/// doubled, and any {0}, {1} or {2} in them is replaced by id, dataSource or renderTo.
		/// </summary>
		public static void RenderProductTable(WebViewPage page, string id, List<ConstDefineCustomSettingInfo> lst, string renderTo,string dataSource, CrmBizObjectType obj, bool readonlyFields=false,string renderCompletedScript="", string updateGVFooterScript="")
		{
		    // In the emitted script, an editable grid's first column shows a remove link whose id
		    // is the row index; the body-level click handler parses that id and removes the row.
		    // The add icon in the panel title collects the TypeId of every current row as
		    // exclusions, opens the product picker, copies each picked item into a new object, and
		    // adds it with Qty 1, Discount 1 and TaxRate 0. updateGVFooter runs after every data
		    // bind and once after render. For each of Qty, Total, DiscountTotal, TaxTotal and Tax
		    // that exists as a column, it writes the sum caption into column 1 and that column's
		    // sum to 2 digits; all except Qty get the currency sign.
		    ZalvoLio.Common.UIControls.CrmCommonWidgets.AppendScriptToCache(page,
			       string.Format(@"
                <script type=""text/javascript"">
                    var editableMode = crm.widgets.DataView.EditableMode;
                    var {0} = new crm.widgets.DataView({{
                        tableKeyName: 'TypeId', asyncLoad: false, usePager: false, dataSource:{1},
                        emptyRowText: '请单击表格左上角的添加图标，进行关联产品的添加。', showSelectColumn: false,selectMode:'s', showFooter: true,
                        columnItems: [" + (readonlyFields ? "new crm.widgets.DataView.Column({{ width: 40, displayName: '&nbsp;' }})" : "new crm.widgets.DataView.Column({{ width: 40, displayName: '&nbsp;', itemTemplate: '<a class=\"iconfont icon_guanbi icon_guanbicolor\" href=\"javascript:void(0)\" title=\"移除当前产品\" id=\"{{rowIndex}}\"></a>' }})") +
                        GetTableColumn(lst,obj,readonlyFields) + @"],
                        dataBindAfter: updateGVFooter,
                        renderCompleted: function(){{
                            updateGVFooter();
                            " + renderCompletedScript + @"
                        }}
                    }});

                    var {0}_productPanel = new crm.widgets.Panel({{
                        title: '产品" + (readonlyFields ? "'" : "<a class=\"iconfont icon_enum_add product_select_icon\" href=\"javascript:void(0)\"></a>'")+ @",
                        renderTo: '{2}',
                        bodyCls: 'noborder',
                        bodyBorder: 0,
                        padding: 0,
                        content: {{ t: crm.widgets.LayoutBase.ContentType.Control, v: {0} }}
                    }});

                    function updateGVFooter() {{                        
                        var sum=0;
                        var sqty = !$.isEmpty({0}.columns.get('Qty'),false),
                            stotal = !$.isEmpty({0}.columns.get('Total'),false),
                            sdiscounttotal = !$.isEmpty({0}.columns.get('DiscountTotal'),false),
                            staxtotal = !$.isEmpty({0}.columns.get('TaxTotal'),false),
                            stax =  !$.isEmpty({0}.columns.get('Tax'),false);
                        if(sqty || stotal || sdiscounttotal || staxtotal || stax)
                            {0}.footer.updateText(1, '合计：');

                        if(sqty)
                            {0}.footer.updateText('Qty', Math.formatNumber({0}.columns.get('Qty').sum(), 2));
                        if(stotal){{
                            sum = Math.formatNumber({0}.columns.get('Total').sum(), 2);
                            {0}.footer.updateText('Total', {0}.columns.get('Total').currencySign + sum);                        
                        }}
                        if(sdiscounttotal){{
                            sum = Math.formatNumber({0}.columns.get('DiscountTotal').sum(), 2);
                            {0}.footer.updateText('DiscountTotal', {0}.columns.get('DiscountTotal').currencySign + sum);
                        }}
                        if(staxtotal){{
                            sum = Math.formatNumber({0}.columns.get('TaxTotal').sum(), 2);
                            {0}.footer.updateText('TaxTotal', {0}.columns.get('TaxTotal').currencySign +sum);
                        }}
                        if(stax)
                            {0}.footer.updateText('Tax', {0}.columns.get('Tax').currencySign +Math.formatNumber({0}.columns.get('Tax').sum(),2));

                       " + updateGVFooterScript + @"
                    }}

                    function GridAlgorithm(el,tbkey,bindname,valuekey,rowIndex){{
                        var p = {0}.getDataView()[getDataRowIndex.call({0},rowIndex)];
            
                        if(p)
                        {{
                            var v = 0;
                            if(el){{
                                v = el.val();

                                if($.isEmpty(v,false)){{
                                    v = 0;
                                    el.val('0');
                                }}else{{
                                    v = Math.formatNumber(parseFloat(v),4);
                                }}
                            }}
                
                            if(bindname == 'Qty')
                                p.Qty = v;
                            else if(bindname == 'Price')
                                p.Price = v;
                            else if(bindname == 'Discount')
                                p.Discount = v;
                            else if(bindname == 'TaxRate')
                                p.TaxRate = v;
                            else if(bindname == 'DiscountTotal')
                                p.DiscountTotal = v;

                            if($.isEmpty(p.Qty,false))
                                p.Qty = 0;
                            if($.isEmpty(p.Price,false))
                                p.Price = 0;
                            if($.isEmpty(p.Discount,false))
                                p.Discount = 1;
                            if($.isEmpty(p.TaxRate,false))
                                p.TaxRate = 0;
                            if($.isEmpty(p.DiscountTotal,false))
                                p.DiscountTotal = 0;
                    
                            p.Total = Math.formatNumber(parseFloat(p.Qty) * parseFloat(p.Price),2);//金额
                            
                            if(bindname == 'DiscountTotal')
                            {{
                                p.Discount = Math.formatNumber(parseFloat(p.DiscountTotal) / (p.Price == 0 ? 1 : parseFloat(p.Price)) / (p.Qty == 0 ? 1 : parseFloat(p.Qty)) ,2);//折扣率
                                p.DiscountPrice = Math.formatNumber(parseFloat(p.Price) * parseFloat(p.Discount),2);//折扣单价
                            }}
                            else
                            {{
                                p.DiscountPrice = Math.formatNumber(parseFloat(p.Price) * parseFloat(p.Discount),2);//折扣单价
                                p.DiscountTotal = Math.formatNumber(parseFloat(p.Qty) * parseFloat(p.DiscountPrice),2);//折后金额
                            }}                            
                                
                            p.TaxPrice = Math.formatNumber(parseFloat(p.DiscountPrice) * (1 + parseFloat(p.TaxRate) / 100),2); //含税单价
                            p.TaxTotal = Math.formatNumber(parseFloat(p.Qty) * parseFloat(p.TaxPrice),2);//含税金额
                            p.Tax = Math.formatNumber(parseFloat(p.DiscountTotal) * parseFloat(p.TaxRate) / 100,2);//税额
                
                            {0}.rows.updateByIndex(p,rowIndex);
                        }}
                    }}

                    $(document.body).click(function (evt) {{
                        if ($(evt.target).hasClass('icon_guanbi')) {{
                            {0}.rows.remove(parseInt(evt.target.id));
                        }}

                        if ($(evt.target).hasClass('icon_enum_add') && $(evt.target).hasClass('product_select_icon')) {{
                            var exceludes=[];
                            $.foreach_array(function(dv){{
					            exceludes.push(dv.TypeId);
				            }},{0}.getDataView());
                            crm.BizObjectSelect.openProductSelectDig('产品选择', exceludes, false, function (arr) {{
                                if (arr&&arr.length>0) {{
                                    var res = [];
                                    $.foreach_array(function(item) {{
                                        var o = {{}};
                                        $.apply(o, item);
                                        res.push(o);
                                    }}, arr);

                                    $.foreach_array(function (p) {{
                                            p.Qty = 1;
                                            p.Discount=1;
                                            p.TaxRate = 0;
                                            {0}.rows.add(p);
                                    }}, res);
                                }}
                            }});
                        }}
                    }});

                    function GetProductList(){{
                        var productList = [];
                        var msg =[];
                        var colPorcDName = !$.isEmpty({0}.columns.get('Name'),false) ? {0}.columns.get('Name').displayName : '产品名称';
                        var colSummaryDName = !$.isEmpty({0}.columns.get('Summary'),false) ? {0}.columns.get('Summary').displayName : '备注';
                        var colText1DName = !$.isEmpty({0}.columns.get('Text1'),false) ? {0}.columns.get('Text1').displayName : '文本1';
                        var colText2DName = !$.isEmpty({0}.columns.get('Text2'),false) ? {0}.columns.get('Text2').displayName : '文本2';
                        var colText3DName = !$.isEmpty({0}.columns.get('Text3'),false) ? {0}.columns.get('Text3').displayName : '文本3';
                        var colText4DName = !$.isEmpty({0}.columns.get('Text4'),false) ? {0}.columns.get('Text4').displayName : '文本4';
                        var colText5DName = !$.isEmpty({0}.columns.get('Text5'),false) ? {0}.columns.get('Text5').displayName : '文本5';
                        $.foreach_array(function (dv) {{
                            if(!$.isEmpty(dv.Summary,false) && dv.Summary.length>200){{
                                msg.push(colPorcDName + '：'+ dv.Name + '的' + colSummaryDName + '长度为' + dv.Summary.length + ',超过了最大长度200。\r\n');
                            }}
                            if(!$.isEmpty(dv.Text1,false) && dv.Text1.length>200){{
                                msg.push(colPorcDName + '：'+ dv.Name + '的' + colText1DName + '长度为' + dv.Text1.length + ',超过了最大长度200。\r\n');
                            }}
                            if(!$.isEmpty(dv.Text2,false) && dv.Text2.length>200){{
                                msg.push(colPorcDName + '：'+ dv.Name + '的' + colText2DName + '长度为' + dv.Text2.length + ',超过了最大长度200。\r\n');
                            }}
                            if(!$.isEmpty(dv.Text3,false) && dv.Text3.length>200){{
                                msg.push(colPorcDName + '：'+ dv.Name + '的' + colText3DName + '长度为' + dv.Text3.length + ',超过了最大长度200。\r\n');
                            }}
                            if(!$.isEmpty(dv.Text4,false) && dv.Text4.length>200){{
                                msg.push(colPorcDName + '：'+ dv.Name + '的' + colText4DName + '长度为' + dv.Text4.length + ',超过了最大长度200。\r\n');
                            }}
                            if(!$.isEmpty(dv.Text5,false) && dv.Text5.length>200){{
                                msg.push(colPorcDName + '：'+ dv.Name + '的' + colText5DName + '长度为' + dv.Text5.length + ',超过了最大长度200。\r\n');
                            }}
                            productList.push({{ 'TypeId': dv.TypeId, 'Qty': dv.Qty, 'Price': dv.Price, 'Total': dv.Total
                                                , 'Discount': dv.Discount, 'DiscountPrice': dv.DiscountPrice, 'DiscountTotal': dv.DiscountTotal
                                                , 'TaxRate': dv.TaxRate, 'TaxPrice': dv.TaxPrice, 'TaxTotal': dv.TaxTotal, 'Tax': dv.Tax
                                                , 'Summary': dv.Summary ,'Num1':dv.Num1,'Num2':dv.Num2,'Num3':dv.Num3,'Date1':dv.Date1,'Date2':dv.Date2
                                                ,'Text1':dv.Text1,'Text2':dv.Text2,'Text3':dv.Text3,'Text4':dv.Text4,'Text5':dv.Text5}});
                        }}, {0}.getDataView());
                        if(msg.length > 0){{
                            top.crm.widgets.MessageBox.error(msg.join(''),'错误提示');
                            return {{OK:false,List:null}};
                        }}
                        else
                        {{
                            return {{OK:true,List:productList}};
                        }}
                  }}
                </script>
            ", id,dataSource, renderTo),true);
		}

        /// <summary>
        /// Returns the JavaScript for the configurable columns. Each fragment starts with a comma
        /// because it follows the fixed first column in columnItems. Columns appear in the order of
        /// lst: for each setting, TagObjectName picks the column type and bindName, and
        /// TagObjectValue becomes the header. A setting whose name matches no tag for this object
        /// type adds nothing, and a repeated tag adds the same column twice. The returned text
        /// still holds doubled braces, which string.Format in RenderProductTable turns into single
        /// ones.
        /// </summary>
        static string GetTableColumn(List<ConstDefineCustomSettingInfo> lst
                                    , CrmBizObjectType obj
                                    , bool readonlyFields)
        {
            // The capacity is only a starting size; the builder grows when many columns are
            // configured.
            var tableBuild = new StringBuilder(512);

            // A null or empty list, or an obj outside the five handled types, yields an empty
            // string. The grid then has only its first column, and updateGVFooter writes no
            // caption or totals because none of the columns it checks exist.
            if (lst != null && lst.Count > 0)
            {
                // Apart from the tag prefix, the five branches differ only in editability. Here,
                // and in the Price and SalesRegister branches, editable columns are written as
                // editable: true whatever readonlyFields says. The Service and Contract branches
                // derive editable from readonlyFields. SalesRegister alone makes the discount
                // total column editable.
                if (obj == CrmBizObjectType.SalesTask)
                {
                    // Each setting is compared against the tags of this branch in turn; the first
                    // equal name decides the column, and string equality here is ordinal and
                    // case-sensitive.
                    foreach (ConstDefineCustomSettingInfo item in lst)
                    {
                        // The label is encoded once per setting, before the tag is matched, so the
                        // same escaped text serves both the header and the numeric validation
                        // message.
                        string label = EncodeLabel(item.TagObjectValue);
                        // Tag names must match exactly. A setting meant for another object type,
                        // such as a Contract tag passed with obj SalesTask, matches nothing in
                        // this branch and is skipped.
                        if (item.TagObjectName == "TAG_SalesTask_Commodity_SerialNumber")
                        {
                            // This is a display-only column with no editable flag. GetProductList
                            // leaves SerialNumber out of the rows it returns, so this column only
                            // shows what the row object already carries.
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'SerialNumber', width: 90 }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Name")
                        {
                            // GetProductList reads this column's displayName to name the product
                            // in its length-error messages, and uses a fixed caption when no Name
                            // column is configured. The row's Name value itself is not included in
                            // the returned list.
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Name', width: 120 ,itemAlign:'left',autoWidth:true}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Qty")
                        {
                            // Editing this cell calls GridAlgorithm with bindname 'Qty'.
                            // GridAlgorithm maps the view row index to the data row through
                            // getDataRowIndex and reads the input. An empty entry becomes 0, and
                            // '0' is written back into the input; any other entry is parsed and
                            // formatted to 4 digits. The value is stored on the row. Any
                            // still-empty Qty, Price, TaxRate or DiscountTotal is then set to 0
                            // and an empty Discount to 1, every derived amount is recomputed, and
                            // the row is updated by index. If no data row is found, nothing
                            // changes.
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Qty', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Price")
                        {
                            // Price edits run the same recalculation. Example with Qty 2, Price
                            // 100, Discount 0.9 and TaxRate 13: Total = 2*100 = 200, DiscountPrice
                            // = 100*0.9 = 90, DiscountTotal = 2*90 = 180, TaxPrice = 90*(1+13/100)
                            // = 101.7, TaxTotal = 2*101.7 = 203.4, Tax = 180*13/100 = 23.4. Each
                            // step is formatted to 2 digits before the next step reads it.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Price', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Sum")
                        {
                            // This column is read-only. GridAlgorithm sets Total to Qty times
                            // Price with no discount applied. updateGVFooter writes the column sum
                            // with the column's currency sign, and the presence of this column
                            // alone is enough for the sum caption to appear.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Total', width: 100,itemAlign:'right',footerAlign:'right'  }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Discount")
                        {
                            // Discount is a multiplier, not a percentage: 1 keeps the full Price
                            // and 0.8 keeps 80% of it. For that reason an empty value defaults to
                            // 1 in GridAlgorithm and rows from the picker start at 1. A Discount
                            // of 0 makes DiscountPrice, DiscountTotal, TaxPrice, TaxTotal and Tax
                            // all 0.
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Discount', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_DiscountPrice")
                        {
                            // DiscountPrice is recomputed as Price times Discount on every
                            // recalculation. It is not editable, and updateGVFooter writes no sum
                            // for it.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountPrice', width: 80,footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_DiscountSum")
                        {
                            // In this branch DiscountTotal is only derived, as Qty times
                            // DiscountPrice. Its columns never call GridAlgorithm with bindname
                            // 'DiscountTotal', so the back-calculation of Discount is not reached
                            // from here. The footer cell gets the column sum with the currency
                            // sign.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountTotal', width: 100,itemAlign:'right',footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_TaxRate")
                        {
                            // TaxRate is a percentage: GridAlgorithm divides it by 100, so 13
                            // means 13%. It feeds both TaxPrice = DiscountPrice*(1+rate/100) and
                            // Tax = DiscountTotal*rate/100. An empty rate counts as 0, and rows
                            // from the picker start at 0.
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'TaxRate', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_TaxPrice")
                        {
                            // This is the derived tax-inclusive unit price; updateGVFooter writes
                            // no total for it.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxPrice',width: 80,itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_TaxSum")
                        {
                            // TaxTotal is computed as Qty times the already-formatted TaxPrice,
                            // not as DiscountTotal plus Tax. The footer shows its column sum with
                            // the currency sign.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxTotal',width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Tax")
                        {
                            // Tax = DiscountTotal*TaxRate/100; with DiscountTotal 180 and TaxRate
                            // 13 this gives 23.4. The footer shows the column sum with the
                            // currency sign.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Tax', width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Field1")
                        {
                            // GetProductList does not return Field1, Classification1Name or Unit,
                            // so these columns only display values already on the row object.
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Field1', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Classification1")
                        {
                            // This column is bound to Classification1Name, so it shows a name
                            // carried on the row rather than any id.
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Classification1Name', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Unit")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Unit', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Note")
                        {
                            // The column is editable but has no onChange, so edits change only
                            // Summary and start no recalculation. GetProductList adds one message
                            // for each row field among Summary and Text1 to Text5 that is longer
                            // than 200 characters. If any message exists, it shows all of them in
                            // a single error box and returns {OK:false, List:null}. Otherwise it
                            // returns {OK:true, List} with one object per row: TypeId, the eleven
                            // amount fields, Summary, Num1 to Num3, Date1, Date2 and Text1 to
                            // Text5.
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Summary',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Num1")
                        {
                            // The validater sets allowEmpty to false. With no onChange, Num1 never
                            // enters the price calculation, and GetProductList passes it through
                            // as stored. Num2 and Num3 below follow the same pattern.
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num1', editable: true, editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Num2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num2', editable: true, editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Num3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num3', editable: true, editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Date1")
                        {
                            // formatString sets the display as year-month-day. GetProductList
                            // returns the stored Date1 value without reformatting it, and Date2 is
                            // handled the same way.
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date1', editable: true, editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Date2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date2', editable: true, editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text1")
                        {
                            // The header built from TagObjectValue is the caption GetProductList
                            // quotes in its length message. For example, a 250-character Text1 on
                            // a product named A produces a message with the Name column caption,
                            // A, this column's caption and 250. When no Text1 column is
                            // configured, a fixed caption is used instead.
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text1',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text2',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text3',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text4")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text4',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesTask_Commodity_Text5")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text5',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                    }//foreach
                }
                else if (obj == CrmBizObjectType.Price)
                {
                    // This branch has the same column types, widths and hooks as SalesTask, keyed
                    // by TAG_Price_ names. Its editable columns also ignore readonlyFields.
                    foreach (ConstDefineCustomSettingInfo item in lst)
                    {
                        string label = EncodeLabel(item.TagObjectValue);
                        // A Price record's settings must use the TAG_Price_ prefix.
                        // SalesTask-prefixed names passed with obj Price produce no columns.
                        if (item.TagObjectName == "TAG_Price_Commodity_SerialNumber")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'SerialNumber', width: 90 }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Name")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Name', width: 120 ,itemAlign:'left',autoWidth:true}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Qty")
                        {
                            // This column carries the same onChange hook as the SalesTask Qty
                            // column, so the recalculation and the empty-to-0 input handling apply
                            // unchanged.
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Qty', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Price")
                        {
                            // Editing Price here also calls GridAlgorithm, so all derived amounts
                            // on the row follow the new unit price.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Price', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Sum")
                        {
                            // This Total column is the same read-only derived sum as in SalesTask,
                            // and its footer total is written by updateGVFooter.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Total', width: 100,itemAlign:'right',footerAlign:'right'  }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Discount")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Discount', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_DiscountPrice")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountPrice', width: 80,footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_DiscountSum")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountTotal', width: 100,itemAlign:'right',footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_TaxRate")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'TaxRate', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_TaxPrice")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxPrice',width: 80,itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_TaxSum")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxTotal',width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Tax")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Tax', width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Field1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Field1', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Classification1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Classification1Name', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Unit")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Unit', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Note")
                        {
                            // The Summary edit here is subject to the same 200-character check in
                            // GetProductList.
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Summary',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Num1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num1', editable: true, editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Num2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num2', editable: true, editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Num3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num3', editable: true, editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Date1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date1', editable: true, editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Date2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date2', editable: true, editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Text1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text1',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Text2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text2',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Text3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text3',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Text4")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text4',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Price_Commodity_Text5")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text5',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                    }//foreach
                }
                else if (obj == CrmBizObjectType.SERVICE)
                {
                    // In the Service branch, editable is written as the lowercase text of
                    // !readonlyFields. With readonlyFields true, every input column gets editable:
                    // false; GridAlgorithm stays attached as onChange, but its cells are not
                    // editable.
                    foreach (ConstDefineCustomSettingInfo item in lst)
                    {
                        string label = EncodeLabel(item.TagObjectValue);
                        // The Service tags use the prefix TAG_Service_ with that capitalisation,
                        // and a different casing would not match.
                        if (item.TagObjectName == "TAG_Service_Commodity_SerialNumber")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'SerialNumber', width: 90 }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Name")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Name', width: 120 ,itemAlign:'left',autoWidth:true}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Qty")
                        {
                            // (!readonlyFields).ToString() yields "True" or "False". ToLower is
                            // needed because JavaScript only knows the literals true and false,
                            // and "True" would be read as an undefined identifier.
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Qty', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Price")
                        {
                            // The Price column is read-only together with the other inputs when
                            // readonlyFields is set, so GridAlgorithm can then only run for values
                            // already in the data source.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Price', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Sum")
                        {
                            // Derived columns such as this one carry no editable flag, so
                            // readonlyFields does not change them.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Total', width: 100,itemAlign:'right',footerAlign:'right'  }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Discount")
                        {
                            // The Discount column's editability follows readonlyFields, while the
                            // empty-to-1 default in GridAlgorithm still applies whenever the row
                            // is recalculated.
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Discount', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_DiscountPrice")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountPrice', width: 80,footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_DiscountSum")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountTotal', width: 100,itemAlign:'right',footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_TaxRate")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'TaxRate', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_TaxPrice")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxPrice',width: 80,itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_TaxSum")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxTotal',width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Tax")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Tax', width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Field1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Field1', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Classification1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Classification1Name', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Unit")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Unit', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Note")
                        {
                            // With readonlyFields true, Summary cannot be edited either, though
                            // GetProductList still checks its length on whatever the data source
                            // supplied.
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Summary',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Num1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num1', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Num2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num2', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Num3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num3', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Date1")
                        {
                            // Date columns also follow readonlyFields here; formatString is
                            // unaffected.
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date1', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Date2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date2', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Text1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text1',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Text2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text2',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Text3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text3',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Text4")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text4',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Service_Commodity_Text5")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text5',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                    }//foreach
                }
                else if (obj == CrmBizObjectType.Contract)
                {
                    // The Contract branch repeats the Service rules with TAG_Contract_ names:
                    // input columns become read-only when readonlyFields is true.
                    foreach (ConstDefineCustomSettingInfo item in lst)
                    {
                        string label = EncodeLabel(item.TagObjectValue);
                        // A Contract setting whose name carries another object's prefix falls
                        // through every test and adds no column.
                        if (item.TagObjectName == "TAG_Contract_Commodity_SerialNumber")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'SerialNumber', width: 90 }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Name")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Name', width: 120 ,itemAlign:'left',autoWidth:true}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Qty")
                        {
                            // The Qty editability is derived from readonlyFields exactly as in the
                            // Service branch.
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Qty', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Price")
                        {
                            // The Price editability likewise follows readonlyFields, and editing
                            // runs the same GridAlgorithm recalculation.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Price', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Sum")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Total', width: 100,itemAlign:'right',footerAlign:'right'  }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Discount")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Discount', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_DiscountPrice")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountPrice', width: 80,footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_DiscountSum")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountTotal', width: 100,itemAlign:'right',footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_TaxRate")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'TaxRate', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_TaxPrice")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxPrice',width: 80,itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_TaxSum")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxTotal',width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Tax")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Tax', width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Field1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Field1', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Classification1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Classification1Name', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Unit")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Unit', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Note")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Summary',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Num1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num1', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Num2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num2', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Num3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num3', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Date1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date1', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Date2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date2', editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text1',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text2',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text3',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text4")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text4',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text5")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text5',editable: " + (!readonlyFields).ToString().ToLower() + ", editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                    }//foreach
                }
                else if (obj == CrmBizObjectType.SalesRegister)
                {
                    // Like SalesTask, this branch writes editable: true on its input columns
                    // regardless of readonlyFields.
                    foreach (ConstDefineCustomSettingInfo item in lst)
                    {
                        string label = EncodeLabel(item.TagObjectValue);
                        // The SalesRegister tags use the TAG_SalesRegister_ prefix; other prefixes
                        // add nothing here.
                        if (item.TagObjectName == "TAG_SalesRegister_Commodity_SerialNumber")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'SerialNumber', width: 90 }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Name")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Name', width: 120 ,itemAlign:'left',autoWidth:true}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Qty")
                        {
                            // Qty edits recompute the row as elsewhere. When DiscountTotal was
                            // typed in earlier, a Qty edit recomputes DiscountTotal as Qty times
                            // DiscountPrice, replacing the typed value.
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Qty', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Price")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Price', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Sum")
                        {
                            // Total stays Qty times Price even after a typed DiscountTotal changes
                            // the discount.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Total', width: 100,itemAlign:'right',footerAlign:'right'  }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Discount")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Discount', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 50, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_DiscountPrice")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountPrice', width: 80,footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_DiscountSum")
                        {
                            // This is the only editable DiscountTotal. Editing it makes
                            // GridAlgorithm compute Discount = DiscountTotal / Price / Qty,
                            // substituting 1 for a zero Price or Qty, and then DiscountPrice =
                            // Price*Discount, keeping the typed DiscountTotal. For example, Qty 2,
                            // Price 100 and 150 give Discount 0.75 and DiscountPrice 75, while
                            // Price 0 with Qty 2 gives Discount 75. Qty 3, Price 10 and 20 give
                            // Discount 0.67 and DiscountPrice 6.7, but DiscountTotal stays 20
                            // rather than 20.1.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'DiscountTotal', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 100, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}},itemAlign:'right',footerAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_TaxRate")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'TaxRate', editable: true, editableMode: editableMode.click,onChange:GridAlgorithm, width: 80, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}} }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_TaxPrice")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxPrice',width: 80,itemAlign:'right'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_TaxSum")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'TaxTotal',width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Tax")
                        {
                            // Tax comes from DiscountTotal while TaxTotal is Qty times TaxPrice,
                            // so after a typed discount total they need not agree. For example,
                            // Qty 3, Price 10, DiscountTotal 20 and TaxRate 10 give Tax 2, but
                            // TaxPrice = 6.7*1.1 = 7.37 and TaxTotal = 22.11.
                            tableBuild.Append(",new crm.widgets.DataView.CurrencyColumn({{ displayName: '" + label + "', bindName: 'Tax', width: 100,itemAlign:'right',footerAlign:'right' }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Field1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Field1', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Classification1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Classification1Name', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Unit")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Unit', width: 80 }})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Note")
                        {
                            // The Summary column is editable here as in SalesTask, and the
                            // 200-character limit in GetProductList applies.
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Summary',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Num1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num1', editable: true, editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Num2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num2', editable: true, editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Num3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.NumberColumn({{ displayName: '" + label + "', bindName: 'Num3', editable: true, editableMode: editableMode.click, validater: {{ allowEmpty: false,formatErrMsg:'" + label + "必须为数字类型。'}}, width: 80}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Date1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date1', editable: true, editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Date2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.DateTimeColumn({{ displayName: '" + label + "', bindName: 'Date2', editable: true, editableMode: editableMode.click, width: 80,formatString:'yyyy-MM-dd'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text1")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text1',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text2")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text2',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text3")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text3',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text4")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text4',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text5")
                        {
                            tableBuild.Append(",new crm.widgets.DataView.Column({{ displayName: '" + label + "', bindName: 'Text5',editable: true, editableMode: editableMode.click, width: 120,itemAlign:'left'}})");
                        }
                    }//foreach
                }
            }

            // The returned text is still a format fragment with doubled braces. It only becomes
            // valid JavaScript after passing through string.Format in RenderProductTable.
            return tableBuild.ToString();
        }

        /// <summary>
        /// Prepares a setting label for the column fragments. JavaScriptStringEncode escapes
        /// quotes, backslashes and control characters, so the label cannot end the single-quoted
        /// displayName or formatErrMsg literals. The brace doubling stops string.Format from
        /// reading the label as a format item. For example, a label Qty{1} becomes Qty{{1}}, which
        /// string.Format turns back into Qty{1}. Undoubled, {1} would be replaced by the dataSource
        /// text, and a label like {x} would make string.Format throw FormatException.
        /// </summary>
        static string EncodeLabel(string value)
        {
            // The encoding runs first and leaves braces as they are, so the doubling that follows
            // applies to every brace in the label.
            return HttpUtility.JavaScriptStringEncode(value).Replace("{", "{{").Replace("}", "}}");
        }

	}//end #class
}
