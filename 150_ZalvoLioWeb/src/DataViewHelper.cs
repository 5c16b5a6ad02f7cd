/*
 * Builds JavaScript source text that declares the grid columns of crm.widgets.DataView for several
 * kinds of record lists. Every public builder walks a list of ConstDefineCustomSettingInfo items
 * in order and skips items whose Flag carries the Hidden bit. For each remaining item it works out
 * the row property to bind, where needed, then matches a tag or field name to choose a column
 * type, alignment and width from the shared constants, and appends one "new
 * crm.widgets.DataView.Column...(...)," line. Items that no branch recognises go to
 * FillExtFieldBindString. The trailing separator is trimmed, so the returned text can be placed
 * between the brackets of a script array.
 */
namespace ZalvoLio.Web
{
    using ZalvoLio.Model;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Holds only constants and static methods, with no shared mutable state. Every call builds its
    /// own StringBuilder, so calls do not depend on one another or on any call order.
    /// </summary>
    public static class DataViewHelper
    {
        /// <summary>
        /// Column widths, written into the numeric width option of the generated column
        /// definitions. A few columns use inline literals instead: 40 for gender or sex and 30 for
        /// boolean flags. Changing one of these constants changes the matching columns in every
        /// builder that uses it.
        /// </summary>
        private const int ShortTextWidth = 60;
        private const int TextWidth = 100;
        private const int LongTextWidth = 200;
        private const int DateWidth = 80;
        /// <summary>
        /// Used with CrmDateTimeColumn for creation and modification stamps. It is wider than
        /// DateWidth, which is used for plain DateTimeColumn dates formatted as 'yyyy-MM-dd'.
        /// </summary>
        private const int CrmDateWidth = 100;
        /// <summary>
        /// Paired with the 'MM-dd' format string, which shows only month and day. That explains why
        /// it is narrower than DateWidth.
        /// </summary>
        private const int BirthdayWidth = 50;
        private const int DateTimeWidth = 100;
        private const int CurrencyWidth = 120;
        private const int NumberWidth = 120;
        private const int ContactWayWidth = 120;
        private const int ResourceSubjectWidth = 150;
        /// <summary>
        /// Width of customer-name columns in the price, contract, service, sales-task, statistics
        /// and customer builders.
        /// </summary>
        private const int ResourceInterunitNameWidth = 180;
        private const int ResourceEmployeeNameWidth = 100;
        private const int ResourceProductNameWidth = 150;
        private const int ResourceLinkManNameWidth = 120;

