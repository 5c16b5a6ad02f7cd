/*
 * Holds the paged search criteria for interunit records and turns the advanced condition list into
 * SQL WHERE fragments. BuildAdvancedString walks AdvancedConditionList once and rewrites each
 * entry in place: it lowercases the operator, doubles quotes, defaults the join symbol and strips
 * brackets. It then builds an operator fragment and writes it to either the custom-field text or
 * the fixed-field text. Fixed fields are renamed by MapFieldName, and several become EXISTS
 * subqueries through EmployeeExists or inline formats. Multi-select values are OR-joined by
 * BuildMultiCondition, and four day-count entries set properties on the filter instead of
 * producing SQL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 单位检索的过滤器
    /// </summary>
    public class InterunitSearchFilter : FilterBaseWithPager
    {
        /// <summary>
        /// A field name may contain only word characters, dots and square brackets; any other name
        /// makes BuildAdvancedString skip the condition.
        /// </summary>
        private static readonly Regex FieldNamePattern = new Regex(@"^[\w\.\[\]]+$");
        /// <summary>
        /// Compared with the lowercased, trimmed operator, so a user value of "NOT LIKE" still
        /// matches "not like".
        /// </summary>
        private static readonly string[] AllowedOperators = { "=", "<>", "!=", ">", "<", ">=", "<=", "not like" };

        /// <summary>
        /// 关键字
        /// </summary>
        public string Keywords { get; set; }
        /// <summary>
        /// 关键字对应的列名
        /// </summary>
        public string KeywordsColumnName { get; set; }
        /// <summary>
        /// 风格ID
        /// </summary>
        public string StyleTypeId { get; set; }
        public string Classification1 { get; set; }
        public string Classification2 { get; set; }
        public string Classification3 { get; set; }
        public string Classification4 { get; set; }
        public string Classification6 { get; set; }
        public string Classification7 { get; set; }
        public string Classification8 { get; set; }
        /// <summary>
        /// 创建开始时间
        /// </summary>
        public Nullable<DateTime> StartCreateDate { get; set; }
        /// <summary>
        /// 创建结束时间
        /// </summary>
        public Nullable<DateTime> EndCreateDate { get; set; }
        /// <summary>
        /// 修改开始时间
        /// </summary>
        public Nullable<DateTime> StartModifyDate { get; set; }
        /// <summary>
        /// 修改结束时间
        /// </summary>
        public Nullable<DateTime> EndModifyDate { get; set; }
        public Nullable<DateTime> StartMoveDate { get; set; }
        public Nullable<DateTime> EndMoveDate { get; set; }
        /// <summary>
        /// 所属部门
        /// </summary>
        public string Department { get; set; }
        /// <summary>
        /// 模板ID
        /// </summary>
        public Nullable<int> TempletId { get; set; }
        /// <summary>
        /// 创建人的五层结构
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 创建人的名称
        /// </summary>
        public string CreatorName { get; set; }
        public bool IsDeleted { get; set; }
        public CustomerAuditStatus IsAudit { get; set; }
        public Nullable<bool> IsShared { get; set; }
        /// <summary>
        /// 高级查询条件
        /// </summary>
        public List<AdvancedQueryConditionInfo> AdvancedConditionList { get; set; }
        public string ExceludeTypeIDs { get; set; }
        /// <summary>
        /// BuildAdvancedString fills this and the next three properties from conditions of the same
        /// name, but only while they are still null.
        /// </summary>
        public Nullable<int> nocontact { get; set; }
        public Nullable<int> contact { get; set; }
        public Nullable<int> nochange { get; set; }
        public Nullable<int> change { get; set; }
        public string Region1 { get; set; }
        public string Region2 { get; set; }
        public string Region3 { get; set; }
        public string Region4 { get; set; }
        public string ManagerTypeID { get; set; }
        public string ManagerName { get; set; }
        public string UserTypeID1 { get; set; }
        public string UserTypeID2 { get; set; }
        public string Department1 { get; set; }
        public string Department2 { get; set; }
        public string Department3 { get; set; }
        public string Department4 { get; set; }
        public string Style { get; set; }
        public string DeleteTypeID { get; set; }
        public string MoveTypeID { get; set; }
        public bool OnlyModifyData { get; set; }
        public string DataPage { get; set; }
        public Nullable<float> WestLng { get; set; }
        public Nullable<float> SouthLat { get; set; }
        public Nullable<float> EastLng { get; set; }
        public Nullable<float> NorthLat { get; set; }

        /// <summary>
        /// 生成高级查询条件，[0]为固定字段的条件，[1]为自定义字段的条件
        /// </summary>
        public string[] BuildAdvancedString()
        {
            // Both elements stay null when there are no conditions, so callers get nulls here
            // rather than empty strings.
            string[] result = new string[2];
            if (AdvancedConditionList == null || AdvancedConditionList.Count <= 0)
                return result;

            // Fixed-column conditions are qualified with the alias "a" and written here; IsDynamic
            // conditions go to the second writer unqualified.
            StringWriter fixedWriter = new StringWriter();
            StringWriter dynamicWriter = new StringWriter();
            // Declared outside the loop and assigned only when exactly one part was built;
            // multi-part cases use parts directly through BuildMultiCondition.
            string condition = string.Empty;
            List<string> parts = new List<string>();

            foreach (AdvancedQueryConditionInfo info in AdvancedConditionList)
            {
                // The parts list is reused for every entry, so it must be emptied first.
                parts.Clear();
                if (string.IsNullOrWhiteSpace(info.Condition))
                    continue;
                // Lowercasing mutates the caller's object, and every operator comparison below
                // relies on lowercase text.
                info.Condition = info.Condition.ToLower();
                if (string.IsNullOrWhiteSpace(info.Value) && string.IsNullOrWhiteSpace(info.MaxValue))
                    continue;

                // These four names never become SQL; the value is parsed as a day count, and
                // TryParse leaves 0 when parsing fails.
                if (info.FieldName == "nocontact" || info.FieldName == "contact" || info.FieldName == "nochange" || info.FieldName == "change")
                {
                    int days = 0;
                    int.TryParse(info.Value, out days);
                    if (info.FieldName == "nocontact")
                    {
                        // An already set property wins, so a value set directly on the filter or
                        // by an earlier entry is not overwritten.
                        if (!nocontact.HasValue)
                            nocontact = days;
                    }
                    else if (info.FieldName == "contact")
                    {
                        if (!contact.HasValue)
                            contact = days;
                    }
                    else if (info.FieldName == "nochange")
                    {
                        if (!nochange.HasValue)
                            nochange = days;
                    }
                    else if (!change.HasValue)
                    {
                        change = days;
                    }
                    continue;
                }

                // Doubling single quotes lets the value sit inside a quoted SQL literal, e.g.
                // O'Neil becomes O''Neil; a blank value becomes an empty string.
                info.Value = string.IsNullOrWhiteSpace(info.Value) ? string.Empty : info.Value.Replace("'", "''");
                info.MaxValue = string.IsNullOrWhiteSpace(info.MaxValue) ? string.Empty : info.MaxValue.Replace("'", "''");
                if (string.IsNullOrWhiteSpace(info.JoinSymbol))
                    info.JoinSymbol = "AND";
                // Any join symbol other than AND or OR, compared after trimming and ignoring case,
                // falls back to AND; a valid one is kept as typed.
                if (!IsJoinSymbol(info.JoinSymbol))
                    info.JoinSymbol = "AND";
                // Only '(' and ')' survive, e.g. " ((x" becomes "((".
                info.LeftBracket = KeepBrackets(info.LeftBracket);
                info.RightBracket = KeepBrackets(info.RightBracket);
                // This check runs after the entry has already been normalized, so a skipped entry
                // is still changed.
                if (info.FieldName == null || !FieldNamePattern.IsMatch(info.FieldName))
                    continue;

                if (info.Condition == "in" || info.Condition == "notin")
                {
                    if (string.IsNullOrWhiteSpace(info.Value))
                        continue;
                    // Each comma-separated item becomes its own LIKE part, and BuildMultiCondition
                    // later ORs the parts together.
                    if (info.DataType == FieldAbstractDataType.EnumableMulti)
                    {
                        foreach (string item in info.Value.Split(','))
                            parts.Add(string.Format(" like '%{0}%'", item));
                    }
                    else
                    {
                        // "a,b" becomes 'a','b', giving " IN ('a','b')" or " NOT IN ('a','b')";
                        // items are not trimmed.
                        List<string> quoted = info.Value.Split(',').Select(str => "'" + str + "'").ToList();
                        string format = info.Condition == "in" ? " IN ({0})" : " NOT IN ({0})";
                        parts.Add(string.Format(format, string.Join(",", quoted)));
                    }
                }
                else if (info.Condition == "like")
                {
                    if (string.IsNullOrWhiteSpace(info.Value))
                        continue;
                    parts.Add(string.Format(" LIKE '%{0}%' ", info.Value));
                }
                else if (info.Condition == "between")
                {
                    // For date ranges, each bound goes through DateTimeExt.ToLateNight and
                    // ToCommonFormat, and the lower bound is moved back one day first;
                    // Convert.ToDateTime throws on text it cannot parse.
                    if (info.DataType == FieldAbstractDataType.DateTime)
                    {
                        if (!string.IsNullOrWhiteSpace(info.Value))
                            info.Value = DateTimeExt.ToCommonFormat(DateTimeExt.ToLateNight(Convert.ToDateTime(info.Value).AddDays(-1d)));
                        if (!string.IsNullOrWhiteSpace(info.MaxValue))
                            info.MaxValue = DateTimeExt.ToCommonFormat(DateTimeExt.ToLateNight(Convert.ToDateTime(info.MaxValue)));
                    }
                    if (!string.IsNullOrWhiteSpace(info.MaxValue) && info.DataType == FieldAbstractDataType.Number)
                        info.MaxValue = Math.Ceiling(Convert.ToDouble(info.MaxValue)).ToString();

                    bool hasMin = !string.IsNullOrWhiteSpace(info.Value);
                    bool hasMax = !string.IsNullOrWhiteSpace(info.MaxValue);
                    // With both bounds the result is BETWEEN, with only the lower one it is ">=",
                    // and with only the upper one it is "<=". The bounds stay quoted strings.
                    if (hasMin && hasMax)
                        parts.Add(string.Format(" BETWEEN '{0}' AND '{1}' ", info.Value, info.MaxValue));
                    else if (hasMin)
                        parts.Add(string.Format(" >= '{0}' ", info.Value));
                    else if (hasMax)
                        parts.Add(string.Format(" <= '{0}' ", info.MaxValue));
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(info.Value))
                        continue;
                    // Operators outside the allow-list drop the condition; the fragment then uses
                    // the untrimmed operator text.
                    if (!AllowedOperators.Contains(info.Condition.Trim()))
                        continue;
                    parts.Add(string.Format(" {0} '{1}' ", info.Condition, info.Value));
                }

                if (parts.Count == 1)
                    condition = parts[0];

                // Custom fields skip MapFieldName and the switch, and their name is written
                // without the "a." qualifier.
                if (info.IsDynamic)
                {
                    if (info.DataType != FieldAbstractDataType.EnumableMulti)
                        dynamicWriter.WriteLine(string.Format(" {0} {1} {2} {3}", info.JoinSymbol, info.LeftBracket, info.FieldName, condition));
                    else
                        dynamicWriter.WriteLine(BuildMultiCondition(info, info.FieldName, parts));
                    if (!string.IsNullOrWhiteSpace(info.RightBracket))
                        dynamicWriter.WriteLine(info.RightBracket);
                    continue;
                }

                // Maps interface names to column names before the switch, so the cases below match
                // column names.
                info.FieldName = MapFieldName(info.FieldName);
                switch (info.FieldName)
                {
                    case "Department":
                    case "Department1":
                    case "Department2":
                    case "Department3":
                    case "Department4":
                        // The alias takes the numeric suffix of the field, e.g. Department2 gives
                        // cdep2 and Department gives cdep, so several department tests can coexist
                        // in one query.
                        string alias = "cdep" + info.FieldName.Substring("Department".Length);
                        fixedWriter.WriteLine(string.Format(" {0} {1} EXISTS(SELECT 1 FROM dbo.CRM_Department AS {3} WHERE a.{4}={3}.TypeID AND {3}.Name {2} )",
                            info.JoinSymbol, info.LeftBracket, condition, alias, info.FieldName));
                        break;
                    // Matches the creator's employee name by joining through the CreatorTypeID
                    // column.
                    case "CreatorName":
                        fixedWriter.WriteLine(EmployeeExists(info, "CreatorTypeID", "crmemp", condition));
                        break;
                    case "ManagerTypeID":
                        fixedWriter.WriteLine(EmployeeExists(info, "ManagerTypeID", "crmemp0", condition));
                        break;
                    case "UserTypeID1":
                        fixedWriter.WriteLine(EmployeeExists(info, "UserTypeID1", "crmemp1", condition));
                        break;
                    case "UserTypeID2":
                        fixedWriter.WriteLine(EmployeeExists(info, "UserTypeID2", "crmemp2", condition));
                        break;
                    case "Linkman":
                        fixedWriter.WriteLine(string.Format(" {0}{1} EXISTS(SELECT 1 FROM dbo.CRM_LinkMan AS crmlinkm WHERE a.TypeID=crmlinkm.InterunitTypeID AND crmlinkm.Name {2}) ",
                            info.JoinSymbol, info.LeftBracket, condition));
                        break;
                    case "LinkmanTel":
                        // One condition is tested against both office and mobile phone, and either
                        // one matching is enough.
                        fixedWriter.WriteLine(string.Format(" {0}{1} EXISTS(SELECT 1 FROM dbo.CRM_LinkMan AS crmlinkm1 WHERE a.TypeID=crmlinkm1.InterunitTypeID AND (crmlinkm1.OfficePhone {2}  OR crmlinkm1.MobilePhone {2} ) ) ",
                            info.JoinSymbol, info.LeftBracket, condition));
                        break;
                    case "MobilePhone":
                        fixedWriter.WriteLine(string.Format(" {0}{1} EXISTS(SELECT 1 FROM dbo.CRM_LinkMan AS crmlinkm2 WHERE a.TypeID=crmlinkm2.InterunitTypeID AND crmlinkm2.MobilePhone {2} ) ",
                            info.JoinSymbol, info.LeftBracket, condition));
                        break;
                    case "Label":
                        // The label list is rebuilt from Value. Only "in" and "notin" write a
                        // fragment, so other operators produce nothing for this entry apart from
                        // any right bracket.
                        List<string> labels = info.Value.Split(',').Select(str => "'" + str + "'").ToList();
                        string labelIn = string.Format(" IN ({0})", string.Join(",", labels));
                        if (info.Condition == "in")
                            fixedWriter.WriteLine(string.Format(" {0}{1} EXISTS(SELECT 1 FROM dbo.CRM_ObjectLable as lb WHERE lb.object='Interunit' AND a.TypeID=lb.objectTypeID AND lb.LableID {2}) ",
                                info.JoinSymbol, info.LeftBracket, labelIn));
                        else if (info.Condition == "notin")
                            fixedWriter.WriteLine(string.Format(" {0}{1} NOT EXISTS(SELECT 1 FROM dbo.CRM_ObjectLable as lb WHERE lb.object='Interunit' AND a.TypeID=lb.objectTypeID AND lb.LableID {2}) ",
                                info.JoinSymbol, info.LeftBracket, labelIn));
                        break;
                    // Value is a day count and the condition keeps rows created at most that many
                    // days before now. DateTime.Now is formatted with the current culture, and a
                    // non-integer Value writes nothing.
                    case "add":
                        int days = 0;
                        if (int.TryParse(info.Value, out days))
                            fixedWriter.WriteLine(string.Format(" {0} {1} DATEDIFF(dd,a.[CreateDate],'{2}')<={3}", info.JoinSymbol, info.LeftBracket, DateTime.Now, days));
                        break;
                    default:
                        if (info.DataType != FieldAbstractDataType.EnumableMulti)
                            fixedWriter.WriteLine(string.Format(" {0} {1} a.{2} {3}", info.JoinSymbol, info.LeftBracket, info.FieldName, condition));
                        else
                            fixedWriter.WriteLine(BuildMultiCondition(info, "a." + info.FieldName, parts));
                        break;
                }
                // The closing bracket is written on its own line after the condition so grouping
                // can span several entries.
                if (!string.IsNullOrWhiteSpace(info.RightBracket))
                    fixedWriter.WriteLine(info.RightBracket);
            }

            // Every line starts with its join symbol, so each string can only be appended after an
            // existing predicate.
            result[0] = fixedWriter.ToString();
            result[1] = dynamicWriter.ToString();
            return result;
        }

        /// <summary>
        /// 将界面上的字段名转换为数据库中的字段名
        /// </summary>
        private static string MapFieldName(string fieldName)
        {
            // Names not listed pass through unchanged, e.g. Classification6Name becomes
            // InterunitExpField1 while Classification5Name would be left as is.
            switch (fieldName)
            {
                case "Classification1Name": return "Classification1";
                case "Classification2Name": return "Classification2";
                case "Classification3Name": return "Classification3";
                case "Classification4Name": return "Classification4";
                case "Classification6Name": return "InterunitExpField1";
                case "Classification7Name": return "InterunitExpField2";
                case "Classification8Name": return "InterunitExpField3";
                case "StyleName": return "Style";
                case "Field1": return "FullAddress";
                default: return fieldName;
            }
        }

        /// <summary>
        /// Builds an EXISTS test on the employee table, correlating a.&lt;column&gt; to the
        /// employee TypeID and applying the condition to the employee name; each caller passes a
        /// distinct alias.
        /// </summary>
        private static string EmployeeExists(AdvancedQueryConditionInfo info, string column, string alias, string condition)
        {
            return string.Format(" {0}{1} EXISTS(SELECT 1 FROM dbo.CRM_Employee AS {3} WHERE a.{4}={3}.TypeID AND {3}.Name {2})",
                info.JoinSymbol, info.LeftBracket, condition, alias, column);
        }

        /// <summary>
        /// 多选字段的条件，各个值之间用or连接
        /// </summary>
        private static string BuildMultiCondition(AdvancedQueryConditionInfo info, string column, List<string> parts)
        {
            // Parts are joined with "or" inside one pair of parentheses, e.g. column a.Tag with
            // parts like '%x%' and like '%y%' gives "( a.Tag like '%x%' or a.Tag like '%y%' )".
            StringBuilder builder = new StringBuilder();
            builder.Append("(");
            for (int index = 0; index < parts.Count; index++)
            {
                if (index + 1 == parts.Count)
                    builder.Append(string.Format(" {0} {1} ", column, parts[index]));
                else
                    builder.Append(string.Format(" {0} {1} or", column, parts[index]));
            }
            builder.Append(")");
            // For "notin" the whole OR group is negated with a leading "not".
            if (info.Condition == "notin")
                return string.Format(" {0} {1} not {2} ", info.JoinSymbol, info.LeftBracket, builder.ToString());
            return string.Format(" {0} {1} {2} ", info.JoinSymbol, info.LeftBracket, builder.ToString());
        }

        private static bool IsJoinSymbol(string joinSymbol)
        {
            // Called only after a blank check, so Trim never sees null.
            string symbol = joinSymbol.Trim();
            return string.Equals(symbol, "AND", StringComparison.OrdinalIgnoreCase)
                || string.Equals(symbol, "OR", StringComparison.OrdinalIgnoreCase);
        }

        private static string KeepBrackets(string brackets)
        {
            // A null input yields an empty string.
            return new string((brackets ?? string.Empty).Where(c => c == '(' || c == ')').ToArray());
        }
    }
}
