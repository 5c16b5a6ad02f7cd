/*
 * Builds the JavaScript text that defines the columns of a client-side crm.widgets.DataView grid,
 * working from a list of form-field settings (ConstDefineCustomSettingInfo). Each public
 * Get*ColumnBindString method walks its list in order and skips entries whose Flag has the
 * NotDisplay bit. For every other entry it works out a caption and a bound property name, then
 * chooses a column constructor, width and options by matching TagObjectName or CoTableField
 * against fixed names, and appends one "new crm.widgets.DataView.XxxColumn({...}),\r\n" fragment.
 * Entries with no match go to FillExtFieldBindString, and the trailing separator is trimmed at the
 * end. Only the customer grid can add inline-edit options, through BuildEditColumnConfig and
 * MapTreeType.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System;

namespace ZalvoLio.Web
{
    /// <summary>
    /// DataGrid 帮助类，将 templatelist 转换为DataView list bind string 及line bind string
    /// </summary>
    public static class DataViewHelper
    {
        /// <summary>
        /// Column widths shared by every builder in this class; each value is written as-is into
        /// the width option of a generated column. The fields are static and not readonly, so
        /// changing one at run time changes the output of every method that reads it, for every
        /// caller.
        /// </summary>
        private static int ShortTextWidth = 60;      //.列宽 0
        /// <summary>
        /// TextWidth is the default width: GetColumnWidth starts from it, and most plain text
        /// columns and the extension-field fallback for ordinary fields use it.
        /// </summary>
        private static int TextWidth = 100;          //.列宽 1
        /// <summary>
        /// LongTextWidth is used for remark, description and multi-line text columns, where the
        /// cell content tends to be longest.
        /// </summary>
        private static int LongTextWidth = 200;      //.列宽 2
        /// <summary>
        /// DateWidth is paired with plain DateTimeColumn columns formatted 'yyyy-MM-dd', such as
        /// price dates, contract dates, employee hire and graduation dates and sales-task end
        /// times.
        /// </summary>
        private static int DateWidth = 80;           //.列宽 3
        /// <summary>
        /// CrmDateWidth is paired mostly with CrmDateTimeColumn columns, such as create and modify
        /// dates, and GetColumnWidth returns it for the Datetime show type.
        /// </summary>
        private static int CrmDateWidth = 100;       //.列宽 4
        /// <summary>
        /// BirthdayWidth is the narrowest date width, because birthday columns format only 'MM-dd'
        /// and never show a year.
        /// </summary>
        private static int BirthdayWidth = 50;       //.列宽 5
        /// <summary>
        /// DateTimeWidth is used for Datetime extension fields in FillExtFieldBindString and for
        /// the date columns of the leave grid.
        /// </summary>
        private static int DateTimeWidth = 100;      //.列宽 6
        /// <summary>
        /// CurrencyWidth goes with right-aligned CurrencyColumn money columns, and also with the
        /// customer grid's two sales-total placeholder columns.
        /// </summary>
        private static int CurrencyWidth = 120;      //.列宽 7
        /// <summary>
        /// NumberWidth goes with NumberColumn columns; GetColumnWidth also returns it for the
        /// TextNumeric show type.
        /// </summary>
        private static int NumberWidth = 120;      //.列宽 8
        /// <summary>
        /// ContactWayWidth is shared by phone, fax, mobile, e-mail and QQ style columns in the
        /// employee, customer, contact, price, service and sales-task grids.
        /// </summary>
        private static int ContactWayWidth = 120;    //.列宽 9

        //可以根据客户端浏览器的宽度进行计算
        private static int ResourceSubjectWidth = 150;        //.资源区的宽度   
        /// <summary>
        /// ResourceInterunitNameWidth is used for customer or company name columns in the price,
        /// contract, service, sales-task and customer grids.
        /// </summary>
        private static int ResourceInterunitNameWidth = 180;        //.资源区的宽度
        /// <summary>
        /// ResourceEmployeeNameWidth is used for the employee-name column and, in the contact grid,
        /// for the extra customer-name column inserted after the contact name.
        /// </summary>
        private static int ResourceEmployeeNameWidth = 100;        //.资源区的宽度
        /// <summary>
        /// ResourceProductNameWidth is used for the product-name column and also for the company
        /// column of the customer-product grid.
        /// </summary>
        private static int ResourceProductNameWidth = 150;        //.资源区的宽度
        /// <summary>
        /// ResourceLinkManNameWidth is used only for the contact-name column of the contact grid,
        /// which is also marked autoWidth.
        /// </summary>
        private static int ResourceLinkManNameWidth = 120;        //.资源区的宽度

        /// <summary>
        /// 按数据类型定义列宽
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static int GetColumnWidth(FormFieldShowType dataType)
        {
            // Any show type not named in the switch keeps TextWidth. For example, Datetime returns
            // CrmDateWidth (100), SingleTextBox returns ShortTextWidth (60), and a DropdownList
            // falls through to TextWidth (100).
            int columnWidth = TextWidth;
            switch (dataType)
            {
                case FormFieldShowType.MultiLineTextBox:
                    columnWidth = LongTextWidth;
                    break;
                case FormFieldShowType.TextNumeric:
                    columnWidth = NumberWidth;
                    break;
                case FormFieldShowType.SingleTextBox:
                    columnWidth = ShortTextWidth;
                    break;
                case FormFieldShowType.Datetime:
                    columnWidth = CrmDateWidth;
                    break;
            }
            return columnWidth;
        }

        /// <summary>
        /// 拼接扩展字段的列配置
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="item"></param>
        /// <param name="bizType"></param>
        /// <param name="editcfg"></param>
        private static void FillExtFieldBindString(StringBuilder sb, ConstDefineCustomSettingInfo item,
            CrmBizObjectType? bizType = null, string editcfg = "")
        {
            // The caption is built from TagObjectValue and OldTagObjectName through
            // ViewHelper.IsNull, then passed through ReplaceJsonEscapeChar. It ends up inside a
            // single-quoted literal of the generated script, so the escaping has to happen before
            // formatting.
            string caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

            // Dynamic fields are bound through the DynamicPropertys object of the row. For
            // example, IsDynamic with CoTableField "Text1" gives bindName
            // "DynamicPropertys.Text1", while a non-dynamic "Text1" binds to "Text1" directly.
            string fieldName = string.Format("{0}{1}", item.IsDynamic ? "DynamicPropertys." : "", item.CoTableField);

            // The four business types named here take a separate path in which editcfg is never
            // written into the output. For these types a dynamic field instead gets an
            // itemTemplate holding an empty div, and that div's id is the row's TypeID followed by
            // the field name.
            if (bizType.HasValue
                && (
                    bizType == CrmBizObjectType.InterunitSale
                    || bizType == CrmBizObjectType.SaleTask
                    || bizType == CrmBizObjectType.Service
                    || bizType == CrmBizObjectType.Interunit
                   )
                )
            {
                // ShowType is nullable, so a field with no show type fails every equality test in
                // this chain and falls to the final plain Column branch.
                if (item.ShowType == FormFieldShowType.MultiLineTextBox)
                {
                    // The doubled braces in the format string become literal braces in the script.
                    // The itemTemplate text is built first by string.Format and then passed in as
                    // an argument, so its single braces are not parsed again. For dynamic "Text1",
                    // slot {3} becomes ",itemTemplate:'<div id=\"{BN:TypeID}Text1\"
                    // class=\"autowrap\"></div>'".
                    sb.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' {3} }}),\r\n",
                        caption, fieldName, LongTextWidth,
                        item.IsDynamic
                            ? string.Format(",itemTemplate:'<div id=\"{{BN:TypeID}}{0}\" class=\"autowrap\"></div>'",
                                item.CoTableField)
                            : "");
                }
                else if (item.ShowType == FormFieldShowType.Datetime)
                {
                    // Datetime extension fields use DateTimeColumn with a fixed 'yyyy-MM-dd'
                    // format and DateTimeWidth, so any time part of the value is not shown in the
                    // grid.
                    sb.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' {3} }}),\r\n",
                        caption, fieldName, DateTimeWidth,
                        item.IsDynamic
                            ? string.Format(",itemTemplate:'<div id=\"{{BN:TypeID}}{0}\" class=\"autowrap\"></div>'",
                                item.CoTableField)
                            : "");
                }
                else
                {
                    // In this branch every other show type, TextNumeric included, becomes a plain
                    // left-aligned Column of TextWidth; only the non-bizType branch below produces
                    // a NumberColumn.
                    sb.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' {3} }}),\r\n",
                        caption, fieldName, TextWidth,
                        item.IsDynamic
                            ? string.Format(",itemTemplate:'<div id=\"{{BN:TypeID}}{0}\" class=\"autowrap\"></div>'",
                                item.CoTableField)
                            : "");
                }
            }
            else
            {
                // Here editcfg fills slot {3}. Its default is "", and when the customer grid
                // supplies a string from BuildEditColumnConfig, that string starts with " ," so it
                // follows itemAlign as a further option.
                if (item.ShowType == FormFieldShowType.MultiLineTextBox)
                {
                    sb.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' {3} }}),\r\n",
                        caption, fieldName, LongTextWidth, editcfg);
                }
                else if (item.ShowType == FormFieldShowType.Datetime)
                {
                    sb.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' {3} }}),\r\n",
                        caption, fieldName, DateTimeWidth, editcfg);
                }
                else if (item.ShowType == FormFieldShowType.TextNumeric)
                {
                    // TextNumeric fields become a NumberColumn, but the width passed is TextWidth
                    // and not NumberWidth.
                    sb.AppendFormat(
                        "new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' {3} }}),\r\n",
                        caption, fieldName, TextWidth, editcfg);
                }
                else
                {
                    // Any show type not handled above, including a null ShowType, becomes a plain
                    // unsortable left-aligned Column at TextWidth, with editcfg appended.
                    sb.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' {3} }}),\r\n",
                        caption, fieldName, TextWidth, editcfg);
                }
            }
        }

        /// <summary>
        /// 资源_职员列.格式化字段 置顶15个固定列
        /// </summary>
        /// <returns></returns>
        public static string GetEmployeeColumnBindString(List<ConstDefineCustomSettingInfo> templateList)
        {
            // A null list returns an empty string. An empty list, or one whose entries are all
            // hidden, also yields an empty string, because nothing is appended and the final
            // TrimEnd has nothing to remove.
            if (templateList == null)
            {
                return string.Empty;
            }
            
            StringBuilder sbColumnconfig = new StringBuilder();

            foreach (var item in templateList)
            {
                // This tests only the NotDisplay bit; other bits in Flag have no effect here. A
                // hidden entry produces no column at all and never reaches FillExtFieldBindString.
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                // The caption is worked out the same way in every builder, so a header always
                // shows the escaped value produced from TagObjectValue and OldTagObjectName.
                string caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                // fieldName is declared inside the loop and always assigned by the switch below,
                // so no value carries over from the previous entry.
                string fieldName = string.Empty;

                //字段名转换
                switch (item.CoTableField)
                {
                    // The switch maps a stored column name to the property that holds its display
                    // text. For example, "Gender" binds to "GenderName" and "Department" to
                    // "DepartmentName"; any other name binds to CoTableField unchanged.
                    case "WFDuty": //.岗位
                        fieldName = "WorkFllowPostNameString";
                        break;
                    case "Marry": //.婚姻状况
                        fieldName = "MarryName";
                        break;
                    case "Gender": //.性别
                        fieldName = "GenderName";
                        break;
                    case "ResidenceRank": //.户口性质
                        fieldName = "ResidenceRankName";
                        break;
                    case "Style": //.职员分类
                        fieldName = "StyleName";
                        break;
                    case "LeaderTypeID": //.直属领导
                        fieldName = "LeaderName";
                        break;
                    case "Department": //.所属部门
                        fieldName = "DepartmentName";
                        break;
                    default:
                        fieldName = item.CoTableField;
                        break;
                }
                
                //固定15个字段
                if (item.TagObjectName == "TAG_EMPLOYEE_GENDER") //性别
                {
                    // The branches below test TagObjectName, not CoTableField, but bind to the
                    // mapped fieldName. The gender column has a fixed width of 40 and sorts on the
                    // server through gv_Sort, a name the script refers to, so the page that runs
                    // this text must define it.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: 40, sortable: true,sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'center' }}),\r\n",
                        caption, fieldName);
                }
                else if (item.TagObjectName == "TAG_EMPLOYEE_BIRTHDAY" || item.TagObjectName == "儿女生日") //出生日期
                {
                    // Birthday-type fields show only 'MM-dd' at BirthdayWidth and are not
                    // sortable. The child-birthday tag, matched by its literal Chinese name,
                    // shares this format.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center',formatString:'MM-dd' }}),\r\n",
                        caption, fieldName, BirthdayWidth);
                }
                else if (item.TagObjectName == "TAG_EMPLOYEE_STYLE"
                         || item.TagObjectName == "TAG_EMPLOYEE_DUTY"
                         || item.TagObjectName == "TAG_EMPLOYEE_FIELD2" //.籍贯
                         || item.TagObjectName == "直属领导"
                         || item.TagObjectName == "毕业院校"
                         || item.TagObjectName == "专业"
                         || item.TagObjectName == "外语种类"
                         || item.TagObjectName == "外语等级"
                         || item.TagObjectName == "岗位资格证书"
                         || item.TagObjectName == "户籍地址"
                         || item.TagObjectName == "身份证号"
                         || item.TagObjectName == "现居住地址"
                         || item.TagObjectName == "QQ/MSN"
                         || item.TagObjectName == "父母信址"
                         || item.TagObjectName == "紧急联系人"
                         || item.TagObjectName == "与本人关系"
                         || item.TagObjectName == "工作流/岗位"
                         || item.TagObjectName == "TAG_EMPLOYEE_WeiXiNumber"
                    ) //固定字符串类
                {
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.TagObjectName == "TAG_EMPLOYEE_SERIALNUMBER") //.编号
                {
                    // The serial-number column is centred, uses ShortTextWidth and sorts ascending
                    // on the server through gv_Sort.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: true,sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'center' }}),\r\n",
                        caption, fieldName, ShortTextWidth);
                }
                else if (item.TagObjectName == "归属部门") //.归属部门
                {
                    // The owning-department field is matched by its Chinese name. It is
                    // server-sortable like the serial number but left-aligned, and it binds to
                    // whatever the switch produced, for example DepartmentName for CoTableField
                    // "Department".
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: true,sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ShortTextWidth);
                }
                else if (item.TagObjectName == "QQ/MSN"
                  || item.TagObjectName == "TAG_EMPLOYEE_TELEPHONE" //.电话
                  || item.TagObjectName == "TAG_EMPLOYEE_FAX"
                  || item.TagObjectName == "TAG_EMPLOYEE_MOBILEPHONE"
                  || item.TagObjectName == "TAG_EMPLOYEE_EMAIL"
                  || item.TagObjectName == "TAG_EMPLOYEE_FIELD1" //.QQMSN
                  || item.TagObjectName == "联系电话")
                {
                    // Phone, fax, mobile, e-mail and similar contact fields share ContactWayWidth
                    // and are not sortable.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ContactWayWidth);
                }
                else if (item.TagObjectName == "TAG_EMPLOYEE_NAME") //职员名称
                {
                    // The employee-name column is the only one here with autoWidth:true;
                    // ResourceEmployeeNameWidth is the width it starts from.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: true,sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'left',autoWidth:true }}),\r\n",
                        caption, fieldName, ResourceEmployeeNameWidth);
                }
                else if (item.TagObjectName == "TAG_EMPLOYEE_DESCRIPTION") //.备注
                {
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, LongTextWidth);
                }
                else if (item.TagObjectName == "TAG_EMPLOYEE_CREATEDATE") // 创建日期
                {
                    // The create date is a CrmDateTimeColumn and the only employee column whose
                    // server sort starts descending ('desc'); every other sortable employee column
                    // starts 'asc'.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: true,sortMode:'server',sortOrder:'desc',sortCallback:gv_Sort,itemAlign:'center' }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else if (item.TagObjectName == "TAG_EMPLOYEE_MODIFYDATE") //修改日期
                {
                    // The modify date shares the create date's column type and width but is not
                    // sortable.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center' }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else if (item.TagObjectName == "入职时间") //入职时间
                {
                    // The hire date is a sortable DateTimeColumn formatted 'yyyy-MM-dd'. Right
                    // after it this branch appends a second, unsortable column with a fixed
                    // caption bound to EntryAge, so one settings entry yields two grid columns.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: true,sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n",
                        caption, fieldName, DateWidth);

                    // 入职年限
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center' }}),\r\n",
                        "入职年限", "EntryAge", TextWidth);
                }
                else if (item.TagObjectName == "毕业时间")
                {
                    // The graduation date uses the same 'yyyy-MM-dd' DateTimeColumn as the hire
                    // date, but it is not sortable and adds no extra column.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n",
                        caption, fieldName, DateWidth);
                }
                else if (item.TagObjectName == "民族"
                         || item.TagObjectName == "血型"
                         || item.TagObjectName == "最高学历"
                         || item.TagObjectName == "学位"
                         || item.TagObjectName == "政治面貌"
                         || item.TagObjectName == "计算机等级"
                         || item.TagObjectName == "户籍性质"
                         || item.TagObjectName == "婚育状况"
                         || item.TagObjectName == "邮编"
                         || item.TagObjectName == "父母邮编"
                         )
                {
                    // Short coded values, such as ethnicity, blood type, education level and
                    // postal codes, are grouped by their Chinese field names and use
                    // ShortTextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ShortTextWidth);
                }
                else if (item.TagObjectName == "阴历") //阴历
                {
                    // The lunar-calendar flag is a BooleanColumn of fixed width 30 shown in
                    // YesOrNoText mode, so the cell shows a text yes or no rather than the raw
                    // boolean.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.BooleanColumn({{ displayName: '{0}', bindName: '{1}', width: 30, sortable: false,itemAlign:'center',showMode:crm.widgets.DataView.BooleanColumn.ShowMode.YesOrNoText }}),\r\n",
                        caption, fieldName);
                }
                else
                {
                    // Anything unmatched goes to the extension builder with no business type, so
                    // the non-bizType branch there decides the column type from ShowType alone.
                    FillExtFieldBindString(sbColumnconfig, item);
                }
            }
            // Each fragment ends in ",\r\n". TrimEnd removes every trailing comma, CR and LF, so
            // "A,\r\nB,\r\n" becomes "A,\r\nB" and the result can be placed directly inside a
            // script array literal.
            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// 资源_产品列.格式化字段
        /// </summary>
        /// <returns></returns>
        public static string GetProductColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            // A null list returns an empty string, the same as in every other builder.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();

            // fieldName and caption live outside the loop but are both reassigned for each
            // displayed entry before use, so nothing from a previous entry is emitted.
            string fieldName = string.Empty;
            string caption = string.Empty;
            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                // Only the owning-department field is renamed, binding to DepartmentName; every
                // other product field binds to its CoTableField.
                var map = item.TagObjectName;
                if (map == "归属部门")
                {
                    fieldName = "DepartmentName";
                }
                else
                {
                    fieldName = item.CoTableField;
                }

                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

                // Code, classification, keyword, English name, product category and department
                // fields all become plain left-aligned Column entries at TextWidth.
                if (item.TagObjectName == "TAG_COMMODITY_SERIALNUMBER"//.编码
                    || item.TagObjectName == "TAG_COMMODITY_CLASSIFICATION1"//.自定义1
                    || item.TagObjectName == "TAG_COMMODITY_CLASSIFICATION2" //.自定义2
                    || item.TagObjectName == "TAG_COMMODITY_CLASSIFICATION3" //.自定义3
                    || item.TagObjectName == "TAG_COMMODITY_FIELD2" //.关键字
                    || item.TagObjectName == "TAG_COMMODITY_FIELD3" //.英文名称
                    || item.TagObjectName == "产品分类"
                    || item.TagObjectName == "归属部门"
                    )//.归属部门
                {
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.TagObjectName == "TAG_COMMODITY_COSTROUND") //.消费周期
                {
                    // The consumption-cycle column keeps bindName set to CoTableField, but its
                    // itemTemplate shows CostRound followed by CostUnitName, so the cell joins the
                    // number and its unit, for example "3" and a month unit.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' ,itemTemplate:'{{BN:CostRound}}{{BN:CostUnitName}}'}}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.TagObjectName == "TAG_COMMODITY_REPAIRROUND") //.保修期
                {
                    // The warranty column works the same way, joining FreeRepairRound with
                    // FreeRepairUnitName in the template.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' ,itemTemplate:'{{BN:FreeRepairRound}}{{BN:FreeRepairUnitName}}'}}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.TagObjectName == "TAG_COMMODITY_NAME") //.产品名称
                {
                    // The product-name column is the only autoWidth column in this grid.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n",
                        caption, fieldName, ResourceProductNameWidth);
                }
                else if (item.TagObjectName == "TAG_COMMODITY_UNIT"//.计量单位
                         || item.TagObjectName == "TAG_COMMODITY_FIELD1"//.成本币种
                         || item.TagObjectName == "TAG_COMMODITY_FIELD4" //.成本调整币种
                         || item.TagObjectName == "TAG_COMMODITY_FIELD5" //.成本调整单位
                         || item.TagObjectName == "保修期单位"
                         || item.TagObjectName == "消费周期单位"
                    )
                {
                    // Unit and currency-style fields, including the two cycle-unit fields matched
                    // by Chinese name, are short values and use ShortTextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ShortTextWidth);
                }
                else if (item.TagObjectName == "TAG_COMMODITY_PRICE" || item.TagObjectName == "成本单价") //.价格
                {
                    // The list price and the cost price (matched by Chinese name) share a
                    // right-aligned CurrencyColumn.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, CurrencyWidth);
                }
                else if (item.TagObjectName == "TAG_COMMODITY_DESCRIPTION") //.备注
                {
                    // The product remark uses LongTextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, LongTextWidth);
                }
                else if (item.TagObjectName == "TAG_COMMODITY_CREATEDATE" || item.TagObjectName == "TAG_COMMODITY_MODIFYDATE"
                    ) //.创建日期/修改日期
                {
                    // Create and modify dates share one unsortable CrmDateTimeColumn at
                    // CrmDateWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center' }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else
                {
                    // Unmatched product fields get extension handling with no business type.
                    FillExtFieldBindString(sbColumnconfig, item);
                }
            }
            // The same trailing-separator trim applies; a list with nothing displayable returns an
            // empty string.
            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// 资源_往来单位产品列.格式化字段
        /// </summary>
        public static string GetInterunitProductColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            // A null list returns an empty string.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();
            var fieldName = string.Empty;
            var caption = string.Empty;

            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                // Each displayed entry gets a fresh fieldName from CoTableField and a fresh
                // caption, though several branches below bind to fixed property names instead.
                fieldName = item.CoTableField;
                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

                // The consumption-cycle and after-sales tags are dropped like hidden fields: the
                // empty branch appends nothing and the entry does not reach the extension builder.
                if (
                    item.TagObjectName == "TAG_InterunitProduct_ConsumptionCycle" //.消费周期
                    || item.TagObjectName == "TAG_InterunitProduct_IsAfterSales" //.是否售后
                )
                {
                    //.不显示该列
                }
                else
                {
                    if (item.TagObjectName == "TAG_InterunitProduct_InterunitTypeID") //.往来单位
                    {
                        // The company column binds to the fixed property InterunitName, not to
                        // CoTableField, and reuses ResourceProductNameWidth with autoWidth.
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n",
                            caption, "InterunitName", ResourceProductNameWidth);
                    }
                    else if (item.TagObjectName == "TAG_InterunitProduct_ProductTypeID") //.产品
                    {
                        // The product column binds to the fixed property ProductName, so the cell
                        // shows the name rather than the stored id.
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                            caption, "ProductName", TextWidth);
                    }
                    else if (item.TagObjectName == "TAG_InterunitProduct_SourceType") //.来源
                    {
                        // The source column binds to SourceTypeName and is centred.
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center' }}),\r\n",
                            caption, "SourceTypeName", TextWidth);
                    }
                    else if (item.TagObjectName == "TAG_InterunitProduct_BuyMoney") //.购买金额
                    {
                        // The purchase amount is a right-aligned CurrencyColumn bound to its own
                        // CoTableField.
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'right' }}),\r\n",
                            caption, fieldName, CurrencyWidth);
                    }
                    else if (item.TagObjectName == "TAG_InterunitProduct_BuyTime") //.购买日期
                    {
                        // Purchase date and warranty start date use the same CrmDateTimeColumn
                        // layout.
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center' }}),\r\n",
                            caption, fieldName, CrmDateWidth);
                    }
                    else if (item.TagObjectName == "TAG_InterunitProduct_GuaranteeBeginTime") //.保修期起止日
                    {
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center' }}),\r\n",
                            caption, fieldName, CrmDateWidth);
                    }
                    else if (item.TagObjectName == "TAG_InterunitProduct_Remark" //.备注
                             || item.ShowType == FormFieldShowType.MultiLineTextBox)
                    {
                        // Besides the remark tag, any field whose ShowType is MultiLineTextBox and
                        // that was not matched earlier lands here at LongTextWidth, instead of
                        // going to FillExtFieldBindString.
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                            caption, fieldName, LongTextWidth);
                    }
                    else if (item.TagObjectName == "TAG_InterunitProduct_Combox1")
                    {
                        // The two combo-box tags bind to Combox1Name and Combox2Name, so the grid
                        // shows the option text instead of the stored value.
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                            caption, "Combox1Name", TextWidth);
                    }
                    else if (item.TagObjectName == "TAG_InterunitProduct_Combox2")
                    {
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                            caption, "Combox2Name", TextWidth);
                    }
                    else if (item.TagObjectName == "TAG_InterunitProduct_ProductCount") //.数量
                    {
                        // Quantity is a right-aligned NumberColumn at NumberWidth.
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'right' }}),\r\n",
                            caption, fieldName, NumberWidth);
                    }
                    else
                    {
                        // Remaining fields get extension handling with no business type.
                        FillExtFieldBindString(sbColumnconfig, item);
                    }
                }
            }
            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }


        /// <summary>
        /// 销售价格_列.格式化字段
        /// </summary>
        /// <returns></returns>
        public static string GetPriceColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            // A null list returns an empty string.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();

            string caption = string.Empty;
            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                // caption is shared across the loop but reassigned for every displayed entry.
                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

                string fieldName = string.Empty;
                // The switch maps stored names to the properties that carry display text. For
                // example, "CustName" binds to "InterunitName" and "ProvidePriceSum" to
                // "PriceAmount"; any other name binds unchanged.
                switch (item.CoTableField)
                {
                    case "OrderOfSign": //.会签顺序
                        fieldName = "CheckTypeName";
                        break;
                    case "ProvidePriceSum": //.总报价(价格)
                        fieldName = "PriceAmount";
                        break;
                    case "StatusName": //.状态
                        fieldName = "PriceStatusName";
                        break;
                    case "Email": //.Email
                        fieldName = "CoInterunit_Email";
                        break;
                    case "CompanyFax": //.传真
                        fieldName = "CoInterunit_Fax";
                        break;
                    case "CompanyTelphone": //.单位电话
                        fieldName = "CoInterunit_Telphone";
                        break;
                    case "LinkManName": //.联系人
                        fieldName = "CoContact_Name";
                        break;
                    case "CustName": //.客户名称
                        fieldName = "InterunitName";
                        break;
                    default:
                        fieldName = item.CoTableField;
                        break;
                }

                // Branch selection tests the original CoTableField, not the mapped fieldName. For
                // example, "CustName" is matched by the customer branch below but emitted with
                // bindName "InterunitName".
                if (item.CoTableField == "PriceDate" //.价格日期
                    || item.CoTableField == "Date1"
                    || item.CoTableField == "Date2")
                {
                    // Price date and the two generic date fields show 'yyyy-MM-dd' and pass no
                    // itemAlign, so alignment is left to the column type's default.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,formatString:'yyyy-MM-dd' }}),\r\n",
                        caption, fieldName, DateWidth);
                }
                else if (item.CoTableField == "CreateDate") //.最后提交日期
                {
                    // The create date is shown as a CrmDateTimeColumn at CrmDateWidth with no
                    // alignment option.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else if (item.CoTableField == "Num1" //.数字文本框
                    || item.CoTableField == "Num2" //.数字文本框
                    || item.CoTableField == "Num3") //.数字文本框
                {
                    // The numeric fields Num1 to Num3 are right-aligned, with right-aligned
                    // footers and precision 2.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign: 'right',footerAlign: 'right', precision:2 }}),\r\n",
                        caption, fieldName, NumberWidth);
                }
                else if (item.CoTableField == "ProvidePriceSum" //.总报价(价格)
                         || item.CoTableField == "PriceAmount")
                {
                    // The total quote ("ProvidePriceSum", bound as "PriceAmount") and
                    // "PriceAmount" itself share a right-aligned CurrencyColumn with a
                    // right-aligned footer.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign: 'right',footerAlign: 'right' }}),\r\n",
                        caption, fieldName, CurrencyWidth);
                }
                    //.左对齐
                else if (item.CoTableField == "Subject") //.主题
                {
                    // The subject is the only autoWidth column in the price grid.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n",
                        caption, fieldName, ResourceSubjectWidth);
                }
                else if (item.CoTableField == "LinkManName" //.联系人
                         || item.CoTableField == "CreatorName" //.创建人
                         || item.CoTableField == "CheckTypeName" //.会签顺序
                         || item.CoTableField == "CheckStatusName" //.审核状态
                         || item.CoTableField == "SerialNumber" //.编号
                         || item.CoTableField == "Excutor" //.负责人
                         || item.CoTableField == "Receiver" //.接收人
                         || item.CoTableField == "TAG_Price_Field1" //.区域
                         || item.CoTableField == "TAG_Price_Field2" //.可能性
                         || item.CoTableField == "TAG_Price_Field3" //.项目类别
                         || item.CoTableField == "StatusName" //.状态
                         || item.CoTableField == "DepartmentName" //.负责部门
                         || item.CoTableField == "OrderOfSign" //.会签顺序
                         || item.CoTableField == "Combox1Name" //.下拉框1
                         || item.CoTableField == "Combox2Name") //.下拉框2
                {
                    // This list holds both stored names and already-mapped names. For example,
                    // "StatusName" is matched here and emitted bound to "PriceStatusName", and
                    // "LinkManName" is emitted bound to "CoContact_Name".
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.CoTableField == "CustName") //.客户名称
                {
                    // The customer name uses ResourceInterunitNameWidth and binds to InterunitName
                    // because of the mapping above.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ResourceInterunitNameWidth);
                }
                else if (item.CoTableField == "CompanyTelphone" //.单位电话
                         || item.CoTableField == "CompanyFax" //.传真
                         || item.CoTableField == "Email")
                {
                    // Company phone, fax and e-mail bind to their CoInterunit_* properties at
                    // ContactWayWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ContactWayWidth);
                }
                else
                {
                    // Unmatched price fields get extension handling with no business type.
                    FillExtFieldBindString(sbColumnconfig, item);
                }
            }

            // The same trim of trailing commas and line breaks applies.
            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }


        /// <summary>
        /// 合同_列.格式化字段
        /// </summary>
        /// <returns></returns>
        public static string GetContractColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            // A null list returns an empty string.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();

            string caption = string.Empty;
            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

                // This switch has no default case because fieldName already starts as
                // CoTableField; only the six listed names are rebound, for example "ContractItem"
                // to "Description".
                string fieldName = item.CoTableField;
                switch (fieldName)
                {

                    case "TypeName": //合同类型
                        fieldName = "ClassName";
                        break;
                    case "StatusName": //执行状态
                        fieldName = "ExecuteStatusName";
                        break;
                    case "EmployeeName": //签约人
                        fieldName = "SignEmployeeName";
                        break;
                    case "OrderOfSign": //会签顺序
                        fieldName = "CheckTypeName";
                        break;
                    case "CustName": //客户名称
                        fieldName = "CoInterunit_Name";
                        break;
                    case "ContractItem": //合同条款
                        fieldName = "Description";
                        break;
                }


                // Branch tests use the original CoTableField. Signing, void and generic dates
                // share a DateTimeColumn formatted 'yyyy-MM-dd'.
                if (item.CoTableField == "SignDate" //.签约日期
                    || item.CoTableField == "NullityDate"
                    || item.CoTableField == "Date1"
                    || item.CoTableField == "Date2"
                    )
                {
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false ,formatString:'yyyy-MM-dd'}}),\r\n",
                        caption, fieldName, DateWidth);
                }
                else if (item.CoTableField == "CreateDate") //.最后提交日期
                {
                    // The last-submitted date is a CrmDateTimeColumn at CrmDateWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else if (item.CoTableField == "Num1" //.数字文本框
                         || item.CoTableField == "Num2" //.数字文本框
                         || item.CoTableField == "Num3") //.数字文本框
                {
                    // Num1 to Num3 are right-aligned NumberColumn entries with precision 2.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2},precision:2, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, NumberWidth);
                }
                else if (item.CoTableField == "ContractMoney" //.合同金额
                         || item.CoTableField == "ArMoney" //.应收金额
                         || item.CoTableField == "PayMoney" //.应付金额
                         || item.CoTableField == "Amount")
                {
                    // Contract, receivable, payable and amount fields are CurrencyColumn entries
                    // with showCurrencySign:true, so a currency symbol is shown in the cell.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, showCurrencySign:true, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, CurrencyWidth);
                }
                else if (item.CoTableField == "CheckStatusName" //.审核状态
                         || item.CoTableField == "StatusName" //.执行状态
                         || item.CoTableField == "OrderOfSign" //.会签顺序
                         || item.CoTableField == "CreatorName" //.创建人
                         || item.CoTableField == "EmployeeName" //.签约人
                         || item.CoTableField == "TypeName" //合同类型
                         || item.CoTableField == "DepartmentName" //.办理部门
                         || item.CoTableField == "Excutor" //.责任人
                         || item.CoTableField == "Receiver" //.接收人
                         || item.CoTableField == "CreatorName" //.创建人
                         || item.CoTableField == "TAG_Contract_Field1"
                         || item.CoTableField == "TAG_Contract_Field2"
                         || item.CoTableField == "TAG_Contract_Field3"
                         || item.CoTableField == "Combox1Name" //.下拉框1
                         || item.CoTableField == "Combox2Name" //.下拉框2
                         || item.CoTableField == "SerialNumber" //.编号
                    )
                {
                    // Status, person, department, type and code fields are centred in this grid,
                    // unlike the left-aligned equivalents in the price grid. For example,
                    // "TypeName" is emitted bound to "ClassName".
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.CoTableField == "CustName") //.客户名称
                {
                    // The customer name binds to CoInterunit_Name at ResourceInterunitNameWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ResourceInterunitNameWidth);
                }
                else if (item.CoTableField == "Subject") //.主题
                {
                    // The subject is the only autoWidth column in the contract grid.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n",
                        caption, fieldName, ResourceSubjectWidth);
                }
                else
                {
                    // Contract extension fields are passed with the InterunitSale business type,
                    // so they take the bizType path: dynamic fields get the placeholder div
                    // template, and numeric fields become plain Column entries.
                    FillExtFieldBindString(sbColumnconfig, item, CrmBizObjectType.InterunitSale);
                }
            }

            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// 计划详细(往来单位信息)列.格式化字段
        /// </summary>
        public static string GetActivityColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            // A null list returns an empty string.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();
            // fieldName and caption start as null but are assigned for every displayed entry
            // before anything is appended.
            string fieldName = null;
            string caption = null;
            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                fieldName = item.CoTableField;

                // String equality here is ordinal and case-sensitive, so only the lowercase names
                // "date1" and "date2" match this branch. A field stored as "Date1" would go to the
                // extension builder instead.
                if (item.CoTableField == "CreateDate" //.创建日期
                    || item.CoTableField == "ModifyDate" //.修改日期
                    || item.CoTableField == "date1" //.日期1
                    || item.CoTableField == "date2") //.日期2
                {
                    // The four date fields all use CrmDateTimeColumn at CrmDateWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else if (item.CoTableField == "CheckStatusName" //.审核状态
                         || item.CoTableField == "CreatorName" //.创建人
                         || item.CoTableField == "SerialNumber" //.计划编号
                         || item.CoTableField == "StyleName" //.计划类别
                         || item.CoTableField == "Classification1Name" //.计划提醒平台
                         || item.CoTableField == "Classification2Name" //.短信提醒平台
                         || item.CoTableField == "Field1" //.编号2
                         || item.CoTableField == "Field2" //.编号3
                         || item.CoTableField == "Field3" //.编号4
                         || item.CoTableField == "Field4" //.编号5
                         || item.CoTableField == "Field5") //.编号6
                {
                    // Status, creator, code, category, reminder-platform and Field1 to Field5 text
                    // fields are plain left-aligned columns at TextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.CoTableField == "Subject") //.主题
                {
                    // The subject is the only autoWidth column in the activity grid.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n",
                        caption, fieldName, ResourceSubjectWidth);
                }
                else if (item.CoTableField == "Num1" //.数字文本框1
                         || item.CoTableField == "Num2" //.数字文本框2
                         || item.CoTableField == "Num3" //.数字文本框3
                         || item.CoTableField == "Num4" //.数字文本框4
                         || item.CoTableField == "Num5") //.数字文本框5
                {
                    // Num1 to Num5 are right-aligned NumberColumn entries with no precision
                    // option.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, NumberWidth);
                }
                else if (item.CoTableField == "combox1") //.下拉列表1
                {
                    // The lowercase "combox1" and "combox2" fields bind to Combox1Name and
                    // Combox2Name, so the option text is displayed.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, "Combox1Name", TextWidth);
                }
                else if (item.CoTableField == "combox2") //.下拉列表2
                {
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, "Combox2Name", TextWidth);
                }
                else
                {
                    // Unmatched activity fields get extension handling with no business type.
                    FillExtFieldBindString(sbColumnconfig, item);
                }
            }
            // The same trailing-separator trim applies before returning.
            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');

        }

        /// <summary>
        /// 服务管理_列.格式化字段
        /// </summary>
        /// <returns></returns>
        public static string GetServiceColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            // A null list returns an empty string.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();
            string fieldName = null;
            string caption = null;

            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                // fieldName comes from CoTableField, but several branches below ignore it and bind
                // to fixed property names.
                fieldName = item.CoTableField;
                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

                if (item.TagObjectName == "TAG_Service_Classification1")
                {
                    // The {1} inside the template is a format placeholder, so the bound name is
                    // written into it. For a field name "X" the template becomes "<span
                    // style=\"color:{BN:StatusColor}\">{BN:X}</span>", which colours the value
                    // with the row's StatusColor.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',itemTemplate:'<span style=\"color:{{BN:StatusColor}}\">{{BN:{1}}}</span>' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.TagObjectName == "TAG_Service_SerialNumber" //.编码
                         || item.TagObjectName == "TAG_Service_Quality" //.紧急程度
                         || item.TagObjectName == "TAG_Service_Field1" //.提示天数
                         || item.TagObjectName == "TAG_Service_Field2" //.用户隶属部门
                         || item.TagObjectName == "TAG_Service_Field3" //.用户类别
                         || item.TagObjectName == "TAG_Service_Field4" //.咨询形式
                         || item.TagObjectName == "TAG_Service_Field5" //.产品序列号
                         || item.TagObjectName == "TAG_Service_Combox1" //.下拉列表1
                         || item.TagObjectName == "TAG_Service_Combox2" //.下拉列表2
                         || item.TagObjectName == "TAG_Service_Style" //.问题类别
                         || item.TagObjectName == "TAG_Service_LinkManTypeID" //.联系人
                         || item.TagObjectName == "TAG_Service_LinkManDepartment" //.联系人部门
                         || item.TagObjectName == "TAG_Service_ExcutorTypeID" //.责任人
                         || item.TagObjectName == "TAG_Service_Department" //.办理部门
                         || item.TagObjectName == "TAG_Service_ServiceAssistor" //.服务技术人员
                         || item.TagObjectName == "TAG_Service_FeeType"
                         || item.TagObjectName == "TAG_Service_InterunitAddress" //.服务地址
                    )
                {
                    // Code, urgency, department, category, contact, person and address tags are
                    // plain left-aligned columns at TextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.TagObjectName == "TAG_Service_QuestionClassification") //问题子类
                {
                    // The question subcategory binds to the fixed property QName rather than
                    // CoTableField.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, "QName", TextWidth);
                }
                else if (item.TagObjectName == "TAG_Service_TypeService") //服务类型
                {
                    // The service type binds to the fixed property TName.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, "TName", TextWidth);
                }
                else if (item.TagObjectName == "TAG_Service_Urgent") //紧急度
                {
                    // The urgency field binds to the fixed property UName.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, "UName", TextWidth);
                }
                else if (item.TagObjectName == "TAG_Service_LinkManPhone" //.联系人电话
                         || item.TagObjectName == "TAG_Service_LinkManMobilePhone") //.联系人移动电话
                {
                    // Contact phone and mobile use ContactWayWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ContactWayWidth);
                }
                else if (item.TagObjectName == "TAG_Service_Subject") //.服务请求
                {
                    // The service request subject uses ResourceSubjectWidth; unlike the subject
                    // columns of the other grids, it is not marked autoWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ResourceSubjectWidth);
                }
                else if (item.TagObjectName == "TAG_Service_Advise" //.处理意见
                         || item.TagObjectName == "TAG_Service_ServiceResult" //.服务处理结果
                         || item.TagObjectName == "TAG_Service_Description" //.备注
                         || item.TagObjectName == "TAG_Service_Note") //.服务工作内容
                {
                    // Advice, result, remark and work-content text use LongTextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, LongTextWidth);
                }
                else if (item.TagObjectName == "TAG_Service_InterunitTypeID") //.服务对象
                {
                    // The serviced company binds to its CoTableField at
                    // ResourceInterunitNameWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ResourceInterunitNameWidth);
                }
                else if (item.TagObjectName == "TAG_Service_Num1" //.数字1
                         || item.TagObjectName == "TAG_Service_Num2" //.数字2
                         || item.TagObjectName == "TAG_Service_Num3" //.数字3
                         || item.TagObjectName == "TAG_Service_Num4" //.数字4
                         || item.TagObjectName == "TAG_Service_Num5") //.数字5
                {
                    // Num1 to Num5 are right-aligned NumberColumn entries.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, NumberWidth);
                }
                else if (item.TagObjectName == "TAG_Service_Date1" //.日期1
                         || item.TagObjectName == "TAG_Service_Date2") //.日期2
                {
                    // Date1 and Date2 are DateTimeColumn entries formatted 'yyyy-MM-dd' at
                    // DateWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n",
                        caption, fieldName, DateWidth);
                }
                else if (item.TagObjectName == "TAG_Service_Reserve") //预约时间
                {
                    // The reservation time is the only column here that shows hours and minutes
                    // ('yyyy-MM-dd HH:mm'); it still uses DateWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd HH:mm' }}),\r\n",
                        caption, fieldName, DateWidth);
                }
                else if (item.TagObjectName == "TAG_Service_ResponseDate" //.响应日期
                         || item.TagObjectName == "TAG_Service_RequestDate") //.请求日期
                {
                    // Response and request dates are CrmDateTimeColumn entries with an explicit
                    // 'yyyy-MM-dd' format at CrmDateWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else if (item.TagObjectName == "TAG_Service_ServicePrice") //.本次服务费用
                {
                    // The service fee is a CurrencyColumn with showCurrencySign:true.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, showCurrencySign:true, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, CurrencyWidth);
                }
                else
                {
                    // Service extension fields take the bizType path with
                    // CrmBizObjectType.Service, so dynamic fields get the placeholder div template
                    // and no edit options are emitted.
                    FillExtFieldBindString(sbColumnconfig, item, CrmBizObjectType.Service);
                }
            }

            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// 销售任务_列.格式化字段
        /// </summary>
        /// <returns></returns>
        public static string GetSalesTaskColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            // A null list returns an empty string.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();
            string fieldName = null;
            string caption = null;

            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                // The switch keys on TagObjectName. It maps the bonus tag to StatusBonusString,
                // the contact phone and job tags to Field3 to Field5, and quantity to Qty; other
                // tags bind to CoTableField.
                switch (item.TagObjectName)
                {
                    case "TAG_SALESTASK_BONUS": //.提示象征
                        fieldName = "StatusBonusString";
                        break;
                    case "TAG_SALESTASK_LINKMANOFFICEPHONE": //联系人办公电话
                        fieldName = "Field3";
                        break;
                    case "TAG_SALESTASK_LINKMANMOBILEPHONE": //联系人手机
                        fieldName = "Field4";
                        break;
                    case "TAG_SALESTASK_LINKMANJOB": //联系人职务
                        fieldName = "Field5";
                        break;
                    case "TAG_SALESTASK_QTY": //预计数量
                        fieldName = "Qty";
                        break;
                    default:
                        fieldName = item.CoTableField;
                        break;
                }

                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

                if (item.TagObjectName == "TAG_SALESTASK_BONUS") //.提示象征
                {
                    // The bonus column is right-aligned at ShortTextWidth and binds to
                    // StatusBonusString.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, ShortTextWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_FIELD1" //.区域
                         || item.TagObjectName == "TAG_SALESTASK_LINKMANJOB" //.联系人职务
                         || item.TagObjectName == "TAG_SALESTASK_SUBJECT" //.意向产品
                         || item.TagObjectName == "TAG_SALESTASK_STYLE") //.任务类别
                {
                    // Region, contact job, intended product and task type are plain left-aligned
                    // columns at TextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_CREATORNAME" //.创建人
                         || item.TagObjectName == "TAG_SALESTASK_STATUS" //.状态
                         || item.TagObjectName == "TAG_SALESTASK_EXCUTORNAME" //.责任人
                         || item.TagObjectName == "TAG_SALESTASK_DEPARTMENTNAME") //.办理部门
                {
                    // These columns sort on the server using the script names SortMode.server and
                    // sortcb, not the 'server' string and gv_Sort used in other grids. The hosting
                    // page must therefore define SortMode and sortcb.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: true,sortMode:SortMode.server,sortCallback:sortcb,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_LINKMANOFFICEPHONE" //.联系人办公电话
                         || item.TagObjectName == "TAG_SALESTASK_LINKMANMOBILEPHONE") //.联系人手机
                {
                    // The two contact phone fields bind to Field3 and Field4 because of the
                    // mapping above, at ContactWayWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ContactWayWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_QTY") //.预计数量
                {
                    // Quantity binds to Qty as a right-aligned NumberColumn.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, NumberWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_LASTMONEY" //.预计成交金额
                         || item.TagObjectName == "TAG_SALESTASK_SUM" //.合同成交金额
                         || item.TagObjectName == "虚拟利润"
                )
                {
                    // The expected and contract amounts, and the virtual-profit field matched by
                    // Chinese name, are server-sortable right-aligned CurrencyColumn entries.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: true,sortMode:SortMode.server,sortCallback:sortcb,itemAlign:'right' }}),\r\n",
                        caption, fieldName, CurrencyWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_PLANENDTIME") //.计划结束时间
                {
                    // The planned end time is a sortable DateTimeColumn formatted 'yyyy-MM-dd' at
                    // DateWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: true,sortMode:SortMode.server,sortCallback:sortcb,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n",
                        caption, fieldName, DateWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_CREATEDATE") //.计划日期
                {
                    // The create date is a sortable CrmDateTimeColumn at CrmDateWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: true,sortMode:SortMode.server,sortCallback:sortcb,itemAlign:'center' }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_INTERUNITNAME") //.往来单位
                {
                    // The company name is sortable and uses ResourceInterunitNameWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: true,sortMode:SortMode.server,sortCallback:sortcb,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ResourceInterunitNameWidth);
                }
                else
                {
                    // Extension fields take the bizType path with CrmBizObjectType.SaleTask.
                    FillExtFieldBindString(sbColumnconfig, item, CrmBizObjectType.SaleTask);
                }
            }
            // The same trailing-separator trim applies.
            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// 销售任务统计_列.格式化字段
        /// </summary>
        /// <returns></returns>
        public static string GetSalesTaskStatisticsColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            // A null list returns an empty string.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();

            string fieldName = null;
            string caption = null;
            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                // The statistics grid maps a different set of tags than the sales-task grid:
                // company to CustomerName, department to SaleTaskDeptName, and intended product to
                // SaleTaskIntention. The bonus tag keeps its CoTableField here.
                switch (item.TagObjectName)
                {
                    case "TAG_SALESTASK_INTERUNITNAME": //.往来单位
                        fieldName = "CustomerName";
                        break;
                    case "TAG_SALESTASK_DEPARTMENTNAME": //.办理部门
                        fieldName = "SaleTaskDeptName";
                        break;
                    case "TAG_SALESTASK_SUBJECT": //.意向产品
                        fieldName = "SaleTaskIntention";
                        break;
                    default:
                        fieldName = item.CoTableField;
                        break;
                }
                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

                // Every column in this grid is unsortable. Status, people, department and bonus
                // all fall into this one plain text group at TextWidth.
                if (item.TagObjectName == "TAG_SALESTASK_FIELD1" //.区域
                    || item.TagObjectName == "TAG_SALESTASK_LINKMANJOB" //.联系人职务
                    || item.TagObjectName == "TAG_SALESTASK_SUBJECT" //.意向产品
                    || item.TagObjectName == "TAG_SALESTASK_STYLE" //.任务类别
                    || item.TagObjectName == "TAG_SALESTASK_CREATORNAME" //.创建人
                    || item.TagObjectName == "TAG_SALESTASK_EXCUTORNAME" //.责任人
                    || item.TagObjectName == "TAG_SALESTASK_DEPARTMENTNAME" //.办理部门
                    || item.TagObjectName == "TAG_SALESTASK_STATUS" //.状态
                    || item.TagObjectName == "TAG_SALESTASK_BONUS"  //.提示象征
                )
                {
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_LINKMANOFFICEPHONE" //.联系人办公电话
                         || item.TagObjectName == "TAG_SALESTASK_LINKMANMOBILEPHONE") //.联系人手机
                {
                    // The contact phone fields bind to their CoTableField here, because this
                    // method's switch does not remap them.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ContactWayWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_QTY") //.预计数量
                {
                    // Quantity binds to CoTableField as a right-aligned NumberColumn.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, NumberWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_LASTMONEY" //.预计成交金额
                         || item.TagObjectName == "TAG_SALESTASK_SUM" //.合同成交金额
                         || item.TagObjectName == "虚拟利润")
                {
                    // The money fields are CurrencyColumn entries, like the task grid's, but not
                    // sortable.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n",
                        caption, fieldName, CurrencyWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_PLANENDTIME") //.计划结束时间
                {
                    // The planned end time is a DateTimeColumn formatted 'yyyy-MM-dd' at
                    // DateWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n",
                        caption, fieldName, DateWidth);
                }
                else if (item.TagObjectName == "TAG_SALESTASK_INTERUNITNAME") //.往来单位
                {
                    // The company column binds to CustomerName at ResourceInterunitNameWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ResourceInterunitNameWidth);
                }
                else
                {
                    // Unlike GetSalesTaskColumnBindString, extension fields here are passed with
                    // no business type, so they take the non-bizType branch.
                    FillExtFieldBindString(sbColumnconfig, item);
                }
            }
            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Chooses the tree data source written as treetype in tree-style edit columns. Only the
        /// Interunit business type consults the tag switch; any other type returns
        /// TreeType.Interunit unchanged.
        /// </summary>
        private static TreeType MapTreeType(CrmBizObjectType objtype, ConstDefineCustomSettingInfo field)
        {
            //.默认[往来单位]
            TreeType treetype = TreeType.Interunit;
            // Within Interunit, classification and expansion tags map to fixed Custom01 to
            // Custom09 values, and two of them are matched by Chinese name.
            if (objtype == CrmBizObjectType.Interunit)
            {
                switch (field.TagObjectName)
                {
                    case "TAG_INTERUNIT_STYLE": //.往来单位类型
                        treetype = TreeType.Interunit;
                        break;
                    case "TAG_INTERUNIT_EXPANFIELD1": //.无枚举,树加载路由未定义
                        treetype = TreeType.Custom05;
                        break;
                    case "TAG_INTERUNIT_EXPANFIELD2": //.树加载路由未定义
                        treetype = TreeType.Custom06;
                        break;
                    case "TAG_INTERUNIT_EXPANFIELD3": //.树加载路由未定义
                        treetype = TreeType.Custom07;
                        break;
                    case "TAG_INTERUNIT_CLASSIFICATION1":
                        treetype = TreeType.Custom01;
                        break;
                    case "TAG_INTERUNIT_CLASSIFICATION2":
                        treetype = TreeType.Custom02;
                        break;
                    case "TAG_INTERUNIT_CLASSIFICATION3": //.无枚举
                        treetype = TreeType.Custom03;
                        break;
                    case "TAG_INTERUNIT_CLASSIFICATION4": //.无枚举
                        treetype = TreeType.Custom04;
                        break;
                    case "扩展资料20": //.无枚举
                        treetype = TreeType.Custom08;
                        break;
                    case "扩展资料21": //.无枚举
                        treetype = TreeType.Custom09;
                        break;
                    default:
                        // For unlisted tags the field's ShowType must carry a value, since .Value
                        // on an empty nullable throws. A Tree show type selects TreeType.Resource;
                        // anything else keeps TreeType.Interunit.
                        if (field.ShowType.Value == FormFieldShowType.Tree)
                        {
                            treetype = TreeType.Resource;
                        }
                        break;
                }
            }
            // The result is cast to int by BuildEditColumnConfig, so the script receives the
            // enum's numeric value, not its name.
            return treetype;
        }

        /// <summary>
        /// Builds the option text that makes an extension or customer column editable inline.
        /// Callers must pass a field whose ShowType has a value, because the switch below reads
        /// ShowType.Value.
        /// </summary>
        private static string BuildEditColumnConfig(CrmBizObjectType objtype, ConstDefineCustomSettingInfo field)
        {
            //.[SingleTextBox, MultiLineTextBox,Number,RadioButtonList,CheckBoxList,DropDownList,DateTimePicker,FileUpload,ImageUpload,Email,Url,Telphone,Tree]
            switch (field.ShowType.Value)
            {
                // Image, attachment and sub-form fields get no edit options at all. Returning ""
                // means the caller's {3} slot stays empty and the column is read-only.
                case FormFieldShowType.ImageUpload: //.为空 有异常
                case FormFieldShowType.AttachFileUpload: //.为空
                case FormFieldShowType.SubForm: //.子表
                    return string.Empty;
            }

            //配置公共属性
            List<string> conf = new List<string>()
                              {
                                  " ",
                                  //.拼接编辑框的保存函数
                                  "onChange:DataGrideColumnChange",
                                  "editable:true",
                                  "editableMode: crm.widgets.DataView.EditableMode.click",
                                  string.Format("showtype:{0}", (int?)field.ShowType)
                              };

            //.标识表单控件类型
            switch (field.ShowType.Value)
            {
                // The three choice show types, radio list, checkbox list and dropdown, all receive
                // an options array when one can be built.
                case FormFieldShowType.RadioButtonList:
                case FormFieldShowType.CheckBoxList:
                case FormFieldShowType.DropdownList:
                    //.添加下拉选项,根据字段,获取选项集
                    if (field.TagObjectName == "TAG_INTERUNIT_SEX") //往来单位性别列表
                    {
                        // The sex options come from the display-name dictionary for SexType,
                        // looked up by enum member name. The result is "options:['<male
                        // name>','<female name>']", with male always first.
                        var t = EnumNameConvert.GetNamedEnumNameDict(typeof(SexType));
                        conf.Add(
                            string.Format("options:['{0}','{1}']"
                                          , t[SexType.Male.ToString()]
                                          , t[SexType.Female.ToString()]
                                ));
                    }
                    else
                    {
                        // Other choice fields add options only when Options is non-null and
                        // non-empty. Each value is wrapped in single quotes, so options A and B
                        // give "options:['A','B']"; with no options the key is omitted.
                        if (field.Options != null && field.Options.Count() > 0)
                        {
                            //.创建选项集数组格式
                            conf.Add(
                                string.Format("options:[{0}]",
                                    string.Join(",", field.Options.Select(opt => string.Format("'{0}'", opt)))));
                        }
                    }

                    break;
                // Tree and combo-tree fields carry the tree source, the template id and a dfn
                // flag. dfn is "true" only for the customer-type tag of the Interunit business
                // type.
                case FormFieldShowType.ComboTree:
                case FormFieldShowType.Tree:
                    bool dfn = objtype == CrmBizObjectType.Interunit && field.TagObjectName == "TAG_INTERUNIT_STYLE";
                    // For example, a customer-type field with template id 7 gives
                    // "treetype:<TreeType.Interunit as int>,cotemplate:7,dfn:true".
                    conf.Add(string.Format("treetype:{0},cotemplate:{1},dfn:{2}",
                        (int)MapTreeType(objtype, field), field.CoTempletID
                        , dfn.ToString().ToLower()
                        ));
                    break;
            }

            //设置校验规则
            List<string> validates = new List<string>();
            // IsAllowNull null is treated as 1 (empty allowed). Any other value, such as 0, makes
            // the field required, and the message names the field by TagObjectValue or, if that is
            // null, OldTagObjectName.
            if ((field.IsAllowNull ?? 1) != 1)
            {
                validates.Add(string.Format("allowEmpty:false,emptyErrMsg:'{0}不能为空'",
                    field.TagObjectValue ?? field.OldTagObjectName));
            }
            //.全数字[目前暂时将number类型也要求为数字]
            if (field.ShowType == FormFieldShowType.TextNumeric)
            {
                // Numeric text fields must also parse as decimals; this rule is added
                // independently of the required rule.
                validates.Add(string.Format("format:'decimal',formatErrMsg:'{0}必须是一个数字'",
                    field.TagObjectValue ?? field.OldTagObjectName));
            }
            //.邮件
            if (field.TagObjectName == "TAG_INTERUNIT_EMAIL")
            {
                // Only the customer e-mail tag gets the e-mail format check.
                validates.Add("format:'email',formatErrMsg:'邮件地址格式不正确'");
            }
            //.电话
            if (field.TagObjectName == "TAG_INTERUNIT_TELEPHONE")
            {
                // Only the customer phone tag gets the multiphone check, which accepts the format
                // named 'multiphone' by the grid script.
                validates.Add("format:'multiphone',formatErrMsg:'电话格式不正确'");
            }

            //拼接校验规则
            if (validates.Count > 0)
            {
                // All rules are merged into one validater object. For a required numeric field
                // this gives "validater:{allowEmpty:false,...,format:'decimal',...}"; with no
                // rules the key is omitted.
                conf.Add(string.Format("validater:{{{0}}}",
                    string.Join(",", validates)));
            }

            // The first list element is a single space, so the joined result starts with "
            // ,onChange:DataGrideColumnChange,editable:true,...". That leading comma lets callers
            // drop it straight after another option in their {3} or {4} slot.
            return string.Join(",", conf);
        }

        /// <summary>
        /// 资源_客户列.格式化字段
        /// </summary>
        /// <returns></returns>
        public static string GetInterunitColumnBindString(List<ConstDefineCustomSettingInfo> list, bool appendCreatorCol = true, bool columnIsSort = true, bool editable = false, string appendcol=null, int appendcolindex=-1)
        {
            // A null list returns an empty string. Optional flags control the trailing creator
            // column, server sorting on sortable columns, inline editing, and an extra raw column
            // inserted at a chosen position.
            if (list == null)
            {
                return string.Empty;
            }

            //.记录附加添加列的对象
            ConstDefineCustomSettingInfo m_column = null;
            //.在指定列的位置插入附加的列配置
            if (!string.IsNullOrEmpty(appendcol) && appendcolindex != -1
                && appendcolindex >= 0 && appendcolindex < list.Count)
            {
                // appendcolindex counts positions in the full list, hidden entries included.
                // appendcol is appended as given, with no separator added, so it must carry its
                // own trailing comma. If the chosen entry is flagged NotDisplay, the loop skips it
                // and appendcol is never emitted.
                m_column = list[appendcolindex];
            }


            StringBuilder sbColumnconfig = new StringBuilder();

            // editCfg is declared outside the loop. When editable is false it is never computed
            // and stays null, which AppendFormat writes as nothing, except where the contact cases
            // below set it to "".
            string fieldName = null;
            string caption = null;
            string editCfg = null;
            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                // With editing on, the caption may later be wrapped in a blue font tag, so the
                // escaping is done first on the plain text.
                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

                // With editing on, edit options are rebuilt for every displayed entry, so a value
                // from the previous entry is never reused.
                if(editable)
                {
                    //标识列字段是否允许编辑
                    editCfg =
                        BuildEditColumnConfig(CrmBizObjectType.Interunit, item);
                }

                // The switch maps stored names to display properties, for example "Field1" to
                // "FullAddress" and "ManagerTypeID" to "ManagerName". The three contact cases also
                // clear editCfg, so those columns are never editable.
                switch (item.CoTableField)
                {
                    case "Linkman": //.联系人
                        fieldName = "LinkMan";
                        //.联系人相关字段不允许直接编辑，这里清空此字段配置
                        editCfg = string.Empty;
                        break;
                    case "LinkmanTel": //.公司电话
                        fieldName = "LinkManTel";
                        editCfg = string.Empty;
                        break;
                    case "MobilePhone":
                        fieldName = item.CoTableField;
                        editCfg = string.Empty;
                        break;
                    case "InterunitSex": //.性别
                        fieldName = "InterunitSexCnName";
                        break;
                    case "Department": //.归属部门
                        fieldName = "DepartmentName";
                        break;
                    case "Field1": //.地址
                        fieldName = "FullAddress"; //.区域名称
                        break;
                    case "Department1":
                        fieldName = "Department1Name";
                        break;
                    case "Department2":
                        fieldName = "Department2Name";
                        break;
                    case "Department3":
                        fieldName = "Department3Name";
                        break;
                    case "Department4":
                        fieldName = "Department4Name";
                        break;
                    case "ManagerTypeID":
                        fieldName = "ManagerName";
                        break;
                    case "UserTypeID1":
                        fieldName = "UserTypeID1Name";
                        break;
                    case "UserTypeID2":
                        fieldName = "UserTypeID2Name";
                        break;
                    default:
                        fieldName = item.CoTableField;
                        break;
                }

                //如果允许进行编辑
                if (editable 
                    && item.CoTableField != "MaxUpdateTime" 
                    && item.CoTableField != "MaxCRM_ScheduleUpdateTime"
                    && item.CoTableField != "Label"
                    && item.CoTableField != "SaleTaskvSum"
                    && item.CoTableField != "SaleTaskSum"
                    //_每个单位都有负责人，此字段不存在未设置编辑值的可能）
                    && item.CoTableField != "ManagerTypeID" 
                    //.这2个时间时间由系统自动生成，不允许编辑
                    && item.CoTableField != "ModifyDate" && item.CoTableField != "CreateDate"
                    //.联系人统一放到【联系人】tab中去编辑，客户列表筛选的也是活动联系人
                    && item.CoTableField != "Linkman" && item.CoTableField != "LinkmanTel" && item.CoTableField != "MobilePhone"
                )
                {
                    //为设置编辑值的文字设置颜色
                    caption = "<font style=\"color:#0000FF;\" title=\"单击可修改字段。\">" + caption + "</font>";
                }

                // When editing is on, every field outside the exclusion list above has already had
                // its caption wrapped in a blue font tag with a hover hint. The last-contact
                // column emits an empty placeholder paragraph whose id joins the row's TypeID with
                // the field name; sortable is "true" or "false" from columnIsSort.
                if (item.CoTableField == "MaxUpdateTime" //.最后交往日期
                    )
                {
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: {3},sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'left',itemTemplate:'<p id=\"{{BN:TypeID}}MaxUpdateTime\" ></p>' }}),\r\n",
                        caption, fieldName, ShortTextWidth, columnIsSort.ToString().ToLower());
                }
                else if (item.CoTableField == "MaxCRM_ScheduleUpdateTime" //.最新活动日期
                    )
                {
                    // The latest-activity date follows the same pattern, with its own placeholder
                    // id suffix.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: {3},sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'left',itemTemplate:'<p id=\"{{BN:TypeID}}MaxCRM_ScheduleUpdateTime\" ></p>' }}),\r\n",
                        caption, fieldName, ShortTextWidth, columnIsSort.ToString().ToLower());
                }
                else if (item.CoTableField == "Label") //.标签
                {
                    // Label cells hold an empty autowrap div with id TypeID plus "sign", at
                    // LongTextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',itemTemplate:'<div id=\"{{BN:TypeID}}sign\" class=\"autowrap\"></div>' }}),\r\n",
                        caption, fieldName
                        , LongTextWidth);
                }
                else if (item.CoTableField == "SaleTaskvSum") //销售利润
                {
                    // Sales profit shows an empty right-aligned placeholder with id TypeID plus
                    // "saletaskvsum" instead of the bound value.
                    sbColumnconfig.AppendFormat(
                     "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right',itemTemplate:'<p style=\"text-align:right\" id=\"{{BN:TypeID}}saletaskvsum\"></p>' }}),\r\n",
                     caption, fieldName, CurrencyWidth);
                }
                else if (item.CoTableField == "SaleTaskSum") //成交金额
                {
                    // The deal amount uses the same placeholder pattern with the suffix
                    // "saletasksum".
                    sbColumnconfig.AppendFormat(
                         "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right',itemTemplate:'<p style=\"text-align:right\" id=\"{{BN:TypeID}}saletasksum\"></p>' }}),\r\n",
                         caption, fieldName
                         , CurrencyWidth);
                }
                else if (item.CoTableField == "Field4") //.扩展2[注意:此处Field4是可链接的网址]属于链接列
                {
                    // Field4 is rendered as a link that opens the bound value in a new window. It
                    // is also marked isUrl and receives editCfg in slot {3}.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',isUrl:true,itemTemplate:'<a href=\"{{BN:Field4}}\" target=\"_blank\">{{BN:Field4}}</a>' {3} }}),\r\n",
                        caption, fieldName
                        , LongTextWidth
                        , editCfg);
                }
                else if (item.CoTableField == "Classification6Name" 
                    || item.CoTableField == "Classification7Name" 
                    || item.CoTableField == "Classification8Name"
                         || item.CoTableField == "StyleName" //.客户类别（应该是枚举）
                         || item.CoTableField == "Classification1Name"
                         || item.CoTableField == "Classification2Name"
                         || item.CoTableField == "Classification3Name"
                         || item.CoTableField == "Classification4Name"
                         || item.CoTableField == "Field1" //.区域
                         || item.CoTableField == "Field2"
                         || item.CoTableField == "Field3" //.来源
                         || item.CoTableField == "Field5" //.分类码
                         || item.CoTableField == "Field6" //.开户银行
                         || item.CoTableField == "Linkman" //.联系人
                         || item.CoTableField == "Department"
                         || item.CoTableField == "Department1"
                         || item.CoTableField == "Department2"
                         || item.CoTableField == "Department3"
                         || item.CoTableField == "Department4"
                         || item.CoTableField == "UserTypeID1"
                         || item.CoTableField == "UserTypeID2"
                    )
                {
                    // Classification, field, department and user columns are plain text at
                    // TextWidth with edit options. "Linkman" matches here too, but its editCfg was
                    // cleared above, so it stays read-only.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' {3} }}),\r\n",
                        caption, fieldName
                        , TextWidth, editCfg);
                }
                else if (item.CoTableField == "ManagerTypeID") //.经办人//ManagerName 表单显示不正常，要改客户列表公共方法,
                {
                    // The manager column is server-sortable when columnIsSort is true and takes no
                    // edit options.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2},sortable: {3},sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth, columnIsSort.ToString().ToLower());
                }
                else if (item.CoTableField == "SerialNumber") //.编码
                {
                    // The code column is sortable and editable: slot {3} holds "true" or "false"
                    // and slot {4} holds editCfg.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: {3},sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'left' {4} }}),\r\n",
                        caption, fieldName, TextWidth, columnIsSort.ToString().ToLower(), editCfg);
                }
                else if (item.CoTableField == "Description" //.备注
                         || item.CoTableField == "Classification4Name_DESCRIPTION"
                    )
                {
                    // Description-type fields are editable at LongTextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' {3} }}),\r\n",
                        caption, fieldName, LongTextWidth, editCfg);
                }
                else if (item.CoTableField == "Name") //.客户名称
                {
                    // The customer name is sortable, autoWidth and editable at
                    // ResourceInterunitNameWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: {3},sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'left',autoWidth:true {4} }}),\r\n",
                        caption, fieldName, ResourceInterunitNameWidth, columnIsSort.ToString().ToLower(), editCfg);
                }
                else if (item.CoTableField == "Telephone" //.电话
                         || item.CoTableField == "Fax" //.传真
                         || item.CoTableField == "LinkmanTel" //.公司电话
                         || item.CoTableField == "MobilePhone" //.公司手机
                         || item.CoTableField == "InterunitMobilePhone" //.公司手机
                         || item.CoTableField == "InterunitQQNum") //.公司QQ
                {
                    // Phone-type columns share ContactWayWidth. LinkmanTel and MobilePhone reach
                    // here with editCfg cleared, so only the other four get edit options.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' {3} }}),\r\n",
                        caption, fieldName, ContactWayWidth, editCfg);
                }
                else if (item.CoTableField == "Email") //.邮箱
                {
                    // E-mail is both sortable and editable at ContactWayWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: {3},sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'left' {4} }}),\r\n",
                        caption, fieldName
                        , ContactWayWidth, columnIsSort.ToString().ToLower(), editCfg);
                }
                else if (item.CoTableField == "InterunitSex") //.性别
                {
                    // Sex has a fixed width of 40 and binds to InterunitSexCnName; its edit
                    // options may include the sex options list.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:40, sortable: false,itemAlign:'center' {2} }}),\r\n",
                        caption, fieldName, editCfg);
                }
                else if (item.CoTableField == "InterunitBirthday") //.生日
                {
                    // The birthday shows 'MM-dd' at BirthdayWidth and may be edited.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'MM-dd' {3} }}),\r\n",
                        caption, fieldName, BirthdayWidth, editCfg);
                }
                else if (item.CoTableField == "Holiday1" //.日期1
                         || item.CoTableField == "Holiday2" //.日期2
                         || item.CoTableField == "Holiday3" //.日期3
                         || item.CoTableField == "Holiday4" //.日期4
                         || item.CoTableField == "Holiday5") //日期5
                {
                    // Holiday1 to Holiday5 are read-only CrmDateTimeColumn entries with no edit
                    // options.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center' }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else if (item.CoTableField == "ModifyDate") //.修改日期
                {
                    // The modify date is read-only and unsortable.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center' }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else if (item.CoTableField == "CreateDate") //.创建日期
                {
                    // The create date is read-only but server-sortable when columnIsSort is true.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: {3},sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'center' }}),\r\n",
                        caption, fieldName, CrmDateWidth, columnIsSort.ToString().ToLower());
                }
                else
                {
                    // Extension fields take the Interunit bizType path of FillExtFieldBindString.
                    // That path does not write editcfg, so the edit options passed here do not
                    // appear for these columns.
                    FillExtFieldBindString(sbColumnconfig, item, CrmBizObjectType.Interunit, editCfg);
                }

                //.在指定位置附加列
                if (m_column != null && item == m_column) { sbColumnconfig.Append(appendcol); }
            }

            // The creator column is added after all list-driven columns, and after any appended
            // column. Its sortable value is joined into the format string itself rather than
            // passed as an argument.
            if (appendCreatorCol)
            {
                //创建人
                sbColumnconfig.AppendFormat(
                    "new crm.widgets.DataView.Column({{ displayName: '创建人', bindName: '{0}',width:{1}, sortable: " +
                    columnIsSort.ToString().ToLower()
                    + ",sortMode:'server',sortOrder:'asc',sortCallback:gv_Sort,itemAlign:'left' }}),\r\n",
                    "CreatorName", TextWidth);
            }

            // TrimEnd also removes trailing commas or line breaks that come from appendcol, if
            // that raw text ends up last.
            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// 资源_联系人.格式化字段
        /// </summary>
        /// <param name="insertInterunitName">往来客户--插入往来单位名称</param>
        /// <returns></returns>
        public static string GetLinkManColumnBindString(List<ConstDefineCustomSettingInfo> list, bool insertInterunitName)
        {
            // A null list returns an empty string.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();


            string fieldName = null;
            string caption = null;

            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                // The switch maps stored names to display properties, for example "Sex" to
                // "SexCnName" and "Mobilephone" to "MobilePhone". The branch tests below still use
                // the original CoTableField.
                switch (item.CoTableField)
                {
                    case "DEPARTMENT": //.部门
                        fieldName = "Department";
                        break;
                    case "Mobilephone": //.手机
                        fieldName = "MobilePhone";
                        break;
                    case "Sex": //.性别
                        fieldName = "SexCnName";
                        break;
                    case "Birthday": //.生日
                        fieldName = "BirthDay";
                        break;
                    case "Classification1": //.联系人类别
                        fieldName = "Classification1Name";
                        break;
                    default:
                        fieldName = item.CoTableField;
                        break;
                }

                // The department is matched as uppercase "DEPARTMENT" and bound as "Department",
                // because string comparison is case-sensitive.
                if (item.CoTableField == "DEPARTMENT"//.部门
                    || item.CoTableField == "Job" //.职务
                    || item.CoTableField == "MailAddress" //.通信地址
                    || item.CoTableField == "Address" //.住宅地址
                    || item.CoTableField == "Instrist" //.开户银行
                    || item.CoTableField == "Classification1" //.类别
                    )
                {
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, TextWidth);
                }
                else if (item.CoTableField == "PostalCode" //.邮政编码
                         || item.CoTableField == "Hometown") //.籍贯
                {
                    // Postal code and hometown are short values at ShortTextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ShortTextWidth);
                }
                else if (item.CoTableField == "Sex") //.性别
                {
                    // Sex has a fixed width of 40, is centred and binds to SexCnName.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:40, sortable: false,itemAlign:'center' }}),\r\n",
                        caption, fieldName);
                }
                else if (item.CoTableField == "Name") //.联系人姓名列
                {
                    // The contact name is autoWidth. When insertInterunitName is true, a
                    // customer-name column bound to InterunitName is inserted right after it, so
                    // the grid shows one column more than the list has visible entries.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n",
                        caption, fieldName, ResourceLinkManNameWidth);
                    //如果联系人不显示往来单位名称，则该列不显示
                    if (insertInterunitName)
                    {
                        sbColumnconfig.AppendFormat(
                            "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                            "客户名称", "InterunitName", ResourceEmployeeNameWidth);
                    }

                }
                else if (item.CoTableField == "Description") //.描述
                {
                    // The description uses LongTextWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, LongTextWidth);
                }
                else if (item.CoTableField == "Birthday") //.生日
                {
                    // The birthday binds to "BirthDay" and shows 'MM-dd' at BirthdayWidth.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'MM-dd' }}),\r\n",
                        caption, fieldName, BirthdayWidth);
                }
                else if (item.CoTableField == "OfficePhone" //.办公电话
                         || item.CoTableField == "Fax" //.传真
                         || item.CoTableField == "Mobilephone" //.手机
                         || item.CoTableField == "Call" //.手机
                         || item.CoTableField == "HomePhone" //.住宅电话
                         || item.CoTableField == "MimiPhone" //.小灵通
                         || item.CoTableField == "OfficeEMail" //.办公邮箱
                         || item.CoTableField == "PersonEMail" //.个人邮箱
                         || item.CoTableField == "QQNum") //.QQ号码
                {
                    // Phone, e-mail and QQ fields share ContactWayWidth. "Mobilephone" is matched
                    // here by its original name but emitted bound to "MobilePhone".
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                        caption, fieldName, ContactWayWidth);
                }
                else if (item.CoTableField == "Inactive") //.无效联系人
                {
                    // The inactive flag is a 30-wide BooleanColumn that shows a red "是" for true,
                    // using the custom true-text mode.
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.BooleanColumn({{ displayName: '{0}', bindName: '{1}',width:30, sortable: false,itemAlign:'center',showMode:crm.widgets.DataView.BooleanColumn.ShowMode.CustomTrueOrFalseText,trueText: '<span class=\"red\">是</span>' }}),\r\n",
                        caption, fieldName);
                }
                else if (item.ShowType == FormFieldShowType.Datetime && (item.IsSysData ?? 0) == 1)
                {
                    //.扩展字段里的时期控件
                    sbColumnconfig.AppendFormat(
                        "new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center' }}),\r\n",
                        caption, fieldName, CrmDateWidth);
                }
                else
                {
                    // Datetime fields whose IsSysData equals 1 were already emitted just above as
                    // CrmDateTimeColumn entries; a null IsSysData counts as 0. Everything else
                    // goes to the extension builder with no business type.
                    FillExtFieldBindString(sbColumnconfig, item);
                }
            }

            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }


        /// <summary>
        /// 请假管理.格式化字段 置顶15个固定列
        /// </summary>
        /// <returns></returns>
        public static string GetWorkLeaveColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            // A null list returns an empty string.
            if (list == null)
            {
                return string.Empty;
            }

            StringBuilder sbColumnconfig = new StringBuilder();
            string caption = string.Empty;
            foreach (var item in list)
            {
                if ((item.Flag & FormFieldFlagType.NotDisplay) == FormFieldFlagType.NotDisplay)
                {
                    continue;
                }

                caption = StringExt.ReplaceJsonEscapeChar(ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));

                // The switch on CoTableField both chooses the column and appends it, so every case
                // ends with its own break.
                switch (item.CoTableField)
                {
                    case "WorkLeaveStartTime":
                    case "WorkLeaveEndTime":
                    case "SickLeaveDate": //.日期类
                        {
                            // Start, end and sick-leave dates share a DateTimeColumn formatted
                            // 'yyyy-MM-dd' at DateTimeWidth, bound to their own CoTableField.
                            sbColumnconfig.AppendFormat(
                                "new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,formatString:'yyyy-MM-dd' }}),\r\n",
                                caption, item.CoTableField, DateTimeWidth);
                            break;
                        }
                    case "Department":
                        {
                            // The department binds to DepartmentName so the grid shows the name
                            // rather than the stored id.
                            sbColumnconfig.AppendFormat(
                                "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                                caption, "DepartmentName", TextWidth);
                            break;
                        }
                    case "LeaveType":
                        {
                            // The leave type binds to LeaveTypeName.
                            sbColumnconfig.AppendFormat(
                                "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                                caption, "LeaveTypeName", TextWidth);
                            break;
                        }
                    case "ProxyEmployee":
                        {
                            // The proxy employee binds to ProxyEmployeeName.
                            sbColumnconfig.AppendFormat(
                                "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                                caption, "ProxyEmployeeName", TextWidth);
                            break;
                        }
                    case "WorkLeaveUser":
                        {
                            // The requesting user binds to WorkLeaveUserName.
                            sbColumnconfig.AppendFormat(
                                "new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n",
                                caption, "WorkLeaveUserName", TextWidth);
                            break;
                        }
                    case "WorkLeaveDay":
                        {
                            // The leave day count is a centred NumberColumn at NumberWidth.
                            sbColumnconfig.AppendFormat(
                                "new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center' }}),\r\n",
                                caption, item.CoTableField, NumberWidth);
                            break;
                        }
                    default:
                        // Any other leave field goes to the extension builder with no business
                        // type.
                        FillExtFieldBindString(sbColumnconfig, item);
                        break;
                }
            }
            // The same trailing-separator trim applies, so an all-hidden list yields an empty
            // string.
            return sbColumnconfig.ToString().TrimEnd(',', '\r', '\n');
        }
    }
}