        /// <summary>
        /// Shared fallback for items that no builder branch recognises. It always writes a plain
        /// left-aligned, unsortable Column. It derives the bind name from the item itself, so any
        /// remapped bind name a caller computed is not used here.
        /// </summary>
        private static void FillExtFieldBindString(StringBuilder sb, ConstDefineCustomSettingInfo item)
        {
            // The display name goes inside single quotes in the generated script. For that reason
            // the result of ViewHelper.IsNull is passed through ReplaceJsonEscapeChar before it is
            // formatted in.
            string columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
            // Dynamic fields are bound through the DynamicPropertys object of the row. For
            // example, CoTableField "Ext1" with IsDynamic true gives "DynamicPropertys.Ext1", and
            // with IsDynamic false it gives "Ext1".
            string bindName = string.Format("{0}{1}", item.IsDynamic ? "DynamicPropertys." : "", item.CoTableField);
            FormFieldShowType? showType = item.ShowType;
            // GetValueOrDefault returns the enum's default value when ShowType is null. The extra
            // null test keeps a missing ShowType from being treated as TextArea in case TextArea
            // is that default.
            if ((showType.GetValueOrDefault() == FormFieldShowType.TextArea) && (showType != null))
            {
                // TextArea fields get LongTextWidth (200). Every other fallback field gets
                // TextWidth (100), as in the else branch.
                sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, LongTextWidth);
            }
            else
            {
                sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, TextWidth);
            }
        }

        /// <summary>
        /// Builds the column list for the employee grid. Bind names are remapped from CoTableField
        /// to the display-name properties of the row, but the column layout is chosen by
        /// TagObjectName. That tag is either a TAG_ key or a literal field caption.
        /// </summary>
        public static string GetEmployeeColumnBindString(List<ConstDefineCustomSettingInfo> templateList)
        {
            // A null list returns an empty string. An empty list gives the same result, because
            // nothing is appended and trimming an empty builder yields "".
            if (templateList == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            foreach (ConstDefineCustomSettingInfo item in templateList)
            {
                // The test is bitwise, so an item whose Flag combines Hidden with other flags is
                // still skipped. An item without the Hidden bit is emitted even if its other flags
                // are set.
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    string columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    // If CoTableField is null, bindName stays empty and the column is emitted with
                    // bindName ''. The fallback branch instead recomputes its own bind name from
                    // CoTableField.
                    string bindName = string.Empty;
                    string coTableField = item.CoTableField;
                    // Some stored codes are replaced by the row property that carries their
                    // readable text. For example, "Gender" binds to "GenderName" and "Department"
                    // to "DepartmentName". Unlisted fields bind to CoTableField unchanged.
                    if (coTableField != null)
                    {
                        if (coTableField == "WFDuty")
                        {
                            bindName = "WorkFllowPostNameString";
                        }
                        else if (coTableField == "Marry")
                        {
                            bindName = "MarryName";
                        }
                        else if (coTableField == "Gender")
                        {
                            bindName = "GenderName";
                        }
                        else if (coTableField == "ResidenceRank")
                        {
                            bindName = "ResidenceRankName";
                        }
                        else if (coTableField == "Style")
                        {
                            bindName = "StyleName";
                        }
                        else if (coTableField == "LeaderTypeID")
                        {
                            bindName = "LeaderName";
                        }
                        else if (coTableField == "Department")
                        {
                            bindName = "DepartmentName";
                        }
                        else
                        {
                            bindName = item.CoTableField;
                        }
                    }
                    // From here on, the layout is keyed on TagObjectName, not CoTableField.
                    // Renaming a tag, or adding a new literal caption, therefore changes which
                    // branch an item takes, even if its bound field is the same.
                    string tagObjectName = item.TagObjectName;
                    if (tagObjectName == "TAG_EMPLOYEE_GENDER")
                    {
                        // Gender gets a fixed 40-wide, centred column that does not use any width
                        // constant.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: 40, sortable: false,itemAlign:'center' }}),\r\n", columnName, bindName);
                    }
                    else if ((tagObjectName == "TAG_EMPLOYEE_BIRTHDAY") || (tagObjectName == "儿女生日"))
                    {
                        // Birthdays are formatted as 'MM-dd', so only month and day appear. This
                        // matches the narrow BirthdayWidth of 50.
                        sb.AppendFormat("new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center',formatString:'MM-dd' }}),\r\n", columnName, bindName, BirthdayWidth);
                    }
                    else if ((tagObjectName == "TAG_EMPLOYEE_STYLE") || (tagObjectName == "TAG_EMPLOYEE_DUTY") || (tagObjectName == "TAG_EMPLOYEE_FIELD2") || (tagObjectName == "归属部门") || (tagObjectName == "直属领导") || (tagObjectName == "毕业院校") || (tagObjectName == "专业") || (tagObjectName == "外语种类") || (tagObjectName == "外语等级") || (tagObjectName == "岗位资格证书") || (tagObjectName == "户籍地址") || (tagObjectName == "身份证号") || (tagObjectName == "现居住地址") || (tagObjectName == "QQ/MSN") || (tagObjectName == "父母信址") || (tagObjectName == "紧急联系人") || (tagObjectName == "与本人关系") || (tagObjectName == "工作流/岗位"))
                    {
                        // QQ/MSN is listed here and again in the contact-way branch below. Since
                        // this branch is tested first, QQ/MSN is laid out at TextWidth (100)
                        // rather than ContactWayWidth (120).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if (tagObjectName == "TAG_EMPLOYEE_SERIALNUMBER")
                    {
                        // The serial number is short, so it gets ShortTextWidth (60), centred.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center' }}),\r\n", columnName, bindName, ShortTextWidth);
                    }
                    else if ((tagObjectName == "QQ/MSN") || (tagObjectName == "TAG_EMPLOYEE_TELEPHONE") || (tagObjectName == "TAG_EMPLOYEE_FAX") || (tagObjectName == "TAG_EMPLOYEE_MOBILEPHONE") || (tagObjectName == "TAG_EMPLOYEE_EMAIL") || (tagObjectName == "TAG_EMPLOYEE_FIELD1") || (tagObjectName == "联系电话"))
                    {
                        // Phone, fax, e-mail and similar contact values share ContactWayWidth
                        // (120), left-aligned.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ContactWayWidth);
                    }
                    else if (tagObjectName == "TAG_EMPLOYEE_NAME")
                    {
                        // The employee name column is the only one in this builder with
                        // autoWidth:true. ResourceEmployeeNameWidth (100) is passed as its width.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n", columnName, bindName, ResourceEmployeeNameWidth);
                    }
                    else if (tagObjectName == "TAG_EMPLOYEE_DESCRIPTION")
                    {
                        // The description is free text, so it gets LongTextWidth (200).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, LongTextWidth);
                    }
                    else if ((tagObjectName == "TAG_EMPLOYEE_CREATEDATE") || (tagObjectName == "TAG_EMPLOYEE_MODIFYDATE"))
                    {
                        // Creation and modification dates use CrmDateTimeColumn with no format
                        // string, unlike the DateTimeColumn branches that pass formatString.
                        sb.AppendFormat("new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center' }}),\r\n", columnName, bindName, CrmDateWidth);
                    }
                    else if ((tagObjectName == "申请入职日期") || (tagObjectName == "毕业时间"))
                    {
                        // These dates are shown in full as 'yyyy-MM-dd' at DateWidth (80).
                        sb.AppendFormat("new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n", columnName, bindName, DateWidth);
                    }
                    else if ((((tagObjectName == "民族") || (tagObjectName == "血型")) || ((tagObjectName == "最高学历") || (tagObjectName == "学位"))) || (((((tagObjectName == "政治面貌") || (tagObjectName == "计算机等级")) || (tagObjectName == "户籍性质")) || (tagObjectName == "婚育状况")) || ((tagObjectName == "邮编") || (tagObjectName == "父母邮编"))))
                    {
                        // Short coded values such as postal codes and category choices get
                        // ShortTextWidth (60). The nested parentheses only group the OR tests, so
                        // any single match selects this branch.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ShortTextWidth);
                    }
                    else if (tagObjectName == "阴历")
                    {
                        // This field is rendered as a BooleanColumn, 30 wide, using the widget's
                        // YesOrNoText show mode.
                        sb.AppendFormat("new crm.widgets.DataView.BooleanColumn({{ displayName: '{0}', bindName: '{1}', width: 30, sortable: false,itemAlign:'center',showMode:crm.widgets.DataView.BooleanColumn.ShowMode.YesOrNoText }}),\r\n", columnName, bindName);
                    }
                    else
                    {
                        // Tags not matched above, including custom fields, go to the shared
                        // fallback. That fallback picks 200 or 100 by ShowType.
                        FillExtFieldBindString(sb, item);
                    }
                }
            }
            // Each appended line ends with ",\r\n". TrimEnd removes the whole trailing run of
            // those characters, so "A,\r\nB,\r\n" becomes "A,\r\nB", leaving separators only
            // between columns.
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Builds the column list for the product grid. Only the department caption is remapped.
        /// Every other visible item binds to CoTableField, and the layout is chosen by
        /// TagObjectName.
        /// </summary>
        public static string GetProductColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            // These are declared outside the loop but reassigned on every iteration before use, so
            // no value carries over from one item to the next.
            string bindName = string.Empty;
            string columnName = string.Empty;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    string tagObjectName = item.TagObjectName;
                    // Department is recognised by its caption rather than its field name, and
                    // bound to "DepartmentName". The null test is implied by the equality, so a
                    // null tag simply falls to CoTableField.
                    if ((tagObjectName != null) && (tagObjectName == "归属部门"))
                    {
                        bindName = "DepartmentName";
                    }
                    else
                    {
                        bindName = item.CoTableField;
                    }
                    columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    // Serial number, classifications, two extra fields, the category caption and
                    // the department all share TextWidth (100), left-aligned.
                    if ((item.TagObjectName == "TAG_COMMODITY_SERIALNUMBER") || (item.TagObjectName == "TAG_COMMODITY_CLASSIFICATION1") || (item.TagObjectName == "TAG_COMMODITY_CLASSIFICATION2") || (item.TagObjectName == "TAG_COMMODITY_CLASSIFICATION3") || (item.TagObjectName == "TAG_COMMODITY_FIELD2") || (item.TagObjectName == "TAG_COMMODITY_FIELD3") || (item.TagObjectName == "产品分类") || (item.TagObjectName == "归属部门"))
                    {
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if (item.TagObjectName == "TAG_COMMODITY_COSTROUND")
                    {
                        // The cell template joins two row properties with no separator. For
                        // example, CostRound "3" and CostUnitName "X" render as "3X". Doubled
                        // braces in the format string become single braces in the output.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' ,itemTemplate:'{{BN:CostRound}}{{BN:CostUnitName}}'}}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if (item.TagObjectName == "TAG_COMMODITY_REPAIRROUND")
                    {
                        // Same layout as the cost-round column, but it joins FreeRepairRound with
                        // FreeRepairUnitName.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' ,itemTemplate:'{{BN:FreeRepairRound}}{{BN:FreeRepairUnitName}}'}}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if (item.TagObjectName == "TAG_COMMODITY_NAME")
                    {
                        // The product name gets autoWidth:true, with ResourceProductNameWidth
                        // (150) passed as its width.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n", columnName, bindName, ResourceProductNameWidth);
                    }
                    else if ((item.TagObjectName == "TAG_COMMODITY_UNIT") || (item.TagObjectName == "TAG_COMMODITY_FIELD1") || (item.TagObjectName == "TAG_COMMODITY_FIELD4") || (item.TagObjectName == "TAG_COMMODITY_FIELD5") || (item.TagObjectName == "保修期单位") || (item.TagObjectName == "消费周期单位"))
                    {
                        // The unit, some extra fields and the two unit captions are short values
                        // at ShortTextWidth (60).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ShortTextWidth);
                    }
                    else if ((item.TagObjectName == "TAG_COMMODITY_PRICE") || (item.TagObjectName == "成本单价"))
                    {
                        // Sale price and cost price use CurrencyColumn, right-aligned, at
                        // CurrencyWidth (120).
                        sb.AppendFormat("new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, CurrencyWidth);
                    }
                    else if (item.TagObjectName == "TAG_COMMODITY_DESCRIPTION")
                    {
                        // The description gets LongTextWidth (200). Its alignment is 'right' as
                        // written.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, LongTextWidth);
                    }
                    else if ((item.TagObjectName == "TAG_COMMODITY_CREATEDATE") || (item.TagObjectName == "TAG_COMMODITY_MODIFYDATE"))
                    {
                        // Creation and modification dates use CrmDateTimeColumn, centred, at
                        // CrmDateWidth (100).
                        sb.AppendFormat("new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'center' }}),\r\n", columnName, bindName, CrmDateWidth);
                    }
                    else
                    {
                        // Anything else, including dynamic custom fields, goes through the shared
                        // fallback.
                        FillExtFieldBindString(sb, item);
                    }
                }
            }
            // The trailing ",\r\n" of the last column is removed, as in the other builders.
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Builds the column list for the price-quote grid. Bind names are remapped from
        /// CoTableField, but every layout test below still compares the original CoTableField, not
        /// the remapped name.
        /// </summary>
        public static string GetPriceColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string columnName = string.Empty;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    // The display name is recomputed for every visible item. The variable outside
                    // the loop only avoids redeclaring it.
                    columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    string bindName = string.Empty;
                    string coTableField = item.CoTableField;
                    // With a null CoTableField, bindName stays empty. Fields such as "CustName"
                    // bind to the customer-prefixed row properties, for example "CustName" to
                    // "CoInterunit_Name" and "Email" to "CoInterunit_Email".
                    if (coTableField != null)
                    {
                        if (coTableField == "OrderOfSign")
                        {
                            bindName = "CheckTypeName";
                        }
                        else if (coTableField == "ProvidePriceSum")
                        {
                            bindName = "PriceAmount";
                        }
                        else if (coTableField == "StatusName")
                        {
                            bindName = "PriceStatusName";
                        }
                        else if (coTableField == "Email")
                        {
                            bindName = "CoInterunit_Email";
                        }
                        else if (coTableField == "CompanyFax")
                        {
                            bindName = "CoInterunit_Fax";
                        }
                        else if (coTableField == "CompanyTelphone")
                        {
                            bindName = "CoInterunit_Telphone";
                        }
                        else if (coTableField == "LinkManName")
                        {
                            bindName = "CoContact_Name";
                        }
                        else if (coTableField == "CustName")
                        {
                            bindName = "CoInterunit_Name";
                        }
                        else
                        {
                            bindName = item.CoTableField;
                        }
                    }
                    // The layout is chosen by the raw field. For example, "ProvidePriceSum" binds
                    // to "PriceAmount" but is still matched here by its original name, and so
                    // lands in the currency branch.
                    if ((item.CoTableField == "PriceDate") || (item.CoTableField == "Date1") || (item.CoTableField == "Date2"))
                    {
                        // Date fields show as 'yyyy-MM-dd' at DateWidth (80). No itemAlign is
                        // given, so the widget's own default alignment applies.
                        sb.AppendFormat("new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,formatString:'yyyy-MM-dd' }}),\r\n", columnName, bindName, DateWidth);
                    }
                    else if (item.CoTableField == "CreateDate")
                    {
                        // The creation date uses CrmDateTimeColumn at CrmDateWidth (100), with no
                        // alignment or format options.
                        sb.AppendFormat("new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false }}),\r\n", columnName, bindName, CrmDateWidth);
                    }
                    else if ((item.CoTableField == "Num1") || (item.CoTableField == "Num2") || (item.CoTableField == "Num3"))
                    {
                        // The three numeric extra fields use NumberColumn with precision 2. Cell
                        // and footer are both right-aligned.
                        sb.AppendFormat("new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign: 'right',footerAlign: 'right', precision:2 }}),\r\n", columnName, bindName, NumberWidth);
                    }
                    else if ((item.CoTableField == "ProvidePriceSum") || (item.CoTableField == "PriceAmount"))
                    {
                        // Both the original and the remapped amount names select CurrencyColumn,
                        // so the layout is the same whichever name the template stores.
                        sb.AppendFormat("new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign: 'right',footerAlign: 'right' }}),\r\n", columnName, bindName, CurrencyWidth);
                    }
                    else if (item.CoTableField == "Subject")
                    {
                        // The subject column is the one in this grid with autoWidth:true, with
                        // ResourceSubjectWidth (150) passed as its width.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n", columnName, bindName, ResourceSubjectWidth);
                    }
                    else if ((item.CoTableField == "LinkManName") || (item.CoTableField == "CreatorName") || (item.CoTableField == "CheckTypeName") || (item.CoTableField == "CheckStatusName") || (item.CoTableField == "SerialNumber") || (item.CoTableField == "Excutor") || (item.CoTableField == "Receiver") || (item.CoTableField == "TAG_Price_Field1") || (item.CoTableField == "TAG_Price_Field2") || (item.CoTableField == "TAG_Price_Field3") || (item.CoTableField == "StatusName") || (item.CoTableField == "DepartmentName") || (item.CoTableField == "OrderOfSign") || (item.CoTableField == "Combox1Name") || (item.CoTableField == "Combox2Name"))
                    {
                        // Names, statuses, serial number, extra text fields and the two combo-box
                        // name fields share TextWidth (100), left-aligned.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if (item.CoTableField == "CustName")
                    {
                        // The customer name gets ResourceInterunitNameWidth (180), but it is bound
                        // to "CoInterunit_Name" through the remap above.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ResourceInterunitNameWidth);
                    }
                    else if ((item.CoTableField == "CompanyTelphone") || (item.CoTableField == "CompanyFax") || (item.CoTableField == "Email"))
                    {
                        // Company phone, fax and e-mail use ContactWayWidth (120) and bind to
                        // their CoInterunit_ properties.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}', width: {2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ContactWayWidth);
                    }
                    else
                    {
                        // Unmatched fields fall back to the shared helper. That helper binds by
                        // CoTableField, so the remap above does not apply to them.
                        FillExtFieldBindString(sb, item);
                    }
                }
            }
            // Returns the column definitions joined by ",\r\n", with no trailing separator.
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Builds the column list for the contract grid. It remaps bind names, then lays out
        /// columns by the raw CoTableField. Text columns here are centred, unlike most other
        /// builders.
        /// </summary>
        public static string GetContractColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string columnName = string.Empty;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    // bindName starts as CoTableField. A null field leaves it null, so the
                    // generated bindName is empty.
                    string bindName = item.CoTableField;
                    string coTableField = bindName;
                    if (coTableField != null)
                    {
                        // For example, "TypeName" binds to "ClassName", "EmployeeName" to
                        // "SignEmployeeName", and "ContractItem" to "Description".
                        if (coTableField == "TypeName")
                        {
                            bindName = "ClassName";
                        }
                        else if (coTableField == "StatusName")
                        {
                            bindName = "ExecuteStatusName";
                        }
                        else if (coTableField == "EmployeeName")
                        {
                            bindName = "SignEmployeeName";
                        }
                        else if (coTableField == "OrderOfSign")
                        {
                            bindName = "CheckTypeName";
                        }
                        else if (coTableField == "CustName")
                        {
                            bindName = "CoInterunit_Name";
                        }
                        else if (coTableField == "ContractItem")
                        {
                            bindName = "Description";
                        }
                        else
                        {
                            bindName = item.CoTableField;
                        }
                    }
                    if (item.Flag != FormFieldFlagType.Hidden)
                    {
                        // Signing, nullity and the two extra dates show as 'yyyy-MM-dd' at
                        // DateWidth (80).
                        if (((item.CoTableField == "SignDate") || (item.CoTableField == "NullityDate")) || ((item.CoTableField == "Date1") || (item.CoTableField == "Date2")))
                        {
                            sb.AppendFormat("new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false ,formatString:'yyyy-MM-dd'}}),\r\n", columnName, bindName, DateWidth);
                        }
                        else if (item.CoTableField == "CreateDate")
                        {
                            // The creation date uses CrmDateTimeColumn at CrmDateWidth (100).
                            sb.AppendFormat("new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false }}),\r\n", columnName, bindName, CrmDateWidth);
                        }
                        else if ((item.CoTableField == "Num1") || (item.CoTableField == "Num2") || (item.CoTableField == "Num3"))
                        {
                            // Numeric extra fields use NumberColumn with precision 2,
                            // right-aligned.
                            sb.AppendFormat("new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2},precision:2, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, NumberWidth);
                        }
                        else if ((item.CoTableField == "ContractMoney") || (item.CoTableField == "Amount"))
                        {
                            // The contract money and amount columns set showCurrencySign:true,
                            // which is not set in the price or product grids.
                            sb.AppendFormat("new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, showCurrencySign:true, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, CurrencyWidth);
                        }
                        else if ((item.CoTableField == "CheckStatusName") || (item.CoTableField == "StatusName") || (item.CoTableField == "OrderOfSign") || (item.CoTableField == "CreatorName") || (item.CoTableField == "EmployeeName") || (item.CoTableField == "TypeName") || (item.CoTableField == "DepartmentName") || (item.CoTableField == "Excutor") || (item.CoTableField == "Receiver") || (item.CoTableField == "CreatorName") || (item.CoTableField == "TAG_Contract_Field1") || (item.CoTableField == "TAG_Contract_Field2") || (item.CoTableField == "TAG_Contract_Field3") || (item.CoTableField == "Combox1Name") || (item.CoTableField == "Combox2Name") || (item.CoTableField == "SerialNumber"))
                        {
                            // Status, people, type, department, extra text fields, combo names and
                            // serial number share TextWidth (100), centred. "CreatorName" appears
                            // twice in the test, which only repeats the same match.
                            sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center' }}),\r\n", columnName, bindName, TextWidth);
                        }
                        else if (item.CoTableField == "CustName")
                        {
                            // The customer name binds to "CoInterunit_Name" through the remap and
                            // uses ResourceInterunitNameWidth (180).
                            sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ResourceInterunitNameWidth);
                        }
                        else if (item.CoTableField == "Subject")
                        {
                            // The subject column alone has autoWidth:true in this grid, with
                            // ResourceSubjectWidth (150) passed as its width.
                            sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n", columnName, bindName, ResourceSubjectWidth);
                        }
                        else
                        {
                            // Unmatched fields, including "ContractItem", go to the shared
                            // fallback. That fallback binds by CoTableField.
                            FillExtFieldBindString(sb, item);
                        }
                    }
                }
            }
            // Trims the trailing separator from the last column definition.
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Builds the column list for the activity grid. There is no remapping: every recognised
        /// column binds directly to item.CoTableField, and the layout is also chosen by that field.
        /// </summary>
        public static string GetActivityColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string columnName = string.Empty;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    // Creation and modification dates use CrmDateTimeColumn at CrmDateWidth (100),
                    // with no alignment option.
                    if ((item.CoTableField == "CreateDate") || (item.CoTableField == "ModifyDate"))
                    {
                        sb.AppendFormat("new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false }}),\r\n", columnName, item.CoTableField, CrmDateWidth);
                    }
                    else if ((((item.CoTableField == "CheckStatusName") || (item.CoTableField == "CreatorName")) || (((item.CoTableField == "SerialNumber") || (item.CoTableField == "StyleName")) || (item.CoTableField == "Classification1Name"))) || (item.CoTableField == "Classification2Name"))
                    {
                        // Status, creator, serial number, style and two classification names share
                        // TextWidth (100), left-aligned. The grouping parentheses do not change
                        // the result: any single match selects this branch.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, item.CoTableField, TextWidth);
                    }
                    else if (item.CoTableField == "Subject")
                    {
                        // The subject column is the one with autoWidth:true here, at
                        // ResourceSubjectWidth (150).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n", columnName, item.CoTableField, ResourceSubjectWidth);
                    }
                    else
                    {
                        // Unrecognised fields go to the shared fallback.
                        FillExtFieldBindString(sb, item);
                    }
                }
            }
            // Removes the trailing ",\r\n" of the last column.
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Builds the column list for the service grid. Every item binds to its CoTableField, and
        /// the layout is chosen by TagObjectName.
        /// </summary>
        public static string GetServiceColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string bindName = null;
            string columnName = null;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    // No remap is applied, so a null CoTableField produces an empty bindName in
                    // the matched branches.
                    bindName = item.CoTableField;
                    columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    if (item.TagObjectName == "TAG_Service_Classification1")
                    {
                        // The cell is coloured from the row's StatusColor, and its own bound value
                        // is shown inside the span. For bindName "Class1" the template becomes
                        // <span style="color:{BN:StatusColor}">{BN:Class1}</span>.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',itemTemplate:'<span style=\"color:{{BN:StatusColor}}\">{{BN:{1}}}</span>' }}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if ((item.TagObjectName == "TAG_Service_SerialNumber") || (item.TagObjectName == "TAG_Service_Quality") || (item.TagObjectName == "TAG_Service_Field1") || (item.TagObjectName == "TAG_Service_Field2") || (item.TagObjectName == "TAG_Service_Field3") || (item.TagObjectName == "TAG_Service_Field4") || (item.TagObjectName == "TAG_Service_Field5") || (item.TagObjectName == "TAG_Service_Combox1") || (item.TagObjectName == "TAG_Service_Combox2") || (item.TagObjectName == "TAG_Service_Style") || (item.TagObjectName == "TAG_Service_LinkManTypeID") || (item.TagObjectName == "TAG_Service_LinkManDepartment") || (item.TagObjectName == "TAG_Service_ExcutorTypeID") || (item.TagObjectName == "TAG_Service_Department") || (item.TagObjectName == "TAG_Service_ServiceAssistor") || (item.TagObjectName == "TAG_Service_FeeType"))
                    {
                        // Serial number, quality, extra fields, combo boxes, style, contact and
                        // executor types, department, assistor and fee type share TextWidth (100).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if ((item.TagObjectName == "TAG_Service_LinkManPhone") || (item.TagObjectName == "TAG_Service_LinkManMobilePhone"))
                    {
                        // The contact's office and mobile phones use ContactWayWidth (120).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ContactWayWidth);
                    }
                    else if (item.TagObjectName == "TAG_Service_Subject")
                    {
                        // In this grid the subject gets ResourceSubjectWidth (150) without
                        // autoWidth.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ResourceSubjectWidth);
                    }
                    else if ((item.TagObjectName == "TAG_Service_Advise") || (item.TagObjectName == "TAG_Service_ServiceResult") || (item.TagObjectName == "TAG_Service_Description") || (item.TagObjectName == "TAG_Service_Note"))
                    {
                        // Advice, result, description and note are long free text at LongTextWidth
                        // (200).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, LongTextWidth);
                    }
                    else if (item.TagObjectName == "TAG_Service_InterunitTypeID")
                    {
                        // This tag gets ResourceInterunitNameWidth (180).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ResourceInterunitNameWidth);
                    }
                    else if ((item.TagObjectName == "TAG_Service_Num1") || (item.TagObjectName == "TAG_Service_Num2") || (item.TagObjectName == "TAG_Service_Num3") || (item.TagObjectName == "TAG_Service_Num4") || (item.TagObjectName == "TAG_Service_Num5"))
                    {
                        // Numeric extra fields use NumberColumn, right-aligned. No precision
                        // option is set, unlike the price and contract grids.
                        sb.AppendFormat("new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, NumberWidth);
                    }
                    else if ((item.TagObjectName == "TAG_Service_Date1") || (item.TagObjectName == "TAG_Service_Date2"))
                    {
                        // The two extra dates show as 'yyyy-MM-dd' at DateWidth (80).
                        sb.AppendFormat("new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n", columnName, bindName, DateWidth);
                    }
                    else if ((item.TagObjectName == "TAG_Service_ResponseDate") || (item.TagObjectName == "TAG_Service_RequestDate"))
                    {
                        // Response and request dates use CrmDateTimeColumn and also pass
                        // formatString 'yyyy-MM-dd', at CrmDateWidth (100).
                        sb.AppendFormat("new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n", columnName, bindName, CrmDateWidth);
                    }
                    else if (item.TagObjectName == "TAG_Service_ServicePrice")
                    {
                        // The service price is a CurrencyColumn with showCurrencySign:true,
                        // right-aligned.
                        sb.AppendFormat("new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, showCurrencySign:true, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, CurrencyWidth);
                    }
                    else
                    {
                        // Unrecognised tags go to the shared fallback.
                        FillExtFieldBindString(sb, item);
                    }
                }
            }
            // Returns the definitions without a trailing separator.
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Builds the column list for the sales-task grid. Some tags are bound to row properties
        /// other than their CoTableField, and layouts are chosen by TagObjectName.
        /// </summary>
        public static string GetSalesTaskColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string bindName = null;
            string columnName = null;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    // For example, the bonus tag binds to "StatusBonusString", and the contact's
                    // office phone, mobile phone and job bind to "Field3", "Field4" and "Field5".
                    // Other tags bind to CoTableField.
                    string tagObjectName = item.TagObjectName;
                    if (tagObjectName == "TAG_SALESTASK_BONUS")
                    {
                        bindName = "StatusBonusString";
                    }
                    else if (tagObjectName == "TAG_SALESTASK_LINKMANOFFICEPHONE")
                    {
                        bindName = "Field3";
                    }
                    else if (tagObjectName == "TAG_SALESTASK_LINKMANMOBILEPHONE")
                    {
                        bindName = "Field4";
                    }
                    else if (tagObjectName == "TAG_SALESTASK_LINKMANJOB")
                    {
                        bindName = "Field5";
                    }
                    else if (tagObjectName == "TAG_SALESTASK_QTY")
                    {
                        bindName = "Qty";
                    }
                    else
                    {
                        bindName = item.CoTableField;
                    }
                    columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    if (item.TagObjectName == "TAG_SALESTASK_BONUS")
                    {
                        // The bonus is shown as text, right-aligned, at ShortTextWidth (60), even
                        // though it is bound to a string property.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, ShortTextWidth);
                    }
                    else if ((item.TagObjectName == "TAG_SALESTASK_FIELD1") || (item.TagObjectName == "TAG_SALESTASK_LINKMANJOB") || (item.TagObjectName == "TAG_SALESTASK_SUBJECT") || (item.TagObjectName == "TAG_SALESTASK_STYLE") || (item.TagObjectName == "TAG_SALESTASK_CREATORNAME") || (item.TagObjectName == "TAG_SALESTASK_EXCUTORNAME") || (item.TagObjectName == "TAG_SALESTASK_DEPARTMENTNAME") || (item.TagObjectName == "TAG_SALESTASK_STATUS"))
                    {
                        // Extra field, contact job, subject, style, creator, executor, department
                        // and status share TextWidth (100).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if ((item.TagObjectName == "TAG_SALESTASK_LINKMANOFFICEPHONE") || (item.TagObjectName == "TAG_SALESTASK_LINKMANMOBILEPHONE"))
                    {
                        // Contact phones use ContactWayWidth (120) and are bound to Field3 and
                        // Field4 through the remap above.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ContactWayWidth);
                    }
                    else if (item.TagObjectName == "TAG_SALESTASK_QTY")
                    {
                        // The quantity uses NumberColumn, right-aligned, with no precision option.
                        sb.AppendFormat("new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, NumberWidth);
                    }
                    else if ((item.TagObjectName == "TAG_SALESTASK_LASTMONEY") || (item.TagObjectName == "TAG_SALESTASK_SUM") || (item.TagObjectName == "虚拟利润"))
                    {
                        // Last money, sum and one captioned value use CurrencyColumn,
                        // right-aligned, at CurrencyWidth (120).
                        sb.AppendFormat("new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, CurrencyWidth);
                    }
                    else if (item.TagObjectName == "TAG_SALESTASK_PLANENDTIME")
                    {
                        // The planned end time is shown as 'yyyy-MM-dd' at DateWidth (80).
                        sb.AppendFormat("new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n", columnName, bindName, DateWidth);
                    }
                    else if (item.TagObjectName == "TAG_SALESTASK_CREATEDATE")
                    {
                        // The creation date uses CrmDateTimeColumn, centred, at CrmDateWidth
                        // (100).
                        sb.AppendFormat("new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center' }}),\r\n", columnName, bindName, CrmDateWidth);
                    }
                    else if ((item.TagObjectName == "TAG_SALESTASK_LINKMANOFFICEPHONE") || (item.TagObjectName == "TAG_SALESTASK_LINKMANMOBILEPHONE"))
                    {
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ContactWayWidth);
                    }
                    else if (item.TagObjectName == "TAG_SALESTASK_INTERUNITNAME")
                    {
                        // The customer name uses ResourceInterunitNameWidth (180).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ResourceInterunitNameWidth);
                    }
                    else
                    {
                        // Unmatched tags fall back to the shared helper.
                        FillExtFieldBindString(sb, item);
                    }
                }
            }
            // Trims the trailing separator.
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Builds the columns of the sales-task statistics grid. It uses the same tags as the
        /// sales-task grid but different bind names, and no creation-date branch.
        /// </summary>
        public static string GetSalesTaskStatisticsColumnBindString(List<ConstDefineCustomSettingInfo> list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string bindName = null;
            string columnName = null;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    string tagObjectName = item.TagObjectName;
                    // Customer, department and subject bind to "CustomerName", "SaleTaskDeptName"
                    // and "SaleTaskIntention". Every other tag binds to CoTableField, so the bonus
                    // binds to its raw field here.
                    if (tagObjectName == "TAG_SALESTASK_INTERUNITNAME")
                    {
                        bindName = "CustomerName";
                    }
                    else if (tagObjectName == "TAG_SALESTASK_DEPARTMENTNAME")
                    {
                        bindName = "SaleTaskDeptName";
                    }
                    else if (tagObjectName == "TAG_SALESTASK_SUBJECT")
                    {
                        bindName = "SaleTaskIntention";
                    }
                    else
                    {
                        bindName = item.CoTableField;
                    }
                    columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    if ((((item.TagObjectName == "TAG_SALESTASK_FIELD1") || (item.TagObjectName == "TAG_SALESTASK_LINKMANJOB")) || (item.TagObjectName == "TAG_SALESTASK_SUBJECT")) || ((((((item.TagObjectName == "TAG_SALESTASK_STYLE") || (item.TagObjectName == "TAG_SALESTASK_CREATORNAME")) || (item.TagObjectName == "TAG_SALESTASK_EXCUTORNAME")) || (item.TagObjectName == "TAG_SALESTASK_DEPARTMENTNAME")) || (item.TagObjectName == "TAG_SALESTASK_STATUS")) || (item.TagObjectName == "TAG_SALESTASK_BONUS")))
                    {
                        // Unlike the sales-task grid, the bonus is included among the left-aligned
                        // TextWidth (100) columns.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if ((item.TagObjectName == "TAG_SALESTASK_LINKMANOFFICEPHONE") || (item.TagObjectName == "TAG_SALESTASK_LINKMANMOBILEPHONE"))
                    {
                        // Contact phones use ContactWayWidth (120) and bind to CoTableField, since
                        // no remap applies here.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ContactWayWidth);
                    }
                    else if (item.TagObjectName == "TAG_SALESTASK_QTY")
                    {
                        // The quantity uses NumberColumn, right-aligned.
                        sb.AppendFormat("new crm.widgets.DataView.NumberColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, NumberWidth);
                    }
                    else if (((item.TagObjectName == "TAG_SALESTASK_LASTMONEY") || (item.TagObjectName == "TAG_SALESTASK_SUM")) || (item.TagObjectName == "虚拟利润"))
                    {
                        // The money values use CurrencyColumn, right-aligned.
                        sb.AppendFormat("new crm.widgets.DataView.CurrencyColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right' }}),\r\n", columnName, bindName, CurrencyWidth);
                    }
                    else if (item.TagObjectName == "TAG_SALESTASK_PLANENDTIME")
                    {
                        // The planned end time is formatted 'yyyy-MM-dd'.
                        sb.AppendFormat("new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'yyyy-MM-dd' }}),\r\n", columnName, bindName, DateWidth);
                    }
                    else if (item.TagObjectName == "TAG_SALESTASK_INTERUNITNAME")
                    {
                        // The customer name binds to "CustomerName" and uses
                        // ResourceInterunitNameWidth (180).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ResourceInterunitNameWidth);
                    }
                    else
                    {
                        // Any tag not matched here, including the creation date, goes to the
                        // shared fallback.
                        FillExtFieldBindString(sb, item);
                    }
                }
            }
            // Removes the trailing ",\r\n".
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Builds the column list for the customer grid. Several columns render only an empty
        /// placeholder element keyed by the row's TypeID. When appendCreatorCol is true, which is
        /// the default, a creator column is added after all template columns.
        /// </summary>
        public static string GetInterunitColumnBindString(List<ConstDefineCustomSettingInfo> list, bool appendCreatorCol = true)
        {
            if (list == null)
            {
                // A null list returns an empty string even when appendCreatorCol is true. A
                // non-null empty list returns just the creator column.
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string bindName = null;
            string columnName = null;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    string coTableField = item.CoTableField;
                    // Only three fields are renamed: "Linkman" to "LinkMan", "LinkmanTel" to
                    // "LinkManTel" and "Department" to "DepartmentName". The layout tests below
                    // use the original spelling.
                    if (coTableField == "Linkman")
                    {
                        bindName = "LinkMan";
                    }
                    else if (coTableField == "LinkmanTel")
                    {
                        bindName = "LinkManTel";
                    }
                    else if (coTableField == "Department")
                    {
                        bindName = "DepartmentName";
                    }
                    else
                    {
                        bindName = item.CoTableField;
                    }
                    if (item.CoTableField == "NoChange")
                    {
                        // The cell's markup carries no bound value, only an empty <p> whose id
                        // joins TypeID with a fixed suffix. For example, TypeID 42 gives id
                        // "42nochange".
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',itemTemplate:'<p id=\"{{BN:TypeID}}nochange\" ></p>' }}),\r\n", columnName, bindName, ShortTextWidth);
                    }
                    else if (item.CoTableField == "NoContact")
                    {
                        // Same pattern as the previous column, with the id suffix "nocontact", for
                        // example "42nocontact".
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',itemTemplate:'<p id=\"{{BN:TypeID}}nocontact\" ></p>' }}),\r\n", columnName, bindName, ShortTextWidth);
                    }
                    else if (item.CoTableField == "Label")
                    {
                        // An empty div with id "<TypeID>sign" and class autowrap, at LongTextWidth
                        // (200).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',itemTemplate:'<div id=\"{{BN:TypeID}}sign\" class=\"autowrap\"></div>' }}),\r\n", columnName, bindName, LongTextWidth);
                    }
                    else if (item.CoTableField == "SaleTaskvSum")
                    {
                        // An empty right-aligned <p> with id "<TypeID>saletaskvsum", at
                        // CurrencyWidth (120).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right',itemTemplate:'<p style=\"text-align:right\" id=\"{{BN:TypeID}}saletaskvsum\"></p>' }}),\r\n", columnName, bindName, CurrencyWidth);
                    }
                    else if (item.CoTableField == "SaleTaskSum")
                    {
                        // Same as the previous column, with id suffix "saletasksum".
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'right',itemTemplate:'<p style=\"text-align:right\" id=\"{{BN:TypeID}}saletasksum\"></p>' }}),\r\n", columnName, bindName, CurrencyWidth);
                    }
                    else if (item.CoTableField == "Field4")
                    {
                        // Field4 is rendered as a link opening in a new window. The href is filled
                        // from the {FN:Field4} placeholder and the link text from {BN:Field4}.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',itemTemplate:'<a href=\"{{FN:Field4}}\" target=\"_blank\">{{BN:Field4}}</a>' }}),\r\n", columnName, bindName, LongTextWidth);
                    }
                    else if ((item.CoTableField == "SerialNumber") || (item.CoTableField == "Classification6Name") || (item.CoTableField == "Classification7Name") || (item.CoTableField == "Classification8Name") || (item.CoTableField == "StyleName") || (item.CoTableField == "Classification1Name") || (item.CoTableField == "Classification2Name") || (item.CoTableField == "Classification3Name") || (item.CoTableField == "Classification4Name") || (item.CoTableField == "Field1") || (item.CoTableField == "Field2") || (item.CoTableField == "Field3") || (item.CoTableField == "Field5") || (item.CoTableField == "Field6") || (item.CoTableField == "Linkman") || (item.CoTableField == "Department"))
                    {
                        // Serial number, classification names, style, extra fields, contact name
                        // and department share TextWidth (100).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if ((item.CoTableField == "Description") || (item.CoTableField == "Classification4Name_DESCRIPTION"))
                    {
                        // Description fields get LongTextWidth (200).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, LongTextWidth);
                    }
                    else if (item.CoTableField == "Name")
                    {
                        // The customer name is the autoWidth column, at ResourceInterunitNameWidth
                        // (180).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n", columnName, bindName, ResourceInterunitNameWidth);
                    }
                    else if ((item.CoTableField == "Telephone") || (item.CoTableField == "Fax") || (item.CoTableField == "Email") || (item.CoTableField == "LinkmanTel") || (item.CoTableField == "MobilePhone"))
                    {
                        // Phone, fax, e-mail, contact phone and mobile use ContactWayWidth (120).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ContactWayWidth);
                    }
                    else if ((item.CoTableField == "CreateDate") || (item.CoTableField == "ModifyDate"))
                    {
                        // Creation and modification dates use CrmDateTimeColumn, centred.
                        sb.AppendFormat("new crm.widgets.DataView.CrmDateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center' }}),\r\n", columnName, bindName, CrmDateWidth);
                    }
                    else
                    {
                        // Unrecognised fields go to the shared fallback.
                        FillExtFieldBindString(sb, item);
                    }
                }
            }
            // The creator column does not come from the template, so it is emitted even when the
            // template has no creator item.
            if (appendCreatorCol)
            {
                // It has a fixed Chinese caption and binds to "CreatorName" at TextWidth (100).
                sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '创建人', bindName: '{0}',width:{1}, sortable: false,itemAlign:'left' }}),\r\n", "CreatorName", TextWidth);
            }
            // The creator column also ends in ",\r\n", which is trimmed here along with the rest.
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }

        /// <summary>
        /// Builds the column list for the contact grid. When insertInterunitName is true, a
        /// customer-name column is added immediately after the contact-name column.
        /// </summary>
        public static string GetLinkManColumnBindString(List<ConstDefineCustomSettingInfo> list, bool insertInterunitName)
        {
            if (list == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string bindName = null;
            string columnName = null;
            foreach (ConstDefineCustomSettingInfo item in list)
            {
                if ((item.Flag & FormFieldFlagType.Hidden) != FormFieldFlagType.Hidden)
                {
                    columnName = ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName).ReplaceJsonEscapeChar();
                    string coTableField = item.CoTableField;
                    // For example, "DEPARTMENT" binds to "Department", "Sex" to "SexCnName",
                    // "Birthday" to "BirthDay" and "Classification1" to "Classification1Name".
                    // Other fields bind to CoTableField.
                    if (coTableField == "DEPARTMENT")
                    {
                        bindName = "Department";
                    }
                    else if (coTableField == "Mobilephone")
                    {
                        bindName = "MobilePhone";
                    }
                    else if (coTableField == "Sex")
                    {
                        bindName = "SexCnName";
                    }
                    else if (coTableField == "Birthday")
                    {
                        bindName = "BirthDay";
                    }
                    else if (coTableField == "Classification1")
                    {
                        bindName = "Classification1Name";
                    }
                    else
                    {
                        bindName = item.CoTableField;
                    }
                    // Department, job, addresses, interest and classification share TextWidth
                    // (100). They are matched by the raw field, so "DEPARTMENT" must stay in upper
                    // case here.
                    if ((item.CoTableField == "DEPARTMENT") || (item.CoTableField == "Job") || (item.CoTableField == "MailAddress") || (item.CoTableField == "Address") || (item.CoTableField == "Instrist") || (item.CoTableField == "Classification1"))
                    {
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, TextWidth);
                    }
                    else if ((item.CoTableField == "PostalCode") || (item.CoTableField == "Hometown"))
                    {
                        // Postal code and hometown use ShortTextWidth (60).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ShortTextWidth);
                    }
                    else if (item.CoTableField == "Sex")
                    {
                        // Sex uses a fixed 40-wide centred column, the same as employee gender.
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:40, sortable: false,itemAlign:'center' }}),\r\n", columnName, bindName);
                    }
                    else if (item.CoTableField == "Name")
                    {
                        // The contact name is the autoWidth column, at ResourceLinkManNameWidth
                        // (120).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left',autoWidth:true }}),\r\n", columnName, bindName, ResourceLinkManNameWidth);
                        if (insertInterunitName)
                        {
                            // The customer-name column depends on a visible "Name" item. If the
                            // template hides or lacks it, no customer column is emitted even when
                            // insertInterunitName is true. It binds to "InterunitName" at
                            // ResourceEmployeeNameWidth (100).
                            sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", "客户名称", "InterunitName", ResourceEmployeeNameWidth);
                        }
                    }
                    else if (item.CoTableField == "Description")
                    {
                        // The description gets LongTextWidth (200).
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, LongTextWidth);
                    }
                    else if (item.CoTableField == "Birthday")
                    {
                        // The birthday shows month and day only, at BirthdayWidth (50).
                        sb.AppendFormat("new crm.widgets.DataView.DateTimeColumn({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'center',formatString:'MM-dd' }}),\r\n", columnName, bindName, BirthdayWidth);
                    }
                    else if ((((item.CoTableField == "OfficePhone") || (item.CoTableField == "Fax")) || (item.CoTableField == "Mobilephone")) || ((item.CoTableField == "Call") || (item.CoTableField == "HomePhone") || (item.CoTableField == "MimiPhone") || (item.CoTableField == "OfficeEMail") || (item.CoTableField == "PersonEMail") || (item.CoTableField == "QQNum")))
                    {
                        // Phone, fax, mobile, e-mail and instant-message fields share
                        // ContactWayWidth (120). "Mobilephone" is matched by its raw spelling but
                        // binds to "MobilePhone".
                        sb.AppendFormat("new crm.widgets.DataView.Column({{ displayName: '{0}', bindName: '{1}',width:{2}, sortable: false,itemAlign:'left' }}),\r\n", columnName, bindName, ContactWayWidth);
                    }
                    else if (item.CoTableField == "Inactive")
                    {
                        // A BooleanColumn with custom text. Only trueText is given, as a span with
                        // class red, at width 30.
                        sb.AppendFormat("new crm.widgets.DataView.BooleanColumn({{ displayName: '{0}', bindName: '{1}',width:30, sortable: false,itemAlign:'center',showMode:crm.widgets.DataView.BooleanColumn.ShowMode.CustomTrueOrFalseText,trueText: '<span class=\"red\">是</span>' }}),\r\n", columnName, bindName);
                    }
                    else
                    {
                        // Unrecognised fields go to the shared fallback.
                        FillExtFieldBindString(sb, item);
                    }
                }
            }
            // Removes the trailing separator of the last column, including the customer-name
            // column if it was last.
            return sb.ToString().TrimEnd(',', '\r', '\n');
        }
    }
}
